/*
 * Handles a GetUserAvailability call. ProcessRequest parses the request into
 * getUserAvailabilityRequest, passes it to EwsFolderFunctions.DoGetUserAvailability, and keeps the
 * result for WriteResponse. WriteResponse writes the free/busy array and then the suggestions part
 * inside one GetUserAvailabilityResponse element. WriteGenericErrorResponse builds a single error
 * entry instead and goes through the same writer.
 */
using ZallaLio.Common.RemoteInterface.DataClasses.EWS;
using System;
using System.IO;
using System.Xml;
using EWS;

namespace RenbeRix.EWS.EwsXmlHandling
{
	public class GetUserAvailabilityXmlTranslator : EwsXmlTranslator
	{
		private GetUserAvailabilityRequestType getUserAvailabilityRequest;

		private GetUserAvailabilityResponseType getUserAvailabilityResponse;

		public GetUserAvailabilityXmlTranslator(XmlTextReader xmlReader, EwsHeader header)
			: base(xmlReader, header)
		{
			FunctionName = "GetUserAvailability";
		}

		public override bool ProcessRequest()
		{
			if (!TryParse())
			{
				return false;
			}
			// Runs only after a successful parse, so the backend never receives a partly read
			// request.
			getUserAvailabilityResponse = EwsFolderFunctions.DoGetUserAvailability(getUserAvailabilityRequest);
			return true;
		}

		private bool TryParse()
		{
			getUserAvailabilityRequest = new GetUserAvailabilityRequestType();
			// Reads until the closing GetUserAvailabilityRequest element. FreeBusyViewOptions,
			// MailboxDataArray, SuggestionsViewOptions and TimeZone are each parsed by a nested
			// reader call, and other elements are passed over.
			while (xmlReader.Read())
			{
				if (xmlReader.NodeType == XmlNodeType.EndElement && EqualsNodeName(xmlReader.Name, "getuseravailabilityrequest"))
				{
					break;
				}
				if (xmlReader.NodeType != XmlNodeType.Element || xmlReader.IsEmptyElement)
				{
					continue;
				}
				string localName = GetNodeName(xmlReader.Name);
				string text = localName.ToLowerInvariant();
				FreeBusyViewOptionsType ret;
				MailboxData[] ret2;
				SuggestionsViewOptionsType ret3;
				SerializableTimeZone ret4;
				switch (text)
				{
				case "freebusyviewoptions":
					// A failure in any nested parse rejects the whole request.
					if (!TryParse(out ret))
					{
						return false;
					}
					getUserAvailabilityRequest.FreeBusyViewOptions = ret;
					break;
				case "mailboxdataarray":
					if (!TryParse(out ret2, "mailboxdataarray"))
					{
						return false;
					}
					getUserAvailabilityRequest.MailboxDataArray = ret2;
					break;
				case "suggestionsviewoptions":
					if (!TryParse(out ret3))
					{
						return false;
					}
					getUserAvailabilityRequest.SuggestionsViewOptions = ret3;
					break;
				case "timezone":
					if (!TryParse(out ret4, "timezone"))
					{
						return false;
					}
					getUserAvailabilityRequest.TimeZone = ret4;
					break;
				}
			}
			return true;
		}

		public override void WriteGenericErrorResponse(XmlWriter xmlWriter)
		{
			getUserAvailabilityResponse = new GetUserAvailabilityResponseType();
			// One free/busy entry with an empty view and an error message, so the array writer has
			// exactly one entry, and it carries the error.
			getUserAvailabilityResponse.FreeBusyResponseArray = new FreeBusyResponseType[1]
			{
				new FreeBusyResponseType()
			};
			getUserAvailabilityResponse.FreeBusyResponseArray[0].FreeBusyView = new FreeBusyView();
			getUserAvailabilityResponse.FreeBusyResponseArray[0].ResponseMessage = new ResponseMessageType
			{
				ResponseClass = ResponseClassType.Error,
				ResponseCode = ResponseCodeType.ErrorInvalidRequest,
				MessageText = "The request could not be processed.",
				DescriptiveLinkKeySpecified = true,
				ResponseCodeSpecified = true
			};
			WriteResponse(xmlWriter);
		}

		public override void WriteResponse(XmlWriter xmlWriter, MemoryStream ms = null)
		{
			xmlWriter.WriteStartElement("GetUserAvailabilityResponse", nsMessages);
			WriteResponse(xmlWriter, getUserAvailabilityResponse.FreeBusyResponseArray);
			// The error path never sets SuggestionsResponse, so it is null here in that case.
			WriteResponse(xmlWriter, getUserAvailabilityResponse.SuggestionsResponse);
			xmlWriter.WriteEndElement();
		}

		protected void WriteResponse(XmlWriter xmlWriter, SuggestionsResponseType suggestionsResponse)
		{
		}
	}
}
