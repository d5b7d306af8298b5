/*
 * Handles a GetStreamingEvents call in two phases. ProcessRequest only parses the subscription ids
 * and the connection timeout into getStreamingEventsRequest, and the SubscriptionIds and
 * ConnectionTimeout properties expose them to the caller. No events are fetched here. The caller
 * passes each batch as an EwsStreamingEventsResponse to the three-argument WriteResponse, which
 * wraps the batch in the response envelope and sends non-empty batches to the per-event writer.
 * Each event becomes a Created, Deleted, Modified, Moved or NewMail element, and an event that
 * lacks the ids its element needs is left out.
 */
using ZallaLio.Common.RemoteInterface.DataClasses.EWS;
using System;
using System.IO;
using System.Xml;
using EWS;

namespace RenbeRix.EWS.EwsXmlHandling
{
	public class GetStreamingEventsXmlTranslator : EwsXmlTranslator
	{
		private GetStreamingEventsType getStreamingEventsRequest;

		private GetStreamingEventsResponseType getStreamingEventsResponse;

		/// <summary>
		/// Returns an empty array instead of null before parsing, or when the request had no ids,
		/// so callers can loop over it without a null check.
		/// </summary>
		public string[] SubscriptionIds
		{
			get
			{
				if (getStreamingEventsRequest == null || getStreamingEventsRequest.SubscriptionIds == null)
				{
					return new string[0];
				}
				return getStreamingEventsRequest.SubscriptionIds;
			}
		}

		/// <summary>
		/// The minutes the client asked the connection to stay open (ConnectionTimeout); 0 before
		/// parsing.
		/// </summary>
		public int ConnectionTimeout
		{
			get { return getStreamingEventsRequest == null ? 0 : getStreamingEventsRequest.ConnectionTimeout; }
		}

		/// <summary>
		/// "HH" is the 24-hour clock, so 14:05 is written as 14:05.
		/// </summary>
		private string dateAndTimeFormat_StreamingEvent = "yyyy-MM-ddTHH:mm:sszzz";

		private string dateAndTimeFormat_StreamingEvent_UTC = "yyyy-MM-ddTHH:mm:ssZ";

		public GetStreamingEventsXmlTranslator(XmlTextReader xmlReader, EwsHeader header)
			: base(xmlReader, header)
		{
			FunctionName = "GetStreamingEvents";
		}

		/// <summary>
		/// Only parsing happens here; this method makes no backend call.
		/// </summary>
		public override bool ProcessRequest()
		{
			if (!TryParse())
			{
				return false;
			}
			return true;
		}

		private bool TryParse()
		{
			getStreamingEventsRequest = new GetStreamingEventsType();
			// Kept across reads so that a text node can be matched to the last non-empty element
			// start that came before it.
			string localName = "";
			while (xmlReader.Read())
			{
				if (xmlReader.NodeType == XmlNodeType.EndElement && EqualsNodeName(xmlReader.Name, "getstreamingevents"))
				{
					break;
				}
				if (xmlReader.NodeType == XmlNodeType.Element && !xmlReader.IsEmptyElement)
				{
					localName = GetNodeName(xmlReader.Name);
					string text = localName.ToLowerInvariant();
					if (text == "subscriptionids")
					{
						string[] ret;
						// The nested parse reads the ids up to the closing SubscriptionIds
						// element.
						if (!TryParse(out ret, "subscriptionids"))
						{
							return false;
						}
						getStreamingEventsRequest.SubscriptionIds = ret;
					}
				}
				if (xmlReader.NodeType != XmlNodeType.Text)
				{
					continue;
				}
				// For <ConnectionTimeout>30</ConnectionTimeout>, localName is "ConnectionTimeout"
				// when the text "30" arrives, so the timeout becomes 30. A value that is not an
				// integer, such as "abc", fails the whole parse.
				string text2 = localName.ToLowerInvariant();
				if (text2 == "connectiontimeout")
				{
					if (!int.TryParse(xmlReader.Value, out int result))
					{
						return false;
					}
					getStreamingEventsRequest.ConnectionTimeout = result;
				}
			}
			return true;
		}

		public override void WriteGenericErrorResponse(XmlWriter xmlWriter)
		{
			getStreamingEventsResponse = new GetStreamingEventsResponseType();
			getStreamingEventsResponse.ResponseMessages = new ArrayOfResponseMessagesType();
			getStreamingEventsResponse.ResponseMessages.Items = new GetStreamingEventsResponseMessageType[1]
			{
				new GetStreamingEventsResponseMessageType
				{
					ResponseClass = ResponseClassType.Error,
					ResponseCode = ResponseCodeType.ErrorInvalidRequest,
					MessageText = "The request could not be processed.",
					DescriptiveLinkKeySpecified = true,
					ResponseCodeSpecified = true
				}
			};
			getStreamingEventsResponse.ResponseMessages.ItemsElementName = new ItemsChoiceType4[1]
			{
				ItemsChoiceType4.GetStreamingEventsResponseMessage
			};
			WriteResponse(xmlWriter);
		}

		public override void WriteResponse(XmlWriter xmlWriter, MemoryStream ms = null)
		{
		}

		public override void WriteResponse(XmlWriter xmlWriter, EwsStreamingEventsResponse response, bool close = false)
		{
			xmlWriter.WriteStartElement("GetStreamingEventsResponse", nsMessages);
			xmlWriter.WriteStartElement("ResponseMessages", nsMessages);
			xmlWriter.WriteStartElement("GetStreamingEventsResponseMessage", nsMessages);
			xmlWriter.WriteAttributeString("ResponseClass", ResponseClassType.Success.ToString());
			xmlWriter.WriteElementString("ResponseCode", nsMessages, ResponseCodeType.NoError.ToString());
			// A batch with no events, or any batch when close is true, is written as a
			// ConnectionStatus of OK or Closed instead of notifications. Events passed together
			// with close are therefore not written.
			if (response.events.Length == 0 || close)
			{
				xmlWriter.WriteElementString("ConnectionStatus", nsMessages, close ? ConnectionStatusType.Closed.ToString() : ConnectionStatusType.OK.ToString());
			}
			else
			{
				WriteResponse(xmlWriter, response.subscriptionId, response.events);
			}
			xmlWriter.WriteEndElement();
			xmlWriter.WriteEndElement();
			xmlWriter.WriteEndElement();
		}

		protected void WriteResponse(XmlWriter xmlWriter, string subscriptionId, EwsStreamingEvent[] events)
		{
			// One change key, the base64 form of the current UTC time text, is shared by every id
			// in the batch.
			string changeKey = ExchangeHelpers.EncodeTo64(DateTime.UtcNow.ToString());
			xmlWriter.WriteStartElement("Notifications", nsMessages);
			xmlWriter.WriteStartElement("Notification", nsMessages);
			xmlWriter.WriteElementString("SubscriptionId", nsTypes, subscriptionId);
			// All events in the batch go under one Notification element for the given
			// subscription.
			foreach (EwsStreamingEvent streamingEvent in events)
			{
				WriteResponse(xmlWriter, subscriptionId, streamingEvent, changeKey);
			}
			xmlWriter.WriteEndElement();
			xmlWriter.WriteEndElement();
		}

		protected void WriteResponse(XmlWriter xmlWriter, string subscriptionId, EwsStreamingEvent streamingEvent, string changeKey)
		{
			// Kind chooses the format only, and the value is not converted. Local times carry
			// their offset, while Utc and Unspecified times both get a literal Z.
			string format = (streamingEvent.timeStamp.Kind == DateTimeKind.Local) ? dateAndTimeFormat_StreamingEvent : dateAndTimeFormat_StreamingEvent_UTC;
			string text = streamingEvent.timeStamp.ToString(format);
			switch (streamingEvent.modificationType)
			{
			case EWSModificationType.Created:
			{
				// Created, Deleted and NewMail events need both an item id and a parent folder id.
				// An event missing either one is dropped without output.
				if (!streamingEvent.itemId.HasValue() || !streamingEvent.parentFolderId.HasValue())
				{
					break;
				}
				xmlWriter.WriteStartElement("CreatedEvent", nsTypes);
				xmlWriter.WriteElementString("TimeStamp", nsTypes, text);
				ItemIdType item = new ItemIdType
				{
					Id = streamingEvent.itemId,
					ChangeKey = changeKey
				};
				WriteResponse(xmlWriter, item);
				FolderIdType value2 = new FolderIdType
				{
					Id = streamingEvent.parentFolderId,
					ChangeKey = changeKey
				};
				WriteResponse(xmlWriter, value2, "ParentFolderId");
				xmlWriter.WriteEndElement();
				break;
			}
			case EWSModificationType.Deleted:
			{
				if (!streamingEvent.itemId.HasValue() || !streamingEvent.parentFolderId.HasValue())
				{
					break;
				}
				xmlWriter.WriteStartElement("DeletedEvent", nsTypes);
				xmlWriter.WriteElementString("TimeStamp", nsTypes, text);
				ItemIdType value = new ItemIdType
				{
					Id = streamingEvent.itemId,
					ChangeKey = changeKey
				};
				WriteResponse(xmlWriter, value);
				FolderIdType value3 = new FolderIdType
				{
					Id = streamingEvent.parentFolderId,
					ChangeKey = changeKey
				};
				WriteResponse(xmlWriter, value3, "ParentFolderId");
				xmlWriter.WriteEndElement();
				break;
			}
			case EWSModificationType.Modified:
				// An item change is tried first. Otherwise a folder change with both folder ids is
				// written, and a Modified event with neither pair of ids is dropped.
				if (streamingEvent.itemId.HasValue() && streamingEvent.parentFolderId.HasValue())
				{
					xmlWriter.WriteStartElement("ModifiedEvent", nsTypes);
					xmlWriter.WriteElementString("TimeStamp", nsTypes, text);
					ItemIdType value10 = new ItemIdType
					{
						Id = streamingEvent.itemId,
						ChangeKey = changeKey
					};
					WriteResponse(xmlWriter, value10);
					FolderIdType value11 = new FolderIdType
					{
						Id = streamingEvent.parentFolderId,
						ChangeKey = changeKey
					};
					WriteResponse(xmlWriter, value11, "ParentFolderId");
					xmlWriter.WriteEndElement();
				}
				else if (streamingEvent.folderId.HasValue() && streamingEvent.parentFolderId.HasValue())
				{
					xmlWriter.WriteStartElement("ModifiedEvent", nsTypes);
					xmlWriter.WriteElementString("TimeStamp", nsTypes, text);
					FolderIdType value6 = new FolderIdType
					{
						Id = streamingEvent.folderId,
						ChangeKey = changeKey
					};
					WriteResponse(xmlWriter, value6, "FolderId");
					FolderIdType value7 = new FolderIdType
					{
						Id = streamingEvent.parentFolderId,
						ChangeKey = changeKey
					};
					WriteResponse(xmlWriter, value7, "ParentFolderId");
					// A negative unread count is treated as absent and left out.
					if (streamingEvent.unreadCount >= 0)
					{
						xmlWriter.WriteElementString("UnreadCount", nsTypes, streamingEvent.unreadCount.ToString());
					}
					xmlWriter.WriteEndElement();
				}
				break;
			case EWSModificationType.Moved:
				// A move is written as a MovedEvent carrying the old ids too, and only when all
				// four ids are present.
				if (streamingEvent.itemId.HasValue() && streamingEvent.parentFolderId.HasValue() && streamingEvent.oldItemId.HasValue() && streamingEvent.oldParentFolderId.HasValue())
				{
					xmlWriter.WriteStartElement("MovedEvent", nsTypes);
					xmlWriter.WriteElementString("TimeStamp", nsTypes, text);
					ItemIdType value8 = new ItemIdType
					{
						Id = streamingEvent.itemId,
						ChangeKey = changeKey
					};
					WriteResponse(xmlWriter, value8);
					FolderIdType value9 = new FolderIdType
					{
						Id = streamingEvent.parentFolderId,
						ChangeKey = changeKey
					};
					WriteResponse(xmlWriter, value9, "ParentFolderId");
					// The old ids follow the new ones, and each is stamped with the same batch
					// change key.
					ItemIdType value12 = new ItemIdType
					{
						Id = streamingEvent.oldItemId,
						ChangeKey = changeKey
					};
					WriteResponse(xmlWriter, "OldItemId", value12);
					FolderIdType value13 = new FolderIdType
					{
						Id = streamingEvent.oldParentFolderId,
						ChangeKey = changeKey
					};
					WriteResponse(xmlWriter, value13, "OldParentFolderId");
					xmlWriter.WriteEndElement();
				}
				break;
			case EWSModificationType.NewMail:
			{
				if (!streamingEvent.itemId.HasValue() || !streamingEvent.parentFolderId.HasValue())
				{
					break;
				}
				xmlWriter.WriteStartElement("NewMailEvent", nsTypes);
				xmlWriter.WriteElementString("TimeStamp", nsTypes, text);
				ItemIdType value4 = new ItemIdType
				{
					Id = streamingEvent.itemId,
					ChangeKey = changeKey
				};
				WriteResponse(xmlWriter, value4);
				FolderIdType value5 = new FolderIdType
				{
					Id = streamingEvent.parentFolderId,
					ChangeKey = changeKey
				};
				WriteResponse(xmlWriter, value5, "ParentFolderId");
				xmlWriter.WriteEndElement();
				break;
			}
			}
		}
	}
}
