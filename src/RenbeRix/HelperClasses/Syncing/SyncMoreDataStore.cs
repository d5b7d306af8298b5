using System;
using System.Collections.Generic;

namespace RenbeRix.HelperClasses.Syncing
{
    /// <summary>
    /// Holds the chunks of large items a device sends with MoreData (SyncML large object
    /// handling), keyed by the device's item id, until the item's last chunk arrives.
    /// </summary>
    public class SyncMoreDataStore
    {
        private readonly Dictionary<string, string> chunks = new Dictionary<string, string>();
        private readonly object lockObj = new object();

        /// <summary>
        /// Appends a chunk to those already held for the item.
        /// </summary>
        public void SetMoreData(string itemId, string data)
        {
            lock (lockObj)
            {
                string stored;
                chunks[itemId] = chunks.TryGetValue(itemId, out stored) ? stored + data : data;
            }
        }

        /// <summary>
        /// Hands out the chunks held for the item and forgets them; false when none are held.
        /// </summary>
        public bool TryGetMoreData(string itemId, out string data)
        {
            lock (lockObj)
            {
                if (!chunks.TryGetValue(itemId, out data))
                    return false;
                chunks.Remove(itemId);
                return true;
            }
        }
    }
}
