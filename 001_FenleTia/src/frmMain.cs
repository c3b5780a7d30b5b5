/*
 * Runs the main reader window. Once the form is shown, it checks for updates, asks the user to
 * sign in and loads that user's items, either from the library server or from the local database.
 * It then shows the items as a cover shelf. Clicking a cover queues the book for download, or, if
 * it is already downloaded, offers to open it, view its web page, return it or see its details.
 * The shelf, download history and PDF reader are three panes stacked in one panel, and showPane
 * brings one to the front. The static Database holds the stored user, items, bookmarks, media,
 * download history and proxy settings. The signed-in user must be set before items are loaded or
 * opened.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using EltaTec;
using Newtonsoft.Json.Linq;
using pdftron.PDF;

namespace FenleTia
{
    /// <summary>
    /// Callback signature that receives a SyteriaHardwareInfo.GetInfo value.
    /// </summary>
    public delegate void Notify(SyteriaHardwareInfo.GetInfo s);

    /// <summary>
    /// The main window: sign-in, the bookshelf and the download history, the reader, and the
    /// protected documents named on the command line.
    /// </summary>
    public class FrmMain : SyteriaForm
    {
        /// <summary>
        /// Has the same signature as ProcessParameters, so that method can be passed through it.
        /// </summary>
        public delegate void ProcessParametersDelegate(object sender, string[] args);

        /// <summary>
        /// One database shared by every part of the program for users, bookmarks, media, download
        /// history and the proxy settings.
        /// </summary>
        public static Database dba = new Database();
        /// <summary>
        /// Proxy settings window, created in the constructor and owned by the main form.
        /// </summary>
        public static FrmProxySetting fps;
        internal static SyteriaDocSetting BookSetting = new SyteriaDocSetting();
        internal static SyteriaDocWatermark WmSetting = new SyteriaDocWatermark();
        public static string UserLogin = "";
        public static string UserPass = "";
        public static bool DebugMode = false;
        /// <summary>
        /// Folder suffixes that setLocalPath joins to the program's folder. The constructor creates
        /// both folders.
        /// </summary>
        public static string content_folder = "\\content\\";
        public static string media_folder = "\\media\\";
        /// <summary>
        /// Appended to the LibraryServer setting and followed by the escaped user id.
        /// </summary>
        public static string URL_GET_ITEM = "/evnebex_api/get_item.php?user_id=";

        public string[] Args;
        public string PROXY_ADDRESS;
        public int PROXY_PORT;
        /// <summary>
        /// When false, getProxy returns null and requests are made without a proxy.
        /// </summary>
        private bool proxy_checked;
        /// <summary>
        /// Document named on the command line. It is opened only after sign-in, because opening it
        /// reads the signed-in user's server name.
        /// </summary>
        private string file_;
        /// <summary>
        /// The signed-in user, null until start completes sign-in.
        /// </summary>
        private User lu;
        private bool online;
        /// <summary>
        /// Index i in this list is also index i of the shelf entries and of the covers list. Every
        /// shelf rebuild keeps the three aligned.
        /// </summary>
        private List<Item> items = new List<Item>();
        /// <summary>
        /// Cover images for the shelf, 120×160 each, one per item at the item's index.
        /// </summary>
        private ImageList covers = new ImageList { ImageSize = new Size(120, 160), ColorDepth = ColorDepth.Depth32Bit };
        private DownloadList downloadList;
        private ListView pane_shelf, pane_history;
        private List<SyteriaDownloadHistory> history = new List<SyteriaDownloadHistory>();
        private Panel pane_reader;
        private SyteriaToggleButton sb_shelf, sb_history;
        private SyteriaToggleGroup stg = new SyteriaToggleGroup();
        private PDFViewCtrl pdfview;
        /// <summary>
        /// Id of the open book, passed to the contents, notes and media dialogs. For a file opened
        /// from the command line it is the file name without its extension.
        /// </summary>
        private string book_id_;

        /// <summary>
        /// With no file argument, no document is opened after sign-in.
        /// </summary>
        public FrmMain() : this(null)
        {
        }

        public FrmMain(string file)
        {
            file_ = file;
            // CreateDirectory does nothing when the folder already exists. Both folders must exist
            // before any cover or book is saved into them.
            Directory.CreateDirectory(setLocalPath(content_folder));
            Directory.CreateDirectory(setLocalPath(media_folder));
            initSyteriaForm();
            initControls();
            setProxy(dba.readProxy());
            fps = new FrmProxySetting();
            fps.Owner = this;
            downloadList = new DownloadList();
            downloadList.Owner = this;
            // Sign-in and loading wait until the window is shown, so the login dialog has a
            // visible owner.
            Shown += (s, e) => { start(); };
        }

        /// <summary>
        /// The program's folder followed by p, with '\' turned into the local separator.
        /// </summary>
        public static string setLocalPath(string p)
        {
            // GetDirectoryName drops the trailing separator, so p must start with one. A program
            // in folder D with p "\content\" gives "D\content\".
            return (Path.GetDirectoryName(Database.appFileName) + p).Replace('\\', Path.DirectorySeparatorChar);
        }

        public WebProxy getProxy()
        {
            // A null proxy on WebClient means a direct connection.
            if (!proxy_checked) return null;
            return new WebProxy(PROXY_ADDRESS, PROXY_PORT);
        }

        public void setProxy(SyteriaProxy sp)
        {
            PROXY_ADDRESS = sp._address;
            PROXY_PORT = sp._port;
            // Called from the constructor with the stored settings. Later calls change the proxy
            // used by requests made after them.
            proxy_checked = sp._checked;
        }

        /// <summary>
        /// The update check, then sign-in; with no user the program ends. Then the shelf, and the
        /// document named on the command line.
        /// </summary>
        private void start()
        {
            // Runs before sign-in, using the proxy loaded in the constructor.
            GartaDex.checkNewVersion(Properties.Settings.Default.VersionAddress, Properties.Settings.Default.UpdateAddress, getProxy());
            FrmLogin frmLogin = new FrmLogin();
            frmLogin.chkRecentUser();
            frmLogin.ShowDialog(this);
            lu = frmLogin.getLirtUser();
            if (lu == null)
            {
                // Ends the whole process, not only this form, when sign-in returns no user.
                Environment.Exit(0);
                return;
            }
            // The online status from the login dialog decides whether loadItems contacts the
            // server.
            online = frmLogin.getOnlineStatus();
            setStatusColor(online);
            // The shelf is built from items, so loadItems must run before showShelf.
            loadItems();
            showShelf();
            if (file_ != null)
            {
                openDocument(file_);
            }
        }

        /// <summary>
        /// Uses only the first argument. An empty array does nothing.
        /// </summary>
        public void ProcessParameters(object sender, string[] args)
        {
            if (args.Length > 0)
            {
                openDocument(args[0]);
            }
        }

        private void openDocument(string file)
        {
            // With no signed-in user or no uni, the server name is empty.
            string server = lu?.uni?.UNI_SNAME ?? "";
            FrmUserAuth fua = new FrmUserAuth(file, server);
            if (fua.ShowDialog(this) == DialogResult.OK)
            {
                // The file name without its extension becomes the book id. A copy saved as
                // "42.pdf" gets id "42", matching the naming used for downloaded books, so their
                // bookmarks and media line up.
                openBook(file, Path.GetFileNameWithoutExtension(file));
            }
        }

        ////////////////////////////////////////////////////////////////////////////////////
        //////////////////////////////////// shelf /////////////////////////////////////////
        ////////////////////////////////////////////////////////////////////////////////////

        /// <summary>
        /// Online, the user's items come from get_item.php and are stored with the user, each book's
        /// bookmarks and media under its id. Offline, or when the server does not answer, the stored
        /// user's items.
        /// </summary>
        private void loadItems()
        {
            // Stays null when offline, when the request fails or returns nothing, or when
            // readItems rejects the response.
            List<Item> fetched = null;
            if (online)
            {
                string result = "";
                WebProxy proxy = getProxy();
                // The request runs on a background thread. The UI thread pumps messages every 10
                // ms until it finishes, so the window keeps repainting while this method still
                // returns only after the answer arrives. Any exception on that thread becomes an
                // empty result.
                Thread th = new Thread(() =>
                {
                    try
                    {
                        WebClient client = new WebClient();
                        client.Proxy = proxy;
                        client.Encoding = System.Text.Encoding.UTF8;
                        // A null user id is sent as an empty value.
                        result = client.DownloadString(Properties.Settings.Default.LibraryServer + URL_GET_ITEM + Uri.EscapeDataString(lu.id ?? ""));
                    }
                    catch (Exception)
                    {
                        result = "";
                    }
                }) { IsBackground = true };
                th.Start();
                while (th.IsAlive)
                {
                    Thread.Sleep(10);
                    Application.DoEvents();
                }
                if (!String.IsNullOrEmpty(result))
                {
                    fetched = readItems(result);
                }
            }
            if (fetched != null)
            {
                items = fetched;
                // Saves the fresh list with the user, so a later offline start shows the same
                // shelf.
                lu.items = items;
                dba.updateDB(lu);
            }
            else
            {
                User stored = dba.readDB(lu);
                // With no stored user or no stored items, the shelf is empty.
                items = (stored != null && stored.items != null) ? stored.items : new List<Item>();
            }
            // Local paths are always rebuilt from the id and cover name. An item with id 42 is
            // kept as content\42.pdf under the program's folder.
            foreach (Item item in items)
            {
                item.local_pdf_path = setLocalPath(content_folder + item.id + ".pdf");
                item.local_img_path = setLocalPath(content_folder + item.img_name);
            }
        }

        private List<Item> readItems(string result)
        {
            JObject jsonObj = JObject.Parse(result);
            // The status arrives as a string. Convert.ToBoolean accepts "true" or "True", and a
            // missing status reads as false, which returns null.
            if (!Convert.ToBoolean((string)jsonObj["status"])) return null;
            List<Item> li = new List<Item>();
            foreach (JObject d in (JArray)jsonObj["result"])
            {
                Item item = new Item();
                item.id = (int)d["id"];
                item.name = (string)d["name"];
                item.author = (string)d["author"];
                item.year = (string)d["year"];
                item.img_url = (string)d["img_url"];
                item.img_name = (string)d["img_name"];
                item.download = (string)d["download"];
                item.desc = (string)d["desc"];
                item.expireDate = (string)d["expireDate"];
                item.bookcate_name = (string)d["bookcate_name"];
                item.item_url = (string)d["item_url"];
                // A missing or null t2_id becomes 0.
                item.t2_id = (int?)d["t2_id"] ?? 0;
                string book_id = item.id.ToString();

                List<SyteriaBookmark> lsb = new List<SyteriaBookmark>();
                // A missing bookmark array gives no bookmarks.
                foreach (JObject b in (JArray)d["bookmark"] ?? new JArray())
                {
                    lsb.Add(new SyteriaBookmark(book_id, (string)b["bookmark_value"], (int)b["bookmark_page"], (int)b["bookmark_level"], (int)b["bookmark_type"]));
                }
                // Deleting first replaces the stored bookmarks with the server's copy instead of
                // adding duplicates on every load. The database is updated while parsing, before
                // items is assigned.
                dba.delAllBookmarkFromBookId(book_id);
                dba.updateBookmark(lsb);

                // Media for the book is replaced in the same way, with old entries removed before
                // each new one is stored.
                dba.delAllMediaFromBookId(book_id);
                foreach (JObject m in (JArray)d["media"] ?? new JArray())
                {
                    SyteriaMedia sm = new SyteriaMedia(book_id, (string)m[SyteriaMedia.MEDIA_NAME_TAG], (string)m[SyteriaMedia.MEDIA_TITLE_TAG], (string)m[SyteriaMedia.MEDIA_TYPE_TAG], (string)m[SyteriaMedia.MEDIA_BOOK_PAGE_TAG]);
                    sm.MEDIA_LINK = (string)m["media_link"];
                    dba.updateDB(sm);
                }
                li.Add(item);
            }
            return li;
        }

        private void showShelf()
        {
            // Clears the list and its images together, so entry i keeps using image i.
            pane_shelf.Items.Clear();
            covers.Images.Clear();
            for (int i = 0; i < items.Count; i++)
            {
                // A placeholder is added first because createThumbs replaces image i, which must
                // already exist.
                covers.Images.Add(Properties.Resources.blank_thumbnails);
                pane_shelf.Items.Add(new ListViewItem(items[i].name, i));
                createThumbs(i, items[i].local_img_path);
            }
            showPane(pane_shelf);
        }

        /// <summary>
        /// Shows the cover file on the i-th shelf entry, or blank_thumbnails while there is none.
        /// </summary>
        public void createThumbs(int i, string img_path)
        {
            Image img = Properties.Resources.blank_thumbnails;
            if (File.Exists(img_path))
            {
                try
                {
                    // The cover is copied and the file image disposed, so the file is not held
                    // open. That lets returnBook delete it and a new download overwrite it.
                    using (Image cover = Image.FromFile(img_path))
                    {
                        img = new Bitmap(cover);
                    }
                }
                catch (Exception)
                {
                }
            }
            covers.Images[i] = img;
            // Repaints the shelf so a replaced image shows without waiting for another redraw.
            pane_shelf.Invalidate();
        }

        /// <summary>
        /// A book not on disk is downloaded, its cover first. A downloaded one opens the chooser.
        /// </summary>
        private void openItem(int i)
        {
            Item item = items[i];
            // A book counts as downloaded when its PDF exists at the local path.
            if (!File.Exists(item.local_pdf_path))
            {
                // The cover is fetched synchronously before the book is queued. If it fails, the
                // blank thumbnail stays.
                try
                {
                    WebClient client = new WebClient();
                    client.Proxy = getProxy();
                    client.DownloadFile(item.img_url, item.local_img_path);
                    createThumbs(i, item.local_img_path);
                }
                catch (Exception)
                {
                }
                // Builds the history record from the item and hands it to the download queue along
                // with the book.
                SyteriaDownloadHistory sdh = new SyteriaDownloadHistory(item.id.ToString(), lu.username, null);
                sdh.id = item.id;
                sdh.name = item.name;
                sdh.author = item.author;
                sdh.year = item.year;
                sdh.img_url = item.img_url;
                sdh.img_name = item.img_name;
                sdh.expireDate = item.expireDate;
                sdh.local_img_path = item.local_img_path;
                sdh.bookcate_name = item.bookcate_name;
                sdh.t2_id = item.t2_id;
                downloadList.addDownloadQueue(item.name, item.local_pdf_path, item.id, item.download, item.local_img_path, i, sdh);
                // A first click only queues the download. The chooser appears on a later click,
                // once the PDF is on disk.
                return;
            }
            FrmDialogOpenBook fdob = new FrmDialogOpenBook();
            // OK opens the reader, Yes shows the web page, No returns the book and Ignore shows
            // the details. Any other result does nothing.
            DialogResult dr = fdob.ShowDialog(this);
            if (dr == DialogResult.OK)
            {
                openBook(item.local_pdf_path, item.id.ToString());
            }
            else if (dr == DialogResult.Yes)
            {
                new FrmWebView(item.item_url).ShowDialog(this);
            }
            else if (dr == DialogResult.No)
            {
                returnBook(item);
            }
            else if (dr == DialogResult.Ignore)
            {
                new ViewDetails(item.name, item.author, item.local_img_path, item.item_url, item.desc, item.expireDate).ShowDialog(this);
            }
        }

        /// <summary>
        /// The book's local copy and cover go, and so does its shelf entry in the stored user.
        /// </summary>
        private void returnBook(Item item)
        {
            // File.Delete does not throw when the file is already gone. Rebuilding the shelf after
            // the removal realigns the indices of the items, covers and entries.
            File.Delete(item.local_pdf_path);
            File.Delete(item.local_img_path);
            items.Remove(item);
            lu.items = items;
            dba.updateDB(lu);
            showShelf();
        }

        public void storeDownloadHistory(SyteriaDownloadHistory sdh)
        {
            dba.updateDB(sdh);
        }

        private void showHistory()
        {
            pane_history.Items.Clear();
            // A null result from the database shows an empty history.
            history = dba.getAllSyteriaDownloadHistory() ?? new List<SyteriaDownloadHistory>();
            foreach (SyteriaDownloadHistory sdh in history)
            {
                // Values are added in the same order as the four column headers.
                pane_history.Items.Add(new ListViewItem(new[] { sdh.name, sdh.author, sdh.download_history_user, sdh.download_record_date }));
            }
            showPane(pane_history);
        }

        private void openHistory(int i)
        {
            // An Abort result deletes the record. The list is then rebuilt so its indices match
            // history again.
            if (new FrmDHDialog(history[i]).ShowDialog(this) == DialogResult.Abort)
            {
                dba.delDownloadHistory(history[i]);
                showHistory();
            }
        }

        ////////////////////////////////////////////////////////////////////////////////////
        //////////////////////////////////// reader ////////////////////////////////////////
        ////////////////////////////////////////////////////////////////////////////////////

        public void openBook(string path, string book_id)
        {
            // book_id_ is set before the reader pane appears, because the reader's buttons read
            // it.
            pdfview.SetDoc(new PDFDoc(path));
            book_id_ = book_id;
            showPane(pane_reader);
        }

        /// <summary>
        /// The three panes stay created and stacked; the one shown is brought to the front.
        /// </summary>
        private void showPane(Control pane)
        {
            pane.BringToFront();
        }

        private void initSyteriaForm()
        {
            // Title, default icon and a 1000×700 window.
            setTitle("FenleTia");
            EnableDefaultAppIcon();
            Size = new Size(1000, 700);
        }

        private void initControls()
        {
            sb_shelf = new SyteriaToggleButton(Properties.Resources.ic_bookshelf, 24, 24, "Bookshelf") { Dock = DockStyle.Fill };
            sb_history = new SyteriaToggleButton(Properties.Resources.ic_download, 24, 24, "Download History") { Dock = DockStyle.Fill };
            stg.Add(sb_shelf);
            stg.Add(sb_history);
            // The shelf starts as the selected toggle. Each toggle selects itself in the group and
            // rebuilds its pane.
            stg.SetToggleAt(sb_shelf);
            sb_shelf.ToggleChanged += (s, e) => { stg.SetToggleAt(sb_shelf); showShelf(); };
            sb_history.ToggleChanged += (s, e) => { stg.SetToggleAt(sb_history); showHistory(); };

            pane_shelf = new ListView { Dock = DockStyle.Fill, View = View.LargeIcon, LargeImageList = covers, MultiSelect = false, Activation = ItemActivation.OneClick, BackColor = SyteriaColor.grey_bg };
            // MultiSelect is off and one click activates an entry, so the first selected index is
            // the clicked item.
            pane_shelf.ItemActivate += (s, e) => { openItem(pane_shelf.SelectedIndices[0]); };
            pane_history = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, MultiSelect = false, Activation = ItemActivation.OneClick, BackColor = SyteriaColor.grey_bg };
            pane_history.Columns.Add("Title", 400);
            pane_history.Columns.Add("Author", 200);
            pane_history.Columns.Add("Download User", 150);
            pane_history.Columns.Add("Download Date", 150);
            pane_history.ItemActivate += (s, e) => { openHistory(pane_history.SelectedIndices[0]); };

            pdfview = new PDFViewCtrl { Dock = DockStyle.Fill };
            SyteriaButton sb_prev = new SyteriaButton("< Previous") { Dock = DockStyle.Fill };
            sb_prev.Click += (s, e) => { pdfview.GotoPreviousPage(); };
            SyteriaButton sb_next = new SyteriaButton("Next >") { Dock = DockStyle.Fill };
            sb_next.Click += (s, e) => { pdfview.GotoNextPage(); };
            SyteriaButton sb_toc = new SyteriaButton(Properties.Resources.ic_bookdescription, 24, 24, "Contents") { Dock = DockStyle.Fill };
            sb_toc.Click += (s, e) =>
            {
                // The dialog gets the window size, the book id and the current page. The reader
                // jumps only if the dialog reports a page change.
                FrmBookmark fb = new FrmBookmark(Width, Height, book_id_, pdfview.GetCurrentPage());
                fb.ShowDialog(this);
                if (fb.changePage) pdfview.SetCurrentPage(fb.targetPage);
            };
            SyteriaButton sb_note = new SyteriaButton(Properties.Resources.ic_bookmark, 24, 24, "Notes") { Dock = DockStyle.Fill };
            sb_note.Click += (s, e) =>
            {
                FrmNote fn = new FrmNote(Width, Height, book_id_, pdfview.GetCurrentPage());
                fn.ShowDialog(this);
                if (fn.changePage) pdfview.SetCurrentPage(fn.targetPage);
            };
            SyteriaButton sb_media = new SyteriaButton(Properties.Resources.ic_play, 24, 24, "Media") { Dock = DockStyle.Fill };
            sb_media.Click += (s, e) =>
            {
                // The media for the open book, or an empty list when none is stored.
                FrmShowMedia fsm = new FrmShowMedia(dba.getAllMediaFromBookId(book_id_) ?? new List<SyteriaMedia>());
                fsm.Owner = this;
                fsm.ShowDialog(this);
            };
            SyteriaButton sb_close = new SyteriaButton("Close Book") { Dock = DockStyle.Fill };
            // Returns to the shelf, which is rebuilt from items.
            sb_close.Click += (s, e) => { showShelf(); };
            // A bottom bar with six columns, one for each reader button.
            TableLayoutPanel reader_bar = SyteriaFucntion.CreateTableLayoutPanel(new[] { "16P", "16P", "17P", "17P", "17P", "17P" }, new[] { "100P" }, DockStyle.Bottom);
            reader_bar.Height = 40;
            reader_bar.Controls.Add(sb_prev, 0, 0);
            reader_bar.Controls.Add(sb_next, 1, 0);
            reader_bar.Controls.Add(sb_toc, 2, 0);
            reader_bar.Controls.Add(sb_note, 3, 0);
            reader_bar.Controls.Add(sb_media, 4, 0);
            reader_bar.Controls.Add(sb_close, 5, 0);
            pane_reader = new Panel { Dock = DockStyle.Fill };
            pane_reader.Controls.Add(pdfview);
            // The bar is added after pdfview, so it is docked to the bottom first and the viewer
            // fills the space above it.
            pane_reader.Controls.Add(reader_bar);

            TableLayoutPanel tlp = SyteriaFucntion.CreateTableLayoutPanel(new[] { "100P" }, new[] { "40A", "100P" }, DockStyle.Fill);
            TableLayoutPanel toggle_bar = SyteriaFucntion.CreateTableLayoutPanel(new[] { "200A", "200A", "100P" }, new[] { "100P" }, DockStyle.Fill);
            toggle_bar.Controls.Add(sb_shelf, 0, 0);
            toggle_bar.Controls.Add(sb_history, 1, 0);
            // All three panes fill the same panel. Only the one brought to the front is seen.
            Panel pane_content = new Panel { Dock = DockStyle.Fill };
            pane_content.Controls.Add(pane_shelf);
            pane_content.Controls.Add(pane_history);
            pane_content.Controls.Add(pane_reader);
            tlp.Controls.Add(toggle_bar, 0, 0);
            tlp.Controls.Add(pane_content, 0, 1);
            addBody(tlp);
            // The shelf is in front when the window first appears.
            showPane(pane_shelf);
        }
    }
}
