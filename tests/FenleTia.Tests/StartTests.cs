/*
 * Checks what happens at start and at sign-in: opening a protected file named on the command line
 * or by a later launch, signing in online and offline with the user remembered, rejecting bad
 * input, saving and reapplying a proxy, and opening the register page. The tests drive the login,
 * proxy and authorization forms through handlers from UI, registered before the action that shows
 * each form. A stubbed browser on PATH records the address the register link opens.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using EltaTec;
using Xunit;

namespace FenleTia.Tests
{
    public class StartTests
    {
        [Fact]
        public void TheFileOfTheStartAndOfALaterLaunchIsOpened()
        {
            using (Library lib = new Library())
            {
                string shown = null;
                // Records the text of the "Protected" label and then cancels, so no document is
                // opened.
                Action<FrmUserAuth> cancel = f => { shown = UI.Find<Label>(f, l => l.Text.StartsWith("Protected")).Text; UI.Click(UI.Find<SyteriaButton>(f, b => b.Text == "Cancel")); };
                // A handler fires only once, because its timer stops on the first match, so it is
                // registered again for the second file.
                UI.WhenShown(cancel);
                Assert.True(lib.SignIn(file: "first.pdf"));
                Assert.True(UI.Until(() => shown != null));
                Assert.Equal("Protected Document : first.pdf", shown);
                shown = null;
                UI.WhenShown(cancel);
                // Passes a later launch's arguments through Invoke on the main form's thread.
                // Invoke returns only after ProcessParameters finishes, and the dialog it shows is
                // answered by the timer inside its modal loop, so shown is already set without
                // waiting.
                lib.Main.Invoke(new FrmMain.ProcessParametersDelegate(lib.Main.ProcessParameters), new object[] { lib.Main, new[] { "second.pdf" } });
                Assert.Equal("Protected Document : second.pdf", shown);
            }
        }

        [Fact]
        public void SignInOnlineStoresTheUserAndRemembersIt()
        {
            using (Library lib = new Library())
            {
                Assert.True(lib.SignIn());
                // The main form's private online flag reads true after a sign-in that reached the
                // server.
                Assert.True(Library.Field<bool>(lib.Main, "online"));
                User stored = FrmMain.dba.readDB(new User("alice", "alice123"));
                Assert.Equal("alice@library.example", stored.email);
                Assert.Equal("7", stored.id);
                // Remember Username fills the user name at the next start; the password is not kept.
                FrmLogin next = new FrmLogin();
                Assert.True(next.chkRecentUser());
                Assert.Equal("alice", Library.Field<SyteriaTextBox>(next, "tb_body_user").textBox.Text);
                Assert.Equal("", Library.Field<SyteriaTextBox>(next, "tb_body_password").textBox.Text);
            }
        }

        [Fact]
        public void SignInRefusesAnEmptyFieldAndAWrongPassword()
        {
            using (Library lib = new Library())
            {
                // The login form gets a main form as its owner and is shown before its button is
                // clicked.
                FrmLogin login = new FrmLogin { Owner = new FrmMain() };
                login.Show();
                var empty = UI.AnswerMessage("Ok");
                // With both fields empty, the box appears during the click itself, so the value is
                // checked without waiting.
                UI.Click(Library.Field<SyteriaButton>(login, "bt_login"));
                Assert.Equal("Invalid Input", empty.Value);
                Library.Field<SyteriaTextBox>(login, "tb_body_user").textBox.Text = "alice";
                Library.Field<SyteriaTextBox>(login, "tb_body_password").textBox.Text = "wrong";
                var refused = UI.AnswerMessage("Ok");
                // A wrong password is only rejected once the server answers, so the test waits for
                // the box.
                UI.Click(Library.Field<SyteriaButton>(login, "bt_login"));
                Assert.True(UI.Until(() => refused.Value != null));
                Assert.StartsWith("ไม่สามารถ Login ได้", refused.Value);
                // No user is kept after a refused sign-in.
                Assert.Null(login.getLirtUser());
                // Offline, a user that is not stored is refused too, and the fields come back.
                Library.Field<CheckBox>(login, "chk_offline").Checked = true;
                Library.Field<SyteriaTextBox>(login, "tb_body_user").textBox.Text = "nobody";
                var unknown = UI.AnswerMessage("Ok");
                UI.Click(Library.Field<SyteriaButton>(login, "bt_login"));
                Assert.True(UI.Until(() => unknown.Value != null));
                Assert.Equal("ไม่สามารถ Login ได้ [1]", unknown.Value);
                Assert.True(UI.Until(() => Library.Field<SyteriaButton>(login, "bt_login").Enabled));
                // A server answer that is not the sign-in reply is shown as an error, and the fields come back.
                Library.Field<CheckBox>(login, "chk_offline").Checked = false;
                // Puts an HTML page at the sign-in endpoint path under "/junk" and points the
                // LibraryServer setting there. The reply then fails to parse as JSON, and the
                // parser's exception name shows in the error box.
                lib.Server.Put("junk/evnebex_api/login_lib.php", System.Text.Encoding.ASCII.GetBytes("<html>proxy error</html>"));
                Library.Setting("LibraryServer", lib.Server.Url + "/junk");
                var error = UI.AnswerMessage("Ok");
                UI.Click(Library.Field<SyteriaButton>(login, "bt_login"));
                Assert.True(UI.Until(() => error.Value != null));
                Assert.Contains("JsonReaderException", error.Value);
                Assert.True(UI.Until(() => Library.Field<SyteriaButton>(login, "bt_login").Enabled));
                Assert.Null(login.getLirtUser());
            }
        }

        [Fact]
        public void SignInOfflineTakesTheStoredUser()
        {
            using (Library lib = new Library())
            {
                // The online sign-in stores alice. The main form and the server are then closed,
                // so the offline sign-in can succeed only from that stored user.
                Assert.True(lib.SignIn());
                lib.Main.Dispose();
                lib.Server.Dispose();
                Assert.True(lib.SignIn(offline: true));
                Assert.False(Library.Field<bool>(lib.Main, "online"));
                Assert.Equal("alice", Library.Field<User>(lib.Main, "lu").username);
            }
        }

        [Fact]
        public void ProxySettingIsSavedShownAgainAndUsed()
        {
            using (Library lib = new Library())
            {
                FrmMain main = new FrmMain();
                // A new main form has no proxy while none is stored.
                Assert.Null(main.getProxy());
                // Opened as the program opens it: in its message loop, from the link of the sign-in window that the start shows.
                UI.WhenShown<FrmLogin>(l => UI.ClickActive(Library.Field<SyteriaButton>(l, "ll_proxysetting")));
                UI.WhenShown<FrmProxySetting>(f =>
                {
                    Library.Field<SyteriaTextBox>(f, "stb_address").textBox.Text = "127.0.0.1";
                    // A non-numeric port is rejected with a message, and the valid port 3128 is
                    // then saved without any box.
                    Library.Field<SyteriaTextBox>(f, "stb_port").textBox.Text = "eighty";
                    Library.Field<CheckBox>(f, "cb").Checked = true;
                    var refused = UI.AnswerMessage("Ok");
                    UI.Click(Library.Field<SyteriaButton>(f, "sb_save"));
                    Assert.Equal("Port ต้องเป็นตัวเลขเท่านั้น", refused.Value);
                    Library.Field<SyteriaTextBox>(f, "stb_port").textBox.Text = "3128";
                    var none = UI.AnswerMessage("Ok");
                    UI.Click(Library.Field<SyteriaButton>(f, "sb_save"));
                    // After saving, the sign-in window is answered with alice's credentials, so
                    // the start can finish.
                    Library.AnswerLogin("alice", "alice123");
                    Assert.Null(none.Value);
                });
                // Closes the main form once its user is set, which ends Application.Run below.
                UI.WhenShown<FrmMain>(m => m.Close(), m => Library.Field<User>(m, "lu") != null);
                Application.Run(main);
                SyteriaProxy stored = FrmMain.dba.readProxy();
                Assert.Equal("127.0.0.1", stored._address);
                Assert.Equal(3128, stored._port);
                Assert.True(stored._checked);
                // The saved address and port become the proxy address of the running main form.
                Assert.Equal(new Uri("http://127.0.0.1:3128"), main.getProxy().Address);
                // The next start applies the stored proxy, and the window shows it again.
                Assert.Equal(3128, new FrmMain().getProxy().Address.Port);
                string port = null;
                UI.WhenShown<FrmProxySetting>(f => { port = Library.Field<SyteriaTextBox>(f, "stb_port").textBox.Text; UI.Click(Library.Field<SyteriaButton>(f, "sb_cancel")); });
                // FrmMain.fps is the shared proxy window, and reopening it shows the stored port
                // again.
                FrmMain.fps.ShowDialog();
                Assert.Equal("3128", port);
            }
        }

        [Fact]
        public void RegisterOpensTheRegisterPageInTheSystemBrowser()
        {
            using (Library lib = new Library())
            {
                string log = Path.GetTempFileName();
                // Puts the stubs folder next to the test assembly first on PATH, using the Unix
                // ":" separator, so the stub is found before any system browser. The log path is
                // passed in EXPLORER_LOG.
                string stubs = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(StartTests).Assembly.Location), "..", "stubs", "bin"));
                Environment.SetEnvironmentVariable("PATH", stubs + ":" + Environment.GetEnvironmentVariable("PATH"));
                Environment.SetEnvironmentVariable("EXPLORER_LOG", log);
                FrmLogin login = new FrmLogin { Owner = new FrmMain() };
                UI.Click(Library.Field<SyteriaButton>(login, "ll_regis"));
                // The browser starts as a separate process, so the test waits until the log has
                // content.
                Assert.True(UI.Until(() => File.ReadAllText(log).Length > 0));
                // The register page address is the library server's URL followed by
                // "/library/register".
                Assert.Equal(lib.Server.Url + "/library/register", File.ReadAllText(log).Trim());
            }
        }
    }
}
