/*
 * Drives a popup form that adds or edits one greylist bypass entry: a country code, a single IP
 * address or an IP range, each with a description. The query string sets the mode. An empty or
 * missing "edit" value means add; otherwise the page edits, and "type" tells which list the edited
 * entry lives in. On first load the drop-downs are filled and, when editing, the form is
 * pre-filled from the matching entry. Saving removes the edited entry from its list, appends a new
 * entry built from the form, then writes the whole bypass configuration back through RemoteWrapper
 * and closes the popup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI.WebControls;
using SmartAssembly.Attributes;
using EvbeDex.Common.Logging;
using EvbeDex.HyperControls;
using EvbeDex.Web.Controls;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Logs;
using ZallaLio.Config;

namespace RenbeRix.SystemAdmin
{
    public class frmGreyListingFilter : CustomPage
    {
        /// <summary>
        /// Cached "edit" query value; null means it has not been read yet.
        /// </summary>
        private string _editVal;
        /// <summary>
        /// Configuration fetched once per request by the GreylistBypassConfig property; both
        /// removal and adding change this same object before it is written back.
        /// </summary>
        private GreylistBypassConfig _greylistBypassConfig;
        /// <summary>
        /// -1 means not yet decided, 0 means add mode and 1 means edit mode; SetMode sets it on
        /// first use.
        /// </summary>
        private int _mode = -1;

        [DoNotObfuscateType]
        private enum FilterTypes
        {
            CountryCode,
            Ip,
            IpRange,
            Unknown,
            /// <summary>
            /// Marks _filterType as not yet read from the query string, which is different from
            /// Unknown, meaning it was read but not recognised.
            /// </summary>
            NotSet,
        }

        protected ButtonBarIcon btnCancel;
        protected ButtonBarIcon btnSave;
        protected SettingsContainer SettingsContainer1;
        protected DropDownSetting lstFilterType;
        protected DropDownSetting lstCountryCodes;
        protected IPSetting txtAddIPAddress;
        protected IPSettingRange hcAddIPRange;
        protected TextSetting txtDescription;
        protected System.Web.UI.UpdatePanel UpdatePanel1;

        private bool IsAddMode
        {
            // Resolves the mode on first access, so callers never see the -1 state.
            get { if (_mode == -1) SetMode(); return _mode == 0; }
        }

        private bool IsEditMode
        {
            get { return !IsAddMode; }
        }

        private string EditVal
        {
            get
            {
                // A missing parameter becomes an empty string, so the value is cached after the
                // first read and later reads never return null.
                if (_editVal == null)
                    _editVal = Request.QueryString["edit"] ?? "";
                return _editVal;
            }
        }

        private FilterTypes _filterType = FilterTypes.NotSet;
        private FilterTypes FilterType
        {
            get
            {
                if (_filterType == FilterTypes.NotSet)
                {
                    // Matching ignores case, so "IPRange" and "iprange" both give IpRange; a
                    // missing or unrecognised value gives Unknown, which none of the switches
                    // below act on.
                    switch ((Request.QueryString["type"] ?? "").ToLowerInvariant())
                    {
                        case "ip":
                            _filterType = FilterTypes.Ip;
                            break;
                        case "iprange":
                            _filterType = FilterTypes.IpRange;
                            break;
                        case "countrycode":
                            _filterType = FilterTypes.CountryCode;
                            break;
                        default:
                            _filterType = FilterTypes.Unknown;
                            break;
                    }
                }
                return _filterType;
            }
        }

        private GreylistBypassConfig GreylistBypassConfig
        {
            // Fetched on first use and kept in the field, so the changes made during TrySave build
            // up on one object that is then sent back in a single call.
            get { return _greylistBypassConfig ?? (_greylistBypassConfig = RemoteWrapper.GetGreylistBypass(Global.CurrentUser)); }
        }
        
        private void SetMode()
        {
            // Any edit value chooses edit mode (1); otherwise add mode (0).
            _mode = EditVal.HasValue() ? 1 : 0;
        }

        protected override void OnInit(EventArgs e)
        {
            btnSave.Click += btnSave_Click;
            Load += Page_Load;

            base.OnInit(e);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            Title = GlobalStrings.Greylisting;

            // Lists and values are filled only on the first request, so postbacks keep what the
            // user has entered.
            if (!IsPostBack)
            {
                FillLists();
                SetValues();
            }
        }

        private void SetValues()
        {
            // Add mode starts with an empty form.
            if (IsAddMode)
                return;

            // Load in the values and lock in which type of item we are editing
            SetListValue(lstFilterType.DropDownList, FilterType.ToString(), null);
            // Country codes are compared trimmed and lower-cased, so an edit value of " de " still
            // finds a stored "DE".
            var editValLow = GetTextLow(EditVal);
            switch (FilterType)
            {
                case FilterTypes.CountryCode:
                    SetListValue(lstCountryCodes.DropDownList, EditVal, null);
                    // Only the first match supplies the description; if none matches, the
                    // description stays empty but the code is still selected.
                    var ccMatches = GreylistBypassConfig.countryCodeList.Where(cc => GetTextLow(cc.countryCode) == editValLow).ToArray();
                    if (ccMatches.Length > 0)
                        txtDescription.Text = ccMatches[0].description;
                    break;
                case FilterTypes.Ip:
                    txtAddIPAddress.Text = EditVal;
                    // IP entries are matched on trimmed text only, without case folding.
                    var ipMatches = GreylistBypassConfig.ipList.Where(ip => ip.ipStr.Trim() == EditVal.Trim()).ToArray();
                    if (ipMatches.Length > 0)
                        txtDescription.Text = ipMatches[0].description;
                    break;
                case FilterTypes.IpRange:
                    // The edit value for a range is the range's string form; it is parsed into
                    // start and end for the two range boxes and matched back against each stored
                    // range's ToString().
                    var ipRange = IpRangeConfig.FromString(EditVal);
                    hcAddIPRange.Text = ipRange.startIp;
                    hcAddIPRange.Text2 = ipRange.endIp;
                    var ipRangeMatches = GreylistBypassConfig.ipRangeList.Where(ipr => ipr.ToString() == EditVal.Trim()).ToArray();
                    if (ipRangeMatches.Length > 0)
                        txtDescription.Text = ipRangeMatches[0].description;
                    break;
            }
        }

        private void FillLists()
        {
            // --- Filter Type ---
            lstFilterType.Items.Add(new ListItem(GlobalStrings.CountryCode, FilterTypes.CountryCode.ToString()));
            lstFilterType.Items.Add(new ListItem(GlobalStrings.IPAddress, FilterTypes.Ip.ToString()));
            lstFilterType.Items.Add(new ListItem(GlobalStrings.IPRange, FilterTypes.IpRange.ToString()));
            // The client function switches which input is visible when the type changes; the
            // startup script runs it once on load so the first selection shows the right input.
            lstFilterType.DropDownList.Attributes["onchange"] = "HandleTypeChange();";
            System.Web.UI.ScriptManager.RegisterStartupScript(this, GetType(), "SetControlVisibility", "HandleTypeChange();", true);

            // --- Country Codes ---
            FillCountryCodeList();
        }

        private void FillCountryCodeList()
        {
            // These codes are left out of the selectable list.
            var extraCountryCodes = new[] {"--", "A1", "A2", "O1"};

            List<KeyValuePair<string, string>> ccDescriptions = new List<KeyValuePair<string, string>>();
            for (int i = 0; i < ZallaLio.Config.Geo.CountryCode.countryCodes.Length; i++)
            {
                string countryCode = ZallaLio.Config.Geo.CountryCode.countryCodes[i];
                if (!extraCountryCodes.Contains(countryCode))
                    ccDescriptions.Add(new KeyValuePair<string, string>(countryCode, GlobalString("@CountryCode_" + countryCode)));
            }
            // Sorted by the localised country name, not by code.
            ccDescriptions = ccDescriptions.OrderBy(c => c.Value).ToList();

            foreach (var ccd in ccDescriptions)
            {
                // Shows the name with the code in brackets, e.g. "Germany (DE)", while the item
                // value stays the bare code.
                var itemDisp = string.Format("{0} ({1})", ccd.Value, ccd.Key);
                lstCountryCodes.Items.Add(new ListItem(itemDisp, ccd.Key));
            }
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            // Stops on invalid settings before anything is removed or written.
            if (!ValidateSettingsAndResize())
                return;

            string errorText;
            if (!TrySave(out errorText))
            {
                ResultFailure = errorText;
                return;
            }
            
            // The popup closes only after a successful save; on failure ResultFailure shows the
            // error and the popup stays open.
            System.Web.UI.ScriptManager.RegisterStartupScript(this, GetType(), "closepopup", "ClosePopup();", true);
            if (IsEditMode)
                AdministrativeLog.Instance.Log(string.Format("Gray listing filter edited by '{0}'", Global.CurrentAdmin), LogLevels.Verbose);
            else
                AdministrativeLog.Instance.Log(string.Format("Gray listing filter added by '{0}'", Global.CurrentAdmin), LogLevels.Information);

        }

        private bool TrySave(out string errorText)
        {
            // Removing before adding means that saving an edit without changing its key replaces
            // the entry instead of duplicating it.
            if (IsEditMode && !TryRemoveEditItem(out errorText))
                return false;

            if (!TryAdd(out errorText))
                return false;

            // The whole configuration, including any list replaced by TryRemoveEditItem, is
            // written back in one call.
            RemoteWrapper.SetGreylistBypass(Global.CurrentUser, GreylistBypassConfig);
            
            return true;
        }

        /// <summary>
        /// Builds the new entry from the type selected in the drop-down, not from the "type" query
        /// value, and appends it to the matching list; as written it always returns true with an
        /// empty errorText.
        /// </summary>
        private bool TryAdd(out string errorText)
        {
            errorText = "";

            // The drop-down values are the enum names added in FillLists, so Enum.Parse turns them
            // back into FilterTypes.
            var selFilterType = (FilterTypes)Enum.Parse(typeof(FilterTypes), lstFilterType.SelectedValue);

            switch (selFilterType)
            {
                case FilterTypes.CountryCode:
                    var ccItem = new CountryCodeConfig { countryCode = lstCountryCodes.SelectedValue, description = txtDescription.Text.Trim() };
                    GreylistBypassConfig.countryCodeList.Add(ccItem);
                    break;
                case FilterTypes.Ip:
                    var ipItem = new IpConfig { ipStr = txtAddIPAddress.Text.Trim(), description = txtDescription.Text.Trim() };
                    GreylistBypassConfig.ipList.Add(ipItem);
                    break;
                case FilterTypes.IpRange:
                    var ipRangeItem = new IpRangeConfig(hcAddIPRange.Text.Trim(), hcAddIPRange.Text2.Trim()) { description = txtDescription.Text.Trim() };
                    GreylistBypassConfig.ipRangeList.Add(ipRangeItem);
                    break;
            }

            return true;
        }

        /// <summary>
        /// Rebuilds the list for the query-string type, leaving out every entry whose trimmed,
        /// lower-cased key equals the edit value, so duplicates are dropped too; as written it
        /// always returns true.
        /// </summary>
        private bool TryRemoveEditItem(out string errorText)
        {
            errorText = "";
            var editValLow = EditVal.Trim().ToLowerInvariant();

            switch (FilterType)
            {
                case FilterTypes.CountryCode:
                    GreylistBypassConfig.countryCodeList = GreylistBypassConfig.countryCodeList.Where(cc => GetTextLow(cc.countryCode) != editValLow).ToList();
                    break;
                case FilterTypes.Ip:
                    GreylistBypassConfig.ipList = GreylistBypassConfig.ipList.Where(ip => GetTextLow(ip.ipStr) != editValLow).ToList();
                    break;
                case FilterTypes.IpRange:
                    GreylistBypassConfig.ipRangeList = GreylistBypassConfig.ipRangeList.Where(ipr => GetTextLow(ipr.ToString()) != editValLow).ToList();
                    break;
            }

            return true;
        }

        /// <summary>
        /// Shared normaliser for key comparisons; a null input throws when Trim is called.
        /// </summary>
        private string GetTextLow(string inText)
        {
            return inText.Trim().ToLowerInvariant();
        }
    }
}
