using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;


namespace EvbeDex.ZallaLio.MailStore.MessageArchive
{
    /// <summary>
    /// A class with static members designed to manage multiple MessageArchiveSearch objects
    /// </summary>
    public class MessageArchiveSearchManager
    {
        /// <summary>
        /// Holds a collection of ArchiveSearchItems
        /// </summary>
        private static Dictionary<string, ArchiveSearchItem> searchDict = new Dictionary<string, ArchiveSearchItem>();

        /// <summary>
        /// Lock object for searchlists
        /// </summary>
        private static Object searchLockObj = new Object();

        /// <summary>
        /// Pairs a running search with the time it was last touched; IsSearchActive compares that
        /// time against a two-hour window.
        /// </summary>
        private class ArchiveSearchItem
        {
            public MessageArchiveSearch archiveSearch;
            public DateTime dateLastAccess = DateTime.Now;

            public ArchiveSearchItem(MessageArchiveSearch archiveSearch)
            {
                this.archiveSearch = archiveSearch;
                this.dateLastAccess = DateTime.Now;
            }
        }

        /// <summary>
        /// Starts a new search by creating the archivePath directory if needed, a new
        /// unique guid, and a new archive searcher
        /// </summary>
        /// <param name="archivePath">Path to the archive directory</param>
        /// <param name="searchArgs">The arguments for the search</param>
        /// <returns>The search GUID for this search</returns>
        public static string BeginNewSearch(string archivePath, global::ZallaLio.Config.MessageArchive.MessageArchiveSearchArgs searchArgs)
        {
            string newSearchGUID;

            // Generate unique key
            System.Guid guidKey = System.Guid.NewGuid();
            // Format "N" gives 32 hex digits with no dashes; lowered so lookups, which also trim
            // and lower the caller's guid, match.
            newSearchGUID = guidKey.ToString("N").ToLowerInvariant();

            // Create directory if it doesn't exist
            if (!Directory.Exists(archivePath))
                Directory.CreateDirectory(archivePath);

            // Create new searcher and begin searching
            MessageArchiveSearch archiveSearch = new MessageArchiveSearch(archivePath, newSearchGUID, searchArgs);
            // The search is started before it is registered, so the guid is not visible to other
            // callers until StartSearch has returned.
            archiveSearch.StartSearch();

            // Drop expired searches and add to dictionary
            lock (searchLockObj)
            {
                DateTime expiry = DateTime.Now.AddHours(-2);
                foreach (string expiredKey in searchDict.Where(kvp => kvp.Value.dateLastAccess <= expiry).Select(kvp => kvp.Key).ToList())
                    searchDict.Remove(expiredKey);
                searchDict[newSearchGUID] = new ArchiveSearchItem(archiveSearch);
            }

            // Return search guid
            return newSearchGUID;
        }

        /// <summary>
        /// Gets a set of the search results, starting at startIndex and going forward readCount messages.  Will not go past the bounds
        /// </summary>
        /// <param name="searchGuid">The GUID for this search</param>
        /// <param name="startIndex">Index to start at</param>
        /// <param name="readCount">Number of messages to get background info on</param>
        /// <returns>Search results holding various information</returns>
        public static global::ZallaLio.Config.MessageArchive.MessageArchiveSearchResults GetSearchResults(string searchGuid, int startIndex, int readCount)
        {
            global::ZallaLio.Config.MessageArchive.MessageArchiveSearchResults results = new global::ZallaLio.Config.MessageArchive.MessageArchiveSearchResults();

            // Grab the search item
            ArchiveSearchItem searchItem = null;
            // An unknown guid yields an empty results object rather than null.
            if (!TryGetSearchItem(searchGuid, out searchItem))
                return results;

            return searchItem.archiveSearch.GetSearchResults(startIndex, readCount);
        }

        /// <summary>
        /// Gets the message part data for a message by the search guid and part id
        /// </summary>
        /// <param name="searchGuid">The unique guid for this search</param>
        /// <param name="messageIndex">The index of the message</param>
        /// <param name="partID">The ID of the part to get</param>
        /// <returns>The message part data</returns>
        public static global::ZallaLio.Config.Messages.MessagePartData GetMessagePart(string searchGuid, int messageIndex, int partID)
        {
            // Grab the search item
            ArchiveSearchItem searchItem = null;
            // An unknown guid yields an empty part object rather than null.
            if (!TryGetSearchItem(searchGuid, out searchItem))
                return new global::ZallaLio.Config.Messages.MessagePartData();

            return searchItem.archiveSearch.GetMessagePart(searchGuid, messageIndex, partID);
        }

        /// <summary>
        /// Gets the raw message text for the message at the specified index
        /// </summary>
        /// <param name="searchGuid">The unique guid for this search</param>
        /// <param name="messageIndex">The index of the message</param>
        /// <param name="sbMessageText">Blank string builder to hold the result</param>
        /// <returns>True on success, false on failure</returns>
        public static bool TryGetRawMessageText(string searchGuid, int messageIndex, StringBuilder sbMessageText)
        {
            // Grab the search item
            ArchiveSearchItem searchItem = null;
            if (!TryGetSearchItem(searchGuid, out searchItem))
                return false;

            return searchItem.archiveSearch.TryGetRawMessageText(messageIndex, sbMessageText);
        }

        /// <summary>
        /// Tries to the get the message data for a given message by index.  Will return false if the index is out of bounds or if there is a problem reading the message
        /// </summary>
        /// <param name="searchGuid">The unique guid for this search</param>
        /// <param name="messageIndex">The index of the message</param>
        /// <param name="messageData">Object to hold the message data</param>
        /// <returns>True on success, false on failure</returns>
        public static bool TryGetMessageData(string searchGuid, int messageIndex, out global::ZallaLio.Config.Messages.MessageData messageData)
        {
            messageData = null;

            // Grab the search item
            ArchiveSearchItem searchItem = null;
            if (!TryGetSearchItem(searchGuid, out searchItem))
                return false;

            return searchItem.archiveSearch.TryGetMessageData(messageIndex, out messageData);
        }

        /// <summary>
        /// Gets the zip file holding selected messages from the search
        /// </summary>
        /// <param name="searchGuid">The search guid to get selected messages for</param>
        /// <param name="messageIndexes">An array of the selected messages</param>
        /// <returns>The zip file path, or an empty string if the search was not found</returns>
        public static string GetMessageCollectionZipFile(string searchGuid, int[] messageIndexes)
        {
            // Grab the search item
            ArchiveSearchItem searchItem = null;
            // An empty string tells the caller the search was not found.
            if (!TryGetSearchItem(searchGuid, out searchItem))
                return "";

            return searchItem.archiveSearch.GetMessageCollectionZipFile(messageIndexes);
        }

        /// <summary>
        /// Copies searched messages to a target destination
        /// </summary>
        /// <param name="searchGuid">The GUID of the search to copy from</param>
        /// <param name="messageIndexes">An array of indexes of messages to copy, can be null (copy entire search)</param>
        /// <param name="destEmailAddress">The email address of the destination mailbox</param>
        /// <param name="destFolder">The destination folder, blank for inbox</param>
        public static void CopyMessagesToMailbox(string searchGuid, int[] messageIndexes, string destEmailAddress, string destFolder)
        {
            // Grab the search item
            ArchiveSearchItem searchItem = null;
            // An unknown guid makes this a silent no-op.
            if (!TryGetSearchItem(searchGuid, out searchItem))
                return;

            searchItem.archiveSearch.CopyMessagesToMailbox(messageIndexes, destEmailAddress, destFolder);
        }

        /// <summary>
        /// Attempts to get a search item from the search dictionary.  Updates the dateLastAccess property so that if it 
        /// is a long term search it will not be deleted
        /// </summary>
        private static bool TryGetSearchItem(string searchGuid, out ArchiveSearchItem searchItem)
        {
            // Trimmed and lowered so a guid sent in other case or with spaces still matches the
            // stored key.
            string lowerGuid = searchGuid.Trim().ToLowerInvariant();

            // Grab the dictionary entry.  If it does not exist, bail out
            lock (searchLockObj)
            {
                // Only the lookup is locked; the access time is set afterwards without the lock.
                if (!searchDict.TryGetValue(lowerGuid, out searchItem))
                    return false;
            }

            // Update the last access date on the search item for future reference
            searchItem.dateLastAccess = DateTime.Now;

            return true;
        }

        /// <summary>
        /// Checks if a search is still active
        /// </summary>
        /// <param name="searchGuid">The search to check against</param>
        /// <returns>True if the search is active, false if its expired</returns>
        public static bool IsSearchActive(string searchGuid)
        {
            string lowerGuid = searchGuid.Trim().ToLowerInvariant();

            // Grab the dictionary entry.  If it does not exist, bail out
            ArchiveSearchItem searchItem = null;
            lock (searchLockObj)
            {
                if (!searchDict.TryGetValue(lowerGuid, out searchItem))
                    return false;
            }

            // A search counts as active only if touched within the last two hours; this check does
            // not refresh the access time. Entries are not removed here, so an expired guid can
            // still be read through the other methods.
            return (searchItem.dateLastAccess > DateTime.Now.AddHours(-2));
        }
    }
}
