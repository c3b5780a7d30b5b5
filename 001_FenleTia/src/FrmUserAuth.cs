using System;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using EltaTec;

namespace FenleTia
{
    /// <summary>
    /// Sign-in for a protected document. OK reads the hardware signature (SyteriaInvokeHw), then asks
    /// the rights server (SyteriaConnect); both answer through Invoke on this form. A granted reply
    /// sets the document settings and closes the form with DialogResult.OK.
    /// </summary>
    public class FrmUserAuth : SyteriaForm
    {
        public Notify HardwareNotifier;
        public NotifyServer ServerNotification;
        private string file_;
        private string server_;
        private SyteriaTextBox stb_user, stb_password;
        private SyteriaButton sb_ok, sb_cancel;
        private SyteriaWaitingBar swb;

        /// <summary>
        /// The document id is the file's name without extension; server is the library's short name.
        /// </summary>
        public FrmUserAuth(string file, string server)
        {
            file_ = file;
            server_ = server;
            HardwareNotifier = new Notify(hardwareReceived);
            ServerNotification = new NotifyServer(serverReplied);
            setTitle("Protected Document : " + Path.GetFileName(file));
            DisableAllButton = true;
            Size = new Size(420, 220);
            ShowInTaskbar = false;
            initControls();
        }

        private void initControls()
        {
            stb_user = new SyteriaTextBox { Dock = DockStyle.Fill };
            stb_password = new SyteriaTextBox { Dock = DockStyle.Fill, PasswordChar = '*' };
            swb = new SyteriaWaitingBar { Dock = DockStyle.Fill, Visible = false };
            sb_ok = new SyteriaButton("OK") { Dock = DockStyle.Fill };
            sb_ok.Click += (s, e) =>
            {
                if (stb_user.textBox.Text.Equals("") || stb_password.textBox.Text.Equals(""))
                {
                    SyteriaMessageBox.Show("Invalid Input");
                    return;
                }
                setWaiting(true);
                new Thread(new SyteriaInvokeHw(this).GetHardWareSignature) { IsBackground = true }.Start();
            };
            sb_cancel = new SyteriaButton("Cancel") { Dock = DockStyle.Fill };
            sb_cancel.Click += (s, e) => { DialogResult = DialogResult.Cancel; };

            TableLayoutPanel tlp = SyteriaFucntion.CreateTableLayoutPanel(new[] { "30P", "35P", "35P" }, new[] { "30A", "30A", "30A", "30A" }, DockStyle.Fill);
            tlp.Controls.Add(new Label { Text = "Username :", Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleRight }, 0, 0);
            tlp.Controls.Add(stb_user, 1, 0);
            tlp.Controls.Add(new Label { Text = "Password :", Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleRight }, 0, 1);
            tlp.Controls.Add(stb_password, 1, 1);
            tlp.Controls.Add(sb_ok, 1, 2);
            tlp.Controls.Add(sb_cancel, 2, 2);
            tlp.Controls.Add(swb, 0, 3);
            tlp.SetColumnSpan(stb_user, 2);
            tlp.SetColumnSpan(stb_password, 2);
            tlp.SetColumnSpan(swb, 3);
            addBody(tlp);
        }

        private void setWaiting(bool waiting)
        {
            swb.Visible = waiting;
            sb_ok.Enabled = !waiting;
            stb_user.Enabled = !waiting;
            stb_password.Enabled = !waiting;
        }

        private void hardwareReceived(SyteriaHardwareInfo.GetInfo info)
        {
            SyteriaConnect sc = new SyteriaConnect(info, this, stb_user.textBox.Text, stb_password.textBox.Text, Path.GetFileNameWithoutExtension(file_), server_);
            new Thread(sc.GetVariable) { IsBackground = true }.Start();
        }

        /// <summary>
        /// An ERROR reply, or one that does not let the document be viewed, is a refusal. Otherwise
        /// each line of the reply is one setting for SyteriaDocSetting.LoadExternal.
        /// </summary>
        private void serverReplied(string reply)
        {
            setWaiting(false);
            if (!reply.StartsWith("ERROR"))
            {
                SyteriaDocSetting.LoadExternal(reply.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries));
                if (FrmMain.BookSetting.DocView)
                {
                    DialogResult = DialogResult.OK;
                    return;
                }
            }
            SyteriaMessageBox.Show("The rights server refused this document (" + reply.Split('\n')[0].Trim() + ")");
        }
    }
}
