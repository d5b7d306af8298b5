namespace RenbeRix.SystemAdmin
{
    public partial class frmAddActiveSyncMailbox
    {
        protected global::EvbeDex.Web.Controls.ButtonBarIcon btnCancel;
        protected global::EvbeDex.Web.Controls.ButtonBarIcon btnSave;
        protected global::System.Web.UI.UpdatePanel UpdatePanel1;
        protected global::EvbeDex.HyperControls.SettingsContainer SettingsContainer1;
        protected global::EvbeDex.HyperControls.TextSetting txtEmail;
    }
}
