/*
 * Looks up MX hosts for a domain through a process-wide, case-insensitive cache, asking the
 * configured DNS servers in turn through the PowerTCP Dns component. The server list is read
 * lazily from WMI as the DNS search order of IP-enabled adapters, unless a list with a non-blank
 * entry has been set. An expired or missing entry is resolved outside the lock and then stored,
 * with empty results kept for one minute instead of sixty. An insert into a cache of more than
 * 20000 entries first purges expired ones, then trims to 15000.
 */
using System;
using System.Net;
using System.Collections;
using System.Management;
using System.Collections.Specialized;
using Dart.PowerTCP.Sockets;
using System.Threading;

namespace EvbeDex.ZallaLio.SmtpClient
{
    public class MXLookupDart
    {
        #region Variables
        private const int MAX_CACHE_ELEMENTS = 20000;
        /// <summary>
        /// Size that trimming aims for; e.g. 16200 entries left after the expiry purge lose their
        /// first 1200 after sorting.
        /// </summary>
        private const int MAX_CACHE_ELEMENTS_REDUCE_TO = 15000;
        private const int EXPIRE_MINUTES = 60;
        private const int EXPIRE_MINUTES_DNS_ERROR = 1;
        private const int DNS_TIMEOUT_MS = 5000;
        /// <summary>
        /// Keyed by domain name case-insensitively, so differently cased names share one entry;
        /// every read and write of the table locks SyncRoot.
        /// </summary>
        private static Hashtable htCache = null;
        private static object dnsServersLock = null;
        /// <summary>
        /// Null means not loaded yet or cleared by the setter; the getter then queries WMI.
        /// </summary>
        private static string[] _dnsServers = null;
        #endregion Variables
        
        #region Constructors
        static MXLookupDart()
        {
            htCache = CollectionsUtil.CreateCaseInsensitiveHashtable(MAX_CACHE_ELEMENTS);
            dnsServersLock = new object();
            _dnsServers = null;
        }        

        /// <summary>
        /// Private, so the type is used only through its static members.
        /// </summary>
        private MXLookupDart()
        {
        }
        #endregion Constructors
        
        #region Properties
        public static string[] DnsServers
        {
            get
            {
                if (_dnsServers == null)
                {
                    // Checked again under the lock so threads that raced past the first check run
                    // the WMI query only once.
                    lock (dnsServersLock)
                    {
                        if (_dnsServers == null)
                        {
                            ArrayList alDnsServers = new ArrayList();
                            try
                            {
                                ObjectQuery query = new ObjectQuery ("select dnsserversearchorder from win32_networkadapterconfiguration where ipenabled = 'true'");
                                ManagementScope scope = new ManagementScope("\\\\" + Environment.MachineName + "\\root\\cimv2");
                                ManagementObjectSearcher searcher = new ManagementObjectSearcher (scope, query);
                                foreach (ManagementObject result in searcher.Get())
                                {
                                    if (result["dnsserversearchorder"] != null)
                                    {
                                        foreach (string serverAd in (string[])result["dnsserversearchorder"])
                                        {
                                            // A server listed by several adapters is added once,
                                            // keeping first-seen order.
                                            if (!alDnsServers.Contains(serverAd))
                                                alDnsServers.Add(serverAd);
                                        }
                                    }
                                }
                            }
                            catch {}
                            // If the WMI query throws, the servers gathered so far, possibly none,
                            // are kept; an empty array is not null, so it stays until the setter
                            // clears it.
                            _dnsServers = (string[])alDnsServers.ToArray(typeof(string));
                        }
                    }
                }

                return _dnsServers;
            }

            // A value with no entries, or only blank ones, clears the list so the next read
            // reloads from WMI; otherwise the array is stored as given, blank entries included.
            set
            {
                bool isEmpty = true;
                foreach (string dnsServer in value)
                {
                    if (dnsServer.Trim().Length > 0)
                        isEmpty = false;
                }

                if (isEmpty)
                    _dnsServers = null;
                else
                {
                    _dnsServers = value;
                }
            }
        }

        public static string DnsServer
        {
            get
            {
                // Goes through DnsServers, so the list is loaded on first use or after a reset.
                string[] servers = DnsServers;
                if (servers.Length > 0)
                    return servers[0];
                else
                    return "";
            }
        }
        #endregion Properties
        
        #region Methods
        public static MXRecord[] GetMXRecords(string domainName)
        {
            return GetMXRecordsWithCache(domainName);
        }
        
        /// <summary>
        /// Tries the servers in list order, reusing one Dns object; the first server whose
        /// GetMailHosts call does not throw decides the result, even with no hosts. Returns null
        /// when every server throws or the list is empty.
        /// </summary>
        static private MXRecord[] ResolveInternalMXRecords(string domainName)
        {
            Dart.PowerTCP.Sockets.Dns dns = new Dart.PowerTCP.Sockets.Dns();
            ArrayList alMXRecords = new ArrayList(16);
            foreach (string dnsServer in DnsServers)
            {
                try
                {
                    dns.Server = dnsServer;
                    dns.Timeout = DNS_TIMEOUT_MS;
                    System.Net.IPHostEntry[] mailHosts = dns.GetMailHosts(domainName);
                    foreach (System.Net.IPHostEntry ipHostEntry in mailHosts)
                    {
                        MXRecord mxRecord = new MXRecord();
                        mxRecord.exchange = ipHostEntry.HostName;
                        // Preference comes from position: the first host returned gets 1, the
                        // second 2, and so on.
                        mxRecord.preference = alMXRecords.Count + 1;
                        alMXRecords.Add(mxRecord);
                    }
                    return (MXRecord[])alMXRecords.ToArray(typeof(MXRecord));
                }
                catch
                {
                    continue;
                }
            }
            return null;
        }

        public static void ClearCache()
        {
            lock (htCache.SyncRoot)
            {
                htCache.Clear();
            }
        }
        
        /// <summary>
        /// The lookup runs outside the lock so slow DNS does not stall other callers; two threads
        /// missing the same domain may both resolve it, and the later store wins.
        /// </summary>
        public static MXRecord[] GetMXRecordsWithCache(string domainName)
        {
            MXCacheItem ci = null;
            object o = null;
            lock (htCache.SyncRoot)
            {
                o = htCache[domainName];
            }

            if (o != null)
            {
                ci = (MXCacheItem)o;
                // Hits is bumped with Interlocked because other threads may hold the same item
                // outside the lock.
                if (ci.Expires < DateTime.Now)
                    o = null;
                else
                    Interlocked.Increment(ref ci.Hits);
            }
            if (o == null)
            {
                ci = new MXCacheItem();
                ci.Hits = 1;
                ci.HostName = domainName;
                ci.Expires = DateTime.Now.AddMinutes(EXPIRE_MINUTES);
                ci.Records = ResolveInternalMXRecords(domainName);

                // A null from ResolveInternalMXRecords becomes an empty array, so this method
                // never returns null.
                if (ci.Records == null || ci.Records.Length == 0)
                {
                    ci.Records = new MXRecord[0];
                    ci.Expires = DateTime.Now.AddMinutes(EXPIRE_MINUTES_DNS_ERROR);
                }
                
                lock (htCache.SyncRoot)	// Maintain the cache if it gets too big to save memory on long running servers
                {
                    if (htCache.Count > MAX_CACHE_ELEMENTS)
                    {
                        DateTime currentTime = DateTime.Now;

                        // Values are copied first because removing from the table while
                        // enumerating it would throw.
                        ArrayList arrCacheItems = new ArrayList(htCache.Values);
                        foreach (MXCacheItem cacheItem in arrCacheItems)
                        {
                            if (cacheItem.Expires <= currentTime)
                                htCache.Remove(cacheItem.HostName);// Delete expired cache items
                        }
                        arrCacheItems.Clear();
                        
                        if (htCache.Count > MAX_CACHE_ELEMENTS_REDUCE_TO)// If still too big get rid of the items with the fewest hits
                        {
                            arrCacheItems = new ArrayList(htCache.Values);
                            // Order comes from MXCacheItem's own comparison; the items at the
                            // front are the ones removed.
                            arrCacheItems.Sort();
                            int total = htCache.Count;
                            for (int i = 0; i < total - MAX_CACHE_ELEMENTS_REDUCE_TO; i++)
                            {
                                MXCacheItem cacheItem = (MXCacheItem)arrCacheItems[i];
                                htCache.Remove(cacheItem.HostName);
                            }
                            arrCacheItems.Clear();
                        }
                    }

                    htCache[domainName] = ci;
                }
            }
            return ci.Records;            
        }

        #endregion Methods
    }
}
