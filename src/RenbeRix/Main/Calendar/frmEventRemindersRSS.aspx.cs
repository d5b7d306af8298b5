using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Xml;

using ZallaLio.Config.Calendaring;
using ZallaLio.RemoteInterface.DataClasses;
using EvbeDex.Events;
using EvbeDex.Common.Utilities;
using EvbeDex.Web;

namespace RenbeRix.Main.Calendar
{
	public partial class frmEventRemindersRSS : System.Web.UI.Page
	{

		#region Private Members

		private int _dismissAll = -1;
		private string _listGuid = "";
		private string _alertGuid = "";

		private bool DismissAll
		{
			get
			{
				if (_dismissAll == -1)
				{
					_dismissAll = 0;
					if (((Request.QueryString["dismissAll"] ?? "").Trim()).EqualsInvariant("true"))
					{
						_dismissAll = 1;
					}
				}
				return _dismissAll == 1;
			}
		}

		private string ListGuid
		{
			get
			{
				if (!_listGuid.HasValue())
				{
					_listGuid = Request.QueryString["guid"] ?? "";
				}
				return _listGuid;
			}
		}

		private string AlertGuid
		{
			get
			{
				if (!_alertGuid.HasValue())
				{
					_alertGuid = Request.QueryString["alertGuid"] ?? "";
				}
				return _alertGuid;
			}
		}

		#endregion

		/// <summary>
		/// Sets up our display
		/// </summary>
		protected void Page_Load(object sender, EventArgs e)
		{
			if (!ListGuid.HasValue())
			{
				return;
			}

			CalendarLookupData lookupData = HelperClasses.RemoteWrapper.GetCalendarLookupData(ListGuid);

			if (AlertGuid.HasValue())
			{
				DoAlertDismissal(lookupData);
				return;
			}

			DoRemindersRss(lookupData);
		}

		/// <summary>
		/// Dismisses the alert or alerts based on the alert guid and optional dismiss all flag
		/// </summary>
		/// <param name="lookupData"></param>
		private void DoAlertDismissal(CalendarLookupData lookupData)
		{
			if (lookupData == null)
			{
				return;
			}

			string dismissAlertGuid = CleanGuid(AlertGuid);
			List<PopupAlertItem> popupAlerts = GetPopupAlerts(lookupData);

			List<PopupAlertItem> newAlertList = new List<PopupAlertItem>();
			PopupAlertItem dismissedAlert = null;
			if (!DismissAll)
			{
				foreach (PopupAlertItem alert in popupAlerts)
				{
					if (CleanGuid(alert.Guid) != dismissAlertGuid)
					{
						newAlertList.Add(alert);
					}
					else
					{
						dismissedAlert = alert;
					}
				}
			}

			SetPopupAlerts(lookupData, newAlertList); // Either this removes our single alert or dismissed all alerts (sets to empty)

			string dismissMessage = "The reminder has been dismissed.";
			if (DismissAll)
			{
				dismissMessage = "All reminders have been dismissed.";
			}
			else if (dismissedAlert != null)
			{
				dismissMessage = string.Format("The reminder [{0}] has been dismissed.", HttpUtility.HtmlEncode(dismissedAlert.Subject));
			}

			lblMessage.Text = dismissMessage;
		}

		/// <summary>
		/// Cleans up our guid for comparison
		/// </summary>
		/// <param name="guidStr"></param>
		/// <returns></returns>
		private string CleanGuid(string guidStr)
		{
			return guidStr.Replace("{", "").Replace("}", "").Replace("-", "").Trim().ToLowerInvariant();
		}

		/// <summary>
		/// Displays all currently popped up reminders in an RSS feed format
		/// </summary>
		private void DoRemindersRss(CalendarLookupData lookupData)
		{
			string buildDate = DateTime.UtcNow.ToString("r");
			string feedTitle = "";
			string description = "";
			RssItem[] rssItems = new RssItem[0];
			if (lookupData != null)
			{
				feedTitle = lookupData?.FriendlyName ?? "";
				description = lookupData?.UserName ?? "";
				rssItems = GetRssItems(lookupData);
			}

			Response.Clear();
			Response.ContentType = "text/xml";
			using (XmlTextWriter xmlWriter = new XmlTextWriter(Response.OutputStream, System.Text.Encoding.UTF8))
			{
				xmlWriter.WriteStartElement("rss");
				xmlWriter.WriteAttributeString("version", "2.0");

				xmlWriter.WriteStartElement("channel");

				// Channel required elements
				//  + title: The name of the channel. It's how people refer to your service. If you have an HTML website that contains the same information as your RSS file, the title of your channel should be the same as the title of your website.
				//  + link: The URL to the HTML website corresponding to the channel.
				//  + description: Phrase or sentence describing the channel.
				xmlWriter.WriteElementString("title", feedTitle);
				xmlWriter.WriteElementString("link", "http://www.vendor.example");
				xmlWriter.WriteElementString("description", $"[{feedTitle}] calendar event RSS feed for {description}");

				// Channel optional elements
				//  + lastBuildDate: The last time the content of the channel changed.
				//	+ language: The language the channel is written in. This allows aggregators to group all Italian language sites, for example, on a single page. A list of allowable values for this element, as provided by Netscape, is here. You may also use values defined by the W3C.
				//	+ managingEditor: Email address for person responsible for editorial content.
				//	+ webMaster: Email address for person responsible for technical issues relating to channel.
				//	+ pubDate: The publication date for the content in the channel. For example, the New York Times publishes on a daily basis, the publication date flips once every 24 hours. That's when the pubDate of the channel changes. All date-times in RSS conform to the Date and Time Specification of RFC 822, with the exception that the year may be expressed with two characters or four characters (four preferred).
				//	+ category: Specify one or more categories that the channel belongs to. Follows the same rules as the <item>-level category element. More info.
				//	+ generator: A string indicating the program used to generate the channel.
				//	+ docs: A URL that points to the documentation for the format used in the RSS file. It's probably a pointer to this page. Ex: <docs>http://blogs.law.harvard.edu/tech/rss</docs>.
				//	+ cloud: Allows processes to register with a cloud to be notified of updates to the channel, implementing a lightweight publish-subscribe protocol for RSS feeds. More info here.
				//	+ ttl: ttl stands for time to live. It's a number of minutes that indicates how long a channel can be cached before refreshing from the source. More info here.
				//	+ image: Specifies a GIF, JPEG or PNG image that can be displayed with the channel. More info here.
				//	+ rating: The PICS rating for the channel.
				//	+ textInput: Specifies a text input box that can be displayed with the channel. More info here.
				//	+ skipHours: A hint for aggregators telling them which hours they can skip. More info here.
				//	+ skipDays: A hint for aggregators telling them which days they can skip. More info here.
				xmlWriter.WriteElementString("lastBuildDate", buildDate);
				xmlWriter.WriteElementString("generator", "ZallaLio");
				xmlWriter.WriteElementString("docs", "http://blogs.law.harvard.edu/tech/rss");

				// Item required elements
				//	At least one of title or description must be present.
				//	+ title: The title of the item.
				//	+ link: The URL of the item.
				//	+ description: The item synopsis.
				// Item optional elements
				//	+ author: Email address of the author of the item. More.
				//	+ category: Includes the item in one or more categories. More.
				//	+ comments: URL of a page for comments relating to the item. More.
				//	+ enclosure: Describes a media object that is attached to the item. More.
				//	+ guid: A string that uniquely identifies the item. More.
				//	+ pubDate: Indicates when the item was published. More.
				//	+ source: The RSS channel that the item came from. More.
				foreach (RssItem rssItem in rssItems)
				{
					WriteRssItem(xmlWriter, rssItem);
				}

				xmlWriter.WriteEndElement();

				xmlWriter.WriteEndElement();
			}
			Response.End();
		}

		/// <summary>
		/// Gets the users popped up alerts
		/// Tries to get the user
		/// </summary>
		/// <param name="lookupData"></param>
		/// <returns></returns>
		private List<PopupAlertItem> GetPopupAlerts(CalendarLookupData lookupData)
		{
			UserData userData;
			if (!TryGetUser(lookupData, out userData))
			{
				return new List<PopupAlertItem>();
			}

			string emailAddress = userData.EmailAddress;
			if (lookupData.ShareOwner.HasValue())
			{
				emailAddress = $"{lookupData.ShareOwner}@{userData.Domain}";
			}

			return HelperClasses.RemoteWrapper.GetUsersPopupAlerts(userData, emailAddress);
		}

		/// <summary>
		/// Sets the users popped up alerts
		/// Tries to get the user
		/// </summary>
		/// <param name="lookupData"></param>
		/// <param name="newAlertList"></param>
		private void SetPopupAlerts(CalendarLookupData lookupData, List<PopupAlertItem> newAlertList)
		{
			UserData userData;
			if (!TryGetUser(lookupData, out userData))
			{
				return;
			}

			string emailAddress = userData.EmailAddress;
			if (lookupData.ShareOwner.HasValue())
			{
				emailAddress = $"{lookupData.ShareOwner}@{userData.Domain}";
			}

			HelperClasses.RemoteWrapper.SetUsersPopupAlerts(userData, emailAddress, newAlertList);
		}

		/// <summary>
		/// Creates the rss items from our popped up alerts
		/// </summary>
		/// <param name="lookupData"></param>
		/// <returns></returns>
		private RssItem[] GetRssItems(CalendarLookupData lookupData)
		{
			List<RssItem> rssItems = new List<RssItem>();
			try
			{
				List<PopupAlertItem> popupAlerts = GetPopupAlerts(lookupData);
				foreach (PopupAlertItem alert in popupAlerts)
				{
					RssItem item = new RssItem()
					{
						// Item required elements
						//	At least one of title or description must be present.
						//	+ title: The title of the item.
						//	+ link: The URL of the item.
						//	+ description: The item synopsis.
						// Item optional elements
						//	+ author: Email address of the author of the item. More.
						//	+ category: Includes the item in one or more categories. More.
						//	+ comments: URL of a page for comments relating to the item. More.
						//	+ enclosure: Describes a media object that is attached to the item. More.
						//	+ guid: A string that uniquely identifies the item. More.
						//	+ pubDate: Indicates when the item was published. More.
						//	+ source: The RSS channel that the item came from. More.
						description = alert.Text,
						link = "",
						title = alert.Subject,
						pubDate = alert.TimeOccuredUTC,
						alertGuid = alert.Guid
					};

					rssItems.Add(item);
				}
			}
			catch
			{ }
			return rssItems.ToArray();
		}

		/// <summary>
		/// Writes our rss item to the xml
		/// </summary>
		/// <param name="xmlWriter"></param>
		/// <param name="rssItem"></param>
		private void WriteRssItem(XmlWriter xmlWriter, RssItem rssItem)
		{
			xmlWriter.WriteStartElement("item");

			string description = AppendDismissAlertLink(rssItem.alertGuid, rssItem.description);

			xmlWriter.WriteElementString("title", rssItem.title);
			xmlWriter.WriteElementString("link", rssItem.link);
			xmlWriter.WriteElementString("description", description);
			xmlWriter.WriteElementString("pubDate", rssItem.pubDate.ToString("r"));

			xmlWriter.WriteEndElement();
		}

		/// <summary>
		/// Creates a link to dismiss the reminder
		/// </summary>
		/// <param name="alertGuid"></param>
		/// <param name="description"></param>
		/// <returns></returns>
		private string AppendDismissAlertLink(string alertGuid, string description)
		{
			string dismissLink = GetDismissAlertLink(alertGuid);
			return $"{description}<br /><br /><a href=\"{dismissLink}\" target=\"_blank\">Dismiss this reminder</a><br /><br /><a href=\"{dismissLink}&dismissAll=true\" target=\"_blank\">Dismiss all reminders</a>";
		}

		/// <summary>
		/// Creates our link to dissmis the alert
		/// </summary>
		/// <param name="alertGuid"></param>
		/// <returns></returns>
		private string GetDismissAlertLink(string alertGuid)
		{
			return $"{WebPath.HttpAbsoluteRootPath}Main/Calendar/frmEventRemindersRSS.aspx?guid={ListGuid}&alertGuid={alertGuid}";
		}

		#region Private Helpers

		/// <summary>
		/// Attempts to get the user for this calendar lookup
		/// </summary>
		/// <param name="cld"></param>
		/// <param name="userData"></param>
		/// <returns></returns>
		private bool TryGetUser(CalendarLookupData cld, out UserData userData)
		{
			try
			{
				CryptographyHelper inboundHelper = new CryptographyHelper(CryptographyHelper.Method.ModifiedBlock);
				inboundHelper.SetKey(cld.UserName + "KEY_SUFFIX_PLACEHOLDER");
				string password = inboundHelper.DecodeFromBase64(cld.Password);
				userData = HelperClasses.RemoteWrapper.Login(cld.UserName, password);
			}
			catch
			{ userData = UserData.Empty; }

			return userData != UserData.Empty;
		}

		#endregion

		private class RssItem
		{
			public string title = "", description = "", link = "", alertGuid = "";
			public DateTime pubDate = DateTime.Now;
		}
	}
}
