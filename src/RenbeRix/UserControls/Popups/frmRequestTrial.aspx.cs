using System;
using EvbeDex.LicensingEx;
using RenbeRix.HelperClasses;
using ActivationResult = RenbeRix.HelperClasses.ActivationResult;
using static RenbeRix.HelperClasses.Strings.SystemAdmin;
using EvbeDex.Web.Controls;

namespace RenbeRix.UserControls.Popups
{
    /// <summary>
    /// Popup window for requesting a product trial.
    /// </summary>
    public partial class frmRequestTrial : CustomPage
    {
        private License _license;

        /// <summary>
        /// Gets the product license
        /// </summary>
        private License ZallaLioLicense
        {
            get
            {
                // The license is loaded lazily once per page instance.
                if (_license == null)
                    _license = LicensingHelper.ProductLicense();

                return _license;
            }
        }

        #region Page Event Handlers

        /// <summary>
        /// Initialization method for page
        /// </summary>
        /// <param name="e">Parameters for this event</param>
        protected override void OnInit(EventArgs e)
        {
            //Register events
            btnNext.Click += btnNext_Click;

            base.OnInit(e);
        }

        /// <summary>
        /// Load method for this page
        /// </summary>
        /// <param name="sender">Object that called this method</param>
        /// <param name="e">Parameters for this event</param>
        protected void Page_Load(object sender, EventArgs e)
        {
            //Set Page's Title
            Title = HelperClasses.Strings.ButtonBar.Trial;

            lblNote.Text = GlobalStrings.TrialRequestNote;
        }
        #endregion

        /// <summary>
        /// Button Event Handler for btnNext
        /// </summary>
        /// <param name="sender">Object that called this method</param>
        /// <param name="e">Event information for this event</param>
        private void btnNext_Click(object sender, EventArgs e)
        {
            //Start the Trial
            string result;
            // The license key is passed as the first argument of RequestTrial, stored in a
            // variable named email.
            string email = ZallaLioLicense.LicenseKey;
            // A missing product parameter becomes an empty string, compared in lower case.
            string product = (Request.QueryString["product"] ?? "").ToLowerInvariant();

            if (LicensingHelper.RequestTrial(email, product, out result))
            {
                //Update the activation details of this installation
                var refreshResult = LicensingHelper.RefreshActivation();
                // The trial can be granted even if the refresh fails. That case gets its own
                // message instead of an error.
                if (refreshResult.ResultCode == ActivationResult.ResultCodes.OK)
                {
                    //Update our licensing cache
                    LicensingHelper.CurrentLicenseKey = refreshResult.LicenseData.LicenseKey;
                    // The cached key and activation data are updated before services start, so
                    // services run under the new activation.
                    LicensingHelper.SetCurrentActivationKey(refreshResult.LicenseData.EncryptedActivationKey, refreshResult.LicenseData.EncryptedActivationKeyMethod, refreshResult.LicenseData.ActivationSignature, refreshResult.LicenseData.ActivationSignatureMethod);

                    //Re-enable services and refresh app
                    LicensingHelper.RefreshVersionInfo();
                    CustomMailPage.RefreshApplicationFriendlyName();
                    LicensingHelper.StartServices();
                    lblNote.Text = frmLicenseDetails.TrialStarted;
                }
                else
                {
                    lblNote.Text = frmLicenseDetails.TrialStartedErrorRefreshing;
                }
            }
            else
            {
                // A message from the server is shown when there is one, otherwise a generic error.
                lblNote.Text = string.IsNullOrEmpty(result) ? frmLicenseDetails.ErrorStartingTrial : result;
            }
            // On every outcome, the button becomes Finish and reloads the parent page, and Cancel
            // is hidden.
            btnNext.ResourceIDGlobal = "@Finish";
            btnNext.ClientSideScriptOnClick = "parent.location.reload(true);";
            btnCancel.Visible = false;
        }
    }
}
