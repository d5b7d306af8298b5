/*
 * Edits one IP binding port (its protocol, encryption, port, name, certificate and description) in
 * a popup and writes it back through RemoteWrapper. On first load the dropdowns are filled, and
 * the form either loads the port whose UID is in the "edit" query string or gets defaults for a
 * new SMTP port. Changing protocol or encryption toggles which fields are visible and refills the
 * name and port defaults. Saving validates the form and runs the certificate check. It then
 * updates the port or appends it to the cached binding manager, sends the whole manager back, logs
 * the change and closes the popup. A client script shows the certificate password field only while
 * the certificate path contains ".pfx".
 */
using System;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using ZallaLio.Config.Bindings;
using EvbeDex.HyperControls;
using EvbeDex.Common.Logging;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Logs;

namespace RenbeRix.SystemAdmin
{
    public class frmBindingPort : CustomPage
    {
        /// <summary>
        /// Filled lazily by BindManager; ASP.NET makes a new page instance for each request, so the
        /// binding info is fetched at most once per request.
        /// </summary>
        private IPBindingManager _bindManager;

        protected System.Web.UI.UpdatePanel UpdatePanel2;
        protected EvbeDex.Web.Controls.ButtonBarIcon btnVerify;
        protected EvbeDex.Web.Controls.ButtonBarIcon btnCancel;
        protected EvbeDex.Web.Controls.ButtonBarIcon btnSave;
        protected System.Web.UI.UpdatePanel UpdatePanel1;
        protected EvbeDex.HyperControls.SettingsContainer scIP;
        protected EvbeDex.HyperControls.DropDownSetting ddProtocol;
        protected EvbeDex.HyperControls.DropDownSetting ddEncryption;
        protected EvbeDex.HyperControls.TextSetting txtName;
        protected EvbeDex.HyperControls.NumberSetting txtPort;
        protected EvbeDex.HyperControls.TextSetting txtCertificate;
        protected EvbeDex.HyperControls.PasswordSetting txtCertPass;
        protected EvbeDex.HyperControls.TextSetting txtDescription;

        /// <summary>
        /// UID of the port being edited, taken from the "edit" query string, or empty when that is
        /// absent. An empty value means a new port on first load. On save it is matched against
        /// existing UIDs, so a UID with no match creates a new port.
        /// </summary>
        private string CurrentUID
        {
            get { return Request.QueryString["edit"] ?? ""; }
        }

        /// <summary>
        /// Fetches the binding info for the current admin on first access. btnSave_Click changes
        /// this object's BindingPorts list in place and then sends this same object back with
        /// SetBindingInfo.
        /// </summary>
        private IPBindingManager BindManager
        {
            get
            {
                if (_bindManager == null)
                    _bindManager = RemoteWrapper.GetBindingInfo(Global.CurrentAdmin);
                return _bindManager;
            }
        }
        #region Page Events
        /// <summary>
        /// Handlers are attached on every request, before postback events are raised, so control
        /// events on a postback reach them. frmBinding_Load is attached to Load, so it runs inside
        /// base.OnLoad, before the script below is registered.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            ddEncryption.SelectedIndexChanged += ddEncryption_SelectedIndexChanged;
            ddProtocol.SelectedIndexChanged += ddProtocol_SelectedIndexChanged;
            btnSave.Click += btnSave_Click;
            btnVerify.Click += btnVerify_Click;
            Load += frmBinding_Load;
            base.OnInit(e);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            Title = GlobalStrings.Port;
            // Registered on every load, partial postbacks included. keypress_cb runs once at
            // startup and then on every key press. setTimeout with 0 delays the check until the
            // key has changed the field's value. The password field shows only when ".pfx" appears
            // after at least two characters: "c:\cert.pfx" shows it, while "a.pfx" (index 1) and
            // "cert.cer" hide it.
            ScriptManager.RegisterStartupScript(this, GetType(), "keystuff",
                string.Format(
                    @"
            $(document).keydown(keypress_cb);
            keypress_cb();

        function keypress_cb(evt) {{
            setTimeout(function () {{
                if ($('#{0}').val().toLowerCase().indexOf('.pfx') > 1)
                    $('#{1}').show();
                else
                    $('#{1}').hide();
            }}, 0);
        }}",
                    txtCertificate.colSetting.Controls[0].ClientID, txtCertPass.ClientID), true);
        } 
        #endregion
        #region GUI Events
        /// <summary>
        /// Checks the entered certificate path and password on the server and reports the result
        /// through ResultFailure or ResultSuccess. It does nothing when encryption is None, and
        /// btnSave_Click relies on that to skip the check for unencrypted ports. A result other
        /// than the three cases handled sets neither message.
        /// </summary>
        private void btnVerify_Click(object sender, EventArgs e)
        {
            var ssl = ddEncryption.SelectedValue == "SSL";
            var tls = ddEncryption.SelectedValue == "TLS";

            if (!(ssl || tls))
                return;

            var result = RemoteWrapper.VerifyCertificate(Global.CurrentAdmin, txtCertificate.Text, txtCertPass.Text);
            ScriptManager.RegisterStartupScript(this, GetType(), "resize", "resizeWin();", true);
            switch (result)
            {
                case CertificateTestResult.FileNotFound:
                    ResultFailure = GlobalStrings.FileNotFound;
                    break;
                case CertificateTestResult.NotValid:
                    // A failing .pfx file gets its own message, chosen by the path's extension,
                    // for example "cert.pfx" versus "cert.pem".
                    if (Path.GetExtension(txtCertificate.Text).ContainsInvariant(".pfx"))
                        ResultFailure = GlobalStrings.InvalidCertificatePFX;
                    else
                        ResultFailure = GlobalStrings.InvalidCertificate;
                    break;
                case CertificateTestResult.Passed:
                    ResultSuccess = GlobalStrings.TestWasSuccessful;
                    break;
            }
        }

        /// <summary>
        /// Overwrites the name and port fields with defaults for the selected protocol and
        /// encryption. Only SSL switches to the SSL port, and TLS keeps the plain port: SMTP with
        /// SSL gives 465 and GlobalStrings.SMTP plus " SSL", while SMTP with TLS gives 25 plus "
        /// TLS". The LDAP and XMPP ports ignore encryption, and the XMPP name never gets a suffix.
        /// An unknown protocol leaves both fields as they were.
        /// </summary>
        private void SetNameAndPort()
        {
            bool ssl = ddEncryption.SelectedValue == "SSL";
            bool tls = ddEncryption.SelectedValue == "TLS";

            string extra = ssl ? " SSL" : "";

            if (tls) extra = " TLS";

            switch (ddProtocol.SelectedValue)
            {
                case "SubmissionPort":
                    txtPort.Text = ssl ? "465" : "587";
                    txtName.Text = GlobalStrings.SubmissionPort + extra;
                    break;
                case "SMTP":
                    txtPort.Text = ssl ? "465" : "25";
                    txtName.Text = GlobalStrings.SMTP + extra;
                    break;
                case "IMAP":
                    txtPort.Text = ssl ? "993" : "143";
                    txtName.Text = GlobalStrings.IMAP + extra;
                    break;
                case "POP":
                    txtPort.Text = ssl ? "995" : "110";
                    txtName.Text = GlobalStrings.POP + extra;
                    break;
                case "LDAP":
                    txtPort.Text = "389";
                    txtName.Text = GlobalStrings.LDAP + extra;
                    break;
                case "XMPP":
                    txtPort.Text = "5222";
                    txtName.Text = GlobalStrings.XMPP;
                    break;
            }
        }

        /// <summary>
        /// Visibility is set first because, for LDAP, it clears the encryption value that
        /// SetNameAndPort then reads, so the LDAP name gets no suffix.
        /// </summary>
        private void ddProtocol_SelectedIndexChanged(object sender, EventArgs e)
        {
            HideOrShowEncryption();
            SetNameAndPort();
            ScriptManager.RegisterStartupScript(this, GetType(), "resize", "resizeWin();", true);
        }

        /// <summary>
        /// LDAP is the only protocol without encryption. Hiding the list also clears its selected
        /// value, so a value chosen earlier is not saved.
        /// </summary>
        private void HideOrShowEncryption()
        {
            switch (ddProtocol.SelectedValue)
            {
                case "SubmissionPort":
                case "SMTP":
                case "IMAP":
                case "POP":
                case "XMPP":
                    ddEncryption.Visible = true;
                    break;
                // Setting SelectedValue in code does not raise SelectedIndexChanged, so the
                // certificate field and verify button are hidden here directly.
                default:
                    ddEncryption.Visible = false;
                    ddEncryption.SelectedValue = "";
                    txtCertificate.Visible = false;
                    btnVerify.Visible = false;
                    break;
            }
        }

        /// <summary>
        /// Runs on a real change and from SetupNewBinding. It updates certificate visibility and
        /// then the name and port defaults for the new encryption.
        /// </summary>
        private void ddEncryption_SelectedIndexChanged(object sender, EventArgs e)
        {
            HideOrShowCertificate();
            SetNameAndPort();
            ScriptManager.RegisterStartupScript(this, GetType(), "resize", "resizeWin();", true);
        }

        /// <summary>
        /// The certificate path and verify button show only for SSL or TLS. For None the password
        /// field is hidden by script too, because its visibility is driven on the client rather
        /// than by server Visible.
        /// </summary>
        private void HideOrShowCertificate()
        {
            switch (ddEncryption.SelectedValue)
            {
                case "TLS":
                case "SSL":
                    txtCertificate.Visible = true;
                    btnVerify.Visible = true;
                    break;
                default:
                    txtCertificate.Visible = false;
                    btnVerify.Visible = false;
                    ScriptManager.RegisterStartupScript(this, GetType(), "keystuff",
                        string.Format("$('#{0}').hide();", txtCertPass.ClientID), true);
                    break;
            }
        }

        /// <summary>
        /// The save stops if ValidateSettingsAndResize fails or if the certificate check through
        /// btnVerify_Click leaves a failure message. Unencrypted ports skip that check. When no
        /// port matches the UID, a new IPBindingPort is appended to the cached list before its
        /// fields are set, so the list sent back includes it.
        /// </summary>
        private void btnSave_Click(object sender, EventArgs e)
        {
            if (!ValidateSettingsAndResize())
                return;

            btnVerify_Click(null, null);
            if (ResultFailure.HasValue())
                return;

            bool isNew = false;
            var bindingPort = BindManager.BindingPorts.FirstOrDefault(b => b.UID == CurrentUID);

            if (bindingPort == null)
            {
                isNew = true;
                bindingPort = new IPBindingPort();
                BindManager.BindingPorts.Add(bindingPort);
            }

            bindingPort.Name = txtName.Text;
            bindingPort.CertificatePath = txtCertificate.Text;
            bindingPort.Description = txtDescription.Text;
            bindingPort.IsSSL = ddEncryption.SelectedValue == "SSL";
            bindingPort.IsTls = ddEncryption.SelectedValue == "TLS";
            bindingPort.Password = txtCertPass.Text;
            // A port that does not parse, such as "abc" or an empty field, makes TryParse leave 0,
            // and the port is saved as 0.
            int port;

            int.TryParse(txtPort.Text, out port);
            bindingPort.Port = port;

            // Protocol values come from CreateDropDowns; any other value leaves Type unchanged.
            switch (ddProtocol.SelectedValue)
            {
                case "SMTP":
                    bindingPort.Type = IPBindingType.SMTP;
                    break;
                case "IMAP":
                    bindingPort.Type = IPBindingType.IMAP;
                    break;
                case "POP":
                    bindingPort.Type = IPBindingType.POP;
                    break;
                case "LDAP":
                    bindingPort.Type = IPBindingType.LDAP;
                    break;
                case "XMPP":
                    bindingPort.Type = IPBindingType.XMPP;
                    break;
                case "SubmissionPort":
                    bindingPort.Type = IPBindingType.SubmissionPort;
                    break;
            }

            // The whole manager, with every port, is sent back in one call. Logging and closing
            // the popup happen only after the call returns, with adds logged at Information and
            // edits at Verbose.
            RemoteWrapper.SetBindingInfo(Global.CurrentAdmin, BindManager);
            if (isNew)
                AdministrativeLog.Instance.Log(string.Format("IP Binding port added by '{0}'", Global.CurrentAdmin),
                    LogLevels.Information);
            else
                AdministrativeLog.Instance.Log(string.Format("IP Binding port edited by '{0}'", Global.CurrentAdmin),
                    LogLevels.Verbose);

            ScriptManager.RegisterStartupScript(this, GetType(), "closeWindow", "ClosePopup();", true);
        }

        /// <summary>
        /// Dropdowns and field values are set only on the first request, so postbacks keep what the
        /// user changed. ShowGridFooter is set on every request.
        /// </summary>
        private void frmBinding_Load(object sender, EventArgs e)
        {
            ShowGridFooter = false;
            if (!IsPostBack)
            {
                CreateDropDowns();
                if (CurrentUID.HasValue())
                    LoadBinding();
                else
                    SetupNewBinding();
            }
        }

        /// <summary>
        /// The values "SSL", "TLS", "IMAP" and so on are what the handlers and the save compare
        /// against. The None item's empty value is what they treat as no encryption.
        /// </summary>
        private void CreateDropDowns()
        {
            ddEncryption.Items.Clear();
            ddEncryption.Items.Add(GlobalStrings.None, "");
            ddEncryption.Items.Add(GlobalStrings.SSL, "SSL");
            ddEncryption.Items.Add(GlobalStrings.TLS, "TLS");

            ddProtocol.Items.Clear();
            ddProtocol.Items.Add(GlobalStrings.IMAP, "IMAP");
            ddProtocol.Items.Add(GlobalStrings.LDAP, "LDAP");
            ddProtocol.Items.Add(GlobalStrings.POP, "POP");
            ddProtocol.Items.Add(GlobalStrings.SMTP, "SMTP");
            ddProtocol.Items.Add(GlobalStrings.XMPP, "XMPP");
            ddProtocol.Items.Add(GlobalStrings.SubmissionPort, "SubmissionPort");
        }

        /// <summary>
        /// Defaults for a new port are SMTP with no encryption. Calling both handlers directly runs
        /// the same path as a user change, leaving encryption visible, the certificate hidden, port
        /// 25 and the SMTP name.
        /// </summary>
        private void SetupNewBinding()
        {
            ddProtocol.SelectedValue = "SMTP";
            ddProtocol_SelectedIndexChanged(null, null);
            ddEncryption_SelectedIndexChanged(null, null);
        }

        /// <summary>
        /// Fills the form from the stored port with the given UID, or falls back to new-port
        /// defaults when no port has it. The stored name and port are kept because SetNameAndPort
        /// is not called. If both IsSSL and IsTls are set, TLS wins because it is applied second.
        /// </summary>
        private void LoadBinding()
        {
            var binding = BindManager.BindingPorts.FirstOrDefault(b => b.UID == CurrentUID);
            if (binding == null)
            {
                SetupNewBinding();
                return;
            }
                

            txtName.Text = binding.Name;
            txtPort.Text = binding.Port + "";
            txtCertificate.Text = binding.CertificatePath;
            txtDescription.Text = binding.Description;
            txtCertPass.Text = binding.Password;

            if (binding.IsSSL)
                ddEncryption.SelectedValue = "SSL";
            if (binding.IsTls)
                ddEncryption.SelectedValue = "TLS";

            switch (binding.Type)
            {
                case IPBindingType.IMAP:
                    ddProtocol.SelectedValue = "IMAP";
                    break;
                case IPBindingType.POP:
                    ddProtocol.SelectedValue = "POP";
                    break;
                case IPBindingType.SMTP:
                    ddProtocol.SelectedValue = "SMTP";
                    break;
                case IPBindingType.LDAP:
                    ddProtocol.SelectedValue = "LDAP";
                    break;
                case IPBindingType.XMPP:
                    ddProtocol.SelectedValue = "XMPP";
                    break;
                case IPBindingType.SubmissionPort:
                    ddProtocol.SelectedValue = "SubmissionPort";
                    break;
            }
            // For an LDAP port this leaves the encryption list hidden and cleared, with the
            // certificate field and verify button hidden.
            HideOrShowCertificate();
            HideOrShowEncryption();
        } 
        #endregion
    }
}
