using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;
using EvbeDex.ZallaLio.MailStore;
using ZallaLio.Config.FileStorage;
using FileSenderBasedOnStream = RenbeRix.HelperClasses.FileStorage.FileSenderBasedOnStream;

namespace EvbeDex.ZallaLio.Remoting
{
    /// <summary>
    /// The users' file storage: the files under the domain's UserFiles/USER folder (where
    /// FileReceiver writes uploads). A file's id is made from its path below that folder, so it
    /// stays while the file keeps its place; what is published for download by link (until when,
    /// with which password) is kept beside the folder in USER.filestore.xml.
    /// </summary>
    public partial class Mail
    {
        private static readonly object storageLock = new object();

        public FileStoreData GetFileStore(string sessionStr, string domainName, string userName)
        {
            CheckSession(sessionStr);
            string root = StorageRoot(domainName, userName);
            Directory.CreateDirectory(root);
            lock (storageLock)
            {
                Dictionary<string, XElement> meta = StorageReadMeta(root);
                FileStoreData store = new FileStoreData();
                store.RootFolder = StorageFolder(root, root, "", null, meta);
                return store;
            }
        }

        /// <summary>
        /// The files of the folder, or null when it isn't there.
        /// </summary>
        public List<StoredFileData> GetStoredFilesInFolder(string sessionStr, string domainName, string userName, string folderPath)
        {
            CheckSession(sessionStr);
            string root = StorageRoot(domainName, userName);
            string dir = StorageDir(root, folderPath);
            if (!Directory.Exists(dir))
                return null;
            lock (storageLock)
                return StorageFiles(root, dir, StorageReadMeta(root));
        }

        public StoredFileData GetStoredFileInFolder(string sessionStr, string domainName, string userName, string folderPath, Guid guid)
        {
            List<StoredFileData> files = GetStoredFilesInFolder(sessionStr, domainName, userName, folderPath);
            return files == null ? null : files.Find(f => f.ID == guid);
        }

        public void DeleteStoredFiles(string sessionStr, string domainName, string userName, string folderPath, List<Guid> filesToDelete)
        {
            CheckSession(sessionStr);
            string root = StorageRoot(domainName, userName);
            lock (storageLock)
            {
                Dictionary<string, XElement> meta = StorageReadMeta(root);
                foreach (string file in StorageFindFiles(root, folderPath, filesToDelete))
                {
                    File.Delete(file);
                    meta.Remove(StorageRelative(root, file));
                }
                StorageWriteMeta(root, meta);
            }
        }

        /// <summary>
        /// Sets the file's publishing (published, until when, password) from fileData.
        /// </summary>
        public void UpdateStoredFile(string sessionStr, string domainName, string userName, string folderPath, Guid fileId, StoredFileData fileData)
        {
            CheckSession(sessionStr);
            string root = StorageRoot(domainName, userName);
            lock (storageLock)
            {
                string file = StorageFindFile(root, folderPath, fileId);
                Dictionary<string, XElement> meta = StorageReadMeta(root);
                meta[StorageRelative(root, file)] = StorageMeta(StorageRelative(root, file), fileData);
                StorageWriteMeta(root, meta);
            }
        }

        /// <summary>
        /// Renames the file within its folder (an IOException when the name is taken) and sets its
        /// publishing from fileData.
        /// </summary>
        public void RenameStoredFile(string sessionStr, string domainName, string userName, string folderPath, Guid fileId, StoredFileData fileData, string newName)
        {
            CheckSession(sessionStr);
            string root = StorageRoot(domainName, userName);
            lock (storageLock)
            {
                string file = StorageFindFile(root, folderPath, fileId);
                string target = Path.Combine(Path.GetDirectoryName(file), newName);
                if (!string.Equals(file, target, StringComparison.Ordinal))
                    File.Move(file, target);
                Dictionary<string, XElement> meta = StorageReadMeta(root);
                meta.Remove(StorageRelative(root, file));
                meta[StorageRelative(root, target)] = StorageMeta(StorageRelative(root, target), fileData);
                StorageWriteMeta(root, meta);
            }
        }

        /// <summary>
        /// Moves the folder into newParentPath under newName (both may stay as they were).
        /// </summary>
        public void RenameStorageFolder(string sessionStr, string domainName, string userName, string folderPath, string newName, string newParentPath)
        {
            CheckSession(sessionStr);
            string root = StorageRoot(domainName, userName);
            lock (storageLock)
            {
                string dir = StorageDir(root, folderPath);
                if (!Directory.Exists(dir))
                    throw new DirectoryNotFoundException("The folder does not exist: " + folderPath);
                string target = Path.Combine(StorageDir(root, newParentPath), newName);
                if (string.Equals(dir.TrimEnd(Path.DirectorySeparatorChar), target, StringComparison.Ordinal))
                    return;
                if (Directory.Exists(target))
                    throw new DirectoryAlreadyExistsException("The folder already exists: " + newName);
                Directory.Move(dir, target);
                StorageMovePrefix(root, StorageRelative(root, dir), StorageRelative(root, target));
            }
        }

        public void AddStorageFolder(string sessionStr, string domainName, string userName, string containingFolderPath, string newFolderName)
        {
            CheckSession(sessionStr);
            string dir = Path.Combine(StorageDir(StorageRoot(domainName, userName), containingFolderPath), newFolderName);
            if (Directory.Exists(dir))
                throw new DirectoryAlreadyExistsException("The folder already exists: " + newFolderName);
            Directory.CreateDirectory(dir);
        }

        public void DeleteStorageFolder(string sessionStr, string domainName, string userName, string folderToDeletePath)
        {
            CheckSession(sessionStr);
            string root = StorageRoot(domainName, userName);
            lock (storageLock)
            {
                string dir = StorageDir(root, folderToDeletePath);
                if (Directory.Exists(dir))
                    Directory.Delete(dir, true);
                StorageMovePrefix(root, StorageRelative(root, dir), null);
            }
        }

        /// <summary>
        /// Moves the files into the destination folder; their publishing goes with them.
        /// </summary>
        public void MoveStorageFiles(string sessionStr, string domainName, string userName, string currentPath, List<Guid> fileIds, string destinationFolder)
        {
            CheckSession(sessionStr);
            string root = StorageRoot(domainName, userName);
            lock (storageLock)
            {
                string destination = StorageDir(root, destinationFolder);
                Directory.CreateDirectory(destination);
                Dictionary<string, XElement> meta = StorageReadMeta(root);
                foreach (string file in StorageFindFiles(root, currentPath, fileIds))
                {
                    string target = Path.Combine(destination, Path.GetFileName(file));
                    File.Move(file, target);
                    XElement entry;
                    if (meta.TryGetValue(StorageRelative(root, file), out entry))
                    {
                        meta.Remove(StorageRelative(root, file));
                        entry.SetAttributeValue("path", StorageRelative(root, target));
                        meta[StorageRelative(root, target)] = entry;
                    }
                }
                StorageWriteMeta(root, meta);
            }
        }

        /// <summary>
        /// One file as it is; several zipped together (the zip goes when the sender is disposed).
        /// Null when none of the files is there.
        /// </summary>
        public FileSenderBasedOnStream GetStoredFileSender(string sessionStr, string domainName, string userName, string currentPath, List<Guid> filesToDownload)
        {
            CheckSession(sessionStr);
            List<string> files = StorageFindFiles(StorageRoot(domainName, userName), currentPath, filesToDownload);
            if (files.Count == 0)
                return null;
            if (files.Count == 1)
                return StorageSender(files[0]);
            string directory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MailProcessing");
            Directory.CreateDirectory(directory);
            string zipPath = Path.Combine(directory, Guid.NewGuid().ToString("N") + ".zip");
            EvbeDex.ZallaLio.MailStore.Zip.ZipHelper.ZipFiles(files, zipPath);
            FileStream stream = File.OpenRead(zipPath);
            return new FileSenderBasedOnStream(stream, stream.Length, zipPath, "files.zip", true);
        }

        /// <summary>
        /// For a download link (no login): NotFound unless the user and the file are there and the
        /// file is published now;
        /// PasswordRequired (with the password) when the link has one.
        /// </summary>
        public PublicFileStatus IsPublicFile(string userName, string domainName, Guid fileId)
        {
            PublicFileStatus status = new PublicFileStatus();
            StoredFileData file = StoragePublished(userName, domainName, fileId);
            if (file == null)
            {
                status.Status = FileStatus.NotFound;
                return status;
            }
            status.FileName = file.FileName;
            status.Expiration = file.PublishedUntil;
            if (string.IsNullOrEmpty(file.Password))
                status.Status = FileStatus.AccessAllowed;
            else
            {
                status.Status = FileStatus.PasswordRequired;
                status.PasswordIfApplicable = file.Password;
            }
            return status;
        }

        /// <summary>
        /// The published file for a download link, or null (not published now, wrong password).
        /// </summary>
        public FileSenderBasedOnStream GetPubliclyStoredFileSender(string userName, string domainName, Guid fileId, string password)
        {
            StoredFileData file = StoragePublished(userName, domainName, fileId);
            if (file == null || (!string.IsNullOrEmpty(file.Password) && file.Password != password))
                return null;
            string root = StorageRoot(domainName, userName);
            return StorageSender(StorageFindFile(root, null, fileId));
        }

        public double GetFileStoreSizeInKb(string sessionStr, string domainName, string userName)
        {
            CheckSession(sessionStr);
            string root = StorageRoot(domainName, userName);
            if (!Directory.Exists(root))
                return 0;
            return Directory.GetFiles(root, "*", SearchOption.AllDirectories).Sum(f => new FileInfo(f).Length) / 1024.0;
        }

        private static string StorageRoot(string domainName, string userName)
        {
            Domain domain;
            User user;
            if (!mailman.GetDomain(domainName, out domain) || !domain.GetUser(userName, out user))
                throw new ArgumentException("User not found: " + userName + "@" + domainName);
            return domain.GetUserFileStorageDirectory(userName);
        }

        private static string StorageDir(string root, string folderPath)
        {
            string dir = root;
            foreach (string part in (folderPath ?? "").Split(new char[] { '/', '\\' }, StringSplitOptions.RemoveEmptyEntries))
                // The pages name the root "root folder" (frmPopupLinkFileFromStorage).
                if (dir != root || !string.Equals(part, "root folder", StringComparison.OrdinalIgnoreCase))
                    dir = Path.Combine(dir, part);
            return dir;
        }

        /// <summary>
        /// The path below the storage folder, '/' between the levels.
        /// </summary>
        private static string StorageRelative(string root, string path)
        {
            return path.Substring(root.Length).Trim(Path.DirectorySeparatorChar).Replace(Path.DirectorySeparatorChar, '/');
        }

        private static Guid StorageId(string relativePath)
        {
            using (MD5 md5 = MD5.Create())
                return new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(relativePath.ToLowerInvariant())));
        }

        private static StoredFolderData StorageFolder(string root, string dir, string name, StoredFolderData parent, Dictionary<string, XElement> meta)
        {
            StoredFolderData folder = new StoredFolderData { Name = name, Parent = parent };
            folder.Files = StorageFiles(root, dir, meta);
            foreach (string sub in Directory.GetDirectories(dir).OrderBy(d => d, StringComparer.OrdinalIgnoreCase))
                folder.Subfolders.Add(StorageFolder(root, sub, Path.GetFileName(sub), folder, meta));
            return folder;
        }

        private static List<StoredFileData> StorageFiles(string root, string dir, Dictionary<string, XElement> meta)
        {
            List<StoredFileData> files = new List<StoredFileData>();
            foreach (string path in Directory.GetFiles(dir).OrderBy(f => f, StringComparer.OrdinalIgnoreCase))
            {
                FileInfo info = new FileInfo(path);
                string relative = StorageRelative(root, path);
                StoredFileData file = new StoredFileData { ID = StorageId(relative), FileName = info.Name, Size = info.Length, DateAdded = info.CreationTimeUtc };
                XElement entry;
                if (meta.TryGetValue(relative, out entry))
                {
                    file.Published = (bool)entry.Attribute("published");
                    file.PublishedUntil = entry.Attribute("until") == null ? (DateTime?)null : (DateTime)entry.Attribute("until");
                    file.Password = (string)entry.Attribute("password") ?? string.Empty;
                }
                files.Add(file);
            }
            return files;
        }

        /// <summary>
        /// The files with those ids in the folder, or (folderPath null) anywhere in the storage.
        /// </summary>
        private static List<string> StorageFindFiles(string root, string folderPath, List<Guid> ids)
        {
            List<string> found = new List<string>();
            string dir = StorageDir(root, folderPath);
            if (!Directory.Exists(dir))
                return found;
            foreach (string path in Directory.GetFiles(dir, "*", folderPath == null ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly))
                if (ids.Contains(StorageId(StorageRelative(root, path))))
                    found.Add(path);
            return found;
        }

        private static string StorageFindFile(string root, string folderPath, Guid id)
        {
            List<string> found = StorageFindFiles(root, folderPath, new List<Guid> { id });
            if (found.Count == 0)
                throw new FileNotFoundException("The stored file does not exist: " + id);
            return found[0];
        }

        private static StoredFileData StoragePublished(string userName, string domainName, Guid fileId)
        {
            Domain domain;
            User user;
            if (!mailman.GetDomain(domainName, out domain) || !domain.GetUser(userName, out user))
                return null;
            string root = domain.GetUserFileStorageDirectory(userName);
            lock (storageLock)
            {
                List<string> found = StorageFindFiles(root, null, new List<Guid> { fileId });
                if (found.Count == 0)
                    return null;
                StoredFileData file = StorageFiles(root, Path.GetDirectoryName(found[0]), StorageReadMeta(root)).Find(f => f.ID == fileId);
                if (file == null || !file.Published || (file.PublishedUntil != null && file.PublishedUntil <= DateTime.Now))
                    return null;
                return file;
            }
        }

        private static FileSenderBasedOnStream StorageSender(string path)
        {
            FileStream stream = File.OpenRead(path);
            return new FileSenderBasedOnStream(stream, stream.Length, path, Path.GetFileName(path), false);
        }

        private static XElement StorageMeta(string relative, StoredFileData data)
        {
            XElement entry = new XElement("file", new XAttribute("path", relative), new XAttribute("published", data.Published));
            if (data.PublishedUntil != null)
                entry.SetAttributeValue("until", data.PublishedUntil.Value);
            if (!string.IsNullOrEmpty(data.Password))
                entry.SetAttributeValue("password", data.Password);
            return entry;
        }

        private static string StorageMetaPath(string root)
        {
            return root.TrimEnd(Path.DirectorySeparatorChar) + ".filestore.xml";
        }

        private static Dictionary<string, XElement> StorageReadMeta(string root)
        {
            Dictionary<string, XElement> meta = new Dictionary<string, XElement>(StringComparer.OrdinalIgnoreCase);
            if (File.Exists(StorageMetaPath(root)))
                foreach (XElement entry in XDocument.Load(StorageMetaPath(root)).Root.Elements("file"))
                    meta[(string)entry.Attribute("path")] = entry;
            return meta;
        }

        private static void StorageWriteMeta(string root, Dictionary<string, XElement> meta)
        {
            new XDocument(new XElement("fileStore", meta.Values.Select(e => new XElement(e)))).Save(StorageMetaPath(root));
        }

        /// <summary>
        /// Gives the entries under the old folder path the new one (newPrefix null: drops them).
        /// </summary>
        private static void StorageMovePrefix(string root, string oldPrefix, string newPrefix)
        {
            Dictionary<string, XElement> meta = StorageReadMeta(root);
            foreach (string relative in meta.Keys.ToList())
            {
                if (!relative.StartsWith(oldPrefix + "/", StringComparison.OrdinalIgnoreCase))
                    continue;
                XElement entry = meta[relative];
                meta.Remove(relative);
                if (newPrefix == null)
                    continue;
                string moved = newPrefix + relative.Substring(oldPrefix.Length);
                entry.SetAttributeValue("path", moved);
                meta[moved] = entry;
            }
            StorageWriteMeta(root, meta);
        }
    }
}
