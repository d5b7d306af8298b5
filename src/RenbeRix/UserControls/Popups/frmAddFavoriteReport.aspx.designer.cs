namespace RenbeRix.UserControls.Popups
{
    public partial class frmAddFavoriteReport
    {
        protected global::System.Web.UI.WebControls.Label InjectScript;
        protected global::EvbeDex.Web.Controls.ButtonBarIcon CancelIcon;
        protected global::EvbeDex.Web.Controls.ButtonBarIcon AddFavoriteButton;
        protected global::EvbeDex.HyperControls.TextSetting lblReportItemCont;
        protected global::EvbeDex.HyperControls.TextSetting txtName;
        protected global::EvbeDex.HyperControls.DropDownSetting drpDateRange;
        protected global::EvbeDex.HyperControls.DropDownSetting drpRows;
        protected global::EvbeDex.HyperControls.DropDownSetting drpSortBy;
        protected global::EvbeDex.HyperControls.DropDownSetting drpSortOrder;
        protected global::EvbeDex.HyperControls.DropDownSetting drpChart;
        protected global::EvbeDex.HyperControls.DropDownSetting drpValue1;
        protected global::EvbeDex.HyperControls.DropDownSetting drpValue2;
        protected global::EvbeDex.HyperControls.DropDownSetting drpGroupBy;
        protected global::System.Web.UI.WebControls.Label lblID;
    }
}
