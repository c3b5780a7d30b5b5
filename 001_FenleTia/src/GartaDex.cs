/*
 * Compares a remote version string with the running assembly's version. When the remote version is
 * newer and the user agrees, it hands over to GartaDex.exe and ends the process. Both overloads
 * fetch the string on a background thread while the caller pumps Application.DoEvents, then parse
 * and compare. The proxy overload first checks for a connection, uses the proxy for the fetch and
 * forwards its host and port to the updater.
 */
using System;
using System.Threading;
using System.Reflection;
using System.IO;
using System.Windows.Forms;
using System.Net;
using System.Diagnostics;

namespace FenleTia{ 
    public class GartaDex
    {
        /// <summary>
        /// Fetches a version string from GET_APP_VER on a background thread while pumping messages.
        /// If it is newer and the user agrees, this starts GartaDex.exe and ends the process.
        /// </summary>
        public static void checkNewVersion(String GET_APP_VER, String UPDATE_URL, WebProxy proxy)
        {
            // With no connection the method returns without doing anything.
            if (EltaTec.SyteriaFucntion.hasInternetConnection())
            {
                String appver = "";
                // -1 means not finished, 1 means fetched and 0 means failed. Any exception, such
                // as a network error or a bad URL, gives 0 with an empty string.
                int thKey = -1;

                Thread th = new Thread(() =>
                {
                    try {

                        WebClient client = new WebClient();

                        client.Proxy = proxy;

                        appver = client.DownloadString(GET_APP_VER);
                        
                        thKey = 1;
                    }
                    catch (Exception) {
                        appver = "";
                        thKey = 0;
                    }
                    });
                th.IsBackground = true;
                th.Start();
                while (th.IsAlive)
                {
                    Thread.Sleep(10);
                    Application.DoEvents();
                }

              
                if (thKey==1&&appver!= "")
                {

                    string appversion = Assembly.GetExecutingAssembly().GetName().Version.ToString();

                    Version currentversion = new Version(appversion.Trim());
                    Version awsVersion = new Version(appver.Trim());
                    // The app name is the executing assembly's file name without its extension,
                    // and is passed to the updater.
                    string appname = Path.GetFileNameWithoutExtension(Assembly.GetExecutingAssembly().CodeBase);

                    if (awsVersion.CompareTo(currentversion) > 0)
                    {

                        DialogResult confirmation = EltaTec.SyteriaMessageBox.Show(appname+ " has new version. \r\n Update Now?", MessageBoxButtons.YesNo);
                        if (confirmation == DialogResult.Yes)
                        {
                            string proxyHost = "";
                            int proxyPort = 0;
                            string para = "";
                            if (proxy != null)
                            {
                                proxyHost = proxy.Address.Host;
                                proxyPort = proxy.Address.Port;
                                // Arguments are separated by spaces: the URL, the app name, the
                                // proxy host and the port, e.g. "url App host 8080". A value that
                                // contains a space splits into extra arguments.
                                para = UPDATE_URL+" "+appname+" "+proxyHost+" "+proxyPort;
                            }
                            else
                            {
                                para = UPDATE_URL + " " + appname;
                            }
                             

                            string startupPath = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
                            // The updater is expected next to the entry assembly.
                            // Environment.Exit(0) ends the process at once, so no code after this
                            // call runs.
                            Process.Start(startupPath + "/GartaDex.exe", para);
                            Environment.Exit(0);
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Works like the overload above but without a connection check or proxy, so WebClient's
        /// default proxy settings apply and only the URL and app name are passed on.
        /// </summary>
        public static void checkNewVersion(String GET_APP_VER, String UPDATE_URL)
        {

            String appver = "";
            int thKey = -1;

            Thread th = new Thread(() =>
            {
                try
                {

                    WebClient client = new WebClient();

                    appver = client.DownloadString(GET_APP_VER);

                    thKey = 1;
                }
                catch (Exception)
                {
                    appver = "";
                    thKey = 0;
                }
            });
            th.IsBackground = true;
            th.Start();
            while (th.IsAlive)
            {
                Thread.Sleep(10);
                Application.DoEvents();
            }


            if (thKey == 1 && appver != "")
            {

                string appversion = Assembly.GetExecutingAssembly().GetName().Version.ToString();

                Version currentversion = new Version(appversion.Trim());
                Version awsVersion = new Version(appver.Trim());
                string appname = Path.GetFileNameWithoutExtension(Assembly.GetExecutingAssembly().CodeBase);

                if (awsVersion.CompareTo(currentversion) > 0)
                {
                    DialogResult confirmation = EltaTec.SyteriaMessageBox.Show(appname + " has new version. \r\n Update Now?", MessageBoxButtons.YesNo);

                    if (confirmation == DialogResult.Yes)
                    {
                        string para = UPDATE_URL + " " + appname;


                        string startupPath = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
                        Process.Start(startupPath + "/GartaDex.exe", para);
                        Environment.Exit(0);
                    }
                }

            }
        }
        
    }
}
