namespace RenbeRix.SystemAdmin
{
    public partial class frmDefaultUserSettings
    {
        protected global::EvbeDex.Web.WebControls.MenuBar menuDefaultUserSettings;
        protected global::EvbeDex.Web.WebControls.MenuItem btnSave;
        protected global::EvbeDex.HyperControls.HyperTabStrip TabStrip;
        protected global::EvbeDex.HyperControls.HyperTabItem tabUser;
        protected global::EvbeDex.HyperControls.HyperTabItem tabDisplay;
        protected global::EvbeDex.HyperControls.HyperTabItem tabCompose;
        protected global::EvbeDex.HyperControls.HyperTabItem tabForward;
        protected global::EvbeDex.HyperControls.HyperTabItem tabThrottle;
        protected global::EvbeDex.HyperControls.HyperTabItem tabPlusAddress;
        protected global::EvbeDex.HyperControls.HyperTabItem tabServiceAccess;
        protected global::System.Web.UI.UpdatePanel UpdatePanel1;
        protected global::RenbeRix.UserControls.UserSettings wucUserSettings;
    }
}
