namespace RenbeRix.Common.Controls
{
	public partial class PluploadReceiver
	{
		protected System.Web.UI.HtmlControls.HtmlForm form1;
	}
}
