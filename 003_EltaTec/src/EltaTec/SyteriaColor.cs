/*
 * Shared static greys: grey_bg for button backgrounds, grey_1 for button and text box text.
 */
using System.Drawing;

namespace EltaTec
{
    public class SyteriaColor
    {
        public static Color grey_bg = Color.FromArgb(240, 240, 240);
        public static Color grey_1 = Color.FromArgb(64, 64, 64);
        public static Color grey_2 = Color.FromArgb(200, 200, 200);
    }
}
