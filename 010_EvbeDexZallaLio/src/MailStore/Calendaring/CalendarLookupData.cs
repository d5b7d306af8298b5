using System;

namespace EvbeDex.ZallaLio.MailStore.Calendaring
{
    /// <summary>
    /// Defines calendar lookup data for a single calendar
    /// </summary>
    [Serializable]
    public class CalendarLookupData
    {
        /// <summary>
        /// The guid of the lookup data
        /// </summary>
        public string guid = "";

        /// <summary>
        /// The userName of the authenticating user
        /// </summary>
        public string userName = "";

        /// <summary>
        /// The password of the authenticating user
        /// </summary>
        public string password = "";

        /// <summary>
        /// The name of the calendar
        /// </summary>
        public string calendarName = "";

        /// <summary>
        /// The owner of the calendar being shared
        /// </summary>
        public string shareOwner = "";

        /// <summary>
        /// The type of calendar
        /// </summary>
        public string type = "";

        /// <summary>
        /// The last accessed time
        /// </summary>
        public DateTime lastAccessed = DateTime.MinValue;
    }
}
