using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FenleTia.Tests
{
    /// <summary>
    /// Drives the forms as a user would: waits for a form to show, clicks its controls.
    /// </summary>
    public static class UI
    {
        /// <summary>What failed inside a handler: the message loop would swallow it.</summary>
        public static readonly System.Collections.Generic.List<Exception> Failures = new System.Collections.Generic.List<Exception>();

        /// <summary>The handlers still waiting for their form; a test's end stops them.</summary>
        public static readonly System.Collections.Generic.List<System.Windows.Forms.Timer> Pending = new System.Collections.Generic.List<System.Windows.Forms.Timer>();

        /// <summary>Runs act on the first visible form of type T once it shows (also inside a modal loop).</summary>
        public static void WhenShown<T>(Action<T> act, Func<T, bool> match = null) where T : Form
        {
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
            Pending.Add(timer);
            timer.Tick += (s, e) =>
            {
                T form = Application.OpenForms.OfType<T>().LastOrDefault(f => f.Visible && (match == null || match(f)));
                if (form == null) return;
                timer.Stop();
                try { act(form); }
                catch (Exception ex) { Failures.Add(ex); form.Close(); }
            };
            timer.Start();
        }

        /// <summary>
        /// Clicks c with its form as the active window, as a user's click makes it under a window
        /// manager: Mono on X11 reads the active window from the root window's _NET_ACTIVE_WINDOW and
        /// makes it the owner of a dialog shown with none. Once the message loop runs again no window
        /// is active, so that later boxes can close (Mono closes no form while another modal one is active).
        /// </summary>
        public static void ClickActive(Control c)
        {
            SetActive(c.FindForm().Handle);
            c.BeginInvoke(new Action(() => SetActive(IntPtr.Zero)));
            Click(c);
        }

        private static void SetActive(IntPtr window)
        {
            Type x11 = typeof(Form).Assembly.GetType("System.Windows.Forms.XplatUIX11");
            Func<string, IntPtr> field = name => (IntPtr)x11.GetField(name, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            XChangeProperty(field("DisplayHandle"), field("RootWindow"), field("_NET_ACTIVE_WINDOW"), (IntPtr)33, 32, 0, ref window, 1);
        }

        /// <summary>Xlib's XChangeProperty; type 33 is XA_WINDOW, mode 0 replaces.</summary>
        [System.Runtime.InteropServices.DllImport("libX11")]
        private static extern int XChangeProperty(IntPtr display, IntPtr window, IntPtr property, IntPtr type, int format, int mode, ref IntPtr data, int elements);

        public static void Click(Control c)
        {
            typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { EventArgs.Empty });
        }

        public static T Find<T>(Control root, Func<T, bool> match = null) where T : Control
        {
            return All(root).OfType<T>().FirstOrDefault(c => match == null || match(c));
        }

        public static System.Collections.Generic.IEnumerable<Control> All(Control root)
        {
            foreach (Control c in root.Controls)
            {
                yield return c;
                foreach (Control d in All(c)) yield return d;
            }
        }

        /// <summary>Clicks the button with this text on the next message box; Value then holds its message.</summary>
        public static System.Runtime.CompilerServices.StrongBox<string> AnswerMessage(string button)
        {
            var message = new System.Runtime.CompilerServices.StrongBox<string>();
            WhenShown<Form>(f =>
            {
                message.Value = Find<Label>(f, l => !(l is EltaTec.SyteriaButton)).Text;
                Click(Find<EltaTec.SyteriaButton>(f, b => b.Text == button));
            }, f => f is EltaTec.SyteriaMessageForm);
            return message;
        }

        /// <summary>Pumps messages until done() holds or the time is up.</summary>
        public static bool Until(Func<bool> done, int seconds = 20)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!done() && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            return done();
        }

        /// <summary>
        /// Runs a constructor that shows a message box and then ends the process, on a thread of its
        /// own: gives back the message and stops the thread before the box is closed. The thread is
        /// stopped only while a tick of its own message loop holds it asleep: stopped anywhere else,
        /// it could be in the middle of a native drawing call and take the test run down.
        /// </summary>
        public static string MessageBeforeExit(Action act)
        {
            string text = null;
            EltaTec.SyteriaMessageForm box = null;
            ManualResetEvent read = new ManualResetEvent(false);
            Thread t = new Thread(() =>
            {
                System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
                timer.Tick += (s, e) =>
                {
                    box = Application.OpenForms.OfType<EltaTec.SyteriaMessageForm>().FirstOrDefault(f => f.Visible);
                    if (box == null) return;
                    timer.Stop();
                    text = Find<Label>(box, l => !(l is EltaTec.SyteriaButton)).Text;
                    read.Set();
                    Thread.Sleep(Timeout.Infinite);
                };
                timer.Start();
                try { act(); }
                catch (ThreadAbortException) { Thread.ResetAbort(); box?.Dispose(); }
            });
            t.SetApartmentState(ApartmentState.STA);
            t.IsBackground = true;
            t.Start();
            read.WaitOne(20000);
            t.Abort();
            t.Join(5000);
            return text;
        }
    }
}
