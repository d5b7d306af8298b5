/*
 * Edits one system administrator login: the signed-in admin's own account, another existing
 * account, or a new one, chosen by the "a" query value. Page_Load reads the action, target id and
 * primary-admin flag from the query string on first load and from ViewState on postbacks. It then
 * loads the login into _currentLogin, sets which settings are visible or required, and on first
 * load copies the login into the controls. The button handlers run after Page_Load in the ASP.NET
 * lifecycle, so they work on the login loaded there. Save validates the form, writes the login
 * through RemoteWrapper and reloads it, while the IP access grid shows the login's
 * IpAccessRestrictions by list position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using ZallaLio.Config;
using EvbeDex.Common.Logging;
using EvbeDex.Common.Utilities;
using EvbeDex.HyperControls;
using EvbeDex.Web;
using EvbeDex.Web.WebControls;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Logs;
using static RenbeRix.HelperClasses.Strings.SystemAdmin;
using MenuItem = EvbeDex.Web.WebControls.MenuItem;

namespace RenbeRix.SystemAdmin
{
    public class frmSystemAdministrator : CustomPage
    {
        /// <summary>
        /// Id of the login being edited. On postback it is restored from ViewState, in self mode it
        /// is replaced by the signed-in admin's id, and it is stamped into each grid row as
        /// LoginID.
        /// </summary>
        private string _currentId;
        /// <summary>
        /// Reloaded in every Page_Load. Handlers change and save this instance, and SaveSettings
        /// replaces it with the stored copy.
        /// </summary>
        private SystemAdminLogin _currentLogin;

        #region UI Controls

        protected MenuBar menuSysAdmin;
        protected MenuItem btnSave;
        protected MenuItem GroupOne;
        protected MenuItem btnAdd;
        protected MenuItem btnEdit;
        protected MenuItem btnDelete;
        protected MenuItem btnCancel;
        protected MenuContext contextMenuIPAccess;

        protected UpdatePanel TabUpdatePanel;
        protected HyperTabStrip TabStrip;
        protected HyperTabItem OptionsTab;
        protected HyperTabItem LoginAccessTab;
        protected HyperMultiPage Multipage;
        protected HyperPageView PageViewOptions;

        protected UpdatePanel SettingsUpdatePanel;
        protected SettingsContainer AdminSettingsContainer;
        protected TextSetting txtAdminUsername;
        protected PasswordSetting txtOldPassword;
        protected PasswordSetting txtNewPassword;
        protected PasswordSetting txtConfirmNewPassword;
        protected TextSetting txtDescription;
        protected CheckBoxSetting chkEnableIPRestrictions;
        protected CheckBoxSetting chkAllowPasswordsAPI;
        protected CheckBoxSetting chkAllowImpersonation;

        protected HyperPageView PageViewLoginAccess;
        protected UpdatePanel UpdatePanel2;
        protected HyperGrid LoginAccessGrid;
        protected LinkButton lnkRefresh;

        #endregion


        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            
            lnkRefresh.Click += lnkRefresh_Click;
            chkEnableIPRestrictions.CheckBox.CheckedChanged += CheckBoxOnCheckedChanged;
            // Page_Load repeats this assignment, and BindCurrentLogin and CheckBoxOnCheckedChanged
            // may change it again.
            LoginAccessTab.Enabled = chkEnableIPRestrictions.CheckBox.Checked;
            btnSave.Click += SaveButtonOnClick;
            btnAdd.Click += AddIpButtonOnClick;
            btnDelete.Click += DeleteIpButtonOnClick;
            btnCancel.Click += CancelButtonOnClick;

            this.Title = GlobalStrings.SystemAdministrator;
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Name of the client-side function the tab strip calls when the tab changes.
            TabStrip.Options.TabChanged = "TabChanged";
            // An absent or empty "tab" value selects tab 0, the options tab; for example, ?tab=1
            // opens on the login access tab.
            var tabIndex = string.IsNullOrEmpty(Request["tab"]) ? 0 : int.Parse(Request["tab"]);
            TabStrip.SelectedIndex = tabIndex;

            // Ties the grid rows to the edit and delete buttons through a context menu.
            contextMenuIPAccess.CreateContext(LoginAccessGrid, null, btnEdit, btnDelete);

            string requestedAction;
            bool isPrimaryAdmin;
            if (!IsPostBack)
            {
                // A missing action means "self". The value is lower-cased, so a=EDIT becomes
                // "edit", and any value other than "edit" or "new" falls to the default branch.
                requestedAction = string.IsNullOrEmpty(Request["a"]) ? "self" : Request["a"].ToLowerInvariant();
                ViewState["requestedAction"] = requestedAction;

                _currentId = Request["e"];
                ViewState["currentId"] = _currentId;

                // A missing "p" means false.
                isPrimaryAdmin = !string.IsNullOrEmpty(Request["p"]) && bool.Parse(Request["p"]);
                ViewState["isPrimaryAdmin"] = isPrimaryAdmin;
            }
            else
            {
                // Postbacks read ViewState rather than the query string because SaveSettings
                // rewrites these keys. That lets a page opened as "new" continue as "edit" for the
                // saved login.
                requestedAction = ViewState["requestedAction"] as string ?? "";
                _currentId = ViewState["currentId"] as string ?? "";
                // A missing key is treated as false.
                isPrimaryAdmin = (bool) (ViewState["isPrimaryAdmin"] ?? false);
            }

            LoginAccessTab.Enabled = chkEnableIPRestrictions.CheckBox.Checked;

            switch (requestedAction)
            {
                case "edit":
                    {
                        // Only the primary system admin may edit another login.
                        DoSecurityCheck(ud => ud.SecurityFlags.IsPrimarySystemAdmin);

                        // When p is true, the primary login is loaded and the "e" id is ignored.
                        _currentLogin = isPrimaryAdmin
                            ? RemoteWrapper.GetPrimarySystemAdminLogin(Global.CurrentUser)
                            : RemoteWrapper.GetSystemAdminLoginByID(Global.CurrentUser, _currentId);

                        Title = string.Format("{0} [{1}]", GlobalStrings.SystemAdministrator,
                            _currentLogin.Username);

                        // The old password is required by default when editing.
                        txtOldPassword.RequiresValue = true;

                        // A primary admin editing a non-primary login can set a password without
                        // knowing the old one. Hiding the field also skips the old-password check,
                        // because SaveSettings tests Visible.
                        if (Global.CurrentUser.SecurityFlags.IsPrimarySystemAdmin && !_currentLogin.IsPrimaryAdmin)
                        {
                            txtOldPassword.Visible = false;
                            txtOldPassword.RequiresValue = false;
                        }

                        // For the primary login the description is fixed and both flags are forced
                        // on. The check boxes are hidden but set to Checked, so SaveSettings
                        // writes true for them.
                        if (_currentLogin.IsPrimaryAdmin)
                        {
                            txtDescription.ReadOnly = true;
                            chkAllowPasswordsAPI.Visible = false;
                            chkAllowPasswordsAPI.Checked = true;
                            chkAllowImpersonation.Visible = false;
                            chkAllowImpersonation.Checked = true;
                            txtDescription.Text = GlobalStrings.PrimaryAdministrator;
                        }

                        // New password is optional when editing; leaving it blank keeps the
                        // existing hash.
                        txtNewPassword.RequiresValue = false;
                        txtConfirmNewPassword.RequiresValue = false;

                        // Binding only on first load keeps values the user typed before a postback
                        // from being overwritten.
                        if (!IsPostBack)
                        {
                            BindCurrentLogin();
                        }
                    }
                    break;
                case "new":
                    {
                        DoSecurityCheck(ud => ud.SecurityFlags.IsPrimarySystemAdmin);

                        // An empty login. After saving, SaveSettings reloads it by username to get
                        // the stored record and its ID.
                        _currentLogin = new SystemAdminLogin();

                        // A new login has no old password to check.
                        txtOldPassword.Visible = false;

                        txtNewPassword.RequiresValue = true;
                        txtConfirmNewPassword.RequiresValue = true;
                        chkAllowImpersonation.Visible = true;
                    }
                    break;
                default: //Self
                    {
                        // Any system admin may edit their own login.
                        DoSecurityCheck(ud => ud.SecurityFlags.IsSystemAdmin);

                        // Self mode ignores "e" and always edits the signed-in admin.
                        _currentId = Global.CurrentAdmin.AdminId;
                        _currentLogin = RemoteWrapper.GetSystemAdminLoginByID(Global.CurrentUser, _currentId);

                        // Self mode hides the IP, API and impersonation settings and locks the
                        // username, but SaveSettings still reads those controls.
                        LoginAccessTab.Visible = false;
                        btnCancel.Visible = false;
                        chkEnableIPRestrictions.Visible = false;
                        chkAllowPasswordsAPI.Visible = false;
                        chkAllowImpersonation.Visible = false;
                        txtAdminUsername.ReadOnly = true;

                        if (!IsPostBack)
                        {
                            BindCurrentLogin();
                        }
                    }
                    break;
            }

            // The grid is rebuilt on every load, including postbacks, but only for the primary
            // system admin.
            if (Global.CurrentUser.SecurityFlags.IsPrimarySystemAdmin)
            {
                SetupLoginAccessGrid();
            }
        }

        private void lnkRefresh_Click(object sender, EventArgs e)
        {
            // The postback itself makes Page_Load rebuild the grid; this line only keeps the login
            // access tab selected.
            TabStrip.SelectedIndex = 1;
        }

        private void CheckBoxOnCheckedChanged(object sender, EventArgs eventArgs)
        {
            LoginAccessTab.Enabled = chkEnableIPRestrictions.Checked;
        }

        /// <summary>
        ///     Handles click event of the Cancel button.  Returns to the system administrators list.
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="eventArgs">event arguments</param>
        private void CancelButtonOnClick(object sender, EventArgs eventArgs)
        {
            Response.Redirect(WebPath.VirtualAppPath + "SystemAdmin/frmSystemAdministrators.aspx");
        }

        /// <summary>
        ///     Handles click event of the Delete IP button.  Removes any editable IPs defined in the grid.
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="eventArgs">event arguments</param>
        private void DeleteIpButtonOnClick(object sender, EventArgs eventArgs)
        {
            // Grid row keys are list positions (see SetupLoginAccessGrid), so checked row integers
            // index IpAccessRestrictions directly. For example, with three entries and rows 0 and
            // 2 checked, only entry 1 is kept.
            var items = new List<ZallaLio.Config.IpAccess>();

            //Save everything but items checked
            for (var i = 0; i < _currentLogin.IpAccessRestrictions.Count; i++)
            {
                if (!LoginAccessGrid.CheckedRowIntegers.Contains(i))
                {
                    items.Add(_currentLogin.IpAccessRestrictions[i]);
                }
            }

            // Rebuilding the list after the loop, instead of removing entries inside it, keeps the
            // indexes stable while the checked rows are compared.
            _currentLogin.IpAccessRestrictions.Clear();
            _currentLogin.IpAccessRestrictions.AddRange(items);

            // Saves the login as it stands, without SaveSettings, so other unsaved form edits are
            // not written here.
            RemoteWrapper.SaveSystemAdmin(Global.CurrentUser, _currentLogin);
            TabStrip.SelectedIndex = 1;
            // Rebuilding renumbers the keys 0..n-1 so they match the shortened list.
            SetupLoginAccessGrid();
        }

        /// <summary>
        ///     Handles click event of the Save button.  Updates the system administrator with the current UI values.
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="eventArgs">event arguments</param>
        private void SaveButtonOnClick(object sender, EventArgs eventArgs)
        {
            if (!SaveSettings())
            {
                // Returns to the options tab, where the failing fields are.
                TabStrip.SelectedIndex = 0;
                return;
            }

            // The primary admin goes back to the administrators list; other admins stay on the
            // page with a success message.
            if (Global.CurrentUser.SecurityFlags.IsPrimarySystemAdmin)
            {
                Response.Redirect(WebPath.VirtualAppPath + "SystemAdmin/frmSystemAdministrators.aspx");
            }
            else
                ResultSuccess = GlobalStrings.SettingsSaved;
        }

        /// <summary>
        ///     Saves settings to the sytem.
        /// </summary>
        /// <returns>Whether save was a success.</returns>
        private bool SaveSettings()
        {
            if (!ValidateSettings())
                return false;

            // Loads every login (both filters empty) to check the new username against them.
            var admins = RemoteWrapper.GetSystemAdminLogins(Global.CurrentUser, string.Empty, string.Empty);
            var adminNameUnchanged = false;
            // The name counts as unchanged only when the login found by ID still has the entered
            // username. For example, renaming "ops" to "root" fails if any other login is already
            // named "root".
            var currentAdmin = admins.FirstOrDefault(sal => sal.ID == _currentLogin.ID);
            if (currentAdmin != null && currentAdmin.Username == txtAdminUsername.Text)
                adminNameUnchanged = true;

            if (!adminNameUnchanged && admins.Any(sal => sal.Username == txtAdminUsername.Text))
            {
                ResultFailure = HelperClasses.Strings.SystemAdmin.frmSystemAdministrator.AdminWithUsernameAlreadyExists;
                return false;
            }

            // The old password is checked only when its field is visible and either the old or new
            // field has text. Editing just the description with both fields blank skips the hash
            // check.
            if (txtOldPassword.Visible &&
                (txtOldPassword.Text != string.Empty || txtNewPassword.Text.Trim() != string.Empty) &&
                !PasswordHash.ValidatePassword(txtOldPassword.Text, _currentLogin.UserPasswordHash))
            {
                ResultFailure = GlobalStrings.FailedToSaveSettings + " " + HelperClasses.Strings.SystemAdmin.frmSystemAdministrator.OldPassword;
                return false;
            }

            // This comparison is untrimmed. Matching whitespace-only entries pass here and are
            // then treated as blank below.
            if (txtNewPassword.Text != txtConfirmNewPassword.Text)
            {
                ResultFailure = HelperClasses.Strings.SystemAdmin.frmSystemAdministrator.WarningConfirmNotMatch;
                return false;
            }

            // A whitespace-only password leaves the stored hash unchanged.
            if (txtNewPassword.Text.Trim() != string.Empty)
                _currentLogin.UserPasswordHash = PasswordHash.CreateHash(txtNewPassword.Text);

            //If changing the user your signed in as. Else you're gonna have a bad time.
            if (_currentLogin.Username == Global.CurrentUser.UserName)
            {
                // The session credentials are compared against the old username, so this must run
                // before _currentLogin.Username is overwritten below.
                Global.CurrentUser.UserName = txtAdminUsername.Text;
                if (txtNewPassword.Text.Trim() != string.Empty)
                    Global.CurrentUser.Password = txtNewPassword.Text;
            }

            if (_currentLogin.Username == Global.CurrentAdmin.UserName)
            {
                // Same update for the CurrentAdmin session record.
                Global.CurrentAdmin.UserName = txtAdminUsername.Text;
                if (txtNewPassword.Text.Trim() != string.Empty)
                    Global.CurrentAdmin.Password = txtNewPassword.Text;
            }

            _currentLogin.Username = txtAdminUsername.Text;
            _currentLogin.EnableIpAccessRestriction = chkEnableIPRestrictions.Checked;
            _currentLogin.AllowPasswordsInAPI = chkAllowPasswordsAPI.Checked;
            _currentLogin.AllowImpersonation = chkAllowImpersonation.Checked;
            _currentLogin.Description = txtDescription.Text;

            RemoteWrapper.SaveSystemAdmin(Global.CurrentUser, _currentLogin);

            // "edited" is logged only when the username is unchanged; a rename of an existing
            // login is logged as "added".
            if (adminNameUnchanged)
                AdministrativeLog.Instance.Log(
                    string.Format("System administrator '{0}' settings edited by '{1}'", txtAdminUsername.Text,
                        Global.CurrentAdmin),
                    EvbeDex.Common.Logging.LogLevels.Information);
            else
                AdministrativeLog.Instance.Log(
                    string.Format("System administrator '{0}' added by '{1}'", txtAdminUsername.Text,
                        Global.CurrentAdmin),
                    EvbeDex.Common.Logging.LogLevels.Information);

            // Reloads the login by its new username to get the stored record, including the ID
            // used by the grid and the add window.
            _currentLogin =
                RemoteWrapper.GetSystemAdminLogins(Global.CurrentUser, string.Empty, string.Empty)
                    .FirstOrDefault(sal => sal.Username == txtAdminUsername.Text);
            _currentId = _currentLogin.ID;
            // After the first save of a new login, later postbacks take the edit branch for the
            // saved id.
            if (ViewState["requestedAction"] as string == "new") ViewState["requestedAction"] = "edit";
            ViewState["currentId"] = _currentId;

            return true;
        }

        /// <summary>
        ///     Handles click event of the Add IP button.  Spawns the Add Access IP window and reloads the grid.
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="eventArgs">event arguments</param>
        private void AddIpButtonOnClick(object sender, EventArgs eventArgs)
        {
            // Saving first gives a new login an ID to pass to the add window.
            if (SaveSettings())
            {
                TabStrip.SelectedIndex = 1;
                // "a" carries the login id and "p" the primary flag as bool.ToString ("True" or
                // "False"), which bool.Parse accepts.
                var path = WebPath.VirtualAppPath + "SystemAdmin/frmAddAccessIP.aspx?a=" + _currentLogin.ID + "&p="
                           + _currentLogin.IsPrimaryAdmin;
                // Opens the add window at 550 by 260 and passes the client function UpdateGrid as
                // its callback.
                ScriptManager.RegisterStartupScript(this, GetType(), "spawnwindow",
                    string.Format("SpawnHyperWindow('{0}', 550, 260, UpdateGrid);", path), true);
            }
        }

        /// <summary>
        ///     Sets up the IP Access grid.
        /// </summary>
        private void SetupLoginAccessGrid()
        {
            // Key is the entry's position in the list; both the delete handler and the URL column
            // depend on it.
            var gridItems = _currentLogin.IpAccessRestrictions.Select((accessIp, i) => new GridItem
            {
                Key = i,
                Value = accessIp.IPStr,
                Type = accessIp.Type == ZallaLio.Config.IPType.Single ? GlobalStrings.IPAddress : GlobalStrings.IPRange,
                Description = accessIp.Description,
                LoginID = _currentId,
                IsPrimaryAdmin = _currentLogin.IsPrimaryAdmin
            }).ToArray();

            LoginAccessGrid.Columns = new List<HGDataColumn>
            {
                new HGUrlColumn(@"Key,LoginID,IsPrimaryAdmin", WebPath.VirtualAppPath + "SystemAdmin/frmAddAccessIP.aspx?accesskey={0}&a={1}&p={2}"),
                new HGCheckBoxColumn(@"Key"),
                new HGDataColumn(@"Type", GlobalStrings.Type),
                new HGDataColumn(@"Value", GlobalStrings.Value),
                new HGDataColumn(@"Description", GlobalStrings.Description)
            };
            // A double-click on a row opens the URL from this first column.
            LoginAccessGrid.DoubleClickUrlColumn = (HGUrlColumn) LoginAccessGrid.Columns[0];
            LoginAccessGrid.DoubleClickCallback = "DoubleClick";
            LoginAccessGrid.QuickBind(gridItems);
            // Shows the number of grid rows on the tab.
            LoginAccessTab.Count = LoginAccessGrid.rowIds.Count;
        }

        /// <summary>
        ///     Binds the system administrator to the UI.
        /// </summary>
        private void BindCurrentLogin()
        {
            txtAdminUsername.Text = _currentLogin.Username;
            chkEnableIPRestrictions.Checked = _currentLogin.EnableIpAccessRestriction;
            chkAllowPasswordsAPI.Checked = _currentLogin.AllowPasswordsInAPI;
            chkAllowImpersonation.Checked = _currentLogin.AllowImpersonation;
            // The primary login always shows the fixed description text instead of its stored one.
            txtDescription.Text = _currentLogin.IsPrimaryAdmin ? GlobalStrings.PrimaryAdministrator : _currentLogin.Description;
            // Only ever enables the tab; Page_Load has already set it from the check box.
            if (chkEnableIPRestrictions.Checked)
            {
                LoginAccessTab.Enabled = true;
            }
        }

        /// <summary>
        /// Row type for the IP access grid. Its property names must match the field names given to
        /// the columns in SetupLoginAccessGrid.
        /// </summary>
        [SmartAssembly.Attributes.DoNotObfuscateType]
        private struct GridItem
        {
            public int Key { get; set; }
            public string Type { get; set; }
            public string Value { get; set; }
            public string Description { get; set; }
            public string LoginID { get; set; }
            public bool IsPrimaryAdmin { get; set; }
        }
    }
}
