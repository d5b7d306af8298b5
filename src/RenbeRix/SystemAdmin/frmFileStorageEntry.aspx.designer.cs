namespace RenbeRix.SystemAdmin
{
    public partial class frmFileStorageEntry
    {
        protected global::EvbeDex.Web.Controls.ButtonBarIcon CancelButton;
        protected global::EvbeDex.Web.Controls.ButtonBarIcon SaveButton;
        protected global::EvbeDex.HyperControls.SettingsContainer EntrySettingsContainer;
        protected global::EvbeDex.HyperControls.TextSetting ExtensionSetting;
        protected global::EvbeDex.HyperControls.TextSetting DescriptionSetting;
    }
}
