using System;
using System.Collections;
using System.Collections.Generic;
using ZallaLio.Config.MailingLists;
using ZallaLio.Config.Smarthost;
using ZallaLio.RemoteInterface.DataClasses;

namespace EvbeDex.ZallaLio.Remoting
{
    /// <summary>
    /// The calls of the older web generation (EvbeDex.ZallaLio.Remoting.RemoteWrapper and the
    /// WebServices/ SOAP services) in the older data forms, each made of the calls above: mailing
    /// lists by their full address, statistics as StatisticData, domain forwarding as blocks of
    /// the domain-forward smart hosts.
    /// </summary>
    public partial class RemoteMail
    {
        #region Mailing lists by address

        private static string ListDomain(string listAddress)
        {
            return listAddress.Substring(listAddress.IndexOf('@') + 1);
        }

        public static MailListBaseSettings GetMailListMainSettings(string sessionStr, string listAddress)
        {
            MailingList list = GetMailListMainSettings(sessionStr, ListDomain(listAddress), listAddress);
            if (list == null)
                return null;
            MailListBaseSettings settings = new MailListBaseSettings();
            settings.moderator = list.ModeratorAddress;
            settings.description = list.Description;
            settings.postingPermissions = list.PostingPermissions == MailingListPostingPermissions.Anyone ? MailListPostOptions.Anyone
                : list.PostingPermissions == MailingListPostingPermissions.Moderator ? MailListPostOptions.ModeratorOnly : MailListPostOptions.SubscribersOnly;
            settings.maxMessageSize = list.MaxMessageSize;
            settings.maxMessagesSentPerHourEnabled = list.MaxMessagesSentPerHourEnabled;
            settings.maxMessagesSentPerHour = list.MaxMessagesSentPerHour;
            settings.maxSmtpOutBandwidthPerHourEnabled = list.MaxSmtpOutBandwidthPerHourEnabled;
            settings.maxSmtpOutBandwidthPerHour = list.MaxSmtpOutBandwidthPerHour;
            settings.allowUnsubscribeViaSubject = list.AllowUnsubscribeViaSubject;
            settings.disableListCommand = list.DisableListCommand;
            settings.disableSubscriptions = list.DisableSubscriptions;
            settings.enableDigest = list.EnableDigest;
            settings.enablePosterList = list.EnablePosterList;
            settings.prependSubject = list.PrependSubject;
            settings.replyToList = list.ReplyToList;
            settings.requirePassword = list.RequirePassword;
            settings.useHeader = list.UseHeader;
            settings.useTrailer = list.UseTrailer;
            settings.disabled = list.Disabled;
            settings.password = list.Password;
            settings.subject = list.Subject;
            settings.sendSubscribeEmail = list.SendSubscribeEmail;
            settings.sendUnsubscribeEmail = list.SendUnsubscribeEmail;
            return settings;
        }

        /// <summary>
        /// Copies the settings onto the stored list; the list's other fields stay.
        /// </summary>
        public static void SetMailListMainSettings(string sessionStr, string listAddress, MailListBaseSettings settings)
        {
            string domainName = ListDomain(listAddress);
            MailingList list = GetMailListMainSettings(sessionStr, domainName, listAddress);
            list.ModeratorAddress = settings.moderator;
            list.Description = settings.description;
            list.PostingPermissions = settings.postingPermissions == MailListPostOptions.Anyone ? MailingListPostingPermissions.Anyone
                : settings.postingPermissions == MailListPostOptions.ModeratorOnly ? MailingListPostingPermissions.Moderator : MailingListPostingPermissions.Subscribers;
            list.MaxMessageSize = settings.maxMessageSize;
            list.MaxMessagesSentPerHourEnabled = settings.maxMessagesSentPerHourEnabled;
            list.MaxMessagesSentPerHour = settings.maxMessagesSentPerHour;
            list.MaxSmtpOutBandwidthPerHourEnabled = settings.maxSmtpOutBandwidthPerHourEnabled;
            list.MaxSmtpOutBandwidthPerHour = settings.maxSmtpOutBandwidthPerHour;
            list.AllowUnsubscribeViaSubject = settings.allowUnsubscribeViaSubject;
            list.DisableListCommand = settings.disableListCommand;
            list.DisableSubscriptions = settings.disableSubscriptions;
            list.EnableDigest = settings.enableDigest;
            list.EnablePosterList = settings.enablePosterList;
            list.PrependSubject = settings.prependSubject;
            list.ReplyToList = settings.replyToList;
            list.RequirePassword = settings.requirePassword;
            list.UseHeader = settings.useHeader;
            list.UseTrailer = settings.useTrailer;
            list.Disabled = settings.disabled;
            list.Password = settings.password;
            list.Subject = settings.subject;
            list.SendSubscribeEmail = settings.sendSubscribeEmail;
            list.SendUnsubscribeEmail = settings.sendUnsubscribeEmail;
            SetMailListMainSettings(sessionStr, domainName, listAddress, list);
        }

        public static MailListDigestSettings GetMailListDigestSettings(string sessionStr, string listAddress)
        {
            MailingList list = GetMailListMainSettings(sessionStr, ListDomain(listAddress), listAddress);
            if (list == null)
                return null;
            MailListDigestSettings settings = new MailListDigestSettings();
            settings.useHeader = list.DigestUseHeader;
            settings.useSeparator = list.DigestUseSeparator;
            settings.useTrailer = list.DigestUseTrailer;
            settings.sendType = (MailListDigestSendType)(int)list.DigestSendType;
            settings.sendTriggerSize = list.DigestSendTriggerSize;
            settings.stripNonTextAttachments = list.DigestStripNonTextAttachments;
            settings.lastSendDate = list.DigestLastSendDate;
            settings.nextSendDate = list.DigestNextSendDate;
            settings.sendTriggerType = (MailListDigestSendTriggerType)(int)list.DigestSendTriggerType;
            settings.subject = list.DigestSubject;
            settings.mailbox = list.DigestMailbox;
            return settings;
        }

        public static void SetMailListDigestSettings(string sessionStr, string listAddress, MailListDigestSettings settings)
        {
            string domainName = ListDomain(listAddress);
            MailingList list = GetMailListMainSettings(sessionStr, domainName, listAddress);
            list.DigestUseHeader = settings.useHeader;
            list.DigestUseSeparator = settings.useSeparator;
            list.DigestUseTrailer = settings.useTrailer;
            list.DigestSendType = (MailingListDigestSendType)(int)settings.sendType;
            list.DigestSendTriggerSize = settings.sendTriggerSize;
            list.DigestStripNonTextAttachments = settings.stripNonTextAttachments;
            list.DigestLastSendDate = settings.lastSendDate;
            list.DigestNextSendDate = settings.nextSendDate;
            list.DigestSendTriggerType = (MailingListDigestSendTriggerType)(int)settings.sendTriggerType;
            list.DigestSubject = settings.subject;
            list.DigestMailbox = settings.mailbox;
            SetMailListMainSettings(sessionStr, domainName, listAddress, list);
        }

        /// <summary>
        /// Adds the list listName@domainName with its moderator and description.
        /// </summary>
        public static void AddMailList(string sessionStr, string domainName, string listName, string moderatorEmail, string description)
        {
            MailingList list = new MailingList();
            list.ListAddress = listName;
            list.ModeratorAddress = moderatorEmail;
            list.Description = description;
            AddMailList(sessionStr, domainName, list);
        }

        public static void DeleteMailList(string sessionStr, string listAddress)
        {
            DeleteMailListByName(sessionStr, ListDomain(listAddress), listAddress);
        }

        private static SystemMessageType ToSystemMessageType(MailListFileType fileType)
        {
            switch (fileType)
            {
                case MailListFileType.Header: return SystemMessageType.Header;
                case MailListFileType.Footer: return SystemMessageType.Footer;
                case MailListFileType.DigestHeader: return SystemMessageType.DigestHeader;
                case MailListFileType.DigestFooter: return SystemMessageType.DigestFooter;
                case MailListFileType.DigestSeparator: return SystemMessageType.DigestSeparator;
                case MailListFileType.SubscribeResponse: return SystemMessageType.SubscribeMessage;
                default: return SystemMessageType.HelpResponse;
            }
        }

        /// <summary>
        /// The text of the list's message of the type, "" when it has none.
        /// </summary>
        public static string GetMailListFile(string sessionStr, string listAddress, MailListFileType fileType)
        {
            string domainName = ListDomain(listAddress);
            MailingList list = GetMailListByName(sessionStr, domainName, listAddress);
            SystemMessage message = GetMailListFile(sessionStr, domainName, list.ID, ToSystemMessageType(fileType));
            return message == null ? "" : message.Value;
        }

        public static void SetMailListFile(string sessionStr, string listAddress, MailListFileType fileType, string text)
        {
            string domainName = ListDomain(listAddress);
            MailingList list = GetMailListByName(sessionStr, domainName, listAddress);
            SystemMessageType type = ToSystemMessageType(fileType);
            SystemMessage message = GetMailListFile(sessionStr, domainName, list.ID, type);
            if (message == null)
            {
                message = new SystemMessage();
                message.Name = type.ToString();
            }
            message.Value = text;
            SetMailListFile(sessionStr, domainName, list.ID, message);
        }

        private static string[] SubscriberAddresses(List<ListSubscriber> subscribers)
        {
            return subscribers.ConvertAll(s => s.EmailAddress).ToArray();
        }

        public static string[] GetMailListSubscribers(string sessionStr, string listAddress)
        {
            return SubscriberAddresses(GetMailListSubscribers(sessionStr, ListDomain(listAddress), listAddress));
        }

        public static string[] GetMailListDigestSubscribers(string sessionStr, string listAddress)
        {
            return SubscriberAddresses(GetMailListDigestSubscribers(sessionStr, ListDomain(listAddress), listAddress));
        }

        public static void SetMailListSubscribers(string sessionStr, string listAddress, string[] subscribers)
        {
            SetMailListSubscribers(sessionStr, listAddress, subscribers, ListSubscriberType.Subscriber);
        }

        public static void AddMailListSubscribers(string sessionStr, string listAddress, string[] subscribers)
        {
            AddMailListSubscribers(sessionStr, listAddress, subscribers, ListSubscriberType.Subscriber);
        }

        /// <summary>
        /// The addresses allowed to post (the list's poster whitelist).
        /// </summary>
        public static string[] GetMailListPosterList(string sessionStr, string listAddress)
        {
            return GetMailListWhiteListedUsersByListName(sessionStr, ListDomain(listAddress), listAddress).ConvertAll(e => e.EmailAddress).ToArray();
        }

        public static void SetMailListPosterList(string sessionStr, string listAddress, string[] posters)
        {
            SetMailListWhiteListPosters(sessionStr, listAddress, posters);
        }

        /// <summary>
        /// The addresses refused as posters (the list's poster blacklist).
        /// </summary>
        public static string[] GetMailListKillList(string sessionStr, string listAddress)
        {
            return GetMailListBlackListedUsersByListName(sessionStr, ListDomain(listAddress), listAddress).ConvertAll(e => e.EmailAddress).ToArray();
        }

        public static void SetMailListKillList(string sessionStr, string listAddress, string[] posters)
        {
            SetMailListKillListPosters(sessionStr, listAddress, posters);
        }

        #endregion

        #region Statistics as StatisticData

        private static readonly UserStatType[] statSearchUserTypes = new UserStatType[]
            { UserStatType.MessageDataReceived, UserStatType.MessageDataSent, UserStatType.MessagesIn, UserStatType.MessagesOut };

        private static readonly DomainStatType[] statSearchDomainTypes = new DomainStatType[]
            { DomainStatType.MessageDataReceived, DomainStatType.MessageDataSent, DomainStatType.MessagesIn, DomainStatType.MessagesOut };

        /// <summary>
        /// Bytes received and sent, messages received and sent (totals in that order of the
        /// stat types above) and the disk space.
        /// </summary>
        private static StatisticData ToStatisticData(long[] totals, long size)
        {
            return new StatisticData(totals[0], totals[1], totals[2], totals[3], size);
        }

        private static long[] UserTotals(UserStatResultItem[] items)
        {
            long[] totals = new long[statSearchUserTypes.Length];
            foreach (UserStatResultItem item in items)
            {
                int i = Array.IndexOf(statSearchUserTypes, item.type);
                if (i >= 0)
                    totals[i] += item.total;
            }
            return totals;
        }

        private static long[] DomainTotals(DomainStatResultItem[] items)
        {
            long[] totals = new long[statSearchDomainTypes.Length];
            foreach (DomainStatResultItem item in items)
            {
                int i = Array.IndexOf(statSearchDomainTypes, item.type);
                if (i >= 0)
                    totals[i] += item.total;
            }
            return totals;
        }

        private static UserStatRequest UserStatSearchRequest(DateTime dateStart, DateTime dateEnd)
        {
            UserStatRequest request = new UserStatRequest();
            request.startDate = dateStart;
            request.endDate = dateEnd;
            request.types = statSearchUserTypes;
            return request;
        }

        private static DomainStatRequest DomainStatSearchRequest(DateTime dateStart, DateTime dateEnd)
        {
            DomainStatRequest request = new DomainStatRequest();
            request.startDate = dateStart;
            request.endDate = dateEnd;
            request.types = statSearchDomainTypes;
            return request;
        }

        /// <summary>
        /// The user's traffic over the range, with the mailbox's size.
        /// </summary>
        public static StatisticData StatSearch(string sessionStr, string email, DateTime dateStart, DateTime dateEnd)
        {
            UserStatResult result = GetTotalStatsForUser(sessionStr, email, UserStatSearchRequest(dateStart, dateEnd));
            return ToStatisticData(UserTotals(result.results), DiskUsageForUser(sessionStr, email).diskSpace);
        }

        /// <summary>
        /// The domain's traffic over the range, with the domain's size.
        /// </summary>
        public static StatisticData DomainStatSearch(string sessionStr, string domainName, DateTime dateStart, DateTime dateEnd)
        {
            DomainStatResult result = GetTotalStatsForDomain(sessionStr, domainName, DomainStatSearchRequest(dateStart, dateEnd));
            return ToStatisticData(DomainTotals(result.results), DiskUsageForDomain(sessionStr, domainName).diskSpace);
        }

        /// <summary>
        /// One DomainStatistics for each domain: its traffic over the range and its size.
        /// </summary>
        public static ArrayList SystemStatSearchByDomain(string sessionStr, DateTime dateStart, DateTime dateEnd)
        {
            Dictionary<string, long> sizes = new Dictionary<string, long>(StringComparer.OrdinalIgnoreCase);
            foreach (DiskSpaceUsage usage in DiskUsageByDomain(sessionStr))
                sizes[usage.name] = usage.diskSpace;
            ArrayList list = new ArrayList();
            foreach (DomainStatResult result in GetStatsByDomain(sessionStr, DomainStatSearchRequest(dateStart, dateEnd)))
            {
                long size;
                sizes.TryGetValue(result.domainName, out size);
                list.Add(new DomainStatistics(result.domainName, ToStatisticData(DomainTotals(result.results), size)));
            }
            return list;
        }

        /// <summary>
        /// One UserStatistics for each account of the domain whose statistics type is among
        /// the given ones: its address, traffic over the range and (users) mailbox size.
        /// </summary>
        private static ArrayList DomainStatSearchByType(string sessionStr, string domainName, DateTime dateStart, DateTime dateEnd, params StatAccountType[] accountTypes)
        {
            Dictionary<string, long> sizes = new Dictionary<string, long>(StringComparer.OrdinalIgnoreCase);
            foreach (DiskSpaceUsage usage in DiskUsageByUser(sessionStr, domainName))
                sizes[usage.name] = usage.diskSpace;
            ArrayList list = new ArrayList();
            foreach (UserStatResult result in GetStatsByUser(sessionStr, domainName, UserStatSearchRequest(dateStart, dateEnd)))
            {
                if (Array.IndexOf(accountTypes, result.accountType) < 0)
                    continue;
                long size = 0;
                if (result.accountType == StatAccountType.User)
                    sizes.TryGetValue(result.userName, out size);
                list.Add(new UserStatistics(result.userName + "@" + domainName, ToStatisticData(UserTotals(result.results), size)));
            }
            return list;
        }

        public static ArrayList DomainStatSearchByUser(string sessionStr, string domainName, DateTime dateStart, DateTime dateEnd)
        {
            return DomainStatSearchByType(sessionStr, domainName, dateStart, dateEnd, StatAccountType.User);
        }

        public static ArrayList DomainStatSearchByAlias(string sessionStr, string domainName, DateTime dateStart, DateTime dateEnd)
        {
            return DomainStatSearchByType(sessionStr, domainName, dateStart, dateEnd, StatAccountType.Alias);
        }

        /// <summary>
        /// The accounts that are neither users nor aliases (mailing lists and unknown ones).
        /// </summary>
        public static ArrayList DomainStatSearchByOther(string sessionStr, string domainName, DateTime dateStart, DateTime dateEnd)
        {
            return DomainStatSearchByType(sessionStr, domainName, dateStart, dateEnd, StatAccountType.List, StatAccountType.Unknown);
        }

        #endregion

        #region Domain forwarding as blocks

        /// <summary>
        /// The domain-forward smart hosts; a block's id is its index among them.
        /// </summary>
        private static List<SmartHost> DomainForwards(List<SmartHost> hosts)
        {
            return hosts.FindAll(h => h.Type == SmartHostType.DomainForward);
        }

        /// <summary>
        /// Every domain forward as a block (target address and domains); without includeDomains
        /// the blocks carry no domains.
        /// </summary>
        public static DomainForwardingData GetDomainForwarding(string sessionStr, bool includeDomains)
        {
            List<SmartHost> forwards = DomainForwards(GetSmarthostServers(sessionStr));
            DomainForwardingData data = new DomainForwardingData();
            data.blocks = new DomainForwardingBlockData[forwards.Count];
            for (int i = 0; i < forwards.Count; i++)
                data.blocks[i] = new DomainForwardingBlockData(i, forwards[i].Address, includeDomains ? forwards[i].DomainsToForward : new string[0]);
            return data;
        }

        /// <summary>
        /// Replaces the domain forwards with the given blocks; the other smart hosts stay.
        /// </summary>
        public static void SetDomainForwarding(string sessionStr, DomainForwardingData domainForwarding)
        {
            List<SmartHost> hosts = GetSmarthostServers(sessionStr);
            List<SmartHost> forwards = DomainForwards(hosts);
            hosts.RemoveAll(h => h.Type == SmartHostType.DomainForward);
            foreach (DomainForwardingBlockData block in domainForwarding.blocks)
            {
                SmartHost host = block.blockID >= 0 && block.blockID < forwards.Count ? forwards[block.blockID] : new SmartHost();
                host.Type = SmartHostType.DomainForward;
                host.Address = block.targetAddress;
                host.DomainsToForward = block.domains ?? new string[0];
                hosts.Add(host);
            }
            SetSmarthostServers(sessionStr, hosts);
        }

        /// <summary>
        /// The block of the id, or null when there is none.
        /// </summary>
        public static DomainForwardingBlockData GetDomainForwardingBlock(string sessionStr, int blockID)
        {
            List<SmartHost> forwards = DomainForwards(GetSmarthostServers(sessionStr));
            if (blockID < 0 || blockID >= forwards.Count)
                return null;
            return new DomainForwardingBlockData(blockID, forwards[blockID].Address, forwards[blockID].DomainsToForward);
        }

        public static void SetDomainForwardingBlock(string sessionStr, int blockID, string targetAddress, string[] domains)
        {
            List<SmartHost> hosts = GetSmarthostServers(sessionStr);
            List<SmartHost> forwards = DomainForwards(hosts);
            if (blockID < 0 || blockID >= forwards.Count)
                throw new ArgumentException("No domain forwarding block " + blockID);
            forwards[blockID].Address = targetAddress;
            forwards[blockID].DomainsToForward = domains;
            SetSmarthostServers(sessionStr, hosts);
        }

        public static void DeleteDomainForwardingBlock(string sessionStr, int blockID)
        {
            List<SmartHost> hosts = GetSmarthostServers(sessionStr);
            List<SmartHost> forwards = DomainForwards(hosts);
            if (blockID < 0 || blockID >= forwards.Count)
                return;
            hosts.Remove(forwards[blockID]);
            SetSmarthostServers(sessionStr, hosts);
        }

        public static void AddDomainForwardingBlock(string sessionStr, string targetAddress, string[] domains)
        {
            List<SmartHost> hosts = GetSmarthostServers(sessionStr);
            SmartHost host = new SmartHost();
            host.Type = SmartHostType.DomainForward;
            host.Address = targetAddress;
            host.DomainsToForward = domains;
            hosts.Add(host);
            SetSmarthostServers(sessionStr, hosts);
        }

        #endregion

        #region Calendar lookup

        public static global::ZallaLio.Config.Calendaring.CalendarLookup GetCalendarLookup()
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.GetCalendarLookup();
        }

        public static void UpdateCalendarLookup(global::ZallaLio.Config.Calendaring.CalendarLookup lookup)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.UpdateCalendarLookup(lookup);
        }

        #endregion
    }
}
