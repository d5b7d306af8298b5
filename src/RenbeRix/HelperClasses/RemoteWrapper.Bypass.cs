using System;
using EvbeDex.Common;
using EvbeDex.ZallaLio.Remoting;
using ZallaLio.RemoteInterface.DataClasses;

namespace RenbeRix.HelperClasses
{
	public static partial class RemoteWrapper
	{
		private static readonly object bypassLock = new object();
		private static string bypassSession;

		/// <summary>
		/// The web interface's own session for calls made outside any user's session (background
		/// jobs, uploads, autodiscover): the system admin's login with the credentials the service
		/// hands out (GetCredentials, decrypted as the older wrapper's GetSysAdminLogin does), made
		/// once and kept until the service forgets it (RenewBypass). A refused login is not kept, so
		/// the next read tries again.
		/// </summary>
		public static string bypassStr
		{
			get
			{
				lock (bypassLock)
				{
					if (bypassSession != null)
						return bypassSession;

					Credential cred = RemoteMail.GetCredentials();
					Random r = new Random(RenbeRix.Login.BytesToString(Convert.FromBase64String(cred.encryptStr)).GetHashCode());
					CryptographyHelper hlp = new CryptographyHelper(CryptographyHelper.Method.ModifiedBlock);
					hlp.SetKey(ref r);
					string userName = RenbeRix.Login.BytesToString(hlp.Decode(RenbeRix.Login.StringToBytes(cred.name)));
					string password = RenbeRix.Login.BytesToString(hlp.Decode(RenbeRix.Login.StringToBytes(cred.password)));

					UserData admin = Login(userName, password, false);
					if (admin == null || admin == UserData.Empty)
						return admin == null ? null : admin.SessionStr;
					bypassSession = admin.SessionStr;
					return bypassSession;
				}
			}
		}

		/// <summary>
		/// The callers hand the bypass session in a UserData of no name: when the service has
		/// forgotten it (a restart), it is dropped and the web interface logs in again.
		/// </summary>
		private static UserData RenewBypass(string forgotten)
		{
			lock (bypassLock)
			{
				if (bypassSession == forgotten)
					bypassSession = null;
			}
			return new UserData { SessionStr = bypassStr };
		}
	}
}
