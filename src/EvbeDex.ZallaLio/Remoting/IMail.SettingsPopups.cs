namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// The settings popups' members (rename user, temporary passwords).
	/// </summary>
	public partial interface IMail
	{
		void RenameUser(string sessionStr, string domainName, string userName, string newUserName);
		global::ZallaLio.Common.RemoteInterface.DataClasses.TemporaryPasswordData GenerateTemporaryPassword(string sessionStr, string email);
		global::ZallaLio.Common.RemoteInterface.DataClasses.TemporaryPasswordData ExtendTemporaryPassword(string sessionStr, string email);
		global::ZallaLio.Common.RemoteInterface.DataClasses.TemporaryPasswordData RevokeTemporaryPassword(string sessionStr, string email);
	}
}
