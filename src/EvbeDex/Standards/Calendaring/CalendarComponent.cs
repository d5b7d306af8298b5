using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace EvbeDex.Standards.Calendaring
{
    /// <summary>
    /// What events (VEVENT) and tasks (VTODO) share: their text properties, start, recurrence
    /// and alarms, and the reading and writing of those properties.
    /// </summary>
    [Serializable]
    public abstract class CalendarComponent
    {
        private static readonly Regex DurationPattern = new Regex(@"^([+-])?P(?:(\d+)W)?(?:(\d+)D)?(?:T(?:(\d+)H)?(?:(\d+)M)?(?:(\d+)S)?)?$");

        public string UID = "";
        public string Summary = "";
        public string Description = "";
        public string Location = "";
        public string Categories = "";
        public string Contact = "";
        public ClassTypes Class = ClassTypes.None;
        public DateTimeZone Created = new DateTimeZone(DateTime.MinValue, "LOCAL");
        public DateTimeZone LastModified = new DateTimeZone(DateTime.MinValue, "LOCAL");
        public DateTimeZone DateStart = new DateTimeZone(DateTime.MinValue, "LOCAL");
        public RecurringRule RRule = new RecurringRule();
        public DateTimeZone TimeStamp = new DateTimeZone(DateTime.MinValue, "UTC");
        public Attendee OrganizedBy = new Attendee();
        public Alarms AlarmList = new Alarms();

        protected abstract string ComponentName { get; }

        /// <summary>
        /// The time an alarm with an offset is measured from when it is related to the end.
        /// </summary>
        protected abstract DateTimeZone EndForAlarms { get; }

        /// <summary>
        /// The times (in the user's local time, a UTC time moved by bias) at which this item's
        /// alarms fire between start and end, in order, repeats included. The flag callers pass
        /// (false) selects nothing else here.
        /// </summary>
        public DateTime[] GetAllAlertsInRange(DateTime start, DateTime end, VCalendar calendar, TimeSpan bias, bool flag)
        {
            List<DateTime> times = new List<DateTime>();
            foreach (Alarm alarm in AlarmList)
            {
                if (alarm.Trigger == null)
                    continue;
                if (alarm.Trigger.Absolute.HasValue)
                {
                    DateTime at = alarm.Trigger.Absolute.Value.Add(bias);
                    if (at >= start && at <= end)
                        times.Add(at);
                    continue;
                }

                DateTimeZone anchor = alarm.Trigger.RelatedToEnd && EndForAlarms.IsSet ? EndForAlarms : DateStart;
                if (!anchor.IsSet)
                    continue;
                DateTime first = anchor.ToLocal(bias);
                List<DateTime> occurrences = RRule == null ? new List<DateTime> { first } : RRule.GetOccurrences(first, end.Subtract(alarm.Trigger.Relative));
                foreach (DateTime occurrence in occurrences)
                {
                    DateTime at = occurrence.Add(alarm.Trigger.Relative);
                    if (at >= start && at <= end)
                        times.Add(at);
                }
            }
            times.Sort();
            return times.ToArray();
        }

        /// <summary>
        /// The first alarm time between start and end, or DateTime.MinValue.
        /// </summary>
        public DateTime GetNextAlertInRange(DateTime start, DateTime end, VCalendar calendar)
        {
            DateTime[] times = GetAllAlertsInRange(start, end, calendar, TimeSpan.Zero, false);
            return times.Length > 0 ? times[0] : DateTime.MinValue;
        }

        /// <summary>
        /// The first alarm time between start and end (times moved by bias as in
        /// GetAllAlertsInRange), or DateTime.MinValue.
        /// </summary>
        public DateTime GetAlertsInRange(DateTime start, DateTime end, VCalendar calendar, TimeSpan bias)
        {
            DateTime[] times = GetAllAlertsInRange(start, end, calendar, bias, false);
            return times.Length > 0 ? times[0] : DateTime.MinValue;
        }

        public DateTime GetAlertsInRange(DateTime start, DateTime end, VCalendar calendar)
        {
            return GetNextAlertInRange(start, end, calendar);
        }

        /// <summary>
        /// Sets the start to a copy of value: a date-time when hasTime, else a date (all day).
        /// </summary>
        public void SetDateStart(DateTimeZone value, bool hasTime)
        {
            DateStart = Copy(value, hasTime);
        }

        protected static DateTimeZone Copy(DateTimeZone value, bool hasTime)
        {
            return new DateTimeZone(value.Date, value.TimeZone) { IsDateOnly = !hasTime };
        }

        internal virtual void Read(ContentLine line)
        {
            switch (line.Name)
            {
                case "UID": UID = line.Text; break;
                case "SUMMARY": Summary = line.Text; break;
                case "DESCRIPTION": Description = line.Text; break;
                case "LOCATION": Location = line.Text; break;
                case "CATEGORIES": Categories = line.Text; break;
                case "CONTACT": Contact = line.Text; break;
                case "CLASS":
                    ClassTypes c;
                    Class = Enum.TryParse(line.Value.Trim(), true, out c) ? c : ClassTypes.None;
                    break;
                case "CREATED": Created = line.ToDateTimeZone(); break;
                case "LAST-MODIFIED": LastModified = line.ToDateTimeZone(); break;
                case "DTSTART": DateStart = line.ToDateTimeZone(); break;
                case "RRULE": RRule = RecurringRule.Parse(line.Value); break;
                case "DTSTAMP": TimeStamp = line.ToDateTimeZone(); break;
                case "ORGANIZER": OrganizedBy = ReadAttendee(line); break;
            }
        }

        internal static Attendee ReadAttendee(ContentLine line)
        {
            Attendee attendee = new Attendee(line.Value.Trim());
            string value;
            if (line.Parameters.TryGetValue("CN", out value))
                attendee.CommonName = value;
            RoleTypes role;
            if (line.Parameters.TryGetValue("ROLE", out value) && Enum.TryParse(value.Replace('-', '_'), true, out role))
                attendee.Role = role;
            if (line.Parameters.TryGetValue("PARTSTAT", out value))
                attendee.ParticipationStatus = value;
            if (line.Parameters.TryGetValue("RSVP", out value))
                attendee.Rsvp = value;
            return attendee;
        }

        protected static void WriteAttendee(StringBuilder sb, string name, Attendee attendee)
        {
            if (attendee == null || string.IsNullOrEmpty(attendee.Address))
                return;
            StringBuilder line = new StringBuilder(name);
            if (!string.IsNullOrEmpty(attendee.CommonName))
                line.Append(";CN=\"").Append(attendee.CommonName.Replace("\"", "")).Append('"');
            if (name == "ATTENDEE")
                line.Append(";ROLE=").Append(attendee.Role.ToString().Replace('_', '-'));
            if (!string.IsNullOrEmpty(attendee.ParticipationStatus))
                line.Append(";PARTSTAT=").Append(attendee.ParticipationStatus.ToUpperInvariant());
            if (!string.IsNullOrEmpty(attendee.Rsvp))
                line.Append(";RSVP=").Append(attendee.Rsvp.ToUpperInvariant());
            ContentLine.Write(sb, line.Append(':').Append(attendee.Address).ToString());
        }

        internal static void ReadAlarm(Alarm alarm, ContentLine line)
        {
            switch (line.Name)
            {
                case "ACTION": alarm.Action = line.Value.Trim(); break;
                case "DESCRIPTION": alarm.Description = line.Text; break;
                case "SUMMARY": alarm.Summary = line.Text; break;
                case "ATTENDEE": alarm.AttendeeList.Add(new Attendee(line.Value.Trim())); break;
                case "TRIGGER":
                    string valueType;
                    if (line.Parameters.TryGetValue("VALUE", out valueType) && valueType.Equals("DATE-TIME", StringComparison.OrdinalIgnoreCase))
                    {
                        DateTimeZone at = line.ToDateTimeZone();
                        if (at.IsSet)
                            alarm.Trigger = new Alarm.AlarmTrigger(at.Date);
                        break;
                    }
                    Match m = DurationPattern.Match(line.Value.Trim());
                    if (!m.Success)
                        break;
                    TimeSpan offset = new TimeSpan(Number(m, 3) + 7 * Number(m, 2), Number(m, 4), Number(m, 5), Number(m, 6));
                    string related;
                    bool toEnd = line.Parameters.TryGetValue("RELATED", out related) && related.Equals("END", StringComparison.OrdinalIgnoreCase);
                    alarm.Trigger = new Alarm.AlarmTrigger(m.Groups[1].Value == "-" ? offset.Negate() : offset, toEnd);
                    break;
            }
        }

        private static int Number(Match m, int group)
        {
            string value = m.Groups[group].Value;
            return value.Length == 0 ? 0 : int.Parse(value, CultureInfo.InvariantCulture);
        }

        internal void Write(StringBuilder sb)
        {
            ContentLine.Write(sb, "BEGIN:" + ComponentName);
            ContentLine.Write(sb, "UID:" + ContentLine.Escape(UID));
            if (Class != ClassTypes.None)
                ContentLine.Write(sb, "CLASS:" + Class.ToString().ToUpperInvariant());
            WriteText(sb, "SUMMARY", Summary);
            WriteText(sb, "DESCRIPTION", Description);
            WriteText(sb, "LOCATION", Location);
            WriteText(sb, "CATEGORIES", Categories);
            WriteText(sb, "CONTACT", Contact);
            WriteDate(sb, "CREATED", Created);
            WriteDate(sb, "LAST-MODIFIED", LastModified);
            WriteDate(sb, "DTSTART", DateStart);
            WriteDate(sb, "DTSTAMP", TimeStamp);
            WriteAttendee(sb, "ORGANIZER", OrganizedBy);
            if (RRule != null && RRule.ToString().Length > 0)
                ContentLine.Write(sb, "RRULE:" + RRule);
            WriteProperties(sb);
            foreach (Alarm alarm in AlarmList)
            {
                ContentLine.Write(sb, "BEGIN:VALARM");
                ContentLine.Write(sb, "ACTION:" + (alarm.Action ?? "DISPLAY"));
                WriteText(sb, "SUMMARY", alarm.Summary);
                WriteText(sb, "DESCRIPTION", alarm.Description);
                if (alarm.Trigger != null && alarm.Trigger.Absolute.HasValue)
                    ContentLine.Write(sb, "TRIGGER;VALUE=DATE-TIME:" + alarm.Trigger.Absolute.Value.ToString("yyyyMMdd'T'HHmmss'Z'", CultureInfo.InvariantCulture));
                else if (alarm.Trigger != null)
                    ContentLine.Write(sb, "TRIGGER" + (alarm.Trigger.RelatedToEnd ? ";RELATED=END" : "") + ":" + FormatDuration(alarm.Trigger.Relative));
                foreach (Attendee attendee in alarm.AttendeeList)
                    ContentLine.Write(sb, "ATTENDEE:" + attendee.Address);
                ContentLine.Write(sb, "END:VALARM");
            }
            ContentLine.Write(sb, "END:" + ComponentName);
        }

        protected abstract void WriteProperties(StringBuilder sb);

        protected static void WriteText(StringBuilder sb, string name, string value)
        {
            if (!string.IsNullOrEmpty(value))
                ContentLine.Write(sb, name + ":" + ContentLine.Escape(value));
        }

        protected static void WriteDate(StringBuilder sb, string name, DateTimeZone value)
        {
            if (value != null && value.IsSet)
                ContentLine.Write(sb, name + ContentLine.FormatDate(value));
        }

        private static string FormatDuration(TimeSpan offset)
        {
            TimeSpan abs = offset.Duration();
            return (offset < TimeSpan.Zero ? "-" : "") + "P" + (abs.Days > 0 ? abs.Days + "D" : "") +
                "T" + abs.Hours + "H" + abs.Minutes + "M" + abs.Seconds + "S";
        }
    }
}
