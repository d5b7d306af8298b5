using System;
using System.Collections.Generic;
using ZallaLio.Config.MailRetrieval;

namespace ZallaLio.Config
{
    /// <summary>
    /// Progress of a running mailbox import, per kind of item, keyed "email", "contacts",
    /// "tasks", "notes" and "calendar". The kinds asked for start at 0 and not done.
    /// </summary>
    [Serializable]
    public class MailboxImportStatus
    {
        public string AccountType { get; set; }
        public MailboxImportItem ItemsImported { get; set; }
        public Dictionary<string, MailboxImportItemStatus> Status { get; set; }
        /// <summary>
        /// The guid of the account being imported, which ends the import when its migration is ended.
        /// </summary>
        public string AccountGuid { get; set; }

        public MailboxImportStatus(string accountType, MailboxImportItem itemsImported)
        {
            AccountType = accountType;
            ItemsImported = itemsImported;
            Status = new Dictionary<string, MailboxImportItemStatus>();
            AddIfRequested(MailboxImportItem.Email, "email");
            AddIfRequested(MailboxImportItem.Contacts, "contacts");
            AddIfRequested(MailboxImportItem.Tasks, "tasks");
            AddIfRequested(MailboxImportItem.Notes, "notes");
            AddIfRequested(MailboxImportItem.Calendar, "calendar");
        }

        private void AddIfRequested(MailboxImportItem item, string key)
        {
            if ((ItemsImported & item) == item)
                Status[key] = new MailboxImportItemStatus();
        }

        /// <summary>
        /// Records the count and state of one kind of item, adding it if it was not asked for.
        /// </summary>
        public void SetValue(string statusKey, int value, bool done)
        {
            MailboxImportItemStatus item;
            if (!Status.TryGetValue(statusKey, out item))
                Status[statusKey] = item = new MailboxImportItemStatus();
            item.NumberImported = value;
            item.Done = done;
        }

        public void SetAsDone()
        {
            foreach (MailboxImportItemStatus item in Status.Values)
                item.Done = true;
        }
    }
}
