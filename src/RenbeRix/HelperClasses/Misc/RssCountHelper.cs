using EvbeDex.Common.Utilities;
using EvbeDex.Common.Text;
using EvbeDex.Common.XSS;
using System;
using System.Collections.Generic;
using System.Text;
using System.Web.SessionState;

namespace RenbeRix.HelperClasses.Misc
{
    /// <summary>
    /// Provides methods for counting the number of new items in an RSS feed
    /// </summary>
    public static class RssCountHelper
    {
        /// <summary>
        /// Sets the stored RSS count for this item.
        /// </summary>
        /// <param name="session">the instance of sessionstate context</param>
        /// <param name="rss">Gets the name of the RSS feed task</param>
        /// <param name="count">Gets the current count for feed items</param>
        public static void SetCount(HttpSessionState session, string rss, int count)
        {
            // Counts are only recorded once DetectChanges has created the session dictionary;
            // before that, calls here are silently ignored.
            if (session["RSSCounts"] == null)
                return;

            var rssCounts = session["RSSCounts"] as Dictionary<string, int>;
            // Keys are lower-cased so feed names differing only in case share one stored count.
            rssCounts[rss.ToLowerInvariant()] = count;
        }

        /// <summary>
        /// Gets the stored RSS count for this item.
        /// </summary>
        /// <param name="session">the instance of sessionstate context</param>
        /// <param name="rss">Gets the name of the RSS feed task</param>
        /// <returns>The last known count for this feed</returns>
        private static int GetCount(HttpSessionState session, string rss)
        {
            if (session["RSSCounts"] == null)
                return 0;

            var rssCounts = session["RSSCounts"] as Dictionary<string, int>;
            // A feed never seen before reads as 0, so a first check reports a change only when it
            // has new items.
            return rssCounts.GetValueOrDefault(rss.ToLowerInvariant());
        }

        /// <summary>
        /// Stores that an RSS feed needs to be updated when that happens
        /// </summary>
        /// <param name="session">the instance of sessionstate context</param>
        /// <param name="rss">The feed name</param>
        /// <param name="count">The current count of new feed items</param>
        /// <param name="sb">The script being built that is returned to the client</param>
        private static void Changed(HttpSessionState session, string rss, int count, StringBuilder sb)
        {
            var folderID = "rss" + TextHelper.HashString(rss.ToLowerInvariant());
            // The label is the part after the last backslash, or the whole name when there is
            // none.
            var label = rss.Substring(rss.LastIndexOf('\\') + 1);
            // The new count is stored before the script is built, so the same change is not
            // reported again on the next check.
            SetCount(session, rss, count);
            if (count == 0)
                sb.AppendLine("ChangeFolderList('" + folderID + "','" + XSSHelper.SanitizeForScript(label) + "');");
            else
            {
                var countStr = " <span class=\"Unread\">(" + count + ")</span>";
                sb.AppendLine("ChangeFolderListBold('" + folderID + "','" + XSSHelper.SanitizeForScript(label) + countStr + "');");
            }
        }

        /// <summary>
        /// Checks RSS new message counts to see if any changes have occurred.
        /// </summary>
        /// <param name="session">the instance of sessionstate context</param>
        /// <param name="sb">The StringBuilder used to build the script that is returned to the client</param>
        /// <returns>javascript if updates are required; otherwise <b>null</b></returns>
        public static string DetectChanges(HttpSessionState session, StringBuilder sb)
        {
            if (Global.CurrentUser == null || Global.CurrentUser == ZallaLio.RemoteInterface.DataClasses.UserData.Empty || Global.CurrentUser.EmailAddress.EndsWith("@"))
                return null;

            if (session["RSSCounts"] == null)
                session["RSSCounts"] = new Dictionary<string, int>();

            var rssCounts = session["RSSCounts"] as Dictionary<string, int>;

            // No reason to check more than once per second.
            if (rssCounts.ContainsKey("~~.lastchecktime"))
            {
                // TickCount is a signed 32-bit value that wraps, so the difference can be negative
                // or huge; only a gap of 1 to 999 ms skips the check, any other value runs it
                // again.
                var diff = System.Environment.TickCount - rssCounts["~~.lastchecktime"];

                if (diff > 0 && diff < 1000)
                    return null;
            }
            rssCounts["~~.lastchecktime"] = System.Environment.TickCount;

            var feeds = RemoteWrapper.GetRSSFeeds(Global.CurrentUser, Global.CurrentUser.Domain, Global.CurrentUser.UserName);
            int rssTotalForDomain = 0;
            // Get set of current feeds.
            foreach (ZallaLio.RemoteInterface.DataClasses.RSSFeedData rfd in feeds.Feeds)
            {
                var oldCount = GetCount(session, rfd.Name);
                var newCount = GetRssCount(rfd);
                rssTotalForDomain += newCount;
                if (oldCount != newCount)
                    Changed(session, rfd.Name, newCount, sb);
            }
            // The sidebar total is always sent, even when no feed changed, so the result is never
            // null once the check runs.
            sb.AppendLine("UpdateSidebarCounts('UserRSS', " + rssTotalForDomain + ");");
            return sb.ToString();
        }

        /// <summary>
        /// Returns the count of items newer than the last refreshed item
        /// </summary>
        /// <param name="rfd">Gets the RSS feed</param>
        /// <returns>The number of new RSS feed items</returns>
        private static int GetRssCount(ZallaLio.RemoteInterface.DataClasses.RSSFeedData rfd)
        {
            var returnValue = 0;
            var rss = HelperClasses.Users.UserCache.RSSFeed(rfd.UID, rfd.Data);
            if (rss == null || !rss.SafeForLeftBar)
                return 0;
            if (rss.Items.Length == 0)
                return 0;
            // Items are counted from the top until one whose title matches the last refreshed
            // title; if none matches, every item counts as new.
            for (var i = 0; i < rss.Items.Length; i++)
            {
                if (rss.Items[i].Title == rfd.LastRefreshed)
                    break;
                returnValue++;
            }
            return returnValue;
        }
    }
}
