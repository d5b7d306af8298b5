/*
 * Edits theme settings (skin choice, three colours and custom CSS) at one of three levels picked
 * from the "level" query string and the caller's rights: system, domain or the current user.
 * Global, domain and user settings are fetched from RemoteWrapper on first use and cached for the
 * request, so the object edited in the save handler is the one written back. On first load the
 * controls are filled from the stored theme for that level; on save GetSkinSettings builds a new
 * ThemeSettings from the controls and the matching remote setter is called. After a save the
 * session theme and the theme cache are cleared and the parent page is told to reload. The
 * override radios enable or disable two of the tabs.
 */
using System;
using System.Web;
using System.Web.UI;
using ZallaLio.Config;
using ZallaLio.Config.GlobalSettings;
using ZallaLio.RemoteInterface.DataClasses;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Caching;
using RenbeRix.HelperClasses.Logs;
using static RenbeRix.HelperClasses.Strings;
using EvbeDex.Common.Logging;
using EvbeDex.HyperControls;
using EvbeDex.Web;
using EvbeDex.Web.Controls;
using EvbeDex.Web.HttpHandlers;
using EvbeDex.Web.XmlOverrides;
using EvbeDex.Web.WebControls;

namespace RenbeRix.Main
{
    public class frmSkinning : CustomPage
    {
        #region Controls

        protected EvbeDex.Web.WebControls.MenuBar menuSkins;
        protected EvbeDex.Web.WebControls.MenuItem btnSave;
        protected System.Web.UI.UpdatePanel Update2;
        protected EvbeDex.HyperControls.HyperTabStrip TabStrip;
        protected EvbeDex.HyperControls.HyperTabItem tabSettings;
        protected EvbeDex.HyperControls.HyperTabItem tabPalette;
        protected EvbeDex.HyperControls.HyperTabItem tabCss;
        protected System.Web.UI.UpdatePanel Update1;
        protected EvbeDex.HyperControls.HyperMultiPage MP1;
        protected EvbeDex.HyperControls.HyperPageView pageSettings;
        protected EvbeDex.HyperControls.SettingsContainer SettingsContainer1;
        protected EvbeDex.HyperControls.RadioSetting OverrideOffRadio;
        protected EvbeDex.HyperControls.RadioSetting OverrideOnRadio;
        protected EvbeDex.HyperControls.CheckBoxSetting chkEnableOverride;
        protected EvbeDex.HyperControls.SettingsContainer SettingsContainer4;
        protected EvbeDex.HyperControls.DropDownSetting lstSkins;
        protected EvbeDex.HyperControls.HyperPageView pageSwatches;
        protected EvbeDex.HyperControls.SettingsContainer SettingsContainer2;
        protected EvbeDex.Web.WebControls.ColorPickerSetting titleBarColor;
        protected EvbeDex.Web.WebControls.ColorPickerSetting buttonBarColor;
        protected EvbeDex.Web.WebControls.ColorPickerSetting linkColor;
        protected EvbeDex.HyperControls.HyperPageView pageCustomCss;
        protected EvbeDex.Web.Controls.WarningMessage CustomCssWarning;
        protected EvbeDex.HyperControls.SettingsContainer SettingsContainer3;
        protected EvbeDex.HyperControls.CheckBoxSetting chkEnableCustomCss;
        protected EvbeDex.HyperControls.MultiLineTextSetting txtCustomCss;
        protected System.Web.UI.WebControls.TextBox codeEditor;

        #endregion

        #region Objects

        private DomainSettingsData _domainSettings;
        private GlobalMailSettingsData _globalSettings;
        private UserMailSettingsData _userSettings;
        private bool _isDomainLevel;
        private bool _isSystemLevel;
        /// <summary>
        /// Used only to give the colour pickers their default values; it is never saved.
        /// </summary>
        private readonly ThemeSettings _defaultTheme = new ThemeSettings();

        /// <summary>
        /// Each getter calls the remote service on first use and then returns the cached object for
        /// the rest of the request, so changes made to it in btnSave_Click are what gets sent back.
        /// </summary>
        private GlobalMailSettingsData GlobalSettings => _globalSettings ?? (_globalSettings = RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser));
        private DomainSettingsData DomainSettings => _domainSettings ?? (_domainSettings = RemoteWrapper.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.Domain));
        private UserMailSettingsData UserSettings => _userSettings ?? (_userSettings = RemoteWrapper.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress));

        #endregion

        #region PageEvents

        protected override void OnInit(EventArgs e)
        {
            btnSave.Click += btnSave_Click;
            OverrideOnRadio.RadioButton.CheckedChanged += OverrideOnRadio_CheckedChanged;
            OverrideOffRadio.RadioButton.CheckedChanged += OverrideOffRadio_CheckedChanged;

            Load += Page_Load;

            // Adds a script tag for the "specific-behave" bundle to the page head on every
            // request, postbacks included.
            Page.Header.Controls.Add(new LiteralControl("<script type='text/javascript' src='" + JavascriptHandler.ScriptUrl("specific-behave") + "'></script>"));

            base.OnInit(e);
        }

        protected void Page_Load(object sender, System.EventArgs e)
        {
            Title = GlobalStrings.Personalization;
            OverrideOnRadio.Visible = true;
            OverrideOffRadio.Visible = true;

            titleBarColor.DefaultColorValue = _defaultTheme.variables.titleColor;
            buttonBarColor.DefaultColorValue = _defaultTheme.variables.buttonBarColor;
            linkColor.DefaultColorValue = _defaultTheme.variables.linkColor;

            // Must run on every request, before LoadSettings and before btnSave_Click, because the
            // level flags are plain fields that are not kept across postbacks and both methods
            // branch on them.
            GetAccessLevel();

            if (!IsPostBack)
                LoadSettings();

            // Runs after LoadSettings so the tabs follow the radio state just loaded; on postbacks
            // it reflects the posted radio values.
            UpdateTabs();
        }

        protected override void OnPreRender(EventArgs e)
        {
            // Picks the resource id for the custom CSS warning according to whether the current
            // session is impersonating.
            CustomCssWarning.ResourceIDPage = Global.IsImpersonating ? "WarningCustomCssImpersonated" : "WarningCustomCss";
            // Registers a setEditor() call to run in the browser on every render, full or partial.
            ScriptManager.RegisterStartupScript(this, GetType(), "setEditor", "setEditor();", true);

            base.OnPreRender(e);
        }

        private void UpdateTabs()
        {
            //These tabs are enabled when the radio on override is checked
            TabStrip.Tabs[1].Enabled = OverrideOnRadio.Checked;
            TabStrip.Tabs[2].Enabled = OverrideOnRadio.Checked;
        }

        private void OverrideOnRadio_CheckedChanged(object sender, EventArgs e)
        {
            UpdateTabs();
        }

        private void OverrideOffRadio_CheckedChanged(object sender, EventArgs e)
        {
            UpdateTabs();
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            // On validation failure nothing is written and the page shows the failure message.
            if (!ValidateSettings())
            {
                ResultFailure = GlobalStrings.FailedToSaveSettings;
                return;
            }

            // The two flags test different values of the same query-string key, so at most one is
            // true; when neither is set the current user's own theme is saved.
            if (_isSystemLevel)
            {
                GlobalSettings.SysAdminSettings.allowSkinSettingForDomains = chkEnableOverride.Checked;
                // At system level every list item uses the skin name as both text and value, so
                // storing Text here stores the same name that LoadSettings later matches by text.
                GlobalSettings.SysAdminSettings.defaultSkin = lstSkins.SelectedItem.Text;
                var settings = GetSkinSettings();
                settings.useDefault = false;//system level settings aren't default, they are default+
                // The theme is saved first, then the global mail settings carrying the changed
                // skin and domain-override fields.
                RemoteWrapper.SetSystemTheme(Global.CurrentUser, settings);
                RemoteWrapper.SetGlobalMailSettings(Global.CurrentUser, GlobalSettings);
                AdministrativeLog.Instance.Log( $"System level personalization changes made by '{Global.CurrentAdmin}'", LogLevels.Information);
            }
            else if (_isDomainLevel)
            {
                // When an item is selected, DefaultSkin ends up equal to its value whether or not
                // the comparisons hold, because an unchanged value is simply reassigned; with
                // nothing selected DefaultSkin is left as it was.
                if (lstSkins.SelectedItem != null && (DomainSettings.DefaultSkin != lstSkins.SelectedItem.Value || DomainSettings.AllowSkinSettingForUsers != chkEnableOverride.Checked))
                {
                    DomainSettings.DefaultSkin = lstSkins.SelectedItem.Value;
                }

                // The user-override flag and the whole theme are overwritten on every domain-level
                // save.
                DomainSettings.AllowSkinSettingForUsers = chkEnableOverride.Checked;
                DomainSettings.Theme = GetSkinSettings();
                RemoteWrapper.SetDomainSettings(Global.CurrentUser, Global.CurrentUser.Domain, DomainSettings);
                AdministrativeLog.Instance.Log( $"Domain level personalization changes made by '{Global.CurrentUser.EmailAddress}'", LogLevels.Information);
            }
            else
            {
                // At user level only the theme changes; the rest of the user's mail settings are
                // written back as fetched.
                UserSettings.Theme = GetSkinSettings();
                RemoteWrapper.SetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress, UserSettings);
            }

            // Clears the theme held in session state, and the cache below, so the new values are
            // read again on later requests.
            Session["Theme"] = null;

            ThemeSettingsCache.Clear(); //We need to make sure this is up to date if next call does not reload the skinning.

            ResultSuccess = GlobalStrings.SettingsSaved;
            // Asks the browser to reload the parent window's document after this response, so the
            // new theme applies to the enclosing page.
            ScriptManager.RegisterClientScriptBlock(Page, GetType(), "reload", "parent.document.location.reload(true);", true);
        }

        #endregion

        #region Methods

        private void GetAccessLevel()
        {
            // Domain level needs both level=domain and the domain-admin flag, and system level
            // needs level=system and a non-null CurrentAdmin; for example, level=domain from a
            // non-admin falls through to the user's own theme.
            _isDomainLevel = Request.QueryString["level"] == "domain" && Global.CurrentUser.SecurityFlags.IsDomainAdmin;

            _isSystemLevel = Request.QueryString["level"] == "system" && Global.CurrentAdmin != null;
        }

        private void LoadSettings()
        {
            if (_isSystemLevel)
            {
                RemoteWrapper.GetSystemTheme(Global.CurrentUser, out ThemeSettings settings);
                // Forcing useDefault to false makes SetSkinSettings check the override-on radio,
                // so UpdateTabs enables tabs 1 and 2 at system level even though both radios are
                // hidden just below.
                settings.useDefault = false;
                OverrideOffRadio.Visible = false;
                OverrideOnRadio.Visible = false;
                foreach (string skin in SkinXml.GetSTIF3Skins())
                    lstSkins.Items.Add(new System.Web.UI.WebControls.ListItem(skin, skin));

                // Matches on text against the stored default skin and stops at the first hit; with
                // no match the selection is left unchanged.
                foreach (System.Web.UI.WebControls.ListItem item in lstSkins.Items)
                {
                    if (item.Text == GlobalSettings.SysAdminSettings.defaultSkin)
                    {
                        lstSkins.SelectedValue = item.Text;
                        break;
                    }
                }
                chkEnableOverride.Checked = GlobalSettings.SysAdminSettings.allowSkinSettingForDomains;
                SetSkinSettings(settings);
            }
            else if (_isDomainLevel)
            {
                // The first entry's text comes from a localized string while its value is a fixed
                // English phrase; the matching loop below compares item.Value with the stored
                // DefaultSkin.
                lstSkins.Items.Add(new System.Web.UI.WebControls.ListItem(GlobalStrings.UseServerDefault, "Use Server Default"));
                foreach (string skin in SkinXml.GetSTIF3Skins())
                    lstSkins.Items.Add(new System.Web.UI.WebControls.ListItem(skin, skin));

                foreach (System.Web.UI.WebControls.ListItem item in lstSkins.Items)
                {
                    if (item.Value == DomainSettings.DefaultSkin)
                    {
                        lstSkins.SelectedValue = item.Value;
                        break;
                    }
                }
                // Only the domain level relabels the checkbox; the system level keeps the label
                // from the markup.
                chkEnableOverride.Text = GlobalStrings.AllowUserOverride;
                chkEnableOverride.Checked = DomainSettings.AllowSkinSettingForUsers;
                // A null domain theme makes SetSkinSettings return at once, leaving the controls
                // as they are.
                SetSkinSettings(DomainSettings.Theme);
            }
            else
            {
                // Users edit only their own theme, so the skin list and override checkbox are
                // hidden.
                lstSkins.Visible = false;
                chkEnableOverride.Visible = false;
                // Both radios get the same value here when the theme is not null, and
                // SetSkinSettings below overwrites them with opposite values; with no theme the
                // override-off radio is checked.
                OverrideOnRadio.Checked = UserSettings.Theme?.useDefault ?? false;
                OverrideOffRadio.Checked = UserSettings.Theme?.useDefault ?? true;
                SetSkinSettings(UserSettings.Theme);
            }
        }

        /// <summary>
        /// Returns a new object on each call; the nested initializer for variables sets the colours
        /// on the instance the ThemeSettings constructor creates rather than assigning a new one,
        /// and useDefault mirrors the override-off radio.
        /// </summary>
        private ThemeSettings GetSkinSettings()
        {
            return new ThemeSettings
            {
                useDefault = OverrideOffRadio.Checked,
                enableCustomCss = chkEnableCustomCss.Checked,
                customCssStr = codeEditor.Text,
                variables =
                {
                    titleColor = titleBarColor.Color,
                    buttonBarColor = buttonBarColor.Color,
                    linkColor = linkColor.Color
                }
            };
        }

        /// <summary>
        /// Inverse of GetSkinSettings: useDefault true checks the off radio and clears the on
        /// radio, which leaves tabs 1 and 2 disabled once UpdateTabs runs.
        /// </summary>
        private void SetSkinSettings(ThemeSettings theme)
        {
            // A null theme leaves every control at its current value.
            if (theme == null)
            {
                return;
            }

            OverrideOnRadio.Checked = !theme.useDefault;
            OverrideOffRadio.Checked = theme.useDefault;
            chkEnableCustomCss.Checked = theme.enableCustomCss;
            codeEditor.Text = theme.customCssStr;
            titleBarColor.Color = theme.variables.titleColor;
            buttonBarColor.Color = theme.variables.buttonBarColor;
            linkColor.Color = theme.variables.linkColor;
        }
        #endregion
    }
}
