/*
 * Fills EWS response objects (messages, notes shown as messages, contacts, tasks and calendar
 * items) from the mail store's data, and handles declining a meeting invitation. Each
 * Set*Properties method follows the same order: detail fields when the request's BaseShape is
 * Default or AllProperties, then an ItemId for IdOnly, Default or AllProperties, then any
 * AdditionalProperties handed to the matching Handle* method. Item ids are built from the folder
 * id that RemoteWrapper.GetFolderID returns for the current user, joined with the item's own key
 * and passed through ExchangeHelpers. CheckCalendarEvents reports whether two calendars differ in
 * ways that matter. DeclineInvitation records the decline in the user's calendar and mails a REPLY
 * to the organizer.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Misc;
using RenbeRix.HelperClasses.Users;
using ZallaLio.Config.Calendaring;
using EvbeDex.Standards.Calendaring;
using CalendarEvent = EvbeDex.Standards.Calendaring.Event;
using ZallaLio.RemoteInterface.DataClasses;
using EvbeDex.Common.MIME;
using EvbeDex.Common.Text;
using EvbeDex.Web;
using EWS;

namespace RenbeRix.EWS
{
    // RenbeRix.HelperClasses and .Misc both hold a Utility; the EWS log is .Misc's (as EwsFolderFunctions names it).
    using Utility = RenbeRix.HelperClasses.Misc.Utility;

 public partial class EwsItemFunctions
 {
  /// <summary>
  /// MIME content is attached first, and only when _incMime is set. The shape flags then decide
  /// which field groups get filled, and AdditionalProperties are applied last, on top of those
  /// fields.
  /// </summary>
  private void SetItemProperties(ItemResponseShapeType shape, ZallaLio.Config.Messages.MessageData message, ref MessageType messageType, string folderPath, UserData owner = null)
  {
   if (_incMime)
   {
    TrySetMessageMimeContent(message, ref messageType, folderPath, owner);
   }

   DefaultShapeNamesType baseShape = shape.BaseShape;
   // The flags nest: AllProperties turns on the Default and IdOnly groups too, and Default turns
   // on IdOnly. So IdOnly sets just the ItemId, while AllProperties also sets the body.
   bool allProperties = baseShape == DefaultShapeNamesType.AllProperties;
   bool defaultProperties = allProperties || baseShape == DefaultShapeNamesType.Default;
   bool idProperties = defaultProperties || baseShape == DefaultShapeNamesType.IdOnly;

   if (allProperties)
   {
    bool foundHtml = true;
    // The starting value of foundHtml is replaced by the out argument. The body is marked HTML
    // only when GetHTML reports that HTML was found; otherwise the same string is sent as Text.
    string html = message.GetHTML(out foundHtml, "UTF8");

    messageType.Body = new BodyType
    {
     Value = html,
     BodyType1 = (foundHtml ? BodyTypeType.HTML : BodyTypeType.Text)
    };
   }

   if (defaultProperties)
   {
    messageType.Subject = message.subject;
    // Sensitivity is always reported as Normal. From uses the stored sender string as both address
    // and display name, with SMTP routing.
    messageType.Sensitivity = SensitivityChoicesType.Normal;
    messageType.SensitivitySpecified = true;
    messageType.Size = message.size;
    messageType.SizeSpecified = true;
    // internalDate is converted to UTC before it is reported as the received time.
    messageType.DateTimeReceived = message.internalDate.ToUniversalTime();
    messageType.DateTimeReceivedSpecified = true;
    messageType.IsRead = message.isSeen;
    messageType.IsReadSpecified = true;
    messageType.From = new SingleRecipientType
    {
     Item = new EmailAddressType
     {
      EmailAddress = message.from,
      Name = message.from,
      RoutingType = "SMTP"
     }
    };
   }

   if (idProperties)
   {
    // For another user's folder, the folder id is looked up under publicfoldersroot* using the
    // owner's user name and folderPath. The change key comes from the message's internal date, so
    // repeated requests give the same key.
    if (owner != null)
    {
     messageType.ItemId = new ItemIdType
     {
      Id = ExchangeHelpers.GenerateMessageID(RemoteWrapper.GetFolderID(_currentUser, "publicfoldersroot*\\" + owner.UserName + "|" + folderPath), message.uid),
      ChangeKey = ExchangeHelpers.EncodeTo64(message.internalDate.ToString("o", CultureInfo.InvariantCulture))
     };
    }
    else
    {
     // For the current user's own folder, the change key includes the current UTC time. It
     // therefore differs on every call, even for an unchanged message.
     messageType.ItemId = new ItemIdType
     {
      Id = ExchangeHelpers.GenerateMessageID(RemoteWrapper.GetFolderID(_currentUser, folderPath), message.uid),
      ChangeKey = ExchangeHelpers.EncodeTo64(DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture) + "|" + message.uid)
     };
    }
   }

   if (shape.AdditionalProperties != null)
   {
    HandleAdditionalItemProperties(shape.AdditionalProperties, message, ref messageType, folderPath, owner);
   }
  }

  /// <summary>
  /// Notes are returned as MessageType items. Only Default and AllProperties fill the content
  /// fields. No MIME or body-type flag is checked here, unlike messages.
  /// </summary>
  private void SetNoteProperties(ItemResponseShapeType shape, ZallaLio.RemoteInterface.DataClasses.NoteData note, ref MessageType messageType, string folderPath)
  {
   switch (shape.BaseShape)
   {
    case DefaultShapeNamesType.Default:
    case DefaultShapeNamesType.AllProperties:
    {
     messageType.Body = new BodyType
     {
      BodyType1 = BodyTypeType.HTML,
      Value = note.IsPlainText ? EvbeDex.ZallaLio.MailStore.HtmlConverter.PlainTextToHtml(note.text) : note.text
     };

     // The created and sent times both come from the note's last-modified value, because no other
     // timestamp is read from the note.
     messageType.DateTimeCreated = note.LastModifiedUTC.Date;
     messageType.DateTimeCreatedSpecified = true;
     messageType.DateTimeSent = note.LastModifiedUTC.Date;
     messageType.DateTimeSentSpecified = true;
     messageType.HasAttachments = false;
     messageType.HasAttachmentsSpecified = true;
     messageType.ResponseObjects = new ResponseObjectType[]
      {
       new ForwardItemType()
      };
     messageType.Sensitivity = SensitivityChoicesType.Normal;
     messageType.SensitivitySpecified = true;
     // Size is the character count of the note text, not a byte count.
     messageType.Size = note.text.Length;
     messageType.SizeSpecified = true;
     // Without a subject, the first 50 characters of the text stand in. A 120-character note gives
     // its first 50 characters, and a 10-character note gives all 10.
     messageType.Subject = string.IsNullOrEmpty(note.subject) ? note.text.Substring(0, Math.Min(50, note.text.Length)) : note.subject;
    }
    break;
   }

   if (shape.BaseShape == DefaultShapeNamesType.IdOnly || shape.BaseShape == DefaultShapeNamesType.Default || shape.BaseShape == DefaultShapeNamesType.AllProperties)
   {
    messageType.ItemId = new ItemIdType
    {
     Id = GenerateItemID(note.guid, folderPath),
     ChangeKey = ExchangeHelpers.EncodeTo64(note.LastModifiedUTC.ToString("u", CultureInfo.InvariantCulture))
    };
   }

   if (shape.AdditionalProperties != null)
   {
    HandleAdditionalNoteProperties(shape.AdditionalProperties, note, ref messageType, folderPath);
   }
  }

  /// <summary>
  /// Only Default and AllProperties fill the contact details. The contact's Guid and folderPath
  /// form its id, and owner is used only by the additional-property handler.
  /// </summary>
  private void SetContactProperties(ItemResponseShapeType shape, ZallaLio.RemoteInterface.DataClasses.ContactData contactData, ref ContactItemType contactItem, string folderPath, UserData owner = null)
  {
   switch (shape.BaseShape)
   {
    case DefaultShapeNamesType.Default:
    case DefaultShapeNamesType.AllProperties:
    {
     contactItem.Body = new BodyType
     {
      BodyType1 = BodyTypeType.Text,
      Value = contactData.AdditionalInfo
     };

     contactItem.CompanyName = contactData.Company;

     contactItem.CompleteName = new CompleteNameType
     {
      FirstName = contactData.FirstName,
      LastName = contactData.LastName,
      MiddleName = contactData.MiddleName,
      Nickname = contactData.DisplayAs,
      Suffix = contactData.Suffix,
      Title = contactData.Title
     };

     // FileAs mapping is fixed to LastCommaFirst and is not read from the contact.
     contactItem.FileAsMapping = FileAsMappingType.LastCommaFirst;
     contactItem.FileAsMappingSpecified = true;
     contactItem.HasAttachments = false;
     contactItem.HasAttachmentsSpecified = true;
     contactItem.ImAddresses = new[]
      {
       new ImAddressDictionaryEntryType
       {
        Key = ImAddressKeyType.ImAddress1,
        Value = contactData.IM
       }
      };
     // The three email slots map to stored addresses 0, 1 and 2, in that order.
     contactItem.EmailAddresses = new[]
      {
       new EmailAddressDictionaryEntryType
       {
        Key = EmailAddressKeyType.EmailAddress1,
        Value = contactData.GetEmailAddress(0)
       },
       new EmailAddressDictionaryEntryType
       {
        Key = EmailAddressKeyType.EmailAddress2,
        Value = contactData.GetEmailAddress(1)
       },
       new EmailAddressDictionaryEntryType
       {
        Key = EmailAddressKeyType.EmailAddress3,
        Value = contactData.GetEmailAddress(2)
       }
      };

     contactItem.JobTitle = contactData.JobTitle;
     contactItem.OfficeLocation = contactData.CompanyOffice;
     // Exactly two physical addresses are returned: business at index 0 and home at index 1.
     contactItem.PhysicalAddresses = new PhysicalAddressDictionaryEntryType[2];
     contactItem.PhysicalAddresses[0] = new PhysicalAddressDictionaryEntryType
     {
      Key = PhysicalAddressKeyType.Business,
      Street = contactData.BusStreet,
      State = contactData.BusState,
      PostalCode = contactData.BusZip,
      CountryOrRegion = contactData.BusCountry,
      City = contactData.BusCity
     };
     contactItem.PhysicalAddresses[1] = new PhysicalAddressDictionaryEntryType
     {
      Key = PhysicalAddressKeyType.Home,
      Street = contactData.HomeStreet,
      State = contactData.HomeState,
      PostalCode = contactData.HomeZip,
      CountryOrRegion = contactData.HomeCountry,
      City = contactData.HomeCity
     };

     // Seven phone entries are built. Home and business numbers each get two slots (indexes 0 and
     // 1); mobile, business fax and home fax get one slot each.
     var phoneNumbers = new List<PhoneNumberDictionaryEntryType>
      {
       new PhoneNumberDictionaryEntryType
       {
        Key = PhoneNumberKeyType.HomePhone,
        Value = contactData.GetPhoneNumber(PhoneNumberType.Home, 0)
       },
       new PhoneNumberDictionaryEntryType
       {
        Key = PhoneNumberKeyType.HomePhone2,
        Value = contactData.GetPhoneNumber(PhoneNumberType.Home, 1)
       },
       new PhoneNumberDictionaryEntryType
       {
        Key = PhoneNumberKeyType.BusinessPhone,
        Value = contactData.GetPhoneNumber(PhoneNumberType.Business, 0)
       },
       new PhoneNumberDictionaryEntryType
       {
        Key = PhoneNumberKeyType.BusinessPhone2,
        Value = contactData.GetPhoneNumber(PhoneNumberType.Business, 1)
       },
       new PhoneNumberDictionaryEntryType
       {
        Key = PhoneNumberKeyType.MobilePhone,
        Value = contactData.GetPhoneNumber(PhoneNumberType.Mobile, 0)
       },
       new PhoneNumberDictionaryEntryType
       {
        Key = PhoneNumberKeyType.BusinessFax,
        Value = contactData.GetPhoneNumber(PhoneNumberType.BusinessFax, 0)
       },
       new PhoneNumberDictionaryEntryType
       {
        Key = PhoneNumberKeyType.HomeFax,
        Value = contactData.GetPhoneNumber(PhoneNumberType.HomeFax, 0)
       }
      };
     contactItem.PhoneNumbers = phoneNumbers.ToArray();
    }
    break;
   }

   if (shape.BaseShape == DefaultShapeNamesType.IdOnly || shape.BaseShape == DefaultShapeNamesType.Default || shape.BaseShape == DefaultShapeNamesType.AllProperties)
   {
    contactItem.ItemId = new ItemIdType
    {
     Id = GenerateItemID(contactData.Guid, folderPath),
     ChangeKey = ExchangeHelpers.EncodeTo64(DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture))
    };
   }

   if (shape.AdditionalProperties != null)
   {
    HandleAdditionalContactsProperties(shape.AdditionalProperties, contactData, ref contactItem, folderPath, owner);
   }
  }

  /// <summary>
  /// Tasks get detail fields for Default and AllProperties. Their ids use a fixed tasks folder
  /// rather than a path argument.
  /// </summary>
  private void SetTaskProperties(ItemResponseShapeType shape, Todo taskData, ref TaskType taskType, UserData owner = null)
  {
   switch (shape.BaseShape)
   {
    case DefaultShapeNamesType.Default:
    case DefaultShapeNamesType.AllProperties:
    {
     // DueDate is set and flagged only when the task has a due date. StartDate is always flagged.
     if (taskData.ContainsDueDate)
     {
      taskType.DueDate = taskData.Due.Date;
      taskType.DueDateSpecified = true;
     }
     taskType.HasAttachments = false;
     taskType.HasAttachmentsSpecified = true;
     taskType.PercentComplete = taskData.PercentComplete;
     taskType.PercentCompleteSpecified = true;
     taskType.StartDate = taskData.DateStart.Date;
     taskType.StartDateSpecified = true;

     // Both Cancelled and InProgress map to Deferred, and the store's Confirmed maps to
     // InProgress. Any other status leaves Status at its existing value, while StatusSpecified is
     // still set to true.
     switch (taskData.Status)
     {
      case EventStatus.Cancelled:
      case EventStatus.InProgress:
       taskType.Status = TaskStatusType.Deferred;
       break;
      case EventStatus.NotStarted:
       taskType.Status = TaskStatusType.NotStarted;
       break;
      case EventStatus.Waiting:
       taskType.Status = TaskStatusType.WaitingOnOthers;
       break;
      case EventStatus.Completed:
       taskType.Status = TaskStatusType.Completed;
       break;
      case EventStatus.Confirmed:
       taskType.Status = TaskStatusType.InProgress;
       break;
     }
     taskType.StatusSpecified = true;
     taskType.Subject = taskData.Summary;
    }
    break;
   }

   if (shape.BaseShape == DefaultShapeNamesType.IdOnly || shape.BaseShape == DefaultShapeNamesType.Default || shape.BaseShape == DefaultShapeNamesType.AllProperties)
   {
    if (owner == null)
    {
     taskType.ItemId = new ItemIdType
     {
      Id = GenerateItemID(taskData.UID, "tasks*"),
      ChangeKey = ExchangeHelpers.EncodeTo64(DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture))
     };
    }
    else
    {
     taskType.ItemId = new ItemIdType
     {
      Id = GenerateItemID(taskData.UID, "publicfoldersroot*\\" + owner.EmailAddress.Split('@')[0] + "|tasks*"),
      ChangeKey = ExchangeHelpers.EncodeTo64(DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture))
     };
    }
   }

   if (shape.AdditionalProperties != null)
   {
    HandleAdditionalTaskProperties(shape.AdditionalProperties, taskData, ref taskType, owner);
   }
  }

  /// <summary>
  /// The stored iCalendar text is parsed and its main event is used. If there is none, calType is
  /// left untouched. The RRULE and date checks below only log problems and never stop processing.
  /// </summary>
  private void SetCalendarItemProperties(ItemResponseShapeType shape, ZallaLio.Config.Calendaring.CalendarEventData calData, CalendarItemType calType, string folderPath, UserData owner)
  {
   CalendarEvent calendarEvent = VCalendar.Parse(calData.Data).GetMainEvent();
   if (calendarEvent == null)
   {
    return;
   }

   // Log lines name the owner when one is given, and otherwise the current user.
   string logAddress = (owner ?? _currentUser).EmailAddress;

   if (calendarEvent.RRule != null)
   {
    if (calendarEvent.RRule.Frequency == RecurringRule.FrequencyTypes.Yearly)
    {
     if (calendarEvent.RRule.MonthDays == null || calendarEvent.RRule.Months == null)
     {
      Utility.AddEWSLog(string.Format("User [{0}] with calendar [{1}] has malformed Yearly RRULE MonthDays [{2}] Months [{3}]", logAddress, calData.UID, calendarEvent.RRule.MonthDays, calendarEvent.RRule.Months));
     }
    }
    else if (calendarEvent.RRule.Frequency == RecurringRule.FrequencyTypes.Monthly)
    {
     if (calendarEvent.RRule.MonthDays == null)
     {
      Utility.AddEWSLog(string.Format("User [{0}] with calendar [{1}] has malformed Monthly RRULE MonthDays [{2}]", logAddress, calData.UID, calendarEvent.RRule.MonthDays));
     }
    }
   }

   // An event whose start is later than its end is logged, but it is still returned as it is.
   if (calendarEvent.DateStart.Date.Ticks > calendarEvent.DateEnd.Date.Ticks)
   {
    Utility.AddEWSLog("User [" + logAddress + "] with calendar [" + calData.UID + "] has a start date [" + calendarEvent.DateStart.Date.ToLongDateString() + "] later than the end date [" + calendarEvent.DateEnd.Date.ToLongDateString() + "]");
   }

   switch (shape.BaseShape)
   {
    case DefaultShapeNamesType.Default:
    case DefaultShapeNamesType.AllProperties:
    {
     calType.StartSpecified = true;
     calType.Start = calendarEvent.DateStart.Date;
     // All-day starts, and starts not in UTC, are shifted by the current user's time-zone bias at
     // that date. With a bias of two hours, 10:00 becomes 08:00. The end is adjusted the same way,
     // using the end date's own bias.
     if (calendarEvent.IsAllDay() || !calendarEvent.DateStart.TimeZone.EqualsInvariant("UTC"))
     {
      calType.Start -= UserInformation.GetUserTimeZoneBias(_currentUser, calendarEvent.DateStart.Date);
     }
     calType.EndSpecified = true;
     calType.End = calendarEvent.DateEnd.Date;
     if (calendarEvent.IsAllDay() || !calendarEvent.DateEnd.TimeZone.EqualsInvariant("UTC"))
     {
      calType.End -= UserInformation.GetUserTimeZoneBias(_currentUser, calendarEvent.DateEnd.Date);
     }
     calType.HasAttachments = false;
     calType.HasAttachmentsSpecified = true;
     // Only Opaque transparency reports Busy. Any other value reports Free.
     calType.LegacyFreeBusyStatus = calendarEvent.Transparent == Transparencies.Opaque ? LegacyFreeBusyType.Busy : LegacyFreeBusyType.Free;
     calType.LegacyFreeBusyStatusSpecified = true;
     calType.Location = calendarEvent.Location;
     // When the organizer has no address, the current user's address is used. The name falls back
     // from CommonName to that same address.
     calType.Organizer = new SingleRecipientType
     {
      Item = new EmailAddressType
      {
       RoutingType = "SMTP",
       EmailAddress = string.IsNullOrEmpty(calendarEvent.OrganizedBy.AddressStripped) ? _currentUser.EmailAddress : calendarEvent.OrganizedBy.AddressStripped,
       Name = calendarEvent.OrganizedBy.CommonName.HasValue() ? calendarEvent.OrganizedBy.CommonName : string.IsNullOrEmpty(calendarEvent.OrganizedBy.AddressStripped) ? _currentUser.EmailAddress : calendarEvent.OrganizedBy.AddressStripped
      }
     };
     calType.Subject = calendarEvent.Summary;
     calType.ResponseObjects = new ResponseObjectType[]
      {
       new ForwardItemType()
      };
     // Every attendee is listed as required, with an Unknown response, whatever role or status the
     // iCalendar data holds.
     var attendees = new List<AttendeeType>();
     foreach (var attendee in calendarEvent.AttendeeList)
     {
      attendees.Add(new AttendeeType
      {
       Mailbox = new EmailAddressType
       {
        Name = attendee.CommonName,
        EmailAddress = attendee.AddressStripped,
        RoutingType = "SMTP"
       },
       ResponseType = ResponseTypeType.Unknown,
       ResponseTypeSpecified = true
      });
     }
     calType.RequiredAttendees = attendees.ToArray();
    }
    break;
   }

   if (shape.BaseShape == DefaultShapeNamesType.IdOnly || shape.BaseShape == DefaultShapeNamesType.Default || shape.BaseShape == DefaultShapeNamesType.AllProperties)
   {
    // For a shared owner, the calendar folder under publicfoldersroot* is used and folderPath is
    // ignored. In both branches the change key is the current time.
    if (owner != null)
    {
     calType.ItemId = new ItemIdType
     {
      Id = GenerateItemID(calData.UID, "publicfoldersroot*\\" + owner.EmailAddress.Split('@')[0] + "|calendar*"),
      ChangeKey = ExchangeHelpers.EncodeTo64(DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture))
     };
    }
    else
    {
     string changeKey = ExchangeHelpers.EncodeTo64(DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture));
     calType.ItemId = new ItemIdType
     {
      Id = GenerateItemID(calData.UID, folderPath),
      ChangeKey = changeKey
     };
    }
   }

   // The body depends only on BodyTypeSpecified, not on BaseShape, so even IdOnly gets it when
   // requested. It is always plain text converted from the description's HTML.
   if (shape.BodyTypeSpecified)
   {
    calType.Body = new BodyType()
    {
     BodyType1 = BodyTypeType.Text,
     Value = EvbeDex.ZallaLio.MailStore.HtmlConverter.HtmlToPlainText(calendarEvent.Description)
    };
   }

   if (shape.AdditionalProperties != null)
   {
    HandleAdditionalCalendarItemProperties(shape.AdditionalProperties, calData, calType, owner);
   }
  }

  /// <summary>
  /// Returns true when the two main events differ in attendees, start, end, trimmed location or
  /// recurrence frequency. It returns false without comparing when the second event does not recur
  /// and either end time has already passed. Both events must have a main event.
  /// </summary>
  private bool CheckCalendarEvents(VCalendar v1, VCalendar v2)
  {
   CalendarEvent evt1 = v1.GetMainEvent();
   CalendarEvent evt2 = v2.GetMainEvent();

   // The "mailto:" prefixes are removed so the same addresses, written with or without the prefix,
   // compare equal.
   var cmp1Att = evt1.AttendeeCsv.ReplaceInvariant("mailto:", "");
   var cmp2Att = evt2.AttendeeCsv.ReplaceInvariant("mailto:", "");

   // Times marked "local" are shifted by the current user's time-zone bias, so a local time and a
   // UTC time for the same moment compare equal.
   var cmp1End = evt1.DateEnd.TimeZone.EqualsInvariant("local") ? evt1.DateEnd.Date - UserInformation.GetUserTimeZoneBias(_currentUser, evt1.DateEnd.Date) : evt1.DateEnd.Date;
   var cmp1Start = evt1.DateStart.TimeZone.EqualsInvariant("local") ? evt1.DateStart.Date - UserInformation.GetUserTimeZoneBias(_currentUser, evt1.DateStart.Date) : evt1.DateStart.Date;
   var cmp2End = evt2.DateEnd.TimeZone.EqualsInvariant("local") ? evt2.DateEnd.Date - UserInformation.GetUserTimeZoneBias(_currentUser, evt2.DateEnd.Date) : evt2.DateEnd.Date;
   var cmp2Start = evt2.DateStart.TimeZone.EqualsInvariant("local") ? evt2.DateStart.Date - UserInformation.GetUserTimeZoneBias(_currentUser, evt2.DateStart.Date) : evt2.DateStart.Date;
   if (evt2.RRule == null || evt2.RRule.Frequency == RecurringRule.FrequencyTypes.None)
   {
    if (cmp2End < DateTime.UtcNow || cmp1End < DateTime.UtcNow)
    {
     return false;
    }
   }

   return cmp1Att != cmp2Att
      || cmp1End != cmp2End
      || cmp1Start != cmp2Start
      || evt1.Location.Trim() != evt2.Location.Trim()
      || evt1.RecurringFrequency != evt2.RecurringFrequency;
  }

  /// <summary>
  /// The message's calendar part is parsed. A stub event marking the UID as declined is saved to
  /// the user's calendar, and a REPLY is mailed for each event where the user, or an alias of the
  /// user, is an attendee with RSVP TRUE. Any exception is logged and swallowed; if it happens
  /// before the update at the end, nothing is saved.
  /// </summary>
  private void DeclineInvitation(ZallaLio.Config.Messages.MessageData msg, UserData user)
  {
   try
   {
    VCalendar vcal1 = VCalendar.Parse(msg.FindCalendarSubPart(msg.mainPart).GetDecodedString());
    ZallaLio.Config.Calendaring.CalendarData calendarEvents = RemoteWrapper.GetCalendarEvents(user, user.Domain, user.UserName, "");
    var calendarEvent = new ZallaLio.Config.Calendaring.CalendarEventData()
    {
     UID = vcal1.GetMainEvent().UID
    };
    // The stored entry is a minimal PUBLISH calendar that carries only the UID, replacing any full
    // event data under that UID.
    calendarEvent.Data = "BEGIN:VCALENDAR\r\nMETHOD:PUBLISH\r\nBEGIN:VEVENT\r\nUID:" + calendarEvent.UID + "\r\nEND:VEVENT\r\nEND:VCALENDAR";
    calendarEvent.Accepted = "!" + DateTime.Now;
    // This change is held only in memory until UpdateCalendarEvents runs, after all events have
    // been handled.
    calendarEvents.SetEvent(calendarEvent);
    foreach (CalendarEvent calendarEvent1 in vcal1.EventList)
    {
     foreach (var attendee1 in calendarEvent1.AttendeeList)
     {
      string address = attendee1.AddressStripped;
      // An attendee matches when its address equals the user's address or is one of the user's
      // aliases.
      if (address.EqualsInvariant(user.EmailAddress) || this.IsInAlias(user.EmailAddress, address, null))
      {
       if (attendee1.Rsvp.ToUpperInvariant() == "TRUE")
       {
        var toAddress = calendarEvent1.OrganizedBy.AddressStripped;
        var vcalendar = new VCalendar()
        {
         Method = MethodTypes.REPLY
        };
        // The reply copies only the identifying and scheduling fields. Its attendee list holds
        // just the declining user, with status DECLINED.
        var calendarEvent2 = new CalendarEvent
        {
         UID = calendarEvent1.UID,
         OrganizedBy = calendarEvent1.OrganizedBy,
         DateStart = calendarEvent1.DateStart,
         DateEnd = calendarEvent1.DateEnd,
         Location = calendarEvent1.Location,
         Transparent = calendarEvent1.Transparent,
         Sequence = calendarEvent1.Sequence,
         TimeStamp = calendarEvent1.TimeStamp,
         Summary = calendarEvent1.Summary,
         Class = calendarEvent1.Class
        };
        var attendee2 = new EvbeDex.Standards.Calendaring.Attendee()
        {
         Address = "MAILTO:" + user.EmailAddress,
         ParticipationStatus = "DECLINED"
        };
        calendarEvent2.AttendeeList.Add(attendee2);
        vcalendar.EventList.Add(calendarEvent2);
        var settings = RemoteWrapper.GetUsersMailSettings(user, user.EmailAddress);
        // A blank reply-to setting falls back to the user's own address.
        var replyTo = settings.ReplyToAddress.Trim();
        if (replyTo.Length == 0)
        {
         replyTo = user.EmailAddress;
        }
        try
        {
         var sourceName = settings.UserContactInfo.DisplayAs.Trim();
         var sourceAddress = user.EmailAddress;
         // When a display name is configured, From takes the form "Name" <address>; otherwise it
         // is the bare address.
         if (sourceName.Length > 0)
         {
          sourceAddress = "\"" + sourceName + "\" <" + sourceAddress + ">";
         }
         var messageCreator = new MimeMessageCreator("text", "calendar; method=REPLY", settings.TextEncoding, MIMETransferEncoding.Base64)
         {
          Data = vcalendar.ToString(),
          Date = TextHelper.GetRFC822Date(),
          From = sourceAddress,
          Subject = Encoder.EncodeHeaderString(GlobalStrings.Declined + " " + calendarEvent2.Summary, settings.TextEncoding, "Subject: ").text,
          To = toAddress
         };
         messageCreator.SetHeader("Reply-To", replyTo);
         RemoteWrapper.SendMessage(user, user.EmailAddress, new string[]
         {
          toAddress
         }, messageCreator.ToString(), true);
         // Stops checking this event's attendees once a reply is sent, so each event produces at
         // most one reply.
         break;
        }
        catch (Exception ex)
        {
         Utility.AddEWSLog("Exception [" + MethodBase.GetCurrentMethod().Name + "]: " + ex.Message + "\r\n" + ex.StackTrace);
         // A failed send is logged, and this event's attendees are no longer checked. Later events
         // are still processed, and the calendar is still saved.
         break;
        }
       }
      }
     }
    }
    // The modified calendar collection is written back once, covering all events handled above.
    RemoteWrapper.UpdateCalendarEvents(user, user.Domain, user.UserName, "Calendar_", calendarEvents, "Sync-EWS-DeclineInvite", false);
   }
   catch (Exception ex)
   {
    Utility.AddEWSLog("Exception [" + MethodBase.GetCurrentMethod().Name + "]: " + ex.Message + "\r\n" + ex.StackTrace);
   }
  }

  /// <summary>
  /// Builds an item id by joining the current user's folder id for folderPath with the item key,
  /// using "|" between them, and passing the result through ExchangeHelpers.EncodeTo64.
  /// </summary>
  private string GenerateItemID(string guid, string folderPath)
  {
   return ExchangeHelpers.EncodeTo64(RemoteWrapper.GetFolderID(_currentUser, folderPath) + "|" + guid);
  }
 }
}
