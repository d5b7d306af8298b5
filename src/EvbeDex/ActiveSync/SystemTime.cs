using System;

namespace EvbeDex.ActiveSync
{
    /// <summary>
    /// A Windows SYSTEMTIME as the ActiveSync TimeZone element carries it (for a change of time:
    /// month, week number in day, weekday, time of day; year 0 for every year).
    /// </summary>
    [Serializable]
    public class SystemTime
    {
        public int year;
        public int month;
        public int dayofweek;
        public int day;
        public int hour;
        public int minute;
        public int second;
        public int milliseconds;
    }
}
