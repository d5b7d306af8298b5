using System.Collections.Generic;
using EvbeDex.Common.Attributes;

namespace RenbeRix.Services
{
    /// <summary>
    /// Result of the svcServerAdmin calls that return ForwardingBlacklistRuleResult.
    /// </summary>
    public class ForwardingBlacklistRuleResult : GenericResult
    {
        [WSD("Domains that may not be forwarded to")]
        public List<string> BlacklistedDomains = new List<string>();
    }
}
