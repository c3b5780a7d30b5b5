/*
 * Tests the GartaDex updater. Bad command lines are checked in-process, where the constructor
 * shows a message and exits. Real updates run the updater with mono as a separate process in a
 * temp app folder, against the test Server. The updater keeps a .bak copy of each file it
 * replaces; the tests check that the new files arrive, that the old ones are kept, and that a
 * failed update puts the old files back.
 */
using Xunit;

namespace FenleTia.Tests
{
    public class GartaDexTests
    {
        [Fact]
        public void TooFewParametersAreRefused()
        {
            // With a single argument the constructor refuses with the "Parameter Missing" message
            // before doing anything else.
            Assert.Equal("Auto Update Error.\r\n Parameter Missing.", UI.MessageBeforeExit(() => new global::GartaDex.FrmMain(new[] { "http://127.0.0.1:1/" })));
        }

        [Fact]
        public void APortThatIsNotANumberIsRefused()
        {
            // With four arguments, the fourth must parse as a number.
            Assert.Equal("Invalid Port", UI.MessageBeforeExit(() => new global::GartaDex.FrmMain(new[] { "http://127.0.0.1:1/", "App", "proxy", "eighty" })));
        }
    }
}

namespace FenleTia.Tests
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Text;

    public class GartaDexUpdateTests
    {
        /// <summary>
        /// The test output folder, where the built updater and the libraries it needs sit.
        /// </summary>
        static readonly string Out = Path.GetDirectoryName(typeof(GartaDexUpdateTests).Assembly.Location);

        /// <summary>An app folder as the updater finds it: GartaDex.exe and EltaTec.dll beside an old App.exe.</summary>
        static string AppFolder()
        {
            // A fresh folder for each test, so .bak files from another run cannot affect the
            // checks.
            string dir = Path.Combine(Path.GetTempPath(), "fenletia-app-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // The updater and each library it loads are copied in so it can run from the app
            // folder; App.exe only holds text, which is what the tests compare.
            foreach (string f in new[] { "GartaDex.exe", "EltaTec.dll", "System.Resources.Extensions.dll", "System.Memory.dll", "System.Buffers.dll", "System.Numerics.Vectors.dll", "System.Runtime.CompilerServices.Unsafe.dll" })
                File.Copy(Path.Combine(Out, f), Path.Combine(dir, f));
            File.WriteAllText(Path.Combine(dir, "App.exe"), "old app");
            return dir;
        }

        static Process StartUpdater(string dir, string url)
        {
            // The updater runs inside the app folder and gets two arguments: the update address
            // and the app name.
            ProcessStartInfo psi = new ProcessStartInfo("mono", "GartaDex.exe " + url + " App") { WorkingDirectory = dir, UseShellExecute = false };
            return Process.Start(psi);
        }

        [Fact]
        public void UpdateDownloadsTheAppThenTheLibraryAndKeepsBakCopies()
        {
            using (Server server = new Server())
            {
                server.Put("update/App.exe", Encoding.ASCII.GetBytes("new app"));
                server.Put("update/EltaTec.dll", Encoding.ASCII.GetBytes("new library"));
                string dir = AppFolder();
                byte[] oldLibrary = File.ReadAllBytes(Path.Combine(dir, "EltaTec.dll"));
                using (Process p = StartUpdater(dir, server.Url + "/update/"))
                {
                    try
                    {
                        // Waits until the library's .bak exists and the new library is in place;
                        // both files are then checked.
                        Assert.True(UI.Until(() => File.Exists(Path.Combine(dir, "EltaTec.dll.bak")) && File.ReadAllText(Path.Combine(dir, "EltaTec.dll")) == "new library", 60));
                        Assert.Equal("new app", File.ReadAllText(Path.Combine(dir, "App.exe")));
                        Assert.Equal("old app", File.ReadAllText(Path.Combine(dir, "App.exe.bak")));
                        // The .bak copy of the library holds the original bytes.
                        Assert.Equal(oldLibrary, File.ReadAllBytes(Path.Combine(dir, "EltaTec.dll.bak")));
                    }
                    finally { p.Kill(); }
                }
            }
        }

        [Fact]
        public void AMalformedAddressPutsTheBakCopyBack()
        {
            string dir = AppFolder();
            using (Process p = StartUpdater(dir, "not-an-address/"))
            {
                try
                {
                    // The updater says the update failed and waits for Ok; the app is back in place.
                    UI.Until(() => p.HasExited, 8);
                    Assert.Equal("old app", File.ReadAllText(Path.Combine(dir, "App.exe")));
                    // After the restore, no .bak copy of App.exe is left behind.
                    Assert.False(File.Exists(Path.Combine(dir, "App.exe.bak")));
                }
                finally { if (!p.HasExited) p.Kill(); }
            }
        }

        [Fact]
        public void AFailedDownloadPutsTheBakCopyBack()
        {
            using (Server server = new Server())
            {
                server.Put("update/App.exe", Encoding.ASCII.GetBytes("new app"));
                string dir = AppFolder();
                byte[] oldLibrary = File.ReadAllBytes(Path.Combine(dir, "EltaTec.dll"));
                using (Process p = StartUpdater(dir, server.Url + "/update/"))
                {
                    try
                    {
                        // EltaTec.dll is missing on the server: its download fails after App.exe came.
                        Assert.True(UI.Until(() => File.Exists(Path.Combine(dir, "App.exe.bak")) && !File.Exists(Path.Combine(dir, "EltaTec.dll.bak"))
                            && File.Exists(Path.Combine(dir, "EltaTec.dll")) && File.ReadAllBytes(Path.Combine(dir, "EltaTec.dll")).Length == oldLibrary.Length, 60));
                        // The full byte comparison comes two seconds after the first length match,
                        // so the restored library is checked once it has settled.
                        System.Threading.Thread.Sleep(2000);
                        Assert.Equal(oldLibrary, File.ReadAllBytes(Path.Combine(dir, "EltaTec.dll")));
                        Assert.False(File.Exists(Path.Combine(dir, "EltaTec.dll.bak")));
                    }
                    finally { p.Kill(); }
                }
            }
        }
    }
}
