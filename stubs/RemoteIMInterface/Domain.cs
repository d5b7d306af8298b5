// Stand-in for RemoteIMInterface.Domain, a data class of the outside instant-messaging server's
// remoting interface. Only the fields the web interface sets or reads.

using System;

namespace RemoteIMInterface
{
    /// <summary>
    /// A domain the instant-messaging server serves.
    /// </summary>
    [Serializable]
    public class Domain
    {
        public string name;
    }
}
