// Stand-in for RemoteIMInterface.GroupAccess, an enum of the outside instant-messaging server's
// remoting interface. Only the values the web interface uses.

namespace RemoteIMInterface
{
    /// <summary>
    /// Who may send to an instant-messaging group.
    /// </summary>
    public enum GroupAccess
    {
        Everyone
    }
}
