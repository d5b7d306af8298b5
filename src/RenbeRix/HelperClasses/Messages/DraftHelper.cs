using System;
using System.Collections.Generic;
using System.Text;
using Abderaware.Net.Mime;
using System.Web;
using RenbeRix.HelperClasses.Users;
using HtmlConverter = EvbeDex.ZallaLio.MailStore.HtmlConverter;

namespace RenbeRix.HelperClasses.Messages
{
    /// <summary>
    /// Builds drafts from the compose form and removes the copies they replace. Every call acts on
    /// Global.CurrentUser's own drafts folder.
    /// </summary>
    public static class DraftHelper
    {
        /// <summary>
        /// Deletes old draft if one exist.  Passed message id is the selected draft in the list to open, 
        /// whereas the current message id is the one currently being edited (which could be an auto-saved version)
        /// If onlyDeleteAutoSaved is true, only the autosaved version will be deleted (used for sending messages).
        /// </summary>
        public static void DeleteOldDraft(bool onlyDeleteAutoSaved, System.Web.HttpContext context, string currentMessageID, bool passedDraftIndicator, uint? passedMessageID)
        {
            try
            {
                // An empty current ID means nothing has been saved during this edit yet, so only
                // the passed draft can be removed.
                if (currentMessageID != "")
                {
                    // A missing session key counts as false, so the auto-saved copy may be deleted
                    // unless the session explicitly protects it.
                    bool doNotDeleteDraft = (bool)(context.Session["DoNotDeleteDraft" + currentMessageID] ?? false);
                    // The non-short-circuit | evaluates both sides. The copy is deleted on a full
                    // replace, or when sending and the session has not flagged it to be kept.
                    if (!onlyDeleteAutoSaved | (doNotDeleteDraft == false))
                    {
                        // uint.Parse throws on a non-numeric ID. The catch below swallows the
                        // exception, and the passed-draft delete is then skipped too.
                        RemoteWrapper.DeleteMessage(Global.CurrentUser, Global.CurrentUser.EmailAddress, "drafts", uint.Parse(currentMessageID), true);
                    }
                }

                // The draft opened from the list is removed only on a full replace, never during a
                // send-time cleanup. The null check guards the cast below.
                if ((onlyDeleteAutoSaved == false) & (passedDraftIndicator) & ((passedMessageID != null)))
                {
                    // If this ID equals the current ID, the same message gets a second delete
                    // request. Any failure is silently ignored.
                    RemoteWrapper.DeleteMessage(Global.CurrentUser, Global.CurrentUser.EmailAddress, "drafts", (uint)passedMessageID, true);
                }
            }
            catch { }
        }

        /// <summary>
        /// Shared method for saving mail messages to the draft folder. 
        /// </summary>
        public static SaveAsDraftResult SaveDraft(SaveDraftParams saveDraftParams)
        {
            // The settings supply the reply-to, the text encoding, the display name and the
            // auto-save interval used throughout the save.
            ZallaLio.RemoteInterface.DataClasses.UserMailSettingsData ums = UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);

            bool retVal = true;
            // When no reply-to is configured, the selected From address is used instead.
            string replyTo = ums.ReplyToAddress.Trim();
            if (replyTo.Length == 0)
                replyTo = saveDraftParams.SelectedFromAddress;
            string[] parsedReplyTo = ComposeHelper.ParseAndVerifyEmailAddresses(replyTo);
            // Zero or several parsed addresses are not a usable Reply-To, so it falls back to the
            // From address. After this line the array always holds exactly one entry.
            if (parsedReplyTo.Length != 1)
                parsedReplyTo = new string[] { saveDraftParams.SelectedFromAddress };

            try
            {
                Message outgoingMessage;
                // The plain-text alternative is produced from the raw HTML before the attachment
                // links below are rewritten.
                string plainText = saveDraftParams.IsHtml ? HtmlConverter.HtmlToPlainText(saveDraftParams.Body) : saveDraftParams.Body;

                foreach (AttachmentsHelper.AttachmentFileInfo info in saveDraftParams.Attachments)
                {
                    // Content IDs may arrive wrapped in angle brackets. "<abc>" becomes "cid:abc",
                    // the form an HTML body uses to reference an inline part.
                    string cid = "cid:" + info.ContentID.Trim(new char[] { '<', '>' });
                    // The cid string always starts with "cid:", so only the link check can
                    // actually skip the rewrite.
                    if((string.IsNullOrEmpty(info.link) == false) && (string.IsNullOrEmpty(cid) == false))
                    {
                        saveDraftParams.Body = saveDraftParams.Body.Replace(info.link, cid);
                        // A second pass is needed because links inside HTML attributes are often
                        // stored with & escaped as &amp;. Without it, those references would stay
                        // pointing at the temporary URL.
                        saveDraftParams.Body = saveDraftParams.Body.Replace(info.link.Replace("&", "&amp;"), cid);
                    }
                }

                // Picks the charset and transfer encoding for the plain text. The returned text is
                // already transfer-encoded, and the same result fills the charset and
                // Content-Transfer-Encoding headers.
                EvbeDex.Common.Text.EncodedResult eBody = EvbeDex.Common.Text.Encoder.EncodeBodyString(plainText, ums.TextEncoding);
                plainText = eBody.text;

                // Build html outgoing body
                if (saveDraftParams.IsHtml)
                {
                    // The HTML body is encoded separately, so its charset and transfer encoding
                    // may differ from those of the plain part.
                    EvbeDex.Common.Text.EncodedResult hEncoded = EvbeDex.Common.Text.Encoder.EncodeBodyString(saveDraftParams.Body, ums.TextEncoding);
                    saveDraftParams.Body = hEncoded.text;

                    // An HTML draft is saved as multipart/alternative with the plain part first
                    // and the HTML part second.
                    outgoingMessage = new Message("multipart", "alternative");
                    Part plain = new Part("text", "plain");
                    plain.Body = plainText;
                    // Any existing charset parameter is removed before adding one, so the header
                    // never carries two charset values.
                    plain.ContentSubtypeParameters.Remove("charset");
                    plain.ContentSubtypeParameters.Add("charset", eBody.encoding.HeaderName);
                    plain.Headers["Content-Transfer-Encoding"] = new Header("Content-Transfer-Encoding", (eBody.transferEncoding == EvbeDex.Common.Text.EncodedResult.TransferEncodings.QuotedPrintable ? "quoted-printable" : "7bit"));
                    outgoingMessage.Parts.Add(plain);

                    Part html = new Part("text", "html");
                    html.Body = saveDraftParams.Body;
                    html.ContentSubtypeParameters.Remove("charset");
                    html.ContentSubtypeParameters.Add("charset", hEncoded.encoding.HeaderName);
                    html.Headers["Content-Transfer-Encoding"] = new Header("Content-Transfer-Encoding", (hEncoded.transferEncoding == EvbeDex.Common.Text.EncodedResult.TransferEncodings.QuotedPrintable ? "quoted-printable" : "7bit"));
                    outgoingMessage.Parts.Add(html);
                }
                // Plaintext outgoing body with attachments
                else
                {
                    if (saveDraftParams.Attachments.Count > 0)
                    {
                        // Plain text with attachments needs a multipart/mixed container. The
                        // attachments are added after the text part further down.
                        outgoingMessage = new Message("multipart", "mixed");
                        Part text = new Part("text", "plain");
                        // The trailing CRLF ends the text part's body before the next MIME
                        // boundary.
                        text.Body = plainText + "\r\n";
                        text.ContentSubtypeParameters.Remove("charset");
                        text.ContentSubtypeParameters.Add("charset", eBody.encoding.HeaderName);
                        text.Headers["Content-Transfer-Encoding"] = new Header("Content-Transfer-Encoding", (eBody.transferEncoding == EvbeDex.Common.Text.EncodedResult.TransferEncodings.QuotedPrintable ? "quoted-printable" : "7bit"));
                        outgoingMessage.Parts.Add(text);

                    }
                    // Plaintext outgoing body with no attachments
                    else
                    {
                        // A plain draft with no attachments is a single-part message, so the
                        // charset and transfer encoding go on the message itself.
                        outgoingMessage = new Message("text", "plain");
                        outgoingMessage.Body = plainText;
                        outgoingMessage.ContentSubtypeParameters.Remove("charset");
                        outgoingMessage.ContentSubtypeParameters.Add("charset", eBody.encoding.HeaderName);
                        outgoingMessage.Headers["Content-Transfer-Encoding"] = new Header("Content-Transfer-Encoding", (eBody.transferEncoding == EvbeDex.Common.Text.EncodedResult.TransferEncodings.QuotedPrintable ? "quoted-printable" : "7bit"));
                    }
                }

                // Variables
                EvbeDex.Common.Text.EncodedResult hSubject = EvbeDex.Common.Text.Encoder.EncodeHeaderString(saveDraftParams.TxtSubject, ums.TextEncoding, "Subject: ");
                // The "Subject: " prefix passed to the encoder lets it account for the header name
                // when folding long subjects.
                outgoingMessage.Subject = hSubject.text;
                outgoingMessage.From = ComposeHelper.GetFromAddress(ums.TextEncoding, ums.UserContactInfo.DisplayAs, saveDraftParams.SelectedFromAddress);
                // This is always true after the fallback above.
                if (parsedReplyTo.Length == 1)
                    outgoingMessage.ReplyTo = parsedReplyTo[0];

                // The returned value is discarded, so this call does not change plainText.
                EvbeDex.Common.Text.Encoder.EncodeBodyString(plainText, ums.TextEncoding);
                // Each recipient list is encoded as a header value with no name prefix.
                outgoingMessage.To = EvbeDex.Common.Text.Encoder.EncodeHeaderString(ComposeHelper.GetUnencodedEmailAddressList(saveDraftParams.TxtTo), ums.TextEncoding, "").text;
                outgoingMessage.CC = EvbeDex.Common.Text.Encoder.EncodeHeaderString(ComposeHelper.GetUnencodedEmailAddressList(saveDraftParams.TxtCc), ums.TextEncoding, "").text;
                outgoingMessage.BCC = EvbeDex.Common.Text.Encoder.EncodeHeaderString(ComposeHelper.GetUnencodedEmailAddressList(saveDraftParams.TxtBcc), ums.TextEncoding, "").text;

                string msgId = Guid.NewGuid().ToString().Replace("-", "");
                // This custom Message-ID header uses the user's domain. MessageID is also set just
                // before serialising, with the system DNS name.
                Header msgIdHeader = new Header() { Name = "Message-ID", Value = String.Format("<{0}@{1}>", msgId, Global.CurrentUser.Domain) };
                outgoingMessage.Headers.Add(msgIdHeader);

                if (outgoingMessage.BCC.Length > 0)
                {
                    // Bcc addresses are also kept in a custom header, so they survive in the
                    // stored draft and can be restored when it is reopened.
                    Header bccHeader = new Header() { Name = "X-ZallaLio-BCC", Value = outgoingMessage.BCC };
                    outgoingMessage.Headers.Add(bccHeader);
                }

                if (saveDraftParams.MarkedForFollowUp)
                {
                    Header mffHeader = new Header() { Name = "X-ZallaLio-MarkedFollowup", Value = "1" };
                    outgoingMessage.Headers.Add(mffHeader);
                }

                // Priority headers are written only for Low and High, so a normal-priority draft
                // carries none of them.
                if ((saveDraftParams.SelectedMessagePriority == ComposeHelper.MessagePriorities.Low) || (saveDraftParams.SelectedMessagePriority == ComposeHelper.MessagePriorities.High))
                {
                    outgoingMessage.Headers.Add(new Header() { Name = "X-Priority", Value = ComposeHelper.GetMessagePriorityWeightHeader(saveDraftParams.SelectedMessagePriority) });
                    outgoingMessage.Headers.Add(new Header() { Name = "X-MSMail-Priority", Value = ComposeHelper.GetMessagePriorityTextHeader(saveDraftParams.SelectedMessagePriority) });
                    outgoingMessage.Headers.Add(new Header() { Name = "Importance", Value = ComposeHelper.GetMessagePriorityTextHeader(saveDraftParams.SelectedMessagePriority) });
                }

                if (saveDraftParams.ReturnReceiptRecipient.HasValue())
                {
                    outgoingMessage.Headers.Add(new Header() { Name = "Disposition-Notification-To", Value = saveDraftParams.ReturnReceiptRecipient });
                }

                // The header records the message this draft replies to or forwards as
                // "id,action,folder", for example "42,reply,inbox". All three parts must be
                // present.
                if ((saveDraftParams.PassedOriginalMessageID != null) && (saveDraftParams.PassedAction != null) && (saveDraftParams.PassedOriginalMessageFolder != null))
                {
                    outgoingMessage.Headers.Add(new Header()
                    {
                        Name = "X-ZallaLio-Draft",
                        Value = saveDraftParams.PassedOriginalMessageID.Value.ToString() + "," + saveDraftParams.PassedAction + "," + saveDraftParams.PassedOriginalMessageFolder
                    });
                }
                foreach (AttachmentsHelper.AttachmentFileInfo info in saveDraftParams.Attachments)
                {
                    // The display file name is header-encoded so that non-ASCII names survive. The
                    // content ID lets the cid: links in the HTML body resolve to this attachment.
                    outgoingMessage.AttachFile(info.TempFileName, EvbeDex.Common.Text.Encoder.EncodeHeaderString(info.ActualFileName, ums.TextEncoding, "").text, info.ContentID);
                }

                outgoingMessage.MessageID = string.Format("<{0}@{1}>", (Guid.NewGuid().ToString().Replace("-", "")), Global.SystemDnsName);
                string mimeMessage = outgoingMessage.GetMimeText();

                // The previous copies are deleted only once the new one has been saved, so a
                // failed save leaves them on the server.
                uint newDraftMessageID = RemoteWrapper.SaveDraftMessage(Global.CurrentUser, Global.CurrentUser.EmailAddress, mimeMessage);
                // uint.MaxValue is the save call's failure value.
                if (newDraftMessageID == uint.MaxValue)
                    retVal = false;
                else
                    DeleteOldDraft(false, saveDraftParams.Context, saveDraftParams.CurrentMessageID, saveDraftParams.PassedDraftIndicator, saveDraftParams.PassedMessageID);

                // The new ID becomes the current ID, so the next save deletes this copy instead
                // of leaving duplicates.
                if (newDraftMessageID != uint.MaxValue)
                {
                    saveDraftParams.CurrentMessageID = newDraftMessageID.ToString();
                }

                // Dispose is skipped when an exception occurs earlier in the block.
                outgoingMessage.Dispose();
            }
            catch (Exception ex)
            {
                retVal = false;
                HelperClasses.Misc.Utility.LogError(ex, "Failed to save message");
            }

            SaveAsDraftResult saveAsDraftResult = new SaveAsDraftResult();
            saveAsDraftResult.Success = retVal;
            // On failure this returns the unchanged incoming ID.
            saveAsDraftResult.MessageID = saveDraftParams.CurrentMessageID;

            return saveAsDraftResult;
        }

        [SmartAssembly.Attributes.DoNotObfuscateType()]
        public class SaveDraftParams
        {
            /// <summary>
            /// Params object for the DraftHelper.SaveDraft method.
            /// </summary>
            public SaveDraftParams(System.Web.HttpContext context, string selectedFromAddress, bool isHtml, string body, List<AttachmentsHelper.AttachmentFileInfo> attachments, string txtSubject, string txtTo, 
                string txtCc, string txtBcc, ComposeHelper.MessagePriorities selectedMessagePriority, string returnReceiptRecipient, string currentMessageID, bool passedDraftIndicator, 
                uint? passedMessageID, bool markedForFollowUp, uint? passedOriginalMessageID, string passedAction, string passedOriginalMessageFolder)
            {
                this.Context = context;
                this.SelectedFromAddress = selectedFromAddress;
                this.IsHtml = isHtml;
                this.Body = body;
                this.Attachments = attachments;
                this.TxtSubject = txtSubject;
                this.TxtTo = txtTo;
                this.TxtCc = txtCc;
                this.TxtBcc = txtBcc;
                this.SelectedMessagePriority = selectedMessagePriority;
                this.ReturnReceiptRecipient = returnReceiptRecipient;
                this.CurrentMessageID = currentMessageID;
                this.PassedDraftIndicator = passedDraftIndicator;
                this.PassedMessageID = passedMessageID;
                this.MarkedForFollowUp = markedForFollowUp;
                this.PassedOriginalMessageID = passedOriginalMessageID;
                this.PassedAction = passedAction;
                this.PassedOriginalMessageFolder = passedOriginalMessageFolder;
            }

            /// <summary>
            /// Http context
            /// </summary>
            public System.Web.HttpContext Context { get; private set; }
            /// <summary>
            /// Email address of the sender
            /// </summary>
            public string SelectedFromAddress { get; private set; }
            /// <summary>
            /// Flag if the body html should be used when saving as draft
            /// </summary>
            public bool IsHtml { get; private set; }
            /// <summary>
            /// Message Body
            /// </summary>
            public String Body { get; set; }
            /// <summary>
            /// Attachments on the message
            /// </summary>
            public List<AttachmentsHelper.AttachmentFileInfo> Attachments { get; private set; }
            /// <summary>
            /// Subject of the email
            /// </summary>
            public string TxtSubject { get; private set; }
            /// <summary>
            /// To Addresses of the email
            /// </summary>
            public string TxtTo { get; private set; }
            /// <summary>
            /// Carbon Copy addresses of the email
            /// </summary>
            public string TxtCc { get; private set; }
            /// <summary>
            /// Blind Carbon Copy addresses of the email
            /// </summary>
            public string TxtBcc { get; private set; }
            /// <summary>
            /// Message Priority selected in the UI
            /// </summary>
            public ComposeHelper.MessagePriorities SelectedMessagePriority { get; private set; }
            /// <summary>
            /// Email address to send the read receipt to
            /// </summary>
            public string ReturnReceiptRecipient { get; private set; }
            /// <summary>
            /// The current message id being saved
            /// </summary>
            public string CurrentMessageID { get; set; }
            /// <summary>
            /// Flag if the passed id is a draft that is going to be deleted
            /// </summary>
            public bool PassedDraftIndicator { get; private set; }
            /// <summary>
            /// The passed message id that is being deleted if passed draft indicator is true
            /// </summary>
            public uint? PassedMessageID { get; private set; }
            /// <summary>
            /// Flag if the saved draft is to be marked for followup
            /// </summary>
            public bool MarkedForFollowUp { get; private set; }
            /// <summary>
            /// Original message id for previous message
            /// </summary>
            public uint? PassedOriginalMessageID { get; private set; }
            /// <summary>
            /// Original action for previous message
            /// </summary>
            public string PassedAction { get; private set; }
            /// <summary>
            /// Original message folder of the original message
            /// </summary>
            public string PassedOriginalMessageFolder { get; private set; }

        }
    }
}
