/*
 * Reads a GetEvents poll, hands the subscription id and watermark to
 * EwsFolderFunctions.DoGetEvents, and writes the returned notification as GetEventsResponse XML.
 * ProcessRequest must run before WriteResponse, since the writers read the getEventsResponse
 * field. On a parse failure, WriteGenericErrorResponse fills that field with one error message
 * instead. Writing goes top down: the response writer loops over the messages, each message writes
 * its Notification, and the Notification writer picks an event overload from the matching
 * ItemsElementName entry. The event overloads share the same Watermark and TimeStamp start and
 * differ in which item and folder ids follow.
 */
using ZallaLio.Common.RemoteInterface.DataClasses.EWS;
using System;
using System.IO;
using System.Web;
using System.Xml;
using EWS;

namespace RenbeRix.EWS.EwsXmlHandling
{
    /// <summary>
    /// Translates a GetEvents poll, made of a subscription id and a watermark, fetches the pending
    /// events, and writes the Notification.
    /// </summary>
    public class GetEventsXmlTranslator : EwsXmlTranslator
    {
        
        /// <summary>
        /// Rebuilt by every TryParse call. Only SubscriptionId and Watermark are ever set on it.
        /// </summary>
        private GetEventsType getEventsRequest;
        /// <summary>
        /// Filled by ProcessRequest or WriteGenericErrorResponse and read by WriteResponse.
        /// </summary>
        private GetEventsResponseType getEventsResponse;

        public GetEventsXmlTranslator(XmlTextReader xmlReader, EwsHeader header) : base(xmlReader, header)
        {
            FunctionName = "GetEvents";
        }

        #region Public Methods
        public override bool ProcessRequest()
        {
            if (!TryParse()) return false;

            // Either value may still be null here if its element was missing or empty.
            getEventsResponse = EwsFolderFunctions.DoGetEvents(getEventsRequest);

            return true;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// The values are taken from text nodes under the most recent non-empty element. If an
        /// element repeats, its last text wins. A missing value stays unset, and parsing never
        /// fails.
        /// </summary>
        private bool TryParse()
        {
            getEventsRequest = new GetEventsType();

            // The name starts as an empty string, so any text seen before the first element
            // matches no case.
            string curNodeName = "";
            while (xmlReader.Read())
            {
                // The closing GetEvents tag stops the loop, so nothing after it is read.
                if (xmlReader.NodeType == XmlNodeType.EndElement && EqualsNodeName(xmlReader.Name, "getevents"))
                    break;
                else if (xmlReader.NodeType == XmlNodeType.Element && !xmlReader.IsEmptyElement)
                    curNodeName = GetNodeName(xmlReader.Name);
                else if (xmlReader.NodeType == XmlNodeType.Text)
                {
                    // curNodeName is not cleared at end tags. Text that follows a closed
                    // SubscriptionId element, before the next start tag, would still be stored as
                    // the subscription id.
                    switch (curNodeName.ToLowerInvariant())
                    {
                        case "subscriptionid":
                            // Each text node overwrites the field. For example, "abc<!--x-->def"
                            // arrives as two text nodes around a comment, and only "def" is kept.
                            getEventsRequest.SubscriptionId = xmlReader.Value;
                            break;
                        case "watermark":
                            getEventsRequest.Watermark = xmlReader.Value;
                            break;
                    }
                }
            }

            return true;
        }

        public override void WriteGenericErrorResponse(XmlWriter xmlWriter)
        {
            // Same single-message error shape as the other translators; the one-entry arrays keep
            // the length check in WriteResponse satisfied.
            getEventsResponse = new GetEventsResponseType();
            getEventsResponse.ResponseMessages = new ArrayOfResponseMessagesType();
            GetEventsResponseMessageType respMessage = new GetEventsResponseMessageType();
            respMessage.ResponseClass = ResponseClassType.Error;
            respMessage.ResponseCode = ResponseCodeType.ErrorInvalidRequest;
            respMessage.MessageText = "The request could not be processed.";
            respMessage.DescriptiveLinkKeySpecified = true;
            respMessage.ResponseCodeSpecified = true;
            getEventsResponse.ResponseMessages.Items = new GetEventsResponseMessageType[] { respMessage };
            getEventsResponse.ResponseMessages.ItemsElementName = new ItemsChoiceType4[] { ItemsChoiceType4.GetEventsResponseMessage };

            WriteResponse(xmlWriter);
        }

        public override void WriteResponse(XmlWriter xmlWriter, MemoryStream ms = null)
        {
            xmlWriter.WriteStartElement("GetEventsResponse", nsMessages);
            xmlWriter.WriteStartElement("ResponseMessages", nsMessages);
            // When Items and ItemsElementName differ in length, the ResponseMessages element is
            // written empty.
            if (this.getEventsResponse.ResponseMessages.Items.Length == this.getEventsResponse.ResponseMessages.ItemsElementName.Length)
            {
                foreach (GetEventsResponseMessageType resp in this.getEventsResponse.ResponseMessages.Items)
                    WriteResponse(xmlWriter, resp);
            }
            xmlWriter.WriteEndElement();
            xmlWriter.WriteEndElement();
        }

        private void WriteResponse(XmlWriter xmlWriter, GetEventsResponseMessageType getEventsResponseMessage)
        {
            xmlWriter.WriteStartElement("GetEventsResponseMessage", nsMessages);
            xmlWriter.WriteAttributeString("ResponseClass", getEventsResponseMessage.ResponseClass.ToString());
            // ResponseCode is written here unless the error branch below writes it, which it does
            // when ResponseCodeSpecified is true.
            if (getEventsResponseMessage.ResponseCode == ResponseCodeType.NoError || !getEventsResponseMessage.ResponseCodeSpecified)
                xmlWriter.WriteElementString("ResponseCode", nsMessages, getEventsResponseMessage.ResponseCode.ToString());
            // Worked cases: NoError writes ResponseCode, then the Notification. An error with
            // ResponseCodeSpecified false writes ResponseCode first, then MessageText. An error
            // with it true writes MessageText first, then ResponseCode. The generic error message
            // takes the last path.
            if (getEventsResponseMessage.ResponseCode == ResponseCodeType.NoError)
                WriteResponse(xmlWriter, getEventsResponseMessage.Notification);
            else
            {
                // Falls back to "Unknown Error" when HasValue reports no text.
                xmlWriter.WriteElementString("MessageText", nsMessages, (getEventsResponseMessage.MessageText.HasValue() ? getEventsResponseMessage.MessageText : "Unknown Error"));
                if (getEventsResponseMessage.ResponseCodeSpecified)
                    xmlWriter.WriteElementString("ResponseCode", nsMessages, getEventsResponseMessage.ResponseCode.ToString());
                if (getEventsResponseMessage.DescriptiveLinkKeySpecified)
                    xmlWriter.WriteElementString("DescriptiveLinkKey", nsMessages, getEventsResponseMessage.DescriptiveLinkKey.ToString());
            }
            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Events are written only when Items and ItemsElementName are the same length. Entry i of
        /// Items is cast according to entry i of ItemsElementName, so the two arrays must stay in
        /// step.
        /// </summary>
        private void WriteResponse(XmlWriter xmlWriter, NotificationType notification)
        {
            // The Notification element is in the messages namespace, while all its children are
            // written in the types namespace.
            xmlWriter.WriteStartElement("Notification", nsMessages);
            xmlWriter.WriteElementString("SubscriptionId", nsTypes, notification.SubscriptionId);
            xmlWriter.WriteElementString("PreviousWatermark", nsTypes, notification.PreviousWatermark);
            // The bool is lowered so it is written as "true" or "false", not "True" or "False".
            xmlWriter.WriteElementString("MoreEvents", nsTypes, notification.MoreEvents.ToString().ToLowerInvariant());

            // When the lengths differ, the Notification carries only SubscriptionId,
            // PreviousWatermark and MoreEvents.
            if (notification.Items.Length == notification.ItemsElementName.Length)
            {
                for (int i = 0; i < notification.Items.Length; i++)
                {
                    // An ItemsElementName value not listed here writes nothing for that entry, and
                    // the loop moves on to the next one.
                    switch (notification.ItemsElementName[i])
                    {

                        case ItemsChoiceType.CopiedEvent:
                            // The cast must match the entry's runtime type; a mismatched entry
                            // throws InvalidCastException and stops the write part-way.
                            WriteResponse(xmlWriter, "CopiedEvent", (MovedCopiedEventType)notification.Items[i]);
                            break;
                        case ItemsChoiceType.CreatedEvent:
                            WriteResponse(xmlWriter, "CreatedEvent", (BaseObjectChangedEventType)notification.Items[i]);
                            break;
                        case ItemsChoiceType.DeletedEvent:
                            WriteResponse(xmlWriter, "DeletedEvent", (BaseObjectChangedEventType)notification.Items[i]);
                            break;
                        case ItemsChoiceType.FreeBusyChangedEvent:
                            WriteResponse(xmlWriter, "FreeBusyChangedEvent", (BaseObjectChangedEventType)notification.Items[i]);
                            break;
                        case ItemsChoiceType.ModifiedEvent:
                            // ModifiedEvent has its own overload, which fixes the element name and
                            // can add UnreadCount.
                            WriteResponse(xmlWriter, (ModifiedEventType)notification.Items[i]);
                            break;
                        case ItemsChoiceType.MovedEvent:
                            WriteResponse(xmlWriter, "MovedEvent", (MovedCopiedEventType)notification.Items[i]);
                            break;
                        case ItemsChoiceType.NewMailEvent:
                            WriteResponse(xmlWriter, "NewMailEvent", (BaseObjectChangedEventType)notification.Items[i]);
                            break;
                        case ItemsChoiceType.StatusEvent:
                            // StatusEvent carries only a Watermark, so it goes through the
                            // BaseNotificationEventType overload with no TimeStamp or ids.
                            WriteResponse(xmlWriter, "StatusEvent", notification.Items[i]);
                            break;
                    }
                }
            }
            xmlWriter.WriteEndElement();
        }

        private void WriteResponse(XmlWriter xmlWriter, string nodeName, BaseNotificationEventType item)
        {
            // Only the Watermark is written, even when the object passed in is a subtype with more
            // fields.
            xmlWriter.WriteStartElement(nodeName, nsTypes);
            xmlWriter.WriteElementString("Watermark", nsTypes, item.Watermark);
            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Writes Watermark, TimeStamp, the new item id, the old item id, the old folder id and the
        /// parent folder id, in that order. Item and Item1 are cast to ItemIdType, so a folder id
        /// in either slot would throw here.
        /// </summary>
        private void WriteResponse(XmlWriter xmlWriter, string nodeName, MovedCopiedEventType item)
        {
            xmlWriter.WriteStartElement(nodeName, nsTypes);
            xmlWriter.WriteElementString("Watermark", nsTypes, item.Watermark);
            // TimeStamp uses the shared dateAndTimeFormat, so every event kind formats its time
            // the same way.
            xmlWriter.WriteElementString("TimeStamp", nsTypes, item.TimeStamp.ToString(dateAndTimeFormat));
            // The new item id goes through the overload with its default element name. The old id
            // below goes through the overload that takes an explicit element name.
            WriteResponse(xmlWriter, (ItemIdType)item.Item);
            WriteResponse(xmlWriter, "OldItemId", (ItemIdType)item.Item1);
            // The old parent is written under the explicit name OldFolderId. The current parent
            // uses the overload with the default element name.
            WriteResponse(xmlWriter, "OldFolderId", item.OldParentFolderId);
            WriteResponse(xmlWriter, item.ParentFolderId);
            xmlWriter.WriteEndElement();
        }

        private void WriteResponse(XmlWriter xmlWriter, string nodeName, BaseObjectChangedEventType item)
        {
            xmlWriter.WriteStartElement(nodeName, nsTypes);
            xmlWriter.WriteElementString("Watermark", nsTypes, item.Watermark);
            xmlWriter.WriteElementString("TimeStamp", nsTypes, item.TimeStamp.ToString(dateAndTimeFormat));
            // Created, deleted, free/busy and new-mail events all share this layout. The Item slot
            // is cast to ItemIdType, so a folder id there would throw.
            WriteResponse(xmlWriter, (ItemIdType)item.Item);
            WriteResponse(xmlWriter, item.ParentFolderId);
            xmlWriter.WriteEndElement();
        }

        private void WriteResponse(XmlWriter xmlWriter, ModifiedEventType item)
        {
            xmlWriter.WriteStartElement("ModifiedEvent", nsTypes);
            xmlWriter.WriteElementString("Watermark", nsTypes, item.Watermark);
            xmlWriter.WriteElementString("TimeStamp", nsTypes, item.TimeStamp.ToString(dateAndTimeFormat));
            WriteResponse(xmlWriter, (ItemIdType)item.Item);
            // Unlike the other event overloads, the parent folder id is written here with an
            // explicit ParentFolderId element name.
            WriteResponse(xmlWriter, item.ParentFolderId, "ParentFolderId");
            // UnreadCount is written only when its Specified flag is set.
            if (item.UnreadCountSpecified)
                xmlWriter.WriteElementString("UnreadCount", nsTypes, item.UnreadCount.ToString());
            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Any event kind that is not listed maps to "StatusEvent".
        /// </summary>
        private string GetEventNodeName(ItemsChoiceType itemType)
        {
            // Each listed kind returns the same element name that the Notification writer uses for
            // it.
            switch (itemType)
            {
                case ItemsChoiceType.CopiedEvent: return "CopiedEvent";
                case ItemsChoiceType.CreatedEvent: return "CreatedEvent";
                case ItemsChoiceType.DeletedEvent: return "DeletedEvent";
                case ItemsChoiceType.FreeBusyChangedEvent: return "FreeBusyChangedEvent";
                case ItemsChoiceType.ModifiedEvent: return "ModifiedEvent";
                case ItemsChoiceType.MovedEvent: return "MovedEvent";
                case ItemsChoiceType.NewMailEvent: return "NewMailEvent";
                case ItemsChoiceType.StatusEvent: return "StatusEvent";
                default: return "StatusEvent";
            }
        }

        #endregion
    }
}
