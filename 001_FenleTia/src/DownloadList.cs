/*
 * Shows one progress row per streamed file and runs each download on its own background thread
 * with a WebClient. addDownloadQueue builds a 50-pixel panel that holds a progress bar and a
 * title. It appends the panel to lp and its bar to lpo, re-lays out the rows and starts
 * fileDownload, using the panel's name as the key. Progress and completion callbacks return to the
 * UI thread through BeginInvoke and find the bar by matching that name in lp. On success, failure
 * or timeout, removeDownloadQueue drops the row and its wcList entry, and hides the form once no
 * rows remain.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using EltaTec;

namespace FenleTia
{
    public class DownloadList : SyteriaForm
    {
        /// <summary>
        /// The cast throws InvalidCastException if Owner is some other form type, so this form must
        /// be shown with a FrmMain owner before a download starts.
        /// </summary>
        public FrmMain OwnerForm
        {
            get { return (FrmMain)Owner; }
        }

        private Panel paneMain;
        /// <summary>
        /// lp and lpo are parallel lists: the bar at lpo[k] belongs to the panel at lp[k], so
        /// entries are added and removed at the same index.
        /// </summary>
        private List<Panel> lp = new List<Panel>();
        private List<SyteriaProgressBar> lpo = new List<SyteriaProgressBar>();
        private Panel paneLast = new Panel();
        private SyteriaButton btn_close = new SyteriaButton();
        /// <summary>
        /// Download threads add entries here and removeDownloadQueue deletes them, both under lock
        /// (wcList).
        /// </summary>
        public List<MatchWebClient> wcList = new List<MatchWebClient>();
        /// <summary>
        /// When true, the progress and error callbacks cancel their client and release the waiting
        /// thread instead of touching the UI.
        /// </summary>
        public bool isFrmClose = false;
        private System.ComponentModel.IContainer components = null;

        public DownloadList()
        {
            isFrmClose = false;
            InitializeComponent();
        }

        private void DownloadList_Load(object sender, EventArgs e)
        {

        }

        private void initListView()
        {
            // Setting TopMost and then clearing it raises the form above other windows once,
            // without pinning it on top.
            TopMost = true;
            Focus();
            BringToFront();
            TopMost = false;
        }

        private void initSyteriaCustomUI()
        {
            setTitle("Streaming List");
            DisableAllButton = true;
            EnableMinimize = true;
            addBody(paneMain);
            addBody(paneLast);
        }

        private void loadProgress(string title)
        {
        }

        /// <summary>
        /// The panel is named with id, and that string is the key that the progress handler and
        /// removeDownloadQueue use to find the row; i and img_path go to FrmMain.createThumbs after
        /// a successful download.
        /// </summary>
        public void addDownloadQueue(string title, string filesavepath, int id, string url, string img_path, int i, SyteriaDownloadHistory sdh)
        {
            ControlBox = false;
            initSyteriaCustomUI();
            initListView();
            initHideBtn();

            Panel paneContent = new Panel();
            paneContent.Name = id.ToString();
            // The 50-pixel height matches the row spacing that redrawList uses.
            paneContent.Size = new Size(paneMain.Width, 50);
            SyteriaProgressBar syteriaProgressBar = new SyteriaProgressBar();
            Label lbTitle = new Label() { Text = title, AutoEllipsis = true };
            syteriaProgressBar.Dock = DockStyle.Top;
            syteriaProgressBar.Size = new Size(300, 25);
            lbTitle.Dock = DockStyle.Bottom;
            paneContent.Controls.Add(syteriaProgressBar);
            paneContent.Controls.Add(lbTitle);
            lp.Add(paneContent); // ใส่ list ว่ามีของในระบบกี่ตัว
            paneMain.Controls.Add(paneContent);
            lpo.Add(syteriaProgressBar);

            redrawList();

            Show();
            TopMost = true;
            fileDownload(url, paneContent.Name, filesavepath, img_path, i, sdh);
        }

        public void redrawList()
        {
            int index = 0;
            foreach (Panel p in lp)
            {
                // Rows stack top-down: with three rows the panels sit at y = 0, 50 and 100, the
                // hide strip at y = 150, and the form becomes 450 by 250 pixels.
                p.Location = new Point(0, index * 50);
                index++;
            }
            createHideBtn(index);
            Size = new Size(450, index * 50 + 100);
            paneMain.Size = new Size(Width - 50, paneMain.Height);
        }
        public void createHideBtn(int i)
        {
            // Removing paneLast and adding it again keeps it as one control placed below the
            // current rows.
            paneMain.Controls.Remove(paneLast);
            paneLast.Location = new Point(0, i * 50);
            paneLast.Size = new Size(paneMain.Width-20, 20);

            paneMain.Controls.Add(paneLast);
        }

        private void initHideBtn()
        {
            paneLast.Size = new Size(paneMain.Width - 20, 20);

            btn_close.Dock = DockStyle.Top;
            btn_close.Visible = true;
            btn_close.Text = "Hide";
            btn_close.Size = new Size(100, 20);
            // While rows remain, the button only minimizes the form so downloads keep running;
            // with no rows left it hides the form.
            btn_close.Click += (s, e) => 
            {
                if(lp != null)
                {
                    if(lp.Count > 0)
                    {
                        WindowState = FormWindowState.Minimized;
                    }
                    else
                    {
                        TopMost = false;
                        Visible = false;
                        Hide();
                    }
                }
            };
            paneLast.Controls.Add(btn_close);
        }

        /// <summary>
        /// The panel and its bar are removed at the same index so lp and lpo stay aligned; an id
        /// that matches no row leaves both lists unchanged.
        /// </summary>
        public void removeDownloadQueue(string ids)
        {
            int index = 0;
            foreach (Panel p in lp)
            {
                if (p.Name.Equals(ids))
                {
                    paneMain.Controls.RemoveAt(index);
                    p.Dispose();
                    lp.RemoveAt(index);
                    lpo.RemoveAt(index);
                    break;
                }
                index++;
            }
            lock (wcList)
            foreach(MatchWebClient mwc in wcList)
            {
                if(mwc.NAME_ID.Equals(ids))
                {
                    // The list is changed inside the foreach only just before break, so the
                    // enumerator never moves on after the change.
                    wcList.Remove(mwc);
                    break;
                }
            }
            redrawList();

            // When the last row goes, the form hides itself rather than closing, so it can be
            // reused for later downloads.
            if(lp.Count <= 0)
            {
                TopMost = false;
                Visible = false;
                Hide();
            }
        }

        /// <summary>
        /// The thread starts the async download and then blocks until a completion or cancel path
        /// sets its event, or until the 1000-second timeout (16 min 40 s) runs out.
        /// </summary>
        public void fileDownload(string url, string name, string fileSavePath, string img_path, int i, SyteriaDownloadHistory sdh)
        {
            Thread downThread;
            // Each download waits on an event of its own: another download's end does not release it.
            ManualResetEvent _manualReset = new ManualResetEvent(false);
            downThread = new Thread(() =>
            {
                WebClient client = new WebClient();
                lock (wcList) wcList.Add(new MatchWebClient(client, name));
                client.Proxy = OwnerForm.getProxy();
                client.DownloadProgressChanged += new DownloadProgressChangedEventHandler((s, e) => 
                {
                    if(!isFrmClose)
                    {
                        this.BeginInvoke(new MethodInvoker(delegate
                        {
                            try
                            {
                                double bytesIn = e.BytesReceived;
                                double totalBytes = e.TotalBytesToReceive;
                                // Example: 512 of 2048 bytes gives 25.0, which is truncated to a
                                // bar value of 25.
                                double percentage = bytesIn / totalBytes * 100;
                                int ii = 0;
                                // ii follows the position in lp so that lpo[ii] is the bar for the
                                // matching panel.
                                foreach (Panel p in lp)
                                {
                                    if (p.Name.Equals(name))
                                    {
                                        lpo[ii].Value = int.Parse(Math.Truncate(percentage).ToString());
                                    }
                                    ii++;
                                }
                            }
                            catch (Exception ex)
                            {
                                // Any exception raised while updating the bar is shown in a
                                // message box instead of ending the callback.
                                SyteriaMessageBox.Show(ex.ToString());
                            }

                        }));
                    }
                    else
                    {
                        client.CancelAsync();
                        _manualReset.Set();
                    }
                                    
                });
                client.DownloadFileCompleted += new AsyncCompletedEventHandler((s, e) =>
                {
                    // On success the download date is recorded, the history is stored and
                    // thumbnails are built on the UI thread before the row is removed.
                    if (!e.Cancelled && e.Error == null)
                    {
                        this.BeginInvoke(new MethodInvoker(delegate
                        {
                            sdh.download_record_date = System.DateTime.Now.ToShortDateString();
                            OwnerForm.storeDownloadHistory(sdh);
                            OwnerForm.createThumbs(i, img_path);
                            client.Dispose();
                            removeDownloadQueue(name);
                            _manualReset.Set();
                        }));
                    }
                    else
                    {
                        if (!isFrmClose)
                        {
                            this.BeginInvoke(new MethodInvoker(delegate
                            {
                                client.Dispose();
                                // On failure the partly written file is deleted before the row is
                                // removed.
                                if (File.Exists(fileSavePath))
                                {
                                    File.Delete(fileSavePath);
                                }
                                SyteriaMessageBox.Show("ไม่สามารถประมวลผลไฟล์ จากเซิฟเวอร์ได้");
                                removeDownloadQueue(name);
                                _manualReset.Set();
                            }));
                        }
                        else
                        {
                            client.CancelAsync();
                            _manualReset.Set();
                        }
                    }
                });
                client.DownloadFileAsync(new Uri(url), fileSavePath);
                // WaitOne returns false only if no handler has set the event within 1000 seconds;
                // the error message and row removal then run on the UI thread.
                if (!_manualReset.WaitOne(TimeSpan.FromSeconds(1000)))
                {
                    this.BeginInvoke(new MethodInvoker(delegate
                    {
                        SyteriaMessageBox.Show("ไม่สามารถเชื่อมต่อกับเซิฟเวอร์");
                        removeDownloadQueue(name);
                        _manualReset.Set();
                    }));
                }
            }) { IsBackground = true };
            downThread.Start();
        }

        public void clearDownloadList()
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                // components holds designer-created components; the panels added at run time
                // belong to Controls and are disposed by the base form.
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.paneMain = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // paneMain
            // 
            this.paneMain.AutoScroll = true;
            this.paneMain.Location = new System.Drawing.Point(12, 12);
            this.paneMain.Name = "paneMain";
            this.paneMain.Size = new System.Drawing.Size(400, 243);
            this.paneMain.TabIndex = 0;
            // 
            // DownloadList
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(450, 267);
            this.Controls.Add(this.paneMain);
            this.Name = "DownloadList";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Streaming List";
            this.Load += new System.EventHandler(this.DownloadList_Load);
            this.ResumeLayout(false);

        }
    }

}
