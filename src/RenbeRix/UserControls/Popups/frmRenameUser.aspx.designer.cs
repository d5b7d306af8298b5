namespace RenbeRix.UserControls.Popups
{
    public partial class frmRenameUser
    {
        protected EvbeDex.Web.Controls.ButtonBarIcon btnCancel;
        protected EvbeDex.Web.Controls.ButtonBarIcon btnOK;
        protected EvbeDex.HyperControls.SettingsContainer tempPassContainer;
        protected EvbeDex.HyperControls.TextSetting lblUserName;
        protected EvbeDex.HyperControls.TextSetting txtNewUserName;
    }
}
