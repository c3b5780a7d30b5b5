/*
 * Registers a system-wide hotkey with Win32 RegisterHotKey against the shared ManagedWinapi
 * dispatch window. It raises HotkeyPressed when that window receives the matching WM_HOTKEY
 * message. Each instance takes a unique id from a lock-guarded static counter, registers in the
 * constructor and then subscribes to the window's messages. The finalizer unregisters and
 * unsubscribes.
 */
using ManagedWinapi.Windows;
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ManagedWinapi;

namespace FenleTia
{
    public class SYTERIAHotkey
    {
        private static readonly Object MyStaticLock = new Object();
        /// <summary>
        /// The counter is pre-incremented, so the first instance gets id 0xA001.
        /// </summary>
        private static int _hotkeyCounter = 0xA000;
        private const Int32 ModAlt = 0x1;
        private const Int32 ModControl = 0x2;
        private const Int32 ModShift = 0x4;
        private const Int32 ModWin = 0x8;
        private const Int32 WmHotkey = 0x0312;
        private readonly Int32 _hotkeyIndex;
        private readonly IntPtr _hWnd;
        [DllImport("user32.dll", SetLastError = true)]
        private static extern Boolean RegisterHotKey(IntPtr hWnd, Int32 id, Int32 fsModifiers, Int32 vlc);
        [DllImport("user32.dll", SetLastError = true)]
        private static extern Boolean UnregisterHotKey(IntPtr hWnd, Int32 id);
        public SYTERIAHotkey(Keys keys, Boolean ctrl, Boolean alt, Boolean shift, Boolean winKey)
        {
            KeyCode = keys;
            Ctrl = ctrl;
            Alt = alt;
            Shift = shift;
            WindowsKey = winKey;
            lock (MyStaticLock)
            {
                // The lock keeps hotkeys built on different threads from sharing an id.
                _hotkeyIndex = ++_hotkeyCounter;
            }
            _hWnd = EventDispatchingNativeWindow.Instance.Handle;
            Enable();
            // The handler is attached after Enable, so a registration that throws leaves none behind.
            EventDispatchingNativeWindow.Instance.EventHandler += NwEventHandler;
        }

        public Keys KeyCode { get; private set; }
        public Boolean Ctrl { get; private set; }
        public Boolean Alt { get; private set; }
        public Boolean Shift { get; private set; }
        public Boolean WindowsKey { get; private set; }

        ~SYTERIAHotkey()
        {
            Disable();
            EventDispatchingNativeWindow.Instance.EventHandler -= NwEventHandler;
        }

        private void Enable()
        {
            // Modifiers are distinct bits summed together; Ctrl+Shift gives 0x2 + 0x4 = 0x6.
            var modifier = 0x0;
            if (Shift) modifier += ModShift;
            if (Ctrl) modifier += ModControl;
            if (Alt) modifier += ModAlt;
            if (WindowsKey) modifier += ModWin;
            var okay = RegisterHotKey(_hWnd, _hotkeyIndex, modifier, (int)KeyCode);
            // RegisterHotKey fails when the combination is already registered; the constructor
            // then throws and returns no instance.
            if (!okay) throw new Exception("Could not register hotkey (already in use).");
        }

        private void Disable()
        {
            UnregisterHotKey(_hWnd, _hotkeyIndex);
        }

        public event EventHandler HotkeyPressed;

        private void NwEventHandler(ref Message m, ref Boolean handled)
        {
            // Every hotkey's handler sees every message on the shared window, so one already
            // handled is skipped.
            if (handled) return;
            if (m.Msg != WmHotkey) return;
            // The WParam id tells this registration apart from the others.
            if (m.WParam.ToInt32() != _hotkeyIndex) return;
            if (HotkeyPressed != null)
                HotkeyPressed(this, EventArgs.Empty);
            handled = true;
        }
    }
}
