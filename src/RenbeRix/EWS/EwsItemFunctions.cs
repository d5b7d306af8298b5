/*
 * Handles EWS CreateItem requests. After the caller is authenticated from the current HTTP
 * context, each requested item is sent to a handler chosen by its item class or its exact runtime
 * type. The handlers add response messages and their matching element names to two parallel lists,
 * and these lists become the response. The accept and tentative-accept handlers load the
 * invitation from the user's mailbox and pass it to AcceptInvite, which parses the calendar part,
 * mails an iCalendar REPLY to the organizer when an RSVP is asked, records the user's status on
 * the main event and stores the event in the user's calendar. The cancel handler decodes the
 * referenced item ID, finds the event in the owner's calendar and cancels it only if it still
 * ends, or recurs, after now.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.CSharp;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Misc;
using ZallaLio.Config;
using ZallaLio.Config.Calendaring;
using EvbeDex.Standards.Calendaring;
using CalendarEvent = EvbeDex.Standards.Calendaring.Event;
using ZallaLio.Config.Messages;
using ZallaLio.RemoteInterface.DataClasses;
using EvbeDex.Common.MIME;
using EvbeDex.Common.Text;
using RenbeRix.HelperClasses.Users;
using RenbeRix.UserControls;
using Newtonsoft.Json.Linq;
using EWS;

#pragma warning disable 1591

namespace RenbeRix.EWS {
    // RenbeRix.HelperClasses and .Misc both hold a Utility; the EWS log is .Misc's (as EwsFolderFunctions names it).
    using Utility = RenbeRix.HelperClasses.Misc.Utility;

    public partial class EwsItemFunctions   // Item Operations
    {
        private static bool IsDebugMode = false;
        UserData _currentUser = null;
        bool _incMime = false;
        bool _txtBodyType = false;

        public CreateItemResponseType CreateItem(CreateItemType request) {
            UserData user;
            // Without an authenticated user the request gets null rather than a response. When the
            // user is authenticated, both the request and the final response are logged for that
            // user.
            if (!AuthenticateUser(System.Web.HttpContext.Current, out user)) {
                ExchangeHelpers.CatchReturnNull();
                return null;
            }

            ExchangeHelpers.AddLog(user, request);

            // These two lists must stay index-aligned, because the response pairs each message in
            // Items with the element name at the same position in ItemsElementName. Each handler
            // shown here adds to both lists together.
            var responseMessages = new List<ResponseMessageType>();
            var responseMessagesElementName = new List<ItemsChoiceType4>();

            foreach (var t in request.Items.Items) {
                try {
                    // The sticky-note test runs before the type tests and goes by ItemClass, so a
                    // note is handled as a note whatever its runtime type. The GetType equality
                    // checks below mean a subclass of a listed type matches none of the branches.
                    if (t.ItemClass != null && t.ItemClass.EqualsInvariant("ipm.stickynote")) {
                        CreateNoteItem(t, responseMessages, responseMessagesElementName);
                    }
                    else if (t.GetType() == typeof(ContactItemType)) {
                        CreateContactItem(request, user, t as ContactItemType, responseMessages, responseMessagesElementName);
                    }
                    else if (t.GetType() == typeof(TaskType)) {
                        CreateTaskItem(request, user, t as TaskType, responseMessages, responseMessagesElementName);
                    }
                    else if (t.GetType() == typeof(CalendarItemType)) {
                        CreateCalendarItem(request, user, t as CalendarItemType, responseMessages, responseMessagesElementName);
                    }
                    else if (t.GetType() == typeof(CancelCalendarItemType)) {
                        CreateCancelCalendarItem(t as CancelCalendarItemType, user, responseMessages, responseMessagesElementName);
                    }
                    else if (t.GetType() == typeof(AcceptItemType)) {
                        CreateAcceptItem(t as AcceptItemType, user, responseMessages, responseMessagesElementName);
                    }
                    else if (t.GetType() == typeof(TentativelyAcceptItemType)) {
                        CreateTentativelyAcceptItem(t as TentativelyAcceptItemType, user, responseMessages, responseMessagesElementName);
                    }
                    else if (t.GetType() == typeof(DeclineItemType)) {
                        CreateDeclineItem(t as DeclineItemType, user, responseMessages, responseMessagesElementName);
                    }
                    else if (t.GetType() == typeof(MessageType)) {
                        CreateMessageItem(request, t as MessageType, user, responseMessages, responseMessagesElementName);
                    }
                }
                catch (Exception ex) {
                    // An exception from a handler is logged and the loop moves on to the next
                    // item. The handlers shown here catch their own errors and add an error entry,
                    // so this catch is reached only for failures outside them.
                    Utility.AddEWSLog("Exception [" + MethodBase.GetCurrentMethod().Name + "]: " + ex.Message + "\r\n" + ex.StackTrace);
                }
            }

            var createResponse = new CreateItemResponseType {
                ResponseMessages = new ArrayOfResponseMessagesType {
                    Items = responseMessages.ToArray(), ItemsElementName = responseMessagesElementName.ToArray()
                }
            };

            ExchangeHelpers.AddLog(user, createResponse);

            return createResponse;
        }

        /// <summary>
        /// A tentative accept goes through the same AcceptInvite path as a full accept, with both the
        /// stored event and the reply to the organizer saying TENTATIVE.
        /// </summary>
        private void CreateTentativelyAcceptItem(TentativelyAcceptItemType tAcceptItem, UserData user, List<ResponseMessageType> rmt, List<ItemsChoiceType4> ict) {
            var responseMessage = new ItemInfoResponseMessageType();
            try {
                // The reference ID splits into a folder ID and a message UID. The folder ID is
                // resolved to a path, and the invitation is read from the user's own mailbox at
                // that path.
                var separatedMsgId = ExchangeHelpers.SeperateMessageID(tAcceptItem.ReferenceItemId.Id);
                var path = RemoteWrapper.GetFolderPathFromID(user, separatedMsgId.FolderID);
                var msg = RemoteWrapper.GetMessage(user, user.EmailAddress, path, separatedMsgId.Uid);

                // AcceptInvite returns the event UID, which is turned into a calendar item ID
                // under "calendar*" for the response.
                var id = AcceptInvite(msg, user, tAcceptItem.Body, "TENTATIVE");
                responseMessage = new ItemInfoResponseMessageType {
                    ResponseClass = ResponseClassType.Success,
                    ResponseCode = ResponseCodeType.NoError,
                    ResponseCodeSpecified = true,
                    Items = new ArrayOfRealItemsType {
                        Items = new ItemType[] {
                        new CalendarItemType { ItemId = new ItemIdType { Id = GenerateItemID(id, "calendar*") } }
                    }
                    }
                };
            }
            catch (Exception ex) {
                Utility.AddEWSLog("Exception [" + MethodBase.GetCurrentMethod().Name + "]: " + ex.Message + "\r\n" + ex.StackTrace);
                // Any failure in lookup, parsing, sending or saving yields a single error entry.
                // That keeps exactly one message per item in the response.
                responseMessage = new ItemInfoResponseMessageType {
                    ResponseClass = ResponseClassType.Error,
                    ResponseCode = ResponseCodeType.ErrorInvalidItemForOperationAcceptItem,
                    ResponseCodeSpecified = true
                };
            }
            rmt.Add(responseMessage);
            ict.Add(ItemsChoiceType4.CreateItemResponseMessage);

        }
        /// <summary>
        /// Same steps as the tentative accept, but AcceptInvite is called with its default ACCEPTED
        /// status. Success or failure, exactly one entry is added to each list.
        /// </summary>
        private void CreateAcceptItem(AcceptItemType acceptItem, UserData user, List<ResponseMessageType> rmt, List<ItemsChoiceType4> ict) {
            var responseMessage = new ItemInfoResponseMessageType();
            try {
                var separatedMsgId = ExchangeHelpers.SeperateMessageID(acceptItem.ReferenceItemId.Id);
                var path = RemoteWrapper.GetFolderPathFromID(user, separatedMsgId.FolderID);
                var msg = RemoteWrapper.GetMessage(user, user.EmailAddress, path, separatedMsgId.Uid);

                var id = AcceptInvite(msg, user, acceptItem.Body);
                responseMessage = new ItemInfoResponseMessageType {
                    ResponseClass = ResponseClassType.Success,
                    ResponseCode = ResponseCodeType.NoError,
                    ResponseCodeSpecified = true,
                    Items = new ArrayOfRealItemsType {
                        Items = new ItemType[] {
                        new CalendarItemType { ItemId = new ItemIdType { Id = GenerateItemID(id, "calendar*") } }
                    }
                    }
                };
            }
            catch (Exception ex) {
                Utility.AddEWSLog("Exception [" + MethodBase.GetCurrentMethod().Name + "]: " + ex.Message + "\r\n" + ex.StackTrace);
                responseMessage = new ItemInfoResponseMessageType {
                    ResponseClass = ResponseClassType.Error,
                    ResponseCode = ResponseCodeType.ErrorInvalidItemForOperationAcceptItem,
                    ResponseCodeSpecified = true
                };
            }
            rmt.Add(responseMessage);
            ict.Add(ItemsChoiceType4.CreateItemResponseMessage);

        }

        /// <summary>
        /// Overload that supplies the ACCEPTED status to the four-argument version.
        /// </summary>
        private string AcceptInvite(MessageData msg, UserData user, BodyType body) {
            return AcceptInvite(msg, user, body, "ACCEPTED");
        }

        private string AcceptInvite(MessageData msg, UserData user, BodyType body, string status) {
            try {
                // The iCalendar text is taken from the message's calendar sub-part. The user's
                // stored events are loaded before any change, so the accepted event can be set
                // into that collection and written back in one update.
                var calData = VCalendar.Parse(msg.FindCalendarSubPart(msg.mainPart).GetDecodedString());
                var apptInvite = RemoteWrapper.GetCalendarEvents(user, user.Domain, user.UserName, "");
                // Accepted holds the server's local time as a string. Data is captured now but
                // replaced after the attendee updates below.
                var ce = new CalendarEventData {
                    UID = calData.GetMainEvent().UID,
                    Data = calData.ToString(),
                    Accepted = DateTime.Now.ToString()
                };

                // Every event in the invitation is scanned. An attendee counts as this user on an
                // exact address match or when the address is one of the user's aliases.
                foreach (var cle in calData.EventList) {
                    foreach (var a in cle.AttendeeList) {
                        var to = a.AddressStripped;
                        if (to.EqualsInvariant(user.EmailAddress) || IsInAlias(user.EmailAddress, to, null)) {

                            // A reply is sent only when that attendee's RSVP flag reads TRUE after
                            // upper-casing. A null flag or any other value sends nothing.
                            if (a.Rsvp != null && a.Rsvp.ToUpperInvariant() == "TRUE") {
                                var replyTo = cle.OrganizedBy.AddressStripped;

                                var newEvent = new CalendarEvent {
                                    UID = cle.UID,
                                    OrganizedBy = cle.OrganizedBy,
                                    DateStart = cle.DateStart,
                                    DateEnd = cle.DateEnd,
                                    Location = cle.Location,
                                    Transparent = cle.Transparent,
                                    Sequence = cle.Sequence,
                                    TimeStamp = cle.TimeStamp,
                                    Summary = cle.Summary,
                                    Class = cle.Class
                                };

                                // The reply names only this user as attendee, with the given
                                // status, as a METHOD:REPLY message; the other attendees of the
                                // original event are not copied.
                                var newAttendee = new Attendee {
                                    Address = "MAILTO:" + user.EmailAddress,
                                    ParticipationStatus = status
                                };

                                newEvent.AttendeeList.Add(newAttendee);
                                var newC = new VCalendar {
                                    Method = MethodTypes.REPLY
                                };

                                newC.EventList.Add(newEvent);
                                // The Reply-To header uses the user's configured reply-to address
                                // after trimming. When that is empty it falls back to the user's
                                // own address.
                                var settings = RemoteWrapper.GetUsersMailSettings(user, user.EmailAddress);
                                var from = settings.ReplyToAddress.Trim();
                                if (from.Length == 0) {
                                    from = user.EmailAddress;
                                }

                                try {
                                    var fullName = settings.UserContactInfo.DisplayAs.Trim();
                                    var email = user.EmailAddress;

                                    // With the display name Front Desk, the From header becomes
                                    // "Front Desk" <address>. With an empty or blank display name
                                    // it stays the bare address.
                                    if (fullName.Length > 0) {
                                        email = "\"" + fullName + "\" <" + email + ">";
                                    }

                                    // The reply is a base64-encoded text/calendar part with
                                    // method=REPLY, in the user's text encoding. It is sent only
                                    // to the organizer's stripped address.
                                    var mMsg = new MimeMessageCreator("text", @"calendar; method=REPLY", settings.TextEncoding, MIMETransferEncoding.Base64) {
                                        Data = newC.ToString(),
                                        Date = TextHelper.GetRFC822Date(),
                                        From = email,
                                        Subject = Encoder.EncodeHeaderString(GlobalStrings.Accepted + " " + newEvent.Summary, settings.TextEncoding, "Subject: ").text,
                                        To = replyTo
                                    };
                                    mMsg.SetHeader("Reply-To", from);

                                    RemoteWrapper.SendMessage(user, user.EmailAddress, new[] { replyTo }, mMsg.ToString(), true);
                                }
                                catch (Exception ex) {
                                    // A failed send is only logged. The status update and save
                                    // below still happen.
                                    Utility.AddEWSLog("Exception [" + MethodBase.GetCurrentMethod().Name + "]: " + ex.Message + "\r\n" + ex.StackTrace);
                                }
                                // After the first matching attendee with an RSVP, the scan of this
                                // event's attendees stops, so each event produces at most one
                                // reply.
                                break;
                            }
                        }
                    }
                }

                // Here only exact address matches on the main event are updated, not aliases.
                // Clearing Rsvp and setting the status marks the stored copy as answered.
                foreach (var a in calData.GetMainEvent().AttendeeList) {
                    if (a.AddressStripped.EqualsInvariant(user.EmailAddress)) {
                        a.Rsvp = null;
                        a.ParticipationStatus = status;
                    }
                }

                // This replaces the data captured in ce before the attendee loop; without this
                // line the saved event would still carry the original RSVP request.
                ce.Data = calData.ToString();

                // The event replaces any stored event with the same UID, so accepting the
                // same invitation twice leaves one entry, not two.
                apptInvite.SetEvent(ce);

                // The updated event set is written to the user's "Calendar_" folder.
                RemoteWrapper.UpdateCalendarEvents(user, user.Domain, user.UserName, "Calendar_", apptInvite, "Sync-EWS-AcceptInvite", false);

                return ce.UID;
            }
            catch (Exception ex) {
                Utility.AddEWSLog("Exception [" + MethodBase.GetCurrentMethod().Name + "]: " + ex.Message + "\r\n" + ex.StackTrace);
                // On any failure the exception goes on to the caller, which builds an error
                // response.
                throw;
            }
        }

        private void CreateCancelCalendarItem(CancelCalendarItemType calCancel, UserData user, List<ResponseMessageType> rmt, List<ItemsChoiceType4> ict) {
            try {
                var calendarOwnerEmail = user.EmailAddress;
                // The reference ID is base64 text of the form folderId|eventUid. For example,
                // decoded text "F1|U9" gives folder ID "F1" and event UID "U9".
                var realSeparatedInformation = ExchangeHelpers.DecodeFrom64(calCancel.ReferenceItemId.Id).Split('|');

                var realFolder = RemoteWrapper.GetFolderPathFromID(user, realSeparatedInformation[0]);
                // A public-folder path carries the owner's user name before '|' and the folder
                // after it; the owner's address is rebuilt from that name and the current user's
                // domain. A shared calendar's folder is "calendar*", which picks the owner's
                // default calendar below.
                if (realFolder.StartsWith("publicfoldersroot*\\")) {
                    // For example, "publicfoldersroot*\\owner|Team" gives the address owner@ plus
                    // the user's domain, and the folder "Team".
                    var t = realFolder.Replace("publicfoldersroot*\\", "").Split('|');
                    calendarOwnerEmail = t[0] + "@" + user.Domain;
                    realFolder = t[1];
                }

                var calOwner = RemoteWrapper.GetUser(user, calendarOwnerEmail);

                // If the folder path still holds a '|', the part after it names the calendar
                // folder. Otherwise the owner's "Calendar_" folder is read.
                var calendarFolder = (realFolder.IndexOf('|') > -1) ? realFolder.Split('|')[1] : "Calendar_";

                var cals = RemoteWrapper.GetCalendarEvents(user, calOwner.Domain, calOwner.UserName, calendarFolder);

                // check the event end time (don't allow canceling of events that have expired)
                var ceCancel = cals.FindEvent(realSeparatedInformation[1]);
                // An event that is not found is left alone, yet the request still gets a success
                // response echoing the reference ID.
                if (ceCancel != null) {
                    var c = VCalendar.Parse(ceCancel.Data);
                    var ev = c.GetMainEvent();

                    // A frequency of None means a single event. For it, only the date part of the
                    // end is compared, which is midnight of the end day, against the current UTC
                    // time.
                    if (ev.RRule.Frequency == RecurringRule.FrequencyTypes.None) {
                        // A single event is cancelled only if its end time is still later than
                        // the current UTC time.
                        if (ev.DateEnd.Date > DateTime.UtcNow) {
                            EventInvitation.CancelInvitation(c, user);
                        }
                    }
                    else {
                        // Occurrences are expanded in the time zone index from the acting user's
                        // mail settings.
                        var timeZoneIndex = UserCache.GetUsersMailSettings(user, user.EmailAddress).TimeZoneIndex;

                        // if event will happen within cancel-range, then cancel
                        var occurrences = ev.DatesInRange(DateTime.UtcNow.AddYears(-3), DateTime.UtcNow.AddYears(7), c, timeZoneIndex);

                        // The window runs from three years before now to seven years after it. Any
                        // occurrence later than now sets the flag, so a series whose occurrences
                        // in the window all lie in the past is not cancelled.
                        var willOccur = false;

                        foreach (var occurrence in occurrences) {
                            if (occurrence > DateTime.UtcNow) {
                                willOccur = true;
                                break;
                            }
                        }

                        if (willOccur) {
                            EventInvitation.CancelInvitation(c, user);
                        }
                    }
                }

                // The success entry echoes the caller's reference ID rather than a new ID.
                var responseMessage = new ItemInfoResponseMessageType {
                    ResponseClass = ResponseClassType.Success,
                    ResponseCode = ResponseCodeType.NoError,
                    ResponseCodeSpecified = true,
                    Items = new ArrayOfRealItemsType {
                        Items = new ItemType[] {
                        new CancelCalendarItemType { ItemId = new ItemIdType { Id = calCancel.ReferenceItemId.Id } }
                    }
                    }
                };

                rmt.Add(responseMessage);
                ict.Add(ItemsChoiceType4.CreateItemResponseMessage);
            }
            catch (Exception ex) {
                Utility.AddEWSLog("Exception [" + MethodBase.GetCurrentMethod().Name + "]: " + ex.Message + "\r\n" + ex.StackTrace);

                // Any exception, such as an ID that does not decode, fewer than two '|' parts, or
                // an unknown owner, gives ErrorItemNotFound. The entry still echoes the same
                // reference ID, keeping one entry for this item.
                var responseMessage = new ItemInfoResponseMessageType {
                    ResponseClass = ResponseClassType.Error,
                    ResponseCode = ResponseCodeType.ErrorItemNotFound,
                    ResponseCodeSpecified = true,
                    MessageXml = new ResponseMessageTypeMessageXml { Any = new System.Xml.XmlElement[0] },
                    MessageText = "Calendar item not found",
                    DescriptiveLinkKey = 0,
                    DescriptiveLinkKeySpecified = true,
                    Items = new ArrayOfRealItemsType {
                        Items = new ItemType[] {
                        new CancelCalendarItemType { ItemId = new ItemIdType { Id = calCancel.ReferenceItemId.Id } }
                    }
                    }
                };
                rmt.Add(responseMessage);
                ict.Add(ItemsChoiceType4.CreateItemResponseMessage);
            }
        }

    }
}
