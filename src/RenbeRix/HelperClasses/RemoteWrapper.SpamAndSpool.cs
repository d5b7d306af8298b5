using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ZallaLio.Common.Config.Spam;
using ZallaLio.Common.RemoteInterface.DataClasses;
using Alias = ZallaLio.RemoteInterface.DataClasses.AliasData;
using ZallaLio.Config.Calendaring;
using RSSFeed = ZallaLio.RemoteInterface.DataClasses.RSSData;
using ZallaLio.Config.Searching;
using ZallaLio.Config.SmtpAccount;
using ZallaLio.Config.Spam;
using ZallaLio.Config;
using ZallaLio.RemoteInterface.DataClasses;
using EvbeDex.Common.IO.Logging;
using EvbeDex.ZallaLio.Remoting;

namespace RenbeRix.HelperClasses
{
    /// <summary>
    /// Contains cachable remoting calls for use by the webmail UI.
    /// </summary>
    public static partial class RemoteWrapper
    {
        #region SMTP

        /// <summary>
        /// Removes an SMTP account
        /// </summary>
        /// <param name="usr">The authenticate user</param>
        /// <param name="email">The user to update</param>
        /// <param name="smtpAccountGuid">The guid of the SMTP account to remove</param>
        public static void RemoveUsersSmtpAccount(UserData usr, string email, string smtpAccountGuid)
        {
            // The remote call runs under the authenticated user's session.
            SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.RemoveUsersSmtpAccount(sessionStr, email, smtpAccountGuid));
        }

        /// <summary>
        /// Tests an SMTP account
        /// </summary>
        /// <param name="usr"></param>
        /// <param name="smtpAccount"></param>
        /// <returns></returns>
        public static SmtpAccountTestResult TestSmtpAccount(UserData usr, SmtpAccountConfig smtpAccount)
        {
            return SessionCallWithConnection<SmtpAccountTestResult>(usr, sessionStr => RemoteMail.mail.TestSmtpAccount(sessionStr, smtpAccount));
        }
        #endregion

        #region Spool

        /// <summary>
        /// Gets the contents of the MTA spool.
        /// </summary>
        /// <param name="count">How many items to request.</param>
        /// <param name="sortString">Sort clause to use</param>
        /// <param name="search">User's wildcard search</param>
        /// <param name="filter">Secondary filter string</param>
        /// <returns>Returns the spool data object.</returns>
        public static SpoolListData GetSpoolMessages(UserData usr, int count, string sortString, string search, string filter)
        {
            return SessionCall(usr, sessionStr => RemoteSpool.GetSpoolMessages(sessionStr, count, sortString, search, filter));
        }

        /// <summary>
        /// Resets the MTA.
        /// </summary>
        public static void ResetAllSpoolMessages(UserData usr)
        {
            SessionCall(usr, sessionStr => RemoteSpool.ResetAllMessages(sessionStr));
        }

        /// <summary>
        /// Removes a message from the spool.
        /// </summary>
        /// <param name="usr"></param>
        /// <param name="fileName">File to remove</param>
        /// <param name="spoolName">Spool to remove it from</param>
        public static void RemoveSpoolMessage(UserData usr, string fileName, string spoolName)
        {
            SessionCall(usr, sessionStr => RemoteSpool.RemoveMessage(sessionStr, fileName, spoolName));
        }

        /// <summary>
        /// Resends a quarantined message.
        /// </summary>
        public static void ResendQuarantineMessage(UserData usr, string fileName, string spoolName)
        {
            SessionCall(usr, sessionStr => RemoteSpool.ResendQuarantineMessage(sessionStr, fileName, spoolName));
        }

        /// <summary>
        /// Resends a message
        /// </summary>
        public static void PushSpoolMessageDelivery(UserData usr, string fileName, string spoolName)
        {
            SessionCall(usr, sessionStr => RemoteSpool.PushMessageDelivery(sessionStr, fileName, spoolName));
        }

        /// <summary>
        /// Sets a new priority value on a message and tries a delivery on its new position in the queue.
        /// 
        /// It will make sure that the priority is set to a value that is either 0, or within the range of
        /// the minimum and maximum priority for that message's spool.
        /// </summary>
        /// <param name="usr"></param>
        /// <param name="fileName">The name of the file to set priority on</param>
        /// <param name="spoolName">The name of the spool the item is in</param>
        /// <param name="priority">The new value for the priority field</param>
        public static void SetSpoolMessagePriority(UserData usr, string fileName, string spoolName, int priority)
        {
            SessionCall(usr, sessionStr => RemoteSpool.SetMessagePriority(sessionStr, fileName, spoolName, priority));
        }

        /// <summary>
        /// Deletes a batch of spool messages
        /// </summary>
        public static void DeleteSpoolMessages(UserData usr, string search, SpoolStatType type)
        {
            SessionCall(usr, sessionStr => RemoteSpool.DeleteSpoolMessages(sessionStr, search, type));
        }

        /// <summary>
        /// Move a set of spool messages
        /// </summary>
        public static void MoveSpoolMessages(UserData usr, string search, SpoolStatType type, string moveLocation)
        {
            SessionCall(usr, sessionStr => RemoteSpool.MoveSpoolMessages(sessionStr, search, type, moveLocation));
        }

        #endregion

        #region Blacklist

        /// <summary>
        /// Gets self blacklist check results
        /// </summary>
        /// <param name="usr">The user</param>
        /// <returns>An array of <see cref="SelfBlacklistCheckResult" /></returns>
        public static SelfBlacklistCheckResult[] GetSelfBlacklistCheckResults(UserData usr)
        {
            return SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.GetSelfBlacklistCheckResults(sessionStr));
        }

        /// <summary>
        /// Gets updated self blacklist check results
        /// </summary>
        /// <param name="usr">The user</param>
        public static void GetUpdatedSelfBlacklistResults(UserData usr)
        {
            SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.GetUpdatedSelfBlacklistResults(sessionStr));
        }

        /// <summary>
        /// Gets the Spam IP4R list.
        /// </summary>
        /// <param name="usr">the user</param>
        /// <returns>CachedIp4rLookups</returns>
        public static Ip4rLookup[] GetSpamIp4rList(UserData usr)
        {
            // ToArray returns a new array, so changes made to it do not reach the cached settings
            // list.
            return GetGlobalSpamSettings(usr).SpamCheckSettings.spamIp4rLookups.ToArray();
        }

        /// <summary>
        /// Sets the Global Spam Settings.
        /// </summary>
        /// <param name="usr">The user.</param>
        /// <param name="spamSettings">The new list of Spam settings</param>
        public static void SetGlobalSpamSettings(UserData usr, SpamSettingsData spamSettings)
        {
            SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.SetGlobalSpamSettings(sessionStr, spamSettings));
        }

        /// <summary>
        /// Forwards the reset of overridden spam settings to the service under the user's session.
        /// </summary>
        public static void ResetOverriddenSpamSettings(UserData usr)
        {
            SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.ResetOverriddenSpamSettings(sessionStr));
        }

        /// <summary>
        /// Gets Global Spam Settings.
        /// </summary>
        /// <param name="usr">The user.</param>
        /// <returns>A list of Spam settings</returns>
        public static SpamSettingsData GetGlobalSpamSettings(UserData usr)
        {
            return SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.GetGlobalSpamSettings(sessionStr));
        }

        /// <summary>
        /// Adds/Updates a SpamAssassin server
        /// </summary>
        /// <param name="usr">The SessionID</param>
        /// <param name="svr">the SpamAssassin server</param>
        public static void AddSpamAssassinServer(UserData usr, SpamAssassinServer svr)
        {
            // Fetch the Spam Settings
            var settingsData = GetGlobalSpamSettings(usr);

            // Use unsure variable, to bind an updated list of SpamAssasin
            var servers = settingsData.SpamCheckSettings.spamAssassinServerList;

            // Just for code simplicity
            var ip = svr.SpamAssassinIP;
            // The lookup is by exact IP string, so only the first server with that IP is replaced;
            // if none matches, the new server is appended.
            var updated = false;


            // Searching the servers if it is an update
            for (var i = 0; i < servers.Count; i++)
            {
                if (servers[i].SpamAssassinIP != ip) continue;

                updated = true;
                servers[i] = svr;
                break;
            }

            // Checking if we have to update the list
            if (updated)
            {
                // The list was changed in place, so assigning it back leaves the settings as they
                // already are.
                settingsData.SpamCheckSettings.spamAssassinServerList = servers;
            }
            else
            {
                settingsData.SpamCheckSettings.spamAssassinServerList.Add(svr);
            }

            // Finally updating the data on the server
            SetGlobalSpamSettings(usr, settingsData);
        }

        /// <summary>
        /// Enables a SpamAssassin server
        /// </summary>
        /// <param name="usr">The user</param>
        /// <param name="ip">The SA server IP</param>
        public static void EnableSpamAssassinServer(UserData usr, string ip)
        {
            // Fetch the Spam Settings
            var settingsData = GetGlobalSpamSettings(usr);

            // Every server with a matching IP is enabled, not just the first. With no match, the
            // settings are still written back unchanged.
            foreach (var s in settingsData.SpamCheckSettings.spamAssassinServerList)
            {
                if (s.SpamAssassinIP == ip)
                {
                    // Setting the enabled flag
                    s.Enabled = true;
                }
            }

            // Finally updating the data on the server
            SetGlobalSpamSettings(usr, settingsData);
        }

        /// <summary>
        /// Removes a SpamAssassin server
        /// </summary>
        /// <param name="usr">The user</param>
        /// <param name="ip">The SA server IP</param>
        public static void RemoveSpamAssassinServer(UserData usr, string ip)
        {
            // Fetch the Spam Settings
            var settingsData = GetGlobalSpamSettings(usr);


            // Storing the list of servers
            var servers = settingsData.SpamCheckSettings.spamAssassinServerList;

            // New list that we are going to bind
            var newservers = new List<SpamAssassinServer>();

            // Searching the server that needs to be deleted
            foreach (var s in servers)
            {
                // Every server with this IP is dropped, so duplicate entries for one IP all go. An
                // unknown IP leaves the list as it was, but the settings are still saved.
                if (s.SpamAssassinIP != ip)
                {
                    // Keep every server that isn't being removed
                    newservers.Add(s);
                }
            }


            // Put the new list into the Spam Assassin List
            settingsData.SpamCheckSettings.spamAssassinServerList = newservers;

            // Finally updating the data on the server
            SetGlobalSpamSettings(usr, settingsData);
        }

        /// <summary>
        /// Saves a new Ip4rLookup to the list of Ip4r filters.  If Ip4rLookup already exists with same name it replaces it.
        /// </summary>
        /// <param name="usr">The user</param>
        /// <param name="newLookup">Ip4rLookup to add to the list</param>
        public static void AddSpamIp4rLookup(UserData usr, Ip4rLookup newLookup)
        {
            // Fetch the Spam Settings
            var settingsData = GetGlobalSpamSettings(usr);


            // Fetch the Ip4r Lookups
            var cachedIp4rLookups = settingsData.SpamCheckSettings.spamIp4rLookups;

            // Cached variables for code simplicity
            var name = newLookup.name.ToLowerInvariant();
            // The name is lowered with the invariant culture before it is compared with each
            // stored name.
            var updated = false;


            // Searching the Ip4r Lookups if it is an update
            foreach (var l in cachedIp4rLookups)
            {
                // Removing inside the foreach is only allowed because the loop breaks straight
                // after, before the enumerator moves on. The replaced lookup goes to the end of
                // the list, so the list order changes on every update.
                if (l.name.EqualsInvariant(name))
                {
                    updated = true;
                    // Removing the old lookup
                    cachedIp4rLookups.Remove(l);
                    // Adding the updated one
                    cachedIp4rLookups.Add(newLookup);
                    break;
                }
            }

            // Checking if we have to update the list
            if (updated)
            {
                // The list was changed in place, so assigning it back leaves the settings as they
                // already are.
                settingsData.SpamCheckSettings.spamIp4rLookups = cachedIp4rLookups;
            }
            else
            {
                settingsData.SpamCheckSettings.spamIp4rLookups.Add(newLookup);
            }

            // Finally updating the data on the server
            SetGlobalSpamSettings(usr, settingsData);
        }

        /// <summary>
        /// Removes a Ip4r lookup
        /// </summary>
        /// <param name="usr">the user</param>
        /// <param name="name">the name of the Ip4r lookup to remove</param>
        public static void RemoveSpamIp4rLookup(UserData usr, string name)
        {
            // Fetch the Spam Settings
            var settingsData = GetGlobalSpamSettings(usr);

            // Fetch the Ip4r Lookups
            var cachedIp4rLookups = settingsData.SpamCheckSettings.spamIp4rLookups;

            // Cached variables for code simplicity
            name = name.ToLowerInvariant();

            // Only the first lookup with a matching name is removed, and the break keeps the
            // enumeration from going on over the changed list. A name that is not found still
            // saves the settings unchanged.
            foreach (var l in cachedIp4rLookups)
            {
                if (l.name.EqualsInvariant(name))
                {
                    cachedIp4rLookups.Remove(l);
                    break;
                }
            }

            // Finally updating the data on the server
            SetGlobalSpamSettings(usr, settingsData);
        }

        /// <summary>
        /// Gets an Ip4r lookup
        /// </summary>
        /// <param name="usr">the user</param>
        /// <param name="name">the name of the Ip4r lookup to return</param>
        /// <returns>Returns the specific IP4r lookup or null, if not found</returns>
        public static Ip4rLookup GetSpamIp4rLookup(UserData usr, string name)
        {
            // The name is compared without regard to case, using the invariant culture. The first
            // match wins, and null means that no lookup has this name.
            Ip4rLookup ret = null;

            //find matched Ip4rLookup and return it
            foreach (var l in GetGlobalSpamSettings(usr).SpamCheckSettings.spamIp4rLookups)
                if (String.Compare(l.name, name, true, CultureInfo.InvariantCulture) == 0)
                {
                    ret = l;
                    break;
                }

            return ret;
        }

        /// <summary>
        /// Sends the raw settings bytes to the service, which decides whether they are accepted.
        /// </summary>
        public static bool SpamSettingsUpload(UserData usr, byte[] data)
        {
            return SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.SpamSettingsUpload(sessionStr, data));
        }

        /// <summary>
        /// Returns the spam settings as bytes, in the form that SpamSettingsUpload takes.
        /// </summary>
        public static byte[] SpamSettingsDownload(UserData usr)
        {
            return SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.SpamSettingsDownload(sessionStr));
        }
        #endregion

        #region DomainAlias
        /// <summary>
        /// Gets a list of domain aliases
        /// </summary>
        /// <param name="usr">The user</param>
        /// <returns>An array of <see cref="DomainAliasData" /></returns>
        public static DomainAliasData[] GetDomainAliases(UserData usr, string domainName)
        {
            return SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.GetDomainAliases(sessionStr, domainName));
        }

        /// <summary>
        /// Gets the list of domain aliases for the current domain.
        /// </summary>
        /// <param name="usr">The logged in user's data.</param>
        /// <returns>An array of domain alias objects with data attribues filled in.</returns>
        public static DomainAliasData[] GetDomainAliases(UserData usr)
        {
            return SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.GetDomainAliases(sessionStr));
        }

        /// <summary>
        /// Adds a domain alias
        /// </summary>
        /// <param name="usr">The user</param>
        /// <param name="aliasName">The alias domain name</param>
        /// <param name="domainName">The domain to add the alias to</param>
        /// <param name="checkMx"><c>true</c> to check MX records</param>
        public static void AddDomainAlias(UserData usr, string aliasName, string domainName, bool checkMx)
        {
            SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.AddDomainAlias(sessionStr, aliasName, domainName, checkMx));
        }

        /// <summary>
        /// Adds a domain alias
        /// </summary>
        /// <param name="usr">The user</param>
        /// <param name="aliasName">The alias domain name</param>
        /// <param name="domainName">The domain to add the alias to</param>
        public static void AddDomainAlias(UserData usr, string aliasName, string domainName)
        {
            // This overload always asks for an MX record check.
            SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.AddDomainAlias(sessionStr, aliasName, domainName, true));
        }

        /// <summary>
        /// Deletes a domain alias
        /// </summary>
        /// <param name="usr">The user</param>
        /// <param name="aliasName">The alias name to delete</param>
        public static void DeleteDomainAlias(UserData usr, string aliasName)
        {
            SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.DeleteDomainAlias(sessionStr, aliasName));
        }

        /// <summary>
        /// Edits a domain alias
        /// </summary>
        /// <param name="usr">The user</param>
        /// <param name="oldName">The old alias name</param>
        /// <param name="newName">The new alias name</param>
        /// <param name="domain">The parent domain</param>
        /// <param name="verifyMx"><c>true</c> to check MX records</param>
        public static void EditDomainAlias(UserData usr, string oldName, string newName, string domain, bool verifyMx)
        {
            SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.EditDomainAlias(sessionStr, oldName, newName, domain, verifyMx));
        }

        #endregion

        #region StsSync

        /// <summary>
        /// Gets the user that owns a sync lookup key
        /// </summary>
        /// <param name="lookupGuid">The sync lookup key</param>
        /// <returns>the user data</returns>
        public static UserData GetUserFromSyncLookupGuid(string lookupGuid)
        {
            // Runs without a user session, since the lookup key alone finds the user. Unlike the
            // methods below it, this one lets the not-connected error reach the caller.
            RemoteMail.ThrowErrorIfNotConnected();
            using (new RemotingTracker())
                return RemoteMail.mail.GetUserFromSyncLookupGuid(lookupGuid);
        }

        /// <summary>
        /// Gets the remote system sent mail sync data
        /// </summary>
        /// <param name="usr">the user calling this</param>
        /// <param name="email">the email account</param>
        /// <returns>the data</returns>
        public static StsMapConfig GetStsLinks(UserData usr, string email, string listGuid)
        {
            return SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.GetStsLinks(sessionStr, email, listGuid));
        }

        /// <summary>
        /// Updates an account's sync data
        /// </summary>
        /// <param name="usr">the user calling this</param>
        /// <param name="email">the email account</param>
        /// <param name="listGuid">The GUID of the list that this sync applies to (NOT the list member's GUID, but the actual list)</param>
        /// <param name="linksToUpdate">The links to update</param>
        /// <param name="linksToDelete">The links to delete</param>
        public static void UpdateStsMap(UserData usr, string email, string listGuid, StsLink[] linksToUpdate, StsLink[] linksToDelete)
        {
            SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.UpdateStsMap(sessionStr, email, listGuid, linksToUpdate, linksToDelete));
        }

        /// <summary>
        /// Deletes the sync map for the account and list under the user's session.
        /// </summary>
        public static void DeleteStsMap(UserData usr, string email, string listGuid)
        {
            SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.DeleteStsMap(sessionStr, email, listGuid));
        }

        /// <summary>
        /// Gets the remote system sent mail sync data for a domain
        /// </summary>
        /// <param name="usr">the user calling this</param>
        /// <param name="domainName">the domain</param>
        /// <param name="listGuid">The list to get data from</param>
        /// <returns>the data</returns>
        public static StsMapConfig GetDomainStsLinks(UserData usr, string domainName, string listGuid)
        {
            return SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.GetDomainStsLinks(sessionStr, domainName, listGuid));
        }

        /// <summary>
        /// Updates an domain's sync data
        /// </summary>
        /// <param name="usr">the user calling this</param>
        /// <param name="domainName">the domain</param>
        /// <param name="listGuid">The GUID of the list that this sync applies to (NOT the list member's GUID, but the actual list)</param>
        /// <param name="linksToUpdate">The links to update</param>
        /// <param name="linksToDelete">The links to delete</param>
        public static void UpdateDomainStsMap(UserData usr, string domainName, string listGuid, StsLink[] linksToUpdate, StsLink[] linksToDelete)
        {
            SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.UpdateDomainStsMap(sessionStr, domainName, listGuid, linksToUpdate, linksToDelete));
        }
        #endregion

        #region PriorityOverride

        /// <summary>
        /// Gets the priority overrides for the server
        /// </summary>
        /// <param name="usr">the authenticated user</param>
        /// <returns>the priority override array</returns>
        public static PriorityOverride[] GetPriorityOverrides(UserData usr)
        {
            return SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.GetPriorityOverrides(sessionStr));
        }

        /// <summary>
        /// Gets a specific priority override
        /// </summary>
        /// <param name="usr">the authenticated user</param>
        /// <param name="address">the override</param>
        /// <returns>the priority override array</returns>
        public static PriorityOverride GetPriorityOverride(UserData usr, string address)
        {
            return SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.GetPriorityOverride(sessionStr, address));
        }

        /// <summary>
        /// Adds a priority override
        /// </summary>
        /// <param name="usr">the authenticated user</param>
        /// <param name="priorityOverride">the override to add</param>
        public static void AddPriorityOverride(UserData usr, PriorityOverride priorityOverride)
        {
            SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.AddPriorityOverride(sessionStr, priorityOverride));
        }

        /// <summary>
        /// Updates a priority override
        /// </summary>
        /// <param name="usr">the authenticated user</param>
        /// <param name="priorityOverride">the override to update</param>
        public static void UpdatePriorityOverride(UserData usr, PriorityOverride priorityOverride)
        {
            SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.UpdatePriorityOverride(sessionStr, priorityOverride));
        }

        /// <summary>
        /// Removes a priorty override
        /// </summary>
        /// <param name="usr">the authenticated user</param>
        /// <param name="address">the override to remove</param>
        public static void RemovePriorityOverride(UserData usr, string address)
        {
            SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.RemovePriorityOverride(sessionStr, address));
        }

        #endregion

        #region RSS

        /// <summary>
        /// Gets a users RSSFeeds
        /// </summary>
        /// <param name="usr">The currently logged in user.</param>
        /// <param name="domainName">The domain name of the RSS feeds.</param>
        /// <param name="userName">The user name of the RSS feeds.</param>
        /// <returns>The RSSFeed of the user</returns>
        public static RSSFeed GetRSSFeeds(UserData usr, string domainName, string userName)
        {
            return SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.GetRSSFeeds(sessionStr, domainName, userName));
        }

        /// <summary>
        /// Updates a users RSSFeeds
        /// </summary>
        /// <param name="usr">the user calling this</param>
        /// <param name="domainName">domain</param>
        /// <param name="userName">user</param>
        /// <param name="data">the new RSS feed</param>
        public static void UpdateRSSFeeds(UserData usr, string domainName, string userName, RSSFeed data)
        {
            SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.UpdateRSSFeeds(sessionStr, domainName, userName, data));
        }

        /// <summary>
        /// Gets the global RSSFeeds
        /// </summary>
        /// <returns>The RSSFeed of the user</returns>
        public static RSSFeed GetMainRSSFeeds()
        {
            // Any failure, a missing connection included, is swallowed, so null means either that
            // no feeds exist or that the call failed.
            RSSFeed ret = null;

            try
            {
                RemoteMail.ThrowErrorIfNotConnected();
                using (new RemotingTracker())
                {
                    ret = RemoteMail.mail.GetMainRSSFeeds();
                }
            }
            catch { }
            return ret;
        }

        /// <summary>
        /// Updates the global RSSFeeds
        /// </summary>
        /// <param name="data">the new RSS feed</param>
        public static void UpdateMainRSSFeeds(RSSFeed data)
        {
            // Failures, a missing connection included, are swallowed, so the caller cannot tell
            // whether the feeds were saved.
            try
            {
                RemoteMail.ThrowErrorIfNotConnected();
                using (var rt = new RemotingTracker())
                    RemoteMail.mail.UpdateMainRSSFeeds(data);
            }
            catch { }
        }

        #endregion

        #region Aliases

        /// <summary>
        /// Gets the disposable alias settings.
        /// </summary>
        /// <param name="usr">The currently logged in user.</param>
        /// <param name="domain">The domain to check.</param>
        /// <returns>The disposable alias.</returns>
        public static Alias GetDisposableAlias(UserData usr, string domain)
        {
            // The user data goes to the service as well as the session string.
            return SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.GetDisposableAlias(usr, sessionStr, domain));
        }

        /// <summary>
        /// Adds an alias
        /// </summary>
        /// <param name="usr">the user calling this</param>
        /// <param name="domain">the domain</param>
        /// <param name="forwardData">the alias data</param>
        public static void AddAlias(UserData usr, string domain, Alias forwardData)
        {
            SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.AddAlias(sessionStr, domain, forwardData));
        }

        /// <summary>
        /// Deletes an alias
        /// </summary>
        /// <param name="usr">the user calling this</param>
        /// <param name="domain">the domain</param>
        /// <param name="forwardName">the alias</param>
        public static void DeleteAlias(UserData usr, string domain, string forwardName)
        {
            SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.DeleteAlias(sessionStr, domain, forwardName));
        }

        /// <summary>
        /// Updates an alias
        /// </summary>
        /// <param name="usr">the user calling this</param>
        /// <param name="domain">the domain</param>
        /// <param name="forwardData">the alias data</param>
        public static void UpdateAlias(UserData usr, string domain, Alias forwardData)
        {
            SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.UpdateAlias(sessionStr, domain, forwardData));
        }
        #endregion

        #region Calendar

        /// <summary>
        /// Removes an entire user calendar.
        /// </summary>
        /// <param name="usr">The user to authenticate with.</param>
        /// <param name="domainName">The domain of the calendar to remove.</param>
        /// <param name="userName">The user of the calendar to remove.</param>
        /// <param name="calendarName">The name of the calendar to remove.</param>
        /// <returns><c>false</c> if the calendar was not removed because it was the last remaining folder, <c>true</c> if it was removed.</returns>
        public static bool RemoveUsersCalendar(UserData usr, string domainName, string userName, string calendarName)
        {
            // False means that the calendar was kept because it was the user's last remaining
            // folder.
            return SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.RemoveUsersCalendar(sessionStr, domainName, userName, calendarName));
        }

        /// <summary>
        /// Gets a small list of calendars events with all their info.
        /// </summary>
        /// <param name="usr">The user to authenticate with.</param>
        /// <param name="domainName">The domain to get events for.</param>
        /// <param name="userName">The user to get events for.</param>
        /// <param name="calendarName">The folder to get events for</param>
        /// <param name="ids">The ids to fetch</param>
        /// <returns>The information for each calendar</returns>
        public static Dictionary<string, CalendarEventData> GetSpecificCalendarEvents(UserData usr, string domainName, string userName, string calendarName, List<string> ids)
        {
            return SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.GetSpecificCalendarEvents(sessionStr, domainName, userName, calendarName, ids));
        }

        /// <summary>
        /// Gets a list of calendar events.
        /// </summary>
        /// <param name="usr">The user to authenticate with.</param>
        /// <param name="domainName">The domain to get events for.</param>
        /// <param name="userName">The user to get events for.</param>
        /// <param name="calendarName">The folder to get events for</param>
        /// <returns>The requested calendar events.</returns>
        public static CalendarData GetCalendarEvents(UserData usr, string domainName, string userName, string calendarName)
        {
            return SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.GetCalendarEvents(sessionStr, domainName, userName, calendarName));
        }

        /// <summary>
        /// Updates a list of calendar events.
        /// </summary>
        /// <param name="usr">The user to authenticate with.</param>
        /// <param name="domainName">The domain to update events for.</param>
        /// <param name="userName">The user to update events for.</param>
        /// <param name="calendarName">The folder to update events in</param>
        /// <param name="data">The events data to update.</param>
        /// <param name="source">The source of the update for tracking purposes</param>
        /// <param name="isDomainResource">Whether the calendar is for a domain resource</param>
        public static void UpdateCalendarEvents(UserData usr, string domainName, string userName, string calendarName, CalendarData data, string source = "Unknown", bool isDomainResource = false)
        {
            // ParsedHt is taken off the data for the remote call and put back afterwards, so the
            // object sent to the service never carries it while the caller still gets it back. If
            // the call throws, ParsedHt stays null on the caller's object and the cache is not
            // invalidated.
            var parsedHt = data.ParsedHt;

            data.ParsedHt = null;
            SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.UpdateCalendarEvents(sessionStr, domainName, userName, calendarName, data, source, isDomainResource));

            // Invalidating the cache
            Users.UserCache.InvalidateUsersCalendar(usr, domainName, userName, calendarName);

            // Restores the value removed before the call; this only runs when the call and the
            // cache invalidation did not throw.
            data.ParsedHt = parsedHt;
        }

        /// <summary>
        /// Updates calendar lookup data (or adds)
        /// </summary>
        /// <param name="cld">The lookup data</param>
        public static void UpdateCalendarLookupData(CalendarLookupData cld)
        {
            // Failures are swallowed, so a failed update is dropped without any sign to the
            // caller.
            try
            {
                RemoteMail.ThrowErrorIfNotConnected();
                using (new RemotingTracker())
                    RemoteMail.mail.UpdateCalendarLookupData(cld);
            }
            catch
            {
                // Isn't the end of the world
            }
        }

        /// <summary>
        /// Adds calendar lookup data. 
        /// </summary>
        /// <param name="user">The authenticated user</param>
        /// <param name="cld">The item to add/update</param>
        public static void AddCalendarLookupData(UserData user, CalendarLookupData cld)
        {
            SessionCallWithConnection(user, sessionStr => RemoteMail.mail.AddCalendarLookupData(sessionStr, cld));
        }

        /// <summary>
        /// Gets calendar lookup data by key
        /// </summary>
        /// <param name="lookupGuid">The key to fetch</param>
        /// <returns>The lookup data</returns>
        public static CalendarLookupData GetCalendarLookupData(string lookupGuid)
        {
            // Null is returned both for an unknown key and for any failure, since every exception
            // is swallowed.
            CalendarLookupData cld = null;

            try
            {
                RemoteMail.ThrowErrorIfNotConnected();
                using (new RemotingTracker())
                {
                    cld = RemoteMail.mail.GetCalendarLookupData(lookupGuid);
                }
            }
            catch { }

            return cld;
        }

        /// <summary>
        /// Gets the calendar lookup data for the current user
        /// </summary>
        /// <param name="user">The user to get for</param>
        /// <param name="emailAddress">The email address to fetch for. This should only be used if the user you're querying for can access the calendar.  In other words, an admin request against a user's calendar.</param>
        /// <returns>The lookup data</returns>
        public static CalendarLookupData[] GetCalendarLookupDataByUser(UserData user, string emailAddress)
        {
            return SessionCallWithConnection(user, sessionStr => RemoteMail.mail.GetCalendarLookupDataByUser(sessionStr, emailAddress));
        }

        /// <summary>
        /// Gets the time of the last service-side calendar update
        /// </summary>
        /// <param name="user">The user to get for</param>
        /// <param name="domainName">The domain name to check</param>
        /// <param name="userName">The user name to check</param>
        public static DateTime GetLastServiceSideCalendarUpdateUtc(UserData user, string domainName, string userName)
        {
            return SessionCallWithConnection(user, sessionStr => RemoteMail.mail.GetLastServiceSideCalendarUpdateUtc(sessionStr, domainName, userName));
        }
        #endregion

        #region Addressbook

        /// <summary>
        /// Gets a contact from an addressbook
        /// </summary>
        /// <param name="usr">authenticated user</param>
        /// <param name="email">the email</param>
        /// <param name="id">the id</param>
        /// <returns>the contact data</returns>
        public static ContactData GetContactFromAddressBook(UserData usr, string email, string id)
        {
            return SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.GetContactFromAddressBook(sessionStr, email, id));
        }

        /// <summary>
        /// Deletes a contact from an addressbook
        /// </summary>
        /// <param name="usr">authenticated user</param>
        /// <param name="email">the email</param>
        /// <param name="id">the id</param>
        public static void DeleteContactFromAddressBook(UserData usr, string email, string id)
        {
            SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.DeleteContactFromAddressBook(sessionStr, email, id));
        }

        /// <summary>
        /// Adds a contact to an addressbook
        /// </summary>
        /// <param name="usr">authenticated user</param>
        /// <param name="email">the email</param>
        /// <param name="cd">the contact of which to add</param>
        /// <returns>the id of the new object</returns>
        public static string AddContactToAddressBook(UserData usr, string email, ContactData cd)
        {
            return SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.AddContactToAddressBook(sessionStr, email, cd));
        }

        /// <summary>
        /// Searches associated items for a contact
        /// </summary>
        /// <param name="usr">the user making the request</param>
        /// <param name="ownerEmail">the owner of the items to search</param>
        /// <param name="contactEmail">the contact email</param>
        /// <param name="optionalTextQuery">an optional text query to apply to the query</param>
        /// <returns>the search results</returns>
        public static AssociatedItemSearchResults SearchContactAssociatedItems(UserData usr, string ownerEmail, string contactEmail, string optionalTextQuery)
        {
            return SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.SearchContactAssociatedItems(sessionStr, ownerEmail, contactEmail, optionalTextQuery));
        }

        #endregion

        #region Server

        /// <summary>
        /// Saves the ports the service listens on (the set GetBindingInfo read, changed).
        /// </summary>
        public static void SetBindingInfo(UserData usr, global::ZallaLio.Config.Bindings.IPBindingManager bindings)
        {
            SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.SetBindingInfo(sessionStr, bindings));
        }

        #endregion



    }
}
