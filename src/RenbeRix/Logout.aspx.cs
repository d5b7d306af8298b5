using System;
using System.Web;
using System.Web.UI;
using EvbeDex.Web;

namespace RenbeRix
{
	/// <summary>
	/// Logout.aspx: ends the session (Global.Session_End reports it), forgets the silent-login
	/// cookie and the current section, and returns to the login page.
	/// </summary>
	public class Logout : Page
	{
		protected override void OnLoad(EventArgs e)
		{
			HttpCookie settings = Request.Cookies["settings"];
			if (settings != null)
			{
				settings.Value = "empty";
				settings.Expires = DateTime.UtcNow.AddYears(-5);
				Response.Cookies.Set(settings);
			}
			Response.Cookies.Set(CookieParser.ModifyValueInCookie(Request, "STHashCookie", "TopBarSection", ""));

			Global.CurrentUser = null;
			Global.CurrentAdmin = null;
			Session.Abandon();
			base.OnLoad(e);
			Response.Redirect(WebPath.VirtualAppPath + "login.aspx", false);
		}
	}
}
