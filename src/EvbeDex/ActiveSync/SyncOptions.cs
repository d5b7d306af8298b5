using System;
using System.Collections.Generic;

namespace EvbeDex.ActiveSync
{
    /// <summary>
    /// The Options of a synced collection: time filter, truncation, MIME wishes, body
    /// preferences by body type, and whether the server wins conflicts.
    /// </summary>
    [Serializable]
    public class SyncOptions
    {
        public FilterType FilterType;
        public TruncationSize Truncation;
        public TruncationSize RTFTruncation;
        public TruncationSize MIMETruncation;
        public MIMESupport MIMESupport;
        public bool Conflict;
        public Dictionary<BodyType, BodyPreference> BodyPreferences = new Dictionary<BodyType, BodyPreference>();
    }
}
