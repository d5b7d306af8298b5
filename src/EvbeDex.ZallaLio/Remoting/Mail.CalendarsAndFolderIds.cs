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
    /// The IMail members the newer web wrapper (RemoteWrapper) calls: forms of existing
    /// members with other arguments; reads over the address book, calendars, folders and list
    /// database; the web's WebDAV log, system theme, calendar property cache and the EWS folder
    /// IDs.
    /// </summary>
    public partial class Mail
    {
        /// <summary>
        /// The public list page names the list and its domain apart; an empty domain means
        /// listName is already list@domain.
        /// </summary>
        public void AddMailListSubscriberWithOptInCheck(string emailAddress, string listName, string domainName)
        {
            AddMailListSubscriberWithOptInCheck(emailAddress, FullListAddress(listName, domainName));
        }

        public void UnsubscribeSubscribersFromListViaPublicInterface(string emailAddress, string listName, string domainName)
        {
            UnsubscribeSubscribersFromListViaPublicInterface(emailAddress, FullListAddress(listName, domainName));
        }

        private static string FullListAddress(string listName, string domainName)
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
            foreach (string file in CalendarFiles(user))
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
            foreach (string file in CalendarFiles(ListsGetUser(domainName, userName)))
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
        /// The query as the IMAP search the folder search runs: each word of its text anywhere in the message
        /// (TEXT), within its date window (SINCE / BEFORE, by date), with its flags set or unset
        /// (NOT); everything without them. With attachments
        /// only, the matches with none are dropped.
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
            foreach (string word in (query.Query ?? string.Empty).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                arguments.Add("TEXT");
                arguments.Add(word);
            }
            foreach (string messageID in query.MessageIDs)
            {
                arguments.Add("HEADER");
                arguments.Add("Message-ID");
                arguments.Add(messageID);
            }
            foreach (KeyValuePair<global::ZallaLio.Config.Searching.EmailSearchMessageFlags, bool> flag in query.SearchFlags)
            {
                if (!flag.Value)
                    arguments.Add("NOT");
                arguments.Add(flag.Key == global::ZallaLio.Config.Searching.EmailSearchMessageFlags.Read ? "SEEN" : flag.Key.ToString().ToUpperInvariant());
            }
            if (arguments.Count == 0)
                arguments.Add("ALL");
            totalCount = 0;
            MessageInfo[] found = SearchMailbox(sessionStr, email, folder, arguments.ToArray(), startIndex, endIndex, ref totalCount);
            if (!query.WithAttachmentsOnly)
                return found;
            found = Array.FindAll(found, m => m.HasAttachments);
            totalCount = found.Length;
            return found;
        }

        /// <summary>
        /// One entry for each attachment of the message: each part with a file name or an
        /// "attachment" disposition.
        /// </summary>
        public global::ZallaLio.Config.Messages.AttachmentData[] GetAttachmentInfo(string sessionStr, string email, string folder, uint uid)
        {
            List<global::ZallaLio.Config.Messages.AttachmentData> attachments = new List<global::ZallaLio.Config.Messages.AttachmentData>();
            AddAttachments(GetMessage(sessionStr, email, folder, uid, false).mainPart, attachments);
            return attachments.ToArray();
        }

        private static void AddAttachments(global::ZallaLio.Config.Messages.MessagePartData part, List<global::ZallaLio.Config.Messages.AttachmentData> attachments)
        {
            if (part.fileName.Length > 0 || string.Equals(part.disposition, "attachment", StringComparison.OrdinalIgnoreCase))
                attachments.Add(new global::ZallaLio.Config.Messages.AttachmentData());
            foreach (global::ZallaLio.Config.Messages.MessagePartData child in part.MessageParts)
                AddAttachments(child, attachments);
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
            System.Threading.ThreadPool.QueueUserWorkItem(state => CheckSelfBlacklists());
        }

        private static void CheckSelfBlacklists()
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
        /// The folder IDs Exchange Web Services name a user's folders by, kept in folderIDs.txt in
        /// the user's directory ("id TAB path" lines). An ID stays with its folder when the folder
        /// is renamed or moved.
        /// </summary>
        public Dictionary<string, string> GetFolderPathsForAllIds(string sessionStr, string email)
        {
            CheckSession(sessionStr);
            Dictionary<string, string> paths = new Dictionary<string, string>();
            foreach (KeyValuePair<string, string> entry in ReadFolderIds(email))
                paths[entry.Key] = entry.Value;
            return paths;
        }

        /// <summary>
        /// The folder's path, or null for an unknown ID.
        /// </summary>
        public string GetFolderPathFromID(string sessionStr, string email, string id)
        {
            CheckSession(sessionStr);
            foreach (KeyValuePair<string, string> entry in ReadFolderIds(email))
            {
                if (entry.Key == id)
                    return entry.Value;
            }
            return null;
        }

        public Folder GetFolderFromID(string sessionStr, string email, string id)
        {
            string path = GetFolderPathFromID(sessionStr, email, id);
            return path == null ? null : GetFolder(sessionStr, email, path);
        }

        public string[] GetAllFolderIds(string sessionStr, string email)
        {
            CheckSession(sessionStr);
            return ReadFolderIds(email).Select(entry => entry.Key).ToArray();
        }

        /// <summary>
        /// Forgets the IDs of the folder and of its subfolders.
        /// </summary>
        public void RemoveFolderIDEntry(string sessionStr, string email, string folderPath)
        {
            CheckSession(sessionStr);
            lock (folderIdsLock)
            {
                List<KeyValuePair<string, string>> entries = ReadFolderIds(email);
                entries.RemoveAll(entry => IsFolderOrBelow(entry.Value, folderPath));
                WriteFolderIds(email, entries);
            }
        }

        /// <summary>
        /// The folder was renamed in place: its ID (and its subfolders') now names the new path.
        /// </summary>
        public void UpdateFolderIDEntry(string sessionStr, string email, string folderPath, string newFolderName)
        {
            int separator = folderPath.LastIndexOfAny(new[] { '\\', '/' });
            UpdateFolderIDPath(sessionStr, email, folderPath, separator < 0 ? newFolderName : folderPath.Substring(0, separator + 1) + newFolderName);
        }

        /// <summary>
        /// The folder was moved: its ID (and its subfolders') now names the new path.
        /// </summary>
        public void UpdateFolderIDPath(string sessionStr, string email, string folderPath, string newPath)
        {
            CheckSession(sessionStr);
            lock (folderIdsLock)
            {
                List<KeyValuePair<string, string>> entries = ReadFolderIds(email);
                for (int i = 0; i < entries.Count; i++)
                {
                    if (IsFolderOrBelow(entries[i].Value, folderPath))
                        entries[i] = new KeyValuePair<string, string>(entries[i].Key, newPath + entries[i].Value.Substring(folderPath.Length));
                }
                WriteFolderIds(email, entries);
            }
        }

        public string AddFolderIDEntry(string sessionStr, string email, string folderPath)
        {
            return GetFolderID(sessionStr, email, folderPath);
        }

        /// <summary>
        /// The folder's ID; a folder without one gets a new one.
        /// </summary>
        public string GetFolderID(string sessionStr, string email, string folderPath)
        {
            CheckSession(sessionStr);
            lock (folderIdsLock)
            {
                List<KeyValuePair<string, string>> entries = ReadFolderIds(email);
                foreach (KeyValuePair<string, string> entry in entries)
                {
                    if (string.Equals(entry.Value, folderPath, StringComparison.OrdinalIgnoreCase))
                        return entry.Key;
                }
                string id = Guid.NewGuid().ToString("N");
                entries.Add(new KeyValuePair<string, string>(id, folderPath));
                WriteFolderIds(email, entries);
                return id;
            }
        }

        private static readonly object folderIdsLock = new object();

        private static string FolderIdsFile(string email)
        {
            return Path.Combine(GetUser(email).MailboxPath, "folderIDs.txt");
        }

        private static List<KeyValuePair<string, string>> ReadFolderIds(string email)
        {
            List<KeyValuePair<string, string>> entries = new List<KeyValuePair<string, string>>();
            string file = FolderIdsFile(email);
            if (!File.Exists(file))
                return entries;
            foreach (string line in File.ReadAllLines(file))
            {
                int tab = line.IndexOf('\t');
                if (tab > 0)
                    entries.Add(new KeyValuePair<string, string>(line.Substring(0, tab), line.Substring(tab + 1)));
            }
            return entries;
        }

        private static void WriteFolderIds(string email, List<KeyValuePair<string, string>> entries)
        {
            File.WriteAllLines(FolderIdsFile(email), entries.Select(entry => entry.Key + "\t" + entry.Value).ToArray());
        }

        private static bool IsFolderOrBelow(string path, string folderPath)
        {
            if (string.Equals(path, folderPath, StringComparison.OrdinalIgnoreCase))
                return true;
            return path.Length > folderPath.Length && path.StartsWith(folderPath, StringComparison.OrdinalIgnoreCase) && (path[folderPath.Length] == '\\' || path[folderPath.Length] == '/');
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
            string path = SystemThemePath();
            if (!File.Exists(path))
                return new ThemeSettings();
            using (FileStream stream = File.OpenRead(path))
                return (ThemeSettings)new XmlSerializer(typeof(ThemeSettings)).Deserialize(stream);
        }

        public void SetSystemTheme(string sessionStr, ThemeSettings theme)
        {
            CheckSession(sessionStr);
            using (FileStream stream = File.Create(SystemThemePath()))
                new XmlSerializer(typeof(ThemeSettings)).Serialize(stream, theme);
        }

        private static string SystemThemePath()
        {
            return Path.Combine(DataManager.mailRootPath, "systemTheme.xml");
        }

        /// <summary>
        /// The calendar files in the user's directory (CalendarData.Load reads "name_calendarData.xml").
        /// </summary>
        private static string[] CalendarFiles(User user)
        {
            if (!Directory.Exists(user.MailboxPath))
                return new string[0];
            return Directory.GetFiles(user.MailboxPath, "*_calendarData.xml");
        }
    }
}
