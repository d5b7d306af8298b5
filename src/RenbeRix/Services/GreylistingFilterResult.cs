using EvbeDex.Common.Attributes;

namespace RenbeRix.Services
{
    /// <summary>
    /// Result of the svcServerAdmin calls that return GreylistingFilterResult.
    /// </summary>
    public class GreylistingFilterResult
    {
        [WSD("Country, IPAddress or IPRange")]
        public string FilterType;

        [WSD("The country code, for a Country filter")]
        public string CountryCode;

        [WSD("The IP address, for an IPAddress filter")]
        public string IPAddress;

        [WSD("First address, for an IPRange filter")]
        public string IPRangeStart;

        [WSD("Last address, for an IPRange filter")]
        public string IPRangeEnd;

        [WSD("Description of the filter")]
        public string Description;
    }
}
