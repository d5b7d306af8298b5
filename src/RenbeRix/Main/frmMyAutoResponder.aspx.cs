/*
 * Shows and saves the current user's auto-responder: on/off, subject, HTML or plain body, an
 * optional active date range and a once-per-day-per-sender limit. On first load, Load fills the
 * format list, reads the stored settings into the controls and shows a warning built from the
 * domain's spam relay level. Later postbacks keep control state and use handlers to switch the
 * compose area and enable the second tab or the date picker. Save turns the controls back into a
 * settings object, converting the picked local dates to UTC, and sends it to the remote service.
 * The RestrictionType property maps the limit checkbox to and from the stored restriction value.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;

namespace RenbeRix.Main
{
    public class frmMyAutoResponder : HelperClasses.CustomPage
    {
        protected EvbeDex.Web.WebControls.MenuBar menuAutoResponder;
        protected EvbeDex.Web.WebControls.MenuItem btnSave;
        protected System.Web.UI.UpdatePanel Update2;
        protected EvbeDex.HyperControls.HyperTabStrip TabStrip;
        protected EvbeDex.HyperControls.HyperTabItem Tab1;
        protected EvbeDex.HyperControls.HyperTabItem Tab2;
        protected System.Web.UI.UpdatePanel Update1;
        protected EvbeDex.HyperControls.HyperMultiPage MP1;
        protected EvbeDex.HyperControls.HyperPageView OptionsTab;
        protected EvbeDex.Web.Controls.WarningMessage AutoResponderExclusion;
        protected EvbeDex.HyperControls.SettingsContainer SettingsContainer1;
        protected EvbeDex.HyperControls.CheckBoxSetting chkEnabled;
        protected EvbeDex.HyperControls.CheckBoxSetting chkAutoRespondOnDirectMailOnly;
        protected EvbeDex.HyperControls.CheckBoxSetting chkLimit;
        protected EvbeDex.HyperControls.HyperPageView SetupTab;
        protected EvbeDex.HyperControls.SettingsContainer SettingsContainer2;
        protected EvbeDex.HyperControls.TextSetting txtSubject;
        protected EvbeDex.HyperControls.DropDownSetting drpOptions;
        protected EvbeDex.Web.WebControls.DateTimeSetting dtRange;
        protected EvbeDex.HyperControls.CheckBoxSetting chkEnableRange;
        protected TextBox txtBody;
        protected EvbeDex.Web.Controls.HtmlEditor ckeditor;

        /// <summary>
        /// Wires every handler before base initialization, so the handlers are attached before any
        /// Load or postback change event is raised.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            Load += frmMyAutoResponder_Load;
            btnSave.Click += btnSave_Click;
            drpOptions.SelectedIndexChanged += drpOptions_SelectedIndexChanged;
            chkEnabled.CheckBox.CheckedChanged += chkEnabled_CheckChanged;
            chkEnableRange.CheckBox.CheckedChanged += CheckBox_CheckedChanged;
            base.OnInit(e);
        }

        private void frmMyAutoResponder_Load(object sender, EventArgs e)
        {
            Title = HelperClasses.GlobalStrings.AutoResponder;
            // Builds the editor configuration as a small object literal that holds only the
            // toolbar name for this request.
            ckeditor.ConfigString = "{toolbar:'" + GetDefaultFullToolbar(Context) + "'}";
            // SetLinks runs before LoadSettings so the format list already has its "html" and
            // "plain" items when LoadSettings selects one.
            SetLinks();
            if (!IsPostBack)
            {
                // The second tab starts disabled, and LoadSettings then enables it only when the
                // stored responder is enabled.
                TabStrip.Tabs[1].Enabled = false;
                LoadSettings();

                ZallaLio.RemoteInterface.DataClasses.DomainSettingsData domSettings = HelperClasses.RemoteWrapper.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.Domain);
                string level = "";
                // If the domain holds a value outside these four cases, level stays an empty
                // string and the warning is formatted with nothing in its placeholder.
                switch (domSettings.SpamRelayOption)
                {
                    case ZallaLio.Config.Delivery.RelayForwardSpamType.None:
                        level = HelperClasses.GlobalStrings.SpamRelayingOption_None;
                        break;
                    case ZallaLio.Config.Delivery.RelayForwardSpamType.Low:
                        level = HelperClasses.GlobalStrings.SpamRelayingOption_Low;
                        break;
                    case ZallaLio.Config.Delivery.RelayForwardSpamType.Medium:
                        level = HelperClasses.GlobalStrings.SpamRelayingOption_Medium;
                        break;
                    case ZallaLio.Config.Delivery.RelayForwardSpamType.High:
                        level = HelperClasses.GlobalStrings.SpamRelayingOption_High;
                        break;
                }
                AutoResponderExclusion.Text = String.Format(HelperClasses.GlobalStrings.SpamRelayingOptionWarning, level);
            }
            // Runs on every request, not just the first, so the editor or text box matches
            // whatever format is currently selected.
            SetupComposeArea();
        }

        public void SetLinks()
        {
            chkEnabled.Text = HelperClasses.Strings.Main.frmMyAutoResponder.EnableAutoResponder;
            chkLimit.Text = HelperClasses.Strings.Main.frmMyAutoResponder.LimitResponsesOnceDaily;
            chkAutoRespondOnDirectMailOnly.Text = HelperClasses.Strings.Main.frmMyAutoResponder.AutoRespondOnDirectMailOnly;

            // Items are added only on the first request; on postbacks the list keeps its items
            // from view state, so adding them again would duplicate them.
            if (!IsPostBack)
            {
                drpOptions.Items.Add(new ListItem(HelperClasses.GlobalStrings.HTML, "html"));
                drpOptions.Items.Add(new ListItem(HelperClasses.GlobalStrings.PlainText, "plain"));
            }
        }

        /// <summary>
        /// The body comes from whichever compose control matches the selected format, so text typed
        /// in the hidden control is not saved.
        /// </summary>
        private void SaveSettings()
        {
            string body = "";
            bool isHtml = false;
            if (drpOptions.SelectedValue == "html")
            {
                body = ckeditor.Text;
                isHtml = true;
            }
            else
                body = txtBody.Text;

            ZallaLio.Config.UserSettings.AutoResponder settings = new ZallaLio.Config.UserSettings.AutoResponder(chkEnabled.Checked, txtSubject.Text, body, isHtml, RestrictionType) { UseActiveDateRange = chkEnableRange.Checked };
            // The user's time-zone bias is taken at the start date and subtracted from both ends
            // of the range. For example, with a +2h bias a local start of 10:00 is stored as 08:00
            // UTC.
            TimeSpan ts = HelperClasses.UserInformation.GetUserTimeZoneBias(dtRange.StartDateTime.Value);
            settings.StartDateUtc = dtRange.StartDateTime.Value - ts;
            settings.EndDateUtc = dtRange.EndDateTime.Value - ts;
            settings.autoRespondOnDirectMailOnly = chkAutoRespondOnDirectMailOnly.Checked;
            HelperClasses.RemoteWrapper.SetUsersAutoResponseSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress, settings);
        }
        /// <summary>
        /// Reads the user's settings and the domain settings, then fills every control, including
        /// the hidden one of the two compose areas.
        /// </summary>
        private void LoadSettings()
        {
            ZallaLio.Config.UserSettings.AutoResponder arSettings = HelperClasses.RemoteWrapper.GetUsersAutoResponseSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);
            // When the domain does not allow unlimited responders, the limit checkbox is hidden
            // but its checked state is still set below, so saving keeps the stored restriction.
            if (HelperClasses.RemoteWrapper.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.Domain).AllowUnlimitedAutoResponders == false)
                chkLimit.Visible = false;

            chkEnabled.Checked = arSettings.Enabled;
            chkAutoRespondOnDirectMailOnly.Checked = arSettings.autoRespondOnDirectMailOnly;
            txtSubject.Text = arSettings.Subject;

            // For an HTML body the plain text box gets a text conversion of it, so switching to
            // plain starts from readable text; the editor gets the raw body in both cases.
            if (arSettings.IsHTML)
            {
                txtBody.Text = EvbeDex.ZallaLio.MailStore.HtmlConverter.HtmlToPlainText(arSettings.Body, false);
                ckeditor.Text = arSettings.Body;
            }
            else
            {
                txtBody.Text = arSettings.Body;
                ckeditor.Text = arSettings.Body;
            }

            drpOptions.SelectedValue = arSettings.IsHTML ? "html" : "plain";

            TabStrip.Tabs[1].Enabled = chkEnabled.Checked;

            // A stored range is shown only when the responder is enabled and the range is in use,
            // by adding the bias back to the UTC values. Otherwise the picker defaults to now
            // through 24 hours later in the user's local time.
            if (arSettings.Enabled && arSettings.UseActiveDateRange)
            {
                TimeSpan ts = HelperClasses.UserInformation.GetUserTimeZoneBias(arSettings.StartDateUtc);
                dtRange.StartDateTime = arSettings.StartDateUtc + ts;
                dtRange.EndDateTime = arSettings.EndDateUtc + ts;
            }
            else
            {
                dtRange.StartDateTime = HelperClasses.UserInformation.GetUsersLocalTime();
                dtRange.EndDateTime = HelperClasses.UserInformation.GetUsersLocalTime().AddDays(1);
            }
            chkEnableRange.Checked = arSettings.UseActiveDateRange;
            RestrictionType = arSettings.Restriction;
        }
        private void SetupComposeArea()
        {
            txtBody.Rows = 10;
            ckeditor.Visible = drpOptions.SelectedValue == "html";
            txtBody.Visible = !ckeditor.Visible;
        }
        /// <summary>
        /// The date picker can be edited only while the range checkbox is checked.
        /// </summary>
        void CheckBox_CheckedChanged(object sender, EventArgs e)
        {
            dtRange.Enabled = chkEnableRange.Checked;
        }
        /// <summary>
        /// Saving stops without a message from this method when the base page's validation fails.
        /// </summary>
        void btnSave_Click(object sender, EventArgs e)
        {
            if (ValidateSettings() == false)
                return;
            SaveSettings();
            ResultSuccess = HelperClasses.GlobalStrings.SettingsSaved;
        }

        /// <summary>
        /// Load has already run SetupComposeArea with the new selection, and this handler applies
        /// it again once the change event fires.
        /// </summary>
        protected void drpOptions_SelectedIndexChanged(object sender, EventArgs e)
        {
            SetupComposeArea();
        }
        void chkEnabled_CheckChanged(object sender, EventArgs e)
        {
            TabStrip.Tabs[1].Enabled = chkEnabled.Checked;
        }

        /// <summary>
        /// Only OncePerDayPerSender maps to a checked box; any other stored value clears it, and an
        /// unchecked box saves None.
        /// </summary>
        private ZallaLio.Config.UserSettings.AutoResponseRestrictionOptions RestrictionType
        {
            get
            {
                return this.chkLimit.Checked ? ZallaLio.Config.UserSettings.AutoResponseRestrictionOptions.OncePerDayPerSender : ZallaLio.Config.UserSettings.AutoResponseRestrictionOptions.None;
            }
            set
            {
                if (value == ZallaLio.Config.UserSettings.AutoResponseRestrictionOptions.OncePerDayPerSender) this.chkLimit.Checked = true;
                else this.chkLimit.Checked = false;
            }
        }
    }
}
