/*
 * Mailman is the single process-wide object, created on the first Get. It loads the domains and
 * domain aliases named in the domain list file into in-memory lists and dictionaries. It then
 * answers address questions for the rest of the server: whether an address is a user, alias, list,
 * command, bounce or postmaster address, which domain a name or IP maps to, and whether relay or
 * login is allowed. The constructor fixes the load order: settings and logs, domain defaults,
 * domains, event hooks (which read each loaded domain's hook file), aliases, caches, and finally a
 * background stats thread. Mailbox managers are created on demand and kept in a shared Hashtable
 * that is pruned from time to time. The background loop writes pending domain statistics, retrains
 * the Bayesian filter and runs the mailbox cleaner until KillThreads clears isRunning.
 */
namespace EvbeDex.ZallaLio.MailStore
{
    using global::ZallaLio.Config;
    using global::ZallaLio.Config.Calendaring;
    using global::ZallaLio.Config.Logging;
    using global::ZallaLio.Config.MailingLists;
    using global::ZallaLio.Config.SMTP;
    using global::ZallaLio.Config.Sharing;
    using EvbeDex.Common;
    using EvbeDex.Common.TimeZone;
    using EvbeDex.DNS;
    using EvbeDex.Events;
    using EvbeDex.LicensingEx;
    using EvbeDex.ZallaLio.Mime;
    using EvbeDex.ZallaLio.MailStore.Bayesian_Filtering;
    using EvbeDex.ZallaLio.MailStore.Calendaring;
    using EvbeDex.ZallaLio.MailStore.MailingLists;
    using EvbeDex.ZallaLio.MailStore.MessageRetrieval;
    using EvbeDex.ZallaLio.MailStore.Stats;
    using EvbeDex.ZallaLio.Utilities;
    using EvbeDex.ZallaLio.WebServices;
    using EvbeDex.Standards.Calendaring;
    using Event = EvbeDex.Standards.Calendaring.Event;
    using EvbeDex.Compression.Zip32;
    using EvbeDex.Compression.Zip64;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Net;
    using System.Net.Mail;
    using System.Net.Sockets;
    using System.Runtime.CompilerServices;
    using System.Security.Permissions;
    using System.Threading;
    using System.Web;
    using System.Xml.Serialization;
    using Bayesian_Filtering;

    /// <summary>
    /// Reached only through the static Get. The private constructor does all loading, so if it
    /// throws, Get returns null and retries on the next call.
    /// </summary>
    public class Mailman
    {
        #region Fields
        /// <summary>
        /// Loaded domains in load order. DomainsArr hands out copies of this list for hook loading,
        /// reminders, stats cleaning and IP lookup.
        /// </summary>
        private List<Domain> domainsArr = new List<Domain>();
        private object domainsArrLockObj = new object();
        /// <summary>
        /// The same domains keyed by Domain.GetHashKey of their name. GetDomain reads only this
        /// dictionary and the aliases, so a domain missing here is unknown to lookups.
        /// </summary>
        private Dictionary<string, Domain> domainsDict = new Dictionary<string,Domain>();
        private object domainsDictLockObj = new object();
        /// <summary>
        /// Maps an alias key to the DomainAlias that names its target domain. GetDomain falls back
        /// to it through GetDomainNameFromAlias.
        /// </summary>
        private Dictionary<string, DomainAlias> domainAliasDict = new Dictionary<string,DomainAlias>();
        private object domainAliasDictLockObj = new object();
        /// <summary>
        /// Ordered list of the same aliases, used for enumeration. Every add and delete path
        /// updates both this list and domainAliasDict.
        /// </summary>
        private List<DomainAlias> domainAliasList = new List<DomainAlias>();
        private object domainAliasListLockObj = new object();
        /// <summary>
        /// Used as a set: each key is a trimmed, lower-cased domain name that received a stat
        /// through AddDomainStat. WriteDomainStats writes the domain behind each key.
        /// </summary>
        private Dictionary<string, bool> domainStatsDict = new Dictionary<string, bool>();
        private object domainStatsLockObj = new object();

        /// <summary>
        /// In-memory copy of the persisted domain list. Edits go through its Add and Remove methods
        /// and are written out with DataManager.Save.
        /// </summary>
        private DomainList domainListFile;
        /// <summary>
        /// Cache of MailboxManager objects keyed by MailboxManager.GetHashKey. Every access locks
        /// its SyncRoot.
        /// </summary>
        private Hashtable mailboxManagerHash = new Hashtable();
        /// <summary>
        /// Set of lower-cased "command@domain" addresses for mailing list commands. Key and value
        /// are the same string.
        /// </summary>
        private Hashtable listCommandAddressHash = new Hashtable();
        /// <summary>
        /// Current batch of 1000 pre-built spool file names handed out by GetUniqueSpoolFileName.
        /// </summary>
        private string[] uniqueSpoolFileNames = new string[1000];
        /// <summary>
        /// Starts at int.MaxValue so that the first GetUniqueSpoolFileName call finds the batch
        /// used up and builds it.
        /// </summary>
        private int uniqueSpoolFileNameIndex = int.MaxValue;
        /// <summary>
        /// Numeric prefix of the current name batch. It is raised by one before each new batch, so
        /// batches in one run never share a prefix.
        /// </summary>
        private long lastUniqueSpoolFileNameTickCount = Environment.TickCount;
        private object uniqueFileNameLockObj = new object();
        /// <summary>
        /// TickCount of the last CleanCache run. GetMailboxManager compares it with the current
        /// TickCount to force a clean after ten minutes.
        /// </summary>
        private long lastCacheCleaning = Environment.TickCount;

        //Load Logs

        public Log loadLog;
        public Log activationLog;
        public Log eventLog;
        public Log syncMLLog;
        public Log activeSyncLog;
        public Log mailboxImportLog;

        //General mail management
        public GlobalSettings settings;
        public MailboxCleaner mailboxCleaner = new MailboxCleaner();
        /// <summary>
        /// Countdown of GetMailboxManager calls until the next CleanCache. It starts at 10 and is
        /// reset to 1000 after each clean.
        /// </summary>
        private int cacheCounter = 10;

        /// <summary>
        /// Running total of users across loaded domains. Domain load, unload and delete and user
        /// add, attach and delete all adjust it, and it is checked against the licence's user
        /// limit.
        /// </summary>
        private int userCount;
        private object domainLock = new object();

        public EvbeDex.Events.EventManager eventManager;
        private NewMessageDelegate newMessageHandlers;
        private Thread emailRemindersThread;
        private Thread statWriterThread;

        public LastLoginTime LastLoginTimes = new LastLoginTime();
        public MailboxImportStatusManager MailboxImportManager = new MailboxImportStatusManager();
        public MobileSyncManager MobileSyncManager = new MobileSyncManager();

        public PerformanceCounter pcCurrentCPU = null;
        public bool TriedToSetPcCurrentCPU = false;

        #region General Bayesian Stats

        /// <summary>
        /// Bayesian update state. bfu_updateCompletionEvent resets these counts to -1 and these
        /// flags to false once a new statistics file is installed.
        /// </summary>
        public bool bayesianUpdate_SpamType1Full = false;
        public bool bayesianUpdate_SpamType2Full = false;
        public bool bayesianUpdate_HamType1Full = false;
        public bool bayesianUpdate_HamType2Full = false;
        public bool bayesianUpdate_HamType3Full = false;

        public int bayesianUpdate_SpamType2Hour = -1;
        public int bayesianUpdate_HamType3Hour = -1;

        public int bayesianUpdate_SpamType1Count = -1;
        public int bayesianUpdate_SpamType2Count = -1;
        public int bayesianUpdate_HamType1Count = -1;
        public int bayesianUpdate_HamType2Count = -1;
        public int bayesianUpdate_HamType3Count = -1;

        public int bayesianUpdate_SpamType2ProcessCount = 0;

        #endregion

        // Retrieval
        public MessageRetrieval.UserCache popRetrievalUserCache;
        public MessageRetrieval.UserCache imapRetrievalUserCache;
        public MessageRetrieval.UserCache exchangeRetrievalUserCache;
        public MessageRetrieval.UserCache gmailRetrievalUserCache;

        // LDAP
        private global::ZallaLio.Config.LdapConfig ldapConfig = null;

        //Greylisting
        public GreyListManager greyListManager = new GreyListManager();

        //Spam
        private global::EvbeDex.ZallaLio.MailStore.Bayesian_Filtering.BayesianFilter bayesianFilter = null;
        private Thread bayesianFilterThread;

        //Stats
        private FavoriteReportCollection _favoriteReports = null;
        private CustomReportCollection _customReports = null;
        private EmailReportCollection _emailReports = null;
        private object reportsLockObj = new object();

        //Spam
        private PriorityOverrideCollection _priorityOverrides = null;
        private object _priorityOverrideLockObj = new object();
        
        //Calendars
        private CalendarLookup _calendarLookup = null;
        private object _calendarLookupLockObj = new object();

        //Intrusion Detection
        private long[] _intrusionDetectionBlockCounts = new long[0];
        private object _greylistBypassManagerLockObj = new object();
        private GreyListBypassManager _greylistBypassManager = null;
        #endregion
        #region Events

        /// <summary>
        /// Reminder emails are raised through this event. The Synchronized accessors lock the
        /// instance while a handler is added or removed.
        /// </summary>
        public event NewMessageDelegate newMessageEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { newMessageHandlers += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { newMessageHandlers -= value; }
        }
        #endregion

        // A static initializer for the class
        #region Constructor and Initialization

        public static System.DateTime lastStartTime = System.DateTime.Now;
        /// <summary>
        /// The single instance; only Get assigns it.
        /// </summary>
        private static Mailman mailman = null;
        /// <summary>
        /// Resolved once, when the type is first used, and shared by every instance.
        /// </summary>
        public static string hostName = Dns.GetHostName();
        private static object logLockObj = new object();
        /// <summary>
        /// Serializes creation of the instance in Get.
        /// </summary>
        public static object loadMailboxLockObj = new object();

        /// <summary>
        /// Hour of the last Bayesian update check. StatsHandler calls UpdateBayesianFiltering
        /// whenever the current hour differs from it.
        /// </summary>
        private int lastBayesianUpdateHour = System.DateTime.Now.Hour;

        /// <summary>
        /// Loads everything in a fixed order. Domains must be loaded before the event manager
        /// because LoadHooks reads each loaded domain's hook file. Most later steps have their own
        /// try/catch and log to load.log, so one failing step does not stop the rest.
        /// </summary>
        private Mailman()
        {
            DomainAlias domainAlias = null;
            this.domainListFile = DataManager.GetDomainList();
            this.settings = new GlobalSettings();
            // The load and activation logs are created with a fixed level value instead of a
            // configured one.
            this.loadLog = new Log(Path.Combine(this.settings.PathSettings.logPath, "load.log"), -1000);
            this.activationLog = new Log(Path.Combine(this.settings.PathSettings.logPath, "activation.log"), -1000);
            this.eventLog = new Log(Path.Combine(this.settings.PathSettings.logPath, "event.log"), this.settings.LogSettings.eventsLogLevel);
            this.syncMLLog = new Log(Path.Combine(this.settings.PathSettings.logPath, "syncML.log"), this.settings.LogSettings.syncMLLogLevel);
            this.activeSyncLog = new Log(Path.Combine(this.settings.PathSettings.logPath, "activeSync.log"), this.settings.LogSettings.activeSyncLogLevel);
            this.mailboxImportLog = new Log(Path.Combine(this.settings.PathSettings.logPath, "mailboxImport.log"), this.settings.LogSettings.mailboxImportLogLevel);



            settings.activationLog = this.activationLog;
            // Copies the server-wide domain defaults into the static
            // DomainSettings.defaultSettings before any domain is loaded.
            this.CopyDomainDefaults(ref DomainSettings.defaultSettings);

            // Sets the static message cache timeout shared by Mailbox instances.
            Mailbox.MessageCacheTimeout = settings.SysAdminSettings.messageCacheTimeout;






            // Each listed domain goes through LoadDomain, which logs and skips a domain that
            // fails. One bad domain therefore does not stop the others from loading.
            foreach (DomainListDomainItem domainItem in this.domainListFile.DomainsList)
            {
                this.LoadDomain(domainItem);
            }


            try
            {
                // The event manager receives callbacks for logging, saving and loading hooks. Its
                // LoadHooks call comes back into this class's LoadHooks, which needs eventManager
                // assigned and the domains already loaded.
                eventManager = new EvbeDex.Events.EventManager(EventLogger, SaveHooks, LoadHooks);

                eventManager.LoadHooks();

                RegisterActions();
                RegisterEvents();
                // Default hooks are registered after the saved hooks are loaded, using the
                // manager's DefaultsLoaded value.
                EventRegistration.RegisterDefaultEventHooks(eventManager.DefaultsLoaded, this);
            }
            catch (Exception exc)
            {
                if (this.loadLog != null)
                    this.loadLog.Add(string.Format("Failed to load events: {0}", exc.ToString()), LogLevels.Exception);
            }

            // Aliases load after domains. A duplicate alias name makes Dictionary.Add throw, which
            // is logged. Because the list add comes second, that alias is then in neither
            // collection.
            foreach (DomainListAliasItem aliasItem in this.domainListFile.DomainAliasList)
            {
                try
                {
                    domainAlias = new DomainAlias(aliasItem.name, aliasItem.domainName);
                    lock (domainAliasDictLockObj)
                        this.domainAliasDict.Add(domainAlias.name.ToUpperInvariant(), domainAlias);
                    lock (domainAliasListLockObj)
                        this.domainAliasList.Add(domainAlias);
                }
                catch (Exception exc)
                {
                    if (this.loadLog != null)
                        this.loadLog.Add(string.Format("Failed to load domain {0}: {1}", aliasItem.domainName, exc.ToString()), LogLevels.Exception);
                }
            }


            try
            {
                // Creates the spool directory if it is missing; a failure here is ignored.
                if (!Directory.Exists(this.settings.PathSettings.spoolPath))
                    Directory.CreateDirectory(this.settings.PathSettings.spoolPath);
            }
            catch { }

            TimeSpan timeSpan = System.TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now);

            // Starts the stats loop on a background thread, so it does not keep the process alive.
            // It runs until KillThreads clears isRunning.
            statWriterThread = new Thread(new ThreadStart(StatsHandler));
            statWriterThread.IsBackground = true;
            statWriterThread.Name = "StatsHandler.StatWriterThread";
            statWriterThread.Start();


            try
            {
                // When the Bayesian statistics file is missing, it is restored from the first file
                // found: copy 1, then copy 2, then the default. bfu_updateCompletionEvent rotates
                // the files so that copy 1 is the most recent earlier version.
                if (!File.Exists(DataManager.BayesianStatFilePath))
                    if (File.Exists(DataManager.BayesianStatFilePathCopy1))
                        File.Copy(DataManager.BayesianStatFilePathCopy1, DataManager.BayesianStatFilePath);
                    else if (File.Exists(DataManager.BayesianStatFilePathCopy2))
                        File.Copy(DataManager.BayesianStatFilePathCopy2, DataManager.BayesianStatFilePath);
                    else if (File.Exists(DataManager.BayesianStatFilePathDefault))
                        File.Copy(DataManager.BayesianStatFilePathDefault, DataManager.BayesianStatFilePath);
            }
            catch { }

            try
            {
                // Each retrieval cache is read from disk. Any read failure starts that cache empty
                // instead of failing startup.
                popRetrievalUserCache = DataManager.GetPopRetrievalUserCache();
            }
            catch
            {
                popRetrievalUserCache = new MessageRetrieval.UserCache();
            }

            try
            {
                imapRetrievalUserCache = DataManager.GetImapRetrievalUserCache();
            }
            catch
            {
                imapRetrievalUserCache = new MessageRetrieval.UserCache();
            }

            try
            {
                exchangeRetrievalUserCache = DataManager.GetExchangeRetrievalUserCache();
            }
            catch
            {
                exchangeRetrievalUserCache = new MessageRetrieval.UserCache();
            }

            try
            {
                gmailRetrievalUserCache = DataManager.GetGmailRetrievalUserCache();
            }
            catch
            {
                gmailRetrievalUserCache = new MessageRetrieval.UserCache();
            }

            try
            {
                // Greylisting timings are static on GreyListManager and are set from settings
                // before the records are loaded.
                GreyListManager.blockPeriodInMinutes = settings.greyList.BlockPeriodInMinutes;
                GreyListManager.passedMessageExpirationInMinutes = settings.greyList.PassedMessageExpirationInMinutes;
                GreyListManager.recordExpirationInDays = settings.greyList.RecordExpirationInDays;
                string greyListFilePath = DataManager.GreyListFilePath;
                greyListManager.Load(greyListFilePath);
            }
            catch (Exception exc)
            {
                if (this.loadLog != null)
                    this.loadLog.Add(string.Format("Failed to load greylisting: {0}", exc.ToString()), LogLevels.Exception);
            }

            try
            {
                LastLoginTimes.Load(this);
            }
            catch (Exception exc)
            {
                if (this.loadLog != null)
                    this.loadLog.Add(string.Format("Failed to load last login times: {0}", exc.ToString()), LogLevels.Exception);
            }

            try
            {
                // Loads the three report collections together. If this throws they stay null, and
                // the report properties return null.
                ReportManager.LoadReports(DataManager.ReportsFilePath, out _favoriteReports, out _customReports, out _emailReports);
            }
            catch (Exception exc)
            {
                if (this.loadLog != null)
                    this.loadLog.Add(string.Format("Failed to load reports: {0}", exc.ToString()), LogLevels.Exception);
            }

            try
            {
                // Sizes the counters from the number of IntrusionDetectionType names before
                // subscribing to new-block notifications, so the handler does not start against
                // the empty array.
                int typeCount = Enum.GetNames(typeof(IntrusionDetectionType)).Length;
                _intrusionDetectionBlockCounts = new long[typeCount];
                for (int i = 0; i < _intrusionDetectionBlockCounts.Length; i++)
                    _intrusionDetectionBlockCounts[i] = 0;
                settings.newBlockEvent += new IntrusionDetectionNewBlockDelegate(NewIntrusionBlockHandler);
            }
            catch { }
        }




        #endregion

        #region Initialization

        private void RegisterActions()
        {
            EventRegistration.RegisterActions(this.eventManager);
        }

        private void RegisterEvents()
        {
            EventRegistration.RegisterEvents(this.eventManager);
        }

        #region Event Hook Saving/Loading
        /// <summary>
        /// Persists event hooks. When groupID resolves to a loaded domain they go to that domain's
        /// directory; otherwise they go to the mail root together with defaultsLoaded. Both
        /// branches serialize to eventHooks_temp.xml and hand it, with eventHooks_bak.xml and
        /// eventHooks.xml, to DataManager.CommitTempFile.
        /// </summary>
        private void SaveHooks(List<EventHook> Hooks, string groupID, int defaultsLoaded)
        {
            Domain doma;
            string domaMainSettingsFilePath;

            if (!String.IsNullOrEmpty(groupID) && this.GetDomain(groupID, out doma))
            {
                domaMainSettingsFilePath = Path.Combine(doma.directory, "eventHooks.xml");
                string domaTempSettingsFilePath = Path.Combine(doma.directory, "eventHooks_temp.xml");
                string domaBakSettingsFilePath = Path.Combine(doma.directory, "eventHooks_bak.xml");
                EvbeDex.Events.XmlSerializer.SerializeHooksToDisk(Hooks, domaTempSettingsFilePath);
                DataManager.CommitTempFile(domaTempSettingsFilePath, domaBakSettingsFilePath, domaMainSettingsFilePath);
            }else
            {
                // Here mainSettingsFilePath holds eventHooks_temp.xml and tempSettingsFilePath
                // holds eventHooks.xml. The commit call below therefore moves the temp file into
                // eventHooks.xml, the same as the domain branch.
                string tempSettingsFilePath = Path.Combine(DataManager.mailRootPath, "eventHooks.xml");
                string mainSettingsFilePath = Path.Combine(DataManager.mailRootPath, "eventHooks_temp.xml");
                string bakSettingsFilePath = Path.Combine(DataManager.mailRootPath, "eventHooks_bak.xml");
                EvbeDex.Events.XmlSerializer.SerializeHooksToDisk(Hooks, mainSettingsFilePath, defaultsLoaded);
                DataManager.CommitTempFile(mainSettingsFilePath, bakSettingsFilePath, tempSettingsFilePath);
            }
        }

        /// <summary>
        /// Builds the hook set from the root eventHooks.xml, then adds each loaded domain's
        /// eventHooks.xml, passing that domain's restrictedEvents list. Only domains already in
        /// domainsArr contribute, which is why the constructor loads domains first.
        /// </summary>
        private EvbeDex.Events.EventManagerHooks LoadHooks()
        {
            EvbeDex.Events.EventManagerHooks Hooks = new EvbeDex.Events.EventManagerHooks(this.eventManager);
            string systemSettingsFilePath = Path.Combine(DataManager.mailRootPath, "eventHooks.xml");
            List<int> defaultsLoaded = new List<int>();
            EvbeDex.Events.XmlSerializer.DeserializeHooksFromDisk(systemSettingsFilePath, defaultsLoaded, ref Hooks);
            foreach (Domain dom in this.DomainsArr)
            {
                string domSettingsFilePath = Path.Combine(dom.directory, "eventHooks.xml");
                EvbeDex.Events.XmlSerializer.DeserializeHooksFromDisk(domSettingsFilePath, dom.settings.restrictedEvents, ref Hooks);
            }
            return Hooks;
        }
        #endregion
        #endregion

        public string HostName
        {
            get
            {
                return Mailman.hostName;
            }
        }

        #region Properties
        public int UserCount
        {
            get
            {
                return this.userCount;
            }
        }

        /// <summary>
        /// Returns a new list with the current domains. Callers iterate a snapshot, and changes to
        /// it do not touch domainsArr.
        /// </summary>
        public List<Domain> DomainsArr
        {
            get
            {
                List<Domain> domains = new List<Domain>();
                domains.AddRange(this.domainsArr);
                return domains;
            }
        }

        /// <summary>
        /// Loaded from the mail root on first access and kept afterwards.
        /// </summary>
        public global::ZallaLio.Config.LdapConfig LDAP_Config
        {
            get
            {
                if (ldapConfig == null)
                    ldapConfig = global::ZallaLio.Config.LdapConfig.GetInstance(DataManager.mailRootPath);
                return ldapConfig;
            }
        }

        public bool IsActivated
        {
            get
            {
                // Needs both the activation flag and the current domain and user counts to fit the
                // licence limits.
                return mailman.settings.ServerSettings.isActivated && WithinLimits(mailman.domainsArr.Count, userCount);
            }
        }

        /// <summary>
        /// Whether the licence's limits (maxDomains, maxUsers; -1 is unlimited) allow this many domains and users.
        /// </summary>
        public bool WithinLimits(int domains, int users)
        {
            bool domainsWithinLimit = false;
            bool usersWithinLimit = false;

            // Each limit passes when it is -1 or at least the given count. For example, maxDomains
            // 5 allows 5 domains and rejects 6, while maxUsers -1 allows any number of users.
            if (mailman.settings.ServerSettings.maxDomains == -1 || mailman.settings.ServerSettings.maxDomains >= domains)
                domainsWithinLimit = true;

            if (mailman.settings.ServerSettings.maxUsers == -1 || mailman.settings.ServerSettings.maxUsers >= users)
                usersWithinLimit = true;

            return domainsWithinLimit && usersWithinLimit;
        }

        public bool IsEnterprise
        {
            get
            {
                // Trial counts as Enterprise here, which also turns on the performance counters in
                // NewIntrusionBlockHandler.
                return settings.ServerSettings.functionality == EditionType.Enterprise || settings.ServerSettings.functionality == EditionType.Trial;
            }
        }

        public global::EvbeDex.ZallaLio.MailStore.Bayesian_Filtering.BayesianFilter BayesianFilter
        {
            get
            {
                // Created from bayes.dat in the mail root and loaded on first access. Failures are
                // swallowed, and while the field is null each access tries again.
                if (bayesianFilter == null)
                {
                    try
                    {
                        string bayesFilePath = Path.Combine(DataManager.mailRootPath, "bayes.dat");
                        bayesianFilter = new global::EvbeDex.ZallaLio.MailStore.Bayesian_Filtering.BayesianFilter(bayesFilePath);
                        bayesianFilter.Load();
                    }
                    catch { }
                }
                return bayesianFilter;
            }
        }

        public FavoriteReportCollection FavoriteReports
        {
            get { return _favoriteReports; }
        }

        public CustomReportCollection CustomReports
        {
            get { return _customReports; }
        }

        public EmailReportCollection EmailReports
        {
            get { return _emailReports; }
        }
        #endregion

        #region Intrusion Detection
        /// <summary>
        /// Logging callback for the event manager. The int level is cast straight to LogLevels, and
        /// nothing is written when the event log is null.
        /// </summary>
        public void EventLogger(string operationLog, int logLevel)
        {
            if(this.eventLog != null)
                this.eventLog.Add(operationLog, (global::ZallaLio.Config.Logging.LogLevels)logLevel);
        }

        public long GetIntrusionDetectionBlockCount(IntrusionDetectionType type)
        {
            int index = (int)type;
            // Out-of-range types return 0 instead of throwing, which covers the empty array before
            // the constructor sizes it.
            if (index >= _intrusionDetectionBlockCounts.Length)
                return 0;
            return _intrusionDetectionBlockCounts[index];
        }

        public GreyListBypassManager GreylistBypassManager
        {
            get
            {
                // Loaded lazily from the greylist bypass XML file.
                if (_greylistBypassManager == null)
                    LoadGreylistBypassManager();
                return _greylistBypassManager;
            }
        }

        private void LoadGreylistBypassManager()
        {
            lock (_greylistBypassManagerLockObj)
            {
                // Rechecks inside the lock so that two first callers load the manager only once.
                if (_greylistBypassManager != null)
                    return;

                _greylistBypassManager = GreyListBypassManager.FromXml(DataManager.GreyListBypassFilePath);
            }
        }

        /// <summary>
        /// Counts the block with Interlocked.Increment so concurrent detections are not lost. On
        /// Enterprise or Trial editions it also bumps the performance counter for three of the
        /// types; other types are only counted.
        /// </summary>
        private void NewIntrusionBlockHandler(string ip, IntrusionDetectionType type)
        {
            int index = (int)type;
            if (index < _intrusionDetectionBlockCounts.Length)
                Interlocked.Increment(ref _intrusionDetectionBlockCounts[index]);

            if (mailman.IsEnterprise)
            {
                switch(type)
                {
                    case IntrusionDetectionType.DenialOfService:
                        PerfCounterHelper.IncrementCounter("DOS Violations");
                        break;

                    case IntrusionDetectionType.EmailHarvesting:
                        PerfCounterHelper.IncrementCounter("Email Harvesting Violations");
                        break;

                    case IntrusionDetectionType.InternalSpammer:
                        PerfCounterHelper.IncrementCounter("Internal Spammer Violations");
                        break;
                }
            }
        }
        #endregion

        #region Mailbox Manager Caching and Saving
        /// <summary>
        /// Frees memory in every cached mailbox manager, then evicts managers that are not being
        /// accessed and whose CreationDate is older than mailboxCacheTimeout minutes. With a
        /// 30-minute timeout, an idle manager created 31 minutes ago is removed. Evictions are
        /// collected first because the Hashtable cannot change while its Values are being
        /// enumerated.
        /// </summary>
        private void CleanCache()
        {
            ArrayList deletes;

            lock (mailboxManagerHash.SyncRoot)
            {
                deletes = new ArrayList();
                foreach (MailboxManager mb in mailboxManagerHash.Values)
                {
                    mb.FreeMemory();

                    if (!mb.IsAccessed && mb.CreationDate + new TimeSpan(0, this.settings.SysAdminSettings.mailboxCacheTimeout, 0) < DateTime.Now)
                    {
                        deletes.Add(mb);
                    }
                }
                foreach (MailboxManager mb in deletes)
                {
                    mailboxManagerHash.Remove(mb.GetHashKey());
                }
            }
        }
        /// <summary>
        /// Frees memory in every cached mailbox manager but keeps them all cached.
        /// </summary>
        public void ManualFreeMemory()
        {
            ArrayList mblist;
            lock (mailboxManagerHash.SyncRoot)
            {
                mblist = new ArrayList(mailboxManagerHash.Values);
                foreach (MailboxManager mb in mblist)
                {
                    mb.FreeMemory();
                }
            }
        }
        /// <summary>
        /// Empties the whole mailbox manager cache, accessed or not, then forces garbage
        /// collection. The values are copied into a list first so entries can be removed during the
        /// loop.
        /// </summary>
        public void ManualCleanCache()
        {
            ArrayList mblist;
            lock (mailboxManagerHash.SyncRoot)
            {
                mblist = new ArrayList(mailboxManagerHash.Values);
                foreach (MailboxManager mb in mblist)
                {
                    mb.FreeMemory();
                    mailboxManagerHash.Remove(mb.GetHashKey());
                }
            }

            this.ForceGarbageCollection();
        }
        #endregion

        #region Utility
        /// <summary>
        /// Hands out names from a batch of 1000 under a lock. When the batch is used up, the prefix
        /// is raised by one and the names are rebuilt as the prefix followed by a three-digit
        /// index. With prefix 7200001 the batch runs from 7200001000 to 7200001999. Names differ
        /// within a run because each batch has a larger prefix and the last three digits are always
        /// the index.
        /// </summary>
        public string GetUniqueSpoolFileName()
        {
            string uniqueStr = "";
            int i;

            lock (uniqueFileNameLockObj)
            {
                if (uniqueSpoolFileNameIndex >= uniqueSpoolFileNames.Length)
                {
                    lastUniqueSpoolFileNameTickCount++;
                    for (i = 0; i < uniqueSpoolFileNames.Length; i++)
                        uniqueSpoolFileNames[i] = String.Format("{0}{1:d3}", lastUniqueSpoolFileNameTickCount, i);
                    uniqueSpoolFileNameIndex = 0;
                }

                uniqueStr = uniqueSpoolFileNames[uniqueSpoolFileNameIndex++];
            }

            return uniqueStr;
        }

        public void UpdateListCommandAddressHash(string domainName, string commandName, string oldCommandName)
        {
            string key;
            string item;

            if (commandName.Trim().Length == 0)
                return;

            key = String.Format("{0}@{1}", oldCommandName, domainName).ToLowerInvariant();
            item = String.Format("{0}@{1}", commandName, domainName).ToLowerInvariant();

            if (key == item)
                return;

            lock (listCommandAddressHash.SyncRoot)
            {
                if (listCommandAddressHash.Contains(key))
                    listCommandAddressHash.Remove(key);

                if (!listCommandAddressHash.Contains(item))
                    listCommandAddressHash.Add(item, item);
            }
        }

        /// <summary>
        /// Removes the lower-cased command address if it is present.
        /// </summary>
        public void RemoveListCommandAddress(string domainName, string commandName)
        {
            string item;

            item = String.Format("{0}@{1}", commandName, domainName).ToLowerInvariant();

            lock (listCommandAddressHash.SyncRoot)
            {
                if (listCommandAddressHash.Contains(item))
                    listCommandAddressHash.Remove(item);
            }
        }

        /// <summary>
        /// Expects a bare address. It is lower-cased but not trimmed or stripped of angle brackets.
        /// </summary>
        public bool IsCommandAddress(string emailAddress)
        {
            return listCommandAddressHash.Contains(emailAddress.ToLowerInvariant());
        }

        /// <summary>
        /// Local when the part after the last '@' resolves through GetDomain, which includes the
        /// "mail." prefix and domain aliases, or when the address is a local postmaster address.
        /// </summary>
        public bool IsLocalAddress(string email)
        {
            string domainName;
            Domain d = null;
            domainName = this.StripDomain(email);

            if (GetDomain(domainName, out d))
                return true;

            if (IsLocalPostmasterAddress(email))
                return true;

            return false;
        }

        public bool IsLocalPostmasterAddress(string email)
        {
            bool ret = false;
            string email2 = email.ToLowerInvariant();
            string emailHost;
            if (email2 == "postmaster")
            {
                ret = true;
            }
            else
            {
                try
                {
                    if (email2.StartsWith("postmaster@"))
                    {
                        emailHost = StripDomain(email2);

                        if (emailHost.Split('.').Length == 4)
                        {
                            if (emailHost.StartsWith("[") && emailHost.EndsWith("]"))
                                emailHost = emailHost.Substring(1, emailHost.Length - 2);
                            emailHost = emailHost.Trim();

                            foreach (IPAddress address in mailman.settings.LocalIpList)
                            {
                                if (emailHost == address.ToString())
                                {
                                    ret = true;
                                    break;
                                }
                            }
                        }
                    }
                }
                catch
                {
                }
            }
            return ret;
        }

        public bool IsAlias(string email)
        {
            Alias alias = null;
            if (GetAlias(email, out alias))
                return true;
            return false;
        }

        /// <summary>
        /// Goes through GetMailboxManager, so a mailing list address also counts as a mailbox, and
        /// the check creates and caches a manager as a side effect.
        /// </summary>
        public bool IsMailbox(string email)
        {
            MailboxManager mbox = null;
            if (GetMailboxManager(email, out mbox))
                return true;
            return false;
        }

        /// <summary>
        /// A list bounce must arrive with an empty Return-Path; any other message returns false
        /// before the address is parsed by BounceAddressGenerator.
        /// </summary>
        public bool IsListBounce(string email, MimeReader message, out BounceAddressDetails details)
        {
            details = null;

            if (message.Header.ReturnPath != String.Empty)
                return false;

            
            return BounceAddressGenerator.TryParse(email, out details);
        }

        /// <summary>
        /// Only parses the address; the parsed details are discarded.
        /// </summary>
        public bool IsListBounceAddress(string email)
        {
            BounceAddressDetails details;
            return BounceAddressGenerator.TryParse(email, out details);
        }

        /// <summary>
        /// The same parse as IsListBounceAddress.
        /// </summary>
        public bool QuickIsListBounceCheck(string email)
        {
            BounceAddressDetails details;
            return BounceAddressGenerator.TryParse(email, out details);
        }

        /// <summary>
        /// Splits the address with the shared Parser helpers instead of the local StripDomain, then
        /// looks the list up in the resolved domain.
        /// </summary>
        public bool IsList(string email)
        {
            MailingListManager mailList = null;
            string domainName;
            string listName;
            domainName = EvbeDex.Common.Parser.StripDomain(email);
            listName = EvbeDex.Common.Parser.StripUserName(email);

            if (GetMailingListManager(domainName, listName, out mailList))
                return true;

            return false;
        }

        /// <summary>
        /// Validates an email address and determines whether it is a mailbox, an alias or a mailing list address.
        /// </summary>
        /// <param name="email">The email address to verify.</param>
        /// <returns>True if the address is a user, alias or mailing list address local to this server, or if it is the local postmaster address. Otherwise, it returns false.</returns>
        public bool Exists(string email)
        {
            // Angle brackets are stripped and the address upper-cased before the lookups, so
            // "<Postmaster>" matches the bare postmaster check.
            string addressToCheck = StripEmail(email).ToUpperInvariant();
            User user = null;
            Alias alias = null;
            MailingListManager list = null;
            Domain domain = null;

            if (addressToCheck == "POSTMASTER")
                return true;

            if (GetUser(addressToCheck, out user))
                return true;

            if (GetAlias(addressToCheck, out alias))
                return true;


            // An address that is neither a user nor an alias needs a loaded domain. The list
            // checks below run only when that domain shows its list menu, and they use the
            // original email, not the upper-cased copy.
            string domainName = StripDomain(addressToCheck);

            if (!GetDomain(domainName, out domain))
                return false;

            //if mailing lists are enabled for this domain
            if (domain.settings.showListMenu)
            {
                if (GetMailingListManager(domain.name, EvbeDex.Common.Parser.StripUserName(email), out list))
                    return true;

                // Command and bounce addresses are compared trimmed and lower-cased.
                if (listCommandAddressHash.Contains(email.Trim().ToLowerInvariant()))
                    return true;

                if (mailman.IsListBounceAddress(email.Trim().ToLowerInvariant()))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Decides relay from the configured option and the reverse path's domain. Anyone allows
        /// and Noone refuses. LocalUsers needs an enabled local domain. LocalHosts also rejects a
        /// disabled user and requires the address to pass Exists. An option value not listed here
        /// falls through to true.
        /// </summary>
        public bool IsRelayAllowed(string reversePath)
        {
            Domain domain = null;
            User user = null;

            switch (settings.SMTPSettings.relayOption)
            {
                case RelayOption.Anyone:
                    return true;

                case RelayOption.LocalUsers:
                    return GetDomain(StripDomain(reversePath), out domain) && domain.settings.isEnabled;

                case RelayOption.LocalHosts:
                    if (!GetDomain(StripDomain(reversePath), out domain) || !domain.settings.isEnabled)
                        return false;

                    // A user that cannot be found passes this check; Exists below then decides.
                    if (domain.GetUser(EvbeDex.Common.Parser.StripUserName(reversePath), out user) && !user.Settings.isEnabled)
                        return false;

                    if (!Exists(reversePath))
                        return false;

                    return true;

                case RelayOption.Noone:
                    return false;
            }

            return true;
        }

        public bool EmailRemindersIsProcessing
        {
            get
            {
                // True while a thread started by ProcessEmailReminders is still running.
                return emailRemindersThread != null && emailRemindersThread.IsAlive;
            }
        }

        /// <summary>
        /// Starts one background reminder pass unless the previous pass is still alive; calls made
        /// during a pass are ignored.
        /// </summary>
        public void ProcessEmailReminders()
        {
            if (EmailRemindersIsProcessing)
                return;

            emailRemindersThread = new Thread(new ThreadStart(this.ProcessEmailRemindersThread));
            emailRemindersThread.IsBackground = true;
            emailRemindersThread.Start();
        }

        /// <summary>
        /// Finds the user's time zone by index in the default zone table. It returns minus the base
        /// bias plus the daylight or standard bias, chosen by whether daylight time applies now in
        /// UTC. Biases 300 and -60 under daylight give 240 minutes, returned as -4 hours. An
        /// unknown index returns zero.
        /// </summary>
        public TimeSpan GetUserTimeZoneBias(MailSettings settings)
        {
            EvbeDex.Common.TimeZone.TimeZoneInfo[] zones = TimeZoneImporter.ImportDefaults();
            foreach (EvbeDex.Common.TimeZone.TimeZoneInfo zoneInfo in zones)
            {
                if (zoneInfo.Index == settings.timeZoneIndex)
                {
                    if (zoneInfo.IsDaylightUtc(DateTime.UtcNow))
                        return new TimeSpan(0, zoneInfo.UTCBias + zoneInfo.UTCBiasDaylight, 0).Negate();

                    return new TimeSpan(0, zoneInfo.UTCBias + zoneInfo.UTCBiasStandard, 0).Negate();
                }
            }
            return new TimeSpan(0);
        }

        /// <summary>
        /// Visits each user that a domain reports as having reminders. It clears that user's flag
        /// only when ProcessEmailRemindersForUser returns true, meaning no reminder time is
        /// pending. A failure for one user is logged to the event log and the loop goes on; an
        /// error outside the per-user block ends the pass silently.
        /// </summary>
        public void ProcessEmailRemindersThread()
        {
            try
            {
                foreach (Domain domain in this.DomainsArr)
                {
                    List<string> tempUsersWithReminders = domain.GetUsersWithReminders();
                    if (tempUsersWithReminders.Count > 0)
                    {
                        foreach (string username in tempUsersWithReminders)
                        {
                            try
                            {
                                User user;
                                if (domain.GetUser(username, out user) && this.ProcessEmailRemindersForUser(user, domain))
                                    domain.SetUsersReminders(username, false);
                            }
                            catch (Exception exc) { this.EventLogger("Exception processing reminders: " + exc.ToString(), 1000); }
                        }
                    }
                }
            }
            catch
            {
            }
        }

        private void ProcessReminder(Alarms alarms, DateTime local, string emailAddress, User user, Domain domain, string Location, string Description, string Summary)
        {
            DateTime actual = local;
            foreach (Alarm a in alarms)
            {
                if (a.Action != null)
                {
                    string body;
                    try { body = string.Format(a.Description, actual.ToString("g"), Location, Description); }
                    catch (FormatException) { body = a.Description; }
                    if (string.IsNullOrEmpty(body) || string.IsNullOrEmpty(body.Trim()))
                        body = string.Format(ResourceManager.GetGlobalResourceString("@EmailReminderBody"), actual.ToString("g"), Location, Description);
                    string subject = string.Format(a.Summary, Summary);
                    if (string.IsNullOrEmpty(subject) || string.IsNullOrEmpty(subject.Trim()))
                        subject = string.Format(ResourceManager.GetGlobalResourceString("@EmailReminderSubject"), Summary);
                    if (a.Action.ToUpperInvariant() == "EMAIL")
                    {
                        // Recipients default to the user's address. The first attendee with a
                        // mailto: address replaces them, with the 7-character prefix cut off. The
                        // result is split on ';' and ',' into one event per recipient, while the
                        // sender stays the user's own address.
                        string emailaddress = emailAddress;
                        foreach (Attendee attendee in a.AttendeeList)
                        {
                            if (attendee.Address.ToLowerInvariant().StartsWith("mailto:"))
                            {
                                emailaddress = attendee.Address.Substring(7);
                                break;
                            }
                        }
                        string[] tos = emailaddress.Split(new char[] { ';', ',' });
                        foreach (string to in tos)
                        {
                            if (this.newMessageHandlers != null)
                                this.newMessageHandlers(new NewMessageEventArg(to, emailAddress, subject, body));
                        }
                    }
                    if (!user.Settings.disableReminders)
                    {
                        // The popup time is the local alarm time shifted back by the user's bias.
                        // The user is saved once per alarm.
                        user.Settings.popupAlerts.Add(new PopupAlertItem(subject, body, actual.Subtract(this.GetUserTimeZoneBias(user.Settings)), true));
                        user.Settings.popupAlertTimeUTC = DateTime.UtcNow;
                        user.Save();
                    }
                }
            }
        }

        /// <summary>
        /// Fires due reminders for a user's calendar events and tasks and sets each item's next
        /// check time. The calendar or task data is saved only if something changed. Returns true
        /// only when no event or task had a NextEvent set on entry. An item processed in this pass
        /// still makes the result false, so the caller keeps the user flagged for another pass.
        /// </summary>
        private bool ProcessEmailRemindersForUser(User user, Domain domain)
        {
            bool updatedCalendar = false;
            bool updatedTasks = false;
            bool isFinishedWithUser = true;
            EvbeDex.ZallaLio.MailStore.Calendaring.CalendarData calendarData = user.GetCalendarEventList(string.Empty);
            TaskData taskData = user.GetTaskList(string.Empty);

            foreach (CalendarEventData eventData in calendarData.Events)
            {
                // DateTime.MinValue marks an item with no pending reminder.
                if (eventData.NextEvent != DateTime.MinValue)
                {
                    isFinishedWithUser = false;

                    // An item is due once its NextEvent is more than five seconds in the past.
                    if (eventData.NextEvent < DateTime.UtcNow.AddSeconds(-5))
                    {
                        VCalendar vCal = VCalendar.Parse(eventData.Data);
                        if (vCal.EventList.Count == 0)
                        {
                            // Calendar data with no event in it is marked as having no reminder.
                            eventData.NextEvent = DateTime.MinValue;
                        }
                        else
                        {
                            Event evt = vCal.EventList[0];

                            DateTime nowTime = DateTime.UtcNow;
                            DateTime nowPlus15 = nowTime.AddMinutes(15);
                            TimeSpan timezoneBias = GetUserTimeZoneBias(user.Settings);

                            // Alerts are collected from the stored NextEvent up to 15 minutes
                            // ahead, with both bounds shifted by the user's bias. Alerts due
                            // within the next 15 minutes are therefore sent in this pass.
                            DateTime[] alarms = evt.GetAllAlertsInRange(eventData.NextEvent.Add(timezoneBias), nowPlus15.Add(timezoneBias), vCal, timezoneBias, false);
                            // At most 10 alerts are handled per item in one pass. Any further
                            // alerts in the window are not sent, because the next check time is
                            // searched from the end of the window.
                            for (int l = 0; l < alarms.Length && l < 10; l++)
                            {
                                // ProcessReminder receives the user's full address as the default
                                // recipient.
                                ProcessReminder(evt.AlarmList, alarms[l], user.UserName + "@" + domain.name, user, domain, evt.Location, evt.Description, evt.Summary);
                                try
                                {
                                    List<EvbeDex.Events.EventArgument> arguments = new List<EvbeDex.Events.EventArgument>();
                                    arguments.Add(new EvbeDex.Events.EventArgumentString("subject", evt.Summary));
                                    arguments.Add(new EvbeDex.Events.EventArgumentString("description", evt.Description));
                                    arguments.Add(new EvbeDex.Events.EventArgumentString("location", evt.Location));
                                    arguments.Add(new EvbeDex.Events.EventArgumentString("emailaddress", user.UserName + "@" + domain.name));
                                    arguments.Add(new EvbeDex.Events.EventArgumentString("domain", domain.name));
                                    // Event 30004 carries the event's subject, description,
                                    // location, owner address and domain. A failure while firing
                                    // it does not stop the remaining alerts.
                                    this.eventManager.FireEvent(30004, arguments);
                                }
                                catch { }
                            }

                            // The next check is five minutes before the next alert after the
                            // 15-minute window, searching up to five years ahead; if none is found
                            // the reminder is cleared. A next alert at 10:00 gives a NextEvent of
                            // 09:55.
                            DateTime nextAlarm = evt.GetNextAlertInRange(nowPlus15, nowPlus15.AddYears(5), vCal);
                            if (nextAlarm == DateTime.MinValue)
                                eventData.NextEvent = DateTime.MinValue;
                            else
                            {
                                eventData.NextEvent = nextAlarm.AddMinutes(-5);
                                //If the event is in local time, adjust our reminder time by the time zone bias so we check at the right time
                                if (evt.DateStart.TimeZone.EqualsInvariant("LOCAL"))
                                    eventData.NextEvent = eventData.NextEvent.Subtract(timezoneBias);
                            }

                            updatedCalendar = true;
                        }
                    }
                }
            }

            // Tasks follow the same steps as events, with three differences. The window bounds are
            // passed unshifted, though the bias is still passed as an argument. The next check
            // time is not adjusted for LOCAL start times. The fired event is 30005 and carries
            // percent complete, priority and status instead of location.
            foreach (TaskEventData eventData in taskData.Events)
            {
                if (eventData.NextEvent != DateTime.MinValue)
                {
                    isFinishedWithUser = false;

                    if (eventData.NextEvent < DateTime.UtcNow.AddSeconds(-5))
                    {
                        VCalendar vCal = VCalendar.Parse(eventData.Data);
                        if (vCal.TodoList.Count == 0)
                        {
                            eventData.NextEvent = DateTime.MinValue;
                        }
                        else
                        {
                            Todo todo = vCal.TodoList[0];

                            DateTime nowPlus15 = DateTime.UtcNow.AddMinutes(15);

                            DateTime[] alarms = todo.GetAllAlertsInRange(eventData.NextEvent, nowPlus15, vCal, GetUserTimeZoneBias(user.Settings), false);
                            for (int l = 0; l < alarms.Length && l < 10; l++)
                            {
                                ProcessReminder(todo.AlarmList, alarms[l], user.UserName + "@" + domain.name, user, domain, todo.Location, todo.Description, todo.Summary);
                                try
                                {
                                    List<EvbeDex.Events.EventArgument> arguments = new List<EvbeDex.Events.EventArgument>();
                                    arguments.Add(new EvbeDex.Events.EventArgumentString("subject", todo.Summary));
                                    arguments.Add(new EvbeDex.Events.EventArgumentString("description", todo.Description));
                                    arguments.Add(new EvbeDex.Events.EventArgumentInt("percentcomplete", todo.PercentComplete));
                                    arguments.Add(new EvbeDex.Events.EventArgumentInt("priority", todo.Priority));
                                    arguments.Add(new EvbeDex.Events.EventArgumentString("status", todo.Status.ToString()));
                                    arguments.Add(new EvbeDex.Events.EventArgumentString("emailaddress", user.UserName + "@" + domain.name));
                                    arguments.Add(new EvbeDex.Events.EventArgumentString("domain", domain.name));
                                    this.eventManager.FireEvent(30005, arguments);
                                }
                                catch { }
                            }

                            DateTime nextAlarm = todo.GetNextAlertInRange(nowPlus15, nowPlus15.AddYears(5), vCal);
                            if (nextAlarm == DateTime.MinValue)
                                eventData.NextEvent = DateTime.MinValue;
                            else
                            {
                                eventData.NextEvent = nextAlarm.AddMinutes(-5);
                            }

                            updatedTasks = true;
                        }
                    }
                }
            }

            // Each store is saved once, and only when at least one of its items changed.
            if (updatedCalendar)
                calendarData.Save();

            if (updatedTasks)
                taskData.Save();

            return isFinishedWithUser;
        }
        #endregion

        #region Mailbox Access

        /// <summary>
        /// Requests access to the specified mailbox and returns a MailboxAccessReplyType value for what level of access was granted.
        /// </summary>
        /// <param name="logicalAddress">The email address of the mailbox to get access to.</param>
        /// <param name="sessionID">The session ID that is requesting access.</param>
        /// <param name="exclusiveAccess">Value that determines if exclusive access is requested for the mailbox.</param>
        /// <param name="mailboxManager">The mailbox manager for the mailbox if access was granted.</param>
        /// <returns>A MailboxAccessReplyType value indicating the level of access that was granted.</returns>
        public MailboxAccessReplyType RequestMailbox(string logicalAddress, string sessionID, bool exclusiveAccess, out MailboxManager mailboxManager)
        {
            mailboxManager = null;
            if (!GetMailboxManager(logicalAddress, out mailboxManager))
                return MailboxAccessReplyType.NotFound;

            // The MailboxManager grants or refuses access itself. For any reply other than OK the
            // out parameter is cleared, so callers are not left holding a manager they were
            // refused.
            MailboxAccessReplyType reply = mailboxManager.RequestAccess(sessionID, exclusiveAccess);
            if (reply != MailboxAccessReplyType.OK)
                mailboxManager = null;

            return reply;
        }

        /// <summary>
        /// Convenience overload that joins the parts as user@domain.
        /// </summary>
        public bool GetMailboxManager(string domainName, string userName, out MailboxManager mm)
        {
            return this.GetMailboxManager(string.Format("{0}@{1}", userName, domainName), out mm);
        }

        private void AddMailboxManagerToCache(MailboxManager mm)
        {
            lock (mailboxManagerHash.SyncRoot)
            {
                if (mailboxManagerHash.Contains(mm.GetHashKey()))
                    return;
            }
        }

        /// <summary>
        /// Removes the cached manager for an address; DeleteUser calls it.
        /// </summary>
        private void RemoveMailboxManagerFromCache(string address)
        {
            lock (mailboxManagerHash.SyncRoot)
                mailboxManagerHash.Remove(MailboxManager.GetHashKey(address));
        }
 

        /// <summary>
        /// Returns the cached MailboxManager for a user or list address, creating and caching it on
        /// first use. The domain part goes through GetDomain and the address is rebuilt with the
        /// domain's real name, so an alias or "mail." form shares the primary domain's cache entry.
        /// Users are checked before lists, and an address that is neither returns false. Lookup and
        /// creation both happen under the cache lock.
        /// </summary>
        public bool GetMailboxManager(string logicalAddress, out MailboxManager mm)
        {
            string smKey;
            User user = null;
            MailingListManager ml = null;
            Domain domain = null;
            string[] s = logicalAddress.Split(new char[] { '@' });
            mm = null;
            // Anything other than exactly one '@' is rejected.
            if (s.Length != 2)
                return false;

            if (!GetDomain(s[1], out domain))
                return false;

            logicalAddress = String.Format("{0}@{1}", s[0], domain.name);
            smKey = MailboxManager.GetHashKey(logicalAddress);

            lock (mailboxManagerHash.SyncRoot)
            {
                if (mailboxManagerHash.Contains(smKey))
                {
                    mm = (MailboxManager)mailboxManagerHash[smKey];
                }
                else if (domain.GetUser(s[0], out user))
                {
                    
                    mm = new MailboxManager(logicalAddress, user.MailboxPath);
                    
                    if (mm != null)
                    {
                        // When the domain reports a size of -1, every user's mailbox is opened
                        // once to push its size into the domain before the new manager is cached.
                        // A mailbox that fails to open is skipped.
                        if (domain.Size == -1)
                        {
                            foreach (User usr in domain.UsersArr)
                            {
                                try
                                {
                                    string ad = String.Format("{0}@{1}", usr.UserName, domain.name);
                                    MailboxManager mmTemp = new MailboxManager(ad, usr.MailboxPath);
                                    domain.UpdateMailboxManagerSize(usr.UserName, mmTemp.Size); 
                                }
                                catch
                                {
                                }
                            }
                        }

                        
                        mailboxManagerHash.Add(mm.GetHashKey(), mm);
                        // User managers keep the domain's size totals current through
                        // sizeUpdateEvent. List managers report their size only once, at creation.
                        mm.sizeUpdateEvent += new MailboxManagerSizeUpdateDelegate(domain.UpdateMailboxManagerSize);
                        domain.UpdateMailboxManagerSize(EvbeDex.Common.Parser.StripUserName(mm.Address), mm.Size);
                    }
                }
                else if (domain.GetList(s[0], out ml))
                {
                    mm = new MailboxManager(logicalAddress, ml.ListDirectory);
                    if (mm != null)
                    {
                        if (domain.Size == -1)
                        {
                            foreach (User usr in domain.UsersArr)
                            {
                                try
                                {
                                    string ad = String.Format("{0}@{1}", usr.UserName, domain.name);
                                    MailboxManager mmTemp = new MailboxManager(ad, usr.MailboxPath);
                                    domain.UpdateMailboxManagerSize(usr.UserName, mmTemp.Size);
                                }
                                catch
                                {
                                }
                            }
                        }

                        mailboxManagerHash.Add(mm.GetHashKey(), mm);
                        domain.UpdateMailboxManagerSize(EvbeDex.Common.Parser.StripUserName(mm.Address), mm.Size);
                    }
                }
            }
            // Runs CleanCache when the call countdown passes zero, when TickCount has wrapped
            // below the last clean, or when more than ten minutes (600000 ms) have passed.
            // Starting from 10, the twelfth call triggers the first clean; after that the
            // countdown restarts at 1000.
            if ((cacheCounter-- < 0) || (System.Environment.TickCount < this.lastCacheCleaning) || (System.Environment.TickCount - this.lastCacheCleaning) > (10*1000*60))
            {
                cacheCounter = 1000;
                this.lastCacheCleaning = System.Environment.TickCount;
                CleanCache();
            }
            if (mm == null)
                return false;
            return true;
        }

        /// <summary>
        /// Accepts any sender whose domain part resolves to a loaded domain, without checking the
        /// user.
        /// </summary>
        public bool ValidateSender(string senderAddress)
        {
            Domain domain = null;

            if (GetDomain(StripDomain(senderAddress), out domain))
                return true;

            return false;
        }

        /// <summary>
        /// Accepts an existing user, an alias on the resolved domain, or any address on a domain
        /// that has a catch-all alias, looked up by the name in settings.catchAll.
        /// </summary>
        public bool ValidateRecipient(string recipientAddress, bool isSenderLocal)
        {
            User user = null;
            Domain domain = null;
            Alias alias = null;

            recipientAddress = StripEmail(recipientAddress);

            string[] s = recipientAddress.Split(new char[] { '@' });

            if (GetUser(recipientAddress, out user))
                return true;

            if (s.Length == 2 && GetDomain(s[1], out domain))
            {
                if (domain.GetAlias(s[0], out alias))
                    return true;

                if (domain.GetAlias(domain.settings.catchAll, out alias))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Looks up the domain and user first and uses the user's own mailbox path.
        /// </summary>
        public bool CreateMailbox(string domainName, string userName, string password)
        {
            Domain domain;
            if (!GetDomain(domainName, out domain))
                return false;

            User user;
            if (!domain.GetUser(userName, out user))
                return false;

            return CreateMailbox(domainName, userName, password, user.MailboxPath, domain, user);
        }

        /// <summary>
        /// Same checks as above, but the mailbox is placed under the given directory.
        /// </summary>
        public bool CreateMailbox(string domainName, string userName, string password, string rootDirectory)
        {
            Domain domain;
            if (!GetDomain(domainName, out domain))
                return false;

            User user;
            if (!domain.GetUser(userName, out user))
                return false;

            return CreateMailbox(domainName, userName, password, rootDirectory, domain, user);
        }

        /// <summary>
        /// Creates the directory if needed, rebuilds and saves a new MailboxManager, and adds it to
        /// the cache. Any exception returns false. This includes Hashtable.Add throwing when a
        /// manager for the address is already cached, which happens after the mailbox files have
        /// been written.
        /// </summary>
        public bool CreateMailbox(string domainName, string userName, string password, string rootDirectory, Domain domain, User user)
        {
            string logicalAddress = String.Format("{0}@{1}", userName, domainName);
            MailboxManager mb = null;

            try
            {
                if (!Directory.Exists(rootDirectory))
                        Directory.CreateDirectory(rootDirectory);

                mb = new MailboxManager(logicalAddress, rootDirectory);
                mb.Rebuild();
                mb.Save();

                lock (mailboxManagerHash.SyncRoot)
                    mailboxManagerHash.Add(mb.GetHashKey(), mb);

            }
            catch { return false; }

            return true;
        }
        #endregion

        #region Domain Management
        /// <summary>
        /// Registers a new domain. A name that already resolves, including as an alias, throws. A
        /// rootPath of "Default" or blank becomes Domains, then the domain name, under the root
        /// mail path. It then creates the directory and domain files, saves the domain list, adds
        /// the domain to memory and fires event 10005 with licence usage. Other failures return
        /// false.
        /// </summary>
        public bool AddDomain(string name, string rootPath)
        {
            Domain domain;

            if (GetDomain(name, out domain))
                throw new Exception(String.Format("The domain {0} already exists.", name));

            if (rootPath == "Default" || rootPath.Trim().Length == 0)
                rootPath = Path.Combine(Path.Combine(settings.PathSettings.rootMailPath, "Domains"), name) + Path.DirectorySeparatorChar;

            try
            {
                if (!Directory.Exists(rootPath))
                    Directory.CreateDirectory(rootPath);
                if (!Domain.Create(name, rootPath, out domain))
                {
                    return false;
                }

                domainListFile.AddDomain(name, rootPath);
                DataManager.Save(domainListFile);

                lock (domainsArrLockObj)
                {
                    domainsArr.Add(domain);
                    domainsDict.Add(domain.GetHashKey(), domain);
                }

                License license = new License(this.settings.Activation);

                try
                {
                    List<EvbeDex.Events.EventArgument> arguments = new List<EvbeDex.Events.EventArgument>();
                    arguments.Add(new EvbeDex.Events.EventArgumentString("domain", name));
                    arguments.Add(new EvbeDex.Events.EventArgumentInt("domaincount", this.domainsArr.Count));
                    arguments.Add(new EvbeDex.Events.EventArgumentString("servername", mailman.HostName));
                    arguments.Add(new EvbeDex.Events.EventArgumentString("domainmax", license.MaxSites < 0 ? "Unlimited" : license.MaxSites.ToString()));
                    // The percentage uses integer division and is 0 when the licence allows fewer
                    // than one site; 3 domains with MaxSites 10 give 30. A negative MaxSites is
                    // reported as "Unlimited".
                    arguments.Add(new EvbeDex.Events.EventArgumentInt("domainpercent", license.MaxSites < 1 ? 0 : this.domainsArr.Count * 100 / license.MaxSites));
                    this.eventManager.FireEvent(10005, arguments);
                }
                catch { }
            }
            catch { return false; }
            return true;
        }

        /// <summary>
        /// Renames and/or moves a domain by dropping it from memory and loading it again from a new
        /// list item. A name that differs only in case is not a rename. The new path is given the
        /// same trailing-backslash form as the current path and compared case-insensitively, so a
        /// current "D:\Mail\a\" with a new "D:\Mail\b" gives "D:\Mail\b\". Only a missing directory
        /// is created; no files are moved.
        /// </summary>
        public void UpdateDomain(string domainName, string name, string path)
        {
            Domain domain;
            Domain temp;
            bool newname = false, newpath = false;

            if(!GetDomain(domainName, out domain))
                throw new Exception(String.Format("The domain {0} does not exist.", domainName));

            if(domainName.ToUpperInvariant()!= name.ToUpperInvariant())
                newname = true;

            path = path.Trim();

            if(domain.Path.EndsWith("\\") && !path.EndsWith("\\"))
                 path += "\\";
            else if(!domain.Path.EndsWith("\\") && path.EndsWith("\\"))
                path = path.Substring(0, path.Length - 1);

            if(domain.Path.ToUpperInvariant() != path.ToUpperInvariant())
                newpath = true;

            if(!newpath && !newname)
                return;

            // The new name must not resolve to any domain, whether directly, through an alias or
            // through the "mail." prefix.
            if(newname && GetDomain(name, out temp))
                throw new Exception(String.Format("The domain {0} already exists.", name));

            if(newpath && !Directory.Exists(path))
                Directory.CreateDirectory(path);

            lock (domainsDictLockObj)
                domainsDict.Remove(domain.GetHashKey());
            
            lock (domainsArrLockObj)
                domainsArr.Remove(domain);

            // The domain's users are subtracted here and added back by LoadDomain, keeping
            // userCount balanced.
            userCount -= domain.UserCount;

            CopyDomainDefaults(ref DomainSettings.defaultSettings);

            DomainListDomainItem item = new DomainListDomainItem(name, path);
            LoadDomain(item);

            // The new item is added before the old name is removed, and the list is saved once.
            domainListFile.AddDomain(item);
            domainListFile.RemoveDomain(domainName);
            DataManager.Save(domainListFile);
        }

        /// <summary>
        /// Rebuilds the domain from its account list and settings on disk and swaps it in. It
        /// replaces the dictionary entry and the list slot that holds the old object by reference,
        /// so the list order is kept.
        /// </summary>
        public void ReloadDomain(string domainName)
        {
            Domain domain;
            if (!this.GetDomain(domainName, out domain))
                throw new Exception("Domain does not exist.");
            AccountList acctList = DataManager.GetAccountList(domain.Path);
            Domain newDomain = new Domain(domain.name, domain.directory, acctList);
            newDomain.LoadSettings();
            lock(domainsDictLockObj)
                domainsDict[newDomain.GetHashKey()] = newDomain;
            lock(domainsArrLockObj)
            {
                for(int i=0; i< domainsArr.Count; i++ )
                {
                    if(object.ReferenceEquals(domainsArr[i], domain))
                    {
                        domainsArr[i] = newDomain;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Copies each server-wide domain default, plus the LDAP port from the LDAP settings, into
        /// the given settings object.
        /// </summary>
        private void CopyDomainDefaults(ref DomainSettings domainSettings)
        {
            domainSettings.imapPort = settings.domainDefaultSettings.ImapPort;
            domainSettings.maxAliases = settings.domainDefaultSettings.MaxAliases;
            domainSettings.maxLists = settings.domainDefaultSettings.MaxLists;
            domainSettings.maxDomainAliases = settings.domainDefaultSettings.MaxDomainAliases;
            domainSettings.maxSize = settings.domainDefaultSettings.MaxDomainSize;
            domainSettings.maxMailboxSize = settings.domainDefaultSettings.MaxMailboxSize;
            domainSettings.maxMessageSize = settings.domainDefaultSettings.MaxMessageSize;
            domainSettings.maxRecipients = settings.domainDefaultSettings.MaxRecipients;
            domainSettings.maxUsers = settings.domainDefaultSettings.MaxUsers;
            domainSettings.popPort = settings.domainDefaultSettings.PopPort;
            domainSettings.ldapPort = settings.LDAPSettings.LDAP_Port;
            domainSettings.showContentFilteringMenu = settings.domainDefaultSettings.ShowContentFilteringMenu;
            domainSettings.showDomainAliasMenu = settings.domainDefaultSettings.ShowDomainAliasMenu;
            domainSettings.showSpamMenu = settings.domainDefaultSettings.ShowSpamMenu;
            domainSettings.showUserReports = settings.domainDefaultSettings.ShowUserReports;
            domainSettings.showDomainReports = settings.domainDefaultSettings.ShowDomainReports;
            domainSettings.showListMenu = settings.domainDefaultSettings.ShowListMenu;
            domainSettings.showIMMenu = settings.domainDefaultSettings.ShowIMMenu;
            domainSettings.enableFileStorage = settings.domainDefaultSettings.EnableFileStorage;
            domainSettings.enableGoogleDriveIntegration = settings.domainDefaultSettings.EnableGoogleDriveIntegration;
            domainSettings.smtpPort = settings.domainDefaultSettings.SmtpPort;
            domainSettings.altSmtpPort = settings.domainDefaultSettings.AltSmtpPort;
        }

        /// <summary>
        /// Removes the domain from memory only. The domain list file keeps it, so
        /// LoadDomain(string) can bring it back.
        /// </summary>
        public void UnloadDomain(string domainName)
        {
            Domain domain;
            if (!this.GetDomain(domainName, out domain))
                throw new Exception(string.Format("A domain named '{0}' does not exist.", domainName));

            lock (domainsDictLockObj)
                this.domainsDict.Remove(domain.GetHashKey());

            lock (domainsArrLockObj)
                this.domainsArr.Remove(domain);

            userCount -= domain.UserCount;
        }

        /// <summary>
        /// Rereads the domain list file from disk into domainListFile and loads the named domain if
        /// it is listed. An already loaded domain throws inside the try and is only logged.
        /// </summary>
        public void LoadDomain(string domainName)
        {
            Domain domain = null;

            try
            {
                if (GetDomain(domainName, out domain))
                    throw new Exception("domain is already loaded");

                this.domainListFile = DataManager.GetDomainList();
                DomainListDomainItem domainItem = this.domainListFile.GetDomain(domainName);
                if (domainItem != null)
                    LoadDomain(domainItem);
            }
            catch (Exception exc)
            {
                if (this.loadLog != null)
                    this.loadLog.Add(string.Format("Failed to load domain {0}: {1}", domainName, exc.ToString()), LogLevels.Exception);
            }
        }

        /// <summary>
        /// Builds a Domain from its directory's account list and adds it to memory, replacing any
        /// dictionary entry with the same key. When the global CA restriction setting applies, its
        /// level is copied into the domain and saved. The domain's list command address is
        /// registered and its users are added to userCount. Failures are logged and the domain is
        /// left out.
        /// </summary>
        private void LoadDomain(DomainListDomainItem domainItem)
        {
            try
            {
                AccountList acctList = DataManager.GetAccountList(domainItem.directory);
                Domain domain = new Domain(domainItem.name, domainItem.directory, acctList);
                if (settings.DeliverySettings.caRestrictionLevelGlobal)
                {
                    domain.settings.caRestrictionLevel = settings.DeliverySettings.caRestrictionLevel;
                    domain.SaveSettings();
                }
                lock (domainsDictLockObj)
                    this.domainsDict[domain.GetHashKey()] = domain;

                lock (domainsArrLockObj)
                    if (!this.domainsArr.Contains(domain))
                        this.domainsArr.Add(domain);

                this.UpdateListCommandAddressHash(domain.name, domain.settings.listCommandAddress, "");

                this.userCount += domain.UserCount;
            }
            catch (Exception exc)
            {
                if (this.loadLog != null)
                    this.loadLog.Add(string.Format("Failed to load domain {0}: {1}", domainItem.name, exc.ToString()), LogLevels.Exception);
            }
        }

        /// <summary>
        /// Removes the domain's aliases and the domain itself from the list file, saving once,
        /// since the alias removal skips its own save. It then drops the domain from memory and
        /// last-login data and, if asked, deletes its directory tree. Event 10015 fires even when
        /// the name was not loaded. Directory.Delete is outside any try, so its exceptions reach
        /// the caller after the list file has been saved.
        /// </summary>
        public void DeleteDomain(string name, bool deleteFiles)
        {
            Domain domain = null;
            GetDomain(name, out domain);

            try
            {
                DeleteDomainAliasByDomain(name, false);
            }
            catch { }

            lock (domainLock)
            {
                domainListFile.RemoveDomain(name);
                DataManager.Save(domainListFile);
            }

            if (domain != null)
            {
                lock(domainsDictLockObj)
                    domainsDict.Remove(Domain.GetHashKey(name));
                
                lock(domainsArrLockObj)
                    domainsArr.Remove(domain);
                this.LastLoginTimes.DeleteDomain(domain.name);
                userCount -= domain.UserCount;

                if (deleteFiles)
                    Directory.Delete(domain.directory, true);
            }
            License license = new License(this.settings.Activation);

            try
            {
                List<EvbeDex.Events.EventArgument> arguments = new List<EvbeDex.Events.EventArgument>();
                arguments.Add(new EvbeDex.Events.EventArgumentString("domain", name));
                arguments.Add(new EvbeDex.Events.EventArgumentInt("domaincount", this.domainsArr.Count));
                arguments.Add(new EvbeDex.Events.EventArgumentString("servername", mailman.HostName));
                arguments.Add(new EvbeDex.Events.EventArgumentString("domainmax", license.MaxSites < 0 ? "Unlimited" : license.MaxSites.ToString()));
                arguments.Add(new EvbeDex.Events.EventArgumentInt("domainpercent", license.MaxSites < 1 ? 0 : this.domainsArr.Count * 100 / license.MaxSites));
                this.eventManager.FireEvent(10015, arguments);
            }
            catch { }
        }

        /// <summary>
        /// Resolves a name in three steps. First it tries the exact key. For names starting with
        /// "mail." in any case, it then tries the key without those five characters, so
        /// "mail.example.com" finds "example.com". Last it tries the target of a domain alias with
        /// that name. The alias lookup runs outside the dictionary lock and takes the alias lock
        /// instead.
        /// </summary>
        public bool GetDomain(string domainName, out Domain domain)
        {
            string resolvedDomain;
            string aliasResolvedDomain;
            
            resolvedDomain = Domain.GetHashKey(domainName);

            domain = null;

            lock (domainsDictLockObj)
            {
                domainsDict.TryGetValue(resolvedDomain, out domain);
                if (domain != null)
                    return true;

                if(domainName.ToLowerInvariant().StartsWith("mail."))
                {
                    resolvedDomain = Domain.GetHashKey(domainName.Substring(5));
                    if(this.domainsDict.ContainsKey(resolvedDomain))
                    {
                        domain = this.domainsDict[resolvedDomain];
                        return true;
                    }
                }
            }

            aliasResolvedDomain = GetDomainNameFromAlias(domainName);
            resolvedDomain = Domain.GetHashKey(aliasResolvedDomain);

            lock(domainsDictLockObj)
                if (domainsDict.ContainsKey(resolvedDomain))
                {
                    domain = domainsDict[resolvedDomain];
                    return true;
                }
            return false;
        }

        /// <summary>
        /// Searches the persisted list and returns only the matches that are currently loaded, as
        /// Domain objects.
        /// </summary>
        public ArrayList ListDomains(string searchStr)
        {
            ArrayList domains = new ArrayList();
            string hashKey, domainName;

            foreach (DomainListDomainItem dmn in this.domainListFile.SearchDomains(searchStr))
            {
                domainName = dmn.name;
                hashKey = Domain.GetHashKey(domainName);
                if (domainsDict.ContainsKey(hashKey))
                {
                    domains.Add(domainsDict[hashKey]);
                }
            }
            return domains;
        }
        #endregion

        #region Domain Alias Management
        /// <summary>
        /// Matches the target domain name case-insensitively and returns a new array.
        /// </summary>
        public DomainAlias[] GetDomainAliases(string domainName)
        {
            DomainAlias da;
            ArrayList returnListArr = new ArrayList();
            int i;

            lock (domainAliasListLockObj)
            {
                for (i = 0; i < domainAliasList.Count; i++)
                {
                    da = domainAliasList[i];

                    if (domainName.ToUpperInvariant() == da.domainName.ToUpperInvariant())
                        returnListArr.Add(da);
                }
            }

            return (DomainAlias[])returnListArr.ToArray(typeof(DomainAlias));
        }

        public DomainAlias[] GetDomainAliases()
        {
            DomainAlias da;
            ArrayList returnListArr = new ArrayList();
            int i;

            lock (domainAliasListLockObj)
            {
                for (i = 0; i < domainAliasList.Count; i++)
                {
                    da = domainAliasList[i];

                    returnListArr.Add(da);
                }
            }

            return (DomainAlias[])returnListArr.ToArray(typeof(DomainAlias));
        }

        /// <summary>
        /// Adds an alias only when the alias key is new, the target domain resolves, and the alias
        /// name does not itself resolve as a domain. The list file is saved before memory is
        /// updated, and any failure returns false.
        /// </summary>
        public bool AddDomainAlias(string name, string domainName)
        {
            DomainAlias da = new DomainAlias(name, domainName);
            Domain domain = null;
            Domain checkDomain = null;
            string key = DomainAlias.GetHashKey(name);

            if (domainAliasDict.ContainsKey(key))
                return false;

            //Make sure the domain name of the alias exists
            if (!GetDomain(domainName, out domain))
                return false;

            //Make sure the alias name is not an existing domain name
            if (GetDomain(name, out checkDomain))
                return false;

            try
            {
                domainListFile.AddDomainAlias(name, domainName);
                DataManager.Save(domainListFile);

                lock (domainAliasListLockObj)
                    domainAliasList.Add(da);

                lock (domainAliasDictLockObj)
                    domainAliasDict.Add(da.GetHashKey(), da);
            }
            catch { return false; }

            return true;
        }

        /// <summary>
        /// Removes from the list file every alias that points at the domain, saving only when
        /// asked, then removes the matching entries from memory. Names are compared lower-cased.
        /// For each alias, only the first matching list entry found searching from the end is
        /// removed.
        /// </summary>
        public void DeleteDomainAliasByDomain(string domainName, bool saveToDisk)
        {
            ArrayList deleteArr = new ArrayList();

            DomainListAliasItem[] domainAliases = this.domainListFile.GetDomainAliasesByDomain(domainName);

            foreach (DomainListAliasItem rec in domainAliases)
            {
                deleteArr.Add(new DomainAlias(rec.name.ToLowerInvariant(), rec.domainName.ToLowerInvariant()));
                domainListFile.RemoveDomainAlias(rec.name);
            }

            if (saveToDisk)
                DataManager.Save(domainListFile);

            lock (domainAliasListLockObj)
            {
                foreach (DomainAlias newDa in deleteArr)
                {
                    for (int i = domainAliasList.Count - 1; i >= 0; i--)
                    {
                        DomainAlias da = domainAliasList[i];
                        if (da.domainName.ToLowerInvariant() == newDa.domainName && da.name.ToLowerInvariant() == newDa.name)
                        {
                            domainAliasList.RemoveAt(i);
                            break;
                        }
                    }
                }
            }
            lock (domainAliasDictLockObj)
            {
                foreach (DomainAlias newDa in deleteArr)
                {
                    domainAliasDict.Remove(newDa.GetHashKey());
                }
            }
        }

        /// <summary>
        /// An unknown name returns without touching the file. Otherwise the file is saved first,
        /// then both in-memory collections are updated.
        /// </summary>
        public void DeleteDomainAlias(string name)
        {
            string key;
            DomainAlias da = null;

            key = DomainAlias.GetHashKey(name);

            lock (domainAliasDictLockObj)
                domainAliasDict.TryGetValue(key, out da);

            if (da == null)
                return;

            domainListFile.RemoveDomainAlias(name);
            DataManager.Save(domainListFile);

            lock (domainAliasDictLockObj)
                domainAliasDict.Remove(key);

            lock (domainAliasListLockObj)
                domainAliasList.Remove(da);
        }

        /// <summary>
        /// Returns the target domain name for an alias, or an empty string when no alias matches.
        /// </summary>
        public string GetDomainNameFromAlias(string aliasName)
        {
            string key;
            DomainAlias da = null;

            key = DomainAlias.GetHashKey(aliasName);

            lock (domainAliasDictLockObj)
            {
                if (domainAliasDict.ContainsKey(key))
                {
                    da = domainAliasDict[key];

                    return da.domainName;
                }
            }

            return "";
        }
        #endregion

        #region Users

        /// <summary>
        /// Creates a new user account for the supplied domain.
        /// </summary>
        /// <param name="domainName">The name of the domain the user should be added under.</param>
        /// <param name="userName">The localpart of the address for the user account (everything before the @).</param>
        /// <param name="password">The password to use for the account.</param>
        /// <param name="fullName">The full name of the account.</param>
        /// <param name="securityFlags">Special security flags to set for the user, such as whether or not the account is an admin.</param>
        /// <param name="lockPassword">Whether or not to lock the password of the account not allowing the user to change it.</param>
        /// <param name="maxMailboxSize">The maximum amount of disk space in bytes to allow the mailbox to use.</param>
        /// <param name="description">A notes area about the account.</param>
        /// <returns>Value indicating whether the account was successfully created.</returns>
        /// <exception cref="NameInUseException">Username is not available</exception>
        /// <exception cref="NameReservedException">Username is reserved by the system</exception>
        public bool AddUser(string domainName, string userName, string password, string fullName, SecurityFlags securityFlags, bool lockPassword, int maxMailboxSize, string description)
        {
            Domain domain = null;
            // The name must not already exist as any local address, including list, command and
            // bounce addresses when the domain shows its list menu.
            if (this.Exists(userName + "@" + domainName))
                throw new NameInUseException();
            if (userName.Trim().ToLowerInvariant() == "_other")
                throw new NameReservedException();

            if (!GetDomain(domainName, out domain))
                return false;

            // Domain.AddUser applies the domain's own checks. After it succeeds, the mailbox is
            // created, userCount is raised and a last-login entry is added.
            if (!domain.AddUser(userName, fullName, password, securityFlags, lockPassword, maxMailboxSize, description))
                return false;
            this.CreateMailbox(domainName, userName, password);
            this.userCount++;
            this.LastLoginTimes.UpdateUser(userName + "@" + domainName);
            return true;
        }

        /// <summary>
        /// Takes back into the domain a user whose folder is on disk under the domain's Users
        /// folder but who is not in its account list (a restored user). The licence's user limit
        /// holds as for a new user: false when it is reached, when the domain or folder is missing.
        /// </summary>
        public bool AttachUser(string domainName, string userName)
        {
            Domain domain = null;
            if (this.Exists(userName + "@" + domainName))
                throw new NameInUseException();
            if (!GetDomain(domainName, out domain))
                return false;
            // Passing 0 domains means only the user limit is checked, against one more user than
            // now.
            if (!WithinLimits(0, userCount + 1))
                return false;
            if (!domain.AttachUser(userName))
                return false;
            this.userCount++;
            this.LastLoginTimes.UpdateUser(userName + "@" + domainName);
            return true;
        }

        /// <summary>
        /// Does nothing unless both the domain and the user exist. Otherwise it deletes the user
        /// and its last-login entry, lowers userCount and evicts the cached mailbox manager.
        /// </summary>
        public void DeleteUser(string domainName, string userName)
        {
            Domain domain = null;
            User user = null;

            if (!GetDomain(domainName, out domain))
                return;
            if (!domain.GetUser(userName, out user))
                return;
            domain.DeleteUser(userName);
            this.LastLoginTimes.DeleteEmail(userName + "@" + domainName);

            this.userCount--;

            // Remove the mailbox from the cache
            RemoveMailboxManagerFromCache(String.Format("{0}@{1}", userName, domainName));
        }

        public bool GetUser(string logicalPath, out User user)
        {
            // Requires exactly one '@'. The parts are passed on as domain, then user.
            string[] s = logicalPath.Split(new char[] { '@' });

            user = null;

            if (s.Length != 2)
                return false;

            return GetUser(s[1], s[0], out user);
        }

        public bool GetUser(string domainName, string userName, out User user)
        {
            Domain domain = null;

            user = null;

            if (!GetDomain(domainName, out domain))
                return false;

            if (!domain.GetUser(userName, out user))
                return false;

            return true;
        }
        #endregion

        #region Alias Management

        /// <summary>
        /// Creates an alias for the supplied domain.
        /// </summary>
        /// <param name="domainName">The name of the domain the alias should exist under.</param>
        /// <param name="aliasName">The localpart of the alias to create (everything before the @).</param>
        /// <param name="aliasTargetList">The addresses the alias should redirect to.</param>
        /// <param name="bypassGreylisting">Whether or not to bypass greylisting for mail sent to the alias.</param>
        /// <returns>Value indicating whether the alias was successfully created.</returns>
        /// <exception cref="NameInUseException">Alias name is not available</exception>
        /// <exception cref="NameReservedException">Alias name is reserved by the system</exception>
        public bool AddAlias(string domainName, string aliasName, string[] aliasTargetList, bool bypassGreylisting)
        {
            Domain domain = null;

            // Uses the same availability and reserved-name checks as AddUser; the domain does the
            // actual creation.
            if (Exists(aliasName + "@" + domainName))
                throw new NameInUseException();
            if (aliasName.Trim().ToLowerInvariant() == "_other")
                throw new NameReservedException();

            if (!GetDomain(domainName, out domain))
                return false;

            if (!domain.AddAlias(aliasName, aliasTargetList, bypassGreylisting))
                return false;

            return true;
        }

        public bool GetAlias(string domainName, string aliasName, out Alias alias)
        {
            Domain domain = null;

            alias = null;

            if (!GetDomain(domainName, out domain))
                return false;

            if (!domain.GetAlias(aliasName, out alias))
                return false;

            return true;
        }

        public bool GetAlias(string emailAddress, out Alias alias)
        {
            // Split out the email address
            string[] s = emailAddress.Split(new char[] { '@' });

            // If it's not 2 things then return false
            if (s.Length != 2)
            {
                alias = null;
                return false;
            }

            // Return the alias for the address pair
            return this.GetAlias(s[1], s[0], out alias);
        }

        /// <summary>
        /// Throws when the domain is unknown; the domain applies the changes.
        /// </summary>
        public void UpdateAlias(string domainName, string aliasName, string[] aliasTargetList, bool bypassGreylisting)
        {
            Domain domain = null;

            if (!this.GetDomain(domainName, out domain))
                throw new System.Exception("Domain '" + domainName + "' does not exist.");

            domain.UpdateAlias(aliasName, aliasTargetList, bypassGreylisting);
        }
        #endregion

        #region List Management

        /// <summary>
        /// Creates a new mailing list for the supplied domain.
        /// </summary>
        /// <param name="domainName">The name of the domain the mailing list should exist under.</param>
        /// <param name="list">The mailing list object with the settings to use to initialize the new mailing list.</param>
        /// <returns>Value indicating whether the mailing list was successfully created.</returns>
        /// <exception cref="NameInUseException">Mailing list name is not available</exception>
        /// <exception cref="NameReservedException">Mailing list name is reserved by the system</exception>
        public bool AddList(string domainName, MailingList list) 
        {
            Domain domain = null;

            // Check to see if the name is in use or not
            if (this.Exists(list.ListAddress + "@" + domainName))
                throw new NameInUseException();
            if (list.ListAddress.Trim().ToLowerInvariant() == "_other")
                throw new NameReservedException();

            if (!GetDomain(domainName, out domain))
                return false;

            domain.AddList(list);

            return true;
        }

        public bool GetMailingListManager(string domainName, string listName, out MailingListManager list)
        {
            Domain domain = null;

            list = null;

            if (!GetDomain(domainName, out domain))
                return false;

            if (!domain.GetList(listName, out list))
                return false;

            return true;
        }

        /// <summary>
        /// Loads the list by numeric id from the domain directory, then looks up the domain's
        /// manager for that list's address. A missing list returns false.
        /// </summary>
        public bool GetMailingListManager(string domainName, int listId, out MailingListManager list)
        {
            Domain domain = null;

            list = null;

            if (!GetDomain(domainName, out domain))
                return false;

            list = new MailingListManager(domain.directory, listId, domain);
            if (list.List == null)
                return false;

            if (!domain.GetList(list.List.ListAddress, out list))
                return false;

            return true;
        }

        /// <summary>
        /// The same two-step lookup by list name. Any exception returns false with a null manager.
        /// </summary>
        public bool GetMailingListManager(string fullListAddress, out MailingListManager listManager)
        {
            try
            {
                string domainName = EvbeDex.Common.Parser.StripDomain(fullListAddress);
                string listName = EvbeDex.Common.Parser.StripUserName(fullListAddress);

                Domain domain = null;
                listManager = null;

                if (!GetDomain(domainName, out domain))
                    return false;

                listManager = new MailingListManager(domain.directory, listName, domain);
                if (listManager.List == null)
                    return false;

                if (!domain.GetList(listManager.List.ListAddress, out listManager))
                    return false;

                return true;
            }
            catch (Exception)
            {
                listManager = null;
                return false;
            }
        }
        #endregion

        /// <summary>
        /// Read or Full permission grants access; None denies it.
        /// </summary>
        public bool IsAllowedAccessToSharedMailbox(string connectedEmailAddress, ShareConnector sharedItem, Mailbox sharedMailbox)
        {
            SharingPermission perm = GetMailboxSharePermission(connectedEmailAddress, sharedItem, sharedMailbox);

            switch (perm)
            {
                case SharingPermission.None:
                    break;

                case SharingPermission.Read:
                case SharingPermission.Full:
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the highest permission any share on the mailbox gives the connected user. A
        /// group share counts when the group contains the user; the domain-admin flag is passed to
        /// that check. A direct share counts when its ID equals the trimmed, lower-cased address.
        /// The owner is looked up in the connected user's domain, and a missing owner, user or
        /// domain gives None. Only shares ranked above the current best are examined, relying on
        /// the enum's ordering.
        /// </summary>
        public SharingPermission GetMailboxSharePermission(string connectedEmailAddress, ShareConnector sharedItem, Mailbox sharedMailbox)
        {
            Domain domain = null;
            User userOwner = null;
            User userConnected = null;

            string connectedName = EvbeDex.Common.Parser.StripUserName(connectedEmailAddress);
            string connectedDomain = EvbeDex.Common.Parser.StripDomain(connectedEmailAddress);
            string connectedAddress = connectedEmailAddress.Trim().ToLowerInvariant();

            SharingPermission permission = SharingPermission.None;
            string ownerAddress = string.Format("{0}@{1}", sharedItem.OwnerUsername, connectedDomain);

            this.GetUser(ownerAddress, out userOwner);
            this.GetUser(connectedEmailAddress, out userConnected);
            this.GetDomain(connectedDomain, out domain);

            if (userOwner != null && userConnected != null && domain != null)
            {
                sharedMailbox.LoadShares(domain);
                foreach (Share shareItem in sharedMailbox.Shares)
                {
                    if (shareItem.Permission > permission)
                    {
                        if (shareItem.IsShareuserUserGroup)
                        {
                            UserGroup group = domain.UserGroups.GetUserGroup(shareItem.ID);
                            if (group != null && group.Contains(connectedName, userConnected.Security.isDomainAdmin))
                                permission = shareItem.Permission;
                        }
                        else
                        {
                            if (shareItem.ID.Trim().ToLowerInvariant() == connectedAddress)
                                permission = shareItem.Permission;
                        }
                    }
                }
            }

            return permission;
        }
        #region General Stats

        public void SaveReports()
        {
            // Writes all three report collections under the reports lock.
            lock (reportsLockObj)
            {
                ReportManager.SaveReports(DataManager.ReportsFilePath, this._favoriteReports, this._customReports, this._emailReports);
            }
        }
        
        long messageDataReceivedSinceStart = 0;
        long messageDataSentSinceStart = 0;
        
        public long MessageDataReceivedSinceStart
        {
            get { return messageDataReceivedSinceStart; }
        }
        public long MessageDataSentSinceStart
        {
            get { return messageDataSentSinceStart; }
        }

        public void AddMessageDataReceivedStat(long addAmount)
        {
            // Interlocked addition keeps concurrent updates from being lost.
            global::System.Threading.Interlocked.Add(ref messageDataReceivedSinceStart, addAmount);
        }

        public void AddMessageDataSentStat(long addAmount)
        {
            global::System.Threading.Interlocked.Add(ref messageDataSentSinceStart, addAmount);
        }

        /// <summary>
        /// Adds to the resolved domain's stats and marks the name, trimmed and lower-cased, for the
        /// next WriteDomainStats pass.
        /// </summary>
        public void AddDomainStat(string domainName, DomainStatType type, int addAmount)
        {
            Domain domain = null;

            if (!GetDomain(domainName, out domain))
                return;

            lock (domainStatsLockObj)
            {
                string domainKey = domainName.ToLowerInvariant().Trim();
                domain.AddStat(type, addAmount);
                domainStatsDict[domainKey] = true;
            }
        }

        /// <summary>
        /// User stats go straight to the domain; nothing is marked here for the stats writer.
        /// </summary>
        public void AddUserStat(string userAddress, UserStatType type, int addAmount)
        {
            string domainName = EvbeDex.Common.Parser.StripDomain(userAddress);
            string userName = EvbeDex.Common.Parser.StripUserName(userAddress);
            Domain domain = null;

            if (!GetDomain(domainName, out domain))
                return;

            domain.AddUserStat(userName, type, addAmount);
        }
        #endregion

        #region Priority Overrides
        /// <summary>
        /// Creates and loads the collection once under its lock. The property and the save method
        /// call this whenever the field is null.
        /// </summary>
        private void LoadPriorityOverrides()
        {
            lock (_priorityOverrideLockObj)
            {
                if (_priorityOverrides == null)
                {
                    _priorityOverrides = new PriorityOverrideCollection();
                    _priorityOverrides.Load(DataManager.mailRootPath);
                }
            }
        }

        public PriorityOverrideCollection PriorityOverrides
        {
            get
            {
                if (_priorityOverrides == null)
                    LoadPriorityOverrides();
                return _priorityOverrides;
            }
        }

        /// <summary>
        /// Loads the collection first if needed, then saves it to the mail root.
        /// </summary>
        public void SavePriorityOverrides()
        {
            if (_priorityOverrides == null)
                LoadPriorityOverrides();

            _priorityOverrides.Save(DataManager.mailRootPath);
        }
        #endregion

        #region Calendar Lookup
        /// <summary>
        /// Created once under its lock on first use of CalendarLookup.
        /// </summary>
        private void LoadCalendarLookup()
        {
            lock (_calendarLookupLockObj)
            {
                if (_calendarLookup == null)
                    _calendarLookup = new CalendarLookup(DataManager.mailRootPath);
            }
        }

        public CalendarLookup CalendarLookup
        {
            get
            {
                if (_calendarLookup == null)
                    LoadCalendarLookup();
                return _calendarLookup;
            }
        }
        #endregion

        #region Domain Key DNS

        /// <summary>
        /// Looks up the TXT records at selector._domainkey.domain, for example
        /// s1._domainkey.example.com. It succeeds only when exactly one record exists and that
        /// record contains the given key text. Lookup errors return false.
        /// </summary>
        public bool TestDomainKeyDns(string domainName, string selector, string publicPemKey)
        {
            try
            {
                string lookupDomain = string.Format("{0}._domainkey.{1}", selector.Trim(), domainName.Trim());
                string[] recs = TXTLookup.Lookup(lookupDomain);
                if (recs.Length != 1)
                    return false;

                foreach (string rec in recs)
                    if (rec.Contains(publicPemKey))
                        return true;

                return false;
            }
            catch
            {
                return false;
            }
        }

        #endregion

        #region LDAP

        /// <summary>
        /// Maps the configured directory type to the UserDirectory network type. Any other type,
        /// the local one included, throws ArgumentException.
        /// </summary>
        private global::EvbeDex.ZallaLio.MailStore.UserDirectory.NetworkType MatchAuthType(global::ZallaLio.Config.AuthenticationType type)
        {
            switch (type)
            {
                case global::ZallaLio.Config.AuthenticationType.MicrosoftActiveDirectory:
                    return UserDirectory.NetworkType.Microsoft;
                case global::ZallaLio.Config.AuthenticationType.NovelleDirectory:
                    return UserDirectory.NetworkType.Novell;
                default:
                    throw new System.ArgumentException("Invalid authentication type.");
            }
        }

        /// <summary>
        /// Determines whether the supplied username and password for the supplied logical address are valid.
        /// </summary>
        /// <param name="logicalAddress">The email address to test login for.</param>
        /// <param name="password">The password to test for the email account.</param>
        /// <returns>Whether the login is valid or not.</returns>
        public bool Login(string logicalAddress, string password)
        {
            User user = null;
            string[] s = logicalAddress.Split(new char[] { '@' });

            // Rejects an address without exactly one '@' before the full login check.
            if (s.Length != 2)
                return false;

            if (!Login(logicalAddress, password, out user))
                return false;

            return true;
        }

        #region Logging

        /// <summary>
        /// Appends the exception to a per-day file named with the current date under the log path.
        /// The static lock serializes writers across threads.
        /// </summary>
        public void LogError(Exception ex)
        {
            lock (logLockObj)
            {
                string filename = string.Format("{0:yyyy.MM.dd}-errorlog.log", DateTime.Now);
                using (StreamWriter writeLine = new StreamWriter(Path.Combine(Mailman.mailman.settings.PathSettings.logPath, filename), true))
                {
                    string message = "[" + DateTime.Now.ToString() + "]\r\n\r\n" + ex.ToString();
                    writeLine.Write("=======\r\n" + message + "\r\n");
                }
            }
        }
        #endregion 

        /// <summary>
        /// Checks that the user exists and that both user and domain are enabled, then
        /// authenticates either locally or against the configured directory.
        /// </summary>
        public bool Login(string userName, string password, out User user, bool isImpersonationLogin)
        {
            string[] s = userName.Split(new char[] { '@' });
            Domain domain = null;
            user = null;

            if (s.Length != 2)
                return false;

            if (!GetDomain(s[1], out domain))
                return false;

            if (!domain.GetUser(s[0], out user))
                return false;

            if (!user.Settings.isEnabled || !domain.settings.isEnabled)
                return false;

            // Local authentication
            if (user.Security.AuthType == AuthenticationType.ZallaLio)
            {
                // Local login accepts the stored password, or a non-empty temporary password whose
                // UTC expiry is still in the future. On failure the out user is cleared.
                if (user.Password == password)
                    return true;
                if (user.Settings.tempPassword != "" && user.Settings.tempPassword == password && user.Settings.tempPasswordExpUtc > DateTime.UtcNow)
                    return true;

                user = null;
                return false;
            }
            else
            {
                // Get the user directory for LDAP lookups
                UserDirectory dir = new UserDirectory(MatchAuthType(user.Security.AuthType));

                // Check login parameters
                UserDirectory.Result res = dir.AuthenticateLogin(user.Security.AuthenticatingWindowsDomain, user.UserName, password);
                if (res == UserDirectory.Result.Authenticated)
                {
                    // A password accepted by the directory is stored on the user object.
                    user.Password = password;
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Determines whether the supplied username and password for the supplied logical address are valid.
        /// </summary>
        /// <param name="userName">The email address to test login for.</param>
        /// <param name="password">The password to test for the email account.</param>
        /// <param name="user">The user corresponding to the login credentials. If the credentials are invalid the user is null.</param>
        /// <returns>Whether the login is valid or not.</returns>
        public bool Login(string userName, string password, out User user)
        {
            return Login(userName, password, out user, false);
        }
        #endregion

        #region Utilities

        /// <summary>
        /// Returns the single domain whose configured server IP equals the trimmed address. When
        /// none or more than one domain matches, it returns null, so an ambiguous IP selects no
        /// domain.
        /// </summary>
        public Domain GetDomainByIP(string localIP)
        {
            localIP = localIP.Trim();
            List<Domain> domains = this.DomainsArr;
            List<Domain> foundDomains = new List<Domain>();
            foreach (Domain d in domains)
            {
                if (d.settings.serverIP.Trim() == localIP)
                {
                    foundDomains.Add(d);
                    if (foundDomains.Count > 1)
                        return null;
                }
            }

            if (foundDomains.Count == 1)
                return foundDomains[0];

            return null;
        }

        /// <summary>
        /// Checks the trimmed address against a Hashtable of configured local IP strings. The table
        /// is rebuilt, without duplicates, whenever the number of configured addresses differs from
        /// lastIPCount.
        /// </summary>
        public bool IsLocalIP(string ipStr)
        {
            ipStr = ipStr.Trim();
            string[] ipStrArr = this.settings.LocalIPStrArr;
            bool result = false;

            lock (ipStrHT.SyncRoot)
            {
                if (ipStrArr.Length != this.lastIPCount)
                {
                    this.ipStrHT.Clear();
                    for (int i = 0; i < ipStrArr.Length; i++)
                    {
                        if (!this.ipStrHT.Contains(ipStrArr[i]))
                            this.ipStrHT.Add(ipStrArr[i], 0);
                    }
                }
                result = ipStrHT.Contains(ipStr);
            }

            return result;
        }

        private Hashtable ipStrHT = new Hashtable();
        private int lastIPCount;

        public bool IsLocalIP(IPAddress ip)
        {
            return this.IsLocalIP(ip.ToString());
        }
        #endregion

        #region Stat Cleaner
        private Thread statCleanerThread;
        private object statCleanerLockObj = new object();

        /// <summary>
        /// Starts a background CleanStats thread unless one is still running; a call during a run
        /// does nothing.
        /// </summary>
        public void RunStatCleaner()
        {
            lock (statCleanerLockObj)
            {
                if (statCleanerThread != null && statCleanerThread.IsAlive)
                    return;

                statCleanerThread = new Thread(new ThreadStart(CleanStats));
                statCleanerThread.IsBackground = true;
                statCleanerThread.Start();
            }
        }

        /// <summary>
        /// Deletes old user and domain statistics for each domain as the cleaner settings direct,
        /// using the configured month ages and a fixed two-month truncate date. A domain that fails
        /// is skipped. If KillThreads stops the run partway, the number of cleaned domains is saved
        /// as progress. A full run records the completion date and resets progress.
        /// </summary>
        private void CleanStats()
        {
            int domainCount = 0;
            Domain[] domains = this.DomainsArr.ToArray();
            DateTime autoDeleteDomainStatDate = DateTime.Now.AddMonths(-settings.StatCleanerSettings.statCleanerAutoDeleteDomainStatsMonths);
            DateTime autoDeleteDomainTruncateDate = DateTime.Now.AddMonths(-2);
            DateTime autoDeleteUserStatDate = DateTime.Now.AddMonths(-settings.StatCleanerSettings.statCleanerAutoDeleteUserStatsMonths);
            DateTime autoDeleteUserTruncateDate = DateTime.Now.AddMonths(-2);
            bool wasNotStopped = true;
            foreach (Domain domain in domains)
            {
                try
                {
                    if (settings.StatCleanerSettings.statCleanerAutoDeleteUserStats)
                        domain.CleanUserStatFiles(autoDeleteUserStatDate, autoDeleteUserTruncateDate);
                    if (settings.StatCleanerSettings.statCleanerAutoDeleteDomainStats)
                        domain.StatManager.CleanStatFiles(autoDeleteDomainStatDate, autoDeleteDomainTruncateDate);
                    domainCount++;
                }
                catch { }

                if (!this.isRunning)
                {
                    wasNotStopped = false;
                    break;
                }
            }
            if (wasNotStopped)
            {
                settings.StatCleanerSettings.statCleanerLastCompletionDate = DateTime.Now;
                settings.StatCleanerSettings.statCleanerProgress_Domains = 0;
                settings.StatCleanerSettings.statCleanerProgress_Users = 0;
                settings.Save();
            }
            else
            {
                settings.StatCleanerSettings.statCleanerProgress_Domains = domainCount;
                settings.Save();
            }
        }
        #endregion

        public bool isRunning = true;

        #region Stat Writer

        /// <summary>
        /// Copies the marked names under the lock, then writes domain and user stats for each
        /// without holding it. Names that no longer resolve are unmarked. Names that resolve stay
        /// marked, so their domains are written again on later passes. Stops early once isRunning
        /// is cleared.
        /// </summary>
        private void WriteDomainStats()
        {
            List<string> domainList = new List<string>();
            Domain domain = null;

            lock (domainStatsLockObj)
            {
                domainList = new List<string>(domainStatsDict.Keys);
            }

            foreach (string domainKey in domainList)
            {
                try
                {
                    if (GetDomain(domainKey, out domain))
                    {
                        domain.WriteStats();
                        domain.WriteUserStats();
                    }
                    else
                    {
                        lock (domainStatsLockObj)
                            domainStatsDict.Remove(domainKey);
                    }
                }
                catch { }

                if (!isRunning)
                    break;
            }
        }

        /// <summary>
        /// The first stats write happens one minute after construction, and every three minutes
        /// after that.
        /// </summary>
        private DateTime nextStatWriteTime = DateTime.Now.AddMinutes(1);
        private DateTime lastBayesianUpdate = DateTime.Now;


        /// <summary>
        /// Loop of the background stats thread. About every ten seconds (40 sleeps of 250 ms, cut
        /// short once isRunning is cleared) it writes stats when due, checks for a Bayesian update
        /// when the hour has changed, and runs the mailbox cleaner. Each step swallows its own
        /// errors so the loop keeps going.
        /// </summary>
        private void StatsHandler()
        {
            while (isRunning)
            {
                try
                {
                    if (System.DateTime.Now > nextStatWriteTime)
                    {
                        try
                        {
                            // The next due time is set before writing, so a slow or failing write
                            // does not retrigger on the very next loop.
                            nextStatWriteTime = DateTime.Now.AddMinutes(3);
                            WriteDomainStats();
                        }
                        catch
                        {
                        }
                    }
                    int j = 0;
                    for (j = 0; j < 40; j++)
                    {
                        if (isRunning)
                            Thread.Sleep(250);
                    }
                    try
                    {
                        if (lastBayesianUpdateHour != System.DateTime.Now.Hour)
                        {
                            UpdateBayesianFiltering();
                        }
                    }
                    catch { }
                    try
                    {
                        mailboxCleaner.Clean();
                    }
                    catch { }
                }
                catch
                {
                }
            }
            
        }

        /// <summary>
        /// Retrains only when six hours have passed since the last update and enough samples are
        /// queued. Ham and spam counts must each reach the threshold, and type-1 spam must reach
        /// half of it (integer division). A threshold of 1000 needs 1000 ham, 1000 spam and 500
        /// type-1 spam. The current hour is recorded at the end, so the check runs about once per
        /// hour.
        /// </summary>
        private void UpdateBayesianFiltering()
        {
            TimeSpan ts = DateTime.Now - lastBayesianUpdate;

            bool update = false;

            if (ts.TotalHours >= 6)
            {
                int hamCount = 0;
                int spamCount = 0;
                int spam1Count = 0;
                string[] fileArr;


                if (Directory.Exists(DataManager.BayesianType1HamPath))
                {
                    fileArr = Directory.GetFiles(DataManager.BayesianType1HamPath);
                    hamCount += fileArr.Length;
                }

                if (Directory.Exists(DataManager.BayesianType2HamPath))
                {
                    fileArr = Directory.GetFiles(DataManager.BayesianType2HamPath);
                    hamCount += fileArr.Length;
                }

                if (Directory.Exists(DataManager.BayesianType3HamPath))
                {
                    fileArr = Directory.GetFiles(DataManager.BayesianType3HamPath);
                    hamCount += fileArr.Length;
                }

                if (Directory.Exists(DataManager.BayesianType1SpamPath))
                {
                    fileArr = Directory.GetFiles(DataManager.BayesianType1SpamPath);
                    spam1Count = fileArr.Length;
                    spamCount += fileArr.Length;
                }

                if (Directory.Exists(DataManager.BayesianType2SpamPath))
                {
                    fileArr = Directory.GetFiles(DataManager.BayesianType2SpamPath);
                    spamCount += fileArr.Length;
                }



                if (hamCount >= settings.spamCheckBayesian.ProcessBayesianStatsThreshold
                    &&
                    spamCount >= settings.spamCheckBayesian.ProcessBayesianStatsThreshold
                    &&
                    spam1Count >= settings.spamCheckBayesian.ProcessBayesianStatsThreshold / 2)

                    update = true;
            }

            if (update)
            {
                // The update time is recorded as soon as the thresholds pass, even if no updater
                // is started.
                lastBayesianUpdate = DateTime.Now;
                if (this.bayesianFilterThread == null || !this.bayesianFilterThread.IsAlive)
                {
                    // The spam and ham folders go to the updater, which writes to the temp
                    // statistics path. Completion comes back through bfu_updateCompletionEvent.
                    BayesianFilterUpdater bfu = new BayesianFilterUpdater(this.BayesianFilter, new string[] { DataManager.BayesianType1SpamPath, DataManager.BayesianType2SpamPath },
                        new string[] { DataManager.BayesianType1HamPath, DataManager.BayesianType2HamPath, DataManager.BayesianType3HamPath },
                            DataManager.BayesianStatFileTempPath, 3000);
                    bfu.updateCompletionEvent += new UpdateCompletionDelegate(this.bfu_updateCompletionEvent);
                    bfu.DoUpdate(false);
                }
            }

            lastBayesianUpdateHour = System.DateTime.Now.Hour;
        }

        /// <summary>
        /// When the updater produced a temp file, rotates the backups (copy 2 deleted, copy 1 to
        /// copy 2, current to copy 1) and installs the temp file as current. It then reloads the
        /// filter, empties the sample folders and resets the update counters and flags. Without a
        /// temp file nothing changes.
        /// </summary>
        private void bfu_updateCompletionEvent()
        {

            if (File.Exists(DataManager.BayesianStatFileTempPath))
            {
                //Handle failover procedures

                if (File.Exists(DataManager.BayesianStatFilePathCopy2))
                    File.Delete(DataManager.BayesianStatFilePathCopy2);
                if (File.Exists(DataManager.BayesianStatFilePathCopy1))
                    File.Move(DataManager.BayesianStatFilePathCopy1, DataManager.BayesianStatFilePathCopy2);
                if (File.Exists(DataManager.BayesianStatFilePath))
                    File.Move(DataManager.BayesianStatFilePath, DataManager.BayesianStatFilePathCopy1);

                File.Move(DataManager.BayesianStatFileTempPath, DataManager.BayesianStatFilePath);

                this.BayesianFilter.Reload();

                CleanBayesianStatFolders();

                this.bayesianUpdate_HamType1Count = this.bayesianUpdate_HamType2Count = this.bayesianUpdate_HamType3Count = this.bayesianUpdate_SpamType1Count = this.bayesianUpdate_SpamType2Count = -1;
                mailman.bayesianUpdate_HamType1Full = mailman.bayesianUpdate_HamType2Full = mailman.bayesianUpdate_HamType3Full = mailman.bayesianUpdate_SpamType1Full = mailman.bayesianUpdate_SpamType2Full = false;
            }
        }

        /// <summary>
        /// Makes the next StatsHandler pass check for an update: hour -1 never matches, and the
        /// last update is set seven hours back, past the six-hour gate. The sample thresholds still
        /// apply.
        /// </summary>
        public void UpdateStats()
        {
            this.lastBayesianUpdate = DateTime.Now - new TimeSpan(7, 0, 0);
            this.lastBayesianUpdateHour = -1;
        }

        /// <summary>
        /// Deletes every file in the five sample folders after a successful update. Files that
        /// cannot be deleted are skipped.
        /// </summary>
        private void CleanBayesianStatFolders()
        {
            string[] fileArr = new string[0];

            if (Directory.Exists(DataManager.BayesianType1SpamPath))
            {
                fileArr = Directory.GetFiles(DataManager.BayesianType1SpamPath);
                foreach (string filename in fileArr)
                {
                    try { File.Delete(filename); }
                    catch { }
                }
            }

            if (Directory.Exists(DataManager.BayesianType2SpamPath))
            {
                fileArr = Directory.GetFiles(DataManager.BayesianType2SpamPath);
                foreach (string filename in fileArr)
                {
                    try { File.Delete(filename); }
                    catch { }
                }
            }

            if (Directory.Exists(DataManager.BayesianType1HamPath))
            {
                fileArr = Directory.GetFiles(DataManager.BayesianType1HamPath);
                foreach (string filename in fileArr)
                {
                    try { File.Delete(filename); }
                    catch { }
                }
            }

            if (Directory.Exists(DataManager.BayesianType2HamPath))
            {
                fileArr = Directory.GetFiles(DataManager.BayesianType2HamPath);
                foreach (string filename in fileArr)
                {
                    try { File.Delete(filename); }
                    catch { }
                }
            }

            if (Directory.Exists(DataManager.BayesianType3HamPath))
            {
                fileArr = Directory.GetFiles(DataManager.BayesianType3HamPath);
                foreach (string filename in fileArr)
                {
                    try { File.Delete(filename); }
                    catch { }
                }
            }
        }

        #endregion

        /// <summary>
        /// Only clears isRunning. The stats loop, stat cleaner and stats writer stop at their next
        /// check of it; no thread is joined.
        /// </summary>
        public void KillThreads()
        {
            isRunning = false;
        }


        #region Garbage Collection

        /// <summary>
        /// Two collect-and-wait rounds, so objects held for finalization in the first round can be
        /// reclaimed in the second.
        /// </summary>
        public void ForceGarbageCollection()
        {
            try
            {
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
            catch { }
        }
        #endregion

        #region Mailbox Retrieval Cache Saving

        /// <summary>
        /// Writes the POP retrieval cache to disk through DataManager. The three savers below do
        /// the same for their own caches.
        /// </summary>
        public void SavePopRetrievalCache()
        {
            DataManager.SavePopRetreivalUserCache(this.popRetrievalUserCache);
        }


        public void SaveImapRetrievalCache()
        {
            DataManager.SaveImapRetreivalUserCache(this.imapRetrievalUserCache);
        }

        public void SaveExchangeRetrievalCache()
        {
            DataManager.SaveExchangeRetreivalUserCache(this.exchangeRetrievalUserCache);
        }

        public void SaveGmailRetrievalCache()
        {
            DataManager.SaveGmailRetreivalUserCache(this.gmailRetrievalUserCache);
        }

        #endregion

        #region Privates

        /// <summary>
        /// Resolves a user address to that user's mailbox path. Returns false with an empty path
        /// when the address, domain or user is missing.
        /// </summary>
        private bool GetMailboxPathFromLogicalAddress(string logicalAddress, out string mailboxPath)
        {
            Domain domain = null;
            User user = null;
            string[] s = logicalAddress.Split(new char[] { '@' });

            mailboxPath = "";

            if (s.Length != 2)
                return false;

            if (!GetDomain(s[1], out domain))
                return false;

            if (!domain.GetUser(s[0], out user))
                return false;

            mailboxPath = user.MailboxPath;
            return true;
        }

        private string StripEmail(string emailLine)
        {
            int startAddress = emailLine.IndexOf("<");
            if (startAddress != -1)
            {
                emailLine = emailLine.Substring(startAddress + 1).Replace(">", "");
            }

            return emailLine.Trim();
        }

        private string StripDomain(string email)
        {
            int pos = email.LastIndexOf('@');
            if (pos != -1)
                return email.Substring(pos + 1);
            return email;
        }

        #endregion

        #region Singleton Instance

        /// <summary>
        /// Singleton method used to get global object
        /// </summary>
        /// <returns>Instance of the globl mailman object</returns>
        public static Mailman Get()
        {
            // Creates the instance under a lock on the first call. If the constructor throws, the
            // exception is discarded, null is returned, and the next call tries again.
            lock (loadMailboxLockObj)
            {
                try
                {
                    if (mailman == null)
                        mailman = new Mailman();
                }
                catch (Exception ex)
                {
                    string msg = ex.Message;
                }
            }

            return mailman;
        }

        #endregion Singleton Instance
    }
}
