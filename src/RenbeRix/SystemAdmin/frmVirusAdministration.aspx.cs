/*
 * Shows and saves the server's antivirus settings, which are split between the global mail
 * settings (quarantine and command-line scanner) and the global spam settings (ClamAV and
 * Commtouch). Every request applies the license-dependent checkbox labels and then enables the
 * ClamAV, command-line and Commtouch tabs from their checkboxes. Only the first request fills the
 * lists and loads stored values. Saving re-reads both settings objects from the server, overlays
 * the form values and writes each back. The update button clears the ClamAV definitions date and
 * reloads the form.
 */
using GlobalMailSettingsData = ZallaLio.Config.GlobalMailSettingsData;
using System;
using System.Web;
using System.Web.UI.WebControls;
using EvbeDex.Common.Logging;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Logs;
using RenbeRix.HelperClasses.Misc;
using EvbeDex.HyperControls;
using ZallaLio.Config.GlobalSettings;
using EvbeDex.LicensingEx;
using EvbeDex.Web.WebControls;
using System.Web.UI;
using ZallaLio.RemoteInterface;
using ZallaLio.RemoteInterface.DataClasses;
using ListItem = System.Web.UI.WebControls.ListItem;
using MenuItem = EvbeDex.Web.WebControls.MenuItem;

namespace RenbeRix.SystemAdmin
{
	public class frmVirusAdministration : CustomPage
	{
		protected MenuBar menuVirusAdmin;
        protected MenuItem btnSave;
        protected MenuItem btnUpdate;
		protected UpdatePanel UpdatePanel1;
		protected HyperTabStrip TabStrip;
		protected HyperTabItem Tab1;
		protected HyperTabItem Tab2;
		protected HyperTabItem Tab3;
		protected HyperTabItem Tab4;
		protected UpdatePanel UpdatePanel2;
		protected HyperMultiPage MP1;
		protected HyperPageView OptionsTab;
		protected SettingsContainer SettingsContainer4;
        protected DropDownSetting lstVirusQuarantine;
        protected FilePathSetting txtPath;
		protected CheckBoxSetting chkClamEnabled;
        protected CheckBoxSetting chkCommandEnabled;
        protected CheckBoxSetting chkCommtouchEnabled;
		protected HyperPageView ClamTab;
        protected IPSetting txtClamIPAddress;
        protected NumberSetting txtClamPort;
        protected CheckBoxSetting chkClamRemote;
        protected NumberSetting txtClamTimeout;
        protected NumberSetting txtClamFailures;
		protected TextSetting litLastUpdate;
		protected HyperPageView CommandTab;
		protected SettingsContainer SettingsContainer2;
		protected TextSetting txtCommandLine;
		protected HyperPageView CommtouchTab;
		protected SettingsContainer SettingsContainer3;
		protected SettingsHeader VirusHeader;
		protected DropDownSetting ddlVirusAction;
		protected TextSetting txtVirusActionData;
		protected SettingsHeader HighHeader;
		protected DropDownSetting ddlHighAction;
		protected TextSetting txtHighActionData;
		protected SettingsHeader MediumHeader;
		protected DropDownSetting ddlMediumAction;
		protected TextSetting txtMediumActionData;
		
		#region Base Class Event Handlers

		/// <summary>
		/// The three enable checkboxes post back on change so that the Load handler runs again and
		/// re-enables or disables the matching tabs. The three Commtouch action lists share one
		/// change handler.
		/// </summary>
		protected override void OnInit(EventArgs e)
		{
			this.Load += new EventHandler(this.frmVirusAdministration_Load);
			
			this.TabStrip.Options.TabChanged = "TabChanged";
			this.chkClamEnabled.CheckBox.AutoPostBack = true;
			this.chkCommtouchEnabled.CheckBox.AutoPostBack = true;
			this.chkCommandEnabled.CheckBox.AutoPostBack = true;

			// The sender is the inner DropDownList, and AdjustCommtouchDisplay compares it by
			// reference against each setting's list to decide which data box to toggle.
			EventHandler dropdownChanged = (sender, args) => AdjustCommtouchDisplay(sender as DropDownList);
			this.ddlHighAction.SelectedIndexChanged += dropdownChanged;
			this.ddlMediumAction.SelectedIndexChanged += dropdownChanged;
			this.ddlVirusAction.SelectedIndexChanged += dropdownChanged;

			this.btnSave.Click += new EventHandler(this.SaveTextImageButton_Click);
            this.btnUpdate.Click += new EventHandler(this.btnUpdate_Click);

			this.Title = Strings.MENU.AntiVirus;
			
			base.OnInit(e);
		}
		
		#endregion
		
		#region Private Methods
		
		/// <summary>
		/// The matching text box is shown only when the action is PrependSubject, the only action whose
		/// data field applies.
		/// </summary>
		private void AdjustCommtouchDisplay(ListControl setting)
		{
			// List values are "0" to "3" from GetActionListItems. The box is shown only when the
			// parsed value equals the integer of the PrependSubject enum member.
			bool showTextBox = Convert.ToInt32(setting.SelectedValue) == (int)ZallaLio.Config.Spam.CommtouchAntiVirusAction.PrependSubject;
			if (setting == this.ddlHighAction.DropDownList)
                this.txtHighActionData.Visible = showTextBox;
			else if (setting == this.ddlMediumAction.DropDownList)
                this.txtMediumActionData.Visible = showTextBox;
			else if (setting == this.ddlVirusAction.DropDownList)
                this.txtVirusActionData.Visible = showTextBox;
		}

		protected void frmVirusAdministration_Load(object sender, EventArgs e)
		{
			// The license is read on every request, postbacks included, because SetLinks must
			// reapply the checkbox text and the disabled Commtouch state each time.
			var license = LicensingHelper.ProductLicense();
			SetLinks(license);
			
			if (!IsPostBack)
			{
				FillLists();
				LoadSettings(license);
				// These calls run after LoadSettings has selected each action, so the data boxes
				// start out matching the stored actions. On later postbacks only the change
				// handler alters them.
				AdjustCommtouchDisplay(ddlHighAction.DropDownList);
				AdjustCommtouchDisplay(ddlMediumAction.DropDownList);
				AdjustCommtouchDisplay(ddlVirusAction.DropDownList);
			}

            // dont bother allowing access to antivirus settings if they aren't running anything!
			this.TabStrip.Tabs[1].Enabled = this.chkClamEnabled.Checked;
            // Tab 0 is the options tab and stays enabled. Tabs 1, 2 and 3 follow the ClamAV,
            // command-line and Commtouch checkboxes, including values just changed by a postback.
            this.TabStrip.Tabs[2].Enabled = this.chkCommandEnabled.Checked;
			this.TabStrip.Tabs[3].Enabled = this.chkCommtouchEnabled.Checked;
		}

		private void FillLists()
		{
            // Each value is a day count. "0" means quarantine is off, which SaveSettings turns
            // into virusQuarantineEnabled = false.
            lstVirusQuarantine.Items.Add(GlobalStrings.None, "0");
			lstVirusQuarantine.Items.Add(ResourceStringHelper.FormatItemCounter(15, GlobalStrings.DayFormatString, GlobalStrings.DaysFormatString), "15");
			lstVirusQuarantine.Items.Add(ResourceStringHelper.FormatItemCounter(30, GlobalStrings.DayFormatString, GlobalStrings.DaysFormatString), "30");
            ddlHighAction.Items.AddRange(GetActionListItems());
            ddlMediumAction.Items.AddRange(GetActionListItems());
            ddlVirusAction.Items.AddRange(GetActionListItems());
		}

        /// <summary>
        /// A new array is built on each call, so each dropdown gets its own ListItem objects. The
        /// order matters because loading uses the enum integer as SelectedIndex and saving casts
        /// the item value to the enum. Index, value and enum number must therefore stay equal.
        /// </summary>
        private static ListItem[] GetActionListItems()
        {
            return new[] { new ListItem(GlobalStrings.TakeNoAction, "0"), 
                    new ListItem(GlobalStrings.DeleteMessage, "1"),
                    new ListItem(GlobalStrings.MoveToJunkEmailFolder, "2"),
                    new ListItem(GlobalStrings.PrefixSubjectWithText, "3") };
        }

		private void SetLinks(License license)
		{
			chkClamEnabled.Text = GlobalStrings.EnableClamAV;
			chkCommandEnabled.Text = Strings.SystemAdmin.frmVirusAdministration.CommandLineEnabled;
			chkCommtouchEnabled.Text = Strings.SystemAdmin.frmVirusAdministration.EnableCommtouchAV;
            // With no active Commtouch addon the checkbox is disabled and labelled as unlicensed.
            // LoadSettings also leaves it unchecked in that case, whatever is stored.
            if (license.CommtouchAntiVirusAddon == null || !license.CommtouchAntiVirusAddon.IsActive)
			{
				this.chkCommtouchEnabled.Enabled = false;
				this.chkCommtouchEnabled.Text = Strings.SystemAdmin.frmVirusAdministration.EnableCommtouchAV + " " +
												GlobalStrings.NotLicensedAddonSuffix;
			}
		}

		private void LoadSettings(License license)
		{
			// Both settings objects are fetched, because the antivirus options are spread across
			// them.
			GlobalMailSettingsData gmset = RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser);
			var smts = RemoteWrapper.GetGlobalSpamSettings(Global.CurrentUser);

			this.txtPath.Text = gmset.VirusSettings.virusQuarantineDirectory;
			this.txtCommandLine.Text = gmset.VirusSettings.virusCommandPath;
			this.chkCommandEnabled.Checked = gmset.VirusSettings.virusCommandEnabled;
            // A disabled quarantine selects "0" (None) whatever day count is stored. For example,
            // enabled with 30 days selects "30".
            SetListValue(lstVirusQuarantine.DropDownList, gmset.VirusSettings.virusQuarantineEnabled ? gmset.VirusSettings.virusQuarantineDays.ToString() : "0");

            this.chkCommtouchEnabled.Checked = license.CommtouchAntiVirusAddon != null && license.CommtouchAntiVirusAddon.IsActive && gmset.SpamCheckCommtouch.AntiVirusEnabled;
			SetCommtouchActionLists(smts);

			this.txtClamFailures.Text = smts.SpamCheckClamD.FailuresBeforeRestart.ToString();
			// Timeout is stored in milliseconds and shown in whole seconds by integer division:
			// 30000 shows "30", while 1500 shows "1". Saving multiplies by 1000 again.
			this.txtClamTimeout.Text = (smts.SpamCheckClamD.Timeout / 1000).ToString();
			this.txtClamIPAddress.Text = smts.SpamCheckClamD.IP;
			this.txtClamPort.Text = smts.SpamCheckClamD.Port.ToString();
			this.chkClamEnabled.Checked = smts.SpamCheckClamD.Enabled;
			this.chkClamRemote.Checked = smts.SpamCheckClamD.Remote;

			// The definitions date and the update button apply only to an enabled local ClamAV. A
			// year of 1900 or earlier, such as the DateTime.MinValue written by btnUpdate_Click,
			// shows the Updating text instead of a date.
			if (!smts.SpamCheckClamD.Enabled || smts.SpamCheckClamD.Remote)
			{
				this.litLastUpdate.Text = Strings.SystemAdmin.frmVirusAdministration.DisabledOrRemote;
				this.btnUpdate.Visible = false;
			}
            else if (smts.SpamCheckClamD.VirusDefs.Year > 1900)
				this.litLastUpdate.Text = smts.SpamCheckClamD.VirusDefs.ToString();
			else
				litLastUpdate.Text = Strings.SystemAdmin.frmVirusAdministration.Updating;
		}

		private void SetCommtouchActionLists(SpamSettingsData settings)
		{
			// The enum integer is used directly as the list index, which relies on the item order
			// from GetActionListItems.
			this.ddlVirusAction.SelectedIndex = (int)settings.SpamCheckCommtouchSettings.VirusAntiVirusAction;
			this.ddlMediumAction.SelectedIndex = (int)settings.SpamCheckCommtouchSettings.MediumAntiVirusAction;
			this.ddlHighAction.SelectedIndex = (int) settings.SpamCheckCommtouchSettings.HighAntiVirusAction;
			this.txtHighActionData.Text = settings.SpamCheckCommtouchSettings.HighAntiVirusActionData;
			this.txtMediumActionData.Text = settings.SpamCheckCommtouchSettings.MediumAntiVirusActionData;
			this.txtVirusActionData.Text = settings.SpamCheckCommtouchSettings.VirusAntiVirusActionData;
		}

		private void SaveSettings()
		{
			// Settings are re-read from the server so that fields this page doesn't edit are
			// written back unchanged.
			GlobalMailSettingsData gmset = RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser);
			gmset.VirusSettings.virusQuarantineDirectory = this.txtPath.Text;
			gmset.VirusSettings.virusCommandPath = this.txtCommandLine.Text;
			gmset.VirusSettings.virusCommandEnabled = this.chkCommandEnabled.Checked;

            string quarantineValue = this.lstVirusQuarantine.SelectedValue;
            if (quarantineValue == "0")
                gmset.VirusSettings.virusQuarantineEnabled = false;
            else
                gmset.VirusSettings.virusQuarantineEnabled = true;
			// "15" gives enabled = true with 15 days, and "0" gives enabled = false with 0 days.
			// An unparseable value would leave 0 days.
			int.TryParse(this.lstVirusQuarantine.SelectedValue, out gmset.VirusSettings.virusQuarantineDays);

            // The mail settings are written before the spam settings are fetched. If the spam step
            // later throws, this write stays in place and the click handler reports failure.
            RemoteWrapper.SetGlobalMailSettings(Global.CurrentUser, gmset);

			var sset = RemoteWrapper.GetGlobalSpamSettings(Global.CurrentUser);
			sset.SpamCheckClamD.IP = this.txtClamIPAddress.Text;
			// The parses run in order, and the first failure skips the rest while earlier
			// assignments stay. A bad timeout keeps all three server values; a bad port still
			// updates timeout and failures.
			try
			{
				sset.SpamCheckClamD.Timeout = int.Parse(this.txtClamTimeout.Text) * 1000;
				sset.SpamCheckClamD.FailuresBeforeRestart = int.Parse(this.txtClamFailures.Text);
                sset.SpamCheckClamD.Port = int.Parse(this.txtClamPort.Text);
			}
			catch
			{
			}
			sset.SpamCheckClamD.Enabled = this.chkClamEnabled.Checked;
			sset.SpamCheckClamD.Remote = this.chkClamRemote.Checked;

            // A disabled, unlicensed checkbox stays unchecked from LoadSettings, so saving then
            // stores false.
            sset.SpamCheckCommtouchSettings.AntiVirusEnabled = this.chkCommtouchEnabled.Checked;
			sset.SpamCheckCommtouchSettings.HighAntiVirusAction = (ZallaLio.Config.Spam.CommtouchAntiVirusAction) this.ddlHighAction.SelectedValueInt.Value;
			sset.SpamCheckCommtouchSettings.HighAntiVirusActionData = this.txtHighActionData.Text;
			sset.SpamCheckCommtouchSettings.MediumAntiVirusAction = (ZallaLio.Config.Spam.CommtouchAntiVirusAction)this.ddlMediumAction.SelectedValueInt.Value;
			sset.SpamCheckCommtouchSettings.MediumAntiVirusActionData = this.txtMediumActionData.Text;
			sset.SpamCheckCommtouchSettings.VirusAntiVirusAction = (ZallaLio.Config.Spam.CommtouchAntiVirusAction)this.ddlVirusAction.SelectedValueInt.Value;
			sset.SpamCheckCommtouchSettings.VirusAntiVirusActionData = this.txtVirusActionData.Text;

			RemoteWrapper.SetGlobalSpamSettings(Global.CurrentUser, sset);
			AdministrativeLog.Instance.Log(
				String.Format("Antivirus settings edited by '{0}'", Global.CurrentAdmin),
				EvbeDex.Common.Logging.LogLevels.Information);
		}

        protected void btnUpdate_Click(object sender, EventArgs e)
        {
			// After this value is written, LoadSettings shows the Updating text, provided ClamAV
			// is enabled and local.
			var settings = RemoteWrapper.GetGlobalSpamSettings(Global.CurrentUser);
			settings.SpamCheckClamD.VirusDefs = DateTime.MinValue;
			var license = LicensingHelper.ProductLicense();

			RemoteWrapper.SetGlobalSpamSettings(Global.CurrentUser, settings);
			// Reloading overwrites every field from the server, so unsaved edits on the form are
			// lost.
			LoadSettings(license);
        }

		protected void SaveTextImageButton_Click(object sender, EventArgs e)
		{
            // When validation fails, nothing is written and no result message is set here.
            if (!ValidateSettings())
                return;

			try
			{
				SaveSettings();
				this.ResultSuccess = GlobalStrings.SettingsSaved;
			}
			catch (Exception ex)
			{
                // Either settings write may already have succeeded when this failure is reported,
                // since the two are saved separately.
                this.ResultFailure = GlobalStrings.FailedToSaveSettings;
                HelperClasses.Misc.Utility.LogError(ex, "Failed to save virus settings.");
			}
		}
		
		#endregion
	}
}
