using System.Collections.Generic;
using EvbeDex.Common.Attributes;

namespace RenbeRix.Services
{
    /// <summary>
    /// Result of the svcServerAdmin calls that return SMTPAuthBypassListResult.
    /// </summary>
    public class SMTPAuthBypassListResult : GenericResult
    {
        [WSD("The SMTP authentication bypass entries")]
        public List<SMTPAuthBypassResult> Entries = new List<SMTPAuthBypassResult>();
    }
}
