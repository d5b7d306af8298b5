/*
 * Applies bulk changes on a background thread to domain settings, to user settings, and to each
 * domain's defaults for new users, and lists the domain fields such a change can target. The three
 * public starters share one lock and one thread slot. Each copies its arguments into static fields
 * and starts a worker only when no earlier worker is alive; otherwise the request is dropped
 * without notice. The workers read those statics, walk domains taken from Mail.mailman, and apply
 * every GlobalUpdate item through field switches before saving. They report progress through
 * globalUpdateIndex and globalUpdateIsRunning, which GetGlobalUpdateStatus reads without taking
 * the lock.
 */
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using EvbeDex.Common;
using EvbeDex.ZallaLio.MailStore;
using ZallaLio.RemoteInterface.DataClasses;


namespace EvbeDex.ZallaLio.Remoting
{
    /// <summary>
    /// Handles global updating of user or domain settings
    /// </summary>
    public class GlobalUpdater
    {
        /// <summary>
        /// The one worker slot shared by domain runs and user runs. A new run starts only when this
        /// is null or its thread has ended, so at most one worker started by this class is alive at
        /// a time.
        /// </summary>
        static Thread globalSettingsUpdateThread = null;
        /// <summary>
        /// Guards the check-then-start sequence in the three public starters. The worker threads
        /// and GetGlobalUpdateStatus read and write the shared statics without taking it.
        /// </summary>
        static object globalUpdateLockObj = new object();
        /// <summary>
        /// Items of the current run, used by both domain runs and user runs. The domain worker
        /// switches on each item's field and the user paths switch on its userField. Each case
        /// reads only the intValue, boolValue or strValue slot that fits the target setting, so
        /// callers must fill the matching slot.
        /// </summary>
        static GlobalUpdate[] globalDomainUpdateItems = null;
        /// <summary>
        /// Progress marker written by the workers and reset to 0 by every starter. In a domain run
        /// it holds the index of the domain most recently saved. In a user run it holds the index
        /// of the last user changed within the domain currently being walked.
        /// </summary>
        static int globalUpdateIndex = 0;
        /// <summary>
        /// Set true when a worker begins and false in its finally block, so it is cleared even when
        /// the worker throws. GetGlobalUpdateStatus uses it to decide whether to report counts at
        /// all.
        /// </summary>
        static bool globalUpdateIsRunning = false;
        /// <summary>
        /// Domain list of the most recent run that walked every domain. It stays null until the
        /// first such run, and a later single-domain user run leaves the old list in place.
        /// </summary>
        static List<Domain> domainsList = null;
        /// <summary>
        /// Target of a user run. The value "*" makes the worker walk every domain in
        /// Mail.mailman.DomainsArr; any other value is looked up by name.
        /// </summary>
        static string domainName = "";
        /// <summary>
        /// Selector passed to Domain.ListUsers. UpdateAllUserSettings sets it to "*", and
        /// UpdateUserSettings sets it to the user part taken from an address.
        /// </summary>
        static string userName = "";
		/// <summary>
		/// Selects what a user run changes: the users themselves, the domain's new-user defaults,
		/// or both. ChangeUserSettings and UpdateDomainUsers branch on it.
		/// </summary>
		static GlobalUserUpdateType userUpdateType = GlobalUserUpdateType.Settings;
		

        /// <summary>
        /// Gets the status of the current global update
        /// </summary>
        public static GlobalUpdateStatus GetGlobalUpdateStatus()
        {
            // A new status object is built on every call. The fields it copies are read without
            // globalUpdateLockObj, so the snapshot holds whatever the worker last wrote, even
            // mid-step.
            GlobalUpdateStatus status = new GlobalUpdateStatus();

            // The flag is raised inside the worker thread, so a query made right after a starter
            // returns can still find it false and report no run.
            if (globalUpdateIsRunning)
            {
                status.isRunning = true;
                // The total is the domain count of the latest all-domain run, or 0 before any such
                // run. During a single-domain or single-user run it still holds the count left by
                // an earlier all-domain run, not a number of users.
                status.totalUpdateCount = (domainsList == null ? 0 : domainsList.Count);
                // The worker stores a zero-based index, so one is added. For example, after the
                // domain at index 2 is saved this reports 3. Because starters reset the index to
                // 0, it reads 1 before the first domain has finished.
                status.finishedCount = globalUpdateIndex + 1;
            }
            else
            {
                // When no run is active, the counts keep the defaults of a new GlobalUpdateStatus.
                status.isRunning = false;
            }

            return status;
        }

        /// <summary>
        /// Updates all domain settings with changes defined in the update item
        /// </summary>
        public static void UpdateAllDomainSettings(GlobalUpdate[] updateItems)
        {
            // Holding the lock across both the alive check and Start keeps two concurrent callers
            // from each seeing an idle slot and launching two workers over the same statics.
            lock (globalUpdateLockObj)
            {
                // A request that arrives while a run is alive is ignored, not queued, and the
                // caller gets no signal. A slot whose thread has finished counts as free.
                if (globalSettingsUpdateThread == null || !globalSettingsUpdateThread.IsAlive)
                {
                    // The statics are set before Start because the worker reads them as soon as it
                    // runs. domainName, userName and userUpdateType are left as they were because
                    // the domain worker never reads them.
                    globalUpdateIndex = 0;
                    globalDomainUpdateItems = updateItems;
                    // The parameterless private overload matches the ThreadStart delegate, so this
                    // starts the domain worker rather than calling this public method again.
                    globalSettingsUpdateThread = new Thread(UpdateAllDomainSettings);
                    // As a background thread, the worker does not keep the process alive at
                    // shutdown. Domains not yet reached when the process ends are left unchanged.
                    globalSettingsUpdateThread.IsBackground = true;
                    globalSettingsUpdateThread.Start();
                }
            }
        }
        
        /// <summary>
        /// Updates all user setting with the changes defined in the update items
        /// </summary>
        /// <param name="updateItems">Items containing changes to be made to users</param>
        /// <param name="domain">The domain the users will be affected from.</param>
        /// <param name="updateType">The type of user update to perform</param>
        public static void UpdateAllUserSettings(GlobalUpdate[] updateItems, string domain, GlobalUserUpdateType updateType)
        {
            lock (globalUpdateLockObj)
            {
                // Same idle check as the domain starter. While any run, domain or user, is alive,
                // this request is dropped.
                if (globalSettingsUpdateThread == null || !globalSettingsUpdateThread.IsAlive)
                {
                    // The counter restarts here, but the user worker overwrites it with user
                    // indexes per domain, so it never counts domains in a user run.
                    globalUpdateIndex = 0;
                    globalDomainUpdateItems = updateItems;
                    // With "*" the worker walks every domain. Any other name is resolved through
                    // GetDomain, and a name that does not resolve ends the run with nothing
                    // changed.
                    domainName = domain;
                    // Every user returned by ListUsers for "*" in the targeted domain or domains
                    // is changed.
                    userName = "*";
                    userUpdateType = updateType;
                    // Resolves to the private parameterless UpdateUserSettings, which is the user
                    // worker, not to one of the public overloads.
                    globalSettingsUpdateThread = new Thread(UpdateUserSettings);
                    globalSettingsUpdateThread.IsBackground = true;
                    globalSettingsUpdateThread.Start();
                }
            }
        }

        /// <summary>
        /// Updates user settings with the changes defined in the update items
        /// </summary>
        /// <param name="updateItems">Items containing changes to be made to user</param>
        /// <param name="email">The user being updated</param>
        public static void UpdateUserSettings(GlobalUpdate[] updateItems, string email)
        {
            lock (globalUpdateLockObj)
            {
                // The same single-slot rule applies, so a single-user request made during any
                // other run is silently lost.
                if (globalSettingsUpdateThread == null || !globalSettingsUpdateThread.IsAlive)
                {
                    globalUpdateIndex = 0;
                    globalDomainUpdateItems = updateItems;
                    // The address is split by Parser into a domain part and a user part. The
                    // worker looks up the domain part and hands the user part to ListUsers.
                    domainName = Parser.StripDomain(email);
                    userName = Parser.StripUserName(email);
                    // Fixed to Settings, so a single-user run changes only that user's own
                    // settings. Neither the per-user defaults path nor the empty-domain defaults
                    // branch fires for this type.
                    userUpdateType = GlobalUserUpdateType.Settings;
                    // Starts the same user worker that UpdateAllUserSettings uses. Only the
                    // statics set above differ between the two starters.
                    globalSettingsUpdateThread = new Thread(UpdateUserSettings);
                    globalSettingsUpdateThread.IsBackground = true;
                    globalSettingsUpdateThread.Start();
                }
            }
        }

        /// <summary>
        /// Updates user setting with the changes defined in the update items
        /// </summary>
        private static void UpdateUserSettings()
        {
            // The try block exists only to clear the running flag. Exceptions from GetDomain or
            // DomainsArr are not caught here, while failures for single users are absorbed inside
            // UpdateDomainUsers.
            try
            {
                globalUpdateIsRunning = true;

                // This is an exact string comparison, so only the literal "*" selects the walk
                // over all domains.
                if (domainName != "*")
                {
                    Domain domain;
                    // When GetDomain returns false the run ends quietly; the out domain is not
                    // used on that path.
                    if (Mail.mailman.GetDomain(domainName, out domain))
                    {
                        UpdateDomainUsers(domain);
                    }
                }
                else
                {
                    // Stored in the static so that GetGlobalUpdateStatus can report the domain
                    // total while this run is going.
                    domainsList = Mail.mailman.DomainsArr;
                    // Domains are processed in list order. Because UpdateDomainUsers writes the
                    // user index into globalUpdateIndex, reported progress restarts for each
                    // domain instead of counting domains.
                    for (int j = 0; j < domainsList.Count; j++)
                        UpdateDomainUsers(domainsList[j]);
                }
            }
            finally
            {
                globalUpdateIsRunning = false;
            }
        }

        /// <summary>
        /// Changes the settings of the domain's users that userName lists, one at a time; a domain
        /// without such users still gets its new-user defaults.
        /// </summary>
        private static void UpdateDomainUsers(Domain domain)
        {
            // The static userName, either "*" or a single user part, selects the users. The
            // returned array is walked by index, one user at a time.
            User[] users = domain.ListUsers(userName);
            for (int i = 0; i < users.Length; i++)
            {
                // Each user gets its own try, so a user that fails to load, change or save is
                // skipped and the rest of the domain still runs. The exception is discarded.
                try
                {
                    // Users not yet loaded are loaded first, so ChangeUserSettings edits and saves
                    // a loaded user. A failing Load skips that user through the catch below.
                    if (!users[i].IsLoaded)
                        users[i].Load();

                    // For the DefaultUserSettingsOnly and DefaultsAndUserSettings types, this also
                    // rewrites and saves the domain defaults once per user. A domain of ten users
                    // therefore saves the same defaults ten times.
                    ChangeUserSettings(users[i], domain);
                    // Set only after the change succeeds, so a failing user leaves the previous
                    // index in place.
                    globalUpdateIndex = i;
                }
                catch (System.Exception)
                { }
            }
            // When ListUsers returns no users, the per-user path never reaches the defaults, so
            // this branch applies them directly once. Type Settings skips it, and so does any run
            // that found at least one user.
            if (users.Length == 0 && (userUpdateType == GlobalUserUpdateType.DefaultUserSettingsOnly || userUpdateType == GlobalUserUpdateType.DefaultsAndUserSettings))
            {
                try
                {
                    // Every item is applied in memory before the single save below. An exception
                    // from any item abandons the remaining items and the save, and is discarded.
                    foreach (GlobalUpdate updateItem in globalDomainUpdateItems)
                        UpdateDomainUserDefaults(domain, updateItem);
                    domain.SaveSettings();
                }
                catch (System.Exception)
                { }
            }
        }

		/// <summary>
		/// Changes the domain and user settings based on the user update item and user update type
		/// </summary>
		/// <param name="user">The user to be updated</param>
		/// <param name="domain">The users domain</param>
		private static void ChangeUserSettings(User user, Domain domain)
		{
			// Defaults are changed only when a domain is passed and the type asks for them.
			// Keeping this false for a null domain keeps the defaults write and
			// domain.SaveSettings below from being reached.
			bool updateDefaultSettings = false;
			if (domain != null)
			{
				// DefaultUserSettingsOnly and DefaultsAndUserSettings both turn on the defaults
				// change; any other type leaves the defaults untouched.
				switch (userUpdateType)
				{
				case GlobalUserUpdateType.DefaultUserSettingsOnly:
					updateDefaultSettings = true;
					break;
				case GlobalUserUpdateType.DefaultsAndUserSettings:
					updateDefaultSettings = true;
					break;
				default:
					break;
				}
			}

			bool updateUserSettings = false;
			// Settings and DefaultsAndUserSettings turn on the user change.
			// DefaultUserSettingsOnly thus changes only defaults, DefaultsAndUserSettings changes
			// both, and a type matching neither switch changes and saves nothing.
			switch (userUpdateType)
			{
				case GlobalUserUpdateType.Settings:
					updateUserSettings = true;
					break;
				case GlobalUserUpdateType.DefaultsAndUserSettings:
					updateUserSettings = true;
					break;
				default:
					break;
			}

			// Items are applied in array order to in-memory objects, so when two items target the
			// same field the later one wins. Nothing is saved until all items are applied.
			foreach (GlobalUpdate updateItem in globalDomainUpdateItems)
			{
				if (updateDefaultSettings)
					UpdateDomainUserDefaults(domain, updateItem);
				if (updateUserSettings)
					UpdateUserSettings(user, updateItem);
			}

			// The domain is saved before the user. If the domain save throws, the user is not
			// saved, and the exception reaches the per-user catch in UpdateDomainUsers.
			if (updateDefaultSettings)
				domain.SaveSettings();
			if (updateUserSettings)
				user.Save();
		}


		/// <summary>
        /// Updates the user settings based on the user update item
        /// </summary>
        /// <param name="user">The user to be updated</param>
        /// <param name="updateItem">The update item describing the change</param>
        private static void UpdateUserSettings(User user, GlobalUpdate updateItem)
        {
            // Switches on userField, the user-side field id. An id with no case here is ignored
            // without error, and the user is still saved by the caller.
            switch (updateItem.userField)
            {
                case GlobalUserUpdateFieldType.autoPopupReminders:
                    user.Settings.autoPopupReminders = updateItem.boolValue;
                    break;

                case GlobalUserUpdateFieldType.autoSaveDraftTime:
                    user.Settings.autoSaveDraftTime = updateItem.intValue;
                    break;

                case GlobalUserUpdateFieldType.blockImages:
                    user.Settings.blockImages = updateItem.boolValue;
                    break;

                case GlobalUserUpdateFieldType.composeFont:
                    user.Settings.composeFont = updateItem.strValue;
                    break;

                case GlobalUserUpdateFieldType.composeFontSize:
                    user.Settings.composeFontSize = updateItem.strValue;
                    break;

                case GlobalUserUpdateFieldType.composeMethod:
                    user.Settings.composeMethod = updateItem.strValue;
                    break;

                case GlobalUserUpdateFieldType.deleteMailOnForward:
                    user.Settings.deleteMailOnForward = updateItem.boolValue;
                    break;

                case GlobalUserUpdateFieldType.deleteOption:
                    // Matching ignores case through ToLowerInvariant, so "AutoPurge" and
                    // "autopurge" both match. Any other string leaves deleteOption unchanged. A
                    // null strValue throws here and the caller's per-user catch skips that user.
                    switch (updateItem.strValue.ToLowerInvariant())
                    {
                        case "movetodeletedfolder":
                            user.Settings.deleteOption = global::ZallaLio.Config.UserSettings.MailDeleteOptions.MoveToDeletedFolder;
                            break;
                        case "autopurge":
                            user.Settings.deleteOption = global::ZallaLio.Config.UserSettings.MailDeleteOptions.AutoPurge;
                            break;
                        case "markdeleted":
                            user.Settings.deleteOption = global::ZallaLio.Config.UserSettings.MailDeleteOptions.MarkDeleted;
                            break;
                        case "markdeletedandhide":
                            user.Settings.deleteOption = global::ZallaLio.Config.UserSettings.MailDeleteOptions.MarkDeletedAndHide;
                            break;
                    }
                    break;

                case GlobalUserUpdateFieldType.dictionaryLanguage:
                    user.Settings.dictionaryLanguage = updateItem.strValue;
                    break;

		case GlobalUserUpdateFieldType.disableGreyListing:
                    // The update field spelled disableGreyListing writes the settings member
                    // spelled disableGreylisting.
                    user.Settings.disableGreylisting = updateItem.boolValue;
                    break;
                
		case GlobalUserUpdateFieldType.disableReminders:
                    user.Settings.disableReminders = updateItem.boolValue;
                    break;

                case GlobalUserUpdateFieldType.embedReplies:
                    user.Settings.embedReplies = updateItem.boolValue;
                    break;

                case GlobalUserUpdateFieldType.enableDomainKeySigning:
                    user.Settings.enableDomainKeySigning = updateItem.boolValue;
                    break;
                
		case GlobalUserUpdateFieldType.enableSilverlightChartAnimation:
                    user.Settings.enableSilverlightChartAnimation = updateItem.boolValue;
                    break;

		case GlobalUserUpdateFieldType.enableSounds:
                    user.Settings.enableSounds = updateItem.boolValue;
                    break;

                case GlobalUserUpdateFieldType.forwardAs:
                    user.Settings.forwardAs = updateItem.strValue;
                    break;

                case GlobalUserUpdateFieldType.forwardingAddress:
                    // Replaces the whole forward list with the comma-split string without
                    // trimming. For example, "a@x,b@y" gives two entries, while "a@x, b@y" gives a
                    // second entry with a leading space.
                    user.ForwardList = updateItem.strValue.Split(',');
                    break;

                case GlobalUserUpdateFieldType.headerDisplay:
                    // Only "basic" and "full" are recognized, in any case; any other string keeps
                    // the current header display.
                    switch (updateItem.strValue.ToLowerInvariant())
                    {
                        case "basic":
                            user.Settings.headerDisplay = global::ZallaLio.Config.UserSettings.HeaderDisplayOptions.Basic;
                            break;

                        case "full":
                            user.Settings.headerDisplay = global::ZallaLio.Config.UserSettings.HeaderDisplayOptions.Full;
                            break;
                    }
                    break;

                case GlobalUserUpdateFieldType.hideFromLdap:
                    // hideFromLdap, lockPassword and mailboxSize write members of the user object
                    // itself rather than user.Settings.
                    user.HiddenFromLDAP = updateItem.boolValue;
                    break;

                case GlobalUserUpdateFieldType.lockPassword:
                    user.LockPassword = updateItem.boolValue;
                    break;

                case GlobalUserUpdateFieldType.mailboxSize:
                    user.maxMailboxSize = updateItem.intValue;
                    break;

		case GlobalUserUpdateFieldType.maxMessagesPerHourEnabled:
                    // The update field maxMessagesPerHourEnabled writes the settings member
                    // maxMessagesSentPerHourEnabled, and maxMessagesPerHour writes
                    // maxMessagesSentPerHour.
                    user.Settings.maxMessagesSentPerHourEnabled = updateItem.boolValue;
                    break;

                case GlobalUserUpdateFieldType.maxMessagesPerHour:
                    user.Settings.maxMessagesSentPerHour = updateItem.intValue;
                    break;

		case GlobalUserUpdateFieldType.maxSmtpOutBandwidthPerHourEnabled:
                    user.Settings.maxSmtpOutBandwidthPerHourEnabled = updateItem.boolValue;
                    break;

                case GlobalUserUpdateFieldType.maxSmtpOutBandwidthPerHour:
                    user.Settings.maxSmtpOutBandwidthPerHour = updateItem.intValue;
                    break;
                
		case GlobalUserUpdateFieldType.messageRefreshRateInSeconds:
                    user.Settings.messageRefreshRateInSeconds = updateItem.intValue;
                    break;

		case GlobalUserUpdateFieldType.messagesPerPage:
                    user.Settings.messagesPerPage = updateItem.intValue;
                    break;

		case GlobalUserUpdateFieldType.openMessageInWindow:
                    user.Settings.openMessageInWindow = updateItem.boolValue;
                    break;

		case GlobalUserUpdateFieldType.popupCalendars:
                    user.Settings.popupCalendars = updateItem.boolValue;
                    break;

		case GlobalUserUpdateFieldType.popupContacts:
                    user.Settings.popupContacts = updateItem.boolValue;
                    break;

		case GlobalUserUpdateFieldType.popupNotes:
                    user.Settings.popupNotes = updateItem.boolValue;
                    break;

		case GlobalUserUpdateFieldType.popupTasks:
                    user.Settings.popupTasks = updateItem.boolValue;
                    break;

		case GlobalUserUpdateFieldType.plusAddressingEnabled:
                    user.Settings.plusAddressingEnabled = updateItem.boolValue;
                    break;

                case GlobalUserUpdateFieldType.plusAddressingFolder:
                    user.Settings.plusAddressingFolder = updateItem.strValue;
                    break;

		case GlobalUserUpdateFieldType.popupNewMessage:
                    user.Settings.popupNewMessage = updateItem.boolValue;
                    break;
                
		case GlobalUserUpdateFieldType.closeMessage:
                    user.Settings.closeMessage = updateItem.boolValue;
                    break;

		case GlobalUserUpdateFieldType.previewAutoPreview:
                    user.Settings.previewAutoPreview = updateItem.boolValue;
                    break;

		case GlobalUserUpdateFieldType.previewAutoMarkAsRead:
                    user.Settings.previewAutoMarkAsRead = updateItem.boolValue;
                    break;

		case GlobalUserUpdateFieldType.previewOnRight:
                    user.Settings.previewOnRight = updateItem.boolValue;
                    break;

		case GlobalUserUpdateFieldType.previewUsePreview:
                    user.Settings.previewUsePreview = updateItem.boolValue;
                    break;

		case GlobalUserUpdateFieldType.replyMessageIndicator:
                    user.Settings.replyMessageIndicator = updateItem.strValue;
                    break;

		case GlobalUserUpdateFieldType.reportChartType:
                    // Case-insensitive. Any string other than standard or silverlight leaves the
                    // chart type as it was.
                    switch (updateItem.strValue.ToLowerInvariant())
                    {
                        case "standard":
                            user.Settings.reportChartType = global::ZallaLio.Config.Reporting.ReportChartType.Standard;
                            break;

                        case "silverlight":
                            user.Settings.reportChartType = global::ZallaLio.Config.Reporting.ReportChartType.Silverlight;
                            break;
                    }
                    break;

		case GlobalUserUpdateFieldType.requestReceipts:
                    user.Settings.requestReceipts = updateItem.boolValue;
                    break;
                
		case GlobalUserUpdateFieldType.autoTrustRecipients:
                    user.Settings.autoTrustRecipients = updateItem.boolValue;
                    break;

		case GlobalUserUpdateFieldType.saveCopyAsSent:
                    user.Settings.saveCopyAsSent = updateItem.boolValue;
                    break;

		case GlobalUserUpdateFieldType.scrollMenu:
                    user.Settings.scrollMenu = updateItem.boolValue;
                    break;

		case GlobalUserUpdateFieldType.sortBy:
                    // Five sort keys are recognized, ignoring case; any other string leaves sortBy
                    // unchanged.
                    switch (updateItem.strValue.ToLowerInvariant())
                    {
                        case "date":
                            user.Settings.sortBy = global::ZallaLio.Config.UserSettings.MessageSortingOptions.Date;
                            break;

                        case "from":
                            user.Settings.sortBy = global::ZallaLio.Config.UserSettings.MessageSortingOptions.From;
                            break;
                            
			            case "internaldate":
                            user.Settings.sortBy = global::ZallaLio.Config.UserSettings.MessageSortingOptions.InternalDate;
                            break;

                        case "size":
                            user.Settings.sortBy = global::ZallaLio.Config.UserSettings.MessageSortingOptions.Size;
                            break;

                        case "subject":
                            user.Settings.sortBy = global::ZallaLio.Config.UserSettings.MessageSortingOptions.Subject;
                            break;
                    }
                    break;

		case GlobalUserUpdateFieldType.serviceLevelMapWebAccess:
                    // serviceLevelMap is a set of flags. True ORs the WebMail bit in, and false
                    // clears only that bit with AND NOT, leaving other services as they were. For
                    // example, a map holding WebMail and Imap, updated with false, keeps only
                    // Imap.
                    if  (updateItem.boolValue)
                    {
                        user.Settings.serviceLevelMap = user.Settings.serviceLevelMap | global::ZallaLio.Config.Security.UserServicePermissions.WebMail;
                    }
                    else
                    {
                        user.Settings.serviceLevelMap = user.Settings.serviceLevelMap & ~global::ZallaLio.Config.Security.UserServicePermissions.WebMail;
                    }
                    break;
                    
		case GlobalUserUpdateFieldType.serviceLevelMapIMAP:
                    // Same single-bit toggle as web access, applied to the Imap flag only.
                    if (updateItem.boolValue)
                    {
                        user.Settings.serviceLevelMap = user.Settings.serviceLevelMap | global::ZallaLio.Config.Security.UserServicePermissions.Imap;
                    }
                    else
                    {
                        user.Settings.serviceLevelMap = user.Settings.serviceLevelMap & ~global::ZallaLio.Config.Security.UserServicePermissions.Imap;
                    }
                    break;

		case GlobalUserUpdateFieldType.serviceLevelMapActiveSync:
                    // Same single-bit toggle, applied to the ActiveSync flag only.
                    if (updateItem.boolValue)
                    {
                        user.Settings.serviceLevelMap = user.Settings.serviceLevelMap | global::ZallaLio.Config.Security.UserServicePermissions.ActiveSync;
                    }
                    else
                    {
                        user.Settings.serviceLevelMap = user.Settings.serviceLevelMap & ~global::ZallaLio.Config.Security.UserServicePermissions.ActiveSync;
                    }
                    break;
                    
		case GlobalUserUpdateFieldType.serviceLevelMapPop:
                    // Same single-bit toggle, applied to the Pop flag only.
                    if (updateItem.boolValue)
                    {
                        user.Settings.serviceLevelMap = user.Settings.serviceLevelMap | global::ZallaLio.Config.Security.UserServicePermissions.Pop;
                    }
                    else
                    {
                        user.Settings.serviceLevelMap = user.Settings.serviceLevelMap & ~global::ZallaLio.Config.Security.UserServicePermissions.Pop;
                    }
                    break;
                    
		case GlobalUserUpdateFieldType.serviceLevelMapSmtp:
                    // For a user whose Security marks them as a domain admin, OutgoingSmtp stays
                    // set even when boolValue is false. The new-user defaults switch has no such
                    // check.
                    if (updateItem.boolValue || user.Security.isDomainAdmin)
                    {
                        user.Settings.serviceLevelMap = user.Settings.serviceLevelMap | global::ZallaLio.Config.Security.UserServicePermissions.OutgoingSmtp;
                    }
                    else
                    {
                        user.Settings.serviceLevelMap = user.Settings.serviceLevelMap & ~global::ZallaLio.Config.Security.UserServicePermissions.OutgoingSmtp;
                    }
                    break;

		case GlobalUserUpdateFieldType.sortDescending:
                    user.Settings.sortDescending = updateItem.boolValue;
                    break;

		case GlobalUserUpdateFieldType.startupPage:
                    user.Settings.startupPage = updateItem.strValue;
                    break;

		case GlobalUserUpdateFieldType.syncPanels:
                    user.Settings.syncPanels = updateItem.boolValue;
                    break;

		case GlobalUserUpdateFieldType.textEncoding:
                    user.Settings.textEncoding = updateItem.intValue;
                    break;

		case GlobalUserUpdateFieldType.timeZoneIndex:
                    user.Settings.timeZoneIndex = updateItem.intValue;
                    break;

		case GlobalUserUpdateFieldType.upcomingEventsDuration:
                    user.Settings.upcomingEventsDuration = updateItem.intValue;
                    break;

		case GlobalUserUpdateFieldType.enablePopRetrieval:
                    // The two retrieval switches are members of the user object itself, not of
                    // user.Settings.
                    user.enablePopRetrieval = updateItem.boolValue;
                    break;

		case GlobalUserUpdateFieldType.enableImapRetrieval:
                    user.enableImapRetrieval = updateItem.boolValue;
                    break;

		case GlobalUserUpdateFieldType.viewMessagesAs:
                    user.Settings.viewMessagesAs = updateItem.strValue;
                    break;
            }
        }


		/// <summary>
		/// Updates the user defaults domain settings
		/// </summary>
		/// <param name="domain">The domain that contains the user default settings</param>
		/// <param name="updateItem">The update item containg the changes to make</param>
		private static void UpdateDomainUserDefaults(Domain domain, GlobalUpdate updateItem)
		{
			// Mirrors the user switch but writes domain.settings.NewUserDefaultSettings, which the
			// caller saves. The hourly message and bandwidth limits, reportChartType and
			// enableSilverlightChartAnimation have no case here, so they never reach the defaults.
			switch (updateItem.userField)
			{
				case GlobalUserUpdateFieldType.autoPopupReminders:
					domain.settings.NewUserDefaultSettings.autoPopupReminders = updateItem.boolValue;
					break;
				case GlobalUserUpdateFieldType.autoSaveDraftTime:
					domain.settings.NewUserDefaultSettings.autoSaveDraftTime = updateItem.intValue;
					break;
				case GlobalUserUpdateFieldType.blockImages:
					domain.settings.NewUserDefaultSettings.blockImages = updateItem.boolValue;
					break;
				case GlobalUserUpdateFieldType.composeFont:
					domain.settings.NewUserDefaultSettings.composeFont = updateItem.strValue;
					break;
				case GlobalUserUpdateFieldType.composeFontSize:
					domain.settings.NewUserDefaultSettings.composeFontSize = updateItem.strValue;
					break;
				case GlobalUserUpdateFieldType.composeMethod:
					domain.settings.NewUserDefaultSettings.composeMethod = updateItem.strValue;
					break;
				case GlobalUserUpdateFieldType.deleteMailOnForward:
					domain.settings.NewUserDefaultSettings.deleteMailOnForward = updateItem.boolValue;
					break;
				case GlobalUserUpdateFieldType.deleteOption:
					// The defaults receive the delete option as the raw string, not mapped to an
					// enum value as on the user side.
					domain.settings.NewUserDefaultSettings.DeletedMessageAction = updateItem.strValue; 
					break;
				case GlobalUserUpdateFieldType.dictionaryLanguage:
					domain.settings.NewUserDefaultSettings.dictionaryLanguage = updateItem.strValue;
					break;
				case GlobalUserUpdateFieldType.disableGreyListing:
					domain.settings.NewUserDefaultSettings.disableGreylisting = updateItem.boolValue;
					break;
				case GlobalUserUpdateFieldType.disableReminders:
					domain.settings.NewUserDefaultSettings.disableReminders = updateItem.boolValue;
					break;
				case GlobalUserUpdateFieldType.embedReplies:
					domain.settings.NewUserDefaultSettings.embedReplies = updateItem.boolValue;
					break;
				case GlobalUserUpdateFieldType.enableDomainKeySigning:
					domain.settings.NewUserDefaultSettings.enableDomainKeySigning = updateItem.boolValue;
					break;
				case GlobalUserUpdateFieldType.enableSounds:
					domain.settings.NewUserDefaultSettings.enableSounds = updateItem.boolValue;
					break;
				case GlobalUserUpdateFieldType.forwardAs:
					domain.settings.NewUserDefaultSettings.forwardAs = updateItem.strValue;
					break;
				case GlobalUserUpdateFieldType.forwardingAddress:
					// The forwarding address is stored as one unsplit string, whereas the user
					// side splits it on commas into a list.
					domain.settings.NewUserDefaultSettings.forwardingAddress = updateItem.strValue;
					break;
				case GlobalUserUpdateFieldType.headerDisplay:
					// The string-to-enum conversion is delegated to MailSettingsConversions here,
					// instead of the inline match used for users.
					domain.settings.NewUserDefaultSettings.headerDisplay = MailSettingsConversions.StringToHeaderDisplayOptions(updateItem.strValue);
					break;
				case GlobalUserUpdateFieldType.hideFromLdap:
					domain.settings.NewUserDefaultSettings.HideFromLdap = updateItem.boolValue;
					break;
				case GlobalUserUpdateFieldType.lockPassword:
					domain.settings.NewUserDefaultSettings.lockPassword = updateItem.boolValue;
					break;
				case GlobalUserUpdateFieldType.mailboxSize:
					// The update field mailboxSize writes the defaults member MailboxSize from
					// intValue.
					domain.settings.NewUserDefaultSettings.MailboxSize = updateItem.intValue;
					break;
				case GlobalUserUpdateFieldType.messageRefreshRateInSeconds:
					domain.settings.NewUserDefaultSettings.messageRefreshRateInSeconds = updateItem.intValue;
					break;
				case GlobalUserUpdateFieldType.messagesPerPage:
					domain.settings.NewUserDefaultSettings.messagesPerPage = updateItem.intValue;
					break;
				case GlobalUserUpdateFieldType.openMessageInWindow:
					domain.settings.NewUserDefaultSettings.openMessageInWindow = updateItem.boolValue;
					break;
				case GlobalUserUpdateFieldType.popupCalendars:
					domain.settings.NewUserDefaultSettings.popupCalendars = updateItem.boolValue;
					break;
				case GlobalUserUpdateFieldType.popupContacts:
					domain.settings.NewUserDefaultSettings.popupContacts = updateItem.boolValue;
					break;
				case GlobalUserUpdateFieldType.popupNotes:
					domain.settings.NewUserDefaultSettings.popupNotes = updateItem.boolValue;
					break;
				case GlobalUserUpdateFieldType.popupTasks:
					domain.settings.NewUserDefaultSettings.popupTasks = updateItem.boolValue;
					break;
				case GlobalUserUpdateFieldType.plusAddressingEnabled:
					domain.settings.NewUserDefaultSettings.plusAddressingEnabled = updateItem.boolValue;
					break;
				case GlobalUserUpdateFieldType.plusAddressingFolder:
					domain.settings.NewUserDefaultSettings.plusAddressingFolder = updateItem.strValue;
					break;
				case GlobalUserUpdateFieldType.popupNewMessage:
					domain.settings.NewUserDefaultSettings.popupNewMessage = updateItem.boolValue;
					break;
				case GlobalUserUpdateFieldType.closeMessage:
					domain.settings.NewUserDefaultSettings.closeMessage = updateItem.boolValue;
					break;
				case GlobalUserUpdateFieldType.previewAutoPreview:
					domain.settings.NewUserDefaultSettings.previewAutoPreview = updateItem.boolValue;
					break;
				case GlobalUserUpdateFieldType.previewAutoMarkAsRead:
					domain.settings.NewUserDefaultSettings.previewAutoMarkAsRead = updateItem.boolValue;
					break;
				case GlobalUserUpdateFieldType.previewOnRight:
					domain.settings.NewUserDefaultSettings.previewOnRight = updateItem.boolValue;
					break;
				case GlobalUserUpdateFieldType.previewUsePreview:
					domain.settings.NewUserDefaultSettings.previewUsePreview = updateItem.boolValue;
					break;
				case GlobalUserUpdateFieldType.replyMessageIndicator:
					domain.settings.NewUserDefaultSettings.replyMessageIndicator = updateItem.strValue;
					break;
				case GlobalUserUpdateFieldType.requestReceipts:
					domain.settings.NewUserDefaultSettings.requestReceipts = updateItem.boolValue;
					break;
				case GlobalUserUpdateFieldType.autoTrustRecipients:
					domain.settings.NewUserDefaultSettings.autoTrustRecipients = updateItem.boolValue;
					break;
				case GlobalUserUpdateFieldType.saveCopyAsSent:
					domain.settings.NewUserDefaultSettings.saveCopyAsSent = updateItem.boolValue;
					break;
				case GlobalUserUpdateFieldType.scrollMenu:
					domain.settings.NewUserDefaultSettings.scrollMenu = updateItem.boolValue;
					break;
				case GlobalUserUpdateFieldType.sortBy:
					// Conversion of the sort string is delegated to MailSettingsConversions, like
					// headerDisplay above.
					domain.settings.NewUserDefaultSettings.sortBy = MailSettingsConversions.StringToMessageSortingOptions(updateItem.strValue);
					break;
				case GlobalUserUpdateFieldType.sortDescending:
					domain.settings.NewUserDefaultSettings.sortDescending = updateItem.boolValue;
					break;
				case GlobalUserUpdateFieldType.startupPage:
					domain.settings.NewUserDefaultSettings.startupPage = updateItem.strValue;
					break;
				case GlobalUserUpdateFieldType.syncPanels:
					domain.settings.NewUserDefaultSettings.syncPanels = updateItem.boolValue;
					break;
				case GlobalUserUpdateFieldType.textEncoding:
					domain.settings.NewUserDefaultSettings.textEncoding = updateItem.intValue;
					break;
				case GlobalUserUpdateFieldType.timeZoneIndex:
					domain.settings.NewUserDefaultSettings.timeZoneIndex = updateItem.intValue;
					break;
				case GlobalUserUpdateFieldType.upcomingEventsDuration:
					domain.settings.NewUserDefaultSettings.upcomingEventsDuration = updateItem.intValue;
					break;
				case GlobalUserUpdateFieldType.enablePopRetrieval:
					domain.settings.NewUserDefaultSettings.enablePopRetrieval = updateItem.boolValue;
					break;
				case GlobalUserUpdateFieldType.enableImapRetrieval:
					domain.settings.NewUserDefaultSettings.enableImapRetrieval = updateItem.boolValue;
					break;
				case GlobalUserUpdateFieldType.viewMessagesAs:
					domain.settings.NewUserDefaultSettings.viewMessagesAs = updateItem.strValue;
					break;
				case GlobalUserUpdateFieldType.serviceLevelMapWebAccess:
					// Same single-bit flag toggles as for users, applied to the defaults'
					// serviceLevelMap; bits of other services are kept.
					if (updateItem.boolValue)
					{
						domain.settings.NewUserDefaultSettings.serviceLevelMap = domain.settings.NewUserDefaultSettings.serviceLevelMap | global::ZallaLio.Config.Security.UserServicePermissions.WebMail;
					}
					else
					{
						domain.settings.NewUserDefaultSettings.serviceLevelMap = domain.settings.NewUserDefaultSettings.serviceLevelMap & ~global::ZallaLio.Config.Security.UserServicePermissions.WebMail;
					}
					break;
				case GlobalUserUpdateFieldType.serviceLevelMapIMAP:
					if (updateItem.boolValue)
					{
						domain.settings.NewUserDefaultSettings.serviceLevelMap = domain.settings.NewUserDefaultSettings.serviceLevelMap | global::ZallaLio.Config.Security.UserServicePermissions.Imap;
					}
					else
					{
						domain.settings.NewUserDefaultSettings.serviceLevelMap = domain.settings.NewUserDefaultSettings.serviceLevelMap & ~global::ZallaLio.Config.Security.UserServicePermissions.Imap;
					}
					break;
				case GlobalUserUpdateFieldType.serviceLevelMapActiveSync:
					if (updateItem.boolValue)
					{
						domain.settings.NewUserDefaultSettings.serviceLevelMap = domain.settings.NewUserDefaultSettings.serviceLevelMap | global::ZallaLio.Config.Security.UserServicePermissions.ActiveSync;
					}
					else
					{
						domain.settings.NewUserDefaultSettings.serviceLevelMap = domain.settings.NewUserDefaultSettings.serviceLevelMap & ~global::ZallaLio.Config.Security.UserServicePermissions.ActiveSync;
					}
					break;
				case GlobalUserUpdateFieldType.serviceLevelMapPop:
					if (updateItem.boolValue)
					{
						domain.settings.NewUserDefaultSettings.serviceLevelMap = domain.settings.NewUserDefaultSettings.serviceLevelMap | global::ZallaLio.Config.Security.UserServicePermissions.Pop;
					}
					else
					{
						domain.settings.NewUserDefaultSettings.serviceLevelMap = domain.settings.NewUserDefaultSettings.serviceLevelMap & ~global::ZallaLio.Config.Security.UserServicePermissions.Pop;
					}
					break;
				case GlobalUserUpdateFieldType.serviceLevelMapSmtp:
					// There is no domain-admin check here, so false clears OutgoingSmtp from the
					// defaults in every case.
					if (updateItem.boolValue)
					{
						domain.settings.NewUserDefaultSettings.serviceLevelMap = domain.settings.NewUserDefaultSettings.serviceLevelMap | global::ZallaLio.Config.Security.UserServicePermissions.OutgoingSmtp;
					}
					else
					{
						domain.settings.NewUserDefaultSettings.serviceLevelMap = domain.settings.NewUserDefaultSettings.serviceLevelMap & ~global::ZallaLio.Config.Security.UserServicePermissions.OutgoingSmtp;
					}
					break;
			}
		}


        /// <summary>
        /// Updates all the domain settings based on the given domain update items
        /// </summary>
        private static void UpdateAllDomainSettings()
        {
            // The try block only guarantees that the running flag is cleared. Failures for each
            // domain are absorbed inside the loop.
            try
            {
                globalUpdateIsRunning = true;

                // The list is read once at start and kept in the static so the status total
                // matches it during the run.
                domainsList = Mail.mailman.DomainsArr;

                // Domains are processed in list order. Each gets its own try, so a failure in one
                // domain does not stop the rest.
                for (int i = 0; i < domainsList.Count; i++)
                {
                    Domain d = domainsList[i];
                    try
                    {
                        // Every item is applied to the current domain in array order.
                        for (int j = 0; j < globalDomainUpdateItems.Length; j++)
                        {
                            GlobalUpdate item = globalDomainUpdateItems[j];
                            // Switches on field, the domain-side id; userField is not read here.
                            // An id with no case still falls through to the save below.
                            switch (item.field)
                            {
                                case GlobalUpdateFieldType.ldapPort:
                                    d.settings.ldapPort = item.intValue;
                                    break;

                                case GlobalUpdateFieldType.imapPort:
                                    d.settings.imapPort = item.intValue;
                                    break;

                                case GlobalUpdateFieldType.requireSmtpAuth:
                                    d.settings.isSmtpAuthRequired = item.boolValue;
                                    break;

                                case GlobalUpdateFieldType.listCommandAddress:
                                    d.settings.listCommandAddress = item.strValue;
                                    break;

                                case GlobalUpdateFieldType.maxAliases:
                                    d.settings.maxAliases = item.intValue;
                                    break;

                                case GlobalUpdateFieldType.maxDomainAliases:
                                    d.settings.maxDomainAliases = item.intValue;
                                    break;

                                case GlobalUpdateFieldType.maxLists:
                                    d.settings.maxLists = item.intValue;
                                    break;

                                case GlobalUpdateFieldType.maxMailboxSize:
                                    d.settings.maxMailboxSize = item.intValue;
                                    break;

                                case GlobalUpdateFieldType.maxMessageSize:
                                    d.settings.maxMessageSize = item.intValue;
                                    break;

                                case GlobalUpdateFieldType.maxRecipients:
                                    d.settings.maxRecipients = item.intValue;
                                    break;

                                case GlobalUpdateFieldType.maxSize:
                                    d.settings.maxSize = item.intValue;
                                    break;

                                case GlobalUpdateFieldType.maxUsers:
                                    d.settings.maxUsers = item.intValue;
                                    break;

                                case GlobalUpdateFieldType.maxPopRetrievalAccounts:
                                    d.settings.maxPopRetrievalAccounts = item.intValue;
                                    break;

                                case GlobalUpdateFieldType.maxImapRetrievalAccounts:
                                    d.settings.maxImapRetrievalAccounts = item.intValue;
                                    break;

                                case GlobalUpdateFieldType.maxMessagesPerHour:
                                    d.settings.maxMessagesPerHour = item.intValue;
                                    break;

                                case GlobalUpdateFieldType.maxMessagesPerHourEnabled:
                                    d.settings.maxMessagesPerHourEnabled = item.boolValue;
                                    break;

                                case GlobalUpdateFieldType.maxSmtpOutBandwidthPerHour:
                                    d.settings.maxSmtpOutBandwidthPerHour = item.intValue;
                                    break;

                                case GlobalUpdateFieldType.maxSmtpOutBandwidthPerHourEnabled:
                                    d.settings.maxSmtpOutBandwidthPerHourEnabled = item.boolValue;
                                    break;

                                case GlobalUpdateFieldType.maxBouncesReceivedPerHour:
                                    d.settings.maxBouncesReceivedPerHour = item.intValue;
                                    break;

                                case GlobalUpdateFieldType.maxBouncesReceivedPerHourEnabled:
                                    d.settings.maxBouncesReceivedPerHourEnabled = item.boolValue;
                                    break;

                                case GlobalUpdateFieldType.popPort:
                                    d.settings.popPort = item.intValue;
                                    break;

                                case GlobalUpdateFieldType.allowUnlimitedAutoResponders:
                                    d.settings.allowUnlimitedAutoResponders = item.boolValue;
                                    break;

                                case GlobalUpdateFieldType.serverIP:
                                    d.settings.serverIP = item.strValue;
                                    break;

                                case GlobalUpdateFieldType.showContentFilteringMenu:
                                    d.settings.showContentFilteringMenu = item.boolValue;
                                    break;

                                case GlobalUpdateFieldType.showDomainAliasMenu:
                                    d.settings.showDomainAliasMenu = item.boolValue;
                                    break;

                                case GlobalUpdateFieldType.showListMenu:
                                    d.settings.showListMenu = item.boolValue;
                                    break;

                                case GlobalUpdateFieldType.showSpamMenu:
                                    d.settings.showSpamMenu = item.boolValue;
                                    break;

                                case GlobalUpdateFieldType.enablePopRetrieval:
                                    d.settings.enablePopRetrieval = item.boolValue;
                                    break;

                                case GlobalUpdateFieldType.enableIMAPRetrieval:
                                    d.settings.enableIMAPRetrieval = item.boolValue;
                                    break;

                                case GlobalUpdateFieldType.showUserReports:
                                    d.settings.showUserReports = item.boolValue;
                                    break;

                                case GlobalUpdateFieldType.showDomainReports:
                                    d.settings.showDomainReports = item.boolValue;
                                    break;

                                case GlobalUpdateFieldType.smtpPort:
                                    d.settings.smtpPort = item.intValue;
                                    break;

                                case GlobalUpdateFieldType.enableSecondSmtpPort:
                                    d.settings.altSmtpPortEnabled = item.boolValue;
                                    break;

                                case GlobalUpdateFieldType.secondSmtpPort:
                                    d.settings.altSmtpPort = item.intValue;
                                    break;

                                case GlobalUpdateFieldType.ldapDisallowOptOut:
                                    d.settings.ldapDisallowOptOut = item.boolValue;
                                    break;

                                // Ignores case. Unlike the user-side mappings, any unrecognized
                                // string such as "mid" falls to the default and stores None rather
                                // than keeping the old value.
                                case GlobalUpdateFieldType.spamForwardOption:
                                    switch (item.strValue.ToLowerInvariant())
                                    {
                                        case "none":
                                            d.settings.spamForwardOption = global::ZallaLio.Config.Delivery.RelayForwardSpamType.None;
                                            break;

                                        case "low":
                                            d.settings.spamForwardOption = global::ZallaLio.Config.Delivery.RelayForwardSpamType.Low;
                                            break;

                                        case "medium":
                                            d.settings.spamForwardOption = global::ZallaLio.Config.Delivery.RelayForwardSpamType.Medium;
                                            break;

                                        case "high":
                                            d.settings.spamForwardOption = global::ZallaLio.Config.Delivery.RelayForwardSpamType.High;
                                            break;

                                        default:
                                            d.settings.spamForwardOption = global::ZallaLio.Config.Delivery.RelayForwardSpamType.None;
                                            break;
                                    }
                                    break;

                                // Same mapping as the forward option: none, low, medium or high in
                                // any case, and any other string stores None.
                                case GlobalUpdateFieldType.spamRelayOption:
                                    switch (item.strValue.ToLowerInvariant())
                                    {
                                        case "none":
                                            d.settings.spamRelayOption = global::ZallaLio.Config.Delivery.RelayForwardSpamType.None;
                                            break;

                                        case "low":
                                            d.settings.spamRelayOption = global::ZallaLio.Config.Delivery.RelayForwardSpamType.Low;
                                            break;

                                        case "medium":
                                            d.settings.spamRelayOption = global::ZallaLio.Config.Delivery.RelayForwardSpamType.Medium;
                                            break;

                                        case "high":
                                            d.settings.spamRelayOption = global::ZallaLio.Config.Delivery.RelayForwardSpamType.High;
                                            break;

                                        default:
                                            d.settings.spamRelayOption = global::ZallaLio.Config.Delivery.RelayForwardSpamType.None;
                                            break;
                                    }
                                    break;

                                case GlobalUpdateFieldType.messagePriority:
                                    d.settings.messagePriority = item.intValue;
                                    break;

                                case GlobalUpdateFieldType.messagePriorityEnabled:
                                    d.settings.messagePriorityEnabled = item.boolValue;
                                    break;

                                case GlobalUpdateFieldType.messagePriority_AutoResponderPriority:
                                    d.settings.messagePriority_AutoResponderPriority = item.intValue;
                                    break;

                                case GlobalUpdateFieldType.messagePriority_AutoResponderPriorityEnabled:
                                    d.settings.messagePriority_AutoResponderPriorityEnabled = item.boolValue;
                                    break;

                                case GlobalUpdateFieldType.messagePriority_BouncePriority:
                                    d.settings.messagePriority_BouncePriority = item.intValue;
                                    break;

                                case GlobalUpdateFieldType.messagePriority_BouncePriorityEnabled:
                                    d.settings.messagePriority_BouncePriorityEnabled = item.boolValue;
                                    break;

                                case GlobalUpdateFieldType.messagePriority_EmailReportPriority:
                                    d.settings.messagePriority_EmailReportPriority = item.intValue;
                                    break;

                                case GlobalUpdateFieldType.messagePriority_EmailReportPriorityEnabled:
                                    d.settings.messagePriority_EmailReportPriorityEnabled = item.boolValue;
                                    break;

                                case GlobalUpdateFieldType.messagePriority_EventEmailPriority:
                                    d.settings.messagePriority_EventEmailPriority = item.intValue;
                                    break;

                                case GlobalUpdateFieldType.messagePriority_EventEmailPriorityEnabled:
                                    d.settings.messagePriority_EventEmailPriorityEnabled = item.boolValue;
                                    break;

                                case GlobalUpdateFieldType.messagePriority_CustomRetry1Priority:
                                    d.settings.messagePriority_CustomRetry1Priority = item.intValue;
                                    break;

                                case GlobalUpdateFieldType.messagePriority_CustomRetry1Number:
                                    d.settings.messagePriority_CustomRetry1Number = item.intValue;
                                    break;

                                case GlobalUpdateFieldType.messagePriority_CustomRetry1PriorityEnabled:
                                    d.settings.messagePriority_CustomRetry1PriorityEnabled = item.boolValue;
                                    break;

                                case GlobalUpdateFieldType.messagePriority_CustomRetry2Priority:
                                    d.settings.messagePriority_CustomRetry2Priority = item.intValue;
                                    break;

                                case GlobalUpdateFieldType.messagePriority_CustomRetry2Number:
                                    d.settings.messagePriority_CustomRetry2Number = item.intValue;
                                    break;

                                case GlobalUpdateFieldType.messagePriority_CustomRetry2PriorityEnabled:
                                    d.settings.messagePriority_CustomRetry2PriorityEnabled = item.boolValue;
                                    break;

                                case GlobalUpdateFieldType.messagePriority_MailingListPriority:
                                    d.settings.messagePriority_MailingListPriority = item.intValue;
                                    break;

                                case GlobalUpdateFieldType.messagePriority_MailingListPriorityEnabled:
                                    d.settings.messagePriority_MailingListPriorityEnabled = item.boolValue;
                                    break;

                                case GlobalUpdateFieldType.messagePriority_SizeThreshold:
                                    d.settings.messagePriority_SizeThreshold = item.intValue;
                                    break;

                                case GlobalUpdateFieldType.messagePriority_SizeThresholdPriority:
                                    d.settings.messagePriority_SizeThresholdPriority = item.intValue;
                                    break;

                                case GlobalUpdateFieldType.messagePriority_SizeThresholdEnabled:
                                    d.settings.messagePriority_SizeThresholdEnabled = item.boolValue;
                                    break;

                                case GlobalUpdateFieldType.bypassGreyListing:
                                    d.settings.bypassGreyListing = item.boolValue;
                                    break;

                                case GlobalUpdateFieldType.bypassForwardBlackList:
                                    d.settings.bypassForwardBlackList = item.boolValue;
                                    break;

                                case GlobalUpdateFieldType.enableEmailReports:
                                    d.settings.enableEmailReports = item.boolValue;
                                    break;

                                case GlobalUpdateFieldType.sharedCalendars:
                                    d.settings.sharedCalendars = item.boolValue;
                                    break;

                                case GlobalUpdateFieldType.sharedFolders:
                                    d.settings.sharedFolders = item.boolValue;
                                    break;

                                case GlobalUpdateFieldType.sharedTasks:
                                    d.settings.sharedTasks = item.boolValue;
                                    break;

                                case GlobalUpdateFieldType.sharedContacts:
                                    d.settings.sharedContacts = item.boolValue;
                                    break;

                                case GlobalUpdateFieldType.sharedNotes:
                                    d.settings.sharedNotes = item.boolValue;
                                    break;

                                case GlobalUpdateFieldType.sharedGlobalAddressList:
                                    d.settings.sharedGlobalAddressList = item.boolValue;
                                    break;

                                case GlobalUpdateFieldType.enableMailSigning:
                                    d.settings.enableMailSigning = item.boolValue;
                                    break;

                                case GlobalUpdateFieldType.showCalendar:
                                    d.settings.showCalendar = item.boolValue;
                                    break;

                                case GlobalUpdateFieldType.showContacts:
                                    d.settings.showContacts = item.boolValue;
                                    break;

                                case GlobalUpdateFieldType.showNotes:
                                    d.settings.showNotes = item.boolValue;
                                    break;

                                case GlobalUpdateFieldType.syncML:
                                    d.settings.syncML = item.boolValue;
                                    break;

                                case GlobalUpdateFieldType.enableDomainUserServiceControl:
                                    d.settings.enableDomainUserServiceControl = item.boolValue;
                                    break;

                                case GlobalUpdateFieldType.showTasks:
                                    d.settings.showTasks = item.boolValue;
                                    break;

                                case GlobalUpdateFieldType.catchAll:
                                    // The boolean is mapped onto the restriction level. True
                                    // enables catch-alls and false disables them.
                                    d.settings.caRestrictionLevel = item.boolValue ? global::ZallaLio.Config.Delivery.CatchAllRestrictionLevel.Enabled : global::ZallaLio.Config.Delivery.CatchAllRestrictionLevel.Disabled;
                                    break;

                                case GlobalUpdateFieldType.EnableEws:
                                    d.settings.enableEWS = item.boolValue;
                                    break;

                                case GlobalUpdateFieldType.EnableFileStorageMenu:
                                    d.settings.enableFileStorage = item.boolValue;
                                    break;

                                case GlobalUpdateFieldType.EnableGoogleDriveIntegration:
                                    d.settings.enableGoogleDriveIntegration = item.boolValue;
                                    break;
                            }

                            // The domain is saved after each item, so k items mean k saves per
                            // domain. If an item or a save throws, later items for that domain are
                            // skipped, but earlier saves remain.
                            d.SaveSettings();
                            // Updated after each saved item. With three domains and two items, the
                            // index goes 0, 0, 1, 1, 2, 2, so the status reports a domain as
                            // finished once its first item is saved.
                            globalUpdateIndex = i;
                        }
                    }
                    catch (System.Exception)
                    { }
                }
            }
            finally
            {
                // Cleared even when reading the domain list throws, so a failed run does not look
                // like it is still running.
                globalUpdateIsRunning = false;
            }
        }

        /// <summary>
        /// Gets a list of the available global update fields
        /// </summary>
        public static GlobalUpdateField[] ListGlobalUpdateFields()
        {
            // Builds one descriptor per listed domain field in a fixed order, from hard-coded
            // name, type label, description and default text. Each call builds new objects.
            ArrayList list = new ArrayList();

            // A new GlobalUpdateField is created before every entry. Reusing f without new would
            // make every list slot refer to the same last-written object.
            GlobalUpdateField f = new GlobalUpdateField();

            // The name comes from the enum member's ToString, so it matches the member name the
            // domain worker switches on.
            f.name = GlobalUpdateFieldType.imapPort.ToString();
            // type is a free-text label. Most entries use "int", "string" or "boolean", but
            // enableDomainUserServiceControl and enableSecondSmtpPort use "bool", so code
            // comparing labels must accept both.
            f.type = "int";
            f.description = "Port used to access Imap4";
            // defaultValue is text for display. Nothing here writes these defaults into any
            // domain.
            f.defaultValue = "143";

            list.Add(f);

            f = new GlobalUpdateField();
            f.name = GlobalUpdateFieldType.requireSmtpAuth.ToString();
            f.type = "boolean";
            f.description = "Require smtp authentication to relay mail";
            f.defaultValue = "false";

            list.Add(f);

            f = new GlobalUpdateField();
            f.name = GlobalUpdateFieldType.listCommandAddress.ToString();
            f.type = "string";
            f.description = "Address at which mailing list commands are received";
            f.defaultValue = "stserv";

            list.Add(f);

            f = new GlobalUpdateField();
            f.name = GlobalUpdateFieldType.maxAliases.ToString();
            f.type = "int";
            f.description = "Maximum number of aliases allowed";
            // Int32.MaxValue.ToString() gives "2147483647", the largest int, as the listed default
            // for several size and count limits.
            f.defaultValue = System.Int32.MaxValue.ToString();

            list.Add(f);

            f = new GlobalUpdateField();
            f.name = GlobalUpdateFieldType.maxDomainAliases.ToString();
            f.type = "int";
            f.description = "Maximum number of domain aliases allowed";
            f.defaultValue = "10";

            list.Add(f);

            f = new GlobalUpdateField();
            f.name = GlobalUpdateFieldType.maxLists.ToString();
            f.type = "int";
            f.description = "Maximum number of lists allowed";
            f.defaultValue = "0";

            list.Add(f);

            f = new GlobalUpdateField();
            f.name = GlobalUpdateFieldType.maxMailboxSize.ToString();
            f.type = "int";
            f.description = "Maximum size of a mailbox in kilobytes";
            f.defaultValue = System.Int32.MaxValue.ToString();

            list.Add(f);

            f = new GlobalUpdateField();
            f.name = GlobalUpdateFieldType.maxMessageSize.ToString();
            f.type = "int";
            f.description = "Maximum allowed outgoing message size in kilobytes";
            f.defaultValue = System.Int32.MaxValue.ToString();

            list.Add(f);

            f = new GlobalUpdateField();
            f.name = GlobalUpdateFieldType.maxRecipients.ToString();
            f.type = "int";
            f.description = "Maximum number of recipients for one message";
            f.defaultValue = "100";

            list.Add(f);

            f = new GlobalUpdateField();
            f.name = GlobalUpdateFieldType.maxSize.ToString();
            f.type = "int";
            f.description = "Maximum domain size in kilobytes";
            f.defaultValue = System.Int32.MaxValue.ToString();

            list.Add(f);

            f = new GlobalUpdateField();
            f.name = GlobalUpdateFieldType.maxUsers.ToString();
            f.type = "int";
            f.description = "Maximum number of users a domain can have";
            f.defaultValue = System.Int32.MaxValue.ToString();

            list.Add(f);

            f = new GlobalUpdateField();
            f.name = GlobalUpdateFieldType.maxPopRetrievalAccounts.ToString();
            f.type = "int";
            f.description = "Maximum number of pop retrieval accounts a domain can have";
            f.defaultValue = System.Int32.MaxValue.ToString();

            list.Add(f);

            f = new GlobalUpdateField();
            f.name = GlobalUpdateFieldType.maxImapRetrievalAccounts.ToString();
            f.type = "int";
            f.description = "Maximum number of imap retrieval accounts a domain can have";
            f.defaultValue = System.Int32.MaxValue.ToString();

            list.Add(f);

            f = new GlobalUpdateField();
            f.name = GlobalUpdateFieldType.popPort.ToString();
            f.type = "int";
            f.description = "Port used to access Pop";
            f.defaultValue = "110";

            list.Add(f);

            f = new GlobalUpdateField();
            f.name = GlobalUpdateFieldType.ldapPort.ToString();
            f.type = "int";
            f.description = "Port used to access LDAP";
            f.defaultValue = "389";

            list.Add(f);

            f = new GlobalUpdateField();
            f.name = GlobalUpdateFieldType.ldapDisallowOptOut.ToString();
            f.type = "boolean";
            f.description = "Do not allow users to opt out from being listed in LDAP databases.";
            f.defaultValue = "true";

            list.Add(f);

            f = new GlobalUpdateField();
            f.name = GlobalUpdateFieldType.spamForwardOption.ToString();
            f.type = "string";
            f.description = "Prevents forwards to spam depicted senders.";
            // This field and spamRelayOption take strings that the domain worker matches as none,
            // low, medium or high. Any other value is stored as None.
            f.defaultValue = "none";

            list.Add(f);

            f = new GlobalUpdateField();
            f.name = GlobalUpdateFieldType.spamRelayOption.ToString();
            f.type = "string";
            f.description = "Prevents auto-responses to spam depicted senders.";
            f.defaultValue = "none";

            list.Add(f);

            f = new GlobalUpdateField();
            f.name = GlobalUpdateFieldType.messagePriority.ToString();
            f.type = "int";
            f.description = "Priority level of messages sent by the domain";
            f.defaultValue = "5";

            list.Add(f);

            f = new GlobalUpdateField();
            f.name = GlobalUpdateFieldType.messagePriorityEnabled.ToString();
            f.type = "boolean";
            f.description = "Enables priority level for the domain";
            f.defaultValue = "false";

            list.Add(f);

            f = new GlobalUpdateField();
            f.name = GlobalUpdateFieldType.messagePriority_AutoResponderPriority.ToString();
            f.type = "int";
            f.description = "Priority level of auto-responder messages sent by the domain";
            f.defaultValue = "5";

            list.Add(f);

            f = new GlobalUpdateField();
            f.name = GlobalUpdateFieldType.messagePriority_AutoResponderPriorityEnabled.ToString();
            f.type = "boolean";
            f.description = "Enables auto-responder message priority level for the domain";
            f.defaultValue = "false";

            list.Add(f);

            f = new GlobalUpdateField();
            f.name = GlobalUpdateFieldType.messagePriority_BouncePriority.ToString();
            f.type = "int";
            f.description = "Priority level of bounce messages on behalf of the domain";
            f.defaultValue = "5";

            list.Add(f);

            f = new GlobalUpdateField();
            f.name = GlobalUpdateFieldType.messagePriority_BouncePriorityEnabled.ToString();
            f.type = "boolean";
            f.description = "Enables bounce message priority level for the domain";
            f.defaultValue = "false";

            list.Add(f);

            f = new GlobalUpdateField();
            f.name = GlobalUpdateFieldType.messagePriority_EmailReportPriority.ToString();
            f.type = "int";
            f.description = "Priority level of email report messages sent by the domain";
            f.defaultValue = "5";

            list.Add(f);

            f = new GlobalUpdateField();
            f.name = GlobalUpdateFieldType.messagePriority_EmailReportPriorityEnabled.ToString();
            f.type = "boolean";
            f.description = "Enables email report priority level for the domain";
            f.defaultValue = "false";

            list.Add(f);

            f = new GlobalUpdateField();
            f.name = GlobalUpdateFieldType.messagePriority_EventEmailPriority.ToString();
            f.type = "int";
            f.description = "Priority level of event generated email messages sent by the domain";
            f.defaultValue = "5";

            list.Add(f);

            f = new GlobalUpdateField();
            f.name = GlobalUpdateFieldType.messagePriority_EventEmailPriorityEnabled.ToString();
            f.type = "boolean";
            f.description = "Enables event generated message priority level for the domain";
            f.defaultValue = "false";

            list.Add(f);

            f = new GlobalUpdateField();
            f.name = GlobalUpdateFieldType.messagePriority_CustomRetry1Priority.ToString();
            f.type = "int";
            f.description = "Priority level of messages sent by the domain on their second or later delivery attempt";
            f.defaultValue = "5";

            list.Add(f);

            f = new GlobalUpdateField();
            f.name = GlobalUpdateFieldType.messagePriority_CustomRetry1PriorityEnabled.ToString();
            f.type = "boolean";
            f.description = "Enables priority level for the domain for message on their second or later delivery attempt";
            f.defaultValue = "false";

            list.Add(f);

            f = new GlobalUpdateField();
            f.name = GlobalUpdateFieldType.messagePriority_CustomRetry2Priority.ToString();
            f.type = "int";
            f.description = "Priority level of messages sent by the domain on their third or later delivery attempt";
            f.defaultValue = "5";

            list.Add(f);

            f = new GlobalUpdateField();
            f.name = GlobalUpdateFieldType.messagePriority_CustomRetry2PriorityEnabled.ToString();
            f.type = "boolean";
            f.description = "Enables priority level for the domain for message on their third or later delivery attempt";
            f.defaultValue = "false";

            list.Add(f);

            f = new GlobalUpdateField();
            f.name = GlobalUpdateFieldType.messagePriority_MailingListPriority.ToString();
            f.type = "int";
            f.description = "Priority level of mailing list messages sent by the domain";
            f.defaultValue = "5";

            list.Add(f);

            f = new GlobalUpdateField();
            f.name = GlobalUpdateFieldType.messagePriority_MailingListPriorityEnabled.ToString();
            f.type = "boolean";
            f.description = "Enables mailing list message priority level for the domain";
            f.defaultValue = "false";

            list.Add(f);

            f = new GlobalUpdateField();
            f.name = GlobalUpdateFieldType.messagePriority_SizeThreshold.ToString();
            f.type = "int";
            f.description = "Priority size threshold of message sent by a domain";
            // Listed as an int like the priority levels around it.
            f.defaultValue = "5";

            list.Add(f);

            f = new GlobalUpdateField();
            f.name = GlobalUpdateFieldType.messagePriority_SizeThresholdPriority.ToString();
            f.type = "int";
            f.description = "Priority level of messages sent by the domain over the size threshold";
            f.defaultValue = "5";

            list.Add(f);

            f = new GlobalUpdateField();
            f.name = GlobalUpdateFieldType.enableDomainUserServiceControl.ToString();
            // One of the two entries labeled "bool" instead of "boolean".
            f.type = "bool";
            f.description = "Allows a domain admin to restrict user access to services";
            f.defaultValue = "true";

            list.Add(f);

            f = new GlobalUpdateField();
            f.name = GlobalUpdateFieldType.messagePriority_SizeThresholdEnabled.ToString();
            f.type = "boolean";
            f.description = "Enables priority level on message over the size threshold for the domain";
            f.defaultValue = "false";

            list.Add(f);

            f = new GlobalUpdateField();
            f.name = GlobalUpdateFieldType.serverIP.ToString();
            f.type = "string";
            f.description = "IP Address the domain is bound to";
            f.defaultValue = "none";

            list.Add(f);

            f = new GlobalUpdateField();
            f.name = GlobalUpdateFieldType.showContentFilteringMenu.ToString();
            f.type = "boolean";
            f.description = "Grant access to content filtering";
            f.defaultValue = "true";

            list.Add(f);

            f = new GlobalUpdateField();
            f.name = GlobalUpdateFieldType.showDomainAliasMenu.ToString();
            f.type = "boolean";
            f.description = "Grant access to domain aliases";
            f.defaultValue = "false";

            list.Add(f);

            f = new GlobalUpdateField();
            f.name = GlobalUpdateFieldType.showListMenu.ToString();
            f.type = "boolean";
            f.description = "Grant access to mailing lists";
            f.defaultValue = "false";

            list.Add(f);

            f = new GlobalUpdateField();
            f.name = GlobalUpdateFieldType.showSpamMenu.ToString();
            f.type = "boolean";
            f.description = "Grant access to spam filtering";
            f.defaultValue = "true";

            list.Add(f);

            f = new GlobalUpdateField();
            f.name = GlobalUpdateFieldType.enablePopRetrieval.ToString();
            f.type = "boolean";
            f.description = "Grant access to pop retrieval";
            f.defaultValue = "true";

            list.Add(f);

            f = new GlobalUpdateField();
            f.name = GlobalUpdateFieldType.showUserReports.ToString();
            f.type = "boolean";
            f.description = "Grant access to user level statistics";
            f.defaultValue = "true";

            list.Add(f);

            f = new GlobalUpdateField();
            f.name = GlobalUpdateFieldType.showDomainReports.ToString();
            f.type = "boolean";
            f.description = "Grant access to domain level statistics";
            f.defaultValue = "true";

            list.Add(f);

            f = new GlobalUpdateField();
            f.name = GlobalUpdateFieldType.enableEmailReports.ToString();
            f.type = "boolean";
            f.description = "Allow reports to be scheduled or manually sent via email";
            f.defaultValue = "true";

            list.Add(f);

            f = new GlobalUpdateField();
            f.name = GlobalUpdateFieldType.showCalendar.ToString();
            f.type = "boolean";
            f.description = "Grant access to calendar";
            f.defaultValue = "true";

            list.Add(f);

            f = new GlobalUpdateField();
            f.name = GlobalUpdateFieldType.showContacts.ToString();
            f.type = "boolean";
            f.description = "Grant access to contacts";
            f.defaultValue = "true";

            list.Add(f);

            f = new GlobalUpdateField();
            f.name = GlobalUpdateFieldType.showNotes.ToString();
            f.type = "boolean";
            f.description = "Grant access to notes";
            f.defaultValue = "true";

            list.Add(f);

            f = new GlobalUpdateField();
            f.name = GlobalUpdateFieldType.syncML.ToString();
            f.type = "boolean";
            f.description = "Grant access to SyncML";
            f.defaultValue = "true";

            list.Add(f);

            f = new GlobalUpdateField();
            f.name = GlobalUpdateFieldType.showTasks.ToString();
            f.type = "boolean";
            f.description = "Grant access to tasks";
            f.defaultValue = "true";

            list.Add(f);

            f = new GlobalUpdateField();
            f.name = GlobalUpdateFieldType.catchAll.ToString();
            f.type = "boolean";
            f.description = "Grant access to catch-alls";
            // The worker maps this boolean onto caRestrictionLevel rather than storing it as a
            // flag.
            f.defaultValue = "false";

            list.Add(f);

            f = new GlobalUpdateField();
            f.name = GlobalUpdateFieldType.smtpPort.ToString();
            f.type = "int";
            f.description = "Port used to access Smtp";
            f.defaultValue = "25";

            list.Add(f);

            f = new GlobalUpdateField();
            f.name = GlobalUpdateFieldType.enableSecondSmtpPort.ToString();
            // The second entry labeled "bool"; its value is written to altSmtpPortEnabled by the
            // worker.
            f.type = "bool";
            f.description = "Enable an optional second port used to access Smtp";
            f.defaultValue = "false";

            list.Add(f);

            f = new GlobalUpdateField();
            f.name = GlobalUpdateFieldType.secondSmtpPort.ToString();
            f.type = "int";
            f.description = "An optional second port used to access Smtp";
            f.defaultValue = "8025";

            list.Add(f);

            f = new GlobalUpdateField();
            f.name = GlobalUpdateFieldType.bypassGreyListing.ToString();
            f.type = "boolean";
            f.description = "Bypass Greylisting";
            f.defaultValue = "false";

            list.Add(f);

            f = new GlobalUpdateField();
            f.name = GlobalUpdateFieldType.bypassForwardBlackList.ToString();
            f.type = "boolean";
            f.description = "Bypass forward blacklist";
            f.defaultValue = "false";

            list.Add(f);

            f = new GlobalUpdateField();
            f.name = GlobalUpdateFieldType.sharedCalendars.ToString();
            f.type = "boolean";
            f.description = "Grant access to shared calendars (Enterprise Edition only)";
            f.defaultValue = "false";

            list.Add(f);

            f = new GlobalUpdateField();
            f.name = GlobalUpdateFieldType.sharedFolders.ToString();
            f.type = "boolean";
            f.description = "Grant access to shared folders (Enterprise Edition only)";
            f.defaultValue = "false";

            list.Add(f);

            f = new GlobalUpdateField();
            f.name = GlobalUpdateFieldType.sharedTasks.ToString();
            f.type = "boolean";
            f.description = "Grant access to shared tasks (Enterprise Edition only)";
            f.defaultValue = "false";

            list.Add(f);

            f = new GlobalUpdateField();
            f.name = GlobalUpdateFieldType.sharedContacts.ToString();
            f.type = "boolean";
            f.description = "Grant access to shared contacts (Enterprise Edition only)";
            f.defaultValue = "false";

            list.Add(f);

            f = new GlobalUpdateField();
            f.name = GlobalUpdateFieldType.sharedNotes.ToString();
            f.type = "boolean";
            f.description = "Grant access to shared notes (Enterprise Edition only)";
            f.defaultValue = "false";

            list.Add(f);

            f = new GlobalUpdateField();
            f.name = GlobalUpdateFieldType.sharedGlobalAddressList.ToString();
            f.type = "boolean";
            f.description = "Grant access to global address list (Enterprise Edition only)";
            f.defaultValue = "false";

            list.Add(f);

            // ArrayList.ToArray with the element type returns a typed GlobalUpdateField array in
            // the order the entries were added. Some fields the worker handles, such as
            // maxMessagesPerHour, the bandwidth and bounce limits, the retry number fields and
            // EnableEws, have no entry here.
            return (GlobalUpdateField[])list.ToArray(typeof(GlobalUpdateField));
        }
    }
}
