/*
 * Reads an EWS FindItem request from an XML reader into a FindItemType, passes it to
 * EwsItemFunctions.FindItem, and writes the result back as FindItemResponse XML. ProcessRequest
 * must run before writing. It fills findItemRequest by parsing and then stores the service's
 * answer in findItemResponse, and the writers read both fields. WriteGenericErrorResponse instead
 * builds a one-message error response in findItemResponse and reuses the same writer path. The
 * writers go down from the response through each message and its root folder to the items, and
 * each overload opens and closes its own element.
 */
using ZallaLio.Common.RemoteInterface.DataClasses.EWS;
using System;
using System.IO;
using System.Linq;
using System.Web;
using System.Xml;
using EWS;

namespace RenbeRix.EWS.EwsXmlHandling
{
    /// <summary>
    /// Translator for the FindItem operation; its two fields carry state from parsing through the
    /// service call to response writing, so parse, call and write must happen on the same instance.
    /// </summary>
    public class FindItemXmlTranslator : EwsXmlTranslator
    {
        /// <summary>
        /// Rebuilt on every TryParse; the item writer reads its ItemShape for each item, so it has
        /// to be filled before items are written.
        /// </summary>
        private FindItemType findItemRequest;
        /// <summary>
        /// Set either by ProcessRequest from the service call or by WriteGenericErrorResponse; the
        /// public WriteResponse reads it directly, so one of the two must run first.
        /// </summary>
        private FindItemResponseType findItemResponse;

        public FindItemXmlTranslator(XmlTextReader xmlReader, EwsHeader header) : base(xmlReader, header)
        {
            FunctionName = "FindItem";
        }

        /// <summary>
        /// Returns false only when parsing fails, and then FindItem is not called and
        /// findItemResponse keeps its previous value; on true the response is ready for
        /// WriteResponse.
        /// </summary>
        public override bool ProcessRequest()
        {
            if (!TryParse()) return false;

            EwsItemFunctions ews = new EwsItemFunctions();
            findItemResponse = ews.FindItem(findItemRequest);

            return true;
        }

        /// <summary>
        /// Starts from a fresh FindItemType, reads the current element's attributes, then reads
        /// child elements until the FindItem end tag. Returns false as soon as any child parser
        /// except the ParentFolderIds one fails; reaching the end of input without the end tag
        /// still returns true.
        /// </summary>
        private bool TryParse()
        {
            findItemRequest = new FindItemType();

            string curNodeName;

            // Attribute names are lower-cased, so "Traversal" and "traversal" both match, but
            // Enum.TryParse is called without ignoreCase, so the value must match a member name
            // exactly; a rejected value is ignored and Traversal keeps its default.
            for (int i = 0; i < xmlReader.AttributeCount; i++)
            {
                xmlReader.MoveToAttribute(i);
                curNodeName = xmlReader.Name.ToLowerInvariant();
                switch (curNodeName)
                {
                    case "traversal":
                        ItemQueryTraversalType qTraversalType;
                        if (Enum.TryParse<ItemQueryTraversalType>(xmlReader.Value, out qTraversalType))
                            this.findItemRequest.Traversal = qTraversalType;
                        break;
                }
            }

            while (xmlReader.Read())
            {
                // Only non-empty elements are dispatched, so a self-closing child such as an empty
                // ItemShape element sets nothing.
                if (xmlReader.NodeType == XmlNodeType.EndElement && EqualsNodeName(xmlReader.Name, "finditem"))
                    break;
                else if (xmlReader.NodeType == XmlNodeType.Element && !xmlReader.IsEmptyElement)
                {
                    // Lower-casing the result makes the switch below independent of the element's
                    // casing.
                    curNodeName = GetNodeName(xmlReader.Name).ToLowerInvariant();
                    CalendarViewType calView;
                    ContactsViewType contView;
                    DistinguishedGroupByType distinctGroupByType;
                    FractionalPageViewType fracView;
                    GroupByType groupByType;
                    IndexedPageViewType indView;
                    ItemResponseShapeType responseShapeType;
                    BaseFolderIdType[] folderIdType;
                    QueryStringType qStringType;
                    RestrictionType restrictType;
                    switch (curNodeName)
                    {
                        // All view elements write the same Item property and both grouping
                        // elements write Item1, so if a request holds two elements of one kind,
                        // the later one replaces the earlier.
                        case "calendarview":
                            if (!TryParse(out calView)) return false;
                            this.findItemRequest.Item = calView;
                            break;
                        case "contactsview":
                            if (!TryParse(out contView)) return false;
                            this.findItemRequest.Item = contView;
                            break;
                        case "distinguishedgroupby":
                            if (!TryParse(out distinctGroupByType)) return false;
                            this.findItemRequest.Item1 = distinctGroupByType;
                            break;
                        case "fractionalpageitemview":
                            if (!TryParse(out fracView)) return false;
                            this.findItemRequest.Item = fracView;
                            break;
                        case "groupby":
                            if (!TryParse(out groupByType)) return false;
                            this.findItemRequest.Item1 = groupByType;
                            break;
                        case "indexedpageitemview":
                            if (!TryParse(out indView)) return false;
                            this.findItemRequest.Item = indView;
                            break;
                        case "itemshape":
                            if (!TryParse(out responseShapeType)) return false;
                            this.findItemRequest.ItemShape = responseShapeType;
                            break;
                        case "parentfolderids":
                            // Unlike the other cases, a failed ParentFolderIds parse does not end
                            // parsing: continue resumes the read loop, and ParentFolderIds stays
                            // unset.
                            if (!TryParse(out folderIdType, "parentfolderids")) continue;
                            this.findItemRequest.ParentFolderIds = folderIdType;
                            break;
                        case "querystring":
                            if (!TryParse(out qStringType)) return false;
                            this.findItemRequest.QueryString = qStringType;
                            break;
                        case "restriction":
                            if (!TryParse(out restrictType)) return false;
                            this.findItemRequest.Restriction = restrictType;
                            break;
                        case "sortorder":
                            FieldOrderType[] fieldOrder;
                            if (!TryParse(out fieldOrder)) return false;
                            this.findItemRequest.SortOrder = fieldOrder;
                            break;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Replaces any existing response with one Error message carrying ErrorInvalidRequest and
        /// writes it through the normal path; both arrays get exactly one entry, so the length
        /// check in WriteResponse passes.
        /// </summary>
        public override void WriteGenericErrorResponse(XmlWriter xmlWriter)
        {
            findItemResponse = new FindItemResponseType();
            findItemResponse.ResponseMessages = new ArrayOfResponseMessagesType();
            FindItemResponseMessageType respMessage = new FindItemResponseMessageType();
            respMessage.ResponseClass = ResponseClassType.Error;
            respMessage.ResponseCode = ResponseCodeType.ErrorInvalidRequest;
            respMessage.MessageText = "The request could not be processed.";
            // With both Specified flags set, the error branch of the message writer emits
            // ResponseCode and DescriptiveLinkKey after MessageText.
            respMessage.DescriptiveLinkKeySpecified = true;
            respMessage.ResponseCodeSpecified = true;
            findItemResponse.ResponseMessages.Items = new FindItemResponseMessageType[] { respMessage };
            findItemResponse.ResponseMessages.ItemsElementName = new ItemsChoiceType4[] { ItemsChoiceType4.FindItemResponseMessage };

            WriteResponse(xmlWriter);
        }

        /// <summary>
        /// Messages are written only when Items and ItemsElementName have equal length; otherwise
        /// an empty ResponseMessages element is produced. The foreach casts each entry to
        /// FindItemResponseMessageType, so an entry of another message type would throw
        /// InvalidCastException.
        /// </summary>
        public override void WriteResponse(XmlWriter xmlWriter, MemoryStream ms = null)
        {
            xmlWriter.WriteStartElement("FindItemResponse", nsMessages);
            xmlWriter.WriteStartElement("ResponseMessages", nsMessages);
            if (this.findItemResponse.ResponseMessages.Items.Length == this.findItemResponse.ResponseMessages.ItemsElementName.Length)
            {
                foreach (FindItemResponseMessageType resp in this.findItemResponse.ResponseMessages.Items)
                    WriteResponse(xmlWriter, resp);
            }
            xmlWriter.WriteEndElement();
            xmlWriter.WriteEndElement();
        }

        private void WriteResponse(XmlWriter xmlWriter, FindItemResponseMessageType findItemResponseMessage)
        {
            xmlWriter.WriteStartElement("FindItemResponseMessage", nsMessages);
            xmlWriter.WriteAttributeString("ResponseClass", findItemResponseMessage.ResponseClass.ToString());
            // Success is decided by ResponseCode alone, and the ResponseClass attribute is written
            // in both cases. With NoError, only the code and the RootFolder are written. With any
            // other code, MessageText comes first, using "Unknown Error" when HasValue is false,
            // followed by ResponseCode and DescriptiveLinkKey only if their Specified flags are
            // set.
            if (findItemResponseMessage.ResponseCode == ResponseCodeType.NoError)
            {
                xmlWriter.WriteElementString("ResponseCode", nsMessages, findItemResponseMessage.ResponseCode.ToString());
                WriteResponse(xmlWriter, findItemResponseMessage.RootFolder);
            }
            else
            {
                xmlWriter.WriteElementString("MessageText", nsMessages, (findItemResponseMessage.MessageText.HasValue() ? findItemResponseMessage.MessageText : "Unknown Error"));
                if (findItemResponseMessage.ResponseCodeSpecified)
                    xmlWriter.WriteElementString("ResponseCode", nsMessages, findItemResponseMessage.ResponseCode.ToString());
                if (findItemResponseMessage.DescriptiveLinkKeySpecified)
                    xmlWriter.WriteElementString("DescriptiveLinkKey", nsMessages, findItemResponseMessage.DescriptiveLinkKey.ToString());
            }
            xmlWriter.WriteEndElement();
        }

        protected void WriteResponse(XmlWriter xmlWriter, FindItemParentType rootFolder)
        {
            xmlWriter.WriteStartElement("RootFolder", nsMessages);
            // Each paging attribute appears only when its Specified flag is set.
            // IncludesLastItemInRange is lower-cased because bool.ToString gives "True", while XML
            // booleans are "true" or "false".
            if (rootFolder.AbsoluteDenominatorSpecified)
                xmlWriter.WriteAttributeString("AbsoluteDenominator", rootFolder.AbsoluteDenominator.ToString());
            if (rootFolder.IncludesLastItemInRangeSpecified)
                xmlWriter.WriteAttributeString("IncludesLastItemInRange", rootFolder.IncludesLastItemInRange.ToString().ToLowerInvariant());
            if (rootFolder.IndexedPagingOffsetSpecified)
                xmlWriter.WriteAttributeString("IndexedPagingOffset", rootFolder.IndexedPagingOffset.ToString());
            if (rootFolder.NumeratorOffsetSpecified)
                xmlWriter.WriteAttributeString("NumeratorOffset", rootFolder.NumeratorOffset.ToString());
            if (rootFolder.TotalItemsInViewSpecified)
                xmlWriter.WriteAttributeString("TotalItemsInView", rootFolder.TotalItemsInView.ToString());

            // Item holds either plain items or grouped items; any other value, including null,
            // leaves RootFolder with attributes only.
            if (rootFolder.Item is ArrayOfRealItemsType)
                WriteResponse(xmlWriter, (ArrayOfRealItemsType)rootFolder.Item);
            else if (rootFolder.Item is ArrayOfGroupedItemsType)
                WriteResponse(xmlWriter, (ArrayOfGroupedItemsType)rootFolder.Item);
            xmlWriter.WriteEndElement();
        }

        protected void WriteResponse(XmlWriter xmlWriter, ArrayOfRealItemsType itemsArr)
        {
            xmlWriter.WriteStartElement("Items", nsTypes);
            // Items go into the types namespace, unlike the outer elements in the messages
            // namespace, and every item is shaped by the request's ItemShape. Order matters
            // because the meeting types also pass the MessageType test: a
            // MeetingRequestMessageType hits the first branch and is tagged MeetingRequest,
            // whereas if the MessageType test came first it would be tagged Unknown. Null entries
            // fall through every branch and are skipped.
            foreach (ItemType item in itemsArr.Items)
            {
                // Work down from most specific subtypes to least specific
                if (item is MeetingRequestMessageType)
                    WriteResponse(xmlWriter, (MessageType)item, findItemRequest.ItemShape, EwsMessageTypeSubType.MeetingRequest);
                else if (item is MeetingCancellationMessageType)
                    WriteResponse(xmlWriter, (MessageType)item, findItemRequest.ItemShape, EwsMessageTypeSubType.MeetingCancellation);
                else if (item is MeetingResponseMessageType)
                    WriteResponse(xmlWriter, (MessageType)item, findItemRequest.ItemShape, EwsMessageTypeSubType.MeetingResponse);
                else if (item is MeetingMessageType)
                    WriteResponse(xmlWriter, (MessageType)item, findItemRequest.ItemShape, EwsMessageTypeSubType.MeetingMessage);
                else if (item is ContactItemType)
                    WriteResponse(xmlWriter, (ContactItemType)item, findItemRequest.ItemShape);
                else if (item is CalendarItemType)
                    WriteResponse(xmlWriter, (CalendarItemType)item, findItemRequest.ItemShape);
                else if (item is TaskType)
                    WriteResponse(xmlWriter, (TaskType)item, findItemRequest.ItemShape);
                else if (item is MessageType)
                    WriteResponse(xmlWriter, (MessageType)item, findItemRequest.ItemShape, EwsMessageTypeSubType.Unknown);
                else if (item != null)
                    WriteResponse(xmlWriter, item, findItemRequest.ItemShape);
            }
            xmlWriter.WriteEndElement();
        }

        protected void WriteResponse(XmlWriter xmlWriter, ArrayOfGroupedItemsType groupedItemsArr)
        {
        }
    }    
}
