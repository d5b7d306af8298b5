using System;
using EvbeDex.Common;

namespace ZallaLio.RemoteInterface.DataClasses
{
	/// <summary>
	/// Container that holds information about a user that is currently logged into ZallaLio
	/// </summary>
	[Serializable()]
	public class LoggedInUserInfo
	{
		/// <summary>
		/// Constructor for a new LoggedInUserInfo
		/// </summary>
		/// <param name="sessionId">The ID of the users session</param>
		/// <param name="emailAddress">The users email address</param>
        /// <param name="ipAddress">The IP the user is logged in from</param>
        /// <param name="loginDate">When the user logged in</param>
		public LoggedInUserInfo(string sessionId, string emailAddress, string ipAddress, DateTime loginDate)
		{
			// Every field is set from the arguments, so the DateTime.Now default of loginDate only
			// matters for deserialized or reflected instances.
			this.sessionId = sessionId;
			this.emailAddress = emailAddress;
			this.loginDate = loginDate;
			this.ipAddress = ipAddress;
		}

		#region Members, Accessors

		/// <summary>
		/// The e-mail address of the user
		/// </summary>
		public string emailAddress = "";
		/// <summary>
		/// When the user logged in
		/// </summary>
		public DateTime loginDate = DateTime.Now;
		/// <summary>
		/// The IP the user logged in from
		/// </summary>
		public string ipAddress = "";
		/// <summary>
		/// ID of the users current session
		/// </summary>
		public string sessionId = "";
		/// <summary>
		/// The duration the user has been logged in, to now.
		/// </summary>
		public TimeSpan Duration
		{
			// Worked out on every read from local time. For example, a login at 09:00 read at
			// 09:30 gives 30 minutes. The receiving side's clock is used, so clocks on different
			// machines can skew the result.
			get { return DateTime.Now - loginDate; }
		}
		#endregion

		public string EmailAddress { get { return emailAddress; } set { emailAddress = value; } }
		public string IPAddress { get { return ipAddress; } set { ipAddress = value; } }
		public DateTime LoginDate { get { return loginDate; } set { loginDate = value; } }
		public string SessionId { get { return sessionId; } set { sessionId = value; } }
	}
}
