// Stand-in for RemoteIMInterface.SecurityLevel, an enum of the outside instant-messaging server's
// remoting interface. Only the values the web interface uses.

namespace RemoteIMInterface
{
    /// <summary>
    /// What an instant-messaging user may administer.
    /// </summary>
    public enum SecurityLevel
    {
        User,
        DomainAdministrator
    }
}
