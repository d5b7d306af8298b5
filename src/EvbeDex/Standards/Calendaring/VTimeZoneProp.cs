using System;
using System.Text;

namespace EvbeDex.Standards.Calendaring
{
    /// <summary>
    /// One observance of a VTIMEZONE: Type is "STANDARD" or "DAYLIGHT"; from DateStart (local
    /// time), repeating by RRule, the offset from UTC changes from OffsetFrom to OffsetTo.
    /// </summary>
    [Serializable]
    public class VTimeZoneProp
    {
        public string Type = "STANDARD";
        public string Name = "";
        public DateTimeZone DateStart = new DateTimeZone(DateTime.MinValue, "LOCAL");
        public TimeSpan OffsetFrom;
        public TimeSpan OffsetTo;
        public RecurringRule RRule;

        internal void Write(StringBuilder sb)
        {
            ContentLine.Write(sb, "BEGIN:" + Type);
            if (DateStart.IsSet)
                ContentLine.Write(sb, "DTSTART:" + DateStart.Date.ToString("yyyyMMdd'T'HHmmss", System.Globalization.CultureInfo.InvariantCulture));
            ContentLine.Write(sb, "TZOFFSETFROM:" + FormatOffset(OffsetFrom));
            ContentLine.Write(sb, "TZOFFSETTO:" + FormatOffset(OffsetTo));
            if (RRule != null && RRule.ToString().Length > 0)
                ContentLine.Write(sb, "RRULE:" + RRule);
            if (!string.IsNullOrEmpty(Name))
                ContentLine.Write(sb, "TZNAME:" + ContentLine.Escape(Name));
            ContentLine.Write(sb, "END:" + Type);
        }

        private static string FormatOffset(TimeSpan offset)
        {
            return (offset < TimeSpan.Zero ? "-" : "+") + offset.Duration().ToString("hhmm");
        }
    }
}
