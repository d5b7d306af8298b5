/*
 * Loads one system message template, chosen by the Key query-string value, into an edit form and
 * saves the edited sender, subject and body back through RemoteWrapper. OnInit reads the key and
 * looks the message up in the global mail settings before Load runs. Page_Load then uses the key
 * to publish a list of placeholder variables to client script, and fills the form on the first
 * request only. The save handler is wired in OnInit and runs on postback after Load. It checks the
 * form, writes the fields under the same key and closes the popup.
 */
using System;
using System.Collections.Generic;
using System.Web.Script.Serialization;
using System.Web.UI;
using ZallaLio.Config.GlobalSettings;
using ZallaLio.Config;
using RenbeRix.HelperClasses;
using EvbeDex.HyperControls;

namespace RenbeRix.SystemAdmin
{
    public partial class frmEditSystemMessage : CustomPage
    {
        /// <summary>
        /// Read again from the query string on every request, postbacks included, so the save
        /// handler writes to the same message that was loaded.
        /// </summary>
        private string Key { get; set; }
        private SystemMessage message;
        private GlobalMailSettingsData globalSettings;

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            SaveIcon.Click += SaveIconOnClick;

            MessageNameSetting.LabelText = "Key";

            Key = Request.QueryString["Key"];

            // Without a key nothing is loaded and message stays null, so BindForm later leaves the
            // form empty.
            if (!Key.IsNullOrEmpty())
            {
                globalSettings = RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser);

                // A key that matches no entry sets no failure text here; message is then null and
                // BindForm returns early.
                if (globalSettings != null)
                    message = globalSettings.SystemMessages.Find(x => x.Key == Key);
                else
                    ResultFailure = GlobalStrings.FailedToLoad;
            }
            else
                ResultFailure = GlobalStrings.FailedToLoad;
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            Title = GlobalStrings.SystemMessage;

            // Builds a JavaScript object literal for the editor, putting the toolbar name inside
            // single quotes.
            ckeditor.ConfigString = "{toolbar:'" + GetDefaultFullToolbar(Context) + "'}";

            // Runs on postbacks too, because startup scripts are emitted only in the response that
            // registers them.
            SetupVariables();

            // Filling only on the first request keeps the values the user typed, which the save
            // handler reads on postback.
            if (!IsPostBack)
                BindForm();
        }

        private void BindForm()
        {
            if (message == null)
                return;

            MessageNameSetting.Text = Key;
            SenderName.Text = message.SenderName;
            SenderEmail.Text = message.SenderEmail;
            SubjectSetting.Text = message.Subject;
            ckeditor.Text = message.Message;
        }

        private void SetupVariables()
        {
            var variables = new Dictionary<string, string>();
            // Password keys get four placeholders and the mailbox-size keys get three. Any other
            // key leaves the dictionary empty, which serializes to {} and gives the client an
            // empty variable list.
            if (Key == "PasswordFinalExpiration" || Key == "PasswordFinalViolation" || Key == "PasswordExpiringSoon" || Key == "PasswordViolation")
            {
                variables.Add("%DisplayName%", "Recipient Name");
                variables.Add("%RcptAddress%", "Recipient Address");
                variables.Add("%ExpireDate%", "Expiration Date");
                variables.Add("%DaysLeft%", "Days Until Expiration");
            }
            else if (Key == "MailboxSizeLimitExceeded" || Key == "MailboxSizeAdminNotification")
            {
                variables.Add("%DisplayName%", "Recipient Name");
                variables.Add("%RcptAddress%", "Recipient Address");
                variables.Add("%MailboxSizeLimit%", "Mailbox Size Limit");
            }

            JavaScriptSerializer jss = new JavaScriptSerializer();
            string serialized = jss.Serialize(variables);
            // The JSON is placed inside single quotes, so the client receives it as a string. The
            // doubled braces are string.Format escapes for literal { and }.
            var scriptString = string.Format("$(function() {{ window.$.STCKEditor = {{}}; window.$.STCKEditor.varsList = '{0}';  }});", serialized);
            ScriptManager.RegisterStartupScript(this, GetType(), "variables", scriptString, true);
        }

        private void SaveIconOnClick(object sender, EventArgs args)
        {
            try
            {
                if (!ValidateSettings())
                {
                    //Will contain information on the validation fails.
                    ResultFailure = GlobalStrings.FailedToSaveSettings;
                    return;
                }

                //Editors cannot be empty
                if (ckeditor.Text.Length == 0)
                {
                    ResultFailure = string.Format(GlobalStrings.ResultFailure_EditorCannotBeEmpty, GlobalStrings.Message + " " + GlobalStrings.Body);
                    return;
                }

                // The key comes from the query string, not from the MessageNameSetting box.
                RemoteWrapper.SetSystemMessage(Global.CurrentUser, Key, SubjectSetting.Text, SenderName.Text, SenderEmail.Text, ckeditor.Text);

                // The popup closes only when the remote call returned without throwing.
                ScriptManager.RegisterStartupScript(this, GetType(), "closepopup", "ClosePopup();", true);
            }
            catch
            {
                // Any exception from validation or the remote call ends here as the generic
                // failure text.
                ResultFailure = GlobalStrings.FailedToSaveSettings;
            }
        }
    }
}
