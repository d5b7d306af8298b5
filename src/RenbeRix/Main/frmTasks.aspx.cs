/*
 * Lists the tasks of the current user, or of a shared owner, in a sortable, paged grid that can be
 * filtered by text, category and status. Page_Load first calls LoadSearch, which reads filters
 * from the query string into session state. It then checks sharing rights, and on first load fills
 * the dropdowns and calls Populate. Populate fetches every task and parses each one as a calendar
 * item. It drops tasks that fail the current filters, builds a DataTable, sorts it, numbers the
 * rows and keeps one page for the grid. Filter, sort and page number live in session keys so they
 * survive postbacks, and each button, sort, paging and delete handler updates that state and calls
 * Populate again.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Globalization;

using ZallaLio.Config;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Misc;
using RenbeRix.HelperClasses.Users;
using EvbeDex.Standards.Calendaring;
using EvbeDex.Web;
using EvbeDex.Common;
using EvbeDex.Common.XSS;
using ZallaLio.RemoteInterface.Sharing;
using HyperControls = EvbeDex.HyperControls;

namespace RenbeRix.Main
{
    public class frmTasks : CustomPage
    {
        protected EvbeDex.Web.Controls.ButtonBarIcon NewTaskImageButton;
        protected EvbeDex.Web.Controls.ButtonBarEditIcon EditIcon;
        protected EvbeDex.Web.Controls.ButtonBarDeleteIcon DeleteIcon;
        protected EvbeDex.Web.Controls.ButtonBarIcon btnGridSetup;
        protected EvbeDex.Web.Controls.ButtonBarIcon btnOutlook;
        protected EvbeDex.Web.Controls.ButtonBarIcon btnShowHideSearchBar;
        protected Literal ShareLiteral;
        protected EvbeDex.Web.Controls.GlobalizedLabel lblSearch;
        protected TextBox txtSearchString;
        protected DropDownList ddStatus;
        protected DropDownList lstCategories;
        protected EvbeDex.Web.Controls.ButtonBarIcon btnGo;
        protected EvbeDex.Web.Controls.ButtonBarIcon btnClear;
        protected EvbeDex.Web.Controls.HyperContextMenu HyperContextMenu1;
        protected UpdatePanel UP1;
        protected HyperControls.HyperGrid HyperGrid1;
        protected UpdatePanel UpdatePanel2;
        protected HyperControls.HyperPager HyperPager1;
        protected UpdatePanel UpdatePanel3;
        protected Label CounterLabel;

        /// <summary>
        /// Filled by CheckSharing through VerifyAccess; m_access decides which buttons stay
        /// visible, and m_shared decides whether the categories list or the share notice is shown.
        /// </summary>
        private ShareAccess m_access;
        private bool m_shared;

        #region Properites

        /// <summary>
        /// A missing view-state entry reads as false, so this flag and the two below are false
        /// until something sets them.
        /// </summary>
        protected bool EditMode
        {
            get
            {
                object value = ViewState["__EditMode"];

                return value != null && (bool)value;
            }
            set { ViewState["__EditMode"] = value; }
        }

        protected bool InviteAttendees
        {
            get
            {
                object value = ViewState["__InviteAttendees"];

                return value != null && (bool)value;
            }
            set { ViewState["__InviteAttendees"] = value; }
        }

        protected bool RecurrenceRule
        {
            get
            {
                object value = ViewState["__Recurrence"];

                return value != null && (bool)value;
            }
            set { ViewState["__Recurrence"] = value; }
        }

        /// <summary>
        /// Carries the list's category, nocategory and statusType query values into the edit URL
        /// built in Populate, each URL-encoded and prefixed with '&amp;'. With only category=work
        /// present it yields "&amp;category=work".
        /// </summary>
        string AppendedQS
        {
            get
            {
                string cate = Request.QueryString["category"] == null ? "" : "&category=" + HttpUtility.UrlEncode(Request.QueryString["category"]);
                string ncate = Request.QueryString["nocategory"] == null ? "" : "&nocategory=" + HttpUtility.UrlEncode(Request.QueryString["nocategory"]);
                string stat = Request.QueryString["statusType"] == null ? "" : "&statusType=" + HttpUtility.UrlEncode(Request.QueryString["statusType"]);
                return cate + ncate + stat;
            }
        }

        /// <summary>
        /// Starts with '?' so it can follow a bare page name, as in Page_Load; Populate swaps the
        /// '?' for '&amp;' because its URL already has a query.
        /// </summary>
        public string AppendFriendlyName
        {
            get
            {
                string friendlyName = Request.QueryString["friendlyName"];

                if (friendlyName != null)
                    return "?friendlyName=" + HttpUtility.HtmlEncode(friendlyName);

                return "";
            }
        }
        #endregion
        #region 1] Session Stuff
        /// <summary>
        /// Session-backed filter state. Each getter returns a default when its key is absent, so a
        /// new session starts with no filters, sort "date desc" and page 0.
        /// </summary>
        private bool IsAllSearch
        {
            set
            {
                Session["LastTaskAllSearch"] = value;
            }
            get
            {
                if (Session["LastTaskAllSearch"] == null)
                    return false;

                return (bool)Session["LastTaskAllSearch"];
            }
        }
        private string SortString
        {
            set
            {
                Session["LastTaskSortString"] = value;

            }
            get
            {
                if (Session["LastTaskSortString"] == null)
                    return "date desc";
                return (string)Session["LastTaskSortString"];
            }
        }
        private string SearchString
        {
            set
            {
                Session["LastTaskSearchString"] = value;
            }
            get
            {
                if (Session["LastTaskSearchString"] == null)
                    return String.Empty;

                return (string)Session["LastTaskSearchString"];
            }
        }
        private string SearchCat
        {
            set
            {
                Session["LastTaskCatType"] = value;
            }
            get
            {
                if (Session["LastTaskCatType"] == null)
                    return String.Empty;

                return (string)Session["LastTaskCatType"];

            }
        }
        /// <summary>
        /// Holds the category dropdown index recorded when a category filter is applied on first
        /// load, and 0 otherwise; ClearSearchType does the same for the status dropdown.
        /// </summary>
        public int ClearSearchCat
        {
            set
            {
                Session["LastClearTaskCat"] = value;
            }
            get
            {
                if (Session["LastClearTaskCat"] == null)
                    return 0;

                return (int)Session["LastClearTaskCat"];
            }

        }
        private string SearchType
        {
            set
            {
                Session["LastTaskSearchType"] = value;
            }
            get
            {
                if (Session["LastTaskSearchType"] == null)
                    return String.Empty;

                return (string)Session["LastTaskSearchType"];
            }
        }
        public int ClearSearchType
        {
            set
            {
                Session["LastClearTaskType"] = value;
            }
            get
            {
                if (Session["LastClearTaskType"] == null)
                    return 0;

                return (int)Session["LastClearTaskType"];
            }

        }
        /// <summary>
        /// Zero-based page index that Populate uses in its row filter; it is reset to 0 whenever a
        /// new search is run.
        /// </summary>
        private int SavedPageNum
        {
            set
            {
                Session["LastTaskSavedPageNum"] = value;
            }
            get
            {
                if (Session["LastTaskSavedPageNum"] == null)
                    return 0;

                return (int)Session["LastTaskSavedPageNum"];
            }
        }

        #endregion

        /// <summary>
        /// Ten reminder offsets, from zero up to twelve hours.
        /// </summary>
        TimeSpan[] ReminderTSList = new TimeSpan[] { new TimeSpan(0, 0, 0), new TimeSpan(0, 15, 0), new TimeSpan(0, 30, 0), new TimeSpan(1, 0, 0),
                                                     new TimeSpan(2, 0, 0), new TimeSpan(3, 0, 0), new TimeSpan(4, 0, 0), new TimeSpan(5, 0, 0),
                                                     new TimeSpan(6, 0, 0), new TimeSpan(12, 0, 0)};

        /// <summary>
        /// Handlers are attached before base.OnInit so that they are in place for this request's
        /// load and postback events.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            this.Load += new EventHandler(Page_Load);
            // Search Buttons
            btnGo.Click += new EventHandler(btnGo_Click);
            btnClear.Click += new EventHandler(btnClear_Click);
            // Grid Events
            HyperGrid1.SortChanged += new HyperControls.HyperGrid.SortChangedEventHandler(HyperGrid1_SortChanged);
            base.OnInit(e);
        }

        /// <summary>
        /// The new sort is stored in session first, because Populate reads SortString both for the
        /// grid arrow and for sorting the table.
        /// </summary>
        void HyperGrid1_SortChanged(object sender, HyperControls.HyperGrid.SortChangedEventArgs args)
        {
            SortString = args.SortString;
            Populate();
        }

        #region Properties
        public string VR
        {
            get
            {
                return WebPath.VirtualAppPath;
            }
        }
        #endregion

        /// <summary>
        /// Determine if the ToDo's categories 'match' the selected category, since
        /// it can be a comma-delimited string. 
        /// </summary>
        /// <param name="todo">The ToDo to test</param>
        /// <param name="selectedCategory">The Selected Category from the dropdown</param>
        /// <returns>True - Yes, it's a match or No Category was passed 
        ///        (which is a string containing empty space)
        ///  False - No, it's not a match</returns>
        bool ToDoMatchesCategory(Todo todo, string selectedCategory)
        {
            try
            {
                // Both sides are compared trimmed and in lower case; Populate already lowers and
                // trims selectedCategory. For example, Categories "Work, Home" with "home"
                // selected matches on " Home" after trimming.
                string[] cats = todo.Categories.Split(',');
                foreach (string category in cats)
                {
                    if (selectedCategory == category.Trim().ToLowerInvariant())
                        return true;
                }
                return false;
            }
            catch { }
            // Reached only when splitting or comparing throws, for example when Categories is
            // missing, so such a task is kept rather than filtered out.
            return true;
        }

        /// <summary>
        /// Rebuilds the grid columns, loads every task, filters, sorts and pages them, and binds
        /// the result. Because the whole task list is fetched and filtered on each call, paging is
        /// done here on the DataTable, not by the data source.
        /// </summary>
        private void Populate()
        {
            int MaxItems = RenbeRix.HelperClasses.Paging.Constants.User_MaxItemsOnPage;

            ShowGridFooter = true;

            HyperGrid1.Columns.Clear();

            string editquery = "popup=true&";
            EditIcon.NavigateTarget = "doubleclick";

            HyperGrid1.SortString = SortString;
            HyperGrid1.SortDownImg = SkinImages + "Misc/down.gif";
            HyperGrid1.SortUpImg = SkinImages + "Misc/up.gif";

            // Row URL template in which {0} is replaced by the row's id column, opening
            // frmTask.aspx in popup edit mode with the friendly name and list filters kept.
            HyperControls.HGUrlColumn rowClick = new HyperControls.HGUrlColumn("id", WebPath.VirtualAppPath + WebHelper.Current.AddSharingQuery("Main/frmTask.aspx?" + editquery + "edit={0}" + AppendFriendlyName.Replace("?", "&") + AppendedQS));

            HyperGrid1.Columns.Add(rowClick);

            HyperGrid1.DoubleClickUrlColumn = rowClick;

            // The checkbox column is keyed on id (the task UID), which is what DeleteIcon_Click
            // reads back from CheckedRows.
            HyperGrid1.Columns.Add(new HyperControls.HGCheckBoxColumn("id"));

            foreach (HyperControls.HGDataColumn column in RenbeRix.HelperClasses.GridColumn.GridColumnFactory.Tasks.GenerateColumns())
            {
                HyperGrid1.Columns.Add(column);
            }

            HyperGrid1.DeleteKeyCallback = DeleteIcon.GetJavascriptCommand();

            HyperPager1.HyperGridControl = HyperGrid1.ClientID;
            // Restores the page from session so that a re-render stays on the page the user was
            // viewing.
            HyperPager1.CurrentPageIndex = SavedPageNum;

            HyperGrid1.DoubleClickCallback = "DoubleClick";

            // Get the Task Events
            EvbeDex.ZallaLio.MailStore.TaskData tdata = RemoteWrapper.GetTasks(Global.CurrentUser, Global.CurrentUser.domain, WebHelper.Current.ResourceOwnerUsername, "");
            
            // Define our table columns
            DataTable table = newTable();
            DataRow row;

            // Get the number of days here
            int UpcomingDays = 3;

            // Filters are normalised once per call; for the single-space No Category marker,
            // CurrentSearchCat trims to an empty string, so only the no-category test below
            // applies.
            string CurrentSearchString = SearchString.ToLowerInvariant().Trim();
            string CurrentSearchCat = SearchCat.ToLowerInvariant().Trim();
            bool CurrentSearchCatIsThereNoCategory = (SearchCat == " ");

            DateTime TodaysDateTime = UserInformation.GetUsersLocalTime();

            for (int i = 0; i < tdata.Events.Count; i++)
            {
                EvbeDex.ZallaLio.MailStore.TaskEventData data = tdata.Events[i];
                VCalendar cal = VCalendar.Parse(data.Data);

                Todo todo = cal.TodoList[0];

                if (todo == null)
                    continue;

                // With No Category selected, only tasks whose Categories string is empty are kept.
                if (CurrentSearchCatIsThereNoCategory && todo.Categories.Length > 0)
                    continue;

                if (!CurrentSearchCatIsThereNoCategory && CurrentSearchCat.Length > 0
                        && !ToDoMatchesCategory(todo, CurrentSearchCat))
                    continue;

                // Text search is a case-insensitive substring match on the summary only.
                if (CurrentSearchString.Length > 0 && !todo.Summary.ToLowerInvariant().Contains(CurrentSearchString))
                    continue;

                // A task counts as completed when it is at 100 percent or has status Completed;
                // the Incomplete test below is the exact complement.
                if (SearchType == "Completed" && todo.PercentComplete != 100
                    && todo.Status != EvbeDex.Standards.Calendaring.EventStatus.Completed)
                    continue;

                if (SearchType == "Incomplete" && (todo.PercentComplete == 100
                    || todo.Status == EvbeDex.Standards.Calendaring.EventStatus.Completed))
                    continue;

                // Upcoming keeps tasks due from today up to UpcomingDays ahead. Due.Date is
                // midnight, while TodaysDateTime includes the time of day. The lower bound uses
                // the start of today, so a task due today is kept, and one due on day +3 is kept.
                if (SearchType == "Upcoming" && ((todo.Due.Date > TodaysDateTime.AddDays(UpcomingDays)) || (todo.Due.Date < TodaysDateTime.Date)))
                    continue;

                row = table.NewRow();

                row["subject"] = todo.Summary;
                // Due and start dates are shifted by the user's time zone bias for that date
                // before they are stored for display and sorting.
                row["date"] = cal.Adjust(todo.Due, UserInformation.GetUserTimeZoneBias(todo.Due.Date));
                row["startdate"] = cal.Adjust(todo.DateStart, UserInformation.GetUserTimeZoneBias(todo.DateStart.Date));

                if (todo.AlarmList.Count == 0)
                    row["reminder"] = TimeSpan.Zero;
                else
                {
                    // Each alarm overwrites the column, so when a task has several alarms the last
                    // one's offset remains. Negating turns a trigger of minus 15 minutes into a
                    // positive 15 minutes.
                    foreach (EvbeDex.Standards.Calendaring.Alarm alarm in todo.AlarmList)
                        row["reminder"] = alarm.Trigger.Relative.Negate();
                }

                // Our status
                string status = string.Empty;

                // Statuses not listed here leave the column as an empty string.
                switch (todo.Status)
                {
                    case EvbeDex.Standards.Calendaring.EventStatus.NotStarted:
                        {
                            status = GlobalStrings.NeedsAction;
                            break;
                        }
                    case EvbeDex.Standards.Calendaring.EventStatus.InProgress:
                        {
                            status = GlobalStrings.InProcess;
                            break;
                        }
                    case EvbeDex.Standards.Calendaring.EventStatus.Completed:
                        {
                            status = GlobalStrings.Completed;
                            break;
                        }
                    case EvbeDex.Standards.Calendaring.EventStatus.Cancelled:
                        {
                            status = GlobalStrings.Canceled;
                            break;
                        }
                }

                row["status"] = status;

                // Prepare the percent complete...
                string percentString = string.Format("{0:d3}", todo.PercentComplete);

                // A 1x1 transparent image keeps the progress-bar cells from collapsing when they
                // are empty.
                string spacer = "<img class=\"TaskProgressBar\" src=\"" + WebPath.VirtualAppPath + "s.gif\" width=\"1\" height=\"1\">";

                // The numeric percentage is stored separately so that sorting on it is numeric,
                // while the percent column holds the HTML bar.
                row["percentnum"] = todo.PercentComplete;

                // At 0 percent only the empty cell is drawn, and at 100 only the filled cell.
                // Otherwise the filled cell gets a width from the three-digit string, for example
                // 45 gives width="045%".
                if (todo.PercentComplete == 0)
                {
                    string percentBar = string.Format(
                            "<table class=\"TaskProgressBar\">" +
                                "<tr>" +
                                    "<td>{2}</td>" +
                                "</tr>" +
                            "</table>", percentString, spacer, spacer);

                    row["percent"] = percentBar;
                }
                else if (todo.PercentComplete == 100)
                {
                    string percentBar = string.Format(
                            "<table class=\"TaskProgressBar\">" +
                                "<tr>" +
                                    "<td class=\"TaskProgressBar\">{1}</td>" +
                                "</tr>" +
                            "</table>", percentString, spacer, spacer);

                    row["percent"] = percentBar;
                }
                else
                {
                    string percentBar = string.Format(
                        "<table class=\"TaskProgressBar\">" +
                            "<tr>" +
                                "<td class=\"TaskProgressBar\" width=\"{0}%\">{1}</td>" +
                                "<td>{2}</td>" +
                            "</tr>" +
                        "</table>", percentString, spacer, spacer);

                    row["percent"] = percentBar;
                }

                row["priority"] = todo.Priority;
                row["id"] = todo.UID;
                row["Account"] = WebHelper.Current.ResourceOwnerUsername;

                table.Rows.Add(row);
            }

            // The total count is taken before paging so the pager can work out how many pages
            // exist.
            HyperPager1.SetupPageLimits(MaxItems, table.Rows.Count); // Must be called to refresh and use currently cached page amount

            CounterLabel.Text = string.Format(RenbeRix.HelperClasses.Strings.Main.frmTasks.TaskCount, table.Rows.Count);

            // ToTable copies the rows in sorted order into a new table, so the rowNum values
            // assigned next follow the current sort.
            table.DefaultView.Sort = SortString;

            table = table.DefaultView.ToTable("newTable");

            for (int i = 0; i < table.Rows.Count; i++)
                table.Rows[i]["rowNum"] = i;

            // Keeps one page of rows. With SavedPageNum 2 and MaxItems 25, the filter is rowNum >=
            // 50 AND rowNum < 75.
            table.DefaultView.RowFilter = "rowNum >= " + (SavedPageNum * MaxItems).ToString() + " AND rowNum < " + ((SavedPageNum + 1) * MaxItems).ToString();

            HyperGrid1.DataSource = table;
            HyperGrid1.DataBind();
        }

        /// <summary>
        /// Column names must match those used by Populate and the grid column definitions. The
        /// typed columns (dates, reminder, percentnum, priority, rowNum) make sorting and the
        /// rowNum range filter compare values rather than text.
        /// </summary>
        private DataTable newTable()
        {
            DataTable table = new DataTable("Tasks");

            //make the columns
            table.Columns.Add("subject");
            table.Columns.Add("date", System.Type.GetType("System.DateTime"));
            table.Columns.Add("datestring");
            table.Columns.Add("startdate", System.Type.GetType("System.DateTime"));
            table.Columns.Add("startdatestring");
            table.Columns.Add("reminder", System.Type.GetType("System.TimeSpan"));
            table.Columns.Add("id");
            table.Columns.Add("percent");
            table.Columns.Add("percentnum", System.Type.GetType("System.Int32"));
            table.Columns.Add("status");
            table.Columns.Add("priority", System.Type.GetType("System.Int32"));
            table.Columns.Add("url");
            table.Columns.Add("deleteLink");
            table.Columns.Add("rowNum", System.Type.GetType("System.Int32"));
            table.Columns.Add("Account");

            return table;
        }

        void SetPageItems()
        {
            if (Request.QueryString["dt"] != null && Request.QueryString["dt"] != "")
            {
                try
                {
                    //parse date
                    DateTime returnTime = DateTime.Parse(Request.QueryString["dt"], CultureInfo.InvariantCulture);
                    DateTime localTime = DateTime.Now;

                    DateTime date = returnTime.Add(localTime.TimeOfDay);

                    DateTime gmTime = date.ToUniversalTime();
                    gmTime = gmTime.Add(UserInformation.GetUserTimeZoneBias(gmTime));
                }
                catch
                {
                }
            }
            else
            {
                DateTime gmTime = DateTime.UtcNow.Add(UserInformation.GetUserTimeZoneBias(DateTime.UtcNow));
            }

            // Load the status dropdown box
            ddStatus.Items.Add(new ListItem(GlobalStrings.AllStatuses, ""));
            // These values are the exact strings that Populate compares SearchType against; the
            // empty value means all statuses.
            ddStatus.Items.Add(new ListItem(RenbeRix.HelperClasses.Strings.Main.frmTasks.Upcoming, "Upcoming"));
            ddStatus.Items.Add(new ListItem(RenbeRix.HelperClasses.Strings.Main.frmTasks.Completed, "Completed"));
            ddStatus.Items.Add(new ListItem(RenbeRix.HelperClasses.Strings.Main.frmTasks.Incomplete, "Incomplete"));

            try
            {
                // Setting SelectedValue to a value the list lacks throws, so the catch falls back
                // to all statuses. When the status came from the query string, its dropdown index
                // is recorded and the category index is reset.
                if (SearchType.Length > 0)
                {
                    ddStatus.SelectedValue = SearchType;

                    if (Request.QueryString["statusType"] != null)
                    {
                        ClearSearchCat = 0;
                        ClearSearchType = ddStatus.SelectedIndex;
                    }
                }
                else
                    ddStatus.SelectedValue = "";
            }
            catch
            {
                ddStatus.SelectedValue = "";
            }
        }

        /// <summary>
        /// Returns false, after setting ResultFailure to the error message, when access cannot be
        /// verified; Page_Load then stops before any grid setup.
        /// </summary>
        private bool CheckSharing()
        {
            try
            {
                WebHelper.Current.VerifyAccess(SharingItem.Tasks, string.Empty, out m_shared, out m_access);
            }
            catch(Exception ex)
            {
                ResultFailure = ex.Message;
                return false;
            }

            // Read-only access removes deletion and relabels the edit button as view.
            if (m_access == ShareAccess.Read)
            {
                DeleteIcon.Visible = false;
                EditIcon.ResourceIDGlobal = "ButtonBar_View";
            }

            // For a shared resource, the categories list is hidden and a notice naming the owner
            // and access level is shown. Otherwise the list is filled from the current user's own
            // categories, on first load only, because view state keeps it afterwards.
            if (m_shared)
            {
                lstCategories.Visible = false;

                ShowShareInfo = true;
                ShareLiteral.Text = String.Format(GlobalStrings.SharedResource, WebHelper.Current.ResourceOwnerUsername, GlobalString("@Sharing" + m_access.ToString()));
            }
            else
            {
                ShowShareInfo = false;

                if (!IsPostBack)
                    FillCategoriesListBox();
            }

            // Creating tasks is allowed when the tasks are the user's own, or when the share
            // grants at least Full; this relies on ShareAccess ordering lower values as weaker.
            if (m_shared && m_access < ShareAccess.Full)
                NewTaskImageButton.Visible = false;

            return true;
        }

        /// <summary>
        /// Order matters here: LoadSearch must run before CheckSharing, because
        /// FillCategoriesListBox (called from CheckSharing) selects the entry from SearchCat, and
        /// SetPageItems selects the status from SearchType.
        /// </summary>
        void Page_Load(object sender, EventArgs e)
        {
            btnGridSetup.ClientSideScriptOnClick = "ShowColumnSelector(); return false;";

            //if we have been given a friendly name, override our translation
            string friendlyName = Request.QueryString["friendlyName"];

            //We will have a friendlyName if we ask for anything specific, if not, show 'My Tasks' page title
            if (friendlyName != null)
                Title = HttpUtility.HtmlDecode(friendlyName);
            else
                Title = GlobalStrings.MyTasks;

            // Hook up the 'enter' key
            txtSearchString.Attributes.Add("OnKeyPress", "return EnterHandler(event, function(){" + ClientScript.GetPostBackEventReference(btnGo, "") + "});");
            // Pressing Enter in any of the three search inputs runs the same postback as clicking
            // btnGo.
            lstCategories.Attributes.Add("OnKeyPress", "return EnterHandler(event, function(){" + ClientScript.GetPostBackEventReference(btnGo, "") + "});");
            ddStatus.Attributes.Add("OnKeyPress", "return EnterHandler(event, function(){" + ClientScript.GetPostBackEventReference(btnGo, "") + "});");

            if (!IsPostBack)
                LoadSearch();

            // When sharing verification fails, the rest of the page setup is skipped.
            if (!CheckSharing())
                return;

            //set up hypermenu                  
            HyperContextMenu1.CreateHyperMenu(HyperGrid1, null, new object[] { EditIcon, DeleteIcon });

            bool sharedTasks = RemoteWrapper.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.domain).sharedTasks;

            SetupOutlookButton();

            if (!IsPostBack)
            {
                txtSearchString.Text = SearchString;

                SetPageItems();

                Populate();
            }

            string newTaskQS = WebHelper.Current.AddSharingQuery("frmTask.aspx" + AppendFriendlyName);

            string clientClickNewTask = "OpenNewMessage('" + newTaskQS + "&popup=true', 600, 500);";
            NewTaskImageButton.ClientSideScriptOnClick = clientClickNewTask;

            // These postbacks are recognised by the rendered client ids of the update panel and
            // the Go button, so those ids must match the page's control tree.
            if (Request.Form["__EVENTTARGET"] == "ctl00_MPH_UP1")
                Populate();

            if (Request.Form["__EVENTTARGET"] == "ctl00_SPH_btnGo")
                btnGo_Click(null, null);
        }

        /// <summary>
        /// Shows the button only when domain task sharing is on and the licence has enterprise
        /// functionality, then builds its client-side call.
        /// </summary>
        private void SetupOutlookButton()
        {
            bool sharedTasks = UserCache.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.domain).sharedTasks;

            //on outlook button
            bool outlook = sharedTasks; // outlook supports sharing now...

            //outlook
            if (!outlook || !RenbeRix.HelperClasses.LicensingHelper.Details.HasEnterpriseFunctionality)
                btnOutlook.Visible = false;


            //outlook link
            string host = "";
            string userEmail = Request.QueryString["user"];

            ShareConnectorData conData = WebHelper.Current.GetUsersShareConnector(Global.CurrentUser, SharingItem.Tasks, "Tasks_");

            // A shared resource without a share connector gets no button, and setup stops here.
            if (conData == null)
            {
                if (WebHelper.Current.IsSharedResource)
                {
                    btnOutlook.Visible = false;
                    return;
                }
            }

            // Without a "user" query value the label is the My Tasks text; otherwise it comes from
            // the connector, or is empty when there is none.
            string friendlyName = ((userEmail == null) || (userEmail == "")) ? GlobalStrings.MyTasks : ((conData == null) ? "" : conData.FriendlyName);
            // Every argument is passed through SanitizeForScript because each one is placed inside
            // a quoted JavaScript string.
            btnOutlook.ClientSideScriptOnClick = String.Format("javascript: OpenPopup('{0}','{1}','{2}')", XSSHelper.SanitizeForScript(host), XSSHelper.SanitizeForScript(WebHelper.Current.ResourceOwnerUsername), XSSHelper.SanitizeForScript(friendlyName));
        }

        /// <summary>
        /// Clearing all and then re-running LoadSearch means that a filter still present in the
        /// query string is applied again. For example, with statusType=Completed in the URL,
        /// SearchType becomes "Completed" again after the clear.
        /// </summary>
        private void LoadSearch(bool clearAll)
        {
            if (clearAll)
            {
                SearchString = "";
                SearchCat = "";
                SearchType = "";
            }

            LoadSearch();
        }

        /// <summary>
        /// Checks statusType, then category, then nocategory. The first one whose value differs
        /// from the stored filter replaces all filters with that single value and returns at once.
        /// When a query filter matches what is stored and other filters are also set, the search
        /// row is shown.
        /// </summary>
        private void LoadSearch()
        {
            //if type is different from type then change variable, load new, and return
            if (Request.QueryString["statusType"] != null
                && Request.QueryString["statusType"].ToLowerInvariant() != SearchType.ToLowerInvariant())
            {
                SearchString = "";
                SearchCat = "";
                IsAllSearch = false;

                // The raw query text is stored; SetPageItems then selects it in the dropdown and
                // falls back to all statuses if it is not one of the listed values.
                SearchType = Request.QueryString["statusType"].ToString();
                return;
            }
            else if (Request.QueryString["statusType"] != null && SearchString.Length > 0 ||
                     Request.QueryString["statusType"] != null && SearchCat.Length > 0)
                ShowSearchRow = true;

            //if the contact is different from type then change variable, load new, and return
            if (Request.QueryString["category"] != null
                && Request.QueryString["category"].ToLowerInvariant() != SearchCat.ToLowerInvariant())
            {
                SearchString = "";
                SearchType = "";
                IsAllSearch = false;

                SearchCat = Request.QueryString["category"].ToString();
                return;
            }
            else if (Request.QueryString["category"] != null && SearchString.Length > 0 ||
                     Request.QueryString["category"] != null && SearchType.Length > 0)
                ShowSearchRow = true;

            //if the contact is different from type then change variable, load new, and return
            if (Request.QueryString["nocategory"] != null 
                && SearchCat != " ")
            {
                SearchString = "";
                SearchType = "";
                IsAllSearch = false;

                // A single space marks No Category; it matches the value of the No Category item
                // in FillCategoriesListBox and the test in Populate.
                SearchCat = " "; // my code for No Category
                return;
            }
            else if (Request.QueryString["nocategory"] != null && SearchString.Length > 0 ||
                     Request.QueryString["nocategory"] != null && SearchType.Length > 0)
                ShowSearchRow = true;

            //if the search session is a not all contacts option, then clear out everything
            if (Request.QueryString["statusType"] == null 
                && Request.QueryString["category"] == null
                && Request.QueryString["nocategory"] == null)
            {
                //if we're switching from one type to the all contacts, wipe out our values
                if (!IsAllSearch)
                {
                    // Moving from a filtered view to the plain list clears all filters once.
                    // IsAllSearch then stays true, so later visits keep the user's own search and
                    // show the search row.
                    SearchString = "";
                    SearchType = "";
                    SearchCat = "";
                    IsAllSearch = true;
                }//if we're already on all contacts and we have a value in the search, show the search
                else
                    if (SearchString != "" || SearchType != ""  || SearchCat != "")
                        ShowSearchRow = true;

                // Neither dropdown index comes from the query string in the plain list.
                ClearSearchCat = 0;
                ClearSearchType = 0;
            }
        }

        /// <summary>
        /// Fill the category box with all the categories
        /// </summary>
        private void FillCategoriesListBox()
        {
            // Categories are read for the signed-in user's own address, not for a shared owner.
            String[] list = RemoteWrapper.GetUsersCategories(Global.CurrentUser, Global.CurrentUser.EmailAddress);
            lstCategories.Items.Clear();

            lstCategories.Items.Add(new ListItem(GlobalStrings.AllCategories, ""));
            // The first two items have the values "" (all categories) and " " (no category).
            lstCategories.Items.Add(new ListItem(GlobalStrings.NoCategory, " "));

            Array.Sort<String>(list);
            
            string currValue;
            for (int i = 0; i < list.Length; i++)
            {
                // Item values are trimmed and lower-cased to match the form Populate compares
                // against, while the display text keeps the original spelling.
                currValue = list[i].Trim().ToLowerInvariant();
                lstCategories.Items.Add(new ListItem(list[i], currValue));
            }

            //now, find out which one to select
            string selectedValue = SearchCat;
            if (selectedValue != null && selectedValue != String.Empty)
            {
                try
                {
                    // The catch ignores a saved category that no longer exists, leaving the
                    // default selection.
                    lstCategories.SelectedValue = (selectedValue == " ") ? " " : selectedValue.Trim().ToLowerInvariant();
                    ClearSearchCat = lstCategories.SelectedIndex;
                    ClearSearchType = 0;
                }
                catch { }
            }
        }

        private void DeleteTask(string UID)
        {
            VCalendar cal = null;
            Todo todo = null;

            // Get the Task Events
            EvbeDex.ZallaLio.MailStore.TaskData tdata = RemoteWrapper.GetTasks(Global.CurrentUser, Global.CurrentUser.domain, WebHelper.Current.ResourceOwnerUsername, "");

            foreach (EvbeDex.ZallaLio.MailStore.TaskEventData taskData in tdata.Events)
            {
                if (taskData.UID == UID)
                {
                    cal = VCalendar.Parse(taskData.Data);
                    todo = cal.TodoList[0];

                    if (todo == null)
                        break;

                    // The loop ends right after the removal and the update, so the enumeration
                    // does not continue over the changed collection.
                    tdata.Events.Remove(taskData);
                    RemoteWrapper.UpdateTasks(Global.CurrentUser, Global.CurrentUser.domain, WebHelper.Current.ResourceOwnerUsername, "", tdata);

                    break;
                }
            }
        }

        #region Grid Stuff
        /// <summary>
        /// Each checked row is deleted separately; because of this, every delete fetches and writes
        /// the whole task list once.
        /// </summary>
        protected void DeleteIcon_Click(object sender, EventArgs e)
        {
            foreach (string UID in HyperGrid1.CheckedRows)
            {
                DeleteTask(UID);
            }
            Populate();
        }

        /// <summary>
        /// Stores the pager's page in session before repopulating, because Populate reads the page
        /// from SavedPageNum.
        /// </summary>
        protected void HyperGrid1_RegenerateGrid(object sender, EventArgs args)
        {
            SavedPageNum = HyperPager1.CurrentPageIndex;
            Populate();
        }
        #endregion

        #region Buttons

        /// <summary>
        /// Copies the form inputs into session, then starts the results again at the first page.
        /// </summary>
        void btnGo_Click(object sender, EventArgs e)
        {
            SearchString = txtSearchString.Text.Trim();
            SearchType = ddStatus.SelectedValue;
            SearchCat = lstCategories.SelectedValue;

            SavedPageNum = 0;
            HyperPager1.CurrentPageIndex = 0;
            Populate();
        }

        void btnClear_Click(object sender, EventArgs e)
        {
            // Passing true clears the session filters, but filters given in the query string are
            // applied again; the page returns to the first page.
            LoadSearch(true);

            SavedPageNum = 0;
            HyperPager1.CurrentPageIndex = 0;
            Populate();

        }
        #endregion
    }
}
