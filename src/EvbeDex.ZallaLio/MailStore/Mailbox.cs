using System;
using System.Collections;
using System.IO;
using System.Threading;
using System.Xml;
using System.Web;
using System.Collections.Generic;

using ZallaLio.Config;
using Sharing = ZallaLio.Config.Sharing;
using EvbeDex.ZallaLio.IMAP;
using EvbeDex.ZallaLio.GroupFileAccess;

namespace EvbeDex.ZallaLio.MailStore {
    /// <summary>
    /// Defines the mail message storage implementation
    /// </summary>
    [Serializable]
    public class Mailbox {
        #region Declarations
        private static int messageCacheTimeout = 300000;

        /// <summary>
        /// This is a way for the library user to know the size of the mailbox has changed
        /// </summary>
        public MailboxSizeUpdateDelegate sizeUpdateEvent;

        /// <summary>
        /// This is a way for the library user to know when a new message has arrived in the mailbox
        /// </summary>
        public ImapIdleNewMessageDelegate newMessageEvent;

        /// <summary>
        /// This is a way for the library user to know when a message has been expunged and deleted from the mailbox
        /// </summary>
        public ImapIdleExpungeDelegate expungeEvent;

        /// <summary>
        /// Provides notification of the status of this mailbox
        /// </summary>
        public ImapIdleStatusDelegate statusEvent;

        string rootDirectory;
        string configFilePath;
        string name;
        uint uidValidityValue;
        long size;
        uint lastUid;
        bool isDirty;
        bool noSelect;
        public long lastChanged;

        int connectedSessions;
        MailboxAccessType accessState;

        Dictionary<uint, MailMessage> messageHash;
        List<MailMessage> messageArr;
        Dictionary<string, GroupFile> groupFileHT;

        // store the version number in the serialized data
        long ID = 1098820046022180099L;
        long IDOld = 1144920696791929707L;

        object serialLockObj;

        /// <summary>
        /// Mailbox session cache timeout in minutes
        /// </summary>
        public static int MessageCacheTimeout {
            // The value is set in minutes and stored in milliseconds; 5 is stored as 300000. A
            // negative value becomes 0, which lets FreeMemory release memory on every call.
            set {
                if (value < 0) {
                    messageCacheTimeout = 0;
                }
                else {
                    messageCacheTimeout = value * 60000;
                }
            }
            get {
                return messageCacheTimeout / 60000;
            }
        }

        /// <summary>
        /// Name of the folder
        /// </summary>
        public string Name {
            get {
                return name;
            }
        }

        /// <summary>
        /// If the mailbox has been accessed by the current session module
        /// </summary>
        public bool IsAccessed {
            // This returns true when no access is held at all, which is the opposite of what the
            // name suggests. Callers must rely on this value as it stands.
            get {
                if (accessState == MailboxAccessType.None)
                    return true;
                else
                    return false;
            }
        }

        /// <summary>
        /// If this mailbox has been changed
        /// </summary>
        public bool IsDirty {
            get {
                return isDirty;
            }
        }

        /// <summary>
        /// The UID validity value
        /// </summary>
        public uint UidValidityValue {
            get {
                return uidValidityValue;
            }
            set {
                uidValidityValue = value;
            }
        }

        /// <summary>
        /// The highest numberic UID given out
        /// </summary>
        public uint LastUid {
            get {
                return lastUid;
            }
            set {
                lastUid = value;
            }
        }

        /// <summary>
        /// The next numberic UID
        /// </summary>
        public uint NextUid {
            get {
                return lastUid + 1;
            }
        }

        /// <summary>
        /// Size in bytes of all messages in this folder
        /// </summary>
        public long Size {
            get {
                return size;
            }
        }

        /// <summary>
        /// Root directory of where this mailbox is stored
        /// </summary>
        public string RootDirectory {
            get {
                return rootDirectory;
            }
            set {
                rootDirectory = value;
            }
        }

        /// <summary>
        /// List of all the messages in this mailbox
        /// </summary>
        public List<MailMessage> MessageArr {
            get {
                return messageArr;
            }
        }

        /// <summary>
        /// Path to the config file that stores the mailbox data
        /// </summary>
        private string ConfigFilePath {
            // The empty string means "not yet computed". The path is built from rootDirectory the
            // first time it is requested.
            get {
                if (configFilePath.Length == 0) {
                    configFilePath = Path.Combine(rootDirectory, "mailbox.cfg");
                }
                return configFilePath;
            }
        }

        /// <summary>
        /// If the mailbox is marked or not
        /// </summary>
        public bool IsMarked {
            get {
                return GetRecentCount() > 0;
            }
        }

        /// <summary>
        /// Allows operations to occur on the mailbox without specifying it
        /// </summary>
        public bool NoSelect {
            get {
                return noSelect;
            }
            set {
                noSelect = value;
            }
        }
        #endregion

        /// <summary>
        /// Constructs a new mailbox with the specified name.  If this mailbox already exists in this location it
        /// will open the mailbox.
        /// </summary>
        /// <param name="rootDirectory">Root path to the mailbox to store messages</param>
        /// <param name="name">Name of this mailbox</param>
        public Mailbox(string rootDirectory, string name) {
            this.rootDirectory = "";
            this.configFilePath = "";
            this.name = "";
            this.isDirty = true;
            lastChanged = DateTime.UtcNow.Ticks;
            this.accessState = MailboxAccessType.None;
            this.messageHash = new Dictionary<uint, MailMessage>();
            this.messageArr = new List<MailMessage>();
            this.groupFileHT = new Dictionary<string, GroupFile>();
            this.ID = 1098820046022180099L;
            this.IDOld = 1144920696791929707L;
            this.serialLockObj = new object();
            this.lastMessageAccess = Environment.TickCount;
            sharingFileLockObject = new object();
            sharesHT = new Hashtable();

            // The message list is filled from disk while both locks are held, so no other call
            // sees a partly loaded mailbox.
            lock (serialLockObj) {
                lock (messageArr) {

                    this.rootDirectory = rootDirectory;
                    this.name = name;
                    if (!Directory.Exists(rootDirectory)) {
                        Directory.CreateDirectory(rootDirectory);
                    }
                    this.Deserialize();
                }
            }
        }

        /// <summary>
        /// Adds a new delegate for new messages received by IMAP Idle
        /// </summary>
        /// <param name="del">ImapIdleNewMessageDelegate this mailbox should use</param>
        public void AddIdleNewMessageDelegate(ImapIdleNewMessageDelegate del) {
            newMessageEvent += del;
        }

        /// <summary>
        /// Adds a new delegate for messages that have been expunged via IMAP Idle
        /// </summary>
        /// <param name="del">ImapIdleExpungeDelegate this mailbox should use</param>
        public void AddIdleExpungeDelegate(ImapIdleExpungeDelegate del) {
            expungeEvent += del;
        }

        /// <summary>
        /// Adds a new delegate for IMAP Idle status events
        /// </summary>
        /// <param name="del">ImapIdleStatusDelegate this mailbox should use</param>
        public void AddIdleStatusDelegate(ImapIdleStatusDelegate del) {
            statusEvent += del;
        }

        /// <summary>
        /// Removes the new message delegate
        /// </summary>
        /// <param name="del">ImapIdleNewMessageDelegate to remove</param>
        public void RemoveIdleNewMessageDelegate(ImapIdleNewMessageDelegate del) {
            newMessageEvent -= del;
        }

        /// <summary>
        /// Removes the expunge delegate
        /// </summary>
        /// <param name="del">ImapIdleExpungeDelegate to remove</param>
        public void RemoveIdleExpungeDelegate(ImapIdleExpungeDelegate del) {
            expungeEvent -= del;
        }

        /// <summary>
        /// Removes the status delegate
        /// </summary>
        /// <param name="del">ImapIdleStatusDelegate to remove</param>
        public void RemoveIdleStatusDelegate(ImapIdleStatusDelegate del) {
            statusEvent -= del;
        }

        /// <summary>
        /// Serializes the config information for the mailbox to the hard drive
        /// </summary>
        private void Serialize() {
            // The whole file is recreated from the in-memory list in a temporary file, which then
            // replaces the config. Any write error is swallowed, and the previous on-disk state is kept.
            try {
                lock (messageArr) {
                    lock (serialLockObj) {
                        using (Stream configStream = new BufferedStream(new FileStream(ConfigFilePath + ".tmp", FileMode.Create, FileAccess.Write, FileShare.None))) {
                            using (BinaryWriter writer = new BinaryWriter(configStream, System.Text.Encoding.Default)) {
                                writer.Write(ID);
                                writer.Write(uidValidityValue);
                                writer.Write(lastUid);
                                writer.Write(noSelect);
                                writer.Write(size);
                                writer.Write(messageArr.Count);
                                for (int i = 0; i < messageArr.Count; i++) {
                                    MailMessage message = messageArr[i];
                                    writer.Write(message.Uid);
                                    writer.Write(message.Size);
                                    writer.Write(message.InternalDate.ToFileTime());
                                    writer.Write(message.Flags.FullValue);
                                }
                            }
                        }
                        if (File.Exists(ConfigFilePath)) {
                            File.Replace(ConfigFilePath + ".tmp", ConfigFilePath, null);
                        }
                        else {
                            File.Move(ConfigFilePath + ".tmp", ConfigFilePath);
                        }
                    }
                }
            }
            catch (Exception) {
            }
        }

        /// <summary>
        /// Appends a newly received message to the existing mailbox config information
        /// </summary>
        /// <param name="message">Message to append</param>
        private void SerializeNewMessage(MailMessage message) {
            // The header is rewritten in place with the current totals, and then one 20-byte
            // record is appended at the end. The header count already includes the new message,
            // because AddMessage adds it to the list first.
            try {
                lock (serialLockObj) {
                    // FileMode.Open throws if mailbox.cfg does not exist yet. The catch then
                    // writes the whole file with Serialize.
                    using (Stream configStream = new FileStream(ConfigFilePath, FileMode.Open, FileAccess.ReadWrite, FileShare.None)) {
                        using (BinaryWriter writer = new BinaryWriter(configStream, System.Text.Encoding.Default)) {
                            writer.Write(ID);
                            writer.Write(uidValidityValue);
                            writer.Write(lastUid);
                            writer.Write(noSelect);
                            writer.Write(size);

                            writer.Write(messageArr.Count);

                            writer.Seek(0, SeekOrigin.End);
                            writer.Write(message.Uid);
                            writer.Write(message.Size);
                            writer.Write(message.InternalDate.ToFileTime());
                            writer.Write(message.Flags.FullValue);
                        }
                    }
                }
            }
            catch {
                // A failed append falls back to a full rewrite, so the file reflects the in-memory
                // list again.
                Serialize();
            }
        }

        /// <summary>
        /// Reads the config information from the hard drive into the mailbox class
        /// </summary>
        private void Deserialize() {
            long newId = 0L;
            bool shouldResave = false;

            int count;
            MailMessage m;
            MessageFlags flags;
            int messageSize;
            uint uid;
            string messagePath;
            long totalSize = 0;
            string groupFileKey;
            DateTime internalDate;
            GroupFile groupFile = null;

            try {
                // The header must be read in the order Serialize writes it: marker, UID validity,
                // last UID, noSelect, size, count, then fixed-size records.
                lock (serialLockObj) {
                    using (Stream configStream = new BufferedStream(new FileStream(ConfigFilePath, FileMode.Open, FileAccess.Read))) {
                        // PeekChar below looks at binary records: a one-byte encoding (Latin-1, as the ANSI default
                        // is on Windows) reads any byte, where Mono's UTF-8 default throws on a byte such as UID 200's.
                        using (BinaryReader sr = new BinaryReader(configStream, System.Text.Encoding.GetEncoding(28591))) {
                            // Get ID
                            newId = sr.ReadInt64();

                            // An unknown marker means the file is in the older formatter layout.
                            // It is loaded by Deserialize_old, rewritten by SaveState and marked
                            // with IDOld, then read again, so the loop below moves the per-UID
                            // .eml files into group files.
                            if (newId != this.ID && newId != this.IDOld) {
                                sr.Close();
                                Deserialize_old();
                                SaveState(true);
                                // An old file that could not be read leaves no messages: the folder is
                                // rebuilt from its files, as below for any other read failure.
                                if (messageArr.Count == 0) {
                                    throw new InvalidDataException("Mailbox config in the old layout could not be read");
                                }
                                using (BinaryWriter writer = new BinaryWriter(new FileStream(ConfigFilePath, FileMode.Open, FileAccess.Write, FileShare.Read))) {
                                    writer.Write(this.IDOld);
                                }
                                messageArr.Clear();
                                messageHash.Clear();
                                Deserialize();
                                return;
                            }
                            else if (newId == this.IDOld) {
                                shouldResave = true;
                            }

                            // Get uidValidityVal
                            uidValidityValue = sr.ReadUInt32();

                            // Get lastUid
                            lastUid = sr.ReadUInt32();

                            // Get noSelect
                            noSelect = sr.ReadBoolean();

                            // Get size
                            size = sr.ReadInt64();

                            // Get messageArr
                            count = sr.ReadInt32();
                            // The header count can lag behind the file, because
                            // SerializeNewMessage appends records after rewriting the header.
                            // Reading goes on while bytes remain past the counted records.
                            bool streamEnd = sr.PeekChar() != -1;

                            lock (messageArr) {
                                // Each record is 20 bytes: a 4-byte UID, a 4-byte size, an 8-byte
                                // file time and 4 bytes of flags.
                                for (int i = 0; (i < count || streamEnd); i++) {
                                    if (i % 200 == 199) {
                                        sr.PeekChar();
                                    }
                                    uid = (uint)sr.ReadUInt32();
                                    messageSize = (int)sr.ReadInt32();
                                    internalDate = DateTime.FromFileTime(sr.ReadInt64());
                                    flags = new MessageFlags();
                                    flags.FullValue = sr.ReadUInt32();
                                    // The end-of-stream check runs only from the last counted
                                    // record on, so extra appended records are still picked up.
                                    if (i >= count - 1) {
                                        streamEnd = sr.PeekChar() != -1;
                                    }
                                    groupFileKey = GroupFile.GetHashKey(internalDate);
                                    if (groupFileHT.ContainsKey(groupFileKey)) {
                                        groupFile = (GroupFile)groupFileHT[groupFileKey];
                                    }
                                    else {
                                        groupFile = new GroupFile(rootDirectory, internalDate);
                                        groupFileHT[groupFile.GetHashKey()] = groupFile;
                                    }

                                    // During migration a record whose .eml file no longer exists
                                    // is dropped from the list, not kept as an empty entry.
                                    if (shouldResave) {
                                        messagePath = Path.Combine(rootDirectory, GetMessageFileName(uid));
                                        if (!File.Exists(messagePath)) {
                                            continue;
                                        }
                                        // The message file is copied into its day's group file
                                        // before the loose file is deleted, so a failure leaves
                                        // the original file in place.
                                        groupFile.Add(messagePath, uid, true);
                                        File.Delete(messagePath);
                                    }
                                    m = new MailMessage(groupFile, uid, internalDate, messageSize, flags);
                                    messageArr.Add(m);
                                    messageHash[m.GetHashKey()] = m;
                                    if (messageSize > 0) {
                                        totalSize += messageSize;
                                    }
                                    // lastUid is raised to the highest UID seen, so later GetUid
                                    // calls never reuse an existing UID even if the header was
                                    // stale.
                                    if (uid > lastUid) {
                                        lastUid = uid;
                                    }
                                }
                            }
                            if (shouldResave) {
                                sr.Close();
                                // Only the 8-byte marker at the start is overwritten. The rest of
                                // the file already matches the current record layout.
                                BinaryWriter writer = new BinaryWriter(new FileStream(ConfigFilePath, FileMode.Open, FileAccess.Write, FileShare.Read));
                                using (writer) {
                                    writer.BaseStream.Seek(0, SeekOrigin.Begin);
                                    writer.Write(this.ID);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception) {
                // Any read failure falls back to rebuilding the index from the .grp and .eml files
                // in the folder.
                Rebuild();
                totalSize = size;
            }
            // The stored size is replaced by the sum of the loaded record sizes, so a wrong header
            // total corrects itself on load.
            size = totalSize;
            if (sizeUpdateEvent != null) {
                sizeUpdateEvent(this.name, this.size);
            }
        }

        /// <summary>
        /// Restricts the types that the original serialization format may resolve to
        /// </summary>
        private sealed class LegacyConfigBinder : System.Runtime.Serialization.SerializationBinder {
            /// <summary>
            /// Only the primitive types and MessageFlags that make up the old layout are mapped.
            /// Any other type name ends the read with an exception.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName) {
                if (typeName == typeof(MessageFlags).FullName) {
                    return typeof(MessageFlags);
                }
                switch (typeName) {
                    case "System.UInt32":
                        return typeof(uint);
                    case "System.Int32":
                        return typeof(int);
                    case "System.Int64":
                        return typeof(long);
                    case "System.Boolean":
                        return typeof(bool);
                    case "System.DateTime":
                        return typeof(DateTime);
                }
                throw new System.Runtime.Serialization.SerializationException("Unexpected type in mailbox config");
            }
        }

        /// <summary>
        /// Reads the mailbox from the hard drive into the mailbox class using the original serialization format
        /// </summary>
        private void Deserialize_old() {
            // The old layout is a sequence of separately serialized values in the same order as
            // the binary header, with one four-value group per message.
            System.Runtime.Serialization.IFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            formatter.Binder = new LegacyConfigBinder();
            Stream configStream = null;

            int count;
            MailMessage m;
            MessageFlags flags;
            int messageSize;
            uint uid;
            string messagePath;
            DateTime internalDate;
            long totalSize = 0;

            try {
                lock (serialLockObj) {
                    configStream = new BufferedStream(new FileStream(ConfigFilePath, FileMode.Open, FileAccess.Read));
                    uidValidityValue = (uint)formatter.Deserialize(configStream);
                    lastUid = (uint)formatter.Deserialize(configStream);
                    noSelect = (bool)formatter.Deserialize(configStream);
                    size = (long)formatter.Deserialize(configStream);
                    count = (int)formatter.Deserialize(configStream);
                    lock (messageArr) {
                        for (int i = 1; i <= count; i++) {
                            uid = (uint)formatter.Deserialize(configStream);
                            messageSize = (int)formatter.Deserialize(configStream);
                            internalDate = (DateTime)formatter.Deserialize(configStream);
                            flags = (MessageFlags)formatter.Deserialize(configStream);
                            messagePath = Path.Combine(rootDirectory, GetMessageFileName(uid));

                            // No group file is attached here. Deserialize assigns group files when
                            // it re-reads the file after the resave.
                            m = new MailMessage(null, uid, internalDate, messageSize, flags);
                            messageArr.Add(m);
                            messageHash[m.GetHashKey()] = m;

                            totalSize += messageSize;
                        }
                    }
                }
            }
            catch {
                // On any failure the mailbox starts empty with UID validity 10 and last UID 1,
                // instead of keeping partly read state.
                if (configStream != null) {
                    configStream.Close();
                    configStream = null;
                }
                uidValidityValue = 10;
                lastUid = 1;
                noSelect = false;
                size = 0;
                messageArr.Clear();
                messageHash.Clear();
            }
            finally {
                if (configStream != null) {
                    configStream.Close();
                }
            }
            size = totalSize;
            if (sizeUpdateEvent != null) {
                sizeUpdateEvent(this.name, this.size);
            }
        }

        /// <summary>
        /// Gets the message file name based upon the UID of the message
        /// </summary>
        /// <param name="uid">UID of the message</param>
        /// <returns>Path information for the message</returns>
        private string GetMessageFileName(uint uid) {
            return string.Format("message_{0}_{1}.eml", uidValidityValue, uid);
        }

        /// <summary>
        /// Locks the message list for this instance
        /// </summary>
        public void LockMessageList() {
            Monitor.Enter(messageArr);
        }

        /// <summary>
        /// Tries to lock the message list for this instance
        /// </summary>
        /// <returns>True if successful</returns>
        public bool TryLockMessageList() {
            return Monitor.TryEnter(messageArr, 2000);
        }

        /// <summary>
        /// Locks the message list for this instance and another mailbox instance.
        /// </summary>
        /// <remarks>This method uses special locking steps to avoid deadlocks.</remarks>
        /// <param name="other">The other mailbox instance</param>
        public void LockMessageListWithAnotherMailbox(Mailbox other) {
            // This loop prevents deadlock when two threads lock the same pair of mailboxes in
            // opposite order. Each thread holds only its own list while it waits up to 2 seconds
            // for the other list. If that fails, it lets go of its own list and retries after 100
            // ms.
            while (true) {
                bool lockAcquired = false;

                Monitor.Enter(this.messageArr);
                try {
                    if (other.TryLockMessageList()) {
                        // On success, both lists stay locked. The caller must unlock both.
                        break;
                    }
                }
                catch (Exception) {
                    // If TryLockMessageList throws, our own lock is released in finally before the
                    // exception propagates.
                    lockAcquired = true;
                    throw;
                }
                finally {
                    if (lockAcquired) {
                        Monitor.Exit(this.messageArr);
                    }
                }

                Monitor.Exit(this.messageArr);

                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// Unlocks the message list for this instance
        /// </summary>
        public void UnlockMessageList() {
            Monitor.Exit(messageArr);
        }

        /// <summary>
        /// Adds a new message to this mailbox
        /// </summary>
        /// <param name="newMessage">Message to add</param>
        public void AddMessage(MailMessage newMessage) {
            // The message is added in memory first, so the append's header count includes it.
            lock (messageArr) {
                messageArr.Add(newMessage);
                messageHash[newMessage.GetHashKey()] = newMessage;
                this.size += newMessage.Size;
                if (sizeUpdateEvent != null) {
                    sizeUpdateEvent(this.name, this.size);
                }
                if (newMessageEvent != null) {
                    newMessageEvent();
                }
                lastChanged = DateTime.UtcNow.Ticks;

                SerializeNewMessage(newMessage);
            }
        }

        /// <summary>
        /// Adds a new message to the message store for this mailbox
        /// </summary>
        /// <param name="messageText">Full text of the message</param>
        /// <param name="flags">Message flags for the message</param>
        public void AddMessage(ref string messageText, MessageFlags flags) {
            uint uid = GetUid();
            DateTime creation = DateTime.Now;

            lock (messageArr) {
                GroupFile groupFile = GetGroupFile(creation);
                groupFile.AddFromText(ref messageText, uid);

                MailMessage newMailMessage = new MailMessage(groupFile, uid, creation, System.Text.Encoding.Default.GetByteCount(messageText), flags);

                AddMessage(newMailMessage);
            }
        }

        /// <summary>
        /// Adds a message to the message store
        /// </summary>
        /// <param name="messagePath">Path on the local server to the file containing the message</param>
        /// <param name="flags">Message flags for the message</param>
        /// <param name="size">The message's size</param>
        /// <returns>Returns whether the message was added</returns>
        public bool AddMessage(string messagePath, MessageFlags flags, int size) {
            uint uid = GetUid();
            DateTime creation = DateTime.Now;
            GroupFile groupFile = GetGroupFile(creation);
            // The message is not added when the list is busy. In that case the UID has already
            // been used up.
            if (!Monitor.TryEnter(messageArr)) {
                return false;
            }
            try {
                if (!groupFile.Add(messagePath, uid, false)) {
                    return false;
                }
                MailMessage newMailMessage = new MailMessage(groupFile, uid, creation, size, flags);
                AddMessage(newMailMessage);
            }
            finally {
                Monitor.Exit(messageArr);
            }
            return true;
        }

        /// <summary>
        /// Adds a message to the message store
        /// </summary>
        /// <param name="messagePath">Path on the local server to the file containing the message</param>
        /// <param name="flags">Message flags for the message</param>
        /// <param name="size">The message's size</param>
        /// <param name="headerText">Header text of the message</param>
        /// <returns>Returns whether the message was added</returns>
        public bool AddMessage(string messagePath, MessageFlags flags, int size, ref string headerText) {
            uint uid = GetUid();
            DateTime creation = DateTime.Now;
            GroupFile groupFile = GetGroupFile(creation);
            if (!Monitor.TryEnter(messageArr)) {
                return false;
            }
            try {
                int fullMessageSize = 0;
                // The stored size comes from the group file copy, not from the size argument.
                if (!groupFile.Add(messagePath, uid, false, ref headerText, out fullMessageSize)) {
                    return false;
                }
                MailMessage newMailMessage = new MailMessage(groupFile, uid, creation, fullMessageSize, flags);
                AddMessage(newMailMessage);
            }
            finally {
                Monitor.Exit(messageArr);
            }
            return true;
        }

        /// <summary>
        /// Adds a message to the message store with a specified date.
        /// </summary>
        /// <param name="messagePath">Path on the local server to the file containing the message</param>
        /// <param name="flags">Message flags for the message</param>
        /// <param name="size">The message's size</param>
        /// <param name="date">The date the message was originally added to the old mailstore.</param>
        /// <returns>Returns whether the message was added</returns>
        public bool AddMessageWithDate(string messagePath, MessageFlags flags, int size, DateTime date) {
            uint uid = GetUid();
            GroupFile groupFile = GetGroupFile(date);
            lock (messageArr) {
                if (!groupFile.Add(messagePath, uid, false)) {
                    return false;
                }
                MailMessage newMailMessage = new MailMessage(groupFile, uid, date, size, flags);
                AddMessage(newMailMessage);
            }
            return true;
        }

        /// <summary>
        /// Adds a new message to the message store for this mailbox
        /// </summary>
        /// <param name="messageText">Full text of the message</param>
        /// <param name="flags">Message flags for the message</param>
        /// <param name="returnT">Selects the overload that returns the UID</param>
        /// <returns>UID of the new message</returns>
        public uint AddMessage(ref string messageText, MessageFlags flags, bool returnT) {
            return AddMessage(ref messageText, flags, DateTime.Now);
        }

        /// <summary>
        /// Adds a new message with the given internal date (a message saved into a folder as it was
        /// dated elsewhere) and returns its UID.
        /// </summary>
        public uint AddMessage(ref string messageText, MessageFlags flags, DateTime creation) {
            uint uid = GetUid();
            lock (messageArr) {
                GroupFile groupFile = GetGroupFile(creation);

                groupFile.AddFromText(ref messageText, uid);

                MailMessage newMailMessage = new MailMessage(groupFile, uid, creation, System.Text.Encoding.Default.GetByteCount(messageText), flags);

                AddMessage(newMailMessage);
            }
            return uid;
        }

        /// <summary>
        /// Adds a message to the mailbox using the file path specified
        /// </summary>
        /// <param name="filePath">Full path to the location where the message is located on disk</param>
        /// <param name="messageFlags">Flags to use for the message</param>
        /// <param name="headerText">Header text of the message</param>
        /// <param name="newId">UID given to the new message</param>
        public void AddMessage(string filePath, MessageFlags messageFlags, ref string headerText, out uint newId) {
            newId = GetUid();
            DateTime creation = DateTime.Now;
            GroupFile groupFile = GetGroupFile(creation);
            lock (messageArr) {
                int messageSize = 0;
                groupFile.Add(filePath, newId, false, ref headerText, out messageSize);

                MailMessage newMailMessage = new MailMessage(groupFile, newId, creation, messageSize, messageFlags);

                AddMessage(newMailMessage);
            }
        }

        /// <summary>
        /// Makes a copy of the specified message and saves it in this store
        /// </summary>
        /// <param name="messageToCopy">Message to add</param>
        /// <param name="newUid">Out param of the new UID for this message</param>
        public void AddMessageCopy(MailMessage messageToCopy, out uint newUid) {
            uint uid = GetUid();

            newUid = uid;
            MessageFlags flags = messageToCopy.Flags;
            // The copy goes into the group file for the source message's date, not today's date.
            GroupFile groupFile = GetGroupFile(messageToCopy.InternalDate);
            if (groupFile == null) {
                return;
            }

            lock (messageArr) {
                groupFile.Add(messageToCopy.GroupFile, messageToCopy.Uid, uid);
                // A new flags object is built so that later flag changes on the copy do not affect
                // the original.
                MessageFlags newFlags = new MessageFlags(flags.isSeen, flags.isReceiptChecked, flags.isAnswered, flags.isFlagged, flags.isDeleted, flags.isDraft, flags.isRecent);
                newFlags.isForwarded = flags.isForwarded;
                newFlags.isReplied = flags.isReplied;
                MailMessage newMailMessage = new MailMessage(groupFile, uid, messageToCopy.InternalDate, messageToCopy.Size, newFlags);
                AddMessage(newMailMessage);
            }
        }

        /// <summary>
        /// Clears all messages within this mailbox
        /// </summary>
        public void ClearMessages() {
            lock (messageArr) {
                messageArr.Clear();
                messageHash.Clear();
            }
            lock (groupFileHT) {
                groupFileHT.Clear();
            }

            // The config is saved empty before the .grp files are deleted. If deletion fails, the
            // leftover files can be picked up again by Rebuild.
            this.size = 0;
            SaveState(true);
            try {
                string[] groupFilePaths = Directory.GetFiles(rootDirectory, "*.grp");
                foreach (string groupFilePath in groupFilePaths) {
                    File.Delete(groupFilePath);
                }
            }
            catch (Exception) {
            }
            if (sizeUpdateEvent != null) {
                sizeUpdateEvent(this.name, this.size);
            }
        }

        /// <summary>
        /// Remove all messages marked for deletion
        /// </summary>
        public void Expunge() {
            Expunge(new ArrayList());
        }

        /// <summary>
        /// Gets the group file associated with the specified date.  If the groupfile is not found for the date a new one is created.
        /// </summary>
        /// <param name="date">The date of the file to find.</param>
        /// <returns>The group file with the specified date.</returns>
        private GroupFile GetGroupFile(DateTime date) {
            string key = GroupFile.GetHashKey(date);
            GroupFile groupFile = null;
            lock (groupFileHT) {
                if (groupFileHT.ContainsKey(key)) {
                    groupFile = (GroupFile)groupFileHT[key];
                }
                else {
                    groupFile = new GroupFile(rootDirectory, date);
                    groupFileHT[groupFile.GetHashKey()] = groupFile;
                }
            }

            return groupFile;
        }

        /// <summary>
        /// Remove all messages marked for deletion
        /// </summary>
        /// <param name="expungedIndices">Arraylist containing the indices of
        /// messages that have been removed from the store.
        /// This information is mainly used for Idle operations</param>
        public void Expunge(ArrayList expungedIndices) {
            // Only days that lost a message are keyed here. Each such day is then filled with its
            // surviving messages, and its group file is rewritten to keep just those UIDs.
            Dictionary<DateTime, List<MailMessage>> messagesToRewrite = new Dictionary<DateTime, List<MailMessage>>();

            int i = -1;
            MailMessage m;
            long totalSize = 0;
            GroupFile file;

            List<MailMessage> messages;
            uint[] uidsToRewrite;
            lock (messageArr) {
                while (++i < messageArr.Count) {
                    m = messageArr[i];
                    if (m.Flags.isDeleted) {
                        // The reported numbers are 1-based and taken after earlier removals, as
                        // IMAP EXPUNGE responses require. For example, if messages 2 and 3 are
                        // deleted, the list receives 2 and then 2 again.
                        expungedIndices.Add(i + 1);
                        messageArr.RemoveAt(i);
                        messageHash.Remove(m.GetHashKey());
                        if (!messagesToRewrite.ContainsKey(m.InternalDate.Date)) {
                            messagesToRewrite[m.InternalDate.Date] = new List<MailMessage>();
                        }
                        // The index steps back so the loop re-checks the message that moved into
                        // the removed slot.
                        i--;
                    }
                    else {
                        totalSize += m.Size;
                    }
                }

                for (int x = 0; x < messageArr.Count; x++) {
                    m = messageArr[x];
                    if (messagesToRewrite.ContainsKey(m.InternalDate.Date)) {
                        messages = messagesToRewrite[m.InternalDate.Date];
                        messages.Add(m);
                    }
                }

                foreach (DateTime key in messagesToRewrite.Keys) {
                    messages = messagesToRewrite[key];
                    file = GetGroupFile(key);
                    if (file != null) {
                        try {
                            uidsToRewrite = new uint[messages.Count];
                            for (int z = 0; z < messages.Count; z++) {
                                uidsToRewrite[z] = messages[z].Uid;
                            }
                            // Rewrite keeps only the listed UIDs in that day's file. A day with no
                            // survivors gets an empty array, which clears the file.
                            file.Rewrite(uidsToRewrite);
                            for (int j = 0; j < messages.Count; j++) {
                                m = messages[j];
                                // Messages are re-pointed at the rewritten group file after it
                                // changes on disk.
                                m.SetGroupFile(file);
                            }
                        }
                        catch (Exception) {
                        }
                    }
                }
                size = totalSize;
                if (sizeUpdateEvent != null) {
                    sizeUpdateEvent(this.name, this.size);
                }
                if (expungeEvent != null) {
                    expungeEvent(expungedIndices);
                }
                lastChanged = DateTime.UtcNow.Ticks;
                // The config is written in full after an expunge, because records cannot be
                // removed from the appended format.
                SaveState(true);
            }
        }

        /// <summary>
        /// Deletes all the messages in the mailbox that are older than the specified
        /// number of days.
        /// </summary>
        /// <param name="days">Number of days to look back</param>
        public void TrimDate(int days) {
            Hashtable groupFilesToRewrite = new Hashtable();

            MailMessage m;
            uint[] uids;
            GroupFile file;
            long currentSize = 0;
            DateTime date;
            int i;

            // The cutoff is compared by calendar date only. With days = 30, messages dated before
            // the day 30 days back are removed, and messages from that day itself stay.
            date = DateTime.UtcNow.AddDays(-days);
            lock (messageArr) {
                messageArr.Sort();

                for (i = messageArr.Count - 1; i >= 0; i--) {
                    m = (MailMessage)messageArr[i];
                    if (DateTime.Compare(m.InternalDate.Date, date.Date) < 0) {
                        messageArr.RemoveAt(i);
                        messageHash.Remove(m.GetHashKey());
                        if (!groupFilesToRewrite.Contains(m.InternalDate.Date)) {
                            groupFilesToRewrite.Add(m.InternalDate.Date, true);
                        }
                    }
                    else {
                        currentSize += m.Size;
                    }
                }

                foreach (DateTime key in groupFilesToRewrite.Keys) {
                    file = GetGroupFile(key);
                    if (file != null) {
                        try {
                            uids = new uint[0];
                            // Every message of a removed date is older than the cutoff, so the
                            // whole day's group file is rewritten with no UIDs.
                            file.Rewrite(uids);
                        }
                        catch (Exception) {
                        }
                    }
                }
            }
            size = currentSize;
            if (sizeUpdateEvent != null) {
                sizeUpdateEvent(this.name, this.size);
            }
            SaveState(true);
        }

        /// <summary>
        /// Trims the mailbox so that it is under the specified capacity
        /// </summary>
        /// <param name="sizeInMB">Size in MegaBytes to make the mailbox</param>
        public void Trim(int sizeInMB) {
            // The limit in bytes is sizeInMB * 1048576; for example, 50 becomes 52428800. This is
            // a long, so values of 2048 and above do not overflow.
            long sizeLimit = (long)sizeInMB * 1024 * 1024;
            Dictionary<DateTime, List<MailMessage>> messagesToRewrite = new Dictionary<DateTime, List<MailMessage>>();
            List<MailMessage> messages;
            uint[] uidsToRewrite;
            int first = -1;
            MailMessage m;
            long totalSize = 0;
            long tempSize = 0;
            GroupFile file;

            // Nothing is removed while the folder is below the limit.
            if (Size < sizeLimit) {
                return;
            }
            lock (messageArr) {
                messageArr.Sort();

                // Sizes are summed from the end of the sorted list. The first index at which the
                // running total reaches the limit becomes the cut point, and that message and
                // every one before it are removed. With a 10 MB limit and sizes 4, 4, 4 MB counted
                // from the end, the third message is the cut.
                for (int i = messageArr.Count - 1; i >= 0; i--) {
                    m = messageArr[i];
                    tempSize += m.Size;
                    // totalSize keeps the sum of the kept messages only, and it becomes the new
                    // folder size.
                    if (tempSize < sizeLimit) {
                        totalSize = tempSize;
                    }
                    else {
                        first = i;
                        break;
                    }
                }

                // If first stays -1, this loop does nothing. That happens when every message fits
                // together without reaching the limit.
                for (int i = first; i >= 0; i--) {
                    m = messageArr[i];
                    messageArr.RemoveAt(i);
                    messageHash.Remove(m.GetHashKey());
                    if (!messagesToRewrite.ContainsKey(m.InternalDate.Date)) {
                        messagesToRewrite[m.InternalDate.Date] = new List<MailMessage>();
                    }
                }

                for (int x = 0; x < messageArr.Count; x++) {
                    m = messageArr[x];
                    if (messagesToRewrite.ContainsKey(m.InternalDate.Date)) {
                        messages = messagesToRewrite[m.InternalDate.Date];
                        messages.Add(m);
                    }
                }

                foreach (DateTime key in messagesToRewrite.Keys) {
                    messages = messagesToRewrite[key];
                    file = GetGroupFile(key);
                    if (file != null) {
                        try {
                            uidsToRewrite = new uint[messages.Count];
                            for (int j = 0; j < messages.Count; j++) {
                                uidsToRewrite[j] = ((MailMessage)messages[j]).Uid;
                            }
                            file.Rewrite(uidsToRewrite);

                            for (int j = 0; j < messages.Count; j++) {
                                m = messages[j];
                                m.SetGroupFile(file);
                            }
                        }
                        catch (Exception) {
                        }
                    }
                }
            }
            size = totalSize;
            if (sizeUpdateEvent != null) {
                sizeUpdateEvent(this.name, this.size);
            }
            SaveState(true);
        }

        /// <summary>
        /// Requests access for this mailbox.  Use this before attempting to view any messages in
        /// this mailbox. Must be paired with ReleaseAccess call.
        /// </summary>
        /// <param name="exclusiveAccess">If true an exclusive access will be requested</param>
        /// <returns>An enum of Mailbox.AccessReply to indicate the type of reply received</returns>
        public MailboxAccessReplyType RequestAccess(bool exclusiveAccess) {
            // A request for exclusive access while any access is active returns Accessed and
            // leaves the state unchanged.
            if (exclusiveAccess) {
                if (accessState != MailboxAccessType.None) {
                    return MailboxAccessReplyType.Accessed;
                }
            }
            // Shared requests are counted in connectedSessions. An exclusive holder blocks
            // everything else with Locked. This class takes no lock for these state changes.
            switch (accessState) {
                case MailboxAccessType.Exclusive:
                    return MailboxAccessReplyType.Locked;
                case MailboxAccessType.Shared:
                    if (exclusiveAccess) {
                        return MailboxAccessReplyType.Accessed;
                    }
                    else {
                        connectedSessions++;
                        return MailboxAccessReplyType.OK;
                    }
                case MailboxAccessType.None:
                    if (exclusiveAccess) {
                        accessState = MailboxAccessType.Exclusive;
                    }
                    else {
                        accessState = MailboxAccessType.Shared;
                    }
                    connectedSessions = 1;
                    return MailboxAccessReplyType.OK;
            }
            return MailboxAccessReplyType.OK;
        }

        /// <summary>
        /// Releases the previously requested access..  This should be called after the calling
        /// module is done communicating with this mailbox
        /// </summary>
        public void ReleaseAccess() {
            // Shared access ends when the last shared session releases it. Exclusive access is
            // cleared in one call. When no access is held, this method does nothing.
            switch (accessState) {
                case MailboxAccessType.Shared:
                    connectedSessions--;
                    if (connectedSessions == 0) {
                        accessState = MailboxAccessType.None;
                    }
                    break;
                case MailboxAccessType.Exclusive:
                    connectedSessions = 0;
                    accessState = MailboxAccessType.None;
                    break;
            }
        }

        /// <summary>
        /// Adds a new message to the mailbox with specific flags and an internal date
        /// </summary>
        /// <param name="flagsStr">Flags that are currently implemented in the mailstore</param>
        /// <param name="internalDate">Date the message was received</param>
        /// <param name="messageText">Full data stream of the message</param>
        public void AppendMessage(string flagsStr, DateTime internalDate, string messageText) {
            // Flags are matched upper-cased. Unknown flags are ignored, and a recent flag cannot
            // be set here.
            string[] flags = flagsStr.ToUpperInvariant().Split(' ');
            uint uid = GetUid();
            MessageFlags messageFlags = new MessageFlags();

            lock (messageArr) {
                GroupFile groupFile = this.GetGroupFile(internalDate);
                groupFile.AddFromText(ref messageText, uid);

                foreach (string flag in flags) {
                    switch (flag) {
                        case "\\ANSWERED":
                            messageFlags.isAnswered = true;
                            break;
                        case "\\DELETED":
                            messageFlags.isDeleted = true;
                            break;
                        case "\\DRAFT":
                            messageFlags.isDraft = true;
                            break;
                        case "\\FLAGGED":
                            messageFlags.isFlagged = true;
                            break;
                        case "\\SEEN":
                            messageFlags.isSeen = true;
                            break;
                        case "\\RECEIPTCHECKED":
                            messageFlags.isReceiptChecked = true;
                            break;
                    }
                }
                MailMessage newMailMessage = new MailMessage(groupFile, uid, internalDate, System.Text.Encoding.Default.GetByteCount(messageText), messageFlags);
                this.AddMessage(newMailMessage);
            }
        }

        /// <summary>
        /// Gets a message by the position it is in
        /// </summary>
        /// <param name="position">Position is 1 based not 0 based!
        /// The 1st message will be position 1, etc...</param>
        /// <returns>Mail message based upon position</returns>
        public MailMessage GetMessage(int position) {
            MailMessage message = null;

            lock (messageArr) {
                // Positions are 1-based, and anything out of range returns null.
                if (position > 0 && position <= messageArr.Count) {
                    message = (MailMessage)messageArr[position - 1];
                }
            }
            lastMessageAccess = Environment.TickCount;
            messagesAccessed = true;
            return message;
        }

        /// <summary>
        /// Frees memory in the mailbox and any messages contained in it.
        /// </summary>
        public void FreeMemory() {
            if (messagesAccessed) {
                // The first test catches Environment.TickCount wrapping around to a lower value,
                // which happens after about 24.9 days of uptime. In that case the cache is treated
                // as expired.
                if (Environment.TickCount < lastMessageAccess || Environment.TickCount > lastMessageAccess + messageCacheTimeout) {
                    // If another thread holds the list, this pass is skipped rather than blocking;
                    // a later call tries again.
                    if (!Monitor.TryEnter(messageArr)) {
                        // The mailbox is already in usage, so just return..
                        return;
                    }
                    try {
                        // Each list entry is cast to MimeReader for FreeMemory.
                        foreach (MimeReader m in messageArr) {
                            m.FreeMemory();
                        }
                        messagesAccessed = false;
                        lastMessageAccess = Environment.TickCount;
                    }
                    finally {
                        Monitor.Exit(messageArr);
                    }
                }
            }
        }

        /// <summary>
        /// Gets a message based upon its UID
        /// </summary>
        /// <param name="uidValidityValue">UidValidityValue of the message (normally use this,
        /// IRT allow multiple uidValidityValues in stores for future use)</param>
        /// <param name="uid">UID of the mailbox</param>
        /// <returns>Mail message based upon UID</returns>
        public MailMessage GetMessage(uint uidValidityValue, uint uid) {
            // uint.MaxValue means "use this mailbox's own UID validity". The lookup itself is by
            // UID only.
            if (uidValidityValue == uint.MaxValue) {
                uidValidityValue = this.uidValidityValue;
            }

            MailMessage message = null;

            lastMessageAccess = Environment.TickCount;
            messagesAccessed = true;

            lock (messageArr) {
                if (messageHash.ContainsKey(uid)) {
                    message = messageHash[uid];
                }
            }
            return message;
        }

        /// <summary>
        /// Gets the number of recent messages in this mailbox
        /// </summary>
        /// <returns>Number of recent messages</returns>
        public int GetRecentCount() {
            int count = 0;
            lock (messageArr) {
                foreach (MailMessage message in messageArr) {
                    if (message.Flags.isRecent) {
                        ++count;
                    }
                }
            }

            return count;
        }

        /// <summary>
        /// Gets the number of unseen messages in this mailbox
        /// </summary>
        /// <returns>Number of unseen messages</returns>
        public int GetUnseenCount() {
            int count = 0;
            lock (messageArr) {
                foreach (MailMessage message in messageArr) {
                    if (!message.Flags.isSeen) {
                        count++;
                    }
                }
            }

            return count;
        }

        /// <summary>
        /// Gets the position of the first unseen message in this mailbox (10 being returned as an example
        /// means the 10th message in this mailbox is the 1st unseen message).  If there are no unseen
        /// messages, 0 is returned.
        /// </summary>
        /// <returns>Position of first unseen message, 0 if none</returns>
        public int GetFirstUnseenPosition() {
            MailMessage message = null;
            lock (messageArr) {
                for (int i = 0; i < messageArr.Count; i++) {
                    message = (MailMessage)messageArr[i];
                    if (!message.Flags.isSeen) {
                        return i + 1;
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Gets the next numberic UID
        /// </summary>
        /// <returns>UID numeric value to use for a new message</returns>
        public uint GetUid() {
            // This increments and returns the value under a lock, and the new UID is only saved
            // to disk when the config is next written.
            lock (uidLockObj) {
                return lastUid = lastUid + 1;
            }
        }

        /// <summary>
        /// Gets the highest message in this mailbox
        /// </summary>
        private MailMessage HighMessage {
            get {
                MailMessage m = null;
                lock (messageArr) {
                    if (messageArr.Count > 0) {
                        m = (MailMessage)messageArr[messageArr.Count - 1];
                    }
                }
                return m;
            }
        }

        /// <summary>
        /// Gets the lowest message in this mailbox
        /// </summary>
        private MailMessage LowMessage {
            get {
                MailMessage m = null;
                lock (messageArr) {
                    if (messageArr.Count > 0) {
                        m = (MailMessage)messageArr[0];
                    }
                }
                return m;
            }
        }

        /// <summary>
        /// Gets an array of message IDs based upon a message set string.  Syntax of message set strings
        /// is set up like 1:4 to mean 1st through 4th messages.  Multiple message sets can be defined
        /// by comma delimited strings like 1:4,6,10:* which would specify the 1st through 4th messages,
        /// 6th message, and 10th through last messages.
        /// </summary>
        /// <param name="messageSetStr">Message set string as defined by the RFC 2060</param>
        /// <param name="byUid">If true request is specified by message UIDs not the sequence of messages in the mailbox</param>
        /// <returns>An array of MessageID structs that defines all the messages in the message set string based upon the set parameters</returns>
        public MessageID[] GetMessageSet(string messageSetStr, bool byUid) {
            ArrayList messageIDArr = new ArrayList();

            // The input is a comma-separated list of IMAP sequence sets, for example 1:4,6,10:*.
            // Each part is resolved to a UID range, and every message inside that range is
            // collected.
            string[] parts = messageSetStr.Split(',');

            string msg1Str;
            string msg2Str;

            uint msg1;
            uint msg2;

            MailMessage msg;

            MessageID messageID;

            uint numMessages = 0;

            List<MailMessage> arrCopy;
            // A snapshot of the list is scanned, so the UID range scans are not affected by
            // changes made during the scan. Positions still come from GetMessage on the live list.
            lock (messageArr) {
                numMessages = (uint)messageArr.Count;
                arrCopy = new List<MailMessage>(this.messageArr);
            }

            if (arrCopy.Count == 0) {
                return new MessageID[0];
            }

            foreach (string part in parts) {
                int j = part.IndexOf(":");
                if (j != -1) {
                    msg1Str = part.Substring(0, j);
                    msg2Str = part.Substring(j + 1, part.Length - j - 1);
                }
                else {
                    msg1Str = msg2Str = part;
                }
                // "*" at the start of a range, as anywhere, means the highest message; "*:4" is
                // swapped below into 4 through the highest.
                if (msg1Str == "*") {
                    msg1 = this.HighMessage.Uid;
                }
                else {
                    try {
                        msg1 = Convert.ToUInt32(msg1Str);
                        if (byUid) {
                            // In UID mode the start is moved up to the first existing UID at or
                            // above it. For example, with UIDs 5, 9 and 12, a start of 7 becomes
                            // 9.
                            if (msg1 < this.LowMessage.Uid) {
                                msg1 = this.LowMessage.Uid;
                            }
                            msg = null;
                            foreach (MailMessage message in arrCopy) {
                                if (message.Uid >= msg1) {
                                    msg = message;
                                    break;
                                }
                            }
                        }
                        else {
                            // In sequence mode the position is clamped to at least 1 and then
                            // turned into that message's UID.
                            if (msg1 < 1) {
                                msg1 = 1;
                            }
                            msg = this.GetMessage((int)msg1);
                        }
                        if (msg == null) {
                            // A start past every message makes the whole result empty, including
                            // parts that were already resolved.
                            return new MessageID[0];
                        }
                        else {
                            msg1 = msg.Uid;
                        }
                    }
                    catch {
                        throw new Exception("Bad message id data");
                    }
                }
                if (msg2Str == "*") {
                    msg2 = this.HighMessage.Uid;
                }
                else {
                    // A non-numeric end throws a format error here, outside the catch that wraps
                    // it as "Bad message id data".
                    msg2 = Convert.ToUInt32(msg2Str);
                    try {
                        if (byUid) {
                            // In UID mode the end becomes the last existing UID at or below it.
                            // With UIDs 5, 9 and 12, an end of 10 becomes 9.
                            if (msg2 > this.HighMessage.Uid) {
                                msg2 = this.HighMessage.Uid;
                            }
                            msg = null;
                            foreach (MailMessage message in arrCopy) {
                                if (message.Uid > msg2) {
                                    break;
                                }
                                msg = message;
                            }
                        }
                        else {
                            // In sequence mode an end beyond the count is clamped to the last
                            // message.
                            if (msg2 > numMessages) {
                                msg2 = numMessages;
                            }
                            msg = this.GetMessage((int)msg2);
                        }
                        if (msg == null) {
                            // If the end cannot be resolved, this part is skipped and the other
                            // parts are still processed.
                            continue;
                        }
                        msg2 = msg.Uid;
                    }
                    catch {
                        throw new Exception("Bad message id data");
                    }
                }
                // Reversed ranges such as 4:1 are accepted and swapped.
                if (msg2 < msg1) {
                    uint temp = msg2;
                    msg2 = msg1;
                    msg1 = temp;
                }
                for (int i = 0; i < arrCopy.Count; i++) {
                    msg = (MailMessage)arrCopy[i];
                    if (msg.Uid >= msg1 && msg.Uid <= msg2) {
                        // Each ID pairs the UID with its 1-based position. Overlapping parts
                        // produce no duplicates, because Contains is checked first.
                        messageID = new MessageID(msg.Uid, (i + 1));
                        if (!messageIDArr.Contains(messageID)) {
                            messageIDArr.Add(messageID);
                        }
                    }
                }
            }
            return (MessageID[])((ArrayList)messageIDArr).ToArray(typeof(MessageID));
        }

        /// <summary>
        /// Rebuilds a mailbox if it is corrupted or has other problems
        /// </summary>    
        public void Rebuild() {
            MailMessage m;
            string[] filePaths = Directory.GetFiles(rootDirectory, "*.eml");
            string[] groupFilePaths = Directory.GetFiles(rootDirectory, "*.grp");
            string groupFileKey;

            List<MailMessage> tempArr = new List<MailMessage>();
            Dictionary<uint, MailMessage> tempMessageHash = new Dictionary<uint, MailMessage>();
            GroupFile groupFile;
            ArrayList tempGroupFileArr = new ArrayList();
            Dictionary<string, GroupFile> tempGroupFileHT = new Dictionary<string, GroupFile>();
            DateTime tempDate;
            FileInfo fInfo;
            GroupFileItem[] messages;
            long tempSize = 0;
            lock (serialLockObj) {
                // rewrite all messages to be MailMessage objects
                foreach (string groupFilePath in groupFilePaths) {
                    try {
                        groupFile = new GroupFile(groupFilePath);
                        groupFileKey = groupFile.GetHashKey();
                        if (tempGroupFileHT.ContainsKey(groupFileKey)) {
                            groupFile = (GroupFile)tempGroupFileHT[groupFileKey];
                        }
                        else {
                            tempGroupFileHT[groupFileKey] = groupFile;
                            tempGroupFileArr.Add(groupFile);
                        }
                        messages = groupFile.Items;
                        for (int i = 0; i < messages.Length; i++) {
                            if (messages[i] == null) {
                                break;
                            }
                            // lastUid is raised past every UID found, so UIDs issued below never
                            // collide with existing ones.
                            this.lastUid = Math.Max(this.lastUid, messages[i].uid);
                            uint uid = messages[i].uid;
                            bool changeUid = false;
                            // A UID already taken by an earlier group file is replaced with a new
                            // one, and the item is renumbered in its file.
                            while (tempMessageHash.ContainsKey(uid)) {
                                changeUid = true;
                                uid = ++this.lastUid;
                            }
                            if (changeUid) {
                                groupFile.ChangeUid(i, this.lastUid);
                            }
                            // Rebuilt messages are marked seen with all other flags cleared. Their
                            // date is the group file's date, since per-message dates are not
                            // recovered.
                            m = new MailMessage(groupFile, messages[i].uid, groupFile.Date, (int)messages[i].Size, new MessageFlags(true, false, false, false, false, false, false));
                            tempArr.Add(m);
                            tempMessageHash[m.GetHashKey()] = m;
                            tempSize += m.Size;
                        }
                    }
                    catch (Exception) {
                    }
                }

                // rewrite all remaining eml files, if any, to be MailMessage objects
                foreach (string filePath in filePaths) {
                    try {
                        fInfo = new FileInfo(filePath);
                        // A loose .eml file is filed under its last-write date, then copied into
                        // that day's group file and deleted.
                        tempDate = fInfo.LastWriteTime;
                        groupFileKey = GroupFile.GetHashKey(tempDate);
                        if (tempGroupFileHT.ContainsKey(groupFileKey)) {
                            groupFile = (GroupFile)tempGroupFileHT[groupFileKey];
                        }
                        else {
                            groupFile = new GroupFile(fInfo.DirectoryName, tempDate);
                            tempGroupFileHT[groupFileKey] = groupFile;
                            tempGroupFileArr.Add(groupFile);
                        }
                        groupFile.Add(filePath, ++this.lastUid, true);
                        m = new MailMessage(groupFile, this.lastUid, tempDate, (int)fInfo.Length, new MessageFlags(true, false, false, false, false, false, false));
                        tempArr.Add(m);
                        tempMessageHash.Add(m.GetHashKey(), m);
                        tempSize += m.Size;

                        File.Delete(filePath);
                    }
                    catch {
                    }
                }

                try {
                    tempArr.Sort();
                    size = tempSize;
                    // The rebuilt collections replace the live ones as a whole, and only after
                    // both passes have completed.
                    messageArr = tempArr;
                    messageHash = tempMessageHash;
                    groupFileHT = tempGroupFileHT;
                    SaveState(true);
                }
                catch {
                }
            }
        }

        /// <summary>
        /// Saves the state of the mailbox to the config
        /// </summary>
        /// <param name="rewrite">If true it will rewrite the entire config file</param>
        public void SaveState(bool rewrite) {
            // The argument is ignored, and the whole file is always rewritten.
            Serialize();
        }

        /// <summary>
        /// Returns a mailbox object based upon a specific folder
        /// </summary>
        /// <param name="rootPath">Root file path to the mailbox</param>
        /// <param name="name">Name of the mailbox</param>
        /// <returns>Mailbox if found based upon the specified path</returns>
        public static Mailbox Get(string rootPath, string name) {
            Mailbox mailbox = null;
            if (!Directory.Exists(rootPath)) {
                throw new Exception(string.Format("Mailbox root path '{0}' does not exist", rootPath));
            }
            try {
                mailbox = new Mailbox(rootPath, name);
            }
            catch {
            }
            return mailbox;
        }

        /// <summary>
        /// Creates a new mailbox as a subfolder of the current mailbox
        /// </summary>
        /// <param name="rootPath">Root path for the new mailbox</param>
        /// <param name="name">Name of the mailbox</param>
        /// <param name="mailbox">Mailbox created as out variable</param>
        /// <returns>If the mailbox was created</returns>
        public static bool Create(string rootPath, string name, out Mailbox mailbox) {
            if (File.Exists(Path.Combine(rootPath, "mailbox.cfg"))) {
                mailbox = Mailbox.Get(rootPath, name);
                // When a config already exists, the UID validity is raised, so clients know that
                // UIDs cached from before are no longer valid.
                mailbox.uidValidityValue++;
            }
            else {
                mailbox = new Mailbox(rootPath, name);
            }
            mailbox.SaveState(true);

            return true;
        }

        /// <summary>
        /// Deserializes a mailbox's config file
        /// </summary>
        /// <param name="path">Path to the mailbox</param>
        /// <returns>Converted FolderInfo object from a serialized config file</returns>
        public static FolderInfo Deserialize(string path) {
            FolderInfo folderInfo = new FolderInfo();

            try {
                using (BinaryReader reader = new BinaryReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read), System.Text.Encoding.GetEncoding(28591))) {

                    // Get ID
                    reader.ReadInt64();

                    // Get uidValidityVal
                    folderInfo.uidValidityValue = (uint)reader.ReadUInt32();

                    // Get lastUid
                    folderInfo.lastUid = (uint)reader.ReadUInt32();

                    // Get noSelect
                    folderInfo.noSelect = (bool)reader.ReadBoolean();

                    // Get size
                    folderInfo.size = reader.ReadInt64();

                    // Get messageArr
                    reader.ReadInt32();
                    ArrayList messageArr = new ArrayList();
                    // Records are read until end of file, ignoring the header count, so appended
                    // records are included.
                    while (reader.PeekChar() != -1) {
                        MailMessageInfo info = new MailMessageInfo();
                        info.uid = (uint)reader.ReadUInt32();
                        info.size = (int)reader.ReadInt32();
                        info.internalDate = DateTime.FromFileTime(reader.ReadInt64());
                        MessageFlags flags = new MessageFlags();
                        flags.FullValue = reader.ReadUInt32();

                        info.flags.isAnswered = flags.isAnswered;
                        info.flags.isDeleted = flags.isDeleted;
                        info.flags.isDraft = flags.isDraft;
                        info.flags.isFlagged = flags.isFlagged;
                        info.flags.isRecent = flags.isRecent;
                        info.flags.isSeen = flags.isSeen;
                        messageArr.Add(info);
                    }
                    folderInfo.messages = (MailMessageInfo[])messageArr.ToArray(typeof(MailMessageInfo));
                }
            }
            catch {
                return null;
            }

            return folderInfo;
        }

        /// <summary>
        /// Serializes the FolderInfo to a file path
        /// </summary>
        /// <param name="path">Path that the serialization should be written to</param>
        /// <param name="folderInfo">Serialized FolderInfo object to serialize into the config file</param>
        public static void Serialize(string path, FolderInfo folderInfo) {
            string fullPath = Path.Combine(path, "mailbox.cfg");
            Stream configStream = null;
            BinaryWriter writer = null;
            // store the version number in the serialized data

            Array.Sort(folderInfo.messages);

            try {
                if (File.Exists(fullPath)) {
                    File.Delete(fullPath);
                }
                configStream = new BufferedStream(new FileStream(fullPath, FileMode.Create, FileAccess.Write, FileShare.None));
                writer = new BinaryWriter(configStream, System.Text.Encoding.Default);
                // This writes the older binary marker. On the next load the mailbox moves loose
                // .eml files into group files and then stamps the current marker.
                writer.Write(1144920696791929707L);
                writer.Write(folderInfo.uidValidityValue);
                writer.Write(folderInfo.lastUid);
                writer.Write(folderInfo.noSelect);
                writer.Write(folderInfo.size);
                writer.Write(folderInfo.messages.Length);
                for (int i = 0; i < folderInfo.messages.Length; i++) {
                    writer.Write(folderInfo.messages[i].uid);
                    writer.Write(folderInfo.messages[i].size);
                    writer.Write(folderInfo.messages[i].internalDate.ToFileTime());
                    writer.Write(folderInfo.messages[i].flags.FullValue);
                }
            }
            catch (Exception) {
            }
            finally {
                if (writer != null) {
                    writer.Close();
                }
                if (configStream != null) {
                    configStream.Close();
                }
            }
        }

        /// <summary>
        /// Serializes the FolderInfo to a file path using a new method
        /// </summary>
        /// <param name="path">Path that the serialization should be written to</param>
        /// <param name="folderInfo">Serialized FolderInfo object to serialize into the config file</param>
        public static void SerializeV2(string path, FolderInfo folderInfo) {

            string fullPath = Path.Combine(path, "mailbox.cfg");
            Stream configStream = null;
            BinaryWriter writer = null;
            Array.Sort(folderInfo.messages);

            try {
                if (File.Exists(fullPath)) {
                    File.Delete(fullPath);
                }
                configStream = new BufferedStream(new FileStream(fullPath, FileMode.Create, FileAccess.Write, FileShare.None));
                writer = new BinaryWriter(configStream, System.Text.Encoding.Default);
                // This writes the current marker, so Deserialize loads the records without
                // migrating any files.
                writer.Write(1098820046022180099L);
                writer.Write(folderInfo.uidValidityValue);
                writer.Write(folderInfo.lastUid);
                writer.Write(folderInfo.noSelect);
                writer.Write(folderInfo.size);
                writer.Write(folderInfo.messages.Length);
                for (int i = 0; i < folderInfo.messages.Length; i++) {
                    writer.Write(folderInfo.messages[i].uid);
                    writer.Write(folderInfo.messages[i].size);
                    writer.Write(folderInfo.messages[i].internalDate.ToFileTime());
                    writer.Write(folderInfo.messages[i].flags.FullValue);
                }
            }
            catch {
            }
            finally {
                if (writer != null) {
                    writer.Close();
                }
                if (configStream != null) {
                    configStream.Close();
                }
            }
        }
        #region Sharing

        private string SharingXmlPath_Live {
            get {
                return Path.Combine(RootDirectory, "sharing.xml");
            }
        }

        private string SharingXmlPath_Temp {
            get {
                return Path.Combine(RootDirectory, "sharing.tmp");
            }
        }

        private string SharingXmlPath_Backup {
            get {
                return Path.Combine(RootDirectory, "sharing.bak");
            }
        }


        /// <summary>
        /// Adds a share to the mailbox
        /// </summary>
        /// <param name="share">The share you want to add to the folder</param>
        public void AddShare(Sharing.Share share) {
            lock (sharesHT.SyncRoot) {
                // Shares are keyed by lower-cased ID, so IDs that differ only in case replace each
                // other.
                sharesHT[share.ID.ToLowerInvariant()] = share;
            }
        }

        /// <summary>
        /// Removes a share from the folder
        /// </summary>
        /// <param name="id">The ID of the account for which to remove the share</param>
        public void RemoveShare(string id) {
            lock (sharesHT.SyncRoot) {
                sharesHT.Remove(id.ToLowerInvariant());
            }
        }

        /// <summary>
        /// Gets the list of shares for the folder
        /// </summary>
        public Sharing.Share[] Shares {
            get {
                Sharing.Share[] s;

                lock (sharesHT.SyncRoot) {
                    s = new ArrayList(sharesHT.Values).ToArray(typeof(Sharing.Share)) as Sharing.Share[];
                }

                return s;
            }
        }

        /// <summary>
        /// Loads the shares for the folder from the XML file
        /// </summary>
        public void LoadShares(Domain domain) {

            try {
                ReadShares();
            }
            catch {
                //some sort of access error
            }
        }

        /// <summary>
        /// Rewrites the existing sharing xml file with all current shares
        /// </summary>
        public void SaveShareXml() {
            System.Xml.XmlTextWriter writer = null;
            lock (sharingFileLockObject) {
                try {
                    // The XML is written to a temp file first and then committed over the live
                    // file with a backup. A failed write therefore leaves the live file untouched.
                    writer = new System.Xml.XmlTextWriter(SharingXmlPath_Temp, System.Text.Encoding.UTF8);

                    writer.Formatting = System.Xml.Formatting.Indented;
                    writer.WriteStartDocument();
                    writer.WriteStartElement("Permissions");
                    foreach (Sharing.Share share in Shares) {
                        writer.WriteStartElement("Share");
                        // Type "1" marks a group share and "2" a user share. ReadShares treats
                        // anything other than "1" as a user share.
                        writer.WriteAttributeString("Type", share.IsShareuserUserGroup ? "1" : "2");
                        writer.WriteAttributeString("ID", share.ID);
                        writer.WriteAttributeString("Access", share.Permission.ToString());
                        writer.WriteEndElement();

                    }
                    writer.WriteEndElement();
                    writer.WriteEndDocument();
                    writer.Flush();
                    writer.Close();

                    DataManager.CommitTempFile(SharingXmlPath_Temp, SharingXmlPath_Backup, SharingXmlPath_Live);
                }
                finally {
                    if (writer != null)
                        writer.Close();
                }
            }
        }

        /// <summary>
        /// Reads the shares contained in the sharing xml file into the shares hashtable
        /// </summary>
        /// <returns>True if read properly, otherwise false</returns>
        public bool ReadShares() {
            ArrayList shares = new ArrayList();
            System.Xml.XmlTextReader reader = null;
            lock (sharingFileLockObject) {
                // The file is read only once per instance, and later calls return true without
                // reading it again.
                if (sharesLoaded)
                    return true;

                if (!File.Exists(SharingXmlPath_Live))
                    return false;

                try {
                    reader = new System.Xml.XmlTextReader(SharingXmlPath_Live);
                    // Turning off the resolver stops the reader from fetching external entities or
                    // DTDs referenced in the file.
                    reader.XmlResolver = null;

                    while (reader.Read()) {
                        if (reader.NodeType == System.Xml.XmlNodeType.Element && reader.Name.ToLowerInvariant() == "share") {
                            string type = null;
                            string id = null;
                            string perms = null;
                            int count = reader.AttributeCount;
                            for (int i = 0; i < count; ++i) {
                                reader.MoveToAttribute(i);
                                switch (reader.Name.ToLowerInvariant()) {
                                    case "type":
                                        type = reader.Value;
                                        break;
                                    case "id":
                                        id = reader.Value;
                                        break;
                                    case "access":
                                        perms = reader.Value;
                                        break;
                                }
                            }

                            // The access value is parsed case-insensitively against the permission
                            // enum names.
                            try {
                                // A Share element missing any of the three attributes, or with an
                                // unknown access value, is skipped without failing the read.
                                if (id != null && type != null && perms != null) {
                                    Sharing.SharingPermission permissions = (Sharing.SharingPermission)Enum.Parse(typeof(Sharing.SharingPermission), perms, true);
                                    shares.Add(new Sharing.Share(id, type == "1", permissions));
                                }
                            }
                            catch (Exception) {
                                continue;
                            }
                        }
                    }
                }
                catch (Exception) {
                    return false;
                }
                finally {
                    if (reader != null)
                        reader.Close();

                    // The loaded flag is set even when reading fails, so a failed file is not
                    // retried on this instance.
                    sharesLoaded = true;
                }
            }

            // The table is replaced only after a successful read.
            lock (sharesHT.SyncRoot) {
                sharesHT.Clear();
                foreach (Sharing.Share share in shares) {
                    AddShare(share);
                }
            }
            return true;
        }
        
        #endregion

        public static int calledTimes = 0;

        private long lastMessageAccess = 0;
        private bool messagesAccessed = false;

        private Object sharingFileLockObject;
        private Hashtable sharesHT;
        private bool sharesLoaded = false;
        private object uidLockObj = new object();
    }
}
