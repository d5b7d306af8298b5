/*
 * Popup form that adds a domain alias for the current domain, or renames one when the edit query
 * value names an existing alias. OnInit reads the edit target from the query string on every
 * request. Page_Load sends non-admin users to logout when the domain hides the domain alias menu,
 * sets up the MX-check box and fills the form on the first request. Saving validates the form,
 * rejects reserved domain names, calls the add or edit remote method, logs the change and closes
 * the popup through a startup script.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using ZallaLio;
using ZallaLio.RemoteInterface.DataClasses;
using EvbeDex.Web;
using EvbeDex.Web.Controls;
using EvbeDex.Web.WebControls;
using EvbeDex.HyperControls;
using RenbeRix.HelperClasses;
using EvbeDex.Common.Logging;
using RenbeRix.HelperClasses.Logs;

namespace RenbeRix.DomainAdmin
{
    public partial class frmDomainAlias : CustomPage
    {
        /// <summary>
        /// What alias are we editing
        /// </summary>
        private String AliasToEdit { get; set; }

        /// <summary>
        /// The on initialization event for this page
        /// </summary>
        /// <param name="e">The arguments for the load event</param>
        protected override void OnInit(EventArgs e)
        {
            // This value is read from the URL on every request, so postbacks see the same target.
            // A missing value becomes empty, which selects add mode when saving.
            AliasToEdit = (Request.QueryString["edit"] ?? "").Trim();

            SaveTextImageButton.Click += new EventHandler(SaveTextImageButton_Click);
            Load += new EventHandler(Page_Load);
            base.OnInit(e);
        }

        /// <summary>
        /// The main page load function
        /// </summary>
        private void Page_Load(object sender, EventArgs e)
        {
            Title = GlobalStrings.DomainAlias;

            // The check applies only when no admin is signed in. Such users are redirected when
            // the domain's settings hide the domain alias menu.
            if (Global.CurrentAdmin == null)
                if (!RemoteWrapper.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.Domain).ShowDomainAliasMenu)
                {
                    Response.Redirect(WebPath.VirtualAppPath + "Logout.aspx");
                    return;
                }

            // Outside impersonation the MX-check option is hidden and forced on, so the remote
            // calls receive true.
            if (Global.IsImpersonating)
                EditCheckMx.Visible = true;
            else
            {
                EditCheckMx.Visible = false;
                EditCheckMx.Checked = true;
            }

            if (!IsPostBack)
                LoadData();
        }

        private void LoadData()
        {
            if (!String.IsNullOrEmpty(AliasToEdit))
                EditAliasName.Text = AliasToEdit;

            PointsToLabel.Text = Global.CurrentUser.Domain;
        }

        /// <summary>
        /// The save button was clicked on the page
        /// </summary>
        private void SaveTextImageButton_Click(object sender, EventArgs e)
        {
            if (!ValidateSettings())
                return;

            // The name is trimmed after validation, so the reserved-name check and the remote
            // calls use the trimmed value.
            EditAliasName.Text = EditAliasName.Text.Trim();

            try
            {
                //Validate that domain name is not reserved
                if (RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser).ServerSettings.reservedDomainNames.Any(p => p.EqualsInvariant(EditAliasName.Text)))
                {
                    ResultFailure = GlobalStrings.ErrorDomainNameReserved;
                    return;
                }

                // An edit that keeps the same name goes through AddDomainAlias. Only a rename
                // calls EditDomainAlias.
                if (String.IsNullOrEmpty(AliasToEdit) || AliasToEdit.EqualsInvariant(EditAliasName.Text))
                {
                    RemoteWrapper.AddDomainAlias(Global.CurrentUser, EditAliasName.Text, Global.CurrentUser.Domain, EditCheckMx.Checked);
                    AdministrativeLog.Instance.Log(
                        String.Format("Domain alias '{0}' added on domain '{1}' by '{2}'", EditAliasName.Text, Global.CurrentUser.Domain, Global.CurrentUser.EmailAddress),
                        LogLevels.Information);
                }
                else
                {
                    RemoteWrapper.EditDomainAlias(Global.CurrentUser, AliasToEdit, EditAliasName.Text, Global.CurrentUser.Domain, EditCheckMx.Checked);
                    // The edit is logged with the old alias name, at Verbose level rather than
                    // Information.
                    AdministrativeLog.Instance.Log(
                        String.Format("Domain alias '{0}' edited on domain '{1}' by '{2}'", AliasToEdit, Global.CurrentUser.Domain, Global.CurrentUser.EmailAddress),
                        LogLevels.Verbose);
                }

                // The popup closes only after a successful add or edit. Every failure path returns
                // before this line or throws.
                ScriptManager.RegisterStartupScript(this, this.GetType(), "closewindow", "ClosePopup();", true);
            }
            catch (Exception ex)
            {
                // The exception message is shown to the user as it is, and the popup stays open.
                ResultFailure = ex.Message;
            }
        }
    }
}
