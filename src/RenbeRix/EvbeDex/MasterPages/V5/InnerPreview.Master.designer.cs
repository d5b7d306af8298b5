namespace EvbeDex.MasterPages.V5
{
    public partial class InnerPreview
    {
        protected global::System.Web.UI.HtmlControls.HtmlHead head1;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::EvbeDex.Web.Controls.JavascriptIncludeControl Scripts1;
        protected global::System.Web.UI.ScriptManager ScriptManager1;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl Header;
        protected global::System.Web.UI.WebControls.ContentPlaceHolder BrPH;
        protected global::System.Web.UI.WebControls.ContentPlaceHolder BPH;
        protected global::System.Web.UI.UpdatePanel UpdatePanel3;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl PageTitle;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl ButtonRow;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl ShareInfo;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl TabStrip;
        protected global::System.Web.UI.WebControls.ContentPlaceHolder TPH;
        protected global::System.Web.UI.WebControls.ContentPlaceHolder MPH;
        protected global::System.Web.UI.WebControls.ContentPlaceHolder Scripts;
        protected global::System.Web.UI.WebControls.ContentPlaceHolder NavPH;
        protected global::System.Web.UI.WebControls.ContentPlaceHolder CntPH;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl Footer;
    }
}
