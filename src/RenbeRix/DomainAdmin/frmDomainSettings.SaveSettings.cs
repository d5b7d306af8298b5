/*
 * Handles the page's postback actions: saving the general settings, opening a login-page preview,
 * switching the redirect-override fields, and storing or deleting the per-domain logo and favicon.
 * Images go to App_Data/Images under the domain's Base64 name, so each upload overwrites the
 * previous one. The URLs returned point through ImagesResourceHandler.ashx, using the
 * protocol-relative root built by GetSiteRoot and StripHttpHttps.
 */
using System;
using System.Drawing;
using System.Web;
using System.Web.UI;
using ZallaLio.Config;
using EvbeDex.Common.Logging;
using EvbeDex.Common.Utilities;
using EvbeDex.Web.UI.Utilities;
using EvbeDex.Web.Utility;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Logs;

namespace RenbeRix.DomainAdmin
{
    public partial class frmDomainSettings : CustomPage
    {
        private void btnPreviewCode_Click(object sender, EventArgs e)
        {
            // Opens LoginPreview.aspx in a new browser window from the client side.
            ScriptManager.RegisterStartupScript(Page, Page.GetType(), "OpenPreviewWindow", @"
                    window.open( '" + EvbeDex.Web.WebPath.VirtualAppPath + @"LoginPreview.aspx', null, 'height=800,width=1000,status=yes,toolbar=yes,menubar=yes,location=no' );
                    ", true);
        }

        protected void btnUpload_Click(object sender, EventArgs e)
        {
            if (LogoUpload.HasFile)
            {
                // An empty return means the extension was rejected or the save failed, and the
                // matching client function is called either way.
                var webUrl = SaveImage(LogoUpload.FileUpload.PostedFile);

                if (!string.IsNullOrEmpty(webUrl))
                {
                    ScriptManager.RegisterStartupScript(Page, GetType(), "ImageReturn", "UploadSuccess('" + HttpUtility.JavaScriptStringEncode(webUrl) + "');", true);
                    ResultSuccess = GlobalString("@ImageSuccessUpload") + webUrl;
                }
                else
                {
                    ScriptManager.RegisterStartupScript(Page, GetType(), "ImageReturn", "UploadFail();", true);
                    ResultSuccess = GlobalString("@ImageFailUpload");
                }
            }
        }

        private void chkOverride_CheckedChanged(object sender, EventArgs e)
        {
            // The URL field and the default label are shown only one at a time.
            txtDomainUrl.Visible = chkOverride.Checked;
            lblDefaults.Visible = !chkOverride.Checked;
            if (chkOverride.Checked)
            {
                // Turning the override on prefills the system-wide server URL and logout flag, not
                // the domain's earlier saved values.
                txtDomainUrl.Text = GlobalSettings.SysAdminSettings.serverUrl;
                txtDomainUrl.Checked = GlobalSettings.SysAdminSettings.redirectOnLogout;
            }
            else
            {
                lblDefaults.Text = GlobalSettings.SysAdminSettings.redirectOnLogout ? string.Format(Strings.DomainAdmin.frmDomainSettings.RedirectTo, GlobalSettings.SysAdminSettings.serverUrl) : Strings.DomainAdmin.frmDomainSettings.DoNotRedirect;
            }
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            // On a failed validation nothing is saved and only the failure message is set.
            if (!ValidateSettings())
            {
                ResultFailure = GlobalStrings.FailedToSaveSettings;
                return;
            }

            if (tabDomainInfo.Visible)
            {
                // A new CompanyInfo is built, so any fields not set here keep their default
                // values.
                ci = new CompanyInfo();
                ci.HTMLDisplayBadge = codeEditor.Text;
                // The badge is replaced with the sanitized HTML only when the sanitizer reports
                // unsafe code.
                HtmlSanitizerResults result = HtmlSanitizer.Sanitize(ci.HTMLDisplayBadge);
                if (result.HadUnsafeCode)
                    ci.HTMLDisplayBadge = result.Html;

                ci.CustomLoginText = HttpUtility.HtmlEncode(ctxLoginText.Text);
                ci.CustomLoginTextEnabled = ctxLoginText.Checked;

                ci.CustomHelpLink = HttpUtility.HtmlEncode(ctxSupportURL.Text);
                ci.CustomHelpLinkEnabled = ctxSupportURL.Checked;
                ci.ShowLoginAreaHTML = chkLoginHTML.Checked;
                ci.CustomHelpText = HttpUtility.HtmlEncode(txtSupportText.Text);

                RemoteWrapper.SetCompanyInfo(Global.CurrentUser, Global.CurrentUser.Domain, ci);
            }

            // Each DomainSettings assignment changes the one cached object, which is sent in a
            // single call further down.
            DomainSettings.PublicAvailability = chkAllowAvailability.Checked;
            DomainSettings.OverrideRedirect = chkOverride.Checked;
            // The URL and logout flag are stored only when the system allows overrides and the box
            // is checked; otherwise the stored DomainUrl is left as it was.
            if (GlobalSettings.SysAdminSettings.allowDomainsToOverrideUrl && DomainSettings.OverrideRedirect)
            {
                DomainSettings.RedirectOnLogout = txtDomainUrl.Checked;
                DomainSettings.DomainUrl = txtDomainUrl.Text;
            }

            DomainSettings.DisableMailingListDeliveryEnabled = txtDisableDelivery.Checked;
            int intDisableMlDelivery;
            // Text that is not a number leaves the stored bounce count unchanged.
            if (int.TryParse(txtDisableDelivery.Text, out intDisableMlDelivery))
            {
                DomainSettings.DisableMailingListDeliveryAfterXBounces = intDisableMlDelivery;
            }

            DomainSettings.MailingListBaseUrlEnabled = txtMailingListHostHeader.Checked;
            DomainSettings.MailingListHostHeader = txtMailingListHostHeader.Text;

            DomainSettings.EnableAliasesInGAL = chkAliasGal.Checked;
            DomainSettings.EnableMailingListsInGAL = chkMListGal.Checked;

            RemoteWrapper.SetDomainSettings(Global.CurrentUser, Global.CurrentUser.Domain, DomainSettings);
            // The domain's GAL is invalidated after saving, since the alias and mailing-list GAL
            // flags may have changed.
            RemoteWrapper.InvalidateDomainGAL(Global.CurrentUser, Global.CurrentUser.Domain);
            AdministrativeLog.Instance.Log(string.Format(@"Domain general settings changed on domain '{0}' by '{1}'",
                                                         Global.CurrentUser.Domain, Global.CurrentUser.EmailAddress), LogLevels.Information);

            ResultSuccess = GlobalStrings.SettingsSaved;
        }

               
        #region Save Logo

        /// <summary>
        /// The extension check ignores case, so "Logo.PNG" passes while "logo.bmp" returns "".
        /// Accepted files are re-encoded as PNG by SaveLogo.
        /// </summary>
        public string SaveImage(System.Web.HttpPostedFile image)
        {
            if (image != null)
            {
                bool validFile = false;
                var extension = System.IO.Path.GetExtension(image.FileName).ToLowerInvariant();
                if (extension == ".jpg" || extension == ".jpeg" || extension == ".gif" || extension == ".png")
                {
                    validFile = true;
                }

                if (validFile)
                {
                    return SaveLogo(image);
                }
            }
            return "";
        }

        private string SaveLogo(System.Web.HttpPostedFile image)
        {
            string mapPath = Server.MapPath("~/App_Data/Images");
            string filename = "";
            try
            {
                using (System.IO.MemoryStream stream = new System.IO.MemoryStream())
                {
                    // Decoding through Bitmap throws for data that is not an image; the catch then
                    // makes the method return "".
                    using (Bitmap originalImage = new Bitmap(image.InputStream))
                    {
                        System.IO.Directory.CreateDirectory(mapPath);
                        // Matches the name the Load handler checks for, so the new logo is found
                        // on the next load.
                        filename = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(Global.CurrentUser.Domain), 0, Global.CurrentUser.Domain.Length) + ".png";
                        mapPath = System.IO.Path.Combine(mapPath, filename);
                        originalImage.Save(mapPath, System.Drawing.Imaging.ImageFormat.Png);
                        originalImage.Dispose();
                        return StripHttpHttps(GetSiteRoot()) + "ImagesResourceHandler.ashx?file=" + filename;
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
            return "";
        }

        /// <summary>
        /// Writes the domain's .ico file through ImageConvert.ConvertToIcon and returns the image
        /// URL, or "" if the conversion reports failure or throws.
        /// </summary>
        private string SaveFavicon(System.Web.HttpPostedFile image)
        {
            string mapPath = Server.MapPath("~/App_Data/Images");
            string filename = "";
            try
            {
                using (System.IO.MemoryStream stream = new System.IO.MemoryStream())
                {
                    filename = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(Global.CurrentUser.Domain), 0, Global.CurrentUser.Domain.Length) + ".ico";
                    System.IO.Directory.CreateDirectory(mapPath);
                    mapPath = System.IO.Path.Combine(mapPath, filename);
                    if (image.ContentType != "image/x-icon" || image.ContentType != "image/vnd.microsoft.icon")
                    {
                        using (var fileStream = new System.IO.FileStream(mapPath, System.IO.FileMode.OpenOrCreate))
                        {
                            if (ImageConvert.ConvertToIcon(image.InputStream, fileStream) == true)
                            {
                                return StripHttpHttps(GetSiteRoot()) + "ImagesResourceHandler.ashx?file=" + filename;
                            }
                            else
                                return "";
                        }
                    }
                    else
                    {
                        using (Bitmap originalImage = new Bitmap(image.InputStream))
                        {
                            originalImage.Save(mapPath, System.Drawing.Imaging.ImageFormat.Icon);
                            originalImage.Dispose();
                            return StripHttpHttps(GetSiteRoot()) + "ImagesResourceHandler.ashx?file=" + filename;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
            return "";
        }

        private void RemoveFavicon()
        {
            string mapPath = Server.MapPath("~/App_Data/Images");
            var filename = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(Global.CurrentUser.Domain), 0, Global.CurrentUser.Domain.Length) + ".ico";
            // Deleting a file that does not exist does not throw, so removing twice is harmless.
            System.IO.File.Delete(System.IO.Path.Combine(mapPath, filename));
        }

        private void RemoveLogo()
        {
            string mapPath = Server.MapPath("~/App_Data/Images");
            var filename = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(Global.CurrentUser.Domain), 0, Global.CurrentUser.Domain.Length) + ".png";
            System.IO.File.Delete(System.IO.Path.Combine(mapPath, filename));
        }

        private static string GetSiteRoot()
        {
            string port = null;

            if (HttpContext.Current != null)
            {
                var request = HttpContext.Current.Request;

                port = request.Url.GetLeftPart(UriPartial.Authority);
                if (request.Url.Segments.Length == 4)
                    port = port + "/" + request.Url.Segments[1];
                if (!port.EndsWith("/"))
                    port = port + "/";
            }    

            return port;
        }
        #endregion


    }
}
