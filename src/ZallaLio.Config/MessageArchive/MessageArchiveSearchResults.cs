/*
 * Serializable archive search page: progress percent, start index, total count, and results
 * defaulting empty.
 */
using System;

namespace ZallaLio.Config.MessageArchive
{
    [Serializable]
    public class MessageArchiveSearchResults
    {
        public int percentProgress = 0;
        public int startIndex = 0;
        public int totalItems = 0;
        public ArchiveIndexFileEntryConfig[] results = new ArchiveIndexFileEntryConfig[0];
    }
}
