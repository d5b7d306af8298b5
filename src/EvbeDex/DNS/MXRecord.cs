using System;

namespace EvbeDex.DNS
{
    /// <summary>
    /// A mail exchanger of a domain. IP, when set, is the one address to use; otherwise IPs are
    /// the exchanger's A records.
    /// </summary>
    [Serializable]
    public class MXRecord : IComparable
    {
        public string exchange = "";
        public int preference;
        private string ip = "";

        public MXRecord()
        {
        }

        public MXRecord(string exchange, int preference)
        {
            this.exchange = exchange;
            this.preference = preference;
        }

        public string IP
        {
            get
            {
                if (ip.Length == 0)
                {
                    string[] ips = IPs;
                    if (ips.Length > 0)
                        ip = ips[0];
                }
                return ip;
            }
            set { ip = value ?? ""; }
        }

        public string[] IPs
        {
            get
            {
                if (ip.Length > 0)
                    return new string[] { ip };
                return ALookup.Lookup(exchange);
            }
        }

        public int CompareTo(object obj)
        {
            return preference - ((MXRecord)obj).preference;
        }

        public override string ToString()
        {
            return exchange + " (" + preference + ")";
        }
    }
}
