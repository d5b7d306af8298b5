/*
 * Shows the list of services that can be added, hiding the Google Drive link when domain settings
 * are missing or disable that integration.
 */
using System;
using System.Web;
using System.Web.UI;
using RenbeRix.HelperClasses;

namespace RenbeRix.Main
{
    public partial class frmPopupSelectServiceAdd : CustomPage
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            Title = GlobalStrings.SelectService;
            var domainSettings = RemoteWrapper.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.Domain);

            if (domainSettings == null || !domainSettings.EnableGoogleDriveIntegration)
            {
                googleDriveLink.Visible = false;
            }

            // When the Google Drive link ends up hidden, the popup closes itself at startup,
            // whatever the other links show.
            if (!googleDriveLink.Visible)
            {
                ClientScript.RegisterStartupScript(GetType(), "close", "ClosePopup();", true);
            }
        }
    }
}
