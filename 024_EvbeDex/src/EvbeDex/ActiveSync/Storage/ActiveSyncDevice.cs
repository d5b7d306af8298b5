using System;
using System.Collections.Generic;

namespace EvbeDex.ActiveSync.Storage
{
    /// <summary>
    /// A user's ActiveSync device and the folders it syncs.
    /// </summary>
    [Serializable]
    public class ActiveSyncDevice
    {
        public string DeviceId = "";
        public string Name = "";
        public string DevicePath = "";
        public string MirrorID = "";
        public List<ActiveSyncFolder> Folders = new List<ActiveSyncFolder>();
    }
}
