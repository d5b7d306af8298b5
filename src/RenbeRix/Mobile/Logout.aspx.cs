using System;
using EvbeDex.Web;
using RenbeRix.Mobile.HelperClasses;

namespace RenbeRix.Mobile
{
    /// <summary>
    /// The mobile logout (Mobile/Logout.aspx, linked from the mobile start page): UserHelper.Logout
    /// expires the mobile cookies and ends the session; the mobile login follows.
    /// </summary>
    public class Logout : MobilePage
    {
        protected override void OnLoad(EventArgs e)
        {
            UserHelper.Logout();
            Response.Redirect(WebPath.VirtualAppPath + "Mobile/Login.aspx", false);
            base.OnLoad(e);
        }
    }
}
