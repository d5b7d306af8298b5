/*
 * Lists the events of one calendar in a sortable, paged grid with text and category filters, and
 * lets the calendar's owner delete events. The calendar is the signed-in user's own, or another
 * user's named in the "user" query value. Search text, search type, category, sort order and page
 * number live in session state, so they carry over between requests. Page_Load checks sharing
 * access first, and when that fails a flag stops every later GenerateGrid call. GenerateGrid
 * fetches events lazily through calData, flattens them, then filters with SearchEvents, sorts,
 * counts, pages and binds them as a DataTable; the search and sort handlers update the session
 * values and then call it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace RenbeRix.Main.Calendar
{
    public class frmEvents : HelperClasses.CustomPage
    {
        protected EvbeDex.Web.Controls.ButtonBarIcon btnAddEvent;
        protected EvbeDex.Web.Controls.ButtonBarEditIcon btnEdit;
        protected EvbeDex.Web.Controls.ButtonBarDeleteIcon btnDelete;
        protected EvbeDex.Web.Controls.ButtonBarIcon btnGridSetup;
        protected EvbeDex.Web.Controls.ButtonBarIcon btnShowHideSearchBar;
        protected Literal ShareLiteral;
        protected EvbeDex.Web.Controls.GlobalizedLabel lblSearch;
        protected TextBox txtSearchString;
        protected DropDownList ddSearchType;
        protected DropDownList lstCategories;
        protected EvbeDex.Web.Controls.ButtonBarIcon btnGo;
        protected EvbeDex.Web.Controls.ButtonBarIcon btnClear;
        protected EvbeDex.Web.Controls.HyperContextMenu HyperContextMenu1;
        protected UpdatePanel UpdatePanel1;
        protected EvbeDex.HyperControls.HyperGrid HyperGrid1;
        protected UpdatePanel UpdatePanel2;
        protected EvbeDex.HyperControls.HyperPager HyperPager1;
        protected UpdatePanel UpdatePanel3;
        protected Label CounterLabel;

        #region Properties

        /// <summary>
        /// Returns "?friendlyName=" followed by the HTML-encoded friendlyName query value, or an
        /// empty string when that value is absent; the add and edit URLs append it as is.
        /// </summary>
        public string AppendFriendlyName
        {
            get
            {
                string newName = Request.QueryString["friendlyName"];
                if (newName != null)
                    return "?friendlyName=" + Server.HtmlEncode(newName);
                return "";
            }
        }

        /// <summary>
        /// If their previous search was to view all, then return true
        /// </summary>
        private bool IsAllSearch
        {
            // The session-backed properties below return a default when their key was never set:
            // false here, an empty string for text values and 0 for numbers.
            get { return Session["LastEventAllSearch"] == null ? false : (bool)Session["LastEventAllSearch"]; }
            set { Session["LastEventAllSearch"] = value; }
        }

        /// <summary>
        /// The string the user was searching by last
        /// </summary>
        private string SearchString
        {
            get { return (Session["LastEventSearchString"] == null) ? string.Empty : (string)Session["LastEventSearchString"]; }
            set { Session["LastEventSearchString"] = value; }
        }
        /// <summary>
        /// Sorting of the columns.
        /// </summary>
        private string SortString
        {
            // When no sort was stored, "DateStart desc" is used, which GenerateGrid maps to the
            // start-time comparer created with true.
            get { return (Session["LastEventSortString"] == null) ? "DateStart desc" : (string)Session["LastEventSortString"]; }
            set { Session["LastEventSortString"] = value; }
        }

        /// <summary>
        /// The type of search done last. 0 if all, 1 if subject, 2 if start date, 3 if end date
        /// </summary>
        private int SearchType
        {
            // Values 0 to 3 follow the item order that PopulateSearchTypeDropdown adds and the
            // mapping in btnGo_Click, so the number also serves as the dropdown index.
            get { return (Session["LastEventSearchType"] == null) ? 0 : (int)Session["LastEventSearchType"]; }
            set { Session["LastEventSearchType"] = value; }
        }

        /// <summary>
        /// If returning to page clear search or not.
        /// </summary>
        public int ClearSearchType
        {
            get { return (Session["LastClearEventType"] == null) ? 0 : (int)Session["LastClearEventType"]; }
            set { Session["LastClearEventType"] = value; }
        }

        /// <summary>
        /// Last search category
        /// </summary>
        private string SearchCat
        {
            // Holds "" for all categories, " " for events without a category, or a category value
            // copied from the query string by LoadSearch.
            get { return (Session["LastContactCatType"] == null) ? string.Empty : (string)Session["LastContactCatType"]; }
            set { Session["LastContactCatType"] = value; }
        }

        /// <summary>
        /// If returning to page clear search or not.
        /// </summary>
        public int ClearSearchCat
        {
            get { return (Session["LastClearContactCat"] == null) ? 0 : (int)Session["LastClearContactCat"]; }
            set { Session["LastClearContactCat"] = value; }
        }

        /// <summary>
        /// Last page that was viewed.
        /// </summary>
        private int SavedPageNum
        {
            // GenerateGrid restores the pager from this value; HyperGrid1_RegenerateGrid saves it,
            // and a new search or a clear resets it to 0.
            get { return (Session["LastEventSavedPageNum"] == null) ? 0 : (int)Session["LastEventSavedPageNum"]; }
            set { Session["LastEventSavedPageNum"] = value; }
        }

        #endregion

        #region EventHandling

        #region Init and Sort

        override protected void OnInit(EventArgs e)
        {
            // Load is wired here, so Page_Load runs before the click and sort handlers attached
            // below, which ASP.NET raises after Load on a postback.
            this.Load += new EventHandler(Page_Load);

            this.btnGo.Click += new EventHandler(this.btnGo_Click);
            this.btnClear.Click += new EventHandler(this.btnClear_Click);
            this.btnDelete.Click += new EventHandler(this.btnDelete_Click);
            this.HyperGrid1.SortChanged += new EvbeDex.HyperControls.HyperGrid.SortChangedEventHandler(HyperGrid1_SortChanged);

            base.OnInit(e);
        }

        private void HyperGrid1_SortChanged(object sender, EvbeDex.HyperControls.HyperGrid.SortChangedEventArgs args)
        {
            // The sort is stored in session before rebuilding because GenerateGrid reads
            // SortString rather than the event arguments, and later requests keep it.
            SortString = args.SortString;
            this.GenerateGrid();
        }
        #endregion
        #endregion

        ZallaLio.Config.Calendaring.CalendarData _calData = null;
        private bool _accessDenied = false;

        private ZallaLio.Config.Calendaring.CalendarData calData
        {
            get
            {
                // The data is fetched at most once per page instance while the result is non-null;
                // a null result is not kept, so each later read calls the service again.
                if (_calData == null)
                {
                    // A non-empty "user" value chooses that user's calendar; otherwise the
                    // signed-in user's own userName is used.
                    string email = Request.QueryString["user"];

                    // Get the CalendarData via webservices which will grab everyone's event data as a stream once and have less overhead to convert into objects.
                    if (email != null && email.Length > 0)
                        _calData = HelperClasses.RemoteWrapper.GetCalendarEvents(Global.CurrentUser, Global.CurrentUser.domain, email, "");
                    else
                        _calData = HelperClasses.RemoteWrapper.GetCalendarEvents(Global.CurrentUser, Global.CurrentUser.domain, Global.CurrentUser.userName, "");
                }
                return _calData;

            }
        }

        #region Page Load

        public string VR
        {
            get { return EvbeDex.Web.WebPath.VirtualAppPath; }
        }

        public string PopupInNewWindow
        {
            get { return "true"; }
        }

        private void Page_Load(Object sender, EventArgs e)
        {
            btnGridSetup.ClientSideScriptOnClick = "ShowColumnSelector(); return false;";
            // The three search inputs pass key presses to the client EnterHandler, together with a
            // function that performs btnGo's postback.
            txtSearchString.Attributes.Add("OnKeyPress", "return EnterHandler(event, function(){" + ClientScript.GetPostBackEventReference(btnGo, "") + "});");
            ddSearchType.Attributes.Add("OnKeyPress", "return EnterHandler(event, function(){" + ClientScript.GetPostBackEventReference(btnGo, "") + "});");
            lstCategories.Attributes.Add("OnKeyPress", "return EnterHandler(event, function(){" + ClientScript.GetPostBackEventReference(btnGo, "") + "});");

            this.Title = HelperClasses.GlobalStrings.MyCalendar;

            ShowGridFooter = true;
            // The search row is shown whenever a saved search string exists, even on a first
            // request.
            if (SearchString.Length > 0)
                ShowSearchRow = true;

            // On failure the flag makes GenerateGrid return at once for the rest of the request,
            // so grid building in the handlers that run after Load is skipped too.
            if (!SetupSharing())
            {
                _accessDenied = true;
                return;
            }

            HyperContextMenu1.CreateHyperMenu(HyperGrid1, null, btnEdit, btnDelete);

            // LoadSearch runs first because it may reset the session values that the search type
            // dropdown and the text box then read.
            if (!Page.IsPostBack)
            {
                LoadSearch();
                PopulateSearchTypeDropdown();
                FillCategoriesListBox();
                txtSearchString.Text = SearchString;
                GenerateGrid();
            }

            // The add URL is built, moved into the popup script with "&popup=true" appended, and
            // NavigateURL is then emptied, so the URL lives only in that script.
            btnAddEvent.NavigateURL = HelperClasses.Sharing.WebHelper.Current.AddSharingQuery(EvbeDex.Web.WebPath.VirtualAppPath + "Main/Calendar/frmEvent.aspx?nc=true&returnTo=frmEvents" + AppendFriendlyName);
            string tempString = "OpenNewMessage('" + btnAddEvent.NavigateURL + "&popup=true', 600, 500);";
            btnAddEvent.ClientSideScriptOnClick = tempString;
            btnAddEvent.NavigateURL = string.Empty;

            // These lines compare the raw postback target to fixed client IDs: a refresh of
            // UpdatePanel1 rebuilds the grid, and btnGo's ID runs the search handler directly.
            if (Request.Form["__EVENTTARGET"] == "ctl00_MPH_UpdatePanel1")
                GenerateGrid();
            if (Request.Form["__EVENTTARGET"] == "ctl00_SPH_btnGo")
                btnGo_Click(null, null);
        }

        /// <summary>
        /// Returns false and sets ResultFailure when access can't be established; on success it
        /// hides the editing buttons for non-owners and shows or hides the sharing banner.
        /// </summary>
        public bool SetupSharing()
        {
            ZallaLio.RemoteInterface.Sharing.ShareAccess access;
            bool sharing;

            try
            {
                // VerifyAccess fills both out values; any exception it throws ends the check, with
                // its message shown.
                HelperClasses.Sharing.WebHelper.Current.VerifyAccess(ZallaLio.RemoteInterface.Sharing.SharingItem.Calendar, "", out sharing, out access);
            }
            catch (Exception e)
            {
                ResultFailure = e.Message;
                return false;
            }

            ZallaLio.RemoteInterface.DataClasses.UserData owner = Global.CurrentUser;
            string email = Request.QueryString["user"];

            // If they're viewing events for someone else, change the owner
            if (email != null && email.Length > 0)
            {
                access = ZallaLio.RemoteInterface.Sharing.ShareAccess.None;
                try
                {
                    // The owner is looked up by the query value plus "@" and the signed-in user's
                    // domain; for "user=abc" in domain "d" that gives "abc@d". Access is then the
                    // signed-in user's share level on that owner's calendar.
                    owner = HelperClasses.RemoteWrapper.GetUser(Global.CurrentUser, email + "@" + Global.CurrentUser.domain);
                    access = HelperClasses.Sharing.WebHelper.Current.GetAccessToShare(Global.CurrentUser, owner.userName, ZallaLio.RemoteInterface.Sharing.SharingItem.Calendar, "");

                    // If you have no access to the calendar, stop here.
                    if (access == ZallaLio.RemoteInterface.Sharing.ShareAccess.None)
                    {
                        ResultFailure = HelperClasses.GlobalStrings.NoAccess;
                        return false;
                    }
                }
                catch (Exception)
                {
                    ResultFailure = HelperClasses.GlobalStrings.CouldNotConnect;
                    return false;
                }
            }

            // Hide the editing items unless they can manage the calendar
            if (access != ZallaLio.RemoteInterface.Sharing.ShareAccess.Owner)
            {
                btnAddEvent.Visible = false;
                btnDelete.Visible = false;
            }

            if (sharing)
            {
                ShowShareInfo = true;
                // The banner combines the owner's name with a localized string whose key is
                // "@Sharing" plus the enum name, e.g. "@SharingOwner" for Owner.
                ShareLiteral.Text = String.Format(HelperClasses.GlobalStrings.SharedResource, owner.UserName, GlobalString("@Sharing" + access.ToString()));
            }
            else
            {
                ShowShareInfo = false;
            }

            return true;
        }

        /// <summary>
        /// With clearAll, the three saved search values are wiped before the normal rules run.
        /// IsAllSearch is left as it is, so in the all-events view with IsAllSearch already true
        /// nothing else changes and the search row stays hidden.
        /// </summary>
        private void LoadSearch(bool clearAll)
        {
            if (clearAll)
            {
                this.SearchString = "";
                this.SearchCat = "";
                this.SearchType = 0;
            }
            LoadSearch();
        }

        private void LoadSearch()
        {
            // If their category has changed, reset the search
            if (Request.QueryString["category"] != null && Request.QueryString["category"].ToLowerInvariant() != SearchCat.ToLowerInvariant())
            {
                this.SearchString = "";
                SearchType = 0;
                IsAllSearch = false;
                SearchCat = Request.QueryString["category"].ToString();
                return;
            }
            else if ((Request.QueryString["category"] != null && SearchString.Length > 0) || (Request.QueryString["category"] != null && SearchType > 0))
                this.ShowSearchRow = true;


            // If doing nocategory, do the same thing
            if (Request.QueryString["nocategory"] != null && SearchCat != " ")
            {
                this.SearchString = "";
                SearchType = 0;
                IsAllSearch = false;
                SearchCat = " ";
                return;
            }
            else if ((Request.QueryString["nocategory"] != null && SearchString.Length > 0) || (Request.QueryString["nocategory"] != null && SearchType > 0))
                this.ShowSearchRow = true;

            // If Request.QueryString["category"] is null, they are searching for everything. When switching over, reset the search
            if (Request.QueryString["category"] == null && Request.QueryString["nocategory"] == null)
            {
                if (!this.IsAllSearch)
                {
                    this.SearchString = "";
                    SearchType = 0;
                    SearchCat = "";
                    IsAllSearch = true;
                }
                else if (SearchString != "" || SearchType != 0 || SearchCat != "")
                    this.ShowSearchRow = true;

                // Both clear values are zeroed in the all-events view; FillCategoriesListBox sets
                // them when a category is in the query.
                this.ClearSearchCat = 0;
                this.ClearSearchType = 0;
            }
        }
        #endregion
        #region Grid Specific Event Handling

        protected void HyperGrid1_RegenerateGrid(object sender, EventArgs args)
        {
            // The pager's current index is saved before rebuilding because GenerateGrid resets the
            // pager from SavedPageNum.
            SavedPageNum = HyperPager1.CurrentPageIndex;
            GenerateGrid();
        }

        /// <summary>
        /// Flattens the events of every parsed calendar in calData into one list; with no calendar
        /// data the list is empty.
        /// </summary>
        private List<EvbeDex.Standards.Calendaring.Event> GetAllEvents()
        {
            List<EvbeDex.Standards.Calendaring.Event> events = new List<EvbeDex.Standards.Calendaring.Event>();

            if (calData != null)
            {
                List<EvbeDex.Standards.Calendaring.VCalendar> vCalendars = calData.ParsedEvents.Cast<EvbeDex.Standards.Calendaring.VCalendar>().ToList();
                foreach (EvbeDex.Standards.Calendaring.VCalendar cal in vCalendars)
                foreach (EvbeDex.Standards.Calendaring.Event e in cal.EventList)
                    events.Add(e);
            }

            return events;
        }

        public void GenerateGrid()
        {
            if (_accessDenied)
                return;

            // "popup=true&" opens the edit query; the {0} after "edit=" is left for the URL column
            // built on the GUID column below.
            string ssl = "popup=true&";

            btnEdit.NavigateTarget = "doubleclick";
            String editURL = EvbeDex.Web.WebPath.VirtualAppPath + "Main/Calendar/frmEvent.aspx?" + ssl + "edit={0}&returnTo=frmEvents" + AppendFriendlyName;
            editURL = HelperClasses.Sharing.WebHelper.Current.AddSharingQuery(editURL);

            HyperGrid1.SortString = this.SortString;
            // Columns are cleared and rebuilt on every call, so repeated calls in one request
            // don't add duplicates.
            HyperGrid1.Columns.Clear();
            
            HyperGrid1.SortDownImg = SkinImages + "Misc/down.gif";
            HyperGrid1.SortUpImg = SkinImages + "Misc/up.gif";

            // These column names match the DataTable columns that ConvertListToDT creates.
            HyperGrid1.AddColumn(new EvbeDex.HyperControls.HGCheckBoxColumn("GUID"));

            HyperGrid1.AddColumn(new EvbeDex.HyperControls.HGImageColumn("TypeIcon", SkinPath + "Images/16x16/{0}")).CssClass = "SmallImage";
            HyperGrid1.AddColumn(new EvbeDex.HyperControls.HGImageColumn("RecIcon", SkinPath + "Images/16x16/{0}")).CssClass = "SmallImage";

            foreach (EvbeDex.HyperControls.HGDataColumn col in HelperClasses.GridColumn.GridColumnFactory.Calendars.GenerateColumns())
                HyperGrid1.AddColumn(col);

            HyperGrid1.DoubleClickUrlColumn = (EvbeDex.HyperControls.HGUrlColumn)HyperGrid1.AddColumn(new EvbeDex.HyperControls.HGUrlColumn("GUID", editURL));
            HyperGrid1.DoubleClickCallback = "DoubleClick";

            HyperPager1.HyperGridControl = HyperGrid1.ClientID;
            HyperPager1.CurrentPageIndex = SavedPageNum;
            string SelectedCategory = "";
            // The category filter comes from the dropdown's current selection, not from SearchCat;
            // on a first load, FillCategoriesListBox has already selected the query's category.
            GetCategorySettings(out SelectedCategory);

            IComparer<EvbeDex.Standards.Calendaring.Event> iComparer = null;
            // Any sort string not listed falls into default, which shares the "Subject desc"
            // comparer; "Location", for example, sorts by subject with true.
            switch (SortString)
            {
                default:
                case "Subject desc":
                    iComparer = new EvbeDex.Standards.Calendaring.Event.EventDataSubjectComparer(true);
                    break;
                case "Subject":
                    iComparer = new EvbeDex.Standards.Calendaring.Event.EventDataSubjectComparer(false);
                    break;
                case "DateStart desc":
                    iComparer = new EvbeDex.Standards.Calendaring.Event.EventDataStartTimeComparer(true);
                    break;
                case "DateStart":
                    iComparer = new EvbeDex.Standards.Calendaring.Event.EventDataStartTimeComparer(false);
                    break;
                case "DateEnd desc":
                    iComparer = new EvbeDex.Standards.Calendaring.Event.EventDataEndTimeComparer(true);
                    break;
                case "DateEnd":
                    iComparer = new EvbeDex.Standards.Calendaring.Event.EventDataEndTimeComparer(false);
                    break;
            }

            // The order matters: filter, then sort, then count, then cut out the page. The count
            // is therefore the filtered total, and each page is a slice of the sorted result.
            List<EvbeDex.Standards.Calendaring.Event> allEvents = GetAllEvents();
            int pageSize = HelperClasses.Paging.Constants.User_MaxItemsOnPage;
            allEvents = SearchEvents(allEvents, SelectedCategory);
            allEvents.Sort(iComparer);
            CounterLabel.Text = String.Format("{0} appointment(s)", allEvents.Count);

            HyperPager1.SetupPageLimits(pageSize, allEvents.Count);
            allEvents = HyperPager1.GetPageInList<EvbeDex.Standards.Calendaring.Event>(allEvents);

            DataTable dt = ConvertListToDT(allEvents);
            HyperGrid1.DataSource = dt;
            HyperGrid1.DataBind();
        }

        /// <summary>
        /// Builds one row per event of display values; the dates become strings after time-zone
        /// adjustment, so the table holds text, not DateTime values.
        /// </summary>
        private DataTable ConvertListToDT(List<EvbeDex.Standards.Calendaring.Event> allEvents)
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("GUID", typeof(string));
            dt.Columns.Add("RecIcon", typeof(string));
            dt.Columns.Add("TypeIcon", typeof(string));
            dt.Columns.Add("Subject", typeof(string));
            dt.Columns.Add("DateStart", typeof(string));
            dt.Columns.Add("DateEnd", typeof(string));
            dt.Columns.Add("Location", typeof(string));
            dt.Columns.Add("AttendeeCSV", typeof(string));
            dt.Columns.Add("AlarmCSV", typeof(string));
            dt.Columns.Add("RecurringFrequency", typeof(string));
            dt.Columns.Add("ReminderTimeSpan", typeof(TimeSpan));
            // The calendar column of the list's columns: the one calendar this page lists.
            dt.Columns.Add("FriendlyName", typeof(string)).DefaultValue = calData != null ? calData.Name : string.Empty;

            foreach (EvbeDex.Standards.Calendaring.Event _event in allEvents)
            {
                DataRow dr = dt.NewRow();
                dr["GUID"] = _event.UID;

                // Only recurring events get the recurring icon; others leave RecIcon unset.
                if (_event.RRule.Frequency != EvbeDex.Standards.Calendaring.RecurringRule.FrequencyTypes.None)
                    dr["RecIcon"] = "Recurring.gif";


                // Frequencies not listed below leave TypeIcon unset.
                switch (_event.RRule.Frequency)
                {
                    case EvbeDex.Standards.Calendaring.RecurringRule.FrequencyTypes.None:
                        // For one-off events, the icon depends on whole days between the start and
                        // end dates, with times ignored. Under 1 day (86400 s) gives Today, 1 to
                        // under 3 days Upcoming, 3 to under 7 CalendarWeek, and 7 or more
                        // CalendarMonth. An event from Monday 23:00 to Wednesday 01:00 spans 2
                        // days and gets Upcoming.
                        TimeSpan ts = _event.DateEnd.Date - _event.DateStart.Date;
                        if (ts.TotalSeconds < 86400)
                            dr["TypeIcon"] = "Today.gif";
                        else if (ts.TotalSeconds >= 86400 && ts.TotalSeconds < 259200)
                            dr["TypeIcon"] = "Upcoming.gif";
                        else if (ts.TotalSeconds >= 259200 && ts.TotalSeconds < 604800)
                            dr["TypeIcon"] = "CalendarWeek.gif";
                        else if (ts.TotalSeconds >= 604800)
                            dr["TypeIcon"] = "CalendarMonth.gif";
                        break;
                    case EvbeDex.Standards.Calendaring.RecurringRule.FrequencyTypes.Yearly:
                        dr["TypeIcon"] = "Today.gif";
                        break;
                    case EvbeDex.Standards.Calendaring.RecurringRule.FrequencyTypes.EveryWeekday:
                        dr["TypeIcon"] = "Today.gif";
                        break;
                    case EvbeDex.Standards.Calendaring.RecurringRule.FrequencyTypes.WorkDayEveryCurrentMonthOfQuarter:
                        dr["TypeIcon"] = "Today.gif";
                        break;
                    case EvbeDex.Standards.Calendaring.RecurringRule.FrequencyTypes.Quarterly:
                        dr["TypeIcon"] = "CalendarMonth.gif";
                        break;
                    case EvbeDex.Standards.Calendaring.RecurringRule.FrequencyTypes.WorkDayOfCurrentMonth:
                        dr["TypeIcon"] = "Today.gif";
                        break;
                    case EvbeDex.Standards.Calendaring.RecurringRule.FrequencyTypes.Weekly:
                        dr["TypeIcon"] = "CalendarWeek.gif";
                        break;
                    case EvbeDex.Standards.Calendaring.RecurringRule.FrequencyTypes.Monthly:
                        dr["TypeIcon"] = "CalendarMonth.gif";
                        break;
                }

                dr["Subject"] = _event.Summary;

                // A fresh VCalendar is made per row only to call Adjust; each date is adjusted
                // with the bias the user's time zone gives for that date.
                EvbeDex.Standards.Calendaring.VCalendar cal = new EvbeDex.Standards.Calendaring.VCalendar();
                dr["DateStart"] = cal.Adjust(_event.DateStart, HelperClasses.UserInformation.GetUserTimeZoneBias(_event.DateStart.Date)).ToString();
                dr["DateEnd"] = cal.Adjust(_event.DateEnd, HelperClasses.UserInformation.GetUserTimeZoneBias(_event.DateEnd.Date)).ToString();

                dr["Location"] = _event.Location;
                // Every "MAILTO:" in the attendee and alarm lists is removed, leaving the rest of
                // each CSV unchanged.
                dr["AttendeeCSV"] = _event.AttendeeCsv.Replace("MAILTO:", "");
                dr["AlarmCSV"] = _event.AlarmCsv.Replace("MAILTO:", "");
                dr["RecurringFrequency"] = _event.RecurringFrequency;
                // The stored reminder span is negated for display, so a span of -15 minutes shows
                // as 15 minutes.
                dr["ReminderTimeSpan"] = _event.ReminderTimeSpan.Negate();

                dt.Rows.Add(dr);
            }
            return dt;
        }

        #endregion
        #region Buttonbar Event Handling
        /// <summary>
        /// Reloads the resource owner's calendar, removes each event whose UID is checked in the
        /// grid, saves the whole calendar back, then rebuilds the grid.
        /// </summary>
        private void btnDelete_Click(object sender, System.EventArgs e)
        {
            // Get the CalendarData via webservices which will grab everyone's event data as a stream once and have less overhead to convert into objects.
            ZallaLio.Config.Calendaring.CalendarData cData = HelperClasses.RemoteWrapper.GetCalendarEvents(Global.CurrentUser, Global.CurrentUser.domain, HelperClasses.Sharing.WebHelper.Current.ResourceOwnerUsername, "");

            foreach (string uid in HyperGrid1.CheckedRows)
                foreach (ZallaLio.Config.Calendaring.CalendarEventData eData in cData.Events)
                {
                    // After a removal the inner loop breaks at once, so enumeration never
                    // continues over the changed collection, and only the first event with that
                    // UID is removed per checked row.
                    if (eData.UID == uid)
                    {
                        cData.Events.Remove(eData);
                        break;
                    }
                }

            // Save the file since we updated it with the new user data
            HelperClasses.RemoteWrapper.UpdateCalendarEvents(Global.CurrentUser, Global.CurrentUser.domain, HelperClasses.Sharing.WebHelper.Current.ResourceOwnerUsername, "", cData);

            // calData is loaded lazily, so unless an earlier call in this request already cached
            // it, the rebuilt grid reads the calendar as saved.
            GenerateGrid();
        }
        #endregion
        #region Advanced Search Pane


        /// <summary>
        /// Keeps events that match both the category and the saved search text. Category "" keeps
        /// all, " " keeps only events with an empty Categories string, and any other value must
        /// equal, ignoring case, one comma-separated entry. An empty search string is contained in
        /// every string, so it passes every event that matches the category.
        /// </summary>
        private List<EvbeDex.Standards.Calendaring.Event> SearchEvents(List<EvbeDex.Standards.Calendaring.Event> events, string category)
        {
            string lowerSearch = SearchString.ToLowerInvariant();

            List<EvbeDex.Standards.Calendaring.Event> outEvents = new List<EvbeDex.Standards.Calendaring.Event>();

            foreach (EvbeDex.Standards.Calendaring.Event _event in events)
            {
                bool matchesCat = category.Length == 0 || category == " ";

                if (category == " " && _event.Categories.Length > 0)
                    continue;

                // Entries are compared as split, without trimming; once matchesCat is true, the
                // first entry ends the loop.
                foreach (string curCat in _event.Categories.Split(','))
                    if (matchesCat || String.Compare(curCat, category, true) == 0)
                    {
                        matchesCat = true;
                        break;
                    }


                if (!matchesCat)
                    continue;

                // SearchType 0 tests the subject, start date and end date; 1, 2 and 3 test one
                // field each. Dates are matched through their default lowercased string form, so
                // digits typed as a year match any event whose date text contains them.
                if (((SearchType == 1 || SearchType == 0) && _event.Summary.ToLowerInvariant().Contains(lowerSearch)) ||
                    ((SearchType == 2 || SearchType == 0) && _event.DateStart.Date.ToString().ToLowerInvariant().Contains(lowerSearch)) ||
                    ((SearchType == 3 || SearchType == 0) && _event.DateEnd.Date.ToString().ToLowerInvariant().Contains(lowerSearch)))
                    outEvents.Add(_event);
            }

            return outEvents;
        }

        /// <summary>
        /// Index 0 is "all categories", so only a later item counts as a choice; "no category" at
        /// index 1 yields " ".
        /// </summary>
        private bool GetCategorySettings(out string selectedCategory)
        {
            bool hasCategory = false;
            selectedCategory = "";
            if (lstCategories.SelectedIndex > 0)
            {
                hasCategory = true;
                selectedCategory = lstCategories.SelectedValue;
            }
            return hasCategory;
        }

        private void FillCategoriesListBox()
        {
            // The first two items are fixed: "" for all categories and " " for no category. The
            // user's categories follow in sorted order, with values trimmed and lowercased while
            // their text keeps its original form.
            string[] categories = HelperClasses.RemoteWrapper.GetUsersCategories(Global.CurrentUser, HelperClasses.Sharing.WebHelper.Current.GetResourceOwner().EmailAddress);
            lstCategories.Items.Clear();
            lstCategories.Items.Add(new ListItem(HelperClasses.GlobalStrings.AllCategories, ""));
            lstCategories.Items.Add(new ListItem(HelperClasses.GlobalStrings.NoCategory, " "));

            Array.Sort(categories);

            for (int x = 0; x < categories.Length; x++)
            {
                var categoryValue = categories[x].Trim().ToLowerInvariant();
                lstCategories.Items.Add(new ListItem(categories[x], categoryValue));
            }

            // A query category is trimmed and lowercased to match the item values, with " " kept
            // as is. ASP.NET list controls throw when SelectedValue names a missing item; the
            // catch swallows that and leaves the default selection. ClearSearchCat stores the
            // selected index.
            string qqStr = Request.QueryString["category"];
            string ncStr = Request.QueryString["nocategory"];

            try
            {
                if (qqStr != null)
                {
                    lstCategories.SelectedValue = qqStr == " " ? " " : qqStr.Trim().ToLowerInvariant();
                    ClearSearchCat = lstCategories.SelectedIndex;
                    ClearSearchType = 0;
                }
                else if (ncStr != null)
                {
                    lstCategories.SelectedValue = " ";
                    ClearSearchCat = lstCategories.SelectedIndex;
                    ClearSearchType = 0;
                }
            }
            catch
            {
                // Ok...let it go.
            }
        }

        /// <summary>
        /// The item order gives indexes 0 to 3, equal to the SearchType codes, so the saved type
        /// selects by index; an out-of-range stored value throws and falls back to the first item.
        /// </summary>
        private void PopulateSearchTypeDropdown()
        {
            ddSearchType.Items.Clear();
            ddSearchType.Items.Add(new ListItem(HelperClasses.GlobalStrings.AllFields, "Any"));
            ddSearchType.Items.Add(new ListItem(HelperClasses.GlobalStrings.Subject, "Subject"));
            ddSearchType.Items.Add(new ListItem(HelperClasses.GlobalStrings.StartDate, "DateStart"));
            ddSearchType.Items.Add(new ListItem(HelperClasses.GlobalStrings.EndTime, "DateEnd"));

            try
            {
                ddSearchType.SelectedIndex = SearchType;

            }
            catch
            {
                ddSearchType.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// The category parameter is appended only when a specific item is selected; " " for no
        /// category is URL-encoded as "+".
        /// </summary>
        private string GetReturnPathWithCategory()
        {
            string selectedCategory = "";
            bool hasCategory = GetCategorySettings(out selectedCategory);

            string retPath = PagePathAndQuery;
            if (hasCategory)
            {
                retPath += "&category=" + HttpUtility.UrlEncode(selectedCategory);
            }
            return retPath;

        }

        #endregion
        #region Search Event Handling
        private void btnGo_Click(Object sender, EventArgs e)
        {
            this.SearchString = txtSearchString.Text.Trim();

            // The dropdown values map to the SearchType codes in PopulateSearchTypeDropdown's item
            // order; anything else becomes 0, all fields.
            if (ddSearchType.SelectedValue == "Any")
                SearchType = 0;
            else if (ddSearchType.SelectedValue == "Subject")
                SearchType = 1;
            else if (ddSearchType.SelectedValue == "DateStart")
                SearchType = 2;
            else if (ddSearchType.SelectedValue == "DateEnd")
                SearchType = 3;
            else SearchType = 0;

            // A new search resets both the saved page and the pager to the first page, since the
            // old index may lie past the end of the new result.
            SavedPageNum = 0;
            HyperPager1.CurrentPageIndex = 0;

            GenerateGrid();
        }

        private void btnClear_Click(Object sender, EventArgs e)
        {
            // Clearing wipes the saved search through LoadSearch(true), then returns to the first
            // page before rebuilding.
            this.LoadSearch(true);

            SavedPageNum = 0;
            this.HyperPager1.CurrentPageIndex = 0;
            GenerateGrid();
        }
        #endregion


    }
}
