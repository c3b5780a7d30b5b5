using System.Windows.Forms;

namespace EltaTec
{
    /// <summary>
    /// A progress bar with ProgressBar's own range, 0 to 100; a value outside that range throws.
    /// </summary>
    public class SyteriaProgressBar : ProgressBar
    {
    }
}
