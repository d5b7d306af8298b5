using System;
using System.Collections.Generic;
using EvbeDex.ZallaLio.DnsLookupLib;

namespace EvbeDex.DNS
{
    /// <summary>
    /// Finds a domain's mail exchangers, sorted by preference.
    /// </summary>
    public static class MXLookup
    {
        public static DnsLookupOption dnsLookupType = DnsLookupOption.UsePrimaryTryOthers;

        public static event DnsLogDelegate logEvent;

        /// <summary>
        /// The domain's MX records, lowest preference first; none when the domain has none or no
        /// server answered.
        /// </summary>
        public static MXRecord[] Lookup(string domain)
        {
            List<MXRecord> records = new List<MXRecord>();
            try
            {
                DnsAnswer answer = DnsResolver.Query(domain, QueryType.MX, dnsLookupType);
                if (answer == null)
                {
                    Log("MX lookup for " + domain + ": no DNS server answered");
                    return records.ToArray();
                }
                foreach (MxRecord mx in answer.GetMxRecords())
                    records.Add(new MXRecord(mx.exchange, mx.preference));
            }
            catch (Exception ex)
            {
                Log("MX lookup for " + domain + " failed: " + ex.Message);
            }
            records.Sort();
            Log("MX lookup for " + domain + ": " + records.Count + " record(s)");
            return records.ToArray();
        }

        /// <summary>
        /// The domain's own A records as exchangers (preference 0, IP set), for domains without
        /// MX records.
        /// </summary>
        public static MXRecord[] LookupFromARecord(string domain)
        {
            List<MXRecord> records = new List<MXRecord>();
            foreach (string ip in ALookup.Lookup(domain))
            {
                MXRecord record = new MXRecord(domain, 0);
                record.IP = ip;
                records.Add(record);
            }
            return records.ToArray();
        }

        private static void Log(string text)
        {
            DnsLogDelegate handler = logEvent;
            if (handler != null)
                handler(text);
        }
    }
}
