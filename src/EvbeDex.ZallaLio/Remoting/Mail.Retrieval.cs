using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using EvbeDex.DNS;
using EvbeDex.LicensingEx;
using EvbeDex.LicensingEx.Storage.ActivationDetails;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.MailStore.MessageArchive;
using EvbeDex.ZallaLio.RelayServer.ImapRetrieval;
using EvbeDex.ZallaLio.RelayServer.PopRetrieval;
using ZallaLio.Config.MailRetrieval;
using ZallaLio.Config.MessageArchive;
using ZallaLio.Config.Messages;
using ZallaLio.Config.PopRetrieval;
using ZallaLio.Config.SmtpAccount;
using ZallaLio.RemoteInterface.DataClasses;

namespace EvbeDex.ZallaLio.Remoting
{
    /// <summary>
    /// The user's POP, IMAP and SMTP accounts, their retrieval, ActiveSync mailboxes and the DNS cache.
    /// </summary>
    public partial class Mail
    {
        #region POP accounts

        public PopAccountConfig[] GetUsersPopAccounts(string sessionStr, string email)
        {
            CheckSession(sessionStr);
            return GetUser(email).popAccountCollection.PopAccounts;
        }

        public PopAccountConfig GetUsersPopAccount(string sessionStr, string email, string guid)
        {
            CheckSession(sessionStr);
            return GetUser(email).popAccountCollection.GetPopAccount(guid);
        }

        public void AddUserPopAccount(string sessionStr, string email, PopAccountConfig popAccount)
        {
            CheckSession(sessionStr);
            User user = GetUser(email);
            user.popAccountCollection.AddPopAccount(popAccount);
            RetrievalSavePop(email, user);
        }

        public void UpdateUserPopAccount(string sessionStr, string email, PopAccountConfig popAccount)
        {
            CheckSession(sessionStr);
            User user = GetUser(email);
            user.popAccountCollection.UpdatePopAccount(popAccount);
            RetrievalSavePop(email, user);
        }

        public void RemoveUsersPopAccount(string sessionStr, string email, string popAccountGuid)
        {
            CheckSession(sessionStr);
            User user = GetUser(email);
            user.popAccountCollection.RemovePopAccount(popAccountGuid);
            RetrievalSavePop(email, user);
        }

        public int GetPopRetrievalCountForDomain(string sessionStr, string domainName)
        {
            CheckSession(sessionStr);
            return mailman.popRetrievalUserCache.GetDomainRetrievalCount(domainName);
        }

        /// <summary>
        /// Starts a retrieval of the one account of the user in the background.
        /// </summary>
        public void RetrievePopMessages(string sessionStr, string email, string popAccountGuid)
        {
            CheckSession(sessionStr);
            StartPopRetrieval(email, popAccountGuid);
        }

        private PopRetrievalManager StartPopRetrieval(string email, string popAccountGuid)
        {
            PopRetrievalManager manager = new PopRetrievalManager();
            manager.Log = new Log(Path.Combine(mailman.settings.PathSettings.logPath, "popRetrieval.log"), mailman.settings.LogSettings.popRetrievalLogLevel);
            manager.UserEmail = email;
            manager.StartSingle(popAccountGuid);
            return manager;
        }

        /// <summary>
        /// Stores the account (a one-time account removes itself once retrieved) and starts its retrieval.
        /// </summary>
        public void DoOneTimePopRetrieval(string sessionStr, string email, PopAccountConfig popAccount)
        {
            AddUserPopAccount(sessionStr, email, popAccount);
            AddOneTimeImport(email, popAccount.Guid, StartPopRetrieval(email, popAccount.Guid).KillSessions);
        }

        public bool TestPopConnection(string sessionStr, string email, PopAccountConfig popAccount)
        {
            CheckSession(sessionStr);
            return new PopRetrievalManager().TestConnection(popAccount);
        }

        #endregion

        #region IMAP accounts

        public ImapAccountConfig[] GetUsersImapAccounts(string sessionStr, string email)
        {
            CheckSession(sessionStr);
            return GetUser(email).imapAccountCollection.IMAPAccounts;
        }

        public ImapAccountConfig GetUsersImapAccount(string sessionStr, string email, string guid)
        {
            CheckSession(sessionStr);
            return GetUser(email).imapAccountCollection.GetImapAccount(guid);
        }

        public void AddUserImapAccount(string sessionStr, string email, ImapAccountConfig imapAccount)
        {
            CheckSession(sessionStr);
            User user = GetUser(email);
            user.imapAccountCollection.AddImapAccount(imapAccount);
            RetrievalSaveImap(email, user);
        }

        public void UpdateUserImapAccount(string sessionStr, string email, ImapAccountConfig imapAccount)
        {
            CheckSession(sessionStr);
            User user = GetUser(email);
            user.imapAccountCollection.UpdateImapAccount(imapAccount);
            RetrievalSaveImap(email, user);
        }

        public void RemoveUsersImapAccount(string sessionStr, string email, string popAccountGuid)
        {
            CheckSession(sessionStr);
            User user = GetUser(email);
            user.imapAccountCollection.RemoveImapAccount(popAccountGuid);
            RetrievalSaveImap(email, user);
        }

        public int GetImapRetrievalCountForDomain(string sessionStr, string domainName)
        {
            CheckSession(sessionStr);
            return mailman.imapRetrievalUserCache.GetDomainRetrievalCount(domainName);
        }

        /// <summary>
        /// Starts a retrieval of the one account of the user in the background.
        /// </summary>
        public void RetrieveImapMessages(string sessionStr, string email, string imapAccountGuid)
        {
            CheckSession(sessionStr);
            StartImapRetrieval(email, imapAccountGuid);
        }

        private ImapRetrievalManager StartImapRetrieval(string email, string imapAccountGuid)
        {
            ImapRetrievalManager manager = new ImapRetrievalManager();
            manager.Log = new Log(Path.Combine(mailman.settings.PathSettings.logPath, "imapRetrieval.log"), mailman.settings.LogSettings.imapRetrievalLogLevel);
            manager.UserEmail = email;
            manager.StartSingle(imapAccountGuid);
            return manager;
        }

        /// <summary>
        /// Stores the account (a one-time account removes itself once retrieved) and starts its retrieval.
        /// </summary>
        public void DoOneTimeImapRetrieval(string sessionStr, string email, ImapAccountConfig imapAccount)
        {
            AddUserImapAccount(sessionStr, email, imapAccount);
            AddOneTimeImport(email, imapAccount.Guid, StartImapRetrieval(email, imapAccount.Guid).KillSessions);
        }

        public bool TestImapConnection(string sessionStr, string email, ImapAccountConfig imapAccount)
        {
            CheckSession(sessionStr);
            return new ImapRetrievalManager().TestConnection(imapAccount);
        }

        #endregion

        #region SMTP accounts

        public SmtpAccountConfig[] GetUsersSmtpAccounts(string sessionStr, string email)
        {
            CheckSession(sessionStr);
            return GetUser(email).smtpAccountCollection.SmtpAccounts;
        }

        public SmtpAccountConfig GetUsersSmtpAccount(string sessionStr, string email, string guid)
        {
            CheckSession(sessionStr);
            return GetUser(email).smtpAccountCollection.GetSmtpAccount(guid);
        }

        public void AddUserSmtpAccount(string sessionStr, string email, SmtpAccountConfig smtpAccount)
        {
            CheckSession(sessionStr);
            User user = GetUser(email);
            user.smtpAccountCollection.AddSmtpAccount(smtpAccount);
            user.Save();
        }

        public void UpdateUserSmtpAccount(string sessionStr, string email, SmtpAccountConfig smtpAccount)
        {
            CheckSession(sessionStr);
            User user = GetUser(email);
            user.smtpAccountCollection.UpdateSmtpAccount(smtpAccount);
            user.Save();
        }

        public void RemoveUsersSmtpAccount(string sessionStr, string email, string smtpAccountGuid)
        {
            CheckSession(sessionStr);
            User user = GetUser(email);
            user.smtpAccountCollection.RemoveSmtpAccount(smtpAccountGuid);
            user.Save();
        }

        #endregion

        #region ActiveSync Service Members

        public List<string> GetActiveSyncMailboxes(string sessionStr)
        {
            CheckSession(sessionStr);
            return mailman.settings.ActiveSyncUserManager.GetActiveSyncMailboxes();
        }

        public bool IsUserEnabledForActiveSync(string sessionStr, string email)
        {
            CheckSession(sessionStr);
            return mailman.settings.ActiveSyncUserManager.UserEnabled(email);
        }

        /// <summary>
        /// Enables or disables the mailbox for ActiveSync. Enabling fails (false) when the ActiveSync
        /// add-on is not active or its mailbox count is used up.
        /// </summary>
        public bool EnableUserForActiveSync(string sessionStr, string email, bool active)
        {
            CheckSession(sessionStr);
            ActiveSyncUserManager manager = mailman.settings.ActiveSyncUserManager;
            if (active)
            {
                if (!manager.UserEnabled(email))
                {
                    AddOnDetails addon = new License(mailman.settings.Activation).ActiveSyncAddon;
                    if (addon == null || !addon.IsActive || manager.EnabledUsers() >= addon.MaxUsers)
                        return false;
                    manager.EnableUser(email);
                }
            }
            else
                manager.DisableUser(email);
            manager.Save();
            return true;
        }

        #endregion

        #region Archive

        public string GetMessageArchiveRawMessageText(string sessionStr, string searchGuid, int messageIndex)
        {
            CheckSession(sessionStr);
            System.Text.StringBuilder text = new System.Text.StringBuilder();
            return MessageArchiveSearchManager.TryGetRawMessageText(searchGuid, messageIndex, text) ? text.ToString() : "";
        }

        public MessagePartData GetMessageArchiveMessagePart(string sessionStr, string searchGuid, int messageIndex, int partID)
        {
            CheckSession(sessionStr);
            return MessageArchiveSearchManager.GetMessagePart(searchGuid, messageIndex, partID);
        }

        public MessageArchiveRule[] GetDomainArchiveRules(string sessionStr)
        {
            CheckSession(sessionStr);
            return mailman.settings.ArchiveSettings.domainArchiveRules;
        }

        public void SetDomainArchiveRules(string sessionStr, MessageArchiveRule[] archiveRules)
        {
            CheckSession(sessionStr);
            mailman.settings.ArchiveSettings.domainArchiveRules = archiveRules;
            mailman.settings.Save();
        }

        /// <summary>
        /// Whether the folder exists on the server.
        /// </summary>
        public bool VerifyPath(string sessionStr, string path)
        {
            CheckSession(sessionStr);
            return Directory.Exists(path);
        }

        /// <summary>
        /// Starts a search of the archive named "all" (the server's) or after its domain.
        /// </summary>
        public string BeginMessageArchiveSearch(string sessionStr, string messageArchiveName, MessageArchiveSearchArgs args)
        {
            CheckSession(sessionStr);
            string archivePath = null;
            if (messageArchiveName.Trim().ToLowerInvariant() == "all")
                archivePath = mailman.settings.PathSettings.archivePath;
            else
                foreach (MessageArchiveRule rule in mailman.settings.ArchiveSettings.domainArchiveRules)
                    if (rule.domain.Trim().ToLowerInvariant() == messageArchiveName.Trim().ToLowerInvariant())
                        archivePath = rule.archivePath;
            if (archivePath == null)
                throw new ArgumentException("Message archive not found: " + messageArchiveName);
            return MessageArchiveSearchManager.BeginNewSearch(archivePath, args);
        }

        public MessageArchiveSearchResults GetMessageArchiveSearchResults(string sessionStr, string searchGuid, int startIndex, int readCount)
        {
            CheckSession(sessionStr);
            return MessageArchiveSearchManager.GetSearchResults(searchGuid, startIndex, readCount);
        }

        public MessageData GetMessageArchiveMessageData(string sessionStr, string searchGuid, int messageIndex)
        {
            CheckSession(sessionStr);
            MessageData messageData;
            return MessageArchiveSearchManager.TryGetMessageData(searchGuid, messageIndex, out messageData) ? messageData : null;
        }

        public void CopyMessageArchiveMessagesToMailbox(string sessionStr, string searchGuid, int[] messageIndexes, string destEmailAddress, string destFolder)
        {
            CheckSession(sessionStr);
            MessageArchiveSearchManager.CopyMessagesToMailbox(searchGuid, messageIndexes, destEmailAddress, destFolder);
        }

        /// <summary>
        /// The selected messages of the search as a zip file; the temporary zip is deleted once read.
        /// Null when the search is not found.
        /// </summary>
        public byte[] GetMessageArchiveMessageCollection(string sessionStr, string searchGuid, int[] messageIndexes)
        {
            CheckSession(sessionStr);
            string zipFile = MessageArchiveSearchManager.GetMessageCollectionZipFile(searchGuid, messageIndexes);
            if (zipFile.Length == 0)
                return null;
            byte[] data = File.ReadAllBytes(zipFile);
            File.Delete(zipFile);
            return data;
        }

        #endregion

        #region Mailbox Mapping

        /// <summary>
        /// The messages of the folder that match the search keywords (the IMAP SEARCH form), from
        /// match startIndex to endIndex inclusive (-1: from the first / to the last); totalCount
        /// is set to the number of all matches.
        /// </summary>
        public MessageInfo[] SearchMailbox(string sessionStr, string email, string folder, string[] arguments, int startIndex, int endIndex, ref int totalCount)
        {
            CheckSession(sessionStr);
            return RetrievalSearch(FoldersGetMailbox(email, folder), arguments, startIndex, endIndex, ref totalCount);
        }

        /// <summary>
        /// Searches a folder of another user of the domain that the owner shares with the requesting
        /// user (a folder share connector of the requesting user); all matches.
        /// </summary>
        public MessageInfo[] SearchMappedMailbox(string sessionStr, string requestingUser, string folderOwner, string folderName, string[] searchArguments)
        {
            CheckSession(sessionStr);
            User user = GetUser(requestingUser);
            foreach (global::ZallaLio.Config.Sharing.ShareConnector share in user.ShareConnectors)
            {
                if (share.Type == global::ZallaLio.Config.Sharing.ShareType.Folder
                    && string.Equals(share.OwnerUsername + "@" + EvbeDex.Common.Parser.StripDomain(requestingUser), folderOwner, StringComparison.OrdinalIgnoreCase)
                    && string.Equals(share.ItemOriginalName, folderName, StringComparison.OrdinalIgnoreCase))
                {
                    int totalCount = 0;
                    return RetrievalSearch(FoldersGetMailbox(folderOwner, share.ItemOriginalName), searchArguments, -1, -1, ref totalCount);
                }
            }
            throw new ArgumentException("Folder not shared: " + folderName);
        }

        private static MessageInfo[] RetrievalSearch(Mailbox mailbox, string[] arguments, int startIndex, int endIndex, ref int totalCount)
        {
            ArrayList matches;
            string rejectionInfo;
            if (!new MailboxAnalyzer().DoSearch(mailbox, arguments, -1, -1, out matches, out rejectionInfo))
                throw new ArgumentException(rejectionInfo);
            Dictionary<uint, MailMessage> messages = new Dictionary<uint, MailMessage>();
            mailbox.LockMessageList();
            try
            {
                foreach (MailMessage message in mailbox.MessageArr)
                    messages[message.Uid] = message;
            }
            finally
            {
                mailbox.UnlockMessageList();
            }
            totalCount = matches.Count;
            if (startIndex < 0) startIndex = 0;
            if (endIndex < 0) endIndex = matches.Count - 1;
            List<MessageInfo> list = new List<MessageInfo>();
            for (int i = startIndex; i <= endIndex && i < matches.Count; i++)
            {
                MailMessage message;
                if (messages.TryGetValue(((MessageID)matches[i]).Uid, out message))
                    list.Add(FoldersBuildInfo(mailbox, message, null));
            }
            return list.ToArray();
        }

        #endregion

        #region Mailbox Import Monitoring

        /// <summary>
        /// Drops the finished import of the address from the import status list.
        /// </summary>
        public void DeclareMailboxImportComplete(string sessionStr, string userEmailAddress)
        {
            CheckSession(sessionStr);
            mailman.MailboxImportManager.RemoveImport(userEmailAddress);
        }

        #endregion

        /// <summary>
        /// Deletes the custom body rules with the given rule ids and saves the settings.
        /// </summary>
        public void RemoveCustomBodyRules(string sessionStr, List<string> toDelete)
        {
            CheckSession(sessionStr);
            mailman.settings.SpamCheckSettings.spamCheckCustomBodyRuleSettings.RulesCollection.RemoveAll(r => toDelete.Contains(r.RuleId));
            mailman.settings.Save();
        }

        public void FlushDNS(string sessionStr)
        {
            CheckSession(sessionStr);
            DnsManager.ClearCache();
        }


        /// <summary>
        /// Saves the user and lists its POP account count for the retrieval server.
        /// </summary>
        private static void RetrievalSavePop(string email, User user)
        {
            user.Save();
            mailman.popRetrievalUserCache.UpdateCache(email, user.popAccountCollection.Count);
        }

        private static void RetrievalSaveImap(string email, User user)
        {
            user.Save();
            mailman.imapRetrievalUserCache.UpdateCache(email, user.imapAccountCollection.Count);
        }
    }
}
