/*
 * Popup that shows and manages one user's temporary password. The user is named by the
 * emailAddress query string. Page_Load reloads the user through RemoteWrapper on every request,
 * postbacks included. That fresh UserDetails is what the Generate, Extend and Revoke click
 * handlers, which run after Load, send to the server. After each successful remote call, the
 * handler updates the local copy, switches which buttons show, and writes an administrative log
 * entry.
 */
using System;
using System.Globalization;
using System.Web;
using ZallaLio.Common.RemoteInterface.DataClasses;
using ZallaLio.RemoteInterface.DataClasses;
using EvbeDex.Common.Logging;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Logs;

namespace RenbeRix.UserControls.Popups
{
    public class frmManageTempPassword : CustomPage
    {
        protected EvbeDex.Web.Controls.ButtonBarIcon btnGenerate;
        protected EvbeDex.Web.Controls.ButtonBarIcon btnRevoke;
        protected EvbeDex.Web.Controls.ButtonBarIcon btnExtend;
        protected EvbeDex.Web.Controls.ButtonBarIcon btnClose;
        protected EvbeDex.HyperControls.SettingsContainer tempPassContainer;
        protected EvbeDex.HyperControls.TextSetting lblTempPassword;
        protected EvbeDex.HyperControls.TextSetting lblTempPasswordExp;

        #region Page Events - OnInit()
        /// <summary>
        /// Sets up our buttons click event.
        /// </summary>
        /// <param name="e">Event Arguments</param>
        protected override void OnInit(EventArgs e)
        {
            btnGenerate.Click += new EventHandler(this.btnGenerate_Click);
            btnExtend.Click += new EventHandler(this.btnExtend_Click);
            btnRevoke.Click += new EventHandler(this.btnRevoke_Click);
            this.Load += new EventHandler(this.Page_Load);
            base.OnInit(e);
        }
        #endregion

        #region Private Properties

        private UserData UserDetails { get; set; }

        /// <summary>
        /// Returns an empty string when the query parameter is missing, so GetUser is never given
        /// null.
        /// </summary>
        private string EmailAdress
        {
            get { return Request.QueryString["emailAddress"] ?? string.Empty; }
        }
        #endregion
        #region Page_Load

        private void Page_Load(object sender, EventArgs e)
        {
            Title = GlobalStrings.ManageTempPassword;
            UserDetails = RemoteWrapper.GetUser(Global.CurrentUser, EmailAdress);
            // A password counts as active only when it is non-empty, has an expiry set, and that
            // expiry is still in the future. An expired password shows the page in generate mode.
            if (!string.IsNullOrEmpty(UserDetails.TempPassword) && UserDetails.TempPasswordExpUtc != DateTime.MinValue && UserDetails.TempPasswordExpUtc > DateTime.UtcNow)
            {
                SetCurrentTempValues();
            }
            else
            {
                SetNewTempValues();
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// If there is no existing temp password, set the display to generate new values
        /// </summary>
        private void SetNewTempValues()
        {
            // With no active password, only Generate can be used, and the expiry row is hidden.
            btnGenerate.Visible = true;
            btnExtend.Visible   = false;
            btnRevoke.Visible   = false;

            this.lblTempPassword.Text = RenbeRix.HelperClasses.GlobalStrings.None;
            this.lblTempPasswordExp.Visible = false;
        }

        /// <summary>
        /// Get and Set the current temp password information
        /// </summary>
        private void SetCurrentTempValues()
        {
            this.btnGenerate.Visible = false;
            this.btnExtend.Visible   = true;
            this.btnRevoke.Visible   = true;

            // The password is HTML-encoded before being shown, and the UTC expiry is shown in the
            // server's local time using invariant formatting.
            this.lblTempPassword.Text = HttpUtility.HtmlEncode(UserDetails.TempPassword);
            this.lblTempPasswordExp.Visible = true;
            this.lblTempPasswordExp.Text = UserDetails.TempPasswordExpUtc.ToLocalTime().ToString(CultureInfo.InvariantCulture);
        }
        #endregion

        #region btnRevoke_Click
        /// <summary>
        /// Reset the Temp Password Info 
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void btnRevoke_Click(object sender, EventArgs e)
        {
            var results = RemoteWrapper.RevokeTemporaryPassword(Global.CurrentUser, UserDetails);
            if (results.Success)
            {
                SetNewTempValues();
                AdministrativeLog.Instance.Log("Temporary password revoked for '" + UserDetails.EmailAddress + "' by '" + Global.CurrentUser.EmailAddress + "'", LogLevels.Verbose);
            }
            else
            {
                ResultFailure = GlobalStrings.GeneralPageError;
            }
        }
        #endregion

        #region btnExtend_Click
        /// <summary>
        /// Extend the Temp Password Info 
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void btnExtend_Click(object sender, EventArgs e)
        {
            // Extension is refused while the expiry is already 5 or more days away. An expiry 6
            // days out is rejected, while one 2 days out goes to the server.
            if (UserDetails.TempPasswordExpUtc >= DateTime.UtcNow.AddDays(5))
            {
                ResultFailure = GlobalStrings.TempPasswordExtendLimit;
                return;
            }

            TemporaryPasswordData results = RemoteWrapper.ExtendTemporaryPassword(Global.CurrentUser, UserDetails);
            if (results.Success)
            {
                // Only the expiry changes on extend. The local copy is updated so the display
                // shows the server's new date without reloading the user.
                UserDetails.TempPasswordExpUtc = results.TemporaryPasswordExpUtc;
                SetCurrentTempValues();
                AdministrativeLog.Instance.Log($"Temporary password extended for '{UserDetails.EmailAddress}' by '{Global.CurrentUser.EmailAddress}' (expires: {results.TemporaryPasswordExpUtc.ToLocalTime():G})", LogLevels.Verbose);
            }
            else
            {
                ResultFailure = GlobalStrings.GeneralPageError;
            }
        }
        #endregion

        #region btnGenerate_Click
        /// <summary>
        /// Generate the Temp Info 
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void btnGenerate_Click(object sender, EventArgs e)
        {
            TemporaryPasswordData results = RemoteWrapper.GenerateTemporaryPassword(Global.CurrentUser, UserDetails);
            if (results.Success)
            {
                // Both values from the server are copied into UserDetails, because
                // SetCurrentTempValues reads them from there.
                UserDetails.TempPassword = results.TemporaryPassword;
                UserDetails.TempPasswordExpUtc = results.TemporaryPasswordExpUtc;

                SetCurrentTempValues();
                AdministrativeLog.Instance.Log($"Temporary password created for '{UserDetails.EmailAddress}' by '{Global.CurrentUser.EmailAddress}' (expires: {results.TemporaryPasswordExpUtc.ToLocalTime():G})", LogLevels.Verbose);
            }
            else
            {
                ResultFailure = GlobalStrings.GeneralPageError;
            }
        }
        #endregion
    }
}
