using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.UI;
using SmartAssembly.Attributes;
using ZallaLio.Config.ChatHistory;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Misc;
using EvbeDex.HyperControls;
using EvbeDex.Web;
using EvbeDex.Web.WebControls;

namespace RenbeRix.Main
{
	public class frmChatHistorySearchResults : CustomPage
	{
		protected MenuBar menuChatSearchResults;
		protected MenuItem btnView;
		protected MenuItem btnRefresh;
		protected MenuItem btnBack;
		protected MenuContext contextSearchResults;
		protected UpdatePanel UpdatePanel1;
		protected SuperHyperGrid grdArchiveMessages;
		protected System.Web.UI.Timer timer1;

		/// <summary>
		/// Context data stored in session for the current session
		/// </summary>
		[Serializable]
		[DoNotObfuscateType]
		public class SearchMetaData
		{
			/// <summary>
			/// Search results from searching chat conversations
			/// </summary>
			public ZallaLio.Config.ChatHistory.ChatHistorySearchResults SearchResults { get; set; }

			/// <summary>
			/// Path to the theme images for the current theme
			/// </summary>
			public string SkinPath { get; set; }

			/// <summary>
			/// The guid for this cached session
			/// </summary>
			public string SearchGuid { get; set; }
			
			/// <summary>
			/// Sort string
			/// </summary>
			public string SortString { get; set; }

			/// <summary>
			/// Whether to sort ascending or not
			/// </summary>
			public bool SortAscending;
		}

		/// <summary>
		/// Meta data for various search controls
		/// </summary>
		private SearchMetaData PageMetaData
		{
			get { return GetSearchMetaData(SessionKey); }
		}

		/// <summary>
		/// Cached session storage key
		/// </summary>
		protected string SessionKey
		{
			get
			{
				if (ViewState["sessionKey"] == null)
					ViewState["sessionKey"] = Guid.NewGuid().ToString("n");
				return (string) ViewState["sessionKey"];
			}
		}

		/// <summary>
		/// Gets the meta data from the session using the key
		/// </summary>
		/// <param name="sessionKey">the session key</param>
		/// <returns>the current meta data object</returns>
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

		public string RefreshButtonPostbackScript
		{
			get { return ClientScript.GetPostBackEventReference(btnRefresh, ""); }
		}

		/// <summary>
		/// Raises the <see cref="E:System.Web.UI.Control.Init" /> event.
		/// </summary>
		/// <param name="e">An <see cref="T:System.EventArgs" /> object that contains the event data.</param>
		protected override void OnInit(EventArgs e)
		{
			btnRefresh.Click += btnRefresh_Click;
			timer1.Tick += new EventHandler<EventArgs>(btnRefresh_Click);
			grdArchiveMessages.GetUidsFunc = GetUids;
			Load += Page_Load;
			base.OnInit(e);
		}

		/// <summary>
		/// Raises the <see cref="E:Load" /> event.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
		protected void Page_Load(object sender, EventArgs e)
		{
			Title = GlobalStrings.ChatHistorySearch;
			(Master as EvbeDex.MasterPages.V5.Inner).RegisterSuperHyperGridService();
			contextSearchResults.CreateContext(grdArchiveMessages, null, btnView);
			if (!IsPostBack)
			{
				PageMetaData.SkinPath = SkinImages;
				PageMetaData.SearchResults = new ChatHistorySearchResults() { PercentProgress = 0 };
				PageMetaData.SearchGuid = Request.QueryString["searchGuid"] ?? "";
				PageMetaData.SortAscending = true;
				grdArchiveMessages.SortString = PageMetaData.SortString = "receiveddate";

				btnRefresh_Click(sender, e);
			}
		}

		#region GetUids
		/// <summary>
		/// Gets the uids between the specified range, or all the uids
		/// </summary>
		/// <param name="start">The first uid in the range</param>
		/// <param name="end">The last uid in the range</param>
		/// <param name="all">Whether to get all the uids</param>
		/// <returns>A list of uids</returns>
		private List<string> GetUids(string start, string end, bool all)
		{
			int virtualCount;
			long lastUpdate;
			List<SearchGridItem> results = GetGridDataSource(SessionKey, out virtualCount, out lastUpdate, 0, int.MaxValue);
			List<string> uids = results.Select(n => n.Index.ToString()).ToList();
			if (all)
				return uids;

			int startIndex = uids.IndexOf(start);
			int endIndex = uids.IndexOf(end);

			if (startIndex == -1 || endIndex == -1 || startIndex > endIndex)
				return new List<string>();

			return uids.GetRange(startIndex, endIndex - startIndex + 1);
		}
		#endregion

		#region Button events
		private void btnRefresh_Click(object sender, EventArgs e)
		{
			PageMetaData.SearchResults = null;
			GenerateGrid(grdArchiveMessages, false, SessionKey);

			timer1.Enabled = true;
			if (PageMetaData.SearchResults != null && PageMetaData.SearchResults.PercentProgress >= 100)
			{
				timer1.Enabled = false;
				ScriptManager.RegisterStartupScript(Page, GetType(), "CancelAutoRefresh", "doAutoRefresh = false;", true);
			}

			if (PageMetaData.SearchResults != null)
			{
                string progress = $"{HttpUtility.HtmlEncode($"{PageMetaData.SearchResults.PercentProgress:n0}{GlobalStrings.PerComplete}")}, {ResourceStringHelper.FormatItemCounter(PageMetaData.SearchResults.TotalItems)}";
				SetSecondaryTitle(progress);
			}
		}
		#endregion

		#region Grid Handling
		/// <summary>
		/// Generates a <see cref="HyperGrid" />
		/// </summary>
		/// <param name="hyperGrid1">The hyper grid</param>
		/// <param name="isCallback">Whether to create a grid for callback</param>
		/// <param name="sessionKey">the cached session key</param>
		/// <returns>A <see cref="HyperGrid" /></returns>
		public static SuperHyperGrid GenerateGrid(SuperHyperGrid hyperGrid1, bool isCallback, string sessionKey)
		{
			SearchMetaData meta = GetSearchMetaData(sessionKey);

			hyperGrid1.Columns = new List<HGDataColumn>(new HGDataColumn[] 
			{
                new HGUrlColumn("ToActual,FromActual,ReceivedDate", WebPath.VirtualAppPath + "Main/frmChatHistory.aspx?user={0}&user2={1}&date={2}&popup=true"),
                new HGCheckBoxColumn("Index"),
                new HGMultiLineData("From", new HGMultiLineData.HGMultiHeaderItem(GlobalStrings.UserOne)) {HtmlEncode = true, HideOverflow = true},
                new HGMultiLineData("To", new HGMultiLineData.HGMultiHeaderItem(GlobalStrings.UserTwo)) {HtmlEncode = true, HideOverflow = true},
				new HGMultiLineData("NumberOfLines", new HGMultiLineData.HGMultiHeaderItem(GlobalStrings.NumLines)) {HtmlEncode = true, HideOverflow = true},
				new HGMultiLineData("Size", new HGMultiLineData.HGMultiHeaderItem(GlobalStrings.Size)) {HtmlEncode = true, HideOverflow = true},
				new HGDateTimeColumn("ReceivedDate", GlobalStrings.Date) {UseMessageDateTimeFormatting =  false}
			});

			hyperGrid1.DoubleClickCallback = "OpenMessage";
			hyperGrid1.DoubleClickUrlColumn = (HGUrlColumn)hyperGrid1.Columns[0];
			hyperGrid1.DoubleClickUrlColumn.UrlEncode = true;
			hyperGrid1.SortString = meta.SortString;

			if (isCallback)
			{
                hyperGrid1.SessionKey = sessionKey;
                hyperGrid1.WebService = typeof (Services.svcSuperHyperGrid) + ".GetData";
				hyperGrid1.StartRow = 0;
			}
			else
			{
				int start = hyperGrid1.VisibleRow - 50;
				int end = hyperGrid1.VisibleRow + 75;
				if (start < 0)
					start = 0;
				
				int virtualCount;
				long lastUpdate;
				List<SearchGridItem> datasource = GetGridDataSource(sessionKey, out virtualCount, out lastUpdate, start, end);
				hyperGrid1.DataSource = datasource;
				hyperGrid1.dirtyKey = lastUpdate.ToString();
                hyperGrid1.SessionKey = sessionKey;
                hyperGrid1.WebService = typeof (Services.svcSuperHyperGrid) + ".GetData";
				hyperGrid1.WebServiceKey = "frmChatHistorySearchResults";
				hyperGrid1.StartRow = start;
				hyperGrid1.TotalRows = virtualCount;
				hyperGrid1.DataBind();
			}

			return hyperGrid1;
		}

		/// <summary>
		/// Gets a list of <see cref="SearchGridItem" /> from the search query
		/// </summary>
		/// <param name="sessionKey">the cached session key</param>
		/// <param name="virtualCount">the total number of items</param>
		/// <param name="lastUpdate">the last update</param>
		/// <param name="low">the lower range</param>
		/// <param name="high">the high range</param>
		/// <returns>A list of <see cref="SearchGridItem" /></returns>
		public static List<SearchGridItem> GetGridDataSource(string sessionKey, out int virtualCount, out long lastUpdate, int low, int high)
		{
			SearchMetaData meta = GetSearchMetaData(sessionKey);
			meta.SearchResults = RemoteWrapper.GetChatHistorySearchResults(Global.CurrentUser, meta.SearchGuid, low, high - low);
			List<SearchGridItem> datasource = new List<SearchGridItem>();
			int index = meta.SearchResults.StartIndex;
			foreach (ChatHistoryItem item in meta.SearchResults.Results)
			{
				SearchGridItem temp = new SearchGridItem
				{
					Index = index,
                    From = item.From.HasValue() ? item.From : GlobalStrings.Anyone,
                    To = item.To.HasValue() ? item.To : GlobalStrings.Anyone,
					NumberOfLines = item.NumberOfLines,
					Size = item.SizeOfLog,
					ReceivedDate = item.Date,
					SearchGuid = meta.SearchGuid,
                    FromActual = item.From,
                    ToActual = item.To
				};
				datasource.Add(temp);
				index++;
			}

			virtualCount = meta.SearchResults.TotalItems;
			lastUpdate = virtualCount == 0 ? 0 : meta.SearchResults.TotalItems; 

			if (meta.SortString.EqualsInvariant("receiveddate"))
			{
				if (meta.SortAscending)
					datasource = datasource.OrderBy(p => p.ReceivedDate).ToList();
				else
					datasource = datasource.OrderByDescending(p => p.ReceivedDate).ToList();
			}

			return datasource.ToList();
		}
		
		/// <summary>
		/// Object for storing search grid values
		/// </summary>
		[Serializable]
		[DoNotObfuscateType]
		public class SearchGridItem
		{
			public SearchGridItem()
			{
				ToActual = "";
				To = "";
				NumberOfLines = -1;
				Size = "";
				FromActual = "";
				From = "";
			}

			/// <summary>
			/// The index of the item in the result set
			/// </summary>
			public int Index { get; set; }

			public DateTime ReceivedDate { get; set; }

			public string From { get; set; }

            public string FromActual { get; set; }
            
			public string Size { get; set; }

			public int NumberOfLines { get; set; }

			public string To { get; set; }

            public string ToActual { get; set; }

			public string SearchGuid { get; set; }
		}
		#endregion
	}
}
