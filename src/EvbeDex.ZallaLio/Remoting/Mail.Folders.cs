using System;
using System.Collections.Generic;
using System.Text;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.Remoting.UtilityClasses;
using MessageData = global::ZallaLio.Config.Messages.MessageData;
using MessagePartData = global::ZallaLio.Config.Messages.MessagePartData;
using MimePart = EvbeDex.ZallaLio.GroupFileAccess.MimePart;
using MimeHeaderField = EvbeDex.ZallaLio.GroupFileAccess.MimeHeaderField;
using StoreFlags = EvbeDex.ZallaLio.MailStore.MessageFlags;
using ZallaLio.RemoteInterface.DataClasses;

namespace EvbeDex.ZallaLio.Remoting
{
    /// <summary>
    /// The folders of a user's mailbox and the messages in them, as the web interface reads and
    /// changes them.
    /// </summary>
    public partial class Mail
    {
        private const string FoldersDeletedItems = "Deleted Items";

        public void AddFolder(string sessionStr, string email, string folderName)
        {
            CheckSession(sessionStr);
            // The web pages separate subfolders with a backslash; the store takes a slash.
            if (!FoldersGetManager(email).CreateMailbox(folderName.Replace('\\', '/')))
                throw new ArgumentException("The folder could not be created: " + folderName);
        }

        public void DeleteFolder(string sessionStr, string email, string folderName)
        {
            CheckSession(sessionStr);
            string rejectionInfo;
            MailboxManager mm = FoldersGetManager(email);
            if (!mm.DeleteMailbox(folderName, out rejectionInfo))
                throw new ArgumentException(rejectionInfo);
            // The store keeps a folder that has subfolders (emptied, as IMAP's \Noselect): the folder goes with
            // them, the deepest first.
            List<MailboxInfo> subFolders = mm.MailboxNames.FindAll(m => m.name.StartsWith(folderName.Replace('/', '\\') + "\\", StringComparison.OrdinalIgnoreCase));
            if (subFolders.Count == 0)
                return;
            subFolders.Sort((a, b) => b.name.Length - a.name.Length);
            foreach (MailboxInfo subFolder in subFolders)
                mm.DeleteMailbox(subFolder.name, out rejectionInfo);
            mm.DeleteMailbox(folderName, out rejectionInfo);
        }

        public void RenameFolder(string sessionStr, string email, string folderName, string newFolderName)
        {
            CheckSession(sessionStr);
            string rejectionInfo;
            if (!FoldersGetManager(email).RenameMailbox(folderName, newFolderName, out rejectionInfo))
                throw new ArgumentException(rejectionInfo);
        }

        /// <summary>
        /// The folder's uid values, size and the uid, date, size and flags of each message.
        /// </summary>
        public FolderInfo GetFolderInfo(string sessionStr, string emailAddress, string folder)
        {
            CheckSession(sessionStr);
            Mailbox mailbox = FoldersGetMailbox(emailAddress, folder);
            FolderInfo info = new FolderInfo();
            info.uidValidityValue = mailbox.UidValidityValue;
            info.lastUid = mailbox.LastUid;
            info.noSelect = mailbox.NoSelect;
            info.size = mailbox.Size;
            info.Name = folder;
            List<MailMessageInfo> messages = new List<MailMessageInfo>();
            mailbox.LockMessageList();
            try
            {
                foreach (MailMessage message in mailbox.MessageArr)
                {
                    MailMessageInfo m = new MailMessageInfo();
                    m.uid = message.Uid;
                    m.internalDate = message.InternalDate;
                    m.size = message.Size;
                    m.flags = message.Flags;
                    messages.Add(m);
                }
            }
            finally
            {
                mailbox.UnlockMessageList();
            }
            info.messages = messages.ToArray();
            return info;
        }

        /// <summary>
        /// The folder alone, with its counts, without its subfolders.
        /// </summary>
        public Folder GetFolder(string sessionStr, string emailAddress, string folder)
        {
            CheckSession(sessionStr);
            Mailbox mailbox = FoldersGetMailbox(emailAddress, folder);
            string[] levels = folder.Split('/');
            return FolderBuilder.Build(levels[levels.Length - 1].Trim(), mailbox);
        }

        public MailboxInformation GetMailboxInformation(string sessionStr, string email)
        {
            CheckSession(sessionStr);
            MailboxInformation info = new MailboxInformation();
            info.SizeInBytes = FoldersGetManager(email).Size;
            User user = GetUser(email);
            if (user.maxMailboxSize > 0)
                info.SizeLeftInBytes = Math.Max(0, (long)user.maxMailboxSize * 1024 * 1024 - info.SizeInBytes);
            return info;
        }

        /// <summary>
        /// The ten messages received last, newest first.
        /// </summary>
        public MessageInfo[] GetRecentMessageListing(string sessionStr, string email, string folderName)
        {
            CheckSession(sessionStr);
            List<MessageInfo> list = FoldersListMessages(FoldersGetMailbox(email, folderName), MessageSortType.InternalDate, false);
            return list.GetRange(0, Math.Min(10, list.Count)).ToArray();
        }

        public MessageListing GetMessageListing(string sessionStr, string email, string folderName)
        {
            CheckSession(sessionStr);
            return FoldersListing(FoldersListMessages(FoldersGetMailbox(email, folderName), null, true), 0, int.MaxValue);
        }

        public MessageListing GetMessageListing(string sessionStr, string email, string folderName, MessageSortType sortBy, bool sortAscending)
        {
            CheckSession(sessionStr);
            return FoldersListing(FoldersListMessages(FoldersGetMailbox(email, folderName), sortBy, sortAscending), 0, int.MaxValue);
        }

        /// <summary>
        /// The uids of the folder of ownerEmail (of email when empty) in sort order; unless all is
        /// set, only those from startUID to endUID.
        /// </summary>
        public List<uint> GetMessageUIDs(string sessionStr, string email, string ownerEmail, string folderName, uint startUID, uint endUID, bool all, MessageSortType sortBy, bool sortAscending)
        {
            CheckSession(sessionStr);
            List<uint> uids = new List<uint>();
            foreach (MessageInfo info in FoldersListMessages(FoldersGetMailbox(FoldersOwner(email, ownerEmail), folderName), sortBy, sortAscending))
            {
                if (all || (info.Uid >= startUID && info.Uid <= endUID))
                    uids.Add(info.Uid);
            }
            return uids;
        }

        /// <summary>
        /// count messages from startIndex of the sorted folder, with the folder's message count.
        /// </summary>
        public MessageListing GetMessageListing(string sessionStr, string email, string ownerEmail, string folderName, int startIndex, int count, MessageSortType sortBy, bool sortAscending)
        {
            CheckSession(sessionStr);
            return FoldersListing(FoldersListMessages(FoldersGetMailbox(FoldersOwner(email, ownerEmail), folderName), sortBy, sortAscending), startIndex, count);
        }

        /// <summary>
        /// The message startingUID with up to back messages before and forward messages after it in
        /// the sorted folder; empty when the folder doesn't hold it.
        /// </summary>
        public CenteredMessageListing GetMessageListing(string sessionStr, string emailAddress, string folderName, uint startingUID, int back, int forward, MessageSortType sortBy, bool sortAscending)
        {
            CheckSession(sessionStr);
            List<MessageInfo> list = FoldersListMessages(FoldersGetMailbox(emailAddress, folderName), sortBy, sortAscending);
            int seed = list.FindIndex(delegate(MessageInfo info) { return info.Uid == startingUID; });
            if (seed < 0)
                return new CenteredMessageListing();
            int start = Math.Max(0, seed - back);
            int end = Math.Min(list.Count - 1, seed + forward);
            return new CenteredMessageListing(list.GetRange(start, end - start + 1).ToArray(), seed - start);
        }

        public MessageInfo GetMessageInfo(string sessionStr, string emailAddress, string folder, uint uid)
        {
            CheckSession(sessionStr);
            Mailbox mailbox = FoldersGetMailbox(emailAddress, folder);
            MailMessage message = mailbox.GetMessage(uint.MaxValue, uid);
            return message == null ? MessageInfo.Empty : FoldersBuildInfo(mailbox, message, null);
        }

        /// <summary>
        /// The message with its header fields, flags, part tree and the uids of its neighbours in the
        /// folder; markUnread marks it as read (seen) first.
        /// </summary>
        public MessageData GetMessage(string sessionStr, string email, string folderName, uint uid, bool markUnread)
        {
            CheckSession(sessionStr);
            Mailbox mailbox = FoldersGetMailbox(email, folderName);
            MailMessage message = mailbox.GetMessage(uint.MaxValue, uid);
            if (message == null)
                return MessageData.Empty;
            if (markUnread && !message.Flags.isSeen)
            {
                message.Flags.isSeen = true;
                mailbox.SaveState(false);
            }

            MessageData data = new MessageData();
            data.uid = message.Uid;
            data.header = message.Header.ToString();
            data.isUTF8 = System.Linq.Enumerable.Any(data.header, c => c > 127);
            data.from = message.Header["from"];
            data.to = message.Header["to"];
            data.subject = message.Header["subject"];
            data.date = message.Header["date"];
            data.cc = message.Header["cc"];
            data.replyTo = message.Header["reply-to"];
            data.internalDate = message.InternalDate;
            data.size = message.Size;
            data.isDeleted = message.Flags.isDeleted;
            data.isSeen = message.Flags.isSeen;
            data.isRecent = message.Flags.isRecent;
            data.isDraft = message.Flags.isDraft;
            data.isFlagged = message.Flags.isFlagged;
            data.isAnswered = message.Flags.isAnswered;
            data.isReplied = message.Flags.isReplied;
            data.isForwarded = message.Flags.isForwarded;
            data.isReceiptChecked = message.Flags.isReceiptChecked;
            data.bcc = message.Header["bcc"];
            FoldersCopyPart(message, message.MainPart, data.mainPart, true);

            mailbox.LockMessageList();
            try
            {
                int index = mailbox.MessageArr.IndexOf(message);
                if (index > 0)
                    data.lastMessageUid = mailbox.MessageArr[index - 1].Uid;
                if (index >= 0 && index < mailbox.MessageArr.Count - 1)
                    data.nextMessageUid = mailbox.MessageArr[index + 1].Uid;
            }
            finally
            {
                mailbox.UnlockMessageList();
            }
            return data;
        }

        /// <summary>
        /// The message as stored, header and body, each line ended by CRLF.
        /// </summary>
        public string GetFullMessageText(string sessionStr, string emailAddress, string folderName, uint messageUid)
        {
            CheckSession(sessionStr);
            MailMessage message = FoldersGetMailbox(emailAddress, folderName).GetMessage(uint.MaxValue, messageUid);
            if (message == null)
                return "";
            StringBuilder sb = new StringBuilder(message.Size);
            message.FeedMessage(delegate(ref string line) { sb.Append(line).Append("\r\n"); });
            return sb.ToString();
        }

        /// <summary>
        /// One part of the message with its text, as the web interface shows or downloads it.
        /// </summary>
        public MessagePartData GetMessagePart(string sessionStr, string email, string folderName, uint uid, int partID)
        {
            CheckSession(sessionStr);
            MessagePartData data = new MessagePartData();
            MailMessage message = FoldersGetMailbox(email, folderName).GetMessage(uint.MaxValue, uid);
            if (message == null)
                return data;
            MimePart part = FoldersFindPart(message.MainPart, partID);
            if (part != null)
            {
                FoldersCopyPart(message, part, data, false);
                data.text = message.ExtractPart(part);
            }
            return data;
        }

        /// <summary>
        /// Removes the messages marked as deleted from the folder.
        /// </summary>
        public void ExpungeMessages(string sessionStr, string email, string folderName)
        {
            CheckSession(sessionStr);
            FoldersGetMailbox(email, folderName).Expunge();
        }

        /// <summary>
        /// Moves the folder's messages marked deleted into Deleted Items (made when missing), where
        /// they are no longer marked.
        /// </summary>
        public void MoveMessagesToDeletedItems(string sessionStr, string email, string folder)
        {
            CheckSession(sessionStr);
            MailboxManager mm = FoldersGetManager(email);
            Mailbox source = FoldersGetMailbox(email, folder);
            Mailbox deletedItems = mm.GetMailbox(FoldersDeletedItems);
            if (deletedItems == null)
            {
                mm.CreateMailbox(FoldersDeletedItems);
                deletedItems = mm.GetMailbox(FoldersDeletedItems);
            }
            if (deletedItems == source)
                return;

            source.LockMessageListWithAnotherMailbox(deletedItems);
            try
            {
                uint newUid;
                foreach (MailMessage message in source.MessageArr.ToArray())
                {
                    if (!message.Flags.isDeleted)
                        continue;
                    message.Flags.isDeleted = false;
                    deletedItems.AddMessageCopy(message, out newUid);
                    message.Flags.isDeleted = true;
                }
            }
            finally
            {
                source.UnlockMessageList();
                deletedItems.UnlockMessageList();
            }
            source.Expunge();
        }

        public void StoreMessageFlags(string sessionStr, string email, string folderName, uint uid, MessageFlagsUpdateData messageFlags)
        {
            StoreMessageFlags(sessionStr, email, folderName, new uint[] { uid }, messageFlags);
        }

        /// <summary>
        /// Sets or clears each flag of messageFlags that isn't Leave on the messages; missing uids
        /// are passed over.
        /// </summary>
        public void StoreMessageFlags(string sessionStr, string email, string folderName, uint[] uid, MessageFlagsUpdateData messageFlags)
        {
            StoreMessageFlags(sessionStr, email, folderName, uid, messageFlags, false);
        }

        /// <summary>
        /// With ignoreEvent the mailbox's status event isn't raised for the change (the client
        /// that made it knows already).
        /// </summary>
        public void StoreMessageFlags(string sessionStr, string email, string folderName, uint[] uid, MessageFlagsUpdateData messageFlags, bool ignoreEvent)
        {
            CheckSession(sessionStr);
            Mailbox mailbox = FoldersGetMailbox(email, folderName);
            List<MessageID> changed = new List<MessageID>();
            mailbox.LockMessageList();
            try
            {
                foreach (uint id in uid)
                {
                    MailMessage message = mailbox.GetMessage(uint.MaxValue, id);
                    if (message == null)
                        continue;
                    message.Flags.isSeen = FoldersFlag(messageFlags.IsSeen, message.Flags.isSeen);
                    message.Flags.isDeleted = FoldersFlag(messageFlags.IsDeleted, message.Flags.isDeleted);
                    message.Flags.isFlagged = FoldersFlag(messageFlags.IsFlagged, message.Flags.isFlagged);
                    message.Flags.isReplied = FoldersFlag(messageFlags.IsReplied, message.Flags.isReplied);
                    message.Flags.isForwarded = FoldersFlag(messageFlags.IsForwarded, message.Flags.isForwarded);
                    message.Flags.isReceiptChecked = FoldersFlag(messageFlags.IsReceiptChecked, message.Flags.isReceiptChecked);
                    message.Flags.isAnswered = FoldersFlag(messageFlags.IsAnswered, message.Flags.isAnswered);
                    message.Flags.isDraft = FoldersFlag(messageFlags.IsDraft, message.Flags.isDraft);
                    changed.Add(new MessageID(id, mailbox.MessageArr.IndexOf(message) + 1));
                }
            }
            finally
            {
                mailbox.UnlockMessageList();
            }
            if (mailbox.statusEvent != null && !ignoreEvent)
                mailbox.statusEvent(changed.ToArray());
            mailbox.SaveState(false);
        }

        public void CopyMessage(string sessionStr, string sourceOwnerEmail, string sourceFolder, string destOwnerEmail, string destFolder, uint messageID)
        {
            uint newUid;
            CopyMessage(sessionStr, sourceOwnerEmail, sourceFolder, destOwnerEmail, destFolder, messageID, out newUid);
        }

        /// <summary>
        /// Copies the message into the destination folder, which may be another user's; newUid is
        /// the copy's uid (0 when the source doesn't hold the message).
        /// </summary>
        public void CopyMessage(string sessionStr, string sourceOwnerEmail, string sourceFolder, string destOwnerEmail, string destFolder, uint messageID, out uint newUid)
        {
            uint[] newUids = FoldersCopy(sessionStr, sourceOwnerEmail, sourceFolder, destOwnerEmail, destFolder, new uint[] { messageID });
            newUid = newUids.Length > 0 ? newUids[0] : 0;
        }

        public void CopyMessage(string sessionStr, string sourceOwnerEmail, string sourceFolder, string destOwnerEmail, string destFolder, uint[] messageID)
        {
            FoldersCopy(sessionStr, sourceOwnerEmail, sourceFolder, destOwnerEmail, destFolder, messageID);
        }

        private static uint[] FoldersCopy(string sessionStr, string sourceOwnerEmail, string sourceFolder, string destOwnerEmail, string destFolder, uint[] uids)
        {
            CheckSession(sessionStr);
            Mailbox source = FoldersGetMailbox(sourceOwnerEmail, sourceFolder);
            Mailbox dest = FoldersGetMailbox(destOwnerEmail, destFolder);
            List<uint> newUids = new List<uint>();
            source.LockMessageListWithAnotherMailbox(dest);
            try
            {
                foreach (uint uid in uids)
                {
                    MailMessage message = source.GetMessage(uint.MaxValue, uid);
                    if (message == null)
                        continue;
                    uint newUid;
                    dest.AddMessageCopy(message, out newUid);
                    newUids.Add(newUid);
                }
            }
            finally
            {
                source.UnlockMessageList();
                dest.UnlockMessageList();
            }
            return newUids.ToArray();
        }

        private static MailboxManager FoldersGetManager(string email)
        {
            MailboxManager mm;
            if (!mailman.GetMailboxManager(email, out mm))
                throw new ArgumentException("User not found: " + email);
            return mm;
        }

        private static Mailbox FoldersGetMailbox(string email, string folderName)
        {
            Mailbox mailbox = FoldersGetManager(email).GetMailbox(folderName);
            if (mailbox == null)
                throw new ArgumentException("Folder not found: " + folderName);
            return mailbox;
        }

        private static string FoldersOwner(string email, string ownerEmail)
        {
            return string.IsNullOrEmpty(ownerEmail) ? email : ownerEmail;
        }

        private static bool FoldersFlag(MessageFlagUpdateType update, bool current)
        {
            if (update == MessageFlagUpdateType.Leave)
                return current;
            return update == MessageFlagUpdateType.True;
        }

        private static MessageListing FoldersListing(List<MessageInfo> list, int startIndex, int count)
        {
            MessageListing listing = new MessageListing();
            listing.MailboxMessageCount = list.Count;
            int start = Math.Max(0, Math.Min(startIndex, list.Count));
            listing.MessageInfoList = list.GetRange(start, Math.Max(0, Math.Min(count, list.Count - start))).ToArray();
            return listing;
        }

        /// <summary>
        /// The folder's messages in folder order (sortBy null) or sorted; sorting keeps the folder
        /// order among equals.
        /// </summary>
        private static List<MessageInfo> FoldersListMessages(Mailbox mailbox, MessageSortType? sortBy, bool sortAscending)
        {
            MailMessage[] messages;
            mailbox.LockMessageList();
            try
            {
                messages = mailbox.MessageArr.ToArray();
            }
            finally
            {
                mailbox.UnlockMessageList();
            }
            List<MessageInfo> list = new List<MessageInfo>();
            foreach (MailMessage message in messages)
                list.Add(FoldersBuildInfo(mailbox, message, sortBy));
            if (sortBy == null)
                return list;

            IComparer<MessageInfo> comparer;
            switch (sortBy.Value)
            {
                case MessageSortType.Size: comparer = new MessageInfoSorterSize(); break;
                case MessageSortType.Subject: comparer = new MessageInfoSorterSubject(); break;
                case MessageSortType.From: comparer = new MessageInfoSorterFrom(); break;
                case MessageSortType.To: comparer = new MessageInfoSorterTo(); break;
                case MessageSortType.InternalDate: comparer = new MessageInfoSorterInternalDate(); break;
                default: comparer = new MessageInfoSorterDate(); break;
            }
            // A stable sort: List.Sort is not, so the folder position breaks ties.
            Dictionary<MessageInfo, int> position = new Dictionary<MessageInfo, int>(new FoldersReferenceComparer());
            for (int i = 0; i < list.Count; i++)
                position[list[i]] = i;
            list.Sort(delegate(MessageInfo x, MessageInfo y)
            {
                int result = Math.Sign(comparer.Compare(x, y));
                if (result == 0)
                    result = position[x].CompareTo(position[y]);
                return sortAscending ? result : -result;
            });
            return list;
        }

        private class FoldersReferenceComparer : IEqualityComparer<MessageInfo>
        {
            public bool Equals(MessageInfo x, MessageInfo y)
            {
                return ReferenceEquals(x, y);
            }

            public int GetHashCode(MessageInfo obj)
            {
                return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(obj);
            }
        }

        /// <summary>
        /// The listing entry of a message: header fields, sizes, dates, flags, importance and
        /// whether it has attachments or is a calendar item.
        /// </summary>
        private static MessageInfo FoldersBuildInfo(Mailbox mailbox, MailMessage message, MessageSortType? sortBy)
        {
            MessageInfo info = new MessageInfo(message.Uid, mailbox.UidValidityValue);
            info.Subject = message.Header["subject"];
            info.From = message.Header["from"];
            info.To = message.Header["to"];
            List<string> recipients = new List<string>(MailMessage.GetRecipients(info.To));
            recipients.AddRange(MailMessage.GetRecipients(message.Header["cc"]));
            info.Recipients = recipients.ToArray();
            info.Size = message.Size;
            info.InternalDate = message.InternalDate;
            DateTime dateSent;
            info.DateSent = DateTime.TryParse(message.Header["date"], out dateSent) ? dateSent : message.InternalDate;

            StoreFlags flags = message.Flags;
            info.MessageFlags.IsSeen = flags.isSeen;
            info.MessageFlags.IsReceiptChecked = flags.isReceiptChecked;
            info.MessageFlags.IsAnswered = flags.isAnswered;
            info.MessageFlags.IsFlagged = flags.isFlagged;
            info.MessageFlags.IsDeleted = flags.isDeleted;
            info.MessageFlags.IsDraft = flags.isDraft;
            info.MessageFlags.IsReplied = flags.isReplied;
            info.MessageFlags.IsForwarded = flags.isForwarded;

            // X-Priority 1-2 is high and 4-5 low; Importance names it.
            string priority = message.Header["x-priority"].Trim();
            string importance = message.Header["importance"].Trim().ToLowerInvariant();
            info.importanceHigh = priority.StartsWith("1") || priority.StartsWith("2") || importance == "high";
            info.importanceLow = priority.StartsWith("4") || priority.StartsWith("5") || importance == "low";

            bool hasAttachments = false, isCalendar = false;
            FoldersScanParts(message.MainPart, info, ref hasAttachments, ref isCalendar);
            info.HasAttachments = hasAttachments;
            info.IsCalendar = isCalendar;
            return info;
        }

        private static void FoldersScanParts(MimePart part, MessageInfo info, ref bool hasAttachments, ref bool isCalendar)
        {
            if (part == null)
                return;
            MessagePartData data = new MessagePartData();
            FoldersCopyHeader(part, data);
            if (data.disposition.ToUpperInvariant() == "ATTACHMENT")
            {
                hasAttachments = true;
                if (info.AttachmentCount++ == 0)
                    info.AttachmentName = data.fileName;
            }
            if (data.type.ToLowerInvariant() == "text" && data.subType.ToLowerInvariant() == "calendar")
                isCalendar = true;
            foreach (MimePart child in part.Parts)
                FoldersScanParts(child, info, ref hasAttachments, ref isCalendar);
        }

        private static MimePart FoldersFindPart(MimePart part, int partID)
        {
            if (part == null || part.PartID == partID)
                return part;
            foreach (MimePart child in part.Parts)
            {
                MimePart found = FoldersFindPart(child, partID);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>
        /// The part's content fields, with the attachment rules of the mail store's MimeHelper: a
        /// message, image, audio, video or application part, or an inline non-text part, is an
        /// attachment.
        /// </summary>
        private static void FoldersCopyHeader(MimePart part, MessagePartData data)
        {
            MimeHeaderField contentType = part.Header["content-type"];
            MimeHeaderField encoding = part.Header["content-transfer-encoding"];
            MimeHeaderField disposition = part.Header["content-disposition"];
            MimeHeaderField contentId = part.Header["content-id"];
            data.partID = part.PartID;
            data.size = part.Size;
            data.type = part.Header.ContentType;
            data.subType = part.Header.ContentSubtype;
            if (contentType != null)
            {
                data.boundary = contentType["boundary"];
                data.name = contentType["name"];
                data.charSet = contentType["charset"];
            }
            if (encoding != null)
                data.encoding = encoding.PrimaryValue;
            if (disposition != null)
            {
                data.disposition = disposition.PrimaryValue;
                data.fileName = disposition["filename"];
            }
            if (contentId != null)
                data.contentId = contentId.Value;
            if (data.fileName.Trim().Length == 0)
                data.fileName = data.name;

            switch (data.type.ToUpperInvariant())
            {
                case "MESSAGE":
                case "IMAGE":
                case "AUDIO":
                case "VIDEO":
                case "APPLICATION":
                    data.disposition = "attachment";
                    break;
                default:
                    if (data.disposition.ToUpperInvariant() == "INLINE" && data.type.ToUpperInvariant() != "TEXT")
                        data.disposition = "attachment";
                    break;
            }
        }

        /// <summary>
        /// The part and, when recursive, its children; inline text parts and calendar parts carry
        /// their text.
        /// </summary>
        private static void FoldersCopyPart(MailMessage message, MimePart part, MessagePartData data, bool recursive)
        {
            if (part == null)
                return;
            FoldersCopyHeader(part, data);
            string type = data.type.ToUpperInvariant();
            bool calendar = type == "TEXT" && data.subType.ToUpperInvariant() == "CALENDAR";
            if (calendar || (data.disposition.ToUpperInvariant() != "ATTACHMENT" && type != "MULTIPART" && type != "MESSAGE"))
                data.text = message.ExtractPart(part);
            if (!recursive)
                return;
            foreach (MimePart child in part.Parts)
            {
                MessagePartData childData = new MessagePartData();
                FoldersCopyPart(message, child, childData, true);
                data.MessageParts.Add(childData);
            }
        }
    }
}
