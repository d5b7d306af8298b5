using System;
using System.Web.UI;
using RenbeRix.HelperClasses;
using ZallaLio.RemoteInterface.DataClasses;

namespace RenbeRix
{
    /// <summary>
    /// The login page (login.aspx): a posted address (or the system admin's name) and password
    /// log in and go on to RedirectUrl or Default.aspx; a refused login shows the failure text.
    /// Its helpers turn text into the bytes the service's login takes (one byte a character)
    /// and back.
    /// </summary>
    public class Login : HelperClasses.CustomPage
    {
        protected System.Web.UI.WebControls.TextBox txtUserName;
        protected System.Web.UI.WebControls.TextBox txtPassword;
        protected System.Web.UI.WebControls.Button btnLogin;
        protected System.Web.UI.WebControls.Literal litResult;

        protected override void OnInit(EventArgs e)
        {
            AllowEveryone = true;
            btnLogin.Click += btnLogin_Click;
            base.OnInit(e);
        }

        protected override void OnPreRender(EventArgs e)
        {
            if (litResult != null)
                litResult.Text = TipText;
            base.OnPreRender(e);
        }

        private void btnLogin_Click(object sender, EventArgs e)
        {
            UserData user = LoginHelper.DoLogin(txtUserName.Text, txtPassword.Text, false, Request.UserHostAddress);
            if (user == null)
            {
                ResultFailure = GlobalStrings.Login_ErrorLoginFailure;
                return;
            }

            Global.CurrentUser = user;
            string redirectUrl = Request.QueryString["RedirectUrl"];
            Response.Redirect(string.IsNullOrEmpty(redirectUrl) ? EvbeDex.Web.WebPath.VirtualAppPath + "Default.aspx" : redirectUrl, false);
        }

        /// <summary>
        /// Logs the address (or the system admin's name) in; UserData.Empty when the service refuses.
        /// </summary>
        public static UserData login(string emailAddress, string password)
        {
            return RemoteWrapper.Login(emailAddress, password);
        }

        public static byte[] StringToBytes(string convertStr)
        {
            byte[] returnVal = new byte[convertStr.Length];
            for (int i = 0; i < convertStr.Length; i++)
                returnVal[i] = (byte)convertStr[i];
            return returnVal;
        }

        public static string BytesToString(byte[] bytes)
        {
            char[] chars = new char[bytes.Length];
            for (int i = 0; i < bytes.Length; i++)
                chars[i] = (char)bytes[i];
            return new string(chars);
        }
    }
}
