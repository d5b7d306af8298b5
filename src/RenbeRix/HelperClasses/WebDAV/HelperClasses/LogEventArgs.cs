/*
 * Event data for one log entry. Logging passes level 10 for detailed entries and level 1000, with
 * an empty email, for exceptions.
 */
using System;

namespace RenbeRix.HelperClasses.WebDAV.HelperClasses
{
	public class LogEventArgs : EventArgs
	{
		public string EmailAddress;
		public int LogLevel;
		public string SessionId;
		public string Text;

		public LogEventArgs(string text, string emailAddress, int logLevel, string sessionId)
		{
			Text = text;
			EmailAddress = emailAddress;
			LogLevel = logLevel;
			SessionId = sessionId;
		}
	}
}
