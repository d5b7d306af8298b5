namespace RenbeRix.SystemAdmin
{
    public partial class frmDashboardSystem
    {
        protected global::EvbeDex.HyperControls.HyperTabStrip TabStrip;
        protected global::EvbeDex.HyperControls.HyperTabItem Tab1;
        protected global::EvbeDex.HyperControls.HyperTabItem Tab3;
        protected global::EvbeDex.HyperControls.HyperMultiPage MP1;
        protected global::EvbeDex.HyperControls.HyperPageView PageViewServer;
        protected global::System.Web.UI.UpdatePanel UpdatePanel1;
        protected global::System.Web.UI.Timer refreshClient;
        protected global::EvbeDex.HyperControls.SettingsHeader serverStatus;
        protected global::EvbeDex.HyperControls.TextSetting lblStartTime;
        protected global::EvbeDex.HyperControls.TextSetting lblUpTime;
        protected global::EvbeDex.HyperControls.SettingsHeader DNS;
        protected global::EvbeDex.HyperControls.TextSetting lblTotalCached;
        protected global::EvbeDex.HyperControls.TextSetting lblHitsMisses;
        protected global::EvbeDex.HyperControls.SettingsHeader CPU;
        protected global::EvbeDex.HyperControls.TextSetting txtCPU;
        protected global::EvbeDex.HyperControls.SettingsHeader Memory;
        protected global::EvbeDex.HyperControls.TextSetting txtMemory;
        protected global::EvbeDex.HyperControls.HyperPageView PageViewSecurity;
        protected global::System.Web.UI.WebControls.Literal litReport;
    }
}
