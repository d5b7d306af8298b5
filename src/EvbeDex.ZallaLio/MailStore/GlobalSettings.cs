/*
 * Holds the mail server's global configuration. Load runs from the constructor and after each
 * successful Save, and reads mailConfig.xml into the settings groups and into this class's
 * managers, caches and lists. It resets lists and defaults, then passes each known top-level
 * element to a section reader. After that it publishes rebuilt access managers, the bypass
 * manager, the kill list and the archive rule table, and drops the spam check cache. Save writes a
 * temporary file under the same instance lock, commits it with a backup and reloads. The
 * Activation setter turns the licence string into an edition and limits.
 */
using ZallaLio.Config;
using ZallaLio.Config.AutoClean;
using ZallaLio.Config.ContentFilters;
using ZallaLio.Config.Delivery;
using DnsLookupOption = ZallaLio.Config.Delivery.DnsLookupOption;
using ZallaLio.Config.Gateway;
using ZallaLio.Config.Logging;
using ZallaLio.Config.MessageArchive;
using ZallaLio.Config.Reporting;
using ZallaLio.Config.Security;
using ZallaLio.Config.Smarthost;
using ZallaLio.Config.SMTP;
using ZallaLio.Config.Spam;
using ZallaLio.Config.Virus;

using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Xml;

using Microsoft.Win32;

using EvbeDex.Common;
using EvbeDex.Common.DNS;
using EvbeDex.DNS;
using EvbeDex.Events;
using EvbeDex.LicensingEx;
using EvbeDex.LicensingEx.ControlPanelDetection;
using EvbeDex.LicensingEx.Storage.ActivationDetails;

namespace EvbeDex.ZallaLio.MailStore
{
    /// <summary>
    /// Most values read and written here sit in settings groups such as ServerSettings,
    /// SMTPSettings or SpamCheckSettings, which this class does not declare. The fields below hold
    /// the access managers, caches and temporary blocking rules that Load builds from those groups,
    /// plus the licence and beta flags that the Activation setter consults.
    /// </summary>
    public class GlobalSettings : global::ZallaLio.Config.GlobalMailSettingsData
    {
        /// <summary>
        /// When true, the Activation setter calls SetBetaLimits. A free or empty key then gets
        /// Enterprise with unlimited counts instead of free limits. A paid key takes beta limits
        /// and returns before any licence check, for as long as BetaExpiration has not passed.
        /// </summary>
        public bool BetaVersion = false;
        /// <summary>
        /// Compared with DateTime.Now, which is local time, inside SetBetaLimits. Once that moment
        /// has passed, beta limits are no longer applied and activation falls through to the normal
        /// free or licensed rules.
        /// </summary>
        public DateTime BetaExpiration = new DateTime(2009, 9, 9);
        /// <summary>
        /// Set true only by SetBetaLimits. It is set false by a licence that passes every check in
        /// the Activation setter, and by Deactivate. It tells callers whether the current limits
        /// came from the beta rules.
        /// </summary>
        public bool isBeta = false;
		/// <summary>
		/// Optional log that receives activation exceptions and MailConfig values that fail to
		/// parse. While it is null, those failures are dropped without any record, and loading and
		/// activation carry on the same way.
		/// </summary>
		public Log activationLog = null;
        /// <summary>
        /// Key for the Blowfish encoding of the system admin password. Load_MailConfig decodes with
        /// it and Save encodes with it, so both directions must use the same key for a saved
        /// password to read back.
        /// </summary>
        private string passwordKey = "PASSWORD_KEY_PLACEHOLDER";
        /// <summary>
        /// Cache behind the SpamChecks property. Null means the next read rebuilds the list from
        /// the current check settings. Load sets it back to null after every reload, so a changed
        /// setting shows only after a Load.
        /// </summary>
        private SpamCheck[] spamChecks = null;
        /// <summary>
        /// Domains refused as forwarding targets. Load replaces its contents through Set with the
        /// domains gathered in the latest parse, and Save writes one ForwardBlackList section per
        /// entry.
        /// </summary>
        public BlackList forwardBlackList = new BlackList();
        /// <summary>
        /// Cache behind SkipIPs. It stays null until the first read builds ranges from the gateway
        /// IPs, and it is null again after any assignment to SkipIPs.
        /// </summary>
        private IPRange[] skipIPs = null;

        /// <summary>
        /// Each per-protocol access manager combines that service's IP access list with its
        /// temporary blocking rules. Load creates new manager objects on every reload, so code that
        /// kept a reference to an earlier manager keeps checking against the rules of that earlier
        /// load.
        /// </summary>
        public AccessManager AccessManagers_Imap;
        public AccessManager AccessManagers_Pop;
        public AccessManager AccessManagers_Smtp;
        public AccessManager AccessManagers_Ldap;
        public AccessManager AccessManagers_EmailHarvesting;
        /// <summary>
        /// Temporary sender blocking, kept by sender address: a sender whose SMTP sessions end
        /// badly more than badSenderMaxBadSessions times within badSenderTempWatchPeriod minutes
        /// is refused for badSenderTempBlockPeriod minutes (0 sessions: off).
        /// </summary>
        public AccessManager AccessManagers_Sender;
        /// <summary>
        /// Read from the badSenderMaxBadSessions element of the MailConfig section. It is copied
        /// into the sender blocking rule only when Load builds AccessManagers_Sender, so a change
        /// made at run time takes effect at the next reload.
        /// </summary>
        public int badSenderMaxBadSessions = 0;
        /// <summary>
        /// Watch window for the sender rule. It is copied into tempBlockWatchPeriod when Load
        /// builds the sender manager and written back by Save under the same element name.
        /// </summary>
        public int badSenderTempWatchPeriod = 0;
        /// <summary>
        /// How long a sender stays refused once over the limit. It is copied into tempBlockPeriod
        /// when Load builds the sender manager.
        /// </summary>
        public int badSenderTempBlockPeriod = 0;

        /// <summary>
        /// Raised by NewIntrusionBlockHandler with the blocked IP and the detection type. Load
        /// attaches that handler to the SMTP, IMAP, POP, LDAP and email harvesting managers it
        /// creates. The sender manager is not among them, so its blocks do not reach this delegate.
        /// </summary>
        public IntrusionDetectionNewBlockDelegate newBlockEvent;

        /// <summary>
        /// Management settings for active sync users
        /// </summary>
        public ActiveSyncUserManager ActiveSyncUserManager = new ActiveSyncUserManager();

        /// <summary>
        /// Manager that controls routing of outgoing messages for other controlled domains
        /// </summary>
        public SmartHostManager smartHostManager = new SmartHostManager();

        /// <summary>
        /// Collection of alternate gateways for relaying
        /// </summary>
        public GatewayCollection gatewayCollection = new GatewayCollection();

        /// <summary>
        /// Manager that control SMTP Auth Bypass class
        /// </summary>
        public SmtpAuthBypassManager smtpAuthBypassManager = new SmtpAuthBypassManager();


        /// <summary>
        /// List of IPs that are assiged to the SMTP server
        /// </summary>
        public List<IPAccess> smtpIPAccessList = new List<IPAccess>();

        /// <summary>
        /// List of IPs that are assiged to the POP server
        /// </summary>
        public List<IPAccess> popIPAccessList = new List<IPAccess>();

        /// <summary>
        /// List of IPs that are assiged to the IMAP server
        /// </summary>
        public List<IPAccess> imapIPAccessList = new List<IPAccess>();

        /// <summary>
        /// List of IPs that are assiged to the LDAP server
        /// </summary>
        public List<IPAccess> LDAP_IPAccessList = new List<IPAccess>();

        /// <summary>
        /// List of IPs that are assiged to the GreyListing
        /// </summary>
        public List<IPAccess> GreyList_IPAccessList = new List<IPAccess>();

        /// <summary>
        /// The kill list manager for the kill list features
        /// </summary>
        public KillListManager killListManager;

        /// <summary>
        /// Maps a trimmed, lower-cased domain to the first MessageArchiveRule for it. This gives a
        /// direct lookup instead of a scan of ArchiveSettings.domainArchiveRules. Load builds a
        /// fresh table each time and swaps the reference.
        /// </summary>
        private Hashtable domainArchiveRuleHT = new Hashtable();
        /// <summary>
        /// Guards only the swap and the read of the domainArchiveRuleHT reference, not the contents
        /// of the table.
        /// </summary>
        private object domainArchiveRuleHTLockObject = new object();

        /// <summary>
        /// Gets the domain archive rule hash table
        /// </summary>
        public Hashtable DomainArchiveRuleHT
        {
            get
            {
                // The lock only guards reading the reference. Load replaces the whole table and
                // never changes one that has been published.
                Hashtable ht = null;
                lock (domainArchiveRuleHTLockObject)
                {
                    ht = domainArchiveRuleHT;
                }
                // Callers receive the published table itself, not a copy. Reading it needs no
                // lock, but any change made through this reference would be seen by every other
                // reader until the next Load replaces it.
                return ht;
            }
        }

        /// <summary>
        /// List of permitted IP addresses that are not subject to intrusion detection (DoS and Spammer DoS) policy
        /// </summary>
        public IPRange[] SkipIPs
        {
            get
            {
                // The list is built lazily from the gateway IPs and cached until the setter clears
                // it.
                if (skipIPs == null)
                {
                    List<IPRange> _skipIPs = new List<IPRange>();
                    // The ranges come from ServerSettings.gatewayIPs, which Load fills from
                    // GatewayIP elements. Load does not reset this cache, so after a reload it
                    // keeps the earlier ranges until some value is assigned to SkipIPs.
                    foreach (global::ZallaLio.Config.Gateway.GatewayIP ip in ServerSettings.gatewayIPs)
                    {
                        // Each gateway entry is converted inside its own try. An entry whose split
                        // or IPRange construction throws is left out, and the remaining entries
                        // are still added.
                        try
                        {
                            if (ip.IP.Contains("-"))
                            {
                                // A value of the form A-B is split on every dash. Only the first
                                // two pieces become start and end, so for A-B-C the range runs
                                // from A to B and C is ignored.
                                string[] parts = ip.IP.Split('-');
                                _skipIPs.Add(new IPRange(parts[0], parts[1]));
                            }
                            else
                            {
                                // A value with no dash becomes a range whose start and end are the
                                // same address, so the single address is matched exactly.
                                _skipIPs.Add(new IPRange(ip.IP, ip.IP));
                            }
                        }
                        catch { }
                    }
                    // Later reads return this same array instance until the cache is cleared, so
                    // every caller shares it.
                    skipIPs = _skipIPs.ToArray();
                }

                return skipIPs;
            }
            set
            {
                // Any assigned value only clears the cache; the next read rebuilds it from the
                // gateway IPs.
                skipIPs = null;
            }
        }

        /// <summary>
        /// DoS blocking rules per protocol, filled by Load_AbuseDetection. Load does not reset
        /// these arrays, so a file without an AbuseDetection section keeps the rules of the
        /// previous load. They start empty and are reassigned here only with typed arrays.
        /// </summary>
        public TemporaryIPBlocking[] TempBlocking_DosSmtp = new TemporaryIPBlocking[0];
        public TemporaryIPBlocking[] TempBlocking_DosPop = new TemporaryIPBlocking[0];
        public TemporaryIPBlocking[] TempBlocking_DosImap = new TemporaryIPBlocking[0];
        public TemporaryIPBlocking[] TempBlocking_DosLdap = new TemporaryIPBlocking[0];
        /// <summary>
        /// Internal spammer rules are read, kept and saved here, but none of the access managers
        /// that Load builds is given this array.
        /// </summary>
        public TemporaryIPBlocking[] TempBlocking_InternalSpam = new TemporaryIPBlocking[0];
        public TemporaryIPBlocking[] TempBlocking_EmailHarvest = new TemporaryIPBlocking[0];

        /// <summary>
        /// Cached local addresses for LocalIpList. Starting as an empty array makes the first read
        /// build it, because the getter rebuilds whenever the array is empty.
        /// </summary>
        private IPAddress[] ipArr = new IPAddress[0];
        /// <summary>
        /// Clock hour of the last address build. DateTime.Now.Hour runs from 0 to 23, so -1 can
        /// never match and the first read always rebuilds.
        /// </summary>
        private int hourOfLastIPLoad = -1;

        /// <summary>
        /// String forms of the cached local addresses. LocalIPStrArr hands out copies, so callers
        /// cannot alter the shared array.
        /// </summary>
        private string[] localIPStrArr = new string[0];

        /// <summary>
        /// Load_MailConfig assigns this property from the bypassDnsCache element, and Save writes
        /// the property's value. The file therefore stores the inverse of the DNS cache flag, and a
        /// value of True means caching is off.
        /// </summary>
        public bool bypassDnsCache
        {
            get
            {
                // This is the inverse of the DNS cache flag. Setting it updates both the stored
                // setting and the live DnsManager flag.
                return !DnsManager.cacheDns;
            }
            set
            {
                // Both flags are written so the stored setting and the running DNS cache agree.
                // The getter reads only DnsManager.cacheDns, so the running flag is the one
                // reported.
                ServerSettings.enableDnsCache = !value;
                DnsManager.cacheDns = !value;
            }
        }

        /// <summary>
        /// Construction reads the file at once. That includes licence evaluation and the one-time
        /// import of domainForwarding.xml, which is deleted after its smart hosts have been added.
        /// </summary>
        public GlobalSettings()
        {
            Load();
        }

        /// <summary>
        /// Loads the configuration from file
        /// </summary>
        public void Load()
        {
            // Save takes the same lock, so a reload and a save on this instance do not interleave.
            // The lock is reentrant, which lets Save's own call to Load proceed. Domain forwarding
            // runs after this block, outside the lock.
            lock (this)
            {
                // Load and Save build the same path under DataManager.mailRootPath. Save writes a
                // temporary file beside it and commits it over this name.
                string mailConfigPath = Path.Combine(DataManager.mailRootPath, "mailConfig.xml");
                // Values gathered during the parse go into these locals and are published only
                // after the whole file has been read. Readers therefore never see a half-filled
                // lookup list, kill list or archive rule list.
                List<Ip4rLookup> tempIp4rLookups = new List<Ip4rLookup>();
                List<KillListItem> tempKillList = new List<KillListItem>();
                List<string> newForwardBlackList = new List<string>();
                List<global::ZallaLio.Config.MessageArchive.MessageArchiveRule> domainArchiveRuleList = new List<MessageArchiveRule>();

                // New list objects are assigned rather than cleared. Code holding the previous
                // lists keeps their old contents while this parse fills the new ones.
                EventSettings.alertProfiles = new List<AlertProfile>();
                EventSettings.popupAlerts = new List<PopupAlertItem>();
                    
                // These shared lists are cleared in place and refilled while the file is read.
                // During a reload, other threads can see them empty or partly filled.
                SMTPSettings.smtpAuthBypassList.Clear();
                ServerSettings.ipHostnameMaps.Clear();
                ServerSettings.reservedDomainNames.Clear();
                ServerSettings.sslSettings.Clear();
                ServerSettings.gatewayIPs.Clear();
                SysAdminSettings.sysAdminAccessIPs.Clear();

                // Smart hosts are cleared in place and refilled from SmartHostServers and
                // SmartHostServer elements, and then from any domain forwarding file after the
                // lock is released.
                smartHostManager.Clear();

                // The server list is locked here because Load_SpamChecks and Save also lock it
                // while adding or writing entries.
                lock (SpamCheckSettings.spamAssassinServerList)
                {
                    SpamCheckSettings.spamAssassinServerList.Clear();
                }

                // Assigning Activation here runs the licence evaluation against an empty
                // activation. Limits are therefore reset before the file is read, and stay that
                // way if the file is missing or unreadable.
                Activation = "";

                // Clear runs after the licence reset and before the file is opened. The five
                // service IP access lists that the section readers append to therefore start
                // empty, and settings Clear assigns start from fixed defaults.
                Clear();
                try
                {
                    // A missing file is caught below and leaves the reset state. Any other
                    // exception stops the parse where it happened: later sections are not read and
                    // the alert profile step is skipped. The rebuild of managers and caches after
                    // this try still runs with whatever was read.
                    using (XmlTextReader reader = new XmlTextReader(mailConfigPath))
                    {
                        // Resolving external entities is turned off; the configuration is read
                        // only from this file.
                        reader.XmlResolver = null;
                        // Each section reader consumes its section up to its end tag. When it
                        // returns, the next Read continues after that section at the top level, so
                        // sections may come in any order.
                        while (reader.Read())
                        {
                            // Empty elements are skipped because the section loaders read until a
                            // matching end tag, and an empty element has none.
                            if ((reader.NodeType == XmlNodeType.Element) && (!reader.IsEmptyElement))
                            {
                                // Element names are matched in lower case, so the mixed-case names
                                // Save writes, such as SmtpIPAccessList or SpamOptions, match
                                // these labels. An IP access list saved with no entries is written
                                // as an empty element and skipped above, which leaves the list
                                // empty as Clear left it.
                                switch (reader.Name.ToLowerInvariant())
                                {
                                    // The root element is only passed through. Reading continues
                                    // into its children, which are the sections handled below.
                                    case "mailconfigdataset":
                                        break;
                                    case "ipbindings":
                                        Load_IPBindings(reader);
                                        break;
                                    case "mailconfig":
                                        Load_MailConfig(reader);
                                        break;
                                    case "domaindefaults":
                                        Load_DomainDefaults(reader);
                                        break;
                                    case "userdefaults":
                                        Load_UserDefaults(reader);
                                        break;
                                    case "smtpipaccesslist":
                                        // The lower-cased element name is passed so that the list
                                        // reader stops at this element's own end tag and not at
                                        // another list's.
                                        Load_IPAccessList(reader, reader.Name.ToLowerInvariant(), smtpIPAccessList);
                                        break;
                                    case "popipaccesslist":
                                        Load_IPAccessList(reader, reader.Name.ToLowerInvariant(), popIPAccessList);
                                        break;
                                    case "imapipaccesslist":
                                        Load_IPAccessList(reader, reader.Name.ToLowerInvariant(), imapIPAccessList);
                                        break;
                                    case "ldapipaccesslist":
                                    // Two spellings are accepted for the LDAP list. Save writes
                                    // LdapIPAccessList, which lower-cases to the first label.
                                    case "ldap_ipaccesslist":
                                        Load_IPAccessList(reader, reader.Name.ToLowerInvariant(), LDAP_IPAccessList);
                                        break;
                                    case "greylistipaccesslist":
                                        Load_IPAccessList(reader, reader.Name.ToLowerInvariant(), GreyList_IPAccessList);
                                        break;
                                    case "smtpauthbypasslist":
                                        // Each SmtpAuthBypassList element yields one bypass item.
                                        // Save writes one such element per item, so the count of
                                        // items survives a save and reload.
                                        Load_SmtpAuthBypassList(reader, SMTPSettings.smtpAuthBypassList);
                                        break;
                                    // Both the older "spamchecks" and the current "spamoptions"
                                    // sections go to the same parser.
                                    case "spamchecks":
                                        Load_SpamChecks(reader);
                                        break;
                                    case "spamoptions":
                                        Load_SpamChecks(reader);
                                        break;
                                    case "killlist":
                                        // Kill list entries are collected in tempKillList and
                                        // reach a new KillListManager only after parsing ends. An
                                        // entry from this case therefore replaces nothing until
                                        // the whole file has been read.
                                        KillListItem item = Load_KillList(reader);
                                        if (item != null)
                                        {
                                            // Entries in the "killlist" layout are wrapped in
                                            // wildcards, so "abc" becomes "*abc*". "killlistitem"
                                            // entries are taken as stored. Save writes only
                                            // KillListItem, so a save and reload does not wrap
                                            // twice.
                                            item.CompareStr = "*" + item.CompareStr + "*";
                                            tempKillList.Add(item);
                                        }
                                        break;
                                    case "killlistitem":
                                        // The item variable declared in the case above is reused
                                        // here, because the sections of a C# switch share one
                                        // scope.
                                        item = Load_KillList(reader);
                                        if (item != null)
                                            tempKillList.Add(item);
                                        break;
                                    case "forwardblacklist":
                                        // Domains accumulate in newForwardBlackList and are
                                        // applied with forwardBlackList.Set once the parse ends. A
                                        // file with no ForwardBlackList sections therefore sets an
                                        // empty list.
                                        Load_ForwardBlackList(reader, newForwardBlackList);
                                        break;
                                    case "spamip4rlookups":
                                        // Each SpamIp4rLookups section adds at most one lookup to
                                        // a local list. That list replaces
                                        // SpamCheckSettings.spamIp4rLookups only after the whole
                                        // file has been read.
                                        Load_SpamIp4rLookups(reader, tempIp4rLookups);
                                        break;
                                    case "smarthostservers":
                                        // Inside SmartHostServers, each Address text adds one
                                        // smart host with only its address set. A section with
                                        // three addresses adds three hosts.
                                        Load_SmarthostServers(reader);
                                        break;
                                    case "smarthostserver":
                                        // A SmartHostServer element is parsed by SmartHost.FromXml
                                        // and added to the manager as one smart host.
                                        smartHostManager.Add(SmartHost.FromXml(reader));
                                        break;
                                    case "autocleanoptions":
                                        // AutoCleanOptions replaces the global AutoCleanSettings
                                        // array with the options in this section.
                                        Load_AutoCleanOptions(reader);
                                        break;
                                    case "messagearchiverule":
                                        // Every MessageArchiveRule element that parses to a rule
                                        // is collected. The array and the lookup table are built
                                        // from this list after parsing.
                                        LoadSection_ArchiveRules(reader, domainArchiveRuleList);
                                        break;
                                    case "gatewaylist":
                                        // The gateway collection is replaced only when a
                                        // GatewayList element exists. Load does not reset it
                                        // otherwise, so the collection from the previous load
                                        // stays in place.
                                        gatewayCollection = GatewayCollection.LoadFromXml(reader);
                                        break;
                                    case "abusedetection":
                                        // AbuseDetection replaces all six temporary blocking
                                        // arrays from its TempIpBlocking entries. Without this
                                        // section, the arrays from the previous load stay.
                                        Load_AbuseDetection(reader);
                                        break;
                                    case "popupalertitem":
                                        // Popup alerts and alert profiles are added to the lists
                                        // that Load recreated at the start, one item per element.
                                        EventSettings.popupAlerts.Add(PopupAlertItem.FromXML(reader));
                                        break;
                                    case "alertprofileitem":
                                        EventSettings.alertProfiles.Add(AlertProfile.FromXML(reader));
                                        break;
                                    case "gatewayip":
                                        // Gateway IPs are added one per element. SkipIPs builds
                                        // its ranges from this list when its cache is empty.
                                        ServerSettings.gatewayIPs.Add(GatewayIP.FromXML(reader));
                                        break;
                                    case "adminaccessip":
                                        // Each AdminAccessIP element adds at most one entry to
                                        // SysAdminSettings.sysAdminAccessIPs, which Load cleared
                                        // at the start.
                                        Load_AdminAccessIP(reader);
                                        break;
                                    case "filestorage":
                                        // File storage limits, the URL override and the black and
                                        // white extension lists come from this section.
                                        Load_FileStorageSettings(reader);
                                        break;
                                    case "whitelist":
                                        // The email whitelist is replaced only when a WhiteList
                                        // element exists. Otherwise it keeps its current entries,
                                        // and Save writes no WhiteList section while both its
                                        // domain and address lists are empty.
                                        LoadSection_WhiteList(reader);
                                        break;
                                    // Unknown sections are consumed up to their end tag so their
                                    // children are not taken for top-level sections.
                                    default:
                                        SkipSection(reader, reader.Name.ToLowerInvariant());
                                        break;
                                }
                            }
                        }

                        // After parsing, exactly one default alert profile is kept. One is created
                        // if the list is empty. Otherwise the first default is renamed to the
                        // fixed default name and later defaults are removed.
                        if (EventSettings.alertProfiles.Count == 0)
                        {
                            // With no profiles in the file, the profile from
                            // AlertProfile.GetDefaultAlertProfile is added. The list is therefore
                            // never empty after a parse that reaches this point.
                            AlertProfile defaultProfile = AlertProfile.GetDefaultAlertProfile();
                            EventSettings.alertProfiles.Add(defaultProfile);
                        }
                        else
                        {
                            // Default profiles are counted as they are met, so the first one found
                            // is kept and renamed and each later one is marked for removal. With
                            // defaults at positions 1 and 3, position 1 becomes
                            // @DefaultNotifProfile and position 3 is removed.
                            int defaultNameCount = 0;
                            List<AlertProfile> defaultProfilesToRemove = new List<AlertProfile>();
                            for (int i = 0; i < EventSettings.alertProfiles.Count; i++)
                            {
                                if (EventSettings.alertProfiles[i].IsDefaultProfile)
                                {
                                    defaultNameCount++;
                                    if (defaultNameCount > 1)
                                    {
                                        defaultProfilesToRemove.Add(EventSettings.alertProfiles[i]);
                                    }
                                    else
                                    {
                                        EventSettings.alertProfiles[i].Name = "@DefaultNotifProfile";
                                    }
                                }
                            }

                            // Removal happens after the scan so the index loop above is not
                            // disturbed.
                            foreach (AlertProfile profile in defaultProfilesToRemove)
                            {
                                EventSettings.alertProfiles.Remove(profile);
                            }
                        }
                    }
                }
                catch (FileNotFoundException)
                {
                }
                catch (Exception)
                {
                }

                // Each access manager is rebuilt from the freshly loaded lists and blocking rules.
                // CopyTempInfo carries over the temporary state held by the previous manager,
                // which is null on the first load.
                AccessManager oldSmtpIPAM = AccessManagers_Smtp;
                // Each manager is built from the DoS rules for its protocol and the access list
                // read in this pass. The DoS arrays are the ones Load_AbuseDetection set, or those
                // of the previous load if the file had no AbuseDetection section.
                AccessManagers_Smtp = new AccessManager(TempBlocking_DosSmtp, smtpIPAccessList);
                AccessManager.CopyTempInfo(oldSmtpIPAM, AccessManagers_Smtp);

                AccessManager oldImapIPAM = AccessManagers_Imap;
                AccessManagers_Imap = new AccessManager(TempBlocking_DosImap, imapIPAccessList);
                AccessManager.CopyTempInfo(oldImapIPAM, AccessManagers_Imap);

                AccessManager oldPopIPAM = AccessManagers_Pop;
                AccessManagers_Pop = new AccessManager(TempBlocking_DosPop, popIPAccessList);
                AccessManager.CopyTempInfo(oldPopIPAM, AccessManagers_Pop);

                AccessManager oldLdapIPAM = AccessManagers_Ldap;
                AccessManagers_Ldap = new AccessManager(TempBlocking_DosLdap, LDAP_IPAccessList);
                AccessManager.CopyTempInfo(oldLdapIPAM, AccessManagers_Ldap);

                AccessManager oldEhIPAM = AccessManagers_EmailHarvesting;
                // Email harvesting has no configured IP list, so its manager gets an empty one.
                AccessManagers_EmailHarvesting = new AccessManager(TempBlocking_EmailHarvest, new List<IPAccess>());
                AccessManager.CopyTempInfo(oldEhIPAM, AccessManagers_EmailHarvesting);

                AccessManager oldSenderAM = AccessManagers_Sender;
                // The sender rule is built fresh on each load from the three badSender fields,
                // which Load_MailConfig read earlier in this same pass.
                TemporaryIPBlocking senderRule = new TemporaryIPBlocking();
                senderRule.tempBlockConnectionThreshold = badSenderMaxBadSessions;
                senderRule.tempBlockWatchPeriod = badSenderTempWatchPeriod;
                senderRule.tempBlockPeriod = badSenderTempBlockPeriod;
                senderRule.description = "Bad SMTP sessions";
                // The sender manager gets this one rule and an empty IP access list, so it blocks
                // only through the bad-session counting the rule describes.
                AccessManagers_Sender = new AccessManager(new TemporaryIPBlocking[] { senderRule }, new List<IPAccess>());
                AccessManager.CopyTempInfo(oldSenderAM, AccessManagers_Sender);

                // Handlers are attached to the new managers, so block events from every protocol
                // go through NewIntrusionBlockHandler to newBlockEvent.
                AccessManagers_Smtp.newBlockEvent += new IntrusionDetectionNewBlockDelegate(NewIntrusionBlockHandler);
                AccessManagers_Imap.newBlockEvent += new IntrusionDetectionNewBlockDelegate(NewIntrusionBlockHandler);
                AccessManagers_Pop.newBlockEvent += new IntrusionDetectionNewBlockDelegate(NewIntrusionBlockHandler);
                AccessManagers_Ldap.newBlockEvent += new IntrusionDetectionNewBlockDelegate(NewIntrusionBlockHandler);
                AccessManagers_EmailHarvesting.newBlockEvent += new IntrusionDetectionNewBlockDelegate(NewIntrusionBlockHandler);

                // The bypass manager is built completely before it is published. Readers on other
                // threads see either the old manager or the finished new one.
                SmtpAuthBypassManager tempManager = new SmtpAuthBypassManager();
                // Addresses come from SMTPSettings.smtpAuthBypassList as filled by this parse, one
                // per SmtpAuthBypassList section, including items left empty when a section lacked
                // an address.
                foreach (SMTPAuthBypassItem item in SMTPSettings.smtpAuthBypassList)
                    tempManager.Add(item.address);

                // Store objects instead of references so that an instance from another thread 
                // won't see the object while it's being initialized
                smtpAuthBypassManager = tempManager;
                // The reference is swapped in a single assignment, so readers see either the old
                // lookup list or the complete new one.
                SpamCheckSettings.spamIp4rLookups = tempIp4rLookups;

                string[] domains = newForwardBlackList.ToArray();
                // Set receives the domains gathered from every ForwardBlackList section in this
                // parse, in file order.
                forwardBlackList.Set(domains);

                // A new kill list manager replaces the old one, so entries removed from the file
                // disappear on reload.
                killListManager = new KillListManager();
                foreach (KillListItem item in tempKillList)
                {
                    killListManager.Add(item);
                }
                // The array keeps every parsed rule in file order, including duplicates for the
                // same domain. Save writes the whole array back.
                ArchiveSettings.domainArchiveRules = domainArchiveRuleList.ToArray();

                // because this action requires looping through the Array, it's better to just always 
                // create an equivalent hashtable
                Hashtable newDomainArchiveRuleHT = new Hashtable();
                foreach (MessageArchiveRule rule in domainArchiveRuleList)
                {
                    // Archive rules are keyed by trimmed, lower-cased domain, so " Example.COM"
                    // and "example.com" share a key. The first rule for a domain wins and later
                    // ones are ignored in the table, though they remain in the array.
                    string ruleDomain = rule.domain.Trim().ToLowerInvariant();
                    if (!newDomainArchiveRuleHT.Contains(ruleDomain))
                    {
                        newDomainArchiveRuleHT.Add(ruleDomain, rule);
                    }
                }

                // Store objects instead of references so that an instance from another thread 
                // won't see the object while it's being initialized
                lock (domainArchiveRuleHTLockObject)
                {
                    domainArchiveRuleHT = newDomainArchiveRuleHT;
                }
                // The cached spam check list is cleared so the next SpamChecks read rebuilds it
                // from the new settings.
                spamChecks = null;
            }
            // Domain forwarding is migrated outside the lock. It adds its smart hosts on top of
            // those just loaded.
            LoadDomainForwarding();
        }

        /// <summary>
        /// Loads the file storage configuration data from the giving reader
        /// </summary>
        /// <param name="reader">The reader to read the file data from</param>
        private void Load_FileStorageSettings(XmlTextReader reader)
        {
            // Name of the most recent element that was not a list entry. Text nodes use it to
            // decide which setting they belong to.
            string last = string.Empty;
            // These flags make each list be cleared at most once per section, on its first valid
            // entry, so later entries add to what that first entry started.
            bool resetBlackList = false;
            bool resetWhiteList = false;

            while (reader.Read())
            {
                // The file storage section ends at its own end tag. Entry tags are handled by the
                // entry reader, which stops at its own end tag.
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name.ToLowerInvariant() == "filestorage")
                {
                    // Returning at the section's own end tag leaves the reader just past it, ready
                    // for the next top-level element in Load's loop.
                    return;
                }

                if (reader.NodeType == XmlNodeType.Element)
                {
                    switch (reader.Name.ToLowerInvariant())
                    {
                        case "blacklistentry":
                            // The entry reader consumes BlackListEntry through its end tag. A null
                            // result is skipped and does not count as the first entry for clearing
                            // the list.
                            FileRestrictionInfo restrictionInfo = Load_FileStorageListEntry(reader, "blacklistentry");
                            if (restrictionInfo != null)
                            {
                                // Each list is cleared only when the first valid entry of that
                                // kind appears. A file with no entries of a kind leaves the
                                // current list in place.
                                if (!resetBlackList)
                                {
                                    FileStorageSettings.FileRestriction.BlackList.Clear();
                                    resetBlackList = true;
                                }
                                FileStorageSettings.FileRestriction.BlackList.Add(restrictionInfo);
                            }
                            break;
                        case "whitelistentry":
                            FileRestrictionInfo whitelistInfo = Load_FileStorageListEntry(reader, "whitelistentry");
                            if (whitelistInfo != null)
                            {
                                if (!resetWhiteList)
                                {
                                    FileStorageSettings.FileRestriction.WhiteList.Clear();
                                    resetWhiteList = true;
                                }
                                FileStorageSettings.FileRestriction.WhiteList.Add(whitelistInfo);
                            }
                            break;
                        default:
                            // Any other element becomes the current name for the text that
                            // follows. The BlackLists and WhiteLists wrappers that Save writes
                            // land here and hold no text of their own.
                            last = reader.Name;
                            break;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Text)
                {
                    // Indentation written by Save arrives as Whitespace nodes, not Text, so only
                    // real element content reaches this switch.
                    switch (last.ToLowerInvariant())
                    {
                        case "maxsizeenabled":
                            // bool.Parse and int.Parse throw on malformed text. Nothing in this
                            // method catches that, so one bad value ends the parse of the whole
                            // file inside Load, and the sections after it are not read.
                            FileStorageSettings.FileRestriction.MaxSizeEnabled = bool.Parse(reader.Value);
                            break;
                        case "maxsize":
                            FileStorageSettings.FileRestriction.MaxSizeInKb = int.Parse(reader.Value);
                            break;
                        case "urloverrideenabled":
                            FileStorageSettings.StorageUrl.urlOverrideEnabled = bool.Parse(reader.Value);
                            break;
                        case "urloverride":
                            // The override URL is stored as given. An element with no text
                            // produces no Text node, so the URL then keeps its previous value.
                            FileStorageSettings.StorageUrl.urlOverride = reader.Value;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Loads file restriction info from the given reader using the given entry node name to detect end nodes
        /// </summary>
        /// <param name="reader">The reader to read from</param>
        /// <param name="entryNodeName">The tag that defines the start and end of the entry (i.e. blackList, whiteList)</param>
        /// <returns>The read execeution info or null if no info was found</returns>
        private FileRestrictionInfo Load_FileStorageListEntry(XmlTextReader reader, string entryNodeName)
        {
            string last = string.Empty;
            FileRestrictionInfo info = new FileRestrictionInfo();
            // Stays true until one of the three known fields has text. An entry whose children are
            // all unknown, or all empty, therefore still counts as absent.
            bool nullEntry = true;

            while (reader.Read())
            {
                // The end tag is compared in lower case, so callers pass the entry name in lower
                // case, as blacklistentry or whitelistentry.
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name.ToLowerInvariant() == entryNodeName)
                {
                    break;
                }

                if (reader.NodeType == XmlNodeType.Element)
                {
                    // Every element inside the entry updates the current name, so a text node is
                    // always matched to the element it directly follows.
                    last = reader.Name;
                }
                else if (reader.NodeType == XmlNodeType.Text)
                {
                    switch (last.ToLowerInvariant())
                    {
                        case "id":
                            nullEntry = false;
                            // A malformed id throws a FormatException from the Guid constructor,
                            // which aborts the load.
                            info.ID = new Guid(reader.Value);
                            break;
                        case "extension":
                            nullEntry = false;
                            info.Extension = reader.Value;
                            break;
                        case "description":
                            nullEntry = false;
                            info.Description = reader.Value;
                            break;
                    }
                }
            }

            // An entry with no id, extension or description is treated as absent and returns null.
            if (!nullEntry)
            {
                return info;
            }
            return null;
        }

        /// <summary>
        /// Loads tempIpBlockings from the given reader
        /// </summary>
        /// <param name="reader">The reader to read and parse tempIpBlocking settings from</param>
        private void Load_AbuseDetection(XmlTextReader reader)
        {
            // ArrayLists gather the entries of each kind while reading. They are converted to
            // typed arrays at the end, replacing the fields all at once.
            ArrayList dos_smtp = new ArrayList();
            ArrayList dos_pop = new ArrayList();
            ArrayList dos_imap = new ArrayList();
            ArrayList dos_ldap = new ArrayList();
            ArrayList spam = new ArrayList();
            ArrayList emailH = new ArrayList();

            string last = "";
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name.ToLowerInvariant() == "abusedetection")
                {
                    break;
                } 
                else if (reader.NodeType == XmlNodeType.Element)
                {
                    last = reader.Name;

                    // Each TempIpBlocking element is handed to Load_TempIpBlocking, which reads
                    // through its end tag. Null results, for rules with a zero watch period, are
                    // dropped.
                    if (last.ToLowerInvariant() == "tempipblocking")
                    {
                        TemporaryIPBlocking entry = Load_TempIpBlocking(reader);
                        if (entry != null)
                        {
                            // Rules are sorted by type. DoS rules are further sorted by service,
                            // and a DoS rule for any other service is dropped.
                            switch (entry.type)
                            {
                                case IntrusionDetectionType.DenialOfService:
                                    switch (entry.service)
                                    {
                                        case ServerType.Smtp:
                                            dos_smtp.Add(entry);
                                            break;
                                        case ServerType.Pop:
                                            dos_pop.Add(entry);
                                            break;
                                        case ServerType.Imap:
                                            dos_imap.Add(entry);
                                            break;
                                        case ServerType.Ldap:
                                            dos_ldap.Add(entry);
                                            break;
                                    }
                                    break;
                                case IntrusionDetectionType.InternalSpammer:
                                    spam.Add(entry);
                                    break;
                                case IntrusionDetectionType.EmailHarvesting:
                                    emailH.Add(entry);
                                    break;
                            }
                        }
                    }
                }
            }
            // All six arrays are replaced, so a type with no entries in the section ends up empty.
            TempBlocking_DosImap = dos_imap.ToArray(typeof(TemporaryIPBlocking)) as TemporaryIPBlocking[];
            TempBlocking_DosLdap = dos_ldap.ToArray(typeof(TemporaryIPBlocking)) as TemporaryIPBlocking[];
            TempBlocking_DosPop = dos_pop.ToArray(typeof(TemporaryIPBlocking)) as TemporaryIPBlocking[];
            // Within each array the rules keep their file order. Save writes the arrays back one
            // after another inside a single AbuseDetection section.
            TempBlocking_DosSmtp = dos_smtp.ToArray(typeof(TemporaryIPBlocking)) as TemporaryIPBlocking[];
            TempBlocking_InternalSpam = spam.ToArray(typeof(TemporaryIPBlocking)) as TemporaryIPBlocking[];
            TempBlocking_EmailHarvest = emailH.ToArray(typeof(TemporaryIPBlocking)) as TemporaryIPBlocking[];
        }

        /// <summary>
        /// Loads a tempIpBlocking from the given reader
        /// </summary>
        /// <param name="reader">The reader to read and parse the tempIpBlocking from</param>
        /// <returns>The tempIpBlocking loaded from the reader or null if it did not include a time frame</returns>
        private TemporaryIPBlocking Load_TempIpBlocking(XmlTextReader reader)
        {
            // Fields missing from the element keep the defaults of a new TemporaryIPBlocking. A
            // missing service therefore leaves the type's zero value, which matters only for DoS
            // rules.
            TemporaryIPBlocking temp_ipBlocking = new TemporaryIPBlocking();

            string last = "";
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name.ToLowerInvariant() == "tempipblocking")
                {
                    break;
                }
                else if (reader.NodeType == XmlNodeType.Element)
                {
                    last = reader.Name;
                }
                else if (reader.NodeType == XmlNodeType.Text)
                {
                    switch (last.ToLowerInvariant())
                    {
                        case "id":
                            // The id is kept as the text given. Save writes it lower-cased, so ids
                            // read back in lower case after one save.
                            temp_ipBlocking.guid = reader.Value;
                            break;
                        case "type":
                            // Enum parsing here is case-sensitive, and an unknown name throws out
                            // of the load.
                            temp_ipBlocking.type = (IntrusionDetectionType)Enum.Parse(typeof(IntrusionDetectionType), reader.Value, false);
                            break;
                        case "service":
                            // The service is parsed by exact, case-sensitive name. Save writes the
                            // member name, and writes it only for DoS rules, the only type the
                            // abuse reader sorts by service.
                            temp_ipBlocking.service = (ServerType)Enum.Parse(typeof(ServerType), reader.Value, false);
                            break;
                        case "timeframe":
                            // The three numbers must be between 0 and 65535 (UInt16), or parsing
                            // throws.
                            temp_ipBlocking.tempBlockWatchPeriod = UInt16.Parse(reader.Value);
                            break;
                        case "violationcount":
                            temp_ipBlocking.tempBlockConnectionThreshold = UInt16.Parse(reader.Value);
                            break;
                        case "blocktime":
                            temp_ipBlocking.tempBlockPeriod = UInt16.Parse(reader.Value);
                            break;
                        case "notifyemail":
                            // The notify address and action are written by Save only for internal
                            // spammer rules. For other types they keep their defaults on load.
                            temp_ipBlocking.notifyEmail = reader.Value;
                            break;
                        case "action":
                            // This TryParse overload is case-sensitive and does not throw. Text
                            // that matches no member leaves action at the enum's zero value, not
                            // at an earlier value.
                            Enum.TryParse(reader.Value, out temp_ipBlocking.action);
                            break;
                        case "description":
                            temp_ipBlocking.description = reader.Value;
                            break;
                    }
                }
            }

            // A rule with a zero watch period is discarded, so the file keeps whatever blocking
            // arrays it had before.
            if (temp_ipBlocking.tempBlockWatchPeriod == 0)
                return null;

            return temp_ipBlocking;
        }

        /// <summary>
        /// Loads the domain default settings from the reader data
        /// </summary>
        /// <param name="reader">reader to load data from</param>
        private void Load_DomainDefaults(XmlTextReader reader)
        {
            // Clear the restricted events section to avoid additive duplication on reload
            domainDefaultSettings.RestrictedEvents.Clear();

            // Only RestrictedEvents is reset. Every other domain default keeps its current value
            // when its element is absent from the file.
            string last = "";
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name.ToLowerInvariant() == "domaindefaults")
                {
                    break;
                }
                else if (reader.NodeType == XmlNodeType.Element)
                {
                    last = reader.Name;
                }
                else if (reader.NodeType == XmlNodeType.Text)
                {
                    switch (last.ToLowerInvariant())
                    {
                        case "defaultaltsmtpport":
                            // Values are parsed without a try. A single malformed number, flag or
                            // enum name ends the parse of the whole file inside Load, and the
                            // sections after this one are not read.
                            domainDefaultSettings.AltSmtpPort = int.Parse(reader.Value);
                            break;
                        case "defaultbypassgreylisting":
                            // bool.Parse ignores case and surrounding white space, so the True and
                            // False text produced by ToString in Save reads back.
                            domainDefaultSettings.BypassGreyListing = bool.Parse(reader.Value);
                            break;
                        case "defaultbypassforwardblacklist":
                            domainDefaultSettings.BypassForwardBlackList = bool.Parse(reader.Value);
                            break;
                        case "defaultenableemailreports":
                            domainDefaultSettings.EnableEmailReports = bool.Parse(reader.Value);
                            break;
                        case "defaultenabledomainkeys":
                            // The defaultEnableDomainKeys element feeds EnableMailSigning. Save
                            // writes the same element name from the same field, so the pairing has
                            // to be kept on both sides.
                            domainDefaultSettings.EnableMailSigning = bool.Parse(reader.Value);
                            break;
                        case "defaultenablepopretrieval":
                            domainDefaultSettings.EnablePopRetrieval = bool.Parse(reader.Value);
                            break;
                        case "defaultenableimapretrieval":
                            domainDefaultSettings.EnableImapRetrieval = bool.Parse(reader.Value);
                            break;
                        case "defaultimapport":
                            domainDefaultSettings.ImapPort = int.Parse(reader.Value);
                            break;
                        case "defaultmaxaliases":
                            domainDefaultSettings.MaxAliases	= int.Parse(reader.Value);
                            break;
                        case "defaultmaxdomainaliases":
                            domainDefaultSettings.MaxDomainAliases = int.Parse(reader.Value);
                            break;
                        case "defaultmaxdomainsize":
                            domainDefaultSettings.MaxDomainSize = int.Parse(reader.Value);
                            break;
                        case "defaultmaxdomainusers":
                            // defaultMaxDomainUsers maps to MaxUsers. Save writes that element
                            // from the same field.
                            domainDefaultSettings.MaxUsers = int.Parse(reader.Value);
                            break;
                        case "defaultmaximusers":
                            domainDefaultSettings.MaxIMUsers = int.Parse(reader.Value);
                            break;
                        case "defaultmaxlists":
                            domainDefaultSettings.MaxLists = int.Parse(reader.Value);
                            break;
                        case "defaultmaxmailboxsize":
                            domainDefaultSettings.MaxMailboxSize = int.Parse(reader.Value);
                            break;
                        case "defaultmaxmessagesize":
                            domainDefaultSettings.MaxMessageSize = int.Parse(reader.Value);
                            break;
                        case "defaultmaxpopretrievalaccounts":
                            domainDefaultSettings.MaxPopRetrievalAccounts = int.Parse(reader.Value);
                            break;
                        case "defaultmaximapretrievalaccounts":
                            domainDefaultSettings.MaxImapRetrievalAccounts = int.Parse(reader.Value);
                            break;
                        case "defaultmaxmessagesperhour":
                            domainDefaultSettings.MaxMessagesPerHour = int.Parse(reader.Value);
                            break;
                        case "defaultmaxmessagesperhourenabled":
                            domainDefaultSettings.MaxMessagesPerHourEnabled = bool.Parse(reader.Value);
                            break;
                        case "defaultmaxsmtpoutbandwidthperhour":
                            domainDefaultSettings.MaxSmtpOutBandwidthPerHour = int.Parse(reader.Value);
                            break;
                        case "defaultmaxsmtpoutbandwidthperhourenabled":
                            domainDefaultSettings.MaxSmtpOutBandwidthPerHourEnabled = bool.Parse(reader.Value);
                            break;
                        case "defaultmaxbouncesreceivedperhour":
                            domainDefaultSettings.MaxBouncesReceivedPerHour = int.Parse(reader.Value);
                            break;
                        case "defaultmaxbouncesreceivedperhourenabled":
                            domainDefaultSettings.MaxBouncesReceivedPerHourEnabled = bool.Parse(reader.Value);
                            break;
                        case "defaultmessagepriorityenabled":
                            domainDefaultSettings.MessagePriorityEnabled = bool.Parse(reader.Value);
                            break;
                        case "defaultmessagepriority":
                            domainDefaultSettings.MessagePriority = int.Parse(reader.Value);
                            break;
                        case "defaultmessagepriority_sizethreshold":
                            domainDefaultSettings.SizeThreshold = int.Parse(reader.Value);
                            break;
                        case "defaultmessagepriority_sizethresholdenabled":
                            domainDefaultSettings.SizeThresholdEnabled = bool.Parse(reader.Value);
                            break;
                        case "defaultmessagepriority_sizethresholdpriority":
                            domainDefaultSettings.SizeThresholdPriority = int.Parse(reader.Value);
                            break;
                        case "defaultmessagepriority_autoresponderpriorityenabled":
                            domainDefaultSettings.AutoResponderPriorityEnabled = bool.Parse(reader.Value);
                            break;
                        case "defaultmessagepriority_autoresponderpriority":
                            domainDefaultSettings.AutoResponderPriority = int.Parse(reader.Value);
                            break;
                        case "defaultmessagepriority_bouncepriorityenabled":
                            domainDefaultSettings.BouncePriorityEnabled = bool.Parse(reader.Value);
                            break;
                        case "defaultmessagepriority_bouncepriority":
                            domainDefaultSettings.BouncePriority = int.Parse(reader.Value);
                            break;
                        case "defaultmessagepriority_emailreportpriorityenabled":
                            domainDefaultSettings.EmailReportPriorityEnabled = bool.Parse(reader.Value);
                            break;
                        case "defaultmessagepriority_emailreportpriority":
                            domainDefaultSettings.EmailReportPriority = int.Parse(reader.Value);
                            break;

                        case "defaultmessagepriority_eventemailpriorityenabled":
                            domainDefaultSettings.EventEmailPriorityEnabled = bool.Parse(reader.Value);
                            break;
                        case "defaultmessagepriority_eventemailpriority":
                            domainDefaultSettings.EventEmailPriority = int.Parse(reader.Value);
                            break;
                        case "defaultmessagepriority_mailinglistpriorityenabled":
                            domainDefaultSettings.MailingListPriorityEnabled = bool.Parse(reader.Value);
                            break;
                        case "defaultmessagepriority_mailinglistpriority":
                            domainDefaultSettings.MailingListPriority = int.Parse(reader.Value);
                            break;
                        case "defaultmessagepriority_firstretrypriorityenabled":
                            domainDefaultSettings.CustomRetry1PriorityEnabled = bool.Parse(reader.Value);
                            break;
                        case "defaultmessagepriority_firstretrypriority":
                            domainDefaultSettings.CustomRetry1Priority = int.Parse(reader.Value);
                            break;
                        case "defaultmessagepriority_firstretrynumber":
                            domainDefaultSettings.CustomRetry1Number = int.Parse(reader.Value);
                            break;
                        case "defaultmessagepriority_secondretrypriorityenabled":
                            domainDefaultSettings.CustomRetry2PriorityEnabled = bool.Parse(reader.Value);
                            break;
                        case "defaultmessagepriority_secondretrypriority":
                            domainDefaultSettings.CustomRetry2Priority = int.Parse(reader.Value);
                            break;
                        case "defaultmessagepriority_secondretrynumber":
                            domainDefaultSettings.CustomRetry2Number = int.Parse(reader.Value);
                            break;
                        case "defaultcarestrictionlevel":
                            // Enum values in this section are parsed by name, ignoring case. A
                            // name that is not a member throws and ends the file parse.
                            domainDefaultSettings.defaultCaRestrictionLevel = (CatchAllRestrictionLevel)
                                Enum.Parse(typeof(CatchAllRestrictionLevel), reader.Value, true);
                            break;
                        case "defaultenabledomainuserservicecontrol":
                            domainDefaultSettings.EnableDomainUserServiceControl = bool.Parse(reader.Value);
                            break;
                        case "defaultspamforwardoption":
                            domainDefaultSettings.defaultSpamForwardOption = (RelayForwardSpamType)
                                Enum.Parse(typeof(RelayForwardSpamType), reader.Value, true);
                            break;
                        case "defaultspamrelayoption":
                            domainDefaultSettings.defaultSpamRelayOption = (RelayForwardSpamType)
                                Enum.Parse(typeof(RelayForwardSpamType), reader.Value, true);
                            break;
                        case "defaultmaxrecipients":
                            domainDefaultSettings.MaxRecipients = int.Parse(reader.Value);
                            break;
                        case "defaultpopport":
                            domainDefaultSettings.PopPort = int.Parse(reader.Value);
                            break;
                        case "defaultshowcontentfilteringmenu":
                            domainDefaultSettings.ShowContentFilteringMenu = bool.Parse(reader.Value);
                            break;
                        case "defaultshowdomainaliasmenu":
                            domainDefaultSettings.ShowDomainAliasMenu = bool.Parse(reader.Value);
                            break;
                        case "defaultshowimmenu":
                            domainDefaultSettings.ShowIMMenu = bool.Parse(reader.Value);
                            break;
                        case "defaultshowlistmenu":
                            domainDefaultSettings.ShowListMenu = bool.Parse(reader.Value);
                            break;
                        case "defaultshowcalendar":
                            domainDefaultSettings.ShowCalendar	 = bool.Parse(reader.Value);
                            break;
                        case "defaultshowcontacts":
                            domainDefaultSettings.ShowContacts = bool.Parse(reader.Value);
                            break;
                        case "defaultshownotes":
                            domainDefaultSettings.ShowNotes = bool.Parse(reader.Value);
                            break;
                        case "defaultsyncml":
                            domainDefaultSettings.SyncML = bool.Parse(reader.Value);
                            break;
                        case "defaultshowtasks":
                            domainDefaultSettings.ShowTasks	 = bool.Parse(reader.Value);
                            break;
                        case "defaultshowspammenu":
                            domainDefaultSettings.ShowSpamMenu = bool.Parse(reader.Value);
                            break;
                        case "defaultshowuserreports":
                            domainDefaultSettings.ShowUserReports =  bool.Parse(reader.Value);
                            break;
                        case "defaultshowdomainreports":
                            domainDefaultSettings.ShowDomainReports = bool.Parse(reader.Value);
                            break;
                        case "defaultsmtpauthenticationrequired":
                            domainDefaultSettings.SmtpAuthenticationRequired = bool.Parse(reader.Value);
                            break;
                        case "defaultaltsmtpportenabled":
                            domainDefaultSettings.AltSmtpPortEnabled = bool.Parse(reader.Value);
                            break;
                        case "defaultallowunlimitedautoresponders":
                            domainDefaultSettings.AllowUnlimitedAutoResponders = bool.Parse(reader.Value);
                            break;
                        case "defaultsmtpport":
                            domainDefaultSettings.SmtpPort = int.Parse(reader.Value);
                            break;
                        case "defaultsharedcal":
                            domainDefaultSettings.SharedCal = bool.Parse(reader.Value);
                            break;
                        case "defaultsharedcontact":
                            domainDefaultSettings.SharedContact = bool.Parse(reader.Value);
                            break;
                        case "defaultsharedfolder":
                            domainDefaultSettings.SharedFolder = bool.Parse(reader.Value);
                            break;
                        case "defaultsharedgal":
                            domainDefaultSettings.SharedGAL = bool.Parse(reader.Value);
                            break;
                        case "defaultsharednotes":
                            domainDefaultSettings.SharedNotes = bool.Parse(reader.Value);
                            break;
                        case "defaultsharedtasks":
                            domainDefaultSettings.SharedTasks = bool.Parse(reader.Value);
                            break;
                        case "defaultrestrictedevent":
                            // Each defaultRestrictedEvent element adds one integer id. Save writes
                            // one element per id in list order, so a list of 3, 7 reads back as 3,
                            // 7.
                            domainDefaultSettings.RestrictedEvents.Add(int.Parse(reader.Value));
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Loads the user default settings from the reader data
        /// </summary>
        /// <param name="reader">reader to load data from</param>
        private void Load_UserDefaults(XmlTextReader reader)
        {
            // As with the domain defaults, absent elements keep their current values, and a
            // malformed value ends the whole parse, because this method has no try.
            string last = "";
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name.ToLowerInvariant() == "userdefaults")
                {
                    break;
                }
                else if (reader.NodeType == XmlNodeType.Element)
                {
                    last = reader.Name;
                }
                else if (reader.NodeType == XmlNodeType.Text)
                {
                    switch (last.ToLowerInvariant())
                    {
                        case "defaulttimezoneindex":
                            userDefaultSettings.TimeZoneIndex = int.Parse(reader.Value);
                            break;
                        case "defaultmailboxsize":
                            userDefaultSettings.MailboxSize = int.Parse(reader.Value);
                            break;
                        case "defaultwindowsdomainname":
                            // Text settings are taken as written. An element with no text yields
                            // no Text node, so the setting keeps its previous value rather than
                            // becoming empty.
                            userDefaultSettings.WindowsDomainName = reader.Value;
                            break;
                        case "defaultlockpassword":
                            userDefaultSettings.LockPassword = bool.Parse(reader.Value);
                            break;
                        case "defaulthidefromldap":
                            userDefaultSettings.HideFromLdap = bool.Parse(reader.Value);
                            break;
                        case "defaultforwardingaddress":
                            userDefaultSettings.ForwardingAddress = reader.Value;
                            break;
                        case "defaultdeletemailonforward":
                            userDefaultSettings.DeleteMailOnForward = bool.Parse(reader.Value);
                            break;
                        case "defaultblockimages":
                            userDefaultSettings.BlockImages = bool.Parse(reader.Value);
                            break;
                        case "defaultpreviewautopreview":
                            userDefaultSettings.PreviewAutoPreview = bool.Parse(reader.Value);
                            break;
                        case "defaultpreviewautomarkasread":
                            userDefaultSettings.PreviewAutoMarkAsRead = bool.Parse(reader.Value);
                            break;
                        case "defaultpreviewusepreview":
                            userDefaultSettings.PreviewUsePreview = bool.Parse(reader.Value);
                            break;
                        case "defaultpreviewonright":
                            userDefaultSettings.PreviewOnRight = bool.Parse(reader.Value);
                            break;
                        case "defaultautopopupreminders":
                            userDefaultSettings.AutoPopupReminders = bool.Parse(reader.Value);
                            break;
                        case "defaultdisablereminders":
                            userDefaultSettings.DisableReminders = bool.Parse(reader.Value);
                            break;
                        case "defaultenablesounds":
                            userDefaultSettings.EnableSounds = bool.Parse(reader.Value);
                            break;
                        case "defaultsyncpanels":
                            userDefaultSettings.SyncPanels = bool.Parse(reader.Value);
                            break;
                        case "defaultplusaddressingenable":
                            userDefaultSettings.PlusAddressingEnable = bool.Parse(reader.Value);
                            break;
                        case "defaultplusaddressingfolder":
                            userDefaultSettings.PlusAddressingFolder = reader.Value;
                            break;
                        case "defaultsortby":
                            userDefaultSettings.SortBy = reader.Value;
                            break;
                        case "defaultsortdescending":
                            userDefaultSettings.SortDescending = bool.Parse(reader.Value);
                            break;
                        case "defaultmessagesperpage":
                            userDefaultSettings.MessagesPerPage = int.Parse(reader.Value);
                            break;
                        case "defaultupcomingeventsduration":
                            userDefaultSettings.UpcomingEventsDuration = int.Parse(reader.Value);
                            break;
                        case "defaultmessagerefreshrateinseconds":
                            userDefaultSettings.MessageRefreshRateInSeconds = int.Parse(reader.Value);
                            break;
                        case "defaultviewmessagesas":
                            userDefaultSettings.ViewMessagesAs = reader.Value;
                            break;
                        case "defaultdeleteoption":
                            // DeleteOption is parsed by member name, ignoring case. Save writes
                            // the member name.
                            userDefaultSettings.DeleteOption = (DeleteOptionType)Enum.Parse(typeof(DeleteOptionType), reader.Value, true);
                            break;
                        case "defaultstartuppage":
                            userDefaultSettings.StartupPage = reader.Value;
                            break;
                        case "defaultopenmessageinwindow":
                            userDefaultSettings.OpenMessageInWindow = bool.Parse(reader.Value);
                            break;
                        case "defaultpopupcalendars":
                            userDefaultSettings.PopupCalendars = bool.Parse(reader.Value);
                            break;
                        case "defaultpopupcontacts":
                            userDefaultSettings.PopupContacts = bool.Parse(reader.Value);
                            break;
                        case "defaultpopupnotes":
                            userDefaultSettings.PopupNotes = bool.Parse(reader.Value);
                            break;
                        case "defaultpopuptasks":
                            userDefaultSettings.PopupTasks = bool.Parse(reader.Value);
                            break;
                        case "defaultserviceaccessmap":
                            // The service access map is stored as its integer value and cast back
                            // to UserServicePermissions. The cast accepts any integer, so unknown
                            // bit combinations pass through unchanged.
                            userDefaultSettings.ServiceAccessMap = (UserServicePermissions)int.Parse(reader.Value);
                            break;
                        case "defaultscrollmenu":
                            userDefaultSettings.ScrollMenu = bool.Parse(reader.Value);
                            break;
                        case "defaultdictionarylanguage":
                            userDefaultSettings.DictionaryLanguage = reader.Value;
                            break;
                        case "defaultcomposemethod":
                            userDefaultSettings.ComposeMethod = reader.Value;
                            break;
                        case "defaulttextencoding":
                            userDefaultSettings.TextEncoding = int.Parse(reader.Value);
                            break;
                        case "defaultforwardas":
                            userDefaultSettings.ForwardAs = reader.Value;
                            break;
                        case "defaultautosavedrafttime":
                            userDefaultSettings.AutoSaveDraftTime = int.Parse(reader.Value);
                            break;
                        case "defaultheaderdisplay":
                            userDefaultSettings.HeaderDisplay = reader.Value;
                            break;
                        case "defaultcomposefont":
                            userDefaultSettings.ComposeFont = reader.Value;
                            break;
                        case "defaultcomposefontsize":
                            userDefaultSettings.ComposeFontSize = reader.Value;
                            break;
                        case "defaultreplymessageindicator":
                            userDefaultSettings.ReplyMessageIndicator = reader.Value;
                            break;
                        case "defaultembedreplies":
                            userDefaultSettings.EmbedReplies = bool.Parse(reader.Value);
                            break;
                        case "defaultpopupnewmessage":
                            userDefaultSettings.PopupNewMessage = bool.Parse(reader.Value);
                            break;
                        case "defaultclosemessage":
                            userDefaultSettings.CloseMessage = bool.Parse(reader.Value);
                            break;
                        case "defaultsavecopyassent":
                            userDefaultSettings.SaveCopyAsSent = bool.Parse(reader.Value);
                            break;
                        case "defaultrequestreceipts":
                            userDefaultSettings.RequestReceipts = bool.Parse(reader.Value);
                            break;
                        case "defaultautotrustrecipients":
                            userDefaultSettings.AutoTrustRecipients = bool.Parse(reader.Value);
                            break;
                        case "defaultenabledomainkeysigning":
                            userDefaultSettings.EnableDomainKeySigning = bool.Parse(reader.Value);
                            break;
                        case "defaultdisablegreylisting":
                            userDefaultSettings.DisableGreylisting = bool.Parse(reader.Value);
                            break;
                        case "defaultuserenablepopretrieval":
                            userDefaultSettings.UserEnablePopRetrieval = bool.Parse(reader.Value);
                            break;
                        case "defaultuserenableimapretrieval":
                            userDefaultSettings.UserEnableImapRetrieval = bool.Parse(reader.Value);
                            break;
                        case "defaultauthtype":
                            userDefaultSettings.AuthType = (AuthenticationType)Enum.Parse(typeof(AuthenticationType), reader.Value, true);
                            break;
                        case "defaultreportcharttype":
                            // The chart type goes through GetReportChartType, so an unknown name
                            // gives Silverlight instead of throwing.
                            userDefaultSettings.ReportChartType = GetReportChartType(reader.Value);
                            break;
                        case "defaultenablesilverlightchartanimation":
                            userDefaultSettings.EnableSilverlightChartAnimation = bool.Parse(reader.Value);
                            break;
                        case "defaultmaxmessagesperhour":
                            userDefaultSettings.MaxMessagesPerHour = int.Parse(reader.Value);
                            break;
                        case "defaultmaxmessagesperhourenabled":
                            userDefaultSettings.MaxMessagesPerHourEnabled = bool.Parse(reader.Value);
                            break;
                        case "defaultmaxsmtpoutbandwidthperhour":
                            userDefaultSettings.MaxSmtpOutBandwidthPerHour = int.Parse(reader.Value);
                            break;
                        case "defaultmaxsmtpoutbandwidthperhourenabled":
                            userDefaultSettings.MaxSmtpOutBandwidthPerHourEnabled = bool.Parse(reader.Value);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// loads an ip access list from the specified reader into the specified access list
        /// </summary>
        /// <param name="reader">reader to load from</param>
        /// <param name="tag">xml tag to search for</param>
        /// <param name="accessList">access list to load the ip settings into</param>
        private void Load_IPAccessList(XmlTextReader reader, string tag, List<IPAccess> accessList)
        {
            // The single-entry layout fills the Address and Type holders, which are read after the
            // loop. buildDescription holds the Description last read, for the list layout's
            // WhiteList and BlackList values.
            string last = "";
            string buildIP = "";
            string buildDescription = "";
            string buildType = "";
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name.ToLowerInvariant() == tag.ToLowerInvariant())
                {
                    break;
                }
                else if (reader.NodeType == XmlNodeType.Element)
                {
                    // The description is reset whenever a Description element opens. An empty
                    // Description element therefore gives the next entry an empty description
                    // instead of the previous one.
                    last = reader.Name;
                    if (last.ToLowerInvariant() == "description")
                        buildDescription = string.Empty;
                }
                else if (reader.NodeType == XmlNodeType.Text)
                {
                    switch (last.ToLowerInvariant())
                    {
                        case "address":
                            buildIP = reader.Value;
                            break;
                        case "type":
                            // The type is upper-cased so that "whitelist" and "WhiteList" both
                            // match the comparison below.
                            buildType = reader.Value.ToUpperInvariant();
                            break;
						case "description":
							buildDescription = reader.Value;
							break;
                        // In the list layout, each WhiteList or BlackList value takes the most
                        // recent Description. Save writes Description before the address, so that
                        // order must be kept.
                        case "whitelist":
                            // In the list layout the element name itself gives the type, and the
                            // text is the IP as stored. Matching is on the lower-cased element
                            // name.
                            accessList.Add(new IPAccess(reader.Value, buildDescription, IPAccessType.WhiteList ) );
                            break;
                        case "blacklist":
                            accessList.Add(new IPAccess(reader.Value, buildDescription, IPAccessType.BlackList));
                            break;
                    }
                }
            }

            // This handles the single-entry layout, where one Address/Type pair sits directly in
            // the section. Only the last pair read is added, and only when Type is WHITELIST or
            // BLACKLIST.
            if (buildIP.Length > 0)
            {
                if (buildType == "WHITELIST")
                    accessList.Add(new IPAccess(buildIP, IPAccessType.WhiteList));
                else if (buildType == "BLACKLIST")
                    accessList.Add(new IPAccess(buildIP, IPAccessType.BlackList));
            }
        }

        /// <summary>
        /// Reads one SmtpAuthBypassList section into a single bypass item. Several address or
        /// description texts in the same section overwrite each other, so the last of each is kept.
        /// </summary>
        private void Load_SmtpAuthBypassList(XmlTextReader reader, List<SMTPAuthBypassItem> tempSmtpAuthBypassList)
        {
            string last = "";
            SMTPAuthBypassItem item = new SMTPAuthBypassItem();
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name.ToLowerInvariant() == "smtpauthbypasslist")
                {
                    break;
                }
                else if (reader.NodeType == XmlNodeType.Element)
                {
                    last = reader.Name;
                }
                else if (reader.NodeType == XmlNodeType.Text)
                {
                    switch (last.ToLowerInvariant())
                    {
                        case "address":
                            item.address = reader.Value;
                            break;
                        case "description":
                            item.description = reader.Value;
                            break;
                    }
                }
            }
            // One item is added per section even if address and description were missing, leaving
            // an empty item.
            tempSmtpAuthBypassList.Add(item);
        }

        /// <summary>
        /// Reads a SpamChecks or SpamOptions section into SpamCheckSettings and the individual
        /// check settings. Elements with their own readers, such as level actions, servers and
        /// custom rules, are handed off when they open. Plain values are applied from the text that
        /// follows their element. Nothing here catches parse errors, so a bad value ends the file
        /// parse.
        /// </summary>
        private void Load_SpamChecks(XmlTextReader reader)
        {
            // Custom rules are cleared at the start of each spam section, so a second spam section
            // replaces rules from an earlier one.
            SpamCheckSettings.spamCheckCustomBodyRuleSettings.RulesCollection.Clear();

            string last = "";
            while (reader.Read())
            {
                // A SpamChecks end tag leaves the loop and a SpamOptions end tag returns. Either
                // way parsing of this section stops there.
                if (reader.NodeType == XmlNodeType.EndElement)
                {
                    if (reader.Name.ToLowerInvariant() == "spamchecks")
                    {
                        break;
                    }
                    else if (reader.Name.ToLowerInvariant() == "spamoptions")
                    {
                        return;
                    }
                }
                
                if (reader.NodeType == XmlNodeType.Element)
                {
                    last = reader.Name;
                    switch (last.ToLowerInvariant())
                    {
                        case "spamlevellowaction":
                            // ContentFilterAction2.LoadFromXml reads the action element through
                            // its own end tag, whose name is given here in lower case.
                            SpamCheckSettings.spamLevelLowAction = ContentFilterAction2.LoadFromXml(reader, "spamlevellowaction");
                            break;
                        case "spamlevelmedaction":
                            SpamCheckSettings.spamLevelMedAction = ContentFilterAction2.LoadFromXml(reader, "spamlevelmedaction");
                            break;
                        case "spamlevelhighaction":
                            SpamCheckSettings.spamLevelHighAction = ContentFilterAction2.LoadFromXml(reader, "spamlevelhighaction");
                            break;
                        case "spamassassinserver":
                            // The server list is shared with other threads, so additions are made
                            // under its lock.
                            lock (SpamCheckSettings.spamAssassinServerList)
                            {
                                // Servers are appended to the list that Load cleared at the start,
                                // one entry per SpamAssassinServer element, in file order.
                                SpamCheckSettings.spamAssassinServerList.Add(SpamAssassinServer.LoadFromXml(reader, "spamassassinserver"));
                            }
                            break;
                        case "customheaderrule":
                            // A legacy custom header rule is converted to a header-contains body
                            // rule with the same weight and id. It is named "<header> contains
                            // <value>", for example "X-Spam contains yes".
                            CustomHeaderRule CHR = CustomHeaderRule.ReadFromXml(reader);
                            if (CHR != null)
                            {
                                CustomBodyRule CBR = new CustomBodyRule();
                                CBR.SpamWeight = CHR.Weight;
                                CBR.MatchMultiple = false;
                                CBR.RuleArg = CHR.Header;
                                CBR.RuleItems = new List<string> { CHR.Value };
                                // The converted rule takes the header rule's Guid as its id, so it
                                // keeps the same identity once Save writes it as a body rule.
                                CBR.RuleId = CHR.Guid;
                                CBR.RuleSource = CustomRuleSource.Both;
                                CBR.RuleType = CustomBodyRuleType.HeaderContains;
                                CBR.RuleName = CHR.Header + " contains " + CHR.Value;
                                SpamCheckSettings.spamCheckCustomBodyRuleSettings.RulesCollection.Add(CBR);
                            }
                            break;
                        case "custombodyrule":
                            // Body rules are added as returned, including a null result from
                            // ReadFromXml.
                            SpamCheckSettings.spamCheckCustomBodyRuleSettings.RulesCollection.Add(CustomBodyRule.ReadFromXml(reader));
                            break;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Text)
                {
                    switch (last.ToLowerInvariant())
                    {
                        case "greylistspamthreshold":
                            // The greylist spam threshold is read in this section, while the other
                            // greylist settings come from MailConfig.
                            greyList.SpamThreshold = int.Parse(reader.Value);
                            break;
                        case "greylistspamthresholdenabled":
                            greyList.SpamThresholdEnabled = bool.Parse(reader.Value);
                            break;
                        case "spamoutgoingblockthreshold":
                            SpamCheckSettings.spamOutgoingBlockThreshold = int.Parse(reader.Value);
                            break;
                        case "spamoutgoingblockingenabled":
                            SpamCheckSettings.spamOutgoingSpamBlockingEnabled = bool.Parse(reader.Value);
                            break;
                        case "spamsmtpblockingenabled":
                            SpamCheckSettings.spamSmtpBlockingEnabled = bool.Parse(reader.Value);
                            break;
                        case "spamsmtpblockthreshold":
                            SpamCheckSettings.spamSmtpBlockThreshold = int.Parse(reader.Value);
                            break;
                        case "allowdomainoverride":
                            SpamCheckSettings.spamCheckAllowDomainOverride = bool.Parse(reader.Value);
                            break;
                        case "allowuseroverride":
                            SpamCheckSettings.spamCheckAllowUserOverride = bool.Parse(reader.Value);
                            break;
                        case "spamlevellowweight":
                            SpamCheckSettings.spamLevelLowWeight = int.Parse(reader.Value);
                            break;
                        case "spamlevelmedweight":
                            SpamCheckSettings.spamLevelMedWeight = int.Parse(reader.Value);
                            break;
                        case "spamlevelhighweight":
                            SpamCheckSettings.spamLevelHighWeight = int.Parse(reader.Value);
                            break;
                        case "maxmessagesizetocontentscan":
                            SpamCheckSettings.maxMessageSizeToContentScan = int.Parse(reader.Value);
                            break;
                        case "reversedns":
                        case "enablereversedns":
                        case "reversednsenabled":
                            // Three element names are accepted for the reverse DNS switch so that
                            // older files still load.
                            spamCheckReverseDns.Enabled = bool.Parse(reader.Value);
                            break;
                        case "reversednssmtpenabled":
                            spamCheckReverseDns.SmtpEnabled = bool.Parse(reader.Value);
                            break;
                        case "reversednsoutgoingsmtpenabled":
                            spamCheckReverseDns.OutgoingSmtpEnabled = bool.Parse(reader.Value);
                            break;
                        case "reversednsweight":
                            spamCheckReverseDns.Weight = int.Parse(reader.Value);
                            break;
                        case "decluderecommendedweight_low":
                            spamCheckDeclude.RecommendedWeight_Low = int.Parse(reader.Value);
                            break;
                        case "decluderecommendedweight_medium":
                            spamCheckDeclude.RecommendedWeight_Medium = int.Parse(reader.Value);
                            break;
                        case "decludeenabledout":
                            spamCheckDeclude.EnabledOut = bool.Parse(reader.Value);
                            break;
                        case "decludeenabled":
                            spamCheckDeclude.Enabled = bool.Parse(reader.Value);
                            break;
                        case "decluderecommendedweight_high":
                            spamCheckDeclude.RecommendedWeight_High = int.Parse(reader.Value);
                            break;
                        case "spamcheckcustomheaders":
                            // The legacy custom-header flags and the body-rule flags are OR-ed
                            // together. If either is true the feature stays enabled, and a later
                            // false value cannot turn it off within this parse.
                            SpamCheckSettings.spamCheckCustomBodyRuleSettings.EnabledForFiltering |= bool.Parse(reader.Value);
                            break;
                        case "spamcheckoutcustomheaders":
                            SpamCheckSettings.spamCheckCustomBodyRuleSettings.EnabledForOut |= bool.Parse(reader.Value);
                            break;
                        case "spamcheckcustombodyrulesenabledforfiltering":
                            SpamCheckSettings.spamCheckCustomBodyRuleSettings.EnabledForFiltering |= bool.Parse(reader.Value);
                            break;
                        case "spamcheckcustombodyrulesenabledforout":
                            SpamCheckSettings.spamCheckCustomBodyRuleSettings.EnabledForOut |= bool.Parse(reader.Value);
                            break;
                        case "spamassassinheaderlogoption":
                            spamCheckSpamAssassin.HeaderLogOption = (InternalSpamAssassinHeaderLogOption)Enum.Parse(
                                typeof(InternalSpamAssassinHeaderLogOption), reader.Value, true);
                            break;
                        case "spamassassinchecktimeout":
                            spamCheckSpamAssassin.CheckTimeout = int.Parse(reader.Value);
                            break;
                        case "spamassassinfailuresbeforerestart":
                            spamCheckSpamAssassin.FailuresBeforeRestart = int.Parse(reader.Value);
                            break;
                        case "spamassassinenabled":
                            spamCheckSpamAssassin.Enabled = bool.Parse(reader.Value);
                            break;
                        case "spamassassinenabledout":
                            spamCheckSpamAssassin.EnabledOut = bool.Parse(reader.Value);
                            break;
                        case "spamassassinrecommendedweight_low":
                            spamCheckSpamAssassin.RecommendedWeight_Low = int.Parse(reader.Value);
                            break;
                        case "spamassassinrecommendedweight_medium":
                            spamCheckSpamAssassin.RecommendedWeight_Medium = int.Parse(reader.Value);
                            break;
                        case "spamassassinrecommendedweight_high":
                            spamCheckSpamAssassin.RecommendedWeight_High = int.Parse(reader.Value);
                            break;
                        case "spamassassintimeout":
                            spamCheckSpamAssassin.Timeout = int.Parse(reader.Value);
                            break;
                        case "spamassassinattempts":
                            spamCheckSpamAssassin.Attempts = int.Parse(reader.Value);
                            break;
                        case "spamassassinalgorithm":
                            spamCheckSpamAssassin.LoadBalanceAlg = int.Parse(reader.Value);
                            break;
                        case "internalspamassassinenabled":
                            spamCheckInternalSpamAssassin.Enabled = bool.Parse(reader.Value);
                            break;
                        case "internalspamassassinenabledout":
                            spamCheckInternalSpamAssassin.EnabledOut = bool.Parse(reader.Value);
                            break;
                        case "internalspamassassinrecommendedweight_low":
                            spamCheckInternalSpamAssassin.RecommendedWeight_Low = int.Parse(reader.Value);
                            break;
                        case "internalspamassassinrecommendedweight_medium":
                            spamCheckInternalSpamAssassin.RecommendedWeight_Medium = int.Parse(reader.Value);
                            break;
                        case "internalspamassassinrecommendedweight_high":
                            spamCheckInternalSpamAssassin.RecommendedWeight_High = int.Parse(reader.Value);
                            break;
                        case "internalspamassassindatafilespath":
                            spamCheckInternalSpamAssassin.DataFilesPath = reader.Value;
                            break;
                        case "internalspamassassinheaderlogoption":
                            spamCheckInternalSpamAssassin.HeaderLogOption = (InternalSpamAssassinHeaderLogOption)Enum.Parse(
                                typeof(InternalSpamAssassinHeaderLogOption), reader.Value, true);
                            break;
                        case "internalspamassassinthreshold":
                            // double.Parse uses the current culture, as does the ToString that
                            // Save uses. The value reads back on a machine with the same culture
                            // settings.
                            spamCheckInternalSpamAssassin.Threshold = double.Parse(reader.Value);
                            break;
                        case "commtouchenabled":
                            spamCheckCommtouch.AntiSpamEnabled = bool.Parse(reader.Value);
                            break;
                        case "commtouchenabledout":
                            spamCheckCommtouch.AntiSpamEnabledOut = bool.Parse(reader.Value);
                            break;
                        case "commtouchnoneweight":
                            spamCheckCommtouch.NoneWeight = int.Parse(reader.Value);
                            break;
                        case "commtouchunknownweight":
                            spamCheckCommtouch.UnknownWeight = int.Parse(reader.Value);
                            break;
                        case "commtouchsuspectweight":
                            spamCheckCommtouch.SuspectWeight = int.Parse(reader.Value);
                            break;
                        case "commtouchbulkweight":
                            spamCheckCommtouch.BulkWeight = int.Parse(reader.Value);
                            break;
                        case "commtouchconfirmedweight":
                            spamCheckCommtouch.ConfirmedWeight = int.Parse(reader.Value);
                            break;
                        case "commtouchavenabled":
                            spamCheckCommtouch.AntiVirusEnabled = bool.Parse(reader.Value);
                            break;
                        case "commtouchhighantivirusaction":
                            spamCheckCommtouch.HighAntiVirusAction = (CommtouchAntiVirusAction)Enum.Parse(
                                typeof(CommtouchAntiVirusAction), reader.Value, true);
                            break;
                        case "commtouchhighantivirusactiondata":
                            spamCheckCommtouch.HighAntiVirusActionData = reader.Value;
                            break;
                        case "commtouchmediumantivirusaction":
                            spamCheckCommtouch.MediumAntiVirusAction = (CommtouchAntiVirusAction)Enum.Parse(
                                typeof(CommtouchAntiVirusAction), reader.Value, true);
                            break;
                        case "commtouchmediumantivirusactiondata":
                            spamCheckCommtouch.MediumAntiVirusActionData = reader.Value;
                            break;
                        case "commtouchvirusantivirusaction":
                            spamCheckCommtouch.VirusAntiVirusAction = (CommtouchAntiVirusAction)Enum.Parse(
                                typeof(CommtouchAntiVirusAction), reader.Value, true);
                            break;
                        case "commtouchvirusantivirusactiondata":
                            spamCheckCommtouch.VirusAntiVirusActionData = reader.Value;
                            break;
                        case "clamdip":
                            spamCheckClamD.IP = reader.Value;
                            break;
                        case "clamdport":
                            spamCheckClamD.Port = int.Parse(reader.Value);
                            break;
                        case "clamdtimeout":
                            spamCheckClamD.Timeout = int.Parse(reader.Value);
                            break;
                        case "clamdfailuresbeforerestart":
                            spamCheckClamD.FailuresBeforeRestart = int.Parse(reader.Value);
                            break;
                        case "clamdenabled":
                            spamCheckClamD.Enabled = bool.Parse(reader.Value);
                            break;
                        case "clamdremote":
                            spamCheckClamD.Remote = bool.Parse(reader.Value);
                            break;
                        case "bayesianfilteringweight":
                            spamCheckBayesian.FilteringWeight = int.Parse(reader.Value);
                            break;
                        case "spammaxmbforbayesianstats":
                            spamCheckBayesian.MaxMBForBayesianStats = int.Parse(reader.Value);
                            break;
                        case "bayesianfilteringenabled":
                            spamCheckBayesian.FilteringEnabled = bool.Parse(reader.Value);
                            break;
                        case "bayesianoutgoingfilteringenabled":
                            spamCheckBayesian.OutFilteringEnabled = bool.Parse(reader.Value);
                            break;
                        case "spamprocessbayesianstatsthreshold":
                            spamCheckBayesian.ProcessBayesianStatsThreshold = int.Parse(reader.Value);
                            break;
                        case "spfenabled":
                            spfSettings.enabled = bool.Parse(reader.Value);
                            break;
                        case "spfsmtpenabled":
                            spfSettings.smtpEnabled = bool.Parse(reader.Value);
                            break;
                        case "spfoutgoingsmtpenabled":
                            spfSettings.smtpOutEnabled = bool.Parse(reader.Value);
                            break;
                        case "spffailweight":
                            spfSettings.wtFail = int.Parse(reader.Value);
                            break;
                        case "spfsoftfailweight":
                            spfSettings.wtSoftFail = int.Parse(reader.Value);
                            break;
                        case "spfneutralweight":
                            spfSettings.wtNeutral = int.Parse(reader.Value);
                            break;
                        case "spfnoneweight":
                            spfSettings.wtNone = int.Parse(reader.Value);
                            break;
                        case "spfnorecordweight":
                            spfSettings.wtNoRecord = int.Parse(reader.Value);
                            break;
                        case "spfpassweight":
                            // A positive pass weight from the file is stored negated: 5 becomes
                            // -5, while 0 and negative values are kept. Save applies the same step
                            // before writing.
                            spfSettings.wtPass = int.Parse(reader.Value);
                            // FIX FOR OLD WEIGHT PASS BUG
                            if (spfSettings.wtPass > 0)
                                spfSettings.wtPass *= -1;
                            break;
                        case "spfpermerrorweight":
                            spfSettings.wtPermError = int.Parse(reader.Value);
                            break;
                        case "spftemperrorweight":
                            spfSettings.wtTempError = int.Parse(reader.Value);
                            break;
                        case "dkpassweight":
                            // DomainKeys and DKIM pass weights follow the same sign rule as the
                            // SPF pass weight: a stored 3 is kept as -3.
                            dkSettings.wtPass = int.Parse(reader.Value);
                            // FIX FOR OLD WEIGHT PASS BUG
                            if (dkSettings.wtPass > 0)
                                dkSettings.wtPass *= -1;
                            break;
                        case "dkfailweight":
                            dkSettings.wtFail = int.Parse(reader.Value);
                            break;
                        case "dknoneweight":
                            dkSettings.wtNone = int.Parse(reader.Value);
                            break;
                        case "dkenabled":
                            dkSettings.enabled = bool.Parse(reader.Value);
                            break;
                        case "dkmessagesign":
                            dkSettings.MaxMessageSign = int.Parse(reader.Value);
                            break;
                        case "dkmessageverify":
                            dkSettings.MaxMessageVerify = int.Parse(reader.Value);
                            break;
                        case "dkmaxkeysize":
                            dkSettings.MaxKeySize = int.Parse(reader.Value);
                            break;
                        case "dkimpassweight":
                            dkimSettings.wtPass = int.Parse(reader.Value);
                            // FIX FOR OLD WEIGHT PASS BUG
                            if (dkimSettings.wtPass > 0)
                                dkimSettings.wtPass *= -1;
                            break;
                        case "dkimfailweight":
                            dkimSettings.wtFail = int.Parse(reader.Value);
                            break;
                        case "dkimnoneweight":
                            dkimSettings.wtNone = int.Parse(reader.Value);
                            break;
                        case "dkimenabled":
                            dkimSettings.enabled = bool.Parse(reader.Value);
                            break;
                        case "dkimmessagesign":
                            dkimSettings.MaxMessageSign = int.Parse(reader.Value);
                            break;
                        case "dkimmessageverify":
                            dkimSettings.MaxMessageVerify = int.Parse(reader.Value);
                            break;
                        case "dkimmaxkeysize":
                            dkimSettings.MaxKeySize = int.Parse(reader.Value);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Collects comparison type, description and compare string from one kill list entry, in
        /// either layout. The type text goes to KillListItem exactly as written.
        /// </summary>
        private KillListItem Load_KillList(XmlTextReader reader)
        {
            string last = "";
            string type = "";
            string description = "";
            string comparestr = "";
            while (reader.Read())
            {
                // Both the "killlist" and "killlistitem" end tags close an entry, so one parser
                // serves both layouts.
                if (
                    (reader.NodeType == XmlNodeType.EndElement && reader.Name.ToLowerInvariant() == "killlist") ||
                    (reader.NodeType == XmlNodeType.EndElement && reader.Name.ToLowerInvariant() == "killlistitem")
                )
                {
                    break;
                }
                else if (reader.NodeType == XmlNodeType.Element)
                {
                    last = reader.Name;
                }
                else if (reader.NodeType == XmlNodeType.Text)
                {
                    switch (last.ToLowerInvariant())
                    {
                        case "comparisontype":
                            type = reader.Value;
                            break;
                        case "description":
                            description = reader.Value;
                            break;
                        case "comparestr":
                            comparestr = reader.Value;
                            break;
                    }
                }
            }
            // An entry with neither a comparison type nor a compare string is discarded. One with
            // only a description yields null.
            if (type.Length > 0 || comparestr.Length > 0)
            {
                return new KillListItem(comparestr, description, type);
            }
            return null;
        }

        /// <summary>
        /// Reads one ForwardBlackList section. If it holds several domainName texts, only the last
        /// is kept.
        /// </summary>
        private void Load_ForwardBlackList(XmlTextReader reader, List<string> newForwardBlackList)
        {
            string last = "";
            string domainName = "";
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name.ToLowerInvariant() == "forwardblacklist")
                {
                    break;
                }
                else if (reader.NodeType == XmlNodeType.Element)
                {
                    last = reader.Name;
                }
                else if (reader.NodeType == XmlNodeType.Text)
                {
                    switch (last.ToLowerInvariant())
                    {
                        case "domainname":
                            domainName = reader.Value;
                            break;
                    }
                }
            }
            // One entry is added per section, possibly an empty string when no domainName was
            // present.
            newForwardBlackList.Add(domainName);
        }

        /// <summary>
        /// Reads one SpamIp4rLookups section into a single lookup for the caller's list. The caller
        /// publishes the list only after the whole file has been read.
        /// </summary>
        private void Load_SpamIp4rLookups(XmlTextReader reader, List<Ip4rLookup> tempList)
        {
            string last = "";
            // Missing fields take these defaults: enabled, weight 10, and other fields empty or
            // false.
            Ip4rLookup item = new Ip4rLookup("","","","",false);
            item.enabled = true;
            item.weight = 10;
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name.ToLowerInvariant() == "spamip4rlookups")
                {
                    break;
                }
                else if (reader.NodeType == XmlNodeType.Element)
                {
                    last = reader.Name;
                }
                else if (reader.NodeType == XmlNodeType.Text)
                {
                    // A bad value for one field is ignored and the others still load.
                    try
                    {
                        switch (last.ToLowerInvariant())
                        {
                            case "name":
                                item.name = reader.Value;
                                break;
                            case "domainlookup":
                                item.lookupDomain = reader.Value;
                                break;
                            case "description":
                                item.description = reader.Value;
                                break;
                            case "weight":
                                item.weight = int.Parse(reader.Value);
                                break;
                            case "requiredip":
                                item.requiredIP = reader.Value;
                                break;
                            case "enabled":
                                item.enabled = bool.Parse(reader.Value);
                                break;
                            case "isuribl":
                                item.isURIBL = bool.Parse(reader.Value);
                                break;
                            case "usebitmap":
                                item.useBitmap = bool.Parse(reader.Value);
                                break;
                            case "maxweight":
                                item.maxWeight = int.Parse(reader.Value);
                                break;
                            case "requirelookupmatch":
                                item.requireLookupMatch = bool.Parse(reader.Value);
                                break;
                            case "smtpenabled":
                                item.smtpEnabled = bool.Parse(reader.Value);
                                break;
                            case "smtpoutgoingenabled":
                                item.smtpEnabledOut = bool.Parse(reader.Value);
                                break;
                        }
                    }
                    catch
                    {
                    }
                }
            }
            // Lookups without a name are dropped.
            if (item.name.Length > 0)
                tempList.Add(item);
        }

        /// <summary>
        /// Reads a SmartHostServers section. Each Address text adds one smart host directly to
        /// smartHostManager, in file order.
        /// </summary>
        private void Load_SmarthostServers(XmlTextReader reader)
        {
            string last = "";
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name.ToLowerInvariant() == "smarthostservers")
                {
                    break;
                }
                else if (reader.NodeType == XmlNodeType.Element)
                {
                    last = reader.Name;
                }
                else if (reader.NodeType == XmlNodeType.Text)
                {
                    switch (last.ToLowerInvariant())
                    {
                        case "address":
                            smartHostManager.Add(new SmartHost()
                            {
                                Address = reader.Value
                            });
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// loads an admin ip access from the specified reader
        /// </summary>
        /// <param name="reader">reader to load from</param>
        private void Load_AdminAccessIP(XmlTextReader reader)
        {
            // A new IpAccess is filled for each section. Only its start, end, type and description
            // come from the file.
            IpAccess tempAccess = new IpAccess();
            string last = "";

            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name.ToLowerInvariant() == "adminaccessip")
                {
                    break;
                }
                else if (reader.NodeType == XmlNodeType.Element)
                {
                    last = reader.Name;
                }
                else if (reader.NodeType == XmlNodeType.Text)
                {
                    switch (last.ToLowerInvariant())
                    {
                        case "startip":
                            tempAccess.StartIP = reader.Value;
                            break;
                        case "endip":
                            tempAccess.EndIP = reader.Value;
                            break;
                        case "type":
                            int type = 0;
                            // The type text is trimmed and lower-cased before parsing, so a value
                            // with spaces around the number still reads.
                            string ip_type = reader.Value.Trim().ToLowerInvariant();
                            int.TryParse(ip_type, out type);
                            // A type of 0, or a value that is not a number, gives Single; any other
                            // number gives Range. Save writes the enum's numeric value so the two
                            // match.
                            tempAccess.Type = (type == 0) ? IPType.Single : IPType.Range;
                            break;
                        case "description":
                            tempAccess.Description = reader.Value;
                            break;
                    }
                }
            }

            // An admin access entry is kept only if it yields a non-empty IPStr.
            if (!string.IsNullOrEmpty(tempAccess.IPStr))
                SysAdminSettings.sysAdminAccessIPs.Add(tempAccess);
        }

        /// <summary>
        /// Gathers trimmed address, domain and ip texts from one WhiteList section into a single
        /// list and hands it to emailWhitelist.SetList. That replaces the whitelist's entries, and
        /// blank texts are left out.
        /// </summary>
        private void LoadSection_WhiteList(XmlTextReader reader)
        {
            List<string> whiteListEntries = new List<string>();
            string last = "";
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name.ToLowerInvariant() == "whitelist")
                {
                    break;
                }
                else if (reader.NodeType == XmlNodeType.Element)
                {
                    last = reader.Name;
                }
                else if (reader.NodeType == XmlNodeType.Text)
                {
                    switch (last.ToLowerInvariant())
                    {
                        case "address":
                            if ( reader.Value.Trim().Length > 0 )
                                whiteListEntries.Add(reader.Value.Trim());
                            break;
                        case "domain":
                            if (reader.Value.Trim().Length > 0)
                                whiteListEntries.Add(reader.Value.Trim());
                            break;
                        case "ip":
                            if (reader.Value.Trim().Length > 0)
                                whiteListEntries.Add(reader.Value.Trim());
                            break;
                    }
                }
            }
            emailWhitelist.SetList(whiteListEntries.ToArray());
        }

        /// <summary>
        /// Reads AutoCleanOptions: two override flags from text, and one AutoCleanSetting per
        /// AutoCleanOption element. The resulting array replaces autoCleanGlobalSettings, so a
        /// section with no options leaves it empty.
        /// </summary>
        private void Load_AutoCleanOptions(XmlTextReader reader)
        {
            ArrayList setting = new ArrayList();
            string last = "";

            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name.ToLowerInvariant() == "autocleanoptions")
                    break;

                if (reader.NodeType == XmlNodeType.Element)
                {
                    last = reader.Name;
                    switch (last.ToLowerInvariant())
                    {
                        case "autocleanoption":
                            setting.Add(AutoCleanSetting.LoadFromXml(reader, "autocleanoption"));
                            break;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Text)
                {
                    switch (last.ToLowerInvariant())
                    {
                        case "allowdomainoverride":
                            AutoCleanSettings.autoCleanAllowDomainOverride = bool.Parse(reader.Value);
                            break;
                        case "allowinbox":
                            AutoCleanSettings.autoCleanAllowInbox = bool.Parse(reader.Value);
                            break;
                    }
                }
            }

            AutoCleanSettings.autoCleanGlobalSettings = (AutoCleanSetting[])setting.ToArray(typeof(AutoCleanSetting));
        }

        /// <summary>
        /// Loads the ArchiveSettings from the xml input
        /// </summary>
        /// <param name="reader">reader to load (seek) data from</param>
        private void LoadSection_ArchiveRules(XmlTextReader reader, List<MessageArchiveRule> domainArchiveRuleList)
        {
            // MessageArchiveRule.LoadFromXml reads the rule starting at the current element. A
            // null result is not collected.
            MessageArchiveRule rule = MessageArchiveRule.LoadFromXml(reader);
            if (rule != null)
            {
                domainArchiveRuleList.Add(rule);
            }
        }

        /// <summary>
        /// Imports smart hosts from a domainForwarding.xml file in the mail root, if one exists,
        /// then deletes that file. Any failure is swallowed. If the failure comes before the
        /// delete, the file stays and the import runs again on the next Load. The imported hosts
        /// reach mailConfig.xml when Save writes smartHostManager.
        /// </summary>
        private void LoadDomainForwarding()
        {
            try
            {
                string DomainForwardingPath = Path.Combine(DataManager.mailRootPath, "domainForwarding.xml");
                if (File.Exists(DomainForwardingPath))
                {
                    List<SmartHost> fwdList = DomainForwardingXml.Load( DomainForwardingPath );
                    // Legacy forwarding entries are added as smart hosts. The file is then deleted
                    // so they are imported only once.
                    fwdList.Each(s => smartHostManager.Add(s));

                    // Delete the old file after we extract all old settings from it
                    File.Delete(DomainForwardingPath);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// This reads to the first end tag with the same lower-cased name. A nested element of that
        /// name would end the skip early.
        /// </summary>
        private void SkipSection(XmlTextReader reader, string tag)
        {
            while (reader.Read())
            {
                // The tag is already lower case, as Load passes it, so the comparison needs only
                // the reader's name lowered.
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name.ToLowerInvariant() == tag)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Reads an IPBindings section: outbound SMTP bind addresses, the default one, the binding
        /// option and SSL settings. Save writes MailConfig before IPBindings, so the edition
        /// checked for SSL settings is the one the Activation setter has just set from this same
        /// file.
        /// </summary>
        private void Load_IPBindings(XmlTextReader reader)
        {
            // Outbound bindings are rebuilt from the file on each load.
            DeliverySettings.OutboundDeliveryBindings.Clear();
            DeliverySettings.DefaultOutboundDeliveryBinding = "";

            string last = "";
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name.ToLowerInvariant() == "ipbindings")
                {
                    break;
                }

                if (reader.NodeType == XmlNodeType.Element)
                {
                    last = reader.Name;
                    switch (last.ToLowerInvariant())
                    {
                        case "sslsetting":
                            SSLSetting setting = SSLSetting.LoadFromXml(reader, "sslsetting");
                            // SSL settings are parsed in every case so the reader stays in step,
                            // but they are kept only for Enterprise and Small editions.
                            if (ServerSettings.functionality == EditionType.Enterprise || ServerSettings.functionality == EditionType.Small)
                                ServerSettings.sslSettings.Add(setting);
                            break;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Text)
                {
                    switch (last.ToLowerInvariant())
                    {
                        case "bind_smtp_out":
                            // Each bind_smtp_out text appends one outbound address, in file order,
                            // to the list cleared at the start of this method.
                            DeliverySettings.OutboundDeliveryBindings.Add(reader.Value);
                            break;
                        case "default_smtp_out":
                            DeliverySettings.DefaultOutboundDeliveryBinding = reader.Value;
                            break;
                        case "outbounddeliverybinding":
                            // The binding option is parsed by name, ignoring case. An unknown name
                            // throws and ends the file parse, since this method has no try.
                            DeliverySettings.outboundDeliveryBinding = (OutboundDeliveryBindingOption)Enum.Parse(typeof(OutboundDeliveryBindingOption), reader.Value, true);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Reads the MailConfig section. It covers system admin, password rules, logging, virus,
        /// SMTP, services, paths, retrieval, delivery, stat cleaning, LDAP, IMAP, POP, greylisting,
        /// events, archive and server settings. Each value is parsed inside its own try, so a bad
        /// value is only logged. The licence key and activation are applied after the section ends,
        /// followed by the derived message size in bytes.
        /// </summary>
        private void Load_MailConfig(XmlTextReader reader)
        {
            // Event groups and used reminder ids are lists built up element by element, so they
            // are reset first.
            EventSettings.eventGroups.Clear();
            EventSettings.usedReminderIds = new List<string>();

            string last = "";
            // Holds the activation text until the section ends. It is empty if the file has none,
            // and the Activation setter evaluates that empty string.
            string temp = "";
            // Holds the licence key text. An absent element stores an empty key, which the
            // Activation setter treats the same as a free key.
            string temp_licenseKey = "";
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name.ToLowerInvariant() == "mailconfig")
                {
                    break;
                }
                else if (reader.NodeType == XmlNodeType.Element)
                {
                    last = reader.Name;
                }
                else if (reader.NodeType == XmlNodeType.Text)
                {
                    // A value that fails to parse is logged with its element name and skipped, and
                    // the other settings still load.
                    try
                    {
                        switch (last.ToLowerInvariant())
                        {
                            case "rowsperpage":
                                SysAdminSettings.rowsPerPage = int.Parse(reader.Value);
                                break;
                            case "sysadminiprestriction":
                                // This flag only switches the restriction on or off. The permitted
                                // addresses come from the AdminAccessIP elements elsewhere in the
                                // file.
                                SysAdminSettings.sysAdminIPRestriction = bool.Parse(reader.Value);
                                break;
                            case "postmastermailbox":
                                SysAdminSettings.postMasterMailbox = reader.Value;
                                break;
                            case "sysadminusername":
                                SysAdminSettings.sysAdminUserName = reader.Value;
                                break;
                            case "welcomewizardprogress":
                                SysAdminSettings.welcomeWizardProgress = int.Parse(reader.Value);
                                break;
                            case "reportcharttype":
                                SysAdminSettings.reportChartType = GetReportChartType(reader.Value);
                                break;
                            case "enablesilverlightanimation":
                                SysAdminSettings.enableSilverlightAnimation = bool.Parse(reader.Value);
                                break;
                            case "allowskinsettingfordomains":
                                SysAdminSettings.allowSkinSettingForDomains = bool.Parse(reader.Value);
                                break;
                            case "allowdomainstooverrideurl":
                                SysAdminSettings.allowDomainsToOverrideUrl = bool.Parse(reader.Value);
                                break;
				            case "default5skin":
                                // The skin is stored under the element name default5Skin. Save
                                // writes the same name.
                                SysAdminSettings.defaultSkin = reader.Value;
                                break;
                            case "globalfilter_enablesubjectfilter":
                                SysAdminSettings.globalFilter_EnableSubjectFilter = bool.Parse(reader.Value);
                                break;
                            case "globalfilter_subjectsearchtext":
                                SysAdminSettings.globalFilter_SubjectSearchText = reader.Value;
                                break;
                            case "redirectonlogout":
                                SysAdminSettings.redirectOnLogout = bool.Parse(reader.Value);
                                break;
                            case "serverurl":
                                SysAdminSettings.serverUrl = reader.Value;
                                break;
                            case "messagecachetimeout":
                                SysAdminSettings.messageCacheTimeout = int.Parse(reader.Value);
                                break;
                            case "mailboxcachetimeout":
                                SysAdminSettings.mailboxCacheTimeout = int.Parse(reader.Value);
                                break;
                            case "sysadminpassword":
                                // An empty password element leaves the current password unchanged.
                                // A value that cannot be decoded clears the password.
                                if (reader.Value.Length > 0)
                                {
                                    // The encoded text is kept as well, so Save can still write
                                    // the previous encoded value if re-encoding fails.
                                    SysAdminSettings.sysAdminPasswordEncrypted = reader.Value;
                                    try
                                    {
                                        SysAdminSettings.sysAdminPassword = CryptographyHelper.DecodeFromBase64(
                                            CryptographyHelper.EncryptionAlgorithm.Blowfish, passwordKey,
                                            SysAdminSettings.sysAdminPasswordEncrypted);
                                    }
                                    catch
                                    {
                                        SysAdminSettings.sysAdminPassword = "";
                                    }
                                }
                                break;
                            case "ldap_loglevel":
                                LogSettings.LDAP_LogLevel = int.Parse(reader.Value);
                                break;
                            case "smtploglevel":
                                LogSettings.smtpLogLevel = int.Parse(reader.Value);
                                break;
                            case "popretrievalloglevel":
                                LogSettings.popRetrievalLogLevel = int.Parse(reader.Value);
                                break;
                            case "imapretrievalloglevel":
                                LogSettings.imapRetrievalLogLevel = int.Parse(reader.Value);
                                break;
                            case "imaploglevel":
                                LogSettings.imapLogLevel = int.Parse(reader.Value);
                                break;
                            case "deliveryloglevel":
                                LogSettings.deliveryLogLevel = int.Parse(reader.Value);
                                break;
                            case "eventsloglevel":
                                LogSettings.eventsLogLevel = int.Parse(reader.Value);
                                break;
                            case "activesyncloglevel":
                                LogSettings.activeSyncLogLevel = int.Parse(reader.Value);
                                break;
                            case "mailboximportloglevel":
                                LogSettings.mailboxImportLogLevel = int.Parse(reader.Value);
                                break;
                            case "syncmlloglevel":
                                LogSettings.syncMLLogLevel = int.Parse(reader.Value);
                                break;
                            case "firststartup":
                                SysAdminSettings.firstStartUp = bool.Parse(reader.Value);
                                break;
                            case "logcleaninginterval":
                                LogSettings.logCleaningInterval = int.Parse(reader.Value);
                                break;
                            case "logcleaningenabled":
                                LogSettings.logCleaningEnabled = bool.Parse(reader.Value);
                                break;
                            case "messageidloglevel":
                                LogSettings.messageIDLogLevel = int.Parse(reader.Value);
                                break;
                            case "poploglevel":
                                LogSettings.popLogLevel = int.Parse(reader.Value);
                                break;
                            case "passlength":
                                PasswordSettings.passLength = int.Parse(reader.Value);
                                break;
                            case "passlengthenabled":
                                PasswordSettings.passLengthEnabled = bool.Parse(reader.Value);
                                break;
                            case "passnumber":
                                PasswordSettings.passNumber = bool.Parse(reader.Value);
                                break;
                            case "passcapital":
                                PasswordSettings.passCapital = bool.Parse(reader.Value);
                                break;
                            case "passlower":
                                PasswordSettings.passLower = bool.Parse(reader.Value);
                                break;
                            case "passsymbol":
                                PasswordSettings.passSymbol = bool.Parse(reader.Value);
                                break;
                            case "disablepassstrength":
                                PasswordSettings.disablePassStrength = bool.Parse(reader.Value);
                                break;
                            case "passnotusername":
                                PasswordSettings.passNotUsername = bool.Parse(reader.Value);
                                break;
                            case "runexecutableonspoolmessages":
                                VirusSettings.runExecutableOnSpoolMessages = bool.Parse(reader.Value);
                                break;
                            case "spoolexecutablecmdline":
                                VirusSettings.spoolExecutableCmdLine = reader.Value;
                                break;
                            case "spoolexecutabletimeout":
                                VirusSettings.spoolExecutableTimeOut = int.Parse(reader.Value);
                                break;
                            case "spoolexecutablevisible":
                                VirusSettings.spoolExecutableVisible = bool.Parse(reader.Value);
                                break;
                            case "virusaction":
                                // Virus action and scanner are parsed by enum member name,
                                // ignoring case. An unknown name throws, is caught below and
                                // logged, and the setting keeps its value from Clear.
                                VirusSettings.virusAction = (VirusActionOption)Enum.Parse(typeof(VirusActionOption), reader.Value, true);
                                break;
                            case "virusquarentinedirectory":
                                VirusSettings.virusQuarentineDirectory = reader.Value;
                                break;
                            case "viruscommandpath":
                                VirusSettings.virusCommandPath = reader.Value;
                                break;
                            case "viruscommandenabled":
                                VirusSettings.virusCommandEnabled = bool.Parse(reader.Value);
                                break;
                            case "virusscanner":
                                VirusSettings.virusScanner = (VirusScannerType)Enum.Parse(typeof(VirusScannerType), reader.Value, true);
                                break;
                            case "enforcesmtpauth":
                                SMTPSettings.EnforceSMTPAuth = bool.Parse(reader.Value);
                                break;
                            case "maxbadconsecutiverecipients":
                                SMTPSettings.MaxBadConsecutiveRecipients = int.Parse(reader.Value);
                                break;
                            case "relaygateway":
                                SMTPSettings.relayGateway = reader.Value;
                                break;
                            case "relayoption":
                                SMTPSettings.relayOption = (RelayOption)Enum.Parse(typeof(RelayOption), reader.Value, true);
                                break;
                            case "smtpauthbypassrelay":
                                SMTPSettings.smtpAuthBypassRelay = bool.Parse(reader.Value);
                                break;
                            case "smtpcommandidletimeout":
                                SMTPSettings.smtpCommandIdleTimeout = int.Parse(reader.Value);
                                break;
                            case "smtpenableexpn":
                                SMTPSettings.smtpEnableExpn = bool.Parse(reader.Value);
                                break;
                            case "smtpenablevrfy":
                                SMTPSettings.smtpEnableVrfy = bool.Parse(reader.Value);
                                break;
                            case "smtpnoauthlogin":
                                SMTPSettings.smtpNoAuthLogin = bool.Parse(reader.Value);
                                break;
                            case "smtpbanner":
                                SMTPSettings.smtpBanner = reader.Value;
                                break;
                            case "smtpmaxbadcommands":
                                SMTPSettings.smtpMaxBadCommands = int.Parse(reader.Value);
                                break;
                            case "smtpmaxhopcount":
                                SMTPSettings.smtpMaxHopCount = int.Parse(reader.Value);
                                break;
                            case "smtpresponsecode_mailboxsizeexceeded":
                                SMTPSettings.smtpResponseCode_mailboxSizeExceeded = int.Parse(reader.Value);
                                break;
                            case "smtpsessiontimeoutenabled":
                                SMTPSettings.smtpSessionTimeoutEnabled = bool.Parse(reader.Value);
                                break;
                            case "smtpsessiontimeout":
                                SMTPSettings.smtpSessionTimeout = int.Parse(reader.Value);
                                break;
                            case "smtpthreads":
                                SMTPSettings.maxSmtpThreads = int.Parse(reader.Value);
                                break;
                            case "autospamnotificationenabled":
                                SMTPSettings.autoSpamNotificationEnabled = bool.Parse(reader.Value);
                                break;
                            case "autospamnotificationaddress":
                                SMTPSettings.autoSpamNotificationAddress = reader.Value;
                                break;
                            case "autospamnotificationcountthreshold":
                                SMTPSettings.autoSpamNotificationCountThreshold = int.Parse(reader.Value);
                                break;
                            case "autospamnotificationmonitortimeinminutes":
                                SMTPSettings.autoSpamNotificationMonitorTimeInMinutes = int.Parse(reader.Value);
                                break;
                            case "imapsessionidletimeout":
                                IMAPSettings.imapSessionIdleTimeout = int.Parse(reader.Value);
                                break;
                            case "popsessionidletimeout":
                                POPSettings.popSessionIdleTimeout = int.Parse(reader.Value);
                                break;
                            case "badsendermaxbadsessions":
                                badSenderMaxBadSessions = int.Parse(reader.Value);
                                break;
                            case "badsendertempwatchperiod":
                                badSenderTempWatchPeriod = int.Parse(reader.Value);
                                break;
                            case "badsendertempblockperiod":
                                badSenderTempBlockPeriod = int.Parse(reader.Value);
                                break;
                            case "disablereceivedappend":
                                SMTPSettings.disableReceivedAppend = bool.Parse(reader.Value);
                                break;
                            case "subport":
                                SMTPSettings.SubPort = int.Parse(reader.Value);
                                break;
                            case "subportip":
                                SMTPSettings.SubPortIP = reader.Value;
                                break;
                            case "subenabled":
                                SMTPSettings.SubEnabled = bool.Parse(reader.Value);
                                break;
                            case "validateallcerts":
                                SMTPSettings.validateAllCerts = bool.Parse(reader.Value);
                                break;
                            case "syncmlserviceenabled":
                                ServiceSettings.syncMLServiceEnabled = bool.Parse(reader.Value);
                                break;
                            case "runimap":
                                ServiceSettings.runImap = bool.Parse(reader.Value);
                                break;
                            case "runpop":
                                ServiceSettings.runPop = bool.Parse(reader.Value);
                                break;
                            case "runpopretrieval":
                                ServiceSettings.runPopRetrieval = bool.Parse(reader.Value);
                                break;
                            case "runimapretrieval":
                                ServiceSettings.runImapRetrieval = bool.Parse(reader.Value);
                                break;
                            case "runsmtp":
                                ServiceSettings.runSmtp = bool.Parse(reader.Value);
                                break;
                            case "ldap_runservice":
                                ServiceSettings.LDAP_RunService = bool.Parse(reader.Value);
                                break;
                            case "runspool":
                                ServiceSettings.runSpool = bool.Parse(reader.Value);
                                break;
                            case "rootmailpath":
                                // Paths are stored as given. Nothing here checks that the folders
                                // exist.
                                PathSettings.rootMailPath = reader.Value;
                                break;
                            case "logpath":
                                PathSettings.logPath = reader.Value;
                                break;
                            case "archivepath":
                                PathSettings.archivePath = reader.Value;
                                break;
                            case "popretrievaldownloadpath":
                                PathSettings.popRetrievalDownloadPath = reader.Value;
                                break;
                            case "imapretrievaldownloadpath":
                                PathSettings.imapRetrievalDownloadPath = reader.Value;
                                break;
                            case "spoolpath":
                                PathSettings.spoolPath = reader.Value;
                                break;
                            case "popretrievalinterval":
                                MessageRetrievalSettings.popRetrievalInterval = int.Parse(reader.Value);
                                // A POP retrieval interval of 0 is raised to 1.
                                if (MessageRetrievalSettings.popRetrievalInterval == 0)
                                    MessageRetrievalSettings.popRetrievalInterval = 1;
                                break;
                            case "popretrievalthreads":
                                MessageRetrievalSettings.maxPopRetrievalThreads = int.Parse(reader.Value);
                                break;
                            case "imapretrievalinterval":
                                // The IMAP retrieval interval is kept as read, including 0. Only
                                // the POP interval is raised from 0 to 1.
                                MessageRetrievalSettings.imapRetrievalInterval = int.Parse(reader.Value);
                                break;
                            case "imapretrievalthreads":
                                MessageRetrievalSettings.maxImapRetrievalThreads = int.Parse(reader.Value);
                                break;
                            case "contentfilterbouncerestrictionlevel":
                                DeliverySettings.cfBounceRestrictionLevel = (ContentFilterBounceRestrictionLevel)
                                    Enum.Parse(typeof(ContentFilterBounceRestrictionLevel), reader.Value, true);
                                break;
                            case "autoresponserestrictionlevel":
                                DeliverySettings.arRestrictionLevel = (AutoResponseRestrictionLevel)
                                    Enum.Parse(typeof(AutoResponseRestrictionLevel), reader.Value, true);
                                break;
                            case "allowsystemresponsestocatchallmessages":
                                DeliverySettings.allowSystemResponsesToCatchallMessages = bool.Parse(reader.Value);
                                break;
                            case "bouncednserrorsafterxattempts":
                                DeliverySettings.bounceDNSErrorsAfterXAttempts = int.Parse(reader.Value);
                                break;
                            case "catchallrestrictionlevel":
                                DeliverySettings.caRestrictionLevel = (CatchAllRestrictionLevel)
                                    Enum.Parse(typeof(CatchAllRestrictionLevel), reader.Value, true);
                                // A catch-all level read from this file marks the level as global.
                                DeliverySettings.caRestrictionLevelGlobal = true;
                                break;
                            case "deliverycommandtimeout":
                                DeliverySettings.deliveryCommandTimeout = int.Parse(reader.Value);
                                break;
                            case "disableoriginatingip":
                                DeliverySettings.disableOriginatingIP = bool.Parse(reader.Value);
                                break;
                            case "dnslookuptypeex":
                                // The lookup type is matched in lower case against four names. Any
                                // other text selects EvbeDex. Save writes the member name, so a
                                // saved OnlyDart reads back as OnlyDart.
                                if (reader.Value.ToLowerInvariant() == "dart")
                                {
                                    DeliverySettings.dnsLookupType = DnsLookupOption.Dart;
                                    break;
                                }
                                if (reader.Value.ToLowerInvariant() == "evbedex")
                                {
                                    DeliverySettings.dnsLookupType = DnsLookupOption.EvbeDex;
                                    break;
                                }
                                if (reader.Value.ToLowerInvariant() == "onlydart")
                                {
                                    DeliverySettings.dnsLookupType = DnsLookupOption.OnlyDart;
                                    break;
                                }
                                if (reader.Value.ToLowerInvariant() == "microsoft")
                                {
                                    DeliverySettings.dnsLookupType = DnsLookupOption.Microsoft;
                                    break;
                                }
                                DeliverySettings.dnsLookupType = DnsLookupOption.EvbeDex;
                                break;
                            case "doublebounceoption":
                                DeliverySettings.doubleBounceOption = (DoubleBounceOption)
                                    Enum.Parse(typeof(DoubleBounceOption), reader.Value, true);
                                break;
                            case "fallbacktoprimary":
                                DeliverySettings.fallbackToPrimary = bool.Parse(reader.Value);
                                break;
                            case "maxrelaythreads":
                                DeliverySettings.maxRelayThreads = int.Parse(reader.Value);
                                break;
                            case "maxmessagesizeinmb":
                                DeliverySettings.maxMessageSizeInMB = int.Parse(reader.Value);
                                break;
                            case "relayinterval":
                                DeliverySettings.relayInterval = int.Parse(reader.Value);
                                break;
                            case "spamforwardoption":
                                DeliverySettings.spamForwardOption = (RelayForwardSpamType)
                                    Enum.Parse(typeof(RelayForwardSpamType), reader.Value, true);
                                break;
                            case "spamrelayoption":
                                DeliverySettings.spamRelayOption = (RelayForwardSpamType)
                                    Enum.Parse(typeof(RelayForwardSpamType), reader.Value, true);
                                break;
                            case "relayretrytimes":
                                // The retry schedule is kept as raw text. It is not split or
                                // checked here.
                                DeliverySettings.relayRetryTimes = reader.Value;
                                break;
                            case "relaytogatewayonretry":
                                DeliverySettings.relayToGatewayOnRetry = int.Parse(reader.Value);
                                break;
                            case "bounceoutgoingblocks":
                                DeliverySettings.bounceOutgoingBlocks = bool.Parse(reader.Value);
                                break;
                            case "spamchecktimeout":
                                DeliverySettings.spamCheckTimeout = int.Parse(reader.Value);
                                break;
                            case "spoolsubspoolcount":
                                // The sub-spool count is stored in both the spool manager and the
                                // delivery settings, so both agree.
                                SpoolManager.SubSpools = int.Parse(reader.Value);
                                DeliverySettings.spoolSubSpools = SpoolManager.SubSpools;
                                break;
                            case "statcleanerautodeletedomainstats":
                                StatCleanerSettings.statCleanerAutoDeleteDomainStats = bool.Parse(reader.Value);
                                break;
                            case "statcleanerautodeletedomainstatsmonths":
                                StatCleanerSettings.statCleanerAutoDeleteDomainStatsMonths = int.Parse(reader.Value);
                                break;
                            case "statcleanerautodeleteserverstats":
                                StatCleanerSettings.statCleanerAutoDeleteServerStats = bool.Parse(reader.Value);
                                break;
                            case "statcleanerautodeleteserverstatsmonths":
                                StatCleanerSettings.statCleanerAutoDeleteServerStatsMonths = int.Parse(reader.Value);
                                break;
                            case "statcleanerautodeleteuserstats":
                                StatCleanerSettings.statCleanerAutoDeleteUserStats = bool.Parse(reader.Value);
                                break;
                            case "statcleanerautodeleteuserstatsmonths":
                                StatCleanerSettings.statCleanerAutoDeleteUserStatsMonths = int.Parse(reader.Value);
                                break;
                            case "statcleanerlastcompletiondate":
                                // DateTime.Parse uses the current culture, matching the
                                // ToShortDateString that Save writes. Only the date survives the
                                // round trip, and the time of day reads back as midnight.
                                StatCleanerSettings.statCleanerLastCompletionDate = DateTime.Parse(reader.Value);
                                break;
                            case "statcleanerprogress_domains":
                                StatCleanerSettings.statCleanerProgress_Domains = int.Parse(reader.Value);
                                break;
                            case "statcleanerprogress_users":
                                StatCleanerSettings.statCleanerProgress_Users = int.Parse(reader.Value);
                                break;
                            case "showaliasandlistinldap":
                                LDAPSettings.showAliasAndListInLDAP = bool.Parse(reader.Value);
                                break;
                            case "ldap_sessionidletimeout":
                                LDAPSettings.LDAP_SessionIdleTimeout = int.Parse(reader.Value);
                                break;
                            case "ldap_commandidletimeout":
                                LDAPSettings.LDAP_CommandIdleTimeout = int.Parse(reader.Value);
                                break;
                            case "ldap_disallowoptout":
                                LDAPSettings.LDAP_DisallowOptOut = bool.Parse(reader.Value);
                                break;
                            case "ldap_port":
                                LDAPSettings.LDAP_Port = int.Parse(reader.Value);
                                break;
                            case "imapidle":
                                IMAPSettings.imapIdle = bool.Parse(reader.Value);
                                break;
                            case "imapcommandidletimeoutinminutes":
                                IMAPSettings.imapCommandIdleTimeoutInMinutes = int.Parse(reader.Value);
                                break;
                            case "imapbanner":
                                IMAPSettings.imapBanner = reader.Value;
                                break;
                            case "imapmaxbadcommands":
                                IMAPSettings.imapMaxBadCommands = int.Parse(reader.Value);
                                break;
                            case "imapconnections":
                                IMAPSettings.imapConnections = int.Parse(reader.Value);
                                break;
                            case "imapidleconnections":
                                IMAPSettings.imapIdleConnections = int.Parse(reader.Value);
                                break;
                            case "popthreads":
                                POPSettings.maxPopThreads = int.Parse(reader.Value);
                                break;
                            case "popmaxbadcommands":
                                POPSettings.popMaxBadCommands = int.Parse(reader.Value);
                                break;
                            case "popcommandidletimeoutinminutes":
                                POPSettings.popCommandIdleTimeoutInMinutes = int.Parse(reader.Value);
                                break;
                            case "popbanner":
                                POPSettings.popBanner = reader.Value;
                                break;
                            case "greylist_useroverrideenabled":
                                greyList.UserOverrideEnabled = bool.Parse(reader.Value);
                                break;
                            case "greylist_enabled":
                                greyList.Enabled = bool.Parse(reader.Value);
                                break;
                            case "greylist_blockperiodinminutes":
                                greyList.BlockPeriodInMinutes = int.Parse(reader.Value);
                                break;
                            case "greylist_passedmessageexpirationinminutes":
                                greyList.PassedMessageExpirationInMinutes = int.Parse(reader.Value);
                                break;
                            case "greylist_recordexpirationindays":
                                greyList.RecordExpirationInDays = int.Parse(reader.Value);
                                break;
                            case "greylist_filteroption":
                                greyList.FilterOption = GetGreyListFilterOption(reader.Value);
                                break;
                            case "greylist_enableforipwithunknowncountry":
                                greyList.EnableForIpWithUnknownCountry = bool.Parse(reader.Value);
                                break;
                            case "eventgroup":
                                // Event groups are appended to the list cleared at the start of
                                // this method, one per element, so a reload does not repeat them.
                                EventSettings.eventGroups.Add(reader.Value);
                                break;
                            case "lastalertedversion":
                                EventSettings.lastAlertedVersion = reader.Value;
                                break;
                            case "popupalerttimeutc":
                                // The time is stored as the DateTime.ToBinary value, which Save
                                // writes the same way.
                                EventSettings.popupAlertTimeUTC = DateTime.FromBinary(long.Parse(reader.Value));
                                break;
                            case "usedreminderid":
                                EventSettings.usedReminderIds.Add(reader.Value);
                                break;
                            case "archiveallincomingmessages":
                                ArchiveSettings.archiveAllIncomingMessages = bool.Parse(reader.Value);
                                break;
                            case "archivealloutgoingmessages":
                                ArchiveSettings.archiveAllOutgoingMessages = bool.Parse(reader.Value);
                                break;
                            case "archiveddatalimitinmb":
                                ArchiveSettings.archivedDataLimitInMB = int.Parse(reader.Value);
                                break;
                            case "skipintradomainspamfiltering":
                                SpamCheckSettings.skipIntraDomainSpamFiltering = bool.Parse(reader.Value);
                                break;
                            case "verifysenderenabled":
                                SpamCheckSettings.verifySenderEnabled = bool.Parse(reader.Value);
                                break;
                            case "useprocfolder":
                                SpamCheckSettings.useProcFolder = bool.Parse(reader.Value);
                                break;
                            case "skipsmtpwhitelistedipspamcheck":
                                SpamCheckSettings.skipSmtpWhiteListedIPSpamCheck = bool.Parse(reader.Value);
                                break;
                            case "maxspamthreads":
                                SpamCheckSettings.maxSpamThreads = int.Parse(reader.Value);
                                break;
                            case "activation":
                                // The activation and licence key are held until the section ends
                                // so that both are set together below.
                                temp = reader.Value;
                                break;
                            case "bypassdnscache":
                                // Assigning the property sets both ServerSettings.enableDnsCache
                                // and DnsManager.cacheDns to the inverse of the text, so True
                                // turns caching off.
                                bypassDnsCache = bool.Parse(reader.Value);
                                break;
                            case "enabletlsifavailable":
                                ServerSettings.enableTlsIfAvailable = bool.Parse(reader.Value);
                                break;
                            case "dns1":
                                ServerSettings.dns1 = reader.Value;
                                break;
                            case "dns2":
                                ServerSettings.dns2 = reader.Value;
                                break;
                            case "hostname":
                                // The host name read here replaces the LocalEnvironment.DnsName
                                // default set by Clear. It is also the fallback that GetHostName
                                // returns.
                                ServerSettings.hostName = reader.Value;
                                break;
                            case "enablelitemode":
                                // SetFreeVersionLimits checks this flag for the Lite and Lite Plus
                                // editions. The Activation setter runs only after the section
                                // ends, so the flag is set from the file before it is used,
                                // wherever it appears in the section.
                                ServerSettings.enableLiteMode = bool.Parse(reader.Value);
                                break;
                            case "iphostnamemap":
                                // Each ipHostnameMap adds one ip=hostname entry for GetHostName to
                                // search, in file order.
                                ServerSettings.ipHostnameMaps.Add(reader.Value);
                                break;
                            case "reserveddomainname":
                                ServerSettings.reservedDomainNames.Add(reader.Value);
                                break;
                            case "disableremotebounces":
                                ServerSettings.disableRemoteBounces = bool.Parse(reader.Value);
                                break;
                            case "requiresendaddressauthmatch":
                                ServerSettings.requireSendAddressAuthMatch = bool.Parse(reader.Value);
                                break;
                            case "requiresenddomainauthmatch":
                                ServerSettings.requireSendDomainAuthMatch = bool.Parse(reader.Value);
                                break;
                            case "licensekey":
                                temp_licenseKey = reader.Value;
                                break;
                            case "oldlicensekey":
                                // The old licence key is stored as is and only written back by
                                // Save. The Activation setter does not look at it.
                                ServerSettings.oldLicenseKey = reader.Value;
                                break;
                            case "listenerqueuelength":
                                ServerSettings.listenerQueueLength = int.Parse(reader.Value);
                                // The listener queue length is never below 10; a stored 5 becomes
                                // 10.
                                ServerSettings.listenerQueueLength = Math.Max(10, ServerSettings.listenerQueueLength);
                                break;
                        }
                    }
                    catch
                    {
						// The log line names the element and its text, so a failed value can be
						// found in the file. The setting keeps whatever value it held before.
						if (activationLog != null)
							activationLog.Add("Unable to parse '" + reader.Value + "' value for '" + last + "'.", LogLevels.Exception);
                    }
                }
            }
            // The licence key is stored before Activation is assigned, because the Activation
            // setter compares against ServerSettings.licenseKey to pick free or licensed limits.
            ServerSettings.licenseKey = temp_licenseKey;
            // Assigning Activation runs the whole licence evaluation and sets edition, domain and
            // user limits.
            Activation = temp;
            // Byte limit derived from megabytes: 10 MB gives 10 × 1024 × 1024 = 10485760 bytes.
            DeliverySettings.maxMessageSizeInBytes = DeliverySettings.maxMessageSizeInMB * 1024 * 1024;
        }

        /// <summary>
        /// Applies Enterprise with unlimited domains and users while the beta period lasts, and
        /// returns whether it did. The Activation setter uses that result to skip the licence
        /// checks for beta builds.
        /// </summary>
        private bool SetBetaLimits()
        {
            DateTime ExpireDate = BetaExpiration;
            // Beta limits apply only before BetaExpiration. Afterwards this returns false and
            // changes nothing.
            if (DateTime.Now < ExpireDate)
            {
                ServerSettings.isActivated = true;
                ServerSettings.functionality = EditionType.Enterprise;
                // -1 is used as the unlimited value for domain and user counts.
                ServerSettings.maxDomains = -1;
                ServerSettings.maxUsers = -1;
                this.isBeta = true;

                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Clears an active license
        /// </summary>
        public void Deactivate()
        {
            // Free limits depend on lite mode and panel detection, as in SetFreeVersionLimits.
            // isActivated is left as it was.
            SetFreeVersionLimits();
            // The beta flag is cleared after free limits are set, so a later Activation assignment
            // starts from non-beta state.
            this.isBeta = false;
        }

        /// <summary>
        /// Chooses the edition and limits used without a paid licence, from lite mode and the
        /// control panel detection flags. The Activation setter and Deactivate call it.
        /// </summary>
        private void SetFreeVersionLimits()
        {
            // Lite Plus is checked before Lite because Lite Plus availability implies Lite
            // availability. Both require lite mode to be enabled.
            if (this.LitePlusVersionAvailable && ServerSettings.enableLiteMode)
            {
                ServerSettings.functionality = EditionType.LitePlus;
                ServerSettings.maxDomains = -1;
                ServerSettings.maxUsers = -1;
            }
            else if (this.LiteVersionAvailable && ServerSettings.enableLiteMode)
            {
                ServerSettings.functionality = EditionType.Lite;
                ServerSettings.maxDomains = -1;
                ServerSettings.maxUsers = -1;
            }
            else
            {
                // Without a detected control panel or lite mode, the fallback is the Small
                // edition: 1 domain and 10 users.
                ServerSettings.functionality = EditionType.Small;
                ServerSettings.maxDomains = 1;
                ServerSettings.maxUsers = 10;
            }
        }

        /// <summary>
        /// Returns the host name to present for a local endpoint. That is the first map entry whose
        /// IP part equals the endpoint's address, ignoring case, or ServerSettings.hostName when
        /// none matches.
        /// </summary>
        public string GetHostName(EndPoint EP)
        {
            string IP = "";
            IP = EP.ToString();
            // The address is the endpoint text up to the first colon. For a text of the form
            // address:port, the port is dropped before the maps are searched.
            int LocationOfPort = IP.IndexOf(":");
            if (LocationOfPort > -1)
                IP = IP.Substring(0, LocationOfPort);
            string[] parts;
            foreach (string map in ServerSettings.ipHostnameMaps)
            {
                try
                {
                    // Maps have the form "ip=hostname". The match ignores case, and malformed
                    // entries are skipped.
                    parts = map.Split(new char[]{'='});
                    if (parts[0].ToLowerInvariant() == IP.ToLowerInvariant())
                        return parts[1];
                }
                catch
                {
                }
            }
            // Without a matching map entry, the server host name is returned.
            return ServerSettings.hostName;
        }

        /// <summary>
        /// Same lookup as the EndPoint overload, for an endpoint already given as text.
        /// </summary>
        public string GetHostName(string EP)
        {
            string IP = EP;
            int LocationOfPort = IP.IndexOf(":");
            if (LocationOfPort > -1)
                IP = IP.Substring(0, LocationOfPort);
            string[] parts;
            foreach (string map in ServerSettings.ipHostnameMaps)
            {
                try
                {
                    parts = map.Split(new char[]{'='});
                    if (parts[0].ToLowerInvariant() == IP.ToLowerInvariant())
                        return parts[1];
                }
                catch
                {
                }
            }
            return ServerSettings.hostName;
        }

        /// <summary>
        /// True only when the current activation string has this add-on and the add-on reports
        /// itself active. The licence is parsed again on each read.
        /// </summary>
        public bool CommtouchAntiSpamLicensed
        {
            get
            {
                // A new License is parsed from the activation string on every read, so the result
                // follows the current activation without caching.
                License license = new License( this.Activation );
                AddOnDetails addon = license.CommtouchAntiSpamAddon;
                return addon != null && addon.IsActive;
            }
        }

        public bool CommtouchAntiVirusLicensed
        {
            get
            {
                License license = new License(this.Activation);
                AddOnDetails addon = license.CommtouchAntiVirusAddon;
                return addon != null && addon.IsActive;
            }
        }

        /// <summary>
        /// ActiveSync availability is also an add-on of the activation string. Like the other
        /// add-on flags, it is read fresh on each call.
        /// </summary>
        public bool ActiveSyncEnabled
        {
            get
            {
                License license = new License(this.Activation);
                AddOnDetails addon = license.ActiveSyncAddon;
                return addon != null && addon.IsActive;
            }
        }

        /// <summary>
        /// True when any of the three control panel detection flags is set. SetFreeVersionLimits
        /// uses it together with enableLiteMode.
        /// </summary>
        public bool LiteVersionAvailable
        {
            get
            {
                return (ControlPanelDetection.ControlPanelDetected || ControlPanelDetection.DotNetPanelDetected || ControlPanelDetection.PleskDetected);
            }
        }

        public bool LitePlusVersionAvailable
        {
            get
            {
                // Lite Plus needs both a detected panel (LiteVersionAvailable) and the SMB Plesk
                // flag.
                return LiteVersionAvailable && ControlPanelDetection.PleskIsSMB;
            }
        }


        /// <summary>
        /// The getter returns the stored string unchanged. The setter stores the string first and
        /// then evaluates it, so the string is kept and saved even when the evaluation marks the
        /// server not activated.
        /// </summary>
        public string Activation
        {
            get
            {
                return ServerSettings.activation;
            }
            set
            {
                ServerSettings.activation = value;
                try
                {
                    // An empty key or either free key gives free-version limits, and the server
                    // counts as activated. A beta build may then raise them to beta limits.
                    if (ServerSettings.licenseKey == "FREE_LICENSE_KEY_PLACEHOLDER_1" || ServerSettings.licenseKey == "FREE_LICENSE_KEY_PLACEHOLDER_2" || ServerSettings.licenseKey == "")
                    {
                        SetFreeVersionLimits();
                        ServerSettings.isActivated = true;
                        if (BetaVersion)
                            SetBetaLimits();
                    }
                    else
                    {
                        // The licence is parsed from the stored activation text, not from the key.
                        // The key only has to equal the licence's own key in the checks below.
                        License license = new License(ServerSettings.activation);

                        // set beta limits before we over-write them... this is in the case of beta licenses
                        if (BetaVersion && SetBetaLimits())
                            return;


                        bool correctVersion = true;
                        try
                        {
                            // If the running or maximum version cannot be read, the version check
                            // is treated as passed.
                            System.Version runningVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
                            correctVersion = (runningVersion <= license.Details.Product.MaxVersion);
                        }
                        catch
                        {
                            correctVersion = true;
                        }

                        // Activation fails if any of these is true: the key differs from the
                        // stored key, the build is newer than the licence allows, the licence has
                        // expired, it names another product, or it is bound to another machine
                        // name.
                        if (license.LicenseKey != ServerSettings.licenseKey ||
                            !correctVersion ||
                            license.IsExpired ||
                            !license.Details.Product.MasterProductName.EqualsInvariant("ZALLALIO") ||
                            !license.MachineName.EqualsInvariant(Environment.MachineName))
                        {
                            // A failed check clears isActivated but leaves the edition and limits
                            // as they were before this assignment.
                            ServerSettings.isActivated = false;
                        }
                        else
                        {
                            this.isBeta = false;
                            // Domain and user limits come straight from the licence product
                            // details.
                            ServerSettings.maxDomains = license.Details.Product.MaxDomains;
                            ServerSettings.maxUsers = license.Details.Product.MaxUsers;
                            // Only the "ENT" functionality key gives Enterprise; every other valid
                            // key gives Professional.
                            if (license.FunctionalityKey == "ENT")
                                ServerSettings.functionality = EditionType.Enterprise;
                            else
                                ServerSettings.functionality = EditionType.Professional;
                            ServerSettings.isActivated = true;
                        }
                    }
                }
                catch (Exception ex)
                {
					if (activationLog != null)
						activationLog.Add("Exception activating ZallaLio: " + ex.ToString(), LogLevels.Exception);
                    // On an exception, likewise, only isActivated is cleared, and the edition and
                    // limits stay as they were. The error is logged when activationLog is set.
                    ServerSettings.isActivated = false;
                }
            }
        }

        /// <summary>
        /// Lists the enabled checks in a fixed order: reverse DNS, Bayesian, the add-on antispam
        /// check, the internal and external SpamAssassin checks, SPF, DomainKeys, DKIM and custom
        /// rules. The Ip4rLookup entries follow at the end.
        /// </summary>
        public SpamCheck[] SpamChecks
        {
            get
            {
                // The list is built once and cached until Load clears it. Only enabled checks are
                // included, followed by every RBL lookup.
                if (spamChecks == null)
                {
                    ArrayList tempSpamChecks = new ArrayList();

                    if (spamCheckReverseDns.Enabled)
                    {
                        SpamCheck spamCheck = new SpamCheck(
                            "Reverse Dns Lookup",
                            "Checks to make sure that a reverse DNS entry exists for the senders IP address."
                        );
                        spamCheck.enabled = spamCheckReverseDns.Enabled;
                        spamCheck.weight = spamCheckReverseDns.Weight;
                        spamCheck.smtpEnabled = spamCheckReverseDns.SmtpEnabled;
                        tempSpamChecks.Add(spamCheck);
                    }
                    if (spamCheckBayesian.FilteringEnabled)
                    {
                        SpamCheck spamCheck = new SpamCheck(
                            "Bayesian Filtering",
                            "Checks to make sure that a reverse DNS entry exists for the senders IP address."
                        );
                        spamCheck.enabled = spamCheckBayesian.FilteringEnabled;
                        spamCheck.weight = spamCheckBayesian.FilteringWeight;
                        tempSpamChecks.Add(spamCheck);
                    }
                    if (spamCheckCommtouch.AntiSpamEnabled)
                    {
                        SpamCheck spamCheck = new SpamCheck(
                            "Commtouch",
                            "Runs the email through Commtouch"
                        );
                        spamCheck.enabled = spamCheckCommtouch.AntiSpamEnabled;
                        // These entries carry weight 0 because their weighting is held in their
                        // own settings.
                        spamCheck.weight = 0;
                        tempSpamChecks.Add(spamCheck);
                    }
                    if (spamCheckInternalSpamAssassin.Enabled)
                    {
                        SpamCheck spamCheck = new SpamCheck(
                            "Internal SpamAssassin",
                            "Runs email through internal SpamAssassin"
                        );
                        spamCheck.enabled = spamCheckInternalSpamAssassin.Enabled;
                        spamCheck.weight = 0;
                        tempSpamChecks.Add(spamCheck);
                    }
                    if (spamCheckSpamAssassin.Enabled)
                    {
                        SpamCheck spamCheck = new SpamCheck(
                            "SpamAssassin",
                            "Runs the email through the SpamAssassin software"
                        );
                        spamCheck.enabled = spamCheckSpamAssassin.Enabled;
                        spamCheck.weight = 0;
                        tempSpamChecks.Add(spamCheck);
                    }
                    if (spfSettings.enabled)
                    {
                        SpamCheck spamCheck = new SpamCheck(
                            "_SPF",
                            "Verifies the sender is sending the message from a trusted server"
                        );
                        spamCheck.enabled = true;
                        spamCheck.weight = 0;
                        tempSpamChecks.Add(spamCheck);
                    }
                    if (dkSettings.enabled)
                    {
                        SpamCheck spamCheck = new SpamCheck(
                            "_DK",
                            "Verifies the domain key is sending the message from a trusted server"
                        );
                        spamCheck.enabled = true;
                        spamCheck.weight = 0;
                        tempSpamChecks.Add(spamCheck);
                    }
                    if (dkimSettings.enabled)
                    {
                        SpamCheck spamCheck = new SpamCheck(
                            "_DKIM",
                            "Verifies the domain key is sending the message from a trusted server"
                        );
                        spamCheck.enabled = true;
                        spamCheck.weight = 0;
                        tempSpamChecks.Add(spamCheck);
                    }
                    if (SpamCheckSettings.spamCheckCustomBodyRuleSettings.EnabledForFiltering)
                    {
                        SpamCheck spamCheck = new SpamCheck(
                            "Custom Rules",
                            "Runs user defined custom rules"
                        );
                        spamCheck.enabled = true;
                        spamCheck.weight = 0;
                        tempSpamChecks.Add(spamCheck);
                    }
                    foreach (Ip4rLookup item in SpamCheckSettings.spamIp4rLookups)
                    {
                        // The typed ToArray below needs every element to be a SpamCheck, so each
                        // Ip4rLookup is stored in the array as a SpamCheck.
                        tempSpamChecks.Add(item);
                    }
                    spamChecks = (SpamCheck[])tempSpamChecks.ToArray(typeof(SpamCheck));
                }
                return spamChecks;
            }
        }

        public IPAddress[] LocalIpList
        {
            get
            {
                // The cache is rebuilt when it is empty or when the clock hour differs from the
                // hour of the last load. Only the hour number is compared, so a load at 14:05 is
                // not refreshed by a call at 14:30 the next day if no call came in between.
                if (ipArr.Length == 0 || hourOfLastIPLoad != DateTime.Now.Hour)
                {
                    hourOfLastIPLoad = DateTime.Now.Hour;
                    ipArr = GetIPs();
                }
                // A copy is returned so callers cannot change the cached array that later callers
                // share.
                return (IPAddress[])ipArr.Clone();
            }
        }

        /// <summary>
        /// String forms of LocalIpList, made with IPAddress.ToString and returned as a copy of the
        /// cached array.
        /// </summary>
        public string[] LocalIPStrArr
        {
            get
            {
                IPAddress[] arr = LocalIpList;
                if (localIPStrArr.Length != arr.Length)
                {
                    string[] temp = new string[arr.Length];
                    for (int i = 0; i < temp.Length; i++)
                        temp[i] = arr[i].ToString();
                    localIPStrArr = temp;
                }
                return (string[])localIPStrArr.Clone();
            }
        }

        /// <summary>
        /// Merges loopback, the addresses DNS reports for Mailman.hostName and the addresses found
        /// in the adapter registry keys into one array.
        /// </summary>
        private IPAddress[] GetIPs()
        {
            ArrayList returnList = new ArrayList();
            IPAddress[] ipList1 = GetIPsFromDns();
            IPAddress[] ipList2 = GetIPsFromRegistry();
            // Loopback is always the first entry. Duplicates are dropped, so an address reported
            // by both DNS and the registry appears only once.
            returnList.Add(IPAddress.Parse("127.0.0.1"));
            for (int i = 0; i < ipList1.Length; i++)
            {
                // DNS results are added before registry results, so DNS order wins when both
                // sources report the same address.
                if (Parser.VerifyIP(ipList1[i].ToString()) && !returnList.Contains(ipList1[i]))
                    returnList.Add(ipList1[i]);
            }
            for (int i = 0; i < ipList2.Length; i++)
            {
                // Only addresses whose text passes Parser.VerifyIP are added, the same test used
                // for the DNS results above.
                if (Parser.VerifyIP(ipList2[i].ToString()) && !returnList.Contains(ipList2[i]))
                    returnList.Add(ipList2[i]);
            }
            return (IPAddress[])returnList.ToArray(typeof(IPAddress));
        }

        /// <summary>
        /// Looks up the addresses registered for Mailman.hostName and returns an empty array when
        /// the lookup fails.
        /// </summary>
        private IPAddress[] GetIPsFromDns()
        {
            IPAddress[] ip = new IPAddress[0];
            try
            {
                // Name resolution failures are swallowed, so an unreachable resolver only leaves
                // the DNS part empty.
                IPHostEntry host = Dns.GetHostEntry(Mailman.hostName);
                ip = host.AddressList;
            }
            catch
            {
            }
            return ip;
        }

        /// <summary>
        /// Reads the IPAddress values of each network card's TCP/IP service key from the local
        /// machine registry.
        /// </summary>
        private IPAddress[] GetIPsFromRegistry()
        {
            ArrayList returnList = new ArrayList();
            // Any registry or parse failure ends the scan and returns whatever was collected so
            // far.
            try
            {
                string subkey = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion\NetworkCards";
                string sBaseSubKey1 = @"SYSTEM\CurrentControlSet\Services\";
                RegistryKey keyL = Registry.LocalMachine;
                RegistryKey key1 = keyL.OpenSubKey(subkey);
                if (key1 == null) return new IPAddress[0];
                string[] networkCards = key1.GetSubKeyNames();
                key1.Close();
                foreach (string networkCard in networkCards)
                {
                    string sKeyName = subkey + @"\" + networkCard;
                    RegistryKey key2 = keyL.OpenSubKey(sKeyName);
                    if (key2 == null) return new IPAddress[0];
                    // The card's ServiceName selects the Services\<name>\Parameters\Tcpip key that
                    // holds its addresses.
                    string sServiceName = (string)key2.GetValue("ServiceName");
                    string keys3 = sBaseSubKey1 + sServiceName + @"\Parameters\Tcpip";
                    RegistryKey key3 = keyL.OpenSubKey(keys3);
                    if (key3 != null)
                    {
                        // The Tcpip IPAddress value is a multi-string, so it is cast to string[].
                        // Adapters without it are skipped.
                        string[] ips = (string[])key3.GetValue("IPAddress");
                        if (ips != null)
                        {
                            for (int i = 0; i < ips.Length; i++)
                            {
                                string ip = ips[i].Trim();
                                // Unset and loopback entries are left out here; GetIPs adds
                                // loopback itself.
                                if (ip != "0.0.0.0" && ip != "127.0.0.1")
                                    returnList.Add(IPAddress.Parse(ip));
                            }
                        }
                        key3.Close();
                    }
                }
                keyL.Close();
            }
            catch
            {
            }
            return (IPAddress[])returnList.ToArray(typeof(IPAddress));
        }

        /// <summary>
        /// An empty resolved value is resolved again on every read, so a lookup that found nothing
        /// is retried later.
        /// </summary>
        public string ResolvedDns1
        {
            get
            {
                if (ServerSettings.resolvedDns1.IsNullOrEmpty())
                {
                    ResolveDNS1();
                }

                return ServerSettings.resolvedDns1;
            }

            // Setting stores the configured server and resolves at once. When the stored value is
            // empty, ResolveDNS1 may take dns2 or the system list instead.
            set
            {
                ServerSettings.dns1 = value;
                ResolveDNS1();
            }
        }

        /// <summary>
        /// Same pattern as ResolvedDns1, using ResolveDNS2, which never falls back to dns1.
        /// </summary>
        public string ResolvedDns2
        {
            get
            {
                if (ServerSettings.resolvedDns2.IsNullOrEmpty())
                {
                    ResolveDNS2();
                }

                return ServerSettings.resolvedDns2;
            }

            set
            {
                ServerSettings.dns2 = value;
                ResolveDNS2();
            }
        }

        /// <summary>
        /// With dns1 empty and dns2 set, resolvedDns1 takes the dns2 value, and resolvedDns2 is not
        /// changed here.
        /// </summary>
        private void ResolveDNS1()
        {
            // The first DNS server falls back to the second configured server, then to system name
            // servers. The system lookup can fill both resolved values at once.
            if (ServerSettings.dns1.HasValue())
            {
                ServerSettings.resolvedDns1 = ServerSettings.dns1;
            }
            else if (ServerSettings.dns2.HasValue())
            {
                ServerSettings.resolvedDns1 = ServerSettings.dns2;
            }
            else
            {
                var nameServers = WMI.GetDns();
                // With no name servers returned, both resolved values keep what they held, and the
                // getters try again on the next read.
                if (nameServers.Count > 0)
                {
                    ServerSettings.resolvedDns1 = nameServers[0];
                }

                if (nameServers.Count > 1)
                {
                    ServerSettings.resolvedDns2 = nameServers[1];
                }
            }
        }

        private void ResolveDNS2()
        {
            // The second server uses only its configured value or the second system name server,
            // never dns1.
            if (ServerSettings.dns2.HasValue())
            {
                ServerSettings.resolvedDns2 = ServerSettings.dns2;
            }
            else
            {
                // Only the second system name server is used. With fewer than two, resolvedDns2
                // keeps its previous value.
                var nameServers = WMI.GetDns();
                if (nameServers.Count > 1)
                {
                    ServerSettings.resolvedDns2 = nameServers[1];
                }
            }
        }

        public void Clear()
        {
            // Defaults applied before each load. Values missing from the file keep these.
            ServerSettings.hostName = LocalEnvironment.DnsName;
            SMTPSettings.relayOption = RelayOption.Anyone;
            DeliverySettings.spamForwardOption = RelayForwardSpamType.None;
            DeliverySettings.spamRelayOption = RelayForwardSpamType.Low;
            DeliverySettings.doubleBounceOption = DoubleBounceOption.SendToPostmaster;
            VirusSettings.virusAction = VirusActionOption.Delete;
            VirusSettings.virusScanner = VirusScannerType.None;
            // The five access lists are emptied in place. Managers built by an earlier Load were
            // handed these same list objects.
            smtpIPAccessList.Clear();
            popIPAccessList.Clear();
            imapIPAccessList.Clear();
            LDAP_IPAccessList.Clear();
            GreyList_IPAccessList.Clear();
        }

        /// <summary>
        /// Forwards a block reported by an access manager to newBlockEvent, and does nothing when
        /// no handler is attached.
        /// </summary>
        private void NewIntrusionBlockHandler(string ip, IntrusionDetectionType type)
        {
            if (newBlockEvent != null)
                newBlockEvent(ip, type);
        }

        /// <summary>
        /// Parses the filter option by member name after trimming, ignoring case.
        /// </summary>
        private GreyListFilterOption GetGreyListFilterOption(string filterStr)
        {
            // Unknown or malformed filter values fall back to Everyone.
            GreyListFilterOption option = GreyListFilterOption.Everyone;
            try
            {
                option = (GreyListFilterOption)Enum.Parse(typeof(GreyListFilterOption), filterStr.Trim(), true);
            }
            catch
            {
                option = GreyListFilterOption.Everyone;
            }
            return option;
        }

        /// <summary>
        /// Maps a virus action name, ignoring case: DELETE gives Delete, and INFORMSENDER or any
        /// other text gives InformSender.
        /// </summary>
        private VirusActionOption GetVirusAction(string virusAction)
        {
            switch (virusAction.ToUpperInvariant())
            {
                case "DELETE":
                    return VirusActionOption.Delete;
                case "INFORMSENDER":
                    return VirusActionOption.InformSender;
            }
            return VirusActionOption.InformSender;
        }

        /// <summary>
        /// Maps the two known scanner names, ignoring case. Any other text gives None.
        /// </summary>
        private VirusScannerType GetVirusScanner(string virusScanner)
        {
            switch (virusScanner.ToUpperInvariant())
            {
                case "NONE":
                    return VirusScannerType.None;
                case "TRENDMICRO":
                    return VirusScannerType.TrendMicro;
            }
            return VirusScannerType.None;
        }

        /// <summary>
        /// Parses a chart type by exact, case-sensitive member name or by number. Save writes the
        /// member name, so stored values read back.
        /// </summary>
        private ReportChartType GetReportChartType(string typeStr)
        {
            try
            {
                return (ReportChartType)Enum.Parse(typeof(ReportChartType), typeStr);
            }
            catch
            {
            }

            // An unparsable chart type falls back to Silverlight.
            return ReportChartType.Silverlight;
        }

        /// <summary>
        /// saves the configuration to file.  locks if already saving.
        /// </summary>
        public void Save()
        {
            // The first-start flag is cleared before writing so every saved file records that
            // startup has happened.
            SysAdminSettings.firstStartUp = false;

            // The live file, the temporary file being written and the backup all sit in
            // DataManager.mailRootPath. CommitTempFile swaps them after writing.
            string mailConfigPath = Path.Combine(DataManager.mailRootPath, "mailConfig.xml");
            string tempMailConfigPath = Path.Combine(DataManager.mailRootPath, "mailConfig_temp.xml");
            string backupMailConfigPath = Path.Combine(DataManager.mailRootPath, "mailConfig_bak.xml");

            // Declared outside the try so that the finally block can close a writer left open by
            // an exception.
            XmlTextWriter writer = null;
			// The instance lock keeps a concurrent Load from rereading the file while it is
			// written. The reload at the end runs after this block.
			lock (this)
			{
				try
				{
					try
					{
						// The password is re-encoded before writing. If encoding fails, the
						// previous encoded value is written.
						SysAdminSettings.sysAdminPasswordEncrypted = CryptographyHelper.EncodeToBase64(
									CryptographyHelper.EncryptionAlgorithm.Blowfish, passwordKey, SysAdminSettings.sysAdminPassword);
					}
					catch
					{
					}
					// The file is written to a temporary path and committed afterwards with a
					// backup, so a failure part way through leaves the current file intact.
					writer = new XmlTextWriter(tempMailConfigPath, System.Text.Encoding.UTF8);
					writer.Formatting = Formatting.Indented;
					writer.WriteStartDocument();
					// Section names are written in mixed case. The loader compares them in lower
					// case, so both spellings name the same sections.
					writer.WriteStartElement("MailConfigDataSet");
					// MailConfig comes first so that, on reload, the licence is evaluated before
					// IPBindings decides whether to keep SSL settings.
					writer.WriteStartElement("MailConfig");

						writer.WriteComment( " ** Licensing ************************************ ");
						// The order of licence key and activation inside the section does not
						// matter, because the loader applies both only after the section ends.
						writer.WriteElementString("licenseKey", ServerSettings.licenseKey);
                        writer.WriteElementString("oldLicenseKey", ServerSettings.oldLicenseKey);
						writer.WriteElementString("activation", ServerSettings.activation);
						
						writer.WriteComment( " ** System Admin ********************************* ");
						// These comments are ignored by the loader, which reacts only to elements
						// and text.
						writer.WriteComment( " ** To reset admin password, delete these items ** ");
						writer.WriteComment( " ** and then restart the ZallaLio Service.   ** ");
						writer.WriteComment( " ************************************************* ");
						writer.WriteElementString("sysAdminUserName", SysAdminSettings.sysAdminUserName);
						// Only the encoded form is written, never the plain password. The loader
						// decodes it with the same key.
						writer.WriteElementString("sysAdminPassword", SysAdminSettings.sysAdminPasswordEncrypted);
						writer.WriteComment( " ************************************************* ");

						writer.WriteComment( " ** SystemAdmin Settings ************************* ");
						writer.WriteElementString("postMasterMailbox", SysAdminSettings.postMasterMailbox);
						// firstStartUp is written as False, since Save cleared it before writing.
						writer.WriteElementString("firstStartUp", SysAdminSettings.firstStartUp.ToString());
						writer.WriteElementString("rowsPerPage", SysAdminSettings.rowsPerPage.ToString());
						writer.WriteElementString("sysAdminIPRestriction", SysAdminSettings.sysAdminIPRestriction.ToString());
						writer.WriteElementString("welcomeWizardProgress", SysAdminSettings.welcomeWizardProgress.ToString());
                        writer.WriteElementString("EnableSilverlightAnimation", SysAdminSettings.enableSilverlightAnimation.ToString());
                        writer.WriteElementString("reportChartType", SysAdminSettings.reportChartType.ToString());
                        writer.WriteElementString("serverUrl", SysAdminSettings.serverUrl);
                        writer.WriteElementString("mailboxCacheTimeout", SysAdminSettings.mailboxCacheTimeout.ToString());
						writer.WriteElementString("messageCacheTimeout", SysAdminSettings.messageCacheTimeout.ToString());
						writer.WriteElementString("redirectOnLogout", SysAdminSettings.redirectOnLogout.ToString());
						writer.WriteElementString("globalFilter_EnableSubjectFilter", SysAdminSettings.globalFilter_EnableSubjectFilter.ToString());
                        writer.WriteElementString("globalFilter_SubjectSearchText", SysAdminSettings.globalFilter_SubjectSearchText);
						writer.WriteElementString("default5Skin", SysAdminSettings.defaultSkin);
						writer.WriteElementString("allowSkinSettingForDomains", SysAdminSettings.allowSkinSettingForDomains.ToString());
						writer.WriteElementString("allowDomainsToOverrideUrl", SysAdminSettings.allowDomainsToOverrideUrl.ToString());

						writer.WriteComment( " ** Password Restrictions ************************ ");
						writer.WriteElementString("passNumber",	PasswordSettings.passNumber.ToString());
						writer.WriteElementString("passCapital", PasswordSettings.passCapital.ToString());
						writer.WriteElementString("passLower", PasswordSettings.passLower.ToString());
						writer.WriteElementString("passSymbol",	PasswordSettings.passSymbol.ToString());
						writer.WriteElementString("disablePassStrength", PasswordSettings.disablePassStrength.ToString());
						writer.WriteElementString("passLength",	PasswordSettings.passLength.ToString());
						writer.WriteElementString("passLengthEnabled", PasswordSettings.passLengthEnabled.ToString());
						writer.WriteElementString("passNotUsername", PasswordSettings.passNotUsername.ToString());

						writer.WriteComment( " ** Log Settings ********************************* ");
						writer.WriteElementString("smtpLogLevel", LogSettings.smtpLogLevel.ToString());
						writer.WriteElementString("popRetrievalLogLevel", LogSettings.popRetrievalLogLevel.ToString());
						writer.WriteElementString("imapRetrievalLogLevel", LogSettings.imapRetrievalLogLevel.ToString());
						writer.WriteElementString("popLogLevel", LogSettings.popLogLevel.ToString());
						writer.WriteElementString("activeSyncLogLevel", LogSettings.activeSyncLogLevel.ToString());
						writer.WriteElementString("mailboxImportLogLevel", LogSettings.mailboxImportLogLevel.ToString());
						writer.WriteElementString("deliveryLogLevel", LogSettings.deliveryLogLevel.ToString());
						writer.WriteElementString("syncMLLogLevel", LogSettings.syncMLLogLevel.ToString());
						writer.WriteElementString("eventsLogLevel", LogSettings.eventsLogLevel.ToString());
						writer.WriteElementString("LDAP_LogLevel", LogSettings.LDAP_LogLevel.ToString());
						writer.WriteElementString("imapLogLevel", LogSettings.imapLogLevel.ToString());
						writer.WriteElementString("logCleaningInterval", LogSettings.logCleaningInterval.ToString());
						writer.WriteElementString("logCleaningEnabled", LogSettings.logCleaningEnabled.ToString());
						writer.WriteElementString("messageIDLogLevel", LogSettings.messageIDLogLevel.ToString());



						writer.WriteComment( " ** Virus Settings ******************************* ");
						writer.WriteElementString("runExecutableOnSpoolMessages", VirusSettings.runExecutableOnSpoolMessages.ToString());
						writer.WriteElementString("spoolExecutableCmdLine", VirusSettings.spoolExecutableCmdLine);
						writer.WriteElementString("spoolExecutableTimeOut", VirusSettings.spoolExecutableTimeOut.ToString());
						writer.WriteElementString("spoolExecutableVisible", VirusSettings.spoolExecutableVisible.ToString());
						// Enum settings are written by member name, which the loader parses back
						// by name.
						writer.WriteElementString("virusAction", VirusSettings.virusAction.ToString());
						writer.WriteElementString("virusQuarentineDirectory", VirusSettings.virusQuarentineDirectory);
						writer.WriteElementString("virusCommandPath", VirusSettings.virusCommandPath);
						writer.WriteElementString("virusCommandEnabled", VirusSettings.virusCommandEnabled.ToString());
						writer.WriteElementString("virusScanner", VirusSettings.virusScanner.ToString());



						writer.WriteComment( " ** SMTP Settings ******************************* ");
                        writer.WriteElementString("maxbadconsecutiverecipients", SMTPSettings.MaxBadConsecutiveRecipients.ToString());
                        writer.WriteElementString("SubPort", SMTPSettings.SubPort.ToString());
                        writer.WriteElementString("smtpAuthBypassRelay", SMTPSettings.smtpAuthBypassRelay.ToString());
						writer.WriteElementString("relayGateway", SMTPSettings.relayGateway);
						writer.WriteElementString("EnforceSMTPAuth", SMTPSettings.EnforceSMTPAuth.ToString());
						writer.WriteElementString("relayOption", SMTPSettings.relayOption.ToString());
						writer.WriteElementString("smtpCommandIdleTimeOut", SMTPSettings.smtpCommandIdleTimeout.ToString());
						writer.WriteElementString("smtpEnableExpn", SMTPSettings.smtpEnableExpn.ToString());
						writer.WriteElementString("smtpEnableVrfy", SMTPSettings.smtpEnableVrfy.ToString());
						writer.WriteElementString("smtpNoAuthLogin", SMTPSettings.smtpNoAuthLogin.ToString());
						writer.WriteElementString("smtpBanner", SMTPSettings.smtpBanner);
						writer.WriteElementString("smtpMaxBadCommands", SMTPSettings.smtpMaxBadCommands.ToString());
						writer.WriteElementString("smtpMaxHopCount", SMTPSettings.smtpMaxHopCount.ToString());
						writer.WriteElementString("smtpResponseCode_mailboxSizeExceeded", SMTPSettings.smtpResponseCode_mailboxSizeExceeded.ToString());
						writer.WriteElementString("smtpSessionTimeoutEnabled", SMTPSettings.smtpSessionTimeoutEnabled.ToString());
						writer.WriteElementString("smtpSessionTimeout", SMTPSettings.smtpSessionTimeout.ToString());
						writer.WriteElementString("smtpThreads", SMTPSettings.maxSmtpThreads.ToString());
						writer.WriteElementString("disableReceivedAppend", SMTPSettings.disableReceivedAppend.ToString());
						writer.WriteElementString("autoSpamNotificationEnabled", SMTPSettings.autoSpamNotificationEnabled.ToString());
						writer.WriteElementString("autoSpamNotificationAddress", SMTPSettings.autoSpamNotificationAddress);
						writer.WriteElementString("autoSpamNotificationCountThreshold", SMTPSettings.autoSpamNotificationCountThreshold.ToString());
						writer.WriteElementString("autoSpamNotificationMonitorTimeInMinutes", SMTPSettings.autoSpamNotificationMonitorTimeInMinutes.ToString());
						// The three bad sender values are written here, and they reach the sender
						// manager through the Load that follows the save.
						writer.WriteElementString("badSenderMaxBadSessions", badSenderMaxBadSessions.ToString());
						writer.WriteElementString("badSenderTempWatchPeriod", badSenderTempWatchPeriod.ToString());
						writer.WriteElementString("badSenderTempBlockPeriod", badSenderTempBlockPeriod.ToString());
                        writer.WriteElementString("SubPortIP", SMTPSettings.SubPortIP);
                        writer.WriteElementString("SubEnabled", SMTPSettings.SubEnabled.ToString());
                        writer.WriteElementString("validateAllCerts", SMTPSettings.validateAllCerts.ToString());


						writer.WriteComment( " ** Service Settings **************************** ");
						writer.WriteElementString("Ldap_RunService", ServiceSettings.LDAP_RunService.ToString());
						writer.WriteElementString("syncMLServiceEnabled", ServiceSettings.syncMLServiceEnabled.ToString());
						writer.WriteElementString("runImap", ServiceSettings.runImap.ToString());
						writer.WriteElementString("runPop", ServiceSettings.runPop.ToString());
						writer.WriteElementString("runPopRetrieval", ServiceSettings.runPopRetrieval.ToString());
						writer.WriteElementString("runImapRetrieval", ServiceSettings.runImapRetrieval.ToString());
						writer.WriteElementString("runSmtp", ServiceSettings.runSmtp.ToString());
						writer.WriteElementString("runSpool", ServiceSettings.runSpool.ToString());



						writer.WriteComment( " ** Path Settings ******************************* ");
						writer.WriteElementString("spoolPath", PathSettings.spoolPath);
						writer.WriteElementString("rootMailPath", PathSettings.rootMailPath);
						writer.WriteElementString("imapRetrievalDownloadPath", PathSettings.imapRetrievalDownloadPath);
						writer.WriteElementString("archivePath", PathSettings.archivePath);
						writer.WriteElementString("logPath", PathSettings.logPath);
						writer.WriteElementString("popRetrievalDownloadPath", PathSettings.popRetrievalDownloadPath);



						writer.WriteComment( " ** Message Retrieval *************************** ");
						writer.WriteElementString("popRetrievalInterval", MessageRetrievalSettings.popRetrievalInterval.ToString());
						writer.WriteElementString("popRetrievalThreads", MessageRetrievalSettings.maxPopRetrievalThreads.ToString());
						writer.WriteElementString("imapRetrievalInterval", MessageRetrievalSettings.imapRetrievalInterval.ToString());
						writer.WriteElementString("imapRetrievalThreads", MessageRetrievalSettings.maxImapRetrievalThreads.ToString());



						writer.WriteComment( " ** Delivery Settings *************************** ");
						writer.WriteElementString("contentFilterBounceRestrictionLevel", DeliverySettings.cfBounceRestrictionLevel.ToString());
						writer.WriteElementString("autoResponseRestrictionLevel", DeliverySettings.arRestrictionLevel.ToString());
						writer.WriteElementString("allowSystemResponsesToCatchallMessages", DeliverySettings.allowSystemResponsesToCatchallMessages.ToString());
						writer.WriteElementString("bounceDNSErrorsAfterXAttempts", DeliverySettings.bounceDNSErrorsAfterXAttempts.ToString());
						writer.WriteElementString("deliveryCommandTimeout", DeliverySettings.deliveryCommandTimeout.ToString());
						writer.WriteElementString("disableOriginatingIP", DeliverySettings.disableOriginatingIP.ToString());
						// The DNS lookup type is written by member name, which the loader compares
						// against its four lower-case names.
						writer.WriteElementString("dnsLookupTypeEx", DeliverySettings.dnsLookupType.ToString());
						writer.WriteElementString("doubleBounceOption", DeliverySettings.doubleBounceOption.ToString());
						writer.WriteElementString("fallbackToPrimary", DeliverySettings.fallbackToPrimary.ToString());
						// Only the size in megabytes is stored. The byte size is computed again
						// from it when the file is loaded.
						writer.WriteElementString("maxMessageSizeInMB", DeliverySettings.maxMessageSizeInMB.ToString());
						writer.WriteElementString("maxRelayThreads", DeliverySettings.maxRelayThreads.ToString());
						writer.WriteElementString("relayInterval", DeliverySettings.relayInterval.ToString());
						writer.WriteElementString("spamForwardOption", DeliverySettings.spamForwardOption.ToString());
						writer.WriteElementString("spamRelayOption", DeliverySettings.spamRelayOption.ToString());
						writer.WriteElementString("relayRetryTimes", DeliverySettings.relayRetryTimes);
						writer.WriteElementString("relayToGatewayOnRetry", DeliverySettings.relayToGatewayOnRetry.ToString());
						writer.WriteElementString("spamCheckTimeout", DeliverySettings.spamCheckTimeout.ToString());
						writer.WriteElementString("bounceOutgoingBlocks", DeliverySettings.bounceOutgoingBlocks.ToString());



						writer.WriteComment( " ** Stat Cleaner Settings *********************** ");
						writer.WriteElementString("statCleanerAutoDeleteDomainStats", StatCleanerSettings.statCleanerAutoDeleteDomainStats.ToString());
						writer.WriteElementString("statCleanerAutoDeleteDomainStatsMonths", StatCleanerSettings.statCleanerAutoDeleteDomainStatsMonths.ToString());
						writer.WriteElementString("statCleanerAutoDeleteServerStats", StatCleanerSettings.statCleanerAutoDeleteServerStats.ToString());
						writer.WriteElementString("statCleanerAutoDeleteServerStatsMonths", StatCleanerSettings.statCleanerAutoDeleteServerStatsMonths.ToString());
						writer.WriteElementString("statCleanerAutoDeleteUserStats", StatCleanerSettings.statCleanerAutoDeleteUserStats.ToString());
						writer.WriteElementString("statCleanerAutoDeleteUserStatsMonths", StatCleanerSettings.statCleanerAutoDeleteUserStatsMonths.ToString());
						writer.WriteElementString("statCleanerLastCompletionDate", StatCleanerSettings.statCleanerLastCompletionDate.ToShortDateString());
						writer.WriteElementString("statCleanerProgress_Domains", StatCleanerSettings.statCleanerProgress_Domains.ToString());
						writer.WriteElementString("statCleanerProgress_Users", StatCleanerSettings.statCleanerProgress_Users.ToString());



						writer.WriteComment( " ** Greylisting Settings ************************ ");
						writer.WriteElementString("greyList_Enabled", greyList.Enabled.ToString());
						writer.WriteElementString("greyList_UserOverrideEnabled", greyList.UserOverrideEnabled.ToString());
						writer.WriteElementString("greyList_BlockPeriodInMinutes", greyList.BlockPeriodInMinutes.ToString());
						writer.WriteElementString("greyList_PassedMessageExpirationInMinutes", greyList.PassedMessageExpirationInMinutes.ToString());
						writer.WriteElementString("greyList_RecordExpirationInDays", greyList.RecordExpirationInDays.ToString());
						writer.WriteElementString("greyList_FilterOption", greyList.FilterOption.ToString());
                        writer.WriteElementString("greyList_EnableForIpWithUnknownCountry", greyList.EnableForIpWithUnknownCountry.ToString());


						writer.WriteComment( " ** LDAP Settings ******************************* ");
						writer.WriteElementString("LDAP_CommandIdleTimeOut", LDAPSettings.LDAP_CommandIdleTimeout.ToString());
						writer.WriteElementString("LDAP_SessionIdleTimeOut", LDAPSettings.LDAP_SessionIdleTimeout.ToString());
						writer.WriteElementString("showAliasAndListInLDAP", LDAPSettings.showAliasAndListInLDAP.ToString());
						writer.WriteElementString("ldap_port", LDAPSettings.LDAP_Port.ToString());
						writer.WriteElementString("ldap_disallowoptout", LDAPSettings.LDAP_DisallowOptOut.ToString());


						writer.WriteComment( " ** IMAP Settings ******************************* ");
						writer.WriteElementString("imapCommandIdleTimeoutInMinutes", IMAPSettings.imapCommandIdleTimeoutInMinutes.ToString());
						writer.WriteElementString("imapBanner", IMAPSettings.imapBanner);
						writer.WriteElementString("imapMaxBadCommands", IMAPSettings.imapMaxBadCommands.ToString());
						writer.WriteElementString("imapSessionIdleTimeout", IMAPSettings.imapSessionIdleTimeout.ToString());
						writer.WriteElementString("imapIdle", IMAPSettings.imapIdle.ToString());
						writer.WriteElementString("imapConnections", IMAPSettings.imapConnections.ToString());
						writer.WriteElementString("imapIdleConnections", IMAPSettings.imapIdleConnections.ToString());


						writer.WriteComment( " ** POP Settings ******************************** ");
						writer.WriteElementString("popCommandIdleTimeoutInMinutes", POPSettings.popCommandIdleTimeoutInMinutes.ToString());
						writer.WriteElementString("popBanner", POPSettings.popBanner);
						writer.WriteElementString("popMaxBadCommands", POPSettings.popMaxBadCommands.ToString());
						writer.WriteElementString("popSessionIdleTimeout", POPSettings.popSessionIdleTimeout.ToString());
						writer.WriteElementString("popThreads", POPSettings.maxPopThreads.ToString());

						writer.WriteComment( " ** SPAM Settings ******************************* ");
						writer.WriteElementString("maxSpamThreads", SpamCheckSettings.maxSpamThreads.ToString());
						writer.WriteElementString("skipIntraDomainSpamFiltering", SpamCheckSettings.skipIntraDomainSpamFiltering.ToString());
						writer.WriteElementString("verifySenderEnabled", SpamCheckSettings.verifySenderEnabled.ToString());
						writer.WriteElementString("skipSmtpWhiteListedIPSpamCheck", SpamCheckSettings.skipSmtpWhiteListedIPSpamCheck.ToString());
						writer.WriteElementString("useProcFolder", SpamCheckSettings.useProcFolder.ToString());


						writer.WriteComment( " ** Event Settings ****************************** ");
						// ToBinary matches the FromBinary call used on load.
						writer.WriteElementString("popupAlertTimeUTC", EventSettings.popupAlertTimeUTC.ToBinary().ToString());
						writer.WriteElementString("lastAlertedVersion", EventSettings.lastAlertedVersion);
						// Used reminder ids and event groups are written one element per entry, in
						// list order, and the loader appends them back in that order.
						foreach (string UsedReminderId in EventSettings.usedReminderIds)
							writer.WriteElementString("usedReminderId", UsedReminderId);
						foreach (string eventGroupName in EventSettings.eventGroups)
							writer.WriteElementString("eventGroup", eventGroupName);


						writer.WriteComment( " ** Archive Settings **************************** ");
						writer.WriteElementString("archiveAllIncomingMessages", ArchiveSettings.archiveAllIncomingMessages.ToString());
						writer.WriteElementString("archiveAllOutgoingMessages", ArchiveSettings.archiveAllOutgoingMessages.ToString());
						writer.WriteElementString("archivedDataLimitInMB", ArchiveSettings.archivedDataLimitInMB.ToString());


						writer.WriteComment( " ** Server Settings ***************************** ");
						writer.WriteElementString("bypassdnscache", bypassDnsCache.ToString());
						writer.WriteElementString("EnableTlsIfAvailable", ServerSettings.enableTlsIfAvailable.ToString());
						writer.WriteElementString("dns1", ServerSettings.dns1);
            			writer.WriteElementString("dns2", ServerSettings.dns2);
						writer.WriteElementString("hostName", ServerSettings.hostName);
						writer.WriteElementString("enableLiteMode", ServerSettings.enableLiteMode.ToString());
						foreach (string iphostnamemap in ServerSettings.ipHostnameMaps)
							writer.WriteElementString("ipHostnameMap", iphostnamemap);
						foreach (string reservedDomainName in ServerSettings.reservedDomainNames)
							writer.WriteElementString("reservedDomainName", reservedDomainName);
						writer.WriteElementString("disableRemoteBounces", ServerSettings.disableRemoteBounces.ToString());
						writer.WriteElementString("requireSendAddressAuthMatch", ServerSettings.requireSendAddressAuthMatch.ToString());
						writer.WriteElementString("requireSendDomainAuthMatch", ServerSettings.requireSendDomainAuthMatch.ToString());
						writer.WriteElementString("listenerQueueLength", ServerSettings.listenerQueueLength.ToString());
						// The sub-spool count is taken from SpoolManager, which the loader sets
						// first and then copies into the delivery settings.
						writer.WriteElementString("spoolsubspoolcount", SpoolManager.SubSpools.ToString());



					writer.WriteEndElement();
					// IPBindings holds the outbound bind addresses, the default one, the binding
					// option and one SSLSetting element per stored SSL setting.
					writer.WriteStartElement("IPBindings");
						foreach ( string ipString in DeliverySettings.OutboundDeliveryBindings )
							writer.WriteElementString( "bind_smtp_out", ipString );

						writer.WriteElementString( "default_smtp_out", DeliverySettings.DefaultOutboundDeliveryBinding );
						writer.WriteElementString( "OutboundDeliveryBinding", DeliverySettings.outboundDeliveryBinding.ToString() );
						foreach( SSLSetting setting in ServerSettings.sslSettings.settings )
							setting.SaveToXml(writer, "SSLSetting");
					writer.WriteEndElement();
					// Domain defaults are written in full on each save, so every value the loader
					// recognizes is present in a saved file.
					writer.WriteStartElement("DomainDefaults");
						writer.WriteElementString("defaultAltSmtpPort", domainDefaultSettings.AltSmtpPort.ToString());
						writer.WriteElementString("defaultBypassGreyListing", domainDefaultSettings.BypassGreyListing.ToString());
						writer.WriteElementString("defaultBypassForwardBlackList", domainDefaultSettings.BypassForwardBlackList.ToString());
						writer.WriteElementString("defaultEnableEmailReports", domainDefaultSettings.EnableEmailReports.ToString());
						writer.WriteElementString("defaultEnableDomainKeys", domainDefaultSettings.EnableMailSigning.ToString());
						writer.WriteElementString("defaultEnablePopRetrieval", domainDefaultSettings.EnablePopRetrieval.ToString());
						writer.WriteElementString("defaultEnableImapRetrieval", domainDefaultSettings.EnableImapRetrieval.ToString());
						writer.WriteElementString("defaultImapPort", domainDefaultSettings.ImapPort.ToString());
						writer.WriteElementString("defaultMaxAliases", domainDefaultSettings.MaxAliases.ToString());
						writer.WriteElementString("defaultMaxDomainAliases", domainDefaultSettings.MaxDomainAliases.ToString());
						writer.WriteElementString("defaultMaxDomainSize", domainDefaultSettings.MaxDomainSize.ToString());					
						writer.WriteElementString("defaultMaxDomainUsers", domainDefaultSettings.MaxUsers.ToString());
						writer.WriteElementString("defaultMaxIMUsers", domainDefaultSettings.MaxIMUsers.ToString());
						writer.WriteElementString("defaultMaxLists", domainDefaultSettings.MaxLists.ToString());
						writer.WriteElementString("defaultMaxMailboxSize", domainDefaultSettings.MaxMailboxSize.ToString());
						writer.WriteElementString("defaultMaxMessageSize", domainDefaultSettings.MaxMessageSize.ToString());
						writer.WriteElementString("defaultMaxPopRetrievalAccounts", domainDefaultSettings.MaxPopRetrievalAccounts.ToString());
						writer.WriteElementString("defaultMaxImapRetrievalAccounts", domainDefaultSettings.MaxImapRetrievalAccounts.ToString());
						writer.WriteElementString("defaultMaxMessagesPerHourEnabled", domainDefaultSettings.MaxMessagesPerHourEnabled.ToString());
						writer.WriteElementString("defaultMaxMessagesPerHour", domainDefaultSettings.MaxMessagesPerHour.ToString());
						writer.WriteElementString("defaultMaxSmtpOutBandwidthPerHourEnabled", domainDefaultSettings.MaxSmtpOutBandwidthPerHourEnabled.ToString());
						writer.WriteElementString("defaultMaxSmtpOutBandwidthPerHour", domainDefaultSettings.MaxSmtpOutBandwidthPerHour.ToString());
						writer.WriteElementString("defaultMaxBouncesReceivedPerHourEnabled", domainDefaultSettings.MaxBouncesReceivedPerHourEnabled.ToString());
						writer.WriteElementString("defaultMaxBouncesReceivedPerHour", domainDefaultSettings.MaxBouncesReceivedPerHour.ToString());
						writer.WriteElementString("defaultMessagePriorityEnabled", domainDefaultSettings.MessagePriorityEnabled.ToString());
						writer.WriteElementString("defaultMessagePriority", domainDefaultSettings.MessagePriority.ToString());
						writer.WriteElementString("defaultMessagePriority_SizeThreshold", domainDefaultSettings.SizeThreshold.ToString());
						writer.WriteElementString("defaultMessagePriority_SizeThresholdEnabled", domainDefaultSettings.SizeThresholdEnabled.ToString());
						writer.WriteElementString("defaultMessagePriority_SizeThresholdPriority", domainDefaultSettings.SizeThresholdPriority.ToString());
						writer.WriteElementString("defaultMessagePriority_AutoResponderPriorityEnabled", domainDefaultSettings.AutoResponderPriorityEnabled.ToString());
						writer.WriteElementString("defaultMessagePriority_AutoResponderPriority", domainDefaultSettings.AutoResponderPriority.ToString());
						writer.WriteElementString("defaultMessagePriority_BouncePriorityEnabled", domainDefaultSettings.BouncePriorityEnabled.ToString());
						writer.WriteElementString("defaultMessagePriority_BouncePriority", domainDefaultSettings.BouncePriority.ToString());
						writer.WriteElementString("defaultMessagePriority_EmailReportPriorityEnabled", domainDefaultSettings.EmailReportPriorityEnabled.ToString());
						writer.WriteElementString("defaultMessagePriority_EmailReportPriority", domainDefaultSettings.EmailReportPriority.ToString());
						writer.WriteElementString("defaultMessagePriority_EventEmailPriorityEnabled", domainDefaultSettings.EventEmailPriorityEnabled.ToString());
						writer.WriteElementString("defaultMessagePriority_EventEmailPriority", domainDefaultSettings.EventEmailPriority.ToString());
						writer.WriteElementString("defaultMessagePriority_MailingListPriorityEnabled", domainDefaultSettings.MailingListPriorityEnabled.ToString());
						writer.WriteElementString("defaultMessagePriority_MailingListPriority", domainDefaultSettings.MailingListPriority.ToString());
						writer.WriteElementString("defaultMessagePriority_FirstRetryPriorityEnabled", domainDefaultSettings.CustomRetry1PriorityEnabled.ToString());
						writer.WriteElementString("defaultMessagePriority_FirstRetryPriority", domainDefaultSettings.CustomRetry1Priority.ToString());
						writer.WriteElementString("defaultMessagePriority_FirstRetryNumber", domainDefaultSettings.CustomRetry1Number.ToString());
						writer.WriteElementString("defaultMessagePriority_SecondRetryPriorityEnabled", domainDefaultSettings.CustomRetry2PriorityEnabled.ToString());
						writer.WriteElementString("defaultMessagePriority_SecondRetryPriority", domainDefaultSettings.CustomRetry2Priority.ToString());
						writer.WriteElementString("defaultMessagePriority_SecondRetryNumber", domainDefaultSettings.CustomRetry2Number.ToString());
						writer.WriteElementString("defaultCaRestrictionLevel", domainDefaultSettings.defaultCaRestrictionLevel.ToString() );
						writer.WriteElementString("defaultEnableDomainUserServiceControl", domainDefaultSettings.EnableDomainUserServiceControl.ToString());
						writer.WriteElementString("defaultSpamForwardOption", domainDefaultSettings.defaultSpamForwardOption.ToString());
						writer.WriteElementString("defaultSpamRelayOption", domainDefaultSettings.defaultSpamRelayOption.ToString());
						writer.WriteElementString("defaultMaxRecipients", domainDefaultSettings.MaxRecipients.ToString());
						writer.WriteElementString("defaultPopPort", domainDefaultSettings.PopPort.ToString());
						writer.WriteElementString("defaultShowContentFilteringMenu", domainDefaultSettings.ShowContentFilteringMenu.ToString());
						writer.WriteElementString("defaultShowDomainAliasMenu", domainDefaultSettings.ShowDomainAliasMenu.ToString());
						writer.WriteElementString("defaultShowIMMenu", domainDefaultSettings.ShowIMMenu.ToString());
						writer.WriteElementString("defaultShowListMenu", domainDefaultSettings.ShowListMenu.ToString());
						writer.WriteElementString("defaultShowSpamMenu", domainDefaultSettings.ShowSpamMenu.ToString());
						writer.WriteElementString("defaultShowUserReports", domainDefaultSettings.ShowUserReports.ToString());
						writer.WriteElementString("defaultShowDomainReports", domainDefaultSettings.ShowDomainReports.ToString());
						writer.WriteElementString("defaultShowCalendar", domainDefaultSettings.ShowCalendar.ToString());
						writer.WriteElementString("defaultShowContacts", domainDefaultSettings.ShowContacts.ToString());
						writer.WriteElementString("defaultShowNotes", domainDefaultSettings.ShowNotes.ToString());
						writer.WriteElementString("defaultSyncML", domainDefaultSettings.SyncML.ToString());
						writer.WriteElementString("defaultShowTasks", domainDefaultSettings.ShowTasks.ToString());
						writer.WriteElementString("defaultSmtpAuthenticationRequired", domainDefaultSettings.SmtpAuthenticationRequired.ToString());
						writer.WriteElementString("defaultAltSmtpPortEnabled", domainDefaultSettings.AltSmtpPortEnabled.ToString());
						writer.WriteElementString("defaultAllowUnlimitedAutoResponders", domainDefaultSettings.AllowUnlimitedAutoResponders.ToString());
						writer.WriteElementString("defaultSmtpPort", domainDefaultSettings.SmtpPort.ToString());
						writer.WriteElementString("defaultSharedCal", domainDefaultSettings.SharedCal.ToString());
						writer.WriteElementString("defaultSharedContact", domainDefaultSettings.SharedContact.ToString());
						writer.WriteElementString("defaultSharedFolder", domainDefaultSettings.SharedFolder.ToString());
						writer.WriteElementString("defaultSharedGAL", domainDefaultSettings.SharedGAL.ToString());
						writer.WriteElementString("defaultSharedNotes", domainDefaultSettings.SharedNotes.ToString());
						writer.WriteElementString("defaultSharedTasks", domainDefaultSettings.SharedTasks.ToString());
						foreach (int eventId in domainDefaultSettings.RestrictedEvents)
							writer.WriteElementString("defaultRestrictedEvent", eventId.ToString());
					writer.WriteEndElement();
					// User defaults follow the same pattern. The element names lower-case to the
					// labels in Load_UserDefaults.
					writer.WriteStartElement("UserDefaults");
						writer.WriteElementString("defaultTimeZoneIndex", userDefaultSettings.TimeZoneIndex.ToString());
						writer.WriteElementString("defaultMailboxSize", userDefaultSettings.MailboxSize.ToString());
						writer.WriteElementString("defaultWindowsDomainName", userDefaultSettings.WindowsDomainName.ToString());
						writer.WriteElementString("defaultLockPassword", userDefaultSettings.LockPassword.ToString());
						writer.WriteElementString("defaultHideFromLdap", userDefaultSettings.HideFromLdap.ToString());
						writer.WriteElementString("defaultForwardingAddress", userDefaultSettings.ForwardingAddress.ToString());
						writer.WriteElementString("defaultDeleteMailOnForward", userDefaultSettings.DeleteMailOnForward.ToString());
						writer.WriteElementString("defaultBlockImages", userDefaultSettings.BlockImages.ToString());
						writer.WriteElementString("defaultPreviewAutoPreview", userDefaultSettings.PreviewAutoPreview.ToString());
						writer.WriteElementString("defaultPreviewAutoMarkAsRead", userDefaultSettings.PreviewAutoMarkAsRead.ToString());
						writer.WriteElementString("defaultPreviewUsePreview", userDefaultSettings.PreviewUsePreview.ToString());
						writer.WriteElementString("defaultPreviewOnRight", userDefaultSettings.PreviewOnRight.ToString());
						writer.WriteElementString("defaultAutoPopupReminders", userDefaultSettings.AutoPopupReminders.ToString());
						writer.WriteElementString("defaultDisableReminders", userDefaultSettings.DisableReminders.ToString());
						writer.WriteElementString("defaultEnableSounds", userDefaultSettings.EnableSounds.ToString());
						writer.WriteElementString("defaultSyncPanels", userDefaultSettings.SyncPanels.ToString());
						writer.WriteElementString("defaultPlusAddressingEnable", userDefaultSettings.PlusAddressingEnable.ToString());
						writer.WriteElementString("defaultPlusAddressingFolder", userDefaultSettings.PlusAddressingFolder.ToString());
						writer.WriteElementString("defaultSortBy", userDefaultSettings.SortBy.ToString());
						writer.WriteElementString("defaultSortDescending", userDefaultSettings.SortDescending.ToString());
						writer.WriteElementString("defaultMessagesPerPage", userDefaultSettings.MessagesPerPage.ToString());
						writer.WriteElementString("defaultUpcomingEventsDuration", userDefaultSettings.UpcomingEventsDuration.ToString());
						writer.WriteElementString("defaultMessageRefreshRateInSeconds", userDefaultSettings.MessageRefreshRateInSeconds.ToString());
						writer.WriteElementString("defaultViewMessagesAs", userDefaultSettings.ViewMessagesAs.ToString());
						writer.WriteElementString("defaultDeleteOption", userDefaultSettings.DeleteOption.ToString());
						writer.WriteElementString("defaultStartupPage", userDefaultSettings.StartupPage.ToString());
						writer.WriteElementString("defaultOpenMessageInWindow", userDefaultSettings.OpenMessageInWindow.ToString());
						writer.WriteElementString("defaultPopupCalendars", userDefaultSettings.PopupCalendars.ToString());
						writer.WriteElementString("defaultPopupContacts", userDefaultSettings.PopupContacts.ToString());
						writer.WriteElementString("defaultPopupNotes", userDefaultSettings.PopupNotes.ToString());
						writer.WriteElementString("defaultPopupTasks", userDefaultSettings.PopupTasks.ToString());
						// The service access map is written as its integer value so that the
						// loader can cast it straight back.
						writer.WriteElementString("defaultserviceaccessmap", ((int)userDefaultSettings.ServiceAccessMap).ToString());
						writer.WriteElementString("defaultScrollMenu", userDefaultSettings.ScrollMenu.ToString());
						writer.WriteElementString("defaultDictionaryLanguage", userDefaultSettings.DictionaryLanguage.ToString());
						writer.WriteElementString("defaultComposeMethod", userDefaultSettings.ComposeMethod.ToString());
						writer.WriteElementString("defaultTextEncoding", userDefaultSettings.TextEncoding.ToString());
						writer.WriteElementString("defaultForwardAs", userDefaultSettings.ForwardAs.ToString());
						writer.WriteElementString("defaultAutoSaveDraftTime", userDefaultSettings.AutoSaveDraftTime.ToString());
						writer.WriteElementString("defaultHeaderDisplay", userDefaultSettings.HeaderDisplay.ToString());
						writer.WriteElementString("defaultComposeFont", userDefaultSettings.ComposeFont.ToString());
						writer.WriteElementString("defaultComposeFontSize", userDefaultSettings.ComposeFontSize.ToString());
						writer.WriteElementString("defaultReplyMessageIndicator", userDefaultSettings.ReplyMessageIndicator.ToString());
						writer.WriteElementString("defaultEmbedReplies", userDefaultSettings.EmbedReplies.ToString());
						writer.WriteElementString("defaultPopupNewMessage", userDefaultSettings.PopupNewMessage.ToString());
						writer.WriteElementString("defaultCloseMessage", userDefaultSettings.CloseMessage.ToString());
						writer.WriteElementString("defaultSaveCopyAsSent", userDefaultSettings.SaveCopyAsSent.ToString());
						writer.WriteElementString("defaultRequestReceipts", userDefaultSettings.RequestReceipts.ToString());
						writer.WriteElementString("defaultAutoTrustRecipients", userDefaultSettings.AutoTrustRecipients.ToString());
						writer.WriteElementString("defaultEnableDomainKeySigning", userDefaultSettings.EnableDomainKeySigning.ToString());
						writer.WriteElementString("defaultDisableGreylisting", userDefaultSettings.DisableGreylisting.ToString());
						writer.WriteElementString("defaultUserEnablePopRetrieval", userDefaultSettings.UserEnablePopRetrieval.ToString());
						writer.WriteElementString("defaultUserEnableImapRetrieval", userDefaultSettings.UserEnableImapRetrieval.ToString());
						writer.WriteElementString("defaultAuthType", userDefaultSettings.AuthType.ToString());
						writer.WriteElementString("defaultReportChartType", userDefaultSettings.ReportChartType.ToString());
						writer.WriteElementString("defaultEnableSilverlightChartAnimation", userDefaultSettings.EnableSilverlightChartAnimation.ToString());
						writer.WriteElementString("defaultMaxMessagesPerHourEnabled", userDefaultSettings.MaxMessagesPerHourEnabled.ToString());
						writer.WriteElementString("defaultMaxMessagesPerHour", userDefaultSettings.MaxMessagesPerHour.ToString());
						writer.WriteElementString("defaultMaxSmtpOutBandwidthPerHourEnabled", userDefaultSettings.MaxSmtpOutBandwidthPerHourEnabled.ToString());
						writer.WriteElementString("defaultMaxSmtpOutBandwidthPerHour", userDefaultSettings.MaxSmtpOutBandwidthPerHour.ToString());
					writer.WriteEndElement();
					// Every entry is written in the list layout, so the single Address and Type
					// layout that the loader also accepts does not appear in saved files.
					writer.WriteStartElement("SmtpIPAccessList");
						foreach( IPAccess ip in smtpIPAccessList )
						{
							// Description is written before the address because the loader pairs
							// each address with the description read before it.
							writer.WriteElementString("Description", ip.description);
							if (ip.type == IPAccessType.WhiteList)
								writer.WriteElementString("WhiteList", ip.ip);
							else
								writer.WriteElementString("BlackList", ip.ip);
						}
					writer.WriteEndElement();


					writer.WriteStartElement("PopIPAccessList");
						foreach( IPAccess ip in popIPAccessList )
						{
							writer.WriteElementString("Description", ip.description);
							if (ip.type == IPAccessType.WhiteList)
								writer.WriteElementString("WhiteList", ip.ip);
							else
								writer.WriteElementString("BlackList", ip.ip);
						}
					writer.WriteEndElement();


					writer.WriteStartElement("ImapIPAccessList");
						foreach( IPAccess ip in imapIPAccessList )
						{
							writer.WriteElementString("Description", ip.description);
							if (ip.type == IPAccessType.WhiteList)
								writer.WriteElementString("WhiteList", ip.ip);
							else
								writer.WriteElementString("BlackList", ip.ip);
						}
					writer.WriteEndElement();

					writer.WriteStartElement("LdapIPAccessList");
						foreach( IPAccess ip in LDAP_IPAccessList )
						{
							writer.WriteElementString("Description", ip.description);
							if (ip.type == IPAccessType.WhiteList)
								writer.WriteElementString("WhiteList", ip.ip);
							else
								writer.WriteElementString("BlackList", ip.ip);
						}
					writer.WriteEndElement();

					writer.WriteStartElement("GreyListIPAccessList");
						foreach( IPAccess ip in GreyList_IPAccessList )
						{
							writer.WriteElementString("Description", ip.description);
							if (ip.type == IPAccessType.WhiteList)
								writer.WriteElementString("WhiteList", ip.ip);
							else
								writer.WriteElementString("BlackList", ip.ip);
						}
					writer.WriteEndElement();
					foreach (SMTPAuthBypassItem item in SMTPSettings.smtpAuthBypassList)
					{
						// Each bypass item gets its own section because the loader reads one item
						// per section.
						writer.WriteStartElement("SmtpAuthBypassList");
						writer.WriteElementString("address", item.address);
						writer.WriteElementString("description", item.description);
						writer.WriteEndElement();
					}

					// Kill list entries are written only as KillListItem elements, never in the
					// older killlist layout, so no extra wildcards are added on reload.
					foreach( KillListItem item in killListManager.KillList )
					{
						writer.WriteStartElement("KillListItem");
						writer.WriteElementString("description", item.Description);
						writer.WriteElementString("compareStr", item.CompareStr);
						writer.WriteElementString("comparisonType", item.ComparisonType.ToString());
						writer.WriteEndElement();
					}

					string[] arr = forwardBlackList.Items;
					foreach (string blackListItem in arr)
					{
						// One section per domain, because the loader keeps one domainName per
						// section.
						writer.WriteStartElement("ForwardBlackList");
						writer.WriteElementString("domainName", blackListItem);
						writer.WriteEndElement();
					}

					// Smart hosts, including any imported from domain forwarding, are written by
					// the manager itself.
					smartHostManager.Save(writer);

					// Spam settings are written under SpamOptions. The loader sends both
					// SpamOptions and SpamChecks to the same reader.
					writer.WriteStartElement("SpamOptions");
						writer.WriteElementString("AllowDomainOverride", SpamCheckSettings.spamCheckAllowDomainOverride.ToString());
						writer.WriteElementString("AllowUserOverride", SpamCheckSettings.spamCheckAllowUserOverride.ToString());
						writer.WriteElementString("SpamOutgoingBlockThreshold", SpamCheckSettings.spamOutgoingBlockThreshold.ToString());
						writer.WriteElementString("SpamOutgoingBlockingEnabled", SpamCheckSettings.spamOutgoingSpamBlockingEnabled.ToString());
						writer.WriteElementString("SpamSmtpBlockingEnabled", SpamCheckSettings.spamSmtpBlockingEnabled.ToString());
						writer.WriteElementString("SpamSmtpBlockThreshold", SpamCheckSettings.spamSmtpBlockThreshold.ToString());
						writer.WriteElementString("SpamLevelLowWeight", SpamCheckSettings.spamLevelLowWeight.ToString());
						writer.WriteElementString("SpamLevelMedWeight", SpamCheckSettings.spamLevelMedWeight.ToString());
						writer.WriteElementString("SpamLevelHighWeight", SpamCheckSettings.spamLevelHighWeight.ToString());
						writer.WriteElementString("MaxMessageSizeToContentScan", SpamCheckSettings.maxMessageSizeToContentScan.ToString());


							// Each level action writes its own element, which
							// ContentFilterAction2.LoadFromXml reads back under the same name.
							SpamCheckSettings.spamLevelLowAction.SaveToXml(writer, "spamLevelLowAction");
							SpamCheckSettings.spamLevelMedAction.SaveToXml(writer, "spamLevelMedAction");
							SpamCheckSettings.spamLevelHighAction.SaveToXml(writer, "spamLevelHighAction");


							writer.WriteElementString("SpamMaxMBForBayesianStats", spamCheckBayesian.MaxMBForBayesianStats.ToString() );
							writer.WriteElementString("SpamProcessBayesianStatsThreshold", spamCheckBayesian.ProcessBayesianStatsThreshold.ToString() );
							writer.WriteElementString("BayesianFilteringEnabled", spamCheckBayesian.FilteringEnabled.ToString() );
							writer.WriteElementString("BayesianOutgoingFilteringEnabled", spamCheckBayesian.OutFilteringEnabled.ToString() );
							writer.WriteElementString("BayesianFilteringWeight", spamCheckBayesian.FilteringWeight.ToString() );


						// Rules that came from legacy custom header elements are written here as
						// body rules. After one save they exist only in the body rule form.
						foreach (CustomBodyRule customBodyRule in SpamCheckSettings.spamCheckCustomBodyRuleSettings.RulesCollection)
						{
							customBodyRule.WriteToXml(writer);
						}
						// Only the body rule flags are written. The legacy header flags are still
						// read on load but are not saved.
						writer.WriteElementString("SpamCheckCustomBodyRulesEnabledForFiltering", SpamCheckSettings.spamCheckCustomBodyRuleSettings.EnabledForFiltering.ToString());
						writer.WriteElementString("SpamCheckCustomBodyRulesEnabledForOut", SpamCheckSettings.spamCheckCustomBodyRuleSettings.EnabledForOut.ToString());


							writer.WriteElementString("DecludeEnabled", spamCheckDeclude.Enabled.ToString());
							writer.WriteElementString("DecludeEnabledOut", spamCheckDeclude.EnabledOut.ToString());
							writer.WriteElementString("DecludeRecommendedWeight_Low", spamCheckDeclude.RecommendedWeight_Low.ToString());
							writer.WriteElementString("DecludeRecommendedWeight_Medium", spamCheckDeclude.RecommendedWeight_Medium.ToString() );
							writer.WriteElementString("DecludeRecommendedWeight_High", spamCheckDeclude.RecommendedWeight_High.ToString());


							writer.WriteElementString("SpamAssassinEnabled", spamCheckSpamAssassin.Enabled.ToString());
							writer.WriteElementString("SpamAssassinEnabledOut", spamCheckSpamAssassin.EnabledOut.ToString());
							writer.WriteElementString("SpamAssassinHeaderLogOption", spamCheckSpamAssassin.HeaderLogOption.ToString());
							writer.WriteElementString("SpamAssassinCheckTimeout", spamCheckSpamAssassin.CheckTimeout.ToString());
							writer.WriteElementString("SpamAssassinFailuresBeforeRestart", spamCheckSpamAssassin.FailuresBeforeRestart.ToString());
							writer.WriteElementString("SpamAssassinRecommendedWeight_Low", spamCheckSpamAssassin.RecommendedWeight_Low.ToString() );
							writer.WriteElementString("SpamAssassinRecommendedWeight_Medium", spamCheckSpamAssassin.RecommendedWeight_Medium.ToString() );
							writer.WriteElementString("SpamAssassinRecommendedWeight_High", spamCheckSpamAssassin.RecommendedWeight_High.ToString());

							writer.WriteElementString("SpamAssassinTimeout", spamCheckSpamAssassin.Timeout.ToString());
							writer.WriteElementString("SpamAssassinAttempts", spamCheckSpamAssassin.Attempts.ToString());

                        // The server list is locked while it is written, matching the lock Load
                        // uses when it clears or fills the list.
                        lock (SpamCheckSettings.spamAssassinServerList)
                        {
                            foreach (SpamAssassinServer server in SpamCheckSettings.spamAssassinServerList)
                            {
                                server.SaveToXml(writer, "SpamAssassinServer");
                            }
                        }

							writer.WriteElementString("InternalSpamAssassinEnabled", spamCheckInternalSpamAssassin.Enabled.ToString() );
							writer.WriteElementString("InternalSpamAssassinEnabledOut", spamCheckInternalSpamAssassin.EnabledOut.ToString() );
							writer.WriteElementString("InternalSpamAssassinRecommendedWeight_Low", spamCheckInternalSpamAssassin.RecommendedWeight_Low.ToString() );
							writer.WriteElementString("InternalSpamAssassinRecommendedWeight_Medium", spamCheckInternalSpamAssassin.RecommendedWeight_Medium.ToString() );
							writer.WriteElementString("InternalSpamAssassinRecommendedWeight_High", spamCheckInternalSpamAssassin.RecommendedWeight_High.ToString() );
							writer.WriteElementString("InternalSpamAssassinDataFilesPath", spamCheckInternalSpamAssassin.DataFilesPath );
							writer.WriteElementString("InternalSpamAssassinHeaderLogOption", spamCheckInternalSpamAssassin.HeaderLogOption.ToString() );
							writer.WriteElementString("InternalSpamAssassinThreshold", spamCheckInternalSpamAssassin.Threshold.ToString());


						writer.WriteElementString("CommtouchEnabled", spamCheckCommtouch.AntiSpamEnabled.ToString() );
						writer.WriteElementString("CommtouchEnabledOut", spamCheckCommtouch.AntiSpamEnabledOut.ToString() );
						writer.WriteElementString("CommtouchNoneWeight", spamCheckCommtouch.NoneWeight.ToString() );
						writer.WriteElementString("CommtouchUnknownWeight", spamCheckCommtouch.UnknownWeight.ToString() );
						writer.WriteElementString("CommtouchSuspectWeight", spamCheckCommtouch.SuspectWeight.ToString() );
						writer.WriteElementString("CommtouchBulkWeight", spamCheckCommtouch.BulkWeight.ToString() );
						writer.WriteElementString("CommtouchConfirmedWeight", spamCheckCommtouch.ConfirmedWeight.ToString() );
						writer.WriteElementString("CommtouchAVEnabled", spamCheckCommtouch.AntiVirusEnabled.ToString() );
						writer.WriteElementString("CommtouchHighAntiVirusAction", spamCheckCommtouch.HighAntiVirusAction.ToString() );
						writer.WriteElementString("CommtouchHighAntiVirusActionData", spamCheckCommtouch.HighAntiVirusActionData );
						writer.WriteElementString("CommtouchMediumAntiVirusAction", spamCheckCommtouch.MediumAntiVirusAction.ToString() );
						writer.WriteElementString("CommtouchMediumAntiVirusActionData", spamCheckCommtouch.MediumAntiVirusActionData );
						writer.WriteElementString("CommtouchVirusAntiVirusAction", spamCheckCommtouch.VirusAntiVirusAction.ToString() );
						writer.WriteElementString("CommtouchVirusAntiVirusActionData", spamCheckCommtouch.VirusAntiVirusActionData );


						writer.WriteElementString("ClamDIP", spamCheckClamD.IP.ToString() );
						writer.WriteElementString("ClamDPort", spamCheckClamD.Port.ToString() );
						writer.WriteElementString("ClamDTimeout", spamCheckClamD.Timeout.ToString() );
						writer.WriteElementString("ClamDFailuresBeforeRestart", spamCheckClamD.FailuresBeforeRestart.ToString() );
						writer.WriteElementString("ClamDEnabled", spamCheckClamD.Enabled.ToString() );
						writer.WriteElementString("ClamDRemote", spamCheckClamD.Remote.ToString() );


						writer.WriteElementString( "GreylistSpamThreshold", greyList.SpamThreshold.ToString() );
						writer.WriteElementString( "GreylistSpamThresholdEnabled", greyList.SpamThresholdEnabled.ToString() );


						writer.WriteElementString("ReverseDNSEnabled", spamCheckReverseDns.Enabled.ToString());
						writer.WriteElementString("ReverseDNSSmtpEnabled", spamCheckReverseDns.SmtpEnabled.ToString());
						writer.WriteElementString("ReverseDNSOutgoingSmtpEnabled", spamCheckReverseDns.OutgoingSmtpEnabled.ToString());
						writer.WriteElementString("ReverseDNSWeight", spamCheckReverseDns.Weight.ToString());


						writer.WriteElementString("SpfEnabled", spfSettings.enabled.ToString());
						writer.WriteElementString("SpfSmtpEnabled", spfSettings.smtpEnabled.ToString());
						writer.WriteElementString("SpfOutgoingSmtpEnabled", spfSettings.smtpOutEnabled.ToString());
						writer.WriteElementString("SpfFailWeight", spfSettings.wtFail.ToString());
						writer.WriteElementString("SpfSoftFailWeight", spfSettings.wtSoftFail.ToString());
						writer.WriteElementString("SpfNeutralWeight", spfSettings.wtNeutral.ToString());
						writer.WriteElementString("SpfNoneWeight", spfSettings.wtNone.ToString());
						writer.WriteElementString("SpfNoRecordWeight", spfSettings.wtNoRecord.ToString());
						// A positive pass weight is negated before writing, as on load, so the
						// file always holds a non-positive value.
						if (spfSettings.wtPass > 0)
							spfSettings.wtPass *= -1;
						writer.WriteElementString("SpfPassWeight", spfSettings.wtPass.ToString());
						writer.WriteElementString("SpfPermErrorWeight", spfSettings.wtPermError.ToString());
						writer.WriteElementString("SpfTempErrorWeight", spfSettings.wtTempError.ToString());

                            // The pass weight is negated in the live setting as well as in the
                            // file. After a save, the value in memory matches what was written.
                            if (dkSettings.wtPass > 0)
                                dkSettings.wtPass *= -1;
						writer.WriteElementString("DkPassWeight", dkSettings.wtPass.ToString());
						writer.WriteElementString("DkFailWeight", dkSettings.wtFail.ToString());
						writer.WriteElementString("DkNoneWeight", dkSettings.wtNone.ToString());
						writer.WriteElementString("DkEnabled", dkSettings.enabled.ToString());
						writer.WriteElementString("DkMessageSign", dkSettings.MaxMessageSign.ToString());
						writer.WriteElementString("DkMessageVerify", dkSettings.MaxMessageVerify.ToString());
						writer.WriteElementString("DkMaxKeySize", dkSettings.MaxKeySize.ToString());


                            if (dkimSettings.wtPass > 0)
                                dkimSettings.wtPass *= -1;
						writer.WriteElementString("DkimPassWeight", dkimSettings.wtPass.ToString());
						writer.WriteElementString("DkimFailWeight", dkimSettings.wtFail.ToString());
						writer.WriteElementString("DkimNoneWeight", dkimSettings.wtNone.ToString());
						writer.WriteElementString("DkimEnabled", dkimSettings.enabled.ToString());
						writer.WriteElementString("DkimMessageSign", dkimSettings.MaxMessageSign.ToString());
						writer.WriteElementString("DkimMessageVerify", dkimSettings.MaxMessageVerify.ToString());
						writer.WriteElementString("DkimMaxKeySize", dkimSettings.MaxKeySize.ToString());



					writer.WriteEndElement();
					
					writer.WriteStartElement("AutoCleanOptions");
					writer.WriteElementString("AllowDomainOverride", AutoCleanSettings.autoCleanAllowDomainOverride.ToString());
					writer.WriteElementString("AllowInbox", AutoCleanSettings.autoCleanAllowInbox.ToString());
					foreach (AutoCleanSetting autoCleanSetting in AutoCleanSettings.autoCleanGlobalSettings)
						autoCleanSetting.SaveToXml(writer, "AutoCleanOption");
					writer.WriteEndElement();


					// The shared lookup list is sorted in place, which also changes its order for
					// other readers.
					SpamCheckSettings.spamIp4rLookups.Sort();
					foreach (Ip4rLookup lookup in SpamCheckSettings.spamIp4rLookups)
					{
						// One section per lookup, because the loader builds one lookup per
						// section.
						writer.WriteStartElement("SpamIp4rLookups");
						writer.WriteElementString("name", lookup.name);
						writer.WriteElementString("domainLookup", lookup.lookupDomain);
						writer.WriteElementString("description", lookup.description);
						writer.WriteElementString("weight", lookup.weight.ToString());
						writer.WriteElementString("useBitmap", lookup.useBitmap.ToString());
						writer.WriteElementString("isURIBL", lookup.isURIBL.ToString());
						writer.WriteElementString("maxWeight", lookup.maxWeight.ToString());
						writer.WriteElementString("requiredIP", lookup.requiredIP);
						writer.WriteElementString("requireLookupMatch", lookup.requireLookupMatch.ToString());
						writer.WriteElementString("enabled", lookup.enabled.ToString());
						writer.WriteElementString("smtpenabled", lookup.smtpEnabled.ToString());
						writer.WriteElementString("smtpoutgoingenabled", lookup.smtpEnabledOut.ToString());
						writer.WriteEndElement();
					}

					Save_WhiteList(writer);
					
                    // Every rule in the array is written, including later duplicates for a domain
                    // that the lookup table ignores.
                    foreach (global::ZallaLio.Config.MessageArchive.MessageArchiveRule rule in ArchiveSettings.domainArchiveRules)
					{
						rule.SaveToXml(writer);
					}
					
					// All six blocking arrays go into one AbuseDetection section. On load they are
					// sorted back by type and service, so their order here does not matter.
					writer.WriteStartElement("AbuseDetection");
					Save_TempIpBlockings(writer, TempBlocking_DosImap);
					Save_TempIpBlockings(writer, TempBlocking_DosLdap);
					Save_TempIpBlockings(writer, TempBlocking_DosPop);
					Save_TempIpBlockings(writer, TempBlocking_DosSmtp);
					Save_TempIpBlockings(writer, TempBlocking_EmailHarvest);
					Save_TempIpBlockings(writer, TempBlocking_InternalSpam);
					writer.WriteEndElement();

					gatewayCollection.WriteToXml(writer);

                    // FileStorage wraps its entries in BlackLists and WhiteLists elements. The
                    // loader ignores the wrapper names and picks up each entry, and a wrapper is
                    // left out when its list is empty.
                    writer.WriteStartElement("FileStorage");
                    writer.WriteElementString("MaxSizeEnabled", FileStorageSettings.FileRestriction.MaxSizeEnabled.ToString());
                    writer.WriteElementString("MaxSize", FileStorageSettings.FileRestriction.MaxSizeInKb.ToString());
                    writer.WriteElementString("UrlOverrideEnabled", FileStorageSettings.StorageUrl.urlOverrideEnabled.ToString());
                    writer.WriteElementString("UrlOverride", FileStorageSettings.StorageUrl.urlOverride);
                    if (FileStorageSettings.FileRestriction.BlackList.Count > 0)
                    {
                        writer.WriteStartElement("BlackLists");
                        foreach (FileRestrictionInfo blackListInfo in FileStorageSettings.FileRestriction.BlackList)
                        {
                            writer.WriteStartElement("BlackListEntry");
                            blackListInfo.SaveToXml(writer);
                            writer.WriteEndElement();
                        }
                        writer.WriteEndElement();
                    }
                    if (FileStorageSettings.FileRestriction.WhiteList.Count > 0)
                    {
                        writer.WriteStartElement("WhiteLists");
                        foreach (FileRestrictionInfo whiteListInfo in FileStorageSettings.FileRestriction.WhiteList)
                        {
                            writer.WriteStartElement("WhiteListEntry");
                            whiteListInfo.SaveToXml(writer);
                            writer.WriteEndElement();
                        }
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();

                    foreach (IpAccess ip in SysAdminSettings.sysAdminAccessIPs)
					{
						writer.WriteStartElement("AdminAccessIP");
						writer.WriteElementString("StartIP", ip.StartIP);
						writer.WriteElementString("EndIP", ip.EndIP);
						// GetHashCode of an enum is its numeric value, which the admin IP loader
						// reads back as 0 for IPv4.
						writer.WriteElementString("Type", ip.Type.GetHashCode().ToString());
						writer.WriteElementString("Description", ip.Description);
						writer.WriteEndElement();
					}

					// Gateway IPs and popup alerts write their own elements through ToXML, and the
					// loader reads them back one item per element.
					foreach (GatewayIP ip in ServerSettings.gatewayIPs)
						ip.ToXML(writer);

					foreach (PopupAlertItem item in EventSettings.popupAlerts)
						item.ToXML(writer);

					// The single default profile rule from Load is applied again so the written
					// file has exactly one default.
					if (EventSettings.alertProfiles.Count == 0)
					{
						AlertProfile defaultProfile = AlertProfile.GetDefaultAlertProfile();
						EventSettings.alertProfiles.Add(defaultProfile);
					}
					else
					{
						int defaultNameCount = 0;
						List<AlertProfile> defaultProfilesToRemove = new List<AlertProfile>();
						for (int i = 0; i < EventSettings.alertProfiles.Count; i++)
						{
							if (EventSettings.alertProfiles[i].IsDefaultProfile)
							{
								defaultNameCount++;
								if (defaultNameCount > 1)
								{
									defaultProfilesToRemove.Add(EventSettings.alertProfiles[i]);
								}
								else
								{
									EventSettings.alertProfiles[i].Name = "@DefaultNotifProfile";
								}
							}
						}

						foreach (AlertProfile profile in defaultProfilesToRemove)
						{
							EventSettings.alertProfiles.Remove(profile);
						}
					}

					foreach (AlertProfile profile in EventSettings.alertProfiles)
						profile.ToXML(writer);

				writer.WriteEndElement();
				writer.WriteEndDocument();
				// Flush and Close complete the temporary file before it is committed over the live
				// file.
				writer.Flush();
				writer.Close();
				// The writer is set to null after closing so the finally block does not close it a
				// second time.
				writer = null;

				DataManager.CommitTempFile(tempMailConfigPath, backupMailConfigPath, mailConfigPath);
				}
				finally
				{
					// An exception closes the writer here and then leaves Save without reaching
					// the reload below.
					if (writer != null)
						writer.Close();
				}
			}

			// Reloading after the save rebuilds managers, caches and limits from what was just
			// written.
			Load();
        }

        /// <summary>
        /// Writes one TempIpBlocking element per rule in the array. A null array writes nothing.
        /// </summary>
        private void Save_TempIpBlockings(XmlTextWriter writer, TemporaryIPBlocking[] items)
        {
            if (items != null)
            {
                foreach (TemporaryIPBlocking item in items)
                {
                    writer.WriteStartElement("TempIpBlocking");

                    // The id is lower-cased on the way out, so ids read back in lower case.
                    writer.WriteElementString("id", item.guid.ToLowerInvariant());
                    writer.WriteElementString("type", item.type.ToString());
                    // A service is written only for DoS rules, and a notify address only for
                    // internal spammer rules, matching how the loader sorts them.
                    if (item.type == IntrusionDetectionType.DenialOfService)
                        writer.WriteElementString("service", item.service.ToString());
                    // Watch period, threshold and block period are written as timeFrame,
                    // violationCount and blockTime, the names the loader reads.
                    writer.WriteElementString("timeFrame", item.tempBlockWatchPeriod.ToString());
                    writer.WriteElementString("violationCount", item.tempBlockConnectionThreshold.ToString());
                    writer.WriteElementString("blockTime", item.tempBlockPeriod.ToString());
                    if (item.type == IntrusionDetectionType.InternalSpammer)
                    {
                        writer.WriteElementString("notifyEmail", item.notifyEmail);
                        writer.WriteElementString("action", item.action.ToString());
                    }
                    writer.WriteElementString("description", item.description);

                    writer.WriteEndElement();
                }
            }
        }

        /// <summary>
        /// Writes the email whitelist as one WhiteList section of trimmed addresses followed by
        /// domains. It writes nothing when both lists are empty.
        /// </summary>
        private void Save_WhiteList(XmlTextWriter writer)
        {
            string[] domains = emailWhitelist.Domains;
            string[] addresses = emailWhitelist.EmailAddresses;

            if (domains.Length > 0 || addresses.Length > 0)
            {
                writer.WriteStartElement("WhiteList");

                foreach (string address in addresses)
                {
                    // Blank entries are skipped so the file holds only real addresses and domains.
                    if (address.Trim().Length > 0)
                        writer.WriteElementString("address", address.Trim());
                }
                foreach (string domain in domains)
                {
                    if (domain.Trim().Length > 0)
                        writer.WriteElementString("domain", domain.Trim());
                }

                writer.WriteEndElement();
            }
        }
    }
}
