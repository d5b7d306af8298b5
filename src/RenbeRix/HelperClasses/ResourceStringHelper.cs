using System.Text;

namespace RenbeRix.HelperClasses
{
    /// <summary>
    /// Counts put into the translated singular or plural wording ("1 message", "5 messages").
    /// </summary>
    public static class ResourceStringHelper
    {
        /// <summary>
        /// The count in the singular format when it is 1, else in the plural format; the count
        /// is the format's {0}.
        /// </summary>
        public static string FormatItemCounter(long count, string singularFormat, string pluralFormat)
        {
            return string.Format(count == 1 ? singularFormat : pluralFormat, count.ToString("N0"));
        }

        /// <summary>
        /// The count as items ("1 item", "5 items").
        /// </summary>
        public static string FormatItemCounter(long count)
        {
            return FormatItemCounter(count, GlobalStrings.ItemCounterFormatterSingular, GlobalStrings.ItemCounterFormatterPlural);
        }

        /// <summary>
        /// A folder's count line: its messages, then the unread and the deleted ones where there
        /// are any ("12 messages, 3 Unread, 1 Deleted").
        /// </summary>
        public static string FormatMessageCounters(long totalCount, long deletedCount, long unreadCount)
        {
            StringBuilder sb = new StringBuilder(FormatItemCounter(totalCount, GlobalStrings.MessageCounterFormatterSingular, GlobalStrings.MessageCounterFormatterPlural));
            if (unreadCount > 0)
                sb.AppendFormat(", {0} {1}", unreadCount.ToString("N0"), GlobalStrings.Unread);
            if (deletedCount > 0)
                sb.AppendFormat(", {0} {1}", deletedCount.ToString("N0"), GlobalStrings.Deleted);
            return sb.ToString();
        }
    }
}
