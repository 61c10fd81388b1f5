/*
 * Config class holding a host and two ports; each property reads and writes its private field,
 * with Host backed by _ip and ListServerPort by _port_Login.
 */
using SolriVio.Base;

namespace SolriVio.Client.Config
{
    [ConfigClass]
    public class Server
    {
        private string _ip;

        public string Host
        {
            get { return _ip; }
            set { _ip = value; }
        }

        private int _port_Login;

        public int ListServerPort
        {
            get { return _port_Login; }
            set { _port_Login = value; }
        }

        private int _port_AAA;

        public int AAAPort
        {
            get { return _port_AAA; }
            set { _port_AAA = value; }
        }
    }
}
