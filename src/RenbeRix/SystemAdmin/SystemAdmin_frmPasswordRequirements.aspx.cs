/*
 * Shows and saves the global password policy: minimum length, required character classes, reuse
 * and common-password checks, expiry, and automatic blocking of outgoing SMTP with its grace
 * period and user notification timings. The GlobalSettings property goes to the remote service on
 * every get and every set. ShowSettings fills the form on first load. SaveTextImageButton_Click
 * validates, reads the settings once, changes only the password section, writes the whole object
 * back and logs the change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZallaLio.Config.GlobalSettings;
using ZallaLio.Config;
using EvbeDex.Common.Logging;
using EvbeDex.HyperControls;
using EvbeDex.Web.WebControls;
using RenbeRix.HelperClasses.Logs;

namespace RenbeRix.SystemAdmin
{
    public class frmPasswordRequirements : HelperClasses.CustomPage
    {
        protected MenuBar menuPassReq;
        protected MenuItem btnSave;

        protected System.Web.UI.UpdatePanel UpdatePanel1;
        protected EvbeDex.HyperControls.SettingsContainer SettingsContainer1;
        protected NumberCheckBoxSetting txtPassLength;
        protected NumberCheckBoxSetting txtPasswordExpiration;
        protected NumberSetting txtBlockOutgoingSmtpGracePeriod;
        protected TextSetting txtUserNotificationTimings;

        protected CheckBoxSetting chkNumber;
        protected CheckBoxSetting chkCapital;
        protected CheckBoxSetting chkLower;
        protected CheckBoxSetting chkSymbol;
        protected CheckBoxSetting chkSameAsUsername;
        protected CheckBoxSetting chkPasswordRequirements;
        protected CheckBoxSetting chkEnablePasswordRetrieval;
        protected CheckBoxSetting chkCommonPasswords;
        protected CheckBoxSetting chkPreviousPasswords;
        protected CheckBoxSetting chkAutoBlockOutgoingSmtp;

        /// <summary>
        /// Every read is a fresh remote fetch and every write replaces all global mail settings, so
        /// callers that change several fields should read the object once into a local variable, as
        /// the save handler does.
        /// </summary>
        public GlobalMailSettingsData GlobalSettings
        {
            get
            {
                return HelperClasses.RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser);
            }
            set
            {
                HelperClasses.RemoteWrapper.SetGlobalMailSettings(Global.CurrentUser, value);
            }
        }

        protected override void OnInit(EventArgs e)
        {
            this.btnSave.Click += new EventHandler(this.SaveTextImageButton_Click);
            base.OnInit(e);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            Title = HelperClasses.GlobalStrings.PasswordRequirements;
            if (!IsPostBack)
            {
                ShowSettings();
            }
        }

        private void ShowSettings()
        {
            // Each GlobalSettings access here is a separate remote call.
            txtPassLength.Text = GlobalSettings.PasswordSettings.passLength.ToString();
            txtPasswordExpiration.Text = "8";

            txtPassLength.Checked = GlobalSettings.PasswordSettings.passLengthEnabled;
            chkCapital.Checked = GlobalSettings.PasswordSettings.passCapital;
            chkLower.Checked = GlobalSettings.PasswordSettings.passLower;
            chkNumber.Checked = GlobalSettings.PasswordSettings.passNumber;
            chkSymbol.Checked = GlobalSettings.PasswordSettings.passSymbol;
            chkSameAsUsername.Checked = GlobalSettings.PasswordSettings.passNotUsername;
            chkPasswordRequirements.Checked = GlobalSettings.PasswordSettings.disablePassStrength;
            chkEnablePasswordRetrieval.Checked = GlobalSettings.PasswordSettings.EnablePasswordRetrieval;
            chkCommonPasswords.Checked = GlobalSettings.PasswordSettings.PreventCommonPasswords;
            chkPreviousPasswords.Checked = GlobalSettings.PasswordSettings.preventPreviousPasswords;
            txtPasswordExpiration.Checked = GlobalSettings.PasswordSettings.passExpirationEnabled;
            txtPasswordExpiration.Text = GlobalSettings.PasswordSettings.passExpirationInMonths.ToString();

            chkAutoBlockOutgoingSmtp.Checked = GlobalSettings.PasswordSettings.enableAutoblockOutgoingSmtp;
            txtBlockOutgoingSmtpGracePeriod.Text = GlobalSettings.PasswordSettings.autoblockGracePeriod.ToString();
            // Timings are shown largest first, joined by ", ", for example 7, 3, 1.
            txtUserNotificationTimings.Text = string.Join(", ", GlobalSettings.PasswordSettings.autoBlockNotificationTimings.OrderByDescending(a => a));
        }

        protected void SaveTextImageButton_Click(object sender, EventArgs e)
        {
            if (!ValidateSettings())
            {
                return;
            }

            // Read once and changed in place, so the global settings outside the password section
            // are written back with the values just fetched.
            GlobalMailSettingsData mailSettings = GlobalSettings;
            // The int.Parse calls depend on ValidateSettings above having accepted these numeric
            // fields.
            mailSettings.PasswordSettings.passLength = int.Parse(txtPassLength.Text);
            mailSettings.PasswordSettings.passLengthEnabled = txtPassLength.Checked;
            mailSettings.PasswordSettings.passCapital = chkCapital.Checked;
            mailSettings.PasswordSettings.passLower = chkLower.Checked;
            mailSettings.PasswordSettings.passNumber = chkNumber.Checked;
            mailSettings.PasswordSettings.passSymbol = chkSymbol.Checked;
            mailSettings.PasswordSettings.passNotUsername = chkSameAsUsername.Checked;
            mailSettings.PasswordSettings.disablePassStrength = chkPasswordRequirements.Checked;
            mailSettings.PasswordSettings.EnablePasswordRetrieval = chkEnablePasswordRetrieval.Checked;
            mailSettings.PasswordSettings.PreventCommonPasswords = chkCommonPasswords.Checked;
            mailSettings.PasswordSettings.preventPreviousPasswords = chkPreviousPasswords.Checked;

            mailSettings.PasswordSettings.passExpirationEnabled = txtPasswordExpiration.Checked;
            mailSettings.PasswordSettings.passExpirationInMonths = int.Parse(txtPasswordExpiration.Text);

            mailSettings.PasswordSettings.enableAutoblockOutgoingSmtp = chkAutoBlockOutgoingSmtp.Checked;
            mailSettings.PasswordSettings.autoblockGracePeriod = int.Parse(txtBlockOutgoingSmtpGracePeriod.Text);
            List<int> autoBlockNotificationTimings = new List<int>();
            int timing;
            // Keeps only positive whole numbers and drops repeats. For example, "3, 7, x, 3, -1"
            // keeps 7 and 3, which are then stored as {7, 3}.
            foreach (string timingString in txtUserNotificationTimings.Text.SplitAndTrim(','))
            {
                if (int.TryParse(timingString, out timing) && timing > 0 && !autoBlockNotificationTimings.Contains(timing))
                    autoBlockNotificationTimings.Add(timing);
            }
            // When nothing valid was entered, the timings fall back to a single value of 1, so the
            // stored list is never empty.
            if (autoBlockNotificationTimings.Count == 0)
                autoBlockNotificationTimings.Add(1);
            mailSettings.PasswordSettings.autoBlockNotificationTimings = autoBlockNotificationTimings.OrderByDescending(n => n).ToArray();

            GlobalSettings = mailSettings;
            AdministrativeLog.Instance.Log($"Password Requirements edited by '{Global.CurrentAdmin}'", LogLevels.Information);
            ResultSuccess = HelperClasses.GlobalStrings.SettingsSaved;
        }
    }
}
