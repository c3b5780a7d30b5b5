/*
 * Sends one rights request to the server named by the RightsServer setting and reports the outcome
 * back to the calling FrmUserAuth. GetVariable encrypts the hardware IDs, credentials, document ID
 * and server value into a query string. It then writes a hand-built HTTP/1.1 GET over a raw TCP
 * socket on port 80 and reads until the server closes the connection. The reply is either
 * decrypted and passed on, or replaced with an error code, and it is always delivered through
 * _caller.ServerNotification.
 */
using System;
using System.Web;
using System.Net;
using System.Net.Sockets;
using System.Security;
using System.IO;
using System.Text;
using EltaTec;

namespace FenleTia
{
    class SyteriaConnect
    {
        #region -- Variables (6/6) --
        /// <summary>
        /// Not readonly because GetVariable may write NONE into its BaseId.
        /// </summary>
        private SyteriaHardwareInfo.GetInfo _hardwareInfo;
        private readonly FrmUserAuth _caller;
        private readonly string _uid;
        private readonly string _pwd;
        private readonly string _bid;
        private readonly string _bserv;
        #endregion
        
        public SyteriaConnect(SyteriaHardwareInfo.GetInfo hardwareInfo, FrmUserAuth caller, string uid, string pass, string bid, string bserver)
        {
            _hardwareInfo = hardwareInfo;
            _caller = caller;
            _uid = uid;
            _pwd = pass;
            _bid = bid;
            _bserv = bserver;
        }

        /// <summary>
        /// Blocks on DNS, connect and receive, and ends by invoking _caller.ServerNotification
        /// exactly once on every path that does not throw. ERROR00 means no connection or an empty
        /// reply, and ERROR05 means a failure while sending, receiving or decrypting.
        /// </summary>
        public void GetVariable()
        {
            var uri = new Uri(Properties.Settings.Default.RightsServer);
            // A root path of / becomes empty to avoid a doubled slash. For example, a path of /
            // gives /SYTERIAReader/rq.php, and /app gives /app/SYTERIAReader/rq.php.
            var path = (uri.AbsolutePath != "/") ? uri.AbsolutePath : string.Empty;
            var server = uri.DnsSafeHost;

            // An empty BaseId is replaced with NONE so that the m parameter always carries an
            // encrypted non-empty value.
            if (string.IsNullOrEmpty(_hardwareInfo.BaseId)) _hardwareInfo.BaseId = "NONE";

            // Every value is encrypted, and all values except the a parameter are also
            // URL-encoded.
            string urlAddress = path + "/SYTERIAReader/rq.php?a=" + SyteriaEncryption.EncryptRj256("read") +
                                   "&c=" + HttpUtility.UrlEncode(SyteriaEncryption.EncryptRj256(_hardwareInfo.CpuId)) +
                                   "&m=" + HttpUtility.UrlEncode(SyteriaEncryption.EncryptRj256(_hardwareInfo.BaseId)) +
                                   "&u=" + HttpUtility.UrlEncode(SyteriaEncryption.EncryptRj256(_uid)) +
                                   "&p=" + HttpUtility.UrlEncode(SyteriaEncryption.EncryptRj256(_pwd)) +
                                   "&d=" + HttpUtility.UrlEncode(SyteriaEncryption.EncryptRj256(_bid)) +
                                   "&uni=" + HttpUtility.UrlEncode(SyteriaEncryption.EncryptRj256(_bserv));

            // Connection: Close makes the server end the stream after the response, which is what
            // lets the receive loop below stop.
            string sendRequest = "GET " + urlAddress + " HTTP/1.1\r\n" +
                                "Host: " + server + "\r\n" +
                                "Connection: Close\r\n\r\n";

            Byte[] bytesSent = Encoding.UTF8.GetBytes(sendRequest);
            Byte[] bytesReceived = new Byte[2048];

            Socket s = null;
            string message = null;

            try
            {
                // Only the first resolved address is tried. A SocketException from DNS or Connect
                // is swallowed, and the checks on s below turn it into ERROR00.
                IPAddress hostadd = Dns.GetHostAddresses(server)[0];
                IPEndPoint EPhost = new IPEndPoint(hostadd, 80);
                s = new Socket(EPhost.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
                s.Connect(EPhost);
            }
            catch (SocketException)
            {
            }

            if (s != null)
            {
                if (s.Connected)
                {
                    try
                    {
                        s.Send(bytesSent, bytesSent.Length, SocketFlags.None);
                        int bytes = s.Receive(bytesReceived, bytesReceived.Length, SocketFlags.None);
                        message += Encoding.UTF8.GetString(bytesReceived, 0, bytes);

                        // Receive returns 0 once the server closes the connection. Each 2048-byte
                        // chunk is decoded and appended, so message includes the HTTP headers as
                        // well as the body.
                        while (bytes > 0)
                        {
                            bytes = s.Receive(bytesReceived, bytesReceived.Length, SocketFlags.None);
                            message += Encoding.UTF8.GetString(bytesReceived, 0, bytes);
                        }

                        s.Close();

                        // The raw response passes through SyteriaXml.EscapeTag before decryption,
                        // and an empty result is reported as ERROR00.
                        message = SyteriaXml.EscapeTag(message);
                        if (String.IsNullOrEmpty(message))
                        {
                            message = "ERROR00";

                        }
                        else
                        {
                            message = SyteriaEncryption.DecryptRj256(message);
                        }
                        // The result goes to the caller through Invoke rather than by calling
                        // ServerNotification directly.
                        _caller.Invoke(_caller.ServerNotification, message);

                    }
                    catch (Exception e)
                    {
                        // The exception text is shown only in debug mode; the caller always
                        // receives just ERROR05.
                        if (FrmMain.DebugMode) SyteriaMessageBox.Show("Error: ERROR05 except:" + e.Message);
                        _caller.Invoke(_caller.ServerNotification, "ERROR05");
                    }
                }
                else
                {
                    // Reached when the socket was created but Connect failed.
                    _caller.Invoke(_caller.ServerNotification, "ERROR00");
                }
            }
            else
            {
                _caller.Invoke(_caller.ServerNotification, "ERROR00");
            }
        }
    }
}
