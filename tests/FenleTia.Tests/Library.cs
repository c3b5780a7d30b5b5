/*
 * Fixture for FenleTia's UI tests. Its constructor starts a Server with the given users and points
 * the application's settings at it, publishes a version file holding the app's own version, and
 * deletes the local database, content and media so the app starts with no local data. SignIn
 * registers the login answer before creating the main window, then waits for a signed-in user.
 * Dispose tears everything down and rethrows any assertion that failed inside a UI callback, so
 * such failures still fail the test.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using EltaTec;

namespace FenleTia.Tests
{
    /// <summary>
    /// FenleTia against a library server stand-in of the test's own: the settings point at it, and
    /// the local database, content and media start empty.
    /// </summary>
    public sealed class Library : IDisposable
    {
        /// <summary>
        /// One user with no items on the shelf; the tests sign in with these credentials.
        /// </summary>
        public const string Users = @"[{ ""user"": ""alice"", ""pass"": ""alice123"", ""user_id"": ""7"", ""user_email"": ""alice@library.example"",
            ""user_name"": ""Alice"", ""user_lastname"": ""Reader"", ""items"": [] }]";

        public readonly Server Server;
        public FrmMain Main;

        public Library(string users = Users)
        {
            Server = new Server(users);
            // The version file holds the app assembly's own version.
            Server.Put("update/version.txt", System.Text.Encoding.ASCII.GetBytes(typeof(FrmMain).Assembly.GetName().Version.ToString()));
            Setting("LibraryServer", Server.Url);
            Setting("VersionAddress", Server.Url + "/update/version.txt");
            Setting("UpdateAddress", Server.Url + "/update/");
            Setting("RightsServer", "http://127.0.0.1/");
            // Each test starts without a local database.
            File.Delete(Database.yap_file_name);
            foreach (string dir in new[] { FrmMain.content_folder, FrmMain.media_folder })
            {
                // Folders are resolved through setLocalPath and deleted with their contents.
                if (Directory.Exists(FrmMain.setLocalPath(dir))) Directory.Delete(FrmMain.setLocalPath(dir), true);
            }
        }

        public static void Setting(string name, string value)
        {
            // Settings is not public, so Default is fetched by reflection; the indexer changes the
            // value in memory for this run.
            ApplicationSettingsBase settings = (ApplicationSettingsBase)typeof(FrmMain).Assembly.GetType("FenleTia.Properties.Settings")
                .GetProperty("Default").GetValue(null);
            settings[name] = value;
        }

        public static T Field<T>(object o, string name)
        {
            // GetField does not return private fields declared in a base class, so each type in
            // the chain is searched in turn.
            for (Type t = o.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
                if (f != null) return (T)f.GetValue(o);
            }
            // Reached only when no type in the chain declares the field.
            throw new MissingFieldException(name);
        }

        /// <summary>Fills the sign-in window when it shows and clicks Login.</summary>
        public static void AnswerLogin(string user, string password, bool offline = false)
        {
            // Registered before the main window is created, because FrmLogin appears during its
            // start.
            UI.WhenShown<FrmLogin>(f =>
            {
                Field<SyteriaTextBox>(f, "tb_body_user").textBox.Text = user;
                Field<SyteriaTextBox>(f, "tb_body_password").textBox.Text = password;
                Field<CheckBox>(f, "chk_offline").Checked = offline;
                UI.Click(Field<SyteriaButton>(f, "bt_login"));
            });
        }

        /// <summary>Starts the main window as Program does and signs in; true once the shelf is up.</summary>
        public bool SignIn(string user = "alice", string password = "alice123", bool offline = false, string file = null)
        {
            AnswerLogin(user, password, offline);
            // The constructor that takes a file is the one used when a document is opened.
            Main = file == null ? new FrmMain() : new FrmMain(file);
            Main.Show();
            // Signed in means the private field lu holds a User and no FrmLogin is still open.
            return UI.Until(() => Field<User>(Main, "lu") != null && !Application.OpenForms.OfType<FrmLogin>().Any());
        }

        public void Dispose()
        {
            // Pending timers are stopped first so no handler runs against a form that is being
            // disposed.
            UI.Pending.ForEach(t => t.Stop());
            UI.Pending.Clear();
            // The list is copied first because disposing a form removes it from OpenForms during
            // the loop.
            foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
            {
                f.Dispose();
            }
            Server.Dispose();
            // Failures from UI handlers are collected during the test and raised here, after
            // cleanup.
            Exception[] failures = UI.Failures.ToArray();
            UI.Failures.Clear();
            if (failures.Length > 0) throw new AggregateException(failures);
        }
    }
}
