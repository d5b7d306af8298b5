namespace RenbeRix.Reports {
    
    
    public partial class frmAddCustomReport
    {
        protected global::EvbeDex.Web.Controls.ButtonBarIcon SaveCustomReport;
        
        protected global::Telerik.Web.UI.RadTabStrip TabStrip;
        
        protected global::Telerik.Web.UI.RadTab tabCustomReport;
        
        protected global::EvbeDex.HyperControls.TextSetting txtName;
        
        protected global::EvbeDex.HyperControls.DropDownSetting drpDateRange;

    }
}
