/*
 * Shows the notice bars above an opened message: a draft notice, removed-script and blocked-image
 * notices, a read-receipt request with Yes and No links, and the message importance. The host
 * calls Setup with the message, and Setup reads the raw headers to decide which bars to show and
 * reports whether any are visible. When Setup has not supplied a message, as on the postback from
 * a Yes or No click, the Message property loads it from the folder and messageid query values.
 * Both click handlers mark the receipt as handled on the server and hide its bar, and Yes also
 * builds and sends a multipart receipt message.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using EvbeDex.Common;
using Abderaware.Net.Mime;
using ZallaLio.Config.Messages;
using ZallaLio.Config.GlobalSettings;
using ZallaLio.RemoteInterface.DataClasses;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Misc;
using RenbeRix.HelperClasses.Users;
#endregion

namespace RenbeRix.UserControls
{
    public class ReadReceipt : UserControl
    {
        #region Variables

        /// <summary>
        /// Callback assigned by the host; both click handlers call it directly, without a null
        /// check, once the importance bar is also hidden, so it must be set before a click is
        /// handled.
        /// </summary>
        public delegate void HideShareBar();
        public HideShareBar ShareHideBar;

        /// <summary>
        /// Backing field for Message, set by Setup or filled on first read of Message.
        /// </summary>
        private MessageData _message;

        protected HtmlGenericControl cntDraft;
        protected Literal lblDraft;
        protected HtmlGenericControl cntDangerousScripts;
        protected Literal lblDangerousScripts;
        protected HtmlGenericControl cntAllowImages;
        protected Literal lblAllowImages;
        protected HtmlGenericControl cntReadReceipt;
        protected Literal lblReadReceipt;
        protected LinkButton lnkReadReceiptYes;
        protected LinkButton lnkReadReceiptNo;
        protected HtmlGenericControl cntImportance;
        protected Literal lblImportance;
        #endregion

        #region Properties
        private string ResourceOwnerEmail { get { return WebHelper.Current.ResourceOwnerUsername + "@" + Global.CurrentUser.Domain; } }

        // Properties
        private string FolderName
        {
            get
            {
                // A missing folder parameter defaults to Inbox.
                return (Request.QueryString["folder"] ?? "Inbox");
            }
        }
        private uint MessageID
        {
            get
            {
                string queryID = Request.QueryString["messageid"];

                // uint.MaxValue marks a missing or unparsable id; e.g. "abc" or "-1" fail TryParse
                // and give uint.MaxValue, while "42" gives 42.
                if (string.IsNullOrEmpty(queryID)) return uint.MaxValue;

                uint id = 0;
                if (uint.TryParse(queryID, out id)) return id;

                return uint.MaxValue;
            }
        }

        public UserMailSettingsData UserSettings
        {
            get
            {
                // Fetched through the cache on every access; nothing is kept in this control.
                return UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);
            }
        }
        private MessageData Message
        {
            get
            {
                // Fetched once per request; the last argument is true when markUnread is absent or
                // exactly "true", and false for any other value such as "false".
                if (_message == null)
                    _message = RemoteWrapper.GetMessage(Global.CurrentUser, ResourceOwnerEmail, FolderName, MessageID, Request.QueryString["markUnread"] == null || Request.QueryString["markUnread"] == "true");

                return _message;
            }
            set
            {
                _message = value;
            }
        }

        /// <summary>
        /// Returns the name value of the email address from the Disposition-Notification-To field.
        /// </summary>
        public string ReceiptNameValue
        {
            get
            {
                int pos = Message.header.IndexOfInvariant("disposition-notification-to:");
                // No prompt text is produced when the header is absent or the receipt was already
                // handled.
                if (pos != -1 && !Message.isReceiptChecked)
                {
                    // Removing CRLF-tab joins a header folded onto a tab-indented line, then only
                    // the text up to the next newline is kept; the split keeps everything after
                    // the first colon, so colons inside the name survive.
                    string result = Message.header.Substring(pos).Replace("\r\n\t", "").Split('\n')[0].Trim();
                    string[] rsplit = result.Split(new char[] { ':' }, 2);
                    if (rsplit.Length == 2)
                    {
                        try
                        {
                            string name = rsplit[1];
                            string email = EvbeDex.Common.Text.EmailParser.GetEmailAddress(rsplit[1]);

                            if (name.Contains("<") && name.Contains(">"))
                            {
                                if (name.Contains("<" + email + ">"))
                                {
                                    name = name.Replace("<" + email + ">", "");
                                }
                            }
                            else
                                name = name.Replace(email, ""); // Should only be a name left at this point

                            name = name.Replace("<", "").Replace(">", "");
                            name = name.Replace("\"", "").Trim();
                            if (name == "") return GlobalStrings.TheSender;

                            // Turns any encoded header words back into readable text.
                            return EvbeDex.Common.Text.Encoder.DecodeHeaderString(name);
                        }
                        catch
                        {
                            // Any parsing failure falls back to the generic sender label instead
                            // of hiding the prompt.
                            return GlobalStrings.TheSender;
                        }
                    }
                }

                // An empty string tells Setup there is no pending request.
                return "";
            }
        }

        /// <summary>
        /// Returns the email address value from the Disposition-Notification-To field.
        /// </summary>
        public string ReceiptEmailValue
        {
            get
            {
                int pos = Message.header.IndexOfInvariant("disposition-notification-to:");
                if (pos != -1 && !Message.isReceiptChecked)
                {
                    string result = Message.header.Substring(pos).Split('\n')[0].Trim();
                    var emails = EvbeDex.Common.Text.EmailParser.GetEmailAddressesWithRegex(result);

                    if (emails.Count == 0) return "";

                    // Only the first address found in the header line is used.
                    return emails[0];
                }

                return "";
            }
        }

        /// <summary>
        /// Returns the value of the importance flags.
        /// </summary>
        public string ImportanceHeaderValue
        {
            get
            {
                // Importance takes precedence: once that header exists, X-Priority is never
                // checked, even if Importance yields nothing.
                int pos = Message.header.IndexOfInvariant("importance:");
                if (pos != -1)
                {
                    string result = Message.header.Substring(pos).Split('\n')[0].Trim();
                    string[] rsplit = result.Split(new char[] { ':' }, 2);
                    if (rsplit.Length == 2)
                    {
                        // Only low and high produce text, looked up by "@" plus the trimmed
                        // original value, e.g. "High" uses key "@High"; "normal" or any other
                        // value gives "".
                        switch (rsplit[1].Trim().ToLowerInvariant())
                        {
                            case "low":
                                return this.GlobalString("@" + rsplit[1].Trim());
                            case "high":
                                return this.GlobalString("@" + rsplit[1].Trim());
                        }
                    }

                    return "";
                }

                pos = Message.header.IndexOfInvariant("x-priority:");
                if (pos != -1)
                {
                    string result = Message.header.Substring(pos).Split('\n')[0].Trim();
                    string[] rsplit = result.Split(new char[] { ':' }, 2);

                    if (rsplit.Length == 2)
                    {
                        // Matching uses Contains in this order, so "1 (Highest)" gives High, "3
                        // (Normal)" gives "", and "5 (Lowest)" gives Low.
                        if (rsplit[1].Trim().Contains("1") || rsplit[1].Trim().Contains("2"))
                            return GlobalStrings.High;
                        else if (rsplit[1].Trim().Contains("3"))
                            return "";
                        else if (rsplit[1].Trim().Contains("4") || rsplit[1].Trim().Contains("5"))
                            return GlobalStrings.Low;
                    }
                }

                return "";
            }
        }
        #endregion

        #region OnLoad Operations
        /// <summary>
        /// Handlers are attached during Init so they exist before postback events are raised.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            lnkReadReceiptNo.Click += new EventHandler(lnkReadReceiptNo_Click);
            lnkReadReceiptYes.Click += new EventHandler(lnkReadReceiptYes_Click);

            base.OnInit(e);
        }

        protected void Page_Load(object sender, EventArgs e)
        {

        }
        #endregion

        #region Internal Methods

        /// <summary>
        /// Event handler for the "No" link next to the read receipt message
        /// </summary>
        protected void lnkReadReceiptNo_Click(object sender, EventArgs e)
        {
            // Update the messages read receipt response data
            MessageFlagsUpdateData flags = new MessageFlagsUpdateData();
            // Declining sends nothing but still stores the flag, so later views no longer show the
            // prompt.
            flags.IsReceiptChecked = MessageFlagUpdateType.True;
            RemoteWrapper.StoreMessageFlags(Global.CurrentUser, ResourceOwnerEmail, FolderName, this.Message.uid, flags);

            cntReadReceipt.Visible = false;
            // The whole bar may be hidden only when no importance notice remains.
            if (!this.cntImportance.Visible)
                ShareHideBar();          
            // The page layout changed, so the client resize script is run after the postback.
            ScriptManager.RegisterStartupScript(this, this.GetType(), "Resize", "resizeWin();", true);
        }

        /// <summary>
        /// Event handler for the "Yes" link next to the read receipt message
        /// </summary>
        protected void lnkReadReceiptYes_Click(object sender, EventArgs e)
        {
            // Update the messages read receipt response data
            MessageFlagsUpdateData flags = new MessageFlagsUpdateData();
            flags.IsReceiptChecked = MessageFlagUpdateType.True;
            // The flag is stored before the receipt is built, so it stays set even if sending
            // later fails.
            RemoteWrapper.StoreMessageFlags(Global.CurrentUser, ResourceOwnerEmail, FolderName, this.Message.uid, flags);

            Message msgMe;
            // The reply-to setting is used when set, otherwise the account address; if it does not
            // yield exactly one valid address, the account address is used.
            string replyTo = UserSettings.ReplyToAddress.Trim();
            if (replyTo.Length == 0)
                replyTo = Global.CurrentUser.EmailAddress;

            string[] from = this.GetEmailArray(replyTo);
            if (from.Length != 1)
                from = new string[] { Global.CurrentUser.EmailAddress };

            string date = RenbeRix.HelperClasses.Misc.Utility.GetRfc822Date();
            ZallaLio.Config.GlobalMailSettingsData settings = RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser);
            // Built here but only prepended to the message when the SMTP setting asks for it.
            string recievedHeader = string.Format("Received: from [{0}] by {1} via HTTP; {2}", Request.UserHostAddress, settings.ServerSettings.hostName, date);

            // Need to convert UTC time to local time.
            DateTime localTime = System.DateTime.Now;
            // Non-admin users get the current UTC time converted to their own zone; system admins
            // keep the server's local time.
            if (!Global.CurrentUser.SecurityFlags.IsSystemAdmin)
                localTime = UserInformation.ConvertUtcToLocal(System.DateTime.UtcNow);

            // Create the read receipt message
            string[] to;
            // The receipt goes only to the address taken from the Disposition-Notification-To
            // header.
            to = new string[] { this.ReceiptEmailValue };

            // Lines carry both br tags and CRLF so the same text can fill the plain and HTML
            // parts.
            string emailBody = GlobalStrings.YourMessage + "<br /><br />\r\n\r\n" + GlobalStrings.To + ": " + this.ReceiptEmailValue + "<br />\r\n" +
                GlobalStrings.Subject + ": " + this.Message.subject + "<br />\r\n" + GlobalStrings.Sent + ": " + this.Message.internalDate + "<br /><br />\r\n\r\n" +
                string.Format(GlobalStrings.WasReadOn, localTime);

            // Encode the body
            EvbeDex.Common.Text.EncodedResult encodedBody = EvbeDex.Common.Text.Encoder.EncodeBodyString(emailBody, UserSettings.TextEncoding);
            // Encoded once; the text, charset and transfer encoding are shared by both parts.
            emailBody = encodedBody.text;

            // Create multipart mime message
            msgMe = new Message("multipart", "alternative");
            // Create the text mime part
            Part textPart = new Part("text", "plain");
            textPart.Body = emailBody;
            // Removing first replaces any existing charset value instead of adding a duplicate
            // key.
            textPart.ContentSubtypeParameters.Remove("charset");
            textPart.ContentSubtypeParameters.Add("charset", encodedBody.encoding.HeaderName);
            textPart.Headers["Content-Transfer-Encoding"] = new Header("Content-Transfer-Encoding", encodedBody.transferEncoding == EvbeDex.Common.Text.EncodedResult.TransferEncodings.QuotedPrintable ? "quoted-printable" : "7bit");
            msgMe.Parts.Add(textPart);
            // Create the html mime part
            Part htmlPart = new Part("text", "html");
            htmlPart.Body = emailBody;
            htmlPart.ContentSubtypeParameters.Remove("charset");
            htmlPart.ContentSubtypeParameters.Add("charset", encodedBody.encoding.HeaderName);
            htmlPart.Headers["Content-Transfer-Encoding"] = new Header("Content-Transfer-Encoding", encodedBody.transferEncoding == EvbeDex.Common.Text.EncodedResult.TransferEncodings.QuotedPrintable ? "quoted-printable" : "7bit");
            msgMe.Parts.Add(htmlPart);

            // Set the email subject
            EvbeDex.Common.Text.EncodedResult encodedSubject = EvbeDex.Common.Text.Encoder.EncodeHeaderString(GlobalStrings.Read + ": " + this.Message.subject, UserSettings.TextEncoding, "Subject: ");
            // Subject is the localized Read label plus the original subject, encoded in the user's
            // text encoding.
            msgMe.Subject = encodedSubject.text;

            msgMe.From = GetFromAddress(UserSettings.TextEncoding);
            // The fallback above leaves exactly one address, so Reply-To is always set here.
            if (from.Length == 1)
                msgMe.ReplyTo = from[0];
            msgMe.To = this.ReceiptEmailValue;
            // The Date header uses server local time, while the body uses the time chosen above.
            msgMe.Date = EvbeDex.Common.Text.Rfc822DateTime.ToString(System.DateTime.Now);

            // Create the unique id
            string uniqueID = System.Guid.NewGuid().ToString().Replace("-", "");

            // Add the message-id header
            Header h = new Header();
            h.Name = "Message-ID";
            // A Message-ID header is added with the user's domain; the MessageID property below is
            // given a separate GUID with the system DNS name.
            h.Value = string.Format("<{0}@{1}>", uniqueID, Global.CurrentUser.Domain);
            msgMe.Headers.Add(h);

            Header ht2 = new Header();
            ht2.Name = "X-ZallaLio-MessageType";
            ht2.Value = "ReadReceipt";
            msgMe.Headers.Add(ht2);

            msgMe.MessageID = string.Format("<{0}@{1}>", System.Guid.NewGuid().ToString().Replace("-", ""), Global.SystemDnsName);

            string msgText = "";
            // The Received line is prepended only when the append option is
            // NonAuthenticatedMessages.
            if (settings.SMTPSettings.recievedAppendOption == ZallaLio.Config.SMTP.AppendReceivedOption.NonAuthenticatedMessages)
                msgText = msgText + recievedHeader + "\r\n";
            msgText = msgText + msgMe.GetMimeText();

            // Sent from the user's own address to the single receipt address.
            RemoteWrapper.SendMessage(Global.CurrentUser, Global.CurrentUser.EmailAddress, to, msgText, true);

            // Hide the read receipt message
            cntReadReceipt.Visible = false;
            if (!this.cntImportance.Visible)
                ShareHideBar();            
            ScriptManager.RegisterStartupScript(this, this.GetType(), "Resize", "resizeWin();", true);
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Setups the control based on the message given.
        /// </summary>
        public bool Setup(MessageData message, MessageContents contents)
        {
            // The script notice appears only when dangerous scripts were found and not yet
            // allowed; its link posts back to contents with argument allowscripts=true.
            if (contents.HasDangerousScripts && !contents.AllowScripts)
            {
                this.cntDangerousScripts.Visible = true;
                this.lblDangerousScripts.Text = string.Format(GlobalStrings.DangerousScriptsRemoved, Page.ClientScript.GetPostBackClientHyperlink(contents, "allowscripts=true"));
            }
            else
                this.cntDangerousScripts.Visible = false;

            // The image notice follows the same rule, posting back with allowimages=true.
            if (contents.ImagesBlocked && !contents.AllowImages)
            {
                this.cntAllowImages.Visible = true;
                this.lblAllowImages.Text = string.Format(GlobalStrings.ImagesNotDisplayed, Page.ClientScript.GetPostBackClientHyperlink(contents, "allowimages=true"));
            }
            else
                this.cntAllowImages.Visible = false;

            // In Sent Items the method returns false before Setup(message) runs, so draft, receipt
            // and importance bars are not evaluated, even if the script or image bars were just
            // shown.
            if (string.Compare(FolderName, "sent items", true, CultureInfo.InvariantCulture) == 0)
                return false;

            // Returns true when any bar is visible: one from Setup(message), the script notice or
            // the image notice.
            if (!this.Setup(message) && !(contents.HasDangerousScripts && !contents.AllowScripts) && !(contents.ImagesBlocked && !contents.AllowImages))
                return false;

            return true;
        }

        public bool Setup(MessageData message)
        {
            bool returnValue = false;
            // Storing the message here stops the properties below from fetching it again.
            Message = message;

            // A draft returns true at once; receipt and importance are not checked.
            if (Message.isDraft)
            {
                // This email is still in draft
                this.cntDraft.Visible = true;
                this.lblDraft.Text = GlobalStrings.MessageNotSent;
                return true;
            }

            string recName = ReceiptNameValue;
            if (recName != "" && !Message.isReceiptChecked)
            {
                returnValue = true;
                cntReadReceipt.Visible = true;
                // The name comes from a message header, so it is HTML-encoded before being placed
                // in the label.
                lblReadReceipt.Text = String.Format(GlobalStrings.RequestedReceipt, Server.HtmlEncode(recName));
                this.lnkReadReceiptYes.Text = GlobalStrings.Yes;
                this.lnkReadReceiptNo.Text = GlobalStrings.No;
            }

            string importance = ImportanceHeaderValue;
            if (importance != "")
            {
                returnValue = true;
                cntImportance.Visible = true;
                // The bar shows the localized High or Low text chosen by ImportanceHeaderValue.
                lblImportance.Text = String.Format(GlobalStrings.ImportanceLevel, importance);
            }

            return returnValue;
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// Form the from address.
        /// </summary>
        private string GetFromAddress(int encoding)
        {
            // With a display name the result is quoted, e.g. Jane gives "Jane" <user@domain>; with
            // none, the bare account address is returned.
            string display = UserSettings.UserContactInfo.DisplayAs.Trim();
            if (display.Length > 0)
            {
                string strDisplay = EvbeDex.Common.Text.Encoder.EncodeHeaderString(display, encoding, "").text;
                return string.Format("\"{0}\" <{1}>", strDisplay, Global.CurrentUser.EmailAddress);
            }
            return Global.CurrentUser.EmailAddress;
        }

        /// <summary>
        /// Returns valid email addresses from the given string
        /// </summary>
        private string[] GetEmailArray(string toText)
        {
            toText = toText.Replace('<', ' ').Replace('>', ' ').Replace(',', ' ').Replace(';', ' ').Replace('"', ' ');

            string[] emails = toText.Split(' ');
            List<string> sendTo = new List<string>();
            foreach (string to in emails)
            {
                // Empty tokens from repeated spaces are dropped because they contain no @.
                if (to.IndexOf('@') > -1 && EvbeDex.Common.Parser.VerifyEmail(to))
                    sendTo.Add(to);
            }
            return sendTo.ToArray();
        }

        /// <summary>
        /// Returns the global string value with the given parameter.
        /// </summary>
        private string GlobalString(string param)
        {
            // Looks the key up in the global resources; ImportanceHeaderValue passes keys such as
            // "@High".
            return ResourceManager.GetGlobalResourceString(param);
        }
        #endregion

    }
}
