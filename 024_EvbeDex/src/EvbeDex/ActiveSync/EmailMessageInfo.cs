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
    }
}
