namespace RenbeRix.UserControls.PanelBarTemplates
{
    public partial class Events
    {
        protected global::System.Web.UI.WebControls.Literal HeaderText;

        protected global::EvbeDex.HyperControls.HyperMenu menuEventContext;

        protected global::EvbeDex.HyperControls.HyperMenu menuEventActions;

        protected global::EvbeDex.HyperControls.HyperMenuItem menuEventActionsMenu;

        protected global::EvbeDex.HyperControls.HyperTreeView treeEvent;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl Footer;

        protected global::EvbeDex.Web.Controls.ScriptBlock ScriptBlock1;
    }
}
