/*
 * Asks WMI on the local machine for the DNS server search order of each IP-enabled network
 * adapter. The addresses are merged into one list without duplicates, in the order first seen. Any
 * WMI failure is swallowed, returning whatever was gathered so far, possibly nothing.
 */
using System;
using System.Collections.Generic;
using System.Management;

namespace EvbeDex.ZallaLio.MailStore
{
    public class WMI
    {
        /// <summary>
        /// Returns dns servers for all enabled IP addresses (as defined by the OS) on the local machine. 
        /// </summary>
        public static List<string> GetDns()
        {
            var dnsList = new List<string>();

            try
            {
                var oq = new ObjectQuery("select dnsserversearchorder from win32_networkadapterconfiguration where ipenabled = 'true'");
                // The escapes build the path \\MACHINE\root\cimv2 for the current machine name.
                var scope = new ManagementScope("\\\\" + Environment.MachineName + "\\root\\cimv2");
                var query = new ManagementObjectSearcher(scope, oq);

                foreach (ManagementObject queryObj in query.Get())
                {
                    var element = queryObj["dnsserversearchorder"];
                    // Adapters with no DNS servers configured give null here and are skipped.
                    if (element != null)
                    {
                        var dnsServers = (string[])element;
                        foreach (var dns in dnsServers)
                        {
                            // Checking before adding keeps a server shared by several adapters
                            // listed once.
                            if (!dnsList.Contains(dns))
                                dnsList.Add(dns);
                        }
                    }
                }
            }
            catch
            {
                //Do nothing
            }

            return dnsList;
        }
    }
}
