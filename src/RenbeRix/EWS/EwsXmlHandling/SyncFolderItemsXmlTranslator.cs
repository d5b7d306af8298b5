/*
 * Handles SyncFolderItems. It reads the request into a SyncFolderItemsType, gets a
 * SyncFolderItemsResponseType from a new EwsItemFunctions instance, and writes that response as
 * XML. The parsed request is kept because every created or updated item is written with its
 * ItemShape, so TryParse must run before WriteResponse. Changes are written by pairing
 * Changes.Items with Changes.ItemsElementName by index. Created and updated items are dispatched
 * on their runtime type to the matching writer, while deletes and read-flag changes are written by
 * item id.
 */
using System;
using System.IO;
using System.Xml;
using ZallaLio.Common.RemoteInterface.DataClasses.EWS;
using EWS;

namespace RenbeRix.EWS.EwsXmlHandling
{
	/// <summary>
	/// Xml Translator for the SyncFolderItems function
	/// </summary>
	public class SyncFolderItemsXmlTranslator : EwsXmlTranslator
	{
		/// <summary>
		/// The internal operation
		/// </summary>
		private SyncFolderItemsType _syncFolderItemsRequest;

		/// <summary>
		/// The internal response
		/// </summary>
		private SyncFolderItemsResponseType _syncFolderItemsResponse;

		/// <summary>
		/// Creates a new Ews Xml Translator
		/// </summary>
		/// <param name="xmlReader">The xml reader to process</param>
		/// <param name="header">The current headers for processing</param>
		public SyncFolderItemsXmlTranslator(XmlTextReader xmlReader, EwsHeader header) : base(xmlReader, header)
		{
			FunctionName = "SyncFolderItems";
		}

		/// <summary>
		/// Processes the request
		/// </summary>
		/// <returns></returns>
		public override bool ProcessRequest()
		{
			if (!TryParse())
				return false;

			// A fresh EwsItemFunctions is created for each request; nothing from it is kept once
			// the response is returned.
			EwsItemFunctions itemFunctions = new EwsItemFunctions();

			_syncFolderItemsResponse = itemFunctions.SyncFolderItems(_syncFolderItemsRequest);

			return true;
		}

		/// <summary>
		/// Parses an XmlTextReader into a SyncFolderItems operation
		/// </summary>
		/// <returns></returns>
		public bool TryParse()
		{
			string element = "";

			// Initialize operation
			_syncFolderItemsRequest = new SyncFolderItemsType();

			// Reads until the closing SyncFolderItems tag or the end of input. A bad
			// MaxChangesReturned or SyncScope value stops it early with false.
			while (xmlReader.Read())
			{
				if ((xmlReader.NodeType == XmlNodeType.EndElement) && (EqualsNodeName(xmlReader.Name, "syncfolderitems")))
					break;
				// Self-closing elements are passed over. A self-closing Ignore therefore leaves
				// Ignore null rather than an empty array.
				if ((xmlReader.NodeType == XmlNodeType.Element) && (!xmlReader.IsEmptyElement))
				{
					element = GetNodeName(xmlReader.Name);
					switch (element.ToLowerInvariant())
					{
						case "itemshape":
							ItemResponseShapeType itemResponseShape;
							if (!TryParse(out itemResponseShape))
								return false;
							this._syncFolderItemsRequest.ItemShape = itemResponseShape;
							break;
						case "syncfolderid":
							TargetFolderIdType targetFolderId;
							if (!TryParse(out targetFolderId, "syncfolderid"))
								return false;
							this._syncFolderItemsRequest.SyncFolderId = targetFolderId;
							break;
						case "ignore":
							// The ItemId children are read up to the closing Ignore tag, so the
							// elements after it are still parsed.
							System.Collections.Generic.List<ItemIdType> items = new System.Collections.Generic.List<ItemIdType>();
							// Only ItemId elements whose parse succeeds are kept, and a failed one
							// is dropped without failing the request. For two ItemIds where the
							// second fails, Ignore ends up with one entry.
							while (xmlReader.Read() && !(xmlReader.NodeType == XmlNodeType.EndElement && EqualsNodeName(xmlReader.Name, "ignore")))
							{
								ItemIdType item;
								if (xmlReader.NodeType == XmlNodeType.Element && EqualsNodeName(xmlReader.Name, "itemid") && TryParse(out item))
									items.Add(item);
							}
							// Ignore is set even when no ids were kept, in which case it becomes
							// an empty array.
							this._syncFolderItemsRequest.Ignore = items.ToArray();
							break;
						default:
							break;
					}
					continue;
				}
				if (xmlReader.NodeType == XmlNodeType.Text)
				{
					switch (element.ToLowerInvariant())
					{
						case "maxchangesreturned":
							int maxChangesReturned;
							// Unlike the Subscribe parsers, a non-numeric MaxChangesReturned fails
							// the whole request instead of being skipped.
							if (!int.TryParse(xmlReader.Value, out maxChangesReturned))
								return false;
							this._syncFolderItemsRequest.MaxChangesReturned = maxChangesReturned;
							break;
						case "syncscope":
							SyncFolderItemsScopeType syncFolderItemScope;
							// This Enum.TryParse overload is case-sensitive and also accepts
							// numeric strings, so syncscope in lower case fails the request, while
							// a digit string parses.
							if (!Enum.TryParse<SyncFolderItemsScopeType>(xmlReader.Value, out syncFolderItemScope))
								return false;
							this._syncFolderItemsRequest.SyncScope = syncFolderItemScope;
							// The Specified flag marks SyncScope as supplied, so the enum's
							// default value can be told apart from an absent element.
							this._syncFolderItemsRequest.SyncScopeSpecified = true;
							break;
						case "syncstate":
							this._syncFolderItemsRequest.SyncState = xmlReader.Value;
							break;
						default:
							break;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Writes a generaic error response
		/// </summary>
		/// <param name="xmlWriter"></param>
		public override void WriteGenericErrorResponse(XmlWriter xmlWriter)
		{
			// Replaces any response with a single Error message carrying ErrorInvalidRequest,
			// which the error branch writes as MessageText, ResponseCode and DescriptiveLinkKey.
			this._syncFolderItemsResponse = new SyncFolderItemsResponseType()
			{
				ResponseMessages = new ArrayOfResponseMessagesType
				{
					Items = new ResponseMessageType[]
					{
						new SyncFolderItemsResponseMessageType()
						{
							ResponseClass = ResponseClassType.Error,
							ResponseCode = ResponseCodeType.ErrorInvalidRequest,
							MessageText = "The request could not be processed.",
							DescriptiveLinkKeySpecified = true,
							ResponseCodeSpecified = true
						}
					},
					ItemsElementName = new ItemsChoiceType4[]
					{
						ItemsChoiceType4.SyncFolderItemsResponseMessage
					}
				}
			};

			WriteResponse(xmlWriter);
		}

		/// <summary>
		/// Writes the response
		/// </summary>
		/// <param name="xmlWriter"></param>
		/// <param name="ms"></param>
		public override void WriteResponse(XmlWriter xmlWriter, MemoryStream ms = null)
		{
			// Write response
			xmlWriter.WriteStartElement("SyncFolderItemsResponse", nsMessages);

			xmlWriter.WriteStartElement("ResponseMessages", nsMessages);
			// The foreach casts each message to SyncFolderItemsResponseMessageType, so a message
			// of another type would throw InvalidCastException.
			foreach (SyncFolderItemsResponseMessageType responseMessage in this._syncFolderItemsResponse.ResponseMessages.Items)
				WriteResponse(xmlWriter, responseMessage);
			xmlWriter.WriteEndElement();

			xmlWriter.WriteEndElement();
		}

		private void WriteResponse(XmlWriter xmlWriter, SyncFolderItemsResponseMessageType responseMessage)
		{
			xmlWriter.WriteStartElement("SyncFolderItemsResponseMessage", nsMessages);
			xmlWriter.WriteAttributeString("ResponseClass", responseMessage.ResponseClass.ToString());
			if (responseMessage.ResponseCode == ResponseCodeType.NoError)
			{
				xmlWriter.WriteElementString("ResponseCode", nsMessages, responseMessage.ResponseCode.ToString());
				xmlWriter.WriteElementString("SyncState", nsMessages, responseMessage.SyncState);
				// Unlike the hierarchy writer, IncludesLastItemInRange is written only when its
				// Specified flag is set.
				if (responseMessage.IncludesLastItemInRangeSpecified)
					xmlWriter.WriteElementString("IncludesLastItemInRange", nsMessages, responseMessage.IncludesLastItemInRange.ToString().ToLowerInvariant());
				xmlWriter.WriteStartElement("Changes", nsMessages);
				// When the arrays differ in length, Changes is left empty because items cannot be
				// matched to their change kinds by index.
				if (responseMessage.Changes.Items.Length == responseMessage.Changes.ItemsElementName.Length)
				{
					for (int x = 0; x < responseMessage.Changes.Items.Length; x++)
					{
						// Null entries are skipped, and their position in ItemsElementName is
						// passed over with them.
						if (responseMessage.Changes.Items[x] == null) continue;
						switch (responseMessage.Changes.ItemsElementName[x])
						{
							case ItemsChoiceType2.Create:
								SyncFolderItemsCreateOrUpdateType create = (SyncFolderItemsCreateOrUpdateType)responseMessage.Changes.Items[x];
								// The continue inside the switch moves on to the next change, so a
								// Create with no Item produces no Create element at all.
								if (create.Item == null) continue;
								xmlWriter.WriteStartElement("Create", nsTypes);
								WriteResponse(xmlWriter, create);
								xmlWriter.WriteEndElement();
								break;
							case ItemsChoiceType2.Update:
								SyncFolderItemsCreateOrUpdateType update = (SyncFolderItemsCreateOrUpdateType)responseMessage.Changes.Items[x];
								if (update.Item == null) continue;
								xmlWriter.WriteStartElement("Update", nsTypes);
								WriteResponse(xmlWriter, update);
								xmlWriter.WriteEndElement();
								break;
							case ItemsChoiceType2.Delete:
								xmlWriter.WriteStartElement("Delete", nsTypes);
								WriteResponse(xmlWriter, (SyncFolderItemsDeleteType)responseMessage.Changes.Items[x]);
								xmlWriter.WriteEndElement();
								break;
							case ItemsChoiceType2.ReadFlagChange:
								xmlWriter.WriteStartElement("ReadFlagChange", nsTypes);
								WriteResponse(xmlWriter, (SyncFolderItemsReadFlagType)responseMessage.Changes.Items[x]);
								xmlWriter.WriteEndElement();
								break;
						}
					}
				}
				xmlWriter.WriteEndElement();
			}
			else
			{
				xmlWriter.WriteElementString("MessageText", nsMessages, responseMessage.MessageText.HasValue() ? responseMessage.MessageText : "Unknown Error");
				if (responseMessage.ResponseCodeSpecified)
					xmlWriter.WriteElementString("ResponseCode", nsMessages, responseMessage.ResponseCode.ToString());
				if (responseMessage.DescriptiveLinkKeySpecified)
					xmlWriter.WriteElementString("DescriptiveLinkKey", nsMessages, responseMessage.DescriptiveLinkKey.ToString());
				// The error branch still writes an empty Changes element, keeping the same outer
				// shape as a success.
				xmlWriter.WriteStartElement("Changes", nsMessages);
				xmlWriter.WriteEndElement();
			}
			xmlWriter.WriteEndElement();
		}

		private void WriteResponse(XmlWriter xmlWriter, SyncFolderItemsCreateOrUpdateType createOrUpdateChange)
		{
			WriteResponse(xmlWriter, createOrUpdateChange.Item);
		}

		private void WriteResponse(XmlWriter xmlWriter, ItemType item)
		{
			try
			{
				// The meeting subtypes are tested before MessageType because they derive from it.
				// If MessageType were tested first, it would catch them and lose the subtype
				// argument. Anything not matched falls through to the plain item writer.
				if (item is MeetingRequestMessageType)
					WriteResponse(xmlWriter, (MessageType)item, _syncFolderItemsRequest.ItemShape, EwsMessageTypeSubType.MeetingRequest);
				else if (item is MeetingCancellationMessageType)
					WriteResponse(xmlWriter, (MessageType)item, _syncFolderItemsRequest.ItemShape, EwsMessageTypeSubType.MeetingCancellation);
				else if (item is MeetingResponseMessageType)
					WriteResponse(xmlWriter, (MessageType)item, _syncFolderItemsRequest.ItemShape, EwsMessageTypeSubType.MeetingResponse);
				else if (item is MeetingMessageType)
					WriteResponse(xmlWriter, (MessageType)item, _syncFolderItemsRequest.ItemShape, EwsMessageTypeSubType.MeetingMessage);
				else if (item is MessageType)
					WriteResponse(xmlWriter, (MessageType)item, _syncFolderItemsRequest.ItemShape);
				else if (item is CalendarItemType)
					WriteResponse(xmlWriter, (CalendarItemType)item, _syncFolderItemsRequest.ItemShape);
				else if (item is ContactItemType)
					WriteResponse(xmlWriter, (ContactItemType)item, _syncFolderItemsRequest.ItemShape);
				else if (item is TaskType)
					WriteResponse(xmlWriter, (TaskType)item, _syncFolderItemsRequest.ItemShape);
				else // (item is ItemType)
					WriteResponse(xmlWriter, item, _syncFolderItemsRequest.ItemShape);
			}
			catch
			{
				throw;
			}
		}

		private void WriteResponse(XmlWriter xmlWriter, SyncFolderItemsDeleteType deleteChange)
		{
			// A deleted item is reported only by its id inside the Delete element.
			WriteResponse(xmlWriter, deleteChange.ItemId);
		}

		private void WriteResponse(XmlWriter xmlWriter, SyncFolderItemsReadFlagType readFlagChange)
		{
			WriteResponse(xmlWriter, readFlagChange.ItemId);
			// IsRead follows the item id and is lower-cased to the true/false form used in XML.
			xmlWriter.WriteElementString("IsRead", nsTypes, readFlagChange.IsRead.ToString().ToLowerInvariant());
		}
	}
}
