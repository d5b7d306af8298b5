using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using EvbeDex.ZallaLio.DnsLookupLib;

namespace EvbeDex.DNS
{
    /// <summary>
    /// Finds the host name of an IP address (its PTR record).
    /// </summary>
    public static class PTRLookup
    {
        /// <summary>
        /// The host name, or "" when the address has none or is not an address.
        /// </summary>
        public static string Lookup(string ip)
        {
            IPAddress address;
            if (string.IsNullOrEmpty(ip) || !IPAddress.TryParse(ip.Trim(), out address))
                return "";

            try
            {
                if (DnsResolver.GetServers(MXLookup.dnsLookupType).Count == 0)
                {
                    string host = Dns.GetHostEntry(address).HostName;
                    return host == address.ToString() ? "" : host;
                }

                DnsAnswer answer = DnsResolver.Query(GetReverseName(address), QueryType.PTR, MXLookup.dnsLookupType);
                if (answer != null)
                {
                    PtrRecord[] records = answer.GetPtrRecords();
                    if (records.Length > 0)
                        return records[0].domainName;
                }
            }
            catch (Exception) { }
            return "";
        }

        /// <summary>
        /// True with the host name when the address has one; false with "" otherwise.
        /// </summary>
        public static bool TryGetHostName(string ip, out string hostName)
        {
            hostName = Lookup(ip);
            return hostName.Length > 0;
        }

        /// <summary>
        /// The host name, or the address itself when it has none.
        /// </summary>
        public static string ReverseLookup(string ip)
        {
            string host = Lookup(ip);
            return host.Length == 0 ? ip : host;
        }

        /// <summary>
        /// The in-addr.arpa (or ip6.arpa) name of an address, e.g. 4.3.2.1.in-addr.arpa.
        /// </summary>
        public static string GetReverseName(IPAddress address)
        {
            byte[] bytes = address.GetAddressBytes();
            StringBuilder name = new StringBuilder();
            if (address.AddressFamily == AddressFamily.InterNetworkV6)
            {
                for (int i = bytes.Length - 1; i >= 0; i--)
                    name.AppendFormat("{0:x}.{1:x}.", bytes[i] & 0x0f, bytes[i] >> 4);
                return name.Append("ip6.arpa").ToString();
            }
            for (int i = bytes.Length - 1; i >= 0; i--)
                name.Append(bytes[i]).Append('.');
            return name.Append("in-addr.arpa").ToString();
        }
    }
}
