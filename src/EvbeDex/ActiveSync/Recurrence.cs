using System;

namespace EvbeDex.ActiveSync
{
    /// <summary>
    /// An item's recurrence as the protocol carries it; zero (or an empty Until) means the field
    /// is not given.
    /// </summary>
    [Serializable]
    public class Recurrence
    {
        public RecurrenceType Type;
        public int Interval;
        public int Occurrences;
        public int WeekOfMonth;
        public int DayOfWeek;
        public int MonthOfYear;
        public int DayOfMonth;
        public string Until;
    }
}
