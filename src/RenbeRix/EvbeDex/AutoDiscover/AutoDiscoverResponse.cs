using System;

namespace EvbeDex.AutoDiscover
{
    /// <summary>
    /// Account types
    /// </summary>
    public enum AccountType
    {
        /// <summary>
        /// Names are written as-is into autodiscovery replies, so renaming changes the output.
        /// </summary>
        email,
        MobileSync
    }

    /// <summary>
    /// Action types
    /// </summary>
    public enum ActionType
    {
        redirectUrl,
        redirectAddr,
        settings
    }

    /// <summary>
    /// Protocol types
    /// </summary>
    public enum ProtocolType
    {
        /// <summary>
        /// Names are written as protocol identifiers, so they must keep this spelling and case.
        /// </summary>
        EXPR,
        IMAP,
        SMTP,
        POP,
        EXCH
    }
}
