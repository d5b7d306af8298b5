namespace RenbeRix.Main
{
    public partial class frmGAL
    {
        protected global::EvbeDex.Web.Controls.ButtonBarEditIcon btnEdit;
        protected global::EvbeDex.Web.Controls.ButtonBarIcon OutlookButton;
        protected global::EvbeDex.Web.Controls.ButtonBarIcon btnNewMessage;
        protected global::EvbeDex.HyperControls.HyperMenu menuActions;
        protected global::EvbeDex.HyperControls.HyperMenuItem menuImportExport;
        protected global::EvbeDex.HyperControls.HyperMenuItem menuExportAll;
        protected global::EvbeDex.HyperControls.HyperMenuItem menuExport;
        protected global::EvbeDex.Web.Controls.ButtonBarIcon btnShowHideSearchBar;
        protected global::EvbeDex.Web.Controls.GlobalizedLabel lblSearch;
        protected global::System.Web.UI.WebControls.TextBox txtSearchString;
        protected global::System.Web.UI.WebControls.DropDownList ddSearchType;
        protected global::EvbeDex.Web.Controls.ButtonBarIcon btnGo;
        protected global::EvbeDex.Web.Controls.ButtonBarIcon btnClear;
        protected global::System.Web.UI.WebControls.Literal ShareLiteral;
        protected global::EvbeDex.Web.Controls.HyperContextMenu HyperContextMenu1;
        protected global::System.Web.UI.UpdatePanel UpdatePanel1;
        protected global::EvbeDex.HyperControls.HyperGrid HyperGrid1;
        protected global::System.Web.UI.UpdatePanel UpdatePanel2;
        protected global::EvbeDex.HyperControls.HyperPager HyperPager1;
        protected global::System.Web.UI.UpdatePanel UpdatePanel3;
        protected global::System.Web.UI.WebControls.Label CounterLabel;
    }
}
