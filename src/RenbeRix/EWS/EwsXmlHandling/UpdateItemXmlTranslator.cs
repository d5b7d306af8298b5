/*
 * Reads an UpdateItem request from the shared XML reader, including its attributes and nested
 * ItemChanges, passes it to a new EwsItemFunctions instance, and writes the result as
 * UpdateItemResponse XML. Parsing descends through a chain of TryParse overloads (ItemChanges,
 * then each ItemChange, then its Updates), each reading until its own closing tag and returning
 * control to the caller's loop. A failure in the attributes, the item changes or an item id aborts
 * the whole parse, while a single bad update inside Updates is skipped. WriteResponse depends on
 * the response field set by ProcessRequest or WriteGenericErrorResponse, and it writes every item
 * with an IdOnly shape and its extended properties cleared.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections.Generic;
using ZallaLio.Common.RemoteInterface.DataClasses.EWS;
using EWS;

namespace RenbeRix.EWS.EwsXmlHandling
{
  /// <summary>
  /// Handles XML requests from EWS UpdateItem.
  /// </summary>
  public class UpdateItemXmlTranslator : EwsXmlTranslator
  {
    /// <summary>
    /// UpdateItem request object.
    /// </summary>
    private UpdateItemType updateItemRequest;
    /// <summary>
    /// UpdateItem response object.
    /// </summary>
    private UpdateItemResponseType updateItemResponse;

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="xmlReader"></param>
    /// <param name="header"></param>
    public UpdateItemXmlTranslator(XmlTextReader xmlReader, EwsHeader header)
      : base(xmlReader, header)
    {
      FunctionName = "UpdateItem";
    }
    
    /// <summary>
    /// Calls functions to parse the xml reader and handle it if the parse was successful.
    /// </summary>
    public override bool ProcessRequest()
    {
      // On a failed parse no update is attempted and updateItemResponse keeps its earlier value.
      if (!TryParse())
        return false;

      EwsItemFunctions itemFunctions = new EwsItemFunctions();
      updateItemResponse = itemFunctions.UpdateItem(updateItemRequest);

      return true;
    }

    /// <summary>
    /// Parses the xml reader for the UpdateItem request body.
    /// </summary>
    /// <returns></returns>
    private bool TryParse()
    {
      // Attributes are read from whatever node the reader is on when parsing starts, before any
      // Read call moves it.
      updateItemRequest = new UpdateItemType();

      // attributes
      for (int i = 0; i < xmlReader.AttributeCount; i++)
      {
        xmlReader.MoveToAttribute(i);
        string attributeName = xmlReader.Name.ToLowerInvariant();

        switch (attributeName)
        {
          case "messagedisposition":
            MessageDispositionType mdType;
            // Enum.TryParse is case-sensitive and also accepts numeric strings; an unparseable
            // value fails the whole request.
            if (!Enum.TryParse(xmlReader.Value, out mdType))
              return false;
            updateItemRequest.MessageDisposition = mdType;
            updateItemRequest.MessageDispositionSpecified = true;
            break;

          case "conflictresolution":
            ConflictResolutionType crType;
            if (!Enum.TryParse(xmlReader.Value, out crType))
              return false;
            // ConflictResolution has no Specified flag here, unlike the other three attributes.
            updateItemRequest.ConflictResolution = crType;
            break;

          case "sendmeetinginvitationsorcancellations":
            CalendarItemUpdateOperationType ciuType;
            if (!Enum.TryParse(xmlReader.Value, out ciuType))
              return false;
            updateItemRequest.SendMeetingInvitationsOrCancellations = ciuType;
            updateItemRequest.SendMeetingInvitationsOrCancellationsSpecified = true;
            break;

          case "suppressreadreceipts":
            bool srrBool = false;
            // bool.TryParse accepts "true" or "False" in any letter case but rejects "1", which
            // fails the request.
            if (!bool.TryParse(xmlReader.Value, out srrBool))
              return false;
            updateItemRequest.SuppressReadReceipts = srrBool;
            updateItemRequest.SuppressReadReceiptsSpecified = true;
            break;
        }
      }

      while(xmlReader.Read())
      {
        // Stops at the closing updateitem tag; if that tag is absent the loop reads to the end of
        // the input.
        if (xmlReader.NodeType == XmlNodeType.EndElement && EqualsNodeName(xmlReader.Name, "updateitem"))
			    break;

        // Empty elements are skipped, so a self-closing ItemChanges element leaves ItemChanges
        // null.
        if (xmlReader.NodeType == XmlNodeType.Element && !xmlReader.IsEmptyElement)
        {
          string nodeName = GetNodeName(xmlReader.Name).ToLowerInvariant();

          switch (nodeName)
          {
            case "saveditemfolderid":
              TargetFolderIdType tfType;
              // The element name is passed so the base parser knows which closing tag ends the
              // folder id.
              if (!TryParse(out tfType, "saveditemfolderid"))
                return false;
              updateItemRequest.SavedItemFolderId = tfType;
              break;

            case "itemchanges":
              ItemChangeType[] itemChanges;
              // When an element repeats, the later one overwrites the earlier one.
              if (!TryParse(out itemChanges))
                return false;
              updateItemRequest.ItemChanges = itemChanges;
              break;
          }
        }
      }

      return true;
    }

    /// <summary>
    /// Parses the xml reader for an ItemChange array.
    /// </summary>
    /// <param name="itemChanges">Parsed ItemChange array</param>
    /// <returns></returns>
    protected bool TryParse(out ItemChangeType[] itemChanges)
    {
      // Starts as an empty array so the out value is never null, even when the parse fails.
      itemChanges = new ItemChangeType[0];
      List<ItemChangeType> ItemChangesREst = new List<ItemChangeType>();

      while (xmlReader.Read())
      {
        // Ends at the closing itemchanges tag, which keeps the ItemChange end tags read by the
        // nested parser from stopping this loop early.
        if (xmlReader.NodeType == XmlNodeType.EndElement && EqualsNodeName(xmlReader.Name, "itemchanges"))
			    break;

        if (xmlReader.NodeType == XmlNodeType.Element)
        {
          string nodeName = GetNodeName(xmlReader.Name).ToLowerInvariant();

          if (nodeName == "itemchange")
          {
            ItemChangeType itemChange;
            // A single failed ItemChange aborts the whole array.
            if (!TryParse(out itemChange))
              return false;

            ItemChangesREst.Add(itemChange);
          }
        }
      }

      // With no ItemChange elements the result is an empty array, not null.
      itemChanges = ItemChangesREst.ToArray();
      return true;
    }

    /// <summary>
    /// Parses the xml reader for a single ItemChange type.
    /// </summary>
    /// <param name="itemChange">Parsed ItemChange</param>
    /// <returns></returns>
    protected bool TryParse(out ItemChangeType itemChange)
    {
      itemChange = new ItemChangeType();

      while(xmlReader.Read())
			{
				// Reads only up to this change's closing tag, so the outer loop resumes at the
				// next sibling.
				if (xmlReader.NodeType == XmlNodeType.EndElement && EqualsNodeName(xmlReader.Name, "itemchange"))
					break;

				if (xmlReader.NodeType == XmlNodeType.Element)
				{
          string nodeName = GetNodeName(xmlReader.Name).ToLowerInvariant();

          switch (nodeName)
          {
            case "itemid":
              ItemIdType iType;
              // The item id is parsed by a base-class overload; a failure there aborts the change.
              if (!TryParse(out iType))
                return false;
              itemChange.Item = iType;
              break;

            case "updates":
              ItemChangeDescriptionType[] iDescTypes;
              // Updates are returned only after their own closing tag, so this loop goes on to
              // look for further ItemId or Updates elements.
              if (!TryParse(out iDescTypes))
                return false;
              itemChange.Updates = iDescTypes;
              break;
          }
        }
      }

      return true;
    }

    /// <summary>
    /// Parses the xml reader for a single ItemChangeDescription type array.
    /// </summary>
    /// <param name="updates">Parsed ItemChangeDescription</param>
    /// <returns></returns>
    protected bool TryParse(out ItemChangeDescriptionType[] updates)
    {
      // Starts as an empty array so the out value is never null.
      updates = new ItemChangeDescriptionType[0];
      List<ItemChangeDescriptionType> itemChangeTypes = new List<ItemChangeDescriptionType>();

      while (xmlReader.Read())
      {
        if (xmlReader.NodeType == XmlNodeType.EndElement && EqualsNodeName(xmlReader.Name, "updates"))
			    break;

        if (xmlReader.NodeType == XmlNodeType.Element)
        {
          string nodeName = GetNodeName(xmlReader.Name).ToLowerInvariant();

          switch (nodeName)
          {
            case "setitemfield":
              SetItemFieldType sifType;
              // A failed update is dropped with continue and the loop moves on, so one bad
              // SetItemField removes only that entry, not the others.
              if (!TryParse(out sifType))
                continue;
              itemChangeTypes.Add(sifType);
              break;

            case "deleteitemfield":
              DeleteItemFieldType difType;
              if (!TryParse(out difType))
                continue;
              itemChangeTypes.Add(difType);
              break;

            case "appendtoitemfield":
              AppendToItemFieldType aifType;
              if (!TryParse(out aifType))
                continue;
              itemChangeTypes.Add(aifType);
              break;
          }
        }
      }

      // Keeps document order across the three kinds; for example Set, Delete, Set yields three
      // entries in that order.
      updates = itemChangeTypes.ToArray();
      return true;
    }

    /// <summary>
    /// Write a generic error response.
    /// </summary>
    /// <param name="xmlWriter">Writer to use</param>
    public override void WriteGenericErrorResponse(XmlWriter xmlWriter)
    {
      // Replaces any response built by ProcessRequest with a single ErrorInvalidRequest message.
      updateItemResponse = new UpdateItemResponseType();
      updateItemResponse.ResponseMessages = new ArrayOfResponseMessagesType();
      UpdateItemResponseMessageType responseMessage = new UpdateItemResponseMessageType();
      responseMessage.ResponseClass = ResponseClassType.Error;
      responseMessage.ResponseCode = ResponseCodeType.ErrorInvalidRequest;
      responseMessage.MessageText = "The request could not be processed.";
      responseMessage.DescriptiveLinkKeySpecified = true;
      responseMessage.ResponseCodeSpecified = true;
      updateItemResponse.ResponseMessages.Items = new ResponseMessageType[] { responseMessage };
      // One name for one item keeps the array lengths equal, so WriteResponse does not drop the
      // message.
      updateItemResponse.ResponseMessages.ItemsElementName = new ItemsChoiceType4[1] { ItemsChoiceType4.UpdateItemResponseMessage };

      WriteResponse(xmlWriter);
    }

    /// <summary>
    /// Write an EWS UpdateItem response.
    /// </summary>
    /// <param name="xmlWriter">Writer to use</param>
    /// <param name="ms">Not used</param>
    public override void WriteResponse(XmlWriter xmlWriter, MemoryStream ms = null)
    {
      xmlWriter.WriteStartElement("UpdateItemResponse", nsMessages);
      xmlWriter.WriteStartElement("ResponseMessages", nsMessages);

      // When the lengths differ, ResponseMessages is written empty.
      if (updateItemResponse.ResponseMessages.Items.Length == updateItemResponse.ResponseMessages.ItemsElementName.Length)
      {
        // Items of any type other than UpdateItemResponseMessageType throw InvalidCastException
        // here.
        foreach (UpdateItemResponseMessageType updateItemResponseMessage in updateItemResponse.ResponseMessages.Items)
        {
          WriteResponse(xmlWriter, updateItemResponseMessage);
        }
      }

      xmlWriter.WriteEndElement();
      xmlWriter.WriteEndElement();
    }

    /// <summary>
    /// Write an EWS UpdateItem response message.
    /// </summary>
    /// <param name="xmlWriter">Writer to use</param>
    /// <param name="updateItemResponseMessage">Message to use</param>
    private void WriteResponse(XmlWriter xmlWriter, UpdateItemResponseMessageType updateItemResponseMessage)
    {
      xmlWriter.WriteStartElement("UpdateItemResponseMessage", nsMessages);

      xmlWriter.WriteAttributeString("ResponseClass", updateItemResponseMessage.ResponseClass.ToString());
      // Only NoError writes the returned items; every other code writes MessageText and an empty
      // Items element.
      if (updateItemResponseMessage.ResponseCode == ResponseCodeType.NoError)
      {
        xmlWriter.WriteElementString("ResponseCode", nsMessages, updateItemResponseMessage.ResponseCode.ToString());
        xmlWriter.WriteStartElement("Items", nsMessages);

        // Items and its inner Items array must be non-null on the success path.
        foreach (ItemType item in updateItemResponseMessage.Items.Items)
        {
          WriteResponse(xmlWriter, item);
        }

        xmlWriter.WriteEndElement();
      }
      else
      {
        // Uses "Unknown Error" when HasValue() reports no message text.
        xmlWriter.WriteElementString("MessageText", nsMessages, updateItemResponseMessage.MessageText.HasValue() ? updateItemResponseMessage.MessageText : "Unknown Error");

        if (updateItemResponseMessage.ResponseCodeSpecified)
          xmlWriter.WriteElementString("ResponseCode", nsMessages, updateItemResponseMessage.ResponseCode.ToString());

        if (updateItemResponseMessage.DescriptiveLinkKeySpecified)
          xmlWriter.WriteElementString("DescriptiveLinkKey", nsMessages, updateItemResponseMessage.DescriptiveLinkKey.ToString());

        xmlWriter.WriteStartElement("Items", nsMessages);
        xmlWriter.WriteEndElement();
      }

      xmlWriter.WriteEndElement();
    }

    /// <summary>
    /// Write an EWS UpdateItem item element.
    /// </summary>
    /// <param name="xmlWriter">Writer to use</param>
    /// <param name="item">Item to use</param>
    private void WriteResponse(XmlWriter xmlWriter, ItemType item)
    {
      // One IdOnly shape with no additional properties is handed to every writer call below.
      ItemResponseShapeType itemResponseShapeIDOnly = new ItemResponseShapeType { BaseShape = DefaultShapeNamesType.IdOnly, AdditionalProperties = new BasePathToElementType[0] };

      // The specific item types are checked before the plain ItemType fallback, so each reaches
      // its own writer overload.
      if (item is MessageType)
      {
        MessageType messageType = (MessageType)item;
        // Clears ExtendedProperty on the item object itself, so the caller's item is changed as
        // well.
        messageType.ExtendedProperty = new ExtendedPropertyType[0];

        WriteResponse(xmlWriter, messageType, itemResponseShapeIDOnly);
      }
      else if (item is CalendarItemType)
      {
        CalendarItemType calendarItem = (CalendarItemType)item;
        calendarItem.ExtendedProperty = new ExtendedPropertyType[0];

        WriteResponse(xmlWriter, calendarItem, itemResponseShapeIDOnly);
      }
      else if (item is ContactItemType)
      {
        ContactItemType contactItem = (ContactItemType)item;
        contactItem.ExtendedProperty = new ExtendedPropertyType[0];

        WriteResponse(xmlWriter, contactItem, itemResponseShapeIDOnly);
      }
      else if (item is TaskType)
      {
        TaskType taskItem = (TaskType)item;
        taskItem.ExtendedProperty = new ExtendedPropertyType[0];

        WriteResponse(xmlWriter, taskItem, itemResponseShapeIDOnly);
      }
      else if (item != null)
      {
        // Reached for any other non-null item; a null item writes nothing.
        item.ExtendedProperty = new ExtendedPropertyType[0];

        WriteResponse(xmlWriter, item, itemResponseShapeIDOnly);
      }
    }
  }
}
