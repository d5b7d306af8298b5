using EvbeDex.Common.Attributes;

namespace RenbeRix.Services
{
    /// <summary>
    /// Result of the svcServerAdmin calls that return SMTPBlockedSenderResult.
    /// </summary>
    public class SMTPBlockedSenderResult
    {
        [WSD("The blocked address")]
        public string BlockedSender;

        [WSD("Description of the entry")]
        public string Description;
    }
}
