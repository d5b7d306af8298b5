/*
 * Holds one signed-in user's email address, IP address and impersonation flag, stamping the
 * session start with the server's local clock when constructed; Duration measures elapsed time
 * from that stamp.
 */
using System;
using System.Web;

namespace RenbeRix.HelperClasses
{
    public class LoggedInUserInfo
    {
        public string emailAddress = "";
        public string ipAddress = "";
        public DateTime sessionStartDate = DateTime.Now;
        public bool isImpersonating = false;

        public LoggedInUserInfo(string emailAddress, string ipAddress, bool isImpersonating)
        {
            this.ipAddress = ipAddress;
            this.emailAddress = emailAddress;
            this.isImpersonating = isImpersonating;
            this.sessionStartDate = DateTime.Now;
        }

        /// <summary>
        /// Get the connection duration
        /// </summary>
        public TimeSpan Duration
        {
            get
            {
                // Both ends use DateTime.Now, so an object built five minutes ago returns about
                // 00:05:00.
                return (DateTime.Now - this.sessionStartDate);
            }
        }
    }
}
