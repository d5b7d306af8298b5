/*
 * Parses an EWS FindFolder request into a FindFolderType, runs it through
 * EwsFolderFunctions.DoFindFolder, and writes the FindFolderResponseType it returns as XML.
 * Parsing takes the Traversal attribute from the current node, then reads FolderShape, a paging
 * view, ParentFolderIds and Restriction up to the closing FindFolder tag. Writing descends from
 * the response envelope to each message and, on success, to its RootFolder. Those folders are
 * written with the FolderShape from the parsed request, so a success message can only be written
 * after ProcessRequest has parsed a request.
 */
using System;
using System.IO;
using System.Xml;
using ZallaLio.Common.RemoteInterface.DataClasses.EWS;
using EWS;


namespace RenbeRix.EWS.EwsXmlHandling
{
    #region FindFolder

    public class FindFolderXmlTranslator : EwsXmlTranslator
    {
        #region Private Fields

        private FindFolderType findFolderRequest;
        /// <summary>
        /// Set by ProcessRequest or WriteGenericErrorResponse; WriteResponse reads it without a
        /// null check.
        /// </summary>
        private FindFolderResponseType findFolderResponse;

        #endregion

        #region Constructors

        public FindFolderXmlTranslator(XmlTextReader xmlReader, EwsHeader header) : base(xmlReader, header)
        {
            FunctionName = "FindFolder";
        }

        #endregion

        #region Public Methods

        public override bool ProcessRequest()
        {
            if (!TryParse()) return false;

            findFolderResponse = EwsFolderFunctions.DoFindFolder(findFolderRequest);

            return true;
        }

        #endregion

        #region Protected Methods

        private bool TryParse()
        {
            findFolderRequest = new FindFolderType();

            // Attributes come from the node the reader is on and are matched by lowercased name;
            // all others are ignored.
            for (int i = 0; i < xmlReader.AttributeCount; i++)
            {
                xmlReader.MoveToAttribute(i);
                string localName = xmlReader.Name.ToLowerInvariant();
                switch (localName)
                {
                    case "traversal":
                        FolderQueryTraversalType traversalType;
                        bool traversalTypeOk = Enum.TryParse(xmlReader.Value, out traversalType);
                        // Unlike the attributes in the other translators, an unparseable Traversal
                        // does not fail the request; it is ignored and the FindFolderType default
                        // stays.
                        if (traversalTypeOk)
                        {
                            findFolderRequest.Traversal = traversalType;
                        }
                        break;
                    default:
                        continue;
                }
            }

            while (xmlReader.Read())
            {
                if (xmlReader.NodeType == XmlNodeType.EndElement && EqualsNodeName(xmlReader.Name, "findfolder")) break;
                // Empty elements are skipped, so a self-closing child leaves its field unset.
                if (xmlReader.NodeType != XmlNodeType.Element || xmlReader.IsEmptyElement) continue;

                string localName = GetNodeName(xmlReader.Name).ToLowerInvariant();
                switch (localName)
                {
                    case "foldershape":
                        FolderResponseShapeType folderShape;
                        bool findFolderShapeOK = TryParse(out folderShape);
                        if (!findFolderShapeOK) return false;

                        findFolderRequest.FolderShape = folderShape;
                        break;
                    // Both paging views go into the single Item field, so if a request carries
                    // both, the one that appears later overwrites the earlier.
                    case "fractionalpageitemview":
                        FractionalPageViewType fractionalPageItemView;
                        bool findFractionalPageItemViewOK = TryParse(out fractionalPageItemView);
                        if (!findFractionalPageItemViewOK) return false;

                        findFolderRequest.Item = fractionalPageItemView;
                        break;
                    case "indexedpageitemview":
                        IndexedPageViewType indexedPageItemView;
                        bool findIndexedPageItemViewOK = TryParse(out indexedPageItemView);
                        if (!findIndexedPageItemViewOK) return false;

                        findFolderRequest.Item = indexedPageItemView;
                        break;
                    case "parentfolderids":
                        BaseFolderIdType[] parentFolderIds;
                        bool parentFolderIdsOK = TryParse(out parentFolderIds, "parentfolderids");
                        // A ParentFolderIds that fails to parse is not fatal: continue resumes the
                        // read loop, ParentFolderIds stays unset, and the method can still return
                        // true, so DoFindFolder runs.
                        if (!parentFolderIdsOK) continue;

                        findFolderRequest.ParentFolderIds = parentFolderIds;
                        break;
                    case "restriction":
                        RestrictionType restriction;
                        bool restrictionOK = TryParse(out restriction);
                        if (!restrictionOK) return false;

                        findFolderRequest.Restriction = restriction;
                        break;
                    default:
                        continue;
                }
            }

            return true;
        }

        /// <summary>
        /// Replaces any existing response with one ErrorInvalidRequest message plus a one-entry
        /// ItemsElementName, so WriteResponse's length check passes. Because the message takes the
        /// error branch, no RootFolder is written and no parsed request is needed.
        /// </summary>
        public override void WriteGenericErrorResponse(XmlWriter xmlWriter)
        {
            findFolderResponse = new FindFolderResponseType();
            findFolderResponse.ResponseMessages = new ArrayOfResponseMessagesType();
            FindFolderResponseMessageType responseMessage = new FindFolderResponseMessageType();
            responseMessage.ResponseClass = ResponseClassType.Error;
            responseMessage.ResponseCode = ResponseCodeType.ErrorInvalidRequest;
            responseMessage.MessageText = "The request could not be processed.";
            responseMessage.DescriptiveLinkKeySpecified = true;
            responseMessage.ResponseCodeSpecified = true;
            findFolderResponse.ResponseMessages.Items = new ResponseMessageType[] { responseMessage };
            findFolderResponse.ResponseMessages.ItemsElementName = new ItemsChoiceType4[] {
                ItemsChoiceType4.FindFolderResponseMessage
            };
            WriteResponse(xmlWriter);
        }

        public override void WriteResponse(XmlWriter xmlWriter, MemoryStream ms = null)
        {
            xmlWriter.WriteStartElement("FindFolderResponse", nsMessages);
            xmlWriter.WriteStartElement("ResponseMessages", nsMessages);

            // Messages are written only when the parallel arrays match in length. Each entry must
            // be a FindFolderResponseMessageType, or the foreach cast throws.
            if (findFolderResponse.ResponseMessages.Items.Length == findFolderResponse.ResponseMessages.ItemsElementName.Length)
            {
                foreach (FindFolderResponseMessageType findFolderResponseMessage in findFolderResponse.ResponseMessages.Items)
                {
                    WriteResponse(xmlWriter, findFolderResponseMessage);
                }
            }

            xmlWriter.WriteEndElement();
            xmlWriter.WriteEndElement();
        }

        private void WriteResponse(XmlWriter xmlWriter, FindFolderResponseMessageType findFolderResponseMessage)
        {
            xmlWriter.WriteStartElement("FindFolderResponseMessage", nsMessages);
            xmlWriter.WriteAttributeString("ResponseClass", findFolderResponseMessage.ResponseClass.ToString());
            // On NoError the message carries ResponseCode and then RootFolder, so RootFolder must
            // be non-null. Error messages carry MessageText, ResponseCode and DescriptiveLinkKey
            // instead.
            if (findFolderResponseMessage.ResponseCode == ResponseCodeType.NoError)
            {
                xmlWriter.WriteElementString("ResponseCode", nsMessages, findFolderResponseMessage.ResponseCode.ToString());
                WriteResponse(xmlWriter, findFolderResponseMessage.RootFolder);
            }
            else
            {
                // When HasValue is false for the text, the literal Unknown Error is written
                // instead.
                xmlWriter.WriteElementString("MessageText", nsMessages, findFolderResponseMessage.MessageText.HasValue() ? findFolderResponseMessage.MessageText : "Unknown Error");
                if (findFolderResponseMessage.ResponseCodeSpecified)
                {
                    xmlWriter.WriteElementString("ResponseCode", nsMessages, findFolderResponseMessage.ResponseCode.ToString());
                }
                if (findFolderResponseMessage.DescriptiveLinkKeySpecified)
                {
                    xmlWriter.WriteElementString("DescriptiveLinkKey", nsMessages, findFolderResponseMessage.DescriptiveLinkKey.ToString());
                }
            }
            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Writes RootFolder with each paging attribute emitted only when its Specified flag is
        /// set, then its folders shaped by the request's FolderShape.
        /// </summary>
        protected void WriteResponse(XmlWriter xmlWriter, FindFolderParentType rootFolder)
        {
            xmlWriter.WriteStartElement("RootFolder", nsMessages);
            if (rootFolder.AbsoluteDenominatorSpecified)
            {
                xmlWriter.WriteAttributeString("AbsoluteDenominator", rootFolder.AbsoluteDenominator.ToString());
            }
            if (rootFolder.IncludesLastItemInRangeSpecified)
            {
                // bool.ToString gives True or False, so the value is lowercased to the XML boolean
                // form, for example True becomes true.
                xmlWriter.WriteAttributeString("IncludesLastItemInRange", rootFolder.IncludesLastItemInRange.ToString().ToLowerInvariant());
            }
            if (rootFolder.IndexedPagingOffsetSpecified)
            {
                xmlWriter.WriteAttributeString("IndexedPagingOffset", rootFolder.IndexedPagingOffset.ToString());
            }
            if (rootFolder.NumeratorOffsetSpecified)
            {
                xmlWriter.WriteAttributeString("NumeratorOffset", rootFolder.NumeratorOffset.ToString());
            }
            if (rootFolder.TotalItemsInViewSpecified)
            {
                xmlWriter.WriteAttributeString("TotalItemsInView", rootFolder.TotalItemsInView.ToString());
            }
            // Reads findFolderRequest from parsing, so this path needs ProcessRequest to have run
            // first.
            WriteResponse(xmlWriter, rootFolder.Folders, findFolderRequest.FolderShape);
            xmlWriter.WriteEndElement();
        }

        #endregion
    }
    #endregion
}
