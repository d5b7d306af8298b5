using System;
using ZallaLio.Config.Calendaring;

namespace EvbeDex.ZallaLio.Remoting
{
    /// <summary>
    /// The members only the older web generation calls (EvbeDex.ZallaLio.Remoting.RemoteWrapper).
    /// </summary>
    public partial class Mail
    {
        #region Calendar lookup

        /// <summary>
        /// The service's whole table of calendar lookups (the guids of published calendars), like
        /// GetCalendarLookupData it needs no session.
        /// </summary>
        public CalendarLookup GetCalendarLookup()
        {
            return mailman.CalendarLookup;
        }

        /// <summary>
        /// Replaces the service's table with the given one's lookups and saves it.
        /// </summary>
        public void UpdateCalendarLookup(CalendarLookup lookup)
        {
            foreach (CalendarLookupData cld in mailman.CalendarLookup.CalendarLookupDataList)
                mailman.CalendarLookup.Delete(cld.guid);
            foreach (CalendarLookupData cld in lookup.CalendarLookupDataList)
                mailman.CalendarLookup.Add(cld);
            mailman.CalendarLookup.Save();
        }

        #endregion
    }
}
