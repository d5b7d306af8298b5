/*
 * Enables ActiveSync for one mailbox typed into a popup. After ValidateSettings passes, it checks
 * that the user exists, enables ActiveSync, and closes the popup with a startup script on success.
 */
using System;
using System.Web.UI;
using RenbeRix.HelperClasses;
using EvbeDex.Web.Controls;

namespace RenbeRix.SystemAdmin
{   
    /// <summary>
    /// Add an active sync mailbox page
    /// </summary>
    public partial class frmAddActiveSyncMailbox : CustomPage
    {
        /// <summary>
        /// Overrides OnInit
        /// </summary>
        /// <param name="e"></param>
        protected override void OnInit(EventArgs e)
        {
            btnSave.Click += btnSave_Click;
            base.OnInit(e);
        }

        void btnSave_Click(object sender, EventArgs e)
        {
            if (!ValidateSettings())
                return;

            //make sure the user exists
            try
            {
                // The returned user is discarded; the call is made only so that a missing user
                // throws before ActiveSync is enabled.
                RemoteWrapper.GetUser(Global.CurrentUser, txtEmail.Text);
                bool isSuccess = RemoteWrapper.ActiveSyncEnableUser(Global.CurrentUser, txtEmail.Text, true);
                // A false result is reported as the over-limit message, and the popup stays open.
                if (!isSuccess)
                {
                    ResultFailure = Strings.SystemAdmin.frmAddActiveSyncMailbox.OverLimit;
                    return;
                }

                ScriptManager.RegisterStartupScript(this, GetType(), "closewindow", "ClosePopup();", true);
            }
            catch (Exception ex)
            {
                // Only an exception whose message is exactly this text becomes the not-found
                // message; any other failure is rethrown.
                if(ex.Message == "User does not exist.")
                    ResultFailure = Strings.SystemAdmin.frmAddActiveSyncMailbox.UserNotFound;
                else
                    throw;
            }
        }
        
        /// <summary>
        /// Fires when the page is loaded
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
