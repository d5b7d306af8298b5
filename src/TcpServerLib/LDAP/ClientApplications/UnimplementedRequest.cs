/*
 * Handles any client message by returning null instead of a ServerMessage.
 */
using TcpServerLib.LDAP.ClientApplications.Common;

namespace TcpServerLib.LDAP.ClientApplications
{
	internal class UnimplementedRequest : LdapProcess
	{
		// METHODS ================================================================================
		public override ServerMessage Process(ClientMessage message)
		{
			return null;
		}
	}
}
