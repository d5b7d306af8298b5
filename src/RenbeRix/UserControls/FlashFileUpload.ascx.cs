using System;
using System.Collections.Generic;
using System.Text;
using EvbeDex.Web.Controls;
using EvbeDex.Common;
using EvbeDex.Web;

namespace RenbeRix.UserControls
{
    /// <summary>
    /// Provides a control for uploading multiple files
    /// </summary>
    public partial class FlashFileUpload : System.Web.UI.UserControl
    {
        #region Properties

        /// <summary>
        /// Key-value pairs to post to the server in addition to the file(s)
        /// </summary>
        public List<FlashUploadPostParameter> PostParameters { get; private set; }

        /// <summary>
        /// Resource label for the upload button
        /// </summary>
        public string ButtonLabelResourceId { get; set; }

        /// <summary>
        /// Image to display next to the Upload button
        /// </summary>
        public string ButtonImageFile { get; set; }

		/// <summary>
		/// Returns a function for retrieving the maximum file size for a single upload.  
		/// </summary>
		public Func<long> GetFileSize { get; set; }

		/// <summary>
		/// Returns the token that must be used for all pending uploads
		/// </summary>
		public string UploadValidationToken { get { return uploadValidationToken.Value; } }
        #endregion
        
        #region Constructors
        /// <summary>
        /// Default constructor
        /// </summary>
        public FlashFileUpload()
        {
            PostParameters = new List<FlashUploadPostParameter>();
        }
        /// <summary>
        /// Override OnInit
        /// </summary>
        protected override void OnInit(EventArgs e)
		{
			// A new token is generated on every request, including postbacks, and is kept in a
			// hidden field.
			uploadValidationToken.Value = Guid.NewGuid().ToString("n"); // Unique token for file uploads
			base.OnInit(e);
		}
		#endregion

		#region Events
		#region SetupEvents
		/// <summary>
		/// Initial processing of the control
		/// </summary>
		/// <param name="sender">Object triggering the event</param>
		/// <param name="e">Event arguments</param>
		protected void Page_Load(object sender, EventArgs e)
        {
        }
        #endregion
        #endregion

		
        /// <summary>
        /// Retrieves the maximum upload size allowed with HTTP requests.
        /// </summary>
        public long GetMaxFileSize()
		{
			// The callback result is divided by 1024; with no callback the fallback is
			// 1099511627776 (2^40), not divided.
			var maxFileSize = GetFileSize != null ? GetFileSize() / 1024 : (long)1099511627776; // 1 TB
            return maxFileSize;
        }

        #region Page Data
        /// <summary>
        /// URL for the upload button's image
        /// </summary>
        protected string ButtonImageUrl
        {
            get
            {
                return WebPath.ImagesPath(Page.Theme) + "Misc/" + ButtonImageFile;
            }
        }
        /// <summary>
        /// Text for the upload button
        /// </summary>
        protected string ButtonText
        {
            get
            {
                return ResourceManager.GetGlobalResourceString(ButtonLabelResourceId);
            }
        }
        /// <summary>
        /// Text indicating a file has been uploaded
        /// </summary>
        protected string UploadedString
        {
            get
            {
                return HelperClasses.GlobalStrings.Uploaded;
            }
        }
        /// <summary>
        /// Text indicating a file had an error being uploaded
        /// </summary>
        protected string ErrorString
        {
            get
            {
                return HelperClasses.GlobalStrings.Error;
            }
        }
        /// <summary>
        /// Text for generic error message
        /// </summary>
        protected string String_Error_GenericError
        {
            get
            {
                return HelperClasses.Strings.UserControls.FlashFileUpload.GenericError;
            }
        }
        /// <summary>
        /// Text indicating a file was too large to be uploaded
        /// </summary>
        protected string String_Error_TooLarge
        {
            get
            {
                return HelperClasses.Strings.UserControls.FlashFileUpload.Error_FileTooLarge;
            }
        }
		/// <summary>
		/// Text indicating a file was rejected because of unauthorized extension
		/// </summary>
		protected string String_Error_InvalidFileType
		{
			get { return HelperClasses.Strings.UserControls.FlashFileUpload.Error_FileTypeInvalid; }
		}
        /// <summary>
        /// Text indicating a remaining count of files to be uploaded
        /// </summary>
        protected string RemainingString
        {
            get
            {
                return HelperClasses.GlobalStrings.Remaining;
            }
        }
        /// <summary>
        /// Retrieves the string for all post parameters
        /// </summary>
        protected string GetPostParametersString()
        {
            StringBuilder postParams = new StringBuilder();

            // The token is always written first; the pairs form JSON object members without the
            // braces.
            postParams.AppendFormat("\"uploadtoken\":\"{0}\",", uploadValidationToken.Value);
            // The overwrite pair is written only when checked, so its absence means do not
            // overwrite.
            if (OverwriteExistingCheckbox.Checked)
            {
                postParams.AppendFormat("\"overwrite\":\"{0}\",", OverwriteExistingCheckbox.Checked);
            }

            foreach (FlashUploadPostParameter u in PostParameters)
            {
                // Values are sanitized for script but keys are written as given, so a key must not
                // contain quotes.
                postParams.AppendFormat("\"{0}\":\"{1}\",", u.Key, EvbeDex.Common.XSS.XSSHelper.SanitizeForScript(u.Value));
            }
            // Safe to trim blindly because the token entry guarantees at least one trailing comma.
            postParams.Remove(postParams.Length - 1, 1); // trim trailing comma
            return postParams.ToString();
        }
		#endregion
	}
}
