using System.Collections.Generic;
using ZallaLio.Config;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.Utilities;

namespace TcpServerLib.Pooled
{
    public class PooledIMAPServer : PooledTcpServer
    {
		private object bandwidthLockObj = new object();
		private object badCommandLockObj = new object();
		private object terminationLockObj = new object();
		private Mailman mailman;

		#region Public Properties
		/// <summary>
		/// Returns the top statistics from connection sessions
        /// Note: Uses locks to avoid multithread contention issues
		/// </summary>
		private long totalBandwidth;
		public long TotalBandwidth
		{
			get { return this.totalBandwidth; }
        }

		private long badCommandCount;
		public long BadCommandCount
		{
			get { return this.badCommandCount; }
		}

		private long terminationCount;
		public long TerminationCount
		{
			get { return this.terminationCount; }
        }
        #endregion

        /// <summary>
        /// Constructor for IMAP server
        /// </summary>
        /// <param name="tcpSettings">TCP Settings for the server</param>
        public PooledIMAPServer(PooledTcpServerSettings tcpSettings)
			: base(tcpSettings)
		{
			// A failure to open the log is swallowed. Without a mailman the server is not built, as
			// AcceptSocket could not check the black list.
			try
			{
                mailman = Mailman.Get();
                Log = new Log(tcpSettings.logFilePath, ((GlobalMailSettingsData)mailman.settings).LogSettings.imapLogLevel);
			}
			catch
			{
				if (mailman == null)
					throw;
			}
		}
		/// <summary>
		/// Get accumulated connection/response/transaction time of all the IMAPSessions
		/// </summary>
		/// <returns>An array of MailSessionInfo</returns>
		public MailSessionInfo[] GetConnectionInfo()
		{
			MailSessionInfo msi = null;
			List<MailSessionInfo> lfsi = new List<MailSessionInfo>();
            // The session table lock is held while the list is built, so sessions cannot be added
            // or removed during the enumeration.
            lock(sessionsHashLockObj)
            {
			    foreach (PooledTcpItem item in this.sessionsHash.Values)
			    {
				    msi = new MailSessionInfo();
				    // A session that throws while being read, such as one that is not an
				    // IMAPSession, is left out rather than failing the whole call.
				    try
				    {
					    msi.connectedIP = item.session.connectedIP;
					    msi.port = item.session.localPort;
					    msi.connectedUser = ((IMAPSession)item.session).UserName;
					    msi.isSSL = item.session.isSSL;

					    lfsi.Add(msi);
				    }
				    catch { }
			    }
            }

			return lfsi.ToArray();
		}

		private void KillSession(IMAPSession imapSession)
		{
        }

        protected override TcpSession TcpSessionClassFactory(TcpSessionSettings sessionSettings)
        {
            IMAPSession session = new IMAPSession(sessionSettings);
            // Each session's stat events add into these server-wide totals.
            session.bandwidthStat.statReportEvent += this.BandwidthReportHandler;
            session.badCommandStat.statReportEvent += this.BadCommandReportHandler;
            session.terminationStat.statReportEvent += this.TerminationsReportHandler;
            return session;
        }

		/// <summary>
		/// Implement a virtual method for checking the black list
		/// </summary>
		/// <param name="socket"></param>
		/// <returns></returns>
		protected override bool AcceptSocket(System.Net.Sockets.Socket socket)
		{
			if (this.mailman != null)
			{
				string ipAddress = "";
				ipAddress = socket.RemoteEndPoint.ToString();
				int pos = ipAddress.LastIndexOf(":");
				if (pos> -1)
					ipAddress = ipAddress.Substring(0, pos).Trim('[', ']');
				if (this.mailman.settings.AccessManagers_Imap.IsBlackListed(ipAddress))
				{
					// All block counters are updated before the socket is refused.
					this.mailman.settings.AccessManagers_Imap.BlockedConnections++;
					this.ReportBlackListedConnection();
					this.ReportBlockedConnection();
					PerfCounterHelper.IncrementCounter("IMAP Blocked Connections");
					return false;
				}
			}
			return true;
		}

        #region Event Handlers
        /// <summary>
        /// Event handler for when a bandwidth stat is reported
        /// </summary>
        /// <param name="bandwidth">The number of bytes to add to the total bandwidth usage</param>
        private void BandwidthReportHandler(long bandwidth)
        {
            // Each counter has its own lock, so updates to one total do not wait on the others.
            lock(bandwidthLockObj)
            {
                this.totalBandwidth += bandwidth;
            }
        }

        /// <summary>
        /// Event handler for when a bad command stat is reported
        /// </summary>
        /// <param name="badCommands">The number of bad commands to add to the total bad command count</param>
        private void BadCommandReportHandler(long badCommands)
        {
            lock(badCommandLockObj)
            {
                this.badCommandCount += badCommands;
            }
        }

        /// <summary>
        /// Event handler for when a termination stat is reported
        /// </summary>
        /// <param name="terminations">The number of terminations to add to the total termination count</param>
        private void TerminationsReportHandler(long terminations)
        {
            lock(terminationLockObj)
            {
                this.terminationCount += terminations;
            }
        }

        #endregion
    }
}
