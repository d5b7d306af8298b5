/*
 * Answers a CreateAttachment call without reading the request. ProcessRequest takes a reply from
 * the folder functions with no input, and WriteResponse turns createAttachmentResponse into
 * CreateAttachmentResponse XML. ProcessRequest or WriteGenericErrorResponse must set that field
 * before WriteResponse runs, because it is read without a null check. Each message writes either a
 * bare success code or the error elements.
 */
using ZallaLio.Common.RemoteInterface.DataClasses.EWS;
using System.IO;
using System.Xml;
using EWS;

namespace RenbeRix.EWS.EwsXmlHandling
{
    /// <summary>
    /// Writes the CreateAttachmentResponse XML; the request body is never parsed.
    /// </summary>
    public class CreateAttachmentXmlTranslator : EwsXmlTranslator
    {
        private CreateAttachmentType createAttachmentRequest;
        private CreateAttachmentResponseType createAttachmentResponse;

        public CreateAttachmentXmlTranslator(XmlTextReader xmlReader, EwsHeader header) : base(xmlReader, header)
        {
            FunctionName = "CreateAttachment";
        }

        /// <summary>
        /// Nothing here advances the reader, so it stays wherever it was before the call.
        /// </summary>
        public override bool ProcessRequest()
        {
            // Always returns true, so the generic error path is never reached from a parse failure
            // here.
            createAttachmentResponse = EwsFolderFunctions.DoCreateAttachment();
            return true;
        }

        public override void WriteGenericErrorResponse(XmlWriter xmlWriter)
        {
            // Overwrites any earlier response, so the reply holds only this one error message.
            createAttachmentResponse = new CreateAttachmentResponseType();

            createAttachmentResponse.ResponseMessages = new ArrayOfResponseMessagesType();
            var attRespMsg = new AttachmentInfoResponseMessageType();
            attRespMsg.ResponseClass = ResponseClassType.Error;
            attRespMsg.ResponseCode = ResponseCodeType.ErrorInvalidRequest;
            attRespMsg.MessageText = "The request could not be processed.";
            // DescriptiveLinkKey is flagged as specified so the error reply carries it even at its
            // default value.
            attRespMsg.DescriptiveLinkKeySpecified = true;
            attRespMsg.ResponseCodeSpecified = true;
            createAttachmentResponse.ResponseMessages.Items = new ResponseMessageType[] { attRespMsg };
            createAttachmentResponse.ResponseMessages.ItemsElementName = new ItemsChoiceType4[] { ItemsChoiceType4.CreateAttachmentResponseMessage };

            WriteResponse(xmlWriter);
        }

        public override void WriteResponse(XmlWriter xmlWriter, MemoryStream ms = null)
        {
            xmlWriter.WriteStartElement("CreateAttachmentResponse", nsMessages);

            xmlWriter.WriteStartElement("ResponseMessages", nsMessages);
            // Unlike the other translators, this does not check Items against ItemsElementName,
            // and every item is cast to AttachmentInfoResponseMessageType.
            foreach (AttachmentInfoResponseMessageType attResp in createAttachmentResponse.ResponseMessages.Items)
            {
                WriteResponse(xmlWriter, attResp);
            }
            xmlWriter.WriteEndElement(); // ResponseMessages

            xmlWriter.WriteEndElement(); // CreateAttachmentResponse
        }

        private void WriteResponse(XmlWriter xmlWriter, AttachmentInfoResponseMessageType attResponse)
        {
            xmlWriter.WriteStartElement("CreateAttachmentResponseMessage", nsMessages);

            xmlWriter.WriteAttributeString("ResponseClass", attResponse.ResponseClass.ToString());

            // A success reply carries only the response code and no attachment ids.
            if (attResponse.ResponseCode == ResponseCodeType.NoError)
            {
                xmlWriter.WriteElementString("ResponseCode", nsMessages, attResponse.ResponseCode.ToString());
            }
            else
            {
                // With no MessageText value the fixed text Unknown Error is written, so every
                // error message has this element.
                xmlWriter.WriteElementString("MessageText", nsMessages, attResponse.MessageText.HasValue() ? attResponse.MessageText : "Unknown Error");

                // On errors, ResponseCode and DescriptiveLinkKey appear only when flagged as
                // specified; the generic error sets both flags.
                if (attResponse.ResponseCodeSpecified)
                    xmlWriter.WriteElementString("ResponseCode", nsMessages, attResponse.ResponseCode.ToString());

                if (attResponse.DescriptiveLinkKeySpecified)
                    xmlWriter.WriteElementString("DescriptiveLinkKey", nsMessages, attResponse.DescriptiveLinkKey.ToString());
            }

            xmlWriter.WriteEndElement(); // CreateAttachmentResponseMessage
        }
    }
}
