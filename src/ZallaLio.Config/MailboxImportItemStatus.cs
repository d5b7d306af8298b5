using System;

namespace ZallaLio.Config
{
    /// <summary>
    /// Progress of one kind of item (email, contacts, ...) in a mailbox import.
    /// </summary>
    [Serializable]
    public class MailboxImportItemStatus
    {
        public int NumberImported { get; set; }
        public bool Done { get; set; }
    }
}
