namespace RenbeRix.SystemAdmin
{
    public partial class frmActiveSyncMailboxes
    {
        protected global::RenbeRix.UserControls.SearchBar SearchBar;
        protected global::EvbeDex.Web.Controls.ButtonBarIcon btnAdd;
        protected global::EvbeDex.Web.Controls.ButtonBarDeleteIcon btnDelete;
        protected global::EvbeDex.Web.Controls.HyperContextMenu HyperContextMenu1;
        protected global::System.Web.UI.UpdatePanel UpdatePanel1;
        protected global::EvbeDex.HyperControls.HyperGrid HyperGrid1;
        protected global::System.Web.UI.WebControls.LinkButton lnkRefresh;
    }
}
