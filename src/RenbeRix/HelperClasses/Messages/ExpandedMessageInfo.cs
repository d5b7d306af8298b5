using System;
using System.Globalization;
using System.Web;
using ZallaLio.RemoteInterface;
using ZallaLio.RemoteInterface.DataClasses;

namespace RenbeRix.HelperClasses.Messages
{
    /// <summary>
    /// A row of the messages grid: the message's listing entry (baseMessage, whose flags the page
    /// changes in place) with where it came from and the texts the grid's columns show.
    /// </summary>
    [Serializable]
    public class ExpandedMessageInfo
    {
        public MessageInfo baseMessage;
        public bool importanceHigh;
        public bool importanceLow;
        public MessageSortType sortType;
        public DateTime usersNow;
        public TimeSpan timeZoneBias;
        public string additionalSizeStr;
        public string importanceStr;
        public string fwdOrRepliedStr;
        public CultureInfo culture;

        public ExpandedMessageInfo(MessageInfo message)
        {
            baseMessage = message;
        }

        public bool SortAscending { get; set; }
        public string Owner { get; set; }
        public bool Mapped { get; set; }
        public bool FromSearch { get; set; }
        public string Folder { get; set; }
        public int RowNumber { get; set; }
        public string AttachmentString { get; set; }

        public uint Uid { get { return baseMessage.Uid; } }
        public string From { get { return baseMessage.From; } }
        public string To { get { return baseMessage.To; } }
        public string Subject { get { return baseMessage.Subject; } }
        public DateTime InternalDate { get { return baseMessage.InternalDate; } }
        public MessageSortType SortType { get { return sortType; } }
        public bool IsNew { get { return !baseMessage.MessageFlags.IsSeen; } }
        public bool IsDeleted { get { return baseMessage.MessageFlags.IsDeleted; } }

        /// <summary>
        /// The row's id: "folder*owner*uid", as the page splits it.
        /// </summary>
        public string Guid
        {
            get { return Folder + "*" + Owner + "*" + Uid; }
        }

        /// <summary>
        /// The arrival date in the user's time zone: the time alone for today's messages.
        /// </summary>
        public DateTime DateTime
        {
            get { return baseMessage.InternalDate + timeZoneBias; }
        }

        public string Date
        {
            get
            {
                CultureInfo info = culture ?? CultureInfo.CurrentCulture;
                return DateTime.Date == usersNow.Date ? DateTime.ToString("t", info) : DateTime.ToString("d", info);
            }
        }

        public int SizeInteger
        {
            get { return baseMessage.Size; }
        }

        /// <summary>
        /// The size, followed by the attachment icon when there are any (HTML).
        /// </summary>
        public string Size
        {
            get
            {
                string size = HttpUtility.HtmlEncode(baseMessage.SizeFriendlyString);
                if (baseMessage.HasAttachments && additionalSizeStr != null)
                    size += string.Format(additionalSizeStr, HttpUtility.HtmlAttributeEncode(AttachmentString));
                if (importanceHigh && importanceStr != null)
                    size += string.Format(importanceStr, "");
                if ((baseMessage.MessageFlags.IsReplied || baseMessage.MessageFlags.IsAnswered || baseMessage.MessageFlags.IsForwarded) && fwdOrRepliedStr != null)
                    size += string.Format(fwdOrRepliedStr, baseMessage.MessageFlags.IsForwarded ? "forwarded" : "replied", "");
                return size;
            }
        }

        /// <summary>
        /// The status image: the unread mark, none when read.
        /// </summary>
        public string Icon2
        {
            get { return IsNew ? Global.SelectedSkinVPath + "Images/Misc/Unread.gif" : ""; }
        }

        public string IconFlagged
        {
            get { return Global.SelectedSkinVPath + "Images/16x16/" + (baseMessage.MessageFlags.IsFlagged ? "MessageFlagIndicatorOn.gif" : "MessageFlagIndicatorOff.gif"); }
        }

        /// <summary>
        /// The script that toggles the row's flag (the page's ToggleFlag posts the row id back).
        /// </summary>
        public string FlagLink
        {
            get { return "ToggleFlag('" + HttpUtility.JavaScriptStringEncode(Guid) + "');"; }
        }
    }
}
