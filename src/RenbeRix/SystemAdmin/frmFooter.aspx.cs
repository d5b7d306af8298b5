/*
 * Edits the global message footer: its HTML text and whether it is enabled, applied to mailing
 * lists and overridable per domain. The values are read from the global mail settings on first
 * load and written back on save, where only the footer fields change.
 */
using System;
using EvbeDex.Common.Logging;
using EvbeDex.Web;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Logs;

namespace RenbeRix.SystemAdmin
{
    public class frmFooter : CustomPage
    {
        protected EvbeDex.Web.WebControls.MenuBar menuFooter;
        protected EvbeDex.Web.WebControls.MenuItem btnSave;
        protected EvbeDex.HyperControls.HyperTabStrip TabStrip;
        protected EvbeDex.HyperControls.HyperTabItem Tab1;
        protected EvbeDex.HyperControls.HyperTabItem Tab2;
        protected System.Web.UI.UpdatePanel UpdatePanel2;
        protected EvbeDex.HyperControls.HyperMultiPage MP1;
        protected EvbeDex.HyperControls.HyperPageView OptionsTab;
        protected EvbeDex.HyperControls.SettingsContainer SettingsContainer1;
        protected EvbeDex.HyperControls.CheckBoxSetting chkEnableFooter;
        protected EvbeDex.HyperControls.CheckBoxSetting chkApplyMailingList;
        protected EvbeDex.HyperControls.CheckBoxSetting chkAllowDomainOverride;
        protected EvbeDex.HyperControls.HyperPageView FooterTab;
        protected EvbeDex.Web.Controls.HtmlEditor ckeditor;

        protected override void OnInit(EventArgs e)
        {
            btnSave.Click += btnSave_Click;
            base.OnInit(e);
        }

        /// <summary>
        /// The editor toolbar config is set on every request, but the settings are loaded only on
        /// the first, so a postback keeps what the admin typed.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            Title = GlobalStrings.MessageFooter;
            ckeditor.ConfigString = "{toolbar:'" + GetDefaultFullToolbar(Context) + "'}";
            if (!IsPostBack)
            {
                LoadSettings();
            }
        }
        /// <summary>
        /// Re-reads the current global settings just before saving and changes only the four footer
        /// fields, so all other settings go back as read. Any exception, from the read or the
        /// write, becomes the failure message. The change is logged only after the write returns.
        /// </summary>
        private void btnSave_Click(object sender, EventArgs e)
        {
            try
            {
                var settings = RemoteWrapper.GetGlobalMailSettings(Global.CurrentAdmin);
                settings.FooterSettings.FooterText = ckeditor.Text;
                settings.FooterSettings.Enabled = chkEnableFooter.Checked;
                settings.FooterSettings.ApplyToMailingLists = chkApplyMailingList.Checked;
                settings.FooterSettings.AllowOverride = chkAllowDomainOverride.Checked;
                RemoteWrapper.SetGlobalMailSettings(Global.CurrentAdmin, settings);
                AdministrativeLog.Instance.Log(string.Format("System message footer settings changed by '{0}'", Global.CurrentAdmin), LogLevels.Verbose);
                ResultSuccess = GlobalStrings.SettingsSaved;
            }
            catch
            {
                ResultFailure = GlobalStrings.FailedToSaveSettings;
            }
        }

        /// <summary>
        /// Reads the same four fields that btnSave_Click writes. Exceptions are not caught here,
        /// unlike in btnSave_Click.
        /// </summary>
        private void LoadSettings()
        {
            var settings = RemoteWrapper.GetGlobalMailSettings(Global.CurrentAdmin);
            ckeditor.Text = settings.FooterSettings.FooterText;
            chkEnableFooter.Checked = settings.FooterSettings.Enabled;
            chkApplyMailingList.Checked = settings.FooterSettings.ApplyToMailingLists;
            chkAllowDomainOverride.Checked = settings.FooterSettings.AllowOverride;
        }
    }
}
