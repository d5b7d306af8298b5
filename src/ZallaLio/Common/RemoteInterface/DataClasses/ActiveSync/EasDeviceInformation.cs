using System;

namespace ZallaLio.Common.RemoteInterface.DataClasses.ActiveSync
{
	/// <summary>
	/// What the web shows and edits of one of a user's ActiveSync devices: its id, the name and
	/// user agent it reported, the name the user gave it and when it last synced (UTC).
	/// </summary>
	[Serializable]
	public class EasDeviceInformation
	{
		public string DeviceId = "";
		public string Name = "";
		public string FriendlyName = "";
		public string UserAgent = "";
		public DateTime LastSyncTimeUtc;
	}
}
