/*
 * Shows one web address in an embedded Gecko browser, in a maximized form with refresh and close
 * buttons underneath. Navigation starts once the browser control's handle is created. The waiting
 * bar shown on Load is hidden again by DocumentCompleted or Navigated. An address box that
 * navigates when Enter is pressed is built but kept hidden.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Gecko;
using EltaTec;

namespace FenleTia
{
    public partial class FrmWebView : SyteriaForm
    {
        private GeckoWebBrowser wb_main;
        private SyteriaButton sb_close;
        private String _url = null;
        private TableLayoutPanel tlp;
        private Panel pane_main;
        private SyteriaWaitingBar swb;
        private SyteriaButton sb_refresh;
        private ComboBox cbb_slidetime;
        private SyteriaTextBox stb_address;
        private string tempFile;

        /// <summary>
        /// The url is used both for navigation and, joined to content_folder, to form the tempFile
        /// path.
        /// </summary>
        public FrmWebView(string url)
        {
            _url = url;
            tempFile = FrmMain.setLocalPath(FrmMain.content_folder + _url+".html");
            InitializeComponent();
            initSyteriaForm();

            initControls();
        }
        private void initControls()
        {
            pane_main = new Panel();
            pane_main.Dock = DockStyle.Fill;
            wb_main = new GeckoWebBrowser();
            wb_main.Dock = System.Windows.Forms.DockStyle.Fill;
            // Navigation waits for the handle to exist; any exception is reported through
            // ShowDebug rather than thrown.
            wb_main.HandleCreated += new EventHandler((s, e) =>
                {
                    
                    try
                    {
                        wb_main.Visible = true;
                        wb_main.Navigate(_url);
                    }
                    catch (Exception exception) { SyteriaMessageBox.ShowDebug(exception.ToString()); }
                });
            
            this.Load += new EventHandler((s, e) =>
            {
                swb.Visible = true;
            });
            
            wb_main.DocumentCompleted += new EventHandler<Gecko.Events.GeckoDocumentCompletedEventArgs>((s, e) =>
                {
                    wb_main.Visible = true;
                    swb.Visible = false;
                });
              wb_main.Navigating+= new EventHandler<Gecko.Events.GeckoNavigatingEventArgs>((s, e) =>
            {
            });
              wb_main.Navigated += new EventHandler<GeckoNavigatedEventArgs>((s, e) =>
                  {

                       swb.Visible = false;
                  });

              stb_address = new SyteriaTextBox();
              stb_address.Dock = DockStyle.Fill;
              stb_address.textBox.KeyPress += new KeyPressEventHandler((s, e) =>
              {
                  // The Enter key arrives as '\r'; the browser navigates to whatever text has been
                  // typed, as it stands.
                  if (e.KeyChar == '\r')
                  {
                      wb_main.Navigate(stb_address.textBox.Text);
                  }
              });
            stb_address.Visible = false;
            swb = new SyteriaWaitingBar();
            swb.Dock = DockStyle.Top;
            swb.Visible = false;
            sb_refresh = new SyteriaButton(FenleTia.Properties.Resources.ic_refresh,30,30);
            sb_refresh.Dock = DockStyle.Fill;
            sb_refresh.Click += new EventHandler((s, e) =>
            {
                
                refreshBrowser();

            });

            sb_close = new SyteriaButton("Close");
            sb_close.Dock = DockStyle.Fill;
            sb_close.Click += new EventHandler((s, e) => { this.Close(); });
            // The browser spans both columns of the first row; refresh and close share the bottom
            // row.
            tlp = SyteriaFucntion.CreateTableLayoutPanel(new[] { "20P", "80P" }, new[] { "95P", "5P" }, DockStyle.Fill);
            tlp.Controls.Add(wb_main, 0, 0);
            tlp.Controls.Add(sb_refresh, 0, 1);
            tlp.Controls.Add(sb_close, 1, 1);
            tlp.SetColumnSpan(wb_main, 2);
            pane_main.Controls.Add(tlp);
            // Added after tlp, so it is docked first and takes the top edge above the browser.
            pane_main.Controls.Add(swb);
            this.addBody(pane_main);
        
        }

        private void refreshBrowser()
        {
            wb_main.Reload();
        }

        private void initSyteriaForm()
        {
            this.DisableAllButton = true;
            this.setTitle("Browsing");
            this.EnableMinimize = true;
            this.ShowInTaskbar = false;
            this.Size = new Size(800, 600);
            // When the window is not maximized it uses the 800x600 size set above.
            this.WindowState = FormWindowState.Maximized;
        }
    }
}
