namespace RenbeRix.UserControls.Popups
{
    public partial class frmActivate
    {
        protected EvbeDex.Web.Controls.ButtonBarIcon btnCancel;
        protected EvbeDex.Web.Controls.ButtonBarIcon btnNext;
        protected EvbeDex.HyperControls.SettingsContainer scLicenseKey;
        protected EvbeDex.HyperControls.TextSetting txtLicenseKey;
        protected EvbeDex.HyperControls.SettingsContainer scLogin;
        protected EvbeDex.HyperControls.TextSetting txtEmailAddress;
        protected EvbeDex.HyperControls.PasswordSetting txtPassword;
        protected System.Web.UI.WebControls.Literal lblNote;
    }
}
