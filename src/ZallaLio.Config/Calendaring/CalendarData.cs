using System;
using System.Collections;
using EvbeDex.Standards.Calendaring;
using ZallaLio.Config.Calendaring;
using ZallaLio.RemoteInterface;

namespace ZallaLio.Config.Calendaring
{
    /// <summary>
    /// Container for a serialized calendar
    /// </summary>
    [Serializable]
    public class CalendarData : IRename, IShare, IDelete
    {
        /// <summary>
        /// Each read builds a new list but reuses cached VCalendar objects from parsedHT, so
        /// callers share those instances.
        /// </summary>
        public ArrayList ParsedEvents
        {
            get
            {
                ArrayList arr = new ArrayList();
                VCalendar cal;
                foreach (CalendarEventData ced in Events)
                {
                    // A missing key reads as null from a Hashtable, so an event is parsed on first
                    // read and again whenever its Data was changed. A null UID makes the Hashtable
                    // indexer throw.
                    if (ced.Changed || parsedHT[ced.UID] == null)
                    {
                        cal = VCalendar.Parse(ced.Data);
                        arr.Add(cal);
                        parsedHT[ced.UID] = cal;
                        // The flag is cleared after caching so later reads take the cached parse
                        // until Data is set again.
                        ced.Changed = false;
                    }
                    else
                    {
                        arr.Add(parsedHT[ced.UID]);
                    }
                }
                return arr;
            }
        }

        private bool parsed = false;
        public bool Parsed
        {
            get { return parsed; }
        }

        public string Name = "";
        /// <summary>The calendar's ID (its name in the user's store) as the web gave it.</summary>
        public string UniqueID = "";
        /// <summary>
        /// The path of the calendar in the owner's mailbox; the service does not send it, so it stays empty.
        /// </summary>
        public string MailboxCalendarPath = "";
        public DateTime LastReminderCheck = DateTime.MinValue;

        public ArrayList Events = new ArrayList();
        public Hashtable ActiveReminders = new Hashtable();

        /// <summary>
        /// The first event (CalendarEventData) whose UID is uid, or null.
        /// </summary>
        public CalendarEventData FindEvent(string uid)
        {
            foreach (CalendarEventData ev in Events)
            {
                if (ev.UID == uid)
                    return ev;
            }
            return null;
        }

        /// <summary>
        /// Takes out every event whose UID is uid.
        /// </summary>
        public void RemoveEvents(string uid)
        {
            for (int i = Events.Count - 1; i >= 0; i--)
            {
                if (((CalendarEventData)Events[i]).UID == uid)
                    Events.RemoveAt(i);
            }
        }

        /// <summary>
        /// Puts ev in place of every event with its UID, so one UID is kept once.
        /// </summary>
        public void SetEvent(CalendarEventData ev)
        {
            RemoveEvents(ev.UID);
            Events.Add(ev);
        }

        /// <summary>
        /// The invitations the user declined, by event UID. The service's calendar store keeps no
        /// such list, so it holds what the web side adds to this copy only.
        /// </summary>
        public System.Collections.Generic.Dictionary<string, DeclinedEvent> DeclinedEvents = new System.Collections.Generic.Dictionary<string, DeclinedEvent>();

        public Hashtable parsedHT = new Hashtable();

        /// <summary>
        /// When this copy was made (by the service, as it read the calendar); a web cache holding
        /// it compares it with the calendar's last change.
        /// </summary>
        public DateTime CacheTimeUtc = DateTime.UtcNow;

        private bool m_RenamingEnabled = true;
        private bool m_SharingEnabled = true;
        private bool m_DeletingEnabled = true;

        public CalendarData()
        {
        }

        public bool RenamingEnabled
        {
            get { return m_RenamingEnabled; }
        }
        
        public bool SharingEnabled
        {
            get { return m_SharingEnabled; }
        }

        public bool DeletingEnabled
        {
            get { return m_DeletingEnabled; }
        }

        /// <summary>
        /// This only sets the flag; parsing itself happens lazily in ParsedEvents.
        /// </summary>
        public void ParseAllEvents()
        {
            parsed = true;
        }

    	public Hashtable ParsedHt { get { return parsedHT; } set { parsedHT = value; } }
    }//end class CalendarData
}
