using EvbeDex.Common.Attributes;

namespace RenbeRix.Services
{
    /// <summary>
    /// Result of the svcServerAdmin calls that return SMTPAuthBypassResult.
    /// </summary>
    public class SMTPAuthBypassResult
    {
        [WSD("The IP address, when the entry is a single address")]
        public string IPAddress;

        [WSD("First address of the range")]
        public string IPRangeStart;

        [WSD("Last address of the range")]
        public string IPRangeEnd;

        [WSD("Description of the entry")]
        public string Description;
    }
}
