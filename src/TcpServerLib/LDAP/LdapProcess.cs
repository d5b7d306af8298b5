namespace TcpServerLib.LDAP
{
    /// <summary>
    /// Base class for client requests.
    /// </summary>
    abstract class LdapProcess
    {
        /// <summary>
        /// Set by the caller after construction; subclasses use it to reach the client session.
        /// </summary>
        public Session session;
    
        /// <summary>
        /// Processes the client request.
        /// </summary>
        /// <param name="message">Client message</param>
        /// <returns>Server response message</returns>
        public abstract ServerMessage Process( ClientMessage message );

        public LdapProcess()
        {
        }
    }
}
