using ZallaLio.Config.Calendaring;
using EvbeDex.Standards.Calendaring;
using TaskData = EvbeDex.ZallaLio.MailStore.TaskData;
using TaskEventData = EvbeDex.ZallaLio.MailStore.TaskEventData;
using ZallaLio.RemoteInterface.DataClasses;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Misc;
using EvbeDex.Common.Text;
using EvbeDex.ZallaLio.Mime;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Web;
using System.Xml.Serialization;
using ZallaLio.RemoteInterface.Sharing;
using EWS;

namespace RenbeRix.EWS
{
    // RenbeRix.HelperClasses and .Misc both hold a Utility; the EWS log is .Misc's (as EwsFolderFunctions names it).
    using Utility = RenbeRix.HelperClasses.Misc.Utility;

    // Desc  : Item function related methods (Copy, Create, Update, Get, Delete)
    public partial class EwsItemFunctions
    {

        /// <summary>
        /// Static helper that appends one response message and one CreateItemResponseMessage name
        /// per recognised disposition. The From header, recipient list and Bcc handling all work on
        /// the raw text before the disposition switch, so every send or save path gets the same
        /// rewritten MIME.
        /// </summary>
        private static void CreateMessageItem(CreateItemType request, MessageType createItem, UserData user, List<ResponseMessageType> rmt, List<ItemsChoiceType4> ict)
        {
            // Check to see if the message needs to have the From header added
            bool addFromHeader = false;
            string mimeDataRaw = ExchangeHelpers.DecodeFrom64(createItem.MimeContent.Value);
            // Regex.Split cuts at every blank line, not only the first, so element 0 is the header
            // block. Rejoining with the same separator below restores the rest unchanged. For
            // example "To: a\r\n\r\nHi\r\n\r\nBye" gives three parts.
            string[] mimeDataRawSections = Regex.Split(mimeDataRaw, "\r\n\r\n");
            RFC2822Header mh = new RFC2822Header(mimeDataRawSections[0]);
            // A From header is added only when the MIME lacks one and the request carries a
            // Sender; an existing From is left as it is.
            if (String.IsNullOrEmpty(mh["from"]) && createItem.Sender != null)
            {
                addFromHeader = true;
            }

            // Get recipient email addresses
            List<String> recipients = new List<string>();
            // Addresses from the To, Cc and Bcc headers are added without de-duplication; only the
            // Bcc recipients from the request object are checked against the list before being
            // added.
            recipients.AddRange(EmailParser.GetEmailAddresses(mh["to"]));
            recipients.AddRange(EmailParser.GetEmailAddresses(mh["cc"]));
            recipients.AddRange(EmailParser.GetEmailAddresses(mh["bcc"]));
            if (createItem.BccRecipients != null)
            {
                foreach (EmailAddressType email in createItem.BccRecipients)
                {
                    if (!recipients.Contains(email.EmailAddress)) recipients.Add(email.EmailAddress);
                }
            }

            // Bcc addresses were already copied into recipients above, so whatever
            // StripBccFromHeader does to the header text, they stay in the envelope list passed to
            // the send calls.
            mimeDataRawSections[0] = ExchangeHelpers.StripBccFromHeader(mimeDataRawSections[0]);
            mimeDataRaw = String.Join("\r\n\r\n", mimeDataRawSections);

            String[] to = recipients.ToArray();

            // Prepending after the join places the From line at the very start of the header
            // block, ahead of all existing headers.
            if (addFromHeader)
            {
                mimeDataRaw = "From: " + createItem.Sender.Item.EmailAddress + "\r\n" + mimeDataRaw;
            }

            // Check for message disposition
            switch (request.MessageDisposition)
            {
                // Send message only
                case MessageDispositionType.SendOnly:
                    // The envelope sender is the authenticated user's address, not
                    // createItem.Sender. No item id comes back here, so the response carries no
                    // Items.
                    RemoteWrapper.SendMessage(user, user.EmailAddress, to, mimeDataRaw, false);
                    ItemInfoResponseMessageType iirmt = new ItemInfoResponseMessageType
                    {
                        ResponseClass = ResponseClassType.Success,
                        ResponseCode = ResponseCodeType.NoError
                    };
                    rmt.Add(iirmt);
                    ict.Add(ItemsChoiceType4.CreateItemResponseMessage);
                    break;
                // Send message and save a copy in sent items folder
                case MessageDispositionType.SendAndSaveCopy:
                    // The id returned by SendMessageGetID is base64-encoded before it becomes the
                    // ItemId of the saved copy.
                    string sentMsgID = ExchangeHelpers.EncodeTo64(RemoteWrapper.SendMessageGetID(user, user.EmailAddress, to, mimeDataRaw));
                    iirmt = new ItemInfoResponseMessageType
                    {
                        ResponseClass = ResponseClassType.Success,
                        ResponseCode = ResponseCodeType.NoError,
                        ResponseCodeSpecified = true,
                        Items = new ArrayOfRealItemsType
                        {
                            Items = new ItemType[]
                            {
	                            new MessageType
	                            {
                                    ItemId = new ItemIdType{ Id = sentMsgID }
                                }
                            }
                        }
                    };
                    rmt.Add(iirmt);
                    ict.Add(ItemsChoiceType4.CreateItemResponseMessage);
                    break;
                // Save message without sending
                case MessageDispositionType.SaveOnly:
                    // Get extended properties
                    bool isRead = true;
                    // The save date defaults to the local current time. Only the first extended
                    // property tagged "3590" replaces it, because of the break, and DateTime.Parse
                    // uses the current culture.
                    DateTime dt = DateTime.Now;
                    if (createItem.ExtendedProperty != null)
                    {
                        foreach (ExtendedPropertyType extProp in createItem.ExtendedProperty)
                        {
                            // Get DateTimeSent property
                            if (extProp.ExtendedFieldURI.PropertyTag == "3590")
                            {
                                dt = DateTime.Parse((String)extProp.Item);
                                break;
                            }
                        }
                    }

                    // If message is marked as read
                    if (createItem.IsReadSpecified)
                    {
                        isRead = createItem.IsRead; // Use property
                    }
                    else if (createItem.ExtendedProperty != null)
                    {
                        foreach (ExtendedPropertyType extProp in createItem.ExtendedProperty)
                        {
                            // Check extended property
                            if (extProp.ExtendedFieldURI.PropertyTag == "0xe07") // PR_MESSAGE_FLAGS
                            {
                                isRead = (String)extProp.Item == "1"; // 1 = Read flag
                            }
                        }
                    }
                    // SaveNewMessage returns a '|'-separated string. Element 0 is a folder path
                    // that GetFolderID turns into a folder id, and element 1 is parsed as a uint
                    // message number. GenerateMessageID combines the two into the ItemId returned
                    // below.
                    MessageFlagsUpdateData flags = new MessageFlagsUpdateData
                    {
                        IsSeen = (isRead) ? MessageFlagUpdateType.True : MessageFlagUpdateType.False
                    };
                    // Get folder path: a folder ID or a distinguished folder, Drafts when none is given
                    string folderPath = request.SavedItemFolderId == null || request.SavedItemFolderId.Item == null ? "Drafts" : SyncFolderPath(user, request.SavedItemFolderId.Item);
                    // Save message
                    string[] result = RemoteWrapper.SaveNewMessage(user, mimeDataRaw, flags, folderPath, dt).Split('|');

                    // Prepare result response
                    string id = ExchangeHelpers.GenerateMessageID(RemoteWrapper.GetFolderID(user, result[0]), uint.Parse(result[1]));
                    iirmt = new ItemInfoResponseMessageType
                    {
                        ResponseClass = ResponseClassType.Success,
                        ResponseCode = ResponseCodeType.NoError,
                        ResponseCodeSpecified = true,
                        Items = new ArrayOfRealItemsType
                        {
                            Items = new ItemType[]
                            {
	                            new MessageType
	                            {
                                    ItemId = new ItemIdType{ Id = id }
                                }
                            }
                        }
                    };
                    rmt.Add(iirmt);
                    ict.Add(ItemsChoiceType4.CreateItemResponseMessage);
                    break;
            }
        }

        /// <summary>
        /// The note itself is created by CreateNote. The ItemId is the returned guid, and the
        /// ChangeKey is the base64 form of its last-changed UTC time written in the invariant "u"
        /// universal sortable pattern.
        /// </summary>
        private void CreateNoteItem(ItemType createItem, List<ResponseMessageType> rmt, List<ItemsChoiceType4> ict)
        {
            NewNoteInfo result = CreateNote(createItem);

            ItemInfoResponseMessageType iirmt = new ItemInfoResponseMessageType
            {
                ResponseClass = ResponseClassType.Success,
                ResponseCode = ResponseCodeType.NoError,
                Items = new ArrayOfRealItemsType
                {
                    Items = new ItemType[]
                    {
	                    new ItemType
	                    {
                            ItemId = new ItemIdType
                            {
                                Id = result.guid,
                                ChangeKey = ExchangeHelpers.EncodeTo64(result.lastChangedUtc.ToString("u", CultureInfo.InvariantCulture))
                            }
                        }
                    }
                }
            };
            rmt.Add(iirmt);
            ict.Add(ItemsChoiceType4.CreateItemResponseMessage);
        }

        /// <summary>
        /// The default path "tasks*" is used when no folder is given. A public-folder path of the
        /// form "publicfoldersroot*\\sales|tasks*" is split on '|' after the prefix is removed,
        /// giving owner "sales@" plus the caller's domain and the folder part. The full path,
        /// prefix included, is what GenerateItemID later receives.
        /// </summary>
        private void CreateTaskItem(CreateItemType request, UserData user, TaskType taskItem, List<ResponseMessageType> rmt, List<ItemsChoiceType4> ict)
        {
            string path = request.SavedItemFolderId == null || request.SavedItemFolderId.Item == null ? "tasks*" : SyncFolderPath(user, request.SavedItemFolderId.Item);

            // Query users task list
            string ownerEmail = user.EmailAddress;
            string taskPath = path;
            if (taskPath.StartsWith("publicfoldersroot*\\"))
            {
                var subParse = taskPath.Replace("publicfoldersroot*\\", "").Split('|');
                ownerEmail = subParse[0] + "@" + user.Domain;
                taskPath = subParse[1];
            }

            // The owner is looked up through the caller's session, and the owner's whole task data
            // is loaded so the new event can be appended and written back as a unit.
            UserData acUser = RemoteWrapper.GetUser(user, ownerEmail);
            TaskData td = RemoteWrapper.GetTasks(user, acUser.Domain, acUser.UserName, "");

            // Create task event
            TaskEventData ted = new TaskEventData();
            VCalendar cal = new VCalendar();
            Todo todo = new Todo();
            ted.UID = Guid.NewGuid().ToString();
            todo.Summary = taskItem.Subject;
            todo.UID = ted.UID;
            todo.Class = ClassTypes.Public;
            todo.Contact = user.EmailAddress;
            todo.Created = new DateTimeZone(DateTime.UtcNow, "UTC");
            if (taskItem.Body != null)
            {
                todo.Description = taskItem.Body.Value;
                todo.HtmlBody = taskItem.Body.BodyType1 == BodyTypeType.HTML;
            }
            // Without PercentCompleteSpecified the default numeric value is not trusted and 0 is
            // written. Priority is always reset to 0 here.
            if (taskItem.PercentCompleteSpecified)
                todo.PercentComplete = (int)taskItem.PercentComplete;
            else
                todo.PercentComplete = 0;
            todo.Priority = 0;
            todo.LastModified = new DateTimeZone(DateTime.UtcNow, "UTC");
            if (taskItem.Categories != null)
                todo.Categories = String.Join(",", taskItem.Categories);

            if (taskItem.ExtendedProperty != null)
            {
                // Every matching reminder property clears AlarmList before adding its alarm, so
                // only the last match leaves an alarm. Its trigger is parsed with the invariant
                // culture and adjusted to UTC.
                foreach (ExtendedPropertyType extProp in taskItem.ExtendedProperty)
                {
                    // Reminder time
                    if (extProp.ExtendedFieldURI.PropertyIdSpecified && extProp.ExtendedFieldURI.PropertyId == 34050)
                    {
                        Alarm alarm = new Alarm();
                        todo.AlarmList.Clear();
                        alarm.Action = "DISPLAY";
                        alarm.Description = GlobalStrings.EmailReminderBody;
                        alarm.Summary = "{0}";
                        alarm.Trigger = new Alarm.AlarmTrigger(DateTime.Parse(extProp.Item.ToString(), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal));
                        todo.AlarmList.Add(alarm);
                    }
                }
            }

            switch (taskItem.Status)
            {
                case TaskStatusType.NotStarted:
                    todo.Status = EventStatus.NotStarted;
                    break;
                case TaskStatusType.InProgress:
                    todo.Status = EventStatus.InProgress;
                    break;
                case TaskStatusType.Completed:
                    todo.Status = EventStatus.Completed;
                    break;
                case TaskStatusType.WaitingOnOthers:
                    todo.Status = EventStatus.Tentative;
                    break;
                case TaskStatusType.Deferred:
                    todo.Status = EventStatus.None;
                    break;
            }

            // Start and due values are labelled "UTC" as given. This code does no time-zone
            // conversion on them.
            if (taskItem.StartDateSpecified)
                todo.DateStart = new DateTimeZone(taskItem.StartDate, "UTC");
            if (taskItem.DueDateSpecified)
                todo.Due = new DateTimeZone(taskItem.DueDate, "UTC");

            cal.TodoList.Add(todo);
            cal.Method = MethodTypes.REQUEST;
            ted.Data = cal.ToString();
            ted.NextEvent = DateTime.UtcNow;
            td.Events.Add(ted);

            ItemInfoResponseMessageType iirmt = null;
            // The write-back needs either matching addresses or a Tasks share with Full access
            // whose owner username plus "@" plus the caller's domain equals ownerEmail. Otherwise
            // nothing is written, the appended event is dropped with td, and an ErrorAccessDenied
            // message is returned.
            if (user.EmailAddress == acUser.EmailAddress)
                RemoteWrapper.UpdateTasks(user, user.Domain, user.UserName, "", td); // Our tasks
            else if (RemoteWrapper.GetSharesAvailableToUser(user).Where(x => x.ShareType == SharingItem.Tasks && x.Access == ShareAccess.Full && x.OwnerUsername + "@" + user.Domain == ownerEmail).FirstOrDefault() != null)
                RemoteWrapper.UpdateTasks(user, acUser.Domain, acUser.UserName, "", td);
            else
                iirmt = new ItemInfoResponseMessageType { ResponseClass = ResponseClassType.Error, ResponseCode = ResponseCodeType.ErrorAccessDenied, ResponseCodeSpecified = true, MessageText = "Access denied", DescriptiveLinkKey = 0, DescriptiveLinkKeySpecified = true };

            if (iirmt == null)
            {
                iirmt = new ItemInfoResponseMessageType
                {
                    ResponseClass = ResponseClassType.Success,
                    ResponseCode = ResponseCodeType.NoError,
                    ResponseCodeSpecified = true,
                    Items = new ArrayOfRealItemsType
                    {
                        Items = new ItemType[]
                        {
	                        new TaskType
	                        {
                                ItemId = new ItemIdType
                                {
                                    Id = GenerateItemID(ted.UID, path),
                                    ChangeKey = ExchangeHelpers.EncodeTo64(DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture))
                                }
                            }
                        }
                    }
                };
            }

            // Both the access-denied and success paths append exactly one message and one name,
            // keeping rmt and ict aligned.
            rmt.Add(iirmt);
            ict.Add(ItemsChoiceType4.CreateItemResponseMessage);
        }

        /// <summary>
        /// When authentication fails, the method calls CatchReturnNull and returns null, so nothing
        /// is logged and no response object is built. The request and the finished response are
        /// both logged.
        /// </summary>
        public CopyItemResponseType CopyItem(CopyItemType request)
        {
            UserData user;
            if (AuthenticateUser(HttpContext.Current, out user))
            {
                ExchangeHelpers.AddLog(user, request);
                CopyItemResponseType response = new CopyItemResponseType();
                response.ResponseMessages = new ArrayOfResponseMessagesType();
                List<ResponseMessageType> rmt = new List<ResponseMessageType>();
                List<ItemsChoiceType4> ict = new List<ItemsChoiceType4>();
                try
                {
                    string ownerEmail = user.EmailAddress;
                    // The destination must be a FolderIdType. Any other folder id type fails this
                    // cast, which the outer catch reports as ErrorFolderNotFound in a single
                    // message for the whole request.
                    string toDestFolder = RemoteWrapper.GetFolderPathFromID(user, ((FolderIdType)request.ToFolderId.Item).Id);
                    string target = toDestFolder;
                    // The same public-folder parsing as in CreateTaskItem: ownerEmail and target
                    // describe the destination, while toDestFolder keeps the unparsed path for
                    // building new ids.
                    if (target.StartsWith("publicfoldersroot*\\"))
                    {
                        var subParse = target.Replace("publicfoldersroot*\\", "").Split('|');
                        ownerEmail = subParse[0] + "@" + user.Domain;
                        target = subParse[1];
                    }

                    // A target containing '*', such as the "tasks*" and "notes*" forms used in
                    // this file, rejects the whole request with one error message, and no item is
                    // copied.
                    if (!target.Contains('*'))
                    {
                        foreach (BaseItemIdType bit in request.ItemIds)
                        {
                            // The check is an exact type match. Ids of any other type, including
                            // subclasses of ItemIdType, are passed over and produce no response
                            // message.
                            if (bit.GetType() == typeof(ItemIdType))
                            {
                                try
                                {
                                    // The decoded id is '|'-separated, with element 0 a folder id
                                    // and element 1 the message number. For example, "F1|42"
                                    // resolves folder F1 and copies message 42.
                                    string[] bitSplit = ExchangeHelpers.DecodeFrom64(((ItemIdType)bit).Id).Split('|');

                                    string owner = user.EmailAddress;
                                    string fromSourceFolder = RemoteWrapper.GetFolderPathFromID(user, bitSplit[0]);
                                    string source = fromSourceFolder;
                                    // The source owner is parsed separately from the destination
                                    // owner, so a copy can move between one user's public folders
                                    // and another's.
                                    if (source.StartsWith("publicfoldersroot*\\"))
                                    {
                                        var subParse = source.Replace("publicfoldersroot*\\", "").Split('|');
                                        owner = subParse[0] + "@" + user.Domain;
                                        source = subParse[1];
                                    }

                                    ItemInfoResponseMessageType iirmt;

                                    // A note source copies nothing. The original ItemId is echoed
                                    // back as a success, and continue skips the shared append at
                                    // the end of the loop body, since this branch has already
                                    // appended its own message.
                                    if (source == "notes*")
                                    {
                                        iirmt = new ItemInfoResponseMessageType
                                        {
                                            ResponseClass = ResponseClassType.Success,
                                            ResponseCodeSpecified = true,
                                            ResponseCode = ResponseCodeType.NoError,
                                            Items = new ArrayOfRealItemsType
                                            {
                                                Items = new MessageType[]
                                                {
                                                    new MessageType
                                                    {
                                                        ItemId = ((ItemIdType)bit)
                                                    }
                                                }
                                            }
                                        };

                                        rmt.Add(iirmt);
                                        ict.Add(ItemsChoiceType4.CopyItemResponseMessage);
                                        continue;
                                    }
                                    else
                                    {
                                        // One message number is copied per request id. An empty
                                        // result falls back to id 0, and the new ItemId is built
                                        // from the folder id of the unparsed destination path.
                                        uint[] newIds = RemoteWrapper.CopyMessage(user, owner, source, new uint[] { uint.Parse(bitSplit[1]) }, target, ownerEmail);
                                        uint newID = newIds.Length > 0 ? newIds[0] : 0;
                                        iirmt = new ItemInfoResponseMessageType
                                        {
                                            ResponseClass = ResponseClassType.Success,
                                            ResponseCodeSpecified = true,
                                            ResponseCode = ResponseCodeType.NoError,
                                            Items = new ArrayOfRealItemsType
                                            {
                                                Items = new MessageType[]
                                                {
                                                    new MessageType
                                                    {
                                                        ItemId = new ItemIdType
                                                        {
                                                            Id = ExchangeHelpers.GenerateMessageID(RemoteWrapper.GetFolderID(user, toDestFolder), newID)
                                                        }
                                                    }
                                                }
                                            }
                                        };
                                    }

                                    rmt.Add(iirmt);
                                    ict.Add(ItemsChoiceType4.CopyItemResponseMessage);
                                }
                                catch (Exception e)
                                {
                                    // A failure on one item is logged and reported as
                                    // ErrorMoveCopyFailed for that item only, and the loop carries
                                    // on with the next id.
                                    Utility.AddEWSLog("Exception [" + MethodBase.GetCurrentMethod().Name + "]: " + e.Message + "\r\n" + e.StackTrace);
                                    ItemInfoResponseMessageType iirmt = new ItemInfoResponseMessageType
                                    {
                                        ResponseClass = ResponseClassType.Error,
                                        ResponseCodeSpecified = true,
                                        ResponseCode = ResponseCodeType.ErrorMoveCopyFailed
                                    };
                                    rmt.Add(iirmt);
                                    ict.Add(ItemsChoiceType4.CopyItemResponseMessage);
                                }
                            }
                        }
                    }
                    else
                    {
                        ItemInfoResponseMessageType iirmt = new ItemInfoResponseMessageType
                        {
                            ResponseClass = ResponseClassType.Error,
                            ResponseCode = ResponseCodeType.ErrorMoveCopyFailed,
                            ResponseCodeSpecified = true,
                            MessageText = "Error, cannot copy item to target destination folder."
                        };
                        rmt.Add(iirmt);
                        ict.Add(ItemsChoiceType4.CopyItemResponseMessage);
                    }
                }
                catch (Exception e)
                {
                    // Anything thrown outside the per-item handler, such as resolving the
                    // destination folder, is reported as ErrorFolderNotFound. Any messages already
                    // collected stay in the response.
                    Utility.AddEWSLog("Exception [" + MethodBase.GetCurrentMethod().Name + "]: " + e.Message + "\r\n" + e.StackTrace);
                    ItemInfoResponseMessageType iirmt = new ItemInfoResponseMessageType
                    {
                        ResponseClass = ResponseClassType.Error,
                        ResponseCodeSpecified = true,
                        ResponseCode = ResponseCodeType.ErrorFolderNotFound,
                        MessageText = "Error, target folder not found."
                    };
                    rmt.Add(iirmt);
                    ict.Add(ItemsChoiceType4.CopyItemResponseMessage);
                }

                // The two lists become parallel arrays, where element i of ItemsElementName names
                // element i of Items, which is why every branch appends to both lists together.
                response.ResponseMessages.Items = rmt.ToArray();
                response.ResponseMessages.ItemsElementName = ict.ToArray();
                ExchangeHelpers.AddLog(user, response);
                return response;
            }
            ExchangeHelpers.CatchReturnNull();
            return null;
        }
    }
}
