/*
 * Runs an auto-update window that downloads a new copy of an executable and then EltaTec.dll,
 * keeping the old files as .bak backups. The command-line arguments give a base address, the
 * application name and an optional proxy host and port. Any rejected argument shows a message and
 * ends the process. Once the window is shown, download backs up the target file and starts a
 * background thread whose WebClient fetches the file asynchronously. Progress reaches the progress
 * bar and label through BeginInvoke. Finishing the executable starts the library download;
 * finishing the library launches the updated application and exits; any failure restores the .bak
 * file and exits.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using EltaTec;
using System.Net;
using System.ComponentModel;
using System.Threading;
using System.Reflection;
using System.IO;
using System.Diagnostics;

namespace GartaDex
{
    public partial class FrmMain : SyteriaForm
    {
        private Panel pane_main;
        TableLayoutPanel tlp;
        private SyteriaProgressBar spb;
        private string dllname = "EltaTec.dll";       
        private string updating = "Updating...";

        private static ManualResetEvent _manualReset = new ManualResetEvent(false);
        /// <summary>
        /// Stays null unless four arguments are given, and is assigned to WebClient.Proxy as it is.
        /// </summary>
        private WebProxy wp;

        private String UPDATE_URL_APP;
        private String UPDATE_URL_DLL;  
        /// <summary>
        /// Both save paths lie in the folder of the entry assembly and are set only after the
        /// target executable is found there.
        /// </summary>
        private String APP_SAVE_PATH;
        private String DLL_SAVE_PATH;
        private Label desc;
        private String root_path;
        private string appname;
        private SyteriaButton sb_update;


        

        /// <summary>
        /// Builds the window without reading any arguments, so the addresses and save paths stay
        /// null.
        /// </summary>
        public FrmMain()
        {
            init();
        }

        /// <summary>
        /// Rejected arguments show a message and end the process with exit code 0 before the window
        /// is built.
        /// </summary>
        public FrmMain(string[] args)
        {
            // Two or three arguments mean no proxy, and a third argument on its own is ignored;
            // four arguments add a proxy.
            if(args.Length >= 2 && args.Length <= 4)
            {
                // The addresses are plain concatenations, so args[0] must end with its own
                // separator: base B and name Tool give B + Tool.exe and B + EltaTec.dll.
                appname = args[1];
                //copy 업데이트 파일 경로
                UPDATE_URL_APP = args[0] + appname + ".exe";
                UPDATE_URL_DLL = args[0] + dllname;

                //proxy 정보가 있을때 프락시 세팅.
                if (args.Length == 4)
                {
                    try
                    {
                        // A port that does not parse, or a proxy the constructor rejects, gives
                        // the same message and exit.
                        wp = new WebProxy(args[2], int.Parse(args[3]));  
                    }catch(Exception)
                    {
                        SyteriaMessageBox.Show("Invalid Port");
                        Environment.Exit(0);
                    }
                }

                //root 경로를 얻어온다.
                root_path = Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly().Location);
                // The executable being updated must already sit beside this updater; this code
                // only replaces it and never installs it fresh.
                string app_path = Path.Combine(root_path, appname + ".exe");

                //공통
                if (File.Exists(app_path))
                {
                    APP_SAVE_PATH = app_path;
                    DLL_SAVE_PATH = Path.Combine(root_path, dllname);
                }
                else
                {
                    //에러 메세지 창
                    SyteriaMessageBox.Show(appname + ".exe Not Found");
                    Environment.Exit(0);
                }
            }
            else
            {
                //에러 메세지 창
                SyteriaMessageBox.Show("Auto Update Error.\r\n Parameter Missing.");
                Environment.Exit(0);
            }
            // Reached only with valid arguments, because every error branch above exits first.
            init();
        }

        /// <summary>
        /// Designer setup runs first, then window styling, size and icon, then the progress
        /// controls.
        /// </summary>
        private void init()
        {
            InitializeComponent();
            initSyteriaForm();
           
            initControls();
        }



        void initControls()
        {

            pane_main = new Panel();
            pane_main.Dock = DockStyle.Fill;


            //진행률 바
            spb = new SyteriaProgressBar();
            spb.Dock = DockStyle.Fill;
            spb.Value = 0;
            spb.Visible = true;

            desc = new Label();
            desc.AutoSize = false;
            desc.Dock = DockStyle.Fill;
            desc.ForeColor = SyteriaColor.grey_1;
            desc.TextAlign = ContentAlignment.MiddleLeft;
            desc.Text = updating;
            



            string[] col = new string[] { "33P", "34P", "33P" };
            string[] row = new string[] { "100P"};
            tlp = SyteriaFucntion.CreateTableLayoutPanel(row, col, DockStyle.Fill);
            tlp.Controls.Add(spb, 0, 1);
            tlp.Controls.Add(desc, 0, 2);

   


            
            pane_main.Controls.Add(tlp);
            addBody(pane_main);

            this.Load += delegate (object ss, EventArgs ee)
            {
            };


            // The first download starts only after the window is on screen, so its progress can be
            // seen; the library download follows from the completion handler.
            this.Shown += delegate (object ss, EventArgs ee)
            {
                download(APP_SAVE_PATH, UPDATE_URL_APP);
            };
        }


        /// <summary>
        /// The existing file at path is moved to path.bak, then url is downloaded into path on a
        /// background thread. Every change to the window, every file restore and every exit goes
        /// through BeginInvoke on the form.
        /// </summary>
        private void download(string path, string url)
        {

            // These locals are captured by the thread and the handlers, and are filled in below
            // before the thread starts, so the closures read the final values.
            String CurrentSavePath = "";
            String CurrentURL = "";
            int threadKey = -1;

            //초기화
            spb.Value = 0;
            // Reset so that the library download starts from 0% after the executable reached 100%.
            desc.Text = updating;

            Thread td = new Thread(new ThreadStart(delegate ()
            {
                WebClient wc = new WebClient();
                //프락시 세팅.
                wc.Proxy = wp;


                wc.DownloadProgressChanged += delegate (object s, DownloadProgressChangedEventArgs e)
                {
                    // The handlers touch controls and files only inside BeginInvoke, which runs
                    // them on the window's thread.
                    this.BeginInvoke((MethodInvoker)delegate ()
                    {
                        try
                        {
                            double receive = e.BytesReceived;
                            double total = e.TotalBytesToReceive;
                            // Example: 512 of 2048 bytes gives 25.0, shown as Updating...25%;
                            // Math.Truncate drops the fraction, so 37.9 shows 37.
                            double percentage = receive / total * 100;

                            spb.Value = int.Parse(Math.Truncate(percentage).ToString());
                            desc.Text = updating + spb.Value.ToString() + "%";
                        }
                        catch(Exception)
                        {
                            // Any error while showing progress counts as a failed update: the
                            // partly written file is deleted and the .bak copy is moved back
                            // before exiting.
                            if (File.Exists(CurrentSavePath + ".bak"))
                            {
                                if (File.Exists(CurrentSavePath))
                                {
                                    File.Delete(CurrentSavePath);
                                }

                                File.Move(CurrentSavePath + ".bak", CurrentSavePath);
                            }

                            SyteriaMessageBox.Show("Update " + appname + " Failed");
                            threadKey = 0;
                            Environment.Exit(0);
                        }
                        

                    });

                };

                AsyncCompletedEventHandler completed = delegate (object s, AsyncCompletedEventArgs e)
                {
                    // Success on the executable, matched by both path and address, leads straight
                    // to the library download. Success on the library ends the update by launching
                    // the refreshed executable and exiting.
                    if (!e.Cancelled && e.Error == null)
                    {
                        //파일 카피 완료.
                        this.BeginInvoke((MethodInvoker)delegate ()
                        {
                            //app copy 완료시 dll copy
                            if (path.Equals(APP_SAVE_PATH) && url.Equals(UPDATE_URL_APP))
                            {
                                download(DLL_SAVE_PATH, UPDATE_URL_DLL);
                            }
                            else
                            {
                                SyteriaMessageBox.Show("Update " + appname + " and Library Complete");
                                Process.Start(Path.Combine(root_path, appname + ".exe"));

                                threadKey = 1;
                                Environment.Exit(0);
                            }

                        });

                       
                    }
                    else
                    {
                        this.BeginInvoke((MethodInvoker)delegate ()
                        {
                            // Failure or cancellation moves the previous file back from .bak; when
                            // no .bak exists, nothing is moved.
                            if (File.Exists(CurrentSavePath + ".bak"))
                            {
                                if (File.Exists(CurrentSavePath))
                                {
                                    File.Delete(CurrentSavePath);
                                }

                                File.Move(CurrentSavePath + ".bak", CurrentSavePath);
                            }


                            SyteriaMessageBox.Show("Update " + appname + " Failed");
                            threadKey = 0;
                            Environment.Exit(0);
                           


                        });
                    }
                };
                wc.DownloadFileCompleted += completed;

                try
                {
                    wc.DownloadFileAsync(new Uri(CurrentURL), CurrentSavePath);
                }
                catch (Exception ex)
                {
                    // A malformed address fails as a download does: the .bak copy is put back.
                    completed(wc, new AsyncCompletedEventArgs(ex, false, null));
                }
                

               

            }));

            CurrentSavePath = path;
            CurrentURL = url;

            // Runs on the calling thread before the download starts. An old .bak is deleted first
            // because File.Move fails when the destination exists; when there is no file at path,
            // no backup is made.
            if (File.Exists(CurrentSavePath))
            {
                if (File.Exists(CurrentSavePath + ".bak"))
                {
                    File.Delete(CurrentSavePath + ".bak");
                }
                File.Move(CurrentSavePath, CurrentSavePath + ".bak");
            }

            // Marked as a background thread so that it does not keep the process alive on its own.
            td.IsBackground = true;
            td.Start();
        }

        void initSyteriaForm()
        {
            DisableAllButton = true;
            EnableCloseButton = true;

            this.Size = new Size(800, 200);
            setTitle("GartaDex");

            // The window icon is taken from the running executable file.
            Icon ico = System.Drawing.Icon.ExtractAssociatedIcon(System.Reflection.Assembly.GetExecutingAssembly().Location);
            Image img = ico.ToBitmap();
            setAppIcon(img);
            Icon = ico;
        }
    }
}
