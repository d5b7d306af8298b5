/*
 * Reads the server's global mail settings through RemoteWrapper and shows each domain default as
 * the text of its own checkbox, then sends the ticked ones to the hosted domains. OnInit attaches
 * the Load and button handlers on every request. Load applies the enterprise visibility rules each
 * time but builds labels through LoadSettings only on the first request. Every label passes
 * through the CreateSettingString or CreateSettingStringUnlimited overloads, which turn an enum,
 * number or bool into display text in a "name: <b>value</b>" layout. The click handler reads the
 * settings again, maps each ticked checkbox to one GlobalUpdate field type, sends the list in a
 * single call, then clears the domain cache and logs.
 */
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Logs;
using ZallaLio.Common.Config.Delivery;
using ZallaLio.Config;
using ZallaLio.Config.Delivery;
using ZallaLio.Config.GlobalSettings;
using ZallaLio.Config.Throttling;
using ZallaLio.RemoteInterface.DataClasses;
using System;

using System.Collections.Generic;

using System.Linq;


using System.Web;

using System.Web.UI;

using System.Web.UI.WebControls;

using System.Web.UI.WebControls.WebParts;

using System.Web.UI.HtmlControls;
using static RenbeRix.HelperClasses.Strings.SystemAdmin;
using EvbeDex.HyperControls;
using EvbeDex.Web.WebControls;
using MenuItem = EvbeDex.Web.WebControls.MenuItem;

namespace RenbeRix.SystemAdmin
{
    /// <summary>
    /// This page lists the server's domain defaults as checkboxes. On confirm, it pushes the ticked
    /// defaults to all hosted domains in one batch, then clears the domain cache and writes an
    /// administrative log entry.
    /// </summary>
    public class frmPublishDomainDefaults : HelperClasses.CustomPage
    {
        protected MenuBar menuPropagateDomainDefaults;
        /// <summary>
        /// The propagate button. OnInit binds its Click event to GoImageButton_Click, which is the
        /// only code on this page that builds and sends domain updates.
        /// </summary>
        protected MenuItem btnPropagate;
        protected HyperTabStrip TabStrip;
        protected HyperTabItem Tab1;
        protected HyperTabItem Tab2;
        protected HyperTabItem Tab3;
        /// <summary>
        /// Tab4, Tab5 and Tab8 have their Visible value set from HasEnterpriseFunctionality on
        /// every load, postbacks included. Nothing on this page changes Tab1, Tab2 or Tab3.
        /// </summary>
        protected HyperTabItem Tab4;
        protected HyperTabItem Tab5;
        protected HyperTabItem Tab8;
        protected System.Web.UI.UpdatePanel UpdatePanel1;
        protected HyperMultiPage MP1;
        protected HyperPageView Technical;
        protected EvbeDex.HyperControls.SettingsContainer SettingsContainer1;
        /// <summary>
        /// An enterprise-only row that is hidden when enterprise functionality is absent. When it
        /// is ticked, the location is pushed as the enum's ToString text, not as the localized
        /// label text.
        /// </summary>
        protected EvbeDex.HyperControls.CheckBoxSetting DomainLocation;
        /// <summary>
        /// Its visibility depends on enterprise functionality and on the default location not being
        /// Local. Both checks are made only in LoadSettings, not on every request like the other
        /// enterprise rows.
        /// </summary>
        protected EvbeDex.HyperControls.CheckBoxSetting DeliverLocallyForExternalDomain;
        protected EvbeDex.HyperControls.CheckBoxSetting SMTPAuthentication;
        protected EvbeDex.HyperControls.CheckBoxSetting BypassForwardBlacklist;
        protected EvbeDex.HyperControls.CheckBoxSetting BypassGreyListing;
        /// <summary>
        /// The label shows a restriction while the stored flag allows unlimited responders. A
        /// stored AllowUnlimitedAutoResponders of false therefore shows Yes, and ticking the row
        /// pushes that false.
        /// </summary>
        protected EvbeDex.HyperControls.CheckBoxSetting chkRestrictAutoResponses;
        /// <summary>
        /// The label says whether opt-out is enabled. A stored LDAP_DisallowOptOut of true shows
        /// No, and ticking the row pushes true. The value is read from LDAPSettings rather than
        /// from DomainDefaultSettings.
        /// </summary>
        protected EvbeDex.HyperControls.CheckBoxSetting LDAPOptOut;
        protected EvbeDex.HyperControls.CheckBoxSetting SpamRelayOption;
        protected EvbeDex.HyperControls.CheckBoxSetting SpamForwardOption;
        protected EvbeDex.HyperControls.CheckBoxSetting EnableTLS;
        protected EvbeDex.HyperControls.CheckBoxSetting EnableSRS;
        /// <summary>
        /// The label turns a month count of -1 into the Never text. Ticking the row pushes the raw
        /// month count instead.
        /// </summary>
        protected EvbeDex.HyperControls.CheckBoxSetting EnableCAC;
        protected EvbeDex.HyperControls.CheckBoxSetting ExcludeIPFromReceivedLine;
        protected EvbeDex.HyperControls.CheckBoxSetting EnablePersonalizeUserOverride;
        protected EvbeDex.HyperControls.CheckBoxSetting DeliverPostmasterToDomainAdmin;
        protected EvbeDex.HyperControls.HyperPageView Features;
        protected EvbeDex.HyperControls.SettingsContainer SettingsContainer2;
        /// <summary>
        /// This checkbox is disabled in LoadSettings when ActiveSync is not licensed, so the admin
        /// cannot tick it in that case, and no Remote Wipe update is then sent.
        /// </summary>
        protected EvbeDex.HyperControls.CheckBoxSetting EnableRemoteWipe;
        protected EvbeDex.HyperControls.CheckBoxSetting EnableActiveSyncManagement;
        protected EvbeDex.HyperControls.CheckBoxSetting EnableCalendar;
        protected EvbeDex.HyperControls.CheckBoxSetting CatchAllRestriction;
        protected EvbeDex.HyperControls.CheckBoxSetting CustomLoginDisplay;
        protected EvbeDex.HyperControls.CheckBoxSetting EnableContacts;
        protected EvbeDex.HyperControls.CheckBoxSetting EnableDomainContentFiltering;
        protected EvbeDex.HyperControls.CheckBoxSetting EnableDomainUserServiceControl;
        protected EvbeDex.HyperControls.CheckBoxSetting EnableDomainAliases;
        protected EvbeDex.HyperControls.CheckBoxSetting EnableDomainHistory;
        protected EvbeDex.HyperControls.CheckBoxSetting EnableDomainReports;
        protected EvbeDex.HyperControls.CheckBoxSetting EnableDomainSpamOptions;
        /// <summary>
        /// Email Reports is an enterprise-only row. Load hides it without enterprise functionality,
        /// and a hidden control is not rendered, so it cannot be ticked.
        /// </summary>
        protected EvbeDex.HyperControls.CheckBoxSetting EnableEmailReports;
        protected EvbeDex.HyperControls.SettingsContainer SettingsContainer2Col2;
        protected EvbeDex.HyperControls.CheckBoxSetting EnableDisposableAddresses;
        /// <summary>
        /// The EWS checkbox is disabled and given the not-licensed suffix when the Exchange Web
        /// Services licence is absent.
        /// </summary>
        protected EvbeDex.HyperControls.CheckBoxSetting EnableEWS;
        protected EvbeDex.HyperControls.CheckBoxSetting EnableFileStorage;
        protected EvbeDex.HyperControls.CheckBoxSetting EnableGoogleDriveIntegration;
        protected EvbeDex.HyperControls.CheckBoxSetting EnableIMAPRetrieval;
        /// <summary>
        /// XMPP is an enterprise-only feature row, hidden on every load when enterprise
        /// functionality is absent.
        /// </summary>
        protected EvbeDex.HyperControls.CheckBoxSetting EnableXmpp;
        protected EvbeDex.HyperControls.CheckBoxSetting EnableMailingLists;
        protected EvbeDex.HyperControls.CheckBoxSetting EnableMailSigning;
        protected EvbeDex.HyperControls.CheckBoxSetting EnableNotes;
        protected EvbeDex.HyperControls.CheckBoxSetting EnablePopRetrieval;
        protected EvbeDex.HyperControls.CheckBoxSetting EnableSmtpAccounts;
        protected EvbeDex.HyperControls.CheckBoxSetting EnableSyncML;
        protected EvbeDex.HyperControls.CheckBoxSetting EnableTasks;
        protected EvbeDex.HyperControls.CheckBoxSetting EnableUserReports;
        protected EvbeDex.HyperControls.HyperPageView Limits;
        protected EvbeDex.HyperControls.SettingsContainer SettingsContainer3;
        /// <summary>
        /// The label shows the stored size divided by 1024 with the MB suffix. Integer division
        /// truncates, so a stored 1536 shows as "1 MB". Ticking the row pushes the undivided stored
        /// value, so 1536 goes out as 1536.
        /// </summary>
        protected EvbeDex.HyperControls.CheckBoxSetting MaxDomainSize;
        protected EvbeDex.HyperControls.CheckBoxSetting MaxDomainAliases;
        protected EvbeDex.HyperControls.CheckBoxSetting MaxUsers;
        protected EvbeDex.HyperControls.CheckBoxSetting MaxAliases;
        protected EvbeDex.HyperControls.CheckBoxSetting MaxLists;
        /// <summary>
        /// The label shows a KB suffix and shows Unlimited for zero. Ticking the row pushes the
        /// stored number unchanged.
        /// </summary>
        protected EvbeDex.HyperControls.CheckBoxSetting chkMailingListMaxMessageSize;
        protected EvbeDex.HyperControls.CheckBoxSetting chkAllowDomainToOverrideMaximumMessageSize;
        protected EvbeDex.HyperControls.CheckBoxSetting MaxPopRetrievalAccounts;
        protected EvbeDex.HyperControls.CheckBoxSetting MaxImapRetrievalAccounts;
        /// <summary>
        /// No unit suffix is passed for this row, so the label shows a grouped bare number, or
        /// Unlimited for zero.
        /// </summary>
        protected EvbeDex.HyperControls.CheckBoxSetting MaxMessageSize;
        protected EvbeDex.HyperControls.CheckBoxSetting MaxRecipients;
        protected EvbeDex.HyperControls.CheckBoxSetting MaxActiveSyncAccounts;
        protected EvbeDex.HyperControls.HyperPageView Sharing;
        protected EvbeDex.HyperControls.SettingsContainer SettingsContainer4;
        protected EvbeDex.HyperControls.CheckBoxSetting SharedGAL;
        protected EvbeDex.HyperControls.CheckBoxSetting SharedCalendars;
        protected EvbeDex.HyperControls.CheckBoxSetting SharedContacts;
        protected EvbeDex.HyperControls.CheckBoxSetting SharedFolders;
        protected EvbeDex.HyperControls.CheckBoxSetting SharedNotes;
        protected EvbeDex.HyperControls.CheckBoxSetting SharedTasks;
        protected EvbeDex.HyperControls.HyperPageView PageViewPriority;
        protected EvbeDex.HyperControls.SettingsContainer SettingsContainer5;
        /// <summary>
        /// Each priority has a value row and a separate Enabled row, and each is ticked and pushed
        /// on its own. A domain can therefore receive a new priority number without its enabled
        /// flag, or the reverse.
        /// </summary>
        protected EvbeDex.HyperControls.CheckBoxSetting chkMessagePriority;
        protected EvbeDex.HyperControls.CheckBoxSetting chkMessagePriorityEnabled;
        protected EvbeDex.HyperControls.CheckBoxSetting chkMailingListPriority;
        protected EvbeDex.HyperControls.CheckBoxSetting chkMailingListPriorityEnabled;
        protected EvbeDex.HyperControls.CheckBoxSetting chkSizeThresholdPriority;
        protected EvbeDex.HyperControls.CheckBoxSetting chkSizeThresholdPriorityEnabled;
        /// <summary>
        /// The size threshold row is paired with SizeThresholdPriority and SizeThresholdEnabled,
        /// but each of the three rows is sent only if it is ticked itself.
        /// </summary>
        protected EvbeDex.HyperControls.CheckBoxSetting chkSizeThreshold;
        protected EvbeDex.HyperControls.CheckBoxSetting chkAutoResponderPriority;
        protected EvbeDex.HyperControls.CheckBoxSetting chkAutoResponderPriorityEnabled;
        protected EvbeDex.HyperControls.CheckBoxSetting chkBouncePriority;
        protected EvbeDex.HyperControls.CheckBoxSetting chkBouncePriorityEnabled;
        protected EvbeDex.HyperControls.CheckBoxSetting chkEmailReportPriority;
        protected EvbeDex.HyperControls.CheckBoxSetting chkEmailReportPriorityEnabled;
        protected EvbeDex.HyperControls.CheckBoxSetting chkEventEmailPriority;
        protected EvbeDex.HyperControls.CheckBoxSetting chkEventEmailPriorityEnabled;
        protected EvbeDex.HyperControls.CheckBoxSetting chkCustomRetry1Priority;
        protected EvbeDex.HyperControls.CheckBoxSetting chkCustomRetry1PriorityEnabled;
        /// <summary>
        /// The threshold number for the first custom retry. It goes through the int overload, so it
        /// has no digit grouping and no Unlimited text.
        /// </summary>
        protected EvbeDex.HyperControls.CheckBoxSetting chkCustomRetry1Number;
        protected EvbeDex.HyperControls.CheckBoxSetting chkCustomRetry2Priority;
        protected EvbeDex.HyperControls.CheckBoxSetting chkCustomRetry2PriorityEnabled;
        protected EvbeDex.HyperControls.CheckBoxSetting chkCustomRetry2Number;
        protected EvbeDex.HyperControls.HyperPageView PageViewThrottling;
        protected EvbeDex.HyperControls.SettingsContainer SettingsContainer6;
        /// <summary>
        /// Throttling has a limit row and an action row for each of messages, bandwidth and
        /// bounces. The limit rows show the raw number. The action rows show Delay, Reject or None
        /// text but push the action's integer value.
        /// </summary>
        protected EvbeDex.HyperControls.CheckBoxSetting chkMaxMessagesPerHour;
        protected EvbeDex.HyperControls.CheckBoxSetting chkThrottlingActionMessage;
        protected EvbeDex.HyperControls.CheckBoxSetting chkMaxSmtpOutBandwidthPerHour;
        protected EvbeDex.HyperControls.CheckBoxSetting chkThrottlingActionBandwidth;
        protected EvbeDex.HyperControls.CheckBoxSetting chkMaxBouncesReceivedPerHour;
        protected EvbeDex.HyperControls.CheckBoxSetting chkThrottlingActionBounces;

        /// <summary>
        /// An enum value with no matching case leaves val empty, which renders as the name followed
        /// by an empty bold value.
        /// </summary>
        private string CreateSettingString(string name, DomainLocationType enumVal)
        {
            string val = "";
            // The val variable starts empty and is replaced only by a matching case. An unlisted
            // DomainLocationType value therefore reaches the string overload as an empty string.
            switch (enumVal)
            {
                case DomainLocationType.Local:
                    val = GlobalStrings.DomainLocationLocal;
                    break;
                case DomainLocationType.ExternalMXReference:
                    val = GlobalStrings.DomainLocationExternalMXRecord;
                    break;
                case DomainLocationType.ExternalHostAddress:
                    val = GlobalStrings.DomainLocationExternalHostAddress;
                    break;
            }
            // Handing off to the string overload keeps the name, colon and bold layout in one
            // place for every enum overload.
            return CreateSettingString(name, val);
        }

        /// <summary>
        /// A spam option with no matching case also renders an empty bold value.
        /// </summary>
        private string CreateSettingString(string name, RelayForwardSpamType enumVal)
        {
            string val = "";
            switch (enumVal)
            {
                // For example, High gives "name: <b>" followed by the localized High text and
                // "</b>".
                case RelayForwardSpamType.High:
                    val = GlobalStrings.High;
                    break;
                case RelayForwardSpamType.Low:
                    val = GlobalStrings.Low;
                    break;
                case RelayForwardSpamType.Medium:
                    val = GlobalStrings.Medium;
                    break;
                // None is a real case with its own localized text, which is different from the
                // empty value that an unmatched enum gets.
                case RelayForwardSpamType.None:
                    val = GlobalStrings.None;
                    break;
            }
            return CreateSettingString(name, val);
        }

        /// <summary>
        /// This overload uses plain ToString, with no digit grouping and no zero-means-unlimited
        /// rule. For example, 1500 renders as "&lt;b&gt;1500&lt;/b&gt;" and 0 renders as
        /// "&lt;b&gt;0&lt;/b&gt;". The priorities, retry numbers, size threshold and throttle
        /// limits go through it.
        /// </summary>
        private string CreateSettingString(string name, int val)
        {
            return CreateSettingString(name, val.ToString());
        }

        /// <summary>
        /// UseDefault is shown as the use-server-default string. Any unmatched value shows an empty
        /// value.
        /// </summary>
        private string CreateSettingString(string name, SettingsOptionType enumVal)
        {
            string val = "";
            // Same pattern as the other enum overloads: only Disabled, Enabled and ServerDefault
            // replace the empty default.
            switch (enumVal)
            {
                case SettingsOptionType.Disabled:
                    val = GlobalStrings.Disabled;
                    break;
                case SettingsOptionType.Enabled:
                    val = GlobalStrings.Enabled;
                    break;
                // ServerDefault is shown as the use-server-default text. It is not resolved here
                // to the server's actual Enabled or Disabled state.
                case SettingsOptionType.ServerDefault:
                    val = GlobalStrings.UseServerDefault;
                    break;
            }
            return CreateSettingString(name, val);
        }

        /// <summary>
        /// This is the common form for every row: the name, a colon, then the value wrapped in
        /// &lt;b&gt; tags. The resulting string is assigned to the checkbox Text as markup.
        /// </summary>
        private string CreateSettingString(string name, string val)
        {
            // Example: name "Users" and val "5" give "Users: <b>5</b>". The markup is part of the
            // returned string.
            var valString = string.Format("<b>{0}</b>", val);
            return string.Format("{0}: {1}", name, valString);
        }

        /// <summary>
        /// The int overload widens to long so that int and long limits share one formatting path
        /// and the same zero-means-unlimited rule.
        /// </summary>
        private string CreateSettingStringUnlimited(string name, int val, string post = null)
        {
            // The widening cast is lossless, so an int 250 reaches the long overload as 250 and
            // renders with grouping, just as a long would.
            return CreateSettingStringUnlimited(name, (long)val, post);
        }

        /// <summary>
        /// Used for the Limits rows, where a stored zero means no limit.
        /// </summary>
        private string CreateSettingStringUnlimited(string name, long val, string post = null)
        {
            // Zero means no limit and is rendered as the Unlimited string, with the unit suffix
            // left off. Other values use "n0", which groups digits by the current culture and
            // shows no decimals. For example, 1234567 with post "KB" gives "1,234,567 KB" under an
            // English culture. A null or empty post adds no trailing space.
            var strVal = val == 0 ? GlobalStrings.Unlimited : val.ToString("n0") + (!string.IsNullOrEmpty(post) ? " " + post : "");
            // This overload and the bool overload build the name, colon and bold layout inline
            // rather than calling the string overload. A change to the row layout has to be made
            // in all three places.
            var valString = string.Format("<b>{0}</b>", strVal);
            return string.Format("{0}: {1}", name, valString);
        }

        /// <summary>
        /// Booleans are shown as the localized Yes or No instead of True or False.
        /// </summary>
        private string CreateSettingString(string name, bool val)
        {
            // The Yes and No texts come from GlobalStrings, so they follow the localized resources
            // rather than the bool's own ToString output.
            var valString = string.Format("<b>{0}</b>", val ? GlobalStrings.Yes : GlobalStrings.No);
            return string.Format("{0}: {1}", name, valString);
        }

        /// <summary>
        /// This override runs on every request, postbacks included, so both handlers are attached
        /// anew each time.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            // The handlers are attached in OnInit before base.OnInit runs. The Load subscription
            // must exist before the Load event fires, and the button handler must be in place
            // before postback events are raised.
            btnPropagate.Click += GoImageButton_Click;
            Load += frmPublishDomainDefaults_Load;

            // base.OnInit is called after the subscriptions, so the base page's Init handling runs
            // with both handlers already attached.
            base.OnInit(e);
        }

        /// <summary>
        /// Handles the Load event of the control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
        private void frmPublishDomainDefaults_Load(object sender, EventArgs e)
        {
            // The title is set on every request, so it stays set on the propagate postback even
            // though the labels are not rebuilt then.
            Title = RenbeRix.HelperClasses.Strings.MENU.DomainPropogate;

            // Enterprise Only items hidden by default
            EnableEmailReports.Visible = CustomMailPage.HasEnterpriseFunctionality;
            // These visibility assignments come before the postback check, so they are applied
            // again on every request.
            Tab4.Visible = CustomMailPage.HasEnterpriseFunctionality;
            Tab5.Visible = CustomMailPage.HasEnterpriseFunctionality;
            Tab8.Visible = CustomMailPage.HasEnterpriseFunctionality;
            EnableXmpp.Visible = CustomMailPage.HasEnterpriseFunctionality;
            EnableDomainHistory.Visible = CustomMailPage.HasEnterpriseFunctionality;
            // DomainLocation is hidden without enterprise functionality.
            // DeliverLocallyForExternalDomain is handled separately in LoadSettings, because it
            // also depends on the stored location.
            DomainLocation.Visible = CustomMailPage.HasEnterpriseFunctionality;

            // Labels are built only on the first, non-postback request. On the propagate postback,
            // the controls keep whatever state they carry from that render, and the click handler
            // reads the server values again itself.
            if (!Page.IsPostBack)
            {
                // This is the only call to LoadSettings, so the server is read for display once
                // per first visit, not on each postback.
                LoadSettings();
            }
        }

        /// <summary>
        /// Fills each checkbox label with the current server default in display form. It only sets
        /// the Text (and, for a few rows, Visible or Enabled), and never changes the Checked state.
        /// </summary>
        private void LoadSettings()
        {
            // Gets values in the format they are presented on the Admin Domains Menu General Tab
            GlobalMailSettingsData global = RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser);

            // A single remote read feeds every label. The settings object is a local variable and
            // is not stored on the page, so nothing from this read is available to the click
            // handler.
            DomainLocation.Text = CreateSettingString(RenbeRix.HelperClasses.GlobalStrings.DomainLocation, global.DomainDefaultSettings.DomainLocation);
            DeliverLocallyForExternalDomain.Text = CreateSettingString(RenbeRix.HelperClasses.GlobalStrings.DeliverLocally, global.DomainDefaultSettings.DeliverLocallyForExternalDomain);
            // DeliverLocallyForExternalDomain is offered only with enterprise functionality and
            // only when the default location is not Local. This runs only on the first load, so
            // its visibility is not recalculated on postbacks.
            DeliverLocallyForExternalDomain.Visible = CustomMailPage.HasEnterpriseFunctionality && global.DomainDefaultSettings.DomainLocation != DomainLocationType.Local;
            SMTPAuthentication.Text = CreateSettingString(RenbeRix.HelperClasses.GlobalStrings.RequireSMTPAuth, global.DomainDefaultSettings.SmtpAuthenticationRequired);
            // The label asks whether auto responders are restricted, so it shows the negation of
            // AllowUnlimitedAutoResponders. Line 418 pushes the stored Allow flag itself, not this
            // negated display value.
            chkRestrictAutoResponses.Text = CreateSettingString(RenbeRix.HelperClasses.GlobalStrings.RestrictAutoResponders, !global.DomainDefaultSettings.AllowUnlimitedAutoResponders);
            BypassForwardBlacklist.Text = CreateSettingString(RenbeRix.HelperClasses.GlobalStrings.DisableForwardBlacklist, global.DomainDefaultSettings.BypassForwardBlackList);
            BypassGreyListing.Text = CreateSettingString(RenbeRix.HelperClasses.GlobalStrings.DisableGreylisting, global.DomainDefaultSettings.BypassGreyListing);
            // The label reports whether opt-out is enabled, which is the inverse of
            // LDAP_DisallowOptOut. Line 424 pushes the stored Disallow flag.
            LDAPOptOut.Text = CreateSettingString(RenbeRix.HelperClasses.GlobalStrings.LDAPEnableOptOut, !global.LDAPSettings.LDAP_DisallowOptOut);
            // Both spam options are shown here as localized text. When ticked, they are pushed as
            // their ToString text.
            SpamForwardOption.Text = CreateSettingString(RenbeRix.HelperClasses.Strings.SystemAdmin.frmPublishDomainDefaults.SpamForwardOption, global.DomainDefaultSettings.defaultSpamForwardOption);
            SpamRelayOption.Text = CreateSettingString(RenbeRix.HelperClasses.Strings.SystemAdmin.frmPublishDomainDefaults.SpamRelayOption, global.DomainDefaultSettings.defaultSpamRelayOption);
            // TLS and SRS defaults are shown as localized text and pushed through ToString when
            // ticked.
            EnableTLS.Text = CreateSettingString(RenbeRix.HelperClasses.GlobalStrings.EnableTLS, global.DomainDefaultSettings.defaultTlsOption);
            EnableSRS.Text = CreateSettingString(RenbeRix.HelperClasses.GlobalStrings.EnableSRS, global.DomainDefaultSettings.defaultSrsOption);
            // A month count of -1 is shown as Never. Any other value is shown with digit grouping
            // and the Months word, so 6 gives "6 Months".
            EnableCAC.Text = CreateSettingString(RenbeRix.HelperClasses.GlobalStrings.CalendarAutoClean,
                global.DomainDefaultSettings.defaultCalendarAutoCleanMonths == -1 ? RenbeRix.HelperClasses.GlobalStrings.Never : global.DomainDefaultSettings.defaultCalendarAutoCleanMonths.ToString("n0") + " " + RenbeRix.HelperClasses.GlobalStrings.Months);
            ExcludeIPFromReceivedLine.Text = CreateSettingString(RenbeRix.HelperClasses.GlobalStrings.ExcludeIPFromReceived, global.DomainDefaultSettings.ExcludeIPFromReceivedLine);
            EnablePersonalizeUserOverride.Text = CreateSettingString(RenbeRix.HelperClasses.GlobalStrings.EnableUserPersonalizeOverride, global.DomainDefaultSettings.AllowSkinSettingForUsers);
            // The standard priority is formatted here with "n0", while the other priorities go
            // through the int overload, which uses plain ToString with no grouping.
            chkMessagePriority.Text = CreateSettingString(RenbeRix.HelperClasses.GlobalStrings.StandardMessagePriority, global.DomainDefaultSettings.MessagePriority.ToString("n0"));
            chkMessagePriorityEnabled.Text = CreateSettingString(RenbeRix.HelperClasses.Strings.SystemAdmin.frmPublishDomainDefaults.MessagePriorityEnabled, global.DomainDefaultSettings.MessagePriorityEnabled);
            // The auto responder priority and every priority after it use the int overload, so
            // they show without grouping.
            chkAutoResponderPriority.Text = CreateSettingString(RenbeRix.HelperClasses.GlobalStrings.AutoResponders, global.DomainDefaultSettings.AutoResponderPriority);
            chkAutoResponderPriorityEnabled.Text = CreateSettingString(RenbeRix.HelperClasses.Strings.SystemAdmin.frmPublishDomainDefaults.AutoResponderPriorityEnabled, global.DomainDefaultSettings.AutoResponderPriorityEnabled);
            chkBouncePriority.Text = CreateSettingString(RenbeRix.HelperClasses.GlobalStrings.Bounces, global.DomainDefaultSettings.BouncePriority);
            chkBouncePriorityEnabled.Text = CreateSettingString(RenbeRix.HelperClasses.Strings.SystemAdmin.frmPublishDomainDefaults.BouncePriorityEnabled, global.DomainDefaultSettings.BouncePriorityEnabled);
            chkEmailReportPriority.Text = CreateSettingString(RenbeRix.HelperClasses.GlobalStrings.EmailReports, global.DomainDefaultSettings.EmailReportPriority);
            chkEmailReportPriorityEnabled.Text = CreateSettingString(RenbeRix.HelperClasses.Strings.SystemAdmin.frmPublishDomainDefaults.EmailReportPriorityEnabled, global.DomainDefaultSettings.EmailReportPriorityEnabled);
            chkEventEmailPriority.Text = CreateSettingString(RenbeRix.HelperClasses.GlobalStrings.EventEmails, global.DomainDefaultSettings.EventEmailPriority);
            chkEventEmailPriorityEnabled.Text = CreateSettingString(RenbeRix.HelperClasses.Strings.SystemAdmin.frmPublishDomainDefaults.EventEmailPriorityEnabled, global.DomainDefaultSettings.EventEmailPriorityEnabled);
            chkCustomRetry1Priority.Text = CreateSettingString(RenbeRix.HelperClasses.GlobalStrings.FirstRetryPriority, global.DomainDefaultSettings.CustomRetry1Priority);
            // The first custom retry threshold is shown as a plain number, through the same int
            // overload as the priorities.
            chkCustomRetry1Number.Text = CreateSettingString(RenbeRix.HelperClasses.GlobalStrings.CustomRetryThreshold1, global.DomainDefaultSettings.CustomRetry1Number);
            chkCustomRetry1PriorityEnabled.Text = CreateSettingString(RenbeRix.HelperClasses.Strings.SystemAdmin.frmPublishDomainDefaults.FirstRetryPriorityEnabled, global.DomainDefaultSettings.CustomRetry1PriorityEnabled);
            chkCustomRetry2Priority.Text = CreateSettingString(RenbeRix.HelperClasses.GlobalStrings.SecondRetryPriority, global.DomainDefaultSettings.CustomRetry2Priority);
            chkCustomRetry2Number.Text = CreateSettingString(RenbeRix.HelperClasses.GlobalStrings.CustomRetryThreshold2, global.DomainDefaultSettings.CustomRetry2Number);
            chkCustomRetry2PriorityEnabled.Text = CreateSettingString(RenbeRix.HelperClasses.Strings.SystemAdmin.frmPublishDomainDefaults.SecondRetryPriorityEnabled, global.DomainDefaultSettings.CustomRetry2PriorityEnabled);
            chkMailingListPriority.Text = CreateSettingString(RenbeRix.HelperClasses.GlobalStrings.MailingLists, global.DomainDefaultSettings.MailingListPriority);
            chkMailingListPriorityEnabled.Text = CreateSettingString(RenbeRix.HelperClasses.Strings.SystemAdmin.frmPublishDomainDefaults.MailingListPriorityEnabled, global.DomainDefaultSettings.MailingListPriorityEnabled);
            // The size threshold goes through the int overload, so it has no unit suffix and zero
            // is shown as 0, not as Unlimited.
            chkSizeThreshold.Text = CreateSettingString(RenbeRix.HelperClasses.GlobalStrings.MessageSizeThreshold, global.DomainDefaultSettings.SizeThreshold);
            chkSizeThresholdPriority.Text = CreateSettingString(RenbeRix.HelperClasses.GlobalStrings.PriorityOverSize, global.DomainDefaultSettings.SizeThresholdPriority);
            chkSizeThresholdPriorityEnabled.Text = CreateSettingString(RenbeRix.HelperClasses.Strings.SystemAdmin.frmPublishDomainDefaults.SizePriorityEnabled, global.DomainDefaultSettings.SizeThresholdEnabled);
            // The postmaster delivery row is filled with the technical settings. Its push is the
            // last entry the click handler adds.
            DeliverPostmasterToDomainAdmin.Text = CreateSettingString(RenbeRix.HelperClasses.GlobalStrings.DeliverPostmasterToDomainAdmin, global.DomainDefaultSettings.DeliverPostmasterToDomainAdmin);

            // features
            EnableDomainAliases.Text = CreateSettingString(RenbeRix.HelperClasses.GlobalStrings.DomainAliases, global.DomainDefaultSettings.ShowDomainAliasMenu);
            // Several feature rows read a Show property here while the click handler pushes it
            // under an Enable field type. For example, ShowListMenu is sent as EnableListMenu.
            EnableMailingLists.Text = CreateSettingString(RenbeRix.HelperClasses.GlobalStrings.MailingLists, global.DomainDefaultSettings.ShowListMenu);
            EnableFileStorage.Text = CreateSettingString(RenbeRix.HelperClasses.GlobalStrings.FileStorage, global.DomainDefaultSettings.EnableFileStorage);
            EnableDomainSpamOptions.Text = CreateSettingString(RenbeRix.HelperClasses.GlobalStrings.DomainSpamOptions, global.DomainDefaultSettings.ShowSpamMenu);
            EnableDomainContentFiltering.Text = CreateSettingString(RenbeRix.HelperClasses.GlobalStrings.ContentFiltering, global.DomainDefaultSettings.ShowContentFilteringMenu);
            EnablePopRetrieval.Text = CreateSettingString(RenbeRix.HelperClasses.GlobalStrings.POPRetrieval, global.DomainDefaultSettings.EnablePopRetrieval);
            EnableIMAPRetrieval.Text = CreateSettingString(RenbeRix.HelperClasses.GlobalStrings.IMAPRetrieval, global.DomainDefaultSettings.EnableImapRetrieval);
            EnableSmtpAccounts.Text = CreateSettingString(RenbeRix.HelperClasses.GlobalStrings.SmtpAccounts, global.DomainDefaultSettings.EnableSmtpAccounts);
            EnableUserReports.Text = CreateSettingString(RenbeRix.HelperClasses.GlobalStrings.UserReports, global.DomainDefaultSettings.ShowUserReports);
            EnableDomainReports.Text = CreateSettingString(RenbeRix.HelperClasses.GlobalStrings.DomainReports, global.DomainDefaultSettings.ShowDomainReports);
            // The label is filled even when enterprise functionality hides the row. A hidden row
            // is not rendered, so it is never ticked and never sent.
            EnableEmailReports.Text = CreateSettingString(RenbeRix.HelperClasses.GlobalStrings.EmailReports, global.DomainDefaultSettings.EnableEmailReports);
            EnableMailSigning.Text = CreateSettingString(RenbeRix.HelperClasses.GlobalStrings.MailSigning, global.DomainDefaultSettings.EnableMailSigning);
            EnableCalendar.Text = CreateSettingString(RenbeRix.HelperClasses.GlobalStrings.Calendar, global.DomainDefaultSettings.ShowCalendar);
            EnableContacts.Text = CreateSettingString(RenbeRix.HelperClasses.GlobalStrings.Contacts, global.DomainDefaultSettings.ShowContacts);
            EnableNotes.Text = CreateSettingString(RenbeRix.HelperClasses.GlobalStrings.Notes, global.DomainDefaultSettings.ShowNotes);
            EnableTasks.Text = CreateSettingString(RenbeRix.HelperClasses.GlobalStrings.Tasks, global.DomainDefaultSettings.ShowTasks);
            EnableXmpp.Text = CreateSettingString(RenbeRix.HelperClasses.GlobalStrings.LiveChatXMPP, global.DomainDefaultSettings.EnableXmpp);
            CustomLoginDisplay.Text = CreateSettingString(RenbeRix.HelperClasses.GlobalStrings.LoginDisplayCustomization, global.DomainDefaultSettings.CustomLoginDisplay);
            EnableDisposableAddresses.Text = CreateSettingString(RenbeRix.HelperClasses.GlobalStrings.DisposableAddress, global.DomainDefaultSettings.EnableDisposableAddresses);
            // Domain history is enterprise-only, so this label is built but not shown when
            // enterprise functionality is absent.
            EnableDomainHistory.Text = CreateSettingString(RenbeRix.HelperClasses.GlobalStrings.EnableDomainHistory, global.DomainDefaultSettings.EnableDomainHistory);
            EnableActiveSyncManagement.Text = CreateSettingString(RenbeRix.HelperClasses.GlobalStrings.EnableActiveSyncManagement, global.DomainDefaultSettings.EnableActiveSyncAccountManagement);
            EnableGoogleDriveIntegration.Text = CreateSettingString(RenbeRix.HelperClasses.GlobalStrings.GoogleDriveIntegration, global.DomainDefaultSettings.EnableGoogleDriveIntegration);
            // Without an EWS license, the row gets the not-licensed suffix and its checkbox is
            // disabled, so the admin cannot tick it. Line 500 adds the field only when Checked is
            // true.
            if (!LicensingHelper.Details.IsExchangeWebServicesEnabled)
            {
                // The not-licensed suffix is joined to the name with a space, so the row reads as
                // the EWS name, the suffix, a colon, then the bold value.
                EnableEWS.Text = CreateSettingString(RenbeRix.HelperClasses.GlobalStrings.EnableEWS + " " + RenbeRix.HelperClasses.GlobalStrings.NotLicensedAddonSuffix, global.DomainDefaultSettings.EnableEWS);
                // A disabled checkbox cannot be ticked in the browser, which keeps EWS out of the
                // update list when there is no licence.
                EnableEWS.Enabled = false;
            }
            else
            {
                EnableEWS.Text = CreateSettingString(RenbeRix.HelperClasses.GlobalStrings.EnableEWS, global.DomainDefaultSettings.EnableEWS);
            }
            // ActiveSync licensing gates Remote Wipe in the same way: the label gets the suffix
            // and the checkbox is disabled.
            if (!LicensingHelper.Details.IsActiveSyncEnabled)
            {
                // string.Format gives the same name, space and suffix layout as the EWS branch
                // above, only built differently.
                EnableRemoteWipe.Text = CreateSettingString(string.Format("{0} {1}", RenbeRix.HelperClasses.GlobalStrings.EnableRemoteWipe, RenbeRix.HelperClasses.GlobalStrings.NotLicensedAddonSuffix), global.DomainDefaultSettings.EnableRemoteWipe);
                // As with EWS, disabling the box keeps Remote Wipe out of the update list when
                // ActiveSync is not licensed.
                EnableRemoteWipe.Enabled = false;
            }
            else
            {
                EnableRemoteWipe.Text = CreateSettingString(RenbeRix.HelperClasses.GlobalStrings.EnableRemoteWipe, global.DomainDefaultSettings.EnableRemoteWipe);
            }
            // The catch-all level is collapsed to a yes/no: only Restricted shows Yes. Line 534
            // pushes the same comparison result as a bool, not the enum level.
            CatchAllRestriction.Text = CreateSettingString(RenbeRix.HelperClasses.GlobalStrings.CatchAllAlias, global.DomainDefaultSettings.defaultCaRestrictionLevel == CatchAllRestrictionLevel.Enabled);
            // SyncML is shown here among the features, and when ticked it is pushed under the
            // EnableSyncML field type.
            EnableSyncML.Text = CreateSettingString(RenbeRix.HelperClasses.GlobalStrings.SyncML, global.DomainDefaultSettings.SyncML);

            // Limits
            MaxDomainSize.Text = CreateSettingStringUnlimited(RenbeRix.HelperClasses.GlobalStrings.MaxDomainSize, global.DomainDefaultSettings.MaxDomainSize / 1024, RenbeRix.HelperClasses.GlobalStrings.MB);
            // Zero shows as Unlimited with no unit. Any other value is grouped by the current
            // culture, so 1200 shows as "1,200" in an English culture.
            MaxDomainAliases.Text = CreateSettingStringUnlimited(RenbeRix.HelperClasses.GlobalStrings.DomainAliases, global.DomainDefaultSettings.MaxDomainAliases);
            MaxUsers.Text = CreateSettingStringUnlimited(RenbeRix.HelperClasses.GlobalStrings.Users, global.DomainDefaultSettings.MaxUsers);
            MaxAliases.Text = CreateSettingStringUnlimited(RenbeRix.HelperClasses.GlobalStrings.UserAliases, global.DomainDefaultSettings.MaxAliases);
            MaxLists.Text = CreateSettingStringUnlimited(RenbeRix.HelperClasses.GlobalStrings.MailingLists, global.DomainDefaultSettings.MaxLists);
            // Example: a stored 10240 shows as "10,240 KB" in an English culture, while 0 shows as
            // Unlimited with no KB.
            chkMailingListMaxMessageSize.Text = CreateSettingStringUnlimited(RenbeRix.HelperClasses.GlobalStrings.MailingListMaxMessageSize, global.DomainDefaultSettings.MailingListMaxMessageSize, RenbeRix.HelperClasses.GlobalStrings.KB);
            chkAllowDomainToOverrideMaximumMessageSize.Text = CreateSettingString(RenbeRix.HelperClasses.GlobalStrings.EnableDomainsToOverrideMailingListMessageSize, global.DomainDefaultSettings.AllowDomainToOverrideMaximumMessageSize);
            MaxPopRetrievalAccounts.Text = CreateSettingStringUnlimited(RenbeRix.HelperClasses.GlobalStrings.MaxPopRetrievalAccounts, global.DomainDefaultSettings.MaxPopRetrievalAccounts);
            MaxImapRetrievalAccounts.Text = CreateSettingStringUnlimited(RenbeRix.HelperClasses.GlobalStrings.MaxImapRetrievalAccounts, global.DomainDefaultSettings.MaxImapRetrievalAccounts);
            // The maximum message size passes no suffix, so the label shows a bare grouped number
            // or Unlimited.
            MaxMessageSize.Text = CreateSettingStringUnlimited(RenbeRix.HelperClasses.GlobalStrings.MaxMessageSize, global.DomainDefaultSettings.MaxMessageSize);
            MaxRecipients.Text = CreateSettingStringUnlimited(RenbeRix.HelperClasses.GlobalStrings.MaxRecipients, global.DomainDefaultSettings.MaxRecipients);
            MaxActiveSyncAccounts.Text = CreateSettingStringUnlimited(RenbeRix.HelperClasses.GlobalStrings.MaxActiveSyncAccounts, global.DomainDefaultSettings.MaxActiveSyncAccounts);
            // Throttle limits use the plain overload, so a zero limit is shown as 0 and not as
            // Unlimited.
            chkMaxMessagesPerHour.Text = CreateSettingString(RenbeRix.HelperClasses.GlobalStrings.MaxMessagesSentPerHour, global.DomainDefaultSettings.ThrottleSettings.messagesPerHour);
            chkMaxSmtpOutBandwidthPerHour.Text = CreateSettingString(RenbeRix.HelperClasses.GlobalStrings.BandwidthPerHourOption, global.DomainDefaultSettings.ThrottleSettings.bandwidthPerHour);
            chkMaxBouncesReceivedPerHour.Text = CreateSettingString(RenbeRix.HelperClasses.GlobalStrings.MaxBouncesReceivedPerHour, global.DomainDefaultSettings.ThrottleSettings.bouncesPerHour);
            // Each action value is turned into text by GetThrottlingString and then formatted by
            // the string overload, so every action shows a non-empty value.
            chkThrottlingActionBandwidth.Text = CreateSettingString(RenbeRix.HelperClasses.GlobalStrings.BandwidthThrottlingAction, GetThrottlingString(global.DomainDefaultSettings.ThrottleSettings.bandwidthAction));
            chkThrottlingActionBounces.Text = CreateSettingString(RenbeRix.HelperClasses.GlobalStrings.BounceThrottlingAction, GetThrottlingString(global.DomainDefaultSettings.ThrottleSettings.bouncesAction));
            chkThrottlingActionMessage.Text = CreateSettingString(RenbeRix.HelperClasses.GlobalStrings.MessageThrottlingAction, GetThrottlingString(global.DomainDefaultSettings.ThrottleSettings.messagesAction));

            // Sharing
            SharedCalendars.Text = CreateSettingString(RenbeRix.HelperClasses.GlobalStrings.SharedCalendars, global.DomainDefaultSettings.SharedCal);
            // Shared calendars, folders and contacts are read from SharedCal, SharedFolder and
            // SharedContact. When ticked, they are pushed under EnableCalendarSharing,
            // EnableFolderSharing and EnableContactSharing.
            SharedFolders.Text = CreateSettingString(RenbeRix.HelperClasses.GlobalStrings.SharedFolders, global.DomainDefaultSettings.SharedFolder);
            SharedTasks.Text = CreateSettingString(RenbeRix.HelperClasses.GlobalStrings.SharedTasks, global.DomainDefaultSettings.SharedTasks);
            SharedNotes.Text = CreateSettingString(RenbeRix.HelperClasses.GlobalStrings.SharedNotes, global.DomainDefaultSettings.SharedNotes);
            SharedContacts.Text = CreateSettingString(RenbeRix.HelperClasses.GlobalStrings.SharedContacts, global.DomainDefaultSettings.SharedContact);
            SharedGAL.Text = CreateSettingString(RenbeRix.HelperClasses.GlobalStrings.GlobalAddressList, global.DomainDefaultSettings.SharedGAL);
            // This control is declared with the Features controls but is filled here, after the
            // sharing rows.
            EnableDomainUserServiceControl.Text = CreateSettingString(RenbeRix.HelperClasses.GlobalStrings.EnableDomainUserServiceControl, global.DomainDefaultSettings.EnableDomainUserServiceControl);
        }

        /// <summary>
        /// Any action other than Delay or Reject, including values not listed, is shown as the None
        /// text.
        /// </summary>
        private string GetThrottlingString(ThrottlingActions throttlingActions)
        {
            // Returns bare localized text without the bold wrapping. The caller passes the result
            // to the string overload for layout.
            switch (throttlingActions)
            {
                case ThrottlingActions.Delay:
                    return GlobalStrings.ThrottlingActionDelay;

                case ThrottlingActions.Reject:
                    return GlobalStrings.ThrottlingActionReject;

                // The default branch covers both ThrottlingActions.None and any value outside the
                // listed cases.
                default:
                    return GlobalStrings.ThrottlingActionNone;
            }
        }

        /// <summary>
        /// Handles the Click event of the GoImageButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
        protected void GoImageButton_Click(object sender, EventArgs e)
        {
            // The try block covers the settings read, the list building, the remote update, the
            // cache clear and the log entry, so a failure at any step ends in the catch block.
            try
            {
                // Settings are read again from the server at click time instead of reusing what
                // LoadSettings showed. The values pushed are therefore the server defaults as they
                // stand now, and can differ from the labels if the defaults changed after the page
                // was first rendered.
                var globalContainer = RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser);

                // Only ticked rows add an entry, so each domain receives just the fields the admin
                // selected. If nothing is ticked, the list is empty and an empty array is still
                // passed to UpdateAllDomainSettings.
                List<GlobalUpdate> updateList = new List<GlobalUpdate>();
                // Each entry pairs one GlobalUpdateFieldType with the current stored value. Enum
                // values here are sent as their ToString name, while the throttling actions
                // further down are sent as integers.
                if (DomainLocation.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUpdateFieldType.DomainLocation, globalContainer.DomainDefaultSettings.DomainLocation.ToString()));
                // This row can be ticked only when it was visible, which needs enterprise
                // functionality and a stored location other than Local.
                if (DeliverLocallyForExternalDomain.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUpdateFieldType.DeliverLocallyForExternalDomain, globalContainer.DomainDefaultSettings.DeliverLocallyForExternalDomain));
                if (SMTPAuthentication.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUpdateFieldType.SMTPAuthRequired, globalContainer.DomainDefaultSettings.SmtpAuthenticationRequired));
                // The FreeAutoResponders field receives AllowUnlimitedAutoResponders unchanged. A
                // label showing Yes, meaning restricted, therefore results in false being pushed.
                if (chkRestrictAutoResponses.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUpdateFieldType.FreeAutoResponders, globalContainer.DomainDefaultSettings.AllowUnlimitedAutoResponders));
                if (BypassGreyListing.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUpdateFieldType.EnableGreylist, globalContainer.DomainDefaultSettings.BypassGreyListing));
                if (BypassForwardBlacklist.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUpdateFieldType.EnableForwardBlacklist, globalContainer.DomainDefaultSettings.BypassForwardBlackList));
                // The only entry read from LDAPSettings rather than from DomainDefaultSettings. It
                // is pushed under the LDAP_DisallowOptOut field type.
                if (LDAPOptOut.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUpdateFieldType.LDAP_DisallowOptOut, globalContainer.LDAPSettings.LDAP_DisallowOptOut));
                if (SpamForwardOption.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUpdateFieldType.DefaultSpamForward, globalContainer.DomainDefaultSettings.defaultSpamForwardOption.ToString()));
                if (SpamRelayOption.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUpdateFieldType.DefaultSpamRelay, globalContainer.DomainDefaultSettings.defaultSpamRelayOption.ToString()));
                // Value and Enabled rows for each priority are checked separately, so an admin can
                // push just the number or just the flag.
                if (chkMessagePriority.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUpdateFieldType.StandardMsgPriority, globalContainer.DomainDefaultSettings.MessagePriority));
                if (chkMessagePriorityEnabled.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUpdateFieldType.StandardMsgPriorityEnabled, globalContainer.DomainDefaultSettings.MessagePriorityEnabled));
                if (chkAutoResponderPriority.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUpdateFieldType.AutoResponderPriority, globalContainer.DomainDefaultSettings.AutoResponderPriority));
                if (chkAutoResponderPriorityEnabled.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUpdateFieldType.AutoResponderPriorityEnabled, globalContainer.DomainDefaultSettings.AutoResponderPriorityEnabled));
                if (chkBouncePriority.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUpdateFieldType.BouncePriority, globalContainer.DomainDefaultSettings.BouncePriority));
                if (chkBouncePriorityEnabled.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUpdateFieldType.BouncePriorityEnabled, globalContainer.DomainDefaultSettings.BouncePriorityEnabled));
                if (chkEmailReportPriority.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUpdateFieldType.ReportPriority, globalContainer.DomainDefaultSettings.EmailReportPriority));
                if (chkEmailReportPriorityEnabled.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUpdateFieldType.ReportPriorityEnabled, globalContainer.DomainDefaultSettings.EmailReportPriorityEnabled));
                if (chkEventEmailPriority.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUpdateFieldType.EventEmailPriority, globalContainer.DomainDefaultSettings.EventEmailPriority));
                if (chkEventEmailPriorityEnabled.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUpdateFieldType.EventEmailPriorityEnabled, globalContainer.DomainDefaultSettings.EventEmailPriorityEnabled));
                if (chkCustomRetry1Priority.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUpdateFieldType.CustomRetry1Priority, globalContainer.DomainDefaultSettings.CustomRetry1Priority));
                // The retry threshold is pushed as the stored number, the same value the int
                // overload displayed.
                if (chkCustomRetry1Number.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUpdateFieldType.CustomRetry1Number, globalContainer.DomainDefaultSettings.CustomRetry1Number));
                if (chkCustomRetry1PriorityEnabled.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUpdateFieldType.CustomRetry1PriorityEnabled, globalContainer.DomainDefaultSettings.CustomRetry1PriorityEnabled));
                if (chkCustomRetry2Priority.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUpdateFieldType.CustomRetry2Priority, globalContainer.DomainDefaultSettings.CustomRetry2Priority));
                if (chkCustomRetry2Number.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUpdateFieldType.CustomRetry2Number, globalContainer.DomainDefaultSettings.CustomRetry2Number));
                if (chkCustomRetry2PriorityEnabled.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUpdateFieldType.CustomRetry2PriorityEnabled, globalContainer.DomainDefaultSettings.CustomRetry2PriorityEnabled));
                if (chkMailingListPriority.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUpdateFieldType.MailingListPriority, globalContainer.DomainDefaultSettings.MailingListPriority));
                if (chkMailingListPriorityEnabled.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUpdateFieldType.MailingListPriorityEnabled, globalContainer.DomainDefaultSettings.MailingListPriorityEnabled));
                // The size threshold is pushed as the stored number, with no unit conversion in
                // either direction.
                if (chkSizeThreshold.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUpdateFieldType.SizeThreshold, globalContainer.DomainDefaultSettings.SizeThreshold));
                if (chkSizeThresholdPriority.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUpdateFieldType.SizeThresholdPriority, globalContainer.DomainDefaultSettings.SizeThresholdPriority));
                if (chkSizeThresholdPriorityEnabled.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUpdateFieldType.SizeThresholdEnabled, globalContainer.DomainDefaultSettings.SizeThresholdEnabled));

                // Features
                if (EnableDomainAliases.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUpdateFieldType.EnableDomainAliasMenu, globalContainer.DomainDefaultSettings.ShowDomainAliasMenu));
                // Feature entries from here down map Show or Enable properties to their matching
                // Enable field types, one entry per ticked row.
                if (EnableMailingLists.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUpdateFieldType.EnableListMenu, globalContainer.DomainDefaultSettings.ShowListMenu));
                if (EnableFileStorage.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUpdateFieldType.EnableFileStorageMenu, globalContainer.DomainDefaultSettings.EnableFileStorage));
                if (EnableDomainSpamOptions.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUpdateFieldType.EnableSpamMenu, globalContainer.DomainDefaultSettings.ShowSpamMenu));
                if (EnableDomainContentFiltering.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUpdateFieldType.EnableContentFilteringMenu, globalContainer.DomainDefaultSettings.ShowContentFilteringMenu));
                if (EnablePopRetrieval.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUpdateFieldType.EnablePopRetrieval, globalContainer.DomainDefaultSettings.EnablePopRetrieval));
                if (EnableIMAPRetrieval.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUpdateFieldType.EnableIMAPRetrieval, globalContainer.DomainDefaultSettings.EnableImapRetrieval));
                if (EnableSmtpAccounts.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUpdateFieldType.EnableSmtpAccounts, globalContainer.DomainDefaultSettings.EnableSmtpAccounts));
                if (EnableUserReports.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUpdateFieldType.EnableUserReports, globalContainer.DomainDefaultSettings.ShowUserReports));
                // Domain history can only be ticked with enterprise functionality, because Load
                // hides the row otherwise.
                if (EnableDomainHistory.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUpdateFieldType.EnableDomainHistory, globalContainer.DomainDefaultSettings.EnableDomainHistory));
                // XMPP is likewise enterprise-only and is sent only when the row was visible and
                // ticked.
                if (EnableXmpp.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUpdateFieldType.EnableXmpp, globalContainer.DomainDefaultSettings.EnableXmpp));
                if (CustomLoginDisplay.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUpdateFieldType.EnableCustomLoginDisplay, globalContainer.DomainDefaultSettings.CustomLoginDisplay));
                if (EnableDisposableAddresses.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUpdateFieldType.EnableDisposableAddresses, globalContainer.DomainDefaultSettings.EnableDisposableAddresses));
                if (EnableEWS.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUpdateFieldType.EnableEws, globalContainer.DomainDefaultSettings.EnableEWS));
                // Remote Wipe can reach this list only when ActiveSync is licensed, because
                // LoadSettings disables the box otherwise.
                if (EnableRemoteWipe.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUpdateFieldType.EnableRemoteWipe, globalContainer.DomainDefaultSettings.EnableRemoteWipe));
                if (EnableDomainReports.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUpdateFieldType.EnableDomainReports, globalContainer.DomainDefaultSettings.ShowDomainReports));
                // Email reports can be ticked only with enterprise functionality, so without it no
                // EnableEmailReports update is sent.
                if (EnableEmailReports.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUpdateFieldType.EnableEmailReports, globalContainer.DomainDefaultSettings.EnableEmailReports));
                if (EnableMailSigning.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUpdateFieldType.EnableMailSigning, globalContainer.DomainDefaultSettings.EnableMailSigning));
                if (EnableActiveSyncManagement.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUpdateFieldType.EnableActiveSyncAccountMgmt, globalContainer.DomainDefaultSettings.EnableActiveSyncAccountManagement));
                if (EnableGoogleDriveIntegration.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUpdateFieldType.EnableGoogleDriveIntegration, globalContainer.DomainDefaultSettings.EnableGoogleDriveIntegration));
                if (EnableCalendar.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUpdateFieldType.EnableCalendarMenu, globalContainer.DomainDefaultSettings.ShowCalendar));
                if (EnableContacts.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUpdateFieldType.EnableContactsMenu, globalContainer.DomainDefaultSettings.ShowContacts));
                if (EnableNotes.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUpdateFieldType.EnableNotesMenu, globalContainer.DomainDefaultSettings.ShowNotes));
                if (EnableSyncML.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUpdateFieldType.EnableSyncML, globalContainer.DomainDefaultSettings.SyncML));
                if (EnableTasks.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUpdateFieldType.EnableTasksMenu, globalContainer.DomainDefaultSettings.ShowTasks));
                // TLS and SRS options are sent as ToString text, matching the way the spam options
                // and the domain location are sent.
                if (EnableTLS.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUpdateFieldType.EnableTLS, globalContainer.DomainDefaultSettings.defaultTlsOption.ToString()));
                if (EnableSRS.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUpdateFieldType.EnableSRS, globalContainer.DomainDefaultSettings.defaultSrsOption.ToString()));
                // The month count is pushed as a number, so -1 reaches the domains as -1 and not
                // as the Never text used for the label.
                if (EnableCAC.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUpdateFieldType.CalendarAutoCleanMonths, globalContainer.DomainDefaultSettings.defaultCalendarAutoCleanMonths));
                // The stored ExcludeIPFromReceivedLine value is pushed under the
                // ExcludeIPFromReceivedLine field type.
                if (ExcludeIPFromReceivedLine.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUpdateFieldType.ExcludeIPFromReceivedLine, globalContainer.DomainDefaultSettings.ExcludeIPFromReceivedLine));
                if (EnablePersonalizeUserOverride.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUpdateFieldType.PropagateExcludeIPFromReceivedLine, globalContainer.DomainDefaultSettings.ExcludeIPFromReceivedLine));
                if (CatchAllRestriction.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUpdateFieldType.CatchAllRestricted, globalContainer.DomainDefaultSettings.defaultCaRestrictionLevel == CatchAllRestrictionLevel.Enabled));

                // Limits
                if (MaxDomainSize.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUpdateFieldType.MaxDomainSize, globalContainer.DomainDefaultSettings.MaxDomainSize));
                // Limit values from here on are pushed as stored. A zero that the label showed as
                // Unlimited is sent as 0.
                if (MaxDomainAliases.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUpdateFieldType.MaxDomainAliases, globalContainer.DomainDefaultSettings.MaxDomainAliases));
                if (MaxUsers.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUpdateFieldType.MaxUsers, globalContainer.DomainDefaultSettings.MaxUsers));
                if (MaxAliases.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUpdateFieldType.MaxUserAliases, globalContainer.DomainDefaultSettings.MaxAliases));
                if (MaxLists.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUpdateFieldType.MaxMailingList, globalContainer.DomainDefaultSettings.MaxLists));
                // The mailing list size is sent as its stored value, without the KB unit that the
                // label showed.
                if (chkMailingListMaxMessageSize.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUpdateFieldType.MailingListMaxMessageSize, globalContainer.DomainDefaultSettings.MailingListMaxMessageSize));
                if (chkAllowDomainToOverrideMaximumMessageSize.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUpdateFieldType.AllowDomainsToOverrideMailingListMaximumMessageSize, globalContainer.DomainDefaultSettings.AllowDomainToOverrideMaximumMessageSize));
                if (MaxPopRetrievalAccounts.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUpdateFieldType.MaxPopRetrievalAccounts, globalContainer.DomainDefaultSettings.MaxPopRetrievalAccounts));
                if (MaxImapRetrievalAccounts.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUpdateFieldType.MaxImapRetrievalAccounts, globalContainer.DomainDefaultSettings.MaxImapRetrievalAccounts));
                if (MaxMessageSize.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUpdateFieldType.MaxMessageSize, globalContainer.DomainDefaultSettings.MaxMessageSize));
                if (MaxRecipients.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUpdateFieldType.MaxRecipients, globalContainer.DomainDefaultSettings.MaxRecipients));
                if (MaxActiveSyncAccounts.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUpdateFieldType.MaxActiveSyncAccounts, globalContainer.DomainDefaultSettings.MaxActiveSyncAccounts));
                // Throttle limits are sent as stored numbers. The label showed them the same way,
                // with zero as 0.
                if (chkMaxMessagesPerHour.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUpdateFieldType.ThrottleMessagesPerHour, globalContainer.DomainDefaultSettings.ThrottleSettings.messagesPerHour));
                if (chkMaxSmtpOutBandwidthPerHour.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUpdateFieldType.ThrottleBandwidthPerHour, globalContainer.DomainDefaultSettings.ThrottleSettings.bandwidthPerHour));
                if (chkMaxBouncesReceivedPerHour.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUpdateFieldType.ThrottleBouncesPerHour, globalContainer.DomainDefaultSettings.ThrottleSettings.bouncesPerHour));
                // Actions are cast to int, unlike the enums above, which are sent as names. The
                // label for the same row showed the Delay, Reject or None text.
                if (chkThrottlingActionBandwidth.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUpdateFieldType.ThrottleBandwidthAction, (int)globalContainer.DomainDefaultSettings.ThrottleSettings.bandwidthAction));
                if (chkThrottlingActionBounces.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUpdateFieldType.ThrottleBouncesAction, (int)globalContainer.DomainDefaultSettings.ThrottleSettings.bouncesAction));
                if (chkThrottlingActionMessage.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUpdateFieldType.ThrottleMessagesAction, (int)globalContainer.DomainDefaultSettings.ThrottleSettings.messagesAction));

                // Sharing
                if (SharedCalendars.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUpdateFieldType.EnableCalendarSharing, globalContainer.DomainDefaultSettings.SharedCal));
                // Sharing entries follow the same one-row, one-field pattern. The list keeps the
                // order of these checks, not the order of the tabs.
                if (SharedFolders.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUpdateFieldType.EnableFolderSharing, globalContainer.DomainDefaultSettings.SharedFolder));
                if (SharedTasks.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUpdateFieldType.EnableTaskSharing, globalContainer.DomainDefaultSettings.SharedTasks));
                if (SharedNotes.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUpdateFieldType.EnableNoteSharing, globalContainer.DomainDefaultSettings.SharedNotes));
                if (SharedContacts.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUpdateFieldType.EnableContactSharing, globalContainer.DomainDefaultSettings.SharedContact));
                if (SharedGAL.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUpdateFieldType.EnableGlobalAddressListSharing, globalContainer.DomainDefaultSettings.SharedGAL));
                // Domain user service control is sent with the sharing entries even though its
                // checkbox sits among the feature settings.
                if (EnableDomainUserServiceControl.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUpdateFieldType.EnableDomainUserServiceControl, globalContainer.DomainDefaultSettings.EnableDomainUserServiceControl));
                // The last possible entry. When every box is ticked, the list holds one entry for
                // each checkbox tested in this method.
                if (DeliverPostmasterToDomainAdmin.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUpdateFieldType.DeliverPostmasterToDomainAdmin, globalContainer.DomainDefaultSettings.DeliverPostmasterToDomainAdmin));

                // The whole selection goes to every hosted domain in one call. If this throws, the
                // cache clear, the success message and the log entry below are all skipped, and
                // the catch block reports the error instead.
                RemoteWrapper.UpdateAllDomainSettings(Global.CurrentUser, updateList.ToArray());

                // The domain cache is cleared only after the update call returns, so later page
                // loads read the propagated values rather than entries cached before the push.
                // Moving this above the update would let the cache refill with old values before
                // the change lands.
                HelperClasses.Users.UserCache.ClearAllDomainCache(Global.CurrentUser);

                // The message says propagation has started, because returning from the call is
                // what the page treats as success.
                ResultSuccess = RenbeRix.HelperClasses.Strings.SystemAdmin.frmPublishDomainDefaults.PropagationStarted;

                // The log entry is written only on the success path, after the cache clear, so a
                // failed propagation leaves no "propagated" record.
                AdministrativeLog.Instance.Log(string.Format("Domain Defaults propagated by '{0}'", Global.CurrentAdmin), EvbeDex.Common.Logging.LogLevels.Verbose);
            }
            catch (Exception ex)
            {
                // Any exception, including one from the initial settings read, is shown to the
                // admin through ResultFailure. Nothing is rethrown, so the page still renders.
                ResultFailure = ex.Message;
            }
        }
    }
}
