using System;
using RenbeRix.HelperClasses;
using EvbeDex.Common.XSS;

namespace RenbeRix.UserControls.Popups
{
	public class frmHelp : CustomPage
	{
		protected EvbeDex.Web.Controls.ButtonBarIcon CancelButton;
		protected System.Web.UI.WebControls.Label InjectScript;
		protected EvbeDex.Web.Controls.GlobalizedLabel GlobalizedLabel1;
		protected System.Web.UI.WebControls.Literal HelpForThisPage;
		protected System.Web.UI.WebControls.Literal HelpContents;
		protected System.Web.UI.WebControls.Literal HelpSearch;
		protected System.Web.UI.WebControls.Literal ProductName;
		protected EvbeDex.Web.Controls.GlobalizedLabel GlobalizedLabel2;
		protected System.Web.UI.HtmlControls.HtmlAnchor STLink;

		protected void Page_Load(object sender, EventArgs e)
        {
            string url = Request.QueryString["url"];

            if (string.IsNullOrEmpty(url))
                url = "";

			string extraInfo = Request.QueryString["extraInfo"];

			if (string.IsNullOrEmpty(extraInfo))
				extraInfo = "";

            // Normalises the page key, so " /Admin/Users/ " becomes "admin/users".
            url = url.Trim(new []{' ','/'}).ToLowerInvariant();


            // A non-empty extraInfo replaces the url as the page key, and whichever is used passes
            // through SanitizeForAHref before it goes into the href.
            HelpForThisPage.Text = string.Format("<a target=\"_blank\" href=\"{1}\">{0}</a>", Strings.MENU.HelpForThisPage, string.Format(Utility.GetHelpURL() + "&page={0}", string.IsNullOrEmpty(extraInfo) ? XSSHelper.SanitizeForAHref(url) : XSSHelper.SanitizeForAHref(extraInfo)));
            HelpContents.Text = string.Format("<a target=\"_blank\" href=\"{1}\">{0}</a>", Strings.MENU.HelpTopics, Utility.GetHelpURL());
            HelpSearch.Text = string.Format("<a target=\"_blank\" href=\"{1}\">{0}</a>", Strings.MENU.HelpSearch, Utility.GetHelpURL() + "&page=search");
            GlobalizedLabel2.Text = string.Format(GlobalStrings.Copyright1, DateTime.Now.Year);
            ProductName.Text = CustomMailPage.ApplicationFriendlyName + " " + ApplicationVersion;
        }
	}
}
