using System;

namespace EvbeDex.ActiveSync
{
    /// <summary>
    /// A device's wish for bodies of one type: how much of it to send, or all or nothing.
    /// </summary>
    [Serializable]
    public class BodyPreference
    {
        public BodyType Type;
        public int TruncationSize;
        public bool AllOrNone;
    }
}
