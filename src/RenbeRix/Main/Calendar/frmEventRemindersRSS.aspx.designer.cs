namespace RenbeRix.Main.Calendar
{
	public partial class frmEventRemindersRSS
	{
		protected global::System.Web.UI.HtmlControls.HtmlForm form1;

		protected global::System.Web.UI.WebControls.Label lblMessage;
	}
}
