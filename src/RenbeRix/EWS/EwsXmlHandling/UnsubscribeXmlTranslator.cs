using System;
using System.IO;
using System.Xml;
using ZallaLio.Common.RemoteInterface.DataClasses.EWS;
using EWS;

namespace RenbeRix.EWS.EwsXmlHandling
{
  /// <summary>
  /// Handles XML requests from EWS Unsubscribe.
  /// </summary>
  public class UnsubscribeXmlTranslator : EwsXmlTranslator
  {
    /// <summary>
    /// Unsubscribe request object.
    /// </summary>
    private UnsubscribeType unsubscribeRequest;
    /// <summary>
    /// Unsubscribe response object.
    /// </summary>
    private UnsubscribeResponseType unsubscribeResponse;

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="xmlReader"></param>
    /// <param name="header"></param>
    public UnsubscribeXmlTranslator(XmlTextReader xmlReader, EwsHeader header)
      : base(xmlReader, header)
    {
      FunctionName = "Unsubscribe";
    }

    /// <summary>
    /// Calls functions to parse the xml request and handle it if parse is successful.
    /// </summary>
    public override bool ProcessRequest()
    {
      // TryParse here always returns true, so every request reaches DoUnsubscribe. The false
      // branch leaves unsubscribeResponse unset, so the caller must then use
      // WriteGenericErrorResponse rather than WriteResponse.
      if (!TryParse())
        return false;

      unsubscribeResponse = EwsFolderFunctions.DoUnsubscribe(unsubscribeRequest);

      return true;
    }

    /// <summary>
    /// Parses the xml reader for the EWS Unsubscribe body.
    /// </summary>
    /// <returns></returns>
    private bool TryParse()
    {
      unsubscribeRequest = new UnsubscribeType();
      // Holds the name of the most recently opened non-empty element. Each text node is credited
      // to it, so text is matched by the last opened element, not by its full path.
      string elementName = "";

      while (xmlReader.Read())
      {
        if (xmlReader.NodeType == XmlNodeType.EndElement && EqualsNodeName(xmlReader.Name, "createitem"))
          break;

        // Self-closing elements hold no text. Skipping them keeps elementName on the last element
        // that can hold text.
        if (xmlReader.NodeType == XmlNodeType.Element && !xmlReader.IsEmptyElement)
          elementName = GetNodeName(xmlReader.Name);

        if (xmlReader.NodeType == XmlNodeType.Text)
        {
          // Names are compared lower-cased and come from GetNodeName, so case and prefix do not
          // matter. Only SubscriptionId text is kept; all other text is dropped.
          switch (elementName.ToLowerInvariant())
          {
            case "subscriptionid":
              unsubscribeRequest.SubscriptionId = xmlReader.Value;
              break;
          }
        }
      }

      return true;
    }

    /// <summary>
    /// Write a generic error response.
    /// </summary>
    /// <param name="xmlWriter">Writer to use</param>
    public override void WriteGenericErrorResponse(XmlWriter xmlWriter)
    {
      // Builds one ErrorInvalidRequest message and sends it through the normal WriteResponse path.
      // This replaces any response set by ProcessRequest.
      unsubscribeResponse = new UnsubscribeResponseType();
      unsubscribeResponse.ResponseMessages = new ArrayOfResponseMessagesType();
      ResponseMessageType responseMessage = new ResponseMessageType();
      responseMessage.ResponseClass = ResponseClassType.Error;
      responseMessage.ResponseCode = ResponseCodeType.ErrorInvalidRequest;
      responseMessage.MessageText = "The request could not be processed.";
      // With this flag set, DescriptiveLinkKey is written with whatever value the new message
      // holds by default.
      responseMessage.DescriptiveLinkKeySpecified = true;
      responseMessage.ResponseCodeSpecified = true;
      unsubscribeResponse.ResponseMessages.Items = new ResponseMessageType[] { responseMessage };
      unsubscribeResponse.ResponseMessages.ItemsElementName = new ItemsChoiceType4[1] { ItemsChoiceType4.UnsubscribeResponseMessage };

      WriteResponse(xmlWriter);
    }

    /// <summary>
    /// Write an EWS Unsubscribe response.
    /// </summary>
    /// <param name="xmlWriter">Writer to use</param>
    /// <param name="ms">Not used</param>
    public override void WriteResponse(XmlWriter xmlWriter, MemoryStream ms = null)
    {
      xmlWriter.WriteStartElement("UnsubscribeResponse", nsMessages);
      xmlWriter.WriteStartElement("ResponseMessages", nsMessages);

      // Items must be non-null. Messages are written in array order.
      foreach (ResponseMessageType responseMessage in unsubscribeResponse.ResponseMessages.Items)
      {
        WriteResponse(xmlWriter, responseMessage);
      }

      // Closes ResponseMessages, then UnsubscribeResponse. This order matches the two start
      // elements above.
      xmlWriter.WriteEndElement();
      xmlWriter.WriteEndElement();
    }

    /// <summary>
    /// Write an EWS Unsubscribe response message.
    /// </summary>
    /// <param name="xmlWriter">Writer to use</param>
    /// <param name="responseMessage">Message to use</param>
    private void WriteResponse(XmlWriter xmlWriter, ResponseMessageType responseMessage)
    {
      xmlWriter.WriteStartElement("UnsubscribeResponseMessage", nsMessages);

      xmlWriter.WriteAttributeString("ResponseClass", responseMessage.ResponseClass.ToString());
      // A success message carries only ResponseCode. An error carries MessageText, then the
      // optional ResponseCode and DescriptiveLinkKey, in that order.
      if (responseMessage.ResponseCode == ResponseCodeType.NoError)
      {
        xmlWriter.WriteElementString("ResponseCode", nsMessages, responseMessage.ResponseCode.ToString());
      }
      else
      {
        // An empty message text is replaced with "Unknown Error", so MessageText is never written
        // blank.
        xmlWriter.WriteElementString("MessageText", nsMessages, responseMessage.MessageText.HasValue() ? responseMessage.MessageText : "Unknown Error");

        if (responseMessage.ResponseCodeSpecified)
          xmlWriter.WriteElementString("ResponseCode", nsMessages, responseMessage.ResponseCode.ToString());

        if (responseMessage.DescriptiveLinkKeySpecified)
          xmlWriter.WriteElementString("DescriptiveLinkKey", nsMessages, responseMessage.DescriptiveLinkKey.ToString());
      }

      xmlWriter.WriteEndElement();
    }
  }
}
