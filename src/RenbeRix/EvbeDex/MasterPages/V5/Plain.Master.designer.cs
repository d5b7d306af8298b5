namespace EvbeDex.MasterPages.V5
{
    public partial class Plain
    {
        protected global::System.Web.UI.HtmlControls.HtmlHead head1;
        protected global::EvbeDex.Web.Controls.FavIconControl FavIconControl1;
        protected global::EvbeDex.Web.Controls.JavascriptIncludeControl Scripts1;
        protected global::System.Web.UI.WebControls.ContentPlaceHolder Scripts;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.ContentPlaceHolder MPH;
    }
}
