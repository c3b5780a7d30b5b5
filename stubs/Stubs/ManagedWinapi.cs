// Stand-in for ManagedWinapi (see README.md): the members SYTERIAHotkey calls. One shared native window
// that hands every message it gets to its EventHandler.
using System.Windows.Forms;

namespace ManagedWinapi.Windows
{
    public delegate void WndProcEventHandler(ref Message m, ref bool handled);

    public class EventDispatchingNativeWindow : NativeWindow
    {
        private static EventDispatchingNativeWindow instance;

        public event WndProcEventHandler EventHandler;

        public static EventDispatchingNativeWindow Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new EventDispatchingNativeWindow();
                    instance.CreateHandle(new CreateParams());
                }
                return instance;
            }
        }

        protected override void WndProc(ref Message m)
        {
            bool handled = false;
            if (EventHandler != null) EventHandler(ref m, ref handled);
            if (!handled) base.WndProc(ref m);
        }
    }
}
