/*
 * Stores a list of imported users and a user count in the current ASP.NET session, and records a
 * logged-in user's details along with when their session began. Both session properties go through
 * HttpContext.Current.Session, so they only work during a request that has session state.
 */
using System;
using ZallaLio.RemoteInterface.DataClasses;
using System.Web;

namespace RenbeRix.HelperClasses.Users
{
    [Serializable()]
    public static class UserSessionData
    {
        public static UserData[] UploadedUsers
        {
            get
            {
                // A missing entry reads as an empty array, so callers never get null; after
                // ResetSession the next read is also empty.
                return (UserData[])(HttpContext.Current.Session["--ImportUsers_UploadedUsers--"] ?? new UserData[0]);
            }
            set
            {
                HttpContext.Current.Session["--ImportUsers_UploadedUsers--"] = value;
            }
        }
        public static int UserCount
        {
            get
            {
                // This uses its own session key, so it is separate from the array length and reads
                // as 0 when unset.
                return (int)(HttpContext.Current.Session["--ImportUsers_UploadedUsersCout--"] ?? 0);
            }
            set
            {
                HttpContext.Current.Session["--ImportUsers_UploadedUsersCout--"] = value;
            }
        }

        public static void ResetSession()
        {
            UploadedUsers = null;
        }
    }
    public class LoggedInUserInfo
    {
        public LoggedInUserInfo(string emailAddress, string ipAddress, bool isImpersonating)
        {
            this.ipAddress = ipAddress;
            this.emailAddress = emailAddress;
            this.isImpersonating = isImpersonating;
            this.sessionStartDate = DateTime.Now;
        }
        public bool isImpersonating = false;
        public string emailAddress = "";
        public string ipAddress = "";
        public DateTime sessionStartDate = DateTime.Now;

        /// <summary>
        /// This is measured on the local clock from construction; for example, created at 10:00 and
        /// read at 10:25 gives 25 minutes.
        /// </summary>
        public TimeSpan Duration { get { return DateTime.Now - sessionStartDate; } }
    }
}
