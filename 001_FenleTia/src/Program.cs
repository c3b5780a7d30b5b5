/*
 * Starts a single-instance Windows Forms application after initializing the PDFNet library and the
 * Gecko XUL runtime. The first launch builds the main form from its first argument. Later launches
 * don't open a new window; their arguments go to the running form's ProcessParameters on its UI
 * thread.
 */
using System;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Media;
using System.Linq;
using System.Management;
using System.IO.Compression;
using Microsoft.VisualBasic.ApplicationServices;
using Newtonsoft.Json;
using pdftron;
using Gecko;

namespace FenleTia
{
    static class Program
    {
        private class App : WindowsFormsApplicationBase
        {
            public App()
            {
                // With IsSingleInstance set, a second launch raises StartupNextInstance in the
                // first process instead of creating another main form.
                this.IsSingleInstance = true;
                this.EnableVisualStyles = true;
                this.ShutdownStyle = ShutdownMode.AfterMainFormCloses;
                this.StartupNextInstance += this.App_StartupNextInstance;
            }

            protected override void OnCreateMainForm()
            {
                // Only the first argument reaches the constructor; launching with "a.pdf b.pdf"
                // passes "a.pdf", while Args below still gets both.
                if (CommandLineArgs.Count > 0)
                {
                    this.MainForm = new FrmMain(CommandLineArgs[0]);
                }
                else
                {
                    this.MainForm = new FrmMain();
                }
                ((FrmMain)MainForm).Args = new string[CommandLineArgs.Count];
                this.CommandLineArgs.CopyTo(((FrmMain)MainForm).Args, 0);
            }

            private void App_StartupNextInstance(object sender, StartupNextInstanceEventArgs e)
            {
                string[] paramA = new string[e.CommandLine.Count];
                e.CommandLine.CopyTo(paramA, 0);
                // The event is raised off the UI thread, so Invoke runs ProcessParameters on the
                // form's thread, with the form passed as sender.
                MainForm.Invoke(new FrmMain.ProcessParametersDelegate(((FrmMain)MainForm).ProcessParameters), new Object[] { MainForm, paramA });
            }
        }

        [STAThread]
        static void Main(string[] args)
        {
            try
            {
                PDFNet.Initialize();
                // Xpcom needs to be initialized with the path as first argument;
                // The path must contain the XUL runtime.
                // xulrunner (Gecko 17) can be downloaded from ftp://ftp.mozilla.org/pub/xulrunner/releases/17.0.1/runtimes/
                //
                // The contents of the zip file need to be placed in the folder referred to.
                // E.G: "%CURRENTDIRECTORY%/xulrunner"
                Gecko.Xpcom.Initialize(Environment.CurrentDirectory + "//xulrunner");
                FenleTia.Program.App app = new FenleTia.Program.App();
                // Run blocks until the main form closes, since ShutdownStyle is
                // AfterMainFormCloses, and only then is PDFNet terminated.
                app.Run(args);
                PDFNet.Terminate();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.StackTrace.ToString(), "Unexpected exception");
            }
        }
    }
}
