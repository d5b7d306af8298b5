/*
 * Lets an admin rename the domain given by the "domain" query-string value. The old name is shown
 * on first load and is used to build the cancel link back to the domain page. On save it is passed
 * with the typed new name to RemoteWrapper.RenameDomain. Success redirects to the domain page
 * under the new name with reloaddomain=true, and failure is logged and reported on this page.
 */
using EvbeDex.HyperControls;
using EvbeDex.Web.Controls;
using EvbeDex.Web.WebControls;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Misc;
using System;
using System.Web;

namespace RenbeRix.SystemAdmin
{
    public class frmRenameDomain : CustomPage
    {
        protected ButtonBarIcon SaveTextImageButton;
        protected ButtonBarIcon btnCancel;
        protected TextSetting lblOldName;
        protected TextSetting txtNewDomainName;
        private string DomainName
        {
            // Read fresh on each access and HTML-encoded; the null-coalescing fallback turns a
            // missing key into an empty string.
            get { return HttpUtility.HtmlEncode(Request.QueryString["domain"]) ?? string.Empty; }
        }
        protected override void OnInit(EventArgs e)
        {
            btnCancel.NavigateURL = "frmdomain.aspx?popup=true&domain=" + DomainName;
            Load += frmRenameDomain_Load;

            base.OnInit(e);
        }

        private void frmRenameDomain_Load(object sender, EventArgs e)
        {
            Title = GlobalStrings.Domains;

            if (!IsPostBack)
            {
                lblOldName.Text = DomainName;
            }
        }

        protected void SaveTextImageButton_Click(object sender, EventArgs e)
        {
            if (!ValidateSettings())
            {
                return;
            }

            try
            {
                RemoteWrapper.RenameDomain(Global.CurrentUser, DomainName, txtNewDomainName.Text);
            }
            catch (Exception ex)
            {
                HelperClasses.Misc.Utility.LogError(ex, string.Format("Failed to rename the domain '{0}' to '{1}'", DomainName, txtNewDomainName.Text));
                ResultFailure = Strings.UserControls.Popups.frmRenameDomain.ErrorRenameFailed;
                // Returning here skips the redirect, so the page stays open and the failure
                // message is shown.
                return;
            }

            string url = "frmdomain.aspx?domain=" + txtNewDomainName.Text + "&popup=true&reloaddomain=true";
            // Passing true ends the response at once, so nothing after the redirect is processed.
            Response.Redirect(url, true);
        }
    }
}
