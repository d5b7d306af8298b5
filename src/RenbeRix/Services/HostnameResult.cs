using EvbeDex.Common.Attributes;

namespace RenbeRix.Services
{
    /// <summary>
    /// Result of the svcServerAdmin calls that return HostnameResult.
    /// </summary>
    public class HostnameResult
    {
        [WSD("The IP address")]
        public string IPAddress;

        [WSD("The hostname used for that address")]
        public string Hostname;
    }
}
