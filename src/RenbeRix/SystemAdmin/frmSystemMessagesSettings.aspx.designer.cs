namespace RenbeRix.SystemAdmin
{
    public partial class frmSystemMessagesSettings
    {
        protected global::EvbeDex.HyperControls.HyperTabStrip TabStrip;
        protected global::EvbeDex.HyperControls.HyperTabItem MessagesTab;
        protected global::EvbeDex.HyperControls.HyperPageView PageViewSystemMessages;
        protected global::System.Web.UI.WebControls.LinkButton lnkRefresh;
        protected global::EvbeDex.HyperControls.HyperGrid SystemMessagesGrid;
        protected global::EvbeDex.Web.WebControls.MenuContext contextSysMessages;
        protected global::EvbeDex.Web.WebControls.MenuItem btnEdit;
    }
}
