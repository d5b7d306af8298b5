using System;

namespace EvbeDex.ActiveSync
{
    /// <summary>
    /// The device a request comes from: its id and its type (DeviceId and DeviceType parameters).
    /// </summary>
    [Serializable]
    public class DeviceInfo
    {
        public string DeviceID = "";
        public string DeviceType = "";
    }
}
