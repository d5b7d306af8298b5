using System.Collections.Generic;
using EvbeDex.Common.Attributes;

namespace RenbeRix.Services
{
    /// <summary>
    /// Result of the svcServerAdmin calls that return SMTPBlockedSenderListResult.
    /// </summary>
    public class SMTPBlockedSenderListResult : GenericResult
    {
        [WSD("The blocked senders")]
        public List<SMTPBlockedSenderResult> SMTPBlockedSenders = new List<SMTPBlockedSenderResult>();
    }
}
