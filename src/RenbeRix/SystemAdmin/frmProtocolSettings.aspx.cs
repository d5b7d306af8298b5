/*
 * An ASP.NET Web Forms admin page that shows the server-wide mail settings on tabbed setting
 * controls and saves them. The settings cover POP, SMTP, IMAP, LDAP, outbound delivery, XMPP, EWS
 * and the autodiscover hosts. OnInit wires the Load and Save handlers. On the first request only,
 * the Load handler fills the fixed dropdowns, the outbound IP lists and every control from one
 * GlobalMailSettingsData object fetched through RemoteWrapper. On Save, a fresh copy of that
 * object is fetched and overwritten field by field from the controls, then sent back, logged and
 * followed by a binding-info refresh. Any exception during the save becomes a single generic
 * failure message.
 */
using ZallaLio.Config;
using ZallaLio.Config.Bindings;
using ZallaLio.Config.Delivery;
using ZallaLio.Config.GlobalSettings;
using ZallaLio.Config.SMTP;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Logs;
using EvbeDex.Common.Logging;
using EvbeDex.HyperControls;
using System;
using System.Linq;
using System.Net.Sockets;
using System.Net;
using System.Collections.Generic;
using System.Web.UI.WebControls;
using ZallaLio.Common.RemoteInterface.DataClasses.EWS;
using Strings = RenbeRix.HelperClasses.Strings;

namespace RenbeRix.SystemAdmin
{
    /// <summary>
    /// Each protected control field is tied by ID to a control declared in the page markup, so the
    /// fields are set up by the Web Forms framework before OnInit runs.
    /// </summary>
    public class frmProtocolSettings : CustomPage
    {
        protected EvbeDex.Web.WebControls.MenuBar menuProtocolSettings;
        protected EvbeDex.Web.WebControls.MenuItem btnSave;
        /// <summary>
        /// Tab3 and Tab6 can be hidden on load, and the tab at index 5 can be preselected through
        /// the query string.
        /// </summary>
        protected HyperTabStrip TabStrip;
        protected HyperTabItem Tab1;
        protected HyperTabItem Tab2;
        protected HyperTabItem Tab3;
        protected HyperTabItem Tab4;
        protected HyperTabItem Tab5;
        protected HyperTabItem Tab6;
        protected HyperTabItem Tab7;
        protected HyperTabItem Tab8;
        protected System.Web.UI.UpdatePanel UpdatePanel1;
        protected HyperMultiPage MP1;
        protected HyperPageView PageViewPOP;
        protected SettingsContainer SettingsContainer1;
        protected TextSetting txtPOPBanner;
        protected NumberSetting txtPOPCommandTimeout;
        protected NumberSetting txtPOPMaxBadCommands;
        protected NumberSetting txtPOPMaxThreads;
        protected FilePathSetting txtPopRetrievalDownloadPath;
        protected NumberSetting txtPOPMaxThreadsRetrieval;
        protected NumberSetting txtPopRetrievalInterval;
        protected TextSetting PopHost;
        protected NumberCheckBoxSetting POPPort;
        protected HyperPageView PageViewSMTP;
        protected EvbeDex.Web.Controls.WarningMessage RelayWarningMessage;
        protected SettingsContainer SettingsContainer2;
        protected TextSetting txtSMTPBanner;
        protected DropDownSetting lstRelayOptions;
        protected TextCheckBoxSetting txtSessionTimeout;
        protected NumberSetting txtCommandTimeout;
        protected NumberSetting txtMaximumBadCommands;
        protected NumberSetting txtMaximumThreads;
        protected NumberSetting txtMaximumHopCount;
        protected NumberSetting txtMaxIncomingMessageSizeInMB;
        protected NumberSetting txtMaxBadRecipients;
        protected DropDownSetting ddAppendReceivedLine;
        protected DropDownSetting ddAuthMatch;
        protected NumberSetting txtMaxMessagesPerSession;
        protected TextSetting SMTPHost;
        protected NumberCheckBoxSetting SMTPPort;
        protected CheckBoxSetting chkEnableVRFY;
        protected CheckBoxSetting chkEnableEXPN;
        protected CheckBoxSetting chksmtpAuthBypassRelay;
        protected CheckBoxSetting chkEnforceSMTPAuth;
        protected CheckBoxSetting chkNoAuthLogin;
        protected HyperPageView PageViewIMAP;
        protected SettingsContainer SettingsContainer3;
        protected TextSetting txtIMAPBanner;
        protected NumberSetting txtIMAPCommandTimeout;
        protected NumberSetting txtIMAPMaxBadCommands;
        protected NumberSetting txtIMAPMaxConnections;
        protected FilePathSetting txtIMAPRetrievalDownloadPath;
        protected NumberSetting txtIMAPMaxRetrievalThreads;
        protected NumberSetting txtIMAPRetrievalInterval;
        protected TextSetting IMAPHost;
        protected NumberCheckBoxSetting IMAPPort;
        protected CheckBoxSetting chkIdleEnabled;
        protected HyperPageView PageViewLDAP;
        protected SettingsContainer SettingsContainer4;
        protected NumberSetting txtLDAPSessionTimeout;
        protected NumberSetting txtLDAPCommandTimeout;
        protected HyperPageView PageViewSMTPOut;
        protected SettingsContainer SettingsContainer5;
        protected DropDownSetting lstOutboundIP;
        protected DropDownSetting lstOutboundIPv6;
        protected CheckBoxSetting chkFallback;
        protected NumberSetting txtDeliveryCommandTimeout;
        protected NumberSetting txtMaxSpamThreads;
        protected NumberSetting txtMaxRelayThreads;
        protected CheckBoxSetting chkEnableDnsCache;
        protected CheckBoxSetting chkEnableTLS;
        protected CheckBoxSetting chkEnableAuthHdr;
        protected CheckBoxSetting chkEnableRemoteBounces;
        protected HyperPageView PageViewXMPP;
        protected SettingsContainer SettingsContainer6;
        protected NumberSetting txtXMPPMaxConnections;
        protected MultiLineTextSetting txtXMPPUrlListeners;
        protected HyperPageView PageViewEWS;
        protected SettingsContainer SettingsContaner7;
        protected DropDownSetting ddEWSAutoClean;
        protected TextSetting EWSHost;
        protected HyperPageView PageViewEAS;
        protected SettingsContainer SettingsContainer7;
        protected TextSetting ActiveSyncHost;

        public frmProtocolSettings()
        {
        }

        #region page events

        /// <summary>
        /// The handlers are attached before base.OnInit so that they are registered before the Load
        /// event and the postback Click event fire.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            this.btnSave.Click += new EventHandler(this.btnSave_Click);
            this.Load += new EventHandler(this.frmProtocolSettings_Load);

            base.OnInit(e);

        }

        /// <summary>
        /// Values are filled only when the page is not a postback. Load runs before the Save click
        /// handler, so refilling on a postback would overwrite the user's edits with stored values
        /// before btnSave_Click reads them.
        /// </summary>
        private void frmProtocolSettings_Load(object sender, EventArgs e)
        {
            Title = Strings.MENU.ProtocolSettings;
            if (!IsPostBack)
            {
                SetLinks();
                // The EWS auto-clean dropdown offers only 5, 15, 30 and 60. A stored
                // DaysToAutoClean value has to be one of these for FillSettings to select it.
                ddEWSAutoClean.Items.Add("5", 5);
                ddEWSAutoClean.Items.Add("15", 15);
                ddEWSAutoClean.Items.Add("30", 30);
                ddEWSAutoClean.Items.Add("60", 60);

                // This only hides the two tabs. Their controls are still filled below and still
                // read by the save handler, so their stored values round-trip unchanged.
                if (!CustomMailPage.HasEnterpriseFunctionality)
                {
                    Tab3.Visible = false;
                    Tab6.Visible = false;
                }

                // Only the key's presence is checked, so any value, even an empty one as in
                // "?view=", selects index 5.
                if (Request.QueryString["view"] != null)
                {
                    TabStrip.SelectedIndex = 5;
                }
                // FillSettings runs after SetLinks and after the EWS items are added, because it
                // selects dropdown entries by value and those entries must already exist.
                FillSettings();
            }
        }

        /// <summary>
        /// Copies each field of the fetched settings into its control. Dropdowns are selected by
        /// value strings that must match the item values added in SetLinks and PopulateIPs.
        /// </summary>
        private void FillSettings()
        {
            GlobalMailSettingsData settings = RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser);
            this.chkEnableTLS.Checked = settings.ServerSettings.enableTlsIfAvailable;

            // The stored flag is a "disable" flag, so the checkbox shows its inverse. The save
            // handler inverts it back.
            this.chkEnableRemoteBounces.Checked = !settings.ServerSettings.disableRemoteBounces;

            this.chkEnableDnsCache.Checked = settings.ServerSettings.enableDnsCache;

            this.txtMaximumThreads.Text = settings.SMTPSettings.maxSmtpThreads.ToString();
            // txtSessionTimeout is one control holding two values: the checkbox holds whether the
            // session timeout is enabled, and the text holds the timeout itself.
            this.txtSessionTimeout.Checked = settings.SMTPSettings.smtpSessionTimeoutEnabled;
            this.txtSessionTimeout.Text = settings.SMTPSettings.smtpSessionTimeout.ToString();
            this.txtCommandTimeout.Text = settings.SMTPSettings.smtpCommandIdleTimeout.ToString();
            this.txtMaximumBadCommands.Text = settings.SMTPSettings.smtpMaxBadCommands.ToString();
            this.chkEnableEXPN.Checked = settings.SMTPSettings.smtpEnableExpn;
            this.chkNoAuthLogin.Checked = settings.SMTPSettings.smtpNoAuthLogin;
            this.chkEnableVRFY.Checked = settings.SMTPSettings.smtpEnableVrfy;
            this.chksmtpAuthBypassRelay.Checked = settings.SMTPSettings.smtpAuthBypassRelay;
            this.chkEnforceSMTPAuth.Checked = settings.SMTPSettings.EnforceSMTPAuth;
            this.txtMaxIncomingMessageSizeInMB.Text = settings.DeliverySettings.MaxMessageSizeInMb.ToString();
            this.txtMaximumHopCount.Text = settings.SMTPSettings.smtpMaxHopCount.ToString();
            this.txtMaxBadRecipients.Text = settings.SMTPSettings.MaxBadConsecutiveRecipients.ToString();

            // IMAP
            this.txtIMAPMaxConnections.Text = settings.IMAPSettings.imapConnections.ToString();
            this.chkIdleEnabled.Checked = settings.IMAPSettings.imapIdle;
            // relayOption
            this.lstRelayOptions.SelectedValue = settings.SMTPSettings.relayOption.ToString();


            // Same rule as the relay option: the enum name must match All, None or
            // NonAuthenticatedMessages from SetLinks.
            this.ddAppendReceivedLine.SelectedValue = settings.SMTPSettings.recievedAppendOption.ToString();
            this.chkFallback.Checked = settings.DeliverySettings.FallbackToPrimary;

            // Two stored booleans become one three-way choice, with the address match winning. For
            // example, if both flags are true the page shows "address", and saving then writes
            // domain=false, address=true.
            if (settings.ServerSettings.requireSendAddressAuthMatch)
                this.ddAuthMatch.SelectedValue = "address";
            else if (settings.ServerSettings.requireSendDomainAuthMatch)
                this.ddAuthMatch.SelectedValue = "domain";
            else
                this.ddAuthMatch.SelectedValue = "none";

            this.txtSMTPBanner.Text = settings.SMTPSettings.smtpBanner;
            // Each autodiscover port control is a number-plus-checkbox pair: the text is the port
            // and the checkbox is that protocol's SSL flag.
            this.SMTPHost.Text = settings.AutodiscoverSettings.SMTPHost;
            this.SMTPPort.Text = settings.AutodiscoverSettings.SMTPPort;
            this.SMTPPort.Checked = settings.AutodiscoverSettings.SMTPSSL;
            this.txtMaxMessagesPerSession.Text = settings.SMTPSettings.MaxMessagesPerSession.ToString();
            this.txtPOPCommandTimeout.Text = settings.POPSettings.popCommandIdleTimeoutInMinutes.ToString();
            this.txtPOPMaxBadCommands.Text = settings.POPSettings.popMaxBadCommands.ToString();
            this.txtPOPMaxThreads.Text = settings.POPSettings.maxPopThreads.ToString();
            this.txtPOPBanner.Text = settings.POPSettings.popBanner;
            this.PopHost.Text = settings.AutodiscoverSettings.POPHost;
            this.POPPort.Text = settings.AutodiscoverSettings.POPPort;
            this.POPPort.Checked = settings.AutodiscoverSettings.POPSSL;
            this.txtPOPMaxThreadsRetrieval.Text = settings.MessageRetrievalSettings.maxPopRetrievalThreads.ToString();
            this.txtPopRetrievalInterval.Text = settings.MessageRetrievalSettings.popRetrievalInterval.ToString();
            this.txtPopRetrievalDownloadPath.Text = settings.PathSettings.popRetrievalDownloadPath;

            // IMAP
            this.txtIMAPCommandTimeout.Text = settings.IMAPSettings.imapCommandIdleTimeoutInMinutes.ToString();
            this.txtIMAPMaxBadCommands.Text = settings.IMAPSettings.imapMaxBadCommands.ToString();

            this.txtIMAPBanner.Text = settings.IMAPSettings.imapBanner;
            this.IMAPHost.Text = settings.AutodiscoverSettings.IMAPHost;
            this.IMAPPort.Text = settings.AutodiscoverSettings.IMAPPort;
            this.IMAPPort.Checked = settings.AutodiscoverSettings.IMAPSSL;
            this.txtIMAPRetrievalDownloadPath.Text = settings.PathSettings.imapRetrievalDownloadPath;
            this.txtIMAPRetrievalInterval.Text = settings.MessageRetrievalSettings.imapRetrievalInterval.ToString();
            this.txtIMAPMaxRetrievalThreads.Text = settings.MessageRetrievalSettings.maxImapRetrievalThreads.ToString();

            // LDAP
            this.txtLDAPCommandTimeout.Text = settings.LDAPSettings.LDAP_CommandIdleTimeout.ToString();
            this.txtLDAPSessionTimeout.Text = settings.LDAPSettings.LDAP_SessionIdleTimeout.ToString();

            // XMPP
            this.txtXMPPMaxConnections.Text = settings.XMPPSettings.xmppConnections.ToString();

            this.chkEnableAuthHdr.Checked = settings.SMTPSettings.AuthHeaderOnOut;
            // Joins the web chat URIs into one newline-separated block and skips the "none"
            // placeholder that the save handler stores for an empty list. For example, ["a","b"]
            // becomes "a\nb\n" and then "a\nb" after the trailing newline is trimmed.
            string lines = "";
            foreach (string str in settings.XMPPSettings.WebChatUris)
            {
                if (!str.EqualsInvariant("none"))
                    lines += str + "\n";
            }
            lines = lines.TrimEnd('\n');
            this.txtXMPPUrlListeners.Text = lines;

            // Selection by string, so the stored day count must match one of the four values added
            // on load.
            ddEWSAutoClean.SelectedValue = settings.EWSSettings.DaysToAutoClean.ToString();

            EWSHost.Text = settings.AutodiscoverSettings.EWSHost;
            ActiveSyncHost.Text = settings.AutodiscoverSettings.ActivesyncHost;

            // The IPv4 and IPv6 bindings get separate lists, each limited to local addresses of
            // its own family.
            PopulateIPs(lstOutboundIP, settings.DeliverySettings.OutboundDeliveryBinding, settings.DeliverySettings.DefaultOutboundDeliveryBinding, AddressFamily.InterNetwork);
            PopulateIPs(lstOutboundIPv6, settings.DeliverySettings.OutboundDeliveryBindingIPv6, settings.DeliverySettings.DefaultOutboundDeliveryBindingIPv6, AddressFamily.InterNetworkV6);

            // Stored timeouts below 15 are raised to 15 only in the object used for display.
            // Nothing is saved here, but Save writes the displayed text, so a stored 10 becomes 15
            // the next time the page is saved.
            if (settings.DeliverySettings.DeliveryCommandTimeout < 15)
                settings.DeliverySettings.DeliveryCommandTimeout = 15;
            
            this.txtDeliveryCommandTimeout.Text = settings.DeliverySettings.DeliveryCommandTimeout.ToString();
            this.txtMaxRelayThreads.Text = settings.DeliverySettings.MaxRelayThreads.ToString();
            this.txtMaxSpamThreads.Text = settings.SpamCheckSettings.maxSpamThreads.ToString();


            
        }

        /// <summary>
        /// Rebuilds one outbound-binding dropdown. It holds fixed choices first, then the server's
        /// addresses of the given family, and then selects the stored binding. The fixed entries'
        /// positions matter because the selection switch uses indexes 0 and 1.
        /// </summary>
        private void PopulateIPs(DropDownSetting dropDownList, OutboundDeliveryBindingOption bindingOption, string defaultBindingAddress, AddressFamily addressFamily)
        {
            dropDownList.Items.Clear();
            IEnumerable<IPAddress> ips = RemoteWrapper.GetIPs(Global.CurrentUser).Where((i) => i.AddressFamily == addressFamily).OrderBy((i) => i.ToString()).ToArray();
            // The values "Primary" and "DomainIP" are what the save handler compares, in
            // lowercase, to choose the binding option.
            dropDownList.Items.Add(Strings.SystemAdmin.frmProtocolSettings.OutboundIP_UseDefault, "Primary");
            dropDownList.Items.Add(Strings.SystemAdmin.frmProtocolSettings.OutboundOption_UseDomainIP, "DomainIP");
            // Only the IPv6 list offers Disable. The IPv4 save switch has no case for it.
            if (addressFamily == AddressFamily.InterNetworkV6)
                dropDownList.Items.Add(GlobalStrings.Disable, "Disable");
            foreach (var ip in ips)
            {
                var ipAddress = ip.ToString();
                if (ipAddress == "127.0.0.1")
                    continue;

                // IPv6 addresses may carry a zone suffix after '%'. For example, "fe80::1%12" is
                // cut to "fe80::1". A result of -1 means no suffix and leaves the text as is.
                var scopeID = ipAddress.IndexOf('%');
                if (scopeID > 0)
                    ipAddress = ipAddress.Substring(0, scopeID);

                // After suffixes are stripped, different interfaces can yield the same text, so
                // each address is added once. Its text is what the save handler stores as the
                // specified binding.
                if (dropDownList.Items.FindByText(ipAddress) == null)
                    dropDownList.Items.Add(ipAddress);
            }

            // The default case selects the stored address by value. When that address is absent,
            // the selection stays as it was, so a later save stores whatever entry is shown
            // instead.
            try
            {
                // Set default IP
                switch (bindingOption)
                {
                    case OutboundDeliveryBindingOption.PrimaryIP:
                        // Indexes 0 and 1 are the "Primary" and "DomainIP" entries added first
                        // above.
                        dropDownList.SelectedIndex = 0;
                        break;
                    case OutboundDeliveryBindingOption.DomainsIP:
                        dropDownList.SelectedIndex = 1;
                        break;
                    default:
                        dropDownList.SelectedValue = defaultBindingAddress;
                        break;
                }
            }
            catch (Exception)
            {
                // IP address is not found in GetIPs() list so do not set it
            }
        }

        #endregion

        /// <summary>
        /// Fills the three fixed dropdowns with display text and a value string. Each list is
        /// cleared first, so repeated calls do not duplicate entries. FillSettings selects by these
        /// values and btnSave_Click switches on them.
        /// </summary>
        public void SetLinks()
        {
            this.lstRelayOptions.Items.Clear();
            // The values are spelled like the RelayOption enum names so that FillSettings can
            // select with the enum's ToString.
            this.lstRelayOptions.Items.Add(Strings.SystemAdmin.frmProtocolSettings.Relay_Nobody, "Noone");
            this.lstRelayOptions.Items.Add(Strings.SystemAdmin.frmProtocolSettings.Relay_LocalUsers, "LocalUsers");
            this.lstRelayOptions.Items.Add(Strings.SystemAdmin.frmProtocolSettings.Relay_LocalHosts, "LocalHosts");
            this.lstRelayOptions.Items.Add(GlobalStrings.Anyone, "Anyone");

            this.ddAppendReceivedLine.Items.Clear();
            this.ddAppendReceivedLine.Items.Add(Strings.SystemAdmin.frmProtocolSettings.AllIncomingMessages, "All");
            this.ddAppendReceivedLine.Items.Add(GlobalStrings.None, "None");
            this.ddAppendReceivedLine.Items.Add(Strings.SystemAdmin.frmProtocolSettings.NonAuth, "NonAuthenticatedMessages");

            this.ddAuthMatch.Items.Clear();
            // These lowercase values are the exact strings FillSettings assigns and the save
            // switch compares without changing case.
            this.ddAuthMatch.Items.Add(GlobalStrings.None, "none");
            this.ddAuthMatch.Items.Add(GlobalStrings.EmailAddress, "address");
            this.ddAuthMatch.Items.Add(GlobalStrings.Domain, "domain");

        }

        #region event handlers

        /// <summary>
        /// Validates the form, then merges control values into a freshly fetched settings object
        /// and sends it back. Parse errors and remote failures all end in the catch block.
        /// </summary>
        private void btnSave_Click(object sender, EventArgs e)
        {
            // When validation fails, nothing is read, saved or reported by this handler.
            if (ValidateSettings() == false)
                return;

            try
            {
                // The settings are fetched again rather than reused from load, so any field this
                // page has no control for keeps its current stored value.
                GlobalMailSettingsData settings = RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser);
                // int.Parse throws on empty, non-numeric or out-of-range text. That exception is
                // caught below and reported only as a failed save.
                int maxPOPConnections = int.Parse(txtPOPMaxThreads.Text);
                int maxSMTPThreads = int.Parse(txtMaximumThreads.Text);
                int maxSpamThreads = int.Parse(txtMaxSpamThreads.Text.Trim());

                #region property assignments

                settings.SMTPSettings.maxSmtpThreads = (maxSMTPThreads);
                settings.SMTPSettings.smtpSessionTimeoutEnabled = txtSessionTimeout.Checked;
                // Convert.ToInt32 behaves like int.Parse here: an empty box throws and lands in
                // the catch.
                settings.SMTPSettings.smtpSessionTimeout = Convert.ToInt32(txtSessionTimeout.Text);
                settings.SMTPSettings.smtpCommandIdleTimeout = Convert.ToInt32(txtCommandTimeout.Text);
                settings.SMTPSettings.smtpMaxBadCommands = Convert.ToInt32(txtMaximumBadCommands.Text);
                settings.SMTPSettings.smtpEnableExpn = chkEnableEXPN.Checked;
                settings.SMTPSettings.smtpNoAuthLogin = chkNoAuthLogin.Checked;
                settings.SMTPSettings.smtpEnableVrfy = chkEnableVRFY.Checked;
                settings.SMTPSettings.smtpAuthBypassRelay = chksmtpAuthBypassRelay.Checked;
                settings.SMTPSettings.EnforceSMTPAuth = chkEnforceSMTPAuth.Checked;
                settings.DeliverySettings.MaxMessageSizeInMb = Convert.ToInt32(txtMaxIncomingMessageSizeInMB.Text);
                settings.SMTPSettings.smtpMaxHopCount = Convert.ToInt32(txtMaximumHopCount.Text);
                settings.SMTPSettings.MaxBadConsecutiveRecipients = Convert.ToInt32(txtMaxBadRecipients.Text);
                settings.SMTPSettings.AuthHeaderOnOut = chkEnableAuthHdr.Checked;
                settings.DeliverySettings.FallbackToPrimary = chkFallback.Checked;
                settings.ServerSettings.enableDnsCache = chkEnableDnsCache.Checked;
                settings.ServerSettings.enableTlsIfAvailable = chkEnableTLS.Checked;
                settings.ServerSettings.disableRemoteBounces = !chkEnableRemoteBounces.Checked;
                settings.SMTPSettings.MaxMessagesPerSession = Convert.ToInt32(txtMaxMessagesPerSession.Text);

                // There is no default case, so an unexpected value leaves both match flags as they
                // were fetched.
                switch (this.ddAuthMatch.SelectedValue)
                {
                    case "none":
                        settings.ServerSettings.requireSendDomainAuthMatch = false;
                        settings.ServerSettings.requireSendAddressAuthMatch = false;
                        break;
                    case "address":
                        settings.ServerSettings.requireSendDomainAuthMatch = false;
                        settings.ServerSettings.requireSendAddressAuthMatch = true;
                        break;
                    case "domain":
                        settings.ServerSettings.requireSendDomainAuthMatch = true;
                        settings.ServerSettings.requireSendAddressAuthMatch = false;
                        break;
                }

                settings.SMTPSettings.smtpBanner = txtSMTPBanner.Text;
                settings.AutodiscoverSettings.ActivesyncHost = ActiveSyncHost.Text;
                settings.AutodiscoverSettings.EWSHost = EWSHost.Text;
                settings.AutodiscoverSettings.IMAPHost = IMAPHost.Text;
                settings.AutodiscoverSettings.IMAPPort = IMAPPort.Text;
                settings.AutodiscoverSettings.IMAPSSL = IMAPPort.Checked;
                settings.AutodiscoverSettings.POPHost = PopHost.Text;
                settings.AutodiscoverSettings.POPPort = POPPort.Text;
                settings.AutodiscoverSettings.POPSSL = POPPort.Checked;
                settings.AutodiscoverSettings.SMTPHost = SMTPHost.Text;
                settings.AutodiscoverSettings.SMTPPort = SMTPPort.Text;
                settings.AutodiscoverSettings.SMTPSSL = SMTPPort.Checked;

                // Values are compared in lowercase, so the casing of the item values from SetLinks
                // does not matter. An unknown value sets an invalid-input message but does not
                // stop the save, and relayOption keeps its fetched value.
                switch (lstRelayOptions.SelectedItem.Value.ToLowerInvariant())
                {
                    case "anyone":
                        settings.SMTPSettings.relayOption = RelayOption.Anyone;
                        break;
                    case "localhosts":
                        settings.SMTPSettings.relayOption = RelayOption.LocalHosts;
                        break;
                    case "localusers":
                        settings.SMTPSettings.relayOption = RelayOption.LocalUsers;
                        break;
                    case "noone":
                        settings.SMTPSettings.relayOption = RelayOption.Noone;
                        break;
                    default:
                        ResultFailure = string.Format(GlobalStrings.ErrorInvalidInput, lstRelayOptions.SelectedValue.ToLower());
                        break;
                }

                // Same pattern as the relay switch: the value is lowercased, and an unknown value
                // leaves recievedAppendOption unchanged while setting a failure message.
                switch (ddAppendReceivedLine.SelectedItem.Value.ToLowerInvariant())
                {
                    case "all":
                        settings.SMTPSettings.recievedAppendOption = AppendReceivedOption.All;
                        break;
                    case "none":
                        settings.SMTPSettings.recievedAppendOption = AppendReceivedOption.None;
                        break;
                    case "nonauthenticatedmessages":
                        settings.SMTPSettings.recievedAppendOption = AppendReceivedOption.NonAuthenticatedMessages;
                        break;
                    default:
                        ResultFailure = string.Format(GlobalStrings.ErrorInvalidInput, ddAppendReceivedLine.SelectedValue.ToLower());
                        break;
                }
                // Uses the value parsed at the top of the try, before any field was changed.
                settings.POPSettings.maxPopThreads = (maxPOPConnections);
                settings.POPSettings.popCommandIdleTimeoutInMinutes = Convert.ToInt32(txtPOPCommandTimeout.Text);
                settings.POPSettings.popMaxBadCommands = Convert.ToInt32(txtPOPMaxBadCommands.Text);
                settings.POPSettings.popBanner = txtPOPBanner.Text;

                // Either helper returning false would end the handler before anything is sent.
                // Both return true unless parsing throws, and a throw goes to the catch.
                if (SetPopRetrievalSettings(settings) == false) return;
                if (SetImapRetrievalSettings(settings) == false) return;

                // IMAP
                settings.IMAPSettings.imapCommandIdleTimeoutInMinutes = Convert.ToInt32(txtIMAPCommandTimeout.Text);
                settings.IMAPSettings.imapMaxBadCommands = Convert.ToInt32(txtIMAPMaxBadCommands.Text);
                settings.IMAPSettings.imapIdle = chkIdleEnabled.Checked;
                settings.IMAPSettings.imapConnections = int.Parse(txtIMAPMaxConnections.Text);
                settings.IMAPSettings.imapBanner = txtIMAPBanner.Text;

                // LDAP
                settings.LDAPSettings.LDAP_CommandIdleTimeout = Convert.ToInt32(txtLDAPCommandTimeout.Text);
                settings.LDAPSettings.LDAP_SessionIdleTimeout = Convert.ToInt32(txtLDAPSessionTimeout.Text);

                // EWS
                settings.EWSSettings.DaysToAutoClean = (int?)ddEWSAutoClean.SelectedValueInt ?? settings.EWSSettings.DaysToAutoClean;
                
                // The raw selected text is stored even when it is "Primary" or "DomainIP".
                // PopulateIPs reads this string only for the specified-IP case.
                settings.DeliverySettings.DefaultOutboundDeliveryBinding = lstOutboundIP.SelectedValue;

                // Any value other than the two keywords is taken as a specific local address.
                switch (lstOutboundIP.SelectedValue.ToLowerInvariant())
                {
                    case "primary":
                        settings.DeliverySettings.OutboundDeliveryBinding = OutboundDeliveryBindingOption.PrimaryIP;
                        break;
                    case "domainip":
                        settings.DeliverySettings.OutboundDeliveryBinding = OutboundDeliveryBindingOption.DomainsIP;
                        break;
                    default:
                        settings.DeliverySettings.OutboundDeliveryBinding = OutboundDeliveryBindingOption.SpecifiedIP;
                        break;
                }

                settings.DeliverySettings.DefaultOutboundDeliveryBindingIPv6 = lstOutboundIPv6.SelectedValue;

                // Same mapping as IPv4, plus the "disable" choice that only the IPv6 list offers.
                switch (lstOutboundIPv6.SelectedValue.ToLowerInvariant())
                {
                    case "primary":
                        settings.DeliverySettings.OutboundDeliveryBindingIPv6 = OutboundDeliveryBindingOption.PrimaryIP;
                        break;
                    case "domainip":
                        settings.DeliverySettings.OutboundDeliveryBindingIPv6 = OutboundDeliveryBindingOption.DomainsIP;
                        break;
                    case "disable":
                        settings.DeliverySettings.OutboundDeliveryBindingIPv6 = OutboundDeliveryBindingOption.Disable;
                        break;
                    default:
                        settings.DeliverySettings.OutboundDeliveryBindingIPv6 = OutboundDeliveryBindingOption.SpecifiedIP;
                        break;
                }

                // Saved exactly as typed. The 15 minimum is applied only when the page is filled.
                settings.DeliverySettings.DeliveryCommandTimeout = Convert.ToInt32(txtDeliveryCommandTimeout.Text);
                settings.DeliverySettings.MaxRelayThreads = Convert.ToInt32(txtMaxRelayThreads.Text);
                settings.SpamCheckSettings.maxSpamThreads = maxSpamThreads;
                
                settings.XMPPSettings.xmppConnections = Convert.ToInt32(txtXMPPMaxConnections.Text);

                // Windows line breaks are normalized, then the text is split and empty lines are
                // dropped. For example, "a\r\n\r\nb" becomes "a\n\nb" and then ["a","b"]. Lines
                // holding only spaces are kept.
                string[] urlList = txtXMPPUrlListeners.Text.Replace("\r\n", "\n").Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
                // An empty list is stored as the single placeholder "NONE", which the display
                // loops leave out.
                if (urlList.Length == 0)
                {
                    settings.XMPPSettings.WebChatUris.Clear();
                    settings.XMPPSettings.WebChatUris.Add("NONE");
                }
                else
                {
                    settings.XMPPSettings.WebChatUris.Clear();
                    foreach (string str in urlList)
                        settings.XMPPSettings.WebChatUris.Add(str);
                }

                // Rebuilds the textbox from the list just stored, so after the postback the user
                // sees the normalized form without blank lines.
                string lines = "";
                foreach (string str in settings.XMPPSettings.WebChatUris)
                {
                    if (!str.EqualsInvariant("none"))
                        lines += str + "\n";
                }
                lines = lines.TrimEnd('\n');
                this.txtXMPPUrlListeners.Text = lines;
                #endregion

                // Sends the whole merged object. If anything above threw, nothing reaches the
                // server, because the object exists only locally.
                RemoteWrapper.SetGlobalMailSettings(Global.CurrentUser, settings);

                // The log entry records the current admin's name at Verbose level.
                AdministrativeLog.Instance.Log(string.Format("Protocol settings edited by '{0}'", Global.CurrentAdmin), EvbeDex.Common.Logging.LogLevels.Verbose);

                ResultSuccess = GlobalStrings.SettingsSaved;

                // Reads the binding info and writes it back unchanged. This runs only after the
                // settings were saved, so a failure here reaches the catch even though the
                // settings are already stored.
                var bindingInfo = RemoteWrapper.GetBindingInfo(Global.CurrentAdmin);
                RemoteWrapper.SetBindingInfo(Global.CurrentAdmin, bindingInfo);
            }
            catch (Exception)
            {
                // Every exception type gets the same message. The exception is neither logged nor
                // shown.
                ResultFailure = GlobalStrings.FailedToSaveSettings;
                return;
            }
            // Reached only when the try finished without throwing.
            ResultFailure = "";
        }

        /// <summary>
        /// Parses and applies the POP retrieval thread count, interval and trimmed download path.
        /// Bad numbers throw to the caller's catch, and any return is true.
        /// </summary>
        private bool SetPopRetrievalSettings(GlobalMailSettingsData settings)
        {
            int threads = int.Parse(txtPOPMaxThreadsRetrieval.Text.Trim());
            int interval = int.Parse(txtPopRetrievalInterval.Text.Trim());
            settings.MessageRetrievalSettings.maxPopRetrievalThreads = threads;
            settings.MessageRetrievalSettings.popRetrievalInterval = interval;
            settings.PathSettings.popRetrievalDownloadPath = txtPopRetrievalDownloadPath.Text.Trim();
            return true;
        }

        /// <summary>
        /// The IMAP counterpart of SetPopRetrievalSettings: it parses threads and interval, may
        /// throw on bad input, trims the path and returns true.
        /// </summary>
        private bool SetImapRetrievalSettings(GlobalMailSettingsData settings)
        {
            int threads = int.Parse(txtIMAPMaxRetrievalThreads.Text.Trim());
            int interval = int.Parse(txtIMAPRetrievalInterval.Text.Trim());
            settings.MessageRetrievalSettings.maxImapRetrievalThreads = threads;
            settings.MessageRetrievalSettings.imapRetrievalInterval = interval;
            settings.PathSettings.imapRetrievalDownloadPath = txtIMAPRetrievalDownloadPath.Text.Trim();
            return true;
        }
        #endregion
    }
}
