/*
 * Serializes a calendar event into an EWS CalendarItem XML element, writing only the fields that
 * the response shape asks for. The entry method builds the list of field paths from the shape's
 * additional properties and, for any shape other than IdOnly, adds a fixed set of default fields.
 * It then hands each path to a switch that writes one element per field. Compound values such as
 * attendees, time zones, recurrences and rights go to nested overloads, each of which opens and
 * closes its own element. All elements share the nsTypes namespace, and timestamps use
 * dateAndTimeFormat.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using EWS;

namespace RenbeRix.EWS
{
	public partial class EwsXmlTranslator
	{
		/// <summary>
		/// Opens CalendarItem, writes the id, the selected fields and then any extended properties,
		/// and closes the element. Callers must pass a non-null shape, because BaseShape and
		/// AdditionalProperties are read without a check.
		/// </summary>
		protected void WriteResponse(XmlWriter xmlWriter, CalendarItemType calEvent, ItemResponseShapeType itemShape)
		{
			xmlWriter.WriteStartElement("CalendarItem", nsTypes);
			// The ItemId overload is called before any field, so the id is always the first child
			// of CalendarItem whatever the shape.
			WriteResponse(xmlWriter, calEvent.ItemId);

			// Only unindexed field paths are kept, and other path kinds in AdditionalProperties
			// are silently dropped. A null AdditionalProperties gives an empty list, so an IdOnly
			// request with no extras yields just the id and any extended properties.
			List<PathToUnindexedFieldType> fields = (itemShape.AdditionalProperties == null) ? new List<PathToUnindexedFieldType>() : itemShape.AdditionalProperties.Where(p => p is PathToUnindexedFieldType).Select(p => (PathToUnindexedFieldType)p).ToList();
			// Each default is added only when the client did not already request it, so no field
			// is written twice. Requested fields keep their order and the missing defaults follow.
			// For example, a Default request for calendarStart and itemBody gives Start, Body,
			// then Subject, ResponseObjects, HasAttachments, End, LegacyFreeBusyStatus, Location,
			// Organizer and RequiredAttendees, which is ten elements.
			if (itemShape.BaseShape != DefaultShapeNamesType.IdOnly)
			{
				if (!fields.Any(p => p.FieldURI == UnindexedFieldURIType.itemSubject))
					fields.Add(new PathToUnindexedFieldType() { FieldURI = UnindexedFieldURIType.itemSubject });
				if (!fields.Any(p => p.FieldURI == UnindexedFieldURIType.itemResponseObjects))
					fields.Add(new PathToUnindexedFieldType() { FieldURI = UnindexedFieldURIType.itemResponseObjects });
				if (!fields.Any(p => p.FieldURI == UnindexedFieldURIType.itemHasAttachments))
					fields.Add(new PathToUnindexedFieldType() { FieldURI = UnindexedFieldURIType.itemHasAttachments });
				if (!fields.Any(p => p.FieldURI == UnindexedFieldURIType.calendarStart))
					fields.Add(new PathToUnindexedFieldType() { FieldURI = UnindexedFieldURIType.calendarStart });
				if (!fields.Any(p => p.FieldURI == UnindexedFieldURIType.calendarEnd))
					fields.Add(new PathToUnindexedFieldType() { FieldURI = UnindexedFieldURIType.calendarEnd });
				if (!fields.Any(p => p.FieldURI == UnindexedFieldURIType.calendarLegacyFreeBusyStatus))
					fields.Add(new PathToUnindexedFieldType() { FieldURI = UnindexedFieldURIType.calendarLegacyFreeBusyStatus });
				if (!fields.Any(p => p.FieldURI == UnindexedFieldURIType.calendarLocation))
					fields.Add(new PathToUnindexedFieldType() { FieldURI = UnindexedFieldURIType.calendarLocation });
				if (!fields.Any(p => p.FieldURI == UnindexedFieldURIType.calendarOrganizer))
					fields.Add(new PathToUnindexedFieldType() { FieldURI = UnindexedFieldURIType.calendarOrganizer });
				if (!fields.Any(p => p.FieldURI == UnindexedFieldURIType.calendarRequiredAttendees))
					fields.Add(new PathToUnindexedFieldType() { FieldURI = UnindexedFieldURIType.calendarRequiredAttendees });
			}

			// Elements come out in list order, and a URI the switch does not handle writes
			// nothing.
			foreach (PathToUnindexedFieldType field in fields)
				WriteResponse(xmlWriter, calEvent, field);

			// Extended properties are written whenever the event carries them, even for IdOnly,
			// and are not filtered against the requested paths.
			if (calEvent.ExtendedProperty != null)
				foreach (ExtendedPropertyType extended in calEvent.ExtendedProperty)
					WriteResponse(xmlWriter, extended);

			xmlWriter.WriteEndElement();
		}

		#region CalendarItem's Fields


		/// <summary>
		/// Maps one field URI to at most one element. Value-type fields are guarded by their
		/// Specified flag, so a default value never appears in the output by accident. Reference
		/// fields are guarded by null or empty checks, and a few fields are written with no check
		/// at all.
		/// </summary>
		private void WriteResponse(XmlWriter xmlWriter, CalendarItemType calEvent, PathToUnindexedFieldType field)
		{
			switch (field.FieldURI)
			{
				case UnindexedFieldURIType.calendarAppointmentSequenceNumber:
					// Without the Specified flag, an unset sequence number would be emitted as 0.
					if (calEvent.AppointmentSequenceNumberSpecified)
						xmlWriter.WriteElementString("AppointmentSequenceNumber", nsTypes, calEvent.AppointmentSequenceNumber.ToString());
					break;
				case UnindexedFieldURIType.calendarAppointmentState:
					if (calEvent.AppointmentStateSpecified)
						xmlWriter.WriteElementString("AppointmentState", nsTypes, calEvent.AppointmentState.ToString());
					break;
				case UnindexedFieldURIType.calendarCalendarItemType:
					if (calEvent.CalendarItemType1Specified)
						xmlWriter.WriteElementString("CalendarItemType", nsTypes, calEvent.CalendarItemType1.ToString());
					break;
				case UnindexedFieldURIType.calendarDateTimeStamp:
					if (calEvent.DateTimeStampSpecified)
						xmlWriter.WriteElementString("DateTimeStamp", nsTypes, calEvent.DateTimeStamp.ToString(dateAndTimeFormat));
					break;
				case UnindexedFieldURIType.calendarDeletedOccurrences:
					// Both a null array and an empty array skip the element, so DeletedOccurrences
					// never appears with no children.
					if (calEvent.DeletedOccurrences != null && calEvent.DeletedOccurrences.Length > 0)
						WriteResponse(xmlWriter, calEvent.DeletedOccurrences);
					break;
				case UnindexedFieldURIType.calendarEnd:
					if (calEvent.EndSpecified)
						xmlWriter.WriteElementString("End", nsTypes, calEvent.End.ToString(dateAndTimeFormat));
					break;
				case UnindexedFieldURIType.calendarEndTimeZone:
					// An event without a time zone writes no element; a time zone that is present
					// must carry its Periods, TransitionsGroups and Transitions.
					if (calEvent.EndTimeZone != null)
						WriteResponse(xmlWriter, calEvent.EndTimeZone, "EndTimeZone");
					break;
				case UnindexedFieldURIType.calendarIsAllDayEvent:
					if (calEvent.IsAllDayEventSpecified)
						xmlWriter.WriteElementString("IsAllDayEvent", nsTypes, calEvent.IsAllDayEvent.ToString().ToLowerInvariant());
					break;
				case UnindexedFieldURIType.calendarIsCancelled:
					if (calEvent.IsCancelledSpecified)
						xmlWriter.WriteElementString("IsCancelled", nsTypes, calEvent.IsCancelled.ToString().ToLowerInvariant());
					break;
				case UnindexedFieldURIType.calendarIsRecurring:
					if (calEvent.IsRecurringSpecified)
						xmlWriter.WriteElementString("IsRecurring", nsTypes, calEvent.IsRecurring.ToString().ToLowerInvariant());
					break;
				case UnindexedFieldURIType.calendarLegacyFreeBusyStatus:
					if (calEvent.LegacyFreeBusyStatusSpecified)
						xmlWriter.WriteElementString("LegacyFreeBusyStatus", nsTypes, calEvent.LegacyFreeBusyStatus.ToString());
					break;
				case UnindexedFieldURIType.calendarLocation:
					// Location has no presence check, so as a default field it is emitted for
					// every non-IdOnly response, even when the event has no location.
					xmlWriter.WriteElementString("Location", nsTypes, calEvent.Location);
					break;
				case UnindexedFieldURIType.calendarMeetingRequestWasSent:
					if (calEvent.MeetingRequestWasSentSpecified)
						xmlWriter.WriteElementString("MeetingRequestWasSent", nsTypes, calEvent.MeetingRequestWasSent.ToString().ToLowerInvariant());
					break;
				case UnindexedFieldURIType.calendarMyResponseType:
					if (calEvent.MyResponseTypeSpecified)
						xmlWriter.WriteElementString("MyResponseType", nsTypes, calEvent.MyResponseType.ToString());
					break;
				case UnindexedFieldURIType.calendarOptionalAttendees:
					// Optional attendees share the list writer with required attendees and differ
					// only in the wrapper name.
					if (calEvent.OptionalAttendees != null && calEvent.OptionalAttendees.Length > 0)
						WriteResponse(xmlWriter, calEvent.OptionalAttendees, "OptionalAttendees");
					break;
				case UnindexedFieldURIType.calendarOrganizer:
					// Organizer is one of the default fields, so it is written only when the
					// event has an organizer set.
					if (calEvent.Organizer != null)
						WriteResponse(xmlWriter, calEvent.Organizer.Item, "Organizer");
					break;
				case UnindexedFieldURIType.calendarRecurrence:
					// The recurrence writer emits a pattern and a range, and either part can be
					// missing if its type is not recognised.
					if (calEvent.Recurrence != null)
						WriteResponse(xmlWriter, calEvent.Recurrence);
					break;
				case UnindexedFieldURIType.calendarRecurrenceId:
					if (calEvent.RecurrenceIdSpecified)
						xmlWriter.WriteElementString("RecurrenceId", nsTypes, calEvent.RecurrenceId.ToString(dateAndTimeFormat));
					break;
				case UnindexedFieldURIType.calendarRequiredAttendees:
					// Unlike OptionalAttendees, an event with no required attendees still gets an
					// empty RequiredAttendees element rather than no element.
					if (calEvent.RequiredAttendees != null && calEvent.RequiredAttendees.Length > 0)
						WriteResponse(xmlWriter, calEvent.RequiredAttendees, "RequiredAttendees");
					else
					{
						xmlWriter.WriteStartElement("RequiredAttendees", nsTypes);
						xmlWriter.WriteEndElement();
					}
					break;
				case UnindexedFieldURIType.calendarStart:
					if (calEvent.StartSpecified)
						xmlWriter.WriteElementString("Start", nsTypes, calEvent.Start.ToString(dateAndTimeFormat));
					break;
				case UnindexedFieldURIType.calendarStartTimeZone:
					if (calEvent.StartTimeZone != null)
						WriteResponse(xmlWriter, calEvent.StartTimeZone, "StartTimeZone");
					break;
				case UnindexedFieldURIType.calendarUID:
					// UID is written unconditionally whenever it is requested.
					xmlWriter.WriteElementString("UID", nsTypes, calEvent.UID);
					break;


				#region Item Fields
				case UnindexedFieldURIType.itemAttachments:
					// The guard reads the HasAttachments value rather than its Specified flag. The
					// false argument is passed straight through to the attachments overload.
					if (calEvent.HasAttachments)
						WriteResponse(xmlWriter, calEvent.Attachments, false);
					break;
				case UnindexedFieldURIType.itemBody:
					// Body goes to its overload with no null check here, so handling a missing
					// body is left to that overload.
					WriteResponse(xmlWriter, calEvent.Body);
					break;
				case UnindexedFieldURIType.itemCategories:
					if (calEvent.Categories != null && calEvent.Categories.Length > 0)
						WriteResponse(xmlWriter, calEvent.Categories, "Categories");
					break;
				case UnindexedFieldURIType.itemDateTimeCreated:
					if (calEvent.DateTimeCreatedSpecified)
						xmlWriter.WriteElementString("DateTimeCreated", nsTypes, calEvent.DateTimeCreated.ToString(dateAndTimeFormat));
					break;
				case UnindexedFieldURIType.itemDateTimeReceived:
					if (calEvent.DateTimeReceivedSpecified)
						xmlWriter.WriteElementString("DateTimeReceived", nsTypes, calEvent.DateTimeReceived.ToString(dateAndTimeFormat));
					break;
				case UnindexedFieldURIType.itemDateTimeSent:
					if (calEvent.DateTimeSentSpecified)
						xmlWriter.WriteElementString("DateTimeSent", nsTypes, calEvent.DateTimeSent.ToString(dateAndTimeFormat));
					break;
				case UnindexedFieldURIType.itemEffectiveRights:
					if (calEvent.EffectiveRights != null)
						WriteResponse(xmlWriter, calEvent.EffectiveRights);
					break;
				case UnindexedFieldURIType.itemHasAttachments:
					if (calEvent.HasAttachmentsSpecified)
						xmlWriter.WriteElementString("HasAttachments", nsTypes, calEvent.HasAttachments.ToString().ToLowerInvariant());
					break;
				case UnindexedFieldURIType.itemImportance:
					if (calEvent.ImportanceSpecified)
						xmlWriter.WriteElementString("Importance", nsTypes, calEvent.Importance.ToString());
					break;
				case UnindexedFieldURIType.itemItemClass:
					// ItemClass and LastModifiedName are written without a presence check, like
					// Subject.
					xmlWriter.WriteElementString("ItemClass", nsTypes, calEvent.ItemClass);
					break;
				case UnindexedFieldURIType.itemReminderDueBy:
					if (calEvent.ReminderDueBySpecified)
						xmlWriter.WriteElementString("ReminderDueBy", nsTypes, calEvent.ReminderDueBy.ToString(dateAndTimeFormat));
					break;
				case UnindexedFieldURIType.itemReminderIsSet:
					if (calEvent.ReminderIsSetSpecified)
						xmlWriter.WriteElementString("ReminderIsSet", nsTypes, calEvent.ReminderIsSet.ToString().ToLowerInvariant());
					break;
				case UnindexedFieldURIType.itemReminderMinutesBeforeStart:
					// Written without a Specified check, so the current value is emitted as is.
					xmlWriter.WriteElementString("ReminderMinutesBeforeStart", nsTypes, calEvent.ReminderMinutesBeforeStart.ToString());
					break;
				case UnindexedFieldURIType.itemResponseObjects:
					// The content is fixed: every event gets a ResponseObjects element holding one
					// empty ForwardItem, whatever its state.
					xmlWriter.WriteStartElement("ResponseObjects", nsTypes);
					xmlWriter.WriteStartElement("ForwardItem", nsTypes);
					xmlWriter.WriteEndElement();
					xmlWriter.WriteEndElement();
					break;
				case UnindexedFieldURIType.itemSensitivity:
					if (calEvent.SensitivitySpecified)
						xmlWriter.WriteElementString("Sensitivity", nsTypes, calEvent.Sensitivity.ToString());
					break;
				case UnindexedFieldURIType.itemSize:
					if (calEvent.SizeSpecified)
						xmlWriter.WriteElementString("Size", nsTypes, calEvent.Size.ToString());
					break;
				case UnindexedFieldURIType.itemSubject:
					// Subject is a default field with no null check, so it appears in every
					// non-IdOnly response.
					xmlWriter.WriteElementString("Subject", nsTypes, calEvent.Subject);
					break;
				case UnindexedFieldURIType.itemLastModifiedTime:
					// Uses dateAndTimeFormat; OriginalStart below does the same.
					xmlWriter.WriteElementString("LastModifiedTime", nsTypes, calEvent.LastModifiedTime.ToString(dateAndTimeFormat));
					break;
				case UnindexedFieldURIType.itemLastModifiedName:
					xmlWriter.WriteElementString("LastModifiedName", nsTypes, calEvent.LastModifiedName);
					break;
				#endregion


				#region CalendarItem Fields 2013
				case UnindexedFieldURIType.calendarOriginalStart:
					// OriginalStart, IsMeeting and IsResponseRequested are written without
					// Specified checks, so unset values come out as their defaults.
					xmlWriter.WriteElementString("OriginalStart", nsTypes, calEvent.OriginalStart.ToString(dateAndTimeFormat));
					break;
				case UnindexedFieldURIType.calendarIsMeeting:
					xmlWriter.WriteElementString("IsMeeting", nsTypes, calEvent.IsMeeting.ToString().ToLowerInvariant());
					break;
				case UnindexedFieldURIType.calendarIsResponseRequested:
					xmlWriter.WriteElementString("IsResponseRequested", nsTypes, calEvent.IsResponseRequested.ToString().ToLowerInvariant());
					break;
				case UnindexedFieldURIType.calendarAllowNewTimeProposal:
					// AllowNewTimeProposal is the only field in this group that is guarded.
					if (calEvent.AllowNewTimeProposalSpecified)
						xmlWriter.WriteElementString("AllowNewTimeProposal", nsTypes, calEvent.AllowNewTimeProposal.ToString().ToLowerInvariant());
					break;
				#endregion
			}
		}
		#endregion


		#region Compound Types

		/// <summary>
		/// Writes the six rights flags as lowercase booleans, always all six and always in this
		/// order. The caller checks for null before calling.
		/// </summary>
		protected void WriteResponse(XmlWriter xmlWriter, EffectiveRightsType effectiveRights)
		{
			xmlWriter.WriteStartElement("EffectiveRights", nsTypes);
			xmlWriter.WriteElementString("CreateAssociated", nsTypes, effectiveRights.CreateAssociated.ToString().ToLowerInvariant());
			xmlWriter.WriteElementString("CreateContents", nsTypes, effectiveRights.CreateContents.ToString().ToLowerInvariant());
			xmlWriter.WriteElementString("CreateHierarchy", nsTypes, effectiveRights.CreateHierarchy.ToString().ToLowerInvariant());
			xmlWriter.WriteElementString("Delete", nsTypes, effectiveRights.Delete.ToString().ToLowerInvariant());
			xmlWriter.WriteElementString("Modify", nsTypes, effectiveRights.Modify.ToString().ToLowerInvariant());
			xmlWriter.WriteElementString("Read", nsTypes, effectiveRights.Read.ToString().ToLowerInvariant());
			xmlWriter.WriteEndElement();
		}

		/// <summary>
		/// Writes a wrapper named by nodeName around one Attendee per entry. Callers decide whether
		/// an empty list gets a wrapper at all.
		/// </summary>
		private void WriteResponse(XmlWriter xmlWriter, AttendeeType[] attendees, string nodeName)
		{
			xmlWriter.WriteStartElement(nodeName, nsTypes);
			foreach (AttendeeType attendee in attendees)
				WriteResponse(xmlWriter, attendee);
			xmlWriter.WriteEndElement();
		}

		private void WriteResponse(XmlWriter xmlWriter, AttendeeType attendee)
		{
			// The mailbox is always written, then ResponseType and LastResponseTime only when
			// their Specified flags are set.
			xmlWriter.WriteStartElement("Attendee", nsTypes);
			WriteResponse(xmlWriter, attendee.Mailbox);
			if (attendee.ResponseTypeSpecified)
				xmlWriter.WriteElementString("ResponseType", nsTypes, attendee.ResponseType.ToString());
			if (attendee.LastResponseTimeSpecified)
				xmlWriter.WriteElementString("LastResponseTime", nsTypes, attendee.LastResponseTime.ToString(dateAndTimeFormat));
			xmlWriter.WriteEndElement();
		}

		private void WriteResponse(XmlWriter xmlWriter, DeletedOccurrenceInfoType[] deletedOccurrences)
		{
			// Each deleted occurrence is written with its start time only.
			xmlWriter.WriteStartElement("DeletedOccurrences", nsTypes);
			foreach (DeletedOccurrenceInfoType deletedOccurrence in deletedOccurrences)
				WriteResponse(xmlWriter, deletedOccurrence);
			xmlWriter.WriteEndElement();
		}

		private void WriteResponse(XmlWriter xmlWriter, DeletedOccurrenceInfoType deletedOccurrence)
		{
			xmlWriter.WriteStartElement("DeletedOccurrence", nsTypes);
			xmlWriter.WriteElementString("Start", nsTypes, deletedOccurrence.Start.ToString(dateAndTimeFormat));
			xmlWriter.WriteEndElement();
		}

		/// <summary>
		/// Writes the time zone's Id and Name as attributes with no namespace, followed by Periods,
		/// TransitionsGroups and Transitions in that order.
		/// </summary>
		private void WriteResponse(XmlWriter xmlWriter, TimeZoneDefinitionType timeZoneDef, string nodeName)
		{
			xmlWriter.WriteStartElement(nodeName, nsTypes);
			xmlWriter.WriteAttributeString("Id", timeZoneDef.Id);
			xmlWriter.WriteAttributeString("Name", timeZoneDef.Name);
			WriteResponse(xmlWriter, timeZoneDef.Periods);
			// C# overload resolution picks the array overload for TransitionsGroups and the
			// single-instance overload for Transitions, because the two arguments have different
			// static types.
			WriteResponse(xmlWriter, timeZoneDef.TransitionsGroups);
			WriteResponse(xmlWriter, timeZoneDef.Transitions);
			xmlWriter.WriteEndElement();
		}

		private void WriteResponse(XmlWriter xmlWriter, PeriodType[] periods)
		{
			xmlWriter.WriteStartElement("Periods", nsTypes);
			foreach (PeriodType period in periods)
				WriteResponse(xmlWriter, period);
			xmlWriter.WriteEndElement();
		}

		private void WriteResponse(XmlWriter xmlWriter, PeriodType period)
		{
			xmlWriter.WriteStartElement("Period", nsTypes);
			// Bias is written as its string value without any conversion.
			xmlWriter.WriteAttributeString("Bias", period.Bias);
			xmlWriter.WriteAttributeString("Name", period.Name);
			xmlWriter.WriteAttributeString("Id", period.Id);
			xmlWriter.WriteEndElement();
		}

		private void WriteResponse(XmlWriter xmlWriter, ArrayOfTransitionsType[] transGroups)
		{
			// Each group becomes a TransitionsGroup with an Id attribute, and its Items go through
			// the same Transition writer that the top-level Transitions list uses.
			xmlWriter.WriteStartElement("TransitionsGroups", nsTypes);
			foreach (ArrayOfTransitionsType transGroup in transGroups)
			{
				xmlWriter.WriteStartElement("TransitionsGroup", nsTypes);
				xmlWriter.WriteAttributeString("Id", transGroup.Id);
				foreach (TransitionType transition in transGroup.Items)
					WriteResponse(xmlWriter, transition);
				xmlWriter.WriteEndElement();
			}
			xmlWriter.WriteEndElement();
		}

		private void WriteResponse(XmlWriter xmlWriter, ArrayOfTransitionsType transitions)
		{
			xmlWriter.WriteStartElement("Transitions", nsTypes);
			// The Items array is iterated directly, with no null check on the array.
			foreach (TransitionType transition in transitions.Items)
				WriteResponse(xmlWriter, transition);
			xmlWriter.WriteEndElement();
		}

		private void WriteResponse(XmlWriter xmlWriter, TransitionType transition)
		{
			// Only the target of the transition is written: a To element whose Kind attribute is
			// the enum member name and whose text is the target value.
			xmlWriter.WriteStartElement("Transition", nsTypes);
			xmlWriter.WriteStartElement("To", nsTypes);
			xmlWriter.WriteAttributeString("Kind", transition.To.Kind.ToString());
			xmlWriter.WriteString(transition.To.Value);
			xmlWriter.WriteEndElement();
			xmlWriter.WriteEndElement();
		}

		private void WriteResponse(XmlWriter xmlWriter, RecurrenceType recurrence)
		{
			xmlWriter.WriteStartElement("Recurrence", nsTypes);
			// Item holds the pattern and Item1 holds the range. Only the first matching type
			// branch writes, and an unrecognised or null Item writes no pattern, leaving
			// Recurrence without it.
			if (recurrence.Item is DailyRecurrencePatternType)
				WriteResponse(xmlWriter, (DailyRecurrencePatternType)recurrence.Item);
			else if (recurrence.Item is WeeklyRecurrencePatternType)
				WriteResponse(xmlWriter, (WeeklyRecurrencePatternType)recurrence.Item);
			else if (recurrence.Item is RelativeMonthlyRecurrencePatternType)
				WriteResponse(xmlWriter, (RelativeMonthlyRecurrencePatternType)recurrence.Item);
			else if (recurrence.Item is AbsoluteMonthlyRecurrencePatternType)
				WriteResponse(xmlWriter, (AbsoluteMonthlyRecurrencePatternType)recurrence.Item);
			else if (recurrence.Item is RelativeYearlyRecurrencePatternType)
				WriteResponse(xmlWriter, (RelativeYearlyRecurrencePatternType)recurrence.Item);
			else if (recurrence.Item is AbsoluteYearlyRecurrencePatternType)
				WriteResponse(xmlWriter, (AbsoluteYearlyRecurrencePatternType)recurrence.Item);

			// The range follows the pattern inside Recurrence, and the same rule applies when no
			// type matches.
			if (recurrence.Item1 is EndDateRecurrenceRangeType)
				WriteResponse(xmlWriter, (EndDateRecurrenceRangeType)recurrence.Item1);
			else if (recurrence.Item1 is NumberedRecurrenceRangeType)
				WriteResponse(xmlWriter, (NumberedRecurrenceRangeType)recurrence.Item1);
			else if (recurrence.Item1 is NoEndRecurrenceRangeType)
				WriteResponse(xmlWriter, (NoEndRecurrenceRangeType)recurrence.Item1);

			xmlWriter.WriteEndElement();
		}

		private void WriteResponse(XmlWriter xmlWriter, DailyRecurrencePatternType dailyRecurrence)
		{
			xmlWriter.WriteStartElement("DailyRecurrence", nsTypes);
			// Interval is written as its plain integer text.
			xmlWriter.WriteElementString("Interval", nsTypes, dailyRecurrence.Interval.ToString());
			xmlWriter.WriteEndElement();
		}

		private void WriteResponse(XmlWriter xmlWriter, WeeklyRecurrencePatternType weeklyRecurrence)
		{
			xmlWriter.WriteStartElement("WeeklyRecurrence", nsTypes);
			xmlWriter.WriteElementString("Interval", nsTypes, weeklyRecurrence.Interval.ToString());
			// Weekly DaysOfWeek is written as a string as is, while the relative patterns convert
			// theirs with ToString.
			xmlWriter.WriteElementString("DaysOfWeek", nsTypes, weeklyRecurrence.DaysOfWeek);
			xmlWriter.WriteElementString("FirstDayOfWeek", nsTypes, weeklyRecurrence.FirstDayOfWeek.ToString());
			xmlWriter.WriteEndElement();
		}

		private void WriteResponse(XmlWriter xmlWriter, RelativeMonthlyRecurrencePatternType relMonthlyRecurrence)
		{
			xmlWriter.WriteStartElement("RelativeMonthlyRecurrence", nsTypes);
			xmlWriter.WriteElementString("Interval", nsTypes, relMonthlyRecurrence.Interval.ToString());
			// DayOfWeekIndex and DaysOfWeek are written through ToString, so their member names
			// appear in the output.
			xmlWriter.WriteElementString("DayOfWeekIndex", nsTypes, relMonthlyRecurrence.DayOfWeekIndex.ToString());
			xmlWriter.WriteElementString("DaysOfWeek", nsTypes, relMonthlyRecurrence.DaysOfWeek.ToString());
			xmlWriter.WriteEndElement();
		}

		private void WriteResponse(XmlWriter xmlWriter, AbsoluteMonthlyRecurrencePatternType absMonthlyRecurrence)
		{
			xmlWriter.WriteStartElement("AbsoluteMonthlyRecurrence", nsTypes);
			xmlWriter.WriteElementString("Interval", nsTypes, absMonthlyRecurrence.Interval.ToString());
			xmlWriter.WriteElementString("DayOfMonth", nsTypes, absMonthlyRecurrence.DayOfMonth.ToString());
			xmlWriter.WriteEndElement();
		}

		private void WriteResponse(XmlWriter xmlWriter, RelativeYearlyRecurrencePatternType relYearlyRecurrence)
		{
			xmlWriter.WriteStartElement("RelativeYearlyRecurrence", nsTypes);
			// Yearly patterns carry no Interval; the month is written by its member name.
			xmlWriter.WriteElementString("Month", nsTypes, relYearlyRecurrence.Month.ToString());
			xmlWriter.WriteElementString("DayOfWeekIndex", nsTypes, relYearlyRecurrence.DayOfWeekIndex.ToString());
			xmlWriter.WriteElementString("DaysOfWeek", nsTypes, relYearlyRecurrence.DaysOfWeek.ToString());
			xmlWriter.WriteEndElement();
		}

		private void WriteResponse(XmlWriter xmlWriter, AbsoluteYearlyRecurrencePatternType absYearlyRecurrence)
		{
			xmlWriter.WriteStartElement("AbsoluteYearlyRecurrence", nsTypes);
			xmlWriter.WriteElementString("Month", nsTypes, absYearlyRecurrence.Month.ToString());
			xmlWriter.WriteElementString("DayOfMonth", nsTypes, absYearlyRecurrence.DayOfMonth.ToString());
			xmlWriter.WriteEndElement();
		}

		private void WriteResponse(XmlWriter xmlWriter, EndDateRecurrenceRangeType endDateRecurrenceRange)
		{
			xmlWriter.WriteStartElement("EndDateRecurrence", nsTypes);
			// Range dates use a date-only format: a four-digit year, a two-digit month and a
			// two-digit day joined by hyphens, with no time part, unlike the timestamp fields.
			xmlWriter.WriteElementString("StartDate", nsTypes, endDateRecurrenceRange.StartDate.ToString("yyyy-MM-dd"));
			xmlWriter.WriteElementString("EndDate", nsTypes, endDateRecurrenceRange.EndDate.ToString("yyyy-MM-dd"));
			xmlWriter.WriteEndElement();
		}

		private void WriteResponse(XmlWriter xmlWriter, NumberedRecurrenceRangeType numberedRecurrenceRange)
		{
			xmlWriter.WriteStartElement("NumberedRecurrence", nsTypes);
			xmlWriter.WriteElementString("StartDate", nsTypes, numberedRecurrenceRange.StartDate.ToString("yyyy-MM-dd"));
			// The occurrence count is written as plain integer text after the start date.
			xmlWriter.WriteElementString("NumberOfOccurrences", nsTypes, numberedRecurrenceRange.NumberOfOccurrences.ToString());
			xmlWriter.WriteEndElement();
		}

		private void WriteResponse(XmlWriter xmlWriter, NoEndRecurrenceRangeType noEndRecurrenceRange)
		{
			// A range with no end writes only its start date.
			xmlWriter.WriteStartElement("NoEndRecurrence", nsTypes);
			xmlWriter.WriteElementString("StartDate", nsTypes, noEndRecurrenceRange.StartDate.ToString("yyyy-MM-dd"));
			xmlWriter.WriteEndElement();
		}
		#endregion
	}
}
