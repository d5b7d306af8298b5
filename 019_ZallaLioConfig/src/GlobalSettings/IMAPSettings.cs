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
        public int imapCommandIdleTimeoutInMinutes = 0;
        public int imapMaxBadCommands = 0;
        public string imapBanner = "";
    }
}
