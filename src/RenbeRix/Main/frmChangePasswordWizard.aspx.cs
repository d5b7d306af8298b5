using ZallaLio.RemoteInterface.DataClasses;
using RenbeRix.HelperClasses;
using System;
using System.Collections.Generic;
using System.Web.UI;

namespace RenbeRix.Main
{
    public partial class frmChangePasswordWizard : CustomPage
    {
        /// <summary>
        /// The list of page indexes kept from SetWizard
        /// Used to map the wizard step to the page that is shown
        /// </summary>
        private readonly List<int> _wizardPageIndexList = new List<int>();

        #region Event Handlers
        protected override void OnInit(EventArgs e)
        {
            SaveTextImageButton.Click += SaveTextImageButton_Click;            
            base.OnInit(e);
        }

        protected void Page_Load(object sender, EventArgs e)
        {            
            Title = GlobalStrings.ChangePassword;

            #region Setup wizard page list
            _wizardPageIndexList.Add(1); // first page will always be user password
            #endregion
            
            lblWelcomeMessage.Text = Global.CurrentUser.IsPasswordExpired ? Strings.Main.frmChangePasswordWizard.ExplanationForExpiration : Strings.Main.frmChangePasswordWizard.Explanation;
            lblUsername.Text = Global.CurrentUser.UserName + "@" + Global.CurrentUser.Domain;

            SetWizard(0);            
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Sets the wizard buttons and the wizard page in the control container
        /// </summary>
        /// <param name="pageIndex"></param>
        private void SetWizard(int pageIndex)
        {
            // Set the wizard buttons
            SetWizardButtons(pageIndex);

            // display the control
            SetPage(pageIndex);
        }

        /// <summary>
        /// Display the wizard page
        /// </summary>
        private void SetPage(int wizardPageIndex)
        {
            lblWelcomeMessage.Visible = wizardPageIndex == 0;
            
            // Make all pages non-visible
            tblPage1.Visible = false;

            // get the actual page the user is selecting
            int pageIndex = _wizardPageIndexList[wizardPageIndex];
            switch (pageIndex)
            {
                case 1:
                    tblPage1.Visible = true;
                    break;
                default:
                    // logic error so go back to the start page
                    GoToUsersStartPage();
                    break;
            }
        }

         /// <summary>
        /// Set the wizard buttons so they are visible based on the current page selection
        /// </summary>
        private void SetWizardButtons(int pageIndex)
        {
            SaveTextImageButton.Visible = pageIndex >= _wizardPageIndexList.Count - 1;
        }
        #endregion

        #region Button Event Handlers
        protected void SaveTextImageButton_Click(object sender, EventArgs e)
        {
            UserData user = RemoteWrapper.GetUser(Global.CurrentUser, Global.CurrentUser.EmailAddress);
            user.SessionStr = Global.CurrentUser.SessionStr;

            if (!ValidateSettings())
                return;

            // Check the old password
            if (user.Password != txtOldPassword.Text)
            {
                ResultFailure = Strings.UserControls.UserSettings.ErrorIncorrectPassword;
                return;
            }

            // Check the new password against the password strength
            string errorMessage;
            string errorMessageText = RenbeRix.HelperClasses.Security.PasswordStrength.GetRequirementsText(user, user.UserName, user.Domain, txtNewPassword.Text, out errorMessage, false);
            if(!string.IsNullOrEmpty(errorMessageText))
            {
                ResultFailure = errorMessageText;
                return;
            }

            user.Password = txtNewPassword.Text;
            Session["WeakPassword"] = false;
            RemoteWrapper.UpdateUser(Global.CurrentUser, Global.CurrentUser.EmailAddress, user);
            Global.CurrentUser.Password = txtNewPassword.Text;

            GoToUsersStartPage();
        }
        #endregion

        private void GoToUsersStartPage()
        {
            var mailSettings = RemoteWrapper.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);
            if (mailSettings.WelcomeWizardProgress <= 0 && !mailSettings.SeenWelcome)
                Response.Redirect(EvbeDex.Web.WebPath.VirtualAppPath + "Main/frmWelcome.aspx?unframed=true", false);
            else 
                Response.Redirect(EvbeDex.Web.WebPath.VirtualAppPath + "Default.aspx");
        }
    }
}
