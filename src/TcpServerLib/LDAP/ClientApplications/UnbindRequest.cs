/*
 * Handles an LDAP unbind: Process never builds a ServerMessage and always throws AbortException,
 * with a message saying the client asked to disconnect.
 */
using TcpServerLib.LDAP;

namespace TcpServerLib.LDAP.ClientApplications
{
    /// <summary>
    /// UnbindRequest
    /// </summary>
    class UnbindRequest : LdapProcess
    {
        public UnbindRequest() { }

        /// <summary>
        /// Process
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public override ServerMessage Process(ClientMessage message)
        {
            throw new AbortException("Client requested disconnection (unbind).");
        }
    }
}
