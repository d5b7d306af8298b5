using System;
using System.Text;

namespace EvbeDex.Standards.Calendaring
{
    /// <summary>
    /// A calendar event (VEVENT).
    /// </summary>
    [Serializable]
    public class Event : CalendarComponent
    {
        public DateTimeZone DateEnd = new DateTimeZone(DateTime.MinValue, "LOCAL");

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
            if (line.Name == "DTEND")
                DateEnd = line.ToDateTimeZone();
            else
                base.Read(line);
        }

        protected override void WriteProperties(StringBuilder sb)
        {
            WriteDate(sb, "DTEND", DateEnd);
        }
    }
}
