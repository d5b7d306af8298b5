using System.Collections.Generic;
using System.Text;
using System.Web.SessionState;
using EvbeDex.Common.XSS;
using EvbeDex.ZallaLio.Remoting;
using ZallaLio.RemoteInterface.DataClasses;

namespace RenbeRix.HelperClasses.Misc
{
    /// <summary>
    /// Keeps the folder list's unread counts current: each check compares the user's folders with
    /// the counts last sent in this session and adds a script call for each folder that changed,
    /// as RssCountHelper does for feeds.
    /// </summary>
    public static class FolderCountHelper
    {
        private const string SessionKey = "FolderCounts";

        /// <summary>
        /// Forgets the counts sent, so that the next check sends every folder again.
        /// </summary>
        public static void InvalidateFolderCounts(HttpSessionState session)
        {
            session[SessionKey] = null;
        }

        /// <summary>
        /// Adds the script for the folders whose unread count changed, and the sidebar's total.
        /// </summary>
        /// <returns>The script so far; null when no user mailbox is signed in or the last check
        /// was less than a second ago</returns>
        public static string DetectChanges(HttpSessionState session, StringBuilder sb)
        {
            UserData user = Global.CurrentUser;
            if (user == null || user == UserData.Empty || user.SecurityFlags.IsSystemAdmin || user.EmailAddress.EndsWith("@"))
                return null;

            Dictionary<string, int> counts = session[SessionKey] as Dictionary<string, int>;
            if (counts == null)
                session[SessionKey] = counts = new Dictionary<string, int>();

            // No reason to check more than once per second.
            int lastCheck;
            if (counts.TryGetValue("~~.lastchecktime", out lastCheck))
            {
                int diff = System.Environment.TickCount - lastCheck;
                if (diff > 0 && diff < 1000)
                    return null;
            }
            counts["~~.lastchecktime"] = System.Environment.TickCount;

            int totalUnread = 0;
            HashSet<string> seen = new HashSet<string>();
            Stack<Folder> folders = new Stack<Folder>(RemoteWrapper.ListFoldersRecursively(user, user.EmailAddress));
            while (folders.Count > 0)
            {
                Folder folder = folders.Pop();
                foreach (Folder sub in folder.SubFolders)
                    folders.Push(sub);
                string key = folder.Path.ToLowerInvariant();
                if (!seen.Add(key))
                    continue;

                totalUnread += folder.UnRead;
                int oldCount;
                if (counts.TryGetValue(key, out oldCount) && oldCount == folder.UnRead)
                    continue;
                counts[key] = folder.UnRead;

                string folderId = "folder" + TextHelper.HashString(key);
                string label = XSSHelper.SanitizeForScript(folder.TranslatedName);
                if (folder.UnRead == 0)
                    sb.AppendLine("ChangeFolderList('" + folderId + "','" + label + "');");
                else
                    sb.AppendLine("ChangeFolderListBold('" + folderId + "','" + label + " <span class=\"Unread\">(" + folder.UnRead + ")</span>');");
            }

            sb.AppendLine("UpdateSidebarCounts('UserEmail', " + totalUnread + ");");
            return sb.ToString();
        }
    }
}
