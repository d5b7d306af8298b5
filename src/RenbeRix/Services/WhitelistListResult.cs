using System.Collections.Generic;
using EvbeDex.Common.Attributes;

namespace RenbeRix.Services
{
    /// <summary>
    /// Result of the svcServerAdmin calls that return WhitelistListResult.
    /// </summary>
    public class WhitelistListResult : GenericResult
    {
        [WSD("The whitelist entries")]
        public List<WhitelistResult> Entries = new List<WhitelistResult>();
    }
}
