// Stands in for the EWS schema proxy classes (Exchange Web Services types): written from the callers in src/RenbeRix/EWS/ only.
namespace EWS
{
    public class RelativeMonthlyRecurrencePatternType
    {
        public DayOfWeekIndexType DayOfWeekIndex { get; set; }
        public DayOfWeekType DaysOfWeek { get; set; }
        public int Interval { get; set; }
    }
}
