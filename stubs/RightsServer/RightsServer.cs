// Stand-in for the document rights (licence) server (see ../../README.md). It listens where
// SyteriaConnect connects, writes each request it gets to its log, and refuses every one with
// 403 Forbidden and an empty body. Nothing it answers grants a document.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace RightsServer
{
    public class RightsServer
    {
        public static void Main(string[] args)
        {
            string log = args.Length > 0 ? args[0] : "rights-server.log";
            int port = args.Length > 1 ? int.Parse(args[1]) : 80;
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("RightsServer: 127.0.0.1:" + port + " refuses every request, log " + Path.GetFullPath(log));
            while (true)
            {
                using (TcpClient client = listener.AcceptTcpClient())
                {
                    NetworkStream stream = client.GetStream();
                    StringBuilder request = new StringBuilder();
                    byte[] buffer = new byte[4096];
                    while (!request.ToString().Contains("\r\n\r\n"))
                    {
                        int read = stream.Read(buffer, 0, buffer.Length);
                        if (read <= 0) break;
                        request.Append(Encoding.UTF8.GetString(buffer, 0, read));
                    }
                    File.AppendAllText(log, DateTime.Now.ToString("s") + " " + request + "\n");
                    byte[] reply = Encoding.ASCII.GetBytes("HTTP/1.1 403 Forbidden\r\nContent-Length: 0\r\nConnection: close\r\n\r\n");
                    stream.Write(reply, 0, reply.Length);
                }
            }
        }
    }
}
