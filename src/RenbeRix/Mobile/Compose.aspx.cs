/*
 * Builds a mobile compose page and the static web methods its script calls to send mail and manage
 * signatures. On every load, SetupComposeMessage writes the whole form as HTML into a literal.
 * That form has an account picker, a signature picker, recipient and subject inputs, and a body
 * textarea, prefilled either for a reply, reply-all or forward of a stored message or for a new
 * message. It also fills hidden fields with navigation state and a JSON MessageInfo.
 * GetAccountList emits account strings shaped "Type:address" or "SmtpAccount:guid:address", and
 * SendMessage, CreateSendArgs and CreateMessage split those strings back on colons.
 * GetUpdatedSignature relies on the "Original Message" separator line that SetupComposeMessage
 * writes into quoted bodies.
 */
using ZallaLio.Config;
using ZallaLio.Config.GlobalSettings;
using ZallaLio.Config.Messages;
using ZallaLio.Config.Signatures;
using ZallaLio.Config.SMTP;
using ZallaLio.Config.SmtpAccount;
using ZallaLio.RemoteInterface.DataClasses;
using EvbeDex.Common.MIME;
using Abderaware.Net.Mime;
using EvbeDex.Common.Text;
using EvbeDex.Web;
using HtmlConverter = EvbeDex.ZallaLio.MailStore.HtmlConverter;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Messages;
using RenbeRix.HelperClasses.Misc;
using Utility = RenbeRix.HelperClasses.Misc.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Script.Serialization;
using System.Web.Services;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace RenbeRix.Mobile
{
    /// <summary>
    /// Each web method catches every exception and reports it as Result false plus a localized
    /// message, so the script never sees exception details.
    /// </summary>
    public class Compose : HelperClasses.MobilePage
    {
        #region Private Vars
        /// <summary>
        /// Caches for the query-string properties below; null means "not read yet", and after the
        /// first read a missing key is cached as an empty string.
        /// </summary>
        private string _action;
        private string _domainId;
        private string _folderId;
        private string _messageId;
        private string _ownerId;
        /// <summary>
        /// Nullable so that a cached false can be told apart from a value that has not been read
        /// yet.
        /// </summary>
        private bool? _shared;
        private string _userId;
        #endregion

        protected Label lblHeaderTitle;
        /// <summary>
        /// Set in SetupComposeMessage to the escaped folder name (with ",owner" appended for shared
        /// mailboxes), or to "Inbox", "MyContacts" or "SharedContacts,owner" for new messages.
        /// </summary>
        protected HiddenField NavHistory;
        /// <summary>
        /// Receives the JSON-serialized MessageInfo; SendMessage deserializes the same shape from
        /// its messageParams argument.
        /// </summary>
        protected HiddenField QueryParameters;
        /// <summary>
        /// Set to a string starting with "Primary:" in both branches of SetupComposeMessage.
        /// </summary>
        protected HiddenField AccountVal;
        protected HiddenField SignatureVal;
        protected HiddenField OldSignatureVal;
        protected ScriptManager ScriptManager1;
        protected Literal ltrlComposeMessage;

        /// <summary>
        /// Each property reads its query-string key once and caches it; a missing key yields "", so
        /// callers test with HasValue rather than for null.
        /// </summary>
        public string UserID { get { return _userId ?? (_userId = Request.QueryString["user"] ?? ""); } }
        public string DomainID { get { return _domainId ?? (_domainId = Request.QueryString["domain"] ?? ""); } }
        /// <summary>
        /// QueryBool falls back to false when "shared" is absent; the result is stored in _shared
        /// so the query is parsed only once.
        /// </summary>
        public bool Shared { get { return _shared.HasValue ? _shared.Value : (_shared = Request.QueryBool("shared", false)).Value; } }
        public string MessageId { get { return _messageId ?? (_messageId = Request.QueryString["messageId"] ?? ""); } }
        public string OwnerId { get { return _ownerId ?? (_ownerId = Request.QueryString["ownerId"] ?? ""); } }
        public string FolderId { get { return _folderId ?? (_folderId = Request.QueryString["folderId"] ?? ""); } }
        public string Action { get { return _action ?? (_action = Request.QueryString["action"] ?? ""); } }

        /// <summary>
        /// Page_Load is attached before base.OnInit runs, so it is hooked up before the Load event
        /// can fire.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            Load += Page_Load;
            base.OnInit(e);
        }

        /// <summary>
        /// Runs on every request, postbacks included, so the compose markup is rebuilt each time.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            lblHeaderTitle.Text = GlobalStrings.Compose;

            // SetupComposeMessage also fills the hidden fields, so it must run after the controls
            // exist, which Load guarantees.
            SetupComposeMessage();
        }

        /// <summary>
        /// Sends one message. It resolves the sender from the account string in queryParams,
        /// enforces the domain recipient limit, extracts the body from the content JSON, and builds
        /// and sends the MIME message. When messageParams names an action, it then flags the
        /// original message as replied or forwarded.
        /// </summary>
        [WebMethod]
        public static GenericResult SendMessage(string messageParams, string queryParams, string rcpts, string cc,
            string bcc, string subject, string content)
        {
            var ret = new GenericResult();
            try
            {
                var serializer = new JavaScriptSerializer();
                MessageInfo infoObj = new MessageInfo();

                // An empty messageParams leaves a default MessageInfo: Action is null, so no flag
                // is stored, and the X-Originating-IP header gets an empty IP.
                if (!string.IsNullOrEmpty(messageParams))
                    infoObj = (MessageInfo)serializer.Deserialize(messageParams, typeof(MessageInfo));

                var qs = queryParams;

                var umsd = RemoteWrapper.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);
                var dsd = RemoteWrapper.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.Domain);
                var gmsd = RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser);

                // When auto-trust is on, recipients are added to the whitelist before the send;
                // they stay there even if the send later fails.
                if (umsd.AutoTrustRecipients)
                    AddRecipientsToTrustedSenders(umsd, rcpts, cc, bcc);

                var froms = ComposeHelper.ParseAndVerifyEmailAddresses(qs);
                if (froms.Length != 1)
                {
                    var selectedAccountTmp = qs.Split(new[] { ':' });
                    if (selectedAccountTmp.Length > 2)
                        froms = new[] { selectedAccountTmp[2] };
                    else
                        froms = new[] { selectedAccountTmp[1] };
                }

                // To, CC and BCC are joined with "; " into one envelope list. With MaxRecipients
                // 5, six parsed addresses are rejected before anything is sent; a limit of 0 or
                // less disables the check.
                var recipients =
                    ComposeHelper.ParseEmailAddresses(rcpts + "; " + cc + "; " +
                                                      bcc);
                if (dsd.MaxRecipients > 0 && recipients.Length > dsd.MaxRecipients)
                {
                    ret.Result = false;
                    ret.Message = GlobalStrings.MaxRecipientsReached;
                    return ret;
                }

                // Fixed to false, so CreateMessage always takes its single text/plain branch here.
                var isHTML = false;
                #region Message Body Content
                var content2Ser = new JavaScriptSerializer();
                string messageBody = "";
                try
                {
                    // The content is expected to be JSON with a "body" member.
                    messageBody = content2Ser.Deserialize<dynamic>(content)["body"];
                }
                catch
                {
                    // Fallback for content the serializer rejects: take everything after the first
                    // colon, then drop its first character and cut before the last double quote.
                    // For example, {"body":"a "b" c"} gives `"a "b" c"}`, and the substring from 1
                    // of length 7 leaves a "b" c.
                    var strArr = content.Split(new[] { ':' }, 2);
                    strArr[1] = strArr[1].Substring(1, (strArr[1].LastIndexOf('"') - 1));
                    messageBody = strArr[1];
                }
                // Converting CRLF to LF first and then every LF to CRLF means both lone LF and
                // existing CRLF end as a single CRLF, never CR CR LF.
                var body = messageBody.Replace("\r\n", "\n").Replace("\n", "\r\n");

                var textbody = body;

                #endregion

                // Text for a Received header (host plus RFC 822 date); CreateMessage adds it only
                // when the global append option is All.
                var receivedText = string.Format("by {0} via HTTP;\r\n\t{1}", gmsd.ServerSettings.hostName,
                    Utility.GetRfc822Date());

                var createdMessage = CreateMessage(gmsd, umsd, qs, rcpts, froms, cc, bcc, subject, isHTML, body, textbody,
                    receivedText, infoObj.OriginatingIP);
                // The envelope recipients come from the merged list, while the To, CC and BCC
                // headers are encoded separately from the raw strings inside CreateMessage.
                var sendArgs = CreateSendArgs(qs, recipients);

                RemoteWrapper.SendMessage(Global.CurrentUser, sendArgs, createdMessage);

                // Flags are stored only after a successful send; if storing them throws, the outer
                // catch reports failure even though the message has already gone out.
                if (!string.IsNullOrEmpty(infoObj.Action))
                {
                    var sendingEmailAddress = "";
                    // The flagged message lives in the shared owner's mailbox when one was
                    // recorded, otherwise in the current user's own mailbox.
                    if (infoObj.SharedOwnerEmail.HasValue())
                    {
                        sendingEmailAddress = infoObj.SharedOwnerEmail;
                    }
                    else
                    {
                        sendingEmailAddress = infoObj.ResourceOwnerEmail;
                    }

                    // Only "forward", "reply" and "replyall" (compared case-insensitively) set a
                    // flag; any other action sends without flagging.
                    if (infoObj.Action.EqualsInvariant("forward"))
                    {
                        RemoteWrapper.StoreMessageFlags(Global.CurrentUser, sendingEmailAddress, infoObj.FolderName, infoObj.MessageID,
                            new MessageFlagsUpdateData { IsForwarded = MessageFlagUpdateType.True });
                    }
                    else if (infoObj.Action.EqualsInvariant("reply") || infoObj.Action.EqualsInvariant("replyall"))
                    {
                        RemoteWrapper.StoreMessageFlags(Global.CurrentUser, sendingEmailAddress, infoObj.FolderName, infoObj.MessageID,
                            new MessageFlagsUpdateData { IsReplied = MessageFlagUpdateType.True });
                    }
                }

                ret.Result = true;
                return ret;
            }
            catch
            {
                // Any exception, from parsing through sending, ends here with a generic error
                // message.
                ret.Result = false;
                ret.Message = GlobalStrings.Error + "," + GlobalStrings.FailedToCompleteOperation;
                return ret;
            }
        }

        /// <summary>
        /// Adds each trimmed recipient that is not already on the whitelist (compared
        /// case-insensitively) and saves the whole settings object back. Nothing is saved when
        /// every recipient is already listed. An address repeated within this one send is added
        /// once per occurrence, because only the existing list is checked.
        /// </summary>
        private static void AddRecipientsToTrustedSenders(UserMailSettingsData userSettings, string to, string cc, string bcc)
        {
            List<string> addresses = new List<string>();
            string[] recipients = ComposeHelper.ParseEmailAddresses(to + "; " + cc + "; " + bcc);
            for (int i = 0; i < recipients.Length; i++)
            {
                string recipientAddress = recipients[i];
                if (!userSettings.whitelistAddresses.Any(w => w.Equals(recipientAddress.Trim(), StringComparison.InvariantCultureIgnoreCase)))
                    addresses.Add(recipientAddress.Trim());
            }

            if (addresses.Count == 0)
                return;

            // Writes the entire user settings object, not just the whitelist, using the copy
            // fetched at the start of SendMessage.
            userSettings.whitelistAddresses = userSettings.whitelistAddresses.Concat(addresses).ToArray();
            RemoteWrapper.SetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress, userSettings);
        }


        /// <summary>
        /// Builds the outgoing MIME message. The charset comes from the user's text-encoding
        /// setting, and the transfer encoding is whichever MimeEncoder judges best for the plain
        /// text. It then sets the encoded Subject, From, Reply-To and address headers, plus the
        /// optional X-Originating-IP and Received headers.
        /// </summary>
        private static EvbeDex.Common.MIME.MimeMessageCreator CreateMessage(GlobalMailSettingsData gmsd, UserMailSettingsData umsd, string selectedAccount, string rcpts, string[] froms, string cc, string bcc, string subject, bool isHTML, string body, string textbody, string receivedText, string originatingIP)
        {
            EvbeDex.Common.MIME.MimeMessageCreator creator;

            var encoding = EvbeDex.Common.MIME.MIMETransferEncoding.Base64;
            // 65001 is the Windows code page number for UTF-8, used as the default charset.
            var textCharset = 65001;
            // If either call throws, the defaults stay. If only the TextEncoding read fails, the
            // chosen encoding is kept but the charset falls back to 65001.
            try
            {
                encoding = MimeEncoder.GetBestEncoding(textbody);
                textCharset = umsd.TextEncoding;
            }
            catch { }

            // Built up front but attached only in the HTML branch; the plain branch puts textbody
            // straight on the creator.
            var textPart = new EvbeDex.Common.MIME.MimePart("text", "plain", textCharset, encoding) { Data = textbody };
            if (isHTML)
            {
                // HTML output becomes multipart/alternative, with the plain part first and the
                // quoted-printable HTML part second.
                var htmlPart = new EvbeDex.Common.MIME.MimePart("text", "html", textCharset, EvbeDex.Common.MIME.MIMETransferEncoding.QuotedPrintable) { Data = body };
                creator = new EvbeDex.Common.MIME.MimeMessageCreator("multipart", "alternative");
                creator.Parts.Add(textPart);
                creator.Parts.Add(htmlPart);
            }
            else
            {
                creator = new EvbeDex.Common.MIME.MimeMessageCreator("text", "plain", textCharset, encoding);
                creator.Data = textbody;
            }
            // The subject is header-encoded in the same charset as the body, and only the encoded
            // text of the result is kept.
            creator.Subject = EvbeDex.Common.Text.Encoder.EncodeHeaderString(subject, textCharset, "Subject: ").text;
            creator.From = ComposeHelper.GetFromAddress(textCharset, umsd.UserContactInfo.DisplayAs, selectedAccount);
            // Reply-To is added only when exactly one from-address was resolved, which SendMessage
            // always arranges.
            if (froms.Length == 1)
                creator.SetHeader("Reply-To", froms[0]);
            creator.To = ComposeHelper.GetEncodedEmailAddressList(rcpts, textCharset);
            var encodedCC = ComposeHelper.GetEncodedEmailAddressList(cc, textCharset);
            // CC and BCC headers are set only when encoding produced a non-empty value; To is
            // always assigned.
            if (encodedCC.HasValue())
            {
                creator.CC = encodedCC;
            }
            var encodedBCC = ComposeHelper.GetEncodedEmailAddressList(bcc, textCharset);
            if (encodedBCC.HasValue())
            {
                creator.BCC = encodedBCC;
            }
            creator.Date = Rfc822DateTime.ToString(DateTime.Now);
            // The header needs both the global setting and the user's own setting to allow it. The
            // user settings are fetched again here instead of reusing umsd.
            if (gmsd.DeliverySettings.DisableOriginatingIP == false && RemoteWrapper.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress).DisableXOrig == false)
            {
                creator.SetHeader("X-Originating-IP", "[" + originatingIP + "]");
            }
            creator.SetHeader("X-Priority", ComposeHelper.GetMessagePriorityWeightHeader(ComposeHelper.MessagePriorities.Normal));
            creator.SetHeader("X-MSMail-Priority", ComposeHelper.GetMessagePriorityTextHeader(ComposeHelper.MessagePriorities.Normal));
            creator.SetHeader("Importance", ComposeHelper.GetMessagePriorityTextHeader(ComposeHelper.MessagePriorities.Normal));

            if (gmsd.SMTPSettings.recievedAppendOption == AppendReceivedOption.All)
            {
                creator.SetHeader("Received", receivedText);
            }

            return creator;
        }

        /// <summary>
        /// Builds the envelope. The current user's address is the default sender, and the account
        /// prefix (before the first colon) may override it. "domainalias" is accepted only if the
        /// address matches username@alias for one of the user's domain aliases. "smtpaccount" looks
        /// up the account by the guid in part 1 and uses its address and guid. Every other prefix,
        /// such as "primary", keeps the default.
        /// </summary>
        private static SendMessageArgs CreateSendArgs(string selectedAccount, string[] recipients)
        {
            var messageArgs = new SendMessageArgs
            {
                requestingUsersAddress = Global.CurrentUser.EmailAddress,
                senderAddress = Global.CurrentUser.EmailAddress,
                recipients = recipients
            };

            var accountSplit = selectedAccount.Split(new[] { ':' });
            switch (accountSplit[0].ToLowerInvariant())
            {
                case "domainalias":
                    // An alias address not built from the user's own name and a real alias is
                    // silently ignored, and the mail goes out from the primary address.
                    if (RemoteWrapper.GetDomainAliases(Global.CurrentUser, Global.CurrentUser.Domain)
                        .Any(da => string.Format("{0}@{1}", Global.CurrentUser.UserName, da.Name).Equals(accountSplit[1], StringComparison.InvariantCultureIgnoreCase)))
                        messageArgs.senderAddress = accountSplit[1];
                    break;
                case "smtpaccount":
                    SmtpAccountConfig sac = RemoteWrapper.GetUsersSmtpAccount(Global.CurrentUser, Global.CurrentUser.EmailAddress, accountSplit[1]);
                    // An unknown SMTP account guid leaves the primary sender and no account guid,
                    // rather than failing.
                    if (sac != null)
                    {
                        messageArgs.senderAddress = sac.emailAddress;
                        messageArgs.smtpAccountGuid = sac.guid;
                    }
                    break;
            }

            return messageArgs;
        }
        /// <summary>
        /// Lists the sending accounts in a fixed order: "Primary:address" first, then
        /// "DomainAlias:username@alias" for each domain alias, then "SmtpAccount:guid:address" for
        /// each SMTP account. SMTP accounts are fetched only when both the domain and the user have
        /// them enabled; otherwise an empty array is used.
        /// </summary>
        [WebMethod]
        public static GetAccountListResult GetAccountList()
        {
            var ret = new GetAccountListResult();
            try
            {
                List<string> accounts = new List<string>();

                DomainAliasData[] domainAliases = RemoteWrapper.GetDomainAliases(Global.CurrentUser, Global.CurrentUser.Domain);
                SmtpAccountConfig[] smtpAccounts = RemoteWrapper.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.Domain).EnableSmtpAccounts && Global.CurrentUser.EnableSmtpAccounts ?
                    RemoteWrapper.GetUsersSmtpAccounts(Global.CurrentUser, Global.CurrentUser.EmailAddress) : new SmtpAccountConfig[0];

                accounts.Add(string.Format("{0}:{1}", "Primary", Global.CurrentUser.EmailAddress));
                foreach (DomainAliasData da in domainAliases)
                {
                    string emailAddr = string.Format("{0}@{1}", Global.CurrentUser.UserName, da.Name);
                    accounts.Add(string.Format("{0}:{1}", "DomainAlias", emailAddr));
                }

                foreach (SmtpAccountConfig sac in smtpAccounts)
                {
                    accounts.Add(string.Format("{0}:{1}:{2}", "SmtpAccount", sac.guid, sac.emailAddress));
                }

                ret.Accounts = accounts;
                ret.Result = true;
                return ret;
            }
            catch
            {
                ret.Result = false;
                ret.Message = GlobalStrings.Error + "," + string.Format(GlobalStrings.FailedToObtain, GlobalStrings.SmtpAccounts);
                return ret;
            }
        }
        /// <summary>
        /// Lists signatures as "default:&lt;localized default name&gt;" followed by one "guid:name"
        /// entry per saved signature. An entry whose name contains a colon still splits at the
        /// first colon only if the reader limits the split.
        /// </summary>
        [WebMethod]
        public static GetSignaturestListResult GetSignatures()
        {
            var ret = new GetSignaturestListResult();
            try
            {
                List<string> sigs = new List<string>();

                ZallaLio.Config.Signatures.SignatureConfig[] signatures = RemoteWrapper.GetUsersSignatures(Global.CurrentUser, Global.CurrentUser.EmailAddress);

                sigs.Add(string.Format("{0}:{1}", "default", GlobalStrings.DefaultSignature));
                foreach (SignatureConfig sig in signatures)
                {

                    sigs.Add(string.Format("{0}:{1}", sig.guid, sig.name));

                }
                ret.Result = true;
                ret.Signatures = sigs;
                return ret;
            }
            catch
            {
                ret.Result = false;
                ret.Message = GlobalStrings.Error + "," + string.Format(GlobalStrings.FailedToObtain, GlobalStrings.Signatures);
                return ret;
            }
        }
        /// <summary>
        /// Swaps signatures inside the message body when the user picks another account or
        /// signature. The old and new signatures are resolved by type and id and flattened to plain
        /// text with LF line ends. The old text is then replaced by the new one, or the new one is
        /// inserted or appended. It also reports whether the user may override the signature.
        /// </summary>
        [WebMethod]
        public static SigInfo GetUpdatedSignature(string newSigType, string newSigID, string oldSigType, string oldSigID, string content)
        {
            var ret = new SigInfo();
            try
            {
                var dms = RemoteWrapper.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.Domain);
                // Starts from the domain-wide override setting; only a "domainalias" selection
                // recomputes it.
                ret.AllowUserSignature = dms.AllowUsersToOverridePrimarySignature;

                if (newSigType.EqualsInvariant("domainalias"))
                {
                    string domain = Parser.StripDomain(Global.CurrentUser.Domain).Trim();
                    // Checks whether the user's domain, after StripDomain, also appears among its
                    // own alias names.
                    var hasDomainAlias = RemoteWrapper.GetDomainAliases(Global.CurrentUser, domain).FirstOrDefault(p => p.Name.EqualsInvariant(domain)) != null;
                    if (hasDomainAlias == false)
                    {
                        // With no such alias, overriding is always allowed.
                        ret.AllowUserSignature = true;
                    }
                    else
                    {
                        SignatureMap[] domainMappings =
                            RemoteWrapper.GetDomainSignatureMappings(Global.CurrentUser, domain)
                            .Where(s => s.key.EqualsInvariant(domain)).ToArray();
                        // Overriding is allowed unless the first signature mapping keyed to the
                        // domain forbids it; no mapping means allowed.
                        bool allow = true;
                        if (domainMappings.Length > 0 && domainMappings.Length > 0 && domainMappings[0].allowUsersToOverride == false)
                        {
                            allow = false;
                        }
                        ret.AllowUserSignature = allow;
                    }
                }


                string oldSignatureText = "";
                // Any type other than the four named ones is treated as a user signature whose
                // guid is oldSigID; an unknown guid leaves the text empty.
                switch (oldSigType.ToLowerInvariant())
                {
                    case "domainalias":
                        oldSignatureText = SignatureHelper.GetDomainAliasSignature(oldSigID);
                        break;
                    case "smtpaccount":
                        oldSignatureText = SignatureHelper.GetSmtpAccountSignature(oldSigID);
                        break;
                    case "default":
                        oldSignatureText = HttpUtility.HtmlDecode(ComposeHelper.GetActiveSignature(oldSigID));
                        break;
                    case "primary":
                        oldSignatureText = SignatureHelper.GetPrimarySignature();
                        break;
                    default:
                        var sigObjOld = RemoteWrapper.GetUsersSignature(Global.CurrentUser, Global.CurrentUser.EmailAddress, oldSigID);
                        if (sigObjOld != null)
                        {
                            oldSignatureText = HttpUtility.HtmlDecode(sigObjOld.text);
                        }
                        break;
                }
                // A second HTML decode is applied to every branch, so the "default" and
                // user-signature results are decoded twice.
                oldSignatureText = HttpUtility.HtmlDecode(oldSignatureText);
                // Trims <br>, <br /> and <br/> from the ends before converting to plain text, then
                // normalizes CRLF to LF.
                oldSignatureText = TextHelper.Trim(oldSignatureText, "<br>", "<br />", "<br/>");
                oldSignatureText = HtmlConverter.HtmlToPlainText(oldSignatureText).Replace("\r\n", "\n");
                ret.OldSignatureText = oldSignatureText;


                string signatureText = "";

                // Resolved the same way as the old signature, except the type is trimmed first
                // here.
                switch (newSigType.Trim().ToLowerInvariant())
                {
                    case "domainalias":
                        signatureText = SignatureHelper.GetDomainAliasSignature(newSigID);
                        break;
                    case "smtpaccount":
                        signatureText = SignatureHelper.GetSmtpAccountSignature(newSigID);
                        break;
                    case "default":
                        signatureText = HttpUtility.HtmlDecode(ComposeHelper.GetActiveSignature(newSigID));
                        break;
                    case "primary":
                        signatureText = SignatureHelper.GetPrimarySignature();
                        break;
                    default:
                        var sigObj = RemoteWrapper.GetUsersSignature(Global.CurrentUser, Global.CurrentUser.EmailAddress, newSigID);
                        if (sigObj != null)
                        {
                            signatureText = HttpUtility.HtmlDecode(sigObj.text);
                        }
                        break;
                }
                signatureText = HttpUtility.HtmlDecode(signatureText);
                signatureText = TextHelper.Trim(signatureText, "<br>", "<br />", "<br/>");
                signatureText = HtmlConverter.HtmlToPlainText(signatureText).Replace("\r\n", "\n");
                ret.SignatureText = signatureText;


                var content2Ser = new JavaScriptSerializer();
                string messageBody = "";
                // Same body extraction as SendMessage: a JSON "body" member, with the
                // colon/last-quote fallback.
                try
                {
                    messageBody = content2Ser.Deserialize<dynamic>(content)["body"];
                }
                catch
                {
                    var strArr = content.Split(new[] { ':' }, 2);
                    strArr[1] = strArr[1].Substring(1, (strArr[1].LastIndexOf('"') - 1));
                    messageBody = strArr[1];
                }
                string messageContent = messageBody;

                // This is the separator line that SetupComposeMessage writes above quoted text, so
                // its presence marks a reply or forward body.
                string original = string.Format("--------------{0}--------------", GlobalStrings.OriginalMessage);
                int index = messageContent.IndexOf(original);
                if (index != -1)
                {
                    StringBuilder sb = new StringBuilder(messageContent);
                    string head = messageContent.Substring(0, index);

                    // Only the part above the separator is searched, so a signature quoted inside
                    // the original message is never touched.
                    int sigInt = head.IndexOf(ret.OldSignatureText);
                    if (sigInt != -1)
                    {

                        // An empty old signature makes IndexOf return 0. That case, and an old
                        // signature at the very start, insert the new one before the separator
                        // instead of replacing.
                        if (sigInt == 0)
                        {
                            // index - 2 steps back over the CRLF that precedes the separator. A
                            // separator found at index 0 or 1 makes Insert throw, and the call
                            // reports failure.
                            sb.Insert(index - 2, "\r\n" + ret.SignatureText + "\r\n");
                        }
                        else
                        {
                            // Replaces only occurrences that start inside the head range [0,
                            // index).
                            sb.Replace(ret.OldSignatureText, ret.SignatureText, 0, index);
                        }
                        messageContent = sb.ToString();
                    }
                    else
                    {
                        // No old signature in the head, so the new signature is inserted just
                        // above the separator.
                        sb.Insert(index - 2, "\r\n" + ret.SignatureText + "\r\n");
                        messageContent = sb.ToString();
                    }

                }
                else
                {
                    var msgSigIndex = messageContent.IndexOf(ret.OldSignatureText);
                    if (msgSigIndex != -1)
                    {
                        // Without a separator, an old signature at position 0 (including the empty
                        // one) leaves the body as is, and the new signature is appended after two
                        // CRLFs.
                        if (msgSigIndex == 0)
                        {
                            messageContent = messageContent.TrimEnd() + "\r\n\r\n" + ret.SignatureText;
                        }
                        else
                        {
                            // Every occurrence in the whole body is replaced.
                            messageContent = messageContent.Replace(ret.OldSignatureText, ret.SignatureText);
                        }
                    }
                    else
                    {
                        // Old signature not found, so the new one is appended after the trimmed
                        // body.
                        messageContent = messageContent.TrimEnd() + "\r\n\r\n" + ret.SignatureText;
                    }
                }
                ret.MessageContent = messageContent;


                ret.Result = true;
                return ret;
            }
            catch
            {
                ret.Result = false;
                ret.Message = GlobalStrings.Error + "," + GlobalStrings.FailedToCompleteOperation;
                return ret;
            }
        }

        /// <summary>
        /// Emits a list item holding the signature select. When disabled is true, the wrapper gets
        /// the ui-disabled class. The first option is the default signature, followed by one option
        /// per saved signature labelled with its name, whose value is "name:guid".
        /// </summary>
        private string GenerateSignaturesSelection(SignatureConfig[] signatures, bool disabled)
        {
            var sb = new StringBuilder();

            sb.AppendFormat("<li data-mini=\"true\" data-icon=\"false\">");
            if (disabled == false)
                sb.AppendFormat("<div id=\"signatureListContent\" data-inline=\"false\" class=\"content-select-adjust\">");
            else
                sb.AppendFormat("<div id=\"signatureListContent\" class=\"ui-disabled\" data-inline=\"false\" class=\"content-select-adjust\">");
            sb.AppendFormat("<select id=\"signatureSelect\" data-inline=\"false\" data-theme=\"b\" data-native-menu=\"false\">");

            sb.AppendFormat("<option value=\"{0}\">{1}</option>",
                            string.Format("{0}:{1}", "default", GlobalStrings.DefaultSignature), GlobalStrings.DefaultSignature);
            foreach (SignatureConfig sig in signatures)
            {

                sb.AppendFormat("<option value=\"{0}\">{1}</option>",
                                string.Format("{0}:{1}", sig.name, sig.guid), sig.name);

            }

            sb.AppendFormat("</select>");
            sb.AppendFormat("</div>");
            sb.AppendFormat("</li>");


            return sb.ToString();
        }
        /// <summary>
        /// Emits the account select only when more than one account exists; a lone primary account
        /// yields an empty string. It calls the GetAccountList web method in-process, so a failed
        /// lookup leaves Accounts null and the Count check throws into SetupComposeMessage's catch.
        /// </summary>
        private string GenerateAccountsSelection()
        {
            var sb = new StringBuilder();

            var ret = GetAccountList();
            if (ret.Accounts.Count > 1)
            {
                sb.AppendFormat("<li data-mini=\"true\" data-icon=\"false\">");
                sb.AppendFormat("<div id=\"accountListContent\" \"data-inline=\"false\" class=\"content-select-adjust\">");
                sb.AppendFormat("<select id=\"accountSelect\" data-inline=\"false\" data-theme=\"b\" data-native-menu=\"false\">");

                var needsSeparator = false;
                foreach (string acc in ret.Accounts)
                {
                    string[] accountSplit = acc.Split(new[] { ':' });
                    var splitCount = accountSplit.Length;
                    var part0 = accountSplit[0];
                    // The label is the address: part 2 for three-part SMTP entries, part 1
                    // otherwise. The option value keeps the full account string for SendMessage to
                    // parse.
                    var part1 = splitCount > 2 ? accountSplit[2] : accountSplit[1];

                    // Optgroup headings are opened according to the account's type prefix as the
                    // entries are walked in GetAccountList order.
                    if (part0.EqualsInvariant("primary"))
                    {
                        needsSeparator = true;
                        sb.AppendFormat("<optgroup label=\"{0}\">", GlobalStrings.PrimaryEmailAddress);
                    }
                    if (part0.EqualsInvariant("domainalias"))
                    {
                        if (needsSeparator)
                        {
                            needsSeparator = false;
                            sb.AppendFormat("</optgroup>");
                        }
                        else
                        {
                            needsSeparator = true;
                        }
                        sb.AppendFormat("<optgroup label=\"{0}\">", GlobalStrings.DomainAlias);
                    }
                    if (part0.EqualsInvariant("smtpaccont"))
                    {
                        if (needsSeparator)
                        {
                            needsSeparator = false;
                            sb.AppendFormat("</optgroup>");
                        }
                        sb.AppendFormat("<optgroup label=\"{0}\">", GlobalStrings.SmtpAccounts);
                    }
                    sb.AppendFormat("<option value=\"{0}\">{1}</option>", acc, part1);
                }

                sb.AppendFormat("</select>");
                sb.AppendFormat("</div>");
                sb.AppendFormat("</li>");
            }
            else { sb.Append(string.Empty); }
            return sb.ToString();
        }

        /// <summary>
        /// Builds the complete compose form and writes it to ltrlComposeMessage. The account picker
        /// is always attempted, and the signature picker is added only when the user has saved
        /// signatures. The reply/forward branch runs only when messageId, folderId and action are
        /// all present; otherwise a blank new-message form is built. Any exception is logged and
        /// replaced by a single "no items" list entry.
        /// </summary>
        private void SetupComposeMessage()
        {

            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("<ul data-role=\"listview\" data-theme=\"d\">");

            try
            {
                uint messageID = 0;
                string folderName = "";
                string sharedOwnerEmail = "";
                string action = "";

                var sigs = RemoteWrapper.GetUsersSignatures(Global.CurrentUser, Global.CurrentUser.EmailAddress);
                if (sigs.Length != 0)
                {
                    DomainSettingsData dsd = RemoteWrapper.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.Domain);
                    string accDD = GenerateAccountsSelection();
                    if (!String.IsNullOrEmpty(accDD))
                        sb.AppendFormat(accDD);
                    // The signature select is rendered either way, but it is disabled when the
                    // domain forbids overriding the primary signature.
                    if (dsd.AllowUsersToOverridePrimarySignature)
                        sb.AppendFormat(GenerateSignaturesSelection(sigs, false));
                    else
                        sb.AppendFormat(GenerateSignaturesSelection(sigs, true));
                }
                else
                {
                    string accDD = GenerateAccountsSelection();
                    if (!String.IsNullOrEmpty(accDD))
                        sb.AppendFormat(accDD);
                }

                if (MessageId.HasValue() && FolderId.HasValue() && Action.HasValue())
                {
                    var serializer = new JavaScriptSerializer();
                    MessageInfo infoObj = new MessageInfo();
                    action = Action;
                    // A non-numeric messageId throws here, which drops the whole form into the
                    // catch block.
                    messageID = uint.Parse(MessageId);
                    // The folder arrives escaped and is unescaped for the mailbox call, then
                    // escaped again for NavHistory.
                    folderName = Uri.UnescapeDataString(FolderId);
                    NavHistory.Value = Uri.EscapeDataString(folderName);
                    AccountVal.Value = "Primary:guid:" + Global.CurrentUser.EmailAddress;
                    if (OwnerId.HasValue())
                    {
                        // A shared owner id becomes ownerId@current domain, and that mailbox, not
                        // the user's own, is the one read.
                        sharedOwnerEmail = OwnerId + "@" + Global.CurrentUser.Domain;
                        infoObj.SharedOwnerEmail = sharedOwnerEmail;
                        NavHistory.Value = NavHistory.Value + "," + OwnerId;
                    }
                    else
                        sharedOwnerEmail = Global.CurrentUser.EmailAddress;


                    infoObj.MessageID = messageID;

                    // Backslashes in the folder name are doubled before being stored in the
                    // serialized MessageInfo.
                    infoObj.FolderName = (folderName.Contains("\\") ? folderName.ReplaceInvariant("\\", "\\\\") : folderName);
                    infoObj.ResourceOwnerEmail = Global.CurrentUser.EmailAddress;
                    infoObj.Action = action;
                    infoObj.OriginatingIP = Request.UserHostAddress;
                    var jsonObj = serializer.Serialize(infoObj);
                    QueryParameters.Value = jsonObj;

                    var message = RemoteWrapper.GetMessage(Global.CurrentUser, sharedOwnerEmail, folderName, messageID);

                    var umsd = RemoteWrapper.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);

                    var toList = "";
                    var ccList = "";
                    var subject = "";
                    var strBuilder = new StringBuilder();
                    // "reply" addresses the original sender; "replyall" adds the original To and
                    // CC lists, minus the user's own address; "forward" sets only the subject. Any
                    // other action leaves To, CC and subject empty but still quotes the original.
                    switch (action.ToLowerInvariant())
                    {
                        case "reply":
                            {
                                // Double quotes become single quotes, and one enclosing pair of
                                // angle brackets is removed.
                                toList = StripAngleBrackets(message.from.Replace("\"", "'"));
                                subject = "re: " + message.subject;
                            }
                            break;
                        case "replyall":
                            {
                                var messageToAddresses = ComposeHelper.ParseAndVerifyEmailAddresses(message.from.Replace("\"", "'")).Concat(ComposeHelper.ParseAndVerifyEmailAddresses(message.to.Replace("\"", "'"))).Where(p => p.EqualsInvariant(infoObj.ResourceOwnerEmail) == false);
                                toList = string.Join(",", messageToAddresses);
                                messageToAddresses = ComposeHelper.ParseAndVerifyEmailAddresses(message.cc.Replace("\"", "'")).Where(p => p.EqualsInvariant(infoObj.ResourceOwnerEmail) == false);
                                ccList = string.Join(",", messageToAddresses);
                                subject = "re: " + message.subject;
                            }
                            break;
                        case "forward":
                            {
                                subject = "fwd: " + message.subject;
                            }
                            break;
                    }
                    // Both lists are parsed again and joined with ", " before being HTML-encoded
                    // into the input values.
                    var toArr = ComposeHelper.ParseAndVerifyEmailAddresses(toList);
                    var to = string.Join(", ", toArr.ToArray());
                    var ccArr = ComposeHelper.ParseAndVerifyEmailAddresses(ccList);
                    var cc = string.Join(", ", ccArr.ToArray());


                    sb.AppendFormat("<li>");
                    sb.AppendFormat("<fieldset class=\"ui-grid-a\">");
                    sb.AppendFormat("<div class=\"ui-block-a compose-lbl-btn-adjust\">");
                    sb.AppendFormat("<h3>{0}</h3>", GlobalStrings.To);
                    sb.AppendFormat("</div>");
                    sb.AppendFormat("<div class=\"ui-block-b compose-input-adjust\">");
                    sb.AppendFormat("<input id=\"MessageRecipient\" name=\"Recipients\" type=\"text\" placeholder=\"\" data-position=\"inline\" value=\"{0}\">", HttpUtility.HtmlEncode(to));
                    sb.AppendFormat("<div name=\"recipientTooltip\" class=\"tooltip\"></div>");
                    sb.AppendFormat("</div>");
                    sb.AppendFormat("</fieldset>");
                    sb.AppendFormat("<fieldset class=\"ui-grid-a\">");
                    sb.AppendFormat("<div class=\"ui-block-a compose-lbl-btn-adjust\">");
                    sb.AppendFormat("<h3>{0}</h3>", GlobalStrings.CC);
                    sb.AppendFormat("</div>");
                    sb.AppendFormat("<div class=\"ui-block-b compose-input-adjust\">");
                    sb.AppendFormat("<input id=\"MessageCc\" name=\"CC\" type=\"text\" placeholder=\"\" data-position=\"inline\" value=\"{0}\">", HttpUtility.HtmlEncode(cc));
                    sb.AppendFormat("<div name=\"ccTooltip\" class=\"tooltip\"></div>");
                    sb.AppendFormat("</div>");
                    sb.AppendFormat("</fieldset>");
                    sb.AppendFormat("<fieldset class=\"ui-grid-a\">");
                    sb.AppendFormat("<div class=\"ui-block-a compose-lbl-btn-adjust\">");
                    sb.AppendFormat("<h3>{0}</h3>", GlobalStrings.BCC);
                    sb.AppendFormat("</div>");
                    sb.AppendFormat("<div class=\"ui-block-b compose-input-adjust\">");
                    sb.AppendFormat("<input id=\"MessageBcc\" name=\"BCC\" type=\"text\" placeholder=\"\" data-position=\"inline\">");
                    sb.AppendFormat("<div name=\"bccTooltip\" class=\"tooltip\"></div>");
                    sb.AppendFormat("</div>");
                    sb.AppendFormat("</fieldset>");
                    sb.AppendFormat("</li>");

                    sb.AppendFormat("<li>");
                    sb.AppendFormat("<fieldset class=\"ui-grid-a\">");
                    sb.AppendFormat("<div class=\"ui-block-a compose-lbl-btn-adjust\">");
                    sb.AppendFormat("<h3>{0}</h3>", GlobalStrings.Subject);
                    sb.AppendFormat("</div>");
                    sb.AppendFormat("<div class=\"ui-block-b compose-input-adjust\">");
                    sb.AppendFormat("<input id=\"MessageSubject\" type=\"text\" placeholder=\"\" data-position=\"inline\" value=\"{0}\">", HttpUtility.HtmlEncode(subject));
                    sb.AppendFormat("</div>");
                    sb.AppendFormat("</fieldset>");
                    sb.AppendFormat("</li>");

                    // The body is laid out as blank lines, then the primary signature when the
                    // user has signatures, then the separator line that GetUpdatedSignature
                    // searches for, then the header summary and the original plain text.
                    strBuilder.AppendLine("\r\n\r\n");
                    if (sigs.Length != 0)
                    {

                        var currSig = ComposeHelper.GetActiveSignature("primary");
                        // The stored signature is HTML-decoded, converted to plain text, and its
                        // blank lines collapsed.
                        currSig = HtmlConverter.HtmlToPlainText(HttpUtility.HtmlDecode(currSig).Trim()).Replace("\r\n\r\n", "\r\n");
                        strBuilder.AppendLine(string.Format("{0}", currSig));
                    }
                    strBuilder.AppendLine(string.Format("\r\n--------------{0}--------------\r\n", GlobalStrings.OriginalMessage));
                    strBuilder.AppendLine(string.Format("{0}: {1}", GlobalStrings.From, message.from));
                    // Uses a 12-hour hour, then minutes, then the AM/PM designator after a colon.
                    strBuilder.AppendLine(string.Format("{0}: {1}", GlobalStrings.Sent, message.internalDate.ToString("dddd, MMMM dd, yyyy hh:mm:tt")));
                    strBuilder.AppendLine(string.Format("{0}: {1}", GlobalStrings.To, StripAngleBrackets(message.to.Replace("\"", "'"))));
                    strBuilder.AppendLine(string.Format("{0}: {1}\r\n", GlobalStrings.Subject, message.subject));

                    bool isHtmlGenerated;
                    string plainText = message.GetPlainText(out isHtmlGenerated, "utf-8");
                    strBuilder.AppendLine(string.Format("{0}", plainText));

                    // The whole quoted body is HTML-encoded so the original message text cannot
                    // break out of the textarea.
                    var content = HttpUtility.HtmlEncode(strBuilder.ToString());


                    sb.AppendFormat("<li>");
                    sb.AppendFormat("<div class=\"compose-lbl-textarea\">");
                    sb.AppendFormat("<h3>{0}</h3>", GlobalStrings.Message);
                    sb.AppendFormat("</div>");
                    sb.AppendFormat("<textarea id=\"MessageContent\" class=\"compose-input-adjust-textarea\">{0}</textarea>", content);
                    sb.AppendFormat("</li>");

                    sb.AppendFormat("</ul>");
                }
                else
                {
                    // New-message branch: MessageInfo carries only the client IP, so SendMessage
                    // will not flag any message afterwards.
                    NavHistory.Value = "Inbox";
                    AccountVal.Value = "Primary:" + Global.CurrentUser;


                    var serializer = new JavaScriptSerializer();
                    var jsonObj = serializer.Serialize(new MessageInfo()
                    {
                        OriginatingIP = Request.UserHostAddress,
                    });
                    QueryParameters.Value = jsonObj;

                    {
                        var strBuilder = new StringBuilder();
                        // Four blank lines come before the signature and no separator is written,
                        // so GetUpdatedSignature takes its no-separator path for these bodies.
                        strBuilder.AppendLine("\r\n\r\n\r\n\r\n");
                        if (sigs.Length != 0)
                        {
                            var currSig = ComposeHelper.GetActiveSignature("primary");
                            currSig = HtmlConverter.HtmlToPlainText(HttpUtility.HtmlDecode(currSig).Trim()).Replace("\r\n\r\n", "\r\n");
                            strBuilder.AppendLine(string.Format("{0}", currSig));
                        }

                        var content = HttpUtility.HtmlEncode(strBuilder.ToString());

                        sb.AppendFormat("<li>");
                        sb.AppendFormat("<fieldset class=\"ui-grid-a\">");
                        sb.AppendFormat("<div class=\"ui-block-a compose-lbl-btn-adjust\">");
                        sb.AppendFormat("<h3>{0}</h3>", GlobalStrings.To);
                        sb.AppendFormat("</div>");
                        sb.AppendFormat("<div class=\"ui-block-b compose-input-adjust\">");
                        // Opening from a contact (user and domain in the query) prefills the
                        // recipient, and NavHistory points back to shared or personal contacts.
                        if (UserID.HasValue() && DomainID.HasValue())
                        {
                            var user = UserID + "@" + DomainID;
                            sb.AppendFormat("<input id=\"MessageRecipient\" name=\"Recipients\" type=\"text\" placeholder=\"\" data-position=\"inline\" value=\"{0}\">", HttpUtility.HtmlEncode(user));
                            NavHistory.Value = OwnerId.HasValue() ? "SharedContacts," + OwnerId : "MyContacts";
                        }
                        else
                            sb.AppendFormat("<input id=\"MessageRecipient\" name=\"Recipients\" type=\"text\" placeholder=\"\" data-position=\"inline\">");

                        sb.AppendFormat("<div name=\"recipientTooltip\" class=\"tooltip\"></div>");
                        sb.AppendFormat("</div>");
                        sb.AppendFormat("</fieldset>");
                        sb.AppendFormat("<fieldset class=\"ui-grid-a\">");
                        sb.AppendFormat("<div class=\"ui-block-a compose-lbl-btn-adjust\">");
                        sb.AppendFormat("<h3>{0}</h3>", GlobalStrings.CC);
                        sb.AppendFormat("</div>");
                        sb.AppendFormat("<div class=\"ui-block-b compose-input-adjust\">");
                        sb.AppendFormat("<input id=\"MessageCc\" name=\"CC\" type=\"text\" placeholder=\"\" data-position=\"inline\">");
                        sb.AppendFormat("<div name=\"ccTooltip\" class=\"tooltip\"></div>");
                        sb.AppendFormat("</div>");
                        sb.AppendFormat("</fieldset>");
                        sb.AppendFormat("<fieldset class=\"ui-grid-a\">");
                        sb.AppendFormat("<div class=\"ui-block-a compose-lbl-btn-adjust\">");
                        sb.AppendFormat("<h3>{0}</h3>", GlobalStrings.BCC);
                        sb.AppendFormat("</div>");
                        sb.AppendFormat("<div class=\"ui-block-b compose-input-adjust\">");
                        sb.AppendFormat("<input id=\"MessageBcc\" name=\"BCC\" type=\"text\" placeholder=\"\" data-position=\"inline\">");
                        sb.AppendFormat("<div name=\"bccTooltip\" class=\"tooltip\"></div>");
                        sb.AppendFormat("</div>");
                        sb.AppendFormat("</fieldset>");
                        sb.AppendFormat("</li>");

                        sb.AppendFormat("<li>");
                        sb.AppendFormat("<fieldset class=\"ui-grid-a\">");
                        sb.AppendFormat("<div class=\"ui-block-a compose-lbl-btn-adjust\">");
                        sb.AppendFormat("<h3>{0}</h3>", GlobalStrings.Subject);
                        sb.AppendFormat("</div>");
                        sb.AppendFormat("<div class=\"ui-block-b compose-input-adjust\">");
                        sb.AppendFormat("<input id=\"MessageSubject\" type=\"text\" placeholder=\"\" data-position=\"inline\">");
                        sb.AppendFormat("</div>");
                        sb.AppendFormat("</fieldset>");
                        sb.AppendFormat("<li>");
                        sb.AppendFormat("<div class=\"compose-lbl-textarea\">");
                        sb.AppendFormat("<h3>{0}</h3>", GlobalStrings.Message);
                        sb.AppendFormat("</div>");
                        sb.AppendFormat("<textarea id=\"MessageContent\" class=\"compose-input-adjust-textarea\">{0}</textarea>", content);
                        sb.AppendFormat("</li>");

                        sb.AppendFormat("</ul>");
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and rendered as a single "no items" entry instead of the
                // form.
                Utility.LogError(ex.ToString());
                sb.AppendFormat("<li data-inset=\"true\" data-role=\"fieldcontain\">");
                sb.AppendFormat("<span>{0}</span>", GlobalStrings.NoItemsInThisView);
                sb.AppendFormat("</li>");
            }
            // Appended whether or not the try block succeeded.
            sb.AppendFormat("</ul>");
            ltrlComposeMessage.Text = sb.ToString();
        }

        private string StripAngleBrackets(string s)
        {
            s = s.Trim();
            if (s.StartsWith("<") && s.EndsWith(">") && s.Length > 2)
                s = s.Substring(1, s.Length - 2);
            return s;
        }

        /// <summary>
        /// Result returned to the page script by SendMessage; Message is set only on failure.
        /// </summary>
        public struct GenericResult
        {
            public string Message;
            public bool Result;
        }

        /// <summary>
        /// Round-trips between page and script: SetupComposeMessage serializes it into
        /// QueryParameters, and SendMessage reads it back to flag the original and set
        /// X-Originating-IP.
        /// </summary>
        public struct MessageInfo
        {
            public string Action;
            public string FolderName;
            public uint MessageID;
            public string OriginatingIP;
            public string ResourceOwnerEmail;
            public string SharedOwnerEmail;

        }

        public struct GetAccountListResult
        {
            public List<string> Accounts;
            public string Message;
            public bool Result;
        }

        public struct GetSignaturestListResult
        {
            public string Message;
            public bool Result;
            public List<string> Signatures;
        }

        /// <summary>
        /// Returned by GetUpdatedSignature: both plain-text signatures, the rewritten body, and
        /// whether the user may override the signature.
        /// </summary>
        public struct SigInfo
        {
            public bool AllowUserSignature;
            public string Message;
            public string MessageContent;
            public string OldSignatureText;
            public bool Result;
            public string SignatureText;
        }

        public class BodyContent
        {
            private string body { get; set; }
        }
    }
}
