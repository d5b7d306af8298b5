/*
 * Lets the system administrator send one message to all users, all users of one domain, all domain
 * administrators, or one email address. The first load picks the body editor, plain text on mobile
 * browsers and the HTML editor elsewhere. It also fills the From line from the postmaster mailbox
 * setting and the recipient list. The send handler checks the recipient, subject and body in turn,
 * hands everything to the remote mass-mail call and records it in the administrative log.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using ZallaLio.Config.GlobalSettings;
using ZallaLio.Config;
using EvbeDex.Common.Logging;
using EvbeDex.HyperControls;
using EvbeDex.Web;
using EvbeDex.Web.Controls;
using EvbeDex.Web.WebControls;
using RenbeRix.HelperClasses.Logs;

namespace RenbeRix.SystemAdmin
{
    public class frmSendEmail : HelperClasses.CustomPage
    {
        protected MenuBar menuSendEmail;

        // Menu Items
        protected EvbeDex.Web.WebControls.MenuItem btnSend;

        protected System.Web.UI.UpdatePanel UpdatePanel1;

        protected TextSetting txtFrom;
        protected DropDownSetting ddTo;
        protected TextSetting txtTo;
        protected TextSetting txtToHeader;
        protected TextSetting txtSubject;

        protected HtmlEditor ckeditor;
        protected System.Web.UI.WebControls.TextBox txtBody;

        protected override void OnInit(EventArgs e)
        {
            this.ddTo.SelectedIndexChanged += new EventHandler(this.ddTo_SelectedIndexChanged);
            this.btnSend.Click += new EventHandler(this.btnSend_Click);
            base.OnInit(e);
        }

        #region Get
        protected void Page_Load(object sender, EventArgs e)
        {
            Title = HelperClasses.GlobalStrings.SendEmail;
            // The editor toolbar configuration is set on every request, postbacks included.
            ckeditor.ConfigString = "{toolbar:'" + CustomPageBase.GetDefaultFullToolbar(Context) + "'}";
            if (!IsPostBack)
            {
                if (BrowserHelper.IsMobileBrowser())
                {
                    txtBody.Visible = true;
                    ckeditor.Visible = false;
                }
                else
                {
                    txtBody.Visible = false;
                    ckeditor.Visible = true;
                }
                GlobalMailSettingsData mailSettings = HelperClasses.RemoteWrapper.GetGlobalMailSettings(Global.CurrentAdmin);
                if (string.IsNullOrEmpty(mailSettings.SysAdminSettings.postMasterMailbox))
                {
                    txtFrom.Text = HelperClasses.GlobalStrings.SystemAdministrator;
                }
                else
                {
                    // With a postmaster mailbox configured, From becomes a quoted display name
                    // followed by the mailbox in angle brackets; without one, it is just the
                    // display name.
                    txtFrom.Text = "\"" + HelperClasses.GlobalStrings.SystemAdministrator + "\" <" + mailSettings.SysAdminSettings.postMasterMailbox + ">";
                }
                txtToHeader.Text = HelperClasses.GlobalStrings.User;
                // These option values, not the display text, are passed to the remote send call as
                // the recipient kind.
                ddTo.Items.Add(HelperClasses.GlobalStrings.AllUsers, "allusers");
                ddTo.Items.Add(HelperClasses.GlobalStrings.SpecificDomain, "domain");
                ddTo.Items.Add(HelperClasses.GlobalStrings.AllDomainAdmins, "alldomainadmins");
                ddTo.Items.Add(HelperClasses.GlobalStrings.SpecificUser, "email");
            }
            else
            {
				// On postbacks the client-side hookEditor function is registered again to run at
				// startup.
				ScriptManager.RegisterStartupScript(this, this.GetType(), "hookEditorScript", "hookEditor();", true);
            }
		}

		protected override void OnPreRender(EventArgs e)
		{
			// Set in PreRender so the label follows the selection made in this request's event
			// handlers: the email-address label for "email" and the domain-name label for the
			// other choices.
			txtTo.LabelResourceID = ddTo.SelectedValue == "email" ? "@EmailAddress" : "@DomainName";
			base.OnPreRender(e);
		}
		#endregion

		private void btnSend_Click(object sender, EventArgs e)
        {
            // Checks run in a fixed order: recipient, domain existence, subject, then body. The
            // first failure stops the send.
            if (ddTo.SelectedValue == "email" && string.IsNullOrEmpty(txtTo.Text))
            {
                SetFieldValidationFailure(HelperClasses.GlobalStrings.EmailAddress, ValidationFailureType.Required);
                return;
            }
            else if (ddTo.SelectedValue == "domain" && string.IsNullOrEmpty(txtTo.Text))
            {
                SetFieldValidationFailure(HelperClasses.GlobalStrings.DomainName, ValidationFailureType.Required);
                return;
            }
            else if (ddTo.SelectedValue == "domain")
            {
                try
                {
                    // The domain is only looked up to prove it exists; any exception from the
                    // lookup is reported as a missing domain.
                    HelperClasses.RemoteWrapper.GetDomain(Global.CurrentUser, txtTo.Text);
                }
                catch
                {
                    ResultFailure = HelperClasses.GlobalStrings.DomainDoesntExist;
                    return;
                }
            }

            if (string.IsNullOrEmpty(txtSubject.Text))
            {
                SetFieldValidationFailure(HelperClasses.GlobalStrings.Subject, ValidationFailureType.Required);
                return;
            }

            bool isHtml = false;
            string body = txtBody.Text;
            // Whichever editor is visible supplies the body, and only the HTML editor marks the
            // message as HTML.
            if (ckeditor.Visible)
            {
                body = ckeditor.Text;
                isHtml = true;
            }

            if (string.IsNullOrEmpty(body))
            {
                SetFieldValidationFailure(HelperClasses.GlobalStrings.Message, ValidationFailureType.Required);
                return;
            }

            HelperClasses.RemoteWrapper.SendEmailToUsers(Global.CurrentAdmin, ddTo.SelectedValue, txtFrom.Text, txtTo.Text, txtToHeader.Text, txtSubject.Text, body, isHtml);

            AdministrativeLog.Instance.Log($"Mass messaging email sent to '{ddTo.SelectedValue}' by '{Global.CurrentAdmin}'", LogLevels.Information);

            ResultSuccess = HelperClasses.Strings.SystemAdmin.frmSendEmail.SentEmails;
        }

        private void ddTo_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The recipient box is shown only for the two choices that need a typed address or
            // domain name.
            txtTo.Visible = ddTo.SelectedValue == "email" || ddTo.SelectedValue == "domain";
        }
    }
}
