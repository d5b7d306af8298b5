using System;

namespace EvbeDex.ActiveSync
{
    /// <summary>
    /// The service's answer to a LongtermPingRequest: a folder of the address that changed.
    /// </summary>
    [Serializable]
    public class LongtermPingResponse : PingResponse
    {
    }
}
