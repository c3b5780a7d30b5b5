/*
 * Plays an encrypted audio or video file in an embedded Windows Media Player control. The
 * constructor builds the player first, then reads the whole file and decrypts it. It writes the
 * plain bytes to a randomly named temp file with an .mp3 or .mp4 extension and plays that copy.
 * While the form is open, it is registered as an application message filter that turns Escape into
 * leaving full screen; FormClosing unregisters it, closes the player and deletes the temp copy.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using EltaTec;
using AxWMPLib;
using WMPLib;
using System.IO;
using System.Security.Cryptography;


namespace FenleTia
{
    public class FrmPlayMedia : SyteriaForm , IMessageFilter
    {
        /// <summary>
        /// The Win32 key-down message number, compared against each filtered message in
        /// PreFilterMessage.
        /// </summary>
        private const uint WM_KEYDOWN = 0x0100;

        AxWindowsMediaPlayer wmp;
        private SyteriaButton btnClose ;
        private SyteriaButton btnFullscrn;
        private TableLayoutPanel tlp;
        private Panel pane_main;
        /// <summary>
        /// Static, so each new FrmPlayMedia overwrites these for every instance.
        /// </summary>
        private static String mUrl;
        private static String mMedia_type;
        private String temp_media_url;
        private IContainer components = null;

        public FrmPlayMedia(String url, String media_type)
        {
            mUrl = url;
            mMedia_type = media_type;
            InitializeComponent();
            initSyteriaForm();
            // initControls must run before createTempMedia, because that calls playMedia, which
            // uses wmp.
            initControls();

            if (mMedia_type.Equals(SyteriaMedia.TAG_MEDIA_AUDIO))
            {
                createTempMedia(mUrl, mMedia_type);
            } else
            {
                createTempMedia(mUrl, mMedia_type);
            }

            // Registered once the player is built and playing, so a constructor that throws leaves
            // no filter behind; removed in FormClosing. While registered, the filter receives every
            // message in the application.
            Application.AddMessageFilter(this);
        }

        private void playMedia(String url)
        {
            wmp.enableContextMenu = false;
            wmp.uiMode = "full";
            wmp.URL = url;
            wmp.Ctlcontrols.play();
        }


        private void createTempMedia(string filename, String mediaType)
        {
            // Opened outside the try, so a missing or locked file throws straight out of the
            // constructor.
            FileStream fileStream = new FileStream(filename, FileMode.Open, FileAccess.Read);
            BinaryReader binaryReader = new BinaryReader(fileStream);

            try
            {
                // Reads the whole file into one array; a file over Int32.MaxValue bytes makes
                // Convert.ToInt32 throw OverflowException.
                byte[] encrypted = binaryReader.ReadBytes(Convert.ToInt32(fileStream.Length));

                // Decrypted with the counterpart of the encryption that MakeEncryptFile applied.
                byte[] decode = SyteriaEncryptTools.CallDecrypt(encrypted);

                // Any media type other than the audio tag is written with the .mp4 extension.
                String extension = ".mp4";
                if (mediaType.Equals(SyteriaMedia.TAG_MEDIA_AUDIO))
                {
                    extension = ".mp3";
                }

                // GetRandomFileName gives a new name on each call, so each form plays its own copy
                // and deletes only that one.
                temp_media_url = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + extension);


                File.WriteAllBytes(temp_media_url, decode);
            }
            finally
            {
                // Runs even when decryption or the write throws; playback then never starts, since
                // playMedia comes after this block.
                fileStream.Close();
                binaryReader.Close();

            }

            playMedia(temp_media_url);

        }



        private void initSyteriaForm()
        {
            DisableAllButton = true;
            setTitle("Media Player");
            Size = new System.Drawing.Size(800, 600);
            StartPosition = FormStartPosition.CenterScreen;
            ShowInTaskbar = false;
            EnableMaximize = true;


            // Attached before wmp is created, but it runs only when the form closes, after
            // initControls has built the player.
            this.FormClosing += (s,e)=>
            {
                Application.RemoveMessageFilter(this);
                wmp.close();
                if (File.Exists(temp_media_url))
                {
                    File.Delete(temp_media_url);
                }
            };
            

        }

        private void initControls()
        {

            pane_main = new Panel();
            pane_main.Dock = DockStyle.Fill;


            // BeginInit and EndInit bracket the ActiveX setup and its placement in the layout.
            wmp = new AxWindowsMediaPlayer();
            ((System.ComponentModel.ISupportInitialize)(this.wmp)).BeginInit();
            this.wmp.Dock = DockStyle.Fill;
            wmp.Name = "wmp";

            // 
            // btnClose
            // 
            btnClose = new SyteriaButton("Close");
       
            btnClose.Dock = DockStyle.Fill;
            btnClose.Click += (s, e) =>
            {
               
                    // Close's FormClosing closes the player and deletes the temporary file.
                    DialogResult = DialogResult.Cancel;
                    Close();
            };
            // 
            // btnFullscrn
            // 
            btnFullscrn = new SyteriaButton(Properties.Resources.ic_fullscreen, 50, 50);
          
            btnFullscrn.Dock = DockStyle.Fill;
            btnFullscrn.Click += (s, e) =>
            {
                // Full screen is entered only while playing; a paused or stopped player ignores
                // the button.
                if(wmp.playState == WMPPlayState.wmppsPlaying)
                {
                    wmp.fullScreen = true;
                }
            };

            // The player fills a 90% row; the 10% row holds Close (80%) and full screen (20%) side
            // by side.
            var cols = new[] { "100P" };
            var rows = new[] { "90P", "10P" };
            tlp = SyteriaFucntion.CreateTableLayoutPanel(cols, rows, DockStyle.Fill);
            tlp.Controls.Add(wmp, 0, 0);

          
            cols = new[] { "80P", "20P" };
            rows = new[] { "100P" };
            TableLayoutPanel tableLayoutPanel = SyteriaFucntion.CreateTableLayoutPanel(cols, rows, DockStyle.Fill);
            tableLayoutPanel.Controls.Add(btnClose, 0, 0);
            tableLayoutPanel.Controls.Add(btnFullscrn, 1, 0);
            tlp.Controls.Add(tableLayoutPanel, 0, 1);

            ((System.ComponentModel.ISupportInitialize)(this.wmp)).EndInit();
            pane_main.Controls.Add(tlp);
            addBody(pane_main);

        }

        public bool PreFilterMessage(ref Message m)
        {
            // Only Escape is consumed while this filter is registered; every other key goes on.
            if (m.Msg == WM_KEYDOWN)
            {
                // WParam carries the virtual-key code, and masking with Keys.KeyCode keeps only
                // the key-code bits.
                Keys key = (Keys)(int)m.WParam & Keys.KeyCode;
                if (key == Keys.Escape)
                {
                   // Sets fullScreen false even when the player is not in full screen. Returning
                   // true stops Escape from reaching any window while the filter is registered.
                   wmp.fullScreen = false;
                   return true;
                }
            }
            return false;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The ClientSize set here is replaced by the 800 by 600 Size that initSyteriaForm sets
        /// after it.
        /// </summary>
        private void InitializeComponent()
        {
            SuspendLayout();
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(292, 273);
            Name = "FrmPlayMedia";
            this.Text = "FrmPlayMedia";
            ResumeLayout(false);
        }
       
    }
}
