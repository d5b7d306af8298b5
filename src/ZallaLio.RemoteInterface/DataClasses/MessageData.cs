/*
 * Carries the summary of one mail message for remote callers: addresses, subject, size, dates,
 * flags, attachment and calendar markers, and its uid within a folder's uid validity. Uid and
 * UidValidityValue are set only by the constructor, and both at their maximum mark the Empty
 * instance. Subclasses named MessageInfoSort* implement IComparable on one field and, for most of
 * them, break ties by internal date ascending. Separate IComparer classes sort on a field as well,
 * but break ties by internal date newest first. MessageInfoContainer pairs one array of results
 * with a total count.
 */
using System;
using System.Collections.Generic;

using EvbeDex.Common;

namespace ZallaLio.RemoteInterface.DataClasses
{
    /// <summary>
    /// Basic Message Information
    ///	The Uid and UidValidityValue will be set and can be retrieved by a 
    ///	qualified friend.  They will do all of the Assignments of the 
    ///	Uid and UidValidityValue's.
    ///	
    ///	An empty MessageInfo will have UidValidityValue = MAX and Uid = MAX 
    ///	to signify that it is indeed EMPTY
    /// </summary>
    [Serializable]
    public class MessageInfo
    {
        protected string subject = "";
        protected string from = "";
        protected string to = "";
        /// <summary>
        /// Starts as an empty array so the Recipients getter, which clones it, works before any
        /// setter runs.
        /// </summary>
        protected string[] recipients = new string[] { };
        protected int size;
        protected DateTime dateSent = DateTime.MinValue;
        /// <summary>
        /// Both uid fields default to their maximum, the same pair the Empty instance uses, and
        /// only the constructor changes them.
        /// </summary>
        protected uint uid = UInt32.MaxValue;
        protected uint uidValidityValue = UInt32.MaxValue;
        protected DateTime internalDate = DateTime.MinValue;
        /// <summary>
        /// Each instance gets its own MessageFlags object, so changing one message's flags does not
        /// affect another.
        /// </summary>
        protected MessageFlags messageFlags = new MessageFlags();
        protected string extraInfo = "";
        protected bool _HasAttachments;
        public bool importanceLow;
        public bool importanceHigh;
        protected bool _IsCalendar;

        /// <summary>
        /// Empty message information object for checking
        /// </summary>
        public static MessageInfo Empty = new MessageInfo(UInt32.MaxValue, UInt32.MaxValue);

        /// <summary>
        /// The ActiveSync collection (folder id) a search result came from; set by the web's
        /// ActiveSync search, not by the service.
        /// </summary>
        public string ActiveSyncCollectionId { get; set; }

        /// <summary>
        /// How many attachments the message has, and the file name of the first.
        /// </summary>
        public int AttachmentCount { get; set; }
        public string AttachmentName { get; set; }

        public string To
        {
            get
            {
                return to;
            }
            set
            {
                to = value;
            }
        }

        public string From
        {
            get
            {
                return from;
            }
            set
            {
                from = value;
            }
        }

        /// <summary>
        /// The getter returns a copy of the array, so changes to the returned array are not stored;
        /// the setter keeps the caller's array as given.
        /// </summary>
        public string[] Recipients
        {
            get
            {
                return (string[])recipients.Clone();
            }
            set
            {
                recipients = value;
            }
        }

        public string Subject
        {
            get
            {
                return subject;
            }
            set
            {
                subject = value;
            }
        }

        public int Size
        {
            get
            {
                return size;
            }
            set
            {
                size = value;
            }
        }

        /// <summary>
        /// Read-only: the uid comes from the constructor and cannot be changed afterwards.
        /// </summary>
        public uint Uid
        {
            get
            {
                return uid;
            }
        }

        public uint UidValidityValue
        {
            get
            {
                return uidValidityValue;
            }
        }

        public MessageFlags MessageFlags
        {
            get
            {
                return messageFlags;
            }
            set
            {
                messageFlags = value;
            }
        }

        public string ExtraInfo
        {
            get
            {
                return extraInfo;
            }
            set
            {
                extraInfo = value;
            }
        }

        public DateTime DateSent
        {
            get
            {
                return dateSent;
            }
            set
            {
                dateSent = value;
            }
        }

        public DateTime InternalDate
        {
            get
            {
                return internalDate;
            }
            set
            {
                internalDate = value;
            }
        }

        /// <summary>
        /// Whether the email has attachments
        /// </summary>
        public bool HasAttachments
        {
            get
            {
                return _HasAttachments;
            }
            set
            {
                _HasAttachments = value;
            }
        }

        /// <summary>
        /// Whether the email is a calendar entry
        /// </summary>
        public bool IsCalendar
        {
            get
            {
                return _IsCalendar;
            }
            set
            {
                _IsCalendar = value;
            }
        }

        /// <summary>
        /// Messages under 1024 bytes show as "1k" rather than "0k". Larger sizes are truncated to
        /// whole kilobytes and formatted with group separators of the current culture, so 1,536,000
        /// bytes gives "1,500k" under an English culture.
        /// </summary>
        public string SizeFriendlyString
        {
            get
            {
                if (size < 1024)
                    return "1k";
                return string.Format("{0:n0}k", (size / 1024));
            }
        }

        public MessageInfo(uint uid, uint uidValidityValue)
        {
            this.uid = uid;
            this.uidValidityValue = uidValidityValue;
        }
        /// <summary>
        /// Both dates appear as short dates in the current culture, so their times are not shown.
        /// </summary>
        public override string ToString()
        {
            return String.Format(
                "uid = {0}\r\ninternal date = {1}\r\nfrom = {2}\r\ndate = {3}\r\nsubject = {4}",
                uid,
                internalDate.ToShortDateString(),
                from,
                dateSent.ToShortDateString(),
                subject);
        }

        /// <summary>
        /// Matches on uid, uid validity, subject, sender, both dates and ExtraInfo; size, flags,
        /// recipients and To are ignored. A null argument gives false.
        /// </summary>
        public override bool Equals(object obj)
        {
            MessageInfo inf = (MessageInfo)obj;

            if (inf == null)
            {
                return false;
            }

            if (inf.uid == uid &&
                 inf.uidValidityValue == uidValidityValue &&
                 inf.subject == subject &&
                 inf.from == from &&
                 inf.dateSent == dateSent &&
                 inf.internalDate == internalDate &&
                 inf.extraInfo == extraInfo)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Because uid is joined to a string, the + joins text rather than adding numbers. Every
        /// hashed value is also compared by Equals, and internal date enters only as short date and
        /// short time strings, so equal messages hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            String tmp = uid +
                uidValidityValue.ToString() +
                from +
                subject +
                internalDate.ToShortDateString() +
                internalDate.ToShortTimeString();

            return tmp.GetHashCode();
        }

        /// <summary>
        /// Compares the same seven fields as Equals; reference identity also covers both sides
        /// being null.
        /// </summary>
        public static bool operator ==(MessageInfo lhs, MessageInfo rhs)
        {
            if ((object)rhs == (object)lhs)
            {
                return true;
            }

            // A null on one side with a non-null on the other is unequal.
            if ((object)rhs == null || (object)lhs == null)
            {
                return false;
            }

            if (lhs.UidValidityValue == rhs.UidValidityValue &&
                 lhs.Uid == rhs.Uid &&
                 rhs.subject == lhs.subject &&
                 rhs.from == lhs.from &&
                 rhs.dateSent == lhs.dateSent &&
                 rhs.internalDate == lhs.internalDate &&
                 rhs.extraInfo == lhs.extraInfo)
            {
                return true;
            }

            return false;
        }
        public static bool operator !=(MessageInfo lhs, MessageInfo rhs)
        {
            return !(lhs == rhs);
        }
    }

    /// <summary>
    /// Holds one page of results in contents, while totalCount can report more matches than the
    /// array holds.
    /// </summary>
    public class MessageInfoContainer
    {
        public MessageInfo[] contents;
        public Int32 totalCount;

        public MessageInfo[] Contents { get { return contents; } set { contents = value; } }
        public Int32 TotalCount { get { return totalCount; } set { totalCount = value; } }

    }

    [Serializable]
    public class MessageInfoSortDate : MessageInfo, IComparable
    {
        public MessageInfoSortDate(UInt32 uid, UInt32 uidValidityValue)
            : base(uid, uidValidityValue)
        {
        }

        #region IComparable Members

        /// <summary>
        /// Orders by the sent date only; messages with the same sent date compare as equal.
        /// </summary>
        public int CompareTo(object obj)
        {
            DateTime dt = ((MessageInfo)obj).DateSent;
            return DateSent.CompareTo(dt);
        }

        #endregion
    }

    [Serializable]
    public class MessageInfoSortInternalDate : MessageInfo, IComparable
    {
        public MessageInfoSortInternalDate(UInt32 uid, UInt32 uidValidityValue)
            : base(uid, uidValidityValue)
        {
        }

        #region IComparable Members

        public int CompareTo(object obj)
        {
            DateTime dt = ((MessageInfo)obj).InternalDate;
            return InternalDate.CompareTo(dt);
        }

        #endregion
    }

    [Serializable]
    public class MessageInfoSortSize : MessageInfo, IComparable
    {
        public MessageInfoSortSize(UInt32 uid, UInt32 uidValidityValue)
            : base(uid, uidValidityValue)
        {
        }

        #region IComparable Members

        /// <summary>
        /// The smaller message sorts first, and messages of the same size are ordered by internal
        /// date, earliest first.
        /// </summary>
        public int CompareTo(object obj)
        {
            int sze = ((MessageInfo)obj).Size;

            if (Size < sze)
                return (-1);

            if (Size == sze)
                return InternalDate.CompareTo(((MessageInfo)obj).InternalDate);

            return (1);
        }

        #endregion
    }

    [Serializable]
    public class MessageInfoSortSubject : MessageInfo, IComparable
    {
        public MessageInfoSortSubject(UInt32 uid, UInt32 uidValidityValue)
            : base(uid, uidValidityValue)
        {
        }

        #region IComparable Members

        public int CompareTo(object obj)
        {
            string subj = ((MessageInfo)obj).Subject;
            // String CompareTo uses the current culture; internal date, earliest first, decides
            // equal subjects.
            int rtn = Subject.CompareTo(subj);

            if (rtn == 0)
                rtn = InternalDate.CompareTo(((MessageInfo)obj).InternalDate);

            return rtn;
        }

        #endregion
    }

    [Serializable]
    public class MessageInfoSortFrom : MessageInfo, IComparable
    {
        public MessageInfoSortFrom(uint uid, uint uidValidityValue)
            : base(uid, uidValidityValue)
        {
        }

        #region IComparable Members

        public int CompareTo(object obj)
        {
            // Both senders are passed through Parser.GetFriendlyEmail before they are compared,
            // and internal date decides ties.
            String fto = Parser.GetFriendlyEmail(((MessageInfo)obj).From);
            String to = Parser.GetFriendlyEmail(From);
            int rtn = to.CompareTo(fto);

            if (rtn == 0)
                rtn = InternalDate.CompareTo(((MessageInfo)obj).InternalDate);

            return rtn;
        }

        #endregion
    }

    [Serializable]
    public class MessageInfoSortTo : MessageInfo, IComparable
    {
        public MessageInfoSortTo(uint uid, uint uidValidityValue)
            : base(uid, uidValidityValue)
        {
        }

        #region IComparable Members

        public int CompareTo(object obj)
        {
            MessageInfo objTo = (MessageInfo)obj;
            // Only the first entry of Recipients is used, not the To string; a message with no
            // recipients compares as "".
            String to = Recipients.Length > 0 ? Recipients[0] : "";
            String objFindTo = objTo.Recipients.Length > 0 ? objTo.Recipients[0] : "";

            string fto = Parser.GetFriendlyEmail(objFindTo);
            String tof = Parser.GetFriendlyEmail(to);
            int rtn = tof.CompareTo(fto);

            if (rtn == 0)
                rtn = InternalDate.CompareTo(((MessageInfo)obj).InternalDate);

            return rtn;
        }

        #endregion
    }

    public class MessageInfoSorterTo : System.Collections.Generic.IComparer<MessageInfo>
    {
        #region IComparer<MessageInfo> Members

        public int Compare(MessageInfo x, MessageInfo y)
        {
            // Doubling the string result makes it outweigh the date term, because any nonzero
            // integer doubled has magnitude at least 2 and the date term is at most 1. Equal To
            // values leave only minus the date comparison, so the newer message sorts first: if x
            // is later, CompareTo gives 1 and the result is -1.
            return 2 * String.Compare(x.To, y.To, false, System.Globalization.CultureInfo.InvariantCulture) -
                    x.InternalDate.CompareTo(y.InternalDate);
        }

        #endregion
    }

    public class MessageInfoSorterFrom : IComparer<MessageInfo>
    {
        #region IComparer<MessageInfo> Members

        public int Compare(MessageInfo x, MessageInfo y)
        {
            // Same weighting as the To sorter: the From string decides, and on equal senders the
            // newer internal date sorts first.
            return 2 * String.Compare(x.From, y.From, false, System.Globalization.CultureInfo.InvariantCulture) -
                    x.InternalDate.CompareTo(y.InternalDate);
        }

        #endregion
    }

    public class MessageInfoSorterInternalDate : IComparer<MessageInfo>
    {
        #region IComparer<MessageInfo> Members

        public int Compare(MessageInfo x, MessageInfo y)
        {
            // Earliest internal date first, with no tie-break.
            return x.InternalDate.CompareTo(y.InternalDate);
        }

        #endregion
    }

    public class MessageInfoSorterDate : IComparer<MessageInfo>
    {
        #region IComparer<MessageInfo> Members

        public int Compare(MessageInfo x, MessageInfo y)
        {
            // Earliest sent date first, with no tie-break.
            return x.DateSent.CompareTo(y.DateSent);
        }

        #endregion
    }

    public class MessageInfoSorterSize : IComparer<MessageInfo>
    {
        #region IComparer<MessageInfo> Members

        public int Compare(MessageInfo x, MessageInfo y)
        {
            // Sizes that differ by at least 1 give a doubled difference of at least 2, which the
            // date term cannot reverse. Example: 5000 against 3000 gives 4000 minus the date term.
            // On equal sizes the newer message sorts first.
            return 2 * (x.Size - y.Size) - x.InternalDate.CompareTo(y.InternalDate);
        }

        #endregion
    }

    public class MessageInfoSorterSubject : IComparer<MessageInfo>
    {
        #region IComparer<MessageInfo> Members

        public int Compare(MessageInfo x, MessageInfo y)
        {
            // The subject decides using invariant-culture, case-sensitive comparison; on equal
            // subjects the newer internal date sorts first.
            return 2 * String.Compare(x.Subject, y.Subject, false, System.Globalization.CultureInfo.InvariantCulture) -
                x.InternalDate.CompareTo(y.InternalDate);
        }

        #endregion
    }
}
