/*
 * Reads a list of notification event types from the shared xmlReader and writes EWS items,
 * messages, MIME content, bodies and mailboxes as response XML. TryParse moves the reader forward
 * through the list. The item and message writers open an element and write the id first. They then
 * build a field list from the response shape, add a fixed set of fields unless the base shape is
 * IdOnly, and send each field to a per-field switch. Extended properties come last. The switches
 * hand addresses, bodies and MIME content to the smaller overloads. Every element is written in
 * the nsTypes namespace, and dates use dateAndTimeFormat.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Xml;
using ZallaLio.Common.RemoteInterface.DataClasses.EWS;
using EWS;

namespace RenbeRix.EWS
{
    public partial class EwsXmlTranslator
    {
        #region Read

        /// <summary>
        /// Consumes the shared xmlReader from its current position up to the end tag that
        /// EqualsNodeName matches to eventtypes. It collects the text of each EventType element in
        /// document order, so two EventType texts give a two-element array. If that end tag never
        /// appears, the loop runs to the end of the input and still returns true with whatever was
        /// collected.
        /// </summary>
        protected bool TryParse(out NotificationEventTypeType[] eventTypes)
        {
            // An out parameter must be assigned before any return, so the early false return hands
            // back this empty array rather than a partial list.
            eventTypes = new NotificationEventTypeType[] { };
            List<NotificationEventTypeType> nets = new List<NotificationEventTypeType>();

            // Holds the name of the most recent start element so the following text node can be
            // attributed to it. It is not cleared at end elements.
            string lastNode = "";
            while (xmlReader.Read())
            {
                // Checked before anything else so the loop stops on the list's own closing tag and
                // leaves later content for the caller.
                if (xmlReader.NodeType == XmlNodeType.EndElement && EqualsNodeName(xmlReader.Name, "eventtypes"))
                    break;

                if (xmlReader.NodeType == XmlNodeType.Element)
                    lastNode = GetNodeName(xmlReader.Name);
                else if (xmlReader.NodeType == XmlNodeType.Text)
                {
                    // Lowercasing the name from GetNodeName lets any casing of EventType match.
                    // Text under any other element is skipped.
                    string nodeLower = lastNode.ToLowerInvariant();
                    if (nodeLower == "eventtype")
                    {
                        NotificationEventTypeType netType;
                        // Enum.TryParse without ignoreCase matches member names case-sensitively
                        // and also accepts numeric strings. The first value that fails aborts the
                        // whole parse, discards the values already read and leaves the reader
                        // inside the list.
                        if (!Enum.TryParse(xmlReader.Value, out netType))
                            return false;
                        nets.Add(netType);
                    }
                }
            }

            eventTypes = nets.ToArray();
            return true;
        }
        #endregion

        #region Write

        /// <summary>
        /// Writes an Item element holding the item id, the requested unindexed fields, then all
        /// extended properties.
        /// </summary>
        protected void WriteResponse(XmlWriter xmlWriter, ItemType item, ItemResponseShapeType itemShape)
        {
            xmlWriter.WriteStartElement("Item", nsTypes);

            // The id is always written first, whatever the shape asks for.
            WriteResponse(xmlWriter, item.ItemId);

            // Only PathToUnindexedFieldType entries are kept, so other path kinds in
            // AdditionalProperties produce nothing here. ToList builds a new list, so the
            // additions below do not change the caller's shape. A null AdditionalProperties starts
            // from an empty list.
            var addlProps = (itemShape.AdditionalProperties == null ? new List<PathToUnindexedFieldType>() : itemShape.AdditionalProperties.Where(p => p is PathToUnindexedFieldType).Select(p => (PathToUnindexedFieldType)p).ToList());

            // add to requested additional properties items if base shape is not IdOnly. These will be fields which can't *not* be returned regardless of the requested shape.
            if (itemShape.BaseShape != DefaultShapeNamesType.IdOnly)
            {
                // Each fixed field is appended only if absent, and output follows list order. For
                // example, with a Default shape requesting only itemSize, the order becomes Size,
                // Subject, Body, Sensitivity, ResponseObjects, HasAttachments, DateTimeSent,
                // DateTimeCreated, and Size is not added a second time.
                if (!addlProps.Any(p => p.FieldURI == UnindexedFieldURIType.itemSubject))
                    addlProps.Add(new PathToUnindexedFieldType() { FieldURI = UnindexedFieldURIType.itemSubject });

                if (!addlProps.Any(p => p.FieldURI == UnindexedFieldURIType.itemBody))
                    addlProps.Add(new PathToUnindexedFieldType() { FieldURI = UnindexedFieldURIType.itemBody });

                if (!addlProps.Any(p => p.FieldURI == UnindexedFieldURIType.itemSensitivity))
                    addlProps.Add(new PathToUnindexedFieldType() { FieldURI = UnindexedFieldURIType.itemSensitivity });

                if (!addlProps.Any(p => p.FieldURI == UnindexedFieldURIType.itemResponseObjects))
                    addlProps.Add(new PathToUnindexedFieldType() { FieldURI = UnindexedFieldURIType.itemResponseObjects });

                if (!addlProps.Any(p => p.FieldURI == UnindexedFieldURIType.itemHasAttachments))
                    addlProps.Add(new PathToUnindexedFieldType() { FieldURI = UnindexedFieldURIType.itemHasAttachments });

                if (!addlProps.Any(p => p.FieldURI == UnindexedFieldURIType.itemSize))
                    addlProps.Add(new PathToUnindexedFieldType() { FieldURI = UnindexedFieldURIType.itemSize });

                if (!addlProps.Any(p => p.FieldURI == UnindexedFieldURIType.itemDateTimeSent))
                    addlProps.Add(new PathToUnindexedFieldType() { FieldURI = UnindexedFieldURIType.itemDateTimeSent });

                if (!addlProps.Any(p => p.FieldURI == UnindexedFieldURIType.itemDateTimeCreated))
                    addlProps.Add(new PathToUnindexedFieldType() { FieldURI = UnindexedFieldURIType.itemDateTimeCreated });
            }

            // Each path goes to the private field switch below. It writes nothing for a FieldURI
            // it has no case for.
            foreach (var pathToField in addlProps)
                WriteResponse(xmlWriter, item, pathToField);

            // Extended properties are written after all unindexed fields and regardless of the
            // base shape.
            if (item.ExtendedProperty != null && item.ExtendedProperty.Length > 0)
            {
                foreach (var epType in item.ExtendedProperty)
                    WriteResponse(xmlWriter, epType);
            }

            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Writes one item field by FieldURI. Value-type fields are written only when their
        /// Specified flag is set. Subject and ItemClass have no check, so their element is written
        /// whatever their value.
        /// </summary>
        private void WriteResponse(XmlWriter xmlWriter, ItemType item, PathToUnindexedFieldType field)
        {
            switch (field.FieldURI)
            {
                case UnindexedFieldURIType.itemAttachments:
                    // An attachment list is written only when it has at least one entry, so an
                    // empty array produces no element.
                    if (item.Attachments != null && item.Attachments.Length > 0)
                        WriteResponse(xmlWriter, item.Attachments, false);
                    break;
                case UnindexedFieldURIType.itemBody:
                    WriteResponse(xmlWriter, item.Body);
                    break;
                case UnindexedFieldURIType.itemDateTimeCreated:
                    // Dates are formatted with the shared dateAndTimeFormat string so every date
                    // field in the response has the same layout.
                    if (item.DateTimeCreatedSpecified)
                        xmlWriter.WriteElementString("DateTimeCreated", nsTypes, item.DateTimeCreated.ToString(dateAndTimeFormat));
                    break;
                case UnindexedFieldURIType.itemDateTimeReceived:
                    if (item.DateTimeReceivedSpecified)
                        xmlWriter.WriteElementString("DateTimeReceived", nsTypes, item.DateTimeReceived.ToString(dateAndTimeFormat));
                    break;
                case UnindexedFieldURIType.itemDateTimeSent:
                    if (item.DateTimeSentSpecified)
                        xmlWriter.WriteElementString("DateTimeSent", nsTypes, item.DateTimeSent.ToString(dateAndTimeFormat));
                    break;
                case UnindexedFieldURIType.itemHasAttachments:
                    // bool.ToString gives True or False, and lowercasing turns these into true and
                    // false, the form XML booleans use.
                    if (item.HasAttachmentsSpecified)
                        xmlWriter.WriteElementString("HasAttachments", nsTypes, item.HasAttachments.ToString().ToLowerInvariant());
                    break;
                case UnindexedFieldURIType.itemImportance:
                    // Enum values are written by member name through ToString.
                    if (item.ImportanceSpecified)
                        xmlWriter.WriteElementString("Importance", nsTypes, item.Importance.ToString());
                    break;
                case UnindexedFieldURIType.itemItemClass:
                    xmlWriter.WriteElementString("ItemClass", nsTypes, item.ItemClass);
                    break;
                case UnindexedFieldURIType.itemLastModifiedTime:
                    if (item.LastModifiedTimeSpecified)
                        xmlWriter.WriteElementString("LastModifiedTime", nsTypes, item.LastModifiedTime.ToString(dateAndTimeFormat));
                    break;
                case UnindexedFieldURIType.itemParentFolderId:
                    // The parent folder id goes through the folder-id writer, which is given the
                    // element name to use.
                    WriteResponse(xmlWriter, item.ParentFolderId, "ParentFolderId");
                    break;
                case UnindexedFieldURIType.itemSensitivity:
                    if (item.SensitivitySpecified)
                        xmlWriter.WriteElementString("Sensitivity", nsTypes, item.Sensitivity.ToString());
                    break;
                case UnindexedFieldURIType.itemSize:
                    if (item.SizeSpecified)
                        xmlWriter.WriteElementString("Size", nsTypes, item.Size.ToString());
                    break;
                case UnindexedFieldURIType.itemSubject:
                    xmlWriter.WriteElementString("Subject", nsTypes, item.Subject);
                    break;
            }
        }

        /// <summary>
        /// Writes a message, or one of the meeting elements chosen by messageSubType, with the same
        /// shape rules as the item writer. It also adds optional MIME content and a wider set of
        /// message fields.
        /// </summary>
        protected void WriteResponse(XmlWriter xmlWriter, MessageType message, ItemResponseShapeType itemShape, EwsMessageTypeSubType messageSubType = EwsMessageTypeSubType.Unknown)
        {
            // Only the element name depends on the subtype. Unknown, and any value without a case,
            // falls back to Message, and the contents are written the same way for all of them.
            switch (messageSubType)
            {
                case EwsMessageTypeSubType.MeetingRequest:
                    xmlWriter.WriteStartElement("MeetingRequest", nsTypes);
                    break;
                case EwsMessageTypeSubType.MeetingCancellation:
                    xmlWriter.WriteStartElement("MeetingCancellation", nsTypes);
                    break;
                case EwsMessageTypeSubType.MeetingResponse:
                    xmlWriter.WriteStartElement("MeetingResponse", nsTypes);
                    break;
                case EwsMessageTypeSubType.MeetingMessage:
                    xmlWriter.WriteStartElement("MeetingMessage", nsTypes);
                    break;
                default:
                    xmlWriter.WriteStartElement("Message", nsTypes);
                    break;
            }

            WriteResponse(xmlWriter, message.ItemId);

            // Both flags are checked because IncludeMimeContentSpecified tells whether the bool
            // was sent at all. MIME content is written right after the id and before any field.
            if (itemShape.IncludeMimeContentSpecified && itemShape.IncludeMimeContent)
                WriteResponse(xmlWriter, message.MimeContent);

            // Same filtering as in the item writer: only unindexed field paths, in a new list,
            // empty when none were requested.
            var addlProps = (itemShape.AdditionalProperties == null ? new List<PathToUnindexedFieldType>() : itemShape.AdditionalProperties.Where(p => p is PathToUnindexedFieldType).Select(p => (PathToUnindexedFieldType)p).ToList()); 

            // add to requested additional properties items if base shape is not IdOnly. These will be fields which can't *not* be returned regardless of the requested shape.
            if (itemShape.BaseShape != DefaultShapeNamesType.IdOnly)
            {
                // Same fixed fields in the same order as for items, each appended only if not
                // already requested.
                if (!addlProps.Any(p => p.FieldURI == UnindexedFieldURIType.itemSubject))
                    addlProps.Add(new PathToUnindexedFieldType() { FieldURI = UnindexedFieldURIType.itemSubject });

                if (!addlProps.Any(p => p.FieldURI == UnindexedFieldURIType.itemBody))
                    addlProps.Add(new PathToUnindexedFieldType() { FieldURI = UnindexedFieldURIType.itemBody });

                if (!addlProps.Any(p => p.FieldURI == UnindexedFieldURIType.itemSensitivity))
                    addlProps.Add(new PathToUnindexedFieldType() { FieldURI = UnindexedFieldURIType.itemSensitivity });

                if (!addlProps.Any(p => p.FieldURI == UnindexedFieldURIType.itemResponseObjects))
                    addlProps.Add(new PathToUnindexedFieldType() { FieldURI = UnindexedFieldURIType.itemResponseObjects });

                if (!addlProps.Any(p => p.FieldURI == UnindexedFieldURIType.itemHasAttachments))
                    addlProps.Add(new PathToUnindexedFieldType() { FieldURI = UnindexedFieldURIType.itemHasAttachments });

                if (!addlProps.Any(p => p.FieldURI == UnindexedFieldURIType.itemSize))
                    addlProps.Add(new PathToUnindexedFieldType() { FieldURI = UnindexedFieldURIType.itemSize });

                if (!addlProps.Any(p => p.FieldURI == UnindexedFieldURIType.itemDateTimeSent))
                    addlProps.Add(new PathToUnindexedFieldType() { FieldURI = UnindexedFieldURIType.itemDateTimeSent });

                if (!addlProps.Any(p => p.FieldURI == UnindexedFieldURIType.itemDateTimeCreated))
                    addlProps.Add(new PathToUnindexedFieldType() { FieldURI = UnindexedFieldURIType.itemDateTimeCreated });
            }

            // Uses the message switch, which covers the item fields plus the recipient, sender,
            // flag and header fields of a message.
            foreach (var pathToField in addlProps)
                WriteResponse(xmlWriter, message, pathToField);

            // As with items, extended properties come after the unindexed fields.
            if (message.ExtendedProperty != null && message.ExtendedProperty.Length > 0)
            {
                foreach (var epType in message.ExtendedProperty)
                    WriteResponse(xmlWriter, epType);
            }

            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Writes a MimeContent element whose text is the stored MIME value. The XmlWriter escapes
        /// that text as it writes it.
        /// </summary>
        protected void WriteResponse(XmlWriter xmlWriter, MimeContentType mimeContent)
        {
            xmlWriter.WriteStartElement("MimeContent", nsTypes);
            // If HasValue reports that CharacterSet has no value, the attribute is written as
            // UTF8, so the attribute is always present.
            xmlWriter.WriteAttributeString("CharacterSet", mimeContent.CharacterSet.HasValue() ? mimeContent.CharacterSet : "UTF8");
            xmlWriter.WriteString(mimeContent.Value);
            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Writes one message field by FieldURI. It repeats the item cases and adds the
        /// message-specific ones.
        /// </summary>
        private void WriteResponse(XmlWriter xmlWriter, MessageType message, PathToUnindexedFieldType field)
        {
            switch (field.FieldURI)
            {
                case UnindexedFieldURIType.itemAttachments:
                    if (message.Attachments != null && message.Attachments.Length > 0)
                        WriteResponse(xmlWriter, message.Attachments, false);
                    break;
                case UnindexedFieldURIType.itemBody:
                    // FindItem's Default shape lists the body without reading it (only AllProperties does).
                    if (message.Body != null)
                        WriteResponse(xmlWriter, message.Body);
                    break;
                case UnindexedFieldURIType.itemDateTimeCreated:
                    if (message.DateTimeCreatedSpecified)
                        xmlWriter.WriteElementString("DateTimeCreated", nsTypes, message.DateTimeCreated.ToString(dateAndTimeFormat));
                    break;
                case UnindexedFieldURIType.itemDateTimeReceived:
                    if (message.DateTimeReceivedSpecified)
                        xmlWriter.WriteElementString("DateTimeReceived", nsTypes, message.DateTimeReceived.ToString(dateAndTimeFormat));
                    break;
                case UnindexedFieldURIType.itemDateTimeSent:
                    if (message.DateTimeSentSpecified)
                        xmlWriter.WriteElementString("DateTimeSent", nsTypes, message.DateTimeSent.ToString(dateAndTimeFormat));
                    break;
                case UnindexedFieldURIType.itemHasAttachments:
                    if (message.HasAttachmentsSpecified)
                        xmlWriter.WriteElementString("HasAttachments", nsTypes, message.HasAttachments.ToString().ToLowerInvariant());
                    break;
                case UnindexedFieldURIType.itemImportance:
                    if (message.ImportanceSpecified)
                        xmlWriter.WriteElementString("Importance", nsTypes, message.Importance.ToString());
                    break;
                case UnindexedFieldURIType.itemItemClass:
                    xmlWriter.WriteElementString("ItemClass", nsTypes, message.ItemClass);
                    break;
                case UnindexedFieldURIType.itemLastModifiedTime:
                    if (message.LastModifiedTimeSpecified)
                        xmlWriter.WriteElementString("LastModifiedTime", nsTypes, message.LastModifiedTime.ToString(dateAndTimeFormat));
                    break;
                case UnindexedFieldURIType.itemMimeContent:
                    // itemMimeContent and the UTF8 variant below both call the same writer, so
                    // they give the same output.
                    WriteResponse(xmlWriter, message.MimeContent);
                    break;
                case UnindexedFieldURIType.itemMimeContentUTF8:
                    WriteResponse(xmlWriter, message.MimeContent);
                    break;
                case UnindexedFieldURIType.itemParentFolderId:
                    WriteResponse(xmlWriter, message.ParentFolderId, "ParentFolderId");
                    break;
                case UnindexedFieldURIType.itemSensitivity:
                    if (message.SensitivitySpecified)
                        xmlWriter.WriteElementString("Sensitivity", nsTypes, message.Sensitivity.ToString());
                    break;
                case UnindexedFieldURIType.itemSize:
                    if (message.SizeSpecified)
                        xmlWriter.WriteElementString("Size", nsTypes, message.Size.ToString());
                    break;
                case UnindexedFieldURIType.itemSubject:
                    xmlWriter.WriteElementString("Subject", nsTypes, message.Subject);
                    break;
                // Only null is checked here, so an empty recipient array still produces an empty
                // BccRecipients element. ReplyTo below also requires at least one entry.
                case UnindexedFieldURIType.messageBccRecipients:
                    if (message.BccRecipients != null)
                        WriteResponse(xmlWriter, message.BccRecipients, "BccRecipients");
                    break;
                case UnindexedFieldURIType.messageCcRecipients:
                    if (message.CcRecipients != null)
                        WriteResponse(xmlWriter, message.CcRecipients, "CcRecipients");
                    break;
                case UnindexedFieldURIType.messageConversationTopic:
                    // String fields such as ConversationTopic are skipped when HasValue is false.
                    if (message.ConversationTopic.HasValue())
                        xmlWriter.WriteElementString("ConversationTopic", nsTypes, message.ConversationTopic);
                    break;
                case UnindexedFieldURIType.messageFrom:
                    // From, ReceivedBy, ReceivedRepresenting and Sender are wrappers. Their Item
                    // address is written inside an element named for the field, through the
                    // single-address overload.
                    if (message.From != null)
                        WriteResponse(xmlWriter, message.From.Item, "From");
                    break;
                case UnindexedFieldURIType.messageInternetMessageId:
                    if (message.InternetMessageId.HasValue())
                        xmlWriter.WriteElementString("InternetMessageId", nsTypes, message.InternetMessageId);
                    break;
                case UnindexedFieldURIType.messageIsDeliveryReceiptRequested:
                    if (message.IsDeliveryReceiptRequestedSpecified)
                        xmlWriter.WriteElementString("IsDeliveryReceiptRequested", nsTypes, message.IsDeliveryReceiptRequested.ToString().ToLowerInvariant());
                    break;
                // IsDraft is handled only in the message switch. The item switch has no case for
                // it.
                case UnindexedFieldURIType.itemIsDraft:
                    if (message.IsDraftSpecified)
                        xmlWriter.WriteElementString("IsDraft", nsTypes, message.IsDraft.ToString().ToLowerInvariant());
                    break;
                case UnindexedFieldURIType.messageIsRead:
                    if (message.IsReadSpecified)
                        xmlWriter.WriteElementString("IsRead", nsTypes, message.IsRead.ToString().ToLowerInvariant());
                    break;
                case UnindexedFieldURIType.messageIsReadReceiptRequested:
                    if (message.IsReadReceiptRequestedSpecified)
                        xmlWriter.WriteElementString("IsReadReceiptRequested", nsTypes, message.IsReadReceiptRequested.ToString().ToLowerInvariant());
                    break;
                case UnindexedFieldURIType.messageReceivedBy:
                    if (message.ReceivedBy != null)
                        WriteResponse(xmlWriter, message.ReceivedBy.Item, "ReceivedBy");
                    break;
                case UnindexedFieldURIType.messageReceivedRepresenting:
                    if (message.ReceivedRepresenting != null)
                        WriteResponse(xmlWriter, message.ReceivedRepresenting.Item, "ReceivedRepresenting");
                    break;
                case UnindexedFieldURIType.messageReferences:
                    if (message.References.HasValue())
                        xmlWriter.WriteElementString("References", nsTypes, message.References);
                    break;
                case UnindexedFieldURIType.messageReplyTo:
                    // ReplyTo requires a non-empty array, so no empty ReplyTo element is written.
                    if (message.ReplyTo != null && message.ReplyTo.Length > 0)
                        WriteResponse(xmlWriter, message.ReplyTo, "ReplyTo");
                    break;
                case UnindexedFieldURIType.messageSender:
                    if (message.Sender != null)
                        WriteResponse(xmlWriter, message.Sender.Item, "Sender");
                    break;
                case UnindexedFieldURIType.messageToRecipients:
                    if (message.ToRecipients != null)
                        WriteResponse(xmlWriter, message.ToRecipients, "ToRecipients");
                    break;
            }
        }

        /// <summary>
        /// Writes a named container holding one Mailbox per address, in array order. An empty array
        /// gives an empty container.
        /// </summary>
        protected void WriteResponse(XmlWriter xmlWriter, EmailAddressType[] emailAddresses, string nodeName)
        {
            xmlWriter.WriteStartElement(nodeName, nsTypes);
            foreach (var emailAddress in emailAddresses)
                WriteResponse(xmlWriter, emailAddress);
            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Wraps a single Mailbox in the named element, for example a Sender element around one
        /// Mailbox.
        /// </summary>
        protected void WriteResponse(XmlWriter xmlWriter, EmailAddressType emailAddress, string nodeName)
        {
            xmlWriter.WriteStartElement(nodeName, nsTypes);
            WriteResponse(xmlWriter, emailAddress);
            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Name is optional. EmailAddress and RoutingType are always written, and MailboxType only
        /// when its Specified flag is set.
        /// </summary>
        protected void WriteResponse(XmlWriter xmlWriter, EmailAddressType emailAddress)
        {
            xmlWriter.WriteStartElement("Mailbox", nsTypes);
            if (emailAddress.Name.HasValue())
                xmlWriter.WriteElementString("Name", nsTypes, emailAddress.Name);
            xmlWriter.WriteElementString("EmailAddress", nsTypes, emailAddress.EmailAddress);
            xmlWriter.WriteElementString("RoutingType", nsTypes, emailAddress.RoutingType);
            if (emailAddress.MailboxTypeSpecified)
                xmlWriter.WriteElementString("MailboxType", nsTypes, emailAddress.MailboxType.ToString());
            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Writes a Body element whose BodyType attribute is the name of the BodyType1 enum member.
        /// </summary>
        protected void WriteResponse(XmlWriter xmlWriter, BodyType body)
        {
            xmlWriter.WriteStartElement("Body", nsTypes);
            xmlWriter.WriteAttributeString("BodyType", body.BodyType1.ToString());
            // When the value is empty, or fails the character check below, the Body element is
            // still written with its attribute but without text.
            if (body.Value.HasValue())
            {
                try
                {
                    // Characters that are invalid in XML are verified before writing, so a bad body
                    // throws here without touching the writer; the empty catch drops the text but keeps
                    // the Body start and end tags balanced, so the reply stays well-formed.
                    xmlWriter.WriteString(XmlConvert.VerifyXmlChars(body.Value));
                }
                catch
                {
                    // for imap folders, "Value" can sometimes have invalid characters; output nothing in this case.
                }
            }
            // Reached on every path, including the caught one, so the Body element is always
            // closed.
            xmlWriter.WriteEndElement();
        }
        #endregion
    }
}
