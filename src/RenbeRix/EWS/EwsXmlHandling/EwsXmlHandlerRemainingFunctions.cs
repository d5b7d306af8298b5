/*
 * Turns ResolveNames and SetUserOofSettings request XML into request objects, passes them to
 * EwsFolderFunctions, and writes the returned objects back as EWS response XML. Each translator
 * keeps its parsed request and its response in fields. ProcessRequest parses from the shared
 * reader and fills the response field, and WriteResponse then serialises that field. WriteResponse
 * therefore needs ProcessRequest or WriteGenericErrorResponse to have run first.
 * WriteGenericErrorResponse builds a one-message ErrorInvalidRequest response in place of the real
 * one and sends it through the same writer. Nested XML such as mailboxes, OOF settings, folder ids
 * and contacts is read and written by inherited EwsXmlTranslator overloads.
 */
using EWS;
namespace RenbeRix.EWS.EwsXmlHandling
{
    using System;

    using ZallaLio.Common.RemoteInterface.DataClasses.EWS;

    public class ResolveNamesXmlTranslator : EwsXmlTranslator
    {
        #region Fields (2) 

        private ResolveNamesType resolveNamesRequest;
        /// <summary>
        /// Null until ProcessRequest parses successfully or WriteGenericErrorResponse runs;
        /// WriteResponse dereferences it without a check.
        /// </summary>
        private ResolveNamesResponseType resolveNamesResponse;

        #endregion Fields 

        #region Constructors (1) 

        public ResolveNamesXmlTranslator(System.Xml.XmlTextReader xmlReader, EwsHeader header)
            : base(xmlReader, header) 
        { 
            FunctionName = "ResolveNames";
        } 

        #endregion Constructors 

        #region Methods (7) 

        // Public Methods (3) 

        public override bool ProcessRequest()
        {
            // A false result skips DoResolveNames and leaves resolveNamesResponse as it was, which
            // is null on a fresh translator.
            if (!TryParse())
            {
                return false;
            }

            resolveNamesResponse = EwsFolderFunctions.DoResolveNames(resolveNamesRequest);

            return true;
        }

        public override void WriteGenericErrorResponse(System.Xml.XmlWriter xmlWriter)
        {
            // Replaces any earlier result, so only this error message is written.
            resolveNamesResponse = new ResolveNamesResponseType();

            resolveNamesResponse.ResponseMessages = new ArrayOfResponseMessagesType();
            // DescriptiveLinkKeySpecified is set without assigning DescriptiveLinkKey, so the
            // written key is whatever default that property holds.
            ResolveNamesResponseMessageType resolveNamesResponseMessageType = new ResolveNamesResponseMessageType
            {
                ResponseClass = ResponseClassType.Error,
                ResponseCode = ResponseCodeType.ErrorInvalidRequest,
                MessageText = "The request could not be processed.",
                DescriptiveLinkKeySpecified = true,
                ResponseCodeSpecified = true
            };

            resolveNamesResponse.ResponseMessages.Items = new ResponseMessageType[] { resolveNamesResponseMessageType };
            // One element name for the one item keeps the two arrays the same length, which
            // WriteResponse requires before it writes any message.
            resolveNamesResponse.ResponseMessages.ItemsElementName = new ItemsChoiceType4[] { ItemsChoiceType4.ResolveNamesResponseMessage };

            WriteResponse(xmlWriter);
        }

        public override void WriteResponse(System.Xml.XmlWriter xmlWriter, System.IO.MemoryStream ms = null)
        {
            xmlWriter.WriteStartElement("ResolveNamesResponse", nsMessages);

            xmlWriter.WriteStartElement("ResponseMessages", nsMessages);

            // Items and ItemsElementName are parallel arrays. If their lengths differ, no message
            // is written and the output is an empty ResponseMessages element; either array being
            // null throws here.
            if (resolveNamesResponse.ResponseMessages.Items.Length == resolveNamesResponse.ResponseMessages.ItemsElementName.Length)
            {
                // The typed foreach casts each item, so an item that is not a
                // ResolveNamesResponseMessageType throws InvalidCastException.
                foreach (ResolveNamesResponseMessageType resolveResponse in resolveNamesResponse.ResponseMessages.Items)
                {
                    WriteResponse(xmlWriter, resolveResponse);
                }
            }
            xmlWriter.WriteEndElement(); // ResponseMessages

            xmlWriter.WriteEndElement(); // ResolveNamesResponse
        }

        // Private Methods (4) 

        private void WriteResponse(System.Xml.XmlWriter xmlWriter, ResolveNamesResponseMessageType resolveNamesResponseMessage)
        {
            xmlWriter.WriteStartElement("ResolveNamesResponseMessage", nsMessages);

            // The attribute is the enum member name, e.g. ResponseClassType.Error is written as
            // "Error".
            xmlWriter.WriteAttributeString("ResponseClass", resolveNamesResponseMessage.ResponseClass.ToString());
            // Success and failure write different children in different orders. Success gives
            // ResponseCode, an optional DescriptiveLinkKey and the ResolutionSet. Failure gives
            // MessageText first, then the optional code and key, and no ResolutionSet.
            if (resolveNamesResponseMessage.ResponseCode == ResponseCodeType.NoError)
            {
                // On success ResponseCode is written even when ResponseCodeSpecified is false.
                xmlWriter.WriteElementString("ResponseCode", nsMessages, resolveNamesResponseMessage.ResponseCode.ToString());
                if (resolveNamesResponseMessage.DescriptiveLinkKeySpecified)
                {
                    xmlWriter.WriteElementString("DescriptiveLinkKey", nsMessages, resolveNamesResponseMessage.DescriptiveLinkKey.ToString());
                }
                // ResolutionSet must be non-null on the success path.
                WriteResponse(xmlWriter, resolveNamesResponseMessage.ResolutionSet);
            }
            else
            {
                // A failed message with no text still gets a MessageText element, reading "Unknown
                // Error".
                xmlWriter.WriteElementString("MessageText", nsMessages, resolveNamesResponseMessage.MessageText.HasValue() ? resolveNamesResponseMessage.MessageText : "Unknown Error");

                if (resolveNamesResponseMessage.ResponseCodeSpecified)
                {
                    xmlWriter.WriteElementString("ResponseCode", nsMessages, resolveNamesResponseMessage.ResponseCode.ToString());
                }

                if (resolveNamesResponseMessage.DescriptiveLinkKeySpecified)
                {
                    xmlWriter.WriteElementString("DescriptiveLinkKey", nsMessages, resolveNamesResponseMessage.DescriptiveLinkKey.ToString());
                }
            }

            xmlWriter.WriteEndElement(); // ResolveNamesResponseMessage
        }

        private void WriteResponse(System.Xml.XmlWriter xmlWriter, ArrayOfResolutionType resolutionSet)
        {
            xmlWriter.WriteStartElement("ResolutionSet", nsMessages);

            // Each paging attribute is written only when its Specified flag is set, so an unset
            // value is omitted rather than emitted as its default.
            if (resolutionSet.AbsoluteDenominatorSpecified)
            {
                xmlWriter.WriteAttributeString("AbsoluteDenominator", resolutionSet.AbsoluteDenominator.ToString());
            }

            if (resolutionSet.IncludesLastItemInRangeSpecified)
            {
                // XmlConvert gives the XML boolean form "true"/"false", not the "True"/"False"
                // that bool.ToString would produce.
                xmlWriter.WriteAttributeString("IncludesLastItemInRange", System.Xml.XmlConvert.ToString(resolutionSet.IncludesLastItemInRange));
            }

            if (resolutionSet.IndexedPagingOffsetSpecified)
            {
                xmlWriter.WriteAttributeString("IndexedPagingOffset", resolutionSet.IndexedPagingOffset.ToString());
            }

            if (resolutionSet.NumeratorOffsetSpecified)
            {
                xmlWriter.WriteAttributeString("NumeratorOffset", resolutionSet.NumeratorOffset.ToString());
            }

            if (resolutionSet.TotalItemsInViewSpecified)
            {
                xmlWriter.WriteAttributeString("TotalItemsInView", resolutionSet.TotalItemsInView.ToString());
            }

            // Resolution must be non-null; an empty array yields a ResolutionSet with only its
            // attributes.
            foreach (ResolutionType resolutionType in resolutionSet.Resolution)
            {
                WriteResponse(xmlWriter, resolutionType);
            }

            xmlWriter.WriteEndElement(); // ResolutionSet
        }

        private void WriteResponse(System.Xml.XmlWriter xmlWriter, ResolutionType resolution)
        {
            // Resolution goes in the types namespace while its parent ResolutionSet is in the
            // messages namespace.
            xmlWriter.WriteStartElement("Resolution", nsTypes);

            // Mailbox wins when both are set; with neither set, an empty Resolution element is
            // written.
            if (resolution.Mailbox != null)
            {
                WriteResponse(xmlWriter, resolution.Mailbox);
            }
            else if (resolution.Contact != null)
            {
                // Contacts are written with an IdOnly base shape and no additional properties; the
                // request's ContactDataShape is not consulted here.
                ItemResponseShapeType shape = new ItemResponseShapeType()
                {
                    BaseShape = DefaultShapeNamesType.IdOnly,
                    AdditionalProperties = new BasePathToElementType[0]
                };

                // This overwrites the extended properties on the response's own contact object, so
                // none are written and any that were set are gone afterwards.
                resolution.Contact.ExtendedProperty = new ExtendedPropertyType[0];
                WriteResponse(xmlWriter, resolution.Contact, shape);
            }

            xmlWriter.WriteEndElement(); // Resolution
        }

        private bool TryParse()
        {
            // A fresh request object per parse, so values from an earlier call do not carry over.
            resolveNamesRequest = new ResolveNamesType();

            // Attributes come from the node the reader is on when TryParse starts, before the loop
            // below moves it. Names are matched in lower case and unknown ones are skipped.
            for (int i = 0; i < xmlReader.AttributeCount; i++)
            {
                xmlReader.MoveToAttribute(i);
                string attributeName = xmlReader.Name.ToLowerInvariant();

                switch (attributeName)
                {
                    case "contactdatashape":
                        DefaultShapeNamesType contactDataShape;
                        // The generic Enum.TryParse matches member names case-sensitively; a value
                        // that fails leaves the default shape and ContactDataShapeSpecified false.
                        if (Enum.TryParse(xmlReader.Value, out contactDataShape))
                        {
                            resolveNamesRequest.ContactDataShape = contactDataShape;
                            resolveNamesRequest.ContactDataShapeSpecified = true;
                        }
                        break;

                    case "returnfullcontactdata":
                        bool returnFullContactData;
                        // bool.TryParse accepts only "true" or "false" in any casing, so the XML
                        // forms "1" and "0" are ignored and the default stays.
                        if (bool.TryParse(xmlReader.Value, out returnFullContactData))
                        {
                            resolveNamesRequest.ReturnFullContactData = returnFullContactData;
                        }
                        break;

                    case "searchscope":
                        ResolveNamesSearchScopeType searchScope;
                        if (Enum.TryParse(xmlReader.Value, out searchScope))
                        {
                            // No Specified flag is set for SearchScope, unlike ContactDataShape.
                            resolveNamesRequest.SearchScope = searchScope;
                        }
                        break;

                    default:
                        break;
                }
            }

            // Holds the name of the most recent non-empty start element. It is not cleared at end
            // elements, and it tells the Text branch which element the text belongs to.
            string nodeName = "";

            while (xmlReader.Read())
            {
                // Stops at the ResolveNames close tag; without one, the loop runs until the reader
                // reaches the end of input.
                if (xmlReader.NodeType == System.Xml.XmlNodeType.EndElement && EqualsNodeName(xmlReader.Name, "resolvenames"))
                {
                    break;
                }

                // Empty elements are skipped, so <UnresolvedEntry/> leaves UnresolvedEntry unset.
                if (xmlReader.NodeType == System.Xml.XmlNodeType.Element && !xmlReader.IsEmptyElement)
                {
                    nodeName = GetNodeName(xmlReader.Name);

                    if (nodeName.ToLowerInvariant() == "parentfolderids")
                    {
                        BaseFolderIdType[] parentFolderIds;
                        // The inherited helper reads the ParentFolderIds content. On failure the
                        // field is just left unset and parsing continues.
                        if (TryParse(out parentFolderIds, "parentfolderids"))
                        {
                            resolveNamesRequest.ParentFolderIds = parentFolderIds;
                        }
                    }
                } // element

                if (xmlReader.NodeType == System.Xml.XmlNodeType.Text)
                {
                    // Example: <UnresolvedEntry>abc</UnresolvedEntry> sets UnresolvedEntry to
                    // "abc"; text from a later such element replaces it.
                    if (nodeName.ToLowerInvariant() == "unresolvedentry")
                    {
                        resolveNamesRequest.UnresolvedEntry = xmlReader.Value;
                    }
                } // text
            }

            // Bad attributes and folder ids are dropped rather than reported, so this method
            // returns true and ProcessRequest goes on to DoResolveNames.
            return true;
        }

        #endregion Methods 

    }

    public class SetUserOofSettingsXmlTranslator : EwsXmlTranslator
    {
        #region Fields (2) 

        private SetUserOofSettingsRequest setUserOofSettingsRequest;
        private SetUserOofSettingsResponse setUserOofSettingsResponse;

        #endregion Fields 

        #region Constructors (1) 

        public SetUserOofSettingsXmlTranslator(System.Xml.XmlTextReader xmlReader, EwsHeader header)
            : base(xmlReader, header) 
        { 
            FunctionName = "SetUserOofSettings";
        } 

        #endregion Constructors 

        #region Methods (4) 

        // Public Methods (3) 

        public override bool ProcessRequest()
        {
            if (!TryParse())
            {
                return false;
            }

            // The response field is replaced only after a successful parse.
            setUserOofSettingsResponse = EwsFolderFunctions.DoSetUserOofSettings(setUserOofSettingsRequest);

            return true;
        }

        public override void WriteGenericErrorResponse(System.Xml.XmlWriter xmlWriter)
        {
            setUserOofSettingsResponse = new SetUserOofSettingsResponse();

            // A single ResponseMessage, not an array, so there is no length check as in the
            // ResolveNames writer.
            setUserOofSettingsResponse.ResponseMessage = new ResponseMessageType()
            {
                ResponseClass = ResponseClassType.Error,
                ResponseCode = ResponseCodeType.ErrorInvalidRequest,
                MessageText = "The request could not be processed.",
                DescriptiveLinkKeySpecified = true,
                ResponseCodeSpecified = true
            };

            WriteResponse(xmlWriter);
        }

        public override void WriteResponse(System.Xml.XmlWriter xmlWriter, System.IO.MemoryStream ms = null)
        {
            xmlWriter.WriteStartElement("SetUserOofSettingsResponse", nsMessages);

            // The message itself is written by the base translator's ResponseMessageType overload.
            WriteResponse(xmlWriter, setUserOofSettingsResponse.ResponseMessage);

            xmlWriter.WriteEndElement(); // SetUserOofSettingsResponse
        }

        // Private Methods (1) 

        private bool TryParse()
        {
            setUserOofSettingsRequest = new SetUserOofSettingsRequest();

            // Unlike ResolveNames, no attributes are read; only child elements matter.
            while (xmlReader.Read())
            {
                if (xmlReader.NodeType == System.Xml.XmlNodeType.EndElement && EqualsNodeName(xmlReader.Name, "setuseroofsettings"))
                {
                    break;
                }

                if (xmlReader.NodeType == System.Xml.XmlNodeType.Element && !xmlReader.IsEmptyElement)
                {
                    string lowerName = GetNodeName(xmlReader.Name).ToLowerInvariant();

                    switch (lowerName)
                    {
                        case "mailbox":
                            EmailAddress mailbox;
                            // A mailbox that fails to parse is skipped and reading goes on;
                            // continue here resumes the while loop, not the switch.
                            if (!TryParse(out mailbox, "mailbox"))
                            {
                                continue;
                            }

                            setUserOofSettingsRequest.Mailbox = mailbox;
                            break;

                        case "useroofsettings":
                            UserOofSettings userOofSettings;
                            // A bad UserOofSettings block ends the parse with false, so
                            // ProcessRequest returns false without calling DoSetUserOofSettings.
                            if (!TryParse(out userOofSettings, "useroofsettings"))
                            {
                                return false;
                            }

                            setUserOofSettingsRequest.UserOofSettings = userOofSettings;
                            break;

                        // Other elements are ignored, but the reader still walks through their
                        // content node by node.
                        default:
                            break;
                    }
                } // element
            }

            return true;
        }

        #endregion Methods 

    }
}
