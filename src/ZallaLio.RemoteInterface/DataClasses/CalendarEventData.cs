/*
 * Holds one event's raw calendar text under its UID; writing Data flags the event as Changed, and
 * GetVCalendar parses that text anew on every call.
 */
using System;
using EvbeDex.Standards.Calendaring;

namespace ZallaLio.RemoteInterface.DataClasses
{
    /// <summary>
    /// Summary description for CalendarEventData.
    /// </summary>
    [Serializable]
    public class CalendarEventData
    {
        public string UID;
        private string _data;
        public string Data
        {
            get { return _data; }
            set
            {
                _data = value;
                Changed = true;
            }
        }
        public string Accepted;

        public DateTime NextEvent;
        /// <summary>
        /// Starts true, so a new event reads as changed before any Data is set.
        /// </summary>
        public bool Changed = true;

        public CalendarEventData()
        {
        }

        public VCalendar GetVCalendar()
        {
            return VCalendar.Parse(Data);
        }

    }
}
