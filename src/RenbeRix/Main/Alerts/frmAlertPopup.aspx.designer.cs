namespace RenbeRix.Main.Alerts
{
    public partial class frmAlertPopup
    {
        protected EvbeDex.Web.WebControls.MenuBar menuReminder;
        protected EvbeDex.Web.WebControls.MenuItem btnDismiss;
        protected EvbeDex.Web.WebControls.MenuItem btnDismissAll;
        protected EvbeDex.Web.WebControls.MenuItem menuSnooze;
        protected EvbeDex.Web.WebControls.MenuContext contextUser;
        protected EvbeDex.Web.WebControls.MenuContext contextDomain;
        protected EvbeDex.Web.WebControls.MenuContext contextSystem;
        protected EvbeDex.Web.WebControls.MenuContext contextSnooze;
        protected System.Web.UI.UpdatePanel UpdatePanel;
        protected EvbeDex.HyperControls.HyperTabStrip TabStrip;
        protected EvbeDex.HyperControls.HyperTabItem tabUser;
        protected EvbeDex.HyperControls.HyperTabItem tabDomain;
        protected EvbeDex.HyperControls.HyperTabItem tabSystem;
        protected EvbeDex.HyperControls.HyperTabItem tabSnooze;
        protected System.Web.UI.UpdatePanel UP1;
        protected EvbeDex.HyperControls.HyperGrid HyperGridUser;
        protected EvbeDex.HyperControls.HyperGrid HyperGridDomain;
        protected EvbeDex.HyperControls.HyperGrid HyperGridSystem;
        protected EvbeDex.HyperControls.HyperGrid HyperGridSnooze;
        protected System.Web.UI.WebControls.Label lblInfoUser;
        protected System.Web.UI.WebControls.Label lblInfoSystem;
        protected System.Web.UI.WebControls.Label lblInfoSnooze;
        protected System.Web.UI.WebControls.Label lblInfoDomain;
    }
}
