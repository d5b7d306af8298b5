using System;

namespace ZallaLio.Config.GlobalSettings
{
    /// <summary>
    /// Settings of the IMAP listener.
    /// </summary>
    [Serializable]
    public class IMAPSettings
    {
        public int imapConnections = 0;
        public bool imapIdle = false;
        public int imapIdleConnections = 0;
        /// <summary>
        /// 30 minutes, the IMAP session's own default (RFC 3501's autologout minimum).
        /// </summary>
        public int imapCommandIdleTimeoutInMinutes = 30;
        /// <summary>
        /// Minutes the older IMAP page keeps for a whole idle session; no listener reads it.
        /// </summary>
        public int imapSessionIdleTimeout = 30;
        public int imapMaxBadCommands = 10;
        public string imapBanner = "";
    }
}
