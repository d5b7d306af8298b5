using System;
using System.Collections.Generic;
using System.Text;

namespace EvbeDex.Standards.Calendaring
{
    /// <summary>
    /// An iCalendar object (RFC 5545): its method, events and tasks with their alarms.
    /// Other components (time zones, journals) are passed over when reading; time zones in
    /// TimeZoneList are written.
    /// </summary>
    [Serializable]
    public class VCalendar
    {
        public MethodTypes Method = MethodTypes.NONE;
        public List<Event> EventList = new List<Event>();
        public List<Todo> TodoList = new List<Todo>();
        public List<VTimeZone> TimeZoneList = new List<VTimeZone>();

        public static VCalendar Parse(string text)
        {
            VCalendar calendar = new VCalendar();
            CalendarComponent current = null;
            Alarm alarm = null;
            int skipDepth = 0;

            foreach (ContentLine line in ContentLine.ReadAll(text ?? ""))
            {
                string value = line.Value.Trim().ToUpperInvariant();
                if (skipDepth > 0)
                {
                    if (line.Name == "BEGIN") skipDepth++;
                    else if (line.Name == "END") skipDepth--;
                    continue;
                }
                if (line.Name == "BEGIN")
                {
                    if (value == "VCALENDAR")
                        continue;
                    if (current == null && value == "VEVENT")
                        calendar.EventList.Add((Event)(current = new Event()));
                    else if (current == null && value == "VTODO")
                        calendar.TodoList.Add((Todo)(current = new Todo()));
                    else if (current != null && alarm == null && value == "VALARM")
                        current.AlarmList.Add(alarm = new Alarm());
                    else
                        skipDepth = 1;
                }
                else if (line.Name == "END")
                {
                    if (value == "VALARM")
                        alarm = null;
                    else if (value == "VEVENT" || value == "VTODO")
                        current = null;
                }
                else if (alarm != null)
                    CalendarComponent.ReadAlarm(alarm, line);
                else if (current != null)
                    current.Read(line);
                else if (line.Name == "METHOD")
                {
                    MethodTypes method;
                    calendar.Method = Enum.TryParse(value, true, out method) ? method : MethodTypes.NONE;
                }
            }
            return calendar;
        }

        /// <summary>
        /// A date of this calendar in the user's local time: a UTC value moved by the user's
        /// bias, a local or zoned value as written.
        /// </summary>
        public DateTime Adjust(DateTimeZone date, TimeSpan bias)
        {
            return date.ToLocal(bias);
        }

        /// <summary>
        /// Adds the other calendar's time zones that this one lacks (matched by TZID), so the events copied
        /// from it keep the zones their dates name.
        /// </summary>
        public void CopyTimeZoneDataIfMissing(VCalendar other)
        {
            foreach (VTimeZone timeZone in other.TimeZoneList)
                if (!TimeZoneList.Exists(t => string.Equals(t.TZID, timeZone.TZID, StringComparison.OrdinalIgnoreCase)))
                    TimeZoneList.Add(timeZone);
        }

        /// <summary>
        /// The calendar's first event, or null when it has none.
        /// </summary>
        public Event GetMainEvent()
        {
            return EventList.Count > 0 ? EventList[0] : null;
        }

        /// <summary>
        /// The separately edited occurrences of the series: the other events with its UID and a RECURRENCE-ID.
        /// </summary>
        public List<Event> GetSubEvents(Event main)
        {
            return EventList.FindAll(e => e != main && e.UID == main.UID && e.RecurrenceID != null);
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            ContentLine.Write(sb, "BEGIN:VCALENDAR");
            ContentLine.Write(sb, "VERSION:2.0");
            ContentLine.Write(sb, "PRODID:-//EvbeDex//ZallaLio//EN");
            if (Method != MethodTypes.NONE)
                ContentLine.Write(sb, "METHOD:" + Method);
            foreach (VTimeZone timeZone in TimeZoneList)
                timeZone.Write(sb);
            foreach (Event ev in EventList)
                ev.Write(sb);
            foreach (Todo todo in TodoList)
                todo.Write(sb);
            ContentLine.Write(sb, "END:VCALENDAR");
            return sb.ToString();
        }
    }
}
