using EvbeDex.ActiveSync.Storage;
using EvbeDex.ZallaLio.Remoting;
using ZallaLio.Common.RemoteInterface.DataClasses;
using ZallaLio.RemoteInterface.DataClasses;

namespace RenbeRix.HelperClasses
{
	/// <summary>
	/// The settings popups' calls (remote wipe, rename user, temporary passwords).
	/// </summary>
	public static partial class RemoteWrapper
	{
		/// <summary>
		/// Marks the user's ActiveSync device for a remote wipe: its next provisioning answers with the wipe.
		/// </summary>
		public static void ActiveSyncRemoteWipeDevice(UserData usr, string domainName, string userName, string deviceId)
		{
			ActiveSyncDevice device = GetActiveSyncDevice(usr, domainName, userName, deviceId);
			if (device == null)
				return;
			device.ProvisionInfo.RemoteWipeRequested = true;
			SetActiveSyncDevice(usr, domainName, userName, deviceId, device);
		}

		public static void RenameUser(UserData usr, string domainName, string userName, string newUserName)
		{
			SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.RenameUser(sessionStr, domainName, userName, newUserName));
		}

		public static TemporaryPasswordData GenerateTemporaryPassword(UserData usr, UserData user)
		{
			return SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.GenerateTemporaryPassword(sessionStr, user.EmailAddress));
		}

		public static TemporaryPasswordData ExtendTemporaryPassword(UserData usr, UserData user)
		{
			return SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.ExtendTemporaryPassword(sessionStr, user.EmailAddress));
		}

		public static TemporaryPasswordData RevokeTemporaryPassword(UserData usr, UserData user)
		{
			return SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.RevokeTemporaryPassword(sessionStr, user.EmailAddress));
		}
	}
}
