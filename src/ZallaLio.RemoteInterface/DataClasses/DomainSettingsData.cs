using System;

namespace ZallaLio.RemoteInterface.DataClasses
{
	/// <summary>
	/// The settings of one domain that its administrator and the system administrator edit.
	/// </summary>
	[Serializable]
	public class DomainSettingsData
	{
		public string name = "";
		public string path = "";
		public string serverIP = "";
		public string listCommandAddress = "";
		public string catchAll = "";
		public string sortBy = "";
		public int smtpPort;
		public int altSmtpPort;
		public int popPort;
		public int imapPort;
		public int LDAP_Port;
		public int maxSize;
		public int maxMailboxSize;
		public int maxUsers;
		public int maxAliases;
		public int maxLists;
		public int maxDomainAliases;
		public int maxMessageSize;
		public int maxRecipients;
		public int maxMessages;
		public int maxIMUsers;
		public bool isEnabled = true;
		public bool requireSmtpAuthentication;
		public bool bypassForwardBlackList;
		public bool LDAP_DisallowOptOut;
		public bool showSpamMenu;
		public bool showContentFilteringMenu;
		public bool showStatsMenu;
		public bool showDomainAliasMenu;
		public bool showListMenu;
		public bool showIMMenu;
		public bool sharedCalendars;
		public bool sharedContacts;
		public bool sharedFolders;
		public bool sharedTasks;
		public bool sharedGlobalAddressList;
		public bool sharedNotes;
		public bool enableMailSigning;
		public bool enablePopRetrieval;
		public bool enableImapRetrieval;
		public bool syncML;
		public bool showUserReports;
		public bool showDomainReports;
		public bool showCalendar;
		public bool allowSkinSettingForUsers;
		public bool ActiveDirectoryIntegration;
		public bool bypassGreyListing;
		public string[] whitelistAddresses = new string[0];
		public string[] whitelistDomains = new string[0];
		private System.Collections.Generic.List<global::ZallaLio.Config.EmailWhiteListEntry> whitelistAddressEntries;
		private System.Collections.Generic.List<global::ZallaLio.Config.EmailWhiteListEntry> whitelistDomainEntries;
		/// <summary>
		/// The trusted senders as entries the pages edit in place (made from whitelistAddresses and
		/// whitelistDomains at first use); the service stores what they hold.
		/// </summary>
		public System.Collections.Generic.List<global::ZallaLio.Config.EmailWhiteListEntry> WhitelistAddresses { get { return whitelistAddressEntries ?? (whitelistAddressEntries = global::ZallaLio.Config.EmailWhiteListEntry.FromValues(whitelistAddresses, global::ZallaLio.Config.AddressOrDomain.Address)); } }
		public System.Collections.Generic.List<global::ZallaLio.Config.EmailWhiteListEntry> WhitelistDomains { get { return whitelistDomainEntries ?? (whitelistDomainEntries = global::ZallaLio.Config.EmailWhiteListEntry.FromValues(whitelistDomains, global::ZallaLio.Config.AddressOrDomain.Domain)); } }
		public bool enableDomainHistory;
		public bool EnableFileStorage;
		public SpamCheckData[] spamChecks = new SpamCheckData[0];
		public SpamIp4rLookupData[] ip4rLookups = new SpamIp4rLookupData[0];
		public SyncToolLicense[] syncLicense = new SyncToolLicense[0];

		// Kept by the mail store's DomainSettings (mapped by the service's Get/SetDomainSettings).
		public string defaultSkin = "";
		public string primarySignatureGuid = "";
		public string domainUrl = "";
		public bool allowUnlimitedAutoResponders;
		public bool allowUsersToOverridePrimarySignature = true;
		public global::ZallaLio.Config.Delivery.CatchAllRestrictionLevel caRestrictionLevel = global::ZallaLio.Config.Delivery.CatchAllRestrictionLevel.Enabled;
		public DK_DomainInfo domainKeysSettings = new DK_DomainInfo();
		public bool enableDkimSigningDomainAdmin;
		public bool enableDomainUserServiceControl;
		public bool enableEmailReports;
		public int maxPopRetrievalAccounts;
		public int maxImapRetrievalAccounts;
		public bool showContacts;
		public bool showNotes;
		public bool showTasks;
		public global::ZallaLio.Config.Delivery.RelayForwardSpamType spamForwardOption = global::ZallaLio.Config.Delivery.RelayForwardSpamType.None;
		public global::ZallaLio.Config.Delivery.RelayForwardSpamType spamRelayOption = global::ZallaLio.Config.Delivery.RelayForwardSpamType.Low;
		public System.Collections.Generic.List<int> restrictedEvents = new System.Collections.Generic.List<int>();
		public global::ZallaLio.Config.Throttling.ThrottleSettings throttleSettings = new global::ZallaLio.Config.Throttling.ThrottleSettings();
		public int messagePriority;
		public bool messagePriorityEnabled;
		public int messagePriorityAutoResponderPriority;
		public bool messagePriorityAutoResponderPriorityEnabled;
		public int messagePriorityBouncePriority;
		public bool messagePriorityBouncePriorityEnabled;
		public int messagePriorityCustomRetry1Number;
		public int messagePriorityCustomRetry1Priority;
		public bool messagePriorityCustomRetry1PriorityEnabled;
		public int messagePriorityCustomRetry2Number;
		public int messagePriorityCustomRetry2Priority;
		public bool messagePriorityCustomRetry2PriorityEnabled;
		public int messagePriorityEmailReportPriority;
		public bool messagePriorityEmailReportPriorityEnabled;
		public int messagePriorityEventEmailPriority;
		public bool messagePriorityEventEmailPriorityEnabled;
		public int messagePriorityMailingListPriority;
		public bool messagePriorityMailingListPriorityEnabled;
		public int messagePrioritySizeThreshold;
		public bool messagePrioritySizeThresholdEnabled;
		public int messagePrioritySizeThresholdPriority;

		// Carried for the web's settings pages; the mail store has no place for them yet.
		public bool allowDomainToOverrideMaximumMessageSize;
		public int calendarAutoCleanMonths;
		public bool customLoginDisplay;
		public bool deliverLocallyForExternalDomain;
		public bool deliverPostmasterToDomainAdmin;
		public global::ZallaLio.Common.Config.Delivery.DomainLocationType domainLocation = global::ZallaLio.Common.Config.Delivery.DomainLocationType.Local;
		public string domainLocationAddress = "";
		public bool enableActiveSyncAccountManagement;
		public bool enableEWS;
		public bool enableGoogleDriveIntegration;
		public bool enableRemoteWipe;
		public bool enableSmtpAccounts = true;
		public bool enableXmpp;
		public bool excludeIPFromReceivedLine;
		public int mailingListMaxMessageSize;
		public int maxActiveSyncAccounts;
		public string outgoingIPv6 = "";

		public string Name { get { return name; } set { name = value; } }
		public string Path { get { return path; } set { path = value; } }
		public string OutgoingIP { get { return serverIP; } set { serverIP = value; } }
		public string ListCommandAddress { get { return listCommandAddress; } set { listCommandAddress = value; } }
		public string CatchAll { get { return catchAll; } set { catchAll = value; } }
		/// <summary>Kilobytes.</summary>
		public long MaxSize { get { return maxSize; } set { maxSize = (int)value; } }
		public int MaxMailboxSize { get { return maxMailboxSize; } set { maxMailboxSize = value; } }
		public int MaxUsers { get { return maxUsers; } set { maxUsers = value; } }
		public int MaxAliases { get { return maxAliases; } set { maxAliases = value; } }
		public int MaxLists { get { return maxLists; } set { maxLists = value; } }
		public int MaxDomainAliases { get { return maxDomainAliases; } set { maxDomainAliases = value; } }
		public int MaxMessageSize { get { return maxMessageSize; } set { maxMessageSize = value; } }
		public int MaxRecipients { get { return maxRecipients; } set { maxRecipients = value; } }
		public int MaxMessages { get { return maxMessages; } set { maxMessages = value; } }
		public bool IsEnabled { get { return isEnabled; } set { isEnabled = value; } }
		public bool RequireSmtpAuthentication { get { return requireSmtpAuthentication; } set { requireSmtpAuthentication = value; } }
		public bool LDAPDisallowOptOut { get { return LDAP_DisallowOptOut; } set { LDAP_DisallowOptOut = value; } }
		public bool ShowSpamMenu { get { return showSpamMenu; } set { showSpamMenu = value; } }
		public bool ShowContentFilteringMenu { get { return showContentFilteringMenu; } set { showContentFilteringMenu = value; } }
		public bool ShowDomainAliasMenu { get { return showDomainAliasMenu; } set { showDomainAliasMenu = value; } }
		public bool ShowListMenu { get { return showListMenu; } set { showListMenu = value; } }
		public bool SharedCalendars { get { return sharedCalendars; } set { sharedCalendars = value; } }
		public bool SharedContacts { get { return sharedContacts; } set { sharedContacts = value; } }
		public bool SharedFolders { get { return sharedFolders; } set { sharedFolders = value; } }
		public bool SharedTasks { get { return sharedTasks; } set { sharedTasks = value; } }
		public bool SharedGlobalAddressList { get { return sharedGlobalAddressList; } set { sharedGlobalAddressList = value; } }
		public bool SharedNotes { get { return sharedNotes; } set { sharedNotes = value; } }
		public bool EnableMailSigning { get { return enableMailSigning; } set { enableMailSigning = value; } }
		public bool EnablePopRetrieval { get { return enablePopRetrieval; } set { enablePopRetrieval = value; } }
		public bool EnableImapRetrieval { get { return enableImapRetrieval; } set { enableImapRetrieval = value; } }
		public bool SyncML { get { return syncML; } set { syncML = value; } }
		public bool ShowUserReports { get { return showUserReports; } set { showUserReports = value; } }
		public bool ShowDomainReports { get { return showDomainReports; } set { showDomainReports = value; } }
		public bool ShowCalendar { get { return showCalendar; } set { showCalendar = value; } }
		public bool ShowContacts { get { return showContacts; } set { showContacts = value; } }
		public bool ShowNotes { get { return showNotes; } set { showNotes = value; } }
		public bool ShowTasks { get { return showTasks; } set { showTasks = value; } }
		public bool AllowSkinSettingForUsers { get { return allowSkinSettingForUsers; } set { allowSkinSettingForUsers = value; } }
		public bool BypassGreyListing { get { return bypassGreyListing; } set { bypassGreyListing = value; } }
		public bool EnableDomainHistory { get { return enableDomainHistory; } set { enableDomainHistory = value; } }
		public string PrimarySignatureGuid { get { return primarySignatureGuid; } set { primarySignatureGuid = value; } }
		public string DefaultSkin { get { return defaultSkin; } set { defaultSkin = value; } }
		public string DomainUrl { get { return domainUrl; } set { domainUrl = value; } }
		public bool AllowUnlimitedAutoResponders { get { return allowUnlimitedAutoResponders; } set { allowUnlimitedAutoResponders = value; } }
		public bool AllowUsersToOverridePrimarySignature { get { return allowUsersToOverridePrimarySignature; } set { allowUsersToOverridePrimarySignature = value; } }
		public global::ZallaLio.Config.Delivery.CatchAllRestrictionLevel CaRestrictionLevel { get { return caRestrictionLevel; } set { caRestrictionLevel = value; } }
		public DK_DomainInfo DomainKeysSettings { get { return domainKeysSettings; } set { domainKeysSettings = value; } }
		public bool EnableDkimSigningDomainAdmin { get { return enableDkimSigningDomainAdmin; } set { enableDkimSigningDomainAdmin = value; } }
		public bool EnableDomainUserServiceControl { get { return enableDomainUserServiceControl; } set { enableDomainUserServiceControl = value; } }
		public bool EnableEmailReports { get { return enableEmailReports; } set { enableEmailReports = value; } }
		public int MaxPopRetrievalAccounts { get { return maxPopRetrievalAccounts; } set { maxPopRetrievalAccounts = value; } }
		public int MaxImapRetrievalAccounts { get { return maxImapRetrievalAccounts; } set { maxImapRetrievalAccounts = value; } }
		public global::ZallaLio.Config.Delivery.RelayForwardSpamType SpamForwardOption { get { return spamForwardOption; } set { spamForwardOption = value; } }
		public global::ZallaLio.Config.Delivery.RelayForwardSpamType SpamRelayOption { get { return spamRelayOption; } set { spamRelayOption = value; } }
		public System.Collections.Generic.List<int> RestrictedEvents { get { return restrictedEvents; } set { restrictedEvents = value; } }
		public global::ZallaLio.Config.Throttling.ThrottleSettings ThrottleSettings { get { return throttleSettings; } set { throttleSettings = value; } }
		public int MessagePriority { get { return messagePriority; } set { messagePriority = value; } }
		public bool MessagePriorityEnabled { get { return messagePriorityEnabled; } set { messagePriorityEnabled = value; } }
		public int MessagePriorityAutoResponderPriority { get { return messagePriorityAutoResponderPriority; } set { messagePriorityAutoResponderPriority = value; } }
		public bool MessagePriorityAutoResponderPriorityEnabled { get { return messagePriorityAutoResponderPriorityEnabled; } set { messagePriorityAutoResponderPriorityEnabled = value; } }
		public int MessagePriorityBouncePriority { get { return messagePriorityBouncePriority; } set { messagePriorityBouncePriority = value; } }
		public bool MessagePriorityBouncePriorityEnabled { get { return messagePriorityBouncePriorityEnabled; } set { messagePriorityBouncePriorityEnabled = value; } }
		public int MessagePriorityCustomRetry1Number { get { return messagePriorityCustomRetry1Number; } set { messagePriorityCustomRetry1Number = value; } }
		public int MessagePriorityCustomRetry1Priority { get { return messagePriorityCustomRetry1Priority; } set { messagePriorityCustomRetry1Priority = value; } }
		public bool MessagePriorityCustomRetry1PriorityEnabled { get { return messagePriorityCustomRetry1PriorityEnabled; } set { messagePriorityCustomRetry1PriorityEnabled = value; } }
		public int MessagePriorityCustomRetry2Number { get { return messagePriorityCustomRetry2Number; } set { messagePriorityCustomRetry2Number = value; } }
		public int MessagePriorityCustomRetry2Priority { get { return messagePriorityCustomRetry2Priority; } set { messagePriorityCustomRetry2Priority = value; } }
		public bool MessagePriorityCustomRetry2PriorityEnabled { get { return messagePriorityCustomRetry2PriorityEnabled; } set { messagePriorityCustomRetry2PriorityEnabled = value; } }
		public int MessagePriorityEmailReportPriority { get { return messagePriorityEmailReportPriority; } set { messagePriorityEmailReportPriority = value; } }
		public bool MessagePriorityEmailReportPriorityEnabled { get { return messagePriorityEmailReportPriorityEnabled; } set { messagePriorityEmailReportPriorityEnabled = value; } }
		public int MessagePriorityEventEmailPriority { get { return messagePriorityEventEmailPriority; } set { messagePriorityEventEmailPriority = value; } }
		public bool MessagePriorityEventEmailPriorityEnabled { get { return messagePriorityEventEmailPriorityEnabled; } set { messagePriorityEventEmailPriorityEnabled = value; } }
		public int MessagePriorityMailingListPriority { get { return messagePriorityMailingListPriority; } set { messagePriorityMailingListPriority = value; } }
		public bool MessagePriorityMailingListPriorityEnabled { get { return messagePriorityMailingListPriorityEnabled; } set { messagePriorityMailingListPriorityEnabled = value; } }
		public int MessagePrioritySizeThreshold { get { return messagePrioritySizeThreshold; } set { messagePrioritySizeThreshold = value; } }
		public bool MessagePrioritySizeThresholdEnabled { get { return messagePrioritySizeThresholdEnabled; } set { messagePrioritySizeThresholdEnabled = value; } }
		public int MessagePrioritySizeThresholdPriority { get { return messagePrioritySizeThresholdPriority; } set { messagePrioritySizeThresholdPriority = value; } }
		public bool AllowDomainToOverrideMaximumMessageSize { get { return allowDomainToOverrideMaximumMessageSize; } set { allowDomainToOverrideMaximumMessageSize = value; } }
		public int CalendarAutoCleanMonths { get { return calendarAutoCleanMonths; } set { calendarAutoCleanMonths = value; } }
		// The domain's folder auto-clean rules (the store keeps them as domain.settings.autoCleanDomainSettings).
		public global::ZallaLio.Config.AutoClean.AutoCleanSetting[] autoCleanDomainSettings = new global::ZallaLio.Config.AutoClean.AutoCleanSetting[0];
		public global::ZallaLio.Config.AutoClean.AutoCleanSetting[] AutoCleanDomainSettings { get { return autoCleanDomainSettings; } set { autoCleanDomainSettings = value; } }
		public bool autoCleanAllowUserOverride = true;
		public bool autoCleanOverrideActive;
		public bool AutoCleanAllowUserOverride { get { return autoCleanAllowUserOverride; } set { autoCleanAllowUserOverride = value; } }
		public bool AutoCleanOverrideActive { get { return autoCleanOverrideActive; } set { autoCleanOverrideActive = value; } }
		public bool CustomLoginDisplay { get { return customLoginDisplay; } set { customLoginDisplay = value; } }
		public bool DeliverLocallyForExternalDomain { get { return deliverLocallyForExternalDomain; } set { deliverLocallyForExternalDomain = value; } }
		public bool DeliverPostmasterToDomainAdmin { get { return deliverPostmasterToDomainAdmin; } set { deliverPostmasterToDomainAdmin = value; } }
		/// <summary>The domain's primary administrator (read only here: SetPrimaryDomainAdmin changes it).</summary>
		public string MainDomainAdmin { get; set; }
		/// <summary>The store keeps no per-domain TLS choice: a domain always uses the server default.</summary>
		public string TLSOption { get { return "ServerDefault"; } }
		public global::ZallaLio.Common.Config.Delivery.DomainLocationType DomainLocation { get { return domainLocation; } set { domainLocation = value; } }
		public string DomainLocationAddress { get { return domainLocationAddress; } set { domainLocationAddress = value; } }
		public bool EnableActiveSyncAccountManagement { get { return enableActiveSyncAccountManagement; } set { enableActiveSyncAccountManagement = value; } }
		public bool EnableEWS { get { return enableEWS; } set { enableEWS = value; } }
		public bool EnableGoogleDriveIntegration { get { return enableGoogleDriveIntegration; } set { enableGoogleDriveIntegration = value; } }
		public bool EnableRemoteWipe { get { return enableRemoteWipe; } set { enableRemoteWipe = value; } }
		public bool EnableSmtpAccounts { get { return enableSmtpAccounts; } set { enableSmtpAccounts = value; } }
		public bool EnableXmpp { get { return enableXmpp; } set { enableXmpp = value; } }
		public bool ExcludeIPFromReceivedLine { get { return excludeIPFromReceivedLine; } set { excludeIPFromReceivedLine = value; } }
		public int MailingListMaxMessageSize { get { return mailingListMaxMessageSize; } set { mailingListMaxMessageSize = value; } }
		public int MaxActiveSyncAccounts { get { return maxActiveSyncAccounts; } set { maxActiveSyncAccounts = value; } }
		public string OutgoingIPv6 { get { return outgoingIPv6; } set { outgoingIPv6 = value; } }
		public bool publicAvailability;
		public bool overrideRedirect;
		public bool redirectOnLogout;
		public bool disableMailingListDeliveryEnabled = true;
		public int disableMailingListDeliveryAfterXBounces = 5;
		public bool mailingListBaseUrlEnabled;
		public string mailingListHostHeader = "";
		public bool PublicAvailability { get { return publicAvailability; } set { publicAvailability = value; } }
		public bool OverrideRedirect { get { return overrideRedirect; } set { overrideRedirect = value; } }
		public bool RedirectOnLogout { get { return redirectOnLogout; } set { redirectOnLogout = value; } }
		public bool DisableMailingListDeliveryEnabled { get { return disableMailingListDeliveryEnabled; } set { disableMailingListDeliveryEnabled = value; } }
		public int DisableMailingListDeliveryAfterXBounces { get { return disableMailingListDeliveryAfterXBounces; } set { disableMailingListDeliveryAfterXBounces = value; } }
		public bool MailingListBaseUrlEnabled { get { return mailingListBaseUrlEnabled; } set { mailingListBaseUrlEnabled = value; } }
		/// <summary>The host of the mailing lists' links (the store's MailingListBaseUrl).</summary>
		public string MailingListHostHeader { get { return mailingListHostHeader; } set { mailingListHostHeader = value; } }
		// Carried for the web's settings pages; the mail store has no place for them yet, except the
		// footer.
		public bool enableAliasesInGAL;
		public bool enableMailingListsInGAL;
		public global::ZallaLio.Config.GlobalSettings.FooterSettings footerSettings = new global::ZallaLio.Config.GlobalSettings.FooterSettings();
		public string ldapDomain = "";
		public bool EnableAliasesInGAL { get { return enableAliasesInGAL; } set { enableAliasesInGAL = value; } }
		public bool EnableMailingListsInGAL { get { return enableMailingListsInGAL; } set { enableMailingListsInGAL = value; } }
		public global::ZallaLio.Config.GlobalSettings.FooterSettings FooterSettings { get { return footerSettings; } set { footerSettings = value; } }
		public string LDAPDomain { get { return ldapDomain; } set { ldapDomain = value; } }
		/// <summary>The domain's business hours (of its calendar settings, ToDictionary by day).</summary>
		public global::ZallaLio.Config.Calendaring.CalendarSettings businessHours = new global::ZallaLio.Config.Calendaring.CalendarSettings();
		public global::ZallaLio.Config.Calendaring.CalendarSettings BusinessHours { get { return businessHours; } set { businessHours = value; } }
		/// <summary>The skin overrides; the mail store does not keep them yet.</summary>
		public ThemeSettings theme = new ThemeSettings();
		public ThemeSettings Theme { get { return theme; } set { theme = value; } }
	}
}
