/*
 * Receives an uploaded spam settings file, passes its bytes to the remote settings import and
 * answers the upload request with a plain-text result. Without an upload, it renders the page with
 * a client-side drop zone instead. Page_Load checks for an upload first; when one is handled, the
 * response is ended, so the title and script setup never run for that request.
 */
using System;
using System.IO;
using System.Web;
using System.Web.UI;
using ZallaLio.RemoteInterface.DataClasses;
using RenbeRix.HelperClasses;

namespace RenbeRix.SystemAdmin
{
    public class frmImportSpamSettings : CustomPage
    {
        protected EvbeDex.Web.Controls.ButtonBarIcon btnCancel;
        protected EvbeDex.Web.Controls.JavascriptIncludeControl DropScript;

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            CheckUploaded();

            Title = GlobalStrings.Import + " " + GlobalStrings.SpamSettings;
            string dzErrorMsg = GlobalStrings.Error + ". " + GlobalStrings.TryAgain + ".<br>" + GlobalStrings.DropOrClickToUpload;
            string dzSuccessMsg = GlobalStrings.ImportSuccess + "<br>" + GlobalStrings.DropOrClickToUpload;
            // Every message is JavaScript-string-encoded because it is placed inside single-quoted
            // literals in the startup script. The final true asks ScriptManager to add the script
            // tags.
            ScriptManager.RegisterStartupScript(Page, GetType(), "CreateDZ", "CreateDropzone('" + HttpUtility.JavaScriptStringEncode(GlobalStrings.DropOrClickToUpload) + "', '" + HttpUtility.JavaScriptStringEncode(dzErrorMsg) + "', '" + HttpUtility.JavaScriptStringEncode(dzSuccessMsg) + "');", true);
        }

        private void CheckUploaded()
        {
            // A request without files falls through to normal rendering, and only a file under the
            // field name settingsFile is processed.
            if (Request.Files.AllKeys.Length != 0)
            {
                var file = Request.Files["settingsFile"];
                if (file != null)
                {
                    string result = "";
                    if (DoUpload(file.InputStream))
                        result = "Success";
                    // result stays empty only when DoUpload returns false. That case gets the
                    // non-standard 520 status with a fixed text body, while success returns the
                    // body "Success".
                    if (result.IsNullOrEmpty())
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
                        return;
                    }
                    Response.Write(result);
                    Response.End();
                }
            }
        }

        /// <summary>
        /// Copies the whole stream into memory and passes the bytes on. Any exception from the copy
        /// or the remote call is caught and reported as false, the same as a rejected import.
        /// </summary>
        public static bool DoUpload(Stream file)
        {
            try
            {
                using (var ms = new MemoryStream())
                {
                    file.CopyTo(ms);
                    var fileData = ms.ToArray();
                    return RemoteWrapper.SpamSettingsUpload(Global.CurrentUser, fileData);
                }
            }
            catch (Exception)
            {
                return false;
            }

        }

    }
}
