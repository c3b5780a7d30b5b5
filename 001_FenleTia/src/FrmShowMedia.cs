/*
 * Lists media items as rows, each with a type icon, a button that plays or downloads the item, and
 * a hidden progress bar, and downloads, encrypts and stores items that are missing. The
 * constructor builds one button per item in initSB, then initControls wraps each button with its
 * icon and progress bar. The lists lsb and list_pb stay in the same order as lsm_, so index j
 * names one row in all three. A click either plays the stored file through FrmPlayMedia or calls
 * fileDownload, which fetches into a temp file on a worker thread and then encrypts it into the
 * media folder under a .2ea or .2ev name. Waits run on the UI thread as short sleeps that pump
 * Application.DoEvents, so the form keeps repainting and callbacks marshalled to it still run.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Net;
using System.Threading;
using EltaTec;

namespace FenleTia
{
    public partial class FrmShowMedia : SyteriaForm
    {
        /// <summary>
        /// Media items in display order; row j of the form belongs to lsm_[j].
        /// </summary>
        System.Collections.Generic.List<SyteriaMedia> lsm_;
        int media_count_;
        private Panel pane_main = new Panel();
        private TableLayoutPanel tlp;
        private Panel pane_top = new Panel();
        private SyteriaButton sb_cancel;
        /// <summary>
        /// Button width is the client width at construction, less the status icon width and a
        /// 50-pixel margin.
        /// </summary>
        private Size sb_size;
        private Size status_size;

        /// <summary>
        /// Icons are scaled once here and shared by every row: status icons are 50x50 and button
        /// icons are 40x40.
        /// </summary>
        System.Drawing.Image ic_audio = new Bitmap(Properties.Resources.ic_audio, 50, 50);
        System.Drawing.Image ic_video = new Bitmap(Properties.Resources.ic_video, 50, 50);
        System.Drawing.Image ic_play = new Bitmap(Properties.Resources.ic_play, 40, 40);
        System.Drawing.Image ic_download = new Bitmap(Properties.Resources.ic_download, 40, 40);


        /// <summary>
        /// Read once at construction; every path built by this form is rooted here.
        /// </summary>
        private string media_folder = FrmMain.media_folder;


        /// <summary>
        /// Reassigned for each row, so after initControls it holds only the last row built.
        /// </summary>
        private TableLayoutPanel media_item;
        private List<SyteriaButton> lsb = new List<SyteriaButton>();
        private List<Panel> media_bar = new List<Panel>();
        private SyteriaWaitingBar swb;
        private List<SyteriaProgressBar> list_pb = new List<SyteriaProgressBar>();

        /// <summary>
        /// media_list must not be null; the row count is fixed from its size at this point.
        /// </summary>
        public FrmShowMedia(List<SyteriaMedia> media_list)
        {
            status_size = new Size(50, 50);
            sb_size = new Size(this.ClientSize.Width - status_size.Width - 50, 50);
            lsm_ = media_list;
            media_count_ = lsm_.Count;

            // initSB must run before initControls, because initControls iterates the buttons that
            // initSB puts in lsb.
            InitializeComponent();
            initForm();

            initSB();
            initControls();
        }

        private void initSB()
        {
            SyteriaButton sb;

            for (int i = 0; i < media_count_; i++)
            {
                String mediaPath;
                // Any type other than the audio tag is treated as video. The name maps as "a.mp3"
                // to "a.2ea"; Replace acts on every occurrence in the name, not only at the end.
                if (lsm_[i].MEDIA_TYPE.Equals(SyteriaMedia.TAG_MEDIA_AUDIO))
                {
                    mediaPath = FrmMain.setLocalPath(media_folder + "\\" + lsm_[i].MEDIA_NAME.Replace(".mp3", ".2ea"));

                }
                else { mediaPath = FrmMain.setLocalPath(media_folder + "\\" + lsm_[i].MEDIA_NAME.Replace(".mp4", ".2ev")); }
                // The download icon marks items whose encrypted file is not yet present; the play
                // icon marks the rest.
                if (!File.Exists(mediaPath))
                {
                    sb = new SyteriaButton(ic_download, 40, 40, lsm_[i].MEDIA_TITLE);

                }
                else
                {
                    sb = new SyteriaButton(ic_play, 40, 40, lsm_[i].MEDIA_TITLE);
                }
                sb.Size = sb_size;
                lsb.Add(sb);

            }
        }

        private void initControls()
        {

            pane_top.Dock = DockStyle.Fill;
            pane_top.AutoScroll = true;

            PictureBox media_status;
            // j counts rows alongside the foreach, indexing lsm_ and list_pb in step with lsb.
            int j = 0;

            foreach (var sb in lsb)
            {
                media_status = new PictureBox();
                media_status.Size = status_size;
                media_status.Dock = DockStyle.Fill;
                if (lsm_[j].MEDIA_TYPE.Equals(SyteriaMedia.TAG_MEDIA_AUDIO))
                {
                    media_status.Image = ic_audio;

                }
                else
                {
                    media_status.Image = ic_video;
                }
                SyteriaProgressBar pb = new SyteriaProgressBar();
                pb.Value = 0;
                // The bar is shown only while fileDownload runs for this row.
                pb.Visible = false;
                pb.Dock = DockStyle.Fill;
                list_pb.Add(pb);
                sb.Dock = DockStyle.Fill;


                // original_media_path_ keeps the .mp3/.mp4 extension. It is passed to fileDownload as
                // the save path, and fileDownload strips the extension itself.
                String media_path_ = FrmMain.setLocalPath(media_folder + "\\" + lsm_[j].MEDIA_NAME);
                String original_media_path_ = media_path_;
                if (lsm_[j].MEDIA_TYPE.Equals(SyteriaMedia.TAG_MEDIA_AUDIO))
                {
                    media_path_ = media_path_.Replace(".mp3", ".2ea");
                }
                else
                {
                    media_path_ = media_path_.Replace(".mp4", ".2ev");
                }

                // The values are copied into locals declared inside the loop body, so each click
                // handler keeps its own row's link, type, bar and button even though j moves on.
                string tMediaLink = lsm_[j].MEDIA_LINK;
                string tMediaType = lsm_[j].MEDIA_TYPE;
                SyteriaProgressBar spb = list_pb[j];
                SyteriaButton sb_bf = lsb[j];


                sb.Click += new EventHandler((s, e) =>
                {

                    // When setLocalPath(media_path_) names an existing file, nothing happens.
                    // Otherwise the item plays if media_path_ itself exists, and is downloaded if
                    // it does not and a connection is found.
                    if (!File.Exists(FrmMain.setLocalPath(media_path_)))
                    {
                        if (File.Exists(media_path_))
                        {
                            FrmPlayMedia frmPlayMedia = new FrmPlayMedia(media_path_, tMediaType);

                            frmPlayMedia.ShowDialog();

                            // After the player closes with Cancel, the list stays locked behind
                            // the waiting bar for about one second: 100 passes of 10 ms each,
                            // pumping messages between them.
                            if (frmPlayMedia.DialogResult == DialogResult.Cancel)
                            {

                                swb.Visible = true;
                                disableForm();
                                for (int c = 0; c < 1000; c += 10)
                                {
                                    System.Threading.Thread.Sleep(10);
                                    Application.DoEvents();
                                }
                                swb.Visible = false;
                                enableForm();


                            }

                        }
                        else
                        {
                            if (SyteriaFucntion.hasInternetConnection())
                            {
                                // GetTempFileName creates an empty file and returns its path;
                                // fileDownload deletes that file on failure or after encrypting
                                // it.
                                string tempPath = System.IO.Path.GetTempFileName();
                                fileDownload(tMediaLink, spb, sb_bf, original_media_path_, tMediaType, tempPath);
                            }
                            else
                            {
                                SyteriaMessageBox.Show("ไม่พบการเชื่อมต่ออินเตอร์เน็ต กรุณาลองใหม่อีกครั้ง");
                            }

                        }
                    }
                    else
                    {

                    }


                });
                // Each row puts the type icon and the button side by side, with the progress bar
                // spanning both columns underneath.
                media_item = SyteriaFucntion.CreateTableLayoutPanel(new[] { "50A", "100P" }, new[] { "50A", "10A" }, DockStyle.None);
                // The row is as wide as the button plus the icon, and 50 + 15 = 65 pixels high.
                media_item.Size = new Size(sb_size.Width + media_status.Width, sb_size.Height + 15);
                // Rows are placed by hand at absolute positions 60 pixels apart inside the
                // scrolling pane_top; the fourth row (j = 3) sits at y = 180.
                media_item.Location = new Point(0, j * 60);
                media_item.Controls.Add(media_status, 0, 0);
                media_item.Controls.Add(sb, 1, 0);
                media_item.Controls.Add(pb, 0, 1);
                media_item.SetColumnSpan(pb, 2);
                pane_top.Controls.Add(media_item);
                j++;

            }

            sb_cancel = new SyteriaButton("Cancel");
            sb_cancel.Dock = DockStyle.Fill;
            sb_cancel.Click += new EventHandler((s, e) => { this.Close(); });
            swb = new SyteriaWaitingBar();
            // The waiting bar is visible from the start and is hidden by the Shown handler below.
            swb.Visible = true;
            swb.Dock = DockStyle.Fill;
            tlp = SyteriaFucntion.CreateTableLayoutPanel(new[] { "P100" },
                new[] {"P90","P10" }, DockStyle.Fill);
            tlp.Controls.Add(pane_top, 0, 0);
            tlp.Controls.Add(sb_cancel, 0, 1);

            // The outer table puts the list and Cancel button above the waiting bar.
            TableLayoutPanel t_main = SyteriaFucntion.CreateTableLayoutPanel(new[] { "P100", }, new[] { "P90", "P10" }, DockStyle.Fill);

            t_main.Controls.Add(tlp, 0, 0);
            t_main.Controls.Add(swb, 0, 1);

            pane_main.Dock = DockStyle.Fill;
            pane_main.Controls.Add(t_main);
            this.addBody(pane_main);

            // The list stays locked until Shown, which pumps messages for about one second before
            // hiding the waiting bar and enabling the form.
            disableForm();
            this.Shown += new EventHandler((s, e) =>
            {
                for (int i = 0; i < 1000; i += 10)
                {
                    System.Threading.Thread.Sleep(10);
                    Application.DoEvents();
                }
                swb.Visible = false;
                enableForm();

            });
            this.Load += new EventHandler((s, e) =>
            {



            });

        }

        private void initForm()
        {
            this.DisableAllButton = true;
            this.setTitle("Select Media");
            this.Size = new Size(500, 500);
            this.StartPosition = FormStartPosition.CenterScreen;
            this.ShowInTaskbar = false;
        }
        /// <summary>
        /// tlp holds pane_top and therefore every row button, so these two methods lock or unlock
        /// the whole list together with Cancel.
        /// </summary>
        private void enableForm() { sb_cancel.Enabled = true; tlp.Enabled = true; }
        private void disableForm() { sb_cancel.Enabled = false; tlp.Enabled = false; }


        /// <summary>
        /// fileDownload reads the proxy through this cast, so the form must be shown with a FrmMain
        /// as its Owner.
        /// </summary>
        public FrmMain OwnerForm { get { return (FrmMain)Owner; } }

        /// <summary>
        /// Containment is tested on full paths after giving the base exactly one trailing
        /// separator, so with base "C:\m" a path "C:\m2\a" does not match. The comparison ignores
        /// case, an empty base means the current directory, and any exception from path handling
        /// gives false.
        /// </summary>
        private bool isInMediaFolder(string path)
        {
            try
            {
                string baseDir = FrmMain.setLocalPath(media_folder);
                baseDir = Path.GetFullPath(string.IsNullOrEmpty(baseDir) ? "." : baseDir)
                    .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                return Path.GetFullPath(path).StartsWith(baseDir, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Blocks the calling UI thread, while pumping messages, until the download and the
        /// encryption finish. fileSavePath is expected to end in .mp3 or .mp4 and to lie inside the
        /// media folder; tempPath names the file that receives the download.
        /// </summary>
        public void fileDownload(string url, SyteriaProgressBar spb, SyteriaButton sb, string fileSavePath, string mediaType, string tempPath)
        {
            // -1 means no outcome yet, 1 means the download succeeded and 0 means it failed. It is
            // written by callbacks running on the UI thread.
            int _endKey = -1;

            // The target is checked before any control changes. If it is refused, the temp file is
            // removed and a message is shown.
            if (!isInMediaFolder(fileSavePath.Replace(".mp4", "").Replace(".mp3", "")))
            {
                if (File.Exists(tempPath))
                { File.Delete(tempPath); }

                SyteriaMessageBox.Show("ไม่สามารถประมวลผลไฟล์ จากเซิฟเวอร์ได้");
                return;
            }

            sb.Enabled = false;
            spb.Visible = true;
            // "C:\m\song.mp3" becomes "C:\m\song"; the encrypted extension is appended when the
            // file is written.
            fileSavePath = fileSavePath.Replace(".mp4", "");
            fileSavePath = fileSavePath.Replace(".mp3", "");
            // Each download has an event of its own, set by its completion, failure or timeout
            // callback: another row's download does not end this one's wait.
            ManualResetEvent _manualReset = new ManualResetEvent(false);

            Thread thread = new Thread(() =>
            {
                WebClient webClient = new WebClient();
                webClient.Proxy = this.OwnerForm.getProxy();
                webClient.DownloadProgressChanged += new DownloadProgressChangedEventHandler(
                    (s, e) =>
                    {
                        // Progress events are marshalled to the UI thread: 512 of 2048 bytes gives
                        // 25. With a total of 0, 0/0 is NaN, int.Parse("NaN") throws, and the
                        // catch marks the download as failed and shows the exception text.
                        this.BeginInvoke((MethodInvoker)(() =>
                        {
                            try
                            {
                                double bytesIn = e.BytesReceived;
                                double totalBytes = e.TotalBytesToReceive;

                                double percentage = bytesIn / totalBytes * 100;
                                spb.Value = int.Parse(Math.Truncate(percentage).ToString());
                            }
                            catch (Exception exception)
                            {
                                _endKey = 0;


                                SyteriaMessageBox.Show(exception.ToString());

                            }
                        }));
                    });

                webClient.DownloadFileCompleted += new AsyncCompletedEventHandler(

                    (s, e) =>
                    {
                        // The event is set in the same UI callback that sets _endKey to 1, so
                        // _endKey is already 1 when the waiting loop below reads it.
                        if (!e.Cancelled && e.Error == null)
                        {
                            this.BeginInvoke((MethodInvoker)(() =>
                            {

                                _manualReset.Set();
                                spb.Visible = false;
                                sb.setImage = ic_play;
                                sb.Enabled = true;
                                _endKey = 1;
                                webClient.Dispose();


                            }));
                        }
                        else
                        {
                            // On error or cancellation the temp file is deleted and the row shows
                            // the download icon again.
                            this.BeginInvoke((MethodInvoker)(() =>
                            {
                                if (File.Exists(tempPath))
                                { File.Delete(tempPath); }

                                SyteriaMessageBox.Show("ไม่สามารถประมวลผลไฟล์ จากเซิฟเวอร์ได้");
                                sb.setImage = ic_download;
                                _endKey = 0;
                                _manualReset.Set();
                                webClient.Dispose();
                            }));
                        }
                    });

                // DownloadFileAsync returns at once, and the thread then blocks on the event. The
                // event is set only by callbacks sent through BeginInvoke, which run because the
                // UI thread below pumps DoEvents.
                webClient.DownloadFileAsync(new Uri(url), tempPath);


                // The wait is 1000 seconds, about 16.7 minutes. On timeout the row is marked
                // failed and its icon restored; the transfer itself is not cancelled here.
                if (!_manualReset.WaitOne(TimeSpan.FromSeconds(1000)))
                {
                    this.BeginInvoke((MethodInvoker)(() =>
                        {
                            SyteriaMessageBox.Show("ไม่สามารถเชื่อมต่อกับเซิฟเวอร์");
                            sb.setImage = ic_download;
                            _endKey = 0;
                            _manualReset.Set();
                        }));
                }

            });

            // As a background thread it does not keep the process alive at exit.
            thread.IsBackground = true;
            thread.Start();
            // The UI thread waits in 10 ms slices and pumps messages between them, so the
            // callbacks above can run.
            while (thread.IsAlive)
            {
                Thread.Sleep(10);
                Application.DoEvents();
            }
            // One more second of pumping lets callbacks queued just before the thread ended run
            // before _endKey is read, for example the one posted on timeout.
            Thread.Sleep(1000);
            Application.DoEvents();


            if (_endKey != -1)
            {
                if (_endKey == 1)
                {

                    // A media type matching neither tag leaves the extension empty, so the output
                    // file gets no extension.
                    string fileExt = "";
                    if (mediaType.Equals(SyteriaMedia.TAG_MEDIA_AUDIO))
                    {
                        fileExt = ".2ea";
                    }
                    else if (mediaType.Equals(SyteriaMedia.TAG_MEDIA_VIDEO))
                    {
                        fileExt = ".2ev";
                    }

                    // -1 means not finished, 1 means the output file exists after encryption and 0
                    // means it does not.
                    int key = -1;
                    Thread encryptThread = new Thread(() =>
                    {
                        SyteriaEncryptTools.MakeEncryptFile(tempPath, fileSavePath + fileExt);
                        if (File.Exists(fileSavePath + fileExt))
                        {
                            key = 1;
                        }
                        else
                        {
                            key = 0;
                        }

                    });
                    // Encryption runs on a worker thread while the waiting bar shows and the UI
                    // thread pumps messages.
                    swb.Visible = true;
                    encryptThread.IsBackground = true;
                    encryptThread.Start();
                    while (encryptThread.IsAlive)
                    {
                        Thread.Sleep(10);
                        Application.DoEvents();

                    }
                    Thread.Sleep(1000);
                    Application.DoEvents();
                    if (key != -1)
                    {
                        if (key == 1)
                        {
                        }
                        else
                        {
                            // MakeEncryptFile has said so; with no file to play, the row offers the
                            // download again.
                            sb.setImage = ic_download;
                        }

                    }
                    swb.Visible = false;

                    // The temp file is removed after encryption whatever key turned out to be.
                    if (File.Exists(tempPath))
                    { File.Delete(tempPath); }

                }
                else if (_endKey == 0)
                {
                   
                }
            }

            // The button is re-enabled for every outcome, including when _endKey is still -1.
            sb.Enabled = true;
        }

    }
}
