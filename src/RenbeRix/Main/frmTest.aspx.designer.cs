namespace RenbeRix.Main
{
    public partial class frmTest
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.TextBox txtInput;

        protected global::System.Web.UI.WebControls.Button btnStart;

        protected global::System.Web.UI.WebControls.Label lblResults;
    }
}
