/*
 * Creates or edits one system-folder auto-clean rule in a popup page. On the first request it
 * fills the type and folder lists, then either loads the rule whose GUID is in the "edit" query
 * parameter or fills default values, and then applies the visibility that depends on the type.
 * Saving validates the form and builds a size-based or date-based AutoCleanSetting from it. It
 * then reads the whole global mail settings, replaces or appends the rule in the
 * AutoCleanGlobalSettings array, writes the settings back and logs the change. The page closes
 * itself through a client script after a save, or when the rule being edited cannot be found.
 */
using ZallaLio.Config;
using ZallaLio.Config.AutoClean;
using ZallaLio.Config.GlobalSettings;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Logs;
using EvbeDex.Common.Logging;
using EvbeDex.Web;
using EvbeDex.Web.WebControls;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace RenbeRix.SystemAdmin
{
    /// <summary>
    /// The code behind for frmFolderAutoCleanAdd
    /// </summary>
    public class frmFolderAutoCleanAdd : CustomPage
    {
        protected EvbeDex.Web.Controls.ButtonBarIcon CancelTextImageButton;
        protected EvbeDex.Web.Controls.ButtonBarIcon SaveTextImageButton;
        protected System.Web.UI.UpdatePanel UpdatePanel2;
        protected EvbeDex.HyperControls.SettingsContainer SettingsContainer1;
        protected EvbeDex.HyperControls.DropDownSetting ddFolder;
        protected EvbeDex.HyperControls.DropDownSetting drpType;
        protected EvbeDex.HyperControls.NumberSetting txtDays;
        protected EvbeDex.HyperControls.NumberSetting txtBefore;
        protected EvbeDex.HyperControls.NumberSetting txtAfter;
        protected EvbeDex.HyperControls.CheckBoxSetting chkEnable;

        /// <summary>
        /// Gets the GUID of whatever here we're handling, whether new or existing
        /// </summary>
        private string EditGuid
        {
            // Returns an empty string when the query has no "edit" key, and the rest of the page
            // treats that empty value as meaning a new rule.
            get { return Request.QueryString["edit"] ?? ""; }
        }

        /// <summary>
        /// Initializes the controls on the page
        /// </summary>
        /// <param name="e">EventArgs</param>
        protected override void OnInit(EventArgs e)
        {
            //Hook events
            SaveTextImageButton.Click += SaveTextImageButton_Click;
            // Page_Load is wired here instead of through auto event wiring, so the handler runs
            // only because of this line.
            Load += new EventHandler(Page_Load);
            drpType.SelectedIndexChanged += drpType_SelectedIndexChanged;

            // The handlers are attached before the base OnInit runs, so they are in place for the
            // whole page lifecycle.
            base.OnInit(e);
        }

        /// <summary>
        /// Handles the Page Load event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
        protected void Page_Load(object sender, EventArgs e)
        {
            Title = GlobalStrings.Rule;

            if (!IsPostBack)
            {
                // List items are added only on the first request, and view state carries them
                // across postbacks, so adding them on every load would duplicate them.
                drpType.Items.Add(new ListItem(GlobalStrings.Size, "size"));
                drpType.Items.Add(new ListItem(GlobalStrings.Date, "date"));

                ddFolder.Items.Clear();
                // Each folder's value is the exact name saved in the rule's FolderName, and
                // SetupEdit matches against these values.
                ddFolder.Items.Add("Deleted Items", "Deleted Items");
                ddFolder.Items.Add("Junk E-Mail", "Junk E-Mail");
                ddFolder.Items.Add("Sent Items", "Sent Items");
                ddFolder.Items.Add("Inbox", "Inbox");


                if (EditGuid != "")
                    SetupEdit();
                else
                    SetupNew();

                // Calls the handler directly with null arguments to set the starting field
                // visibility after SetupNew or SetupEdit has chosen the type. The handler reads
                // only drpType, so the null sender and args are never used.
                drpType_SelectedIndexChanged(null, null);
            }
        }

        /// <summary>
        /// Sets up for a new entry
        /// </summary>
        private void SetupNew()
        {
            // These defaults match the values SetupEdit puts into the fields that the loaded
            // rule's type does not use.
            chkEnable.Checked = true;
            drpType.SelectedValue = "size";
            txtBefore.Text = "10";
            txtAfter.Text = "5";
            txtDays.Text = "30";
        }

        /// <summary>
        /// Sets up for an editing
        /// </summary>
        private void SetupEdit()
        {
            GlobalMailSettingsData settingsData = RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser);
            // Finds the rule by exact GUID match in the current global list, and gets null when no
            // rule has that GUID.
            AutoCleanSetting setting = settingsData.AutoCleanSettings.AutoCleanGlobalSettings.FirstOrDefault(p => p.Guid == EditGuid);

            if (setting == null)
            {
                // If the rule is not found, the popup is told to close and no fields are filled.
                ScriptManager.RegisterStartupScript(this, GetType(), "closepopup", "ClosePopup();", true);
                return;
            }

            try
            {
                // Assigning a value that is not among the items can throw, and the catch below
                // handles that case.
                ddFolder.SelectedValue = setting.FolderName;
            }
            catch
            {
                try
                {
                    //Dunno why this is needed, but the exact case of the list needs to match
                    //setting.FolderName, or it doesn't set properly. (tested in Edge)
                    foreach(ListItem li in ddFolder.Items.Cast<ListItem>().Where(li => li.Value.EqualsInvariant(setting.FolderName)))
                        ddFolder.SelectedValue = li.Value;
                }
                catch { }
            }

            chkEnable.Checked = setting.Enabled;
            // The type decides which fields get real values. For example, a date rule with
            // ThresholdDays 14 shows "14" in txtDays, while txtBefore and txtAfter get the
            // SetupNew defaults "10" and "5".
            drpType.SelectedValue = (setting.Type == AutoCleanType.Size) ? "size" : "date";
            txtBefore.Text = (setting.Type == AutoCleanType.Size) ? setting.ProcessThresholdMB.ToString() : "10";
            txtAfter.Text = (setting.Type == AutoCleanType.Size) ? setting.ProcessGoalMB.ToString() : "5";
            txtDays.Text = (setting.Type == AutoCleanType.Size) ? "30" : setting.ThresholdDays.ToString();
        }
        
        /// <summary>
        /// Saves an edit
        /// </summary>
        private void SaveEdit()
        {
            try
            {
                // All three numbers are parsed whatever the type is. A field that is not numeric
                // throws into the catch below, so nothing is saved and no log entry is written.
                int processThreshold = Int32.Parse(txtBefore.Text),
                    processGoal = Int32.Parse(txtAfter.Text),
                    thresholdDays = Int32.Parse(txtDays.Text);

                // The size constructor takes the threshold and goal in MB, while the date
                // constructor takes only the day count. The existing GUID is kept, so the rule
                // keeps its identity.
                AutoCleanSetting autoCleanSetting = drpType.SelectedValue.EqualsInvariant("size") ? 
                    new AutoCleanSetting(EditGuid, ddFolder.SelectedValue, chkEnable.Checked, processThreshold, processGoal) :
                    new AutoCleanSetting(EditGuid, ddFolder.SelectedValue, chkEnable.Checked, thresholdDays);

                GlobalMailSettingsData settingsData = RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser);
                // Replaces in place the entry whose Guid matches and keeps the order of the array.
                // If no entry matches, the array is written back unchanged.
                settingsData.AutoCleanSettings.AutoCleanGlobalSettings = settingsData.AutoCleanSettings.AutoCleanGlobalSettings.Select(p => p.Guid == EditGuid ? autoCleanSetting : p).ToArray();
                // The settings are read using CurrentUser and written back using CurrentAdmin.
                RemoteWrapper.SetGlobalMailSettings(Global.CurrentAdmin, settingsData);
                AdministrativeLog.Instance.Log(string.Format("System folder auto-clean rule edited by '{0}'", Global.CurrentAdmin), LogLevels.Information);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Saves info for a new entry
        /// </summary>
        private void SaveNew()
        {
            if (!ValidateSettingsAndResize())
                return;

            try
            {
                int processThreshold = Int32.Parse(txtBefore.Text),
                    processGoal = Int32.Parse(txtAfter.Text),
                    thresholdDays = Int32.Parse(txtDays.Text);

                AutoCleanSetting autoCleanSetting = drpType.SelectedValue.EqualsInvariant("size") ? 
                    new AutoCleanSetting(Guid.NewGuid().ToString(), ddFolder.SelectedValue, chkEnable.Checked, processThreshold, processGoal) :
                    new AutoCleanSetting(Guid.NewGuid().ToString(), ddFolder.SelectedValue, chkEnable.Checked, thresholdDays);

                GlobalMailSettingsData settingsData = RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser);
                // The array is copied into a list so the rule can be appended, and then it is
                // turned back into an array. The new rule goes last.
                List<AutoCleanSetting> autoCleanGlobalSettings = settingsData.AutoCleanSettings.AutoCleanGlobalSettings.ToList();
                autoCleanGlobalSettings.Add(autoCleanSetting);
                settingsData.AutoCleanSettings.AutoCleanGlobalSettings = autoCleanGlobalSettings.ToArray();
                RemoteWrapper.SetGlobalMailSettings(Global.CurrentAdmin, settingsData);
                AdministrativeLog.Instance.Log(string.Format("Sytem folder auto-clean rule added by '{0}'", Global.CurrentAdmin), LogLevels.Information);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Handles the save click button.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        public void SaveTextImageButton_Click(object sender, EventArgs e)
        {
            if (!ValidateSettingsAndResize())
                return;

            // The choice between edit and add depends only on whether the "edit" query parameter
            // is present.
            if(EditGuid != "")
                SaveEdit();
            else
                SaveNew();

            // The close script is registered even if SaveEdit or SaveNew caught an exception,
            // because both of them swallow errors.
            ScriptManager.RegisterStartupScript(this, GetType(), "closepopup", "ClosePopup();", true);
        }

        /// <summary>
        /// Handles the SelectedIndexChanged event of the drpType control
        /// </summary>
        /// <param name="sender">The source of the event</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data</param>
        protected void drpType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // For "size", the before and after MB fields are shown and the days field is hidden.
            // Any other value, that is "date", does the reverse.
            txtBefore.Visible = drpType.SelectedValue == "size";
            txtAfter.Visible = drpType.SelectedValue == "size";
            txtDays.Visible = drpType.SelectedValue != "size";
            // Asks the client to resize the popup, because showing or hiding fields changes the
            // height of the content.
            ScriptManager.RegisterStartupScript(this, GetType(), "resize", "resizeWin();", true);
        }
    }
}
