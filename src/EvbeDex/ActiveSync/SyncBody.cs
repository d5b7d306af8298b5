using System;

namespace EvbeDex.ActiveSync
{
    /// <summary>
    /// An item's body: its data in Type, the type it is kept in, and whether it was cut short.
    /// </summary>
    [Serializable]
    public class SyncBody
    {
        public BodyType Type;
        public BodyType NativeBodyType;
        public string Data;
        public uint EstimatedDataSize;
        public bool Truncated;
    }
}
