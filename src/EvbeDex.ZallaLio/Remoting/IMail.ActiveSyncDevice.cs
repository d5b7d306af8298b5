namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// The members the user's pages (src/RenbeRix/Main) call through RemoteWrapper.
	/// </summary>
	public partial interface IMail
	{
		global::ZallaLio.Common.RemoteInterface.DataClasses.ActiveSync.EasDeviceInformation ActiveSyncGetDevice(string sessionStr, string domainName, string userName, string deviceId);
		void ActiveSyncSetDevice(string sessionStr, string domainName, string userName, string deviceId, global::ZallaLio.Common.RemoteInterface.DataClasses.ActiveSync.EasDeviceInformation device);
	}
}
