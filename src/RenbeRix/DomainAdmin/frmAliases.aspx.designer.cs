namespace RenbeRix.DomainAdmin
{
	public partial class frmAliases
	{
		protected global::EvbeDex.Web.WebControls.MenuBar menuAliases;
		protected global::EvbeDex.Web.WebControls.MenuItem btnAdd;
		protected global::EvbeDex.Web.WebControls.MenuItem btnCatchAll;
		protected global::EvbeDex.Web.WebControls.MenuItem btnEdit;
		protected global::EvbeDex.Web.WebControls.MenuItem btnDelete;
		protected global::EvbeDex.Web.WebControls.MenuContext contextMenuAliases;
		protected global::RenbeRix.UserControls.SearchBar SearchBar;
		protected global::EvbeDex.Web.Controls.HyperContextMenu HyperContextMenu1;
		protected global::System.Web.UI.UpdatePanel UpdatePanel1;
		protected global::System.Web.UI.WebControls.LinkButton lnkRefresh;
		protected global::EvbeDex.HyperControls.HyperGrid HyperGrid1;
	}
}
