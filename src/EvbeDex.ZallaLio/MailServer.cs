namespace EvbeDex.ZallaLio
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Reflection;
    using System.Text;
    using System.Threading;
    using System.Timers;

    using EvbeDex.Common.RSS;
    using EvbeDex.Common.TimeZone;
    using EvbeDex.DNS;
    using EvbeDex.Events;
    using EvbeDex.LicensingEx;
    using EvbeDex.ReportEngine;
    using EvbeDex.ZallaLio.MailStore;
    using EvbeDex.ZallaLio.MailStore.Spam1;
    using EvbeDex.ZallaLio.RelayServer;
    using EvbeDex.ZallaLio.RelayServer.ExchangeRetrieval;
    using EvbeDex.ZallaLio.RelayServer.ImapRetrieval;
    using EvbeDex.ZallaLio.RelayServer.MessageRetrieval;
    using EvbeDex.ZallaLio.RelayServer.PopRetrieval;
    using EvbeDex.ZallaLio.Remoting;
    using EvbeDex.ZallaLio.Remoting.EmailReports;
    using EvbeDex.ZallaLio.SmtpClient;
    using EvbeDex.ZallaLio.Utilities;
    using EvbeDex.Spam;
    using EvbeDex.Spam.Commtouch;
    using EvbeDex.Spam.SpamAssassin.RuleExecutionEngine;
    using EvbeDex.Spam.SpamAssassin.RuleParser;

    using TcpServerLib;
    using TcpServerLib.LDAP;
    using TcpServerLib.Pooled;
    using IntrusionDetectionType = EvbeDex.ZallaLio.MailStore.IntrusionDetectionType;
    using LoggedInUserInfo = TcpServerLib.LoggedInUserInfo;
    using global::ZallaLio.RemoteInterface.DataClasses;

    /// <summary>
    /// MailServer main class
    /// </summary>
    public class MailServer
    {
        #region Constants

        /// <summary>
        /// URL of the feed that lists the available versions
        /// </summary>
        public const string VersionUpdateURL = "http://updates.mailvendor.example/mailproduct/SMVersions.xml";

        #endregion

        #region Static Variables

        /// <summary>
        /// Indicates the last date and time the server was started.
        /// </summary>
        public static DateTime lastStartTime = DateTime.Now;

        /// <summary>
        /// Background thread that will call the FlushLog method on all the logs once per 15 seconds.
        /// </summary>
        public static Thread logWriterThread = null;

        /// <summary>
        /// Server stat tracker for recording collected stats.
        /// </summary>
        public static ServerStatTracker sst = new ServerStatTracker();

        /// <summary>
        /// The archived statistics for the delivery server.
        /// </summary>
        public static DeliveryStatistics ssd = new DeliveryStatistics();

        #region Timers

        /// <summary>
        /// Timer used to collect statistics.
        /// </summary>
        public static System.Timers.Timer statWriteTimer = new System.Timers.Timer(6.Seconds().TotalMilliseconds);

        /// <summary>
        /// Timer used to collect delivery statistics.
        /// </summary>
        public static System.Timers.Timer deliveryStatWriteTimer = new System.Timers.Timer(6.Seconds().TotalMilliseconds);

        /// <summary>
        /// Timer used to clean-up log files when needed.
        /// </summary>
        public static System.Timers.Timer logCleanerTimer = new System.Timers.Timer(24.Hours().TotalMilliseconds);

        /// <summary>
        /// Timer used to do maintenance tasks.
        /// </summary>
        public static System.Timers.Timer fifteenMinuteTimer = new System.Timers.Timer(15.Minutes().TotalMilliseconds);

        #endregion

        /// <summary>
        /// Manager for the server stats.
        /// </summary>
        public static ServerStatManager statManager = null;

        /// <summary>
        /// Current statistics frame.
        /// </summary>
        public static ServerStatsFrame currentStatsFrame = null;

        /// <summary>
        /// List of past stat frames
        /// </summary>
        public static List<ServerStatsFrame> pastStatsFrameList = new List<ServerStatsFrame>();

        /// <summary>
        /// Stats lock object
        /// </summary>
        public static object statsLockObj = new object();

        /// <summary>
        /// Performance counter to get CPU usage.
        /// </summary>
        private static PerformanceCounter PerfCounter = null;

        /// <summary>
        /// Thread for collecting stats.
        /// </summary>
        private static Thread statCollectionThread = null;

        /// <summary>
        /// Thread indicator.
        /// </summary>
        private static bool runStatCollection = true;

        /// <summary>
        /// The reporting engine report manager.
        /// </summary>
        public static ScheduledReportManager reportManager = null;

        /// <summary>
        /// The reporting engine for report sender.
        /// </summary>
        private static ReportSender reportSender = null;

        /// <summary>
        /// Mailman instance.
        /// </summary>
        public static Mailman mailman = null;

        /// <summary>
        /// POPServer instance.
        /// </summary>
        private static PooledPOPServer popServer = null;

        /// <summary>
        /// SMTPServer instance.
        /// </summary>
        public static PooledSMTPServer smtpServer = null;

        /// <summary>
        /// IMAPServer instance.
        /// </summary>
        private static PooledIMAPServer imapServer = null;

        /// <summary>
        /// SpoolManager instance.
        /// </summary>
        private static SpoolManager spoolManager = new SpoolManager();

        /// <summary>
        /// An LDAP server instance.
        /// </summary>
        private static LDAPServer LDAP_Server = null;

        /// <summary>
        /// DeliveryServer instance.
        /// </summary>
        public static DeliveryManager deliveryServer = null;

        /// <summary>
        /// The pop retrieval server.
        /// </summary>
        private static PopRetrievalManager popRetrievalServer = null;

        /// <summary>
        /// The IMAP retrieval server.
        /// </summary>
        private static ImapRetrievalManager imapRetrievalServer = null;

        /// <summary>
        /// The Gmail and Exchange retrieval, run with the IMAP retrieval.
        /// </summary>
        private static GmailRetrievalManager gmailRetrievalServer = null;
        private static ExchangeRetrievalManager exchangeRetrievalServer = null;

        /// <summary>
        /// An array of ipEndPoints for the smtp server to listen on.
        /// </summary>
        private static ArrayList smtpEndPoints = new ArrayList();

        /// <summary>
        /// An array of ipEndPoints for the imap server to listen on.
        /// </summary>
        private static ArrayList imapEndPoints = new ArrayList();

        /// <summary>
        /// An array of ipEndPoints for the pop server to listen on.
        /// </summary>
        private static ArrayList popEndPoints = new ArrayList();

        /// <summary>
        /// The dictionary of ip address and port to ssl settings.
        /// </summary>
        private static Dictionary<IPEndPoint, global::ZallaLio.Config.SSLSetting> sslSettingsHash =
            new Dictionary<IPEndPoint, global::ZallaLio.Config.SSLSetting>();

        /// <summary>
        /// An array of ipEndPoints for the LDAP server to listen on.
        /// </summary>
        private static ArrayList LDAP_EndPoints = new ArrayList();

        /// <summary>
        /// Restart delivery server attempt counter
        /// </summary>
        private static int deliveryServerRestartCounter = 0;

        /// <summary>
        /// Encapsulates all the stats pulled from server performance counters.
        /// </summary>
        public static ServerStatData2 serverStats = new ServerStatData2 ();

        /// <summary>
        /// Indicates if Commtouch AntiVirus was licensed during the last Activation
        /// </summary>
        private static bool CommtouchAvLicensedAtLastActivation = false;

        /// <summary>
        /// Indicates if Commtouch AntiSpam was licensed during the last Activation
        /// </summary>
        private static bool CommtouchAsLicensedAtLastActivation = false;

        /// <summary>
        /// Processes that tickettedprocess manager is waiting for tickets.
        /// </summary>
        private static Hashtable htProcesses = new Hashtable();

        /// <summary>
        /// Indicates server state
        /// <para />
        /// used to kill threads
        /// </summary>
        private static bool isRunning = true;

        /// <summary>
        /// Count of message submissions from webmail
        /// </summary>
        private static long webMailMessageSubmissions = 0;

        /// <summary>
        /// Last time log files were cleaned up
        /// </summary>
        private static DateTime lastLogCleaning = DateTime.MinValue;

        /// <summary>
        /// The number of web users online.
        /// </summary>
        public static int webUserCount = -1;

        /// <summary>
        /// The tick count the last time the six second stats updated.  In milliseconds.
        /// </summary>
        private static int lastSixSecondUpdateTicks = Int32.MinValue;

        /// <summary>
        /// The tick count the last time the minute stats updated.  In milliseconds.
        /// </summary>
        private static int lastMinuteUpdateTicks = Int32.MinValue;

        /// <summary>
        /// The tick count that is updated one time per minute stat update.  In milliseconds.
        /// </summary>
        private static int currentTickCount = 0;

        // Last values (used to calculate the difference / rate over the 6 second stat collection interval)
        #region Last Values

        /// <summary>
        /// Last delivery count
        /// </summary>
        private static long lastDeliveryCount_SixSeconds = 0;

        /// <summary>
        /// Last spam communigate low count
        /// </summary>
        public static long lastSpamLowCount = 0;

        /// <summary>
        /// Last spam communigate medium count
        /// </summary>
        public static long lastSpamMediumCount = 0;

        /// <summary>
        /// Last spam communigate high count
        /// </summary>
        public static long lastSpamHighCount = 0;

        /// <summary>
        /// Last spam communigate outgoing block count
        /// </summary>
        public static long lastSpamOutBlockCount = 0;

        /// <summary>
        /// Last spam virus count
        /// </summary>
        public static long lastVirusCount = 0;

        /// <summary>
        /// Last internal spammer violation count
        /// </summary>
        public static int lastInternalSpammerViolationCount = 0;

        /// <summary>
        /// Last remote delivery count
        /// </summary>
        public static long lastRemoteDeliveriesCount = 0;

        /// <summary>
        /// Six second last spam communigate low count
        /// </summary>
        public static long lastSpamLowCount_SixSeconds = 0;

        /// <summary>
        /// Six second last spam communigate medium count
        /// </summary>
        public static long lastSpamMedCount_SixSeconds = 0;

        /// <summary>
        /// Six second last spam communigate high count
        /// </summary>
        public static long lastSpamHighCount_SixSeconds = 0;

        /// <summary>
        /// Six second last spam communigate total count
        /// </summary>
        public static long lastSpamTotalCount_SixSeconds = 0;

        /// <summary>
        /// Six second last spam virus count
        /// </summary>
        public static long lastVirusCount_SixSeconds = 0;

        /// <summary>
        /// Six second last spam communigate outgoing block count
        /// </summary>
        public static long lastOutgoingCount_SixSeconds = 0;

        /// <summary>
        /// Six second last spam communigate incoming grey list allow count
        /// </summary>
        public static ulong lastSpamIncomingGreyListAllowCount_SixSeconds = 0;

        /// <summary>
        /// Six second last spam communigate incoming grey list block count
        /// </summary>
        public static ulong lastSpamIncomingGreyListBlockCount_SixSeconds = 0;

        /// <summary>
        /// Six second last spam communigate incoming block count
        /// </summary>
        public static ulong lastIncomingCount_SixSeconds = 0;

        /// <summary>
        /// Six second last remote delivery count
        /// </summary>
        public static long lastRemoteDeliveryCount_SixSeconds = 0;

        /// <summary>
        /// Six second last local domain delivery count
        /// </summary>
        public static long lastLocalDeliveryCount_SixSeconds = 0;

        /// <summary>
        /// The stat month name corresponding to the current stat frame.
        /// </summary>
        private static int statMonth = -1;

        /// <summary>
        /// The stat year number corresponding to the current stat frame.
        /// </summary>
        private static int statYear = -1;

        /// <summary>
        /// The stat slot number corresponding to the current stat frame.
        /// </summary>
        private static int statSlot = -1;

        /// <summary>
        /// The count of new inbound SMTP connections since the last sample.
        /// </summary>
        private static long lastSmtpInNewConnectionCount = 0;

        /// <summary>
        /// The count of new imap connections since the last sample.
        /// </summary>
        private static long lastImapNewConnectionCount = 0;

        /// <summary>
        /// The count of new pop connections since the last sample.
        /// </summary>
        private static long lastPopNewConnectionCount = 0;

        /// <summary>
        /// The count of new grey listing blocks since the last sample.
        /// </summary>
        private static int lastGreyListingBlockCount = 0;

        /// <summary>
        /// The count of new grey listing passes since the last sample.
        /// </summary>
        private static int lastGreyListingPassCount = 0;

        /// <summary>
        /// The count of new spam assassin connections since the last sample.
        /// </summary>
        private static long lastSpamAssassinNewConnections = 0;

        /// <summary>
        /// The count of failed spam assassin connections since the last sample.
        /// </summary>
        private static long lastSpamAssassinFailedConnections = 0;

        /// <summary>
        /// The count of new clam connections since the last sample.
        /// </summary>
        private static long lastClamNewConnections = 0;

        /// <summary>
        /// The count of failed clam connections since the last sample.
        /// </summary>
        private static long lastClamFailedConnections = 0;

        /// <summary>
        /// The count of new smtp out bandwidth since the last sample.
        /// </summary>
        private static long lastSmtpOutBandwidth = 0;

        /// <summary>
        /// The count of new SMTP Out connections since the last sample.
        /// </summary>
        private static long lastSmtpOutNewConnections = 0;

        /// <summary>
        /// The count of failed SMTP Out connections since the last sample.
        /// </summary>
        private static long lastSmtpOutFailedConnections = 0;

        /// <summary>
        /// The count of terminated SMTP Out connections since the last sample.
        /// </summary>
        private static long lastSmtpOutTerminatedConnections = 0;

        /// <summary>
        /// The list of intrusion detection block counts since the last sample.
        /// </summary>
        private static long[] lastIntrusionDetectionBlockCounts = new long[0];

        /// <summary>
        /// The count of SMTP in messages received since the last sample.
        /// </summary>
        private static long lastSmtpInMessageCount = 0;

        /// <summary>
        /// The count of web mail messages received since the last sample.
        /// </summary>
        private static long lastWebMailMessageCount = 0;

        /// <summary>
        /// The count of smtp bandwidth since the last sample.
        /// </summary>
        private static long lastSmtpBandwidth = 0;

        /// <summary>
        /// The count of SMTP In bad commands since the last sample.
        /// </summary>
        private static long lastSmtpBadCommandCount = 0;

        /// <summary>
        /// The count of SMTP In terminations since the last sample.
        /// </summary>
        private static long lastSmtpTerminationCount = 0;

        /// <summary>
        /// The count of imap bandwidth since the last sample.
        /// </summary>
        private static long lastImapBandwidth = 0;

        /// <summary>
        /// The count of IMAP bad commands since the last sample.
        /// </summary>
        private static long lastImapBadCommandCount = 0;

        /// <summary>
        /// The count of IMAP terminations since the last sample.
        /// </summary>
        private static long lastImapTerminationCount = 0;

        /// <summary>
        /// The count of pop bandwidth since the last sample.
        /// </summary>
        private static long lastPopBandwidth = 0;

        /// <summary>
        /// The count of POP bad commands since the last sample.
        /// </summary>
        private static long lastPopBadCommandCount = 0;

        /// <summary>
        /// The count of POP terminations since the last sample.
        /// </summary>
        private static long lastPopTerminationCount = 0;

        /// <summary>
        /// The total number of white listed IP connections since the last sample.
        /// </summary>
        private static long lastWhiteListCount = 0;

        /// <summary>
        /// The total number of black listed IP connections since the last sample.
        /// </summary>
        private static long lastBlackListCount = 0;

        /// <summary>
        /// The total number of blocked smtp in connections since the last sample.
        /// </summary>
        private static long lastSmtpInBlockedConnectionCount = 0;

        /// <summary>
        /// The total number of blocked imap connections since the last sample.
        /// </summary>
        private static long lastImapBlockedConnectionCount = 0;

        /// <summary>
        /// The total number of blocked pop connections since the last sample.
        /// </summary>
        private static long lastPopBlockedConnectionCount = 0;

        /// <summary>
        /// The total number of message data bytes received since the last sample.
        /// </summary>
        private static long lastMessageDataReceived = 0;

        /// <summary>
        /// The total number of message data bytes sent since the last sample.
        /// </summary>
        private static long lastMessageDataSent = 0;

        /// <summary>
        /// The total number of remote deliveries since the last sample, by priority.  Index zero represents priority 1, etc.
        /// </summary>
        private static long[] lastRemoteDeliveryCountsByPriority = new long[10];

        /// <summary>
        /// The total number of smtp out bandwidth since the last sample, by priority.  Index zero represents priority 1, etc.
        /// </summary>
        private static long[] lastSmtpOutBandwidthByPriority = new long[10];

        /// <summary>
        /// The total number of throttled messages since the last sample.
        /// </summary>
        private static long lastThrottledMessages = 0;

        /// <summary>
        /// The total number of throttled messages delayed due to a throttled messages sent rate since the last sample.
        /// </summary>
        private static long lastThrottledMessages_MessagesSent = 0;

        /// <summary>
        /// The total number of throttled messages delayed due to a throttled bandwidth rate since the last sample.
        /// </summary>
        private static long lastThrottledMessages_Bandwidth = 0;

        /// <summary>
        /// The total number of throttled messages bounced due to a throttled bounce rate since the last sample.
        /// </summary>
        private static long lastThrottledConnections_Bounces = 0;

        /// <summary>
        /// The total number of throttled messages since the last sample.
        /// </summary>
        private static long lastThrottleViolations = 0;

        /// <summary>
        /// The total number of throttle limit violations delayed due to a message sent rate limit since the last sample.
        /// </summary>
        private static long lastThrottleViolations_MessagesSent = 0;

        /// <summary>
        /// The total number of throttle limit violations delayed due to a smtp out bandwidth rate limit since the last sample.
        /// </summary>
        private static long lastThrottleViolations_Bandwidth = 0;

        /// <summary>
        /// The total number of throttle limit violations bounced due to a bounce rate limit since the last sample.
        /// </summary>
        private static long lastThrottleViolations_Bounces = 0;

        /// <summary>
        /// The total number of virus messages since server start.
        /// </summary>
        public static ulong lastVirusCount2 = 0;

        /// <summary>
        /// The total number of good messages since server start.
        /// </summary>
        public static ulong lastNonVirusCount = 0;

        /// <summary>
        /// The last day of the month; set to -1 (some day that's not the current day) to get the first value
        /// </summary>
        private static int day = -1;

        /// <summary>
        /// The last hour of the day; set to -1 (some hour that's not the current hour) to get the first value.
        /// </summary>
        private static int hour = -1;

        /// <summary>
        /// first pass on 15 minute timer
        /// </summary>
        private static bool fifteenMinuteTimerFirstPass = true;

        /// <summary>
        /// Version RSS feed reader
        /// </summary>
        private static RSS versionRSSFeed = null;

        /// <summary>
        /// Archive Zipper
        /// </summary>
        private static ArchiveZipper archiveZipper = null;

        /// <summary>
        /// For thread safety when getting time zone and last start time
        /// </summary>
        private static object timeZoneLockObj = new object();

        /// <summary>
        ///  A total count of all deliveries across all delivery queues since the server started.
        /// </summary>
        public static long DeliveryCountSinceStart
        {
            get
            {
                // This is 0 until the delivery server exists. It sums local and remote deliveries.
                long totalDeliveries = 0;

                if (deliveryServer != null)
                {
                    totalDeliveries = deliveryServer.LocalDeliveryCount + deliveryServer.RemoteDeliveryCount;
                }

                return totalDeliveries;
            }
        }

        /// <summary>
        ///  A total count of all spam messages sent across all spam systems.
        /// </summary>
        public static long SpamCountSinceStart
        {
            get
            {
                // This is the sum of the three spam levels. Outgoing spam is counted separately,
                // in OutgoingSpamCountSinceStart.
                long totalSpam = 0;

                if (deliveryServer != null)
                {
                    totalSpam = deliveryServer.SpamLowMessageCount + deliveryServer.SpamMedMessageCount + deliveryServer.SpamHighMessageCount;
                }

                return totalSpam;
            }
        }

        /// <summary>
        ///  A total count of all outgoing spam messages detected since server start.
        /// </summary>
        public static long OutgoingSpamCountSinceStart
        {
            get
            {
                long totalOutgoingSpam = 0;

                if (deliveryServer != null)
                {
                    totalOutgoingSpam = deliveryServer.OutgoingSpamCount;
                }

                return totalOutgoingSpam;
            }
        }

        /// <summary>
        ///  A total count of all low spam messages sent across all spam systems.
        /// </summary>
        public static long SpamLowCountSinceStart
        {
            get
            {
                long totalSpam = 0;

                if (deliveryServer != null)
                {
                    totalSpam = deliveryServer.SpamLowMessageCount;
                }

                return totalSpam;
            }
        }

        /// <summary>
        ///  A total count of all medium spam messages sent across all spam systems.
        /// </summary>
        public static long SpamMedCountSinceStart
        {
            get
            {
                long totalSpam = 0;

                if (deliveryServer != null)
                {
                    totalSpam = deliveryServer.SpamMedMessageCount;
                }

                return totalSpam;
            }
        }

        /// <summary>
        ///  A total count of all high spam messages sent across all spam systems.
        /// </summary>
        public static long SpamHighCountSinceStart
        {
            get
            {
                long totalSpam = 0;

                if (deliveryServer != null)
                {
                    totalSpam = deliveryServer.SpamHighMessageCount;
                }

                return totalSpam;
            }
        }

        /// <summary>
        ///  A total count of all virus messages detected since the server started.
        /// </summary>
        public static long VirusCountSinceStart
        {
            get
            {
                long totalVirus = 0;

                if (deliveryServer != null)
                {
                    totalVirus = deliveryServer.VirusCount;
                }

                return totalVirus;
            }
        }

        #endregion

        #region Constructors / Destructors

        /// <summary>
        /// Default constructor
        /// </summary>
        static MailServer()
        {
            // Each stage of startup has its own try. A failure in the language folder, the CPU
            // counter or the host lookup therefore does not stop the services. Inside the main
            // block, mailman must come first because every later step reads mailman.settings. If
            // Mailman.Get throws, nothing else in that block runs. The report setup at the end
            // then also fails on the null mailman and is skipped.
            try
            {
                EvbeDex.Common.ResourceManager.SetRelativeLanguageFolder("Translations");
            }
            catch (Exception e)
            {
                EventLog.WriteEntry("MailService", e.ToString());
            }

            // Setup use of custom logger
            try
            {
                License.logDelegate += Activation.ActivationLogger;
            }
            catch
            {
            }

            try
            {
                string thisProcessName = Process.GetCurrentProcess().ProcessName;
                PerfCounter = new PerformanceCounter("Process", "% Processor Time", thisProcessName);
            }
            catch (Exception e)
            {
                EventLog.WriteEntry("MailService", e.ToString());
            }

            try
            {
                string strThisHost = Dns.GetHostName();
                IPHostEntry entryThisHost = Dns.GetHostEntry(strThisHost);
                IPAddress[] ipListThisHost = entryThisHost.AddressList;
            }
            catch (Exception e)
            {
                EventLog.WriteEntry("MailService", e.ToString());
            }

            try
            {
                // Instantiates the mailman, initializes configurations, data, and eventlogs
                mailman = Mailman.Get();

                // Starts the remoting server so the GUI can interface with the MailServer Class.
                RemoteManager.Start();

                // Loads 'endpoints' (all the ip addresseses) that servers listen on.
                LoadEndPoints();

                // Start the servers based on the config settings.

                // create license file instance for the public methods (properties) that use the license file
                License lic = new License(mailman.settings.Activation);

                // Endpoints are loaded above before any server is created, because each Start
                // method copies the current endpoint list into a newly built server. saveState is
                // false, so startup only follows the stored run flags and never writes them back.
                // Each Start method checks activation itself, so an unactivated install starts
                // none of these services.
                if ((mailman.settings.ServiceSettings.runSmtp)) { StartSMTPServer(false); }
                if ((mailman.settings.ServiceSettings.runImap)) { StartIMAPServer(false); }
                if ((mailman.settings.ServiceSettings.runPop)) { StartPOPServer(false); }
                if ((mailman.settings.ServiceSettings.runSpool)) { StartDeliveryServer(false); }
                if ((mailman.settings.ServiceSettings.runPopRetrieval)) { StartPopRetrievalServer(false); }
                if ((mailman.settings.ServiceSettings.runImapRetrieval)) { StartIMAPRetrievalServer(false); }
                if ((mailman.settings.ServiceSettings.LDAP_RunService)) { LDAP_StartServer(false); }

                // Start timers
                deliveryStatWriteTimer.Elapsed += WriteDeliveryStats;
                // WriteDeliveryStats runs on a thread-pool thread every 6 s, independently of the
                // stat collection thread.
                deliveryStatWriteTimer.Start();

                // The first tick comes 15 minutes after startup. hour and day are still -1 at that
                // point, so that tick always runs HourChanged. It also runs DayChanged, even
                // though DayChanged already ran once during startup.
                fifteenMinuteTimer.Elapsed += fifteenMinuteTimer_Elapsed;
                fifteenMinuteTimer.Start();

                LoadSpamAssassinRuleCache();
                // This also records which add-on parts were licensed. The fifteen-minute check
                // compares against those records later.
                SetupCommtouchLicense();

                // set day variables to detect date changes
                DayChanged();

                // The cache refresh runs on its own thread so startup does not wait for it. The
                // thread is not marked IsBackground, so it can hold the process open until
                // UpdateCaches returns.
                ThreadStart findONS = new ThreadStart(mailman.settings.smartHostManager.UpdateCaches);
                Thread findONSThread = new Thread(findONS);
                findONSThread.Start();

                // Clean old log files
                CleanLogFiles();

                // Start thread to periodically flush logs
                logWriterThread = new Thread(WriteLogs);
                // Marked as background so this loop never keeps the process alive after the
                // foreground threads end.
                logWriterThread.IsBackground = true;
                logWriterThread.Name = "logWriterThread";
                logWriterThread.Start();

                // Start the mailbox migration queue's thread
                MigrationQueue.Start();

                // Start server stat tracking
                DateTime serverStartTime = DateTime.UtcNow;
                // The stat fields are set before the collection thread starts. The first loop pass
                // runs the minute update at once and dereferences currentStatsFrame and
                // statManager. All stat slots use UTC.
                statYear = serverStartTime.Year;
                statMonth = serverStartTime.Month;
                statSlot = ServerStatManager.CalculateSlotOffset(serverStartTime.Day, serverStartTime.Hour, serverStartTime.Minute);
                currentStatsFrame = new ServerStatsFrame(serverStartTime.Year, serverStartTime.Month, statSlot);
                statManager = new ServerStatManager(DataManager.GlobalStatisticsDirectory);

                // Start statistics collection
                statCollectionThread = new Thread(CollectStats);
                // Background, so the collector never holds the process open; Shutdown also stops
                // it through runStatCollection.
                statCollectionThread.IsBackground = true;
                statCollectionThread.Start();
            }
            catch (Exception e)
            {
                EventLog.WriteEntry("MailService", e.ToString());
            }

            try
            {
                // initialize intrusion detection black counts
                int count = Enum.GetNames(typeof(IntrusionDetectionType)).Length;
                // This runs after the collection thread has already started. Until it does, the
                // array is empty, and GetIntrusionDetectionCount returns 0 through its bounds
                // check. The array size is the number of enum names, so it covers every type only
                // while the enum values run from 0 to n-1.
                lastIntrusionDetectionBlockCounts = new long[count];
                for (int i = 0; i < lastIntrusionDetectionBlockCounts.Length; i++)
                {
                    lastIntrusionDetectionBlockCounts[i] = 0;
                }
            }
            catch
            {
            }

            try
            {
                // This needs mailman. If mailman is null, this throws and the whole report setup
                // is skipped silently, leaving reportSender and reportManager null. HourChanged
                // does nothing while reportSender is null.
                string reportLog = Path.Combine(mailman.settings.PathSettings.logPath, "reports.log");
                reportSender = new ReportSender(reportLog);

                reportManager = new ScheduledReportManager(DataManager.ScheduledReportsFilePath);

                // report engine variables
                string reportingTempDir = Path.Combine(mailman.settings.PathSettings.spoolPath, "temp");
                ReportingEngine.TemporaryDirectory = reportingTempDir;
                ReportingEngine.ConfigDirectory = DataManager.ReportDefinitionsFolderPath;

                // Set up the query delegate for the report engine to use. Should be done after MailServer object is instantiated.
                ReportingEngine.OnQueryData += EvbeDex.ZallaLio.Remoting.EmailReports.ReportQuery.ReportEngine_OnQueryData;

                // initialize the reporting engine references
                ReportingEngine.AddColorWheel(Path.Combine(ReportingEngine.ConfigDirectory, @"Config\Colors.xml"));
                ReportingEngine.AddDataItems(Path.Combine(ReportingEngine.ConfigDirectory, @"Config\DataItems.xml"));
                ReportingEngine.AddGlobalDefaults(Path.Combine(ReportingEngine.ConfigDirectory, @"Config\DataDefaults.xml"));
                ReportingEngine.AddReportFromConfig(Path.Combine(ReportingEngine.ConfigDirectory, "XmlFilesToLoad.txt"));
                ReportingEngine.ProductName = "@ProductName_Short";
                ReportingEngine.ProductVersion = Assembly.GetExecutingAssembly().GetName(false).Version;
            }
            catch
            {
            }
        }

        #endregion

        #region Setup / Static Methods

        /// <summary>
        /// Setup Commtouch Licences if they are needed.
        /// </summary>
        public static void SetupCommtouchLicense()
        {
            // Both flags are cleared first so they always describe the most recent call.
            // CheckForExpiredCommtouchAddons compares them with the current settings, and a stale
            // true there would trigger a needless reload.
            CommtouchAsLicensedAtLastActivation = false;
            CommtouchAvLicensedAtLastActivation = false;
            // When neither add-on is enabled in settings, this returns before reading the licence.
            // The flags then stay false and the engine is not reinitialized.
            if (!mailman.settings.CommtouchAntiSpamLicensed && !mailman.settings.CommtouchAntiVirusLicensed)
            {
                // AntiSpam is not licensed
                return;
            }

            Version executingAssemblyVersion = Assembly.GetExecutingAssembly().GetName().Version;
            string commtouchModuleVersion = string.Format("{0}.{1}.{2}", executingAssemblyVersion.Major,
                                                          executingAssemblyVersion.Minor,
                                                          executingAssemblyVersion.Build);
            License lic = new License(mailman.settings.Activation);
            // Settings alone are not enough. A part counts only when the licence lists it and
            // reports it active. If settings claim a part that the licence lacks, that part stays
            // off.
            if (lic.CommtouchAntiSpamAddon != null || lic.CommtouchAntiVirusAddon != null)
            {
                // License information
                bool asLicensed = lic.CommtouchAntiSpamAddon != null && lic.CommtouchAntiSpamAddon.IsActive;
                bool avLicensed = lic.CommtouchAntiVirusAddon != null && lic.CommtouchAntiVirusAddon.IsActive;

                StringBuilder sb = new StringBuilder();
                CommtouchCapability commtouchCapability = 0;
                // Key string format, with K1 and K2 standing for the two internal keys. Anti-spam
                // only gives "K1", anti-virus only gives "av-K2", and both give "as-K1|av-K2". The
                // "as-" prefix appears only when both parts are present.
                if (asLicensed)
                {
                    CommtouchAsLicensedAtLastActivation = true;
                    if (!avLicensed)
                    {
                        sb.Append(lic.CommtouchAntiSpamAddon.InternalLicenseKey);
                    }
                    else
                    {
                        sb.AppendFormat("as-{0}", lic.CommtouchAntiSpamAddon.InternalLicenseKey);
                    }
                    commtouchCapability = commtouchCapability | CommtouchCapability.SpamDefense;
                }
                if (avLicensed)
                {
                    CommtouchAvLicensedAtLastActivation = true;
                    if (asLicensed)
                    {
                        sb.Append("|");
                    }
                    sb.AppendFormat("av-{0}", lic.CommtouchAntiVirusAddon.InternalLicenseKey);
                    commtouchCapability = commtouchCapability | CommtouchCapability.Antivirus;
                }
                CommtouchDaemon.LicenseDetails = new CommtouchLicenseDetails(sb.ToString(), commtouchModuleVersion,
                                                                             "ZallaLio", commtouchCapability);
                // This also runs when the licence lists an add-on that is not active. In that case
                // the key string is empty and the capability is 0.
                CommtouchDaemon.Instance.Reinitialize();
            }
        }

        /// <summary>
        /// Loads the pre-compiled SpamAssassin rule set if it is aleady in the /data/spamassassin folder
        /// </summary>
        private static void LoadSpamAssassinRuleCache()
        {
            try
            {
                // Path.Combine returns DataFilesPath unchanged when it is absolute. A relative
                // path is resolved against the application folder, not the working directory. A
                // missing folder makes GetFiles throw, which is swallowed and leaves the command
                // cache as it was. Every file in the folder is read, whatever its extension.
                string rulesetFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, mailman.settings.spamCheckInternalSpamAssassin.DataFilesPath);
                string[] rulesetFiles = Directory.GetFiles(rulesetFolder);

                RuleReader reader = new RuleReader();
                RuleSet rules = reader.GetRules(rulesetFiles);

                CommandCache.LoadFromRuleSet(rules);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Start a Ticketted Process with the given options. Result will show up as waiting to be claimed in the ticketted process list ( in the UI)
        /// </summary>
        /// <param name="processname">Name of the process (example: "cleaner")</param>
        /// <param name="options">Options to pass to the process when the manager starts it</param>
        /// <returns>Ticket ID is a 40 character ticket request id, string.empty ("")specifies failed</returns>
        public static string StartTickettedProcess(string processname, string options)
        {
            // processname is matched case-insensitively. Any name other than "cleaner" returns the
            // empty string, which signals failure to the caller. A null processname throws.
            string ticketID = "";
            TickettedProcess newProcess = null;
            switch (processname.ToLowerInvariant())
            {
                case "cleaner":
                    newProcess = new CleanerProcess();
                    newProcess.Start(options);
                    ticketID = newProcess.TicketID;
                    // The process is stored under its ticket so GetTicketResults and
                    // AbortTickettedProcess can find it.
                    htProcesses[ticketID] = newProcess;
                    break;
                default:
                    break;
            }

            return ticketID;
        }

        /// <summary>
        /// All processes that are not claimed after 15 minutes are removed from the ticket manager list.
        /// </summary>
        /// <param name="ticket">Unique id for the process</param>
        /// <returns>An instance of ticket result.</returns>
        public static TicketResult GetTicketResults(string ticket)
        {
            // An unknown ticket yields a fresh TicketResult instead of null, because Hashtable
            // returns null for a missing key. A null ticket throws. UpdateStatus runs before the
            // result is read so the caller sees the current state.
            TicketResult tr = new TicketResult();
            TickettedProcess proc = (TickettedProcess)htProcesses[ticket];
            if (proc != null)
            {
                proc.UpdateStatus();
                tr = proc.result;
            }
            return tr;
        }

        /// <summary>
        /// Stops the ticketted process thread (if it exists)
        /// and removes the process from the ticketted process manager (list).
        /// </summary>
        /// <param name="ticket">Unique Id for the process</param>
        public static void AbortTickettedProcess(string ticket)
        {
            TickettedProcess proc = (TickettedProcess)htProcesses[ticket];

            // Aborting an unknown ticket does nothing.
            if (proc != null)
            {
                proc.Abort();
            }
        }

        /// <summary>
        /// Loads endpoints for each service based on settings in Services database table
        /// <para />
        /// Tries to add the hosting domains for easy access to the services
        /// </summary>
        private static void LoadEndPoints()
        {
            // Each domain has its own try, so a bad serverIP or out-of-range port skips only that
            // domain's endpoint. Domains that share an address and port produce one endpoint,
            // because the Add methods drop duplicates.
            foreach (Domain domain in mailman.DomainsArr)
            {
                try
                {
                    AddImapEndPoint(new IPEndPoint(IPAddress.Parse(domain.settings.serverIP), domain.settings.imapPort));
                }
                catch { }
            }

            foreach (Domain domain in mailman.DomainsArr)
            {
                try
                {
                    AddSmtpEndPoint(new IPEndPoint(IPAddress.Parse(domain.settings.serverIP), domain.settings.smtpPort));

                    // The alternate port is added only when it is enabled, positive and different
                    // from the main port. The same-port case would be dropped as a duplicate
                    // anyway.
                    if (domain.settings.altSmtpPortEnabled && domain.settings.altSmtpPort > 0 && domain.settings.altSmtpPort != domain.settings.smtpPort)
                    {
                        AddSmtpEndPoint(new IPEndPoint(IPAddress.Parse(domain.settings.serverIP), domain.settings.altSmtpPort));
                    }
                }
                catch { }
            }

            try
            {
                if (mailman.settings.SMTPSettings.SubEnabled)
                {
                    // An empty string, or "unassigned" in any case, means there is no submission
                    // address. A null SubPortIP throws at ToLowerInvariant and is caught, so the
                    // submission endpoint is skipped.
                    if ( mailman.settings.SMTPSettings.SubPortIP != "" && mailman.settings.SMTPSettings.SubPortIP.ToLowerInvariant() != "unassigned")
                    {
                        AddSmtpEndPoint(new IPEndPoint(IPAddress.Parse(mailman.settings.SMTPSettings.SubPortIP), mailman.settings.SMTPSettings.SubPort));
                    }
                }
            }
            catch { }

            foreach (Domain domain in mailman.DomainsArr)
            {
                try
                {
                    AddPopEndPoint(new IPEndPoint(IPAddress.Parse(domain.settings.serverIP), domain.settings.popPort));
                }
                catch { }
            }

            foreach (Domain domain in mailman.DomainsArr)
            {
                try
                {
                    LDAP_AddEndPoint(new IPEndPoint(IPAddress.Parse(domain.settings.serverIP), domain.settings.ldapPort));
                }
                catch { }
            }

            // SSL endpoints are added last and have no try around them. One bad IP or port here
            // throws out of LoadEndPoints, which in the static constructor skips starting every
            // service. Only ports above 0 are added. If a domain loop already added the same
            // address and port, the SSL overload still records the setting in sslSettingsHash. A
            // server built afterwards uses that setting for the endpoint.
            foreach (global::ZallaLio.Config.SSLSetting settings in mailman.settings.ServerSettings.sslSettings.settings)
            {
                if (settings.SMTP > 0)
                {
                    AddSmtpEndPoint(new IPEndPoint(IPAddress.Parse(settings.IP), settings.SMTP), settings);
                }

                if (settings.POP > 0)
                {
                    AddPopEndPoint(new IPEndPoint(IPAddress.Parse(settings.IP), settings.POP), settings);
                }

                if (settings.IMAP > 0)
                {
                    AddImapEndPoint(new IPEndPoint(IPAddress.Parse(settings.IP), settings.IMAP), settings);
                }
            }
        }

        /// <summary>
        /// Allows for other services to be running on this computer using the same
        /// port as one of the MailServer services
        /// <para />
        /// Only used in SMTP
        /// </summary>
        /// <param name="ipEndPoint">An IP address and a port to listen on</param>
        /// <param name="sslSetting">The associated SSL Setting for this IP endpoint</param>
        public static void AddSmtpEndPoint(IPEndPoint ipEndPoint, global::ZallaLio.Config.SSLSetting sslSetting)
        {
            // The SSL setting is stored before the duplicate check, so a repeated endpoint still
            // updates its entry in sslSettingsHash. A server that already has this endpoint is not
            // told about the new setting.
            bool add = true;
            lock (smtpEndPoints.SyncRoot)
            {
                sslSettingsHash[ipEndPoint] = sslSetting;

                foreach (IPEndPoint ipEP in smtpEndPoints)
                {
                    if (CompareEndPoints(ipEP, ipEndPoint))
                    {
                        add = false;
                        break;
                    }
                }

                if (add)
                {
                    smtpEndPoints.Add(ipEndPoint);
                    // When the server already exists, the endpoint is pushed to it at once.
                    // Otherwise StartSMTPServer picks it up from smtpEndPoints when it builds the
                    // server.
                    if (smtpServer != null)
                    {
                        smtpServer.AddEndPoint(ipEndPoint, sslSetting);
                    }

                    // check if this IP is a local loopback address
                    string addressString = ipEndPoint.Address.ToString();
                    // Only SMTP endpoints register their address with MessageDelivery, and only
                    // when the endpoint is newly added and mailman reports the address as local.
                    // IMAP and POP endpoints never register.
                    if (mailman.IsLocalIP(addressString))
                    {
                        MessageDelivery.AddLocalIP(addressString);
                    }
                }
            }
        }

        /// <summary>
        /// Allows for other services to be running on this computer using the same
        /// port as on of the MailServer services
        /// <para />
        /// Only used in IMAP
        /// </summary>
        /// <param name="ipEndPoint">An IP address and port to listen on</param>
        /// <param name="sslSetting">The associated SSL Setting for this IP endpoint</param>
        public static void AddImapEndPoint(IPEndPoint ipEndPoint, global::ZallaLio.Config.SSLSetting sslSetting)
        {
            bool add = true;
            lock (imapEndPoints.SyncRoot)
            {
                sslSettingsHash[ipEndPoint] = sslSetting;

                foreach (IPEndPoint ipEP in imapEndPoints)
                {
                    if (CompareEndPoints(ipEP, ipEndPoint))
                    {
                        add = false;
                        break;
                    }
                }

                if (add)
                {
                    imapEndPoints.Add(ipEndPoint);
                    if (imapServer != null)
                    {
                        imapServer.AddEndPoint(ipEndPoint, sslSetting);
                    }
                }
            }
        }

        /// <summary>
        /// Allows for other services to be running on this computer using the same
        /// port as on of the MailServer services
        /// </summary>
        /// <param name="ipEndPoint">An IP address and port to listen on</param>
        /// <param name="sslSetting">The SSL Settings for this IP endpoint</param>
        public static void AddPopEndPoint(IPEndPoint ipEndPoint, global::ZallaLio.Config.SSLSetting sslSetting)
        {
            bool add = true;
            lock (popEndPoints.SyncRoot)
            {
                sslSettingsHash[ipEndPoint] = sslSetting;

                foreach (IPEndPoint ipEP in popEndPoints)
                {
                    if (CompareEndPoints(ipEP, ipEndPoint))
                    {
                        add = false;
                        break;
                    }
                }

                if (add)
                {
                    popEndPoints.Add(ipEndPoint);
                    if (popServer != null)
                    {
                        popServer.AddEndPoint(ipEndPoint, sslSetting);
                    }
                }
            }
        }

        /// <summary>
        /// Allows for other services to be running on this computer using the same
        /// port as on of the MailServer services
        /// <para />
        /// Only used in SMTP
        /// </summary>
        /// <param name="ipEndPoint">An IP address and port to listen on</param>
        public static void AddSmtpEndPoint(IPEndPoint ipEndPoint)
        {
            // Unlike the SSL overload, this leaves sslSettingsHash untouched. An earlier SSL
            // setting for the same address and port still applies when a server is built.
            bool add = true;
            lock (smtpEndPoints.SyncRoot)
            {
                foreach (IPEndPoint ipEP in smtpEndPoints)
                {
                    if (CompareEndPoints(ipEP, ipEndPoint))
                    {
                        add = false;
                        break;
                    }
                }

                if (add)
                {
                    smtpEndPoints.Add(ipEndPoint);
                    if (smtpServer != null)
                    {
                        smtpServer.AddEndPoint(ipEndPoint);
                    }

                    // check if this IP is a local loopback address
                    string addressString = ipEndPoint.Address.ToString();
                    if (mailman.IsLocalIP(addressString))
                    {
                        MessageDelivery.AddLocalIP(addressString);
                    }
                }
            }
        }

        /// <summary>
        /// Allows for other services to be running on this computer using the same
        /// port as on of the MailServer services
        /// <para />
        /// Only used in IMAP
        /// </summary>
        /// <param name="ipEndPoint">An IP address and port to listen on</param>
        public static void AddImapEndPoint(IPEndPoint ipEndPoint)
        {
            bool add = true;
            lock (imapEndPoints.SyncRoot)
            {
                foreach (IPEndPoint ipEP in imapEndPoints)
                {
                    if (CompareEndPoints(ipEP, ipEndPoint))
                    {
                        add = false;
                        break;
                    }
                }

                if (add)
                {
                    imapEndPoints.Add(ipEndPoint);
                    if (imapServer != null)
                    {
                        imapServer.AddEndPoint(ipEndPoint);
                    }
                }
            }
        }

        /// <summary>
        /// Allows for other services to be running on this computer using the same
        /// port as on of the MailServer services
        /// </summary>
        /// <param name="ipEndPoint">An IP address and port to listen on</param>
        public static void AddPopEndPoint(IPEndPoint ipEndPoint)
        {
            bool add = true;
            lock (popEndPoints.SyncRoot)
            {
                foreach (IPEndPoint ipEP in popEndPoints)
                {
                    if (CompareEndPoints(ipEP, ipEndPoint))
                    {
                        add = false;
                        break;
                    }
                }

                if (add)
                {
                    popEndPoints.Add(ipEndPoint);
                    if (popServer != null)
                    {
                        popServer.AddEndPoint(ipEndPoint);
                    }
                }
            }
        }

        /// <summary>
        /// Add a new IPEndPoint for LDAP to listen on.
        /// </summary>
        /// <param name="ipEndPoint">IP and Port to listen on</param>
        public static void LDAP_AddEndPoint(IPEndPoint ipEndPoint)
        {
            // LDAP endpoints carry no SSL setting. Duplicates by address and port are ignored.
            bool add = true;
            lock (LDAP_EndPoints.SyncRoot)
            {
                foreach (IPEndPoint ipEP in LDAP_EndPoints)
                {
                    if (CompareEndPoints(ipEP, ipEndPoint))
                    {
                        add = false;
                        break;
                    }
                }

                if (add)
                {
                    LDAP_EndPoints.Add(ipEndPoint);
                    if (LDAP_Server != null) { LDAP_Server.AddEndPoint(ipEndPoint); }
                }
            }
        }

        #endregion

        #region Service Control

        #region Getting Service Status

        /// <summary>
        /// Returns if the SMTP server is running or not
        /// </summary>
        /// <returns>true if running, false if stoped</returns>
        public static bool IsSMTPRunning()
        {
            // This is false before the server object exists, not only when the server is stopped.
            if (smtpServer == null) { return false; }
            return smtpServer.IsRunning;
        }

        /// <summary>
        /// Returns if the POP server is running or not
        /// </summary>
        /// <returns>true if running, false if stoped</returns>
        public static bool IsPOPRunning()
        {
            if (popServer == null) { return false; }
            return popServer.IsRunning;
        }

        /// <summary>
        /// Returns if the IMAP server is running or not
        /// </summary>
        /// <returns>true if running, false if stoped</returns>
        public static bool IsIMAPRunning()
        {
            if (imapServer == null) { return false; }
            return imapServer.IsRunning;
        }

        /// <summary>
        /// Returns if the POP retrieval server is running or not
        /// </summary>
        /// <returns>true if running, false if stoped</returns>
        public static bool IsPopRetrievalRunning()
        {
            if (popRetrievalServer == null) { return false; }
            return popRetrievalServer.IsRunning;
        }

        /// <summary>
        /// Returns if the IMAP retrieval server is running or not
        /// </summary>
        /// <returns>true if running, false if stoped</returns>
        public static bool IsImapRetrievalRunning()
        {
            if (imapRetrievalServer == null) { return false; }
            return imapRetrievalServer.IsRunning;
        }

        /// <summary>
        /// Returns if LDAP server is running or not.
        /// </summary>
        /// <returns>Returns true if running, false if stopped.</returns>
        public static bool LDAP_IsRunning()
        {
            if (LDAP_Server == null) { return false; }
            return LDAP_Server.IsRunning;
        }

        /// <summary>
        /// Returns if the delivery server is running or not
        /// </summary>
        /// <returns>True if running, false if stopped</returns>
        public static bool IsSpoolRunning()
        {
            if (deliveryServer == null) { return false; }

            return deliveryServer.IsRunning;
        }

        #endregion

        /// <summary>
        /// Does nothing.
        /// </summary>
        public static void DoNothing() { }

        /// <summary>
        /// Starts all the mail servers (SMTP, POP3, IMAP)
        /// </summary>
        /// <param name="saveState">True will save the state for later runs, false just starts the servers</param>
        public static void StartAll(bool saveState)
        {
            // Nothing here catches exceptions, so one start that throws skips the starts after it.
            // Each Start method checks activation and edition itself.
            StartSMTPServer(saveState);
            StartPOPServer(saveState);
            StartIMAPServer(saveState);
            LDAP_StartServer(saveState);
            StartDeliveryServer(saveState);
            StartPopRetrievalServer(saveState);
            StartIMAPRetrievalServer(saveState);
        }

        /// <summary>
        /// Stops all the mail servers (SMTP, POP3, IMAP)
        /// </summary>
        /// <param name="saveState">True will save the state for later runs, false just stops the servers</param>
        public static void StopAll(bool saveState)
        {
            // An exception in one stop skips the stops after it.
            StopSMTPServer(saveState);
            StopPOPServer(saveState);
            StopIMAPServer(saveState);
            LDAP_StopServer(saveState);
            StopDeliveryServer(saveState);
            StopPopRetrievalServer(saveState);
            StopIMAPRetrievalServer(saveState);
        }

        /// <summary>
        /// Starts the SMTP server
        /// <para />
        /// Starts a pooled SMTP server
        /// <para />
        /// Registers events
        /// </summary>
        /// <param name="saveState">True to save the state of running for later runs</param>
        public static void StartSMTPServer(bool saveState)
        {
            // An unactivated install returns before anything is created or any event is fired.
            if (!mailman.IsActivated) { return; }

            // The server is built once and kept after Stop, so later starts reuse it. The
            // size-limit handlers are attached only here, so they are never attached twice.
            if (smtpServer == null)
            {
                smtpServer = new PooledSMTPServer(new PooledTcpServerSettings()
                {
                    name = "smtp",
                    processingThreads = mailman.settings.SMTPSettings.maxSmtpThreads,
                    logFilePath = Path.Combine(mailman.settings.PathSettings.logPath, "smtpLog.log"),
                    msgIDLog = Path.Combine(mailman.settings.PathSettings.logPath, "messageid.log")
                });

                smtpServer.userSizeLimitExceededEvent += new UserSizeLimitExceededDelegate(UserSizeLimitExceeded);
                smtpServer.domainSizeLimitExceededEvent += new DomainSizeLimitExceededDelegate(DomainSizeLimitExceeded);

                foreach (IPEndPoint ipep in smtpEndPoints)
                {
                    // Endpoints with a stored SSL setting get that setting; the rest are added as
                    // plain endpoints.
                    if (sslSettingsHash.ContainsKey(ipep)) { smtpServer.AddEndPoint(ipep, sslSettingsHash[ipep]); }
                    else { smtpServer.AddEndPoint(ipep); }
                }
            }

            // Unlike POP and IMAP, there is no early return when SMTP is already running. Calling
            // this again fires another ServiceStart event while Start itself is skipped.
            try
            {
                List<EventArgument> arguments = new List<EventArgument>();
                arguments.Add(new EventArgumentString("service", "SMTP"));
                arguments.Add(new EventArgumentString("servername", mailman.HostName));
                mailman.eventManager.FireEvent((long)EventCode.ServiceStart, arguments);
            }
            catch { }

            if (!smtpServer.IsRunning) { smtpServer.Start(); }

            // saving runSmtp makes the static constructor start SMTP on the next launch.
            if (saveState)
            {
                mailman.settings.ServiceSettings.runSmtp = true;
                mailman.settings.Save();
            }
        }

        /// <summary>
        /// Starts the delivery (spool) server
        /// </summary>
        /// <param name="saveState">True to save the state of running for later runs</param>
        public static void StartDeliveryServer(bool saveState)
        {
            if (!mailman.IsActivated) { return; }

            // create the delivery server if it doesn't already exist
            if (deliveryServer == null)
            {
                // The field keeps the instance after Stop, which lets CollectStats restart it.
                deliveryServer = DeliveryManager.Get();
            }

            if (!deliveryServer.IsRunning)
            {
                deliveryServer.Start();
            }

            // The event fires even when the delivery server was already running.
            try
            {
                List<EventArgument> arguments = new List<EventArgument>();
                arguments.Add(new EventArgumentString("service", "Delivery"));
                arguments.Add(new EventArgumentString("servername", mailman.HostName));
                mailman.eventManager.FireEvent((long)EventCode.ServiceStart, arguments);
            }
            catch { }

            if (saveState)
            {
                mailman.settings.ServiceSettings.runSpool = true;
                mailman.settings.Save();
            }
        }

        /// <summary>
        /// Stops the SMTP server
        /// <para />
        /// Registers events
        /// </summary>
        /// <param name="saveState">True to save the state of running for later runs</param>
        public static void StopSMTPServer(bool saveState)
        {
            // Stop is skipped when SMTP is not running, but the ServiceStop event always fires and
            // saveState is always honoured.
            if (IsSMTPRunning()) { smtpServer.Stop(); }
            try
            {
                List<EventArgument> arguments = new List<EventArgument>();
                arguments.Add(new EventArgumentString("service", "SMTP"));
                arguments.Add(new EventArgumentString("servername", mailman.HostName));
                mailman.eventManager.FireEvent((long)EventCode.ServiceStop, arguments);
            }
            catch { }

            if (saveState)
            {
                mailman.settings.ServiceSettings.runSmtp = false;
                mailman.settings.Save();
            }
        }

        /// <summary>
        /// Stops the delivery (spool) server
        /// </summary>
        /// <param name="saveState">True to save the state of running for later runs</param>
        public static void StopDeliveryServer(bool saveState)
        {
            if (IsSpoolRunning()) { deliveryServer.Stop(); }
            try
            {
                List<EventArgument> arguments = new List<EventArgument>();
                arguments.Add(new EventArgumentString("service", "Delivery"));
                arguments.Add(new EventArgumentString("servername", mailman.HostName));
                mailman.eventManager.FireEvent((long)EventCode.ServiceStop, arguments);
            }
            catch { }

            // Clearing runSpool here also keeps CollectStats from restarting the delivery server.
            if (saveState)
            {
                mailman.settings.ServiceSettings.runSpool = false;
                mailman.settings.Save();
            }
        }

        #endregion

        #region Shutdown

        /// <summary>
        /// Shutdown the MailServer, waiting for all processes of a clean shutdown to finish the current operation first.
        /// </summary>
        public static void Shutdown()
        {
            Shutdown(false);
        }

        /// <summary>
        /// Shutdown the MailServer, not waiting for processing I/O operations to complete
        /// </summary>
        public static void ShutdownFast()
        {
            Shutdown(true);
        }

        /// <summary>
        /// Shutdown with the option of waiting for processing I/O operations to complete
        /// </summary>
        /// <param name="shutdownFast">True to shutdown 'fast' (not waiting for processing I/O operations to complete)</param>
        private static void Shutdown(bool shutdownFast)
        {
            // kill stat collection thread
            runStatCollection = false;

            // kill servers
            StopAll(false);

            // kill background threads
            mailman.KillThreads();
            // Stat collection is stopped before the services. The collector then neither reads
            // half-stopped servers nor restarts the delivery server. StopAll passes false, so the
            // saved run flags stay as they were for the next launch. Clearing isRunning makes the
            // log writer do one final flush and then exit.
            KillThreads();

            // don't assume that connecting to 0.0.0.0 will release the listener; 
            // use the reference to the listener and close the connection
            KillIMAPServerThreads();
            KillPOPServerThreads();
            KillPopRetrievalThreads();
            KillImapRetrievalThreads();

            // Force report sender to stop sending - since report sender has no connections to kill, need this to terminate it quickly
            if (reportSender != null)
                reportSender.IsRunning = false;

            // Without the fast flag, this waits 10 s so SMTP and delivery sessions can finish work
            // in progress before they are killed below. IMAP, POP and retrieval sessions were
            // already killed above and get no such wait.
            if (!shutdownFast) { Thread.Sleep(10000); }

            KillSMTPServerThreads();
            KillLDAPServerThreads();
            // The clam processes go last, after the delivery sessions have been killed.
            KillClamAndSpamProcesses();
        }

        /// <summary>
        /// Kills all connections and threads so the server can properly shutdown
        /// </summary>
        private static void KillThreads()
        {
            isRunning = false;
        }

        /// <summary>
        /// Kills clam process that freshclam started
        /// </summary>
        private static void KillClamAndSpamProcesses()
        {
            if (deliveryServer != null)
            {
                // Each Kill has its own try. Kill throws on a process that has already exited, and
                // that must not keep the other process from being killed.
                try
                {
                    if (deliveryServer.freshClamProcess != null)
                    {
                        deliveryServer.freshClamProcess.Kill();
                    }
                }
                catch { }

                try
                {
                    if (deliveryServer.clamDProcess != null)
                    {
                        deliveryServer.clamDProcess.Kill();
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Kills all connections and threads associated with the smtp server
        /// </summary>
        private static void KillSMTPServerThreads()
        {
            // This kills delivery sessions as well, so outbound sessions get the same 10 s wait as
            // inbound SMTP.
            if (smtpServer != null) { smtpServer.KillSessions(); }
            if (deliveryServer != null) { deliveryServer.KillSessions(); }
        }
        #endregion

        #region POP3 interface

        /// <summary>
        /// Starts the POP server
        /// <para />
        /// Starts a pooled POP server
        /// <para />
        /// Registers events
        /// </summary>
        /// <param name="saveState">True to save the state of running for later runs</param>
        public static void StartPOPServer(bool saveState)
        {
            // This returns before firing any event when POP is already running, so repeated calls
            // are quiet.
            if (IsPOPRunning()) { return; }

            // Licensing is done at a domain level -- see VerifyConnectionProcessor
            if (!mailman.IsActivated)
                return;

            if (popServer == null)
            {
                popServer = new PooledPOPServer(new PooledTcpServerSettings()
                {
                    name = "pop",
                    processingThreads = mailman.settings.POPSettings.maxPopThreads,
                    logFilePath = Path.Combine(mailman.settings.PathSettings.logPath, "popLog.log")
                });

                foreach (IPEndPoint ipep in popEndPoints)
                {
                    if (sslSettingsHash.ContainsKey(ipep)) { popServer.AddEndPoint(ipep, sslSettingsHash[ipep]); }
                    else { popServer.AddEndPoint(ipep); }
                }
            }

            try
            {
                List<EventArgument> arguments = new List<EventArgument>();
                arguments.Add(new EventArgumentString("service", "POP"));
                arguments.Add(new EventArgumentString("servername", mailman.HostName));
                mailman.eventManager.FireEvent((long)EventCode.ServiceStart, arguments);
            }
            catch { }

            popServer.Start();

            if (saveState)
            {
                mailman.settings.ServiceSettings.runPop = true;
                mailman.settings.Save();
            }
        }

        /// <summary>
        /// Stops the POP server
        /// <para />
        /// Registers events
        /// </summary>
        /// <param name="saveState">True to save the state of running for later runs</param>
        public static void StopPOPServer(bool saveState)
        {
            // When POP is not running, this returns before the event and before saving.
            // StopPOPServer(true) on a stopped server therefore leaves runPop unchanged. The IMAP,
            // retrieval and LDAP stops follow the same rule.
            if (!IsPOPRunning()) { return; }

            popServer.Stop();

            try
            {
                List<EventArgument> arguments = new List<EventArgument>();
                arguments.Add(new EventArgumentString("service", "POP"));
                arguments.Add(new EventArgumentString("servername", mailman.HostName));
                mailman.eventManager.FireEvent((long)EventCode.ServiceStop, arguments);
            }
            catch { }

            if (saveState)
            {
                mailman.settings.ServiceSettings.runPop = false;
                mailman.settings.Save();
            }
        }

        /// <summary>
        /// Entirely shuts down the server managing the POP3 protocol as well as all current connectors
        /// </summary>
        private static void KillPOPServerThreads()
        {
            // Kill the pop server (will kill all its connections too).  
            if (popServer != null) { popServer.KillSessions(); }
        }

        #endregion

        #region IMAP interface

        /// <summary>
        /// Starts the IMAP server
        /// <para />
        /// Starts a pooled IMAP server
        /// <para />
        /// Registers events
        /// </summary>
        /// <param name="saveState">True to save the state of running for later runs</param>
        public static void StartIMAPServer(bool saveState)
        {
            // The Basic edition never starts IMAP, even with runImap set. The edition check comes
            // before the running check.
            if (mailman.settings.ServerSettings.functionality == EditionType.BasicEdition)
                return;

            if (IsIMAPRunning()) { return; }

            // Licensing is done at a domain level -- see VerifyConnectionProcessor
            if (!mailman.IsActivated)
                return;

            if (imapServer == null)
            {
                // The processing thread count comes from imapConnections.
                imapServer = new PooledIMAPServer(new PooledTcpServerSettings()
                {
                    name = "imap",
                    processingThreads = mailman.settings.IMAPSettings.imapConnections,
                    logFilePath = Path.Combine(mailman.settings.PathSettings.logPath, "imapLog.log")
                });

                foreach (IPEndPoint ipep in imapEndPoints)
                {
                    if (sslSettingsHash.ContainsKey(ipep)) { imapServer.AddEndPoint(ipep, sslSettingsHash[ipep]); }
                    else { imapServer.AddEndPoint(ipep); }
                }
            }

            try
            {
                List<EventArgument> arguments = new List<EventArgument>();
                arguments.Add(new EventArgumentString("service", "IMAP"));
                arguments.Add(new EventArgumentString("servername", mailman.HostName));
                mailman.eventManager.FireEvent((long)EventCode.ServiceStart, arguments);
            }
            catch { }

            imapServer.Start();

            if (saveState)
            {
                mailman.settings.ServiceSettings.runImap = true;
                mailman.settings.Save();
            }
        }

        /// <summary>
        /// Stops the IMAP server
        /// <para />
        /// Registers events
        /// </summary>
        /// <param name="saveState">True to save the state of running for later runs</param>
        public static void StopIMAPServer(bool saveState)
        {
            if (!IsIMAPRunning()) { return; }

            imapServer.Stop();

            try
            {
                List<EventArgument> arguments = new List<EventArgument>();
                arguments.Add(new EventArgumentString("service", "IMAP"));
                arguments.Add(new EventArgumentString("servername", mailman.HostName));
                mailman.eventManager.FireEvent((long)EventCode.ServiceStop, arguments);
            }
            catch { }

            if (saveState)
            {
                mailman.settings.ServiceSettings.runImap = false;
                mailman.settings.Save();
            }
        }

        /// <summary>
        /// Entirely shuts down the server managing the IMAP protocol
        /// </summary>
        private static void KillIMAPServerThreads()
        {
            // Kill the imap server (will kill all its connections too).  
            // Don't assume that connecting to 0.0.0.0 will release the listener; use the reference to the listener
            if (imapServer != null) { imapServer.KillSessions(); }
        }


        #endregion

        #region IMAP Retrieval interface

        /// <summary>
        /// Starts the IMAP retrieval server
        /// </summary>
        /// <param name="saveState">True to save the state of running for later runs</param>
        public static void StartIMAPRetrievalServer(bool saveState)
        {
            // Retrieval managers have no endpoints and are driven through StartAll. Their log is
            // attached once at creation, with the log level current at that time.
            if (IsImapRetrievalRunning()) { return; }

            if (!mailman.IsActivated) { return; }

            if (imapRetrievalServer == null)
            {
                imapRetrievalServer = new ImapRetrievalManager();
                imapRetrievalServer.Log = new Log(Path.Combine(mailman.settings.PathSettings.logPath, "imapRetrieval.log"), mailman.settings.LogSettings.imapRetrievalLogLevel);
                gmailRetrievalServer = new GmailRetrievalManager();
                gmailRetrievalServer.Log = new Log(Path.Combine(mailman.settings.PathSettings.logPath, "gmailRetrieval.log"), mailman.settings.LogSettings.imapRetrievalLogLevel);
                exchangeRetrievalServer = new ExchangeRetrievalManager();
                exchangeRetrievalServer.Log = new Log(Path.Combine(mailman.settings.PathSettings.logPath, "exchangeRetrieval.log"), mailman.settings.LogSettings.imapRetrievalLogLevel);
            }

            imapRetrievalServer.StartAll();
            gmailRetrievalServer.StartAll();
            exchangeRetrievalServer.StartAll();

            try
            {
                List<EventArgument> arguments = new List<EventArgument>();
                arguments.Add(new EventArgumentString("service", "IMAPRetrieval"));
                arguments.Add(new EventArgumentString("servername", mailman.HostName));
                mailman.eventManager.FireEvent((long)EventCode.ServiceStart, arguments);
            }
            catch { }

            if (saveState)
            {
                mailman.settings.ServiceSettings.runImapRetrieval = true;
                mailman.settings.Save();
            }
        }

        /// <summary>
        /// Stops the IMAP retrieval server
        /// </summary>
        /// <param name="saveState">True to save the state of running for later runs</param>
        public static void StopIMAPRetrievalServer(bool saveState)
        {
            if (!IsImapRetrievalRunning()) { return; }

            imapRetrievalServer.StopAll();
            gmailRetrievalServer.StopAll();
            exchangeRetrievalServer.StopAll();

            try
            {
                List<EventArgument> arguments = new List<EventArgument>();
                arguments.Add(new EventArgumentString("service", "IMAPRetrieval"));
                arguments.Add(new EventArgumentString("servername", mailman.HostName));
                mailman.eventManager.FireEvent((long)EventCode.ServiceStop, arguments);
            }
            catch { }

            if (saveState)
            {
                mailman.settings.ServiceSettings.runImapRetrieval = false;
                mailman.settings.Save();
            }
        }

        #endregion

        #region POP Retrieval interface

        /// <summary>
        /// Starts the POP retrieval server
        /// </summary>
        /// <param name="saveState">True to save the state of running for later runs</param>
        public static void StartPopRetrievalServer(bool saveState)
        {
            if (IsPopRetrievalRunning()) { return; }

            if (!mailman.IsActivated) { return; }

            if (popRetrievalServer == null) 
            {
                popRetrievalServer = new PopRetrievalManager();
                popRetrievalServer.Log = new Log(Path.Combine(mailman.settings.PathSettings.logPath, "popRetrieval.log"), mailman.settings.LogSettings.popRetrievalLogLevel);
            }

            popRetrievalServer.StartAll();

            try
            {
                List<EventArgument> arguments = new List<EventArgument>();
                arguments.Add(new EventArgumentString("service", "POPRetrieval"));
                arguments.Add(new EventArgumentString("servername", mailman.HostName));
                mailman.eventManager.FireEvent((long)EventCode.ServiceStart, arguments);
            }
            catch { }

            if (saveState)
            {
                mailman.settings.ServiceSettings.runPopRetrieval = true;
                mailman.settings.Save();
            }
        }

        /// <summary>
        /// Stops the POP retrieval server
        /// </summary>
        /// <param name="saveState">True to save the state of running for later runs</param>
        public static void StopPopRetrievalServer(bool saveState)
        {
            if (!IsPopRetrievalRunning()) { return; }

            popRetrievalServer.StopAll();

            try
            {
                List<EventArgument> arguments = new List<EventArgument>();
                arguments.Add(new EventArgumentString("service", "POPRetrieval"));
                arguments.Add(new EventArgumentString("servername", mailman.HostName));
                mailman.eventManager.FireEvent((long)EventCode.ServiceStop, arguments);
            }
            catch { }

            if (saveState)
            {
                mailman.settings.ServiceSettings.runPopRetrieval = false;
                mailman.settings.Save();
            }
        }

        /// <summary>
        /// Entriely shuts down the server managing the POP retrieval protocol
        /// </summary>
        private static void KillPopRetrievalThreads()
        {
            if (popRetrievalServer != null)
            {
                popRetrievalServer.KillSessions();
            }
        }

        #endregion

        #region IMAP Retrieval interface

        /// <summary>
        /// Kill the thread that listens for connections to the IMAP retrieval server
        /// </summary>
        private static void KillImapRetrievalThreads()
        {
            if (imapRetrievalServer != null)
            {
                imapRetrievalServer.KillSessions();
                gmailRetrievalServer.KillSessions();
                exchangeRetrievalServer.KillSessions();
            }
        }

        #endregion

        #region LDAP server

        /// <summary>
        /// Start the LDAP server
        /// </summary>
        /// <param name="saveState">Indicates if state should be saved to disk.</param>
        public static void LDAP_StartServer(bool saveState)
        {
            // LDAP runs only in editions other than Basic and Domain. No ServiceStart or
            // ServiceStop event is fired for LDAP.
            if (mailman.settings.ServerSettings.functionality == EditionType.BasicEdition ||
                mailman.settings.ServerSettings.functionality == EditionType.DomainEdition)
                return;

            if (LDAP_IsRunning()) { return; }

            // LDAP licensing done a domain level -- See VerifyConnectionProcessor
            if (!mailman.IsActivated)
                return;

            // Bind will send the log level and directory to both the LDAP code and UsersTable
            if (LDAP_Server == null)
            {
                // Get LDAP server settings.
                ServerSettings serverSettings = new ServerSettings();
                serverSettings.Name = "ldap";
                serverSettings.MaxSockets = -1;
                serverSettings.LogFilePath = Path.Combine(mailman.settings.PathSettings.logPath, "ldapLog.log");
                serverSettings.SetLogging(true, (global::ZallaLio.Config.Logging.LogLevels)mailman.settings.LogSettings.LDAP_LogLevel, Path.Combine(mailman.settings.PathSettings.logPath, "ldapLog.log"), true, 10);
                serverSettings.CommandTimeoutInSeconds = mailman.settings.LDAPSettings.LDAP_CommandIdleTimeout;
                serverSettings.SessionTimeoutInSeconds = mailman.settings.LDAPSettings.LDAP_SessionIdleTimeout;

                LDAP_Server = new LDAPServer(serverSettings);

                foreach (IPEndPoint ipep in LDAP_EndPoints) { LDAP_Server.AddEndPoint(ipep); }
            }

            LDAP_Server.Start();

            if (saveState)
            {
                mailman.settings.ServiceSettings.LDAP_RunService = true;
                mailman.settings.Save();
            }
        }

        /// <summary>
        /// Stop the LDAP server.
        /// </summary>
        /// <param name="saveState">Indicates if state should be saved to disk.</param>
        public static void LDAP_StopServer(bool saveState)
        {
            // When LDAP is not running, this returns without saving LDAP_RunService.
            if (!LDAP_IsRunning()) { return; }

            LDAP_Server.Stop();

            if (saveState)
            {
                mailman.settings.ServiceSettings.LDAP_RunService = false;
                mailman.settings.Save();
            }
        }

        /// <summary>
        /// Entirely shutdown the LDAP server.
        /// </summary>
        private static void KillLDAPServerThreads()
        {
            // Kill the LDAP server sessions. Don't assume that connecting
            // to 0.0.0.0 will release the listener; use the reference to the listener
            if (LDAP_Server != null) { LDAP_Server.KillSessions(); }
        }

        #endregion
        #region Logging

        /// <summary>
        /// Flushes logging information to a file, if null don't do anything
        /// </summary>
        /// <param name="log">The log to flush</param>
        private static void FlushLog(Log log)
        {
            if (log != null) { log.Flush(); }
        }

        /// <summary>
        /// The thread method for logWriterThread when the server starts
        /// <para />
        /// Calls FlushLog on each log every 15 seconds, or when killed.
        /// </summary>
        private static void WriteLogs()
        {
            while (isRunning)
            {
                // 150 sleeps of 100 ms make the 15 s flush interval. Once isRunning is cleared,
                // the loop stops sleeping and falls through to one last flush of every log before
                // exiting. Entries written during shutdown therefore still reach disk.
                for (int i = 0; i < 150; i++)
                {
                    if (isRunning) { Thread.Sleep(100); }
                }

                // Each owner is checked for null because services that were never started have no
                // instance. One failing flush ends this pass, and the remaining logs wait for the
                // next 15 s pass.
                try
                {
                    if (mailman != null)
                    {
                        FlushLog(mailman.loadLog);
                        FlushLog(mailman.activationLog);
                        FlushLog(mailman.eventLog);
                        FlushLog(mailman.syncMLLog);
                        FlushLog(mailman.activeSyncLog);
                        FlushLog(mailman.mailboxImportLog);
                    }
                    if (smtpServer != null) { FlushLog(smtpServer.Log); }
                    if (popServer != null) { FlushLog(popServer.Log); }
                    if (imapServer != null) { FlushLog(imapServer.Log); }
                    if (deliveryServer != null) { FlushLog(deliveryServer.Log); }
                    if (popRetrievalServer != null) { FlushLog(popRetrievalServer.Log); }
                    if (imapRetrievalServer != null) { FlushLog(imapRetrievalServer.Log); }
                    if (gmailRetrievalServer != null) { FlushLog(gmailRetrievalServer.Log); }
                    if (exchangeRetrievalServer != null) { FlushLog(exchangeRetrievalServer.Log); }
                    if (LDAP_Server != null) { FlushLog(LDAP_Server.Log); }
                    if (archiveZipper != null) { FlushLog(archiveZipper.debugLog); }
                    if (reportSender != null) { FlushLog(reportSender.Log); }
                }
                catch { }
            }
        }

        /// <summary>
        /// Update the log levels (call from remote GUI after log levels change in settings)
        /// </summary>
        /// <param name="syncMLLogLevel">The new log level of the SyncML log</param>
        /// <param name="eventsLogLevel">The new log level of the events log</param>
        /// <param name="smtpLogLevel">The new log level of the SMTP log</param>
        /// <param name="imapLogLevel">The new log level of the IMAP log</param>
        /// <param name="popLogLevel">The new log level of the POP log</param>
        /// <param name="deliveryLogLevel">The new log level of the delivery log</param>
        /// <param name="popRetrievalLogLevel">The new log level of the pop retrieval log</param>
        /// <param name="imapRetrievalLogLevel">The new log level of the imap retrieval log</param>
        public static void UpdateLogLevels(int syncMLLogLevel, int eventsLogLevel, int smtpLogLevel, int imapLogLevel, int popLogLevel, int ldapLogLevel,
            int deliveryLogLevel, int popRetrievalLogLevel, int imapRetrievalLogLevel, int activeSyncLogLevel, int mailboxImportLogLevel)
        {
            // Each level is set only if its log's owner exists. The load and activation log levels
            // are not changed here.
            if (mailman != null && mailman.eventLog != null) { mailman.eventLog.logLevel = eventsLogLevel; }
            if (mailman != null && mailman.syncMLLog != null) { mailman.syncMLLog.logLevel = syncMLLogLevel; }
            if (mailman != null && mailman.activeSyncLog != null) { mailman.activeSyncLog.logLevel = activeSyncLogLevel; }
            if (smtpServer != null && smtpServer.Log != null) { smtpServer.Log.logLevel = smtpLogLevel; }
            if (imapServer != null && imapServer.Log != null) { imapServer.Log.logLevel = imapLogLevel; }
            if (popServer != null && popServer.Log != null) { popServer.Log.logLevel = popLogLevel; }
            if (LDAP_Server != null && LDAP_Server.Log != null) { LDAP_Server.Log.logLevel = ldapLogLevel; }
            if (deliveryServer != null && deliveryServer.Log != null) { deliveryServer.Log.logLevel = deliveryLogLevel; }
            if (popRetrievalServer != null && popRetrievalServer.Log != null) { popRetrievalServer.Log.logLevel = popRetrievalLogLevel; }
            if (imapRetrievalServer != null && imapRetrievalServer.Log != null) { imapRetrievalServer.Log.logLevel = imapRetrievalLogLevel; }
            if (mailman != null && mailman.mailboxImportLog != null) { mailman.mailboxImportLog.logLevel = mailboxImportLogLevel; }
        }

        #endregion

        #region Services Info

        /// <summary>
        /// Returns the IPs connected on IMAP
        /// </summary>
        /// <returns>An array of strings of all the connected IPs</returns>
        public static MailSessionInfo[] GetImapIpConnections()
        {
            // This returns an empty array rather than null while the server does not exist, so
            // callers can iterate without a check. The other Get...Connections methods and
            // GetImapLoggedInUsers follow the same rule.
            MailSessionInfo[] ips = new MailSessionInfo[0];
            if (imapServer != null) { return imapServer.GetConnectionInfo(); }
            return ips;
        }

        /// <summary>
        /// Returns the IPs connected on POP3
        /// </summary>
        /// <returns>An array of strings of all the connected IPs</returns>
        public static MailSessionInfo[] GetPopIpConnections()
        {
            MailSessionInfo[] ips = new MailSessionInfo[0];
            if (popServer != null) { return popServer.GetConnectionInfo(); }
            return ips;
        }

        /// <summary>
        /// Returns the IPs connected on SMTP
        /// </summary>
        /// <returns>An array of strings of all the connected IPs</returns>
        public static MailSessionInfo[] GetSmtpIpConnections()
        {
            MailSessionInfo[] ips = new MailSessionInfo[0];
            if (smtpServer != null) { return smtpServer.GetConnectionInfo(); }
            return ips;
        }

        /// <summary>
        /// Returns the IPs connected on LDAP.
        /// </summary>
        /// <returns>An array of Strings of all the connected IPs.</returns>
        public static MailSessionInfo[] GetLdapIpConnections()
        {
            MailSessionInfo[] ips = new MailSessionInfo[0];
            if (LDAP_Server != null) { return LDAP_Server.GetConnectionInfo(); }
            return ips;
        }

        /// <summary>
        /// Kills an IMAP session
        /// </summary>
        /// <param name="sessionid">The GUID of the session to kill</param>
        public static void KillImapSession(string sessionid)
        {
            if (imapServer != null) { imapServer.KillSession(sessionid); }
        }

        public static LoggedInUserInfo[] GetImapLoggedInUsers()
        {
            LoggedInUserInfo[] connectedUsers = new LoggedInUserInfo[0];
            if (imapServer != null)
                connectedUsers = imapServer.GetLoggedInUsers().ToArray();

            return connectedUsers;
        }
        #endregion


        /// <summary>
        /// Forwards notifications that size limits were exceeded to the relay server
        /// </summary>
        /// <param name="userName">The account that exceeded its size limit</param>
        private static void UserSizeLimitExceeded(string userName)
        {
            // Raised by the SMTP server. The notice is dropped when the delivery server does not
            // exist.
            if (deliveryServer != null) { deliveryServer.UserSizeLimitExceeded(userName); }
        }

        /// <summary>
        /// Forwards notifications that size limits were exceeded to the relay server
        /// </summary>
        /// <param name="domainName">The domain that exceeded its size limit</param>
        private static void DomainSizeLimitExceeded(string domainName)
        {
            if (deliveryServer != null) { deliveryServer.DomainSizeLimitExceeded(domainName); }
        }

        /// <summary>
        /// Webmail sends message through relay process, this method is called to report webmail messages to queue statistics
        /// </summary>
        public static void ReportNewWebmailMessage()
        {
            // The counter is incremented atomically because this is called from outside the stat
            // collection thread, which reads the total.
            Interlocked.Increment(ref webMailMessageSubmissions);
            // The Windows performance counter is kept only on enterprise installs; the internal
            // total is kept on all installs.
            if (mailman.IsEnterprise)
            {
                PerfCounterHelper.IncrementCounter("Incoming Messages");
            }
        }

        #region Private

        /// <summary>
        /// Compare the addresses and the ports of two IPEndPoints
        /// </summary>
        /// <param name="endPoint1">First endpoint</param>
        /// <param name="endPoint2">Second endpoint</param>
        /// <returns>True if the addresses and ports are the same, false if different</returns>
        private static bool CompareEndPoints(IPEndPoint endPoint1, IPEndPoint endPoint2)
        {
            return endPoint1.Address.Equals(endPoint2.Address) && endPoint1.Port == endPoint2.Port;
        }

        /// <summary>
        /// Tries to clean up log files
        /// <para />
        /// Checks each log file if it has existed for more days then the cleaning interval then it
        /// is deleted
        /// </summary>
        private static void CleanLogFiles(Object sender, ElapsedEventArgs eea)
        {
            // This matches the ElapsedEventHandler signature so the cleaner can be attached to a
            // timer.
            CleanLogFiles();
        }

        /// <summary>
        /// Tries to clean up log files
        /// <para />
        /// Checks each log file if it has existed for more days then the cleaning interval then it
        /// is deleted
        /// </summary>
        private static void CleanLogFiles()
        {
            // If this method is called by the timer, and the cleaning is turned off, don't do anything
            if (!mailman.settings.LogSettings.logCleaningEnabled) { return; }

            // Example: an interval of 30 deletes every *.log file directly in the log folder whose
            // creation time is more than 30 days before now. An interval of 0 sets the cutoff to
            // now and so targets every log file. Files are judged by creation time, not last
            // write, and subfolders are not searched. A file that cannot be deleted is skipped,
            // and the rest continue.
            try
            {
                TimeSpan ts = new TimeSpan(mailman.settings.LogSettings.logCleaningInterval, 0, 0, 0);
                DateTime cutoffDate = DateTime.Now - ts;
                string[] logFileList = Directory.GetFiles(mailman.settings.PathSettings.logPath, "*.log");
                foreach (string logFile in logFileList)
                {
                    try
                    {
                        FileInfo logFileInfo = new FileInfo(logFile);
                        if (logFileInfo.CreationTime < cutoffDate)
                        {
                            File.Delete(logFile);
                        }
                    }
                    catch { }
                }
            }
            catch { }
            finally
            {
                // lastLogCleaning is set even when listing the folder fails, but not when cleaning
                // is turned off.
                lastLogCleaning = DateTime.Now;
            }
        }

        public static void ReportWebStatistics(WebStatistics webStat)
        {
            // webUserCount stays -1 until the first report. UpdateRealTimeStats copies it
            // unchanged, so serverStats.onlineUsers holds -1 until then.
            webUserCount = webStat.onlineUsers;
        }

        #endregion

        /// <summary>
        /// This function is called from a dedicated thread to collect stats.  It loops while the control variable runStatCollection is true.
        /// </summary>
        private static void CollectStats()
        {
            while (runStatCollection)
            {
                // Execute these stat methods no more than once per minute.
                try
                {
                    // Environment.TickCount wraps from Int32.MaxValue to Int32.MinValue after
                    // about 24.9 days of uptime. The else branches below handle that case. When
                    // the stored tick is ahead of the current one, it is pulled back to now. The
                    // next update then comes one full interval later, rather than waiting about
                    // 49.7 days for the counter to climb past the stored value. The fields start
                    // at Int32.MinValue, so the first pass runs both the six-second and the minute
                    // update at once.
                    currentTickCount = Environment.TickCount;
                    UpdateRealTimeStats();
                    // This fires once more than 6000 ms have passed. The loop itself pauses about
                    // 2 s between passes, so the real gap is 6 to 8 s plus the time the work
                    // takes.
                    if (currentTickCount > (lastSixSecondUpdateTicks + (6 * 1000)))
                    {
                        UpdateSixSecondStats();
                        lastSixSecondUpdateTicks = currentTickCount;
                    }
                    else if (lastSixSecondUpdateTicks > currentTickCount)
                    {
                        lastSixSecondUpdateTicks = currentTickCount;
                    }

                    // The minute update follows the same rule with 60000 ms, so it fires every 60
                    // to 62 s plus work time.
                    if (currentTickCount > (lastMinuteUpdateTicks + (60 * 1000)))
                    {
                        UpdateMinuteCounterStats();
                        lastMinuteUpdateTicks = currentTickCount;

                        // Report current thread memory and cpu usage to the event manager.
                        List<EventArgument> arguments = new List<EventArgument>();
                        // A zero total is raised to 1 only to avoid dividing by zero. The percent
                        // is integer division: for example, 700 used of 16,384 gives 4.
                        int totalSystemPhysMemory = (int)ServerStatData2.TotalSystemMemory;
                        if(totalSystemPhysMemory == 0)
                        {
                            totalSystemPhysMemory = 1;
                        }
                        try
                        {
                            // One list is reused for the three events and cleared before each.
                            // Each event has its own try, so one failure does not block the
                            // others.
                            arguments.Clear();
                            arguments.Add(new EventArgumentInt("memorymbused", serverStats.memory));
                            arguments.Add(new EventArgumentInt("memorymbmax", totalSystemPhysMemory));
                            arguments.Add(new EventArgumentInt("memorypercent", (serverStats.memory * 100) / totalSystemPhysMemory));
                            arguments.Add(new EventArgumentString("servername", mailman.HostName));
                            mailman.eventManager.FireEvent((long)EventCode.ServerMemoryChanged, arguments);
                        }
                        catch { }

                        try
                        {
                            arguments.Clear();
                            arguments.Add(new EventArgumentInt("threads", serverStats.processThreadCount));
                            arguments.Add(new EventArgumentString("servername", mailman.HostName));
                            mailman.eventManager.FireEvent((long)EventCode.ServerThreadCountChanged, arguments);
                        }
                        catch { }

                        try
                        {
                            arguments.Clear();
                            arguments.Add(new EventArgumentInt("spoolcount", serverStats.spoolCount));
                            arguments.Add(new EventArgumentString("servername", mailman.HostName));
                            mailman.eventManager.FireEvent((long)EventCode.SpoolCountChanged, arguments);
                        }
                        catch { }

                    }
                    else if (lastMinuteUpdateTicks > currentTickCount)
                    {
                        // No need to post event - just reduce minute update ticks
                        lastMinuteUpdateTicks = currentTickCount;
                    }
                }
                catch { }

                // Check if the delivery server is running. It could get stuck sometimes.
                try
                {
                    // If deliveryServer was never created, this throws and the catch skips the
                    // check. The counter goes up once for each pass that finds the delivery server
                    // stopped while runSpool is set. The restart happens on the 11th such pass,
                    // roughly 22 s or more, and the counter is cleared only then.
                    // StopDeliveryServer(true) clears runSpool, so a saved stop is not undone
                    // here. A stop that does not save state is restarted by this check.
                    if (!deliveryServer.IsRunning && mailman.settings.ServiceSettings.runSpool)
                    {
                        if (++deliveryServerRestartCounter > 10)
                        {
                            deliveryServerRestartCounter = 0;
                            deliveryServer.Start();
                        }
                    }
                }
                catch { }

                // sleep for 2 seconds
                try
                {
                    // 40 sleeps of 50 ms give the 2 s pause, with runStatCollection checked
                    // between them. Shutdown therefore ends this thread within about 50 ms of
                    // clearing the flag, instead of up to 2 s.
                    for (int i = 0; i < 40; i++)
                    {
                        if (runStatCollection) { Thread.Sleep(50); }
                    }
                }
                catch { }
            }
        }


        /// <summary>
        /// Update stats that are collected in real time (CPU, memory, threads)
        /// </summary>
        private static void UpdateRealTimeStats()
        {
            #region Collect stats

            // Get CPU
            float cpu;
            try
            {
                // A process CPU counter returns 0 on its first NextValue call, and after that the
                // usage since the previous call. On a multi-core machine the value can exceed 100,
                // because it sums across cores. The int cast truncates, so 12.8 becomes 12. If the
                // counter could not be created, the CPU stat stays at 0.
                cpu = 0;
                if (PerfCounter != null)
                {
                    cpu = PerfCounter.NextValue();
                    serverStats.cpu = (int)cpu;
                    if (mailman.IsEnterprise)
                    {
                        PerfCounterHelper.SetCounter("CPU", serverStats.cpu);
                    }
                }
            }
            catch { }

            // Get memory
            long PrivateBytes;
            try
            {
                // This is the working set. Dividing by 1048576 converts bytes to MiB and drops the
                // fraction, so 734,003,200 bytes give 700.
                PrivateBytes = Process.GetCurrentProcess().WorkingSet64;
                serverStats.memory = (int)(PrivateBytes / 1048576);
                if (mailman.IsEnterprise)
                {
                    PerfCounterHelper.SetCounter("Memory", serverStats.memory);
                }
            }
            catch { }

            // Get nonPagedMemory
            long nonPagedMemory;
            try
            {
                nonPagedMemory = Process.GetCurrentProcess().NonpagedSystemMemorySize64;
                serverStats.nonPagedMemory = (int)(nonPagedMemory / 1048576);
                if (mailman.IsEnterprise)
                {
                    PerfCounterHelper.SetCounter("Nonpaged Memory", serverStats.nonPagedMemory);
                }
            }
            catch { }

            // Get Handles
            long handles;
            try
            {
                handles = Process.GetCurrentProcess().HandleCount;
                serverStats.handles = Convert.ToInt32(handles);
                if (mailman.IsEnterprise)
                {
                    PerfCounterHelper.SetCounter("Handles", serverStats.handles);
                }
            }
            catch { }

            // Get ProcessThreadCount
            Process mproc;
            try
            {
                mproc = Process.GetCurrentProcess();
                serverStats.processThreadCount = mproc.Threads.Count;
                if (mailman.IsEnterprise)
                {
                    PerfCounterHelper.SetCounter("ZallaLio Process Threads", serverStats.processThreadCount);
                }
            }
            catch { }


            // Get thread count for each service
            int totalSocketConnections = 0;
            // Only SMTP, POP and IMAP sessions count toward Total Active Tcp Connections.
            // Delivery, LDAP and retrieval threads are left out.
            if (smtpServer != null)
            {
                serverStats.smtpThreads = smtpServer.ThreadCount;
                if (mailman.IsEnterprise)
                {
                    PerfCounterHelper.SetCounter("SMTP In Active Sessions", serverStats.smtpThreads);
                }
                totalSocketConnections += serverStats.smtpThreads;
            }

            if (popServer != null)
            {
                serverStats.popThreads = popServer.ThreadCount;
                if (mailman.IsEnterprise)
                {
                    PerfCounterHelper.SetCounter("POP Active Sessions", serverStats.popThreads);
                }
                totalSocketConnections += serverStats.popThreads;
            }

            if (imapServer != null)
            {
                serverStats.imapThreads = imapServer.ThreadCount;
                if (mailman.IsEnterprise)
                {
                    PerfCounterHelper.SetCounter("IMAP Active Sessions", serverStats.imapThreads);
                }
                totalSocketConnections += serverStats.imapThreads;
            }

            // Don't include pop or imap retrieval servers for TCP socket connections, as they don't have much functionality other than the generic "DoIdle"
            // stats like processing thread background tasks or logging.


            if (popRetrievalServer != null)
            {
                serverStats.popRetrievalThreads = popRetrievalServer.ThreadCount;
            }

            if (deliveryServer != null)
            {
                serverStats.deliveryThreads = deliveryServer.ThreadCount;
                if (mailman.IsEnterprise)
                {
                    PerfCounterHelper.SetCounter("SMTP Out Active Sessions", serverStats.deliveryThreads);
                }
            }

            if (LDAP_Server != null)
            {
                serverStats.ldapThreads = LDAP_Server.ThreadCount;
            }

            if (deliveryServer != null)
            {
                serverStats.spoolCount = deliveryServer.GetMessageCount(false);
                if (mailman.IsEnterprise)
                {
                    PerfCounterHelper.SetCounter("Messages In Spool", serverStats.spoolCount);
                    PerfCounterHelper.SetCounter("ClamAV Active Connections", deliveryServer.ClamActiveConnections);
                }
            }
            if (mailman.IsEnterprise)
            {
                PerfCounterHelper.SetCounter("Total Active Tcp Connections", totalSocketConnections);
                PerfCounterHelper.SetCounter("SpamAssassin Active Connections", SpamAssassinClient.ActiveSpamAssassinConnections);
            }

            // These call some methods that saves some things to disk; don't call them too frequently
            serverStats.onlineUsers = webUserCount;
            serverStats.blockedSMTPConnections = (uint)mailman.settings.AccessManagers_Smtp.BlockedConnections;
            serverStats.blockedPOPConnections = (uint)mailman.settings.AccessManagers_Pop.BlockedConnections;
            serverStats.blockedIMAPConnections = (uint)mailman.settings.AccessManagers_Imap.BlockedConnections;

            #endregion
        }

        /// <summary>
        /// Update server stats that are collected every 6 seconds
        /// </summary>
        private static void UpdateSixSecondStats()
        {
            // Collect and save server stats (to be uploaded to cloud)
            #region Collect server stats

            ServerStatData serverStat = new ServerStatData();
            // This read comes before any null check. With no delivery server it throws, and
            // CollectStats swallows the exception. lastSixSecondUpdateTicks is then not advanced,
            // so this method is retried on every pass. Because it shares one try with the minute
            // update in CollectStats, the minute stats are skipped on those passes too.
            long deliveryCount = deliveryServer.DeliveryCount;
            // Each field here is the increase since the previous six-second pass. For example,
            // totals of 1,250 and then 1,262 record 12. The _SixSeconds last values belong only to
            // this method. The minute stats keep their own last values, so the two cadences never
            // consume each other's deltas.
            serverStat.deliveryCount = (int)(deliveryCount - lastDeliveryCount_SixSeconds);
            lastDeliveryCount_SixSeconds = deliveryCount;

            // Get counts for DNS cache hits and misses.
            serverStat.totalDnsCacheHits = DnsManager.totalCacheHits;
            serverStat.itemsInDnsCache = DnsManager.totalItemsInCache;
            serverStat.totalDnsCacheMisses = DnsManager.totalCacheMisses;

            // Don't upload this data, but it'll be in the quarter hour stat and on the dashboard
            serverStat.imapThreadCount = serverStats.imapThreads;

            // Don't upload this data, but it'll be in the quarter hour stat and on the dashboard
            serverStat.ldapThreadCount = serverStats.ldapThreads;

            // Don't upload this data, but it'll be in the quarter hour stat and on the dashboard
            serverStat.popThreadCount = serverStats.popThreads;

            // Don't upload this data, but it'll be in the quarter hour stat and on the dashboard
            serverStat.popRetThreadCount = serverStats.popRetrievalThreads;

            // Don't upload this data, but it'll be in the quarter hour stat and on the dashboard
            serverStat.relayThreadCount = serverStats.deliveryThreads;

            // Don't upload this data, but it'll be in the quarter hour stat and on the dashboard
            serverStat.smtpThreadCount = serverStats.smtpThreads;

            // Don't upload this data, but it'll be in the quarter hour stat and on the dashboard
            serverStat.spoolMessageCount = serverStats.spoolCount;

            // These two start from the real-time totals. They are replaced by per-interval deltas
            // below when the SMTP and delivery servers exist.
            serverStat.outgoingBlocked = (int)serverStats.outgoingSMTPSpamBlocks;

            serverStat.incomingBlocked = (int)serverStats.incomingSMTPSpamBlocks;

            // Greylisting stats and incoming spam blocks - from smtp server
            if (smtpServer != null)
            {
                UInt32 greyListBlockCount = (UInt32)smtpServer.GreyListBlockedConnectionCount;
                UInt32 greyListAllowCount = (UInt32)smtpServer.GreyListAllowedConnectionCount;
                UInt32 incomingSpamBlockCount = (UInt32)smtpServer.SpamBlockedConnectionCount;
                serverStat.greylistingBlocked = (int)(greyListBlockCount - lastSpamIncomingGreyListBlockCount_SixSeconds);
                serverStat.greylistingAllowed = (int)(greyListAllowCount - lastSpamIncomingGreyListAllowCount_SixSeconds);
                serverStat.incomingBlocked = (int)(incomingSpamBlockCount - lastIncomingCount_SixSeconds);
                lastIncomingCount_SixSeconds = incomingSpamBlockCount;
                lastSpamIncomingGreyListBlockCount_SixSeconds = greyListBlockCount;
                lastSpamIncomingGreyListAllowCount_SixSeconds = greyListAllowCount;
            }

            // Inbound/Outbound spam stats and remote delivery count - from the delivery server
            if (deliveryServer != null)
            {
                long spamLowCount = deliveryServer.SpamLowMessageCount;
                long spamMedCount = deliveryServer.SpamMedMessageCount;
                long spamHighCount = deliveryServer.SpamHighMessageCount;
                long spamOutgoingCount = deliveryServer.OutgoingSpamCount;
                long virusCount = deliveryServer.VirusCount;
                long remoteDeliveryCount = deliveryServer.RemoteDeliveryCount;
                long localDeliveryCount = deliveryServer.LocalDeliveryCount;


                serverStat.spamLowCount = (int)(spamLowCount - lastSpamLowCount_SixSeconds);
                serverStat.spamMedCount = (int)(spamMedCount - lastSpamMedCount_SixSeconds);
                serverStat.spamHighCount = (int)(spamHighCount - lastSpamHighCount_SixSeconds);
                serverStat.spamTotalCount = serverStat.spamLowCount + serverStat.spamMedCount + serverStat.spamHighCount;
                serverStat.virusCount = (int)(virusCount - lastVirusCount_SixSeconds);
                serverStat.outgoingBlocked = (int)(spamOutgoingCount - lastOutgoingCount_SixSeconds);
                serverStat.localDeliveryCount = (int)(localDeliveryCount - lastLocalDeliveryCount_SixSeconds);
                serverStat.remoteDeliveryCount = (int)(remoteDeliveryCount - lastRemoteDeliveryCount_SixSeconds);
                lastRemoteDeliveryCount_SixSeconds = remoteDeliveryCount;
                lastLocalDeliveryCount_SixSeconds = localDeliveryCount;
                lastSpamLowCount_SixSeconds = spamLowCount;
                lastSpamMedCount_SixSeconds = spamMedCount;
                lastSpamHighCount_SixSeconds = spamHighCount;
                lastVirusCount_SixSeconds = virusCount;
                lastOutgoingCount_SixSeconds = spamOutgoingCount;
            }

            // Add statistics to the tracker.  It will calculate the averages.
            sst.AddStat(serverStat);

            #endregion
        }

        /// <summary>
        /// Gets the count of new smtp, imap, and pop connections since the last update.
        /// </summary>
        /// <param name="smtpConnections">The count of SMTP in connections since the last sample.</param>
        /// <param name="imapConnections">The count of IMAP connections since the last sample.</param>
        /// <param name="popConnections">The count of POP3 connections since the last sample.</param>
        /// <param name="totalConnections">The count of total connections (the sum of SMTP, IMAP, and POP) since the last sample.</param>
        private static void GetNewConnectionCounts(out int smtpConnections, out int imapConnections, out int popConnections, out int totalConnections)
        {
            // Totals come from ConnectionsSinceStart on each listener. A server that does not
            // exist counts as 0.
            long smtpInCount = 0;
            long imapCount = 0;
            long popCount = 0;
            smtpConnections = 0;
            imapConnections = 0;
            popConnections = 0;
            totalConnections = 0;

            if (smtpServer != null)
            {
                smtpInCount = smtpServer.ConnectionsSinceStart;
            }

            if (imapServer != null)
            {
                imapCount = imapServer.ConnectionsSinceStart;
            }

            if (popServer != null)
            {
                popCount = popServer.ConnectionsSinceStart;
            }

            // The same rule holds in all the Get...Counts helpers. A delta is reported, and the
            // last value moved, only when the running total has grown. If a total goes down, the
            // delta is 0 until the new total passes the old last value. For example, with a last
            // value of 500 and a new total of 20, nothing is counted until the total exceeds 500,
            // and then only the part above 500.
            if (smtpInCount > lastSmtpInNewConnectionCount)
            {
                smtpConnections = (int)(smtpInCount - lastSmtpInNewConnectionCount);
                lastSmtpInNewConnectionCount = smtpInCount;
            }

            if (imapCount > lastImapNewConnectionCount)
            {
                imapConnections = (int)(imapCount - lastImapNewConnectionCount);
                lastImapNewConnectionCount = imapCount;
            }

            if (popCount > lastPopNewConnectionCount)
            {
                popConnections = (int)(popCount - lastPopNewConnectionCount);
                lastPopNewConnectionCount = popCount;
            }

            totalConnections = smtpConnections + imapConnections + popConnections;
        }

        /// <summary>
        /// Gets the count of new grey listing allowed, grey listing blocks, and total grey list checks since the last update.
        /// </summary>
        /// <param name="greyListingAllowed">The grey listing passes since the last sample.</param>
        /// <param name="greyListingBlocked">The grey listing blocks since the last sample.</param>
        /// <param name="greyListingChecks">The grey listing checks since the last sample.</param>
        private static void GetGreyListingCounts(out int greyListingAllowed, out int greyListingBlocked, out int greyListingChecks)
        {
            int greyListing_Blocks = 0;
            int greyListing_Allowed = 0;
            greyListingAllowed = 0;
            greyListingBlocked = 0;
            greyListingChecks = 0;

            if (smtpServer != null)
            {
                greyListing_Allowed = smtpServer.GreyListAllowedConnectionCount;
                greyListing_Blocks = smtpServer.GreyListBlockedConnectionCount;
            }

            // These last values are separate from the grey-list fields used by
            // UpdateSixSecondStats, so both methods report full deltas.
            if (greyListing_Blocks > lastGreyListingBlockCount)
            {
                greyListingBlocked = greyListing_Blocks - lastGreyListingBlockCount;
                lastGreyListingBlockCount = greyListing_Blocks;
            }

            if (greyListing_Allowed > lastGreyListingPassCount)
            {
                greyListingAllowed = greyListing_Allowed - lastGreyListingPassCount;
                lastGreyListingPassCount = greyListing_Allowed;
            }

            // The number of checks is the sum of the two deltas, not a separate counter.
            greyListingChecks = greyListingBlocked + greyListingAllowed;
        }

        /// <summary>
        /// Gets the count of new, failed, and active spam assassin connections since the last update.
        /// </summary>
        /// <param name="activeConnections">The active spam assassin connections.</param>
        /// <param name="newConnections">The count of new spam assassin connections since the last sample.</param>
        /// <param name="failedConnections">The count of failed spam assassin connections since the last sample.</param>
        private static void GetSpamAssassinConnectionCounts(out int activeConnections, out int newConnections, out int failedConnections)
        {
            long totalSpamAssassinNewConnections = 0;
            long totalSpamAssassinFailedConnections = 0;
            newConnections = 0;
            failedConnections = 0;

            activeConnections = SpamAssassinClient.ActiveSpamAssassinConnections;
            totalSpamAssassinNewConnections = SpamAssassinClient.TotalSpamAssassinConnections;
            totalSpamAssassinFailedConnections = SpamAssassinClient.TotalSpamAssassinFailedConnections;

            if (totalSpamAssassinNewConnections > lastSpamAssassinNewConnections)
            {
                newConnections = (int)(totalSpamAssassinNewConnections - lastSpamAssassinNewConnections);
                lastSpamAssassinNewConnections = totalSpamAssassinNewConnections;
            }

            if (totalSpamAssassinFailedConnections > lastSpamAssassinFailedConnections)
            {
                failedConnections = (int)(totalSpamAssassinFailedConnections - lastSpamAssassinFailedConnections);
                lastSpamAssassinFailedConnections = totalSpamAssassinFailedConnections;
            }
        }

        /// <summary>
        /// Gets the count of new, failed, and active clam connections since the last update.
        /// </summary>
        /// <param name="activeConnections">The active clam connections.</param>
        /// <param name="newConnections">The count of new clam connections since the last sample.</param>
        /// <param name="failedConnections">The count of failed clam connections since the last sample.</param>
        private static void GetClamConnectionCounts(out int activeConnections, out int newConnections, out int failedConnections)
        {
            long totalClamNewConnections = 0;
            long totalClamFailedConnections = 0;
            activeConnections = 0;
            newConnections = 0;
            failedConnections = 0;

            if (deliveryServer != null)
            {
                activeConnections = (int)SpamCheckQueueWorkSession.ClamActiveConnections;
                totalClamNewConnections = SpamCheckQueueWorkSession.ClamNewConnections;
                totalClamFailedConnections = SpamCheckQueueWorkSession.ClamFailedConnections;
            }

            if (totalClamNewConnections > lastClamNewConnections)
            {
                newConnections = (int)(totalClamNewConnections - lastClamNewConnections);
                lastClamNewConnections = totalClamNewConnections;
            }

            if (totalClamFailedConnections > lastClamFailedConnections)
            {
                failedConnections = (int)(totalClamFailedConnections - lastClamFailedConnections);
                lastClamFailedConnections = totalClamFailedConnections;
            }
        }

        /// <summary>
        /// Gets the count of new smtp out bandwidth, new connections, failed connections, and terminated connections since the last update.
        /// </summary>
        /// <param name="bandwidth">The count of SMTP Out bandwidth since the last sample.</param>
        /// <param name="newConnections">The count of new SMTP Out connections since the last sample.</param>
        /// <param name="failedConnections">The count of failed SMTP Out connections since the last sample.</param>
        /// <param name="terminatedConnections">The count of terminated SMTP Out connections since the last sample.</param>
        private static void GetSmtpOutCounts(out long bandwidth, out int newConnections, out int failedConnections, out int terminatedConnections)
        {
            long totalSmtpOutBandwidth = 0;
            long totalSmtpOutNewConnections = 0;
            long totalSmtpOutFailedConnections = 0;
            long totalSmtpOutTerminatedConnections = 0;
            bandwidth = 0;
            newConnections = 0;
            failedConnections = 0;
            terminatedConnections = 0;

            if (deliveryServer != null)
            {
                totalSmtpOutBandwidth = deliveryServer.SmtpOutBandwidth;
                totalSmtpOutNewConnections = deliveryServer.SmtpOutNewConnections;
                totalSmtpOutFailedConnections = deliveryServer.SmtpOutFailedConnections;
                totalSmtpOutTerminatedConnections = deliveryServer.SmtpOutTerminatedConnections;
            }

            if (totalSmtpOutBandwidth > lastSmtpOutBandwidth)
            {
                bandwidth = totalSmtpOutBandwidth - lastSmtpOutBandwidth;
                lastSmtpOutBandwidth = totalSmtpOutBandwidth;
            }

            if (totalSmtpOutFailedConnections > lastSmtpOutFailedConnections)
            {
                failedConnections = (int)(totalSmtpOutFailedConnections - lastSmtpOutFailedConnections);
                lastSmtpOutFailedConnections = totalSmtpOutFailedConnections;
            }

            if (totalSmtpOutNewConnections > lastSmtpOutNewConnections)
            {
                newConnections = (int)(totalSmtpOutNewConnections - lastSmtpOutNewConnections);
                lastSmtpOutNewConnections = totalSmtpOutNewConnections;
            }

            if (totalSmtpOutTerminatedConnections > lastSmtpOutTerminatedConnections)
            {
                terminatedConnections = (int)(totalSmtpOutTerminatedConnections - lastSmtpOutTerminatedConnections);
                lastSmtpOutTerminatedConnections = totalSmtpOutTerminatedConnections;
            }
        }

        /// <summary>
        /// Gets the intrusion detection block count since the last sample.
        /// </summary>
        /// <param name="type">The intrusion detection type to get the count for.</param>
        /// <param name="count">The count of intrusion detection blocks since the last sample.</param>
        private static void GetIntrusionDetectionCount(IntrusionDetectionType type, out int count)
        {
            // The enum value is used directly as the array index.
            int index = (int)type;
            count = 0;

            long serverCount = mailman.GetIntrusionDetectionBlockCount(type);
            // A zero total returns 0 without touching the stored value.
            if (serverCount == 0)
            {
                return;
            }

            if (index >= lastIntrusionDetectionBlockCounts.Length)
            {
                // index is invalid
                return;
            }

            count = (int)(serverCount - lastIntrusionDetectionBlockCounts[index]);
            lastIntrusionDetectionBlockCounts[index] = serverCount;
        }

        /// <summary>
        /// Gets the count of new messages from SMTP, WebMail, and the sum of both since the last update (SMTP In, Webmail, and total).
        /// </summary>
        /// <param name="newMessagesFromSmtp">The count of new SMTP In messages since the last sample.</param>
        /// <param name="newMessagesFromWebMail">The count of new WebMail messages since the last sample.</param>
        /// <param name="totalNewMessages">The count of new total messages since the last sample.</param>
        private static void GetNewMessageCounts(out int newMessagesFromSmtp, out int newMessagesFromWebMail, out int totalNewMessages)
        {
            long smtpMessages = 0;
            long webMessages = 0;
            newMessagesFromSmtp = 0;
            newMessagesFromWebMail = 0;
            totalNewMessages = 0;

            if (smtpServer != null)
            {
                smtpMessages = smtpServer.MessagesReceived;
            }

            webMessages = webMailMessageSubmissions;

            if (smtpMessages > lastSmtpInMessageCount)
            {
                newMessagesFromSmtp = (int)(smtpMessages - lastSmtpInMessageCount);
                lastSmtpInMessageCount = smtpMessages;
            }

            if (webMessages > lastWebMailMessageCount)
            {
                newMessagesFromWebMail = (int)(webMessages - lastWebMailMessageCount);
                lastWebMailMessageCount = webMessages;
            }

            totalNewMessages = newMessagesFromSmtp + newMessagesFromWebMail;
        }

        /// <summary>
        /// Gets the tcp session counts for smtp, imap, and pop since the last update.
        /// </summary>
        /// <param name="smtpBandwidth">The count of smtp bandwidth since the last sample.</param>
        /// <param name="smtpBadCommands">The count of SMTP In bad commands since the last sample.</param>
        /// <param name="smtpTerminations">The count of SMTP In terminations since the last sample.</param>
        /// <param name="imapBandwidth">The count of imap bandwidth since the last sample.</param>
        /// <param name="imapBadCommands">The count of IMAP bad commands since the last sample.</param>
        /// <param name="imapTerminations">The count of IMAP terminations since the last sample.</param>
        /// <param name="popBandwidth">The count of pop bandwidth since the last sample.</param>
        /// <param name="popBadCommands">The count of POP bad commands since the last sample.</param>
        /// <param name="popTerminations">The count of POP terminations since the last sample.</param>
        private static void GetTcpSessionStats(out long smtpBandwidth, out int smtpBadCommands, out int smtpTerminations, out long imapBandwidth, out int imapBadCommands, out int imapTerminations, out long popBandwidth, out int popBadCommands, out int popTerminations)
        {
            long totalSmtpBandwidth = 0;
            long totalSmtpBadCommandCount = 0;
            long totalSmtpTerminationCount = 0;
            long totalImapBandwidth = 0;
            long totalImapBadCommandCount = 0;
            long totalImapTerminationCount = 0;
            long totalPopBandwidth = 0;
            long totalPopBadCommandCount = 0;
            long totalPopTerminationCount = 0;
            smtpBandwidth = 0;
            smtpBadCommands = 0;
            smtpTerminations = 0;
            imapBandwidth = 0;
            imapBadCommands = 0;
            imapTerminations = 0;
            popBandwidth = 0;
            popBadCommands = 0;
            popTerminations = 0;

            if (smtpServer != null)
            {
                totalSmtpBandwidth = smtpServer.TotalBandwidth;
                totalSmtpBadCommandCount = smtpServer.BadCommandCount;
                totalSmtpTerminationCount = smtpServer.TerminationCount;
            }

            if (imapServer != null)
            {
                totalImapBandwidth = imapServer.TotalBandwidth;
                totalImapBadCommandCount = imapServer.BadCommandCount;
                totalImapTerminationCount = imapServer.TerminationCount;
            }

            if (popServer != null)
            {
                totalPopBandwidth = popServer.TotalBandwidth;
                totalPopBadCommandCount = popServer.BadCommandCount;
                totalPopTerminationCount = popServer.TerminationCount;
            }

            if (totalSmtpBandwidth > lastSmtpBandwidth)
            {
                smtpBandwidth = totalSmtpBandwidth - lastSmtpBandwidth;
                lastSmtpBandwidth = totalSmtpBandwidth;
            }

            if (totalSmtpBadCommandCount > lastSmtpBadCommandCount)
            {
                smtpBadCommands = (int)(totalSmtpBadCommandCount - lastSmtpBadCommandCount);
                lastSmtpBadCommandCount = totalSmtpBadCommandCount;
            }

            if (totalSmtpTerminationCount > lastSmtpTerminationCount)
            {
                smtpTerminations = (int)(totalSmtpTerminationCount - lastSmtpTerminationCount);
                lastSmtpTerminationCount = totalSmtpTerminationCount;
            }

            if (totalImapBandwidth > lastImapBandwidth)
            {
                imapBandwidth = totalImapBandwidth - lastImapBandwidth;
                lastImapBandwidth = totalImapBandwidth;
            }

            if (totalImapBadCommandCount > lastImapBadCommandCount)
            {
                imapBadCommands = (int)(totalImapBadCommandCount - lastImapBadCommandCount);
                lastImapBadCommandCount = totalImapBadCommandCount;
            }

            if (totalImapTerminationCount > lastImapTerminationCount)
            {
                imapTerminations = (int)(totalImapTerminationCount - lastImapTerminationCount);
                lastImapTerminationCount = totalImapTerminationCount;
            }

            if (totalPopBandwidth > lastPopBandwidth)
            {
                popBandwidth = totalPopBandwidth - lastPopBandwidth;
                lastPopBandwidth = totalPopBandwidth;
            }

            if (totalPopBadCommandCount > lastPopBadCommandCount)
            {
                popBadCommands = (int)(totalPopBadCommandCount - lastPopBadCommandCount);
                lastPopBadCommandCount = totalPopBadCommandCount;
            }

            if (totalPopTerminationCount > lastPopTerminationCount)
            {
                popTerminations = (int)(totalPopTerminationCount - lastPopTerminationCount);
                lastPopTerminationCount = totalPopTerminationCount;
            }
        }

        /// <summary>
        /// Gets the count of new black and white listed connections since the last update.
        /// </summary>
        /// <param name="newWhiteListConnections">The white listed count since the last sample.</param>
        /// <param name="newBlackListConnections">The black listed count since the last sample.</param>
        private static void GetBlackListWhiteListCounts(out int newWhiteListConnections, out int newBlackListConnections)
        {
            long whiteListCount = 0;
            long smtpBlackListCount = 0;
            long imapBlackListCount = 0;
            long popBlackListCount = 0;
            long blackLists = 0;
            newWhiteListConnections = 0;
            newBlackListConnections = 0;

            if (smtpServer != null)
            {
                whiteListCount = smtpServer.WhiteListedConnectionCount;
                smtpBlackListCount = smtpServer.BlackListedConnectionCount;
            }

            if (popServer != null)
            {
                popBlackListCount = popServer.BlackListedConnectionCount;
            }

            if (imapServer != null)
            {
                imapBlackListCount = imapServer.BlackListedConnectionCount;
            }

            if (whiteListCount > lastWhiteListCount)
            {
                newWhiteListConnections = (int)(whiteListCount - lastWhiteListCount);
                lastWhiteListCount = whiteListCount;
            }

            blackLists = smtpBlackListCount + imapBlackListCount + popBlackListCount;
            if (blackLists > lastBlackListCount)
            {
                newBlackListConnections = (int)(blackLists - lastBlackListCount);
                lastBlackListCount = blackLists;
            }
        }

        /// <summary>
        /// Gets the tcp blocked connection counts for smtp, imap, and pop since the last update.
        /// </summary>
        /// <param name="newSmtpInBlockedConnections">The smtp in blocked connections since the last sample.</param>
        /// <param name="newImapBlockedConnections">The imap blocked connections since the last sample.</param>
        /// <param name="newPopBlockedConnections">The pop blocked connections since the last sample.</param>
        private static void GetTcpBlockedConnectionCounts(out int newSmtpInBlockedConnections, out int newImapBlockedConnections, out int newPopBlockedConnections)
        {
            long smtpInBlockedConnectionCount = 0;
            long imapBlockedConnectionCount = 0;
            long popBlockedConnectionCount = 0;
            newSmtpInBlockedConnections = 0;
            newImapBlockedConnections = 0;
            newPopBlockedConnections = 0;

            if (smtpServer != null)
            {
                smtpInBlockedConnectionCount = smtpServer.BlockedConnectionCount;
            }

            if (imapServer != null)
            {
                imapBlockedConnectionCount = imapServer.BlockedConnectionCount;
            }

            if (popServer != null)
            {
                popBlockedConnectionCount = popServer.BlockedConnectionCount;
            }

            if (smtpInBlockedConnectionCount > lastSmtpInBlockedConnectionCount)
            {
                newSmtpInBlockedConnections = (int)(smtpInBlockedConnectionCount - lastSmtpInBlockedConnectionCount);
                lastSmtpInBlockedConnectionCount = smtpInBlockedConnectionCount;
            }

            if (imapBlockedConnectionCount > lastImapBlockedConnectionCount)
            {
                newImapBlockedConnections = (int)(imapBlockedConnectionCount - lastImapBlockedConnectionCount);
                lastImapBlockedConnectionCount = imapBlockedConnectionCount;
            }

            if (popBlockedConnectionCount > lastPopBlockedConnectionCount)
            {
                newPopBlockedConnections = (int)(popBlockedConnectionCount - lastPopBlockedConnectionCount);
                lastPopBlockedConnectionCount = popBlockedConnectionCount;
            }
        }

        /// <summary>
        /// Gets the message data bytes received and sent since the last update.
        /// 
        /// REMARKS: Virus strings downloadings are /not/ included in this count.
        /// </summary>
        /// <param name="messageDataReceived">The count of message data bytes received since the last sample.</param>
        /// <param name="messageDataSent">The count of message data bytes sent since the last sample.</param>
        private static void GetMessageDataInfo(out long messageDataReceived, out long messageDataSent)
        {
            long messageDataReceivedTotal = 0;
            long messageDataSentTotal = 0;
            messageDataReceived = 0;
            messageDataSent = 0;

            // These are byte counts. The deltas stay long, so a minute with more than 2 GB is not
            // cut to 32 bits.
            messageDataReceivedTotal = mailman.MessageDataReceivedSinceStart;
            messageDataSentTotal = mailman.MessageDataSentSinceStart;

            if (messageDataReceivedTotal > lastMessageDataReceived)
            {
                messageDataReceived = messageDataReceivedTotal - lastMessageDataReceived;
                lastMessageDataReceived = messageDataReceivedTotal;
            }

            if (messageDataSentTotal > lastMessageDataSent)
            {
                messageDataSent = messageDataSentTotal - lastMessageDataSent;
                lastMessageDataSent = messageDataSentTotal;
            }
        }

        /// <summary>
        /// Gets the priority delivery info since the last sample.
        /// </summary>
        /// <param name="priority">The (1-10) priority to get the info for.  1 is low, 10 is high.</param>
        /// <param name="remoteDeliveryCount">The remote deliveries with the specified priority since the last sample.</param>
        /// <param name="smtpOutBandwidth">The smtp out bandwidth transmitted with the specified priority since the last sample.</param>
        private static void GetPriorityDeliveryInfo(int priority, out int remoteDeliveryCount, out long smtpOutBandwidth)
        {
            // Priority 1 maps to index 0 and priority 10 to index 9. Any priority outside 1 to 10
            // returns zeros without asking the delivery server.
            int priorityIndex = priority - 1; 
            long totalRemoteDeliveryCount = 0;
            long totalSmtpOutBandwidth = 0;
            remoteDeliveryCount = 0;
            smtpOutBandwidth = 0;

            if (priorityIndex < 0 || priorityIndex >= lastRemoteDeliveryCountsByPriority.Length)
            {
                return;
            }

            if (deliveryServer != null)
            {
                totalRemoteDeliveryCount = deliveryServer.GetRemoteDeliveryCountByPriority(priority);
                totalSmtpOutBandwidth = deliveryServer.GetSmtpOutBandwidthByPriority(priority);
            }

            if (totalRemoteDeliveryCount > lastRemoteDeliveryCountsByPriority[priorityIndex])
            {
                remoteDeliveryCount = (int)(totalRemoteDeliveryCount - lastRemoteDeliveryCountsByPriority[priorityIndex]);
                lastRemoteDeliveryCountsByPriority[priorityIndex] = totalRemoteDeliveryCount;
            }

            if (totalSmtpOutBandwidth > lastSmtpOutBandwidthByPriority[priorityIndex])
            {
                smtpOutBandwidth = totalSmtpOutBandwidth - lastSmtpOutBandwidthByPriority[priorityIndex];
                lastSmtpOutBandwidthByPriority[priorityIndex] = totalSmtpOutBandwidth;
            }
        }

        /// <summary>
        /// Gets the throttle count deltas since the last sample.
        /// </summary>
        /// <param name="throttledMessages">The throttled messages message count.</param>
        /// <param name="throttledMessages_MessagesSent">The throttled messages message count (due to throttle messages sent limit).</param>
        /// <param name="throttledMessages_Bandwidth">The throttled messages message count (due to throttle smtp out bandwidth limit).</param>
        /// <param name="throttledConnections_Bounces">The throttled messages message count (due to throttle bounces limit).</param>
        /// <param name="throttleViolations">The throttle violations message count.</param>
        /// <param name="throttleViolations_MessagesSent">The throttle violations message count (due to throttle messages sent limit).</param>
        /// <param name="throttleViolations_Bandwidth">The throttle violations message count (due to throttle smtp out bandwidth limit).</param>
        /// <param name="throttleViolations_Bounces">The throttle violations message count (due to throttle bounces limit).</param>
        private static void GetThrottleInfo(out int throttledMessages, out int throttledMessages_MessagesSent, out int throttledMessages_Bandwidth,
            out int throttledConnections_Bounces, out int throttleViolations, out int throttleViolations_MessagesSent, out int throttleViolations_Bandwidth, out int throttleViolations_Bounces)
        {
            // The message throttling totals come from the relay helper. The bounce totals come
            // from the TCP server library's helper. Two classes share the name ThrottleHelper, so
            // both are fully qualified.
            long throttledMessagesTotal = EvbeDex.ZallaLio.RelayServer.ThrottleHelper.ThrottledMessages;
            long throttledMessages_MessagesSentTotal = EvbeDex.ZallaLio.RelayServer.ThrottleHelper.ThrottledMessages_MessagesSent;
            long throttledMessages_BandwidthTotal = EvbeDex.ZallaLio.RelayServer.ThrottleHelper.ThrottledMessages_Bandwidth;
            long throttleViolationsTotal = EvbeDex.ZallaLio.RelayServer.ThrottleHelper.ThrottleViolations;
            long throttleViolations_MessagesSentTotal = EvbeDex.ZallaLio.RelayServer.ThrottleHelper.ThrottleViolations_MessagesSent;
            long throttleViolations_BandwidthTotal = EvbeDex.ZallaLio.RelayServer.ThrottleHelper.ThrottleViolations_SmtpOutBandwidth;

            long throttledConnections_BouncesTotal = TcpServerLib.ThrottleHelper.ThrottledConnections_BouncesReceived;
            long throttleViolations_BouncesTotal = TcpServerLib.ThrottleHelper.ThrottleViolations_BouncesReceived;

            throttledMessages = 0;
            throttledMessages_MessagesSent = 0;
            throttledMessages_Bandwidth = 0;
            throttleViolations = 0;
            throttleViolations_MessagesSent = 0;
            throttleViolations_Bandwidth = 0;
            throttledConnections_Bounces = 0;
            throttleViolations_Bounces = 0;

            if (throttledMessagesTotal > lastThrottledMessages)
            {
                throttledMessages = (int)(throttledMessagesTotal - lastThrottledMessages);
                lastThrottledMessages = throttledMessagesTotal;
            }

            if (throttledMessages_MessagesSentTotal > lastThrottledMessages_MessagesSent)
            {
                throttledMessages_MessagesSent = (int)(throttledMessages_MessagesSentTotal - lastThrottledMessages_MessagesSent);
                lastThrottledMessages_MessagesSent = throttledMessages_MessagesSentTotal;
            }

            if (throttledMessages_BandwidthTotal > lastThrottledMessages_Bandwidth)
            {
                throttledMessages_Bandwidth = (int)(throttledMessages_BandwidthTotal - lastThrottledMessages_Bandwidth);
                lastThrottledMessages_Bandwidth = throttledMessages_BandwidthTotal;
            }

            if (throttledConnections_BouncesTotal > lastThrottledConnections_Bounces)
            {
                throttledConnections_Bounces = (int)(throttledConnections_BouncesTotal - lastThrottledConnections_Bounces);
                lastThrottledConnections_Bounces = throttledConnections_BouncesTotal;
            }

            if (throttleViolationsTotal > lastThrottleViolations)
            {
                throttleViolations = (int)(throttleViolationsTotal - lastThrottleViolations);
                lastThrottleViolations = throttleViolationsTotal;
            }

            if (throttleViolations_MessagesSentTotal > lastThrottleViolations_MessagesSent)
            {
                throttleViolations_MessagesSent = (int)(throttleViolations_MessagesSentTotal - lastThrottleViolations_MessagesSent);
                lastThrottleViolations_MessagesSent = throttleViolations_MessagesSentTotal;
            }

            if (throttleViolations_BandwidthTotal > lastThrottleViolations_Bandwidth)
            {
                throttleViolations_Bandwidth = (int)(throttleViolations_BandwidthTotal - lastThrottleViolations_Bandwidth);
                lastThrottleViolations_Bandwidth = throttleViolations_BandwidthTotal;
            }

            if (throttleViolations_BouncesTotal > lastThrottleViolations_Bounces)
            {
                throttleViolations_Bounces = (int)(throttleViolations_BouncesTotal - lastThrottleViolations_Bounces);
                lastThrottleViolations_Bounces = throttleViolations_BouncesTotal;
            }
        }

        /// <summary>
        /// Update stats that are collected every minute
        /// </summary>
        private static void UpdateMinuteCounterStats()
        {
            // Slots are computed from UTC, matching the slot set up in the static constructor.
            DateTime now = DateTime.UtcNow;
            int curYear = now.Year;
            int curMonth = now.Month;
            int curDay = now.Day;
            int curHour = now.Hour;
            int curMinute = now.Minute;
            int newSlot = ServerStatManager.CalculateSlotOffset(curDay, curHour, curMinute);

            // If this is the -first- sample taken, then we need to set the slot
            if (statSlot == -1)
            {
                statSlot = newSlot;
            }

            // Write the current stats to disk.
            statManager.WriteStats(currentStatsFrame, statYear, statMonth, statSlot);

            // Check if the current time has changed to a new stat slot beyond the currently tracking slot.
            // If it has, then reset the current stats frame to the new year, month and slot.
            if (statSlot != newSlot)
            {
                // The frame is written just above, before this check. When the slot has changed,
                // the finished slot is therefore saved under its own year, month and slot before
                // Reset reuses the frame for the new slot. WriteStats is called on every minute
                // pass, not only when the slot changes.
                currentStatsFrame.Reset(curYear, curMonth, newSlot);
                statYear = curYear;
                statMonth = curMonth;
                statSlot = newSlot;
            }

            // Take a sample from the stats PerfCounters.
            currentStatsFrame.cpu.AddSample(serverStats.cpu);
            currentStatsFrame.memory.AddSample(serverStats.memory);
            currentStatsFrame.nonPagedMemory.AddSample(serverStats.nonPagedMemory);
            currentStatsFrame.handles.AddSample(serverStats.handles);
            currentStatsFrame.processThreads.AddSample(serverStats.processThreadCount);
            currentStatsFrame.spoolCount.AddSample(serverStats.spoolCount);
            currentStatsFrame.smtpIn_ActiveConnections.AddSample(serverStats.smtpThreads);
            currentStatsFrame.imap_ActiveConnections.AddSample(serverStats.imapThreads);
            currentStatsFrame.pop_ActiveConnections.AddSample(serverStats.popThreads);
            // tcpSessions counts only SMTP in, IMAP and POP sessions.
            int tcpSessions = serverStats.smtpThreads + serverStats.imapThreads + serverStats.popThreads;
            currentStatsFrame.activeConnections.AddSample(tcpSessions);
            currentStatsFrame.smtpOut_ActiveConnections.AddSample(serverStats.deliveryThreads);

            // Take a sample of official deltas that are reported back to the dashboard.
            // These methods will update a 'last' instance variable that is expected to handle thread-safe counting.
            try
            {
                int smtpNewConnections = 0;
                int imapNewConnections = 0;
                int popNewConnections = 0;
                int totalNewConnections = 0;
                // Each helper sits in its own try, so one failing source still leaves the others
                // counted.
                GetNewConnectionCounts(out smtpNewConnections, out imapNewConnections, out popNewConnections, out totalNewConnections);
                currentStatsFrame.smtpIn_NewConnections += smtpNewConnections;
                currentStatsFrame.imap_NewConnections += imapNewConnections;
                currentStatsFrame.pop_NewConnections += popNewConnections;
                currentStatsFrame.newConnections += totalNewConnections;
            }
            catch { }

            try
            {
                int newMessagesFromSmtp = 0;
                int newMessagesFromWebMail = 0;
                int totalNewMessages = 0;
                GetNewMessageCounts(out newMessagesFromSmtp, out newMessagesFromWebMail, out totalNewMessages);
                // Only the total is stored. The split between SMTP and webmail is dropped here.
                currentStatsFrame.messagesIncoming += totalNewMessages;
            }
            catch { }

            try
            {
                int greyListingAllowed = 0;
                int greyListingBlocked = 0;
                int greyListingChecks = 0;
                GetGreyListingCounts(out greyListingAllowed, out greyListingBlocked, out greyListingChecks);
                currentStatsFrame.greyListing_Allowed += greyListingAllowed;
                currentStatsFrame.greyListing_Blocked += greyListingBlocked;
                currentStatsFrame.greyListing_Total += greyListingChecks;
            }
            catch { }

            try
            {
                int harvestCount = 0;
                int dosCount = 0;
                // Only the harvesting and DoS types are recorded. Other intrusion detection types
                // keep their stored totals untouched.
                GetIntrusionDetectionCount(IntrusionDetectionType.EmailHarvesting, out harvestCount);
                GetIntrusionDetectionCount(IntrusionDetectionType.DenialOfService, out dosCount);
                currentStatsFrame.harvestingViolations += harvestCount;
                currentStatsFrame.dosViolations += dosCount;
            }
            catch { }


            try
            {
                // Stat frame methods.
                int newWhiteListConnections = 0;
                int newBlackListConnections = 0;
                GetBlackListWhiteListCounts(out newWhiteListConnections, out newBlackListConnections);
                currentStatsFrame.blackListedConnections += newBlackListConnections;
                currentStatsFrame.whiteListedConnections += newWhiteListConnections;
            }
            catch { }

            try
            {
                int smtpInBlockedConnections = 0;
                int imapBlockedConnections = 0;
                int popBlockedConnections = 0;
                GetTcpBlockedConnectionCounts(out smtpInBlockedConnections, out imapBlockedConnections, out popBlockedConnections);
                currentStatsFrame.smtpIn_BlockedConnections += smtpInBlockedConnections;
                currentStatsFrame.imap_BlockedConnections += imapBlockedConnections;
                currentStatsFrame.pop_BlockedConnections += popBlockedConnections;
            }
            catch { }

            try
            {
                long smtpOutBandwidth = 0;
                int smtpNewConnectionCount = 0;
                int smtpOutTerminations = 0;
                int smtpOutFailedConnections = 0;
                GetSmtpOutCounts(out smtpOutBandwidth, out smtpNewConnectionCount, out smtpOutFailedConnections, out smtpOutTerminations);
                currentStatsFrame.smtpOut_Bandwidth += smtpOutBandwidth;
                currentStatsFrame.smtpOut_NewConnections += smtpNewConnectionCount;
                currentStatsFrame.smtpOut_Terminations += smtpOutTerminations;
                currentStatsFrame.smtpOut_FailedConnections += smtpOutFailedConnections;
            }
            catch { }

            try
            {
                long smtpBandwidth = 0;
                long imapBandwidth = 0;
                long popBandwidth = 0;
                int smtpBadCommands = 0;
                int smtpTerminations = 0;
                int imapBadCommands = 0;
                int imapTerminations = 0;
                int popBadCommands = 0;
                int popTerminations = 0;
                GetTcpSessionStats(out smtpBandwidth, out smtpBadCommands, out smtpTerminations, out imapBandwidth, out imapBadCommands, out imapTerminations, out popBandwidth, out popBadCommands, out popTerminations);
                currentStatsFrame.smtpIn_Bandwidth += smtpBandwidth;
                currentStatsFrame.smtpIn_BadCommands += smtpBadCommands;
                currentStatsFrame.smtpIn_Terminations += smtpTerminations;
                currentStatsFrame.imap_Bandwidth += imapBandwidth;
                currentStatsFrame.imap_BadCommands += imapBadCommands;
                currentStatsFrame.imap_Terminations += imapTerminations;
                currentStatsFrame.pop_Bandwidth += popBandwidth;
                currentStatsFrame.pop_BadCommands += popBadCommands;
                currentStatsFrame.pop_Terminations += popTerminations;
            }
            catch { }





            // Track the spam assassin connections.
            try
            {
                int activeSpamAssassinConnections = 0;
                int newSpamAssassinConnections = 0;
                int failedSpamAssassinConnections = 0;
                GetSpamAssassinConnectionCounts(out activeSpamAssassinConnections, out newSpamAssassinConnections, out failedSpamAssassinConnections);
                currentStatsFrame.spamAssassin_ActiveConnections.AddSample(activeSpamAssassinConnections);
                currentStatsFrame.spamAssassin_NewConnections += newSpamAssassinConnections;
                currentStatsFrame.spamAssassin_FailedConnections += failedSpamAssassinConnections;
            }
            catch { }

            // Track the clam connections.
            try
            {
                int activeClamConnections = 0;
                int newClamConnections = 0;
                int failedClamConnections = 0;
                GetClamConnectionCounts(out activeClamConnections, out newClamConnections, out failedClamConnections);
                currentStatsFrame.clamAv_ActiveConnections.AddSample(activeClamConnections);
                currentStatsFrame.clamAv_NewConnections += newClamConnections;
                currentStatsFrame.clamAv_FailedConnections += failedClamConnections;
            }
            catch { }


            // Track deltas for data volume.
            try
            {
                long messageDataReceived = 0;
                long messageDataSent = 0;
                GetMessageDataInfo(out messageDataReceived, out messageDataSent);
                currentStatsFrame.messageDataReceived += messageDataReceived;
                currentStatsFrame.messageDataSent += messageDataSent;
            }
            catch { }

            // Track deltas for throttling.
            try
            {
                int throttledMessages = 0;
                int throttledMessages_MessagesSent = 0;
                int throttledMessages_Bandwidth = 0;
                int throttledConnections_Bounces = 0;
                int throttleViolations = 0;
                int throttleViolations_MessagesSent = 0;
                int throttleViolations_Bandwidth = 0;
                int throttleViolations_Bounces = 0;
                GetThrottleInfo(out throttledMessages, out throttledMessages_MessagesSent, out throttledMessages_Bandwidth, out throttledConnections_Bounces, out throttleViolations, out throttleViolations_MessagesSent, out throttleViolations_Bandwidth, out throttleViolations_Bounces);
                currentStatsFrame.throttledMessages_MessagesSent += throttledMessages_MessagesSent;
                currentStatsFrame.throttledMessages_SmtpOutBandwidth += throttledMessages_Bandwidth;
                currentStatsFrame.throttledConnections_BouncesReceived += throttledConnections_Bounces;
                currentStatsFrame.throttleViolations_MessagesSent += throttleViolations_MessagesSent;
                currentStatsFrame.throttleViolations_SmtpOutBandwidth += throttleViolations_Bandwidth;
                currentStatsFrame.throttleViolations_BouncesReceived += throttleViolations_Bounces;
            }
            catch { }

            // Track deltas for remote piority deliveries and smtp overhead
            try
            {
                int remoteDeliveryCountPriority1 = 0;
                long smtpOutBandwidthPriority1 = 0;

                // Priorities 1 to 10 each have their own frame fields. The index mapping is in
                // GetPriorityDeliveryInfo.
                GetPriorityDeliveryInfo(1, out remoteDeliveryCountPriority1, out smtpOutBandwidthPriority1);
                currentStatsFrame.priority1_MessagesSent += remoteDeliveryCountPriority1;
                currentStatsFrame.priority1_SmtpOutBandwidth += smtpOutBandwidthPriority1;


                int remoteDeliveryCountPriority2 = 0;
                long smtpOutBandwidthPriority2 = 0;

                GetPriorityDeliveryInfo(2, out remoteDeliveryCountPriority2, out smtpOutBandwidthPriority2);
                currentStatsFrame.priority2_MessagesSent += remoteDeliveryCountPriority2;
                currentStatsFrame.priority2_SmtpOutBandwidth += smtpOutBandwidthPriority2;

                int remoteDeliveryCountPriority3 = 0;
                long smtpOutBandwidthPriority3 = 0;

                GetPriorityDeliveryInfo(3, out remoteDeliveryCountPriority3, out smtpOutBandwidthPriority3);
                currentStatsFrame.priority3_MessagesSent += remoteDeliveryCountPriority3;
                currentStatsFrame.priority3_SmtpOutBandwidth += smtpOutBandwidthPriority3;

                int remoteDeliveryCountPriority4 = 0;
                long smtpOutBandwidthPriority4 = 0;

                GetPriorityDeliveryInfo(4, out remoteDeliveryCountPriority4, out smtpOutBandwidthPriority4);
                currentStatsFrame.priority4_MessagesSent += remoteDeliveryCountPriority4;
                currentStatsFrame.priority4_SmtpOutBandwidth += smtpOutBandwidthPriority4;


                int remoteDeliveryCountPriority5 = 0;
                long smtpOutBandwidthPriority5 = 0;

                GetPriorityDeliveryInfo(5, out remoteDeliveryCountPriority5, out smtpOutBandwidthPriority5);
                currentStatsFrame.priority5_MessagesSent += remoteDeliveryCountPriority5;
                currentStatsFrame.priority5_SmtpOutBandwidth += smtpOutBandwidthPriority5;


                int remoteDeliveryCountPriority6 = 0;
                long smtpOutBandwidthPriority6 = 0;

                GetPriorityDeliveryInfo(6, out remoteDeliveryCountPriority6, out smtpOutBandwidthPriority6);
                currentStatsFrame.priority6_MessagesSent += remoteDeliveryCountPriority6;
                currentStatsFrame.priority6_SmtpOutBandwidth += smtpOutBandwidthPriority6;


                int remoteDeliveryCountPriority7 = 0;
                long smtpOutBandwidthPriority7 = 0;

                GetPriorityDeliveryInfo(7, out remoteDeliveryCountPriority7, out smtpOutBandwidthPriority7);
                currentStatsFrame.priority7_MessagesSent += remoteDeliveryCountPriority7;
                currentStatsFrame.priority7_SmtpOutBandwidth += smtpOutBandwidthPriority7;


                int remoteDeliveryCountPriority8 = 0;
                long smtpOutBandwidthPriority8 = 0;

                GetPriorityDeliveryInfo(8, out remoteDeliveryCountPriority8, out smtpOutBandwidthPriority8);
                currentStatsFrame.priority8_MessagesSent += remoteDeliveryCountPriority8;
                currentStatsFrame.priority8_SmtpOutBandwidth += smtpOutBandwidthPriority8;


                int remoteDeliveryCountPriority9 = 0;
                long smtpOutBandwidthPriority9 = 0;

                GetPriorityDeliveryInfo(9, out remoteDeliveryCountPriority9, out smtpOutBandwidthPriority9);
                currentStatsFrame.priority9_MessagesSent += remoteDeliveryCountPriority9;
                currentStatsFrame.priority9_SmtpOutBandwidth += smtpOutBandwidthPriority9;


                int remoteDeliveryCountPriority10 = 0;
                long smtpOutBandwidthPriority10 = 0;

                GetPriorityDeliveryInfo(10, out remoteDeliveryCountPriority10, out smtpOutBandwidthPriority10);
                currentStatsFrame.priority10_MessagesSent += remoteDeliveryCountPriority10;
                currentStatsFrame.priority10_SmtpOutBandwidth += smtpOutBandwidthPriority10;
            }
            catch { }



            // Inbound/Outbound spam stats - from the delivery server
            if (deliveryServer != null)
            {
                // These use the minute-only last fields, separate from the _SixSeconds ones, and
                // have no growth check. The delta is whatever the total moved by: for example,
                // low-spam totals of 40 and then 55 add 15. The last fields start at 0, so the
                // first minute after startup adds the whole total since start.
                long spamLowCount = deliveryServer.SpamLowMessageCount;
                long spamMedCount = deliveryServer.SpamMedMessageCount;
                long spamHighCount = deliveryServer.SpamHighMessageCount;
                long spamOutgoingCount = deliveryServer.OutgoingSpamCount;
                long virusCount = deliveryServer.VirusCount;
                int localDomainSpammerViolationCount = deliveryServer.InternalSpamViolationCount; 
                long remoteDeliveryCount = deliveryServer.RemoteDeliveryCount;

                int spamLowCount_Delta = (int)(spamLowCount - lastSpamLowCount);
                int spamMedCount_Delta = (int)(spamMedCount - lastSpamMediumCount);
                int spamHighCount_Delta = (int)(spamHighCount - lastSpamHighCount);
                int spamTotalCount_Delta = spamLowCount_Delta + spamMedCount_Delta + spamHighCount_Delta;

                currentStatsFrame.spamIn_Low += spamLowCount_Delta;
                currentStatsFrame.spamIn_Medium += spamMedCount_Delta;
                currentStatsFrame.spamIn_High += spamHighCount_Delta;
                currentStatsFrame.spamIn_Total += spamTotalCount_Delta;
                currentStatsFrame.spamOut_Blocked += (int)(spamOutgoingCount - lastSpamOutBlockCount);
                currentStatsFrame.virusCount += (int)(virusCount - lastVirusCount);
                currentStatsFrame.internalSpammerViolations += (localDomainSpammerViolationCount - lastInternalSpammerViolationCount);
                currentStatsFrame.messagesOutgoing += (int)(remoteDeliveryCount - lastRemoteDeliveriesCount);
                lastSpamLowCount = spamLowCount;
                lastSpamMediumCount = spamMedCount;
                lastSpamHighCount = spamHighCount;
                lastSpamOutBlockCount = spamOutgoingCount;
                lastVirusCount = virusCount;
                lastInternalSpammerViolationCount = localDomainSpammerViolationCount;
                lastRemoteDeliveriesCount = remoteDeliveryCount;
            }
        }

        /// <summary>
        /// Event handler for writing delivery statistics
        /// </summary>
        /// <param name="sender">Object that called event</param>
        /// <param name="eea">Elapsed event args</param>
        private static void WriteDeliveryStats(Object sender, ElapsedEventArgs eea)
        {
            try
            {
                // This runs on the 6 s timer's thread-pool thread, not on the stat collection
                // thread, and keeps its own last values. It therefore leaves the deltas in
                // UpdateSixSecondStats alone. With no delivery server, an empty stat is still
                // added.
                DeliveryStatData stat = new DeliveryStatData();
                if (deliveryServer != null)
                {
                    ulong tempdelivery = (ulong)deliveryServer.DeliveryCount;
                    // For example, delivery totals of 900 and then 912 give a deliveryCount of 12.
                    stat.deliveryCount = tempdelivery - lastNonVirusCount;
                    lastNonVirusCount = (ulong)deliveryServer.DeliveryCount;

                    ulong tempVirus = (ulong)deliveryServer.VirusCount;
                    stat.virusCount = tempVirus - lastVirusCount2;
                    lastVirusCount2 = (ulong)deliveryServer.VirusCount;
                }
                ssd.AddStat(stat);
            }
            catch { }
        }

        #region Timers
        /// <summary>
        /// Event for 15 minute time
        /// </summary>
        /// <param name="sender">Object raising event</param>
        /// <param name="e">Event arguments (not used)</param>
        private static void fifteenMinuteTimer_Elapsed(Object sender, ElapsedEventArgs e)
        {
            // hour changed
            if (DateTime.Now.Hour != hour)
            {
                // This handler runs on a thread-pool thread every 15 minutes and uses local time.
                // Hour and day changes are therefore seen up to 15 minutes late. The hour check
                // comes before the day check, so at midnight the hourly reports start before the
                // daily tasks run.
                hour = DateTime.Now.Hour;
                HourChanged();
            }

            if (DateTime.Now.Day != day)
            {
                day = DateTime.Now.Day;
                DayChanged();
            }

            // Check if beta license is past beta expiration
            if (mailman.settings.BetaVersion == true && mailman.settings.isBeta)
            {
                // Once both beta flags are set and the expiration has passed, the licence is
                // deactivated and logged on every tick while the flags stay set.
                DateTime betaExpirationTime = mailman.settings.BetaExpiration;
                if (DateTime.Now > betaExpirationTime)
                {
                    mailman.settings.Deactivate();
                    mailman.settings.Activation = mailman.settings.Activation;

                    if (mailman.activationLog != null)
                    {
                        // Do not localize this string
                        mailman.activationLog.Add("License deactivated due to beta expiration on " + betaExpirationTime.ToString(), global::ZallaLio.Config.Logging.LogLevels.Exception);
                    }
                }
            }

            // Send email reminders before user's session timeout
            try
            {
                mailman.ProcessEmailReminders();
            }
            catch { }

            // Clear connect hash on all AccessManagers between 15 minute intervals
            mailman.settings.AccessManagers_Imap.ClearHash();
            mailman.settings.AccessManagers_Ldap.ClearHash();
            mailman.settings.AccessManagers_Pop.ClearHash();
            mailman.settings.AccessManagers_Smtp.ClearHash();
            mailman.settings.AccessManagers_EmailHarvesting.ClearHash();
            
        
            // The ClearHash calls above have no try of their own. An exception there ends this
            // handler before the grey-list write and the add-on check, and leaves
            // fifteenMinuteTimerFirstPass unchanged. System.Timers.Timer swallows exceptions
            // thrown from Elapsed handlers, so the timer keeps running. The grey-list database is
            // not written on the first tick after startup, but every later tick writes it. A
            // failed grey-list write also skips the save of last login times.
            try
            {
                if (!fifteenMinuteTimerFirstPass)
                {
                    // Write grey-listing database
                    mailman.greyListManager.Write(DataManager.GreyListFilePath);
                }
                
                // Save last login times for users
                mailman.LastLoginTimes.Save();
            }
            catch { }

            // Make sure licensing file was not modified and all commtouch add-ons are not expired
            try
            {
                CheckForExpiredCommtouchAddons();
            }
            catch { }

            // fifteen minute timer is no longer on first pass
            fifteenMinuteTimerFirstPass = false;
        }

        /// <summary>
        /// Validate Commtouch Addon license; Check that all add-ons listed when the last activation happened are still licensed
        /// If one or more of the add-ons are no longer licensed setup the license once again
        /// </summary>
        private static void CheckForExpiredCommtouchAddons()
        {
            // Only a loss triggers a reload: a part that was licensed at the last setup and is no
            // longer licensed in settings. A part that becomes licensed later is not picked up
            // here.
            if ((!mailman.settings.CommtouchAntiVirusLicensed && CommtouchAvLicensedAtLastActivation)
                || (!mailman.settings.CommtouchAntiSpamLicensed && CommtouchAsLicensedAtLastActivation))
            {
                SetupCommtouchLicense();
            }
        }

        /// <summary>
        /// Gets the version RSS feed items
        /// </summary>
        public static RSSItem[] VersionRSSFeed
        {
            get
            {
                // The feed object is created once and reused. If creating it throws, the field
                // stays null and the next read tries again. Either kind of failure returns an
                // empty array.
                RSSItem[] items = new RSSItem[0];
                try
                {
                    if (versionRSSFeed == null)
                    {
                        string filename = DataManager.SMVersionsPath;
                        string url = MailServer.VersionUpdateURL;
                        versionRSSFeed = new RSS(filename, url);
                    }
                    items = versionRSSFeed.Items;
                }
                catch { }

                return items;
            }
        }

        /// <summary>
        /// Checks the latest version of ZallaLio and returns true if available
        /// </summary>
        /// <returns>Returns true if latest version is newer than the running version</returns>
        private static bool CheckForNewVersion(ref RSSItem latestItem, ref RSSItem latestItemMatchingThisVersion)
        {
            try
            {
                Version maxVersion = null;
                Version maxVersionWithMajor = null;
                Version myVersion = Assembly.GetExecutingAssembly().GetName(false).Version;
                int myMajor = myVersion.Major;
                RSSItem[] feedItems = VersionRSSFeed;
                for (int i = feedItems.Length - 1; i >= 0; i--)
                {
                    RSSItem item = feedItems[i];
                    // A title that is not a version string throws, and the whole check then
                    // returns false.
                    Version itemVersion = new Version(item.Title);

                    // disregard lower versions
                    if (itemVersion < myVersion)
                    {
                        continue;
                    }


                    if (maxVersion == null)
                    {
                        latestItem = item;
                        maxVersion = itemVersion;
                    }
                    else if (maxVersion < itemVersion)
                    {
                        latestItem = item;
                        maxVersion = itemVersion;
                    }

                    if (itemVersion.Major == myMajor)
                    {
                        if (maxVersionWithMajor == null)
                        {
                            latestItemMatchingThisVersion = item;
                            maxVersionWithMajor = itemVersion;
                        }
                        else if (maxVersionWithMajor < itemVersion)
                        {
                            latestItemMatchingThisVersion = item;
                            maxVersionWithMajor = itemVersion;
                        }
                    }
                }

                if (maxVersionWithMajor != null && maxVersionWithMajor > myVersion)
                {
                    return true;
                }

                return false;
            }
            catch { return false; }
        }

        /// <summary>
        /// Run the operations to be done once per day.  The server can only call this method immediately after a day change.
        /// </summary>
        private static void DayChanged()
        {
            try
            {
                // This runs once at startup and then whenever the fifteen-minute tick sees a new
                // local day. Each task has its own try so one failure does not stop the rest.
                RSSItem latestItem = null;
                RSSItem latestItemMatchingThisVersion = null;
                if (CheckForNewVersion(ref latestItem, ref latestItemMatchingThisVersion))
                {
                    string lastAlertedVersion = mailman.settings.EventSettings.lastAlertedVersion;
                    if (String.IsNullOrEmpty(lastAlertedVersion))
                    {
                        // An empty stored version counts as 1.0.0, so any newer version found is
                        // reported.
                        lastAlertedVersion = "1.0.0";
                    }
                    Version lastAlertedVersionObject = new Version(lastAlertedVersion);
                    Version newVersion = new Version(latestItemMatchingThisVersion.Title);
                    if (newVersion > lastAlertedVersionObject)
                    {
                        // The alerted version is saved as major.minor.build before the event
                        // fires, so a failed event does not undo the save.
                        mailman.settings.EventSettings.lastAlertedVersion = newVersion.ToString(3);
                        mailman.settings.Save();
                        List<EventArgument> arguments = new List<EventArgument>();
                        arguments.Add(new EventArgumentString("version", newVersion.ToString(3)));
                        arguments.Add(new EventArgumentString("description", latestItemMatchingThisVersion.Description));
                        arguments.Add(new EventArgumentString("link", latestItemMatchingThisVersion.Link));
                        mailman.eventManager.FireEvent((long)EventCode.ZallaLioUpdatesAvailable, arguments);

                    }

                }
            }
            catch { }

            // Send uptime event (once per day)
            try
            {
                TimeSpan ts;
                // lastStartTime is set when the class is first used. TotalDays is truncated, so
                // 2.9 days reports 2.
                ts = DateTime.Now.Subtract(lastStartTime);
                List<EventArgument> arguments = new List<EventArgument>();
                arguments.Add(new EventArgumentInt("uptimedays", (Int32)ts.TotalDays));
                arguments.Add(new EventArgumentString("servername", mailman.HostName));
                mailman.eventManager.FireEvent((long)EventCode.ServerUpTimeUpdated, arguments);
            }
            catch { }

            // Auto clean statistics if it hasn't happend yet this month
            try
            {
                // This runs when the last completion falls in a different month or year than now.
                // When auto-delete is on, server stat files are cleaned with a cutoff that many
                // months before now.
                if (mailman.settings.StatCleanerSettings.statCleanerLastCompletionDate.Month != DateTime.Now.Month || mailman.settings.StatCleanerSettings.statCleanerLastCompletionDate.Year != DateTime.Now.Year)
                {
                    mailman.RunStatCleaner();

                    if (mailman.settings.StatCleanerSettings.statCleanerAutoDeleteServerStats)
                    {
                        statManager.CleanStatFiles(DateTime.Now.AddMonths(-mailman.settings.StatCleanerSettings.statCleanerAutoDeleteServerStatsMonths));
                    }
                }
            }
            catch { }

            //clean the log files
            try
            {
                CleanLogFiles();
            }
            catch { }

            //zip up completed message files
            try
            {
                // The zipper is created on first use and kept. From then on WriteLogs flushes its
                // debug log.
                if (archiveZipper == null)
                {
                    archiveZipper = new ArchiveZipper(50 * 1024 * 1024);
                    string debugArchiveLogPath = Path.Combine(mailman.settings.PathSettings.logPath, "archive.log");
                    archiveZipper.debugLog = new Log(debugArchiveLogPath, -1000);
                }

                archiveZipper.Run();
            }
            catch { }

            //remove any "active" activesync mailboxes that are no longer in zallalio, see IM-13416
            try
            {
                CleanupActiveSyncMailboxList();
            }
            catch { }

            // Do other one time per day operations
            try
            {
                // Daily activation tasks run on a background thread, so this method does not wait
                // for them and they do not hold the process open.
                ThreadStart ts = new ThreadStart(Activation.DailyActivationTasks);
                Thread t = new Thread(ts);
                t.IsBackground = true;
                t.Start();
            }
            catch { }
        }

        /// <summary>
        /// removes any activesync mailboxes that are in the activesync "mailboxes" list, but don't exist in zallalio
        /// </summary>
        private static void CleanupActiveSyncMailboxList()
        {
            // A mailbox that GetUser cannot find is disabled. A lookup that throws skips only that
            // mailbox. The list is saved once, after the loop.
            List<string> list = mailman.settings.ActiveSyncUserManager.GetActiveSyncMailboxes();
            foreach (string mbx in list)
            {
                try
                {
                    User tmpUser;
                    if(!mailman.GetUser(mbx, out tmpUser))
                        mailman.settings.ActiveSyncUserManager.DisableUser(mbx);
                }
                catch { }
            }
            //save the changes to disk
            mailman.settings.ActiveSyncUserManager.Save();
        }


        /// <summary>
        /// Start a report to be sent
        /// </summary>
        /// <remarks>Once per hour sends any enabled reports that are scheduled to be sent within the previous hour</remarks>
        private static void HourChanged()
        {
            // This does nothing while reportSender is null, which is the case when the report
            // setup in the static constructor failed.
            if (reportSender != null)
            {
                reportSender.StartReportDelivery(reportManager);
            }
        }
        #endregion

        /// <summary>
        /// This takes in the collected stats and returns a grouped array of values based on the time we are converting to and the 
        /// way we are grouping the data.
        /// </summary>
        /// <param name="startDateUtc">Date that has been localized that we are starting to gather data for.</param>
        /// <param name="srcValuesUtc">Original values for the stats.</param>
        /// <param name="step">What were the original values store at.</param>
        /// <param name="timeZoneIndex">Time zone to get the start time and end time for.</param>
        /// <param name="averageResults">Whtether or not the results should be averaged.</param>
        /// <param name="dateListLocal">List to populate with updated data.</param>
        /// <returns>The grouped values.</returns>
        public static int[] GroupStatResultsByStep(DateTime startDateUtc, int[] srcValuesUtc, StatisticData2Step step, int timeZoneIndex, bool averageResults, List<DateTime> dateListLocal)
        {
            EvbeDex.Common.TimeZone.TimeZoneInfo validTimeZone = TimeZoneImporter.GetValidTimeZone(timeZoneIndex, true);

            //should always be stored as 15 minutes now
            if (step == StatisticData2Step.QuarterHour)
                return srcValuesUtc;
         
            // Quarter-hour input is returned unchanged above, and dateListLocal is left untouched
            // in that case.
            List<int> returnResults = new List<int>();
            long stepLongTotal = 0;
            int stepIteration = 0;
            DateTime currentDateUtc = startDateUtc;
            DateTime startDate = validTimeZone.ConvertFromUtc(currentDateUtc);

            //adjust the date with the time zone
            DateTime dateLocal = startDate;
            // Group boundaries are found by comparing end-of-step times in local time. A value
            // joins the current group while its local time maps to the same end as the group's
            // start.
            DateTime dateStep = GetEndOfCurrentStep(startDate, step);

            for (int i = 0; i < srcValuesUtc.Length; i++)
            {
                dateLocal = validTimeZone.ConvertFromUtc(currentDateUtc);
                DateTime newStepDate = GetEndOfCurrentStep(dateLocal, step);
                // When a new group starts, the finished one is emitted, labelled with the local
                // time of its first value. Example for Hour with averaging: values 4 and 6 in one
                // hour and 10 in the next give [5, 10] with two labels; without averaging they
                // give [10, 10]. stepIteration is at least 1 here, because the first value always
                // shares the starting step, so the division never uses zero.
                if (newStepDate != dateStep)
                {
                    //next group of data
                    int stepIntTotal = averageResults ? ((int)stepLongTotal) / stepIteration : (int)stepLongTotal;
                    returnResults.Add(stepIntTotal);
                    dateListLocal.Add(startDate);

                    //start over
                    stepIteration = 0;
                    stepLongTotal = 0;
                    startDate = dateLocal;
                    dateStep = newStepDate;
                }

                //update the current total
                stepLongTotal += srcValuesUtc[i];
                stepIteration++;
                currentDateUtc = currentDateUtc.AddMinutes(10);
            }

            //make sure any remaining data gets added
            if (stepIteration > 0)
            {
                // This emits the last, possibly partial, group. Empty input returns an empty array
                // and adds no dates.
                returnResults.Add(averageResults ? ((int)stepLongTotal) / stepIteration : (int)stepLongTotal);
                dateListLocal.Add(startDate);
            }

            return returnResults.ToArray();
        }

        /// <summary>
        /// Figures out the end point for the current grouping time interval.
        /// </summary>
        /// <param name="includedDate">The date we are including in the desired steps.</param>
        /// <param name="step">The step we are grouping the data by.</param>
        /// <returns>The end point for the current step and time interval.</returns>
        private static DateTime GetEndOfCurrentStep(DateTime includedDate, StatisticData2Step step)
        {
            // The results are only compared with each other, so each case needs one fixed value
            // per period. Month: the first of the next month minus one second, so any day in April
            // gives April 30 at 23:59:59. Quarter: the month is advanced to March, June, September
            // or December and the end of that month is taken, so any day in May gives June 30 at
            // 23:59:59. Week: the period ends on the Saturday on or after the date. Any other step
            // falls back to the end of the day.
            switch (step)
            {
                case StatisticData2Step.Hourly:
                    return new DateTime(includedDate.Year, includedDate.Month, includedDate.Day, includedDate.Hour, 59, 59);
                case StatisticData2Step.Daily:
                    return new DateTime(includedDate.Year, includedDate.Month, includedDate.Day, 23, 59, 59);
                case StatisticData2Step.Weekly:
                    //go until this saturday
                    DateTime saturday = includedDate;
                    while (saturday.DayOfWeek != DayOfWeek.Saturday)
                    {
                        saturday = saturday.AddDays(1);
                    }
                    //we need one second before midnight, but daylight saving time can mess this up, so we need to be at least on the saturday for the hours already
                    return new DateTime(saturday.Year, saturday.Month, saturday.Day, 23, 59, 5);
                case StatisticData2Step.Monthly:
                    DateTime firstDayOfTheMonth = new DateTime(includedDate.Year, includedDate.Month, 1, 0, 0, 0);
                    firstDayOfTheMonth = firstDayOfTheMonth.AddMonths(1);
                    firstDayOfTheMonth = firstDayOfTheMonth.AddSeconds(-1); //put us back one second from the end the last day of the month;
                    return firstDayOfTheMonth;
                case StatisticData2Step.Quarterly:
                    DateTime currentMonth = new DateTime(includedDate.Year, includedDate.Month, 1, 0, 0, 0);
                    while (currentMonth.Month % 3 != 0)
                    {
                        currentMonth = currentMonth.AddMonths(1);
                    }
                    currentMonth = currentMonth.AddMonths(1);
                    currentMonth = currentMonth.AddSeconds(-1);
                    return currentMonth;
            }
            return new DateTime(includedDate.Year, includedDate.Month, includedDate.Day, 23, 59, 59);
        }

        /// <summary>
        /// Converts time the UTC to the client time zone
        /// </summary>
        /// <param name="utcDate">UTC Date</param>
        /// <param name="timeZoneIndex">Time zone index</param>
        /// <returns>The converted date and time</returns>
        private static DateTime ConvertFromUtc(DateTime utcDate, int timeZoneIndex)
        {
            // The time zone is resolved on every call, using the same lookup as
            // GroupStatResultsByStep.
            EvbeDex.Common.TimeZone.TimeZoneInfo validTimeZone = TimeZoneImporter.GetValidTimeZone(timeZoneIndex, true);
            return validTimeZone.ConvertFromUtc(utcDate);
        }
        #endregion
    }
}
