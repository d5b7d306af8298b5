/*
 * Load handler for the domain general-settings page. Async client requests that post to this same
 * page are answered first: logo or favicon removal, and image uploads, get a plain-text reply and
 * the response ends. For normal requests, the first load fills the controls from the domain
 * settings and company info, and chooses which tabs show. Every load registers client scripts that
 * show the domain's logo and favicon. These are files in App_Data/Images named with the Base64 of
 * the domain name, served through ImagesResourceHandler.ashx.
 */
using System;
using System.Web;
using System.Web.Services;
using System.Web.UI;
using System.Drawing;
using System.Drawing.Imaging;
using ZallaLio.Config;
using EvbeDex.Common.Logging;
using EvbeDex.Web.HttpHandlers;
using EvbeDex.Web.UI.Utilities;
using EvbeDex.Web.Utility;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Logs;

namespace RenbeRix.DomainAdmin
{
    public partial class frmDomainSettings : CustomPage
    {
        private void frmDomainSettings_Load(object sender, EventArgs e)
        {
            // Must run first, because it ends the response for upload and remove requests before
            // any page setup happens.
            CheckLogoUploaded();
            // Multipart encoding is needed so the logo file input can post file contents with the
            // form.
            Page.Form.Attributes.Add("enctype", "multipart/form-data");

            Title = GlobalStrings.GeneralSettings;

            CommonCssHandler.RegisterCommonCssFile(Page, "DropZone");

            // Lets client script call page methods; the page needs a ScriptManager, or GetCurrent
            // returns null here.
            System.Web.UI.ScriptManager.GetCurrent(Page).EnablePageMethods = true;

            if (!Page.IsPostBack)
                DisplaySettings();

            // Same name expression used by SaveLogo, SaveFavicon and the Remove methods. For
            // example, domain "ex.com" encodes to "ZXguY29t", so the logo is "ZXguY29t.png".
            var encoded = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(Global.CurrentUser.Domain), 0, Global.CurrentUser.Domain.Length);
            var url = "";
            var favurl = "";
            //Check for Logo
            ScriptManager.RegisterStartupScript(Page, GetType(), "ReplaceDefaultLogo", "ReplaceDefaultLogoWithDomainLogo('" + HttpUtility.JavaScriptStringEncode(string.Format(StripHttpHttps(GetSiteRoot()) + "ImagesResourceHandler.ashx?file={0}.png&dcl=true", encoded)) + "');", true);

            // Only an existing PNG sets url; otherwise the default company logo is used further
            // down.
            if (System.IO.File.Exists(EvbeDex.Web.WebPath.PhysicalAppPath + "App_Data/Images/" + encoded + ".png"))
            {
                // Stripping the scheme gives a protocol-relative "//host/..." URL that works under
                // both http and https.
                url = string.Format(StripHttpHttps(GetSiteRoot()) + "ImagesResourceHandler.ashx?file={0}.png&dcl=true", encoded);
                LogoUpload.Image.ImageUrl = url;
            }
            if (System.IO.File.Exists(EvbeDex.Web.WebPath.PhysicalAppPath + "App_Data/Images/" + encoded + ".ico"))
            {
                // Unlike the logo URL, the favicon URL carries no dcl=true parameter.
                favurl = string.Format(StripHttpHttps(GetSiteRoot()) + "ImagesResourceHandler.ashx?file={0}.ico", encoded);               
            }

            //btnupload hide
            ScriptManager.RegisterStartupScript(Page, GetType(), "InitJavaScriptStuff", @"
                    $('#" + btnUpload.ClientID + @"').hide();
                    $('#" + LogoUpload.colSetting.Controls[7].ClientID + @"').change(function () { ImageUploadChange(); });
                    $('#imgUploadText').html('<span id=imgUploadText1></span><span id=imgUploadText2></span>');
                    var btnElement = $('#" + btnUpload.ClientID + @"').detach();
                    $('#imgUploadText1').append(btnElement);
                    $('#" + btnUpload.ClientID + @"').css('width', '100%');
				    
				
		            CreateDropzones();
            
                    setInterval(function(){ HideOrShowPreview(); }, 100);
                    $(document).click(function(e) { 
                        HideOrShowPreview();
                    });
                    function HideOrShowPreview()
                    {
                        if($('#" + PageViewDomainInfo.ClientID + @"').css('display') == 'block'){ 
                           $('#" + btnPreview.ClientID + @"').show();
                        } else { 
                           $('#" + btnPreview.ClientID + @"').hide();
                        }
                    }", true);

            // The script runs again on partial postbacks, and any previous global timer is cleared
            // first so UpdateHTML timers do not pile up.
            ScriptManager.RegisterStartupScript(Page, Page.GetType(), "StartUpdating", @"
                    if(interval)
                        clearInterval(interval);
                    var interval = setInterval(function () { UpdateHTML(); }, 500);
                    ", true);

            // url is non-empty only when the domain's PNG exists on disk.
            if (!string.IsNullOrEmpty(url))
            {
                // The message is HTML-encoded and then JavaScript-encoded, because it lands in
                // jQuery .html() inside a JS string literal.
                ScriptManager.RegisterStartupScript(Page, Page.GetType(), "AddImageUrl", @"
					$('#imgUploadText2').html('" + HttpUtility.JavaScriptStringEncode(GlobalString("@ImageSuccessUpload") + " " + HttpUtility.HtmlEncode(url)) + @"');
					SetLogo('" + HttpUtility.JavaScriptStringEncode(url) + "');", true);
            }
            else
            {
                // Fallback image shown when the domain has no uploaded logo.
                LogoUpload.Image.ImageUrl = "../App_Themes/Default/Images/Misc/companylogo.png";
            }
            if (!string.IsNullOrEmpty(favurl))
            {
                ScriptManager.RegisterStartupScript(Page, Page.GetType(), "AddImageUrl2", @"
					SetFavicon('" + HttpUtility.JavaScriptStringEncode(favurl) + "');", true);
            }
        }

        private string StripHttpHttps(string url)
        {
            return url.ReplaceInvariant("https:", "").ReplaceInvariant("http:", "");
        }

        /// <summary>
        /// Handles the client-side upload and remove calls made to this page. Response.End stops
        /// the request, so the rest of the page lifecycle does not run for them.
        /// </summary>
        private void CheckLogoUploaded()
        {
            // A remove request replies "ok" whether or not a file existed to delete.
            if (Request.GetPostedBool("removeFavicon") == true)
            {
                RemoveFavicon();
                Response.Write("ok");
                Response.End();
            }
            else if (Request.GetPostedBool("removeLogo") == true)
            {
                RemoveLogo();
                Response.Write("ok");
                Response.End();
            }
            // If both a "logo" and a "favicon" file are posted, only the logo is saved; the
            // favicon is looked at only when no "logo" file exists.
            if (Request.Files.AllKeys.Length > 0)
            {
                var retUrl = "";
                var image = Request.Files["logo"];
                if (image == null)
                {
                    image = Request.Files["favicon"];
                    if (image != null)
                        retUrl = SaveFavicon(image);
                }
                else
                    retUrl = SaveLogo(image);

                // Files posted under other keys leave image null, and the request carries on as a
                // normal page load.
                if (image != null)
                {                   
                    // An empty result means the save failed; status 520 with a plain-text body
                    // lets the client script detect the error.
                    if (string.IsNullOrEmpty(retUrl))
                    {
                        Response.Clear();
                        Response.ClearHeaders();
                        Response.ClearContent();
                        Response.ContentType = "text/plain;";
                        Response.Status = "520 UnknownError";
                        Response.StatusCode = 520;
                        Response.StatusDescription = "An error has occurred";
                        Response.Write("An error has occurred");
                        Response.End();
                    }
                    else
                    {
                        // On success the body is the protocol-relative URL of the stored image.
                        Response.Write(retUrl);
                        Response.End();
                    }
                }
            }
        }
    

        /// <summary>
        /// Runs only on the first load. It reads DomainSettings and GlobalSettings, which are
        /// fetched on first use and cached for the request, and stores company info in the shared
        /// ci field.
        /// </summary>
        private void DisplaySettings()
        {
            // Company info is fetched only when custom login display is on; a null ci hides the
            // domain-info tab and page.
            if (DomainSettings.CustomLoginDisplay)
            {
                ci = RemoteWrapper.GetCompanyInfo(Global.CurrentUser, Global.CurrentUser.Domain);
            }
            else
            {
                ci = null;
            }
            if (ci != null)
            {
                tabDomainInfo.Visible = true;
                PageViewDomainInfo.Visible = true;
                codeEditor.Text = ci.HTMLDisplayBadge;                
                ctxLoginText.Text = ci.CustomLoginText;
                ctxLoginText.Checked = ci.CustomLoginTextEnabled;

                ctxSupportURL.Text = ci.CustomHelpLink;
                txtSupportText.Text = ci.CustomHelpText;

                ctxSupportURL.Checked = ci.CustomHelpLinkEnabled;
                chkLoginHTML.Checked = ci.ShowLoginAreaHTML;
                PageViewDomainInfo.Selected = true;

                // An empty stored login text is shown as a default text instead.
                if(ci.CustomLoginText.IsNullOrEmpty())
                {
                    ctxLoginText.Text = "Login to ZallaLio";
                }
            }
            else
            {
                tabDomainInfo.Visible = false;
                PageViewDomainInfo.Visible = false;
            }

            chkAliasGal.Checked = DomainSettings.EnableAliasesInGAL;
            chkMListGal.Checked = DomainSettings.EnableMailingListsInGAL;
            tabGAL.Visible = DomainSettings.SharedGlobalAddressList;

            // Sharing needs both the domain setting and enterprise functionality.
            if (!DomainSettings.SharedCalendars || !CustomMailPage.HasEnterpriseFunctionality)
            {
                tabSharing.Visible = false;
            }
            else
            {
                tabSharing.Visible = true;
                chkAllowAvailability.Checked = DomainSettings.PublicAvailability;
            }

            if (!GlobalSettings.SysAdminSettings.allowDomainsToOverrideUrl)
            {
                tabRedirect.Visible = false;
            }
            else
            {
                tabRedirect.Visible = true;
                txtDomainUrl.Visible = DomainSettings.OverrideRedirect;
                lblDefaults.Visible = !DomainSettings.OverrideRedirect;
                chkOverride.Checked = DomainSettings.OverrideRedirect;
                // With an override, the domain's own URL and logout flag are shown; without one, a
                // read-only label describes the system-wide behavior.
                if (DomainSettings.OverrideRedirect)
                {
                    txtDomainUrl.Text = DomainSettings.DomainUrl;
                    txtDomainUrl.Checked = DomainSettings.RedirectOnLogout;
                }
                else
                {
                    // If the system redirects on logout, the label is the RedirectTo text
                    // formatted with the server URL; otherwise it is the DoNotRedirect text.
                    lblDefaults.Text = GlobalSettings.SysAdminSettings.redirectOnLogout ? string.Format(Strings.DomainAdmin.frmDomainSettings.RedirectTo, GlobalSettings.SysAdminSettings.serverUrl) : Strings.DomainAdmin.frmDomainSettings.DoNotRedirect;
                }
            }

            if (!DomainSettings.ShowListMenu)
            {
                tabMailingLists.Visible = false;
            }
            else
            {
                tabMailingLists.Visible = true;
                txtDisableDelivery.Checked = DomainSettings.DisableMailingListDeliveryEnabled;
                txtDisableDelivery.Text = DomainSettings.DisableMailingListDeliveryAfterXBounces.ToString();
                txtMailingListHostHeader.Text = DomainSettings.MailingListHostHeader;
                txtMailingListHostHeader.Checked = DomainSettings.MailingListBaseUrlEnabled;
            }

            // Selects the first visible tab other than tabNoSettings. If, say, only the GAL tab is
            // visible, it is selected and tabNoSettings stays hidden.
            bool hasTabSet = false;
            for (int c = 0; c < TabStrip.Tabs.Count; c++)
            {
                if (TabStrip.Tabs[c].Visible && TabStrip.Tabs[c] != tabNoSettings)
                {
                    TabStrip.SelectedIndex = c;
                    hasTabSet = true;
                    break;
                }
            }

            // tabNoSettings is shown only when no other tab is visible, and then index 0 is
            // selected.
            tabNoSettings.Visible = !hasTabSet;

            if (!hasTabSet)
                TabStrip.SelectedIndex = 0;
        }
    }
}
