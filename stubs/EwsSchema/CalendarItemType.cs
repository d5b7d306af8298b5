// Stands in for the EWS schema proxy classes (Exchange Web Services types): written from the callers in src/RenbeRix/EWS/ only.
using System;
namespace EWS
{
    public class CalendarItemType : ItemType
    {
        public bool AllowNewTimeProposal { get; set; }
        public bool AllowNewTimeProposalSpecified { get; set; }
        public int AppointmentSequenceNumber { get; set; }
        public bool AppointmentSequenceNumberSpecified { get; set; }
        public int AppointmentState { get; set; }
        public bool AppointmentStateSpecified { get; set; }
        public CalendarItemTypeType CalendarItemType1 { get; set; }
        public bool CalendarItemType1Specified { get; set; }
        public DateTime DateTimeStamp { get; set; }
        public bool DateTimeStampSpecified { get; set; }
        public DeletedOccurrenceInfoType[] DeletedOccurrences { get; set; }
        public DateTime End { get; set; }
        public bool EndSpecified { get; set; }
        public TimeZoneDefinitionType EndTimeZone { get; set; }
        public string EndTimeZoneId { get; set; }
        public bool IsAllDayEvent { get; set; }
        public bool IsAllDayEventSpecified { get; set; }
        public bool IsCancelled { get; set; }
        public bool IsCancelledSpecified { get; set; }
        public bool IsMeeting { get; set; }
        public bool IsMeetingSpecified { get; set; }
        public bool IsOnlineMeeting { get; set; }
        public bool IsOnlineMeetingSpecified { get; set; }
        public bool IsOrganizer { get; set; }
        public bool IsOrganizerSpecified { get; set; }
        public bool IsRecurring { get; set; }
        public bool IsRecurringSpecified { get; set; }
        public bool IsResponseRequested { get; set; }
        public bool IsResponseRequestedSpecified { get; set; }
        public LegacyFreeBusyType LegacyFreeBusyStatus { get; set; }
        public bool LegacyFreeBusyStatusSpecified { get; set; }
        public string Location { get; set; }
        public bool MeetingRequestWasSent { get; set; }
        public bool MeetingRequestWasSentSpecified { get; set; }
        public ResponseTypeType MyResponseType { get; set; }
        public bool MyResponseTypeSpecified { get; set; }
        public AttendeeType[] OptionalAttendees { get; set; }
        public SingleRecipientType Organizer { get; set; }
        public DateTime OriginalStart { get; set; }
        public RecurrenceType Recurrence { get; set; }
        public DateTime RecurrenceId { get; set; }
        public bool RecurrenceIdSpecified { get; set; }
        public AttendeeType[] RequiredAttendees { get; set; }
        public ResponseObjectType[] ResponseObjects { get; set; }
        public DateTime Start { get; set; }
        public bool StartSpecified { get; set; }
        public TimeZoneDefinitionType StartTimeZone { get; set; }
        public string StartTimeZoneId { get; set; }
        public string TimeZone { get; set; }
        public string UID { get; set; }
    }
}
