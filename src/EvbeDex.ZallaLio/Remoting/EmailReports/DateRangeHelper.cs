using EvbeDex.ZallaLio.MailStore;

namespace EvbeDex.ZallaLio.Remoting.EmailReports
{
    /// <summary>
    /// Date helpers for the report queries.
    /// </summary>
    public static class DateRangeHelper
    {
        /// <summary>
        /// The time zone index in the user's settings; -1 (the server's zone) for an address that
        /// is no user, such as the empty address of a system report.
        /// </summary>
        public static int GetUsersTimeZoneIndex(string userAddress)
        {
            User user;
            if (Mailman.Get().GetUser(userAddress, out user))
                return user.Settings.timeZoneIndex;
            return -1;
        }
    }
}
