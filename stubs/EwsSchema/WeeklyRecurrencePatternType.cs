// Stands in for the EWS schema proxy classes (Exchange Web Services types): written from the callers in src/RenbeRix/EWS/ only.
namespace EWS
{
    public class WeeklyRecurrencePatternType
    {
        public string DaysOfWeek { get; set; }
        public string FirstDayOfWeek { get; set; }
        public int Interval { get; set; }
    }
}
