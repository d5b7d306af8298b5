using System;
using System.Collections.Generic;
using EvbeDex.ZallaLio.DnsLookupLib;

namespace EvbeDex.DNS
{
    /// <summary>
    /// Finds the TXT records of a name; each record's strings are joined into one.
    /// </summary>
    public static class TXTLookup
    {
        public static string[] Lookup(string name)
        {
            List<string> texts = new List<string>();
            try
            {
                DnsAnswer answer = DnsResolver.Query(name, QueryType.TXT, MXLookup.dnsLookupType);
                if (answer != null)
                {
                    foreach (TxtRecord record in answer.GetTxtRecords())
                        texts.Add(string.Concat(record.textArr));
                }
            }
            catch (Exception) { }
            return texts.ToArray();
        }
    }
}
