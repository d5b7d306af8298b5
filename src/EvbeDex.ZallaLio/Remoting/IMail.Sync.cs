namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// The ActiveSync members the newer web wrapper (RemoteWrapper.Sync.cs) calls beyond IMail's own.
	/// </summary>
	public partial interface IMail
	{
		void DeRegisterActiveSyncPingRequest(string sessionStr, string requestGuid);
	}
}
