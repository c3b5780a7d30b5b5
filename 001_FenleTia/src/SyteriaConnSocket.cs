/*
 * Talks to a server's rq.php endpoint over a raw TCP socket on port 80, using hand-built HTTP/1.1
 * GET requests. Each public method first splits url into a host and an optional path prefix. It
 * then encrypts a fixed action word with SyteriaEncryption.EncryptRj256, URL-encodes it as
 * parameter a, sends the request, reads until the server closes and checks the status line.
 * ServChecker, IpChecker and SendLog decrypt the processed body and parse it as a bool, while
 * DocUrlCheck returns the processed body unchanged. Failures inside the network step give false or
 * an empty string, and Setsock gives each socket the same options.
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
    class SyteriaConnSocket
    {
        /// <summary>
        /// Asks the server for the servcheck action and returns the bool it sends back in encrypted
        /// form. It also returns false when the loopback port probe below fails. Unlike the other
        /// methods, it accepts an HTTP/1.0 status line, and it shows debug message boxes while
        /// FrmMain.DebugMode is set.
        /// </summary>
        public static bool ServChecker(string url)
        {
            // A scheme is prepended, so url is given without one. For example, "example.org/app"
            // gives host example.org and path "/app", so the request line starts "GET
            // /app/SYTERIAReader/rq.php". A bare host has AbsolutePath "/", which becomes empty so
            // the request path does not start with "//".
            var uri = new Uri("http://" + url);
            var path = uri.AbsolutePath != "/" ? uri.AbsolutePath : string.Empty;
            var hostName = uri.DnsSafeHost;
           
            // The action word comes back as Base64, whose +, / and = characters must be
            // URL-encoded to survive in the query string.
            string encVar = HttpUtility.UrlEncode(FenleTia.SyteriaEncryption.EncryptRj256("servcheck"));
            // Connection: Close makes the server end the connection after its response, and that
            // closing is what ends the receive loop below.
            string headerText = "GET " + path + "/SYTERIAReader/rq.php?a=" + encVar + " HTTP/1.1\r\n"
                + "Host: " + hostName + "\r\n"
                + "Connection: Close\r\n"
                + "\r\n";

            byte[] gotref = Encoding.UTF8.GetBytes(headerText);
            byte[] bufIn = new byte[2048];
            if (FrmMain.DebugMode) SyteriaMessageBox.Show(headerText);
            try
            {
                // Only the first resolved address is tried. The socket's address family follows
                // that address, so an IPv6 result also works.
                IPAddress ipAddress = Dns.GetHostAddresses(hostName)[0];
                IPEndPoint ipEndPoint = new IPEndPoint(ipAddress, 80);
                Socket tcpSocket = new Socket(ipAddress.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
       

                // Options are applied before Connect, because ExclusiveAddressUse can no longer be
                // changed once the socket is bound.
                Setsock(tcpSocket);

                tcpSocket.Connect(ipEndPoint);

                // Binds a throwaway socket to loopback port 50570 with exclusive use and closes it
                // at once. If another socket already holds that port, Bind throws and the outer
                // catch returns false, so this method only succeeds while the port is free.
                IPAddress tpAdd = Dns.GetHostAddresses("127.0.0.1")[0];
                IPEndPoint tpEdp = new IPEndPoint(tpAdd, 50570);
                Socket tpSck = new Socket(tpAdd.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
                Setsock(tpSck);
                tpSck.Bind(tpEdp);
                tpSck.Close();


                if (tcpSocket.Connected)
                {
                    tcpSocket.Send(gotref, gotref.Length, SocketFlags.None);
                    // Reads 2048-byte chunks until Receive returns 0 when the server closes. Each
                    // chunk is decoded on its own, so a multibyte UTF-8 character split across two
                    // chunks turns into replacement characters. With the one-second
                    // ReceiveTimeout, a silent server makes Receive throw, and the method returns
                    // false.
                    int bytesin = tcpSocket.Receive(bufIn, bufIn.Length, SocketFlags.None);
                    string strRetPage = Encoding.UTF8.GetString(bufIn, 0, bytesin);
                    while (bytesin > 0)
                    {
                        bytesin = tcpSocket.Receive(bufIn, bufIn.Length, SocketFlags.None);
                        strRetPage += Encoding.UTF8.GetString(bufIn, 0, bytesin);
                    }

                    // Only the status line is used from this split. For example, "HTTP/1.1 200
                    // OK\r\nDate: ..." gives strHeadRet[0] == "HTTP/1.1 200 OK"; any other status,
                    // reason text or line ending fails the check.
                    string[] strHeadRet = strRetPage.Split('\r');
                    // The whole response, headers included, is passed to SyteriaXml.EscapeTag, and
                    // its result is what gets decrypted.
                    string repval = SyteriaXml.EscapeTag(strRetPage);
                    tcpSocket.Close();
                    if (strHeadRet[0] == "HTTP/1.1 200 OK" || (strHeadRet[0] == "HTTP/1.0 200 OK"))
                    {
                        try
                        {

                            string decForm = SyteriaEncryption.DecryptRj256(repval);
                             if (FrmMain.DebugMode) SyteriaMessageBox.Show("ServCheck is :" + decForm);
                            bool parcel;
                            // Only text that parses as true or false counts. Anything else,
                            // including a decryption exception caught below, yields false.
                            if (Boolean.TryParse(decForm.Trim(), out parcel))
                            {
                                return parcel;
                            }
                            return false;
                        }
                        catch (Exception ex)
                        {
                            if (FrmMain.DebugMode) SyteriaMessageBox.Show(ex.Message);
                            return false;
                        }
                    }
                    else
                    {
                        if (FrmMain.DebugMode) SyteriaMessageBox.Show("HTTP Status:" + strHeadRet[0]);

                        return false;
                    }
                }
                else
                {
                   
                    return false;
                }
            }
            catch (Exception ex)
            {
                if (FrmMain.DebugMode) SyteriaMessageBox.Show("Exception:" + ex.Message);
                return false;
            }

        }
        /// <summary>
        /// Performs the same exchange as ServChecker with the ipcheck action, but without the
        /// loopback probe or debug output. It accepts only an HTTP/1.1 200 status and trims the
        /// processed body before decrypting it.
        /// </summary>
        public static bool IpChecker(string url)
        {


            var uri = new Uri("http://" + url);
            var path = uri.AbsolutePath != "/" ? uri.AbsolutePath : string.Empty;
            var hostName = uri.DnsSafeHost;

            string encVar = HttpUtility.UrlEncode(FenleTia.SyteriaEncryption.EncryptRj256("ipcheck"));
            string headerText = "GET " + path + "/SYTERIAReader/rq.php?a=" + encVar + " HTTP/1.1\r\n"
                + "Host: " + hostName + "\r\n"
                + "Connection: Close\r\n"
                + "\r\n";

            byte[] gotref = Encoding.UTF8.GetBytes(headerText);
            byte[] bufIn = new byte[2048];
            if (FrmMain.DebugMode) SyteriaMessageBox.Show(headerText);
            try
            {
                IPAddress ipAddress = Dns.GetHostAddresses(hostName)[0];
                IPEndPoint ipEndPoint = new IPEndPoint(ipAddress, 80);
                Socket tcpSocket = new Socket(ipAddress.AddressFamily, SocketType.Stream, ProtocolType.Tcp);


                Setsock(tcpSocket);

                tcpSocket.Connect(ipEndPoint);
                // Connect throws when it fails, so the outer catch turns unreachable or refused
                // hosts into false.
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
                            bool parcel;
                            if (Boolean.TryParse(decForm.Trim(), out parcel))
                            {
                                return parcel;
                            }
                            return false;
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
        /// Sends the doclink action and returns the trimmed EscapeTag output of the response
        /// without decrypting it. A non-200 status or any network failure gives an empty string.
        /// </summary>
        public static string DocUrlCheck(string url)
        {
            var uri = new Uri("http://" + url);
            var path = uri.AbsolutePath != "/" ? uri.AbsolutePath : string.Empty;
            var hostName = uri.DnsSafeHost;

            string encVar = HttpUtility.UrlEncode(FenleTia.SyteriaEncryption.EncryptRj256("doclink"));
            string headerText = "GET " + path + "/SYTERIAReader/rq.php?a=" + encVar + " HTTP/1.1\r\n"
                + "Host: " + hostName + "\r\n"
                + "Connection: Close\r\n"
                + "\r\n";

            byte[] gotref = Encoding.UTF8.GetBytes(headerText);
            byte[] bufIn = new byte[2048];
            if (FrmMain.DebugMode) SyteriaMessageBox.Show(headerText);
            try
            {
                IPAddress ipAddress = Dns.GetHostAddresses(hostName)[0];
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
                    tcpSocket.Close();
                    if (strHeadRet[0] == "HTTP/1.1 200 OK")
                    {
                        string repval = SyteriaXml.EscapeTag(strRetPage);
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
        /// Sends the log action with varsend as parameter v and returns the bool reply after
        /// decrypting it. varsend is inserted into the request line unchanged, so the caller must
        /// pass it already URL-encoded and free of spaces and line breaks.
        /// </summary>
        public static bool SendLog(string url, string varsend)
        {
            var uri = new Uri("http://" + url);
            var path = uri.AbsolutePath != "/" ? uri.AbsolutePath : string.Empty;
            var hostName = uri.DnsSafeHost;

            string encVar = HttpUtility.UrlEncode(FenleTia.SyteriaEncryption.EncryptRj256("log"));
            string headerText = "GET " + path + "/SYTERIAReader/rq.php?a=" + encVar
                                + "&v=" + varsend + " HTTP/1.1\r\n" + "Host: " + hostName + "\r\n" + "Connection: Close\r\n" + "\r\n";

            byte[] gotref = Encoding.UTF8.GetBytes(headerText);
            byte[] bufIn = new byte[2048];
            if (FrmMain.DebugMode) SyteriaMessageBox.Show(headerText);
            try
            {
                IPAddress ipAddress = Dns.GetHostAddresses(hostName)[0];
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
                            bool parcel;
                            if (Boolean.TryParse(decForm.Trim(), out parcel))
                            {
                                return parcel;
                            }
                            return false;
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
        /// Shared socket options. One-second send and receive timeouts bound each blocking call,
        /// and NoDelay sends the small request without Nagle buffering. A linger of 10 seconds lets
        /// Close wait for unsent data, the buffers are 8192 bytes, and Ttl 42 limits the hop count.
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
