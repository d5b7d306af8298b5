namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// The settings popups' members (rename user).
	/// </summary>
	public partial interface IMail
	{
		void RenameUser(string sessionStr, string domainName, string userName, string newUserName);
	}
}
