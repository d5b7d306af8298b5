namespace RenbeRix.SystemAdmin
{
    public partial class frmPasswordPolicyCompliance
    {
        protected global::System.Web.UI.WebControls.LinkButton lnkRefresh;
        protected global::EvbeDex.Web.WebControls.MenuItem btnSendEmail;
        protected global::EvbeDex.Web.WebControls.MenuItem btnExportCSV;
        protected global::EvbeDex.Web.WebControls.MenuContext contextMenuPassword;
        protected global::EvbeDex.HyperControls.SuperHyperGrid HyperGrid1;
        protected global::RenbeRix.UserControls.SearchBar SearchBar;
    }
}
