using global::ZallaLio.Common.Config.ConnectedServices;

namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// The user's connected outside accounts (connected services pages).
	/// </summary>
	public partial interface IMail
	{
		ConnectedServiceAccount[] GetUsersConnectedServiceAccounts(string sessionStr, string email);
		void AddConnectedServiceAccount(string sessionStr, string email, ConnectedServiceAccount account);
		void RemoveConnectedServiceAccounts(string sessionStr, string email, string[] ids);
	}
}
