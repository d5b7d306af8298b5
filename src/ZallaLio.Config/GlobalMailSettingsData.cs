using System;
using ZallaLio.Config.AutoClean;
using ZallaLio.Config.GlobalSettings;
using ZallaLio.Config.Logging;
using ZallaLio.Config.MessageArchive;
using ZallaLio.Config.Security;
using ZallaLio.Config.Spam;

namespace ZallaLio.Config
{
    /// <summary>
    /// The settings of the whole mail server, one container per area. The service's
    /// GlobalSettings derives from it and loads and saves it as mailConfig.xml; the web interface
    /// gets a copy of it over remoting.
    /// </summary>
    [Serializable]
    public class GlobalMailSettingsData
    {
        public ServerSettings ServerSettings = new ServerSettings();
        public SystemAdminSettings SysAdminSettings = new SystemAdminSettings();
        public ServiceSettings ServiceSettings = new ServiceSettings();
        public PathSettings PathSettings = new PathSettings();
        public SMTPSettings SMTPSettings = new SMTPSettings();
        public DeliverySettings DeliverySettings = new DeliverySettings();
        public IMAPSettings IMAPSettings = new IMAPSettings();
        public POPSettings POPSettings = new POPSettings();
        public LDAPSettings LDAPSettings = new LDAPSettings();
        public MessageRetSettings MessageRetrievalSettings = new MessageRetSettings();
        public LogSettings LogSettings = new LogSettings();
        public EventSettings EventSettings = new EventSettings();
        public StatCleanerSettings StatCleanerSettings = new StatCleanerSettings();
        public PasswordSettings PasswordSettings = new PasswordSettings();
        public FileStorageSettings FileStorageSettings = new FileStorageSettings();
        public ArchiveSettings ArchiveSettings = new ArchiveSettings();
        public VirusSettings VirusSettings = new VirusSettings();
        public AutoCleanSettings AutoCleanSettings = new AutoCleanSettings();
        public DomainDefaultSettings domainDefaultSettings = new DomainDefaultSettings();
        public UserDefaultSettings userDefaultSettings = new UserDefaultSettings();

        // Spam checks
        public SpamCheckSettings SpamCheckSettings = new SpamCheckSettings();
        public ReverseDnsSettings spamCheckReverseDns = new ReverseDnsSettings();
        public BayesianSettings spamCheckBayesian = new BayesianSettings();
        public CommtouchSettings spamCheckCommtouch = new CommtouchSettings();
        public SpamAssassinSettings spamCheckSpamAssassin = new SpamAssassinSettings();
        public InternalSpamAssassinSettings spamCheckInternalSpamAssassin = new InternalSpamAssassinSettings();
        public DecludeSettings spamCheckDeclude = new DecludeSettings();
        public ClamDSettings spamCheckClamD = new ClamDSettings();
        public SPF_Settings spfSettings = new SPF_Settings();
        public DK_Settings dkSettings = new DK_Settings();
        public DK_Settings dkimSettings = new DK_Settings();
        public GreylistSettings greyList = new GreylistSettings();

        /// <summary>
        /// Whether the web interface's sidebar shows its help (SidebarFrames.aspx turns it on and off).
        /// </summary>
        public bool sideBarHelpEnabled = true;

        /// <summary>
        /// Manager for grey list's black/white list functionality
        /// </summary>
        public global::EvbeDex.ZallaLio.MailStore.EmailWhitelist emailWhitelist = new global::EvbeDex.ZallaLio.MailStore.EmailWhitelist();
        public global::EvbeDex.ZallaLio.MailStore.EmailWhitelist EmailWhitelist { get { return emailWhitelist; } set { emailWhitelist = value; } }

        public DomainDefaultSettings DomainDefaultSettings { get { return domainDefaultSettings; } set { domainDefaultSettings = value; } }
        public DK_Settings DkSettings { get { return dkSettings; } set { dkSettings = value; } }
        public GreylistSettings GreyList { get { return greyList; } set { greyList = value; } }
        public ClamDSettings SpamCheckClamD { get { return spamCheckClamD; } set { spamCheckClamD = value; } }
        public UserDefaultSettings UserDefaultSettings { get { return userDefaultSettings; } set { userDefaultSettings = value; } }

        // Carried for the newer web pages; the mail store does not read them yet.
        public global::ZallaLio.Config.GlobalSettings.AutodiscoverSettings AutodiscoverSettings = new global::ZallaLio.Config.GlobalSettings.AutodiscoverSettings();
        public global::ZallaLio.Config.GlobalSettings.FooterSettings FooterSettings = new global::ZallaLio.Config.GlobalSettings.FooterSettings();
        public global::ZallaLio.Config.GlobalSettings.IndexSettings IndexSettings = new global::ZallaLio.Config.GlobalSettings.IndexSettings();
        // A single server forms no failover cluster (FailoverEnabled is false): no nodes, no shared
        // failover address ("NONE"), and the machine that serves is this one.
        public global::ZallaLio.Config.GlobalSettings.FailoverClusterSettings FailoverClusterSettings = new global::ZallaLio.Config.GlobalSettings.FailoverClusterSettings();
        public string FailoverIPAddress = "NONE";
        public global::ZallaLio.Config.GlobalSettings.XMPPSettings XMPPSettings = new global::ZallaLio.Config.GlobalSettings.XMPPSettings();
        public global::ZallaLio.Config.GlobalSettings.EWSSettings EWSSettings = new global::ZallaLio.Config.GlobalSettings.EWSSettings();
        public string MachineName { get { return Environment.MachineName; } }
        public System.Collections.Generic.List<global::ZallaLio.Config.GlobalSettings.SystemMessage> SystemMessages = new System.Collections.Generic.List<global::ZallaLio.Config.GlobalSettings.SystemMessage>();
        public global::ZallaLio.Config.GettingStarted.GettingStartedSettings GettingStartedSettings = new global::ZallaLio.Config.GettingStarted.GettingStartedSettings();

        /// <summary>
        /// The machine names a failover licence is bound to; a single server is its own machine.
        /// </summary>
        public string FailoverCombinedMachineNames { get { return Environment.MachineName; } }

        /// <summary>
        /// Whether failover runs. The mail store holds no failover cluster (a single server), so never.
        /// </summary>
        public bool FailoverEnabled { get { return false; } }

    	public SPF_Settings SPFSettings { get { return spfSettings; } set { spfSettings = value; } }

    	public CommtouchSettings SpamCheckCommtouch { get { return spamCheckCommtouch; } set { spamCheckCommtouch = value; } }
    }
}
