/*
 * Popup that lets a system administrator rename the domain named in the Domain query string.
 * Page_Load and btnOK_Click each repeat the same admin and domain check, because the click arrives
 * in its own request. Either check failing closes the popup through script. A valid new name is
 * trimmed and sent to RemoteWrapper.RenameDomain. On success, the new name is passed to the parent
 * window through a startup script.
 */
using System;
using EvbeDex;
using ZallaLio.RemoteInterface;
using ZallaLio.Common;
using System.Web.UI;
using System.Web;
using RenbeRix.HelperClasses;

namespace RenbeRix.UserControls.Popups
{
    public class frmRenameDomain : CustomPage
    {
        protected EvbeDex.Web.Controls.ButtonBarIcon btnClose;
        protected EvbeDex.Web.Controls.ButtonBarIcon btnOK;
        protected EvbeDex.HyperControls.SettingsContainer tempPassContainer;
        protected EvbeDex.HyperControls.TextSetting lblDomainName;
        protected EvbeDex.HyperControls.TextSetting txtNewDomainName;

        #region Private Properties
        private string _domainName;

        /// <summary>
        /// The value is read once per request and cached. A missing parameter becomes "", so the
        /// null check does not query the string again and HasValue() rejects it.
        /// </summary>
        private string DomainName
        {
            get
            {
                if (this._domainName == null)
                {
                    this._domainName = Request.QueryString["Domain"] ?? "";
                }

                return this._domainName;
            }
        }
        #endregion

        #region Page Events - OnInit()
        /// <summary>
        /// Sets up our Click events for buttons
        /// </summary>
        /// <param name="e">Event Arguments</param>
        protected override void OnInit(EventArgs e)
        {
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            this.Load += new EventHandler(this.Page_Load);
            base.OnInit(e);
        }
        #endregion

        #region Page_Load
        /// <summary>
        /// Handles the Page's Load event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!Global.CurrentAdmin.SecurityFlags.IsSystemAdmin || !DomainName.HasValue())
            {
                ScriptManager.RegisterStartupScript(Page, GetType(), "CloseWindow", "ClosePopup();", true);
                return;
            }

            this.Title = RenbeRix.HelperClasses.GlobalStrings.RenameDomain;
            // The current name is written only on the first request.
            if (!this.IsPostBack)
            {
                this.lblDomainName.Text = DomainName;
            }
        }
        #endregion

        #region btnOK_Click
        /// <summary>
        /// Renames the domain
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void btnOK_Click(object sender, EventArgs e)
        {
            if (!Global.CurrentAdmin.SecurityFlags.IsSystemAdmin || !DomainName.HasValue())
            {
                ScriptManager.RegisterStartupScript(Page, GetType(), "CloseWindow", "ClosePopup();", true);
                return;
            }

            // When validation fails, the method returns quietly and leaves the messages to
            // ValidateSettings.
            if (!this.ValidateSettings())
            {
                return;
            }

            string newName = this.txtNewDomainName.Text.Trim();

            try
            {
                RemoteWrapper.RenameDomain(Global.CurrentUser, DomainName, newName);
            }
            catch (Exception ex)
            {
                RenbeRix.HelperClasses.Misc.Utility.LogError(ex, string.Format("Failed to rename the domain '{0}' to '{1}'", DomainName, newName));
                ResultFailure = RenbeRix.HelperClasses.Strings.UserControls.Popups.frmRenameDomain.ErrorRenameFailed;
                return;
            }

            // The new name is escaped for use inside the single-quoted JavaScript literal passed
            // to CloseAndUpdateDomain.
            string clientScript = string.Format("CloseAndUpdateDomain('{0}');", HttpUtility.JavaScriptStringEncode(newName));
            ScriptManager.RegisterStartupScript(Page, GetType(), "CloseWindow", clientScript, true);
        }
        #endregion
    }
}
