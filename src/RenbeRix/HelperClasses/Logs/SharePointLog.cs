using System;
using System.IO;
using EvbeDex.Common.Logging;

namespace RenbeRix.HelperClasses.Logs
{
	/// <summary>
	/// The web interface's SharePoint list sync log: lines go to the day's "SharePoint Log" file
	/// under App_Data/Logs. The server's level (LogSettings.sharePointLogLevel, handed on by
	/// ChangeLogLevel) decides what is kept: errors only at "Exception", all but Debug and Verbose
	/// lines at "Normal", all at "Detailed" and below.
	/// </summary>
	public class SharePointLog
	{
		private static readonly SharePointLog instance = new SharePointLog();
		private static readonly object lockObj = new object();
		private int logLevel = (int)ZallaLio.Config.Logging.LogLevels.Exception;

		public static SharePointLog Instance
		{
			get { return instance; }
		}

		public void ChangeLogLevel(int level)
		{
			logLevel = level;
		}

		public void Log(string text)
		{
			Log(text, LogLevels.Information);
		}

		public void Log(string text, LogLevels level)
		{
			bool isError = level == LogLevels.Error || level == LogLevels.Critical;
			bool isDebug = level == LogLevels.Debug || level == LogLevels.Verbose;
			if (logLevel >= (int)ZallaLio.Config.Logging.LogLevels.Exception && !isError && level != LogLevels.AllFull)
				return;
			if (logLevel > (int)ZallaLio.Config.Logging.LogLevels.Detailed && isDebug)
				return;
			try
			{
				lock (lockObj)
				{
					Directory.CreateDirectory(Utility.appDataLogPath);
					string path = string.Format("{0}SharePoint Log {1:yyyy.MM.dd}.txt", Utility.appDataLogPath, DateTime.Now);
					File.AppendAllText(path, string.Format("{0:HH:mm:ss} [{1}] {2}\r\n", DateTime.Now, level, text));
				}
			}
			catch
			{ }
		}
	}
}
