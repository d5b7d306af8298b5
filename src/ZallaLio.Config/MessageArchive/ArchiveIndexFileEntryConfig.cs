using System;

namespace ZallaLio.Config.MessageArchive
{
    /// <summary>
    /// One entry of a message archive index file: where the message is stored and the header
    /// values searched on.
    /// </summary>
    [Serializable]
    public class ArchiveIndexFileEntryConfig
    {
        public string archiveFileName = "";
        public string messageFileName = "";
        public string returnPath = "";
        public DateTime receivedDateUtc = DateTime.MinValue;
        public string subject = "";
        public string from = "";
        public string to = "";
        public string cc = "";
        public bool hasAttachments = false;
    }
}
