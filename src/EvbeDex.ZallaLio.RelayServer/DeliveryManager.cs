/*
 * Moves spooled mail from arrival to final delivery. A background thread loops with a three-second
 * pause: it reloads operational settings and keeps a local ClamD scanner running, deletes orphaned
 * bodies once a day, loads new header files into a dictionary and list guarded by one lock, and
 * steps each SpoolMessage through creation, delay, spam check, local delivery and remote delivery.
 * Local delivery applies filter, spam and virus actions per recipient and stores, forwards,
 * bounces or autoresponds. Remote delivery goes to a queue whose result event schedules retries
 * and bounces. Messages leave memory only through RemoveSpoolMessage.
 */
namespace EvbeDex.ZallaLio.RelayServer
{
    using System;
    using System.Collections;
	using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Security.AccessControl;
    using System.Security.Principal;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Threading;
    using Abderaware.Net.Mime;
    using global::ZallaLio.Config;
    using global::ZallaLio.Config.AutoClean;
    using global::ZallaLio.Config.ContentFilters;
    using global::ZallaLio.Config.Delivery;
    using global::ZallaLio.Config.Logging;
    using global::ZallaLio.Config.MessageArchive;
    using global::ZallaLio.Config.Spam;
    using global::ZallaLio.Config.UserSettings;
    using EvbeDex.Common;
    using EvbeDex.Common.Text;
    using EvbeDex.DNS;
    using EvbeDex.Events;
    using EvbeDex.MailSigning.DKIM;
    using EvbeDex.MailSigning.DomainKeys;
    using GroupFileCorruptException = EvbeDex.ZallaLio.GroupFileAccess.GroupFileCorruptException;
    using EvbeDex.ZallaLio.MailStore;
    using EvbeDex.ZallaLio.MailStore.MailingLists;
    using EvbeDex.ZallaLio.MailStore.MessageArchive;
    using EvbeDex.ZallaLio.MailStore.Spam1;
    using EvbeDex.ZallaLio.Mime;
    using EvbeDex.ZallaLio.SmtpClient;
    using EvbeDex.ZallaLio.Utilities;
    using EvbeDex.Spam.Commtouch;

    /// <summary>
    /// Manages the relaying and delivery of messages.
    /// </summary>
    public class DeliveryManager
    {
        /// <summary>
        /// The single Mailman instance, fetched once when the type initialises. Every setting,
        /// mailbox, domain and statistics call in this class goes through it, so settings changed
        /// there are seen on the next pass without a restart.
        /// </summary>
        private static Mailman mailman = Mailman.Get();
        /// <summary>
        /// Holds the instance handed out by Get. It stays null until the first call, when the
        /// constructor wires the event handlers and queues.
        /// </summary>
        private static DeliveryManager deliveryManager = null;
        /// <summary>
        /// Loop condition of ProcessSpoolMessages. Start sets it before launching the thread and
        /// Stop clears it. The thread's finally block also clears it when the loop ends for any
        /// reason, including an abort.
        /// </summary>
        private bool isRunning = false;
        private Log log = null;
        /// <summary>
        /// Shared by two callers: the timed digest run inside the delivery loop, and
        /// SendMailListDigest, which calls ProcessDigest on it directly for one list.
        /// </summary>
        private MailingList.MailingListDigestProcessor listDigestProcessor = null;
        /// <summary>
        /// Decides the OncePerDayPerSender autoresponse rule from the pair of return path and
        /// recipient address.
        /// </summary>
        private AutoResponseLoopDetector autoResponseLoopDetector;

        /// <summary>
        /// Guards deliveryDict and deliveryList together. Both collections are changed inside one
        /// lock, so every loaded message appears in both or in neither. AddSpoolMessage and
        /// RemoveSpoolMessage are the only places that change them.
        /// </summary>
        private object deliveryLocker = new object();
        /// <summary>
        /// Maps a SpoolMessage hash key, derived from the header file path, to the loaded message.
        /// LoadNewSpoolMessages and AddSpoolMessage check it, so a header file already in memory is
        /// not loaded twice while it waits for delivery.
        /// </summary>
        private Dictionary<string, SpoolMessage> deliveryDict = new Dictionary<string, SpoolMessage>();
        /// <summary>
        /// Holds the same messages as deliveryDict, in load order. SpoolMessages copies it under
        /// the lock, and DeliverMessages walks that copy from the end, so the most recently loaded
        /// message is processed first in a pass.
        /// </summary>
        private List<SpoolMessage> deliveryList = new List<SpoolMessage>();

        /// <summary>
        /// These are initial thread limits, replaced from settings in the constructor. The queues
        /// themselves get their limits from settings on every pass in LoadOperationalSettings.
        /// </summary>
        private int maxThreads = 30;
        private int maxSpamThreads = 30;
        /// <summary>
        /// Counts threads released since the last read of ThreadCount. ThreadReleased adds to this
        /// under threadCountLockObj, and the ThreadCount getter subtracts the total from
        /// threadCount in one step, so releases are applied lazily on read.
        /// </summary>
        private int freedThreadCount = 0;
        private int freedSpamThreadCount = 0;
        private int threadCount = 0;
        private int threadSpamCount = 0;

        /// <summary>
        /// Holds one monitor per internal-spam temporary blocking rule, plus an optional one for
        /// the SMTP automatic spam notification. Each new message's return path, size and remote
        /// recipient count is fed to all of them once, at creation.
        /// </summary>
        private SpamMonitor[] spamMonitors;

        /// <summary>
        /// Lifetime counters exposed by the read-only properties below. The SMTP-out, outgoing-spam
        /// and alert counters are updated with Interlocked from queue events. The remote count
        /// changes under deliveryCountLockObj, and the delivery and spam counts are plain
        /// increments on the delivery path.
        /// </summary>
        private long deliveryCount;
        private long localDeliveryCount;
        private long remoteDeliveryCount;
        private long spamLowMessageCount;
        private long spamMedMessageCount;
        private long spamHighMessageCount;
        private long outgoingSpamCount;
        private long smtpOutBandwidth;
        private long smtpOutFailedConnections;
        private long smtpOutNewConnections;
        private long smtpOutTerminatedConnections;
        private int clamActiveConnections;
        private long clamNewConnections;
        private long clamFailedConnections;
        /// <summary>
        /// Spam checking and remote delivery run on these queues, both built in the constructor
        /// with their thread limits. ProcessMessage hands a message to one of them and marks it
        /// SpamCheckProcessing or RemoteDeliveryProcessing, so later passes skip it while it is
        /// queued.
        /// </summary>
        private SpamCheckQueue spamCheckQueue;
        private RemoteDeliveryQueue remoteDeliveryQueue;
        private int internalSpamViolationCount;
        private Thread deliveryThread;
        /// <summary>
        /// Ten slots indexed by priority minus one. Priorities 1 to 10 are counted, and any other
        /// value is ignored by both the writers and the getters.
        /// </summary>
        private long[] smtpOutBandwidthByPriority = new long[10];
        private long[] remoteDeliveryCountsByPriority = new long[10];
        private Dictionary<string, ArchiveDir> archiveDirDict = new Dictionary<string, ArchiveDir>();
        /// <summary>
        /// The "dns1,dns2" pair last pushed to DnsManager. LoadOperationalSettings compares the
        /// current pair with it, so the server list is replaced and the DNS cache cleared only when
        /// the configured servers change.
        /// </summary>
        private string lastSetDns = "";
        /// <summary>
        /// The relayRetryTimes text last parsed into retryOffsets. Because it starts empty, any
        /// non-empty setting is parsed on the first pass.
        /// </summary>
        private string lastRetryTimes = "";
        /// <summary>
        /// Throttling window for size-limit alerts and forward-prohibited notices: at most one per
        /// address or domain per week.
        /// </summary>
        private TimeSpan ts_OneWeek = new TimeSpan(7, 0, 0, 0);
        
        /// <summary>
        /// Milliseconds added to Environment.TickCount when a new message enters the Delay state.
        /// It is refreshed from relayInterval every pass. The initial 10 gives a delay already in
        /// the past, because 100 is subtracted.
        /// </summary>
        private int virusCheckDelay = 10;
        /// <summary>
        /// Tick value after which the delivery loop starts the digest processor. The loop pushes it
        /// ten minutes ahead after each check.
        /// </summary>
        private long nextListDigestProcessTime = Environment.TickCount + 60000;  // One minute after start
        
        /// <summary>
        /// Cut-off for messages whose writing never finished. ProcessMessage removes a message
        /// still marked as writing when its creation date is older than this. It starts at 24 hours
        /// ago and is reset to two hours before now on each pass.
        /// </summary>
        private DateTime writeTimeOut = DateTime.Now.Subtract(new TimeSpan(24, 0, 0));
        /// <summary>
        /// Time after which StartClamD starts a definitions update. It begins at construction time,
        /// so the first pass runs an update, and each update pushes it six hours ahead.
        /// </summary>
        private DateTime nextFreshClam = DateTime.Now;
        /// <summary>
        /// Per-command timeout for outgoing SMTP sessions, in milliseconds. It is derived each pass
        /// from the seconds value in the delivery settings.
        /// </summary>
        private int remoteDeliveryCommandTimeout = 60000;
        /// <summary>
        /// Outbound local IP currently applied to SmtpClientSession; empty means no binding. It is
        /// compared with the setting each pass to detect changes.
        /// </summary>
        private string remoteDeliveryLocalBindingIP = "";
        /// <summary>
        /// MaxThreads value taken to be in the ClamD config. The default of 100 matches what the
        /// generated config writes, and LoadClamMaxThreadCount replaces it with the value found in
        /// the file.
        /// </summary>
        private int clamMaxThreadCount = 100;

        /// <summary>
        /// Delay before each retry, indexed by the message's RelayAttempts count, so the array
        /// length is the number of retries allowed before giving up. It is static, so all messages
        /// share it. LoadOperationalSettings rebuilds it from relayRetryTimes, read as minutes.
        /// </summary>
        private static TimeSpan[] retryOffsets = new TimeSpan[] { new TimeSpan(0, 10, 0), new TimeSpan(0, 10, 0), new TimeSpan(0, 20, 0), new TimeSpan(0, 60, 0) };
        /// <summary>
        /// Source of spool paths: the root Path, NextPath for new files, HeaderFiles for loading
        /// and EmailFiles for cleaning.
        /// </summary>
        public SpoolManager spoolManager = new SpoolManager();
        /// <summary>
        /// Handles to the local scanner and updater processes. RestartClamD kills both. StartClamD
        /// sets clamDProcess when it starts or attaches to one, and UpdateClamD sets
        /// freshClamProcess.
        /// </summary>
        public Process clamDProcess = null;
        public Process freshClamProcess = null;
        
        /// <summary>
        /// Gets the bytes sent over the SMTP out connection over the server's life for the provided message priority
        /// </summary>
        /// <param name="priority"></param>
        /// <returns></returns>
        public long GetSmtpOutBandwidthByPriority(int priority)
        {
            // Priorities are one-based: priority 5 reads slot 4. A priority of 0 or 11 falls
            // outside the ten slots and reports 0 instead of throwing.
            int index = priority - 1;
            if (index < 0 || index >= smtpOutBandwidthByPriority.Length)
                return 0;

            return smtpOutBandwidthByPriority[index];
        }

        /// <summary>
        /// Gets the number of messages that have been relayed over the server's life by priority
        /// </summary>
        /// <param name="priority"></param>
        /// <returns></returns>
        public long GetRemoteDeliveryCountByPriority(int priority)
        {
            // Uses the same one-based mapping as the bandwidth getter. The counts are written by
            // IncrementRemoteDeliveryCounters under its lock.
            int index = priority - 1;
            if (index < 0 || index >= remoteDeliveryCountsByPriority.Length)
                return 0;

            return remoteDeliveryCountsByPriority[index];
        }

        public Log Log
        {
            get { return this.log; }
        }

        public SpoolMessage[] SpoolMessages
        {
            get
            {
                SpoolMessage[] retVal;

                // The copy is taken under deliveryLocker, so callers can iterate it without
                // holding the lock while RemoveSpoolMessage or LoadNewSpoolMessages change the
                // list.
                lock (deliveryLocker)
                    retVal = this.deliveryList.ToArray();

                return retVal;
            }
        }

        public long DeliveryCount
        {
            get { return this.deliveryCount; }
        }

        public long LocalDeliveryCount
        {
            get { return this.localDeliveryCount; }
        }

        public long RemoteDeliveryCount
        {
            get { return this.remoteDeliveryCount; }
        }

        /// <summary>
        /// Read from a static counter kept by the spam check sessions, not from a field of this
        /// class.
        /// </summary>
        public long VirusCount
        {
            get { return SpamCheckQueueWorkSession.VirusCount; }
        }

        public long SpamLowMessageCount
        {
            get { return this.spamLowMessageCount; }
        }

        public long SpamMedMessageCount
        {
            get { return this.spamMedMessageCount; }
        }

        public long SpamHighMessageCount
        {
            get { return this.spamHighMessageCount; }
        }

        public long OutgoingSpamCount
        {
            get { return this.outgoingSpamCount; }
        }

        /// <summary>
        /// Count of messages rolled back after determing internal spam 
        /// </summary>
        public int InternalSpamViolationCount
        {
            get { return this.internalSpamViolationCount; }
        }

        public long SmtpOutBandwidth
        {
            get { return this.smtpOutBandwidth; }
        }

        public long SmtpOutFailedConnections
        {
            get { return this.smtpOutFailedConnections; }
        }

        public long SmtpOutNewConnections
        {
            get { return this.smtpOutNewConnections; }
        }

        public long SmtpOutTerminatedConnections
        {
            get { return this.smtpOutTerminatedConnections; }
        }

        public int ClamActiveConnections
        {
            get { return this.clamActiveConnections; }
        }

        public long ClamNewConnections
        {
            get { return this.clamNewConnections; }
        }

        public long ClamFailedConnections
        {
            get { return this.clamFailedConnections; }
        }

        public int ThreadCount
        {
            get
            {
                // Fast path without the lock; pending releases are folded in here. Example:
                // threadCount 12 and freedThreadCount 3 give 9, and the freed total goes back to
                // 0. A negative result is clamped to 0.
                if (freedThreadCount > 0)
                {
                    lock (this.threadCountLockObj)
                    {
                        this.threadCount -= freedThreadCount;
                        if (this.threadCount < 0)
                            this.threadCount = 0;
                        
                        freedThreadCount = 0;
                    }
                }

                return this.threadCount;
            }
        }

        public int ThreadSpamCount
        {
            get
            {
                // Same lazy reconciliation as ThreadCount, using the spam counters and their own
                // lock.
                if (freedSpamThreadCount > 0)
                {
                    lock (this.threadSpamCountLockObj)
                    {
                        this.threadSpamCount -= freedSpamThreadCount;
                        if (this.threadSpamCount < 0)
                            this.threadSpamCount = 0;
                        
                        freedSpamThreadCount = 0;
                    }
                }

                return this.threadSpamCount;
            }
        }
        
        public bool IsRunning
        {
            get { return this.isRunning; }
        }

        /// <summary>
        /// Returns the text after the last '@', so "a@b@host" gives "host". With no '@' the input
        /// comes back unchanged, and a null input throws.
        /// </summary>
        public static string StripDomain(string email)
        {
            int index = email.LastIndexOf('@');
            
            if (index != -1)
                return email.Substring(index + 1);

            return email;
        }

        /// <summary>
        /// Creates the instance on the first call; later calls return the same one. The
        /// constructor's event subscriptions are therefore made once per instance.
        /// </summary>
        public static DeliveryManager Get()
        {
            if (deliveryManager == null)
                deliveryManager = new DeliveryManager();

            return deliveryManager;
        }

        private DeliveryManager()
        {
            // Wires everything the delivery loop depends on. Event actions can add recipients to a
            // spool message through this delegate. The log is created before any handler that
            // writes to it, and the DKIM, DomainKeys and MX lookup log events are routed into
            // delivery.log.
            EventActions.AddRecipientDelegate = new dlgAddRecipient(AddRecipientToSpoolMessage);
            
            this.log = new Log(Path.Combine(mailman.settings.PathSettings.logPath, "delivery.log"), mailman.settings.LogSettings.deliveryLogLevel);

            DKIM.logEvent += DKIM_logEvent;
            DomainKeys.logEvent += DomainKeys_logEvent;
            MXLookup.logEvent += MXLookup_logEvent;

            // maxThreads and maxSpamThreads keep the values read here. The queues built below take
            // theirs from the same settings, and LoadOperationalSettings keeps the queue limits
            // current.
            this.maxThreads = mailman.settings.DeliverySettings.maxRelayThreads;
            this.maxSpamThreads = mailman.settings.SpamCheckSettings.maxSpamThreads;

            this.listDigestProcessor = new MailingList.MailingListDigestProcessor(this.log);

            this.autoResponseLoopDetector = new AutoResponseLoopDetector();

            // New-message events raised through Mailman become spool files through
            // mailman_newMessageEvent, so they enter the normal delivery path.
            mailman.newMessageEvent += new NewMessageDelegate(mailman_newMessageEvent);
            // Maps the configuration's DNS lookup option onto the DNS library's enum of the same
            // names. An unrecognised value falls back to UsePrimaryTryOthers.
            switch (mailman.settings.DeliverySettings.dnsLookupType)
            {
                case global::ZallaLio.Config.Delivery.DnsLookupOption.UsePrimaryTryOthers:
                    MXLookup.dnsLookupType = EvbeDex.DNS.DnsLookupOption.UsePrimaryTryOthers;
                    break;
                case global::ZallaLio.Config.Delivery.DnsLookupOption.UsePublicTryOthers:
                    MXLookup.dnsLookupType = EvbeDex.DNS.DnsLookupOption.UsePublicTryOthers;
                    break;
                case global::ZallaLio.Config.Delivery.DnsLookupOption.UseSystemOnly:
                    MXLookup.dnsLookupType = EvbeDex.DNS.DnsLookupOption.UseSystemOnly;
                    break;
                case global::ZallaLio.Config.Delivery.DnsLookupOption.UseSystemTryOthers:
                    MXLookup.dnsLookupType = EvbeDex.DNS.DnsLookupOption.UseSystemTryOthers;
                    break;
                default:
                    MXLookup.dnsLookupType = EvbeDex.DNS.DnsLookupOption.UsePrimaryTryOthers;
                    break;
            }
            
            // If either queue fails to construct, the exception is swallowed and the rest of the
            // constructor still runs.
            try
            {
                spamCheckQueue = new SpamCheckQueue(mailman.settings.SpamCheckSettings.maxSpamThreads, this.log);

                remoteDeliveryQueue = new RemoteDeliveryQueue(mailman.settings.DeliverySettings.maxRelayThreads, this.log);
                // Results from remote sessions come back through these events.
                // RemoteDeliveryFinished decides retries and bounces; the other handlers feed
                // forward-prohibited notices, outgoing spam counts and SMTP-out statistics.
                remoteDeliveryQueue.remoteDeliveryResultsEvent += new RemoteDeliveryResultsDelegate(RemoteDeliveryFinished);
                remoteDeliveryQueue.forwardProhibitedEvent += new ForwardProhibitedDelegate(deliverySession_forwardProhibitedEvent);
                remoteDeliveryQueue.outGoingSpamEvent += new OutgoingSpamCheckDelegate(ReportOutgoingSpam);
                remoteDeliveryQueue.reportBandwidthEvent += new DeliverySessionStatDelegate(deliverySession_reportBandwidthEvent);
                remoteDeliveryQueue.reportFailedConnectionsEvent += new DeliverySessionStatDelegate(deliverySession_reportFailedConnectionsEvent);
                remoteDeliveryQueue.reportNewConnectionsEvent += new DeliverySessionStatDelegate(deliverySession_reportNewConnectionsEvent);
                remoteDeliveryQueue.reportTerminatedConnectionEvent += new DeliverySessionStatDelegate(deliverySession_reportTerminatedConnectionEvent);
            }
            catch { }

            SetupSpamMonitors();
            // Lets the scanner client ask for a restart. RestartClamD kills both processes and
            // runs StartClamD again.
            ClamDClient.restartDelegate = new ClamDClient.RestartDelegate(RestartClamD);
        }

		void DomainKeys_logEvent(string logLine)
		{
            // The field is copied to a local before the null test, so the test and the call use
            // the same reference.
            var dmLog = this.log;
			if (dmLog != null)
				dmLog.Add(logLine, LogLevels.Normal);
		}

		void DKIM_logEvent(string logLine)
		{
            var dmLog = this.log;
			if (dmLog != null)
				dmLog.Add(logLine, LogLevels.Normal);
		}

        /// <summary>
        /// MXLookup messages are logged at the log's default level, unlike the signing events,
        /// which use Normal.
        /// </summary>
        void MXLookup_logEvent(string logText)
        {
            this.log.Add(logText);
        }

        public void SetupSpamMonitors()
        {
            // Rebuilds the array from settings, so calling this again replaces earlier monitors.
            // Example: two temporary-block rules plus an enabled SMTP notification with an address
            // give three monitors.
            this.spamMonitors = new SpamMonitor[mailman.settings.TempBlocking_InternalSpam.Length];

            for (int i = 0; i < mailman.settings.TempBlocking_InternalSpam.Length; i++)
            {
                this.spamMonitors[i] = new SpamMonitor(mailman.settings.TempBlocking_InternalSpam[i].tempBlockConnectionThreshold,
                                                       mailman.settings.TempBlocking_InternalSpam[i].tempBlockWatchPeriod);
                this.spamMonitors[i].NotifyEmailAddress = mailman.settings.TempBlocking_InternalSpam[i].notifyEmail;
                this.spamMonitors[i].spamAlertEvent += new SpamAlertDelegate(spamMonitor_spamAlertEvent);
            }

            // The SMTP settings' automatic spam notification is one more such monitor.
            var smtp = mailman.settings.SMTPSettings;
            if (smtp.autoSpamNotificationEnabled && smtp.autoSpamNotificationAddress.Length > 0)
            {
                SpamMonitor monitor = new SpamMonitor(smtp.autoSpamNotificationCountThreshold, smtp.autoSpamNotificationMonitorTimeInMinutes);
                monitor.NotifyEmailAddress = smtp.autoSpamNotificationAddress;
                monitor.spamAlertEvent += new SpamAlertDelegate(spamMonitor_spamAlertEvent);
                // Grows the array by one slot and puts the SMTP monitor last.
                Array.Resize(ref this.spamMonitors, this.spamMonitors.Length + 1);
                this.spamMonitors[this.spamMonitors.Length - 1] = monitor;
            }
        }

        public void Start()
        {
            if (!this.isRunning)
            {
                // Stop() only clears the flag. The old thread can still be inside a pass or its 3
                // second sleep when Start is called again. It is ended before the flag is set, as
                // its exit clears the flag.
                if (this.deliveryThread != null && this.deliveryThread.IsAlive)
                {
                    this.deliveryThread.Abort();
                    this.deliveryThread.Join();
                }

                this.isRunning = true;

                this.deliveryThread = new Thread(new ThreadStart(ProcessSpoolMessages));
                // A background thread does not keep the process alive on shutdown.
                this.deliveryThread.IsBackground = true;
                this.deliveryThread.Priority = ThreadPriority.Normal;
                this.deliveryThread.Name = "deliveryThread";
                this.deliveryThread.Start();
            }

            // The gateway watcher is started on every call, even when the delivery thread was
            // already running.
            GatewayManager.gatewayWatcher.Start();
        }

        /// <summary>
        /// Only clears the flag. DeliverMessages checks the flag before each message, so the thread
        /// finishes the message in hand and exits after the pass. Messages already handed to the
        /// queues are not affected.
        /// </summary>
        public void Stop()
        {
            this.isRunning = false;
            GatewayManager.gatewayWatcher.Stop();
        }

        /// <summary>
        /// Aborts the processing thread of every message in a snapshot of the list; messages
        /// without a live thread are skipped. The messages themselves stay loaded.
        /// </summary>
        public void KillSessions()
        {
            foreach (SpoolMessage spoolMessage in this.SpoolMessages)
            {
                if (spoolMessage.ProcessingThread != null && spoolMessage.ProcessingThread.IsAlive)
                    spoolMessage.ProcessingThread.Abort();
            }
        }

        public bool GetSpoolMessage(string fileName, string spoolName, out SpoolMessage spoolMessage)
        {
            // The key is built from spoolName combined with fileName. A message is found only if
            // this path hashes the same as the header path it was loaded from.
            string hash = SpoolMessage.GetHashKey(Path.Combine(spoolName, fileName));

            spoolMessage = null;

            lock (deliveryLocker)
            {
                deliveryDict.TryGetValue(hash, out spoolMessage);
                if (spoolMessage != null)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Only flags the message. The next ProcessMessage call sees the flag, removes the message
        /// and deletes its files. An unknown name does nothing.
        /// </summary>
        public void Kill(string fileName, string spoolName)
        {
            SpoolMessage spoolMessage = null;
            if (GetSpoolMessage(fileName, spoolName, out spoolMessage))
                spoolMessage.Kill = true;
        }

        /// <summary>
        /// What a forced delivery does is left to the SpoolMessage. An unknown name does nothing.
        /// </summary>
        public void PushDelivery(string fileName, string spoolName)
        {
            SpoolMessage spoolMessage = null;
            if (GetSpoolMessage(fileName, spoolName, out spoolMessage))
                spoolMessage.ForceDelivery();
        }

        /// <summary>
        /// Changes only the priority stored in the header file object. An unknown name does
        /// nothing.
        /// </summary>
        public void SetMessagePriority(string fileName, string spoolName, int priority)
        {
            SpoolMessage spoolMessage = null;
            if (GetSpoolMessage(fileName, spoolName, out spoolMessage))
                spoolMessage.HeaderFile.Priority = priority;
        }

        public void ResetRetries()
        {
            lock (deliveryLocker)
            {
                foreach (SpoolMessage spoolMessage in this.deliveryList)
                {
                    // Zeroes both the in-memory attempt count and the header's retry count, and
                    // sets both next-attempt times to now. Each message then becomes due for
                    // remote delivery on the next pass with the full retry schedule. The header
                    // file is not written here; RemoteDeliveryFinished writes it after the next
                    // attempt.
                    spoolMessage.RelayAttempts = 0;
                    spoolMessage.NextRelayAttempt = DateTime.Now;
                    spoolMessage.HeaderFile.NextRetry = DateTime.Now;
                    spoolMessage.HeaderFile.Retrys = 0;
                }
            }
        }

        public void SendMailListDigest(string listAddress)
        {
            MailingListManager listManager = null;
            MailboxManager mailboxManager = null;
            // Throws when the list is unknown or no mailbox manager can be had. The same session
            // ID must be passed to RequestMailbox and ReleaseAccess.
            string sessionID = "Manual Digest Send";

            if (!mailman.GetMailingListManager(listAddress, out listManager))
                throw new Exception(string.Format("The mailing list {0} could not be found.", listAddress));

            // Any reply other than OK means another session holds the mailbox. The
            // code then falls back to an existing manager or builds one on the list directory.
            MailboxAccessReplyType replyType = mailman.RequestMailbox(listAddress, sessionID, false, out mailboxManager);

            // Falls back in two steps: first the manager already registered for the address, then
            // a new one rooted at the list directory with a "digest" mailbox created in it.
            if (replyType != MailboxAccessReplyType.OK)
            {
                if (!mailman.GetMailboxManager(listAddress, out mailboxManager))
				{
                    mailboxManager = new MailboxManager(listAddress, listManager.ListDirectory);
					mailboxManager.CreateMailbox("digest");
				}
            }

            if (mailboxManager == null)
                throw new Exception(string.Format("Failed to access the mailbox for {0}.", listAddress));

            try
            {
                if (this.listDigestProcessor != null)
                {
                    if (this.log != null)
                        this.log.Add(string.Format("Processing digest for the '{0}' mailing list", listAddress), LogLevels.Detailed);

                    this.listDigestProcessor.ProcessDigest(listAddress, listManager, mailboxManager);
                }
            }
            finally
            {
                // Releases the mailbox under the same session ID even when ProcessDigest throws.
                if (mailboxManager != null)
                    mailboxManager.ReleaseAccess(sessionID);
            }
        }
        
        private void AddSpoolMessage(SpoolMessage spoolMessage)
        {
            string hash;

            lock (deliveryLocker)
            {
                hash = spoolMessage.GetHashKey();

                // A key already present is ignored, so adding the same message twice leaves one
                // entry. LoadNewSpoolMessages calls this while it already holds deliveryLocker.
                // .NET monitors are re-entrant, so taking the lock again here does not block.
                if (deliveryDict.ContainsKey(hash))
                    return;

                deliveryDict.Add(hash, spoolMessage);
                deliveryList.Add(spoolMessage);
            }
        }

        private void HandleVirus(SpoolMessage spoolMessage)
        {
            // Runs only when a scanner is configured and the quarantine directory exists. A
            // scanned copy is looked for under the message's own file name in that directory.
            if (mailman.settings.VirusSettings.virusScanner == global::ZallaLio.Config.Virus.VirusScannerType.None)
                return;
            
            if (!Directory.Exists(mailman.settings.VirusSettings.virusQuarentineDirectory))
                return;

            string fileName = Path.GetFileName(spoolMessage.MessageFilePath);
            string quarentinePath = Path.Combine(mailman.settings.VirusSettings.virusQuarentineDirectory, fileName);

            // If the quarantine copy is present and the action is InformSender, a virus bounce is
            // queued when IsBounceAllowed permits it. The quarantine copy is deleted either way.
            if (File.Exists(quarentinePath))
            {
                if (mailman.settings.VirusSettings.virusAction == global::ZallaLio.Config.Virus.VirusActionOption.InformSender)
                {
                    if (IsBounceAllowed(spoolMessage))
                        Bouncer.BounceVirus(this.spoolManager.NextPath, spoolMessage, quarentinePath);
                }

                File.Delete(quarentinePath);
            }
        }

        private void RemoveSpoolMessage(SpoolMessage spoolMessage)
        {
            // Logging and virus handling come first, and any failure in them is ignored, so a bad
            // quarantine state cannot stop the removal.
            try
            {
                if (log != null)
                    log.Add(string.Format("[{3}] Delivery finished for {0} at {1}\t[id:{2}]", spoolMessage.HeaderFile.ReturnPath, DateTime.Now.ToLongTimeString(), spoolMessage.FileName, spoolMessage.ID), LogLevels.Normal);

                HandleVirus(spoolMessage);
            }
            catch { }

            try
            {
                // The header is deleted before the message body. LoadNewSpoolMessages finds
                // messages by their header files, so once the header is gone the message cannot be
                // reloaded. A body left behind without a header is deleted by CleanSpoolDirectory
                // after a day.
                if (File.Exists(spoolMessage.HeaderFilePath))
                    File.Delete(spoolMessage.HeaderFilePath);
                
                if (File.Exists(spoolMessage.MessageFilePath))
                    File.Delete(spoolMessage.MessageFilePath);
            }
            catch (Exception e)
            {
                // The header file is still there, so leave the message for a later pass
                if (File.Exists(spoolMessage.HeaderFilePath))
                    return;

                if (log != null)
                    log.Add(string.Format("[{2}] {0}\r\n{1}", e.Message, e.StackTrace, spoolMessage.ID), LogLevels.Normal);
            }

            // The message leaves both collections only after its files are dealt with. A failed
            // header delete returns above and keeps the message loaded, so the next pass tries
            // again.
            try
            {
                lock (deliveryLocker)
                {
                    deliveryDict.Remove(spoolMessage.GetHashKey());
                    deliveryList.Remove(spoolMessage);
                }
            }
            catch (Exception e)
            {
                if (log != null)
                    log.Add(string.Format("[{2}] {0}\r\n{1}", e.Message, e.StackTrace, spoolMessage.ID), LogLevels.Normal);
            }
        }
        
        // thread proc
        public void ProcessSpoolMessages()
        {
            // Body of the delivery thread. Each pass runs in a fixed order: settings and scanner
            // first, so the pass uses current limits and retry offsets; then the daily spool
            // clean, loading new headers, delivering, and the digest timer.
            if (log != null)
                log.Add(string.Format("Delivery server started at {0}", DateTime.Now), LogLevels.Normal);

            try
            {
                while (isRunning)
                {
                    // An exception inside one pass is logged and the loop continues after the
                    // usual sleep, so one bad pass does not stop delivery.
                    try
                    {
                        LoadOperationalSettings();

                        CleanSpoolDirectory();
                        LoadNewSpoolMessages();
                        DeliverMessages();
                        
                        // Example: started at tick 1,000,000, the first digest check passes after
                        // tick 1,060,000, and the next is due ten minutes after that check. A
                        // digest still running is not started again, but the timer moves on
                        // anyway.
                        if (Environment.TickCount > nextListDigestProcessTime)
                        {
                            if (!this.listDigestProcessor.IsRunning)
                                this.listDigestProcessor.Run();
                            
                            nextListDigestProcessTime = Environment.TickCount + 600000;  // 10 minutes
                        }
                    }
                    catch (Exception e)
                    {
                        if (log != null)
                            log.Add(string.Format("Exception: {0}\r\n{1}", e.Message, e.StackTrace), LogLevels.Normal);
                    }

                    // Sleeps only while still running, so Stop does not add a three-second wait
                    // after the last pass.
                    if (isRunning)
                        Thread.Sleep(3000);
                }
            }
            catch (Exception e)
            {
                // Reached when something escapes the per-pass handler, such as the
                // ThreadAbortException raised when Start aborts an old thread. .NET rethrows that
                // exception after the catch; the finally block still clears isRunning and logs the
                // stop.
                if (log != null)
                    log.Add(string.Format("Forced Exit Exception: {0}\r\n{1}", e.Message, e.StackTrace), LogLevels.Normal);
            }
            finally
            {
                this.isRunning = false;
                if (log != null)
                    log.Add(string.Format("Relay server stopped at {0}", DateTime.Now), LogLevels.Normal);
            }
        }

		/// <summary>
		/// Cached header count. LoadNewSpoolMessages overwrites it on each load, and
		/// GetMessageCount(true) recounts from disk.
		/// </summary>
		private int messageCount = 0;

        public int GetMessageCount(bool reload)
        {
            if (reload)
            {
                this.messageCount = 0;
                
                string[] files = new string[0];

                try
                {
                    // With reload, counts .hdr files in the spool root and in each SubSpool*
                    // directory. An IO error stops the count where it got to and returns that
                    // partial total. Without reload the cached value is returned.
                    files = Directory.GetFiles(this.spoolManager.Path, "*.hdr");
                    this.messageCount += files.Length;

                    string[] dirs = Directory.GetDirectories(this.spoolManager.Path, "SubSpool*");

                    foreach (string dir in dirs)
                    {
                        files = Directory.GetFiles(dir, "*.hdr");
                        this.messageCount += files.Length;
                    }
                }
                catch { }
            }

            return this.messageCount;
        } 

		private int decludeMessageCount = 0;
		
		public int GetDecludeMessageCount(bool reload)
        {
            // Returns 0 when neither the declude check nor the proc folder is in use, without
            // touching the cached count.
            if (!mailman.settings.spamCheckDeclude.Enabled && !mailman.settings.SpamCheckSettings.useProcFolder)
                return 0;
            
            if (reload)
            {
                try
                {
                    string path = Path.Combine(this.spoolManager.Path, "proc");
                    string[] files = Directory.GetFiles(path, "*.hdr");
                    decludeMessageCount = files.Length;
                }
                catch { }
            }

            return decludeMessageCount;
        }

        private long lastLoadTime = Environment.TickCount;

        private void LoadNewSpoolMessages()
        {
            this.lastLoadTime = Environment.TickCount;
            SpoolMessage spoolMessage;
            string[] files = spoolManager.HeaderFiles();
            string hash;

            // Records the total number of header files found, including ones already loaded, so
            // messageCount reflects the whole spool rather than new arrivals.
            this.messageCount = files.Length;

            foreach (string fileName in files)
            {
                // Each header is checked and added under the lock, so a concurrent remove cannot
                // come between the check and the add.
                hash = SpoolMessage.GetHashKey(fileName);
                
                lock (deliveryLocker)
                {
                    if (!deliveryDict.ContainsKey(hash))
                    {
                        spoolMessage = new SpoolMessage(fileName);
                        if (spoolMessage != null)
                        {
                            if (log != null)
                                log.Add(string.Format("[{2}] Delivery started for {0} at {1}", spoolMessage.HeaderFile.ReturnPath, DateTime.Now.ToLongTimeString(), spoolMessage.ID), LogLevels.Normal);

                            AddSpoolMessage(spoolMessage);
                        }

                        // Stops loading once more than 50000 messages are in memory. Headers not
                        // reached stay on disk and are picked up on a later pass, after some
                        // messages are removed.
                        if (this.deliveryList.Count > 50000)
                            break;
                    }
                }
            }
            
            // Refreshes the proc folder count used by GetDecludeMessageCount. A missing folder
            // leaves the previous count.
            if (mailman.settings.spamCheckDeclude.Enabled || mailman.settings.SpamCheckSettings.useProcFolder)
			{
				try
				{
					string path = Path.Combine(this.spoolManager.Path, "proc");
					if (Directory.Exists(path))
					{
						files = Directory.GetFiles(path, "*.hdr");
						decludeMessageCount = files.Length;
					}
				}
				catch { }
            }
        }

        private void DeliverMessages()
        {
			// Works on a snapshot, so messages added or removed during the pass do not disturb the
			// loop.
			SpoolMessage[] spoolMessages = this.SpoolMessages;
            SpoolMessage spoolMessage = null;
            string id = "";
            
            // Walks from the newest-loaded message back to the oldest, and stops before the next
            // message once isRunning is cleared.
            for (int i = spoolMessages.Length - 1; i >= 0; i--)
            {
                if (isRunning == false)
                    return;
                
                spoolMessage = spoolMessages[i];
                try
                {
                    id = spoolMessage.ID;
                    ProcessMessage(spoolMessage);
                }
                catch (Exception e)
                {
                    if (log != null)
                        log.Add(string.Format("[{2}] Exception: {0}\r\n{1}", e.Message, e.StackTrace, id), LogLevels.Normal);

                    // A failure counts as a relay attempt. With the default offsets of 10, 10, 20
                    // and 60 minutes, the first failure makes RelayAttempts 1 and schedules the
                    // next try 10 minutes later. The fourth makes it 4, which is not below the
                    // length 4, so the message is removed and its files deleted.
                    if (++spoolMessage.RelayAttempts < retryOffsets.Length)
                        spoolMessage.NextRelayAttempt = DateTime.Now + retryOffsets[spoolMessage.RelayAttempts];
                    else
                        RemoveSpoolMessage(spoolMessage);
                    
                    // A message whose body or header file has disappeared cannot be retried, so it
                    // is removed whatever the attempt count.
                    if (!File.Exists(spoolMessage.MessageFilePath) || !File.Exists(spoolMessage.HeaderFilePath))
                        RemoveSpoolMessage(spoolMessage);
                }
            }
        }

        private void ProcessMessage(SpoolMessage spoolMessage)
        {
            // One call moves a message as far as it can go in this pass. Killed, failed or
            // finished messages are removed at once.
            if (spoolMessage.Kill || spoolMessage.Failed || spoolMessage.IsFinished)
            {
                RemoveSpoolMessage(spoolMessage);
                return;
            }
            
            // A message still being written past the writeTimeOut cut-off (two hours old with the
            // usual settings) is treated as abandoned and removed.
            if (spoolMessage.IsWriting && this.writeTimeOut > spoolMessage.CreationDate)
            {
                RemoveSpoolMessage(spoolMessage);
                return;
            }

            // These states mean another party owns the message for now: the writer, the spam
            // queue, the remote queue or a throttle. The message is left untouched until a later
            // pass.
            if (spoolMessage.IsWriting || 
                spoolMessage.DeliveryStatus == DeliveryStatus.SpamCheckProcessing || 
                spoolMessage.DeliveryStatus == DeliveryStatus.RemoteDeliveryProcessing ||
                spoolMessage.IsThrottled)
                    return;

            // First sight of the message. An oversized message is bounced for every recipient
            // here. The pass then goes on to the spam monitors and a short delay before the spam
            // check.
            if (spoolMessage.DeliveryStatus == DeliveryStatus.Creation)
            {
                if (ViolatesSizeLimit(spoolMessage))
                {
                    List<Recipient> bounceRecipients = new List<Recipient>();
                    foreach (Recipient recipient in spoolMessage.LocalRecipients)
                        bounceRecipients.Add(recipient);
                    foreach (Recipient recipient in spoolMessage.RemoteRecipients)
                        bounceRecipients.Add(recipient);

                    this.Bounce(spoolMessage, bounceRecipients, BounceReason.SizeLimitExceeded);
                }
                
                // Each monitor counts this message once, since the Creation state is left right
                // after.
                if (this.spamMonitors.Length > 0)
                {
                    foreach (SpamMonitor spamMonitor in this.spamMonitors)
                        spamMonitor.Add(spoolMessage.HeaderFile.ReturnPath, (int)spoolMessage.Size, spoolMessage.RemoteRecipients.Count);
                }

                spoolMessage.DeliveryStatus = DeliveryStatus.Delay;
                // Example: relayInterval 5000 sets Delay to now plus 4900 ms, and the message
                // waits in Delay until the tick count passes that value.
                spoolMessage.Delay = Environment.TickCount + this.virusCheckDelay - 100;
            }

            if (spoolMessage.DeliveryStatus == DeliveryStatus.Delay)
            {
                if (spoolMessage.Delay > Environment.TickCount)
                    return;
                
                spoolMessage.DeliveryStatus = DeliveryStatus.SpamCheck;
            }

            // Priority is settled once, before the spam check, so both queues see it.
            if (!spoolMessage.PriorityDetermined)
                this.SetPriority(spoolMessage);

            // Handing the message to the spam queue ends this call. The SpamCheckProcessing status
            // keeps later passes away until that status is changed.
            if (spoolMessage.DeliveryStatus == DeliveryStatus.SpamCheck)
            {
                spoolMessage.DeliveryStatus = DeliveryStatus.SpamCheckProcessing;
                spamCheckQueue.AddMessage(spoolMessage);
                return;
            }
            
            // A message that reaches local delivery without its body file cannot be delivered and
            // is removed.
            if (spoolMessage.DeliveryStatus == DeliveryStatus.LocalDelivery)
            {
                if (!File.Exists(spoolMessage.MessageFilePath))
                {
                    RemoveSpoolMessage(spoolMessage);
                    return;
                }
            }
            
            // Postmaster copies are handled before recipients, so a postmaster recipient added
            // here is part of this pass's delivery.
            if (spoolMessage.DeliverToPostmaster)
                DeliverToPostmaster(spoolMessage);

            // The "all" archive tag is recorded on the message, so the incoming and outgoing
            // checks store a message in that archive at most once, even across passes.
            if (spoolMessage.LocalRecipients.Count > 0)
            {
                spoolMessage.DeliveryStatus = DeliveryStatus.LocalDelivery;

                if (mailman.settings.ArchiveSettings.archiveAllIncomingMessages)
                {
					if (!spoolMessage.IsArchived("all"))
						Archive(spoolMessage, mailman.settings.PathSettings.archivePath, @"all");
                }
                
                DoLocalDelivery(spoolMessage);
				
				// If local recipients are still pending on a later pass, the check above sets
				// LocalDelivery again before any remote attempt.
				spoolMessage.DeliveryStatus = DeliveryStatus.RemoteDelivery;
            }

            // Remote recipients are sent only once NextRelayAttempt has passed.
            // RemoteDeliveryFinished pushes that time forward after each attempt.
            if (spoolMessage.RemoteRecipients.Count > 0 && DateTime.Now > spoolMessage.NextRelayAttempt)
            {
                SetRetryPriority(spoolMessage);
                spoolMessage.DeliveryStatus = DeliveryStatus.RemoteDelivery;

				if (mailman.settings.ArchiveSettings.archiveAllOutgoingMessages)
                {
					if (!spoolMessage.IsArchived("all"))
						Archive(spoolMessage, mailman.settings.PathSettings.archivePath, @"all");
                }

                // A throttled message keeps the RemoteDelivery status and is tried again on a
                // later pass. The throttle test comes after the archive step.
                if (spoolMessage.IsThrottled)
                    return;

                if (spoolMessage.RemoteRecipients.Count > 0)
                {
                    // The message is marked as processing before it is queued, so the next pass
                    // cannot queue it twice while the remote session runs. RemoteDeliveryFinished
                    // reports the outcome.
                    spoolMessage.DeliveryStatus = DeliveryStatus.RemoteDeliveryProcessing;
                    DoRemoteDelivery(spoolMessage);
                    return;
                }
            }

            // Reached when no remote attempt was started in this call. A message whose recipients
            // are all complete is removed.
            if (spoolMessage.IsFinished)
                RemoveSpoolMessage(spoolMessage);
        }
        #region Priority
        private void SetRetryPriority(SpoolMessage spoolMessage)
        {
            string authenticatedAddress = "";
            try
            {
                // Runs before each remote attempt. Only authenticated mail on enterprise servers
                // from a local sender of a known domain is considered, and only the retry-based
                // rule applies. In every other case the priority set earlier is kept.
                if (!mailman.IsEnterprise || !spoolMessage.HeaderFile.IsAuthenticated)
                    return;
                
                if (!GetLocalAuthenticatedSenderAddress(spoolMessage, out authenticatedAddress))
                    return;

                Domain domain = null;
                string domainName = Parser.StripDomain(authenticatedAddress);

                if (domainName.Length == 0 || !mailman.GetDomain(domainName, out domain))
                    return;
                
                if (TrySetPriorityByRetryAttempt(spoolMessage, domain))
                    return;
            }
            catch (Exception ex)
            {
                if (log != null)
                    log.Add(string.Format("[{0}] Exception: {1}", spoolMessage.ID, ex.Message), LogLevels.Normal);
            }
        }
        
        private void SetPriority(SpoolMessage spoolMessage)
        {
            try
            {
                // Precedence: a per-user override, then the sender's domain rules by retry count,
                // message type and size, then the domain's default priority. Anything else,
                // including an exception, ends with priority 5.
                if (!mailman.IsEnterprise || !spoolMessage.HeaderFile.IsAuthenticated)
                {
                    spoolMessage.Priority = 5;
                    return;
                }

                string authenticatedSenderAddress = "";
                bool isLocal = GetLocalAuthenticatedSenderAddress(spoolMessage, out authenticatedSenderAddress);

                // The user override is tried before the local-sender test, so it also applies to
                // authenticated senders that are not local.
                if (TrySetPriorityByUserOverride(spoolMessage, authenticatedSenderAddress))
                    return;

                if (!isLocal)
                {
                    spoolMessage.Priority = 5;
                    return;
                }

                Domain domain = null;
                string domainName = Parser.StripDomain(authenticatedSenderAddress);

                if (domainName.Length == 0 || !mailman.GetDomain(domainName, out domain))
                {
                    spoolMessage.Priority = 5;
                    return;
                }

                if (TrySetPriorityByRetryAttempt(spoolMessage, domain))
                    return;

                if (TrySetPriorityByMessageType(spoolMessage, domain))
                    return;

                if (TrySetPriorityByMessageSize(spoolMessage, domain))
                    return;
                
                if (domain.settings.messagePriorityEnabled)
                {
                    spoolMessage.Priority = domain.settings.messagePriority;
                    return;
                }
            }
            catch (Exception ex)
            {
                if (log != null)
                    log.Add(string.Format("[{0}] Exception: {1}", spoolMessage.ID, ex.Message), LogLevels.Normal);
            }

            spoolMessage.Priority = 5;
        }

        private bool GetLocalAuthenticatedSenderAddress(SpoolMessage spoolMessage, out string authenticatedSenderAddress)
        {
            authenticatedSenderAddress = "";

            if (spoolMessage.HeaderFile.IsAuthenticated)
            {
                authenticatedSenderAddress = spoolMessage.HeaderFile.AuthenticatedUser.Trim();

                // "bypass" stands in for a user, and the return path is then taken as the sender.
                // This is how spool files written with "auth: bypass" by
                // spamMonitor_spamAlertEvent are attributed.
                if (authenticatedSenderAddress.ToLowerInvariant() == "bypass")
                    authenticatedSenderAddress = spoolMessage.HeaderFile.ReturnPath;

                // The address is returned even when it is not local, so callers can still use it
                // for a user override.
                return mailman.IsLocalAddress(authenticatedSenderAddress);
            }

            return false;
        }

        private bool TrySetPriorityByUserOverride(SpoolMessage spoolMessage, string authenticatedUserAddress)
        {
            if (spoolMessage.HeaderFile.IsAuthenticated)
            {
                PriorityOverride priorityOverride = mailman.PriorityOverrides.GetPriorityOverride(authenticatedUserAddress);
                if (priorityOverride != null)
                {
                    spoolMessage.Priority = priorityOverride.priority;
                    return true;
                }
            }

            return false;
        }

        private bool TrySetPriorityByRetryAttempt(SpoolMessage spoolMessage, Domain domain)
        {
            if (spoolMessage.HeaderFile.Retrys > 0)
            {
                // Retry rules are compared against the configured number minus one, and the second
                // rule is tested first. Example: with CustomRetry2Number 3 enabled, a header with
                // Retrys 2 takes the second retry priority; with Retrys 1 only the first rule can
                // match.
                if (spoolMessage.HeaderFile.Retrys >= domain.settings.messagePriority_CustomRetry2Number - 1 && domain.settings.messagePriority_CustomRetry2PriorityEnabled)
                {
                    spoolMessage.Priority = domain.settings.messagePriority_CustomRetry2Priority;
                    return true;
                }
                else if (spoolMessage.HeaderFile.Retrys >= domain.settings.messagePriority_CustomRetry1Number - 1 && domain.settings.messagePriority_CustomRetry1PriorityEnabled)
                {
                    spoolMessage.Priority = domain.settings.messagePriority_CustomRetry1Priority;
                    return true;
                }
            }

            return false;            
        }

        private bool TrySetPriorityByMessageType(SpoolMessage spoolMessage, Domain domain)
        {
            // Only four message types have their own priority. Other types fall through to the
            // size rule.
            switch (spoolMessage.HeaderFile.MessageType)
            {
                case SpoolMessageType.AutoResponse:
                    if (domain.settings.messagePriority_AutoResponderPriorityEnabled)
                    {
                        spoolMessage.Priority = domain.settings.messagePriority_AutoResponderPriority;
                        return true;
                    }
                    break;

                case SpoolMessageType.EmailReport:
                    if (domain.settings.messagePriority_EmailReportPriorityEnabled)
                    {
                        spoolMessage.Priority = domain.settings.messagePriority_EmailReportPriority;
                        return true;
                    }
                    break;
                
                case SpoolMessageType.EventEmail:
                    if (domain.settings.messagePriority_EventEmailPriorityEnabled)
                    {
                        spoolMessage.Priority = domain.settings.messagePriority_EventEmailPriority;
                        return true;
                    }
                    break;
                
                case SpoolMessageType.MailingList:
                    if (domain.settings.messagePriority_MailingListPriorityEnabled)
                    {
                        spoolMessage.Priority = domain.settings.messagePriority_MailingListPriority;
                        return true;
                    }
                    break;
            }

            return false;
        }

        private bool TrySetPriorityByMessageSize(SpoolMessage spoolMessage, Domain domain)
        {
            if (domain.settings.messagePriority_SizeThresholdEnabled)
            {
                // Uses whole megabytes, truncated: a 2.9 MB message counts as 2 and does not reach
                // a threshold of 3.
                int sizeInMB = (int)(spoolMessage.Size / (1024 * 1024));
                if (sizeInMB >= domain.settings.messagePriority_SizeThreshold)
                {
                    spoolMessage.Priority = domain.settings.messagePriority_SizeThresholdPriority;
                    return true;
                }
            }

            return false;
        }
        #endregion

        private void Archive(SpoolMessage spoolMessage, string archivePath, string archiveName)
        {
            try
            {
                MessageArchive messageArchive = null;
                // Looks up the archive by name; an unknown name does nothing.
                if (!MessageArchiveManager.TryGetArchive(archiveName, out messageArchive))
                    return;

                messageArchive.ArchiveMessage(spoolMessage.MessageFilePath, spoolMessage.HeaderFile.ReturnPath, spoolMessage.Message);
                // Adding the name afterwards is what makes IsArchived true. A failed archive
                // attempt is therefore tried again the next time a caller checks.
                spoolMessage.AddArchive(archiveName);
            }
            catch (Exception e)
            {
                if (log != null)
                    log.Add(e.Message + "\r\n" + e.StackTrace, LogLevels.Normal);
            }
        }

        /// <summary>
        /// Delivers to each local recipient in turn. A recipient whose mailbox is locked, or whose
        /// processing throws while the files remain, is left incomplete for a later pass. Bounces
        /// raised by filter actions are gathered and sent as one bounce at the end.
        /// </summary>
        private void DoLocalDelivery(SpoolMessage spoolMessage)
		{
            BounceAddressDetails bad = default(BounceAddressDetails);

            List<Recipient> bounceRecipientList = new List<Recipient>();
            LocalRecipient localRecipient;
            MailingListManager listManager = null;
            InheritedRecipientSettings forwardRecipientSettings;
            bool isBounceAllowed = true;
            bool isBounceDetermined = false;
            
			if (spoolMessage.LocalRecipients.Count == 0)
            {
                if (log != null)
                    log.Add(string.Format("[{0}] No local recipients found", spoolMessage.ID));
                
                return;
            }

            // The recipients are copied first because catch-all and forward handling add
            // recipients to the spool message during the loop. Recipients added this way are not
            // visited by this call.
            LocalRecipient[] localRecipients = new LocalRecipient[spoolMessage.LocalRecipients.Count];

            for (int i = 0; i < spoolMessage.LocalRecipients.Count; i++)
                localRecipients[i] = (LocalRecipient)spoolMessage.LocalRecipients[i];

            for (int j = 0; j < localRecipients.Length; j++)
            {
                try
                {
                    localRecipient = localRecipients[j];
                
                    if (log != null)
                        log.Add(string.Format("[{0}] Starting local delivery to {1}", spoolMessage.ID, localRecipient.RecipientAddress));

                    // The archive and quota checks run only for a recipient with a user, domain
                    // and mailbox manager, and only for messages without the size-limit header.
                    if (localRecipient.User != null && localRecipient.Domain != null && localRecipient.MailboxManager != null && spoolMessage.Message.Header["X-ZallaLio-SizeLimitExceeded"].Trim().Length == 0)
                    {
                        // Incoming archiving follows the recipient's domain rule; outgoing
                        // archiving below follows the authenticated sender's domain rule. Each
                        // rule archives once per message, keyed by the rule's domain.
                        MessageArchiveRule archiveRule = GetMessageArchiveRule(localRecipient.DomainName);
                        if (archiveRule != null && archiveRule.incoming && !spoolMessage.IsArchived(archiveRule.domain))
                        {
                            if (log != null)
                                log.Add(string.Format("[{0}] Archiving Message Per Domain Archive Rule (Archive Path {1})", spoolMessage.ID, archiveRule.archivePath), LogLevels.Detailed);

                            this.Archive(spoolMessage, archiveRule.archivePath, archiveRule.domain);
                        }

                        archiveRule = GetMessageArchiveRule(spoolMessage.HeaderFile.AuthenticatedUserDomain);
                        if (archiveRule != null && archiveRule.outgoing && !spoolMessage.IsArchived(archiveRule.domain))
                        {
                            if (log != null)
                                log.Add(string.Format("[{0}] Archiving Message Per User Archive Rule (Archive Path {1})", spoolMessage.ID, archiveRule.archivePath), LogLevels.Detailed);

                            this.Archive(spoolMessage, archiveRule.archivePath, archiveRule.domain);
                        }

                        // Mailbox size in bytes is converted to whole megabytes and compared with
                        // the user's limit in megabytes. Example: 524,288,000 bytes is 500 MB,
                        // which meets a limit of 500, so the message is refused. A limit of 0
                        // disables the check.
                        if (localRecipient.User.maxMailboxSize > 0 && localRecipient.MailboxManager.Size / 1024 / 1024 >= localRecipient.User.maxMailboxSize)
                        {
                            if (log != null)
                                log.Add(string.Format("[{0}] Checking mailbox size limit", spoolMessage.ID), LogLevels.Detailed);

                            // Recipients reached through a catch-all are not bounced unless system
                            // responses to catch-all messages are allowed. The alert and the
                            // completion happen either way.
                            if (!localRecipient.irs.catchAllDescendant || mailman.settings.DeliverySettings.allowSystemResponsesToCatchallMessages)
                            {
                                if (log != null)
                                    log.Add(string.Format("[{0}] Bouncing ", spoolMessage.ID), LogLevels.Detailed);

                                this.Bounce(spoolMessage, localRecipient, BounceReason.MailboxSizeLimitExceeded);
                            }

                            UserSizeLimitExceeded(localRecipient.RecipientAddress);
                            spoolMessage.RecipientCompleted(localRecipient);

                            continue;
                        }

                        // Domain.Size is divided by 1024 before the comparison with maxSize. A
                        // maxSize of 0 disables the check.
                        if (localRecipient.Domain.settings.maxSize > 0 && localRecipient.Domain.Size / 1024 >= localRecipient.Domain.settings.maxSize)
                        {
                            if (!localRecipient.irs.catchAllDescendant || mailman.settings.DeliverySettings.allowSystemResponsesToCatchallMessages)
                                this.Bounce(spoolMessage, localRecipient, BounceReason.DomainSizeLimitExceeded);

                            DomainSizeLimitExceeded(StripDomain(localRecipient.RecipientAddress));
                            spoolMessage.RecipientCompleted(localRecipient);

                            continue;
                        }
                    }

                    // With no user, the address is a list command, a list bounce, a list, or an
                    // unknown address that goes to the catch-all, the postmaster rule or a bounce.
                    if (localRecipient.User == null)
                    {
                        // Each list branch completes the recipient in a finally block. A failure
                        // inside list processing still marks the recipient done, so it is not
                        // processed again.
                        if (mailman.IsCommandAddress(localRecipient.RecipientAddress))
                        {
                            try
                            {
                                if (log != null)
                                    log.Add(string.Format("[{0}] Processing list command for the {1} mailing list", spoolMessage.ID, localRecipient.RecipientAddress), LogLevels.Detailed);

                                MailingList.MailingListProcessor.ProcessCommand(spoolMessage.Message, localRecipient.RecipientAddress, spoolMessage.HeaderFile.AuthenticatedUser);
                            }
                            finally
                            {
                                RecipientCompleted(spoolMessage, localRecipient, CompletionResult.Delivered, RecipientType.Local);
                            }
                            
                            continue;
                        }
                        else if (mailman.IsListBounce(localRecipient.RecipientAddress, spoolMessage.Message, out bad))
                        {
                            // IsListBounce fills bad with the list and domain names, and the
                            // processor is built for that list's address.
                            try
                            {
                                string listAddress = string.Format("{0}@{1}", bad.ListName, bad.DomainName);
                                MailingList.MailingListProcessor listProcessor = new MailingList.MailingListProcessor(spoolMessage, localRecipient.Domain.directory, listAddress);
                                listProcessor.ProcessBounce(bad);
                            }
                            finally
                            {
                                RecipientCompleted(spoolMessage, localRecipient, CompletionResult.Delivered, RecipientType.Local);
                            }
                            
                            continue;
                        }
                        else if (mailman.IsList(localRecipient.RecipientAddress))
                        {
                            try
                            {
                                // A list message with an empty return path is not distributed; the
                                // list moderator is added as a recipient of the message instead.
                                if (spoolMessage.HeaderFile.ReturnPath.Trim().Length == 0)
                                {
                                    if (mailman.GetMailingListManager(localRecipient.RecipientAddress, out listManager))
                                        spoolMessage.AddRecipient("", listManager.List.ModeratorAddress, listManager.List.ModeratorAddress);
                                }
                                else
                                {
                                    if (log != null)
                                        log.Add(string.Format("[{0}] Processing Mailing List: {1}", spoolMessage.ID, localRecipient.RecipientAddress), LogLevels.Detailed);

                                    MailingList.MailingListProcessor mailingListProcessor = new MailingList.MailingListProcessor(spoolMessage, localRecipient.Domain.directory, localRecipient.RecipientAddress);
                                    mailingListProcessor.Process();
                                }
                            }
                            finally
                            {
                                RecipientCompleted(spoolMessage, localRecipient, CompletionResult.Delivered, RecipientType.Local);
                            }
                            
                            continue;
                        }
                        else
                        {
                            // CatchAll returns the alias targets only when the domain's catch-all
                            // is enabled and its alias exists.
                            string[] catchAllList = CatchAll(localRecipient.Domain);

                            // Each catch-all target is added as a forward marked as a catch-all
                            // descendant. That mark later suppresses bounces and autoresponses for
                            // those copies unless settings allow them. A failure to add one target
                            // is logged, and the rest are still added.
                            if (catchAllList.Length > 0)
                            {
                                forwardRecipientSettings = new InheritedRecipientSettings();
                                forwardRecipientSettings.isForward = true;
                                forwardRecipientSettings.fwdDomain = localRecipient.Domain.name;
                                forwardRecipientSettings.catchAllDescendant = true;
                                foreach (string catchAllDest in catchAllList)
                                {
                                    try
                                    {
                                        spoolMessage.AddRecipient(localRecipient.Domain.CatchAllAddress, catchAllDest, localRecipient.RecipientAddress, forwardRecipientSettings);
                                    }
                                    catch (Exception ex)
                                    {
                                        if (log != null)
                                            log.Add(string.Format("[{0}] Exception adding catch all recipients: {1}", spoolMessage.ID, ex.ToString()));
                                    }
                                }

                                // The unknown recipient itself gets a single Delete action, so it
                                // falls through to the action loop and is marked deleted and
                                // completed. LoadFilterActions is skipped because actions are now
                                // loaded.
                                localRecipient.LoadActions(new ContentFilterAction2[1] { new ContentFilterAction2(true, ContentFilterActionType2.Delete, "") });
                                
                                if (log != null)
                                    log.Add(string.Format("[{0}] recipient {1} does not exist.  Message directed to the domains catchall.", spoolMessage.ID, localRecipient.RecipientAddress), LogLevels.Detailed);
                            }
                            else if (localRecipient.RecipientAddress.ToLowerInvariant().StartsWith("postmaster@"))
                            {
                                // An unknown postmaster address with no catch-all is deleted
                                // silently rather than bounced.
                                localRecipient.LoadActions(new ContentFilterAction2[1] { new ContentFilterAction2(true, ContentFilterActionType2.Delete, "") });                                
                            }
                            else 
                            {
                                // Any other unknown address is bounced. The finally block
                                // completes the recipient even if the bounce throws.
                                try
                                {
                                    this.Bounce(spoolMessage, localRecipient, BounceReason.RecipientDoesNotExist);
                                }
                                finally
                                {
                                    RecipientCompleted(spoolMessage, localRecipient, CompletionResult.Bounced, RecipientType.Local);
                                }

                                continue;
                            }
                        }
                    }

                    // Whether actions were already loaded is recorded before the global subject
                    // filter adds its action, so that action does not stop the normal filter
                    // actions from loading.
                    bool filterActionsLoaded = localRecipient.deliveryActions != null;
                    if (mailman.settings.SysAdminSettings.globalFilter_EnableSubjectFilter)
                        this.LoadGlobalFilterActions(spoolMessage, localRecipient);

                    bool deletedOrForwarded = false;
                    if (!filterActionsLoaded)
                        this.LoadFilterActions(spoolMessage, localRecipient);

                    // First pass over the actions: deletion and header edits. Header changes are
                    // made here, before any forward or folder delivery in the second pass, so the
                    // edited header reaches forwarded copies and the stored message.
                    foreach (DeliveryAction deliveryAction in localRecipient.deliveryActions)
                    {
                        if (!deliveryAction.isCompleted)
                        {
                            switch (deliveryAction.action.type)
                            {
                                case ContentFilterActionType2.Delete:
                                    deletedOrForwarded = deliveryAction.isCompleted = localRecipient.deleted = true;
                                    break;
                                
                                // The prefix is added once; if the subject already contains the
                                // argument it is left alone. Example: argument "[SPAM]" and
                                // subject "Hello" give "[SPAM] Hello".
                                case ContentFilterActionType2.PrefixSubject:
                                    if (localRecipient.customHeader == null)
                                        localRecipient.customHeader = new EvbeDex.ZallaLio.Mime.RFC2822Header(spoolMessage.Message.Header.ToString());
                                    
                                    if (deliveryAction.action.argument.Length > 0 && localRecipient.customHeader["subject"].IndexOf(deliveryAction.action.argument) == -1)
                                        localRecipient.customHeader["subject"] = string.Format("{0} {1}", deliveryAction.action.argument, localRecipient.customHeader["subject"]);

                                    deliveryAction.isCompleted = true;
                                    break;

                                // The argument has the form "Name:value", and the text before the
                                // first colon is the header name. An argument with no colon, or
                                // one starting with a colon, changes nothing, but the action still
                                // counts as completed.
                                case ContentFilterActionType2.AddHeader:
                                    if (localRecipient.customHeader == null)
                                        localRecipient.customHeader = new EvbeDex.ZallaLio.Mime.RFC2822Header(spoolMessage.Message.Header.ToString());

                                    int index = deliveryAction.action.argument.IndexOf(":");
                                    if (index > 0)
                                    {
                                        string headerName = deliveryAction.action.argument.Substring(0, index);
                                        string contents = deliveryAction.action.argument.Substring(index + 1);
                                        localRecipient.customHeader[headerName] = contents;
                                    }

                                    deliveryAction.isCompleted = true;
                                    break;
                            }
                        }
                    }
                    
                    // Second pass: bounces, copies, forwards and folder delivery. deliveryLocked
                    // records that a folder delivery found the mailbox busy.
                    bool deliveryLocked = false;
                    foreach (DeliveryAction deliveryAction in localRecipient.deliveryActions)
                    {
                        if (!deliveryAction.isCompleted)
                        {
                            switch (deliveryAction.action.type)
                            {
                                // A recipient is bounced at most once. IsBounceAllowed is
                                // evaluated on the first bounce action and reused for the rest of
                                // this message.
                                case ContentFilterActionType2.Bounce:
                                    if (localRecipient.bounced)
                                        continue;

                                    if (!isBounceDetermined)
                                    {
                                        isBounceAllowed = IsBounceAllowed(spoolMessage);
                                        isBounceDetermined = true;
                                    }

                                    if (isBounceAllowed)
                                    {
                                        if (!localRecipient.irs.catchAllDescendant || mailman.settings.DeliverySettings.allowSystemResponsesToCatchallMessages)
                                        {
                                            localRecipient.bounced = true;
                                            bounceRecipientList.Add(localRecipient);
                                        }
                                    }

                                    deletedOrForwarded = deliveryAction.isCompleted = true;
                                    break;

                                // Adds the argument as an extra recipient with the original return
                                // path, and counts the data as sent by the sender.
                                case ContentFilterActionType2.CopyToAddress:
                                    spoolMessage.AddRecipient(spoolMessage.HeaderFile.ReturnPath, deliveryAction.action.argument, "");
                                    this.ReportDataSent(spoolMessage, 1);
                                    break;

                                case ContentFilterActionType2.Forward:
                                    {
                                        string recipientAddress = deliveryAction.action.argument;
                                        string recipientDomain = StripDomain(recipientAddress);
                                        
                                        bool allowForward = true;
                                        // The forward blacklist is checked against the target
                                        // domain unless the recipient's domain bypasses it. A
                                        // blocked forward raises a forward-prohibited notice and
                                        // still completes the action.
                                        if (!localRecipient.Domain.settings.bypassForwardBlackList && mailman.settings.forwardBlackList.IsBlackListed(recipientDomain))
                                        {
                                            allowForward = false;
                                            ForwardProhibited("", localRecipient.DomainName, recipientAddress, ForwardType.DomainContentFilter);
                                        }

                                        if (allowForward)
                                        {
                                            forwardRecipientSettings = new InheritedRecipientSettings();
                                            forwardRecipientSettings.isForward = true;
                                            forwardRecipientSettings.fwdDomain = localRecipient.DomainName;

                                            try
                                            {
												spoolMessage.AddRecipient(localRecipient.RecipientAddress, deliveryAction.action.argument, "", forwardRecipientSettings);
                                            }
                                            catch (Exception ex)
                                            {
                                                if (log != null)
                                                    log.Add(string.Format("[{0}] Exception adding forward recipient: {1}", spoolMessage.ID, ex.ToString()));
                                            }

                                            this.ReportDataSent(spoolMessage, 1);
                                            
                                            // The new recipient inherits the filter flags and the
                                            // edited header, so filters that already ran for this
                                            // copy are not run again. If the argument is an alias,
                                            // no recipient has that address, and the settings go
                                            // to each alias target already on the message instead.
                                            Recipient targetRecipient = spoolMessage.GetRecipient(deliveryAction.action.argument);
                                            if (targetRecipient != null)
                                            {
                                                CopyRecipientSettings(localRecipient, targetRecipient);
                                            }
                                            else
                                            {
                                                Alias targetAlias = null;
                                                if (mailman.GetAlias(deliveryAction.action.argument, out targetAlias))
                                                {
                                                    string[] aliasTargets = targetAlias.AliasTargetList;
                                                    foreach (string aliasTargetAddress in aliasTargets)
                                                    {
                                                        targetRecipient = spoolMessage.GetRecipient(aliasTargetAddress);
                                                        if (targetRecipient != null)
                                                        {
                                                            CopyRecipientSettings(localRecipient, targetRecipient);
                                                        }
                                                    }
                                                }
                                            }

                                            localRecipient.forwarded = true;
                                        }
                                        else
                                        {
                                            if (log != null)
                                                log.Add(string.Format("[{0}] Forwarding to '{1}' is not allowed", spoolMessage.ID, recipientDomain), LogLevels.Detailed);
                                        }

                                        deletedOrForwarded = deliveryAction.isCompleted = true;
                                        break;
                                    }
                                // Folder delivery is skipped for a recipient already marked
                                // deleted.
                                case ContentFilterActionType2.MoveToFolder:

                                    if (!localRecipient.deleted)
                                    {
                                        if (localRecipient.User != null)
                                        {
                                            string deliveryFolder = deliveryAction.action.argument;

                                            // Choosing the folder: a default action honours a
                                            // folder named in the header file. Otherwise plus
                                            // addressing may pick the folder named after the plus
                                            // part of the address.
                                            if (deliveryAction.action.isDefaultAction &&
                                                spoolMessage.HeaderFile.DeliverToFolder.HasValue())
                                            {
                                                deliveryFolder = spoolMessage.HeaderFile.DeliverToFolder;
                                            }
                                            else if (localRecipient.User.Settings.plusAddressingEnabled && localRecipient.mailboxName != "")
                                            {
                                                // With an empty plus-folder setting, the plus folder
                                                // is used only if it already exists.
                                                if (localRecipient.User.Settings.plusAddressingFolder == "")
                                                {
                                                    MailboxManager mbm;
                                                    mailman.GetMailboxManager(localRecipient.RecipientAddress, out mbm);
                                                    if (mbm.GetMailbox(localRecipient.mailboxName) != null)
                                                        deliveryFolder = localRecipient.mailboxName;
                                                }
                                                else if (localRecipient.User.Settings.plusAddressingFolder == "autocreate")
                                                {
                                                    // With "autocreate", a missing plus folder is
                                                    // created only if the oldest of the last ten
                                                    // creation times is more than six hours ago.
                                                    // Example: ten folders created in the past six hours
                                                    // send the eleventh new name to the inbox.
                                                    MailboxManager mbm;
                                                    mailman.GetMailboxManager(localRecipient.RecipientAddress, out mbm);
                                                    bool recipientMailboxNotFound = (mbm.GetMailbox(localRecipient.mailboxName) == null);

                                                    if (recipientMailboxNotFound)
                                                    {
                                                        if (localRecipient.User.Settings.plusCreationTimes[0] > DateTime.Now.AddHours(-6))
                                                        {
                                                            deliveryFolder = "inbox";
                                                        }
                                                        else
                                                        {
                                                            deliveryFolder = localRecipient.mailboxName;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        deliveryFolder = localRecipient.mailboxName;
                                                    }

                                                    // Each miss shifts the ten-slot window down by one
                                                    // and records now in the last slot, even when the
                                                    // message went to the inbox instead.
                                                    if (recipientMailboxNotFound)
                                                    {
                                                        for (int i = 0; i < 9; i++)
                                                            localRecipient.User.Settings.plusCreationTimes[i] = localRecipient.User.Settings.plusCreationTimes[i + 1];

                                                        localRecipient.User.Settings.plusCreationTimes[9] = DateTime.Now;
                                                    }
                                                }
                                                else
                                                {
                                                    // Any other plus-folder setting names a fixed
                                                    // folder, used only when the action targets the
                                                    // inbox.
                                                    if (deliveryAction.action.argument.ToLowerInvariant() == "inbox")
                                                        deliveryFolder = localRecipient.User.Settings.plusAddressingFolder;
                                                }
                                            }

                                            // Characters that could escape or break a folder path
                                            // are removed. Example: "../Work" loses the slash to
                                            // become "..Work", then loses the ".." to become
                                            // "Work".
                                            deliveryFolder = deliveryFolder
                                                .Replace("\"", "")
                                                .Replace("?", "")
                                                .Replace(":", "")
                                                .Replace("/", "")
                                                .Replace("*", "")
                                                .Replace("|", "")
                                                .Replace("<", "")
                                                .Replace(">", "")
                                                .Replace("..", "")
                                                .TrimStart('.')
                                                .Trim();
                                            // A name stripped to nothing falls back to Inbox.
                                            if (deliveryFolder == "")
                                                deliveryFolder = "Inbox";
                                            
                                            // DeliverToFolder returns false when the mailbox
                                            // cannot be locked. The action then stays incomplete,
                                            // and deliveryLocked makes the loop skip completion so
                                            // the recipient is retried on a later pass.
                                            if (this.DeliverToFolder(spoolMessage, localRecipient, deliveryFolder))
                                            {
                                                deletedOrForwarded = deliveryAction.isCompleted = localRecipient.delivered = true;
                                            }
                                            else
                                            {
                                                deliveryLocked = true;
                                                if (log != null)
                                                    log.Add(string.Format("[{0}] Delivery attempt to {1} to folder '{2}' failed.  Mailbox is locked.", spoolMessage.ID, localRecipient.RecipientAddress, deliveryFolder), LogLevels.Detailed);
                                            }
                                        }
                                        else
                                        {
                                            // With no user, the message is dropped for that
                                            // recipient and the action completed.
                                            deletedOrForwarded = deliveryAction.isCompleted = localRecipient.deleted = true;
                                            if (log != null)
                                                log.Add(string.Format("[{0}] Delivery attempt to {1} to folder '{2}' failed.  User does not exist.  Message deleted.", spoolMessage.ID, localRecipient.RecipientAddress, deliveryAction.action.argument), LogLevels.Detailed);
                                        }
                                    }

                                    break; 
                            }
                        }
                    }
                    
                    // A locked mailbox leaves the recipient incomplete. Later passes run the loop
                    // again and skip actions whose isCompleted flag is set.
                    if (deliveryLocked)
                        continue;

                    if (localRecipient.User != null)
                    {
                        // With no delete, forward or stored copy yet, the message goes to the
                        // inbox; if that mailbox is locked, the recipient waits for a later pass.
                        // An autoresponse is considered when the message was kept, or was deleted
                        // only because it was forwarded.
                        if (!deletedOrForwarded && !this.DeliverToFolder(spoolMessage, localRecipient, "inbox"))
                            continue;
                        else if (localRecipient.deletedOnForward || !localRecipient.deleted)
                        {
                            if (localRecipient.User.Settings.useAutoResponse)
                                HandleAutoResponse(spoolMessage, localRecipient);
                        }
                    }

                    // Completes the recipient, raises the delivery events and logs the outcome.
                    LocalRecipientCompleted(spoolMessage, localRecipient);

                    if (log != null)
                        log.Add(string.Format("[{0}] End delivery to {1}", spoolMessage.ID, localRecipient.RecipientAddress), LogLevels.Detailed);
                }
                catch (GroupFileCorruptException gfce)
                {
                    // A corrupt group file makes local delivery impossible for this message. The
                    // body and header are copied into a Failed folder beside the spool file,
                    // overwriting earlier copies, and the message is removed. If copying fails,
                    // the message stays for a later pass.
                    if (log != null)
                        log.Add(string.Format("[{0}] Exception: {1}", spoolMessage.ID, gfce.Message), LogLevels.Normal);

                    string path = Path.Combine(Path.GetDirectoryName(spoolMessage.MessageFilePath), "Failed");
                    string newMessageFile = Path.Combine(path, spoolMessage.FileName + ".eml");
                    string newHeaderFile = Path.Combine(path, spoolMessage.FileName + ".hdr");
                    
                    try
                    {
                        Directory.CreateDirectory(path);
                    }
                    catch {}
                    try
                    {
                        File.Copy(spoolMessage.MessageFilePath, newMessageFile, true);
                        File.Copy(spoolMessage.HeaderFilePath, newHeaderFile, true);
                        this.RemoveSpoolMessage(spoolMessage);
                    }
                    catch { }
                }
                catch (Exception e)
                {
                    // When the spool files are gone, the exception is passed up to
                    // DeliverMessages, which removes the message. Otherwise it is logged and the
                    // loop moves on, leaving this recipient incomplete.
                    if (!File.Exists(spoolMessage.MessageFilePath) || !File.Exists(spoolMessage.HeaderFilePath))
                        throw e;

                    if (log != null)
                        log.Add(string.Format("[{2}] Exception: {0}\r\n{1}", e.Message, e.StackTrace, spoolMessage.ID), LogLevels.Normal);
                }
            }

            // All filter bounces for this message go out together as one bounce with the
            // RejectedByRecipient reason.
            if (bounceRecipientList.Count > 0)
                Bounce(spoolMessage, bounceRecipientList, BounceReason.RejectedByRecipient);

            spoolMessage.ReportDeliveries();
        }
        
        private void ReportDataSent(SpoolMessage spoolMessage, int recipientCount)
        {
            try
            {
                // Bytes sent are the message size times the recipient count, cast to int. Example:
                // a 20,000-byte message to one forward adds 20,000.
                int dataSentBytes = (int)(spoolMessage.Size) * recipientCount;
                string senderAddr = "";

                // The sender is the authenticated local user when there is one, otherwise a local
                // return path. Mail from remote senders is not counted.
                if (spoolMessage.HeaderFile.IsAuthenticated && mailman.IsLocalAddress(spoolMessage.HeaderFile.AuthenticatedUser))
                    senderAddr = spoolMessage.HeaderFile.AuthenticatedUser;
                else if (mailman.IsLocalAddress(spoolMessage.HeaderFile.ReturnPath))
                    senderAddr = spoolMessage.HeaderFile.ReturnPath;

                if (senderAddr.Length > 0)
                {
                    mailman.AddMessageDataSentStat(dataSentBytes);

                    string senderDomain = Parser.StripDomain(senderAddr);
                    mailman.AddDomainStat(senderDomain, EvbeDex.ZallaLio.MailStore.Stats.DomainStatType.MessageDataSent, dataSentBytes);

                    mailman.AddUserStat(senderAddr, EvbeDex.ZallaLio.MailStore.Stats.UserStatType.MessageDataSent, dataSentBytes);
                }
            }
            catch { }
        }

        private void CopyRecipientSettings(Recipient srcRecipient, Recipient destRecipient)
        {
            destRecipient.ranGlobalFilter = srcRecipient.ranGlobalFilter;
            // The domain-filter flag is shared only within the same domain, so a forward to
            // another domain still runs that domain's filters. The custom header object itself is
            // shared, not copied.
            if (srcRecipient.DomainName.Trim().ToLowerInvariant() == destRecipient.DomainName.Trim().ToLowerInvariant())
                destRecipient.ranDomainFilter = srcRecipient.ranDomainFilter;
            if (srcRecipient.customHeader != null)
                destRecipient.customHeader = srcRecipient.customHeader;
        }

        private void LoadFilterActions(SpoolMessage spoolMessage, LocalRecipient localRecipient)
        {
            bool skipFiltering = false;
            
            // Virus actions come first, then spam actions. skipFiltering is set when either
            // produced a deciding action: a virus action beyond the two tagging headers, or a spam
            // action other than AddHeader or PrefixSubject.
            ContentFilterAction2[] virusActions = GetVirusFilterAction(spoolMessage, ref skipFiltering);
            ContentFilterAction2[] spamActions = GetSpamFilterAction(spoolMessage, localRecipient, ref skipFiltering);
            ContentFilterAction2[] contentFilterActions = new ContentFilterAction2[0];
            List<ContentFilterAction2> allActions = new List<ContentFilterAction2>(virusActions);
            allActions.AddRange(spamActions);

            localRecipient.LoadActions(allActions.ToArray());
            // Content filters run when nothing deciding was found or no virus or spam action
            // exists. Pending header edits are applied first. Example: a spam action that moves to
            // Junk skips the content filters.
            if (!skipFiltering || allActions.Count == 0)
            {
                this.DoHeaderChanges(spoolMessage, localRecipient, allActions.ToArray());
                contentFilterActions = GetContentFilterAction2(spoolMessage, localRecipient);
                if (contentFilterActions.Length > 0)
                    localRecipient.LoadActions(contentFilterActions);
            }
        }

        private void LoadGlobalFilterActions(SpoolMessage spoolMessage, LocalRecipient localRecipient)
        {
            try
            {
                // Case-insensitive substring match of the configured text against the subject. An
                // empty search text or a missing subject adds nothing; a match adds a move to
                // "Junk E-mail".
                string filterContent = mailman.settings.SysAdminSettings.globalFilter_SubjectSearchText.Trim().ToLowerInvariant();
                string filterHeader = spoolMessage.Message.Header["subject"];

                if (filterHeader == null || filterContent.Length == 0)
                    return;

                filterHeader = filterHeader.Trim().ToLowerInvariant();

                if (filterHeader.IndexOf(filterContent) >= 0)
                {
                    ContentFilterAction2[] actions = new ContentFilterAction2[1];
                    actions[0] = new ContentFilterAction2(true, ContentFilterActionType2.MoveToFolder, "Junk E-mail");
                    localRecipient.LoadActions(actions);
                }
            }
            catch (Exception e)
            {
                if (log != null)
                    log.Add(string.Format("[{2}] {0}\r\n{1}", e.Message, e.StackTrace, spoolMessage.ID), LogLevels.Normal);
            }
        }

        /// <summary>
        /// Applies pending PrefixSubject and AddHeader actions with the same rules as the first
        /// action pass in DoLocalDelivery. It marks them completed so that pass does not repeat
        /// them.
        /// </summary>
        private void DoHeaderChanges(SpoolMessage spoolMessage, LocalRecipient localRecipient, ContentFilterAction2[] actions)
        {
            foreach (DeliveryAction deliveryAction in localRecipient.deliveryActions)
            {
                if (!deliveryAction.isCompleted)
                {
                    switch (deliveryAction.action.type)
                    {
                        case ContentFilterActionType2.PrefixSubject:
                            if (localRecipient.customHeader == null)
                                localRecipient.customHeader = new RFC2822Header(spoolMessage.Message.Header.ToString());

                            if (deliveryAction.action.argument.Length > 0 && localRecipient.customHeader["subject"].IndexOf(deliveryAction.action.argument) == -1)
                                localRecipient.customHeader["subject"] = string.Format("{0} {1}", deliveryAction.action.argument, localRecipient.customHeader["subject"]);

                            deliveryAction.isCompleted = true;
                            break;

                        case ContentFilterActionType2.AddHeader:
                            if (localRecipient.customHeader == null)
                                localRecipient.customHeader = new RFC2822Header(spoolMessage.Message.Header.ToString());

                            int index = deliveryAction.action.argument.IndexOf(":");
                            if (index > 0)
                            {
                                string headerName = deliveryAction.action.argument.Substring(0, index);
                                string contents = deliveryAction.action.argument.Substring(index + 1);
                                localRecipient.customHeader[headerName] = contents;
                            }

                            deliveryAction.isCompleted = true;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Returns a new array holding the first array followed by the second. Lengths 2 and 1 give
        /// 3, in that order.
        /// </summary>
        private ContentFilterAction2[] CombineFilterActions(ContentFilterAction2[] actions1, ContentFilterAction2[] actions2)
        {
            ContentFilterAction2[] finalActions = new ContentFilterAction2[actions1.Length + actions2.Length];

            for (int i = 0; i < actions1.Length; i++)
                finalActions[i] = actions1[i];

            for (int i = 0; i < actions2.Length; i++)
                finalActions[i + actions1.Length] = actions2[i];

            return finalActions;
        }
        
        /// <summary>
        /// Adds forwards, builds the per-recipient header and stores the message. True means the
        /// message was stored, or forwarded with delete-on-forward so nothing needs storing; false
        /// means the mailbox could not be locked.
        /// </summary>
        private bool DeliverToFolder(SpoolMessage spoolMessage, LocalRecipient localRecipient, string folder)
        {
            if (localRecipient.User != null)
            {
                // message forwards
                if (!localRecipient.forwarded && localRecipient.User.ForwardList.Length > 0 && AllowForward(localRecipient))
                {
                    // User forwards run once per recipient, and only when the spam level allows
                    // forwarding.
                    InheritedRecipientSettings forwardRecipientSettings = new InheritedRecipientSettings();
                    forwardRecipientSettings.isForward = true;
                    forwardRecipientSettings.fwdDomain = localRecipient.DomainName;

                    // don't allow inheritance of forward settings if the fwd was to a foreign domain
                    if (spoolMessage.HeaderFile.ReturnPathDomain == forwardRecipientSettings.fwdDomain)
                    {
                        // When the return path domain equals the recipient's domain, the forwards
                        // are added as plain recipients rather than as forwards.
                        forwardRecipientSettings.fwdDomain = "";
                        forwardRecipientSettings.isForward = false;
                    }
                    
                    foreach (string forwardAddress in localRecipient.User.ForwardList)
                    {
                        if (forwardAddress.Trim().Length > 0)
                        {
                            // Each non-blank address is checked against the forward blacklist.
                            // Blocked ones are logged and reported with ForwardProhibited; the
                            // others are added and their data counted as sent.
                            if (AllowForward(localRecipient, forwardAddress))
                            {
                                spoolMessage.AddRecipient(localRecipient.RecipientAddress, forwardAddress.Trim(), "", forwardRecipientSettings);
                                localRecipient.forwarded = true;
                                ReportDataSent(spoolMessage, 1);

                                // A header already edited by filters is passed on to the forward
                                // recipient.
                                if (localRecipient.customHeader != null)
                                {
                                    Recipient targetRecipient = spoolMessage.GetRecipient(forwardAddress.Trim());
                                    if (targetRecipient != null)
                                        targetRecipient.customHeader = localRecipient.customHeader;
                                }
                            }
                            else
                            {
                                if (log != null)
                                    log.Add(string.Format("[{0}] Forwarding to '{1}' is not allowed", spoolMessage.ID, StripDomain(forwardAddress)), LogLevels.Detailed);

                                ForwardProhibited(localRecipient.RecipientAddress, localRecipient.DomainName, forwardAddress, ForwardType.UserSetting);
                            }
                        }
                    }

                    // With delete-on-forward, no copy is stored and the recipient is marked
                    // deleted. deletedOnForward lets the caller still send an autoresponse.
                    if (localRecipient.User.Settings.deleteMailOnForward && localRecipient.forwarded)
                    {
                        localRecipient.deletedOnForward = true;
                        localRecipient.deleted = true;
                        return true;
                    }
                }
            }

            // X-Rcpt-To names the original recipient when it is not visible in To or Cc, such as
            // after an alias or a Bcc, unless the message already has such a header.
            if (localRecipient.RootRecipientAddress.Length > 0 && !RecipientInHeader(spoolMessage, localRecipient) && spoolMessage.Message.Header["x-rcpt-to"].Trim().Length == 0)
            {
                if (localRecipient.customHeader == null)
                    localRecipient.customHeader = new RFC2822Header(spoolMessage.Message.Header.ToString());

                localRecipient.customHeader["X-Rcpt-To"] = string.Format("<{0}>", localRecipient.RootRecipientAddress);
            }

            if (spoolMessage.SpamHeaderValue.Trim().Length > 0)
            {
                if (localRecipient.customHeader == null)
                    localRecipient.customHeader = new RFC2822Header(spoolMessage.Message.Header.ToString());

                localRecipient.customHeader["X-ZallaLio-Spam"] = spoolMessage.SpamHeaderValue;
            }
            // Spam detail values are added as separate fields, one per non-empty value, rather
            // than replacing an existing field.
            if (spoolMessage.SpamDetailHeaderValue.Count > 0)
            {
                if (localRecipient.customHeader == null)
                    localRecipient.customHeader = new RFC2822Header(spoolMessage.Message.Header.ToString());

                foreach (string val in spoolMessage.SpamDetailHeaderValue)
                {
                    if (val != string.Empty)
                        localRecipient.customHeader.Fields.Add(new RFC2822HeaderField("X-ZallaLio-SpamDetail", val));
                }
            }
            if (spoolMessage.CustomHeaders.Count > 0)
            {
                if (localRecipient.customHeader == null)
                    localRecipient.customHeader = new RFC2822Header(spoolMessage.Message.Header.ToString());

                foreach (KeyValuePair<string, string> header in spoolMessage.CustomHeaders)
                {
                        localRecipient.customHeader.Fields.Add(new RFC2822HeaderField(header.Key, header.Value));
                }
            }

            // Spam weight is recomputed per recipient and always written to the custom header, so
            // every local copy carries X-ZallaLio-TotalSpamWeight.
            bool isOnWhiteList = false;
            string spamLevel = "none";
            int spamWeight = SpamAnalyzer.GetSpamWeight(spoolMessage, localRecipient, out isOnWhiteList, out spamLevel);

            if (localRecipient.customHeader == null)
                localRecipient.customHeader = new RFC2822Header(spoolMessage.Message.Header.ToString());

            // Example: weight 12 at level "medium" gives "12 (medium)", and an empty level gives
            // "12".
            localRecipient.customHeader["X-ZallaLio-TotalSpamWeight"] = spamWeight + (String.IsNullOrEmpty(spamLevel) ? "" : " (" + spamLevel + ")");

            bool delivered = false;

            // Uses the rebuilt header text when one exists, otherwise the stored message as it is.
            if (localRecipient.customHeader == null)
                delivered = DeliverLocalMessage(localRecipient, spoolMessage.Message, folder, spoolMessage.ID);
            else
                delivered = DeliverLocalMessage(localRecipient, spoolMessage.Message, localRecipient.customHeader.ToString(), folder, spoolMessage.ID);

            localRecipient.delivered = delivered;

            return delivered;
        }

        /// <summary>
        /// Only the blacklist decides here; the spam-level rule is in the other AllowForward
        /// overload.
        /// </summary>
        private bool AllowForward(LocalRecipient localRecipient, string targetAddress)
        {
            string targetDomain = StripDomain(targetAddress);

            if (!localRecipient.Domain.settings.bypassForwardBlackList && mailman.settings.forwardBlackList.IsBlackListed(targetDomain))
                return false;
            
            return true;
        }

        private bool AllowAutoResponse(LocalRecipient localRecipient)
        {
            try
            {
                // The domain's relay option works as a threshold. "high" blocks only high-level
                // spam, "medium" blocks medium and high, and "low" blocks all three levels; any
                // other option allows responses. Level "none" and any exception both allow.
                if (localRecipient.spamLevel == "none")
                    return true;

                switch (localRecipient.Domain.settings.spamRelayOption.ToString().ToLowerInvariant())
                {
                    case "high":
                        if (localRecipient.spamLevel == "high")
                            return false;
                        break;

                    case "medium":
                        if (localRecipient.spamLevel == "high" || localRecipient.spamLevel == "medium")
                            return false;
                        break;

                    case "low":
                        if (localRecipient.spamLevel == "high" || localRecipient.spamLevel == "medium" || localRecipient.spamLevel == "low")
                            return false;
                        break;
                }
            }
            catch { } // be sure the message gets delivered

            return true;
        }

        private bool AllowForward(LocalRecipient localRecipient)
        {
            try
            {
                // Uses the same threshold rule as AllowAutoResponse, read from the domain's
                // forward option.
                if (localRecipient.spamLevel == "none")
                    return true;

                switch (localRecipient.Domain.settings.spamForwardOption.ToString().ToLowerInvariant())
                {
                    case "high":
                        if (localRecipient.spamLevel == "high")
                            return false;
                        break;

                    case "medium":
                        if (localRecipient.spamLevel == "high" || localRecipient.spamLevel == "medium")
                            return false;
                        break;

                    case "low":
                        if (localRecipient.spamLevel == "high" || localRecipient.spamLevel == "medium" || localRecipient.spamLevel == "low")
                            return false;
                        break;
                }
            }
            catch { } // be sure the message gets delivered

            return true;
        }
        
        private bool RecipientInHeader(SpoolMessage spoolMessage, LocalRecipient localRecipient)
        {
            // Compares the lowercased root address with each address parsed from To, then from Cc.
            // Exact equality is required.
            string rootRecipientAddress = localRecipient.RootRecipientAddress.ToLowerInvariant();
            string[] toAddresses = MailMessage.GetRecipients(spoolMessage.Message.Header["to"]);
            int i;

            for (i = 0; i < toAddresses.Length; i++)
            {
                if (rootRecipientAddress == toAddresses[i])
                    return true;
            }

            toAddresses = MailMessage.GetRecipients(spoolMessage.Message.Header["cc"]);

            for (i = 0; i < toAddresses.Length; i++)
            {
                if (rootRecipientAddress == toAddresses[i])
                    return true;
            }

            return false;
        }

        private void HandleAutoResponse(SpoolMessage spoolMessage, LocalRecipient recipient)
        {
            // Sends at most one autoresponse for this recipient, and only when all of these allow
            // it: spam level, loop rules, the direct-mail rule, the self-send rule, sender
            // restrictions and the catch-all rule. The reply is written to the spool and delivered
            // like any other message.
            if (AllowAutoResponse(recipient))
            {
                bool canAutoRespond = false;
                string sendTo = "";

                // A message marked as an autoresponse never gets one, which stops two responders
                // from answering each other.
                if (spoolMessage.Message.Header["X-ZallaLio-Autoresponse"].Trim().ToLowerInvariant() == "true")
                    return; // Our Requirement - an autoresponse must never generate another autoresponse

                // Domains without unlimited autoresponders are held to once per day per sender,
                // whatever the user chose.
                AutoResponseRestrictionOptions autoResponseRestriction = AutoResponseRestrictionOptions.OncePerDayPerSender;

                if (recipient.Domain.settings.allowUnlimitedAutoResponders)
                    autoResponseRestriction = recipient.User.Settings.autoResponder.restriction;
                
                switch (autoResponseRestriction)
                {
                    case AutoResponseRestrictionOptions.OncePerDayPerSender:
                        // The loop detector decides. A Reply-To header that parses to an address
                        // becomes the reply target instead of the return path.
                        if (this.autoResponseLoopDetector.AllowResponse(spoolMessage.HeaderFile.ReturnPath, recipient.RecipientAddress))
                            canAutoRespond = true;
                        else
                            canAutoRespond = false;

                        string replyToHeader = EmailParser.GetEmailAddressNoEx(spoolMessage.Message.Header["reply-to"]);

                        if (replyToHeader.Length > 0)
                            sendTo = replyToHeader;

                        break;

                    // With no restriction every message is answered, and Reply-To is ignored.
                    case AutoResponseRestrictionOptions.None:
                        canAutoRespond = true;
                        break;
                }

                if (recipient.User.Settings.autoRespondOnDirectMailOnly == true)
                {
                    // skip response if the message is not to the destination user (cc or to)
                    string toHeader = spoolMessage.Message.Header["to"].ToLowerInvariant();
                    // The test looks for the user name followed by "@" anywhere in To or Cc,
                    // case-insensitively.
                    string ccHeader = spoolMessage.Message.Header["cc"].ToLowerInvariant();
                    string destRecipient = recipient.User.UserName.ToLowerInvariant() + "@";

                    if (toHeader.IndexOf(destRecipient) == -1 && ccHeader.IndexOf(destRecipient) == -1)
                        canAutoRespond = false;
                }

                if (sendTo.Length == 0)
					sendTo = spoolMessage.HeaderFile.ReturnPath;

				// Normalize the sendTo before checking
				string canGetAutoResponseString = sendTo.Trim().ToLowerInvariant();
				string senderAddressNorm = recipient.RecipientAddress.Trim().ToLowerInvariant();

				// A reply to the recipient's own address is suppressed.
				if (canGetAutoResponseString == senderAddressNorm)
					canAutoRespond = false;

                if (canAutoRespond && IsAutoResponseAllowed(spoolMessage))
                {
                    if (!recipient.irs.catchAllDescendant || mailman.settings.DeliverySettings.allowSystemResponsesToCatchallMessages)
                    {
                        try
                        {
                            string txtBody = "";
                            string htmlBody = "";
                            bool multipart;

                            // A plain-text body is used for both parts and sent as one text part.
                            if (!recipient.User.Settings.autoResponder.ishtml)
                            {
                                txtBody = recipient.User.Settings.autoResponder.body;
                                htmlBody = recipient.User.Settings.autoResponder.body;
                                multipart = false; // don't need multipart b/c text is equal to html
                            }
                            else
                            {
                                // For an HTML body, a text version is built by these patterns in a
                                // set order. Line and paragraph breaks, rules and table rows
                                // become newlines; cells become tabs; head and style blocks are
                                // removed with their contents before the remaining tags are
                                // stripped; then whitespace-only lines are collapsed.
                                Regex brRegex = new Regex("\\<br\\s*/?\\>", RegexOptions.IgnoreCase);
                                Regex hrRegex = new Regex("\\<hr[^>]*\\>", RegexOptions.IgnoreCase);
                                Regex pRegex = new Regex("\\<p\\>", RegexOptions.IgnoreCase);
                                Regex tableRegex = new Regex("\\<\\/?\\s*table[^>]*\\>", RegexOptions.IgnoreCase);
                                Regex trRegex = new Regex("\\<\\/tr[^>]*\\>", RegexOptions.IgnoreCase);
                                Regex tdNewlineTdRegex = new Regex("\\<\\/td[^>]*\\>[\\s]*\\<td[^>]*\\>", RegexOptions.IgnoreCase);
                                Regex trNewlineTrRegex = new Regex("\\<\\/tr[^>]*\\>[\\s]*\\<tr[^>]*\\>", RegexOptions.IgnoreCase);
                                Regex tdRegex = new Regex("\\<\\/td[^>]*\\>", RegexOptions.IgnoreCase);
                                Regex fontRegex = new Regex("\\<\\/font[^>]*\\>", RegexOptions.IgnoreCase);
                                Regex headRegex = new Regex(@"\<HEAD[^>]*\>[\s\S]*?\</HEAD[^>]*\>", RegexOptions.IgnoreCase);
                                Regex styleRegex = new Regex(@"\<STYLE[^>]*\>[\s\S]*?\</STYLE[^>]*\>", RegexOptions.IgnoreCase);
                                Regex removeTagRegex = new Regex(@"\<[^>]*\>", RegexOptions.IgnoreCase);
                                Regex dblNewlineRegex = new Regex(@"\r\n\s+\r\n", RegexOptions.IgnoreCase);

                                // Grab HTML version
                                htmlBody = recipient.User.Settings.autoResponder.body;
                                // Conversions and cleaning up of HTML version (we know we're HTML)
                                string strippedHTML = brRegex.Replace(htmlBody, "\r\n");
                                strippedHTML = pRegex.Replace(strippedHTML, "\r\n\r\n");
                                strippedHTML = hrRegex.Replace(strippedHTML, "\r\n----------------------------------------\r\n");
                                strippedHTML = tableRegex.Replace(strippedHTML, "\r\n");
                                strippedHTML = trNewlineTrRegex.Replace(strippedHTML, " \r\n ");
                                strippedHTML = trRegex.Replace(strippedHTML, "\r\n");
                                strippedHTML = fontRegex.Replace(strippedHTML, " ");
                                strippedHTML = tdNewlineTdRegex.Replace(strippedHTML, "\t ");
                                strippedHTML = tdRegex.Replace(strippedHTML, "\t ");
                                // Head and style blocks are removed here, before the general tag
                                // strip, so their text does not survive into the plain version.
                                strippedHTML = headRegex.Replace(strippedHTML, "");
                                strippedHTML = styleRegex.Replace(strippedHTML, "");
                                // Example: "<p>Hi<br>there</p>" ends as "\r\n\r\nHi\r\nthere"
                                // after the break, paragraph and tag steps.
                                strippedHTML = removeTagRegex.Replace(strippedHTML, "");
                                // Collapses a break, whitespace, break run to a single blank line,
                                // so lines left holding only spaces or tabs after stripping do not
                                // pile up.
                                strippedHTML = dblNewlineRegex.Replace(strippedHTML, "\r\n\r\n");

                                txtBody = strippedHTML;

                                multipart = true;
                            }
                            // Each body is encoded in the user's chosen charset. The encoder also
                            // picks quoted-printable or 7bit, and that choice goes into each
                            // part's Content-Transfer-Encoding.
                            EncodedResult txtResults = EvbeDex.Common.Text.Encoder.EncodeBodyString(txtBody, recipient.User.Settings.textEncoding);
                            txtBody = txtResults.text;
                            Abderaware.Net.Mime.Message outMessage;

                            // HTML responders produce multipart/alternative with the text part
                            // first and the HTML part second. Plain responders produce a single
                            // text/plain body.
                            if (multipart)
                            {
                                EncodedResult htmlResults = EvbeDex.Common.Text.Encoder.EncodeBodyString(htmlBody, recipient.User.Settings.textEncoding);
                                htmlBody = htmlResults.text;

                                // Setup our multipart
                                outMessage = new Abderaware.Net.Mime.Message("multipart", "alternative");

                                Part messagePart1 = new Part("text", "plain");
                                messagePart1.Body = txtBody;
                                messagePart1.ContentSubtypeParameters.Remove("charset");
                                messagePart1.ContentSubtypeParameters.Add("charset", txtResults.encoding.BodyName);
                                messagePart1.Headers["Content-Transfer-Encoding"] = new Abderaware.Net.Mime.Header("Content-Transfer-Encoding", txtResults.transferEncoding == EncodedResult.TransferEncodings.QuotedPrintable ? "quoted-printable" : "7bit");
                                outMessage.Parts.Add(messagePart1);

                                Part messagePart2 = new Part("text", "html");
                                messagePart2.Body = htmlBody;
                                messagePart2.ContentSubtypeParameters.Remove("charset");
                                messagePart2.ContentSubtypeParameters.Add("charset", htmlResults.encoding.BodyName);
                                messagePart2.Headers["Content-Transfer-Encoding"] = new Abderaware.Net.Mime.Header("Content-Transfer-Encoding", htmlResults.transferEncoding == EncodedResult.TransferEncodings.QuotedPrintable ? "quoted-printable" : "7bit");
                                outMessage.Parts.Add(messagePart2);
                            }
                            else
                            {
                                outMessage = new Abderaware.Net.Mime.Message("text", "plain");
                                outMessage.Body = txtBody;
                                outMessage.ContentSubtypeParameters.Remove("charset");
                                outMessage.ContentSubtypeParameters.Add("charset", txtResults.encoding.BodyName);
                                outMessage.Headers["Content-Transfer-Encoding"] = new Abderaware.Net.Mime.Header("Content-Transfer-Encoding", txtResults.transferEncoding == EncodedResult.TransferEncodings.QuotedPrintable ? "quoted-printable" : "7bit");
                            }

                            // The subject is encoded as a header value in the user's charset.
                            EncodedResult subjResult = EvbeDex.Common.Text.Encoder.EncodeHeaderString(recipient.User.Settings.autoResponder.subject, recipient.User.Settings.textEncoding, "Subject: ");
                            outMessage.Subject = subjResult.text;
                            outMessage.From = recipient.RecipientAddress;
                            outMessage.ReplyTo = recipient.RecipientAddress;
                            outMessage.To = sendTo;
                            outMessage.Date = Rfc822DateTime.ToString(DateTime.Now);

                            // Add in the MX required headers
                            Abderaware.Net.Mime.Header tempHeader = new Abderaware.Net.Mime.Header();
                            tempHeader.Name = "Message-ID";
                            tempHeader.Value = string.Format("<{0}@{1}>", Guid.NewGuid().ToString().Replace("-", ""), Guid.NewGuid().ToString().Replace("-", ""));
                            outMessage.Headers.Add(tempHeader);
                            outMessage.MessageID = string.Format("<{0}@{1}>", Guid.NewGuid().ToString().Replace("-", ""), Guid.NewGuid().ToString().Replace("-", ""));

                            // Write out our message -- reusable for all recipients
                            string fileName = SpoolMessage.AddMessageToSpool(spoolManager.NextPath, recipient.RecipientAddress, new string[] { sendTo }, outMessage.GetMimeText(), SpoolMessageType.AutoResponse);
                            // The MIME object is disposed once its text has been written to the
                            // spool.
                            outMessage.Dispose();
                            outMessage = null;

                            if (log != null)
                                log.Add(string.Format("[{0}] Autoresponse for {1} to {2} queued. Filename: {3}.eml", spoolMessage.ID, recipient.RecipientAddress, sendTo, fileName), LogLevels.Detailed);
                        }
                        catch (Exception e)
                        {
                            if (log != null)
                                log.Add(string.Format("[{0}] Unable to autorespond for {1} to {2}: {3}", spoolMessage.ID, recipient.RecipientAddress, sendTo, e.ToString()), LogLevels.Detailed);
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Locks the mailbox with the message file path as the session ID, stores the message with
        /// the given header text, and releases the lock with the same ID in the finally block.
        /// False means the mailbox was busy or the store failed, and the caller keeps the recipient
        /// for a later pass.
        /// </summary>
        private bool DeliverLocalMessage(LocalRecipient localRecipient, MimeReader message, string headerText, string folder, string id)
        {
            MailboxManager mailboxManager = null;
            long newMailboxSize = -1;
            try
            {
                MailboxAccessReplyType replyType = mailman.RequestMailbox(localRecipient.RecipientAddress, message.FilePath, false, out mailboxManager);
                if (replyType != MailboxAccessReplyType.OK)
                    return false;

                if (!mailboxManager.AddMessage(message.FilePath, folder, message.Size, true, ref headerText))
                    return false;

                // The folder's new size, or -1 when the folder cannot be found, feeds the
                // auto-clean decision below. A failure there does not change the result.
                Mailbox mailbox = mailboxManager.GetMailbox(folder);
                if (mailbox != null)
                    newMailboxSize = mailbox.Size;
            }
            finally
            {
                if (mailboxManager != null)
                    mailboxManager.ReleaseAccess(message.FilePath);
            }
            
            AutoCleanSetting autoCleanSetting; 
            try
            {
                if (MailboxCleaner.GetAutoCleanSetting(localRecipient.Domain, localRecipient.User, folder, newMailboxSize, out autoCleanSetting))
                    mailman.mailboxCleaner.Add(localRecipient.RecipientAddress, folder, autoCleanSetting);
            }
            catch { }

            return true;
        }
        
        /// <summary>
        /// Same as the overload above, but stores the message with its own header.
        /// </summary>
        private bool DeliverLocalMessage(LocalRecipient localRecipient, MimeReader message, string folder, string id)
        {
            MailboxManager mailboxManager = null;
            long newMailboxSize = -1;
            try
            {
                MailboxAccessReplyType replyType = mailman.RequestMailbox(localRecipient.RecipientAddress, message.FilePath, false, out mailboxManager);
                if (replyType != MailboxAccessReplyType.OK)
                    return false;

                if (!mailboxManager.AddMessage(message.FilePath, folder, message.Size, true))
                    return false;

                Mailbox mailbox = mailboxManager.GetMailbox(folder);
                if (mailbox != null)
                    newMailboxSize = mailbox.Size;
            }
            finally
            {
                if (mailboxManager != null)
                    mailboxManager.ReleaseAccess(message.FilePath);
            }
            
            AutoCleanSetting autoCleanSetting; 
            try
            {
                if (MailboxCleaner.GetAutoCleanSetting(localRecipient.Domain, localRecipient.User, folder, newMailboxSize, out autoCleanSetting))
                    mailman.mailboxCleaner.Add(localRecipient.RecipientAddress, folder, autoCleanSetting);
            }
            catch { }

            return true;
        }
        
        /// <summary>
        /// Stores a system notice directly in a mailbox. If the mailbox is busy, the notice is
        /// dropped without a retry.
        /// </summary>
        private void DeliverLocalMessage(string localRecipientAddress, string messageText, string folder)
        {
            MailboxManager mailboxManager = null;
            // The session ID is the address plus "_Notification"; ReleaseAccess must receive the
            // same value.
            string sessionID = localRecipientAddress + "_Notification";

            try
            {
                MailboxAccessReplyType replyType = mailman.RequestMailbox(localRecipientAddress, sessionID, false, out mailboxManager);
                if (replyType != MailboxAccessReplyType.OK)
                    return;

                mailboxManager.AddMessage(ref messageText, folder, true);
            }
            finally
            {
                if (mailboxManager != null)
                    mailboxManager.ReleaseAccess(sessionID);
            }
        }
        
        private void DeliverToPostmaster(SpoolMessage spoolMessage)
        {
            try
            {
                try
                {
                    // Nothing is done when IsLocalPostmasterAddress accepts the configured
                    // mailbox. A local mailbox gets the message stored in the folder of the first
                    // MoveToFolder action its content filters return. A remote one is added as a
                    // recipient tagged "postmaster".
                    if (!mailman.IsLocalPostmasterAddress(mailman.settings.SysAdminSettings.postMasterMailbox))
                    {
                        if (mailman.IsLocalAddress(mailman.settings.SysAdminSettings.postMasterMailbox))
                        {
                            LocalRecipient localRecipient = new LocalRecipient(mailman.settings.SysAdminSettings.postMasterMailbox);
                            ContentFilterAction2[] actions = GetContentFilterAction2(spoolMessage, localRecipient);

                            foreach (ContentFilterAction2 action in actions)
                            {
                                if (action.type == ContentFilterActionType2.MoveToFolder)
                                {
                                    localRecipient.MailboxManager.AddMessage(spoolMessage.Message.FilePath, action.argument, spoolMessage.Message.Size);
                                    break;
                                }
                            }
                        }
                        else
                            spoolMessage.AddRecipient(spoolMessage.HeaderFile.ReturnPath, mailman.settings.SysAdminSettings.postMasterMailbox, "postmaster");
                    }
                }
                catch { }
            }
            finally
            {
                // Completion is recorded in the finally block, so postmaster handling counts as
                // done even when a step above failed.
                spoolMessage.PostmasterDeliveryCompleted();
            }
        }

        private void ReportSenderIsWhiteListed(LocalRecipient localRecipient)
        {
            mailman.AddDomainStat(localRecipient.DomainName, EvbeDex.ZallaLio.MailStore.Stats.DomainStatType.MessagesIn_FromTrustedSenders, 1);
            mailman.AddUserStat(localRecipient.RecipientAddress, EvbeDex.ZallaLio.MailStore.Stats.UserStatType.MessagesIn_FromTrustedSenders, 1);
        }

        private ContentFilterAction2[] GetVirusFilterAction(SpoolMessage spoolMessage, ref bool skipFiltering)
        {
            List<ContentFilterAction2> actions = new List<ContentFilterAction2>();
            CommtouchMessageResult ctResult = spoolMessage.HeaderFile.CommtouchResult;
            GlobalMailSettingsData appSetting = mailman.settings;

            // Acts only on an error-free scan result when anti-virus is enabled. Two AddHeader
            // actions tag the message with the reference ID and level, and each level then maps to
            // one configured action and its data.
            if (ctResult != null && !ctResult.Error && appSetting.spamCheckCommtouch.AntiVirusEnabled)
            {
                actions.Add(new ContentFilterAction2(ContentFilterActionType2.AddHeader, "X-CTCH-RefId:" + ctResult.RefID));
                actions.Add(new ContentFilterAction2(ContentFilterActionType2.AddHeader, "X-CTCH-AVLevel:" + ctResult.AntiVirusLevel));

                switch (ctResult.AntiVirusLevel)
                {
                    case CommtouchAntiVirusLevel.High:
                        ContentFilterAction2 highResult = GetContentFilterAction(appSetting.spamCheckCommtouch.VirusAntiVirusAction, appSetting.spamCheckCommtouch.VirusAntiVirusActionData);
                        if (highResult != null)
                            actions.Add(highResult);
                        break;
                    case CommtouchAntiVirusLevel.Medium:
                        ContentFilterAction2 mediumResult = GetContentFilterAction(appSetting.spamCheckCommtouch.HighAntiVirusAction, appSetting.spamCheckCommtouch.HighAntiVirusActionData);
                        if (mediumResult != null)
                            actions.Add(mediumResult);
                        break;
                    case CommtouchAntiVirusLevel.Low:
                        ContentFilterAction2 lowResult = GetContentFilterAction(appSetting.spamCheckCommtouch.MediumAntiVirusAction, appSetting.spamCheckCommtouch.MediumAntiVirusActionData);
                        if (lowResult != null)
                            actions.Add(lowResult);
                        break;
                }

                // More than the two tagging actions means a level action was added. That action is
                // left to decide, so content filters are skipped.
                skipFiltering = actions.Count > 2;
            }

            return actions.ToArray();
        }
        /// <summary>
        /// Supports delete, move to "Junk E-mail" and prefix subject. Any other configured action
        /// returns null and adds nothing.
        /// </summary>
        private ContentFilterAction2 GetContentFilterAction(CommtouchAntiVirusAction action, string data)
        {
            switch (action)
            {
                case CommtouchAntiVirusAction.Delete:
                    return new ContentFilterAction2(ContentFilterActionType2.Delete, string.Empty);
                case CommtouchAntiVirusAction.MoveToJunk:
                    return new ContentFilterAction2(ContentFilterActionType2.MoveToFolder, "Junk E-mail");
                case CommtouchAntiVirusAction.PrependSubject:
                    return new ContentFilterAction2(ContentFilterActionType2.PrefixSubject, data);
                default:
                    return null;                    
            }            
        }
        private ContentFilterAction2[] GetSpamFilterAction(SpoolMessage spoolMessage, LocalRecipient localRecipient, ref bool skipFiltering)
        {
            ContentFilterAction2[] foundActions = new ContentFilterAction2[0];
            bool IsOnWhiteList = false;
            string weightLevel;

            int spamWeight = SpamAnalyzer.GetSpamWeight(spoolMessage, localRecipient, out IsOnWhiteList, out weightLevel);
            // A whitelisted sender is counted in the trusted-sender statistics.
            if (IsOnWhiteList)
                ReportSenderIsWhiteListed(localRecipient); // don't include this in the spam weight even with confirmed spam header

            // GetSpamAction sets the recipient's filter flags and spam level through the ref
            // arguments. The level it sets drives the statistics below and, later, the
            // autoresponse and forward rules.
            ContentFilterAction2 action = Spam.GetSpamAction(localRecipient.User,
                    localRecipient.Domain,
                    spamWeight,
                    ref localRecipient.ranDomainFilter,
                    ref localRecipient.ranGlobalFilter,
                    ref localRecipient.spamLevel);

            switch (localRecipient.spamLevel)
            {
                case "low":
                    mailman.AddDomainStat(localRecipient.DomainName, EvbeDex.ZallaLio.MailStore.Stats.DomainStatType.SpamIn_Low, 1);
                    mailman.AddUserStat(localRecipient.RecipientAddress, EvbeDex.ZallaLio.MailStore.Stats.UserStatType.SpamIn_Low, 1);

                    mailman.AddDomainStat(localRecipient.DomainName, EvbeDex.ZallaLio.MailStore.Stats.DomainStatType.SpamIn_Total, 1);
                    mailman.AddUserStat(localRecipient.RecipientAddress, EvbeDex.ZallaLio.MailStore.Stats.UserStatType.SpamIn_Total, 1);

                    this.spamLowMessageCount++;
                    if (mailman.IsEnterprise)
                    {
                        PerfCounterHelper.IncrementCounter("Spam Low Messages");
                        PerfCounterHelper.IncrementCounter("Total Spam Messages");
                    }

                    break;

                case "medium":
                    mailman.AddDomainStat(localRecipient.DomainName, EvbeDex.ZallaLio.MailStore.Stats.DomainStatType.SpamIn_Medium, 1);
                    mailman.AddUserStat(localRecipient.RecipientAddress, EvbeDex.ZallaLio.MailStore.Stats.UserStatType.SpamIn_Medium, 1);

                    mailman.AddDomainStat(localRecipient.DomainName, EvbeDex.ZallaLio.MailStore.Stats.DomainStatType.SpamIn_Total, 1);
                    mailman.AddUserStat(localRecipient.RecipientAddress, EvbeDex.ZallaLio.MailStore.Stats.UserStatType.SpamIn_Total, 1);

                    this.spamMedMessageCount++;
                    if (mailman.IsEnterprise)
                    {
                        PerfCounterHelper.IncrementCounter("Spam Medium Messages");
                        PerfCounterHelper.IncrementCounter("Total Spam Messages");
                    }

                    break;

                case "high":
                    mailman.AddDomainStat(localRecipient.DomainName, EvbeDex.ZallaLio.MailStore.Stats.DomainStatType.SpamIn_High, 1);
                    mailman.AddUserStat(localRecipient.RecipientAddress, EvbeDex.ZallaLio.MailStore.Stats.UserStatType.SpamIn_High, 1);

                    mailman.AddDomainStat(localRecipient.DomainName, EvbeDex.ZallaLio.MailStore.Stats.DomainStatType.SpamIn_Total, 1);
                    mailman.AddUserStat(localRecipient.RecipientAddress, EvbeDex.ZallaLio.MailStore.Stats.UserStatType.SpamIn_Total, 1);

                    this.spamHighMessageCount++;
                    if (mailman.IsEnterprise)
                    {
                        PerfCounterHelper.IncrementCounter("Spam High Messages");
                        PerfCounterHelper.IncrementCounter("Total Spam Messages");
                    }

                    break;
            }

            if (action != null && action.type != ContentFilterActionType2.None)
            {
                foundActions = new ContentFilterAction2[1] { action };

                // Header-only spam actions leave content filtering on; any other action, such as a
                // move or delete, turns it off.
                if (action.type != ContentFilterActionType2.AddHeader && action.type != ContentFilterActionType2.PrefixSubject)
                    skipFiltering = true;

                // The filter name recorded here appears in the completion log line.
                localRecipient.filterName = "Spam (Weight: " + spamWeight + ")";
            }

            return foundActions;
        }
        private ContentFilterAction2[] GetContentFilterAction2(SpoolMessage spoolMessage, LocalRecipient localRecipient)
        {
            ContentFilterGroup[] filterGroups;
            ContentFilterAction2[] actions = new ContentFilterAction2[0];

            // Picks the first matching filter group. Domain groups come first, unless domain
            // filters already ran for this recipient, then the user's groups. Only one group's
            // actions are returned.
            if (!localRecipient.ranDomainFilter)
            {
                filterGroups = localRecipient.Domain.settings.contentFilterGroups;
                for (int i = 0; i < filterGroups.Length; i++)
                {
                    if (DeliveryFiltering.CheckGroup(filterGroups[i], spoolMessage, localRecipient))
                    {
                        localRecipient.filterName = filterGroups[i].title;
                        actions = filterGroups[i].actions;
                        localRecipient.ranDomainFilter = true;
                        break;
                    }
                }
            }

            // With no domain match, user groups apply for existing users; a mailing list address
            // goes to Inbox; an address with neither a user nor a list bounces.
            if (actions.Length == 0)
            {
                if (localRecipient.User != null)
                {
                    filterGroups = localRecipient.User.Settings.contentFilterGroups;

                    for (int i = 0; i < filterGroups.Length; i++)
                    {
                        if (DeliveryFiltering.CheckGroup(filterGroups[i], spoolMessage, localRecipient))
                        {
                            localRecipient.filterName = filterGroups[i].title;
                            actions = filterGroups[i].actions;
                            break;
                        }
                    }
                }
                else if (mailman.IsList(localRecipient.RecipientAddress))
                    actions = new ContentFilterAction2[1] { new ContentFilterAction2(false, ContentFilterActionType2.MoveToFolder, "Inbox") };
                else
                    actions = new ContentFilterAction2[1] { new ContentFilterAction2(true, ContentFilterActionType2.Bounce, "") };
            }

            // With no match at all, the message goes to Inbox. The action is flagged as the
            // default, so a folder named in the header file can take its place.
            if (actions.Length == 0)
                actions = new ContentFilterAction2[1] { new ContentFilterAction2(false, ContentFilterActionType2.MoveToFolder, "Inbox") { isDefaultAction = true } };

            return actions;
        }
        
        /// <summary>
        /// Returns first set of content filter actions that match the arguments provided
        /// </summary>
        public ContentFilterAction2[] GetContentFilterAction2(MimeReader message, ContentFilterGroup[] filterGroups, int spamWeight)
        {
            // Returns the actions of the first group with a matching spam-weight or message-words
            // filter. An empty array means no match.
            bool foundIt = false;
            int spamArgs = 0;

            foreach (ContentFilterGroup filterGroup in filterGroups)
            {
                foreach (ContentFilter2 filter in filterGroup.filters)
                {
                    if (filter.field == ContentFilterFieldType2.SpamWeight)
                    {
                        try
                        {
                            // The first search argument is read as an integer threshold, so "10"
                            // matches a weight of 12. A non-numeric value throws, is caught, and
                            // the filter is skipped.
                            spamArgs = Convert.ToInt32(filter.searchArguments[0]);
                            if (spamWeight >= spamArgs)
                                return filterGroup.actions;
                        }
                        catch { }
                    }
                    else if (filter.field == ContentFilterFieldType2.WordsInMessage)
                    {
                        // Only the first search argument is used, and an empty argument list does
                        // not match.
                        if (filter.type == ContentFilterType2.DoesntContain)
                        {
                            if (filter.searchArguments.Length > 0 && !message.Contains(filter.searchArguments[0]))
                                return filterGroup.actions;
                        }
                        else
                        {
                            if (filter.searchArguments.Length > 0 && message.Contains(filter.searchArguments[0]))
                                return filterGroup.actions;
                        }
                    }
                    else
                    {
                        string[] filterArgs = filter.searchArguments;
                        string dataToCheck = GetFilterText2(filter.field, message);
                        foundIt = false;

                        if (foundIt)
                            return filterGroup.actions;
                    }
                }
            }

            return new ContentFilterAction2[0];
        }

        private string GetFilterText2(ContentFilterFieldType2 field, MimeReader message)
        {
            switch (field)
            {
                case ContentFilterFieldType2.WordsInTo:
                    return "";
                case ContentFilterFieldType2.HeaderReplyTo:
                    return "";
                case ContentFilterFieldType2.WordsInFrom:
                    return "";
                case ContentFilterFieldType2.HeaderCc:
                    return "";
                case ContentFilterFieldType2.HeaderBcc:
                    return "";
                case ContentFilterFieldType2.WordsInSubject:
                    return "";
                case ContentFilterFieldType2.WordsInMessage:
                    return "";
                case ContentFilterFieldType2.SpamLevel:
                    return "";
                case ContentFilterFieldType2.EnvelopeToAddress:
                    return "";
                case ContentFilterFieldType2.EnvelopeFromAddress:
                    return "";
                case ContentFilterFieldType2.AttFilename:
                    return "";
                case ContentFilterFieldType2.AttExtension:
                    return "";
                case ContentFilterFieldType2.ImageCount:
                    return "";
                case ContentFilterFieldType2.LinkCount:
                    return "";
                case ContentFilterFieldType2.HtmlTagCount:
                    return "";
                case ContentFilterFieldType2.IsHtml:
                    return "";
                case ContentFilterFieldType2.IsText:
                    return "";
                case ContentFilterFieldType2.FileSize:
                    return "";
                case ContentFilterFieldType2.SpamWeight:
                    return "";
                case ContentFilterFieldType2.AuthenticatedUser:
                    return "";
                case ContentFilterFieldType2.RBLList:
                    return "";
                case ContentFilterFieldType2.BayesianScore:
                    return "";
                case ContentFilterFieldType2.SpamHeader:
                    return "";
                case ContentFilterFieldType2.SendingServerIP:
                    return "";
                case ContentFilterFieldType2.HeaderReceived:
                    return "";
                case ContentFilterFieldType2.HeaderXMailer:
                    return "";
                case ContentFilterFieldType2.SORBSList:
                    return "";
                case ContentFilterFieldType2.SRSList:
                    return "";
                case ContentFilterFieldType2.HeaderMessageID:
                    return "";
                case ContentFilterFieldType2.EnvelopeDomain:
                    return "";
                case ContentFilterFieldType2.WordsInBody:
                    return "";
                case ContentFilterFieldType2.WordsInHeaders:
                    return "";
                default:
                    return "";
            }
        }

        /// <summary>
        /// Archives outgoing messages from domains that have an archive rule
        /// </summary>
        private void HandleRemoteArchiving(SpoolMessage spoolMessage)
        {
            try
            {
                // Only messages from a local return path are archived here, under the rule of the
                // return path's domain. Any failure is ignored so delivery goes on.
                if (!mailman.IsLocalAddress(spoolMessage.HeaderFile.ReturnPath))
                    return;

                MessageArchiveRule archiveRule = GetMessageArchiveRule(spoolMessage.HeaderFile.ReturnPathDomain);
                if (archiveRule != null && archiveRule.outgoing && !spoolMessage.IsArchived(archiveRule.domain))
                    this.Archive(spoolMessage, archiveRule.archivePath, archiveRule.domain);
            }
            catch { }
        }

        private void ReportOutgoingSpam(string sender)
        {
            // Uses Interlocked because this runs from remote delivery threads.
            Interlocked.Increment(ref outgoingSpamCount);
            if (mailman.IsEnterprise)
                EvbeDex.ZallaLio.Utilities.PerfCounterHelper.IncrementCounter("Outgoing Spam Messages Blocked");

            string senderDomain = StripDomain(sender);

            mailman.AddDomainStat(senderDomain, EvbeDex.ZallaLio.MailStore.Stats.DomainStatType.SpamOut_Blocked, 1);
            mailman.AddUserStat(sender, EvbeDex.ZallaLio.MailStore.Stats.UserStatType.SpamOut_Blocked, 1);
        }

        private void DoRemoteDelivery(SpoolMessage spoolMessage)
        {
            // Ham reporting and outgoing archiving happen on the first attempt only, so retries do
            // not report or archive the same message again.
            if (spoolMessage.RelayAttempts == 0)
            {
                // report message ham only on first delivery attempt
                this.ReportType3Ham(spoolMessage);
                // archive any user messages that are set to be archived
                this.HandleRemoteArchiving(spoolMessage);
            }

            remoteDeliveryQueue.AddMessage(spoolMessage);
        }

        void deliverySession_reportTerminatedConnectionEvent(DeliverySessionStatArgs args)
        {
            // These handlers run on remote delivery threads, so each total is added atomically.
            Interlocked.Add(ref smtpOutTerminatedConnections, args.value);
        }

        void deliverySession_reportNewConnectionsEvent(DeliverySessionStatArgs args)
        {
            Interlocked.Add(ref smtpOutNewConnections, args.value);
        }

        void deliverySession_reportFailedConnectionsEvent(DeliverySessionStatArgs args)
        {
            Interlocked.Add(ref smtpOutFailedConnections, args.value);
        }

        void deliverySession_reportBandwidthEvent(DeliverySessionStatArgs args)
        {
            Interlocked.Add(ref smtpOutBandwidth, args.value);

            // Priority maps to a slot as in GetSmtpOutBandwidthByPriority. Other priorities add
            // only to the total.
            int index = args.messagePriority - 1;
            if (index >= 0 && index < smtpOutBandwidthByPriority.Length)
                Interlocked.Add(ref smtpOutBandwidthByPriority[index], args.value);
        }

        private void RemoteDeliveryFinished(RemoteDeliveryResultsEventArgs args)
        {
            List<RemoteDeliveryRecipientResult> errorResults = new List<RemoteDeliveryRecipientResult>();
            bool reportLastTry = false;
            bool isCatchAllBounce = false;

            // Schedules the next attempt before counting this one. With four offsets,
            // RelayAttempts is 0 after the first attempt, so the next try is 10 minutes away and
            // the count becomes 1. Once the count has reached 4, this is the last try and
            // temporary failures bounce.
            if (args.spoolMessage.RelayAttempts >= retryOffsets.Length)
                reportLastTry = true;
            else
                args.spoolMessage.NextRelayAttempt = DateTime.Now + retryOffsets[args.spoolMessage.RelayAttempts];

            args.spoolMessage.RelayAttempts++;

            // The next retry time and the retry count are written to the header file, so they
            // survive a restart and feed TrySetPriorityByRetryAttempt.
            args.spoolMessage.HeaderFile.NextRetry = args.spoolMessage.NextRelayAttempt;
            args.spoolMessage.HeaderFile.Retrys++;
            args.spoolMessage.HeaderFile.Write();
        
            foreach (RemoteDeliveryRecipientResult delResult in args.resultList)
            {
                if (delResult.result.succeeded)
                {
                    RecipientCompleted(args.spoolMessage, delResult.recipient, CompletionResult.Delivered, RecipientType.Remote);
                }
                else
                {
                    delResult.recipient.lastError = delResult.result.errorCode + " " + delResult.result.errorText;
                    // Code 600 bounces only once the attempt count reaches the configured
                    // DNS-error threshold. Until then it is retried like a temporary failure.
                    if (delResult.result.errorCode == 600 && args.spoolMessage.RelayAttempts >= mailman.settings.DeliverySettings.bounceDNSErrorsAfterXAttempts)
                    {
                        if (delResult.recipient.irs.catchAllDescendant)
                            isCatchAllBounce = true;
                        
                        errorResults.Add(delResult);
                    }
                    else if (delResult.result.errorCode >= 500 && delResult.result.errorCode < 600 )
                    {
                        // Any 5xx code is treated as permanent and bounces at once.
                        if (delResult.recipient.irs.catchAllDescendant)
                            isCatchAllBounce = true;

                        errorResults.Add(delResult);
                    }
                    else if (reportLastTry)
                    {
                        // Other failures bounce only on the last try. A code of 0 gets a message
                        // saying no connection to the recipient's server succeeded.
                        if (delResult.recipient.irs.catchAllDescendant)
                            isCatchAllBounce = true;

                        if (delResult.result.errorCode == 0)
                            delResult.result.errorText = "Failed all attempts to connect to recipients mail server";

                        errorResults.Add(delResult);
                    }
                }
            } // foreach resultList

            // Failed recipients that do not bounce stay incomplete and are retried when
            // NextRelayAttempt passes. If any bounced recipient came from a catch-all, the whole
            // bounce follows the catch-all rule.
            if (errorResults.Count > 0)
            {
                Bounce(args.spoolMessage, errorResults, isCatchAllBounce);
            }

            args.spoolMessage.ReportDeliveries();
        } // end remote delivery finished

        private void RecipientCompleted(SpoolMessage spoolMessage, Recipient recipient, CompletionResult completionResult, RecipientType recipientType)
        {
            // Marks the recipient done and counts it, then raises events. A message carrying an
            // X-ZallaLio-Event header raises none, which keeps event-generated mail from raising
            // more events.
            spoolMessage.RecipientCompleted(recipient);
            this.deliveryCount++;
			
            switch (recipientType)
            {
                case RecipientType.Local:
                    try
                    {
                        // A local delivery raises ReceivedMessage, and also SentMessage when the
                        // sender is local.
                        if (spoolMessage.Message.Header["X-ZallaLio-Event"].Trim().Length == 0)
                        {
                            // spoolmessage came in from local user
                            bool isIntraDomain = mailman.IsLocalAddress(spoolMessage.HeaderFile.ReturnPath);
							
                            List<EventArgument> args = new List<EventArgument>();

                            args.Add(new EventArgumentString("toaddress", recipient.RecipientAddress));
                            args.Add(new EventArgumentString("emailaddress", recipient.RecipientAddress));
                            args.Add(new EventArgumentString("todomain", recipient.DomainName));
                            args.Add(new EventArgumentString("fromaddress", spoolMessage.HeaderFile.ReturnPath));
                            args.Add(new EventArgumentString("fromdomain", spoolMessage.HeaderFile.ReturnPathDomain));
                            args.Add(new EventArgumentString("subject", spoolMessage.Message.Header["subject"]));
                            args.Add(new EventArgumentString("spamlevel", recipient.spamLevel));
                            args.Add(new EventArgumentInt("sizekb", (int)(spoolMessage.Size / 1024)));
                            args.Add(new EventArgumentBool("intradomain", isIntraDomain));
                            args.Add(new EventArgumentComplex("spoolmessage", spoolMessage));

                            mailman.eventManager.FireEvent(MailEventType.ReceivedMessage, args);
                            if (isIntraDomain)
                                mailman.eventManager.FireEvent(MailEventType.SentMessage, args);
                        }
                    }
                    catch { }
                    this.localDeliveryCount++;
                    break;

                case RecipientType.Remote:
                    try
                    {
                        if (spoolMessage.Message.Header["X-ZallaLio-Event"].Trim().Length == 0)
                        {
                            List<EventArgument> args = new List<EventArgument>();

                            args.Add(new EventArgumentString("toaddress", recipient.RecipientAddress));
                            args.Add(new EventArgumentString("todomain", recipient.DomainName));
                            args.Add(new EventArgumentString("fromaddress", spoolMessage.HeaderFile.ReturnPath));
                            args.Add(new EventArgumentString("emailaddress",  spoolMessage.HeaderFile.ReturnPath));
                            args.Add(new EventArgumentString("fromdomain", spoolMessage.HeaderFile.ReturnPathDomain));
                            args.Add(new EventArgumentString("spamlevel", recipient.spamLevel));
                            args.Add(new EventArgumentString("subject", spoolMessage.Message.Header["subject"]));
                            args.Add(new EventArgumentInt("sizekb", (int)(spoolMessage.Size / 1024)));
                            args.Add(new EventArgumentBool("intradomain", false));
                            args.Add(new EventArgumentComplex("spoolmessage", spoolMessage));

                            mailman.eventManager.FireEvent(MailEventType.SentMessage, args);
                        }
                    }
                    catch { }

                    // Throttle accounting and counters for remote recipients; throttle errors are
                    // ignored.
                    try { ThrottleHelper.ReportThrottleValue(spoolMessage, ThrottleType.MessagesOut, 1); }
                    catch { }


                    IncrementRemoteDeliveryCounters(spoolMessage.Priority);

                    break;
            }

            if (log != null)
                log.Add(string.Format("[{3}] Delivery for {0} to {1} has completed ({2})", spoolMessage.HeaderFile.ReturnPath, recipient.RecipientAddress, completionResult.ToString(), spoolMessage.ID), LogLevels.Detailed);
        }

        private object deliveryCountLockObj = new object();

        private void IncrementRemoteDeliveryCounters(int priority)
        {
            int index;

            // One lock covers both the total and the per-priority slot, so they change together.
            lock(deliveryCountLockObj)
            {
                this.remoteDeliveryCount++;
                
                index = priority - 1;
                if (index >= 0 && index < remoteDeliveryCountsByPriority.Length)
                    remoteDeliveryCountsByPriority[index]++;
                
                if (mailman.IsEnterprise)
                    PerfCounterHelper.IncrementCounter("Outgoing Messages");
            }
        }

        private void AddRecipientToSpoolMessage(object spoolMessage, string recipient)
        {
            // Target of the event actions' add-recipient delegate. The recipient is added with the
            // message's return path as sender.
            SpoolMessage sp = spoolMessage as SpoolMessage;
            sp.AddRecipient(sp.HeaderFile.ReturnPath, recipient, "");
        }
        
        private void LocalRecipientCompleted(SpoolMessage spoolMessage, LocalRecipient localRecipient)
        {
            // Local-delivery counterpart of RecipientCompleted: it raises the same events, plus
            // writes a log line naming what happened to the recipient.
            spoolMessage.RecipientCompleted(localRecipient);
            
            if (spoolMessage.Message.Header["X-ZallaLio-Event"].Trim().Length == 0)
            {
                try
                {
                    // spoolmessage came in from local user
                    bool isIntraDomain = mailman.IsLocalAddress(spoolMessage.HeaderFile.ReturnPath);
                    List<EventArgument> args = new List<EventArgument>();

                    args.Add(new EventArgumentString("toaddress", localRecipient.RecipientAddress));
                    args.Add(new EventArgumentString("emailaddress", localRecipient.RecipientAddress));
                    args.Add(new EventArgumentString("todomain", localRecipient.DomainName));
                    args.Add(new EventArgumentString("fromaddress", spoolMessage.HeaderFile.ReturnPath));
                    args.Add(new EventArgumentString("fromdomain", spoolMessage.HeaderFile.ReturnPathDomain));
                    args.Add(new EventArgumentString("subject", spoolMessage.Message.Header["subject"]));
                    args.Add(new EventArgumentString("spamlevel", localRecipient.spamLevel));
                    args.Add(new EventArgumentInt("sizekb", (int)(spoolMessage.Size / 1024)));
                    args.Add(new EventArgumentBool("intradomain", isIntraDomain));
                    args.Add(new EventArgumentComplex("spoolmessage", spoolMessage));

                    mailman.eventManager.FireEvent(MailEventType.ReceivedMessage, args);
                    if (isIntraDomain)
                        mailman.eventManager.FireEvent(MailEventType.SentMessage, args);
                }
                catch { }
            }
            
            this.deliveryCount++;
            this.localDeliveryCount++;
            // The outcome text is built from the recipient's flags, and deleted takes the place of
            // delivered. Example: forwarded and deleted on forward gives "Forwarded Deleted". This
            // local variable named log hides the field, hence this.log below.
            string log = "";
            if (localRecipient.bounced)
                log = "Bounced ";
            if (localRecipient.forwarded)
                log += "Forwarded ";
            if (localRecipient.deleted)
                log += "Deleted ";
            else if (localRecipient.delivered)
                log += "Delivered";

			if (log.Length == 0)
				log = "No action taken";

            if (this.log != null)
                this.log.Add(string.Format("[{3}] Delivery for {0} to {1} has completed ({2}) Filter: {4}", spoolMessage.HeaderFile.ReturnPath, localRecipient.RecipientAddress, log.Trim(), spoolMessage.ID, localRecipient.filterName), LogLevels.Detailed);
        }

        
        private bool IsAutoResponseAllowed(SpoolMessage spoolMessage)
        {
            // Decides whether a sender may receive an autoresponse. A blacklisted sending IP
            // refuses first, and a local sender is then allowed. Otherwise the restriction level
            // decides, with the SPF result read from the spam header text. An exception allows the
            // response.
            string returnedSpfResult = "";
            try
            {
                string sendersIP = spoolMessage.Message.Header.SendersIP;

                if (mailman.settings.AccessManagers_Smtp.IsBlackListed(sendersIP))
                    return false;

                if (mailman.IsLocalAddress(spoolMessage.HeaderFile.ReturnPath))
                    return true;

                switch (mailman.settings.DeliverySettings.arRestrictionLevel)
                {
                    case AutoResponseRestrictionLevel.Enabled:
                        // allow response - default action
                        break;
                    case AutoResponseRestrictionLevel.Disabled:
                        // disallow response
                        return false;
                    // Requires "spf_pass" somewhere in the spam header value, case-insensitively.
                    case AutoResponseRestrictionLevel.RequireSpfPass:
                        // disallow response if the sender didn't pass spf
                        returnedSpfResult = spoolMessage.SpamHeaderValue.ToLowerInvariant();
                        if (returnedSpfResult.IndexOf("spf_pass") == -1)
                            return false;
                        break;
                    // Refuses when "spf_fail" or "spf_softfail" appears; no SPF result at all
                    // passes.
                    case AutoResponseRestrictionLevel.RequireSpfNotFail:
                        // disallow response if the sender didn't pass spf
                        returnedSpfResult = spoolMessage.SpamHeaderValue.ToLowerInvariant();
                        if (returnedSpfResult.IndexOf("spf_fail") != -1 || returnedSpfResult.IndexOf("spf_softfail") != -1)
                            return false;
                        break;
                }
            }
            catch { }

            return true;
        }

        /// <summary>
        /// Returns true if the sender is local or the configured bounce restriction allows a bounce
        /// </summary>
        private bool IsBounceAllowed(SpoolMessage spoolMessage)
        {
            string returnedSpfResult = "";
            try
            {
                // Unlike IsAutoResponseAllowed, a local sender is allowed before the IP blacklist
                // is checked. Unknown levels and exceptions allow the bounce.
                if (mailman.IsLocalAddress(spoolMessage.HeaderFile.ReturnPath))
                    return true;

                string sendersIP = spoolMessage.Message.Header.SendersIP;

                if (mailman.settings.AccessManagers_Smtp.IsBlackListed(sendersIP))
                    return false;

                switch (mailman.settings.DeliverySettings.cfBounceRestrictionLevel)
                {
                    case ContentFilterBounceRestrictionLevel.Enabled:
                        // allow response
                        return true;
                        
                    case ContentFilterBounceRestrictionLevel.Disabled:
                        // disallow response
                        return false;
                        
                    case ContentFilterBounceRestrictionLevel.RequireSpfPass:
                        // disallow response if the sender didn't pass spf
                        returnedSpfResult = spoolMessage.SpamHeaderValue.ToLowerInvariant();
                        if (returnedSpfResult.IndexOf("spf_pass") != -1)
                            return true;
                        return false;
                        
                    case ContentFilterBounceRestrictionLevel.RequireSpfNotFail:
                        // disallow response if the sender didn't pass spf
                        returnedSpfResult = spoolMessage.SpamHeaderValue.ToLowerInvariant();
                        if (returnedSpfResult.IndexOf("spf_fail") != -1 || returnedSpfResult.IndexOf("spf_softfail") != -1)
                            return false;
                        return true;
                }
            }
            catch { }

            return true;
        }

        private void Bounce(SpoolMessage spoolMessage, List<RemoteDeliveryRecipientResult> resultList, bool isCatchAllBounce)
        {
            // Bounces remote results. A smarthost block sends nothing. When every result is an
            // outgoing block, a bounce goes out only if bouncing outgoing blocks is enabled. An
            // empty return path goes to the postmaster when double bounces are set that way.
            CompletionResult completionResult = CompletionResult.Bounced;
            // Starts true only when there are results, so an empty list is not treated as all
            // outgoing blocks. Example: two results where only one is an outgoing block give
            // false, and the bounce goes out.
            bool allOutgoingBlock = resultList.Count > 0;
            bool isSmarthostBlock = false ;
            
            foreach (RemoteDeliveryRecipientResult recipientResult in resultList)
            {
                isSmarthostBlock = isSmarthostBlock || recipientResult.result.isSmarthostBlock;
                allOutgoingBlock = allOutgoingBlock && recipientResult.result.isOutgoingBlock;
            }

            if (!isSmarthostBlock)
            {
                if (!allOutgoingBlock || (mailman.settings.DeliverySettings.bounceOutgoingBlocks && allOutgoingBlock != false))
                {
                    if (spoolMessage.HeaderFile.ReturnPath.Trim() == "")
                    {
                        if (mailman.settings.DeliverySettings.doubleBounceOption == DoubleBounceOption.SendToPostmaster)
                            this.DeliverToPostmaster(spoolMessage);
                    }
                    else if (resultList.Count > 0)
                    {
                        // A bounce needs IsBounceAllowed and, for catch-all recipients, the
                        // catch-all setting; otherwise the recipients are recorded as deleted.
                        if (IsBounceAllowed(spoolMessage) && (!isCatchAllBounce || mailman.settings.DeliverySettings.allowSystemResponsesToCatchallMessages))
                            Bouncer.Bounce(this.spoolManager.NextPath, spoolMessage, resultList, log);
                        else
                            completionResult = CompletionResult.Deleted;
                    }
                }
            }

            // Each recipient in the list is completed, whether or not a bounce was sent.
            foreach (RemoteDeliveryRecipientResult recipientResult in resultList)
                RecipientCompleted(spoolMessage, recipientResult.recipient, completionResult, RecipientType.Remote);
        }

        private void Bounce(SpoolMessage spoolMessage, Recipient recipient, BounceReason bounceReason)
        {
            // Wraps one recipient in a list for the list overload.
            List<Recipient> recipientList = new List<Recipient>();
            recipientList.Add(recipient);
            Bounce(spoolMessage, recipientList, bounceReason);
        }

        private void Bounce(SpoolMessage spoolMessage, List<Recipient> recipientList, BounceReason bounceReason)
        {
            // Builds one shared failure result from the reason and bounces all listed recipients
            // with it. Recipients are completed as Deleted when no bounce may be sent.
            CompletionResult completionResult = CompletionResult.Bounced;
            if (spoolMessage.HeaderFile.ReturnPath.Trim() == "")
            {
                if (mailman.settings.DeliverySettings.doubleBounceOption == DoubleBounceOption.SendToPostmaster)
                    this.DeliverToPostmaster(spoolMessage);
            }
            else if (IsBounceAllowed(spoolMessage))
            {
                EvbeDex.ZallaLio.SmtpClient.SmtpRecipientResult sendResult = new EvbeDex.ZallaLio.SmtpClient.SmtpRecipientResult();
                sendResult.succeeded = false;

                // Only RecipientRefusedBySmtpServer sets an error code, 550; the other reasons
                // carry text only.
                switch (bounceReason)
                {
                    case BounceReason.FailedAllAttempts:
                        sendResult.errorText = "Failed multiple send attempts";
                        break;

                    case BounceReason.RecipientRefusedBySmtpServer:
                        sendResult.errorCode = 550;
                        sendResult.errorText = "Invalid address";
                        break;

                    case BounceReason.RejectedByRecipient:
                        sendResult.errorText = "Recipient spam or content filter rejected the message";
                        break;

                    case BounceReason.SizeLimitExceeded:
                        sendResult.errorText = "Message exceeded the domain's maximum message size limit";
                        break;

                    case BounceReason.MailboxSizeLimitExceeded:
                        sendResult.errorText = "The mailbox is full";
                        break;

                    case BounceReason.DomainSizeLimitExceeded:
                        sendResult.errorText = "The domain size limit has been exceeded";
                        break;

                    case BounceReason.RecipientDoesNotExist:
                        sendResult.errorText = "The recipient does not exist";
                        break;
                }
                
                List<RemoteDeliveryRecipientResult> addresses = new List<RemoteDeliveryRecipientResult>();
                
                for (int i = 0; i < recipientList.Count; i++)
                {
                    RemoteDeliveryRecipientResult resultPair = new RemoteDeliveryRecipientResult(recipientList[i], sendResult);
                    addresses.Add(resultPair);
                }

                Bouncer.Bounce(spoolManager.NextPath, spoolMessage, addresses, log);
            }
            else
                completionResult = CompletionResult.Deleted;

            // Completion is recorded with RecipientType.Remote for every recipient passed in,
            // whatever its kind.
            for (int i = 0; i < recipientList.Count; i++)
                RecipientCompleted(spoolMessage, recipientList[i], completionResult, RecipientType.Remote);
        }

        private MessageArchiveRule GetMessageArchiveRule(string domain)
        {
            // Looks up the rule by domain. A domain alias falls back to the rule of the domain it
            // points to.
            string hash = MessageArchiveRule.GetHashKey(domain);
            MessageArchiveRule rule = (MessageArchiveRule)mailman.settings.DomainArchiveRuleHT[hash];
            
			if (rule == null)
            {
                // try alias
                hash = MessageArchiveRule.GetHashKey(mailman.GetDomainNameFromAlias(domain));
                rule = (MessageArchiveRule)mailman.settings.DomainArchiveRuleHT[hash];
            }

            return rule;
        }
        
        private string[] CatchAll(Domain domain)
        {
            Alias alias = null;

            // Only an enabled catch-all with an existing alias yields targets. Otherwise the list
            // is empty and the caller bounces.
            if (domain.settings.caRestrictionLevel == CatchAllRestrictionLevel.Enabled &&
                domain.GetAlias(domain.settings.catchAll, out alias))
            {
                return alias.AliasTargetList;
            }

            return new string[0];
        }
        
        private bool ViolatesSizeLimit(SpoolMessage spoolMessage)
        {
            // The limit is in kilobytes, taken from the sender's domain; 0 or no domain means no
            // limit. Example: with a limit of 10240, a 10,486,000-byte message truncates to 10240
            // KB, which is not greater, so it passes.
            int messageSizeLimitInKb = 0;
            if (spoolMessage.SendersDomain != null)
                messageSizeLimitInKb = spoolMessage.SendersDomain.settings.maxMessageSize;

            if (messageSizeLimitInKb != 0 &&
                spoolMessage.Message.Size / 1024 > messageSizeLimitInKb)
            {
                return true;
            }

            return false;
        }
        
        private void ThreadReleased()
        {
            // Only records the release; ThreadCount applies it on its next read.
            lock (this.threadCountLockObj)
                this.freedThreadCount++;
        }
        
        private void ThreadSpamReleased()
        {
            lock (this.threadSpamCountLockObj)
                this.freedSpamThreadCount++;
        }

        /// <summary>
        /// Public locks for the two thread counters.
        /// </summary>
        public object threadCountLockObj = new object();
        
        public object threadSpamCountLockObj = new object();
        
        /// <summary>
        /// Win32 call that returns the short 8.3 form of a path and its length. It is used so
        /// config files get paths without spaces.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "GetShortPathName", CharSet = CharSet.Auto)]
        public static extern int GetShortPathName([MarshalAs(UnmanagedType.LPTStr)] string path, [MarshalAs(UnmanagedType.LPTStr)] StringBuilder shortPath, int shortPathLength);

        private void RestartClamD()
        {
            // Kills the scanner and the updater if present, then starts again. Each step's failure
            // is ignored, so the next step still runs.
            try
            {
                if (clamDProcess != null)
                    clamDProcess.Kill();
            }
            catch { }
            try
            {
                if (freshClamProcess != null)
                    freshClamProcess.Kill();
            }
            catch { }
            
            try
            {
                StartClamD();
            }
            catch
            { }
        }

        /// <summary>
        /// Shared by all instances. The lock serialises definition updates, and ClamDUpdater lets
        /// StartClamD see whether an update thread is still alive.
        /// </summary>
        private static object freshClamLockObj = new object();
        private static Thread ClamDUpdater = null;
        
        private void StartClamD()
        {
            // Runs every pass through LoadOperationalSettings. Nothing happens when the scanner is
            // disabled or remote.
            if (!mailman.settings.spamCheckClamD.Enabled)
                return;

            if (mailman.settings.spamCheckClamD.Remote == true)
                return;

            string clamRoot = Path.Combine(DataManager.mailRootPath, "Clam");
            WindowsPrincipal pricipal = new WindowsPrincipal(WindowsIdentity.GetCurrent());

            VerifyClamPath(clamRoot);

            // Definitions are refreshed when the six-hour timer passes or no definition date is
            // known yet. The update runs on its own thread, so the delivery pass does not wait for
            // it.
            if (DateTime.Now > nextFreshClam || mailman.settings.spamCheckClamD.VirusDefs == DateTime.MinValue)
            {
                // Create the log file if it doesn't exist yet
                if (!File.Exists(Path.Combine(clamRoot, @"log\freshclam.log")))
                {
                    // Create our log dir if it doesn't exist
                    string logDir = Path.Combine(clamRoot, "log");
                    if (!Directory.Exists(logDir))
                        Directory.CreateDirectory(logDir);

                    System.IO.File.Create(Path.Combine(clamRoot, @"log\freshclam.log"));
                }
                else
                {
                    // We need to see if we have permissions - if we do, there won't be an owner showing the transition from system------
                    FileSecurity fileSecurity = new FileSecurity(Path.Combine(clamRoot, @"log\freshclam.log"), AccessControlSections.All);

                    // A log file owned by the current identity with no explicit access rules is
                    // deleted and created again.
                    if (pricipal.Identity.Name.ToLowerInvariant() == fileSecurity.GetOwner(typeof(NTAccount)).Value.ToLowerInvariant())
                    {
                        if (fileSecurity.GetAccessRules(false, true, typeof(NTAccount)).Count == 0)
                        {
                           System.IO.File.Delete(Path.Combine(clamRoot, @"log\freshclam.log"));
                           System.IO.File.Create(Path.Combine(clamRoot, @"log\freshclam.log"));
                        }
                    }
                }

                // Check for new definitions every six hours
                nextFreshClam = DateTime.Now.AddHours(6);

                // Check for already existing thread - was having an issue where it would run multiple updates at once
                if (ClamDUpdater != null && ClamDUpdater.IsAlive)
                    return;

                // Use a thread and check for it later rather than use the process and be forced to wait
                ThreadStart ts = new ThreadStart(UpdateClamD);
                // Kept in the static field so the next call can tell whether it is still running.
                ClamDUpdater = new Thread(ts);
                ClamDUpdater.IsBackground = true;
                ClamDUpdater.Start();
            }
            
            // A scanner is started or attached only when none is known or the known one has
            // exited, and the executable exists.
            if (clamDProcess == null || clamDProcess.HasExited == true)
            {
                if (File.Exists(Path.Combine(clamRoot, @"bin\clamd.exe")))
                {
                    // We need to this .log crap for files b/c of the permissions system in Vista and 2008
                    if (!File.Exists(Path.Combine(clamRoot, @"log\clamd.log")))
                    {
                        File.Create(Path.Combine(clamRoot, @"log\clamd.log"));
                    }
                    else
                    {
                        FileSecurity fileSecurity = new FileSecurity(Path.Combine(clamRoot, @"log\clamd.log"), AccessControlSections.All);
                        if (pricipal.Identity.Name.ToLowerInvariant() == fileSecurity.GetOwner(typeof(NTAccount)).Value.ToLowerInvariant())
                        {
                            // Should return no permission set initially - I am assuming we have control over it now
                            if (fileSecurity.GetAccessRules(false, true, typeof(NTAccount)).Count == 0)
                            {
                               File.Delete(Path.Combine(clamRoot, @"log\clamd.log"));
                               File.Create(Path.Combine(clamRoot, @"log\clamd.log"));
                            }
                        }
                    }

                    // Rewrite the config file - when changed by user for making custom settings, their would be 
                    // no way for ZallaLio to know.
                    if (!File.Exists(Path.Combine(clamRoot, @"etc\clamd.conf")))
                    {
                        // A missing config is written with a fixed set of options and Unix line
                        // endings, using short paths for the log, temp and database directories.
                        using (StreamWriter clamconfig = new StreamWriter(Path.Combine(clamRoot, @"etc\clamd.conf")))
                        {
                            // Grab short path so no spaces - ClamD does not handle having a space in a path in its config
                            StringBuilder shortPath = new StringBuilder(255);
                            GetShortPathName(clamRoot, shortPath, shortPath.Capacity);

                            // Had to use newlines to avoid win/unix issue
                            clamconfig.WriteLine((string.Format(@"LogFile {0}
LogFileMaxSize 1M
LogTime yes
LogFileUnlock yes
TemporaryDirectory {2}
DatabaseDirectory {3}
FixStaleSocket yes
TCPSocket 3310
TCPAddr 127.0.0.1
MaxConnectionQueueLength 30
StreamMaxLength 5M
MaxQueue 200
MaxThreads 100
ReadTimeout 60
IdleTimeout 60
MaxDirectoryRecursion 15
FollowDirectorySymlinks yes
FollowFileSymlinks yes
SelfCheck 1800
AllowSupplementaryGroups yes
ExitOnOOM yes
ScanPE yes
ScanOLE2 yes
ScanMail yes
MailFollowURLs no
ScanHTML yes
ScanArchive yes",
                    Path.Combine(shortPath.ToString(), @"log\clamd.log"),
                    Path.Combine(shortPath.ToString(), @"clamd.pid"),
                    Path.Combine(shortPath.ToString(), @"tmp"),
                    Path.Combine(shortPath.ToString(), @"share\clamav"),
                    Path.Combine(shortPath.ToString(), @"clamd.sock"))).Replace("\r\n", "\n"));
                        }
                    }
                    else
                    {
                        // Get the current config and rewrite it after testing for config changes
                        string currentConfig = File.ReadAllText(Path.Combine(clamRoot, @"etc\clamd.conf"));
                        // An existing config keeps the user's settings. A MaxQueue line is put in
                        // front when absent, and line endings are converted to Unix style.
                        using (StreamWriter output = new StreamWriter(Path.Combine(clamRoot, @"etc\clamd.conf")))
                        {
                            // Can't be added to config for versions under .96
                            if (!currentConfig.Contains("MaxQueue"))
                                output.Write("MaxQueue 200\n");

							output.Write(currentConfig.Replace("\r\n", "\n"));
                        }
                    }

                    // Attach to existing running clam process
                    Process[] clamProcesses = Process.GetProcessesByName("clamd");
                    // An already running clamd process is adopted rather than starting a second
                    // one.
                    if (clamProcesses.Length > 0)
                    {
                        this.clamDProcess = clamProcesses[0];
                        return;
                    }

                    // Our socket we have setup can not be overriden
                    if (File.Exists(Path.Combine(clamRoot, "clamd.sock")))
                        File.Delete(Path.Combine(clamRoot, "clamd.sock"));

                    // Get rid of the old pid before running
                    if (File.Exists(Path.Combine(clamRoot, "clamd.pid")))
                        File.Delete(Path.Combine(clamRoot, "clamd.pid"));

                    // Starts are spaced at least 30 seconds apart, using UTC times, so repeated
                    // passes cannot start the process in a tight loop.
                    if (nextClamStartAttempt < DateTime.UtcNow)
                    {
                        ProcessStartInfo startInfo = new ProcessStartInfo(@"bin\clamd.exe", @"-c etc\clamd.conf");
                        startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                        startInfo.WorkingDirectory = clamRoot;
                        clamDProcess = Process.Start(startInfo);

                        // Wait 30 seconds before trying to start it again so it doesn't hog CPU
                        nextClamStartAttempt = DateTime.UtcNow.AddSeconds(30);
                    }
                }
            }
        }

        /// <summary>
        /// Earliest UTC time for the next scanner start; MinValue allows the first start at once.
        /// </summary>
        private DateTime nextClamStartAttempt = DateTime.MinValue;

        private void UpdateClamD()
        {
            // Runs on the updater thread. The lock makes concurrent calls wait, so only one update
            // runs at a time.
            try
            {
                // Locked so only one update thread runs at any given time
                lock (freshClamLockObj)
                {
                    string clamRoot = Path.Combine(DataManager.mailRootPath, "Clam");

                    if (File.Exists(Path.Combine(clamRoot, @"bin\freshclam.exe")))
                    {
                        VerifyClamPath(Path.Combine(clamRoot, @"etc\"));

                        // Rewrite the config file - when changed by user for making custom settings, their would be 
                        // no way for ZallaLio to know.
                        if (!File.Exists(Path.Combine(clamRoot, @"etc\freshclam.conf")))
                        {
                            using (StreamWriter freshconfig = new StreamWriter(Path.Combine(clamRoot, @"etc\freshclam.conf")))
                            {
                                // Grab short path so no spaces - ClamD does not handle having a space in a path in its config
                                StringBuilder shortPath = new StringBuilder(255);
                                GetShortPathName(clamRoot, shortPath, shortPath.Capacity);

                                freshconfig.Write(string.Format(@"DatabaseDirectory {0}
UpdateLogFile {1}
PidFile {2}
AllowSupplementaryGroups yes
DNSDatabaseInfo current.cvd.clamav.net
DatabaseMirror database.clamav.net
MaxAttempts 3
Checks 24
NotifyClamd {3}".Replace("\r\n", "\n"),
                        Path.Combine(shortPath.ToString(), @"share\clamav"),
                        Path.Combine(shortPath.ToString(), @"log\freshclam.log"),
                        Path.Combine(shortPath.ToString(), @"freshclam.pid"),
                        Path.Combine(shortPath.ToString(), @"etc\clamd.conf")));

                            }
                        }
                        else
                        {
                            // Get the current config if it there
                            string currentConfig = File.ReadAllText(Path.Combine(clamRoot, @"etc\freshclam.conf"));
                            // An existing updater config is only rewritten with Unix line endings.
                            using (StreamWriter output = new StreamWriter(Path.Combine(clamRoot, @"etc\freshclam.conf")))
                            {
                                output.Write(@currentConfig.Replace("\r\n","\n"));
                            }
                        }

                        if (File.Exists(Path.Combine(clamRoot, @"bin\freshclam.exe")))
                        {
                            // Check every 24 hours, try 3 times after that per day
                            ProcessStartInfo info = new ProcessStartInfo(@"bin\freshclam.exe", "--config-file=etc\\freshclam.conf");
                            info.WindowStyle = ProcessWindowStyle.Hidden;
                            info.WorkingDirectory = clamRoot;

                            Process updater = Process.Start(info);
                            freshClamProcess = updater;
                            // Blocks this background thread until the updater exits, then reads
                            // the definitions date.
                            updater.WaitForExit();

                            // Pull the time of the updated file by checking each config and grabbing the newest
                            FileInfo dailycvd = new FileInfo(Path.Combine(clamRoot, @"share\clamav\daily.cvd"));
                            // The definitions date is the newest write time among the main
                            // definitions file, the compact file and the incremental directory. In
                            // .NET a missing file reports the earliest file time, so it does not
                            // win.
                            DateTime defs = dailycvd.LastWriteTime;

                            FileInfo daily = new FileInfo(Path.Combine(clamRoot, @"share\clamav\daily.cld"));
                            if (daily.LastWriteTime > defs)
                                defs = daily.LastWriteTime;

                            DirectoryInfo incremental = new DirectoryInfo(Path.Combine(clamRoot, @"share\clamav\daily.inc"));
                            if (incremental.LastWriteTime > defs)
                                defs = incremental.LastWriteTime;

                            mailman.settings.spamCheckClamD.VirusDefs = defs;

                            // No logging needed because it is logged to freshclam.log               
                        }
                    }
                }
            }
            catch { }
        }

        private void VerifyClamPath(string Path)
        {
            // Verify we can create our directory
            try
            {
                // Creates the directory if needed and throws if it still does not exist
                // afterwards. The parameter named Path hides System.IO.Path inside this method.
                if (!Directory.Exists(Path))
                    Directory.CreateDirectory(Path);
            }
            catch
            {
                // It still doesn't exist
                if (!Directory.Exists(Path))
                    throw new Exception("Unable to create path: " + Path);
            }

            if (!Directory.Exists(Path))
                throw new Exception("Unable to create path: " + Path);

        }

        private void LoadOperationalSettings()
        {
            // Called at the start of every pass. A failure in one part falls back to defaults
            // rather than stopping the pass.
            try
            {
                try
                {
                    StartClamD();
                }
                catch (Exception ex)
                {
                    if (log != null)
                        log.Add("Exception " + ex.ToString(), LogLevels.Detailed);
                }

                // The retry schedule is rebuilt only when the setting text changes. Entries are
                // minutes separated by commas, and an entry that does not parse becomes one
                // minute. Example: "15, 30, x" gives 15, 30 and 1 minutes, three retries in all.
                if (lastRetryTimes != mailman.settings.DeliverySettings.relayRetryTimes)
                {
                    lastRetryTimes = mailman.settings.DeliverySettings.relayRetryTimes;

                    try
                    {
                        string[] offsets = mailman.settings.DeliverySettings.relayRetryTimes.Split(',');

                        retryOffsets = new TimeSpan[offsets.Length];
                        for (int i = 0; i < offsets.Length; i++)
                        {
                            try { retryOffsets[i] = new TimeSpan(0, int.Parse(offsets[i].Trim()), 0); }
                            catch { retryOffsets[i] = new TimeSpan(0, 1, 0); }
                        }
                    }
                    catch
                    {
                        // If the whole setting fails to parse, four 30-minute retries are used.
                        retryOffsets = new TimeSpan[4] { new TimeSpan(0, 30, 0), new TimeSpan(0, 30, 0), new TimeSpan(0, 30, 0), new TimeSpan(0, 30, 0) };
                    }
                }

                virusCheckDelay = mailman.settings.DeliverySettings.relayInterval;
                // Messages still being written after two hours count as abandoned.
                writeTimeOut = DateTime.Now.Subtract(new TimeSpan(2, 0, 0));
                remoteDeliveryCommandTimeout = mailman.settings.DeliverySettings.deliveryCommandTimeout * 1000;

                // Timeouts are seconds in the settings and milliseconds in SpoolExecutable and
                // SmtpClientSession. The static values are written only when they differ.
                int newTimeOut = mailman.settings.VirusSettings.spoolExecutableTimeOut * 1000;
                if (SpoolExecutable.spoolExecutableTimeOut != newTimeOut)
                    SpoolExecutable.spoolExecutableTimeOut = newTimeOut;

                if (SmtpClientSession.hostName != mailman.settings.ServerSettings.hostName)
                    SmtpClientSession.hostName = mailman.settings.ServerSettings.hostName;

                if (SmtpClientSession.timeout != remoteDeliveryCommandTimeout)
                    SmtpClientSession.timeout = remoteDeliveryCommandTimeout;

                SpoolExecutable.visible = mailman.settings.VirusSettings.spoolExecutableVisible;

                string dns1 = mailman.settings.ResolvedDns1.Trim();
                string dns2 = mailman.settings.ResolvedDns2.Trim();

                // With at least one DNS server configured, the server list is replaced when the
                // pair changes, using both or whichever one is set. The cache is cleared so old
                // lookups do not outlive the change.
                if (dns1.Length > 0 || dns2.Length > 0)
                {
                    string dnsPair = dns1 + "," + dns2;
                    if (dnsPair != lastSetDns)
                    {
                        if (dns1.Length > 0 && dns2.Length > 0)
                            DnsManager.DnsServers = new String[2] { dns1, dns2 };
                        else if (dns1.Length > 0)
                            DnsManager.DnsServers = new String[1] { dns1 };
                        else
                            DnsManager.DnsServers = new String[1] { dns2 };

                        lastSetDns = dnsPair;
                        DnsManager.ClearCache();
                    }
                }
                
                // The outbound binding is applied only if it matches one of the server's local
                // addresses. An address that does not match is cleared, both here and in the
                // stored setting.
                if (remoteDeliveryLocalBindingIP != mailman.settings.DeliverySettings.DefaultOutboundDeliveryBinding)
                {
                    bool isAllowed = false;
                    string desiredIP = mailman.settings.DeliverySettings.DefaultOutboundDeliveryBinding.Trim();
                    if (desiredIP.Length == 0)
                    {
                        remoteDeliveryLocalBindingIP = "";
                        SmtpClientSession.localIPBindingOld = "";
                    }
                    else
                    {
                        foreach (System.Net.IPAddress ipAddress in mailman.settings.LocalIpList)
                        {
                            if (desiredIP == ipAddress.ToString())
                            {
                                isAllowed = true;
                                break;
                            }
                        }

                        if (isAllowed)
                        {
                            remoteDeliveryLocalBindingIP = desiredIP;
                            SmtpClientSession.localIPBindingOld = desiredIP;
                        }
                        else
                        {
                            remoteDeliveryLocalBindingIP = "";
                            mailman.settings.DeliverySettings.DefaultOutboundDeliveryBinding = "";
                            SmtpClientSession.localIPBindingOld = "";
                        }
                    }
                }
            }
            catch
            {
                // If anything above throws, retry offsets become four 30-minute entries, the
                // creation delay 5000 ms, and the write cut-off two hours.
                retryOffsets = new TimeSpan[4] { new TimeSpan(0, 30, 0), new TimeSpan(0, 30, 0), new TimeSpan(0, 30, 0), new TimeSpan(0, 30, 0) };
                virusCheckDelay = 5000;
                writeTimeOut = DateTime.Now.Subtract(new TimeSpan(2, 0, 0));
            }

            try
            {
                // The queue limits follow the settings every pass. When the scanner is enabled and
                // the spam thread limit exceeds its MaxThreads, the config is rewritten and the
                // scanner restarted so it can accept that many connections.
                spamCheckQueue.maxThreads = mailman.settings.SpamCheckSettings.maxSpamThreads;
                remoteDeliveryQueue.maxThreads = mailman.settings.DeliverySettings.maxRelayThreads;

                if (mailman.settings.spamCheckClamD.Enabled)
                {
                    if (!clamMaxThreadCountLoaded)
                        LoadClamMaxThreadCount();

                    if (clamMaxThreadCountLoaded && mailman.settings.SpamCheckSettings.maxSpamThreads > clamMaxThreadCount)
                        ResetClamMaxThreads(mailman.settings.SpamCheckSettings.maxSpamThreads);

                }
            }
            catch { }
        }

        private void ResetClamMaxThreads(int newThreadCount)
        {
            // Rewrite the config
            // restart clamD
            if (RewriteClamConfigFile(newThreadCount))
            {
                clamMaxThreadCount = newThreadCount;
                RestartClamD();
            }
        }

        private bool RewriteClamConfigFile(int newThreadCount)
        {
            try
            {
                // Writes a copy with every MaxThreads line replaced, then swaps it in by deleting
                // the original and moving the copy into place. Any error returns false.
                string tempFile = DataManager.ClamConfigFilePath + ".temp";
                List<string> items = new List<string>();

                using (StreamWriter output = new StreamWriter(tempFile))
                {
                    using (StreamReader input = new StreamReader(DataManager.ClamConfigFilePath))
                    {
                        string line = input.ReadLine();
                        while (line != null)
                        {
                            // A line is a key and a value separated by a space, and the key is
                            // matched case-insensitively.
                            string[] lineParts = line.Split(' ');
                            if (lineParts.Length >= 2 && lineParts[0].Trim().ToLowerInvariant() == "maxthreads")
                                output.WriteLine(string.Format("MaxThreads {0}", newThreadCount));
                            else
                                output.WriteLine(line);

                            line = input.ReadLine();
                        }
                    }
                }

                File.Delete(DataManager.ClamConfigFilePath);
                File.Move(tempFile, DataManager.ClamConfigFilePath);

                return true;
            }
            catch { }

            return false;
        }

        private void LoadClamMaxThreadCount()
        {
            try
            {
                // Reads the first MaxThreads value from the config. A missing file leaves loaded
                // false, so the next pass reads again. A value that does not parse keeps the
                // current count but still marks the count loaded.
                if (!File.Exists(DataManager.ClamConfigFilePath))
                    return;

                using (StreamReader input = new StreamReader(DataManager.ClamConfigFilePath))
                {
                    string line = input.ReadLine();
                    while (line != null)
                    {
                        string[] lineParts = line.Split(' ');
                        if (lineParts.Length >= 2 && lineParts[0].Trim().ToLowerInvariant() == "maxthreads")
                        {
                            int testValue = 100;
                            if (!int.TryParse(lineParts[1].Trim(), out testValue))
                                break;

                            clamMaxThreadCount = testValue;
                            break;
                        }

                        line = input.ReadLine();
                    }

                    clamMaxThreadCountLoaded = true;
                }
            }
            catch { }
        }
        
        private bool clamMaxThreadCountLoaded = false;

        private int lastSpoolCleaningDay = -1;
        private void CleanSpoolDirectory()
        {
            // Runs at most once per day of the month, on the first pass after the day number
            // changes.
            if (lastSpoolCleaningDay == DateTime.Now.Day)
                return;

            lastSpoolCleaningDay = DateTime.Now.Day;

            FileInfo fileInfo;
            TimeSpan timeSpan;
            string fileName;
            string[] files = spoolManager.EmailFiles();
            for (int i = 0; i < files.Length; i++)
            {
                fileInfo = new FileInfo(files[i]);
                timeSpan = DateTime.Now.Subtract(fileInfo.CreationTime);

                // Deletes files at least a full day old whose header is gone. These are bodies
                // left behind, for example by RemoveSpoolMessage or by a spam alert stored
                // directly in a local mailbox.
                if (timeSpan.Days > 0)
                {
                    fileName = files[i].ReplaceInvariant(".eml", ".hdr");
                    
                    if (!File.Exists(fileName))
                    {
                        try
                        {
                            File.Delete(files[i]);
                        }
                        catch { }
                    }
                }
            }
        }

        /// <summary>
        /// Time of the last domain size alert per lowercased domain name, guarded by
        /// domainSizeLimitLockObj.
        /// </summary>
        private Dictionary<string, DateTime> domainSizeLimitDict = new Dictionary<string, DateTime>();
        private object domainSizeLimitLockObj = new object();

        /// <summary>
        /// Determines if it is necessary to send an alert email to the postmaster(s) that the domain size limit has been exceeded.
        /// </summary>
        /// <param name="domainName"></param>
        public void DomainSizeLimitExceeded(string domainName)
        {
            // Sends at most one alert per domain per week to the domain's main admin, who must
            // exist. Example: an alert sent Monday at noon blocks further ones until the following
            // Monday at noon.
            domainName = domainName.Trim().ToLowerInvariant();
            DateTime lastSent;

            Domain domain = null;
            if (!mailman.GetDomain(domainName, out domain))
                return;
            
            string sendTo = domain.MainDomainAdminEmail;

            if (!mailman.Exists(sendTo))
                return;

            // The time is recorded under the lock before the alert is queued, so concurrent calls
            // for one domain send one alert.
            lock (domainSizeLimitLockObj)
            {
                if (domainSizeLimitDict.ContainsKey(domainName))
                {
                    try
                    {
                        lastSent = (DateTime)domainSizeLimitDict[domainName];

                        if (DateTime.Now.Subtract(ts_OneWeek) < lastSent)
                            return;

                        domainSizeLimitDict[domainName] = DateTime.Now;
                    }
                    catch { }
                }
                else
                    domainSizeLimitDict.Add(domainName, DateTime.Now);
            }

            string limit = string.Format("{0:0.##}", domain.settings.maxSize / 1024, domain.name);
            // The X-ZallaLio-SizeLimitExceeded header lets DoLocalDelivery skip quota checks,
            // so the alert can reach a full mailbox.
            SpoolMessage.AddMessageToSpool(this.spoolManager.NextPath, "", "System Administrator", new string[] { sendTo }, "Domain size limit exceeded", new string[] { "X-ZallaLio-SizeLimitExceeded: true" },
                string.Format("The domain size limit of {0} MB for '{1}' has been exceeded.  Incoming mail is currently being rejected.\r\n",
                limit, domain.name));
        }

        /// <summary>
        /// Time of the last mailbox size alert per lowercased address.
        /// </summary>
        private Dictionary<string, DateTime> userSizeLimitDict = new Dictionary<string, DateTime>();
        private object userSizeLimitLockObj = new object();

        /// <summary>
        /// Determines if it is necessary to send an alert email to the mailbox owner and/or the postmaster(s) that the size quota has been exceeded.
        /// </summary>
        /// <param name="userName"></param>
        public void UserSizeLimitExceeded(string userName)
        {
            // Uses the same weekly throttle as the domain alert. The user gets one notice, and the
            // domain's main admin gets a second when that address exists.
            userName = userName.Trim().ToLowerInvariant();
            DateTime lastSent;
            Domain domain = null;
            User user = null;

            if (!mailman.GetDomain(StripDomain(userName), out domain) ||
                !mailman.GetUser(userName, out user))
            {
                return;
            }

            lock (userSizeLimitLockObj)
            {
                if (userSizeLimitDict.ContainsKey(userName))
                {
                    try
                    {
                        lastSent = (DateTime)userSizeLimitDict[userName];

                        if (DateTime.Now.Subtract(ts_OneWeek) < lastSent)
                            return;

                        userSizeLimitDict[userName] = DateTime.Now;
                    }
                    catch { }
                }
                else
                    userSizeLimitDict.Add(userName, DateTime.Now);
            }

            SpoolMessage.AddMessageToSpool(this.spoolManager.NextPath, "", "System Administrator", new string[] { userName }, "Mailbox size limit exceeded", new string[] { "X-ZallaLio-SizeLimitExceeded: true" },
                string.Format("The size limit of {0} MB for mailbox '{1}' has been exceeded.  Incoming mail is currently being rejected.\r\n",
                user.maxMailboxSize, userName));

            string postmasterEmail = domain.MainDomainAdminEmail;
            if (postmasterEmail.Length > 0 && mailman.Exists(postmasterEmail))
            {
                SpoolMessage.AddMessageToSpool(this.spoolManager.NextPath, "", "System Administrator", new string[] { postmasterEmail }, "Mailbox size limit exceeded", new string[] { "X-ZallaLio-SizeLimitExceeded: true" },
                    string.Format("The size limit of {0} MB for mailbox '{1}' has been exceeded.  Incoming mail to that mailbox is currently being rejected.\r\n",
                    user.maxMailboxSize, userName));
            }
        }

        /// <summary>
        /// Which setting caused a blocked forward. It selects the notice text in ForwardProhibited.
        /// </summary>
        public enum ForwardType
        {
            Alias,
            DomainContentFilter,
            UserContentFilter,
            UserSetting,
        }

        private class ArchiveDir
        {
            public int count;
            /// <summary>
            /// A 32-digit hexadecimal name, from the "n" GUID format.
            /// </summary>
            public string tempdir = Guid.NewGuid().ToString("n");
        }

        /// <summary>
        /// Time of the last forward-prohibited notice per lowercased address, shared by user and
        /// postmaster entries.
        /// </summary>
        private Hashtable forwardProhibitedHT = new Hashtable();

        public void ForwardProhibited(string localAddress, string localDomain, string targetAddress, ForwardType forwardType)
        {
            // Sends a notice about a blocked forward to the local user and to the domain's main
            // admin, each at most once a week. The notice is stored directly in their inboxes
            // rather than spooled, and any failure is ignored.
            try
            {
                localAddress = localAddress.Trim().ToLowerInvariant();
                DateTime lastSent;
                Domain domain = null;
                User user = null;

                string messageText = "";
                string bodyText = "";
                string targetDomain = StripDomain(targetAddress);

                bool goodToReport = false;
                bool goodToReportToPostmaster = false;
                string postmasterEmail = "";

                // The user is notified only when an address is given and exists. Alias forwards
                // pass an empty address, so only the admin hears of them.
                if (localAddress.Length > 0 && mailman.GetUser(localAddress, out user))
                {
                    if (!forwardProhibitedHT.Contains(localAddress))
                        goodToReport = true;
                    else
                    {
                        lastSent = (DateTime)forwardProhibitedHT[localAddress];
                        if (DateTime.Now.Subtract(ts_OneWeek) >= lastSent)
                            goodToReport = true;
                    }
                }

                if (mailman.GetDomain(localDomain, out domain))
                {
                    postmasterEmail = domain.MainDomainAdminEmail.Trim().ToLowerInvariant();
                    if (postmasterEmail.Length > 0 && mailman.GetUser(postmasterEmail, out user))
                    {
                        if (!forwardProhibitedHT.Contains(postmasterEmail))
                            goodToReportToPostmaster = true;
                        else
                        {
                            lastSent = (DateTime)forwardProhibitedHT[postmasterEmail];
                            if (DateTime.Now.Subtract(ts_OneWeek) >= lastSent)
                                goodToReportToPostmaster = true;
                        }
                    }
                }

                // Nothing to do when neither address is due a notice.
                if (!goodToReport && !goodToReportToPostmaster)
                    return;

                switch (forwardType)
                {
                    case ForwardType.Alias:
                        bodyText = string.Format("An alias under the {0} domain contains a forward to {1}.  Forwards to {2} are not allowed.\r\n",
                        localDomain, targetAddress, targetDomain);
                        break;

                    case ForwardType.DomainContentFilter:
                        bodyText = string.Format("A content filter contains a forward to {0}.  Forwards to {1} are not allowed.\r\n",
                        targetAddress, targetDomain);
                        break;

                    case ForwardType.UserContentFilter:
                        bodyText = string.Format("A content filter contains a forward to {1}.  Forwards to {2} are not allowed.\r\n",
                        localAddress, targetAddress, targetDomain);
                        break;

                    case ForwardType.UserSetting:
                        bodyText = string.Format("The user account {0} is set to forward messages to {1}.  Forwards to {2} are not allowed.\r\n",
                        localAddress, targetAddress, targetDomain);
                        break;
                }

                if (bodyText.Length == 0)
                    return;

                // Each notice also records now for its address, starting that address's week.
                if (goodToReport)
                {
                    messageText = GetMessageText("System Administrator", new string[] { localAddress }, string.Format("Forwarding to {0} is not allowed", targetDomain), bodyText);
                    DeliverLocalMessage(localAddress, messageText, "inbox");
                    forwardProhibitedHT[localAddress] = DateTime.Now;
                }

                if (goodToReportToPostmaster)
                {
                    messageText = GetMessageText("System Administrator", new string[] { postmasterEmail }, string.Format("Forwarding to {0} is not allowed", targetDomain), bodyText);
                    DeliverLocalMessage(postmasterEmail, messageText, "inbox");
                    forwardProhibitedHT[postmasterEmail] = DateTime.Now;
                }
            }
            catch { }
        }

        /// <summary>
        /// Header template for system notices: from, to, date, subject and message ID, followed by
        /// fixed MIME fields for 7-bit plain text.
        /// </summary>
        private string messageHeaderFormatStr = "From: {0}\r\nTo: {1}\r\nDate: {2}\r\nSubject: {3}\r\nmessage-id: {4}\r\nMime-Version: 1.0\r\nContent-Type: text/plain; charset=\"iso-8859-1\"\r\nContent-Transfer-Encoding: 7bit\r\n";

        private string GetMessageText(string sender, string[] recipients, string subject, string body)
        {
            // Builds a full RFC 2822 text message. Recipients are joined as "<a>, <b>", the body
            // gets a trailing CRLF, and a blank line separates header from body.
            string sendDate = RFC2822Formatter.FormatDate(DateTime.Now);
            string messageID = "", recips = "";
            StringBuilder message = new StringBuilder();

            // The message ID combines the tick count, a GUID without hyphens and the server host
            // name, so notices get distinct IDs.
            messageID = string.Format("<{0}_{1}@{2}>", Environment.TickCount, (Guid.NewGuid()).ToString().Replace("-", ""), mailman.settings.ServerSettings.hostName);

            if (recipients.Length > 0)
            {
                recips += string.Format("<{0}>", recipients[0]);

                for (int i = 1; i < recipients.Length; i++)
                    recips += string.Format(", <{0}>", recipients[i]);
            }
            
            if(!body.EndsWith("\r\n"))
                body = body + "\r\n";

            message.AppendFormat(messageHeaderFormatStr, sender, recips, sendDate, subject, messageID);
            message.AppendFormat("\r\n{0}", body);

            return message.ToString();
        }
        
        /// <summary>
        /// Subjects already reported as ham in the current hour.
        /// </summary>
        private Hashtable type3HamHT = new Hashtable();
        
        private void spamMonitor_spamAlertEvent(object sender, SpamAlertEventArgs args)
        {
            // Builds a notification message file in the next spool directory. For a local notify
            // address it is stored straight into that Inbox; otherwise a header file is written
            // next to it, so the delivery loop sends it.
            SpamMonitor spamMonitor = (SpamMonitor)sender;
            string fileName = "";

            try
            {
                string messageID = string.Format("<{0}@{1}>", Environment.TickCount, mailman.settings.ServerSettings.hostName);
                string spoolPath = this.spoolManager.NextPath;
                string fileNameBase = "AutoSpamNotification_" + Guid.NewGuid().ToString();
                // The body file is written completely before any header file exists, so
                // LoadNewSpoolMessages cannot pick up a half-written message.
                fileName = Path.Combine(spoolPath, fileNameBase + ".eml");
                StreamWriter output;
                using (output = new StreamWriter(fileName, false, Encoding.Default))
                {
                    output.WriteLine(string.Format("Date: {0}", RFC2822Formatter.FormatDate(DateTime.Now)));
                    output.WriteLine("Mime-Version: 1.0");
                    output.WriteLine("Content-Type: text/plain; charset=us-ascii");
                    output.WriteLine(string.Format("Message-Id: {0}", messageID));
                    output.WriteLine("From: \"System Administrator\"");
                    output.WriteLine(string.Format("To: <{0}>", spamMonitor.NotifyEmailAddress));
                    output.WriteLine("Subject: Auto spam notification");
                    output.WriteLine("");                    
                    output.WriteLine(string.Format("This is an automatic spam notification message generated by {0}", mailman.settings.ServerSettings.hostName));
                    output.WriteLine("");
                    output.WriteLine(string.Format("The sender {0} has exceeded the auto spam notification threshold of {1} message in {2} minutes",
                        args.offendingAddress, args.repeatThreshold, args.monitorTimeSpan.TotalMinutes));
                }

                MimeReader reader = new MimeReader(fileName);

                // In the local case the body file stays in the spool without a header, and
                // CleanSpoolDirectory removes it after a day.
                if (mailman.IsLocalAddress(spamMonitor.NotifyEmailAddress))
                    DeliverLocalMessage(new LocalRecipient(spamMonitor.NotifyEmailAddress), reader, "Inbox", "");
                else
                {       
                    // Header lines: "Written", a blank line, the recipient, priority 10 and
                    // authentication "bypass", which GetLocalAuthenticatedSenderAddress turns into
                    // the return path.
                    fileName = Path.Combine(spoolPath, fileNameBase + ".hdr");
                    using (output = new StreamWriter(fileName, false, Encoding.Default))
                    {
                        output.WriteLine("Written");
                        output.WriteLine("");
                        output.WriteLine(spamMonitor.NotifyEmailAddress);
                        output.WriteLine("priority: 10");
                        output.WriteLine("auth: bypass");
                    }
                }

                // Counts handled alerts, exposed as InternalSpamViolationCount.
                Interlocked.Increment(ref internalSpamViolationCount);
            }
            catch { }
        }

        /// <summary>
        /// Reports any non Smarthost failed destination emails as being 'good ham'.
        /// We'll report this first time through.
        /// </summary>
        /// <param name="spoolMessage"></param>
        public void ReportType3Ham(SpoolMessage spoolMessage)
        {
            MimeReader message = null;

            try
            {
                // Copies small messages to the type-3 ham folder for Bayesian training. Subjects
                // are tracked per hour: a new hour clears the table, at most 50 distinct subjects
                // are taken per hour, and a subject already seen this hour is skipped.
                if (mailman.bayesianUpdate_HamType3Hour != DateTime.Now.Hour)
                {
                    mailman.bayesianUpdate_HamType3Hour = DateTime.Now.Hour;
                    type3HamHT.Clear();
                }

                if (mailman.bayesianUpdate_HamType3Full)
                    return;

                if (type3HamHT.Count >= 50)
                    return;

                message = spoolMessage.Message;
                string subj = message.Header["subject"];

                if (type3HamHT.Contains(subj))
                    return;

                // The subject is recorded before the size test, so a message over 30 KB also uses
                // up its subject for the hour.
                type3HamHT[subj] = 0;

                string hamDir = DataManager.BayesianType3HamPath;

                if (spoolMessage.Size > 30 * 1024)
                    return;

                // A new folder resets the stored count to 0. An existing folder is counted once
                // when the count is unknown (-1). Reaching the Bayesian stats threshold sets the
                // full flag, which stops further copying while it stays set.
                if (!Directory.Exists(hamDir))
                {
                    Directory.CreateDirectory(hamDir);
                    mailman.bayesianUpdate_HamType3Count = 0;
                }
                else
                {
                    if (mailman.bayesianUpdate_HamType3Count == -1)
                    {
                        string[] files = Directory.GetFiles(hamDir, "*.eml");
                        mailman.bayesianUpdate_HamType3Count = files.Length;
                    }
                    if (mailman.bayesianUpdate_HamType3Count >= mailman.settings.spamCheckBayesian.ProcessBayesianStatsThreshold)
                    {
                        mailman.bayesianUpdate_HamType3Full = true;
                        return;
                    }
                }

                string copyGuid = Guid.NewGuid().ToString().Replace("-", "") + ".eml";
                string dest = Path.Combine(hamDir, copyGuid);

                // Each copy gets a random file name, and the count rises by one per copy.
                File.Copy(spoolMessage.MessageFilePath, dest, false);
                mailman.bayesianUpdate_HamType3Count++;
            }
            catch { }
            finally
            {
                if (message != null)
                    message.FreeMemory();
            }
        }

        private void deliverySession_forwardProhibitedEvent(string localDomain, string targetAddress)
        {
            // Alias forward blocks from remote sessions carry no local address, so only the domain
            // admin is notified.
            ForwardProhibited("", localDomain, targetAddress, ForwardType.Alias);
        }

        public void mailman_newMessageEvent(NewMessageEventArg message)
        {
            // Turns a new-message event into a spool file in the next spool directory, as HTML or
            // plain text. The sender is used for both sender fields.
            if (message.isHtml)
                SpoolMessage.AddHtmlMessageToSpool(this.spoolManager.NextPath, message.from, message.from, new string[1] { message.to }, message.subject, new string[1] { "" }, message.body);
            else
                SpoolMessage.AddMessageToSpool(this.spoolManager.NextPath, message.from, message.from, new string[1] { message.to }, message.subject, new string[1] { "" }, message.body);
        }
    }
}
