/*
 * Decides whether a sending server skips greylisting by matching its IP address, a configured IP
 * range, or its country code against a bypass config. SetBypassConfig runs from both the
 * constructor and the property setter. It turns the config's lists into an exact-match dictionary
 * and an IPRange array, then swaps them in under one lock along with the filter option.
 * CheckIfBypass uses the filter option to decide what a match means. CheckIfMatch tries the exact
 * IP first, then the ranges, then a country code from CountryCodeLookup. FromXml loads a saved
 * config, or builds a default list of addresses and ranges when the file does not exist.
 */
namespace EvbeDex.ZallaLio.MailStore
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Net;

    using global::ZallaLio.Config;

    using EvbeDex.ZallaLio.MailStore.GeoIP;

    /// <summary>
    /// Grey list bypass manager obtains a config based on an xml path.</summary>
    public class GreyListBypassManager
    {
        /// <summary>
        /// Guards the config, lookup dictionary and range array, which SetBypassConfig replaces as
        /// one unit while CheckIfMatch and SaveToXml read them.
        /// </summary>
        private readonly object bypassCheckLockObj = new object();

        private GreylistBypassConfig bypassConfig;

        /// <summary>
        /// EveryoneNotSpecified is the state only until the constructor applies the config's own option.
        /// </summary>
        private GreyListFilterOption filterOption = GreyListFilterOption.EveryoneNotSpecified;

        /// <summary>
        /// Holds exact IP strings and lowercased country codes in one table. Only the keys are
        /// used; every value is 0.
        /// </summary>
        private Dictionary<string, int> ipAndCountryLookupDict = new Dictionary<string, int>();

        /// <summary>
        /// Starts empty, so a check made before any config is applied matches no range.
        /// </summary>
        private IPRange[] ipRanges = new IPRange[0];

        /// <summary>Initializes an instance of the <see cref="GreyListBypassManager" /> class.</summary>
        /// <param name="bypassConfig">The bypass config.</param>
        public GreyListBypassManager(GreylistBypassConfig bypassConfig)
        {
            // The constructor builds all lookup state right away, so the instance is ready for
            // CheckIfBypass as soon as it is created.
            this.SetBypassConfig(bypassConfig);
        }

        /// <summary>Gets or sets the bypass config.</summary>
        /// <example>The following example shows you how to use the GreylistBypassConfig property.
        /// <code>
        /// GreylistBypassConfig bypassConfig = greyListBypassManagerInstance.GreylistBypassConfig;
        /// bypassConfig.filterOption = GreyListFilterOption.SpecifiedOnly;
        /// greyListBypassManagerInstance.GreylistBypassConfig = bypassConfig;
        /// </code></example>
        public GreylistBypassConfig GreylistBypassConfig
        {
            get
            {
                return this.bypassConfig;
            }

            // Assigning a config rebuilds the lookups. Changing the lists inside the returned
            // config object has no effect until it is assigned back.
            set
            {
                this.SetBypassConfig(value);
            }
        }

        /// <summary>Saves to xml.</summary>
        /// <param name="filePath">File path to save config xml.</param>
        public void SaveToXml(string filePath)
        {
            // Runs the save under the same lock that SetBypassConfig uses for its swap and
            // CheckIfMatch uses for its reads.
            lock (this.bypassCheckLockObj)
            {
                this.bypassConfig.SaveToXml(filePath);
            }
        }

        /// <summary>Sets the bypassConfig.</summary>
        /// <param name="bypassConfig">Bypass config.</param>
        /// <example>The following example shows how to use the SetBypassConfig method
        /// <code>
        /// GreylistBypassConfig btcInstance = new GreylistBypassConfig();        
        /// greyListBypassManagerInstance.SetBypassConfig(btcInstance);
        /// </code></example>
        public void SetBypassConfig(GreylistBypassConfig bypassConfig)
        {
            // All new lookup state is built in locals first. The fields are only swapped at the
            // end, so concurrent checks never see a half-built table.
            Dictionary<string, int> ipAndCountryLookupDict = new Dictionary<string, int>();
            IPAddress ipAddress;
            foreach (IpConfig ipConfig in bypassConfig.ipList)
            {
                // Entries that do not parse as IP addresses are skipped. The rest are stored in
                // IPAddress.ToString form, and CheckIfMatch looks up the caller's string exactly,
                // so a match needs the caller to pass that same form.
                if (IPAddress.TryParse(ipConfig.ipStr, out ipAddress))
                {
                    ipAndCountryLookupDict[ipAddress.ToString()] = 0;
                }
            }

            foreach (CountryCodeConfig countryCodeConfig in bypassConfig.countryCodeList)
            {
                // Country codes are trimmed and lowercased here, which is why CheckIfMatch
                // lowercases the looked-up code before searching. Duplicate codes just overwrite
                // one key.
                ipAndCountryLookupDict[countryCodeConfig.countryCode.Trim().ToLowerInvariant()] = 0;
            }

            {// scoping
                List<IPRange> ipRangeList = new List<IPRange>();
                foreach (IpRangeConfig ipRangeConfig in bypassConfig.ipRangeList)
                {
                    IPRange ipRange;
                    try
                    {
                        // A range whose start or end makes the IPRange constructor throw is
                        // dropped, and the remaining ranges still load.
                        ipRange = new IPRange(ipRangeConfig.startIp, ipRangeConfig.endIp);
                    }
                    catch
                    {
                        continue;
                    }

                    ipRangeList.Add(ipRange);
                }

                // All four fields change inside one lock, so a reader sees either the old config
                // or the new one, never a mix.
                lock (this.bypassCheckLockObj)
                {
                    this.bypassConfig = bypassConfig;
                    this.ipAndCountryLookupDict = ipAndCountryLookupDict;
                    this.ipRanges = ipRangeList.ToArray();
                    // The filter option is copied out of the config, so later changes to the
                    // config object's filterOption do nothing until SetBypassConfig runs again.
                    this.filterOption = bypassConfig.filterOption;
                }
            }
        }

        /// <summary>Check if an IP/Hostname match any of the bypass list items.</summary>
        /// <param name="ipAddressStr">Ip Address string.</param>
        /// <param name="ehloHostName">Ehlo host name string.</param>
        /// <returns>True if greylisting is bypassed, else false.</returns>
        /// <example>The following example shows how to use the CheckIfBypass() method
        /// <code>
        /// bool bypassGreylisting = greyListBypassManagerInstance.CheckIfBypass("192.168.0.1", "localhost");
        /// </code></example>
        public bool CheckIfBypass(string ipAddressStr, string ehloHostName)
        {
            // This starts true, so a filter value that matches no case falls through and the
            // method returns false.
            bool matchFound = true;

            // The filter option is read outside the lock. It may come from a different config than
            // the one CheckIfMatch then searches.
            switch (this.filterOption)
            {
                case GreyListFilterOption.Everyone:
                    matchFound = true;
                    break;
                case GreyListFilterOption.EveryoneNotSpecified:
                    // With EveryoneNotSpecified, a listed sender sets matchFound false, which the
                    // final inversion turns into a bypass.
                    matchFound = !this.CheckIfMatch(ipAddressStr, ehloHostName);
                    break;
                case GreyListFilterOption.SpecifiedOnly:
                    matchFound = this.CheckIfMatch(ipAddressStr, ehloHostName);
                    break;
            }

            // The result is inverted: with Everyone this always returns false; with
            // EveryoneNotSpecified it is true only on a match; with SpecifiedOnly only when nothing
            // matches.
            return !matchFound;
        }

        /// <summary>Check if IP matches any of the bypass list items.</summary>
        /// <param name="ipAddressStr">
        /// Ip address string.
        /// </param>
        /// <param name="ehloHostName">
        /// The ehlo host name.
        /// </param>
        /// <returns>True if match, else false.</returns>
        private bool CheckIfMatch(string ipAddressStr, string ehloHostName)
        {
            // The country code starts empty and is only filled if neither the exact-IP check nor
            // the range check matches.
            string countryCode = string.Empty;

            lock (this.bypassCheckLockObj)
            {
                // The exact dictionary lookup comes before the range scan, so a listed address
                // returns without walking the ranges.
                if (this.ipAndCountryLookupDict.ContainsKey(ipAddressStr))
                {
                    return true;
                }

                // Ranges are checked in config order, and the first range that contains the
                // address ends the search.
                foreach (IPRange ipRange in this.ipRanges)
                {
                    if (ipRange.CheckIP(ipAddressStr))
                    {
                        return true;
                    }
                }
            }

            // no match found with ip, so now check country code
            countryCode = CountryCodeLookup.Lookup(ipAddressStr, ehloHostName);
            // CountryCodeLookup runs between the two locked sections. If a config swap happens in
            // between, the IP checks and the country check can see different configs.
            lock (this.bypassCheckLockObj)
            {
                // An empty or missing country code never matches. Otherwise it is lowercased to
                // fit the keys built in SetBypassConfig.
                if (!countryCode.IsNullOrEmpty() && this.ipAndCountryLookupDict.ContainsKey(countryCode.ToLowerInvariant()))
                {
                    return true;
                }
            }

            // Returns false only when the IP, every range and the country code have all failed to
            // match.
            return false;
        }

        /// <summary>The load from xml.</summary>
        /// <param name="filePath">The file path.</param>
        /// <returns>The <see cref="GreyListBypassManager"/>.</returns>
        public static GreyListBypassManager FromXml(string filePath)
        {
            GreylistBypassConfig greylistBypassConfig = new GreylistBypassConfig();
            // When the file does not exist, the built-in defaults are used in memory. Nothing is
            // written back to the path here.
            if (File.Exists(filePath))
            {
                greylistBypassConfig = GreylistBypassConfig.LoadFromXml(filePath);
            }
            else
            {
                greylistBypassConfig = GetDefaultGreylistBypassConfig();
            }

            // Both paths go through the constructor, so bad addresses or ranges in either source
            // are filtered by SetBypassConfig in the same way.
            return new GreyListBypassManager(greylistBypassConfig);
        }

        /// <summary>Gets the default greylist bypass config.</summary>
        /// <returns> The default bypass config.</returns>
        private static GreylistBypassConfig GetDefaultGreylistBypassConfig()
        {
            // The default config has exact addresses and dash-separated ranges, but no country
            // codes.
            GreylistBypassConfig bypassConfig = new GreylistBypassConfig();

            // default IP addresses
            bypassConfig.ipList.Add(new IpConfig { ipStr = "127.0.0.1", description = "Local address" });
            bypassConfig.ipList.Add(new IpConfig { ipStr = "205.188.139.136", description = "AOL" });
            bypassConfig.ipList.Add(new IpConfig { ipStr = "205.188.139.137", description = "AOL" });
            bypassConfig.ipList.Add(new IpConfig { ipStr = "205.188.144.207", description = "AOL" });
            bypassConfig.ipList.Add(new IpConfig { ipStr = "205.188.144.208", description = "AOL" });
            bypassConfig.ipList.Add(new IpConfig { ipStr = "205.188.156.66", description = "AOL" });
            bypassConfig.ipList.Add(new IpConfig { ipStr = "205.188.159.7", description = "AOL" });
            bypassConfig.ipList.Add(new IpConfig { ipStr = "63.169.44.143", description = "Southwest Airlines" });
            bypassConfig.ipList.Add(new IpConfig { ipStr = "63.169.44.144", description = "Southwest Airlines" });
            bypassConfig.ipList.Add(new IpConfig { ipStr = "12.107.209.244", description = "Kernel.org mailing lists" });
            bypassConfig.ipList.Add(new IpConfig { ipStr = "63.82.37.110", description = "SLmail" });
            bypassConfig.ipList.Add(new IpConfig { ipStr = "64.7.153.18", description = "sentex.ca" });
            bypassConfig.ipList.Add(new IpConfig { ipStr = "205.211.164.50", description = "sentex.ca" });
            bypassConfig.ipList.Add(new IpConfig { ipStr = "64.125.132.254", description = "collab.net" });
            bypassConfig.ipList.Add(new IpConfig { ipStr = "66.100.210.82", description = "Groupwise" });
            bypassConfig.ipList.Add(new IpConfig { ipStr = "66.162.216.166", description = "Groupwise" });
            bypassConfig.ipList.Add(new IpConfig { ipStr = "66.27.51.218", description = "ljbtc.com" });
            bypassConfig.ipList.Add(new IpConfig { ipStr = "194.245.101.88", description = "Joker.com" });
            bypassConfig.ipList.Add(new IpConfig { ipStr = "195.235.39.19", description = "Tid Infomail Exchanger" });
            bypassConfig.ipList.Add(new IpConfig { ipStr = "204.107.120.10", description = "Ameritrade" });
            bypassConfig.ipList.Add(
                new IpConfig { ipStr = "209.132.176.174", description = "Sourceware.org" });
            bypassConfig.ipList.Add(new IpConfig { ipStr = "213.136.52.31", description = "MySql.com" });
            bypassConfig.ipList.Add(new IpConfig { ipStr = "217.158.50.178", description = "AXKit mailing list" });

            // default ip ranges
            var ipRanges =
                new[]
                    {
                        new KeyValuePair<string, string>("192.168.0.0-192.168.255.255", "Private Addresses"),
                        new KeyValuePair<string, string>("10.0.0.0-10.255.255.255", "Private Addresses"),
                        new KeyValuePair<string, string>("172.16.0.0-172.31.255.255", "Private Addresses"),
                        new KeyValuePair<string, string>("64.233.160.1-64.233.191.254", "GMail"),
                        new KeyValuePair<string, string>("66.249.64.1-66.249.95.254", "GMail"),
                        new KeyValuePair<string, string>("209.85.128.1-209.85.255.254", "GMail"), new KeyValuePair<string, string>("216.39.48.1-216.39.63.254", "Yahoo"), 
                        new KeyValuePair<string, string>("68.142.192.1-68.142.255.254", "Yahoo"), new KeyValuePair<string, string>("206.190.32.1-206.190.63.254", "Yahoo"), 
                        new KeyValuePair<string, string>("209.191.64.1-209.191.127.254", "Yahoo"), new KeyValuePair<string, string>("209.191.64.1-209.191.127.254", "Yahoo"), 
                        new KeyValuePair<string, string>("66.196.64.1-66.196.127.254", "Yahoo"), 
                        new KeyValuePair<string, string>("65.52.0.1-65.55.255.254", "Hotmail"), 
                        new KeyValuePair<string, string>("64.12.137.0-64.12.138.255", "AOL"), 
                        new KeyValuePair<string, string>("152.163.255.0-152.163.255.255", "AOL"), 
                        new KeyValuePair<string, string>("205.188.157.0-205.188.157.255", "AOL"), 
                        new KeyValuePair<string, string>("12.5.136.141-12.5.136.144", "Southwest Airlines"), 
                        new KeyValuePair<string, string>("66.94.237.0-66.94.237.255", "Yahoo Groups"), 
                        new KeyValuePair<string, string>("66.218.66.0-66.218.67.255", "Yahoo Groups"), 
                        new KeyValuePair<string, string>("66.218.69.0-66.218.69.255", "Yahoo Groups"), 
                        new KeyValuePair<string, string>("66.135.209.0-66.135.209.255", "Ebay"), 
                        new KeyValuePair<string, string>("66.135.197.0-66.135.197.255", "Ebay"), 
                        new KeyValuePair<string, string>("66.206.22.82-66.206.22.85", "Plexor"), 
                        new KeyValuePair<string, string>("195.238.2.0-195.238.3.255", "Skynet.be"), 
                        new KeyValuePair<string, string>("205.206.231.0-205.206.231.255", "SecurityFocus.com"), 
                        new KeyValuePair<string, string>("207.115.63.0-207.115.63.255", "Prodigy"), 
                        new KeyValuePair<string, string>("207.171.168.0-207.171.168.255", "Amazon.com"), 
                        new KeyValuePair<string, string>("207.171.180.0-207.171.180.255", "Amazon.com"), 
                        new KeyValuePair<string, string>("207.171.187.0-207.171.188.255", "Amazon.com"), 
                        new KeyValuePair<string, string>("207.171.190.0-207.171.190.255", "Amazon.com"), 
                        new KeyValuePair<string, string>("211.29.132.0-211.29.132.255", "optusnet.com.au")
                    };

            foreach (KeyValuePair<string, string> ipRangeKvp in ipRanges)
            {
                IpRangeConfig ipRangeConfig = IpRangeConfig.FromString(ipRangeKvp.Key);
                ipRangeConfig.description = ipRangeKvp.Value;
                bypassConfig.ipRangeList.Add(ipRangeConfig);
            }

            // This config goes on to the constructor, where any range IPRange rejects is dropped,
            // as it would be for a loaded file.
            return bypassConfig;
        }
    }
}
