/*
 * Loads a page that stamps the time and a random number into a label and the session, then
 * requests the user's mail settings, ignoring any failure.
 */
using System;
using RenbeRix.HelperClasses;

namespace RenbeRix.Main
{
	public class frmComposeKeepAlive : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Label lblContent;

		protected override void OnInit(EventArgs e)
		{
			Load += frmComposeKeepAlive_Load;
			base.OnInit(e);
		}

		void frmComposeKeepAlive_Load(object sender, EventArgs e)
		{
			try
			{
				int random = new Random().Next();
				lblContent.Text = string.Format("{0:hh:mm:ss.fff} - {1}", DateTime.Now, random);
				Session["keepalive"] = random;
				RemoteWrapper.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);
			}
			catch { }
		}
	}
}
