using System;
using System.Collections;
using System.Reflection;
using System.Web;
using System.IO;
using System.Web.Caching;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Collections.Generic;
using EvbeDex.Common.TimeZone;
using ZallaLio.RemoteInterface.DataClasses;
using EvbeDex.Common.RSS;
using EvbeDex.ZallaLio.Remoting;
using EvbeDex.Web;
using ZallaLio.Config;
using ZallaLio.Config.Calendaring;
using ZallaLio.Config.Messages;
using TaskData = EvbeDex.ZallaLio.MailStore.TaskData;
using EvbeDex.Standards.Contacts;
using RenbeRix.ProductInfo;
using Contacts = RenbeRix.HelperClasses.Contacts;
using RenbeRix.HelperClasses.Weather;
using ZallaLio.RemoteInterface.Sharing;
using System.Runtime.CompilerServices;

namespace RenbeRix.HelperClasses.Users
{
	/// <summary>
	/// Static helper that keeps per-user and per-domain data in the ASP.NET application cache, so
	/// all sessions share it; every Get method checks the cache first and falls back to the
	/// matching Update method, which queries the server and re-inserts.
	/// </summary>
	public class UserCache
	{
        /// <summary>
        /// Holds the application cache once it has been read from a request; until then it stays
        /// null.
        /// </summary>
        private static Cache _cache = null;
        /// <summary>
        /// RSS feeds live in a plain Hashtable rather than the ASP.NET cache, so they never expire
        /// and stay until the process ends.
        /// </summary>
        private static Hashtable _rsscache = null;
        private static object RSSLock = new object();
        public static object lockobj = new object();

        /// <summary>
        /// Gets the application's cache
        /// </summary>
		public static Cache cache
		{
			get
			{
			    try
			    {
			        if(_cache == null)
			        {
			            // Outside a request there is no context to read the cache from, so a
			            // throwaway Cache is returned and nothing is remembered; the field stays
			            // null so a later call from a request can still fill it.
			            if (HttpContext.Current == null)
			                return new Cache();

			            _cache = HttpContext.Current.Cache;
			        }
			        
                    return _cache;			        
			    }
			    catch
			    {
			        // Any failure yields a fresh, unattached Cache, so callers get a miss instead
			        // of an exception.
			        return new Cache();
			    }
			}
		}

        /// <summary>
        /// Gets the application's RSS cache
        /// </summary>
        public static Hashtable rssCache
        {
            get
            {
                try
                {
                    if (_rsscache == null)
                    {
                        // Lazy creation is not locked; callers in this class only touch the table
                        // while holding RSSLock.
                        _rsscache = new Hashtable();
                    }
                    return _rsscache;
                }
                catch
                {
                    return new Hashtable();
                }
            }
        }

        /// <summary>
        /// Returns the current license key
        /// </summary>
        /// <returns>String of the key</returns>
        private static string GetLicenseKey()
        {
            return LicensingHelper.CurrentLicenseKey;
        }

        /// <summary>
        /// Weather is kept per session, not in the shared cache, and is fetched only once per
        /// session using the zip code from the current user's calendar settings.
        /// </summary>
        public static Dictionary<DateTime, WeatherForDay> Weather
        {
            get
            {
                HttpSessionState session = HttpContext.Current.Session;
                Dictionary<DateTime, WeatherForDay> ret = ((Dictionary<DateTime, WeatherForDay>)(session["__Weather"]));
                // A null session entry means no lookup has run yet in this session, so the value
                // is fetched and stored.
                if (ret == null)
                {
                    ZallaLio.RemoteInterface.DataClasses.UserMailSettingsData UserSettings = UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);
                    ret = WeatherManager.GetHighTempForZip(UserSettings.CalendarSettings.ZipCode);
                    session["__Weather"] = ret;
                }

                return ret;
            }
        }

        /// <summary>
        /// Gets the list of syncable devices
        /// </summary>
        public static SyncDevice[] GetSyncableDeviceList()
        {
            try
            {
                // The device list is shared by all users and is cached for one day with an
                // absolute expiry.
                object obj = UserCache.cache["SupportedSyncDevices"];
                if (obj != null)
                    return obj as SyncDevice[];

                ProductInfo.ProductInfo info = new ProductInfo.ProductInfo();
                // Picks one of 50 numbered mirror hosts at random, from a0 to a49, to spread the
                // load; Next's upper bound is exclusive.
                info.Url = string.Format("http://a{0}.productinfo-mirror.example/ProductInfo.asmx", new Random().Next(0, 50));

                string key = GetLicenseKey();

                // Licence tier sent to the service: FREE is checked first, then ENT, then LITE,
                // and PRO is the default when none of them match.
                string type = "PRO";
                if (LicensingHelper.IsFreeKey(key))
                    type = "FREE";
                else if (LicensingHelper.Details.HasEnterpriseFunctionality)
                    type = "ENT";
                else if (LicensingHelper.Details.IsLite)
                    type = "LITE";

                string version = System.Reflection.Assembly.GetExecutingAssembly().GetName(false).Version.ToString(4);

                SyncDevice[] ret = info.GetSupportedSyncDevices(version, type, key, System.Globalization.CultureInfo.CurrentCulture.LCID);
                // Add does not replace an entry that is already there, so if two requests race,
                // the first stored list is kept.
                UserCache.cache.Add("SupportedSyncDevices", ret, null, DateTime.UtcNow.AddDays(1), System.Web.Caching.Cache.NoSlidingExpiration, CacheItemPriority.Normal, null);

                return ret;
            }
            catch
            {
                // Any failure, such as the service being unreachable, gives an empty list; nothing
                // is cached, so the next call tries again.
                return new SyncDevice[0];
            }
        }

        /// <summary>
        /// Returns the folders for the given user
        /// </summary>
        /// <param name="USER">User data for the logged in user</param>
        /// <param name="emailAddress">email address of the folder owner</param>
        /// <returns>array of folders</returns>
        public static string[] ListFolderNames(UserData USER, string emailAddress)
        {
            // The owner address is lower-cased invariantly so any casing of the same address maps
            // to one cache entry; this key must match the one in UpdateFolderNames.
            string key = "userfoldernames--" + emailAddress.ToLowerInvariant();
            object obj = UserCache.cache[key];
            if (obj != null)
                return (string[])obj;

            return UpdateFolderNames(USER, emailAddress);
        }

        /// <summary>
        /// Updates the folders fot the user, the folder array is stored in the cache after being queried
        /// </summary>
        /// <param name="USER">User data for the logged in user</param>
        /// <param name="emailAddress">email address of the folder owner</param>
        /// <returns>array of folders</returns>
        public static string[] UpdateFolderNames(UserData USER, string emailAddress)
        {
            string key = "userfoldernames--" + emailAddress.ToLowerInvariant();
            Folder[] folders = RemoteWrapper.ListFolders(USER, emailAddress);
            // Sorts using the Folder type's own comparison before the names are taken, so the
            // names come back in that order.
            System.Array.Sort(folders);
            string[] folderNames = new string[folders.Length];
            for (int i = 0; i < folders.Length; i++)
                folderNames[i] = folders[i].Name;
            // Sliding ten-minute expiry; DateTime.MaxValue means no absolute expiry, so the entry
            // is kept while it is read at least every ten minutes.
            cache.Insert(key, folderNames, null, DateTime.MaxValue, TimeSpan.FromMinutes(10));
            return folderNames;
        }

        /// <summary>
        /// Caches an item
        /// </summary>
        /// <param name="key">key for this item</param>
        /// <param name="data">data for this item</param>
        /// <param name="timeSpan">time span which this item will be cached</param>
        public static void CacheItem(string key, object data, TimeSpan timeSpan)
        {
            // Sliding expiry: the entry is dropped only after timeSpan passes with no reads.
            cache.Insert(key, data, null, DateTime.MaxValue, timeSpan);
        }

        /// <summary>
        /// Caches an item absolutely
        /// </summary>
        /// <param name="key">key for this item</param>
        /// <param name="data">data for this item</param>
        /// <param name="timeSpan">time span which this item will be cached</param>
        public static void CacheItemAbsolute(string key, object data, TimeSpan timeSpan)
        {
            // Absolute expiry: the entry is dropped timeSpan after it is inserted, however often
            // it is read.
            cache.Insert(key, data, null, DateTime.UtcNow.Add(timeSpan), System.Web.Caching.Cache.NoSlidingExpiration);
        }

        /// <summary>
        /// Gets a cached item
        /// </summary>
        /// <param name="key">cached item key</param>
        /// <returns>object corresponding to the key specified</returns>
        public static object GetCachedItem(string key)
        {
            return cache[key];
        }

        /// <summary>
        /// Removes a cached item
        /// </summary>
        /// <param name="key">removed item key</param>
        public static void RemoveCachedItem(string key)
        {
            cache.Remove(key);
        }

        /// <summary>
        /// Invalidates the cache for the users tasks
        /// </summary>
        /// <param name="USER">User data for the logged in user</param>
        /// <param name="domainName">Domain name of the specified user</param>
        /// <param name="userName">Username of the specified user</param>
        /// <param name="taskName">the name of the tasklist</param>
        public static void InvalidateUsersTasks(UserData USER, string domainName, string userName, string taskName)
        {
            // taskName is not part of the key, so one entry covers every task list of that user;
            // this key must stay identical to the one in GetUsersTasks and UpdateUsersTasks.
            string key = domainName + userName + "--UserTasks--";
            cache.Remove(key.ToLowerInvariant());
        }

        /// <summary>
        /// Returns the user's tasks 
        /// </summary>
        /// <param name="USER">User data for the logged in user</param>
        /// <param name="domainName">Domain name of the specified user</param>
        /// <param name="userName">Username of the specified user</param>
        /// <param name="taskName">the name of the tasklist</param>
        /// <returns></returns>
        public static TaskData GetUsersTasks(UserData USER, string domainName, string userName, string taskName)
        {
            // The key is lower-cased at each use; domain "A.com" with user "Bob" becomes
            // "a.combob--usertasks--".
            string key = domainName + userName + "--UserTasks--";

            // exists in cache?
            object obj = cache[key.ToLowerInvariant()];
            if (obj != null)
                return (TaskData)obj;

            //return and update the cache
            return UpdateUsersTasks(USER, domainName, userName, taskName);
        }

        /// <summary>
        /// Updates the UserCache for the given users tasks
        /// </summary>
        /// <param name="USER">User data for the logged in user</param>
        /// <param name="domainName">Domain name of the specified user</param>
        /// <param name="userName">Username of the specified user</param>
        /// <param name="taskName">the name of the tasklist</param>
        /// <returns>The users tasks</returns>
        private static TaskData UpdateUsersTasks(UserData USER, string domainName, string userName, string taskName)
        {
            string key = domainName + userName + "--UserTasks--";

            //update the users tasks
            TaskData tasks = RemoteWrapper.GetTasks(USER, domainName, userName, taskName);

            //cache and return the tasks
            cache.Insert(key.ToLowerInvariant(), tasks, null, DateTime.MaxValue, TimeSpan.FromMinutes(15));
            return tasks;
        }

        /// <summary>
        /// Invalidates the user's calendar items
        /// </summary>
        /// <param name="USER">User data for the logged in user</param>
        /// <param name="domainName">Domain name of the specified user</param>
        /// <param name="userName">Username of the specified user</param>
        /// <param name="calendarName">Calendar being invalidated</param>
        public static void InvalidateUsersCalendar(UserData USER, string domainName, string userName, string calendarName)
        {
            // The key includes the user's current time-zone index, so calendar data cached under
            // an earlier zone is neither found nor removed here and waits for its sliding expiry.
            string key = domainName + userName + calendarName + "--UserCalendar--" + GetUsersMailSettings(USER, userName + "@" + domainName).timeZoneIndex;
            cache.Remove(key.ToLowerInvariant());
        }

        /// <summary>
        /// Returns the user's calendar 
        /// </summary>
        /// <param name="USER">User data for the logged in user</param>
        /// <param name="domainName">Domain name of the specified user</param>
        /// <param name="userName">Username of the specified user</param>
        /// <param name="calendarName">Calendar being retrieved</param>
        /// <returns></returns>
        public static CalendarData GetUsersCalendar(UserData USER, string domainName, string userName, string calendarName)
        {
            // Each call here looks up the mail settings to build the key, which may itself query
            // the server on a cache miss.
            string key = domainName + userName + calendarName + "--UserCalendar--" + GetUsersMailSettings(USER, userName + "@" + domainName).timeZoneIndex;

            // exists in cache?
            object obj = cache[key.ToLowerInvariant()];
            if (obj != null)
                return (CalendarData)obj;

            //return and update the cache
            return UpdateUsersCalendar(USER, domainName, userName, calendarName);
        }

        /// <summary>
        /// Deletes the user's named calendar on the server and drops the user's cached calendar
        /// items, so the next read fetches them anew.
        /// </summary>
        public static bool RemoveUsersCalendar(UserData USER, string domainName, string userName, string calendarName)
        {
            bool removed = RemoteWrapper.RemoveUsersCalendar(USER, domainName, userName, calendarName);
            InvalidateUsersCalendar(USER, domainName, userName, calendarName);
            return removed;
        }

        /// <summary>
        /// Updates the Users Calendar items cache
        /// </summary>
        /// <param name="USER">User data for the logged in user</param>
        /// <param name="domainName">Domain name of the specified user</param>
        /// <param name="userName">Username of the specified user</param>
        /// <param name="calendarName">Calendar being retrieved</param>
        /// <returns>CalendarData</returns>
        private static CalendarData UpdateUsersCalendar(UserData USER, string domainName, string userName, string calendarName)
        {
            string key = domainName + userName + calendarName + "--UserCalendar--" + GetUsersMailSettings(USER, userName + "@" + domainName).timeZoneIndex;

            //update the users calendar
            CalendarData calendar = RemoteWrapper.GetCalendarEvents(USER, domainName, userName, calendarName);

            //cache and return the calendar
            cache.Insert(key.ToLowerInvariant(), calendar, null, DateTime.MaxValue, TimeSpan.FromMinutes(15));
            return calendar;
        }

        /// <summary>
        /// Returns an RSS feed for the rssID and URL specified
        /// </summary>
        /// <param name="rssID">RSS id corresponding to the RSS file for the feed</param>
        /// <param name="url">URL to pull the RSS feed from</param>
        /// <returns>RSS containing the posts</returns>
        public static RSS RSSFeed(string rssID, string url)
        {
            string key = "RSSFEED--" + rssID;

            // exists in cache?
            lock (RSSLock)
            {
                object obj = rssCache[key];
                if (obj != null)
                    return (RSS)obj;
            }            

            //return and update the cache
            lock (RSSLock)
            {
                return UpdateRSSFeed(rssID, url);
            }
        }

        /// <summary>
        /// Forgets every cached feed, so that each is opened anew from its file on the next read.
        /// </summary>
        public static void ClearRSSCache()
        {
            lock (RSSLock)
                rssCache.Clear();
        }

        /// <summary>
        /// Updates the users RSS feed corresponding to the rssID and URL specified
        /// </summary>
        /// <param name="rssID">RSS id corresponding to the RSS file for the feed</param>
        /// <param name="url">URL to pull the RSS feed from</param>
        /// <returns>RSS containing the latest posts</returns>
        public static RSS UpdateRSSFeed(string rssID, string url)
        {
            string key = "RSSFEED--" + rssID;

            RSS rss = null;

            try
            {
                // Feeds are stored under App_Data\RSS, one file per rssID with an .rss extension;
                // the folder is created on first use.
                string dataDir = Path.Combine(WebPath.PhysicalAppPath, "App_Data", "RSS");
                if (!Directory.Exists(dataDir))
                    Directory.CreateDirectory(dataDir);

                rss = new RSS(Path.Combine(dataDir, rssID + ".rss"), url);
                if (rss != null)
                    rssCache[key] = rss;

                return rss;
            }
            catch (Exception) { /* If the rss feed could not download, return null */ return null; }
        }

        /// <summary>
        /// Returns the global mail settings for the users current domain
        /// </summary>
        /// <param name="USER">User data for the logged in user</param>
        /// <returns>GlobalMailSettingsData</returns>
        public static GlobalMailSettingsData GetGlobalMailSettings(UserData USER)
        {
            // A single global key: USER only passes credentials to the server and does not change
            // which entry is used.
            string key = "--GlobalMailSettings";

            // exists in cache?
            object obj = cache[key];
            if (obj != null)
                return (GlobalMailSettingsData)obj;

            //return and update the cache
            return UpdateGlobalMailSettings(USER);
        }

        /// <summary>
        /// Updates the global mail settings for the users current domain 
        /// </summary>
        /// <param name="USER">User data for the logged in user</param>
        /// <returns>GlobalMailSettingsData</returns>
        public static GlobalMailSettingsData UpdateGlobalMailSettings(UserData USER)
        {
            string key = "--GlobalMailSettings";

            GlobalMailSettingsData globalsettings = RemoteWrapper.GetGlobalMailSettings(USER);

            // Global and domain settings use a five-minute sliding expiry.
            cache.Insert(key, globalsettings, null, DateTime.MaxValue, TimeSpan.FromMinutes(5));
            return globalsettings;
        }

        /// <summary>
        /// Returns the domain settings for the specified domain
        /// </summary>
        /// <param name="USER">User data for the logged in user</param>
        /// <param name="domain">Domain name that corresponds to the domain settings requested</param>
        /// <returns>DomainSettingsData</returns>
        public static DomainSettingsData GetDomainSettings(UserData USER, string domain)
        {
            string key = domain.ToLowerInvariant() + "--DomainSettingsData";

            // exists in cache?
            object obj = cache[key];
            if (obj != null)
                return (DomainSettingsData)obj;

            //return and update the cache
            return UpdateDomainSettings(USER, domain);
        }

        /// <summary>
        /// Updates the domain settings for the specified domain 
        /// </summary>
        /// <param name="USER">User data for the logged in user</param>
        /// <param name="domain">Domain name that corresponds to the domain settings requested</param>
        /// <returns>DomainSettingsData</returns>
        public static DomainSettingsData UpdateDomainSettings(UserData USER, string domain)
        {
            string key = domain.ToLowerInvariant() + "--DomainSettingsData";
            DomainSettingsData domainsettings = RemoteWrapper.GetDomainSettings(USER, domain);
            cache.Insert(key, domainsettings, null, DateTime.MaxValue, TimeSpan.FromMinutes(5));
            return domainsettings;
        }

        /// <summary>
        /// Clears the cache of all domain cache
        /// </summary>
        public static void ClearAllDomainCache(UserData USER)
        {
            // Removes the settings entry of every domain the server lists; a domain that no longer
            // appears in the list keeps its entry until it expires.
            DomainData[] domains = RemoteWrapper.ListDomains(USER);
            foreach (DomainData d in domains)
                cache.Remove(d.name.ToLowerInvariant() + "--DomainSettingsData");
        }

        /// <summary>
        /// Returns the list of possible categories for the given user
        /// </summary>
        /// <param name="USER">User data for the logged in user</param>
        /// <param name="email">Email address for the user</param>
        /// <returns></returns>
        public static string[] GetUsersCategories(UserData USER, string email)
        {
            string key = email.ToLowerInvariant() + "--GetUsersCategories";

            // exists in cache?
            object obj = cache[key];
            if (obj != null)
                return (string[])obj;

            //return and update the cache
            return UpdateUsersCategories(USER, email);
        }

        /// <summary>
        /// Updates the cache of possible categories for the given user
        /// </summary>
        /// <param name="USER">User data for the logged in user</param>
        /// <param name="email">Email address for the user</param>
        /// <returns></returns>
        public static string[] UpdateUsersCategories(UserData USER, string email)
        {
            string key = email.ToLowerInvariant() + "--GetUsersCategories";
            string[] categories = RemoteWrapper.GetUsersCategories(USER, email);
            cache.Insert(key, categories, null, DateTime.MaxValue, TimeSpan.FromMinutes(5));
            return categories;
        }

        /// <summary>
        /// Invalidates the cache of shared folders
        /// </summary>
        /// <param name="USER">User data for the logged in user</param>
        public static void InvalidateGetUsersShareConntectors(UserData USER)
        {
            // Must build the same key as GetUsersShareConnectors, which is keyed by the logged-in
            // user's own address.
            string key = USER.EmailAddress.ToLowerInvariant() + "--GetUsersShareConnectors";
            cache.Remove(key);
        }

        /// <summary>
        /// Gets the users shared folders
        /// </summary>
        /// <param name="USER">User data for the logged in user</param>
        /// <returns></returns>
        public static ShareConnectorData[] GetUsersShareConnectors(UserData USER)
        {
            string key = USER.EmailAddress.ToLowerInvariant() + "--GetUsersShareConnectors";

            // exists in cache?
            object obj = cache[key];
            if (obj != null)
                return (ShareConnectorData[])obj;

            //return and update the cache
            return UpdateUsersShareConnectors(USER);
        }

        /// <summary>
        /// Updates the cache of shared folders
        /// </summary>
        /// <param name="USER">User data for the logged in user</param>
        /// <returns></returns>
        public static ShareConnectorData[] UpdateUsersShareConnectors(UserData USER)
        {
            string key = USER.EmailAddress.ToLowerInvariant() + "--GetUsersShareConnectors";
            ShareConnectorData[] sharedFolders = RemoteWrapper.GetUsersShareConnectors(USER);
            // A short thirty-second sliding expiry, so changes to sharing show up quickly.
            cache.Insert(key, sharedFolders, null, DateTime.MaxValue, TimeSpan.FromSeconds(30));
            return sharedFolders;
        }

        /// <summary>
        /// Gets the given users mail settings
        /// </summary>
        /// <param name="USER">User data for the logged in user</param>
        /// <param name="emailAddress">Email address of user</param>
        /// <returns></returns>
        public static UserMailSettingsData GetUsersMailSettings(UserData USER, string emailAddress)
        {
            //we can not trust the .ToLower() method of the calling class, to internationally convert to a lowercase
            string key = emailAddress.ToLowerInvariant() + "--UserMailSettingsData" + userSettingsCacheKey;

            // exists in cache?
            object obj = cache[key];
            if (obj != null)
                return (UserMailSettingsData)obj;

            //return and update the cache
            return UpdateUsersMailSettings(USER, emailAddress);
        }
        /// <summary>
        /// A random suffix created once per process, added to every settings key; assigning a new
        /// value orphans all existing settings entries, which then read as misses.
        /// </summary>
        public static string userSettingsCacheKey = Guid.NewGuid().ToString("n");

        /// <summary>
        /// Updates the given users mail settings
        /// </summary>
        /// <param name="USER">User data for the logged in user</param>
        /// <param name="emailAddress">Email address of user</param>
        /// <returns></returns>
        public static UserMailSettingsData UpdateUsersMailSettings(UserData USER, string emailAddress)
        {
            //we can not trust the .ToLower() method of the calling class, to internationally convert to a lowercase
            string key = emailAddress.ToLowerInvariant() + "--UserMailSettingsData" + userSettingsCacheKey;
            UserMailSettingsData settings = RemoteWrapper.GetUsersMailSettings(USER, emailAddress);
            // The settings object is stored as-is, so any change a caller makes to it is seen by
            // every later reader until the entry expires.
            cache.Insert(key, settings, null, DateTime.MaxValue, TimeSpan.FromMinutes(5));
            return settings;
        }

        /// <summary>
        /// Gets a cached message part
        /// </summary>
        /// <param name="USER">User data for the logged in user</param>
        /// <param name="email">Email address of the user</param>
        /// <param name="folder">Folder the message is in</param>
        /// <param name="uid">message UID</param>
        /// <param name="cid">The content id of the cached message part to get</param>
        /// <returns>Raw data of the cached messag part</returns>
        public static byte[] GetMessagePart(UserData USER, string email, string folder, uint uid, string cid)
        {
            // The key prefix is the same as the settings one, but the "||" separators keep it
            // apart; the folder name and cid are used as given while the email is lower-cased, and
            // this key must match the one in SetMessagePart.
            string key = "UserMailSettingsData--" + email.ToLowerInvariant() + "||" + folder + "||" + uid.ToString() + "||" + cid;
            
            // exists in cache?
            object obj = cache[key];
            if (obj != null)
                return (byte[])obj;

            //load and cache them up - then return the piece we we're really interested in
            GetAndStorePartsRecursive(UserCache.GetMainPart(USER, email, folder, uid), USER, email, folder, uid);
            //return and update the cache
            obj = cache[key];
            if (obj != null)
                return (byte[])obj;

            //could not find the message part
            return new byte[0];
        }

        /// <summary>
        /// Gets the main message part for the specified messages identifiers
        /// </summary>
        /// <param name="USER">User data for the logged in user</param>
        /// <param name="email">Email address of the user</param>
        /// <param name="folder">Folder the message is in</param>
        /// <param name="uid">message UID</param>
        /// <returns>MessagePart data corresponding to the main STML view for this message.</returns>
        public static MessagePartData GetMainPart(UserData USER, string email, string folder, uint uid)
        {
            MessageData md = RemoteWrapper.GetMessage(USER, email, folder, uid);
            return md.mainPart;
        }

        /// <summary>
        /// Recursively caches all the parts in a message that have a CID (the ones that are not used as such are images, but, I wanted to make this really generic)
        /// </summary>
        /// <param name="part">The part to run the check against - and start with</param>
        /// <param name="USER">User data for the logged in user</param>
        /// <param name="email">Email address of the user</param>
        /// <param name="folder">Folder the message is in</param>
        /// <param name="uid">message UID</param>
        public static void GetAndStorePartsRecursive(MessagePartData part, UserData USER, string email, string folder, uint uid)
        {
            // Parts with a blank content id are not cached; the part and its contentId must not be
            // null.
            if (part.contentId.Trim().Length > 0)
                UserCache.SetMessagePart(USER, email, folder, uid, part.contentId, Utility.GetMessagePartBytes(part));

            // Depth-first over nested parts; MessageParts must not be null.
            foreach (MessagePartData subpart in part.MessageParts)
                GetAndStorePartsRecursive(subpart, USER, email, folder, uid);
        }

        /// <summary>
        /// Sets a cached message part
        /// </summary>
        /// <param name="USER">User data for the logged in user</param>
        /// <param name="email">Email address of the user</param>
        /// <param name="folder">Folder the message is in</param>
        /// <param name="uid">message UID</param>
        /// <param name="cid">The CID of the part being cached</param>
        /// <param name="data">Raw data of the cached messag part</param>
        public static void SetMessagePart(UserData USER, string email, string folder, uint uid, string cid, byte[] data)
        {
            string key = "UserMailSettingsData--" + email.ToLowerInvariant() + "||" + folder + "||" + uid.ToString() + "||" + cid;
            cache.Insert(key, data, null, DateTime.MaxValue, TimeSpan.FromMinutes(5));
        }

        /// <summary>
        /// Updates the auto complete data for the given user
        /// </summary>
        /// <param name="USER">User data for the logged in user</param>
        public static void UpdateAutoCompleteData(UserData USER)
        {
            // Duplicate addresses are kept; each contact address (email, then email2 and email3
            // when they are set) becomes its own entry with the same display name and guid.
            List<BasicUserEmailData> list = new List<BasicUserEmailData>();
            DomainSettingsData domainSettings = GetDomainSettings(USER, USER.domain);

            //add local contacts
            Contacts.AddressBook ab = Contacts.AddressBook.LoadUserAddressBook(USER.EmailAddress);
            foreach (ContactData cd in ab.GetContacts())
            {
                list.Add(new BasicUserEmailData() { EmailAddress = cd.email, DisplayAs = cd.DisplayAs, ID = cd.guid });
                if (cd.email2.HasValue())
                    list.Add(new BasicUserEmailData() { EmailAddress = cd.email2, DisplayAs = cd.DisplayAs, ID = cd.guid });
                if (cd.email3.HasValue())
                    list.Add(new BasicUserEmailData() { EmailAddress = cd.email3, DisplayAs = cd.DisplayAs, ID = cd.guid });
            }

            //add domain GAL contacts
            if (domainSettings.sharedGlobalAddressList && LicensingHelper.Details.HasEnterpriseFunctionality)
            {
                GALCache gc = RemoteWrapper.GetGAL(USER, USER.domain);
                foreach (GALUser gcu in gc.RawUserList)
                {
                    if (!gcu.HideFromLdap)
                        list.Add(new BasicUserEmailData() { EmailAddress = gcu.email, DisplayAs = gcu.DisplayAs, ID = gcu.guid });
                }
            }

            //shared contacts
            if (domainSettings.sharedContacts)
            {
                ShareConnectorData[] connectors = RemoteWrapper.GetUsersShareConnectors(USER);
                foreach (ShareConnectorData shareConnector in connectors)
                {
                    if (shareConnector.ShareType == SharingItem.AddressBook)
                    {
                        // Shared address books are assumed to belong to the current user's domain,
                        // and only their primary email is added.
                        string contactsUser = shareConnector.OwnerUsername + "@" + USER.domain;
                        Contacts.AddressBook abShared = Contacts.AddressBook.LoadUserAddressBook(contactsUser);
                        foreach (ContactData cd in abShared.GetContacts())
                        {
                            list.Add(new BasicUserEmailData() { EmailAddress = cd.email, DisplayAs = cd.DisplayAs, ID = cd.guid });
                        }
                    }
                }
            }

            List<BasicUserEmailData> alwaysAddedData = RemoteWrapper.GetMiscellaneousUserEmailDataForAutoComplete(USER);
            foreach (BasicUserEmailData data in alwaysAddedData)
            {
                list.Add(data);
            }
            // The key is not lower-cased here, unlike InvalidateAutoComplete, so the two match
            // only when the address is already lower case; expiry is absolute, so the list is
            // rebuilt at least every five minutes.
            CacheItemAbsolute(USER.EmailAddress + "~ContactsCache", list, TimeSpan.FromMinutes(5));
        }

        /// <summary>
        /// Invalidates the auto complete cache for the given user
        /// </summary>
        /// <param name="USER">User data for the logged in user</param>
        public static void InvalidateAutoComplete(UserData USER)
        {
            string key = USER.EmailAddress.ToLowerInvariant() + "~ContactsCache";
            cache.Remove(key);
        }

        /// <summary>
        /// Gets the auto complete data for the given user
        /// </summary>
        /// <param name="USER">User data for the logged in user</param>
        /// <returns></returns>
        public static List<BasicUserEmailData> GetAutoCompleteData(UserData USER)
        {
            // Uses the same case-sensitive key that UpdateAutoCompleteData writes.
            List<BasicUserEmailData> ret = GetCachedItem(USER.EmailAddress + "~ContactsCache") as List<BasicUserEmailData>;
            if (ret == null)
            {
                UpdateAutoCompleteData(USER);
                ret = GetCachedItem(USER.EmailAddress + "~ContactsCache") as List<BasicUserEmailData>;
                // The entry can already be gone, for example evicted, so an empty list is returned
                // instead of null.
                if (ret == null)
                {
                    ret = new List<BasicUserEmailData>();
                }
            }

            return ret;
        }
    }
}
