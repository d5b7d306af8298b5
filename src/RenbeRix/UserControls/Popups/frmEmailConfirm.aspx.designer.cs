namespace RenbeRix.UserControls.Popups
{
    public partial class frmEmailConfirm
    {
        protected EvbeDex.Web.Controls.ButtonBarIcon CancelButton;
        protected EvbeDex.Web.Controls.ButtonBarIcon ConfirmButton;
        protected System.Web.UI.WebControls.Label InjectScript;
        protected EvbeDex.HyperControls.SettingsContainer SettingsContainer1;
        protected EvbeDex.HyperControls.SettingsHeader lblConfirm;
    }
}
