namespace RenbeRix.Main
{
    public partial class frmChangePasswordWizard
    {
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divNormalPage;
        protected global::EvbeDex.Web.Controls.ButtonBarIcon SaveTextImageButton;
        protected global::EvbeDex.Web.Controls.GlobalizedLabel lblWelcomeMessage;
        protected global::EvbeDex.HyperControls.SettingsContainer tblPage1;
        protected global::EvbeDex.HyperControls.TextSetting lblUsername;
        protected global::EvbeDex.HyperControls.PasswordSetting txtOldPassword;
        protected global::EvbeDex.HyperControls.PasswordSetting txtNewPassword;
        protected global::EvbeDex.HyperControls.PasswordSetting txtConfNewPassword;
    }
}
