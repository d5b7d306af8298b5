using ZallaLio.Config.Logging;
using ZallaLio.Config.MailRetrieval;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.MailStore.MessageRetrieval;
using System;
using System.Collections.Generic;
using System.Linq;

namespace EvbeDex.ZallaLio.RelayServer.MessageRetrieval.Gmail
{
    /// <summary>
    /// Class GmailItemRetreiver.
    /// </summary>
    public abstract class GmailItemRetreiver
    {
        /// <summary>
        /// The gmail account.
        /// </summary>
        protected readonly GmailAccountConfig gmailAccount;
        /// <summary>
        /// The importing user.
        /// </summary>
        protected readonly User importingUser;
        /// <summary>
        /// The zallalio email.
        /// </summary>
        protected readonly string zallaLioEmail;
        /// <summary>
        /// The log event.
        /// </summary> 
        protected readonly GmailRetrievalSessionLogDelegate logEvent;

        /// <summary>
        /// Occurs when [item downloaded].
        /// </summary>
        public event EventHandler<ItemDownloadedEventArgs> ItemDownloaded;
        /// <summary>
        /// Fetches the items.
        /// </summary>
        public abstract void Fetch();
        /// <summary>
        /// Deletes all existing items.
        /// </summary>
        public abstract void DeleteAllExistingItems();
        /// <summary>
        /// Initializes a new instance of the <see cref="GmailItemRetreiver" /> class.
        /// </summary>
        /// <param name="gmailAccount">The gmail account.</param>
        /// <param name="importingUser">The importing user.</param>
        /// <param name="zallaLioEmail">The zallalio email.</param>
        /// <param name="logEvent">The log event.</param>
        protected GmailItemRetreiver(GmailAccountConfig gmailAccount, User importingUser, string zallaLioEmail, GmailRetrievalSessionLogDelegate logEvent)
        {
            this.gmailAccount = gmailAccount;
            this.importingUser = importingUser;
            this.zallaLioEmail = zallaLioEmail;
            this.logEvent = logEvent;
        }
        /// <summary>
        /// Raises the item downloaded event.
        /// </summary> 
        protected void RaiseItemDownloadedEvent(string itemType)
        {
            // With no subscribers the event field is null, so raising is skipped rather than
            // throwing.
            if (ItemDownloaded != null)
                ItemDownloaded(this, new ItemDownloadedEventArgs { type = itemType });
        }

        /// <summary>
        /// Syncs the categories.
        /// </summary>
        /// <param name="categories">The categories.</param> 
        /// <returns><c>true</c> if [sync categories] [the specified categories]; otherwise, <c>false</c>.</returns>
        protected bool SyncCategories(string[] categories)
        {
            bool didChange = false;
            var userCategories = importingUser.contactCategories;
            // Additions go to a copy so the user's array is replaced in one assignment below, and
            // existing categories keep their order ahead of new ones.
            var workingList = new List<string>(userCategories);
            foreach (var category in categories)
            {
                // The duplicate check runs against the user's original list, not workingList, so a
                // category repeated within the input is added once per occurrence; null entries
                // are skipped. The comparison uses EqualsInvariant, so matching follows that
                // helper rather than plain ordinal equality.
                if (category != null && !userCategories.Any(c => c.EqualsInvariant(category)))
                {
                    didChange = true;
                    workingList.Add(category);
                }
            }

            // The user is saved only when at least one category was added, so an empty or fully
            // known input leaves the stored record untouched and returns false.
            if (didChange)
            {
                importingUser.contactCategories = workingList.ToArray();
                importingUser.Save();
            }
            return didChange;
        }

        /// <summary>
        /// Adds the log.
        /// </summary>
        /// <param name="logText">The log text.</param>
        protected void AddLog(string logText)
        {
            // Logging is optional; a null delegate silently drops the entry. Every entry is
            // written at debug level with the account and mailbox address attached.
            if (logEvent != null)
                logEvent(logText, gmailAccount, zallaLioEmail, LogLevels.Debug);
        }
    }
}
