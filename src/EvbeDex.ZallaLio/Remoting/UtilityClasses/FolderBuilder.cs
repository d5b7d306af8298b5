/*
 * Turns a mailbox manager's flat mailbox names, whose segments are split on a separator character,
 * into a tree of Folder objects. BuildFolderList sorts the names and passes each one's split path
 * to AddToFolderList. That method descends one segment per recursion, reusing a matching folder or
 * creating one with Build. Roots accumulate in the instance's rootFolderList, so a second call on
 * the same instance adds to the roots from the first.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using EvbeDex.ZallaLio.MailStore;
using ZallaLio.RemoteInterface.DataClasses;

namespace EvbeDex.ZallaLio.Remoting.UtilityClasses {
    #region FolderBuilder
    internal class FolderBuilder {
        private string[] folderStringList = new string[0];
        private ArrayList rootFolderList = new ArrayList();

        public FolderBuilder() {
        }

        public Folder[] BuildFolderList(MailboxManager mm, char dirsep) {
            List<MailboxInfo> mailboxNames = new List<MailboxInfo>(mm.MailboxNames);
            mailboxNames.Sort();

            // add it to the tree
            string[] folderSplit;
            foreach (MailboxInfo mb in mailboxNames) {
                // The name is trimmed and then split, so with '/' the name "Inbox/Work" becomes
                // ["Inbox", "Work"]. A doubled separator leaves an empty segment in the array.
                folderSplit = mb.name.Trim().Split(dirsep);

                AddToFolderList(mm, null, mb, folderSplit, dirsep);
            }

            return (Folder[])this.rootFolderList.ToArray(typeof(Folder));
        }

        /// <summary>
        /// Root folders are matched case-insensitively through GetRootFolder, and child folders
        /// through the parent's GetSubFolder. Any folder created along the path is built from the
        /// mailbox of the full name, so an intermediate folder made here carries that mailbox's
        /// counts, not its own.
        /// </summary>
        private void AddToFolderList(MailboxManager mm, Folder parentFolder, MailboxInfo mailbox, string[] folderSplit, char dirsep) {
            if (folderSplit.Length == 0)
                return;

            Mailbox mb = mm.GetMailbox(mailbox.name);
            string folderName = folderSplit[0].Trim();

            Folder newFolder = null;
            if (parentFolder == null) {
                newFolder = GetRootFolder(folderName);
                if (newFolder == null) {
                    newFolder = Build(folderName, mb);
                    rootFolderList.Add(newFolder);
                }
            }
            else {
                newFolder = parentFolder.GetSubFolder(folderName);
                if (newFolder == null) {
                    newFolder = parentFolder.AddSubFolder(Build(folderName, mb));
                }
            }

            // Drops the first segment and recurses under the folder just found or made, so ["A",
            // "B", "C"] continues as ["B", "C"] beneath A.
            if (folderSplit.Length > 1) {
                // make new array
                string[] newFolderList = new string[folderSplit.Length - 1];
                for (int i = 1; i < folderSplit.Length; i++) {
                    newFolderList[i - 1] = folderSplit[i];
                }

                // recurse
                AddToFolderList(mm, newFolder, mailbox, newFolderList, dirsep);
            }
        }

        /// <summary>
        /// Scans the roots in order and returns the first whose name matches ignoring case, so
        /// "INBOX" finds "Inbox". It returns null when there is no match.
        /// </summary>
        private Folder GetRootFolder(string folderName) {
            string folderNameLower = folderName.ToLowerInvariant();

            foreach (Folder rootFolder in this.rootFolderList) {
                if (rootFolder.Name.ToLowerInvariant() == folderNameLower)
                    return rootFolder;
            }

            return null;
        }

        /// <summary>
        /// Copies the mailbox's UID validity, size, recent, unseen and total counts into a new
        /// Folder, marked when it has recent messages. Switches are set only for a few names,
        /// matched against the segment name ignoring case, so a nested "Inbox" gets the inbox
        /// switches too. Inbox gets (false, false, true), the other listed names get (false, true,
        /// true), and any other name keeps the defaults.
        /// </summary>
        public static Folder Build(string name, Mailbox mailbox) {
            Folder folder = new Folder(name, mailbox.UidValidityValue, mailbox.Size, mailbox.Name);
            int recentCount = mailbox.GetRecentCount();
            folder.IsMarked = recentCount > 0;
            folder.IsSubscribed = false;
            folder.NoSelect = false;
            folder.Recent = recentCount;
            folder.UnRead = mailbox.GetUnseenCount();
            folder.TotalMessages = mailbox.MessageArr.Count;

            // custom folder switches
            if (folder.Name.ToLowerInvariant() == "inbox") {
                // set inbox switch options
                folder.SetSwitches(false, false, true);
            }
            else if (folder.Name.ToLowerInvariant() == "deleted items" || folder.Name.ToLowerInvariant() == "trash") {
                // deleted items switch options
                folder.SetSwitches(false, true, true);
            }
            else if (folder.Name.ToLowerInvariant() == "drafts") {
                // saved drafts switch options
                folder.SetSwitches(false, true, true);
            }
            else if (folder.Name.ToLowerInvariant() == "junk e-mail") {
                // junk e-mail switch options
                folder.SetSwitches(false, true, true);
            }
            else if (folder.Name.ToLowerInvariant() == "sent items") {
                // sent items switch options
                folder.SetSwitches(false, true, true);
            }

            return folder;
        }
    }
    #endregion // FolderBuilder
}
