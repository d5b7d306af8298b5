using System.IO;
using EvbeDex.ActiveSync.Storage;
using EvbeDex.ZallaLio.MailStore;
using ZallaLio.Common.RemoteInterface.DataClasses.ActiveSync;

namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// The IMail members of the user's pages (src/RenbeRix/Main), over the user's files in the mail store.
	/// </summary>
	public partial class Mail
	{
		/// <summary>The device setting that keeps the name the user gave a device.</summary>
		private const string DeviceFriendlyNameSetting = "FriendlyName";

		/// <summary>
		/// The user's stored ActiveSync device of that id, or null when the user has none of it.
		/// </summary>
		public EasDeviceInformation ActiveSyncGetDevice(string sessionStr, string domainName, string userName, string deviceId)
		{
			CheckSession(sessionStr);
			ActiveSyncDevice device = ActiveSyncDevice.Load(ActiveSyncDevice.GetFileName(DevicesUserPath(domainName, userName), deviceId));
			if (device == null)
				return null;
			EasDeviceInformation info = new EasDeviceInformation();
			info.DeviceId = device.DeviceId;
			info.Name = device.Name;
			info.UserAgent = device.UserAgent;
			info.LastSyncTimeUtc = device.LastSyncTimeUTC;
			string friendlyName;
			if (device.DeviceSettings != null && device.DeviceSettings.TryGetValue(DeviceFriendlyNameSetting, out friendlyName))
				info.FriendlyName = friendlyName;
			return info;
		}

		/// <summary>
		/// Stores the name the user gave the device; nothing when the user has no device of that id.
		/// </summary>
		public void ActiveSyncSetDevice(string sessionStr, string domainName, string userName, string deviceId, EasDeviceInformation device)
		{
			CheckSession(sessionStr);
			string userPath = DevicesUserPath(domainName, userName);
			ActiveSyncDevice stored = ActiveSyncDevice.Load(ActiveSyncDevice.GetFileName(userPath, deviceId));
			if (stored == null)
				return;
			if (stored.DeviceSettings == null)
				stored.DeviceSettings = new System.Collections.Generic.Dictionary<string, string>();
			stored.DeviceSettings[DeviceFriendlyNameSetting] = device.FriendlyName ?? "";
			SetActiveSyncDevice(sessionStr, domainName, userName, deviceId, stored);
		}
	}
}
