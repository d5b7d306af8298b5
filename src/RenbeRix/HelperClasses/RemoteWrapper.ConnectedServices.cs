using EvbeDex.ZallaLio.Remoting;
using ZallaLio.Common.Config.ConnectedServices;
using ZallaLio.RemoteInterface.DataClasses;

namespace RenbeRix.HelperClasses
{
	/// <summary>
	/// The connected services pages' calls: the user's connected outside accounts.
	/// </summary>
	public static partial class RemoteWrapper
	{
		public static void AddConnectedServiceAccount(UserData usr, ConnectedServiceAccount account)
		{
			SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.AddConnectedServiceAccount(sessionStr, usr.EmailAddress, account));
		}

		public static void RemoveConnectedServiceAccounts(UserData usr, string[] ids)
		{
			SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.RemoveConnectedServiceAccounts(sessionStr, usr.EmailAddress, ids));
		}
	}
}
