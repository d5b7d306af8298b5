using System;

namespace EvbeDex.ActiveSync
{
    /// <summary>
    /// An email's follow-up flag as a device sends and receives it.
    /// </summary>
    [Serializable]
    public class Flag
    {
        public Status FlagStatus;
        public string FlagType;
    }
}
