using System.Collections.Generic;
using EvbeDex.Common.Attributes;

namespace RenbeRix.Services
{
    /// <summary>
    /// Result of the svcServerAdmin calls that return WhitelistListResult2.
    /// </summary>
    public class WhitelistListResult2 : GenericResult
    {
        [WSD("The whitelist entries")]
        public List<WhitelistResult2> Entries = new List<WhitelistResult2>();
    }
}
