using System;
using System.Collections.Generic;
using ZallaLio.RemoteInterface.DataClasses;
using FileSenderBasedOnStream = RenbeRix.HelperClasses.FileStorage.FileSenderBasedOnStream;

namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// Members the newer web wrapper (RemoteWrapper) calls: message copies, sends and
	/// saves that answer with uids, log searches over days, the licensed add-ons and the server's
	/// drives.
	/// </summary>
	public partial interface IMail
	{
		void StoreMessageFlags(string sessionStr, string email, string folderName, uint uid, MessageFlagsUpdateData messageFlags, bool ignoreEvent);
		uint[] CopyMessage(string sessionStr, string email, string sourceOwnerEmail, string sourceFolder, string destOwnerEmail, string destFolder, uint[] messageIDs);
		uint[] CopyMessageAndDeleteOriginal(string sessionStr, string email, string sourceOwnerEmail, string sourceFolder, string destOwnerEmail, string destFolder, uint[] messageIDs, bool doNotMove, ref bool updateUserFolder);
		void SendMessage(string sessionStr, string email, string[] recipientsArr, string messageText, bool saveInSentItems);
		string SendMessageGetID(string sessionStr, string email, string[] recipientsArr, string messageText);
		string SaveNewMessage(string sessionStr, string email, string folderPath, string content, MessageFlagsUpdateData flags, DateTime date);

		global::ZallaLio.Config.Messages.MessagesSince GetMessagesSince(string sessionStr, string ownerEmail, string folder, uint uid);
		global::ZallaLio.Config.Messages.MessagesSince GetMessagesAfterUID(string sessionStr, string ownerEmail, string folder, uint uid);

		string SearchLogFiles(string sessionStr, DateTime start, DateTime end, string type, string searchstring, bool related);
		FileSenderBasedOnStream GetLogFileSender(string sessionStr, DateTime day, string type);
		FileSenderBasedOnStream GetLogFilesSender(string sessionStr, DateTime start, DateTime end, string type);

		bool HasCommtouchAntivirus(string sessionStr);
		bool HasCommtouchAntispam(string sessionStr);
		bool HasMessageSnifferAntispam(string sessionStr);
		List<string> GetServerDrives(string sessionStr, bool includeNetworkDrives, bool includeRemovableDrives, bool includeCDRom);
		bool UseOrCreateFolder(string path);

		global::ZallaLio.Config.FileStorage.FileStoreData GetFileStore(string sessionStr, string domainName, string userName);
		List<global::ZallaLio.Config.FileStorage.StoredFileData> GetStoredFilesInFolder(string sessionStr, string domainName, string userName, string folderPath);
		global::ZallaLio.Config.FileStorage.StoredFileData GetStoredFileInFolder(string sessionStr, string domainName, string userName, string folderPath, Guid guid);
		void DeleteStoredFiles(string sessionStr, string domainName, string userName, string folderPath, List<Guid> filesToDelete);
		void UpdateStoredFile(string sessionStr, string domainName, string userName, string folderPath, Guid fileId, global::ZallaLio.Config.FileStorage.StoredFileData fileData);
		void RenameStoredFile(string sessionStr, string domainName, string userName, string folderPath, Guid fileId, global::ZallaLio.Config.FileStorage.StoredFileData fileData, string newName);
		void RenameStorageFolder(string sessionStr, string domainName, string userName, string folderPath, string newName, string newParentPath);
		void AddStorageFolder(string sessionStr, string domainName, string userName, string containingFolderPath, string newFolderName);
		void DeleteStorageFolder(string sessionStr, string domainName, string userName, string folderToDeletePath);
		void MoveStorageFiles(string sessionStr, string domainName, string userName, string currentPath, List<Guid> fileIds, string destinationFolder);
		FileSenderBasedOnStream GetStoredFileSender(string sessionStr, string domainName, string userName, string currentPath, List<Guid> filesToDownload);
		global::ZallaLio.Config.FileStorage.PublicFileStatus IsPublicFile(string userName, string domainName, Guid fileId);
		FileSenderBasedOnStream GetPubliclyStoredFileSender(string userName, string domainName, Guid fileId, string password);
		double GetFileStoreSizeInKb(string sessionStr, string domainName, string userName);

		global::ZallaLio.Config.Security.PasswordRequirementFlags CheckForPasswordRequirements(string sessionStr, string username, string domain, string password, bool fromLogin);
		List<global::ZallaLio.Common.Config.Security.UsersOutOfPasswordCompliance> GetUsersOutOfPasswordCompliance(string sessionStr, string searchString);

		List<global::ZallaLio.Config.SystemAdminLogin> GetSystemAdminLogins(string sessionStr, string searchString, string sortString);
		void DeleteSystemAdminLogins(string sessionStr, List<string> idsToDelete);
		void SaveSystemAdminLogin(string sessionStr, global::ZallaLio.Config.SystemAdminLogin adminLogin);
		global::ZallaLio.Config.SystemAdminLogin GetSystemAdminLoginByID(string sessionStr, string adminId);
		global::ZallaLio.Config.SystemAdminLogin GetPrimarySystemAdminLogin(string sessionStr);

		List<global::ZallaLio.Config.BasicUserEmailData> GetMiscellaneousUserEmailDataForAutoComplete(string sessionStr, string username, string domain);
		global::ZallaLio.Config.AcquaintanceInfo GetAcquaintances(string sessionStr, string domain, string username, int high, int low, string filter, string sortString);
		void DeleteAcquaintances(string sessionStr, string domain, string userName, List<string> idsToDelete);
		List<string> GetAcquaintanceIdsInRange(string sessionStr, string domain, string username, string start, string end, bool all, string filter, string sortString);

		List<global::ZallaLio.Config.Security.IPAccessItem> GetIpAccessList(string sessionStr, bool isWhitelist);

		string[] GetLoginPageCompanyHTML(string domain);
		string[] GetCompanyHelpLink(string domain);
		global::ZallaLio.Config.CompanyInfo GetCompanyInfo(string domain);
		void SetCompanyInfo(string sessionStr, string domain, global::ZallaLio.Config.CompanyInfo companyInfo);

		global::ZallaLio.Common.Config.Security.ForgotPasswordFlags UserPasswordRetrieval(string sessionStr, string emailAddress, string pageLink);
		string FindPasswordResetToken(string sessionStr, string token);

		global::ZallaLio.Config.Security.SmtpBlockRule[] GetSmtpBlockRules(string sessionStr);
		void SetSmtpBlockRules(string sessionStr, global::ZallaLio.Config.Security.SmtpBlockRule[] items);
		List<global::ZallaLio.Config.GlobalSettings.SystemMessage> GetSystemMessages(string sessionStr);
		void SetSystemMessage(string sessionStr, string key, string subject, string senderName, string senderEmail, string message);
		string[] GetMailboxWatchAddresses(string sessionStr);
		void SetMailboxWatchAddresses(string sessionStr, bool mailboxWatchLogEnabled, string[] newMailboxWatchAddresses);
		global::ZallaLio.Config.Searching.AdvancedSearchResult DoAdvancedSearch(string sessionStr, string domain, string username, global::ZallaLio.Config.Searching.AdvancedSearch advancedSearch);

		string GetOfflineChatRoster(string sessionStr, string ownerEmail, string ownerDomain);
		global::ZallaLio.Config.ChatHistory.ChatHistoryPackage GetChatHistoryByUser(string sessionStr, string domainName, string requestingUserName, string ownerEmail, string contactEmail);
		string BeginChatHistorySearch(string sessionStr, string domainName, string requestingUserName, global::ZallaLio.Config.ChatHistory.ChatHistorySearchArgs args);
		global::ZallaLio.Config.ChatHistory.ChatHistorySearchResults GetChatHistorySearchResults(string sessionStr, string searchGuid, int startIndex, int readCount);
		string GetChatHistoryTranscript(string sessionStr, string domainName, string requestingUserName, global::ZallaLio.Config.ChatHistory.ChatHistorySearchArgs args);

		List<global::ZallaLio.Config.Indexing.UserIndexItem> GetIndexProcessingUsers(string sessionStr);
		List<global::ZallaLio.Config.Indexing.UserIndexItem> GetIndexQueuedUsers(string sessionStr);
		void ReindexUser(string sessionStr, string userName, string domain);

		void RemoveFromMigrationQueue(Guid g);
		List<global::ZallaLio.Common.Config.MailRetrieval.MigrationGridItem> GetCurrentMigrations(string sessionStr);
		string[] GetMigrationQueueStatus();
		void QueueMigrationRequest(Dictionary<string, string> configParameters);
	}
}
