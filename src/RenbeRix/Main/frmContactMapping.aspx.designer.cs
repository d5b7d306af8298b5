namespace RenbeRix.Main
{
    public partial class frmContactMapping
    {
        protected global::EvbeDex.Web.WebControls.MenuBar menuContact;

        protected global::EvbeDex.Web.WebControls.MenuItem btnNext;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl tdMapFieldsContainer;
    }
}
