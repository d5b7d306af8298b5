namespace RenbeRix.UserControls
{
    public partial class DeleteConfirmation
    {
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl Button;

        protected global::EvbeDex.Web.Controls.ButtonBarIcon CancelButton;

        protected global::EvbeDex.Web.Controls.ButtonBarIcon SaveButton;

        protected global::EvbeDex.Web.Controls.GlobalizedCheckbox chkHide;

        protected global::System.Web.UI.WebControls.Literal HeaderText;
    }
}
