// Stand-in for RemoteIMInterface.Group, a data class of the outside instant-messaging server's
// remoting interface. Only the fields the web interface sets or reads.

using System;

namespace RemoteIMInterface
{
    /// <summary>
    /// An instant-messaging group (name@domainName): a message to it goes to each of its addresses.
    /// </summary>
    [Serializable]
    public class Group
    {
        public string name;
        public string domainName;
        public string[] addresses;
        public GroupAccess access;
    }
}
