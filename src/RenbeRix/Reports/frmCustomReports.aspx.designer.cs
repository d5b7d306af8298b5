namespace RenbeRix.Reports {

	public partial class frmCustomReports {

		protected global::EvbeDex.Web.WebControls.MenuBar menuCustomReports;

		protected global::EvbeDex.Web.WebControls.MenuItem btnNew;

		protected global::EvbeDex.Web.WebControls.MenuItem btnEdit;

		protected global::EvbeDex.Web.WebControls.MenuItem btnDelete;

		protected global::EvbeDex.Web.WebControls.MenuContext contextCustomReports;

		protected global::EvbeDex.Web.Controls.HyperContextMenu HyperContextMenu1;

		protected global::System.Web.UI.UpdatePanel GridUpdatePanel;

		protected global::EvbeDex.HyperControls.HyperGrid HyperGrid1;
	}
}
