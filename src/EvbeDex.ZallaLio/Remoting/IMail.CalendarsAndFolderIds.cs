using System;
using System.Collections.Generic;
using ZallaLio.RemoteInterface.DataClasses;

namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// Members the newer web wrapper (RenbeRix.HelperClasses.RemoteWrapper) calls.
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
		global::ZallaLio.Config.Messages.AttachmentData[] GetAttachmentInfo(string sessionStr, string email, string folder, uint uid);
		DateTime GetLastModifiedUtc(string sessionStr, string email, string folderPath);
		string RestoreFolder(string sessionStr, string email, string folder, bool recursive);

		global::ZallaLio.Common.Config.Spam.SelfBlacklistCheckResult[] GetSelfBlacklistCheckResults(string sessionStr);
		void GetUpdatedSelfBlacklistResults(string sessionStr);

		bool SpamSettingsUpload(string sessionStr, byte[] data);
		byte[] SpamSettingsDownload(string sessionStr);

		Dictionary<string, string> GetFolderPathsForAllIds(string sessionStr, string email);
		string GetFolderPathFromID(string sessionStr, string email, string id);
		Folder GetFolderFromID(string sessionStr, string email, string id);
		string[] GetAllFolderIds(string sessionStr, string email);
		void RemoveFolderIDEntry(string sessionStr, string email, string folderPath);
		void UpdateFolderIDEntry(string sessionStr, string email, string folderPath, string newFolderName);
		void UpdateFolderIDPath(string sessionStr, string email, string folderPath, string newPath);
		string AddFolderIDEntry(string sessionStr, string email, string folderPath);
		string GetFolderID(string sessionStr, string email, string folderPath);

		void AddWebDAVLog(string sessionStr, string emailAddress, string sessionId, string text, int logLevel);
		ThemeSettings GetSystemTheme(string sessionStr);
		void SetSystemTheme(string sessionStr, ThemeSettings theme);
	}
}
