using System;

namespace EvbeDex.ActiveSync
{
    /// <summary>
    /// One command of a collection: from the device (Add/Change/Delete/Fetch) or to it.
    /// </summary>
    [Serializable]
    public class SyncChange
    {
        public SyncChangeType Type;
        public string ServerId;
        public string ClientId;
        public SyncStatus Status;
        public SyncApplicationData ApplicationData;
    }
}
