/*
 * Handles the Subscribe operation. It reads the request body from the shared xmlReader into a
 * SubscribeType, passes that to EwsFolderFunctions.DoSubscribe, and serialises the returned
 * SubscribeResponseType back to XML. ProcessRequest must run before WriteResponse, because the
 * writer walks _subscribeResponse, and only DoSubscribe or WriteGenericErrorResponse fills it.
 * Parsing is a single forward walk: the top-level TryParse finds a pull, push or streaming request
 * element and hands the reader to the matching overload, which reads up to that element's end tag
 * and then returns. If any nested parser returns false, the whole request is abandoned.
 */
using System;
using System.IO;
using System.Xml;
using EWS;

namespace RenbeRix.EWS.EwsXmlHandling
{
	/// <summary>
	/// Xml Translator for the Subscribe function
	/// </summary>
	public class SubscribeXmlTranslator : EwsXmlTranslator
	{
		/// <summary>
		/// The internal operation
		/// </summary>
		private SubscribeType _subscribeRequest;

		/// <summary>
		/// The internal response
		/// </summary>
		private SubscribeResponseType _subscribeResponse;

		/// <summary>
		/// Creates a new Ews Xml Translator
		/// </summary>
		/// <param name="xmlReader">The xml reader to process</param>
		/// <param name="header">The current headers for processing</param>
		public SubscribeXmlTranslator(XmlTextReader xmlReader, EwsHeader header) : base(xmlReader, header)
		{
			FunctionName = "Subscribe";
		}

		/// <summary>
		/// Processes the request
		/// </summary>
		/// <returns></returns>
		public override bool ProcessRequest()
		{
			// A failed parse returns false before DoSubscribe runs, so _subscribeResponse stays
			// unset on that path until WriteGenericErrorResponse fills it.
			if (!TryParse())
				return false;

			_subscribeResponse = EwsFolderFunctions.DoSubscribe(_subscribeRequest);

			return true;
		}

		/// <summary>
		/// Parses an XmlTextReader into a Subscribe operation
		/// </summary>
		/// <returns></returns>
		private bool TryParse()
		{
			// Holds the name of the most recently opened non-empty element.
			string element = "";

			// Initialize operation
			_subscribeRequest = new SubscribeType();

			// Reads forward until the closing Subscribe tag. If the input ends without that tag,
			// the loop simply stops and whatever was parsed is kept, with a true result.
			while (xmlReader.Read())
			{
				if ((xmlReader.NodeType == XmlNodeType.EndElement) && EqualsNodeName(xmlReader.Name, "subscribe"))
					break;
				// Self-closing elements such as an empty PullSubscriptionRequest are passed over,
				// so they never set Item.
				if ((xmlReader.NodeType == XmlNodeType.Element) && (!xmlReader.IsEmptyElement))
				{
					element = GetNodeName(xmlReader.Name);
					// Names are lower-cased so matching ignores case. The reader is still on the
					// opening tag when it is handed to the overload for that request kind.
					switch (element.ToLowerInvariant())
					{
						case "pullsubscriptionrequest":
							PullSubscriptionRequestType pullSubscriptionRequest;
							if (!TryParse(out pullSubscriptionRequest))
								return false;
							// Item holds whichever request kind was parsed. If several appear,
							// each assignment overwrites the last, so the final one wins.
							_subscribeRequest.Item = pullSubscriptionRequest;
							break;
						case "pushsubscriptionrequest":
							PushSubscriptionRequestType pushSubscriptionRequest;
							if (!TryParse(out pushSubscriptionRequest))
								return false;
							_subscribeRequest.Item = pushSubscriptionRequest;
							break;
						case "streamingsubscriptionrequest":
							StreamingSubscriptionRequestType streamingSubscriptionRequest;
							if (!TryParse(out streamingSubscriptionRequest))
								return false;
							_subscribeRequest.Item = streamingSubscriptionRequest;
							break;
						// Unknown elements are ignored, but their child nodes are still visited by
						// this loop, one at a time.
						default:
							break;
					}
					continue;
				}
			}
			return true;
		}

		/// <summary>
		/// Parses an XmlTextReader into an StreamingSubscriptionRequestType
		/// </summary>
		/// <returns></returns>
		protected bool TryParse(out StreamingSubscriptionRequestType streamingSubscriptionRequest)
		{
			// The reader arrives on the StreamingSubscriptionRequest start tag, so its attributes
			// can be read here before Read moves past the element.
			streamingSubscriptionRequest = new StreamingSubscriptionRequestType();
			string element = "";

			// Attributes
			for (int x = 0; x < xmlReader.AttributeCount; x++)
			{
				xmlReader.MoveToAttribute(x);
				switch (xmlReader.Name.ToLowerInvariant())
				{
					case "subscribetoallfolders":
						bool subscribeToAllFolders = false;
						// bool.TryParse accepts only true or false, ignoring case. A value such as
						// 1 leaves both SubscribeToAllFolders and its Specified flag untouched.
						if (bool.TryParse(xmlReader.Value, out subscribeToAllFolders))
						{
							streamingSubscriptionRequest.SubscribeToAllFolders = subscribeToAllFolders;
							// The Specified flag records that the attribute was present, so an
							// explicit false can be told apart from an absent attribute.
							streamingSubscriptionRequest.SubscribeToAllFoldersSpecified = true;
						}
						break;
				}
			}

			// Consumes child nodes up to this element's end tag and leaves the reader there for
			// the caller's loop to continue from.
			while (xmlReader.Read())
			{
				if ((xmlReader.NodeType == XmlNodeType.EndElement) && EqualsNodeName(xmlReader.Name, "streamingsubscriptionrequest"))
					break;
				// Only FolderIds and EventTypes are read here. Text nodes and other children pass
				// through without effect.
				if ((xmlReader.NodeType == XmlNodeType.Element) && (!xmlReader.IsEmptyElement))
				{
					element = GetNodeName(xmlReader.Name);
					switch (element.ToLowerInvariant())
					{
						case "folderids":
							BaseFolderIdType[] folderIds;
							if (!TryParse(out folderIds))
								return false;
							streamingSubscriptionRequest.FolderIds = folderIds;
							break;
						case "eventtypes":
							NotificationEventTypeType[] eventTypes;
							if (!TryParse(out eventTypes))
								return false;
							streamingSubscriptionRequest.EventTypes = eventTypes;
							break;
					}
					continue;
				}
			}
			return true;
		}

		/// <summary>
		/// Parses an XmlTextReader into an PushSubscriptionRequestType
		/// </summary>
		/// <returns></returns>
		protected bool TryParse(out PushSubscriptionRequestType pushSubscriptionRequest)
		{
			// Reads attributes first, as the streaming parser does, then walks the children, where
			// text values are matched by the name of the element they sit in.
			pushSubscriptionRequest = new PushSubscriptionRequestType();
			string element = "";

			// Attributes
			for (int x = 0; x < xmlReader.AttributeCount; x++)
			{
				xmlReader.MoveToAttribute(x);
				switch (xmlReader.Name.ToLowerInvariant())
				{
					case "subscribetoallfolders":
						bool subscribeToAllFolders = false;
						if (bool.TryParse(xmlReader.Value, out subscribeToAllFolders))
						{
							pushSubscriptionRequest.SubscribeToAllFolders = subscribeToAllFolders;
							pushSubscriptionRequest.SubscribeToAllFoldersSpecified = true;
						}
						break;
				}
			}

			element = "";
			while (xmlReader.Read())
			{
				if ((xmlReader.NodeType == XmlNodeType.EndElement) && EqualsNodeName(xmlReader.Name, "pushsubscriptionrequest"))
					break;
				if ((xmlReader.NodeType == XmlNodeType.Element) && (!xmlReader.IsEmptyElement))
				{
					// element keeps the last opened name, and the Text branch below files text
					// under it. For a Url element holding x, element is Url when the text node
					// arrives, so URL becomes x.
					element = GetNodeName(xmlReader.Name);
					switch (element.ToLowerInvariant())
					{
						case "folderids":
							BaseFolderIdType[] folderIds;
							if (!TryParse(out folderIds))
								return false;
							pushSubscriptionRequest.FolderIds = folderIds;
							break;
						case "eventtypes":
							NotificationEventTypeType[] eventTypes;
							if (!TryParse(out eventTypes))
								return false;
							pushSubscriptionRequest.EventTypes = eventTypes;
							break;
						default:
							break;
					}
					continue;
				}
				// Text is matched against the most recently opened element. An empty element such
				// as a self-closing Watermark yields no text node, so its field stays unset.
				if (xmlReader.NodeType == XmlNodeType.Text)
				{
					switch (element.ToLowerInvariant())
					{
						case "callerdata":
							pushSubscriptionRequest.CallerData = xmlReader.Value;
							break;
						case "statusfrequency":
							int statusFrequency = 60;
							// A non-numeric value such as abc leaves StatusFrequency unassigned,
							// and reading continues with the next node instead of failing the
							// request.
							if (!int.TryParse(xmlReader.Value, out statusFrequency))
								continue;
							pushSubscriptionRequest.StatusFrequency = statusFrequency;
							break;
						case "url":
							pushSubscriptionRequest.URL = xmlReader.Value;
							break;
						case "watermark":
							pushSubscriptionRequest.Watermark = xmlReader.Value;
							break;
						default:
							break;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Parses an XmlTextReader into an PullSubscriptionRequestType
		/// </summary>
		/// <returns></returns>
		protected bool TryParse(out PullSubscriptionRequestType pullSubscriptionRequest)
		{
			// Unlike the push and streaming parsers, this one reads no attributes, so a
			// SubscribeToAllFolders attribute on this element is ignored.
			pullSubscriptionRequest = new PullSubscriptionRequestType();
			string element = "";

			while (xmlReader.Read())
			{
				if ((xmlReader.NodeType == XmlNodeType.EndElement) && EqualsNodeName(xmlReader.Name, "pullsubscriptionrequest"))
					break;
				if ((xmlReader.NodeType == XmlNodeType.Element) && (!xmlReader.IsEmptyElement))
				{
					element = GetNodeName(xmlReader.Name);
					switch (element.ToLowerInvariant())
					{
						case "folderids":
							BaseFolderIdType[] folderIds;
							if (!TryParse(out folderIds))
								return false;
							pullSubscriptionRequest.FolderIds = folderIds;
							break;
						case "eventtypes":
							NotificationEventTypeType[] eventTypes;
							if (!TryParse(out eventTypes))
								return false;
							pullSubscriptionRequest.EventTypes = eventTypes;
							break;
						default:
							break;
					}
					continue;
				}
				// The same last-element rule applies: for a Timeout element holding 30, element is
				// Timeout when the text 30 is read.
				if (xmlReader.NodeType == XmlNodeType.Text)
				{
					switch (element.ToLowerInvariant())
					{
						case "timeout":
							int timeout = 60;
							// An unparsable Timeout is skipped without failing the request,
							// leaving the field unassigned.
							if (!int.TryParse(xmlReader.Value, out timeout))
								continue;
							pullSubscriptionRequest.Timeout = timeout;
							break;
						case "watermark":
							pullSubscriptionRequest.Watermark = xmlReader.Value;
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
			// Replaces any earlier response with a single Error message carrying
			// ErrorInvalidRequest, so WriteResponse always has one message to walk. Both Specified
			// flags are true, so the error branch writes ResponseCode and DescriptiveLinkKey after
			// MessageText.
			this._subscribeResponse = new SubscribeResponseType()
			{
				ResponseMessages = new ArrayOfResponseMessagesType
				{
					Items = new ResponseMessageType[]
					{
						new SubscribeResponseMessageType()
						{
							ResponseClass = ResponseClassType.Error,
							ResponseCode = ResponseCodeType.ErrorInvalidRequest,
							MessageText = "The request could not be processed.",
							DescriptiveLinkKeySpecified = true,
							ResponseCodeSpecified = true
						}
					},
					ItemsElementName = new ItemsChoiceType4[] { ItemsChoiceType4.SubscribeResponseMessage }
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
			xmlWriter.WriteStartElement("SubscribeResponse", nsMessages);

			xmlWriter.WriteStartElement("ResponseMessages", nsMessages);
			// The foreach casts each item to SubscribeResponseMessageType, so a message of any
			// other type would throw InvalidCastException.
			foreach (SubscribeResponseMessageType subscribeResponse in this._subscribeResponse.ResponseMessages.Items)
				WriteResponse(xmlWriter, subscribeResponse);
			xmlWriter.WriteEndElement();

			xmlWriter.WriteEndElement();
		}

		private static void WriteResponse(XmlWriter xmlWriter, SubscribeResponseMessageType subscribeResponse)
		{
			xmlWriter.WriteStartElement("SubscribeResponseMessage", nsMessages);
			xmlWriter.WriteAttributeString("ResponseClass", subscribeResponse.ResponseClass.ToString());
			// Success is decided by ResponseCode, not ResponseClass. NoError writes the
			// subscription id and, when it has a value, the watermark; any other code takes the
			// error branch.
			if (subscribeResponse.ResponseCode == ResponseCodeType.NoError)
			{
				xmlWriter.WriteElementString("ResponseCode", nsMessages, subscribeResponse.ResponseCode.ToString());
				xmlWriter.WriteElementString("SubscriptionId", nsMessages, subscribeResponse.SubscriptionId);
				if (subscribeResponse.Watermark.HasValue())
					xmlWriter.WriteElementString("Watermark", nsMessages, subscribeResponse.Watermark);
			}
			else
			{
				// The fallback text Unknown Error is used when MessageText has no value. The code
				// and the link key follow only when their Specified flags are set.
				xmlWriter.WriteElementString("MessageText", nsMessages, subscribeResponse.MessageText.HasValue() ? subscribeResponse.MessageText : "Unknown Error");
				if (subscribeResponse.ResponseCodeSpecified)
					xmlWriter.WriteElementString("ResponseCode", nsMessages, subscribeResponse.ResponseCode.ToString());
				if (subscribeResponse.DescriptiveLinkKeySpecified)
					xmlWriter.WriteElementString("DescriptiveLinkKey", nsMessages, subscribeResponse.DescriptiveLinkKey.ToString());
			}
			xmlWriter.WriteEndElement();
		}
	}

}
