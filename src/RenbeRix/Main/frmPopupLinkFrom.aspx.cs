/*
 * Builds the chooser for the file source: an optional file storage tile, then one tile per
 * connected service account. Each tile links to the matching browse page with the account ID in
 * the "id" query string, which those pages read as PassedID. It runs on every load, and domain
 * settings decide which tiles appear.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using ZallaLio.Common.Config.ConnectedServices;
using RenbeRix.HelperClasses;

namespace RenbeRix.Main
{
    public partial class frmPopupLinkFrom : CustomPage
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // Settings are fetched again on each request for the current user's domain.
            var domainSettings = RemoteWrapper.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.Domain);
            RenderProviders(domainSettings);
        }

        private void RenderProviders(ZallaLio.RemoteInterface.DataClasses.DomainSettingsData domainSettings)
        {
            var providerHTMLs = new List<string>();

            if (domainSettings.EnableFileStorage)
            {
                providerHTMLs.Add(String.Format(" <a class='imgbtn' href='frmPopupLinkFileFromStorage.aspx'><div><span class='fa fa-cloud-download color' /></div><div><span>ZallaLio</span></div><span>{0}</span></a>", HttpUtility.HtmlEncode(GlobalStrings.FileStorage)));
            }

            // Connected accounts belong to the current user; their order here is the order of the
            // tiles.
            ConnectedServiceAccount[] availableServices = RemoteWrapper.GetUsersConnectedServiceAccounts(Global.CurrentUser);

            // One entry per account. Unsupported types yield an empty string, which adds nothing
            // to the joined HTML.
            providerHTMLs.AddRange(availableServices.Select(p => BuildHtmlAccount(p, domainSettings)));

            // Build the html
            htmlProviders.InnerHtml = string.Join("", providerHTMLs);

        }

        private string BuildHtmlAccount(ConnectedServiceAccount account, ZallaLio.RemoteInterface.DataClasses.DomainSettingsData domainSettings)
        {
            // A Google Drive account appears only when the domain enables the integration;
            // otherwise it falls to the default arm and yields "". Dropbox and OneDrive have no
            // domain check. Labels and friendly names are HTML-encoded before they are inserted.
            return account.Type switch
            {
                ServiceAccountType.GoogleDrive when domainSettings.EnableGoogleDriveIntegration => String.Format(
                    "<a class='imgbtn' href='frmPopupGoogleDrive.aspx?id={0}'><img src='../App_Themes/Default/Images/Misc/drive_icon.png' /><div><span>{1}</span></div><span>{2}</span></a>",
                    account.ID, HttpUtility.HtmlEncode(GlobalStrings.GoogleDrive),
                    HttpUtility.HtmlEncode(account.FriendlyName)),
                ServiceAccountType.Dropbox => String.Format(
                    "<a class='imgbtn' href='frmPopupDropbox.aspx?id={0}'><img src='../App_Themes/Default/Images/Misc/dropbox_icon.png' /><div><span>{1}</span></div><span>{2}</span></a>",
                    account.ID, HttpUtility.HtmlEncode(GlobalStrings.Dropbox),
                    HttpUtility.HtmlEncode(account.FriendlyName)),
                ServiceAccountType.OneDrive => String.Format(
                    "<a class='imgbtn' href='frmPopupOneDrive.aspx?id={0}'><img src='../App_Themes/Default/Images/Misc/onedrive_icon.png' /><div><span>{1}</span></div><span>{2}</span></a>",
                    account.ID, HttpUtility.HtmlEncode(GlobalStrings.OneDrive),
                    HttpUtility.HtmlEncode(account.FriendlyName)),
                _ => ""
            };
        }

    }
}
