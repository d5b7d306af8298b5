using System;
using System.Collections.Generic;
using System.IO;
using EvbeDex.Common;
using EvbeDex.ZallaLio.MailStore;
using ZallaLio.RemoteInterface.Sharing;
using global::ZallaLio.Config.Sharing;
using ZallaLio.RemoteInterface.DataClasses;

namespace EvbeDex.ZallaLio.Remoting
{
    /// <summary>
    /// The IMail members for sharing a user's items with other users and user groups of the
    /// domain. Each item keeps its own shares: a mail folder in its sharing.xml, a calendar, task
    /// list, the address book and the notes in their files. A user share's ID is the user's address
    /// (as Mailman.GetMailboxSharePermission reads it), a group share's ID the group's guid. The
    /// item's shareID is the folder's name, the calendar's or task list's name (as GetCalendarEvents
    /// and GetTasks take it; "" the default one); a user has one address book and one notes folder.
    /// Users that connect to an item keep a share connector (User.ShareConnectors).
    /// </summary>
    public partial class Mail
    {
        #region Sharing

        public bool IsItemShared(UserData owner, SharingItem item, string shareID)
        {
            CheckSession(owner.sessionStr);
            return SharingGetTarget(owner.EmailAddress, item, shareID).GetShares().Length > 0;
        }

        public ShareUser[] GetShareUsers(UserData owner, SharingItem sharingItem, string shareID)
        {
            CheckSession(owner.sessionStr);
            return SharingShareUsers(SharingGetTarget(owner.EmailAddress, sharingItem, shareID));
        }

        /// <summary>
        /// Gives each of the users and groups its access to the item; one already given access gets
        /// the new access.
        /// </summary>
        public void ShareItem(UserData itemOwner, SharingItem sharingItem, string shareID, ShareUser[] shareusers)
        {
            CheckSession(itemOwner.sessionStr);
            SharingAddShareUsers(SharingGetTarget(itemOwner.EmailAddress, sharingItem, shareID), itemOwner.domain, shareusers);
        }

        public void RemoveShareuserFromShare(UserData owner, SharingItem item, string shareID, bool shareuserIsUserGroup, string shareuserID)
        {
            CheckSession(owner.sessionStr);
            SharingRemoveShareUser(SharingGetTarget(owner.EmailAddress, item, shareID), owner.domain, shareuserIsUserGroup, shareuserID);
        }

        /// <summary>
        /// The access the item's shares give the user (also through the groups the user is in) or
        /// the group; Access None when they give none.
        /// </summary>
        public ShareUser GetShareUser(UserData owner, SharingItem sharingItem, string shareID, string shareuserID, bool shareuserIsGroup)
        {
            CheckSession(owner.sessionStr);
            return SharingShareUser(SharingGetTarget(owner.EmailAddress, sharingItem, shareID).GetShares(), owner.domain, shareuserID, shareuserIsGroup);
        }

        /// <summary>
        /// The shared items the user is connected to, each with the access it gives now.
        /// </summary>
        public ShareConnectorData[] GetUsersShareConnectors(string sessionStr, string emailAddress)
        {
            CheckSession(sessionStr);
            User user = GetUser(emailAddress);
            Domain domain = GetDomain(Parser.StripDomain(emailAddress));
            List<ShareConnectorData> list = new List<ShareConnectorData>();
            foreach (ShareConnector connector in user.ShareConnectors)
            {
                SharingItem item = SharingItemOf(connector.Type);
                SharingPermission permission = SharingPermission.None;
                try
                {
                    permission = SharingPermissionFor(SharingGetTarget(connector.OwnerUsername + "@" + domain.name, item, connector.ItemOriginalName).GetShares(), domain, user);
                }
                catch (ArgumentException)
                {
                    // The owner or the item is gone: the connector gives no access.
                }
                list.Add(SharingConnectorData(item, connector.ItemOriginalName, connector.OwnerUsername, permission, connector));
            }
            return list.ToArray();
        }

        /// <summary>
        /// Every item of the other users of the domain that is shared with the user (or a group the
        /// user is in); Mapped tells the ones the user is connected to.
        /// </summary>
        public ShareConnectorData[] GetSharesAvailableToUser(UserData user)
        {
            CheckSession(user.sessionStr);
            User me = GetUser(user.EmailAddress);
            Domain domain = GetDomain(user.domain);
            List<ShareConnectorData> list = new List<ShareConnectorData>();
            foreach (User owner in domain.ListUsers(""))
            {
                if (string.Equals(owner.UserName, me.UserName, StringComparison.OrdinalIgnoreCase))
                    continue;
                string ownerEmail = owner.UserName + "@" + domain.name;
                foreach (KeyValuePair<SharingItem, string> item in SharingItemsOf(owner, ownerEmail))
                {
                    SharingPermission permission = SharingPermissionFor(SharingGetTarget(ownerEmail, item.Key, item.Value).GetShares(), domain, me);
                    if (permission != SharingPermission.None)
                        list.Add(SharingConnectorData(item.Key, item.Value, owner.UserName, permission, SharingFindConnector(me, owner.UserName, item.Key, item.Value)));
                }
            }
            list.Sort();
            return list.ToArray();
        }

        /// <summary>
        /// The item of the owner (a user name of the user's domain) when it is shared with the user,
        /// else null.
        /// </summary>
        public ShareConnectorData GetAvailableShare(UserData user, string ownerUsername, SharingItem item, string itemID)
        {
            CheckSession(user.sessionStr);
            User me = GetUser(user.EmailAddress);
            string owner = Parser.StripUserName(ownerUsername);
            SharingPermission permission = SharingPermissionFor(SharingGetTarget(owner + "@" + user.domain, item, itemID).GetShares(), GetDomain(user.domain), me);
            if (permission == SharingPermission.None)
                return null;
            return SharingConnectorData(item, itemID, owner, permission, SharingFindConnector(me, owner, item, itemID));
        }

        /// <summary>
        /// Connects the user to the shared item under the connector's friendly name; false when the
        /// item is not shared with the user.
        /// </summary>
        public bool ConnectToShare(UserData user, ShareConnectorData connector)
        {
            if (GetAvailableShare(user, connector.OwnerUsername, connector.ShareType, connector.ItemID) == null)
                return false;
            User me = GetUser(user.EmailAddress);
            ShareConnector stored = new ShareConnector();
            stored.OwnerUsername = Parser.StripUserName(connector.OwnerUsername);
            stored.ItemOriginalName = connector.ItemID;
            stored.ItemFriendlyName = string.IsNullOrEmpty(connector.FriendlyName) ? connector.ItemID : connector.FriendlyName;
            stored.Type = SharingTypeOf(connector.ShareType);
            stored.Subscribed = true;
            me.AddShareConnector(stored);
            me.Save();
            return true;
        }

        public void DisconnectFromShare(UserData user, string owner, SharingItem type, string itemID)
        {
            CheckSession(user.sessionStr);
            User me = GetUser(user.EmailAddress);
            string key = ShareConnector.BuildKey(Parser.StripUserName(owner), itemID);
            ShareType shareType = SharingTypeOf(type);
            // RemoveShareConnector drops every type under the key; the other types come back.
            List<ShareConnector> others = new List<ShareConnector>();
            foreach (ShareConnector connector in me.ShareConnectors)
            {
                if (connector.Key == key && connector.Type != shareType)
                    others.Add(connector);
            }
            me.RemoveShareConnector(key);
            foreach (ShareConnector connector in others)
                me.AddShareConnector(connector);
            me.Save();
        }

        #endregion

        /// <summary>
        /// The shares of one item, with the ways to change and save them.
        /// </summary>
        private class SharingTarget
        {
            public Func<Share[]> GetShares;
            public Action<Share> Add;
            public Action<string> Remove;
            public Action Save;
        }

        private static SharingTarget SharingGetTarget(string ownerEmail, SharingItem item, string shareID)
        {
            User owner = GetUser(ownerEmail);
            SharingTarget target = new SharingTarget();
            switch (item)
            {
                case SharingItem.Folder:
                    MailboxManager mm;
                    if (!mailman.GetMailboxManager(ownerEmail, out mm))
                        throw new ArgumentException("User not found: " + ownerEmail);
                    Mailbox mailbox = mm.GetMailbox(shareID);
                    if (mailbox == null)
                        throw new ArgumentException("Folder not found: " + shareID);
                    mailbox.ReadShares();
                    target.GetShares = () => mailbox.Shares;
                    target.Add = mailbox.AddShare;
                    target.Remove = mailbox.RemoveShare;
                    target.Save = mailbox.SaveShareXml;
                    break;
                case SharingItem.Calendar:
                    return SharingCalendarTarget(owner.GetCalendarEventList(shareID ?? ""));
                case SharingItem.Tasks:
                    TaskData tasks = owner.GetTaskList(shareID ?? "");
                    target.GetShares = () => tasks.Shares;
                    target.Add = tasks.AddShare;
                    target.Remove = tasks.RemoveShare;
                    target.Save = tasks.Save;
                    break;
                case SharingItem.AddressBook:
                    AddressBook book = owner.AddressBook;
                    target.GetShares = () => book.Shares;
                    target.Add = book.AddShare;
                    target.Remove = book.RemoveShare;
                    target.Save = owner.SaveAddressBook;
                    break;
                case SharingItem.Notes:
                    NoteCollection notes = owner.GetNotes("default");
                    target.GetShares = () => notes.Shares;
                    target.Add = notes.AddShare;
                    target.Remove = notes.RemoveShare;
                    target.Save = owner.SaveNotes;
                    break;
                default:
                    throw new ArgumentException("Not a shareable item: " + item);
            }
            return target;
        }

        /// <summary>
        /// The shares of a calendar (a user's, or a domain resource's).
        /// </summary>
        private static SharingTarget SharingCalendarTarget(MailStore.Calendaring.CalendarData calendar)
        {
            SharingTarget target = new SharingTarget();
            target.GetShares = () => calendar.Shares;
            target.Add = calendar.AddShare;
            target.Remove = calendar.RemoveShare;
            target.Save = calendar.Save;
            return target;
        }

        private static ShareUser[] SharingShareUsers(SharingTarget target)
        {
            List<ShareUser> list = new List<ShareUser>();
            foreach (Share share in target.GetShares())
                list.Add(SharingToShareUser(share));
            return list.ToArray();
        }

        /// <summary>
        /// Gives each of the users (of the owner's domain unless named by address) and groups its
        /// access to the target; one already given access gets the new access.
        /// </summary>
        private static void SharingAddShareUsers(SharingTarget target, string domainName, ShareUser[] shareusers)
        {
            foreach (ShareUser shareUser in shareusers)
            {
                bool isGroup = !string.IsNullOrEmpty(shareUser.Group);
                string id = isGroup ? shareUser.Group : SharingUserId(shareUser.User, domainName);
                target.Add(new Share(id, isGroup, (SharingPermission)(int)shareUser.Access));
            }
            target.Save();
        }

        private static void SharingRemoveShareUser(SharingTarget target, string domainName, bool shareuserIsUserGroup, string shareuserID)
        {
            target.Remove(shareuserIsUserGroup ? shareuserID : SharingUserId(shareuserID, domainName));
            target.Save();
        }

        /// <summary>
        /// The access the shares give the user of the domain (also through the groups the user is
        /// in) or the group; Access None when they give none.
        /// </summary>
        private static ShareUser SharingShareUser(Share[] shares, string domainName, string shareuserID, bool shareuserIsGroup)
        {
            ShareUser result = new ShareUser();
            if (shareuserIsGroup)
            {
                result.Group = shareuserID;
                foreach (Share share in shares)
                {
                    if (share.IsShareuserUserGroup && string.Equals(share.ID, shareuserID, StringComparison.OrdinalIgnoreCase))
                        result.Access = (ShareAccess)(int)share.Permission;
                }
                return result;
            }
            string email = SharingUserId(shareuserID, domainName);
            result.User = Parser.StripUserName(email);
            result.Access = (ShareAccess)(int)SharingPermissionFor(shares, GetDomain(domainName), GetUser(email));
            return result;
        }

        /// <summary>
        /// The items of the owner that can hold shares: the mail folders, the calendars and task
        /// lists on disk (the default ones too), the address book and the notes.
        /// </summary>
        private static List<KeyValuePair<SharingItem, string>> SharingItemsOf(User owner, string ownerEmail)
        {
            List<KeyValuePair<SharingItem, string>> items = new List<KeyValuePair<SharingItem, string>>();
            MailboxManager mm;
            if (mailman.GetMailboxManager(ownerEmail, out mm))
            {
                foreach (MailboxInfo info in mm.MailboxNames)
                    items.Add(new KeyValuePair<SharingItem, string>(SharingItem.Folder, info.name));
            }
            SharingAddNamed(items, SharingItem.Calendar, owner.MailboxPath, "_calendarData.xml");
            SharingAddNamed(items, SharingItem.Tasks, owner.MailboxPath, "_taskData.xml");
            items.Add(new KeyValuePair<SharingItem, string>(SharingItem.AddressBook, ""));
            items.Add(new KeyValuePair<SharingItem, string>(SharingItem.Notes, ""));
            return items;
        }

        private static void SharingAddNamed(List<KeyValuePair<SharingItem, string>> items, SharingItem item, string directory, string suffix)
        {
            items.Add(new KeyValuePair<SharingItem, string>(item, ""));
            if (!Directory.Exists(directory))
                return;
            foreach (string file in Directory.GetFiles(directory, "*" + suffix))
            {
                string name = Path.GetFileName(file);
                name = name.Substring(0, name.Length - suffix.Length);
                if (name.Length > 0)
                    items.Add(new KeyValuePair<SharingItem, string>(item, name));
            }
        }

        /// <summary>
        /// The highest access the shares give the user, directly or through a group of the domain.
        /// </summary>
        private static SharingPermission SharingPermissionFor(Share[] shares, Domain domain, User user)
        {
            string email = user.UserName + "@" + domain.name;
            SharingPermission permission = SharingPermission.None;
            foreach (Share share in shares)
            {
                if (share.Permission <= permission)
                    continue;
                if (share.IsShareuserUserGroup)
                {
                    MailStore.UserGroup group = domain.UserGroups.GetUserGroup(share.ID);
                    if (group != null && group.Contains(user.UserName, user.Security.isDomainAdmin))
                        permission = share.Permission;
                }
                else if (string.Equals(share.ID.Trim(), email, StringComparison.OrdinalIgnoreCase))
                    permission = share.Permission;
            }
            return permission;
        }

        /// <summary>
        /// A user share's ID: the address, for a user name of the owner's domain.
        /// </summary>
        private static string SharingUserId(string user, string domainName)
        {
            return (user.IndexOf('@') >= 0 ? user : user + "@" + domainName).Trim().ToLowerInvariant();
        }

        private static ShareUser SharingToShareUser(Share share)
        {
            ShareUser user = new ShareUser();
            if (share.IsShareuserUserGroup)
                user.Group = share.ID;
            else
                user.User = Parser.StripUserName(share.ID);
            user.Access = (ShareAccess)(int)share.Permission;
            return user;
        }

        private static ShareConnector SharingFindConnector(User user, string ownerUsername, SharingItem item, string itemID)
        {
            string key = ShareConnector.BuildKey(ownerUsername, itemID);
            ShareType type = SharingTypeOf(item);
            foreach (ShareConnector connector in user.ShareConnectors)
            {
                if (connector.Key == key && connector.Type == type)
                    return connector;
            }
            return null;
        }

        private static ShareConnectorData SharingConnectorData(SharingItem item, string itemID, string ownerUsername, SharingPermission permission, ShareConnector connector)
        {
            ShareConnectorData data = new ShareConnectorData();
            data.ShareType = item;
            data.ItemID = itemID;
            data.OwnerUsername = ownerUsername;
            data.Access = (ShareAccess)(int)permission;
            // No friendly name until the user connects: frmMappedFolder then suggests one.
            data.FriendlyName = connector != null ? connector.ItemFriendlyName : null;
            data.Mapped = connector != null && connector.Subscribed;
            return data;
        }

        // SharingItem and ShareType name the same kinds of item with different numbers.

        private static ShareType SharingTypeOf(SharingItem item)
        {
            return (ShareType)Enum.Parse(typeof(ShareType), item.ToString());
        }

        private static SharingItem SharingItemOf(ShareType type)
        {
            return (SharingItem)Enum.Parse(typeof(SharingItem), type.ToString());
        }
    }
}
