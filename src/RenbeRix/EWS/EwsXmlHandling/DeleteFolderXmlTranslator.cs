/*
 * Parses an EWS DeleteFolder request into a DeleteFolderType, runs it through
 * EwsFolderFunctions.DoDeleteFolder, and writes the DeleteFolderResponseType it returns as XML.
 * Parsing reads the DeleteType attribute from the current node, then the FolderIds child up to the
 * closing DeleteFolder tag; a failure in either returns false before any deletion. The request and
 * response are kept in fields, so WriteResponse needs either a prior successful ProcessRequest or
 * a WriteGenericErrorResponse call.
 */
using System;
using System.IO;
using System.Xml;
using ZallaLio.Common.RemoteInterface.DataClasses.EWS;
using EWS;


namespace RenbeRix.EWS.EwsXmlHandling
{
    #region DeleteFolder

    public class DeleteFolderXmlTranslator : EwsXmlTranslator
    {
        #region Private Fields

        private DeleteFolderType deleteFolderRequest;
        /// <summary>
        /// Null until ProcessRequest succeeds or WriteGenericErrorResponse runs; WriteResponse
        /// reads it without a null check.
        /// </summary>
        private DeleteFolderResponseType deleteFolderResponse;

        #endregion

        #region Constructors

        public DeleteFolderXmlTranslator(XmlTextReader xmlReader, EwsHeader header) : base(xmlReader, header)
        {
            FunctionName = "DeleteFolder";
        }

        #endregion

        #region Public Methods

        public override bool ProcessRequest()
        {
            if (!TryParse()) return false;

            // Reached only after parsing succeeded, so the folder functions never receive a partly
            // parsed request.
            deleteFolderResponse = EwsFolderFunctions.DoDeleteFolder(deleteFolderRequest);
            
            return true;
        }

        #endregion

        #region Protected Methods

        private bool TryParse()
        {
            deleteFolderRequest = new DeleteFolderType();

            // Attributes come from the node the reader is on and are matched by lowercased name;
            // any attribute other than DeleteType is ignored.
            for (int i = 0; i < xmlReader.AttributeCount; i++)
            {
                xmlReader.MoveToAttribute(i);
                string localName = xmlReader.Name.ToLowerInvariant();
                switch (localName)
                {
                    case "deletetype":
                        DisposalType deleteType;
                        // An unparseable DeleteType fails the whole request, so no folder is
                        // deleted with a default disposal.
                        bool deleteTypeOk = Enum.TryParse(xmlReader.Value, out deleteType);
                        if (!deleteTypeOk) return false;

                        // No Specified flag is set for DeleteType, so when the attribute is absent
                        // the field keeps the DeleteFolderType default.
                        deleteFolderRequest.DeleteType = deleteType;
                        break;
                    default:
                        continue;
                }
            }

            while (xmlReader.Read())
            {
                if (xmlReader.NodeType == XmlNodeType.EndElement && EqualsNodeName(xmlReader.Name, "deletefolder")) break;
                // A self-closing FolderIds element is skipped, leaving FolderIds null, and the
                // method still returns true.
                if (xmlReader.NodeType != XmlNodeType.Element || xmlReader.IsEmptyElement) continue;

                string localName = GetNodeName(xmlReader.Name).ToLowerInvariant();
                switch (localName)
                {
                    case "folderids":
                        BaseFolderIdType[] folderIds;
                        // The base parser turns the FolderIds children into an array; if it fails,
                        // the whole request fails.
                        bool deleteFolderIdOK = TryParse(out folderIds);
                        if (!deleteFolderIdOK) return false;

                        deleteFolderRequest.FolderIds = folderIds;
                        break;
                    default:
                        continue;
                }
            }

            return true;
        }

        /// <summary>
        /// Builds a one-entry error response carrying ErrorInvalidRequest and a fixed text, with a
        /// matching one-entry ItemsElementName so that WriteResponse's length check lets it
        /// through, and then writes it.
        /// </summary>
        public override void WriteGenericErrorResponse(XmlWriter xmlWriter)
        {
            deleteFolderResponse = new DeleteFolderResponseType();
            deleteFolderResponse.ResponseMessages = new ArrayOfResponseMessagesType();
            FolderInfoResponseMessageType responseMessage = new FolderInfoResponseMessageType();
            responseMessage.ResponseClass = ResponseClassType.Error;
            responseMessage.ResponseCode = ResponseCodeType.ErrorInvalidRequest;
            responseMessage.MessageText = "The request could not be processed.";
            responseMessage.DescriptiveLinkKeySpecified = true;
            responseMessage.ResponseCodeSpecified = true;
            deleteFolderResponse.ResponseMessages.Items = new ResponseMessageType[] { responseMessage };
            deleteFolderResponse.ResponseMessages.ItemsElementName = new ItemsChoiceType4[] {
                ItemsChoiceType4.DeleteFolderResponseMessage
            };
            WriteResponse(xmlWriter);
        }

        public override void WriteResponse(XmlWriter xmlWriter, MemoryStream ms = null)
        {
            xmlWriter.WriteStartElement("DeleteFolderResponse", nsMessages);
            xmlWriter.WriteStartElement("ResponseMessages", nsMessages);

            // When the parallel arrays differ in length, an empty ResponseMessages element is
            // written. Every entry must be a FolderInfoResponseMessageType, or the foreach cast
            // throws.
            if (deleteFolderResponse.ResponseMessages.Items.Length == deleteFolderResponse.ResponseMessages.ItemsElementName.Length)
            {
                foreach (FolderInfoResponseMessageType deleteFolderResponseMessage in deleteFolderResponse.ResponseMessages.Items)
                {
                    WriteResponse(xmlWriter, deleteFolderResponseMessage);
                }
            }

            xmlWriter.WriteEndElement();
            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// On NoError only ResponseCode is written. On error, MessageText (or Unknown Error when
        /// HasValue is false) is written, then ResponseCode and DescriptiveLinkKey, each only if
        /// flagged as specified. Neither path writes any folder content.
        /// </summary>
        private void WriteResponse(XmlWriter xmlWriter, FolderInfoResponseMessageType deleteFolderResponseMessage)
        {
            xmlWriter.WriteStartElement("DeleteFolderResponseMessage", nsMessages);
            xmlWriter.WriteAttributeString("ResponseClass", deleteFolderResponseMessage.ResponseClass.ToString());
            if (deleteFolderResponseMessage.ResponseCode == ResponseCodeType.NoError)
            {
                xmlWriter.WriteElementString("ResponseCode", nsMessages, deleteFolderResponseMessage.ResponseCode.ToString());
            }
            else
            {
                xmlWriter.WriteElementString("MessageText", nsMessages, deleteFolderResponseMessage.MessageText.HasValue() ? deleteFolderResponseMessage.MessageText : "Unknown Error");
                if (deleteFolderResponseMessage.ResponseCodeSpecified)
                {
                    xmlWriter.WriteElementString("ResponseCode", nsMessages, deleteFolderResponseMessage.ResponseCode.ToString());
                }
                if (deleteFolderResponseMessage.DescriptiveLinkKeySpecified)
                {
                    xmlWriter.WriteElementString("DescriptiveLinkKey", nsMessages, deleteFolderResponseMessage.DescriptiveLinkKey.ToString());
                }
            }
            xmlWriter.WriteEndElement();
        }
        #endregion
    }
    #endregion

}
