/*
 * Exposes one mail folder to ActiveSync by turning the message list from RemoteWrapper into sync
 * items keyed by message UID, and by answering the base class's requests for added, soft-deleted,
 * changed and deleted items. The EmailMessages property fetches and caches the message list and,
 * as a side effect, sets lastFilteredId, which FilterAndGetSoftDeletedItems then reads. For each
 * item sent to the client, FillApplicationData builds either a short read/flag update or the full
 * email fields, with a meeting request, attachments and a body shaped by the protocol version,
 * device name and body preferences. UpdateItem and DeleteItem send client changes back to the
 * store by UID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using EvbeDex.Web;
using EvbeDex.Standards.Calendaring;
using ZallaLio.Config.Messages;
using EvbeDex.Common.Text;
using RenbeRix.HelperClasses;
using HtmlConverter = EvbeDex.ZallaLio.MailStore.HtmlConverter;

namespace EvbeDex.ActiveSync
{
    public class SyncEmail : SyncBase
    {
        /// <summary>
        /// Boundary UID filled in by the message fetch; it stays uint.MaxValue until EmailMessages
        /// has been read once.
        /// </summary>
        private uint lastFilteredId = uint.MaxValue;

        public SyncEmail(ActiveSyncFolder folder) : base(folder)
        {
        }

        /// <summary>
        /// Filled on first access and kept for the life of this instance, so the remote fetch runs
        /// at most once per SyncEmail.
        /// </summary>
        private List<EmailMessageInfo> _emailCache = null;
        private List<EmailMessageInfo> EmailMessages
        {
            get
            { 
                if (_emailCache == null)
                    _emailCache = RemoteWrapper.GetEmailMessagesForActiveSync(Handler.User, Handler.User.EmailAddress, Folder, Options.FilterType, out lastFilteredId);
                return _emailCache;
            }
        }

        /// <summary>
        /// Returns every mapped item whose numeric UID is below lastFilteredId, keyed by server id;
        /// for example, with lastFilteredId 500, mapped UIDs 120 and 640 yield only 120.
        /// smSyncItems is neither read nor changed.
        /// </summary>
        protected override Dictionary<string, SyncMetaItem> FilterAndGetSoftDeletedItems(ref Dictionary<string, SyncMetaItem> smSyncItems, Dictionary<string, SyncMetaItem> mappedItems)
        {
            Dictionary<string, SyncMetaItem> retVal = new Dictionary<string, SyncMetaItem>();
            foreach (SyncMetaItem item in mappedItems.Values)
            {
                // uint.Parse throws on a non-numeric itemGuid, and that exception is not caught
                // here.
                if (uint.Parse(item.itemGuid) < lastFilteredId)
                    retVal[item.serverId] = item;
            }
            return retVal;
        }

        /// <summary>
        /// An item counts as added when its UID matches no mapped itemGuid; the match ignores case.
        /// Each added item gets its UID as its serverId, so server ids for mail are the UIDs
        /// themselves.
        /// </summary>
        protected override List<SyncMetaItem> GetAddedItems(Dictionary<string, SyncMetaItem> smSyncItems, Dictionary<string, SyncMetaItem> mappedItems)
        {
            List<SyncMetaItem> addedItems = new List<SyncMetaItem>();
            HashSet<string> existingMappings = new HashSet<string>(mappedItems.Values.Select<SyncMetaItem, string>(p => p.itemGuid), StringComparer.OrdinalIgnoreCase);
            foreach (SyncMetaItem smSyncItem in smSyncItems.Values.Where(item => !existingMappings.Contains(item.itemGuid)))
            {
                smSyncItem.serverId = smSyncItem.itemGuid;
                addedItems.Add(smSyncItem);
            }
            return addedItems;
        }

        protected override Dictionary<string, SyncMetaItem> GetSMSyncItems()
        {
            Dictionary<string, SyncMetaItem> retVal = new Dictionary<string, SyncMetaItem>();
            // Keyed by UID text, so a repeated UID keeps only the last message. The message flags
            // go into lastUpdateUtc and act as the change marker that UpdateItem adjusts.
            foreach (EmailMessageInfo msg in EmailMessages)
                retVal[msg.UID.ToString()] = new SyncMetaItem { itemGuid = msg.UID.ToString(), lastUpdateUtc = msg.Flags, collectionId = Folder.ServerId };
            return retVal;
        }

        public override byte[] GetItemBytes(string serverId)
        {
            // Leading and trailing backslashes are trimmed from the folder path before the remote
            // call, as every remote call in this class does; serverId must parse as a uint.
            return Encoding.UTF8.GetBytes(RemoteWrapper.GetFullMessageText(Handler.User, Handler.User.EmailAddress, Folder.Path.Trim(new char[] { '\\' }), uint.Parse(serverId)));
        }

        private static MessageData GetEmail(string guid, VersionHandlerBase Handler, ActiveSyncFolder Folder)
        {
            return RemoteWrapper.GetMessage(Handler.User, Handler.User.EmailAddress, Folder.Path.Trim(new char[] { '\\' }), uint.Parse(guid), false);
        }

        /// <summary>
        /// Returns the first parsed address in its friendly form, or the raw input when nothing
        /// parses, so a list of several recipients shows only the first.
        /// </summary>
        public static string GetFriendlyEmail(string address)
        {
            EmailAddress[] addys = EmailParser.GetEmailAddressesFromString(address);
            if (addys.Length == 0) return address;
            return addys[0].FriendlyIfPossible;
        }

        public override SyncApplicationData GetApplicationData(SyncMetaItem item, bool isUpdate, bool isFetch)
        {
            SyncApplicationData ad = new SyncApplicationData();
            FillApplicationData(item.itemGuid, ref ad, isUpdate, isFetch, Handler, Options, Folder);
            return ad;
        }

        /// <summary>
        /// Fetches the message by UID and fills ad. With isUpdate only Read, Flag and, from version
        /// 7, LastVerbExecuted are set; otherwise it writes every header field, then either
        /// meeting-request data when a calendar part exists or attachments plus a body chosen by
        /// protocol version.
        /// </summary>
        public static void FillApplicationData(string itemGuid, ref SyncApplicationData ad, bool isUpdate, bool isFetch, VersionHandlerBase Handler, SyncOptions Options, ActiveSyncFolder Folder)
        {
            MessageData msg = GetEmail(itemGuid, Handler, Folder);
            ad.PrimaryNamespace = "Email";
            if (isUpdate) //We're only updating read/flag status, so don't include other information
            {
                AddField("Read", msg.isSeen ? "1" : "0", ref ad);
                if (msg.isFlagged)
                    ad.Flag = new Flag { FlagStatus = Status.FlagCompleted }; //We don't specify start/end dates because the time-box isn't displayed on Android
                else
                    ad.Flag = new Flag(); //Clear the flag by using an empty Flag object

                // LastVerbExecuted sends 3 when the message is forwarded, else 2 when it is
                // replied to, else 0; forwarded wins when both hold.
                if ((int)Handler.GetVersion() >= 7)
                    AddField("LastVerbExecuted", msg.isForwarded ? "3" : msg.isReplied ? "2" : "0", ref ad);

                return;
            }

            //Get to information
            EmailAddress[] addys = EmailParser.GetEmailAddressesFromString(msg.to);
            string to = string.Empty;
            foreach (EmailAddress addy in addys)
                to += addy.Format + ", ";



            addys = EmailParser.GetEmailAddressesFromString(msg.cc);
            string cc = string.Empty;
            foreach (EmailAddress addy in addys)
                cc += addy.Format + ", ";

            // Trim strips spaces and commas from both ends; when no addresses parse, the empty
            // string is dropped by AddField.
            AddField("To", to.Trim(new char[] { ' ', ',' }), ref ad);
            AddField("Cc", cc.Trim(new char[] { ' ', ',' }), ref ad);
            AddField("From", msg.from, ref ad);
            AddField("ReplyTo", msg.replyTo, ref ad);
            AddField("Subject", msg.subject, ref ad);
            AddField("DateReceived", msg.internalDate.ToUniversalTime().ToXmlDateTime(), ref ad);
            // DisplayTo names only the first recipient, through GetFriendlyEmail.
            AddField("DisplayTo", GetFriendlyEmail(msg.to), ref ad);
            AddField("ThreadTopic", msg.subject, ref ad);
            AddField("Importance", "1", ref ad); //normal
            AddField("InternetCPID", "65001", ref ad); //utf-8
            AddField("Read", msg.isSeen ? "1" : "0", ref ad);

            //2.5 and above
            if (msg.isFlagged)
                ad.Flag = new Flag { FlagStatus = Status.FlagCompleted }; //We don't specify start/end dates because the time-box isn't displayed on Android
            else
                ad.Flag = new Flag(); //Clear the flag by using an empty Flag object
            
            ad.Categories = new string[1]; //we must define a blank category, or the samsung client refuses to sync

            //12.0
            if ((int)Handler.GetVersion() >= 7)
                AddField("LastVerbExecuted", msg.isForwarded ? "3" : msg.isReplied ? "2" : "0", ref ad);


            // A calendar sub-part makes the item a meeting request; no attachments are collected
            // in that branch.
            MessagePartData iCalPart = msg.FindCalendarSubPart(msg.mainPart);
            var n = false;
            if (iCalPart != null)
            {
                // Default class handed by ref to FillApplicationDataForMeetingRequest, which may
                // replace it before it is written as MessageClass.
                string messageClass = "IPM.Schedule.Meeting.Request";
                SyncApplicationData appData = new SyncApplicationData();
                var cal = VCalendar.Parse(iCalPart.GetDecodedString());
                SyncCalendar.FillApplicationDataForMeetingRequest(cal, ref appData, Handler, Options, ref messageClass);
                AddField("MessageClass", messageClass, ref ad);
                ad.MeetingRequest = new MeetingRequest();
                // The calendar fields go into MeetingRequest, not into the email's own field list.
                foreach (string key in appData.keyVals.Keys)
                    ad.MeetingRequest.keyVals[key] = appData.keyVals[key];

                // Full MIME is sent only when the client asks for it and the MIME option allows
                // all messages; otherwise the body built from the calendar data is used.
                n = Options.BodyPreferences.ContainsKey(BodyType.MIME);

                if (Options.MIMESupport == MIMESupport.AllMessages && n)
                    GetMessageBody(itemGuid, isFetch, Handler, Folder, Options, ref ad, msg);
                else
                    ad.Body = appData.Body;
                ad.MeetingRequest.Recurrence = appData.Recurrence;
            }
            else
            {
                AddField("MessageClass", "IPM.Note", ref ad);
                GetMessageAttachments(msg, Handler, Folder, ref ad);

                // Protocol 2.5 uses the older MIME and truncation fields; any other version goes
                // through body preferences.
                if (Handler.GetVersion() == ProtocolVersion.Version2_5)
                    GetMessageBodyv25(itemGuid, isFetch, Handler, Folder, Options, ref ad, msg);
                else
                    GetMessageBody(itemGuid, isFetch, Handler, Folder, Options, ref ad, msg);
            }

        }

        /// <summary>
        /// Collects attachment entries from the whole MIME tree into ad.Attachments, starting at
        /// the main part.
        /// </summary>
        private static void GetMessageAttachments(MessageData msg, VersionHandlerBase Handler, ActiveSyncFolder Folder, ref SyncApplicationData ad)
        {
            GetMessageAttachmentsInner(ref msg, msg.mainPart, Handler, Folder, ref ad.Attachments);            
        }

        private static void GetMessageAttachmentsInner(ref MessageData msg, MessagePartData part, VersionHandlerBase Handler, ActiveSyncFolder Folder, ref List<Attachment> attachments)
        {
            // Only leaf parts can become attachments; multipart containers are walked depth-first,
            // so attachments keep their tree order.
            if (part.MessageParts.Count > 0)
            {
                //This is a multi-part MIME message.  Recurse
                foreach (MessagePartData subPart in part.MessageParts)
                    GetMessageAttachmentsInner(ref msg, subPart, Handler, Folder, ref attachments);
                
            }
            else
            {
                //Is it an attachment?
                if (!part.disposition.ToLowerInvariant().StartsWith("attachment") && !part.disposition.ToLowerInvariant().StartsWith("inline")) return;
                // Inline text parts are body content, not files, so they are skipped; inline parts
                // of other types still pass.
                if (part.type.Trim().ToLowerInvariant() == "text" && part.disposition.ToLowerInvariant().StartsWith("inline")) return;

                string fileName = CommonTextConverter.FindAndDecodeWords(part.fileName);
                // A part with no decodable file name is not listed.
                if (fileName.Trim().Length == 0) return;

                //This is an attachment - add it
                if (part.type.ToLowerInvariant() == "message" && part.subType.ToLowerInvariant() == "rfc822" && !fileName.ToLowerInvariant().EndsWith(".eml"))
                    fileName += ".eml";

                // The part is fetched in full only to measure its decoded byte count.
                MessagePartData partData = RemoteWrapper.GetMessagePart(Handler.User, Handler.User.EmailAddress, Folder.Path.Trim(new char[] { '\\' }), msg.uid, part.partID);
                int dataSize = partData.GetBytes().Length; //used instead of base64data.Length since that's encoded in base 64 (all characters) and estimated datasize is for binary bytes.

                
                // The reference packs folder, UID and part id with '*' as separator, then
                // Base64-encodes the UTF-8 bytes; for a path "\Inbox\", UID 42 and part 2 the
                // packed text is "Inbox*42*2".
                string id = Folder.Path.Trim(new char[] { '\\' }) + "*" + msg.uid + "*" + part.partID; //folder path * uid * part id
                id = Convert.ToBase64String(Encoding.UTF8.GetBytes(id));


                // A part with a content id is marked inline so the client can link it from the
                // HTML body.
                if(part.contentIdStripped.HasValue())
                    attachments.Add(new Attachment { ContentId = part.contentIdStripped, Inline = true, DisplayName = fileName, EstimatedDataSize = dataSize, FileReference = id, Method = AttachmentType.NormalAttachment, });
                else
                    attachments.Add(new Attachment { DisplayName = fileName, EstimatedDataSize = dataSize, FileReference = id, Method = AttachmentType.NormalAttachment, });
            }
        }

        /// <summary>
        /// Body output for protocol 2.5: either the raw MIME text in MIMEData with MIMESize, or a
        /// plain text body, with HTML bodies converted to text.
        /// </summary>
        private static void GetMessageBodyv25(string itemGuid, bool isFetch, VersionHandlerBase Handler, ActiveSyncFolder Folder, SyncOptions Options, ref SyncApplicationData ad, MessageData msg)
        {
            if (Options.MIMESupport == MIMESupport.AllMessages)
            {
                string txt = RemoteWrapper.GetFullMessageText(Handler.User, Handler.User.EmailAddress, Folder.Path.Trim(new char[] { '\\' }), uint.Parse(itemGuid));
                // MIMESize is the length before truncation, so the client sees the full size even
                // when MIMEData is cut.
                AddField("MIMESize", txt.Length.ToString(), ref ad);

                // A fetch always returns the full text; otherwise MIMETruncation applies unless it
                // is ALL. For example, with a 10,000-char message and a 4,096 limit, MIMEData
                // holds 4,096 chars and MIMETruncated is 1.
                if (!isFetch && Options.MIMETruncation != TruncationSize.ALL)
                {
                    int truncSize = GetTruncationSize(Options.MIMETruncation);
                    if (txt.Length > truncSize)
                    {
                        txt = txt.Substring(0, truncSize);
                        AddField("MIMETruncated", "1", ref ad);
                    }
                }

                AddField("MIMEData", txt, ref ad);
            }
            else //just send the body
            {
                ad.Body = new SyncBody();

                bool isPlainText;
                ad.Body.Data = msg.GetPlainText(out isPlainText, msg.mainPart.encoding);
                if (!isPlainText)
                    ad.Body.Data = HtmlConverter.HtmlToPlainText(ad.Body.Data);
                // The estimate is the character count of the converted text, taken before
                // truncation.
                ad.Body.EstimatedDataSize = (uint)ad.Body.Data.Length;
                ad.Body.Type = BodyType.PlainText;
                ad.Body.Truncated = false;
                ad.Body.NativeBodyType = BodyType.MIME;

                if (!isFetch && Options.Truncation != TruncationSize.ALL)
                {
                    int size = GetTruncationSize(Options.Truncation);
                    if (size < ad.Body.Data.Length)
                    {
                        ad.Body.Data = ad.Body.Data.Substring(0, size);
                        ad.Body.Truncated = true;
                    }
                }
            }
        }

        /// <summary>
        /// Chooses one body format from the client's preferences and fills ad.Body. The samsung and
        /// AllMessages branch prefers MIME, then HTML, then plain text; other devices never get
        /// MIME. If nothing matches or an exception occurs, it returns early, leaving ad.Body an
        /// empty SyncBody with no truncation settings applied.
        /// </summary>
        private static void GetMessageBody(string itemGuid, bool isFetch, VersionHandlerBase Handler, ActiveSyncFolder Folder, SyncOptions Options, ref SyncApplicationData ad, MessageData msg)
        {
            BodyPreference pref = null;
            ad.Body = new SyncBody();

            bool includeMIME = Options.BodyPreferences.ContainsKey(BodyType.MIME);
            bool includeHtml = Options.BodyPreferences.ContainsKey(BodyType.HTML);
            bool includePlainText = Options.BodyPreferences.ContainsKey(BodyType.PlainText);

            try
            {
                // The device-name test uses ContainsInvariant, and either condition routes into
                // the MIME-capable branch.
                if (Handler.Device.Name.ContainsInvariant("samsung") || Options.MIMESupport == MIMESupport.AllMessages) //hacks for edge cases of problematic devices
                {
                    if (includeMIME)
                    {
                        pref = Options.BodyPreferences[BodyType.MIME];
                        ad.Body.Data = RemoteWrapper.GetFullMessageText(Handler.User, Handler.User.EmailAddress, Folder.Path.Trim(new char[] { '\\' }), uint.Parse(itemGuid));
                        try
                        {
                            //fixes error: Sync error:ConversionServiceInvalidSyntax Email (Exception)
                            //on Samsung Galaxy Ace
                            //fixes error: Error 0x80070005 executing <Change> command on item
                            //on Windows Phone 7
                            if (ad.Body.Data[0] <= '\u000D')
                            {
                                string[] searchTerms = new string[] { "return-path:", "subject:", "date:", "from:", "to:", "mime-version:" }; //these are the standard terms that MIME messages may begin with - if these don't exist, then something is wrong
                                // Keeps the smallest index found, so the cut starts at the
                                // earliest of the listed headers; for example, hits at 12 for
                                // "date:" and 3 for "from:" cut at 3.
                                int idx = -1;
                                foreach (string term in searchTerms)
                                {
                                    int tmp = ad.Body.Data.IndexOfInvariant(term);
                                    if (tmp != -1)
                                        if (idx == -1 || tmp < idx)
                                            idx = tmp;
                                }

                                if (idx != -1)
                                    ad.Body.Data = ad.Body.Data.Substring(idx); //cut everything before the term
                                else //just send something... this will result in noSourceData error
                                    ad.Body.Data = string.Format("From: System Administrator\r\nSubject: Unable to display this message through ActiveSync\r\nDate: {0}\r\n\r\nThis message contains formatting that cannot be displayed through ActiveSync\r\n", msg.internalDate.ToUniversalTime().ToString("r").Replace("GMT", "-0000")); //-0000 indicates unknown timezone per RFC, and "GMT" with a time offset is invalid per RFC
                            }
                        }
                        catch { }

                        // For 8bit messages with a known charset, the text is turned back into
                        // bytes with Encoding.Default and decoded again with the message charset;
                        // if the charset is unknown, the catch keeps the text unchanged.
                        if (msg.mainPart.encoding.HasValue() && msg.mainPart.encoding.Trim().EqualsInvariant("8bit") && msg.mainPart.charSet.HasValue()) //This message is using 8 bit per character encoding
                        {
                            try
                            {
                                Encoding source = Encoding.GetEncoding(msg.mainPart.charSet); //get encoding for the message
                                ad.Body.Data = source.GetString(Encoding.Default.GetBytes(ad.Body.Data)); //convert to a default (byte per character) encoding
                            }
                            catch { }
                        }
                        
                        // The estimate is taken from the final string length, after header
                        // trimming and recoding.
                        ad.Body.EstimatedDataSize = (uint)ad.Body.Data.Length;
                        ad.Body.Type = BodyType.MIME;
                    }
                    else if (includeHtml)
                    {
                        pref = Options.BodyPreferences[BodyType.HTML];
                        ad.Body.Data = msg.GetHTML(msg.mainPart.encoding);
                        ad.Body.EstimatedDataSize = (uint)ad.Body.Data.Length;
                        ad.Body.Type = BodyType.HTML;
                    }
                    else if (includePlainText)
                    {
                        pref = Options.BodyPreferences[BodyType.PlainText];

                        bool isPlainText;
                        ad.Body.Data = msg.GetPlainText(out isPlainText, msg.mainPart.encoding);
                        if (!isPlainText)
                            ad.Body.Data = HtmlConverter.HtmlToPlainText(ad.Body.Data);
                        ad.Body.EstimatedDataSize = (uint)ad.Body.Data.Length;
                        ad.Body.Type = BodyType.PlainText;
                    }
                    else
                        return; //we don't know how to handle the body preference the client sent
                }
                else //other devices are more intelligent and can deal with the edge cases
                {
                    if (includeHtml)
                    {
                        pref = Options.BodyPreferences[BodyType.HTML];
                        ad.Body.Data = msg.GetHTML(msg.mainPart.encoding);
                        ad.Body.EstimatedDataSize = (uint)ad.Body.Data.Length;
                        ad.Body.Type = BodyType.HTML;
                    }
                    else if (includePlainText)
                    {
                        pref = Options.BodyPreferences[BodyType.PlainText];

                        bool isPlainText;
                        ad.Body.Data = msg.GetPlainText(out isPlainText, msg.mainPart.encoding);
                        if (!isPlainText)
                            ad.Body.Data = HtmlConverter.HtmlToPlainText(ad.Body.Data);
                        ad.Body.EstimatedDataSize = (uint)ad.Body.Data.Length;
                        ad.Body.Type = BodyType.PlainText;
                    }
                    else
                        return; //we don't know how to handle the body preference the client sent
                }
            }
            catch
            {
                return;
            }

            // These values are reached only when a format was chosen without error.
            ad.Body.Truncated = false;
            ad.Body.NativeBodyType = BodyType.MIME;

            // Truncation applies only outside a fetch and only for a positive preference size; for
            // example, a 5,000-char body with TruncationSize 1024 is cut to 1,024 chars and
            // flagged truncated.
            if (!isFetch && pref != null && pref.TruncationSize > 0 && ad.Body.Data.Length > pref.TruncationSize)
            {
                ad.Body.Data = ad.Body.Data.Substring(0, pref.TruncationSize);
                ad.Body.Truncated = true;
            }
        }

        /// <summary>
        /// Copies the named field into contactField and returns true when present; otherwise
        /// returns false and leaves contactField unchanged.
        /// </summary>
        public bool GetField(string fieldName, ref string contactField, ref SyncApplicationData appData)
        {
            if (appData.keyVals.ContainsKey(fieldName))
            {
                contactField = appData.keyVals[fieldName];
                return true;
            }
            return false;
        }

        private static void AddField(string fieldName, string fieldValue, ref SyncApplicationData ad)
        {
            // Fields whose value fails HasValue are not added at all, so the client gets no entry
            // rather than an empty one.
            if (fieldValue.HasValue())
                ad.keyVals[fieldName] = fieldValue;
        }

        /// <summary>
        /// Only mapped server ids can be deleted; the UID comes from the mapped item, and the final
        /// argument passed is the inverse of the collection's DeletesAsMoves setting.
        /// </summary>
        protected override SyncStatus DeleteItem(string serverId)
        {
            if (!MappedItems.ContainsKey(serverId))
                return SyncStatus.ObjectNotFound;

            SyncMetaItem metaItem = MappedItems[serverId];
            RemoteWrapper.DeleteMessage(Handler.User, Handler.User.EmailAddress, Folder.Path.Trim(new char[] { '\\' }), uint.Parse(metaItem.itemGuid), !this.Collection.DeletesAsMoves);
            return SyncStatus.Success;
        }

        protected override void SaveItems()
        {
            
        }

        protected override SyncStatus AddItem(SyncChange command)
        {
            return SyncStatus.Success;
        }

         
        /// <summary>
        /// Maps the client's Flag and Read values onto a flags update for the message, adjusts the
        /// read bit of the cached change marker, and sends the update to the store.
        /// </summary>
        protected override SyncStatus UpdateItem(SyncChange command)
        {
            if (!MappedItems.ContainsKey(command.ServerId))
                return SyncStatus.ObjectNotFound;

            SyncMetaItem metaItem = MappedItems[command.ServerId];
            global::ZallaLio.RemoteInterface.DataClasses.MessageFlagsUpdateData flagData = new global::ZallaLio.RemoteInterface.DataClasses.MessageFlagsUpdateData();
            bool read = false;

            // Without a Flag element IsFlagged keeps the default of MessageFlagsUpdateData; any
            // status other than NoFlagSet counts as flagged.
            if (command.ApplicationData.Flag != null)
            {
                if (command.ApplicationData.Flag.FlagStatus != Status.NoFlagSet)
                {
                    flagData.IsFlagged = global::ZallaLio.RemoteInterface.DataClasses.MessageFlagUpdateType.True;
                    read = true; //phone client doesn't send a separate read command when flagging a message as complete
                }
                else
                    flagData.IsFlagged = global::ZallaLio.RemoteInterface.DataClasses.MessageFlagUpdateType.False;
            }

            // Only the Read key is used; other keys are ignored.
            foreach (string key in command.ApplicationData.keyVals.Keys)
            {
                string val = command.ApplicationData.keyVals[key];
                switch (key)
                {
                    case "Read":
                        if (val == "1")
                        {
                            flagData.IsSeen = global::ZallaLio.RemoteInterface.DataClasses.MessageFlagUpdateType.True;
                            read = true;
                        }
                        else
                            flagData.IsSeen = global::ZallaLio.RemoteInterface.DataClasses.MessageFlagUpdateType.False;
                        break;
                }
            }

            try
            {
                // read only ever becomes true, so a flagged item keeps the low bit set even when
                // Read is 0; otherwise the low bit of the flags-based marker is set for read and
                // cleared for unread, and no other bits change.
                if (read) //read
                    metaItem.lastUpdateUtc |= 1;
                else //not read
                    metaItem.lastUpdateUtc = metaItem.lastUpdateUtc &~ 1;
                RemoteWrapper.StoreMessageFlags(Handler.User, Handler.User.EmailAddress, Folder.Path.Trim(new char[] { '\\' }), uint.Parse(metaItem.itemGuid), flagData);
            }
            catch
            {
                // Any failure, including a non-numeric UID or a remote error, is reported as
                // ObjectNotFound, and the marker change made above is kept.
                return SyncStatus.ObjectNotFound; //we don't have another appropriate error to send
            }
            return SyncStatus.Success;
        }
    }
}
