/*
 * Tests reading a downloaded book: page turning, the contents tree, notes, encrypted media with
 * its player, and the flip book's web page. Reading sets up a signed-in library with the first
 * book downloaded and opened as a slide book, which most tests start from. Windows that open
 * modally are driven by UI.WhenShown handlers registered before the button press that opens them,
 * and each handler works on the open window before it closes. Results seen inside a handler are
 * stored in locals and asserted after the press returns.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using EltaTec;
using pdftron.PDF;
using Xunit;

namespace FenleTia.Tests
{
    public class ReadingTests
    {
        /// <summary>Signs in, downloads the first book and reads it: the reader view shows its page 1.</summary>
        static Library Reading()
        {
            // Shelf prepares a library with books, and Download gets the first one.
            Library lib = ShelfTests.Shelf();
            Assert.True(lib.SignIn());
            ShelfTests.Download(lib, 0);
            // The open-book dialog appears when the shelf item is activated, so its answer is
            // registered first.
            UI.WhenShown<FrmDialogOpenBook>(f => UI.Click(UI.Find<SyteriaButton>(f, b => b.Text == "Read Slide Book")));
            ShelfTests.Activate(ShelfTests.Pane(lib, "pane_shelf"), 0);
            return lib;
        }

        /// <summary>
        /// The reader's viewer control is the private pdfview field of the main window.
        /// </summary>
        static PDFViewCtrl Reader(Library lib) { return Library.Field<PDFViewCtrl>(lib.Main, "pdfview"); }

        /// <summary>
        /// Clicks the main window's button that has this exact text.
        /// </summary>
        static void Press(Library lib, string button) { UI.Click(UI.Find<SyteriaButton>(lib.Main, b => b.Text == button)); }

        [Fact]
        public void ReaderShowsThePagesAndTurnsThem()
        {
            using (Library lib = Reading())
            {
                Assert.Equal("Page 1 of 3", Reader(lib).Text);
                // Three presses from page 1 of 3 end on page 3, so Next on the last page stays
                // there.
                Press(lib, "Next >");
                Press(lib, "Next >");
                Press(lib, "Next >");
                Assert.Equal("Page 3 of 3", Reader(lib).Text);
                Press(lib, "< Previous");
                // Previous from page 3 goes back to page 2.
                Assert.Equal(2, Reader(lib).GetCurrentPage());
            }
        }

        static TreeView Tree(FrmBookmark f) { return Library.Field<TreeView>(f, "main_tv"); }

        /// <summary>
        /// Builds a compact shape of the tree from the first word of each node, with children in
        /// braces and siblings split by commas; for example a node "One" with a child "Two" gives
        /// "One{Two}".
        /// </summary>
        static string Shape(TreeNodeCollection nodes)
        {
            return string.Join(",", nodes.Cast<TreeNode>().Select(n => n.Text.Split(' ')[0] + (n.Nodes.Count > 0 ? "{" + Shape(n.Nodes) + "}" : "")));
        }

        /// <summary>
        /// Raises the tree's NodeMouseClick through its protected OnNodeMouseClick, with a point in
        /// the middle of the node's bounds, as a real click would.
        /// </summary>
        static void ClickNode(FrmBookmark f, TreeNode node)
        {
            System.Drawing.Rectangle r = node.Bounds;
            typeof(TreeView).GetMethod("OnNodeMouseClick", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(Tree(f), new object[] { new TreeNodeMouseClickEventArgs(node, MouseButtons.Left, 1, r.X + r.Width / 2, r.Y + r.Height / 2) });
        }

        [Fact]
        public void ContentsEntryTurnsToItsPage()
        {
            using (Library lib = Reading())
            {
                UI.WhenShown<FrmBookmark>(f =>
                {
                    // The entry is clicked only after the tree is expanded, so its child node has
                    // bounds.
                    Assert.Equal("One{Two}", Shape(Tree(f).Nodes));
                    Tree(f).ExpandAll();
                    // Clicking the child "Two" should turn the reader to page 2.
                    ClickNode(f, Tree(f).Nodes[0].Nodes[0]);
                });
                Press(lib, "Contents");
                Assert.Equal("Page 2 of 3", Reader(lib).Text);
            }
        }

        /// <summary>
        /// Each number is an entry's level, and an entry goes under the last entry one level up.
        /// For example {1,2,3,1,2,2} gives A at the top, B under A, C under B, then D at the top
        /// again with E and F under it: "A{B{C}},D{E,F}". In the last case F drops from level 4
        /// back to level 2 and lands under B.
        /// </summary>
        [Theory]
        [InlineData(new[] { 1, 2, 3, 3, 2, 1, 2, 3 }, "A{B{C,D},E},F{G{H}}")]
        [InlineData(new[] { 1, 2, 3, 1, 2, 2 }, "A{B{C}},D{E,F}")]
        [InlineData(new[] { 1, 1, 2, 3, 4, 2 }, "A,B{C{D{E}},F}")]
        public void ContentsTreeFollowsLevelsThatRiseAndFall(int[] levels, string shape)
        {
            using (Library lib = new Library())
            {
                // Entries are named A, B, C… in order, with the third argument as page i+1, the
                // fourth as the level and the last as type 0.
                FrmMain.dba.updateBookmark(levels.Select((l, i) => new SyteriaBookmark("9", ((char)('A' + i)).ToString(), i + 1, l, 0)).ToList());
                // A page entry (type 1) is not part of the contents.
                FrmMain.dba.updateBookmark(new List<SyteriaBookmark> { new SyteriaBookmark("9", "Z", 1, 1, 1) });
                // The bookmark window is built for book "9", which is where the entries above were
                // stored.
                FrmBookmark f = new FrmBookmark(800, 600, "9", 1);
                Assert.Equal(shape, Shape(Tree(f).Nodes));
                f.Show();
                ClickNode(f, Tree(f).Nodes[0]);
                // Clicking an entry does not turn the page itself; it sets changePage and
                // targetPage, here 1 from entry A.
                Assert.True(f.changePage);
                Assert.Equal(1, f.targetPage);
            }
        }

        [Fact]
        public void NotesAreAddedListedDeletedAndTurnToTheirPage()
        {
            using (Library lib = Reading())
            {
                // The first note is added on page 2.
                Press(lib, "Next >");
                UI.WhenShown<FrmNote>(f =>
                {
                    Library.Field<SyteriaTextBox>(f, "stb_note_text").textBox.Text = "river map";
                    UI.Click(Library.Field<SyteriaButton>(f, "sb_add_note"));
                    f.Close();
                });
                Press(lib, "Notes");
                // Back on page 1, the second note is added, and the note list is then read, edited
                // and used in the same handler.
                Press(lib, "< Previous");
                List<string> listed = null;
                UI.WhenShown<FrmNote>(f =>
                {
                    Library.Field<SyteriaTextBox>(f, "stb_note_text").textBox.Text = "to delete";
                    UI.Click(Library.Field<SyteriaButton>(f, "sb_add_note"));
                    Panel list = Library.Field<Panel>(f, "list_note");
                    // The delete buttons have no text, so only note entries, shown as "[ page ]
                    // text", are kept.
                    listed = UI.All(list).OfType<SyteriaButton>().Select(b => b.Text).Where(t => t != "").ToList();
                    // The delete button beside the page 1 note.
                    UI.Click(UI.All(list).OfType<Panel>().First(p => p.Controls.OfType<SyteriaButton>().Any(b => b.Text.Contains("to delete"))).Controls.OfType<SyteriaButton>().First(b => b.Text == ""));
                    // Clicking a note entry turns to that note's page; page 2 is checked below.
                    UI.Click(UI.Find<SyteriaButton>(list, b => b.Text == "[ 2 ] river map"));
                });
                Press(lib, "Notes");
                Assert.Equal(new[] { "[ 1 ] to delete", "[ 2 ] river map" }, listed.OrderBy(t => t));
                Assert.Equal("Page 2 of 3", Reader(lib).Text);
                // Only the page-2 note is left in the database after the delete.
                Assert.Equal(new[] { 2 }, FrmMain.dba.getAllNoteFromBookId("1").Select(n => n.NOTE_PAGE));
            }
        }

        [Fact]
        public void MediaDownloadIsStoredEncryptedAndPlaysTheOriginal()
        {
            using (Library lib = Reading())
            {
                // The audio and video are plain runs of one letter, sized so the two files differ.
                byte[] audio = Encoding.ASCII.GetBytes(new string('a', 5000));
                byte[] video = Encoding.ASCII.GetBytes(new string('v', 7000));
                lib.Server.Put("media/a.mp3", audio);
                lib.Server.Put("media/b.mp4", video);
                // Downloads are stored under these names in the media folder, not under their
                // names on the server.
                string audioFile = FrmMain.setLocalPath(FrmMain.media_folder + "a.2ea"), videoFile = FrmMain.setLocalPath(FrmMain.media_folder + "b.2ev");
                byte[] played = null;
                string temp = null;
                UI.WhenShown<FrmShowMedia>(f =>
                {
                    // The media buttons are only used once the table of media is enabled.
                    UI.Until(() => Library.Field<TableLayoutPanel>(f, "tlp").Enabled);
                    List<SyteriaButton> buttons = Library.Field<List<SyteriaButton>>(f, "lsb");
                    SyteriaButton audioButton = buttons.First(b => b.Text == "Song");
                    // The first click on each item downloads it; later clicks on an item already
                    // stored open the player.
                    UI.Click(audioButton);
                    UI.Click(buttons.First(b => b.Text == "Film"));
                    UI.WhenShown<FrmPlayMedia>(p =>
                    {
                        // temp_media_url is the player's decrypted copy, read while the player is
                        // still open.
                        temp = Library.Field<string>(p, "temp_media_url");
                        played = File.ReadAllBytes(temp);
                        AxWMPLib.AxWindowsMediaPlayer wmp = Library.Field<AxWMPLib.AxWindowsMediaPlayer>(p, "wmp");
                        Assert.Equal(WMPLib.WMPPlayState.wmppsPlaying, wmp.playState);
                        UI.Click(Library.Field<SyteriaButton>(p, "btnFullscrn"));
                        Assert.True(wmp.fullScreen);
                        // While it plays, other keys go on to the application; Escape leaves full screen.
                        Message key = Message.Create(IntPtr.Zero, 0x100, (IntPtr)Keys.A, IntPtr.Zero);
                        Assert.False(p.PreFilterMessage(ref key));
                        key = Message.Create(IntPtr.Zero, 0x100, (IntPtr)Keys.Escape, IntPtr.Zero);
                        Assert.True(p.PreFilterMessage(ref key));
                        Assert.False(wmp.fullScreen);
                        // Closing through btnClose should delete the decrypted copy, which is
                        // checked at the end.
                        UI.Click(Library.Field<SyteriaButton>(p, "btnClose"));
                    });
                    UI.Click(audioButton);
                    // Closed another way than with its Close button, the player deletes its copy too.
                    string videoTemp = null;
                    UI.WhenShown<FrmPlayMedia>(p => { videoTemp = Library.Field<string>(p, "temp_media_url"); p.Close(); });
                    UI.Click(buttons.First(b => b.Text == "Film"));
                    Assert.EndsWith(".mp4", videoTemp);
                    Assert.False(File.Exists(videoTemp));
                    UI.Click(Library.Field<SyteriaButton>(f, "sb_cancel"));
                });
                Press(lib, "Media");
                Assert.True(File.Exists(audioFile) && File.Exists(videoFile));
                // The stored audio must not start with the original bytes.
                Assert.NotEqual(audio, File.ReadAllBytes(audioFile).Take(audio.Length));
                // Decrypting the stored video gives back exactly what the server sent.
                Assert.Equal(video, SyteriaEncryptTools.CallDecrypt(File.ReadAllBytes(videoFile)));
                Assert.Equal(audio, played);
                Assert.EndsWith(".mp3", temp);
                Assert.False(File.Exists(temp));
            }
        }

        [Fact]
        public void AMediaDownloadStartedDuringAnotherLeavesBothStored()
        {
            using (Library lib = Reading())
            {
                byte[] audio = Encoding.ASCII.GetBytes(new string('a', 5000));
                lib.Server.Put("media/b.mp4", Encoding.ASCII.GetBytes(new string('v', 7000)));
                // The audio comes from a server that answers only when the test lets it.
                System.Net.Sockets.TcpListener slow = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
                slow.Start();
                System.Threading.ManualResetEvent answer = new System.Threading.ManualResetEvent(false);
                new System.Threading.Thread(() =>
                {
                    using (System.Net.Sockets.TcpClient c = slow.AcceptTcpClient())
                    using (System.Net.Sockets.NetworkStream s = c.GetStream())
                    {
                        byte[] b = new byte[4096];
                        string request = "";
                        while (!request.Contains("\r\n\r\n")) request += Encoding.ASCII.GetString(b, 0, s.Read(b, 0, b.Length));
                        // The reply is held back until the test sets answer, or for at most 60
                        // seconds.
                        answer.WaitOne(60000);
                        // Content-Length and Connection: close tell the client where the body
                        // ends.
                        byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: " + audio.Length + "\r\nConnection: close\r\n\r\n");
                        s.Write(head, 0, head.Length);
                        s.Write(audio, 0, audio.Length);
                    }
                }) { IsBackground = true }.Start();
                SyteriaMedia song = FrmMain.dba.getAllMediaFromBookId("1").First(m => m.MEDIA_TITLE == "Song");
                // The song's link now points at the slow server, and it is saved so FrmShowMedia
                // downloads from there.
                song.MEDIA_LINK = "http://127.0.0.1:" + ((System.Net.IPEndPoint)slow.LocalEndpoint).Port + "/a.mp3";
                FrmMain.dba.updateDB(song);
                UI.WhenShown<FrmShowMedia>(f =>
                {
                    UI.Until(() => Library.Field<TableLayoutPanel>(f, "tlp").Enabled);
                    List<SyteriaButton> buttons = Library.Field<List<SyteriaButton>>(f, "lsb");
                    // While the audio waits for its server, the video is downloaded; the audio's
                    // server answers a while after that.
                    System.Windows.Forms.Timer during = new System.Windows.Forms.Timer { Interval = 300 };
                    during.Tick += (s, e) =>
                    {
                        during.Stop();
                        UI.Click(buttons.First(b => b.Text == "Film"));
                        new System.Threading.Thread(() => { System.Threading.Thread.Sleep(3000); answer.Set(); }) { IsBackground = true }.Start();
                    };
                    during.Start();
                    // The timer is started before this click, so its tick arrives while the audio
                    // download is still in progress.
                    UI.Click(buttons.First(b => b.Text == "Song"));
                    UI.Click(Library.Field<SyteriaButton>(f, "sb_cancel"));
                });
                Press(lib, "Media");
                // The listener is only stopped after the media window has closed, so the pending
                // request is never cut off.
                slow.Stop();
                // Both downloads must end up stored; the audio is checked byte for byte after
                // decrypting.
                Assert.True(File.Exists(FrmMain.setLocalPath(FrmMain.media_folder + "b.2ev")));
                Assert.Equal(audio, SyteriaEncryptTools.CallDecrypt(File.ReadAllBytes(FrmMain.setLocalPath(FrmMain.media_folder + "a.2ea"))));
            }
        }

        [Fact]
        public void FlipBookShowsTheItemsPage()
        {
            using (Library lib = ShelfTests.Shelf())
            {
                // The flip page is published before sign-in so it is there when the book is
                // opened.
                lib.Server.Put("flip/1.html", Encoding.ASCII.GetBytes("<html><body><p>Flip edition of Rivers</p></body></html>"));
                Assert.True(lib.SignIn());
                ShelfTests.Download(lib, 0);
                string page = null, again = null;
                UI.WhenShown<FrmDialogOpenBook>(f => UI.Click(UI.Find<SyteriaButton>(f, b => b.Text == "Read Flip Book")));
                UI.WhenShown<FrmWebView>(f =>
                {
                    Gecko.GeckoWebBrowser wb = Library.Field<Gecko.GeckoWebBrowser>(f, "wb_main");
                    // The browser loads the page after the window shows, so the test waits for
                    // text to appear.
                    UI.Until(() => wb.DocumentText != "");
                    page = wb.DocumentText;
                    // The page on the server is replaced, and the refresh must show the new text.
                    lib.Server.Put("flip/1.html", Encoding.ASCII.GetBytes("<p>Second edition</p>"));
                    UI.Click(Library.Field<SyteriaButton>(f, "sb_refresh"));
                    UI.Until(() => wb.DocumentText != page);
                    again = wb.DocumentText;
                    UI.Click(Library.Field<SyteriaButton>(f, "sb_close"));
                });
                ShelfTests.Activate(ShelfTests.Pane(lib, "pane_shelf"), 0);
                // DocumentText is compared with the page's text without its markup.
                Assert.Equal("Flip edition of Rivers", page);
                Assert.Equal("Second edition", again);
            }
        }
    }
}
