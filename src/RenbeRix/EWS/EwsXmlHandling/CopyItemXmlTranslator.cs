/*
 * Reads a CopyItem request body into a CopyItemType, passes it to the item functions and writes
 * the CopyItemResponse XML from the result. ProcessRequest runs TryParse, which walks the reader
 * up to the closing CopyItem tag and fills ItemIds, ToFolderId and ReturnNewItemIds; the copy runs
 * and copyItemResponse is stored only when parsing succeeds. WriteResponse and its overloads read
 * that field, so ProcessRequest or WriteGenericErrorResponse must fill it first. Writing nests
 * from the response wrapper to each message, then to each copied item, chosen by its concrete
 * type.
 */
using System;
using System.IO;
using System.Xml;
using ZallaLio.Common.RemoteInterface.DataClasses.EWS;
using EWS;

namespace RenbeRix.EWS.EwsXmlHandling
{
	/// <summary>
	/// Translates a CopyItem request into a CopyItemType, runs the copy through the item functions
	/// and writes the CopyItemResponse XML.
	/// </summary>
	public class CopyItemXmlTranslator : EwsXmlTranslator
	{
		CopyItemType copyItemRequest;
		/// <summary>
		/// Null until ProcessRequest succeeds or WriteGenericErrorResponse runs; WriteResponse
		/// dereferences it without a check, so calling WriteResponse first throws a
		/// NullReferenceException.
		/// </summary>
		CopyItemResponseType copyItemResponse;

		public CopyItemXmlTranslator(XmlTextReader xmlReader, EwsHeader header) : base(xmlReader, header)
		{
			FunctionName = "CopyItem";
		}

        /// <summary>
        /// Returns false when parsing fails and leaves copyItemResponse as it was, so the caller
        /// can write the generic error instead.
        /// </summary>
        public override bool ProcessRequest()
		{
            if (TryParse())
            {
                // A fresh EwsItemFunctions is created for each request and is not kept.
                EwsItemFunctions itemFuncs = new EwsItemFunctions();
                copyItemResponse = itemFuncs.CopyItem(copyItemRequest);
                return true;
            }

		    return false;
		}

        private bool TryParse()
		{
			copyItemRequest = new CopyItemType();

			// Holds the name of the last opened element so that text nodes can be matched to their
			// parent, such as ReturnNewItemIds.
			string prevElemName = "";
			
			while (xmlReader.Read())
			{
				// Reading ends at the closing CopyItem tag, so nodes after this request are not
				// consumed here.
				if(xmlReader.NodeType == XmlNodeType.EndElement && EqualsNodeName(xmlReader.Name, "copyitem"))
					break;

				// ItemIds and ToFolderId are parsed by their own readers; other non-empty elements
				// only update prevElemName.
				if (xmlReader.NodeType == XmlNodeType.Element && !xmlReader.IsEmptyElement)
				{
					prevElemName = GetNodeName(xmlReader.Name);
					string nodeName = prevElemName.ToLowerInvariant();

					if(nodeName == "itemids")
					{
						ItemIdType[] ids;
						// Any malformed item id fails the whole request, and ItemIds is not set.
						if (!TryParse(out ids)) return false;

						copyItemRequest.ItemIds = ids;
						continue;
					}

					if(nodeName == "tofolderid")
					{
						TargetFolderIdType tfid;
						// A bad target folder fails the whole request.
						if (!TryParse(out tfid, "tofolderid")) return false;

						copyItemRequest.ToFolderId = tfid;
						continue;
					}

					continue;
				}

				// For <ReturnNewItemIds>true</ReturnNewItemIds>, the element step sets
				// prevElemName to ReturnNewItemIds, and this text node then sets ReturnNewItemIds
				// to true along with its Specified flag. A self-closing ReturnNewItemIds is never
				// recorded, so neither value changes.
				if (xmlReader.NodeType == XmlNodeType.Text)
				{
					string prevNode = prevElemName.ToLowerInvariant();
					if (prevNode == "returnnewitemids")
					{
						// bool.TryParse ignores case, so True is accepted as well as true.
						bool b;
						// Text that is not "true" or "false" is ignored, and
						// ReturnNewItemIdsSpecified stays false.
						if (bool.TryParse(xmlReader.Value, out b))
						{
							copyItemRequest.ReturnNewItemIds = b;
							copyItemRequest.ReturnNewItemIdsSpecified = true;
							continue;
						}
					}

					continue;
				}
			}

            return true;
		}

        public override void WriteGenericErrorResponse(XmlWriter xmlWriter)
        {
            // Replaces any earlier response with a single error message, so the error reply always
            // holds exactly one CopyItemResponseMessage.
            copyItemResponse = new CopyItemResponseType();

            copyItemResponse.ResponseMessages = new ArrayOfResponseMessagesType();
            ItemInfoResponseMessageType itemRespMsg = new ItemInfoResponseMessageType();
            itemRespMsg.ResponseClass = ResponseClassType.Error;
            itemRespMsg.ResponseCode = ResponseCodeType.ErrorInvalidRequest;
            itemRespMsg.MessageText = "The request could not be processed.";
            itemRespMsg.DescriptiveLinkKeySpecified = true;
            itemRespMsg.ResponseCodeSpecified = true;
            copyItemResponse.ResponseMessages.Items = new ResponseMessageType[] { itemRespMsg };
            // One element name for one item keeps the two arrays the same length, which
            // WriteResponse checks before writing any message.
            copyItemResponse.ResponseMessages.ItemsElementName = new ItemsChoiceType4[] { ItemsChoiceType4.CopyItemResponseMessage };

            WriteResponse(xmlWriter);
        }

        public override void WriteResponse(XmlWriter xmlWriter, MemoryStream ms = null)
        {
            xmlWriter.WriteStartElement("CopyItemResponse", nsMessages);

            xmlWriter.WriteStartElement("ResponseMessages", nsMessages);
            // Items and element names must pair up; with two items and one name, ResponseMessages
            // is written empty.
            if (copyItemResponse.ResponseMessages.Items.Length == copyItemResponse.ResponseMessages.ItemsElementName.Length)
            {
                // The cast throws InvalidCastException if any item is not an
                // ItemInfoResponseMessageType.
                foreach (ItemInfoResponseMessageType itemInfoRespMsg in copyItemResponse.ResponseMessages.Items)
                {
                    WriteResponse(xmlWriter, itemInfoRespMsg);
                }
            }
            xmlWriter.WriteEndElement(); // ResponseMessages

            xmlWriter.WriteEndElement(); // CopyItemResponse
        }

        private void WriteResponse(XmlWriter xmlWriter, ItemInfoResponseMessageType copyItemResponseMessage)
        {
            xmlWriter.WriteStartElement("CopyItemResponseMessage", nsMessages);

            xmlWriter.WriteAttributeString("ResponseClass", copyItemResponseMessage.ResponseClass.ToString());

            // On success ResponseCode comes before Items. On error MessageText is written first,
            // then ResponseCode and DescriptiveLinkKey, each only when its Specified flag is set.
            if (copyItemResponseMessage.ResponseCode == ResponseCodeType.NoError)
            {
                xmlWriter.WriteElementString("ResponseCode", nsMessages, copyItemResponseMessage.ResponseCode.ToString());

                xmlWriter.WriteStartElement("Items", nsMessages);

                // Items.Items is iterated without a null check, so a success reply must always
                // carry an item list.
                foreach (ItemType itemType in copyItemResponseMessage.Items.Items)
                    WriteResponse(xmlWriter, itemType);

                xmlWriter.WriteEndElement(); // Items
            }
            else
            {
                // Falls back to fixed text when MessageText has no value, so an error message
                // always has this element.
                xmlWriter.WriteElementString("MessageText", nsMessages, copyItemResponseMessage.MessageText.HasValue() ? copyItemResponseMessage.MessageText : "Unknown Error");

                if (copyItemResponseMessage.ResponseCodeSpecified)
                    xmlWriter.WriteElementString("ResponseCode", nsMessages, copyItemResponseMessage.ResponseCode.ToString());

                if (copyItemResponseMessage.DescriptiveLinkKeySpecified)
                    xmlWriter.WriteElementString("DescriptiveLinkKey", nsMessages, copyItemResponseMessage.DescriptiveLinkKey.ToString());

                // Error replies still contain an empty Items element.
                xmlWriter.WriteStartElement("Items", nsMessages);
                xmlWriter.WriteEndElement(); // Items
            }

            xmlWriter.WriteEndElement(); // CopyItemResponseMessage
        }

        /// <summary>
        /// Items of any type other than message, calendar item, contact or task write nothing, so
        /// the Items list can hold fewer entries than were copied.
        /// </summary>
        private void WriteResponse(XmlWriter xmlWriter, ItemType item)
        {
            // Copied items are written with IdOnly and no additional properties, so only
            // identifiers go back to the client.
            ItemResponseShapeType responseShape = new ItemResponseShapeType();
            responseShape.BaseShape = DefaultShapeNamesType.IdOnly;
            responseShape.AdditionalProperties = new BasePathToElementType[] { };

            // Each branch hands the item and the IdOnly shape to the WriteResponse overload for
            // its concrete type.
            if (item is MessageType)
            {
                MessageType messageType = (MessageType)item;
                // Clears extended properties so they are not written out alongside the id.
                messageType.ExtendedProperty = new ExtendedPropertyType[] { };
                WriteResponse(xmlWriter, messageType, responseShape);
            }
            else if (item is CalendarItemType)
            {
                CalendarItemType calendarItemType = (CalendarItemType)item;
                calendarItemType.ExtendedProperty = new ExtendedPropertyType[] { };
                WriteResponse(xmlWriter, calendarItemType, responseShape);
            }
            else if (item is ContactItemType)
            {
                ContactItemType contactItemType = (ContactItemType)item;
                contactItemType.ExtendedProperty = new ExtendedPropertyType[] { };
                WriteResponse(xmlWriter, contactItemType, responseShape);
            }
            else if (item is TaskType)
            {
                TaskType taskType = (TaskType)item;
                taskType.ExtendedProperty = new ExtendedPropertyType[] { };
                WriteResponse(xmlWriter, taskType, responseShape);
            }
        }
	}
}
