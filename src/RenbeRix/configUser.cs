/*
 * Wraps UserData records fetched through RemoteMail with the current user's session string into
 * configUser objects. It copies the full name, both admin flags, the password and the user name,
 * then sets the domain from the caller's argument.
 */
using EvbeDex.ZallaLio.Remoting;
using System;
using RenbeRix.HelperClasses;
using ZallaLio.RemoteInterface.DataClasses;

namespace RenbeRix{
	public class configUser : UserData
	{
		#region Constructors

		public configUser () : base()
		{
		}

		/// <summary>
		/// All other UserData fields keep their base defaults, and callers set domain afterwards.
		/// </summary>
		public configUser (UserData user) : base()
		{
			base.fullName = user.fullName;
			base.securityFlags.IsDomainAdmin = user.securityFlags.IsDomainAdmin;
			base.securityFlags.IsSystemAdmin = user.securityFlags.IsSystemAdmin;
			base.password = user.password;
			base.userName = user.userName;
		}

		#endregion

		public static configUser GetOne(string domainName, string userName)
		{
			string EmailAddress = userName + "@" + domainName;
			UserData user = RemoteMail.GetUser(Global.CurrentUser.sessionStr, EmailAddress);
			configUser cUser = new configUser(user);
			cUser.domain = domainName;
			return cUser;
		}

		public static configUser GetOne(string emailAddress)
		{
			string[] userAndDomain = emailAddress.Split(new char[] { '@' }, 2);
			return GetOne(userAndDomain[1], userAndDomain[0]);
		}

		public static configUser[] GetAll(string domainName)
		{
			// Passes an empty search string through to RemoteMail.ListUsers.
			return GetAll(domainName, "");
		}

		public static configUser[] GetAll(string domainName, string searchString)
		{
			UserData[] users = RemoteMail.ListUsers(Global.CurrentUser.sessionStr, domainName, searchString);
			configUser[] cUsers = new configUser[users.Length];
			for (int i = 0; i < users.Length; i++)
			{
				cUsers[i] = new configUser(users[i]);
				cUsers[i].domain = domainName;
			}
			return cUsers;
		}
	}

}
