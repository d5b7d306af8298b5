/*
 * Parses a MoveItem request, runs it through a new EwsItemFunctions instance, and writes the
 * resulting MoveItemResponseType as EWS XML. ProcessRequest stores the response in a field that
 * WriteResponse later reads. WriteGenericErrorResponse fills the same field with one
 * ErrorInvalidRequest message before writing it. Each returned item is dispatched by its runtime
 * type to the base translator's writers, always with an IdOnly shape.
 */
using EWS;
namespace RenbeRix.EWS.EwsXmlHandling
{
    using System;

    using ZallaLio.Common.RemoteInterface.DataClasses.EWS;

    public class MoveItemXmlTranslator : EwsXmlTranslator
    {
        #region Fields (2) 

        private MoveItemType moveItemRequest;
        private MoveItemResponseType moveItemResponse;

        #endregion Fields 

        #region Constructors (1) 

        public MoveItemXmlTranslator(System.Xml.XmlTextReader xmlReader, EwsHeader header)
            : base(xmlReader, header) 
        { 
            FunctionName = "MoveItem";
        } 

        #endregion Constructors 

        #region Methods (6) 

        // Public Methods (3) 

        public override bool ProcessRequest()
        {
            if (!TryParse())
            {
                // A failed parse skips the move and leaves moveItemResponse unchanged.
                return false;
            }

            // A new EwsItemFunctions is created per request, whereas the folder translators call
            // static EwsFolderFunctions methods.
            EwsItemFunctions ewsItemFunctions = new EwsItemFunctions();

            moveItemResponse = ewsItemFunctions.MoveItem(moveItemRequest);

            return true;
        }

        public override void WriteGenericErrorResponse(System.Xml.XmlWriter xmlWriter)
        {
            moveItemResponse = new MoveItemResponseType();

            moveItemResponse.ResponseMessages = new ArrayOfResponseMessagesType();
            ItemInfoResponseMessageType itemInfoResponseMessageType = new ItemInfoResponseMessageType
            {
                ResponseClass = ResponseClassType.Error,
                ResponseCode = ResponseCodeType.ErrorInvalidRequest,
                MessageText = "The request could not be processed.",
                DescriptiveLinkKeySpecified = true,
                ResponseCodeSpecified = true
            };

            // One item and one element name keep the parallel arrays equal in length for
            // WriteResponse.
            moveItemResponse.ResponseMessages.Items = new ResponseMessageType[] { itemInfoResponseMessageType };
            moveItemResponse.ResponseMessages.ItemsElementName = new ItemsChoiceType4[] { ItemsChoiceType4.MoveItemResponseMessage };

            WriteResponse(xmlWriter);
        }


        public override void WriteResponse(System.Xml.XmlWriter xmlWriter, System.IO.MemoryStream ms = null)
        {
            xmlWriter.WriteStartElement("MoveItemResponse", nsMessages);

            xmlWriter.WriteStartElement("ResponseMessages", nsMessages);

            // Mismatched lengths produce an empty ResponseMessages element instead of messages.
            if (moveItemResponse.ResponseMessages.Items.Length == moveItemResponse.ResponseMessages.ItemsElementName.Length)
            {
                // The typed foreach casts every item to ItemInfoResponseMessageType and throws
                // InvalidCastException on any other type.
                foreach (ItemInfoResponseMessageType itemResponse in moveItemResponse.ResponseMessages.Items)
                {
                    WriteResponse(xmlWriter, itemResponse);
                }
            }
            xmlWriter.WriteEndElement(); // ResponseMessages

            xmlWriter.WriteEndElement(); // MoveItemResponse
        }

        // Private Methods (3) 

        private void WriteResponse(System.Xml.XmlWriter xmlWriter, ItemInfoResponseMessageType moveItemResponseMessage)
        {
            xmlWriter.WriteStartElement("MoveItemResponseMessage", nsMessages);

            xmlWriter.WriteAttributeString("ResponseClass", moveItemResponseMessage.ResponseClass.ToString());
            // Success writes ResponseCode and an Items element. Failure writes MessageText, the
            // optional code and key, and an empty Items element.
            if (moveItemResponseMessage.ResponseCode == ResponseCodeType.NoError)
            {
                xmlWriter.WriteElementString("ResponseCode", nsMessages, moveItemResponseMessage.ResponseCode.ToString());
                xmlWriter.WriteStartElement("Items", nsMessages);

                // A null Items wrapper yields an empty Items element; a non-null wrapper needs a
                // non-null inner Items array.
                if (moveItemResponseMessage.Items != null)
                {
                    // Each moved item goes through the type dispatcher below.
                    foreach (ItemType itemType in moveItemResponseMessage.Items.Items)
                    {
                        WriteResponse(xmlWriter, itemType);
                    }
                }

                xmlWriter.WriteEndElement(); // Items
            }
            else
            {
                xmlWriter.WriteElementString("MessageText", nsMessages, moveItemResponseMessage.MessageText.HasValue() ? moveItemResponseMessage.MessageText : "Unknown Error");

                if (moveItemResponseMessage.ResponseCodeSpecified)
                {
                    xmlWriter.WriteElementString("ResponseCode", nsMessages, moveItemResponseMessage.ResponseCode.ToString());
                }

                if (moveItemResponseMessage.DescriptiveLinkKeySpecified)
                {
                    xmlWriter.WriteElementString("DescriptiveLinkKey", nsMessages, moveItemResponseMessage.DescriptiveLinkKey.ToString());
                }

                xmlWriter.WriteStartElement("Items", nsMessages);
                // empty items
                xmlWriter.WriteEndElement(); // Items

            }

            xmlWriter.WriteEndElement(); // MoveItemResponseMessage
        }

        private void WriteResponse(System.Xml.XmlWriter xmlWriter, ItemType item)
        {
            // IdOnly with no additional properties, so moved items are written in identifier-only
            // form.
            ItemResponseShapeType shape = new ItemResponseShapeType()
            {
                BaseShape = DefaultShapeNamesType.IdOnly,
                AdditionalProperties = new BasePathToElementType[0]
            };

            // The meeting message types are tested before MeetingMessageType and MessageType
            // because, being passed on as MessageType, they would also match the later MessageType
            // test. This order gives each one its EwsMessageTypeSubType. Example: a
            // MeetingCancellationMessageType reaches the MessageType writer tagged
            // MeetingCancellation.
            if (item is MeetingRequestMessageType)
            {
                WriteResponse(xmlWriter, item as MessageType, shape, EwsMessageTypeSubType.MeetingRequest);
            } 
            else if (item is MeetingCancellationMessageType)
            {
                WriteResponse(xmlWriter, item as MessageType, shape, EwsMessageTypeSubType.MeetingCancellation);   
            }
            else if (item is MeetingResponseMessageType)
            {
                WriteResponse(xmlWriter, item as MessageType, shape, EwsMessageTypeSubType.MeetingResponse);  
            }
            else if (item is MeetingMessageType)
            {
                WriteResponse(xmlWriter, item as MessageType, shape, EwsMessageTypeSubType.MeetingMessage);    
            }
            else if (item is MessageType)
            {
                // Plain messages get no subtype argument.
                WriteResponse(xmlWriter, item as MessageType, shape);
            } 
            else if (item is CalendarItemType)
            {
                WriteResponse(xmlWriter, item as CalendarItemType, shape);
            }
            else if (item is ContactItemType)
            {
                WriteResponse(xmlWriter, item as ContactItemType, shape);
            } 
            else if (item is TaskType)
            {
                // An item matching none of these types writes nothing inside the Items element.
                WriteResponse(xmlWriter, item as TaskType, shape);
            }
        }

        private bool TryParse()
        {
            moveItemRequest = new MoveItemType();

            while (xmlReader.Read())
            {
                // Ends at the MoveItem close tag; other nodes are passed over.
                if (xmlReader.NodeType == System.Xml.XmlNodeType.EndElement && EqualsNodeName(xmlReader.Name, "moveitem"))
                {
                    break;
                }

                if (xmlReader.NodeType == System.Xml.XmlNodeType.Element && !xmlReader.IsEmptyElement)
                {
                    string lowerName = GetNodeName(xmlReader.Name).ToLowerInvariant();

                    switch (lowerName)
                    {
                        case "tofolderid":
                            TargetFolderIdType moveFolderId;
                            // A ToFolderId that fails to parse aborts the request with false.
                            if (!TryParse(out moveFolderId, "tofolderid"))
                            {
                                return false;
                            }

                            moveItemRequest.ToFolderId = moveFolderId;
                            break;

                        case "itemids":
                            ItemIdType[] moveItemIds;
                            // ItemIds uses the base array overload; a failure also aborts the
                            // request.
                            if (!TryParse(out moveItemIds))
                            {
                                return false;
                            }

                            moveItemRequest.ItemIds = moveItemIds;
                            break;

                        // Unknown child elements are ignored.
                        default:
                            break;
                    }
                } // element
            }

            // Also reached when ToFolderId or ItemIds never appear, leaving them null for
            // MoveItem.
            return true;
        }

        #endregion Methods 

    }
}
