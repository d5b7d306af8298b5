/*
 * Read-through caches for two kinds of data. Per-user data fetched through RemoteWrapper goes in
 * the ASP.NET cache with sliding expiry, and RSS feeds go in a static Hashtable with no expiry.
 * Each Get method returns the object stored under its string key; on a miss it calls the matching
 * Update method, which fetches, stores and returns fresh data. Calendar keys embed the user's
 * time-zone index, so every calendar lookup first reads the user's mail settings.
 */
using System;
using System.Collections;
using EvbeDex.Common.RSS;
using EvbeDex.ZallaLio.Remoting;
using System.IO;
using System.Web;
using System.Web.SessionState;
using System.Web.Caching;
using MessageData = ZallaLio.Config.Messages.MessageData;
using MessagePartData = ZallaLio.Config.Messages.MessagePartData;
using CalendarData = ZallaLio.Config.Calendaring.CalendarData;
using ZallaLio.RemoteInterface.DataClasses;

namespace RenbeRix
{
	public class UserCache
	{
		public static Cache _cache = null;
		public static Hashtable _rsscache = null;

		private static object RSSLock = new object();
		public static object lockobj = new object();

		public static Cache cache
		{
			get
			{
				try
				{
					// Takes the request's cache on first use and keeps it in _cache. If that
					// throws, for example with no current HttpContext, a new empty Cache is
					// returned on each call, and nothing inserted into it is kept.
					if (_cache == null)
						_cache = HttpContext.Current.Cache;

					return _cache;
				}
				catch
				{
					return new Cache();
				}
			}
		}

		public static Hashtable rssCache
		{
			get
			{
				try
				{
					if (_rsscache == null)
						_rsscache = new Hashtable();

					return _rsscache;
				}
				catch
				{
					return new Hashtable();
				}
			}
		}

		public static string[] ListFolderNames(UserData USER, string emailAddress)
		{
			string key = "userfoldernames--"+emailAddress.ToLower();
			object o = cache[key];
			if (o != null)
				return (string[])o;

			return UpdateFolderNames(USER, emailAddress);
		}

		public static string[] UpdateFolderNames(UserData USER, string emailAddress)
		{
			string key = "userfoldernames--"+emailAddress.ToLower();

			Folder[] folders = RemoteWrapper.ListFolders(USER, emailAddress);
			// The folders are sorted by Folder's own comparison before only their names are kept.
			Array.Sort(folders);
			var folderList = new string[folders.Length];
			for (int i = 0; i < folders.Length; i++)
			    folderList[i] = folders[i].Name;

			// DateTime.MaxValue turns off absolute expiry, so the list lasts until 10 minutes pass
			// without access. The other Insert calls follow the same pattern with their own
			// intervals.
			cache.Insert(key, folderList, null, DateTime.MaxValue, TimeSpan.FromMinutes(10));
			return folderList;
		}

		public static RSS RSSFeed(string rssID, string url)
		{
			string key = "RSSFEED--"+rssID;
			object o;
			lock(RSSLock)
			{
				o = rssCache[key];
			}
			
			if (o != null)
				return (RSS)o;

			// A miss calls UpdateRSSFeed under RSSLock, so concurrent misses rebuild the feed one
			// after another and the last one stored stays.
			lock(RSSLock)
			{
				return UpdateRSSFeed(rssID, url);
			}
		}

		public static RSS UpdateRSSFeed(string rssID, string url)
		{
			string key = "RSSFEED--"+rssID;

			RSS rss = null;
			try
			{
				string cachePath = Path.Combine(EvbeDex.Web.WebPath.PhysicalAppPath, @"Config\RSS");
				if (!Directory.Exists(cachePath))
				{
					Directory.CreateDirectory(cachePath);
				}

				// The feed gets the file path Config\RSS\<rssID>.rss under the application folder,
				// which is created above if missing, along with the URL.
				rss = new RSS(Path.Combine(cachePath, rssID + ".rss"), url);
				if (rss != null)
					rssCache[key] = rss;

				return rss;
			}
			catch (Exception ex)
			{
				// Any exception ends in a null return with nothing stored, so the next RSSFeed
				// call for this id tries again.
				string msg = ex.Message;
			}
			return null;
		}

		public static void InvalidateCalendarCache(UserData USER, string domainName, string userName, string calendarName)
		{
			try
			{
				// The key must match GetUsersCalendar exactly, including the time-zone index, or
				// the entry is not removed. An empty calendar name is mapped to "Default" as there.
				if (calendarName == "")
					calendarName = "Default";
				string key = domainName+userName+calendarName+"--UserCalendar--" + GetUsersMailSettings(USER, userName+"@"+domainName).timeZoneIndex;
				cache.Remove(key);
			}
			catch{}
		}

		public static CalendarData GetUsersCalendar(UserData USER, string domainName, string userName, string calendarName)
		{
			if (calendarName == "")
				calendarName = "Default";

			// For domain d, user u and an empty calendar name, the key is
			// duDefault--UserCalendar-- followed by the time-zone index.
			string key = domainName+userName+calendarName+"--UserCalendar--" + GetUsersMailSettings(USER, userName+"@"+domainName).timeZoneIndex;
			object o = cache[key];
			if (o != null)
				return (CalendarData)o;

			return UpdateUsersCalendar(USER, domainName, userName, calendarName);	
		}

		public static CalendarData UpdateUsersCalendar(UserData USER, string domainName, string userName, string calendarName)
		{
			// Does not map an empty calendar name to Default itself, so callers must pass the name
			// already mapped as GetUsersCalendar does.
			string key = domainName+userName+calendarName+"--UserCalendar--" + GetUsersMailSettings(USER, userName+"@"+domainName).timeZoneIndex;
			CalendarData cd = RemoteWrapper.GetCalendarEventsNonCached(USER, domainName, userName, calendarName);
			cache.Insert(key, cd, null, DateTime.MaxValue, TimeSpan.FromMinutes(15));
			return cd;
		}

		public static UserMailSettingsData GetUsersMailSettings(UserData USER, string emailAddress)
		{
			string key = emailAddress.ToLower()+"--UserMailSettingsData";
			object o = cache[key];
			if (o != null)
				return (UserMailSettingsData)o;

			return UpdateUsersMailSettings(USER, emailAddress);	
		}

		public static UserMailSettingsData UpdateUsersMailSettings(UserData USER, string emailAddress)
		{
			string key = emailAddress.ToLower()+"--UserMailSettingsData";
			UserMailSettingsData umsd = RemoteWrapper.GetUsersMailSettings(USER, emailAddress);
			cache.Insert(key, umsd, null, DateTime.MaxValue, TimeSpan.FromMinutes(5));
			return umsd;
		}

		public static byte[] GetMessagePart(UserData USER, string email, string folder, uint uid, string cid)
		{
			// Joins the lower-cased address, folder, uid and content id with ||, and must match
			// SetMessagePart's key exactly.
			string key = "UserMailSettingsData--"+email.ToLower()+"||"+folder+"||"+uid+"||"+cid;
			object o = cache[key];
			if (o != null)
				return (byte[])o;

			// A miss fetches the whole message, stores every part that has a content id, then
			// reads the cache again. If no part had this cid, an empty array is returned.
			GetAndStorePartsRecursive(GetMainPart(USER, email, folder, uid), USER, email, folder, uid);
			o = cache[key];
			if (o != null)
				return (byte[])o;

			return new byte[0];
		}

		public static MessagePartData GetMainPart(UserData USER, string email, string folder, uint uid)
		{
			MessageData msg = RemoteWrapper.GetMessage(USER, email, folder, uid);
			return msg.mainPart;
		}

		public static void GetAndStorePartsRecursive(MessagePartData part, UserData USER, string email, string folder, uint uid)
		{
			// Parts with a blank content id are not stored, but their children are still visited
			// depth-first.
			if (part.contentId.Trim().Length > 0)
				SetMessagePart(USER, email, folder, uid, part.contentId, Utility.GetMessagePartBytes(part));

			foreach (MessagePartData child in part.MessageParts)
			{
				GetAndStorePartsRecursive(child, USER, email, folder, uid);
			}
		}

		public static void SetMessagePart(UserData USER, string email, string folder, uint uid, string cid, byte[] data)
		{
			string key = "UserMailSettingsData--"+email.ToLower()+"||"+folder+"||"+uid+"||"+cid;
			cache.Insert(key, data, null, DateTime.MaxValue, TimeSpan.FromMinutes(5));
		}

	}
}
