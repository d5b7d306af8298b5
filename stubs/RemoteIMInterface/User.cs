// Stand-in for RemoteIMInterface.User, a data class of the outside instant-messaging server's
// remoting interface. Only the members the web interface sets or reads.

using System;

namespace RemoteIMInterface
{
    /// <summary>
    /// An instant-messaging user: a mail user of a domain copied to the IM server.
    /// </summary>
    [Serializable]
    public class User
    {
        public string username;
        public string domainName;
        public string fullName;
        public string password;
        public SecurityLevel securityLevel;

        /// <summary>
        /// The user's address, username@domainName.
        /// </summary>
        public string EmailAddress
        {
            get { return username + "@" + domainName; }
        }
    }
}
