namespace RenbeRix.Main
{
    public partial class frmAddGoogleDrive
    {
        protected global::System.Web.UI.UpdatePanel PublishSettingsUpdatePanel;

        protected global::EvbeDex.Web.Controls.ButtonBarIcon CloseButton;

        protected global::EvbeDex.Web.Controls.ButtonBarIcon btnSave;

        protected global::EvbeDex.HyperControls.TextSetting txtDisplayName;

        protected global::System.Web.UI.WebControls.HiddenField txtAccessCode;
    }
}
