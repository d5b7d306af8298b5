using System;

namespace EvbeDex.ActiveSync
{
    /// <summary>
    /// A message of a folder as ActiveSync lists it: uid, flags and the headers it shows.
    /// </summary>
    [Serializable]
    public class EmailMessageInfo
    {
        public uint uid;
        public bool isSeen;
        public bool isFlagged;
        public bool isReplied;
        public bool isForwarded;
        public DateTime internalDate;
        public string subject = "";
        public string from = "";
        public string to = "";
        public string cc = "";
        public string replyTo = "";

        public uint UID
        {
            get { return uid; }
        }

        /// <summary>
        /// The flags as one number (seen 1, flagged 2, replied 4, forwarded 8): a change of it is
        /// a change of the message for the device.
        /// </summary>
        public long Flags
        {
            get { return (isSeen ? 1 : 0) | (isFlagged ? 2 : 0) | (isReplied ? 4 : 0) | (isForwarded ? 8 : 0); }
        }
    }
}
