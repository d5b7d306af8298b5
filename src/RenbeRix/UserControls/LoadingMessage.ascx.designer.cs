namespace RenbeRix.UserControls
{
    public partial class LoadingMessage
    {
        protected global::System.Web.UI.WebControls.Image Image1;

        protected global::EvbeDex.Web.Controls.GlobalizedLabel lblLoading;

        protected global::EvbeDex.Web.Controls.GlobalizedLabel GlobalizedLabel1;

        protected global::System.Web.UI.WebControls.Image Image2;
    }
}
