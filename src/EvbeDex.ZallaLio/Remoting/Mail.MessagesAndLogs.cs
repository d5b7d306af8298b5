using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using EvbeDex.LicensingEx;
using EvbeDex.LicensingEx.Storage.ActivationDetails;
using EvbeDex.ZallaLio.MailStore;
using ZallaLio.RemoteInterface.DataClasses;
using FileSenderBasedOnStream = RenbeRix.HelperClasses.FileStorage.FileSenderBasedOnStream;
using MigrationQueue = EvbeDex.ZallaLio.RelayServer.MessageRetrieval.MigrationQueue;
using StoreFlags = EvbeDex.ZallaLio.MailStore.MessageFlags;

namespace EvbeDex.ZallaLio.Remoting
{
    public partial class Mail
    {
        private const string SentItemsFolder = "Sent Items";

        public void StoreMessageFlags(string sessionStr, string email, string folderName, uint uid, MessageFlagsUpdateData messageFlags, bool ignoreEvent)
        {
            StoreMessageFlags(sessionStr, email, folderName, new uint[] { uid }, messageFlags, ignoreEvent);
        }

        /// <summary>
        /// Copies the messages for the user email (the session decides the access, as for the other
        /// copies) and returns the copies' uids.
        /// </summary>
        public uint[] CopyMessage(string sessionStr, string email, string sourceOwnerEmail, string sourceFolder, string destOwnerEmail, string destFolder, uint[] messageIDs)
        {
            return FoldersCopy(sessionStr, sourceOwnerEmail, sourceFolder, destOwnerEmail, destFolder, messageIDs);
        }

        /// <summary>
        /// Copies the messages, then marks the originals deleted; with doNotMove they are expunged
        /// at once, otherwise they stay marked until the folder is expunged. No folder is made or
        /// removed here, so updateUserFolder is left false.
        /// </summary>
        public uint[] CopyMessageAndDeleteOriginal(string sessionStr, string email, string sourceOwnerEmail, string sourceFolder, string destOwnerEmail, string destFolder, uint[] messageIDs, bool doNotMove, ref bool updateUserFolder)
        {
            uint[] newUids = FoldersCopy(sessionStr, sourceOwnerEmail, sourceFolder, destOwnerEmail, destFolder, messageIDs);
            MessageFlagsUpdateData deleted = new MessageFlagsUpdateData();
            deleted.IsDeleted = MessageFlagUpdateType.True;
            StoreMessageFlags(sessionStr, sourceOwnerEmail, sourceFolder, messageIDs, deleted);
            if (doNotMove)
                ExpungeMessages(sessionStr, sourceOwnerEmail, sourceFolder);
            updateUserFolder = false;
            return newUids;
        }

        public void SendMessage(string sessionStr, string email, string[] recipientsArr, string messageText, bool saveInSentItems)
        {
            SendMessage(sessionStr, email, recipientsArr, messageText);
            if (saveInSentItems)
                SaveInSentItems(email, messageText);
        }

        /// <summary>
        /// Sends the message and keeps a copy in the sender's Sent Items; the id is that copy's
        /// "folder|uid" (the form SaveNewMessage answers).
        /// </summary>
        public string SendMessageGetID(string sessionStr, string email, string[] recipientsArr, string messageText)
        {
            SendMessage(sessionStr, email, recipientsArr, messageText);
            return SentItemsFolder + "|" + SaveInSentItems(email, messageText);
        }

        /// <summary>
        /// Stores the message in the user's folder with the flags set to True in flags and the given
        /// date; answers "folder|uid".
        /// </summary>
        public string SaveNewMessage(string sessionStr, string email, string folderPath, string content, MessageFlagsUpdateData flags, DateTime date)
        {
            CheckSession(sessionStr);
            StoreFlags storeFlags = StoreFlags.Empty;
            storeFlags.isSeen = FoldersFlag(flags.IsSeen, false);
            storeFlags.isDeleted = FoldersFlag(flags.IsDeleted, false);
            storeFlags.isFlagged = FoldersFlag(flags.IsFlagged, false);
            storeFlags.isReplied = FoldersFlag(flags.IsReplied, false);
            storeFlags.isForwarded = FoldersFlag(flags.IsForwarded, false);
            storeFlags.isReceiptChecked = FoldersFlag(flags.IsReceiptChecked, false);
            uint uid = FoldersGetMailbox(email, folderPath).AddMessage(ref content, storeFlags, date);
            return folderPath + "|" + uid;
        }

        /// <summary>
        /// The folder's messages after uid; HighestUID is the folder's highest uid (0 when it is
        /// empty), so a poll that starts with uint.MaxValue finds nothing and the next one finds
        /// what came since.
        /// </summary>
        public global::ZallaLio.Config.Messages.MessagesSince GetMessagesSince(string sessionStr, string ownerEmail, string folder, uint uid)
        {
            global::ZallaLio.Config.Messages.MessagesSince since = GetMessagesAfterUID(sessionStr, ownerEmail, folder, uid);
            since.HighestUID = 0;
            foreach (MessageInfo info in FoldersListMessages(FoldersGetMailbox(ownerEmail, folder), null, true))
                since.HighestUID = Math.Max(since.HighestUID, info.Uid);
            return since;
        }

        /// <summary>
        /// The folder's messages after uid in uid order; HighestUID is the last of them (uid when
        /// there are none), for paging on from there.
        /// </summary>
        public global::ZallaLio.Config.Messages.MessagesSince GetMessagesAfterUID(string sessionStr, string ownerEmail, string folder, uint uid)
        {
            CheckSession(sessionStr);
            global::ZallaLio.Config.Messages.MessagesSince since = new global::ZallaLio.Config.Messages.MessagesSince();
            since.HighestUID = uid;
            List<MessageInfo> list = FoldersListMessages(FoldersGetMailbox(ownerEmail, folder), null, true);
            list.Sort((a, b) => a.Uid.CompareTo(b.Uid));
            foreach (MessageInfo info in list)
            {
                if (info.Uid <= uid)
                    continue;
                since.Messages.Add(new global::ZallaLio.Config.Messages.MessageSinceInfo { UID = info.Uid, Subject = info.Subject, From = info.From });
                since.HighestUID = info.Uid;
            }
            return since;
        }

        private static uint SaveInSentItems(string email, string messageText)
        {
            MailboxManager mm = FoldersGetManager(email);
            Mailbox sent = mm.GetMailbox(SentItemsFolder);
            if (sent == null)
            {
                mm.CreateMailbox(SentItemsFolder);
                sent = mm.GetMailbox(SentItemsFolder);
            }
            StoreFlags flags = StoreFlags.Empty;
            flags.isSeen = true;
            return sent.AddMessage(ref messageText, flags, true);
        }

        /// <summary>
        /// SearchLogFile of each day from start to end, in order.
        /// </summary>
        public string SearchLogFiles(string sessionStr, DateTime start, DateTime end, string type, string searchstring, bool related)
        {
            StringBuilder result = new StringBuilder();
            for (DateTime day = start.Date; day <= end.Date; day = day.AddDays(1))
                result.Append(SearchLogFile(sessionStr, day, type, searchstring, related));
            return result.ToString();
        }

        /// <summary>
        /// The day's log files of the type (as GetLogFile picks them), zipped; null when there are none.
        /// </summary>
        public FileSenderBasedOnStream GetLogFileSender(string sessionStr, DateTime day, string type)
        {
            CheckSession(sessionStr);
            return ZipLogs(DomainsLogFiles(day, type), type);
        }

        /// <summary>
        /// The log files whose name holds the type and that were last written from start to end,
        /// zipped; null when there are none.
        /// </summary>
        public FileSenderBasedOnStream GetLogFilesSender(string sessionStr, DateTime start, DateTime end, string type)
        {
            CheckSession(sessionStr);
            List<string> files = new List<string>();
            string logPath = mailman.settings.PathSettings.logPath;
            if (Directory.Exists(logPath))
            {
                foreach (string file in Directory.GetFiles(logPath))
                {
                    DateTime written = File.GetLastWriteTime(file);
                    if (written >= start && written <= end && Path.GetFileName(file).ToLowerInvariant().Contains(type.ToLowerInvariant()))
                        files.Add(file);
                }
            }
            return ZipLogs(files, type);
        }

        /// <summary>
        /// Zips the files into MailProcessing/{type}-logs.zip beside the service (the zip is deleted
        /// when the sender is disposed).
        /// </summary>
        private static FileSenderBasedOnStream ZipLogs(List<string> files, string type)
        {
            if (files.Count == 0)
                return null;
            string fileName = string.Format("{0}-logs.zip", type);
            string directory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MailProcessing");
            Directory.CreateDirectory(directory);
            string zipPath = Path.Combine(directory, fileName);
            if (File.Exists(zipPath))
                File.Delete(zipPath);
            EvbeDex.ZallaLio.MailStore.Zip.ZipHelper.ZipFiles(files, zipPath);
            if (!File.Exists(zipPath))
                return null;
            FileStream stream = File.OpenRead(zipPath);
            return new FileSenderBasedOnStream(stream, stream.Length, zipPath, fileName, true);
        }

        /// <summary>
        /// Whether the licence's add-on is active (as GetLicenseInfo reports it).
        /// </summary>
        public bool HasCommtouchAntivirus(string sessionStr)
        {
            CheckSession(sessionStr);
            return Wrap1AddOnActive(new License(mailman.settings.Activation).CommtouchAntiVirusAddon);
        }

        public bool HasCommtouchAntispam(string sessionStr)
        {
            CheckSession(sessionStr);
            return Wrap1AddOnActive(new License(mailman.settings.Activation).CommtouchAntiSpamAddon);
        }

        public bool HasMessageSnifferAntispam(string sessionStr)
        {
            CheckSession(sessionStr);
            return Wrap1AddOnActive(new License(mailman.settings.Activation).MessageSnifferAddon);
        }

        private static bool Wrap1AddOnActive(AddOnDetails details)
        {
            return details != null && details.IsActive;
        }

        /// <summary>
        /// The root paths of the machine's fixed drives, and of its network, removable and CD drives
        /// when asked for.
        /// </summary>
        public List<string> GetServerDrives(string sessionStr, bool includeNetworkDrives, bool includeRemovableDrives, bool includeCDRom)
        {
            CheckSession(sessionStr);
            List<string> drives = new List<string>();
            foreach (DriveInfo drive in DriveInfo.GetDrives())
            {
                if (drive.DriveType == DriveType.Fixed
                    || (includeNetworkDrives && drive.DriveType == DriveType.Network)
                    || (includeRemovableDrives && drive.DriveType == DriveType.Removable)
                    || (includeCDRom && drive.DriveType == DriveType.CDRom))
                    drives.Add(drive.Name);
            }
            return drives;
        }

        /// <summary>
        /// Makes the folder when it is missing; true when it is there afterwards.
        /// </summary>
        public bool UseOrCreateFolder(string path)
        {
            Directory.CreateDirectory(path);
            return Directory.Exists(path);
        }

        #region Sender block rules, server messages, mailbox watch, advanced search

        // The SMTP service refuses no sender by rule, the server sends no editable messages of its
        // own, keeps no watch log of mailboxes and has no search over a domain's mail: the lists are
        // empty (an empty list may be set) and the rest is refused.

        public global::ZallaLio.Config.Security.SmtpBlockRule[] GetSmtpBlockRules(string sessionStr)
        {
            CheckSession(sessionStr);
            return new global::ZallaLio.Config.Security.SmtpBlockRule[0];
        }

        public void SetSmtpBlockRules(string sessionStr, global::ZallaLio.Config.Security.SmtpBlockRule[] items)
        {
            CheckSession(sessionStr);
            if (items != null && items.Length > 0)
                throw new InvalidOperationException("This mail service keeps no SMTP sender block rules.");
        }

        public List<global::ZallaLio.Config.GlobalSettings.SystemMessage> GetSystemMessages(string sessionStr)
        {
            CheckSession(sessionStr);
            return new List<global::ZallaLio.Config.GlobalSettings.SystemMessage>();
        }

        public void SetSystemMessage(string sessionStr, string key, string subject, string senderName, string senderEmail, string message)
        {
            CheckSession(sessionStr);
            throw new InvalidOperationException("This mail service sends no editable system message: " + key);
        }

        public string[] GetMailboxWatchAddresses(string sessionStr)
        {
            CheckSession(sessionStr);
            return new string[0];
        }

        public void SetMailboxWatchAddresses(string sessionStr, bool mailboxWatchLogEnabled, string[] newMailboxWatchAddresses)
        {
            CheckSession(sessionStr);
            if (mailboxWatchLogEnabled || (newMailboxWatchAddresses != null && newMailboxWatchAddresses.Length > 0))
                throw new InvalidOperationException("This mail service keeps no mailbox watch log.");
        }

        public global::ZallaLio.Config.Searching.AdvancedSearchResult DoAdvancedSearch(string sessionStr, string domain, string username, global::ZallaLio.Config.Searching.AdvancedSearch advancedSearch)
        {
            CheckSession(sessionStr);
            throw new InvalidOperationException("This mail service has no advanced search.");
        }

        #endregion

        #region Chat, indexing and migration

        // Chat runs in the separate instant-messaging server (RemoteIM), which keeps no history and
        // no offline roster, and this service runs no search indexer (MailServer starts none): its
        // queues are empty and its actions are refused. Mailbox migrations are queued to and run by
        // the relay server's MigrationQueue, which MailServer starts. A chat
        // history search runs over the logs this service holds, which are none: it ends at once
        // with no conversation found, and a transcript is empty.

        public string GetOfflineChatRoster(string sessionStr, string ownerEmail, string ownerDomain)
        {
            CheckSession(sessionStr);
            throw new InvalidOperationException("This mail service keeps no chat roster.");
        }

        public global::ZallaLio.Config.ChatHistory.ChatHistoryPackage GetChatHistoryByUser(string sessionStr, string domainName, string requestingUserName, string ownerEmail, string contactEmail)
        {
            CheckSession(sessionStr);
            return new global::ZallaLio.Config.ChatHistory.ChatHistoryPackage { OwnerEmail = ownerEmail, ContactEmail = contactEmail };
        }

        public string BeginChatHistorySearch(string sessionStr, string domainName, string requestingUserName, global::ZallaLio.Config.ChatHistory.ChatHistorySearchArgs args)
        {
            CheckSession(sessionStr);
            return Guid.NewGuid().ToString("n");
        }

        public global::ZallaLio.Config.ChatHistory.ChatHistorySearchResults GetChatHistorySearchResults(string sessionStr, string searchGuid, int startIndex, int readCount)
        {
            CheckSession(sessionStr);
            return new global::ZallaLio.Config.ChatHistory.ChatHistorySearchResults { PercentProgress = 100, StartIndex = startIndex };
        }

        public string GetChatHistoryTranscript(string sessionStr, string domainName, string requestingUserName, global::ZallaLio.Config.ChatHistory.ChatHistorySearchArgs args)
        {
            CheckSession(sessionStr);
            return string.Empty;
        }

        public List<global::ZallaLio.Config.Indexing.UserIndexItem> GetIndexProcessingUsers(string sessionStr)
        {
            CheckSession(sessionStr);
            return new List<global::ZallaLio.Config.Indexing.UserIndexItem>();
        }

        public List<global::ZallaLio.Config.Indexing.UserIndexItem> GetIndexQueuedUsers(string sessionStr)
        {
            CheckSession(sessionStr);
            return new List<global::ZallaLio.Config.Indexing.UserIndexItem>();
        }

        public void ReindexUser(string sessionStr, string userName, string domain)
        {
            CheckSession(sessionStr);
            throw new InvalidOperationException("This mail service has no indexing server.");
        }

        /// <summary>
        /// The running one-time imports (DoOneTime*Retrieval), by their account's guid: ending one
        /// stops its sessions and drops its import status and account.
        /// </summary>
        private static readonly Dictionary<string, Action> oneTimeImports = new Dictionary<string, Action>();

        private void AddOneTimeImport(string email, string guid, Action killSessions)
        {
            lock (oneTimeImports)
                oneTimeImports[guid] = () =>
                {
                    killSessions();
                    mailman.MailboxImportManager.RemoveImport(email);
                    User user = GetUser(email);
                    user.popAccountCollection.RemovePopAccount(guid);
                    user.imapAccountCollection.RemoveImapAccount(guid);
                    user.exchangeAccountCollection.RemoveExchangeAccount(guid);
                    user.gmailAccountCollection.RemoveGmailAccount(guid);
                    user.Save();
                };
        }

        /// <summary>
        /// Ends the queued migration of the id, or the one-time import of that account guid (the
        /// account import page's Cancel).
        /// </summary>
        public void RemoveFromMigrationQueue(Guid g)
        {
            MigrationQueue.Remove(g);
            Action kill;
            lock (oneTimeImports)
                if (oneTimeImports.TryGetValue(g.ToString("N"), out kill))
                    oneTimeImports.Remove(g.ToString("N"));
            if (kill != null)
                kill();
        }

        public List<global::ZallaLio.Common.Config.MailRetrieval.MigrationGridItem> GetCurrentMigrations(string sessionStr)
        {
            CheckSession(sessionStr);
            return MigrationQueue.Items;
        }

        /// <summary>
        /// Each migration as "id,destination,status".
        /// </summary>
        public string[] GetMigrationQueueStatus()
        {
            return MigrationQueue.Items.Select(m => m.ID + "," + m.DestinationAddress + "," + m.statusString).ToArray();
        }

        public void QueueMigrationRequest(Dictionary<string, string> configParameters)
        {
            MigrationQueue.Add(configParameters);
        }

        #endregion
    }
}
