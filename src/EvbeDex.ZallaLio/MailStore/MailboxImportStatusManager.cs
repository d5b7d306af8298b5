/*
 * Tracks mailbox imports that are in progress, keyed by email address, in one dictionary that
 * every method locks on itself. AddNewImport creates an entry, UpdateCurrentStatus and SetAsDone
 * change it in place, GetCurrentStatus returns it or null, and RemoveImport drops it. Calls for an
 * address with no entry do nothing.
 */
using System.Collections.Generic;

using ZallaLio.Config.MailRetrieval;

namespace EvbeDex.ZallaLio.MailStore
{
    /// <summary>
    /// Holds the information for currently importing mailboxes
    /// </summary>
    public class MailboxImportStatusManager
    {
        /// <summary>
        /// Keys use the dictionary's default ordinal comparer, so addresses that differ only in
        /// case get separate entries.
        /// </summary>
        private readonly Dictionary<string, global::ZallaLio.Config.MailboxImportStatus> currentStatus = new Dictionary<string, global::ZallaLio.Config.MailboxImportStatus>();

        #region Methods

        public void AddNewImport(string emailAddress, string accountType, MailboxImportItem itemsImported, string accountGuid)
        {
            lock (currentStatus)
            {
                // A second call for an address that is already tracked is ignored, so its counters
                // and AccountGuid are kept rather than reset.
                if (!currentStatus.ContainsKey(emailAddress))
                    currentStatus[emailAddress] = new global::ZallaLio.Config.MailboxImportStatus(accountType, itemsImported) { AccountGuid = accountGuid };
            }
        }

        public void UpdateCurrentStatus(string emailAddress, string statusKey, int value, bool done)
        {
            lock (currentStatus)
            {
                // if mailbox status doesn't exist just return
                if (!currentStatus.ContainsKey(emailAddress))
                    return;

                // set the value given props
                currentStatus[emailAddress].SetValue(statusKey, value, done);
            }
        }

        public void RemoveImport(string emailAddress)
        {
            lock (currentStatus)
            {
                // if contains key, remove it
                if (currentStatus.ContainsKey(emailAddress))
                    currentStatus.Remove(emailAddress);
            }
        }

        public global::ZallaLio.Config.MailboxImportStatus GetCurrentStatus(string address)
        {
            // if not importing, return null
            lock (currentStatus)
            {
                // Returns the stored object itself, not a copy, so later SetValue or SetAsDone
                // calls on it are visible to the caller.
                return currentStatus.ContainsKey(address) ? currentStatus[address] : null;
            }
        }

        public void SetAsDone(string emailAddress)
        {
            lock (currentStatus)
            {
                if (currentStatus.ContainsKey(emailAddress))
                    currentStatus[emailAddress].SetAsDone();
            }
        }

        #endregion
    }
}
