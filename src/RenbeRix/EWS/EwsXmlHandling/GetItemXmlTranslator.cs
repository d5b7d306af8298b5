/*
 * Handles a GetItem call. ProcessRequest parses the request body from the shared reader into
 * getItemRequest, passes it to EwsItemFunctions.GetItem, and keeps the result in getItemResponse
 * for WriteResponse to turn into XML. ProcessRequest has to succeed before WriteResponse runs,
 * because the item writers read both the response and the ItemShape of the parsed request. When
 * processing cannot go on, WriteGenericErrorResponse fills getItemResponse with one error message
 * and reuses the same writer.
 */
using ZallaLio.Common.RemoteInterface.DataClasses.EWS;
using System;
using System.IO;
using System.Xml;
using EWS;

namespace RenbeRix.EWS.EwsXmlHandling
{
	public class GetItemXmlTranslator : EwsXmlTranslator
	{
		/// <summary>
		/// Filled by TryParse; its ItemShape is read again when each returned item is written.
		/// </summary>
		private GetItemType getItemRequest;

		/// <summary>
		/// Set either by ProcessRequest from the backend or by WriteGenericErrorResponse, and
		/// WriteResponse dereferences it, so one of them must run first.
		/// </summary>
		private GetItemResponseType getItemResponse;

		public GetItemXmlTranslator(XmlTextReader xmlReader, EwsHeader header)
			: base(xmlReader, header)
		{
			FunctionName = "GetItem";
		}

		public override bool ProcessRequest()
		{
			// A parse failure returns false before any backend call, so getItemResponse stays
			// unset.
			if (!TryParse())
			{
				return false;
			}
			EwsItemFunctions ewsItemFunctions = new EwsItemFunctions();
			// Returns true whatever the result holds, so error messages from the backend reach the
			// client through WriteResponse rather than through this return value.
			getItemResponse = ewsItemFunctions.GetItem(getItemRequest);
			return true;
		}

		private bool TryParse()
		{
			getItemRequest = new GetItemType();
			// Reads until the closing GetItem element or the end of input. Elements other than
			// ItemShape and ItemIds are passed over while the reader walks through their content.
			while (xmlReader.Read())
			{
				if (xmlReader.NodeType == XmlNodeType.EndElement && EqualsNodeName(xmlReader.Name, "getitem"))
				{
					break;
				}
				// Empty elements such as <ItemIds/> are skipped, so the matching property stays
				// null instead of being parsed.
				if (xmlReader.NodeType != XmlNodeType.Element || xmlReader.IsEmptyElement)
				{
					continue;
				}
				string localName = GetNodeName(xmlReader.Name);
				// Names are matched in lowercase, so ItemShape, itemshape and ITEMSHAPE all select
				// the same case.
				string text = localName.ToLowerInvariant();
				ItemResponseShapeType ret;
				ItemIdType[] ret2;
				switch (text)
				{
				case "itemshape":
					// A failure in either nested parse rejects the whole request.
					if (!TryParse(out ret))
					{
						return false;
					}
					getItemRequest.ItemShape = ret;
					break;
				case "itemids":
					if (!TryParse(out ret2))
					{
						return false;
					}
					getItemRequest.ItemIds = ret2;
					break;
				}
			}
			return true;
		}

		public override void WriteGenericErrorResponse(XmlWriter xmlWriter)
		{
			getItemResponse = new GetItemResponseType();
			getItemResponse.ResponseMessages = new ArrayOfResponseMessagesType();
			// One message paired with one element name keeps the two arrays the same length, and
			// WriteResponse needs that to write the messages.
			getItemResponse.ResponseMessages.Items = new ItemInfoResponseMessageType[1]
			{
				new ItemInfoResponseMessageType
				{
					ResponseClass = ResponseClassType.Error,
					ResponseCode = ResponseCodeType.ErrorInvalidRequest,
					MessageText = "The request could not be processed.",
					DescriptiveLinkKeySpecified = true,
					ResponseCodeSpecified = true
				}
			};
			getItemResponse.ResponseMessages.ItemsElementName = new ItemsChoiceType4[1]
			{
				ItemsChoiceType4.GetItemResponseMessage
			};
			// The null stream turns off the size limit in WriteResponse.
			WriteResponse(xmlWriter, (MemoryStream)null);
		}

		public override void WriteResponse(XmlWriter xmlWriter, MemoryStream ms = null)
		{
			xmlWriter.WriteStartElement("GetItemResponse", nsMessages);
			xmlWriter.WriteStartElement("ResponseMessages", nsMessages);
			// Items and ItemsElementName are parallel arrays. When their lengths differ, none of
			// the messages is written, and a single success message with an empty Items element
			// takes their place.
			if (getItemResponse.ResponseMessages.Items.Length == getItemResponse.ResponseMessages.ItemsElementName.Length)
			{
				if (getItemResponse.ResponseMessages.Items.Length != 0)
				{
					foreach (ItemInfoResponseMessageType getItemResponseMessage in getItemResponse.ResponseMessages.Items)
					{
						WriteResponse(xmlWriter, getItemResponseMessage);
						// The size is checked after each message is written, so the message that
						// crosses the limit is still included. For example, a stream at 9,900,000
						// bytes that grows to 10,400,000 keeps that message, and the loop then
						// stops.
						if (ms != null && ms.Length > 10000000)
						{
							break;
						}
					}
				}
				else
				{
					// An empty message list still produces one success message with an empty Items
					// element, so the response keeps its structure.
					xmlWriter.WriteStartElement("GetItemResponseMessage", nsMessages);
					xmlWriter.WriteAttributeString("ResponseClass", ResponseClassType.Success.ToString());
					xmlWriter.WriteElementString("ResponseCode", nsMessages, ResponseCodeType.NoError.ToString());
					xmlWriter.WriteStartElement("Items", nsMessages);
					xmlWriter.WriteEndElement();
					xmlWriter.WriteEndElement();
				}
			}
			else
			{
				xmlWriter.WriteStartElement("GetItemResponseMessage", nsMessages);
				xmlWriter.WriteAttributeString("ResponseClass", ResponseClassType.Success.ToString());
				xmlWriter.WriteElementString("ResponseCode", nsMessages, ResponseCodeType.NoError.ToString());
				xmlWriter.WriteStartElement("Items", nsMessages);
				xmlWriter.WriteEndElement();
				xmlWriter.WriteEndElement();
			}
			xmlWriter.WriteEndElement();
			xmlWriter.WriteEndElement();
		}

		private void WriteResponse(XmlWriter xmlWriter, ItemInfoResponseMessageType getItemResponseMessage)
		{
			xmlWriter.WriteStartElement("GetItemResponseMessage", nsMessages);
			xmlWriter.WriteAttributeString("ResponseClass", getItemResponseMessage.ResponseClass.ToString());
			// Only a NoError message lists items. Any other code writes MessageText, then
			// ResponseCode and DescriptiveLinkKey if their Specified flags are set, and then an
			// empty Items element.
			if (getItemResponseMessage.ResponseCode == ResponseCodeType.NoError)
			{
				xmlWriter.WriteElementString("ResponseCode", nsMessages, getItemResponseMessage.ResponseCode.ToString());
				xmlWriter.WriteStartElement("Items", nsMessages);
				if (getItemResponseMessage.Items.Items != null)
				{
					ItemType[] items = getItemResponseMessage.Items.Items;
					foreach (ItemType item in items)
					{
						WriteResponse(xmlWriter, item);
					}
				}
				xmlWriter.WriteEndElement();
			}
			else
			{
				// When HasValue is false for the text, "Unknown Error" is written in its place.
				xmlWriter.WriteElementString("MessageText", nsMessages, getItemResponseMessage.MessageText.HasValue() ? getItemResponseMessage.MessageText : "Unknown Error");
				if (getItemResponseMessage.ResponseCodeSpecified)
				{
					xmlWriter.WriteElementString("ResponseCode", nsMessages, getItemResponseMessage.ResponseCode.ToString());
				}
				if (getItemResponseMessage.DescriptiveLinkKeySpecified)
				{
					xmlWriter.WriteElementString("DescriptiveLinkKey", nsMessages, getItemResponseMessage.DescriptiveLinkKey.ToString());
				}
				xmlWriter.WriteStartElement("Items", nsMessages);
				xmlWriter.WriteEndElement();
			}
			xmlWriter.WriteEndElement();
		}

		private void WriteResponse(XmlWriter xmlWriter, ItemType item)
		{
			// An is-test also matches derived classes, so the meeting types are tested before
			// MessageType. The general ItemType writer at the end takes every item that no earlier
			// test matched.
			if (item is MeetingRequestMessageType)
			{
				WriteResponse(xmlWriter, (MessageType)item, getItemRequest.ItemShape, EwsMessageTypeSubType.MeetingRequest);
				return;
			}
			if (item is MeetingCancellationMessageType)
			{
				WriteResponse(xmlWriter, (MessageType)item, getItemRequest.ItemShape, EwsMessageTypeSubType.MeetingCancellation);
				return;
			}
			if (item is MeetingResponseMessageType)
			{
				WriteResponse(xmlWriter, (MessageType)item, getItemRequest.ItemShape, EwsMessageTypeSubType.MeetingResponse);
				return;
			}
			if (item is MeetingMessageType)
			{
				WriteResponse(xmlWriter, (MessageType)item, getItemRequest.ItemShape, EwsMessageTypeSubType.MeetingMessage);
				return;
			}
			if (item is MessageType)
			{
				WriteResponse(xmlWriter, (MessageType)item, getItemRequest.ItemShape, EwsMessageTypeSubType.Unknown);
				return;
			}
			if (item is CalendarItemType)
			{
				WriteResponse(xmlWriter, (CalendarItemType)item, getItemRequest.ItemShape);
				return;
			}
			if (item is ContactItemType)
			{
				WriteResponse(xmlWriter, (ContactItemType)item, getItemRequest.ItemShape);
				return;
			}
			if (item is TaskType)
			{
				WriteResponse(xmlWriter, (TaskType)item, getItemRequest.ItemShape);
				return;
			}
			WriteResponse(xmlWriter, item, getItemRequest.ItemShape);
		}
	}
}
