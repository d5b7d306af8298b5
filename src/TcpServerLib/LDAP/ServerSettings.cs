/*
 * Adds LDAP server settings to TcpServerSettings: listening endpoints, command and session
 * timeouts in seconds, and an optional log with its flushing options. AddIpAddress and AddHost add
 * to the endpoint list, and EndPoints copies it out as an array. SetLogging creates or drops the
 * logger.
 */
using System.Net;
using ZallaLio.Config.Logging;
using EvbeDex.ZallaLio.MailStore;

namespace TcpServerLib.LDAP
{
	public sealed class ServerSettings : TcpServerSettings
	{
		private int _commandTimeout;
		private int _sessionTimeout;
        private Log _logger;
		private bool _maintainOwnLogFlushing;
        /// <summary>
        /// An sbyte caps the flush interval at 127 seconds.
        /// </summary>
        private sbyte _logFlushIntervalInSeconds;
		private System.Collections.ArrayList _endPoints;

		public ServerSettings()
		{
			// Defaults: 10-second command timeout, 60-second session timeout, logging off,
			// 15-second flush interval.
			_commandTimeout = 10;
			_sessionTimeout = 60;
			_logger = null;
            _endPoints = new System.Collections.ArrayList();
			_maintainOwnLogFlushing = false;
            _logFlushIntervalInSeconds = 15;
		}

		/// <summary>
		/// Adds an IP address and port number on which to listen for request.
		/// </summary>
		/// <param name="ip">IP address</param>
		/// <param name="port">The port to listen on for this address.</param>
		/// <remarks>
		/// If the IP address is not specified correctly, an exception will be thrown.
		/// </remarks>
		public void AddIpAddress(string ip, ushort port)
		{
			// IPAddress.Parse throws FormatException on malformed text, before anything is added.
			_endPoints.Add(new System.Net.IPEndPoint(IPAddress.Parse(ip), (int)port));
		}

		public void AddIpAddress(IPAddress ip, ushort port)
		{
			_endPoints.Add(new System.Net.IPEndPoint(ip, (int)port));
		}

		public void AddHost(string host, ushort port)
		{
			// Adds one endpoint per address that DNS returns, IPv4 and IPv6 alike. Duplicates are
			// not filtered.
			System.Net.IPAddress[] addresses = System.Net.Dns.GetHostEntry(host).AddressList;
			foreach (IPAddress ip in addresses)
			{
				AddIpAddress(ip, port);
			}
		}

        public System.Net.IPEndPoint[] EndPoints
		{
			// Builds a new array on each call, so changing it leaves the stored list untouched.
			get { return (System.Net.IPEndPoint[])_endPoints.ToArray(typeof(System.Net.IPEndPoint)); }
		}

		public int CommandTimeoutInSeconds
		{
			get { return _commandTimeout; }
			set { _commandTimeout = value; }
		}

		public int SessionTimeoutInSeconds
		{
			get { return _sessionTimeout; }
			set { _sessionTimeout = value; }
		}

		public void SetLogging(bool enable, LogLevels level, string path, bool maintainOwnLogFlushing, sbyte logFlushIntervalInSeconds)
		{
			if (enable)
			{
                _logger = new EvbeDex.ZallaLio.MailStore.Log(path, (int)level);
				_maintainOwnLogFlushing = maintainOwnLogFlushing;
                _logFlushIntervalInSeconds = logFlushIntervalInSeconds;
            }
			else
			{
				// Disabling keeps the previous flush interval.
				_logger = null;
				_maintainOwnLogFlushing = false;
			}
		}

		public  bool MaintainsOwnLogFlushing
		{
			get { return _maintainOwnLogFlushing; }
		}

		public sbyte LogFlushInterval
		{
			get { return _logFlushIntervalInSeconds; }
		}

		public Log Logger
		{
			get { return _logger; }
		}
	}
}
