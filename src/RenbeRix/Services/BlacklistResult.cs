using EvbeDex.Common.Attributes;

namespace RenbeRix.Services
{
    /// <summary>
    /// Result of the svcServerAdmin calls that return BlacklistResult.
    /// </summary>
    public class BlacklistResult
    {
        [WSD("The IP address, when the entry is a single address")]
        public string IPAddress;

        [WSD("First address of the range")]
        public string IPRangeStart;

        [WSD("Last address of the range")]
        public string IPRangeEnd;

        [WSD("Description of the entry")]
        public string Description;

        [WSD("True if blacklisted for SMTP")]
        public bool SMTPBlacklisted;

        [WSD("True if blacklisted for POP")]
        public bool POPBlacklisted;

        [WSD("True if blacklisted for IMAP")]
        public bool IMAPBlacklisted;

        [WSD("True if blacklisted for XMPP")]
        public bool XMPPBlacklisted;
    }
}
