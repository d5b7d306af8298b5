/*
 * Fills an EWS CalendarItemType with the properties a client asked for, taking most values from
 * the event's stored iCalendar text. The method parses calData.Data and takes the main event. It
 * then walks each requested property path: numeric or tagged extended-field paths add entries to a
 * local list, unindexed field URIs set fields directly on calType, and the other path kinds add
 * nothing. When the loop ends, the list replaces calType.ExtendedProperty, and ReminderDueBy is
 * computed last. Deferring ReminderDueBy lets it use a Start produced by a calendarStart request
 * anywhere in the array. Date shifts use the current user's time zone bias through _currentUser,
 * and effective rights depend on the shares that user can see.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ZallaLio;
using ZallaLio.Config;
using ZallaLio.Config.Calendaring;
using EvbeDex.Standards.Calendaring;
using ZallaLio.RemoteInterface;
using ZallaLio.RemoteInterface.DataClasses;
using ZallaLio.RemoteInterface.Sharing;
using EvbeDex.Common;
using EvbeDex.Web.HelperClasses;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Users;
using File = System.IO.File;
using EWS;

namespace RenbeRix.EWS
{
	public partial class EwsItemFunctions
	{
        #region Private Methods
        /// <summary>
        /// Only the fields matching the requested paths are touched; everything else on calType
        /// keeps whatever the caller put there. A null owner is treated as the caller's own
        /// calendar for effective rights, while a non-null owner is resolved through shares. The
        /// method relies on _currentUser being set, because the time zone bias lookups, the
        /// organizer fallback and the share lookup all read it.
        /// </summary>
        private void HandleAdditionalCalendarItemProperties(BasePathToElementType[] additionalProperties,
                                                            CalendarEventData calData, CalendarItemType calType, UserData owner)
        {
            // Most values below come from this parsed calendar. The exceptions come from the
            // stored record or the user: LastModifiedTime, UID and the Accepted check read
            // calData, and the organizer fallback and bias read _currentUser. vCal is also used
            // later to adjust the times of deleted occurrences.
            var vCal = VCalendar.Parse(calData.Data);
            // The main event is the only component read. Any other components the parsed calendar
            // holds contribute nothing to the result.
            var vItem = vCal.GetMainEvent();
            // With no main event the method returns before the loop runs. calType is then left
            // exactly as passed in, ExtendedProperty included, and no requested field is filled.
            if (vItem == null)
            {
                return;
            }

            // Answers to extended-field requests collect here and are written to
            // calType.ExtendedProperty in one step after the loop. That write replaces any earlier
            // array, even when the list is empty.
            var items = new List<ExtendedPropertyType>();
            // Set by an itemReminderDueBy request. The value itself is computed after the loop, so
            // that a calendarStart request appearing later in the array can still feed it.
            var reminderDueByRequested = false;
            // Each path is handled on its own. A repeated unindexed URI simply recomputes the same
            // field. A repeated extended id, however, adds a second entry to the list, so the
            // result can hold duplicates.
            foreach (var prop in additionalProperties)
            {
                // This is an exact type comparison rather than an is check. An instance of a type
                // derived from PathToExtendedFieldType would match none of the four branches and
                // add nothing.
                if (prop.GetType() == typeof(PathToExtendedFieldType))
                {
                    var et = (PathToExtendedFieldType)prop;
                    // An extended path is classified by the first identifier present: the name
                    // first, then a numeric id with its Specified flag, then the tag. A path
                    // carrying a PropertyName produces no entry at all.
                    if (et.PropertyName != null)
                    {
                        et.PropertyName.ToLowerInvariant();
                    }
                    else if (et.PropertyIdSpecified)
                    {
                        // Only the ids listed in this switch produce entries. Any other numeric id
                        // falls out of the switch and is ignored. Id 0x8560 is listed but skipped,
                        // with the same outcome as an unlisted id.
                        switch(et.PropertyId)
                        {
                            case 0x8560:
                                continue;
                            case 0x8501:
                                // The reminder offset is negated, so an alarm span of minus 15
                                // minutes yields the text "15". TotalMinutes is a double, so
                                // fractional spans keep their fraction: a span of minus 90 seconds
                                // becomes "1.5".
                                items.Add(new ExtendedPropertyType
                                              {
                                                  Item = (-vItem.ReminderTimeSpan).TotalMinutes.ToString(),
                                                  ExtendedFieldURI = new PathToExtendedFieldType
                                                                         {
                                                                             DistinguishedPropertySetId = DistinguishedPropertySetType.Common,
                                                                             DistinguishedPropertySetIdSpecified = true,
                                                                             PropertyId = 0x8501,
                                                                             PropertyIdSpecified = true,
                                                                             PropertyType = MapiPropertyTypeType.Integer
                                                                         }
                                              });
                                continue;
                            case 0x8503:
                                // Reports whether the event has at least one alarm. bool.ToString
                                // gives "True" or "False" with a capital first letter, and that
                                // text becomes the property value.
                                items.Add(new ExtendedPropertyType
                                              {
                                                  Item = (vItem.AlarmList.Count > 0).ToString(),
                                                  ExtendedFieldURI = new PathToExtendedFieldType
                                                                         {
                                                                             DistinguishedPropertySetId = DistinguishedPropertySetType.Common,
                                                                             DistinguishedPropertySetIdSpecified = true,
                                                                             PropertyId = 0x8503,
                                                                             PropertyIdSpecified = true,
                                                                             PropertyType = MapiPropertyTypeType.Boolean
                                                                         }
                                              });
                                continue;
                            case 0x8224:
                                // Answers with the same fixed text for every event, without
                                // reading anything from vItem.
                                items.Add(new ExtendedPropertyType
                                              {
                                                  Item = "NoData",
                                                  ExtendedFieldURI = new PathToExtendedFieldType
                                                                         {
                                                                             DistinguishedPropertySetId = DistinguishedPropertySetType.Appointment,
                                                                             DistinguishedPropertySetIdSpecified = true,
                                                                             PropertyId = 0x8224,
                                                                             PropertyIdSpecified = true,
                                                                             PropertyType = MapiPropertyTypeType.Integer
                                                                         }
                                              });
                                continue;
                        }
                    }
                    else
                    {
                        // The tag is compared in lower case, so "0x10F4" and "0x10f4" both match.
                        // Only this one tag is answered; any other tag produces no entry.
                        switch (et.PropertyTag.ToLowerInvariant())
                        {
                            case "0x10f4":
                                // The caller's own tag is echoed back in the answer. The value is
                                // always "false", whatever the event holds.
                                items.Add(new ExtendedPropertyType
                                              {
                                                  ExtendedFieldURI = new PathToExtendedFieldType
                                                                         {
                                                                             PropertyTag = et.PropertyTag,
                                                                             PropertyType = MapiPropertyTypeType.Boolean
                                                                         },
                                                  Item = "false"
                                              });
                                // break only leaves the inner switch. Nothing follows in the loop
                                // body, so the effect is the same as the continue statements used
                                // elsewhere.
                                break;
                        }
                    }
                }
                else if (prop.GetType() == typeof(PathToExceptionFieldType))
                {
                }
                else if (prop.GetType() == typeof(PathToIndexedFieldType))
                {
                }
                else if (prop.GetType() == typeof(PathToUnindexedFieldType))
                {
                    // The field URI picks which calType member is filled. A URI missing from this
                    // switch falls out of it and leaves calType unchanged.
                    var ef = ((PathToUnindexedFieldType)prop).FieldURI;
                    switch (ef)
                    {
                        // Every URI in this group is recognised but left unset. continue has the
                        // same effect as leaving the URI unlisted, so moving one out of this group
                        // needs a matching case that fills it.
                        case UnindexedFieldURIType.itemMimeContent:
                        case UnindexedFieldURIType.itemAttachments:
                        case UnindexedFieldURIType.itemDateTimeReceived:
                        case UnindexedFieldURIType.itemSize:
                        case UnindexedFieldURIType.itemResponseObjects:
                        case UnindexedFieldURIType.itemReminderNextTime:
                        case UnindexedFieldURIType.itemDisplayTo:
                        case UnindexedFieldURIType.itemDisplayCc:
                        case UnindexedFieldURIType.itemCulture:
                        case UnindexedFieldURIType.itemLastModifiedName:
                        case UnindexedFieldURIType.calendarOriginalStart:
                        case UnindexedFieldURIType.calendarStartWallClock:
                        case UnindexedFieldURIType.calendarEndWallClock:
                        case UnindexedFieldURIType.calendarStartTimeZoneId:
                        case UnindexedFieldURIType.calendarEndTimeZoneId:
                        case UnindexedFieldURIType.calendarEnhancedLocation:
                        case UnindexedFieldURIType.calendarWhen:
                        case UnindexedFieldURIType.calendarOptionalAttendees:
                        case UnindexedFieldURIType.calendarResources:
                        case UnindexedFieldURIType.calendarConflictingMeetingCount:
                        case UnindexedFieldURIType.calendarAdjacentMeetingCount:
                        case UnindexedFieldURIType.calendarConflictingMeetings:
                        case UnindexedFieldURIType.calendarAdjacentMeetings:
                        case UnindexedFieldURIType.calendarDuration:
                        case UnindexedFieldURIType.calendarAppointmentReplyTime:
                        case UnindexedFieldURIType.calendarFirstOccurrence:
                        case UnindexedFieldURIType.calendarLastOccurrence:
                        case UnindexedFieldURIType.calendarModifiedOccurrences:
                        case UnindexedFieldURIType.calendarMeetingTimeZone:
                        case UnindexedFieldURIType.calendarConferenceType:
                        case UnindexedFieldURIType.calendarAllowNewTimeProposal:
                        case UnindexedFieldURIType.calendarIsOnlineMeeting:
                        case UnindexedFieldURIType.calendarMeetingWorkspaceUrl:
                        case UnindexedFieldURIType.calendarNetShowUrl:
                        case UnindexedFieldURIType.calendarRecurrenceId:
                            continue;

                        case UnindexedFieldURIType.itemReminderDueBy:
                            // ReminderDueBy is computed after the loop, from calType.Start when
                            // calendarStart was requested and from the event start otherwise.
                            reminderDueByRequested = true;
                            // The Specified flag is raised here, although the value is only
                            // assigned after the loop once the flag below is checked.
                            calType.ReminderDueBySpecified = true;
                            continue;

                        // The three create flags are false in all three outcomes. Only delete,
                        // modify and read vary, depending on the owner and on any matching share.
                        case UnindexedFieldURIType.itemEffectiveRights:
                            // Owner account
                            if (owner == null)
                            {
                                // A null owner is treated as the caller's own account. Delete,
                                // modify and read are then all true, and no share lookup is made.
                                calType.EffectiveRights = new EffectiveRightsType
                                                              {
                                                                  CreateAssociated = false,
                                                                  CreateContents = false,
                                                                  CreateHierarchy = false,
                                                                  Delete = true,
                                                                  Modify = true,
                                                                  Read = true
                                                              };
                                continue;
                            }

                            // Share of the owner's whole calendar
                            var emailShare = RemoteWrapper.GetSharesAvailableToUser(_currentUser).Where(s => s.ItemID.EqualsInvariant("calendar_") && s.OwnerUsername.EqualsInvariant(owner.UserName)).FirstOrDefault();
                            if (emailShare != null)
                            {
                                // Modify and delete require Full access. Read requires at least
                                // Read, which relies on the ShareAccess values being ordered.
                                calType.EffectiveRights = new EffectiveRightsType
                                {
                                    CreateAssociated = false,
                                    CreateContents = false,
                                    CreateHierarchy = false,
                                    Delete = emailShare.Access == ShareAccess.Full,
                                    Modify = emailShare.Access == ShareAccess.Full,
                                    Read = emailShare.Access >= ShareAccess.Read
                                };
                                continue;
                            }
                            
                            // Read only
                            calType.EffectiveRights = new EffectiveRightsType
                            {
                                CreateAssociated = false,
                                CreateContents = false,
                                CreateHierarchy = false,
                                Delete = false,
                                Modify = false,
                                Read = true
                            };
                            continue;

                        case UnindexedFieldURIType.itemReminderIsSet:
                            // The reminder counts as set when the event has any alarm at all. An
                            // empty alarm list gives false.
                            calType.ReminderIsSet = vItem.AlarmList.Count > 0;
                            calType.ReminderIsSetSpecified = true;
                            continue;

                        case UnindexedFieldURIType.itemReminderMinutesBeforeStart:
                            // Uses the same negation as the 0x8501 extended property, so a span of
                            // minus 30 minutes becomes "30". No Specified flag is involved for
                            // this string field.
                            calType.ReminderMinutesBeforeStart = (-vItem.ReminderTimeSpan).TotalMinutes.ToString();
                            continue;

                        case UnindexedFieldURIType.itemSubject:
                            // The subject is copied straight from the event's summary, including a
                            // null one.
                            calType.Subject = vItem.Summary;
                            continue;

                        case UnindexedFieldURIType.itemItemClass:
                            // The item class is fixed, whatever the event holds and whether or not
                            // it has attendees.
                            calType.ItemClass = "IPM.Appointment";
                            continue;

                        case UnindexedFieldURIType.itemCategories:
                            // Empty or null categories leave calType.Categories as it was.
                            // Otherwise the text is split on commas without trimming, so "Work,
                            // Home" yields "Work" and " Home".
                            if (string.IsNullOrEmpty(vItem.Categories))
                            {
                                continue;
                            }
                            calType.Categories = vItem.Categories.Split(',');
                            continue;

                        case UnindexedFieldURIType.itemHasAttachments:
                            // Attachments are reported as absent for every event.
                            calType.HasAttachments = false;
                            calType.HasAttachmentsSpecified = true;
                            continue;

                        case UnindexedFieldURIType.itemImportance:
                            // Importance is reported as Normal for every event.
                            calType.Importance = ImportanceChoicesType.Normal;
                            calType.ImportanceSpecified = true;
                            continue;

                        case UnindexedFieldURIType.itemBody:
                            // The body is always sent as plain text taken from the event
                            // description, with no HTML variant.
                            calType.Body = new BodyType
                                               {
                                                   BodyType1 = BodyTypeType.Text,
                                                   Value = vItem.Description
                                               };
                            continue;
                        case UnindexedFieldURIType.itemSensitivity:
                            // Confidential and private events both map to Private. Public events,
                            // and any other class value, map to Normal.
                            switch(vItem.Class)
                            {
                                case ClassTypes.Confidential:
                                case ClassTypes.Private:
                                    calType.Sensitivity = SensitivityChoicesType.Private;
                                    break;
                                default:
                                    calType.Sensitivity = SensitivityChoicesType.Normal;
                                    break;
                            }
                            calType.SensitivitySpecified = true;
                            continue;
                        case UnindexedFieldURIType.itemLastModifiedTime:
                            // The modification time comes from the stored record, not from the
                            // parsed event.
                            calType.LastModifiedTime = calData.LastModifiedUTC;
                            calType.LastModifiedTimeSpecified = true;
                            continue;

                        case UnindexedFieldURIType.calendarStart:
                            // For all-day events, the start date is shifted by the user's bias
                            // depending on how the start and end are labelled. UTC start with
                            // LOCAL end subtracts the bias, and LOCAL start with UTC end adds it.
                            // Both LOCAL or both UTC subtract the bias, but only when both times
                            // fall at midnight. Every other combination keeps the raw value.
                            // Example: both LOCAL at midnight with a bias of 2 hours gives 22:00
                            // on the previous day.
                            if (vItem.IsAllDay())
                            {
                                if (vItem.DateStart.TimeZone.EqualsInvariant("UTC") &&
                                    vItem.DateEnd.TimeZone.EqualsInvariant("LOCAL"))
                                {
                                    calType.Start = vItem.DateStart.Date - UserInformation.GetUserTimeZoneBias(_currentUser, vItem.DateStart.Date);
                                }
                                else if (vItem.DateStart.TimeZone.EqualsInvariant("LOCAL") &&
                                         vItem.DateEnd.TimeZone.EqualsInvariant("UTC"))
                                {
                                    calType.Start = vItem.DateStart.Date + UserInformation.GetUserTimeZoneBias(_currentUser, vItem.DateStart.Date);
                                }
                                else if (vItem.DateStart.TimeZone.EqualsInvariant("LOCAL") && vItem.DateEnd.TimeZone.EqualsInvariant("LOCAL") && vItem.DateStart.Date.TimeOfDay == TimeSpan.Zero && vItem.DateEnd.Date.TimeOfDay == TimeSpan.Zero)
                                {
                                    calType.Start = vItem.DateStart.Date - UserInformation.GetUserTimeZoneBias(_currentUser, vItem.DateStart.Date);
                                }
                                else if (vItem.DateStart.TimeZone.EqualsInvariant("UTC") &&
                                    vItem.DateEnd.TimeZone.EqualsInvariant("UTC") && vItem.DateStart.Date.TimeOfDay == TimeSpan.Zero && vItem.DateEnd.Date.TimeOfDay == TimeSpan.Zero)
                                {
                                    calType.Start = vItem.DateStart.Date - UserInformation.GetUserTimeZoneBias(_currentUser, vItem.DateStart.Date);
                                }
                                else
                                {
                                    calType.Start = vItem.DateStart.Date;
                                }
                            }
                            else
                            {
                                // For timed events the raw start is shifted only when neither time
                                // is labelled LOCAL and they are not both UTC. Both UTC means no
                                // shift, and either time labelled LOCAL also means no shift. Any
                                // other labels subtract the bias, so 09:00 with a 2-hour bias
                                // becomes 07:00.
                                calType.Start = vItem.DateStart.Date;

                                if (!(vItem.DateStart.TimeZone.EqualsInvariant("UTC") && vItem.DateEnd.TimeZone.EqualsInvariant("UTC")))
                                {
                                    if(!vItem.DateStart.TimeZone.EqualsInvariant("LOCAL") && !vItem.DateEnd.TimeZone.EqualsInvariant("LOCAL"))
                                        calType.Start -= UserInformation.GetUserTimeZoneBias(_currentUser, vItem.DateStart.Date);
                                }

                                // SpecifyKind changes only the Kind flag, not the ticks. The value
                                // computed above is then marked as UTC for serialisation.
                                if(calType.Start.Kind != DateTimeKind.Utc)
                                    calType.Start = DateTime.SpecifyKind(calType.Start, DateTimeKind.Utc);
                            }
                            // The Specified flag is set on every branch. This is also the flag
                            // ReminderDueBy checks after the loop.
                            calType.StartSpecified = true;
                            continue;

                        case UnindexedFieldURIType.calendarEnd:
                            // End follows the same label rules as Start but reads DateEnd. The
                            // bias is looked up at the end date rather than the start date.
                            if (vItem.IsAllDay())
                            {
                                if (vItem.DateStart.TimeZone.EqualsInvariant("UTC") &&
                                    vItem.DateEnd.TimeZone.EqualsInvariant("LOCAL"))
                                {
                                    calType.End = vItem.DateEnd.Date - UserInformation.GetUserTimeZoneBias(_currentUser, vItem.DateEnd.Date);
                                }
                                else if (vItem.DateStart.TimeZone.EqualsInvariant("LOCAL") &&
                                         vItem.DateEnd.TimeZone.EqualsInvariant("UTC"))
                                {
                                    calType.End = vItem.DateEnd.Date + UserInformation.GetUserTimeZoneBias(_currentUser, vItem.DateEnd.Date);
                                }
                                else if (vItem.DateStart.TimeZone.EqualsInvariant("LOCAL") && vItem.DateEnd.TimeZone.EqualsInvariant("LOCAL") && vItem.DateStart.Date.TimeOfDay == TimeSpan.Zero && vItem.DateEnd.Date.TimeOfDay == TimeSpan.Zero)
                                {
                                    calType.End = vItem.DateEnd.Date - UserInformation.GetUserTimeZoneBias(_currentUser, vItem.DateEnd.Date);
                                }
                                else if (vItem.DateStart.TimeZone.EqualsInvariant("UTC") &&
                                    vItem.DateEnd.TimeZone.EqualsInvariant("UTC") && vItem.DateStart.Date.TimeOfDay == TimeSpan.Zero && vItem.DateEnd.Date.TimeOfDay == TimeSpan.Zero)
                                {
                                    calType.End = vItem.DateEnd.Date - UserInformation.GetUserTimeZoneBias(_currentUser, vItem.DateEnd.Date);
                                }
                                else
                                {
                                    calType.End = vItem.DateEnd.Date;
                                }
                            }
                            else
                            {
                                // For timed events, the same rule as Start applies: the bias is
                                // subtracted only when neither time is LOCAL and they are not both
                                // UTC.
                                calType.End = vItem.DateEnd.Date;
                                if (!(vItem.DateStart.TimeZone.EqualsInvariant("UTC") && vItem.DateEnd.TimeZone.EqualsInvariant("UTC")))
                                {
                                    if (!vItem.DateStart.TimeZone.EqualsInvariant("LOCAL") && !vItem.DateEnd.TimeZone.EqualsInvariant("LOCAL"))
                                        calType.End -= UserInformation.GetUserTimeZoneBias(_currentUser, vItem.DateEnd.Date);
                                }

                                if (calType.End.Kind != DateTimeKind.Utc)
                                    calType.End = DateTime.SpecifyKind(calType.End, DateTimeKind.Utc);
                            }
                            // Set on every branch, so an end is always reported once calendarEnd
                            // is requested.
                            calType.EndSpecified = true;
                            continue;

                        case UnindexedFieldURIType.calendarTimeZone:
                            // The zone name is fixed, whatever zone the event was created in.
                            calType.TimeZone = "UTC";
                            continue;

                        case UnindexedFieldURIType.calendarStartTimeZone:
                            // Builds a fixed zero-offset zone definition. The transition group
                            // with Id "0" points to the period by its rule id, and Transitions
                            // points to that group by the same "0". Changing one id therefore
                            // requires changing the other.
                            calType.StartTimeZone = new TimeZoneDefinitionType
                                     {
                                         Id = "tzone://Microsoft/Utc",
                                         Name = "UTC",
                                         Periods = new[] {new PeriodType
                                                              {
                                                                  // An xs:duration of zero hours, so this single
                                                                  // period has no offset.
                                                                  Bias = "PT0H",
                                                                  Name = "UTC rule",
                                                                  Id = "tzrule://Microsoft/UtcRule"
                                                              }},
                                         TransitionsGroups = new[] {
                                             new ArrayOfTransitionsType
                                                 {
                                                     // This id is the one the group-kind transition
                                                     // further down refers to by its value.
                                                     Id = "0",
                                                     Items = new[]
                                                                 {
                                                                     new TransitionType
                                                                         {
                                                                             // Targets the period by its Id string, which must
                                                                             // equal the Id given in Periods above.
                                                                             To = new TransitionTargetType
                                                                                      {
                                                                                          Kind = TransitionTargetKindType.Period,
                                                                                          Value = "tzrule://Microsoft/UtcRule"
                                                                                      }
                                                                         }
                                                                 }
                                                 }},
                                         Transitions = new ArrayOfTransitionsType
                                                           {
                                                               Items = new[]
                                                                           {
                                                                               new TransitionType
                                                                                   {
                                                                                       // Targets transition group "0"; a different value
                                                                                       // here would point to no group.
                                                                                       To = new TransitionTargetType
                                                                                                {
                                                                                                    Kind = TransitionTargetKindType.Group,
                                                                                                    Value = "0"
                                                                                                }
                                                                                   }
                                                                           }
                                                           }};
                            continue;

                        case UnindexedFieldURIType.calendarEndTimeZone:
                            // Same definition as the start zone. Editing only one of the two would
                            // give the item different start and end zones.
                            calType.EndTimeZone = new TimeZoneDefinitionType
                                                      {
                                                          Id = "tzone://Microsoft/Utc",
                                                          Name = "UTC",
                                                          Periods = new[] {new PeriodType
                                                              {
                                                                  Bias = "PT0H",
                                                                  Name = "UTC rule",
                                                                  Id = "tzrule://Microsoft/UtcRule"
                                                              }},
                                                          TransitionsGroups = new[] {
                                             new ArrayOfTransitionsType
                                                 {
                                                     Id = "0",
                                                     Items = new[]
                                                                 {
                                                                     new TransitionType
                                                                         {
                                                                             To = new TransitionTargetType
                                                                                      {
                                                                                          Kind = TransitionTargetKindType.Period,
                                                                                          Value = "tzrule://Microsoft/UtcRule"
                                                                                      }
                                                                         }
                                                                 }
                                                 }},
                                                          Transitions = new ArrayOfTransitionsType
                                                                            {
                                                                                Items = new[]
                                                                                            {
                                                                                                new TransitionType
                                                                                                    {
                                                                                                        To = new TransitionTargetType
                                                                                                                 {
                                                                                                                     Kind =
                                                                                                                         TransitionTargetKindType
                                                                                                                         .
                                                                                                                         Group,
                                                                                                                     Value =
                                                                                                                         "0"
                                                                                                                 }
                                                                                                    }
                                                                                            }
                                                                            }
                                                      };
                            continue;

                        case UnindexedFieldURIType.calendarIsAllDayEvent:
                            // Follows the event's own all-day test, the same one that selects the
                            // all-day branches for Start and End.
                            if (vItem.IsAllDay())
                            {
                                calType.IsAllDayEvent = true;
                            }
                            else
                            {
                                calType.IsAllDayEvent = false;
                            }
                            calType.IsAllDayEventSpecified = true;
                            continue;

                        case UnindexedFieldURIType.calendarLegacyFreeBusyStatus:
                            // No organizer address means the item is the user's own, so status
                            // comes from transparency: transparent is Free and anything else is
                            // Busy. When there is an organizer and calData.Accepted is null, the
                            // status is Tentative. Otherwise transparency decides again.
                            if (string.IsNullOrEmpty(vItem.OrganizedBy.AddressStripped))
                            {
                                calType.LegacyFreeBusyStatus = vItem.Transparent == Transparencies.Transparent
                                                                   ? LegacyFreeBusyType.Free
                                                                   : LegacyFreeBusyType.Busy;
                            }
                            else if (calData.Accepted == null)
                            {
                                calType.LegacyFreeBusyStatus = LegacyFreeBusyType.Tentative;
                            }
                            else
                            {
                                calType.LegacyFreeBusyStatus = vItem.Transparent == Transparencies.Transparent
                                                                   ? LegacyFreeBusyType.Free
                                                                   : LegacyFreeBusyType.Busy;
                            }
                            calType.LegacyFreeBusyStatusSpecified = true;
                            continue;

                        case UnindexedFieldURIType.calendarLocation:
                            calType.Location = vItem.Location;
                            continue;

                        case UnindexedFieldURIType.calendarIsMeeting:
                            // Reported true for every event, including events with no attendees.
                            calType.IsMeeting = true;
                            calType.IsMeetingSpecified = true;
                            continue;

                        case UnindexedFieldURIType.calendarIsCancelled:
                            // No event is ever reported as cancelled.
                            calType.IsCancelled = false;
                            calType.IsCancelledSpecified = true;
                            continue;

                        case UnindexedFieldURIType.calendarIsRecurring:
                            // Recurring is decided by the rule's frequency alone; anything other
                            // than None counts as recurring.
                            calType.IsRecurring = vItem.RRule.Frequency != RecurringRule.FrequencyTypes.None;
                            calType.IsRecurringSpecified = true;
                            continue;

                        case UnindexedFieldURIType.calendarMeetingRequestWasSent:
                            // True exactly when the event lists at least one attendee.
                            calType.MeetingRequestWasSent = vItem.AttendeeList.Count > 0;
                            calType.MeetingRequestWasSentSpecified = true;
                            continue;

                        case UnindexedFieldURIType.calendarIsResponseRequested:
                            // Reported true for every event.
                            calType.IsResponseRequested = true;
                            calType.IsResponseRequestedSpecified = true;
                            continue;

                        case UnindexedFieldURIType.calendarCalendarItemType:
                            // Only RecurringMaster or Single is produced, and the rule frequency
                            // decides which. Occurrence and exception types are never returned.
                            calType.CalendarItemType1 = vItem.RRule.Frequency != RecurringRule.FrequencyTypes.None
                                                            ? CalendarItemTypeType.RecurringMaster
                                                            : CalendarItemTypeType.Single;
                            calType.CalendarItemType1Specified = true;
                            continue;
                        case UnindexedFieldURIType.calendarMyResponseType:
                            // The user is Organizer when the event has no organizer address or the
                            // address matches the user's own email. Any other organizer yields
                            // Accept, without consulting calData.Accepted.
                            if (string.IsNullOrEmpty(vItem.OrganizedBy.AddressStripped) || vItem.OrganizedBy.AddressStripped.EqualsInvariant(_currentUser.EmailAddress))
                            {
                                calType.MyResponseType = ResponseTypeType.Organizer;
                            }
                            else
                            {
                                calType.MyResponseType = ResponseTypeType.Accept;
                            }
                            calType.MyResponseTypeSpecified = true;
                            continue;

                        case UnindexedFieldURIType.calendarOrganizer:
                            // When the event has no organizer address, the current user's email
                            // fills the address, name and original display name. In both cases the
                            // name fields carry the address text, never a common name.
                            calType.Organizer = new SingleRecipientType
                                                    {
                                                        Item =
                                                            new EmailAddressType
                                                                {
                                                                    RoutingType = "SMTP",
                                                                    EmailAddress =
                                                                        string.IsNullOrEmpty(
                                                                            vItem.OrganizedBy.AddressStripped)
                                                                            ? _currentUser.EmailAddress
                                                                            : vItem.OrganizedBy.AddressStripped,
                                                                    Name =
                                                                        string.IsNullOrEmpty(
                                                                            vItem.OrganizedBy.AddressStripped)
                                                                            ? _currentUser.EmailAddress
                                                                            : vItem.OrganizedBy.AddressStripped,
                                                                    MailboxType = MailboxTypeType.Unknown,
                                                                    MailboxTypeSpecified = true,
                                                                    OriginalDisplayName =
                                                                        string.IsNullOrEmpty(
                                                                            vItem.OrganizedBy.AddressStripped)
                                                                            ? _currentUser.EmailAddress
                                                                            : vItem.OrganizedBy.AddressStripped
                                                                }
                                                    };
                            continue;

                        case UnindexedFieldURIType.calendarRequiredAttendees:
                            // Every attendee is placed among the required attendees, because the
                            // optional attendee and resource URIs are in the skipped group. Each
                            // attendee's response is reported as Unknown.
                            var attendees = new List<AttendeeType>();
                            foreach (var att in vItem.AttendeeList)
                            {
                                attendees.Add(new AttendeeType
                                                  {
                                                      Mailbox = new EmailAddressType
                                                                    {
                                                                        Name = att.CommonName,
                                                                        EmailAddress = att.AddressStripped,
                                                                        RoutingType = "SMTP",
                                                                        MailboxType = MailboxTypeType.Unknown,
                                                                        MailboxTypeSpecified = true,
                                                                        OriginalDisplayName = att.CommonName
                                                                    },
                                                      ResponseType = ResponseTypeType.Unknown,
                                                      ResponseTypeSpecified = true
                                                  });
                            }
                            // An event without attendees produces an empty array rather than
                            // leaving RequiredAttendees null.
                            calType.RequiredAttendees = attendees.ToArray();
                            continue;

                        case UnindexedFieldURIType.calendarAppointmentSequenceNumber:
                            // The sequence number is copied straight from the event.
                            calType.AppointmentSequenceNumber = vItem.Sequence;
                            calType.AppointmentSequenceNumberSpecified = true;
                            continue;

                        case UnindexedFieldURIType.calendarAppointmentState:
                            // The appointment state is a fixed value for every event.
                            calType.AppointmentState = 1;
                            calType.AppointmentStateSpecified = true;
                            continue;

                        case UnindexedFieldURIType.calendarRecurrence:
                            // The pattern is chosen from the frequency text in lower case. Any
                            // other value leaves Recurrence untouched. Each handled case creates a
                            // fresh RecurrenceType, sets Item to the pattern, then sets Item1 to
                            // the range.
                            switch (vItem.RecurringFrequency.ToLower())
                            {
                                case "yearly":
                                    calType.Recurrence = new RecurrenceType();
                                    // Yearly uses an absolute pattern when month numbers and month
                                    // days are present, and only the first of each is read. The
                                    // month number is reduced by one before the cast, so month 3
                                    // becomes enum value 2.
                                    if (vItem.RRule.Months != null && vItem.RRule.Months.Length > 0
                                        && vItem.RRule.MonthDays != null && vItem.RRule.MonthDays.Length > 0)
                                    {
                                        calType.Recurrence.Item = new AbsoluteYearlyRecurrencePatternType
                                                                      {
                                                                          DayOfMonth = vItem.RRule.MonthDays[0],
                                                                          Month = (MonthNamesType)(vItem.RRule.Months[0] - 1)
                                                                      };
                                    }
                                    else if(vItem.RRule.Days != null && vItem.RRule.Days.Length > 0
                                        && vItem.RRule.Months != null && vItem.RRule.Months.Length > 0
                                        && vItem.RRule.XthDays != null && vItem.RRule.XthDays.Length > 0)
                                    {
                                        calType.Recurrence.Item = new RelativeYearlyRecurrencePatternType
                                            {
                                                Month = (MonthNamesType)(vItem.RRule.Months[0] - 1),
                                                DaysOfWeek = vItem.RRule.XthDays[0].Day.ToString(),
                                                DayOfWeekIndex = (DayOfWeekIndexType)vItem.RRule.XthDays[0].Occurence
                                            };
                                    }
                                    // The range picks Until first and Count second. An Until of
                                    // DateTime.MinValue means no end date was given. Both of these
                                    // ranges take the start's date part without any bias shift.
                                    if (vItem.RRule.Until != DateTime.MinValue)
                                    {
                                        calType.Recurrence.Item1 = new EndDateRecurrenceRangeType
                                                                       {
                                                                           StartDate =
                                                                               vItem.DateStart.Date.Date,
                                                                           EndDate = vItem.RRule.Until
                                                                       };
                                    }
                                    else if (vItem.RRule.Count > 0)
                                    {
                                        calType.Recurrence.Item1 = new NumberedRecurrenceRangeType
                                                                       {
                                                                           NumberOfOccurrences = vItem.RRule.Count,
                                                                           StartDate =
                                                                               vItem.DateStart.Date.Date
                                                                       };
                                    }
                                    else
                                    {
                                        // Only the no-end range shifts a UTC start by the user's
                                        // bias before taking its date. For example, 23:00 UTC with
                                        // a 2-hour bias becomes 01:00, so the start date moves to
                                        // the next day.
                                        var tmp = vItem.DateStart.Date;
                                        if(vItem.DateStart.TimeZone.EqualsInvariant("UTC"))
                                        {
                                            tmp = tmp.Add(UserInformation.GetUserTimeZoneBias(_currentUser, tmp));
                                        }

                                        calType.Recurrence.Item1 = new NoEndRecurrenceRangeType
                                                                       {
                                                                           StartDate = tmp.Date
                                                                       };
                                    }
                                    break;
                                case "monthly":
                                    calType.Recurrence = new RecurrenceType();
                                    // Monthly prefers an absolute pattern built from the first
                                    // month day and the rule's interval.
                                    if (vItem.RRule.MonthDays != null && vItem.RRule.MonthDays.Length > 0)
                                    {
                                        calType.Recurrence.Item = new AbsoluteMonthlyRecurrencePatternType
                                                                      {
                                                                          DayOfMonth = vItem.RRule.MonthDays[0],
                                                                          Interval = vItem.RRule.Interval
                                                                      };
                                    }
                                    else if(vItem.RRule.XthDays != null && vItem.RRule.XthDays.Length > 0)
                                    {
                                        calType.Recurrence.Item = new RelativeMonthlyRecurrencePatternType
                                            {
                                                DayOfWeekIndex = (DayOfWeekIndexType)vItem.RRule.XthDays[0].Occurence,
                                                Interval = vItem.RRule.Interval,
                                                DaysOfWeek = (DayOfWeekType)Enum.Parse(typeof(DayOfWeekType), vItem.RRule.XthDays[0].Day.ToString())
                                            };
                                    }
                                    else if (vItem.RRule.Days != null && vItem.RRule.Days.Length > 0)
                                    {
                                        calType.Recurrence.Item = new RelativeMonthlyRecurrencePatternType
                                            {
                                                DayOfWeekIndex = (DayOfWeekIndexType)((vItem.DateStart.Date.Day - 1) / 7),
                                                Interval = vItem.RRule.Interval,
                                                DaysOfWeek = (DayOfWeekType)Enum.Parse(typeof(DayOfWeekType), vItem.RRule.Days[0].ToString())
                                            };
                                    }

                                    // Same range rules as the yearly case: Until, then Count, then
                                    // no end.
                                    if (vItem.RRule.Until != DateTime.MinValue)
                                    {
                                        calType.Recurrence.Item1 = new EndDateRecurrenceRangeType
                                                                       {
                                                                           StartDate =
                                                                               vItem.DateStart.Date.Date,
                                                                           EndDate = vItem.RRule.Until
                                                                       };
                                    }
                                    else if (vItem.RRule.Count > 0)
                                    {
                                        calType.Recurrence.Item1 = new NumberedRecurrenceRangeType
                                                                       {
                                                                           NumberOfOccurrences = vItem.RRule.Count,
                                                                           StartDate =
                                                                               vItem.DateStart.Date.Date
                                                                       };
                                    }
                                    else
                                    {
                                        // As in the yearly case, a UTC start is moved by the bias
                                        // before its date is taken as the no-end start.
                                        var tmp = vItem.DateStart.Date;
                                        if(vItem.DateStart.TimeZone.EqualsInvariant("UTC"))
                                        {
                                            tmp = tmp.Add(UserInformation.GetUserTimeZoneBias(_currentUser, tmp));
                                        }

                                        calType.Recurrence.Item1 = new NoEndRecurrenceRangeType
                                                                       {
                                                                           StartDate = tmp.Date
                                                                       };
                                    }
                                    break;
                                case "weekly":
                                    calType.Recurrence = new RecurrenceType();
                                    // The weekdays are joined with single spaces, each in its
                                    // printed form. If they print as Monday and Wednesday, the
                                    // result is "Monday Wednesday" once the trailing space is
                                    // removed. Without any weekdays, the start date's own weekday
                                    // is used.
                                    var days = vItem.RRule.Days;
                                    string dayOfWeeks = "";
                                    if (days == null || days.Length == 0)
                                    {
                                        dayOfWeeks = vItem.DateStart.Date.DayOfWeek.ToString();
                                    }
                                    else
                                    {
                                        days.Each(d => dayOfWeeks += d + " ");
                                        dayOfWeeks = dayOfWeeks.Remove(dayOfWeeks.Length - 1, 1);
                                    }

                                    // The first day of the week is fixed to Sunday for every
                                    // weekly pattern built here.
                                    calType.Recurrence.Item = new WeeklyRecurrencePatternType
                                                                  {
                                                                      DaysOfWeek = dayOfWeeks,
                                                                      Interval = vItem.RRule.Interval,
                                                                      FirstDayOfWeek = DayOfWeekType.Sunday.ToString()
                                                                  };
                                    // Same range rules as the yearly and monthly cases.
                                    if (vItem.RRule.Until != DateTime.MinValue)
                                    {
                                        calType.Recurrence.Item1 = new EndDateRecurrenceRangeType
                                                                       {
                                                                           StartDate =
                                                                               vItem.DateStart.Date.Date,
                                                                           EndDate = vItem.RRule.Until
                                                                       };
                                    }
                                    else if (vItem.RRule.Count > 0)
                                    {
                                        calType.Recurrence.Item1 = new NumberedRecurrenceRangeType
                                                                       {
                                                                           NumberOfOccurrences = vItem.RRule.Count,
                                                                           StartDate =
                                                                               vItem.DateStart.Date.Date
                                                                       };
                                    }
                                    else
                                    {
                                        // As in the other cases, the no-end start is shifted by
                                        // the bias when the start is UTC.
                                        var tmp = vItem.DateStart.Date;
                                        if(vItem.DateStart.TimeZone.EqualsInvariant("UTC"))
                                        {
                                            tmp = tmp.Add(UserInformation.GetUserTimeZoneBias(_currentUser, tmp));
                                        }

                                        calType.Recurrence.Item1 = new NoEndRecurrenceRangeType
                                                                       {
                                                                           StartDate = tmp.Date
                                                                       };
                                    }
                                    break;
                                case "daily":
                                    calType.Recurrence = new RecurrenceType();
                                    // A daily rule that lists weekdays is reported as a weekly
                                    // pattern over those days, with the daily interval and no
                                    // first day of week.
                                    if (vItem.RRule.Days != null && vItem.RRule.Days.Length > 0)
                                    {
                                        var daysa = vItem.RRule.Days;
                                        string dayOfWeeksa = "";
                                        if (daysa == null || daysa.Length == 0)
                                        {
                                            dayOfWeeksa = vItem.DateStart.Date.DayOfWeek.ToString();
                                        }
                                        else
                                        {
                                            daysa.Each(d => dayOfWeeksa += d + " ");
                                            dayOfWeeksa = dayOfWeeksa.Remove(dayOfWeeksa.Length - 1, 1);
                                        }
                                        calType.Recurrence.Item = new WeeklyRecurrencePatternType
                                                                      {
                                                                          DaysOfWeek = dayOfWeeksa,
                                                                          Interval = vItem.RRule.Interval
                                                                      };
                                    }
                                    else
                                    {
                                        // Without weekdays, a plain daily pattern carries only the
                                        // interval.
                                        calType.Recurrence.Item = new DailyRecurrencePatternType
                                                                      {
                                                                          Interval = vItem.RRule.Interval
                                                                      };
                                    }

                                    // Until wins over Count, and the no-end fallback comes last,
                                    // as in the other frequencies.
                                    if (vItem.RRule.Until != DateTime.MinValue)
                                    {
                                        calType.Recurrence.Item1 = new EndDateRecurrenceRangeType
                                                                       {
                                                                           StartDate =
                                                                               vItem.DateStart.Date,
                                                                           EndDate = vItem.RRule.Until
                                                                       };
                                    }
                                    else if (vItem.RRule.Count > 0)
                                    {
                                        calType.Recurrence.Item1 = new NumberedRecurrenceRangeType
                                                                       {
                                                                           NumberOfOccurrences = vItem.RRule.Count,
                                                                           StartDate =
                                                                               vItem.DateStart.Date.Date
                                                                       };
                                    }
                                    else
                                    {
                                        // A UTC start is shifted by the bias before its date
                                        // becomes the no-end start, matching the other cases.
                                        var tmp = vItem.DateStart.Date;
                                        if(vItem.DateStart.TimeZone.EqualsInvariant("UTC"))
                                        {
                                            tmp = tmp.Add(UserInformation.GetUserTimeZoneBias(_currentUser, tmp));
                                        }

                                        calType.Recurrence.Item1 = new NoEndRecurrenceRangeType
                                                                       {
                                                                           StartDate = tmp.Date
                                                                       };
                                    }
                                    break;
                            }
                            continue;

                        case UnindexedFieldURIType.calendarDeletedOccurrences:
                            // With no excluded dates, DeletedOccurrences is left as it was rather
                            // than set to an empty array.
                            if (vItem.ExcludedDates.Length == 0)
                            {
                                continue;
                            }
                            // The array has one slot per excluded date and keeps their order.
                            calType.DeletedOccurrences =
                                new DeletedOccurrenceInfoType[vItem.ExcludedDates.Length];
                            for (int i = 0; i < vItem.ExcludedDates.Length; i++)
                            {
                                var dt = vItem.ExcludedDates[i];
                                var nowdt = dt.Date;
                                // UTC excluded dates are used as they are. Any other excluded date
                                // goes through vCal.Adjust with the bias for the event's start
                                // date, not the bias for that excluded date.
                                if (!dt.TimeZone.EqualsInvariant("UTC"))
                                {
                                    nowdt = vCal.Adjust(dt,
                                                 UserInformation.GetUserTimeZoneBias(_currentUser,
                                                                                  vItem.DateStart.Date));
                                }
                                calType.DeletedOccurrences[i] = new DeletedOccurrenceInfoType
                                                                    {
                                                                        Start = nowdt
                                                                    };
                            }
                            continue;

                        case UnindexedFieldURIType.calendarUID:
                            // The UID comes from the stored record, not from the parsed event.
                            calType.UID = calData.UID;
                            continue;

                        case UnindexedFieldURIType.calendarDateTimeStamp:
                            // Rebuilt field by field down to the second and marked UTC, so any
                            // fraction of a second in the creation time is dropped.
                            calType.DateTimeStamp = new DateTime(vItem.Created.Date.Year, vItem.Created.Date.Month, vItem.Created.Date.Day, vItem.Created.Date.Hour, vItem.Created.Date.Minute, vItem.Created.Date.Second, DateTimeKind.Utc);
                            calType.DateTimeStampSpecified = true;
                            continue;
                    }
                }
            }
            // Written even when no extended property was answered, so an earlier ExtendedProperty
            // array is always replaced.
            calType.ExtendedProperty = items.ToArray();
            if (reminderDueByRequested)
            {
                // The due time is the start plus the signed reminder span: a start of 10:00 with a
                // span of minus 15 minutes gives 09:45. calType.Start is used when StartSpecified
                // is set, otherwise the event's raw start without any bias shift.
                calType.ReminderDueBy = (calType.StartSpecified ? calType.Start : vItem.DateStart.Date) + vItem.ReminderTimeSpan;
            }

        }
        #endregion
    }
}
