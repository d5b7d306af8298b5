/*
 * Popup that moves the spool messages selected by the search and spoolFilter query strings into a
 * folder. Page_Load builds a confirmation sentence from those values. On the first request it also
 * proposes a folder named MovedSpoolItems next to the spool directory. On click, btnMove_Click
 * ensures the folder exists, asks RemoteWrapper to move the matching messages, and then closes the
 * popup.
 */
using System;
using ZallaLio.Common.RemoteInterface.DataClasses;
using System.Web;
using System.Web.UI;
using RenbeRix.HelperClasses;

namespace RenbeRix.UserControls.Popups
{
    public class frmSpoolMoveMessages : CustomPage
    {
        protected EvbeDex.Web.Controls.ButtonBarIcon btnCancel;
        protected EvbeDex.Web.Controls.ButtonBarIcon btnMove;
        protected EvbeDex.HyperControls.SettingsContainer scMoveLocation;
        protected EvbeDex.HyperControls.TextSetting txtMoveLocation;
        protected System.Web.UI.WebControls.Literal lblNote;

        #region Page Events - OnInit()
        /// <summary>
        /// Sets up our Click events for buttons
        /// </summary>
        /// <param name="e">Event Arguments</param>
        protected override void OnInit(EventArgs e)
        {
            btnMove.Click += new EventHandler(btnMove_Click);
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
            this.Title = RenbeRix.HelperClasses.GlobalStrings.MoveToFolder;

            // The search term goes into the Literal lblNote, so it is HTML-encoded here. The click
            // handler reads the raw value again for the actual move.
            string jobName = HttpUtility.HtmlEncode(this.Request.QueryString["search"]);

            string sendDirection = GlobalStrings.From.ToLowerInvariant();

            SpoolStatType spoolType = SpoolStatUtility.StringToStatType(this.Request.QueryString["spoolFilter"]);
            if (spoolType == SpoolStatType.LocalIP || spoolType == SpoolStatType.OutboundIP)
            {
                jobName = "the " + jobName + " IP Address";
            }

            // Only the Outbound filter changes the wording from "from" to "to".
            if (spoolType == SpoolStatType.Outbound)
            {
                sendDirection = GlobalStrings.To.ToLowerInvariant();
            }

            this.lblNote.Text = string.Format(GlobalStrings.SpoolMessagesActionConfirmation, GlobalStrings.Move.ToLowerInvariant(), sendDirection, jobName);

            if (!this.IsPostBack)
            {
                // The default target is a sibling of the spool folder. A spool path of C:\Spool\
                // becomes C:\Spool\..\MovedSpoolItems\, which GetFullPath reduces to
                // C:\MovedSpoolItems\. It is set only on the first request, so a path the admin
                // edits survives the postback.
                this.txtMoveLocation.Text = System.IO.Path.GetFullPath(System.IO.Path.Combine(RenbeRix.HelperClasses.RemoteWrapper.GetGlobalMailSettings(Global.CurrentAdmin).PathSettings.spoolPath, @"..\MovedSpoolItems\"));
            }
        }
        #endregion

        #region btnMove_Click
        /// <summary>
        /// Moves selected spool messages to a different folder
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void btnMove_Click(object sender, EventArgs e)
        {
            string search = this.Request.QueryString["search"];
            string spoolType = this.Request.QueryString["spoolFilter"];
            string folder = this.txtMoveLocation.Text.Trim();

            // Any path shorter than two characters after trimming, empty included, is rejected
            // before the server is contacted.
            if (folder.Length < 2)
            {
                ResultFailure = string.Format(GlobalStrings.ResultFailure_EditorCannotBeEmpty, "folder path");
                return;
            }

            // Messages are moved only when the server reports that the folder exists or could be
            // created. Otherwise the popup stays open with an error.
            if (RemoteWrapper.UseOrCreateFolder(Global.CurrentAdmin, folder))
            {
                RemoteWrapper.MoveSpoolMessages(Global.CurrentAdmin, search, SpoolStatUtility.StringToStatType(spoolType), folder);
                CloseWindow();
            }
            else
            {
                ResultFailure = GlobalStrings.PathErrorCreating;
            }
        }
        #endregion

        #region CloseWindow
        /// <summary>
        /// Close the window using Javascript and refresh the parent window
        /// </summary>
        private void CloseWindow()
        {
            ScriptManager.RegisterStartupScript(this, GetType(), "CloseWindow", "ClosePopup();", true);
        }
        #endregion
    }
}
