using System;

namespace EvbeDex.Standards.Calendaring
{
    /// <summary>
    /// A date-time with the zone it is written in: "UTC", a TZID, or "LOCAL" (floating).
    /// DateTime.MinValue means the value is not set.
    /// </summary>
    [Serializable]
    public class DateTimeZone
    {
        public DateTime Date;
        public string TimeZone;
        public bool IsDateOnly;

        public DateTimeZone(DateTime value, string timeZoneId)
        {
            Date = value;
            TimeZone = timeZoneId ?? "LOCAL";
        }

        public bool IsSet
        {
            get { return Date != DateTime.MinValue; }
        }

        public bool IsUtc
        {
            get { return string.Equals(TimeZone, "UTC", StringComparison.OrdinalIgnoreCase); }
        }

        /// <summary>
        /// The value in the user's local time: a UTC value moved by the user's bias, any other
        /// value as written.
        /// </summary>
        public DateTime ToLocal(TimeSpan bias)
        {
            return IsUtc ? Date.Add(bias) : Date;
        }
    }
}
