/*
 * Builds the pieces of a mail web client's read-message page. It walks a message's MIME part tree
 * to list or count attachments, and it expands winmail.dat (TNEF) parts into the files inside
 * them. It also renders address lists, view-switch links, contact buttons, the header area and the
 * reply/forward buttons. The three GetAttachmentList overloads filter parts the same way, but each
 * gets part bytes from a different source and fills a different download URL template: a mailbox
 * folder through RemoteWrapper, an attached message file on disk, or a message archive search.
 * Most methods read the current HttpContext request's query string, so they expect to run inside a
 * web request. GenerateHeader drives the flow, calling ParseAttachments (which calls CheckForAtts)
 * and GenerateAddressTooltip (which calls GenerateAddContactButton).
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using System.Web.UI;

using EvbeDex.Common.Text;
using EvbeDex.Web.Controls;
using ZallaLio.Config.Messages;

using EvbeDex.ZallaLio.Mime;
using EvbeDex.Common.XSS;
using EvbeDex.Web;
using System.IO;
using System.Web.Script.Serialization;
using EvbeDex.ZallaLio;
using RenbeRix.HelperClasses.Users;
using WebHelper = RenbeRix.HelperClasses.Sharing.WebHelper;

namespace RenbeRix.HelperClasses
{
    public class ReadMessageHelper
    {
        /// <summary>
        /// A plain serializable pair holding an address and a display name; its two public fields
        /// are its only members.
        /// </summary>
        [Serializable]
        public class EmailJsonData
        {
            public string Address;
            public string Name;
        }

        /// <summary>
        /// An HTML anchor template for a folder attachment. {0} is the URL-encoded folder, {1} the
        /// message uid, {2} the part id, {3} the URL-encoded file name, {4} the link text, {5} the
        /// resource owner user and {6} the mapped flag.
        /// </summary>
        private const string attString = @"<a class=""ReadMailLink"" target=""_self"" href=""frmReadMail_Attachment.aspx?folder={0}&uid={1}&partid={2}&filename={3}&user={5}&mapped={6}"">{4}</a>";
        /// <summary>
        /// The same anchor as attString, with winmaildat=true added so the download page knows the
        /// file lives inside a winmail.dat part.
        /// </summary>
        private const string winMailAttString = @"<a class=""ReadMailLink"" target=""_self"" href=""frmReadMail_Attachment.aspx?folder={0}&uid={1}&partid={2}&filename={3}&user={5}&mapped={6}&winmaildat=true"">{4}</a>";
        /// <summary>
        /// The bare URL form of attString, used for AttachmentInformation.Link. It has no {4}, so
        /// the unencoded file name that callers pass in that slot does not appear in the result.
        /// </summary>
        private const string attStringLink = @"frmReadMail_Attachment.aspx?folder={0}&uid={1}&partid={2}&filename={3}&user={5}&mapped={6}";
        private const string winMailAttStringLink = @"frmReadMail_Attachment.aspx?folder={0}&uid={1}&partid={2}&filename={3}&user={5}&mapped={6}&winmaildat=true";
        /// <summary>
        /// Download URL for a part of an attached message file: {0} part id, {1} URL-encoded file
        /// name, {2} the attached message's file name.
        /// </summary>
        private const string attachedAttStringLink = @"frmReadMail_Attachment.aspx?attached=true&partid={0}&filename={1}&attachfilename={2}";
        /// <summary>
        /// Message archive download URL keyed by search guid and message index instead of folder
        /// and uid; it carries no user or mapped values.
        /// </summary>
        private const string attStringLink_MessageArchive = @"frmReadMail_Attachment.aspx?searchGuid={0}&messageIndex={1}&partid={2}&filename={3}";
        private const string winMailAttStringLink_MessageArchive = @"frmReadMail_Attachment.aspx?searchGuid={0}&messageIndex={1}&partid={2}&filename={3}&winmaildat=true";
        /// <summary>
        /// The attached-message URL with winmaildat=true, filled by the attached-file overload for
        /// the files inside a winmail.dat.
        /// </summary>
        private const string winMailAttachedMessageLink = @"frmReadMail_Attachment.aspx?attached=true&partid={0}&filename={1}&attachfilename={2}&winmaildat=true";


        /// <summary>
        /// Recursively collects downloadable parts of a mailbox message into attachments, and the
        /// ids of ordinary attachment parts into partsWithAtt. Only leaf parts are examined;
        /// multipart containers just recurse into their children, in order.
        /// </summary>
        public static void GetAttachmentList(MessagePartData part, MessageData msg, string currentFolder, ref List<int> partsWithAtt, ref List<AttachmentInformation> attachments)
        {
            if (part.MessageParts.Count > 0)
            {
                foreach (MessagePartData subPart in part.MessageParts)
                    GetAttachmentList(subPart, msg, currentFolder, ref partsWithAtt, ref attachments);
            }
            else
            {
                // Leaf parts whose disposition starts with neither "attachment" nor "inline" are
                // body content, not attachments.
                if (!part.disposition.StartsWithInvariant("attachment") && !part.disposition.StartsWithInvariant("inline"))
                    return;

                // Inline text parts are displayed as message body, so they are skipped even though
                // they have an inline disposition.
                if (part.type.EqualsInvariant("text") && part.disposition.StartsWithInvariant("inline"))
                    return;

                // A winmail.dat part is not listed itself. Its bytes are fetched and parsed as
                // TNEF, and each valid file inside becomes its own entry. These entries are not
                // added to partsWithAtt.
                if (part.fileName.EqualsInvariant("winmail.dat"))
                {
                    // The part is fetched for the shared-resource owner, whose address is built
                    // from the owner's user name and the current user's domain.
                    MessagePartData winMailPart = RemoteWrapper.GetMessagePart(Global.CurrentUser, WebHelper.Current.ResourceOwnerUsername + "@" + Global.CurrentUser.domain, currentFolder, msg.uid, part.partID);
                    byte[] tnefData = winMailPart.GetBytes();
                    EvbeDex.Common.TNEF.TnefFile tnef = EvbeDex.Common.TNEF.TnefFile.ParseFromWinmailData(tnefData);

                    foreach (EvbeDex.Common.TNEF.TnefAttachment attachment in tnef.Attachments)
                    {
                        if (attachment.IsValid)
                        {
                            AttachmentInformation attachInfo = new AttachmentInformation();
                            // The link carries the winmail.dat part id plus the inner file's name,
                            // so the download page can find that file inside the TNEF data again.
                            attachInfo.Link = string.Format(winMailAttStringLink, HttpUtility.UrlEncode(currentFolder), msg.uid, part.partID, HttpUtility.UrlEncode(attachment.FileName), attachment.FileName, WebHelper.Current.ResourceOwnerUsername, WebHelper.Current.IsSharedResource);
                            attachInfo.Filename = attachment.FileName;
                            // Integer division by 1401, with a floor of 1 for any non-empty file.
                            // For example, 2802 bytes gives 2, and 500 bytes gives 0, which the
                            // next line raises to 1.
                            attachInfo.Size = attachment.Data.Length / 1401;
                            if (attachInfo.Size == 0 && attachment.Data.Length > 0)
                                attachInfo.Size = 1; // minimum size if not 0
                            attachments.Add(attachInfo);
                        }
                    }
                }

                // This is the exact complement of the winmail.dat check above, so each leaf part
                // takes exactly one of the two branches.
                if (!part.fileName.EqualsInvariant("winmail.dat"))
                {
                    // Decodes encoded words in the header file name. If nothing printable remains,
                    // the GlobalStrings.UnnamedAttachment template is filled with the part id
                    // instead.
                    string filename = EvbeDex.Common.Text.CommonTextConverter.FindAndDecodeWords(part.fileName);
                    if (filename.Trim().Length == 0)
                        filename = string.Format(GlobalStrings.UnnamedAttachment, part.partID);

                    // Embedded messages (message/rfc822) get an .eml extension unless they already
                    // have one, so the downloaded file opens as a message.
                    if (part.type.EqualsInvariant("message") && part.subType.EqualsInvariant("rfc822") && !filename.EndsWithInvariant(".eml"))
                        filename += ".eml";

                    AttachmentInformation attachInfo = new AttachmentInformation();
                    // Spooled messages get no download link; Link stays at its default, and the
                    // entry is still listed.
                    if (System.Web.HttpContext.Current.Request.QueryString["spoolmessage"].IsNullOrEmpty())
                        attachInfo.Link = string.Format(attStringLink, HttpUtility.UrlEncode(currentFolder), msg.uid, part.partID, HttpUtility.UrlEncode(filename), filename, WebHelper.Current.ResourceOwnerUsername, WebHelper.Current.IsSharedResource);

                    attachInfo.Filename = filename;
                    attachInfo.Size = (int)part.size / 1401;
                    if (attachInfo.Size == 0 && part.size > 0)
                        attachInfo.Size = 1; // minimum size if not 0
                    // The containing-message fields are copied from the current request. The
                    // attached and mapped flags go through Convert.ToBoolean, and messageid
                    // through Convert.ToUInt32.
                    if (System.Web.HttpContext.Current != null)
                    {
                        attachInfo.IsAttachedMessage = Convert.ToBoolean(System.Web.HttpContext.Current.Request["attached"]);
                        attachInfo.ContainingMessageFolder = currentFolder;
                        attachInfo.ContainingUser = System.Web.HttpContext.Current.Request["user"];
                        attachInfo.ContainingMessageID = Convert.ToUInt32(System.Web.HttpContext.Current.Request["messageid"]);
                        attachInfo.ContainingFolderMapped = Convert.ToBoolean(System.Web.HttpContext.Current.Request["mapped"]);
                        attachInfo.PartID = part.partID;
                    }
                    attachments.Add(attachInfo);
                    partsWithAtt.Add(part.partID);
                }
            }
        }

        /// <summary>
        /// Loads one MIME part, by id, from an attached message file under the mail processing
        /// folder, and maps its headers into a MessagePartData. The file name passes through
        /// GetMailProcessingFilePath, which throws if the name resolves outside that folder.
        /// </summary>
        public static MessagePartData GetAttachedMessagePart(int partId, string attachedMessageFilename)
        {
            string fullMessagePath = GetMailProcessingFilePath(attachedMessageFilename);
            EvbeDex.ZallaLio.Mime.MimeReader messageReader = new EvbeDex.ZallaLio.Mime.MimeReader(fullMessagePath);
            EvbeDex.ZallaLio.Mime.MimePart messagePart = messageReader.GetPart(partId);

            EvbeDex.ZallaLio.Mime.MimeHeaderField type = messagePart.Header["content-type"];
            // The variable named disposition holds content-transfer-encoding and fills
            // retval.encoding, while transfer holds content-disposition and fills disposition and
            // fileName.
            EvbeDex.ZallaLio.Mime.MimeHeaderField disposition = messagePart.Header["content-transfer-encoding"];
            EvbeDex.ZallaLio.Mime.MimeHeaderField transfer = messagePart.Header["content-disposition"];
            EvbeDex.ZallaLio.Mime.MimeHeaderField contentId = messagePart.Header["content-id"];

            MessagePartData retval = new MessagePartData();
            retval.type = messagePart.Header.ContentType;
            retval.subType = messagePart.Header.ContentSubtype;
            // Each header is optional. When one is absent, the fields it would fill keep their
            // defaults.
            if (type != null)
            {
                retval.boundary = type["boundary"];
                retval.charSet = type["charset"];
                retval.name = type["name"];
            }
            if (disposition != null)
                retval.encoding = disposition.PrimaryValue;
            if (transfer != null)
            {
                retval.disposition = transfer.PrimaryValue;
                retval.fileName = transfer["filename"];
            }
            if (contentId != null)
                retval.contentId = ((EvbeDex.ZallaLio.Mime.RFC2822HeaderField)contentId).Value;

            // The decoded content of the part goes into text; the winmail.dat branch of the
            // attached-file overload reads it back through GetBytes.
            retval.text = messageReader.ExtractPart(messagePart);
            return retval;
        }

        /// <summary>
        /// Same walk and filters as the folder overload, but for a message stored as a file in the
        /// mail processing folder. Part bytes come from GetAttachedMessagePart, and links use the
        /// attached=true templates.
        /// </summary>
        public static void GetAttachmentList(string attachedMessageFilename, MessagePartData part, MessageData msg, ref List<int> partsWithAtt, ref List<AttachmentInformation> attachments)
        {
            if (part.MessageParts.Count > 0)
            {
                foreach (MessagePartData subPart in part.MessageParts)
                    GetAttachmentList(attachedMessageFilename, subPart, msg, ref partsWithAtt, ref attachments);
            }
            else
            {
                if (!part.disposition.StartsWithInvariant("attachment") && !part.disposition.StartsWithInvariant("inline"))
                    return;

                if (part.type.EqualsInvariant("text") && part.disposition.StartsWithInvariant("inline"))
                    return;

                if (part.fileName.EqualsInvariant("winmail.dat"))
                {
                    // The TNEF data is read from the attached message file on disk, not from the
                    // mail server.
                    MessagePartData winMailPart = GetAttachedMessagePart(part.partID, attachedMessageFilename);
                    byte[] tnefData = winMailPart.GetBytes();
                    EvbeDex.Common.TNEF.TnefFile tnef = EvbeDex.Common.TNEF.TnefFile.ParseFromWinmailData(tnefData);
                    foreach (EvbeDex.Common.TNEF.TnefAttachment attachment in tnef.Attachments)
                    {
                        if (attachment.IsValid)
                        {
                            AttachmentInformation attachInfo = new AttachmentInformation();
                            // This link carries the winmail.dat part id and the inner
                            // attachment's name. The message file name goes in the
                            // attachfilename slot.
                            attachInfo.Link = string.Format(winMailAttachedMessageLink, part.partID, HttpUtility.UrlEncode(attachment.FileName), attachedMessageFilename);
                            attachInfo.Filename = attachment.FileName;
                            attachInfo.Size = attachment.Data.Length / 1401;
                            if (attachInfo.Size == 0 && attachment.Data.Length > 0)
                                attachInfo.Size = 1; // minimum size if not 0
                            attachments.Add(attachInfo);
                        }
                    }
                }

                if (!part.fileName.EqualsInvariant("winmail.dat"))
                {
                    string filename = EvbeDex.Common.Text.CommonTextConverter.FindAndDecodeWords(part.fileName);
                    if (filename.Trim().Length == 0)
                        filename = string.Format(GlobalStrings.UnnamedAttachment, part.partID);

                    if (part.type.EqualsInvariant("message") && part.subType.EqualsInvariant("rfc822") && !filename.EndsWithInvariant(".eml"))
                        filename += ".eml";

                    AttachmentInformation attachInfo = new AttachmentInformation();

                    // As in the folder overload, spooled messages get no link. Every entry here is
                    // flagged IsAttachedMessage without reading the request.
                    if (System.Web.HttpContext.Current.Request.QueryString["spoolmessage"].IsNullOrEmpty())
                        attachInfo.Link = string.Format(attachedAttStringLink, part.partID, HttpUtility.UrlEncode(filename), attachedMessageFilename);

                    attachInfo.Filename = filename;
                    attachInfo.IsAttachedMessage = true;
                    // The (int) cast applies to part.size before the division, so a size too large
                    // for an int would overflow before being divided by 1401.
                    attachInfo.Size = (int)part.size / 1401;
                    if (attachInfo.Size == 0 && part.size > 0)
                        attachInfo.Size = 1; // minimum size if not 0

                    attachments.Add(attachInfo);
                    partsWithAtt.Add(part.partID);
                }
            }
        }

        /// <summary>
        /// Message archive variant of the walk. Parts are fetched by search guid and message index,
        /// and links use the archive templates.
        /// </summary>
        public static void GetAttachmentList(MessagePartData part, string searchGuid, int messageIndex, ref List<int> partsWithAtt, ref List<AttachmentInformation> attachments)
        {
            if (part.MessageParts.Count > 0)
            {
                foreach (MessagePartData subPart in part.MessageParts)
                    GetAttachmentList(subPart, searchGuid, messageIndex, ref partsWithAtt, ref attachments);
            }
            else
            {
                if (!part.disposition.StartsWithInvariant("attachment") && !part.disposition.StartsWithInvariant("inline"))
                    return;

                if (part.type.EqualsInvariant("text") && part.disposition.StartsWithInvariant("inline"))
                    return;

                if (part.fileName.EqualsInvariant("winmail.dat"))
                {
                    // The winmail.dat bytes come from the archive search result rather than a
                    // mailbox folder.
                    MessagePartData winMailPart = RemoteWrapper.GetMessageArchiveMessagePart(Global.CurrentUser, searchGuid, messageIndex, part.partID);
                    byte[] tnefData = winMailPart.GetBytes();
                    EvbeDex.Common.TNEF.TnefFile tnef = EvbeDex.Common.TNEF.TnefFile.ParseFromWinmailData(tnefData);

                    foreach (EvbeDex.Common.TNEF.TnefAttachment attachment in tnef.Attachments)
                    {
                        if (attachment.IsValid)
                        {
                            AttachmentInformation attachInfo = new AttachmentInformation();
                            // The archive winmail template uses only {0} to {3}, so the fifth
                            // argument is not used in the result.
                            attachInfo.Link = string.Format(winMailAttStringLink_MessageArchive, searchGuid, messageIndex, part.partID, HttpUtility.UrlEncode(attachment.FileName), attachment.FileName);
                            attachInfo.Filename = attachment.FileName;
                            attachInfo.Size = attachment.Data.Length / 1401;
                            if (attachInfo.Size == 0 && attachment.Data.Length > 0)
                                attachInfo.Size = 1; // minimum size if not 0
                            attachments.Add(attachInfo);
                        }
                    }
                }

                if (!part.fileName.EqualsInvariant("winmail.dat"))
                {
                    string filename = EvbeDex.Common.Text.CommonTextConverter.FindAndDecodeWords(part.fileName);
                    if (filename.Trim().Length == 0)
                        filename = string.Format(GlobalStrings.UnnamedAttachment, part.partID);

                    if (part.type.EqualsInvariant("message") && part.subType.EqualsInvariant("rfc822") && !filename.EndsWithInvariant(".eml"))
                        filename += ".eml";

                    AttachmentInformation attachInfo = new AttachmentInformation();
                    // Spooled messages again get no link; the entry is still added with its name
                    // and size.
                    if (System.Web.HttpContext.Current.Request.QueryString["spoolmessage"].IsNullOrEmpty())
                        attachInfo.Link = string.Format(attStringLink_MessageArchive, searchGuid, messageIndex, part.partID, HttpUtility.UrlEncode(filename), filename);
                    attachInfo.Filename = filename;
                    attachInfo.Size = (int)part.size / 1401;
                    if (attachInfo.Size == 0 && part.size > 0)
                        attachInfo.Size = 1; // minimum size if not 0
                    attachments.Add(attachInfo);
                    partsWithAtt.Add(part.partID);
                }
            }
        }

        /// <summary>
        /// Counts attachments and totals their sizes using the same filters as GetAttachmentList,
        /// without building any entries. It recurses through container parts and adds to the
        /// caller's counters.
        /// </summary>
        public static void CheckForAtts(MessagePartData part, MessageData msg, string currentFolder, ref int attachmentCount, ref int size)
        {
            if (part.MessageParts.Count > 0)
            {
                foreach (MessagePartData subPart in part.MessageParts)
                    CheckForAtts(subPart, msg, currentFolder, ref attachmentCount, ref size);
            }
            else
            {
                if (!part.disposition.StartsWithInvariant("attachment") && !part.disposition.StartsWithInvariant("inline"))
                    return;

                if (part.type.EqualsInvariant("text") && part.disposition.StartsWithInvariant("inline"))
                    return;

                if (part.fileName.EqualsInvariant("winmail.dat"))
                {
                    // Any failure while fetching or parsing a winmail.dat part is swallowed. That
                    // part then adds nothing to either counter, and the walk continues.
                    try
                    {
                        MessagePartData winMailPart = RemoteWrapper.GetMessagePart(Global.CurrentUser, WebHelper.Current.ResourceOwnerUsername + "@" + Global.CurrentUser.domain, currentFolder, msg.uid, part.partID);
                        byte[] tnefData = winMailPart.GetBytes();
                        EvbeDex.Common.TNEF.TnefFile tnef = EvbeDex.Common.TNEF.TnefFile.ParseFromWinmailData(tnefData);

                        foreach (EvbeDex.Common.TNEF.TnefAttachment attachment in tnef.Attachments)
                        {
                            if (attachment.IsValid)
                            {
                                // Unlike the list builders, sizes here get no minimum of 1. Each
                                // item's integer quotient is summed separately, so two 700-byte
                                // files add 0.
                                size += attachment.Data.Length / 1401;
                                attachmentCount++;
                            }
                        }
                    }
                    catch { }
                }
                else
                {
                    size += (int)part.size / 1401;
                    attachmentCount++;
                }
            }
        }

        /// <summary>
        /// Renders a comma-separated list of address spans, each carrying an HTML popup with the
        /// full address and an add or edit contact button. It shows at most ten addresses and then
        /// a "view all" link. Returns a no-from placeholder when the list yields no addresses.
        /// </summary>
        public static string GenerateAddressTooltip(string addressList, int zIndex, string type)
        {
            EmailAddress[] emailAddresses = EvbeDex.Common.Text.EmailParser.GetEmailAddressesFromString(addressList);
            StringBuilder retVal = new StringBuilder();
            bool first = true;
            int count = 0;
            bool hideExtraAddresses = false;
            foreach (EmailAddress address in emailAddresses)
            {
               // The popup HTML is built before the limit check, so it is also built for the
               // eleventh address, which is then dropped.
               string altTxt = string.Format(@"<div class='ClickableItemHeader'>{0}</div>{1}", 
                   HttpUtility.HtmlEncode(address.Format), 
                   GenerateAddContactButton(address));
                // count goes 0 to 9 for the first ten addresses. The eleventh sees 10 > 9 and
                // stops the loop. For example, 12 addresses show 10 spans plus a link reading
                // ViewAll formatted with 12.
                if (count++ > 9)
                {
                    hideExtraAddresses = true;
                    break;
                }
                if (!first)
                    retVal.Append(", ");
                // The friendly name is sanitized for HTML, and the popup markup is sanitized for
                // use inside the popupText attribute.
                retVal.AppendFormat(@"<span class=""PreviewPopup"" popupText=""{1}"">{0}</span>", XSSHelper.SanitizeForHtml(address.FriendlyIfPossible), XSSHelper.SanitizeForAttribute(altTxt));
                first = false;
            }

            // The link calls ShowMoreAddresses with the type argument (for example "to"), so the
            // client script can tell which header to expand.
            if (hideExtraAddresses)
                retVal.AppendFormat(@", <span class='PreviewMoreEmails'><a href=""#"" onclick='ShowMoreAddresses(""{1}"");'>{0}</a></span>", string.Format(GlobalStrings.ViewAll, emailAddresses.Length), type);

            if (retVal.Length > 0)
                return retVal.ToString();

            return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@NoFromAddressBracket");
        }

        /// <summary>
        /// Builds the row of view switches. The current view appears in bold, and every other view
        /// is a postback link whose argument is "view=" plus its key. Entries are separated by " |
        /// ".
        /// </summary>
        public static string CreateViewTypes(Control postBackControl, string ViewType, Page page, bool SpoolMessage, int hasAttachments, int size)
        {
            StringBuilder sb = new StringBuilder();

            Dictionary<string, string> options = new Dictionary<string, string>();
            options.Add("html", GlobalStrings.HTML);
            options.Add("plain", GlobalStrings.PlainText);
            options.Add("header", GlobalStrings.Header);
            // Raw content is not offered for spooled messages, and the attachments view appears
            // only when the count is above zero.
            if (!SpoolMessage)
                options.Add("raw", GlobalStrings.RawContent);
            if (hasAttachments > 0)
                options.Add("attachments", string.Format(GlobalStrings.AttachmentsView, hasAttachments, size));

            string delim = "";
            foreach (string key in options.Keys)
            {
                // The view type match ignores case, so "HTML" and "html" both select the html
                // entry.
                if (string.Compare(key, ViewType, true, System.Globalization.CultureInfo.InvariantCulture) == 0)
                    sb.AppendFormat(@"{0}<b>{1}</b>", delim, options[key]);
                else
                    sb.AppendFormat(@"{0}<a target=_self class=""ReadMailLink"" href=""{2}"">{1}</a>", 
                        delim,      
                        options[key], 
                        page.ClientScript.GetPostBackClientHyperlink(postBackControl, "view=" + key));
                delim = " | ";
            }
            return sb.ToString();
        }


        /// <summary>
        /// Returns an Edit Contact link when the address is already in the current user's address
        /// book, and an Add Contact link prefilled with the email and display name otherwise. Both
        /// open frmContact in a popup window. Spooled or archived messages, and addresses without
        /// an email, get an empty string.
        /// </summary>
        public static string GenerateAddContactButton(EmailAddress address)
        {
            bool spoolMessage = (HttpContext.Current.Request.QueryString["spoolmessage"] ?? "").HasValue();
            bool messageArchive = (HttpContext.Current.Request.QueryString["MessageArchiveSearchGuid"] ?? "").HasValue();
            if (spoolMessage || messageArchive)
                return "";

            string email = address.Address;
            string displayName = address.FriendlyIfPossible;
            if (string.IsNullOrEmpty(email))
                return "";

            // Loads the whole address book of the signed-in user, not the resource owner, to look
            // up the email.
            RenbeRix.HelperClasses.Contacts.AddressBook ab = RenbeRix.HelperClasses.Contacts.AddressBook.LoadUserAddressBook(Global.CurrentUser.EmailAddress);
            string uid = ab.GetUIDFromEmail(email);
            string url;
            string addButtonTxt;
            if (!string.IsNullOrEmpty(uid))
            {
                url = string.Format("{1}Main/frmContact.aspx?guid={0}&inpopup=true", uid, WebPath.VirtualAppPath);
                addButtonTxt = GlobalStrings.EditContact;
                return string.Format(@"<a class=""AddContact"" href=""#"" onclick=""SpawnHyperWindow('{0}', 500, 300);"">{1}</a>", url, addButtonTxt);
            }
            else
            {
                // The email and display name are sanitized for script because the URL ends up
                // inside a single-quoted JavaScript string in the onclick.
                url = string.Format("{2}Main/frmContact.aspx?email={0}&displ={1}&nc=true&inpopup=true", XSSHelper.SanitizeForScript(email), XSSHelper.SanitizeForScript(displayName), WebPath.VirtualAppPath);
                addButtonTxt = GlobalStrings.AddContact;
                return string.Format(@"<a class=""AddContact"" href=""#"" onclick=""SpawnHyperWindow('{0}', 500, 300);"">{1}</a>", url, addButtonTxt);
            }
        }



        /// <summary>
        /// Counts a message's attachments through CheckForAtts. For spooled messages it leaves
        /// attCount at 0, and the size total is discarded.
        /// </summary>
        public static void ParseAttachments(MessageData Message, string FolderName, out int attCount)
        {
            bool spoolMessage = HttpContext.Current.Request.QueryString["spoolmessage"].HasValue();
            attCount = 0;
            int size = 0;
            if (!spoolMessage)
                CheckForAtts(Message.mainPart, Message, FolderName, ref attCount, ref size);
        }

        /// <summary>
        /// Fills the InnerPreview master page with subject, date, status icons and address lines,
        /// then sets the URLs or click scripts of the reply, reply-all, forward and edit buttons.
        /// It does nothing to the master when the page uses another master type.
        /// </summary>
        public static void GenerateHeader(CustomPage page, MessageData Message, RenbeRix.UserControls.MessageContents MessageContents, ButtonBarIcon btnReply, ButtonBarIcon btnReplyAll, ButtonBarIcon btnForward, ButtonBarIcon btnEdit, string FolderName, uint MessageID, string ResourceOwnerUsername, bool IsShared, string ViewType, string rowNumber, bool SpoolMessage, bool preview)
        {
            // zIndex starts at 60 and goes down by one for each address header that is present,
            // e.g. 60 for From and 59 for To.
            int zIndex = 60;

            EvbeDex.MasterPages.V5.InnerPreview theMaster = ((Page)page).Master as EvbeDex.MasterPages.V5.InnerPreview;
            if (theMaster != null)
            {
                DateTime d1 = Message.internalDate;

                theMaster.PrimaryText = XSSHelper.SanitizeForHtml(Message.subject.HasValue() ? Message.subject : GlobalStrings.NoSubject);

                // The date line and icons are added only when the message has an internal date
                // set.
                if (d1 != DateTime.MinValue)
                {
                    try
                    {
                        StringBuilder secondaryTxt = new StringBuilder();
                        // The date is converted to UTC and then to the user's local time, and
                        // shown as day name, short date and short time.
                        secondaryTxt.Append(HttpUtility.HtmlEncode(string.Format("{0:ddd} {0:d}   {0:t}", UserInformation.ConvertUtcToLocal(d1.ToUniversalTime()))));

                        int attachmentCount;
                        ParseAttachments(Message, FolderName, out attachmentCount);

                        if (attachmentCount > 0)
                        {
                            secondaryTxt.AppendFormat("<span class='msginfo attachment' title=\"{0}\"></span>", 
                                GlobalStrings.HasAttachments);
                        }

                        if (!string.IsNullOrEmpty(Message.importance) && Message.importance.EqualsInvariant("High"))
                        {
                            secondaryTxt.AppendFormat("<span class=\"msginfo important\" title=\"{0}\"></span>", 
                                GlobalStrings.ImportantNoExclamation);
                        }

                        string format = "<span class=\"msginfo {0}\" title=\"{1}\"></span>";
                        // Replied takes priority, so a message that is both replied and forwarded
                        // shows only the replied icon.
                        if (Message.isReplied)
                        {
                            secondaryTxt.AppendFormat(format, "replied", GlobalStrings.Replied);
                        }
                        else if (Message.isForwarded)
                        {
                            secondaryTxt.AppendFormat(format, "forward", GlobalStrings.Forwarded);
                        }
                        theMaster.SecondaryText.Add(secondaryTxt.ToString());
                    }
                    catch
                    {
                        
                    }
                }

                if (Message.from.Length > 0)
                    theMaster.LabeledText[GlobalStrings.From] = GenerateAddressTooltip(Message.from, zIndex--, "from");

                if (Message.to.Length > 0)
                    theMaster.LabeledText[GlobalStrings.To] = GenerateAddressTooltip(Message.to, zIndex--, "to");

                if (Message.cc.Length > 0)
                    theMaster.LabeledText[GlobalStrings.CC] = GenerateAddressTooltip(Message.cc, zIndex--, "cc");

                if (Message.bcc.Length > 0)
                    theMaster.LabeledText[GlobalStrings.BCC] = GenerateAddressTooltip(Message.bcc, zIndex--, "bcc");
            }

            UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);
            // The source marker goes into the compose URL as a parameter named fromReadMessage or
            // fromPreview, set to true.
            string fromType = "fromReadMessage";
            if (preview)
                fromType = "fromPreview";

            // Only btnReply is null-checked. When it is given, btnReplyAll and btnForward must
            // also be non-null, while btnEdit stays optional.
            if (btnReply != null)
            {
                btnReply.NavigateURL = string.Format(@"{0}Main/frmCompose.aspx?action=reply&folder={1}&uid={2}&user={3}&mapped={4}&{6}=true&rowNumber={5}", WebPath.VirtualAppPath, HttpUtility.UrlEncode(FolderName), MessageID, HttpUtility.UrlEncode(ResourceOwnerUsername), IsShared, rowNumber, fromType);
                btnReplyAll.NavigateURL = string.Format(@"{0}Main/frmCompose.aspx?action=replytoall&folder={1}&uid={2}&user={3}&mapped={4}&{6}=true&rowNumber={5}", WebPath.VirtualAppPath, HttpUtility.UrlEncode(FolderName), MessageID, HttpUtility.UrlEncode(ResourceOwnerUsername), IsShared, rowNumber, fromType);
                btnForward.NavigateURL = string.Format(@"{0}Main/frmCompose.aspx?action=forward&folder={1}&uid={2}&user={3}&mapped={4}&{6}=true&rowNumber={5}", WebPath.VirtualAppPath, HttpUtility.UrlEncode(FolderName), MessageID, HttpUtility.UrlEncode(ResourceOwnerUsername), IsShared, rowNumber, fromType);
                if (btnEdit != null)
                    btnEdit.NavigateURL = string.Format(@"{0}Main/frmCompose.aspx?folder={1}&messageid={2}&isdraft=true&user={3}&mapped={4}&{6}=true&rowNumber={5}", WebPath.VirtualAppPath, HttpUtility.UrlEncode(FolderName), MessageID, HttpUtility.UrlEncode(ResourceOwnerUsername), IsShared, rowNumber, fromType);

                // In a read-message popup, the buttons keep plain navigation with popup=true
                // appended.
                if (fromType == "fromReadMessage" && HttpContext.Current.Request.QueryString["popup"] != null && HttpContext.Current.Request.QueryString["popup"].ToLowerInvariant() == "true")
                {
                    btnReply.NavigateURL += "&popup=true";
                    btnReplyAll.NavigateURL += "&popup=true";
                    btnForward.NavigateURL += "&popup=true";
                    if (btnEdit != null)
                        btnEdit.NavigateURL += "&popup=true";
                }
                else
                {
                    // Otherwise each URL is moved into an OpenNewMessage call that opens an 800 by
                    // 600 window. NavigateURL is then cleared below so the button runs the script
                    // instead of navigating; the clearing must come after the script is built from
                    // the URL.
                    btnReply.ClientSideScriptOnClick = "OpenNewMessage('" + XSSHelper.SanitizeForScript(btnReply.NavigateURL) + "', 800, 600)";
                    btnReplyAll.ClientSideScriptOnClick = "OpenNewMessage('" + XSSHelper.SanitizeForScript(btnReplyAll.NavigateURL) + "', 800, 600)";
                    btnForward.ClientSideScriptOnClick = "OpenNewMessage('" + XSSHelper.SanitizeForScript(btnForward.NavigateURL) + "', 800, 600)";
                    if (btnEdit != null)
                        btnEdit.ClientSideScriptOnClick = "OpenNewMessage('" + XSSHelper.SanitizeForScript(btnEdit.NavigateURL) + "', 800, 600)";

                    btnReply.NavigateURL = "";
                    btnReplyAll.NavigateURL = "";
                    btnForward.NavigateURL = "";
                    if (btnEdit != null)
                        btnEdit.NavigateURL = "";
                }
            }
        }

        /// <summary>
        /// Resolves a file name against the mail processing folder, using the working directory "."
        /// when that path is empty. It throws ArgumentException when the resolved path falls
        /// outside that folder.
        /// </summary>
        private static string GetMailProcessingFilePath(string fileName)
        {
            string basePath = Path.GetFullPath(string.IsNullOrEmpty(ZallaLioPaths.MailProcessingPath) ? "." : ZallaLioPaths.MailProcessingPath);
            string fullPath = Path.GetFullPath(Path.Combine(basePath, fileName));
            // The prefix always ends in a separator, so a sibling folder whose name starts with
            // the base name does not pass the check.
            string prefix = basePath.EndsWith(Path.DirectorySeparatorChar.ToString()) ? basePath : basePath + Path.DirectorySeparatorChar;
            // GetFullPath has already collapsed ".." segments, so a name like "..\x.eml" resolves
            // above the base and fails this case-insensitive prefix test.
            if (!fullPath.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                throw new ArgumentException("The file name must refer to a file inside the mail processing folder.", "fileName");
            return fullPath;
        }

        /// <summary>
        /// Looks up a global resource string by key, the same lookup GenerateAddressTooltip uses
        /// for its no-address placeholder.
        /// </summary>
        private static string GlobalString(string key)
        {
            return EvbeDex.Common.ResourceManager.GetGlobalResourceString(key);
        }
    }
}
