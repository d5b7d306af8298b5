/*
 * Confirms and sends a batch of email reports whose IDs are held in session under a fixed key. On
 * load, the count is shown and the confirm button is revealed when the list is present. The click
 * sends each report, with the user-level flag taken from the query string, and then clears the
 * list.
 */
using System;
using System.Collections.Generic;

namespace RenbeRix.UserControls.Popups
{
    /// <summary>
    /// This is the email confirmation page.
    /// </summary>
    public partial class frmEmailConfirm : HelperClasses.CustomPage
    {
        /// <summary>
        /// Item level.
        /// </summary>
        public bool isUser
        {
            get
            {
                // A missing or empty level gives false; only the exact, case-sensitive value
                // "user" gives true.
                if (String.IsNullOrEmpty(Request.QueryString["level"]))
                    return false;
                return Request.QueryString["level"] == "user";
            }
        }
        /// <summary>
        /// Seesion Email to send ID List.
        /// </summary>
        public List<string> EmailIDList
        {
            get
            {
                // The result is null when nothing is stored under the key.
                return (List<string>)Session["EmailToSendIDList"];
            }
            set
            {
                Session["EmailToSendIDList"] = value;
            }
        }
        /// <summary>
        /// On page initialization.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            ConfirmButton.Click += ConfirmButton_Click;
            base.OnInit(e);
        }

        /// <summary>
        /// On page load.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            Title = HelperClasses.GlobalStrings.Message;
            if (EmailIDList != null)
            {
                lblConfirm.Text = String.Format(HelperClasses.GlobalStrings.EmailList, EmailIDList.Count);
                ConfirmButton.Visible = true;
            }
        }

        /// <summary>
        /// On confirmation click.
        /// </summary>
        protected void ConfirmButton_Click(object sender, EventArgs e)
        {
            if (EmailIDList != null)
            {
                // Each stored ID is sent separately with the same level flag. A closing script is
                // then written into the label.
                foreach (string email in EmailIDList)
                {
                    EvbeDex.Reports.ReportHelper.SendEmailReport(email, isUser);
                }
                InjectScript.Text = "<script>ClosePopup();</script>";
            }
            // The list is cleared even when it was already null. A repeat click then sends
            // nothing, and the popup stays open.
            EmailIDList = null;
        }
    }
}
