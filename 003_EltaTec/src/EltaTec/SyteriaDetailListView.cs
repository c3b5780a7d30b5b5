/*
 * A ListView subclass that adds nothing, so it behaves exactly as ListView.
 */
using System.Windows.Forms;

namespace EltaTec
{
    public class SyteriaDetailListView : ListView
    {
    }
}
