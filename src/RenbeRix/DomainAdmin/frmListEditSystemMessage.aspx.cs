/*
 * Edits one system message of a mailing list in a popup. OnInit reads the list id and message name
 * from the query string and fetches the message, Page_Load fills the form on first load, and the
 * save click sends the subject and editor HTML back, then closes the popup through a client
 * script.
 */
using System;
using System.Web.UI;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Users;
using RenbeRix.UserControls;
using ZallaLio.Config.MailingLists;
using EvbeDex.Common;
using EvbeDex.Web;
using EvbeDex.Web.Controls;
using EvbeDex.Web.WebControls;


///<summary>
///RenbeRix Page
///</summary>
namespace RenbeRix.DomainAdmin
{
    ///<summary>
    ///frmListEditSystemMessage class.
    ///</summary>
    public class frmListEditSystemMessage : CustomPage
    {
        private SystemMessage _theMessage;

        protected EvbeDex.Web.Controls.ButtonBarIcon CancelIcon;
        protected EvbeDex.Web.Controls.ButtonBarIcon SaveIcon;
        protected EvbeDex.HyperControls.SettingsContainer MessagesSettings;
        protected EvbeDex.HyperControls.TextSetting MessageNameSetting;
        protected EvbeDex.HyperControls.TextSetting EditedOnSetting;
        protected EvbeDex.HyperControls.TextSetting SubjectSetting;
        protected EvbeDex.Web.Controls.HtmlEditor ckeditor;

        private int PassedListId { get; set; }
        private string PassedName { get; set; }

        protected override void OnInit(EventArgs e)
        {
            PassedListId = Request.QueryInt("list");
            PassedName = Request.QueryString["name"];

            base.OnInit(e);
            SaveIcon.Click += SaveIconOnClick;

            // With neither a list id nor a name, a load failure is shown and _theMessage stays
            // null, so BindForm leaves the fields empty.
            if (PassedListId == 0 && PassedName.IsNullOrEmpty())
            {
                ResultFailure = GlobalStrings.FailedToLoad;
                return;
            }

            _theMessage = HelperClasses.RemoteWrapper.GetMailListFileByName(Global.CurrentUser, PassedListId, PassedName);
        }
        protected void Page_Load(object sender, EventArgs e)
        {
            Title = GlobalStrings.SystemMessage;
            // The editor configuration is set on every request, postbacks included, as an object
            // literal naming the toolbar.
            ckeditor.ConfigString = "{toolbar:'" + GetDefaultFullToolbar(Context) + "'}";

            if (!IsPostBack) BindForm();
        }

        private void BindForm()
        {
            if (_theMessage == null)
                return;

            MessageNameSetting.Text = _theMessage.Name;
            // The subject is shown only for messages that need one. For the others it is hidden
            // and blank, and the save call still sends its text, which is then empty.
            SubjectSetting.Visible = _theMessage.NeedsSubject;
            SubjectSetting.Text = _theMessage.NeedsSubject ? _theMessage.Subject : string.Empty;
            ckeditor.Text = _theMessage.Value;
            // DateTime.MinValue marks a message that was never edited, and the not-available text
            // is shown for it.
            EditedOnSetting.Text = _theMessage.EditedOn != DateTime.MinValue ? _theMessage.EditedOn.ToString() : GlobalStrings.NA;
        }

        private void SaveIconOnClick(object sender, EventArgs args)
        {
            try
            {
                HelperClasses.RemoteWrapper.SetMailListFileByName(Global.CurrentUser, PassedListId, PassedName, SubjectSetting.Text, ckeditor.Text);
                // On success a startup script calls ClosePopup in the browser. On any exception
                // the popup stays open with a failure message.
                ScriptManager.RegisterStartupScript(this, GetType(), "closepopup", "ClosePopup();", true);
            }
            catch
            {
                ResultFailure = GlobalStrings.FailedToSaveSettings;
            }
        }
    }
}
