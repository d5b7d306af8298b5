using System;

namespace EvbeDex.ActiveSync
{
    /// <summary>
    /// A folder FolderSync reports as added, changed or deleted since the device's last sync.
    /// </summary>
    [Serializable]
    public class FolderChange
    {
        public ActiveSyncFolder Folder;
        public FolderChangeType Type;
    }
}
