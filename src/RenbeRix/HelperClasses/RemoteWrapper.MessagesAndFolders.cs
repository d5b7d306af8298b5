using System;
using System.Collections;
using System.Collections.Generic;
using System.Web.Mail;

using ZallaLio;
using ZallaLio.Config;
using ZallaLio.Config.Exceptions;
using ZallaLio.Config.Messages;
using ZallaLio.Config.Searching;
using ZallaLio.RemoteInterface;
using ZallaLio.RemoteInterface.DataClasses;
using ZallaLio.Common.RemoteInterface.DataClasses.EWS;
using EvbeDex.Common.IO.Logging;
using EvbeDex.ZallaLio.Remoting;
using EvbeDex.Common.IO;
using FolderInfo = EvbeDex.ZallaLio.MailStore.FolderInfo;
using RenbeRix.HelperClasses.Users;
using System.Linq;

namespace RenbeRix.HelperClasses
{
	/// <summary>
	/// Class that contains the functionality for calling remote calls.  This controls the handling
	/// of session time outs and creating new sessions.
	/// </summary>
	public static partial class RemoteWrapper
	{
		#region Public Static Methods
		/// <summary>
		/// Gets the message UIDs in a given mailbox folder.
		/// </summary>
		/// <param name="userData">The user to process the request for.</param>
		/// <param name="folder">The folder to get the UIDs for.</param>
		/// <param name="sortType">How to sort the messages.</param>
		/// <returns>A list of the UIDs in a folder.</returns>
		public static List<uint> GetMessageUIDs(UserData userData, string ownerEmail, string folder, uint startUID, uint endUID, bool all, MessageSortType sortType, bool SortAscending)
		{
			// A request with no sort order falls back to sorting by date received, so the remote
			// call never gets None.
			if (sortType == MessageSortType.None)
				sortType = MessageSortType.InternalDate;

			List<uint> msgUids = null;
			// Only a session timeout is retried, and only once. A second timeout, or any other
			// exception from either attempt, goes to the caller.
			try
			{
                RemoteMail.ThrowErrorIfNotConnected();
                using (RemotingTracker tracker = new RemotingTracker("GetMessageUIDs"))
				    msgUids = RemoteMail.mail.GetMessageUIDs(userData.SessionStr, userData.EmailAddress, ownerEmail, folder, startUID, endUID, all, sortType, SortAscending);
			}
			catch (SessionTimeOutException)
			{
				// The session is rebuilt from the user name, domain and stored password. The new
				// session string is then read back from userData for the retry.
				RefreshSession(userData.UserName + "@" + userData.Domain, userData.Password, ref userData);

                RemoteMail.ThrowErrorIfNotConnected();
				using (RemotingTracker tracker = new RemotingTracker("GetMessageUIDs"))
				    msgUids = RemoteMail.mail.GetMessageUIDs(userData.SessionStr, userData.EmailAddress, ownerEmail, folder, startUID, endUID, all, sortType, SortAscending);
			}

			// This can still be null if the remote call itself returned null.
			return msgUids;
		}

		/// <summary>
		/// Gets a message based on the owner email, folder and uid.
		/// </summary>
		/// <param name="usr">The user object to connect to the remote server</param>
		/// <param name="ownerEmail">The email address that owns the folder.</param>
		/// <param name="folder">The folder that contains the message.</param>
		/// <param name="uid">The message UID to get information for.</param>
		/// <returns>The message.</returns>
		public static MessageData GetMessage(UserData usr, string ownerEmail, string folder, uint uid)
		{
			// This overload always passes true for markUnread.
			return GetMessage(usr, ownerEmail, folder, uid, true);
		}

		/// <summary>
		/// Gets a message based on the owner email, folder and uid.
		/// </summary>
		/// <param name="usr">The user object to connect to the remote server</param>
		/// <param name="ownerEmail">The email address that owns the folder.</param>
		/// <param name="folder">The folder that contains the message.</param>
		/// <param name="uid">The message UID to get information for.</param>
		/// <param name="markUnread">Marks the message read or unread.</param>
		/// <returns>The message.</returns>
		public static MessageData GetMessage(UserData usr, string ownerEmail, string folder, uint uid, bool markUnread)
		{
			// Any failure is turned into a placeholder message instead of an exception, including
			// one from DecodeMessageData. Callers cannot tell a missing message from a connection
			// or session error.
			try
			{
				// Session renewal and the connection check are left to SessionCallWithConnection,
				// which gets the session string through sessionStr.
				MessageData msg = SessionCallWithConnection<MessageData>(usr, (sessionStr) => RemoteMail.mail.GetMessage(sessionStr, ownerEmail, folder, uid, markUnread));
				// The message is decoded in place before it is returned, so callers always get
				// decoded data.
				DecodeMessageData(msg);
				return msg;
			}
			catch
			{
				// The placeholder is a single text/plain part whose body is the localized "message
				// does not exist" string.
				return new MessageData
				{
					mainPart = 
					{
						type = "text",
						subType = "plain",
						text = GlobalStrings.MessageDoesNotExist
					}
				};
			}
		}

		/// <summary>
		/// Gets just the attachment info for a message
		/// </summary>
		/// <param name="USER"></param>
		/// <param name="email">The email address that owns the folder.</param>
		/// <param name="folder">The folder that contains the message.</param>
		/// <param name="uid">The message UID to get information for.</param>
		/// <returns></returns>
		public static AttachmentData[] GetAttachmentInfo(UserData USER, string email, string folder, uint uid)
		{
			AttachmentData[] atts = null;

			try
			{
			    // Unlike the other calls, this one checks the connection inline and throws a plain
			    // Exception, not the one ThrowErrorIfNotConnected raises.
			    if (!RemoteMail.IsConnected)
			        throw new Exception("Not connected to remote server.");
				using (RemotingTracker tracker = new RemotingTracker("GetAttachmentInfo"))
				    atts = RemoteMail.mail.GetAttachmentInfo(USER.SessionStr, email, folder, uid);
			}
			catch (SessionTimeOutException)
			{
				// A timeout is recovered by a full login with the stored address and password. The
				// retry uses the session from that login, and a second timeout propagates.
				USER = Login(USER.EmailAddress, USER.Password, false);

			    if (!RemoteMail.IsConnected)
			        throw new Exception("Not connected to remote server.");

				using (RemotingTracker tracker = new RemotingTracker("GetAttachmentInfo"))
				    atts = RemoteMail.mail.GetAttachmentInfo(USER.SessionStr, email, folder, uid);
			}

			return atts;
		}

		/// <summary>
		/// Gets the full message text (including all headers and attachments)
		/// </summary>
		/// <param name="USER"></param>
		/// <param name="email">The email address that owns the folder.</param>
		/// <param name="folder">The folder that contains the message.</param>
		/// <param name="uid">The message UID to get information for.</param>
		/// <returns></returns>
		public static string GetFullMessageText(UserData USER, string email, string folder, uint uid)
		{
			string message = null;

			try
			{
				// The remote server returns the whole raw message, headers and attachments
				// included, as one string.
				RemoteMail.ThrowErrorIfNotConnected();
				using (RemotingTracker tracker = new RemotingTracker("GetFullMessageText"))
				    message = RemoteMail.mail.GetFullMessageText(USER.SessionStr, email, folder, uid);
			}
			catch (SessionTimeOutException)
			{
				// The session is renewed by a fresh login, and the call is retried once with the
				// new session string.
				USER = Login(USER.EmailAddress, USER.Password, false);

				RemoteMail.ThrowErrorIfNotConnected();
				using (RemotingTracker tracker = new RemotingTracker("GetFullMessageText"))
				    message = RemoteMail.mail.GetFullMessageText(USER.SessionStr, email, folder, uid);
			}

			return message;
		}

		/// <summary>
		/// Gets a message part based on the owner email, folder, uid and part ID.
		/// </summary>
		/// <param name="usr">The user object to connect to the remote server</param>
		/// <param name="email">The email address that owns the folder.</param>
		/// <param name="folder">The folder that contains the message.</param>
		/// <param name="uid">The message UID to get information for.</param>
		/// <param name="partID">The ID of the message part.</param>
		/// <returns>The message part.</returns>
		public static MessagePartData GetMessagePart(UserData usr, string email, string folder, uint uid, int partID)
		{
			// Session renewal and the connection check are left to SessionCallWithConnection.
			return SessionCallWithConnection(usr, (sessionStr) => RemoteMail.mail.GetMessagePart(sessionStr, email, folder, uid, partID));
		}

		/// <summary>
		/// Gets the message info based on the owner email, folder and uid.
		/// </summary>
		/// <param name="usr">The user object to connect to the remote server</param>
		/// <param name="email">The email address that owns the folder.</param>
		/// <param name="folder">The folder that contains the message.</param>
		/// <param name="uid">The message UID to get information for.</param>
		/// <returns>The message info.</returns>
		public static MessageInfo GetMessageInfo(UserData usr, string email, string folder, uint uid)
		{
			// The info is decoded in place before it is returned.
			MessageInfo info = SessionCallWithConnection(usr, (sessionStr) => RemoteMail.mail.GetMessageInfo(sessionStr, email, folder, uid));
			DecodeMessageInfo(info);
			return info;
		}
		#endregion

		#region Search
		/// <summary>
		/// The results and the total hit count come back together. startIndex and endIndex page the
		/// results, while TotalCount covers every match.
		/// </summary>
		public static MessageInfoContainer SearchMailbox(UserData usr, string email, string folder, EmailSearchQuery query, int startIndex, int endIndex)
		{
			MessageInfoContainer resultTotalContainer = new MessageInfoContainer();
			// totalCount stays 0 unless a remote call completes and sets its out value.
			int totalCount = 0;
			try
			{
                RemoteMail.ThrowErrorIfNotConnected();
                using (RemotingTracker tracker = new RemotingTracker("SearchMailbox"))
				    resultTotalContainer.Contents = RemoteMail.mail.SearchMailbox(usr.SessionStr, email, folder, query, startIndex, endIndex, out totalCount);
			}
			catch (SessionTimeOutException)
			{
				// The session is refreshed in place through ref, and the search is retried once. A
				// second timeout propagates.
				RefreshSession(ref usr);

                RemoteMail.ThrowErrorIfNotConnected();
				using (RemotingTracker tracker = new RemotingTracker("SearchMailbox"))
				    resultTotalContainer.Contents = RemoteMail.mail.SearchMailbox(usr.SessionStr, email, folder, query, startIndex, endIndex, out totalCount);
			}
			// The total is set after the try so it holds whichever attempt succeeded.
			resultTotalContainer.TotalCount = totalCount;
			return resultTotalContainer;
		}
		#endregion

		#region Message Moving

		/// <summary>
		/// Marks a message as deleted.
		/// </summary>
		/// <param name="usr">The UserData defining the user.</param>
		/// <param name="email">The email address that owns the folder to check.</param>
		/// <param name="folder">The folder that contains the messages.</param>
		/// <param name="uids">The messages to mark as deleted.</param>
		private static void MarkMessageAsDeleted(UserData usr, string email, string folder, uint[] uids)
		{
			// Deleted messages are also flagged as seen, so they do not show as unread wherever
			// they end up.
			MessageFlagsUpdateData flags = new MessageFlagsUpdateData();
			flags.IsDeleted = MessageFlagUpdateType.True;
			flags.IsSeen = MessageFlagUpdateType.True;
			// The flags cover every UID in the array in one remote call.
			SessionCallWithConnection(usr, (sessionStr) => RemoteMail.mail.StoreMessageFlags(sessionStr, email, folder, uids, flags));
		}

		/// <summary>
		/// Expunges all messages marked for deletion.
		/// </summary>
		/// <param name="usr">The UserData defining the user.</param>
		/// <param name="email">The email address that owns the folder to check.</param>
		/// <param name="folder">The folder to expunge.</param>
		public static void ExpungeMessages(UserData usr, string email, string folder)
		{
			// This removes every message in the folder that is flagged deleted, not only the ones
			// from the last delete call.
			SessionCallWithConnection(usr, (sessionStr) => RemoteMail.mail.ExpungeMessages(sessionStr, email, folder));
		}

		/// <summary>
		/// Moves messages to the deleted items folder based on the users settings.
		/// </summary>
		/// <param name="USER">The UserData defining the user.</param>
		/// <param name="email">The email address that owns the folder to check.</param>
		/// <param name="folder">The folder that contains the messages.</param>
		public static void MoveMessagesToDeletedItems(UserData USER, string email, string folder)
		{
			try
			{
                // The remote server chooses which messages to move; only the owner and the source
                // folder are passed.
                RemoteMail.ThrowErrorIfNotConnected();
				using (RemotingTracker tracker = new RemotingTracker("MoveMessagesToDeletedItems"))
					RemoteMail.mail.MoveMessagesToDeletedItems(USER.SessionStr, email, folder);
			}
			catch (SessionTimeOutException)
			{
				// The session is renewed by a full login, and the move is retried once.
				USER = Login(USER.EmailAddress, USER.Password, false);

				RemoteMail.ThrowErrorIfNotConnected();
				using (RemotingTracker tracker = new RemotingTracker("MoveMessagesToDeletedItems"))
				    RemoteMail.mail.MoveMessagesToDeletedItems(USER.SessionStr, email, folder);
			}
		}

		#endregion

		#region Message Deleting
		/// <summary>
		/// Deletes a message from an owned mail folder.
		/// </summary>
		/// <param name="USER"></param>
		/// <param name="folder"></param>
		/// <param name="uid"></param>
		/// <param name="DoNotMove">True to not allow the process to move the message to the deleted items.</param>
		public static void DeleteMessage(UserData USER, string ownerEmail, string folder, uint uid, bool DoNotMove)
		{
			// A single UID is wrapped in a one-element array, so it goes through the same rules as
			// a batch delete.
			DeleteMessages(USER, ownerEmail, folder, new uint[] { uid }, DoNotMove);
		}

		/// <summary>
		/// Deletes a message from an owned mail folder.
		/// </summary>
		/// <param name="USER"></param>
		/// <param name="ownerEmail">The email address that owns the folder to check.</param>
		/// <param name="folder"></param>
		/// <param name="uids"></param>
		/// <param name="DoNotMove">True to not allow the process to move the message to the deleted items.</param>
		public static void DeleteMessages(UserData USER, string ownerEmail, string folder, uint[] uids, bool DoNotMove)
		{
			// Get the delete option (remove completely or move to deleted items);
			// the user may have specified to just completely remove them.
			DeleteOptionType deleteOption = GetUsersMailSettings(USER, ownerEmail).DeleteOption;

			// Check to see whether the message is in the Deleted Items folder
			bool inDeletedItemsArea = folder.EqualsInvariant("deleted items");
			// Check to see whether the message is in the Junk Email folder
			bool inJunkEmailArea = folder.EqualsInvariant("junk e-mail");

			// For deleting; if we are going to move the message always move it (for undelete) and
			//		then mark the message as deleted if needed, and then move it to the deleted items
			//		folder based on whether it was marked deleted.  In cases where we don't intend
			//		to move the message (i.e. they chose to delete the message or if they selected the
			//		option to not move to deleted items) then do not move the message since it
			//		will be removed later but we should still mark it as deleted if that is the
			//		selected action.
			if (deleteOption == DeleteOptionType.MoveToDeletedFolder && !inDeletedItemsArea && !inJunkEmailArea)
				MoveMessagesToDeletedItems(USER, ownerEmail, folder);

			// Mark the message for deletion
			try
			{
				// Marking is best effort. A failure here does not stop the move or expunge steps
				// that follow.
				MarkMessageAsDeleted(USER, ownerEmail, folder, uids);
			}
			catch { }

			// If we actually want to delete the message, then we need to move it to the deleted items folder now.
			if (deleteOption == DeleteOptionType.MoveToDeletedFolder
				&& !DoNotMove
				&& !inDeletedItemsArea
				&& !inJunkEmailArea)
				MoveMessagesToDeletedItems(USER, ownerEmail, folder);

			// Update folders if the message is selected to be moved, but do not update folders if the message is not moved -- it is already deleted
			if (deleteOption == DeleteOptionType.MoveToDeletedFolder && !DoNotMove)
				UserCache.UpdateFolderNames(USER, ownerEmail);
			
			// If the action was to remove the message completely, when actually remove the message; otherwise just mark the message read
			// Also, if the message is deleted from the deleted items folder, the message has to be removed completely since we cannot move message in the deleted items area back to the deleted items area
			// Also, if the message should not be moved, we need to remove the message because if we marked the message read
			//		the message will be lost forever since it will not be in the deleted items folder.  This was/is happening
			//		with drag and drop.
			// Also, do not ever leave a message in drafts so always remove
			if (deleteOption == DeleteOptionType.AutoPurge || inDeletedItemsArea || inJunkEmailArea || (deleteOption == DeleteOptionType.MoveToDeletedFolder && DoNotMove) || folder == "drafts")
				ExpungeMessages(USER, ownerEmail, folder);
		}
		#endregion

		#region Folder Values
		/// <summary>
		/// List folders for the folders in the root folder
		/// </summary>
		/// <param name="usr"></param>
		/// <param name="email"></param>
		/// <returns></returns>
		public static Folder[] ListFolders(UserData usr, string email)
		{
			return ListFolders_Inner(usr, email, false);
		}

		/// <summary>
		/// List folders for the folders in the root folder and all children folders
		/// </summary>
		/// <param name="usr"></param>
		/// <param name="email"></param>
		/// <returns></returns>
		public static Folder[] ListFoldersRecursively(UserData usr, string email)
		{
			return ListFolders_Inner(usr, email, true);
		}

		/// <summary>
		/// Lists the folders for a User
		/// </summary>
		/// <param name="usr"></param>
		/// <param name="email"></param>
		/// <param name="recursive"></param>
		/// <returns></returns>
		private static Folder[] ListFolders_Inner(UserData usr, string email, bool recursive)
		{
			// ListFolders is called with the recursive flag, so the same sort covers either the
			// root level or the whole tree.
			Folder[] f = SessionCallWithConnection(usr, (sessionStr) => RemoteMail.mail.ListFolders(sessionStr, email, recursive));

			bool failure = false;

			// Folders are re-sorted by lower-cased name, so ordering ignores case. For example,
			// "Inbox" and "archive" come out as archive, then Inbox.
			SortedList list = new SortedList(f.Length);
			foreach (Folder folder in f)
			{
				try
				{
					// A folder with a null name, or a name already added, throws here and sets
					// failure. In that case the array keeps the order the server sent.
					list.Add(folder.Name.ToLowerInvariant(), folder);
				}
				catch { failure = true; }
			}
			// The sorted order is written back into the same array only when every name could be
			// added.
			if (!failure)
			{
				int i = 0;
				// SortedList.Values enumerates in ascending key order, using ordinal comparison on
				// the lower-cased names.
				foreach (Folder folder in list.Values)
					f[i++] = folder;

				// The list is dropped here; only the array is returned.
				list.Clear();
				list = null;
			}
			return f;
		}

		/// <summary>
		/// Get folder data for the specified directory
		/// </summary>
		/// <param name="usr"></param>
		/// <param name="folder">The folder name or IMAP folder path to parse</param>
		/// <returns></returns>
		public static Folder GetFolder(UserData usr, string ownerEmail, string folder)
		{
			// A non-timeout error on the first attempt still propagates. Only the retry is
			// guarded.
			Folder f = null;
			try
			{
				RemoteMail.ThrowErrorIfNotConnected();
				using (RemotingTracker tracker = new RemotingTracker("GetFolder"))
				    f = RemoteMail.mail.GetFolder(usr.SessionStr, ownerEmail, folder);
			}
			catch (SessionTimeOutException)
			{
				// The session is refreshed in place and the lookup is retried once.
				RefreshSession(ref usr);

				try
				{
					RemoteMail.ThrowErrorIfNotConnected();
					using (RemotingTracker tracker = new RemotingTracker("GetFolder"))
					    f = RemoteMail.mail.GetFolder(usr.SessionStr, ownerEmail, folder);
				}
				catch
				{
					// Any failure on the retry returns Folder.Empty rather than throwing.
					f = Folder.Empty;
				}
			}

			return f;
		}

		/// <summary>
		/// Gets the info for a folder.
		/// </summary>
		/// <param name="usr">The UserData defining the user.</param>
		/// <param name="ownerEmail">The email address that owns the folder.</param>
		/// <param name="folder">The folder to get the info for.</param>
		/// <returns>The folder info.</returns>
		public static FolderInfo GetFolderInfo(UserData usr, string ownerEmail, string folder)
		{
			// Session renewal and the connection check are left to SessionCallWithConnection.
			return SessionCallWithConnection(usr, (sessionStr) =>
				RemoteMail.mail.GetFolderInfo(sessionStr, ownerEmail, folder));
		}
		#endregion

		/// <summary>
		/// Gets an alias of a domain, by its name (the part before the @).
		/// </summary>
		/// <param name="usr">The UserData defining the user.</param>
		/// <param name="domainName">The domain of the alias.</param>
		/// <param name="forwardName">The alias name.</param>
		/// <returns>The alias, or AliasData.Empty when the domain has none by that name.</returns>
		public static ZallaLio.RemoteInterface.DataClasses.AliasData GetAlias(UserData usr, string domainName, string forwardName)
		{
			return SessionCallWithConnection(usr, (sessionStr) => RemoteMail.mail.GetAlias(sessionStr, domainName, forwardName));
		}

		#region EWS Synchronization

		/// <summary>
		/// Gets EWS note deletions from a specified date.
		/// </summary>
		/// <param name="usr">The UserData defining the user.</param>
		/// <param name="emailAddress">The email address that owns the folder.</param>
		/// <param name="syncState">The date to get deletions from.</param>
		/// <returns>The deletions from the date.</returns>
		public static List<EWSContactTaskDeletion> GetEWSNoteDeletions(UserData usr, string emailAddress, DateTime syncState)
		{
			// syncState is a point in time, and only deletions after it are requested.
			return SessionCallWithConnection(usr, (sessionStr) => RemoteMail.mail.GetEWSNoteDeletions(sessionStr, emailAddress, syncState));
		}

		/// <summary>
		/// Gets EWS appointment deletions from a specified date.
		/// </summary>
		/// <param name="usr">The UserData defining the user.</param>
		/// <param name="emailAddress">The email address that owns the folder.</param>
		/// <param name="syncState">The date to get deletions from.</param>
		/// <returns>The deletions from the date.</returns>
		public static List<EWSContactTaskDeletion> GetEWSAppointmentDeletions(UserData usr, string emailAddress, DateTime syncState)
		{
			return SessionCallWithConnection(usr, (sessionStr) => RemoteMail.mail.GetEWSAppointmentDeletions(sessionStr, emailAddress, syncState));
		}

		/// <summary>
		/// Gets EWS contact deletions from a specified date.
		/// </summary>
		/// <param name="usr">The UserData defining the user.</param>
		/// <param name="emailAddress">The email address that owns the folder.</param>
		/// <param name="syncState">The date to get deletions from.</param>
		/// <returns>The deletions from the date.</returns>
		public static List<EWSContactTaskDeletion> GetEWSContactDeletions(UserData usr, string emailAddress, DateTime syncState)
		{
			return SessionCallWithConnection(usr, (sessionStr) => RemoteMail.mail.GetEWSContactDeletions(sessionStr, emailAddress, syncState));
		}

		/// <summary>
		/// Gets EWS task deletions from a specified date.
		/// </summary>
		/// <param name="usr">The UserData defining the user.</param>
		/// <param name="emailAddress">The email address that owns the folder.</param>
		/// <param name="syncState">The date to get deletions from.</param>
		/// <returns>The deletions from the date.</returns>
		public static List<EWSContactTaskDeletion> GetEWSTaskDeletions(UserData usr, string emailAddress, DateTime syncState)
		{
			return SessionCallWithConnection(usr, (sessionStr) => RemoteMail.mail.GetEWSTaskDeletions(sessionStr, emailAddress, syncState));
		}

		/// <summary>
		/// Gets EWS folder events from a specified date.
		/// </summary>
		/// <param name="usr">The UserData defining the user.</param>
		/// <param name="syncState">The date to get folder events from.</param>
		/// <returns>The folder events from the date.</returns>
		public static List<EWSFolderModification> GetEWSFolderEvents(UserData usr, DateTime syncState)
		{
			// Folder events are always read for the session user's own address, never another
			// owner's.
			return SessionCallWithConnection(usr, (sessionStr) => RemoteMail.mail.GetEWSFolderEvents(sessionStr, usr.EmailAddress, syncState));
		}

		/// <summary>
		/// Deletes the EWS sync for a user.
		/// </summary>
		/// <param name="usr">The UserData defining the user.</param>
		public static void DeleteEWSSync(UserData usr)
		{
			// The address is copied into a local before the call, so the lambda uses the value as
			// it was on entry.
			var emailAddress = usr.EmailAddress;
			SessionCallWithConnection(usr, (sessionStr) => RemoteMail.mail.DeleteEWSSync(sessionStr, emailAddress));
		}

		/// <summary>
		/// Checks for the Exchange Web Services installation
		/// </summary>
		/// <param name="usr">The UserData defining the user.</param>
		/// <param name="ewsLastSync">The last date run.</param>
		/// <returns>True if the Exchange Web Services installation exists and is valid.</returns>
		public static bool CheckExchangeWebServicesSync(UserData usr, out DateTime ewsLastSync)
		{
			// result stays false unless a remote call completes.
			var result = false;

			try
			{
                RemoteMail.ThrowErrorIfNotConnected();
				using (RemotingTracker tracker = new RemotingTracker("CheckExchangeWebServicesSync"))
				    result = RemoteMail.mail.CheckExchangeWebServicesSync(usr.SessionStr, usr.EmailAddress, out ewsLastSync);
			}
			catch (SessionTimeOutException)
			{
				// The session is refreshed in place and the check is retried once.
				RefreshSession(ref usr);

                RemoteMail.ThrowErrorIfNotConnected();
				using (RemotingTracker tracker = new RemotingTracker("CheckExchangeWebServicesSync"))
				    result = RemoteMail.mail.CheckExchangeWebServicesSync(usr.SessionStr, usr.EmailAddress, out ewsLastSync);
			}

			return result;
		}

		/// <summary>
		/// Gets the Exchange Web Services folders that are watched by a subscription.
		/// </summary>
		/// <param name="usr">The UserData defining the user.</param>
		/// <param name="subscriptionID">The EWS subscription ID.</param>
		/// <returns>The folders being watched by the subscription ID.</returns>
		public static string[] GetEWSSubscriptionFolders(UserData usr, string subscriptionID)
		{
			// The address is captured before the call, so the lambda does not read usr during it.
			var emailAddress = usr.EmailAddress;
			return SessionCallWithConnection(usr, (sessionStr) => RemoteMail.mail.GetEWSSubscriptionFolders(sessionStr, emailAddress, subscriptionID));
		}

		/// <summary>
		/// Registers a user for EWS events.
		/// </summary>
		/// <param name="usr">The UserData defining the user.</param>
		/// <param name="folderIDs">The folders that are registered.</param>
		/// <param name="eventFlags">The event flags to watch for.</param>
		/// <param name="timeout">The timeout for the web service subscription.</param>
		/// <returns>A subscription ID representing the client registration.</returns>
		public static string SubscribeEWSEvents(UserData usr, string[] folderIDs, int eventFlags, int timeout)
		{
			// The folder IDs, event flags and timeout are passed to the remote server unchanged.
			// It returns the new subscription ID.
			var emailAddress = usr.EmailAddress;
			return SessionCallWithConnection(usr, (sessionStr) => RemoteMail.mail.SubscribeEWSEvents(sessionStr, emailAddress, folderIDs, eventFlags, timeout));
		}

		/// <summary>
		/// Unregisters a user from the EWS events.
		/// <param name="usr">The UserData defining the user.</param>
		/// <param name="subscriptionID">The subscription ID.</param>
		/// </summary>
		/// <returns>True if the unregistration was successful.</returns>
		public static bool UnsubscribeEWSEvents(UserData usr, string subscriptionID)
		{
			// The address is captured before the call, for the same reason as in the other EWS
			// helpers.
			var emailAddress = usr.EmailAddress;
			return SessionCallWithConnection(usr, (sessionStr) => RemoteMail.mail.UnsubscribeEWSEvents(sessionStr, emailAddress, subscriptionID));
		}

		/// <summary>
		/// Gets modification EWS messages since a specified date.
		/// </summary>
		/// <param name="usr">The UserData defining the user.</param>
		/// <param name="emailAddress">The email address that owns the messages.</param>
		/// <param name="timeSince">The date to get modifications from.</param>
		/// <returns>List of modification EWS messages.</returns>
		public static List<EWSModification> GetModificationEWSMessages(UserData usr, string emailAddress, DateTime timeSince)
		{
			// Only modifications after timeSince are requested, for the given owner address.
			return SessionCallWithConnection(usr, (sessionStr) => RemoteMail.mail.GetModificationEWSMessages(sessionStr, emailAddress, timeSince));
		}
		#endregion

		#region Deleted Folders Methods
		/// <summary>
		/// Gets all the folder IDs and paths.
		/// </summary>
		/// <param name="usr">The user object to connect to the remote server</param>
		/// <returns>Keys are folder IDs, values are folder paths.</returns>
		public static Dictionary<string, string> GetFolderPathsForAllIds(UserData usr)
		{
			// Keys are folder IDs and values are folder paths.
			var emailAddress = usr.EmailAddress;
			return SessionCallWithConnection(usr, (sessionStr) => RemoteMail.mail.GetFolderPathsForAllIds(sessionStr, emailAddress));
		}

		/// <summary>
		/// Gets the folder path from an ID (primarily used for EWS).
		/// </summary>
		/// <param name="usr">The user object to connect to the remote server</param>
		/// <param name="id">The folder ID.</param>
		/// <returns>The path to the folder.</returns>
		public static string GetFolderPathFromID(UserData usr, string id)
		{
			// The ID is resolved against the session user's own folder table.
			var emailAddress = usr.EmailAddress;
			return SessionCallWithConnection(usr, (sessionStr) => RemoteMail.mail.GetFolderPathFromID(sessionStr, emailAddress, id));
		}

		/// <summary>
		/// Gets the folder from an ID (primarily used for EWS).
		/// </summary>
		/// <param name="usr">The user object to connect to the remote server</param>
		/// <param name="id">The folder ID.</param>
		/// <returns>The folder.</returns>
		public static Folder GetFolderFromID(UserData usr, string id)
		{
			// The folder is looked up by ID in the session user's own table.
			var emailAddress = usr.EmailAddress;
			return SessionCallWithConnection(usr, (sessionStr) => RemoteMail.mail.GetFolderFromID(sessionStr, emailAddress, id));
		}

		/// <summary>
		/// Gets all the folder IDs (primarily used for EWS).
		/// </summary>
		/// <param name="usr">The UserData defining the user.</param>
		/// <returns>Array of folder IDs.</returns>
		public static string[] GetAllFolderIDS(UserData usr)
		{
			// All IDs are read for the session user's own address.
			var emailAddress = usr.EmailAddress;
			return SessionCallWithConnection(usr, (sessionStr) => RemoteMail.mail.GetAllFolderIds(sessionStr, emailAddress));
		}

		/// <summary>
		/// Gets the last modified UTC time for a folder
		/// </summary>
		/// <param name="usr">The UserData defining the user.</param>
		/// <param name="emailAddress">The email address that owns the folder.</param>
		/// <param name="folderPath">The folder path.</param>
		/// <returns>The time the folder was last modified in UTC format.</returns>
		public static DateTime GetLastModifiedUTC(UserData usr, string emailAddress, string folderPath)
		{
			// Both attempts return from inside the using block, so the tracker is disposed after
			// the value is read.
			try
			{
                RemoteMail.ThrowErrorIfNotConnected();
				using (RemotingTracker tracker = new RemotingTracker("GetLastModifiedUTC"))
				    return RemoteMail.mail.GetLastModifiedUtc(usr.SessionStr, emailAddress, folderPath);
			}
			catch (SessionTimeOutException)
			{
				// The session is refreshed in place and the call is retried once. A second timeout
				// propagates.
				RefreshSession(ref usr);

                RemoteMail.ThrowErrorIfNotConnected();
				using (RemotingTracker tracker = new RemotingTracker("GetLastModifiedUTC"))
				    return RemoteMail.mail.GetLastModifiedUtc(usr.SessionStr, emailAddress, folderPath);
			}
		}

		/// <summary>
		/// Removes an ID from the user IDs table.
		/// </summary>
		/// <param name="usr">The UserData defining the user.</param>
		/// <param name="folderPath">The folder path.</param>
		public static void RemoveFolderIDEntry(UserData usr, string folderPath)
		{
			// The entry is removed by folder path, for the session user's own table.
			var emailAddress = usr.EmailAddress;
			SessionCallWithConnection(usr, (sessionStr) => RemoteMail.mail.RemoveFolderIDEntry(sessionStr, emailAddress, folderPath));
		}

		/// <summary>
		/// Updates the leaf of a folder path by ID in the user IDs table.
		/// </summary>
		/// <param name="usr">The UserData defining the user.</param>
		/// <param name="folderPath">The folder path to update.</param>
		/// <param name="newFolderName">The name to change leaf to.</param>
		public static void UpdateFolderIDEntry(UserData usr, string folderPath, string newFolderName)
		{
			// Only the leaf name of the path changes. The ID stays the same.
			var emailAddress = usr.EmailAddress;
			SessionCallWithConnection(usr, (sessionStr) => RemoteMail.mail.UpdateFolderIDEntry(sessionStr, emailAddress, folderPath, newFolderName));
		}

		/// <summary>
		/// Updates the whole folder path in the user IDs table.
		/// </summary>
		/// <param name="usr">The UserData defining the user.</param>
		/// <param name="folderPath">The folder path to update.</param>
		/// <param name="newPath">The path to change for the folder path.</param>
		public static void UpdateFolderIDPath(UserData usr, string folderPath, string newPath)
		{
			// The whole path is replaced, while the ID stays mapped to the entry.
			var emailAddress = usr.EmailAddress;
			SessionCallWithConnection(usr, (sessionStr) => RemoteMail.mail.UpdateFolderIDPath(sessionStr, emailAddress, folderPath, newPath));
		}

		/// <summary>
		/// Adds a folder path into the user IDs table.
		/// </summary>
		/// <param name="usr">The UserData defining the user.</param>
		/// <param name="folderPath">The path of the folder to allocate an ID for.</param>
		/// <returns>The ID that was given to the folder.</returns>
		public static string AddFolderIDEntry(UserData usr, string folderPath)
		{
			// The server allocates an ID for the path and returns it.
			var emailAddress = usr.EmailAddress;
			return SessionCallWithConnection(usr, (sessionStr) => RemoteMail.mail.AddFolderIDEntry(sessionStr, emailAddress, folderPath));
		}

		/// <summary>
		/// Gets the folder ID for a folder path.
		/// </summary>
		/// <param name="usr">The UserData defining the user.</param>
		/// <param name="folderPath">The path of the folder to obtain the ID for.</param>
		/// <returns>The ID is the user folders IDs table.</returns>
		public static string GetFolderID(UserData usr, string folderPath)
		{
			// The path is looked up in the session user's own folder ID table.
			var emailAddress = usr.EmailAddress;
			return SessionCallWithConnection(usr, (sessionStr) => RemoteMail.mail.GetFolderID(sessionStr, emailAddress, folderPath));
		}
		#endregion
	}
}
