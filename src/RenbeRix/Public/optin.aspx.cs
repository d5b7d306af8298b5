/*
 * Confirms a user's opt-in to a mailing list from a link carrying the id, ml and domain query
 * values. OnInit checks the values and ends the request with 404 when any is missing or invalid.
 * Page_Load passes them to the remote service and shows the text it returns.
 */
namespace RenbeRix.Public
{
    using System;
    using System.Web;

    using EvbeDex.Common.ExtensionMethods;
    using RenbeRix.HelperClasses;

    public class optin : System.Web.UI.Page
    {
        #region Private Fields

        private string domainName;

        private int mailingListId;

        private Guid? userId;

        #endregion

        #region Protected Members

        protected System.Web.UI.HtmlControls.HtmlForm form1;

        protected System.Web.UI.WebControls.Label ResultTextLabel;

        #endregion

        #region System.Web.UI.Page Implementation

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            this.userId = Request.QueryGuid("id");
            // A missing ml value reads as 0, which the check below treats as invalid, so list id 0
            // cannot be opted into through this page.
            this.mailingListId = Request.QueryInt("ml", 0);
            this.domainName = Request.QueryString["domain"];

            if (this.userId == null || this.mailingListId == 0 || this.domainName.IsNullOrEmpty())
            {
                this.Response.StatusCode = 404;
                // Response.End stops the request, so Page_Load never runs for bad input.
                this.Response.End();
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Safe to use userId.Value -- null checked in OnInit
            string result = RemoteWrapper.OptInUser(this.domainName, this.userId.Value, this.mailingListId);

            // The result text comes from the remote service and is shown as returned.
            this.ResultTextLabel.Text = result;
        }

        #endregion
    }
}
