using System;
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using EvbeDex.ZallaLio.DnsLookupLib;

namespace EvbeDex.DNS
{
    /// <summary>
    /// Sends one query through the DnsLookupLib resolver to each server in turn until one gives
    /// an answer to it. A "no such name" answer counts as an answer (with no records).
    /// </summary>
    internal static class DnsResolver
    {
        /// <summary>
        /// The configured servers (DnsLookup.dnsServers) and the machine's own, in the order the
        /// option gives. "Public" servers are the configured ones here.
        /// </summary>
        public static List<string> GetServers(DnsLookupOption option)
        {
            List<string> configured = new List<string>();
            foreach (string server in DnsLookup.dnsServers ?? new string[0])
            {
                IPAddress address;
                if (!string.IsNullOrEmpty(server) && IPAddress.TryParse(server.Trim(), out address) && address.AddressFamily == AddressFamily.InterNetwork)
                    configured.Add(server.Trim());
            }
            List<string> system = GetSystemServers();

            List<string> servers = new List<string>();
            switch (option)
            {
                case DnsLookupOption.UseSystemOnly:
                    servers.AddRange(system);
                    break;
                case DnsLookupOption.UseSystemTryOthers:
                    servers.AddRange(system);
                    servers.AddRange(configured);
                    break;
                default:
                    servers.AddRange(configured);
                    servers.AddRange(system);
                    break;
            }

            List<string> distinct = new List<string>();
            foreach (string server in servers)
            {
                if (!distinct.Contains(server))
                    distinct.Add(server);
            }
            return distinct;
        }

        private static List<string> GetSystemServers()
        {
            List<string> servers = new List<string>();
            try
            {
                foreach (NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces())
                {
                    if (adapter.OperationalStatus != OperationalStatus.Up)
                        continue;
                    foreach (IPAddress address in adapter.GetIPProperties().DnsAddresses)
                    {
                        if (address.AddressFamily == AddressFamily.InterNetwork)
                            servers.Add(address.ToString());
                    }
                }
            }
            catch (NetworkInformationException) { }
            catch (NotImplementedException) { }
            return servers;
        }

        /// <summary>
        /// The answer to the query (from DnsManager's cache when it holds one), or null when no
        /// server answered.
        /// </summary>
        public static DnsAnswer Query(string name, QueryType type, DnsLookupOption option)
        {
            DnsAnswer cached = DnsManager.GetCached(name, type);
            if (cached != null)
                return cached;

            DnsLookup lookup = new DnsLookup();
            foreach (string server in GetServers(option))
            {
                int id = DnsLookup.Id;
                DnsQuery query = new DnsQuery();
                query.name = name.TrimEnd('.');
                query.type = type;
                byte[] data = lookup.QueryDnsServer(server, query.GetQueryBytes(id));
                DnsHeader header = DnsHeader.Parse(data);
                if (header == null || header.id != id || header.responseCode != DnsResponseCode.NoError && header.responseCode != DnsResponseCode.NameError)
                    continue;
                if (header.responseCode == DnsResponseCode.NameError)
                    return new DnsAnswer(new byte[12]);
                DnsAnswer answer = new DnsAnswer(data);
                DnsManager.AddToCache(name, type, answer);
                return answer;
            }
            return null;
        }
    }
}
