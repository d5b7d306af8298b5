namespace RenbeRix.Mobile
{
    public partial class ViewContact
    {
        protected global::System.Web.UI.WebControls.Label lblHeaderTitle;

        protected global::System.Web.UI.WebControls.HiddenField NavHistory;

        protected global::System.Web.UI.WebControls.HiddenField ContactParameters;

        protected global::System.Web.UI.ScriptManager ScriptManager1;

        protected global::System.Web.UI.WebControls.Literal ltrlContactView;
    }
}
