namespace RenbeRix.Common.Controls.Keyoti
{
	public partial class Spellchecker
	{
		protected System.Web.UI.HtmlControls.HtmlForm frmSpellchecker;
	}
}
