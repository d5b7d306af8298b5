/*
 * Handles two EWS operations, deleting items and moving mail items, plus HTTP Basic sign-in and
 * helpers for message flags, new notes and MIME content. DeleteItem and MoveItem each authenticate
 * first through AuthenticateUser, which stores the account in _currentUser.
 * UpdateMessageProperties, CreateNote and TrySetMessageMimeContent read that field, so they depend
 * on an earlier successful sign-in in the same instance. Item ids are base64 text split on '|'
 * into a folder id and an item key. The folder path chosen from the folder id decides whether the
 * item is mail or belongs to a contacts, tasks, calendar, notes or address-list store. Each
 * requested id gets its own response message, and exceptions are caught per item.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using ZallaLio.Config;
using ZallaLio.Config.Calendaring;
using EvbeDex.Standards.Calendaring;
using CalendarEvent = EvbeDex.Standards.Calendaring.Event;
using ZallaLio.Config.Messages;
using Note = ZallaLio.RemoteInterface.DataClasses.NoteData;
using TaskData = EvbeDex.ZallaLio.MailStore.TaskData;
using TaskEventData = EvbeDex.ZallaLio.MailStore.TaskEventData;
using ZallaLio.RemoteInterface.DataClasses;
using ZallaLio.RemoteInterface.Sharing;
using EvbeDex.ZallaLio.Mime;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Misc;
using RenbeRix.HelperClasses.Users;
using RenbeRix.UserControls;
using EWS;

namespace RenbeRix.EWS
{
    // RenbeRix.HelperClasses and .Misc both hold a Utility; the EWS log is .Misc's (as EwsFolderFunctions names it).
    using Utility = RenbeRix.HelperClasses.Misc.Utility;

    /// <summary>
    /// Delete, Move, GetAttachment, CreateAttachment, DeleteAttachment, UpdateItem
    /// </summary>
    public partial class EwsItemFunctions
    {
        /// <summary>
        /// Warning: This function assumes the user has already been authenticated
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public DeleteItemResponseType DeleteItem(DeleteItemType request)
        {
            // Filled by AuthenticateUser; when sign-in fails the 401 has already been sent and the
            // method returns null.
            UserData user;

            if (AuthenticateUser(HttpContext.Current, out user))
            {
                ExchangeHelpers.AddLog(user, request);

                DeleteItemResponseType response = new DeleteItemResponseType();
                response.ResponseMessages = new ArrayOfResponseMessagesType();

                // These two lists run in parallel: each response message is added together with
                // its element-name choice, so Items and ItemsElementName end up the same length
                // and order.
                List<ResponseMessageType> ResponseMessages = new List<ResponseMessageType>();
                List<ItemsChoiceType4> ResponseMessagesChoice = new List<ItemsChoiceType4>();

                // The try sits inside the loop, so one failing id yields an error message for that
                // id and the remaining ids are still processed.
                foreach (BaseItemIdType item in request.ItemIds)
                {
                    try
                    {
                        DeleteItemResponseMessageType itemResponse = null;

                        // The exact runtime type is compared, so a subclass matches neither
                        // branch; such an id leaves itemResponse null and is answered with NoError
                        // without any change.
                        if (item.GetType() == typeof(OccurrenceItemIdType))
                        {
                            string ownerEmail = user.EmailAddress;
                            OccurrenceItemIdType idType = (OccurrenceItemIdType)item;
                            // The recurring master id decodes to "folderId|eventUid"; decoded[0]
                            // picks the calendar folder and decoded[1] the master event.
                            string[] decoded = ExchangeHelpers.DecodeFrom64(idType.RecurringMasterId).Split('|');
                            string folderPath = RemoteWrapper.GetFolderPathFromID(user, decoded[0]);

                            // A public-folder path has the form "publicfoldersroot*\owner|path".
                            // For example "publicfoldersroot*\owner|calendar*" gives ownerEmail
                            // "owner@" plus the user's domain and folderPath "calendar*".
                            if (folderPath.StartsWith("publicfoldersroot*\\"))
                            {
                                var tokens = folderPath.Replace("publicfoldersroot*\\", "").Split('|');
                                ownerEmail = tokens[0] + "@" + user.Domain;
                                folderPath = tokens[1];
                            }

                            // The calendar name is the text after the first '|', so
                            // "calendar*|Work" selects "Work"; a path with no '|' uses the default
                            // name "Calendar_".
                            string calname = folderPath.IndexOf('|') > -1 ? folderPath.Split('|')[1] : "Calendar_";

                            var ownerUser = RemoteWrapper.GetUser(user, ownerEmail);

                            // The owner's user name is combined with the signed-in user's domain,
                            // so the owner is looked up in the same domain.
                            CalendarData data = RemoteWrapper.GetCalendarEvents(user, user.Domain, ownerUser.UserName, calname);

                            // A fresh ArrayList of the current events is taken here and assigned
                            // back at the end, before the master is removed by uid and stored
                            // again.
                            System.Collections.ArrayList evnt = new System.Collections.ArrayList(data.Events);
                            CalendarEventData evt = data.FindEvent(decoded[1]);
                            if (evt != null)
                            {
                                var vcs = EvbeDex.Standards.Calendaring.VCalendar.Parse(evt.Data);
                                List<DateTimeZone> list = new List<DateTimeZone>(vcs.GetMainEvent().ExcludedDates);
                                DateTime start = new DateTime();

                                // Deleting one occurrence does not remove the series: the
                                // occurrence start for InstanceIndex is added to the master's
                                // excluded dates. If the start cannot be found, the event is still
                                // saved with a new modified time but with no new exclusion.
                                if (vcs.GetMainEvent().GetOccurenceStart(idType.InstanceIndex, vcs, ref start))
                                {
                                    // The exclusion is recorded in UTC, the zone of the start
                                    // value returned above.
                                    list.Add(new DateTimeZone(start, "UTC"));
                                    vcs.GetMainEvent().ExcludedDates = list.ToArray();
                                    evt.Data = vcs.ToString();
                                }
                                evt.LastModifiedUTC = DateTime.UtcNow;
                                data.Events = evnt;
                                data.RemoveEvents(decoded[1]);
                                data.SetEvent(evt);
                                RemoteWrapper.UpdateCalendarEvents(user, user.Domain, ownerUser.UserName, calname, data, "Sync-EWS-DeleteItem", false);
                            }
                        }
                        else if (item.GetType() == typeof(ItemIdType))
                        {
                            // Stays true unless a share check fails; the tasks and calendar
                            // branches only write when it is still true.
                            bool success = true;
                            ItemIdType itemId = (ItemIdType)item;
                            // tokens[0] is the folder id and tokens[1] is the item key: a numeric
                            // message UID for mail folders and an item uid for the other stores.
                            string[] tokens = ExchangeHelpers.DecodeFrom64(itemId.Id).Split('|');

                            string ownerEmail = user.EmailAddress;
                            // Find owner of the item
                            string folderPath = RemoteWrapper.GetFolderPathFromID(user, tokens[0]);
                            if (folderPath.StartsWith("publicfoldersroot*\\"))
                            {
                                var parts = folderPath.Replace("publicfoldersroot*\\", "").Split('|');
                                ownerEmail = parts[0] + "@" + user.Domain;
                                folderPath = parts[1];
                            }

                            // A path without '*' is an ordinary mail folder. uint.Parse throws on
                            // a non-numeric key, and that exception becomes an
                            // ErrorDeleteItemsFailed response for this id.
                            if (folderPath.Contains('*') == false)
                            {
                                RemoteWrapper.DeleteMessage(user, ownerEmail, folderPath, uint.Parse(tokens[1]), request.DeleteType == DisposalType.HardDelete);
                            }
                            else if (folderPath == "contacts*")
                            {
                                // Are they allowed to delete?
                                ContactData cont = RemoteWrapper.GetContact(user, user.EmailAddress, tokens[1]);
                                // A contact missing from the user's own address book is deleted
                                // only when a full-access address-book share exists whose owner,
                                // with the user's domain appended, equals ownerEmail.
                                if (cont == null)
                                {
                                    //Determine if this contact was shared with the our user and we have delete rights
                                    if (RemoteWrapper.GetSharesAvailableToUser(user).Where(x => x.ShareType == SharingItem.AddressBook && x.Access == ShareAccess.Full && x.OwnerUsername + "@" + user.Domain == ownerEmail).FirstOrDefault() != null)
                                    {
                                        // OnDeletedContacts takes a list of ids, so the single key
                                        // is wrapped in a one-element list.
                                        List<string> contactDBIDS = new List<string>();
                                        contactDBIDS.Add(tokens[1]);
                                        //share is allowed to delete so let them delete this contact in the shared address book
                                        RemoteWrapper.DeleteContactFromAddressBook(user, ownerEmail, tokens[1]);
                                        RemoteWrapper.OnDeletedContacts(user, ownerEmail, contactDBIDS);
                                    }
                                    else
                                    {
                                        // Setting itemResponse keeps the success response below
                                        // from replacing this error.
                                        itemResponse = new DeleteItemResponseMessageType();
                                        itemResponse.ResponseClass = ResponseClassType.Error;
                                        itemResponse.ResponseCode = ResponseCodeType.ErrorAccessDenied;
                                        itemResponse.ResponseCodeSpecified = true;
                                        itemResponse.MessageText = "Access denied";
                                        itemResponse.DescriptiveLinkKey = 0;
                                        itemResponse.DescriptiveLinkKeySpecified = true;
                                    }
                                }
                                else
                                {
                                    List<string> contactDBIDS = new List<string>();
                                    contactDBIDS.Add(tokens[1]);
                                    RemoteWrapper.DeleteContactFromAddressBook(user, user.EmailAddress, tokens[1]);
                                    RemoteWrapper.OnDeletedContacts(user, user.EmailAddress, contactDBIDS);
                                }
                            }
                            else if (folderPath == "globaladdresslist*")
                            {
                                // Global address list entries always get Access denied; nothing is
                                // changed.
                                itemResponse = new DeleteItemResponseMessageType();
                                itemResponse.ResponseClass = ResponseClassType.Error;
                                itemResponse.ResponseCode = ResponseCodeType.ErrorAccessDenied;
                                itemResponse.ResponseCodeSpecified = true;
                                itemResponse.MessageText = "Access denied";
                                itemResponse.DescriptiveLinkKey = 0;
                                itemResponse.DescriptiveLinkKeySpecified = true;
                            }
                            else if (folderPath == "tasks*")
                            {
                                UserData ownerUser = user;
                                // The user's own task list is searched first; only when the uid is
                                // missing there is the owner's list considered.
                                TaskData data = RemoteWrapper.GetTasks(user, user.Domain, user.UserName, "");
                                // The null-conditional chain treats a missing task list or event
                                // list the same as a uid that was not found.
                                if (data?.Events?.FirstOrDefault(x => x.UID == tokens[1]) == null)
                                {
                                    // When the owner is the user, data stays the user's own list,
                                    // the loop below finds no match and the id is still answered
                                    // with success.
                                    if (user.EmailAddress != ownerEmail)
                                    {
                                        ownerUser = RemoteWrapper.GetUser(user, ownerEmail);
                                        // Deleting another user's task needs a full-access Tasks
                                        // share from that owner; otherwise the error is set and
                                        // success is cleared.
                                        if (RemoteWrapper.GetSharesAvailableToUser(user).Where(x => x.ShareType == SharingItem.Tasks && x.Access == ShareAccess.Full && x.OwnerUsername + "@" + user.Domain == ownerEmail).FirstOrDefault() != null)
                                        {
                                            data = RemoteWrapper.GetTasks(user, ownerUser.Domain, ownerUser.UserName, "");
                                        }
                                        else
                                        {
                                            itemResponse = new DeleteItemResponseMessageType();
                                            itemResponse.ResponseClass = ResponseClassType.Error;
                                            itemResponse.ResponseCode = ResponseCodeType.ErrorAccessDenied;
                                            itemResponse.ResponseCodeSpecified = true;
                                            itemResponse.MessageText = "Invalid permissions";
                                            itemResponse.DescriptiveLinkKey = 0;
                                            itemResponse.DescriptiveLinkKeySpecified = true;
                                            success = false;
                                        }
                                    }
                                }                                

                                if (success)
                                {
                                    // The list is changed inside the foreach, which is only
                                    // possible because the loop breaks right after the Remove; a
                                    // further step over the changed list would throw.
                                    foreach (TaskEventData e in data.Events)
                                    {
                                        if (e.UID == tokens[1])
                                        {
                                            // A matching entry is removed only when its parsed
                                            // data has a first to-do; otherwise it is kept, and
                                            // the loop still stops at the break.
                                            if (VCalendar.Parse(e.Data).TodoList[0] != null)
                                            {
                                                data.Events.Remove(e);
                                                // The whole task list is written back to the owner's
                                                // store, then the deletion is announced under the
                                                // owner's address.
                                                RemoteWrapper.UpdateTasks(user, ownerUser.Domain, ownerUser.UserName, "", data);
                                                RemoteWrapper.OnDeletedTask(user, ownerUser.EmailAddress, tokens[1]);
                                            }
                                            break;
                                        }
                                    }
                                }                                
                            }

                            else if (folderPath.StartsWithInvariant("calendar*"))
                            {
                                // The owner account is loaded even when it is the signed-in user,
                                // because the real delete below always uses ownerUser's domain and
                                // name.
                                var ownerUser = RemoteWrapper.GetUser(user, ownerEmail);
                                // Same naming rule as for occurrences: the text after '|' or the
                                // default "Calendar_".
                                string calname = folderPath.IndexOf('|') > -1 ? folderPath.Split('|')[1] : "Calendar_";

                                // The event is first looked for in the signed-in user's own
                                // calendar of that name; the share check is needed only when it is
                                // not found there.
                                var defaultCal = RemoteWrapper.GetCalendarEvents(user, user.Domain, user.UserName, calname);
                                var existing = defaultCal.FindEvent(tokens[1]);
                                if (existing == null)
                                { 
                                    if(user.EmailAddress != ownerEmail)
                                    {
                                        // A full-access Calendar share from ownerEmail permits the
                                        // delete; without one the id gets Access denied and
                                        // success is cleared.
                                        if (RemoteWrapper.GetSharesAvailableToUser(user).Where(x => x.ShareType == SharingItem.Calendar && x.Access == ShareAccess.Full && x.OwnerUsername + "@" + user.Domain == ownerEmail).FirstOrDefault() != null)
                                        {
                                            //share is allowed to Delete so let them update this item in the shared folder
                                            defaultCal = RemoteWrapper.GetCalendarEvents(user, user.Domain, ownerUser.UserName, calname);
                                        }
                                        else
                                        {
                                            itemResponse = new DeleteItemResponseMessageType();
                                            itemResponse.ResponseClass = ResponseClassType.Error;
                                            itemResponse.ResponseCode = ResponseCodeType.ErrorAccessDenied;
                                            itemResponse.ResponseCodeSpecified = true;
                                            itemResponse.MessageText = "Access denied";
                                            itemResponse.DescriptiveLinkKey = 0;
                                            itemResponse.DescriptiveLinkKeySpecified = true;
                                            success = false;
                                        }
                                    }
                                }

                                if (success)
                                {
                                    // This reload from the owner's calendar is the data that is
                                    // actually changed and saved; if the uid is not there, nothing
                                    // is done and the id still reports success.
                                    CalendarData data = RemoteWrapper.GetCalendarEvents(user, ownerUser.Domain, ownerUser.UserName, calname);
                                    CalendarEventData evt = data.FindEvent(tokens[1]);
                                    if (evt != null)
                                    {
                                        // Cancellations go out only when the request sets
                                        // SendMeetingCancellations explicitly to a value other
                                        // than SendToNone.
                                        if ( request.SendMeetingCancellationsSpecified && request.SendMeetingCancellations != CalendarItemCreateOrDeleteOperationType.SendToNone)
                                        {
                                            VCalendar vc = VCalendar.Parse(evt.Data);
                                            CalendarEvent ev = vc.GetMainEvent();
                                            // A single event is cancelled only if its end date is
                                            // later than now, so past meetings are deleted
                                            // silently.
                                            if (ev.RRule.Frequency == RecurringRule.FrequencyTypes.None)
                                            {
                                                if (ev.DateEnd.Date > DateTime.UtcNow)
                                                {
                                                    EventInvitation.CancelInvitation(vc, user);
                                                }
                                            }
                                            else
                                            {
                                                // For a series, occurrences from three years back to
                                                // seven years ahead are expanded in the user's time
                                                // zone; finding any start after now sends one
                                                // cancellation for the whole calendar object.
                                                int zone = UserCache.GetUsersMailSettings(user, user.EmailAddress).TimeZoneIndex;
                                                DateTime[] dateTime = ev.DatesInRange(DateTime.UtcNow.AddYears(-3), DateTime.UtcNow.AddYears(7), vc, zone);
                                                bool foundFutureOccurence = false;
                                                foreach (DateTime start in dateTime)
                                                {
                                                    if (start > DateTime.UtcNow)
                                                    {
                                                        foundFutureOccurence = true;
                                                        break;
                                                    }
                                                }

                                                if (foundFutureOccurence)
                                                {
                                                    EventInvitation.CancelInvitation(vc, user);
                                                }
                                            }
                                        }

                                        // Removal comes after the cancellation step, which works
                                        // on vc parsed from the event before it is dropped.
                                        data.Events.Remove(evt);
                                        // The complete event list is written back, then the
                                        // deleted uid is announced for the owner.
                                        RemoteWrapper.UpdateCalendarEvents(user, ownerUser.Domain, ownerUser.UserName, calname, data, "Sync-EWS-DeleteItem2", false);
                                        RemoteWrapper.OnDeletedAppointments(user, ownerUser.EmailAddress, new List<string> { tokens[1] });
                                    }
                                }
                            }

                            else if (folderPath == "notes*")
                            {
                                // Notes are always removed from the signed-in user's own store,
                                // whatever ownerEmail holds.
                                RemoteWrapper.RemoveNote(user, user.EmailAddress, tokens[1]);
                            }
                        }

                        // Null here means no branch recorded an error, including ids that matched
                        // no branch, so the id counts as deleted.
                        if (itemResponse == null)
                        {
                            itemResponse = new DeleteItemResponseMessageType();
                            itemResponse.ResponseClass = ResponseClassType.Success;
                            itemResponse.ResponseCode = ResponseCodeType.NoError;
                            itemResponse.ResponseCodeSpecified = true;
                        }


                        ResponseMessages.Add(itemResponse);
                        ResponseMessagesChoice.Add(ItemsChoiceType4.DeleteItemResponseMessage);
                    }
                    catch (Exception ex)
                    {
                        // The log line carries the method name, message and stack trace; the
                        // caller only sees a generic ErrorDeleteItemsFailed for this id.
                        Utility.AddEWSLog("Exception [" + MethodBase.GetCurrentMethod().Name + "]: " + ex.Message + "\r\n" + ex.StackTrace);
                        DeleteItemResponseMessageType itemResponse = new DeleteItemResponseMessageType();
                        itemResponse.ResponseClass = ResponseClassType.Error;
                        itemResponse.ResponseCode = ResponseCodeType.ErrorDeleteItemsFailed;
                        itemResponse.ResponseCodeSpecified = true;
                        itemResponse.MessageText = "Failed to delete the specified item.";

                        ResponseMessages.Add(itemResponse);
                        ResponseMessagesChoice.Add(ItemsChoiceType4.DeleteItemResponseMessage);
                    }
                }

                // Both arrays come from the parallel lists, so element names line up with the
                // messages by index.
                response.ResponseMessages.Items = ResponseMessages.ToArray();
                response.ResponseMessages.ItemsElementName = ResponseMessagesChoice.ToArray();
                ExchangeHelpers.AddLog(user, response);
                return response;
            }

            return null;
        }

        /// <summary>
        /// Warning: This function assumes the user has already been authenticated
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public MoveItemResponseType MoveItem(MoveItemType request)
        {
            // Filled by AuthenticateUser; on failure a 401 has been sent and the method ends at
            // the null return below.
            UserData user;

            if (AuthenticateUser(HttpContext.Current, out user))
            {
                ExchangeHelpers.AddLog(user, request);

                MoveItemResponseType response = new MoveItemResponseType();
                response.ResponseMessages = new ArrayOfResponseMessagesType();

                List<ResponseMessageType> ResponseMessages = new List<ResponseMessageType>();
                List<ItemsChoiceType4> ResponseMessagesChoice = new List<ItemsChoiceType4>();
                // These per-item values are declared once and reset at the top of each pass, so
                // one item's result cannot leak into the next.
                List<MessageType> MoveCopyMessages = new List<MessageType>();
                ItemInfoResponseMessageType ErrorType = null;
                ExchangeHelpers.SeparatedMessageId sen = null;

                // Each item is answered with its own response message, in the order of the ids.
                foreach (BaseItemIdType item in request.ItemIds)
                {
                    ErrorType = null;
                    // Clearing is possible because each success response takes its own ToArray
                    // copy of the list.
                    MoveCopyMessages.Clear();
                    try
                    {
                        // Only plain ItemIdType ids are moved; any other id type gets a success
                        // response with an empty item list.
                        if (item.GetType() == typeof(ItemIdType))
                        {
                            // Splits the message id into the source folder id and the message UID.
                            sen = ExchangeHelpers.SeperateMessageID(((ItemIdType)item).Id);

                            var sourceFolder = RemoteWrapper.GetFolderFromID(user, sen.FolderID);
                            // The target is a folder ID or a distinguished folder such as deleteditems.
                            string receiverPath = SyncFolderPath(user, request.ToFolderId.Item);
                            // Both the target folder and the source path are used in the signed-in
                            // user's own mailbox, since the user's address is passed for source
                            // and target.
                            var receiverFolder = RemoteWrapper.GetFolder(user, user.EmailAddress, receiverPath);
                            uint[] newMessageUID;

                            // The message is copied to the target and removed from the source in
                            // one call; the UIDs it gets in the target come back in newMessageUID.
                            RemoteWrapper.MoveMessagesWithDelete(user, user.EmailAddress, sourceFolder.Path,
                                user.EmailAddress, receiverFolder.Path, new[] { sen.Uid }, out newMessageUID);

                            // An empty result means nothing was moved; the failure is logged by
                            // folder names and the id is answered with ErrorItemNotFound.
                            if (newMessageUID.Length == 0)
                            {
                                Utility.AddEWSLog(string.Format("MoveCopy was not able to move message [{0}] from folder [{1}] to folder [{2}]", sen.Uid, sourceFolder.Name, receiverFolder.Name));

                                ErrorType = new ItemInfoResponseMessageType();
                                ErrorType.ResponseClass = ResponseClassType.Error;
                                ErrorType.ResponseCode = ResponseCodeType.ErrorItemNotFound;
                                ErrorType.ResponseCodeSpecified = true;
                                ErrorType.MessageText = "The move or copy failed.";
                                ErrorType.DescriptiveLinkKey = 0;
                                ErrorType.DescriptiveLinkKeySpecified = true;
                            }
                            else
                            {
                                // The new id is built from the target folder's id and the first
                                // new UID; the change key is the current UTC time in the
                                // round-trip "o" format, base64 encoded.
                                MoveCopyMessages.Add(new MessageType
                                {
                                    ItemId = new ItemIdType
                                    {
                                        Id = ExchangeHelpers.GenerateMessageID(RemoteWrapper.GetFolderID(user, receiverPath), newMessageUID[0]),
                                        ChangeKey = ExchangeHelpers.EncodeTo64(DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture))
                                    }
                                });
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Utility.AddEWSLog("Exception [" + MethodBase.GetCurrentMethod().Name + "]: " + ex.Message + "\r\n" + ex.StackTrace);

                        // An exception becomes ErrorMoveCopyFailed, unlike the empty-result case,
                        // which reports ErrorItemNotFound.
                        ErrorType = new ItemInfoResponseMessageType();
                        ErrorType.ResponseClass = ResponseClassType.Error;
                        ErrorType.ResponseCode = ResponseCodeType.ErrorMoveCopyFailed;
                        ErrorType.ResponseCodeSpecified = true;
                        ErrorType.MessageText = "The move or copy failed.";
                        ErrorType.DescriptiveLinkKey = 0;
                        ErrorType.DescriptiveLinkKeySpecified = true;
                    }

                    // No error recorded means success, wrapping whatever moved messages were
                    // collected, which may be none.
                    if (ErrorType == null)
                    {
                        ErrorType = new ItemInfoResponseMessageType() 
                        {
                            Items = new ArrayOfRealItemsType()
                            {
                                Items = MoveCopyMessages.ToArray()
                            },
                            ResponseClass = ResponseClassType.Success,
                            ResponseCode = ResponseCodeType.NoError,
                            ResponseCodeSpecified = true
                        };
                    }

                    ResponseMessages.Add(ErrorType);
                    ResponseMessagesChoice.Add(ItemsChoiceType4.MoveItemResponseMessage);
                }

                response.ResponseMessages.Items = ResponseMessages.ToArray();
                response.ResponseMessages.ItemsElementName = ResponseMessagesChoice.ToArray();
                ExchangeHelpers.AddLog(user, response);
                return response;
            }

            // Reached only when sign-in failed and the 401 has already been sent.
            ExchangeHelpers.CatchReturnNull();
            return null;
        }

        /// <summary>
        /// Wraps TryAuthenticateUser for the EWS operations: on success the account is stored in
        /// _currentUser for the helpers in this class; on failure a 401 is sent. The out value can
        /// hold a logged-in account even on failure, when EWS is disabled for it, so callers must
        /// rely on the return value.
        /// </summary>
        private bool AuthenticateUser(HttpContext context, out UserData user)
        {
            if (TryAuthenticateUser(context, out user))
            {
                _currentUser = user;
                return true;
            }

            ExchangeHelpers.RejectWith401(context);
            return false;
        }

        /// <summary>
        /// Parses a Basic Authorization header, logs in with the credentials and then requires EWS
        /// to be licensed and enabled for the user's domain. It returns false, with user usually
        /// left as UserData.Empty, for a missing or short header, a missing colon or a failed
        /// login.
        /// </summary>
        public static bool TryAuthenticateUser(HttpContext context, out UserData user)
        {
            user = UserData.Empty;
            // Get the Authorization header and remove the Basic part
            string authorization = context.Request.Headers["Authorization"];
            // Six is the length of "Basic " with its trailing space; anything shorter cannot hold
            // credentials.
            if (authorization == null || authorization.Length < 6)
                return false;
            authorization = authorization.Remove(0, 6);

            //extract login credentials from the header
            var plainTextBytes = Convert.FromBase64String(authorization);
            // Splitting into at most two parts keeps colons in the password: "name:pa:ss" gives
            // "name" and "pa:ss".
            string[] loginCreds = (UTF8Encoding.UTF8.GetString(plainTextBytes)).Split(new[] { ':' }, 2);
            // Decoded text without a colon has no password part and is rejected.
            if (loginCreds.Length < 2)
                return false;


            if (loginCreds[0].Contains("\\"))
            {
                loginCreds[0] = loginCreds[0].Split('\\')[1];
            }

            // Kept for the failure log; it is replaced by the full name@host form when a host is
            // appended.
            var fullLoginCred = loginCreds[0];
            //If loginCreds starts with an email address then skip all below
            if (loginCreds[0].ContainsInvariant("@") == false)
            {
                // We need to determine if the outlook client supplied an email address or
                // username (w/o the "@domain" part)
                var noAtCred = loginCreds[0];

                // Check if the URL contains a subdomain, remove it if it does
                string host = context.Request.Headers["Host"];

                // Removing "mail." (5 characters) or "autodiscover." (13 characters) leaves the
                // bare host, which is then used as the domain of a login given without "@".
                if (host.StartsWithInvariant("mail."))
                    host = host.Substring(5);
                else if (host.StartsWithInvariant("autodiscover."))
                    host = host.Substring(13);

                try
                {
                    fullLoginCred = noAtCred + "@" + host;
                    // A login exception on this path is logged and treated as a failed login, so
                    // it falls into the Empty check below.
                    user = RemoteWrapper.Login(fullLoginCred, loginCreds[1], false);
                }
                catch (Exception ex)
                {
                    Utility.AddEWSLog("Exception [" + MethodBase.GetCurrentMethod().Name + "]: " + ex.Message + "\r\n" + ex.StackTrace);
                    user = UserData.Empty;
                }
            }
            else //else the loginCreds already contains an '@domain' part
                user = RemoteWrapper.Login(loginCreds[0], loginCreds[1], false);


            // Reached for both login paths; a failed login is logged with the name that was tried.
            if (user == UserData.Empty)
            {
                Utility.AddEWSLog("Login failed for user [" + fullLoginCred + "]");
                return false;
            }

            // Determine that the user's domain has ENABLE EWS enabled
            bool ewsEnabled = LicensingHelper.Details.IsExchangeWebServicesEnabled && LicensingHelper.Details.HasEnterpriseFunctionality;
            if (ewsEnabled)
            {
                try
                {
                    // If reading the domain settings throws, the error is logged and the license
                    // result stands, so the user is allowed through.
                    var domain = RemoteWrapper.GetDomainSettings(user, user.Domain);
                    ewsEnabled = domain.EnableEWS;
                }
                catch (Exception ex)
                {
                    Utility.AddEWSLog("Exception trying to get domain settings in authentication method - domain [" + user?.Domain + "] error [" + ex.Message + "]");
                }
            }

            // The user must also be non-null and not Empty before access is granted.
            return (ewsEnabled && user != (UserData)null && user != UserData.Empty);
        }

        /// <summary>
        /// Warning: This function assumes the user has already been authenticated
        /// </summary>
        /// <param name="updates"></param>
        /// <param name="folderPath"></param>
        /// <param name="ownerEmail"></param>
        /// <param name="uid"></param>
        private void UpdateMessageProperties(ItemChangeDescriptionType[] updates, string folderPath, string ownerEmail, uint uid)
        {
            // Folds a list of EWS item changes into one flag update for a single message, then
            // stores it once. Only read state and the follow-up flag are applied; appends, indexed
            // fields and other fields are ignored. It needs _currentUser, so an earlier sign-in is
            // required, and a failed store is only logged, so the caller cannot tell it failed.
            var flags = new MessageFlagsUpdateData();
            foreach (ItemChangeDescriptionType update in updates)
            {
                if (update.GetType() == typeof(AppendToItemFieldType))
                {
                }
                else if (update.GetType() == typeof(DeleteItemFieldType))
                {
                    DeleteItemFieldType item = (DeleteItemFieldType)update;
                    if (item.Item is PathToExtendedFieldType)
                    {
                        string propTag = (item.Item as PathToExtendedFieldType).PropertyTag;

                        // Unflags the message
                        if (propTag == "4240" || propTag == "0x1090")
                        {
                            flags.IsFlagged = MessageFlagUpdateType.False;
                        }
                    }
                }
                else if (update.GetType() == typeof(SetItemFieldType))
                {
                    SetItemFieldType item = (SetItemFieldType)update;
                    if (item.Item.GetType() == typeof(PathToIndexedFieldType))
                    {
                    }
                    else if (item.Item.GetType() == typeof(PathToUnindexedFieldType))
                    {
                        UnindexedFieldURIType indexType = ((PathToUnindexedFieldType)item.Item).FieldURI;

                        if (indexType == UnindexedFieldURIType.messageIsRead)
                        {
                            // The new read state comes from the MessageType carried in Item1 of
                            // the change.
                            flags.IsSeen = ((MessageType)item.Item1).IsRead ? MessageFlagUpdateType.True : MessageFlagUpdateType.False;
                        }
                    }

                    // This is a separate check rather than an else, so an extended-field path is
                    // tested after the unindexed branch.
                    if (item.Item.GetType() == typeof(PathToExtendedFieldType))
                    {
                        PathToExtendedFieldType path = item.Item as PathToExtendedFieldType;

                        // Only tag-addressed properties are handled; a path given by property id
                        // is skipped.
                        if (path.PropertyIdSpecified == false)
                        {
                            string propTag = path.PropertyTag;
                            // If contains =2 (followup) flags it set flag, else if 0 then unflag (complete not set false)
                            if (propTag == "4240" || propTag == "0x1090")
                            {
                                // The first extended property value decides: "2" sets the flag,
                                // and any other value such as "0" clears it.
                                flags.IsFlagged = (string)item.Item1.ExtendedProperty[0].Item == "2" ? MessageFlagUpdateType.True : MessageFlagUpdateType.False;
                            }
                        }
                    }
                }
            }

            try
            {
                // The final true argument and the owner and folder given by the caller go
                // unchanged to the store call.
                RemoteWrapper.StoreMessageFlags(_currentUser, ownerEmail, folderPath, uid, flags, true);
            }
            catch (Exception ex)
            {
                Utility.AddEWSLog($"UpdateMessageProperties StoreMessageFlags - uid [{uid}] folder [{folderPath}] owner [{ownerEmail}] message [{ex.Message}]");
            }
        }

        /// <summary>
        /// Builds a note from an EWS item, adds it to the signed-in user's notes and returns its
        /// new id and modified time. MIME content, when present, replaces the subject and text
        /// taken from the item fields.
        /// </summary>
        private NewNoteInfo CreateNote(ItemType item)
        {
            // Create note
            Note note = new Note();            
            note.subject = item.Subject;
            // Both body types copy the same text; only IsPlainText differs.
            if (item.Body != null)
            {
                if (item.Body.BodyType1 == BodyTypeType.Text)
                {
                    note.IsPlainText = true;
                    note.text = item.Body.Value;
                }
                else
                {
                    note.IsPlainText = false;
                    note.text = item.Body.Value;
                }
            }

            // Missing categories become an empty array rather than null.
            note.Categories = item.Categories ?? new string[0];
            // Each call makes a new GUID, so creating the same item twice gives two notes.
            note.guid = Guid.NewGuid().ToString();
            note.color = "white";

            if (item.MimeContent != null)
            {
                // The headers end at the first blank line: the subject is read from the header
                // block and the text is everything after the four CRLF characters. With "Subject:
                // Hi\r\n\r\nBody", the text is "Body".
                string decoded = ExchangeHelpers.DecodeFrom64(item.MimeContent.Value);
                RFC2822Header header = new RFC2822Header(Regex.Split(decoded, @"\r\n\r\n")[0]);
                note.subject = header["subject"];

                // With no blank line, IndexOf returns -1, so start is 3 and the text is all but
                // the first three characters.
                int start = decoded.IndexOf("\r\n\r\n", 0) + 4;
                note.text = decoded.Substring(start, decoded.Length - start);
            }

            // Add note
            RemoteWrapper.AddNote(_currentUser, _currentUser.EmailAddress, note);

            // The id is built by GenerateItemID from the note GUID and the "notes*" marker, and
            // the modified time is read after AddNote.
            return new NewNoteInfo
            {
                guid = GenerateItemID(note.guid, "notes*"),
                lastChangedUtc = note.LastModifiedUTC
            };
        }

        /// <summary>
        /// Fills MimeContent on messageType with the full raw message, base64 encoded, read by uid
        /// from the given folder. It returns false, leaving messageType unchanged, when the text is
        /// empty or the read throws.
        /// </summary>
        private bool TrySetMessageMimeContent(MessageData message, ref MessageType messageType, string folderPath, UserData owner)
        {
            try
            {
                // A null owner means the signed-in user's own mailbox.
                UserData user = owner == null ? _currentUser : owner;
                string text = RemoteWrapper.GetFullMessageText(user, user.EmailAddress, folderPath, message.uid);
                // Empty text is treated as no content, so no MimeContent is set.
                if (text.Length == 0)
                {
                    return false;
                }

                // The text is base64 encoded and the character set is labelled UTF-8.
                messageType.MimeContent = new MimeContentType
                {
                    Value = ExchangeHelpers.EncodeTo64(ref text),
                    CharacterSet = "UTF-8"
                };

                return true;
            }
            catch (Exception ex)
            {
                // Exceptions are logged and turned into a false result instead of being thrown.
                Utility.AddEWSLog("Exception [" + MethodBase.GetCurrentMethod().Name + "]: " + ex.Message + "\r\n" + ex.StackTrace);
            }

            return false;
        }
    }
}
