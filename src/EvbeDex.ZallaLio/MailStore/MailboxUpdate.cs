#region Using Directives

using System;
using System.Collections;

#endregion

namespace EvbeDex.ZallaLio.MailStore
{
    /// <summary>
    /// Information of an an internal mailbox message
    /// </summary>
    [Serializable]
    public class MailMessageInfo : IComparable
    {
        /// <summary>
        /// Unique id of the message
        /// </summary>
        public uint uid;
        /// <summary>
        /// Internal Date
        /// </summary>
        public DateTime internalDate = DateTime.Now;
        /// <summary>
        /// Size in bytes
        /// </summary>
        public int size;
        /// <summary>
        /// Flags of the message
        /// </summary>
        public MessageFlags flags = new MessageFlags(true, false, false, false, false, false, false);

        /// <summary>
        /// Compares this to another object
        /// </summary>
        /// <param name="obj">The other object</param>
        /// <returns>An integer indicating result</returns>
        public int CompareTo(object obj)
        {
            // Messages are ordered by UID alone, ascending. Passing anything other than a
            // MailMessageInfo throws InvalidCastException.
            if (uid > ((MailMessageInfo)obj).uid) return 1;

            if (uid < ((MailMessageInfo)obj).uid) return -1;

            return 0;
        }
    }

    /// <summary>
    /// Information about a folder in a mailbox
    /// </summary>
    [Serializable]
    public class FolderInfo
    {
        /// <summary>
        /// uid value for the folder
        /// </summary>
        public uint uidValidityValue;
        /// <summary>
        /// Last used uid in the folder
        /// </summary>
        public uint lastUid;
        /// <summary>
        /// When set to true, this represents a "container" folder that cannot hold messages and cannot be selected
        /// </summary>
        public bool noSelect;
        /// <summary>
        /// Folder size in bytes
        /// </summary>
        public long size;
        /// <summary>
        /// The folder's path in the mailbox
        /// </summary>
        public string Name = "";
        /// <summary>
        /// Array of messages in the folder
        /// </summary>
        public MailMessageInfo[] messages = new MailMessageInfo[0];

        /// <summary>
        /// Number of messages in the folder
        /// </summary>
        public int TotalMessages
        {
            get { return messages.Length; }
        }

        /// <summary>
        /// Number of messages marked as deleted
        /// </summary>
        public int DeletedMessages
        {
            get
            {
                int count = 0;
                foreach (MailMessageInfo message in messages)
                    if (message.flags.isDeleted)
                        count++;
                return count;
            }
        }

        /// <summary>
        /// Number of messages not yet seen
        /// </summary>
        public int UnreadCount
        {
            get
            {
                int count = 0;
                foreach (MailMessageInfo message in messages)
                    if (!message.flags.isSeen)
                        count++;
                return count;
            }
        }
    }

	/// <summary>
	/// The mailbox arguments for push update
	/// </summary>
	public class MailboxUpdateArgs
	{
		/// <summary>
		/// The update type
		/// </summary>
		public MailboxUpdateType updateType;
		/// <summary>
		/// The mailbox UID(s)
		/// </summary>
		public ArrayList uids;
	}
}
