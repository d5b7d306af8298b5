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
    }
}
