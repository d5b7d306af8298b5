using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace EvbeDex.Standards.Calendaring
{
    /// <summary>
    /// A task (VTODO).
    /// </summary>
    [Serializable]
    public class Todo : CalendarComponent
    {
        internal static readonly Dictionary<EventStatus, string> StatusNames = new Dictionary<EventStatus, string>
        {
            { EventStatus.NotStarted, "NEEDS-ACTION" },
            { EventStatus.InProgress, "IN-PROCESS" },
            { EventStatus.Completed, "COMPLETED" },
            { EventStatus.Cancelled, "CANCELLED" },
            { EventStatus.Waiting, "X-WAITING" },
            { EventStatus.Deferred, "X-DEFERRED" },
            { EventStatus.Tentative, "TENTATIVE" },
            { EventStatus.Confirmed, "CONFIRMED" }
        };

        public DateTimeZone Due = new DateTimeZone(DateTime.MinValue, "LOCAL");
        public int PercentComplete;
        public int Priority;
        public EventStatus Status = EventStatus.None;
        public DateTimeZone Completed = new DateTimeZone(DateTime.MinValue, "UTC");
        public string URL = "";

        public bool ContainsDueDate
        {
            get { return Due.IsSet; }
        }

        public void SetDue(DateTimeZone value, bool hasTime)
        {
            Due = Copy(value, hasTime);
        }

        protected override string ComponentName
        {
            get { return "VTODO"; }
        }

        protected override DateTimeZone EndForAlarms
        {
            get { return Due; }
        }

        /// <summary>
        /// Whether Description is HTML (the web editor's and an EWS client's HTML body); kept as X-HTMLBODY:TRUE.
        /// </summary>
        public bool HtmlBody;

        internal override void Read(ContentLine line)
        {
            switch (line.Name)
            {
                case "DUE": Due = line.ToDateTimeZone(); break;
                case "X-HTMLBODY": HtmlBody = line.Value.Trim().Equals("TRUE", StringComparison.OrdinalIgnoreCase); break;
                case "COMPLETED": Completed = line.ToDateTimeZone(); break;
                case "URL": URL = line.Value.Trim(); break;
                case "PERCENT-COMPLETE": int.TryParse(line.Value.Trim(), out PercentComplete); break;
                case "PRIORITY": int.TryParse(line.Value.Trim(), out Priority); break;
                case "STATUS":
                    Status = EventStatus.None;
                    foreach (KeyValuePair<EventStatus, string> pair in StatusNames)
                    {
                        if (pair.Value.Equals(line.Value.Trim(), StringComparison.OrdinalIgnoreCase))
                            Status = pair.Key;
                    }
                    break;
                default: base.Read(line); break;
            }
        }

        protected override void WriteProperties(StringBuilder sb)
        {
            WriteDate(sb, "DUE", Due);
            WriteDate(sb, "COMPLETED", Completed);
            if (URL.Length > 0)
                ContentLine.Write(sb, "URL:" + URL);
            if (HtmlBody)
                ContentLine.Write(sb, "X-HTMLBODY:TRUE");
            ContentLine.Write(sb, "PERCENT-COMPLETE:" + PercentComplete.ToString(CultureInfo.InvariantCulture));
            ContentLine.Write(sb, "PRIORITY:" + Priority.ToString(CultureInfo.InvariantCulture));
            string status;
            if (StatusNames.TryGetValue(Status, out status))
                ContentLine.Write(sb, "STATUS:" + status);
        }
    }
}
