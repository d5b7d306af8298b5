namespace RenbeRix.Errors
{
  public partial class _404_error
  {
    protected global::System.Web.UI.HtmlControls.HtmlHead Head1;

    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
  }
}
