using System;

namespace EvbeDex.ActiveSync
{
    /// <summary>
    /// A standing watch on every folder ("*") of an address, registered by the web interface
    /// while a user is logged in: no device waits on it, its answers only mark folders changed.
    /// </summary>
    [Serializable]
    public class LongtermPingRequest : PingRequest
    {
    }
}
