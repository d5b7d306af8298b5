/*
 * Reads an EWS CreateItem request from the XML reader into a CreateItemType, passes it to
 * EwsItemFunctions.CreateItem, and writes the resulting CreateItemResponseType back as XML.
 * ProcessRequest first takes the MessageDisposition and SendMeetingInvitations attributes from the
 * node the reader is on. It then walks child elements until the closing CreateItem tag, filling
 * SavedItemFolderId and the Items list; any parse failure returns false before the item functions
 * are called. The request and response live in instance fields, so WriteResponse depends on
 * ProcessRequest having succeeded, or on WriteGenericErrorResponse having put an error response in
 * place. Writing goes from the response envelope down to each message and then to each created
 * item, which is written with an IdOnly shape.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using ZallaLio.Common.RemoteInterface.DataClasses.EWS;
using EWS;


namespace RenbeRix.EWS.EwsXmlHandling
{
    #region CreateItem

    public class CreateItemXmlTranslator : EwsXmlTranslator
    {
        #region Private Fields

        /// <summary>
        /// Built fresh by each TryParse call and held here for ProcessRequest to pass on.
        /// </summary>
        private CreateItemType createItemRequest;
        /// <summary>
        /// Set by ProcessRequest or by WriteGenericErrorResponse; WriteResponse dereferences it and
        /// its ResponseMessages without a null check, so one of them must run first.
        /// </summary>
        private CreateItemResponseType createItemResponse;

        #endregion

        #region Constructors

        public CreateItemXmlTranslator(XmlTextReader xmlReader, EwsHeader header) : base(xmlReader, header)
        {
            FunctionName = "CreateItem";
        }

        #endregion

        #region Public Methods

        public override bool ProcessRequest()
        {
            // A malformed request stops here with no item created and without this call assigning
            // createItemResponse, so the error has to be written through
            // WriteGenericErrorResponse.
            if (!TryParse()) return false;

            EwsItemFunctions functions = new EwsItemFunctions();
            createItemResponse = functions.CreateItem(createItemRequest);

            return true;
        }

        #endregion

        #region Protected Methods

        private bool TryParse()
        {
            createItemRequest = new CreateItemType();

            // Attributes are read from whatever node the reader is positioned on, which must be
            // the CreateItem start element; names are lowercased before matching, so
            // MessageDisposition and messagedisposition both match, and any other attribute is
            // ignored.
            for (int i = 0; i < xmlReader.AttributeCount; i++)
            {
                xmlReader.MoveToAttribute(i);
                string localName = xmlReader.Name.ToLowerInvariant();
                switch (localName)
                {
                    case "messagedisposition":
                        MessageDispositionType messageDisposition;
                        // Enum.TryParse without ignoreCase matches member names case-sensitively
                        // and also accepts numeric strings; a value that fails rejects the whole
                        // request.
                        bool messageDispositionOK = Enum.TryParse(xmlReader.Value, out messageDisposition);
                        if (!messageDispositionOK) return false;

                        createItemRequest.MessageDisposition = messageDisposition;
                        // The Specified flag records that the attribute was supplied, which the
                        // enum field alone cannot show because its default looks the same as an
                        // omitted value.
                        createItemRequest.MessageDispositionSpecified = true;
                        break;
                    case "sendmeetinginvitations":
                        CalendarItemCreateOrDeleteOperationType sendMeetingInvitations;
                        bool sendMeetingInvitationsOK = Enum.TryParse(xmlReader.Value, out sendMeetingInvitations);
                        if (!sendMeetingInvitationsOK) return false;

                        createItemRequest.SendMeetingInvitations = sendMeetingInvitations;
                        createItemRequest.SendMeetingInvitationsSpecified = true;
                        break;
                    default:
                        continue;
                }
            }

            // Read moves off the last visited attribute to the following nodes; the loop stops at
            // the closing CreateItem tag or at end of input, and both paths return true.
            while (xmlReader.Read())
            {
                if (xmlReader.NodeType == XmlNodeType.EndElement && EqualsNodeName(xmlReader.Name, "createitem")) break;
                // Self-closing elements are skipped, so an empty Items or SavedItemFolderId
                // element leaves that request field null rather than failing the request.
                if (xmlReader.NodeType != XmlNodeType.Element || xmlReader.IsEmptyElement) continue;

                string localName = GetNodeName(xmlReader.Name).ToLowerInvariant();
                switch (localName)
                {
                    case "saveditemfolderid":
                        TargetFolderIdType savedItemFolderId;
                        bool savedItemFolderIdOK = TryParse(out savedItemFolderId, "saveditemfolderid");
                        if (!savedItemFolderIdOK) return false;

                        createItemRequest.SavedItemFolderId = savedItemFolderId;
                        break;
                    case "items":
                        NonEmptyArrayOfAllItemsType items;
                        // The Items parser consumes nodes up to the matching Items end tag, so
                        // this loop resumes after it.
                        bool itemsOK = TryParse(out items);
                        if (!itemsOK) return false;

                        createItemRequest.Items = items;
                        break;
                    default:
                        continue;
                }
            }

            return true;
        }

        /// <summary>
        /// Collects each recognised child of Items into a list in document order, dispatching on
        /// the lowercased element name to the matching base parser. Unrecognised elements are
        /// passed over and reading continues, while a failure in any child parser fails the whole
        /// list. The out value is always assigned, but the result is true only if at least one item
        /// was collected: an Items element holding only an unknown child yields an empty array and
        /// false.
        /// </summary>
        protected bool TryParse(out NonEmptyArrayOfAllItemsType items)
        {
            List<ItemType> itemList = new List<ItemType>();
            items = new NonEmptyArrayOfAllItemsType();

            while (xmlReader.Read())
            {
                if (xmlReader.NodeType == XmlNodeType.EndElement && EqualsNodeName(xmlReader.Name, "items")) break;
                // Unlike the caller's loop, empty elements are not skipped here, so a self-closing
                // Message element still reaches the base parser.
                if (xmlReader.NodeType != XmlNodeType.Element) continue;

                string localName = GetNodeName(xmlReader.Name).ToLowerInvariant();
                switch (localName)
                {
                    case "message":
                        MessageType message;
                        if (!base.TryParse(out message)) return false;
                        itemList.Add(message);
                        break;
                    case "contact":
                        ContactItemType contact;
                        if (!base.TryParse(out contact)) return false;
                        itemList.Add(contact);
                        break;
                    case "task":
                        TaskType task;
                        if (!base.TryParse(out task)) return false;
                        itemList.Add(task);
                        break;
                    case "calendaritem":
                        CalendarItemType calendarItem;
                        if (!base.TryParse(out calendarItem)) return false;
                        itemList.Add(calendarItem);
                        break;
                    case "acceptitem":
                        AcceptItemType acceptItem;
                        if (!base.TryParse(out acceptItem)) return false;
                        itemList.Add(acceptItem);
                        break;
                    case "tentativelyacceptitem":
                        TentativelyAcceptItemType tentativelyAcceptItem;
                        if (!base.TryParse(out tentativelyAcceptItem)) return false;
                        itemList.Add(tentativelyAcceptItem);
                        break;
                    case "cancelcalendaritem":
                        CancelCalendarItemType cancelCalendarItem;
                        if (!base.TryParse(out cancelCalendarItem)) return false;
                        itemList.Add(cancelCalendarItem);
                        break;
                    case "declineitem":
                        DeclineItemType declineItem;
                        if (!base.TryParse(out declineItem)) return false;
                        itemList.Add(declineItem);
                        break;
                    case "item":
                        ItemType item;
                        if (!base.TryParse(out item)) return false;
                        itemList.Add(item);
                        break;
                    default:
                        continue;
                }
            }

            items.Items = itemList.ToArray();
            return itemList.Count > 0;
        }

        /// <summary>
        /// Replaces any existing response with a single Error message carrying ErrorInvalidRequest
        /// and a fixed text. Items and ItemsElementName each get one entry, so the 1 == 1 length
        /// check in WriteResponse passes and the message is written. DescriptiveLinkKeySpecified is
        /// set while DescriptiveLinkKey is not assigned here, so its default value is what gets
        /// written.
        /// </summary>
        public override void WriteGenericErrorResponse(XmlWriter xmlWriter)
        {
            createItemResponse = new CreateItemResponseType();
            createItemResponse.ResponseMessages = new ArrayOfResponseMessagesType();
            ItemInfoResponseMessageType responseMessage = new ItemInfoResponseMessageType();
            responseMessage.ResponseClass = ResponseClassType.Error;
            responseMessage.ResponseCode = ResponseCodeType.ErrorInvalidRequest;
            responseMessage.MessageText = "The request could not be processed.";
            responseMessage.DescriptiveLinkKeySpecified = true;
            responseMessage.ResponseCodeSpecified = true;
            createItemResponse.ResponseMessages.Items = new ResponseMessageType[] { responseMessage };
            createItemResponse.ResponseMessages.ItemsElementName = new ItemsChoiceType4[] {
                ItemsChoiceType4.CreateItemResponseMessage
            };
            WriteResponse(xmlWriter);
        }

        public override void WriteResponse(XmlWriter xmlWriter, MemoryStream ms = null)
        {
            xmlWriter.WriteStartElement("CreateItemResponse", nsMessages);
            xmlWriter.WriteStartElement("ResponseMessages", nsMessages);

            // Messages are written only when the two parallel arrays have the same length;
            // otherwise an empty ResponseMessages element is produced. The foreach casts each
            // entry to ItemInfoResponseMessageType, so any other message type throws
            // InvalidCastException.
            if (createItemResponse.ResponseMessages.Items.Length == createItemResponse.ResponseMessages.ItemsElementName.Length)
            {
                foreach (ItemInfoResponseMessageType createItemResponseMessage in createItemResponse.ResponseMessages.Items)
                {
                    WriteResponse(xmlWriter, createItemResponseMessage);
                }
            }

            xmlWriter.WriteEndElement();
            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Writes one CreateItemResponseMessage with ResponseClass as the enum member name, for
        /// example Error. On NoError it writes ResponseCode and then every created item inside
        /// Items. Otherwise MessageText comes first, followed by ResponseCode and
        /// DescriptiveLinkKey, each only when its Specified flag is set.
        /// </summary>
        private void WriteResponse(XmlWriter xmlWriter, ItemInfoResponseMessageType createItemResponseMessage)
        {
            xmlWriter.WriteStartElement("CreateItemResponseMessage", nsMessages);
            xmlWriter.WriteAttributeString("ResponseClass", createItemResponseMessage.ResponseClass.ToString());
            if (createItemResponseMessage.ResponseCode == ResponseCodeType.NoError)
            {
                xmlWriter.WriteElementString("ResponseCode", nsMessages, createItemResponseMessage.ResponseCode.ToString());
                xmlWriter.WriteStartElement("Items", nsMessages);
                // A null Items, a null inner array or zero items all still produce an empty Items
                // element.
                if (createItemResponseMessage.Items != null && createItemResponseMessage.Items.Items != null && createItemResponseMessage.Items.Items.Length > 0)
                {
                    foreach (ItemType item in createItemResponseMessage.Items.Items)
                    {
                        WriteResponse(xmlWriter, item);
                    }
                }
                xmlWriter.WriteEndElement();
            }
            else
            {
                // When HasValue is false for the text, the literal Unknown Error is written
                // instead.
                xmlWriter.WriteElementString("MessageText", nsMessages, createItemResponseMessage.MessageText.HasValue() ? createItemResponseMessage.MessageText : "Unknown Error");
                if (createItemResponseMessage.ResponseCodeSpecified)
                {
                    xmlWriter.WriteElementString("ResponseCode", nsMessages, createItemResponseMessage.ResponseCode.ToString());
                }
                if (createItemResponseMessage.DescriptiveLinkKeySpecified)
                {
                    xmlWriter.WriteElementString("DescriptiveLinkKey", nsMessages, createItemResponseMessage.DescriptiveLinkKey.ToString());
                }
                // Still write empty items element to avoid exchange error
                xmlWriter.WriteStartElement("Items", nsMessages);
                xmlWriter.WriteEndElement();
            }
            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Writes one created item using an IdOnly shape with no additional properties. Each branch
        /// empties ExtendedProperty on the item object itself before writing, so the response
        /// object is changed by being written. The type checks run in the order shown and the first
        /// match picks the overload; anything unmatched goes through the plain ItemType overload.
        /// </summary>
        private void WriteResponse(XmlWriter xmlWriter, ItemType item)
        {
            ItemResponseShapeType itemResponseShapeType = new ItemResponseShapeType
            {
                BaseShape = DefaultShapeNamesType.IdOnly,
                AdditionalProperties = new BasePathToElementType[0]
            };

            if (item is MessageType)
            {
                MessageType message = (MessageType)item;
                message.ExtendedProperty = new ExtendedPropertyType[0];
                WriteResponse(xmlWriter, message, itemResponseShapeType);
            }
            else if (item is CalendarItemType)
            {
                CalendarItemType calendarItem = (CalendarItemType)item;
                calendarItem.ExtendedProperty = new ExtendedPropertyType[0];
                WriteResponse(xmlWriter, calendarItem, itemResponseShapeType);
            }
            else if (item is ContactItemType)
            {
                ContactItemType contactItem = (ContactItemType)item;
                contactItem.ExtendedProperty = new ExtendedPropertyType[0];
                WriteResponse(xmlWriter, contactItem, itemResponseShapeType);
            }
            else if (item is TaskType)
            {
                TaskType task = (TaskType)item;
                task.ExtendedProperty = new ExtendedPropertyType[0];
                WriteResponse(xmlWriter, task, itemResponseShapeType);
            }
            else if (item is MeetingRequestMessageType)
            {
                MeetingRequestMessageType meeting = (MeetingRequestMessageType)item;
                meeting.ExtendedProperty = new ExtendedPropertyType[0];
                WriteResponse(xmlWriter, meeting, itemResponseShapeType, EwsMessageTypeSubType.MeetingRequest);
            }
            else
            {
                item.ExtendedProperty = new ExtendedPropertyType[0];
                WriteResponse(xmlWriter, item, itemResponseShapeType);
            }
        }
        #endregion
    }
    #endregion
}
