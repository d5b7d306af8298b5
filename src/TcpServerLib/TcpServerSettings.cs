using System;

namespace TcpServerLib
{
	/// <summary>
	/// Tcp settings class used to create a Tcp server object.
	/// </summary>
	public class TcpServerSettings
	{
		/// <summary>
		/// Array of IP addresses and ports to listen on.
		/// </summary>
		private System.Collections.ArrayList ipEndPointList = new System.Collections.ArrayList();

		/// <summary>
		/// The maximum number of sockets that the server will service at one time.
		/// </summary>
		private int maxSockets = 20;

		/// <summary>
		/// The file path and name of the .log file
		/// </summary>
		private string logFilePath = "c:\\tcpLog.log";

		/// <summary>
		/// The name of the server.
		/// </summary>
		private string name = "Generic";

		/// <summary>
		/// File path of the message id log file
		/// </summary>
		private string msgIDLog = "c:\\MessageID.log";

		/// <summary>
		/// The file path of the message id log file
		/// </summary>
		public string MessageIDLogFilePath
		{
			get
			{
				return msgIDLog;
			}
			set
			{
				msgIDLog = value;
			}
		}
		/// <summary>
		/// Gets or sets the name of the server.
		/// </summary>
		public string Name
		{
			get
			{
				return name;
			}
			set
			{
				name = value;
			}
		}
		/// <summary>
		/// Gets or sets the path and filename used to log the server activity if logging is enabled.
		/// </summary>
		public string LogFilePath
		{
			get
			{
				return logFilePath;
			}
			set
			{
				logFilePath = value;
			}
		}
		/// <summary>
		/// Gets or sets the maximum sockets that the server will service at one time.
		/// </summary>
		public int MaxSockets
		{
			get
			{
				return maxSockets;
			}
			set
			{
				maxSockets = value;
			}
		}

	}
}
