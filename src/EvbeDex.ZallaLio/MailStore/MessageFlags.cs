namespace EvbeDex.ZallaLio.MailStore
{
    /// <summary>
    /// The various flags of an email message store in an efficient bit structure.
    /// </summary>
    [System.Serializable]
    public struct MessageFlags
    {
        /// <summary>
        /// Gets the empty MessageFlags instance.
        /// </summary>
        public static MessageFlags Empty
        {
            // All nine state bits are clear, the same as default(MessageFlags) or new
            // MessageFlags(0).
            get { return new MessageFlags() { FullValue = 0 }; }
        }

        /// <summary>
        /// Gets or sets the full uint32 value that represents all flags and values.
        /// </summary>
        public uint FullValue;

        /// <summary>
        /// Gets or sets whether the message has been read or not.
        /// </summary>
        public bool isSeen
        {
            // Bit 0 (value 1). Each state owns one power-of-two bit from 1 up to 256, so all nine
            // fit in the low nine bits; for example seen plus deleted plus draft is 1 + 8 + 16 =
            // 25.
            get { return (FullValue & 1) != 0; }
            // Since this is a struct, a setter changes only the copy it is called on, so a copy
            // taken from a collection or returned by a property must be stored back for the change
            // to stay.
            set
            {
                // Setting or clearing touches only this bit; the cast to uint makes ~1 a full
                // 32-bit mask so the other bits are left alone.
                if (value) FullValue |= 1;
                else FullValue &= ~(uint)1;
            }
        }

        /// <summary>
        /// Gets or sets whether the message has been answered or not.
        /// </summary>
        public bool isAnswered
        {
            get { return (FullValue & 2) != 0; }
            set
            {
                if (value) FullValue |= 2;
                else FullValue &= ~(uint)2;
            }
        }

        /// <summary>
        /// Gets or sets whether the message has been flagged by the user or not.
        /// </summary>
        public bool isFlagged
        {
            get { return (FullValue & 4) != 0; }
            set
            {
                if (value) FullValue |= 4;
                else FullValue &= ~(uint)4;
            }
        }

        /// <summary>
        /// Gets or sets whether the message has been marked as deleted or not.
        /// </summary>
        public bool isDeleted
        {
            get { return (FullValue & 8) != 0; }
            set
            {
                if (value) FullValue |= 8;
                else FullValue &= ~(uint)8;
            }
        }

        /// <summary>
        /// Gets or sets whether the message is a draft or not.
        /// </summary>
        public bool isDraft
        {
            get { return (FullValue & 16) != 0; }
            set
            {
                if (value) FullValue |= 16;
                else FullValue &= ~(uint)16;
            }
        }

        /// <summary>
        /// Gets or sets whether the email message is recent or not.
        /// </summary>
        public bool isRecent
        {
            get { return (FullValue & 32) != 0; }
            set
            {
                if (value) FullValue |= 32;
                else FullValue &= ~(uint)32;
            }
        }

        /// <summary>
        /// Gets or sets whether the message has been replied to or not.
        /// </summary>
        public bool isReplied
        {
            get { return (FullValue & 64) != 0; }
            set
            {
                if (value) FullValue |= 64;
                else FullValue &= ~(uint)64;
            }
        }

        /// <summary>
        /// Gets or sets whether the message has been forwarded or not.
        /// </summary>
        public bool isForwarded
        {
            get { return (FullValue & 128) != 0; }
            set
            {
                if (value) FullValue |= 128;
                else FullValue &= ~(uint)128;
            }
        }

        /// <summary>
        /// Gets or sets whether the receipt request of the message has been read or not.
        /// </summary>
        public bool isReceiptChecked
        {
            // Bit 8 (value 256), the highest bit that any state uses.
            get { return (FullValue & 256) != 0; }
            set
            {
                if (value) FullValue |= 256;
                else FullValue &= ~(uint)256;
            }
        }

        /// <summary>
        /// Initializes a new instance of the MessageFlags class.
        /// </summary>
        /// <param name="value">The integer flags value.</param>
        public MessageFlags(uint value)
        {
            // The value is stored as given, so bits above 256 survive and are kept in FullValue
            // even though no property reads them.
            FullValue = value;
        }

        /// <summary>
        /// Initializes a new instance of the MessageFlags class.
        /// </summary>
        /// <param name="isSeen">Flag to determine if the message is read or not.</param>
        /// <param name="isReceiptChecked">Flag to determine if the message receipt has been read or not.</param>
        /// <param name="isAnswered">Flag to determine if the message is answered or not.</param>
        /// <param name="isFlagged">Flag to determine if the message is flagged or not.</param>
        /// <param name="isDeleted">Flag to determine if the message is deleted or not.</param>
        /// <param name="isDraft">Flag to determine if the message is a draft or not.</param>
        /// <param name="isRecent">Flag to determine if the message is recent or not.</param>
        public MessageFlags(bool isSeen, bool isReceiptChecked, bool isAnswered, bool isFlagged, bool isDeleted, bool isDraft, bool isRecent)
        {
            // A struct constructor must assign every field before its properties can be used, so
            // FullValue is zeroed first; each setter below then only ORs in or clears its own bit.
            this.FullValue = 0;

            // isReplied and isForwarded have no parameter here and always stay clear; set them
            // through their properties afterwards if needed.
            this.isSeen = isSeen;
            this.isReceiptChecked = isReceiptChecked;
            this.isAnswered = isAnswered;
            this.isFlagged = isFlagged;
            this.isDeleted = isDeleted;
            this.isDraft = isDraft;
            this.isRecent = isRecent;
        }

        /// <summary>
        /// Returns the flags of the message in a string format.
        /// </summary>
        /// <returns>The flags in a string.</returns>
        public override string ToString()
        {
            // Only six states are listed: isRecent, isReplied and isForwarded are left out, so two
            // values that differ only in those bits print the same text.
            return string.Format("isSeen = {0}\r\nisReceiptChecked = {1}\r\nisAnswered = {2}\r\nisFlagged = {3}\r\nisDeleted = {4}\r\nisDraft = {5}",
                                    this.isSeen, 
                                    this.isReceiptChecked, 
                                    this.isAnswered, 
                                    this.isFlagged, 
                                    this.isDeleted, 
                                    this.isDraft);
        }
    }
}
