using System;
using System.Net;
using System.Web;
using EvbeDex.Common.ExtensionMethods;
using EvbeDex.HyperControls;
using EvbeDex.Web.WebControls;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Logs;
using ZallaLio.Config.Exceptions;
using ZallaLio.RemoteInterface.DataClasses;
using DomainStrings = RenbeRix.HelperClasses.Strings.SystemAdmin.frmDomain;

namespace RenbeRix.SystemAdmin
{
    /// <summary>
    /// Adds a domain with its primary domain administrator, or (?domain=) edits the IP address and
    /// ports a domain listens on: the page that the domains list, the domains panel and the domain
    /// details open. The service binds its listeners at start, so new ports answer after a restart.
    /// </summary>
    public class frmDomain : CustomPage
    {
        protected MenuBar menuDomain;
        protected MenuItem btnSave;
        protected SettingsContainer scDomain;
        protected TextSetting txtDomainName;
        protected TextSetting txtDomainPath;
        protected DropDownSetting lstIPs;
        protected NumberSetting txtPortSMTP;
        protected NumberSetting txtPortPOP;
        protected NumberSetting txtPortIMAP;
        protected TextSetting txtAdminUserName;
        protected PasswordSetting txtAdminPassword;

        private string CurrentDomain
        {
            get { return Request.QueryString["domain"] ?? ""; }
        }

        private bool EditMode
        {
            get { return CurrentDomain.Length > 0; }
        }

        protected override void OnInit(EventArgs e)
        {
            Load += Page_Load;
            btnSave.Click += btnSave_Click;
            base.OnInit(e);
        }

        private void Page_Load(object sender, EventArgs e)
        {
            txtDomainPath.Visible = txtAdminUserName.Visible = txtAdminPassword.Visible = !EditMode;
            txtDomainName.Enabled = !EditMode;
            if (IsPostBack)
                return;

            foreach (IPAddress ip in RemoteWrapper.GetIPs(Global.CurrentAdmin))
                lstIPs.Items.Add(ip.ToString());
            if (!EditMode)
            {
                txtPortSMTP.Text = "25";
                txtPortPOP.Text = "110";
                txtPortIMAP.Text = "143";
                return;
            }

            DomainSettingsData settings = RemoteWrapper.GetDomainSettings(Global.CurrentAdmin, CurrentDomain);
            if (settings == null)
            {
                ResultFailure = DomainStrings.ErrorInvalidDomain;
                return;
            }
            txtDomainName.Text = CurrentDomain;
            if (lstIPs.Items.FindByValue(settings.serverIP) == null)
                lstIPs.Items.Add(settings.serverIP);
            lstIPs.SelectedValue = settings.serverIP;
            txtPortSMTP.Text = settings.smtpPort.ToString();
            txtPortPOP.Text = settings.popPort.ToString();
            txtPortIMAP.Text = settings.imapPort.ToString();
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            if (!ValidateSettings())
                return;

            string name = EditMode ? CurrentDomain : txtDomainName.Text.Trim();
            if (!EditMode)
            {
                try
                {
                    string path = txtDomainPath.Text.Trim();
                    RemoteWrapper.AddDomain(Global.CurrentAdmin, new DomainData(name, path.Length > 0 ? path : RemoteWrapper.GetDefaultDomainPath(Global.CurrentAdmin, name)));
                }
                catch (SystemLimitExceededException)
                {
                    ResultFailure = DomainStrings.ErrorLicenseLimit;
                    return;
                }
                catch (Exception x)
                {
                    ResultFailure = x.Message.ContainsInvariant("already exists") ? DomainStrings.ErrorDomainAlreadyExists : string.Format(DomainStrings.ErrorFailedToAddDomainX, HttpUtility.HtmlEncode(name));
                    return;
                }

                try
                {
                    UserData admin = new UserData { UserName = txtAdminUserName.Text.Trim(), Password = txtAdminPassword.Text };
                    admin.SecurityFlags.AuthType = ZallaLio.Config.AuthenticationType.ZallaLio;
                    RemoteWrapper.AddUser(Global.CurrentAdmin, name, admin);
                    RemoteWrapper.SetPrimaryDomainAdmin(Global.CurrentAdmin, name, admin.UserName);
                }
                catch (Exception)
                {
                    ResultFailure = DomainStrings.ErrorCannotCreateAdminUser;
                    return;
                }
            }

            try
            {
                DomainSettingsData settings = RemoteWrapper.GetDomainSettings(Global.CurrentAdmin, name);
                settings.serverIP = lstIPs.SelectedValue;
                settings.smtpPort = txtPortSMTP.IntegerValue ?? settings.smtpPort;
                settings.popPort = txtPortPOP.IntegerValue ?? settings.popPort;
                settings.imapPort = txtPortIMAP.IntegerValue ?? settings.imapPort;
                RemoteWrapper.SetDomainSettings(Global.CurrentAdmin, name, settings);
            }
            catch (Exception)
            {
                ResultFailure = DomainStrings.ErrorCannotBindToIP;
                return;
            }

            AdministrativeLog.Instance.Log(string.Format("Domain '{0}' {1} by '{2}'", name, EditMode ? "edited" : "added", Global.CurrentAdmin));
            ResultSuccess = GlobalStrings.SettingsSaved;
        }
    }
}
