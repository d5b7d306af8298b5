/*
 * Forwards folder, sharing and domain-resource operations from this static partial class to the
 * remote mail service exposed as RemoteMail.mail. Some methods go through
 * SessionCallWithConnection or SessionCall and hand a lambda the session string they receive. The
 * sharing methods instead pass the UserData itself. Each of them checks the connection, runs the
 * remote call inside a RemotingTracker, and on SessionTimeOutException refreshes the session and
 * makes the call once more. Folder add, delete and rename then refresh the cached folder names in
 * UserCache so later reads see the new list.
 */
using Newtonsoft.Json.Linq;
using ZallaLio.Config;
using ZallaLio.Config.Calendaring;
using ZallaLio.Config.Exceptions;
using ZallaLio.RemoteInterface.DataClasses;
using ZallaLio.RemoteInterface.Sharing;
using EvbeDex.Common.IO.Logging;
using EvbeDex.ZallaLio.Remoting;
using System;
using System.Linq;
using System.Web;

namespace RenbeRix.HelperClasses
{
    public static partial class RemoteWrapper
    {
        #region Folder Operations
        /// <summary>
        /// Before any remote call, looks for an existing folder whose name matches, compared with
        /// EqualsInvariant. On a match it throws a plain Exception, so no folder is created and the
        /// cache is not touched. The ignoreEvent flag goes to the remote AddFolder unchanged.
        /// </summary>
        public static void AddFolder(UserData usr, string email, string folder, bool ignoreEvent = false)
        {
            bool exists = ListFolders(usr, email).Any(fol => folder.EqualsInvariant(fol.Name));
            if (exists)
            {
                throw new Exception("A folder by that name already exists");
            }
            // SessionCallWithConnection supplies sessionStr to the lambda. The folder data travels
            // to the remote side only as the email and folder strings.
            RemoteWrapper.SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.AddFolder(sessionStr, email, folder, ignoreEvent));

            // Runs only after the remote add returns. If that call throws, the cached folder names
            // stay as they were.
            RenbeRix.HelperClasses.Users.UserCache.UpdateFolderNames(usr, email);
        }

        /// <summary>
        /// Unlike AddFolder, there is no name check here. Whatever happens when the folder does not
        /// exist is left to the remote DeleteFolder.
        /// </summary>
        public static void DeleteFolder(UserData usr, string email, string folder, bool ignoreEvent = false)
        {
            RemoteWrapper.SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.DeleteFolder(sessionStr, email, folder, ignoreEvent));

            // Refreshes the cached folder names so the deleted folder drops out of them.
            RenbeRix.HelperClasses.Users.UserCache.UpdateFolderNames(usr, email);
        }

        /// <summary>
        /// Empties the folder but keeps its name. For that reason UserCache is not refreshed here.
        /// </summary>
        public static void ClearFolder(UserData usr, string email, string folderName)
        {
            RemoteWrapper.SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.ClearFolder(sessionStr, email, folderName));
        }

        public static void RenameFolder(UserData usr, string email, string folder, string newFolderName)
        {
            // The match on the old name is excluded, so a rename to the folder's own name passes.
            // Example: with folders "A" and "B", renaming "A" to "B" hits "B", which is not "A",
            // and throws. Renaming "A" to "A" hits only "A" itself, so the rename goes ahead.
            bool exists = ListFolders(usr, email).Any(fol => newFolderName.EqualsInvariant(fol.Name) && !folder.EqualsInvariant(fol.Name));
            if (exists)
            {
                throw new Exception("A folder by that name already exists");
            }
            RemoteWrapper.SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.RenameFolder(sessionStr, email, folder, newFolderName));
            // Refreshes the cache only after the remote rename succeeds.
            RenbeRix.HelperClasses.Users.UserCache.UpdateFolderNames(usr, email);
        }

        /// <summary>
        /// Returns the string the remote RestoreFolder produces. The recursive flag is passed
        /// through, and the cached folder names are not refreshed here.
        /// </summary>
        public static string RestoreFolder(UserData usr, string email, string folder, bool recursive)
        {
            return RemoteWrapper.SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.RestoreFolder(sessionStr, email, folder, recursive));
        }

        #endregion

        #region Sharing RemoteMail Sharing Methods

        /// <summary>
        /// Unlike the methods above, this call passes the UserData itself rather than a session
        /// string. The same shape repeats in most methods below: check the connection, call inside
        /// a RemotingTracker, and on a session timeout refresh the session and make the same call
        /// once more.
        /// </summary>
        public static bool IsItemShared(UserData usr, SharingItem item, string shareID)
        {
            try
            {
                // Throws if the remote connection is down. This happens before the tracker is
                // created or any remote call is made.
                RemoteMail.ThrowErrorIfNotConnected();
                // The using block limits the tracker's life to the single remote call. It is
                // disposed whether the call returns or throws.
                using (RemotingTracker tracker = new RemotingTracker())
                {
                    return RemoteMail.mail.IsItemShared(usr, item, shareID);
                }
            }
            catch (SessionTimeOutException)
            {
                // Replaces the method's own usr parameter with a refreshed session. The caller's
                // variable is not reassigned, because usr reaches this method by value.
                RefreshSession(ref usr);
                // Checks the connection again, since the refresh may have run after the connection
                // dropped.
                RemoteMail.ThrowErrorIfNotConnected();
                using (RemotingTracker tracker = new RemotingTracker())
                {
                    // This retry sits outside the try block. A second SessionTimeOutException, or
                    // any other exception, reaches the caller.
                    return RemoteMail.mail.IsItemShared(usr, item, shareID);
                }
            }
        }

        /// <summary>
        /// Same timeout-and-retry shape as IsItemShared. It returns the share users the remote side
        /// reports for this item and share ID.
        /// </summary>
        public static ShareUser[] GetShareUsers(UserData usr, SharingItem sharingItem, string shareID)
        {
            try
            {
                RemoteMail.ThrowErrorIfNotConnected();
                using (RemotingTracker tracker = new RemotingTracker())
                {
                    return RemoteMail.mail.GetShareUsers(usr, sharingItem, shareID);
                }
            }
            catch (SessionTimeOutException)
            {
                RefreshSession(ref usr);
                RemoteMail.ThrowErrorIfNotConnected();
                using (RemotingTracker tracker = new RemotingTracker())
                {
                    return RemoteMail.mail.GetShareUsers(usr, sharingItem, shareID);
                }
            }
        }

        /// <summary>
        /// Keyed by a domain name instead of a SharingItem. Otherwise it behaves like
        /// GetShareUsers, including the single retry after a session refresh.
        /// </summary>
        public static ShareUser[] GetDomainResourceShares(UserData usr, string domain, string shareID)
        {
            try
            {
                RemoteMail.ThrowErrorIfNotConnected();
                using (RemotingTracker tracker = new RemotingTracker())
                {
                    return RemoteMail.mail.GetDomainResourceShares(usr, domain, shareID);
                }
            }
            catch (SessionTimeOutException)
            {
                RefreshSession(ref usr);
                RemoteMail.ThrowErrorIfNotConnected();
                using (RemotingTracker tracker = new RemotingTracker())
                {
                    return RemoteMail.mail.GetDomainResourceShares(usr, domain, shareID);
                }
            }
        }
        
        /// <summary>
        /// itemID is set by whichever remote call completes. If the first call times out, the value
        /// comes from the retried call.
        /// </summary>
        public static void CreateDomainResource(UserData usr, SharingItem item, string name, bool isCalendarRoom, out string itemID)
        {
            try
            {
                RemoteMail.ThrowErrorIfNotConnected();
                using (RemotingTracker tracker = new RemotingTracker())
                {
                    // A SessionTimeOutException here sends control to the catch block, which
                    // refreshes the session and calls CreateDomainResource again.
                    RemoteMail.mail.CreateDomainResource(usr, item, name, isCalendarRoom, out itemID);
                }
            }

            catch (SessionTimeOutException)
            {
                RefreshSession(ref usr);
                RemoteMail.ThrowErrorIfNotConnected();
                using (RemotingTracker tracker = new RemotingTracker())
                {
                    RemoteMail.mail.CreateDomainResource(usr, item, name, isCalendarRoom, out itemID);
                }
            }
        }

        /// <summary>
        /// Sends the whole shareusers array in one call for the given share ID. A timeout causes
        /// one resend of the same array after the session is refreshed.
        /// </summary>
        public static void ShareDomainResource(UserData usr, SharingItem sharingItem, string shareID, ShareUser[] shareusers)
        {
            try
            {
                RemoteMail.ThrowErrorIfNotConnected();
                using (RemotingTracker tracker = new RemotingTracker())
                {
                    RemoteMail.mail.ShareDomainResource(usr, sharingItem, shareID, shareusers);
                }
            }
            catch (SessionTimeOutException)
            {
                RefreshSession(ref usr);
                RemoteMail.ThrowErrorIfNotConnected();
                using (RemotingTracker tracker = new RemotingTracker())
                {
                    RemoteMail.mail.ShareDomainResource(usr, sharingItem, shareID, shareusers);
                }
            }
        }
        
        /// <summary>
        /// The session that gets refreshed belongs to itemOwner, the user the item is shared from.
        /// </summary>
        public static void ShareItem(UserData itemOwner, SharingItem sharingItem, string shareID, ShareUser[] shareusers)
        {
            try
            {
                RemoteMail.ThrowErrorIfNotConnected();
                using (RemotingTracker tracker = new RemotingTracker())
                {
                    RemoteMail.mail.ShareItem(itemOwner, sharingItem, shareID, shareusers);
                }
            }
            catch (SessionTimeOutException)
            {
                RefreshSession(ref itemOwner);
                RemoteMail.ThrowErrorIfNotConnected();
                using (RemotingTracker tracker = new RemotingTracker())
                {
                    RemoteMail.mail.ShareItem(itemOwner, sharingItem, shareID, shareusers);
                }
            }
        }

        /// <summary>
        /// Uses SessionCall rather than SessionCallWithConnection. It calls
        /// RemoteMail.AddCalPropertyCache directly instead of going through RemoteMail.mail.
        /// </summary>
        public static void AddCalPropertyCache(UserData usr, string userKey, string propertyName, string propertyValue)
        {
            RemoteWrapper.SessionCall(usr, (sessionStr) => RemoteMail.AddCalPropertyCache(sessionStr, userKey, propertyName, propertyValue));
        }

        public static string GetCalPropertyCacheItem(UserData usr, string userKey, string propertyName)
        {
            // Returns whatever string the remote cache lookup gives for this userKey and
            // propertyName pair.
            return RemoteWrapper.SessionCall(usr, sessionStr => RemoteMail.GetCalPropertyCacheItem(sessionStr, userKey, propertyName));
        }

        /// <summary>
        /// shareuserIsUserGroup tells the remote side whether shareuserID names a group or a single
        /// user. Timeout handling matches the other sharing methods.
        /// </summary>
        public static void RemoveShareuserFromShare(UserData usr, SharingItem item, string shareID, bool shareuserIsUserGroup, string shareuserID)
        {
            try
            {
                RemoteMail.ThrowErrorIfNotConnected();
                using (RemotingTracker tracker = new RemotingTracker())
                {
                    RemoteMail.mail.RemoveShareuserFromShare(usr, item, shareID, shareuserIsUserGroup, shareuserID);
                }
            }
            catch (SessionTimeOutException)
            {
                RefreshSession(ref usr);
                RemoteMail.ThrowErrorIfNotConnected();
                using (RemotingTracker tracker = new RemotingTracker())
                {
                    RemoteMail.mail.RemoveShareuserFromShare(usr, item, shareID, shareuserIsUserGroup, shareuserID);
                }
            }
        }

        /// <summary>
        /// Looks up a single share user by ID. The group flag plays the same role as in
        /// RemoveShareuserFromShare.
        /// </summary>
        public static ShareUser GetShareUser(UserData usr, SharingItem sharingItem, string shareID, string shareuserID, bool shareuserIsGroup)
        {
            try
            {
                RemoteMail.ThrowErrorIfNotConnected();
                using (RemotingTracker tracker = new RemotingTracker())
                {
                    return RemoteMail.mail.GetShareUser(usr, sharingItem, shareID, shareuserID, shareuserIsGroup);
                }
            }
            catch (SessionTimeOutException)
            {
                RefreshSession(ref usr);
                RemoteMail.ThrowErrorIfNotConnected();
                using (RemotingTracker tracker = new RemotingTracker())
                {
                    return RemoteMail.mail.GetShareUser(usr, sharingItem, shareID, shareuserID, shareuserIsGroup);
                }
            }
        }

        /// <summary>
        /// This is the domain-keyed form of RemoveShareuserFromShare. The share is identified by
        /// domain and share ID, not by a SharingItem.
        /// </summary>
        public static void RemoveDomainResourceShareUser(UserData usr, string domain, string shareID, bool shareuserIsUserGroup, string shareuserID)
        {
            try
            {
                RemoteMail.ThrowErrorIfNotConnected();
                using (RemotingTracker tracker = new RemotingTracker())
                {
                    RemoteMail.mail.RemoveDomainResourceShareUser(usr, domain, shareID, shareuserIsUserGroup, shareuserID);
                }
            }
            catch (SessionTimeOutException)
            {
                RefreshSession(ref usr);
                RemoteMail.ThrowErrorIfNotConnected();
                using (RemotingTracker tracker = new RemotingTracker())
                {
                    RemoteMail.mail.RemoveDomainResourceShareUser(usr, domain, shareID, shareuserIsUserGroup, shareuserID);
                }
            }
        }

        /// <summary>
        /// This is the domain-keyed form of GetShareUser, with one retry after a session refresh.
        /// </summary>
        public static ShareUser GetDomainResourceShareUser(UserData usr, string domain, string shareID, string shareUserID, bool shareUserIsGroup)
        {
            try
            {
                RemoteMail.ThrowErrorIfNotConnected();
                using (RemotingTracker tracker = new RemotingTracker())
                {
                    return RemoteMail.mail.GetDomainResourceShareUser(usr, domain, shareID, shareUserID, shareUserIsGroup);
                }
            }
            catch (SessionTimeOutException)
            {
                RefreshSession(ref usr);
                RemoteMail.ThrowErrorIfNotConnected();
                using (RemotingTracker tracker = new RemotingTracker())
                {
                    return RemoteMail.mail.GetDomainResourceShareUser(usr, domain, shareID, shareUserID, shareUserIsGroup);
                }
            }
        }

        /// <summary>
        /// Deletes the resource found by domain and id. A timed-out first attempt is followed by
        /// one repeat of the same delete.
        /// </summary>
        public static void DeleteDomainResource(UserData usr, string domain, string id)
        {
            try
            {
                RemoteMail.ThrowErrorIfNotConnected();
                using (RemotingTracker tracker = new RemotingTracker())
                {
                    RemoteMail.mail.DeleteDomainResource(usr, domain, id);
                }
            }
            catch (SessionTimeOutException)
            {
                RefreshSession(ref usr);
                RemoteMail.ThrowErrorIfNotConnected();
                using (RemotingTracker tracker = new RemotingTracker())
                {
                    RemoteMail.mail.DeleteDomainResource(usr, domain, id);
                }
            }
        }

        /// <summary>
        /// Unlike the other domain-resource methods, this one takes no domain, only the resource id
        /// and the new name.
        /// </summary>
        public static void RenameDomainResource(UserData usr, string id, string name)
        {
            try
            {
                RemoteMail.ThrowErrorIfNotConnected();
                using (RemotingTracker tracker = new RemotingTracker())
                {
                    RemoteMail.mail.RenameDomainResource(usr, id, name);
                }
            }
            catch (SessionTimeOutException)
            {
                RefreshSession(ref usr);
                RemoteMail.ThrowErrorIfNotConnected();
                using (RemotingTracker tracker = new RemotingTracker())
                {
                    RemoteMail.mail.RenameDomainResource(usr, id, name);
                }
            }
        }

        /// <summary>
        /// Returns the data for one resource, found by domain and id.
        /// </summary>
        public static DomainResourceData GetDomainResource(UserData usr, string domain, string id)
        {
            try
            {
                RemoteMail.ThrowErrorIfNotConnected();
                using (RemotingTracker tracker = new RemotingTracker())
                {
                    return RemoteMail.mail.GetDomainResource(usr, domain, id);
                }
            }
            catch (SessionTimeOutException)
            {
                RefreshSession(ref usr);
                RemoteMail.ThrowErrorIfNotConnected();
                using (RemotingTracker tracker = new RemotingTracker())
                {
                    return RemoteMail.mail.GetDomainResource(usr, domain, id);
                }
            }
        }

        /// <summary>
        /// Returns every resource the remote side reports for the domain, as an array.
        /// </summary>
        public static DomainResourceData[] GetDomainResources(UserData usr, string domain)
        {
            try
            {
                RemoteMail.ThrowErrorIfNotConnected();
                using (RemotingTracker tracker = new RemotingTracker())
                {
                    return RemoteMail.mail.GetDomainResources(usr, domain);
                }
            }
            catch (SessionTimeOutException)
            {
                RefreshSession(ref usr);
                RemoteMail.ThrowErrorIfNotConnected();
                using (RemotingTracker tracker = new RemotingTracker())
                {
                    return RemoteMail.mail.GetDomainResources(usr, domain);
                }
            }
        }

        /// <summary>
        /// Fetches the calendar data for a domain resource by id. The timeout retry works as in the
        /// other sharing methods.
        /// </summary>
        public static CalendarData GetDomainResourceCalendarData(UserData usr, string id)
        {
            try
            {
                RemoteMail.ThrowErrorIfNotConnected();
                using (RemotingTracker tracker = new RemotingTracker())
                {
                    return RemoteMail.mail.GetDomainResourceCalendarData(usr, id);
                }
            }
            catch (SessionTimeOutException)
            {
                RefreshSession(ref usr);
                RemoteMail.ThrowErrorIfNotConnected();
                using (RemotingTracker tracker = new RemotingTracker())
                {
                    return RemoteMail.mail.GetDomainResourceCalendarData(usr, id);
                }
            }
        }

        public static ShareConnectorData[] GetUsersShareConnectors(UserData usr)
        {
            // Reads the address into a local before building the lambda, so the lambda captures
            // this string rather than the UserData object.
            string emailAddress = usr.EmailAddress;
            // Goes through SessionCallWithConnection, unlike the other share-connector lookups
            // below, which pass the UserData directly.
            return RemoteWrapper.SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.GetUsersShareConnectors(sessionStr, emailAddress));
        }

        /// <summary>
        /// Returns the rooms in the domain that the remote side reports as available to this user.
        /// </summary>
        public static ShareConnectorData[] GetRoomsAvailableToUser(UserData usr, string domain)
        {
            try
            {
                RemoteMail.ThrowErrorIfNotConnected();
                using (RemotingTracker tracker = new RemotingTracker())
                {
                    return RemoteMail.mail.GetRoomsAvailableToUser(usr, domain);
                }
            }
            catch (SessionTimeOutException)
            {
                RefreshSession(ref usr);
                RemoteMail.ThrowErrorIfNotConnected();
                using (RemotingTracker tracker = new RemotingTracker())
                {
                    return RemoteMail.mail.GetRoomsAvailableToUser(usr, domain);
                }
            }
        }

        /// <summary>
        /// Takes no domain. Which shares are available is decided on the remote side from the user
        /// alone.
        /// </summary>
        public static ShareConnectorData[] GetSharesAvailableToUser(UserData user)
        {
            try
            {
                RemoteMail.ThrowErrorIfNotConnected();
                using (RemotingTracker tracker = new RemotingTracker())
                {
                    return RemoteMail.mail.GetSharesAvailableToUser(user);
                }
            }
            catch (SessionTimeOutException)
            {
                // Refreshes the session of the user parameter before the single retry. As with usr
                // elsewhere, the caller's reference is left unchanged.
                RefreshSession(ref user);
                RemoteMail.ThrowErrorIfNotConnected();
                using (RemotingTracker tracker = new RemotingTracker())
                {
                    return RemoteMail.mail.GetSharesAvailableToUser(user);
                }
            }
        }

        #endregion
    }
}
