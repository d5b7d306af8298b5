/*
 * Builds an admin page that sends a reminder message to a chosen group of recipients. Page_Load
 * fills the recipient drop-down on the first request only. Changing the selection shows or hides
 * the target box, and PreRender relabels that box. The send click checks the required fields in
 * order, then calls RemoteWrapper.SendReminder, writes an administrative log entry and sets the
 * success message.
 */
using System;
using System.Web.UI.WebControls;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Logs;
using static RenbeRix.HelperClasses.Strings;
using EvbeDex.HyperControls;
using EvbeDex.Web.WebControls;
using static RenbeRix.HelperClasses.Strings.SystemAdmin;
using MenuItem = EvbeDex.Web.WebControls.MenuItem;

namespace RenbeRix.SystemAdmin
{
    public class frmSendReminder : CustomPage
    {
        protected MenuBar menuSendReminder;
        protected MenuItem btnSend;
        protected DropDownSetting ddTo;
        protected TextSetting txtTo;
        protected TextSetting txtSubject;
        protected SettingsContainer SettingsContainer1;
        protected MultiLineTextSetting txtBody;

        protected override void OnInit(EventArgs e)
        {
            // Handlers are attached before base.OnInit so they are in place when control events
            // are raised on a postback.
            ddTo.SelectedIndexChanged += ddTo_SelectedIndexChanged;
            btnSend.Click += btnSend_Click;
            base.OnInit(e);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            Title = MENU.SendReminder;

            if (!IsPostBack)
            {
                // Items are added only when the page is not a postback, so the list depends on the
                // control keeping its items across postbacks. The values are the codes that are
                // compared below and passed unchanged to SendReminder.
                ddTo.Items.Add(GlobalStrings.AllUsers, "allusers");
                ddTo.Items.Add(GlobalStrings.SpecificDomain, "domain");
                ddTo.Items.Add(GlobalStrings.AllDomainAdmins, "alldomainadmins");
                ddTo.Items.Add(GlobalStrings.SpecificUser, "email");
            }
        }

        /// <summary>
        /// Handles the PreRender event of the Page control.
        /// </summary>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        protected override void OnPreRender(EventArgs e)
        {
            // This runs after the event handlers, so the label matches the selection made on this
            // postback. Any value other than "email", including "allusers", gets the domain label.
            txtTo.LabelResourceID = ddTo.SelectedValue == "email" ? "@EmailAddress" : "@DomainName";

            base.OnPreRender(e);
        }

        private void btnSend_Click(object sender, EventArgs e)
        {
            // Checks run in the order target, subject, body. The first empty field is reported and
            // the method returns, so nothing is sent. The target is required only for "email" and
            // "domain".
            if (ddTo.SelectedValue == "email" && String.IsNullOrEmpty(txtTo.Text))
            {
                SetFieldValidationFailure(GlobalStrings.EmailAddress);
                return;
            }
            if (ddTo.SelectedValue == "domain" && String.IsNullOrEmpty(txtTo.Text))
            {
                SetFieldValidationFailure(GlobalStrings.DomainName);
                return;
            }
            if (String.IsNullOrEmpty(txtSubject.Text))
            {
                SetFieldValidationFailure(GlobalStrings.Subject);
                return;
            }
            if (String.IsNullOrEmpty(txtBody.Text))
            {
                SetFieldValidationFailure(GlobalStrings.Message);
                return;
            }
            // Nothing is caught here, so if the send throws, no log entry is written and no
            // success message is set.
            RemoteWrapper.SendReminder(Global.CurrentAdmin, ddTo.SelectedValue, txtTo.Text, txtSubject.Text, txtBody.Text);
            AdministrativeLog.Instance.Log(String.Format("Mass messaging reminder sent to '{0}' by '{1}'", ddTo.SelectedValue, Global.CurrentAdmin));
            ResultSuccess = RenbeRix.HelperClasses.Strings.SystemAdmin.frmSendReminder.SentReminders;
        }

        private void ddTo_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Only the two choices that name a single target, a user or a domain, need the text
            // box.
            txtTo.Visible = ddTo.SelectedValue == "email" || ddTo.SelectedValue == "domain";
        }
    }
}
