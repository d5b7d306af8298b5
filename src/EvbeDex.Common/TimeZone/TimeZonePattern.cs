using System;

namespace EvbeDex.Common.TimeZone
{
    /// <summary>
    /// When a zone changes between standard and daylight time, the Windows SYSTEMTIME way: in
    /// Month, on the WeekNumber-th (5: last) DayOfWeek, at the time of day; Year 0 means every
    /// year. All zero when the zone has no change.
    /// </summary>
    [Serializable]
    public class TimeZonePattern
    {
        public int Year;
        public int Month;
        public int WeekNumber;
        public int DayOfWeek;
        public int Hour;
        public int Minute;
        public int Second;
        public int Millisecond;

        public TimeZonePattern()
        {
        }

        public TimeZonePattern(System.TimeZoneInfo.TransitionTime transition)
        {
            Month = transition.Month;
            if (transition.IsFixedDateRule)
            {
                WeekNumber = transition.Day;
            }
            else
            {
                WeekNumber = transition.Week;
                DayOfWeek = (int)transition.DayOfWeek;
            }
            Hour = transition.TimeOfDay.Hour;
            Minute = transition.TimeOfDay.Minute;
            Second = transition.TimeOfDay.Second;
            Millisecond = transition.TimeOfDay.Millisecond;
        }
    }
}
