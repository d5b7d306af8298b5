using EvbeDex.ZallaLio.Remoting;
using ZallaLio.Common.Config.ConnectedServices;
using ZallaLio.RemoteInterface.DataClasses;

namespace RenbeRix.HelperClasses
{
	/// <summary>
	/// The service calls of the webmail pages (message list, reading, compose, folders).
	/// </summary>
	public static partial class RemoteWrapper
	{
		/// <summary>
		/// The outside accounts the user has connected. No part stores such accounts yet (nothing
		/// adds one), so the user has none.
		/// </summary>
		public static ConnectedServiceAccount[] GetUsersConnectedServiceAccounts(UserData usr)
		{
			return new ConnectedServiceAccount[0];
		}

		public static void SaveAdvancedSearch(UserData usr, string domain, string username, global::ZallaLio.Config.Searching.AdvancedSearch search)
		{
			SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.SaveAdvancedSearch(sessionStr, domain, username, search));
		}
	}
}
