/*
 * Shows and saves signature settings at user or domain level, chosen by the level query value,
 * together with a grid of the signatures that exist at that level. Each request rebuilds a
 * dropdown row in OnInit for every domain alias and, at user level, for every enabled SMTP
 * account, so posted selections land back in them on postback. Only on first load are stored
 * settings and mappings copied into those rows. Remote data is fetched lazily into per-request
 * fields that the row builders, value setters and savers share. Saving turns each row's selection
 * back into SignatureMap entries or SMTP account settings, and deleting signatures strips their
 * options from every row before saving again.
 */
namespace RenbeRix.Main
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Web;
    using ZallaLio.Config;
    using ZallaLio.Config.Signatures;
    using ZallaLio.Config.SMTP;
    using ZallaLio.RemoteInterface.DataClasses;
    using RenbeRix.HelperClasses;
    using RenbeRix.HelperClasses.Logs;
    using EvbeDex.Common.Logging;
    using EvbeDex.Common.Text;
    using EvbeDex.HyperControls;
    using EvbeDex.Web.Utilities;
    using EvbeDex.Web.WebControls;
    using ZallaLio.Config.SmtpAccount;

    /// <summary>
    /// Page for Signatures
    /// </summary>
    public partial class frmSignatures : CustomPage
    {
        #region Session/State Variables

        /// <summary>
        /// The Sort String For the Grid Names
        /// </summary>
        public string SortString
        {
            get
            {
                // Kept in session so the grid's sort survives across requests; "name asc" is used
                // until the grid reports a sort change.
                return (string)(Session["SignaturesSortString"] ?? "name asc");
            }
            set
            {
                Session["SignaturesSortString"] = value;
            }
        }

        #endregion

        #region Page Variables

        /// <summary>
        /// Page variables
        /// </summary>
        string signatureRowIdPrefixStr_DA = "hcSignatures_DA_";
        /// <summary>
        /// Row ID prefixes tell the row kinds apart: the DA prefix marks domain alias rows and the
        /// SA prefix marks SMTP account rows. Each is followed by the encoded alias name or account
        /// guid, and the ID is later parsed back to find the alias or account a row belongs to.
        /// </summary>
        string signatureRowIdPrefixStr_SA = "hcSignatures_SA_";
        /// <summary>
        /// Cached on first read. The page object is created per request, so this and the other lazy
        /// fields below last for a single request.
        /// </summary>
        private bool? _isDomainLevel = null;
        private bool IsDomainLevel
        {
            get
            {
                if (!_isDomainLevel.HasValue)
                {
                    // Only an exact "domain" value selects domain level; a missing, empty or
                    // differently cased value means user level.
                    _isDomainLevel = (Request.QueryString["level"] ?? "") == "domain";
                }
                return _isDomainLevel.Value;
            }
        }

        private bool IsUserLevel
        {
            get
            {
                return !IsDomainLevel;
            }
        }

        /// <summary>
        /// Each cached field below is filled by one remote call on first use and reused for the
        /// rest of the request, so the row builders in OnInit and the later load and save steps
        /// read the same data.
        /// </summary>
        private DomainAliasData[] _domainAliases = null;
        private DomainAliasData[] DomainAliases
        {
            get
            {
                if (_domainAliases == null)
                {
                    _domainAliases = RemoteWrapper.GetDomainAliases(Global.CurrentUser, Global.CurrentUser.Domain);
                }
                return _domainAliases;
            }
        }

        private SignatureConfig[] _domainSignatures = null;
        private SignatureConfig[] DomainSignatures
        {
            get
            {
                if (_domainSignatures == null)
                {
                    _domainSignatures = RemoteWrapper.GetDomainSignatures(Global.CurrentUser, Global.CurrentUser.Domain);
                }
                return _domainSignatures;
            }
        }

        private SignatureConfig[] _userSignatures = null;
        private SignatureConfig[] UserSignatures
        {
            get
            {
                if (_userSignatures == null)
                {
                    _userSignatures = RemoteWrapper.GetUsersSignatures(Global.CurrentUser, Global.CurrentUser.EmailAddress);
                }
                return _userSignatures;
            }
        }

        private SignatureMap[] _domainSignatureMappings = null;
        private SignatureMap[] DomainSignatureMappings
        {
            get
            {
                if (_domainSignatureMappings == null)
                {
                    _domainSignatureMappings = RemoteWrapper.GetDomainSignatureMappings(Global.CurrentUser, Global.CurrentUser.Domain);
                }
                return _domainSignatureMappings;
            }
        }

        private SignatureMap[] _userSignatureMappings = null;
        private SignatureMap[] UserSignatureMappings
        {
            get
            {
                if (_userSignatureMappings == null)
                {
                    _userSignatureMappings = RemoteWrapper.GetUserSignatureMappings(Global.CurrentUser, Global.CurrentUser.EmailAddress);
                }
                return _userSignatureMappings;
            }
        }

        private DomainSettingsData _domainSettings = null;
        private DomainSettingsData DomainSettings
        {
            get
            {
                if (_domainSettings == null)
                {
                    _domainSettings = RemoteWrapper.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.Domain);
                }
                return _domainSettings;
            }
        }

        private UserMailSettingsData _userMailSettings = null;
        private UserMailSettingsData UserMailSettings
        {
            get
            {
                if (_userMailSettings == null)
                {
                    _userMailSettings = RemoteWrapper.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);
                }
                return _userMailSettings;
            }
        }

        private SmtpAccountConfig[] _smtpAccounts = null;
        private SmtpAccountConfig[] SmtpAccounts
        {
            get
            {
                if (_smtpAccounts == null)
                {
                    // If either the user or the domain has SMTP accounts turned off, an empty
                    // array is cached and no remote call is made, so no SMTP account rows get
                    // built.
                    if (!Global.CurrentUser.EnableSmtpAccounts || !DomainSettings.EnableSmtpAccounts)
                    {
                        _smtpAccounts = new SmtpAccountConfig[0];
                    }
                    else
                    {
                        _smtpAccounts = RemoteWrapper.GetUsersSmtpAccounts(Global.CurrentUser, Global.CurrentUser.EmailAddress);
                    }
                }

                return _smtpAccounts;
            }
        }
        #endregion

        /// <summary>
        /// See base.OnInit()
        /// </summary>
        /// <param name="e">See base.OnInit()</param>
        protected override void OnInit(EventArgs e)
        {
            // Handlers are wired before base.OnInit so they are in place for the rest of the
            // lifecycle.
            grdSignatures.RegenerateGrid += new HyperGrid.RegenerateGridEventHandler(grdSignatures_RegenerateGrid);
            grdSignatures.SortChanged += new HyperGrid.SortChangedEventHandler(grdSignatures_SortChanged);
            btnDelete.Click += new EventHandler(btnDelete_Click);
            btnSave.Click += new EventHandler(btnSave_Click);
            lnkRefresh.Click += new EventHandler(lnkRefresh_Click);
            this.Load += new EventHandler(Page_Load);
            base.OnInit(e);

            // The dynamic rows have to be created here, in Init and on every request including
            // postbacks, so they exist before view state and posted values are loaded. Rows added
            // after that would lose the user's selections, and the save and delete handlers would
            // find no rows to read.
            WriteDynamicSignatureFields();
        }

        #region Page Load

        /// <summary>
        /// Handles the Page_Load event
        /// </summary>
        protected void Page_Load(object sender, System.EventArgs e)
        {
            Title = GlobalStrings.Signatures;
            TabStrip.Options.TabChanged = "TabChanged";

            // Domain level is only open to domain admins or an impersonating session; anyone else
            // is sent to the logout page.
            if (IsDomainLevel && !Global.CurrentUser.SecurityFlags.IsDomainAdmin && !Global.IsImpersonating)
            {
                Response.Redirect(string.Format("{0}Logout.aspx", VPath));
                return;
            }

            contextMenuSignatures.CreateContext(grdSignatures, null, btnEdit, btnDelete);

            // Only on the first GET are stored values pushed into the rows; on postback the rows
            // keep what the user posted.
            if (!IsPostBack)
            {
                // The add button opens the single-signature editor in a window and passes the
                // current level through, so the new signature is created at the same level.
                // UpdateGrid is handed to SpawnHyperWindow along with the URL.
                btnAdd.ClientSideCommand = string.Format("SpawnHyperWindow('{1}Main/frmSignature.aspx?level={0}',625,485,UpdateGrid);"
                                                        , IsDomainLevel ? "domain" : "user"
                                                        , EvbeDex.Web.WebPath.VirtualAppPath);

                // Hide relevant settings container
                if (IsDomainLevel)
                {
                    // Only the container for the current level stays visible; its rows were
                    // already built in OnInit.
                    scUserSignatures.Visible = false;
                }
                else
                {
                    scDomainSignatures.Visible = false;
                }

                SetSignatureValues();
                GenerateGrid();
                SelectTab(Request.QueryString["tab"] ?? "");
            }

        }
        #endregion

        /// <summary>
        /// Rebuilds only the grid; the dropdown rows and their selections are left as they are.
        /// </summary>
        private void lnkRefresh_Click(object sender, EventArgs e)
        {
            GenerateGrid();
        }

        #region Dynamic Controls

        private void WriteDynamicSignatureFields()
        {
            if (IsDomainLevel)
            {
                WriteDomainDynamicSignatureFields();
            }
            else
            {
                WriteUserDynamicSignatureFields();
            }
        }

        /// <summary>
        /// Fills the user's primary signature list with "none", "domain" and one entry per user
        /// signature. A signature named "--primary--" is shown under the localized primary name,
        /// but its guid is still what gets stored.
        /// </summary>
        private void WriteUserDynamicSignatureFields()
        {
            lstUserPrimarySignature.LabelText = HttpUtility.HtmlEncode(Global.CurrentUser.EmailAddress);
            lstUserPrimarySignature.DropDownList.Items.Clear();
            lstUserPrimarySignature.DropDownList.Items.Add(new System.Web.UI.WebControls.ListItem(GlobalStrings.None, "none"));
            lstUserPrimarySignature.Items.Add(new System.Web.UI.WebControls.ListItem(GlobalStrings.UseDomainSignatureSetting, "domain"));
            foreach (SignatureConfig signature in UserSignatures)
            {
                string signatureName = signature.name.EqualsInvariant("--primary--") ? GlobalStrings.PrimarySignature : signature.name;
                lstUserPrimarySignature.DropDownList.Items.Add(new System.Web.UI.WebControls.ListItem(HttpUtility.HtmlEncode(signatureName), signature.guid));
            }

            // When the domain forbids overriding the primary signature, a "domainlocked" item is
            // added and chosen and the list is made read-only. Later steps skip the list's load
            // and save in that case.
            if (!DomainSettings.AllowUsersToOverridePrimarySignature)
            {
                lstUserPrimarySignature.DropDownList.Items.Add(new System.Web.UI.WebControls.ListItem(GlobalStrings.SignatureOptions_Locked, "domainlocked"));
                lstUserPrimarySignature.ReadOnly = true;
                try
                {
                    lstUserPrimarySignature.SelectedValue = "domainlocked";
                }
                catch { } // Its OK. The query above just guarantees the item was added.
            }
            else
            {
                SetListValue(lstUserPrimarySignature.DropDownList, "domain", null);
            }

            foreach (DomainAliasData domainAlias in DomainAliases)
            {
                AddUserSignatureRow(domainAlias);
            }

            foreach (SmtpAccountConfig smtpAccount in SmtpAccounts)
            {
                AddUserSignatureRow(smtpAccount);
            }
        }

        private void AddUserSignatureRow(DomainAliasData domainAlias)
        {
            string username = string.Format("{0}@{1}", Global.CurrentUser.UserName, domainAlias.Name);

            var rowItem = new DropDownSetting()
            {
                LabelText = HttpUtility.HtmlEncode(username),
                ID = GetSignatureRowId(domainAlias)
            };

            // Used as a set: it holds the trimmed, lower-cased keys of the domain mappings that
            // forbid user override, and the stored value of 0 is never read. Keys that repeat
            // collapse into one entry.
            Dictionary<string, int> signatureMapDict = new Dictionary<string, int>();
            foreach (SignatureMap map in DomainSignatureMappings)
            {
                if (!map.allowUsersToOverride)
                {
                    // Locked values can have any value, but we can't have the same value twice.
                    // That would just be the "Locked" value repeated multiple times.
                    signatureMapDict[map.key.Trim().ToLowerInvariant()] = 0;
                }
            }

            rowItem.Items.Add(new System.Web.UI.WebControls.ListItem(GlobalStrings.None, "none"));
            rowItem.Items.Add(new System.Web.UI.WebControls.ListItem(GlobalStrings.UsePrimarySignature, "primary"));
            rowItem.Items.Add(new System.Web.UI.WebControls.ListItem(GlobalStrings.UseDomainSignatureSetting, "domain"));
            foreach (SignatureConfig signature in UserSignatures)
            {
                string signatureName = signature.name.EqualsInvariant("--primary--") ? GlobalStrings.PrimarySignature : signature.name;
                rowItem.Items.Add(new System.Web.UI.WebControls.ListItem(HttpUtility.HtmlEncode(signatureName), signature.guid));
            }

            // The alias name is normalized the same way as the keys, so a map key " Example.ORG "
            // locks the alias "example.org". A locked row becomes read-only and is skipped by both
            // SetUserDynamicSignatureValues and SetUserSignatureSettings.
            if (signatureMapDict.ContainsKey(domainAlias.Name.Trim().ToLowerInvariant()))
            {
                rowItem.DropDownList.Items.Add(new System.Web.UI.WebControls.ListItem(GlobalStrings.SignatureOptions_Locked, "domainlocked"));
                rowItem.ReadOnly = true;
                try
                {
                    rowItem.SelectedValue = "domainlocked";
                }
                catch { } // Its OK. The query above just guarantees the item was added.
            }
            else
            {
                SetListValue(rowItem.DropDownList, "domain", null);
            }

            scUserSignatures.Rows.Add(rowItem);
        }

        /// <summary>
        /// SMTP account rows offer only "none", "primary" and the user's signatures. They have no
        /// "domain" choice and are never locked, so a selection there always maps to None,
        /// UsePrimary or a specific guid.
        /// </summary>
        private void AddUserSignatureRow(SmtpAccountConfig smtpAccount)
        {
            var rowItem = new DropDownSetting()
            {
                LabelText = HttpUtility.HtmlEncode(smtpAccount.emailAddress),
                ID = GetSignatureRowId(smtpAccount)
            };

            rowItem.Items.Add(new System.Web.UI.WebControls.ListItem(GlobalStrings.None, "none"));
            rowItem.Items.Add(new System.Web.UI.WebControls.ListItem(GlobalStrings.UsePrimarySignature, "primary"));
            foreach (SignatureConfig signature in UserSignatures)
            {
                string signatureName = signature.name.EqualsInvariant("--primary--") ? GlobalStrings.PrimarySignature : signature.name;
                rowItem.Items.Add(new System.Web.UI.WebControls.ListItem(HttpUtility.HtmlEncode(signatureName), signature.guid));
            }

            scUserSignatures.Rows.Add(rowItem);
        }

        /// <summary>
        /// Domain-level list of primary signatures: "none" followed by each domain signature. Its
        /// allow-override checkbox is filled in SetDomainSignatureValues.
        /// </summary>
        private void WriteDomainDynamicSignatureFields()
        {
            lstDomainPrimarySignature.LabelText = HttpUtility.HtmlEncode(Global.CurrentUser.Domain);
            lstDomainPrimarySignature.DropDownList.Items.Clear();
            lstDomainPrimarySignature.DropDownList.Items.Add(new System.Web.UI.WebControls.ListItem(GlobalStrings.None, "none"));
            foreach (SignatureConfig signature in DomainSignatures)
            {
                string signatureName = signature.name.EqualsInvariant("--primary--") ? GlobalStrings.PrimarySignature : signature.name;
                lstDomainPrimarySignature.DropDownList.Items.Add(new System.Web.UI.WebControls.ListItem(HttpUtility.HtmlEncode(signatureName), signature.guid));
            }


            foreach (DomainAliasData domainAlias in DomainAliases)
            {
                AddDomainSignatureRow(domainAlias);
            }
        }

        /// <summary>
        /// Each domain alias row pairs a signature choice with an allow-user-override checkbox,
        /// which SetDomainSignatureSettings saves as allowUsersToOverride.
        /// </summary>
        private void AddDomainSignatureRow(DomainAliasData domainAlias)
        {
            var rowItem = new DropDownCheckBoxSetting()
            {
                LabelText = HttpUtility.HtmlEncode(domainAlias.Name),
                ID = GetSignatureRowId(domainAlias),
                CheckBoxResourceID = "@AllowUserOverride"
            };

            rowItem.Items.Add(new System.Web.UI.WebControls.ListItem(GlobalStrings.None, "none"));
            rowItem.Items.Add(new System.Web.UI.WebControls.ListItem(GlobalStrings.UsePrimarySignature, "primary"));
            foreach (SignatureConfig signature in DomainSignatures)
            {
                string signatureName = signature.name.EqualsInvariant("--primary--") ? GlobalStrings.PrimarySignature : signature.name;
                rowItem.Items.Add(new System.Web.UI.WebControls.ListItem(HttpUtility.HtmlEncode(signatureName), signature.guid));
            }

            scDomainSignatures.Rows.Add(rowItem);
        }

        /// <summary>
        /// The alias name is run through ToBase64String and then HtmlEncode before it goes into the
        /// control ID. GetDomainAliasNameFromSignatureRowId reverses this with FromBase64String on
        /// whatever follows the prefix.
        /// </summary>
        private string GetSignatureRowId(DomainAliasData domainAlias)
        {
            return string.Format("{0}{1}", signatureRowIdPrefixStr_DA, HttpUtility.HtmlEncode(ToBase64String(domainAlias.Name)));
        }

        /// <summary>
        /// Returns "" when the prefix is missing or decoding throws. Callers treat an empty result
        /// as "skip this row".
        /// </summary>
        private string GetDomainAliasNameFromSignatureRowId(string signatureRowId)
        {
            // IndexOf is used instead of a prefix check, so the prefix is found even if something
            // has been put in front of the ID.
            var index = signatureRowId.IndexOf(signatureRowIdPrefixStr_DA);
            if (index == -1)
            {
                return "";
            }
            try
            {
                return FromBase64String(signatureRowId.Substring(index + signatureRowIdPrefixStr_DA.Length));
            }
            catch
            { }

            return "";
        }

        /// <summary>
        /// Same scheme as for alias rows but with the SA prefix and the account guid, so two
        /// accounts sharing an email address still get separate rows.
        /// </summary>
        private string GetSignatureRowId(SmtpAccountConfig smtpAccount)
        {
            return string.Format("{0}{1}", signatureRowIdPrefixStr_SA, HttpUtility.HtmlEncode(ToBase64String(smtpAccount.guid)));
        }

        /// <summary>
        /// Returns "" when the SA prefix is absent or decoding fails, and SetSmtpAccountListValue
        /// then leaves the row alone.
        /// </summary>
        private string GetSmtpAccountGuidFromSignatureRowId(string signatureRowId)
        {
            var index = signatureRowId.IndexOf(signatureRowIdPrefixStr_SA);
            if (index == -1)
            {
                return "";
            }
            try
            {
                return FromBase64String(signatureRowId.Substring(index + signatureRowIdPrefixStr_SA.Length));
            }
            catch
            { }

            return "";
        }
        #endregion

        #region Accessors

        /// <summary>
        /// Only runs on the first load, after OnInit has built the rows that these setters look up
        /// by ID.
        /// </summary>
        private void SetSignatureValues()
        {
            if (IsDomainLevel)
            {
                SetDomainSignatureValues();
            }
            else
            {
                SetUserSignatureValues();
            }
        }

        /// <summary>
        /// Selects the page view associated with the provided type
        /// </summary>
        /// <param name="tab">type string to go to</param>
        private void SelectTab(string tab)
        {
            // Matching is trimmed and case-insensitive, so "Grid " picks the grid tab at index 1.
            // Any other value leaves the tab strip's default selection as it is.
            var tabText = tab.Trim().ToLowerInvariant();

            if (tabText == "grid")
            {
                TabStrip.SelectedIndex = 1;
            }
        }

        /// <summary>
        /// A locked primary list already shows "domainlocked" and is skipped. Otherwise a
        /// SignatureMapOption the switch does not cover, such as UsePrimary, leaves the "domain"
        /// default set in WriteUserDynamicSignatureFields.
        /// </summary>
        private void SetUserSignatureValues()
        {
            // Primary settings
            if (!lstUserPrimarySignature.ReadOnly)
            {
                switch (UserMailSettings.SignatureMapOption)
                {
                    case SignatureMapOption.None:
                        SetListValue(lstUserPrimarySignature.DropDownList, "none", null);
                        break;
                    case SignatureMapOption.UseDomainDefault:
                        SetListValue(lstUserPrimarySignature.DropDownList, "domain", null);
                        break;
                    case SignatureMapOption.SignatureSpecified:
                        SetListValue(lstUserPrimarySignature.DropDownList, UserMailSettings.SignatureGuid, null);
                        break;
                }
            }

            // Dynamic settings
            SetUserDynamicSignatureValues();
        }

        /// <summary>
        /// The lookup is keyed by trimmed, lower-cased map key, and a later mapping with the same
        /// key replaces an earlier one. Rows are then sorted into alias and SMTP rows by their ID
        /// prefix.
        /// </summary>
        private void SetUserDynamicSignatureValues()
        {
            // Generate lookup tables
            Dictionary<string, SignatureMap> signatureMapDict = new Dictionary<string, SignatureMap>();
            foreach (SignatureMap map in UserSignatureMappings)
            {
                signatureMapDict[map.key.Trim().ToLowerInvariant()] = map;
            }

            // Assign signature mappings from the UserSignatureMappings array
            foreach (DropDownSetting rowItem in scUserSignatures.Rows)
            {
                // Locked rows keep their "domainlocked" selection, and the primary list is handled
                // separately in SetUserSignatureValues.
                if (rowItem.ReadOnly || rowItem.ID == lstUserPrimarySignature.ID)
                {
                    continue;
                }

                if (rowItem.ID.Contains(signatureRowIdPrefixStr_DA))
                {
                    SetDomainAliasListValue(signatureMapDict, rowItem);
                }
                else
                {
                    SetSmtpAccountListValue(rowItem);
                }
            }
        }

        /// <summary>
        /// Looks up the account by the guid decoded from the row ID, using the cached SmtpAccounts,
        /// and selects the option that matches its stored signature option. Any option the switch
        /// does not list, such as UseDomainDefault, shows as "none".
        /// </summary>
        private void SetSmtpAccountListValue(DropDownSetting rowItem)
        {
            var name = GetSmtpAccountGuidFromSignatureRowId(rowItem.ID);
            if (!name.HasValue())
            {
                return;
            }
            // Only the first account whose guid matches is used; with no match the row keeps its
            // current selection.
            var foundArr = SmtpAccounts.Where(s => s.guid.EqualsInvariant(name)).ToArray();
            if (foundArr.Length > 0)
            {
                var found = foundArr[0];
                var val = "none";
                switch (found.signatureOption)
                {
                    case SignatureMapOption.UsePrimary:
                        val = "primary";
                        break;
                    case SignatureMapOption.None:
                        val = "none";
                        break;
                    case SignatureMapOption.SignatureSpecified:
                        val = found.signatureGuid;
                        break;
                }
                SetListValue(rowItem.DropDownList, val, null);
            }
        }

        /// <summary>
        /// Shows an alias's stored user mapping. An alias with no stored mapping, or a mapping
        /// option the switch does not list, shows "domain", so by default the alias follows the
        /// domain's setting.
        /// </summary>
        private void SetDomainAliasListValue(Dictionary<string, SignatureMap> signatureMapDict, DropDownSetting rowItem)
        {
            var mapKey = GetDomainAliasNameFromSignatureRowId(rowItem.ID);

            if (!mapKey.HasValue())
            {
                return;
            }

			SignatureMap map;
			var mapKeyLookup = mapKey.Trim().ToLowerInvariant();
			if (signatureMapDict.TryGetValue(mapKeyLookup, out map))
			{
                var value = "domain";
                switch (map.mapOption)
                {
                    case SignatureMapOption.UsePrimary:
                        value = "primary";
                        break;
                    case SignatureMapOption.UseDomainDefault:
                        value = "domain";
                        break;
                    case SignatureMapOption.None:
                        value = "none";
                        break;
                    case SignatureMapOption.SignatureSpecified:
                        value = map.signatureGuid;
                        break;
                }
                // "domain" is passed as the third argument; a SignatureSpecified mapping may name
                // a guid that is no longer among the row's options.
                SetListValue(rowItem.DropDownList, value, "domain");
            }
            else
            {
                SetListValue(rowItem.DropDownList, "domain", null);
            }
        }

        /// <summary>
        /// The checkbox is copied over every time, but the primary signature is only selected when
        /// a guid is stored. With an empty guid the list keeps its first item, "none".
        /// </summary>
        private void SetDomainSignatureValues()
        {
            lstDomainPrimarySignature.Checked = DomainSettings.AllowUsersToOverridePrimarySignature;
            if (DomainSettings.PrimarySignatureGuid.HasValue())
            {
                SetListValue(lstDomainPrimarySignature.DropDownList, DomainSettings.PrimarySignatureGuid, null);
            }

            SetDomainDynamicSignatureValues();
        }

        /// <summary>
        /// Domain-level counterpart of SetUserDynamicSignatureValues, with no locked rows to skip.
        /// An alias with no stored mapping shows "primary" with override allowed, and an unlisted
        /// option such as UseDomainDefault also shows "primary".
        /// </summary>
        private void SetDomainDynamicSignatureValues()
        {
            // Generate lookup tables
            Dictionary<string, SignatureMap> signatureMapDict = new Dictionary<string, SignatureMap>();
            foreach (SignatureMap map in DomainSignatureMappings)
            {
                signatureMapDict[map.key.Trim().ToLowerInvariant()] = map;
            }

            // Assign signature mappings from the DomainSignatureMapping array
            foreach (DropDownCheckBoxSetting rowItem in scDomainSignatures.Rows)
            {
                if (rowItem.ID == lstDomainPrimarySignature.ID)
                {
                    continue;
                }

                var mapKey = GetDomainAliasNameFromSignatureRowId(rowItem.ID);
                if (mapKey.Length == 0)
                {
                    continue;
                }

                SignatureMap map;
                var mapKeyLookup = mapKey.Trim().ToLowerInvariant();
                if (signatureMapDict.TryGetValue(mapKeyLookup, out map))
                {
                    rowItem.Checked = map.allowUsersToOverride;
                    var value = "primary";
                    switch (map.mapOption)
                    {
                        case SignatureMapOption.UsePrimary:
                            value = "primary";
                            break;
                        case SignatureMapOption.None:
                            value = "none";
                            break;
                        case SignatureMapOption.SignatureSpecified:
                            value = map.signatureGuid;
                            break;
                    }
                    SetListValue(rowItem.DropDownList, value, "primary");
                }
                else
                {
                    rowItem.Checked = true;
                    SetListValue(rowItem.DropDownList, "primary", null);
                }

            }
        }

        #endregion

        #region Control Events

        /// <summary>
        /// Handles the Save button click event
        /// </summary>
        private void btnSave_Click(object sender, System.EventArgs e)
        {
            // The grid is rebuilt whether or not the save worked, and the result message shows
            // either the failure text or the saved notice.
            string errorText;
            if (!TrySave(out errorText))
            {
                ResultFailure = errorText;
            }
            else
            {
                ResultSuccess = GlobalStrings.SettingsSaved;
            }

            GenerateGrid();
        }

        /// <summary>
        /// Generic Delete Button Handler
        /// </summary>
        private void btnDelete_Click(object sender, EventArgs e)
        {
            // CheckedRows are compared with dropdown option values, which are signature guids, so
            // each checked grid row stands for one signature guid.
            foreach (string row in grdSignatures.CheckedRows)
            {
                // A failed remote removal is ignored and the matching options are still stripped
                // below. The administrative log entry is written only after a domain-level removal
                // returns without throwing.
                try
                {
                    if (IsDomainLevel)
                    {
                        RemoteWrapper.RemoveDomainSignature(Global.CurrentUser, Global.CurrentUser.Domain, row);
                        AdministrativeLog.Instance.Log(string.Format("Domain level signature removed for domain '{0}' by '{1}'", Global.CurrentUser.Domain, Global.CurrentUser.EmailAddress), LogLevels.Information);
                    }
                    else
                    {
                        RemoteWrapper.RemoveUsersSignature(Global.CurrentUser, Global.CurrentUser.EmailAddress, row);
                    }
                }
                catch
                {
                }

                if (IsUserLevel)
                {
                    foreach (DropDownSetting rowItem in scUserSignatures.Rows)
                    {
                        // The selection is read before the option is removed so we can tell
                        // whether the deleted signature was the chosen one. Every row has at least
                        // the "none" item, so SelectedItem is not null here.
                        var previousSelectedItem = rowItem.SelectedItem;
                        System.Web.UI.WebControls.ListItem itemToRemove = null;
                        foreach (System.Web.UI.WebControls.ListItem item in rowItem.Items)
                        {
                            if (item.Value == row)
                            {
                                itemToRemove = item;
                                break;
                            }
                        }

                        if (itemToRemove != null)
                        {
                            rowItem.Items.Remove(itemToRemove);
                        }

                        // A row that pointed at the deleted signature falls back to "none" instead
                        // of referring to a guid that no longer exists.
                        if (previousSelectedItem.Value == row)
                        {
                            SetListValue(rowItem.DropDownList, "none", null);
                        }
                    }
                }
                else
                {
                    // Domain-level version of the same cleanup, run over the checkbox rows.
                    foreach (DropDownCheckBoxSetting rowItem in scDomainSignatures.Rows)
                    {
                        var previousSelectedItem = rowItem.SelectedItem;
                        System.Web.UI.WebControls.ListItem itemToRemove = null;
                        foreach (System.Web.UI.WebControls.ListItem item in rowItem.Items)
                        {
                            if (item.Value == row)
                            {
                                itemToRemove = item;
                                break;
                            }
                        }

                        if (itemToRemove != null)
                        {
                            rowItem.Items.Remove(itemToRemove);
                        }

                        if (previousSelectedItem.Value == row)
                        {
                            SetListValue(rowItem.DropDownList, "none", null);
                        }
                    }
                }
            }

            // The grid is reloaded from the remote side, and then the page is saved so that rows
            // reset to "none" are stored. Any save error text is thrown away and no result message
            // is set.
            GenerateGrid();

            string message;
            TrySave(out message);
        }

        /// <summary>
        /// Handles telling the grid to regenerate ( Page/Delete/Sort )
        /// </summary>
        void grdSignatures_RegenerateGrid(object sender, EventArgs args)
        {
            GenerateGrid();
        }

        /// <summary>
        /// Handles when the sorting in the grid changes
        /// </summary>
        void grdSignatures_SortChanged(object sender, HyperGrid.SortChangedEventArgs args)
        {
            SortString = args.SortString;
            GenerateGrid();
        }

        #endregion

        #region Saving

        /// <summary>
        /// Both branches catch every exception, turn it into FailedToSaveSettings and return false,
        /// so callers never see a throw.
        /// </summary>
        private bool TrySave(out string errorText)
        {
            if (IsDomainLevel)
            {
                return TrySave_Domain(out errorText);
            }
            else
            {
                return TrySave_User(out errorText);
            }
        }

        /// <summary>
        /// Writes happen one after another: the primary setting is stored before the row mappings.
        /// If the later step throws, the earlier write stays in place and the method still reports
        /// failure.
        /// </summary>
        private bool TrySave_User(out string errorText)
        {
            try
            {
                // Primary settings
                if (DomainSettings.AllowUsersToOverridePrimarySignature)
                {
                    switch (lstUserPrimarySignature.SelectedValue)
                    {
                        case "none":
                            UserMailSettings.SignatureMapOption = SignatureMapOption.None;
                            break;
                        case "domain":
                            UserMailSettings.SignatureMapOption = SignatureMapOption.UseDomainDefault;
                            break;
                        // Anything other than "none" or "domain" is taken as a signature guid.
                        default:
                            UserMailSettings.SignatureMapOption = SignatureMapOption.SignatureSpecified;
                            UserMailSettings.SignatureGuid = lstUserPrimarySignature.SelectedValue;
                            break;
                    }
                    RemoteWrapper.SetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress, UserMailSettings);
                }

                // Other settings
                SetUserSignatureSettings();

            }
            catch
            {
                errorText = GlobalStrings.FailedToSaveSettings;
                return false;
            }

            errorText = "";
            return true;
        }

        /// <summary>
        /// The primary signature and override flag are saved first, then the per-alias mappings.
        /// The administrative log entry is written only if both steps complete.
        /// </summary>
        private bool TrySave_Domain(out string errorText)
        {
            try
            {
                // Primary settings
                DomainSettings.PrimarySignatureGuid = lstDomainPrimarySignature.SelectedValue == "none" ? "" : lstDomainPrimarySignature.SelectedValue;
                DomainSettings.AllowUsersToOverridePrimarySignature = lstDomainPrimarySignature.Checked;
                RemoteWrapper.SetDomainSettings(Global.CurrentUser, Global.CurrentUser.Domain, DomainSettings);

                // Other settings
                SetDomainSignatureSettings();
                AdministrativeLog.Instance.Log(string.Format("Domain signature edited on domain '{0}' by '{1}'", Global.CurrentUser.Domain, Global.CurrentUser.EmailAddress), LogLevels.Verbose);
            }
            catch
            {
                errorText = GlobalStrings.FailedToSaveSettings;
                return false;
            }

            errorText = "";
            return true;
        }


        /// <summary>
        /// Starts from the mappings already stored, so entries for locked aliases, which are
        /// skipped below, and for any key no row touches are sent back unchanged. Each editable
        /// alias row replaces the entry for its normalized key. SMTP rows update their account
        /// object directly and are saved one account at a time, not as mappings.
        /// </summary>
        private void SetUserSignatureSettings()
        {
            // Generate lookup tables
            Dictionary<string, SignatureMap> signatureMapDict = new Dictionary<string, SignatureMap>();
            foreach (SignatureMap map in UserSignatureMappings)
            {
                signatureMapDict[map.key.Trim().ToLowerInvariant()] = map;
            }

            // Generate a SignatureMap from each row item
            foreach (DropDownSetting rowItem in scUserSignatures.Rows)
            {
                if (rowItem.ID == lstUserPrimarySignature.ID || rowItem.ReadOnly)
                {
                    continue;
                }

                if (rowItem.ID.ContainsInvariant(signatureRowIdPrefixStr_DA))
                {
                    // The key is trimmed and lower-cased the same way as the lookup keys, so the
                    // row's entry replaces the stored one instead of being added next to it.
                    var mapKey = GetDomainAliasNameFromSignatureRowId(rowItem.ID).Trim().ToLowerInvariant();
                    SignatureMap map = new SignatureMap()
                    {
                        key = mapKey,
                        mapOption = GetSelectedSignatureMapOption(rowItem.SelectedValue),
                        signatureGuid = ""
                    };
                    // signatureGuid is filled only for a specific signature; for primary, domain
                    // or none it stays empty.
                    if (map.mapOption == SignatureMapOption.SignatureSpecified)
                    {
                        map.signatureGuid = rowItem.SelectedValue;
                    }
                    signatureMapDict[mapKey] = map;
                }
                else if (rowItem.ID.ContainsInvariant(signatureRowIdPrefixStr_SA))
                {
                    var name = GetSmtpAccountGuidFromSignatureRowId(rowItem.ID);
                    // An SMTP row whose guid matches no cached account is skipped without an
                    // error.
                    var foundArr = SmtpAccounts.Where(s => s.guid.EqualsInvariant(name)).ToArray();
                    if (foundArr.Length > 0)
                    {
                        var found = foundArr[0];
                        found.signatureOption = GetSelectedSignatureMapOption(rowItem.SelectedValue);

                        if (found.signatureOption == SignatureMapOption.SignatureSpecified)
                        {
                            found.signatureGuid = rowItem.SelectedValue;
                        }
                        else
                        {
                            found.signatureGuid = "";
                        }
                        RemoteWrapper.UpdateUserSmtpAccount(Global.CurrentUser, Global.CurrentUser.EmailAddress, found);
                    }
                }
            }

            // All alias mappings are sent in one call after every row has been processed.
            RemoteWrapper.SetUserSignatureMappings(Global.CurrentUser, Global.CurrentUser.EmailAddress, signatureMapDict.Values.ToArray());
        }

        /// <summary>
        /// Unlike the user path, the list is built only from the rows on the page, not merged with
        /// the stored mappings. Each row yields a DomainAlias-type map that carries the row's
        /// checkbox as allowUsersToOverride.
        /// </summary>
        private void SetDomainSignatureSettings()
        {
            // Generate a SignatureMap from each row item
            List<SignatureMap> signatureMaps = new List<SignatureMap>();
            foreach (DropDownCheckBoxSetting rowItem in scDomainSignatures.Rows)
            {
                if (rowItem.ID == lstDomainPrimarySignature.ID)
                {
                    continue;
                }

                var mapKey = GetDomainAliasNameFromSignatureRowId(rowItem.ID);

                if (mapKey.Length == 0)
                {
                    continue;
                }

                SignatureMap map = new SignatureMap()
                {
                    key = mapKey.Trim().ToLowerInvariant(),
                    allowUsersToOverride = rowItem.Checked,
                    type = SignatureMapType.DomainAlias,
                    mapOption = GetSelectedSignatureMapOption(rowItem.SelectedValue),
                    signatureGuid = ""
                };
                if (map.mapOption == SignatureMapOption.SignatureSpecified)
                {
                    map.signatureGuid = rowItem.SelectedValue;
                }

                signatureMaps.Add(map);
            }

            RemoteWrapper.SetDomainSignatureMappings(Global.CurrentUser, Global.CurrentUser.Domain, signatureMaps.ToArray());
        }

        /// <summary>
        /// Converts a dropdown value into a SignatureMapOption after trimming and lower-casing it.
        /// For example, " Primary" gives UsePrimary, "none" gives None, and any guid string falls
        /// through to SignatureSpecified.
        /// </summary>
        private SignatureMapOption GetSelectedSignatureMapOption(string selectedValue)
        {
            switch (selectedValue.Trim().ToLowerInvariant())
            {
                case "primary":
                    return SignatureMapOption.UsePrimary;
                case "domain":
                    return SignatureMapOption.UseDomainDefault;
                case "none":
                    return SignatureMapOption.None;
                default:
                    return SignatureMapOption.SignatureSpecified;
            }
        }

        #endregion

        #region Grid

        /// <summary>
        /// Generates/Regenerates the grid
        /// </summary>
        private void GenerateGrid()
        {
            // Reads straight from the remote side instead of the cached properties, so after a
            // delete or save in the same request the grid shows the current list.
            var signatures = IsDomainLevel ? RemoteWrapper.GetDomainSignatures(Global.CurrentUser, Global.CurrentUser.Domain) : RemoteWrapper.GetUsersSignatures(Global.CurrentUser, Global.CurrentUser.EmailAddress);
            signatures = GetSignaturesSorted(signatures);

            // The query is lazy: QuickBind and Count() each run the projection over the sorted
            // array. The "--primary--" signature is shown under its localized name.
            var sigs = from s in signatures
                       select new
                                  {
                                      guid = s.guid,
                                      name = s.name.EqualsInvariant("--primary--") ? GlobalStrings.PrimarySignature : s.name,
                                      editUrl = GetEditUrl(s.guid)
                                  };

            SetupHyperGrid();
            grdSignatures.QuickBind(sigs.ToArray());
            tabSignatureGrid.Count = sigs.Count();
        }



        /// <summary>
        /// For example, guid "abc" gives the app path followed by
        /// "Main/frmSignature.aspx?guid=abc", and at domain level "&amp;level=domain" is added so
        /// the editor opens at the same level.
        /// </summary>
        private string GetEditUrl(string guid)
        {
            var url = string.Format(EvbeDex.Web.WebPath.VirtualAppPath + "Main/frmSignature.aspx?guid={0}", guid);

            if (IsDomainLevel)
            {
                url += "&level=domain";
            }

            return url;
        }

        /// <summary>
        /// The sort string is split on spaces: "name desc" sorts descending, while "name asc", a
        /// lone "name" or any other second word sorts ascending. An unknown column name still sorts
        /// ascending by name.
        /// </summary>
        private SignatureConfig[] GetSignaturesSorted(SignatureConfig[] signatures)
        {
            var sortParams = SortString.Trim().ToLowerInvariant().Split(' ');
            var type = sortParams[0];
            var ascending = sortParams.Length != 2 || (sortParams[1] != "desc");

            if (type == "name")
            {
                // OrderBy here uses the default string comparer, so the order follows the current
                // culture.
                return ascending ? signatures.OrderBy(s => s.name).ToArray() : signatures.OrderByDescending(s => s.name).ToArray();
            }
            return signatures.OrderBy(s => s.name).ToArray();
        }

        /// <summary>
        /// Sets up the HyperGrid columns and SortStrings
        /// </summary>
        private void SetupHyperGrid()
        {
            // The grid is given the session sort string so its header shows the same order
            // GetSignaturesSorted used.
            grdSignatures.SortString = SortString;

            grdSignatures.Columns.Clear();
            // The column names Guid, Name and EditUrl line up with the guid, name and editUrl
            // properties projected in GenerateGrid. The checkbox column supplies the guids that
            // btnDelete_Click reads from CheckedRows.
            grdSignatures.Columns.Add(new HGCheckBoxColumn("Guid"));
            // Only the name column sorts. Its "name asc" and "name desc" strings reach SortString
            // through grdSignatures_SortChanged and are parsed by GetSignaturesSorted.
            grdSignatures.AddColumn(new HGDataColumn("Name", GlobalStrings.DisplayName)).EnableSorting("name asc", "name desc");
            var urlColumn = new HGUrlColumn("EditUrl");
            grdSignatures.Columns.Add(urlColumn);

            // Double-clicking a row opens its edit URL, and the delete key calls the delete
            // button's client script, which ends up in btnDelete_Click.
            grdSignatures.DoubleClickUrlColumn = urlColumn;
            grdSignatures.DoubleClickCallback = "DoubleClick";
            grdSignatures.DeleteKeyCallback = btnDelete.GetDeleteScriptName();
        }

        #endregion
    }
}
