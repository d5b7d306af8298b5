using ZallaLio.Config.ChatHistory;
using ZallaLio.Config.Exceptions;
using ZallaLio.Config.FileStorage;
using ZallaLio.Config.Gateway;
using ZallaLio.Config.Indexing;
using ZallaLio.Config.MailRetrieval;
using ZallaLio.Config.MessageArchive;
using ZallaLio.RemoteInterface.DataClasses;
using ZallaLio.RemoteInterface.FileStorage;
using EvbeDex.Common.IO.Logging;
using EvbeDex.ZallaLio.Remoting;
using RenbeRix.HelperClasses.FileStorage;
using System;
using System.Collections.Generic;
using ZallaLio.Config.Signatures;
using ZallaLio.Config.Sharing;
using ZallaLio.Config.Messages;
using ZallaLio.Common.Config.MailRetrieval;

namespace RenbeRix.HelperClasses
{
	/// <summary>
	/// A wrapper class that is able to call any function in the remoting service.
	/// </summary>
	public static partial class RemoteWrapper
	{
		#region Get Chat Rosters

        /// <summary>
        /// Calls the remoting service to get the chat roster
        /// </summary>
        /// <param name="usr">The <see cref="UserData"/> of the user logged in.</param>
        /// <param name="ownerEmail">The owner email address</param>
        /// <param name="ownerDomain">The owner domain name</param>
        /// <returns>The chat roster.</returns>
        public static string GetOfflineChatRoster(UserData usr, string ownerEmail, string ownerDomain)
        {
            // Like every SessionCallWithConnection caller, this is retried once with a renewed
            // session after a timeout.
            return SessionCallWithConnection<string>(usr, (s) => RemoteMail.mail.GetOfflineChatRoster(s, ownerEmail, ownerDomain));
        }

		#endregion Get Chat Rosters

		#region Chat History

        /// <summary>
        /// Calls to the remoting service to get the chat history with other users
        /// </summary>
        /// <param name="usr">The <see cref="UserData"/> of the user logged in.</param>
        /// <param name="domainName">The domain of the user requesting the search</param>
        /// <param name="requestingUserName">The name of the user requesting the search</param>
        /// <param name="ownerEmail">The owner email address</param>
        /// <param name="contactEmail">The email address of the person they were chatting with</param>
        /// <returns></returns>
        public static ChatHistoryPackage GetChatHistoryByUser(UserData usr, string domainName, string requestingUserName, string ownerEmail, string contactEmail)
        {
            return SessionCallWithConnection<ChatHistoryPackage>(usr, (s) => RemoteMail.mail.GetChatHistoryByUser(s, domainName, requestingUserName, ownerEmail, contactEmail));
        }

        /// <summary>
        /// Calls the remoting service to begin a chat history search
        /// </summary>
        /// <param name="usr">The <see cref="UserData"/> of the user logged in.</param>
        /// <param name="domainName">The current user's domain</param>
        /// <param name="requestingUserName">The user requesting the search</param>
        /// <param name="args">The search arguments</param>
        /// <returns>The value returned by the remoting service</returns>
        public static string BeginChatHistorySearch(UserData usr, string domainName, string requestingUserName, ChatHistorySearchArgs args)
        {
            // The returned string is later passed as searchGuid to GetChatHistorySearchResults.
            return SessionCallWithConnection<string>(usr, (s) => RemoteMail.mail.BeginChatHistorySearch(s, domainName, requestingUserName, args));
        }

        /// <summary>
        /// Calls the remoting service to get the chat history search results
        /// </summary>
        /// <param name="usr">The <see cref="UserData"/> of the user logged in.</param>
        /// <param name="searchGuid">The guid of the search</param>
        /// <param name="startIndex">The index in the results to start at</param>
        /// <param name="readCount">the number of results to return</param>
        /// <returns></returns>
        public static ChatHistorySearchResults GetChatHistorySearchResults(UserData usr, string searchGuid, int startIndex, int readCount)
        {
            // startIndex and readCount page through the results. For example, 0 and 25 return the
            // first 25 items.
            return SessionCallWithConnection<ChatHistorySearchResults>(usr, (s) => RemoteMail.mail.GetChatHistorySearchResults(s, searchGuid, startIndex, readCount));
        }

        /// <summary>
        /// Calls the remoting service to get a chat transcript
        /// </summary>
        /// <param name="usr">The <see cref="UserData"/> of the user logged in.</param>
        /// <param name="domainName">The current user's domain</param>
        /// <param name="requestingUserName">The user requesting the search</param>
        /// <param name="args">The search arguments</param>
        /// <returns></returns>
        public static string GetChatHistoryTranscript(UserData usr, string domainName, string requestingUserName, ChatHistorySearchArgs args)
        {
            return SessionCallWithConnection<string>(usr, (s) => RemoteMail.mail.GetChatHistoryTranscript(s, domainName, requestingUserName, args));
        }

		#endregion Chat History

        #region XMPP
        /// <summary>
        /// The timeout retry pattern is written inline here instead of using a helper, and the call
        /// goes through RemoteServers rather than RemoteMail.
        /// </summary>
        public static void DisconnectFromXmpp(UserData usr, string ip)
        {
            try
            {
                // The session string is never passed to DisconnectXmppUser. usr is needed only so
                // the session can be renewed if this call times out.
                RemoteServers.DisconnectXmppUser(ip);
            } 
            catch (SessionTimeOutException)
            {
                // The renewed session is never used by the retry below, which passes only the ip.
                // The refresh happens solely as a reaction to the timeout.
                RefreshSession(ref usr);
                // Only one retry is made. A second timeout reaches the caller.
                RemoteServers.DisconnectXmppUser(ip);
            }
        }
        #endregion

        #region File Storage
		/// <summary>
		/// Calls the remoting service to get the store of files for a user.
		/// </summary>
		/// <param name="usr">The <see cref="UserData"/> of the user logged in.</param>
		/// <param name="domainName">The domain name of the email address.</param>
		/// <param name="userName">The user of the store.</param>
		/// <returns>The file store for the specified email address.</returns>
		public static FileStoreData GetFileStore(UserData usr, string domainName, string userName)
		{
			return SessionCallWithConnection<FileStoreData>(usr, (s) => RemoteMail.mail.GetFileStore(s, domainName, userName));
		}

		/// <summary>
		/// Calls the remoting service to get the stored files within a folder for a mailbox.
		/// </summary>
		/// <param name="usr">The <see cref="UserData"/> of the user logged in.</param>
		/// <param name="domainName">The domain name of the email address.</param>
		/// <param name="userName">The user of the folder.</param>
		/// <param name="folderPath">The path to the folder.</param>
		/// <returns>A list of stored files.</returns>
		public static List<StoredFileData> GetStoredFilesInFolder(UserData usr, string domainName, string userName, string folderPath)
		{
			return SessionCallWithConnection<List<StoredFileData>>(usr, (s) => RemoteMail.mail.GetStoredFilesInFolder(s, domainName, userName, folderPath));
		}

		/// <summary>
		/// Calls the remoting service to delete the specified stored files within a folder for a mailbox.
		/// </summary>
		/// <param name="usr">The <see cref="UserData"/> of the user logged in.</param>
		/// <param name="domainName">The domain name of the email address.</param>
		/// <param name="userName">The user of the folder.</param>
		/// <param name="folderPath">The path to the folder.</param>
		/// <param name="filesToDelete">A list of files to delete.</param>
		public static void DeleteStoredFilesInFolder(UserData usr, string domainName, string userName, string folderPath, List<Guid> filesToDelete)
		{
			// An empty filesToDelete list is forwarded as is. Whether that deletes nothing is
			// decided by the remote service.
			SessionCallWithConnection(usr, (s) => RemoteMail.mail.DeleteStoredFiles(s, domainName, userName, folderPath, filesToDelete));
		}

		/// <summary>
		/// Calls the remoting service to get the stored file information for a single file.
		/// </summary>
		/// <param name="usr">The <see cref="UserData"/> of the user logged in.</param>
		/// <param name="domainName">The domain name of the email address.</param>
		/// <param name="userName">The user of the folder.</param>
		/// <param name="folderPath">The path to the folder containing the file.</param>
		/// <param name="guid">The Guid of the file to retrieve.</param>
		/// <returns>The information about the stored file.</returns>
		public static StoredFileData GetStoredFileInFolder(UserData usr, string domainName, string userName, string folderPath, Guid guid)
		{
			return SessionCallWithConnection<StoredFileData>(usr, (s) => RemoteMail.mail.GetStoredFileInFolder(s, domainName, userName, folderPath, guid));
		}

		/// <summary>
		/// Calls the remoting service to update the information for a stored file in a user's file store.
		/// </summary>
		/// <param name="usr">The <see cref="UserData"/> of the user logged in.</param>
		/// <param name="domainName">The domain name of the email address.</param>
		/// <param name="userName">The user of the folder.</param>
		/// <param name="folderPath">The path to the folder containing the file.</param>
		/// <param name="fileId">The Guid of the file to update.</param>
		/// <param name="fileData">The new value for the stored file.</param>
		public static void UpdateStoredFile(UserData usr, string domainName, string userName, string folderPath, Guid fileId, StoredFileData fileData)
		{
			// On a session timeout the update is sent a second time with the renewed session.
			SessionCallWithConnection(usr, (s) => RemoteMail.mail.UpdateStoredFile(s, domainName, userName, folderPath, fileId, fileData));
		}

		/// <summary>
		/// Calls the remoting service to rename a stored file.
		/// </summary>
		/// <param name="usr">The <see cref="UserData"/> of the user logged in.</param>
		/// <param name="domainName">The domain name of the email address.</param>
		/// <param name="userName">The user of the folder.</param>
		/// <param name="folderPath">The path to the folder containing the file.</param>
		/// <param name="fileId">The Guid of the file to rename.</param>
		/// <param name="fileData">The new value for the stored file.</param>
		/// <param name="newName">The new name for the file.</param>
		public static void RenameStoredFile(UserData usr, string domainName, string userName, string folderPath, Guid fileId, StoredFileData fileData, string newName)
		{
			// Both fileData and newName are sent. Each attempt, including a retry after a timeout,
			// sends the same values.
			SessionCallWithConnection(usr, (s) => RemoteMail.mail.RenameStoredFile(s, domainName, userName, folderPath, fileId, fileData, newName));
		}

		/// <summary>
		/// Calls the remoting service to rename a storage folder.
		/// </summary>
		/// <param name="usr">The <see cref="UserData"/> of the user logged in.</param>
		/// <param name="domainName">The domain name of the email address.</param>
		/// <param name="userName">The user of the folder.</param>
		/// <param name="folderPath">The current path to the folder.</param>
		/// <param name="newName">The new name for the folder.</param>
		/// <param name="newParentPath">The new parent path for the folder.</param>
		public static void RenameStorageFolder(UserData usr, string domainName, string userName, string folderPath, string newName, string newParentPath)
		{
			SessionCallWithConnection(usr, (s) => RemoteMail.mail.RenameStorageFolder(s, domainName, userName, folderPath, newName, newParentPath));
		}

		/// <summary>
		/// Calls the remoting service to add a new folder in the user's file store.
		/// </summary>
		/// <param name="usr">The <see cref="UserData"/> of the user logged in.</param>
		/// <param name="domainName">The domain name of the email address.</param>
		/// <param name="userName">The user of the file store.</param>
		/// <param name="containingFolderPath">The path to the folder that will contain the new folder.</param>
		/// <param name="newFolderName">The name of the new folder.</param>
		public static void AddStorageFolder(UserData usr, string domainName, string userName, string containingFolderPath, string newFolderName)
		{
			SessionCallWithConnection(usr, (s) => RemoteMail.mail.AddStorageFolder(s, domainName, userName, containingFolderPath, newFolderName));
		}

		/// <summary>
		/// Calls the remoting service to delete a folder from the user's file store.
		/// </summary>
		/// <param name="usr">The <see cref="UserData"/> of the user logged in.</param>
		/// <param name="domainName">The domain name of the email address.</param>
		/// <param name="userName">The user of the file store.</param>
		/// <param name="folderToDeletePath">The path of the folder to remove.</param>
		public static void DeleteStorageFolder(UserData usr, string domainName, string userName, string folderToDeletePath)
		{
			SessionCallWithConnection(usr, (s) => RemoteMail.mail.DeleteStorageFolder(s, domainName, userName, folderToDeletePath));
		}

		/// <summary>
		/// Calls the remoting service to move specified files to a new folder within a user's file store.
		/// </summary>
		/// <param name="usr">The <see cref="UserData"/> of the user logged in.</param>
		/// <param name="domainName">The domain name of the email address.</param>
		/// <param name="userName">The user of the file store.</param>
		/// <param name="currentPath">The current path to the folder.</param>
		/// <param name="fileIds">A list of file guids to move.</param>
		/// <param name="destinationFolder">The path of the destination folder.</param>
		public static void MoveStorageFiles(UserData usr, string domainName, string userName, string currentPath, List<Guid> fileIds, string destinationFolder)
		{
			// On a session timeout the move is issued again. The second attempt uses the same
			// fileIds and destinationFolder.
			SessionCallWithConnection(usr, (s) => RemoteMail.mail.MoveStorageFiles(s, domainName, userName, currentPath, fileIds, destinationFolder));
		}

		/// <summary>
		/// Calls the remoting service to get a <see cref="FileSenderBasedOnStream"/> so that the file can be downloaded.
		/// </summary>
		/// <param name="usr">The <see cref="UserData"/> of the user logged in.</param>
		/// <param name="domainName">The domain name of the email address.</param>
		/// <param name="userName">The user of the file store.</param>
		/// <param name="currentPath">The path to the folder containing the files.</param>
		/// <param name="filesToDownload">A list of files that will be downloaded.</param>
		/// <returns>A <see cref="FileSenderBasedOnStream"/> object for sending the file data.</returns>
		public static FileSenderBasedOnStream GetStoredFileSender(UserData usr, string domainName, string userName, string currentPath, List<Guid> filesToDownload)
		{
			// The returned sender is obtained under the tracker, but any streaming done with it
			// later happens outside that tracked scope.
			return SessionCallWithConnection<FileSenderBasedOnStream>(usr, (s) => RemoteMail.mail.GetStoredFileSender(s, domainName, userName, currentPath, filesToDownload));
		}

		/// <summary>
		/// Calls the remoting service to get the public status of a file.
		/// </summary>
		/// <param name="userName">The user name of the account the file belongs to</param>
		/// <param name="domainName">The domain name of the user the file is under</param>
		/// <param name="fileId">The id of the file</param>
		/// <returns>The public status information of the file</returns>
		public static PublicFileStatus IsPublicFile(string userName, string domainName, Guid fileId)
		{
			// This check runs without any user session, and there is no timeout retry, because the
			// call takes no session string.
			RemoteMail.ThrowErrorIfNotConnected();
			// The tracker covers only the remote call, not the connection check above it.
			using (new RemotingTracker())
				return RemoteMail.mail.IsPublicFile(userName, domainName, fileId);
		}

		/// <summary>
		/// Calls the remoting server to get a file sender to get a public file
		/// </summary>
		/// <param name="userName">The user name of the account the file belongs to</param>
		/// <param name="domainName">The domain name of the user the file is under</param>
		/// <param name="fileId">The id of the file</param>
		/// <param name="password">(Optional) The password for password protected links</param>
		/// <returns>The file sender to process a public file download</returns>
		public static FileSenderBasedOnStream GetPubliclyStoredFileSender(string userName, string domainName, Guid fileId, string password)
		{
			// No session is involved here, so a failure is passed to the caller as is, without any
			// retry.
			using (new RemotingTracker())
				return RemoteMail.mail.GetPubliclyStoredFileSender(userName, domainName, fileId, password);
		}

		/// <summary>
		/// Calls the remoting service to get the size in KiloBytes of a user's file store.
		/// </summary>
		/// <param name="usr">The <see cref="UserData"/> of the user logged in.</param>
		/// <param name="domainName">The domain name of the email address.</param>
		/// <param name="userName">The user of the file store.</param>
		/// <returns>The size in KB.</returns>
		public static double GetFileStoreSizeInKb(UserData usr, string domainName, string userName)
		{
			// The value is in kilobytes. For example, a store holding 2 MB of files would report
			// about 2048.
			return SessionCallWithConnection<double>(usr, (s) => RemoteMail.mail.GetFileStoreSizeInKb(s, domainName, userName));
		}
		#endregion

		#region Gateway
		/// <summary>
		/// Calls the remoting service to get a list of gateway configurations for the server.
		/// </summary>
		/// <param name="usr">The <see cref="UserData"/> of the user logged in.</param>
		/// <returns>The list of gateway configurations.</returns>
		public static GatewayConfig[] GetGatewayList(UserData usr)
		{
			return SessionCallWithConnection<GatewayConfig[]>(usr, (s) => RemoteMail.mail.GetGatewayList(s));
		}

		/// <summary>
		/// Calls the remoting service to get the gateway configuration specified by the guid.
		/// </summary>
		/// <param name="usr">The <see cref="UserData"/> of the user logged in.</param>
		/// <param name="guid">The unique identifier for the gateway.</param>
		/// <returns>The gateway configuration.</returns>
		public static GatewayConfig GetGateway(UserData usr, string guid)
		{
			return SessionCallWithConnection<GatewayConfig>(usr, (s) => RemoteMail.mail.GetGateway(s, guid));
		}

		/// <summary>
		/// Calls the remoting service to add a new gateway.
		/// </summary>
		/// <param name="usr">The <see cref="UserData"/> of the user logged in.</param>
		/// <param name="gateway">The gateway settings.</param>
		public static void AddGateway(UserData usr, GatewayConfig gateway)
		{
			// If the first attempt times out after the gateway was stored, the retry sends the
			// same gateway again.
			SessionCallWithConnection(usr, (s) => RemoteMail.mail.AddGateway(s, gateway));
		}

		/// <summary>
		/// Calls the remoting service to update an existing gateway.
		/// </summary>
		/// <param name="usr">The <see cref="UserData"/> of the user logged in.</param>
		/// <param name="gateway">The gateway settings.</param>
		public static void UpdateGateway(UserData usr, GatewayConfig gateway)
		{
			SessionCallWithConnection(usr, (s) => RemoteMail.mail.UpdateGateway(s, gateway));
		}

		/// <summary>
		/// Calls the remoting service to delete a gateway.
		/// </summary>
		/// <param name="usr">The <see cref="UserData"/> of the user logged in.</param>
		/// <param name="guid">The unique identifier for the gateway.</param>
		public static void RemoveGateway(UserData usr, string guid)
		{
			SessionCallWithConnection(usr, (s) => RemoteMail.mail.RemoveGateway(s, guid));
		}

		/// <summary>
		/// Calls the remoting service to get information about the items in the server's gateway spools.
		/// </summary>
		/// <param name="usr">The <see cref="UserData"/> of the user logged in.</param>
		/// <returns>The list of gateway spool information.</returns>
		public static GatewayStats[] GetGatewaySpoolCounts(UserData usr)
		{
			// This uses SessionCall rather than the connection-checked helper, so RemoteMail's
			// connection state is neither checked nor tracked for this spool query.
			return SessionCall<GatewayStats[]>(usr, (s) => RemoteSpool.GetGatewaySpoolCounts(s));
		}
		#endregion

        #region Indexing 
        /// <summary>
        /// Each call needs a live connection and the user's session, and it is retried once after a
        /// timeout.
        /// </summary>
        public static List<UserIndexItem> GetIndexProcessingUsers(UserData usr)
        {
            return SessionCallWithConnection<List<UserIndexItem>>(usr, (s) => RemoteMail.mail.GetIndexProcessingUsers(s));
        }

        public static List<UserIndexItem> GetIndexQueuedUsers(UserData usr)
        {
            return SessionCallWithConnection<List<UserIndexItem>>(usr, (s) => RemoteMail.mail.GetIndexQueuedUsers(s));
        }

        /// <summary>
        /// The reindex request is sent again if the first attempt times out, so the same user may
        /// be queued twice.
        /// </summary>
        public static void ReindexUser(UserData usr, string userName, string domain)
        {
            SessionCallWithConnection(usr, (s) => RemoteMail.mail.ReindexUser(s, userName, domain));
        }
        #endregion

        #region Message Archive

        /// <summary>
        /// Calls the remoting interface to get the Domain message archive rules
        /// </summary>
        /// <param name="usr">The <see cref="UserData"/> of the user logged into the web UI.</param>
        /// <returns>The message archive rules of the domain</returns>
        public static MessageArchiveRule[] GetDomainArchiveRules(UserData usr)
        {
            return SessionCallWithConnection<MessageArchiveRule[]>(usr, (s) => RemoteMail.mail.GetDomainArchiveRules(s));
        }

        /// <summary>
        /// Calls the remoting interface to set the message archive rules for a domain
        /// </summary>
        /// <param name="usr">The <see cref="UserData"/> of the user logged into the web UI.</param>
        /// <param name="archiveRules">The rules to set</param>
        public static void SetDomainArchiveRules(UserData usr, MessageArchiveRule[] archiveRules)
        {
            // The whole rule array is sent in a single call. Null or empty arrays are forwarded
            // unchanged.
            SessionCallWithConnection(usr, (s) => RemoteMail.mail.SetDomainArchiveRules(s, archiveRules));
        }

		/// <summary>
		/// Calls the remoting service to verify that the provided path is valid and the user is allowed to access it.
		/// </summary>
		/// <param name="usr">The <see cref="UserData"/> of the user logged in.</param>
		/// <param name="path">The path to a message archive.</param>
		/// <returns>True if the user is allowed to access the provided path.</returns>
		public static bool VerifyPath(UserData usr, string path)
		{
			return SessionCallWithConnection<bool>(usr, (s) => RemoteMail.mail.VerifyPath(s, path));
		}

        /// <summary>
        /// Calls the remoting interface to start the process for searching for a key phrase in a mailbox
        /// </summary>
        /// <param name="usr">The <see cref="UserData"/> of the user logged into the web UI.</param>
        /// <param name="messageArchiveName">The name of the message archive to search</param>
        /// <param name="args">The arguments for the search</param>
        /// <returns>The guid of the search created</returns>
        public static string BeginMessageArchiveSearch(UserData usr, string messageArchiveName, MessageArchiveSearchArgs args)
        {
            // The returned guid identifies the search on the remote side. It must be passed to the
            // result and message lookups below.
            return SessionCallWithConnection<string>(usr, (s) => RemoteMail.mail.BeginMessageArchiveSearch(s, messageArchiveName, args));
        }

        /// <summary>
        /// Calls the remoting interface to get the results of a search started via <see cref="BeginMessageArchiveSearch"/>
        /// </summary>
        /// <param name="usr">The <see cref="UserData"/> of the user logged into the web UI.</param>
        /// <param name="searchGuid">The search guid to get the results for</param>
        /// <param name="startIndex">The index in the results to start at</param>
        /// <param name="readCount">the number of results to return</param>
        /// <returns>The search results</returns>
        public static MessageArchiveSearchResults GetMessageArchiveSearchResults(UserData usr, string searchGuid, int startIndex, int readCount)
        {
            // startIndex and readCount select a page of results. For example, startIndex 20 with
            // readCount 10 asks for the 21st through 30th results.
            return SessionCallWithConnection<MessageArchiveSearchResults>(usr, (s) => RemoteMail.mail.GetMessageArchiveSearchResults(s, searchGuid, startIndex, readCount));
        }

        /// <summary>
        /// Calls the remoting interface to get the message data for the message at a specific index in the results of a search
        /// </summary>
        /// <param name="usr">The <see cref="UserData"/> of the user logged into the web UI</param>
        /// <param name="searchGuid">The search guid for the message to get</param>
        /// <param name="messageIndex">The index of the message in the search results to get</param>
        /// <returns>The message data</returns>
        public static MessageData GetMessageArchiveMessageData(UserData usr, string searchGuid, int messageIndex)
        {
            // messageIndex refers to a position in the results of searchGuid, not to a mailbox
            // message id.
            return SessionCallWithConnection<MessageData>(usr, (s) => RemoteMail.mail.GetMessageArchiveMessageData(s, searchGuid, messageIndex));
        }

        /// <summary>
        /// Calls the remoting interface to get the raw message text for the message at a specific index in the results of a search
        /// </summary>
        /// <param name="usr">The <see cref="UserData"/> of the user logged into the web UI</param>
        /// <param name="searchGuid">The search guid for the message to get</param>
        /// <param name="messageIndex">The index of the message in the search results to get</param>
        /// <returns>The raw message</returns>
        public static string GetMessageArchiveRawMessageText(UserData usr, string searchGuid, int messageIndex)
        {
            return SessionCallWithConnection<string>(usr, (s) => RemoteMail.mail.GetMessageArchiveRawMessageText(s, searchGuid, messageIndex));
        }

        /// <summary>
        /// Calls the remoting interface to get a part of a message for the message at a specific index in the results of a search
        /// </summary>
        /// <param name="usr">The <see cref="UserData"/> of the user logged into the web UI</param>
        /// <param name="searchGuid">The search guid for the message to get</param>
        /// <param name="messageIndex">The index of the message in the search results to get</param>
        /// <param name="partID">The id of the part in the message to get</param>
        /// <returns>The message part</returns>
        public static MessagePartData GetMessageArchiveMessagePart(UserData usr, string searchGuid, int messageIndex, int partID)
        {
            return SessionCallWithConnection<MessagePartData>(usr, (s) => RemoteMail.mail.GetMessageArchiveMessagePart(s, searchGuid, messageIndex, partID));
        }

        /// <summary>
        /// Calls the remoting interface to copy message archive messages to a target users mailbox
        /// </summary>
        /// <param name="usr">The <see cref="UserData"/> of the user logged into the web UI</param>
        /// <param name="searchGuid">The search guid for the messages to copy</param>
        /// <param name="messageIndexes">An array of indexes in the search results to copy to the mailbox</param>
        /// <param name="destEmailAddress">The email address of the mailbox to insert the messages into</param>
        /// <param name="destFolder">The folder in the mailbox to insert into</param>
        public static void CopyMessageArchiveMessagesToMailbox(UserData usr, string searchGuid, int[] messageIndexes, string destEmailAddress, string destFolder)
        {
            // If the first attempt times out after the messages were copied, the retry can copy
            // them again.
            SessionCallWithConnection(usr, (s) => RemoteMail.mail.CopyMessageArchiveMessagesToMailbox(s, searchGuid, messageIndexes, destEmailAddress, destFolder));
        }

        /// <summary>
        /// Calls the remoting interface to get a collection of message archive messages
        /// </summary>
        /// <param name="usr">The <see cref="UserData"/> of the user logged into the web UI.</param>
        /// <param name="searchGuid">The guid of the search the messages belong to</param>
        /// <param name="messageIndexes">The array of indexs in the search results to retrieve</param>
        /// <returns>The message collection</returns>
        public static byte[] GetMessageArchiveMessageCollection(UserData usr, string searchGuid, int[] messageIndexes)
        {
            // The raw bytes from the remote service are returned to the caller without any
            // conversion.
            return SessionCallWithConnection<byte[]>(usr, (s) => RemoteMail.mail.GetMessageArchiveMessageCollection(s, searchGuid, messageIndexes));
        }
        #endregion

        #region Message Signatures
        #region Domain
        /// <summary>
        /// Calls the remoting interface to get the message signatures of a domain
        /// </summary>
        /// <param name="usr">The <see cref="UserData"/> of the user logged into the web UI</param>
        /// <param name="domainName">The domain name</param>
        /// <returns>The domain signatures</returns>
        public static SignatureConfig[] GetDomainSignatures(UserData usr, string domainName)
        {
            return SessionCallWithConnection<SignatureConfig[]>(usr, (s) => RemoteMail.mail.GetDomainSignatures(s, domainName));
        }

        /// <summary>
        /// Calls the remoting interface to get a single message signature of a domain
        /// </summary>
        /// <param name="usr">The <see cref="UserData"/> of the user logged into the web UI</param>
        /// <param name="domainName">The domain name</param>
        /// <param name="guid">The guid of the signature</param>
        /// <returns>The domain signature</returns>
        public static SignatureConfig GetDomainSignature(UserData usr, string domainName, string guid)
        {
            return SessionCallWithConnection<SignatureConfig>(usr, (s) => RemoteMail.mail.GetDomainSignature(s, domainName, guid));
        }

        /// <summary>
        /// Calls the remoting interface to add a message signature to a domain
        /// </summary>
        /// <param name="usr">The <see cref="UserData"/> of the user logged into the web UI</param>
        /// <param name="domainName">The domain name</param>
        /// <param name="signature">The signature to add</param>
        public static void AddDomainSignature(UserData usr, string domainName, SignatureConfig signature)
        {
            // On a timeout the add is sent a second time using the renewed session.
            SessionCallWithConnection(usr, (s) => RemoteMail.mail.AddDomainSignature(s, domainName, signature));
        }

        /// <summary>
        /// Calls the remoting interface to update a message signature of a domain
        /// </summary>
        /// <param name="usr">The <see cref="UserData"/> of the user logged into the web UI</param>
        /// <param name="domainName">The domain name</param>
        /// <param name="signature">The signature to update</param>
        public static void UpdateDomainSignature(UserData usr, string domainName, SignatureConfig signature)
        {
            SessionCallWithConnection(usr, (s) => RemoteMail.mail.UpdateDomainSignature(s, domainName, signature));
        }

        /// <summary>
        /// Calls the remoting interface to remove a message signature from a domain
        /// </summary>
        /// <param name="usr">The <see cref="UserData"/> of the user logged into the web UI</param>
        /// <param name="domainName">The domain name</param>
        /// <param name="signatureGuid">The guid of the signature to remove</param>
        public static void RemoveDomainSignature(UserData usr, string domainName, string signatureGuid)
        {
            SessionCallWithConnection(usr, (s) => RemoteMail.mail.RemoveDomainSignature(s, domainName, signatureGuid));
        }

        /// <summary>
        /// Calls the remoting interface to get the domain message signature mappings
        /// </summary>
        /// <param name="usr">The <see cref="UserData"/> of the user logged into the web UI</param>
        /// <param name="domainName">The domain name</param>
        /// <returns>The domain signature mappings</returns>
        public static SignatureMap[] GetDomainSignatureMappings(UserData usr, string domainName)
        {
            return SessionCallWithConnection<SignatureMap[]>(usr, (s) => RemoteMail.mail.GetDomainSignatureMappings(s, domainName));
        }

        /// <summary>
        /// Calls the remoting interface to save the domain message signature mappings
        /// </summary>
        /// <param name="usr">The <see cref="UserData"/> of the user logged into the web UI.</param>
        /// <param name="domainName">The domain name</param>
        /// <param name="signatureMappings">The mappings to save</param>
        public static void SetDomainSignatureMappings(UserData usr, string domainName, SignatureMap[] signatureMappings)
        {
            // The service returns nothing; the whole mapping array replaces the domain's.
            SessionCallWithConnection(usr, (s) => RemoteMail.mail.SetDomainSignatureMappings(s, domainName, signatureMappings));
        }
        #endregion

        #region User
        /// <summary>
        /// Calls the remoting interface to get the message signatures of a user
        /// </summary>
        /// <param name="usr">The <see cref="UserData"/> of the user logged into the web UI.</param>
        /// <param name="email">The email address</param>
        /// <returns>The user's signatures</returns>
        public static SignatureConfig[] GetUsersSignatures(UserData usr, string email)
        {
            return SessionCallWithConnection<SignatureConfig[]>(usr, (s) => RemoteMail.mail.GetUsersSignatures(s, email));
        }

        /// <summary>
        /// Calls the remoting interface to get a single message signature of a user
        /// </summary>
        /// <param name="usr">The <see cref="UserData"/> of the user logged into the web UI.</param>
        /// <param name="email">The email address</param>
        /// <param name="guid">The guid of the signature</param>
        /// <returns>The user's signature</returns>
        public static SignatureConfig GetUsersSignature(UserData usr, string email, string guid)
        {
            return SessionCallWithConnection<SignatureConfig>(usr, (s) => RemoteMail.mail.GetUsersSignature(s, email, guid));
        }

        /// <summary>
        /// Calls the remoting interface to add a message signature to a user
        /// </summary>
        /// <param name="usr">The <see cref="UserData"/> of the user logged into the web UI.</param>
        /// <param name="email">The email address</param>
        /// <param name="signature">The signature to add</param>
        public static void AddUserSignature(UserData usr, string email, SignatureConfig signature)
        {
            // On a timeout the add is repeated, so the same signature may be sent twice.
            SessionCallWithConnection(usr, (s) => RemoteMail.mail.AddUserSignature(s, email, signature));
        }

        /// <summary>
        /// Calls the remoting interface to update a message signature of a user
        /// </summary>
        /// <param name="usr">The <see cref="UserData"/> of the user logged into the web UI.</param>
        /// <param name="email">The email address</param>
        /// <param name="signature">The signature to update</param>
        public static void UpdateUserSignature(UserData usr, string email, SignatureConfig signature)
        {
            SessionCallWithConnection(usr, (s) => RemoteMail.mail.UpdateUserSignature(s, email, signature));
        }

        /// <summary>
        /// Calls the remoting interface to remove a message signature from a user
        /// </summary>
        /// <param name="usr">The <see cref="UserData"/> of the user logged into the web UI.</param>
        /// <param name="email">The email address</param>
        /// <param name="signatureGuid">The guid of the signature to remove</param>
        public static void RemoveUsersSignature(UserData usr, string email, string signatureGuid)
        {
            SessionCallWithConnection(usr, (s) => RemoteMail.mail.RemoveUsersSignature(s, email, signatureGuid));
        }

        /// <summary>
        /// Calls the remoting interface to get the message signature mappings for a users email address
        /// </summary>
        /// <param name="usr">The <see cref="UserData"/> of the user logged into the web UI.</param>
        /// <param name="emailAddress">The email address</param>
        /// <returns>The signature mapping</returns>
        public static SignatureMap[] GetUserSignatureMappings(UserData usr, string emailAddress)
        {
            return SessionCallWithConnection<SignatureMap[]>(usr, (s) => RemoteMail.mail.GetUserSignatureMappings(s, emailAddress));
        }

        /// <summary>
        /// Calls the remoting interface to set the message signature mappings for an email address
        /// </summary>
        /// <param name="usr">The <see cref="UserData"/> of the user logged into the web UI.</param>
        /// <param name="emailAddress">The email address</param>
        /// <param name="signatureMappings">The array of signature mappings to set</param>
        public static void SetUserSignatureMappings(UserData usr, string emailAddress, SignatureMap[] signatureMappings)
        {
            // The whole mapping array is replaced in one call and re-sent in full on a retry.
            SessionCallWithConnection(usr, (s) => RemoteMail.mail.SetUserSignatureMappings(s, emailAddress, signatureMappings));
        }
        #endregion
        #endregion

        /// <summary>
        /// Calls the remoting service with an active connection and makes the function call to the remoting service.
        /// </summary>
        /// <typeparam name="T">The type of value that will be returned.</typeparam>
        /// <param name="usr">The <see cref="UserData"/> of the user logged in.</param>
        /// <param name="f">The function to call on the remoting service.</param>
        /// <returns>The value returned by the remoting service.</returns>
        /// <remarks>Attempts to make the remoting call twice. If the session has timed out, the connection is re-established before making the second try.</remarks>
        private static T SessionCallWithConnection<T>(UserData usr, Func<string, T> f)
		{
			// Only a SessionTimeOutException leads to a retry. Any other exception, including the
			// one from the connection check, passes straight to the caller with no second attempt.
			try
			{
				// The connection check runs before the tracker is created, so a call that fails it
				// is never counted by RemotingTracker.
				RemoteMail.ThrowErrorIfNotConnected();
				// The tracker's scope covers only the remote call itself, and it is disposed even
				// when that call throws.
				using (new RemotingTracker())
					return f(usr.SessionStr);
			}
			catch (SessionTimeOutException)
			{
				// RefreshSession takes usr by ref, so the renewed session replaces only this
				// method's copy of the reference. The retry below reads usr.SessionStr again, so
				// it receives the new session, not the stale one.
				RefreshSession(ref usr);
				// The connection is checked again because it may have dropped while the session
				// was being renewed.
				RemoteMail.ThrowErrorIfNotConnected();
				// The call is retried once only. A second SessionTimeOutException here is not
				// caught and reaches the caller.
				using (new RemotingTracker())
					return f(usr.SessionStr);
			}
		}

		/// <summary>
		/// Calls the remoting service with an active connection and makes the function call to the remoting service.
		/// </summary>
		/// <param name="usr">The <see cref="UserData"/> of the user logged in.</param>
		/// <param name="f">The function to call on the remoting service.</param>
		/// <remarks>Attempts to make the remoting call twice. If the session has timed out, the connection is re-established before making the second try.</remarks>
		private static void SessionCallWithConnection(UserData usr, Action<string> f)
		{
			// This mirrors the generic overload for calls that return nothing. The same single
			// retry applies, but only after a session timeout.
			try
			{
				RemoteMail.ThrowErrorIfNotConnected();
				using (new RemotingTracker())
					f(usr.SessionStr);
			}
			catch (SessionTimeOutException)
			{
				// The callback is invoked a second time after a timeout, so the remote operation
				// can run twice if the first attempt had already taken effect before the timeout
				// was raised.
				RefreshSession(ref usr);
				RemoteMail.ThrowErrorIfNotConnected();
				using (new RemotingTracker())
					f(usr.SessionStr);
			}
		}

		/// <summary>
		/// Calls the remoting service regardless of the connection status and makes the function call to the remoting service.
		/// </summary>
		/// <typeparam name="T">The type of value that will be returned.</typeparam>
		/// <param name="usr">The <see cref="UserData"/> of the user logged in.</param>
		/// <param name="f">The function to call on the remoting service.</param>
		/// <returns>The value returned by the remoting service.</returns>
		/// <remarks>Attempts to make the remoting call twice. If the session has timed out, the connection is re-established before making the second try.</remarks>
		private static T SessionCall<T>(UserData usr, Func<string, T> f)
		{
			// No connection check or RemotingTracker is applied here. Callers that want tracking
			// must create the tracker inside the callback, as GetCurrentMigrations does.
			try
			{
				return f(usr.SessionStr);
			}
			catch (SessionTimeOutException)
			{
				// The session is renewed through the local usr copy. The retry reads SessionStr
				// afresh, and a second timeout is not caught.
				RefreshSession(ref usr);
				return f(usr.SessionStr);
			}
		}

		/// <summary>
		/// Calls the remoting service regardless of the connection status and makes the function call to the remoting service.
		/// </summary>
		/// <param name="usr">The <see cref="UserData"/> of the user logged in.</param>
		/// <param name="f">The function to call on the remoting service.</param>
		/// <remarks>Attempts to make the remoting call twice. If the session has timed out, the connection is re-established before making the second try.</remarks>
		private static void SessionCall(UserData usr, Action<string> f)
		{
			// This is the void form of SessionCall. It performs the same one-time retry after a
			// session timeout, with no connection check.
			try
			{
				f(usr.SessionStr);
			}
			catch (SessionTimeOutException)
			{
				// Renewal happens only on a timeout. Other exceptions from the first call
				// propagate unchanged.
				RefreshSession(ref usr);
				f(usr.SessionStr);
			}
		}

		/// <summary>
		/// Logs the address (or the system admin's name) in and records the login; UserData.Empty
		/// when the service refuses it.
		/// </summary>
		public static UserData Login(string userName, string password)
		{
			return Login(userName, password, true);
		}

		/// <summary>
		/// The login of a web service call. The service keeps no count of failed attempts, so the
		/// result is never null (the callers' "too many attempts" answer).
		/// </summary>
		public static UserData Login(string userName, string password, System.Web.HttpContext context)
		{
			return Login(userName, password, true);
		}

		/// <summary>
		/// Takes a key from the service, encrypts the login with it (the key's characters seed the
		/// service's cipher) and logs in; recordLogin false leaves the last-login times as they are
		/// (sync protocols, session renewal).
		/// </summary>
		public static UserData Login(string userName, string password, bool recordLogin)
		{
			return Login(userName, password, recordLogin, false);
		}

		/// <summary>
		/// isImpersonationLogin: an administrator logs in as the user (the service lets it through
		/// as such).
		/// </summary>
		public static UserData Login(string userName, string password, bool recordLogin, bool isImpersonationLogin)
		{
			RemoteMail.ThrowErrorIfNotConnected();
			using (new RemotingTracker())
			{
				string initializationStr = RemoteMail.mail.InitializeSession();
				string key = RenbeRix.Login.BytesToString(Convert.FromBase64String(initializationStr));
				return RemoteMail.mail.Login(initializationStr, LoginEncrypt(key, userName), LoginEncrypt(key, password), recordLogin, isImpersonationLogin);
			}
		}

		private static byte[] LoginEncrypt(string key, string text)
		{
			EvbeDex.Common.CryptographyHelper cryptHelper = new EvbeDex.Common.CryptographyHelper(EvbeDex.Common.CryptographyHelper.Method.ModifiedBlock);
			Random rnd = new Random(key.GetHashCode());
			cryptHelper.SetKey(ref rnd);
			return cryptHelper.Encode(RenbeRix.Login.StringToBytes(text));
		}

		/// <summary>
		/// Logs the user in again after its session timed out (the system admin, who has no domain,
		/// by name; others by address; the web interface's own session of no name as bypassStr
		/// does) and replaces usr with the new login.
		/// </summary>
		private static void RefreshSession(ref UserData usr)
		{
			if (string.IsNullOrEmpty(usr.UserName))
			{
				usr = RenewBypass(usr.SessionStr);
				return;
			}
			RefreshSession(string.IsNullOrEmpty(usr.Domain) ? usr.UserName : usr.UserName + "@" + usr.Domain, usr.Password, ref usr);
		}

		/// <summary>
		/// Logs in again with the given login and password; a refused login keeps the session
		/// timed out.
		/// </summary>
		private static void RefreshSession(string login, string password, ref UserData usr)
		{
			UserData renewed = Login(login, password, false);
			if (renewed == null || renewed == UserData.Empty)
				throw new SessionTimeOutException();
			usr = renewed;
		}

		/// <summary>
		/// Calls the remoting interface to remove a migration from the queue by a guid
		/// </summary>
		/// <param name="g">The guid to remove</param>
		public static void RemoveFromMigrationQueue(Guid g)
		{
			// There is no session or connection check. The call is only wrapped in the tracker,
			// and any failure reaches the caller directly.
			using (new RemotingTracker())
				RemoteMail.mail.RemoveFromMigrationQueue(g);
		}

		/// <summary>
		/// Ends the migration of the guid: a queued one leaves the queue, the account import page's
		/// one-time import of that account stops. An empty guid (no import started from the page) ends none.
		/// </summary>
		public static void KillMigration(UserData usr, string migrationGuid)
		{
			Guid g;
			if (Guid.TryParse(migrationGuid, out g))
				RemoveFromMigrationQueue(g);
		}

		/// <summary>
		/// Whether the user's mailbox has room for a migration into it: its use is below its
		/// limit (the source account's size is not asked).
		/// </summary>
		public static bool CheckMigrationSize(UserData usr, string email, IMailAccountConfig account)
		{
			DiskSpaceUsage usage = GetDiskSpaceForUser(usr, email);
			return usage.maxDiskSpace == 0 || usage.diskSpace < usage.maxDiskSpace;
		}

		/// <summary>
		/// Returns the current migrations
		/// </summary>
		/// <param name="usr"><see cref="UserData"/> of the administrator performing the action</param>
		/// <returns>The currently queued migrations</returns>
		public static List<MigrationGridItem> GetCurrentMigrations(UserData usr)
		{
			// The tracker is created inside the callback because SessionCall adds none. This means
			// each of the up to two attempts gets its own tracker scope.
			return SessionCall(usr, (s) => { using (new RemotingTracker()) return RemoteMail.mail.GetCurrentMigrations(s); });
		}

		/// <summary>
		/// Returns the current migration queue status
		/// </summary>
		/// <returns>A <see cref="String"/>array containing the current queue status</returns>
		public static string[] GetMigrationQueueStatus()
		{
			// The status is read without a session and without any retry on failure.
			using (new RemotingTracker())
				return RemoteMail.mail.GetMigrationQueueStatus();
		}

		/// <summary>
		/// Calls the remoting interface to queue a migration with the specified configuration
		/// </summary>
		/// <param name="configParameters">A <see cref="Dictionary"/> of <see cref="String"/>, <see cref="String"/> containing the configuration parameters to be used</param>
		public static void QueueMigrationRequest(Dictionary<string, string> configParameters)
		{
			// configParameters is passed to the remote service unchanged. No validation takes
			// place on this side.
			using (new RemotingTracker())
				RemoteMail.mail.QueueMigrationRequest(configParameters);
		}
	}
}
