namespace RenbeRix.Mobile
{
    public partial class Contact
    {
        protected global::System.Web.UI.WebControls.Label lblHeaderTitle;

        protected global::System.Web.UI.WebControls.HiddenField NavHistory;

        protected global::System.Web.UI.WebControls.HiddenField ContactParameters;

        protected global::System.Web.UI.WebControls.HiddenField NewCategoryItem;

        protected global::System.Web.UI.ScriptManager ScriptManager1;

        protected global::System.Web.UI.WebControls.Literal ltrlContact;
    }
}
