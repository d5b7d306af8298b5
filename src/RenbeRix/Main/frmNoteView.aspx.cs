/*
 * Shows one note and lets the viewer delete it. Page_Load asks the sharing check for the access
 * level, hides Edit and Delete unless it is Full, then calls DisplayNote. DisplayNote loads the
 * note named by the "user" and "guid" query values and fills the title, the details and categories
 * tiles, and the note body. The delete handler checks access again on its own, removes the note,
 * sets a session flag and tells the parent window to refresh its grid.
 */
using System;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Misc;
using RenbeRix.HelperClasses.Users;
using ZallaLio.RemoteInterface.Sharing;
using EvbeDex.Common;
using EvbeDex.Common.Utilities;
using EvbeDex.Common.Text;
using EvbeDex.Web;
using EvbeDex.Web.Controls;
using System.Linq;
using System.Xml.Linq;
using EvbeDex.Web.WebControls;

namespace RenbeRix.Main
{
    ///-------------------------------------------------------------------------------
    /// <summary>
    /// Code behind for viewing a note
    /// </summary>
    ///-------------------------------------------------------------------------------
    public partial class frmNoteView : CustomPage
    {
        ///-------------------------------------------------------------------------------
        /// <summary>
        /// Raises the <see cref="E:System.Web.UI.Control.Init"></see> event.
        /// </summary>
        /// <param name="e">An <see cref="T:System.EventArgs"></see> object that contains the event data.</param>
        ///-------------------------------------------------------------------------------
        protected override void OnInit(EventArgs e)
        {
            // The delete handler is attached during init, so it is in place when the postback
            // raises the button's Click event.
            btnDelete.Click += btnDelete_Click;
            base.OnInit(e);
        }

        ///-------------------------------------------------------------------------------
        /// <summary>
        /// Handles the Click event of the btnDelete control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        ///-------------------------------------------------------------------------------
        void btnDelete_Click(object sender, EventArgs e)
        {
            bool isSharedFolder;
            ShareAccess accessLevel;
            WebHelper.Current.VerifyAccess(SharingItem.Notes, "", out isSharedFolder, out accessLevel);

            // A caller in a shared folder without Full access gets no result and no message; a
            // folder that is not shared is never blocked here.
            if (isSharedFolder && accessLevel != ShareAccess.Full)
            {
                return;
            }

            // The owner is the "user" query value, or the current user when it is absent, joined
            // by "@" to the current user's domain. DisplayNote builds the same value, so delete
            // and display act on one note.
            var user = (Request.QueryString["user"] ?? Global.CurrentUser.UserName) + "@" + Global.CurrentUser.Domain;
            var guid = Request.QueryString["guid"] ?? "";
            RemoteWrapper.RemoveNote(Global.CurrentUser, user, guid);
            Session["NotesViewDeleteClicked"] = true;
            // The script runs in the browser after the postback and calls parent.UpdateGrid only
            // if the parent page defines it.
            System.Web.UI.ScriptManager.RegisterStartupScript(Page, GetType(), "CloseWindow", "if (parent.UpdateGrid) parent.UpdateGrid();", true);
        }

        ///-------------------------------------------------------------------------------
        /// <summary>
        /// Handles the Load event of the Page control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        ///-------------------------------------------------------------------------------
        protected void Page_Load(object sender, EventArgs e)
        {
            Title = GlobalStrings.Note;

            if (CheckSharing() != ShareAccess.Full)
            { 
                btnDelete.Visible = false;
                btnEdit.Visible = false;
            }
            DisplayNote();
        }

        ///-------------------------------------------------------------------------------
        /// <summary>
        /// Checks the sharing level for this page
        /// </summary>
        ///-------------------------------------------------------------------------------
        private ShareAccess CheckSharing()
        {
            bool isSharedFolder;
            ShareAccess accessLevel;
            WebHelper.Current.VerifyAccess(SharingItem.Notes, "", out isSharedFolder, out accessLevel);

            // A folder that is not shared belongs to the viewer, so Full is returned whatever
            // accessLevel holds.
            if (!isSharedFolder)
            { 
                return ShareAccess.Full;
            }

            return accessLevel;
        }

        ///-------------------------------------------------------------------------------
        /// <summary>
        /// Displays the note
        /// </summary>
        ///-------------------------------------------------------------------------------
        private void DisplayNote()
        {
            var username = Request.QueryString["user"] ?? Global.CurrentUser.UserName;
            var user = username + "@" + Global.CurrentUser.Domain;
            var guid = Request.QueryString["guid"] ?? "";

            var note = RemoteWrapper.GetNote(Global.CurrentUser, user, guid);

            // With no "user" query value, username is the current user, so mapped becomes "false".
            // A note opened from another user's folder gives "true". Guid and user are URL-encoded
            // so they stay single query values.
            var engLink = string.Format("{0}Main/frmNote.aspx?edit={1}&user={2}&mapped={3}", WebPath.VirtualAppPath, System.Web.HttpUtility.UrlEncode(guid), System.Web.HttpUtility.UrlEncode(username), (!username.EqualsInvariant(Global.CurrentUser.UserName)).ToString().ToLowerInvariant());
            // The link and the guid are JavaScript-string-encoded so a quote cannot break the
            // call. The guid, with its dashes removed, is passed as the last argument.
            btnEdit.ClientSideCommand = "OpenUniqueNewMessage('" + System.Web.HttpUtility.JavaScriptStringEncode(engLink) + "', 600, 400, '" + System.Web.HttpUtility.JavaScriptStringEncode(guid.Replace("-", "")) + "')";

            tiledDetails.HeaderText = GlobalStrings.Details;
            // A note with no colour is shown as white. The swatch label comes from the global
            // resource keyed by "@" plus the colour.
            var color = note.color.HasValue() ? note.color : "white";
            tiledDetails.AddSubHeader(GlobalStrings.Color,
                string.Format(
                    "{1}<span class='swatch' style='background-color: {0}'></span>",
                    color,
                    ResourceManager.GetGlobalResourceString("@" + color)));

            var modifiedDate = note.LastModifiedUTC;

            // If the conversion throws, the date stays in UTC and is still shown.
            try
            {
                modifiedDate = UserInformation.ConvertUtcToLocal(modifiedDate);
            }
            catch
            {
                //Swallow
            }

            tiledDetails.AddSubHeader(GlobalStrings.Modified, modifiedDate.ToShortDateString());

            string pageTitle = note.subject;
            if (string.IsNullOrWhiteSpace(pageTitle))
            {
                // With a blank subject, the title is the first line of the note text after
                // conversion to plain text.
                pageTitle = EvbeDex.ZallaLio.MailStore.HtmlConverter.HtmlToPlainText(note.text, false).SplitAndTrim('\n')[0];
            }

            // The title is cut to at most 90 characters with an ellipsis, then sanitized for HTML.
            Title = pageTitle.SizeDownStringElipses(90).SanitizeForHtml();

            noteHeader.Text = GlobalStrings.Note;
            // The stored text is HTML-decoded first. Rich notes are then rebuilt as markup, and
            // plain notes are encoded again.
            var content = System.Web.HttpUtility.HtmlDecode(note.text);
            if (!note.IsPlainText)
            {
               // Add this to go along with xss attribute removal.
                try
                {
                    // XDocument.Parse accepts only well-formed XML, so a bare <br> would make it
                    // throw and the style attributes would stay.
                    content = content.ReplaceInvariant("<br>", "<br />");

                    // Content with several top-level elements or unclosed tags also fails to parse
                    // here and is passed on unchanged.
                    var xdoc = XDocument.Parse(content);

                    // Remove style attributes here.
                    xdoc.Descendants().Attributes("style").Remove();

                    // Use the cleaned html.
                    content = xdoc.ToString();
                }
                catch
                {
                    // Swallow.
                }

                // Scripts and other unsafe markup go, whether or not the note parsed above.
                content = EvbeDex.Web.Utility.HtmlSanitizer.Sanitize(content).Html;
            }
            else
            {
                // Plain-text notes are encoded, so any markup in them is shown as text rather than
                // run.
                content = System.Web.HttpUtility.HtmlEncode(content);
            }

            // A Literal writes its text out unchanged, so content must already be sanitized or
            // encoded at this point.
            noteContent.Text = content;

            tiledCategories.HeaderText = GlobalStrings.Categories;

            // Quick null check for any previous version ser-deser'd notes that predated the Categories property.
            if(note.Categories == null)
            {
                note.Categories = new string[0];
            }

            // No categories shows the localized "None"; otherwise the names are joined with a
            // comma and a space.
            tiledCategories.BodyText = note.Categories.Length == 0 ? GlobalStrings.None : note.Categories.Join(", ");
        }
    }
}
