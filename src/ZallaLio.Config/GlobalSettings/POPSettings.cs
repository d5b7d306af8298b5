using System;

namespace ZallaLio.Config.GlobalSettings
{
    /// <summary>
    /// Settings of the POP3 listener.
    /// </summary>
    [Serializable]
    public class POPSettings
    {
        public int maxPopThreads = 0;
        /// <summary>
        /// 10 minutes, RFC 1939's autologout minimum.
        /// </summary>
        public int popCommandIdleTimeoutInMinutes = 10;
        /// <summary>
        /// Minutes the older POP3 page keeps for a whole idle session; no listener reads it.
        /// </summary>
        public int popSessionIdleTimeout = 10;
        public int popMaxBadCommands = 10;
        public string popBanner = "";
    }
}
