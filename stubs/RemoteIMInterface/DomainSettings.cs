// Stand-in for RemoteIMInterface.DomainSettings, a data class of the outside instant-messaging
// server's remoting interface. Only the fields the web interface sets or reads.

using System;

namespace RemoteIMInterface
{
    /// <summary>
    /// Where the instant-messaging server listens for a domain: its IP address and port.
    /// </summary>
    [Serializable]
    public class DomainSettings
    {
        public string ip;
        public int port;
    }
}
