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
		public bool isEnabled;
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
		public bool enableDomainHistory;
		public bool EnableFileStorage;
		public SpamCheckData[] spamChecks = new SpamCheckData[0];
		public SpamIp4rLookupData[] ip4rLookups = new SpamIp4rLookupData[0];
		public SyncToolLicense[] syncLicense = new SyncToolLicense[0];
	}
}
