using System;
using System.Collections.Generic;

namespace EvbeDex.Standards.Calendaring
{
    /// <summary>
    /// A VALARM: what to do (ACTION: DISPLAY, EMAIL...) and when (TRIGGER).
    /// </summary>
    [Serializable]
    public class Alarm
    {
        /// <summary>
        /// When an alarm fires: at a fixed UTC time, or at an offset from the start (or end).
        /// </summary>
        [Serializable]
        public class AlarmTrigger
        {
            public DateTime? Absolute;
            public TimeSpan Relative;
            public bool RelatedToEnd;

            /// <summary>
            /// Whether the trigger is a fixed time rather than an offset from the event.
            /// </summary>
            public bool UseAbsolute
            {
                get { return Absolute.HasValue; }
            }

            public AlarmTrigger(DateTime absoluteUtc)
            {
                Absolute = absoluteUtc;
            }

            public AlarmTrigger(TimeSpan offset, bool relatedToEnd)
            {
                Relative = offset;
                RelatedToEnd = relatedToEnd;
            }
        }

        public string Action;
        public string Description = "";
        public string Summary = "";
        public AlarmTrigger Trigger;
        public List<Attendee> AttendeeList = new List<Attendee>();
    }
}
