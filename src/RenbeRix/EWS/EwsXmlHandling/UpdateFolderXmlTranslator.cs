/*
 * Reads an UpdateFolder request from the shared XML reader into a request object, hands it to the
 * folder functions, and writes the result as UpdateFolderResponse XML. ProcessRequest or
 * WriteGenericErrorResponse must run before WriteResponse, because WriteResponse reads the
 * response field that one of them sets. Parsing stops at the closing updatefolder tag and hands
 * the FolderChanges subtree to a base-class overload. Each response message is written either as a
 * success with its folders or as an error with message text and an empty Folders element.
 */
using System;
using System.IO;
using System.Xml;
using ZallaLio.Common.RemoteInterface.DataClasses.EWS;
using EWS;

namespace RenbeRix.EWS.EwsXmlHandling
{
  /// <summary>
  /// Handles XML requests from EWS UpdateFolder.
  /// </summary>
  public class UpdateFolderXmlTranslator : EwsXmlTranslator
  {
    /// <summary>
    /// UpdateFolder request object.
    /// </summary>
    private UpdateFolderType updateFolderRequest;
    /// <summary>
    /// UpdateFolder response object.
    /// </summary>
    private UpdateFolderResponseType updateFolderResponse;

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="xmlReader"></param>
    /// <param name="header"></param>
    public UpdateFolderXmlTranslator(XmlTextReader xmlReader, EwsHeader header)
      : base(xmlReader, header)
    {
      FunctionName = "UpdateFolder";
    }

    /// <summary>
    /// Calls functions to parse the xml reader and handle it if the parse was successful.
    /// </summary>
    public override bool ProcessRequest()
    {
      // On a failed parse the folder functions are not called and updateFolderResponse keeps
      // whatever value it already had.
      if (!TryParse())
        return false;

      updateFolderResponse = EwsFolderFunctions.DoUpdateFolder(updateFolderRequest);

      return true;
    }

    /// <summary>
    /// Parses the xml reader for the updateFolder request body.
    /// </summary>
    /// <returns></returns>
    private bool TryParse()
    {
      // A fresh request object on every parse, so values from an earlier call cannot carry over.
      updateFolderRequest = new UpdateFolderType();

      while (xmlReader.Read())
      {
        // Stops at the closing updatefolder tag so later nodes stay unread; without that tag the
        // loop runs to the end of the input.
        if (xmlReader.NodeType == XmlNodeType.EndElement && EqualsNodeName(xmlReader.Name, "updatefolder"))
          break;

        // Empty elements carry no content, so a self-closing FolderChanges element leaves
        // FolderChanges null.
        if (xmlReader.NodeType == XmlNodeType.Element && !xmlReader.IsEmptyElement)
        {
          // Lowercased so that "FolderChanges" and "folderchanges" both match.
          string nodeName = GetNodeName(xmlReader.Name).ToLowerInvariant();

          if (nodeName == "folderchanges")
          {
            FolderChangeType[] folderChanges;
            // A failed nested parse aborts the whole request rather than skipping the bad change.
            if (!TryParse(out folderChanges))
              return false;

            // If FolderChanges appears more than once, the last one parsed wins.
            updateFolderRequest.FolderChanges = folderChanges;
          }
        }
      }

      // Succeeds even when no FolderChanges element was found.
      return true;
    }

    /// <summary>
    /// Write a generic error response.
    /// </summary>
    /// <param name="xmlWriter">Writer to use</param>
    public override void WriteGenericErrorResponse(XmlWriter xmlWriter)
    {
      // Replaces any response built by ProcessRequest with a single ErrorInvalidRequest message.
      updateFolderResponse = new UpdateFolderResponseType();
      updateFolderResponse.ResponseMessages = new ArrayOfResponseMessagesType();
      FolderInfoResponseMessageType responseMessage = new FolderInfoResponseMessageType();
      responseMessage.ResponseClass = ResponseClassType.Error;
      responseMessage.ResponseCode = ResponseCodeType.ErrorInvalidRequest;
      responseMessage.MessageText = "The request could not be processed.";
      // With this flag set, DescriptiveLinkKey is written with its unassigned default value.
      responseMessage.DescriptiveLinkKeySpecified = true;
      responseMessage.ResponseCodeSpecified = true;
      updateFolderResponse.ResponseMessages.Items = new ResponseMessageType[] { responseMessage };
      // One element name for one item keeps the two arrays the same length, which WriteResponse
      // requires.
      updateFolderResponse.ResponseMessages.ItemsElementName = new ItemsChoiceType4[1] { ItemsChoiceType4.UpdateFolderResponseMessage };

      WriteResponse(xmlWriter);
    }

    /// <summary>
    /// Write an EWS UpdateFolder response.
    /// </summary>
    /// <param name="xmlWriter">Writer to use</param>
    /// <param name="ms">Not used</param>
    public override void WriteResponse(XmlWriter xmlWriter, MemoryStream ms = null)
    {
      xmlWriter.WriteStartElement("UpdateFolderResponse", nsMessages);
      xmlWriter.WriteStartElement("ResponseMessages", nsMessages);

      // Messages are written only when both arrays match in length; for example 2 items and 1 name
      // give an empty ResponseMessages element.
      if (updateFolderResponse.ResponseMessages.Items.Length == updateFolderResponse.ResponseMessages.ItemsElementName.Length)
      {
        // Each item is cast to FolderInfoResponseMessageType, so an item of any other type throws
        // InvalidCastException.
        foreach (FolderInfoResponseMessageType folderInfoResponse in updateFolderResponse.ResponseMessages.Items)
        {
          WriteResponse(xmlWriter, folderInfoResponse);
        }
      }

      xmlWriter.WriteEndElement();
      xmlWriter.WriteEndElement();
    }

    /// <summary>
    /// Write an EWS UpdateFolder response message.
    /// </summary>
    /// <param name="xmlWriter">Writer to use</param>
    /// <param name="folderInfoResponseMessage">Message to use</param>
    private void WriteResponse(XmlWriter xmlWriter, FolderInfoResponseMessageType folderInfoResponseMessage)
    {
      xmlWriter.WriteStartElement("UpdateFolderResponseMessage", nsMessages);

      xmlWriter.WriteAttributeString("ResponseClass", folderInfoResponseMessage.ResponseClass.ToString());
      // Only NoError takes the success path; every other code, whatever its ResponseClass, is
      // written as an error.
      if (folderInfoResponseMessage.ResponseCode == ResponseCodeType.NoError)
      {
        xmlWriter.WriteElementString("ResponseCode", nsMessages, folderInfoResponseMessage.ResponseCode.ToString());
        xmlWriter.WriteStartElement("Folders", nsMessages);

        // Folders must be non-null here; each folder is written by the base-class overload.
        foreach (BaseFolderType folder in folderInfoResponseMessage.Folders)
        {
          WriteResponse(xmlWriter, folder);
        }

        xmlWriter.WriteEndElement();
      }
      else
      {
        // Falls back to "Unknown Error" when HasValue() reports no message text.
        xmlWriter.WriteElementString("MessageText", nsMessages, folderInfoResponseMessage.MessageText.HasValue() ? folderInfoResponseMessage.MessageText : "Unknown Error");

        if (folderInfoResponseMessage.ResponseCodeSpecified)
          xmlWriter.WriteElementString("ResponseCode", nsMessages, folderInfoResponseMessage.ResponseCode.ToString());

        if (folderInfoResponseMessage.DescriptiveLinkKeySpecified)
          xmlWriter.WriteElementString("DescriptiveLinkKey", nsMessages, folderInfoResponseMessage.DescriptiveLinkKey.ToString());

        // Error messages still carry an empty Folders element.
        xmlWriter.WriteStartElement("Folders", nsMessages);

        xmlWriter.WriteEndElement();
      }

      xmlWriter.WriteEndElement();
    }
  }
}
