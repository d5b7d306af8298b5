/*
 * Google Drive authorization popup. With a "code" query value it exchanges the code for a token;
 * without one it starts authentication from the current URL. Exceptions from either path are
 * ignored, and the warning is shown on every load.
 */
using SmarterNotify;
using EvbeDex.Common.Utilities;
using EvbeDex.Web;
using EvbeDex.Web.WebControls;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.GoogleDrive;
using System;

namespace RenbeRix.Main
{
    public class frmPopupGoogleAuth : CustomPage
    {
        protected System.Web.UI.UpdatePanel PublishSettingsUpdatePanel;
        protected EvbeDex.Web.Controls.ButtonBarIcon CloseButton;
        protected System.Web.UI.UpdatePanel GridUpdatePanel;
        protected EvbeDex.Web.Controls.WarningMessage googleWarn;

        GoogleDriveProvider provider = new GoogleDriveProvider();

        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                if (!String.IsNullOrEmpty(Request.QueryString["code"]))
                {
                    provider.ExchangeCodeForToken(Request.QueryString["code"], 0);
                }
                else
                {
                    // Without a code, Authenticate receives the page's absolute URL and the
                    // Response object.
                    provider.Authenticate(System.Web.HttpContext.Current.Request.Url.AbsoluteUri, Response);

                }
            }
            catch { }

            // Set on every load, whether the call above succeeded or threw.
            googleWarn.Visible = true;
            
        }
    }
}
