/*
 * Turns a GetAttachment request into a GetAttachmentType, passes it to
 * EwsFolderFunctions.DoGetAttachment, and writes the result as GetAttachmentResponse XML.
 * ProcessRequest must run before WriteResponse, because WriteResponse reads the
 * getAttachmentResponse field that ProcessRequest fills. When parsing fails,
 * WriteGenericErrorResponse fills that field itself with a single error message and then writes
 * it. Parsing starts at the reader's current position and reads no attributes. Each recognised
 * child element is handed to a TryParse overload that reads it into the matching request property.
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
    /// Translates a GetAttachment request, fetches the attachments through EwsFolderFunctions, and
    /// writes the GetAttachmentResponse.
    /// </summary>
    public class GetAttachmentXmlTranslator : EwsXmlTranslator
    {
        
        /// <summary>
        /// Replaced with a new object by each TryParse call, so values never carry over from an
        /// earlier parse.
        /// </summary>
        private GetAttachmentType getAttachmentRequest;
        /// <summary>
        /// Set either by ProcessRequest or by WriteGenericErrorResponse, and read by WriteResponse,
        /// so one of those two must run before any write.
        /// </summary>
        private GetAttachmentResponseType getAttachmentResponse;

        public GetAttachmentXmlTranslator(XmlTextReader xmlReader, EwsHeader header) : base(xmlReader, header)
        {
            FunctionName = "GetAttachment";
        }

        #region Public API
        /// <summary>
        /// When TryParse fails, the fetch is skipped and getAttachmentResponse keeps whatever value
        /// it already had.
        /// </summary>
        public override bool ProcessRequest()
        {
            if (!TryParse()) return false;

            // The whole parsed request is passed on, including an AttachmentShape or AttachmentIds
            // that is still null because the client sent no such element.
            getAttachmentResponse = EwsFolderFunctions.DoGetAttachment(getAttachmentRequest);

            return true;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Reads the child elements until a closing tag named "getitem" appears. Attachment
        /// elements that are not recognised, or are empty, are skipped. A failure in either
        /// recognised element aborts the parse.
        /// </summary>
        private bool TryParse()
        {
            getAttachmentRequest = new GetAttachmentType();

            while (xmlReader.Read())
            {
                if (xmlReader.NodeType == XmlNodeType.EndElement && EqualsNodeName(xmlReader.Name, "getitem"))
                    break;
                else if (xmlReader.NodeType == XmlNodeType.Element && !xmlReader.IsEmptyElement)
                {
                    // The name is lowered so that the case labels match whatever letter case the
                    // client used.
                    string curNodeName = GetNodeName(xmlReader.Name).ToLowerInvariant();
                    switch (curNodeName)
                    {                        
                        case "attachmentshape":
                            AttachmentResponseShapeType attachShape;
                            // A failure returns at once, so after a bad AttachmentShape any
                            // AttachmentIds that follows is never read or stored.
                            if (!TryParse(out attachShape)) return false;
                            this.getAttachmentRequest.AttachmentShape = attachShape;
                            break;
                        case "attachmentids":
                            RequestAttachmentIdType[] requestAttachmentId;
                            // A second AttachmentIds element replaces the first array; it is not
                            // appended to it.
                            if (!TryParse(out requestAttachmentId)) return false;
                            this.getAttachmentRequest.AttachmentIds = requestAttachmentId;
                            break;
                    }
                }
            }

            // Also reached when the stream ends before any closing tag, so a truncated request
            // still counts as parsed.
            return true;
        }

        /// <summary>
        /// This sets one Items entry and one ItemsElementName entry, which satisfies the length
        /// check in WriteResponse.
        /// </summary>
        public override void WriteGenericErrorResponse(XmlWriter xmlWriter)
        {
            getAttachmentResponse = new GetAttachmentResponseType();
            getAttachmentResponse.ResponseMessages = new ArrayOfResponseMessagesType();
            AttachmentInfoResponseMessageType respMessage = new AttachmentInfoResponseMessageType();
            respMessage.ResponseClass = ResponseClassType.Error;
            respMessage.ResponseCode = ResponseCodeType.ErrorInvalidRequest;
            respMessage.MessageText = "The request could not be processed.";
            // DescriptiveLinkKey is never assigned here, so the writer emits whatever value that
            // property holds.
            respMessage.DescriptiveLinkKeySpecified = true;
            respMessage.ResponseCodeSpecified = true;
            getAttachmentResponse.ResponseMessages.Items = new AttachmentInfoResponseMessageType[] { respMessage };
            // Only the count of this array matters to WriteResponse, which compares it with Items;
            // the value in it is not read.
            getAttachmentResponse.ResponseMessages.ItemsElementName = new ItemsChoiceType4[] { ItemsChoiceType4.GetAttachmentResponseMessage };

            WriteResponse(xmlWriter);
        }

        public override void WriteResponse(XmlWriter xmlWriter, MemoryStream ms = null)
        {
            // Both opened elements are closed by the two WriteEndElement calls below, even when no
            // message is written between them.
            xmlWriter.WriteStartElement("GetAttachmentResponse", nsMessages);
            xmlWriter.WriteStartElement("ResponseMessages", nsMessages);
            // If the two arrays differ in length, no messages are written, only an empty
            // ResponseMessages element.
            if (this.getAttachmentResponse.ResponseMessages.Items.Length == this.getAttachmentResponse.ResponseMessages.ItemsElementName.Length)
            {
                // Each entry is cast to AttachmentInfoResponseMessageType, so Items must hold only
                // that type.
                foreach (AttachmentInfoResponseMessageType resp in this.getAttachmentResponse.ResponseMessages.Items)
                    WriteResponse(xmlWriter, resp);
            }
            xmlWriter.WriteEndElement();
            xmlWriter.WriteEndElement();
        }

        private void WriteResponse(XmlWriter xmlWriter, AttachmentInfoResponseMessageType responseMessage)
        {
            xmlWriter.WriteStartElement("GetAttachmentResponseMessage", nsMessages);
            xmlWriter.WriteAttributeString("ResponseClass", responseMessage.ResponseClass.ToString());
            // Only NoError takes the success form. Any other code, whatever its ResponseClass, is
            // written in the error form.
            if (responseMessage.ResponseCode == ResponseCodeType.NoError)
            {
                xmlWriter.WriteElementString("ResponseCode", nsMessages, responseMessage.ResponseCode.ToString());
                xmlWriter.WriteStartElement("Attachments", nsMessages);
                // Each attachment is written with the extra flag set to true.
                foreach (AttachmentType attach in responseMessage.Attachments)
                    WriteResponse(xmlWriter, attach, true);
                xmlWriter.WriteEndElement();
            }
            else
            {
                // When HasValue reports no text, the fixed text "Unknown Error" is written
                // instead.
                xmlWriter.WriteElementString("MessageText", nsMessages, (responseMessage.MessageText.HasValue() ? responseMessage.MessageText : "Unknown Error"));
                if (responseMessage.ResponseCodeSpecified)
                    xmlWriter.WriteElementString("ResponseCode", nsMessages, responseMessage.ResponseCode.ToString());
                if (responseMessage.DescriptiveLinkKeySpecified)
                    xmlWriter.WriteElementString("DescriptiveLinkKey", nsMessages, responseMessage.DescriptiveLinkKey.ToString());
                // The error form still emits an empty Attachments element, so both success and
                // error replies contain the element.
                xmlWriter.WriteStartElement("Attachments", nsMessages);
                xmlWriter.WriteEndElement();
            }
            xmlWriter.WriteEndElement();
        }
        #endregion
    }    
}
