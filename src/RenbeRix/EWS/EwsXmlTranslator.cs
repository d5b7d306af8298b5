/*
 * Turns an incoming EWS SOAP request into a translator object, and renders SOAP responses from
 * that object. TryGet scans the reader for an Envelope. TryReadEnvelope reads the Header into an
 * EwsHeader and hands the Body to TryReadBody. TryReadBody picks a subclass from the name of the
 * first non-empty element and runs its ProcessRequest while the shared reader still sits on that
 * element. Every translator keeps the same reader, so the protected TryParse overloads continue
 * from wherever the subclass left it and advance it past what they consume. GetResponse,
 * GetAsyncResponse and GetGenericErrorResponse wrap the subclass's WriteResponse or
 * WriteGenericErrorResponse output in an envelope, a header and a soap Body, then return the text.
 */
using ZallaLio.Common.RemoteInterface.DataClasses.EWS;
using RenbeRix.EWS.EwsXmlHandling;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using EWS;

namespace RenbeRix.EWS
{
    public partial class EwsXmlTranslator
    {
        /// <summary>
        /// Shared cursor over the request. The static readers and the chosen subclass all advance
        /// this same instance, so each parse step starts where the previous one stopped.
        /// </summary>
        protected XmlTextReader xmlReader;
        /// <summary>
        /// Header parsed before the Body. It is null when no Header element came before the Body.
        /// </summary>
        private EwsHeader header;

        /// <summary>
        /// Set to true in TryReadBody only for the streaming-events operation, which has its own
        /// output path through GetAsyncResponse and the EwsStreamingEventsResponse overload of
        /// WriteResponse.
        /// </summary>
        public bool IsAsync = false;

        /// <summary>
        /// True once FunctionName differs from its initial value. GetGenericErrorResponse uses this
        /// to decide whether any error envelope is produced at all.
        /// </summary>
        public bool SpecificFunctionDetermined
        {
            get
            {
                return FunctionName.EqualsInvariant("Uknown") == false;
            }
        }

        /// <summary>
        /// Starts at the same literal that SpecificFunctionDetermined tests against, so a
        /// translator that never assigns it reports no specific function.
        /// </summary>
        public string FunctionName = "Uknown";

        UnindexedFieldURIType[] contactAllProperties = new UnindexedFieldURIType[]
        {
                     UnindexedFieldURIType.itemBody,
                     UnindexedFieldURIType.itemHasAttachments,
                     UnindexedFieldURIType.contactsFileAsMapping,
                     UnindexedFieldURIType.contactsCompleteName,
                     UnindexedFieldURIType.contactsCompanyName,
                     UnindexedFieldURIType.contactsEmailAddresses,
                     UnindexedFieldURIType.contactsPhysicalAddresses,
                     UnindexedFieldURIType.contactsPhoneNumbers,
                     UnindexedFieldURIType.contactsImAddresses,
                     UnindexedFieldURIType.contactsJobTitle
        };

        /// <summary>
        /// Only stores the reader and header and reads nothing. In TryReadBody the reader already
        /// sits on the operation element when a subclass is built here.
        /// </summary>
        public EwsXmlTranslator(XmlTextReader xmlReader, EwsHeader header)
        {
            this.xmlReader = xmlReader;
            this.header = header;
        }

        /// <summary>
        /// The base default reports failure. TryReadBody returns this result, so an operation name
        /// with no matching case keeps the base instance and makes the whole parse fail.
        /// </summary>
        public virtual bool ProcessRequest()
        {
            return false;
        }

        /// <summary>
        /// Fallback body content for translators that do not override it. GetResponse passes its
        /// buffer stream as ms, so an override can reach the raw output.
        /// </summary>
        public virtual void WriteResponse(XmlWriter xmlWriter, MemoryStream ms = null)
        {
            xmlWriter.WriteElementString("NotImplemented", "Not Implemented");
        }

        /// <summary>
        /// Streaming counterpart, called from GetAsyncResponse with the event batch and the close
        /// flag. The base writes the same placeholder.
        /// </summary>
        public virtual void WriteResponse(XmlWriter xmlWriter, EwsStreamingEventsResponse response, bool close = false)
        {
            xmlWriter.WriteElementString("NotImplemented", "Not Implemented");
        }

        /// <summary>
        /// Writes nothing by default, so GetGenericErrorResponse yields an envelope with an empty
        /// soap Body unless a subclass overrides this.
        /// </summary>
        public virtual void WriteGenericErrorResponse(XmlWriter xmlWriter)
        {

        }

        /// <summary>
        /// Gets a xml response based on the request made.
        /// </summary>
        public string GetResponse()
        {
            using (MemoryStream ms = new MemoryStream())
            {
                // Disposing the writer at the end of this block flushes everything into ms. The
                // Seek below needs ms still open, so xmlWriterSettings must not close the output
                // stream on dispose.
                using (XmlWriter xmlWriter = XmlWriter.Create(ms, xmlWriterSettings))
                {
                    // The order is fixed: envelope start and header first, then Body. The last
                    // WriteEndElement, labelled as the envelope close, pairs with the element left
                    // open by WriteEnvelopeStart.
                    WriteEnvelopeStart(xmlWriter);
                    WriteHeader(xmlWriter);

                    // Response 
                    xmlWriter.WriteStartElement("soap", "Body", null);
                    // Body was opened with a null namespace, so the writer looks up the soap
                    // prefix in scope, which the envelope start must have declared. The subclass
                    // then writes its payload inside Body.
                    WriteResponse(xmlWriter, ms);
                    xmlWriter.WriteEndElement();

                    // EndEnvelope
                    xmlWriter.WriteEndElement();
                }

                // Rewinds to read back what the writer produced. Without it, ReadToEnd would start
                // at the end and return an empty string.
                ms.Seek(0, System.IO.SeekOrigin.Begin);
                // StreamReader detects a byte-order mark by default, so a mark written by the
                // writer does not appear in the returned text.
                using (StreamReader sr = new StreamReader(ms))
                {
                    return sr.ReadToEnd();
                }
            }
        }

        /// <summary>
        /// Gets a xml response for a streaming eventsResponse
        /// </summary>
        public string GetAsyncResponse(EwsStreamingEventsResponse response, bool close = false)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                // Same layout as GetResponse but built with xmlWriterSettings_Async. The same
                // open-stream requirement applies before the Seek below.
                using (XmlWriter xmlWriter = XmlWriter.Create(ms, xmlWriterSettings_Async))
                {
                    WriteEnvelopeStart(xmlWriter);
                    WriteHeader(xmlWriter);

                    // Response 
                    xmlWriter.WriteStartElement("soap", "Body", null);
                    // close is passed straight through to the streaming WriteResponse overload,
                    // which decides what it means for the body content.
                    WriteResponse(xmlWriter, response, close);
                    xmlWriter.WriteEndElement();

                    // EndEnvelope
                    xmlWriter.WriteEndElement();
                }

                ms.Seek(0, System.IO.SeekOrigin.Begin);
                using (StreamReader sr = new StreamReader(ms))
                {
                    return sr.ReadToEnd();
                }
            }
        }

        /// <summary>
        /// Gets a xml response stating failed to process request.
        /// </summary>
        public string GetGenericErrorResponse()
        {
            // While FunctionName still holds its initial value the result is an empty string
            // rather than an envelope, so callers must handle a blank error reply.
            if (!SpecificFunctionDetermined)
            {
                return "";
            }

            using (MemoryStream ms = new MemoryStream())
            {
                using (XmlWriter xmlWriter = XmlWriter.Create(ms, xmlWriterSettings))
                {
                    WriteEnvelopeStart(xmlWriter);
                    WriteHeader(xmlWriter);

                    // Response 
                    xmlWriter.WriteStartElement("soap", "Body", null);
                    // The body content comes entirely from the override. The base version leaves
                    // Body empty.
                    WriteGenericErrorResponse(xmlWriter);
                    xmlWriter.WriteEndElement();

                    // EndEnvelope
                    xmlWriter.WriteEndElement();
                }

                ms.Seek(0, System.IO.SeekOrigin.Begin);
                using (StreamReader sr = new StreamReader(ms))
                {
                    return sr.ReadToEnd();
                }
            }
        }

        /// <summary>
        /// Try to get an EwsXmlTranslator out of the Xml text reader
        /// </summary>
        /// <param name="xmlReader">The reader to extract EWS request from</param>
        /// <param name="ewsXmlTranslator">The EWSXmlTranslator to assign the type of request</param>
        /// <returns>True if request processed, false otherwise.</returns>
        public static bool TryGet(XmlTextReader xmlReader, out EwsXmlTranslator ewsXmlTranslator)
        {
            // success reflects only the last Envelope read. With no Envelope element the method
            // returns false and ewsXmlTranslator stays null.
            var success = false;
            ewsXmlTranslator = null;
            EwsHeader header = null;

            // Disposes the caller's reader on return. Every translator keeps this same reader, so
            // all request parsing, ProcessRequest included, has to finish inside this block.
            using (xmlReader)
            {
                while (xmlReader.Read())
                {
                    if(xmlReader.NodeType == XmlNodeType.Element)
                    {
                        // Empty elements are skipped, so a self-closing Envelope never starts
                        // envelope parsing.
                        if(xmlReader.IsEmptyElement == false)
                        {
                            // The lowercased name is compared with lowercase literals, which makes
                            // tag matching case-insensitive. The same pattern is used in every
                            // switch below.
                            var nodename = GetNodeName(xmlReader.Name).ToLowerInvariant();

                            switch (nodename)
                            {
                                case "envelope":
                                    {
                                        // On success TryReadEnvelope has already read to the end
                                        // of the input, so this loop stops. On failure it returns
                                        // early and this loop keeps scanning, and a later Envelope
                                        // can replace both the result and the translator.
                                        success = TryReadEnvelope(xmlReader, out header, out ewsXmlTranslator);
                                        break;
                                    }
                            }
                        }
                    }
                }
            }

            return success;
        }

        /// <summary>
        /// Gets the correct object based on the request and returns as output
        /// </summary>
        /// <param name="xmlReader">Xml reader with the request.</param>
        /// <param name="ewsXmlTranslator">Output for the object to use.</param>
        /// <returns>True if an object is parsed, false otherwise.</returns>
        private static bool TryReadBody(XmlTextReader xmlReader, EwsHeader header, out EwsXmlTranslator ewsXmlTranslator)
        {
            // This base instance is the fallback for an unrecognised operation name. Its
            // ProcessRequest returns false.
            ewsXmlTranslator = new EwsXmlTranslator(xmlReader, header);

            // Reads forward from the Body start tag to the first non-empty element after it.
            // Self-closing elements are passed over.
            while (xmlReader.Read())
            {
                if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.IsEmptyElement == false)
                {
                    // Only that first non-empty element decides the operation. Three case labels
                    // end in request, so the incoming element name must carry that suffix to match
                    // them.
                    switch (GetNodeName(xmlReader.Name).ToLowerInvariant())
                    {
                        case "convertid": { ewsXmlTranslator = new RenbeRix.EWS.EwsXmlHandling.ConvertIdXmlTranslator(xmlReader, header); break; }
                        case "copyitem": { ewsXmlTranslator = new EwsXmlHandling.CopyItemXmlTranslator(xmlReader, header); break; }
                        case "createattachment": { ewsXmlTranslator = new EwsXmlHandling.CreateAttachmentXmlTranslator(xmlReader, header); break; }
                        case "createfolder": { ewsXmlTranslator = new EwsXmlHandling.CreateFolderXmlTranslator(xmlReader, header); break; }
                        case "createitem": { ewsXmlTranslator = new EwsXmlHandling.CreateItemXmlTranslator(xmlReader, header); break; }
                        case "deletefolder": { ewsXmlTranslator = new EwsXmlHandling.DeleteFolderXmlTranslator(xmlReader, header); break; }
                        case "deleteitem": { ewsXmlTranslator = new EwsXmlHandling.DeleteItemXmlTranslator(xmlReader, header); break; }
                        case "findfolder": { ewsXmlTranslator = new EwsXmlHandling.FindFolderXmlTranslator(xmlReader, header); break; }
                        case "finditem": { ewsXmlTranslator = new EwsXmlHandling.FindItemXmlTranslator(xmlReader, header); break; }
                        case "getattachment": { ewsXmlTranslator = new EwsXmlHandling.GetAttachmentXmlTranslator(xmlReader, header); break; }
                        case "getevents": { ewsXmlTranslator = new EwsXmlHandling.GetEventsXmlTranslator(xmlReader, header); break; }
                        case "getfolder": { ewsXmlTranslator = new EwsXmlHandling.GetFolderXmlTranslator(xmlReader, header); break; }
                        case "getitem": { ewsXmlTranslator = new EwsXmlHandling.GetItemXmlTranslator(xmlReader, header); break; }
                        // Only this operation marks the translator as async, which sends its reply
                        // through the streaming response path.
                        case "getstreamingevents": { ewsXmlTranslator = new EwsXmlHandling.GetStreamingEventsXmlTranslator(xmlReader, header); ewsXmlTranslator.IsAsync = true; break; }
                        case "getuseravailabilityrequest": { ewsXmlTranslator = new EwsXmlHandling.GetUserAvailabilityXmlTranslator(xmlReader, header); break; }
                        case "getuseroofsettingsrequest": { ewsXmlTranslator = new EwsXmlHandling.GetUserOofSettingsXmlTranslator(xmlReader, header); break; }
                        case "movefolder": { ewsXmlTranslator = new EwsXmlHandling.MoveFolderXmlTranslator(xmlReader, header); break; }
                        case "moveitem": { ewsXmlTranslator = new EwsXmlHandling.MoveItemXmlTranslator(xmlReader, header); break; }
                        case "resolvenames": { ewsXmlTranslator = new EwsXmlHandling.ResolveNamesXmlTranslator(xmlReader, header); break; }
                        case "setuseroofsettingsrequest": { ewsXmlTranslator = new EwsXmlHandling.SetUserOofSettingsXmlTranslator(xmlReader, header); break; }
                        case "subscribe": { ewsXmlTranslator = new EwsXmlHandling.SubscribeXmlTranslator(xmlReader, header); break; }
                        case "syncfolderhierarchy": { ewsXmlTranslator = new EwsXmlHandling.SyncFolderHierarchyXmlTranslator(xmlReader, header); break; }
                        case "syncfolderitems": { ewsXmlTranslator = new EwsXmlHandling.SyncFolderItemsXmlTranslator(xmlReader, header); break; }
                        case "unsubscribe": { ewsXmlTranslator = new EwsXmlHandling.UnsubscribeXmlTranslator(xmlReader, header); break; }
                        case "updatefolder": { ewsXmlTranslator = new EwsXmlHandling.UpdateFolderXmlTranslator(xmlReader, header); break; }
                        case "updateitem": { ewsXmlTranslator = new EwsXmlHandling.UpdateItemXmlTranslator(xmlReader, header); break; }
                        
                    }

                    // Runs at once, with the reader still on the operation element, so the
                    // subclass parses the operation's content. Its result becomes this method's
                    // result.
                    return ewsXmlTranslator.ProcessRequest();
                }
            }
            // Reached only when no non-empty element follows anywhere in the rest of the input.
            return false;
        }

        /// <summary>
        /// Reads the xml request to process especific requests
        /// </summary>
        /// <param name="xmlReader">Reader with the request</param>
        /// <param name="header">The header object to fill</param>
        /// <param name="ewsXmlTranslator">Outputs the object handling the request</param>
        /// <returns>True if can read the xml, false otherwise</returns>
        private static bool TryReadEnvelope(XmlTextReader xmlReader, out EwsHeader header, out EwsXmlTranslator ewsXmlTranslator)
        {
            // Both outputs start null. TryReadBody receives whatever header holds at that moment,
            // so a Body that comes before the Header gets a null header.
            ewsXmlTranslator = null;
            header = null;
            // There is no stop at the Envelope end tag. On success this loop runs to the end of
            // the input, and any later Header or Body element would be processed again and replace
            // the outputs.
            while (xmlReader.Read())
            {
                if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.IsEmptyElement == false)
                {
                    switch (GetNodeName(xmlReader.Name).ToLowerInvariant())
                    {
                        case "header":
                            // A failed header read ends envelope parsing before any Body is looked
                            // at.
                            if (TryReadHeader(xmlReader, out header) == false)
                            {
                                return false;
                            }
                            break;
                        case "body":
                            // A failed body parse returns false, but ewsXmlTranslator already
                            // holds the object whose ProcessRequest failed.
                            if (TryReadBody(xmlReader, header, out ewsXmlTranslator) == false)
                            {
                                return false;
                            }
                            break;
                    }
                }
            }

            // Also true when no Body was found, in which case ewsXmlTranslator is still null.
            // Callers need to check it as well as the return value.
            return true;
        }

        /// <summary>
        /// Reads the xml request to fill header values
        /// </summary>
        /// <param name="xmlReader">Reader with the request</param>
        /// <param name="header">Header output to fill.</param>
        /// <returns>True if successful retrieval, false otherwise</returns>
        private static bool TryReadHeader(XmlTextReader xmlReader, out EwsHeader header)
        {
            // A fresh header is assigned before anything is read, so the out value is never null
            // after this call, even on failure.
            header = new EwsHeader();

            // Exceptions thrown while reading inside the header, such as those from malformed XML,
            // become a false result here and are not passed on.
            try
            {
                while (xmlReader.Read())
                {
                    // Stops at the Header end tag so the envelope loop carries on with the next
                    // sibling element.
                    if (xmlReader.NodeType == XmlNodeType.EndElement &&
                        EqualsNodeName(xmlReader.Name, "header"))
                    {
                        break;
                    }

                    if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.IsEmptyElement == false)
                    {
                        switch (GetNodeName(xmlReader.Name).ToLowerInvariant())
                        {
                            case "requestserverversion":
                                break;
                            case "timezonecontext":
                                break;
                        }
                    }
                }
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Parses a text into an array of ItemIdType 
        /// </summary>
        /// <param name="itemIds">Resulting item Ids</param>
        /// <returns>True if input is correct to be obtained, false otherwise</returns>
        protected bool TryParse(out ItemIdType[] itemIds)
        {
            // Expects the reader on the ItemIds start tag. An empty tag gives a zero-length array
            // and true without moving the reader.
            itemIds = new ItemIdType[0];

            if (xmlReader.IsEmptyElement == true)
            {
                return true;
            }

            var ids = new List<ItemIdType>();
            // Reads up to the matching ItemIds end tag. ItemId children are parsed from their
            // attributes and other elements are ignored. Ids keep document order, duplicates
            // included.
            while (xmlReader.Read())
            {
                if (xmlReader.NodeType == XmlNodeType.EndElement &&
                    EqualsNodeName(xmlReader.Name, "itemids"))
                {
                    break;
                }

                // There is no empty-element check here, so self-closing ItemId tags are parsed as
                // well.
                if (xmlReader.NodeType == XmlNodeType.Element)
                {
                    switch (GetNodeName(xmlReader.Name).ToLowerInvariant())
                    {
                        case "itemid":
                            {
                                ItemIdType id;
                                // The element-level parser reads only attributes, so the loop's
                                // next Read continues with the node that follows the ItemId tag.
                                if (TryParse(out id) == false)
                                {
                                    return false;
                                }

                                ids.Add(id);
                                break;
                            }
                    }
                }
            }

            itemIds = ids.ToArray();
            return true;
        }

        /// <summary>
        /// Parses a generic element type into an ItemIdType
        /// </summary>
        /// <param name="itemId">The resulting item id object.</param>
        /// <returns>True if correct object, false otherwise.</returns>
        protected bool TryParse(out ItemIdType itemId)
        {
            // Reads only the attributes of the current element. Id and ChangeKey stay null when
            // absent, and the result is still true.
            itemId = new ItemIdType();

            for (int i = 0; i < xmlReader.AttributeCount; ++i)
            {
                // MoveToAttribute leaves the reader on an attribute. A later Read moves on to the
                // node after the element, so the callers' loops are unaffected.
                xmlReader.MoveToAttribute(i);
                // Attribute names are lowercased without prefix handling, so Id, ID and id all
                // match, but a prefixed name does not.
                switch (xmlReader.Name.ToLowerInvariant())
                {
                    // continue goes to the next attribute index. Since nothing follows the switch,
                    // it behaves like break here.
                    case "id": { itemId.Id = xmlReader.Value; continue; }
                    case "changekey": { itemId.ChangeKey = xmlReader.Value; continue; }
                }
            }

            return true;
        }

        /// <summary>
        /// Parses a text into an ItemResponseShape type
        /// </summary>
        /// <param name="itemShape">Resulting item response shape</param>
        /// <returns>True if correct parse, false otherwise.</returns>
        protected bool TryParse(out ItemResponseShapeType itemShape)
        {
            // Expects the reader on a non-empty ItemShape start tag, because the loop ends only at
            // the ItemShape end tag or at the end of input.
            itemShape = new ItemResponseShapeType();

            // Remembers the most recent element name so the Text node that follows goes to the
            // right property. It is not cleared at end tags.
            string curNodeName = "";

            while (xmlReader.Read())
            {
                if (xmlReader.NodeType == XmlNodeType.EndElement &&
                    EqualsNodeName(xmlReader.Name, "itemshape"))
                {
                    break;
                }

                if (xmlReader.NodeType == XmlNodeType.Element)
                {
                    curNodeName = GetNodeName(xmlReader.Name);
                    switch (curNodeName.ToLowerInvariant())
                    {
                        case "additionalproperties":
                            {
                                BasePathToElementType[] additionalProperties;
                                if (TryParse(out additionalProperties) == false)
                                {
                                    return false;
                                }

                                // The nested parse consumes everything through the
                                // AdditionalProperties end tag, so this loop resumes after it.
                                itemShape.AdditionalProperties = additionalProperties;
                                break;
                            }
                    }
                }
                else if (xmlReader.NodeType == XmlNodeType.Text)
                {
                    // Values arrive as Text nodes after their element. For example,
                    // <BaseShape>IdOnly</BaseShape> sets curNodeName to BaseShape, then the text
                    // lowercases to idonly and selects DefaultShapeNamesType.IdOnly.
                    bool boolValue;
                    int intValue;
                    BodyTypeResponseType bodyTypeResponse;

                    switch (curNodeName.ToLowerInvariant())
                    {
                        case "baseshape":
                            {
                                // Matching ignores case. Any other text leaves BaseShape at its
                                // default.
                                switch (xmlReader.Value.ToLowerInvariant())
                                {
                                    case "allproperties": { itemShape.BaseShape = DefaultShapeNamesType.AllProperties; break; }
                                    case "idonly": { itemShape.BaseShape = DefaultShapeNamesType.IdOnly; break; }
                                    case "default": { itemShape.BaseShape = DefaultShapeNamesType.Default; break; }
                                }
                                break;
                            }
                        case "includemimecontent":
                            {
                                // bool.TryParse accepts true or false in any case, but not the XML
                                // forms 1 and 0. So <IncludeMimeContent>1</IncludeMimeContent>
                                // leaves both the property and its Specified flag unset.
                                if (bool.TryParse(xmlReader.Value, out boolValue) == false)
                                {
                                    break;
                                }

                                itemShape.IncludeMimeContent = boolValue;
                                // The Specified flags follow the XmlSerializer convention: a
                                // value-type property is serialized only when its flag is true.
                                // That is why each flag is set only after a successful parse.
                                itemShape.IncludeMimeContentSpecified = true;
                                break;
                            }
                        case "addblanktargettolinks":
                            {
                                if (bool.TryParse(xmlReader.Value, out boolValue) == false)
                                {
                                    break;
                                }

                                itemShape.AddBlankTargetToLinks = boolValue;
                                itemShape.AddBlankTargetToLinksSpecified = true;
                                break;
                            }
                        case "blockexternalimages":
                            {
                                if (bool.TryParse(xmlReader.Value, out boolValue) == false)
                                {
                                    break;
                                }

                                itemShape.BlockExternalImages = boolValue;
                                itemShape.BlockExternalImagesSpecified = true;
                                break;
                            }
                        case "bodytype":
                            {
                                // Enum.TryParse here is case-sensitive and also accepts numeric
                                // strings, even ones that match no member. The same applies to the
                                // other body-type cases below.
                                if (Enum.TryParse(xmlReader.Value, out bodyTypeResponse) == false)
                                {
                                    break;
                                }

                                itemShape.BodyType = bodyTypeResponse;
                                itemShape.BodyTypeSpecified = true;
                                break;
                            }
                        case "converthtmlcodepagetoutf8":
                            {
                                if (bool.TryParse(xmlReader.Value, out boolValue) == false)
                                {
                                    break;
                                }

                                itemShape.ConvertHtmlCodePageToUTF8 = boolValue;
                                itemShape.ConvertHtmlCodePageToUTF8Specified = true;
                                break;
                            }
                        case "filterhtmlcontent":
                            {
                                if (bool.TryParse(xmlReader.Value, out boolValue) == false)
                                {
                                    break;
                                }

                                itemShape.FilterHtmlContent = boolValue;
                                itemShape.FilterHtmlContentSpecified = true;
                                break;
                            }
                        case "inlineimageurltemplate":
                            {
                                // Taken verbatim, with no parsing.
                                itemShape.InlineImageUrlTemplate = xmlReader.Value;
                                break;
                            }
                        case "maximumbodysize":
                            {
                                // A non-numeric or out-of-range value leaves MaximumBodySize
                                // unspecified instead of failing the parse.
                                if (int.TryParse(xmlReader.Value, out intValue) == false)
                                {
                                    break;
                                }

                                itemShape.MaximumBodySize = intValue;
                                itemShape.MaximumBodySizeSpecified = true;
                                break;
                            }
                        case "normalizedbodytype":
                            {
                                if (Enum.TryParse(xmlReader.Value, out bodyTypeResponse) == false)
                                {
                                    break;
                                }

                                itemShape.NormalizedBodyType = bodyTypeResponse;
                                itemShape.NormalizedBodyTypeSpecified = true;
                                break;
                            }
                        case "uniquebodytype":
                            {
                                if (Enum.TryParse(xmlReader.Value, out bodyTypeResponse) == false)
                                {
                                    break;
                                }

                                itemShape.UniqueBodyType = bodyTypeResponse;
                                itemShape.UniqueBodyTypeSpecified = true;
                                break;
                            }
                    }
                }
            }

            // Reaching the end tag counts as success. Bad values are dropped one by one rather
            // than rejecting the whole shape.
            return true;
        }

        /// <summary>
        /// Parses a text into an array of BasePathToElementType
        /// </summary>
        /// <param name="additionalProperties">Resulting properties.</param>
        /// <returns>True if input is correct to be obtained, false otherwise</returns>
        protected bool TryParse(out BasePathToElementType[] additionalProperties)
        {
            var properties = new List<BasePathToElementType>();
            additionalProperties = new BasePathToElementType[0];

            // Collects paths up to the AdditionalProperties end tag, keeping document order.
            // Elements with any other name are ignored.
            while (xmlReader.Read())
            {
                if (xmlReader.NodeType == XmlNodeType.EndElement &&
                    EqualsNodeName(xmlReader.Name, "additionalproperties"))
                {
                    break;
                }

                if (xmlReader.NodeType == XmlNodeType.Element)
                {
                    switch (GetNodeName(xmlReader.Name).ToLowerInvariant())
                    {
                        case "extendedfielduri":
                            {
                                PathToExtendedFieldType prop;
                                // An ExtendedFieldURI with a bad enum or number is skipped rather
                                // than failing the whole list.
                                if (TryParse(out prop) == false)
                                {
                                    break;
                                }

                                properties.Add(prop);
                                break;
                            }
                        case "fielduri":
                            {
                                PathToUnindexedFieldType prop;
                                // Added only when GetUnindexedField produced a non-null path from
                                // the FieldURI attribute.
                                if (TryParse(out prop) == false)
                                {
                                    break;
                                }

                                properties.Add(prop);
                                break;
                            }
                        case "indexedfielduri":
                            {
                                PathToIndexedFieldType prop;
                                // Kept only when the URI was recognised and FieldIndex passes
                                // HasValue.
                                if (TryParse(out prop) == true)
                                {
                                    properties.Add(prop);
                                }

                                break;
                            }
                    }
                }
            }

            // Always true, because failed entries are simply left out. A list made only of bad
            // entries yields an empty array.
            additionalProperties = properties.ToArray();
            return true;
        }

        /// <summary>
        /// Parses a generic xml element into an PathToIndexedFieldType
        /// </summary>
        protected bool TryParse(out PathToIndexedFieldType indexedProperty)
        {
            // distributionlistMembersMember serves as the not-recognised marker. The switch below
            // never assigns it, and the final check rejects it.
            indexedProperty = new PathToIndexedFieldType()
            {
                FieldURI = DictionaryURIType.distributionlistMembersMember
            };

            var attrCount = xmlReader.AttributeCount;

            for (int i = 0; i < attrCount; ++i)
            {
                xmlReader.MoveToAttribute(i);
                switch (xmlReader.Name.ToLowerInvariant())
                {
                    case "fielduri":
                        // URIs are lowercased before matching, so contacts:PhoneNumber matches.
                        // Any unlisted URI keeps the marker, and the method returns false.
                        switch (xmlReader.Value.ToLowerInvariant())
                        {
                            case "contacts:emailaddress": { indexedProperty.FieldURI = DictionaryURIType.contactsEmailAddress; break; }
                            case "contacts:imaddress": { indexedProperty.FieldURI = DictionaryURIType.contactsImAddress; break; }
                            case "contacts:phonenumber": { indexedProperty.FieldURI = DictionaryURIType.contactsPhoneNumber; break; }
                            case "contacts:physicaladdress:city": { indexedProperty.FieldURI = DictionaryURIType.contactsPhysicalAddressCity; break; }
                            case "contacts:physicaladdress:street": { indexedProperty.FieldURI = DictionaryURIType.contactsPhysicalAddressStreet; break; }
                            case "contacts:physicaladdress:state": { indexedProperty.FieldURI = DictionaryURIType.contactsPhysicalAddressState; break; }
                            case "contacts:physicaladdress:countryorregion": { indexedProperty.FieldURI = DictionaryURIType.contactsPhysicalAddressCountryOrRegion; break; }
                            case "contacts:physicaladdress:postalcode": { indexedProperty.FieldURI = DictionaryURIType.contactsPhysicalAddressPostalCode; break; }
                        }
                        break;
                    case "fieldindex":
                        {
                            // Stored as the raw attribute text.
                            indexedProperty.FieldIndex = xmlReader.Value;
                            break;
                        }
                }
            }

            // Example: FieldURI="contacts:PhoneNumber" with FieldIndex="BusinessPhone" gives
            // contactsPhoneNumber and true. The same URI with a FieldIndex that fails HasValue
            // gives false.
            return indexedProperty.FieldURI != DictionaryURIType.distributionlistMembersMember &&
                indexedProperty.FieldIndex.HasValue();
        }

        /// <summary>
        /// Parses a generic xml element into an PathToExtendedFieldType
        /// </summary>
        protected bool TryParse(out PathToExtendedFieldType extendedField)
        {
            // Attributes may appear in any order. A failed conversion returns false at once,
            // leaving extendedField partly filled.
            var attrCount = xmlReader.AttributeCount;
            extendedField = new PathToExtendedFieldType();

            for (int i = 0; i < attrCount; ++i)
            {
                xmlReader.MoveToAttribute(i);
                switch (xmlReader.Name.ToLowerInvariant())
                {
                    case "distinguishedpropertysetid":
                        {
                            DistinguishedPropertySetType output;
                            // Case-sensitive enum parse. An unknown set id rejects the whole path.
                            if (Enum.TryParse(xmlReader.Value, out output) == false)
                            {
                                return false;
                            }

                            extendedField.DistinguishedPropertySetId = output;
                            extendedField.DistinguishedPropertySetIdSpecified = true;
                            break;
                        }
                    case "propertyid":
                        {
                            int id = 0;
                            // Example: PropertyId="5" sets PropertyId to 5 and PropertyIdSpecified
                            // to true. PropertyId="abc" returns false.
                            if (int.TryParse(xmlReader.Value, out id) == false)
                            {
                                return false;
                            }

                            extendedField.PropertyId = id;
                            extendedField.PropertyIdSpecified = true;
                            break;
                        }
                    case "propertyname":
                        {
                            extendedField.PropertyName = xmlReader.Value;
                            break;
                        }
                    case "propertysetid":
                        {
                            extendedField.PropertySetId = xmlReader.Value;
                            break;
                        }
                    case "propertytag":
                        {
                            extendedField.PropertyTag = xmlReader.Value;
                            break;
                        }
                    case "propertytype":
                        {
                            // Unlike the other enum-backed field, PropertyType has no Specified
                            // flag set here.
                            MapiPropertyTypeType output;
                            if (Enum.TryParse(xmlReader.Value, out output) == false)
                            {
                                return false;
                            }

                            extendedField.PropertyType = output;
                            break;
                        }
                }
            }

            // True even when the element had no attributes, since no combination of attributes is
            // required.
            return true;
        }
        /// <summary>
        /// Parses a generic xml element into an PathToUnindexedFieldType
        /// </summary>
        protected bool TryParse(out PathToUnindexedFieldType unindexedProperty)
        {
            // null doubles as the failure signal. Without a FieldURI attribute, or when
            // GetUnindexedField returns null, the method returns false.
            unindexedProperty = null;
            var attrCount = xmlReader.AttributeCount;
            for (int i = 0; i < attrCount; ++i)
            {
                xmlReader.MoveToAttribute(i);
                switch (xmlReader.Name.ToLowerInvariant())
                {
                    case "fielduri":
                        {
                            unindexedProperty = GetUnindexedField(xmlReader.Value);
                            break;
                        }
                }
            }

            return unindexedProperty != null;
        }
    }
}
