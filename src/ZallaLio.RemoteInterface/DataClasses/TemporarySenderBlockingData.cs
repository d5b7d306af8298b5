using System;

namespace ZallaLio.RemoteInterface.DataClasses
{
    /// <summary>
    /// The limits of temporary sender blocking: a sender whose SMTP sessions end badly more than
    /// badSenderMaxBadSessions times within badSenderTempWatchPeriod minutes is refused for
    /// badSenderTempBlockPeriod minutes. No sessions (0) turns it off.
    /// </summary>
    [Serializable]
    public class TemporarySenderBlockingData
    {
        public int badSenderMaxBadSessions;
        public int badSenderTempWatchPeriod;
        public int badSenderTempBlockPeriod;
    }
}
