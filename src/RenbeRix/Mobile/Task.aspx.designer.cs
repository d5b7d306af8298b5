namespace RenbeRix.Mobile
{
    public partial class Task
    {
        protected global::System.Web.UI.WebControls.Label lblHeaderTitle;

        protected global::System.Web.UI.WebControls.HiddenField NavHistory;

        protected global::System.Web.UI.WebControls.HiddenField TaskParameter;

        protected global::System.Web.UI.WebControls.HiddenField NewCategoryItem;

        protected global::System.Web.UI.ScriptManager ScriptManager1;

        protected global::System.Web.UI.WebControls.Literal ltrlTask;
    }
}
