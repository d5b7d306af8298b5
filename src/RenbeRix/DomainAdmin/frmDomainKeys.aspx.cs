/*
 * Lets a domain administrator manage DKIM mail signing for the current user's domain: switch
 * signing on, pick canonicalization, hash and header-field options, generate an RSA key pair, and
 * see the DNS TXT record name and value to publish. On first load, Page_Load fetches the domain
 * settings through the remote wrapper, fills the drop-downs, and binds the stored public key and
 * signing options; a domain without mail signing enabled is redirected away. Save and GenerateKey
 * each re-read the settings, change their own part and write the whole object back, so generating
 * a key does not store the on-screen signing options and saving leaves the stored keys untouched.
 * The DKIM checkbox enables or disables the second and third tabs.
 */
using System;
using System.Data;
using System.Linq;
using System.Security.Cryptography;
using ZallaLio.RemoteInterface;
using ZallaLio.RemoteInterface.DataClasses;
using EvbeDex.Common;
using EvbeDex.Web;
using EvbeDex.MailSigning;
using EvbeDex.Web.WebControls;

///<summary>
///RenbeRix Page
///</summary>
namespace RenbeRix.DomainAdmin
{
    ///<summary>
    ///frmDomainKeys class.
    ///</summary>
    public class frmDomainKeys : RenbeRix.HelperClasses.CustomPage
    {
        #region "Protected Controls"

        ///<summary>
        ///menuDomainKeys control.
        ///</summary>
        protected EvbeDex.Web.WebControls.MenuBar menuDomainKeys;

        ///<summary>
        ///btnSave control.
        ///</summary>
        protected EvbeDex.Web.WebControls.MenuItem btnSave;

        ///<summary>
        ///btnGenerate control.
        ///</summary>
        protected EvbeDex.Web.WebControls.MenuItem btnGenerate;

        ///<summary>
        ///btnTest control.
        ///</summary>
        protected EvbeDex.Web.WebControls.MenuItem btnTest;

        ///<summary>
        ///Update2 control.
        ///</summary>
        protected global::System.Web.UI.UpdatePanel Update2;

        ///<summary>
        ///TabStrip control.
        ///</summary>
        protected EvbeDex.HyperControls.HyperTabStrip TabStrip;

        ///<summary>
        ///Tab1 control.
        ///</summary>
        protected EvbeDex.HyperControls.HyperTabItem Tab1;

        ///<summary>
        ///Tab2 control.
        ///</summary>
        protected EvbeDex.HyperControls.HyperTabItem Tab2;

        ///<summary>
        ///Tab3 control.
        ///</summary>
        protected EvbeDex.HyperControls.HyperTabItem Tab3;

        ///<summary>
        ///UpdatePanel1 control.
        ///</summary>
        protected global::System.Web.UI.UpdatePanel UpdatePanel1;

        ///<summary>
        ///MP1 control.
        ///</summary>
        protected EvbeDex.HyperControls.HyperMultiPage MP1;

        ///<summary>
        ///OptionsTab control.
        ///</summary>
        protected EvbeDex.HyperControls.HyperPageView OptionsTab;

        ///<summary>
        ///chkDkimEnabled control.
        ///</summary>
        protected EvbeDex.HyperControls.CheckBoxSetting chkDkimEnabled;

        ///<summary>
        ///CertificateTab control.
        ///</summary>
        protected EvbeDex.HyperControls.HyperPageView CertificateTab;

        ///<summary>
        ///SettingsContainer1 control.
        ///</summary>
        protected EvbeDex.HyperControls.SettingsContainer SettingsContainer1;

        ///<summary>
        ///txtSelector control.
        ///</summary>
        protected EvbeDex.HyperControls.TextSetting txtSelector;

        ///<summary>
        ///lstKeySize control.
        ///</summary>
        protected EvbeDex.HyperControls.DropDownSetting lstKeySize;

        ///<summary>
        ///txtDnsName control.
        ///</summary>
        protected EvbeDex.HyperControls.TextSetting txtDnsName;

        ///<summary>
        ///txtDnsValue control.
        ///</summary>
        protected EvbeDex.HyperControls.MultiLineTextSetting txtDnsValue;

        ///<summary>
        ///DkimSigningTab control.
        ///</summary>
        protected EvbeDex.HyperControls.HyperPageView DkimSigningTab;

        ///<summary>
        ///SettingsContainer4 control.
        ///</summary>
        protected EvbeDex.HyperControls.SettingsContainer SettingsContainer4;

        ///<summary>
        ///lstCanonicalizationBody control.
        ///</summary>
        protected EvbeDex.HyperControls.DropDownSetting lstCanonicalizationBody;

        ///<summary>
        ///lstCanonicalizationHeader control.
        ///</summary>
        protected EvbeDex.HyperControls.DropDownSetting lstCanonicalizationHeader;

        ///<summary>
        ///lstHashAlgorithm control.
        ///</summary>
        protected EvbeDex.HyperControls.DropDownSetting lstHashAlgorithm;

        ///<summary>
        ///lstHeaderFields control.
        ///</summary>
        protected EvbeDex.HyperControls.DropDownSetting lstHeaderFields;

        ///<summary>
        ///SettingsContainer5 control.
        ///</summary>
        protected EvbeDex.HyperControls.SettingsContainer SettingsContainer5;

        ///<summary>
        ///txtHeaderFields control.
        ///</summary>
        protected EvbeDex.HyperControls.MultiLineTextSetting txtHeaderFields;

        #endregion

        #region "Eventhandlers"
        /// <summary>
        /// Handlers are attached here in code. The checkbox handler is hooked on the inner CheckBox
        /// control, so a postback carrying a change to it reaches UpdateTabStates.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            Load += Page_Load;
            btnSave.Click += btnSave_Click;
            btnGenerate.Click += btnGenerateKey_Click;
            btnTest.Click += btnTestDns_Click;

            chkDkimEnabled.CheckBox.CheckedChanged += chkDkimEnabled_CheckedChanged;

            base.OnInit(e);
        }

        ///<summary>
        ///The Page_Load event.
        ///</summary>
        protected void Page_Load(Object sender, System.EventArgs e)
        {
            // While impersonating, the title is the mail-signing text followed by the domain in
            // square brackets, so the admin can see which domain is being edited.
            Title = Global.IsImpersonating ? $"{HelperClasses.GlobalStrings.MailSigning} [{Global.CurrentUser.Domain}]" : HelperClasses.GlobalStrings.MailSigning;
            TabStrip.Options.TabChanged = "TabChanged";

            // Binding happens only on the first request; on postbacks the controls keep what the
            // user entered.
            if (!IsPostBack)
            {
                // Bind domain keys settings
                var dsd = HelperClasses.RemoteWrapper.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.Domain);

                // Response.Redirect with only a URL ends the response, so nothing below runs for a
                // domain without mail signing.
                if (!dsd.EnableMailSigning)
                    Response.Redirect($"{WebPath.VirtualAppPath}Main/{HelperClasses.UserInformation.UsersMailPage}");

                // The lists must be filled before SetPublicKeyFields and SetSigningValues select
                // values in them.
                InitializeKeySizes();
                InitializeCanonicalization();

                string publicKey = dsd.DomainKeysSettings.PublicKey.Trim();
                string selector = dsd.DomainKeysSettings.Selector.Trim();

                // An empty stored public key means no key has been generated yet, and the DNS name
                // and value fields stay blank.
                if (publicKey.Length > 0)
                {
                    // A stored key that cannot be parsed is ignored, leaving the DNS fields blank
                    // rather than failing the page. When it parses, the key size shown comes from
                    // the parsed key, not from the list default.
                    try
                    {
                        var rsa = PemHelper.GetPublicRsaKeyFromPem(publicKey);

                        if (rsa != null)
                            SetPublicKeyFields(publicKey, rsa.KeySize, selector);
                    }
                    catch { }
                }

                // Signing options are bound whether or not a key exists. UpdateTabStates must come
                // after this, so the tabs match the restored checkbox state.
                SetSigningValues(dsd);
                UpdateTabStates();
            }
        }

        /// <summary>
        /// Offers key sizes up to the global maximum. 512 is always listed, and each larger step up
        /// to 2048 is added only if the maximum reaches it. With a maximum of 1024 the list is 512,
        /// 768 and 1024, and 1024 is preselected.
        /// </summary>
        private void InitializeKeySizes()
        {
            var maxKeySize = HelperClasses.RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser).DkSettings.MaxKeySize;

            lstKeySize.Items.Add("512");

            if (maxKeySize >= 768)
                lstKeySize.Items.Add("768");

            if (maxKeySize >= 1024)
                lstKeySize.Items.Add("1024");

            if (maxKeySize >= 1536)
                lstKeySize.Items.Add("1536");

            if (maxKeySize >= 2048)
                lstKeySize.Items.Add("2048");

            // If selecting the maximum throws, for example when the maximum is not one of the
            // listed steps, the error is swallowed and the current selection stays.
            try { lstKeySize.SelectedValue = maxKeySize.ToString(); }
            catch { }
        }

        /// <summary>
        /// Each item pairs a localized display text with a fixed lowercase value. Save stores that
        /// value and SetSigningValues matches against it, so changing a value would stop stored
        /// settings from being shown.
        /// </summary>
        private void InitializeCanonicalization()
        {
            lstCanonicalizationBody.Items.Add(HelperClasses.Strings.DomainAdmin.frmDomainKeys.relaxed, "relaxed");
            lstCanonicalizationBody.Items.Add(HelperClasses.Strings.DomainAdmin.frmDomainKeys.simple, "simple");
            lstCanonicalizationHeader.Items.Add(HelperClasses.Strings.DomainAdmin.frmDomainKeys.relaxed, "relaxed");
            lstCanonicalizationHeader.Items.Add(HelperClasses.Strings.DomainAdmin.frmDomainKeys.simple, "simple");
            lstHashAlgorithm.Items.Add(HelperClasses.Strings.DomainAdmin.frmDomainKeys.SHA1, "sha1");
            lstHashAlgorithm.Items.Add(HelperClasses.Strings.DomainAdmin.frmDomainKeys.SHA256, "sha256");
            lstHeaderFields.Items.Add(HelperClasses.Strings.DomainAdmin.frmDomainKeys.HeaderSigning_AllFields, "all");
            lstHeaderFields.Items.Add(HelperClasses.Strings.DomainAdmin.frmDomainKeys.HeaderSigning_AllNonRepeatableFields, "allnonrepeatable");
            lstHeaderFields.Items.Add(HelperClasses.Strings.DomainAdmin.frmDomainKeys.HeaderSigning_AllFieldsSpecified, "specified");
            lstHeaderFields.Items.Add(HelperClasses.Strings.DomainAdmin.frmDomainKeys.HeaderSigning_AllFieldsExceptSpecified, "allnotspecified");
        }

        /// <summary>
        /// Restores the checkbox, the four option lists, the selector and the header list from the
        /// stored settings. Header fields are shown one per line, without entries that have no
        /// value, which is the format GetSpecifiedHeaders parses back.
        /// </summary>
        private void SetSigningValues(DomainSettingsData dsd)
        {
            chkDkimEnabled.Checked = dsd.EnableDkimSigningDomainAdmin;
            SetListValue(lstCanonicalizationBody.DropDownList, dsd.DomainKeysSettings.DkimCanonicalizationAlgorithmBody);
            SetListValue(lstCanonicalizationHeader.DropDownList, dsd.DomainKeysSettings.DkimCanonicalizationAlgorithmHeader);
            SetListValue(lstHashAlgorithm.DropDownList, dsd.DomainKeysSettings.DkimHashAlgorithm);
            SetListValue(lstHeaderFields.DropDownList, dsd.DomainKeysSettings.DkimHeaderFieldOption);
            txtSelector.Text = dsd.DomainKeysSettings.Selector;
            txtHeaderFields.Text = string.Join("\r\n", dsd.DomainKeysSettings.DkimHeaderFields.Where(headerFieldStr => headerFieldStr.HasValue()));
        }

        ///<summary>
        ///The btnSave_Click event.
        ///</summary>
        protected void btnSave_Click(object sender, EventArgs e)
        {
            // Nothing is sent to the server when ValidateSettings returns false.
            if (!ValidateSettings())
                return;

            Save();
            ResultSuccess = HelperClasses.GlobalStrings.SettingsSaved;
        }

        protected void btnGenerateKey_Click(object sender, EventArgs e)
        {
            if (!ValidateSettings())
                return;

            // Generation stores the new keys at once. Apart from the selector, other unsaved edits
            // on the page are not stored by this path.
            GenerateKey();
        }

        private void btnTestDns_Click(object sender, EventArgs e)
        {
            try
            {
                // Tests against the selector and record value currently on screen, not the stored
                // ones. A false result and an exception both show the same failure message.
                bool success = HelperClasses.RemoteWrapper.TestDomainKeyDns(Global.CurrentUser, Global.CurrentUser.Domain, txtSelector.Text.Trim(), txtDnsValue.Text.Trim());

                if (success)
                    ResultSuccess = HelperClasses.Strings.DomainAdmin.frmDomainKeys.DnsTestSucceeded;
                else
                    ResultFailure = HelperClasses.Strings.DomainAdmin.frmDomainKeys.DNSTestFailed;
            }
            catch
            {
                ResultFailure = HelperClasses.Strings.DomainAdmin.frmDomainKeys.DNSTestFailed;
            }
        }
        #endregion

        #region "Methods"

        private void chkDkimEnabled_CheckedChanged(object sender, EventArgs e)
        {
            UpdateTabStates();
        }

        /// <summary>
        /// Tab indexes are zero-based, so the first tab is never changed here, while the second and
        /// third follow the checkbox.
        /// </summary>
        private void UpdateTabStates()
        {
            TabStrip.Tabs[1].Enabled = chkDkimEnabled.Checked;
            TabStrip.Tabs[2].Enabled = chkDkimEnabled.Checked;
        }

        /// <summary>
        /// Reads the settings fresh from the server and overwrites only the signing options,
        /// selector and DKIM flag, so the stored key pair is kept. If mail signing was turned off
        /// for the domain after the page loaded, nothing is written.
        /// </summary>
        private void Save()
        {
            var dsd = HelperClasses.RemoteWrapper.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.Domain);

            if (!dsd.EnableMailSigning)
                return;

            dsd.DomainKeysSettings.Selector = txtSelector.Text;
            dsd.DomainKeysSettings.DkimCanonicalizationAlgorithmBody = lstCanonicalizationBody.SelectedValue;
            dsd.DomainKeysSettings.DkimCanonicalizationAlgorithmHeader = lstCanonicalizationHeader.SelectedValue;
            dsd.DomainKeysSettings.DkimHashAlgorithm = lstHashAlgorithm.SelectedValue;
            dsd.DomainKeysSettings.DkimHeaderFieldOption = lstHeaderFields.SelectedValue;
            dsd.DomainKeysSettings.DkimHeaderFields = GetSpecifiedHeaders();
            dsd.EnableDkimSigningDomainAdmin = chkDkimEnabled.Checked;

            // The DNS name is rebuilt only when a name is already shown, so a changed selector
            // appears on screen. For selector s1 the name is s1._domainKey. followed by the
            // domain; with an empty selector it starts at _domainKey.
            if (txtDnsName.Text.Length > 0)
            {
                string selector = txtSelector.Text.Trim();
                string dotSelector = (selector.Length > 0 ? ($"{selector}.") : "");
                txtDnsName.Text = $"{dotSelector}_domainKey.{Global.CurrentUser.Domain}";
            }

            HelperClasses.RemoteWrapper.SetDomainSettings(Global.CurrentUser, Global.CurrentUser.Domain, dsd);
        }

        /// <summary>
        /// Turns the multi-line header box into the stored header list. Splitting on newline and
        /// then trimming also strips the carriage return of Windows line ends. For the lines From,
        /// a blank line, X Tag and Subject, only From and Subject remain: the blank line trims to
        /// nothing, and X Tag contains a space.
        /// </summary>
        private string[] GetSpecifiedHeaders()
        {
            /* The following characters are not allowed within the header field names which are specified.
                * This function only returns non-empty, trimmed header names that contain none of them.
            */
            char[] charactersNotAllowed = { ' ', '\t', ';', ':' };
            return txtHeaderFields.Text.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).Select(p => p.Trim()).Where(p => p.HasValue() && p.IndexOfAny(charactersNotAllowed) == -1).ToArray();
        }

        /// <summary>
        /// Generates a Public/Private key pair, stores it and updates the fields.  No save needed.
        /// </summary>
        private void GenerateKey()
        {
            // The size is one of the numeric values that InitializeKeySizes put in the list.
            int keySize = int.Parse(lstKeySize.SelectedValue);
            // UseMachineKeyStore places the key container in the machine store instead of the user
            // profile of the process identity.
            var cspParams = new CspParameters { Flags = CspProviderFlags.UseMachineKeyStore };

            // A new key pair of the chosen size is created on each click, and both halves are
            // exported as PEM text before anything is stored.
            var rsa = new RSACryptoServiceProvider(keySize, cspParams);
            string privateKey = PemHelper.GetPemFromPrivateRsaKey(rsa);
            string publicKey = PemHelper.GetPemFromPublicRsaKey(rsa);

            // Settings are fetched after generation. If mail signing is off for the domain, the
            // new key is dropped and the screen is left unchanged.
            var dsd = HelperClasses.RemoteWrapper.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.Domain);

            if (!dsd.EnableMailSigning)
                return;

            var selector = txtSelector.Text.Trim();

            // Selector and both keys go to the server in one SetDomainSettings call, so the stored
            // public key, private key and selector belong together.
            dsd.DomainKeysSettings.Selector = selector;
            dsd.DomainKeysSettings.PrivateKey = privateKey;
            dsd.DomainKeysSettings.PublicKey = publicKey;

            HelperClasses.RemoteWrapper.SetDomainSettings(Global.CurrentUser, Global.CurrentUser.Domain, dsd);

            // Now that it is saved, lets set it in the fields.
            SetPublicKeyFields(publicKey, keySize, selector);
        }

        /// <summary>
        /// Shows the DNS TXT record to publish: the name is the selector, ._domainKey. and the
        /// domain, and the value is p= followed by the PEM public key text. It also selects the key
        /// size in the list; a size that is not offered is skipped by the swallowed exception.
        /// </summary>
        private void SetPublicKeyFields(string publicKey, int keySize, string selector)
        {
            string dotSelector = (selector.Length > 0 ? ($"{selector}.") : "");
            string dnsKey = $"{dotSelector}_domainKey.{Global.CurrentUser.Domain}";

            txtDnsName.Text = dnsKey;
            txtDnsValue.Text = $"p={publicKey}";

            try { lstKeySize.SelectedValue = keySize.ToString(); }
            catch { }
        }
        #endregion

    }
}
