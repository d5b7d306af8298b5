/*
 * An ASP.NET page lists event hooks at one of three scopes (system, domain or user), chosen from
 * the "level" query value and the caller's rights. OnInit picks the active grid and wires the
 * search, sort, refresh and delete events. Page_Load builds the add link and fills the grid on
 * first load. GenerateGrid is the single rebuild path: it fetches the hooks for the scope, filters
 * them by category, group and the session-held search text, and binds a DataTable sorted by the
 * session-held sort string. Each handler updates session state or deletes hooks, then calls
 * GenerateGrid again.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using ZallaLio.RemoteInterface.DataClasses;
using EvbeDex.Events;
using EvbeDex.HyperControls;
using EvbeDex.Web.WebControls;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Logs;
using RenbeRix.UserControls;
using Strings = RenbeRix.HelperClasses.Strings.Main.Alerts.frmAlerts;

namespace RenbeRix.Main.Alerts
{
    public class frmAlerts : CustomPage
    {
        #region Fields

        /// <summary>
        /// Events keyed by number, loaded once per page instance on the first GetEvent call and
        /// reused for every hook after that.
        /// </summary>
        private Dictionary<int, Event> _list;
        /// <summary>
        /// HyperGrid1 at system level, HyperGrid3 otherwise; all sorting, binding and checked-row
        /// reads go through this reference.
        /// </summary>
        private HyperGrid activeGrid;

        /// <summary>
        /// Set only in OnInit. The query value cannot equal both "domain" and "system", so at most
        /// one flag is true; when neither is true, the page works at user level.
        /// </summary>
        private bool domainLevel;
        private bool systemLevel;

        protected MenuBar menuAlerts;
        protected MenuItem btnAdd;
        protected MenuItem btnEdit;
        protected MenuItem btnDelete;
        protected MenuItem btnRefresh;
        protected MenuContext contextMenuAlerts;
        protected SearchBar SearchBar;
        protected HtmlGenericControl servergrids;
        protected UpdatePanel up1;
        protected UpdatePanel UpdatePanel2;
        protected HyperGrid HyperGrid1;
        protected HtmlGenericControl usergrid;
        protected UpdatePanel UpdatePanel1;
        protected HyperGrid HyperGrid3;

        #endregion

        #region Properties

        /// <summary>
        /// Kept in session so the search survives postbacks; a missing value reads as empty, which
        /// turns the search filter off.
        /// </summary>
        private string SearchString
        {
            get { return (Session["LastEventAlertsStrSearchString"] == null) ? string.Empty : (string)Session["LastEventAlertsStrSearchString"]; }
            set { Session["LastEventAlertsStrSearchString"] = value; }
        }

        /// <summary>
        /// Reads as 0 when the session holds no value.
        /// </summary>
        private int PageNum
        {
            get { return (int)(Session["EventAlertsUsersPageNum"] ?? 0); }
            set { Session["EventAlertsUsersPageNum"] = value; }
        }

        /// <summary>
        /// The same string goes to the grid and to DataView.Sort, so it must be a valid sort
        /// expression such as "Status desc"; it defaults to "Name asc".
        /// </summary>
        private string SortString
        {
            get { return (Session["LastEventsSortString"] == null) ? "Name asc" : (string)Session["LastEventsSortString"]; }
            set { Session["LastEventsSortString"] = value; }
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// Domain level also needs the domain-admin flag, and system level needs a logged-in admin.
        /// The grid must be chosen before its SortChanged handler is attached, and all handlers are
        /// attached before base.OnInit runs.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            domainLevel = Request.QueryString["level"] == "domain" && Global.CurrentUser.SecurityFlags.IsDomainAdmin;
            systemLevel = (Request.QueryString["level"] == "system" && Global.CurrentAdmin != null);

            if (systemLevel)
                activeGrid = HyperGrid1;
            else
                activeGrid = HyperGrid3;

            activeGrid.SortChanged += activeGrid_SortChanged;
            SearchBar.DoSearch += btnGo_Click;
            SearchBar.ClearSearch += btnClear_Click;
            btnDelete.Click += btnDelete_Click;
            btnRefresh.Click += btnRefresh_Click;

            base.OnInit(e);
        }

        #endregion

        protected void Page_Load(object sender, EventArgs e)
        {
            // Binds the right-click menu to whichever grid is active, with the edit and delete
            // items.
            contextMenuAlerts.CreateContext(activeGrid, null, btnEdit, btnDelete);

            Title = GlobalStrings.Events;

            // Shown only on a first load that arrives with cannotedit=true.
            if (!IsPostBack && Request["cannotedit"] == "true")
                ResultFailure = Strings.Error_CannotModifyBuiltInEvents;

            // Outside system level, the edit and delete buttons target HyperGrid3, the server
            // grids are hidden and the user grid is shown.
            if (!systemLevel)
            {
                btnEdit.HyperGridID = "HyperGrid3";
                btnDelete.HyperGridID = "HyperGrid3";
                servergrids.Style["display"] = "none";
                usergrid.Style["display"] = "";
            }

            // Example: domain level with bygroup "A B" gives "?level=domain&bygroup=A+B", because
            // UrlEncode turns the space into "+". The add link is then
            // "frmAlert.aspx?level=domain&bygroup=A+B".
            var qs = "?level=user";

            if (domainLevel)
                qs = "?level=domain";
            else if (systemLevel)
                qs = "?level=system";

            if (!string.IsNullOrEmpty(Request.QueryString["bygroup"]))
                qs += "&bygroup=" + HttpUtility.UrlEncode(Request.QueryString["bygroup"]);

            btnAdd.NavigateUrl = "frmAlert.aspx" + qs;

            if (Global.CurrentAdmin == null && domainLevel && !Global.CurrentUser.SecurityFlags.IsDomainAdmin)
            {
                Response.Redirect(EvbeDex.Web.WebPath.VirtualAppPath + "Logout.aspx");
                return;
            }

            // The grid is filled only on the first load; on postbacks the event handlers rebuild
            // it themselves.
            if (!IsPostBack)
            {
                SearchBar.TextBox.Text = SearchString;
                GenerateGrid();
            }
        }

        /// <summary>
        /// The owner key decides the scope: "" for system, the user's domain for domain, and the
        /// user's email address for user.
        /// </summary>
        private List<EventHook> GetHooks()
        {
            if (systemLevel)
                return RemoteWrapper.GetEventHooksByOwner(Global.CurrentUser, "");
            if (domainLevel)
                return RemoteWrapper.GetEventHooksByOwner(Global.CurrentUser, Global.CurrentUser.Domain);
            return RemoteWrapper.GetEventHooksByOwner(Global.CurrentUser, Global.CurrentUser.EmailAddress);
        }

        /// <summary>
        /// An unknown number yields a blank Event with empty resource ids instead of null, so
        /// callers can read its fields without a check.
        /// </summary>
        private Event GetEvent(int eventNum)
        {
            if (_list == null)
            {
                _list = RemoteWrapper.GetEventList(Global.CurrentUser);
            }
            if (!_list.ContainsKey(eventNum))
                return new Event("", "", "", "", EventRequirements.None);

            return _list[eventNum];
        }

        #region Button Handlers

        /// <summary>
        /// A guid not found among the current scope's hooks is silently ignored. A built-in hook
        /// sets the error and skips only that guid, so the delete loop goes on with the rest.
        /// </summary>
        private void DeleteHook(string guid)
        {
            var hook = GetHooks().FirstOrDefault(p => p.Guid == guid);
            if (hook == null)
                return;

            if (hook.EventGroup.EqualsInvariant("@DefaultEventGroupStatic"))
            {
                ResultFailure = Strings.Error_CannotModifyBuiltInEvents;
                return;
            }

            // The hook is fetched before removal so its name can still be logged. User-level
            // deletions are not logged.
            var eventHook = RemoteWrapper.GetEventHookByGuid(Global.CurrentUser, guid);
            RemoteWrapper.RemoveEventHook(Global.CurrentUser, guid);

            if (systemLevel)
                AdministrativeLog.Instance.Log(string.Format("System event '{0}' deleted by '{1}'", eventHook.Name, Global.CurrentAdmin));
            else if (domainLevel)
                AdministrativeLog.Instance.Log(string.Format("Domain event '{0}' deleted on domain '{1}' by '{2}'", eventHook.Name, Global.CurrentUser.Domain, Global.CurrentUser.EmailAddress));
        }

        protected void btnRefresh_Click(object sender, EventArgs e)
        {
            GenerateGrid();

        }

        #endregion

        #region Populating grid
        /// <summary>
        /// Columns are cleared and added again on each call, so repeated rebuilds do not stack
        /// duplicate columns.
        /// </summary>
        private void GenerateGrid()
        {
            ShowGridFooter = true;

            activeGrid.SortString = SortString;

            activeGrid.Columns.Clear();

            activeGrid.Columns.Add(new HGCheckBoxColumn("Guid"));
            activeGrid.AddColumn(new HGDataColumn("Name", GlobalStrings.Name) { HtmlEncode = true }).EnableSorting("Name asc", "Name desc");
            activeGrid.AddColumn(new HGDataColumn("Status", GlobalStrings.Status)).EnableSorting("Status asc", "Status desc");
            activeGrid.AddColumn(new HGDataColumn("EventCategory", GlobalStrings.EventCategory)).EnableSorting("EventCategory asc", "EventCategory desc");
            activeGrid.AddColumn(new HGDataColumn("EventType", GlobalStrings.EventType)).EnableSorting("EventType asc", "EventType desc");
            activeGrid.AddColumn(new HGDataColumn("Conditions", GlobalStrings.Conditions)).DashOnEmpty = true;
            activeGrid.AddColumn(new HGDataColumn("Actions", GlobalStrings.Actions)).DashOnEmpty = true;

            // Pressing the delete key in the grid runs the delete button's script.
            activeGrid.DeleteKeyCallback = btnDelete.GetDeleteScriptName();

            string category = Request.QueryString["bycat"];
            bool byCategory = !string.IsNullOrEmpty(category);

            string group = Request.QueryString["bygroup"];
            bool byGroup = !string.IsNullOrEmpty(group);


            // The string starts with "&" because it follows "edit={0}". Example: system level with
            // bycat "X" gives "frmAlert.aspx?edit={0}&level=system&bycat=X".
            string qs = "";

            if (systemLevel)
                qs += "&level=system";
            else if (domainLevel)
                qs += "&level=domain";
            else
                qs += "&level=user";

            if (byGroup)
                qs += "&bygroup=" + HttpUtility.UrlEncode(group);

            if (byCategory)
                qs += "&bycat=" + category;

            // This URL column doubles as the double-click target; the row's Guid fills {0} and is
            // URL-encoded.
            activeGrid.DoubleClickUrlColumn = (HGUrlColumn)activeGrid.AddColumn(new HGUrlColumn("Guid", "frmAlert.aspx?edit={0}" + qs) { UrlEncode = true });

            var dTable = new DataTable();

            dTable.Columns.Add("Guid");
            dTable.Columns.Add("Name");
            dTable.Columns.Add("Status");
            dTable.Columns.Add("EventCategory");
            dTable.Columns.Add("EventType");
            dTable.Columns.Add("Conditions");
            dTable.Columns.Add("Actions");
            dTable.Columns.Add("rowNum");

            var hooks = GetHooks();

            foreach (var hook in hooks)
            {
                // Built-in hooks show a read-only label in place of their category.
                var builtInEvent = hook.EventGroup.EqualsInvariant("@DefaultEventGroupStatic");

                var eventInfo = GetEvent(hook.EventGuid);
                // Category and group filters use case-insensitive invariant comparisons. The
                // category is matched against the event's resource id, not its displayed text.
                if (byCategory && string.Compare(category, eventInfo.CategoryResourceId, true, CultureInfo.InvariantCulture) != 0)
                    continue;

                if (byGroup && string.Compare(group, hook.EventGroup, true, CultureInfo.InvariantCulture) != 0)
                    continue;

                var add = true;
                // The trimmed, lower-cased term keeps a hook only if it occurs in the hook name,
                // the localized category, the event type, or the conditions or actions text; for
                // example, "disk" keeps a hook named "Disk full".
                if (SearchString.Trim() != "")
                {
                    string compare2 = SearchString.Trim().ToLowerInvariant();
                    if (!hook.Name.ContainsInvariant(compare2) &&
                      !GlobalString(eventInfo.CategoryResourceId).ContainsInvariant(compare2) &&
                      !GlobalString(eventInfo.NameResourceId).ContainsInvariant(compare2) &&
                      !StringifyConditions(hook.GetConditionsClone()).ContainsInvariant(compare2) &&
                      !StringifyActions(hook.GetActionsClone()).ContainsInvariant(compare2))
                        add = false;
                }

                if (add)
                {
                    // Status holds raw span markup so the colour class renders; only the localized
                    // word inside is encoded. Name, by contrast, is encoded by its column.
                    var enabledText = hook.Enabled ? "<span class='ActiveText'>" + HttpUtility.HtmlEncode(GlobalStrings.Enabled) + "</span>" : "<span class='InactiveText'>" + HttpUtility.HtmlEncode(GlobalStrings.Disabled) + "</span>";
                    var r = dTable.NewRow();
                    r["Guid"] = hook.Guid;
                    r["Name"] = hook.Name;
                    r["Status"] = enabledText;
                    r["EventCategory"] = builtInEvent ? GlobalStrings.BuiltInReadOnly : GlobalString(eventInfo.CategoryResourceId);
                    r["EventType"] = GlobalString(eventInfo.NameResourceId);
                    r["Conditions"] = StringifyConditions(hook.GetConditionsClone());
                    r["Actions"] = StringifyActions(hook.GetActionsClone());
                    dTable.Rows.Add(r);
                }
            }
            // Sorting is applied through the table's default view before binding.
            dTable.DefaultView.Sort = SortString;
            activeGrid.DataSource = dTable;
            activeGrid.DataBind();

        }

        /// <summary>
        /// Stores the new sort in session first so the rebuild and later requests use it.
        /// </summary>
        private void activeGrid_SortChanged(object sender, HyperGrid.SortChangedEventArgs args)
        {
            SortString = args.SortString;
            GenerateGrid();
        }
        #endregion

        #region Button Handlers
        /// <summary>
        /// Deletes each checked hook in turn, then rebuilds once at the end.
        /// </summary>
        private void btnDelete_Click(object sender, EventArgs e)
        {
            foreach (string guid in activeGrid.CheckedRows)
            {
                DeleteHook(guid);
            }
            GenerateGrid();
        }


        /// <summary>
        /// Clearing empties the stored search, so the rebuild shows every hook that passes the
        /// category and group filters.
        /// </summary>
        protected void btnClear_Click(object sender, EventArgs e)
        {
            SearchString = "";
            GenerateGrid();
        }

        /// <summary>
        /// The typed text is stored as it is; trimming happens when GenerateGrid filters.
        /// </summary>
        protected void btnGo_Click(object sender, EventArgs e)
        {
            SearchString = SearchBar.TextBox.Text;
            GenerateGrid();
        }

        /// <summary>
        /// Joins the localized action names with ", ", so two actions give "A, B". An empty list
        /// gives "", which the grid shows as a dash.
        /// </summary>
        private string StringifyActions(List<EventAction> actions)
        {
            var string_builder = new StringBuilder();
            var first = true;

            foreach (var action in actions)
            {
                string_builder.Append((!first ? ", " : "") + GlobalString(action.ResourceID));
                first = false;
            }
            return string_builder.ToString();
        }


        /// <summary>
        /// Same joining rule for condition descriptions; this text is both displayed and searched.
        /// </summary>
        private string StringifyConditions(List<EvbeDex.Events.EventCondition> conditions)
        {
            var string_builder = new StringBuilder();
            var first = true;

            foreach (var condition in conditions)
            {
                string_builder.Append((!first ? ", " : "") + GlobalString(condition.DescriptionResourceId));
                first = false;
            }
            return string_builder.ToString();
        }
        #endregion
    }
}
