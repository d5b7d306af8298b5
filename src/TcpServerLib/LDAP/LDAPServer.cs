/*
 * Adapts the generic TCP server for LDAP. The constructor registers every configured endpoint and
 * may start a log-flushing thread. The factory builds Session objects with timeouts converted to
 * milliseconds. The socket filter refuses connections when there is no Mailman or when the remote
 * address is black-listed for LDAP.
 */
using System;
using System.Net;
using EvbeDex.ZallaLio.MailStore;
using System.Net.Sockets;
using ZallaLio.Config.Logging;
using System.Collections;
using System.Threading;

namespace TcpServerLib.LDAP
{
	public sealed class LDAPServer : TcpServer
	{
		ServerSettings								_serverSettings;
		Mailman										_mailman = null;
		
		public LDAPServer(ServerSettings serverSettings) : base(serverSettings)
		{
			_serverSettings = serverSettings;
			_mailman = Mailman.Get();

			Log = _serverSettings.Logger;

			if (_serverSettings.MaintainsOwnLogFlushing)
			{
				Thread thread = new Thread(new ThreadStart(LogFlushingProcess));
				thread.Name = "logFlushing";
				thread.Start();
			}

			foreach (System.Net.IPEndPoint ipEndPoint in _serverSettings.EndPoints)
			{
				AddEndPoint(ipEndPoint);
			}
		}

		public MailSessionInfo[] GetConnectionInfo()
		{
			// Iterates over a clone, so sessions added or removed by other threads during the loop
			// cannot break the enumeration; a session whose fields throw is skipped.
			Hashtable sessionList = (Hashtable)sessionsHash.Clone();

			MailSessionInfo sessionInfo = null;
			ArrayList sessionInfoList = new ArrayList();
			foreach (TcpSession session in sessionList.Values)
			{
				sessionInfo = new MailSessionInfo();
				try
				{
					sessionInfo.connectedIP = session.connectedIP;
					sessionInfo.port = session.localPort;
					sessionInfoList.Add(sessionInfo);
				}
				catch { }
			}

			return (MailSessionInfo[])sessionInfoList.ToArray(typeof(MailSessionInfo));
		}

		protected override TcpSession TcpSessionClassFactory(TcpSessionSettings sessionSettings)
		{
			ExtraSessionSettings extraSettings	= new ExtraSessionSettings();
			// Example: a 30-second command timeout becomes 30000 ms.
			extraSettings.msCommandTimeout = _serverSettings.CommandTimeoutInSeconds * 1000;
			extraSettings.msSessionTimeout = _serverSettings.SessionTimeoutInSeconds * 1000;

			return new Session(sessionSettings, extraSettings);
		}


		protected override bool AcceptSocket(Socket socket)
		{
			if(_mailman == null)
				return false;
			string remoteEndpoint = socket.RemoteEndPoint.ToString();
			int i = remoteEndpoint.LastIndexOf(":");
			if (i > -1)
				remoteEndpoint = remoteEndpoint.Substring(0, i).Trim('[', ']');
			if (_mailman.settings.AccessManagers_Ldap.IsBlackListed(remoteEndpoint))
				return false;
			return true;
		}


		private void LogFlushingProcess()
		{
			// Waits for the listener thread to set IsRunning, then flushes every LogFlushInterval
			// seconds until the server stops.
			while (!IsRunning)
				Thread.Sleep(100);

			while (IsRunning)
			{
				Thread.Sleep(_serverSettings.LogFlushInterval * 1000);

				if (IsRunning && Log != null)
					Log.Flush();
			}
		}

	}
}
