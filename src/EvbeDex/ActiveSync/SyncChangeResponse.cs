using System;

namespace EvbeDex.ActiveSync
{
    /// <summary>
    /// The server's answer to one command a device sent.
    /// </summary>
    [Serializable]
    public class SyncChangeResponse
    {
        public SyncChangeType Type;
        public string ServerId;
        public string ClientId;
        public SyncStatus Status;
        public SyncApplicationData ApplicationData;
    }
}
