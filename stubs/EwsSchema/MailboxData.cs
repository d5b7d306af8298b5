// Stands in for the EWS schema proxy classes (Exchange Web Services types): written from the callers in src/RenbeRix/EWS/ only.
namespace EWS
{
    public class MailboxData
    {
        public MeetingAttendeeType AttendeeType { get; set; }
        public EmailAddress Email { get; set; }
        public bool ExcludeConflicts { get; set; }
        public bool ExcludeConflictsSpecified { get; set; }
    }
}
