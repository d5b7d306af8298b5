using EvbeDex.Common.Attributes;

namespace RenbeRix.Services
{
    /// <summary>
    /// Result of the svcServerAdmin calls that return WhitelistResult2.
    /// </summary>
    public class WhitelistResult2
    {
        [WSD("The IP address, when the entry is a single address")]
        public string IPAddress;

        [WSD("First address of the range")]
        public string IPRangeStart;

        [WSD("Last address of the range")]
        public string IPRangeEnd;

        [WSD("Description of the entry")]
        public string Description;

        [WSD("True if whitelisted for SMTP")]
        public bool SMTPWhitelisted;

        [WSD("True if whitelisted for POP")]
        public bool POPWhitelisted;

        [WSD("True if whitelisted for IMAP")]
        public bool IMAPWhitelisted;

        [WSD("True if whitelisted for XMPP")]
        public bool XMPPWhitelisted;

        [WSD("True if greylisting is disabled for the entry")]
        public bool GreylistingDisabled;
    }
}
