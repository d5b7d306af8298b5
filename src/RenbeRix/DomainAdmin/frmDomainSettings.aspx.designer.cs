namespace RenbeRix.DomainAdmin
{
    public partial class frmDomainSettings
    {
        protected EvbeDex.Web.WebControls.MenuBar menuDomainSettings;
        protected EvbeDex.Web.WebControls.MenuItem btnSave;
        protected EvbeDex.Web.WebControls.MenuItem btnPreview;
        protected EvbeDex.HyperControls.HyperTabStrip TabStrip;
        protected EvbeDex.HyperControls.HyperTabItem tabNoSettings;
        protected EvbeDex.HyperControls.HyperTabItem tabRedirect;
        protected EvbeDex.HyperControls.HyperTabItem tabDomainInfo;
        protected EvbeDex.HyperControls.HyperTabItem tabSharing;
        protected EvbeDex.HyperControls.HyperTabItem tabMailingLists;
        protected EvbeDex.HyperControls.HyperTabItem tabGAL;
        protected EvbeDex.HyperControls.HyperMultiPage MP1;
        protected EvbeDex.HyperControls.HyperPageView PageViewDomainInfo;
        protected EvbeDex.HyperControls.SettingsContainer SettingsContainer4;
        protected EvbeDex.HyperControls.TextCheckBoxSetting ctxSupportURL;
        protected EvbeDex.HyperControls.TextSetting txtSupportText;
        protected EvbeDex.HyperControls.TextCheckBoxSetting ctxLoginText;
        protected RenbeRix.UserControls.ImageUploadSettingEx LogoUpload;
        protected System.Web.UI.WebControls.Button btnUpload;
        protected EvbeDex.HyperControls.SettingsContainer SettingsContainer5;
        protected EvbeDex.HyperControls.CheckBoxSetting chkLoginHTML;
        protected System.Web.UI.WebControls.TextBox codeEditor;
        protected EvbeDex.HyperControls.HyperPageView PageViewRedirect;
        protected EvbeDex.HyperControls.SettingsContainer SettingsContainer1;
        protected EvbeDex.HyperControls.TextSetting lblDefaults;
        protected EvbeDex.HyperControls.TextCheckBoxSetting txtDomainUrl;
        protected EvbeDex.HyperControls.CheckBoxSetting chkOverride;
        protected EvbeDex.HyperControls.HyperPageView PageViewSharing;
        protected EvbeDex.HyperControls.SettingsContainer SettingsContainer2;
        protected EvbeDex.HyperControls.CheckBoxSetting chkAllowAvailability;
        protected EvbeDex.HyperControls.HyperPageView PageViewMailingLists;
        protected EvbeDex.HyperControls.SettingsContainer MailingListsContainer;
        protected EvbeDex.HyperControls.TextCheckBoxSetting txtMailingListHostHeader;
        protected EvbeDex.HyperControls.NumberCheckBoxSetting txtDisableDelivery;
        protected EvbeDex.HyperControls.HyperPageView PageViewGAL;
        protected EvbeDex.HyperControls.SettingsContainer GALContainer;
        protected EvbeDex.HyperControls.CheckBoxSetting chkMListGal;
        protected EvbeDex.HyperControls.CheckBoxSetting chkAliasGal;
        protected EvbeDex.HyperControls.HyperPageView PageViewNoSettings;
        protected EvbeDex.HyperControls.SettingsContainer SettingsContainer3;
        protected EvbeDex.Web.Controls.JavascriptIncludeControl DropScript;
    }
}
