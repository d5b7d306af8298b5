/*
 * Popup page that creates or edits one custom spam rule inside the global spam settings. On every
 * request FillTheRule loads the spam settings and looks up the rule named by the "id" query value.
 * On the first request the drop-downs are filled and, when editing, the rule's values are copied
 * into the controls. Save validates the input, then copies the control values into the loaded rule
 * or into a new rule appended to the collection. It writes the whole settings object back and
 * closes the popup. _spamSettings and _theRule are shared between Page_Load and Save. Because
 * Page_Load runs before the click handler, Save always works on freshly loaded settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Logs;
using static RenbeRix.HelperClasses.Strings;
using ZallaLio.Config;
using ZallaLio.Config.GlobalSettings;
using ZallaLio.RemoteInterface.DataClasses;
using EvbeDex.Common.Logging;
using EvbeDex.HyperControls;
using EvbeDex.Web.Controls;

namespace RenbeRix.SystemAdmin
{
    public class frmSpamBodyRule : CustomPage
    {
        protected ButtonBarIcon CancelButton;
        protected ButtonBarIcon SaveButton;
        protected UpdatePanel UP1;
        protected SettingsContainer RuleSettingsContainer;
        protected TextSetting RuleNameSetting;
        protected DropDownSetting ddSource;
        protected TextSetting txtHeaderName;
        protected DropDownSetting RuleTypeSetting;
        protected NumberCheckBoxSetting WeightSetting;
        protected SettingsContainer RuleSettingsContainer2;
        protected MultiLineTextSetting RuleTextSetting;
        private SpamSettingsData _spamSettings;
        private CustomBodyRule _theRule;
        private GlobalMailSettingsData globalSettings;

        /// <summary>
        /// The settings are fetched on first read and cached in globalSettings for the rest of this
        /// page instance.
        /// </summary>
        private GlobalMailSettingsData GlobalMailSettings
        {
            get
            {
                if (globalSettings == null)
                    globalSettings = RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser);
                return globalSettings;
            }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            ddSource.SelectedIndexChanged += ddSource_SelectedIndexChanged;
            SaveButton.Click += SaveButtonOnClick;
        }

        private void ddSource_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Only a Header source needs a header name, which is stored in RuleArg. The comparison
            // uses the enum's integer value as text, the same form used for the drop-down values.
            txtHeaderName.Visible = ddSource.SelectedValue == ((int) CustomRuleSource.Header).ToString();
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            Title = GlobalStrings.CustomRule;

            try
            {
                // This runs on postbacks too, because the save handler needs _spamSettings and
                // _theRule to be loaded.
                FillTheRule();

                if (IsPostBack)
                    return;

                FillRuleTypes();

                // When there is no id, or no rule matches it, the page is in add mode and the
                // controls keep their defaults.
                if (_theRule == null)
                    return;

                ddSource.SelectedValue = ((int) _theRule.RuleSource).ToString();
                // The rule items are shown one per line. Save reverses this by splitting the text
                // on line breaks.
                RuleTextSetting.Text = String.Join("\r\n", _theRule.RuleItems.ToArray());
                txtHeaderName.Text = _theRule.RuleArg;
                txtHeaderName.Visible = _theRule.RuleSource == CustomRuleSource.Header;
                RuleTypeSetting.SelectedValue = ((int) _theRule.RuleType).ToString();
                WeightSetting.Text = _theRule.SpamWeight.ToString();
                WeightSetting.Checked = _theRule.MatchMultiple;
                RuleNameSetting.Text = _theRule.RuleName;
            }
            catch
            {
                ResultFailure = GlobalStrings.FailedToLoad;
            }
        }

        private void FillTheRule()
        {
            _spamSettings = RemoteWrapper.GetGlobalSpamSettings(Global.CurrentUser);

            string id = String.Empty;
            if (Request.QueryString["id"] != null)
                id = Request.QueryString["id"];

            // A missing or empty id leaves _theRule null, which means a new rule will be created.
            if (id == String.Empty)
                return;

            // A string == comparison is an exact, case-sensitive match. FirstOrDefault returns
            // null for an unknown id, which also leads to add mode. Because the rule comes from
            // the loaded collection, the edits in Save change that collection entry directly.
            _theRule = _spamSettings.SpamCheckSettings.spamCheckCustomBodyRuleSettings.RulesCollection.FirstOrDefault(cbr => cbr.RuleId == id);
        }

        private void FillRuleTypes()
        {
            // The lists are cleared first so that they are never duplicated. Each value is the
            // enum's integer as text, which Page_Load sets and SelectedValueInt reads back.
            RuleTypeSetting.Items.Clear();
            RuleTypeSetting.Items.Add(GlobalStrings.Contains, ((int) CustomBodyRuleType.Contains).ToString());
            RuleTypeSetting.Items.Add(GlobalStrings.Wildcard, ((int) CustomBodyRuleType.WildCard).ToString());
            RuleTypeSetting.Items.Add(GlobalStrings.RegularExpression, ((int) CustomBodyRuleType.RegularExpression).ToString());

            ddSource.Items.Clear();
            ddSource.Items.Add(GlobalStrings.Header, ((int) CustomRuleSource.Header).ToString());
            ddSource.Items.Add(GlobalStrings.Body, ((int) CustomRuleSource.Body).ToString());
            ddSource.Items.Add(GlobalStrings.RawContent, ((int) CustomRuleSource.Raw).ToString());
        }

        private void SaveButtonOnClick(object sender, EventArgs args)
        {
            #region Save

            bool fail = false;
            try
            {
                // Returning here skips the close script, so the popup stays open when validation
                // fails.
                if (!ValidateSettings())
                    return;

                if (_theRule != null)
                {
                    // "\r\n" is turned into "\n" first, so text with either kind of line ending
                    // splits into one item per line.
                    _theRule.RuleItems = new List<string>(RuleTextSetting.Text.Replace("\r\n", "\n").SplitAndTrim('\n'));
                    // .Value assumes that both drop-downs have a selection. A missing value throws
                    // and is handled by the catch below.
                    _theRule.RuleType = (CustomBodyRuleType) RuleTypeSetting.SelectedValueInt.Value;
                    _theRule.RuleSource = (CustomRuleSource) ddSource.SelectedValueInt.Value;
                    _theRule.RuleArg = txtHeaderName.Text;
                    // For example, "10" gives a weight of 10. Non-numeric text such as "abc"
                    // throws a FormatException, which the catch reports as a failed save.
                    _theRule.SpamWeight = int.Parse(WeightSetting.Text);
                    _theRule.RuleName = RuleNameSetting.Text;
                    _theRule.MatchMultiple = WeightSetting.Checked;
                    AdministrativeLog.Instance.Log(String.Format("Antispam custom rules edited by '{0}'", Global.CurrentAdmin), EvbeDex.Common.Logging.LogLevels.Information);
                }
                else
                {
                    _theRule = new CustomBodyRule
                    {
                        RuleId = Guid.NewGuid().ToString("n"),
                        RuleItems = new List<string>(RuleTextSetting.Text.Replace("\r\n", "\n").SplitAndTrim('\n')),
                        RuleType = (CustomBodyRuleType) RuleTypeSetting.SelectedValueInt.Value,
                        RuleSource = (CustomRuleSource) ddSource.SelectedValueInt.Value,
                        SpamWeight = int.Parse(WeightSetting.Text),
                        RuleName = RuleNameSetting.Text,
                        RuleArg = txtHeaderName.Text,
                        MatchMultiple = WeightSetting.Checked
                    };
                    // A new rule exists in the settings only after it is added here and the
                    // settings are saved below.
                    _spamSettings.SpamCheckSettings.spamCheckCustomBodyRuleSettings.RulesCollection.Add(_theRule);
                    AdministrativeLog.Instance.Log(String.Format("Antispam custom rule added by '{0}'", Global.CurrentAdmin));
                }
                // The whole spam settings object is written back, including all the other rules
                // and settings it holds.
                RemoteWrapper.SetGlobalSpamSettings(Global.CurrentUser, _spamSettings);
            }
            catch
            {
                fail = true;
                ResultFailure = GlobalStrings.FailedToSaveSettings;
            }

            // The popup closes only when the save succeeded. On failure it stays open and shows
            // the error message.
            if (!fail)
                ScriptManager.RegisterStartupScript(this, GetType(), "closepopup", "ClosePopup();", true);

            #endregion
        }
    }
}
