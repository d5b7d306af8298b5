/*
 * Shows mailing-list subscribers in a virtualized grid. It shows either every subscriber of the
 * domain or, when listid and list are in the query, one list's subscribers of that type. The
 * filter, search text, sort and skin path live in a ListSubscribersMetadata object stored in
 * session under a GUID kept in view state. Because of that, each open copy of the page keeps its
 * own state. The static GenerateGrid, GetGridDataSource and GetSubscribersGridMetadata can rebuild
 * the same query from the key alone. Event handlers change the metadata and then call BindGrid,
 * which loads a window of rows around the visible row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using EvbeDex.Common.IO.Csv;
using EvbeDex.HyperControls;
using EvbeDex.Web.WebControls;
using RenbeRix.HelperClasses;
using static RenbeRix.HelperClasses.Strings.DomainAdmin;
using RenbeRix.Services;
using RenbeRix.UserControls;
using ZallaLio.Config.MailingLists;
using ZallaLio.RemoteInterface.DataClasses;
using EvbeDex.MasterPages.V5;
using EvbeDex.Web;

namespace RenbeRix.DomainAdmin
{
    public class frmListSubscribers : CustomPage
    {
        /// <summary>
        /// Marked serializable so instances can be kept in session state, which is where every
        /// handler reads and changes them.
        /// </summary>
        [Serializable]
        public class ListSubscribersMetadata
        {
            /// <summary>
            /// Zero means no list filter. Add, upload, delete and CSV download switch to
            /// single-list mode only when this is nonzero and ListType has a value.
            /// </summary>
            public int FilterListID { get; set; }
            public string SkinPath { get; set; }
            public string SearchQuery { get; set; }
            public string SortString { get; set; }
            public string ListType { get; set; }
        }

        protected MenuBar menuListSubscribers;
        protected MenuItem btnAdd;
        protected MenuItem btnEdit;
        protected MenuItem btnDelete;
        protected MenuItem btnUpload;
        protected MenuItem btnDownload;
        protected MenuItem btnCancel;
        protected MenuContext contextListSubscribers;
        protected SearchBar SearchBar;
        protected UpdatePanel GridUpdatePanel;
        protected SuperHyperGrid SubscribersGrid;
        protected System.Web.UI.WebControls.LinkButton lnkRefresh;

        /// <summary>
        /// A 32-character hex GUID is created on first access and kept in view state, so postbacks
        /// of the same page instance find the same session entry.
        /// </summary>
        private string SessionKey
        {
            get
            {
                if (ViewState["sessionKey"] == null)
                    ViewState["sessionKey"] = Guid.NewGuid().ToString("n");
                return (string)ViewState["sessionKey"];
            }
        }

        private ListSubscribersMetadata PageMetaData
        {
            get { return GetSubscribersGridMetadata(SessionKey); }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            btnAdd.Click += new EventHandler(AddIcon_Click);
            btnDelete.Click += new EventHandler(DeleteIcon_Click);
            btnUpload.Click += new EventHandler(UploadIcon_Click);
            btnDownload.Click += new EventHandler(DownloadIcon_Click);
            btnCancel.Click += new EventHandler(CancelIconOnClick);
            SearchBar.DoSearch += new EventHandler<SearchBarDoSearchEventArgs>(SearchButton_Click);
            SearchBar.ClearSearch += new EventHandler(ClearButton_Click);
            lnkRefresh.Click += new EventHandler(lnkRefresh_Click);
            SubscribersGrid.SortChanged += new HyperGrid.SortChangedEventHandler(SubscribersGrid_SortChanged);
            // The grid calls this with start and end row strings to get subscriber IDs for rows it
            // has not loaded.
            SubscribersGrid.GetUidsFunc = GetUidsFunc;
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // This is the session-held object itself, so the assignments below persist without
            // being stored again.
            ListSubscribersMetadata pageMetaData = GetSubscribersGridMetadata(SessionKey);
            ShowGridFooter = true;

            string list = Request.QueryString["list"];
            string listID = Request.QueryString["listid"];

            if (list != null)
            {
                pageMetaData.ListType = list;
            }

            if (listID != null)
            {
                int listGuid;
                // A listid that does not parse as an integer is ignored, and FilterListID keeps
                // any earlier value.
                if (int.TryParse(listID, out listGuid))
                {
                    pageMetaData.FilterListID = listGuid;

                    MailingList theListFromId = RemoteWrapper.GetMailListById(Global.CurrentUser, listGuid);

                    // Users who are neither domain admins nor impersonating must pass a check
                    // comparing the list's moderator address with their own email address.
                    if (!Global.CurrentUser.SecurityFlags.IsDomainAdmin && !Global.IsImpersonating)
                    {
                        DoSecurityCheck(user => theListFromId.ModeratorAddress.EqualsInvariant(user.EmailAddress));
                    }
                    // The title is the subscriber kind, then the list address followed by "@" and
                    // the current user's domain.
                    Title = string.Format("{0} - {1}@{2}", list.EqualsInvariant("digestsubscribers") ? GlobalStrings.DigestSubscribers : GlobalStrings.Subscribers, theListFromId.ListAddress, Global.CurrentUser.Domain);
                }
            }
            else
            {
                btnCancel.Visible = false;
            }

            // The search text is taken from "ss" only when "sb" is also present, and it is
            // URL-decoded first.
            if (Request.QueryString["ss"] != null && Request.QueryString["sb"] != null)
            {
                pageMetaData.SearchQuery = Server.UrlDecode(Request.QueryString["ss"]);
            }

            contextListSubscribers.CreateContext(SubscribersGrid, btnEdit, btnDelete);

            ((Inner)Master).RegisterSuperHyperGridService();

            PageMetaData.SkinPath = SkinPath;

            if (!IsPostBack)
            {
                BindForm();
                BindGrid();
                // This default is set on the grid after the first bind and is not written to the
                // metadata. GetGridDataSource still queries with the metadata's SortString.
                SubscribersGrid.SortString = "emailaddress asc";
            }
        }

        private void lnkRefresh_Click(object sender, EventArgs e)
        {
            BindForm();
            BindGrid();
        }

        private void SubscribersGrid_SortChanged(object sender, HyperGrid.SortChangedEventArgs args)
        {
            ListSubscribersMetadata sessionInfo = GetSubscribersGridMetadata(SessionKey);
            // The sort is kept in the session metadata too, so later service calls and GetUidsFunc
            // page with the same order.
            SubscribersGrid.SortString = sessionInfo.SortString = args.SortString;
            BindGrid();
        }

        private void CancelIconOnClick(object sender, EventArgs args)
        {
            ListSubscribersMetadata sessionInfo = GetSubscribersGridMetadata(SessionKey);
            // Goes back to the settings page of the filtered list; FilterListID is 0 when no list
            // was chosen.
            Response.Redirect(string.Format("{0}DomainAdmin/frmListSettings.aspx?id={1}", VPath, sessionInfo.FilterListID));
        }

        private void ClearButton_Click(object sender, EventArgs e)
        {
            // Checked rows are cleared because the result set changes and old row positions no
            // longer match.
            SubscribersGrid.ClearInternalCheckedRows();
            GetSubscribersGridMetadata(SessionKey).SearchQuery = string.Empty;
            RemoveSearchSessionVariables();
            BindForm();
            BindGrid();
        }

        private void RemoveSearchSessionVariables()
        {
            Session.Remove("frmListSubscribers_SearchBy");
            Session.Remove("frmListSubscribers_SearchString");
        }

        private void SearchButton_Click(object sender, EventArgs e)
        {
            SubscribersGrid.ClearInternalCheckedRows();
            ListSubscribersMetadata sessionInfo = GetSubscribersGridMetadata(SessionKey);
            // Only the search text changes; the list filter and sort stay as they were.
            sessionInfo.SearchQuery = SearchBar.TextBox.Text;
            BindGrid();
        }

        private void BindGrid()
        {
            // The window runs from 50 rows before the visible row to 75 after it, floored at 0.
            // For example, VisibleRow 20 gives rows 0 to 95, and VisibleRow 200 gives 150 to 275.
            int low = SubscribersGrid.VisibleRow - 50;
            int high = SubscribersGrid.VisibleRow + 75;
            if (low < 0)
            {
                low = 0;
            }
            long virtualCount, lastUpdate;

            var subscriberInfo = GetGridDataSource(SessionKey, out virtualCount, out lastUpdate, low, high);
            
            GenerateGrid(SubscribersGrid, false, SessionKey);
            // virtualCount is the server's total match count, not the number of rows in the
            // window.
            SetSecondaryTitleToItemCount(virtualCount);
        }

        private void BindForm()
        {
            var sessionInfo = GetSubscribersGridMetadata(SessionKey);
            // clear=true in the query drops the search, list filter and list type. This runs on
            // every BindForm call while that query value is present.
            if (Request.QueryBool("clear"))
            {
                sessionInfo.SearchQuery = string.Empty;
                sessionInfo.FilterListID = 0;
                sessionInfo.ListType = string.Empty;
                SearchBar.TextBox.Text = string.Empty;
            }

            SubscribersGrid.SortString = sessionInfo.SortString;

            // In single-list mode, Delete is relabelled Unsubscribe and Cancel is shown again,
            // even if Page_Load hid it.
            if (sessionInfo.FilterListID != 0 && sessionInfo.ListType.HasValue())
            {
                btnDelete.ResourceID = "@Unsubscribe";
                btnCancel.Visible = true;
            }
        }

        private void DownloadIcon_Click(object sender, EventArgs e)
        {
            var sessionInfo = GetSubscribersGridMetadata(SessionKey);
            // Removing the page controls and streaming unbuffered keeps the page's markup out of
            // the CSV download.
            Controls.Clear();
            Response.BufferOutput = false;
            Response.Clear();
            Response.ContentType = "application/octet-stream";
            Response.AddHeader("content-disposition", "attachment; filename=\"subscribers.csv\"");

            var sb = new StringBuilder();
            try
            {
                var csvWriter = new CsvWriter(sb);
                // Headers are ordered by field ID and each row's values are matched to them by
                // FieldID; a missing value is written as an empty column.
                var subscriberFieldDefinitions = RemoteWrapper.GetMailListSubscriberFieldDefinitions(Global.CurrentUser).OrderBy(fd => fd.ID);
                csvWriter.Headers.Add("EmailAddress");
                foreach (var field in subscriberFieldDefinitions)
                {
                    csvWriter.Headers.Add(field.Name);
                }

                csvWriter.WriteHeader();

                List<ListSubscriber> subscribers;
                // In list mode, only that list's subscribers of the given type are exported;
                // otherwise the domain's whole subscriber set is.
                if (sessionInfo.ListType.HasValue() && sessionInfo.FilterListID > 0)
                {
                    subscribers = RemoteWrapper.GetMailListSubscribersByListAndType(Global.CurrentUser, sessionInfo.ListType, sessionInfo.FilterListID);
                }
                else
                {
                    subscribers = RemoteWrapper.GetMailListSubscribers(Global.CurrentUser);
                }

                foreach (var subscriber in subscribers)
                {
                    var emailAddress = subscriber.EmailAddress;
                    var fieldValues = subscriber.FieldValues.OrderBy(fd => fd.FieldID);
                    var fieldsToWrite = new List<string>();

                    fieldsToWrite.Add(emailAddress);
                    // For example, with definitions 3 and 7 and a subscriber holding only field 7
                    // = "x", the row is the address, an empty column, then "x".
                    fieldsToWrite.AddRange(subscriberFieldDefinitions.Select(def => fieldValues.Where(field => field.FieldID == def.ID).Select(field => field.Value).FirstOrDefault() ?? string.Empty));

                    csvWriter.Write(fieldsToWrite);
                }
            }
            catch (Exception except)
            {
                // On any failure, the partly built CSV is discarded and the file holds only a line
                // "Exception" and the message.
                sb.Length = 0; // clear the content
                sb.AppendFormat("Exception\r\n{0}", except.Message);
            }

            Response.Write(sb.ToString());
        }

        private void UploadIcon_Click(object sender, EventArgs e)
        {
            var sessionInfo = GetSubscribersGridMetadata(SessionKey);
            string windowNameString = string.Format("{0}DomainAdmin/frmListSubscriberUpload.aspx", VPath);
            if (sessionInfo.FilterListID != 0 && sessionInfo.ListType.HasValue())
            {
                // In list mode, the upload window receives the list type and ID so uploads go to
                // that list.
                windowNameString = string.Format("{0}?list={1}&listid={2}", windowNameString, HttpUtility.UrlEncode(sessionInfo.ListType), sessionInfo.FilterListID);
            }
            // Opens the upload page in a 500 by 150 window with UpdateGrid as its callback.
            ScriptManager.RegisterStartupScript(this, GetType(), "spawnwindow", string.Format("SpawnHyperWindow('{0}',500,150,UpdateGrid);", windowNameString), true);
            BindForm();
            BindGrid();
        }

        private List<string> GetUidsFunc(string start, string end, bool all)
        {
            var mmd = GetSubscribersGridMetadata(SessionKey);
            // An empty start means row 0 and an empty end means int.MaxValue, so empty bounds
            // cover every matching row. A non-numeric bound makes Convert.ToInt32 throw.
            var browser = RemoteWrapper.GetPagedMailListSubscribersForGrid(Global.CurrentUser, start.HasValue() ? Convert.ToInt32(start) : 0, end.HasValue() ? Convert.ToInt32(end) : (int.MaxValue), mmd.SortString, mmd.FilterListID, mmd.ListType, mmd.SearchQuery);
            return browser.Subscribers.Select(s => s.ID.ToString()).ToList();
        }

        private void DeleteIcon_Click(object sender, EventArgs e)
        {
            var mmd = GetSubscribersGridMetadata(SessionKey);
            // In list mode, the checked subscribers are only unsubscribed from this list;
            // otherwise the subscriber records themselves are deleted.
            if (mmd.FilterListID != 0 && mmd.ListType.HasValue())
            {
                RemoteWrapper.UnsubscribeSubscribersFromList(Global.CurrentUser, SubscribersGrid.CheckedRowIntegers, mmd.ListType, mmd.FilterListID);
            }
            else
            {
                RemoteWrapper.DeleteMailListSubscribers(Global.CurrentUser, SubscribersGrid.CheckedRowIntegers);
            }

            
            BindGrid();
        }

        private void AddIcon_Click(object sender, EventArgs e)
        {
            var sessionInfo = GetSubscribersGridMetadata(SessionKey);
            string scriptString;

            if (sessionInfo.FilterListID != 0 && sessionInfo.ListType.HasValue())
            {
                // id=0 opens the editor for a new subscriber, pre-filled for the current list when
                // filtered.
                scriptString = string.Format("{0}DomainAdmin/frmListSubscriber.aspx?id=0&listid={1}&listtype={2}", VPath, sessionInfo.FilterListID, HttpUtility.UrlEncode(sessionInfo.ListType));
            }
            else
            {
                scriptString = string.Format("{0}DomainAdmin/frmListSubscriber.aspx?id=0", VPath);
            }

            ScriptManager.RegisterStartupScript(this, GetType(), "spawnwindow", string.Format("SpawnHyperWindow('{0}',600,450,UpdateGrid);", scriptString), true);
            BindForm();
            BindGrid();
        }

        /// <summary>
        /// Returns the session-held metadata for the key, creating and storing an empty one when
        /// absent. Without an HTTP context or session, a fresh object is returned that is not
        /// stored, so changes to it are lost.
        /// </summary>
        public static ListSubscribersMetadata GetSubscribersGridMetadata(string sessionKey)
        {
            if (HttpContext.Current != null && HttpContext.Current.Session != null && HttpContext.Current.Session[sessionKey] != null)
            {
                return (ListSubscribersMetadata)HttpContext.Current.Session[sessionKey];
            }
            if (HttpContext.Current != null && HttpContext.Current.Session != null)
            {
                HttpContext.Current.Session[sessionKey] = new ListSubscribersMetadata();

                return (ListSubscribersMetadata)HttpContext.Current.Session[sessionKey];
            }

            return new ListSubscribersMetadata();
        }

        /// <summary>
        /// When isCallback is true, only the columns and the svcSuperHyperGrid.GetData wiring are
        /// set, and rows come from the service. Otherwise the first window is fetched and bound
        /// directly.
        /// </summary>
        public static SuperHyperGrid GenerateGrid(SuperHyperGrid superHyperGrid, bool isCallback, string sessionKey)
        {
            var mmd = GetSubscribersGridMetadata(sessionKey);

            CreateColumns(superHyperGrid, mmd);

            if (isCallback)
            {
                superHyperGrid.SessionKey = sessionKey;
                superHyperGrid.WebService = typeof(svcSuperHyperGrid) + ".GetData";
                superHyperGrid.StartRow = 0;
            }
            else
            {
                int low = superHyperGrid.VisibleRow - 50;
                int high = superHyperGrid.VisibleRow + 75;
                if (low < 0)
                {
                    low = 0;
                }

                long virtualCount, lastUpdate;
                var subscriberInfo = GetGridDataSource(sessionKey, out virtualCount, out lastUpdate, low, high);

                superHyperGrid.DataSource = subscriberInfo.Subscribers;
                // The server's last-update stamp is passed to the grid as its dirty key.
                superHyperGrid.dirtyKey = lastUpdate.ToString();
                superHyperGrid.SessionKey = sessionKey;
                superHyperGrid.WebService = typeof(svcSuperHyperGrid) + ".GetData";
                superHyperGrid.WebServiceKey = "frmListSubscribers";
                superHyperGrid.StartRow = low;
                // The total count is narrowed from long to int for the grid.
                superHyperGrid.TotalRows = (int)virtualCount;

                superHyperGrid.ClearInternalCheckedRows();

                superHyperGrid.DataBind();
            }

            return superHyperGrid;
        }

        public static ListSubscriberGridInfo GetGridDataSource(string sessionKey, out long virtualCount, out long lastUpdate, int low, int high)
        {
            ListSubscribersMetadata mmd = GetSubscribersGridMetadata(sessionKey);
            // Every query uses the session's sort, list filter, list type and search text, so the
            // page and the grid service see the same rows.
            var subscriberBrowser = RemoteWrapper.GetPagedMailListSubscribersForGrid(Global.CurrentUser, low, high, mmd.SortString, mmd.FilterListID, mmd.ListType, mmd.SearchQuery);
            lastUpdate = subscriberBrowser.LastUpdate;
            virtualCount = subscriberBrowser.TotalCount;
            
            return subscriberBrowser;
        }

        private static void CreateColumns(SuperHyperGrid superHyperGrid, ListSubscribersMetadata mmd)
        {
            superHyperGrid.Columns.Add(new HGCheckBoxColumn("ID"));
            // A search query takes precedence over listid, and listtype is appended whenever set;
            // values are appended as they are. For example, no search, list 12 and type
            // "digestsubscribers" give ...?id={0}&listid=12&listtype=digestsubscribers.
            string windowUrlString = "DomainAdmin/frmListSubscriber.aspx?id={0}";
            if (!mmd.SearchQuery.IsNullOrEmpty())
            {
                windowUrlString += "&ss=" + mmd.SearchQuery;
            }
            else if (mmd.FilterListID > 0)
            {
                windowUrlString += "&listid=" + mmd.FilterListID;
            }
            if (mmd.ListType.HasValue())
            {
                windowUrlString += "&listtype=" + mmd.ListType;
            }

            superHyperGrid.Columns.Add(new HGUrlColumn("ID", WebPath.VirtualAppPath + windowUrlString));

            // LastColumn is the URL column just added, so double-clicking a row opens that
            // subscriber's editor.
            superHyperGrid.DoubleClickUrlColumn = superHyperGrid.LastColumn as HGUrlColumn;
            superHyperGrid.DoubleClickCallback = "DoubleClick";

            // The AutoSort names are the sort keys handed to the server query when the user sorts
            // by these columns.
            superHyperGrid.Columns.Add(new HGDataColumn("EmailAddress", GlobalStrings.EmailAddress) { HtmlEncode = true, AutoSort = "EmailAddress" });
            superHyperGrid.Columns.Add(new HGNumberColumn("BounceCount", GlobalStrings.Bounces) { AutoSort = "BounceCount" });
        }
    }
}
