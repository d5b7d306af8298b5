/*
 * Applies EWS UpdateItem changes to mail messages, contacts, tasks, calendar events and notes,
 * routing each change by the folder its item id points to. UpdateItem authenticates the caller,
 * then decodes each item id into a folder id and an item key and resolves the folder path through
 * RemoteWrapper. Paths with no '*' go to UpdateMessageProperties; starred paths select a contacts,
 * tasks, calendar, notes or global address list branch, and the ExchangeHelpers update methods
 * apply the change to the loaded data before it is written back. Items owned by another user are
 * reached only through a Full access share of the matching type. All items share one response
 * message, which stays null until a branch denies access.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using EvbeDex.Common.Text;
using ZallaLio.Config.Calendaring;
using EvbeDex.Standards.Calendaring;
using CalendarEvent = EvbeDex.Standards.Calendaring.Event;
using System.Reflection;
using ZallaLio.RemoteInterface.DataClasses;
using ZallaLio.RemoteInterface.Sharing;
using System.Xml.Serialization;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Misc;
using RenbeRix.HelperClasses.Messages;
using EWS;

namespace RenbeRix.EWS
{
    // RenbeRix.HelperClasses and .Misc both hold a Utility; the EWS log is .Misc's (as EwsFolderFunctions names it).
    using Utility = RenbeRix.HelperClasses.Misc.Utility;

    public partial class EwsItemFunctions
    {
        /// <summary>
        /// Builds a single UpdateItemResponseMessage for the whole request, however many item
        /// changes it carries. Items whose change succeeds are echoed back by id only, with no
        /// other properties filled in.
        /// </summary>
        public global::EWS.UpdateItemResponseType UpdateItem(global::EWS.UpdateItemType request)
        {
            UserData user;
            // When authentication fails, nothing is logged or changed, and the method falls
            // through to CatchReturnNull and returns null.
            if (AuthenticateUser(HttpContext.Current, out user))
            {
                // The raw request is logged before any change is made, and the response is logged
                // just before it is returned.
                ExchangeHelpers.AddLog(user, request);
                global::EWS.UpdateItemResponseType updateItemResponse = new global::EWS.UpdateItemResponseType();
                updateItemResponse.ResponseMessages = new global::EWS.ArrayOfResponseMessagesType();

                // This list and the one below always end up holding exactly one entry each,
                // because only one response message is built.
                List<global::EWS.ResponseMessageType> responseMessageTypeList = new List<global::EWS.ResponseMessageType>();
                List<global::EWS.ItemsChoiceType4> responseMessages = new List<global::EWS.ItemsChoiceType4>();
                // Collects a bare item, holding just its id, for each change that was saved. It is
                // sent back only if no branch reported an error.
                List<global::EWS.ItemType> updatedItems = new List<global::EWS.ItemType>();
                // Shared by every item in the loop. The first access denial sets it, and nothing
                // clears it afterwards, so a single denied item turns the whole response into that
                // error and the items in updatedItems are not reported.
                global::EWS.UpdateItemResponseMessageType updateItemResponseMessageType = null;

                // Each change runs in its own try block, so an exception in one item is logged and
                // the loop moves on to the next. The failed item is left out of updatedItems and
                // does not cause an error response.
                foreach (global::EWS.ItemChangeType itemChangeType in request.ItemChanges)
                {
                    try
                    {
                        // Only changes addressed by a plain ItemIdType are handled. Changes
                        // addressed any other way are skipped silently.
                        if (itemChangeType.Item.GetType() == typeof(global::EWS.ItemIdType))
                        {
                            string itemid = (itemChangeType.Item as global::EWS.ItemIdType).Id;

                            AddDebugLog("***UPDATE CALLED ON--" + itemid);
                            // The decoded id holds '|'-separated fields. tokens[0] is the folder
                            // id and tokens[1] is the item key. For example, a decoded "f1|42"
                            // gives folder id "f1" and key "42".
                            string[] tokens = ExchangeHelpers.DecodeFrom64(itemid).Split('|');

                            // ownerEmail defaults to the caller and is only changed by the public
                            // folder prefix below. The share checks in the contacts, tasks and
                            // calendar branches compare against it.
                            string ownerEmail = user.EmailAddress;
                            string folderPath = RemoteWrapper.GetFolderPathFromID(user, tokens[0]);
                            // A public folder path looks like the prefix followed by
                            // "owner|folder". After the prefix is removed, "sales|Inbox" gives
                            // ownerEmail "sales@" plus the caller's domain and folderPath "Inbox".
                            // Only the first two fields are used.
                            if (folderPath.StartsWith("publicfoldersroot*\\"))
                            {
                                string[] vals = folderPath.Replace("publicfoldersroot*\\", "").Split('|');
                                ownerEmail = vals[0] + "@" + user.Domain;
                                folderPath = vals[1];
                            }


                            // A path with no '*' is treated as a mail folder. The special folders
                            // are all marked by a '*' in their path.
                            if (!folderPath.Contains('*'))
                            {
                                // The item key is parsed as an unsigned message number, so a key
                                // that is not numeric throws here and the item is dropped by the
                                // catch below. The message is looked up in ownerEmail's folder.
                                UpdateMessageProperties(itemChangeType.Updates, folderPath, ownerEmail, uint.Parse(tokens[1]));

                                global::EWS.MessageType message = new global::EWS.MessageType()
                                {
                                    ItemId = new global::EWS.ItemIdType() { Id = itemid }
                                };
                                updatedItems.Add(message);
                            }
                            else
                            {
                                // Matched exactly, so a contacts path with anything after the '*'
                                // falls through every branch. Starred paths that no branch matches
                                // add nothing and report no error.
                                if (folderPath == "contacts*")
                                {
                                    // The first lookup always uses the caller's own address book,
                                    // whatever ownerEmail is.
                                    ContactData contact = RemoteWrapper.GetContact(user, user.EmailAddress, tokens[1]);
                                    string contactOwner = user.EmailAddress;

                                    // When the contact is missing and the owner is the caller, no
                                    // share check runs. The item is then skipped without an error
                                    // because contact stays null.
                                    if (contact == null && user.EmailAddress != ownerEmail)
                                    {
                                        ShareConnectorData[] shares = RemoteWrapper.GetSharesAvailableToUser(user);
                                        // Access to another user's contacts requires an AddressBook
                                        // share with Full access whose owner, combined with the
                                        // caller's domain, equals ownerEmail.
                                        if (shares.Where(x => x.ShareType == SharingItem.AddressBook && x.Access == ShareAccess.Full && x.OwnerUsername + "@" + user.Domain == ownerEmail).FirstOrDefault() != null)
                                        {
                                            // contactOwner moves to the owner only on this path,
                                            // and it decides which address book the saved contact
                                            // goes into.
                                            contact = RemoteWrapper.GetContactFromAddressBook(user, ownerEmail, tokens[1]);
                                            contactOwner = ownerEmail;
                                            // The share exists but the contact was not found in
                                            // the owner's book either, so the request is denied.
                                            if (contact == null)
                                            {
                                                updateItemResponseMessageType = new global::EWS.UpdateItemResponseMessageType()
                                                {
                                                    ResponseClass = global::EWS.ResponseClassType.Error,
                                                    ResponseCode = global::EWS.ResponseCodeType.ErrorAccessDenied,
                                                    ResponseCodeSpecified = true,
                                                    MessageText = "Access denied",
                                                    DescriptiveLinkKey = 0,
                                                    DescriptiveLinkKeySpecified = true
                                                };
                                            }
                                        }
                                        else
                                        {
                                            // No matching AddressBook share was found, so the
                                            // request is denied.
                                            updateItemResponseMessageType = new global::EWS.UpdateItemResponseMessageType()
                                            {
                                                ResponseClass = global::EWS.ResponseClassType.Error,
                                                ResponseCode = global::EWS.ResponseCodeType.ErrorAccessDenied,
                                                ResponseCodeSpecified = true,
                                                MessageText = "Access denied",
                                                DescriptiveLinkKey = 0,
                                                DescriptiveLinkKeySpecified = true
                                            };

                                        }
                                    }

                                    if (contact != null)
                                    {
                                        // The contact is changed in place through ref before its
                                        // timestamp is set, so the timestamp written always
                                        // reflects this save.
                                        ExchangeHelpers.UpdateContact(itemChangeType.Updates, ref contact);
                                        contact.LastModifiedUtc = DateTime.UtcNow;
                                        // The item is saved to the address book it was read from, so an
                                        // edit made through a share ends up in the owner's book
                                        // rather than the caller's.
                                        RemoteWrapper.AddContactToAddressBook(user, contactOwner, contact);

                                        global::EWS.ContactItemType messageType = new global::EWS.ContactItemType()
                                        {
                                            ItemId = new global::EWS.ItemIdType() { Id = itemid }
                                        };
                                        updatedItems.Add(messageType);
                                    }
                                }
                                if (folderPath == "tasks*")
                                {
                                    // Set to false only when the share check fails. It keeps the
                                    // task update from running against task data that was never
                                    // loaded.
                                    bool continueProcessing = true;

                                    // tasksUser picks whose task list is written back. It starts
                                    // as the caller and changes only when the owner differs.
                                    UserData tasksUser = user;
                                    EvbeDex.ZallaLio.MailStore.TaskData taskData = RemoteWrapper.GetTasks(user, user.Domain, user.UserName, "");
                                    // The null-conditional operators keep this first lookup from
                                    // throwing when the caller has no task data or no events.
                                    EvbeDex.ZallaLio.MailStore.TaskEventData eventData = taskData?.Events?.FirstOrDefault(x => x.UID == tokens[1]);

                                    if (eventData == null && user.EmailAddress != ownerEmail)
                                    {
                                        // The owner's user record is fetched before the share
                                        // check, so it is looked up even when access is then
                                        // denied.
                                        tasksUser = RemoteWrapper.GetUser(user, ownerEmail);
                                        if (RemoteWrapper.GetSharesAvailableToUser(user).Where(x => x.ShareType == SharingItem.Tasks && x.Access == ShareAccess.Full && x.OwnerUsername + "@" + user.Domain == ownerEmail).FirstOrDefault() != null)
                                        {
                                            taskData = RemoteWrapper.GetTasks(user, tasksUser.Domain, tasksUser.UserName, "");
                                        }
                                        else
                                        {
                                            updateItemResponseMessageType = new global::EWS.UpdateItemResponseMessageType()
                                            {
                                                ResponseClass = global::EWS.ResponseClassType.Error,
                                                ResponseCode = global::EWS.ResponseCodeType.ErrorAccessDenied,
                                                ResponseCodeSpecified = true,
                                                MessageText = "Access denied",
                                                DescriptiveLinkKey = 0,
                                                DescriptiveLinkKeySpecified = true
                                            };

                                            continueProcessing = false;
                                        }
                                    }

                                    if (continueProcessing)
                                    {
                                        // Looks the UID up again in whichever list is now loaded,
                                        // which is the owner's list after a successful share
                                        // check.
                                        EvbeDex.ZallaLio.MailStore.TaskEventData taskEventData = taskData.Events.FirstOrDefault(a => a.UID == tokens[1]);

                                        // Only the first to-do of the stored calendar is read and
                                        // copied.
                                        Todo todo = VCalendar.Parse(taskEventData.Data).TodoList[0];
                                        EvbeDex.ZallaLio.MailStore.TaskEventData newData = new EvbeDex.ZallaLio.MailStore.TaskEventData();
                                        VCalendar newCal = new VCalendar();

                                        Todo newTodo = new Todo()
                                        {
                                            UID = todo.UID,
                                            Categories = todo.Categories,
                                            Class = todo.Class,
                                            Created = todo.Created,
                                            DateStart = todo.DateStart,
                                            Description = todo.Description,
                                            Due = todo.Due,
                                            LastModified = new DateTimeZone(DateTime.UtcNow, "UTC"),
                                            Location = todo.Location,
                                            OrganizedBy = todo.OrganizedBy,
                                            PercentComplete = todo.PercentComplete,
                                            Priority = todo.Priority,
                                            Status = todo.Status,
                                            Summary = todo.Summary,
                                            TimeStamp = todo.TimeStamp,
                                            URL = todo.URL
                                        };

                                        todo.LastModified = new DateTimeZone(DateTime.UtcNow, "UTC");
                                        // UpdateTask edits the copy, so the changes appear only in
                                        // newTodo and in the calendar text built from it.
                                        ExchangeHelpers.UpdateTask(itemChangeType.Updates, ref newTodo);

                                        newCal.TodoList.Add(newTodo);
                                        // The rebuilt to-do is stored as a PUBLISH calendar
                                        // serialized to text. NextEvent is set to the time of the
                                        // update.
                                        newCal.Method = MethodTypes.PUBLISH;
                                        newData.Data = newCal.ToString();
                                        newData.UID = newTodo.UID;
                                        newData.NextEvent = DateTime.UtcNow;

                                        // The old entry is swapped for the new one in the loaded
                                        // list, and then the whole list is written back for
                                        // tasksUser.
                                        taskData.Events.Remove(taskEventData);
                                        taskData.Events.Add(newData);

                                        RemoteWrapper.UpdateTasks(user, tasksUser.Domain, tasksUser.UserName, "", taskData);

                                        global::EWS.TaskType found = new global::EWS.TaskType()
                                        {
                                            ItemId = new global::EWS.ItemIdType() { Id = itemid }
                                        };
                                        updatedItems.Add(found);

                                    }
                                }
                                if (folderPath.StartsWithInvariant("calendar*"))
                                {
                                    // Set to false only when the share check fails, which stops
                                    // the update from using the caller's own calendar for the
                                    // owner's item.
                                    bool continueProcessing = true;

                                    // calendarUser starts as the caller and switches to the owner only
                                    // after a share check. Its username picks the
                                    // calendar to save into, and its address decides who counts as
                                    // organizer and which attendee is excluded from the invite.
                                    UserData calendarUser = user;
                                    // A calendar path of the form "calendar*|Work" selects folder
                                    // id "Work". A path with no '|' uses the default "Calendar_"
                                    // folder.
                                    string calendarFolderID = folderPath.IndexOf('|') > -1 ? folderPath.Split('|')[1] : "Calendar_";
                                    CalendarData calendar = RemoteWrapper.GetCalendarEvents(user, user.Domain, user.UserName, calendarFolderID);

                                    // If nothing matches, eventData is null. If calendar is null,
                                    // the lookup throws, and the exception is caught per item.
                                    CalendarEventData eventData = calendar.FindEvent(tokens[1]);

                                    // As in the other branches, the owner's data is tried only
                                    // when the event is missing from the caller's calendar and the
                                    // item belongs to someone else.
                                    if (eventData == null && user.EmailAddress != ownerEmail)
                                    {
                                        if (RemoteWrapper.GetSharesAvailableToUser(user).Where(x => x.ShareType == SharingItem.Calendar && x.Access == ShareAccess.Full && x.OwnerUsername + "@" + user.Domain == ownerEmail).FirstOrDefault() != null)
                                        {
                                            // Once a Calendar share with Full access is
                                            // confirmed, the owner's events are loaded from the
                                            // same folder id.
                                            calendarUser = RemoteWrapper.GetUser(user, ownerEmail);
                                            // The owner's calendar is read using the caller's
                                            // domain together with the owner's username.
                                            calendar = RemoteWrapper.GetCalendarEvents(user, user.Domain, calendarUser.UserName, calendarFolderID);
                                        }
                                        else
                                        {
                                            updateItemResponseMessageType = new global::EWS.UpdateItemResponseMessageType()
                                            {
                                                ResponseClass = global::EWS.ResponseClassType.Error,
                                                ResponseCode = global::EWS.ResponseCodeType.ErrorAccessDenied,
                                                ResponseCodeSpecified = true,
                                                MessageText = "Access denied",
                                                DescriptiveLinkKey = 0,
                                                DescriptiveLinkKeySpecified = true
                                            };

                                            continueProcessing = false;
                                        }
                                    }

                                    if (continueProcessing)
                                    {
                                        // Changes are made to a copy of the list, and
                                        // calendar.Events is only replaced after the update has
                                        // been applied.
                                        System.Collections.ArrayList newEvents = new System.Collections.ArrayList(calendar.Events);
                                        // If no event has the UID, nothing is saved and nothing is
                                        // reported for the item.
                                        CalendarEventData calendarEvent = calendar.FindEvent(tokens[1]);

                                        // The event is looked up after the copy of the list is
                                        // taken, so the copy still holds the entry as it was
                                        // before the update.
                                        if (calendarEvent != null)
                                        {
                                            // The event data before the update is kept so that it
                                            // can be compared with the updated data when deciding
                                            // whether to send an invitation.
                                            string oldCalendarData = calendarEvent.Data;

                                            // The changes are applied through ref, and
                                            // LastModifiedUTC is stamped afterwards so the update
                                            // cannot overwrite it.
                                            ExchangeHelpers.UpdateCalendarItem(itemChangeType.Updates, ref calendarEvent);
                                            calendarEvent.LastModifiedUTC = DateTime.UtcNow;

                                            calendar.Events = newEvents;
                                            // The entry is put back under the event's UID after the
                                            // update, so any UID change made by the update replaces
                                            // the old entry.
                                            calendar.RemoveEvents(tokens[1]);
                                            calendar.SetEvent(calendarEvent);

                                            // The calendar is saved for calendarUser with the
                                            // caller's domain, and the change is tagged with the
                                            // "Sync-EWS-UpdateItem" source.
                                            RemoteWrapper.UpdateCalendarEvents(user, user.Domain, calendarUser.UserName, calendarFolderID, calendar, "Sync-EWS-UpdateItem", false);

                                            global::EWS.CalendarItemType updatedItem = new global::EWS.CalendarItemType()
                                            {
                                                ItemId = new global::EWS.ItemIdType() { Id = itemid }
                                            };
                                            // The item is reported as updated once the save call
                                            // returns. A later failure in the invitation step
                                            // below does not remove it.
                                            updatedItems.Add(updatedItem);

                                            // The invitation step works from the updated event
                                            // data, so attendees added by this change are
                                            // included.
                                            CalendarEvent newEvent = VCalendar.Parse(calendarEvent.Data).GetMainEvent();
                                            if (newEvent.AttendeeList != null)
                                            {
                                                // Collects every attendee address except
                                                // calendarUser's own. If calendarUser is the only
                                                // attendee, the list stays empty and no invitation
                                                // is sent.
                                                List<string> addresses = new List<string>();
                                                foreach (var att in newEvent.AttendeeList)
                                                {
                                                    string address = att.AddressStripped;
                                                    if (!address.EqualsInvariant(calendarUser.EmailAddress))
                                                    {
                                                        addresses.Add(address);
                                                    }
                                                }

                                                if (addresses.Count > 0)
                                                {
                                                    // An invitation is sent only when
                                                    // CheckCalendarEvents returns true for the old and
                                                    // new calendars and calendarUser is the organizer.
                                                    if (CheckCalendarEvents(VCalendar.Parse(oldCalendarData), VCalendar.Parse(calendarEvent.Data)))
                                                    {
                                                        // The organizer test is a substring match of
                                                        // calendarUser's address within the organizer
                                                        // address, not an exact comparison.
                                                        if (newEvent.OrganizedBy != null && newEvent.OrganizedBy.Address != null && newEvent.OrganizedBy.Address.ContainsInvariant(calendarUser.EmailAddress))
                                                        {
                                                            // The mail settings used for Reply-To, display name
                                                            // and text encoding are those of calendarUser, not
                                                            // of the caller.
                                                            UserMailSettingsData settings = RemoteWrapper.GetUsersMailSettings(user, calendarUser.EmailAddress);

                                                            // A blank Reply-To setting falls back to the
                                                            // caller's address, which differs from
                                                            // calendarUser's address when editing through a
                                                            // share.
                                                            string replyAddr = settings.ReplyToAddress.Trim();
                                                            if (replyAddr.Length == 0)
                                                                replyAddr = user.EmailAddress;

                                                            // Failures while building or sending the invitation
                                                            // are logged and swallowed. The calendar has already
                                                            // been saved and the item stays in the response.
                                                            try
                                                            {
                                                                String displayAs = settings.UserContactInfo.DisplayAs.Trim();
                                                                string fromAddress = calendarUser.EmailAddress;
                                                                // A display name of "Sales Team" makes the From
                                                                // header "\"Sales Team\" <address>". An empty name
                                                                // leaves the bare address.
                                                                if (displayAs.Length > 0)
                                                                {
                                                                    fromAddress = "\"" + displayAs + "\" <" + fromAddress + ">";
                                                                }

                                                                // The message body is the raw iCalendar text, sent
                                                                // as text/calendar with method REQUEST in the chosen
                                                                // text encoding using 8-bit transfer encoding.
                                                                EvbeDex.Common.MIME.MimeMessageCreator msgCreator = new EvbeDex.Common.MIME.MimeMessageCreator("text", "calendar; method=REQUEST", settings.TextEncoding, EvbeDex.Common.MIME.MIMETransferEncoding._8Bit);
                                                                msgCreator.Data = calendarEvent.Data;
                                                                msgCreator.From = fromAddress;
                                                                msgCreator.Subject = EvbeDex.Common.Text.Encoder.EncodeHeaderString(newEvent.Summary, settings.TextEncoding, "Subject: ").text;
                                                                msgCreator.Date = EvbeDex.Common.TextHelper.GetRFC822Date();
                                                                // The To header lists the attendees joined by
                                                                // commas, encoded for the text encoding in the
                                                                // settings.
                                                                msgCreator.To = ComposeHelper.GetEncodedEmailAddressList(addresses.ToArray().Join(","), settings.TextEncoding);
                                                                msgCreator.SetHeader("Reply-To", replyAddr);

                                                                // Sent from calendarUser's address to the same
                                                                // attendee list that the To header carries.
                                                                RemoteWrapper.SendMessage(user, calendarUser.EmailAddress, addresses.ToArray(), msgCreator.ToString(), true);
                                                            }
                                                            catch (Exception ex)
                                                            {
                                                                Utility.AddEWSLog("Exception [" + MethodBase.GetCurrentMethod().Name + "]: " + ex.Message + "\r\n" + ex.StackTrace);
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                // Notes are always read from and saved to the caller's own notes.
                                // This branch has no owner or share handling.
                                if (folderPath.EqualsInvariant("notes*"))
                                {
                                    ZallaLio.RemoteInterface.DataClasses.NoteData noteData = RemoteWrapper.GetNote(user, user.EmailAddress, tokens[1]);
                                    // The loaded note is updated through ref and then written back
                                    // whole.
                                    ExchangeHelpers.UpdateNotes(itemChangeType.Updates, ref noteData);

                                    RemoteWrapper.UpdateNote(user, user.EmailAddress, noteData);

                                    global::EWS.ItemType found = new global::EWS.ItemType()
                                    {
                                        ItemId = new global::EWS.ItemIdType() { Id = itemid }
                                    };
                                    updatedItems.Add(found);
                                }
                                // The global address list is read-only here, so any update aimed
                                // at it gets an access denial for the whole response.
                                if (folderPath.EqualsInvariant("globaladdresslist*"))
                                {
                                    updateItemResponseMessageType = new global::EWS.UpdateItemResponseMessageType()
                                    {
                                        ResponseClass = global::EWS.ResponseClassType.Error,
                                        ResponseCode = global::EWS.ResponseCodeType.ErrorAccessDenied,
                                        ResponseCodeSpecified = true,
                                        MessageText = "Access denied",
                                        DescriptiveLinkKey = 0,
                                        DescriptiveLinkKeySpecified = true
                                    };
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // This catch covers the whole item, including bad ids, missing folders and
                        // null lookups. The item is logged and left out of the response.
                        Utility.AddEWSLog("Exception [" + MethodBase.GetCurrentMethod().Name + "]: " + ex.Message + "\r\n" + ex.StackTrace);
                    }
                }

                // No branch denied access, so the response reports success and lists the saved
                // items, which may be none at all if every change was skipped or failed.
                if (updateItemResponseMessageType == null)
                {
                    updateItemResponseMessageType = new global::EWS.UpdateItemResponseMessageType()
                    {
                        Items = new global::EWS.ArrayOfRealItemsType()
                        {
                            Items = updatedItems.ToArray()
                        },
                        ResponseClass = global::EWS.ResponseClassType.Success,
                        ResponseCode = global::EWS.ResponseCodeType.NoError,
                        ResponseCodeSpecified = true
                    };
                }

                // The element name list must stay aligned with the items list, one
                // UpdateItemResponseMessage name for each message, so that the response serializes
                // correctly.
                responseMessageTypeList.Add(updateItemResponseMessageType);
                responseMessages.Add(global::EWS.ItemsChoiceType4.UpdateItemResponseMessage);
                updateItemResponse.ResponseMessages.Items = responseMessageTypeList.ToArray();
                updateItemResponse.ResponseMessages.ItemsElementName = responseMessages.ToArray();

                ExchangeHelpers.AddLog(user, updateItemResponse);
                return updateItemResponse;
            }

            // Reached only when authentication fails. The caller gets null in place of a response
            // object.
            ExchangeHelpers.CatchReturnNull();
            return null;
        }
    }
}
