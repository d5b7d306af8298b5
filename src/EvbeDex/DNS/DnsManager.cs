using System;
using System.Collections.Generic;
using EvbeDex.ZallaLio.DnsLookupLib;

namespace EvbeDex.DNS
{
    /// <summary>
    /// The DNS servers the lookups ask and the answer cache they share. With cacheDns on, an
    /// answer with records is kept until the smallest TTL among its records runs out.
    /// </summary>
    public static class DnsManager
    {
        public static bool cacheDns = false;

        public static long totalCacheHits = 0;
        public static long totalCacheMisses = 0;

        private static readonly object syncRoot = new object();
        private static readonly Dictionary<string, KeyValuePair<DateTime, DnsAnswer>> cache = new Dictionary<string, KeyValuePair<DateTime, DnsAnswer>>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// The configured servers, the first being the primary (DnsLookupLib.DnsLookup.dnsServers).
        /// </summary>
        public static string[] DnsServers
        {
            get { return DnsLookup.dnsServers; }
            set { DnsLookup.dnsServers = value ?? new string[0]; }
        }

        public static long totalItemsInCache
        {
            get
            {
                lock (syncRoot)
                    return cache.Count;
            }
        }

        public static void ClearCache()
        {
            lock (syncRoot)
                cache.Clear();
        }

        /// <summary>
        /// The cached answer to the query, or null (counted as a miss) when caching is off or
        /// the answer is absent or expired.
        /// </summary>
        internal static DnsAnswer GetCached(string name, QueryType type)
        {
            if (!cacheDns)
                return null;
            string key = type + ":" + name.TrimEnd('.');
            lock (syncRoot)
            {
                KeyValuePair<DateTime, DnsAnswer> entry;
                if (cache.TryGetValue(key, out entry))
                {
                    if (entry.Key > DateTime.UtcNow)
                    {
                        totalCacheHits++;
                        return entry.Value;
                    }
                    cache.Remove(key);
                }
                totalCacheMisses++;
                return null;
            }
        }

        internal static void AddToCache(string name, QueryType type, DnsAnswer answer)
        {
            if (!cacheDns || answer == null || answer.Answers.Length == 0)
                return;
            int ttl = int.MaxValue;
            foreach (ResourceRecord record in answer.Answers)
                ttl = Math.Min(ttl, record.ttl);
            if (ttl <= 0)
                return;
            lock (syncRoot)
                cache[type + ":" + name.TrimEnd('.')] = new KeyValuePair<DateTime, DnsAnswer>(DateTime.UtcNow.AddSeconds(ttl), answer);
        }
    }
}
