// Stands in for the EWS schema proxy classes (Exchange Web Services types): written from the callers in src/RenbeRix/EWS/ only.
using System;
namespace EWS
{
    public class CalendarEvent
    {
        public LegacyFreeBusyType BusyType { get; set; }
        public CalendarEventDetails CalendarEventDetails { get; set; }
        public DateTime EndTime { get; set; }
        public DateTime StartTime { get; set; }
    }
}
