using System;
using System.Collections.Generic;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.MailStore.Stats;
using global::ZallaLio.Config;
using global::ZallaLio.Config.Gateway;
using ZallaLio.RemoteInterface.DataClasses;
using DomainStatType = ZallaLio.RemoteInterface.DataClasses.DomainStatType;
using EmailReport = ZallaLio.RemoteInterface.DataClasses.EmailReport;
using EmailReportFrequency = ZallaLio.RemoteInterface.DataClasses.EmailReportFrequency;
using IntrusionDetectionType = ZallaLio.RemoteInterface.DataClasses.IntrusionDetectionType;
using ServerType = ZallaLio.RemoteInterface.DataClasses.ServerType;
using StatAccountType = ZallaLio.RemoteInterface.DataClasses.StatAccountType;
using UserGroup = ZallaLio.RemoteInterface.DataClasses.UserGroup;
using UserGroupCollection = ZallaLio.RemoteInterface.DataClasses.UserGroupCollection;
using UserStatType = ZallaLio.RemoteInterface.DataClasses.UserStatType;

namespace EvbeDex.ZallaLio.Remoting
{
    /// <summary>
    /// The IMail members for the system administrator's settings: email reports, statistics totals,
    /// user groups, IP access lists, gateways, the forward blacklist, the greylist bypass and the
    /// SMTP kill list, over the mail store's global settings and collections.
    /// </summary>
    public partial class Mail
    {
        #region EmailReports

        // The reports live in the mail store's one collection; the scheduled report list records
        // whose each one is (an empty address for the system administrator's).

        public void SendEmailReport(string sessionStr, string id)
        {
            SendEmailReport(sessionStr, "", id);
        }

        public EmailReport[] GetEmailReports(string sessionStr)
        {
            return GetEmailReports(sessionStr, "");
        }

        public EmailReport GetEmailReport(string sessionStr, string guid)
        {
            return GetEmailReport(sessionStr, "", guid);
        }

        public void AddEmailReport(string sessionStr, EmailReport report)
        {
            AddEmailReport(sessionStr, "", report);
        }

        public void UpdateEmailReport(string sessionStr, EmailReport report)
        {
            UpdateEmailReport(sessionStr, "", report);
        }

        public void RemoveEmailReport(string sessionStr, string guid)
        {
            RemoveEmailReport(sessionStr, "", guid);
        }

        public void SendEmailReport(string sessionStr, string email, string id)
        {
            CheckSession(sessionStr);
            MailStore.Stats.EmailReport report = AdminGetOwnEmailReport(email, id);
            // Sent now, on the period that ends today.
            EmailReports.ScheduledEmailReport scheduled = new EmailReports.ScheduledEmailReport(email, id, report.frequency);
            scheduled.nextReportPeriod = DateTime.Today;
            EmailReports.EmailReportProcessor.Process(scheduled, EmailReports.EmailReportProcessor.log);
        }

        public EmailReport[] GetEmailReports(string sessionStr, string email)
        {
            CheckSession(sessionStr);
            List<EmailReport> list = new List<EmailReport>();
            foreach (MailStore.Stats.EmailReport report in mailman.EmailReports.EmailReports)
            {
                if (string.Equals(AdminEmailReportOwner(report.id), email, StringComparison.OrdinalIgnoreCase))
                    list.Add(AdminConvertEmailReport(report));
            }
            return list.ToArray();
        }

        public EmailReport GetEmailReport(string sessionStr, string email, string idReport)
        {
            CheckSession(sessionStr);
            return AdminConvertEmailReport(AdminGetOwnEmailReport(email, idReport));
        }

        public void AddEmailReport(string sessionStr, string email, EmailReport emailReport)
        {
            CheckSession(sessionStr);
            MailStore.Stats.EmailReport report = AdminConvertEmailReport(emailReport);
            mailman.EmailReports.AddReport(report);
            mailman.SaveReports();
            if (MailServer.reportManager != null)
                MailServer.reportManager.AddEmailReport(email, report.id, report.frequency);
        }

        public void UpdateEmailReport(string sessionStr, string email, EmailReport emailReport)
        {
            CheckSession(sessionStr);
            AdminGetOwnEmailReport(email, emailReport.id);
            MailStore.Stats.EmailReport report = AdminConvertEmailReport(emailReport);
            mailman.EmailReports.UpdateEmailReport(report);
            mailman.SaveReports();
            if (MailServer.reportManager != null)
                MailServer.reportManager.UpdateEmailReport(report.id, report.frequency);
        }

        public void RemoveEmailReport(string sessionStr, string email, string idReport)
        {
            CheckSession(sessionStr);
            AdminGetOwnEmailReport(email, idReport);
            mailman.EmailReports.RemoveReport(idReport);
            mailman.SaveReports();
            if (MailServer.reportManager != null)
                MailServer.reportManager.RemoveEmailReport(idReport);
        }

        private static string AdminEmailReportOwner(string id)
        {
            if (MailServer.reportManager != null)
            {
                foreach (EmailReports.ScheduledEmailReport scheduled in MailServer.reportManager.ScheduledReports)
                {
                    if (string.Equals(scheduled.idEmailReport, id, StringComparison.OrdinalIgnoreCase))
                        return scheduled.userAddress;
                }
            }
            return "";
        }

        private static MailStore.Stats.EmailReport AdminGetOwnEmailReport(string email, string id)
        {
            MailStore.Stats.EmailReport report = mailman.EmailReports.GetReport(id);
            if (report == null || !string.Equals(AdminEmailReportOwner(id), email, StringComparison.OrdinalIgnoreCase))
                throw new Exception(string.Format("The email report with id \"{0}\" does not exist", id));
            return report;
        }

        private static EmailReport AdminConvertEmailReport(MailStore.Stats.EmailReport r)
        {
            EmailReport e = new EmailReport();
            e.id = r.id;
            e.name = r.name;
            e.idReport = r.idReport;
            e.defaultDateRange = r.defaultDateRange;
            e.sendTo = r.sendTo;
            e.sendCc = r.sendCc;
            e.emailFormat = r.emailFormat;
            e.frequency = (EmailReportFrequency)(int)r.frequency;
            e.subject = r.subject;
            e.message = r.message;
            e.useCharts = r.useCharts;
            return e;
        }

        private static MailStore.Stats.EmailReport AdminConvertEmailReport(EmailReport e)
        {
            MailStore.Stats.EmailReport r = new MailStore.Stats.EmailReport();
            r.id = e.id;
            r.name = e.name;
            r.idReport = e.idReport;
            r.defaultDateRange = e.defaultDateRange;
            r.sendTo = e.sendTo;
            r.sendCc = e.sendCc;
            r.emailFormat = e.emailFormat;
            r.frequency = (MailStore.Stats.EmailReportFrequency)(int)e.frequency;
            r.subject = e.subject;
            r.message = e.message;
            r.useCharts = e.useCharts;
            return r;
        }

        #endregion

        #region Statistics

        public DomainStatResult GetTotalStatsForDomain(string sessionStr, string domainName, DomainStatRequest statRequest)
        {
            CheckSession(sessionStr);
            Domain domain = GetDomain(domainName);
            DomainStatResult r = new DomainStatResult();
            r.domainName = domain.name;
            List<DomainStatResultItem> items = new List<DomainStatResultItem>();
            foreach (DomainStatManagerFileReadItem item in ReadDomainStats(domain, statRequest))
            {
                DomainStatResultItem ri = new DomainStatResultItem();
                ri.type = (DomainStatType)(int)item.type;
                ri.total = Sum(item.results);
                items.Add(ri);
            }
            r.results = items.ToArray();
            return r;
        }

        public UserStatResult GetTotalStatsForUser(string sessionStr, string emailAddress, UserStatRequest statRequest)
        {
            CheckSession(sessionStr);
            string[] parts = emailAddress.Split('@');
            UserStatItem statItem = GetDomain(parts[parts.Length - 1]).GetUserStatItem(parts[0]);
            UserStatResult r = new UserStatResult();
            r.userName = statItem.Name;
            r.accountType = (StatAccountType)(int)statItem.Type;
            List<UserStatResultItem> items = new List<UserStatResultItem>();
            foreach (UserStatManagerFileReadItem item in ReadUserStats(statItem, statRequest))
            {
                UserStatResultItem ri = new UserStatResultItem();
                ri.type = (UserStatType)(int)item.type;
                ri.total = Sum(item.results);
                items.Add(ri);
            }
            r.results = items.ToArray();
            return r;
        }

        /// <summary>
        /// Disk space of the domain in bytes, with its limit (the domain's maxSize is in kilobytes).
        /// </summary>
        public DiskSpaceUsage DiskUsageForDomain(string sessionStr, string domainName)
        {
            CheckSession(sessionStr);
            Domain domain = GetDomain(domainName);
            return new DiskSpaceUsage(domain.name, domain.Size, (long)domain.settings.maxSize * 1024);
        }

        /// <summary>
        /// Mailbox size of the user in bytes, with its limit (maxMailboxSize is in megabytes).
        /// </summary>
        public DiskSpaceUsage DiskUsageForUser(string sessionStr, string email)
        {
            CheckSession(sessionStr);
            string[] parts = email.Split('@');
            Domain domain = GetDomain(parts[parts.Length - 1]);
            User user;
            if (!domain.GetUser(parts[0], out user))
                throw new ArgumentException("User not found: " + email);
            MailboxManager mm;
            long size = mailman.GetMailboxManager(domain.name, user.UserName, out mm) ? mm.Size : 0;
            return new DiskSpaceUsage(user.UserName, size, (long)user.maxMailboxSize * 1024 * 1024);
        }

        #endregion Statistics

        #region Gateway

        public GatewayConfig[] GetGatewayList(string sessionStr)
        {
            CheckSession(sessionStr);
            return mailman.settings.gatewayCollection.Gateways;
        }

        public GatewayConfig GetGateway(string sessionStr, string guid)
        {
            CheckSession(sessionStr);
            return mailman.settings.gatewayCollection.GetGateway(guid);
        }

        public void AddGateway(string sessionStr, GatewayConfig gateway)
        {
            CheckSession(sessionStr);
            mailman.settings.gatewayCollection.AddGateway(gateway);
            mailman.settings.Save();
        }

        public void UpdateGateway(string sessionStr, GatewayConfig gateway)
        {
            CheckSession(sessionStr);
            mailman.settings.gatewayCollection.UpdateGateway(gateway);
            mailman.settings.Save();
        }

        public void RemoveGateway(string sessionStr, string guid)
        {
            CheckSession(sessionStr);
            mailman.settings.gatewayCollection.RemoveGateway(guid);
            mailman.settings.Save();
        }

        #endregion Gateway

        #region UserGroup

        public void RemoveUserGroup(string sessionStr, string domainName, string guid)
        {
            CheckSession(sessionStr);
            Domain domain = GetDomain(domainName);
            domain.UserGroups.Remove(guid);
            domain.SaveUserGroupCollection();
        }

        public void AddUserGroup(string sessionStr, string domainName, UserGroup userGroupToAdd)
        {
            CheckSession(sessionStr);
            Domain domain = GetDomain(domainName);
            CustomUserGroup group = string.IsNullOrEmpty(userGroupToAdd.guid)
                ? new CustomUserGroup(userGroupToAdd.name, userGroupToAdd.userNames)
                : new CustomUserGroup(userGroupToAdd.guid, userGroupToAdd.name, userGroupToAdd.userNames);
            domain.UserGroups.Add(group);
            domain.SaveUserGroupCollection();
        }

        public void UpdateUserGroup(string sessionStr, string domainName, UserGroup userGroup)
        {
            CheckSession(sessionStr);
            Domain domain = GetDomain(domainName);
            domain.UserGroups.Remove(userGroup.guid);
            domain.UserGroups.Add(new CustomUserGroup(userGroup.guid, userGroup.name, userGroup.userNames));
            domain.SaveUserGroupCollection();
        }

        public UserGroup[] GetUserGroupsByUser(string sessionStr, string domainName, string userName, bool includeUserNames)
        {
            CheckSession(sessionStr);
            List<UserGroup> list = new List<UserGroup>();
            foreach (CustomUserGroup group in GetDomain(domainName).UserGroups.CustomUserGroups)
            {
                if (group.Contains(userName))
                    list.Add(AdminConvertUserGroup(group, includeUserNames));
            }
            return list.ToArray();
        }

        public UserGroup GetUserGroup(string sessionStr, string domainName, string guid)
        {
            CheckSession(sessionStr);
            MailStore.UserGroup group = GetDomain(domainName).UserGroups.GetUserGroup(guid);
            return group == null ? null : AdminConvertUserGroup(group, true);
        }

        public UserGroupCollection GetUserGroupCollection(string sessionStr, string domainName)
        {
            CheckSession(sessionStr);
            List<UserGroup> list = new List<UserGroup>();
            foreach (CustomUserGroup group in GetDomain(domainName).UserGroups.CustomUserGroups)
                list.Add(AdminConvertUserGroup(group, true));
            UserGroupCollection collection = new UserGroupCollection();
            collection.customUserGroups = list.ToArray();
            return collection;
        }

        private static UserGroup AdminConvertUserGroup(MailStore.UserGroup group, bool includeUserNames)
        {
            return new UserGroup(group.Guid, group.Name, includeUserNames ? group.UserNames : new string[0], group.IsProtected) { Type = (global::ZallaLio.RemoteInterface.DataClasses.UserGroupType)Enum.Parse(typeof(global::ZallaLio.RemoteInterface.DataClasses.UserGroupType), group.Type.ToString()) };
        }

        #endregion

        #region IP Access/Blocking

        public IPAccessData[] GetIpAccess(string sessionStr, ServerType serverType)
        {
            CheckSession(sessionStr);
            List<IPAccessData> list = new List<IPAccessData>();
            List<IPAccess> accessList = AdminGetIpAccessList(serverType);
            lock (accessList)
            {
                foreach (IPAccess access in accessList)
                    list.Add(new IPAccessData(access.ip, access.description, access.type == IPAccessType.BlackList ? IPAccessDataType.BlackList : IPAccessDataType.WhiteList));
            }
            return list.ToArray();
        }

        public void SetIpAccess(string sessionStr, IPAccessData[] ipAccessDataArr, ServerType serverType)
        {
            CheckSession(sessionStr);
            List<IPAccess> accessList = AdminGetIpAccessList(serverType);
            lock (accessList)
            {
                accessList.Clear();
                foreach (IPAccessData data in ipAccessDataArr)
                    accessList.Add(new IPAccess(data.address, data.description, data.type == IPAccessDataType.BlackList ? IPAccessType.BlackList : IPAccessType.WhiteList));
            }
            mailman.settings.Save();
        }

        public TemporaryIPBlockingData[] GetTemporaryIPBlockingList(string sessionStr)
        {
            CheckSession(sessionStr);
            GlobalSettings settings = mailman.settings;
            List<TemporaryIPBlockingData> list = new List<TemporaryIPBlockingData>();
            foreach (TemporaryIPBlocking[] rules in new TemporaryIPBlocking[][] { settings.TempBlocking_DosSmtp, settings.TempBlocking_DosPop, settings.TempBlocking_DosImap, settings.TempBlocking_DosLdap, settings.TempBlocking_EmailHarvest, settings.TempBlocking_InternalSpam })
            {
                foreach (TemporaryIPBlocking rule in rules)
                {
                    TemporaryIPBlockingData data = new TemporaryIPBlockingData();
                    data.guid = rule.guid;
                    data.description = rule.description;
                    data.notifyEmail = rule.notifyEmail;
                    data.tempBlockConnectionThreshold = rule.tempBlockConnectionThreshold;
                    data.tempBlockPeriod = rule.tempBlockPeriod;
                    data.tempBlockWatchPeriod = rule.tempBlockWatchPeriod;
                    data.type = (IntrusionDetectionType)Enum.Parse(typeof(IntrusionDetectionType), rule.type.ToString());
                    data.service = (ServerType)Enum.Parse(typeof(ServerType), rule.service.ToString(), true);
                    data.Action = rule.action;
                    list.Add(data);
                }
            }
            return list.ToArray();
        }

        /// <summary>
        /// Replaces the blocking rules, sorted by type and, for denial of service, by service as the
        /// settings file keeps them; the reload rebuilds the access managers over them.
        /// </summary>
        public void SetTemporaryIPBlockingList(string sessionStr, TemporaryIPBlockingData[] tbd)
        {
            CheckSession(sessionStr);
            Dictionary<string, List<TemporaryIPBlocking>> lists = new Dictionary<string, List<TemporaryIPBlocking>>();
            foreach (string key in new string[] { "Smtp", "Pop", "Imap", "Ldap", "EmailHarvesting", "InternalSpammer" })
                lists[key] = new List<TemporaryIPBlocking>();
            foreach (TemporaryIPBlockingData data in tbd)
            {
                TemporaryIPBlocking rule = new TemporaryIPBlocking();
                rule.guid = data.guid;
                rule.description = data.description;
                rule.notifyEmail = data.notifyEmail;
                rule.tempBlockConnectionThreshold = data.tempBlockConnectionThreshold;
                rule.tempBlockPeriod = data.tempBlockPeriod;
                rule.tempBlockWatchPeriod = data.tempBlockWatchPeriod;
                rule.action = data.Action;
                // Password brute-force and bounce rules have no list in the settings: not kept.
                if (!Enum.TryParse(data.type.ToString(), out rule.type))
                    continue;
                string key = data.type.ToString();
                if (data.type == IntrusionDetectionType.DenialOfService)
                {
                    MailStore.ServerType service;
                    if (!Enum.TryParse(data.service.ToString(), true, out service))
                        continue;
                    rule.service = service;
                    key = service.ToString();
                }
                lists[key].Add(rule);
            }
            GlobalSettings settings = mailman.settings;
            settings.TempBlocking_DosSmtp = lists["Smtp"].ToArray();
            settings.TempBlocking_DosPop = lists["Pop"].ToArray();
            settings.TempBlocking_DosImap = lists["Imap"].ToArray();
            settings.TempBlocking_DosLdap = lists["Ldap"].ToArray();
            settings.TempBlocking_EmailHarvest = lists["EmailHarvesting"].ToArray();
            settings.TempBlocking_InternalSpam = lists["InternalSpammer"].ToArray();
            settings.Save();
            settings.Load();
        }

        private static List<IPAccess> AdminGetIpAccessList(ServerType serverType)
        {
            switch (serverType)
            {
                case ServerType.Smtp:
                    return mailman.settings.smtpIPAccessList;
                case ServerType.Pop:
                    return mailman.settings.popIPAccessList;
                case ServerType.Imap:
                    return mailman.settings.imapIPAccessList;
                case ServerType.LDAP:
                    return mailman.settings.LDAP_IPAccessList;
                case ServerType.GreyList:
                    return mailman.settings.GreyList_IPAccessList;
                default:
                    throw new ArgumentException("No IP access list for " + serverType);
            }
        }

        #endregion  IP Access/Blocking

        #region Forward Blacklist

        public string[] GetForwardBlackList(string sessionStr)
        {
            CheckSession(sessionStr);
            return mailman.settings.forwardBlackList.Items;
        }

        public void SetForwardBlackList(string sessionStr, string[] forwardBlackList)
        {
            CheckSession(sessionStr);
            mailman.settings.forwardBlackList.Set(forwardBlackList);
            mailman.settings.Save();
        }

        #endregion Forward Blacklist

        #region Greylist Bypass

        public GreylistBypassConfig GetGreylistBypass(string sessionStr)
        {
            CheckSession(sessionStr);
            return mailman.GreylistBypassManager.GreylistBypassConfig;
        }

        public void SetGreylistBypass(string sessionStr, GreylistBypassConfig greylistBypass)
        {
            CheckSession(sessionStr);
            mailman.GreylistBypassManager.SetBypassConfig(greylistBypass);
            mailman.GreylistBypassManager.SaveToXml(DataManager.GreyListBypassFilePath);
        }

        #endregion Greylist Bypass

        #region SMTP Rules and Settings

        public SmtpKillItem[] GetSmtpKillItems(string sessionStr)
        {
            CheckSession(sessionStr);
            List<SmtpKillItem> list = new List<SmtpKillItem>();
            foreach (KillListItem item in mailman.settings.killListManager.KillList)
                list.Add(new SmtpKillItem(item.CompareStr, (KillListCompareType)Enum.Parse(typeof(KillListCompareType), item.ComparisonType.ToString())));
            return list.ToArray();
        }

        public void SetSmtpKillItems(string sessionStr, SmtpKillItem[] items)
        {
            CheckSession(sessionStr);
            KillListManager manager = new KillListManager();
            foreach (SmtpKillItem item in items)
                manager.Add(new KillListItem(item.searchString, "", item.compareType.ToString()));
            mailman.settings.killListManager = manager;
            mailman.settings.Save();
        }

        /// <summary>
        /// The content type of a file extension (with or without its dot), from the framework's table.
        /// </summary>
        public string GetMIMEType(string fileExt)
        {
            return System.Web.MimeMapping.GetMimeMapping("file." + fileExt.TrimStart('.'));
        }

        /// <summary>
        /// Deletes every message of the folder at once, without going through Deleted Items.
        /// </summary>
        public void ClearFolder(string sessionStr, string email, string folderName)
        {
            CheckSession(sessionStr);
            MailboxManager mm;
            if (!mailman.GetMailboxManager(email, out mm))
                throw new ArgumentException("User not found: " + email);
            Mailbox mailbox = mm.GetMailbox(folderName);
            if (mailbox == null)
                throw new ArgumentException("Folder not found: " + folderName);
            mailbox.ClearMessages();
        }

        public void ForceGarbageCollection(string sessionStr)
        {
            CheckSession(sessionStr);
            mailman.ForceGarbageCollection();
        }

        public void CleanCache(string sessionStr)
        {
            CheckSession(sessionStr);
            mailman.ManualCleanCache();
        }

        public void FreeMemory(string sessionStr)
        {
            CheckSession(sessionStr);
            mailman.ManualFreeMemory();
        }

        #endregion SMTP Rules and Settings
    }
}
