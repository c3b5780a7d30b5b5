namespace FenleTia
{
    /// <summary>
    /// The proxy settings kept in the database: address, port, and whether the proxy is on.
    /// </summary>
    public class SyteriaProxy
    {
        public string _address;
        public int _port;
        public bool _checked;

        public SyteriaProxy(string address, int port, bool check)
        {
            _address = address;
            _port = port;
            _checked = check;
        }

        public SyteriaProxy(string address, int port)
        {
            _address = address;
            _port = port;
        }
    }
}
