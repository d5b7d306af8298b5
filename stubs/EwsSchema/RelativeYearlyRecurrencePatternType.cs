// Stands in for the EWS schema proxy classes (Exchange Web Services types): written from the callers in src/RenbeRix/EWS/ only.
namespace EWS
{
    public class RelativeYearlyRecurrencePatternType
    {
        public DayOfWeekIndexType DayOfWeekIndex { get; set; }
        public string DaysOfWeek { get; set; }
        public MonthNamesType Month { get; set; }
    }
}
