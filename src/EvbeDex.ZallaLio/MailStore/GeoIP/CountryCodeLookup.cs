/*
 * Resolves an IP address to a country code from up to three sources, in order. The first is a
 * region database file, loaded once from the executing assembly's folder. The second is the last
 * label of the reverse-DNS host name, and the third is the last label of the host name the client
 * gave in EHLO. The lookup service is a lazily created static shared by all callers. In both
 * host-name fallbacks, only a two-letter final label is taken as the code.
 */
using System;
using System.Linq;
using System.Net;
using System.Reflection;
using System.IO;
using EvbeDex.ZallaLio.MailStore.GeoIP;

namespace EvbeDex.ZallaLio.MailStore.GeoIP
{
    public class CountryCodeLookup
    {
        private static LookupService lookupService = null;
        private static object lookupServiceLoadLockObj = new object();

        private static void LoadLookupService()
        {
            // The null test is repeated inside the lock so that concurrent first callers create
            // only one LookupService.
            lock (lookupServiceLoadLockObj)
            {
                if (lookupService != null)
                    return;

                string geoIPDatPath = Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), "GeoIPRegion.dat");

                lookupService = new LookupService(geoIPDatPath);
            }
        }

        public static string Lookup(string ipAddressStr, string ehloHostName)
        {
            if (lookupService == null)
                LoadLookupService();

            if (lookupService == null)
                return "";

            string country = "";

            Region region = lookupService.getRegion(ipAddressStr);
            if (region != null && region.countryCode.HasValue())
            {
                country = region.countryCode;
            }
            else
            {
                string hostName = GetHostName(ipAddressStr);
                if (hostName.HasValue())
                {
                    string[] parts = hostName.Split(new char[] { '.' });
                    // Only a two-letter last label counts, so "mx.host.fr" gives "fr" while
                    // "mx.host.com" gives nothing.
                    if (parts.Length > 0 && parts[parts.Length - 1].Length == 2)
                        country = parts[parts.Length - 1];
                }
            }

            if (!country.HasValue())
            {
                string[] parts = ehloHostName.Split(new char[] { '.' });
                if (parts.Length > 0 && parts[parts.Length - 1].Length == 2)
                    country = parts[parts.Length - 1];
            }

            return country;
        }

        private static string GetHostName(string ipStr)
        {
            try
            {
                // Any failure of the reverse lookup yields an empty string instead of an
                // exception.
                return Dns.GetHostByAddress(ipStr).HostName;
            }
            catch (Exception)
            {
                return "";
            }
        }
    }
}
