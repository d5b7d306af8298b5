using System;
using System.Text;
using System.Web.UI.WebControls;
using EvbeDex.Web;
using RenbeRix.HelperClasses;
using RenbeRix.Mobile.HelperClasses;

namespace RenbeRix.Mobile
{
    /// <summary>
    /// The mobile login (Mobile/Login.aspx), where m/ and the mobile pages send a visitor who is not
    /// logged in: UserHelper.Login takes the address and the password (base64, as it reads it), sets
    /// the current user and the mobile cookie; the mobile start page follows, or UserHelper's message.
    /// </summary>
    public class Login : MobilePage
    {
        protected Literal litMessage;
        protected TextBox txtUserName;
        protected TextBox txtPassword;
        protected Button btnLogin;

        protected override void OnInit(EventArgs e)
        {
            btnLogin.Click += btnLogin_Click;
            base.OnInit(e);
        }

        protected override void OnLoad(EventArgs e)
        {
            SetPageTitle(GlobalStrings.Login, "login");
            btnLogin.Text = GlobalStrings.Login;
            base.OnLoad(e);
        }

        private void btnLogin_Click(object sender, EventArgs e)
        {
            string message;
            if (UserHelper.Login(txtUserName.Text, Convert.ToBase64String(Encoding.UTF8.GetBytes(txtPassword.Text)), false, out message))
                Response.Redirect(WebPath.VirtualAppPath + "Mobile/Navigation.aspx?level=Root", false);
            else
                litMessage.Text = message;
        }
    }
}
