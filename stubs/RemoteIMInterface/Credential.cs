// Stand-in for RemoteIMInterface.Credential, a data class of the outside instant-messaging server's
// remoting interface. The web interface passes it on (RemoteIM.GetCredentials) but reads none of it.

using System;

namespace RemoteIMInterface
{
    /// <summary>
    /// The instant-messaging server's stored administrator credentials.
    /// </summary>
    [Serializable]
    public class Credential
    {
    }
}
