namespace RenbeRix.UserControls
{
	public partial class SearchBar
	{
		protected global::System.Web.UI.WebControls.Label FilterBoxLabel;

		protected global::EvbeDex.Web.Controls.ButtonBarImageIcon btnGo;

		protected global::EvbeDex.Web.Controls.ButtonBarImageIcon btnClear;

		protected global::System.Web.UI.WebControls.TextBox FilterBox;

		protected global::EvbeDex.Web.Controls.ScriptBlock filterbarScripts;
	}
}
