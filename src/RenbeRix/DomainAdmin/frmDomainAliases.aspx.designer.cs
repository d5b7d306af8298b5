namespace RenbeRix.DomainAdmin
{
    public partial class frmDomainAliases
    {
        protected global::EvbeDex.Web.WebControls.MenuBar menuDomainAliases;
        protected global::EvbeDex.Web.WebControls.MenuItem btnAdd;
        protected global::EvbeDex.Web.WebControls.MenuItem btnEdit;
        protected global::EvbeDex.Web.WebControls.MenuItem btnDelete;
        protected global::EvbeDex.Web.WebControls.MenuContext contextMenuDomainAliases;
        protected global::System.Web.UI.UpdatePanel UpdatePanel1;
        protected global::System.Web.UI.WebControls.LinkButton lnkRefresh;
        protected global::EvbeDex.HyperControls.HyperGrid HyperGrid1;
    }
}
