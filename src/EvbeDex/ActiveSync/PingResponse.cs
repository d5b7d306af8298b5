using System;

namespace EvbeDex.ActiveSync
{
    /// <summary>
    /// The service's answer to a registered Ping: the folder of the address that changed.
    /// </summary>
    [Serializable]
    public class PingResponse
    {
        public string PingGuid = "";
        public string EmailAddress = "";
        public ActiveSyncFolder Folder;
    }
}
