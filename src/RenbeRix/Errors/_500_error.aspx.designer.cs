namespace RenbeRix.Errors
{
  public partial class _500_error
  {
    protected global::System.Web.UI.HtmlControls.HtmlHead Head1;

    protected global::System.Web.UI.HtmlControls.HtmlForm form1;

    protected global::System.Web.UI.WebControls.Literal txtException;
  }
}
