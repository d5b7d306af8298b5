using System;

namespace EvbeDex.ActiveSync
{
    /// <summary>
    /// A mailbox folder as a device syncs it: its path, the id the device knows it by and the
    /// device's current sync key.
    /// </summary>
    [Serializable]
    public class ActiveSyncFolder
    {
        public string Path = "";
        public string ServerId = "";
        public string SyncKey = "0";
        public string DisplayName = "";
        public string ParentId = "0";
        public FolderType Type;
    }
}
