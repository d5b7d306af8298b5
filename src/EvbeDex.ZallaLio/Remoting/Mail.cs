using System;
using System.Collections.Generic;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.MailStore.Stats;
using EvbeDex.ZallaLio.Remoting.UtilityClasses;
using ZallaLio.RemoteInterface.DataClasses;
using DomainStatType = ZallaLio.RemoteInterface.DataClasses.DomainStatType;
using UserStatType = ZallaLio.RemoteInterface.DataClasses.UserStatType;
using ZallaLio.Config.Exceptions;

namespace EvbeDex.ZallaLio.Remoting
{
    /// <summary>
    /// The service's remoting object for mail data (IMail), over the shared mail store; its member
    /// groups are in the Mail.*.cs files.
    /// </summary>
    public partial class Mail : MarshalByRefObject, IMail
    {
        /// <summary>
        /// The service's one mail store, shared with the Servers object.
        /// </summary>
        public static Mailman mailman = Mailman.Get();

        /// <summary>
        /// Disk space of every domain in bytes, with its limit (the domain's maxSize is in kilobytes).
        /// </summary>
        public DiskSpaceUsage[] DiskUsageByDomain(string sessionStr)
        {
            CheckSession(sessionStr);
            List<DiskSpaceUsage> list = new List<DiskSpaceUsage>();
            foreach (Domain domain in mailman.ListDomains(""))
                list.Add(new DiskSpaceUsage(domain.name, domain.Size, (long)domain.settings.maxSize * 1024));
            return list.ToArray();
        }

        /// <summary>
        /// Mailbox size of every user of the domain in bytes, with its limit (maxMailboxSize is in megabytes).
        /// </summary>
        public DiskSpaceUsage[] DiskUsageByUser(string sessionStr, string domainName)
        {
            CheckSession(sessionStr);
            Domain domain = GetDomain(domainName);
            List<DiskSpaceUsage> list = new List<DiskSpaceUsage>();
            foreach (User user in domain.ListUsers(""))
            {
                MailboxManager mm;
                long size = mailman.GetMailboxManager(domain.name, user.UserName, out mm) ? mm.Size : 0;
                list.Add(new DiskSpaceUsage(user.UserName, size, (long)user.maxMailboxSize * 1024 * 1024));
            }
            return list.ToArray();
        }

        /// <summary>
        /// The folders of a mailbox as a tree; '/' separates the levels of a folder name.
        /// </summary>
        public Folder[] ListFolders(string sessionStr, string email, bool recursive)
        {
            CheckSession(sessionStr);
            MailboxManager mm;
            if (!mailman.GetMailboxManager(email, out mm))
                return new Folder[0];
            return new FolderBuilder().BuildFolderList(mm, '/');
        }

        /// <summary>
        /// The domain's statistics over the request's range, grouped by its step.
        /// </summary>
        public DomainStatDataResult GetStatsForDomain(string sessionStr, string domainName, DomainStatRequest statRequest)
        {
            CheckSession(sessionStr);
            DomainStatDataResult result = new DomainStatDataResult();
            List<DateTime> dates = new List<DateTime>();
            List<DomainStatData> data = new List<DomainStatData>();
            foreach (DomainStatManagerFileReadItem item in ReadDomainStats(GetDomain(domainName), statRequest))
            {
                DomainStatData d = new DomainStatData();
                d.type = (DomainStatType)(int)item.type;
                dates.Clear();
                d.values = MailServer.GroupStatResultsByStep(statRequest.startDate, item.results, statRequest.step, statRequest.timeZoneIndex, false, dates);
                data.Add(d);
            }
            result.resultDates = dates.ToArray();
            result.results = data.ToArray();
            return result;
        }

        /// <summary>
        /// The user's statistics over the request's range, grouped by its step.
        /// </summary>
        public UserStatDataResult GetStatsForUser(string sessionStr, string emailAddress, UserStatRequest statRequest)
        {
            CheckSession(sessionStr);
            string[] parts = emailAddress.Split('@');
            UserStatItem statItem = GetDomain(parts[parts.Length - 1]).GetUserStatItem(parts[0]);
            UserStatDataResult result = new UserStatDataResult();
            List<DateTime> dates = new List<DateTime>();
            List<UserStatData> data = new List<UserStatData>();
            foreach (UserStatManagerFileReadItem item in ReadUserStats(statItem, statRequest))
            {
                UserStatData d = new UserStatData();
                d.type = (UserStatType)(int)item.type;
                dates.Clear();
                d.values = MailServer.GroupStatResultsByStep(statRequest.startDate, item.results, statRequest.step, statRequest.timeZoneIndex, false, dates);
                data.Add(d);
            }
            result.resultDates = dates.ToArray();
            result.results = data.ToArray();
            return result;
        }

        /// <summary>
        /// Totals of the requested statistics over the range, one result per domain.
        /// </summary>
        public DomainStatResult[] GetStatsByDomain(string sessionStr, DomainStatRequest statRequest)
        {
            CheckSession(sessionStr);
            List<DomainStatResult> list = new List<DomainStatResult>();
            foreach (Domain domain in mailman.ListDomains(""))
            {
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
                list.Add(r);
            }
            return list.ToArray();
        }

        /// <summary>
        /// Totals of the requested statistics over the range, one result per account of the domain
        /// that has statistics.
        /// </summary>
        public UserStatResult[] GetStatsByUser(string sessionStr, string domainName, UserStatRequest statRequest)
        {
            CheckSession(sessionStr);
            List<UserStatResult> list = new List<UserStatResult>();
            foreach (UserStatItem statItem in GetDomain(domainName).GetUserStatItems())
            {
                UserStatResult r = new UserStatResult();
                r.userName = statItem.Name;
                r.accountType = (global::ZallaLio.RemoteInterface.DataClasses.StatAccountType)(int)statItem.Type;
                List<UserStatResultItem> items = new List<UserStatResultItem>();
                foreach (UserStatManagerFileReadItem item in ReadUserStats(statItem, statRequest))
                {
                    UserStatResultItem ri = new UserStatResultItem();
                    ri.type = (UserStatType)(int)item.type;
                    ri.total = Sum(item.results);
                    items.Add(ri);
                }
                r.results = items.ToArray();
                list.Add(r);
            }
            return list.ToArray();
        }

        private static DomainStatManagerFileReadItem[] ReadDomainStats(Domain domain, DomainStatRequest statRequest)
        {
            // The remoting enums share their numbers with the mail store's.
            MailStore.Stats.DomainStatType[] types = new MailStore.Stats.DomainStatType[statRequest.types.Length];
            for (int i = 0; i < types.Length; i++)
                types[i] = (MailStore.Stats.DomainStatType)(int)statRequest.types[i];
            return domain.StatManager.ReadStats(types, statRequest.startDate, statRequest.endDate);
        }

        private static UserStatManagerFileReadItem[] ReadUserStats(UserStatItem statItem, UserStatRequest statRequest)
        {
            MailStore.Stats.UserStatType[] types = new MailStore.Stats.UserStatType[statRequest.types.Length];
            for (int i = 0; i < types.Length; i++)
                types[i] = (MailStore.Stats.UserStatType)(int)statRequest.types[i];
            return statItem.StatManager.ReadStats(types, statRequest.startDate, statRequest.endDate);
        }

        private static long Sum(int[] values)
        {
            long total = 0;
            foreach (int value in values)
                total += value;
            return total;
        }

        private static Domain GetDomain(string domainName)
        {
            Domain domain;
            if (!mailman.GetDomain(domainName, out domain))
                throw new ArgumentException("Domain not found: " + domainName);
            return domain;
        }

        private static User GetUser(string email)
        {
            User user;
            if (!mailman.GetUser(email, out user))
                throw new ArgumentException("User not found: " + email);
            return user;
        }

        internal static void CheckSession(string sessionStr)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
                throw new SessionTimeOutException();
        }
    }
}
