// Stands in for the EWS schema proxy classes (Exchange Web Services types): written from the callers in src/RenbeRix/EWS/ only.
namespace EWS
{
    public class CalendarEventDetails
    {
        public string ID { get; set; }
        public bool IsException { get; set; }
        public bool IsMeeting { get; set; }
        public bool IsPrivate { get; set; }
        public bool IsRecurring { get; set; }
        public bool IsReminderSet { get; set; }
        public string Location { get; set; }
        public string Subject { get; set; }
    }
}
