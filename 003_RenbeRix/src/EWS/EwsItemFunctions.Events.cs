using System.Collections;
using ZallaLio.Config.Calendaring;

namespace RenbeRix.EWS
{
    public partial class EwsItemFunctions
    {
        /// <summary>
        /// The calendar's event whose UID is uid, or null. CalendarData.Events is a list of
        /// CalendarEventData, so EWS finds an event by its UID.
        /// </summary>
        private static CalendarEventData FindCalendarEvent(CalendarData calendar, string uid)
        {
            foreach (CalendarEventData ev in calendar.Events)
            {
                if (ev.UID == uid)
                    return ev;
            }
            return null;
        }

        /// <summary>
        /// Takes out every event of the list whose UID is uid.
        /// </summary>
        private static void RemoveCalendarEvent(ArrayList events, string uid)
        {
            for (int i = events.Count - 1; i >= 0; i--)
            {
                if (((CalendarEventData)events[i]).UID == uid)
                    events.RemoveAt(i);
            }
        }

        /// <summary>
        /// Puts ev in the calendar in place of any event with its UID, so one UID is kept once.
        /// </summary>
        private static void SetCalendarEvent(CalendarData calendar, CalendarEventData ev)
        {
            RemoveCalendarEvent(calendar.Events, ev.UID);
            calendar.Events.Add(ev);
        }
    }
}
