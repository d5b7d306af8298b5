using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using EvbeDex.ZallaLio.DnsLookupLib;

namespace EvbeDex.DNS
{
    /// <summary>
    /// Finds the IPv4 addresses of a host name. With no DNS server known, the system resolver is
    /// asked instead.
    /// </summary>
    public static class ALookup
    {
        public static string[] Lookup(string hostName)
        {
            List<string> ips = new List<string>();
            if (string.IsNullOrEmpty(hostName))
                return ips.ToArray();

            IPAddress literal;
            if (IPAddress.TryParse(hostName, out literal))
                return new string[] { literal.ToString() };

            try
            {
                if (DnsResolver.GetServers(MXLookup.dnsLookupType).Count == 0)
                {
                    foreach (IPAddress address in Dns.GetHostAddresses(hostName))
                    {
                        if (address.AddressFamily == AddressFamily.InterNetwork)
                            ips.Add(address.ToString());
                    }
                    return ips.ToArray();
                }

                DnsAnswer answer = DnsResolver.Query(hostName, QueryType.A, MXLookup.dnsLookupType);
                if (answer != null)
                {
                    foreach (ARecord record in answer.GetARecords())
                        ips.Add(record.Ip);
                }
            }
            catch (Exception) { }
            return ips.ToArray();
        }

        /// <summary>
        /// The first address, or "" when there is none.
        /// </summary>
        public static string LookupSingle(string hostName)
        {
            string[] ips = Lookup(hostName);
            return ips.Length > 0 ? ips[0] : "";
        }
    }
}
