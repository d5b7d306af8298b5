/*
 * Runs one archive search on a background thread and serves its results and messages. DoSearch
 * walks the per-day index files in the Indexed and Current folders across the requested UTC date
 * range. It appends each entry that passes IsMatch to a private index file under
 * Search/<searchGuid>, and records a byte offset every 100 matches in offsetList. GetSearchResults
 * and GetIndexEntry read that file while the search may still be writing it, and use the offsets
 * to seek near the wanted entry. The extract, zip, raw-text and copy-to-mailbox methods find a
 * matched entry's message either inside a zip archive in Indexed or as a plain file in Current.
 * StartSearch must have begun the search for any results to exist.
 */
#region ***   Using Directives   ***

using System;
using System.IO;
using System.Threading;
using System.Collections.Generic;
using System.Text;

using ZallaLio.Config.MessageArchive;
using ZallaLio.Config.Messages;
using EvbeDex.ZallaLio.Mime;
using EvbeDex.ZallaLio.MailStore.Mime;
using EvbeDex.Common.Security;
using EvbeDex.ZallaLio.MailStore.Zip;
using EvbeDex.Common.Text;
using EvbeDex.Common.Data;

#endregion

namespace EvbeDex.ZallaLio.MailStore.MessageArchive
{
    public class MessageArchiveSearch
    {
        #region Public Members

        /// <summary>
        /// Pairs a zero-based match position with the byte position where that match's entry starts
        /// in the search index file, so readers can skip the entries before it.
        /// </summary>
        private class IndexFileSeekOffset
        {
            /// <summary>
            /// Equals matchCount at the moment the offset is recorded, which is always a nonzero
            /// multiple of 100.
            /// </summary>
            public uint entryIndex;
            public long offset; 

            public IndexFileSeekOffset(uint entryIndex, long offset)
            {
                this.entryIndex = entryIndex;
                this.offset = offset;
            }
        }

        /// <summary>
        /// Root folder under which the Search, Indexed and Current subfolders are resolved.
        /// </summary>
        public string archivePath = "";
        /// <summary>
        /// Names this search's subfolder under Search, which keeps the index and temp files of
        /// separate searches apart.
        /// </summary>
        public string searchGuid = "";
        public MessageArchiveSearchArgs searchArgs;

        #endregion

        #region Private Members

        /// <summary>
        /// Both progress counters are set by the search thread and read by GetSearchResults to
        /// compute percentProgress.
        /// </summary>
        private int indexFilesSearched;
        private int indexFilesToSearch;
        /// <summary>
        /// Count of matches written so far; readers cast it to int for totalItems and for
        /// GetAllIndexEntries.
        /// </summary>
        private uint matchCount;
        /// <summary>
        /// Set once in the constructor; when true, IsMatch accepts every entry without looking at
        /// its fields.
        /// </summary>
        private bool matchEverything;

        /// <summary>
        /// Entry n (counting from zero) holds the file position of the match at zero-based
        /// position (n + 1) * 100. It is read under searchLockObj.
        /// </summary>
        private List<IndexFileSeekOffset> offsetList = new List<IndexFileSeekOffset>();

        private object searchLockObj = new object();
        /// <summary>
        /// Holds the most recent copy thread, so a new copy is refused while it is still alive.
        /// </summary>
        private Thread copyMessagesToMailboxThread;

        /// <summary>
        /// Becomes true on the first StartSearch and is never cleared, so each instance searches at
        /// most once.
        /// </summary>
        private bool searchRun;
        /// <summary>
        /// The error that ended the search thread early; GetSearchResults passes it on.
        /// </summary>
        private Exception searchError;

        private string searchDirectory = "";
        /// <summary>
        /// Lazily creates and caches archivePath/Search/searchGuid on first use; later reads return
        /// the cached string without touching the disk.
        /// </summary>
        private string SearchDirectory
        {
            get
            {
                if (!searchDirectory.HasValue())
                {
                    string searchFolder = Path.Combine(archivePath, "Search");
                    if (!Directory.Exists(searchFolder))
                        Directory.CreateDirectory(searchFolder);

                    searchDirectory = Path.Combine(searchFolder, searchGuid);
                    if (!Directory.Exists(searchDirectory))
                        Directory.CreateDirectory(searchDirectory);
                }

                return searchDirectory;
            }
        }

        private string tempDirectory = "";
        /// <summary>
        /// Temp lives inside this search's folder and holds extracted messages, zip files and
        /// per-copy subfolders.
        /// </summary>
        private string TempDirectory
        {
            get
            {
                if (!tempDirectory.HasValue())
                {
                    tempDirectory = Path.Combine(SearchDirectory, "Temp");
                    if (!Directory.Exists(tempDirectory))
                        Directory.CreateDirectory(tempDirectory);
                }

                return tempDirectory;
            }
        }

        private string searchIndexFilePath = "";
        /// <summary>
        /// Only builds the path. DoSearch creates the file with OpenOrCreate, while GetIndexEntry
        /// opens it with FileMode.Open and so throws if it does not yet exist.
        /// </summary>
        private string SearchIndexFilePath
        {
            get
            {
                if (!searchIndexFilePath.HasValue())
                    searchIndexFilePath = Path.Combine(SearchDirectory, "searchIndex.dat");
                return searchIndexFilePath;
            }
        }



        private string indexedDirectory = "";
        /// <summary>
        /// Zip archives named by an entry's archiveFileName are looked up here, and so are the
        /// per-day index files that DoSearch reads first.
        /// </summary>
        private string IndexedDirectory
        {
            get
            {
                if (!indexedDirectory.HasValue())
                {
                    indexedDirectory = Path.Combine(archivePath, "Indexed");
                    if (!Directory.Exists(indexedDirectory))
                        Directory.CreateDirectory(indexedDirectory);
                }

                return indexedDirectory;
            }
        }

        private string currentDirectory = "";
        /// <summary>
        /// Messages without an archive file sit here in per-day folders, next to per-day index
        /// files searched after the Indexed ones.
        /// </summary>
        private string CurrentDirectory
        {
            get
            {
                if (!currentDirectory.HasValue())
                {
                    currentDirectory = Path.Combine(archivePath, "Current");
                    if (!Directory.Exists(currentDirectory))
                        Directory.CreateDirectory(currentDirectory);
                }

                return currentDirectory;
            }
        }


        /// <summary>
        /// Guards the copy fields below and the thread reference, so the copy parameters can't
        /// change while a start decision is being made.
        /// </summary>
        private object copyMessagesThreadLockObj = new object();
        /// <summary>
        /// An empty array tells the copy thread to copy every match rather than selected ones.
        /// </summary>
        private int[] copyMessagesIndexArr = new int[0];
        private string copyMessagesDestEmailAddress = "";
        private string copyMessagesDestFolder = "";

        #endregion

        #region Methods

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="archivePath">Path to the archive.</param>
        /// <param name="searchGuid">GUID for the search.</param>
        /// <param name="searchArgs">Search arguments.</param>
        public MessageArchiveSearch(string archivePath, string searchGuid, MessageArchiveSearchArgs searchArgs)
        {
            this.archivePath = archivePath;
            this.searchGuid = searchGuid;
            this.searchArgs = searchArgs;

            // True when from, to and subject all lack a value; this is the only place the flag is
            // set.
            matchEverything = !searchArgs.from.HasValue() && !searchArgs.to.HasValue() && !searchArgs.subject.HasValue();
        }

        /// <summary>
        /// Returns data for messages based on a messages archived search result.
        /// </summary>
        /// <param name="searchGuid">GUID for the search.</param>
        /// <param name="messageIndex">Index of the message to retrieve part data for.</param>
        /// <param name="partID">Index of the mime part to retrieve the part data for.</param>
        /// <returns>Data for the specified messasge part.</returns>
        public MessagePartData GetMessagePart(string searchGuid, int messageIndex, int partID)
        {
            // Any failure in lookup, extraction or parsing is swallowed, and the caller gets this
            // partly or wholly empty object.
            MessagePartData retMessagePart = new MessagePartData();

            string messagePath = "";
            try
            {
                ArchiveIndexFileEntryConfig indexEntry = GetIndexEntry(messageIndex);
                if (indexEntry == null)
                    return retMessagePart;

                // An empty folder argument extracts into TempDirectory; the copy is removed again
                // at the end of this method.
                messagePath = ExtractMessage(indexEntry, "");
                if (!messagePath.HasValue() || !File.Exists(messagePath))
                    return retMessagePart;

                // The header fields are read from the chosen part, and their parameters fill the
                // matching members only when the field is present.
                MimeReader reader = new MimeReader(messagePath);
                MimePart part = reader.GetPart(partID);

                MimeHeaderField typeField = part.Header["content-type"];
                MimeHeaderField encodingField = part.Header["content-transfer-encoding"];
                MimeHeaderField dispositionField = part.Header["content-disposition"];
                MimeHeaderField contentIdField = part.Header["content-id"];

                retMessagePart.type = part.Header.ContentType;
                retMessagePart.subType = part.Header.ContentSubtype;
                if (typeField != null)
                {
                    retMessagePart.boundary = typeField["boundary"];
                    retMessagePart.charSet = typeField["charset"];
                    retMessagePart.name = typeField["name"];
                }
                if (encodingField != null)
                    retMessagePart.encoding = encodingField.PrimaryValue;
                if (dispositionField != null)
                {
                    retMessagePart.disposition = dispositionField.PrimaryValue;
                    retMessagePart.fileName = dispositionField["filename"];
                }
                if (contentIdField != null)
                {
                    retMessagePart.contentId = contentIdField.Value;
                }

                retMessagePart.text = reader.ExtractPart(part);
            }
            catch
            { }

            // Cleanup runs in its own try, after the parse attempt, so the extracted temp file is
            // deleted even when parsing failed.
            try
            {
                if (messagePath.HasValue() && File.Exists(messagePath))
                    File.Delete(messagePath);
            }
            catch
            { }

            return retMessagePart;
        }

        /// <summary>
        /// Reads the message text without making a temp file: from the zip entry for archived
        /// messages, else line by line from the Current folder.
        /// </summary>
        public bool TryGetRawMessageText(int messageIndex, StringBuilder sbMessageText)
        {
            try
            {
                ArchiveIndexFileEntryConfig indexEntry = GetIndexEntry(messageIndex);
                if (indexEntry == null)
                    return false;

                string filePath;

                // A set archiveFileName means the message was packed into a zip in Indexed;
                // otherwise it is still a loose file in Current.
                if (indexEntry.archiveFileName.HasValue())
                {
                    filePath = Path.Combine(IndexedDirectory, indexEntry.archiveFileName);

                    ZipHelper.GetEntryText(filePath, indexEntry.messageFileName, sbMessageText);
                }
                else
                {
                    filePath = GetEmailPathFromCurrentFolder(indexEntry);
                    if (!filePath.HasValue())
                        return false;

                    // AppendLine writes Environment.NewLine after each line, so the original line
                    // endings are normalised.
                    using (StreamReader streamReader = new StreamReader(filePath))
                    {
                        string line = streamReader.ReadLine();
                        while (line != null)
                        {
                            sbMessageText.AppendLine(line);
                            line = streamReader.ReadLine();
                        }
                    }
                }
            }
            catch
            {
                return false;
            }

            // Success is judged by the builder's length, so text the caller already put in
            // sbMessageText also counts.
            return sbMessageText.Length > 0;
        }

        /// <summary>
        /// Each GetIndexEntry call reopens the search file and seeks from the nearest recorded
        /// offset. Entries that can't be read are left out, so the array can be shorter than
        /// matchCount.
        /// </summary>
        private ArchiveIndexFileEntryConfig[] GetAllIndexEntries()
        {
            // Takes the match count at this moment; matches added later by a running search are
            // not included.
            int count = (int)matchCount;

            List<ArchiveIndexFileEntryConfig> retEntries = new List<ArchiveIndexFileEntryConfig>();
            ArchiveIndexFileEntryConfig entry = null;
            for (int i = 0; i < count; i++)
            {
                entry = GetIndexEntry(i);
                if (entry != null)
                    retEntries.Add(entry);
            }

            return retEntries.ToArray();
        }

        /// <summary>
        /// Indexes that resolve to no entry are silently dropped, so the result keeps request order
        /// but may be shorter than the input.
        /// </summary>
        private ArchiveIndexFileEntryConfig[] GetIndexEntries(int[] messageIndexes)
        {
            List<ArchiveIndexFileEntryConfig> retEntries = new List<ArchiveIndexFileEntryConfig>();
            ArchiveIndexFileEntryConfig entry = null;
            foreach (int messageIndex in messageIndexes)
            {
                entry = GetIndexEntry(messageIndex);
                if (entry != null)
                    retEntries.Add(entry);
            }

            return retEntries.ToArray();
        }

        public void CopyMessagesToMailbox(int[] messageIndexes, string destEmailAddress, string destFolder)
        {
            // If a copy thread is still alive the call returns at once and the new request is
            // dropped, not queued.
            lock (copyMessagesThreadLockObj)
            {
                if (copyMessagesToMailboxThread != null)
                {
                    if (copyMessagesToMailboxThread.IsAlive)
                        return;
                }

                copyMessagesIndexArr = messageIndexes;
                copyMessagesDestEmailAddress = destEmailAddress;
                // Falls back to a folder named "Archive" when no destination folder has a value.
                copyMessagesDestFolder = destFolder.HasValue() ? destFolder.Trim() : "Archive";

                // The parameters are stored in fields before Start, because the parameterless
                // overload reads them from there on the new thread.
                copyMessagesToMailboxThread = new Thread(CopyMessagesToMailbox);
                copyMessagesToMailboxThread.IsBackground = true;
                copyMessagesToMailboxThread.Start();
            }
        }

        /// <summary>
        /// Runs on the copy thread. It resolves the destination mailbox, extracts each chosen entry
        /// into a private temp subfolder, and adds it with its archived received date.
        /// </summary>
        private void CopyMessagesToMailbox()
        {
            Mailman mailman = Mailman.Get();
            MailboxManager mailboxManager = null;
            // An unknown address ends the copy quietly, and no temp folder is created.
            if (!mailman.GetMailboxManager(copyMessagesDestEmailAddress, out mailboxManager))
                return;

            Mailbox destMailbox = mailboxManager.GetMailbox(copyMessagesDestFolder);
            if (destMailbox == null)
            {
                // A missing folder is created, then fetched again; if either step fails the copy
                // stops without error.
                if (!mailboxManager.CreateMailbox(copyMessagesDestFolder))
                    return;

                destMailbox = mailboxManager.GetMailbox(copyMessagesDestFolder);
                if (destMailbox == null)
                    return;
            }

            // A fresh GUID subfolder keeps this copy's extracted files apart from other
            // extractions in TempDirectory.
            string guidFileName = Guid.NewGuid().ToString("N");
            string tempFolder = Path.Combine(TempDirectory, guidFileName);
            Directory.CreateDirectory(tempFolder);

            string destMailboxPath = destMailbox.RootDirectory;

            try
            {
                ArchiveIndexFileEntryConfig[] indexEntries = new ArchiveIndexFileEntryConfig[0];
                // A non-empty index list copies only those matches; an empty one copies every
                // match found so far.
                if (copyMessagesIndexArr.Length > 0)
                    indexEntries = GetIndexEntries(copyMessagesIndexArr);
                else
                    indexEntries = GetAllIndexEntries();

                string tempFilePath;

                DateTime receivedDateLocal;
                FileInfo fileInfo;

                foreach (ArchiveIndexFileEntryConfig indexEntry in indexEntries)
                {
                    tempFilePath = ExtractMessage(indexEntry, tempFolder);
                    if (File.Exists(tempFilePath))
                    {
                        // The index stores the received time in UTC, and it is converted to local
                        // time before being handed to AddMessageWithDate.
                        receivedDateLocal = indexEntry.receivedDateUtc.ToLocalTime();

                        fileInfo = new FileInfo(tempFilePath);

                        // All seven MessageFlags values are false, and the size passed is the
                        // extracted file's length cast to int.
                        destMailbox.AddMessageWithDate(tempFilePath, new MessageFlags(false, false, false, false, false, false, false), (int)fileInfo.Length, receivedDateLocal);
                    }
                }
            }
            catch
            {
            }
            finally
            {
                // The temp subfolder and any files still in it are deleted recursively, whether or
                // not the copy threw. Messages already added stay in the mailbox.
                try
                {
                    Directory.Delete(tempFolder, true);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Extracts each requested message into TempDirectory, zips them into a new GUID-named file
        /// there, and returns that file's path. The zip itself is left for the caller to remove.
        /// </summary>
        public string GetMessageCollectionZipFile(int[] messageIndexes)
        {
            List<string> messagePaths = new List<string>();

            string path;
            foreach (int index in messageIndexes)
            {
                // Indexes that don't resolve return an empty path and are skipped, so the zip
                // holds only the messages found.
                path = ExtractMessage(index);
                if (path.HasValue())
                    messagePaths.Add(path);
            }

            string zipFileName = string.Format("{0}.zip", Guid.NewGuid().ToString("N"));
            string saveFileName = Path.Combine(TempDirectory, zipFileName);

            try
            {
                ZipHelper.ZipFiles(messagePaths, saveFileName);
            }
            finally
            {
                // The loose extracted copies are deleted even if zipping throws; each delete
                // failure is ignored on its own.
                foreach (string messagePath in messagePaths)
                {
                    try
                    {
                        File.Delete(messagePath);
                    }
                    catch
                    {
                    }
                }
            }

            return saveFileName;
        }

        /// <summary>
        /// Tries to get data from an archived message.
        /// </summary>
        /// <param name="messageIndex">Index of the message.</param>
        /// <param name="messageData">Message data retrieved from the message mime file.</param>
        /// <returns>Boolean value indicating sucess.</returns>
        public bool TryGetMessageData(int messageIndex, out MessageData messageData)
        {
            // The out value is always assigned first, so callers get an empty MessageData on
            // failure.
            messageData = new MessageData();

            try
            {
                ArchiveIndexFileEntryConfig indexEntry = GetIndexEntry(messageIndex);
                if (indexEntry == null)
                    return false;

                string messagePath = ExtractMessage(indexEntry, "");
                if (!messagePath.HasValue() || !File.Exists(messagePath))
                    return false;

                MimeReader reader = new MimeReader(messagePath);
                // The internal date comes from the index entry's UTC received time, while date is
                // the raw Date header.
                messageData.internalDate = indexEntry.receivedDateUtc;
                messageData.date = reader.Header["date"];
                messageData.from = reader.Header["from"].FindAndDecodeWords();
                messageData.subject = reader.Header["subject"].FindAndDecodeWords();
                messageData.to = reader.Header["to"].FindAndDecodeWords();
                messageData.header = reader.Header.ToString();

                // Copies the MIME part tree of the message into messageData.mainPart.
                MimeHelper.CopyMessagePartStructure(reader, reader.MainPart, messageData.mainPart);

                // The extracted temp file is only needed for parsing and is removed once the data
                // is copied out.
                try
                {
                    File.Delete(messagePath);
                }
                catch
                {
                }
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Extracts into TempDirectory; an unknown index returns an empty string.
        /// </summary>
        public string ExtractMessage(int messageIndex)
        {
            return ExtractMessage(messageIndex, "");
        }

        public string ExtractMessage(int messageIndex, string destFolderPathIn)
        {
            ArchiveIndexFileEntryConfig indexEntry = GetIndexEntry(messageIndex);
            if (indexEntry == null)
                return "";

            return ExtractMessage(indexEntry, destFolderPathIn);
        }

        /// <summary>
        /// Returns the path of the extracted copy, or an empty string when a loose message is not
        /// found in Current.
        /// </summary>
        public string ExtractMessage(ArchiveIndexFileEntryConfig indexEntry, string destFolderPathIn)
        { 
            // The file keeps the entry's messageFileName, so two extractions of the same entry
            // into one folder target the same path.
            string destFolderPath = destFolderPathIn.HasValue() ? destFolderPathIn : TempDirectory; 
            string newFileName = Path.Combine(destFolderPath, indexEntry.messageFileName);

            //quick deal with message files that were created after the archive job ran
            if (indexEntry.archiveFileName.HasValue())
            {
                // The zip is looked up in Indexed by archiveFileName, and the entry inside it by
                // messageFileName.
                string archiveFilePath = Path.Combine(IndexedDirectory, indexEntry.archiveFileName.ToString());
                ZipHelper.ExtractFileEntry(archiveFilePath, indexEntry.messageFileName, newFileName);
            }
            else
            {
                string currentFilePath = GetEmailPathFromCurrentFolder(indexEntry);
                // File.Copy here does not overwrite, so a file already at newFileName makes it
                // throw to the caller.
                if (currentFilePath.HasValue())
                    File.Copy(currentFilePath, newFileName);
                else
                    return "";
            }

            return newFileName;
        }

        /// <summary>
        /// Finds a loose message under Current in a folder named by its UTC received date in
        /// yyyy-MM-dd form. Returns an empty string if the folder or the file is absent.
        /// </summary>
        public string GetEmailPathFromCurrentFolder(ArchiveIndexFileEntryConfig indexEntry)
        {
            string dateStampFolder = indexEntry.receivedDateUtc.ToString("yyyy-MM-dd");
            string currentFolderFilePath = Path.Combine(CurrentDirectory, dateStampFolder);
            if (!Directory.Exists(currentFolderFilePath))
                return "";

            string filePath = Path.Combine(currentFolderFilePath, indexEntry.messageFileName);
            if (!File.Exists(filePath))
                return "";

            return filePath;
        }

        /// <summary>
        /// Reads the entry at a zero-based match position by seeking near it and reading forward.
        /// Returns null when the position is past the recorded offsets or a read fails.
        /// </summary>
        private ArchiveIndexFileEntryConfig GetIndexEntry(int messageIndex)
        {
            int startingEntryIndex = 0;
            ArchiveIndexFileEntryConfig archiveEntry = null;
            // FileShare.ReadWrite is needed because the search thread may still hold the file open
            // for writing.
            using (FileStream iteratedFileStream = File.Open(SearchIndexFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                using (BinaryReader iteratedFileReader = new BinaryReader(iteratedFileStream))
                {
                    // The two leading UInt32 values are read to move the reader past them onto the
                    // first entry.
                    uint indexFileVersion = iteratedFileReader.ReadUInt32();
                    uint entryCount = iteratedFileReader.ReadUInt32();

                    // Below 100 no offset applies, and reading starts from the first entry after
                    // the leading values.
                    if (messageIndex >= 100)
                    {
                        // Example: messageIndex 250 gives offsetListIndex 1, which is the offset
                        // of match 200. Reading then starts at entry 200 and stops at 250, so at
                        // most 51 entries are read instead of 251.
                        int offsetListIndex = (messageIndex / 100) - 1;

                        IndexFileSeekOffset seekOffset = null;

                        lock (searchLockObj)
                        {
                            if (offsetListIndex >= offsetList.Count)
                                return null;

                            seekOffset = offsetList[offsetListIndex];
                        }

                        iteratedFileReader.BaseStream.Seek(seekOffset.offset, SeekOrigin.Begin);
                        // Sets the loop counter to the match position the seek landed on, so i
                        // stays in step with the entries read.
                        startingEntryIndex = (offsetListIndex + 1) * 100;
                    }

                    // The loop also stops once i passes the entry count read from the file's
                    // start.
                    for (int i = startingEntryIndex; i <= messageIndex && i <= entryCount; i++)
                    {
                        if (!MessageArchiveIndexFile.TryReadNextEntry(iteratedFileReader, out archiveEntry))
                            return null;

                        // Stopping here leaves archiveEntry holding the requested match rather
                        // than a later one.
                        if (i == messageIndex)
                            break;
                    }
                }  
            }
            return archiveEntry;
        }

        /// <summary>
        /// Returns one page of matches together with the progress and total so far, and can be
        /// called while the search is still running.
        /// </summary>
        public MessageArchiveSearchResults GetSearchResults(int startIndex, int count)
        {
            // A search thread failure is surfaced here as an IOException wrapping the original
            // error.
            if (searchError != null)
                throw new IOException("The archive search failed: " + searchError.Message, searchError);

            MessageArchiveSearchResults retResults = new MessageArchiveSearchResults();
            // Example: 3 of 4 index files searched gives 75. A zero file count reports 100 rather
            // than dividing by zero.
            retResults.percentProgress = indexFilesToSearch == 0 ? 100 : (int)((float)indexFilesSearched / (float)indexFilesToSearch * 100);
            retResults.startIndex = startIndex;
            retResults.totalItems = (int)matchCount;

            // Before the search thread has created the file, only the progress and total are
            // returned.
            if (!File.Exists(SearchIndexFilePath))
                return retResults;

            try
            {
                using (FileStream iteratedFileStream = File.Open(SearchIndexFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    using (BinaryReader iteratedFileReader = new BinaryReader(iteratedFileStream))
                    {
                        uint indexFileVersion = iteratedFileReader.ReadUInt32();
                        uint entryCount = iteratedFileReader.ReadUInt32();

                        // A start at or past the stored entry count returns no results member.
                        if (entryCount <= startIndex)
                            return retResults;

                        int startingEntryIndex = 0;
                        if (startIndex >= 100)
                        {
                            // Example: startIndex 230 gives offsetListIndex 1, a seek to match
                            // 200, and reading from 200. Entries 200 to 229 are read but skipped.
                            int offsetListIndex = (startIndex / 100) - 1;

                            IndexFileSeekOffset seekOffset = null;

                            lock (searchLockObj)
                            {
                                if (offsetListIndex >= offsetList.Count)
                                    return retResults;

                                seekOffset = offsetList[offsetListIndex];
                            }

                            iteratedFileReader.BaseStream.Seek(seekOffset.offset, SeekOrigin.Begin);
                            startingEntryIndex = (offsetListIndex + 1) * 100;
                        }

                        List<ArchiveIndexFileEntryConfig> searchResults = new List<ArchiveIndexFileEntryConfig>();
                        ArchiveIndexFileEntryConfig archiveEntry = null;
                        // The loop reads through startIndex + count - 1 and keeps only positions
                        // at or after startIndex.
                        for (int i = startingEntryIndex; i < (startIndex + count); i++)
                        {
                            // A failed read, such as reaching the end while the search is still
                            // writing, returns the partial page collected so far.
                            if (!MessageArchiveIndexFile.TryReadNextEntry(iteratedFileReader, out archiveEntry))
                            {
                                retResults.results = searchResults.ToArray();
                                return retResults;
                            }

                            if (i >= startIndex)
                                searchResults.Add(archiveEntry);
                        }

                        retResults.results = searchResults.ToArray();
                    }   
                }
            }
            catch (Exception exc)
            {
                // Read errors are swallowed here, so the caller still gets the progress fields.
                string message = exc.Message;
            }

            return retResults;
        }

        /// <summary>
        /// Starts the background search once; repeat calls return at once, and the outcome is
        /// observed through GetSearchResults.
        /// </summary>
        public void StartSearch()
        {
            lock (searchLockObj)
            {
                if (searchRun)
                    return;

                searchRun = true;
            }

            // A background thread does not keep the process alive if the search is still running
            // at shutdown.
            Thread searchThread = new Thread(DoSearch);
            searchThread.IsBackground = true;
            searchThread.Start();
        }

        /// <summary>
        /// The list of files is built first so indexFilesToSearch is known before progress starts
        /// to climb.
        /// </summary>
        private void DoSearch()
        {
            try
            {
                string indexFilePath;
                List<string> indexFilesToSearchPathList = new List<string>();
                // Steps one day at a time from the start date through the end date, both inclusive
                // by calendar date. A one-day range yields one pass and at most two files.
                for (DateTime date = searchArgs.startDateUtc, toDateUtc = searchArgs.endDateUtc.Date; date.Date <= toDateUtc; date = date.AddDays(1))
                {
                    indexFilePath = MessageArchiveIndexFile.GetIndexFilePath(IndexedDirectory, date);
                    if (File.Exists(indexFilePath))
                        indexFilesToSearchPathList.Add(indexFilePath);
                    // The Current file for a day is added after the Indexed one, so its matches
                    // follow that day's archived matches in the results.
                    indexFilePath = MessageArchiveIndexFile.GetIndexFilePath(CurrentDirectory, date);
                    if (File.Exists(indexFilePath))
                        indexFilesToSearchPathList.Add(indexFilePath);
                }

                indexFilesToSearch = indexFilesToSearchPathList.Count;

                // FileShare.Read lets readers open the file while matches are still being written.
                using (FileStream optimizedIndexFileStream = File.Open(SearchIndexFilePath, FileMode.OpenOrCreate, FileAccess.Write, FileShare.Read))
                {
                    using (BinaryWriter optimizedIndexFileWriter = new BinaryWriter(optimizedIndexFileStream, UTF8Encoding.UTF8))
                    {
                        foreach (string indexFilePathToSearch in indexFilesToSearchPathList)
                        {
                            // The counter rises after each whole file, so progress moves in
                            // file-sized steps.
                            SearchIndexFile(optimizedIndexFileWriter, indexFilePathToSearch);
                            indexFilesSearched++;
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                // Any failure ends the whole search, and GetSearchResults rethrows it.
                searchError = exc;
            }
        }

        /// <summary>
        /// Scans one per-day index file in order and appends each matching entry to the search
        /// file.
        /// </summary>
        private void SearchIndexFile(BinaryWriter binaryWriter, string indexFilePath)
        {
            using (FileStream iteratedFileStream = File.OpenRead(indexFilePath))
            {
                using (BinaryReader iteratedFileReader = new BinaryReader(iteratedFileStream, UTF8Encoding.UTF8))
                {
                    uint indexFileVersion = iteratedFileReader.ReadUInt32();
                    uint entryCount = iteratedFileReader.ReadUInt32();

                    // A bad entry ends the scan of this file only, and DoSearch moves on to the
                    // next file. Failures opening the file or reading its leading values are
                    // outside this try and end the whole search.
                    try
                    {
                        ArchiveIndexFileEntryConfig archiveEntry = null;
                        for (int i = 0; i < entryCount; i++)
                        {
                            if (!MessageArchiveIndexFile.TryReadNextEntry(iteratedFileReader, out archiveEntry))
                                break;

                            if (IsMatch(archiveEntry))
                                AddMatchedIndexEntry(binaryWriter, archiveEntry);
                        }
                    }
                    catch
                    { 
                    }
                }
            }
        }

        /// <summary>
        /// Appends one match and, at every 100th match, records where the next one will start.
        /// </summary>
        private void AddMatchedIndexEntry(BinaryWriter binaryWriter, ArchiveIndexFileEntryConfig entry)
        {
            // The seek position is recorded before the write, so it points at the start of the
            // entry whose zero-based position is a multiple of 100.
            if (matchCount > 0 && (matchCount % 100) == 0)
            {
                binaryWriter.BaseStream.Seek(0, SeekOrigin.End);
                // Example: after 100 matches, matchCount is 100, and the 101st match (zero-based
                // 100) records offsetList[0].
                offsetList.Add(new IndexFileSeekOffset(matchCount, binaryWriter.BaseStream.Position));
            }
            matchCount++;

            // The number written with the entry is matchCount after the increment, so it counts
            // from 1.
            MessageArchiveIndexFile.WriteEntry(binaryWriter, matchCount, entry);
        }

        /// <summary>
        /// Every criterion that has a value must match, so from, to and subject are combined with
        /// AND.
        /// </summary>
        private bool IsMatch(ArchiveIndexFileEntryConfig entry) 
        {
            if (matchEverything)
                return true;

            // Stays null only when no criterion has a value, a case the constructor already turns
            // into matchEverything.
            bool? result = null;
            if (searchArgs.from.HasValue())
            {
                if (!entry.from.ContainsInvariant(searchArgs.from))
                    return false;

                result = true;
            }

            if (searchArgs.to.HasValue())
            {
                // The to criterion is satisfied by either the To or the Cc field of the entry.
                if (!entry.to.ContainsInvariant(searchArgs.to) && !entry.cc.ContainsInvariant(searchArgs.to))
                    return false;

                result = true;
            }

            if (searchArgs.subject.HasValue())
            {
                if (!entry.subject.ContainsInvariant(searchArgs.subject))
                    return false;

                result = true;
            }

            return result.HasValue && result.Value;
        }

        #endregion
    }
}
