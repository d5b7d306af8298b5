/*
 * Fills the about page with the application's friendly name, its version and the vendor link. The
 * page opens itself to every user in OnInit and registers the Load handler that sets the text.
 */
using System;
using System.Web;
using System.Web.UI;

using EvbeDex.Web.Controls;

using ZallaLio.Config;
using RenbeRix.HelperClasses;


namespace RenbeRix.About
{
	public class frmAbout : CustomPage
	{
		protected System.Web.UI.HtmlControls.HtmlForm form1;
		protected System.Web.UI.WebControls.Literal ProductName;
		protected GlobalizedLabel Globalizedlabel4;
		protected System.Web.UI.WebControls.Literal ProductVersion;
		protected GlobalizedLabel GlobalizedLabel1;
		protected GlobalizedLabel Globalizedlabel2;
		protected System.Web.UI.HtmlControls.HtmlAnchor STLink;

		protected override void OnInit(EventArgs e)
		{
			AllowEveryone = true;
			Load += new EventHandler(frmAbout_Load);

			base.OnInit(e);
		}

		void frmAbout_Load(object sender, EventArgs e)
		{
            ProductName.Text = CustomMailPage.ApplicationFriendlyName;
			ProductVersion.Text = ApplicationVersion;
			STLink.HRef = string.Format("http://www.vendor.example/", VersionForHelp());
		}

		public static string VersionForHelp()
		{
			return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString(3);
		}
	}
}
