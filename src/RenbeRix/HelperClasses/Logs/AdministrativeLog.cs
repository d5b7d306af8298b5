using System;
using System.IO;
using System.Web;
using EvbeDex.Common.Logging;

namespace RenbeRix.HelperClasses.Logs
{
	/// <summary>
	/// The web interface's record of administrative changes (settings edited, users, groups, rules
	/// added or deleted). Lines go to the day's "Administrative Log" file under App_Data\Logs, the
	/// file Utility.AddGeneralWebMailLog writes, under the same lock. The server's administrative
	/// log level (LogSettings.webMailLogLevel: Exception = none, Normal, Detailed) decides what is
	/// kept: nothing at "Exception", everything but Verbose lines at "Normal", all at "Detailed".
	/// </summary>
	public class AdministrativeLog
	{
		private static readonly AdministrativeLog instance = new AdministrativeLog();

		public static AdministrativeLog Instance
		{
			get { return instance; }
		}

		public void Log(string text)
		{
			Log(text, LogLevels.Information);
		}

		public void Log(string text, LogLevels level)
		{
			try
			{
				int serverLevel = Utility.LogLevel;
				if (serverLevel > (int)ZallaLio.Config.Logging.LogLevels.Normal)
					return;
				if (level == LogLevels.Verbose && serverLevel > (int)ZallaLio.Config.Logging.LogLevels.Detailed)
					return;

				string ipAddress = "";
				string sessionID = "";
				HttpContext context = HttpContext.Current;
				if (context != null)
				{
					ipAddress = context.Request.UserHostAddress;
					if (context.Session != null && context.Session.SessionID.Length >= 6)
						sessionID = context.Session.SessionID.Substring(0, 6);
				}
				string line = string.Format("{0} [{1}][{2}] [{3}] {4}\r\n", DateTime.Now.ToString("HH:mm:ss tt"), ipAddress, sessionID, level, text);

				lock (Utility.WebMailLogLockObject)
				{
					Directory.CreateDirectory(Utility.appDataLogPath);
					string path = string.Format("{0}Administrative Log {1:yyyy.MM.dd}.txt", Utility.appDataLogPath, DateTime.Now);
					File.AppendAllText(path, line);
				}
			}
			catch
			{ }
		}
	}
}
