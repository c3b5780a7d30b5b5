/*
 * Tests opening a document file that is passed to the main window, where signing in goes through
 * FrmUserAuth and a reply from the rights server decides whether the document opens. The helpers
 * reach private types and static fields in the application assembly by reflection. NewSettings
 * swaps BookSetting and WmSetting for fresh instances and clears UserLogin, so values from one
 * test do not carry into the next. One test runs a separate rights-server process that writes the
 * request it receives to a log file, while the other sign-in tests hand FrmUserAuth its reply text
 * through ServerNotification. The last test feeds lines to LoadExternal directly.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Windows.Forms;
using EltaTec;
using Xunit;

namespace FenleTia.Tests
{
    public class DocumentTests
    {
        /// <summary>
        /// The application assembly is found through FrmMain, so its non-public types can be looked
        /// up by name.
        /// </summary>
        static readonly Assembly App = typeof(FrmMain).Assembly;

        /// <summary>
        /// Invokes a public or non-public static method on a type in the FenleTia namespace; there
        /// is no instance, hence the null target.
        /// </summary>
        static object Call(string type, string method, params object[] args)
        {
            return App.GetType("FenleTia." + type).GetMethod(method, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, args);
        }

        /// <summary>
        /// Reads a property of the object held in one of FrmMain's private static fields.
        /// </summary>
        static object Setting(string field, string property)
        {
            object o = typeof(FrmMain).GetField(field, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            return o.GetType().GetProperty(property).GetValue(o);
        }

        /// <summary>
        /// Passing true to CreateInstance lets this build a settings type whose constructor is not
        /// public.
        /// </summary>
        static void NewSettings()
        {
            foreach (string f in new[] { "BookSetting", "WmSetting" })
            {
                FieldInfo fi = typeof(FrmMain).GetField(f, BindingFlags.NonPublic | BindingFlags.Static);
                fi.SetValue(null, Activator.CreateInstance(fi.FieldType, true));
            }
            FrmMain.UserLogin = "";
        }

        /// <summary>
        /// Copies the shared test PDF to a temp file with a random name; the name without its
        /// extension is what the request sends as the d parameter.
        /// </summary>
        static string Document()
        {
            string file = Path.Combine(Path.GetTempPath(), "doc" + Guid.NewGuid().ToString("N").Substring(0, 6) + ".pdf");
            File.WriteAllBytes(file, ShelfTests.Pdf);
            return file;
        }

        /// <summary>
        /// Fills in the credentials on the authorisation window and presses its OK button.
        /// </summary>
        static void SignInTo(FrmUserAuth f)
        {
            Library.Field<SyteriaTextBox>(f, "stb_user").textBox.Text = "alice";
            Library.Field<SyteriaTextBox>(f, "stb_password").textBox.Text = "alice123";
            UI.Click(Library.Field<SyteriaButton>(f, "sb_ok"));
        }

        [Fact]
        public void ProtectedDocumentAsksTheRightsServerWhichRefuses()
        {
            string log = Path.GetTempFileName();
            string rights = Path.Combine(Path.GetDirectoryName(App.Location), "RightsServer.exe");
            // The rights server runs as its own process, with the log path as its first argument,
            // and the standard output is redirected so the test can read it.
            using (Process server = Process.Start(new ProcessStartInfo("mono", rights + " " + log + " 80") { UseShellExecute = false, RedirectStandardOutput = true }))
            using (Library lib = new Library())
            {
                try
                {
                    // Blocks until the server prints its first line, so the sign-in does not start
                    // before the server is running.
                    server.StandardOutput.ReadLine();
                    string doc = Document();
                    // Registered before the box can appear; the returned holder gets the message
                    // text once the box is answered with Ok.
                    var refusal = UI.AnswerMessage("Ok");
                    // The authorisation window stays open until the refusal has been shown, and
                    // only then is closed.
                    UI.WhenShown<FrmUserAuth>(f => { SignInTo(f); UI.Until(() => refusal.Value != null); f.Close(); });
                    Assert.True(lib.SignIn(file: doc));
                    Assert.True(UI.Until(() => refusal.Value != null));
                    Assert.Equal("The rights server refused this document (ERROR00)", refusal.Value);
                    string request = File.ReadAllText(log);
                    // Each parameter is encrypted and then URL-encoded, the same way the
                    // application builds the request.
                    Func<string, string> enc = v => HttpUtility.UrlEncode((string)Call("SyteriaEncryption", "EncryptRj256", v));
                    Assert.Contains("GET /SYTERIAReader/rq.php?a=", request);
                    // The ampersands on both sides make the check match the whole c parameter and
                    // not just a prefix of it.
                    Assert.Contains("&c=" + enc((string)Call("SyteriaInvokeHw", "getCpuID")) + "&", request);
                    Assert.Contains("&u=" + enc("alice") + "&p=" + enc("alice123") + "&d=" + enc(Path.GetFileNameWithoutExtension(doc)) + "&uni=", request);
                    // Makes sure the CPU id is not empty, so the c parameter check above tests a
                    // real value.
                    Assert.NotEqual("", (string)Call("SyteriaInvokeHw", "getCpuID"));
                    // Refused: the document is not opened.
                    Assert.Equal("", Library.Field<pdftron.PDF.PDFViewCtrl>(lib.Main, "pdfview").Text);
                }
                finally { server.Kill(); }
            }
        }

        [Fact]
        public void AGrantedReplySetsTheDocumentSettingsAndOpensIt()
        {
            using (Library lib = new Library())
            {
                NewSettings();
                string doc = Document();
                // The reply ends its first line with CRLF and the others with LF; both kinds of
                // line end must split cleanly, or the first value would keep a trailing carriage
                // return.
                UI.WhenShown<FrmUserAuth>(f => f.Invoke(f.ServerNotification, "SyncTime=2026-12-13\r\nDocView=True\nUserLogin=bob\nWmText=Library copy\nWmTextOp=0.5"));
                Assert.True(lib.SignIn(file: doc));
                // The document opens after SignIn returns, so the test polls until the viewer
                // shows a page.
                Assert.True(UI.Until(() => Library.Field<pdftron.PDF.PDFViewCtrl>(lib.Main, "pdfview").Text != ""));
                Assert.Equal("Page 1 of 3", Library.Field<pdftron.PDF.PDFViewCtrl>(lib.Main, "pdfview").Text);
                Assert.Equal(true, Setting("BookSetting", "DocView"));
                Assert.Equal("2026-12-13", Setting("BookSetting", "SyncTime"));
                // UserLogin is taken from the reply and not from the name typed at sign-in.
                Assert.Equal("bob", FrmMain.UserLogin);
                Assert.Equal("Library copy", Setting("WmSetting", "wmText"));
                // WmTextOp is parsed as a double.
                Assert.Equal(0.5, Setting("WmSetting", "wmTextOp"));
            }
        }

        [Fact]
        public void AReplyThatDoesNotLetTheDocumentBeViewedIsARefusal()
        {
            using (Library lib = new Library())
            {
                NewSettings();
                var refusal = UI.AnswerMessage("Ok");
                // A reply with only DocView=False counts as a refusal, and the message quotes that
                // reply line.
                UI.WhenShown<FrmUserAuth>(f => { f.Invoke(f.ServerNotification, "DocView=False"); f.Close(); });
                Assert.True(lib.SignIn(file: Document()));
                Assert.True(UI.Until(() => refusal.Value != null));
                Assert.Equal("The rights server refused this document (DocView=False)", refusal.Value);
                Assert.Equal("", Library.Field<pdftron.PDF.PDFViewCtrl>(lib.Main, "pdfview").Text);
            }
        }

        [Fact]
        public void LoadExternalKeepsNullAndUnparsableValuesOut()
        {
            NewSettings();
            // The cast to object passes the string array as one argument rather than letting
            // params spread it out; this first call sets valid values to compare against.
            Call("SyteriaDocSetting", "LoadExternal", (object)new[] { "DocId=d1", "DocPrintNum=4", "DocView=True", "WmTextPos=2" });
            // Every line here is ignored: NULL, a number that does not parse, a value that is not
            // a boolean, an empty value, an unknown key and an empty UserLogin all leave the
            // earlier values unchanged.
            Call("SyteriaDocSetting", "LoadExternal", (object)new[] { "DocId=NULL", "DocPrintNum=four", "DocView=maybe", "WmTextPos=", "Unknown=1", "UserLogin=" });
            Assert.Equal("d1", Setting("BookSetting", "DocId"));
            Assert.Equal(4, Setting("BookSetting", "DocPrintNum"));
            Assert.Equal(true, Setting("BookSetting", "DocView"));
            Assert.Equal(2, Setting("WmSetting", "wmTextPos"));
            Assert.Equal("", FrmMain.UserLogin);
            // A line with no '=' is shown as an error, and the lines after it still load.
            var error = UI.AnswerMessage("Ok");
            // The line without '=' raises an IndexOutOfRangeException, which is shown in a message
            // box, and loading carries on with DocOfflineNum=3.
            Call("SyteriaDocSetting", "LoadExternal", (object)new[] { "DocOffline", "DocOfflineNum=3" });
            Assert.Contains("IndexOutOfRangeException", error.Value);
            Assert.Equal(3, Setting("BookSetting", "DocOfflineNum"));
        }
    }
}
