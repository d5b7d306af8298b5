namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// Members the SOAP services (RenbeRix.Services, through the newer RemoteWrapper) call.
	/// </summary>
	public partial interface IMail
	{
		global::ZallaLio.Config.Bindings.IPBindingManager GetBindingInfo(string sessionStr);
		void SetBindingInfo(string sessionStr, global::ZallaLio.Config.Bindings.IPBindingManager bindings);
	}
}
