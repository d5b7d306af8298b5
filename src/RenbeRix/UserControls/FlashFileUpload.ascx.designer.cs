namespace RenbeRix.UserControls
{
    public partial class FlashFileUpload
    {
        protected global::EvbeDex.HyperControls.SettingsContainer SettingsContainer;
        protected global::EvbeDex.HyperControls.ExtensibleSetting ExtensibleSetting1;
        protected global::EvbeDex.Web.Controls.GlobalizedCheckbox OverwriteExistingCheckbox;
        protected global::EvbeDex.HyperControls.SettingsContainer ProgressContainer;
        protected global::EvbeDex.HyperControls.ExtensibleSetting ProgressSetting;
        protected global::EvbeDex.HyperControls.ExtensibleSetting OverallProgressSetting;
        protected global::EvbeDex.HyperControls.ExtensibleSetting FileUploadProgressDetailsSetting;
        protected global::EvbeDex.HyperControls.MultiLineTextSetting FilesUploadedLog;
        protected global::System.Web.UI.WebControls.HiddenField uploadValidationToken;
    }
}
