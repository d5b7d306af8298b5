/*
 * Adds or edits one incoming gateway entry: its IP address or range, forwarding mode, domain and
 * user verification, an action for each spam level, greylist bypass, and web-service settings. On
 * first load the dropdowns are filled. When "edit" holds a guid, that host is loaded and the
 * visibility handlers are replayed so the form matches the stored values. Change handlers then
 * show or hide dependent fields as the admin picks options. Save builds a new SmartHost from the
 * controls, fetches the whole host list, drops any entry with the same guid, appends the new one
 * and writes the full list back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI.WebControls;
using ZallaLio.Config.Smarthost;
using EvbeDex.Common.Logging;
using EvbeDex.HyperControls;
using EvbeDex.Web.WebControls;
using RenbeRix.HelperClasses;
using System.Web.UI;

namespace RenbeRix.SystemAdmin
{
    public class frmSmartHost : HelperClasses.CustomPage
    {
        protected MenuBar menuSmartHost;
        protected EvbeDex.Web.WebControls.MenuItem btnSave;
        protected EvbeDex.Web.WebControls.MenuItem btnCancel;
        protected System.Web.UI.UpdatePanel UpdatePanel2;
        protected HyperTabStrip TabStrip;
        protected HyperTabItem tabOptions;
        protected HyperTabItem tabDomains;
        protected HyperTabItem tabSpam;
        protected HyperTabItem tabZallaLio;
        protected UpdatePanel UpdatePanel1;
        protected HyperMultiPage MP1;
        protected HyperPageView OptionsTab;
        protected SettingsContainer SettingsContainer1;
        /// <summary>
        /// Item values are SmartHostType names; choosing DomainForward turns on the
        /// domain-verification controls and the Domains tab.
        /// </summary>
        protected DropDownSetting ddMode;
        protected IPSetting txtIPAddress;
        protected TextSetting lblOr;
        /// <summary>
        /// The range start is in Text and the end in Text2. The range is used only when
        /// txtIPAddress holds no IP.
        /// </summary>
        protected IPSettingRange txtIPRange;
        protected DropDownSetting ddUserVerification;
        /// <summary>
        /// Controls the web-service URL and credentials, their tab, and the WebService entries in
        /// both verification dropdowns.
        /// </summary>
        protected CheckBoxSetting chkZallaLio;
        protected CheckBoxSetting chkGreylist;
        protected HyperPageView DomainsTab;
        protected SettingsContainer SettingsContainer2;
        protected DropDownSetting ddDomainVerification;
        /// <summary>
        /// Holds one domain per line; save splits the text on newlines.
        /// </summary>
        protected MultiLineTextSetting txtDomains;
        protected HyperPageView SpamTab;
        protected SettingsContainer SettingsContainer3;
        protected DropDownSetting ddNoSpamAction;
        protected TextSetting txtNoValue;
        protected DropDownSetting ddSpamLowAction;
        protected TextSetting txtLowValue;
        protected DropDownSetting ddSpamMedAction;
        protected TextSetting txtMedValue;
        protected DropDownSetting ddSpamHighAction;
        protected TextSetting txtHighValue;
        protected HyperPageView ZallaLioTab;
        protected SettingsContainer SettingsContainer4;
        protected TextSetting txtWebServiceUrl;
        protected TextSetting txtSMUserName;
        protected PasswordSetting txtSMPassword;

        protected override void OnInit(EventArgs e)
        {
            Load += frmSmartHost_Load;

            btnSave.Click += btnSave_Click;
            chkZallaLio.CheckBox.CheckedChanged += CheckBox_CheckedChanged;
            ddNoSpamAction.SelectedIndexChanged += ddNoSpamAction_SelectedIndexChanged;
            ddSpamLowAction.SelectedIndexChanged += ddSpamLowAction_SelectedIndexChanged;
            ddSpamMedAction.SelectedIndexChanged += ddSpamMedAction_SelectedIndexChanged;
            ddSpamHighAction.SelectedIndexChanged += ddSpamHighAction_SelectedIndexChanged;
            ddMode.SelectedIndexChanged += ddMode_SelectedIndexChanged;
            ddDomainVerification.SelectedIndexChanged += ddDomainVerification_SelectedIndexChanged;

            base.OnInit(e);
        }

        void frmSmartHost_Load(object sender, EventArgs e)
        {
            Title = HelperClasses.Strings.MENU.SmarthostServers;

            if (!IsPostBack)
            {
                FillComboBoxes();

                // Greylist bypass is offered only when greylisting is enabled in the global mail
                // settings.
                chkGreylist.Visible = RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser).GreyList.Enabled;

                // The "edit" value is the guid of an existing host; without it the page adds a new
                // one.
                if (Request.QueryString["edit"].HasValue())
                {
                    LoadHost(Request.QueryString["edit"]);
                }
            }
        }

        void ddNoSpamAction_SelectedIndexChanged(object sender, EventArgs e)
        {
            txtNoValue.Visible = GetVisibility(ddNoSpamAction.SelectedValue);
        }

        void ddDomainVerification_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Visible only in DomainForward mode with SpecifiedDomains or AllButSpecifiedDomains
            // chosen. For example, DomainForward with the web-service "all" option hides the
            // domain list, and BackupMX hides it for every option.
            txtDomains.Visible = ddMode.SelectedValue == SmartHostType.DomainForward.ToString() && (ddDomainVerification.SelectedValue == DomainVerficationType.SpecifiedDomains.ToString() || ddDomainVerification.SelectedValue == DomainVerficationType.AllButSpecifiedDomains.ToString());
        }

        void ddMode_SelectedIndexChanged(object sender, EventArgs e)
        {
            bool modeIsDomainForward = ddMode.SelectedValue == SmartHostType.DomainForward.ToString();

            // The chained assignment gives the "or" label and the range input the same visibility;
            // both show only in BackupMX mode.
            lblOr.Visible = txtIPRange.Visible = !modeIsDomainForward;
            ddDomainVerification.Visible = modeIsDomainForward;
            txtDomains.Visible = modeIsDomainForward;

            // The line above only gives a provisional value. This call applies the full rule, so
            // in DomainForward mode the domain box is hidden again when the web-service option is
            // selected.
            ddDomainVerification_SelectedIndexChanged(sender, e);

            tabDomains.Enabled = modeIsDomainForward;
        }

        void ddSpamLowAction_SelectedIndexChanged(object sender, EventArgs e)
        {
            txtLowValue.Visible = GetVisibility(ddSpamLowAction.SelectedValue);
        }

        void ddSpamMedAction_SelectedIndexChanged(object sender, EventArgs e)
        {
            txtMedValue.Visible = GetVisibility(ddSpamMedAction.SelectedValue);
        }

        void ddSpamHighAction_SelectedIndexChanged(object sender, EventArgs e)
        {
            txtHighValue.Visible = GetVisibility(ddSpamHighAction.SelectedValue);
        }

        /// <summary>
        /// Returns true for every action except Delete, None and PassScore, which hide their value
        /// box. For example, Subject, Header and Reroute show the box, and so does any unrecognised
        /// value.
        /// </summary>
        bool GetVisibility(string value)
        {
            return value != SmartHostSpamActionType.Delete.ToString() && value != SmartHostSpamActionType.None.ToString() && value != SmartHostSpamActionType.PassScore.ToString();
        }

        private void CheckBox_CheckedChanged(object sender, EventArgs e)
        {
            txtSMPassword.Visible = chkZallaLio.Checked;
            txtSMUserName.Visible = chkZallaLio.Checked;
            txtWebServiceUrl.Visible = chkZallaLio.Checked;
            tabZallaLio.Enabled = chkZallaLio.Checked;

            // Any existing WebService entry is removed first and added back only when checked, so
            // repeated toggling never creates duplicates. The break ends the loop right after the
            // removal, so enumeration does not continue over the changed collection.
            foreach (ListItem item in ddUserVerification.Items)
            {
                if (item.Value == SmartHostUserVerficiationType.WebService.ToString())
                {
                    ddUserVerification.Items.Remove(item);
                    break;
                }
            }
            if (chkZallaLio.Checked)
            {
                ddUserVerification.Items.Add(new ListItem(GlobalStrings.WebService, SmartHostUserVerficiationType.WebService.ToString()));
            }

            // The WebService value here is the "all (web service)" entry, which exists only while web
            // service verification is enabled.
            foreach (ListItem item in ddDomainVerification.Items)
            {
                if (item.Value == DomainVerficationType.WebService.ToString())
                {
                    ddDomainVerification.Items.Remove(item);
                    break;
                }
            }
            if (chkZallaLio.Checked)
            {
                ddDomainVerification.Items.Add(new ListItem(string.Format("{0} ({1})", GlobalStrings.All, GlobalStrings.WebService), DomainVerficationType.WebService.ToString()));
            }
        }

        void btnSave_Click(object sender, EventArgs e)
        {
            try
            {
                bool editing = Request.QueryString["edit"].HasValue();
                // Falls back to an empty string, but it is only used when editing is true.
                string editGuid = Request.QueryString["edit"] ?? "";

                if (!ValidateSettings())
                {
                    return;
                }

                bool hasIP = txtIPAddress.HasIP();
                bool hasIPRange = txtIPRange.HasIP();

                // At least one of the two inputs must hold an IP. When both do, the single address
                // wins.
                if (!hasIP && !hasIPRange)
                {
                    ResultFailure = GlobalStrings.ErrorEnterValidIpOrIpRange;
                    return;
                }

                string address = hasIP ? txtIPAddress.Text.Trim() : String.Format("{0}-{1}", txtIPRange.Text.Trim(), txtIPRange.Text2.Trim());
                SmartHost host = new SmartHost();
                host.Address = address;
                // Editing keeps the existing guid so the old entry can be replaced below. A new
                // host gets a guid in "n" format: 32 hex digits with no hyphens.
                host.Guid = editing ? editGuid : Guid.NewGuid().ToString("n");
                host.DomainsToForward = txtDomains.Text.SplitAndTrim('\n');
                // Enum.Parse throws if a selected value is not a member name. The catch below
                // turns any such failure into the generic save error.
                host.DomainVerifyType = (DomainVerficationType)Enum.Parse(typeof(DomainVerficationType), ddDomainVerification.SelectedValue);
                host.NoAction.Type = (SmartHostSpamActionType)Enum.Parse(typeof(SmartHostSpamActionType), ddNoSpamAction.SelectedValue);
                host.NoAction.Value = txtNoValue.Text;
                host.LowAction.Type = (SmartHostSpamActionType)Enum.Parse(typeof(SmartHostSpamActionType), ddSpamLowAction.SelectedValue);
                host.LowAction.Value = txtLowValue.Text;
                host.MedAction.Type = (SmartHostSpamActionType)Enum.Parse(typeof(SmartHostSpamActionType), ddSpamMedAction.SelectedValue);
                host.MedAction.Value = txtMedValue.Text;
                host.HighAction.Type = (SmartHostSpamActionType)Enum.Parse(typeof(SmartHostSpamActionType), ddSpamHighAction.SelectedValue);
                host.HighAction.Value = txtHighValue.Text;
                // The web-service username, password and URL are stored whatever the checkbox
                // state, so values in hidden fields are kept.
                host.ZallaLioMode = chkZallaLio.Checked;
                host.ZallaLioPassword = txtSMPassword.Text;
                host.ZallaLioUsername = txtSMUserName.Text;
                host.BypassGreylist = chkGreylist.Checked;
                host.Type = (SmartHostType)Enum.Parse(typeof(SmartHostType), ddMode.SelectedValue);
                host.VerifyType = (SmartHostUserVerficiationType)Enum.Parse(typeof(SmartHostUserVerficiationType), ddUserVerification.SelectedValue);
                host.WebServiceUrl = txtWebServiceUrl.Text;

                // The full list is read, modified and written back. Because the old entry is
                // filtered out by guid and the new one appended, an edited host moves to the end
                // of the list.
                List<SmartHost> hosts = RemoteWrapper.GetSmarterhostServers(Global.CurrentUser);
                if (editing)
                {
                    hosts = (from h in hosts
                             where h.Guid != editGuid
                             select h).ToList();
                }

                hosts.Add(host);

                if (editing)
                {
                    HelperClasses.Logs.AdministrativeLog.Instance.Log(String.Format("Incoming gateway edited by '{0}'", Global.CurrentAdmin), EvbeDex.Common.Logging.LogLevels.Information);
                }
                else
                {
                    HelperClasses.Logs.AdministrativeLog.Instance.Log(String.Format("Incoming Gateway added by '{0}'", Global.CurrentAdmin), EvbeDex.Common.Logging.LogLevels.Information);
                }
                RemoteWrapper.SetSmarthostServers(Global.CurrentUser, hosts);
                Response.Redirect("frmSmartHosts.aspx");
            }
            catch
            {
                ResultFailure = GlobalStrings.FailedToSaveSettings;
            }
        }

        /// <summary>
        /// Every list is cleared before it is filled, so repeated calls never duplicate items. Item
        /// values are enum names, so save can parse them back. The web-service entries depend on
        /// the checkbox state at call time. For a loaded host, the checkbox is set afterwards, so
        /// those entries are added by the CheckBox_CheckedChanged replay in LoadHost.
        /// </summary>
        public void FillComboBoxes()
        {
            ddDomainVerification.Items.Clear();
            ddDomainVerification.Items.Add(Strings.SystemAdmin.frmSmartHost.SpecifiedDomains, DomainVerficationType.SpecifiedDomains.ToString());
            ddDomainVerification.Items.Add(Strings.SystemAdmin.frmSmartHost.AllButSpecifiedDomains, DomainVerficationType.AllButSpecifiedDomains.ToString());
            if (chkZallaLio.Checked)
            {
                ddDomainVerification.Items.Add(string.Format("{0} ({1})", GlobalStrings.All, GlobalStrings.WebService), DomainVerficationType.WebService.ToString());
            }

            ddMode.Items.Clear();
            ddMode.Items.Add(GlobalStrings.BackupMX, SmartHostType.BackupMX.ToString());
            ddMode.Items.Add(GlobalStrings.DomainForward, SmartHostType.DomainForward.ToString());

            ddUserVerification.Items.Clear();
            ddUserVerification.Items.Add(GlobalStrings.None, SmartHostUserVerficiationType.None.ToString());
            if (chkZallaLio.Checked)
            {
                ddUserVerification.Items.Add(GlobalStrings.WebService, SmartHostUserVerficiationType.WebService.ToString());
            }

            // All four spam levels offer the same six actions.
            foreach (DropDownSetting ddl in new DropDownSetting[] { ddNoSpamAction, ddSpamLowAction, ddSpamMedAction, ddSpamHighAction })
            {
                ddl.Items.Clear();
                ddl.Items.Add(GlobalStrings.NoAction, SmartHostSpamActionType.None.ToString());
                ddl.Items.Add(GlobalStrings.PrefixSubject, SmartHostSpamActionType.Subject.ToString());
                ddl.Items.Add(GlobalStrings.AddHeader, SmartHostSpamActionType.Header.ToString());
                ddl.Items.Add(GlobalStrings.RerouteMessage, SmartHostSpamActionType.Reroute.ToString());
                ddl.Items.Add(GlobalStrings.Delete, SmartHostSpamActionType.Delete.ToString());
                ddl.Items.Add(GlobalStrings.PassScore, SmartHostSpamActionType.PassScore.ToString());
            }
        }

        public void LoadHost(string guid)
        {
            try
            {
                // Single throws when no host, or more than one host, has this guid; the catch then
                // reports a load failure.
                SmartHost host = RemoteWrapper.GetSmarterhostServers(Global.CurrentUser).Single(h => h.Guid == guid);

                // A dash marks a stored range. The bounds are read from host.IPRange rather than
                // split from the address text.
                if (host.Address.Contains("-"))
                {
                    txtIPRange.Text = host.IPRange.IpAddressLow.ToString();
                    txtIPRange.Text2 = host.IPRange.IpAddressHigh.ToString();
                }
                else
                {
                    txtIPAddress.Text = host.Address;
                }

                ddMode.SelectedValue = host.Type.ToString();
                // The domains are joined with CRLF so each one appears on its own line in the
                // multi-line box.
                txtDomains.Text = string.Join("\r\n", host.DomainsToForward);
                chkZallaLio.Checked = host.ZallaLioMode;
                txtSMPassword.Text = host.ZallaLioPassword;
                txtSMUserName.Text = host.ZallaLioUsername;
                txtWebServiceUrl.Text = host.WebServiceUrl;
                txtNoValue.Text = host.NoAction.Value;
                txtLowValue.Text = host.LowAction.Value;
                txtMedValue.Text = host.MedAction.Value;
                txtHighValue.Text = host.HighAction.Value;
                ddNoSpamAction.SelectedValue = host.NoAction.Type.ToString();
                ddSpamLowAction.SelectedValue = host.LowAction.Type.ToString();
                ddSpamMedAction.SelectedValue = host.MedAction.Type.ToString();
                ddSpamHighAction.SelectedValue = host.HighAction.Type.ToString();
                chkGreylist.Checked = host.BypassGreylist;

                // Setting values in code raises no change events, so the handlers are called
                // directly to apply visibility. They ignore sender and e, so null is passed.
                ddSpamHighAction_SelectedIndexChanged(null, null);
                ddSpamMedAction_SelectedIndexChanged(null, null);
                ddSpamLowAction_SelectedIndexChanged(null, null);
                ddNoSpamAction_SelectedIndexChanged(null, null);
                // This must run before the verification values are selected below, because it adds
                // the WebService items those stored values may name.
                CheckBox_CheckedChanged(null, null);
                ddMode_SelectedIndexChanged(null, null);

                ddDomainVerification.SelectedValue = host.DomainVerifyType.ToString();
                ddUserVerification.SelectedValue = host.VerifyType.ToString();
                // Run again now that the stored verification type is selected, because the call
                // made inside ddMode's handler still saw the earlier selection.
                ddDomainVerification_SelectedIndexChanged(null, null);
            }
            catch
            {
                ResultFailure = GlobalStrings.FailedToLoad;
            }
        }
    }
}
