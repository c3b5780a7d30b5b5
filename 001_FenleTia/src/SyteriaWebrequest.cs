/*
 * Performs the same raw-socket HTTP exchanges with rq.php as SyteriaConnSocket, for the ipcheck,
 * doclink and log actions. Here url is used directly as both the DNS name and the Host header, so
 * it must be a bare host without scheme, path or port. The request always targets
 * /SYTERIAReader/rq.php at the root. Boolean replies go through Boolean.Parse, and the exception
 * it throws on non-boolean text is caught and turned into false; no debug output is shown.
 */
using System;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using EltaTec;
using System.Web;

namespace FenleTia
{
    class SyteriaWebrequest
    {
        /// <summary>
        /// Sends the encrypted ipcheck action and returns the bool reply after decrypting it. A
        /// non-200 status, a network error, a timeout or an unparsable reply gives false.
        /// </summary>
        public static bool IpChecker(string url)
        {

            string encVar = HttpUtility.UrlEncode(FenleTia.SyteriaEncryption.EncryptRj256("ipcheck"));
            // Connection: Close lets the server end the stream, and that is what ends the receive
            // loop.
            string headerText = "GET /SYTERIAReader/rq.php?a=" + encVar + " HTTP/1.1\r\n"
                + "Host: " + url + "\r\n"
                + "Connection: Close\r\n"
                + "\r\n";

            byte[] gotref = Encoding.UTF8.GetBytes(headerText);
            byte[] bufIn = new byte[2048];
            try
            {
                System.Net.Dns.GetHostAddresses(url);
                IPAddress ipAddress = Dns.GetHostAddresses(url)[0];
                IPEndPoint ipEndPoint = new IPEndPoint(ipAddress, 80);
                Socket tcpSocket = new Socket(ipAddress.AddressFamily, SocketType.Stream, ProtocolType.Tcp);


                Setsock(tcpSocket);

                // Connect throws when the host refuses or cannot be reached, and the outer catch
                // turns that into false.
                tcpSocket.Connect(ipEndPoint);
                if (tcpSocket.Connected)
                {
                    tcpSocket.Send(gotref, gotref.Length, SocketFlags.None);
                    // Collects the response in 2048-byte chunks until the server closes. The
                    // one-second receive timeout makes a stalled server throw into the outer
                    // catch.
                    int bytesin = tcpSocket.Receive(bufIn, bufIn.Length, SocketFlags.None);
                    string strRetPage = Encoding.UTF8.GetString(bufIn, 0, bytesin);
                    while (bytesin > 0)
                    {
                        bytesin = tcpSocket.Receive(bufIn, bufIn.Length, SocketFlags.None);
                        strRetPage += Encoding.UTF8.GetString(bufIn, 0, bytesin);
                    }

                    // Only the first line, up to the first carriage return, is compared, so the
                    // status must be exactly "HTTP/1.1 200 OK".
                    string[] strHeadRet = strRetPage.Split('\r');
                    string repval = SyteriaXml.EscapeTag(strRetPage);
                    tcpSocket.Close();
                    if (strHeadRet[0] == "HTTP/1.1 200 OK")
                    {
                        try
                        {
                            string decForm = SyteriaEncryption.DecryptRj256(repval.Trim());
                            // Boolean.Parse accepts "True" or "False" in any letter case; other
                            // text throws and is caught below.
                            return Boolean.Parse(decForm);
                        }
                        catch (Exception)
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }

        }
        /// <summary>
        /// On a 200 status, returns the trimmed EscapeTag output of the whole response without
        /// decrypting it; otherwise returns an empty string.
        /// </summary>
        public static string DocUrlCheck(string url)
        {


            string encVar = HttpUtility.UrlEncode(FenleTia.SyteriaEncryption.EncryptRj256("doclink"));
            string headerText = "GET /SYTERIAReader/rq.php?a=" + encVar + " HTTP/1.1\r\n"
                + "Host: " + url + "\r\n"
                + "Connection: Close\r\n"
                + "\r\n";
            byte[] gotref = Encoding.UTF8.GetBytes(headerText);
            byte[] bufIn = new byte[2048];
            try
            {
                System.Net.Dns.GetHostAddresses(url);
                IPAddress ipAddress = Dns.GetHostAddresses(url)[0];
                IPEndPoint ipEndPoint = new IPEndPoint(ipAddress, 80);
                Socket tcpSocket = new Socket(ipAddress.AddressFamily, SocketType.Stream, ProtocolType.Tcp);


                Setsock(tcpSocket);

                tcpSocket.Connect(ipEndPoint);
                if (tcpSocket.Connected)
                {
                    tcpSocket.Send(gotref, gotref.Length, SocketFlags.None);
                    int bytesin = tcpSocket.Receive(bufIn, bufIn.Length, SocketFlags.None);
                    string strRetPage = Encoding.UTF8.GetString(bufIn, 0, bytesin);
                    while (bytesin > 0)
                    {
                        bytesin = tcpSocket.Receive(bufIn, bufIn.Length, SocketFlags.None);
                        strRetPage += Encoding.UTF8.GetString(bufIn, 0, bytesin);
                    }

                    string[] strHeadRet = strRetPage.Split('\r');
                    string repval = SyteriaXml.EscapeTag(strRetPage);
                    tcpSocket.Close();
                    if (strHeadRet[0] == "HTTP/1.1 200 OK")
                    {
                 
                        return repval.Trim();
                    }
                    else
                    {

                        return string.Empty;
                    }
                }
                else
                {

                    return string.Empty;
                }
            }
            catch (Exception)
            {
                return string.Empty;
            }

        }
        /// <summary>
        /// varsend goes into the query unchanged after "&amp;v=", so it must already be
        /// URL-encoded, since a space would split the request line. Returns the bool reply after
        /// decrypting it, or false on any failure.
        /// </summary>
        public static bool SendLog(string url, string varsend)
        {


            string encVar = HttpUtility.UrlEncode(FenleTia.SyteriaEncryption.EncryptRj256("log"));
            string headerText = "GET /SYTERIAReader/rq.php?a=" + encVar
                                + "&v=" + varsend + " HTTP/1.1\r\n" + "Host: " + url + "\r\n" + "Connection: Close\r\n" + "\r\n";

            byte[] gotref = Encoding.UTF8.GetBytes(headerText);
            byte[] bufIn = new byte[2048];
            try
            {
                System.Net.Dns.GetHostAddresses(url);
                IPAddress ipAddress = Dns.GetHostAddresses(url)[0];
                IPEndPoint ipEndPoint = new IPEndPoint(ipAddress, 80);
                Socket tcpSocket = new Socket(ipAddress.AddressFamily, SocketType.Stream, ProtocolType.Tcp);


                Setsock(tcpSocket);

                tcpSocket.Connect(ipEndPoint);
                if (tcpSocket.Connected)
                {
                    tcpSocket.Send(gotref, gotref.Length, SocketFlags.None);
                    int bytesin = tcpSocket.Receive(bufIn, bufIn.Length, SocketFlags.None);
                    string strRetPage = Encoding.UTF8.GetString(bufIn, 0, bytesin);
                    while (bytesin > 0)
                    {
                        bytesin = tcpSocket.Receive(bufIn, bufIn.Length, SocketFlags.None);
                        strRetPage += Encoding.UTF8.GetString(bufIn, 0, bytesin);
                    }

                    string[] strHeadRet = strRetPage.Split('\r');
                    string repval = SyteriaXml.EscapeTag(strRetPage);
                    tcpSocket.Close();
                    if (strHeadRet[0] == "HTTP/1.1 200 OK")
                    {
                        try
                        {
                            string decForm = SyteriaEncryption.DecryptRj256(repval.Trim());
                            return Boolean.Parse(decForm.Trim());
                        }
                        catch (Exception)
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Same options as in SyteriaConnSocket: one-second send and receive timeouts, Nagle off, a
        /// 10-second linger on close, 8192-byte buffers and TTL 42. They must be set before
        /// Connect.
        /// </summary>
        static void Setsock(Socket tcpSocket)
        {
            tcpSocket.ExclusiveAddressUse = true;
            tcpSocket.LingerState = new LingerOption(true, 10);
            tcpSocket.NoDelay = true;
            tcpSocket.ReceiveBufferSize = 8192;
            tcpSocket.ReceiveTimeout = 1000;
            tcpSocket.SendBufferSize = 8192;
            tcpSocket.SendTimeout = 1000;
            tcpSocket.Ttl = 42;
        }
    }
}
