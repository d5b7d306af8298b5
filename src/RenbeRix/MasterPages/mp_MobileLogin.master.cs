/*
 * Master page for the mobile sign-in screen that exposes its title and footer labels to content
 * pages; setting the title also sets the browser page title.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using EvbeDex.Web.Controls;
using RenbeRix.HelperClasses;


namespace RenbeRix.MasterPages
{
    public class MobileLogin : MasterPage
    {
        protected HtmlHead headerSection;
        protected System.Web.UI.WebControls.ContentPlaceHolder HPH;
        protected HtmlForm form1;
        protected System.Web.UI.WebControls.Label lblPageTitle;
        protected System.Web.UI.WebControls.Literal lblTipText;
        protected System.Web.UI.WebControls.ContentPlaceHolder MPH;
        protected System.Web.UI.WebControls.Label lblPageFooter;

        #region Properties

        public string PageTitleText
        {
            get
            {
                return lblPageTitle.Text;
            }
            // Writes both the label and Page.Title, so the visible heading and the window title
            // stay the same.
            set
            {
                lblPageTitle.Text = value;
                Page.Title = value;
            }
        }

        public string PageFooterText
        {
            get { return lblPageFooter.Text; }
            set { lblPageFooter.Text = value; }
        }
        #endregion

        protected override void OnInit(EventArgs e)
        {
            // Hooks the empty Page_Load before the base call raises Init to other handlers.
            Load += Page_Load;
            base.OnInit(e);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
