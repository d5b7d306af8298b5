using System.Net.NetworkInformation;

namespace EvbeDex.DNS
{
    /// <summary>
    /// Facts about this machine that the mail server names itself by.
    /// </summary>
    public static class LocalEnvironment
    {
        /// <summary>
        /// This machine's DNS name: its host name, with its domain appended when it has one.
        /// </summary>
        public static string DnsName
        {
            get
            {
                IPGlobalProperties properties = IPGlobalProperties.GetIPGlobalProperties();
                if (string.IsNullOrEmpty(properties.DomainName))
                    return properties.HostName;
                return properties.HostName + "." + properties.DomainName;
            }
        }
    }
}
