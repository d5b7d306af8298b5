using System;
using System.Collections.Generic;
using ZallaLio.Config;
using ZallaLio.Config.ContentFilters;
using ZallaLio.Config.Smarthost;
using ZallaLio.Config.UserSettings;
using ZallaLio.RemoteInterface.DataClasses;
using EvbeDex.ZallaLio.Remoting;
using UserSettings = ZallaLio.RemoteInterface.DataClasses.UserSettings;
using GlobalMailSettingsData = ZallaLio.Config.GlobalMailSettingsData;
using ContentFilterGroup = ZallaLio.Config.ContentFilters.ContentFilterGroup;

namespace RenbeRix.HelperClasses
{
	/// <summary>
	/// The users, domains and server settings calls of the SOAP services (Services/*.asmx.cs).
	/// </summary>
	public static partial class RemoteWrapper
	{
		#region Users

		public static UserData GetUser(UserData usr, string email)
		{
			return SessionCallWithConnection(usr, s => RemoteMail.mail.GetUser(s, email));
		}

		public static UserData[] ListUsers(UserData usr, string domainName)
		{
			return SessionCallWithConnection(usr, s => RemoteMail.mail.ListUsers(s, domainName));
		}

		public static void AddUser(UserData usr, string domain, UserData newUser)
		{
			SessionCallWithConnection(usr, s => RemoteMail.mail.AddUser(s, domain, newUser));
		}

		public static void UpdateUser(UserData usr, string emailAddress, UserData newUserData)
		{
			SessionCallWithConnection(usr, s => RemoteMail.mail.UpdateUser(s, emailAddress, newUserData));
		}

		public static void UpdateUser(UserData usr, string emailAddress, string fullName, string password, bool passwordLocked)
		{
			UserData userData = GetUser(usr, emailAddress);
			userData.fullName = fullName;
			userData.password = password;
			userData.passwordLocked = passwordLocked;
			UpdateUser(usr, emailAddress, userData);
		}

		public static void DeleteUser(UserData usr, string domain, string userName)
		{
			SessionCallWithConnection(usr, s => RemoteMail.mail.DeleteUser(s, domain, userName));
		}

		public static void SetSecurityLevel(UserData usr, string email, SecurityFlagsData flags)
		{
			SessionCallWithConnection(usr, s => RemoteMail.mail.SetSecurityLevel(s, email, flags));
		}

		public static UserSettings GetNewUserDefaultSettings(UserData usr, string domain)
		{
			return SessionCallWithConnection(usr, s => RemoteMail.mail.GetNewUserDefaultSettings(s, domain));
		}

		public static UserMailSettingsData GetUsersMailSettings(UserData usr, string email)
		{
			return SessionCallWithConnection(usr, s => RemoteMail.mail.GetUsersMailSettings(s, email));
		}

		public static void SetUsersMailSettings(UserData usr, string email, UserMailSettingsData settings)
		{
			SessionCallWithConnection(usr, s => RemoteMail.mail.SetUsersMailSettings(s, email, settings));
			Users.UserCache.UpdateUsersMailSettings(usr, email);
		}

		public static AutoResponder GetUsersAutoResponseSettings(UserData usr, string email)
		{
			return SessionCallWithConnection(usr, s => RemoteMail.mail.GetUsersAutoResponseSettings(s, email));
		}

		public static void SetUsersAutoResponseSettings(UserData usr, string email, AutoResponder responseData)
		{
			SessionCallWithConnection(usr, s => RemoteMail.mail.SetUsersAutoResponseSettings(s, email, responseData));
		}

		public static string[] GetUsersCategories(UserData usr, string email)
		{
			return SessionCallWithConnection(usr, s => RemoteMail.mail.GetUsersCategories(s, email));
		}

		public static void SetUsersCategories(UserData usr, string email, string[] categories)
		{
			SessionCallWithConnection(usr, s => RemoteMail.mail.SetUsersCategories(s, email, categories));
		}

		public static MailboxForwardList GetForwardList(UserData usr, string email)
		{
			return SessionCallWithConnection(usr, s => RemoteMail.mail.GetForwardList(s, email));
		}

		public static MailboxForwardList GetMailboxForwardList(UserData usr, string email)
		{
			return GetForwardList(usr, email);
		}

		public static void SetMailboxForwardList(UserData usr, string emailAddress, MailboxForwardList forwardList)
		{
			//Prevents "blank" email address from being created when clearing list
			if (forwardList.ForwardList != null && forwardList.ForwardList.Length > 0 && forwardList.ForwardList[0].Trim().Length == 0)
				forwardList.ForwardList = new string[0];

			SessionCallWithConnection(usr, s => RemoteMail.mail.SetForwardList(s, emailAddress, forwardList));
		}

		public static ContentFilterGroup[] GetContentFilterGroups_User(UserData usr, string email)
		{
			return SessionCallWithConnection(usr, s => RemoteMail.mail.GetUserContentFilters(s, email));
		}

		public static void SetContentFilterGroups_User(UserData usr, string email, ContentFilterGroup[] groups)
		{
			SessionCallWithConnection(usr, s => RemoteMail.mail.SetUserContentFilters(s, email, groups));
		}

		public static LastLoginUser[] GetLastLoginTimes(UserData usr, DateTime start)
		{
			return SessionCallWithConnection(usr, s => RemoteMail.mail.GetLastLoginTimes(s, start));
		}

		/// <summary>
		/// When a message last arrived in or left the folder, in UTC ticks.
		/// </summary>
		public static long GetLastFolderChangeDateUtc(UserData usr, string domainName, string userName, string folder)
		{
			return SessionCallWithConnection(usr, s => RemoteMail.mail.GetLastFolderChangeDateUtc(s, domainName, userName, folder));
		}

		#endregion Users

		#region ActiveSync

		public static List<string> ActiveSyncGetMailboxes(UserData usr)
		{
			return SessionCallWithConnection(usr, s => RemoteMail.mail.GetActiveSyncMailboxes(s));
		}

		public static bool ActiveSyncEnableUser(UserData usr, string email, bool enabled)
		{
			return SessionCallWithConnection(usr, s => RemoteMail.mail.EnableUserForActiveSync(s, email, enabled));
		}

		#endregion ActiveSync

		#region Domains

		public static DomainData GetDomain(UserData usr, string domainName)
		{
			return SessionCallWithConnection(usr, s => RemoteMail.mail.GetDomain(s, domainName));
		}

		public static DomainData[] ListDomains(UserData usr)
		{
			return SessionCallWithConnection(usr, s => RemoteMail.mail.ListDomains(s));
		}

		public static void AddDomain(UserData usr, DomainData domain)
		{
			SessionCallWithConnection(usr, s => RemoteMail.mail.AddDomain(s, domain));
		}

		public static void UpdateDomain(UserData usr, string currentDomainName, DomainData data)
		{
			SessionCallWithConnection(usr, s => RemoteMail.mail.UpdateDomain(s, currentDomainName, data));
		}

		public static void UpdateDomain(UserData usr, string currentDomainName, UserSettings newUserDefaults)
		{
			SessionCallWithConnection(usr, s => RemoteMail.mail.UpdateDomain(s, currentDomainName, newUserDefaults));
		}

		public static void DeleteDomain(UserData usr, string domain, bool deleteFiles)
		{
			SessionCallWithConnection(usr, s => RemoteMail.mail.DeleteDomain(s, domain, deleteFiles));
		}

		public static void ReloadDomain(UserData usr, string domainName)
		{
			SessionCallWithConnection(usr, s => RemoteMail.mail.ReloadDomain(s, domainName));
		}

		public static DomainSettingsData GetDomainSettings(UserData usr, string domain)
		{
			return SessionCallWithConnection(usr, s => RemoteMail.mail.GetDomainSettings(s, domain));
		}

		public static void SetDomainSettings(UserData usr, string domain, DomainSettingsData settings)
		{
			SessionCallWithConnection(usr, s => RemoteMail.mail.SetDomainSettings(s, domain, settings));
		}

		public static UserData GetPrimaryDomainAdmin(UserData usr, string domainName)
		{
			return SessionCallWithConnection(usr, s => RemoteMail.mail.GetPrimaryDomainAdmin(s, domainName));
		}

		public static void SetPrimaryDomainAdmin(UserData usr, string domain, string adminUserName)
		{
			SessionCallWithConnection(usr, s => RemoteMail.mail.SetPrimaryDomainAdmin(s, domain, adminUserName));
		}

		/// <summary>
		/// The names of the domain's aliases.
		/// </summary>
		public static string[] ListAliases(UserData usr, string domainName)
		{
			return SessionCallWithConnection(usr, s => (string[])RemoteMail.mail.GetAliasList(s, domainName).ToArray(typeof(string)));
		}

		/// <summary>
		/// The domains a backup server accepts mail for: every domain of this server (no aliases).
		/// </summary>
		public static DomainData[] GetSmarthostAllDomains(UserData usr)
		{
			return ListDomains(usr);
		}

		/// <summary>
		/// Every domain alias, with its domain; mail is accepted while that domain is enabled.
		/// </summary>
		public static List<SmarthostAccount> GetSmarthostAllDomainAliases(UserData usr)
		{
			Dictionary<string, bool> enabled = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);
			foreach (DomainData domain in ListDomains(usr))
				enabled[domain.name] = domain.isEnabled;

			List<SmarthostAccount> accounts = new List<SmarthostAccount>();
			foreach (DomainAliasData alias in GetDomainAliases(usr))
			{
				bool domainEnabled;
				enabled.TryGetValue(alias.DomainName, out domainEnabled);
				accounts.Add(new SmarthostAccount(alias.Name, alias.DomainName, domainEnabled));
			}
			return accounts;
		}

		/// <summary>
		/// The users, aliases and mailing lists of a domain. A user receives mail when allowed
		/// incoming SMTP, a list while it is not disabled.
		/// </summary>
		public static List<SmarthostAccount> GetSmarthostAccountsForDomain(UserData usr, string domainName)
		{
			List<SmarthostAccount> accounts = new List<SmarthostAccount>();
			foreach (UserData user in ListUsers(usr, domainName))
				accounts.Add(new SmarthostAccount(user.UserName, domainName, (user.permissions & ZallaLio.Config.Security.UserServicePermissions.IncomingSmtp) != 0));
			foreach (string alias in ListAliases(usr, domainName))
				accounts.Add(new SmarthostAccount(alias, domainName, true));
			foreach (MailListListingItem list in GetMailListNames(usr, domainName))
				accounts.Add(new SmarthostAccount(list.name, domainName, !list.disabled));
			return accounts;
		}

		#endregion Domains

		#region Server

		public static GlobalMailSettingsData GetGlobalMailSettings(UserData usr)
		{
			return SessionCallWithConnection(usr, s => RemoteMail.mail.GetGlobalMailSettings(s));
		}

		public static void SetGlobalMailSettings(UserData usr, GlobalMailSettingsData settings)
		{
			Global.SystemDnsName = settings.ServerSettings.hostName;
			SessionCallWithConnection(usr, s => RemoteMail.mail.SetGlobalMailSettings(s, settings));
		}

		public static List<SMTPAuthBypassItem> GetSMTPAuthWhiteList(UserData usr)
		{
			return GetGlobalMailSettings(usr).SMTPSettings.smtpAuthBypassList;
		}

		public static void SetSMTPAuthWhiteList(UserData usr, List<SMTPAuthBypassItem> rules)
		{
			GlobalMailSettingsData data = GetGlobalMailSettings(usr);
			data.SMTPSettings.smtpAuthBypassList = rules;
			SetGlobalMailSettings(usr, data);
		}

		public static List<SmartHost> GetSmarterhostServers(UserData usr)
		{
			return SessionCallWithConnection(usr, s => RemoteMail.mail.GetSmarthostServers(s));
		}

		public static void SetSmarthostServers(UserData usr, List<SmartHost> servers)
		{
			SessionCallWithConnection(usr, s => RemoteMail.mail.SetSmarthostServers(s, servers));
		}

		public static ServerStatInfoGroup GetStats(UserData usr)
		{
			return SessionCallWithConnection(usr, s => RemoteServers.GetStats(s));
		}

		public static global::ZallaLio.Config.Bindings.IPBindingManager GetBindingInfo(UserData usr)
		{
			return SessionCallWithConnection(usr, s => RemoteMail.mail.GetBindingInfo(s));
		}

		#endregion Server
	}
}
