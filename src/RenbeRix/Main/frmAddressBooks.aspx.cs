/*
 * Page class for the address-books form. The constructor picks the Standard skin part. OnInit sets
 * the title placeholder and attaches Page_Load before the base init runs. Page_Load has an empty
 * body, so no page-specific work happens on load. The protected fields are the page's controls.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls.WebParts;
using EvbeDex.ZallaLio.Remoting;
using RenbeRix;
using RenbeRix.UserControls;
using EvbeDex.Web;
using RenbeRix.HelperClasses;

namespace RenbeRix.Main
{
	public class frmAddressBooks : CustomPage
	{
		#region Controls

		protected System.Web.UI.WebControls.DropDownList lstSearchTypes;
		protected System.Web.UI.WebControls.TextBox txtSearch;
		protected System.Web.UI.WebControls.Label AddContactLabel;
		protected EvbeDex.Web.Controls.CustomPageTitle Custompagetitle1;
		protected RenbeRix.UserControls.IconBarSeparator IconBarSeparator1;
		protected RenbeRix.UserControls.SkinTextImageButton SearchImageButton;
		protected EvbeDex.Web.Controls.HoverGrid HoverGridMain;
		protected System.Web.UI.HtmlControls.HtmlTableRow DataEntryRow;
		protected System.Web.UI.HtmlControls.HtmlTable ListTable;
		protected System.Web.UI.WebControls.CheckBox chkFavorite;

		#endregion

		#region Page Init / Load

		protected override void OnInit(EventArgs e)
		{
			// Runs before base.OnInit, so the Load handler is attached before the Load phase
			// begins.
			InitializeComponent();
			base.OnInit(e);
		}
		#endregion

		private void InitializeComponent()
		{
			Title = "[$TITLE]";
			Load += new System.EventHandler(this.Page_Load);
		}
		public frmAddressBooks()
		{
			// Set in the constructor, ahead of every page lifecycle event.
			SkinPart = "Standard";
		}
		private void Page_Load(object sender, System.EventArgs e)
		{
		}
	}
}
