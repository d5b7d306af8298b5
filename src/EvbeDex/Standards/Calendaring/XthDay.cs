using System;

namespace EvbeDex.Standards.Calendaring
{
    /// <summary>
    /// A BYDAY entry with an ordinal: the Occurence-th Day of the month (or year); -1 is the last.
    /// </summary>
    [Serializable]
    public class XthDay
    {
        public DayOfWeek Day;
        public int Occurence;

        public XthDay(DayOfWeek day, int occurence)
        {
            Day = day;
            Occurence = occurence;
        }
    }
}
