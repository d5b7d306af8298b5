/*
 * Lets a system or domain administrator rename a user named in the "User" query value. Both the
 * load and the OK click close the popup through script when the caller isn't an admin or no name
 * is given. The rename is a remote call; a failure is logged and shown, while success tells the
 * client to close and open the renamed user's edit page.
 */
using System;
using System.Web.UI;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Misc;
using EvbeDex.Common.Utilities;
using EvbeDex.Web;
using EvbeDex.Web.Rendering;


namespace RenbeRix.UserControls.Popups
{
	/// <summary>
	/// System and Domain level Rename User page.
	/// </summary>
    public partial class frmRenameUser : CustomPage
	{
       /// <summary>
       /// Stores the username.
       /// </summary>
        private string _userName;
       /// <summary>
       /// Retrieves the username from the query string.
       /// </summary>
        private string UserName
		{
			get
            {
                // The value is cached for the request, and a missing parameter becomes "" so the
                // HasValue checks treat it as absent.
                if (_userName == null)
                {
                    _userName = Request.QueryString["User"] ?? "";
                }
                return _userName;
			}
		}
	   /// <summary>
       /// Sets up event handlers.
	   /// </summary>
	   protected override void OnInit(EventArgs e)
		{
		   btnOK.Click += btnOK_Click;
			Load += Page_Load;
			base.OnInit(e);
		}
	   /// <summary>
       /// Set up of page.
	   /// </summary>
	   protected void Page_Load(object sender, EventArgs e)
	    {
	        // A caller who isn't a system or domain admin, or a request without a user name, gets
	        // only the closing script.
	        if ((!Global.CurrentUser.SecurityFlags.IsSystemAdmin && !Global.CurrentUser.SecurityFlags.IsDomainAdmin)
                || UserName.HasValue() == false)
	        {
	            ScriptManager.RegisterStartupScript(Page, GetType(), "CloseWindow", "ClosePopup();", true);
                return;
            }
		 
            Title = GlobalStrings.RenameUser;

            if (!IsPostBack)
            {
                lblUserName.Text = UserName;
            }
		}

        /// <summary>
        /// Performs the actual rename.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            // The check is repeated because returning from Page_Load does not stop the postback's
            // click event from running.
            if ((!Global.CurrentUser.SecurityFlags.IsSystemAdmin && !Global.CurrentUser.SecurityFlags.IsDomainAdmin)
               || UserName.HasValue() == false)
            {
                ScriptManager.RegisterStartupScript(Page, GetType(), "CloseWindow", "ClosePopup();", true);
                return;
            }

            if (!ValidateSettings())
            {
                return;
            }

            string newUserName = txtNewUserName.Text.Trim();

            try
            {
                // The old name comes from the query string and the new name from the trimmed
                // textbox, within the current user's domain.
                RemoteWrapper.RenameUser(Global.CurrentUser, Global.CurrentUser.Domain, UserName, newUserName);
            }
            catch (Exception ex)
            {
                // Any exception is logged with both names, and a general rename-failed message is
                // shown.
                HelperClasses.Misc.Utility.LogError(ex, String.Format("Failed to rename the user '{0}' to '{1}'", UserName, newUserName));
                ResultFailure = RenbeRix.HelperClasses.Strings.UserControls.Popups.frmRenameUser.ErrorRenameFailed;
                return;
            }
            // For the new name "jdoe", the URL is the app path plus
            // "DomainAdmin/frmUser.aspx?username=jdoe&mode=edit". The name is escaped for the
            // script string.
            string script = String.Format("{0}DomainAdmin/frmUser.aspx?username={1}&mode=edit", WebPath.VirtualAppPath, newUserName.SanitizeForScript());
            string url = String.Format("CloseAndUpdateUser('{0}');", script);
            ScriptManager.RegisterStartupScript(Page, GetType(), "CloseWindow", url, true);
        }
	}
}
