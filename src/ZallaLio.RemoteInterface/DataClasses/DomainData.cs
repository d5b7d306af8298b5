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

		public int userCount;
		public int aliasCount;
		public int listCount;
		/// <summary>Bytes the domain's folder takes.</summary>
		public long size;
		/// <summary>The mail store keeps no file storage, change time or status text of a domain yet.</summary>
		public long fileStorageSizeMb;
		public DateTime lastChanged = DateTime.MinValue;
		public string status = "";

		public string Name { get { return name; } set { name = value; } }
		public string Path { get { return path; } set { path = value; } }
		public int UserCount { get { return userCount; } set { userCount = value; } }
		public int AliasCount { get { return aliasCount; } set { aliasCount = value; } }
		public int ListCount { get { return listCount; } set { listCount = value; } }
		public int domainAliasCount;
		public int DomainAliasCount { get { return domainAliasCount; } set { domainAliasCount = value; } }
		public long Size { get { return size; } set { size = value; } }
		public long SizeMb { get { return size / (1024 * 1024); } }
		public long FileStorageSizeMb { get { return fileStorageSizeMb; } set { fileStorageSizeMb = value; } }
		/// <summary>Bytes of the domain's file storage.</summary>
		public long FileStorageSize { get { return fileStorageSizeMb * 1024 * 1024; } }
		public DateTime LastChanged { get { return lastChanged; } set { lastChanged = value; } }
		public string Status { get { return status; } set { status = value; } }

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
