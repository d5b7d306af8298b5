namespace RenbeRix.SystemAdmin
{
	public partial class frmDomains
	{
		protected global::EvbeDex.Web.Controls.ButtonBarIcon btnNewDomain;

		protected global::EvbeDex.Web.Controls.ButtonBarEditIcon btnEdit;

		protected global::EvbeDex.Web.Controls.ButtonBarDeleteIcon btnDelete;

		protected global::EvbeDex.Web.Controls.ButtonBarIcon btnManage;

		protected global::RenbeRix.UserControls.SearchBar searchBar;

		protected global::EvbeDex.Web.Controls.HyperContextMenu HyperContextMenu1;

		protected global::System.Web.UI.UpdatePanel UpdatePanel1;

		protected global::EvbeDex.HyperControls.SuperHyperGrid HyperGrid1;

		protected global::System.Web.UI.WebControls.LinkButton lnkRefresh;
	}
}
