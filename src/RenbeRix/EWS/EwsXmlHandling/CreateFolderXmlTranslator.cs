/*
 * Handles the CreateFolder operation. It parses the request's ParentFolderId and Folders into a
 * CreateFolderType, passes it to EwsFolderFunctions.DoCreateFolder, and writes the
 * CreateFolderResponseType as XML. ProcessRequest stores the result in createFolderResponse, which
 * WriteResponse reads, so either ProcessRequest returning true or WriteGenericErrorResponse must
 * run first. Each response message is written by a private overload that emits either the created
 * folders or the error details.
 */
using System;
using System.IO;
using System.Xml;
using ZallaLio.Common.RemoteInterface.DataClasses.EWS;
using EWS;

namespace RenbeRix.EWS.EwsXmlHandling
{
	public class CreateFolderXmlTranslator : EwsXmlTranslator
	{
		CreateFolderType createFolderRequest;
		CreateFolderResponseType createFolderResponse;

		public CreateFolderXmlTranslator(XmlTextReader xmlReader, EwsHeader header) : base(xmlReader, header)
		{
			FunctionName = "CreateFolder";
		}

        public override bool ProcessRequest()
		{
            // On a false parse, DoCreateFolder is not called and createFolderResponse is not
            // assigned here.
            if (TryParse())
            {
                createFolderResponse = EwsFolderFunctions.DoCreateFolder(createFolderRequest);
                return true;
            }

			return false;
		}

	    private bool TryParse()
		{
			createFolderRequest = new CreateFolderType();

			// No attributes of the opening element are read. The loop runs from the reader's
			// current node to the closing CreateFolder tag, as matched by EqualsNodeName, or to
			// the end of input.
			while (xmlReader.Read())
			{
				if(xmlReader.NodeType == XmlNodeType.EndElement && EqualsNodeName(xmlReader.Name, "createfolder"))
					break;

				// Self-closing elements are skipped, so an empty Folders or ParentFolderId element
				// leaves that property null.
				if (xmlReader.NodeType == XmlNodeType.Element && !xmlReader.IsEmptyElement)
				{
                    string nodeName = GetNodeName(xmlReader.Name).ToLowerInvariant();
      
                    if (nodeName == "parentfolderid")
                    {
                        TargetFolderIdType tfid;
                        // A failed sub-parse of either child aborts the whole request with false.
                        // A repeated child overwrites the earlier value.
                        if (!TryParse(out tfid, "parentfolderid")) return false;

                        createFolderRequest.ParentFolderId = tfid;
                        continue;
                    }
                    
                    if (nodeName == "folders")
                    {
                        FolderType[] folders;
                        if (!TryParse(out folders)) return false;

                        createFolderRequest.Folders = folders;
                        continue;
                    }
				}
			}

		    return true;
		}

        public override void WriteGenericErrorResponse(XmlWriter xmlWriter)
        {
            // Builds one ErrorInvalidRequest message with both Specified flags set, replacing any
            // earlier response, then writes it through the normal WriteResponse path.
            createFolderResponse = new CreateFolderResponseType();

            createFolderResponse.ResponseMessages = new ArrayOfResponseMessagesType();
            var folderRespMsg = new FolderInfoResponseMessageType();
            folderRespMsg.ResponseClass = ResponseClassType.Error;
            folderRespMsg.ResponseCode = ResponseCodeType.ErrorInvalidRequest;
            folderRespMsg.MessageText = "The request could not be processed.";
            folderRespMsg.DescriptiveLinkKeySpecified = true;
            folderRespMsg.ResponseCodeSpecified = true;
            createFolderResponse.ResponseMessages.Items = new ResponseMessageType[] { folderRespMsg };
            // A single matching element name keeps Items and ItemsElementName equal in length,
            // which WriteResponse requires before writing anything.
            createFolderResponse.ResponseMessages.ItemsElementName = new ItemsChoiceType4[] { ItemsChoiceType4.CreateFolderResponseMessage };

            WriteResponse(xmlWriter);
        }

        public override void WriteResponse(XmlWriter xmlWriter, MemoryStream ms = null)
        {
            xmlWriter.WriteStartElement("CreateFolderResponse", nsMessages);

            xmlWriter.WriteStartElement("ResponseMessages", nsMessages);
            // Mismatched lengths produce an empty ResponseMessages element. The foreach casts each
            // item to FolderInfoResponseMessageType, so an item of another type throws
            // InvalidCastException.
            if (createFolderResponse.ResponseMessages.Items.Length == createFolderResponse.ResponseMessages.ItemsElementName.Length)
            {
                foreach (FolderInfoResponseMessageType folderInfoRespMsg in createFolderResponse.ResponseMessages.Items)
                {
                    WriteResponse(xmlWriter, folderInfoRespMsg);
                }
            }
            xmlWriter.WriteEndElement(); // ResponseMessages

            xmlWriter.WriteEndElement(); // CreateFolderResponse
        }

        private void WriteResponse(XmlWriter xmlWriter, FolderInfoResponseMessageType folderInfoResponseMessage)
        {
            xmlWriter.WriteStartElement("CreateFolderResponseMessage", nsMessages);

            xmlWriter.WriteAttributeString("ResponseClass", folderInfoResponseMessage.ResponseClass.ToString());

            if (folderInfoResponseMessage.ResponseCode == ResponseCodeType.NoError)
            {
                xmlWriter.WriteElementString("ResponseCode", nsMessages, folderInfoResponseMessage.ResponseCode.ToString());

                xmlWriter.WriteStartElement("Folders", nsMessages);

                // Each folder goes to the WriteResponse overload for BaseFolderType. That overload
                // is chosen at compile time from the loop variable's static type, whatever the
                // folder's runtime type.
                foreach (BaseFolderType folderType in folderInfoResponseMessage.Folders)
                    WriteResponse(xmlWriter, folderType);

                xmlWriter.WriteEndElement(); // Folders
            }
            else
            {
                xmlWriter.WriteElementString("MessageText", nsMessages, folderInfoResponseMessage.MessageText.HasValue() ? folderInfoResponseMessage.MessageText : "Unknown Error");

                if (folderInfoResponseMessage.ResponseCodeSpecified)
                    xmlWriter.WriteElementString("ResponseCode", nsMessages, folderInfoResponseMessage.ResponseCode.ToString());

                if (folderInfoResponseMessage.DescriptiveLinkKeySpecified)
                    xmlWriter.WriteElementString("DescriptiveLinkKey", nsMessages, folderInfoResponseMessage.DescriptiveLinkKey.ToString());

                // An empty Folders element is still written on the error path, so every
                // CreateFolderResponseMessage ends with a Folders element.
                xmlWriter.WriteStartElement("Folders", nsMessages);
                xmlWriter.WriteEndElement(); // Folders
            }

            
            xmlWriter.WriteEndElement(); // CreateFolderResponseMessage
        }
	}
}
