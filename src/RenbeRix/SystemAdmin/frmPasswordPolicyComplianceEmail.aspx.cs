/*
 * A popup that composes an email to the users checked on the password policy compliance page. The
 * recipient addresses come from the session list that page fills; on OK they are joined with
 * semicolons and passed with the form fields to the remote send call, and client script then
 * closes the popup.
 */
using EvbeDex.Web;
using RenbeRix.HelperClasses;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;

namespace RenbeRix.SystemAdmin
{
    public partial class frmPasswordPolicyComplianceEmail : CustomPage
    {
        #region Properties

        /// <summary>List of email addresses</summary>
        public List<string> EmailAddressList
        {
            get
            {
                // Shares its session key with the compliance page; an absent entry becomes an
                // empty list, so sending with nothing stored passes an empty recipient string.
                if (Session["frmPasswordPolicyCompliance_EmailAddressList"] == null)
                {
                    Session["frmPasswordPolicyCompliance_EmailAddressList"] = new List<string>();
                }
                return Session["frmPasswordPolicyCompliance_EmailAddressList"] as List<string>;
            }
            set { Session["frmPasswordPolicyCompliance_EmailAddressList"] = value; }
        }
        #endregion
       
        #region Member Functions

        #region Page Events
        /// <summary>Page.Init Event</summary> 
        /// <param name="e"></param>
        protected override void OnInit(EventArgs e)
        {
            OKIcon.Click += OKIcon_Click;
            base.OnInit(e);
        }

        /// <summary>The page load. </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        protected void Page_Load(object sender, EventArgs e)
        {
            Title = GlobalStrings.SendEmail;
            // Set before the postback return, so it applies on every request.
            ckeditor.ConfigString = "{toolbar:'" + GetDefaultFullToolbar(Context) + "'}";

            if (IsPostBack)
                return;
          
            // Defaults are filled only on the first load, so edits survive postbacks; the To box
            // holds display text, while the real recipients come from EmailAddressList.
            txtFrom.Text = GlobalStrings.SystemAdministrator;
            txtTo.Text = GlobalStrings.User;
            txtSubject.Text = GlobalStrings.PasswordPolicyCompliance;
        }

        /// <summary>Sends out email to users</summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OKIcon_Click(object sender, EventArgs e)
        {
            string body = ckeditor.Text;

            // An empty body marks the message field as required and stops without sending or
            // closing the popup.
            if (string.IsNullOrEmpty(body))
            {
                SetFieldValidationFailure(GlobalStrings.Message, ValidationFailureType.Required);
                return;
            }

            RemoteWrapper.SendEmailToUsers(Global.CurrentAdmin, "email", txtFrom.Text, String.Join(";", EmailAddressList), txtTo.Text, txtSubject.Text, body, true);
            // The popup closes only after the send call returns without throwing.
            ScriptManager.RegisterStartupScript(this, GetType(), "closewindow", "ClosePopup();", true);
        }
        #endregion

        #endregion
    }
}
