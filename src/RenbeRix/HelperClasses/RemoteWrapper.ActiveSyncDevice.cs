using EvbeDex.ZallaLio.Remoting;
using ZallaLio.Common.RemoteInterface.DataClasses.ActiveSync;
using ZallaLio.RemoteInterface.DataClasses;

namespace RenbeRix.HelperClasses
{
	/// <summary>
	/// The service calls of the user's pages (Main/).
	/// </summary>
	public static partial class RemoteWrapper
	{
		/// <summary>
		/// The user's ActiveSync device of that id, or null when there is none.
		/// </summary>
		public static EasDeviceInformation ActiveSyncGetDevice(UserData usr, string domainName, string userName, string deviceId)
		{
			return SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.ActiveSyncGetDevice(sessionStr, domainName, userName, deviceId));
		}

		/// <summary>
		/// Takes the owner's shared item out of the user's own connected shares.
		/// </summary>
		public static void DisconnectFromShare(UserData usr, string owner, ZallaLio.RemoteInterface.Sharing.SharingItem type, string itemID)
		{
			SessionCallWithConnection(usr, delegate(string sessionStr)
			{
				usr.sessionStr = sessionStr;
				RemoteMail.mail.DisconnectFromShare(usr, owner, type, itemID);
			});
		}

		/// <summary>
		/// Stores the name the user gave the device.
		/// </summary>
		public static void ActiveSyncSetDevice(UserData usr, string domainName, string userName, string deviceId, EasDeviceInformation device)
		{
			SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.ActiveSyncSetDevice(sessionStr, domainName, userName, deviceId, device));
		}
	}
}
