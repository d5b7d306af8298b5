namespace RenbeRix.UserControls.PanelBarTemplates
{
    public partial class Notes
    {
        protected global::System.Web.UI.WebControls.Literal HeaderText;
        protected global::EvbeDex.HyperControls.HyperTreeView treeNotes;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl Footer;
        protected global::EvbeDex.Web.Controls.ScriptBlock ScriptBlock1;
    }
}
