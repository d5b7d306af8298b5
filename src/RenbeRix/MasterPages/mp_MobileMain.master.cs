/*
 * Master page for signed-in mobile screens: during Init it sends unauthenticated visitors to the
 * mobile login page, and it exposes the page title to content pages.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using RenbeRix.HelperClasses;
using RenbeRix.Mobile.HelperClasses;

namespace RenbeRix.MasterPages
{
    public class MobileMain : MasterPage
    {
        protected HtmlHead headerSection;
        protected ContentPlaceHolder HPH;
        protected HtmlForm form1;
        protected Label lblPageTitle;
        protected Literal lblTipText;
        protected ContentPlaceHolder MPH;

        protected override void OnInit(EventArgs e)
        {

            string url = Request.FilePath;

            // The login.aspx check stops the login page from redirecting to itself;
            // Response.Redirect ends the response, so the rest of OnInit does not run.
            if (!UserHelper.IsAuthenticated && !url.ContainsInvariant("login.aspx"))
                Response.Redirect(string.Format("{0}Mobile/Login.aspx", EvbeDex.Web.WebPath.VirtualAppPath));

            Load += Page_Load;

            base.OnInit(e);
        }

        #region Properties

        public string PageTitleText
        {
            get
            {
                return lblPageTitle.Text;
            }
            set
            {
                // Also sets Page.Title, so the window title follows the heading.
                lblPageTitle.Text = value;
                Page.Title = value;
            }
        }

        #endregion

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
