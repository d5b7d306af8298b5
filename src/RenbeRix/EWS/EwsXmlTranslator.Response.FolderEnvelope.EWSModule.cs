/*
 * Serializes Exchange Web Services folder objects and item or folder ids as XML into a
 * caller-supplied XmlWriter, writes the opening SOAP envelope and header, and compares prefixed
 * node names. Each folder writer opens its element and writes the folder id. It then builds a
 * property list from the response shape, writes each listed property in list order, adds counts
 * and extended properties, and closes the element. The HTTP module applies only to requests whose
 * file name ends with exchange.asmx. Its authenticate step ends a request that has no Basic
 * Authorization header with a 401 "Access Denied", and its end step adds the Basic challenge
 * header to that exact 401.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Xml;
using EvbeDex;
using SmarterNotify;
using ZallaLio;
using EWS;

namespace RenbeRix.EWS
{
    public partial class EwsXmlTranslator
    {
        /// <summary>
        /// Namespace bound to the m prefix on the envelope; nothing else in this part writes
        /// elements into it.
        /// </summary>
        protected static string nsMessages = "http://schemas.microsoft.com/exchange/services/2006/messages";
        /// <summary>
        /// Namespace for every folder, id, count and header element written here; the envelope
        /// binds it to the t prefix.
        /// </summary>
        protected static string nsTypes = "http://schemas.microsoft.com/exchange/services/2006/types";
        /// <summary>
        /// In a .NET custom format, T and Z are copied literally, so the result always ends in Z
        /// whatever the DateTime's Kind; convert values to UTC before formatting with this pattern.
        /// </summary>
        protected static string dateAndTimeFormat = "yyyy-MM-ddTHH:mm:ssZ";
        /// <summary>
        /// CheckCharacters is off, so the writer emits characters that are invalid in XML instead
        /// of throwing; the XML declaration is kept and output is UTF-8.
        /// </summary>
        static XmlWriterSettings xmlWriterSettings = new XmlWriterSettings
                                                         {
                                                             OmitXmlDeclaration = false,
                                                             Encoding = System.Text.Encoding.UTF8,
                                                             CheckCharacters = false
                                                         };
        /// <summary>
        /// Same settings as above, except that no XML declaration is written.
        /// </summary>
        static XmlWriterSettings xmlWriterSettings_Async = new XmlWriterSettings
                                                         {
                                                             OmitXmlDeclaration = true,
                                                             Encoding = System.Text.Encoding.UTF8,
                                                             CheckCharacters = false
                                                         };

        /// <summary>
        /// Writes a generic Folder element; unlike the typed folder writers, its class text depends
        /// on the distinguished id and it also emits UnreadCount.
        /// </summary>
        protected void WriteResponse(XmlWriter xmlWriter, FolderType folder, FolderResponseShapeType folderShape)
        {
            string elementName = "Folder";
            string folderClass = "IPF.Note";
            // Example: a notes folder gets IPF.StickyNote; any other value, or a folder with no
            // distinguished id, keeps IPF.Note.
            if (folder.DistinguishedFolderId == DistinguishedFolderIdNameType.notes)
            {
                folderClass = "IPF.StickyNote";
            }

            xmlWriter.WriteStartElement(elementName, nsTypes);
            // FolderId is always the first child, written before any requested property; the id
            // writer reads folder.FolderId.Id, so the folder must carry an id.
            WriteResponse(xmlWriter, folder.FolderId);

            // Only unindexed field paths survive; indexed or extended paths in
            // AdditionalProperties are silently dropped, and a null list becomes empty.
            List<PathToUnindexedFieldType> additionalProperties = folderShape.AdditionalProperties == null ? new List<PathToUnindexedFieldType>() : folderShape.AdditionalProperties.Where(p => p is PathToUnindexedFieldType).Select(p => ((PathToUnindexedFieldType)p)).ToList();
            // For every base shape except IdOnly, class, display name and parent id are appended
            // when not already requested. Example: Default shape with [DisplayName] gives
            // [DisplayName, FolderClass, ParentFolderId], and elements come out in that order.
            if (folderShape.BaseShape != DefaultShapeNamesType.IdOnly)
            {
                if (!additionalProperties.Any(f => f.FieldURI == UnindexedFieldURIType.folderFolderClass))
                {
                    additionalProperties.Add(new PathToUnindexedFieldType() { FieldURI = UnindexedFieldURIType.folderFolderClass });
                }

                if (!additionalProperties.Any(f => f.FieldURI == UnindexedFieldURIType.folderDisplayName))
                {
                    additionalProperties.Add(new PathToUnindexedFieldType() { FieldURI = UnindexedFieldURIType.folderDisplayName });
                }

                if (!additionalProperties.Any(f => f.FieldURI == UnindexedFieldURIType.folderParentFolderId))
                {
                    additionalProperties.Add(new PathToUnindexedFieldType() { FieldURI = UnindexedFieldURIType.folderParentFolderId });
                }
            }

            // Output order follows the list, so requested fields precede the defaults; a field
            // requested twice is written twice, because defaults are only added when missing.
            foreach (PathToUnindexedFieldType path in additionalProperties)
            {
                switch (path.FieldURI)
                {
                    case UnindexedFieldURIType.folderParentFolderId:
                        // The parent id carries only its Id attribute, never ChangeKey, and is
                        // omitted entirely when the folder has no parent id.
                        if (folder.ParentFolderId != null)
                        {
                            xmlWriter.WriteStartElement("ParentFolderId", nsTypes);
                            xmlWriter.WriteAttributeString("Id", folder.ParentFolderId.Id);
                            xmlWriter.WriteEndElement();
                        }
                        break;
                    case UnindexedFieldURIType.folderFolderClass:
                        xmlWriter.WriteElementString("FolderClass", nsTypes, folderClass);
                        break;
                    case UnindexedFieldURIType.folderDisplayName:
                        xmlWriter.WriteElementString("DisplayName", nsTypes, folder.DisplayName);
                        break;
                    // This writer and the contacts writer emit only Delete, Modify and Read
                    // through ToIntString; the calendar writer emits six lowercased values
                    // instead.
                    case UnindexedFieldURIType.folderEffectiveRights:
                        xmlWriter.WriteStartElement("EffectiveRights", nsTypes);
                        xmlWriter.WriteElementString("Delete", nsTypes, folder.EffectiveRights.Delete.ToIntString());
                        xmlWriter.WriteElementString("Modify", nsTypes, folder.EffectiveRights.Modify.ToIntString());
                        xmlWriter.WriteElementString("Read", nsTypes, folder.EffectiveRights.Read.ToIntString());
                        xmlWriter.WriteEndElement();
                        break;
                    // Any other unindexed field produces no element.
                    default:
                        break;
                }
            }

            // Counts do not depend on the shape: each is written after the requested fields
            // whenever its Specified flag is set.
            if (folder.TotalCountSpecified)
            {
                xmlWriter.WriteElementString("TotalCount", nsTypes, folder.TotalCount.ToString());
            }

            if (folder.ChildFolderCountSpecified)
            {
                xmlWriter.WriteElementString("ChildFolderCount", nsTypes, folder.ChildFolderCount.ToString());
            }

            if (folder.UnreadCountSpecified)
            {
                xmlWriter.WriteElementString("UnreadCount", nsTypes, folder.UnreadCount.ToString());
            }

            // Extended properties always come last, each serialized by the ExtendedPropertyType
            // overload.
            if (folder.ExtendedProperty != null)
            {
                foreach (ExtendedPropertyType property in folder.ExtendedProperty)
                {
                    WriteResponse(xmlWriter, property);
                }
            }

            xmlWriter.WriteEndElement();
        }
        /// <summary>
        /// Same flow as the Folder writer, but the class is fixed to IPF.Appointment and no
        /// UnreadCount is written.
        /// </summary>
        protected void WriteResponse(XmlWriter xmlWriter, CalendarFolderType folder, FolderResponseShapeType folderShape)
        {
            xmlWriter.WriteStartElement("CalendarFolder", nsTypes);
            WriteResponse(xmlWriter, folder.FolderId);

            List<PathToUnindexedFieldType> additionalProperties = folderShape.AdditionalProperties == null ? new List<PathToUnindexedFieldType>() : folderShape.AdditionalProperties.Where(p => p is PathToUnindexedFieldType).Select(p => ((PathToUnindexedFieldType)p)).ToList();
            if (folderShape.BaseShape != DefaultShapeNamesType.IdOnly)
            {
                if (!additionalProperties.Any(f => f.FieldURI == UnindexedFieldURIType.folderFolderClass))
                {
                    additionalProperties.Add(new PathToUnindexedFieldType() { FieldURI = UnindexedFieldURIType.folderFolderClass });
                }

                if (!additionalProperties.Any(f => f.FieldURI == UnindexedFieldURIType.folderDisplayName))
                {
                    additionalProperties.Add(new PathToUnindexedFieldType() { FieldURI = UnindexedFieldURIType.folderDisplayName });
                }

                if (!additionalProperties.Any(f => f.FieldURI == UnindexedFieldURIType.folderParentFolderId))
                {
                    additionalProperties.Add(new PathToUnindexedFieldType() { FieldURI = UnindexedFieldURIType.folderParentFolderId });
                }
            }

            foreach (PathToUnindexedFieldType path in additionalProperties)
            {
                switch (path.FieldURI)
                {
                    case UnindexedFieldURIType.folderParentFolderId:
                        if (folder.ParentFolderId != null)
                        {
                            xmlWriter.WriteStartElement("ParentFolderId", nsTypes);
                            xmlWriter.WriteAttributeString("Id", folder.ParentFolderId.Id);
                            xmlWriter.WriteEndElement();
                        }
                        break;
                    case UnindexedFieldURIType.folderFolderClass:
                        xmlWriter.WriteElementString("FolderClass", nsTypes, "IPF.Appointment");
                        break;
                    case UnindexedFieldURIType.folderDisplayName:
                        xmlWriter.WriteElementString("DisplayName", nsTypes, folder.DisplayName);
                        break;
                    case UnindexedFieldURIType.folderEffectiveRights:
                        // Null rights produce no element. Each flag's ToString text is lowercased,
                        // so a bool True becomes true.
                        if (folder.EffectiveRights != null)
                        {
                            xmlWriter.WriteStartElement("EffectiveRights", nsTypes);
                            xmlWriter.WriteElementString("CreateAssociated", nsTypes, folder.EffectiveRights.CreateAssociated.ToString().ToLowerInvariant());
                            xmlWriter.WriteElementString("CreateContents", nsTypes, folder.EffectiveRights.CreateContents.ToString().ToLowerInvariant());
                            xmlWriter.WriteElementString("CreateHierarchy", nsTypes, folder.EffectiveRights.CreateHierarchy.ToString().ToLowerInvariant());
                            xmlWriter.WriteElementString("Delete", nsTypes, folder.EffectiveRights.Delete.ToString().ToLowerInvariant());
                            xmlWriter.WriteElementString("Modify", nsTypes, folder.EffectiveRights.Modify.ToString().ToLowerInvariant());
                            xmlWriter.WriteElementString("Read", nsTypes, folder.EffectiveRights.Read.ToString().ToLowerInvariant());
                            xmlWriter.WriteEndElement();
                        }
                        break;
                    default:
                        break;
                }
            }

            if (folder.TotalCountSpecified)
            {
                xmlWriter.WriteElementString("TotalCount", nsTypes, folder.TotalCount.ToString());
            }

            if (folder.ChildFolderCountSpecified)
            {
                xmlWriter.WriteElementString("ChildFolderCount", nsTypes, folder.ChildFolderCount.ToString());
            }

            if (folder.ExtendedProperty != null)
            {
                foreach (ExtendedPropertyType property in folder.ExtendedProperty)
                {
                    WriteResponse(xmlWriter, property);
                }
            }

            xmlWriter.WriteEndElement();
        }
        /// <summary>
        /// Same flow with a fixed IPF.Contact class; rights are written like the Folder writer's,
        /// as three ToIntString values.
        /// </summary>
        protected void WriteResponse(XmlWriter xmlWriter, ContactsFolderType folder, FolderResponseShapeType folderShape)
        {
            xmlWriter.WriteStartElement("ContactsFolder", nsTypes);
            WriteResponse(xmlWriter, folder.FolderId);

            List<PathToUnindexedFieldType> additionalProperties = folderShape.AdditionalProperties == null ? new List<PathToUnindexedFieldType>() : folderShape.AdditionalProperties.Where(p => p is PathToUnindexedFieldType).Select(p => ((PathToUnindexedFieldType)p)).ToList();
            if (folderShape.BaseShape != DefaultShapeNamesType.IdOnly)
            {
                if (!additionalProperties.Any(f => f.FieldURI == UnindexedFieldURIType.folderFolderClass))
                {
                    additionalProperties.Add(new PathToUnindexedFieldType() { FieldURI = UnindexedFieldURIType.folderFolderClass });
                }

                if (!additionalProperties.Any(f => f.FieldURI == UnindexedFieldURIType.folderDisplayName))
                {
                    additionalProperties.Add(new PathToUnindexedFieldType() { FieldURI = UnindexedFieldURIType.folderDisplayName });
                }

                if (!additionalProperties.Any(f => f.FieldURI == UnindexedFieldURIType.folderParentFolderId))
                {
                    additionalProperties.Add(new PathToUnindexedFieldType() { FieldURI = UnindexedFieldURIType.folderParentFolderId });
                }
            }

            foreach (PathToUnindexedFieldType path in additionalProperties)
            {
                switch (path.FieldURI)
                {
                    case UnindexedFieldURIType.folderParentFolderId:
                        if (folder.ParentFolderId != null)
                        {
                            xmlWriter.WriteStartElement("ParentFolderId", nsTypes);
                            xmlWriter.WriteAttributeString("Id", folder.ParentFolderId.Id);
                            xmlWriter.WriteEndElement();
                        }
                        break;
                    case UnindexedFieldURIType.folderFolderClass:
                        xmlWriter.WriteElementString("FolderClass", nsTypes, "IPF.Contact");
                        break;
                    case UnindexedFieldURIType.folderDisplayName:
                        xmlWriter.WriteElementString("DisplayName", nsTypes, folder.DisplayName);
                        break;
                    case UnindexedFieldURIType.folderEffectiveRights:
                        xmlWriter.WriteStartElement("EffectiveRights", nsTypes);
                        xmlWriter.WriteElementString("Delete", nsTypes, folder.EffectiveRights.Delete.ToIntString());
                        xmlWriter.WriteElementString("Modify", nsTypes, folder.EffectiveRights.Modify.ToIntString());
                        xmlWriter.WriteElementString("Read", nsTypes, folder.EffectiveRights.Read.ToIntString());
                        xmlWriter.WriteEndElement();
                        break;
                    default:
                        break;
                }
            }

            if (folder.TotalCountSpecified)
            {
                xmlWriter.WriteElementString("TotalCount", nsTypes, folder.TotalCount.ToString());
            }

            if (folder.ChildFolderCountSpecified)
            {
                xmlWriter.WriteElementString("ChildFolderCount", nsTypes, folder.ChildFolderCount.ToString());
            }

            if (folder.ExtendedProperty != null)
            {
                foreach (ExtendedPropertyType property in folder.ExtendedProperty)
                {
                    WriteResponse(xmlWriter, property);
                }
            }

            xmlWriter.WriteEndElement();
        }
        /// <summary>
        /// Same flow with a fixed IPF.Task class; there is no EffectiveRights case, so a request
        /// for rights produces nothing.
        /// </summary>
        protected void WriteResponse(XmlWriter xmlWriter, TasksFolderType folder, FolderResponseShapeType folderShape)
        {
            xmlWriter.WriteStartElement("TasksFolder", nsTypes);
            WriteResponse(xmlWriter, folder.FolderId);

            List<PathToUnindexedFieldType> additionalProperties = folderShape.AdditionalProperties == null ? new List<PathToUnindexedFieldType>() : folderShape.AdditionalProperties.Where(p => p is PathToUnindexedFieldType).Select(p => ((PathToUnindexedFieldType)p)).ToList();
            if (folderShape.BaseShape != DefaultShapeNamesType.IdOnly)
            {
                if (!additionalProperties.Any(f => f.FieldURI == UnindexedFieldURIType.folderFolderClass))
                {
                    additionalProperties.Add(new PathToUnindexedFieldType() { FieldURI = UnindexedFieldURIType.folderFolderClass });
                }

                if (!additionalProperties.Any(f => f.FieldURI == UnindexedFieldURIType.folderDisplayName))
                {
                    additionalProperties.Add(new PathToUnindexedFieldType() { FieldURI = UnindexedFieldURIType.folderDisplayName });
                }

                if (!additionalProperties.Any(f => f.FieldURI == UnindexedFieldURIType.folderParentFolderId))
                {
                    additionalProperties.Add(new PathToUnindexedFieldType() { FieldURI = UnindexedFieldURIType.folderParentFolderId });
                }
            }

            foreach (PathToUnindexedFieldType path in additionalProperties)
            {
                switch (path.FieldURI)
                {
                    case UnindexedFieldURIType.folderParentFolderId:
                        if (folder.ParentFolderId != null)
                        {
                            xmlWriter.WriteStartElement("ParentFolderId", nsTypes);
                            xmlWriter.WriteAttributeString("Id", folder.ParentFolderId.Id);
                            xmlWriter.WriteEndElement();
                        }
                        break;
                    case UnindexedFieldURIType.folderFolderClass:
                        xmlWriter.WriteElementString("FolderClass", nsTypes, "IPF.Task");
                        break;
                    case UnindexedFieldURIType.folderDisplayName:
                        xmlWriter.WriteElementString("DisplayName", nsTypes, folder.DisplayName);
                        break;
                    default:
                        break;
                }
            }

            if (folder.TotalCountSpecified)
            {
                xmlWriter.WriteElementString("TotalCount", nsTypes, folder.TotalCount.ToString());
            }

            if (folder.ChildFolderCountSpecified)
            {
                xmlWriter.WriteElementString("ChildFolderCount", nsTypes, folder.ChildFolderCount.ToString());
            }

            if (folder.ExtendedProperty != null)
            {
                foreach (ExtendedPropertyType property in folder.ExtendedProperty)
                {
                    WriteResponse(xmlWriter, property);
                }
            }

            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Uses FolderId as the element name.
        /// </summary>
        protected void WriteResponse(XmlWriter xmlWriter, FolderIdType folderId)
        {
            WriteResponse(xmlWriter, folderId, "FolderId");
        }
        /// <summary>
        /// Only reorders the arguments and forwards to the overload that takes the element name
        /// first.
        /// </summary>
        protected void WriteResponse(XmlWriter xmlWriter, FolderIdType folderId, string elementName)
        {
            WriteResponse(xmlWriter, elementName, folderId);
        }
        /// <summary>
        /// Id is always written; ChangeKey is added only when HasValue reports a value, so callers
        /// can pass ids without one.
        /// </summary>
        protected void WriteResponse(XmlWriter xmlWriter, string nodeName, FolderIdType folderId)
        {
            xmlWriter.WriteStartElement(nodeName, nsTypes);
            xmlWriter.WriteAttributeString("Id", folderId.Id);
            if (folderId.ChangeKey.HasValue())
            {
                xmlWriter.WriteAttributeString("ChangeKey", folderId.ChangeKey);
            }
            xmlWriter.WriteEndElement();
        }
        /// <summary>
        /// Uses ItemId as the element name.
        /// </summary>
        protected void WriteResponse(XmlWriter xmlWriter, ItemIdType itemId)
        {
            WriteResponse(xmlWriter, "ItemId", itemId);
        }
        /// <summary>
        /// Same attribute rules as the folder id writer: Id always, ChangeKey only when it has a
        /// value.
        /// </summary>
        protected void WriteResponse(XmlWriter xmlWriter, string nodeName, ItemIdType itemId)
        {
            xmlWriter.WriteStartElement(nodeName, nsTypes);
            xmlWriter.WriteAttributeString("Id", itemId.Id);
            if (itemId.ChangeKey.HasValue())
            {
                xmlWriter.WriteAttributeString("ChangeKey", itemId.ChangeKey);
            }
            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Leaves the Envelope element open; the caller writes the header and body and then closes
        /// it. The prefix declarations here are what the later prefixed elements resolve against.
        /// </summary>
        void WriteEnvelopeStart(XmlWriter xmlWriter)
        {
            xmlWriter.WriteStartElement("soap", "Envelope", "http://schemas.xmlsoap.org/soap/envelope/");
            // This declaration repeats the element's own namespace under the same prefix, so the
            // writer accepts it without conflict.
            xmlWriter.WriteAttributeString("xmlns", "soap", null, "http://schemas.xmlsoap.org/soap/envelope/");
            xmlWriter.WriteAttributeString("xmlns", "t", null, nsTypes);
            xmlWriter.WriteAttributeString("xmlns", "m", null, nsMessages);
            xmlWriter.WriteAttributeString("xmlns", "xsi", null, "http://www.w3.org/2001/XMLSchema-instance");
            xmlWriter.WriteAttributeString("xmlns", "xsd", null, "http://www.w3.org/2001/XMLSchema");
        }
        /// <summary>
        /// Must run after WriteEnvelopeStart: the soap and t elements pass a null namespace, which
        /// the writer resolves from those prefixes declared on the envelope.
        /// </summary>
        void WriteHeader(XmlWriter xmlWriter)
        {
            xmlWriter.WriteStartElement("soap", "Header", null);

            // These version attributes are fixed constants and do not come from any request or
            // state.
            xmlWriter.WriteStartElement("t", "ServerVersionInfo", null);
            xmlWriter.WriteAttributeString("MajorVersion", "14");
            xmlWriter.WriteAttributeString("MinorVersion", "2");
            xmlWriter.WriteAttributeString("MajorBuildNumber", "390");
            xmlWriter.WriteAttributeString("MinorBuildNumber", "3");
            xmlWriter.WriteAttributeString("Version", "Exchange2010_SP2");
            xmlWriter.WriteEndElement();

            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Returns the part after the last colon. Examples: t:FolderId gives FolderId, a:b:c gives
        /// c, t: gives an empty string, and a name with no colon is returned unchanged.
        /// </summary>
        public static string GetNodeName(string nodeNameRaw)
        {
            var idx = nodeNameRaw.LastIndexOf(':');
            if (idx != -1)
            {
                return nodeNameRaw.Substring(idx + 1);
            }
            return nodeNameRaw;
        }
        /// <summary>
        /// The prefix is stripped only from nodeNameRaw; compareName is used as given, so it should
        /// be passed without a prefix.
        /// </summary>
        public static bool EqualsNodeName(string nodeNameRaw, string compareName)
        {
            var trimmedNodeName = GetNodeName(nodeNameRaw);
            return compareName.EqualsInvariant(trimmedNodeName);
        }
    }
    /// <summary>
    /// An HTTP module that adds the Basic authentication gate and its challenge for the
    /// exchange.asmx endpoint. Init wires three pipeline events; the begin-request handler is
    /// empty.
    /// </summary>
    public class EWSModule : IHttpModule
    {
        public void Init(HttpApplication context)
        {
            context.BeginRequest += new EventHandler(context_BeginRequest);
            context.EndRequest += new EventHandler(context_EndRequest);
            context.AuthenticateRequest += new EventHandler(context_AuthenticateRequest);
        }

        public void Dispose()
        {
           
        }

        void context_BeginRequest(Object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Requests for any other file pass through untouched. For exchange.asmx, this step checks
        /// only that an Authorization header exists and starts with Basic.
        /// </summary>
        void context_AuthenticateRequest(Object sender, EventArgs e)
        {
            HttpApplication app = (HttpApplication)sender;

            if (!System.Web.VirtualPathUtility.GetFileName(app.Context.Request.FilePath).EndsWithInvariant("exchange.asmx"))
            {
                return;
            }

            string srv_Authorization = HttpContext.Current.Request.Headers["Authorization"];
            if (string.IsNullOrEmpty(srv_Authorization) || !srv_Authorization.StartsWith("Basic"))
            {
                app.Response.StatusCode = 401;
                app.Response.StatusDescription = "Access Denied";
                app.Response.Write("401 Access Denied");
                // CompleteRequest skips the remaining pipeline steps but still raises EndRequest,
                // so context_EndRequest can add the challenge header to this response.
                app.CompleteRequest();
            }
        }

        void context_EndRequest(Object sender, EventArgs e)
        {
            HttpContext context = ((HttpApplication)sender).Context;

            if (!System.Web.VirtualPathUtility.GetFileName(context.Request.FilePath).EndsWithInvariant("exchange.asmx"))
            {
                return;
            }

            // The challenge is added only when both the 401 code and the Access Denied description
            // match, as set in context_AuthenticateRequest. A 401 with another description gets no
            // header, and an existing WWW-Authenticate header is left as is.
            if(context.Response.StatusCode == 401 && context.Response.StatusDescription == "Access Denied" && context.Response.Headers["WWW-Authenticate"] == null)
            {
                context.Response.AppendHeader("WWW-Authenticate", "Basic realm=\"ExchangeWebServices\"");
            }
        }
    }
}
