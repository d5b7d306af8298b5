using System;

namespace ZallaLio.RemoteInterface.DataClasses
{
	/// <summary>
	/// A domain as the service lists it: its name, folder, ports and limits.
	/// </summary>
	[Serializable]
	public class DomainData
	{
		/// <summary> The data of no domain, which readers get when a call fails. </summary>
		public static readonly DomainData Empty = new DomainData();

		public string name = "";
		public string path = "";
		public string serverIP = "";
		public string listCommandAddress = "";
		public string catchAll = "";
		public int smtpPort;
		public int altSmtpPort;
		public int popPort;
		public int imapPort;
		public int LDAP_Port;
		public int maxSize;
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

		public bool IsEnabled
		{
			get { return isEnabled; }
			set { isEnabled = value; }
		}

		public DomainData()
		{
		}

		public DomainData(string name)
		{
			this.name = name;
		}

		public DomainData(string name, string path)
		{
			this.name = name;
			this.path = path;
		}
	}
}
