/*
 * Carries a message's flag states as eight independent booleans, each a private field behind a
 * plain read-write property, so a new instance has every flag false and setting one flag never
 * changes another.
 */
using System;

namespace ZallaLio.RemoteInterface.DataClasses
{
    /// <summary>
    ///     Message flags associated with a message
    /// </summary>
    [Serializable]
    public class MessageFlags
    {
        private bool isSeen;
        public bool IsSeen
        {
            get { return isSeen; }
            set { isSeen = value; }
        }

        private bool isReceiptChecked;
        public bool IsReceiptChecked
        {
            get { return isReceiptChecked; }
            set { isReceiptChecked = value; }
        }

        private bool isAnswered;
        public bool IsAnswered
        {
            get { return isAnswered; }
            set { isAnswered = value; }
        }

        private bool isFlagged;
        public bool IsFlagged
        {
            get { return isFlagged; }
            set { isFlagged = value; }
        }

        /// <summary>
        /// IsDeleted only records the flag; nothing here hides or removes the message.
        /// </summary>
        private bool isDeleted;
        public bool IsDeleted
        {
            get { return isDeleted; }
            set { isDeleted = value; }
        }

        private bool isDraft;
        public bool IsDraft
        {
            get { return isDraft; }
            set { isDraft = value; }
        }

        /// <summary>
        /// IsReplied has its own field, apart from IsAnswered, so callers that treat the two as one
        /// must set both.
        /// </summary>
        private bool isReplied;
        public bool IsReplied
        {
            get { return isReplied; }
            set { isReplied = value; }
        }

        private bool isForwarded;
        public bool IsForwarded
        {
            get { return isForwarded; }
            set { isForwarded = value; }
        }
    }
}
