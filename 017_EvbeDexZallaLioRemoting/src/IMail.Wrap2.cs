using System;
using System.Collections.Generic;
using ZallaLio.RemoteInterface.DataClasses;

namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// Members the newer web wrapper (RenbeRix.HelperClasses.RemoteWrapper .4 to .9) calls.
	/// </summary>
	public partial interface IMail
	{
		void AddMailListSubscriberWithOptInCheck(string emailAddress, string listName, string domainName);
		void UnsubscribeSubscribersFromListViaPublicInterface(string emailAddress, string listName, string domainName);

		void SetMailListSubscribers2(string sessionStr, string listAddress, string[] subscribers, global::ZallaLio.Config.MailingLists.ListSubscriberType listSubscriberType);
		void SetMailListDigestSubscribers2(string sessionStr, string listAddress, string[] subscribers, global::ZallaLio.Config.MailingLists.ListSubscriberType listSubscriberType);

		void AddFolder(string sessionStr, string email, string folderName, bool ignoreEvent);
		void DeleteFolder(string sessionStr, string email, string folderName, bool ignoreEvent);
		void UpdateCalendarEvents(string sessionStr, string domainName, string userName, string calendarName, global::ZallaLio.Config.Calendaring.CalendarData data, string source, bool isDomainResource);

		global::ZallaLio.Config.MailingLists.ListSubscriberGridInfo GetPagedMailListSubscribersForGrid(string sessionStr, string domainName, int startIndex, int endIndex, string orderBy, int filterByListId, string listType, string searchString);

		void EditDomainAlias(string sessionStr, string oldName, string newName, string domainName, bool verifyMx);

		Dictionary<string, ContactData> GetSpecificAddressBookContacts(string sessionStr, string email, List<string> ids);
		List<string> GetAddressBookModifications(string sessionStr, string email, DateTime timeSince);
		void GetDomainAddressBookUsersOnly(string session, string domain, out ContactData[] contacts, out ContactGroupData[] groups);

		Dictionary<string, global::ZallaLio.Config.Calendaring.CalendarEventData> GetSpecificCalendarEvents(string sessionStr, string domainName, string userName, string calendarName, List<string> ids);
		bool RemoveUsersCalendar(string sessionStr, string domainName, string userName, string calendarName);
		DateTime GetLastServiceSideCalendarUpdateUtc(string sessionStr, string domainName, string userName);

		void AddCalPropertyCache(string sessionStr, string userKey, string propertyName, string propertyValue);
		string GetCalPropertyCacheItem(string sessionStr, string userKey, string propertyName);

		MessageInfo[] SearchMailbox(string sessionStr, string email, string folder, global::ZallaLio.Config.Searching.EmailSearchQuery query, int startIndex, int endIndex, out int totalCount);
		DateTime GetLastModifiedUtc(string sessionStr, string email, string folderPath);
		string RestoreFolder(string sessionStr, string email, string folder, bool recursive);

		global::ZallaLio.Common.Config.Spam.SelfBlacklistCheckResult[] GetSelfBlacklistCheckResults(string sessionStr);
		void GetUpdatedSelfBlacklistResults(string sessionStr);

		bool SpamSettingsUpload(string sessionStr, byte[] data);
		byte[] SpamSettingsDownload(string sessionStr);

		List<ToastNotification> GetToastNotifications(string sessionStr);
		AliasData GetDisposableAlias(UserData usr, string sessionStr, string domainName);

		bool CheckExchangeWebServicesSync(string sessionStr, string email, out DateTime ewsLastSync);
		void DeleteEWSSync(string sessionStr, string email);
		void OnDeletedNoteEWS(string sessionStr, string email, string guid);
		void OnDeletedTaskEWS(string sessionStr, string email, string guid);
		void OnDeletedAppointmentsEWS(string sessionStr, string email, List<string> guids);
		void OnDeletedContactsEWS(string sessionStr, string email, List<string> guids);
		List<global::ZallaLio.Common.RemoteInterface.DataClasses.EWS.EWSContactTaskDeletion> GetEWSNoteDeletions(string sessionStr, string email, DateTime syncState);
		List<global::ZallaLio.Common.RemoteInterface.DataClasses.EWS.EWSContactTaskDeletion> GetEWSAppointmentDeletions(string sessionStr, string email, DateTime syncState);
		List<global::ZallaLio.Common.RemoteInterface.DataClasses.EWS.EWSContactTaskDeletion> GetEWSContactDeletions(string sessionStr, string email, DateTime syncState);
		List<global::ZallaLio.Common.RemoteInterface.DataClasses.EWS.EWSContactTaskDeletion> GetEWSTaskDeletions(string sessionStr, string email, DateTime syncState);
		List<global::ZallaLio.Common.RemoteInterface.DataClasses.EWS.EWSFolderModification> GetEWSFolderEvents(string sessionStr, string email, DateTime syncState);
		List<global::ZallaLio.Common.RemoteInterface.DataClasses.EWS.EWSModification> GetModificationEWSMessages(string sessionStr, string email, DateTime timeSince);
		string[] GetEWSSubscriptionFolders(string sessionStr, string email, string subscriptionID);
		string SubscribeEWSEvents(string sessionStr, string email, string[] folderIDs, int eventFlags, int timeout);
		bool UnsubscribeEWSEvents(string sessionStr, string email, string subscriptionID);

		Dictionary<string, string> GetFolderPathsForAllIds(string sessionStr, string email);
		string GetFolderPathFromID(string sessionStr, string email, string id);
		Folder GetFolderFromID(string sessionStr, string email, string id);
		string[] GetAllFolderIds(string sessionStr, string email);
		void RemoveFolderIDEntry(string sessionStr, string email, string folderPath);
		void UpdateFolderIDEntry(string sessionStr, string email, string folderPath, string newFolderName);
		void UpdateFolderIDPath(string sessionStr, string email, string folderPath, string newPath);
		string AddFolderIDEntry(string sessionStr, string email, string folderPath);
		string GetFolderID(string sessionStr, string email, string folderPath);

		global::ZallaLio.Config.DomainResourceData[] GetDomainResources(UserData usr, string domain);
		global::ZallaLio.Config.DomainResourceData GetDomainResource(UserData usr, string domain, string id);
		global::ZallaLio.RemoteInterface.Sharing.ShareUser[] GetDomainResourceShares(UserData usr, string domain, string shareID);
		global::ZallaLio.RemoteInterface.Sharing.ShareUser GetDomainResourceShareUser(UserData usr, string domain, string shareID, string shareUserID, bool shareUserIsGroup);
		global::ZallaLio.Config.Calendaring.CalendarData GetDomainResourceCalendarData(UserData usr, string id);
		global::ZallaLio.RemoteInterface.Sharing.ShareConnectorData[] GetRoomsAvailableToUser(UserData usr, string domain);
		void CreateDomainResource(UserData usr, global::ZallaLio.RemoteInterface.Sharing.SharingItem item, string name, bool isCalendarRoom, out string itemID);
		void ShareDomainResource(UserData usr, global::ZallaLio.RemoteInterface.Sharing.SharingItem sharingItem, string shareID, global::ZallaLio.RemoteInterface.Sharing.ShareUser[] shareusers);
		void RemoveDomainResourceShareUser(UserData usr, string domain, string shareID, bool shareuserIsUserGroup, string shareuserID);
		void DeleteDomainResource(UserData usr, string domain, string id);
		void RenameDomainResource(UserData usr, string id, string name);

		void AddWebDAVLog(string sessionStr, string emailAddress, string sessionId, string text, int logLevel);
		ThemeSettings GetSystemTheme(string sessionStr);
		void SetSystemTheme(string sessionStr, ThemeSettings theme);
	}
}
