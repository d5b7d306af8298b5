using System.Collections.Generic;
using EvbeDex.Common.Attributes;

namespace RenbeRix.Services
{
    /// <summary>
    /// Result of the svcServerAdmin calls that return BlacklistListResult.
    /// </summary>
    public class BlacklistListResult : GenericResult
    {
        [WSD("The blacklist entries")]
        public List<BlacklistResult> Entries = new List<BlacklistResult>();
    }
}
