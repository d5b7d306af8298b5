using System;
using System.IO;
using System.Text;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// A text log file. Lines at or above the log's level are kept in memory and appended to the
	/// file by Flush, which the service calls every few seconds.
	/// </summary>
	public class Log
	{
		private readonly string filePath;
		public int logLevel;
		private readonly StringBuilder pending = new StringBuilder();
		private readonly object logLockObj = new object();

		/// <param name="filePath">The log file</param>
		/// <param name="logLevel">The lowest LogLevels value written; -1000 writes everything</param>
		public Log(string filePath, int logLevel)
		{
			this.filePath = filePath;
			this.logLevel = logLevel;
		}

		/// <summary>
		/// Adds a line at the Normal level.
		/// </summary>
		public void Add(string text)
		{
			Add(text, global::ZallaLio.Config.Logging.LogLevels.Normal);
		}

		/// <summary>
		/// Adds a line if level is at or above the log's level.
		/// </summary>
		public void Add(string text, global::ZallaLio.Config.Logging.LogLevels level)
		{
			if ((int)level < logLevel)
				return;

			lock (logLockObj)
				pending.AppendFormat("{0:HH:mm:ss.fff} {1}\r\n", DateTime.Now, text);
		}

		/// <summary>
		/// Appends the pending lines to the file.
		/// </summary>
		public void Flush()
		{
			string text;
			lock (logLockObj)
			{
				if (pending.Length == 0)
					return;
				text = pending.ToString();
				pending.Length = 0;
			}

			string directory = Path.GetDirectoryName(filePath);
			if (!string.IsNullOrEmpty(directory) && !Directory.Exists(directory))
				Directory.CreateDirectory(directory);
			File.AppendAllText(filePath, text);
		}
	}
}
