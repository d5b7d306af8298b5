/*
 * Runs the page where a domain administrator or a user chooses between inherited folder auto-clean
 * rules and a list of their own, and views, adds and deletes items in that list. The level (domain
 * or user) is read from the query string on the first request and kept in view state. After that,
 * every call decides between the domain settings and the current user's mail settings fetched
 * through RemoteWrapper. LoadData sets the radio buttons and lock state from the stored
 * permissions, and SaveData stores the override flags. BuildGrid shows either the inherited
 * enabled rules read-only or the level's own editable list. Adding opens a separate window, while
 * deleting filters the stored list directly here.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web.UI;
using SmartAssembly.Attributes;
using ZallaLio.Config.AutoClean;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Logs;
using RenbeRix.Main;
using EvbeDex.Common.Text;

namespace RenbeRix.Main
{
    public partial class frmFolderAutoClean : CustomPage
    {
        /// <summary>
        /// Row shape bound to HyperGrid1; its property names are the field names the grid columns
        /// in BuildGrid refer to ("ID", "Item", "Type", "More").
        /// </summary>
        [DoNotObfuscateType]
        private class GridItem
        {
            public string ID { get; set; }

            public string Item { get; set; }

            public string Type { get; set; }

            public string More { get; set; }
        }

        /// <summary>
        /// True when the page edits domain-level settings and false for the current user's own
        /// settings; kept in view state so postbacks keep the level chosen on the first request.
        /// </summary>
        public bool VS_DomainLevel
        {
            get { return GetVSBool("VS_DomainLevel"); }
            set { ViewState["VS_DomainLevel"] = value; }
        }

        /// <summary>
        /// Wires the button, refresh and radio handlers before the base init runs. Both radios post
        /// back on change, so switching between inherited and own rules rebuilds the grid and tab
        /// state on the server at once.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            TabStrip.Options.TabChanged = "TabChanged";
            btnSave.Click += Skintextimagebutton1_Click;
            btnAdd.Click += AddTextImageButton_Click;
            Load += Page_Load;
            lnkRefresh.Click+= lnkRefresh_Click;
            btnDelete.Click +=DeleteIcon_Click;

            OverrideOffRadio.RadioButton.CheckedChanged += OverrideOffRadio_CheckedChanged;
            OverrideOffRadio.RadioButton.AutoPostBack = true;
            OverrideOnRadio.RadioButton.AutoPostBack = true;
            OverrideOnRadio.RadioButton.CheckedChanged += OverrideOnRadio_CheckedChanged;

            base.OnInit(e);
        }

        private void Page_Load(object sender, EventArgs e)
        {
            Title = Global.IsImpersonating ? GlobalStrings.FolderAutoClean + " [" + Global.CurrentUser.Domain + "]" : GlobalStrings.FolderAutoClean;
            contextAutoClean.CreateContext(HyperGrid1, btnEdit, btnDelete);

            // The level is decided only on the first request; later postbacks rely on the
            // view-state copy.
            if (!IsPostBack)
                VS_DomainLevel = Request.QueryString["level"] != null && Request.QueryString["level"].EqualsInvariant("domain");

            OverrideOffRadio.Text = Strings.Main.frmFolderAutoClean.OverrideOff;

            if (VS_DomainLevel)
            {
                // At domain level the page is left for the logout page unless the global settings
                // allow domain override, or the user is a domain administrator who is also
                // impersonating; for example, an impersonating domain admin stays even when domain
                // override is off globally.
                if (!RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser).AutoCleanSettings.AutoCleanAllowDomainOverride && (!Global.CurrentUser.SecurityFlags.IsDomainAdmin || !Global.IsImpersonating))
                {
                    Response.Redirect("../Logout.aspx");
                    return;
                }

                OverrideOnRadio.Text = Strings.Main.frmFolderAutoClean.OverrideOnDomain;
                chkAllowUserOverride.Text = Strings.Main.frmFolderAutoClean.AllowUserOverride;
                chkAllowUserOverride.Visible = true;
            }
            else
            {
                OverrideOnRadio.Text = Strings.Main.frmFolderAutoClean.OverrideOnUser;
                chkAllowUserOverride.Visible = false;
            }

            // Initial load order matters: the radio states from LoadData drive both BuildGrid and
            // UpdateTabStates, and the tab switch below checks the enabled state that
            // UpdateTabStates has just set.
            if (!IsPostBack)
            {
                LoadData();
                BuildGrid();

                UpdateTabStates();

                if (Request.QueryString["view"] != null && Request.QueryString["view"] != "" && TabStrip.Tabs[1].Enabled)
                    TabStrip.SelectedIndex = 1;
            }
        }

        /// <summary>
        /// Persists the current override choice before rebuilding, then clears the success message
        /// that SaveData set so a refresh shows no save notice.
        /// </summary>
        void lnkRefresh_Click(object sender, EventArgs e)
        {
            SaveData();
            ResultSuccess = "";
            BuildGrid();
        }

        /// <summary>
        /// Returns false when the key is missing or the stored value can't be cast to bool, because
        /// the cast failure is caught and ignored.
        /// </summary>
        public bool GetVSBool(string var)
        {
            var b = false;
            try
            {
                var o = ViewState[var];
                if (o != null)
                    b = (bool)o;
            }
            catch { }
            return b;
        }

        /// <summary>
        /// Gets the correct settings to work with if we are using defaults or not
        /// </summary>
        /// <param name="isDefaultSettings">True to use all default settings, false to use what we are looking at on this page</param>
        /// <returns>Returns the correct array of settings to use</returns>
        public AutoCleanSetting[] GetAppropriateAutoCleanSettings(bool isDefaultSettings)
        {
            // The level's own list is returned as stored, including disabled entries, since this
            // list is the one that gets edited and saved back.
            if (!isDefaultSettings)
            {
                return VS_DomainLevel
                    ? RemoteWrapper.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.Domain).AutoCleanDomainSettings
                    : RemoteWrapper.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress).AutoCleanUserSettings;
            }

            // Get the global settings, these are the ones we build our initial list off of
            var gs = RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser);
            var ds = RemoteWrapper.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.Domain);
            var defSettings = gs.AutoCleanSettings.AutoCleanGlobalSettings;
            defSettings = new List<AutoCleanSetting>(defSettings).Where(s => s.Enabled).ToArray();

            // At user level the domain's enabled rules replace the global ones only when the
            // domain has its override active and the global settings permit domain override; at
            // domain level the global enabled rules are always the default.
            if (!VS_DomainLevel && ds.AutoCleanOverrideActive && gs.AutoCleanSettings.AutoCleanAllowDomainOverride)
                defSettings = ds.AutoCleanDomainSettings.Where(s => s.Enabled).ToArray();
            // Domain level settings override global ones and can be used as a starting point for a user's defaults

            return defSettings;
        }

        /// <summary>
        /// Saves the correct settings
        /// </summary>
        /// <param name="settings">The new array of settings to save</param>
        public void SaveAppropriateAutoCleanSettings(AutoCleanSetting[] settings)
        {
            // Replaces the whole auto-clean list at the current level with the given array, writes
            // the settings object back, and records an administrative log entry.
            if (VS_DomainLevel)
            {
                var ds = RemoteWrapper.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.Domain);
                 ds.AutoCleanDomainSettings = settings;
                    RemoteWrapper.SetDomainSettings(Global.CurrentUser, Global.CurrentUser.Domain, ds);
                AdministrativeLog.Instance.Log(String.Format("Domain level auto clean settings edited on domain '{0}' by '{1}'", Global.CurrentUser.Domain, Global.CurrentUser.EmailAddress), EvbeDex.Common.Logging.LogLevels.Administrative);
            }                   
            else
            {
                var us = RemoteWrapper.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress); 
                us.AutoCleanUserSettings = settings;
                RemoteWrapper.SetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress, us);
                AdministrativeLog.Instance.Log(String.Format("User level auto clean settings edited for user '{0}' on domain '{1}' by '{2}'", Global.CurrentUser.EmailAddress, Global.CurrentUser.Domain, Global.CurrentUser.EmailAddress), EvbeDex.Common.Logging.LogLevels.Administrative);
            }                   
                
        }

        #region Control Events

        protected void AddTextImageButton_Click(object sender, EventArgs e)
        {
            // Forces the override on and saves it before the add window opens, so a new item goes
            // into a list that is in use; the success message is cleared and the grid rebuilt as
            // on refresh.
            OverrideOnRadio.Checked = true; SaveData(); ResultSuccess = ""; BuildGrid();
            var extra = string.Empty;
            if (VS_DomainLevel)
                extra = "?level=domain";
            
            var url = Path.Combine(EvbeDex.Web.WebPath.VirtualAppPath, "Main/frmFolderAutoCleanAdd.aspx" + extra);
            // Opens the add page in a 450 by 250 popup whose UpdateGrid callback lets the grid
            // refresh when it closes.
            ScriptManager.RegisterStartupScript(this, GetType(), "spawnwindow", string.Format("SpawnHyperWindow('{0}', 450, 250, UpdateGrid);", url), true);
        }

        #endregion

        #region BuildGrid

        /// <summary>
        /// Builds the grid of all our auto clean items
        /// </summary>
        private void BuildGrid()
        {
           // Columns are rebuilt on every call because the column set depends on which radio is
           // checked.
           ShowGridFooter = true;
           HyperGrid1.Columns = new List<EvbeDex.HyperControls.HGDataColumn>();

            // With the override off, the grid shows inherited defaults read-only, so the edit link
            // and checkbox columns are left out.
            HyperGrid1.IsStaticGrid = OverrideOffRadio.Checked;
            // When they are looking at the defaults we don't need edit/delete
            if (!HyperGrid1.IsStaticGrid)
            {
                var extraUrl = VS_DomainLevel ? "?level=domain" : "?level=user";
                // The {0} placeholder is filled with each row's ID, so the edit page gets the
                // setting's Guid along with the level.
                var editCol = new EvbeDex.HyperControls.HGUrlColumn("ID", EvbeDex.Web.WebPath.VirtualAppPath + "Main/frmFolderAutoCleanAdd.aspx" + extraUrl + "&edit={0}");
                HyperGrid1.Columns.Add(editCol);
                HyperGrid1.DoubleClickUrlColumn = editCol;
                HyperGrid1.DoubleClickCallback = "DoubleClick";

                HyperGrid1.Columns.Add(new EvbeDex.HyperControls.HGCheckBoxColumn("ID"));
            }
            HyperGrid1.Columns.Add(new EvbeDex.HyperControls.HGDataColumn("Item", GlobalStrings.Folder));
            HyperGrid1.Columns.Add(new EvbeDex.HyperControls.HGDataColumn("Type", GlobalStrings.Type) { HorizontalAlign = System.Web.UI.WebControls.HorizontalAlign.Center });
            HyperGrid1.Columns.Add(new EvbeDex.HyperControls.HGDataColumn("More", GlobalStrings.Settings));

            // Passing OverrideOffRadio.Checked picks the inherited enabled rules when off and the
            // level's own list when on.
            var settings = GetAppropriateAutoCleanSettings(OverrideOffRadio.Checked);

            // Date rules show their day threshold; any other type is shown as a size rule with its
            // process threshold and goal in MB.
            var autoCleanItems = settings.Select(setting => new GridItem
                {
                    ID = setting.Guid,
                    Item = FolderNameTranslater.UnTranslate(setting.FolderName),
					Type = setting.Type == AutoCleanType.Date ? GlobalStrings.Date : GlobalStrings.Size,
					More = setting.Type == AutoCleanType.Date ? String.Format(GlobalStrings.AutoCleanDateSettingsTemplate, setting.ThresholdDays) : String.Format(GlobalStrings.AutoCleanSizeSettingsTemplate, setting.ProcessThresholdMB, setting.ProcessGoalMB)
                }).ToList();

            HyperGrid1.DataSource = autoCleanItems;
            HyperGrid1.DataBind();
            // The folders tab caption count follows the number of rows just bound.
            FoldersTab.Count = autoCleanItems.Count;
        }

        #endregion
        #region LoadData/SaveData

        /// <summary>
        /// Loads the data from the remotewrapper
        /// </summary>
        private void LoadData()
        {
            var gs = RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser);
            var ds = RemoteWrapper.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.Domain);
            // At domain level the page is locked when the global settings forbid domain override;
            // the override radio counts as on only if the domain's flag is set and still
            // permitted, so a stale flag shows as off.
            if (VS_DomainLevel)
            {
                chkAllowUserOverride.Checked = ds.AutoCleanAllowUserOverride;

                if (!gs.AutoCleanSettings.AutoCleanAllowDomainOverride)
                {
                    OverrideOffRadio.Visible = false;
                    OverrideOnRadio.Visible = false;
                    SettingsLocked.Visible = true;
                    btnSave.Visible = false;
                    chkAllowUserOverride.Visible = false;
                }
                else
                {
                    OverrideOffRadio.Visible = true;
                    OverrideOnRadio.Visible = true;
                    SettingsLocked.Visible = false;
                    btnSave.Visible = true;
                    chkAllowUserOverride.Visible = true;
                }

                OverrideOnRadio.Checked = ds.AutoCleanOverrideActive && gs.AutoCleanSettings.AutoCleanAllowDomainOverride;
                OverrideOffRadio.Checked = !OverrideOnRadio.Checked;
                return;
            }

            var us = RemoteWrapper.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);
            chkAllowUserOverride.Checked = false;
            chkAllowUserOverride.Visible = false;
            // A user is locked out when either the global or the domain level withholds
            // permission, and the on state needs the user's flag plus both permissions.
            if (!gs.AutoCleanSettings.AutoCleanAllowDomainOverride || !ds.AutoCleanAllowUserOverride)
            {
                OverrideOffRadio.Visible = false;
                OverrideOnRadio.Visible = false;
                SettingsLocked.Visible = true;
                btnSave.Visible = false;
            }
            else
            {
                OverrideOffRadio.Visible = true;
                OverrideOnRadio.Visible = true;
                SettingsLocked.Visible = false;
                btnSave.Visible = true;
            }

            OverrideOnRadio.Checked = us.AutoCleanOverrideActive && gs.AutoCleanSettings.AutoCleanAllowDomainOverride && ds.AutoCleanAllowUserOverride;
            OverrideOffRadio.Checked = !OverrideOnRadio.Checked;
        }

        /// <summary>
        /// Save data to the Remote Wrapper
        /// </summary>
        private void SaveData()
        {
            try
            {
                // Only the override flags are written here (and, at domain level, the
                // allow-user-override box); the auto-clean item list itself stays untouched.
                if (VS_DomainLevel)
                {
                    var ds = RemoteWrapper.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.Domain);
                    ds.AutoCleanAllowUserOverride = chkAllowUserOverride.Checked;
                    ds.AutoCleanOverrideActive = OverrideOnRadio.Checked;
                    RemoteWrapper.SetDomainSettings(Global.CurrentUser, Global.CurrentUser.Domain, ds);
                    AdministrativeLog.Instance.Log(String.Format("Domain level auto clean settings edited on domain '{0}' by '{1}'", Global.CurrentUser.Domain, Global.CurrentUser.EmailAddress), EvbeDex.Common.Logging.LogLevels.Administrative);
                }
                else
                {
                    var us = RemoteWrapper.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);
                    us.AutoCleanOverrideActive = OverrideOnRadio.Checked;
                    RemoteWrapper.SetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress, us);
                    AdministrativeLog.Instance.Log(String.Format("User level auto clean settings edited for user '{0}' on domain '{1}' by '{2}'", Global.CurrentUser.EmailAddress, Global.CurrentUser.Domain, Global.CurrentUser.EmailAddress), EvbeDex.Common.Logging.LogLevels.Administrative);
                }

                ResultSuccess = GlobalStrings.SettingsSaved;
            }
            catch
            {
                ResultFailure = GlobalStrings.FailedToSaveSettings;
            }
        }

        #endregion
        #region Event Controls

        private void Skintextimagebutton1_Click(object sender, EventArgs e)
        {
            SaveData();
            BuildGrid();
        }

        void OverrideOnRadio_CheckedChanged(object sender, EventArgs e)
        {
            BuildGrid();
            UpdateTabStates();
        }

        void OverrideOffRadio_CheckedChanged(object sender, EventArgs e)
        {
            BuildGrid();
            UpdateTabStates();
        }

        /// <summary>
        /// The folders tab (index 1) is usable only while the own-list override is on.
        /// </summary>
        private void UpdateTabStates()
        {
            TabStrip.Tabs[1].Enabled = OverrideOnRadio.Checked;
        }

        private void DeleteItem(string delID)
        {
            // Each deletion re-reads the stored list, drops entries whose Guid matches, and saves
            // the rest, so deleting several rows is a sequence of separate read-modify-write round
            // trips.
            SaveAppropriateAutoCleanSettings(GetAppropriateAutoCleanSettings(false).Where(acs => !acs.Guid.EqualsInvariant(delID)).ToArray());
        }
        protected void EditIcon_Click(object sender, EventArgs e)
        {
            // Forces the override on and saves it, so the list being edited is the one in use.
            OverrideOnRadio.Checked = true;
            SaveData();
        }
        protected void DeleteIcon_Click(object sender, EventArgs e)
        {
            // CheckedRows holds the IDs of the checked-box column, which are setting Guids;
            // afterwards the grid is rebuilt and the folders tab reselected.
            foreach (string guid in HyperGrid1.CheckedRows)
                DeleteItem(guid);
            BuildGrid();
            TabStrip.SelectedIndex = 1;
        }
        protected void HyperGrid1_RegenerateGrid(object sender, EventArgs args)
        {
            BuildGrid();
        }

        #endregion
    }
}
