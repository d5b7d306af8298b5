namespace RenbeRix.SystemAdmin
{
    public partial class frmFailoverSettings
    {
        protected global::EvbeDex.Web.Controls.ButtonBarDeleteIcon btnDelete;
        protected global::EvbeDex.Web.WebControls.MenuContext contextMenuFailoverSettings;
        protected global::EvbeDex.HyperControls.HyperGrid HyperGrid1;
        protected global::EvbeDex.Web.Controls.WarningMessage FailoverNotEnabledWarning;
        protected global::EvbeDex.Web.Controls.WarningMessage FailoverAddServerWarning;
    }
}
