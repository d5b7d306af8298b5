namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// Members the SOAP services (RenbeRix.Services, through the newer RemoteWrapper) call.
	/// </summary>
	public partial interface IMail
	{
		global::ZallaLio.Config.Bindings.IPBindingManager GetBindingInfo(string sessionStr);
		long GetLastFolderChangeDateUtc(string sessionStr, string domainName, string userName, string folder);
	}
}
