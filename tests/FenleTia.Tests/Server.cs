/*
 * Runs the library server from the program under test on a free loopback port, over a temporary
 * data folder unique to each instance that starts with the given users file. Tests add books and
 * covers with Put, and disposing the object closes the listener.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace FenleTia.Tests
{
    /// <summary>The library server stand-in on a free port of this machine, over a data folder of the test's own.</summary>
    public sealed class Server : IDisposable
    {
        /// <summary>
        /// A new GUID per instance keeps the data folders of different servers apart.
        /// </summary>
        public readonly string Data = Path.Combine(Path.GetTempPath(), "fenletia-test-" + Guid.NewGuid().ToString("N"));
        public readonly string Url;
        private readonly HttpListener listener;

        public Server(string usersJson = "[]")
        {
            Directory.CreateDirectory(Data);
            File.WriteAllText(Path.Combine(Data, "users.json"), usersJson);
            // Binding to port 0 lets the system choose a free port, and stopping the probe frees
            // that port for the server to bind.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = "http://127.0.0.1:" + port;
            // HttpListener prefixes must end with a slash, so Url itself has none and callers
            // append paths to it.
            listener = LibraryServer.LibraryServer.Start(Data, Url + "/");
        }

        public void Put(string path, byte[] content)
        {
            string file = Path.Combine(Data, path);
            // Creates any missing parent folders, so a nested path such as "books/1.pdf" works on
            // an empty data folder.
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllBytes(file, content);
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
