using System;
using System.Collections.Generic;
using System.Net;
using ZallaLio.Config;
using ZallaLio.Config.Exceptions;
using ZallaLio.Config.GlobalSettings;
using ZallaLio.Config.Messages;
using ZallaLio.Config.Security;
using ZallaLio.Config.Searching;
using ZallaLio.RemoteInterface.DataClasses;
using ZallaLio.RemoteInterface.FileStorage;
using ZallaLio.Common.Config.Security;
using EvbeDex.Common.IO.Logging;
using EvbeDex.ZallaLio.Remoting;
using RenbeRix.HelperClasses.FileStorage;
using ServiceType = ZallaLio.RemoteInterface.DataClasses.ServerType;
using TemporaryIPBlocking = ZallaLio.RemoteInterface.DataClasses.TemporaryIPBlockingData;

namespace RenbeRix.HelperClasses
{
	public static partial class RemoteWrapper
	{
		#region Logging

		public static string SearchLogFiles(UserData usr, DateTime start, DateTime end, string type, string query, bool related)
		{
			// SessionCallWithConnection wraps the remote call with the caller's session string.
			// The lambda receives that string, so each wrapper forwards it as the first argument
			// where the remote method takes one.
			return SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.SearchLogFiles(sessionStr, start, end, type, query, related));
		}

		/// <summary>
		/// Gets a list of SMTP blocklist rules configured on the server
		/// </summary>
		/// <param name="usr">The logged in Session User.</param>
		/// <returns></returns>
		public static SmtpBlockRule[] GetSmtpBlockRules(UserData usr)
		{
			return SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.GetSmtpBlockRules(sessionStr));
		}

		/// <summary>
		/// Gets the type of a file by its extension on a server.
		/// </summary>
		/// <param name="usr">The logged in Session User.</param>
		/// <param name="fileExt">The file extension to lookup.</param>
		/// <returns>String containing a MIME type indicator.</returns>
		public static string GetMIMEType(UserData usr, string fileExt)
		{
			return SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.GetMIMEType(fileExt));
		}

		/// <summary>
		/// Sets the SMTP blocklist rules of the server to the passed array
		/// </summary>
		/// <param name="usr">The logged in Session User.</param>
		/// <param name="items">The array to set the rules to</param>
		public static void SetSmtpBlockRules(UserData usr, SmtpBlockRule[] items)
		{
			// The passed array replaces the server's whole rule set, so callers must send every
			// rule they want kept, not only the changed ones.
			SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.SetSmtpBlockRules(sessionStr, items));
		}
		#endregion

		#region Forwarding Blacklist

		/// <summary>
		/// Gets the forward blacklist off the server
		/// </summary>
		/// <param name="usr">The logged in Session User.</param>
		/// <returns></returns>
		public static string[] GetForwardBlackList(UserData usr)
		{
			return SessionCallWithConnection(usr, sessionStr=> RemoteMail.mail.GetForwardBlackList(sessionStr));
		}

		/// <summary>
		/// Sets the forward blacklist of the server to the passed array
		/// </summary>
		/// <param name="usr">The logged in Session User.</param>
		/// <param name="items">The array to set the forward blacklist to</param>
		public static void SetForwardBlackList(UserData usr, string[] items)
		{
			// The passed list replaces the server's whole forward blacklist.
			SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.SetForwardBlackList(sessionStr, items));
		}

		#endregion

		#region Greylist Bypass

		/// <summary>
		/// Gets the greylist bypass list off the server
		/// </summary>
		/// <param name="usr">The logged in Session User.</param>
		/// <returns></returns>
		public static GreylistBypassConfig GetGreylistBypass(UserData usr)
		{
			return SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.GetGreylistBypass(sessionStr));
		}

		/// <summary>
		/// Sets the greylist bypass of the server to the passed array
		/// </summary>
		/// <param name="usr">The logged in Session User.</param>
		/// <param name="greylistBypass">The array to set the greylist bypass to</param>
		public static void SetGreylistBypass(UserData usr, GreylistBypassConfig greylistBypass)
		{
			// The whole bypass configuration is replaced with greylistBypass.
			SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.SetGreylistBypass(sessionStr, greylistBypass));
		}

		#endregion

		#region Security

		/// <summary>
		/// Gets all of the IP address detected as brute force attack attempts.
		/// </summary>
		/// <param name="usr">The logged in Session User.</param>
		/// <param name="serviceType">A <see cref="ServiceType"/> indicating which block list to pull a list for</param>
		/// <returns>An array of IPs and access data.</returns>
		public static IpBlockInfo[] GetCurrentlyBlockedIPs(UserData usr, ServiceType serviceType)
		{
			return SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.GetCurrentlyBlockedIPs(sessionStr, serviceType));
		}
		
		/// <summary>
		/// Retrieves the connections from the remote server
		/// </summary>
		/// <param name="usr">The logged in Session User.</param>
		/// <param name="serviceType">A <see cref="ServiceType"/> indicating which connections to retrieve</param>
		/// <returns>An array of ServerConnections, complete with IP addresses</returns>
		public static ServerConnection[] GetConnections(UserData usr, ServiceType serviceType)
		{
			// This uses SessionCall, not SessionCallWithConnection, because the target is
			// RemoteServers and not RemoteMail.mail. The same split applies to the spool and IMAP
			// session calls below.
			return SessionCall(usr, sessionStr => RemoteServers.GetConnectionInfoByIP(sessionStr, serviceType));
		}

		/// <summary>
		/// Removes an ip of blocked ips set by AccountAuthFailures in the RemoteMail
		/// </summary>
		/// <param name="usr">The logged in Session User.</param>
		/// <param name="ip">The ip to be removed</param>
		/// <param name="serviceType">A <see cref="ServiceType"/> indicating which block list to remove an IP from</param>
		public static void UnblockIP(UserData usr, string ip, ServiceType serviceType)
		{
			// The IP is removed only from the block list for the given service type. Blocks for
			// other services stay in place.
			SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.UnblockIP(sessionStr, ip, serviceType));
		}
		#endregion

		#region Spool Actions

		public static SpoolMessageRecipient[] ListSpoolMessageRecipients(UserData usr, string filename, string spoolName)
		{
			// Spool calls go through RemoteSpool with SessionCall. The spool name selects which
			// spool the file name is looked up in.
			return SessionCall(usr, sessionStr => RemoteSpool.ListRecipients(sessionStr, filename, spoolName));
		}

		/// <summary>
		/// Gets the names of all the MailLists on the server
		/// </summary>
		/// <param name="usr"></param>
		/// <param name="domainName"></param>
		/// <returns>An array of strings of all of the MailList names</returns>
		public static MailListListingItem[] GetMailListNames(UserData usr, string domainName)
		{
			return SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.GetMailListNames(sessionStr, domainName));
		}

		/// <summary>
		/// Gets the message information for the message quarantined in the filename.
		/// </summary>
		/// <param name="usr">The logged in Session User.</param>
		/// <param name="filename">The filename of the quarantined message</param>
		/// <param name="spoolname"> </param>
		/// <returns>The MessageData about the quarantined message.</returns>
		public static MessageData GetQuarantinedMessage(UserData usr, string filename, string spoolname)
		{
			// The spool returns the message data in encoded form. It is decoded in place before
			// being returned, so callers always get the decoded form.
			MessageData messageData = SessionCall(usr, sessionStr => RemoteSpool.GetQuarantinedMessage(sessionStr, filename, spoolname));
			// Decoding runs after SessionCall returns, so it happens outside the session retry
			// handling.
			DecodeMessageData(messageData);
			return messageData;
		}

		/// <summary>
		/// Gets the message information for the message queued in the filename.
		/// </summary>
		/// <param name="usr">The logged in Session User.</param>
		/// <param name="filename">The filename of the queued message</param>
		/// <param name="spoolName">The name of the spool the message is queued in</param>
		/// <returns>The MessageData about the queued message.</returns>
		public static MessageData GetSpoolMessage(UserData usr, string filename, string spoolName)
		{
			// The message is decoded the same way as a quarantined message, so both spool views
			// give callers the same shape of data.
			MessageData messageData = SessionCall(usr, sessionStr => RemoteSpool.GetSpoolMessage(sessionStr, filename, spoolName));
			DecodeMessageData(messageData);
			return messageData;
		}

		/// <summary>
		/// Gets the total number of messages in the spool files on server.
		/// </summary>
		/// <param name="usr">The logged in Session User.</param>
		/// <returns>An Integer value containing the number of messages in the spool files residing on the server.</returns>
		public static int GetSpoolMessageCount(UserData usr, bool reload)
		{
			// When reload is true, the remote side is asked to recount rather than return its last
			// count.
			return SessionCall(usr, sessionStr => RemoteSpool.GetSpoolMessageCount(sessionStr, reload));
		}
		#endregion

		#region Server Settings

		/// <summary>
		/// Gets the listing of valid IP addresses recorded for a server.
		/// </summary>
		/// <param name="user">The logged in Session User.</param>
		/// <returns>The list of server IP addresses.</returns>
		public static IPAddress[] GetIPs(UserData user)
		{
			// Any failure while reading the server IP list is swallowed, so callers get an empty
			// array and never an exception. An empty result can mean either "no addresses" or
			// "lookup failed".
			try
			{
				// The user argument is not used, and this call passes no session string.
				return RemoteServers.GetIpList();
			}
			catch (Exception)
			{
				// This is a new zero-length array rather than null, so callers can enumerate the
				// result without a null check.
				return new IPAddress[0];
			}
		}

		#endregion

		#region Connections

		/// <summary>
		/// Kills an IMAP session on the server
		/// </summary>
		/// <param name="usr">The logged in Session User.</param>
		/// <param name="sessionId">The session to kill</param>
        public static void KillImapSession(UserData usr, string sessionId)
        {
			// Goes through SessionCall, so the kill request carries the admin session string as
			// well as the target IMAP session id.
			SessionCall(usr, sessionStr => RemoteServers.KillImapSession(sessionStr, sessionId));
        }

		/// <summary>
		/// Retrieves a list of IMAP logged in users from the remote server
		/// </summary>
		/// <param name="usr">The logged in Session User.</param>
		/// <returns>An array of LoggedInUserInfo for users currently logged in over IMAP</returns>
		public static LoggedInUserInfo[] GetImapLoggedInUsers(UserData usr)
		{
			return SessionCall(usr, sessionStr => RemoteServers.GetImapLoggedInUsers(sessionStr));
		}

		#endregion

		#region Ip Filtering
		/// <summary>
		/// Gets all of the ip blocked items configured on the server
		/// </summary>
		/// <param name="user">Session user.</param>
		/// <param name="isWhitelist">True = Whitelist, False = Blacklist</param>
		/// <returns></returns>
		public static List<IPAccessItem> GetIpAccessList(UserData user, bool isWhitelist)
		{
			// Starts as null and is set by the first call or by the retry after a timeout.
			List<IPAccessItem> ips = null;
			try
			{
				RemoteMail.ThrowErrorIfNotConnected();
				// The remote call sits inside a RemotingTracker scope, so the tracker is disposed
				// whether the call returns or throws.
				using (new RemotingTracker("GetIpAccessList", "C:\\Build\\Code\\ZallaLio15\\src\\RenbeRix\\HelperClasses\\Remoting\\RemoteWrapper.cs", 1016))
				{
					ips = RemoteMail.mail.GetIpAccessList(user.SessionStr, isWhitelist);
				}
			}
			catch (SessionTimeOutException)
			{
				RefreshSession(ref user);

				RemoteMail.ThrowErrorIfNotConnected();
				using (new RemotingTracker("GetIpAccessList", "C:\\Build\\Code\\ZallaLio15\\src\\RenbeRix\\HelperClasses\\Remoting\\RemoteWrapper.cs", 1016))
				{
					ips = RemoteMail.mail.GetIpAccessList(user.SessionStr, isWhitelist);
				}
			}
			// Holds the list from the first call or from the retry.
			return ips;
		}

		/// <summary>
		/// Gets the ip access list off the server
		/// </summary>
		/// <param name="usr">The logged in Session User.</param>
		/// <returns>Returns IPAccessData specific to the serviceType.</returns>
		public static IPAccessData[] GetIpAccess(UserData usr, ServiceType serviceType)
		{
			return SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.GetIpAccess(sessionStr, serviceType));
		}

		/// <summary>
		/// Sets the passed IPv4 arrays to the servervals for the serviceType
		/// </summary>
		/// <param name="usr">The logged in Session User.</param>
		/// <param name="ipAccessDataArr">The Array of ip addresses to filter</param>
		/// <param name="serviceType">Of services the IP's should be filtered for</param>
		public static void SetIpAccess(UserData usr, IPAccessData[] ipAccessDataArr, ServiceType serviceType)
		{
			// The passed data replaces the access entries for the given service type only.
			SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.SetIpAccess(sessionStr, ipAccessDataArr, serviceType));
		}
		#endregion

		#region Temporary IP Blocking

		/// <summary>
		/// Gets a temporary IP blocking list off the server
		/// </summary>
		/// <param name="usr">The logged in Session User.</param>
		/// <returns></returns>
		public static TemporaryIPBlocking[] GetTemporaryIPBlockingList(UserData usr)
		{
			return SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.GetTemporaryIPBlockingList(sessionStr));
		}

		/// <summary>
		/// Sets the temporary IP blocking list on the server with the passed array
		/// </summary>
		/// <param name="usr">The logged in Session User.</param>
		/// <param name="tbd">The array to set the server list to</param>
		public static void SetTemporaryIPBlockingList(UserData usr, TemporaryIPBlocking[] tbd)
		{
			// The passed array replaces the whole temporary IP blocking list.
			SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.SetTemporaryIPBlockingList(sessionStr, tbd));
		}
		#endregion

		#region Utilities

		public static void RenameDomain(UserData usr, string oldName, string newName)
		{
			// The old domain name is replaced by the new one on the server, under the caller's
			// session.
			SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.RenameDomain(sessionStr, oldName, newName));
		}

		public static void ForceCleanCache(UserData usr)
		{
			SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.CleanCache(sessionStr));
		}

		public static void ForceFreeMemory(UserData usr)
		{
			SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.FreeMemory(sessionStr));
		}

		public static bool UseOrCreateFolder(UserData usr, string path)
		{
			return SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.UseOrCreateFolder(path));
		}
		#endregion

		#region Active Directory
		public static ContactData[] GetActiveDirectoryUsers(UserData userData, string fqdn, bool handleErrors)
		{
			// Unlike GetIpAccessList, a session timeout here leads to exactly one retry after the
			// session is refreshed. A second failure, or any other exception, reaches the caller.
			try
			{
				RemoteMail.ThrowErrorIfNotConnected();
				using (new RemotingTracker("GetActiveDirectoryUsers", "C:\\Build\\Code\\ZallaLio15\\src\\RenbeRix\\HelperClasses\\Remoting\\RemoteWrapper.cs", 1071))
				{
					// The returning call is inside the using block, so the tracker is disposed
					// before the value leaves the method.
					return RemoteMail.mail.GetActiveDirectoryUsers(fqdn, handleErrors);
				}
			}
			catch (SessionTimeOutException)
			{
				// The session is refreshed before the retry, and the connection is checked again
				// below because the refresh may have changed it.
				RefreshSession(ref userData);

				RemoteMail.ThrowErrorIfNotConnected();
				using (new RemotingTracker("GetActiveDirectoryUsers", "C:\\Build\\Code\\ZallaLio15\\src\\RenbeRix\\HelperClasses\\Remoting\\RemoteWrapper.cs", 1078))
				{
					return RemoteMail.mail.GetActiveDirectoryUsers(fqdn, handleErrors);
				}
			}
		}
		#endregion

		#region Login Page
		/// <summary>
		/// Gets the custom HTML for the top, middle and bottom sections of the Login Page
		/// </summary>
		/// <returns>Collection containing [0] Top Section, [1] Middle Section, [2] Bottom Section</returns>
		public static string[] GetLoginPageCompanyHTML(string domain)
		{
			// Called directly, without the session wrapper or a connection check, so it can run
			// for a request that has no logged-in user. Any remoting exception reaches the caller
			// unchanged.
			return RemoteMail.mail.GetLoginPageCompanyHTML(domain);
		}
		

		/// <summary>
		/// Gets the Company Name, Product Name, Color, or File from the remote server for the corresponding Name or increment value.
		/// </summary>
		/// <param name="usr">The logged in Session User.</param>
		/// <param name="domain">The domain to query for company name</param>
		/// <returns>A String Containing the requested info.</returns>
		public static CompanyInfo GetCompanyInfo(UserData usr, string domain)
		{
			return SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.GetCompanyInfo(domain));
		}

		/// <summary>
		/// Gets the Custom Help link for the Login Page
		/// </summary>
		/// <returns>Returns string array containing the information needed to display a custom help file [0] HelpHTML, [1] OpenInNewWindow</returns>
		public static string[] GetCompanyHelpLink(string domain)
		{
			// Called directly, without a session, like GetLoginPageCompanyHTML. Index 0 holds the
			// help HTML and index 1 holds the open-in-new-window value.
			return RemoteMail.mail.GetCompanyHelpLink(domain);
		}

		/// <summary>
		/// Sets the Company Name, Color, and File on the remote server for the corresponding Name or increment value.
		/// </summary>
		/// <param name="usr">The logged in Session User.</param>
		/// <param name="domain">The domain to set</param>
		/// <param name="ci">The CompanyInfo object to update on the server.</param>
		public static void SetCompanyInfo(UserData usr, string domain, CompanyInfo ci)
		{
			// Settings are stored for the given domain under the caller's session.
			SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.SetCompanyInfo(sessionStr, domain, ci));
		}
		#endregion

		/// <summary>
		/// Get the current MailboxImportStatus for a specific user. Throws an Exception if import is not active or user's mailbox is not currently being imported.
		/// </summary>
		/// <param name="usr">The logged in user.</param>
		/// <param name="userEmailAddress">The email address of the user to get the MailboxImportStatus for.</param>
		/// <returns>A <see cref="MailboxImportStatus"/> object containing information about the import.</returns>
		public static MailboxImportStatus GetMailboxImportStatus(UserData usr, string userEmailAddress)
		{
			// The remote side throws if no import is active for this address. The exception passes
			// through the wrapper to the caller.
			return SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.GetMailboxImportStatus(sessionStr, userEmailAddress));
		}
		
		/// <summary>
		/// Call this method when a mailbox import is complete and successful for a mail client.
		/// </summary>
		/// <param name="usr">The logged in user</param>
		/// <param name="userEmailAddress">The email address of the user to declare import is complete and successful for</param>
		public static void DeclareMailboxImportComplete(UserData usr, string userEmailAddress)
		{
			// Marks the import for this address as complete and successful on the server.
			SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.DeclareMailboxImportComplete(sessionStr, userEmailAddress));
		}
		
		/// <summary>
		/// Removes the Custom Body Rules. Requested by Outlook plugin on a successful import
		/// </summary>
		/// <param name="usr">The logged in user</param>
		/// <param name="toDelete"></param>
		public static void RemoveCustomBodyRules(UserData usr, List<string> toDelete)
		{
			// Only the rules named in toDelete are removed.
			SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.RemoveCustomBodyRules(sessionStr, toDelete));	
		}

		public static MailboxInformation GetMailboxInformation(UserData usr, string username, string domain)
		{
			return SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.GetMailboxInformation(sessionStr, username, domain));
		}

		/// <summary>
		/// Get a file sender that returns a stream of the daily log.
		/// </summary>
		/// <param name="usr">The logged in Session User.</param>
		/// <param name="day">The day you want to retreive.</param>
		/// <param name="type">The type of log</param>
		/// <returns>A stream sender that can be used to retrive a log file.</returns>
		public static FileSenderBasedOnStream GetLogFileSender(UserData usr, DateTime day, string type)
		{
			// The returned sender streams one day's log of the given type. The caller reads from
			// it after this method returns.
			return SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.GetLogFileSender(sessionStr, day, type));
		}

		/// <summary>
		/// Gets a file sender that generates a stream for download of logs between dates
		/// </summary>
		/// <param name="usr"></param>
		/// <param name="start">Earliest date for logs</param>
		/// <param name="end">Latest date for logs</param>
		/// <param name="type">Type of logs</param>
		/// <returns>File stream for logs</returns>
		public static FileSenderBasedOnStream GetLogFilesSender(UserData usr, DateTime start, DateTime end, string type)
		{
			// The returned sender streams all logs of the given type between start and end.
			return SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.GetLogFilesSender(sessionStr, start, end, type));
		}

		#region Acquaintances

		public static List<BasicUserEmailData> GetMiscellaneousUserEmailDataForAutoComplete(UserData usr)
		{
			// The user name and domain are read from usr into locals before the session call, so
			// the lambda captures these strings rather than reading usr when it runs.
			string username = usr.UserName;
			string domain = usr.Domain;
			return SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.GetMiscellaneousUserEmailDataForAutoComplete(sessionStr, username, domain));
		}

		public static AcquaintanceInfo GetAcquaintances(UserData usr, string domain, string username, int low, int high, string filter, string sortString)
		{
			return SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.GetAcquaintances(sessionStr, domain, username, high, low, filter, sortString));
		}

		public static void DeleteAcquaintances(UserData usr, string userName, string domain, List<string> idsToDelete)
		{
			// The remote call takes the domain before the user name, which is the opposite order
			// to this method's parameters.
			SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.DeleteAcquaintances(sessionStr, domain, userName, idsToDelete));
		}

		public static List<string> GetAcquaintanceIdsInRange(UserData usr, string domain, string username, string start, string end, bool all, string filter, string sortString)
		{
			// When all is true, the ids come from the whole filtered set rather than the start to
			// end range.
			return SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.GetAcquaintanceIdsInRange(sessionStr, domain, username, start, end, all, filter, sortString));
		}

		#endregion
		#region Advanced Search
		public static AdvancedSearchResult DoAdvancedSearch(UserData usr, string domain, string username, global::ZallaLio.Config.Searching.AdvancedSearch advancedSearch)
		{
			return SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.DoAdvancedSearch(sessionStr, domain, username, advancedSearch));
		}
		#endregion
		#region SystemAdminLogins
		public static List<SystemAdminLogin> GetSystemAdminLogins(UserData usr, string searchString, string sortString)
		{
			return SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.GetSystemAdminLogins(sessionStr, searchString, sortString));
		}

		public static void DeleteSystemAdminLogins(UserData usr, List<string> idsToDelete)
		{
			SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.DeleteSystemAdminLogins(sessionStr, idsToDelete));
		}

		public static void SaveSystemAdmin(UserData usr, SystemAdminLogin adminLogin)
		{
			SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.SaveSystemAdminLogin(sessionStr, adminLogin));
		}
		public static SystemAdminLogin GetSystemAdminLoginByID(UserData usr, string adminId)
		{
			return SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.GetSystemAdminLoginByID(sessionStr, adminId));
		}

		public static SystemAdminLogin GetPrimarySystemAdminLogin(UserData usr)
		{
			return SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.GetPrimarySystemAdminLogin(sessionStr));
		}
		#endregion

		#region Password Compliance
		public static List<UsersOutOfPasswordCompliance> GetUsersOutOfPasswordCompliance(UserData usr, string searchString)
		{
			return SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.GetUsersOutOfPasswordCompliance(sessionStr, searchString));
		}

		public static PasswordRequirementFlags CheckForPasswordRequirements(UserData usr, string username, string domain, string password, bool fromLogin)
		{
			return SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.CheckForPasswordRequirements(sessionStr, username, domain, password, fromLogin));
		}

		public static ForgotPasswordFlags UserPasswordRetrieval(UserData usr, string emailAddess, string pageLink)
		{
			return SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.UserPasswordRetrieval(sessionStr, emailAddess, pageLink));
		}

		public static string FindPasswordResetToken(UserData usr, string token)
		{
			return SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.FindPasswordResetToken(sessionStr, token));
		}
		#endregion

		#region Utility

		/// <summary>
		/// Gets the server drives for use in backup and restore systems from the backup utility.
		/// </summary>
		/// <param name="usr">Session user</param>
		/// <param name="includeNetworkDrives">Include Network Drives?</param>
		/// <param name="includeRemovableDrives">Include Removable Drives?</param>
		/// <param name="includeCDRom">Include CDRom Drives?</param>
		/// <returns>String containing the full paths to all server drives</returns>
		public static List<string> GetServerDrives(UserData usr, bool includeNetworkDrives, bool includeRemovableDrives, bool includeCDRom)
		{
			// Each flag adds that kind of drive to the returned list of paths.
			return SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.GetServerDrives(sessionStr, includeNetworkDrives, includeRemovableDrives, includeCDRom));
		}

		#endregion

		#region VendorIntegration

		public static bool HasCommtouchAntivirus(UserData usr)
		{
			return SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.HasCommtouchAntivirus(sessionStr));
		}

		public static bool HasCommtouchAntispam(UserData usr)
		{
			return SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.HasCommtouchAntispam(sessionStr));
		}

		public static bool HasMessageSnifferAntispam(UserData usr)
		{
			return SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.HasMessageSnifferAntispam(sessionStr));
		}
		#endregion

		#region New Mail UI

		public static List<SystemMessage> GetSystemMessages(UserData usr)
		{
			return SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.GetSystemMessages(sessionStr));
		}

		public static void SetSystemMessage(UserData usr, string key, string subject, string senderName, string senderEmail, string message)
		{
			// The key selects which system message is overwritten with the given subject, sender
			// and body.
			SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.SetSystemMessage(sessionStr, key, subject, senderName, senderEmail, message));
		}

		public static string[] GetMailboxWatchAddresses(UserData usr)
		{
			return SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.GetMailboxWatchAddresses(sessionStr));
		}

		public static void SetMailboxWatchAddresses(UserData usr, bool mailboxWatchLogEnabled, string[] newMailboxWatchAddresses)
		{
			// The enabled flag and the address list are sent together in one call, so both are
			// always set at once.
			SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.SetMailboxWatchAddresses(sessionStr, mailboxWatchLogEnabled, newMailboxWatchAddresses));
		}
		#endregion
		
		#region Email Reports

		public static void SendEmailReport(UserData usr, string idEmailReport)
		{
			// This overload sends the report identified by the id. The other overload also passes
			// an explicit email address.
			SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.SendEmailReport(sessionStr, idEmailReport));
		}

		public static void SendEmailReport(UserData usr, string email, string idEmailReport)
		{
			SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.SendEmailReport(sessionStr, email, idEmailReport));
		}

		public static EmailReport[] GetEmailReports(UserData usr)
		{
			return SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.GetEmailReports(sessionStr));
		}

		public static EmailReport GetEmailReport(UserData usr, string guid)
		{
			return SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.GetEmailReport(sessionStr, guid));
		}

		#endregion
	}
}
