/*
 * Shows the paged results of a message archive search named by the searchGuid query value, and
 * lets the user view, download or copy the checked messages. Per-page state (SearchMetaData) is
 * kept in Session under a GUID key held in ViewState, so each page instance has its own slot. On
 * the first request Page_Load seeds that state and runs the refresh handler. Refresh rebuilds the
 * grid through GenerateGrid, which pulls a window of rows from GetGridDataSource; that method
 * fetches from RemoteWrapper and maps each archive entry to a SearchGridItem. A timer repeats the
 * refresh until the search reports 100 percent with at least one result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using EvbeDex.HyperControls;
using EvbeDex.Common.Text;
using EvbeDex.Common.TimeZone;
using EvbeDex.Web;
using ZallaLio.Config.MessageArchive;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Misc;
using TimeZoneInfo = EvbeDex.Common.TimeZone.TimeZoneInfo;

namespace RenbeRix.Main
{
	public class frmMessageArchiveSearchResults : CustomPage
	{

		#region required variables

		protected EvbeDex.Web.WebControls.MenuBar menuSearchResults;
		protected EvbeDex.Web.WebControls.MenuItem btnView;
		protected EvbeDex.Web.WebControls.MenuItem btnDownload;
		protected EvbeDex.Web.WebControls.MenuItem btnCopyToMailbox;
		protected EvbeDex.Web.WebControls.MenuItem btnRefresh;
		protected EvbeDex.Web.WebControls.MenuItem btnCancel;
		protected EvbeDex.Web.WebControls.MenuContext contextAdvSearchResults;
		protected UpdatePanel UpdatePanel1;
		protected SuperHyperGrid grdArchiveMessages;
		protected System.Web.UI.Timer timer1;

		/// <summary>
		/// Every read goes back to Session through GetSearchMetaData, so setters on this property
		/// change the stored object whenever a session exists.
		/// </summary>
		private SearchMetaData PageMetaData
		{
			get
			{
				return GetSearchMetaData(SessionKey);
			}
		}

		/// <summary>
		/// Created on first access and kept in ViewState, so postbacks of one page reuse it while a
		/// second tab gets its own key; "n" formats the GUID as 32 hex digits with no hyphens.
		/// </summary>
		protected string SessionKey
		{
			get
			{				
				if (ViewState["sessionKey"] == null)
				{
					ViewState["sessionKey"] = Guid.NewGuid().ToString("n");
				}
				return (string)ViewState["sessionKey"];				
			}
		}

		/// <summary>
		/// Returns the stored object, or creates and stores a new one; with no HttpContext or
		/// session the new object is returned unstored, so changes to it are lost.
		/// </summary>
		public static SearchMetaData GetSearchMetaData(string sessionKey)
		{
			if (HttpContext.Current != null && HttpContext.Current.Session != null && HttpContext.Current.Session[sessionKey] != null)
				return (SearchMetaData)HttpContext.Current.Session[sessionKey];

			if (HttpContext.Current != null && HttpContext.Current.Session != null)
			{
				HttpContext.Current.Session[sessionKey] = new SearchMetaData();
				return (SearchMetaData)HttpContext.Current.Session[sessionKey];
			}

			return new SearchMetaData();
		}

		/// <summary>
		/// Client script that posts back as if the Refresh button were clicked, which raises
		/// btnRefresh_Click.
		/// </summary>
		public string RefreshButtonPostbackScript
		{
			get { return ClientScript.GetPostBackEventReference(btnRefresh, ""); }
		}

		#endregion

		#region events

		protected override void OnInit(EventArgs e)
		{
			btnCopyToMailbox.Click += btnCopyToMailbox_Click;
			btnDownload.Click += btnDownload_Click;
			btnRefresh.Click += btnRefresh_Click;

			// The timer reuses the refresh handler, so each tick does exactly what pressing
			// Refresh does.
			timer1.Tick += btnRefresh_Click;

			grdArchiveMessages.GetUidsFunc = GetUids;


			Load += Page_Load;

			//from the base class
			base.OnInit(e);
		}

		protected void Page_Load(object sender, EventArgs e)
		{
            Title = GlobalStrings.MessageArchiveSearch;
            (Master as EvbeDex.MasterPages.V5.Inner).RegisterSuperHyperGridService();

			contextAdvSearchResults.CreateContext(grdArchiveMessages, btnView, btnDownload, btnCopyToMailbox);

			// The IsAdmin flag is carried to the search page only when the query value is exactly
			// "true".
			btnCancel.NavigateUrl = Request.QueryString["IsAdmin"] == "true" ? WebPath.HttpAbsoluteRootPath + "Main/frmMessageArchiveSearch.aspx?IsAdmin=true" : WebPath.HttpAbsoluteRootPath + "Main/frmMessageArchiveSearch.aspx";

			if (!IsPostBack)
			{
				PageMetaData.SkinPath = SkinImages;
                PageMetaData.SearchResults = new MessageArchiveSearchResults() { percentProgress = 0 };
				// SearchGuid has to be set before the refresh below, because every fetch sends it
				// to the remote service; a missing query value becomes "".
				PageMetaData.SearchGuid = Request.QueryString["searchGuid"] ?? "";

				btnRefresh_Click(sender, e);
			}
		}

		/// <summary>
		/// Loads every row (start 0, count int.MaxValue) as index strings and returns the inclusive
		/// run from start to end. For ids ["0","1","2","3"] with start "1" and end "3", GetRange(1,
		/// 3) gives ["1","2","3"]; an unknown id or a reversed pair gives an empty list.
		/// </summary>
		private List<string> GetUids(string start, string end, bool all)
		{
			int dummy;
			long dummyLong;
			List<string> uids = GetGridDataSource(SessionKey, out dummy, out dummyLong, 0, int.MaxValue).Select(n => n.Index.ToString()).ToList();

			if (all)
				return uids;

			int id1 = uids.IndexOf(start);
			int id2 = uids.IndexOf(end);

			if (id1 == -1 || id2 == -1 || id1 > id2)
				return new List<string>();

			return uids.GetRange(id1, id2 - id1 + 1);
		}

		private void btnRefresh_Click(object sender, EventArgs e)
		{
			// Cleared first; GenerateGrid then stores the fresh results through GetGridDataSource,
			// and the checks below read them.
			PageMetaData.SearchResults = null;
			GenerateGrid(grdArchiveMessages, false, SessionKey);

            // Polling stays on unless the search is at 100 percent and has results, so a finished
            // search with no hits keeps the timer running.
            timer1.Enabled = true;
            if (PageMetaData.SearchResults != null && (PageMetaData.SearchResults.percentProgress >= 100 && PageMetaData.SearchResults.results.Length > 0))
			{
				timer1.Enabled = false;
				// Also turns off the client-side doAutoRefresh flag.
				ScriptManager.RegisterStartupScript(Page, GetType(), "CancelAutoRefresh", "doAutoRefresh = false;", true);
			}

			if (PageMetaData.SearchResults != null)
			{
                // For percentProgress 42 this yields "42" plus the PerComplete text, HTML-encoded,
                // followed by the formatted item count.
                string totalCount = HttpUtility.HtmlEncode(string.Format("{0:n0}{1}", PageMetaData.SearchResults.percentProgress, GlobalStrings.PerComplete)) + ", " + ResourceStringHelper.FormatItemCounter(PageMetaData.SearchResults.totalItems);
				SetSecondaryTitle(totalCount);
			}
		}

		private void btnCopyToMailbox_Click(object sender, EventArgs e)
		{
			string startUpScript = string.Format("OpenCopyArchiveMessagesPopup('{0}','');", HttpUtility.JavaScriptStringEncode(PageMetaData.SearchGuid));
			// The checked row ids are saved in Session under the search GUID plus
			// "selectedIndexes" before the popup is opened with that GUID.
			Session[PageMetaData.SearchGuid + "selectedIndexes"] = grdArchiveMessages.CheckedRows.ToArray();
			ScriptManager.RegisterStartupScript(Page, GetType(), "CopyMessagesPopup", startUpScript, true);

			GenerateGrid(grdArchiveMessages, false, SessionKey);
		}

		private void btnDownload_Click(object sender, EventArgs e)
		{
			// Checked values that don't parse as integers are skipped.
			List<int> uids = new List<int>();
			foreach (string uidStr in grdArchiveMessages.CheckedRows)
			{
				int uid;
				if (int.TryParse(uidStr, out uid))
					uids.Add(uid);
			}

			if (uids.Count > 0)
			{
				try
				{
					byte[] tmpData = RemoteWrapper.GetMessageArchiveMessageCollection(Global.CurrentUser, PageMetaData.SearchGuid, uids.ToArray());
					// An empty archive means there is nothing to send, so the page is rendered
					// again with the grid.
					if (tmpData.Length == 0)
					{
						GenerateGrid(grdArchiveMessages, false, SessionKey);

						return;
					}

					// The response is cleared and sent as a zip attachment, then closed so no page
					// markup follows the bytes.
					Context.Response.BufferOutput = false;
					Context.Response.Clear();
					Context.Response.ClearContent();
					Context.Response.ClearHeaders();
					Context.Response.ContentType = "application/octet-stream";
					Context.Response.AddHeader("content-disposition", string.Format("attachment; filename=\"{0}\"", "archiveMessages.zip"));
					Context.Response.BinaryWrite(tmpData);
					Context.Response.Flush();
					Context.Response.Close();
				}
				catch
				{
					GenerateGrid(grdArchiveMessages, false, SessionKey);
				}
			}
			else
			{
				ResultFailure = GlobalStrings.NoItemSelected;
				GenerateGrid(grdArchiveMessages, false, SessionKey);
			}
		}

		#endregion

		#region methods

		/// <summary>
		/// Columns[0] must stay the Url column because of the cast below. In callback mode only the
		/// service details are set and no data is bound; otherwise rows from VisibleRow-50 to
		/// VisibleRow+75 are fetched, with low clamped at 0. For VisibleRow 30 that is low 0 and
		/// high 105, so 105 rows starting at 0.
		/// </summary>
		public static SuperHyperGrid GenerateGrid(SuperHyperGrid hyperGrid1, bool isCallback, string sessionKey)
		{
			SuperHyperGrid grdMessages = hyperGrid1;
			var columns = new List<HGDataColumn>();

			//hidden columns - used for various hiding functions
			columns.Add(new HGUrlColumn("Url"));																	//0
			columns.Add(new HGCheckBoxColumn("Index"));

			//visible columns
			columns.Add(new HGMultiLineData("From", new HGMultiLineData.HGMultiHeaderItem(GlobalStrings.From)) { HtmlEncode = true, HideOverflow = true });
			columns.Add(new HGMultiLineData("To", new HGMultiLineData.HGMultiHeaderItem(GlobalStrings.To)) { HtmlEncode = true, HideOverflow = true });
			columns.Add(new HGMultiLineData("Subject", new HGMultiLineData.HGMultiHeaderItem(GlobalStrings.Subject)) { HtmlEncode = true, HideOverflow = true });
			columns.Add(new HGDataColumn("ReceivedDateText", GlobalStrings.Date));

			grdMessages.Columns = columns;

			hyperGrid1.DoubleClickUrlColumn = (HGUrlColumn)hyperGrid1.Columns[0];
			hyperGrid1.DoubleClickCallback = "OpenMessage";

			if (isCallback)
			{
				hyperGrid1.SessionKey = sessionKey;
				hyperGrid1.WebService = typeof(Services.svcSuperHyperGrid) + ".GetData";
				hyperGrid1.StartRow = 0;
			}
			else
			{
				int low = hyperGrid1.VisibleRow - (50);
                int high = hyperGrid1.VisibleRow + (75);
				if (low < 0)
					low = 0;

				int virtualCount;
				long lastDataUpdate;
				var tmpDataSource = GetGridDataSource(sessionKey, out virtualCount, out lastDataUpdate, low, high);
				hyperGrid1.DataSource = tmpDataSource;
                // lastDataUpdate equals the total item count, so the dirty key changes when the
                // count does.
                hyperGrid1.dirtyKey = lastDataUpdate.ToString();

				hyperGrid1.SessionKey = sessionKey;
				hyperGrid1.WebService = typeof(Services.svcSuperHyperGrid) + ".GetData";
				hyperGrid1.WebServiceKey = "frmMessageArchiveSearchResults";
				hyperGrid1.StartRow = low;
				hyperGrid1.TotalRows = virtualCount;
				hyperGrid1.DataBind();
			}

			return hyperGrid1;
		}

		/// <summary>
		/// Asks the service for high-low entries starting at low and overwrites the session's
		/// SearchResults with the reply, which the refresh handler then checks. Index counts up
		/// from the service's startIndex, so it is the absolute row position. Header fields pass
		/// through FindAndDecodeWords, and the time zone and "now" are worked out once per call.
		/// </summary>
		public static List<SearchGridItem> GetGridDataSource(string sessionKey, out int virtualCount, out long lastUpdate, int low, int high)
		{
			var data = new List<SearchGridItem>();

			SearchMetaData tmpMetaData = GetSearchMetaData(sessionKey);

			tmpMetaData.SearchResults = RemoteWrapper.GetMessageArchiveSearchResults(Global.CurrentUser, tmpMetaData.SearchGuid, low, high - low);

			//grab the users time zone info
			TimeZoneInfo tmpTimeZoneInfo = GetUsersTimezoneInfo();
			//grab the users now
			DateTime tmpUsersTimeNow = tmpTimeZoneInfo.ConvertFromUtc(DateTime.UtcNow, true);

            int i = tmpMetaData.SearchResults.startIndex;
            foreach (ArchiveIndexFileEntryConfig msg in tmpMetaData.SearchResults.results)
			{
				var item = new SearchGridItem()
				{
				    Index = i,
					From = CommonTextConverter.FindAndDecodeWords(msg.from),
					To = CommonTextConverter.FindAndDecodeWords(msg.to),
					Subject = CommonTextConverter.FindAndDecodeWords(msg.subject),
					ReceivedDate = msg.receivedDateUtc,
					UsersTimeZoneInfo = tmpTimeZoneInfo,
					UsersLocalNow = tmpUsersTimeNow,
					SearchGuid = tmpMetaData.SearchGuid
				};
				data.Add(item);
                i++;
			}

			virtualCount = tmpMetaData.SearchResults.totalItems;
            // Both branches give totalItems, so lastUpdate always equals virtualCount.
            lastUpdate = virtualCount == 0 ? 0 : tmpMetaData.SearchResults.totalItems;
			return data.ToList();
		}

		private static TimeZoneInfo GetUsersTimezoneInfo()
		{
			//Get the accounts timezone index, system users use the default
			int usersTimeZoneIndex = -1;
			// System admins keep index -1; other users use the time zone index from their mail
			// settings.
			if (!Global.CurrentUser.SecurityFlags.IsSystemAdmin)
				usersTimeZoneIndex = HelperClasses.Users.UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress).TimeZoneIndex;

			return TimeZoneImporter.GetValidTimeZone(usersTimeZoneIndex, true);
		}

		#endregion

		/// <summary>
		/// Stored in Session, hence serializable.
		/// </summary>
		[Serializable]
		[SmartAssembly.Attributes.DoNotObfuscateType]
		public class SearchMetaData
		{
			public MessageArchiveSearchResults SearchResults { get; set; }

			public string SkinPath { get; set; }
			public string SearchGuid { get; set; }
		}

		[SmartAssembly.Attributes.DoNotObfuscateType]
		public class SearchGridItem
		{
			public SearchGridItem()
			{
				// Defaults to server local time when no user "now" is supplied.
				UsersLocalNow = DateTime.Now;
				Subject = "";
				To = "";
				From = "";
			}

            public DateTime UsersLocalNow { get; set; }
			public TimeZoneInfo UsersTimeZoneInfo { get; set; }

		    public int Index { get; set; }
		    public DateTime ReceivedDate { get; set; }
			public string ReceivedDateText { get { return GetReceivedDateText(); } }
			public string From { get; set; }
			public string To { get; set; }
			public string Subject { get; set; }
			public string SearchGuid { get; set; }

			public string Url
			{
				get
				{
					// The grid's double-click opens this URL via its OpenMessage callback,
					// identifying the message by search GUID and absolute Index.
					return string.Format("{0}Main/frmMessage.aspx?popup=true&MessageArchiveSearchGuid={1}&MessageIndex={2}", WebPath.VirtualAppPath, SearchGuid, Index);
				}
			}

			/// <summary>
			/// Converts from UTC when a time zone is set. A same-day item shows only the short
			/// time, an item from the last six days shows weekday and time, and anything older
			/// shows the short date. If now is the 10th, the limit is the 4th, so an item on the
			/// 5th shows "ddd, t" and one on the 3rd shows "d"; future dates also take the weekday
			/// form.
			/// </summary>
			private string GetReceivedDateText()
			{
				DateTime itemTime = ReceivedDate;

				if (UsersTimeZoneInfo != null)
					itemTime = UsersTimeZoneInfo.ConvertFromUtc(itemTime, true);

				if (itemTime.Date == UsersLocalNow.Date)
					return itemTime.ToString("t");

				if (UsersLocalNow.AddDays(-6).Date <= itemTime.Date)
					return itemTime.ToString("ddd") + ", " + itemTime.ToString("t");

				return itemTime.ToString("d");
			}
		}
	}
}
