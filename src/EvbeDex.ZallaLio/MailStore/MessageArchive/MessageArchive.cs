using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using ZallaLio.Config.MessageArchive;
using EvbeDex.Compression.Zip;
using EvbeDex.ZallaLio.Mime;

namespace EvbeDex.ZallaLio.MailStore.MessageArchive
{
    /// <summary>
    /// Archives and indexes messages.
    /// </summary>
    public class MessageArchive
    {
        #region Private properties
        private MessageArchiveStatusFile indexingProgressFile;
        private MessageArchiveIndexPool archiveIndexPool;

        private int SizeCutoff
        {
            get
            {
                // The value is computed once from settings on first use, with -1 marking "not yet
                // read". For example, 100 MB gives 104,857,600 bytes.
                if (_sizeCutoff == -1)
                    _sizeCutoff = Mailman.Get().settings.ArchiveSettings.archivedDataLimitInMB * 1024 * 1024;

                return _sizeCutoff;
            }
        }

        private string archivePath = "";
        private string domainName = "";
        private string currentPath = "";
        private int _sizeCutoff = -1;
        private string _indexedPath = "";

        /// <summary>
        /// Path to get to indexed files.
        /// </summary>
        private string IndexedPath
        {
            get
            {
                // The Indexed folder is created on first access, so callers can move files into it
                // directly.
                if (!_indexedPath.HasValue())
                {
                    // Set path to use
                    _indexedPath = Path.Combine(archivePath, "Indexed");

                    // Init indexed folder if needed
                    if (!Directory.Exists(_indexedPath))
                        Directory.CreateDirectory(_indexedPath);
                }

                return _indexedPath;
            }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Creates instance of MessageArchive and will verify
        ///     archive folders exist.
        /// </summary>
        /// <param name="archiveRule">Archive rule archiving messages</param>
        public MessageArchive(global::ZallaLio.Config.MessageArchive.MessageArchiveRule archiveRule)
        {
            // Cache archive rule info
            archivePath = archiveRule.archivePath;
            domainName = archiveRule.domain;
            currentPath = Path.Combine(archivePath, "Current");
            indexingProgressFile = new MessageArchiveStatusFile(archivePath);
            archiveIndexPool = new MessageArchiveIndexPool();
        }
        #endregion

        #region Archive message
        /// <summary>
        /// Archives a message to the archive folder path
        /// </summary>
        /// <param name="filePath">Message file path</param>
        /// <param name="returnPath">Return path of message</param>
        /// <param name="mimeReader">Mime reader for message being archived</param>
        public void ArchiveMessage(string filePath, string returnPath, MimeReader mimeReader)
        {
            // Get datte
            DateTime dateTime = DateTime.UtcNow;
            // The UTC date names the day folder under Current. IndexCurrentFolder compares against
            // the same format.
            string datePart = dateTime.ToString("yyyy-MM-dd");

            // Init current folder if needed
            string currentDatePath = Path.Combine(currentPath, datePart);
            if (!Directory.Exists(currentDatePath))
                Directory.CreateDirectory(currentDatePath);

            // Copy file to archive location
            string fileName = string.Format("{0}.eml", Guid.NewGuid().ToString("N"));
            string destFilePath = Path.Combine(currentDatePath, fileName);
            // Overwrite is off, so a name clash throws instead of replacing. The GUID name makes a
            // clash unlikely.
            File.Copy(filePath, destFilePath, false);

            // Get index record
            ArchiveIndexFileEntryConfig existingArIndex = GetArchiveIndexFileEntry(mimeReader, dateTime, returnPath, fileName);

            // Add item to index file
            MessageArchiveIndexFile.WriteEntry(currentPath, existingArIndex);
        }
        #endregion

        #region Archive indexing
        /// <summary>
        /// Indexes all archive files newer than the last date indexed
        /// </summary>
        public void DoArchiveIndexing()
        {
            // Index the old archive files and then index the current archive files
            IndexOldArchiveFiles();
            // Root-level archives are handled before the day folders under Current.
            IndexArchiveFiles();
        }

        /// <summary>
        /// Indexes all archive files in root archive folder
        /// </summary>
        public void IndexOldArchiveFiles()
        {
            // The order matters. Loose eml files are zipped first so IndexZipFiles picks them up.
            // Name clashes are resolved before indexing because index records store the zip file
            // name. Zips are moved only after they are recorded as completed.
            try
            {
                // Zip the eml files in case they are there from a prior version
                ZipEmlFiles();

                // Resolve naming conflicts
                ResolveNameCollisionsWithIndexedFolder();

                // Build index files based off of zip files
                IndexZipFiles();

                // Move the zip files to the indexed folder
                MoveZipFilesToIndexedFolder();

                // Sort the index files and move them to the indexed folder
                indexingProgressFile.UpdateProcessingStatus(MessageArchiveProcessingStatus.SortingIndexFiles, "", 0);
                SortAndMoveIndexFiles();

                // Clear the temp folder
                indexingProgressFile.UpdateProcessingStatus(MessageArchiveProcessingStatus.None, "", 0);
                ClearFolder(Path.Combine(archivePath, "temp"));

                // Close the indexing progress file and delete it
                indexingProgressFile.CloseFile();
                // The progress file is deleted only after every step above has succeeded.
                indexingProgressFile.DeleteFile();

                // Clean up any old stale searches that long since finished
                CleanOldSearches();
            }
            catch
            {
                // The progress file is closed but kept on failure, so the next run resumes from
                // its recorded work item and counter instead of re-indexing everything.
                indexingProgressFile.CloseFile();
            }
        }

        /// <summary>
        /// Cleans up stale searches that are old and not active anymore
        /// </summary>
        private void CleanOldSearches()
        {
            // Get the search folder
            string searchPath = Path.Combine(archivePath, "Search");
            if (!Directory.Exists(searchPath))
                return;

            // Loop over search folders
            string[] searchFolderPaths = Directory.GetDirectories(searchPath);
            foreach (string searchFolderPath in searchFolderPaths)
            {
                // Get the id
                string searchId = GetFolderName(searchFolderPath);

                // See if it is active, if not delete it
                if (!MessageArchiveSearchManager.IsSearchActive(searchId))
                {
                    try
                    {
                        // Failures are ignored, so a folder still in use is retried on a later
                        // run.
                        Directory.Delete(searchFolderPath, true);
                    }
                    catch
                    {
                        // ignore
                    }
                }
            }
        }

        /// <summary>
        /// Moves the zip files listed in the indexing progress file to the indexed folder.
        /// </summary>
        private void MoveZipFilesToIndexedFolder()
        {
            // Move the zip files to the indexed folder
            string[] completedZipFiles = indexingProgressFile.ItemValues;
            foreach (string completedZipFile in completedZipFiles)
                MoveZipFileToIndexedFolder(completedZipFile);
        }

        /// <summary>
        /// Moves zip file to indexed folder
        /// </summary>
        /// <param name="zipFileName">Zip file name</param>
        private void MoveZipFileToIndexedFolder(string zipFileName)
        {
            // Set paths
            string sourcePath = Path.Combine(archivePath, zipFileName);
            string destPath = Path.Combine(IndexedPath, zipFileName);

            // Do nothing if zip file does not exist
            if (!File.Exists(sourcePath))
                return;

            try
            {
                // Move file
                if (File.Exists(destPath))
                {
                    // Try to rename the duplicate elsewhere first and fall back on delete if that
                    // fails for some reason
                    try { File.Move(destPath, destPath.Replace(".zip", "_CONFLICT.zip")); }
                    catch
                    {
                        try { File.Delete(destPath); }
                        catch
                        {
                            // Ignore
                        }
                    }
                }
                // All failures are ignored, so a zip that cannot move stays in the archive root
                // for the next run.
                File.Move(sourcePath, destPath);
            }
            catch
            {
                // Ignore
            }
        }

        /// <summary>
        /// Sorts and moves all root archive index files to indexed folder
        /// </summary>
        private void SortAndMoveIndexFiles()
        {
            // Get archive index files
            string[] archivingIndexFilePaths = Directory.GetFiles(archivePath, "archiveIndex*.dat");

            // Sort and move index files
            foreach (string archiveIndexFilePath in archivingIndexFilePaths)
            {
                // Sort
                MessageArchiveIndexFile.SortByDate(archiveIndexFilePath);

                // Move index file to indexed folder
                string indexedIndexFilePath = Path.Combine(IndexedPath, Path.GetFileName(archiveIndexFilePath));
                // When an index file for the same name already exists in Indexed, the two are
                // merged into a temp file, which then replaces it.
                if (!File.Exists(indexedIndexFilePath))
                {
                    File.Move(archiveIndexFilePath, indexedIndexFilePath);
                }
                else
                {
                    // Combine files
                    string tempIndexFilePath = CombineIndexFiles(archiveIndexFilePath, indexedIndexFilePath);
                    File.Delete(indexedIndexFilePath);
                    File.Move(tempIndexFilePath, indexedIndexFilePath);

                    // Delete existing index file
                    File.Delete(archiveIndexFilePath);
                }
            }
        }

        /// <summary>
        /// Combines index files
        /// </summary>
        /// <param name="indexFilePath1">Index file path one</param>
        /// <param name="indexFilePath2">Index file path two</param>
        /// <returns></returns>
        private string CombineIndexFiles(string indexFilePath1, string indexFilePath2)
        {
            // Init temp folder
            string tempPath = Path.Combine(archivePath, "temp");
            if (!Directory.Exists(tempPath))
                Directory.CreateDirectory(tempPath);

            // Combine index files into single new index file
            string combinedIndexFileName = string.Format("{0}.dat", Guid.NewGuid().ToString("N"));
            string combinedIndexFilePath = Path.Combine(tempPath, combinedIndexFileName);
            // The merged file gets a fresh GUID name in temp. The caller must move it out before
            // temp is cleared.
            MessageArchiveIndexFile.CombineIndexFiles(indexFilePath1, indexFilePath2, combinedIndexFilePath);
            return combinedIndexFilePath;
        }

        /// <summary>
        /// Resolves naming collisions with indexed folder
        /// </summary>
        private void ResolveNameCollisionsWithIndexedFolder()
        {
            // Init indexed folder if needed
            string indexedFolderPath = Path.Combine(archivePath, "Indexed");
            if (!Directory.Exists(indexedFolderPath))
                Directory.CreateDirectory(indexedFolderPath);

            // Get the files in the archive root and the indexed folder
            string[] archivePathZipFiles = Directory.GetFiles(archivePath, "*.zip");
            string[] indexedPathZipFiles = Directory.GetFiles(indexedFolderPath, "*.zip");

            // Put indexed zip file names into a dictionary for easier collision detection
            Dictionary<string, int> indexedZipFileNameDict = new Dictionary<string, int>();
            foreach (string indexedZipFilePath in indexedPathZipFiles)
            {
                string indexedZipFileName = Path.GetFileName(indexedZipFilePath).Trim().ToLowerInvariant();
                indexedZipFileNameDict[indexedZipFileName] = 0;
            }

            // Get list of files that have duplicates in the archive root and move them to resolve the conflict with the indexed folder
            List<string> conflictingZipFilePaths = new List<string>();
            foreach (string archiveRootZipFilePath in archivePathZipFiles)
            {
                string archiveRootZipFileName = Path.GetFileName(archiveRootZipFilePath).Trim().ToLowerInvariant();
                // The comparison is trimmed and case-insensitive, matching the file system. The
                // dictionary is used only as a set.
                if (indexedZipFileNameDict.ContainsKey(archiveRootZipFileName))
                    conflictingZipFilePaths.Add(archiveRootZipFilePath);
            }

            string[] folderPathsToCheck = new string[] { archivePath, indexedFolderPath };
            foreach (string conflictingZipFilePath in conflictingZipFilePaths)
            {
                // Get a unique file name and path
                string originalFileName = Path.GetFileName(conflictingZipFilePath);
                // The name must be free in both folders, so the later move into Indexed cannot
                // clash. For example, "x.zip" becomes "x_1.zip", then "x_2.zip" if that exists.
                string newFileName = GetUniqueFileName(folderPathsToCheck, originalFileName);
                string newDestFilePath = Path.Combine(archivePath, newFileName);

                // Move the conflicting file to its new location
                File.Move(conflictingZipFilePath, newDestFilePath);
            }
        }

        /// <summary>
        /// Zips all eml files
        /// </summary>
        private void ZipEmlFiles()
        {
            // Zip root eml files
            string[] tmpArEmlFiles = Directory.GetFiles(archivePath, "*.eml");
            if (tmpArEmlFiles.Length > 0)
            {
                // Loose root eml files are bundled under today's UTC date plus "-root".
                string zipFileBaseName = string.Format("{0}-root", DateTime.UtcNow.ToString("yyyy-MM-dd"));
                ZipEmlFiles(zipFileBaseName, tmpArEmlFiles, 0);
            }

            // Zip eml files in old file structure
            string[] tmpArchiveFolderPaths = Directory.GetDirectories(archivePath);
            foreach (string tmpArchiveFolderPath in tmpArchiveFolderPaths)
            {
                string folderName = GetFolderName(tmpArchiveFolderPath);
                string[] folderParts = folderName.Split('-');
                // The match is on part lengths only, such as 4 and at most 2 and 2 characters, and
                // it identifies the day folders of the older layout.
                if (folderParts.Length == 3 && folderParts[0].Length == 4 && folderParts[1].Length <= 2 && folderParts[2].Length <= 2)
                    ZipEmlFilesInOldArchiveFolder(tmpArchiveFolderPath);
            }
        }

        /// <summary>
        /// Zips eml files in older file structure
        /// </summary>
        /// <param name="oldArchiveDayFolderPath">Starting archive folder in a folder structure watch was used prior to version 7.2.2161.1</param>
        private void ZipEmlFilesInOldArchiveFolder(string oldArchiveDayFolderPath)
        {
            // Get all name folders within folder structure
            string[] namedArchiveFolderPaths = Directory.GetDirectories(oldArchiveDayFolderPath);

            // Process all named folders within folder structure
            int startZipFileIndex = -1;
            string baseFileName = GetFolderName(oldArchiveDayFolderPath);
            foreach (string zipNamedArchiveSubFolderPath in namedArchiveFolderPaths)
            {
                // Get eml files
                string[] emlFiles = Directory.GetFiles(zipNamedArchiveSubFolderPath, "*.eml");
                if (emlFiles.Length > 0)
                    startZipFileIndex = ZipEmlFiles(baseFileName, emlFiles, startZipFileIndex + 1);

                // Delete the folder
                DeleteDirectory(zipNamedArchiveSubFolderPath);
            }
            DeleteDirectory(oldArchiveDayFolderPath);
        }

        private int ZipEmlFiles(string baseZipFileName, string[] emlFiles, int startZipFileIndex)
        {
            // Init
            ZipOutputStream zipOutputStream = null;
            byte[] buffer = new byte[8192];
            ZipEntry zipEntry = null;
            int bytesRead = 0;
            int bytesArchived = 0;
            int emlFilesArchived = 0;
            List<string> zippedEmailFileList = new List<string>();

            // Get indexies and paths for zipfiles
            int indexUsed = startZipFileIndex;
            // Numbering searches the archive root for the first free "<base> [n].zip". Clashes
            // with the Indexed folder are settled later by ResolveNameCollisionsWithIndexedFolder.
            string emlZipFilePath = GetUniqueFilePath(baseZipFileName, 0, out indexUsed);
            string tempEmlZipFilePath = Path.Combine(archivePath, "Temp");
            if (!Directory.Exists(tempEmlZipFilePath))
                Directory.CreateDirectory(tempEmlZipFilePath);
            string tempEmlZipFileName = Path.Combine(tempEmlZipFilePath, string.Format("{0}.zip", Guid.NewGuid().ToString("N")));

            // Create initial zip file
            try
            {
                zipOutputStream = GetNewZipOutputStream(tempEmlZipFileName);

                // Process eml files
                foreach (string emlFilePath in emlFiles)
                {
                    // Check for file limit
                    if (bytesArchived > SizeCutoff || emlFilesArchived > 10000)
                    {
                        // Reset counters
                        bytesArchived = 0;
                        emlFilesArchived = 0;

                        // Close current zip file and create a new one
                        CloseZipOutputStream(zipOutputStream, zippedEmailFileList, tempEmlZipFileName, emlZipFilePath);
                        zippedEmailFileList.Clear();
                        emlZipFilePath = GetUniqueFilePath(baseZipFileName, indexUsed, out indexUsed);
                        tempEmlZipFileName = Path.Combine(tempEmlZipFilePath, string.Format("{0}.zip", Guid.NewGuid().ToString("N")));
                        zipOutputStream = GetNewZipOutputStream(tempEmlZipFileName);
                    }

                    // Continue with next zip entry
                    FileStream fs = File.OpenRead(emlFilePath);
                    using (fs)
                    {
                        // Make a new entry
                        emlFilesArchived++;
                        string entryName = Path.GetFileName(emlFilePath);
                        zipEntry = new ZipEntry(entryName);
                        zipOutputStream.PutNextEntry(zipEntry);

                        // Process file stream
                        bytesRead = fs.Read(buffer, 0, buffer.Length);
                        while (bytesRead > 0)
                        {
                            bytesArchived += bytesRead;
                            zipOutputStream.Write(buffer, 0, bytesRead);
                            bytesRead = fs.Read(buffer, 0, buffer.Length);
                        }
                    }
                    // A source file is queued for deletion only after its whole content has been
                    // written into the zip.
                    zippedEmailFileList.Add(emlFilePath);
                }

                // Close final zip file
                CloseZipOutputStream(zipOutputStream, zippedEmailFileList, tempEmlZipFileName, emlZipFilePath);
            }
            finally
            {
                // Releases the zip file handle when an exception leaves the loop early.
                if (zipOutputStream != null)
                {
                    zipOutputStream.Finish();
                    zipOutputStream.Close();
                }
            }

            // Return nex zip file name
            return indexUsed;
        }

        private void CloseZipOutputStream(ZipOutputStream zipOutputStream, List<string> zippedEmailFileList, string srcZipPath, string destZipPath)
        {
            // Close zip file
            zipOutputStream.Finish();
            zipOutputStream.Close();

            // Move zip file
            File.Move(srcZipPath, destZipPath);
            DeleteFiles(zippedEmailFileList);
        }

        private string GetUniqueFileName(string[] folderPaths, string currentFileName)
        {
            int index = 1;
            string newFileName = currentFileName.Replace(".zip", string.Format("_{0}.zip", index));
            while (CheckHasNameCollision(newFileName, folderPaths))
            {
                index++;
                newFileName = currentFileName.Replace(".zip", string.Format("_{0}.zip", index));
            }
            return newFileName;
        }

        private bool CheckHasNameCollision(string fileName, string[] folderPathsToCheck)
        {
            foreach (string folderPath in folderPathsToCheck)
            {
                string fullPath = Path.Combine(folderPath, fileName);
                if (File.Exists(fullPath))
                    return true;
            }
            return false;
        }

        private string GetUniqueFilePath(string baseZipFileName, int lastUsedIndex, out int indexUsed)
        {
            // Find unused file name
            int index = lastUsedIndex + 1;
            string fileName = string.Format("{0} [{1}].zip", baseZipFileName, index);
            string filePath = Path.Combine(archivePath, fileName);

            // Find unused file name
            while (File.Exists(filePath))
            {
                // Generate new file name and path
                fileName = string.Format("{0} [{1}].zip", baseZipFileName, ++index);
                filePath = Path.Combine(archivePath, fileName);
            }

            // Return out params
            indexUsed = index;
            return filePath;
        }

        private ZipOutputStream GetNewZipOutputStream(string zipFilePath)
        {
            // Delete existing file
            if (File.Exists(zipFilePath))
                File.Delete(zipFilePath);

            // Init zip output stream
            ZipOutputStream newZipOutputStream = new ZipOutputStream(File.Create(zipFilePath));
            // Zip64 is turned off, which keeps the classic limits of 4 GB and 65,535 entries. The
            // 10,000-entry rollover stays under the entry limit.
            newZipOutputStream.UseZip64 = UseZip64.Off;
            newZipOutputStream.SetLevel(9);

            // Returns
            return newZipOutputStream;
        }

        private string GetFolderName(string directoryPath)
        {
            // Only backslashes are split on, so a path ending in a separator gives an empty name.
            string[] pathParts = directoryPath.Split('\\');
            return pathParts[pathParts.Length - 1];
        }

        #region Delete files/directories
        private void DeleteFiles(List<string>  filesToDeleteList)
        {
            foreach (string fileToDeletePath in filesToDeleteList)
            {
                try { File.Delete(fileToDeletePath); }
                catch
                {
                    // Ignore
                }
            }
        }
        private void DeleteDirectory(string directoryPath)
        {
            try { Directory.Delete(directoryPath, true); }
            catch
            {
                // Ignore
            }
        }
        #endregion

        /// <summary>
        /// Indexes all zip files in root archive folder
        /// </summary>
        /// <remarks>
        /// This is used to index the archive files in newer file structure
        /// </remarks>
        private void IndexZipFiles()
        {
            try
            {
                try
                {
                    string[] zipFilePaths = Directory.GetFiles(archivePath, "*.zip");
                    if (zipFilePaths.Length > 0)
                    {
                        IndexZipFiles(zipFilePaths);
                    }
                }
                catch (Exception ex)
                {
                    string error = ex.Message;
                    throw;
                }
            }
            finally
            {
                // Runs whether indexing succeeded or not, so pooled index files are released and
                // written entries are not held open.
                try { archiveIndexPool.CloseAll(); }
                catch
                {
                    // Ignore
                }
            }
        }

        private void IndexZipFiles(string[] zipFilePaths)
        {
            // Check if it exists and if it has already been indexed
            List<string> filesToIndex = new List<string>();
            foreach (string zipFilePath in zipFilePaths)
            {
                string zipFileName = Path.GetFileName(zipFilePath);
                bool zipFileMatchesWorkItem = indexingProgressFile.CurrentWorkItem.HasValue() && zipFileName.EqualsInvariant(indexingProgressFile.CurrentWorkItem);
                if (!indexingProgressFile.IsCompletedFile(zipFileName) && !zipFileMatchesWorkItem)
                    filesToIndex.Add(zipFilePath);
            }

            // Index the zip files
            if (indexingProgressFile.CurrentWorkItem.HasValue())
            {
                // Check if there was a zip file that didn't finish prior to another application exit and bump it to the front of the line
                string currentWorkItemfilePath = Path.Combine(archivePath, indexingProgressFile.CurrentWorkItem);
                if (File.Exists(currentWorkItemfilePath))
                    filesToIndex.Insert(0, currentWorkItemfilePath);
            }
            string resumeWorkItem = indexingProgressFile.CurrentWorkItem;
            uint resumeWorkCounter = indexingProgressFile.WorkCounter;
            foreach (string zipFilePath in filesToIndex)
            {
                bool isResumedWorkItem = resumeWorkItem.HasValue() && Path.GetFileName(zipFilePath).EqualsInvariant(resumeWorkItem);
                IndexZipFile(zipFilePath, isResumedWorkItem ? resumeWorkCounter : 0);
            }
        }

        private void IndexZipFile(string zipFilePath, uint startWorkIndex)
        {
            // Init
            uint currentWorkIndex = 0;
            string zipFileName = Path.GetFileName(zipFilePath);
            indexingProgressFile.UpdateProcessingStatus(MessageArchiveProcessingStatus.Indexing, zipFileName, 0);

            // Re-index zip file
            using (ZipFile zipFile = new ZipFile(zipFilePath))
            {
                foreach (ZipEntry zipEntry in zipFile)
                {
                    // Check if it is an eml file
                    if (zipEntry.IsFile && zipEntry.Name.ContainsInvariant(".eml"))
                    {
                        // Check if it has already been indexed
                        if (currentWorkIndex++ >= startWorkIndex)
                        {
                            IndexZipFileEntry(zipFile, zipEntry, zipFilePath);
                            // The counter is saved after each entry, so a crash loses at most the
                            // entry being processed.
                            indexingProgressFile.UpdateProcessingStatus(MessageArchiveProcessingStatus.Indexing, zipFileName, currentWorkIndex);
                        }
                    }
                }
            }

            // Mark this file as complete
            indexingProgressFile.AddCompletedFile(zipFileName);
        }

        private void IndexZipFileEntry(ZipFile zipFile, ZipEntry zipEntry, string zipFilePath)
        {
            // Read in header data
            StringBuilder sb = new StringBuilder();
            using (Stream stream = zipFile.GetInputStream(zipEntry))
            {
                using (StreamReader sr = new StreamReader(stream))
                {
                    string currentLine = sr.ReadLine();
                    while (currentLine != null)
                    {
                        // The header block ends at the first blank line, so the message body is
                        // never read.
                        if (currentLine.Trim().Length == 0)
                            break;

                        sb.AppendLine(currentLine);
                        currentLine = sr.ReadLine();
                    }
                }
            }

            //Parse header data
            RFC2822Header header = new RFC2822Header(sb.ToString());

            // Build index entry
            DateTime receivedDateUtc = GetReceivedDateUtc(zipFilePath, zipEntry, header);
            string archiveFileName = Path.GetFileName(zipFilePath);
            var entryConfig = new global::ZallaLio.Config.MessageArchive.ArchiveIndexFileEntryConfig
            {
                archiveFileName = archiveFileName,
                messageFileName = zipEntry.Name,
                receivedDateUtc = receivedDateUtc,
                returnPath = header.ReturnPath,
                from = header["from"] ?? "",
                to = header["to"] ?? "",
                cc = header["cc"] ?? "",
                subject = header["subject"] ?? ""
            };

            try
            {
                // check if there are any attachments using the mime header
                if (header["content-type"].ToLowerInvariant().IndexOf("multipart/mixed") != -1 ||
                    header["content-disposition"].ToLowerInvariant().IndexOf("attachment") != -1)
                {
                    entryConfig.hasAttachments = true;
                }
            }
            catch
            {
                // Its possible the content type of disposition is not set
            }

            // Write out to index files
            string indexFilePath = MessageArchiveIndexFile.GetIndexFilePath(archivePath, receivedDateUtc);
            // Entries go to the index file for their received date. The pool keeps those files
            // open until CloseAll runs in IndexZipFiles.
            archiveIndexPool.TryAddEntry(indexFilePath, entryConfig);
        }

        private DateTime GetReceivedDateUtc(string zipFilePath, ZipEntry zipEntry, RFC2822Header header)
        {
            // The zipEntry date is used as a fallback to avoid having to extract the
            // eml file before reading the date

            // Try to parse out the received date from the received header
            DateTime receivedDateUtc;
            if (!TryExtractReceivedDateUtc(header, out receivedDateUtc))
                receivedDateUtc = zipEntry.DateTime.ToUniversalTime();
            return receivedDateUtc;
        }

        private bool TryExtractReceivedDateUtc(RFC2822Header header, out DateTime receivedDateUtcOut)
        {
            // Init
            receivedDateUtcOut = DateTime.UtcNow;

            // Loop over received headers until a suitable date can be extracted
            foreach (RFC2822HeaderField receivedField in header.TraceFields)
            {
                // The first trace field with a parseable date wins. The Date header is only used
                // when none parse.
                if (TryExtractReceivedDateUtc(receivedField.Value, out receivedDateUtcOut))
                    return true;
            }

            // Blindly parse out date time field
            string dateText = header["Date"] ?? "";
            DateTime dt;
            if (dateText.HasValue())
            {
                // DateTime.TryParse uses the current culture, so the accepted formats depend on
                // the machine.
                if (DateTime.TryParse(dateText, out dt))
                {
                    receivedDateUtcOut = dt.ToUniversalTime();
                    return true;
                }
            }

            // Not able to extract date
            return false;
        }

        private bool TryExtractReceivedDateUtc(string receivedFieldHeaderText, out DateTime receivedDateUtcOut)
        {
            // Init
            receivedDateUtcOut = DateTime.UtcNow;

            // Try to parse the date and time
            try
            {
                // A Received trace field ends with "; <date-time>", so only the text after the
                // last semicolon is parsed; a field without a semicolon yields no date.
                int lastSemiColonIndex = receivedFieldHeaderText.LastIndexOf(';');
                if (lastSemiColonIndex == -1)
                    return false;

                string receivedPortion = receivedFieldHeaderText.Substring(lastSemiColonIndex + 1).Trim();
                int firstColonIndex = receivedPortion.IndexOf(":");
                if (firstColonIndex == -1)
                    return false;

                // Cuts after the second space following the first colon, keeping the time and zone
                // offset and dropping a trailing comment. For example, "... 10:11:12 +0000 (UTC)"
                // becomes "... 10:11:12 +0000".
                int firstSpaceAfterTime = receivedPortion.IndexOf(" ", firstColonIndex);
                firstSpaceAfterTime = receivedPortion.IndexOf(" ", firstSpaceAfterTime + 1);
                if (firstSpaceAfterTime != -1)
                    receivedPortion = receivedPortion.Substring(0, firstSpaceAfterTime).Trim();

                DateTime receivedDateTime = DateTime.UtcNow;
                if (!DateTime.TryParse(receivedPortion, out receivedDateTime))
                    return false;

                receivedDateUtcOut = receivedDateTime.ToUniversalTime();
                return true;
            }
            catch
            {
                // Any exception from the string slicing counts as "no date" rather than failing
                // the whole entry.
                return false;
            }
        }
        #endregion

        #region Old archive file indexing
        /// <summary>
        /// Indexes all current archive files for migration to new one-archive directory structure.
        /// </summary>
        private void IndexArchiveFiles()
        {
            if (!Directory.Exists(currentPath))
                return;

            string[] tmpArchiveFolderPaths = Directory.GetDirectories(currentPath);
            foreach (string tmpArchiveFolderPath in tmpArchiveFolderPaths)
            {
                // Index folder
                bool wasIndexed = IndexCurrentFolder(tmpArchiveFolderPath);

                // Delete the folder if it was indexed
                if (wasIndexed)
                {
                    // Only folders that were migrated or had no index file are deleted.
                    try { Directory.Delete(tmpArchiveFolderPath, true); }
                    catch
                    {
                        // Ignore
                    }
                }
            }
        }

        /// <summary>
        /// Indexes current folder
        /// </summary>
        /// <param name="folderPath">Folder to index</param>
        /// <returns></returns>
        private bool IndexCurrentFolder(string folderPath)
        {
            string todayPart = DateTime.UtcNow.ToString("yyyy-MM-dd");
            int year = 0;
            int month = 0;
            int day = 0;
            DateTime datePart;

            // Exclude current day from indexing
            string folderName = GetFolderName(folderPath);
            // Today's folder is skipped because ArchiveMessage may still be writing to it. Both
            // use the same UTC yyyy-MM-dd name.
            if (folderName == todayPart)
                return false;

            // Get the log date parts for this folder
            string[] logDateParts = folderName.Split('-');
            // Only folders whose name parses as a date are migrated. This also keeps the "temp"
            // folder under Current from being treated as a day.
            if (logDateParts.Length != 3 || !int.TryParse(logDateParts[0], out year) || !int.TryParse(logDateParts[1], out month) || !int.TryParse(logDateParts[2], out day) || !DateTime.TryParse(folderName, out datePart))
                return false;

            // Get the index path
            string indexFilePath = MessageArchiveIndexFile.GetIndexFilePath(currentPath, datePart);
            // A day folder with no index file reports true, so IndexArchiveFiles deletes it along
            // with anything left inside.
            if (!File.Exists(indexFilePath))
                return true;

            //  Init temp folder
            string tempFolderPath = Path.Combine(currentPath, "temp");
            if (!Directory.Exists(tempFolderPath))
                Directory.CreateDirectory(tempFolderPath);

            // Get temp index file path
            string baseTempIndexFileName = Guid.NewGuid().ToString("N");
            string tempIndexFileName = string.Format("{0}.dat", baseTempIndexFileName);
            string tempIndexFilePath = Path.Combine(tempFolderPath, tempIndexFileName);

            // Zip and re-index folder
            string[] zipFilePaths = ZipAndReindexCurrentFolder(folderPath, indexFilePath, tempIndexFilePath);
            if (zipFilePaths.Length == 0)
                return false;
            foreach (string zipFilePath in zipFilePaths)
            {
                string zipFileName = Path.GetFileName(zipFilePath);
                string indexedZipFilePath = Path.Combine(IndexedPath, zipFileName);
                try
                {
                    // A zip that fails to move stays in temp and is removed when that folder is
                    // cleared.
                    File.Move(zipFilePath, indexedZipFilePath);
                }
                catch
                {
                    // Ignore
                }
            }

            // Combine index files
            string archiveIndexFileName = Path.GetFileName(indexFilePath);
            string archiveIndexIndexedFilePath = Path.Combine(IndexedPath, archiveIndexFileName);
            if (!File.Exists(archiveIndexIndexedFilePath))
            {
                File.Move(tempIndexFilePath, archiveIndexIndexedFilePath);
            }
            else
            {
                // Combine files
                string combinedIndexFilePath = CombineIndexFiles(tempIndexFilePath, archiveIndexIndexedFilePath);
                File.Delete(archiveIndexIndexedFilePath);
                File.Move(combinedIndexFilePath, archiveIndexIndexedFilePath);
            }

            // Delete index file
            File.Delete(indexFilePath);
            ClearFolder(tempFolderPath);
            return true;
        }

        /// <summary>
        /// Clears folder of all sub folders and their contents
        /// </summary>
        /// <param name="directoryPath">Path to directory to clear</param>
        private void ClearFolder(string directoryPath)
        {
            // Delete all files and folders in folder
            if (!Directory.Exists(directoryPath))
                return;
            string[] filePaths = Directory.GetFiles(directoryPath);
            string[] folderPaths = Directory.GetDirectories(directoryPath);

            foreach (string filePath in filePaths)
            {
                try { File.Delete(filePath); }
                catch
                {
                    // Ignore
                }
            }

            foreach (string subfolderPath in folderPaths)
            {
                try { Directory.Delete(subfolderPath, true); }
                catch
                {
                    // Ignore
                }
            }
        }

        private string[] ZipAndReindexCurrentFolder(string folderPath, string indexFilePath, string tempIndexFilePath)
        {
            // Init
            List<string> zipFilePaths = new List<string>();
            string tempFolderPath = Path.Combine(currentPath, "temp");
            if (!Directory.Exists(tempFolderPath))
                Directory.CreateDirectory(tempFolderPath);

            // Init zip output stream
            ZipOutputStream zipOutputStream = null;
            string baseZipFileName = GetFolderName(folderPath);
            int nextZipIndex = 1;
            long archivedBytes = 0;
            int archivedCount = 0;
            int bytesRead = 0;
            uint totalArchivedCount = 0;
            ZipEntry zipEntry = null;
            byte[] buffer = new byte[8192];
            ArchiveIndexFileEntryConfig archiveIndexRecord = null;

            try
            {
                try
                {
                    // Setup indexed folder
                    string nextZipFileName = string.Format("{0} [{1}].zip", baseZipFileName, nextZipIndex);
                    string indexedZipFilePath = Path.Combine(IndexedPath, nextZipFileName);
                    if (File.Exists(indexedZipFilePath))
                    {
                        nextZipFileName = GetUniqueFileName(new string[] { IndexedPath }, nextZipFileName);
                        indexedZipFilePath = Path.Combine(IndexedPath, nextZipFileName);
                    }
                    string zipFilePath = Path.Combine(tempFolderPath, nextZipFileName);
                    zipFilePaths.Add(zipFilePath);

                    // Init zip output stream
                    zipOutputStream = GetNewZipOutputStream(zipFilePath);

                    // Init for index
                    using (FileStream archiveIndexFileReadStream = File.OpenRead(indexFilePath))
                    using (BinaryReader br = new BinaryReader(archiveIndexFileReadStream, Encoding.UTF8))
                    using (FileStream tempIndexFileWriteStream = File.Open(tempIndexFilePath, FileMode.CreateNew, FileAccess.Write))
                    using (BinaryWriter bw = new BinaryWriter(tempIndexFileWriteStream, Encoding.UTF8))
                    {
                        // Read version and set to version 1 temp file
                        br.ReadUInt32();
                        // Index file layout is a 4-byte version, a 4-byte entry count, then
                        // entries. Version 1 is written now; the count is a placeholder rewritten
                        // once the real number of copied entries is known.
                        bw.Write(1);

                        // Read record count and write placeholder entry count to temp file (will be rewritten later)
                        uint entryCount = br.ReadUInt32();
                        bw.Write((uint)0);

                        // Process index entries
                        for (uint i = 0; i < entryCount; i++)
                        {
                            // Get archive index record info
                            if (!MessageArchiveIndexFile.TryReadNextEntry(br, out archiveIndexRecord))
                                break;
                            string fileName = archiveIndexRecord.messageFileName;
                            string messageFilePath = Path.Combine(folderPath, fileName);

                            // Check if eml file exists
                            if (File.Exists(messageFilePath))
                            {
                                // Open eml for reading
                                using (FileStream messageFileStream = File.OpenRead(messageFilePath))
                                {
                                    // Create new zip entry
                                    archivedCount++;
                                    zipEntry = new ZipEntry(fileName);
                                    zipOutputStream.PutNextEntry(zipEntry);

                                    // Write out file stream to zip entry
                                    bytesRead = messageFileStream.Read(buffer, 0, buffer.Length);
                                    while (bytesRead > 0)
                                    {
                                        archivedBytes += bytesRead;
                                        zipOutputStream.Write(buffer, 0, bytesRead);
                                        bytesRead = messageFileStream.Read(buffer, 0, buffer.Length);
                                    }
                                }

                                // Create new index record
                                archiveIndexRecord.archiveFileName = nextZipFileName;

                                MessageArchiveIndexFile.WriteEntryNoHeaderNoSeek(bw, archiveIndexRecord);

                                // Increment counter
                                totalArchivedCount++;

                                // Check for file limit
                                if (archivedBytes > SizeCutoff || archivedCount > 10000)
                                {
                                    // Reset counters
                                    archivedBytes = 0;
                                    archivedCount = 0;

                                    // Close current zip file and open a new one
                                    zipOutputStream.Finish();
                                    zipOutputStream.Close();
                                    nextZipIndex++;

                                    // Setup indexed folder
                                    nextZipFileName = string.Format("{0} [{1}].zip", baseZipFileName, nextZipIndex);
                                    indexedZipFilePath = Path.Combine(IndexedPath, nextZipFileName);
                                    if (File.Exists(indexedZipFilePath))
                                    {
                                        nextZipFileName = GetUniqueFileName(new string[] { IndexedPath }, nextZipFileName);
                                        indexedZipFilePath = Path.Combine(IndexedPath, nextZipFileName);
                                    }
                                    zipFilePath = Path.Combine(tempFolderPath, nextZipFileName);
                                    zipFilePaths.Add(zipFilePath);
                                    zipOutputStream = GetNewZipOutputStream(zipFilePath);
                                }
                            }
                        }

                        // Go back and rewrite entry count
                        bw.Seek(0, SeekOrigin.Begin);
                        bw.Write((uint)1);
                        bw.Write(totalArchivedCount);
                    }
                }
                catch
                {
                    // Do not return any zip files, and cancel archiving
                    return new string[] { };
                }
            }
            finally
            {
                // Cleanup zip output stream
                if (zipOutputStream != null)
                {
                    zipOutputStream.Finish();
                    zipOutputStream.Close();
                }
            }

            // Return zip file paths
            return zipFilePaths.ToArray();
        }
        #endregion

        #region Private helpers
        /// <summary>
        /// archiveFileName is left empty because the message is not yet in a zip.
        /// ZipAndReindexCurrentFolder fills it in. The received date is the archiving time.
        /// </summary>
        private ArchiveIndexFileEntryConfig GetArchiveIndexFileEntry(MimeReader mimeReader, DateTime receivedDateUtc, string returnPath, string fileName)
        {
            // Init archive index entry
            var archiveIndexEntry = new ArchiveIndexFileEntryConfig
            {
                archiveFileName = "",
                messageFileName = fileName,
                receivedDateUtc = receivedDateUtc,
                returnPath = returnPath,
                from = mimeReader.Header["from"] ?? "",
                to = mimeReader.Header["to"] ?? "",
                subject = mimeReader.Header["subject"] ?? ""
            };

            // Return result
            return archiveIndexEntry;
        }
        #endregion
    }
}
