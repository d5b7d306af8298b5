/*
 * Lets a domain administrator edit the domain-wide message footer: its HTML text, whether it is
 * enabled, whether it also applies to mailing lists, and whether override is allowed. Settings are
 * read from the domain settings on the first request only, so postbacks keep the values the user
 * typed. Saving re-reads the full settings object, changes just the footer fields and writes it
 * back. The override radio pair controls what else is shown, through one handler shared by both
 * buttons and by the initial load.
 */
using System;
using System.Web.UI;
using RenbeRix.HelperClasses;
using ZallaLio.RemoteInterface.DataClasses;
using RenbeRix.HelperClasses.Misc;
using EvbeDex.HyperControls;
using EvbeDex.Web;
using EvbeDex.Web.WebControls;

namespace RenbeRix.DomainAdmin
{
    public class frmFooter : CustomPage
    {
        protected MenuBar menuFooter;
        protected MenuItem btnSave;
        protected UpdatePanel UpdatePanel1;
        protected HyperTabStrip TabStrip;
        protected HyperTabItem Tab1;
        protected HyperTabItem Tab2;
        protected UpdatePanel UPStripContent;
        protected HyperMultiPage MP1;
        protected HyperPageView OptionsTab;
        protected SettingsContainer SettingsContainer1;
        protected RadioSetting radOverrideOff;
        protected RadioSetting radOverrideOn;
        protected SettingsContainer SettingsContainer2;
        protected CheckBoxSetting chkEnableFooter;
        protected CheckBoxSetting chkApplyMailingList;
        protected HyperPageView FooterTab;
        protected EvbeDex.Web.Controls.HtmlEditor ckeditor;
        protected override void OnInit(EventArgs e)
        {
            btnSave.Click += btnSave_Click;
            radOverrideOff.RadioButton.CheckedChanged += RadioButton_CheckedChanged;
            radOverrideOn.RadioButton.CheckedChanged += RadioButton_CheckedChanged;

            base.OnInit(e);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            Title = GlobalStrings.MessageFooter;

            // The editor configuration is rebuilt on every request, postbacks included, so the
            // toolbar is set before the editor renders, whatever the request type.
            ckeditor.ConfigString = "{toolbar:'" + GetDefaultFullToolbar(Context) + "'}";

            if (!IsPostBack)
            {
                LoadSettings();
            }
        }

        private void LoadSettings()
        {
            var settings = RemoteWrapper.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.Domain);
            ckeditor.Text = settings.FooterSettings.FooterText;
            chkEnableFooter.Checked = settings.FooterSettings.Enabled;
            chkApplyMailingList.Checked = settings.FooterSettings.ApplyToMailingLists;
            radOverrideOn.Checked = settings.FooterSettings.AllowOverride;
            radOverrideOff.Checked = !settings.FooterSettings.AllowOverride;
            // Setting Checked from code raises no CheckedChanged event, so the handler is called
            // directly to make the dependent container and tab match the loaded override value. It
            // ignores its arguments, so passing nulls is fine.
            RadioButton_CheckedChanged(null, null);
        }

        private void RadioButton_CheckedChanged(object sender, EventArgs e)
        {
            // The second settings container and the second tab are available only while override
            // is allowed; with override off, the container is hidden and the tab is disabled.
            SettingsContainer2.Visible = radOverrideOn.Checked;
            Tab2.Enabled = radOverrideOn.Checked;
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            try
            {
                // Fresh settings are fetched here so that only the four footer fields change and
                // every other domain setting is written back as stored.
                var settings = RemoteWrapper.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.Domain);

                settings.FooterSettings.FooterText = ckeditor.Text;
                settings.FooterSettings.Enabled = chkEnableFooter.Checked;
                settings.FooterSettings.ApplyToMailingLists = chkApplyMailingList.Checked;
                settings.FooterSettings.AllowOverride = radOverrideOn.Checked;
                
                RemoteWrapper.SetDomainSettings(Global.CurrentUser, Global.CurrentUser.Domain, settings);
                ResultSuccess = GlobalStrings.SettingsSaved;
            }
            catch
            {
                // Any exception, whether from the fetch or from the save, ends here with the
                // generic failure message and leaves the form unchanged.
                ResultFailure = GlobalStrings.FailedToSaveSettings;
            }
        }
    }
}
