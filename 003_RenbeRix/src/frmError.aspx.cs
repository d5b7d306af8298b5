using System;
using System.Web;
using System.Web.UI.WebControls;
using RenbeRix.HelperClasses;

namespace RenbeRix
{
	/// <summary>
	/// frmError.aspx: the page a refused page sends its user to (?permerror=true&amp;PageURL=),
	/// and the last error of a page (?PageURL=) otherwise.
	/// </summary>
	public class frmError : CustomPage
	{
		protected Literal litMessage;
		protected Literal litPage;
		protected HyperLink lnkPage;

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
			litPage.Text = Strings.frmError.Page;
			lnkPage.Text = HttpUtility.HtmlEncode(pageUrl);
			lnkPage.NavigateUrl = pageUrl;
		}
	}
}
