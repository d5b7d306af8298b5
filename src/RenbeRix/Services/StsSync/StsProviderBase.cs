using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using ZallaLio.Config;
using ZallaLio.Config.Calendaring;
using ZallaLio.RemoteInterface.DataClasses;
using ZallaLio.RemoteInterface.Sharing;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Misc;
using RenbeRix.HelperClasses.Users;

namespace RenbeRix.Services.StsSync
{
	/// <summary>
	/// What the list providers share: the list's lookup (made by Add To Outlook), the user it
	/// logs in as, the owner of the synced item, and the stored map of list item ids to item guids.
	/// </summary>
	public class StsProviderBase
	{
		protected CalendarLookupData lookupData;
		protected UserData userData;
		/// <summary>The owner's address (the lookup's share owner, else the user).</summary>
		protected string owner;
		protected string listGuidClean;
		protected string appPath;
		protected StsMapConfig stsMap = new StsMapConfig();
		protected bool isLoaded = false;

		/// <summary>Fields every list starts with.</summary>
		protected static readonly StsField[] commonFields = new StsField[]
		{
			new StsField("{1d22ea11-1e32-424e-89ab-9fedbadb6ce1}", "ID", "ID", "ID", StsFieldType.Integer, false),
			new StsField("{8c06beca-0777-48f7-91c7-6da68bc07b69}", "Created", "Created", "Created", StsFieldType.DateTime, false),
			new StsField("{28cf69c5-fa48-462a-b5cd-27b6f9d2bd5f}", "Modified", "Modified", "Modified", StsFieldType.DateTime, false),
			new StsField("{d4e44a66-ee3a-4d02-88c9-4ec5ff3f4cd5}", "owshiddenversion", "owshiddenversion", "owshiddenversion", StsFieldType.Integer, false),
		};

		public StsProviderBase(StsProviderArguments args)
		{
			lookupData = args.lookupData;
			appPath = args.appPath;
			listGuidClean = CleanGuid(lookupData.Guid);
			StsWebService.TryGetUser(lookupData, out userData);
			string shareOwner = lookupData.ShareOwner;
			if (string.IsNullOrEmpty(shareOwner))
				owner = userData.EmailAddress;
			else
				owner = shareOwner.Contains("@") ? shareOwner : shareOwner + "@" + userData.Domain;
		}

		public bool IsLoggedIn
		{
			get { return userData != UserData.Empty; }
		}

		public static string CleanGuid(string guid)
		{
			return (guid ?? "").Trim().Trim('{', '}').ToLowerInvariant();
		}

		public static void AddAttribute(XmlElement node, string name, string value)
		{
			node.SetAttribute(name, value ?? "");
		}

		/// <summary>The version of the first entry ("guid:version,...") of a version history; 1 without one.</summary>
		protected static int GetVersionFromVersionHistory(string versionHistory)
		{
			int version;
			string first = (versionHistory ?? "").Split(',')[0];
			int colon = first.LastIndexOf(':');
			return colon >= 0 && int.TryParse(first.Substring(colon + 1), out version) ? version : 1;
		}

		protected static ShareAccess GetShareAccessLevel(UserData user, string ownerUsername, string itemName, SharingItem type)
		{
			// The owner edits the list as one with full access does.
			ShareAccess access = WebHelper.GetAccessToShareWS(user, ownerUsername, type, itemName);
			return access == ShareAccess.Owner ? ShareAccess.Full : access;
		}

		protected void LoadStsMap()
		{
			stsMap = RemoteWrapper.GetStsLinks(userData, owner, listGuidClean);
		}

		/// <summary>The map's links whose item is no longer among the given guids.</summary>
		protected StsLink[] GetLinksNotInDictionary(Dictionary<string, int> guids)
		{
			return stsMap.links.Where(l => !guids.ContainsKey(CleanGuid(l.guid))).ToArray();
		}

		/// <summary>The list's type as Add To Outlook named it (calendar, contacts, domaincontacts, tasks).</summary>
		protected string listType
		{
			get { return lookupData.CalendarType; }
		}

		protected int OwnersTimeZoneIndex
		{
			get { return UserCache.GetUsersMailSettings(userData, owner).timeZoneIndex; }
		}

		public static string ConvertHtmlToPlainText(string html)
		{
			return EvbeDex.ZallaLio.MailStore.HtmlConverter.HtmlToPlainText(html);
		}

		/// <summary>The owner's time zone as a list's XMLTZone: its bias now, in minutes west of UTC.</summary>
		protected string GetTimeZoneXml()
		{
			int bias = -(int)UserInformation.GetUserTimeZoneBias(userData, DateTime.UtcNow, owner).TotalMinutes;
			return "<timeZoneRule><standardBias>" + bias + "</standardBias><additionalDaylightBias>0</additionalDaylightBias></timeZoneRule>";
		}

		/// <summary>The attributes every row has: its id, title, author, version and times.</summary>
		protected void AddCommonAttributes(XmlElement node, int id, string title, string author, string type, StsLink link, bool isUpdateReturn)
		{
			AddAttribute(node, "ows_ID", id.ToString());
			AddAttribute(node, "ows_owshiddenversion", link.version.ToString());
			AddAttribute(node, "ows_Modified", link.lastModifiedUtc.ToStsXmlDateTime());
			AddAttribute(node, "ows_Created", link.lastModifiedUtc.ToStsXmlDateTime());
			AddAttribute(node, "ows_Author", author);
			AddAttribute(node, "ows_Editor", author);
			AddAttribute(node, "ows_FileRef", id + ";#" + appPath.TrimEnd('/') + "/Main/Calendar/" + type + "/" + id + "_.000");
			AddAttribute(node, "ows_UniqueId", id + ";#{" + CleanGuid(link.guid) + "}");
			AddAttribute(node, "ows_FSObjType", id + ";#0");
			AddAttribute(node, "ows_PermMask", "0x7fffffffffffffff");
		}

		public void UpdateLastAccessTime()
		{
			lookupData.LastSyncTimeUtc = DateTime.UtcNow;
			RemoteWrapper.UpdateCalendarLookupData(lookupData);
		}

		public void FillListAttributes(XmlElement list)
		{
			string type = lookupData.CalendarType.ToLowerInvariant();
			list.SetAttribute("ID", "{" + listGuidClean + "}");
			list.SetAttribute("Title", lookupData.FriendlyName.Length > 0 ? lookupData.FriendlyName : lookupData.CalendarName);
			list.SetAttribute("Description", lookupData.Description);
			list.SetAttribute("ServerTemplate", type == "calendar" ? "106" : type == "tasks" ? "107" : "105");
			list.SetAttribute("BaseType", "0");
			list.SetAttribute("Version", "1");
			list.SetAttribute("RootFolder", appPath.TrimEnd('/') + "/Main/Calendar/" + type);
			list.SetAttribute("EnableAttachments", "False");
		}

		public void FillRegionalSettingsElement(XmlElement regionalSettings, string ns)
		{
			int bias = -(int)TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now).TotalMinutes;
			AppendText(regionalSettings, ns, "Language", "1033");
			AppendText(regionalSettings, ns, "Locale", "1033");
			AppendText(regionalSettings, ns, "AdvanceHijri", "0");
			AppendText(regionalSettings, ns, "CalendarType", "1");
			AppendText(regionalSettings, ns, "Time24", "False");
			AppendText(regionalSettings, ns, "TimeZone", bias.ToString());
			AppendText(regionalSettings, ns, "SortOrder", "2070");
			AppendText(regionalSettings, ns, "Presence", "True");
		}

		public void FillServerSettingsElement(XmlElement serverSettings, string ns)
		{
			AppendText(serverSettings, ns, "ServerVersion", "12.0.0.6219");
			AppendText(serverSettings, ns, "RecycleBin", "False");
			AppendText(serverSettings, ns, "ServerRelativeUrl", appPath);
			AppendText(serverSettings, ns, "ValidSecurityInfo", "True");
		}

		private static void AppendText(XmlElement parent, string ns, string name, string text)
		{
			XmlElement e = parent.OwnerDocument.CreateElement(name, ns);
			e.InnerText = text;
			parent.AppendChild(e);
		}
	}

	public static class StsDateTimeExtensions
	{
		/// <summary>A date as list rows carry it ("2026-12-14 09:30:00").</summary>
		public static string ToStsXmlDateTime(this DateTime date)
		{
			return date.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
		}
	}
}
