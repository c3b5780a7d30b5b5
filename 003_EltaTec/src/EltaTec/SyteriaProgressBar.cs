using System.Windows.Forms;

namespace EltaTec
{
    /// <summary>
    /// A progress bar whose Value runs from 0 to 100; a value outside that range throws.
    /// </summary>
    public class SyteriaProgressBar : ProgressBar
    {
        public SyteriaProgressBar()
        {
            Minimum = 0;
            Maximum = 100;
        }
    }
}
