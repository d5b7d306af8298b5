using System;
using ZallaLio.Config.Delivery;

namespace ZallaLio.RemoteInterface.DataClasses
{
    /// <summary>
    /// This class holds information about the global mail settings
    /// </summary>
    [Serializable]
    public class GlobalMailSettingsData
    {
        /// <summary>
        /// Path where mail exists
        /// </summary>
        public string rootMailPath;
        /// <summary>
        /// First DNS server
        /// </summary>
        public string dns1;
        /// <summary>
        /// Second DNS server
        /// </summary>
        public string dns2;
        /// <summary>
        /// Is this server allowed to relay?
        /// </summary>
        public bool relay;
        /// <summary>
        /// Are support links enabled on the interface
        /// </summary>
        public bool sideBarHelpEnabled;
        /// <summary>
        /// The restriction level that
        /// controls the catch-all feature.
        /// </summary>
        public CatchAllRestrictionLevel caRestrictionLevel;
        /// <summary>
        /// The restriction level that determines
        /// when auto-responses are evaluated.
        /// </summary>
        public AutoResponseRestrictionLevel arRestrictionLevel;
        /// <summary>
        /// The restriction level that determines
        /// when the contentfiltering bounces are
        /// sent.
        /// </summary>
        public ContentFilterBounceRestrictionLevel cfBounceRestrictionLevel;
        /// <summary>
        /// Relay option
        /// </summary>
        public RelayOptionType relayOption;
        /// <summary>
        /// Minutes between retry attempts
        /// </summary>
        public int relayRetryWait1;
        /// <summary>
        /// Minutes between retry attempts
        /// </summary>
        public int relayRetryWait2;
        /// <summary>
        /// Minutes between retry attempts
        /// </summary>
        public int relayRetryWait3;
        /// <summary>
        /// Minutes between retry attempts
        /// </summary>
        public int relayRetryWait4;
        /// <summary>
        /// Where to put messages when spooled
        /// </summary>
        public string spoolPath;
        /// <summary>
        /// Where to put log files
        /// </summary>
        public string logPath;
        /// <summary>
        /// Where to put deleted messages
        /// </summary>
        public string archivePath;
        /// <summary>
        /// Name of this server
        /// </summary>
        public string hostName;
        /// <summary>
        /// Max SMTP Threads to allow running
        /// </summary>
        public int maxSmtpThreads;
        /// <summary>
        /// Max POP Threads to allow running
        /// </summary>
        public int maxPopThreads;
        /// <summary>
        /// Max IMAP Threads
        /// </summary>
        public int maxImapThreads;
        /// <summary>
        /// [LDAP] Maximum amount of allowable LDAP threads running
        /// </summary>
        public int LDAP_MaxThreads;
        /// <summary>
        /// Max size of incoming message to accept
        /// </summary>
        public int maxMessageSizeInMB;
        /// <summary>
        /// Is the SMTP session timeout enabled?
        /// </summary>
        public bool smtpSessionTimeoutEnabled;
        /// <summary>
        /// SMTP timeout allowed in Seconds
        /// </summary>
        public int smtpSessionTimeout;
        /// <summary>
        /// SMTP timeout allowed in Seconds
        /// </summary>
        public int smtpSessionIdleTimeout;
        /// <summary>
        /// SMTP command idle timeout
        /// </summary>
        public int smtpCommandIdleTimeout;
        /// <summary>
        /// Max number of bad commands until the client is disconnected
        /// </summary>
        public int smtpMaxBadCommands;
        /// <summary>
        /// Maximum number of hops a message can accept before conisdered a loop
        /// </summary>
        public int smtpMaxHopCount;
        /// <summary>
        /// Max. number of consecutive bad recipients before disconnect 
        /// </summary>
        public int MaxBadConsecutiveRecipients;
        /// <summary>
        /// Are users allowed to VRFY users?
        /// </summary>
        public bool smtpEnableVrfy;
        /// <summary>
        /// Are users allowed to EXPN lists?
        /// </summary>
        public bool smtpEnableExpn;
        /// <summary>
        /// Message to display when a client connects
        /// </summary>
        public string smtpHelloMessage;
        /// <summary>
        /// Max time allowed for POP connection idle time.
        /// </summary>
        public int popCommandIdleTimeoutInMinutes;
        /// <summary>
        /// Is the POP Command Idle Timeout enabled?
        /// </summary>
        public bool popCommandIdleTimeoutEnabled;
        /// <summary>
        /// Max number of bad commands until the client is disconnected
        /// </summary>
        public int popMaxBadCommands;
        /// <summary>
        /// Message to display when a client connects
        /// </summary>
        public string popHelloMessage;
        /// <summary>
        /// Email address of the postmaster
        /// </summary>
        public string postMasterMailbox;
        /// <summary>
        /// Max time allowed for IMAP connection idle time.
        /// </summary>
        public int imapCommandIdleTimeoutInMinutes;
        /// <summary>
        /// Is the IMAP Command Idle Timeout enabled?
        /// </summary>
        public bool imapCommandIdleTimeoutEnabled;
        /// <summary>
        /// [LDAP] Max LDAP session idle timeout
        /// </summary>
        public int LDAP_SessionIdleTimeout;
        /// <summary>
        /// [LDAP] Max LDAP command idle timeout
        /// </summary>
        public int LDAP_CommandIdleTimeout;
        /// <summary>
        /// Max number of bad commands until the client is disconnected
        /// </summary>
        public int imapMaxBadCommands;
        /// <summary>
        /// Message to display when a client connects
        /// </summary>
        public string imapHelloMessage;
        /// <summary>
        /// Max number of threads allowed running at the same time
        /// </summary>
        public int maxRelayThreads;
        /// <summary>
        /// Number of miliseconds between messages
        /// </summary>
        public int relayInterval;
        /// <summary>
        /// In seconds
        /// </summary>
        public int deliveryCommandTimeout;
        /// <summary>
        /// -1 for Never
        /// </summary>
        public int relayToGatewayOnRetry;
        /// <summary>
        /// IP or DNS Name of server to relay email to
        /// </summary>
        public string relayGateway;
        /// <summary>
        /// Log level
        /// </summary>
        public int logLevel;
        /// <summary>
        /// SMTP log level
        /// </summary>
        public int smtpLogLevel;
        /// <summary>
        /// IMAP log level
        /// </summary>
        public int imapLogLevel;
        /// <summary>
        /// POP log level
        /// </summary>
        public int popLogLevel;
        /// <summary>
        /// [LDAP] log level
        /// </summary>
        public int LDAP_LogLevel;
        /// <summary>
        /// Log Level for Delivery Services
        /// </summary>
        public int deliveryLogLevel;
        /// <summary>
        /// Should log information be written to the actual file on every enter
        /// </summary>
        public bool logFlushEveryLine;
        /// <summary>
        /// Spam check timeout (seconds)
        /// </summary> 
        public int spamCheckTimeout;
        /// <summary>
        /// Option of what to do when a bounce/delayed message bounces
        /// </summary>
        public DoubleBounceOptionType doubleBounceOption;
        /// <summary>
        /// Minutes between retry attempts
        /// </summary>
        [Obsolete("Replaced with relayRetryWait1-4")]
        public int timeBetweenRetriesInMinutes;
        /// <summary>
        /// Minutes
        /// </summary>
        public int mailboxCacheTimeout;
        /// <summary>
        /// Minutes
        /// </summary>
        public int messageCacheTimeout;
        /// <summary>
        /// Directory that virus messages are put into
        /// </summary>
        public string virusQuarentineDirectory;
        /// <summary>
        /// Path and filename to run external command
        /// </summary>
        public string virusCommandPath;
        /// <summary>
        /// Should we run an external command?
        /// </summary>
        public bool virusCommandEnabled;
        /// <summary>
        /// Action to take when receiving message that contains a virus
        /// </summary>
        public VirusActionOption virusAction;
        /// <summary>
        /// Virus scanner
        /// </summary>
        public VirusScannerType virusScanner;
        /// <summary>
        /// Should we run a command on new messages in the spool?
        /// </summary>
        public bool runExecutableOnSpoolMessages;
        /// <summary>
        /// Command line to have executed on new messages in the spool
        /// </summary>
        public string spoolExecutableCmdLine;
        /// <summary>
        /// Timeout to give when executing against spool message
        /// </summary>
        public int spoolExecutableTimeOut;
        /// <summary>
        /// Should the command be visible when executed?
        /// </summary>
        public bool spoolExecutableVisible;
        /// <summary>
        /// Specifies how often to cleanup log files in minutes. 0 cleaning disabled. 
        /// </summary>
        public int logCleaningInterval;
        /// <summary>
        /// The IP to listen on for the submission port.
        /// If left blank will listen on all adapters
        /// </summary>
        public string SubPortIP;
        /// <summary>
        /// Is the submission port enabled?
        /// </summary>
        public bool SubEnabled;
        /// <summary>
        /// The port to listen on for submission port.
        /// </summary>
        public int SubPort;
        /// <summary>
        /// The number of spool subSpools to use for the entire server
        /// </summary>
        public int spoolSubSpools;
        /// <summary>
        /// The number of items to show per page
        /// </summary>
        public int pageSize;
        /// <summary>
        /// Should the 3.5 new features be shown?
        /// </summary>
        public bool showNewFeatures3_5; 
        /// <summary>
        /// Temporary IP blocking settings
        /// </summary>
        public TemporaryIPBlockingData d;
        /// <summary>
        /// Should we allow users to set this up as a smarthost?
        /// </summary>
        public bool enableAsSmarthost;
        /// <summary>
        /// Do SMTP authenticated senders bypass the relay restrictions?
        /// </summary>
        public bool smtpAuthBypassRelay;
        /// <summary>
        /// Are System responses exempt from catchall processing by default?
        /// </summary>
        public bool allowSystemResponsesToCatchallMessages;
        /// <summary>
        /// Should we skip spam filtering for inner domain messages?
        /// </summary>
        public bool skipIntraDomainSpamFiltering;
        /// <summary>
        /// Should we archive all incoming messages?
        /// </summary>
        public bool archiveAllIncomingMessages;
        /// <summary>
        /// Should we archive all outgoing messages?
        /// </summary>
        public bool archiveAllOutgoingMessages;
        /// <summary>
        /// List of extra IPs/domains/senders to skip authentication
        /// </summary>
        public string[] smtpAuthBypassList;

        //Defaults
        /// <summary>
        /// Default: Should the forwarding blacklist be bypassed.
        /// </summary>
        public bool defaultBypassForwardBlackList;
        /// <summary>
        /// Specify that users must authenticate before sending email.
        /// </summary>
        public bool defaultSmtpAuthenticationRequired;
        /// <summary>
        /// Default: Should we allow users to create unlimited auto-responders by default.
        /// </summary>
        public bool defaultAllowUnlimitedAutoResponders;
        /// <summary>
        /// Default port that IMAP listens on for connections
        /// </summary>
        public int defaultImapPort;
        /// <summary>
        /// Default port for [LDAP]
        /// </summary>
        public int LDAP_Port;
        /// <summary>
        /// Default IP address for binding.  Blank is "ANY"
        /// </summary>
        public string defaultIp;
        /// <summary>
        /// Default port that SMTP listens on for connections
        /// </summary>
        public int defaultSmtpPort;
        /// <summary>
        /// Default port that Alt SMTP listens on for connections
        /// </summary>
        public int defaultAltSmtpPort;
        /// <summary>
        /// Default port that POP listens on for connections
        /// </summary>
        public int defaultPopPort;
        /// <summary>
        /// Default amount of recipients to accept per email
        /// </summary>
        public int defaultMaxRecipients;
        /// <summary>
        /// Default maximum size value for users and new domains
        /// </summary>
        public int defaultMaxMessageSize;
        /// <summary>
        /// Default mailbox size limit
        /// </summary>
        public int defaultMaxMailboxSize;
        /// <summary>
        /// Max users that can be added to a domain
        /// </summary>
        public int defaultMaxDomainUsers;
        /// <summary>
        /// Max size for whole domain
        /// </summary>
        public int defaultMaxDomainSize;
        /// <summary>
        /// Max user aliases allowed per account
        /// </summary>
        public int defaultMaxAliases;
        /// <summary>
        /// Max domain aliases allowed per domain
        /// </summary>
        public int defaultMaxDomainAliases;
        /// <summary>
        /// Max # of lists to allow
        /// </summary>
        public int defaultMaxLists;
        /// <summary>
        /// Max # of Instant Messenger users
        /// </summary>
        public int defaultMaxIMUsers;
        /// <summary>
        /// Show Alias menu by default
        /// </summary>
        public bool defaultShowDomainAliasMenu;
        /// <summary>
        /// Show Spam Menu by Default
        /// </summary>
        public bool defaultShowSpamMenu;
        /// <summary>
        /// Show Content Filtering menu by default
        /// </summary>
        public bool defaultShowContentFilteringMenu;
        /// <summary>
        /// Show domain stats by default
        /// </summary>
        public bool defaultShowStatsMenu;
        /// <summary>
        /// Show Mailing Lists by default
        /// </summary>
        public bool defaultShowListMenu;
        /// <summary>
        /// Show IM by default
        /// </summary>
        public bool defaultShowIMMenu;
        /// <summary>
        /// Should Calendars be shared by default?
        /// </summary>
        public bool defaultSharedCal;
        /// <summary>
        /// Should Contacts be shared by default
        /// </summary>
        public bool defaultSharedContact;
        /// <summary>
        /// Should Folders be shared by default?
        /// </summary>
        public bool defaultSharedFolder;
        /// <summary>
        /// Should Tasks be shared by default?
        /// </summary>
        public bool defaultSharedTasks;
        /// <summary>
        /// Should the Global Address Book be shared by default
        /// </summary>
        public bool defaultSharedGAL;
        /// <summary>
        /// [LDAP] Default user option on whether users are allowed to opt out of the GAL
        /// </summary>
        public bool LDAP_DisallowOptOut;
        /// <summary>
        /// The default skin
        /// </summary>
        public string defaultSkin;
        /// <summary>
        /// Whether or not we allow the setting of a custom skin for domains.
        /// </summary>
        public bool allowSkinSettingForDomains;

        /// <summary>
        /// Global spam check to enable/disable reverse DNS check.
        /// </summary>
        public bool spamCheckReverseDnsEnabled;
        /// <summary>
        /// Gobal weight for reverse DNS check.
        /// </summary>
        public int spamCheckReverseDnsWeight;
        /// <summary>
        /// Global spam check to enable/disable bayesian filtering.
        /// </summary>
        public bool spamCheckBayesianFilteringEnabled;
        /// <summary>
        /// Global weight for bayesian filtering.
        /// </summary>
        public int spamCheckBayesianFilteringWeight;
        /// <summary>
        /// Global SPF check settings.
        /// </summary>
        public SPF_SettingsData spfSettings;
        /// <summary>
        /// Global spam check to enable/disable sender verification.
        /// </summary>
        [Obsolete("Verify Sender is no longer a supported option due to its ineffectiveness")]
        public bool spamCheckVerifySenderEnabled;
        /// <summary>
        /// Whether or not we allow the domain to override the RBL settings.
        /// </summary>
        public bool spamCheckAllowDomainOverride;
        /// <summary>
        /// Whether or not we allow the user to override the RBL user settings.
        /// </summary>
        public bool spamCheckAllowUserOverride;

        /// <summary>
        /// Global weight for low spam level.
        /// </summary>
        public int spamLevelLowWeight;
        /// <summary>
        /// Global weight for medium spam level.
        /// </summary>
        public int spamLevelMedWeight;
        /// <summary>
        /// Global weight for high spam level.
        /// </summary>
        public int spamLevelHighWeight;

        /// <summary>
        /// Global action for low spam level.
        /// </summary>
        public ContentFilterAction2 spamLevelLowAction;
        /// <summary>
        /// Global action for medium spam level.
        /// </summary>
        public ContentFilterAction2 spamLevelMedAction;
        /// <summary>
        /// Global action for high spam level.
        /// </summary>
        public ContentFilterAction2 spamLevelHighAction;

        /// <summary>
        /// The max amount of MB to use for bayesian feedback stats.
        /// </summary>
        public int spamMaxMBForBayesianStats;
        /// <summary>
        /// The spam count threshold below which we want to use real spam
        /// messages in training before resorting to the default messages.
        /// </summary>
        public int spamProcessBayesianStatsThreshold;

        /// <summary>
        /// Whether or not we allow the domain to create it's own auto-clean settings.
        /// </summary>
        public bool autoCleanAllowDomainOverride;
        /// <summary>
        /// Global auto-clean settings.
        /// </summary>
        public AutoCleanSetting[] autoCleanGlobalSettings;
        
        /// <summary>
        /// OutboundDeliveryBindings containing allowable IP/Smtp settings for domains/users when sending outbound email.
        /// </summary>
        public System.Collections.ArrayList OutboundDeliveryBindings;

        /// <summary>
        /// The default OutboundDeliveryBinding identifier.
        /// </summary>
        public string DefaultOutboundDeliveryBinding;

        /// <summary>
        /// Whether or not to allow users to edit their outgoing IP binding (must use an IWC that supports this as well).
        /// </summary>
        public OutboundDeliveryBindingOption outboundDeliveryBinding;

        /// <summary>
        /// Constructor to set defaults
        /// </summary>
        public GlobalMailSettingsData()
        {
            // Fixed absolute Windows path; every other path field below starts empty, so this is
            // the only location the server has before the settings are edited.
            rootMailPath = @"c:\ZallaLio\Domains";
            dns1 = "";
            dns2 = "";
            // Relaying is on by default, but relayOption narrows it to local users only.
            relay = true;
            sideBarHelpEnabled = true;
            caRestrictionLevel = CatchAllRestrictionLevel.Disabled;
            arRestrictionLevel = AutoResponseRestrictionLevel.Enabled;
            cfBounceRestrictionLevel = ContentFilterBounceRestrictionLevel.Enabled;
            relayOption = RelayOptionType.LocalUsers;
            // The four waits are used in order, one before each retry. If each wait starts when
            // the previous attempt fails, the retries come 15, 45, 105 and 195 minutes after the
            // first failure. That puts the fourth retry 3 h 15 min after the first failure.
            relayRetryWait1 = 15;
            relayRetryWait2 = 30;
            relayRetryWait3 = 60;
            relayRetryWait4 = 90;
            spoolPath = "";
            logPath = "";
            archivePath = "";
            hostName = "";
            // Zero is the default for all four thread limits (SMTP, POP, IMAP, LDAP), so they
            // share the same meaning of zero.
            maxSmtpThreads = 0;
            maxPopThreads = 0;
            maxImapThreads = 0;
            LDAP_MaxThreads = 0;
            // Measured in megabytes. 30 MB is 30 × 1024 × 1024 = 31,457,280 bytes if a megabyte
            // means 1024 × 1024 bytes.
            maxMessageSizeInMB = 30;
            // The session timeout value of 15 is kept even while this flag is false. Enabling the
            // flag alone applies a 15-second limit.
            smtpSessionTimeoutEnabled = false;
            smtpSessionTimeout = 15;
            smtpSessionIdleTimeout = 0;
            smtpCommandIdleTimeout = 0;
            smtpMaxBadCommands = 0;
            smtpMaxHopCount = 20;
            MaxBadConsecutiveRecipients = 20;
            smtpEnableVrfy = false;
            smtpEnableExpn = false;
            smtpHelloMessage = "";
            // The POP timeout value and its enable flag both start off. The IMAP pair below
            // follows the same pattern.
            popCommandIdleTimeoutInMinutes = 0;
            popCommandIdleTimeoutEnabled = false;
            popMaxBadCommands = 0;
            popHelloMessage = "";
            postMasterMailbox = "";
            imapCommandIdleTimeoutInMinutes = 0;
            imapCommandIdleTimeoutEnabled = false;
            LDAP_SessionIdleTimeout = 0;
            LDAP_CommandIdleTimeout = 0;
            imapMaxBadCommands = 0;
            imapHelloMessage = "";
            maxRelayThreads = 0;
            // Milliseconds, so 15000 is a 15-second pause between messages.
            relayInterval = 15000;
            // Seconds, per the field's own comment.
            deliveryCommandTimeout = 60;
            // -1 is the documented "never" value. The relayGateway below is left empty to match.
            relayToGatewayOnRetry = -1;
            relayGateway = "";
            // All six log levels share the same starting value, so the overall and per-protocol
            // logs start at one level.
            logLevel = 1000;
            smtpLogLevel = 1000;
            imapLogLevel = 1000;
            popLogLevel = 1000;
            LDAP_LogLevel = 1000;
            deliveryLogLevel = 1000;
            logFlushEveryLine = true;
            // Seconds. A 2-second limit caps how long one spam check can hold up a message.
            spamCheckTimeout = 2;
            doubleBounceOption = DoubleBounceOptionType.Delete;
            // The replacement values are the four relayRetryWait fields above. This field is still
            // given a value of 30 minutes for anything that still reads it.
            timeBetweenRetriesInMinutes = 30;
            // Both cache timeouts are in minutes. Mailboxes stay cached for twice as long as
            // messages (10 vs 5).
            mailboxCacheTimeout = 10;
            messageCacheTimeout = 5;
            virusQuarentineDirectory = "";
            virusCommandPath = "";
            virusCommandEnabled = false;
            // The action is set to InformSender, but virusScanner is None, so the action has
            // nothing to act on until a scanner is chosen.
            virusAction = VirusActionOption.InformSender;
            virusScanner = VirusScannerType.None;
            runExecutableOnSpoolMessages = false;
            spoolExecutableCmdLine = "";
            // The spool command timeout is set even though runExecutableOnSpoolMessages is false,
            // so turning the flag on uses this 5 straight away.
            spoolExecutableTimeOut = 5;
            spoolExecutableVisible = false;
            // 0 disables log cleaning. A positive value is the interval in minutes.
            logCleaningInterval = 0;
            // An empty IP means the submission port listens on all adapters. 587 is the standard
            // message submission port, used only once SubEnabled is set.
            SubPortIP = "";
            SubEnabled = false;
            SubPort = 587;
            spoolSubSpools = 0;
            pageSize = 15;
            showNewFeatures3_5 = true;
            enableAsSmarthost = false;
            // Authenticated SMTP senders skip relay restrictions by default. This works together
            // with relayOption above.
            smtpAuthBypassRelay = true;
            allowSystemResponsesToCatchallMessages = false;
            skipIntraDomainSpamFiltering = true;
            archiveAllIncomingMessages = false;
            archiveAllOutgoingMessages = false;

            // Collections start as empty instances rather than null. Code reading a fresh object
            // can then enumerate them without a null check.
            smtpAuthBypassList = new string[] { };
            defaultBypassForwardBlackList = false;
            defaultSmtpAuthenticationRequired = false;
            defaultAllowUnlimitedAutoResponders = true;
            // 143, 389, 25 and 110 are the standard IMAP, LDAP, SMTP and POP3 ports.
            defaultImapPort = 143;
            LDAP_Port = 389;
            // An empty string binds to any address, per the field's comment.
            defaultIp = "";
            defaultSmtpPort = 25;
            defaultAltSmtpPort = 0; //a value of 0 means that the feature is disabled.
            defaultPopPort = 110;
            // Every per-domain default limit in this block starts at 0, so new domains and users
            // inherit the same value for each of them.
            defaultMaxRecipients = 0;
            defaultMaxMessageSize = 0;
            defaultMaxMailboxSize = 0;
            defaultMaxDomainUsers = 0;
            defaultMaxDomainSize = 0;
            defaultMaxAliases = 0;
            defaultMaxDomainAliases = 0;
            defaultMaxLists = 0;
            defaultMaxIMUsers = 0;
            // Of the menu defaults, only the lists and IM menus start hidden. Every sharing
            // default starts off.
            defaultShowDomainAliasMenu = true;
            defaultShowSpamMenu = true;
            defaultShowContentFilteringMenu = true;
            defaultShowStatsMenu = true;
            defaultShowListMenu = false;
            defaultShowIMMenu = false;
            defaultSharedCal = false;
            defaultSharedContact = false;
            defaultSharedFolder = false;
            defaultSharedTasks = false;
            defaultSharedGAL = false;
            // Users are not allowed to opt out of the global address list by default, even though
            // the list itself starts unshared.
            LDAP_DisallowOptOut = true;
            // Domains cannot pick their own skin by default, so this skin is the one shown
            // everywhere.
            defaultSkin = "Default";
            allowSkinSettingForDomains = false;
            // Both global checks start enabled at weight 10 each. A message that trips both scores
            // 20, which equals spamLevelMedWeight.
            spamCheckReverseDnsEnabled = true;
            spamCheckReverseDnsWeight = 10;
            spamCheckBayesianFilteringEnabled = true;
            spamCheckBayesianFilteringWeight = 10;
            // Starts with its own instance, so the SPF settings are never null on a new object.
            spfSettings = new SPF_SettingsData();
#pragma warning disable 612, 618 //Disable the obsolete warning
            spamCheckVerifySenderEnabled = false;
#pragma warning restore 612, 618
            spamCheckAllowDomainOverride = true;
            spamCheckAllowUserOverride = true;
            // The thresholds rise in equal steps of 10 (low 10, medium 20, high 30).
            spamLevelLowWeight = 10;
            spamLevelMedWeight = 20;
            spamLevelHighWeight = 30;
            // Each level gets its own ContentFilterAction2 instance, so changing the action for
            // one level leaves the other two unchanged.
            spamLevelLowAction = new ContentFilterAction2("None", "");
            spamLevelMedAction = new ContentFilterAction2("None", "");
            spamLevelHighAction = new ContentFilterAction2("None", "");
            // The Bayesian statistics cap is 10 MB.
            spamMaxMBForBayesianStats = 10; //in megabytes
            // Below this count of real spam messages, the default messages are used in training.
            spamProcessBayesianStatsThreshold = 3000;
            autoCleanAllowDomainOverride = true;
            // The empty array goes through a local before being assigned; the result is still an
            // empty, non-null array.
            AutoCleanSetting[] defaultAutoCleanSettings = { };
            autoCleanGlobalSettings = defaultAutoCleanSettings;
            // An untyped ArrayList. Nothing here limits what it holds, and it starts empty, so
            // DefaultOutboundDeliveryBinding names no entry yet.
            OutboundDeliveryBindings = new System.Collections.ArrayList();
            DefaultOutboundDeliveryBinding = "";
            // Outbound mail uses the primary IP unless the binding option is changed.
            outboundDeliveryBinding = OutboundDeliveryBindingOption.PrimaryIP;
        }
    }
}
