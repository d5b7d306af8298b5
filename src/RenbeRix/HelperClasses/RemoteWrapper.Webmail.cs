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
		/// The outside accounts the user has connected (the connected services pages add them).
		/// </summary>
		public static ConnectedServiceAccount[] GetUsersConnectedServiceAccounts(UserData usr)
		{
			return SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.GetUsersConnectedServiceAccounts(sessionStr, usr.EmailAddress));
		}

		public static void SaveAdvancedSearch(UserData usr, string domain, string username, global::ZallaLio.Config.Searching.AdvancedSearch search)
		{
			SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.SaveAdvancedSearch(sessionStr, domain, username, search));
		}
	}
}
