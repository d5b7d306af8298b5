using System;
using System.Collections.Generic;
using ZallaLio.Config;
using ZallaLio.Config.AutoClean;
using ZallaLio.Config.ContentFilters;
using ZallaLio.Config.Delivery;
using ZallaLio.Config.Security;
using ZallaLio.Config.Signatures;
using ZallaLio.Config.Spam;
using EvbeDex.Events;
using EvbeDex.ZallaLio.Dk;
using EvbeDex.ZallaLio.MailStore.Signatures;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// The settings of one domain, saved by Domain.SaveSettings to domainConfig.xml and read back by
	/// Domain.LoadSettings. Field values here are those of Domain.Clear.
	/// </summary>
	public class DomainSettings
	{
		/// <summary>
		/// The defaults for new domains, copied from the global settings by Mailman.
		/// </summary>
		public static DomainSettings defaultSettings = new DomainSettings();

		public bool activeDirectoryIntegration;
		public bool allowSkinSettingForUsers;
		public bool allowUnlimitedAutoResponders;
		public bool allowUsersToOverridePrimarySignature = true;
		public int altSmtpPort;
		public bool altSmtpPortEnabled;
		public bool autoCleanAllowUserOverride = true;
		public AutoCleanSetting[] autoCleanDomainSettings = new AutoCleanSetting[] { };
		public bool autoCleanOverrideActive;
		public List<AlertProfile> alertProfiles = new List<AlertProfile>();
		public bool bypassForwardBlackList;
		public bool bypassGreyListing;
		public CatchAllRestrictionLevel caRestrictionLevel;
		public string catchAll = "";
		public ContentFilterGroup[] contentFilterGroups = new ContentFilterGroup[] { };
		public string defaultSkin = "";
		public bool DisableMailingListDeliveryEnabled = true;
		public int DisableMailingListDeliveryAfterXBounces = 5;
		public global::ZallaLio.Config.Spam.DK_Settings dkSettings = new global::ZallaLio.Config.Spam.DK_Settings();
		public global::ZallaLio.Config.Spam.DK_Settings dkimSettings = new global::ZallaLio.Config.Spam.DK_Settings();
		public DK_DomainInfo domainKeysSettings = new DK_DomainInfo();
		public string domainUrl = "";
		public EmailWhitelist emailWhitelist = new EmailWhitelist();
		public bool enableDkimSigning_DA;
		public bool enableDomainKeySigning_DA;
		public bool enableDomainUserServiceControl;
		public bool enableEmailReports;
		public bool enableIMAPRetrieval;
		public bool enableMailSigning;
		public bool enablePopRetrieval;
		public List<string> eventGroups = new List<string>();
		public int imapPort;
		public bool isEnabled = true;
		public bool isSmtpAuthRequired;
		public bool ldapDisallowOptOut;
		public int ldapPort;
		public string listCommandAddress = "stserv";
		public long mailingListDbVersion;
		public string MailingListBaseUrl = string.Empty;
		public bool MailingListBaseUrlEnabled;
		public string mainDomainAdmin = "";
		public int maxAliases;
		public int maxBouncesReceivedPerHour;
		public bool maxBouncesReceivedPerHourEnabled;
		public int maxDomainAliases;
		public int maxImapRetrievalAccounts;
		public int maxLists;
		public int maxMailboxSize;
		public int maxMessageSize;
		public int maxMessages;
		public int maxMessagesPerHour;
		public bool maxMessagesPerHourEnabled;
		public int maxPopRetrievalAccounts;
		public int maxRecipients;
		public int maxSize;
		public int maxSmtpOutBandwidthPerHour;
		public bool maxSmtpOutBandwidthPerHourEnabled;
		public int maxUsers;
		public int messagePriority;
		public bool messagePriorityEnabled;
		public int messagePriority_AutoResponderPriority;
		public bool messagePriority_AutoResponderPriorityEnabled;
		public int messagePriority_BouncePriority;
		public bool messagePriority_BouncePriorityEnabled;
		public int messagePriority_CustomRetry1Number;
		public int messagePriority_CustomRetry1Priority;
		public bool messagePriority_CustomRetry1PriorityEnabled;
		public int messagePriority_CustomRetry2Number;
		public int messagePriority_CustomRetry2Priority;
		public bool messagePriority_CustomRetry2PriorityEnabled;
		public int messagePriority_EmailReportPriority;
		public bool messagePriority_EmailReportPriorityEnabled;
		public int messagePriority_EventEmailPriority;
		public bool messagePriority_EventEmailPriorityEnabled;
		public int messagePriority_MailingListPriority;
		public bool messagePriority_MailingListPriorityEnabled;
		public int messagePriority_SizeThreshold;
		public bool messagePriority_SizeThresholdEnabled;
		public int messagePriority_SizeThresholdPriority;
		public DefaultUserSettings NewUserDefaultSettings;
		public bool overrideRedirect;
		public int popPort;
		public DateTime popupAlertTimeUTC = DateTime.UtcNow;
		public List<PopupAlertItem> popupAlerts = new List<PopupAlertItem>();
		public string primarySignatureGuid = "";
		public bool publicAvailability;
		public bool redirectOnLogout;
		public bool reloadAllUsers;
		public List<int> restrictedEvents = new List<int>();
		public string serverIP = "";
		public bool sharedCalendars = true;
		public bool sharedContacts = true;
		public bool sharedFolders = true;
		public bool sharedGlobalAddressList = true;
		public bool sharedNotes = true;
		public bool sharedTasks = true;
		public bool showCalendar;
		public bool showContacts;
		public bool showContentFilteringMenu;
		public bool showDomainAliasMenu;
		public bool showDomainReports;
		public bool showListMenu;
		public bool showIMMenu;
		public bool enableFileStorage;
		public bool enableGoogleDriveIntegration;
		public bool showNotes;
		public bool showSpamMenu;
		public bool showTasks;
		public bool showUserReports;
		public SignatureCollection signatureCollection = new SignatureCollection();
		public SignatureMap[] signatureMappings = new SignatureMap[] { };
		public int smtpPort;
		public int spamCheckBayesianFilteringWeight = 10;
		public bool spamCheckOverrideActive;
		public int spamCheckReverseDNSWeight = 10;
		public SpamFilter[] spamFilters = new SpamFilter[] { };
		public RelayForwardSpamType spamForwardOption = RelayForwardSpamType.None;
		public bool spamForwardOverrideActive;
		public ContentFilterAction2 spamLevelHighAction = new ContentFilterAction2(false, "None", "");
		public int spamLevelHighWeight = 30;
		public ContentFilterAction2 spamLevelLowAction = new ContentFilterAction2(false, "None", "");
		public int spamLevelLowWeight = 10;
		public ContentFilterAction2 spamLevelMedAction = new ContentFilterAction2(false, "None", "");
		public int spamLevelMedWeight = 20;
		public RelayForwardSpamType spamRelayOption = RelayForwardSpamType.Low;
		public bool spamRelayOverrideActive;
		public global::ZallaLio.Config.Spam.SPF_Settings spfSettings = new global::ZallaLio.Config.Spam.SPF_Settings();
		public SyncToolLicense[] syncLicense = new SyncToolLicense[0];
		public bool syncML;
		/// <summary>Exchange Web Services for the domain's users (the web's EWS entry checks it).</summary>
		public bool enableEWS;
		/// <summary>The domain's own footer for outgoing messages (the domain admin's footer page).</summary>
		public global::ZallaLio.Config.GlobalSettings.FooterSettings footerSettings = new global::ZallaLio.Config.GlobalSettings.FooterSettings();
	}
}
