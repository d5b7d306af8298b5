using System;

namespace EvbeDex.ActiveSync
{
    /// <summary>
    /// An item a device holds: the store's id of the item, the id the device knows it by, the
    /// collection it is in and the change stamp it had when last sent, which tells an update.
    /// </summary>
    [Serializable]
    public class SyncMetaItem
    {
        public string itemGuid;
        public string serverId;
        public string collectionId;
        public long lastUpdateUtc;
    }
}
