/*
 * Lists alert profiles in a grid with a checkbox, name, type and edit-link column, and handles
 * search, sort, refresh and delete. Search text, sort order and page number live in session state,
 * so they survive postbacks and later visits in the same session. Every change to the grid goes
 * through GenerateGrid, which rebuilds the columns, gets the filtered profiles from SearchProfiles
 * and binds them as a DataTable. Remote calls choose system, domain or user scope by the same rule
 * as the edit page. Delete skips default profiles and profiles referenced by an "AlertAction" on
 * the scope owner's event hooks.
 */
using System;
using System.IO;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Collections.Generic;
using EvbeDex.Common.Logging;
using EvbeDex.Web;
using EvbeDex.Events;
using EvbeDex.HyperControls;
using EvbeDex.Web.WebControls;
using EvbeDex.Common.Utilities;
using EvbeDex.Common.XSS;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Logs;

namespace RenbeRix.Main.Alerts
{
    /// <summary>
    ///		Code Behind for alert profile list
    /// </summary>
    public class frmAlertProfiles : CustomPage
    {
        protected MenuBar menuNotificationProfiles;
        protected EvbeDex.Web.WebControls.MenuItem btnAdd;
        protected EvbeDex.Web.WebControls.MenuItem btnEdit;
        protected EvbeDex.Web.WebControls.MenuItem btnDelete;
        protected MenuContext contextAlertProfiles;
        protected UserControls.SearchBar SearchBar;
        protected UpdatePanel UP1;
        protected HyperGrid HyperGrid1;
        protected LinkButton lnkRefresh;

        /// <summary>
        /// Gets or sets the search text in the session
        /// </summary>
        private string SearchString
        {
            get
            {
                // An unset key reads as an empty string, and SearchProfiles treats that as no
                // filter.
                if (Session["LastAlertProfileStrSearchString"] == null) return string.Empty;
                else return (string)Session["LastAlertProfileStrSearchString"];
            }
            set { Session["LastAlertProfileStrSearchString"] = value; }
        }

        #region Private Variables
        /// <summary>
        /// Gets or sets the current profiles page
        /// </summary>
        private int PageNum
        {
            get
            {
                // Defaults to 0 when unset. The search and clear handlers reset it to 0 whenever
                // the filter changes.
                return Session["AlertProfileUsersPageNum"] == null ? 0 : (int)Session["AlertProfileUsersPageNum"];
            }
            set { Session["AlertProfileUsersPageNum"] = value; }
        }

        /// <summary>
        /// Gets or sets the current profiles sort string
        /// </summary>
        private string SortString
        {
            get
            {
                // Defaults to "Name asc". The session key has no scope in its name, so one sort
                // order is shared by system, domain and user listings in a session.
                if (Session["LastAlertProfileSortString"] == null) return "Name asc";
                return (string)Session["LastAlertProfileSortString"];
            }
            set { Session["LastAlertProfileSortString"] = value; }
        }

        /// <summary>
        /// Gets if the current page is editing a domain-level profile
        /// </summary>
        private bool IsDomainLevel
        {
            get
            {
                // This must match the test on the edit page, because the edit links and the New
                // button pass the same flag on.
                if (Request.QueryString["domain"] != null && Request.QueryString["domain"].EqualsInvariant("true")) return true;
                return false;
            }
        }
        #endregion

        #region Initialization
        /// <summary>
        /// OnInit override, used to hook up event handlers
        /// </summary>
        /// <param name="e">Event Args</param>
        protected override void OnInit(EventArgs e)
        {
            // All grid events, search events, delete and refresh are wired here, before the base
            // OnInit, so postback events reach these handlers.
            HyperGrid1.RegenerateGrid += new HyperGrid.RegenerateGridEventHandler(HyperGrid1_RegenerateGrid);
            HyperGrid1.SortChanged += new HyperGrid.SortChangedEventHandler(HyperGrid1_SortChanged);
            btnDelete.Click += new EventHandler(DeleteIcon_Click);
            SearchBar.DoSearch += new EventHandler<UserControls.SearchBarDoSearchEventArgs>(btnGo_Click);
            SearchBar.ClearSearch += new EventHandler(btnClear_Click);
            lnkRefresh.Click += new EventHandler(lnkRefresh_Click);

            // Pressing the delete key in the grid runs the delete menu button's client script,
            // which leads to DeleteIcon_Click.
            HyperGrid1.DeleteKeyCallback = btnDelete.GetDeleteScriptName();
            base.OnInit(e);
        }

        /// <summary>
        /// Rebuilds the grid with the search and sort already held in session; nothing is reset.
        /// </summary>
        private void lnkRefresh_Click(object sender, EventArgs e)
        {
            GenerateGrid();
        }
        #endregion

        #region Page Load
        /// <summary>
        /// Page_Load override, used to populate grid
        /// </summary>
        /// <param name="sender">Sending object</param>
        /// <param name="e">Event Args</param>
        protected void Page_Load(object sender, EventArgs e)
        {
            Title = GlobalStrings.NotificationProfiles;
            // The context menu is created on every request, postbacks included, while the grid is
            // built only on the first request or by the handlers.
            contextAlertProfiles.CreateContext(HyperGrid1, null, btnEdit, btnDelete);
            if (!IsPostBack)
            {
                // This runs only on the first request. Each postback handler calls GenerateGrid
                // itself, so the grid is rebuilt once per event.
                SetNewButton();
                SearchBar.TextBox.Text = SearchString;
                GenerateGrid();
            }
        }
        #endregion

        #region Page Functions
        /// <summary>
        /// Generates the grid
        /// </summary>
        private void GenerateGrid()
        {
            // Columns are cleared first because GenerateGrid runs again on each search, sort,
            // refresh and delete. Without this, every column would be added again on each rebuild.
            ShowGridFooter = true;
            HyperGrid1.Columns.Clear();
            HyperGrid1.SortString = SortString;
            // The domain flag is added to each edit link, so the edit page opens with the same
            // scope as this list. It is appended with "&" because the template already has
            // "?edit=".
            string addition = IsDomainLevel ? "&domain=true" : "";
            string path = WebPath.VirtualAppPath + "Main/Alerts/frmAlertProfile.aspx?edit={0}" + addition;

            HyperGrid1.AddColumn(new HGCheckBoxColumn("Uid"));
            HyperGrid1.AddColumn(new HGDataColumn("Name", GlobalStrings.NotificationProfileName)).EnableSorting("Name", "Name desc", "Name desc");
            HyperGrid1.AddColumn(new HGDataColumn("Type", "Type")).EnableSorting("Type", "Type desc", "Type desc");
            // The URL column gets the path template with its {0} placeholder and the Uid field,
            // and a double-click on a row follows that column's link.
            HyperGrid1.DoubleClickUrlColumn = (HGUrlColumn)HyperGrid1.AddColumn(new HGUrlColumn("Uid", path));
            HyperGrid1.DoubleClickCallback = "DoubleClick";


            // Every cell is stored as a string. A default profile's name is shown through
            // GlobalString, but the search matches the raw stored Name, so a default profile is
            // found by its stored key rather than its displayed text.
            List<AlertProfile> users = SearchProfiles();
            DataTable dt = new DataTable();
            dt.Columns.Add("Uid", typeof(string));
            dt.Columns.Add("Name", typeof(string));
            dt.Columns.Add("Type", typeof(string));
            foreach (AlertProfile prof in users)
            {
                DataRow dr = dt.NewRow();
                dr["Uid"] = prof.Uid;
                if (prof.IsDefaultProfile)
                    dr["Name"] = GlobalString(prof.Name);
                else
                    dr["Name"] = prof.Name;
                dr["Type"] = prof.Type;
                dt.Rows.Add(dr);
            }
            HyperGrid1.DataSource = dt;
            HyperGrid1.DataBind();
            // The count is taken after filtering, so the secondary title shows how many profiles
            // match the current search.
            SetSecondaryTitleToItemCount(dt.Rows.Count);
        }

        /// <summary>
        /// Performs a search for the set of profiles based on the search string
        /// </summary>
        /// <returns>Matching profiles</returns>
        private List<AlertProfile> SearchProfiles()
        {
            List<AlertProfile> profs = new List<AlertProfile>();
            // An empty or whitespace-only search returns the full list. Otherwise Name is tested
            // before Type, and the else-if keeps a profile from being added twice. For example,
            // "mail" keeps a profile named "Mail ops" once, even if its type also contains "mail".
            if (SearchString.Trim() != "")
            {
                foreach (AlertProfile profile in GetAlertProfiles())
                {
                    if (profile.Name.ContainsInvariant(SearchString))
                        profs.Add(profile);
                    else if (profile.Type.ContainsInvariant(SearchString))
                        profs.Add(profile);
                }
            }
            else
                profs = GetAlertProfiles();
            return profs;
        }
        #endregion

        #region Button Event Handlers
        /// <summary>
        /// Search clear icon event handler
        /// </summary>
        /// <param name="sender">Sending object</param>
        /// <param name="e">Event args</param>
        protected void btnClear_Click(object sender, EventArgs e)
        {
            // Clearing the search also resets the page number, then the grid is rebuilt with no
            // filter.
            SearchString = "";
            PageNum = 0;
            GenerateGrid();
        }

        /// <summary>
        /// Search button event handler
        /// </summary>
        /// <param name="sender">Sending object</param>
        /// <param name="e">Event args</param>
        protected void btnGo_Click(object sender, EventArgs e)
        {
            // The trimmed text is stored, so " ops " filters the same as "ops".
            SearchString = SearchBar.TextBox.Text.Trim();
            PageNum = 0;
            GenerateGrid();
        }

        /// <summary>
        /// HyperGrid Regenerate event handler
        /// </summary>
        /// <param name="sender">Sending object</param>
        /// <param name="args">Args</param>
        protected void HyperGrid1_RegenerateGrid(object sender, EventArgs args)
        {
            GenerateGrid();
        }
        /// <summary>
        /// HyperGrid sort change event handler
        /// </summary>
        /// <param name="sender">Sending object</param>
        /// <param name="args">Args</param>
        protected void HyperGrid1_SortChanged(object sender, HyperGrid.SortChangedEventArgs args)
        {
            // The new sort is stored in session before the rebuild, because GenerateGrid reads
            // SortString from there.
            SortString = args.SortString;
            GenerateGrid();
        }
        #endregion

        #region Interface Methods
        #region Add Methods
        /// <summary>
        /// Entry point to add a new alert profile to the application
        /// <para>IMPORTANT--Client (web interface) Method code, should only be used in the Web Interface code</para>
        /// </summary>
        /// <param name="profile">Profile to add</param>
        public void AddAlertProfile(AlertProfile profile)
        {
            // The system-admin check runs first, so system scope wins even with domain=true. Only
            // system and domain adds write audit entries.
            if (Global.CurrentUser.SecurityFlags.IsSystemAdmin)
            {
                RemoteWrapper.AddSystemAlertProfile(Global.CurrentUser, profile);
                AdministrativeLog.Instance.Log(string.Format("System alert profile added by '{0}'", Global.CurrentAdmin), EvbeDex.Common.Logging.LogLevels.Audit);
            }
            else if (Global.CurrentUser.SecurityFlags.IsDomainAdmin && IsDomainLevel)
            {
                RemoteWrapper.AddDomainAlertProfile(Global.CurrentUser, Global.CurrentUser.Domain, profile);
                AdministrativeLog.Instance.Log(string.Format("Domain alert profile added on domain '{0}' by '{1}'", Global.CurrentUser.Domain, Global.CurrentUser.EmailAddress), EvbeDex.Common.Logging.LogLevels.Audit);
            }
            else
            {
                RemoteWrapper.AddUserAlertProfile(Global.CurrentUser, Global.CurrentUser.EmailAddress, profile);
            }
        }
        #endregion

        #region Delete Methods
        /// <summary>
        /// Entry point to delete an alert profile
        /// <para>IMPORTANT--Client (web interface) Method code, should only be used in the Web Interface code</para>
        /// </summary>
        /// <param name="id">ID of the profile to delete</param>
        public void DeleteAlertProfile(string id)
        {
            // Deletion uses the same three-way scope. The audit entry is written only after a
            // system or domain removal returns, and a user-scope delete writes none.
            if (Global.CurrentUser.SecurityFlags.IsSystemAdmin)
            {
                RemoteWrapper.RemoveSystemAlertProfile(Global.CurrentUser, id);
                AdministrativeLog.Instance.Log(string.Format("System alert profile deleted by '{0}'", Global.CurrentAdmin), EvbeDex.Common.Logging.LogLevels.Audit);
            }
            else if (Global.CurrentUser.SecurityFlags.IsDomainAdmin && IsDomainLevel)
            {
                RemoteWrapper.RemoveDomainAlertProfile(Global.CurrentUser, Global.CurrentUser.Domain, id);
                AdministrativeLog.Instance.Log(string.Format("Domain alert profile deleted on domain '{0}' by '{1}'", Global.CurrentUser.Domain, Global.CurrentUser.EmailAddress), EvbeDex.Common.Logging.LogLevels.Audit);
            }
            else
            {
                RemoteWrapper.RemoveUserAlertProfile(Global.CurrentUser, Global.CurrentUser.EmailAddress, id);
            }
        }
        #endregion

        #region Get Methods
        /// <summary>
        /// Entry point to Get an alert profile
        /// <para>IMPORTANT--Client (web interface) Method code, should only be used in the Web Interface code</para>
        /// </summary>
        /// <param name="id">ID of the profile to get</param>
        /// <returns>Alert Profile</returns>
        public AlertProfile GetAlertProfile(string id)
        {
            // The scope is chosen the same way as in the list and delete methods. DeleteIcon_Click
            // calls this to test each checked row for IsDefaultProfile.
            if (Global.CurrentUser.SecurityFlags.IsSystemAdmin)
            {
                return RemoteWrapper.GetSystemAlertProfile(Global.CurrentUser, id);
            }
            else if (Global.CurrentUser.SecurityFlags.IsDomainAdmin && IsDomainLevel)
            {
                return RemoteWrapper.GetDomainAlertProfile(Global.CurrentUser, Global.CurrentUser.Domain, id);
            }
            else
            {
                return RemoteWrapper.GetUserAlertProfile(Global.CurrentUser, Global.CurrentUser.EmailAddress, id);
            }
        }

        /// <summary>
        /// Gets the list of alert profiles
        /// </summary>
        /// <returns>List of profiles</returns>
        public List<AlertProfile> GetAlertProfiles()
        {
            // Each call fetches a new list from the remote side. SearchProfiles calls it once per
            // grid build.
            if (Global.CurrentUser.SecurityFlags.IsSystemAdmin)
            {
                return RemoteWrapper.GetSystemAlertProfiles(Global.CurrentUser);
            }
            else if (Global.CurrentUser.SecurityFlags.IsDomainAdmin && IsDomainLevel)
            {
                return RemoteWrapper.GetDomainAlertProfiles(Global.CurrentUser, Global.CurrentUser.Domain);
            }
            else
            {
                return RemoteWrapper.GetUserAlertProfiles(Global.CurrentUser, Global.CurrentUser.EmailAddress);
            }
        }
        #endregion
        #endregion

        #region Misc Helpers
        /// <summary>
        /// Sets the new button
        /// </summary>
        protected void SetNewButton()
        {
            // This uses "?" rather than "&" because the new-item URL has no other query
            // parameters. The combined path is passed through SanitizeForScript before it goes
            // inside the JavaScript string literal.
            string addition = IsDomainLevel ? "?domain=true" : "";
            btnAdd.ClientSideCommand = "NewItem('" + XSSHelper.SanitizeForScript(Path.Combine(WebPath.VirtualAppPath, "Main/Alerts/frmAlertProfile.aspx" + addition)) + "');";
        }

        /// <summary>
        /// Gets the list of event hooks
        /// </summary>
        /// <returns>List of hooks</returns>
        private List<EventHook> GetHooks()
        {
            // The owner key follows the profile scopes: an empty string for system, the domain for
            // domain admins, and the email address for users. The hooks checked therefore belong
            // to the same owner as the listed profiles.
            if (Global.CurrentUser.SecurityFlags.IsSystemAdmin)
            {
                return RemoteWrapper.GetEventHooksByOwner(Global.CurrentUser, "");
            }
            else if (Global.CurrentUser.SecurityFlags.IsDomainAdmin && IsDomainLevel)
            {
                return RemoteWrapper.GetEventHooksByOwner(Global.CurrentUser, Global.CurrentUser.Domain);
            }
            else
            {
                return RemoteWrapper.GetEventHooksByOwner(Global.CurrentUser, Global.CurrentUser.EmailAddress);
            }
        }
        #endregion

        #region Delete Icon Event Handler
        /// <summary>
        /// Delete icon event handler
        /// </summary>
        /// <param name="sender">Sending object</param>
        /// <param name="e">Event arguments</param>
        protected void DeleteIcon_Click(object sender, EventArgs e)
        {
            // For each checked row, every hook is fetched again and its cloned actions are
            // scanned. A row counts as in use when an "AlertAction" has an "alertprofileguid"
            // input equal to the row's Uid. Each row costs one hook fetch and up to two profile
            // fetches.
            bool inUse = false;

            foreach (string gridEntry in HyperGrid1.CheckedRows)
            {
                bool entryInUse = false;
                foreach (EventHook hook in GetHooks())
                {
                    foreach (EventAction action in hook.GetActionsClone())
                    {
                        if (action.Key == "AlertAction")
                        {
                            foreach (ActionInput input in action.Inputs)
                            {
                                if (input.Key == "alertprofileguid")
                                {
                                    if (input.Value == gridEntry)
                                        entryInUse = true;
                                }
                            }
                        }
                    }
                }
                // inUse builds up across all rows, so one in-use row leads to a single message
                // after the loop. Rows that can be deleted are still removed, so the delete can be
                // partial.
                if (entryInUse)
                    inUse = true;
                // A default profile is never deleted. If a default profile is also in use,
                // ProfileIsDefault is set here, but it is then replaced by ProfileInUse below,
                // because that assignment comes later.
                if (!GetAlertProfile(gridEntry).IsDefaultProfile && !entryInUse)
                    DeleteAlertProfile(gridEntry);
                else if (GetAlertProfile(gridEntry).IsDefaultProfile)
                    ResultFailure = Strings.Main.Alerts.frmAlertProfiles.ProfileIsDefault;
            }

            if (inUse)
                ResultFailure = Strings.Main.Alerts.frmAlertProfiles.ProfileInUse;

            // The grid is rebuilt after the loop so that deleted rows disappear, using the current
            // search and sort.
            GenerateGrid();
        }
        #endregion
    }
}
