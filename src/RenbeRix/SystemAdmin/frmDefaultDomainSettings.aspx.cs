/*
 * Admin page for the server-wide defaults that new domains start from. The Load handler always
 * rebuilds the per-category event check boxes. On the first request it also fills the fixed
 * drop-down options and copies the stored global mail settings into the controls through
 * LoadSettings and SetPriorityFields. The save button validates the form and then calls
 * SaveSettings. SaveSettings fetches the settings object again from RemoteWrapper and overwrites
 * the domain-default, root path and LDAP opt-out fields from the controls. It builds the
 * restricted-event list from the posted form, writes the whole object back, logs the change and
 * reloads the form. BuildEventsTable must run in Load before the click handler, because it sets
 * the prefix field that SaveSettings uses to look up posted check boxes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using ZallaLio.Config.Delivery;
using EvbeDex.Web.WebControls;
using RenbeRix.HelperClasses;
using EvbeDex.Events;
using EvbeDex.HyperControls;
using EvbeDex.Web.Controls;

namespace RenbeRix.SystemAdmin
{
    public partial class frmDefaultDomainSettings : CustomPage
    {
        #region Page Methods
        /// <summary>
        /// Handlers are attached before base.OnInit, so Load, the save click and PreRender all
        /// reach this page's methods in the normal page order.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            Load += new EventHandler(frmDefaultDomainSettings_Load);
            btnSave.Click += new EventHandler(SaveTextImageButton_Click);
            PreRender += new EventHandler(frmDefaultDomainSettings_PreRender);
            // A change in the category list calls the client-side HideShowTables function rather
            // than server code. BuildEventsTable gives every non-selected category table a
            // display:none style and records the visible one in shownTable.
            ddCategories.DropDownList.Attributes["onchange"] = "HideShowTables();";
            base.OnInit(e);
        }

        /// <summary>
        /// PreRender runs after postback events, so these visibility checks use the final state of
        /// the page. That includes a domain location changed during the same request.
        /// </summary>
        void frmDefaultDomainSettings_PreRender(object sender, EventArgs e)
        {
            lstEmailReportPriority.Visible = CustomMailPage.HasEnterpriseFunctionality;
            chkEnableXmpp.Visible = CustomMailPage.HasEnterpriseFunctionality;
            chkEnableDomainHistory.Visible = CustomMailPage.HasEnterpriseFunctionality;
            ddDomainLocation.Visible = CustomMailPage.HasEnterpriseFunctionality;
            // Index 0 is "Local", the first item added in the Load handler. So the deliver-locally
            // box shows only on enterprise installs when the external MX location is selected.
            chkDeliverLocally.Visible = CustomMailPage.HasEnterpriseFunctionality && ddDomainLocation.SelectedIndex != 0;
        }

        /// <summary>
        /// Handles the Load event of the frmDefaultDomainSettings control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        void frmDefaultDomainSettings_Load(object sender, EventArgs e)
        {
            // Runs on every request, including postbacks.
            Title = Strings.MENU.DomainDefaults;

            // The event check boxes are created in code, so they are rebuilt on every request.
            // This call also sets prefix and prefixClient, which SaveSettings needs later in the
            // same postback.
            BuildEventsTable();

            if (!CustomMailPage.HasEnterpriseFunctionality)
                chk_LDAP_EnableOptOut.Visible = false;

            // List items, tab visibility and control values are set only on the first request.
            // Later requests keep what the user posted, so LoadSettings does not overwrite edits
            // before the save handler reads them.
            if (!IsPostBack)
            {
                InitializeLists();

                Tab5.Visible = CustomMailPage.HasEnterpriseFunctionality;                
                Tab8.Visible = CustomMailPage.HasEnterpriseFunctionality;
                PageViewPriority.Visible = CustomMailPage.HasEnterpriseFunctionality;
                PageViewThrottling.Visible = CustomMailPage.HasEnterpriseFunctionality;

                // Item order matters: PreRender treats SelectedIndex 0 as the local location.
                ddDomainLocation.Items.Add(GlobalStrings.DomainLocationLocal, "Local");
                ddDomainLocation.Items.Add(GlobalStrings.DomainLocationExternalMXRecord, "ExternalMX");

                // The values "None", "Low", "Medium" and "High" are compared in lower case in
                // SaveSettings. LoadSettings selects them through the ToString of the stored
                // RelayForwardSpamType, so the values must keep matching those enum names.
                lstSpamForwardingOption.Items.Add(GlobalStrings.SpamForwardingOption_None, "None");
                lstSpamForwardingOption.Items.Add(GlobalStrings.SpamForwardingOption_Low, "Low");
                lstSpamForwardingOption.Items.Add(GlobalStrings.SpamForwardingOption_Medium, "Medium");
                lstSpamForwardingOption.Items.Add(GlobalStrings.SpamForwardingOption_High, "High");

                lstSpamRelayingOption.Items.Add(GlobalStrings.SpamRelayingOption_None, "None");
                lstSpamRelayingOption.Items.Add(GlobalStrings.SpamRelayingOption_Low, "Low");
                lstSpamRelayingOption.Items.Add(GlobalStrings.SpamRelayingOption_Medium, "Medium");
                lstSpamRelayingOption.Items.Add(GlobalStrings.SpamRelayingOption_High, "High");

                // SaveSettings matches these values case-insensitively against "enabled",
                // "disabled" and "serverdefault" to pick a SettingsOptionType.
                lstTLSOption.Items.Add(GlobalStrings.UseServerDefault, "ServerDefault");
                lstTLSOption.Items.Add(GlobalStrings.Disabled, "Disabled");
                lstTLSOption.Items.Add(GlobalStrings.Enabled, "Enabled");
                lstSRSOption.Items.Add(GlobalStrings.UseServerDefault, "ServerDefault");
                lstSRSOption.Items.Add(GlobalStrings.Disabled, "Disabled");
                lstSRSOption.Items.Add(GlobalStrings.Enabled, "Enabled");
                // The values are month counts that SaveSettings reads with int.Parse into
                // defaultCalendarAutoCleanMonths. "Never" is stored as -1; 3, 6 and 12 are stored
                // as written.
                lstCACOption.Items.Add(GlobalStrings.Never, "-1");
                lstCACOption.Items.Add("3", "3");
                lstCACOption.Items.Add("6", "6");
                lstCACOption.Items.Add("12", "12");

                // Must come after all lists are filled, because LoadSettings selects items by
                // value and needs them to exist.
                LoadSettings();
            }
        }

        #endregion

        #region Loading

        /// <summary>
        /// Fills nine priority lists with 10 down to 1 and three throttling lists with the action
        /// names. It is called only on the first request, before LoadSettings selects the stored
        /// values.
        /// </summary>
        private void InitializeLists()
        {
            InitializePriorityList(lstMessagePriority);
            InitializePriorityList(lstMailingListPriority);
            InitializePriorityList(lstPriorityOverSize);
            InitializePriorityList(lstAutoResponderPriority);
            InitializePriorityList(lstBouncePriority);
            InitializePriorityList(lstEmailReportPriority);
            InitializePriorityList(lstEventEmailPriority);
            InitializePriorityList(lstFirstRetryPriority);
            InitializePriorityList(lstSecondRetryPriority);
            InitializeThrottlingActionList(lstThrottlingActionBandwidth);
            InitializeThrottlingActionList(lstThrottlingActionBounces);
            InitializeThrottlingActionList(lstThrottlingActionMessage);
        }

        private void InitializePriorityList(DropDownCheckBoxSetting lstPriority)
        {
            // Text and value are the same number. Stored priorities are selected with ToString and
            // read back with int.TryParse, so only whole numbers from 1 to 10 match an item.
            lstPriority.Items.Add("10", "10");
            lstPriority.Items.Add("9", "9");
            lstPriority.Items.Add("8", "8");
            lstPriority.Items.Add("7", "7");
            lstPriority.Items.Add("6", "6");
            lstPriority.Items.Add("5", "5");
            lstPriority.Items.Add("4", "4");
            lstPriority.Items.Add("3", "3");
            lstPriority.Items.Add("2", "2");
            lstPriority.Items.Add("1", "1");
        }

        private void InitializeThrottlingActionList(DropDownSetting lstThrottlingAction)
        {
            // Each value is the ThrottlingActions member name from ToString. LoadSettings selects
            // by the same ToString, and SaveSettings converts it back with Enum.TryParse.
            lstThrottlingAction.Items.Add(GlobalStrings.ThrottlingActionNone, ZallaLio.Config.Throttling.ThrottlingActions.Disabled.ToString());
            lstThrottlingAction.Items.Add(GlobalStrings.ThrottlingActionDelay, ZallaLio.Config.Throttling.ThrottlingActions.Delay.ToString());
            lstThrottlingAction.Items.Add(GlobalStrings.ThrottlingActionReject, ZallaLio.Config.Throttling.ThrottlingActions.Reject.ToString());
        }

        /// <summary>
        /// Copies each priority override into its combined drop-down and check box. The Checked
        /// flag holds whether the override is enabled, and SelectedValue holds the priority number.
        /// The retry counts and size threshold go into text boxes, and SaveSettings reads all of
        /// them back with int.TryParse.
        /// </summary>
        private void SetPriorityFields(ZallaLio.Config.GlobalMailSettingsData settings)
        {
            lstMessagePriority.SelectedValue = settings.DomainDefaultSettings.MessagePriority.ToString();
            lstMessagePriority.Checked = settings.DomainDefaultSettings.MessagePriorityEnabled;
            lstMailingListPriority.Checked = settings.DomainDefaultSettings.MailingListPriorityEnabled;
            lstMailingListPriority.SelectedValue = settings.DomainDefaultSettings.MailingListPriority.ToString();
            txtMessageSizeThreshold.Text = settings.DomainDefaultSettings.SizeThreshold.ToString();
            lstPriorityOverSize.Checked = settings.DomainDefaultSettings.SizeThresholdEnabled;
            lstPriorityOverSize.SelectedValue = settings.DomainDefaultSettings.SizeThresholdPriority.ToString();

            lstAutoResponderPriority.Checked = settings.DomainDefaultSettings.AutoResponderPriorityEnabled;
            lstAutoResponderPriority.SelectedValue = settings.DomainDefaultSettings.AutoResponderPriority.ToString();
            lstBouncePriority.Checked = settings.DomainDefaultSettings.BouncePriorityEnabled;
            lstBouncePriority.SelectedValue = settings.DomainDefaultSettings.BouncePriority.ToString();
            lstEmailReportPriority.Checked = settings.DomainDefaultSettings.EmailReportPriorityEnabled;
            lstEmailReportPriority.SelectedValue = settings.DomainDefaultSettings.EmailReportPriority.ToString();
            lstEventEmailPriority.Checked = settings.DomainDefaultSettings.EventEmailPriorityEnabled;
            lstEventEmailPriority.SelectedValue = settings.DomainDefaultSettings.EventEmailPriority.ToString();
            lstFirstRetryPriority.Checked = settings.DomainDefaultSettings.CustomRetry1PriorityEnabled;
            lstFirstRetryPriority.SelectedValue = settings.DomainDefaultSettings.CustomRetry1Priority.ToString();
            txtRetry1Number.Text = settings.DomainDefaultSettings.CustomRetry1Number.ToString();
            lstSecondRetryPriority.Checked = settings.DomainDefaultSettings.CustomRetry2PriorityEnabled;
            lstSecondRetryPriority.SelectedValue = settings.DomainDefaultSettings.CustomRetry2Priority.ToString();
            txtRetry2Number.Text = settings.DomainDefaultSettings.CustomRetry2Number.ToString();
        }

        /// <summary>
        /// Loads the settings.
        /// </summary>
        private void LoadSettings()
        {
            // Fetches a fresh copy of the global settings for the current user on every load, so
            // the form shows what the server holds now.
            ZallaLio.Config.GlobalMailSettingsData settings = RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser);

            txtDomainPath.Text = settings.PathSettings.rootMailPath;
            ddDomainLocation.SelectedValue = settings.DomainDefaultSettings.DomainLocation.ToString();
            chkDeliverLocally.Checked = settings.DomainDefaultSettings.DeliverLocallyForExternalDomain;
            chkSMTPAuthentication.Checked = settings.DomainDefaultSettings.SmtpAuthenticationRequired;
            // This box and the LDAP opt-out box below show the negation of the stored flag.
            // SaveSettings negates them again on the way back.
            chkRestrictAutoResponses.Checked = !settings.DomainDefaultSettings.AllowUnlimitedAutoResponders;
            chkBypassGreyListing.Checked = settings.DomainDefaultSettings.BypassGreyListing;
            chk_ExludeReceivedIP.Checked = settings.DomainDefaultSettings.ExcludeIPFromReceivedLine;
            chkEnableUserPersonalizeOverride.Checked = settings.DomainDefaultSettings.AllowSkinSettingForUsers;
            chk_LDAP_EnableOptOut.Checked = !settings.LDAPSettings.LDAP_DisallowOptOut;
            lstSpamForwardingOption.SelectedValue = settings.DomainDefaultSettings.defaultSpamForwardOption.ToString();
            lstSpamRelayingOption.SelectedValue = settings.DomainDefaultSettings.defaultSpamRelayOption.ToString();
            lstTLSOption.SelectedValue = settings.DomainDefaultSettings.defaultTlsOption.ToString();
            lstSRSOption.SelectedValue = settings.DomainDefaultSettings.defaultSrsOption.ToString();
            lstCACOption.SelectedValue = settings.DomainDefaultSettings.defaultCalendarAutoCleanMonths.ToString();
            chkAllowDomainAliases.Checked = settings.DomainDefaultSettings.ShowDomainAliasMenu;
            chkShowListMenu.Checked = settings.DomainDefaultSettings.ShowListMenu;
            chkEnableFileStorage.Checked = settings.DomainDefaultSettings.EnableFileStorage;
            chkShowSpam.Checked = settings.DomainDefaultSettings.ShowSpamMenu;
            chkShowContentFiltering.Checked = settings.DomainDefaultSettings.ShowContentFilteringMenu;
            chkEnablePopRetrieval.Checked = settings.DomainDefaultSettings.EnablePopRetrieval;
            chkEnableIMAPRetrieval.Checked = settings.DomainDefaultSettings.EnableImapRetrieval;
            chkEnableSmtpAccounts.Checked = settings.DomainDefaultSettings.EnableSmtpAccounts;
            chkEnableDisposableAddresses.Checked = settings.DomainDefaultSettings.EnableDisposableAddresses;
            chkShowUserReports.Checked = settings.DomainDefaultSettings.ShowUserReports;
            chkShowDomainReports.Checked = settings.DomainDefaultSettings.ShowDomainReports;
            chkEnableEmailReports.Checked = settings.DomainDefaultSettings.EnableEmailReports;
            chkEnableMailSigning.Checked = settings.DomainDefaultSettings.EnableMailSigning;
            chkShowTasks.Checked = settings.DomainDefaultSettings.ShowTasks;
            // Only the Enabled restriction level shows as checked. Any other stored level shows
            // unchecked and is saved back as Disabled.
            chkCatchAllRestriction.Checked = (settings.DomainDefaultSettings.defaultCaRestrictionLevel == CatchAllRestrictionLevel.Enabled);
            chkShowNotes.Checked = settings.DomainDefaultSettings.ShowNotes;
            chkSyncML.Checked = settings.DomainDefaultSettings.SyncML;
            chkShowContacts.Checked = settings.DomainDefaultSettings.ShowContacts;
            chkShowCalendar.Checked = settings.DomainDefaultSettings.ShowCalendar;
            chkEnableXmpp.Checked = settings.DomainDefaultSettings.EnableXmpp;
            chkCustomLoginDisplay.Checked = settings.DomainDefaultSettings.CustomLoginDisplay;
            chkEnableDomainHistory.Checked = settings.DomainDefaultSettings.EnableDomainHistory;
            chkEnableActiveSyncManagement.Checked = settings.DomainDefaultSettings.EnableActiveSyncAccountManagement;
            chkEnableGoogleDriveIntegration.Checked = settings.DomainDefaultSettings.EnableGoogleDriveIntegration;

            // Without an Exchange Web Services license, the box is disabled and its label gets the
            // not-licensed suffix. Its checked state is still loaded from the settings, so the
            // stored value stays visible.
            if (!LicensingHelper.Details.IsExchangeWebServicesEnabled)
            {
                chkEnableEWS.Text = string.Format("{0} {1}", GlobalStrings.EnableEWS, GlobalStrings.NotLicensedAddonSuffix);
                chkEnableEWS.Enabled = false;
            }
            else
            {
                chkEnableEWS.Text = GlobalStrings.EnableEWS;                
            }
            // Set after the licensing branch in both cases, so a disabled box still reflects the
            // stored value.
            chkEnableEWS.Checked = settings.DomainDefaultSettings.EnableEWS;

            // Same licensing pattern as the EWS box, but controlled by the ActiveSync license
            // flag.
            if (!LicensingHelper.Details.IsActiveSyncEnabled)
            {
                chkEnableRemoteWipe.Text = string.Format("{0} {1}", GlobalStrings.EnableRemoteWipe, GlobalStrings.NotLicensedAddonSuffix);
                chkEnableRemoteWipe.Enabled = false;
            }
            else
            {
                chkEnableRemoteWipe.Text = GlobalStrings.EnableRemoteWipe;
            }
            chkEnableRemoteWipe.Checked = settings.DomainDefaultSettings.EnableRemoteWipe;

            // The stored size is shown divided by 1024 using integer division, and SaveSettings
            // multiplies it by 1024 again. For example, 1536000 shows as 1500 and saves back as
            // 1536000, while 1500 shows as 1 and would save back as 1024.
            txtMaxDomainSize.Text = Convert.ToString(settings.DomainDefaultSettings.MaxDomainSize / 1024);
            txtMaxDomainAliases.Text = settings.DomainDefaultSettings.MaxDomainAliases.ToString();
            txtMaxMailboxUsers.Text = settings.DomainDefaultSettings.MaxUsers.ToString();
            txtMaxAliases.Text = settings.DomainDefaultSettings.MaxAliases.ToString();
            txtMaxLists.Text = settings.DomainDefaultSettings.MaxLists.ToString();
            // This control carries both a check state and a text value. The check state holds
            // AllowDomainToOverrideMaximumMessageSize and the text holds
            // MailingListMaxMessageSize.
            txtMailingListMaxMessageSize.Checked = settings.DomainDefaultSettings.AllowDomainToOverrideMaximumMessageSize;
            txtMailingListMaxMessageSize.Text = settings.DomainDefaultSettings.MailingListMaxMessageSize.ToString();
            txtMaxPopRetrievalAccounts.Text = settings.DomainDefaultSettings.MaxPopRetrievalAccounts.ToString();
            txtMaxImapRetrievalAccounts.Text = settings.DomainDefaultSettings.MaxImapRetrievalAccounts.ToString();
            txtMaxMessageSize.Text = settings.DomainDefaultSettings.MaxMessageSize.ToString();
            txtMaxRecipients.Text = settings.DomainDefaultSettings.MaxRecipients.ToString();
            txtMaxActiveSyncAccounts.Text = settings.DomainDefaultSettings.MaxActiveSyncAccounts.ToString();

            // Throttle limits are shown as plain numbers. SaveSettings reads them back trimmed
            // with int.TryParse, so a blank or non-numeric entry is stored as 0.
            txtMaxMessagesPerHour.Text = settings.DomainDefaultSettings.ThrottleSettings.messagesPerHour.ToString();
            txtMaxBandwidthPerHour.Text = settings.DomainDefaultSettings.ThrottleSettings.bandwidthPerHour.ToString();
            txtMaxBouncesReceivedPerHour.Text = settings.DomainDefaultSettings.ThrottleSettings.bouncesPerHour.ToString();
            lstThrottlingActionBandwidth.SelectedValue = settings.DomainDefaultSettings.ThrottleSettings.bandwidthAction.ToString();
            lstThrottlingActionBounces.SelectedValue = settings.DomainDefaultSettings.ThrottleSettings.bouncesAction.ToString();
            lstThrottlingActionMessage.SelectedValue = settings.DomainDefaultSettings.ThrottleSettings.messagesAction.ToString();

            lstTLSOption.SelectedValue = settings.DomainDefaultSettings.defaultTlsOption.ToString();
            chkSharedCal.Checked = settings.DomainDefaultSettings.SharedCal;
            chkSharedContact.Checked = settings.DomainDefaultSettings.SharedContact;
            chkSharedFolder.Checked = settings.DomainDefaultSettings.SharedFolder;
            chkSharedGlobalAddressList.Checked = settings.DomainDefaultSettings.SharedGAL;            
            chkSharedTask.Checked = settings.DomainDefaultSettings.SharedTasks;
            chkSharedNotes.Checked = settings.DomainDefaultSettings.SharedNotes;
            chkEnableDomainUserServiceControl.Checked = settings.DomainDefaultSettings.EnableDomainUserServiceControl;

            chkDeliverPostmasterToDomainAdmin.Checked = settings.DomainDefaultSettings.DeliverPostmasterToDomainAdmin;

            // Priority fields are filled last, from the same settings object.
            SetPriorityFields(settings);
        }

        /// <summary>
        /// Handles the Click event of the SaveTextImageButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected void SaveTextImageButton_Click(object sender, EventArgs e)
        {
            // The save happens only when ValidateSettings returns true. Otherwise the handler
            // returns without fetching, changing or reloading anything.
            if (!ValidateSettings())
                return;

            SaveSettings();
        }

        private void SaveSettings()
        {
            try
            {
                // Starts from the settings currently on the server and overwrites only the fields
                // this page edits. All other parts of the object are written back unchanged.
                ZallaLio.Config.GlobalMailSettingsData settings = RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser);

                settings.PathSettings.rootMailPath = txtDomainPath.Text;
                string lowerParam;

                // The selected value is compared in lower case. Any value other than "externalmx",
                // including "local", falls to the default branch and sets the location to Local.
                lowerParam = ddDomainLocation.SelectedItem.Value.ToLowerInvariant();

                switch (lowerParam)
                {
                    case "externalmx":
                        settings.DomainDefaultSettings.DomainLocation = ZallaLio.Common.Config.Delivery.DomainLocationType.ExternalMXRecord;
                        break;
                    case "local":
                    default:
                        settings.DomainDefaultSettings.DomainLocation = ZallaLio.Common.Config.Delivery.DomainLocationType.Local;
                        break;
                }
                settings.DomainDefaultSettings.DeliverLocallyForExternalDomain = chkDeliverLocally.Checked;
                settings.DomainDefaultSettings.SmtpAuthenticationRequired = chkSMTPAuthentication.Checked;
                settings.DomainDefaultSettings.AllowUnlimitedAutoResponders = !chkRestrictAutoResponses.Checked;
                settings.DomainDefaultSettings.BypassGreyListing = chkBypassGreyListing.Checked;
                settings.LDAPSettings.LDAP_DisallowOptOut = !chk_LDAP_EnableOptOut.Checked;
                settings.DomainDefaultSettings.ExcludeIPFromReceivedLine = chk_ExludeReceivedIP.Checked;
                settings.DomainDefaultSettings.AllowSkinSettingForUsers = chkEnableUserPersonalizeOverride.Checked;

                // This switch has no default branch, and neither do the relay, TLS and SRS
                // switches below. An unmatched value leaves the option as it was fetched from the
                // server.
                lowerParam = lstSpamForwardingOption.SelectedItem.Value.ToLowerInvariant();

                switch(lowerParam)
                {
                    case "none":
                        settings.DomainDefaultSettings.defaultSpamForwardOption = RelayForwardSpamType.None;
                        break;
                    case "low":
                        settings.DomainDefaultSettings.defaultSpamForwardOption = RelayForwardSpamType.Low;
                        break;
                    case "medium":
                        settings.DomainDefaultSettings.defaultSpamForwardOption = RelayForwardSpamType.Medium;
                        break;
                    case "high":
                        settings.DomainDefaultSettings.defaultSpamForwardOption = RelayForwardSpamType.High;
                        break;
                }

                lowerParam = lstSpamRelayingOption.SelectedItem.Value.ToLowerInvariant();

                switch(lowerParam)
                {
                    case "none":
                        settings.DomainDefaultSettings.defaultSpamRelayOption = RelayForwardSpamType.None;
                        break;
                    case "low":
                        settings.DomainDefaultSettings.defaultSpamRelayOption = RelayForwardSpamType.Low;
                        break;
                    case "medium":
                        settings.DomainDefaultSettings.defaultSpamRelayOption = RelayForwardSpamType.Medium;
                        break;
                    case "high":
                        settings.DomainDefaultSettings.defaultSpamRelayOption = RelayForwardSpamType.High;
                        break;
                }

                lowerParam = lstTLSOption.SelectedItem.Value.ToLowerInvariant();

                switch(lowerParam)
                {
                    case "enabled":
                        settings.DomainDefaultSettings.defaultTlsOption = SettingsOptionType.Enabled;
                        break;
                    case "disabled":
                        settings.DomainDefaultSettings.defaultTlsOption = SettingsOptionType.Disabled;
                        break;
                    case "serverdefault":
                        settings.DomainDefaultSettings.defaultTlsOption = SettingsOptionType.ServerDefault;
                        break;
                }

                lowerParam = lstSRSOption.SelectedItem.Value.ToLowerInvariant();

                switch(lowerParam)
                {
                    case "enabled":
                        settings.DomainDefaultSettings.defaultSrsOption = SettingsOptionType.Enabled;
                        break;
                    case "disabled":
                        settings.DomainDefaultSettings.defaultSrsOption = SettingsOptionType.Disabled;
                        break;
                    case "serverdefault":
                        settings.DomainDefaultSettings.defaultSrsOption = SettingsOptionType.ServerDefault;
                        break;
                }

                // int.Parse throws on a non-numeric value. The list holds only -1, 3, 6 and 12, so
                // parsing succeeds when the selection comes from those items.
                settings.DomainDefaultSettings.defaultCalendarAutoCleanMonths = int.Parse(lstCACOption.SelectedValue);
                int ipriority;
                // A local variable is used here, so a failed parse keeps the fetched
                // MessagePriority. The TryParse calls below write straight into the fields, and
                // int.TryParse sets its out value to 0 on failure. For example, an empty size
                // threshold box saves 0.
                if (int.TryParse(lstMessagePriority.SelectedValue, out ipriority))
                {
                    settings.DomainDefaultSettings.MessagePriority = ipriority;
                }
                
                settings.DomainDefaultSettings.MessagePriorityEnabled = lstMessagePriority.Checked;
                settings.DomainDefaultSettings.MailingListPriorityEnabled = lstMailingListPriority.Checked;
                int.TryParse(lstMailingListPriority.SelectedValue, out settings.DomainDefaultSettings.MailingListPriority);
                int.TryParse(txtMessageSizeThreshold.Text, out settings.DomainDefaultSettings.SizeThreshold);
                settings.DomainDefaultSettings.SizeThresholdEnabled = lstPriorityOverSize.Checked;
                int.TryParse(lstPriorityOverSize.SelectedValue, out settings.DomainDefaultSettings.SizeThresholdPriority);

                settings.DomainDefaultSettings.AutoResponderPriorityEnabled = lstAutoResponderPriority.Checked;
                int.TryParse(lstAutoResponderPriority.SelectedValue, out settings.DomainDefaultSettings.AutoResponderPriority);
                settings.DomainDefaultSettings.BouncePriorityEnabled = lstBouncePriority.Checked;
                int.TryParse(lstBouncePriority.SelectedValue, out settings.DomainDefaultSettings.BouncePriority);
                settings.DomainDefaultSettings.EmailReportPriorityEnabled = lstEmailReportPriority.Checked;
                int.TryParse(lstEmailReportPriority.SelectedValue, out settings.DomainDefaultSettings.EmailReportPriority);
                settings.DomainDefaultSettings.EventEmailPriorityEnabled = lstEventEmailPriority.Checked;
                int.TryParse(lstEventEmailPriority.SelectedValue, out settings.DomainDefaultSettings.EventEmailPriority);
                settings.DomainDefaultSettings.CustomRetry1PriorityEnabled = lstFirstRetryPriority.Checked;
                int.TryParse(lstFirstRetryPriority.SelectedValue, out settings.DomainDefaultSettings.CustomRetry1Priority);
                int.TryParse(txtRetry1Number.Text, out settings.DomainDefaultSettings.CustomRetry1Number);
                settings.DomainDefaultSettings.CustomRetry2PriorityEnabled = lstSecondRetryPriority.Checked;
                int.TryParse(lstSecondRetryPriority.SelectedValue, out settings.DomainDefaultSettings.CustomRetry2Priority);
                int.TryParse(txtRetry2Number.Text, out settings.DomainDefaultSettings.CustomRetry2Number);

                settings.DomainDefaultSettings.ShowDomainAliasMenu = chkAllowDomainAliases.Checked;
                settings.DomainDefaultSettings.ShowListMenu = chkShowListMenu.Checked;
                settings.DomainDefaultSettings.EnableFileStorage = chkEnableFileStorage.Checked;
                settings.DomainDefaultSettings.ShowSpamMenu = chkShowSpam.Checked;
                settings.DomainDefaultSettings.ShowContentFilteringMenu = chkShowContentFiltering.Checked;
                settings.DomainDefaultSettings.EnablePopRetrieval = chkEnablePopRetrieval.Checked;
                settings.DomainDefaultSettings.EnableImapRetrieval = chkEnableIMAPRetrieval.Checked;
                settings.DomainDefaultSettings.EnableSmtpAccounts = chkEnableSmtpAccounts.Checked;
                settings.DomainDefaultSettings.ShowUserReports = chkShowUserReports.Checked;
                settings.DomainDefaultSettings.ShowDomainReports = chkShowDomainReports.Checked;
                settings.DomainDefaultSettings.EnableEmailReports = chkEnableEmailReports.Checked;
                settings.DomainDefaultSettings.EnableMailSigning = chkEnableMailSigning.Checked;
                settings.DomainDefaultSettings.EnableActiveSyncAccountManagement = chkEnableActiveSyncManagement.Checked;
                settings.DomainDefaultSettings.EnableGoogleDriveIntegration = chkEnableGoogleDriveIntegration.Checked;
                settings.DomainDefaultSettings.ShowCalendar = chkShowCalendar.Checked;
                settings.DomainDefaultSettings.ShowContacts = chkShowContacts.Checked;
                settings.DomainDefaultSettings.ShowNotes = chkShowNotes.Checked;
                settings.DomainDefaultSettings.SyncML = chkSyncML.Checked;
                settings.DomainDefaultSettings.ShowTasks = chkShowTasks.Checked;
                settings.DomainDefaultSettings.EnableDomainHistory = chkEnableDomainHistory.Checked;
                settings.DomainDefaultSettings.EnableXmpp = chkEnableXmpp.Checked;
                settings.DomainDefaultSettings.CustomLoginDisplay = chkCustomLoginDisplay.Checked;
                settings.DomainDefaultSettings.EnableEWS = chkEnableEWS.Checked;
                settings.DomainDefaultSettings.EnableRemoteWipe = chkEnableRemoteWipe.Checked;
                settings.DomainDefaultSettings.EnableDisposableAddresses = chkEnableDisposableAddresses.Checked;

                //if the resitriction level is Smart...
                if (chkCatchAllRestriction.Checked == true)
                {
                    settings.DomainDefaultSettings.defaultCaRestrictionLevel = CatchAllRestrictionLevel.Enabled;
                }
                else
                {
                    settings.DomainDefaultSettings.defaultCaRestrictionLevel = CatchAllRestrictionLevel.Disabled;
                }

                // Convert.ToInt32 throws FormatException on empty or non-numeric text. The catch
                // block below then reports failure, and SetGlobalMailSettings is never reached, so
                // nothing is written. The domain size is multiplied by 1024 to undo the division
                // in LoadSettings.
                settings.DomainDefaultSettings.MaxDomainSize = Convert.ToInt32(txtMaxDomainSize.Text) * 1024;
                settings.DomainDefaultSettings.MaxDomainAliases = Convert.ToInt32(txtMaxDomainAliases.Text);
                settings.DomainDefaultSettings.MaxUsers = Convert.ToInt32(txtMaxMailboxUsers.Text);
                settings.DomainDefaultSettings.MaxAliases = Convert.ToInt32(txtMaxAliases.Text);
                settings.DomainDefaultSettings.MaxLists = Convert.ToInt32(txtMaxLists.Text);
                // Unlike the Convert.ToInt32 limits above, this value is trimmed and parsed with
                // TryParse, so bad input becomes 0 instead of stopping the save.
                int.TryParse(txtMailingListMaxMessageSize.Text.Trim(), out settings.DomainDefaultSettings.MailingListMaxMessageSize);
                settings.DomainDefaultSettings.AllowDomainToOverrideMaximumMessageSize = txtMailingListMaxMessageSize.Checked;
                settings.DomainDefaultSettings.MaxPopRetrievalAccounts = Convert.ToInt32(txtMaxPopRetrievalAccounts.Text);
                settings.DomainDefaultSettings.MaxImapRetrievalAccounts = Convert.ToInt32(txtMaxImapRetrievalAccounts.Text);
                settings.DomainDefaultSettings.MaxMessageSize = Convert.ToInt32(txtMaxMessageSize.Text);
                settings.DomainDefaultSettings.MaxRecipients = Convert.ToInt32(txtMaxRecipients.Text);
                settings.DomainDefaultSettings.MaxActiveSyncAccounts = Convert.ToInt32(txtMaxActiveSyncAccounts.Text);

                int.TryParse(txtMaxMessagesPerHour.Text.Trim(), out settings.DomainDefaultSettings.ThrottleSettings.messagesPerHour);
                int.TryParse(txtMaxBandwidthPerHour.Text.Trim(), out settings.DomainDefaultSettings.ThrottleSettings.bandwidthPerHour);
                int.TryParse(txtMaxBouncesReceivedPerHour.Text.Trim(), out settings.DomainDefaultSettings.ThrottleSettings.bouncesPerHour);

                // The list values are ThrottlingActions member names. On a failed parse,
                // Enum.TryParse sets the out field to the enum's default value.
                Enum.TryParse<ZallaLio.Config.Throttling.ThrottlingActions>(lstThrottlingActionBandwidth.SelectedValue, out settings.DomainDefaultSettings.ThrottleSettings.bandwidthAction);
                Enum.TryParse<ZallaLio.Config.Throttling.ThrottlingActions>(lstThrottlingActionBounces.SelectedValue, out settings.DomainDefaultSettings.ThrottleSettings.bouncesAction);
                Enum.TryParse<ZallaLio.Config.Throttling.ThrottlingActions>(lstThrottlingActionMessage.SelectedValue, out settings.DomainDefaultSettings.ThrottleSettings.messagesAction);

                settings.DomainDefaultSettings.SharedCal = chkSharedCal.Checked;
                settings.DomainDefaultSettings.SharedContact = chkSharedContact.Checked;
                settings.DomainDefaultSettings.SharedFolder = chkSharedFolder.Checked;
                settings.DomainDefaultSettings.SharedGAL = chkSharedGlobalAddressList.Checked;
                settings.DomainDefaultSettings.SharedTasks = chkSharedTask.Checked;
                settings.DomainDefaultSettings.SharedNotes = chkSharedNotes.Checked;

                // Starts with an empty list each save, so the stored RestrictedEvents is replaced
                // entirely, not merged.
                List<int> restrictedEvents = new List<int>();
                // Uses the same category query as BuildEventsTable, so the event ids here match
                // the check boxes created on this request.
                List<string> eventCategories = RemoteWrapper.GetEventCategories(Global.CurrentUser, Global.CurrentUser.Domain, false, true, true);

                // Browsers leave unchecked check boxes out of the posted form. An event whose
                // check box key is missing therefore counts as restricted. The key uses prefix
                // from BuildEventsTable plus "event_", the event id and "_SettingCheck", and it
                // has to match the inner check box name of the controls created there.
                foreach (string category in eventCategories)
                    foreach (Event eve in RemoteWrapper.GetEventsByCategory(Global.CurrentUser, Global.CurrentUser.Domain, category))
                        if (Request.Form[prefix + "event_" + eve.EventId + "_SettingCheck"] == null)
                            restrictedEvents.Add(eve.EventId);

                settings.DomainDefaultSettings.RestrictedEvents = restrictedEvents;

                settings.DomainDefaultSettings.EnableDomainUserServiceControl = chkEnableDomainUserServiceControl.Checked;
                settings.DomainDefaultSettings.DeliverPostmasterToDomainAdmin = chkDeliverPostmasterToDomainAdmin.Checked;

                // The whole settings object is sent back in one call. The log entry and success
                // message follow only if this call does not throw.
                RemoteWrapper.SetGlobalMailSettings(Global.CurrentUser, settings);
                HelperClasses.Logs.AdministrativeLog.Instance.Log(string.Format("Domain Defaults edited by '{0}'", Global.CurrentAdmin), EvbeDex.Common.Logging.LogLevels.Information);
                ResultSuccess = GlobalStrings.SettingsSaved;
            }
            catch
            {
                // Any exception in the block above, including conversion errors and remote
                // failures, ends up here. It is reported only as a generic save failure.
                ResultFailure = GlobalStrings.FailedToSaveSettings;
            }
            // Reloads the controls from the server whether the save succeeded or failed, so after
            // a failure the form shows the stored values, not the rejected input. Errors from this
            // reload are ignored.
            try { LoadSettings(); }
            catch { }
        }
        #endregion

        /// <summary>
        /// Public field holding the client id of the one category table left visible. It stays
        /// empty when no category matches the selected value.
        /// </summary>
        public string shownTable = String.Empty;

        /// <summary>
        /// The UniqueID part before ddCategories.ID, the naming-container prefix used in posted
        /// form keys. It is set in BuildEventsTable on every request and read in SaveSettings.
        /// </summary>
        private string prefix;
        /// <summary>
        /// The ClientID form of the same prefix, used to build category list values and shownTable.
        /// </summary>
        private string prefixClient;

        /// <summary>
        /// Builds the events table.
        /// </summary>
        private void BuildEventsTable()
        {
            // Loaded here to find each event's stored restricted state. It is fetched separately
            // from the copies used in LoadSettings and SaveSettings.
            ZallaLio.Config.GlobalMailSettingsData settings = RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser);

            // Cuts the control's own ID off its full name to get its container's prefix. For
            // example, a UniqueID of "ctl00$Main$ddCategories" with ID "ddCategories" gives prefix
            // "ctl00$Main$".
            prefix = ddCategories.UniqueID.Substring(0, ddCategories.UniqueID.IndexOf(ddCategories.ID));
            // Same cut on the client id. For example, "ctl00_Main_ddCategories" gives
            // "ctl00_Main_".
            prefixClient = ddCategories.ClientID.Substring(0, ddCategories.ClientID.IndexOf(ddCategories.ID));

            // get event categories text
            List<string> eventCategories = RemoteWrapper.GetEventCategories(Global.CurrentUser, Global.CurrentUser.Domain, false, true, true);

            // The category list is filled only on the first request and relies on keeping its
            // items across postbacks. This keeps the user's selected category after a postback.
            if (!IsPostBack)
            {
                ddCategories.Items.Clear();
                foreach (string category in eventCategories)
                    ddCategories.Items.Add(new ListItem(GlobalString(category), prefixClient + "tbl" + category.Replace("@", "")));
            }

            // Clears the container before adding tables, so repeated builds do not stack duplicate
            // tables.
            TableContainer.Controls.Clear();
            foreach (string category in eventCategories)
            {
                // Each item value and the table ID follow the same pattern: "tbl" plus the
                // category with any "@" removed, with prefixClient added to the value. For
                // example, a category "@Mail" gives table ID "tblMail" and item value
                // "ctl00_Main_tblMail".
                bool displayed = ddCategories.SelectedValue == prefixClient + "tbl" + category.Replace("@", "");
                SettingsContainer table = new SettingsContainer() { ID = "tbl" + category.Replace("@", "") };
                if (displayed)
                    shownTable = prefixClient + "tbl" + category.Replace("@", "");
                else
                    table.Attributes["style"] = "display:none";
                // One check box per event in the category, with its ID built from the event id.
                // SaveSettings uses that ID to look up the same box in the posted form.
                foreach (Event eve in RemoteWrapper.GetEventsByCategory(Global.CurrentUser, Global.CurrentUser.Domain, category))
                {
                    CheckBoxSetting eventSetting = new CheckBoxSetting() { ID = "event_" + eve.EventId, Text = string.Format(GlobalStrings.EnableEvent, GlobalString(eve.NameResourceId)) };
                    // When the form has no value for this box, as on the first request, its state
                    // comes from the stored settings: checked when the event id is not in
                    // RestrictedEvents. When the form has a value, the box is checked only if that
                    // value is "on", the browser's default value for a checked box.
                    if (Request.Form[prefix + eventSetting.CheckBox.ID] == null)
                        eventSetting.Checked = !(settings.DomainDefaultSettings.RestrictedEvents.Contains(eve.EventId));
                    else
                        eventSetting.Checked = Request.Form[prefix + eventSetting.CheckBox.ID] == "on";
                    table.Rows.Add(eventSetting);
                }

                // Every category table is added, with hidden ones kept in the page by the
                // display:none style. This lets the client-side switch show them without asking
                // the server.
                TableContainer.Controls.Add(table);
            }
        }
    }
}
