using System.Collections.Generic;
using EvbeDex.Common.Attributes;

namespace RenbeRix.Services
{
    /// <summary>
    /// Result of the svcServerAdmin calls that return GreylistingFilterListResult.
    /// </summary>
    public class GreylistingFilterListResult : GenericResult
    {
        [WSD("The greylisting bypass filters")]
        public List<GreylistingFilterResult> Filters = new List<GreylistingFilterResult>();
    }
}
