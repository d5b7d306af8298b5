namespace RenbeRix.Common.Controls
{
	public partial class DeleteConfirmation
	{
		protected EvbeDex.Web.Controls.ButtonBarIcon CancelButton;
		protected EvbeDex.Web.Controls.ButtonBarIcon SaveButton;
		protected System.Web.UI.WebControls.Literal HeaderText;
	}
}
