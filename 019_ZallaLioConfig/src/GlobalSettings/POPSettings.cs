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
        public int popCommandIdleTimeoutInMinutes = 0;
        public int popMaxBadCommands = 0;
        public string popBanner = "";
    }
}
