/*
 * Handles SyncFolderHierarchy. It reads the request from xmlReader into a SyncFolderHierarchyType,
 * passes it to EwsFolderFunctions.DoSyncFolderHierarchy, and writes the returned folder changes as
 * XML. The parsed request is kept after processing because each created or updated folder is
 * written with its FolderShape, so TryParse must have run before WriteResponse. Changes are
 * written by pairing Changes.Items with Changes.ItemsElementName by index; the name array says
 * whether each item is a Create, Update or Delete.
 */
using System;
using System.IO;
using System.Xml;
using EWS;

namespace RenbeRix.EWS.EwsXmlHandling
{
	/// <summary>
	/// Xml Translator for the SyncFolderHierarchy function
	/// </summary>
	public class SyncFolderHierarchyXmlTranslator : EwsXmlTranslator
	{
		/// <summary>
		/// The internal operation
		/// </summary>
		private SyncFolderHierarchyType _syncFolderHierarchyRequest;

		/// <summary>
		/// The internal response
		/// </summary>
		private SyncFolderHierarchyResponseType _syncFolderHierarchyResponse;

		/// <summary>
		/// Creates a new Ews Xml Translator
		/// </summary>
		/// <param name="xmlReader">The xml reader to process</param>
		/// <param name="header">The current headers for processing</param>
		public SyncFolderHierarchyXmlTranslator(XmlTextReader xmlReader, EwsHeader header) : base(xmlReader, header)
		{
			FunctionName = "SyncFolderHierarchy";
		}

		/// <summary>
		/// Processes the request
		/// </summary>
		/// <returns></returns>
		public override bool ProcessRequest()
		{
			// When parsing fails, the sync call is skipped and the response field stays unset
			// until WriteGenericErrorResponse builds one.
			if (!TryParse())
				return false;

			_syncFolderHierarchyResponse = EwsFolderFunctions.DoSyncFolderHierarchy(_syncFolderHierarchyRequest);

			return true;
		}

		/// <summary>
		/// Parses an XmlTextReader into a SyncFolderHierarchy operation
		/// </summary>
		/// <returns></returns>
		private bool TryParse()
		{
			// Holds the name of the last opened non-empty element, which the Text branch uses to
			// tell what a text node belongs to.
			string element = "";

			// Initialize operation
			_syncFolderHierarchyRequest = new SyncFolderHierarchyType();

			// Reads until the closing SyncFolderHierarchy tag or the end of input, and returns
			// true in both cases.
			while (xmlReader.Read())
			{
				if ((xmlReader.NodeType == XmlNodeType.EndElement) && EqualsNodeName(xmlReader.Name, "syncfolderhierarchy"))
					break;
				// A self-closing FolderShape or SyncFolderId is passed over, so the matching
				// request field stays null.
				if ((xmlReader.NodeType == XmlNodeType.Element) && (!xmlReader.IsEmptyElement))
				{
					element = GetNodeName(xmlReader.Name);
					switch (element.ToLowerInvariant())
					{
						case "foldershape":
							FolderResponseShapeType folderResponseShape;
							if (!TryParse(out folderResponseShape))
								return false;
							_syncFolderHierarchyRequest.FolderShape = folderResponseShape;
							break;
						case "syncfolderid":
							TargetFolderIdType targetFolder;
							// The folder id parser is given the lower-cased element name as its
							// second argument, alongside the out value.
							if (!TryParse(out targetFolder, "syncfolderid"))
								return false;
							_syncFolderHierarchyRequest.SyncFolderId = targetFolder;
							break;
						default:
							break;
					}
				}
				// For a SyncState element holding abc, element is SyncState when the text abc is
				// read. A self-closing SyncState produces no text node and leaves SyncState unset.
				if (xmlReader.NodeType == XmlNodeType.Text)
				{
					switch (element.ToLowerInvariant())
					{
						case "syncstate":
							_syncFolderHierarchyRequest.SyncState = xmlReader.Value;
							break;
						default:
							break;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Writes a generaic error response
		/// </summary>
		/// <param name="xmlWriter"></param>
		public override void WriteGenericErrorResponse(XmlWriter xmlWriter)
		{
			// Replaces any response with a single Error message carrying ErrorInvalidRequest.
			// Because both Specified flags are true, the writer emits ResponseCode and
			// DescriptiveLinkKey after MessageText.
			_syncFolderHierarchyResponse = new SyncFolderHierarchyResponseType()
			{
				ResponseMessages = new ArrayOfResponseMessagesType
				{
					Items = new ResponseMessageType[]
					{
						new SyncFolderHierarchyResponseMessageType()
						{
							ResponseClass = ResponseClassType.Error,
							ResponseCode = ResponseCodeType.ErrorInvalidRequest,
							MessageText = "The request could not be processed.",
							DescriptiveLinkKeySpecified = true,
							ResponseCodeSpecified = true
						}
					},
					ItemsElementName = new ItemsChoiceType4[]
					{
						ItemsChoiceType4.SyncFolderHierarchyResponseMessage
					}
				}
			};

			WriteResponse(xmlWriter);
		}

		/// <summary>
		/// Writes the response
		/// </summary>
		/// <param name="xmlWriter"></param>
		/// <param name="ms"></param>
		public override void WriteResponse(XmlWriter xmlWriter, MemoryStream ms = null)
		{
			// Write response
			xmlWriter.WriteStartElement("SyncFolderHierarchyResponse", nsMessages);

			xmlWriter.WriteStartElement("ResponseMessages", nsMessages);
			// Each item is cast to SyncFolderHierarchyResponseMessageType by the foreach, so any
			// other message type would throw InvalidCastException.
			foreach (SyncFolderHierarchyResponseMessageType hierarchyResponse in this._syncFolderHierarchyResponse.ResponseMessages.Items)
				WriteResponse(xmlWriter, hierarchyResponse);
			xmlWriter.WriteEndElement();

			xmlWriter.WriteEndElement();
		}

		private void WriteResponse(XmlWriter xmlWriter, SyncFolderHierarchyResponseMessageType hierarchyResponse)
		{
			xmlWriter.WriteStartElement("SyncFolderHierarchyResponseMessage", nsMessages);
			xmlWriter.WriteAttributeString("ResponseClass", hierarchyResponse.ResponseClass.ToString());
			// Only NoError takes the success branch, whatever ResponseClass says. Every other code
			// writes the error elements and an empty Changes.
			if (hierarchyResponse.ResponseCode == ResponseCodeType.NoError)
			{
				xmlWriter.WriteElementString("ResponseCode", nsMessages, hierarchyResponse.ResponseCode.ToString());
				xmlWriter.WriteElementString("SyncState", nsMessages, hierarchyResponse.SyncState);
				// bool.ToString gives True or False, and lower-casing turns that into the
				// true/false form used in XML.
				xmlWriter.WriteElementString("IncludesLastFolderInRange", nsMessages, hierarchyResponse.IncludesLastFolderInRange.ToString().ToLowerInvariant());
				xmlWriter.WriteStartElement("Changes", nsMessages);
				// When the two arrays differ in length, Changes is written empty because the items
				// cannot be paired with their names. With three items and two names, nothing
				// appears inside Changes.
				if (hierarchyResponse.Changes.Items.Length == hierarchyResponse.Changes.ItemsElementName.Length)
				{
					for (int x = 0; x < hierarchyResponse.Changes.Items.Length; x++)
					{
						// Each change is wrapped in a Create, Update or Delete element in the
						// types namespace. Any other name is skipped and writes nothing.
						switch (hierarchyResponse.Changes.ItemsElementName[x])
						{
							case ItemsChoiceType1.Create:
								xmlWriter.WriteStartElement("Create", nsTypes);
								WriteResponse(xmlWriter, (SyncFolderHierarchyCreateOrUpdateType)hierarchyResponse.Changes.Items[x]);
								xmlWriter.WriteEndElement();
								break;
							case ItemsChoiceType1.Update:
								xmlWriter.WriteStartElement("Update", nsTypes);
								WriteResponse(xmlWriter, (SyncFolderHierarchyCreateOrUpdateType)hierarchyResponse.Changes.Items[x]);
								xmlWriter.WriteEndElement();
								break;
							case ItemsChoiceType1.Delete:
								xmlWriter.WriteStartElement("Delete", nsTypes);
								WriteResponse(xmlWriter, (SyncFolderHierarchyDeleteType)hierarchyResponse.Changes.Items[x]);
								xmlWriter.WriteEndElement();
								break;
						}
					}
				}
				xmlWriter.WriteEndElement();
			}
			else
			{
				xmlWriter.WriteElementString("MessageText", nsMessages, hierarchyResponse.MessageText.HasValue() ? hierarchyResponse.MessageText : "Unknown Error");
				if (hierarchyResponse.ResponseCodeSpecified)
					xmlWriter.WriteElementString("ResponseCode", nsMessages, hierarchyResponse.ResponseCode.ToString());
				if (hierarchyResponse.DescriptiveLinkKeySpecified)
					xmlWriter.WriteElementString("DescriptiveLinkKey", nsMessages, hierarchyResponse.DescriptiveLinkKey.ToString());
				// The error branch still writes an empty Changes element, so both branches produce
				// the same outer shape.
				xmlWriter.WriteStartElement("Changes", nsMessages);
				xmlWriter.WriteEndElement();
			}
			xmlWriter.WriteEndElement();
		}

		private void WriteResponse(XmlWriter xmlWriter, SyncFolderHierarchyCreateOrUpdateType createOrUpdateChange)
		{
			// The folder is written with the FolderShape from the parsed request, which is why
			// this writer needs _syncFolderHierarchyRequest to be set.
			BaseFolderType folder = createOrUpdateChange.Item;
			WriteResponse(xmlWriter, folder, _syncFolderHierarchyRequest.FolderShape);
		}

		private void WriteResponse(XmlWriter xmlWriter, SyncFolderHierarchyDeleteType deleteChange)
		{
			// A deleted folder is reported by its id only, as a FolderId element in the Delete.
			WriteResponse(xmlWriter, deleteChange.FolderId);
		}
	}
}
