/*
 * Checks the signed-in shelf of one user with three borrowed books. It covers listing the books
 * online and offline, downloading a book with its cover and history record, a download that fails,
 * deleting history entries, the open-book chooser with its details and return actions, and the
 * expiry countdown. Shelf builds the server files, and Activate stands in for a click on an entry.
 * Download activates an entry and waits until the history record, book and cover all exist. Most
 * tests sign in first and then drive the forms with handlers registered before the action that
 * opens them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using EltaTec;
using Xunit;

namespace FenleTia.Tests
{
    public class ShelfTests
    {
        /// <summary>alice with three borrowed books; the third one's file is missing on the server.</summary>
        const string Users = @"[{ ""user"": ""alice"", ""pass"": ""alice123"", ""user_id"": ""7"", ""user_email"": ""alice@library.example"",
            ""user_name"": ""Alice"", ""user_lastname"": ""Reader"", ""items"": [
            { ""id"": 1, ""name"": ""Rivers"", ""author"": ""K. Lamai"", ""year"": ""2019"", ""img_url"": ""/covers/1.png"", ""img_name"": ""1.png"",
              ""download"": ""/books/1.pdf"", ""desc"": ""About rivers."", ""expireDate"": ""2099-01-31"", ""bookcate_name"": ""Geo"", ""item_url"": ""/flip/1.html"", ""t2_id"": 1,
              ""bookmark"": [ { ""bookmark_value"": ""One"", ""bookmark_page"": 1, ""bookmark_level"": 1, ""bookmark_type"": 0 },
                              { ""bookmark_value"": ""Two"", ""bookmark_page"": 2, ""bookmark_level"": 2, ""bookmark_type"": 0 } ],
              ""media"": [ { ""media_name"": ""a.mp3"", ""media_title"": ""Song"", ""media_book_page"": ""2"", ""media_type"": ""2"", ""media_link"": ""/media/a.mp3"" },
                           { ""media_name"": ""b.mp4"", ""media_title"": ""Film"", ""media_book_page"": ""3"", ""media_type"": ""3"", ""media_link"": ""/media/b.mp4"" } ] },
            { ""id"": 2, ""name"": ""Timber"", ""author"": ""P. Wongsa"", ""year"": ""2021"", ""img_url"": ""/covers/2.png"", ""img_name"": ""2.png"",
              ""download"": ""/books/2.pdf"", ""desc"": ""About houses."", ""expireDate"": ""2099-01-31"", ""bookcate_name"": ""Arch"", ""item_url"": ""/flip/2.html"", ""t2_id"": 2,
              ""bookmark"": [], ""media"": [] },
            { ""id"": 3, ""name"": ""Market"", ""author"": ""S. Chai"", ""year"": ""2022"", ""img_url"": ""/covers/3.png"", ""img_name"": ""3.png"",
              ""download"": ""/books/missing.pdf"", ""desc"": ""About markets."", ""expireDate"": ""2099-01-31"", ""bookcate_name"": ""Stories"", ""item_url"": ""/flip/3.html"", ""t2_id"": 3,
              ""bookmark"": [], ""media"": [] } ] }]";

        /// <summary>
        /// A small ASCII PDF with three page objects, which tests compare byte for byte against the
        /// downloaded file.
        /// </summary>
        public static readonly byte[] Pdf = Encoding.ASCII.GetBytes("%PDF-1.4\n1 0 obj << /Type /Pages /Count 3 >> endobj\n2 0 obj << /Type /Page >> endobj\n3 0 obj << /Type /Page >> endobj\n4 0 obj << /Type /Page >> endobj\n%%EOF\n");

        /// <summary>
        /// Only books 1 and 2 get files, so the third item's "/books/missing.pdf" cannot be
        /// fetched. Every item gets a 30×40 red PNG cover, which lets a test tell a loaded cover
        /// from the placeholder.
        /// </summary>
        public static Library Shelf()
        {
            Library lib = new Library(Users);
            lib.Server.Put("books/1.pdf", Pdf);
            lib.Server.Put("books/2.pdf", Pdf);
            foreach (int i in new[] { 1, 2, 3 })
            {
                using (System.Drawing.Bitmap b = new System.Drawing.Bitmap(30, 40))
                using (MemoryStream m = new MemoryStream())
                {
                    System.Drawing.Graphics.FromImage(b).Clear(System.Drawing.Color.Red);
                    b.Save(m, System.Drawing.Imaging.ImageFormat.Png);
                    lib.Server.Put("covers/" + i + ".png", m.ToArray());
                }
            }
            return lib;
        }

        public static ListView Pane(Library lib, string name) { return Library.Field<ListView>(lib.Main, name); }

        public static List<Item> Items(Library lib) { return Library.Field<List<Item>>(lib.Main, "items"); }

        /// <summary>Clicks the i-th entry of the shelf.</summary>
        public static void Activate(ListView view, int i)
        {
            // Selects the entry first, so any handler that reads the selection sees entry i.
            // OnItemActivate is then invoked through reflection because it is protected.
            view.Items[i].Selected = true;
            typeof(ListView).GetMethod("OnItemActivate", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(view, new object[] { EventArgs.Empty });
        }

        /// <summary>Clicks an item and waits until its book and cover are on disk and its history record stored.</summary>
        public static void Download(Library lib, int i)
        {
            // UI.Until pumps messages for up to 20 seconds. The history query returns null while
            // there are no records, so null is treated as an empty list.
            Activate(Pane(lib, "pane_shelf"), i);
            Item item = Items(lib)[i];
            Assert.True(UI.Until(() => (FrmMain.dba.getAllSyteriaDownloadHistory() ?? new List<SyteriaDownloadHistory>()).Any(h => h.book_id == item.id.ToString())));
            Assert.Equal(Pdf, File.ReadAllBytes(item.local_pdf_path));
            Assert.True(File.Exists(item.local_img_path));
        }

        [Fact]
        public void ShelfShowsTheItemsOnlineAndOffline()
        {
            using (Library lib = Shelf())
            {
                Assert.True(lib.SignIn());
                // The shelf lists the entries in the same order as the items in the users file.
                Assert.Equal(new[] { "Rivers", "Timber", "Market" }, Pane(lib, "pane_shelf").Items.Cast<ListViewItem>().Select(v => v.Text));
                // Sign-in stores all three items in the local database, which the offline check
                // below depends on.
                Assert.Equal(3, FrmMain.dba.readDB(new User("alice", "alice123")).items.Count);
                Assert.Equal(2, FrmMain.dba.getAllBookmarkFromBookId("1").Count);
                // new Uri needs an absolute address, so the stored links are full URLs. Only their
                // paths are compared, sorted, because the server's host and port change from run
                // to run.
                Assert.Equal(new[] { "/media/a.mp3", "/media/b.mp4" }, FrmMain.dba.getAllMediaFromBookId("1").Select(m => new Uri(m.MEDIA_LINK).AbsolutePath).OrderBy(p => p));
                // Disposes the online main form, so the second sign-in builds its shelf only from
                // the local database.
                lib.Main.Dispose();
                Assert.True(lib.SignIn(offline: true));
                Assert.Equal(new[] { "Rivers", "Timber", "Market" }, Pane(lib, "pane_shelf").Items.Cast<ListViewItem>().Select(v => v.Text));
            }
        }

        [Fact]
        public void ADownloadStoresTheBookItsCoverAndAHistoryRecord()
        {
            using (Library lib = Shelf())
            {
                Assert.True(lib.SignIn());
                Download(lib, 0);
                SyteriaDownloadHistory h = FrmMain.dba.getAllSyteriaDownloadHistory().Single();
                Assert.Equal("Rivers", h.name);
                Assert.Equal("alice", h.download_history_user);
                // The record date is stored as the short date string of the current culture.
                Assert.Equal(DateTime.Now.ToShortDateString(), h.download_record_date);
                // The shelf entry shows the cover, not the blank placeholder.
                Assert.Equal(System.Drawing.Color.Red.ToArgb(), ((System.Drawing.Bitmap)Library.Field<ImageList>(lib.Main, "covers").Images[0]).GetPixel(60, 80).ToArgb());
            }
        }

        [Fact]
        public void AFailedDownloadSaysSoAndLeavesNoFile()
        {
            using (Library lib = Shelf())
            {
                Assert.True(lib.SignIn());
                // The answer handler is registered before the click, so its timer is already
                // polling when the error box appears.
                var failed = UI.AnswerMessage("Ok");
                // Index 2 is "Market", whose file was never put on the server.
                Activate(Pane(lib, "pane_shelf"), 2);
                Assert.True(UI.Until(() => failed.Value != null));
                Assert.Equal("ไม่สามารถประมวลผลไฟล์ จากเซิฟเวอร์ได้", failed.Value);
                Assert.False(File.Exists(Items(lib)[2].local_pdf_path));
                // Null, not an empty list, shows that no history record was written.
                Assert.Null(FrmMain.dba.getAllSyteriaDownloadHistory());
            }
        }

        [Fact]
        public void HistoryRecordIsDeletedOrKept()
        {
            using (Library lib = Shelf())
            {
                Assert.True(lib.SignIn());
                Download(lib, 0);
                Download(lib, 1);
                // Switches to the history pane, which then lists one entry per download.
                UI.Click(Library.Field<SyteriaToggleButton>(lib.Main, "sb_history"));
                ListView history = Pane(lib, "pane_history");
                Assert.Equal(2, history.Items.Count);
                // Cancel in the history dialog must leave both records.
                UI.WhenShown<FrmDHDialog>(f => UI.Click(UI.Find<SyteriaButton>(f, b => b.Text == "Cancel")));
                Activate(history, 0);
                Assert.Equal(2, FrmMain.dba.getAllSyteriaDownloadHistory().Count);
                // The name is read before deleting because this test does not fix the order of the
                // history pane. The expected list below drops whichever book that entry was.
                string deleted = history.Items[1].Text;
                UI.WhenShown<FrmDHDialog>(f => UI.Click(UI.Find<SyteriaButton>(f, b => b.Text == "Delete History")));
                Activate(history, 1);
                Assert.Equal(new[] { "Rivers", "Timber" }.Where(n => n != deleted), FrmMain.dba.getAllSyteriaDownloadHistory().Select(h => h.name));
                Assert.Single(history.Items);
            }
        }

        [Fact]
        public void ADownloadedBookOpensTheChooserAndViewDetails()
        {
            using (Library lib = Shelf())
            {
                Assert.True(lib.SignIn());
                Download(lib, 0);
                string[] details = null;
                // Both handlers are registered before the activation. The chooser's "View Details"
                // opens the details form, which collects its label texts and closes itself.
                UI.WhenShown<FrmDialogOpenBook>(f => UI.Click(UI.Find<SyteriaButton>(f, b => b.Text == "View Details")));
                UI.WhenShown<ViewDetails>(f =>
                {
                    details = UI.All(f).OfType<Label>().Select(l => l.Text).ToArray();
                    f.Close();
                });
                Activate(Pane(lib, "pane_shelf"), 0);
                Assert.Contains("Rivers", details);
                Assert.Contains("K. Lamai", details);
                // The expiry date from the users file, 2099-01-31, shown as a short date.
                Assert.Contains(new DateTime(2099, 1, 31).ToShortDateString(), details);
                // The remaining-time label combines a day count and an hour count.
                Assert.Contains(details, d => d.EndsWith(" ชั่วโมง") && d.Contains(" วัน"));
                // Cancel does nothing.
                UI.WhenShown<FrmDialogOpenBook>(f => UI.Click(UI.Find<SyteriaButton>(f, b => b.Text == "Cancel")));
                // The shelf still holds three entries after Cancel.
                Activate(Pane(lib, "pane_shelf"), 0);
                Assert.Equal(3, Pane(lib, "pane_shelf").Items.Count);
            }
        }

        [Fact]
        public void ViewDetailsShowsTheTimeLeftAndNoneOnceExpired()
        {
            // Builds the details form directly with an expiry string and picks the single label
            // that ends with the hour unit.
            Func<DateTime, string> left = expiry => UI.All(new ViewDetails("Rivers", "K. Lamai", "", "", "About rivers.", expiry.ToString()))
                .OfType<Label>().Select(l => l.Text).Single(t => t.EndsWith(" ชั่วโมง"));
            // 2 days, 5 hours and 30 minutes show as "2 วัน  5 ชั่วโมง": minutes are dropped, and
            // two spaces separate the parts.
            Assert.Equal("2 วัน  5 ชั่วโมง", left(DateTime.Now.AddDays(2).AddHours(5).AddMinutes(30)));
            // An expiry three hours in the past shows zeros rather than a negative time.
            Assert.Equal("0 วัน  0 ชั่วโมง", left(DateTime.Now.AddHours(-3)));
        }

        [Fact]
        public void ReturnBookAsksThenRemovesTheBookAndItsEntry()
        {
            using (Library lib = Shelf())
            {
                Assert.True(lib.SignIn());
                Download(lib, 0);
                Item item = Items(lib)[0];
                UI.WhenShown<FrmDialogOpenBook>(f =>
                {
                    // The answer handler is registered inside the chooser's handler, so it waits
                    // for the confirmation box that Return Book raises and answers it with Yes.
                    UI.AnswerMessage("Yes");
                    UI.Click(UI.Find<SyteriaButton>(f, b => b.Text == "Return Book"));
                });
                Activate(Pane(lib, "pane_shelf"), 0);
                Assert.False(File.Exists(item.local_pdf_path));
                Assert.False(File.Exists(item.local_img_path));
                // Returning removes the entry from the shelf and the item from the stored user,
                // leaving the other two in order.
                Assert.Equal(new[] { "Timber", "Market" }, Pane(lib, "pane_shelf").Items.Cast<ListViewItem>().Select(v => v.Text));
                Assert.Equal(2, FrmMain.dba.readDB(new User("alice", "alice123")).items.Count);
            }
        }
    }
}
