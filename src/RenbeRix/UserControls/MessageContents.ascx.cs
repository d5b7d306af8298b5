/*
 * Renders one mail message in one of four views chosen by MessageType: HTML, plain text, headers
 * or raw source. Render, or an earlier LoadMessage call, builds the output once and caches it in
 * Output, so Message, MessageType, FolderName, MessageID and the Allow flags must be set before
 * the first of those calls. The HTML view resolves cid: references to attachment download URLs and
 * strips page-level tags. It can also sanitize scripts, blank images from untrusted senders and
 * turn URLs into links, then hands the result to client script instead of writing it inline. The
 * message comes from an archive search, an attached message or the owner's mailbox, and that
 * choice shapes both the raw-source lookup and the attachment URLs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Compilation;
using System.Web.Script.Serialization;
using System.Web.UI;
using System.Web.UI.WebControls;
using ZallaLio.Config;
using ZallaLio.Config.Messages;
using ZallaLio.RemoteInterface.DataClasses;

using EvbeDex.Common.Text;
using EvbeDex.Web;
using EvbeDex.Web.Utility;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Users;
using Encoder = EvbeDex.Common.Text.Encoder;

namespace RenbeRix.UserControls
{
    [ToolboxData("<{0}:MessageContents runat=server />")]
    public class MessageContents : Label, IPostBackEventHandler
    {

        /// <summary>
        /// Used in attachment URLs only when IsAttachedMessage is true; AttachedMessageFullText is
        /// then the raw source shown by the raw view.
        /// </summary>
        public string AttachedMessageFilename = string.Empty;
        public string AttachedMessageFullText = string.Empty;
        public bool AllowImages;
        public bool AllowScripts;
        public string FolderName;
        /// <summary>
        /// Set by GetHTML when image replacement changed the text, so callers should read it only
        /// after LoadMessage or Render has built the output.
        /// </summary>
        public bool ImagesBlocked;
        public bool IsAttachedMessage;
        public bool IsUTF8;
        public MessageData Message;
        public uint MessageID;
        /// <summary>
        /// Cached rendered output; null means not built yet, while an empty string is a valid
        /// cached result that is not rebuilt.
        /// </summary>
        private string Output;
        /// <summary>
        /// Compared case-insensitively in GetMessageOutput; any value other than html, plain,
        /// header or raw renders nothing.
        /// </summary>
        public string MessageType = "plain";
        public string ResourceOwnerUsername;
        private string _imgGuid;
        private bool? _isMessageArchiveMessage;
        /// <summary>
        /// A value of -1 means the query string has not been parsed yet.
        /// </summary>
        private int _messageArchiveMessageIndex = -1;
        private string _messageArchiveSearchGuid;

        public MessageContents()
        {
            this.PageMode = "";
        }

        /// <summary>
        /// With view state off, nothing about the rendered message is kept across postbacks.
        /// </summary>
        public override bool EnableViewState => false;

        [Bindable(true), Category("Appearance"), DefaultValue("")]
        public string PageMode { get; set; }

        /// <summary>
        /// Read from the query string on first access and cached; a missing parameter becomes "",
        /// so IsMessageArchiveMessage is false.
        /// </summary>
        private string MessageArchiveSearchGuid => this._messageArchiveSearchGuid ?? (this._messageArchiveSearchGuid = this.Page.Request.QueryString["MessageArchiveSearchGuid"] ?? "");

        private bool IsMessageArchiveMessage => (bool)(this._isMessageArchiveMessage ?? (this._isMessageArchiveMessage = MessageArchiveSearchGuid.HasValue()));

        /// <summary>
        /// Parses MessageIndex once: "7" gives 7, a missing value parses as "0", and "abc" fails
        /// TryParse and falls back to 0; a parsed -1 stays equal to the sentinel, so the query
        /// string is read again on each access.
        /// </summary>
        private int MessageArchiveMessageIndex => this._messageArchiveMessageIndex == -1 && !int.TryParse(this.Page.Request.QueryString["MessageIndex"] ?? "0", out this._messageArchiveMessageIndex) ? (this._messageArchiveMessageIndex = 0) : this._messageArchiveMessageIndex;

        /// <summary>
        /// True when the mailbox owner differs from the signed-in user; sent as the mapped
        /// parameter in attachment URLs.
        /// </summary>
        private bool IsShared => this.ResourceOwnerUsername.EqualsInvariant(Global.CurrentUser.UserName) == false;

        public bool IsFlagged => this.Message.isFlagged;


        /// <summary>
        /// Becomes true only when sanitizing ran and reported unsafe code.
        /// </summary>
        public bool HasDangerousScripts {get; private set;}

        /// <summary>
        /// Created on first access and kept for this instance, formatted as 32 hex digits without
        /// hyphens.
        /// </summary>
        public string ImgGuid => this._imgGuid ?? (this._imgGuid = Guid.NewGuid().ToString("n"));


        public void RaisePostBackEvent(string eventArgument)
        {
        }

        /// <summary>
        /// Lets the page build the output before rendering, for example to read ImagesBlocked or
        /// HasDangerousScripts; Render then reuses the cached text.
        /// </summary>
        public void LoadMessage()
        {
            if (Output == null)
                Output = GetMessageOutput();
        }

        protected override void Render(HtmlTextWriter writer)
        {
            if (Output == null)
                Output = GetMessageOutput();
            writer.WriteLine(Output);
        }

        private string GetMessageOutput()
        {
            // A null message yields empty output, while the MessageData.Empty sentinel yields the
            // not-found error text.
            if (Message == null)
                return "";

            if (Message == MessageData.Empty)
                return "<br>" + GlobalStrings.ErrorMessageNotFound;

            string key;

            switch ((key = MessageType.ToLowerInvariant()))
            {
                case "html":
                    // The HTML view writes nothing inline; the message travels as a JSON string
                    // literal into a startup script that calls createHtmlView.
                    JavaScriptSerializer serializer = new JavaScriptSerializer();
                    // 10485760 is 10 × 1024 × 1024 characters; a longer serialized message makes
                    // Serialize throw.
                    serializer.MaxJsonLength = 10485760; //10 MB
                    // U+2028 is removed because it counts as a line terminator inside a JavaScript
                    // string literal in older engines and could break the injected script.
                    string msg = GetHTML().Replace(HtmlConversionHelper.Utf8NewLineStr1, "");
                    ScriptManager.RegisterStartupScript(this, GetType(), "createHtmlView", "$(function() { createHtmlView(" + serializer.Serialize(msg) + ");});", true);
                    return "";
                case "plain":
                    serializer = new JavaScriptSerializer();
                    serializer.MaxJsonLength = 10485760; //10 MB
                    // Plain text is returned inline, and the startup script only calls
                    // createPlainView with an empty string.
                    ScriptManager.RegisterStartupScript(this, GetType(), "createPlainTextView", "$(function() { createPlainView('');});", true);
                    return GetPlainText().Replace(HtmlConversionHelper.Utf8NewLineStr1, "");
                case "header":
                    return GetHeader();
                case "raw":
                    return GetRaw();
            }

            return "";
        }


        /// <summary>
        /// Picks the source in fixed order: archive search first, then attached message, then the
        /// owner's mailbox addressed as owner@current user's domain. The text is HTML-encoded so
        /// tags show literally inside the pre block.
        /// </summary>
        private string GetRaw()
        {
            string rawText;
            if (IsMessageArchiveMessage)
                rawText = HttpUtility.HtmlEncode(RemoteWrapper.GetMessageArchiveRawMessageText(Global.CurrentUser, MessageArchiveSearchGuid, MessageArchiveMessageIndex));
            else if (IsAttachedMessage)
                rawText = HttpUtility.HtmlEncode(AttachedMessageFullText);
            else
                rawText = HttpUtility.HtmlEncode(RemoteWrapper.GetFullMessageText(Global.CurrentUser, ResourceOwnerUsername + "@" + Global.CurrentUser.Domain, FolderName, MessageID));
            string rawBuilder = string.Format("<pre><span class=\"ReadMailPlainText\">{0}</span></pre>", rawText);

            return (rawBuilder);
        }

        private string GetHeader()
        {
            // Headers are HTML-encoded so angle brackets in addresses display rather than parse.
            string rawBuilder = string.Format("<pre><span class=\"ReadMailPlainText\">{0}</span></pre>", HttpUtility.HtmlEncode(Message.header));

            return (rawBuilder);
        }

        private string GetPlainText()
        {
            bool isHTML;
            UserMailSettingsData mos = UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);
            // The body is decoded with the charset named by the user's text-encoding setting.
            string messageText = Message.GetPlainText(out isHTML, Encoder.GetEncoder(mos.TextEncoding).BodyName);

            // When the decoder reports HTML, the markup is encoded to show as text; otherwise the
            // text goes through HtmlToPlainText.
            if (isHTML)
                messageText = HttpUtility.HtmlEncode(messageText);
            else
                messageText = EvbeDex.ZallaLio.MailStore.HtmlConverter.HtmlToPlainText(messageText, false);

            // Make URLs clickable links
            if (!PageMode.EqualsInvariant("print"))
            {
                try
                {
                    messageText = HtmlConversionHelper.RegexUrl.Replace(messageText, "<a target=\"_blank\" href=\"$1\">$1</a>");
                }
                catch (RegexMatchTimeoutException) { }
                messageText = HtmlConversionHelper.RegexUrl2.Replace(messageText, "<a target=\"_blank\" href=\"http://$1\">$1</a>");
            }

            // Print mode skips linking but still gets this pre wrapper.
            messageText = string.Format("<pre class=\"ReadMailPlainText\">{0}</pre>", messageText);

            return (messageText);
        }

        private bool IsTrustedSender(string email)
        {
            // A sender counts as trusted if the exact address is on the user or domain address
            // whitelist, or its domain is on either domain whitelist.
            string domain = Parser.StripDomain(email);

            UserMailSettingsData mailSettings = UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);
            DomainSettingsData domainSettings = UserCache.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.Domain);

            // Determine if the sender is on a list that's trusted
            return mailSettings.WhitelistAddresses.Any(p => p.Value.EqualsInvariant(email)) ||
                domainSettings.WhitelistAddresses.Any(p => p.Value.EqualsInvariant(email)) ||
                mailSettings.WhitelistDomains.Any(p => p.Value.EqualsInvariant(domain)) ||
                domainSettings.WhitelistDomains.Any(p => p.Value.EqualsInvariant(domain));
        }


        private string GetHTML()
        {
            // Get message text being sure to decode with the users encoding
            UserMailSettingsData mailSettings = UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);
            StringBuilder messageBuilder = new StringBuilder();
            // The HTML body is decoded with the user's chosen charset before any rewriting.
            messageBuilder.Append(Message.GetHTML(Encoder.GetEncoder(mailSettings.TextEncoding).BodyName));

            // Get indexed list of cid and content-id items
            Dictionary<string, MessagePartData> cidParts = new Dictionary<string, MessagePartData>();
            // All content ids are collected from the part tree first, so the replacement pass can
            // order them longest first.
            ReplaceInlineAttachments(Message.mainPart, ref cidParts);

            // Replace inline attachments including embedded messages in main message
            ReplaceInlineAttachments(messageBuilder, cidParts);

            // Put the message back
            string messageText = messageBuilder.ToString();

            //remove html,body tags if found  in the  html; these breaks the ext components layout.
            messageText = HtmlConversionHelper.RxHtml.Replace(messageText, "");

            //remove doctype  tags  if found  in the  html;  these  breaks  the  ext components layout.
            messageText = HtmlConversionHelper.RxDoctype.Replace(messageText, "");

            //remove any __VIEWSTATE  input  elements from the  html   
            messageText = HtmlConversionHelper.RxViewStateInput.Replace(messageText, "");

            // The sanitized HTML replaces the text only when unsafe code was found; otherwise the
            // original markup is kept.
            if (!AllowScripts)
            {
                HtmlSanitizerResults results = HtmlSanitizer.Sanitize(messageText, null, null);
                if (results.HadUnsafeCode)
                {
                    messageText = results.Html;
                    HasDangerousScripts = true;
                }
            }



            //remove img urls  from links
            if (!Global.CurrentUser.SecurityFlags.IsSystemAdmin)
            {
                // System administrators skip image blocking entirely. Any exception here is
                // swallowed, leaving whatever replacements had already run, and rendering
                // continues.
                try
                {
                    string from = Message.from;
                    string tempText = messageText;

                    // Images are blanked only when all three hold: the caller did not allow
                    // images, the sender is not whitelisted, and the user's BlockImages setting is
                    // on.
                    if (!AllowImages && !IsTrustedSender(from) && UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress).BlockImages)
                    {
                        // Each src or background URL becomes the app's s.gif path, while the
                        // surrounding quotes stay in place.
                        messageText = HtmlConversionHelper.RxImgSrc.Replace(messageText, WebPath.VirtualAppPath + "s.gif");
                        messageText = HtmlConversionHelper.RxBgImg.Replace(messageText, WebPath.VirtualAppPath + "s.gif");
                    }

                    // ImagesBlocked reflects only whether the replacements changed the text, so a
                    // message without images never sets it.
                    if (!AllowImages && messageText != tempText)
                        ImagesBlocked = true;
                }
                catch { }
            }



            // Change links to true anchor links and set target to _blank
            messageText = HtmlConversionHelper.RxLinkTarget.Replace(messageText, "$1$2");
            // Existing target attributes are stripped first, then target="_blank" is added to
            // every anchor not starting with href="#. For example, <a href="x" target="_self">
            // becomes <a href="x"> and then <a href="x" target="_blank">.
            messageText = HtmlConversionHelper.RxLink.Replace(messageText, "$1 target=\"_blank\"$2");

            //make sure url also are  made as links. this is  default functionality /but/ Smartmail is  overridng re-hightmlifying the message text overriding this
            // functionality so that the returned html is exactly same  as  recieved without  any extra tags
            try
            {
                // The lookbehinds skip URLs directly inside an a or img tag and require the start
                // of the text, > or whitespace before the URL.
                messageText = HtmlConversionHelper.RegexUrl.Replace(messageText, "<a target=\"_blank\" href=\"$1\">$1</a>");
            }
            catch (RegexMatchTimeoutException) { }
            messageText = HtmlConversionHelper.RegexUrl2.Replace(messageText, "<a target=\"_blank\" href=\"http://$1\">$1</a>");
            return messageText;
        }


        /// <summary>
        /// Replaces every cid: reference in the HTML with a download URL for the matching part.
        /// </summary>
        private void ReplaceInlineAttachments(StringBuilder sbHTML, Dictionary<string, MessagePartData> cidParts)
        {
            // Sort content id strings based on length, longest first, 
            List<string> cidKeys = new List<string>(cidParts.Keys);
            // Longest ids go first so a shorter id that prefixes a longer one cannot damage it.
            // For example, replacing cid:a1 before cid:a12 would turn cid:a12 into the a1 URL
            // followed by "2".
            cidKeys.Sort(new LengthSort());

            foreach (string key in cidKeys)
            {
                MessagePartData messagePart = cidParts[key];
                string filename = Encoder.DecodeHeaderString(messagePart.fileName);

                // Embedded rfc822 messages get an .eml suffix on the decoded name.
                if (messagePart.type.EqualsInvariant("message") && messagePart.subType.EqualsInvariant("rfc822"))
                    filename += ".eml";

                string url = "";
                // The three URL shapes match the three message sources used in GetRaw.
                if (IsMessageArchiveMessage)
                    url = string.Format("frmReadMail_Attachment.aspx?searchGuid={0}&messageIndex={1}&partid={2}&filename={3}", MessageArchiveSearchGuid, MessageArchiveMessageIndex, messagePart.partID, HttpUtility.UrlEncode(messagePart.fileName));
                else if (IsAttachedMessage)
                    url = string.Format("frmReadMail_Attachment.aspx?attached=true&attachfile={0}&partid={1}&filename={2}", AttachedMessageFilename, messagePart.partID, HttpUtility.UrlEncode(messagePart.fileName));
                else
                    url = string.Format("frmReadMail_Attachment.aspx?folder={0}&uid={1}&partid={2}&filename={3}&user={4}&mapped={5}", HttpUtility.UrlEncode(FolderName), MessageID, messagePart.partID, HttpUtility.UrlEncode(messagePart.fileName), HttpUtility.UrlEncode(ResourceOwnerUsername), IsShared);

                // StringBuilder.Replace rewrites every occurrence, so repeated references to one
                // image all resolve.
                sbHTML.Replace("cid:" + messagePart.contentIdStripped, url);
            }
        }


        #region ReplaceInlineAttachments

        /// <summary>
        /// Walks the part tree recursively and records only leaf parts that have a non-blank
        /// content id. When two leaves share an id, the later one wins.
        /// </summary>
        private void ReplaceInlineAttachments(MessagePartData part, ref Dictionary<string, MessagePartData> cidParts)
        {
            if ((part.MessageParts.Count > 0))
            {
                //Check each MessagePart of multipart messages
                foreach (MessagePartData messagePart in part.MessageParts)
                    ReplaceInlineAttachments(messagePart, ref cidParts);
            }
            else
            {
                //Single Message Part
                if ((part.contentIdStripped.Trim().Length > 0))
                    cidParts[part.contentIdStripped.Trim()] = part;
            }
        }

        #endregion

        #region Sorting
        public class LengthSort : IComparer<string>
        {
            public int Compare(string x, string y)
            {
                // A positive result puts the longer string first; strings of equal length compare
                // as equal and keep no defined order.
                return (y.Length - x.Length);
            }
        }
        #endregion

        /// <summary>
        /// Holds the regexes and the separator string, built once in the static constructor and
        /// shared by all instances.
        /// </summary>
        private static class HtmlConversionHelper
        {
            static HtmlConversionHelper()
            {
                // Lookarounds make the match only the quoted URL of a background attribute, so
                // replacement keeps the attribute and its quotes.
                RxBgImg = new Regex(@"(?<=<(?:[^>]*)?\s+background\=[\x27\x22])(?<Url>[^\x27\x22]*)(?=[\x27\x22])", RegexOptions.IgnoreCase | RegexOptions.Singleline | RegexOptions.IgnorePatternWhitespace | RegexOptions.CultureInvariant);
                // Matches the quoted src value after img; the greedy .* lets the match reach a src
                // later in the text.
                RxImgSrc = new Regex(@"(?<=img\s+(?:.*)?src\=[\x27\x22])(?<Url>[^\x27\x22]*)(?=[\x27\x22])", RegexOptions.IgnoreCase | RegexOptions.Singleline | RegexOptions.IgnorePatternWhitespace | RegexOptions.CultureInvariant);
                RegexUrl2 = new Regex(@"(?<=^|[>\s])(?<!<a\s[^>]*)(?<!<img\s[^>]*)(www\.[A-Za-z0-9.]*\." +
                                           @"(?:com|net|gov|org|uk|ca|in|il|it|de|br|edu|web)" +
                                           @"(?:/(?:(?:[A-Za-z0-9$_.+!*(),;/?{}:@&~=-])|%[A-Fa-f0-9]{2})*" +
                                           @"(?:\#[a-zA-Z0-9][a-zA-Z0-9$_.+!*(),;/?:@&~=%-]*)?[A-Za-z0-9$_+!*();/?:~-])?)",
                                           RegexOptions.IgnoreCase | RegexOptions.Singleline);
                // Matches scheme URLs with at least four characters after //; the 500 ms timeout
                // surfaces as RegexMatchTimeoutException, which both callers catch.
                RegexUrl = new Regex(@"(?<=^|[>\s])(?<!<a\s[^>]*)(?<!<img\s[^>]*)((?:https?|ftp|mailto):\/\/(?:[A-Za-z0-9$_.+!*,;/?:@&~='\-#]|%[A-Fa-f0-9]{2}){4,}(?:\#[a-zA-Z0-9][a-zA-Z0-9$_.+!*,;/?:@&~=%'\-#]*)?)",
                                       RegexOptions.IgnoreCase | RegexOptions.Singleline,
                                       TimeSpan.FromMilliseconds(500));
                RxLink = new Regex(@"(<a\s(?!href=""\#)[^>]*)(>)", RegexOptions.IgnoreCase | RegexOptions.Singleline | RegexOptions.IgnorePatternWhitespace | RegexOptions.CultureInvariant);
                // Group 1 is the tag up to the target attribute and group 2 the rest, so "$1$2"
                // drops an unquoted or quoted target value.
                RxLinkTarget = new Regex(@"(<[Aa][^>]*)(?:\s[Tt][Aa][Rr][Gg][Ee][Tt]=[^\s>]*)([^>]*>)", RegexOptions.Singleline);
                RxDoctype = new Regex("<!" + @"\s*" + "[Dd][Oo][Cc][Tt][Yy][Pp][Ee]" + "[^>]*" + @">", RegexOptions.Singleline);
                // Matches an input tag carrying id="__VIEWSTATE" in any letter case, so a mail
                // cannot inject view state into the page.
                RxViewStateInput = new Regex(
                    "<" + @"\s*" + "[Ii][Nn][Pp][Uu][Tt]" + @"\s*" + "[^>]*?" +
                    "[Ii][Dd]=\"" + "__" + "[Vv][Ii][Ee][Ww][Ss][Tt][Aa][Tt][Ee]" + "\"" + "[^>]*?" +
                    @">", RegexOptions.Singleline);
                // Removes opening and closing html, body, head, base and meta tags but keeps the
                // content between them.
                RxHtml = new Regex("<" +
                    @"[/\s]*" +
                    @"(?:[Hh][Tt][Mm][Ll]|[Bb][Oo][Dd][Yy]|[Hh][Ee][Aa][Dd]|[Bb][Aa][Ss][Ee]|[Mm][Ee][Tt][Aa])" +
                    @"[^>]*?" +
                    ">", RegexOptions.Singleline);
                // UTF-8 bytes of the line separator character U+2028
                Utf8NewLineStr1 = Encoding.UTF8.GetString(new byte[] { 0xe2, 0x80, 0xa8 });
            }

            /// <summary>
            /// Each property is set only in the static constructor.
            /// </summary>
            public static Regex RxHtml { get; private set; }
            public static Regex RxViewStateInput { get; private set; }
            public static Regex RxDoctype { get; private set; }
            public static Regex RxLinkTarget { get; private set; }
            public static Regex RxLink { get; private set; }
            public static Regex RegexUrl { get; private set; }
            public static Regex RegexUrl2 { get; private set; }
            public static Regex RxImgSrc { get; private set; }
            public static Regex RxBgImg { get; private set; }
            public static string Utf8NewLineStr1 { get; private set; }
        }
    }
}
