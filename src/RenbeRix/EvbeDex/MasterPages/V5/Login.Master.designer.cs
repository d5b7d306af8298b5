namespace EvbeDex.MasterPages.V5
{
    public partial class Login
    {
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
        protected global::EvbeDex.Web.Controls.FavIconControl FavIcon1;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::EvbeDex.Web.Controls.GlobalizedLabel Glbl6;
        protected global::System.Web.UI.WebControls.ContentPlaceHolder MPH;
        protected global::System.Web.UI.WebControls.Literal lblCopyright;
        protected global::System.Web.UI.WebControls.Literal DynamicLinks;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl TipTextDiv;
        protected global::System.Web.UI.WebControls.Literal litTipText;
        protected global::System.Web.UI.WebControls.Literal litSubText;
        protected global::System.Web.UI.WebControls.Literal litCookieDisclaimer;
        protected global::EvbeDex.Web.Controls.JavascriptIncludeControl Scripts1;
        protected global::System.Web.UI.WebControls.ContentPlaceHolder Scripts;
        protected global::System.Web.UI.WebControls.ContentPlaceHolder helpLink;
    }
}
