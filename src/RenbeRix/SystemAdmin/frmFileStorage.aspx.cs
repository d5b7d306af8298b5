using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using ZallaLio.Config.GlobalSettings;
using ZallaLio.Config;
using EvbeDex.Web;
using RenbeRix.HelperClasses.Logs;
using EvbeDex.Web.WebControls;
using System.Web.UI.WebControls;
using EvbeDex.HyperControls;
using RenbeRix.HelperClasses;

namespace RenbeRix.SystemAdmin
{
    /// <summary>
    /// Represents functionality for the file storage form
    /// </summary>
    public partial class frmFileStorage : CustomPage
    {
        /// <summary>
        /// Page initialization, bind events that are not handled in the .designer.cs
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            Tabs.Options.TabChanged = "TabChanged";
            lnkRefresh.Click += lnkRefresh_Click;
            btnSave.Click +=SaveButtonOnClick;
            btnNew.Click += BlackListNewButtonOnClick;
            btnDelete.Click += BlackListDeleteButtonOnClick;
            BlackListGrid.RegenerateGrid += RegenerateGrid;
            BlackListGrid.DeleteKeyCallback = btnDelete.GetDeleteScriptName();

            Title = GlobalStrings.FileStorage;
        }

        /// <summary>
        /// Handler for the Page Load event
        /// </summary>
        /// <param name="sender">The object that fired this event</param>
        /// <param name="e">The arguments for this event</param>
        protected void Page_Load(object sender, EventArgs e)
        {
            Title = GlobalStrings.FileStorage;

            // The grid columns are rebuilt on every request, postbacks included, because they are
            // not kept between requests.
            RegenerateGrid(sender, e);
            contextMenuFileStorage.CreateContext(BlackListGrid, null, btnEdit, btnDelete);
            if (!IsPostBack)
            {
                if (Request["t"].HasValue())
                {
                    // A "t" value that is not a number throws here. Any number is assigned to the
                    // tab index without a range check.
                    int index = Convert.ToInt32(Request["t"]);
                    Tabs.SelectedIndex = index;
                }
            
                BindForm();
            }
        }

        /// <summary>
        /// Handler for the refresh link button
        /// </summary>
        /// <param name="sender">The object that fired this event</param>
        /// <param name="e">The arguments for this event</param>
        private void lnkRefresh_Click(object sender, EventArgs e)
        {
            GlobalMailSettingsData settings = RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser);
            RegenerateGrid(sender, e);
            BindGrids(settings);
        }

        #region Events
        /// <summary>
        /// Save button click
        /// </summary>
        /// <param name="sender">the object that fired the event</param>
        /// <param name="args">the event arguments</param>
        private void SaveButtonOnClick(object sender, EventArgs args)
        {  
            if (!ValidateSettings())
            {
                ResultFailure = GlobalStrings.FailedToSaveSettings;
                return;
            }

            try
            {
                SaveOptions();
                ResultSuccess = GlobalStrings.SettingsSaved;

                GlobalMailSettingsData settings = RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser);
                RegenerateGrid(sender, args);
                BindGrids(settings);
            }
            catch (Exception)
            {
                ResultFailure = GlobalStrings.FailedToSaveSettings;
            }
}

        /// <summary>
        /// Re-Generates the grid with columns.
        /// </summary>
        /// <param name="sender">the object that fired the event</param>
        /// <param name="args">the event arguments</param>
        private void RegenerateGrid(object sender, EventArgs args)
        {
            BlackListGrid.Columns = new List<HGDataColumn> {
                new HGCheckBoxColumn("ID"),
                new HGUrlColumn("ID", WebPath.VirtualAppPath + "SystemAdmin/frmFileStorageEntry.aspx?type=bl&id={0}"),
                new HGDataColumn("Extension", GlobalStrings.Extension) { HtmlEncode = true },
                new HGDataColumn("Description", GlobalStrings.Description) { HtmlEncode = true }
            };
            BlackListGrid.DoubleClickUrlColumn = (HGUrlColumn)BlackListGrid.Columns[1];
            BlackListGrid.DoubleClickCallback = "DoubleClick";
        }

        /// <summary>
        /// Loads the values from settings into the form controls
        /// </summary>
        private void BindForm()
        {
            GlobalMailSettingsData settings = RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser);
            // When the limit is disabled, the size box keeps its markup default and does not show
            // the stored value.
            if (settings.FileStorageSettings.FileRestriction.MaxSizeEnabled)
            {
                MaxFileSize.Checked = true;
                MaxFileSize.Text = settings.FileStorageSettings.FileRestriction.MaxSizeInKb.ToString();
            }
            if (settings.FileStorageSettings.StorageUrl.urlOverrideEnabled)
            {
                OverrideUrl.Checked = true;
                OverrideUrl.Text = settings.FileStorageSettings.StorageUrl.urlOverride;
            }
            else
                OverrideUrl.Text = WebPath.HttpAbsoluteRootPath;
            BindGrids(settings);
        }

        /// <summary>
        /// Binds the form settings to the grid
        /// </summary>
        /// <param name="settings">The settings to bind the grid to</param>
        private void BindGrids(GlobalMailSettingsData settings)
        {
            List<FileRestrictionInfo> entries = settings.FileStorageSettings.FileRestriction.BlackList;
            // The list is sorted by extension for display only; the stored order is left
            // unchanged.
            entries = entries.OrderBy(fri => fri.Extension).ToList();
            BlackListGrid.QuickBind(entries);
            BlacklistTab.Count = entries.Count;
        }

        /// <summary>
        /// Saves the settings on the form
        /// </summary>
        private void SaveOptions()
        {
            GlobalMailSettingsData settings = RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser);

            // int.Parse throws on empty or non-numeric text. The size is saved even when the
            // checkbox is off.
            settings.FileStorageSettings.FileRestriction.MaxSizeInKb = int.Parse(MaxFileSize.Text);
            settings.FileStorageSettings.FileRestriction.MaxSizeEnabled = MaxFileSize.Checked;

            string urlCheck = OverrideUrl.Text.Contains("://") ? "" : "http://";
            string url = string.Format("{0}{1}", urlCheck, OverrideUrl.Text);
            if (!url.EndsWith("/"))
                url = string.Format("{0}{1}", url, "/");

            // The normalized URL is written back into the control so the form shows what was
            // saved.
            OverrideUrl.Text = url;

            settings.FileStorageSettings.StorageUrl.urlOverride = OverrideUrl.Text;
            settings.FileStorageSettings.StorageUrl.urlOverrideEnabled = OverrideUrl.Checked;

            RemoteWrapper.SetGlobalMailSettings(Global.CurrentAdmin, settings);
            HelperClasses.Logs.AdministrativeLog.Instance.Log(string.Format("File storage options edited by '{0}'", Global.CurrentAdmin), EvbeDex.Common.Logging.LogLevels.Information);
        }

        /// <summary>
        /// Handles the New action from the Grid toolbar in the form
        /// </summary>
        /// <param name="sender">the object that fired the event</param>
        /// <param name="args">the event arguments</param>
        private void BlackListNewButtonOnClick(object sender, EventArgs args)
        {
            if (!ValidateSettingsAndResize())
            {
                ResultFailure = GlobalStrings.FailedToSaveSettings;
                return;
            }
            else
            {
                // The current options are saved before the entry popup opens, so edits made on the
                // form are not lost when the grid refreshes.
                SaveOptions();
                string url = WebPath.VirtualAppPath + "SystemAdmin/frmFileStorageEntry.aspx?type=bl";
                // UpdateGrid is passed as the popup's callback so the grid reloads after the entry
                // is saved.
                ScriptManager.RegisterStartupScript(this, GetType(), "spawnwindow", string.Format("SpawnHyperWindow('{0}',400,165,UpdateGrid);", url), true);
                GlobalMailSettingsData settings = RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser);
                RegenerateGrid(sender, args);
                BindGrids(settings);
            }
        }

        /// <summary>
        /// Handles the Delete action from the Grid toolbar in the form
        /// </summary>
        /// <param name="sender">the object that fired the event</param>
        /// <param name="args">the event arguments</param>
        private void BlackListDeleteButtonOnClick(object sender, EventArgs args)
        {
            // Options are saved first, and settings are then read again so the delete works on the
            // stored copy that includes them.
            if (!ValidateSettings())
            {
                ResultFailure = GlobalStrings.FailedToSaveSettings;
                return;
            }
            SaveOptions();
            GlobalMailSettingsData settings = RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser);
            
            // The checked row values are grid ID strings. new Guid throws if one of them is not a
            // valid GUID.
            List<System.Guid> selectedIds = BlackListGrid.CheckedRows.Select( id => new System.Guid(id) ).ToList();
            int removedCount = settings.FileStorageSettings.FileRestriction.BlackList.RemoveAll(fri => selectedIds.Contains(fri.ID));
            
            // Settings are written and logged only when at least one entry was really removed.
            if (removedCount > 0)
            {
                RemoteWrapper.SetGlobalMailSettings(Global.CurrentAdmin, settings);
                HelperClasses.Logs.AdministrativeLog.Instance.Log(string.Format("File storage blacklist option deleted by '{0}'", Global.CurrentAdmin), EvbeDex.Common.Logging.LogLevels.Warning);
            }
            RegenerateGrid(sender, args);
            BindGrids(settings);
        }
        #endregion

    }
}
