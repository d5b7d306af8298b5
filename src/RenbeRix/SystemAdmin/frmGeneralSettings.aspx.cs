/*
 * Serves the admin page for server-wide mail settings and for the login page's branding. On first
 * load SetFieldValues copies the remote global settings and company info into the form. On save,
 * SaveSettings validates the input, writes the form back into the same lazily fetched
 * GlobalSettings object, pushes it remotely, and then sends a newly built company info record.
 * Page_Load first calls CheckLogoUploaded, which can end the response early to answer asynchronous
 * logo or favicon uploads and removals. Logo and favicon are stored under one fixed file name in
 * App_Data/Images and served back through ImagesResourceHandler.ashx, using URLs built from
 * GetSiteRoot.
 */
using System;
using System.IO;
using System.Drawing;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Net;
using EvbeDex.Common.Utilities;
using ZallaLio.Config.GlobalSettings;
using ZallaLio.Config.Delivery;
using EvbeDex.Web;
using EvbeDex.Common.Logging;
using EvbeDex.Web.HttpHandlers;
using System.Web.UI.HtmlControls;
using System.Drawing.Imaging;

using RenbeRix.Components;

namespace RenbeRix.SystemAdmin
{
    public class frmGeneralSettings : HelperClasses.CustomPage
	{
		#region Control Variables
		protected EvbeDex.Web.WebControls.MenuBar menuGeneralSettings;
		protected EvbeDex.Web.WebControls.MenuItem btnSave;        
        protected EvbeDex.Web.WebControls.MenuItem btnPreview;
        protected EvbeDex.Web.WebControls.MenuContext contextMenuSpool;
        protected System.Web.UI.UpdatePanel UpdatePanel3;
        protected EvbeDex.HyperControls.HyperTabStrip TabStrip;
        protected EvbeDex.HyperControls.HyperTabItem Tab3;
        protected EvbeDex.HyperControls.HyperTabItem Tab2;
        protected EvbeDex.HyperControls.HyperTabItem Tab4;
        protected EvbeDex.HyperControls.HyperTabItem Tab5;
        protected EvbeDex.HyperControls.HyperTabItem Tab7;
        protected EvbeDex.Web.Controls.HyperContextMenu HyperContextMenu1;        
        protected System.Web.UI.UpdatePanel UpdatePanel1;
        protected EvbeDex.HyperControls.HyperMultiPage MP1;
        protected EvbeDex.HyperControls.HyperPageView PageViewMailHandling;
        protected EvbeDex.Web.Controls.WarningMessage HostNameWarningMessage;
        protected EvbeDex.HyperControls.SettingsContainer SettingsContainer2;
        protected EvbeDex.HyperControls.TextSetting txtHostName;
        protected EvbeDex.HyperControls.TextSetting txtPostmasterMailbox;
        protected EvbeDex.HyperControls.IPSetting txtDNS1;
        protected EvbeDex.HyperControls.IPSetting txtDNS2;
        protected EvbeDex.HyperControls.TextCheckBoxSetting txtServerURL;
        protected EvbeDex.HyperControls.CheckBoxSetting chkAllowDomainsToOverride;
        protected EvbeDex.HyperControls.CheckBoxSetting chkDeliverPostmasterToDomainOnly;
        protected EvbeDex.HyperControls.HyperPageView PageViewLoginDisplay;
        protected EvbeDex.HyperControls.SettingsContainer SettingsContainer1;
        protected RenbeRix.UserControls.ImageUploadSettingEx imageUpload;
        protected EvbeDex.HyperControls.TextCheckBoxSetting ctxSupportURL;
        protected EvbeDex.HyperControls.TextSetting txtSupportText;
        protected EvbeDex.HyperControls.TextCheckBoxSetting ctxLoginText;
        protected RenbeRix.UserControls.ImageUploadSettingEx LogoUpload;
        protected System.Web.UI.WebControls.Button btnUpload;
        protected EvbeDex.HyperControls.SettingsContainer SettingsContainer5;
        protected EvbeDex.HyperControls.CheckBoxSetting chkLoginHTML;
        protected System.Web.UI.WebControls.TextBox codeEditor;
        protected EvbeDex.HyperControls.HyperPageView PageViewSpool;
        protected EvbeDex.HyperControls.SettingsContainer SettingsContainer3;
        protected EvbeDex.HyperControls.FilePathSetting txtSpoolPath;
        protected EvbeDex.HyperControls.NumberSetting txtSubSpools;
        protected EvbeDex.HyperControls.NumberSetting txtDeliveryDelay;
        protected EvbeDex.HyperControls.TextSetting txtTimeBetweenRetries;
        protected EvbeDex.HyperControls.NumberSetting txtAttemptsBeforeDNSBounce;
        protected EvbeDex.HyperControls.NumberSetting txtAttemtpsBeforeNotification;
        protected EvbeDex.HyperControls.TextCheckBoxSetting txtSpoolExecutableCmdLine;
        protected EvbeDex.HyperControls.NumberSetting txtCommandLineTimeout;
        protected EvbeDex.HyperControls.HyperPageView PageViewReports;
        protected EvbeDex.HyperControls.SettingsContainer SettingsContainer4;
        protected EvbeDex.HyperControls.NumberCheckBoxSetting txtAutoCleanServerStatFiles;
        protected EvbeDex.HyperControls.NumberCheckBoxSetting txtAutoCleanDomainStatFiles;
        protected EvbeDex.HyperControls.NumberCheckBoxSetting txtAutoCleanUserStatFiles;
        protected EvbeDex.HyperControls.HyperPageView PageViewIndex;
        protected EvbeDex.HyperControls.SettingsContainer SCIndexing;
        protected EvbeDex.HyperControls.NumberSetting txtIndexingThreads;
        protected EvbeDex.HyperControls.NumberSetting txtIndexSegmentFileCountBeforeOptimization;
        protected EvbeDex.HyperControls.NumberSetting txtItemsToIndexBeforeForcingGarbageCollection;
        protected EvbeDex.HyperControls.NumberSetting txtItemsToIndexPerPass;
        protected EvbeDex.HyperControls.NumberSetting txtSecondsInQueueBeforeIndex;
        protected EvbeDex.HyperControls.NumberSetting txtNumberOfDeletedDocumentsBeforeOptimize;
        protected EvbeDex.Web.Controls.JavascriptIncludeControl DropScript;
        #endregion

		#region Instantian'
        /// <summary>
        /// Backing field for GlobalSettings: null until first read, and held only by this page
        /// instance. Each postback therefore fetches fresh settings before SaveSettings overwrites
        /// fields on them.
        /// </summary>
        ZallaLio.Config.GlobalMailSettingsData _globalSettings = null;
        /// <summary>
        /// Company info record. SetFieldValues fills it from the remote store; SaveSettings
        /// replaces it with a new object built only from the form, not the loaded one.
        /// </summary>
        ZallaLio.Config.CompanyInfo ci;
        /// <summary>
        /// Kept in ViewState so it survives postbacks; reads as an empty string until set.
        /// Page_Load sets it from PathSettings.logPath on first load only.
        /// </summary>
        private string OriginalLogPath
        {
            get
            {
                if (ViewState["_OriginalLogPath"] != null)
                    return (string)ViewState["_OriginalLogPath"];
                return String.Empty;
            }
            set
            {
                ViewState["_OriginalLogPath"] = value;
            }
        }
        /// <summary>
        /// Lazily fetched with Global.CurrentUser and reused for the rest of the request, so
        /// SetFieldValues and SaveSettings work on one shared object.
        /// </summary>
        private ZallaLio.Config.GlobalMailSettingsData GlobalSettings
        {
            get
            {
                if (_globalSettings == null)
                    _globalSettings = HelperClasses.RemoteWrapper.GetGlobalMailSettings( Global.CurrentUser );

                return _globalSettings;
            }
        }

        /// <summary>
        /// Handlers are attached before base.OnInit. Load fires before postback click events in the
        /// page lifecycle, so Page_Load (and its early Response.End) runs ahead of btnSave_Click
        /// and btnPreviewCode_Click.
        /// </summary>
        protected override void OnInit( EventArgs e )
        {
            this.btnSave.Click += new EventHandler(btnSave_Click);
            this.Load += new System.EventHandler(this.Page_Load);
            this.btnPreview.Click += new EventHandler(btnPreviewCode_Click);
            base.OnInit( e );
        }
		#endregion

		#region Stuffs
        private void Page_Load(object sender, EventArgs e)
        {
            // Must stay first: for upload or remove requests it writes a plain reply and calls
            // Response.End, so none of the page setup below runs for those calls.
            CheckLogoUploaded();

            // Let's register out Javascript stuff
            Page.Form.Attributes.Add("enctype", "multipart/form-data");
            this.Title = HelperClasses.GlobalStrings.GeneralSettings;
            EvbeDex.Web.HttpHandlers.CommonCssHandler.RegisterCommonCssFile(this, "DropZone");
            // Enables page methods so client script can call static page methods through the
            // ScriptManager proxy.
            System.Web.UI.ScriptManager.GetCurrent(Page).EnablePageMethods = true;
            // Only on first load. On postback the controls carry the user's posted values, and
            // refilling them here would overwrite the edits before SaveSettings reads them.
            if(!IsPostBack)
            {
                SetFieldValues();
                this.OriginalLogPath = this.GlobalSettings.PathSettings.logPath;
            }
            // Base file name shared with SaveLogo, SaveFavicon, RemoveLogo and RemoveFavicon;
            // changing it in one place alone breaks the link between stored file and displayed
            // image.
            string imgFilename = "2147483647";
            string imgUrl = "";
            string iconUrl = "";
            
            //Preview
            ScriptManager.RegisterStartupScript(this, GetType(), "ReplaceDefaultLogo", "ReplaceDefaultLogoWithDomainLogo('" + String.Format(StripHttpHttps(GetSiteRoot()) + "ImagesResourceHandler.ashx?file={0}.png&dcl=true", imgFilename) + "');", true);
            // The logo URL is only built when the PNG exists on disk; imgUrl stays empty
            // otherwise, which selects the theme fallback further down.
            if (System.IO.File.Exists(EvbeDex.Web.WebPath.PhysicalAppPath + "App_Data/Images/" + imgFilename + ".png"))
            {
                imgUrl = string.Format(StripHttpHttps(GetSiteRoot()) + "ImagesResourceHandler.ashx?file={0}.png&dcl=true", imgFilename);
                LogoUpload.Image.ImageUrl = imgUrl;
            }
            // The favicon URL is built the same way but from the .ico file and without the dcl
            // flag; an empty iconUrl skips the SetFavicon script.
            if (System.IO.File.Exists(EvbeDex.Web.WebPath.PhysicalAppPath + "App_Data/Images/" + imgFilename + ".ico"))
            {
                iconUrl = string.Format(StripHttpHttps(GetSiteRoot()) + "ImagesResourceHandler.ashx?file={0}.ico", imgFilename);
            }

            //getting init scrripts ready.
            ScriptManager.RegisterStartupScript(this, GetType(), "InitJavaScriptStuff", @"
                    $('#"+this.btnUpload.ClientID+@"').hide();
                    $('#"+this.LogoUpload.colSetting.Controls[7].ClientID+@"').change(function () { ImageUploadChange(); });
                    $('#imgUploadText').html('<span id=imgUploadText1></span><span id=imgUploadText2></span>');
                    var btnElement = $('#"+this.btnUpload.ClientID+@"').detach();
                    $('#imgUploadText1').append(btnElement);
                    $('#"+this.btnUpload.ClientID+@"').css('width', '100%');
				    
				
		            CreateDropzones();        
            
                    setInterval(function(){ HideOrShowPreview(); }, 100);
                    $(document).click(function(e) { 
                        HideOrShowPreview();
                    });
                    function HideOrShowPreview()
                    {
                        if($('#"+PageViewLoginDisplay.ClientID+@"').css('display') == 'block'){ 
                           $('#"+btnPreview.ClientID+@"').show();
                        } else { 
                           $('#"+btnPreview.ClientID+@"').hide();
                        }
                    }", true);
            // Starts polling the client UpdateHTML function every 500 ms. ScriptManager emits a
            // startup script only once per type and key, so this block is not duplicated within
            // one response.
            ScriptManager.RegisterStartupScript(this, Page.GetType(), "StartUpdating", @"
                    if(interval)
                        clearInterval(interval);
                    var interval = setInterval(function () { UpdateHTML(); }, 500);
                    ", true);
            //Logos
            if (!String.IsNullOrEmpty(imgUrl))
            {
                // Shows the success text followed by the logo URL in the upload area and points
                // the client logo preview at the stored image.
                ScriptManager.RegisterStartupScript(this, Page.GetType(), "AddImageUrl",
                    "\r\n\t\t\t\t\t$('#imgUploadText2').html('" + GlobalString("@ImageSuccessUpload") + " " + imgUrl + "');\r\n\t\t\t\t\tSetLogo('" + imgUrl +"');", true);
            }
            else
            {
                // No stored logo, so the upload control shows the theme's default company logo
                // instead.
                LogoUpload.Image.ImageUrl = "../App_Themes/Default/Images/Misc/companylogo.png";
            }
            if (!String.IsNullOrEmpty(iconUrl))
            {
                // Registered under its own key; reusing "AddImageUrl" would cause ScriptManager to
                // drop one of the two scripts.
                ScriptManager.RegisterStartupScript(this, Page.GetType(), "AddImageUrl2",
                    "\r\n\t\t\t\t\tSetFavicon('" + iconUrl + "');", true);
            }
        }

        private static string StripHttpHttps(string url)
        {
            return url.ReplaceInvariant("https:", "").ReplaceInvariant("http:", "");
        }

        /// <summary>
        /// checks for if a ajax file call is being made
        /// </summary>
        private void CheckLogoUploaded()
        {
            //before we do anything, since its all static, check for remove functions
            if (Request.GetPostedBool("removeFavicon") == true)
            {
                // The remove flags are checked before any posted file, so a request carrying both
                // only removes and answers "ok".
                RemoveFavicon();
                Response.Write("ok");
                Response.End();
            }
            else if (Request.GetPostedBool("removeLogo") == true)
            {
                // Same pattern for the logo: delete the fixed PNG and end the response with "ok".
                RemoveLogo();
                Response.Write("ok");
                Response.End();
            }

            //end static check

            //some form transmissions send both an image and other data, so we need to make sure only files are transmitted
            if (Request.Files.AllKeys.Length != 0)
            {
                // Stays empty when saving fails; an empty result is what triggers the 520 error
                // reply below.
                string results = "";
                // The "logo" key wins; "favicon" is only looked at when no logo was posted. With
                // neither key, image stays null and the request falls through to normal page
                // processing.
                HttpPostedFile image = Request.Files["logo"];
                if (image == null)
                {
                    image = Request.Files["favicon"];
                    if (image != null)
                    {
                        results = SaveFavicon(image);
                    }
                }
                else
                {
                    results = SaveLogo(image);
                }
                if (image != null)
                {

                    // SaveLogo and SaveFavicon return an empty string on any failure. The reply is
                    // then cleared and replaced with a custom 520 status so client upload script
                    // can tell failure from success.
                    if (String.IsNullOrEmpty(results))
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

                    // On success the body is just the image URL, which the client uses to update
                    // the preview.
                    Response.Write(results);
                    Response.End();
                }
            }
        }
		#endregion
		#region Button sing stuff
		private void btnSave_Click(object sender, EventArgs e)
		{
			SaveSettings();
		}

		/// <summary>
		/// All validation runs before any field is copied. The copies go into the cached object and
		/// are pushed only after every parse succeeds, so an exception midway leaves nothing saved
		/// remotely.
		/// </summary>
		private void SaveSettings()
		{
			if( !ValidateSettings() )
				return;

			if( txtServerURL.Checked )
			{
                if (!txtServerURL.Text.StartsWithInvariant("http://") &&
                    !txtServerURL.Text.StartsWithInvariant("https://"))
                    txtServerURL.Text = "http://" + txtServerURL.Text;

				// Only checked when the redirect box is ticked; otherwise the text is stored
				// unvalidated as serverUrl.
				if (!Uri.IsWellFormedUriString(txtServerURL.Text, UriKind.Absolute))
				{
					ResultFailure = String.Format( HelperClasses.GlobalStrings.ErrorInvalidInput, HelperClasses.GlobalStrings.LogoutURL );
					return;
				}
			}

            // Parses a comma list such as "1, 5,15" into [1, 5, 15]. An empty box, a trailing
            // comma or any non-number makes int.Parse throw, and the whole save is rejected.
            int[] retryTimes;
            try
            {
                string[] split = txtTimeBetweenRetries.Text.Split(',');
                retryTimes = new int[split.Length];
                for (int i = 0; i < split.Length; i++)
                    retryTimes[i] = int.Parse(split[i].Trim());
            }
            catch
            {
                ResultFailure = HelperClasses.Strings.SystemAdmin.frmGeneralSettings.InvalidRetryTimes;
                return;
            }

            // An empty DNS box is allowed and saved as an empty string; only non-empty text must
            // parse as an IP address.
            if (txtDNS1.Text.Trim().Length > 0)
            {
                try
                {
                    IPAddress.Parse(txtDNS1.Text.Trim());
                }
                catch
                {
                    ResultFailure = String.Format(HelperClasses.GlobalStrings.ErrorInvalidInput, HelperClasses.Strings.SystemAdmin.frmGeneralSettings.DNS1);
                    return;
                }
            }

            if (txtDNS2.Text.Trim().Length > 0)
            {
                try
                {
                    IPAddress.Parse(txtDNS2.Text.Trim());
                }
                catch
                {
                    ResultFailure = String.Format(HelperClasses.GlobalStrings.ErrorInvalidInput, HelperClasses.Strings.SystemAdmin.frmGeneralSettings.DNS2);
                    return;
                }
            }

			try
			{
                this.GlobalSettings.ServerSettings.hostName = txtHostName.Text.Trim();
                this.GlobalSettings.ServerSettings.dns1 = txtDNS1.Text.Trim();
                this.GlobalSettings.ServerSettings.dns2 = txtDNS2.Text.Trim();
                this.GlobalSettings.GettingStartedSettings.ResetGettingStarted = false;
                // The form shows seconds while the setting is in milliseconds: 30 becomes 30000.
                // SetFieldValues converts back with rounding up.
                this.GlobalSettings.DeliverySettings.RelayInterval = Convert.ToInt32(txtDeliveryDelay.Text) * 1000;
                this.GlobalSettings.DeliverySettings.BounceDnsErrorsAfterXAttempts = Convert.ToInt32(txtAttemptsBeforeDNSBounce.Text);
                this.GlobalSettings.DeliverySettings.NotifyOfDelayAfterXAttempts = Convert.ToInt32(txtAttemtpsBeforeNotification.Text);
                this.GlobalSettings.DeliverySettings.SpoolSubSpools = Int32.Parse(txtSubSpools.Text);

                // Rebuilds the list in a normal form: [1, 5, 15] gives "1, 5, 15, ", and the trim
                // then leaves "1, 5, 15".
                this.GlobalSettings.DeliverySettings.RelayRetryTimes = "";
                foreach (int i in retryTimes)
                {
                    this.GlobalSettings.DeliverySettings.RelayRetryTimes += i.ToString() + ", ";
                }
                this.GlobalSettings.DeliverySettings.RelayRetryTimes = this.GlobalSettings.DeliverySettings.RelayRetryTimes.Trim( new char[] {',', ' '} );

                this.GlobalSettings.SysAdminSettings.postMasterMailbox = txtPostmasterMailbox.Text;
                this.GlobalSettings.SysAdminSettings.deliverPostmasterToDomainOnly = chkDeliverPostmasterToDomainOnly.Checked;
                this.GlobalSettings.SysAdminSettings.serverUrl = txtServerURL.Text;
                this.GlobalSettings.SysAdminSettings.allowDomainsToOverrideUrl = chkAllowDomainsToOverride.Checked;
                this.GlobalSettings.SysAdminSettings.redirectOnLogout = txtServerURL.Checked;

                this.GlobalSettings.VirusSettings.runExecutableOnSpoolMessages = txtSpoolExecutableCmdLine.Checked;
                this.GlobalSettings.VirusSettings.spoolExecutableCmdLine = txtSpoolExecutableCmdLine.Text;
                this.GlobalSettings.VirusSettings.spoolExecutableTimeOut = Int32.Parse(txtCommandLineTimeout.Text);

				// Clamps the command timeout to at least 1, so 0 or a negative entry is stored as
				// 1.
				if(this.GlobalSettings.VirusSettings.spoolExecutableTimeOut < 1)
					this.GlobalSettings.VirusSettings.spoolExecutableTimeOut = 1;
				
				this.GlobalSettings.PathSettings.spoolPath = txtSpoolPath.Text;

                this.GlobalSettings.IndexSettings.MaxThreads = Int32.Parse(txtIndexingThreads.Text);
                this.GlobalSettings.IndexSettings.IndexSegmentFileCountBeforeOptimization = Int32.Parse(txtIndexSegmentFileCountBeforeOptimization.Text);
                this.GlobalSettings.IndexSettings.ItemsToIndexBeforeForcingGarbageCollection = Int32.Parse(txtItemsToIndexBeforeForcingGarbageCollection.Text);
                this.GlobalSettings.IndexSettings.ItemsToIndexPerPass = Int32.Parse(txtItemsToIndexPerPass.Text);
                this.GlobalSettings.IndexSettings.NumberOfDeletedDocumentsBeforeOptimize = Int32.Parse(txtNumberOfDeletedDocumentsBeforeOptimize.Text);
                this.GlobalSettings.IndexSettings.SecondsInQueueBeforeIndex = Int32.Parse(txtSecondsInQueueBeforeIndex.Text);
				//stat cleaner settings                
                this.GlobalSettings.StatCleanerSettings.statCleanerAutoDeleteServerStatsMonths = Int32.Parse(txtAutoCleanServerStatFiles.Text);
                this.GlobalSettings.StatCleanerSettings.statCleanerAutoDeleteServerStats = txtAutoCleanServerStatFiles.Checked;
                this.GlobalSettings.StatCleanerSettings.statCleanerAutoDeleteDomainStatsMonths = Int32.Parse(txtAutoCleanDomainStatFiles.Text);
                this.GlobalSettings.StatCleanerSettings.statCleanerAutoDeleteDomainStats = txtAutoCleanDomainStatFiles.Checked;
                this.GlobalSettings.StatCleanerSettings.statCleanerAutoDeleteUserStatsMonths = Int32.Parse(txtAutoCleanUserStatFiles.Text);
                this.GlobalSettings.StatCleanerSettings.statCleanerAutoDeleteUserStats = txtAutoCleanUserStatFiles.Checked;

                // Written back as Global.CurrentAdmin, although the settings were read with
                // Global.CurrentUser.
                HelperClasses.RemoteWrapper.SetGlobalMailSettings(Global.CurrentAdmin, this.GlobalSettings);
				HelperClasses.Logs.AdministrativeLog.Instance.Log( String.Format("System global settings edited by '{0}'",
					Global.CurrentAdmin.ToString()), LogLevels.Verbose );
				ResultSuccess = HelperClasses.GlobalStrings.SettingsSaved;
			}
			catch
			{
                ResultFailure = HelperClasses.GlobalStrings.FailedToSaveSettings;
				return;
			}
            // Company info is saved in a second step. If it fails, the global settings above are
            // already stored, yet the page reports a failure.
            try
            {
                //Login Area Company Info
                ci = new ZallaLio.Config.CompanyInfo();
                // A new record is built from the form only; fields not assigned here are not
                // carried over from what SetFieldValues loaded.
                ci.HTMLDisplayBadge = this.codeEditor.Text;
                ci.CustomLoginText = ctxLoginText.Text;
                ci.CustomLoginTextEnabled = ctxLoginText.Checked;
                ci.CustomHelpLink = ctxSupportURL.Text;
                ci.CustomHelpLinkEnabled = ctxSupportURL.Checked;
                ci.ShowLoginAreaHTML = chkLoginHTML.Checked;
                ci.CustomHelpText = txtSupportText.Text;
                // Stored for the current user's domain, the same key SetFieldValues reads from.
                HelperClasses.RemoteWrapper.SetCompanyInfo(Global.CurrentUser, Global.CurrentUser.Domain, ci);
            }
            catch
            {
                ResultFailure = HelperClasses.GlobalStrings.FailedToSaveSettings;
                return;
            }
            // Reached only when both saves succeeded; clears any failure text left over.
            ResultFailure = "";
		}

        private void btnPreviewCode_Click(Object sender, EventArgs e)
        {
            // Opens LoginPreview.aspx in a 1000x800 popup so the login branding can be checked
            // before or after saving.
            ScriptManager.RegisterStartupScript(this, Page.GetType(), "OpenPreviewWindow", @"
                    window.open( '" + EvbeDex.Web.WebPath.VirtualAppPath + @"LoginPreview.aspx', null, 'height=800,width=1000,status=yes,toolbar=yes,menubar=yes,location=no' );
                    ", true);
        }

		#endregion
		#region Private Stuff
        /// <summary>
        /// a button outside of the dropzone that still does upload. seems redundent, but in some old browsers (IE9-) the dropzone functionality does not work
        /// so we just use a boring browse button
        /// </summary>
        protected void btnUpload_Click(object sender, EventArgs e)
        {
            // Does nothing when no file was chosen. SaveImage returns the image URL, or an empty
            // string for a rejected type or a failed save.
            if (LogoUpload.HasFile)
            {
                string path = SaveImage(LogoUpload.FileUpload.PostedFile);
                if (!String.IsNullOrEmpty(path))
                {
                    // The returned URL is placed directly inside a quoted JavaScript string for
                    // the client UploadSuccess handler.
                    ScriptManager.RegisterStartupScript(this, GetType(), "ImageReturn",
                        "UploadSuccess('" + path + "');", true);
                    ResultSuccess = GlobalString("@ImageSuccessUpload") + path;
                    return;
                }
                else
                {
                    ScriptManager.RegisterStartupScript(this, GetType(), "ImageReturn",
                        "UploadFail();", true);
                    ResultSuccess = GlobalString("@ImageFailUpload");
                }
            }
        }

		private void SetFieldValues()
		{            
                this.txtHostName.Text = GlobalSettings.ServerSettings.hostName;
                this.txtDNS1.Text = GlobalSettings.ServerSettings.dns1;
                this.txtDNS2.Text = GlobalSettings.ServerSettings.dns2;

                // Milliseconds to whole seconds, rounded up: 1500 shows as 2, which SaveSettings
                // then stores as 2000.
                int interval = GlobalSettings.DeliverySettings.RelayInterval;
                interval = (int)Math.Ceiling((double)interval / 1000);
                this.txtDeliveryDelay.Text = interval.ToString();
                this.txtAttemptsBeforeDNSBounce.Text = GlobalSettings.DeliverySettings.BounceDnsErrorsAfterXAttempts.ToString();
                this.txtAttemtpsBeforeNotification.Text = GlobalSettings.DeliverySettings.NotifyOfDelayAfterXAttempts.ToString();
                this.txtPostmasterMailbox.Text = GlobalSettings.SysAdminSettings.postMasterMailbox;
                this.chkDeliverPostmasterToDomainOnly.Checked = GlobalSettings.SysAdminSettings.deliverPostmasterToDomainOnly;
                this.txtTimeBetweenRetries.Text = GlobalSettings.DeliverySettings.RelayRetryTimes;
                this.txtSpoolExecutableCmdLine.Checked = GlobalSettings.VirusSettings.runExecutableOnSpoolMessages;
                this.txtSpoolExecutableCmdLine.Text = GlobalSettings.VirusSettings.spoolExecutableCmdLine;
                this.txtSpoolPath.Text = GlobalSettings.PathSettings.spoolPath;
                this.txtCommandLineTimeout.Text = GlobalSettings.VirusSettings.spoolExecutableTimeOut.ToString();
                this.txtSubSpools.Text = GlobalSettings.DeliverySettings.SpoolSubSpools.ToString();
                this.txtServerURL.Text = GlobalSettings.SysAdminSettings.serverUrl;
                this.chkAllowDomainsToOverride.Checked = GlobalSettings.SysAdminSettings.allowDomainsToOverrideUrl;
                this.txtServerURL.Checked = GlobalSettings.SysAdminSettings.redirectOnLogout;

                this.txtIndexingThreads.Text = GlobalSettings.IndexSettings.MaxThreads.ToString();
                this.txtIndexSegmentFileCountBeforeOptimization.Text = GlobalSettings.IndexSettings.IndexSegmentFileCountBeforeOptimization.ToString();
                this.txtItemsToIndexBeforeForcingGarbageCollection.Text = GlobalSettings.IndexSettings.ItemsToIndexBeforeForcingGarbageCollection.ToString();
                this.txtItemsToIndexPerPass.Text = GlobalSettings.IndexSettings.ItemsToIndexPerPass.ToString();
                this.txtNumberOfDeletedDocumentsBeforeOptimize.Text = GlobalSettings.IndexSettings.NumberOfDeletedDocumentsBeforeOptimize.ToString();
                this.txtSecondsInQueueBeforeIndex.Text = GlobalSettings.IndexSettings.SecondsInQueueBeforeIndex.ToString();

                this.txtAutoCleanServerStatFiles.Text = GlobalSettings.StatCleanerSettings.statCleanerAutoDeleteServerStatsMonths.ToString();
                this.txtAutoCleanDomainStatFiles.Text = GlobalSettings.StatCleanerSettings.statCleanerAutoDeleteDomainStatsMonths.ToString();
                this.txtAutoCleanUserStatFiles.Text = GlobalSettings.StatCleanerSettings.statCleanerAutoDeleteUserStatsMonths.ToString();

                this.txtAutoCleanServerStatFiles.Checked = GlobalSettings.StatCleanerSettings.statCleanerAutoDeleteServerStats;
                this.txtAutoCleanDomainStatFiles.Checked = GlobalSettings.StatCleanerSettings.statCleanerAutoDeleteDomainStats;
                this.txtAutoCleanUserStatFiles.Checked = GlobalSettings.StatCleanerSettings.statCleanerAutoDeleteUserStats;

                ci = HelperClasses.RemoteWrapper.GetCompanyInfo(Global.CurrentUser, Global.CurrentUser.Domain);
                codeEditor.Text = ci.HTMLDisplayBadge;
                ctxLoginText.Text = ci.CustomLoginText;
                ctxLoginText.Checked = ci.CustomLoginTextEnabled;
                ctxSupportURL.Text = ci.CustomHelpLink;
                txtSupportText.Text = ci.CustomHelpText;
                ctxSupportURL.Checked = ci.CustomHelpLinkEnabled;
                chkLoginHTML.Checked = ci.ShowLoginAreaHTML;
                // Puts a default caption in the box when no custom login text is stored.
                if (String.IsNullOrEmpty(ci.CustomLoginText))
                    ctxLoginText.Text = "Login to ZallaLio";
            
		}

        /// <summary>
        /// Accepts only .jpg, .jpeg, .gif or .png, compared case-insensitively, so ".PNG" passes.
        /// Anything else, or a null file, returns "". Only the name is checked here; SaveLogo
        /// decodes the actual content.
        /// </summary>
        public string SaveImage(HttpPostedFile image )
        {
            if (image != null)
            {
                bool goodType = false;
                
                //check type
                string extension = Path.GetExtension(image.FileName).ToLowerInvariant();
                if (extension == ".jpg" || extension == ".jpeg" || extension == ".gif" || extension == ".png")
                {
                    goodType = true;
                }
                if (goodType)
                {
                    return SaveLogo( image );
                }
            }
            return "";
        }

        /// <summary>
        /// Save new logo and returns a string of the new url
        /// </summary>
        /// <param name="image"></param>
        public static string SaveLogo(HttpPostedFile image)
        {
            // The upload is decoded as a Bitmap and always re-encoded as PNG under the fixed name,
            // replacing any earlier logo. Input that GDI+ cannot read throws, is caught, and
            // yields "".
            string physPath = EvbeDex.Web.WebPath.PhysicalAppPath + "App_Data/Images";
            string imgName = "";

            try
            {        
                using (MemoryStream imageStream = new MemoryStream())
                {
                    using (Bitmap imageFile = new Bitmap(image.InputStream))
                    {
                        // CreateDirectory does nothing when the folder already exists, so repeat
                        // uploads don't fail here.
                        Directory.CreateDirectory(physPath);

                        imgName = "2147483647.png";
                        physPath = Path.Combine(physPath, imgName);

                        imageFile.Save(physPath, ImageFormat.Png);
                        imageFile.Dispose();
                        
                        // Returns the scheme-relative handler URL for the stored file, built the
                        // same way Page_Load builds it.
                        return StripHttpHttps(GetSiteRoot()) + "ImagesResourceHandler.ashx?file=" + imgName;                        
                    }
                }
            }
            catch (Exception ex)
            {                
                Console.WriteLine(ex.Message);
            }
            return "";
        }

        /// <summary>
        /// Stores the favicon under the fixed .ico name. The conversion writes a 32-pixel icon into
        /// the file stream and returns the handler URL, or "" when the converter reports failure.
        /// </summary>
        public static string SaveFavicon(HttpPostedFile image)
        {
            string physPath = EvbeDex.Web.WebPath.PhysicalAppPath + "App_Data/Images";
            string imgName = "";

            try
            {
                using (MemoryStream imageStream = new MemoryStream())
                {                    
                    imgName = "2147483647.ico";
                    Directory.CreateDirectory(physPath);

                    physPath = Path.Combine(physPath, imgName);

                    if (image.ContentType != "image/x-icon" || image.ContentType != "image/vnd.microsoft.icon")
                    {
                        using (FileStream fs = new FileStream(physPath, FileMode.OpenOrCreate))
                        {
                            if (EvbeDex.Common.Utilities.ImageConvert.ConvertToIcon(image.InputStream, fs, 32, false))
                            {
                                //image is saved in the convert function
                                return StripHttpHttps(GetSiteRoot()) + "ImagesResourceHandler.ashx?file=" + imgName;
                            }
                            return "";
                        }
                    }

                    using (Bitmap imageFile = new Bitmap(image.InputStream))
                    {
                        imageFile.Save(physPath, ImageFormat.Icon);
                        imageFile.Dispose();

                        return StripHttpHttps(GetSiteRoot()) + "ImagesResourceHandler.ashx?file=" + imgName;
                    }
                }
            }
            catch (Exception ex)
            {                
                Console.WriteLine(ex.Message);
            }
            return "";
        }

        /// <summary>
        /// this function Removes Favicon from web applocation directory
        /// </summary>
        private void RemoveFavicon()
        {
            // File.Delete raises no error when the file is already gone, so a repeated remove
            // still answers "ok".
            string path = Server.MapPath("~/App_Data/Images");
            string conv = "2147483647.ico";
            File.Delete(Path.Combine(path, conv));
        }

        /// <summary>
        /// this function Removes Logo from web applocation directory
        /// </summary>
        private void RemoveLogo()
        {            
            // Deletes the same fixed PNG that SaveLogo writes and Page_Load checks for.
            string path = Server.MapPath("~/App_Data/Images");
            string conv = "2147483647.png";
            File.Delete(Path.Combine(path, conv));
        }

        /// <summary>
        /// Lets us find the true root of the current request
        /// </summary>
        /// <returns></returns>
        private static string GetSiteRoot()
        {
            string port = null;
            if (HttpContext.Current != null)
            {
                HttpRequest request = System.Web.HttpContext.Current.Request;
                port = request.Url.AbsoluteUri.Replace(request.Url.AbsolutePath, "");
                if (request.Url.Query.Length > 0)
                    port = port.Replace(request.Url.Query, "");
                if (request.Url.Segments.Length == 4)
                    port += "/" + request.Url.Segments[1];
                if (!port.EndsWith("/")) port += "/";
            }
            return port;
        }

        #endregion
    }
}
