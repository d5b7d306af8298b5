using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using EvbeDex.ZallaLio.MailStore;
using ZallaLio.Common.Config.Spam;
using ZallaLio.RemoteInterface.DataClasses;
using CalendarEventData = global::ZallaLio.Config.Calendaring.CalendarEventData;

namespace EvbeDex.ZallaLio.Remoting
{
    /// <summary>
    /// The IMail members the newer web wrapper calls (RemoteWrapper .4 to .9): forms of existing
    /// members with other arguments, and reads over the address book and the calendar files.
    /// </summary>
    public partial class Mail
    {
        /// <summary>
        /// The public list page names the list and its domain apart; an empty domain means
        /// listName is already list@domain.
        /// </summary>
        public void AddMailListSubscriberWithOptInCheck(string emailAddress, string listName, string domainName)
        {
            AddMailListSubscriberWithOptInCheck(emailAddress, Wrap2ListAddress(listName, domainName));
        }

        public void UnsubscribeSubscribersFromListViaPublicInterface(string emailAddress, string listName, string domainName)
        {
            UnsubscribeSubscribersFromListViaPublicInterface(emailAddress, Wrap2ListAddress(listName, domainName));
        }

        private static string Wrap2ListAddress(string listName, string domainName)
        {
            if (string.IsNullOrEmpty(domainName) || listName.IndexOf('@') >= 0)
                return listName;
            return listName + "@" + domainName;
        }

        /// <summary>
        /// The typed forms of SetMailListSubscribers / SetMailListDigestSubscribers: the type names
        /// the set that is replaced.
        /// </summary>
        public void SetMailListSubscribers2(string sessionStr, string listAddress, string[] subscribers, global::ZallaLio.Config.MailingLists.ListSubscriberType listSubscriberType)
        {
            SetMailListSubscribers(sessionStr, listAddress, subscribers, listSubscriberType);
        }

        public void SetMailListDigestSubscribers2(string sessionStr, string listAddress, string[] subscribers, global::ZallaLio.Config.MailingLists.ListSubscriberType listSubscriberType)
        {
            SetMailListSubscribers(sessionStr, listAddress, subscribers, listSubscriberType);
        }

        /// <summary>
        /// The store raises no folder events, so there is none to leave out for ignoreEvent.
        /// </summary>
        public void AddFolder(string sessionStr, string email, string folderName, bool ignoreEvent)
        {
            AddFolder(sessionStr, email, folderName);
        }

        public void DeleteFolder(string sessionStr, string email, string folderName, bool ignoreEvent)
        {
            DeleteFolder(sessionStr, email, folderName);
        }

        /// <summary>
        /// The store keeps no record of an update's source, and its calendars are all users'
        /// calendars (it has no domain resources).
        /// </summary>
        public void UpdateCalendarEvents(string sessionStr, string domainName, string userName, string calendarName, global::ZallaLio.Config.Calendaring.CalendarData data, string source, bool isDomainResource)
        {
            UpdateCalendarEvents(sessionStr, domainName, userName, calendarName, data);
        }

        /// <summary>
        /// The subscribers from row startIndex to endIndex (both counted) of those the list,
        /// type and address search select, with their total; LastUpdate is when the domain's
        /// list database was last written (UTC ticks), so a grid sees when its rows changed.
        /// </summary>
        public global::ZallaLio.Config.MailingLists.ListSubscriberGridInfo GetPagedMailListSubscribersForGrid(string sessionStr, string domainName, int startIndex, int endIndex, string orderBy, int filterByListId, string listType, string searchString)
        {
            CheckSession(sessionStr);
            string domainPath = GetDomain(domainName).Path;
            int first = Math.Max(startIndex, 0);
            int rows = (int)Math.Min((long)endIndex + 1, int.MaxValue);
            long total;
            List<global::ZallaLio.Config.MailingLists.ListSubscriberForGridDTO> page = new EvbeDex.ZallaLio.MailStore.MailingLists.Data.SubscriberRepository(domainPath).GetSubscribersByPage(0, rows, orderBy, filterByListId, 0, searchString, listType, out total);
            global::ZallaLio.Config.MailingLists.ListSubscriberGridInfo info = new global::ZallaLio.Config.MailingLists.ListSubscriberGridInfo();
            info.Subscribers = page.Skip(first).ToList();
            info.TotalCount = total;
            info.LastUpdate = File.GetLastWriteTimeUtc(Path.Combine(domainPath, EvbeDex.ZallaLio.MailStore.MailingLists.MailingListDatabaseUpgrader.MailingListDBFileName)).Ticks;
            return info;
        }

        /// <summary>
        /// Renames a domain alias: the new name is added first (with the same checks as
        /// AddDomainAlias), so a refused name leaves the old alias in place.
        /// </summary>
        public void EditDomainAlias(string sessionStr, string oldName, string newName, string domainName, bool verifyMx)
        {
            CheckSession(sessionStr);
            if (string.Equals(oldName, newName, StringComparison.OrdinalIgnoreCase))
                return;
            AddDomainAlias(sessionStr, newName, domainName, verifyMx);
            DeleteDomainAlias(sessionStr, oldName);
        }

        /// <summary>
        /// The contacts of the address book whose ids are listed, by id; unknown ids are left out.
        /// </summary>
        public Dictionary<string, ContactData> GetSpecificAddressBookContacts(string sessionStr, string email, List<string> ids)
        {
            CheckSession(sessionStr);
            AddressBook book = GetUser(email).AddressBook;
            Dictionary<string, ContactData> result = new Dictionary<string, ContactData>();
            foreach (string id in ids)
            {
                ContactInfo info = book.GetContact(id);
                if (info != null)
                    result[id] = ContactsConvert(info);
            }
            return result;
        }

        /// <summary>
        /// The ids of the contacts changed after timeSince (UTC).
        /// </summary>
        public List<string> GetAddressBookModifications(string sessionStr, string email, DateTime timeSince)
        {
            CheckSession(sessionStr);
            List<string> ids = new List<string>();
            foreach (ContactInfo info in GetUser(email).AddressBook.GetContacts())
            {
                if (info.LastModifiedUTC > timeSince)
                    ids.Add(info.ID);
            }
            return ids;
        }

        /// <summary>
        /// The domain's address book holds only its users' cards here, so it is the same book.
        /// </summary>
        public void GetDomainAddressBookUsersOnly(string session, string domain, out ContactData[] contacts, out ContactGroupData[] groups)
        {
            GetDomainAddressBook(session, domain, out contacts, out groups);
        }

        /// <summary>
        /// The events of the user's named calendar whose UIDs are listed, by UID.
        /// </summary>
        public Dictionary<string, CalendarEventData> GetSpecificCalendarEvents(string sessionStr, string domainName, string userName, string calendarName, List<string> ids)
        {
            CheckSession(sessionStr);
            HashSet<string> wanted = new HashSet<string>(ids);
            Dictionary<string, CalendarEventData> result = new Dictionary<string, CalendarEventData>();
            foreach (CalendarEventData evt in ListsGetUser(domainName, userName).GetCalendarEventList(calendarName).Events)
            {
                if (evt.UID != null && wanted.Contains(evt.UID))
                    result[evt.UID] = evt;
            }
            return result;
        }

        /// <summary>
        /// Deletes the named calendar's files. The user's last calendar is kept: false then. The
        /// default calendar ("", "_calendarData.xml") is always one of the user's calendars, as
        /// for sharing.
        /// </summary>
        public bool RemoveUsersCalendar(string sessionStr, string domainName, string userName, string calendarName)
        {
            CheckSession(sessionStr);
            User user = ListsGetUser(domainName, userName);
            HashSet<string> calendars = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "" };
            foreach (string file in Wrap2CalendarFiles(user))
            {
                string name = Path.GetFileName(file);
                calendars.Add(name.Substring(0, name.Length - "_calendarData.xml".Length));
            }
            if (calendars.Count <= 1)
                return false;
            string prefix = Path.Combine(user.MailboxPath, calendarName);
            foreach (string suffix in new[] { "_calendarData.xml", "_calendarData_bak.xml", "_calendarData_temp.xml" })
            {
                if (File.Exists(prefix + suffix))
                    File.Delete(prefix + suffix);
            }
            return true;
        }

        /// <summary>
        /// When the service last wrote one of the user's calendars (UTC); MinValue without one.
        /// </summary>
        public DateTime GetLastServiceSideCalendarUpdateUtc(string sessionStr, string domainName, string userName)
        {
            CheckSession(sessionStr);
            DateTime last = DateTime.MinValue;
            foreach (string file in Wrap2CalendarFiles(ListsGetUser(domainName, userName)))
            {
                DateTime written = File.GetLastWriteTimeUtc(file);
                if (written > last)
                    last = written;
            }
            return last;
        }

        /// <summary>
        /// Calendar property values the web keeps per user key, held while the service runs.
        /// </summary>
        private static readonly Dictionary<string, string> calPropertyCache = new Dictionary<string, string>();

        public void AddCalPropertyCache(string sessionStr, string userKey, string propertyName, string propertyValue)
        {
            CheckSession(sessionStr);
            lock (calPropertyCache)
                calPropertyCache[userKey + "\n" + propertyName] = propertyValue;
        }

        /// <summary>
        /// The cached value, or null when none was added.
        /// </summary>
        public string GetCalPropertyCacheItem(string sessionStr, string userKey, string propertyName)
        {
            CheckSession(sessionStr);
            string value;
            lock (calPropertyCache)
                calPropertyCache.TryGetValue(userKey + "\n" + propertyName, out value);
            return value;
        }

        /// <summary>
        /// The query as the IMAP search the folder search runs: its text anywhere in the message
        /// (TEXT), within its date window (SINCE / BEFORE, by date); everything without them.
        /// </summary>
        public MessageInfo[] SearchMailbox(string sessionStr, string email, string folder, global::ZallaLio.Config.Searching.EmailSearchQuery query, int startIndex, int endIndex, out int totalCount)
        {
            List<string> arguments = new List<string>();
            if (query.MessagesSince > DateTime.MinValue)
            {
                arguments.Add("SINCE");
                arguments.Add(query.MessagesSince.ToString("dd-MMM-yyyy", System.Globalization.CultureInfo.InvariantCulture));
            }
            if (query.MessagesBefore < DateTime.MaxValue)
            {
                arguments.Add("BEFORE");
                arguments.Add(query.MessagesBefore.ToString("dd-MMM-yyyy", System.Globalization.CultureInfo.InvariantCulture));
            }
            if (!string.IsNullOrEmpty(query.Query))
            {
                arguments.Add("TEXT");
                arguments.Add(query.Query);
            }
            if (arguments.Count == 0)
                arguments.Add("ALL");
            totalCount = 0;
            return SearchMailbox(sessionStr, email, folder, arguments.ToArray(), startIndex, endIndex, ref totalCount);
        }

        /// <summary>
        /// When the folder last changed (UTC): the latest write to its directory or to a file in
        /// it (messages, their flags and the folder's index are files there).
        /// </summary>
        public DateTime GetLastModifiedUtc(string sessionStr, string email, string folderPath)
        {
            CheckSession(sessionStr);
            string directory = FoldersGetMailbox(email, folderPath).RootDirectory;
            DateTime last = Directory.GetLastWriteTimeUtc(directory);
            foreach (string file in Directory.GetFiles(directory))
            {
                DateTime written = File.GetLastWriteTimeUtc(file);
                if (written > last)
                    last = written;
            }
            return last;
        }

        /// <summary>
        /// Rebuilds the folder's message index from its files (recursive: its subfolders too). A
        /// folder not yet in the mailbox (copied in on disk) is attached by rebuilding the
        /// mailbox's folder list. Returns the error, or "" when done.
        /// </summary>
        public string RestoreFolder(string sessionStr, string email, string folder, bool recursive)
        {
            CheckSession(sessionStr);
            MailboxManager mm = FoldersGetManager(email);
            string name = folder.Trim().Trim('\\', '/');
            if (mm.GetMailbox(name) == null)
            {
                mm.Rebuild();
                return mm.GetMailbox(name) == null ? "Folder not found: " + folder : "";
            }
            foreach (MailboxInfo info in mm.MailboxNames)
            {
                bool below = info.name.Length > name.Length && info.name.StartsWith(name, StringComparison.OrdinalIgnoreCase) && (info.name[name.Length] == '\\' || info.name[name.Length] == '/');
                if (string.Equals(info.name, name, StringComparison.OrdinalIgnoreCase) || (recursive && below))
                    mm.GetMailbox(info.name).Rebuild();
            }
            return "";
        }

        /// <summary>
        /// The global spam settings as an XML document, the form SpamSettingsUpload takes.
        /// </summary>
        public byte[] SpamSettingsDownload(string sessionStr)
        {
            SpamSettingsData settings = GetGlobalSpamSettings(sessionStr);
            using (MemoryStream stream = new MemoryStream())
            {
                new DataContractSerializer(typeof(SpamSettingsData)).WriteObject(stream, settings);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Applies spam settings downloaded by SpamSettingsDownload; false when the data is not
        /// such a document.
        /// </summary>
        public bool SpamSettingsUpload(string sessionStr, byte[] data)
        {
            CheckSession(sessionStr);
            SpamSettingsData settings;
            try
            {
                using (MemoryStream stream = new MemoryStream(data))
                    settings = (SpamSettingsData)new DataContractSerializer(typeof(SpamSettingsData)).ReadObject(stream);
            }
            catch (SerializationException)
            {
                return false;
            }
            catch (System.Xml.XmlException)
            {
                return false;
            }
            SetGlobalSpamSettings(sessionStr, settings);
            return true;
        }

        /// <summary>
        /// The last self blacklist check's results, by IP address and check name.
        /// </summary>
        private static readonly Dictionary<string, SelfBlacklistCheckResult> selfBlacklistResults = new Dictionary<string, SelfBlacklistCheckResult>();

        public SelfBlacklistCheckResult[] GetSelfBlacklistCheckResults(string sessionStr)
        {
            CheckSession(sessionStr);
            lock (selfBlacklistResults)
                return new List<SelfBlacklistCheckResult>(selfBlacklistResults.Values).ToArray();
        }

        /// <summary>
        /// Starts a new check, in the background, of each IPv4 address of this server against
        /// each RBL spam check (URIBLs look up links, not addresses), as the SMTP spam checks look
        /// a sender up.
        /// </summary>
        public void GetUpdatedSelfBlacklistResults(string sessionStr)
        {
            CheckSession(sessionStr);
            System.Threading.ThreadPool.QueueUserWorkItem(state => Wrap2CheckSelfBlacklists());
        }

        private static void Wrap2CheckSelfBlacklists()
        {
            foreach (System.Net.IPAddress address in mailman.settings.LocalIpList)
            {
                if (address.AddressFamily != System.Net.Sockets.AddressFamily.InterNetwork)
                    continue;
                string ip = address.ToString();
                foreach (global::ZallaLio.Config.Spam.Ip4rLookup lookup in mailman.settings.SpamCheckSettings.spamIp4rLookups)
                {
                    if (lookup.isURIBL)
                        continue;
                    bool failed = EvbeDex.ZallaLio.MailStore.Spam1.SpamChecks.IsInIp4rList(lookup, ip);
                    DateTime now = DateTime.Now;
                    lock (selfBlacklistResults)
                    {
                        SelfBlacklistCheckResult result;
                        string key = ip + "|" + lookup.name;
                        if (!selfBlacklistResults.TryGetValue(key, out result))
                        {
                            result = new SelfBlacklistCheckResult { IpAddress = ip, CheckName = lookup.name, Failed = failed, ResultChange = now };
                            selfBlacklistResults[key] = result;
                        }
                        else if (result.Failed != failed)
                        {
                            result.Failed = failed;
                            result.ResultChange = now;
                        }
                        result.LastCheckDateTime = now;
                    }
                }
            }
        }

        /// <summary>
        /// The store's events raise popup alerts (kept with the user's settings), not toast
        /// notifications, so there are none to hand out.
        /// </summary>
        public List<ToastNotification> GetToastNotifications(string sessionStr)
        {
            CheckSession(sessionStr);
            return new List<ToastNotification>();
        }

        /// <summary>
        /// The store has no disposable aliases, so a user never has a current one: null.
        /// </summary>
        public AliasData GetDisposableAlias(UserData usr, string sessionStr, string domainName)
        {
            CheckSession(sessionStr);
            return null;
        }

        /// <summary>
        /// This service runs no Exchange Web Services: a user has never synced through it.
        /// </summary>
        public bool CheckExchangeWebServicesSync(string sessionStr, string email, out DateTime ewsLastSync)
        {
            CheckSession(sessionStr);
            ewsLastSync = DateTime.MinValue;
            return false;
        }

        public void DeleteEWSSync(string sessionStr, string email)
        {
            throw Wrap2NoEws();
        }

        public void OnDeletedNoteEWS(string sessionStr, string email, string guid)
        {
            throw Wrap2NoEws();
        }

        public void OnDeletedTaskEWS(string sessionStr, string email, string guid)
        {
            throw Wrap2NoEws();
        }

        public void OnDeletedAppointmentsEWS(string sessionStr, string email, List<string> guids)
        {
            throw Wrap2NoEws();
        }

        public void OnDeletedContactsEWS(string sessionStr, string email, List<string> guids)
        {
            throw Wrap2NoEws();
        }

        public List<global::ZallaLio.Common.RemoteInterface.DataClasses.EWS.EWSContactTaskDeletion> GetEWSNoteDeletions(string sessionStr, string email, DateTime syncState)
        {
            throw Wrap2NoEws();
        }

        public List<global::ZallaLio.Common.RemoteInterface.DataClasses.EWS.EWSContactTaskDeletion> GetEWSAppointmentDeletions(string sessionStr, string email, DateTime syncState)
        {
            throw Wrap2NoEws();
        }

        public List<global::ZallaLio.Common.RemoteInterface.DataClasses.EWS.EWSContactTaskDeletion> GetEWSContactDeletions(string sessionStr, string email, DateTime syncState)
        {
            throw Wrap2NoEws();
        }

        public List<global::ZallaLio.Common.RemoteInterface.DataClasses.EWS.EWSContactTaskDeletion> GetEWSTaskDeletions(string sessionStr, string email, DateTime syncState)
        {
            throw Wrap2NoEws();
        }

        public List<global::ZallaLio.Common.RemoteInterface.DataClasses.EWS.EWSFolderModification> GetEWSFolderEvents(string sessionStr, string email, DateTime syncState)
        {
            throw Wrap2NoEws();
        }

        public List<global::ZallaLio.Common.RemoteInterface.DataClasses.EWS.EWSModification> GetModificationEWSMessages(string sessionStr, string email, DateTime timeSince)
        {
            throw Wrap2NoEws();
        }

        public string[] GetEWSSubscriptionFolders(string sessionStr, string email, string subscriptionID)
        {
            throw Wrap2NoEws();
        }

        public string SubscribeEWSEvents(string sessionStr, string email, string[] folderIDs, int eventFlags, int timeout)
        {
            throw Wrap2NoEws();
        }

        public bool UnsubscribeEWSEvents(string sessionStr, string email, string subscriptionID)
        {
            throw Wrap2NoEws();
        }

        /// <summary>
        /// Exchange Web Services (a licence add-on) keep their sync state, subscriptions and
        /// folder IDs in the service; this store has none of them.
        /// </summary>
        private static InvalidOperationException Wrap2NoEws()
        {
            return new InvalidOperationException("This mail service keeps no Exchange Web Services sync state.");
        }

        public Dictionary<string, string> GetFolderPathsForAllIds(string sessionStr, string email)
        {
            throw Wrap2NoFolderIds();
        }

        public string GetFolderPathFromID(string sessionStr, string email, string id)
        {
            throw Wrap2NoFolderIds();
        }

        public Folder GetFolderFromID(string sessionStr, string email, string id)
        {
            throw Wrap2NoFolderIds();
        }

        public string[] GetAllFolderIds(string sessionStr, string email)
        {
            throw Wrap2NoFolderIds();
        }

        public void RemoveFolderIDEntry(string sessionStr, string email, string folderPath)
        {
            throw Wrap2NoFolderIds();
        }

        public void UpdateFolderIDEntry(string sessionStr, string email, string folderPath, string newFolderName)
        {
            throw Wrap2NoFolderIds();
        }

        public void UpdateFolderIDPath(string sessionStr, string email, string folderPath, string newPath)
        {
            throw Wrap2NoFolderIds();
        }

        public string AddFolderIDEntry(string sessionStr, string email, string folderPath)
        {
            throw Wrap2NoFolderIds();
        }

        public string GetFolderID(string sessionStr, string email, string folderPath)
        {
            throw Wrap2NoFolderIds();
        }

        /// <summary>
        /// Mail folders are known by their path only; the store gives them no IDs.
        /// </summary>
        private static InvalidOperationException Wrap2NoFolderIds()
        {
            return new InvalidOperationException("This mail service keeps no folder IDs.");
        }

        /// <summary>
        /// The store shares users' calendars and task lists only; a domain owns no resources
        /// (rooms, equipment), so it has none to list and none to find by id.
        /// </summary>
        public global::ZallaLio.Config.DomainResourceData[] GetDomainResources(UserData usr, string domain)
        {
            CheckSession(usr.sessionStr);
            GetDomain(domain);
            return new global::ZallaLio.Config.DomainResourceData[0];
        }

        public global::ZallaLio.RemoteInterface.Sharing.ShareConnectorData[] GetRoomsAvailableToUser(UserData usr, string domain)
        {
            CheckSession(usr.sessionStr);
            GetDomain(domain);
            return new global::ZallaLio.RemoteInterface.Sharing.ShareConnectorData[0];
        }

        public global::ZallaLio.Config.DomainResourceData GetDomainResource(UserData usr, string domain, string id)
        {
            throw Wrap2NoResource(usr, id);
        }

        public global::ZallaLio.RemoteInterface.Sharing.ShareUser[] GetDomainResourceShares(UserData usr, string domain, string shareID)
        {
            throw Wrap2NoResource(usr, shareID);
        }

        public global::ZallaLio.RemoteInterface.Sharing.ShareUser GetDomainResourceShareUser(UserData usr, string domain, string shareID, string shareUserID, bool shareUserIsGroup)
        {
            throw Wrap2NoResource(usr, shareID);
        }

        public global::ZallaLio.Config.Calendaring.CalendarData GetDomainResourceCalendarData(UserData usr, string id)
        {
            throw Wrap2NoResource(usr, id);
        }

        public void ShareDomainResource(UserData usr, global::ZallaLio.RemoteInterface.Sharing.SharingItem sharingItem, string shareID, global::ZallaLio.RemoteInterface.Sharing.ShareUser[] shareusers)
        {
            throw Wrap2NoResource(usr, shareID);
        }

        public void RemoveDomainResourceShareUser(UserData usr, string domain, string shareID, bool shareuserIsUserGroup, string shareuserID)
        {
            throw Wrap2NoResource(usr, shareID);
        }

        public void DeleteDomainResource(UserData usr, string domain, string id)
        {
            throw Wrap2NoResource(usr, id);
        }

        public void RenameDomainResource(UserData usr, string id, string name)
        {
            throw Wrap2NoResource(usr, id);
        }

        public void CreateDomainResource(UserData usr, global::ZallaLio.RemoteInterface.Sharing.SharingItem item, string name, bool isCalendarRoom, out string itemID)
        {
            CheckSession(usr.sessionStr);
            throw new InvalidOperationException("This mail service keeps no domain resources.");
        }

        private static Exception Wrap2NoResource(UserData usr, string id)
        {
            CheckSession(usr.sessionStr);
            return new ArgumentException("Domain resource not found: " + id);
        }

        private static Log webDavLog;
        private static readonly object webDavLogLock = new object();

        /// <summary>
        /// A line of the WebDAV log (webDav.log, at the WebDAV log level of the settings). The web
        /// logs WebDAV requests before any login (Global passes UserData.Empty), so this takes
        /// no session.
        /// </summary>
        public void AddWebDAVLog(string sessionStr, string emailAddress, string sessionId, string text, int logLevel)
        {
            lock (webDavLogLock)
            {
                if (webDavLog == null)
                    webDavLog = new Log(Path.Combine(mailman.settings.PathSettings.logPath, "webDav.log"), mailman.settings.LogSettings.webDAVLogLevel);
            }
            webDavLog.Add(string.Format("[{0}][{1}] {2}", emailAddress, sessionId, text), (global::ZallaLio.Config.Logging.LogLevels)logLevel);
        }

        /// <summary>
        /// The system-wide theme, kept in systemTheme.xml beside mailConfig.xml; the default theme
        /// until one is set.
        /// </summary>
        public ThemeSettings GetSystemTheme(string sessionStr)
        {
            CheckSession(sessionStr);
            string path = Wrap2SystemThemePath();
            if (!File.Exists(path))
                return new ThemeSettings();
            using (FileStream stream = File.OpenRead(path))
                return (ThemeSettings)new XmlSerializer(typeof(ThemeSettings)).Deserialize(stream);
        }

        public void SetSystemTheme(string sessionStr, ThemeSettings theme)
        {
            CheckSession(sessionStr);
            using (FileStream stream = File.Create(Wrap2SystemThemePath()))
                new XmlSerializer(typeof(ThemeSettings)).Serialize(stream, theme);
        }

        private static string Wrap2SystemThemePath()
        {
            return Path.Combine(DataManager.mailRootPath, "systemTheme.xml");
        }

        /// <summary>
        /// The calendar files in the user's directory (CalendarData.Load reads "name_calendarData.xml").
        /// </summary>
        private static string[] Wrap2CalendarFiles(User user)
        {
            if (!Directory.Exists(user.MailboxPath))
                return new string[0];
            return Directory.GetFiles(user.MailboxPath, "*_calendarData.xml");
        }
    }
}
