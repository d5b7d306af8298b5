namespace RenbeRix.Common.Controls
{
	public partial class LoadingMessage
	{
		protected System.Web.UI.WebControls.Image Image1;
	}
}
