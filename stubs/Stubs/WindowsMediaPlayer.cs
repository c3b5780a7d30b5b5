// Stand-in for the Windows Media Player control (AxWMPLib, WMPLib; see README.md): the members
// FrmPlayMedia calls. A plain player: it takes the URL of a file, plays and closes it (shown as the
// file and its play state), and goes full screen by maximising its window.
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using WMPLib;

namespace WMPLib
{
    public enum WMPPlayState
    {
        wmppsUndefined = 0,
        wmppsStopped = 1,
        wmppsPlaying = 3
    }
}

namespace AxWMPLib
{
    public class AxWindowsMediaPlayer : Label, ISupportInitialize
    {
        public class Controls
        {
            private readonly AxWindowsMediaPlayer player;

            internal Controls(AxWindowsMediaPlayer p) { player = p; }

            public void play()
            {
                player.set(File.Exists(player.URL) ? WMPPlayState.wmppsPlaying : WMPPlayState.wmppsUndefined);
            }

            public void stop() { player.set(WMPPlayState.wmppsStopped); }
        }

        private bool full;

        public AxWindowsMediaPlayer()
        {
            Ctlcontrols = new Controls(this);
            TextAlign = ContentAlignment.MiddleCenter;
            BackColor = Color.Black;
            ForeColor = Color.White;
        }

        public bool enableContextMenu { get; set; }
        public string uiMode { get; set; }
        public string URL { get; set; }
        public Controls Ctlcontrols { get; private set; }
        public WMPPlayState playState { get; private set; }

        public bool fullScreen
        {
            get { return full; }
            set
            {
                full = value;
                Form f = FindForm();
                if (f != null) f.WindowState = full ? FormWindowState.Maximized : FormWindowState.Normal;
            }
        }

        public void close()
        {
            URL = "";
            set(WMPPlayState.wmppsUndefined);
        }

        private void set(WMPPlayState state)
        {
            playState = state;
            Text = state == WMPPlayState.wmppsPlaying ? Path.GetFileName(URL) + " (" + new FileInfo(URL).Length + " bytes): playing" : state.ToString();
        }

        public void BeginInit() { }

        public void EndInit() { }
    }
}
