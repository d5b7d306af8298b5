namespace TcpServerLib.LDAP.ClientApplications
{
    /// <summary>
    /// Processes an LDAP abandon request type (client requesting disconnection).
    /// </summary>
    class AbandonRequest : LdapProcess
    {
        public AbandonRequest()
        {
        }

        public override ServerMessage Process( ClientMessage message )
        {
            // Throwing ends the message loop; the session logs it at Detailed level and closes the
            // socket.
            throw new AbortException( "Client requested disconnection (abandon)." );
        }
    }
}
