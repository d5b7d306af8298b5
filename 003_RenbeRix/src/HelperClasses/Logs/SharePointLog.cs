using System;
using System.IO;
using EvbeDex.Common.Logging;

namespace RenbeRix.HelperClasses.Logs
{
	/// <summary>
	/// The log of the SharePoint list sync: lines go to the day's "SharePoint Log" file under
	/// App_Data\Logs while the level set by ChangeLogLevel (LogSettings.sharePointLogLevel:
	/// Exception = none, Normal, Detailed) keeps them, as AdministrativeLog does.
	/// </summary>
	public class SharePointLog
	{
		private static readonly SharePointLog instance = new SharePointLog();
		private int logLevel = (int)ZallaLio.Config.Logging.LogLevels.Exception;

		public static SharePointLog Instance
		{
			get { return instance; }
		}

		public void ChangeLogLevel(int level)
		{
			logLevel = level;
		}

		public void Log(string text, LogLevels level)
		{
			if (logLevel > (int)ZallaLio.Config.Logging.LogLevels.Normal)
				return;
			if (level == LogLevels.Verbose && logLevel > (int)ZallaLio.Config.Logging.LogLevels.Detailed)
				return;
			lock (Utility.WebMailLogLockObject)
			{
				Directory.CreateDirectory(Utility.appDataLogPath);
				File.AppendAllText(string.Format("{0}SharePoint Log {1:yyyy.MM.dd}.txt", Utility.appDataLogPath, DateTime.Now),
					string.Format("{0} [{1}] {2}\r\n", DateTime.Now.ToString("HH:mm:ss tt"), level, text));
			}
		}
	}
}
