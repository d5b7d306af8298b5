using System;
using System.Collections.Generic;

namespace EvbeDex.ActiveSync
{
    /// <summary>
    /// Folder lookups the commands share.
    /// </summary>
    public static class CommonOperations
    {
        /// <summary>
        /// The device's folder with that server id (compared without case); null when none.
        /// </summary>
        public static ActiveSyncFolder GetFolder(string serverId, List<ActiveSyncFolder> folders)
        {
            foreach (ActiveSyncFolder folder in folders)
                if (string.Equals(folder.ServerId, serverId, StringComparison.OrdinalIgnoreCase))
                    return folder;
            return null;
        }

        /// <summary>
        /// The device's first folder of that type; null when none.
        /// </summary>
        public static ActiveSyncFolder GetFolder(FolderType type, List<ActiveSyncFolder> folders)
        {
            foreach (ActiveSyncFolder folder in folders)
                if (folder.Type == type)
                    return folder;
            return null;
        }

        /// <summary>
        /// The kind of items a folder holds: every mail folder is UserCreatedMail, every calendar
        /// UserCreatedMailCalendar, every contacts folder UserCreatedMailContacts, every tasks
        /// folder UserCreatedMailTasks, every notes folder Notes.
        /// </summary>
        public static FolderType GetSimpleFolderType(ActiveSyncFolder folder)
        {
            switch (folder.Type)
            {
                case FolderType.UserMailInbox:
                case FolderType.UserMailDrafts:
                case FolderType.UserMailDelete:
                case FolderType.UserMailSent:
                case FolderType.UserCreatedMail:
                    return FolderType.UserCreatedMail;
                case FolderType.UserCalendar:
                    return FolderType.UserCreatedMailCalendar;
                case FolderType.UserContact:
                    return FolderType.UserCreatedMailContacts;
                case FolderType.UserTasks:
                    return FolderType.UserCreatedMailTasks;
                case FolderType.UserNotes:
                    return FolderType.Notes;
                default:
                    return folder.Type;
            }
        }
    }
}
