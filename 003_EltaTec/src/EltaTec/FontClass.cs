/*
 * Holds one shared 10-point regular Tahoma font as a static field.
 */
using System.Drawing;

namespace EltaTec
{
    class FontClass
    {
        public static Font _defaultFont = new Font("Tahoma", 10, FontStyle.Regular);
  
    }
}
