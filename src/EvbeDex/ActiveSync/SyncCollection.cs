using System;
using System.Collections.Generic;

namespace EvbeDex.ActiveSync
{
    /// <summary>
    /// A collection (folder) of a Sync request and of its reply. The Specified* flags tell
    /// whether the request carried the element, so stored values are kept when it did not.
    /// </summary>
    [Serializable]
    public class SyncCollection
    {
        public string Class;
        public bool SpecifiedClass;
        public string SyncKey;
        public string CollectionId;
        public SyncStatus Status = SyncStatus.Success;
        public int WindowSize = 100;
        public bool DeletesAsMoves = true;
        public bool? GetChanges;
        public bool MoreAvailable;
        public bool IsInitialSync;
        public SupportedElements Supported = new SupportedElements();
        public bool SpecifiedSupported;
        public SyncOptions Options = new SyncOptions();
        public bool SpecifiedOptions;
        public List<SyncChange> Commands = new List<SyncChange>();
        public List<SyncChangeResponse> Responses = new List<SyncChangeResponse>();

        /// <summary>
        /// Whether the last sync of this collection has commands for the device.
        /// </summary>
        public bool HasChanges
        {
            get { return Commands.Count > 0; }
        }
    }
}
