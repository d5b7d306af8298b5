using System;
using System.Web;
using System.Web.UI.WebControls;
using RenbeRix.HelperClasses;

namespace RenbeRix
{
	/// <summary>
	/// frmError.aspx: the page a refused page sends its user to (?permerror=true&amp;PageURL=),
	/// and the page of an unknown error otherwise.
	/// </summary>
	public class frmError : CustomPage
	{
		protected Literal litMessage;
		protected Literal litPage;

		protected override void OnInit(EventArgs e)
		{
			AllowEveryone = true;
			Load += new EventHandler(Page_Load);
			base.OnInit(e);
		}

		private void Page_Load(object sender, EventArgs e)
		{
			string pageUrl = Request.QueryString["PageURL"];
			litMessage.Text = Request.QueryBool("permerror") ? Strings.frmError.Error : Strings.frmError.UnknownException;
			litPage.Text = Strings.frmError.Page + " " + HttpUtility.HtmlEncode(pageUrl);
		}
	}
}
