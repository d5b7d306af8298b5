using System;
using System.Collections;
using System.Collections.Generic;
using EvbeDex.ZallaLio.MailStore;
using ZallaLio.Config.MailingLists;
using ZallaLio.RemoteInterface.DataClasses;
using DataClasses = ZallaLio.RemoteInterface.DataClasses;
using Sharing = ZallaLio.RemoteInterface.Sharing;
using LastLoginUser = ZallaLio.RemoteInterface.DataClasses.LastLoginUser;
using PriorityOverride = ZallaLio.RemoteInterface.DataClasses.PriorityOverride;
using RSSData = ZallaLio.RemoteInterface.DataClasses.RSSData;
using ServerType = ZallaLio.RemoteInterface.DataClasses.ServerType;
using SyncMLDevice = ZallaLio.RemoteInterface.DataClasses.SyncMLDevice;
using UserGroup = ZallaLio.RemoteInterface.DataClasses.UserGroup;
using UserGroupCollection = ZallaLio.RemoteInterface.DataClasses.UserGroupCollection;
using UserSettings = ZallaLio.RemoteInterface.DataClasses.UserSettings;

namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// The service's remoting object for mail data, reached by RemoteMail at tcp://HOST:17001/Mail
	/// or ipc://ZallaLio/Mail. Login gives the session string (in UserData) that most calls
	/// take first.
	/// </summary>
	public partial interface IMail
	{
		void AddUser(string sessionStr, string domainName, UserData userData);
		SystemAdminQuickStats GetSystemAdminQuickStats(string sessionStr);
		void UpdateUser(string sessionStr, string email, UserData userData);
		MessageInfo GetMessageInfo(string sessionStr, string emailAddress, string folder, uint uid);
		string SearchLogFile(string sessionStr, DateTime day, string type, string searchstring, bool related);
		byte[] GetLogFile(string sessionStr, DateTime day, string type);
		FolderInfo GetFolderInfo(string sessionStr, string emailAddress, string folder);
		Folder GetFolder(string sessionStr, string emailAddress, string folder);
		void DeleteUser(string sessionStr, string domainName, string userName);
		UserData GetUser(string sessionStr, string email);
		LastLoginUser[] GetLastLoginTimes(string sessionStr, DateTime start);
		UserData GetPrimaryDomainAdmin(string sessionStr, string domainName);
		UserSettings GetNewUserDefaultSettings(string sessionStr, string domainName);
		void SetPrimaryDomainAdmin(string sessionStr, string domainName, string adminUserName);
		void SetPassword(string sessionStr, string email, string oldPassword, string newPassword);
		void SetSecurityLevel(string sessionStr, string email, SecurityFlagsData securityFlagsData);
		string GetDefaultDomainPath(string sessionStr, string domainName);
		void AddDomain(string sessionStr, DomainData domainData);
		void DeleteDomain(string sessionStr, string name, bool deleteFiles);
		DomainData GetDomain(string sessionStr, string name);
		void RenameDomain(string sessionStr, string oldName, string newName);
		void UpdateDomain(string sessionStr, string domainName, DomainData data);
		void UpdateDomain(string sessionStr, string domainName, UserSettings newUserDefaults);
		void ReloadDomain(string sessionStr, string name);
		void AddToActivationLog(string sessionStr, string activationOperation);
		bool TestRemoting();
		void LoadDomain(string sessionStr, string name);
		DomainAliasData[] GetDomainAliases(string sessionStr, string domainName);
		DomainAliasData[] GetDomainAliases(string sessionStr);
		void AddDomainAlias(string sessionStr, string aliasName, string domainName, bool checkMx);
		void DeleteDomainAlias(string sessionStr, string aliasName);
		DomainData[] ListDomains(string sessionStr);
		DomainData[] ListDomains(string sessionStr, string searchStr);
		UserData[] ListUsers(string sessionStr, string domainName);
		UserData[] ListUsers(string sessionStr, string domainName, string searchStr);
		UserData Login(string initializationStr, byte[] email, byte[] password, bool recordLogin, bool isImpersonationLogin);
		Folder[] ListFolders(string sessionStr, string email, bool recursive);
		void AddFolder(string sessionStr, string email, string folderName);
		void DeleteFolder(string sessionStr, string email, string folderName);
		void RenameFolder(string sessionStr, string email, string folderName, string newFolderName);
		MessageInfo[] GetRecentMessageListing(string sessionStr, string email, string folderName);
		MessageListing GetMessageListing(string sessionStr, string email, string folderName);
		MessageListing GetMessageListing(string sessionStr, string email, string folderName, MessageSortType sortBy, bool sortAscending);
		List<uint> GetMessageUIDs(string sessionStr, string email, string ownerEmail, string folderName, uint startUID, uint endUID, bool all, MessageSortType sortBy, bool sortAscending);
		MessageListing GetMessageListing(string sessionStr, string email, string ownerEmail, string folderName, int startIndex, int count, MessageSortType sortBy, bool sortAscending);
		CenteredMessageListing GetMessageListing(string sessionStr, string emailAddress, string folderName, uint startingUID, int back, int forward, MessageSortType sortBy, bool sortAscending);
		void ExpungeMessages(string sessionStr, string email, string folderName);
		void UpdateBayesianStatistics(string sessionStr);
		void ReportHam(string sessionStr, string emailAddress, string folderName, uint uid);
		void ReportSpam(string sessionStr, string emailAddress, string folderName, uint uid);
		void ReportHam(string sessionStr, string emailAddress, string folderName, uint[] uid);
		void ReportSpam(string sessionStr, string emailAddress, string folderName, uint[] uid);
		void MoveMessagesToDeletedItems(string sessionStr, string email, string folder);
		void StoreMessageFlags(string sessionStr, string email, string folderName, uint uid, MessageFlagsUpdateData messageFlags);
		void StoreMessageFlags(string sessionStr, string email, string folderName, uint[] uid, MessageFlagsUpdateData messageFlags);
		List<ActiveSync.EmailMessageInfo> GetEmailMessagesForActiveSync(string sessionStr, string ownerEmail, ActiveSync.ActiveSyncFolder folder, ActiveSync.FilterType filterType, out uint lastFilteredUid);
		global::ZallaLio.Config.Messages.MessageData GetMessage(string sessionStr, string email, string folderName, uint uid, bool markUnread);
		string GetFullMessageText(string sessionStr, string emailAddress, string folderName, uint messageUid);
		MailboxInformation GetMailboxInformation(string sessionStr, string email);
		void CopyMessage(string sessionStr, string sourceOwnerEmail, string sourceFolder, string destOwnerEmail, string destFolder, uint messageID);
		void CopyMessage(string sessionStr, string sourceOwnerEmail, string sourceFolder, string destOwnerEmail, string destFolder, uint messageID, out uint newUid);
		void CopyMessage(string sessionStr, string sourceOwnerEmail, string sourceFolder, string destOwnerEmail, string destFolder, uint[] messageID);
		global::ZallaLio.Config.Messages.MessagePartData GetMessagePart(string sessionStr, string email, string folderName, uint uid, int partID);
		void SendEmailToUsers(string sessionStr, string recipientType, string from, string recipient, string toHeader, string subject, string messageText, bool html);
		void SendReminder(string sessionStr, string recipientType, string recipient, string subject, string messageText);
		void SendMessage(string sessionStr, global::ZallaLio.Config.Messages.SendMessageArgs sendArgs, string messageText);
		void SendMessage(string sessionStr, string email, string[] recipientsArr, string messageText);
		void SendMessageForSysAdmin(string sessionStr, string fromAddress, string[] recipientsArr, string messageText);
		uint SaveDraftMessage(string sessionStr, string emailAddress, string messageText);
		MailboxForwardList GetForwardList(string sessionStr, string emailAddress);
		void SetForwardList(string sessionStr, string emailAddress, MailboxForwardList forwardList);
		string[] GetUsersCategories(string sessionStr, string email);
		void SetUsersCategories(string sessionStr, string email, string[] categories);
		PriorityOverride[] GetPriorityOverrides(string sessionStr);
		PriorityOverride GetPriorityOverride(string sessionStr, string address);
		void AddPriorityOverride(string sessionStr, PriorityOverride priorityOverride);
		void UpdatePriorityOverride(string sessionStr, PriorityOverride priorityOverride);
		void RemovePriorityOverride(string sessionStr, string address);
		NoteData[] GetNotes(string sessionStr, string email);
		NoteData GetNote(string sessionStr, string email, string noteGuid);
		void AddNote(string sessionStr, string email, NoteData note);
		void UpdateNote(string sessionStr, string email, NoteData note);
		void RemoveNote(string sessionStr, string email, string noteGuid);
		void DeleteActiveSyncDevice(string sessionStr, string domainName, string userName, string deviceName);
		void DeleteSyncMLDevice(string sessionStr, string domainName, string userName, string deviceName);
		void SetSyncMLDevice(string sessionStr, string domainName, string userName, string deviceName, SyncMLDevice device);
		void AddSyncMLLog(string sessionStr, string emailAddress, SyncMLDevice device, string text, int logLevel);
		void AddActiveSyncLog(string sessionStr, string emailAddress, string device, string text, int logLevel);
		ActiveSync.Storage.ActiveSyncDevice GetActiveSyncDevice(string sessionStr, string domainName, string userName, string deviceName);
		void SetActiveSyncDevice(string sessionStr, string domainName, string userName, string deviceName, ActiveSync.Storage.ActiveSyncDevice device);
		List<ActiveSync.PingResponse> GetActiveSyncPingResponses(string sessionStr);
		void RegisterActiveSyncPingRequest(string sessionStr, ActiveSync.PingRequest request);
		SyncMLDevice GetSyncMLDevice(string sessionStr, string domainName, string userName, string deviceName);
		SyncMLDevice[] GetSyncMLDevices(string sessionStr, string domainName, string userName);
		ActiveSync.Storage.ActiveSyncDevice[] GetActiveSyncDevices(string sessionStr, string domainName, string userName);
		global::ZallaLio.Config.Calendaring.CalendarData GetCalendarEvents(string sessionStr, string domainName, string userName, string calendarName);
		void UpdateCalendarEvents(string sessionStr, string domainName, string userName, string calendarName, global::ZallaLio.Config.Calendaring.CalendarData data);
		TaskData GetTasks(string sessionStr, string domainName, string userName, string taskName);
		void UpdateTasks(string sessionStr, string domainName, string userName, string taskName, TaskData data);
		RSSData GetRSSFeeds(string sessionStr, string domainName, string userName);
		void UpdateRSSFeeds(string sessionStr, string domainName, string userName, RSSData data);
		void UpdateCalendarLookupData(global::ZallaLio.Config.Calendaring.CalendarLookupData cld);
		void AddCalendarLookupData(string sessionStr, global::ZallaLio.Config.Calendaring.CalendarLookupData cld);
		global::ZallaLio.Config.Calendaring.CalendarLookupData GetCalendarLookupData(string lookupGuid);
		global::ZallaLio.Config.Calendaring.CalendarLookupData[] GetCalendarLookupDataByUser(string sessionStr, string emailAddress);
		RSSData GetMainRSSFeeds();
		void UpdateMainRSSFeeds(RSSData data);
		AliasData GetAlias(string sessionStr, string domainName, string forwardName);
		void AddAlias(string sessionStr, string domainName, AliasData aliasData);
		void DeleteAlias(string sessionStr, string domainName, string forwardName);
		void UpdateAlias(string sessionStr, string domainName, AliasData aliasData);
		ArrayList GetAliasList(string sessionStr, string domainName);
		UserMailSettingsData GetUsersMailSettings(string sessionStr, string email);
		void SetUsersMailSettings(string sessionStr, string email, UserMailSettingsData settings);
		List<EvbeDex.Events.Event> GetEventsByCategory(string sessionStr, string domain, string category);
		Dictionary<int, EvbeDex.Events.Event> GetEventList(string sessionStr);
		EvbeDex.Events.Event GetEventByGuid(string sessionStr, string guid);
		void AddUserAlertProfile(string sessionStr, string email, EvbeDex.Events.AlertProfile profile);
		void UpdateUserAlertProfile(string sessionStr, string email, EvbeDex.Events.AlertProfile profile);
		void RemoveUserAlertProfile(string sessionStr, string email, string profileGuid);
		List<EvbeDex.Events.AlertProfile> GetUserAlertProfiles(string sessionStr, string email);
		EvbeDex.Events.AlertProfile GetUserAlertProfile(string sessionStr, string email, string profileGuid);
		void AddDomainAlertProfile(string sessionStr, string domain, EvbeDex.Events.AlertProfile profile);
		void UpdateDomainAlertProfile(string sessionStr, string domain, EvbeDex.Events.AlertProfile profile);
		void RemoveDomainAlertProfile(string sessionStr, string domain, string profileGuid);
		List<EvbeDex.Events.AlertProfile> GetDomainAlertProfiles(string sessionStr, string domain);
		EvbeDex.Events.AlertProfile GetDomainAlertProfile(string sessionStr, string domain, string profileGuid);
		void AddSystemAlertProfile(string sessionStr, EvbeDex.Events.AlertProfile profile);
		void UpdateSystemAlertProfile(string sessionStr, EvbeDex.Events.AlertProfile profile);
		void RemoveSystemAlertProfile(string sessionStr, string profileGuid);
		List<EvbeDex.Events.AlertProfile> GetSystemAlertProfiles(string sessionStr);
		EvbeDex.Events.AlertProfile GetSystemAlertProfile(string sessionStr, string profileGuid);
		void AddEventHook(string sessionStr, EvbeDex.Events.EventHook hook);
		void RemoveEventHook(string sessionStr, string guid);
		List<EvbeDex.Events.EventHook> GetEventHooksByOwner(string sessionStr, string owner);
		EvbeDex.Events.EventHook GetEventHookByGuid(string sessionStr, string guid);
		List<string> GetEventCategories(string sessionStr, string domain, bool systemLevel, bool domainLevel, bool userLevel);
		List<string> GetDomainsEventGroups(string sessionStr, string domain);
		void SetDomainsEventGroups(string sessionStr, string domain, List<string> eventGroups);
		List<string> GetSystemEventGroups(string sessionStr);
		void SetSystemEventGroups(string sessionStr, List<string> eventGroups);
		Dictionary<string, int> CheckForActiveAlerts(string sessionStr, List<string> addresses);
		List<string> GetUsersEventGroups(string sessionStr, string email);
		void SetUsersEventGroups(string sessionStr, string email, List<string> eventGroups);
		List<EvbeDex.Events.PopupAlertItem> GetUsersPopupAlerts(string sessionStr, string email);
		void SetUsersPopupAlerts(string sessionStr, string email, List<EvbeDex.Events.PopupAlertItem> popupAlerts);
		List<EvbeDex.Events.PopupAlertItem> GetDomainsPopupAlerts(string sessionStr, string domain);
		void SetDomainsPopupAlerts(string sessionStr, string domain, List<EvbeDex.Events.PopupAlertItem> popupAlerts);
		List<EvbeDex.Events.PopupAlertItem> GetSystemPopupAlerts(string sessionStr);
		void SetSystemPopupAlerts(string sessionStr, List<EvbeDex.Events.PopupAlertItem> popupAlerts);
		global::ZallaLio.Config.ContentFilters.ContentFilterGroup[] GetUserContentFilters(string sessionStr, string emailAddress);
		void SetUserContentFilters(string sessionStr, string emailAddress, global::ZallaLio.Config.ContentFilters.ContentFilterGroup[] filterGroups);
		global::ZallaLio.Config.UserSettings.AutoResponder GetUsersAutoResponseSettings(string sessionStr, string email);
		void SetUsersAutoResponseSettings(string sessionStr, string email, global::ZallaLio.Config.UserSettings.AutoResponder responseData);
		global::ZallaLio.Config.MailRetrieval.ImapAccountConfig[] GetUsersImapAccounts(string sessionStr, string email);
		void RetrieveImapMessages(string sessionStr, string email, string imapAccountGuid);
		bool TestImapConnection(string sessionStr, string email, global::ZallaLio.Config.MailRetrieval.ImapAccountConfig imapAccount);
		global::ZallaLio.Config.MailRetrieval.ImapAccountConfig GetUsersImapAccount(string sessionStr, string email, string guid);
		void AddUserImapAccount(string sessionStr, string email, global::ZallaLio.Config.MailRetrieval.ImapAccountConfig imapAccount);
		void UpdateUserImapAccount(string sessionStr, string email, global::ZallaLio.Config.MailRetrieval.ImapAccountConfig imapAccount);
		void RemoveUsersImapAccount(string sessionStr, string email, string popAccountGuid);
		int GetImapRetrievalCountForDomain(string sessionStr, string domainName);
		void DoOneTimeImapRetrieval(string sessionStr, string email, global::ZallaLio.Config.MailRetrieval.ImapAccountConfig imapAccount);
		void DoOneTimeExchangeRetrieval(string sessionStr, string email, global::ZallaLio.Config.MailRetrieval.ExchangeAccountConfig exchangeAccount);
		void DoOneTimeGmailRetrieval(string sessionStr, string email, global::ZallaLio.Config.MailRetrieval.GmailAccountConfig gmailAccount);
		void DoOneTimePopRetrieval(string sessionStr, string email, global::ZallaLio.Config.PopRetrieval.PopAccountConfig popAccount);
		void RetrievePopMessages(string sessionStr, string email, string popAccountGuid);
		bool TestPopConnection(string sessionStr, string email, global::ZallaLio.Config.PopRetrieval.PopAccountConfig popAccount);
		bool TestExchangeWebServiceConnection(string sessionStr, string email, global::ZallaLio.Config.MailRetrieval.ExchangeAccountConfig exchangeAccount);
		bool TestGmailWebServiceConnection(string sessionStr, string email, global::ZallaLio.Config.MailRetrieval.GmailAccountConfig exchangeAccount);
		global::ZallaLio.Config.PopRetrieval.PopAccountConfig[] GetUsersPopAccounts(string sessionStr, string email);
		global::ZallaLio.Config.PopRetrieval.PopAccountConfig GetUsersPopAccount(string sessionStr, string email, string guid);
		void AddUserPopAccount(string sessionStr, string email, global::ZallaLio.Config.PopRetrieval.PopAccountConfig popAccount);
		void UpdateUserPopAccount(string sessionStr, string email, global::ZallaLio.Config.PopRetrieval.PopAccountConfig popAccount);
		void RemoveUsersPopAccount(string sessionStr, string email, string popAccountGuid);
		int GetPopRetrievalCountForDomain(string sessionStr, string domainName);
		global::ZallaLio.Config.SmtpAccount.SmtpAccountConfig[] GetUsersSmtpAccounts(string sessionStr, string email);
		global::ZallaLio.Config.SmtpAccount.SmtpAccountConfig GetUsersSmtpAccount(string sessionStr, string email, string guid);
		void AddUserSmtpAccount(string sessionStr, string email, global::ZallaLio.Config.SmtpAccount.SmtpAccountConfig smtpAccount);
		void UpdateUserSmtpAccount(string sessionStr, string email, global::ZallaLio.Config.SmtpAccount.SmtpAccountConfig smtpAccount);
		void RemoveUsersSmtpAccount(string sessionStr, string email, string smtpAccountGuid);
		global::ZallaLio.Config.SmtpAccount.SmtpAccountTestResult TestSmtpAccount(string sessionStr, global::ZallaLio.Config.SmtpAccount.SmtpAccountConfig smtpAccount);
		global::ZallaLio.Config.Signatures.SignatureConfig[] GetDomainSignatures(string sessionStr, string domainName);
		global::ZallaLio.Config.Signatures.SignatureConfig GetDomainSignature(string sessionStr, string domainName, string guid);
		void AddDomainSignature(string sessionStr, string domainName, global::ZallaLio.Config.Signatures.SignatureConfig signature);
		void UpdateDomainSignature(string sessionStr, string domainName, global::ZallaLio.Config.Signatures.SignatureConfig signature);
		void RemoveDomainSignature(string sessionStr, string domainName, string signatureGuid);
		global::ZallaLio.Config.Signatures.SignatureConfig[] GetUsersSignatures(string sessionStr, string email);
		global::ZallaLio.Config.Signatures.SignatureConfig GetUsersSignature(string sessionStr, string email, string guid);
		void AddUserSignature(string sessionStr, string email, global::ZallaLio.Config.Signatures.SignatureConfig signature);
		void UpdateUserSignature(string sessionStr, string email, global::ZallaLio.Config.Signatures.SignatureConfig signature);
		void RemoveUsersSignature(string sessionStr, string email, string signatureGuid);
		global::ZallaLio.Config.Signatures.SignatureMap[] GetDomainSignatureMappings(string sessionStr, string domainName);
		void SetDomainSignatureMappings(string sessionStr, string domainName, global::ZallaLio.Config.Signatures.SignatureMap[] signatureMappings);
		global::ZallaLio.Config.Signatures.SignatureMap[] GetUserSignatureMappings(string sessionStr, string emailAddress);
		void SetUserSignatureMappings(string sessionStr, string emailAddress, global::ZallaLio.Config.Signatures.SignatureMap[] signatureMappings);

		#region AddressBook Functions
		void GetAddressBook(string session, string email, out ContactData[] contacts, out ContactGroupData[] groups, out ContactGroupData favorites, int startIndex, int endIndex, string category, out int count);
		void GetAddressBook(string session, string email, out ContactData[] contacts, out ContactGroupData[] groups, out ContactGroupData favorites);
		ContactData GetContactFromAddressBook(string sessionStr, string email, string id);
		void DeleteContactFromAddressBook(string sessionStr, string email, string id);
		string AddContactToAddressBook(string sessionStr, string email, ContactData cd);
		void SetAddressBook(string sessionStr, string email, ContactData[] addressBook, ContactGroupData[] groups, ContactGroupData favorites);
		UserData GetUserFromSyncLookupGuid(string lookupGuid);
		global::ZallaLio.Config.StsMapConfig GetStsLinks(string session, string email, string listGuid);
		void UpdateStsMap(string session, string email, string listGuid, global::ZallaLio.Config.StsLink[] linksToUpdate, global::ZallaLio.Config.StsLink[] linksToDelete);
		void DeleteStsMap(string session, string email, string listGuid);
		global::ZallaLio.Config.StsMapConfig GetDomainStsLinks(string session, string domainName, string listGuid);
		void UpdateDomainStsMap(string session, string domainName, string listGuid, global::ZallaLio.Config.StsLink[] linksToUpdate, global::ZallaLio.Config.StsLink[] linksToDelete);
		DataClasses.GALCache GetGAL(string session, string domain);
		void SetGAL(string session, string domain, DataClasses.GALCache dcgc);
		void GetDomainAddressBook(string session, string domain, out ContactData[] contacts, out ContactGroupData[] groups);
		#endregion AddressBook Functions


		#region Mailing List Members
		MailingList AddMailList(string sessionStr, string domainName, MailingList listToAdd);
		void DeleteMailListById(string sessionStr, string domainName, int listId);
		List<SubscriberFieldDefinition> GetMailListSubscriberFieldDefinitions(string sessionStr, string domainName);
		List<ListSubscriber> GetMailListSubscribers(string sessionStr, string domainName, string listAddress);
		List<ListSubscriberForGridDTO> GetPagedMailListSubscribersForGrid(string sessionStr, string domainName, int pageNumber, int numberPerPage, string orderBy, int filterByListId, string listType, int searchBy, string searchString, out long totalItems);
		List<ListSubscriberForGridDTO> GetPagedMailListSubscribersForGrid(string sessionStr, string domainName, int pageNumber, int numberPerPage, string orderBy, int filterByListId, string listType, out long totalItems);
		void DeleteMailListSubscribers(string sessionStr, string domainName, List<int> toDelete);
		SubscriberFieldDefinition GetMailListSubscriberFieldDefinition(string sessionStr, string domainName, int fieldDefinitionId);
		List<MailingListWithSubscriberCountsDTO> GetMailListsWithSubscriberCounts(string sessionStr, string domainName);
		ListSubscriber GetMailListSubscriber(string sessionStr, string domainName, int fieldDefinitionId);
		List<MailingList> GetMailLists(string sessionStr, string domainName, string username, bool isDomainAdmin);
		void ImportMailListSubscribers(string sessionStr, string domainName, List<ListSubscriber> subscribers, string listType, int listId);
		void SaveMailListSubscriberFieldDefinition(string sessionStr, string domainName, SubscriberFieldDefinition fieldDefinition);
		void SaveMailListSubscriberWithDetails(string sessionStr, string domainName, ListSubscriber subscriber, ListSubscriberType subscriberType);
		void ClearBounceCountsForSubscriber(string sessionStr, string domainName, int subscriberId);
		void DeleteMailListSubscriberFieldDefinition(string sessionStr, string domainName, List<int> idsToDelete);
		MailingList GetMailListSettings(string sessionStr, string domainName, string fullListName);
		MailingList GetMailListById(string sessionStr, string domainName, int listId);
		void SetMailList(string sessionStr, string domainName, MailingList settings);
		MailListListingItem[] GetMailListNames(string sessionStr, string domainName);
		void SetMailListSubscribers(string sessionStr, string listAddress, string[] subscribers, ListSubscriberType listSubscriberType);
		void AddMailListSubscribers(string sessionStr, string listAddress, string[] subscribers, ListSubscriberType listSubscriberType);
		void RemoveMailListSubscribers(string sessionStr, string listAddress, string[] subscribers);
		List<ListSubscriber> GetMailListDigestSubscribers(string sessionStr, string domainName, string listAddress);
		void SetMailListDigestSubscribers(string sessionStr, string listAddress, string[] subscribers);
		void AddMailListDigestSubscribers(string sessionStr, string listAddress, string[] subscribers);
		void RemoveMailListDigestSubscribers(string sessionStr, string listAddress, string[] subscribers);
		void SetMailListFile(string sessionStr, string domainName, int listId, SystemMessage toSave);
		SystemMessage GetMailListFile(string sessionStr, string domainName, int listId, SystemMessageType fileType);
		List<ListSubscriber> GetMailListSubscribersByListAndType(string sessionStr, string domain, string listType, int listId);
		void UnsubscribeSubscribersFromList(string sessionStr, string domainName, List<int> subscriberIds, string listType, int listId);
		List<PosterBlacklistEntry> GetMailListBlackListedUsers(string sessionStr, string domainName, int listId);
		List<PosterWhitelistEntry> GetMailListWhiteListedUsers(string sessionStr, string domainName, int listId);
		void DeleteMailListBlackListedUsers(string sessionStr, string domainName, int listId, List<int> idsToDelete);
		void DeleteMailListWhiteListedUsers(string sessionStr, string domainName, int listId, List<int> idsToDelete);
		PosterBlacklistEntry GetMailListBlacklistEntry(string sessionStr, string domainName, int entryId);
		PosterWhitelistEntry GetMailListWhiteListEntry(string sessionStr, string domainName, int entryId);
		void SaveMailListBlackListEntry(string sessionStr, string domainName, PosterBlacklistEntry entry);
		void SaveMailListWhiteListEntry(string sessionStr, string domainName, PosterWhitelistEntry entry);
		void ImportMailListBlacklist(string sessionStr, string domainName, List<PosterBlacklistEntry> blacklist, bool clear);
		void ImportMailListWhitelist(string sessionStr, string domainName, List<PosterWhitelistEntry> whitelist, bool clear);
		string OptInMailingListUser(string domainName, Guid userId, int listId);
		void AddMailListSubscriberWithOptInCheck(string emailAddress, string listName);
		void UnsubscribeSubscribersFromListViaPublicInterface(string emailAddress, string listName);
		void DeleteMailListByName(string sessionStr, string domainName, string listname);
		MailingList GetMailListWithSystemMessages(string sessionStr, string domainName, int listId);
		void ResetMailingListSystemMessages(string sessionStr, string domainName, int listId, List<string> idsToReset);
		SystemMessage GetMailListFileByName(string sessionStr, string domainName, int listId, string messageName);
		void SetMailListFileByName(string sessionStr, string domainName, int listId, string messageName, string messageSubject, string messageValue);
		void DeleteMailListMessageTemplates(string sessionStr, string domainName, string owner, List<int> idsToDelete);
		List<MessageTemplate> GetMessageTemplatesForUser(string sessionStr, string domainName, string ownerUsername);
		MessageTemplate GetMessageTemplateForList(string sessionStr, string domainName, int templateId);
		void SaveMailListTemplate(string sessionStr, string domainName, MessageTemplate toSave);
		MailingList GetMailListByName(string sessionStr, string domainName, string listname);
		string GetMailListParsedMessage(string sessionStr, string domainName, string unparsedSubject, string unparsedMessage, int subscriberId, out string parsedSubject);
		IEnumerable<ListSubscriber> GetMailListSubscribersFilteredByEmailFragment(string sessionStr, string domainName, string emailFragment, int listId);
		List<MessageTemplate> GetAllMessageTemplates(string sessionStr, string domainName);
		List<PosterBlacklistEntry> GetMailListBlackListedUsersByListName(string sessionStr, string domainName, string listAddress);
		List<PosterWhitelistEntry> GetMailListWhiteListedUsersByListName(string sessionStr, string domainName, string listAddress);
		void OptInAllSubscribersToList(string sessionStr, string domainName, int listId);
		void SetMailListWhiteListPosters(string sessionStr, string listAddress, string[] subscribers);
		void SetMailListKillListPosters(string sessionStr, string listAddress, string[] subscribers);
		#endregion


		#region ActiveSync Service Members
		List<string> GetActiveSyncMailboxes(string sessionStr);
		bool IsUserEnabledForActiveSync(string sessionStr, string email);
		bool EnableUserForActiveSync(string sessionStr, string email, bool active);
		#endregion ActiveSync Service Members

		void SetUserHasAlerts(UserData usr, string domain, string name, bool hasAlerts);
		void FlushDNS(string sessionStr);

		#region Global Settings
		global::ZallaLio.Config.GlobalMailSettingsData GetGlobalMailSettings(string sessionStr);
		void SetGlobalMailSettings(string sessionStr, global::ZallaLio.Config.GlobalMailSettingsData globalSettings);
		SenderBlockInfo[] GetCurrentlyBlockedSenders(string sessionStr);
		void UnblockSender(string sessionStr, string sender);
		#endregion Global Settings


		#region Archive
		string GetMessageArchiveRawMessageText(string sessionStr, string searchGuid, int messageIndex);
		global::ZallaLio.Config.Messages.MessagePartData GetMessageArchiveMessagePart(string sessionStr, string searchGuid, int messageIndex, int partID);
		global::ZallaLio.Config.MessageArchive.MessageArchiveRule[] GetDomainArchiveRules(string sessionStr);
		void SetDomainArchiveRules(string sessionStr, global::ZallaLio.Config.MessageArchive.MessageArchiveRule[] archiveRules);
		bool VerifyPath(string sessionStr, string path);
		string BeginMessageArchiveSearch(string sessionStr, string messageArchiveName, global::ZallaLio.Config.MessageArchive.MessageArchiveSearchArgs args);
		global::ZallaLio.Config.MessageArchive.MessageArchiveSearchResults GetMessageArchiveSearchResults(string sessionStr, string searchGuid, int startIndex, int readCount);
		global::ZallaLio.Config.Messages.MessageData GetMessageArchiveMessageData(string sessionStr, string searchGuid, int messageIndex);
		void CopyMessageArchiveMessagesToMailbox(string sessionStr, string searchGuid, int[] messageIndexes, string destEmailAddress, string destFolder);
		byte[] GetMessageArchiveMessageCollection(string sessionStr, string searchGuid, int[] messageIndexes);
		#endregion Archive


		#region EmailReports
		void SendEmailReport(string sessionStr, string id);
		EmailReport[] GetEmailReports(string sessionStr);
		EmailReport GetEmailReport(string sessionStr, string guid);
		void AddEmailReport(string sessionStr, EmailReport report);
		void UpdateEmailReport(string sessionStr, EmailReport report);
		void RemoveEmailReport(string sessionStr, string guid);
		void SendEmailReport(string sessionStr, string email, string id);
		EmailReport[] GetEmailReports(string sessionStr, string email);
		EmailReport GetEmailReport(string sessionStr, string email, string idReport);
		void AddEmailReport(string sessionStr, string email, EmailReport emailReport);
		void UpdateEmailReport(string sessionStr, string email, EmailReport emailReport);
		void RemoveEmailReport(string sessionStr, string email, string idReport);
		#endregion


		#region Favorite Reports
		FavoriteReport[] GetFavoriteReports(string sessionStr, string email);
		FavoriteReport GetFavoriteReport(string sessionStr, string email, string idReport);
		void AddFavoriteReport(string sessionStr, string email, FavoriteReport favoriteReport);
		void UpdateFavoriteReport(string sessionStr, string email, FavoriteReport favoriteReport);
		void RemoveFavoriteReport(string sessionStr, string email, string idReport);
		#endregion


		#region CustomReports
		CustomReport[] GetCustomReports(string sessionStr, string email);
		CustomReport GetCustomReport(string sessionStr, string email, string idReport);
		void AddCustomReport(string sessionStr, string email, CustomReport customReport);
		void UpdateCustomReport(string sessionStr, string email, CustomReport customReport);
		void RemoveCustomReport(string sessionStr, string email, string idReport);
		#endregion


		#region Statistics
		DomainStatDataResult GetStatsForDomain(string sessionStr, string domainName, DomainStatRequest statRequest);
		UserStatDataResult GetStatsForUser(string sessionStr, string emailAddress, UserStatRequest statRequest);
		DomainStatResult[] GetStatsByDomain(string sessionStr, DomainStatRequest statRequest);
		UserStatResult[] GetStatsByUser(string sessionStr, string domainName, UserStatRequest statRequest);
		DomainStatResult GetTotalStatsForDomain(string sessionStr, string domainName, DomainStatRequest statRequest);
		UserStatResult GetTotalStatsForUser(string sessionStr, string emailAddress, UserStatRequest statRequest);
		DiskSpaceUsage[] DiskUsageByDomain(string sessionStr);
		DiskSpaceUsage DiskUsageForDomain(string sessionStr, string domainName);
		DiskSpaceUsage[] DiskUsageByUser(string sessionStr, string domainName);
		DiskSpaceUsage DiskUsageForUser(string sessionStr, string email);
		#endregion Statistics


		#region Gateway
		global::ZallaLio.Config.Gateway.GatewayConfig[] GetGatewayList(string sessionStr);
		global::ZallaLio.Config.Gateway.GatewayConfig GetGateway(string sessionStr, string guid);
		void AddGateway(string sessionStr, global::ZallaLio.Config.Gateway.GatewayConfig gateway);
		void UpdateGateway(string sessionStr, global::ZallaLio.Config.Gateway.GatewayConfig gateway);
		void RemoveGateway(string sessionStr, string guid);
		#endregion Gateway


		#region UserGroup
		void RemoveUserGroup(string sessionStr, string domainName, string guid);
		void AddUserGroup(string sessionStr, string domainName, UserGroup userGroupToAdd);
		void UpdateUserGroup(string sessionStr, string domainName, UserGroup userGroup);
		UserGroup[] GetUserGroupsByUser(string sessionStr, string domainName, string userName, bool includeUserNames);
		UserGroup GetUserGroup(string sessionStr, string domainName, string guid);
		UserGroupCollection GetUserGroupCollection(string sessionStr, string domainName);
		#endregion


		#region IP Access/Blocking
		IPAccessData[] GetIpAccess(string sessionStr, ServerType serverType);
		void SetIpAccess(string sessionStr, IPAccessData[] ipAccessDataArr, ServerType serverType);
		TemporaryIPBlockingData[] GetTemporaryIPBlockingList(string sessionStr);
		void SetTemporaryIPBlockingList(string sessionStr, TemporaryIPBlockingData[] tbd);
		void UnblockIP(string sessionStr, string IP, ServerType serverType);
		IpBlockInfo[] GetCurrentlyBlockedIPs(string sessionStr, ServerType serverType);
		#endregion  IP Access/Blocking


		#region Spam Settings
		SpamCheckData[] GetAvailableSpamChecks(string sessionStr);
		SpamSettingsData GetGlobalSpamSettings(string sessionStr);
		void SetGlobalSpamSettings(string sessionStr, SpamSettingsData spamSettingsData);
		void ResetOverriddenSpamSettings(string sessionStr);
		#endregion

		List<global::ZallaLio.Config.Smarthost.SmartHost> GetSmarthostServers(string sessionStr);
		void SetSmarthostServers(string sessionStr, List<global::ZallaLio.Config.Smarthost.SmartHost> servers);

		#region Skin Settings
		SkinSettingsData GetSkinSettings(string domainName);
		#endregion


		#region DomainSettings
		DomainSettingsData GetDomainSettings(string sessionStr, string domainName);
		void SetDomainSettings(string sessionStr, string domainName, DomainSettingsData settings);
		#endregion


		#region Content Filters
		global::ZallaLio.Config.ContentFilters.ContentFilterGroup[] GetDomainContentFilters(string sessionStr, string domainName);
		void SetDomainContentFilters(string sessionStr, string domainName, global::ZallaLio.Config.ContentFilters.ContentFilterGroup[] filterGroups);
		#endregion Content Filters


		#region Initialize Session
		string InitializeSession();
		#endregion

		Credential GetCredentials();
		bool ChangeCredentials(string encryptedKey, byte[] currentName, byte[] currentPassword, byte[] newName, byte[] newPassword);
		bool IsSessionValid(string sessionStr);

		#region SMTP Rules and Settings
		SmtpKillItem[] GetSmtpKillItems(string sessionStr);
		string GetMIMEType(string fileExt);
		void SetSmtpKillItems(string sessionStr, SmtpKillItem[] items);
		#endregion SMTP Rules and Settings

		void ClearFolder(string sessionStr, string email, string folderName);
		void ForceGarbageCollection(string sessionStr);
		void CleanCache(string sessionStr);
		void FreeMemory(string sessionStr);

		#region LDAP Synchronization
		LDAP_Group[] LDAP_GetGroups(string domain);
		bool LDAP_IsAnonymousAccessEnabled();
		void LDAP_SetAnonymousAccess(bool enabled);
		string[] LDAP_GetDefaultGroupDomains();
		ContactData[] GetActiveDirectoryUsers(string fqdn, bool handleErrors);
		LDAP_Group[] LDAP_GetOtherGroups(string domain);
		LDAP_Group LDAP_GetGroup(string groupID);
		void LDAP_AddGroup(LDAP_Group group);
		void LDAP_DeleteGroup(string groupID);
		bool LDAP_DoesGroupExist(string name);
		void LDAP_UpdateDefaultGroupDomains(string[] domains);
		#endregion


		#region Global Update Service
		GlobalUpdateField[] ListGlobalUpdateFields(string sessionStr);
		void UpdateAllDomainSettings(string sessionStr, GlobalUpdate[] updateItems);
		void UpdateAllUserSettings(string sessionStr, string domain, GlobalUserUpdateType updateType, GlobalUpdate[] updateItems);
		void UpdateUserSettings(string sessionStr, string email, GlobalUpdate[] updateItems);
		GlobalUpdateStatus GetGlobalUpdateStatus(string sessionStr);
		#endregion


		#region Forward Blacklist
		string[] GetForwardBlackList(string sessionStr);
		void SetForwardBlackList(string sessionStr, string[] forwardBlackList);
		#endregion Forward Blacklist


		#region Greylist Bypass
		global::ZallaLio.Config.GreylistBypassConfig GetGreylistBypass(string sessionStr);
		void SetGreylistBypass(string sessionStr, global::ZallaLio.Config.GreylistBypassConfig greylistBypass);
		#endregion Greylist Bypass


		#region Mailbox Mapping
		MessageInfo[] SearchMappedMailbox(string sessionStr, string requestingUser, string folderOwner, string folderName, string[] searchArguments);
		#endregion Mailbox Mapping

		MessageInfo[] SearchMailbox(string sessionStr, string email, string folder, string[] arguments, int startIndex, int endIndex, ref int totalCount);


		#region Sharing
		bool IsItemShared(UserData owner, Sharing.SharingItem item, string shareID);
		Sharing.ShareUser[] GetShareUsers(UserData owner, Sharing.SharingItem sharingItem, string shareID);
		void ShareItem(UserData itemOwner, Sharing.SharingItem sharingItem, string shareID, Sharing.ShareUser[] shareusers);
		void RemoveShareuserFromShare(UserData owner, Sharing.SharingItem item, string shareID, bool shareuserIsUserGroup, string shareuserID);
		Sharing.ShareUser GetShareUser(UserData owner, Sharing.SharingItem sharingItem, string shareID, string shareuserID, bool shareuserIsGroup);
		Sharing.ShareConnectorData[] GetUsersShareConnectors(string sessionStr, string emailAddress);
		Sharing.ShareConnectorData[] GetSharesAvailableToUser(UserData user);
		Sharing.ShareConnectorData GetAvailableShare(UserData user, string ownerUsername, Sharing.SharingItem item, string itemID);
		bool ConnectToShare(UserData user, Sharing.ShareConnectorData connector);
		void DisconnectFromShare(UserData user, string owner, Sharing.SharingItem type, string itemID);
		#endregion Sharing

		bool TestDomainKeyDns(string sessionStr, string domainName, string selector, string publicPemKey);

		#region Mailbox Import Monitoring
		global::ZallaLio.Config.MailboxImportStatus GetMailboxImportStatus(string sessionStr, string userEmailAddress);
		void DeclareMailboxImportComplete(string sessionStr, string userEmailAddress);
		#endregion Mailbox Import Monitoring

		void RemoveCustomBodyRules(string sessionStr, List<string> toDelete);
		MailboxInformation GetMailboxInformation(string sessionStr, string username, string domain);
	}
}
