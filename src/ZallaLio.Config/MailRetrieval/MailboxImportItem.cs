using System;

namespace ZallaLio.Config.MailRetrieval
{
    /// <summary>
    /// Specifies what item the retrieval account is going to retrieve
    /// </summary>
    [Flags]
    public enum MailboxImportItem : int
    {
        /// <summary>
        /// None specifies that no item is to be downloaded
        /// </summary>
        None = 0,

        /// <summary>
        /// Email specifies the email item is to be downloaded
        /// </summary>
        Email = 1,

        /// <summary>
        /// Contacts specifies contact items are to be downloaded
        /// </summary>
        Contacts = 2,

        /// <summary>
        /// Calendar specifies that calendar items are to be downloaded
        /// </summary>
        Calendar = 4,

        /// <summary>
        /// Tasks specifies that tasks items are to be downloaded
        /// </summary>
        Tasks = 8,

        /// <summary>
        /// Notes specifies that notes items are to be downloaded
        /// </summary>
        Notes = 16,

        /// <summary>
        /// All specifies that email, contacts, calendar, tasks and notes items
        /// are to be retrieved.
        /// </summary>
        All = Email | Contacts | Calendar | Tasks | Notes
    }
}
