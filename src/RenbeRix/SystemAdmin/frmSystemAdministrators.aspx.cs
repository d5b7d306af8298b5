/*
 * Lists system administrators in a grid, filtered by a search string held in ViewState and sorted
 * by the grid's own sort string, both passed to RemoteWrapper.GetSystemAdminLogins. BindGrid is
 * the one rebinding path: first load, search, clear, sort change and delete all end in it, and it
 * rebuilds the columns each time. Each row links to the edit page with action "edit", the row's ID
 * and its primary flag. Delete sends the checked IDs to the server, writes an audit entry and
 * rebinds.
 */
using System.Linq;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using ZallaLio.Config;
using EvbeDex.Common.Logging;
using EvbeDex.HyperControls;
using EvbeDex.Web;
using EvbeDex.Web.WebControls;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Logs;
using static RenbeRix.HelperClasses.Strings.SystemAdmin;
using RenbeRix.UserControls;
using MenuItem = EvbeDex.Web.WebControls.MenuItem;

namespace RenbeRix.SystemAdmin {
    /// <summary>
    /// List of system administrators, with search, sort and delete. Only the primary admin can open
    /// it.
    /// </summary>
    public class frmSystemAdministrators : CustomPage {

        protected MenuBar menuSysAdmins;
        protected MenuItem btnNew;
        protected MenuItem btnEdit;
        protected MenuItem btnDelete;
        protected MenuContext contextMenuSysAdmins;
        protected UpdatePanel FilterBarUpdatePanel;
        protected SearchBar FilterBar;
        protected UpdatePanel AdminsGridUpdatePanel;
        protected HyperGrid AdminsGrid;

        /// <summary>
        /// Kept in ViewState so sorting and rebinding after a delete keep the current filter. An
        /// unset value reads as empty, which shows every admin.
        /// </summary>
        protected string SearchString {
            // Storing an empty string on first read means the cast below never returns null, so
            // BindGrid always passes a string to the server.
            get {
                if (this.ViewState["searchstring"] == null) {
                    this.ViewState["searchstring"] = string.Empty;
                }

                return ((string)(this.ViewState["searchstring"]));
            }
            set {
                this.ViewState["searchstring"] = value;
            }
        }

        protected override void OnInit(System.EventArgs e) {
            base.OnInit(e);

            // New is a plain link, not a postback; "a=new" puts the edit page into create mode.
            btnNew.NavigateUrl = WebPath.VirtualAppPath + @"SystemAdmin/frmSystemAdministrator.aspx?a=new";
            btnDelete.Click += DeleteButtonOnClick;
            FilterBar.ClearSearch += FilterBarOnClearSearch;
            FilterBar.DoSearch += FilterBarOnDoSearch;
            AdminsGrid.SortChanged += AdminsGridOnSortChanged;

            // Pressing Delete in the grid runs the same delete script as the Delete menu button.
            AdminsGrid.DeleteKeyCallback = btnDelete.GetDeleteScriptName();
        }

        /// <summary>
        /// The new sort is not read from the event arguments; BindGrid picks it up from
        /// AdminsGrid.SortString.
        /// </summary>
        private void AdminsGridOnSortChanged(object sender, HyperGrid.SortChangedEventArgs args) {
            BindGrid();
        }

        protected void Page_Load(object sender, System.EventArgs e) {
            Title = GlobalStrings.SystemAdministrators;

            // Runs on every request, postbacks included, before the grid or context menu is set
            // up.
            DoSecurityCheck(ud => ud.SecurityFlags.IsPrimarySystemAdmin);

            contextMenuSysAdmins.CreateContext(AdminsGrid, null, btnEdit, btnDelete);

            // Postbacks do not rebind here; each handler that changes the filter, sort or data
            // calls BindGrid itself.
            if (!IsPostBack) {
                BindGrid();
            }
        }

        private void BindGrid() {
            // An ID that is empty or only whitespace becomes "primaryadmin", so the URL column
            // sends e=primaryadmin&p=True and the edit page loads that admin by its flag instead
            // of by ID.
            var items = RemoteWrapper.GetSystemAdminLogins(Global.CurrentUser, SearchString, AdminsGrid.SortString)
                .Select(s => new AdminGridItem
                {
                    ID = s.ID.Trim().HasValue() ? s.ID : "primaryadmin"
                    ,
                    Username = s.Username
                    ,
                    IsPrimaryAdmin = s.IsPrimaryAdmin
                    ,
                    DateCreated = s.DateCreated
                    ,
                    LoginAccess = s.EnableIpAccessRestriction ? GlobalStrings.Restricted : ""
                    ,
                    Description = s.Description
                    ,
                    Role = s.IsPrimaryAdmin ? GlobalStrings.PrimaryAdministrator : GlobalStrings.Administrator
                });

            // The first column's "e" and "p" fill the edit page's id and primary-admin parameters.
            AdminsGrid.Columns = new List<HGDataColumn>
            {
                new HGUrlColumn(@"ID,IsPrimaryAdmin",
                    WebPath.VirtualAppPath + "SystemAdmin/frmSystemAdministrator.aspx?a=edit&e={0}&p={1}"),
                new HGCheckBoxColumn(@"ID"),
                new HGDataColumn(@"Username", GlobalStrings.Username) {AutoSort = "username"},
                new HGDataColumn(@"Description", GlobalStrings.Description){AutoSort = "Description", DashOnEmpty = true, HtmlEncode = true},
                new HGDataColumn(@"Role", GlobalStrings.Type) {AutoSort = "Role", HorizontalAlign = HorizontalAlign.Center},
                new HGDataColumn(@"LoginAccess", GlobalStrings.LoginAccess)
                {
                    AutoSort = "LoginAccess", HorizontalAlign = HorizontalAlign.Center,
                    DashOnEmpty = true
                },
                new HGDateTimeColumn(@"DateCreated", GlobalStrings.DateCreated) {AutoSort = "datecreated", DashOnZero = true}
            };

            // Double-clicking a row opens the same edit URL as the first column.
            AdminsGrid.DoubleClickUrlColumn = (HGUrlColumn) AdminsGrid.Columns[0];
            AdminsGrid.DataSource = items;
            AdminsGrid.DataBind();
            // Count() runs the Select projection again over the list the server returned; the
            // result is the row count shown in the secondary title.
            SetSecondaryTitleToItemCount(items.Count());
        }

        private void FilterBarOnDoSearch(object sender, SearchBarDoSearchEventArgs searchBarDoSearchEventArgs) {
            // The query is stored before rebinding so later sorts and deletes keep the same
            // filter.
            SearchString = searchBarDoSearchEventArgs.Query;
            BindGrid();
        }

        private void FilterBarOnClearSearch(object sender, System.EventArgs eventArgs) {
            // An empty search string makes the next bind show every admin.
            SearchString = string.Empty;
            BindGrid();
        }

        private void DeleteButtonOnClick(object sender, System.EventArgs eventArgs) {
            //Wait to return the result until the end so we can still delete the users we didn't check
            if (RemoteWrapper.GetSystemAdminLogins(Global.CurrentUser, string.Empty, string.Empty).Any(sal => sal.IsPrimaryAdmin && AdminsGrid.CheckedRows.Contains("primaryadmin")))
            {
                // Setting the failure message does not stop the method, so the delete below still
                // runs. The check matches only the "primaryadmin" placeholder, which is the
                // primary admin's row ID only when its real ID is blank.
                ResultFailure = HelperClasses.Strings.SystemAdmin.frmSystemAdministrators.UnableToDeletePrimaryAdmin;
            }

            // All checked IDs are passed on, the primary admin included if it was checked.
            RemoteWrapper.DeleteSystemAdminLogins(Global.CurrentUser,
                AdminsGrid.CheckedRows);
            // One audit entry is written for each click, whatever the number of admins deleted,
            // and it does not name them.
            AdministrativeLog.Instance.Log(
                string.Format(@"System administrator deleted by '{0}'", Global.CurrentAdmin),
                EvbeDex.Common.Logging.LogLevels.Information);
            // Rebinding uses the stored search string and sort, so the filtered view stays as it
            // was.
            BindGrid();
        }

        [SmartAssembly.Attributes.DoNotObfuscateType]
        private class AdminGridItem {
            /// <summary>
            /// Holds the login ID or "primaryadmin"; the checkbox column also binds to it, so
            /// CheckedRows contains these values.
            /// </summary>
            public string ID { get; set; }
            public string Username { get; set; }
            public bool IsPrimaryAdmin { get; set; }
            public System.DateTime DateCreated { get; set; }
            public string LoginAccess { get; set; }
            public string Description { get; set; }
            public string Role { get; set; }
        }
    }
}
