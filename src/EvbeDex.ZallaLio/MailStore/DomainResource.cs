using System.IO;
using EvbeDex.ZallaLio.MailStore.Calendaring;

namespace EvbeDex.ZallaLio.MailStore
{
    /// <summary>
    /// A resource of a domain (room or equipment). Its calendar, which also holds who it is
    /// shared with, is the file resource_ID_calendarData.xml in the domain's folder.
    /// </summary>
    public class DomainResource
    {
        public string ID;
        public string Name;
        public string Type;
        public bool IsRoom;

        public CalendarData GetCalendar(string domainDirectory)
        {
            CalendarData calendar = new CalendarData();
            calendar.MailboxCalendarPath = Path.Combine(domainDirectory, "resource_" + ID);
            calendar.Name = Name;
            calendar.Load();
            return calendar;
        }

        /// <summary>
        /// Deletes the calendar file and its backup.
        /// </summary>
        public void DeleteCalendar(string domainDirectory)
        {
            string prefix = Path.Combine(domainDirectory, "resource_" + ID);
            File.Delete(prefix + "_calendarData.xml");
            File.Delete(prefix + "_calendarData_bak.xml");
        }
    }
}
