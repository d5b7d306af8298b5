using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using EvbeDex.ZallaLio.MailStore;
using ZallaLio.RemoteInterface.DataClasses;
using UserSettings = ZallaLio.RemoteInterface.DataClasses.UserSettings;

namespace EvbeDex.ZallaLio.Remoting
{
    /// <summary>
    /// The IMail members for domains, domain aliases, domain settings, user aliases, the system
    /// admin's quick stats and the service's log files.
    /// </summary>
    public partial class Mail
    {
        #region Domains

        /// <summary>
        /// The folder a new domain gets when its path is left "Default" (as Mailman.AddDomain makes it).
        /// </summary>
        public string GetDefaultDomainPath(string sessionStr, string domainName)
        {
            CheckSession(sessionStr);
            return Path.Combine(Path.Combine(mailman.settings.PathSettings.rootMailPath, "Domains"), domainName) + Path.DirectorySeparatorChar;
        }

        /// <summary>
        /// Adds the domain by its name and path; its settings are set afterwards by SetDomainSettings.
        /// Past the licence's domain limit it throws SystemLimitExceededException and adds nothing.
        /// </summary>
        public void AddDomain(string sessionStr, DomainData domainData)
        {
            CheckSession(sessionStr);
            if (!mailman.WithinLimits(mailman.DomainsArr.Count + 1, 0))
                throw new global::ZallaLio.Config.Exceptions.SystemLimitExceededException();
            if (!mailman.AddDomain(domainData.name, domainData.path))
                throw new Exception(string.Format("The domain {0} could not be added.", domainData.name));
        }

        public void DeleteDomain(string sessionStr, string name, bool deleteFiles)
        {
            CheckSession(sessionStr);
            mailman.DeleteDomain(name, deleteFiles);
        }

        public DomainData GetDomain(string sessionStr, string name)
        {
            CheckSession(sessionStr);
            return DomainsToData(GetDomain(name));
        }

        public void RenameDomain(string sessionStr, string oldName, string newName)
        {
            CheckSession(sessionStr);
            mailman.UpdateDomain(oldName, newName, GetDomain(oldName).Path);
        }

        /// <summary>
        /// Renames and/or moves the domain to data's name and path.
        /// </summary>
        public void UpdateDomain(string sessionStr, string domainName, DomainData data)
        {
            CheckSession(sessionStr);
            mailman.UpdateDomain(domainName, data.name, data.path);
        }

        /// <summary>
        /// Sets the settings new users of the domain start with; each field of newUserDefaults goes
        /// to the user setting of the same name.
        /// </summary>
        public void UpdateDomain(string sessionStr, string domainName, UserSettings newUserDefaults)
        {
            CheckSession(sessionStr);
            Domain domain = GetDomain(domainName);
            if (domain.settings.NewUserDefaultSettings == null)
                domain.settings.NewUserDefaultSettings = new DefaultUserSettings();
            foreach (FieldInfo from in typeof(UserSettings).GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                FieldInfo to = typeof(DefaultUserSettings).GetField(from.Name, BindingFlags.Public | BindingFlags.Instance);
                if (to != null && to.FieldType.IsAssignableFrom(from.FieldType))
                    to.SetValue(domain.settings.NewUserDefaultSettings, from.GetValue(newUserDefaults));
            }
            domain.SaveSettings();
        }

        public void ReloadDomain(string sessionStr, string name)
        {
            CheckSession(sessionStr);
            mailman.ReloadDomain(name);
        }

        public void LoadDomain(string sessionStr, string name)
        {
            CheckSession(sessionStr);
            mailman.LoadDomain(name);
        }

        public DomainData[] ListDomains(string sessionStr)
        {
            return ListDomains(sessionStr, "");
        }

        public DomainData[] ListDomains(string sessionStr, string searchStr)
        {
            CheckSession(sessionStr);
            List<DomainData> list = new List<DomainData>();
            foreach (Domain domain in mailman.ListDomains(searchStr))
                list.Add(DomainsToData(domain));
            return list.ToArray();
        }

        private static DomainData DomainsToData(Domain domain)
        {
            DomainSettings s = domain.settings;
            DomainData d = new DomainData(domain.name, domain.Path);
            d.serverIP = s.serverIP;
            d.listCommandAddress = s.listCommandAddress;
            d.catchAll = s.catchAll;
            d.smtpPort = s.smtpPort;
            d.altSmtpPort = s.altSmtpPort;
            d.popPort = s.popPort;
            d.imapPort = s.imapPort;
            d.LDAP_Port = s.ldapPort;
            d.maxSize = s.maxSize;
            d.maxUsers = s.maxUsers;
            d.maxAliases = s.maxAliases;
            d.maxLists = s.maxLists;
            d.maxDomainAliases = s.maxDomainAliases;
            d.maxMessageSize = s.maxMessageSize;
            d.maxRecipients = s.maxRecipients;
            d.maxMessages = s.maxMessages;
            d.isEnabled = s.isEnabled;
            d.requireSmtpAuthentication = s.isSmtpAuthRequired;
            d.bypassForwardBlackList = s.bypassForwardBlackList;
            d.LDAP_DisallowOptOut = s.ldapDisallowOptOut;
            d.showSpamMenu = s.showSpamMenu;
            d.showContentFilteringMenu = s.showContentFilteringMenu;
            d.showDomainAliasMenu = s.showDomainAliasMenu;
            d.showListMenu = s.showListMenu;
            d.showIMMenu = s.showIMMenu;
            d.sharedCalendars = s.sharedCalendars;
            d.sharedContacts = s.sharedContacts;
            d.sharedFolders = s.sharedFolders;
            d.sharedTasks = s.sharedTasks;
            d.sharedGlobalAddressList = s.sharedGlobalAddressList;
            d.userCount = domain.UserCount;
            d.aliasCount = domain.AliasCount;
            d.listCount = domain.MailingListCount;
            d.domainAliasCount = mailman.GetDomainAliases(domain.name).Length;
            d.size = domain.Size;
            return d;
        }

        #endregion

        #region Domain Aliases

        public DomainAliasData[] GetDomainAliases(string sessionStr, string domainName)
        {
            CheckSession(sessionStr);
            return DomainsToAliasData(mailman.GetDomainAliases(domainName));
        }

        public DomainAliasData[] GetDomainAliases(string sessionStr)
        {
            CheckSession(sessionStr);
            return DomainsToAliasData(mailman.GetDomainAliases());
        }

        /// <summary>
        /// Adds aliasName as another name of the domain. With checkMx, one of the alias's MX hosts
        /// must resolve to an IP address of this server.
        /// </summary>
        public void AddDomainAlias(string sessionStr, string aliasName, string domainName, bool checkMx)
        {
            CheckSession(sessionStr);
            Domain existing;
            if (mailman.GetDomain(aliasName, out existing))
                throw new Exception(string.Format("The domain {0} already exists.", aliasName));
            if (checkMx && !DomainsMxIsLocal(aliasName))
                throw new Exception(string.Format("The mx record of {0} does not point to this server.", aliasName));
            if (!mailman.AddDomainAlias(aliasName, domainName))
                throw new Exception(string.Format("The domain alias {0} could not be added to {1}.", aliasName, domainName));
        }

        public void DeleteDomainAlias(string sessionStr, string aliasName)
        {
            CheckSession(sessionStr);
            mailman.DeleteDomainAlias(aliasName);
        }

        private static DomainAliasData[] DomainsToAliasData(DomainAlias[] aliases)
        {
            DomainAliasData[] data = new DomainAliasData[aliases.Length];
            for (int i = 0; i < aliases.Length; i++)
                data[i] = new DomainAliasData(aliases[i].name, aliases[i].domainName);
            return data;
        }

        private static bool DomainsMxIsLocal(string domainName)
        {
            foreach (string exchange in EvbeDex.ZallaLio.SPF.DnsLookup.GetMxRecords(domainName))
                foreach (string ip in EvbeDex.ZallaLio.SPF.DnsLookup.GetARecords(exchange))
                    if (mailman.IsLocalIP(ip))
                        return true;
            return false;
        }

        #endregion

        #region DomainSettings

        public DomainSettingsData GetDomainSettings(string sessionStr, string domainName)
        {
            CheckSession(sessionStr);
            Domain domain = GetDomain(domainName);
            DomainSettings s = domain.settings;
            DomainSettingsData d = new DomainSettingsData();
            d.name = domain.name;
            d.path = domain.Path;
            d.serverIP = s.serverIP;
            d.listCommandAddress = s.listCommandAddress;
            d.catchAll = s.catchAll;
            d.smtpPort = s.smtpPort;
            d.altSmtpPort = s.altSmtpPort;
            d.popPort = s.popPort;
            d.imapPort = s.imapPort;
            d.LDAP_Port = s.ldapPort;
            d.maxSize = s.maxSize;
            d.maxMailboxSize = s.maxMailboxSize;
            d.maxUsers = s.maxUsers;
            d.maxAliases = s.maxAliases;
            d.maxLists = s.maxLists;
            d.maxDomainAliases = s.maxDomainAliases;
            d.maxMessageSize = s.maxMessageSize;
            d.maxRecipients = s.maxRecipients;
            d.maxMessages = s.maxMessages;
            d.isEnabled = s.isEnabled;
            d.requireSmtpAuthentication = s.isSmtpAuthRequired;
            d.bypassForwardBlackList = s.bypassForwardBlackList;
            d.LDAP_DisallowOptOut = s.ldapDisallowOptOut;
            d.showSpamMenu = s.showSpamMenu;
            d.showContentFilteringMenu = s.showContentFilteringMenu;
            d.showDomainAliasMenu = s.showDomainAliasMenu;
            d.showListMenu = s.showListMenu;
            d.showIMMenu = s.showIMMenu;
            d.EnableFileStorage = s.enableFileStorage;
            d.EnableGoogleDriveIntegration = s.enableGoogleDriveIntegration;
            d.sharedCalendars = s.sharedCalendars;
            d.sharedContacts = s.sharedContacts;
            d.sharedFolders = s.sharedFolders;
            d.sharedTasks = s.sharedTasks;
            d.sharedGlobalAddressList = s.sharedGlobalAddressList;
            d.sharedNotes = s.sharedNotes;
            d.enableMailSigning = s.enableMailSigning;
            d.enablePopRetrieval = s.enablePopRetrieval;
            d.enableImapRetrieval = s.enableIMAPRetrieval;
            d.syncML = s.syncML;
            d.enableEWS = s.enableEWS;
            d.showUserReports = s.showUserReports;
            d.showDomainReports = s.showDomainReports;
            d.showCalendar = s.showCalendar;
            d.allowSkinSettingForUsers = s.allowSkinSettingForUsers;
            d.ActiveDirectoryIntegration = s.activeDirectoryIntegration;
            d.bypassGreyListing = s.bypassGreyListing;
            d.whitelistAddresses = s.emailWhitelist.EmailAddresses;
            d.whitelistDomains = s.emailWhitelist.Domains;
            d.spamChecks = Array.ConvertAll(s.spamFilters, f => new SpamCheckData(f.check.name, f.Weight) { Description = f.check.description });
            DomainSettingsToData(s, d);
            return d;
        }

        /// <summary>
        /// Saves the settings of the domain; its name and path change only through UpdateDomain.
        /// </summary>
        public void SetDomainSettings(string sessionStr, string domainName, DomainSettingsData settings)
        {
            CheckSession(sessionStr);
            Domain domain = GetDomain(domainName);
            DomainSettings s = domain.settings;
            string oldListCommandAddress = s.listCommandAddress;
            s.serverIP = settings.serverIP;
            s.listCommandAddress = settings.listCommandAddress;
            s.catchAll = settings.catchAll;
            s.smtpPort = settings.smtpPort;
            s.altSmtpPort = settings.altSmtpPort;
            s.popPort = settings.popPort;
            s.imapPort = settings.imapPort;
            s.ldapPort = settings.LDAP_Port > 0 ? settings.LDAP_Port : mailman.settings.LDAPSettings.LDAP_Port;
            s.maxSize = settings.maxSize;
            s.maxUsers = settings.maxUsers;
            s.maxAliases = settings.maxAliases;
            s.maxLists = settings.maxLists;
            s.maxDomainAliases = settings.maxDomainAliases;
            s.maxMessageSize = settings.maxMessageSize;
            s.maxRecipients = settings.maxRecipients;
            s.maxMessages = settings.maxMessages;
            s.isEnabled = settings.isEnabled;
            s.isSmtpAuthRequired = settings.requireSmtpAuthentication;
            s.bypassForwardBlackList = settings.bypassForwardBlackList;
            s.ldapDisallowOptOut = settings.LDAP_DisallowOptOut;
            s.showSpamMenu = settings.showSpamMenu;
            s.showContentFilteringMenu = settings.showContentFilteringMenu;
            s.showDomainAliasMenu = settings.showDomainAliasMenu;
            s.showListMenu = settings.showListMenu;
            s.showIMMenu = settings.showIMMenu;
            s.enableFileStorage = settings.EnableFileStorage;
            s.enableGoogleDriveIntegration = settings.EnableGoogleDriveIntegration;
            s.spamFilters = Array.ConvertAll(settings.spamChecks, c => new SpamFilter(new global::ZallaLio.Config.Spam.SpamCheck(c.Name, c.Description), c.Weight));
            s.sharedCalendars = settings.sharedCalendars;
            s.sharedContacts = settings.sharedContacts;
            s.sharedFolders = settings.sharedFolders;
            s.sharedTasks = settings.sharedTasks;
            s.sharedGlobalAddressList = settings.sharedGlobalAddressList;
            s.sharedNotes = settings.sharedNotes;
            s.enableMailSigning = settings.enableMailSigning;
            s.enablePopRetrieval = settings.enablePopRetrieval;
            s.enableIMAPRetrieval = settings.enableImapRetrieval;
            s.syncML = settings.syncML;
            s.enableEWS = settings.enableEWS;
            s.showUserReports = settings.showUserReports;
            s.showDomainReports = settings.showDomainReports;
            s.showCalendar = settings.showCalendar;
            s.allowSkinSettingForUsers = settings.allowSkinSettingForUsers;
            s.activeDirectoryIntegration = settings.ActiveDirectoryIntegration;
            s.bypassGreyListing = settings.bypassGreyListing;
            List<string> whitelist = new List<string>(global::ZallaLio.Config.EmailWhiteListEntry.ToValues(settings.WhitelistAddresses));
            whitelist.AddRange(global::ZallaLio.Config.EmailWhiteListEntry.ToValues(settings.WhitelistDomains));
            s.emailWhitelist.SetList(whitelist.ToArray());
            DataToDomainSettings(settings, s);
            domain.SaveSettings();
            if (oldListCommandAddress != s.listCommandAddress)
                mailman.UpdateListCommandAddressHash(domain.name, s.listCommandAddress, oldListCommandAddress);
        }

        #endregion

        #region User Aliases

        /// <summary>
        /// The alias of the domain, or AliasData.Empty when it has none of that name.
        /// </summary>
        public AliasData GetAlias(string sessionStr, string domainName, string forwardName)
        {
            CheckSession(sessionStr);
            Alias alias;
            if (!mailman.GetAlias(domainName, forwardName, out alias))
                return AliasData.Empty;
            return new AliasData(alias.Name, alias.AliasTargetList, alias.BypassGreylist, alias.EnableForXmpp, alias.HideFromGAL, alias.InternalOnly, alias.IncludeAllDomainUsers, false, DateTime.MinValue, "");
        }

        public void AddAlias(string sessionStr, string domainName, AliasData aliasData)
        {
            CheckSession(sessionStr);
            if (!mailman.AddAlias(domainName, aliasData.name, aliasData.aliasTargetList, aliasData.bypassGreylist))
                throw new Exception(string.Format("The alias {0} could not be added to {1}.", aliasData.name, domainName));
            SaveAliasFlags(domainName, aliasData);
        }

        /// <summary>
        /// Stores the alias's chat, address list, internal-only and all-users flags of aliasData.
        /// </summary>
        private static void SaveAliasFlags(string domainName, AliasData aliasData)
        {
            Alias alias;
            if (!mailman.GetAlias(domainName, aliasData.name, out alias))
                return;
            alias.EnableForXmpp = aliasData.enableForXmpp;
            alias.HideFromGAL = aliasData.hideFromGAL;
            alias.InternalOnly = aliasData.internalOnly;
            alias.IncludeAllDomainUsers = aliasData.includeAllDomainUsers;
            alias.IsDisposable = aliasData.isDisposable;
            alias.DisposeExpireTime = aliasData.disposeExpireTime;
            alias.DisposeFolder = aliasData.disposeFolder ?? "";
            alias.Save();
        }

        public void DeleteAlias(string sessionStr, string domainName, string forwardName)
        {
            CheckSession(sessionStr);
            GetDomain(domainName).DeleteAlias(forwardName);
        }

        public void UpdateAlias(string sessionStr, string domainName, AliasData aliasData)
        {
            CheckSession(sessionStr);
            mailman.UpdateAlias(domainName, aliasData.name, aliasData.aliasTargetList, aliasData.bypassGreylist);
            SaveAliasFlags(domainName, aliasData);
        }

        /// <summary>
        /// The names of the domain's aliases.
        /// </summary>
        public ArrayList GetAliasList(string sessionStr, string domainName)
        {
            CheckSession(sessionStr);
            ArrayList names = new ArrayList();
            foreach (Alias alias in GetDomain(domainName).ListAlias(""))
                names.Add(alias.Name);
            return names;
        }

        #endregion

        #region System

        /// <summary>
        /// Licence use, the servers' session counts from the last stat collection, the spool's
        /// message count, uptime and the fixed drives' space.
        /// </summary>
        public SystemAdminQuickStats GetSystemAdminQuickStats(string sessionStr)
        {
            CheckSession(sessionStr);
            ServerStatData2 stats = MailServer.serverStats;
            SystemAdminQuickStats qs = new SystemAdminQuickStats();
            qs.totalSites = mailman.DomainsArr.Count;
            qs.maxSites = mailman.settings.ServerSettings.maxDomains;
            qs.totalUsers = mailman.UserCount;
            qs.maxUsers = mailman.settings.ServerSettings.maxUsers;
            qs.smtpThreads = stats.smtpThreads;
            qs.popThreads = stats.popThreads;
            qs.popRetThreads = stats.popRetrievalThreads;
            qs.LDAP_Threads = stats.ldapThreads;
            qs.imapThreads = stats.imapThreads;
            qs.relayThreads = stats.deliveryThreads;
            qs.spoolSize = stats.spoolCount;
            qs.upTime = DateTime.Now - MailServer.lastStartTime;
            qs.CPU = stats.cpu;
            qs.ProcessMemory = stats.memory;
            List<DriveData> drives = new List<DriveData>();
            foreach (DriveInfo drive in DriveInfo.GetDrives())
            {
                if (drive.DriveType != DriveType.Fixed || !drive.IsReady)
                    continue;
                DriveData dd = new DriveData();
                dd.letter = drive.Name;
                dd.totalspace = drive.TotalSize;
                dd.freespace = drive.TotalFreeSpace;
                drives.Add(dd);
            }
            qs.driveData = drives.ToArray();
            return qs;
        }

        /// <summary>
        /// The lines containing searchstring (ignoring case) of the day's logs of the type. With
        /// related, also every line of the sessions ("[ip][session]") whose IP is searchstring.
        /// </summary>
        public string SearchLogFile(string sessionStr, DateTime day, string type, string searchstring, bool related)
        {
            CheckSession(sessionStr);
            string query = searchstring.ToLowerInvariant();
            StringBuilder result = new StringBuilder();
            foreach (string file in DomainsLogFiles(day, type))
            {
                string[] lines = File.ReadAllLines(file);
                List<string> sessions = new List<string>();
                if (related)
                {
                    string prefix = "[" + query + "][";
                    foreach (string line in lines)
                    {
                        int start = line.ToLowerInvariant().IndexOf(prefix);
                        int end = start < 0 ? -1 : line.IndexOf(']', start + prefix.Length);
                        if (end > 0)
                            sessions.Add("][" + line.Substring(start + prefix.Length, end - start - prefix.Length) + "]");
                    }
                }
                foreach (string line in lines)
                {
                    bool match = line.ToLowerInvariant().Contains(query);
                    foreach (string session in sessions)
                        match = match || line.Contains(session);
                    if (match)
                        result.Append(line).Append("\r\n");
                }
            }
            return result.ToString();
        }

        /// <summary>
        /// The day's logs of the type, one after the other.
        /// </summary>
        public byte[] GetLogFile(string sessionStr, DateTime day, string type)
        {
            CheckSession(sessionStr);
            MemoryStream ms = new MemoryStream();
            foreach (string file in DomainsLogFiles(day, type))
            {
                byte[] bytes = File.ReadAllBytes(file);
                ms.Write(bytes, 0, bytes.Length);
            }
            return ms.ToArray();
        }

        /// <summary>
        /// The log folder's files whose name holds the type (e.g. "smtpLog") and that were last
        /// written on the day.
        /// </summary>
        private static List<string> DomainsLogFiles(DateTime day, string type)
        {
            List<string> files = new List<string>();
            string logPath = mailman.settings.PathSettings.logPath;
            if (!Directory.Exists(logPath))
                return files;
            foreach (string file in Directory.GetFiles(logPath))
                if (Path.GetFileName(file).ToLowerInvariant().Contains(type.ToLowerInvariant()) && File.GetLastWriteTime(file).Date == day.Date)
                    files.Add(file);
            files.Sort(StringComparer.OrdinalIgnoreCase);
            return files;
        }

        /// <summary>
        /// Lets a client see that the remoting object answers.
        /// </summary>
        public bool TestRemoting()
        {
            return true;
        }

        public void AddToActivationLog(string sessionStr, string activationOperation)
        {
            CheckSession(sessionStr);
            Activation.ActivationLogger(activationOperation);
        }

        #endregion
    }
}
