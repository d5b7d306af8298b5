/*
 * Parses a MoveFolder request into a MoveFolderType, passes it to EwsFolderFunctions.DoMoveFolder,
 * and writes the returned MoveFolderResponseType as EWS XML. ProcessRequest must run before
 * WriteResponse, which reads moveFolderResponse without a null check. WriteGenericErrorResponse
 * can fill that field instead, with a single ErrorInvalidRequest message. Each folder in a
 * successful message is written by the base translator's folder overload.
 */
using EWS;
namespace RenbeRix.EWS.EwsXmlHandling
{
    using System;

    using ZallaLio.Common.RemoteInterface.DataClasses.EWS;

    public class MoveFolderXmlTranslator : EwsXmlTranslator
    {
        #region Fields (2) 

        private MoveFolderType moveFolderRequest;
        private MoveFolderResponseType moveFolderResponse;

        #endregion Fields 

        #region Constructors (1) 

        public MoveFolderXmlTranslator(System.Xml.XmlTextReader xmlReader, EwsHeader header)
            : base(xmlReader, header) 
        { 
            FunctionName = "MoveFolder";
        } 

        #endregion Constructors 

        #region Methods (5) 

        // Public Methods (3) 

        public override bool ProcessRequest()
        {
            if (!TryParse())
            {
                // Returning false skips the move, and moveFolderResponse keeps its prior value.
                return false;
            }

            moveFolderResponse = EwsFolderFunctions.DoMoveFolder(moveFolderRequest);

            return true;
        }

        public override void WriteGenericErrorResponse(System.Xml.XmlWriter xmlWriter)
        {
            moveFolderResponse = new MoveFolderResponseType();

            moveFolderResponse.ResponseMessages = new ArrayOfResponseMessagesType();
            FolderInfoResponseMessageType folderInfoResponseMessageType = new FolderInfoResponseMessageType
            {
                ResponseClass = ResponseClassType.Error,
                ResponseCode = ResponseCodeType.ErrorInvalidRequest,
                MessageText = "The request could not be processed.",
                DescriptiveLinkKeySpecified = true,
                ResponseCodeSpecified = true
            };

            // Items and ItemsElementName each get one entry, so their lengths match and
            // WriteResponse writes the error.
            moveFolderResponse.ResponseMessages.Items = new ResponseMessageType[] { folderInfoResponseMessageType };
            moveFolderResponse.ResponseMessages.ItemsElementName = new ItemsChoiceType4[] { ItemsChoiceType4.MoveFolderResponseMessage };

            WriteResponse(xmlWriter);
        }

        public override void WriteResponse(System.Xml.XmlWriter xmlWriter, System.IO.MemoryStream ms = null)
        {
            xmlWriter.WriteStartElement("MoveFolderResponse", nsMessages);

            xmlWriter.WriteStartElement("ResponseMessages", nsMessages);

            // Mismatched lengths produce an empty ResponseMessages element instead of messages.
            if (moveFolderResponse.ResponseMessages.Items.Length == moveFolderResponse.ResponseMessages.ItemsElementName.Length)
            {
                // The typed foreach casts every item to FolderInfoResponseMessageType and throws
                // InvalidCastException on any other message type.
                foreach (FolderInfoResponseMessageType folderResponse in moveFolderResponse.ResponseMessages.Items)
                {
                    WriteResponse(xmlWriter, folderResponse);
                }
            }
            xmlWriter.WriteEndElement(); // ResponseMessages

            xmlWriter.WriteEndElement(); // MoveFolderResponse
        }

        // Private Methods (2) 

        private void WriteResponse(System.Xml.XmlWriter xmlWriter, FolderInfoResponseMessageType folderInfoResponseMessage)
        {
            xmlWriter.WriteStartElement("MoveFolderResponseMessage", nsMessages);

            xmlWriter.WriteAttributeString("ResponseClass", folderInfoResponseMessage.ResponseClass.ToString());
            // Success writes ResponseCode and then the moved folders. Failure writes MessageText,
            // the optional ResponseCode and DescriptiveLinkKey, then an empty Folders element, so
            // Folders appears in both cases.
            if (folderInfoResponseMessage.ResponseCode == ResponseCodeType.NoError)
            {
                xmlWriter.WriteElementString("ResponseCode", nsMessages, folderInfoResponseMessage.ResponseCode.ToString());
                xmlWriter.WriteStartElement("Folders", nsMessages);

                // Folders must be non-null on the success path; an empty array gives an empty
                // Folders element.
                foreach (BaseFolderType folderType in folderInfoResponseMessage.Folders)
                {
                    WriteResponse(xmlWriter, folderType);
                }

                xmlWriter.WriteEndElement(); // Folders
            }
            else
            {
                // "Unknown Error" is written when MessageText has no value.
                xmlWriter.WriteElementString("MessageText", nsMessages, folderInfoResponseMessage.MessageText.HasValue() ? folderInfoResponseMessage.MessageText : "Unknown Error");

                if (folderInfoResponseMessage.ResponseCodeSpecified)
                {
                    xmlWriter.WriteElementString("ResponseCode", nsMessages, folderInfoResponseMessage.ResponseCode.ToString());
                }

                if (folderInfoResponseMessage.DescriptiveLinkKeySpecified)
                {
                    xmlWriter.WriteElementString("DescriptiveLinkKey", nsMessages, folderInfoResponseMessage.DescriptiveLinkKey.ToString());
                }

                xmlWriter.WriteStartElement("Folders", nsMessages);
                // empty folder
                xmlWriter.WriteEndElement(); // Folders

            }

            xmlWriter.WriteEndElement(); // MoveFolderResponseMessage
        }

        private bool TryParse()
        {
            moveFolderRequest = new MoveFolderType();

            while (xmlReader.Read())
            {
                // Ends at the MoveFolder close tag; nodes that are neither this nor a non-empty
                // start element are passed over.
                if (xmlReader.NodeType == System.Xml.XmlNodeType.EndElement && EqualsNodeName(xmlReader.Name, "movefolder"))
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
                            // A ToFolderId that fails to parse aborts the whole request with
                            // false.
                            if (!TryParse(out moveFolderId, "tofolderid"))
                            {
                                return false;
                            }

                            moveFolderRequest.ToFolderId = moveFolderId;
                            break;

                        case "folderids":
                            BaseFolderIdType[] moveFolderIds;
                            // FolderIds uses the base overload that takes no element name; a
                            // failure here also aborts.
                            if (!TryParse(out moveFolderIds))
                            {
                                return false;
                            }

                            moveFolderRequest.FolderIds = moveFolderIds;
                            break;

                        // Unknown child elements are ignored.
                        default:
                            break;
                    }
                } // element
            }

            // Also reached when ToFolderId or FolderIds never appear, leaving those fields null
            // for DoMoveFolder.
            return true;
        }

        #endregion Methods 

    }
}
