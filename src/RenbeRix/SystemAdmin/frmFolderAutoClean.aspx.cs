/*
 * Administers global folder auto-clean: an options tab holds two checkboxes, and a folders tab
 * lists the auto-clean rules. LoadData reads the global mail settings and fills both tabs.
 * SaveData writes back only the two options. Delete removes the checked rules by Guid. Adding and
 * editing go through frmFolderAutoCleanAdd.aspx in a popup window. Each action ends with LoadData,
 * so the grid and the tab count show the stored settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using SmartAssembly.Attributes;
using EvbeDex.Common.Logging;
using EvbeDex.Web;
using RenbeRix.HelperClasses;
using EvbeDex.HyperControls;
using EvbeDex.Web.WebControls;
using System.Web.UI;
using ZallaLio.Config;

namespace RenbeRix.SystemAdmin
{
	public class frmFolderAutoClean : CustomPage
	{
		protected EvbeDex.Web.WebControls.MenuBar menuFolderAutoClean;
		protected EvbeDex.Web.WebControls.MenuItem btnSave;
		protected EvbeDex.Web.WebControls.MenuItem btnAdd;
		protected EvbeDex.Web.WebControls.MenuItem btnEdit;
		protected EvbeDex.Web.WebControls.MenuItem btnDelete;
		protected EvbeDex.Web.WebControls.MenuContext contextMenuFolderAutoClean;
		protected EvbeDex.HyperControls.HyperTabStrip TabStrip;
		protected EvbeDex.HyperControls.HyperTabItem Tab1;
		protected EvbeDex.HyperControls.HyperTabItem Tab2;
		protected System.Web.UI.UpdatePanel UpdatePanel2;
		protected EvbeDex.HyperControls.HyperMultiPage MP1;
		protected EvbeDex.HyperControls.HyperPageView OptionsTab;
		protected EvbeDex.HyperControls.SettingsContainer SettingsContainer1;
		protected EvbeDex.HyperControls.CheckBoxSetting chkAllowDomainOverride;
		protected EvbeDex.HyperControls.CheckBoxSetting chkAllowInbox;
		protected EvbeDex.HyperControls.HyperPageView FoldersTab;
		protected EvbeDex.HyperControls.HyperGrid HyperGrid1;
		protected System.Web.UI.WebControls.LinkButton lnkRefresh;

        protected override void OnInit(EventArgs e)
        {
			// Names the client-side function the tab strip calls when the selected tab changes.
			TabStrip.Options.TabChanged = "TabChanged";
			Load += new EventHandler(frmFolderAutoClean_Load);
			lnkRefresh.Click += new EventHandler(lnkRefresh_Click);
            btnAdd.Click += new EventHandler( btnAdd_Click );
            btnDelete.Click += new EventHandler( btnDelete_Click );
			btnSave.Click += new System.EventHandler(SaveTextImageButton_Click);
            base.OnInit(e);
        }

        private void btnAdd_Click( object sender, EventArgs e )
        {
            // The add page path is built from the application's virtual root.
            string url = EvbeDex.Web.WebPath.VirtualAppPath + "SystemAdmin/frmFolderAutoCleanAdd.aspx";
            // Opens a 450 by 250 window on the add page, with UpdateGrid passed as the callback.
            // The "spawnwindow" key registers the script once per response.
            ScriptManager.RegisterStartupScript(this, GetType(), "spawnwindow", String.Format(@"SpawnHyperWindow('{0}',450, 250,UpdateGrid);", url), true);
            LoadData();
        }

		private void lnkRefresh_Click(object sender, System.EventArgs e)
		{
			LoadData();
		}

        private void btnDelete_Click( object sender, EventArgs e )
        {
            // Each checked uid is a rule Guid, as bound to the checkbox column in LoadData.
            foreach (string delGuid in HyperGrid1.CheckedRows)
            {
                // Settings are re-read and written back once for each checked rule, so every
                // deletion is a separate round trip.
                var gms = RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser);
                // Keeps every rule whose Guid does not match delGuid. A Guid that matches nothing
                // leaves the array unchanged, but it is still written back and logged.
                gms.AutoCleanSettings.AutoCleanGlobalSettings = gms.AutoCleanSettings.AutoCleanGlobalSettings.Where(acs => !acs.Guid.EqualsInvariant(delGuid)).ToArray();
                RemoteWrapper.SetGlobalMailSettings(Global.CurrentAdmin, gms);
                HelperClasses.Logs.AdministrativeLog.Instance.Log(String.Format("System folder auto-clean rule deleted by '{0}'", Global.CurrentAdmin), LogLevels.Information);
            }

            LoadData();
        }

		private void frmFolderAutoClean_Load(object sender, System.EventArgs e)
		{
			Title = GlobalStrings.FolderAutoClean;

			// The context menu on the grid offers the edit and delete items.
			contextMenuFolderAutoClean.CreateContext(HyperGrid1, null, btnEdit, btnDelete);
			if (!IsPostBack)
			{
				LoadData();
				// A non-empty "view" query value opens the second tab, but only when that tab is
				// enabled.
				if (Request.QueryString["view"] != null && Request.QueryString["view"] != "" && TabStrip.Tabs[1].Enabled)
				{
					TabStrip.SelectedIndex = 1;
				}
			}
		}
        private void LoadData()
        {
            // One read of the settings feeds both tabs.
            var gms = RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser);

            // Options Tab
            chkAllowDomainOverride.Checked = gms.AutoCleanSettings.AutoCleanAllowDomainOverride;
            chkAllowInbox.Checked = gms.AutoCleanSettings.AutoCleanAllowInbox;

            // Folders Tab
            var autoCleanRules = gms.AutoCleanSettings.AutoCleanGlobalSettings.Select(p => new GridData()
                {
                    Item = EvbeDex.Common.Text.FolderNameTranslater.Translate(p.FolderName),
                    isEnabled = p.Enabled,
                    uid = p.Guid,
                    editUrl = EvbeDex.Web.WebPath.VirtualAppPath + "SystemAdmin/frmFolderAutoCleanAdd.aspx?edit=" + p.Guid,
                    Type = (p.Type == ZallaLio.Config.AutoClean.AutoCleanType.Date ? GlobalStrings.Date : GlobalStrings.Size),
                    More = (p.Type == ZallaLio.Config.AutoClean.AutoCleanType.Date ?
                       String.Format(GlobalStrings.AutoCleanDateSettingsTemplate, p.ThresholdDays) :
                       String.Format(GlobalStrings.AutoCleanSizeSettingsTemplate, p.ProcessThresholdMB, p.ProcessGoalMB))
                }).ToList();

            // Columns
            HyperGrid1.Columns = new List<HGDataColumn>()
			{
				new HGUrlColumn("editUrl"),
                new HGCheckBoxColumn("uid"),
                new HGDataColumn("Item", GlobalStrings.Folder),
                new HGTextStatusColumn("isEnabled") { MinWidth = System.Web.UI.WebControls.Unit.Pixel( 70 ), MaxWidth = System.Web.UI.WebControls.Unit.Pixel( 70 ) },
				new HGDataColumn("Type", GlobalStrings.Type) { HorizontalAlign = System.Web.UI.WebControls.HorizontalAlign.Center },
				new HGDataColumn("More", GlobalStrings.Settings)
            };

            // Bindings
            HyperGrid1.DoubleClickUrlColumn = (EvbeDex.HyperControls.HGUrlColumn)HyperGrid1.Columns[0];
            // DoubleClickUrlColumn above takes Columns[0], the editUrl column, so reordering the
            // column list changes what a double-click opens.
            HyperGrid1.DoubleClickCallback = "DoubleClick";
            // The Delete key triggers the same delete script as btnDelete.
            HyperGrid1.DeleteKeyCallback = btnDelete.GetDeleteScriptName();

            // Each rule is mapped to one row. The folder name is translated for display, and Type
            // shows Date or Size. More formats ThresholdDays for date rules, or ProcessThresholdMB
            // and ProcessGoalMB for size rules. editUrl carries the rule Guid as the edit query
            // value.
            HyperGrid1.DataSource = autoCleanRules;
            HyperGrid1.DataBind();

            // The folders tab shows the number of rules.
            Tab2.Count = autoCleanRules.Count;
        }

        /// <summary>
        /// Writes back only the two option flags; the rule list is saved unchanged. Any exception
        /// during the read or the write shows the failure message, and nothing is logged.
        /// </summary>
        private void SaveData()
        {
            try
            {
                // Options Tab
                var gms = RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser);
                gms.AutoCleanSettings.AutoCleanAllowDomainOverride = chkAllowDomainOverride.Checked;
                gms.AutoCleanSettings.AutoCleanAllowInbox = chkAllowInbox.Checked;

                RemoteWrapper.SetGlobalMailSettings(Global.CurrentAdmin, gms);
                HelperClasses.Logs.AdministrativeLog.Instance.Log(String.Format("System folder auto-clean settings edited by '{0}'", Global.CurrentAdmin), LogLevels.Verbose);
                ResultSuccess = GlobalStrings.SettingsSaved;
            }
            catch { ResultFailure = GlobalStrings.FailedToSaveSettings; }
        }

        /// <summary>
        /// Row type for the grid. Columns and DoubleClickUrlColumn find these properties by their
        /// string names, so renaming one breaks the binding.
        /// </summary>
        [DoNotObfuscateType]
        private class GridData
        {
            public string Item { get; set; }
            public string Type { get; set; }
            public string More { get; set; }
            public string uid { get; set; }
            public string editUrl { get; set; }
            public bool isEnabled { get; set; }
        }
		/// <summary>
		/// After SaveData, LoadData shows the stored values; if the save failed, the checkboxes
		/// return to the values still on the server.
		/// </summary>
		protected void SaveTextImageButton_Click(object sender, System.EventArgs e)
		{
			SaveData();
			LoadData();
		}
    }
}
