using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Web;
using System.Web.Services;
using ZallaLio.RemoteInterface.DataClasses;
using ZallaLio.Config.GlobalSettings;
using ZallaLio.Config;
using ZallaLio.Config.Exceptions;
using RenbeRix.HelperClasses.Misc;
using Utility = RenbeRix.HelperClasses.Misc.Utility;
using RenbeRix.HelperClasses.Users;
using RenbeRix.HelperClasses;
using EvbeDex.Common.Attributes;
using EvbeDex.Common.Text;
using EvbeDex.Web.NetEnvironment;

namespace RenbeRix.Services
{
	/// <summary>
	/// This web service handles all functions dealing with domains.
	/// </summary>
	[WebService(Namespace = "http://tempuri.org/",Description = "This web service handles all functions dealing with domains.")]
	[WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
	[ToolboxItem(false)]
	public partial class svcDomainAdmin : WebService
	{
		/// <summary>
		/// The result looks like "svcDomainAdmin - AddDomain: (a, b, )", built from the runtime
		/// type name. arguments must be non-null because it is read before method is checked, and a
		/// null method yields an empty string.
		/// </summary>
		private string CreateLogString(MethodBase method, List<string> arguments)
		{
			string args = ListToString(arguments.ToArray());

			if (method != null)
				return this.GetType().Name + " - " + method.Name + ": " + args;

			return "";
		}

		/// <summary>
		/// Every item is followed by ", ", including the last. {"a", "b"} gives "(a, b, )", an
		/// empty array gives "()", and null gives "".
		/// </summary>
		private string ListToString(string[] items)
		{
			if (items != null)
			{
				StringBuilder sb = new StringBuilder("(");

				foreach (var item in items)
				{
					sb.Append(item + ", ");
				}

				sb.Append(")");

				return sb.ToString();
			}

			return "";
		}

		#region Domain Functions

		/// <summary>
		/// Creates a new domain on the server.
		/// </summary>
		/// <param name="DomainName">The name of the domain name to add, in the format 'example.com'.</param>
		/// <param name="Path">The full path of the location in which the domain data should be stored.</param>
		/// <param name="PrimaryDomainAdminUserName">The username for the domain administrator.</param>
		/// <param name="PrimaryDomainAdminPassword">The password for the domain administrator.</param>
		/// <param name="PrimaryDomainAdminFirstName">The first name for the domain administrator.</param>
		/// <param name="PrimaryDomainAdminLastName">The last name for the domain administrator.</param>
		/// <param name="IP">The IP Address on which the domain should listen.</param>
		/// <param name="ImapPort">The port number on which the domain should accept IMAP connections.</param>
		/// <param name="PopPort">The port number on which the domain should accept POP connections.</param>
		/// <param name="SmtpPort">The port number on which the domain should accept SMTP connections.</param>
		/// <param name="MaxAliases">The maximum number of user aliases the domain is allowed to have.  Pass 0 for unlimited.</param>
		/// <param name="MaxDomainSizeInMB">The maximum disk space the domain is allowed to occupy.  Pass 0 for unlimited.</param>
		/// <param name="MaxDomainUsers">The maximum number of users the domain is allowed to have.  Pass 0 for unlimited.</param>
		/// <param name="MaxMailboxSizeInMB">This parameter is no longer used.</param>
		/// <param name="MaxMessageSize">The maximum size a message can be on the domain.  Pass 0 for unlimited.</param>
		/// <param name="MaxRecipients">The maximum number of recipients a message can contain on the domain.  Pass 0 for unlimited.</param>
		/// <param name="MaxDomainAliases">The maximum number of domain aliases that can be assigned to the domain.  Pass 0 for unlimited.</param>
		/// <param name="MaxLists">The maximum number of mailing lists the domain is allowed to have.  Pass 0 for unlimited.</param>
		/// <param name="ShowDomainAliasMenu">True to allow domain administrators to modify domain aliases.</param>
		/// <param name="ShowContentFilteringMenu">True to allow users to manage content filtering settings.</param>
		/// <param name="ShowSpamMenu">True to allow users to manage their own spam settings.</param>
		/// <param name="ShowStatsMenu">This parameter is no longer used.</param>
		/// <param name="RequireSmtpAuthentication">True to require SMTP Authentication when relaying email.</param>
		/// <param name="ShowListMenu">True to allow domain administrators to manage mailing lists.</param>
		/// <param name="ListCommandAddress">The username of the 'list command address.'  This is usually a value such as stserv or listserv.</param>
		[WebMethod( Description = "Creates a new domain on the server." )]
		[WebMethodInput("DomainName", "The name of the domain name to add, in the format 'example.com'.")]
		[WebMethodInput("Path", "The full path of the location in which the domain data should be stored.")]
		[WebMethodInput("PrimaryDomainAdminUserName", "The username for the domain administrator.")]
		[WebMethodInput("PrimaryDomainAdminPassword", "The password for the domain administrator.")]
		[WebMethodInput("PrimaryDomainAdminFirstName", "The first name for the domain administrator.")]
		[WebMethodInput("PrimaryDomainAdminLastName", "The last name for the domain administrator.")]
		[WebMethodInput("IP", "The IP Address on which the domain should listen.")]
		[WebMethodInput("ImapPort", "The port number on which the domain should accept IMAP connections.")]
		[WebMethodInput("PopPort", "The port number on which the domain should accept POP connections.")]
		[WebMethodInput("SmtpPort", "The port number on which the domain should accept SMTP connections.")]
		[WebMethodInput("MaxAliases", "The maximum number of user aliases the domain is allowed to have.  Pass 0 for unlimited.")]
		[WebMethodInput("MaxDomainSizeInMB", "The maximum disk space the domain is allowed to occupy.  Pass 0 for unlimited.")]
		[WebMethodInput("MaxDomainUsers", "The maximum number of users the domain is allowed to have.  Pass 0 for unlimited.")]
		[WebMethodInput("MaxMailboxSizeInMB", "This parameter is no longer used.")]
		[WebMethodInput("MaxMessageSize", "The maximum size a message can be on the domain.  Pass 0 for unlimited.")]
		[WebMethodInput("MaxRecipients", "The maximum number of recipients a message can contain on the domain.  Pass 0 for unlimited.")]
		[WebMethodInput("MaxDomainAliases", "The maximum number of domain aliases that can be assigned to the domain.  Pass 0 for unlimited.")]
		[WebMethodInput("MaxLists", "The maximum number of mailing lists the domain is allowed to have.  Pass 0 for unlimited.")]
		[WebMethodInput("ShowDomainAliasMenu", "True to allow domain administrators to modify domain aliases.")]
		[WebMethodInput("ShowContentFilteringMenu", "True to allow users to manage content filtering settings.")]
		[WebMethodInput("ShowSpamMenu", "True to allow users to manage their own spam settings.")]
		[WebMethodInput("ShowStatsMenu", "This parameter is no longer used.")]
		[WebMethodInput("RequireSmtpAuthentication", "True to require SMTP Authentication when relaying email.")]
		[WebMethodInput("ShowListMenu", "True to allow domain administrators to manage mailing lists.")]
		[WebMethodInput("ListCommandAddress", "The username of the 'list command address.'  This is usually a value such as stserv or listserv.")]
		public GenericResult AddDomain(string AuthUserName, string AuthPassword, string DomainName, string Path, string PrimaryDomainAdminUserName, string PrimaryDomainAdminPassword, string PrimaryDomainAdminFirstName, string PrimaryDomainAdminLastName, string IP, int ImapPort, int PopPort, int SmtpPort, int MaxAliases, long MaxDomainSizeInMB, int MaxDomainUsers, int MaxMailboxSizeInMB, int MaxMessageSize, int MaxRecipients, int MaxDomainAliases, int MaxLists, bool ShowDomainAliasMenu, bool ShowContentFilteringMenu, bool ShowSpamMenu, bool ShowStatsMenu, bool RequireSmtpAuthentication, bool ShowListMenu, string ListCommandAddress)
		{
			// The result starts as success (code 0), and each failure path overwrites the code,
			// message and flag. The codes are: -1 bad login, -20 too many attempts or not a system
			// admin, -7 negative limit, -8 protected path, -9 path conflict, -10 reserved name, -5
			// other invalid setting, -6 domain limit reached, -2 creation failed, -4 admin not
			// created and domain removed, -3 settings not applied.
			GenericResult result = new GenericResult();
			result.Message = "";
			result.ResultCode = 0;
			result.Result = true;

			// A null login result is reported as too many attempts and UserData.Empty as bad
			// credentials. Only system administrators get past these checks.
			UserData user = RemoteWrapper.Login(AuthUserName, AuthPassword, this.Context);
			if (user == null)
			{
				result.ResultCode = -20;
				result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
				result.Result = false;
				return result;
			}
			else if (user == UserData.Empty)
			{
				result.ResultCode = -1;
				result.Message = "Failed to log in.";
				result.Result = false;
				return result;
			}
			else if (!user.SecurityFlags.IsSystemAdmin)
			{
				//not authorized
				result.ResultCode = -20;
				result.Message = "Invalid Permissions.";
				result.Result = false;
				return result;
			}

			DomainSettingsData newDomainSettings;

			GlobalMailSettingsData globalSettings;
			// Every rejection in this block returns before the domain is created, so a rejected
			// call writes nothing to the server. An unexpected exception here is also reported as
			// -5, with the exception message appended.
			try
			{
				//check rules
				if (MaxAliases < 0 || MaxDomainSizeInMB < 0 || MaxMessageSize < 0 || MaxRecipients < 0 || MaxDomainUsers < 0 || MaxDomainAliases < 0 || MaxLists < 0)
				{
					result.ResultCode = -7;
					result.Message = "A negative number was given for a maximum value setting.";
					result.Result = false;

					return result;
				}

				//check protected paths
				if (Utility.IsProtectedFolder(Path))
				{
					result.ResultCode = -8;
					result.Message = string.Format("The path \"{0}\" is a protected path.  Please choose another path to store the domain.", Path);
					result.Result = false;

					return result;
				}

				//check path conflict, not allowing sub folders
				string usedByDomain = null, conflictingPath = null;
				if (Utility.IsFolderInUse(user, Path, out usedByDomain, out conflictingPath))
				{
					result.ResultCode = -9;
					result.Message = string.Format("The path \"{0}\" conflicts with the path \"{1}\" which is currently in use by the domain \"{2}\".  Please choose another path to store the domain.", Path, conflictingPath, usedByDomain);
					result.Result = false;

					return result;
				}

				globalSettings = RemoteWrapper.GetGlobalMailSettings(user);
				// This check runs only after the path checks pass, so a call with both a reserved
				// name and a protected path reports -8.
				if (globalSettings.ServerSettings.reservedDomainNames.Any(p => p.EqualsInvariant(DomainName)))
				{
					result.ResultCode = -10;
					result.Message = string.Format("Failed to create [{0}].  The name is reserved.", DomainName);
					result.Result = false;

					return result;
				}

				//create and set up settings for the new domain
				newDomainSettings = new DomainSettingsData();
				// Global defaults are loaded first so that the caller's values below override
				// them. Every setting the caller cannot pass keeps its global default.
				SetDefaultDomainSettings(newDomainSettings, globalSettings);

				newDomainSettings.OutgoingIP = IP;
				newDomainSettings.imapPort = ImapPort;
				newDomainSettings.popPort = PopPort;
				newDomainSettings.smtpPort = SmtpPort;
				newDomainSettings.MaxAliases = MaxAliases;
				// Caller sizes arrive in megabytes and are stored in kilobytes, so 500 becomes
				// 512000. The product is a long and unchecked, so it only goes negative for inputs
				// far beyond any real disk size, and then it is clamped to 2147483647 KB.
				newDomainSettings.MaxSize = MaxDomainSizeInMB * 1024; //Convert megabytes to kilobytes

				//An overflow during the conversion would lead to a negative number of kilobytes
				if (newDomainSettings.MaxSize < 0)
					newDomainSettings.MaxSize = int.MaxValue;

				newDomainSettings.MaxUsers = MaxDomainUsers;
				newDomainSettings.MaxMessageSize = MaxMessageSize;
				newDomainSettings.MaxRecipients = MaxRecipients;
				newDomainSettings.ShowContentFilteringMenu = ShowContentFilteringMenu;
				newDomainSettings.ShowSpamMenu = ShowSpamMenu;
				newDomainSettings.MaxDomainAliases = MaxDomainAliases;
				newDomainSettings.ShowDomainAliasMenu = ShowDomainAliasMenu;
				newDomainSettings.RequireSmtpAuthentication = RequireSmtpAuthentication;
				newDomainSettings.ShowListMenu = ShowListMenu;
				newDomainSettings.MaxLists = MaxLists;
				newDomainSettings.ListCommandAddress = ListCommandAddress.Split('@')[0];
			}
			catch (Exception ex)
			{
				result.ResultCode = -5;
				result.Message = "One or more of the settings you have specified is invalid. " + ex.Message;
				result.Result = false;

				return result;
			}

			//Add the domain
			bool domainAdded = false;
			// The SystemLimitExceededException handler must stay ahead of the Exception handler,
			// because C# rejects a catch clause placed after one for its base type. On either
			// failure domainAdded stays false, so the admin and settings steps are skipped.
			try
			{
				var domain = new DomainData(DomainName, Path);
				RemoteWrapper.AddDomain(user, domain);
				domainAdded = true;
			}
			catch (SystemLimitExceededException)
			{
				result.ResultCode = -6;
				result.Message = "Failed to create '" + DomainName + "'. The maximum number of domains allowed has been reached.";

				result.Result = false;
			}
			catch (Exception)
			{
				result.ResultCode = -2;
				result.Message = "Failed to create '" + DomainName + "'";

				result.Result = false;
			}

			//Add or Create the domain admin
			if (domainAdded)
			{
				// Errors from loading the new-user defaults or from UpdateDomain are swallowed.
				// The admin is then built either from this blank object or from the defaults
				// loaded before the failure.
				UserSettings defaultSettings = new UserSettings();
				try
				{
					defaultSettings = UserSettingsHelper.GetSystemNewUserDefaults(user);
					RemoteWrapper.UpdateDomain(user, DomainName, defaultSettings);
				}
				catch { }

				try
				{
					//Create a domain admin
					var userData = new UserData();

					string nameOnly = PrimaryDomainAdminUserName;

					// Replace removes every occurrence of '@' followed by the text
					// Parser.StripDomain returns, not only the trailing one. A name without '@' is
					// used as given.
					if (PrimaryDomainAdminUserName.Contains("@"))
					{
						nameOnly = PrimaryDomainAdminUserName.Replace("@" + Parser.StripDomain(PrimaryDomainAdminUserName), "");
					}

					userData.UserName = nameOnly;
					userData.Password = PrimaryDomainAdminPassword;
					// Trim drops the joining space when a part is missing. First name "Ann" with
					// an empty last name gives "Ann", and two empty names give "". Null parts
					// concatenate as empty strings.
					userData.FullName = (PrimaryDomainAdminFirstName + " " + PrimaryDomainAdminLastName).Trim();
					userData.SecurityFlags.AuthenticatingWindowsDomain = defaultSettings.WindowsDomainName;
					userData.EnablePopRetrieval = defaultSettings.EnablePopRetrieval;
					userData.EnableImapRetrieval = defaultSettings.EnableImapRetrieval;
					userData.EnableSmtpAccounts = defaultSettings.EnableSmtpAccounts;
					userData.SecurityFlags.AuthType = AuthenticationType.ZallaLio;

					// The user must exist before its forward list and mail settings can be read by
					// the nameOnly@DomainName address. Any failure from here to
					// SetPrimaryDomainAdmin rolls the whole domain back.
					RemoteWrapper.AddUser(user, DomainName, userData);

					var forwardList = RemoteWrapper.GetMailboxForwardList(user, nameOnly + "@" + DomainName);
					var userSettings = RemoteWrapper.GetUsersMailSettings(user, nameOnly + "@" + DomainName);

					var contactData = new ContactData();
					contactData.DisplayAs = nameOnly;

					userSettings.UserContactInfo = contactData;
					if (defaultSettings != null) UserSettingsHelper.CopyDefaultUserSettings(userSettings, forwardList, defaultSettings);

					RemoteWrapper.SetUsersMailSettings(user, nameOnly + "@" + DomainName, userSettings);
					RemoteWrapper.SetMailboxForwardList(user, nameOnly + "@" + DomainName, forwardList);

					//set the account as the primary domain admin
					RemoteWrapper.SetPrimaryDomainAdmin(user, DomainName, userData.UserName);
				}
				catch (Exception ex)
				{
					result.ResultCode = -4;
					result.Message = "Failed to create the primary domain admin " + ex.Message;
					result.Result = false;
					// Clearing the flag keeps the domain settings from being applied to a domain
					// that is being removed. A failed rollback is swallowed so that the -4 result
					// still reaches the caller.
					domainAdded = false;

					//delete the domain
					try { RemoteWrapper.DeleteDomain(user, DomainName, true); }
					catch { }
				}
			}

			//apply the settings if the domain was created
			if (domainAdded)
			{
				// Settings are applied only after both the domain and its primary admin exist. A
				// failure here leaves the domain and admin in place and reports -3, unlike the -4
				// path, which removes the domain.
				try
				{
					RemoteWrapper.SetDomainSettings(user, DomainName, newDomainSettings);
				}
				catch (Exception ex)
				{
					result.ResultCode = -3;
					result.Message = "Failed to apply the settings for '" + DomainName + "'" + ex.ToString();
					result.Result = false;
				}
			}

			return result;
		}

		/// <summary>
		/// Fills in a DomainSettingsData object with the global default settings defined.
		/// </summary>
		/// <param name="settings">The DomainSettingsData object to fill in.</param>
		/// <param name="globalSettings">The GlobalMailSettingsData object to pull the domain defaults from.</param>
		private void SetDefaultDomainSettings(DomainSettingsData settings, GlobalMailSettingsData globalSettings)
		{
			// Any exception is swallowed, so a failure partway through leaves the earlier fields
			// copied and the later ones at DomainSettingsData defaults, with no sign to the
			// caller. If DomainDefaultSettings is null, nothing is copied at all.
			try
			{
				settings.AllowDomainToOverrideMaximumMessageSize = globalSettings.DomainDefaultSettings.AllowDomainToOverrideMaximumMessageSize;
				settings.AllowUnlimitedAutoResponders = globalSettings.DomainDefaultSettings.AllowUnlimitedAutoResponders;
				settings.BypassGreyListing = globalSettings.DomainDefaultSettings.BypassGreyListing;
				settings.CaRestrictionLevel = globalSettings.DomainDefaultSettings.defaultCaRestrictionLevel;
				settings.CalendarAutoCleanMonths = globalSettings.DomainDefaultSettings.defaultCalendarAutoCleanMonths;
				settings.DeliverPostmasterToDomainAdmin = globalSettings.DomainDefaultSettings.DeliverPostmasterToDomainAdmin;
				settings.EnableMailSigning = globalSettings.DomainDefaultSettings.EnableMailSigning;
				settings.EnableEmailReports = globalSettings.DomainDefaultSettings.EnableEmailReports;
				settings.EnableEWS = globalSettings.DomainDefaultSettings.EnableEWS;
				settings.EnableDomainUserServiceControl = globalSettings.DomainDefaultSettings.EnableDomainUserServiceControl;
				settings.EnablePopRetrieval = globalSettings.DomainDefaultSettings.EnablePopRetrieval;
				settings.EnableImapRetrieval = globalSettings.DomainDefaultSettings.EnableImapRetrieval;
				settings.EnableSmtpAccounts = globalSettings.DomainDefaultSettings.EnableSmtpAccounts;
				settings.EnableXmpp = globalSettings.DomainDefaultSettings.EnableXmpp;
				settings.CustomLoginDisplay = globalSettings.DomainDefaultSettings.CustomLoginDisplay;
				settings.EnableDomainHistory = globalSettings.DomainDefaultSettings.EnableDomainHistory;
				settings.EnableFileStorage = globalSettings.DomainDefaultSettings.EnableFileStorage;
				settings.EnableActiveSyncAccountManagement = globalSettings.DomainDefaultSettings.EnableActiveSyncAccountManagement;
				settings.EnableGoogleDriveIntegration = globalSettings.DomainDefaultSettings.EnableGoogleDriveIntegration;
				settings.EnableRemoteWipe = globalSettings.DomainDefaultSettings.EnableRemoteWipe;
				settings.ExcludeIPFromReceivedLine = globalSettings.DomainDefaultSettings.ExcludeIPFromReceivedLine;
				// This one value comes from the LDAP settings, not from the domain defaults.
				settings.LDAPDisallowOptOut = globalSettings.LDAPSettings.LDAP_DisallowOptOut;
				settings.MailingListMaxMessageSize = globalSettings.DomainDefaultSettings.MailingListMaxMessageSize;
				settings.MaxActiveSyncAccounts = globalSettings.DomainDefaultSettings.MaxActiveSyncAccounts;
				settings.MaxAliases = globalSettings.DomainDefaultSettings.MaxAliases;
				settings.MaxDomainAliases = globalSettings.DomainDefaultSettings.MaxDomainAliases;
				settings.MaxLists = globalSettings.DomainDefaultSettings.MaxLists;
				settings.MaxMessageSize = globalSettings.DomainDefaultSettings.MaxMessageSize;
				settings.MaxSize = globalSettings.DomainDefaultSettings.MaxDomainSize;
				settings.MaxUsers = globalSettings.DomainDefaultSettings.MaxUsers;
				settings.MaxPopRetrievalAccounts = globalSettings.DomainDefaultSettings.MaxPopRetrievalAccounts;
				settings.MaxImapRetrievalAccounts = globalSettings.DomainDefaultSettings.MaxImapRetrievalAccounts;
				settings.MaxRecipients = globalSettings.DomainDefaultSettings.MaxRecipients;
				settings.MessagePriority = globalSettings.DomainDefaultSettings.MessagePriority;
				settings.MessagePriorityAutoResponderPriority = globalSettings.DomainDefaultSettings.AutoResponderPriority;
				settings.MessagePriorityAutoResponderPriorityEnabled = globalSettings.DomainDefaultSettings.AutoResponderPriorityEnabled;
				settings.MessagePriorityBouncePriority = globalSettings.DomainDefaultSettings.BouncePriority;
				settings.MessagePriorityBouncePriorityEnabled = globalSettings.DomainDefaultSettings.BouncePriorityEnabled;
				settings.MessagePriorityEmailReportPriority = globalSettings.DomainDefaultSettings.EmailReportPriority;
				settings.MessagePriorityEmailReportPriorityEnabled = globalSettings.DomainDefaultSettings.EmailReportPriorityEnabled;
				settings.MessagePriorityEventEmailPriority = globalSettings.DomainDefaultSettings.EventEmailPriority;
				settings.MessagePriorityEventEmailPriorityEnabled = globalSettings.DomainDefaultSettings.EventEmailPriorityEnabled;
				settings.MessagePriorityMailingListPriority = globalSettings.DomainDefaultSettings.MailingListPriority;
				settings.MessagePriorityMailingListPriorityEnabled = globalSettings.DomainDefaultSettings.MailingListPriorityEnabled;
				settings.MessagePriorityCustomRetry1Priority = globalSettings.DomainDefaultSettings.CustomRetry1Priority;
				settings.MessagePriorityCustomRetry1Number = globalSettings.DomainDefaultSettings.CustomRetry1Number;
				settings.MessagePriorityCustomRetry1PriorityEnabled = globalSettings.DomainDefaultSettings.CustomRetry1PriorityEnabled;
				settings.MessagePriorityCustomRetry2Priority = globalSettings.DomainDefaultSettings.CustomRetry2Priority;
				settings.MessagePriorityCustomRetry2Number = globalSettings.DomainDefaultSettings.CustomRetry2Number;
				settings.MessagePriorityCustomRetry2PriorityEnabled = globalSettings.DomainDefaultSettings.CustomRetry2PriorityEnabled;
				settings.MessagePrioritySizeThreshold = globalSettings.DomainDefaultSettings.SizeThreshold;
				settings.MessagePrioritySizeThresholdEnabled = globalSettings.DomainDefaultSettings.SizeThresholdEnabled;
				settings.MessagePrioritySizeThresholdPriority = globalSettings.DomainDefaultSettings.SizeThresholdPriority;
				settings.MessagePriorityEnabled = globalSettings.DomainDefaultSettings.MessagePriorityEnabled;
				settings.RestrictedEvents = globalSettings.DomainDefaultSettings.RestrictedEvents;
				settings.SharedCalendars = globalSettings.DomainDefaultSettings.SharedCal;
				settings.SharedContacts = globalSettings.DomainDefaultSettings.SharedContact;
				settings.SharedFolders = globalSettings.DomainDefaultSettings.SharedFolder;
				settings.SharedGlobalAddressList = globalSettings.DomainDefaultSettings.SharedGAL;
				settings.SharedNotes = globalSettings.DomainDefaultSettings.SharedNotes;
				settings.SharedTasks = globalSettings.DomainDefaultSettings.SharedTasks;
				settings.ShowCalendar = globalSettings.DomainDefaultSettings.ShowCalendar;
				settings.ShowContacts = globalSettings.DomainDefaultSettings.ShowContacts;
				settings.ShowContentFilteringMenu = globalSettings.DomainDefaultSettings.ShowContentFilteringMenu;
				settings.ShowDomainAliasMenu = globalSettings.DomainDefaultSettings.ShowDomainAliasMenu;
				settings.ShowDomainReports = globalSettings.DomainDefaultSettings.ShowDomainReports;
				settings.ShowListMenu = globalSettings.DomainDefaultSettings.ShowListMenu;
				settings.ShowNotes = globalSettings.DomainDefaultSettings.ShowNotes;
				settings.ShowSpamMenu = globalSettings.DomainDefaultSettings.ShowSpamMenu;
				settings.ShowTasks = globalSettings.DomainDefaultSettings.ShowTasks;
				settings.ShowUserReports = globalSettings.DomainDefaultSettings.ShowUserReports;
				settings.RequireSmtpAuthentication = globalSettings.DomainDefaultSettings.SmtpAuthenticationRequired;
				settings.SpamForwardOption = globalSettings.DomainDefaultSettings.defaultSpamForwardOption;
				settings.SpamRelayOption = globalSettings.DomainDefaultSettings.defaultSpamRelayOption;
				settings.SyncML = globalSettings.DomainDefaultSettings.SyncML;
				settings.ThrottleSettings = globalSettings.DomainDefaultSettings.ThrottleSettings.Copy();
				settings.DomainLocation = globalSettings.DomainDefaultSettings.DomainLocation;
				settings.DeliverLocallyForExternalDomain = globalSettings.DomainDefaultSettings.DeliverLocallyForExternalDomain;
			}
			catch { }
		}

		/// <summary>
		/// Creates a new domain on the server using the default settings.<br />
		/// <br />
		/// <b>Note:</b> This function uses the system's domain settings for all properties save for outgoing domain IP and listserv username.<br />
		/// You must call the @SetDomainSettings@ function after creating the domain with this function in order to define other settings properly.
		/// </summary>
		/// <param name="DomainName">The name of the domain name to add, in the format 'example.com'.</param>
		/// <param name="Path">The full path of the location in which the domain data should be stored.</param>
		/// <param name="PrimaryDomainAdminUserName">The username for the domain administrator.</param>
		/// <param name="PrimaryDomainAdminPassword">The password for the domain administrator.</param>
		/// <param name="PrimaryDomainAdminFirstName">The first name for the domain administrator.</param>
		/// <param name="PrimaryDomainAdminLastName">The last name for the domain administrator.</param>
		/// <param name="IP">The IP Address on which the domain should listen.</param>
		[WebMethod( Description = "Creates a new domain using the system's default domain settings." )]
		[WebMethodInput("DomainName", "The name of the domain name to add, in the format 'example.com'.")]
		[WebMethodInput("Path", "The full path of the location in which the domain data should be stored.")]
		[WebMethodInput("PrimaryDomainAdminUserName", "The username for the domain administrator.")]
		[WebMethodInput("PrimaryDomainAdminPassword", "The password for the domain administrator.")]
		[WebMethodInput("PrimaryDomainAdminFirstName", "The first name for the domain administrator.")]
		[WebMethodInput("PrimaryDomainAdminLastName", "The last name for the domain administrator.")]
		[WebMethodInput("IP", "The IP Address on which the domain should listen.")]
		public GenericResult AddDomainEx(string AuthUserName, string AuthPassword, string DomainName, string Path, string PrimaryDomainAdminUserName, string PrimaryDomainAdminPassword, string PrimaryDomainAdminFirstName, string PrimaryDomainAdminLastName, string IP)
		{
			// Same flow as AddDomain, except that every limit and menu flag comes from the global
			// defaults. Only the outgoing IP and the list command address are set here. The result
			// codes match AddDomain, except that -7 cannot occur.
			GenericResult result = new GenericResult();
			result.Message = "";
			result.ResultCode = 0;
			result.Result = true;

			UserData user = RemoteWrapper.Login(AuthUserName, AuthPassword, this.Context);
			if (user == null)
			{
				result.ResultCode = -20;
				result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
				result.Result = false;
				return result;
			}
			else if (user == UserData.Empty)
			{
				result.ResultCode = -1;
				result.Message = "Failed to log in.";
				result.Result = false;
				return result;
			}
			else if (!user.SecurityFlags.IsSystemAdmin)
			{
				//not authorized
				result.ResultCode = -20;
				result.Message = "Invalid Permissions.";
				result.Result = false;
				return result;
			}

			// The global settings are read and the reserved name is checked outside any try block,
			// so an exception here is not turned into a result code. This check also runs before
			// the path checks, so a reserved name with a protected path reports -10.
			GlobalMailSettingsData globalSettings = RemoteWrapper.GetGlobalMailSettings(user);
			if (globalSettings.ServerSettings.reservedDomainNames.Any(p => p.EqualsInvariant(DomainName)))
			{
				result.ResultCode = -10;
				result.Message = string.Format("Failed to create [{0}].  The name is reserved.", DomainName);
				result.Result = false;

				return result;
			}

			DomainSettingsData newDomainSettings;

			try
			{
				//check protected paths
				if (Utility.IsProtectedFolder(Path))
				{
					result.ResultCode = -8;
					result.Message = string.Format("The path \"{0}\" is a protected path.  Please choose another path to store the domain.", Path);
					result.Result = false;

					return result;
				}

				//check path conflict, not allowing sub folders
				string usedByDomain = null, conflictingPath = null;
				if (Utility.IsFolderInUse(user, Path, out usedByDomain, out conflictingPath))
				{
					result.ResultCode = -9;
					result.Message = string.Format("The path \"{0}\" conflicts with the path \"{1}\" which is currently in use by the domain \"{2}\".  Please choose another path to store the domain.", Path, conflictingPath, usedByDomain);
					result.Result = false;

					return result;
				}

				//create and set up settings for the new domain
				newDomainSettings = new DomainSettingsData();
				SetDefaultDomainSettings(newDomainSettings, globalSettings);

				//To prevent the list command address from being blank when added by a new folder
				newDomainSettings.ListCommandAddress = "stserv";

				newDomainSettings.OutgoingIP = IP;
			}
			catch (Exception)
			{
				// The exception text is dropped, so the caller only learns that some setting was
				// invalid.
				result.ResultCode = -5;
				result.Message = "One or more of the settings you have specified is invalid.";
				result.Result = false;

				return result;
			}

			//Add the domain
			bool domainAdded = false;
			try
			{
				var domain = new DomainData(DomainName, Path);
				RemoteWrapper.AddDomain(user, domain);
				domainAdded = true;
			}
			catch (SystemLimitExceededException)
			{
				result.ResultCode = -6;
				result.Message = "Failed to create '" + DomainName + "'. The maximum number of domains allowed has been reached.";

				result.Result = false;
			}
			catch (Exception)
			{
				result.ResultCode = -2;
				result.Message = "Failed to create '" + DomainName + "'";

				result.Result = false;
			}

			//Add or Create the domain admin
			if (domainAdded)
			{
				UserSettings defaultSettings = new UserSettings();
				try
				{
					defaultSettings = UserSettingsHelper.GetSystemNewUserDefaults(user);
					RemoteWrapper.UpdateDomain(user, DomainName, defaultSettings);
				}
				catch { }

				try
				{
					//Create a domain admin
					var userData = new UserData();

					string nameOnly = PrimaryDomainAdminUserName;

					if (PrimaryDomainAdminUserName.Contains("@"))
					{
						nameOnly = PrimaryDomainAdminUserName.Replace("@" + Parser.StripDomain(PrimaryDomainAdminUserName), "");
					}

					userData.UserName = nameOnly;
					userData.Password = PrimaryDomainAdminPassword;
					userData.FullName = (PrimaryDomainAdminFirstName + " " + PrimaryDomainAdminLastName).Trim();
					userData.SecurityFlags.AuthenticatingWindowsDomain = defaultSettings.WindowsDomainName;
					userData.EnablePopRetrieval = defaultSettings.EnablePopRetrieval;
					userData.EnableImapRetrieval = defaultSettings.EnableImapRetrieval;
					userData.EnableSmtpAccounts = defaultSettings.EnableSmtpAccounts;
					userData.SecurityFlags.AuthType = AuthenticationType.ZallaLio;

					RemoteWrapper.AddUser(user, DomainName, userData);

					var forwardList = RemoteWrapper.GetMailboxForwardList(user, nameOnly + "@" + DomainName);
					var userSettings = RemoteWrapper.GetUsersMailSettings(user, nameOnly + "@" + DomainName);

					var contactData = new ContactData();
					contactData.DisplayAs = nameOnly;

					userSettings.UserContactInfo = contactData;
					if (defaultSettings != null) UserSettingsHelper.CopyDefaultUserSettings(userSettings, forwardList, defaultSettings);

					RemoteWrapper.SetUsersMailSettings(user, nameOnly + "@" + DomainName, userSettings);
					RemoteWrapper.SetMailboxForwardList(user, nameOnly + "@" + DomainName, forwardList);

					//set the account as the primary domain admin
					RemoteWrapper.SetPrimaryDomainAdmin(user, DomainName, userData.UserName);
				}
				catch
				{
					// The exception is discarded, so this message carries no detail about which
					// step of the admin setup failed.
					result.ResultCode = -4;
					result.Message = "Failed to create the primary domain admin";
					result.Result = false;
					domainAdded = false;

					//delete the domain
					try { RemoteWrapper.DeleteDomain(user, DomainName, true); }
					catch { }
				}
			}

			//apply the settings if the domain was created
			if (domainAdded)
			{
				try
				{
					RemoteWrapper.SetDomainSettings(user, DomainName, newDomainSettings);
				}
				catch (Exception ex)
				{
					result.ResultCode = -3;
					result.Message = "Failed to apply the settings for '" + DomainName + "'" + ex.ToString();
					result.Result = false;
				}
			}

			return result;
		}
		#endregion

	}
}
