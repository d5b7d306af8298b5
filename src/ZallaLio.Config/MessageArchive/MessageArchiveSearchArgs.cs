/*
 * Holds archive search criteria: a UTC date range with both ends set at creation time, plus
 * sender, recipient, subject and attachment filters.
 */
using System;

namespace ZallaLio.Config.MessageArchive
{
    [Serializable]
    public class MessageArchiveSearchArgs
    {
        public DateTime startDateUtc = DateTime.UtcNow;

        public DateTime endDateUtc = DateTime.UtcNow;

        public string from = string.Empty;

        public string to = string.Empty;

        public string subject = string.Empty;

        public bool hasAttachments = false;
    }
}
