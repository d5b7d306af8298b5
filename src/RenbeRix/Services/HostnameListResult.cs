using System.Collections.Generic;
using EvbeDex.Common.Attributes;

namespace RenbeRix.Services
{
    /// <summary>
    /// Result of the svcServerAdmin calls that return HostnameListResult.
    /// </summary>
    public class HostnameListResult : GenericResult
    {
        [WSD("The hostnames by IP address")]
        public List<HostnameResult> Hostnames = new List<HostnameResult>();
    }
}
