using ZallaLio.RemoteInterface.DataClasses;
using EvbeDex.ZallaLio.Remoting;

namespace RenbeRix.HelperClasses
{
    public static partial class RemoteWrapper
    {
        /// <summary>
        /// The server's live counters (threads per protocol, spool, memory); from the Servers
        /// object, as the other server-wide calls.
        /// </summary>
        public static CurrentStatistics GetCurrentStatistics(UserData usr)
        {
            return SessionCall(usr, sessionStr => RemoteServers.GetCurrentStatistics(sessionStr));
        }

        public static SystemAdminQuickStats GetSystemAdminQuickStats(UserData usr)
        {
            return SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.GetSystemAdminQuickStats(sessionStr));
        }

        /// <summary>
        /// The user, or null when there is no such user (the service answers UserData.Empty,
        /// "Empty@Empty", for an unknown address).
        /// </summary>
        public static UserData GetUserNoEx(UserData usr, string email)
        {
            UserData user = GetUser(usr, email);
            if (user == null || user.EmailAddress == UserData.Empty.EmailAddress)
                return null;
            return user;
        }

        /// <summary>
        /// Takes a restored user back into its domain; the error, or "" when done.
        /// </summary>
        public static string AttachUser(UserData usr, string email)
        {
            return SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.AttachUser(sessionStr, email));
        }
    }
}
