using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ZallaLio.RemoteInterface.DataClasses;
using ZallaLio.RemoteInterface.Sharing;
using EvbeDex.ZallaLio.Mime;
using RenbeRix.HelperClasses;
using EWS;

namespace RenbeRix.EWS
{
    public partial class EwsItemFunctions   // AdditionalProperties of mail messages and notes
    {
        /// <summary>
        /// Sets the message fields the request names in AdditionalProperties (beyond its base
        /// shape); fields the store keeps nothing for are left out.
        /// </summary>
        private void HandleAdditionalItemProperties(BasePathToElementType[] additionalProperties, ZallaLio.Config.Messages.MessageData message, ref MessageType messageType, string folderPath, UserData owner)
        {
            RFC2822Header header = new RFC2822Header(message.header ?? "");
            List<ExtendedPropertyType> extendedProps = new List<ExtendedPropertyType>();

            foreach (BasePathToElementType path in additionalProperties)
            {
                PathToExtendedFieldType extPath = path as PathToExtendedFieldType;
                if (extPath != null)
                {
                    // Only property tags are answered: the last verb (reply/forward), the flag
                    // status and the read flag of PR_MESSAGE_FLAGS.
                    int code;
                    if (extPath.PropertyName != null || extPath.PropertyIdSpecified || !TryParsePropertyTag(extPath.PropertyTag, out code))
                        continue;
                    switch (code)
                    {
                        case 0x1081:
                            if (message.isForwarded || message.isAnswered || message.isReplied)
                                extendedProps.Add(TagProperty(extPath.PropertyTag, MapiPropertyTypeType.Integer, message.isForwarded ? "104" : "102"));
                            break;
                        case 0x1090:
                            extendedProps.Add(TagProperty(extPath.PropertyTag, MapiPropertyTypeType.Integer, message.isFlagged ? "2" : "0"));
                            break;
                        case 0x0E07:
                            extendedProps.Add(TagProperty(extPath.PropertyTag, MapiPropertyTypeType.Integer, message.isSeen ? "1" : "0"));
                            break;
                    }
                    continue;
                }

                PathToUnindexedFieldType fieldPath = path as PathToUnindexedFieldType;
                if (fieldPath == null)
                    continue;

                switch (fieldPath.FieldURI)
                {
                    case UnindexedFieldURIType.itemSubject:
                        messageType.Subject = message.subject;
                        break;
                    case UnindexedFieldURIType.itemBody:
                        bool foundHtml;
                        string html = message.GetHTML(out foundHtml, "UTF8");
                        messageType.Body = new BodyType { Value = html, BodyType1 = foundHtml ? BodyTypeType.HTML : BodyTypeType.Text };
                        break;
                    case UnindexedFieldURIType.itemDateTimeReceived:
                        messageType.DateTimeReceived = message.internalDate.ToUniversalTime();
                        messageType.DateTimeReceivedSpecified = true;
                        break;
                    case UnindexedFieldURIType.itemDateTimeCreated:
                        messageType.DateTimeCreated = message.internalDate.ToUniversalTime();
                        messageType.DateTimeCreatedSpecified = true;
                        break;
                    case UnindexedFieldURIType.itemDateTimeSent:
                        DateTime sent;
                        messageType.DateTimeSent = DateTime.TryParse(message.date, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out sent) ? sent : message.internalDate.ToUniversalTime();
                        messageType.DateTimeSentSpecified = true;
                        break;
                    case UnindexedFieldURIType.itemLastModifiedTime:
                        messageType.LastModifiedTime = message.internalDate.ToUniversalTime();
                        messageType.LastModifiedTimeSpecified = true;
                        break;
                    case UnindexedFieldURIType.itemSize:
                        messageType.Size = message.size;
                        messageType.SizeSpecified = true;
                        break;
                    case UnindexedFieldURIType.itemHasAttachments:
                        messageType.HasAttachments = HasAttachmentPart(message.mainPart);
                        messageType.HasAttachmentsSpecified = true;
                        break;
                    case UnindexedFieldURIType.itemIsDraft:
                        messageType.IsDraft = message.isDraft;
                        messageType.IsDraftSpecified = true;
                        break;
                    case UnindexedFieldURIType.itemItemClass:
                        messageType.ItemClass = ItemClassOf(message);
                        break;
                    case UnindexedFieldURIType.itemSensitivity:
                        messageType.Sensitivity = SensitivityChoicesType.Normal;
                        messageType.SensitivitySpecified = true;
                        break;
                    case UnindexedFieldURIType.itemParentFolderId:
                        messageType.ParentFolderId = new FolderIdType { Id = RemoteWrapper.GetFolderID(_currentUser, owner == null ? folderPath : "publicfoldersroot*\\" + owner.UserName + "|" + folderPath) };
                        break;
                    case UnindexedFieldURIType.itemDisplayTo:
                        messageType.DisplayTo = message.to;
                        break;
                    case UnindexedFieldURIType.itemDisplayCc:
                        messageType.DisplayCc = message.cc;
                        break;
                    case UnindexedFieldURIType.itemInReplyTo:
                        messageType.InReplyTo = header["in-reply-to"];
                        break;
                    case UnindexedFieldURIType.itemEffectiveRights:
                        messageType.EffectiveRights = MessageRights(owner);
                        break;
                    case UnindexedFieldURIType.messageIsRead:
                        messageType.IsRead = message.isSeen;
                        messageType.IsReadSpecified = true;
                        break;
                    case UnindexedFieldURIType.messageFrom:
                        messageType.From = ToSingleRecipient(message.from);
                        break;
                    case UnindexedFieldURIType.messageSender:
                        messageType.Sender = ToSingleRecipient(header["sender"].Length > 0 ? header["sender"] : message.from);
                        break;
                    case UnindexedFieldURIType.messageToRecipients:
                        messageType.ToRecipients = ToRecipients(message.to);
                        break;
                    case UnindexedFieldURIType.messageCcRecipients:
                        messageType.CcRecipients = ToRecipients(message.cc);
                        break;
                    case UnindexedFieldURIType.messageBccRecipients:
                        messageType.BccRecipients = ToRecipients(message.bcc);
                        break;
                    case UnindexedFieldURIType.messageReplyTo:
                        messageType.ReplyTo = ToRecipients(message.replyTo);
                        break;
                    case UnindexedFieldURIType.messageInternetMessageId:
                        messageType.InternetMessageId = header["message-id"];
                        break;
                    case UnindexedFieldURIType.messageReferences:
                        messageType.References = header["references"];
                        break;
                    case UnindexedFieldURIType.messageIsReadReceiptRequested:
                        messageType.IsReadReceiptRequested = header["disposition-notification-to"].Length > 0;
                        messageType.IsReadReceiptRequestedSpecified = true;
                        break;
                    case UnindexedFieldURIType.messageConversationTopic:
                        messageType.ConversationTopic = message.subject;
                        break;
                }
            }

            if (extendedProps.Count > 0)
                messageType.ExtendedProperty = extendedProps.ToArray();
        }

        /// <summary>
        /// Sets the note fields the request names in AdditionalProperties.
        /// </summary>
        private void HandleAdditionalNoteProperties(BasePathToElementType[] additionalProperties, NoteData note, ref MessageType messageType, string folderPath)
        {
            foreach (BasePathToElementType path in additionalProperties)
            {
                PathToUnindexedFieldType fieldPath = path as PathToUnindexedFieldType;
                if (fieldPath == null)
                    continue;

                switch (fieldPath.FieldURI)
                {
                    case UnindexedFieldURIType.itemSubject:
                        messageType.Subject = string.IsNullOrEmpty(note.subject) ? note.text.Substring(0, Math.Min(50, note.text.Length)) : note.subject;
                        break;
                    case UnindexedFieldURIType.itemBody:
                        messageType.Body = new BodyType
                        {
                            BodyType1 = BodyTypeType.HTML,
                            Value = note.IsPlainText ? EvbeDex.ZallaLio.MailStore.HtmlConverter.PlainTextToHtml(note.text) : note.text
                        };
                        break;
                    case UnindexedFieldURIType.itemItemClass:
                        messageType.ItemClass = "IPM.StickyNote";
                        break;
                    case UnindexedFieldURIType.itemCategories:
                        messageType.Categories = note.Categories;
                        break;
                    case UnindexedFieldURIType.itemDateTimeCreated:
                        messageType.DateTimeCreated = note.dateCreated.ToUniversalTime();
                        messageType.DateTimeCreatedSpecified = true;
                        break;
                    case UnindexedFieldURIType.itemLastModifiedTime:
                        messageType.LastModifiedTime = note.LastModifiedUTC;
                        messageType.LastModifiedTimeSpecified = true;
                        break;
                    case UnindexedFieldURIType.itemSize:
                        messageType.Size = note.text.Length;
                        messageType.SizeSpecified = true;
                        break;
                    case UnindexedFieldURIType.itemHasAttachments:
                        messageType.HasAttachments = false;
                        messageType.HasAttachmentsSpecified = true;
                        break;
                    case UnindexedFieldURIType.itemParentFolderId:
                        messageType.ParentFolderId = new FolderIdType { Id = RemoteWrapper.GetFolderID(_currentUser, folderPath) };
                        break;
                    case UnindexedFieldURIType.itemEffectiveRights:
                        // Notes are only ever the user's own.
                        messageType.EffectiveRights = new EffectiveRightsType { Delete = true, Modify = true, Read = true };
                        break;
                }
            }
        }

        private static bool TryParsePropertyTag(string tag, out int code)
        {
            code = 0;
            if (string.IsNullOrEmpty(tag))
                return false;
            if (tag.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
                return int.TryParse(tag.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out code);
            return int.TryParse(tag, out code);
        }

        /// <summary>
        /// The tag is echoed as the client sent it, so the client can match the answer.
        /// </summary>
        private static ExtendedPropertyType TagProperty(string tag, MapiPropertyTypeType type, string value)
        {
            return new ExtendedPropertyType
            {
                ExtendedFieldURI = new PathToExtendedFieldType { PropertyTag = tag, PropertyType = type },
                Item = value
            };
        }

        private static bool HasAttachmentPart(ZallaLio.Config.Messages.MessagePartData part)
        {
            if (part == null)
                return false;
            if (part.disposition.EqualsInvariant("attachment"))
                return true;
            foreach (ZallaLio.Config.Messages.MessagePartData child in part.MessageParts)
            {
                if (HasAttachmentPart(child))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The Exchange item class of the message: a meeting class by its calendar part's method.
        /// </summary>
        private static string ItemClassOf(ZallaLio.Config.Messages.MessageData message)
        {
            var calPart = message.FindCalendarSubPart(message.mainPart);
            if (calPart == null)
                return "IPM.Note";
            string method = calPart.method ?? "";
            if (method.EqualsInvariant("REQUEST"))
                return "IPM.Schedule.Meeting.Request";
            if (method.EqualsInvariant("CANCEL"))
                return "IPM.Schedule.Meeting.Canceled";
            if (method.EqualsInvariant("REPLY"))
                return "IPM.Schedule.Meeting.Resp.Pos";
            return "IPM.Appointment";
        }

        /// <summary>
        /// The user's own mail may be read, changed and deleted; a shared folder's mail may be read,
        /// and changed and deleted with a Full share of the owner's folder.
        /// </summary>
        private EffectiveRightsType MessageRights(UserData owner)
        {
            bool full = owner == null || RemoteWrapper.GetSharesAvailableToUser(_currentUser)
                .Any(s => s.OwnerUsername.EqualsInvariant(owner.UserName) && s.ShareType == SharingItem.Folder && s.Access == ShareAccess.Full);
            return new EffectiveRightsType { Delete = full, Modify = full, Read = true };
        }

        private static SingleRecipientType ToSingleRecipient(string text)
        {
            EmailAddressType[] list = ToRecipients(text);
            return new SingleRecipientType { Item = list.Length > 0 ? list[0] : new EmailAddressType { EmailAddress = text, Name = text, RoutingType = "SMTP" } };
        }

        private static EmailAddressType[] ToRecipients(string text)
        {
            if (string.IsNullOrEmpty(text))
                return new EmailAddressType[0];
            return EvbeDex.Common.Text.EmailParser.GetEmailAddressesFromString(text)
                .Select(a => new EmailAddressType { EmailAddress = a.Address, Name = a.Name.Length > 0 ? a.Name : a.Address, RoutingType = "SMTP" })
                .ToArray();
        }
    }
}
