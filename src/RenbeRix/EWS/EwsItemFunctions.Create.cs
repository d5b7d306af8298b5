using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using ZallaLio.Config.Calendaring;
using EvbeDex.Standards.Calendaring;
using CalendarEvent = EvbeDex.Standards.Calendaring.Event;
using ZallaLio.RemoteInterface.DataClasses;
using ZallaLio.RemoteInterface.Sharing;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Messages;
using EWS;

namespace RenbeRix.EWS
{
    using Utility = RenbeRix.HelperClasses.Misc.Utility;

    public partial class EwsItemFunctions   // CreateItem: contacts, calendar items, declines
    {
        /// <summary>
        /// The folder path a CreateItem saves into and the address of its owner: a folder ID is
        /// looked up (a shared folder, "publicfoldersroot*\owner|path", belongs to its owner), and
        /// without one the item goes to the user's own folder of defaultPath.
        /// </summary>
        private static string GetCreateFolder(CreateItemType request, UserData user, string defaultPath, out string path, out string ownerEmail)
        {
            var folderId = request.SavedItemFolderId == null ? null : request.SavedItemFolderId.Item as FolderIdType;
            path = folderId == null ? defaultPath : RemoteWrapper.GetFolderPathFromID(user, folderId.Id);
            return SplitOwnerPath(user, path, out ownerEmail);
        }

        /// <summary>
        /// The owner's own path of a folder path and the owner's address: a shared folder,
        /// "publicfoldersroot*\owner|path", belongs to its owner; any other to the user.
        /// </summary>
        private static string SplitOwnerPath(UserData user, string path, out string ownerEmail)
        {
            ownerEmail = user.EmailAddress;
            if (!path.StartsWith("publicfoldersroot*\\"))
                return path;
            var parts = path.Replace("publicfoldersroot*\\", "").Split('|');
            ownerEmail = parts[0] + "@" + user.Domain;
            return parts[1];
        }

        /// <summary>
        /// Whether the user may write into the owner's store of the kind: always for the user's
        /// own, otherwise through a share of the owner's with Full access.
        /// </summary>
        private static bool CanWriteTo(UserData user, string ownerEmail, SharingItem kind)
        {
            return user.EmailAddress.EqualsInvariant(ownerEmail) ||
                   RemoteWrapper.GetSharesAvailableToUser(user).Any(x => x.ShareType == kind && x.Access == ShareAccess.Full && x.OwnerUsername + "@" + user.Domain == ownerEmail);
        }

        private static ItemInfoResponseMessageType AccessDeniedResponse()
        {
            return new ItemInfoResponseMessageType { ResponseClass = ResponseClassType.Error, ResponseCode = ResponseCodeType.ErrorAccessDenied, ResponseCodeSpecified = true, MessageText = "Access denied", DescriptiveLinkKey = 0, DescriptiveLinkKeySpecified = true };
        }

        private static ItemInfoResponseMessageType CreatedResponse(ItemType item)
        {
            return new ItemInfoResponseMessageType
            {
                ResponseClass = ResponseClassType.Success,
                ResponseCode = ResponseCodeType.NoError,
                ResponseCodeSpecified = true,
                Items = new ArrayOfRealItemsType { Items = new ItemType[] { item } }
            };
        }

        /// <summary>
        /// Adds the contact to the owner's address book, the reverse of SetContactProperties.
        /// </summary>
        private void CreateContactItem(CreateItemType request, UserData user, ContactItemType contactItem, List<ResponseMessageType> rmt, List<ItemsChoiceType4> ict)
        {
            string path, ownerEmail;
            GetCreateFolder(request, user, "contacts*", out path, out ownerEmail);

            if (!CanWriteTo(user, ownerEmail, SharingItem.AddressBook))
            {
                rmt.Add(AccessDeniedResponse());
                ict.Add(ItemsChoiceType4.CreateItemResponseMessage);
                return;
            }

            ContactData contact = new ContactData();
            if (contactItem.CompleteName != null)
            {
                contact.FirstName = contactItem.CompleteName.FirstName ?? "";
                contact.LastName = contactItem.CompleteName.LastName ?? "";
                contact.MiddleName = contactItem.CompleteName.MiddleName ?? "";
                contact.Title = contactItem.CompleteName.Title ?? "";
                contact.Suffix = contactItem.CompleteName.Suffix ?? "";
            }
            // The separate name fields are what clients send; they win over the complete name.
            if (contactItem.GivenName != null)
                contact.FirstName = contactItem.GivenName;
            if (contactItem.Surname != null)
                contact.LastName = contactItem.Surname;
            if (contactItem.MiddleName != null)
                contact.MiddleName = contactItem.MiddleName;
            contact.DisplayAs = contactItem.DisplayName ?? contactItem.Nickname ?? (contact.FirstName + " " + contact.LastName).Trim();

            contact.Company = contactItem.CompanyName ?? (contactItem.Companies != null && contactItem.Companies.Length > 0 ? contactItem.Companies[0] : "");
            contact.CompanyDepartment = contactItem.Department ?? "";
            contact.JobTitle = contactItem.JobTitle ?? "";
            contact.CompanyOffice = contactItem.OfficeLocation ?? "";
            contact.WebPage = contactItem.BusinessHomePage ?? "";
            if (contactItem.BirthdaySpecified)
                contact.BirthDate = contactItem.Birthday.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            if (contactItem.Body != null && contactItem.Body.Value != null)
                contact.AdditionalInfo = contactItem.Body.BodyType1 == BodyTypeType.HTML ? EvbeDex.ZallaLio.MailStore.HtmlConverter.HtmlToPlainText(contactItem.Body.Value) : contactItem.Body.Value;
            if (contactItem.Categories != null)
                contact.categories = contactItem.Categories;
            if (contactItem.ImAddresses != null && contactItem.ImAddresses.Length > 0)
                contact.IM = contactItem.ImAddresses[0].Value ?? "";

            if (contactItem.EmailAddresses != null)
            {
                foreach (EmailAddressDictionaryEntryType entry in contactItem.EmailAddresses)
                {
                    switch (entry.Key)
                    {
                        case EmailAddressKeyType.EmailAddress1: contact.SetEmailAddress(entry.Value ?? "", 0); break;
                        case EmailAddressKeyType.EmailAddress2: contact.SetEmailAddress(entry.Value ?? "", 1); break;
                        case EmailAddressKeyType.EmailAddress3: contact.SetEmailAddress(entry.Value ?? "", 2); break;
                    }
                }
            }

            if (contactItem.PhoneNumbers != null)
            {
                foreach (PhoneNumberDictionaryEntryType entry in contactItem.PhoneNumbers)
                {
                    string value = entry.Value ?? "";
                    switch (entry.Key)
                    {
                        case PhoneNumberKeyType.HomePhone: contact.SetPhoneNumber(PhoneNumberType.Home, value); break;
                        case PhoneNumberKeyType.HomePhone2: contact.SetPhoneNumber(PhoneNumberType.Home, value, 1); break;
                        case PhoneNumberKeyType.BusinessPhone: contact.SetPhoneNumber(PhoneNumberType.Business, value); break;
                        case PhoneNumberKeyType.BusinessPhone2: contact.SetPhoneNumber(PhoneNumberType.Business, value, 1); break;
                        case PhoneNumberKeyType.MobilePhone: contact.SetPhoneNumber(PhoneNumberType.Mobile, value); break;
                        case PhoneNumberKeyType.Pager: contact.SetPhoneNumber(PhoneNumberType.Pager, value); break;
                        case PhoneNumberKeyType.HomeFax: contact.SetPhoneNumber(PhoneNumberType.HomeFax, value); break;
                        case PhoneNumberKeyType.BusinessFax: contact.SetPhoneNumber(PhoneNumberType.BusinessFax, value); break;
                    }
                }
            }

            if (contactItem.PhysicalAddresses != null)
            {
                foreach (PhysicalAddressDictionaryEntryType entry in contactItem.PhysicalAddresses)
                {
                    switch (entry.Key)
                    {
                        case PhysicalAddressKeyType.Business:
                            contact.BusStreet = entry.Street ?? "";
                            contact.BusCity = entry.City ?? "";
                            contact.BusState = entry.State ?? "";
                            contact.BusZip = entry.PostalCode ?? "";
                            contact.BusCountry = entry.CountryOrRegion ?? "";
                            break;
                        case PhysicalAddressKeyType.Home:
                            contact.HomeStreet = entry.Street ?? "";
                            contact.HomeCity = entry.City ?? "";
                            contact.HomeState = entry.State ?? "";
                            contact.HomeZip = entry.PostalCode ?? "";
                            contact.HomeCountry = entry.CountryOrRegion ?? "";
                            break;
                    }
                }
            }

            string id = RemoteWrapper.AddContactToAddressBook(user, ownerEmail, contact);
            if (string.IsNullOrEmpty(id))
                id = contact.Guid;

            rmt.Add(CreatedResponse(new ContactItemType
            {
                ItemId = new ItemIdType
                {
                    Id = GenerateItemID(id, path),
                    ChangeKey = ExchangeHelpers.EncodeTo64(DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture))
                }
            }));
            ict.Add(ItemsChoiceType4.CreateItemResponseMessage);
        }

        /// <summary>
        /// Adds the event to the owner's calendar (the folder's calendar, "Calendar_" by default)
        /// with the owner as organizer. Its fields are set as an UpdateItem sets them; when it has
        /// attendees and the request asks for invitations, a REQUEST goes to the attendees.
        /// </summary>
        private void CreateCalendarItem(CreateItemType request, UserData user, CalendarItemType calItem, List<ResponseMessageType> rmt, List<ItemsChoiceType4> ict)
        {
            string path, ownerEmail;
            string ownerPath = GetCreateFolder(request, user, "calendar*", out path, out ownerEmail);
            string calendarName = ownerPath.IndexOf('|') > -1 ? ownerPath.Split('|')[1] : "Calendar_";

            if (!CanWriteTo(user, ownerEmail, SharingItem.Calendar))
            {
                rmt.Add(AccessDeniedResponse());
                ict.Add(ItemsChoiceType4.CreateItemResponseMessage);
                return;
            }

            UserData owner = RemoteWrapper.GetUser(user, ownerEmail);
            bool hasAttendees = (calItem.RequiredAttendees != null && calItem.RequiredAttendees.Length > 0) ||
                                (calItem.OptionalAttendees != null && calItem.OptionalAttendees.Length > 0);

            string uid = string.IsNullOrEmpty(calItem.UID) ? Guid.NewGuid().ToString() : calItem.UID;
            var evt = new CalendarEvent
            {
                UID = uid,
                Created = new DateTimeZone(DateTime.UtcNow, "UTC"),
                TimeStamp = new DateTimeZone(DateTime.UtcNow, "UTC"),
                Class = calItem.SensitivitySpecified && calItem.Sensitivity == SensitivityChoicesType.Private ? ClassTypes.Private : ClassTypes.Public,
                OrganizedBy = new Attendee { Address = "MAILTO:" + owner.EmailAddress },
                XMicrosoftCdoAllDayEvent = calItem.IsAllDayEventSpecified && calItem.IsAllDayEvent
            };
            var cal = new VCalendar { Method = hasAttendees ? MethodTypes.REQUEST : MethodTypes.PUBLISH };
            cal.EventList.Add(evt);
            var eventData = new CalendarEventData { UID = uid, Data = cal.ToString() };

            // The item's fields go in as the SetItemField changes an UpdateItem would carry.
            var fields = new List<UnindexedFieldURIType>();
            if (calItem.Subject != null) fields.Add(UnindexedFieldURIType.itemSubject);
            if (calItem.Body != null && calItem.Body.Value != null) fields.Add(UnindexedFieldURIType.itemBody);
            if (calItem.StartSpecified) fields.Add(UnindexedFieldURIType.calendarStart);
            if (calItem.EndSpecified) fields.Add(UnindexedFieldURIType.calendarEnd);
            if (calItem.LegacyFreeBusyStatusSpecified) fields.Add(UnindexedFieldURIType.calendarLegacyFreeBusyStatus);
            if (calItem.Location != null) fields.Add(UnindexedFieldURIType.calendarLocation);
            if (calItem.Recurrence != null) fields.Add(UnindexedFieldURIType.calendarRecurrence);
            if (calItem.RequiredAttendees != null) fields.Add(UnindexedFieldURIType.calendarRequiredAttendees);
            if (calItem.Categories != null) fields.Add(UnindexedFieldURIType.itemCategories);
            fields.Add(UnindexedFieldURIType.itemReminderIsSet);
            if (calItem.ReminderMinutesBeforeStart != null) fields.Add(UnindexedFieldURIType.itemReminderMinutesBeforeStart);
            var changes = new List<ItemChangeDescriptionType>(fields.Select(f => new SetItemFieldType { Item = new PathToUnindexedFieldType { FieldURI = f }, Item1 = calItem }));
            if (calItem.ExtendedProperty != null)
            {
                foreach (ExtendedPropertyType extProp in calItem.ExtendedProperty)
                {
                    if (extProp.ExtendedFieldURI != null)
                        changes.Add(new SetItemFieldType { Item = extProp.ExtendedFieldURI, Item1 = new CalendarItemType { ExtendedProperty = new[] { extProp } } });
                }
            }
            ExchangeHelpers.UpdateCalendarItem(changes, ref eventData);

            if (calItem.OptionalAttendees != null && calItem.OptionalAttendees.Length > 0)
            {
                VCalendar withOptional = VCalendar.Parse(eventData.Data);
                foreach (AttendeeType attendee in calItem.OptionalAttendees)
                {
                    withOptional.GetMainEvent().AttendeeList.Add(new Attendee
                    {
                        Address = attendee.Mailbox.EmailAddress, CommonName = attendee.Mailbox.Name, Role = RoleTypes.OPT_PARTICIPANT, Rsvp = "TRUE", ParticipationStatus = "NEEDS-ACTION"
                    });
                }
                eventData.Data = withOptional.ToString();
            }
            eventData.NextEvent = DateTime.UtcNow;

            CalendarData calendar = RemoteWrapper.GetCalendarEvents(user, owner.Domain, owner.UserName, calendarName);
            calendar.SetEvent(eventData);
            RemoteWrapper.UpdateCalendarEvents(user, owner.Domain, owner.UserName, calendarName, calendar, "Sync-EWS-CreateItem", false);

            if (hasAttendees && request.SendMeetingInvitations != CalendarItemCreateOrDeleteOperationType.SendToNone)
                SendInvitation(user, owner, eventData.Data);

            rmt.Add(CreatedResponse(new CalendarItemType
            {
                ItemId = new ItemIdType
                {
                    Id = GenerateItemID(uid, path),
                    ChangeKey = ExchangeHelpers.EncodeTo64(DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture))
                }
            }));
            ict.Add(ItemsChoiceType4.CreateItemResponseMessage);
        }

        /// <summary>
        /// Mails the event as a text/calendar REQUEST from the organizer to every attendee but the
        /// organizer (as UpdateItem does for a changed meeting). A failure is logged; the saved
        /// event stays.
        /// </summary>
        private void SendInvitation(UserData user, UserData organizer, string calendarText)
        {
            try
            {
                CalendarEvent evt = VCalendar.Parse(calendarText).GetMainEvent();
                string[] addresses = evt.AttendeeList.Select(a => a.AddressStripped).Where(a => a.Length > 0 && !a.EqualsInvariant(organizer.EmailAddress)).ToArray();
                if (addresses.Length == 0)
                    return;

                UserMailSettingsData settings = RemoteWrapper.GetUsersMailSettings(user, organizer.EmailAddress);
                string replyAddr = settings.ReplyToAddress.Trim();
                if (replyAddr.Length == 0)
                    replyAddr = organizer.EmailAddress;
                string displayAs = settings.UserContactInfo.DisplayAs.Trim();
                string fromAddress = displayAs.Length > 0 ? "\"" + displayAs + "\" <" + organizer.EmailAddress + ">" : organizer.EmailAddress;

                var msgCreator = new EvbeDex.Common.MIME.MimeMessageCreator("text", "calendar; method=REQUEST", settings.TextEncoding, EvbeDex.Common.MIME.MIMETransferEncoding._8Bit);
                msgCreator.Data = calendarText;
                msgCreator.From = fromAddress;
                msgCreator.Subject = EvbeDex.Common.Text.Encoder.EncodeHeaderString(evt.Summary, settings.TextEncoding, "Subject: ").text;
                msgCreator.Date = EvbeDex.Common.TextHelper.GetRFC822Date();
                msgCreator.To = ComposeHelper.GetEncodedEmailAddressList(addresses.Join(","), settings.TextEncoding);
                msgCreator.SetHeader("Reply-To", replyAddr);

                RemoteWrapper.SendMessage(user, organizer.EmailAddress, addresses, msgCreator.ToString(), true);
            }
            catch (Exception ex)
            {
                Utility.AddEWSLog("Exception [" + MethodBase.GetCurrentMethod().Name + "]: " + ex.Message + "\r\n" + ex.StackTrace);
            }
        }

        /// <summary>
        /// Declines the invitation in the referenced message: DeclineInvitation marks the event
        /// declined in the user's calendar and answers the organizer.
        /// </summary>
        private void CreateDeclineItem(DeclineItemType declineItem, UserData user, List<ResponseMessageType> rmt, List<ItemsChoiceType4> ict)
        {
            ItemInfoResponseMessageType responseMessage;
            try
            {
                var separatedMsgId = ExchangeHelpers.SeperateMessageID(declineItem.ReferenceItemId.Id);
                var path = RemoteWrapper.GetFolderPathFromID(user, separatedMsgId.FolderID);
                var msg = RemoteWrapper.GetMessage(user, user.EmailAddress, path, separatedMsgId.Uid);
                if (msg.FindCalendarSubPart(msg.mainPart) == null)
                    throw new ArgumentException("The referenced message holds no invitation.");

                DeclineInvitation(msg, user);
                responseMessage = new ItemInfoResponseMessageType
                {
                    ResponseClass = ResponseClassType.Success,
                    ResponseCode = ResponseCodeType.NoError,
                    ResponseCodeSpecified = true,
                    Items = new ArrayOfRealItemsType { Items = new ItemType[0] }
                };
            }
            catch (Exception ex)
            {
                Utility.AddEWSLog("Exception [" + MethodBase.GetCurrentMethod().Name + "]: " + ex.Message + "\r\n" + ex.StackTrace);
                responseMessage = new ItemInfoResponseMessageType
                {
                    ResponseClass = ResponseClassType.Error,
                    ResponseCode = ResponseCodeType.ErrorInvalidItemForOperationDeclineItem,
                    ResponseCodeSpecified = true
                };
            }
            rmt.Add(responseMessage);
            ict.Add(ItemsChoiceType4.CreateItemResponseMessage);
        }
    }
}
