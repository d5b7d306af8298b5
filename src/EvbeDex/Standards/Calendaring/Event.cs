using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using EvbeDex.Common.TimeZone;

namespace EvbeDex.Standards.Calendaring
{
    /// <summary>
    /// A calendar event (VEVENT).
    /// </summary>
    [Serializable]
    public class Event : CalendarComponent
    {
        /// <summary>Orders events by summary, case-insensitively; descending when asked.</summary>
        public class EventDataSubjectComparer : IComparer<Event>
        {
            private readonly bool descending;
            public EventDataSubjectComparer(bool descending) { this.descending = descending; }
            public int Compare(Event x, Event y)
            {
                int result = string.Compare(x.Summary, y.Summary, StringComparison.OrdinalIgnoreCase);
                return descending ? -result : result;
            }
        }

        /// <summary>Orders events by start; descending when asked.</summary>
        public class EventDataStartTimeComparer : IComparer<Event>
        {
            private readonly bool descending;
            public EventDataStartTimeComparer(bool descending) { this.descending = descending; }
            public int Compare(Event x, Event y)
            {
                int result = x.DateStart.Date.CompareTo(y.DateStart.Date);
                return descending ? -result : result;
            }
        }

        /// <summary>Orders events by end; descending when asked.</summary>
        public class EventDataEndTimeComparer : IComparer<Event>
        {
            private readonly bool descending;
            public EventDataEndTimeComparer(bool descending) { this.descending = descending; }
            public int Compare(Event x, Event y)
            {
                int result = x.DateEnd.Date.CompareTo(y.DateEnd.Date);
                return descending ? -result : result;
            }
        }

        private static readonly string[] BusyNames = { "FREE", "BUSY", "OOF", "TENTATIVE" };

        public DateTimeZone DateEnd = new DateTimeZone(DateTime.MinValue, "LOCAL");
        public List<Attendee> AttendeeList = new List<Attendee>();
        public Transparencies Transparent = Transparencies.Opaque;
        public BusyStatus Busy = BusyStatus.Busy;
        public bool XMicrosoftCdoAllDayEvent;
        public int Sequence;
        public int Priority;
        public EventStatus Status = EventStatus.None;
        public DateTimeZone[] ExcludedDates = new DateTimeZone[0];
        /// <summary>RECURRENCE-ID: the occurrence of the series that this separately edited copy replaces.</summary>
        public DateTimeZone RecurrenceID;
        /// <summary>The domain resource (room) calendar the event is booked in, kept as X-RESOURCE-ID.</summary>
        public string ResourceID = "";

        /// <summary>
        /// DTEND minus DTSTART, or zero without an end.
        /// </summary>
        public TimeSpan Duration
        {
            get { return DateEnd.IsSet && DateStart.IsSet ? DateEnd.Date - DateStart.Date : TimeSpan.Zero; }
        }

        /// <summary>
        /// The attendees' addresses, comma separated.
        /// </summary>
        public string AttendeeCsv
        {
            get { return string.Join(",", AttendeeList.Select(a => a.Address)); }
        }

        /// <summary>
        /// Each alarm's action followed by the addresses it notifies, comma separated.
        /// </summary>
        public string AlarmCsv
        {
            get { return string.Join(",", AlarmList.SelectMany(a => new[] { a.Action ?? "DISPLAY" }.Concat(a.AttendeeList.Select(t => t.Address)))); }
        }

        /// <summary>
        /// FREQ of the rule as a word ("Daily"... or "None").
        /// </summary>
        public string RecurringFrequency
        {
            get { return RRule.Frequency.ToString(); }
        }

        /// <summary>
        /// The offset of the first alarm that is set relative to the event (negative before it),
        /// or zero.
        /// </summary>
        public TimeSpan ReminderTimeSpan
        {
            get
            {
                Alarm alarm = AlarmList.FirstOrDefault(a => a.Trigger != null && !a.Trigger.Absolute.HasValue);
                return alarm == null ? TimeSpan.Zero : alarm.Trigger.Relative;
            }
        }

        public void SetDateEnd(DateTimeZone value, bool hasTime)
        {
            DateEnd = Copy(value, hasTime);
        }

        public bool IsAllDay()
        {
            return XMicrosoftCdoAllDayEvent || DateStart.IsDateOnly;
        }

        /// <summary>
        /// What to add to a UTC time of this event to have it in the zone of the index at that
        /// time; nothing for a local or zoned event, which is used as written.
        /// </summary>
        public TimeSpan GetBias(DateTime date, int timeZoneIndex)
        {
            if (!DateStart.IsUtc)
                return TimeSpan.Zero;
            EvbeDex.Common.TimeZone.TimeZoneInfo zone = TimeZoneImporter.GetValidTimeZone(timeZoneIndex, true);
            return zone.ConvertFromUtc(date) - date;
        }

        /// <summary>
        /// The starts (in the zone of the index) of the occurrences that overlap start..end,
        /// excluded dates (EXDATE) left out. A UTC event repeats in UTC, each occurrence moved
        /// by the zone's offset at its time.
        /// </summary>
        public DateTime[] DatesInRange(DateTime start, DateTime end, VCalendar calendar, int timeZoneIndex)
        {
            if (preloadedDates != null && timeZoneIndex == preloadedZone && start >= preloadedStart && end <= preloadedEnd)
            {
                TimeSpan duration = Duration;
                return preloadedDates.Where(d => d <= end && d.Add(duration) >= start).ToArray();
            }
            return DatesInRange(start, end, d => d.Add(GetBias(d, timeZoneIndex)));
        }

        [NonSerialized]
        private DateTime[] preloadedDates;
        private DateTime preloadedStart, preloadedEnd;
        private int preloadedZone;

        /// <summary>
        /// Works out once the occurrences that overlap start..end (in the zone of the index), so that
        /// DatesInRange for the ranges inside it (a view's days) filters them instead of expanding the
        /// rule again.
        /// </summary>
        public void PreloadDates(DateTime start, DateTime end, VCalendar calendar, int timeZoneIndex)
        {
            preloadedDates = null;
            DateTime[] dates = DatesInRange(start, end, calendar, timeZoneIndex);
            preloadedStart = start;
            preloadedEnd = end;
            preloadedZone = timeZoneIndex;
            preloadedDates = dates;
        }

        /// <summary>
        /// As above, a UTC event moved by bias into the user's local time.
        /// </summary>
        public DateTime[] DatesInRange(DateTime start, DateTime end, VCalendar calendar, TimeSpan bias)
        {
            return DatesInRange(start, end, d => DateStart.IsUtc ? d.Add(bias) : d);
        }

        /// <summary>
        /// The part of the occurrence within the day that day falls on (midnight to midnight).
        /// </summary>
        public DateTime[] Constrain(DateTime occurrenceStart, DateTime day)
        {
            return Constrain(occurrenceStart, day.Date, day.Date.AddDays(1));
        }

        /// <summary>
        /// The part of the occurrence starting at occurrenceStart (as DatesInRange gives it) that
        /// lies within rangeStart..rangeEnd, as its start and end; null when none does.
        /// </summary>
        public DateTime[] Constrain(DateTime occurrenceStart, DateTime rangeStart, DateTime rangeEnd)
        {
            DateTime start = occurrenceStart > rangeStart ? occurrenceStart : rangeStart;
            DateTime occurrenceEnd = occurrenceStart.Add(Duration);
            DateTime end = occurrenceEnd < rangeEnd ? occurrenceEnd : rangeEnd;
            return end < start ? null : new[] { start, end };
        }

        /// <summary>
        /// The (written) start of the series' occurrence at instanceIndex, 1 for the first, as EWS
        /// counts them; excluded dates keep their place so an index stays put after a deletion.
        /// False when the series has no such occurrence.
        /// </summary>
        public bool GetOccurenceStart(int instanceIndex, VCalendar calendar, ref DateTime start)
        {
            if (!DateStart.IsSet || instanceIndex < 1)
                return false;
            DateTime[] dates = RRule.GetDates(DateStart.Date);
            if (instanceIndex > dates.Length)
                return false;
            start = dates[instanceIndex - 1];
            return true;
        }

        private DateTime[] DatesInRange(DateTime start, DateTime end, Func<DateTime, DateTime> toLocal)
        {
            if (!DateStart.IsSet)
                return new DateTime[0];
            TimeSpan duration = Duration;
            HashSet<DateTime> excluded = new HashSet<DateTime>(ExcludedDates.Where(d => d.IsSet).Select(d => d.Date));
            // An occurrence's local start differs from its written start by at most a day.
            DateTime last = end < DateTime.MaxValue.AddDays(-1) ? end.AddDays(1) : end;
            return RRule.GetOccurrences(DateStart.Date, last)
                .Where(d => !excluded.Contains(d) && !excluded.Contains(d.Date))
                .Select(toLocal)
                .Where(d => d <= end && d.Add(duration) >= start)
                .ToArray();
        }

        protected override string ComponentName
        {
            get { return "VEVENT"; }
        }

        protected override DateTimeZone EndForAlarms
        {
            get { return DateEnd; }
        }

        internal override void Read(ContentLine line)
        {
            switch (line.Name)
            {
                case "DTEND": DateEnd = line.ToDateTimeZone(); break;
                case "RECURRENCE-ID": RecurrenceID = line.ToDateTimeZone(); break;
                case "X-RESOURCE-ID": ResourceID = line.Value.Trim(); break;
                case "ATTENDEE": AttendeeList.Add(ReadAttendee(line)); break;
                case "SEQUENCE": int.TryParse(line.Value.Trim(), out Sequence); break;
                case "PRIORITY": int.TryParse(line.Value.Trim(), out Priority); break;
                case "X-MICROSOFT-CDO-ALLDAYEVENT": XMicrosoftCdoAllDayEvent = line.Value.Trim().Equals("TRUE", StringComparison.OrdinalIgnoreCase); break;
                case "EXDATE":
                    List<DateTimeZone> dates = new List<DateTimeZone>(ExcludedDates);
                    foreach (string value in line.Value.Split(','))
                    {
                        ContentLine one = new ContentLine { Name = line.Name, Parameters = line.Parameters, Value = value };
                        if (one.ToDateTimeZone().IsSet)
                            dates.Add(one.ToDateTimeZone());
                    }
                    ExcludedDates = dates.ToArray();
                    break;
                case "STATUS":
                    Status = Todo.StatusNames.FirstOrDefault(p => p.Value.Equals(line.Value.Trim(), StringComparison.OrdinalIgnoreCase)).Key;
                    break;
                case "TRANSP":
                    Transparent = line.Value.Trim().Equals("TRANSPARENT", StringComparison.OrdinalIgnoreCase) ? Transparencies.Transparent : Transparencies.Opaque;
                    break;
                case "X-MICROSOFT-CDO-BUSYSTATUS":
                    int busy = Array.IndexOf(BusyNames, line.Value.Trim().ToUpperInvariant());
                    if (busy >= 0)
                        Busy = (BusyStatus)busy;
                    break;
                default: base.Read(line); break;
            }
        }

        protected override void WriteProperties(StringBuilder sb)
        {
            WriteDate(sb, "DTEND", DateEnd);
            WriteDate(sb, "RECURRENCE-ID", RecurrenceID);
            if (!string.IsNullOrEmpty(ResourceID))
                ContentLine.Write(sb, "X-RESOURCE-ID:" + ResourceID);
            ContentLine.Write(sb, "TRANSP:" + Transparent.ToString().ToUpperInvariant());
            ContentLine.Write(sb, "X-MICROSOFT-CDO-BUSYSTATUS:" + BusyNames[(int)Busy]);
            if (XMicrosoftCdoAllDayEvent)
                ContentLine.Write(sb, "X-MICROSOFT-CDO-ALLDAYEVENT:TRUE");
            ContentLine.Write(sb, "SEQUENCE:" + Sequence.ToString(CultureInfo.InvariantCulture));
            if (Priority != 0)
                ContentLine.Write(sb, "PRIORITY:" + Priority.ToString(CultureInfo.InvariantCulture));
            string status;
            if (Todo.StatusNames.TryGetValue(Status, out status))
                ContentLine.Write(sb, "STATUS:" + status);
            foreach (DateTimeZone excluded in ExcludedDates)
                WriteDate(sb, "EXDATE", excluded);
            foreach (Attendee attendee in AttendeeList)
                WriteAttendee(sb, "ATTENDEE", attendee);
        }
    }
}
