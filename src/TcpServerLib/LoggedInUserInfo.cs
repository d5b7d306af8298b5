using System;

namespace TcpServerLib
{
    /// <summary>
    /// Holds login information for POP and IMAP users.  Used
    /// for tracking statistics on all connected clients.
    /// </summary>
    public class LoggedInUserInfo
	{
		/// <summary>
		/// Login email address as a string.
		/// </summary>
        public string emailAddress = "";
		/// <summary>
		/// The date and time of the login as a DateTime object
		/// </summary>
        public DateTime sessionStartDate = DateTime.Now;
		/// <summary>
		/// The IP address of the client as a string.
		/// </summary>
        public string ipAddress = "";
        /// <summary>
        /// The session id of the current session as a string.
        /// </summary>
        public string sessionId = "";
		
		/// <summary>
		/// Constructor for the class taking three strings that
		/// may be accessed as public variables of this class.
		/// </summary>
		/// <param name="emailAddress">Login email address of user - string</param>
		/// <param name="ipAddress">IP address of user - string</param>
        /// <param name="sessionId">Session id of User - string</param>
        public LoggedInUserInfo(string emailAddress, string ipAddress, string sessionId)
		{
			this.emailAddress = emailAddress;
			this.ipAddress = ipAddress;
		    this.sessionId = sessionId;
		}

        /// <summary>
        /// Gets the current user session duration.
        /// </summary>
        public TimeSpan Duration
        {
            get { return DateTime.Now - sessionStartDate; }
        }
	}
}
