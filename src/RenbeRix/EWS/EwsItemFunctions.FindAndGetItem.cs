/*
 * Answers EWS FindItem and GetItem SOAP requests by authenticating the caller, turning folder and
 * item ids into store folder paths through RemoteWrapper, and building the response arrays.
 * FindItem pages mail folders by UID: the request offset is the lowest UID asked for, and the last
 * UID placed on the page comes back as the next offset. For contacts, the global address list and
 * tasks it returns item ids only. GetItem decodes each item id into a folder id and an item part,
 * groups the items by folder path, then hands each group to a helper for that folder kind. Every
 * helper appends to two parallel lists, response messages and their element-name choices, which
 * are serialized side by side and so must stay the same length and in the same order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Security;
using RenbeRix.HelperClasses;
using System.Xml;
using System.Xml.Serialization;
using ZallaLio.Config.Messages;
using TaskData = EvbeDex.ZallaLio.MailStore.TaskData;
using TaskEventData = EvbeDex.ZallaLio.MailStore.TaskEventData;
using ZallaLio.Config.Calendaring;
using EvbeDex.Standards.Calendaring;
using ZallaLio.RemoteInterface.DataClasses;
using RenbeRix.HelperClasses.Misc;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using EWS;

namespace RenbeRix.EWS
{
    // RenbeRix.HelperClasses and .Misc both hold a Utility; the EWS log is .Misc's (as EwsFolderFunctions names it).
    using Utility = RenbeRix.HelperClasses.Misc.Utility;

    public partial class EwsItemFunctions
    {
        #region FindItem

        /// <summary>
        /// Returns null when the caller fails authentication. Otherwise each FolderIdType parent
        /// yields exactly one response message, and a distinguished calendar id yields an empty
        /// success. Any other distinguished folder id adds no message, so the response can hold
        /// fewer messages than the request named folders.
        /// </summary>
        public FindItemResponseType FindItem(FindItemType request)
        {
            UserData currentUser;
            if (!AuthenticateUser(HttpContext.Current, out currentUser))
            {
                ExchangeHelpers.CatchReturnNull();
                return null;
            }

            // Default paging size
            int numberOfItems = 32767;
            // Without an IndexedPageViewType the offset stays 0, so a mail folder is read from its
            // lowest UID up to 32767 messages.
            uint offset = 0;
            // Assigned from HighestUID before any read, and only read inside the mail-folder
            // branch.
            uint checkpoint;
            // Shared across all parent folders in the loop and never reset. Once one folder fills
            // a page, every later mail folder also reports that it does not include the last item.
            bool more = false;

            // Only an indexed page view changes the paging values; any other view type keeps the
            // defaults.
            var shape = request.Item as IndexedPageViewType;
            if (shape != null)
            {
                // When MaxEntriesReturned is not specified the page holds 512 items; when it is
                // specified, that number is used as given. For example, MaxEntriesReturned = 2
                // makes the page stop after two messages are placed.
                numberOfItems = shape.MaxEntriesReturnedSpecified ? shape.MaxEntriesReturned : 512;
                // The offset is not a position in a list. It is passed on as a UID, so only
                // messages after that UID are asked for.
                offset = (uint)shape.Offset;
            }

            // The request is logged before any store access, so even a request that later fails
            // leaves a trace.
            ExchangeHelpers.AddLog(currentUser, request);

            FindItemResponseType findItemResponse = new FindItemResponseType();
            findItemResponse.ResponseMessages = new ArrayOfResponseMessagesType();

            List<ResponseMessageType> responseMessages = new List<ResponseMessageType>();
            // Holds one choice entry for each entry in responseMessages; both lists must be
            // appended together.
            List<ItemsChoiceType4> responseTypes = new List<ItemsChoiceType4>();

            // Each parent folder is handled on its own, and its result is appended in request
            // order.
            foreach (var folderRequest in request.ParentFolderIds)
            {
                FindItemResponseMessageType frmt = new FindItemResponseMessageType();

                // An exact type comparison, so only a plain FolderIdType enters this branch; any
                // other id type goes to the calendar check.
                if (folderRequest.GetType() == typeof(FolderIdType))
                {
                    string folderPath = ((FolderIdType)folderRequest).Id;
                    // Turns the opaque folder id from the client into the store path that the
                    // branches below test.
                    string realFolderPath = RemoteWrapper.GetFolderPathFromID(currentUser, folderPath);
                    string ownerEmail = currentUser.EmailAddress;

                    // Public folder paths take the form "publicfoldersroot*\owner|path". For
                    // example, "publicfoldersroot*\team|Inbox" under domain d gives the owner
                    // team@d and the path Inbox. A path without '|' throws
                    // IndexOutOfRangeException here, and this call does not catch it.
                    if (realFolderPath.StartsWith("publicfoldersroot*\\"))
                    {
                        var folderParts = realFolderPath.Replace("publicfoldersroot*\\", "").Split('|');
                        ownerEmail = folderParts[0] + "@" + currentUser.Domain;
                        realFolderPath = folderParts[1];
                    }

                    // A path with no '*' is a real mail folder. Special stores are marked by names
                    // such as "contacts*".
                    if (!realFolderPath.Contains('*'))
                    {
                        // Gets the message list after the offset UID, plus the folder's highest
                        // UID.
                        MessagesSince messages = RemoteWrapper.GetMessagesAfterUID(currentUser, ownerEmail, realFolderPath, offset);
                        // If no message is placed on the page, the offset sent back is the
                        // folder's highest UID.
                        checkpoint = messages.HighestUID;

                        frmt.RootFolder = new FindItemParentType();
                        frmt.RootFolder.Item = new ArrayOfRealItemsType();

                        List<MessageType> temporaryMessages = new List<MessageType>();

                        if (messages.Messages.Count > 0)
                        {
                            // The messages are walked from the start of the list forwards, so each
                            // page is filled oldest-first. The checkpoint therefore ends on the
                            // last UID placed in the page.
                            for (int i = 0; i < messages.Messages.Count; i++)
                            {
                                MessageSinceInfo messageInfo = messages.Messages[i];
                                try
                                {
                                    // Each message is fetched one by one, so a page of n messages
                                    // costs n store calls.
                                    MessageData message = RemoteWrapper.GetMessage(currentUser, ownerEmail, realFolderPath, messageInfo.UID, false);

                                    MessageType messageType;
                                    // A calendar sub-part makes the item a meeting type, picked by
                                    // its METHOD value. For example, "CANCEL" gives
                                    // MeetingCancellationMessageType, while a missing method
                                    // becomes "" and falls to the generic MeetingMessageType.
                                    var calPart = message.FindCalendarSubPart(message.mainPart);
                                    if (calPart != null)
                                    {
                                        var method = (calPart.method ?? "");
                                        if (method.EqualsInvariant("REQUEST"))
                                        {
                                            messageType = new MeetingRequestMessageType();
                                        }
                                        else if (method.EqualsInvariant("CANCEL"))
                                        {
                                            messageType = new MeetingCancellationMessageType();
                                        }
                                        else if (method.EqualsInvariant("REPLY"))
                                        {
                                            messageType = new MeetingResponseMessageType();
                                        }
                                        else
                                        {
                                            messageType = new MeetingMessageType();
                                        }
                                    }
                                    else
                                    {
                                        messageType = new MessageType();
                                    }

                                    // The last argument is null for the caller's own folders and
                                    // the owner's user record for a public folder owned by someone
                                    // else. That record is looked up again for every message.
                                    SetItemProperties(request.ItemShape, message, ref messageType, realFolderPath, (ownerEmail.EqualsInvariant(currentUser.EmailAddress)) ? null : RemoteWrapper.GetUser(currentUser, ownerEmail));
                                    temporaryMessages.Add(messageType);

                                    //set checkpoint
                                    checkpoint = messageInfo.UID;

                                    // The page is full once it holds the requested count. For
                                    // example, with a limit of 2 and UIDs 5, 7 and 9, the page
                                    // stops after 7, sets more, and returns 7 as the next offset.
                                    // A page that fills on the folder's last message still reports
                                    // more.
                                    if (temporaryMessages.Count >= numberOfItems)
                                    {
                                        more = true;
                                        break;
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // A failing message is logged and skipped. It does not count
                                    // toward the page and does not move the checkpoint.
                                    AddDebugLog(ex.ToString());
                                }
                            }
                        }

                        ((ArrayOfRealItemsType)frmt.RootFolder.Item).Items = temporaryMessages.ToArray();
                        // More items are reported only when the loop stopped on a full page.
                        frmt.RootFolder.IncludesLastItemInRange = !more;
                        frmt.RootFolder.IncludesLastItemInRangeSpecified = true;
                        // This is the number of items on this page, not the number of messages in
                        // the folder.
                        frmt.RootFolder.TotalItemsInView = temporaryMessages.Count;
                        frmt.RootFolder.TotalItemsInViewSpecified = true;

                        if (request.Item is IndexedPageViewType)
                        {
                            // The checkpoint is a UID, cast from uint to int. A UID above
                            // int.MaxValue becomes a negative offset in the default unchecked
                            // context.
                            frmt.RootFolder.IndexedPagingOffset = (int)checkpoint;
                            frmt.RootFolder.IndexedPagingOffsetSpecified = true;
                        }

                        frmt.ResponseClass = ResponseClassType.Success;
                        frmt.ResponseCode = ResponseCodeType.NoError;
                        frmt.ResponseCodeSpecified = true;

                        responseMessages.Add(frmt);
                        responseTypes.Add(ItemsChoiceType4.FindItemResponseMessage);
                    }
                    else if (realFolderPath == "contacts*")
                    {
                        ContactData[] contacts;
                        ContactGroupData[] groups;
                        ContactGroupData personalInfo;
                        // Loads the whole address book of the owner, who can be another user for a
                        // public folder. Groups and personal info are fetched but not used.
                        RemoteWrapper.GetAddressBook(currentUser, ownerEmail, out contacts, out groups, out personalInfo);
                        var response = new FindItemResponseMessageType
                        {
                            RootFolder = new FindItemParentType
                            {
                                Item = new ArrayOfRealItemsType()
                            }
                        };

                        // Each contact gets only an item id built from its Guid and the
                        // "contacts*" marker. The client must call GetItem to get any fields.
                        var realContacts = contacts.Select(contact => new ContactItemType
                        {
                            ItemId = new ItemIdType
                            {
                                Id = GenerateItemID(contact.Guid, "contacts*")
                            }
                        }).ToList();
                        ((ArrayOfRealItemsType)response.RootFolder.Item).Items = realContacts.ToArray();
                        // Every contact is returned at once, so this list is never paged and
                        // always includes the last item.
                        response.RootFolder.TotalItemsInView = realContacts.Count;
                        response.RootFolder.TotalItemsInViewSpecified = true;
                        response.RootFolder.IncludesLastItemInRange = true;
                        response.RootFolder.IncludesLastItemInRangeSpecified = true;

                        frmt.ResponseClass = ResponseClassType.Success;
                        frmt.ResponseCode = ResponseCodeType.NoError;
                        frmt.ResponseCodeSpecified = true;
                        responseMessages.Add(response);
                        responseTypes.Add(ItemsChoiceType4.FindItemResponseMessage);
                    }
                    else if (realFolderPath == "globaladdresslist*")
                    {
                        ContactData[] contacts;
                        ContactGroupData[] groups;
                        // The address book of the caller's whole domain is read, whatever owner
                        // the folder path named.
                        RemoteWrapper.GetDomainAddressBook(currentUser, currentUser.Domain, out contacts, out groups);

                        FindItemResponseMessageType itrMessage = new FindItemResponseMessageType();
                        itrMessage.RootFolder = new FindItemParentType();
                        itrMessage.RootFolder.Item = new ArrayOfRealItemsType();

                        // Id-only items again, here marked with "globaladdresslist*" so GetItem
                        // can send them to the GAL lookup.
                        var realContacts = contacts.Select(contact => new ContactItemType
                        {
                            ItemId = new ItemIdType { Id = GenerateItemID(contact.Guid, "globaladdresslist*") }
                        }).ToList();

                        ((ArrayOfRealItemsType)itrMessage.RootFolder.Item).Items = realContacts.ToArray();
                        itrMessage.RootFolder.TotalItemsInView = realContacts.Count;
                        itrMessage.RootFolder.TotalItemsInViewSpecified = true;
                        itrMessage.RootFolder.IncludesLastItemInRange = true;
                        itrMessage.RootFolder.IncludesLastItemInRangeSpecified = true;
                        frmt.ResponseClass = ResponseClassType.Success;
                        frmt.ResponseCode = ResponseCodeType.NoError;
                        frmt.ResponseCodeSpecified = true;
                        responseMessages.Add(itrMessage);
                        responseTypes.Add(ItemsChoiceType4.FindItemResponseMessage);
                    }
                    else if (realFolderPath == "tasks*")
                    {

                        FindItemResponseMessageType itrMessage = new FindItemResponseMessageType();
                        itrMessage.RootFolder = new FindItemParentType();
                        itrMessage.RootFolder.Item = new ArrayOfRealItemsType();

                        List<TaskType> temporaryTasks = new List<TaskType>();

                        // Tasks are read for the caller's own address with an empty filter, even
                        // when ownerEmail was changed to a public-folder owner.
                        TaskData someTasks = RemoteWrapper.GetTasks(currentUser, currentUser.Domain, currentUser.EmailAddress, "");

                        // A null result or a null event list gives an empty, successful list
                        // rather than an error.
                        if (someTasks != null && someTasks.Events != null)
                        {
                            var clonedTasks = someTasks.Events.Clone();
                            temporaryTasks.AddRange(clonedTasks.Select(task => new TaskType
                            {
                                ItemId = new ItemIdType
                                {
                                    Id = GenerateItemID(task.UID, "tasks*")
                                }
                            }));

                        }

                        ((ArrayOfRealItemsType)itrMessage.RootFolder.Item).Items = temporaryTasks.ToArray();
                        itrMessage.RootFolder.TotalItemsInView = temporaryTasks.Count;
                        itrMessage.RootFolder.TotalItemsInViewSpecified = true;
                        itrMessage.RootFolder.IncludesLastItemInRange = true;
                        itrMessage.RootFolder.IncludesLastItemInRangeSpecified = true;

                        frmt.ResponseClass = ResponseClassType.Success;
                        frmt.ResponseCode = ResponseCodeType.NoError;
                        frmt.ResponseCodeSpecified = true;
                        responseMessages.Add(itrMessage);
                        responseTypes.Add(ItemsChoiceType4.FindItemResponseMessage);
                    }
                    else
                    {
                        // Any other '*' path is unknown, so the client receives a folder-not-found
                        // error for this folder only.
                        FindItemResponseMessageType itrMessage2 = new FindItemResponseMessageType();
                        itrMessage2.ResponseCode = ResponseCodeType.ErrorFolderNotFound;
                        itrMessage2.ResponseClass = ResponseClassType.Error;
                        itrMessage2.MessageText = "The specified object was not found in the store.";
                        itrMessage2.ResponseCodeSpecified = true;
                        responseMessages.Add(itrMessage2);
                        responseTypes.Add(ItemsChoiceType4.FindItemResponseMessage);
                    }

                }
                else if (folderRequest is DistinguishedFolderIdType && ((DistinguishedFolderIdType)folderRequest).Id == DistinguishedFolderIdNameType.calendar)
                {
                    // Calendar lookups through FindItem always return an empty, successful list.
                    FindItemResponseMessageType itrMessage = new FindItemResponseMessageType();
                    itrMessage.RootFolder = new FindItemParentType();
                    itrMessage.RootFolder.Item = new ArrayOfRealItemsType();

                    List<CalendarItemType> temporaryCalendars = new List<CalendarItemType>();

                    ((ArrayOfRealItemsType)itrMessage.RootFolder.Item).Items = temporaryCalendars.ToArray();
                    itrMessage.RootFolder.TotalItemsInView = temporaryCalendars.Count;
                    itrMessage.RootFolder.TotalItemsInViewSpecified = true;
                    itrMessage.RootFolder.IncludesLastItemInRange = true;
                    itrMessage.RootFolder.IncludesLastItemInRangeSpecified = true;

                    itrMessage.ResponseClass = ResponseClassType.Success;
                    itrMessage.ResponseCode = ResponseCodeType.NoError;
                    itrMessage.ResponseCodeSpecified = true;
                    responseMessages.Add(itrMessage);
                    responseTypes.Add(ItemsChoiceType4.FindItemResponseMessage);
                }

            }

            // Both arrays are built from lists that were appended in step, so message i pairs with
            // element name i.
            findItemResponse.ResponseMessages.Items = responseMessages.ToArray();
            findItemResponse.ResponseMessages.ItemsElementName = responseTypes.ToArray();

            // The finished response is logged as well, so request and response can be matched in
            // the log.
            ExchangeHelpers.AddLog(currentUser, findItemResponse);

            return findItemResponse;
        }

        #endregion

        #region GetItems

        /// <summary>
        /// Returns null when the caller fails authentication. Otherwise it yields error messages
        /// for undecodable or unmapped ids first, then messages from each folder helper in the
        /// order the folder groups are enumerated. Because of this, response order need not match
        /// the order of the requested ids.
        /// </summary>
        public GetItemResponseType GetItem(GetItemType request)
        {
            UserData currentUser;
            if (!AuthenticateUser(HttpContext.Current, out currentUser))
            {
                ExchangeHelpers.CatchReturnNull();
                return null;
            }

            ExchangeHelpers.AddLog(currentUser, request);

            var response = new GetItemResponseType();
            response.ResponseMessages = new ArrayOfResponseMessagesType();

            var responseMessages = new List<ResponseMessageType>();
            var responseTypes = new List<ItemsChoiceType4>();
            var taskData = new Dictionary<string, TaskData>();

            // MIME content is included only when the flag is both specified and true. The value is
            // kept in the _incMime field rather than passed to the helpers.
            _incMime = request.ItemShape.IncludeMimeContentSpecified && request.ItemShape.IncludeMimeContent;

            // One store call maps every folder id for the user, so decoding many ids costs no
            // extra lookups.
            var folderPathsByID = RemoteWrapper.GetFolderPathsForAllIds(currentUser);
            // Folder paths are grouped case-insensitively, so "Inbox" and "INBOX" share one group
            // and one helper call.
            var folderRequests = new Dictionary<string, List<EwsFolderRequestItemId>>(StringComparer.OrdinalIgnoreCase);
            // A set, so a bad id repeated in the request produces only one error message.
            var failedRequests = new HashSet<string>();
            // Collect into folder buckets
            foreach (var tempItemID in request.ItemIds)
            {
                // Any id that is not an ItemIdType is dropped without a response message.
                ItemIdType itemId = tempItemID as ItemIdType;
                if (itemId == null)
                    continue;

                // A decoded id has the form "folderId|itemPart". For example, "12|345" gives
                // folder id 12 and item 345. Any parts after the second are ignored.
                string decodedItemId = ExchangeHelpers.DecodeFrom64(itemId.Id);
                string[] parts = decodedItemId.Split('|');
                if (parts.Length < 2)
                {
                    failedRequests.Add(decodedItemId);
                    continue;
                }

                string folderID = parts[0];
                // Returns null for a folder id the user has no mapping for. Such an id then joins
                // the failures.
                string folderPath = folderPathsByID.GetValueOrDefault(folderID);
                if (folderPath == null)
                {
                    failedRequests.Add(decodedItemId);
                    continue;
                }

                List<EwsFolderRequestItemId> bucket;
                if (!folderRequests.TryGetValue(folderPath, out bucket))
                {
                    bucket = new List<EwsFolderRequestItemId>();
                    folderRequests[folderPath] = bucket;
                }
                // For an ordinary folder, the relative path and the full path are the same string.
                var requestInfo = new EwsFolderRequestItemId
                {
                    FullId = decodedItemId,
                    FullFolderPath = folderPath,
                    RelativeFolderPath = folderPath,
                    Owner = currentUser.EmailAddress,
                    ItemId = parts[1]
                };

                // This is the same public-folder split that FindItem uses, here stored on each
                // item request.
                if (folderPath.StartsWith("publicfoldersroot*\\"))
                {
                    var folderParts = folderPath.Replace("publicfoldersroot*\\", "").Split('|');
                    requestInfo.Owner = folderParts[0] + "@" + currentUser.Domain;
                    requestInfo.RelativeFolderPath = folderParts[1];
                }

                bucket.Add(requestInfo);
            }

            // Each failure is logged and then answered with ErrorItemNotFound, which carries the
            // decoded id and an empty MessageXml.
            foreach (var failedId in failedRequests)
            {
                Utility.AddEWSLog("ItemID [" + failedId + "] not found");
                ItemInfoResponseMessageType iirm = new ItemInfoResponseMessageType();
                iirm.ResponseClass = ResponseClassType.Error;
                iirm.ResponseCode = ResponseCodeType.ErrorItemNotFound;
                iirm.ResponseCodeSpecified = true;
                iirm.MessageText = "The specified object was not found in the store. ItemID [" + failedId + "]";
                iirm.DescriptiveLinkKey = 0;
                iirm.DescriptiveLinkKeySpecified = true;
                iirm.MessageXml = new ResponseMessageTypeMessageXml { Any = new XmlElement[0] };
                responseMessages.Add(iirm);
                responseTypes.Add(ItemsChoiceType4.GetItemResponseMessage);
            }

            foreach (var aFolderRequest in folderRequests)
            {
                var folderPath = aFolderRequest.Key;
                var itemIds = aFolderRequest.Value;

                string ownerEmail = currentUser.EmailAddress;
                string originalPath = folderPath;
                // The owner and relative path are worked out again from the group key and passed
                // to the helpers.
                if (originalPath.StartsWith("publicfoldersroot*\\"))
                {
                    var folderParts = originalPath.Replace("publicfoldersroot*\\", "").Split('|');
                    ownerEmail = folderParts[0] + "@" + currentUser.Domain;
                    originalPath = folderParts[1];
                }

                // Calendar paths match on their prefix, while the other special stores below must
                // match exactly.
                if (originalPath.StartsWithInvariant("calendar*"))
                {
                    GetItemCalendars(request, originalPath, currentUser, ownerEmail, itemIds, responseMessages, responseTypes, folderPath);
                }
                else if (originalPath == "contacts*")
                {
                    GetItemContacts(request, itemIds, currentUser, ownerEmail, folderPath, responseMessages, responseTypes);
                }
                else if (originalPath == "globaladdresslist*")
                {
                    GetItemGAL(request, itemIds, currentUser, originalPath, responseMessages, responseTypes, folderPath);
                }
                else if (originalPath == "tasks*")
                {
                    GetItemTasks(request, itemIds, taskData, originalPath, currentUser, ownerEmail, responseMessages, responseTypes, folderPath);
                }
                else if (originalPath == "notes*")
                {
                    GetItemNotes(request, itemIds, currentUser, responseMessages, responseTypes, folderPath);
                }
                else if (!originalPath.Contains('*'))
                {
                    // The relative path and the full path are passed in this order, which binds
                    // them to the helper's folderPath and originalPath parameters in turn.
                    GetItemEmail(request, itemIds, currentUser, ownerEmail, originalPath, folderPath, responseMessages, responseTypes);
                }
                else
                {
                    // An unrecognised '*' path gives one error for the whole group, however many
                    // item ids it holds, and names none of them.
                    ItemInfoResponseMessageType iirm = new ItemInfoResponseMessageType();
                    iirm.ResponseClass = ResponseClassType.Error;
                    iirm.ResponseCode = ResponseCodeType.ErrorItemNotFound;
                    iirm.ResponseCodeSpecified = true;
                    responseMessages.Add(iirm);
                    responseTypes.Add(ItemsChoiceType4.GetItemResponseMessage);
                }
            }

            response.ResponseMessages.Items = responseMessages.ToArray();
            response.ResponseMessages.ItemsElementName = responseTypes.ToArray();
            ExchangeHelpers.AddLog(currentUser, response);
            return response;

        }

        /// <summary>
        /// The store is read with folderPath, which holds the relative path, while originalPath
        /// holds the full mapped path and is used only in logs and errors. Each item id gets its
        /// own success or error message.
        /// </summary>
        void GetItemEmail(GetItemType request, List<EwsFolderRequestItemId> itemIds, UserData user, string ownerEmail, string folderPath, string originalPath, List<ResponseMessageType> rmt, List<ItemsChoiceType4> ict)
        {
            foreach (var itemId in itemIds)
            {
                try
                {
                    // The item part must parse as a uint UID. Text that is not a number throws
                    // FormatException, which is recorded as that item's error.
                    MessageData tempMessage = RemoteWrapper.GetMessage(user, ownerEmail, folderPath, uint.Parse(itemId.ItemId), false);

                    if(tempMessage.uid == 0) // uid 0 means email doesn't exist. Indicate failure
                    {
                        Utility.AddEWSLog("GetItem not found - Folder [" + originalPath + "] fullid [" + itemId.FullId + "] itemID [" + itemId.ItemId + "]");

                        ItemInfoResponseMessageType iirm = new ItemInfoResponseMessageType();
                        iirm.ResponseClass = ResponseClassType.Error;
                        iirm.ResponseCode = ResponseCodeType.ErrorItemNotFound;
                        iirm.ResponseCodeSpecified = true;
                        iirm.MessageText = "The specified object was not found in the store. ItemID [" + itemId.ItemId + "]";
                        iirm.DescriptiveLinkKey = 0;
                        iirm.DescriptiveLinkKeySpecified = true;
                        iirm.MessageXml = new ResponseMessageTypeMessageXml { Any = new XmlElement[0] };
                        rmt.Add(iirm);
                        ict.Add(ItemsChoiceType4.GetItemResponseMessage);
                        continue;
                    }

                    MessageType tempMessageType;
                    var calPart = tempMessage.FindCalendarSubPart(tempMessage.mainPart);
                    if (calPart != null)
                    {
                        var method = (calPart.method ?? "");
                        if (method.EqualsInvariant("REQUEST"))
                        {
                            tempMessageType = new MeetingRequestMessageType();
                        }
                        else if (method.EqualsInvariant("CANCEL"))
                        {
                            tempMessageType = new MeetingCancellationMessageType();
                        }
                        else if (method.EqualsInvariant("REPLY"))
                        {
                            tempMessageType = new MeetingResponseMessageType();
                        }
                        else
                        {
                            tempMessageType = new MeetingMessageType();
                        }
                    }
                    else
                    {
                        tempMessageType = new MessageType();
                    }

                    // Unlike FindItem, the owner is compared here with plain, exact string
                    // equality.
                    SetItemProperties(request.ItemShape, tempMessage, ref tempMessageType, folderPath, (ownerEmail == user.EmailAddress) ? null : RemoteWrapper.GetUser(user, ownerEmail));

                    ItemInfoResponseMessageType itemInfo = new ItemInfoResponseMessageType();
                    
                    itemInfo.Items = new ArrayOfRealItemsType 
                    {
                        Items = new ItemType[] { tempMessageType }
                    };
                    itemInfo.ResponseClass = ResponseClassType.Success;
                    itemInfo.ResponseCode = ResponseCodeType.NoError;
                    itemInfo.ResponseCodeSpecified = true;

                    rmt.Add(itemInfo);
                    ict.Add(ItemsChoiceType4.GetItemResponseMessage);
                }
                catch(Exception ex)
                {
                    // Any failure in fetching or mapping is recorded for this item only, and the
                    // remaining ids are still processed.
                    RecordGetItemException(originalPath, itemId, ex, rmt, ict);
                }
            }
        }

        /// <summary>
        /// Notes are always read from the caller's own address, and SetNoteProperties is given the
        /// fixed "notes*" folder name. The last parameter receives the full folder path and is used
        /// only when recording errors.
        /// </summary>
        void GetItemNotes(GetItemType request, List<EwsFolderRequestItemId> itemIds, UserData user, List<ResponseMessageType> rmt, List<ItemsChoiceType4> ict, string originalPath)
        {
            foreach(var itemId in itemIds)
            {
                ItemInfoResponseMessageType itemInfo = new ItemInfoResponseMessageType();
                try
                {
                    MessageType note = new MessageType();

                    // The item part is passed to the store as a note key with no parsing.
                    var realNote = RemoteWrapper.GetNote(user, user.EmailAddress, itemId.ItemId);

                    SetNoteProperties(request.ItemShape, realNote, ref note, "notes*");

                    itemInfo.Items = new ArrayOfRealItemsType
                    {
                        Items = new ItemType[] { note }
                    };
                    itemInfo.ResponseClass = ResponseClassType.Success;
                    itemInfo.ResponseCode = ResponseCodeType.NoError;
                    itemInfo.ResponseCodeSpecified = true;

                    rmt.Add(itemInfo);
                    ict.Add(ItemsChoiceType4.GetItemResponseMessage);
                }
                catch (Exception ex)
                {
                    RecordGetItemException(originalPath, itemId, ex, rmt, ict);
                }
            }
        }

        /// <summary>
        /// The folderPath parameter holds the relative path, for example "tasks*", and is the cache
        /// key. The cache dictionary belongs to the GetItem call and is shared by all task groups
        /// in that request.
        /// </summary>
        void GetItemTasks(GetItemType request, List<EwsFolderRequestItemId> itemIds, Dictionary<string, TaskData> cachedTaskData, string folderPath, UserData user, string ownerEmail, List<ResponseMessageType> rmt, List<ItemsChoiceType4> ict, string originalPath)
        {
            foreach (var itemId in itemIds)
            {
                ItemInfoResponseMessageType itemInfo = new ItemInfoResponseMessageType();
                try
                {
                    TaskType task = new TaskType();

                    // Task data is fetched once per cache key and reused for every later item with
                    // the same key.
                    var taskData = cachedTaskData.GetValueOrDefault(folderPath);
                    if (taskData == null)
                    {
                        // Unlike FindItem, this passes only the owner's local part, the text
                        // before '@'. If GetTasks returns null, null is cached, the lookup misses
                        // again and the store is read again for the next item.
                        taskData = RemoteWrapper.GetTasks(user, user.Domain, ownerEmail.Split('@')[0], "");
                        cachedTaskData[folderPath] = taskData;
                    }
                    var taskObj = VCalendar.Parse(taskData.Events.FirstOrDefault(a => a.UID == itemId.ItemId).Data).TodoList[0];

                    // Passes the owner's user record only when the owner differs from the caller,
                    // using the same case-insensitive comparison as FindItem.
                    SetTaskProperties(request.ItemShape, taskObj, ref task, ownerEmail.EqualsInvariant(user.EmailAddress) ? null : RemoteWrapper.GetUser(user, ownerEmail));

                    itemInfo.Items = new ArrayOfRealItemsType
                    {
                        Items = new ItemType[] { task }
                    };
                    itemInfo.ResponseClass = ResponseClassType.Success;
                    itemInfo.ResponseCode = ResponseCodeType.NoError;
                    itemInfo.ResponseCodeSpecified = true;
                    rmt.Add(itemInfo);
                    ict.Add(ItemsChoiceType4.GetItemResponseMessage);
                }
                catch (Exception ex)
                {
                    RecordGetItemException(originalPath, itemId, ex, rmt, ict);
                }
            }
        }
        
        /// <summary>
        /// The domain address book is loaded once for the whole group, and each id is then matched
        /// against it by Guid. Here folderPath is "globaladdresslist*" and originalPath is the full
        /// path used in error records.
        /// </summary>
        void GetItemGAL(GetItemType request, List<EwsFolderRequestItemId> itemIds, UserData user, string folderPath, List<ResponseMessageType> rmt, List<ItemsChoiceType4> ict, string originalPath)
        {
            ContactData[] contacts;
            ContactGroupData[] groups;
            RemoteWrapper.GetDomainAddressBook(user, user.Domain, out contacts, out groups);

            foreach (var itemId in itemIds)
            {
                ItemInfoResponseMessageType iirm = new ItemInfoResponseMessageType();
                try
                {
                    // Text body output is requested through the _txtBodyType field. It is only
                    // ever set to true here and is not cleared in this file.
                    if (request.ItemShape.BodyTypeSpecified && request.ItemShape.BodyType == BodyTypeResponseType.Text)
                    {
                        _txtBodyType = true;
                    }

                    ContactItemType citType = new ContactItemType();
                    // An id with no matching Guid still gets a success message, but with an empty
                    // ContactItemType.
                    var contact = contacts.FirstOrDefault(p => p.Guid == itemId.ItemId);
                    if (contact != null)
                    {
                        SetContactProperties(request.ItemShape, contact, ref citType, folderPath, null);
                    }

                    iirm.Items = new ArrayOfRealItemsType
                    {
                        Items = new ItemType[] { citType }
                    };
                    iirm.ResponseClass = ResponseClassType.Success;
                    iirm.ResponseCode = ResponseCodeType.NoError;
                    iirm.ResponseCodeSpecified = true;

                    rmt.Add(iirm);
                    ict.Add(ItemsChoiceType4.GetItemResponseMessage);
                }
                catch (Exception ex)
                {
                    RecordGetItemException(originalPath, itemId, ex, rmt, ict);
                }
            }
        }

        /// <summary>
        /// Contacts are read from the owner's address book. The originalPath parameter receives the
        /// full mapped path, which is given to SetContactProperties and used in error records.
        /// </summary>
        void GetItemContacts(GetItemType request, List<EwsFolderRequestItemId> itemIds, UserData user, string ownerEmail, string originalPath, List<ResponseMessageType> rmt, List<ItemsChoiceType4> ict)
        {
            // One batched store call fetches every requested contact in the group, keyed by item
            // part.
            var datas = RemoteWrapper.GetSpecificAddressBookContacts(user, ownerEmail, itemIds.Select(p => p.ItemId).ToList());
            foreach (var tempItemId in itemIds)
            {
                ItemInfoResponseMessageType iirm = new ItemInfoResponseMessageType();
                try
                {
                    if (request.ItemShape.BodyTypeSpecified && request.ItemShape.BodyType == BodyTypeResponseType.Text)
                    {
                        _txtBodyType = true;
                    }

                    ContactItemType citType = new ContactItemType();
                    // If this lookup fails for an id, the exception is recorded for that item
                    // only, and the other contacts still return.
                    var contactData = datas[tempItemId.ItemId];
                    SetContactProperties(request.ItemShape, contactData, ref citType, originalPath, (ownerEmail.EqualsInvariant(user.EmailAddress) ? null : RemoteWrapper.GetUser(user, ownerEmail)));

                    iirm.Items = new ArrayOfRealItemsType
                    {
                        Items = new ItemType[] { citType }
                    };
                    iirm.ResponseClass = ResponseClassType.Success;
                    iirm.ResponseCode = ResponseCodeType.NoError;
                    iirm.ResponseCodeSpecified = true;

                    rmt.Add(iirm);
                    ict.Add(ItemsChoiceType4.GetItemResponseMessage);
                }
                catch (Exception ex)
                {
                    RecordGetItemException(originalPath, tempItemId, ex, rmt, ict);
                }
            }
        }
        #endregion
    }
}
