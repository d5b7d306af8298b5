using System;

namespace ZallaLio.RemoteInterface.DataClasses
{
    /// <summary>
    /// Summary description for CalendarLookupData.
    /// </summary>
    [Serializable]
    public class CalendarLookupData
    {
        // All calendar lookups
        public string guid = "";

        public string userName = "";
        public string password = "";
        public string calendarName = "";
        public string shareOwner = "";

        // MailAccount, PublishedCalendar, SharedCalendar
        public string type = "";

        /// <summary>
        /// DateTime.MinValue stands for never accessed until a lookup sets a real time.
        /// </summary>
        public DateTime lastAccessed = DateTime.MinValue;

        // Constructor
        public CalendarLookupData()
        {
        }
    }// end Class CalendarLookupData
}
