/*
 * Parses a GetFolder request into a GetFolderType, fetches the folders through
 * EwsFolderFunctions.DoGetFolder, and writes them as GetFolderResponse XML. The parsed request
 * stays in folderRequest after ProcessRequest, because each folder is written with the FolderShape
 * the client asked for. ProcessRequest must run before WriteResponse. After a parse failure,
 * WriteGenericErrorResponse fills the response field with one error message and writes it without
 * needing a parsed request.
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
    /// Translates a GetFolder request, loads the folders through EwsFolderFunctions, and writes the
    /// GetFolderResponse.
    /// </summary>
    public class GetFolderXmlTranslator : EwsXmlTranslator
    {
        
        /// <summary>
        /// Kept after the fetch, because the success writer passes its FolderShape to every folder
        /// it writes.
        /// </summary>
        private GetFolderType folderRequest;
        /// <summary>
        /// Set by ProcessRequest or WriteGenericErrorResponse and read by WriteResponse.
        /// </summary>
        private GetFolderResponseType getFolderResponse;

        public GetFolderXmlTranslator(XmlTextReader xmlReader, EwsHeader header) : base(xmlReader, header)
        {
            FunctionName = "GetFolder";
        }

        #region Public Methods
        public override bool ProcessRequest()
        {
            // When parsing fails, the fetch is skipped and getFolderResponse keeps its earlier
            // value.
            if (!TryParse()) return false;

            // FolderShape or FolderIds may still be null here if the client sent no such element.
            getFolderResponse = EwsFolderFunctions.DoGetFolder(folderRequest);

            return true;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Reads the child elements up to the closing GetFolder tag. A failure in FolderShape or
        /// FolderIds aborts the parse. Other elements, and empty elements, are ignored.
        /// </summary>
        public bool TryParse()
        {
            // A new request object on each call, so a repeated parse starts from empty values.
            folderRequest = new GetFolderType();
            while (xmlReader.Read())
            {
                if (xmlReader.NodeType == XmlNodeType.EndElement && EqualsNodeName(xmlReader.Name, "getfolder"))
                    break;
                else if (xmlReader.NodeType == XmlNodeType.Element && !xmlReader.IsEmptyElement)
                {
                    // Lowered so that the case labels match whatever letter case the element name
                    // has.
                    string curNodeName = GetNodeName(xmlReader.Name).ToLowerInvariant();
                    switch (curNodeName)
                    {
                        case "foldershape":
                            FolderResponseShapeType folderShape;
                            // A failure returns at once, so FolderIds that come after a bad
                            // FolderShape are never stored.
                            if (!TryParse(out folderShape)) return false;
                            this.folderRequest.FolderShape = folderShape;
                            break;
                        case "folderids":
                            BaseFolderIdType[] folderIds;
                            // A repeated FolderIds element replaces the earlier array.
                            if (!TryParse(out folderIds)) return false;
                            this.folderRequest.FolderIds = folderIds;
                            break;
                    }
                }
            }

            // Also reached when the stream ends before the closing tag, so a truncated request
            // still counts as parsed.
            return true;
        }

        /// <summary>
        /// Writes one ErrorInvalidRequest message, with matching one-entry Items and
        /// ItemsElementName arrays.
        /// </summary>
        public override void WriteGenericErrorResponse(XmlWriter xmlWriter)
        {
            getFolderResponse = new GetFolderResponseType();
            getFolderResponse.ResponseMessages = new ArrayOfResponseMessagesType();
            FolderInfoResponseMessageType respMessage = new FolderInfoResponseMessageType();
            respMessage.ResponseClass = ResponseClassType.Error;
            respMessage.ResponseCode = ResponseCodeType.ErrorInvalidRequest;
            respMessage.MessageText = "The request could not be processed.";
            respMessage.DescriptiveLinkKeySpecified = true;
            respMessage.ResponseCodeSpecified = true;
            getFolderResponse.ResponseMessages.Items = new FolderInfoResponseMessageType[] { respMessage };
            // One entry here and one in Items, matching the shape the other translators use for
            // their error reply.
            getFolderResponse.ResponseMessages.ItemsElementName = new ItemsChoiceType4[] { ItemsChoiceType4.GetFolderResponseMessage};

            WriteResponse(xmlWriter);
        }

        public override void WriteResponse(XmlWriter xmlWriter, MemoryStream ms = null)
        {
            xmlWriter.WriteStartElement("GetFolderResponse", nsMessages);
            xmlWriter.WriteStartElement("ResponseMessages", nsMessages);
            // Unlike the other translators, this writes every item without comparing the lengths
            // of Items and ItemsElementName.
            foreach (FolderInfoResponseMessageType resp in this.getFolderResponse.ResponseMessages.Items)
                WriteResponse(xmlWriter, resp);
            xmlWriter.WriteEndElement();
            xmlWriter.WriteEndElement();
        }
        private void WriteResponse(XmlWriter xmlWriter, FolderInfoResponseMessageType folderResponse)
        {
            xmlWriter.WriteStartElement("GetFolderResponseMessage", nsMessages);
            xmlWriter.WriteAttributeString("ResponseClass", folderResponse.ResponseClass.ToString());
            // Only NoError takes the success form; any other code is written in the error form.
            if (folderResponse.ResponseCode == ResponseCodeType.NoError)
            {
                xmlWriter.WriteElementString("ResponseCode", nsMessages, folderResponse.ResponseCode.ToString());
                xmlWriter.WriteStartElement("Folders", nsMessages);
                // Only this branch reads folderRequest. The generic error reply carries
                // ErrorInvalidRequest, so it never reaches this loop and needs no parsed request.
                foreach (BaseFolderType folder in folderResponse.Folders)
                    WriteResponse(xmlWriter, folder, this.folderRequest.FolderShape);
                xmlWriter.WriteEndElement();
            }
            else
            {
                // Falls back to "Unknown Error" when HasValue reports no text.
                xmlWriter.WriteElementString("MessageText", nsMessages, (folderResponse.MessageText.HasValue() ? folderResponse.MessageText : "Unknown Error"));
                if (folderResponse.ResponseCodeSpecified)
                    xmlWriter.WriteElementString("ResponseCode", nsMessages, folderResponse.ResponseCode.ToString());
                if (folderResponse.DescriptiveLinkKeySpecified)
                    xmlWriter.WriteElementString("DescriptiveLinkKey", nsMessages, folderResponse.DescriptiveLinkKey.ToString());
                // The error form still emits an empty Folders element.
                xmlWriter.WriteStartElement("Folders", nsMessages);
                xmlWriter.WriteEndElement();
            }
            xmlWriter.WriteEndElement();
        }
        #endregion
    }
}
