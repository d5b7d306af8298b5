/*
 * Queues mailbox clean-ups and carries them out later. Add queues an address, folder and
 * auto-clean setting under a lock. Clean swaps out the queue and runs CleanMailbox once for each
 * distinct address and folder; CleanMailbox gets mailbox access through the cached Mailman, trims
 * by size or date, then releases access. GetAutoCleanSetting separately decides which setting, if
 * any, is due for a folder.
 */
using System;
using System.Collections;
using ZallaLio.Config.AutoClean;

namespace EvbeDex.ZallaLio.MailStore
{
    public class MailboxCleaner
    {
        private ArrayList mailboxList = new ArrayList();
        /// <summary>
        /// Fetched from Mailman.Get on first use and reused on every later call.
        /// </summary>
        private static Mailman mailman = null;

        static Mailman Mailman
        {
            get
            {
                if (mailman == null)
                    mailman = Mailman.Get();
                return mailman;
            }
        }

        public void Add(string emailAddress, string folder, AutoCleanSetting cleanSetting)
        {
            lock (mailboxList.SyncRoot)
            {
                mailboxList.Add(new MailboxCleanItem(emailAddress, folder, cleanSetting));
            }
        }

        public void Clean()
        {
            ArrayList myList;
            Hashtable excludeList = new Hashtable();
            string key;

            lock (mailboxList.SyncRoot)
            {
                // Copying and clearing under the lock lets Add keep queuing while the slow
                // cleaning runs unlocked; items added meanwhile wait for the next Clean.
                myList = (ArrayList)mailboxList.Clone();
                mailboxList.Clear();
            }

            foreach (MailboxCleanItem cleanItem in myList)
            {
                key = cleanItem.GetHashKey();
                // Only the first queued item for a key is cleaned, using its setting. The key is
                // case-sensitive, so "Inbox" and "inbox" count as two folders.
                if (!excludeList.Contains(key))
                {
                    excludeList.Add(key, 0);
                    // A failure on one mailbox is swallowed so the rest of the snapshot is still
                    // processed.
                    try
                    {
                        CleanMailbox(cleanItem.emailAddress, cleanItem.folder, cleanItem.cleanSetting);
                    }
                    catch { /*ignored*/ }
                }
            }
        }

        void CleanMailbox(string emailAddress, string folder, AutoCleanSetting cleanSetting)
        {
            MailboxManager mgr = null;
            Mailbox mbox = null;
            string lockComment = "**CleanMailbox** " + emailAddress;

            try
            {
                // Whenever a manager was handed back, the finally block releases access with the
                // same comment, including after the early returns below.
                if (Mailman.RequestMailbox(emailAddress, lockComment, false, out mgr) != MailboxAccessReplyType.OK)
                    return;
                if ((mbox = mgr.GetMailbox(folder)) == null)
                    return;
                // Setting types other than Size and Date leave the mailbox untouched.
                if (cleanSetting.Type == AutoCleanType.Size)
                    mbox.Trim(cleanSetting.ProcessGoalMB);
                else if (cleanSetting.Type == AutoCleanType.Date)
                    mbox.TrimDate(cleanSetting.ThresholdDays);
            }
            finally
            {
                if (mgr != null) mgr.ReleaseAccess(lockComment);
            }
        }

        public static bool GetAutoCleanSetting(Domain domain, User user, string folder, long mailboxSize, out AutoCleanSetting autoCleanSetting)
        {
            autoCleanSetting = null;
            // The folder is lower-cased so setting names below match it regardless of case.
            folder = folder.Trim().ToLowerInvariant();

            var settingsList = Mailman.settings.AutoCleanSettings.autoCleanGlobalSettings;
            // Global settings apply unless domain overrides are allowed. In that case an active
            // user override wins over an active domain override.
            if (Mailman.settings.AutoCleanSettings.autoCleanAllowDomainOverride)
            {
                if (user.Settings.autoCleanOverrideActive)
                    settingsList = user.Settings.autoCleanUserSettings;
                else if (domain.settings.autoCleanOverrideActive)
                    settingsList = domain.settings.autoCleanDomainSettings;
            }

            var now = DateTime.UtcNow;
            foreach (AutoCleanSetting setting in settingsList)
            {
                // Inbox settings are skipped, even when enabled, unless cleaning the inbox is
                // allowed.
                if (!Mailman.settings.AutoCleanSettings.autoCleanAllowInbox && setting.FolderName.ToLowerInvariant() == "inbox")
                    continue;
                if (!setting.Enabled || setting.FolderName.ToLowerInvariant() != folder)
                    continue;

                if (setting.Type == AutoCleanType.Size)
                {
                    // A Size setting is due only when the size is strictly above the threshold.
                    // Otherwise the date check below, which needs the Date type, also fails and
                    // the loop moves on.
                    if (mailboxSize > setting.ProcessThresholdBytes)
                    {
                        autoCleanSetting = setting;
                        return true;
                    }
                }

                // Date settings run at most once per UTC day-of-month per address. TryGetValue
                // leaves 0 for an unseen address, which no Day equals, so the first check is due.
                // If day 14 was stored, another call on day 14 returns false, and a call on day 15
                // returns true and stores 15.
                int lastDay = -1;
                setting.LastDateCheck.TryGetValue(user.UserName + "@" + domain.name, out lastDay);
                if (setting.Type == AutoCleanType.Date && now.Day != lastDay)
                {
                    autoCleanSetting = setting;
                    setting.LastDateCheck[user.UserName + "@" + domain.name] = now.Day;
                    return true;
                }
            }

            return false;
        }

        class MailboxCleanItem
        {
            public string emailAddress = "";
            public string folder = "";
            public AutoCleanSetting cleanSetting;

            public MailboxCleanItem(string emailAddress, string folder, AutoCleanSetting cleanSetting)
            {
                this.emailAddress = emailAddress;
                this.folder = folder;
                this.cleanSetting = cleanSetting;
            }

            /// <summary>
            /// The address and folder joined by a space identify one folder for de-duplication in
            /// Clean.
            /// </summary>
            public string GetHashKey()
            {
                return string.Format("{0} {1}", emailAddress, folder);
            }
        }
    }
}
