namespace EvbeDex.ZallaLio.Remoting
{
    using System;

    public partial class Servers
    {
        /// <summary>
        /// Chat runs in the separate instant-messaging server (RemoteIM), not in this service (see
        /// IsXMPPRunning), so there is no XMPP server here to start or stop.
        /// </summary>
        public void StartXmppServer()
        {
            throw new InvalidOperationException("This mail service has no XMPP server.");
        }

        public void StopXmppServer()
        {
            throw new InvalidOperationException("This mail service has no XMPP server.");
        }
    }
}
