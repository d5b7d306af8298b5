using System;
using System.Collections;
using System.Net;
using System.Xml.Serialization;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// Smarthost data class.
	/// </summary>
    public class Smarthost
    {
        /// <summary>
        /// Holds single addresses as keys; the values are unused placeholders.
        /// </summary>
        private Hashtable ipHT = new Hashtable();
        /// <summary>
        /// Replaced as a whole array on each add rather than grown in place.
        /// </summary>
        private IPRange[] ipRanges = new IPRange[0];

        /// <summary>
        /// Indicates whether the Smarthost is activated
        /// </summary>
        public bool Enabled
        {
            get
            {
                // The smarthost counts as active as soon as any address or range has been added.
                if(ipRanges.Length > 0 || ipHT.Count > 0)
                    return true;

                return false;
            }
        }

        /// <summary>
        /// Adds an address or range to the smarthost.
        /// </summary>
        /// <param name="address">Address, range or domain name to add.</param>
        public void AddAddress(string address)
        {
            address = address.Trim().ToLower();

            // Any dash is treated as a range, "first-last". If both ends are not valid IPs, the
            // text still falls through to the DNS lookup below.
            if(address.IndexOf("-") != -1)
            {
                string[] range = address.Split('-');

                if(range.Length == 2 && EvbeDex.Common.Parser.VerifyIP(range[0]) && EvbeDex.Common.Parser.VerifyIP(range[1]))
                {
                    try
                    {
                        // The lock is taken on the old array, but the field is then pointed at a
                        // new one, so later callers may lock a different object.
                        lock(ipRanges)
                        {
                          ArrayList newArr = new ArrayList(this.ipRanges);
                          newArr.Add(new IPRange(range[0], range[1]  ));
                          ipRanges = (IPRange[])newArr.ToArray(typeof(IPRange));
                        }
                    }
                    catch
                    {
                    }
                }
            }

            // This runs for ranges too, so a valid range string is also looked up as a host name.
            // Resolve failures are swallowed.
            try
            {
                string[] ip = ResolveAddressToIP(address);

                lock(ipHT.SyncRoot)
                {
                    foreach(string cip in ip)
                    {
                        // Skips duplicates, so adding the same host twice does not throw.
                        if(!ipHT.Contains(cip))
                            ipHT.Add(cip, 0);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Indicates whether the ip activates the smarthost
        /// </summary>
        /// <param name="ip">IP to check against the smarthost</param>
        /// <returns>True if the ip or remote host activates the smarthost</returns>
        public bool Accept(string ip)
        {
            // Only exact matches are found here; the ip is trimmed but not lowercased.
            ip = ip.Trim();

            lock(ipHT.SyncRoot)
            {
                if(ipHT.Contains(ip))
                    return true;
            }

            lock(ipRanges)
            {
                for(int i = 0; i < ipRanges.Length; i++)
                {
                    if(ipRanges[i].CheckIP(ip))
						return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Removes all ip's and ranges from the smarthost
        /// </summary>
        public void Clear()
        {
            lock(ipHT.SyncRoot)
                ipHT.Clear();
            lock(ipRanges)
                ipRanges = new IPRange[0];
        }

        /// <summary>
        /// Converts a dns name or ip address to an ip address or addressses
        /// </summary>
        /// <param name="address">Ip address or Dns name</param>
        /// <returns>Ip address(es)</returns>
        private string[] ResolveAddressToIP(string address)
        {
            if(EvbeDex.Common.Parser.VerifyIP(address))
                return new string[]{address};

            // An empty result is returned when DNS resolution fails, so the address adds nothing.
            string[] retVal = new string[]{};

            try
            {
                // A name may resolve to several addresses, and every one of them is added.
                System.Net.IPHostEntry resolvedAddress = Dns.Resolve(address);
                retVal = new string[resolvedAddress.AddressList.Length];

                for(int i = 0; i < resolvedAddress.AddressList.Length; i++)
					retVal[i] = resolvedAddress.AddressList[i].ToString();
            }
            catch
            {
            }

            return retVal;
        }
    }

}
