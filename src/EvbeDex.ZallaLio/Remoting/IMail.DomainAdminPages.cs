namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// The members the domain administration pages (src/RenbeRix/DomainAdmin) call through
	/// RemoteWrapper.
	/// </summary>
	public partial interface IMail
	{
		void InvalidateDomainGAL(string sessionStr, string domainName);
		int GetTotalServerUsers(string sessionStr);
		System.Collections.Generic.List<global::ZallaLio.RemoteInterface.DataClasses.AliasGridInfo> SearchAliases(string sessionStr, string domainName, string searchString);
	}
}
