namespace com.chameleon.network.smartfox
{
    /// <summary>
    /// Connection settings for a SmartFox server: host, port and zone, each with a settable
    /// property. Unless changed, the port is 80 and the zone is "Moba", and the host has a fixed
    /// default.
    /// </summary>
    public class SmartFoxConnectInfo : IConnectInfo
    {
        protected string mHost = "203.0.113.10";
        protected int mPort = 80;
        protected string mZone = "Moba";

        public string Host
        {
            get
            {
                return this.mHost;
            }
            set
            {
                this.mHost = value;
            }
        }

        public int Port
        {
            get
            {
                return this.mPort;
            }

            set
            {
                this.mPort = value;
            }
        }

        public string Zone
        {
            get
            {
                return this.mZone;
            }

            set
            {
                this.mZone = value;
            }
        }

    }
}
