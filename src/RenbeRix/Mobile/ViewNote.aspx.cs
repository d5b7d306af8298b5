/*
 * Shows one note, either the signed-in user's own or one from an owner who shares notes with them,
 * chosen by the noteId and ownerId query values. On every load SetupNote checks read access for
 * shared notes and fetches the note. It renders color, dates, text and categories into a literal,
 * and sets the header label and NavHistory. It then writes a NoteInfo JSON into NoteParameters.
 * DeleteNote and ValidatePermissions take that same NoteInfo shape. DeleteNote rewrites the owner
 * into the caller's domain and needs write access before removing the note.
 */
using System;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Script.Serialization;
using System.Web.Services;
using System.Web.UI;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Users;
using ZallaLio.RemoteInterface.Sharing;
using EvbeDex.Web;
using SM = ZallaLio.Config;
using SM1 = EvbeDex.ZallaLio.MailStore.TaskData;
using HtmlConverter = EvbeDex.ZallaLio.MailStore.HtmlConverter;
using System.Web.UI.WebControls;

namespace RenbeRix.Mobile
{
    public partial class ViewNote : HelperClasses.MobilePage
    {
        #region Variables

        /// <summary>
        /// Both query values are read once per request and cached; a missing parameter becomes an
        /// empty string, never null.
        /// </summary>
        private string _noteId;
        private string _ownerId;

        #endregion

        #region Declarations

        public string NoteID
        {
            get
            {
                if (_noteId == null)
                {
                    _noteId = Request.QueryString["noteId"] ?? "";
                }

                return _noteId;
            }
        }

        public string OwnerID
        {
            get
            {
                if (_ownerId == null)
                {
                    _ownerId = Request.QueryString["ownerId"] ?? "";
                }

                return _ownerId;
            }
        }

        #endregion

        #region Event Handlers

        protected override void OnInit(EventArgs e)
        {
            // Page_Load is attached here, so SetupNote runs in the Load phase of every request,
            // postbacks included.
            Load += Page_Load;
            base.OnInit(e);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            SetupNote();
        }

        #endregion

        #region WebMethods

        [WebMethod]
        public static GenericResult ValidatePermissions(string noteParameters, string action)
        {
            // Notes-specific entry point for client script; the shared check decides from the
            // note's ResourceOwner.
            return ValidatePermissions(noteParameters, action, SharingItem.Notes);
        }

        [WebMethod]
        public static GenericResult DeleteNote(string noteParameters)
        {
            var result = new GenericResult();

            try
            {
                var javaScriptSerializer = new JavaScriptSerializer();
                var noteInfo = new NoteInfo();
                noteInfo = (NoteInfo)javaScriptSerializer.Deserialize(noteParameters, typeof(NoteInfo));
                // The owner is rebuilt as the part before the first @ plus the current user's
                // domain, so whatever domain the client sent is replaced by the caller's own.
                noteInfo.ResourceOwner = noteInfo.ResourceOwner.Split('@')[0] + "@" + Global.CurrentUser.Domain;
                // Deleting needs write access, meaning the caller must be the owner or hold a Full
                // share.
                if (!CanAccessShare(noteInfo.ResourceOwner.Split('@')[0], SharingItem.Notes, true))
                    throw new UnauthorizedAccessException();

                RemoteWrapper.RemoveNote(Global.CurrentUser, noteInfo.ResourceOwner, noteInfo.NoteID);
                result.Result = true;
                return result;
            }
            catch
            {
                // Every failure, including a refused access check, yields the same generic failure
                // message.
                result.Result = false;
                result.Message = String.Format("{0},{1}", GlobalStrings.Error, GlobalStrings.FailedToCompleteOperation);
                return result;
            }
        }

        #endregion

        #region Methods

        private void SetupNote()
        {
            var s = new StringBuilder();

            try
            {
                //BUILD HEADER
                var headerTitle = new StringBuilder(GlobalStrings.Note);

                // The finally makes the label show whatever title was built so far even if the
                // share lookup throws; the exception still reaches the outer catch.
                try
                {
                    if (OwnerID.HasValue())
                    {
                        var shareConnector = UserCache.GetUsersShareConnectors(Global.CurrentUser).Where(p => p.ShareType == SharingItem.Notes).Where(p => p.OwnerUsername == OwnerID).FirstOrDefault();
                        // With no matching connector the title stays as the plain note label.
                        if (shareConnector != null)
                        {
                            headerTitle.Append(" - " + HttpUtility.HtmlEncode(shareConnector.FriendlyName));
                        }
                    }
                    else
                    {
                        headerTitle.Append(" - " + GlobalStrings.MyNotes);
                    }
                }
                finally
                {
                    lblHeaderTitle.Text = headerTitle.ToString();
                }

                s.AppendFormat("<ul data-role=\"listview\" data-theme=\"d\">");

                //BUILD    
                var noteIdStr = "";
                if (NoteID.HasValue())
                {
                    noteIdStr = NoteID;
                }

                ZallaLio.RemoteInterface.DataClasses.NoteData note = null;
                var noteInfo = new NoteInfo();
                noteInfo.NoteID = noteIdStr;

                var javaScriptSerializer = new JavaScriptSerializer();

                // A shared note is fetched only after the read-access check. A refusal lands in
                // the catch, and the page shows the no-items row.
                if (OwnerID.HasValue())
                {
                    if (!CanAccessShare(OwnerID, SharingItem.Notes, false))
                        throw new UnauthorizedAccessException();
                    // NavHistory records which list the user came from, with the owner name
                    // appended for shared notes.
                    NavHistory.Value = "SharedNotes," + OwnerID;
                    noteInfo.ResourceOwner = OwnerID + "@" + Global.CurrentUser.Domain;
                    note = RemoteWrapper.GetNote(Global.CurrentUser, noteInfo.ResourceOwner, noteIdStr);
                }
                else
                {
                    NavHistory.Value = "MyNotes";
                    noteInfo.ResourceOwner = Global.CurrentUser.EmailAddress;
                    note = RemoteWrapper.GetNote(Global.CurrentUser, noteInfo.ResourceOwner, noteIdStr);
                }

                // The first letter of the color name is capitalized, e.g. "yellow" becomes
                // "Yellow"; null, empty and one-character values pass through unchanged.
                string colorStr = !string.IsNullOrEmpty(note.color) && note.color.Length > 1 ? note.color[0].ToString().ToUpper() + note.color.Substring(1) : note.color;

                s.AppendFormat("<li data-role=\"fieldcontain\" data-icon=\"false\">");
                s.AppendFormat("<p class=\"ui-li-aside ui-li-aside-width-two ui-li-aside-size\"><b>{0}</b></p>", HttpUtility.HtmlEncode(colorStr));
                // The UTC value is formatted as is, with a two-digit month, a one- or two-digit
                // day and a 12-hour clock.
                s.AppendFormat("<h3 class=\"ui-li-inline-header ui-li-text-truncate-two\">{0}: {1}</h3>", GlobalStrings.LastModified, note.LastModifiedUTC.ToString("MM/d/yyyy h:mm tt"));
                s.AppendFormat("<p class=\"clear ui-li-left-align\">{0}: {1}</p>", GlobalStrings.DateCreated, note.dateCreated.ToString("MM/d/yyyy"));
                s.AppendFormat("</li>");

                s.AppendFormat("</ul>");

                s.AppendFormat("<div id=\"noteContent\" data-collapsed=\"false\" data-theme=\"b\" data-iconpos=\"right\" data-content-theme=\"d\"" +
                                    "data-role=\"collapsible\" data-mini=\"true\" class=\"ui-collapsible-width-full\">");
                s.AppendFormat("<h3>{0}</h3>", GlobalStrings.Note);
                var message = HtmlConverter.PlainTextToHtml(note.text);
                // If the converter returns null or empty text, a bold NA is shown in its place.
                message = !string.IsNullOrEmpty(message) ? message : "<b>" + GlobalStrings.NA + "</b>";
                s.AppendFormat("<div class=\"message\">{0}</div>", message);
                s.AppendFormat("</div>");

                s.AppendFormat("<div id=\"categories\" data-collapsed=\"false\" data-theme=\"b\" data-iconpos=\"right\" data-content-theme=\"d\"" +
                            "data-role=\"collapsible\" data-mini=\"true\" class=\"ui-collapsible-next-width-full\">");
                s.AppendFormat("<h3>{0}</h3>", GlobalStrings.Categories);
                // A null Categories array throws here and ends in the catch.
                if (note.Categories.Length == 0)
                {
                    s.AppendFormat("<p><b>{0}</b></p>", GlobalStrings.NA);
                }
                else
                {
                    s.AppendFormat("<ul data-role=\"listview\" data-inset=\"false\" data-shadow=\"false\" data-theme=\"d\" class=\"ui-collapsed-ul-content\">");
                    foreach (var category in note.Categories)
                    {
                        s.AppendFormat("<li data-role=\"fieldcontain\" data-inline=\"false\" class=\"ui-li-height\">");
                        s.AppendFormat("<p class=\"ui-li-inline-header ui-li-text-truncate\">{0}</p>", HttpUtility.HtmlEncode(category));
                        s.AppendFormat("</li>");
                    }
                    s.AppendFormat("</ul>");
                }
                s.AppendFormat("</div>");

                // Only NoteID and ResourceOwner are set, so the JSON carries a null Guid and
                // IsShared false.
                var noteJsonStr = javaScriptSerializer.Serialize(noteInfo);
                NoteParameters.Value = noteJsonStr;
            }
            catch
            {
                // These no-items tags are appended after whatever markup had already been built
                // before the failure.
                s.AppendFormat("<li data-inset=\"true\" data-role=\"fieldcontain\">");
                s.AppendFormat("<span>{0}</span>", GlobalStrings.NoItemsInThisView);
                s.AppendFormat("</li>");
                s.AppendFormat("</ul>");
            }

            // The literal receives the markup in every case, success or failure.
            ltrlNoteView.Text = s.ToString();
        }

        #endregion
    }
}
