/*
 * Holds one user's mail settings as public fields with defaults, covering mailbox size,
 * authentication, sorting, paging, message formats, reply and forwarding options, groups and plus
 * addressing. Sort keys, formats and actions are kept as plain strings.
 */
using ZallaLio.Config;

namespace EvbeDex.ZallaLio.MailStore
{
    /// <summary>
    /// UserSettings data class
    /// </summary>
    public class UserSettings
    {
        public int MailboxSize = 10;
        public bool HideFromLdap = false;
        public int TimeZoneIndex = -1;
        public AuthenticationType AuthType = AuthenticationType.ZallaLio;
        public string WindowsDomainName = "";
        public string IncomingMessageSort = "InternalDate";
        /// <summary>
        /// Paired with IncomingMessageSort, so by default incoming messages are sorted on
        /// InternalDate, newest first.
        /// </summary>
        public bool IncomingMessageSortDescending = true;
        public string FolderSort = "name";
        public bool FolderSortDescending = false;
        public int MessagesPerPage = 20;
        public int RefreshRateInMinutes = 0;
        public string IncomingMessageFormat = "html";
        public string DeletedMessageAction = "MoveToDeletedFolder";
        public bool EnableAnimations = true;
        public string SpellCheckDictionary = "";
        public string NewMessageFormat = "html";
        public int NewMessageEncoding = 28591;
        public int NewMessageRowCount = 20;
        public string ForwardingMethod = "normal";
        public string ReplyHeaderType = "basic";
        public string ReplyIndicator = ">";
        public bool EmbedReplies = true;
        public bool SaveSentItems = false;
        /// <summary>
        /// Starts as an empty array, not null, so it can be enumerated without a null check.
        /// </summary>
        public UserGroup[] UserGroups = new UserGroup[0];
        public bool UseAjax = false;
        public int PreviewLines = 0;
        public bool PlusAddressingEnabled = false;
        public string PlusAddressingFolder = "";
    }
}
