namespace EvbeDex.MasterPages.V5
{
    public partial class InnerSplit
    {
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
        protected global::System.Web.UI.HtmlControls.HtmlForm form;
        protected global::System.Web.UI.ScriptManager ScriptManager1;
        protected global::EvbeDex.Web.Controls.JavascriptIncludeControl Scripts1;
        protected global::System.Web.UI.UpdatePanel UpdatePanel1;
        protected global::EvbeDex.Web.Controls.CustomPageTitle CustomPageTitle1;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl FilterBar;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl ShareInfo;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl Footer;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl FooterVert;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl ContentFrame;
        protected global::System.Web.UI.WebControls.ContentPlaceHolder Scripts;
        protected global::System.Web.UI.WebControls.ContentPlaceHolder ShPH;
        protected global::System.Web.UI.WebControls.ContentPlaceHolder MPH;
        protected global::System.Web.UI.WebControls.ContentPlaceHolder BPH;
        protected global::System.Web.UI.WebControls.ContentPlaceHolder BrPH;
        protected global::System.Web.UI.WebControls.ContentPlaceHolder SPH;
        protected global::System.Web.UI.WebControls.ContentPlaceHolder NavPH;
        protected global::System.Web.UI.WebControls.ContentPlaceHolder CntPH;
        protected global::System.Web.UI.WebControls.ContentPlaceHolder M2PH;
        protected global::EvbeDex.HyperControls.HyperSplitter Split;
        protected global::EvbeDex.HyperControls.HyperPane Frame;
        protected global::EvbeDex.HyperControls.HyperPane SB;
        protected global::EvbeDex.HyperControls.HyperPane GP;
    }
}
