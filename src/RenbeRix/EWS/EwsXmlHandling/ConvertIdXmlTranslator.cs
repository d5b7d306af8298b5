/*
 * Handles the ConvertId operation. It reads the request from the XML reader into a ConvertIdType,
 * passes it to EwsFolderFunctions.DoConvertId, and writes the resulting ConvertIdResponseType back
 * as XML. ProcessRequest stores that result in a field that WriteResponse later reads, so either
 * ProcessRequest returning true or WriteGenericErrorResponse must run before WriteResponse. The
 * public WriteResponse walks the response messages and hands each one to a private overload. That
 * overload then picks a further overload by the runtime type of the converted id.
 */
using ZallaLio.Common.RemoteInterface.DataClasses.EWS;
using System;
using System.IO;
using System.Web.UI;
using System.Xml;
using EWS;

namespace RenbeRix.EWS.EwsXmlHandling
{
    public class ConvertIdXmlTranslator : EwsXmlTranslator
    {
        /// <summary>
        /// Built fresh by each TryParse call and then handed as a whole to DoConvertId.
        /// </summary>
        private ConvertIdType convertIdRequest;
        private ConvertIdResponseType convertIdResponse;

        public ConvertIdXmlTranslator(XmlTextReader xmlReader, EwsHeader header) : base(xmlReader, header)
        {
            FunctionName = "ConvertId";
        }

        public override bool ProcessRequest()
        {
            // On false, DoConvertId is not called and convertIdResponse is not assigned here.
            if (TryParse())
            {
                convertIdResponse = EwsFolderFunctions.DoConvertId(convertIdRequest);
                return true;
            }

            return false;
        }

        private bool TryParse()
        {
            convertIdRequest = new ConvertIdType();

            // Attributes are read from the node the reader sits on when TryParse starts, taken to
            // be the ConvertId element. Names are lowercased, so DestinationFormat matches in any
            // letter case.
            for (int i = 0; i < xmlReader.AttributeCount; ++i)
            {
                xmlReader.MoveToAttribute(i);
                string attrName = xmlReader.Name.ToLowerInvariant();

                if (attrName == "destinationformat")
                {
                    IdFormatType format;
                    // Enum.TryParse without the ignoreCase argument is case-sensitive, so the
                    // value must spell an IdFormatType member as declared. Text that does not
                    // parse leaves DestinationFormat at its default, with no error.
                    if (Enum.TryParse<IdFormatType>(xmlReader.Value, out format))
                        convertIdRequest.DestinationFormat = format;
                }
            }

            // Read moves the reader from the last visited attribute to the next node, so scanning
            // continues into the children. The loop stops at the closing ConvertId tag as matched
            // by EqualsNodeName, or at end of input, and both cases return true.
            while (xmlReader.Read())
            {
                if (xmlReader.NodeType == XmlNodeType.EndElement && EqualsNodeName(xmlReader.Name, "convertid"))
                    break;

                // Self-closing elements are skipped, so an empty SourceIds element leaves
                // SourceIds null. Elements with other names are passed over node by node.
                if (xmlReader.NodeType == XmlNodeType.Element && !xmlReader.IsEmptyElement)
                {
                    string nodeName = GetNodeName(xmlReader.Name).ToLowerInvariant();

                    if (nodeName == "sourceids")
                    {
                        AlternateIdBaseType[] ids;
                        // Only a failed SourceIds parse makes the whole request fail. If SourceIds
                        // appears twice, the later list replaces the earlier one.
                        if (!TryParse(out ids, "sourceids"))
                            return false;

                        convertIdRequest.SourceIds = ids;
                    }

                    continue;
                }
            }

            return true;
        }

        public override void WriteGenericErrorResponse(XmlWriter xmlWriter)
        {
            // Replaces any response set by ProcessRequest with a single error message, so this can
            // follow a failed parse.
            convertIdResponse = new ConvertIdResponseType();

            convertIdResponse.ResponseMessages = new ArrayOfResponseMessagesType();
            var cidRespMsg = new ConvertIdResponseMessageType();
            cidRespMsg.ResponseClass = ResponseClassType.Error;
            cidRespMsg.ResponseCode = ResponseCodeType.ErrorInvalidRequest;
            cidRespMsg.MessageText = "The request could not be processed.";
            // Both flags are set so that the error branch of the message writer emits ResponseCode
            // and DescriptiveLinkKey. The link key itself is left at its default value.
            cidRespMsg.DescriptiveLinkKeySpecified = true;
            cidRespMsg.ResponseCodeSpecified = true;
            convertIdResponse.ResponseMessages.Items = new ResponseMessageType[] { cidRespMsg };
            // One element name per item keeps both arrays at length one, which WriteResponse
            // checks before writing any message.
            convertIdResponse.ResponseMessages.ItemsElementName = new ItemsChoiceType4[] { ItemsChoiceType4.ConvertIdResponseMessage };

            WriteResponse(xmlWriter);
        }

        public override void WriteResponse(XmlWriter xmlWriter, MemoryStream ms = null)
        {
            xmlWriter.WriteStartElement("ConvertIdResponse", nsMessages);

            xmlWriter.WriteStartElement("ResponseMessages", nsMessages);
            // When the two array lengths differ, no message is written and an empty
            // ResponseMessages element is sent. The foreach casts each item to
            // ConvertIdResponseMessageType, so an item of another type throws
            // InvalidCastException.
            if (convertIdResponse.ResponseMessages.Items.Length == convertIdResponse.ResponseMessages.ItemsElementName.Length)
            {
                foreach (ConvertIdResponseMessageType cidRespMsg in convertIdResponse.ResponseMessages.Items)
                {
                    WriteResponse(xmlWriter, cidRespMsg);
                }
            }
            xmlWriter.WriteEndElement(); // ResponseMessages

            xmlWriter.WriteEndElement(); // ConvertIdResponse
        }

        private void WriteResponse(XmlWriter xmlWriter, ConvertIdResponseMessageType convertIdResponseMessage)
        {
            xmlWriter.WriteStartElement("ConvertIdResponseMessage", nsMessages);

            xmlWriter.WriteAttributeString("ResponseClass", convertIdResponseMessage.ResponseClass.ToString());

            // Only NoError takes the success path. Any other code is written as an error, with
            // MessageText first.
            if (convertIdResponseMessage.ResponseCode == ResponseCodeType.NoError)
            {
                xmlWriter.WriteElementString("ResponseCode", nsMessages, convertIdResponseMessage.ResponseCode.ToString());


                // The id element is chosen by the runtime type of AlternateId, tested in this
                // order. A null AlternateId, or one of any other type, writes no id element.
                if (convertIdResponseMessage.AlternateId is AlternateIdType)
                    WriteResponse(xmlWriter, (AlternateIdType)convertIdResponseMessage.AlternateId);
                else if (convertIdResponseMessage.AlternateId is AlternatePublicFolderIdType)
                    WriteResponse(xmlWriter, (AlternatePublicFolderIdType)convertIdResponseMessage.AlternateId);
                else if (convertIdResponseMessage.AlternateId is AlternatePublicFolderItemIdType)
                    WriteResponse(xmlWriter, (AlternatePublicFolderItemIdType)convertIdResponseMessage.AlternateId);
            }
            else
            {
                // Falls back to "Unknown Error" when HasValue reports no text, so MessageText is
                // always present on this path.
                xmlWriter.WriteElementString("MessageText", nsMessages, convertIdResponseMessage.MessageText.HasValue()? convertIdResponseMessage.MessageText : "Unknown Error");

                if (convertIdResponseMessage.ResponseCodeSpecified)
                    xmlWriter.WriteElementString("ResponseCode", nsMessages, convertIdResponseMessage.ResponseCode.ToString());

                if (convertIdResponseMessage.DescriptiveLinkKeySpecified)
                    xmlWriter.WriteElementString("DescriptiveLinkKey", nsMessages, convertIdResponseMessage.DescriptiveLinkKey.ToString());
            }

            xmlWriter.WriteEndElement(); // ConvertIdResponseMessage
        }

        private void WriteResponse(XmlWriter xmlWriter, AlternateIdType alternateId)
        {
            xmlWriter.WriteStartElement("AlternateId", nsMessages);

            xmlWriter.WriteAttributeString("Format", alternateId.Format.ToString());
            xmlWriter.WriteAttributeString("Id", alternateId.Id);

            // IsArchive is left out entirely unless IsArchiveSpecified is set. bool.ToString gives
            // True or False, and lowercasing turns these into the xs:boolean forms true and false.
            if(alternateId.IsArchiveSpecified)
                xmlWriter.WriteAttributeString("IsArchive", alternateId.IsArchive.ToString().ToLowerInvariant());

            xmlWriter.WriteAttributeString("Mailbox", alternateId.Mailbox);

            xmlWriter.WriteEndElement(); // AlternateId
        }

        private void WriteResponse(XmlWriter xmlWriter, AlternatePublicFolderIdType altFolderId)
        {
            xmlWriter.WriteStartElement("AlternatePublicFolderId", nsMessages);

            xmlWriter.WriteAttributeString("FolderId", altFolderId.FolderId);
            xmlWriter.WriteAttributeString("Format", altFolderId.Format.ToString());

            xmlWriter.WriteEndElement(); // AlternatePublicFolderId
        }

        private void WriteResponse(XmlWriter xmlWriter, AlternatePublicFolderItemIdType altFolderItemId)
        {
            xmlWriter.WriteStartElement("AlternatePublicFolderItemId", nsMessages);

            xmlWriter.WriteAttributeString("FolderId", altFolderItemId.FolderId);
            xmlWriter.WriteAttributeString("Format", altFolderItemId.Format.ToString());
            xmlWriter.WriteAttributeString("ItemId", altFolderItemId.ItemId);

            xmlWriter.WriteEndElement(); // AlternatePublicFolderItemId
        }
    }
}
