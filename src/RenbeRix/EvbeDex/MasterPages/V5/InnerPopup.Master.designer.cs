namespace EvbeDex.MasterPages.V5
{
    public partial class InnerPopup
    {
        protected global::System.Web.UI.HtmlControls.HtmlHead head1;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.ScriptManager ScriptManager1;
        protected global::System.Web.UI.UpdatePanel UpdatePanel1;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl TipTextDiv;
        protected global::System.Web.UI.WebControls.Literal litTipText;
        protected global::System.Web.UI.WebControls.ContentPlaceHolder TPH;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl FilterBar;
        protected global::System.Web.UI.WebControls.ContentPlaceHolder FPH;
        protected global::System.Web.UI.WebControls.ContentPlaceHolder MPH;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl Button;
        protected global::System.Web.UI.WebControls.ContentPlaceHolder BrPH;
        protected global::System.Web.UI.WebControls.ContentPlaceHolder BPH;
        protected global::EvbeDex.Web.Controls.JavascriptIncludeControl Scripts1;
        protected global::System.Web.UI.WebControls.ContentPlaceHolder Scripts;
    }
}
