/*
 * Event data that carries parsed credentials in; a handler sets IsAuthenticated, which stays false
 * unless a handler sets it.
 */
using System;

namespace RenbeRix.HelperClasses.WebDAV.HelperClasses
{
	public class AuthenticateRequestArgs : EventArgs
	{
		public AuthenticationInfo AuthInfo;
		public bool IsAuthenticated;

		public AuthenticateRequestArgs(AuthenticationInfo authInfo)
		{
			AuthInfo = authInfo;
		}
	}
}
