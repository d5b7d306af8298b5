namespace RenbeRix.Main
{
    public partial class frmCategoryFilter
    {
        protected global::System.Web.UI.UpdatePanel ListsUpdatePanel;

        protected global::EvbeDex.Web.Controls.ButtonBarIcon CancelTextImageButton;

        protected global::EvbeDex.Web.Controls.ButtonBarIcon OKImageButton;

        protected global::System.Web.UI.UpdatePanel UP1;

        protected global::EvbeDex.Web.Controls.HyperContextMenu HyperContextMenu1;

        protected global::EvbeDex.HyperControls.HyperGrid HyperGrid1;
    }
}
