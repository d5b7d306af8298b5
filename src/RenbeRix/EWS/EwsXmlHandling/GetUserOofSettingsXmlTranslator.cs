/*
 * Handles a GetUserOofSettings call. ProcessRequest reads the Mailbox element into
 * userOofSettingsRequest, gets the settings from EwsFolderFunctions.DoGetUserOofSettings, and
 * keeps them for WriteResponse. The response message is always written, and the settings follow it
 * only when its code is NoError.
 */
using ZallaLio.Common.RemoteInterface.DataClasses.EWS;
using System;
using System.IO;
using System.Xml;
using EWS;

namespace RenbeRix.EWS.EwsXmlHandling
{
	public class GetUserOofSettingsXmlTranslator : EwsXmlTranslator
	{
		private GetUserOofSettingsRequest userOofSettingsRequest;

		private GetUserOofSettingsResponse userOofSettingsResponse;

		public GetUserOofSettingsXmlTranslator(XmlTextReader xmlReader, EwsHeader header)
			: base(xmlReader, header)
		{
			FunctionName = "GetUserOofSettings";
		}

		public override bool ProcessRequest()
		{
			if (!TryParse())
			{
				return false;
			}
			userOofSettingsResponse = EwsFolderFunctions.DoGetUserOofSettings(userOofSettingsRequest);
			return true;
		}

		private bool TryParse()
		{
			userOofSettingsRequest = new GetUserOofSettingsRequest();
			while (xmlReader.Read())
			{
				// Reads until the closing GetUserOofSettings element; Mailbox is the only child
				// element that is used.
				if (xmlReader.NodeType == XmlNodeType.EndElement && EqualsNodeName(xmlReader.Name, "getuseroofsettings"))
				{
					break;
				}
				if (xmlReader.NodeType != XmlNodeType.Element || xmlReader.IsEmptyElement)
				{
					continue;
				}
				string localName = GetNodeName(xmlReader.Name);
				string text = localName.ToLowerInvariant();
				EmailAddress ret;
				// A mailbox that fails to parse leaves Mailbox unset and reading continues, so
				// this parse itself never returns false.
				if (text == "mailbox" && TryParse(out ret, "mailbox"))
				{
					userOofSettingsRequest.Mailbox = ret;
				}
			}
			return true;
		}

		public override void WriteGenericErrorResponse(XmlWriter xmlWriter)
		{
			userOofSettingsResponse = new GetUserOofSettingsResponse();
			userOofSettingsResponse.OofSettings = new UserOofSettings();
			// ErrorInvalidRequest makes WriteResponse skip the OofSettings block, so the empty
			// settings object is never written.
			userOofSettingsResponse.ResponseMessage = new ResponseMessageType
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
			xmlWriter.WriteStartElement("GetUserOofSettingsResponse", nsMessages);
			WriteResponse(xmlWriter, userOofSettingsResponse.ResponseMessage);
			// The settings and AllowExternalOof are written only on NoError, and AllowExternalOof
			// also needs its Specified flag.
			if (userOofSettingsResponse.ResponseMessage.ResponseCode == ResponseCodeType.NoError)
			{
				WriteResponse(xmlWriter, userOofSettingsResponse.OofSettings);
				if (userOofSettingsResponse.AllowExternalOofSpecified)
				{
					xmlWriter.WriteElementString("AllowExternalOof", nsMessages, userOofSettingsResponse.AllowExternalOof.ToString());
				}
			}
			xmlWriter.WriteEndElement();
		}

		protected void WriteResponse(XmlWriter xmlWriter, UserOofSettings oofSettings)
		{
			xmlWriter.WriteStartElement("OofSettings", nsTypes);
			// Elements are written in the order OofState, ExternalAudience, Duration,
			// InternalReply, ExternalReply, and the enum values are written by their ToString
			// names.
			xmlWriter.WriteElementString("OofState", nsTypes, oofSettings.OofState.ToString());
			xmlWriter.WriteElementString("ExternalAudience", nsTypes, oofSettings.ExternalAudience.ToString());
			WriteResponse(xmlWriter, oofSettings.Duration);
			WriteResponse(xmlWriter, oofSettings.InternalReply, "InternalReply");
			WriteResponse(xmlWriter, oofSettings.ExternalReply, "ExternalReply");
			xmlWriter.WriteEndElement();
		}
	}
}
