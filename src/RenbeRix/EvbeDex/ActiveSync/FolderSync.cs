/*
 * Computes the folder-hierarchy changes a client must apply. Execute checks the client's SyncKey,
 * builds the server's current folder list, diffs it against a baseline to fill Changes with adds,
 * updates and deletes, and then stores the new list and a fresh key on Handler.Device. The
 * baseline is empty for key "0", the device's stored list for the current key, or a list cached in
 * ActiveSyncHandler when the client presents that cache's key. ServerIds and per-folder sync keys
 * are reused from the device list by type and path, so unchanged folders keep their identities
 * across syncs. ToXml writes the status and, on success, the change list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using RenbeRix.HelperClasses;
using EvbeDex.ZallaLio.Remoting;
using ZallaLio.RemoteInterface.DataClasses;
using RemoteWrapper = RenbeRix.HelperClasses.RemoteWrapper;

namespace EvbeDex.ActiveSync
{
    public class FolderSync : CommandBase
    {
        #region fields

        /// <summary>
        /// Filled by CalculateChanges and cleared on each failure path.
        /// </summary>
        public List<FolderChange> Changes = new List<FolderChange>();

        public FolderSyncStatus Status;

        /// <summary>
        /// Holds the client's key on input and the newly generated key after success.
        /// </summary>
        public string SyncKey;

        #endregion fields

        #region methods

        public override bool SaveLastRequest()
        {
            return true;
        }
        /// <summary>
        /// This command never waits, so a push has nothing to answer.
        /// </summary>
        public override void ExecuteAsyncResponse(PingResponse pr)
        {
        }

        public override void Execute()
        {
            // The device's folder list and key are assigned only after the changes are computed.
            // An exception before that point, including one from the server folder listing, leaves
            // them as they were and ends in SomeOtherError with no changes.
            try
            {
                // Stays true when the baseline comes from the device itself (key "0" or the
                // current key); only then is the device's outgoing list cached below. It becomes
                // false when the baseline comes from the cache.
                var usesCachedItem = true;
                List<ActiveSyncFolder> oldFolders = null;
                // A key that is neither "0" nor the current device key is accepted only if it
                // equals the SyncGuid of the cached folder sync for this user.
                if (SyncKey != "0" && SyncKey != Handler.Device.FolderSyncKey)
                {
                    // Failures while logging are swallowed, so they cannot change the result of
                    // the sync.
                    try
                    {
                        RemoteWrapper.AddActiveSyncLog(Handler.User, Handler.User.EmailAddress, Handler.Context.GetHashCode().ToString(),
                            String.Format("Folder sync mismatch: Current Device Key {0} + Current Sync Key on Server {1}",
                            SyncKey, Handler.Device.FolderSyncKey) + "\r\n\r\n", 1000);
                    }
                    catch { }
                    var oldFoldersItem = ActiveSyncHandler.GetCachedFolderSync(Handler.User.EmailAddress);
                    // If there is no cache entry, or the entry belongs to a different key, the
                    // request ends with SyncKeyBad and an empty change list.
                    if (oldFoldersItem == null || oldFoldersItem.SyncGuid != SyncKey)
                    {
                        RemoteWrapper.AddActiveSyncLog(Handler.User, Handler.User.EmailAddress, Handler.Context.GetHashCode().ToString(),
                            "*** No Cached Sync Found For User ***", 1000);
                        Status = FolderSyncStatus.SyncKeyBad;
                        Changes.Clear();
                        return;
                    }
                    else
                    {
                        usesCachedItem = false;
                        RemoteWrapper.AddActiveSyncLog(Handler.User, Handler.User.EmailAddress, Handler.Context.GetHashCode().ToString(),
                            "Cached Sync found with key of " + oldFoldersItem.SyncGuid + "\r\n\r\n", 1000);
                        // The cached folder list becomes the baseline, so the diff covers
                        // everything since that older key.
                        oldFolders = oldFoldersItem.folders;
                    }
                }

                List<ActiveSyncFolder> currentFolders;

                // When oldFolders is null, CalculateChanges chooses the baseline itself: empty for
                // "0", otherwise the device list.
                CalculateChanges(SyncKey == "0", out currentFolders, oldFolders);

                // After a normal incremental sync, the device's current list and key are cached
                // under the user's address before being replaced. A later request carrying that
                // key can then be diffed from the cache. Nothing is cached for a "0" sync or for a
                // sync that was itself served from the cache.
                if (SyncKey != "0")
                {
                    if (usesCachedItem)
                    {
                        ActiveSyncHandler.AddFolderSyncCach(Handler.User.EmailAddress, Handler.Device.Folders, Handler.Device.FolderSyncKey);
                    }
                }

                // The computed list replaces the device's list wholesale, along with the ServerIds
                // and keys that were reused from it.
                Handler.Device.Folders = currentFolders;

                Handler.Device.FolderSyncKey = SyncKey = Guid.NewGuid().ToString("n");
                this.Status = FolderSyncStatus.Success;
            }
            catch
            {
                Changes.Clear();
                Status = FolderSyncStatus.SomeOtherError;
            }
        }

        /// <summary>
        /// Matches folders by ServerId. Each current folder found in the baseline is removed from
        /// the baseline and inherits that entry's SyncKey. Unmatched current folders become Add,
        /// and matched ones whose DisplayName or Path differ become Change. Whatever remains in the
        /// baseline becomes Delete. Example: baseline {A, B} against current {A renamed, C} gives
        /// Change A, Add C and Delete B.
        /// </summary>
        private void CalculateChanges(bool initial, out List<ActiveSyncFolder> currentFolders, List<ActiveSyncFolder> previousFolders = null)
        {
            currentFolders = GetCurrentFolderList();
            if (previousFolders == null)
            {
                // The device list is copied because matched entries are removed from
                // previousFolders during the diff.
                previousFolders = initial ? new List<ActiveSyncFolder>() : new List<ActiveSyncFolder>(Handler.Device.Folders);
            }

            foreach (var folder in currentFolders)
            {
                // isNew becomes true when a baseline entry with the same ServerId exists; an Add
                // is recorded only when it stays false.
                bool isNew = false;
                ActiveSyncFolder oldFolder = null;
                foreach (var oldFolder2 in previousFolders)
                {
                    if (oldFolder2.ServerId == folder.ServerId)
                    {
                        isNew = true;
                        oldFolder = oldFolder2;
                        // The loop breaks right after Remove, so enumeration never continues over
                        // the modified list.
                        previousFolders.Remove(oldFolder2);
                        // Carrying the old per-folder key over keeps each folder's content sync
                        // state unchanged across hierarchy syncs.
                        folder.SyncKey = oldFolder2.SyncKey;
                        break;
                    }
                }

                if (!isNew)
                {
                    Changes.Add(new FolderChange()
                    {
                        Folder = folder,
                        Type = FolderChangeType.Add
                    });
                }
                else if (oldFolder.DisplayName != folder.DisplayName || oldFolder.Path != folder.Path)
                {
                    Changes.Add(new FolderChange()
                    {
                        Folder = folder,
                        Type = FolderChangeType.Change
                    });
                }
            }

            // Baseline entries still unmatched here have no current counterpart and are reported
            // as deletes.
            foreach (var oldFolder in previousFolders)
            {
                Changes.Add(new FolderChange()
                {
                    Folder = oldFolder,
                    Type = FolderChangeType.Delete
                });
            }
        }

        /// <summary>
        /// Builds the full current list: optional Calendar, Contacts and Tasks entries at path "\"
        /// depending on domain settings, followed by every mail folder from the server listing,
        /// walked recursively.
        /// </summary>
        private List<ActiveSyncFolder> GetCurrentFolderList()
        {
            var result = new List<ActiveSyncFolder>();

            if (Handler.DomainSettings.showCalendar)
            {
                // The three non-mail folders all share path "\", so GetSyncKey and GetServerId
                // tell them apart by type alone.
                result.Add(new ActiveSyncFolder()
                {
                    SyncKey = GetSyncKey(FolderType.UserCreatedMailCalendar, "\\"),
                    DisplayName = "Calendar",
                    ParentId = "0",
                    ServerId = GetServerId(FolderType.UserCreatedMailCalendar, "\\"),
                    Type = FolderType.UserCreatedMailCalendar,
                    Path = "\\"
                });
            }
            
            if (Handler.DomainSettings.showContacts)
            {
                result.Add(new ActiveSyncFolder()
                {
                    SyncKey = GetSyncKey(FolderType.UserCreatedMailContacts, "\\"),
                    DisplayName = "Contacts",
                    ParentId = "0",
                    ServerId = GetServerId(FolderType.UserCreatedMailContacts, "\\"),
                    Type = FolderType.UserCreatedMailContacts,
                    Path = "\\"
                });
            }
            
            if (Handler.DomainSettings.showTasks)
            {
                result.Add(new ActiveSyncFolder()
                {
                    SyncKey = GetSyncKey(FolderType.UserCreatedMailTasks, "\\"),
                    DisplayName = "Tasks",
                    ParentId = "0",
                    ServerId = GetServerId(FolderType.UserCreatedMailTasks, "\\"),
                    Type = FolderType.UserCreatedMailTasks,
                    Path = "\\"
                });
            }

            var folders = RemoteWrapper.ListFoldersRecursively(Handler.User, Handler.User.EmailAddress);
            // Only the top level of the returned array is searched for "deleted items".
            if (folders.FirstOrDefault(f => f.Name.EqualsInvariant("deleted items")) == null)
            {
                // hackish(ish?) way to make sure we have a deleted items folder
                RemoteWrapper.AddFolder(Handler.User, Handler.User.EmailAddress, "Deleted Items", false);
                // The listing is fetched again so that the newly created folder appears in the
                // result with the name the server reports.
                folders = RemoteWrapper.ListFoldersRecursively(Handler.User, Handler.User.EmailAddress);
            }

            // Top-level folders get ParentId "0" and build their paths from "\".
            RecursiveAddFolder(folders, "0", "\\", ref result);
            return result;
        }

        /// <summary>
        /// Walks depth-first and appends each folder before its subfolders, so parents always
        /// precede their children in the list and in the Add changes. Example: "Inbox" with child
        /// "Clients" yields "\Inbox\" of type UserMailInbox, then "\Inbox\Clients\" whose ParentId
        /// is Inbox's ServerId.
        /// </summary>
        private void RecursiveAddFolder(Folder[] folderList, string parentFolderId, string parentPath, ref List<ActiveSyncFolder> currentFolders)
        {
            foreach (var folder in folderList)
            {
                var path = parentPath + folder.Name + '\\';
                var type = FolderType.UserCreatedMail;

                // Only these four top-level paths get a special type. Every other folder,
                // including one named "Junk E-mail", is UserCreatedMail.
                if (path.EqualsInvariant("\\inbox\\"))
                    type = FolderType.UserMailInbox;
                else if (path.EqualsInvariant("\\sent items\\"))
                    type = FolderType.UserMailSent;
                else if (path.EqualsInvariant("\\deleted items\\"))
                    type = FolderType.UserMailDelete;
                else if (path.EqualsInvariant("\\drafts\\"))
                    type = FolderType.UserMailDrafts;

                var serverId = GetServerId(type, path);
                var syncKey = GetSyncKey(type, path);

                currentFolders.Add(new ActiveSyncFolder()
                {
                    SyncKey = syncKey,
                    DisplayName = EvbeDex.Common.Text.FolderNameTranslater.UnTranslate(folder.Name),
                    ServerId = serverId,
                    Type = type,
                    ParentId = parentFolderId,
                    Path = path
                });

                // Each child gets this folder's ServerId as its ParentId and this folder's path as
                // its prefix.
                if (folder.SubFolders.Length > 0)
                    RecursiveAddFolder(folder.SubFolders, serverId, path, ref currentFolders);
            }
        }

        /// <summary>
        /// Reuses the stored key of the device folder with the same type and path, and gives a
        /// folder not seen before a fresh GUID. Because type is part of the match, a folder whose
        /// type changes also gets a new key.
        /// </summary>
        private string GetSyncKey(FolderType type, string path)
        {
            foreach (var folder in Handler.Device.Folders)
            {
                if (folder.Type == type && path.EqualsInvariant(folder.Path))
                    return folder.SyncKey;
            }
            return Guid.NewGuid().ToString("n");
        }
        /// <summary>
        /// Reuses a stored ServerId by type and path. Otherwise, Contacts, Calendar and Tasks ask
        /// the server for their existing ids. Any other type, or a lookup that returns no value,
        /// gets a fresh GUID, and the diff then sees that folder as one delete plus one add.
        /// </summary>
        private string GetServerId(FolderType type, string path)
        {
            foreach (var folder in Handler.Device.Folders)
            {
                if (folder.Type == type && path.EqualsInvariant(folder.Path))
                    return folder.ServerId;
            }
            if (type == FolderType.UserCreatedMailContacts)
            {
                var contactsServerID = RemoteWrapper.GetAddressBookID(Handler.User, Handler.User.EmailAddress);
                if (contactsServerID.HasValue())
                {
                    return contactsServerID;
                }
            }

            if (type == FolderType.UserCreatedMailCalendar)
            {
                var calendarServerId = RemoteWrapper.GetCalendarID(Handler.User, Handler.User.domain, Handler.User.userName, "");
                if (calendarServerId.HasValue())
                {
                    return calendarServerId;
                }
            }

            if (type == FolderType.UserCreatedMailTasks)
            {
                var calendarServerId = RemoteWrapper.GetTaskListID(Handler.User, Handler.User.domain, Handler.User.userName, "");
                if (calendarServerId.HasValue())
                {
                    return calendarServerId;
                }
            }

            return Guid.NewGuid().ToString("n");
        }

        /// <summary>
        /// Reads only SyncKey. A missing SyncKey element leaves it null, so Execute treats it as
        /// neither "0" nor the current key.
        /// </summary>
        public static FolderSync FromXml(XmlTextReader reader, string elementName)
        {
            FolderSync result = new FolderSync();

            string currentTag = "";
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement)
                {
                    if (reader.Name.EqualsInvariant(elementName))
                        break;
                }
                else if (reader.NodeType == XmlNodeType.Element)
                {
                    currentTag = reader.Name;
                }
                else if (reader.NodeType == XmlNodeType.Text)
                {
                    switch (currentTag.ToLowerInvariant())
                    {
                        case "synckey": result.SyncKey = reader.Value; break;
                    }
                }
            }

            return result;
        }

        public override void ToXml(XmlTextWriter writer)
        {
            writer.WriteStartElement("FolderSync", "FolderHierarchy");

            writer.WriteElementString("Status", "FolderHierarchy", ((int)Status).ToString());

            // Changes are written only on success, with Count before the entries.
            if (Status == FolderSyncStatus.Success)
            {
                writer.WriteElementString("SyncKey", "FolderHierarchy", this.SyncKey);
                writer.WriteStartElement("Changes", "FolderHierarchy");
                writer.WriteElementString("Count", "FolderHierarchy", Changes.Count.ToString());

                foreach (var change in Changes)
                {
                    switch (change.Type)
                    {
                        // Add and Update carry the full folder data, while Delete carries only the
                        // ServerId.
                        case FolderChangeType.Add:
                            writer.WriteStartElement("Add", "FolderHierarchy");
                            writer.WriteElementString("ServerId", "FolderHierarchy", change.Folder.ServerId);
                            writer.WriteElementString("ParentId", "FolderHierarchy", change.Folder.ParentId);
                            writer.WriteElementString("DisplayName", "FolderHierarchy", change.Folder.DisplayName);
                            writer.WriteElementString("Type", "FolderHierarchy", ((int)change.Folder.Type).ToString());
                            writer.WriteEndElement();
                            break;
                        case FolderChangeType.Change:
                            writer.WriteStartElement("Update", "FolderHierarchy");
                            writer.WriteElementString("ServerId", "FolderHierarchy", change.Folder.ServerId);
                            writer.WriteElementString("ParentId", "FolderHierarchy", change.Folder.ParentId);
                            writer.WriteElementString("DisplayName", "FolderHierarchy", change.Folder.DisplayName);
                            writer.WriteElementString("Type", "FolderHierarchy", ((int)change.Folder.Type).ToString());
                            writer.WriteEndElement();
                            break;
                        case FolderChangeType.Delete:
                            writer.WriteStartElement("Delete", "FolderHierarchy");
                            writer.WriteElementString("ServerId", "FolderHierarchy", change.Folder.ServerId);
                            writer.WriteEndElement();
                            break;
                    }
                }

                writer.WriteEndElement();
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// Wraps the base class's provisioning output in a FolderSync element.
        /// </summary>
        public override void ProvisionResponse(XmlTextWriter writer)
        {
            writer.WriteStartElement("FolderSync", "FolderHierarchy");
            base.ProvisionResponse(writer);
            writer.WriteEndElement();
        }

        #endregion methods
    }
}
