/*
 * Extends the pooled TCP server for SMTP. It builds each SMTPSession, hooks that session's events
 * and stat reporters to server-wide counters, and screens every new socket against the SMTP and
 * harvesting access managers. Sockets the base class turns away get a 421 reply before being
 * closed. Sessions report concurrently, so int counters and messagesReceived and
 * whiteListedConnectionCount are raised with Interlocked, while the three summed stats each use
 * their own lock. The mailman fetched in the constructor supplies the log levels, the access lists
 * used by AcceptSocket and the enterprise check used by two handlers.
 */
namespace TcpServerLib.Pooled
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net.NetworkInformation;
    using System.Net.Sockets;
    using System.Security.Cryptography.X509Certificates;
    using System.Text;
    using ZallaLio.Config;
    using ZallaLio.Config.Logging;
    using EvbeDex.ZallaLio.Utilities;

    /// <summary>
    /// The counters below only grow, as nothing in this class resets them, and the getters return
    /// them without taking any lock.
    /// </summary>
    public class PooledSMTPServer : PooledTcpServer
    {
        /// <summary>
        /// Each lock guards one long sum that is updated with +=, which is not atomic on its own;
        /// separate objects keep bandwidth, bad-command and termination reports from waiting on
        /// each other.
        /// </summary>
        private object bandwidthLockObj = new object();
        private object badCommandLockObj = new object();
        private object terminationLockObj = new object();

        /// <summary>
        /// A failure to open a log is swallowed. Without a mailman the server is not built, as
        /// AcceptSocket could not check the blacklists.
        /// </summary>
        public PooledSMTPServer(PooledTcpServerSettings tcpSettings)
            : base(tcpSettings)
        {
            // The mailman has to be fetched first, because both logs take their levels from its
            // settings.
            try
            {
                this.mailman = EvbeDex.ZallaLio.MailStore.Mailman.Get();
                this.Log = new EvbeDex.ZallaLio.MailStore.Log(tcpSettings.logFilePath,
                    this.mailman.settings.LogSettings.smtpLogLevel);
                this.MessageIDLog = new EvbeDex.ZallaLio.MailStore.Log(tcpSettings.msgIDLog,
                    this.mailman.settings.LogSettings.messageIDLogLevel);
            }
            catch
            {
                // Only a failure that leaves mailman unset is rethrown. If Get returns null,
                // reading its settings throws and lands here with mailman still null, so
                // construction fails as well. A failure in either Log constructor is swallowed,
                // leaving that log unset while the server is still built.
                if (this.mailman == null)
                    throw;
            }
        }

        /// <summary>
        /// The server raises these again whenever any of its sessions reports a size limit; if they
        /// are left null, the report is dropped.
        /// </summary>
        public DomainSizeLimitExceededDelegate domainSizeLimitExceededEvent;
        public UserSizeLimitExceededDelegate userSizeLimitExceededEvent;

        private EvbeDex.ZallaLio.MailStore.Mailman mailman;

        /// <summary>
        /// Each of these is raised by one from session events through Interlocked.Increment.
        /// </summary>
        private int spamBlockedConnectionCount = 0;
        private int greyListBlockedConnectionCount = 0;
        private int greyListAllowedConnectionCount = 0;
        private long messagesReceived = 0;
        private long whiteListedConnectionCount = 0;

        /// <summary>
        /// These are sums of values reported by session stat objects, each guarded by its matching
        /// lock object.
        /// </summary>
        private long totalBandwidth = 0;
        private long badCommandCount = 0;
        private long terminationCount = 0;

        /// <summary>
        /// The number of GreyList allowed connections
        /// </summary>
        public int GreyListAllowedConnectionCount
        {
            get
            {
                return this.greyListAllowedConnectionCount;
            }
        }

        /// <summary>
        /// The number of greylisted connections
        /// </summary>
        public int GreyListBlockedConnectionCount
        {
            get
            {
                return this.greyListBlockedConnectionCount;
            }
        }

        /// <summary>
        /// The number of spam blocked connections
        /// </summary>
        public int SpamBlockedConnectionCount
        {
            get
            {
                return this.spamBlockedConnectionCount;
            }
        }

        /// <summary>
        /// The number of messages received by the server
        /// </summary>
        public long MessagesReceived
        {
            get
            {
                return this.messagesReceived;
            }
        }

        /// <summary>
        /// The number of whitelisted connections
        /// </summary>
        public long WhiteListedConnectionCount
        {
            get
            {
                return this.whiteListedConnectionCount;
            }
        }

        /// <summary>
        /// The total amount of bandwidth used
        /// </summary>
        public long TotalBandwidth
        {
            get
            {
                return this.totalBandwidth;
            }
        }

        /// <summary>
        /// The number of bad commands given by connected
        /// clients
        /// </summary>
        public long BadCommandCount
        {
            get
            {
                return this.badCommandCount;
            }
        }

        /// <summary>
        /// The number of terminations made by connected
        /// clients
        /// </summary>
        public long TerminationCount
        {
            get
            {
                return this.terminationCount;
            }
        }

        /// <summary>
        /// Gets information about the existing connections
        /// </summary>
        /// <returns>An array of MailSessionInfo objects for the connected clients</returns>
        public MailSessionInfo[] GetConnectionInfo()
        {
            MailSessionInfo curMsginfo = null;
            List<MailSessionInfo> sessionInfo = new List<MailSessionInfo>();
            // The copy is made under sessionsHashLockObj, so sessions cannot be added or removed
            // mid-loop.
            lock (this.sessionsHashLockObj)
            {
                foreach (PooledTcpItem curItem in this.sessionsHash.Values)
                {
                    curMsginfo = new MailSessionInfo();
                    // A session whose fields throw when read is skipped rather than failing the
                    // whole call, so the array can hold fewer entries than there are sessions.
                    try
                    {
                        curMsginfo.connectedIP = curItem.session.connectedIP;
                        curMsginfo.isSSL = curItem.session.isSSL;
                        curMsginfo.port = curItem.session.localPort;
                        sessionInfo.Add(curMsginfo);
                    }
                    catch
                    {
                    }
                }
            }
            return sessionInfo.ToArray();
        }

        /// <summary>
        /// Every new session gets the server's handlers on its events and on its three stat
        /// reporters, which is how per-session counts reach the server totals; nothing here
        /// detaches them.
        /// </summary>
        protected override TcpSession TcpSessionClassFactory(TcpSessionSettings sessionSettings)
        {
            SMTPSession smtpSession = new SMTPSession(sessionSettings);
            smtpSession.userSizeLimitExceededEvent +=
                new UserSizeLimitExceededDelegate(this.UserSizeLimitExceeded);
            smtpSession.domainSizeLimitExceededEvent +=
                new DomainSizeLimitExceededDelegate(this.DomainSizeLimitExceeded);
            smtpSession.spamBlockEvent += new SpamBlockHandler(this.SpamBlockedConnection);
            smtpSession.greyListBlockEvent += new SpamBlockHandler(this.GreyListBlockedConnection);
            smtpSession.greyListAllowEvent += new SpamBlockHandler(this.GreyListAllowedConnection);
            smtpSession.messageReceivedEvent += new MessageReceivedDelegate(this.MessageReceivedHandler);
            smtpSession.whiteListedIpEvent += new WhiteListedIpDelegate(this.WhiteListedConnection);
            smtpSession.bandwidthStat.statReportEvent += new TcpSessionStatReportDelegate(this.BandwidthReportHandler);
            smtpSession.badCommandStat.statReportEvent += new TcpSessionStatReportDelegate(this.BadCommandReportHandler);
            smtpSession.terminationStat.statReportEvent += new TcpSessionStatReportDelegate(this.TerminationsReportHandler);
            return smtpSession;
        }

        /// <summary>
        /// Rejects a socket propogated to the derived class from accepting socket connections
        /// </summary>
        /// <param name="clientSocket">The socket to reject</param>
        /// <returns>True if rejection successful, otherwise false</returns>
        protected override bool RejectSocket(Socket clientSocket)
        {
            string remoteEndpoint = "";
            remoteEndpoint = clientSocket.RemoteEndPoint.ToString();
            int portIndex = remoteEndpoint.IndexOf(":");
            if (portIndex > -1)
            {
                remoteEndpoint = remoteEndpoint.Substring(0, portIndex);
            }

            // The socket's hash code serves as a per-connection id, pairing this line with the
            // disconnect line below.
            this.LogLine(string.Format("[{0}][{1}] connected at {2}", remoteEndpoint, clientSocket.GetHashCode().ToString(), DateTime.Now), LogLevels.Detailed);

            // 421 is the SMTP code for service not available, telling the client to retry later.
            // The reply is sent and the socket closed at once, and true is returned whatever
            // happened; exceptions from Send or Close go to the caller.
            byte[] response = System.Text.Encoding.Default.GetBytes("421 Server is busy, try again later.");
            clientSocket.Send(response);
            clientSocket.Close();

            this.LogLine(string.Format("[{0}][{1}] disconnected at {2}", remoteEndpoint, clientSocket.GetHashCode().ToString(), DateTime.Now), LogLevels.Detailed);

            return true;
        }

        protected override bool AcceptSocket(Socket socket)
        {
            if (this.mailman != null)
            {
                string remoteEndpoint = "";
                remoteEndpoint = socket.RemoteEndPoint.ToString();
                int portIndex = remoteEndpoint.LastIndexOf(":");
                if (portIndex > -1)
                {
                    remoteEndpoint = remoteEndpoint.Substring(0, portIndex).Trim('[', ']');
                }

                if (socket.LocalEndPoint.ToString()
                    != this.mailman.settings.SMTPSettings.SubPortIP + ":"
                            + this.mailman.settings.SMTPSettings.SubPort.ToString()
                    || !this.mailman.settings.SMTPSettings.SubEnabled)
                {
                    // An SMTP blacklist hit is counted on that access manager, reported as both
                    // blacklisted and blocked, and refused by returning false.
                    if (this.mailman.settings.AccessManagers_Smtp.IsBlackListed(remoteEndpoint))
                    {
                        this.mailman.settings.AccessManagers_Smtp.BlockedConnections++;
                        this.ReportBlackListedConnection();
                        this.ReportBlockedConnection();
                        PerfCounterHelper.IncrementCounter("SMTP In Blocked Connections");
                        return false;
                    }
                    else if (this.mailman.settings.AccessManagers_EmailHarvesting.IsBlackListedNoIncrement(remoteEndpoint)
                            && !this.mailman.settings.AccessManagers_Smtp.IsPermanentlyWhiteListed(remoteEndpoint))
                    {
                        this.mailman.settings.AccessManagers_EmailHarvesting.BlockedConnections++;
                        this.ReportBlockedConnection();
                        PerfCounterHelper.IncrementCounter("SMTP In Blocked Connections");
                        return false;
                    }
                }
            }

            // Anything not refused above is accepted, including every socket when mailman is null.
            return true;
        }

        /// <summary>
        /// Passes a session's report on to the server's own subscribers, if there are any.
        /// </summary>
        private void UserSizeLimitExceeded(string userName)
        {
            if (this.userSizeLimitExceededEvent != null)
            {
                this.userSizeLimitExceededEvent(userName);
            }
        }

        private void DomainSizeLimitExceeded(string domainName)
        {
            if (this.domainSizeLimitExceededEvent != null)
            {
                this.domainSizeLimitExceededEvent(domainName);
            }
        }

        /// <summary>
        /// The session id is ignored; these spam handlers only count.
        /// </summary>
        private void GreyListBlockedConnection(string sessionID)
        {
            System.Threading.Interlocked.Increment(ref this.greyListBlockedConnectionCount);
        }

        private void GreyListAllowedConnection(string sessionID)
        {
            System.Threading.Interlocked.Increment(ref this.greyListAllowedConnectionCount);
        }

        private void SpamBlockedConnection(string sessionID)
        {
            System.Threading.Interlocked.Increment(ref this.spamBlockedConnectionCount);
        }

        /// <summary>
        /// The perf counter is raised only on enterprise installs, while the local count always
        /// rises.
        /// </summary>
        private void MessageReceivedHandler()
        {
            System.Threading.Interlocked.Increment(ref this.messagesReceived);
            if (this.mailman.IsEnterprise)
            {
                PerfCounterHelper.IncrementCounter("Incoming Messages");
            }
        }

        /// <summary>
        /// Counts connections that sessions report as whitelisted, with a perf counter on
        /// enterprise installs as well.
        /// </summary>
        private void WhiteListedConnection()
        {
            System.Threading.Interlocked.Increment(ref this.whiteListedConnectionCount);
            if (this.mailman.IsEnterprise)
            {
                PerfCounterHelper.IncrementCounter("Connections From WhiteListed IP addresses");
            }
        }

        /// <summary>
        /// Each report is added to the running total as it arrives; the same pattern holds for the
        /// bad-command and termination handlers below.
        /// </summary>
        private void BandwidthReportHandler(long bandwidth)
        {
            lock (this.bandwidthLockObj)
            {
                this.totalBandwidth += bandwidth;
            }
        }

        private void BadCommandReportHandler(long badCommands)
        {
            lock (this.badCommandLockObj)
            {
                this.badCommandCount += badCommands;
            }
        }

        private void TerminationsReportHandler(long terminations)
        {
            lock (this.terminationLockObj)
            {
                this.terminationCount += terminations;
            }
        }
    }
}
