// Stand-in for GeckoFX (see README.md): the members FrmWebView calls. GeckoWebBrowser is a plain browser
// control: it fetches the address, shows the text of the page, and raises the navigation events.
using System;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;

namespace Gecko
{
    public static class Xpcom
    {
        /// <summary>
        /// Does nothing in this stub and ignores the folder; in GeckoFX, Initialize loads the Gecko
        /// engine from that directory and must run before any browser is created.
        /// </summary>
        public static void Initialize(string binDirectory) { }
    }

    public class GeckoNavigatedEventArgs : EventArgs
    {
        public Uri Uri { get; set; }
    }

    public class GeckoWebBrowser : Control
    {
        private readonly TextBox page = new TextBox { Multiline = true, ReadOnly = true, Dock = DockStyle.Fill, ScrollBars = ScrollBars.Vertical };
        private string url;

        public event EventHandler<Events.GeckoNavigatingEventArgs> Navigating;
        public event EventHandler<GeckoNavigatedEventArgs> Navigated;
        public event EventHandler<Events.GeckoDocumentCompletedEventArgs> DocumentCompleted;

        public GeckoWebBrowser()
        {
            Controls.Add(page);
        }

        public string DocumentText { get { return page.Text; } }

        public void Navigate(string address)
        {
            url = address;
            Uri uri = new Uri(address);
            if (Navigating != null) Navigating(this, new Events.GeckoNavigatingEventArgs { Uri = uri });
            new Thread(() =>
            {
                string text;
                try { text = Regex.Replace(new WebClient { Proxy = null }.DownloadString(uri), "<[^>]*>", " ").Trim(); }
                catch (WebException ex) { text = ex.Message; }
                BeginInvoke((MethodInvoker)(() =>
                {
                    page.Text = text;
                    if (Navigated != null) Navigated(this, new GeckoNavigatedEventArgs { Uri = uri });
                    if (DocumentCompleted != null) DocumentCompleted(this, new Events.GeckoDocumentCompletedEventArgs { Uri = uri });
                }));
            }) { IsBackground = true }.Start();
        }

        public void Reload()
        {
            if (url != null) Navigate(url);
        }
    }
}

namespace Gecko.Events
{
    public class GeckoNavigatingEventArgs : EventArgs
    {
        public Uri Uri { get; set; }
    }

    public class GeckoDocumentCompletedEventArgs : EventArgs
    {
        public Uri Uri { get; set; }
    }
}
