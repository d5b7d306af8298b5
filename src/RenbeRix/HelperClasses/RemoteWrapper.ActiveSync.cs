using EvbeDex.ZallaLio.Remoting;
using ZallaLio.RemoteInterface.DataClasses;

namespace RenbeRix.HelperClasses
{
    /// <summary>
    /// The server ids of a user's address book, calendar and task list for ActiveSync's folder list:
    /// the ids the user's folder id table gives their folder paths ("contacts*", "calendar*",
    /// "tasks*", a named calendar or task list after a '|'), the same ids EWS gives these folders.
    /// </summary>
    public static partial class RemoteWrapper
    {
        public static string GetAddressBookID(UserData usr, string emailAddress)
        {
            return SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.GetFolderID(sessionStr, emailAddress, "contacts*"));
        }

        public static string GetCalendarID(UserData usr, string domainName, string userName, string calendarName)
        {
            string path = calendarName.HasValue() ? "calendar*|" + calendarName : "calendar*";
            return SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.GetFolderID(sessionStr, userName + "@" + domainName, path));
        }

        public static string GetTaskListID(UserData usr, string domainName, string userName, string taskListName)
        {
            string path = taskListName.HasValue() ? "tasks*|" + taskListName : "tasks*";
            return SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.GetFolderID(sessionStr, userName + "@" + domainName, path));
        }
    }
}
