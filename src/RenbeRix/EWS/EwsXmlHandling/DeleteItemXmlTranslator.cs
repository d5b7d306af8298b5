/*
 * Parses an EWS DeleteItem request into a DeleteItemType, hands it to EwsItemFunctions.DeleteItem,
 * and writes the returned DeleteItemResponseType as XML. Three attributes are read from the
 * current node: DeleteType, AffectedTaskOccurrences and SendMeetingCancellations. Any value that
 * does not parse as its enum rejects the request, after which the ItemIds child is read up to the
 * closing DeleteItem tag. Request and response sit in fields, so writing depends on ProcessRequest
 * having succeeded or on WriteGenericErrorResponse having supplied an error response.
 */
using System;
using System.IO;
using System.Xml;
using ZallaLio.Common.RemoteInterface.DataClasses.EWS;
using EWS;


namespace RenbeRix.EWS.EwsXmlHandling
{
    #region DeleteItem

    public class DeleteItemXmlTranslator : EwsXmlTranslator
    {
        #region Private Fields

        private DeleteItemType deleteItemRequest;
        /// <summary>
        /// Assigned by ProcessRequest or WriteGenericErrorResponse; WriteResponse dereferences it
        /// without checking.
        /// </summary>
        private DeleteItemResponseType deleteItemResponse;

        #endregion

        #region Constructors

        public DeleteItemXmlTranslator(XmlTextReader xmlReader, EwsHeader header) : base(xmlReader, header)
        {
            FunctionName = "DeleteItem";
        }

        #endregion

        #region Public Methods

        public override bool ProcessRequest()
        {
            // Returns false before any deletion if an attribute or ItemIds fails to parse.
            if (!TryParse()) return false;

            EwsItemFunctions functions = new EwsItemFunctions();
            deleteItemResponse = functions.DeleteItem(deleteItemRequest);
            
            return true;
        }

        #endregion

        #region Protected Methods

        private bool TryParse()
        {
            deleteItemRequest = new DeleteItemType();

            // The reader must sit on the DeleteItem start element here; attribute names are
            // lowercased before matching and unknown ones are ignored.
            for (int i = 0; i < xmlReader.AttributeCount; i++)
            {
                xmlReader.MoveToAttribute(i);
                string localName = xmlReader.Name.ToLowerInvariant();
                switch (localName)
                {
                    case "deletetype":
                        DisposalType deleteType;
                        // Enum.TryParse here matches member names case-sensitively and also
                        // accepts numeric strings such as 0.
                        bool deleteTypeOk = Enum.TryParse(xmlReader.Value, out deleteType);
                        if (!deleteTypeOk) return false;

                        // DeleteType gets no Specified flag, unlike the two attributes below, so
                        // an absent attribute leaves the DeleteItemType default in place.
                        deleteItemRequest.DeleteType = deleteType;
                        break;
                    case "affectedtaskoccurrences":
                        AffectedTaskOccurrencesType affectedtaskoccurrences;
                        bool affectedtaskoccurrencesOk = Enum.TryParse(xmlReader.Value, out affectedtaskoccurrences);
                        if (!affectedtaskoccurrencesOk) return false;

                        deleteItemRequest.AffectedTaskOccurrences = affectedtaskoccurrences;
                        // The Specified flag records that the attribute was supplied, because the
                        // enum field alone cannot show that.
                        deleteItemRequest.AffectedTaskOccurrencesSpecified = true;
                        break;
                    case "sendmeetingcancellations":
                        CalendarItemCreateOrDeleteOperationType sendmeetingcancellations;
                        bool sendmeetingcancellationsOk = Enum.TryParse(xmlReader.Value, out sendmeetingcancellations);
                        if (!sendmeetingcancellationsOk) return false;

                        deleteItemRequest.SendMeetingCancellations = sendmeetingcancellations;
                        deleteItemRequest.SendMeetingCancellationsSpecified = true;
                        break;
                    default:
                        continue;
                }
            }

            while (xmlReader.Read())
            {
                if (xmlReader.NodeType == XmlNodeType.EndElement && EqualsNodeName(xmlReader.Name, "deleteitem")) break;
                // Self-closing elements are skipped, so an empty ItemIds element leaves ItemIds
                // null and parsing still succeeds.
                if (xmlReader.NodeType != XmlNodeType.Element || xmlReader.IsEmptyElement) continue;
                string localName = GetNodeName(xmlReader.Name).ToLowerInvariant();
                switch (localName)
                {
                    case "itemids":
                        ItemIdType[] itemIds;
                        // The base parser builds the ItemIdType array; a failure there rejects the
                        // request.
                        bool deleteItemIdsOK = TryParse(out itemIds);
                        if (!deleteItemIdsOK) return false;

                        deleteItemRequest.ItemIds = itemIds;
                        break;
                    default:
                        continue;
                }
            }

            return true;
        }

        /// <summary>
        /// Replaces any existing response with one ErrorInvalidRequest message and a one-entry
        /// ItemsElementName, so the length check in WriteResponse passes, and then writes it.
        /// DescriptiveLinkKeySpecified is set although DescriptiveLinkKey is not assigned here, so
        /// its default is what gets written.
        /// </summary>
        public override void WriteGenericErrorResponse(XmlWriter xmlWriter)
        {
            deleteItemResponse = new DeleteItemResponseType();
            deleteItemResponse.ResponseMessages = new ArrayOfResponseMessagesType();
            DeleteItemResponseMessageType responseMessage = new DeleteItemResponseMessageType();
            responseMessage.ResponseClass = ResponseClassType.Error;
            responseMessage.ResponseCode = ResponseCodeType.ErrorInvalidRequest;
            responseMessage.MessageText = "The request could not be processed.";
            responseMessage.DescriptiveLinkKeySpecified = true;
            responseMessage.ResponseCodeSpecified = true;
            deleteItemResponse.ResponseMessages.Items = new ResponseMessageType[] { responseMessage };
            deleteItemResponse.ResponseMessages.ItemsElementName = new ItemsChoiceType4[] {
                ItemsChoiceType4.DeleteFolderResponseMessage
            };
            WriteResponse(xmlWriter);
        }

        public override void WriteResponse(XmlWriter xmlWriter, MemoryStream ms = null)
        {
            xmlWriter.WriteStartElement("DeleteItemResponse", nsMessages);
            xmlWriter.WriteStartElement("ResponseMessages", nsMessages);

            // Messages are written only when the two parallel arrays match in length. Every entry
            // must be a DeleteItemResponseMessageType, or the foreach cast throws.
            if (deleteItemResponse.ResponseMessages.Items.Length == deleteItemResponse.ResponseMessages.ItemsElementName.Length)
            {
                foreach (DeleteItemResponseMessageType deleteItemResponseMessage in deleteItemResponse.ResponseMessages.Items)
                {
                    WriteResponse(xmlWriter, deleteItemResponseMessage);
                }
            }

            xmlWriter.WriteEndElement();
            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// NoError writes only ResponseCode. Otherwise MessageText is written, falling back to
        /// Unknown Error, followed by ResponseCode and DescriptiveLinkKey when their Specified
        /// flags are set.
        /// </summary>
        private void WriteResponse(XmlWriter xmlWriter, DeleteItemResponseMessageType deleteItemResponseMessage)
        {
            xmlWriter.WriteStartElement("DeleteItemResponseMessage", nsMessages);
            xmlWriter.WriteAttributeString("ResponseClass", deleteItemResponseMessage.ResponseClass.ToString());
            if (deleteItemResponseMessage.ResponseCode == ResponseCodeType.NoError)
            {
                xmlWriter.WriteElementString("ResponseCode", nsMessages, deleteItemResponseMessage.ResponseCode.ToString());
            }
            else
            {
                xmlWriter.WriteElementString("MessageText", nsMessages, deleteItemResponseMessage.MessageText.HasValue() ? deleteItemResponseMessage.MessageText : "Unknown Error");
                if (deleteItemResponseMessage.ResponseCodeSpecified)
                {
                    xmlWriter.WriteElementString("ResponseCode", nsMessages, deleteItemResponseMessage.ResponseCode.ToString());
                }
                if (deleteItemResponseMessage.DescriptiveLinkKeySpecified)
                {
                    xmlWriter.WriteElementString("DescriptiveLinkKey", nsMessages, deleteItemResponseMessage.DescriptiveLinkKey.ToString());
                }
            }
            xmlWriter.WriteEndElement();
        }

        #endregion
    }
    #endregion
}
