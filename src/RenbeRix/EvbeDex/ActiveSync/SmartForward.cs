/*
 * Forwards a stored message on behalf of a device. Execute loads the new message the device sent,
 * either from a file or from inline MIME written to a temp file under WBXML, and fetches the
 * original from the mail store. BuildText merges the bodies, CreateReply builds a fresh MIME
 * message, and Execute then adds either the whole original or its attachments, copies headers to
 * get recipients, flags the original as forwarded and sends. attachOriginalMessage is state that
 * Execute sets and CreateReply reads, so Execute must set it first. LoadAttachments walks the
 * original's part tree recursively, and AddAttachment stages each chosen part in a temp file
 * before adding it.
 */
using ZallaLio.Config;
using ZallaLio.Config.Messages;
using ZallaLio.Config.UserSettings;
using RenbeRix.HelperClasses;
using EvbeDex.Common.MIME;
using EvbeDex.Common.Text;
using EvbeDex.ZallaLio.Mime;
using EvbeDex.ZallaLio.Remoting;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using MimePart = EvbeDex.Common.MIME.MimePart;
using ZallaLio.RemoteInterface.DataClasses;
using RenbeRix.HelperClasses.Users;
using RemoteWrapper = RenbeRix.HelperClasses.RemoteWrapper;

namespace EvbeDex.ActiveSync
{
	#region Class SmartForward
	[CLSCompliant(false)]
    public class SmartForward : CommandBase
    {
        #region Member Variables

        public string AccountId;

        public string ClientId;

        /// <summary>
        /// Under WBXML the original's folder comes from FolderId, otherwise from CollectionId;
        /// AttachOriginalMessage always uses CollectionId.
        /// </summary>
        public string CollectionId;

        /// <summary>
        /// Path of the device's message; under WBXML Execute replaces it with a temp .eml file
        /// holding MIME.
        /// </summary>
        public string Filename;

        public string FolderId;

        /// <summary>
        /// UID of the original message in the store, read with uint.Parse, so a non-numeric value
        /// throws.
        /// </summary>
        public string ItemId;

        public string LongId;

        /// <summary>
        /// Set by the mere presence of the element in FromXml. When true, the original body is not
        /// appended for protocol versions above 5, and under WBXML the original's attachments are
        /// not loaded.
        /// </summary>
        public bool ReplaceMime;
        public bool SaveInSentItems;
        public string Source;
        public int Status;

        public string MIME;
        /// <summary>
        /// Set at the start of Execute from the forwardAs setting and read by CreateReply to choose
        /// a multipart/mixed layout, so it must be set before CreateReply runs.
        /// </summary>
        private bool attachOriginalMessage;
        #endregion

        #region constructor(s)
        #endregion

        #region Events

        #endregion
        #region Methods

        public override void Execute()
        {
            // MimeReader reads from a file, so the inline WBXML MIME is written as UTF-8 to a
            // uniquely named temp .eml and Filename points there.
            if (Handler.isWBXML)
            {
                byte[] b = System.Text.Encoding.UTF8.GetBytes(MIME);
                Filename = EvbeDex.Web.WebPath.PhysicalAppPath + "App_Data\\Temp\\" + Guid.NewGuid().ToString("n") + ".eml";
                using (BinaryWriter w = new BinaryWriter(new FileStream(Filename, FileMode.Create, FileAccess.Write)))
                {
                    w.Write(b, 0, b.Length);
                }
            }
            attachOriginalMessage = Handler.UserSettings.forwardAs.EqualsInvariant("attachment");
            string curEnc = EvbeDex.Common.Text.Encoder.GetEncoder(Handler.UserSettings.textEncoding).BodyName;
            bool isHtml = Handler.UserSettings.composeMethod == "html";
            string bodyHtml = null;
            string bodyText = null;
            MimeReader mr = new MimeReader(Filename);
            EvbeDex.ZallaLio.Mime.MimePart htmlPart = EmailOperations.GetHTMLPart(mr.MainPart);
            EvbeDex.ZallaLio.Mime.MimePart textPart = EmailOperations.GetPlainTextPart(mr.MainPart);
            List<EvbeDex.ZallaLio.Mime.MimePart> otherParts = EmailOperations.GetAttachmentParts(mr.MainPart);
            // Without a text or HTML body there is nothing to forward into, so the request ends
            // with HTTP 500 before anything is fetched, flagged or sent.
            if (textPart == null && htmlPart == null)
            {
                Handler.Context.Response.StatusCode = 500;
                return;
            }
            ActiveSyncFolder folder = null;
            if (Handler.isWBXML)
                folder = CommonOperations.GetFolder(FolderId, Handler.Device.Folders);
            else
                folder = CommonOperations.GetFolder(CollectionId, Handler.Device.Folders);
            MessageData md = GetEmail(ItemId, folder);
            // BuildText fills both body strings from the new message and appends the original
            // according to the user's forward style and the protocol version.
            BuildText(curEnc,ref bodyText, ref bodyHtml, mr, htmlPart, textPart, md);
            MimeMessageCreator mmc = CreateReply(bodyHtml, bodyText, isHtml, otherParts, mr);
            // Non-WBXML requests attach the whole original when forwarding as attachment, and
            // otherwise copy its attachments. WBXML requests copy them only when ReplaceMime is
            // false.
            if (!Handler.isWBXML)
            {
                if (attachOriginalMessage)
                    AttachOriginalMessage(mmc, md);
                else
                    LoadAttachments(mmc, md, folder.Path.Trim('\\'), false);
            }
            else if(!ReplaceMime)
                LoadAttachments(mmc, md, folder.Path.Trim('\\'), false);
            // CopyHeaders moves headers from the device's message onto the new one and returns the
            // recipient list.
            string[] recipients = EmailOperations.CopyHeaders(mr, mmc, Handler);
            var appendedHeaders = string.Format("Received: by {0} via HTTP;\r\n\t{1}", GlobalSettings.ServerSettings.hostName, Utility.GetRFC822Date());
            var mime = new StringBuilder();
            // Here only the All option prepends the Received line; formatting mmc renders the
            // message through its ToString.
            switch (GlobalSettings.SMTPSettings.recievedAppendOption)
            {
                case global::ZallaLio.Config.SMTP.AppendReceivedOption.All:
                    mime.AppendFormat("{0}\r\n{1}", appendedHeaders, mmc);
                    break;
                default:
                    mime.AppendFormat("{0}", mmc);
                    break;
            }

            // The original is marked forwarded and explicitly not replied.
            var mfud = new MessageFlagsUpdateData();
            mfud.IsReplied = MessageFlagUpdateType.False;
            mfud.IsForwarded = MessageFlagUpdateType.True;

            // Flags are stored before the send, so they are already updated if SendMessage then
            // throws.
            RemoteWrapper.StoreMessageFlags(Handler.User, Handler.User.EmailAddress, folder.Path.Trim('\\'), md.uid, mfud);

            RemoteWrapper.SendMessage(Handler.User, Handler.User.EmailAddress, recipients, mime.ToString(), SaveInSentItems);
        }

        /// <summary>
        /// Saves the original's full raw text to a temp .eml and adds it as a part named with the
        /// localized original-message string plus .eml, encoded for headers with the user's text
        /// encoding. Any exception from file I/O, uint.Parse or the store is swallowed, so the
        /// forward goes out without this attachment.
        /// </summary>
        protected void AttachOriginalMessage(EvbeDex.Common.MIME.MimeMessageCreator mmc, MessageData md)
        {
            ActiveSyncFolder folder = CommonOperations.GetFolder(CollectionId, Handler.Device.Folders);
            string file = EvbeDex.Web.WebPath.PhysicalAppPath + "App_Data\\Temp\\" + Guid.NewGuid().ToString("n") + ".eml";
            string disName = RenbeRix.HelperClasses.GlobalStrings.OriginalMessage + ".eml";
            try
            {
                using (StreamWriter sw = new StreamWriter(file, false))
                {
                    sw.Write(RemoteWrapper.GetFullMessageText(Handler.User, Handler.User.EmailAddress, folder.Path.Trim('\\'),
                                                              uint.Parse(ItemId)));
                }
                EncodedResult er = EvbeDex.Common.Text.Encoder.EncodeHeaderString(disName, Handler.UserSettings.textEncoding,
                                                                                       "Attachment:");
                MimePart mePart = new MimePart(file, er.text, string.Empty);
                mmc.Parts.Add(mePart);
            }
            catch (Exception)
            {
                //File error, skip this.
            }
        }


        protected void BuildText(string encoding, ref string bodyText, ref string bodyHtml, MimeReader mr, EvbeDex.ZallaLio.Mime.MimePart htmlPart,
                                 EvbeDex.ZallaLio.Mime.MimePart textPart, MessageData md)
        {
            string forwardMsgInfo;
            bool isHtml;

            // forwardMsgInfo is the original's text that gets appended below the new body; isHtml
            // reports which kind of text GetPlainText returned.
            forwardMsgInfo = md.GetPlainText(out isHtml, encoding);
            if (!isHtml)
            {
                forwardMsgInfo = EvbeDex.ZallaLio.MailStore.HtmlConverter.HtmlToPlainText(forwardMsgInfo);
            }

            // Bit sum: a text part adds 1 and an HTML part adds 2. With only HTML the sum is 2, so
            // bodyHtml is taken exactly and bodyText is derived from it; with both the sum is 3
            // and nothing is derived. Execute returns before a 0 can arrive; a 0 would leave both
            // bodies null.
            switch ((textPart == null ? 0 : 1) + (htmlPart == null ? 0 : 2))
            {
                case 1:
                    bodyText = mr.GetTextPartExact(textPart);
                    bodyHtml = EvbeDex.ZallaLio.MailStore.HtmlConverter.PlainTextToHtml(bodyText);
                    break;
                case 2:
                    bodyHtml = mr.GetTextPartExact(htmlPart);
                    bodyText = EvbeDex.ZallaLio.MailStore.HtmlConverter.HtmlToPlainText(bodyHtml);
                    break;
                case 3:
                    bodyText = mr.GetTextPartExact(textPart);
                    bodyHtml = mr.GetTextPartExact(htmlPart);
                    break;
            }

            // For protocol versions numbered 5 or less, the user's forwardAs setting decides what
            // is appended, and any value other than the three listed appends nothing. Appending to
            // a null body with += yields just the appended text.
            if ((int)Handler.GetVersion() <= 5)
            {
                switch (Handler.UserSettings.forwardAs.ToLowerInvariant())
                {
                    case "normal":
                        bodyText += forwardMsgInfo;
                        bodyHtml += EvbeDex.ZallaLio.MailStore.HtmlConverter.HtmlToEmbeddableHtml(md.GetHTML(encoding));
                        break;

                    case "plain":
                        bodyText += forwardMsgInfo;
                        bodyHtml += forwardMsgInfo.Replace("\r\n", "<br />");
                        break;

                    // Nothing is appended; non-WBXML requests get the original attached whole in
                    // Execute.
                    case "attachment":
                        break;
                }
            }
            else
            {
                // Newer versions ignore forwardAs for the body and append the original unless
                // ReplaceMime is set.
                if (!ReplaceMime)
                {
                    bodyText += forwardMsgInfo;
                    bodyHtml += EvbeDex.ZallaLio.MailStore.HtmlConverter.HtmlToEmbeddableHtml(md.GetHTML(encoding));
                }

            }
        }

        /// <summary>
        /// isHtml comes from the user's compose method, not from the device's message.
        /// </summary>
        protected MimeMessageCreator CreateReply(string bodyHtml, string bodyText, bool isHtml, List<EvbeDex.ZallaLio.Mime.MimePart> otherParts, MimeReader mr)
        {
            int encoding = Handler.UserSettings.textEncoding;
            MimeMessageCreator mmc;

            if (isHtml)
            {
                // HTML is always Base64, while the text part gets whatever MimeEncoder picks for
                // its content.
                MimePart hmp = new MimePart("text", "html", encoding, MIMETransferEncoding.Base64);
                hmp.Data = bodyHtml;
                MimePart tmp = new MimePart("text", "plain", encoding, MimeEncoder.GetBestEncoding(bodyText));
                tmp.Data = bodyText;
                // Any attachment, including the original to be attached later, forces
                // multipart/mixed, with the text and HTML pair nested as one part.
                if (otherParts.Count > 0 || attachOriginalMessage)
                {
                    mmc = new MimeMessageCreator("multipart", "mixed");
                    MimePart alternativePart = new MimePart();
                    alternativePart.Parts.Add(tmp);
                    alternativePart.Parts.Add(hmp);

                    mmc.Parts.Add(alternativePart);
                }
                else
                {
                    // Text comes first and HTML last, since MIME readers prefer the last
                    // alternative.
                    mmc = new MimeMessageCreator("multipart", "alternative");
                    mmc.Parts.Add(tmp);
                    mmc.Parts.Add(hmp);
                }
            }
            else
            {
                if (otherParts.Count > 0 || attachOriginalMessage)
                {
                    MimePart tmp = new MimePart("text", "plain", encoding, MimeEncoder.GetBestEncoding(bodyText));
                    tmp.Data = bodyText;
                    mmc = new MimeMessageCreator("multipart", "mixed");
                    mmc.Parts.Add(tmp);
                }
                else
                {
                    // With no HTML and no attachments, the message itself is a single text/plain
                    // body.
                    mmc = new MimeMessageCreator("text", "plain", encoding, MimeEncoder.GetBestEncoding(bodyText));
                    mmc.Data = bodyText;
                }
            }
            // Attachments from the device's own message are copied with their content type, every
            // header field in unfolded form, and the extracted data; 65001 is the UTF-8 code page.
            foreach (EvbeDex.ZallaLio.Mime.MimePart mp in otherParts)
            {
                MimePart fp = new MimePart(mp.Header.ContentType, mp.Header.ContentSubtype, 65001, MIMETransferEncoding.ThirtyTwoBitLinefeeds);
                foreach (EvbeDex.ZallaLio.Mime.MimeHeaderField mhf in mp.Header.Fields)
                {
                    fp.SetHeader(mhf.Name, mhf.UnfoldedValue);
                }
                fp.Data = mr.ExtractPart(mp);
                mmc.Parts.Add(fp);
            }
            return mmc;
        }

        /// <summary>
        /// Picks parts of the original either by a non-empty stripped content id (contentIdOnly) or
        /// by a disposition starting with "attachment"; Execute always passes false. The main part
        /// is checked first, then a multipart main part is walked from depth 0.
        /// </summary>
        public void LoadAttachments(MimeMessageCreator mmc, MessageData msg, string PassedFolder, bool contentIdOnly)
        {
            string Folder = PassedFolder;
            int attCount = 0;
            bool process = false;

            if (contentIdOnly)
            {
                if (msg.mainPart.contentIdStripped.HasValue())
                    process = true;
            }
            else
            {
                if (msg.mainPart.disposition.StartsWithInvariant("attachment"))
                    process = true;
            }

            if (process)
            {
                attCount++;
                AddAttachment(mmc, msg.uid, Folder, attCount, msg.mainPart);
            }


            if (msg.mainPart.type.ToLowerInvariant() == "multipart")
            {
                LoadAttachments(mmc, msg.mainPart, msg.uid, 0, PassedFolder, contentIdOnly);
            }
        }

        /// <summary>
        /// Recursion stops at depth 5, so parts nested more than five multipart levels below the
        /// main part are skipped. attCount restarts at 0 in each call, so unnamed attachments are
        /// numbered per level: two at one level get 1 and 2, and one inside a nested multipart gets
        /// 1 again.
        /// </summary>
        private void LoadAttachments(MimeMessageCreator mmc, MessagePartData messagePart, uint uid, int depth, string PassedFolder, bool contentIdOnly)
        {
            if (depth >= 5)
                return;

            string Folder = PassedFolder;
            int attCount = 0;
            bool process = false;

            foreach (MessagePartData md in messagePart.MessageParts)
            {
                process = false;
                if (contentIdOnly)
                {
                    if (md.contentIdStripped.HasValue())
                        process = true;
                }
                else
                {
                    if (md.disposition.StartsWithInvariant("attachment"))
                        process = true;
                }

                if (process)
                {
                    attCount++;
                    AddAttachment(mmc, uid, Folder, attCount, md);
                }

                // Recursion happens whether or not this part was picked, so a multipart part can
                // be both attached and searched.
                if (md.type.ToLowerInvariant() == "multipart")
                {
                    LoadAttachments(mmc, md, uid, depth + 1, PassedFolder, contentIdOnly);
                }
            }
        }

        /// <summary>
        /// Fetches the part's content from the store by partID. It names the part from the decoded
        /// file name, or from the numbered unnamed-attachment string when that is blank. The bytes
        /// go to a GUID-named .tmp file in the mail processing path, and a part backed by that file
        /// is added.
        /// </summary>
        public void AddAttachment(MimeMessageCreator mmc, uint uid, string folder, int attCount, MessagePartData part)
        {
            MessagePartData myPart = RemoteWrapper.GetMessagePart(Handler.User, Handler.User.EmailAddress, folder, uid, part.partID);

            string attachmentName = EvbeDex.Common.Text.Encoder.DecodeHeaderString(part.fileName);
            if (attachmentName.Trim().Length == 0)
                attachmentName = string.Format(RenbeRix.HelperClasses.GlobalStrings.UnnamedAttachment, attCount);
            string attachmentId = EvbeDex.Common.Text.Encoder.DecodeHeaderString(part.contentId);

            byte[] bytes = myPart.GetBytes();
            bool delWorked = false;
            string tempName = Path.Combine(ZallaLioPaths.MailProcessingPath, Guid.NewGuid().ToString("D") + ".tmp");
            try
            {
                using (FileStream bw = new FileStream(tempName, FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
                {
                    bw.Write(bytes, 0, bytes.Length);
                }
                // Set only after a complete write. If writing throws, the finally block deletes
                // the partial file, ignores any delete error and lets the exception propagate, so
                // no part is added.
                delWorked = true;
            }
            finally
            {
                // Ensure we close up anything
                if (!delWorked)
                {
                    try
                    {
                        File.Delete(tempName);
                    }
                    catch { }
                }
            }

            EncodedResult er = EvbeDex.Common.Text.Encoder.EncodeHeaderString(attachmentName, Handler.UserSettings.textEncoding,
                                                                                   "Attachment:");
            MimePart mePart = new MimePart(tempName, er.text, string.Empty);

            mmc.Parts.Add(mePart);
        }


        #endregion

        #region Properties
        /// <summary>
        /// Fetched from UserCache on each access; Execute reads it twice.
        /// </summary>
        private GlobalMailSettingsData GlobalSettings
        {
            get
            {
                return UserCache.GetGlobalMailSettings(Handler.User);
            }
        }
		#endregion

        public override void ExecuteAsyncResponse(PingResponse pr)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The id is read as a uint UID; non-numeric or out-of-range values throw FormatException
        /// or OverflowException.
        /// </summary>
        protected MessageData GetEmail(string guid, ActiveSyncFolder Folder)
        {
            return RemoteWrapper.GetMessage(Handler.User, Handler.User.EmailAddress, Folder.Path.Trim('\\'), uint.Parse(guid), false);
        }

        public override void ToXml(System.Xml.XmlTextWriter writer)
        {

        }

        public static SmartForward FromXml(System.Xml.XmlTextReader reader, string elementName)
        {
            SmartForward retval = new SmartForward();
            string elementValue = "";

            // Reads until the end tag named elementName, assigning each text node by the last
            // start tag seen. ReplaceMime has no text case, so only the element's presence sets
            // it. SaveInSentItems text goes through Boolean.Parse, which throws on anything but
            // true or false.
            while (reader.Read())
            {
                if (reader.NodeType == System.Xml.XmlNodeType.EndElement)
                {
                    if (reader.Name.EqualsInvariant(elementName))
                        break;
                }
                else if (reader.NodeType == System.Xml.XmlNodeType.Element)
                {
                    elementValue = reader.Name;
                    switch (elementValue.ToLowerInvariant())
                    {
                        case "saveinsentitems":
                            retval.SaveInSentItems = true;
                            break;
                        case "replacemime":
                            retval.ReplaceMime = true;
                            break;
                    }

                }
                else if (reader.NodeType == System.Xml.XmlNodeType.Text)
                {
                    switch (elementValue.ToLowerInvariant())
                    {
                        case "filename":
                            retval.Filename = reader.Value;
                            break;
                        case "collectionid":
                            retval.CollectionId = reader.Value;
                            break;
                        case "clientid":
                            retval.ClientId = reader.Value;
                            break;
                        case "source":
                            retval.Source = reader.Value;
                            break;
                        case "folderid":
                            retval.FolderId = reader.Value;
                            break;
                        case "itemid":
                            retval.ItemId = reader.Value;
                            break;
                        case "longid":
                            retval.LongId = reader.Value;
                            break;
                        case "accountid":
                            retval.AccountId = reader.Value;
                            break;
                        case "saveinsentitems":
                            retval.SaveInSentItems = Boolean.Parse(reader.Value);
                            break;
                        case "mime":
                            retval.MIME = reader.Value;
                            break;
                    }
                }
            }

            return retval;
        }
    }
	#endregion
}
