using System;
using System.Linq;
using System.Threading;
using System.Collections.Generic;
using EvbeDex.Common;
using EvbeDex.Events;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.MailStore.MailingLists;
using EvbeDex.ZallaLio.MailStore.Stats;

namespace EvbeDex.ZallaLio.RelayServer
{
    /// <summary>
    /// Simple accessor class to help ZallaLio components with Throttle-related functions
    /// </summary>
    public class ThrottleHelper
    {
        /// <summary>
        /// Key is "Type_entity" (entity trimmed and lower-cased). Value is when the last violation
        /// event for that key was handled.
        /// </summary>
        private static Dictionary<string, DateTime> throttleEventDict = new Dictionary<string, DateTime>();
        /// <summary>
        /// These counters are changed only through Interlocked.Increment.
        /// </summary>
        private static long throttleViolations_MessagesSent = 0;
        private static long throttleViolations_SmtpOutBandwidth = 0;

        /// <summary>
        /// These count a message only while its ThrottleStatsReported flag is false.
        /// </summary>
        private static long throttledMessages_MessagesSent = 0;
        private static long throttledMessages_Bandwidth = 0;

        /// <summary>
        /// Returns the number of messages throttled for hitting domain/user limits for Messages Sent Per Hour
        /// </summary>
        public static long ThrottledMessages_MessagesSent { get { return throttledMessages_MessagesSent; } }

        /// <summary>
        /// Returns the number of messages throttled for hitting domain/user limits for Smtp Out bandwidth per hour
        /// </summary>
        public static long ThrottledMessages_Bandwidth { get { return throttledMessages_Bandwidth; } }

        /// <summary>
        /// Returns the number of messages throttled for hitting any of the limits - Per Domain, User, or Mailing List
        /// </summary>
        public static long ThrottledMessages { get { return throttledMessages_Bandwidth + throttledMessages_MessagesSent; } }


        /// <summary>
        /// Returns the number of times that domains or users have hit their Maximum Messages Sent Per Hour
        /// </summary>
        public static long ThrottleViolations_MessagesSent { get { return throttleViolations_MessagesSent; } }

        /// <summary>
        /// Returns the number of time domains/users have hit their Maximum Smtp Out Bandwidth per hour
        /// </summary>
        public static long ThrottleViolations_SmtpOutBandwidth { get { return throttleViolations_SmtpOutBandwidth; } }

        /// <summary>
        /// Returns the total number of violations for all throttles
        /// </summary>
        public static long ThrottleViolations { get { return throttleViolations_SmtpOutBandwidth + throttleViolations_MessagesSent; } }

        /// <summary>
        /// Fetched on first use rather than when the type is initialized.
        /// </summary>
        private static Mailman mailman
        {
            get
            {
                if (_mailman == null)
                {
                    _mailman = Mailman.Get();
                }
                return _mailman;
            }
        }
        private static Mailman _mailman = null;
        /// <summary>
        /// Used to track a specified type
        /// </summary>
        /// <param name="spoolMessage"></param>
        /// <param name="type"></param>
        /// <param name="value"></param>
        public static void ReportThrottleValue(SpoolMessage spoolMessage, ThrottleType type, int value)
        {
            // Throttling applies only in enterprise mode. Otherwise nothing is recorded.
            if (!mailman.IsEnterprise)
                return;
            User user = null;
            MailingListManager list = null;
            Domain domain = null;
            // Any of the three entities may be null. The value goes to each one found, so a
            // message counts toward the domain as well as toward the list or the user.
            TryGetThrottleEntities(spoolMessage, out domain, out user, out list);
            switch (type)
            {
                case ThrottleType.MessagesOut:
                    {
                        if (user != null)
                            user.throttleWatcher_MessagesOut.ReportValue(value);
                        if (list != null)
                            list.throttleWatcher_MessagesOut.ReportValue(value);
                        if (domain != null)
                            domain.throttleWatcher_MessagesOut.ReportValue(value);
                    }
                    break;
                case ThrottleType.Bandwidth:
                    {
                        if (user != null)
                            user.throttleWatcher_BandwidthOut.ReportValue(value);
                        if (list != null)
                            list.throttleWatcher_BandwidthOut.ReportValue(value);
                        if (domain != null)
                            domain.throttleWatcher_BandwidthOut.ReportValue(value);
                    }
                    break;
                // Other types, such as BouncesReceived, are not tracked here.
                default:
                    break;
            }
        }

        /// <summary>
        /// Returns whether the message should be delayed retrying based on domain/user throttling limits.  If it returns true, the dateNextRetry is also set
        /// </summary>
        /// <param name="spoolMessage"></param>
        /// <param name="dateNextRetry"></param>
        /// <returns></returns>
        public static bool CheckIsThrottled(SpoolMessage spoolMessage, out DateTime dateNextRetry)
        {
            // Stays MinValue whenever false is returned.
            dateNextRetry = DateTime.MinValue;
            if (!mailman.IsEnterprise)
                return false;
            User user = null;
            MailingListManager list = null;
            Domain domain = null;
            TryGetThrottleEntities(spoolMessage, out domain, out user, out list);
            long currentValue = 0;
            long currentBandwidth = 0;

            // Check mailing list first, then user, then domain
            if (list != null)
            {
                // Within each entity, the message-count limit is checked before bandwidth. The
                // first limit reached returns, so at most one violation is reported per call.
                if (list.List.MaxMessagesSentPerHourEnabled)
                {
                    currentValue = list.throttleWatcher_MessagesOut.Total;
                    // Uses >=, so a Total already equal to the limit holds the message. With a
                    // limit of 100, the message after 100 counted is held.
                    if (currentValue >= list.List.MaxMessagesSentPerHour)
                    {
                        dateNextRetry = GetThrottledRetryDate();
                        // Without a domain, the message is still throttled, but no stats or event
                        // are recorded.
                        if (domain != null)
                        {
                            // List stats go under the user level, with the domain name appended to
                            // the list address.
                            string userNameForStats = string.Format("{0}@{1}", list.List.ListAddress, domain.name);
                            ReportThrottleViolation(ThrottleType.MessagesOut, ThrottleLevel.User, userNameForStats);
                            if (!spoolMessage.ThrottleStatsReported)// don't want to double count these...
                                ReportMessageThrottled(ThrottleType.MessagesOut, ThrottleLevel.User, userNameForStats);
                        }
                        return true;
                    }
                }
                if (list.List.MaxSmtpOutBandwidthPerHourEnabled)
                {
                    currentBandwidth = list.throttleWatcher_BandwidthOut.Total;
                    // The limit is in megabytes and the total is compared as bytes. For example, 5
                    // becomes 5 * 1024 * 1024 = 5,242,880.
                    if (currentBandwidth >= (list.List.MaxSmtpOutBandwidthPerHour * 1024 * 1024))
                    {
                        dateNextRetry = GetThrottledRetryDate();
                        if (domain != null)
                        {
                            string userNameForStats = string.Format("{0}@{1}", list.List.ListAddress, domain.name);
                            ReportThrottleViolation(ThrottleType.Bandwidth, ThrottleLevel.User, userNameForStats);
                            if (!spoolMessage.ThrottleStatsReported)// don't want to double count these...
                                ReportMessageThrottled(ThrottleType.Bandwidth, ThrottleLevel.User, userNameForStats);
                        }
                        return true;
                    }
                }
            }
            if (user != null)
            {
                if (user.Settings.maxMessagesSentPerHourEnabled)
                {
                    currentValue = user.throttleWatcher_MessagesOut.Total;
                    if (currentValue >= user.Settings.maxMessagesSentPerHour)
                    {
                        dateNextRetry = GetThrottledRetryDate();
                        if (domain != null)
                        {
                            string userNameForStats = string.Format("{0}@{1}", user.UserName, domain.name);
                            ReportThrottleViolation(ThrottleType.MessagesOut, ThrottleLevel.User, userNameForStats);
                            if (!spoolMessage.ThrottleStatsReported)// don't want to double count these...
                                ReportMessageThrottled(ThrottleType.MessagesOut, ThrottleLevel.User, userNameForStats);
                        }
                        return true;
                    }
                }
                if (user.Settings.maxSmtpOutBandwidthPerHourEnabled)
                {
                    currentBandwidth = user.throttleWatcher_BandwidthOut.Total;
                    if (currentBandwidth >= (user.Settings.maxSmtpOutBandwidthPerHour * 1024 * 1024))
                    {
                        dateNextRetry = GetThrottledRetryDate();
                        if (domain != null)
                        {
                            string userNameForStats = string.Format("{0}@{1}", user.UserName, domain.name);
                            ReportThrottleViolation(ThrottleType.Bandwidth, ThrottleLevel.User, userNameForStats);
                            if (!spoolMessage.ThrottleStatsReported)// don't want to double count these...
                                ReportMessageThrottled(ThrottleType.Bandwidth, ThrottleLevel.User, userNameForStats);
                        }
                        return true;
                    }
                }
            }
            // last check is domain - shouldn't need this one often since its the most inclusive
            if (domain != null)
            {
                // Domain limits use the longest window of entities: reached only when neither list
                // nor user already throttled.
                if (domain.settings.maxMessagesPerHourEnabled)
                {
                    currentValue = domain.throttleWatcher_MessagesOut.Total;
                    if (currentValue >= domain.settings.maxMessagesPerHour)
                    {
                        dateNextRetry = GetThrottledRetryDate();
                        ReportThrottleViolation(ThrottleType.MessagesOut, ThrottleLevel.Domain, domain.name);
                        if (!spoolMessage.ThrottleStatsReported)// don't want to double count these...
                            ReportMessageThrottled(ThrottleType.MessagesOut, ThrottleLevel.Domain, domain.name);
                        return true;
                    }
                }
                if (domain.settings.maxSmtpOutBandwidthPerHourEnabled)
                {
                    currentBandwidth = domain.throttleWatcher_BandwidthOut.Total;
                    if (currentBandwidth >= (domain.settings.maxSmtpOutBandwidthPerHour * 1024 * 1024))
                    {
                        dateNextRetry = GetThrottledRetryDate();
                        ReportThrottleViolation(ThrottleType.Bandwidth, ThrottleLevel.Domain, domain.name);
                        if (!spoolMessage.ThrottleStatsReported)// don't want to double count these...
                            ReportMessageThrottled(ThrottleType.Bandwidth, ThrottleLevel.Domain, domain.name);
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Increments proper stat totals
        /// </summary>
        /// <param name="type"></param>
        /// <param name="level"></param>
        /// <param name="entityName"></param>
        private static void ReportMessageThrottled(ThrottleType type, ThrottleLevel level, string entityName)
        {
            // Message counters, one per type.
            switch (type)
            {
                case ThrottleType.MessagesOut:
                    Interlocked.Increment(ref throttledMessages_MessagesSent);
                    break;
                case ThrottleType.Bandwidth:
                    Interlocked.Increment(ref throttledMessages_Bandwidth);
                    break;
                default:
                    break;
            }

            // System level records no stats.
            switch (level)
            {
                case ThrottleLevel.System:
                    break;
                case ThrottleLevel.Domain:
                    mailman.AddDomainStat(entityName, GetMessagesThrottledDomainStatType(type), 1);
                    break;
                case ThrottleLevel.User:
                    // The entity is "name@domain". Stats go both to that user and to its domain.
                    string domainName = Parser.StripDomain(entityName);
                    mailman.AddDomainStat(domainName, GetMessagesThrottledDomainStatType(type), 1);
                    mailman.AddUserStat(entityName, GetMessagesThrottledUserStatType(type), 1);
                    break;
            }
        }

        /// <summary>
        /// Increments proper stat totals and sends event
        /// </summary>
        /// <param name="type"></param>
        /// <param name="level"></param>
        /// <param name="entityName"></param>
        private static void ReportThrottleViolation(ThrottleType type, ThrottleLevel level, string entityName)
        {
            // This is in place to prevent the spamming of events with throttles
            string eventKey = string.Format("{0}_{1}", type.ToString(), entityName.Trim().ToLowerInvariant());
            // A violation for the same type and entity within one hour of the last one handled is
            // ignored entirely. It does not count, record stats or fire an event.
            // Stamped here, under the lock, for every level handled, including System, which fires no event.
            lock (throttleEventDict)
            {
                DateTime lastEventSent;
                if (throttleEventDict.TryGetValue(eventKey, out lastEventSent) && DateTime.Now < lastEventSent.AddHours(1))
                    return;
                throttleEventDict[eventKey] = DateTime.Now;
            }

            switch (type)
            {
                case ThrottleType.MessagesOut:
                    Interlocked.Increment(ref throttleViolations_MessagesSent);
                    break;
                case ThrottleType.Bandwidth:
                    Interlocked.Increment(ref throttleViolations_SmtpOutBandwidth);
                    break;
                default:
                    break;
            }

            List<EventArgument> args = new List<EventArgument>();
            switch (level)
            {
                case ThrottleLevel.System:
                    break;
                case ThrottleLevel.Domain:
                    mailman.AddDomainStat(entityName, GetDomainStatType(type), 1);
                    args.Add(new EventArgumentString("domain", entityName));
                    args.Add(new EventArgumentString("throttlelimittype", GetFriendlyType(type)));
                    mailman.eventManager.FireEvent(20009, args); // firing domain throttle event
                    break;
                case ThrottleLevel.User:
                    string domainName = Parser.StripDomain(entityName);
                    mailman.AddDomainStat(domainName, GetDomainStatType(type), 1);
                    mailman.AddUserStat(entityName, GetUserStatType(type), 1);
                    args.Add(new EventArgumentString("domain", domainName));
                    args.Add(new EventArgumentString("fromaddress", entityName));
                    args.Add(new EventArgumentString("throttlelimittype", GetFriendlyType(type)));
                    mailman.eventManager.FireEvent(20008, args); // firing user throttle event
                    break;
            }
        }

        /// <summary>
        /// Returns the relevant throttleable entities from the SpoolMessage
        /// </summary>
        /// <param name="spoolMessage"></param>
        /// <param name="domain"></param>
        /// <param name="user"></param>
        /// <param name="list"></param>
        private static void TryGetThrottleEntities(SpoolMessage spoolMessage, out Domain domain, out User user, out MailingListManager list)
        {
            // Outs start null so that any entity not found reads as null to callers.
            domain = null;
            user = null;
            list = null;
            // Try list address first since these should be the most restricted...
            string listAddress = spoolMessage.HeaderFile.ListAddress;
            string authUser = spoolMessage.HeaderFile.AuthenticatedUser;
            string fromAddress = spoolMessage.HeaderFile.ReturnPath;
            // The list is looked up by the list address split into domain and name.
            if (!string.IsNullOrEmpty(listAddress))
            {
                string domain1 = Parser.StripDomain(listAddress);
                string name = Parser.StripUserName(listAddress);
                mailman.GetMailingListManager(domain1, name, out list);
            }
            // A user is sought only when no list was found, so list messages never reach user
            // limits.
            if (list == null) //  list == null if no mailing list was found for the list address
            {
                // Use the authenticated user when it is local, otherwise the return path
                if (spoolMessage.HeaderFile.AuthenticatedUser.Trim() != "bypass")
                {
                    // don't take authenticatedUser when it's not even local -> otherwise one can stake relaying resources
                    string possibleAuthenticatedUser = spoolMessage.HeaderFile.AuthenticatedUser.Trim();
                    // An empty or non-local authenticated name falls back to the return path.
                    if (string.IsNullOrEmpty(possibleAuthenticatedUser) || possibleAuthenticatedUser == "bypass" || !mailman.IsLocalAddress(possibleAuthenticatedUser))
                        possibleAuthenticatedUser = spoolMessage.HeaderFile.ReturnPath;
                    mailman.GetUser(possibleAuthenticatedUser, out user);
                }
            }
            string domainName = "";
            // The domain comes from the first of list address, authenticated user and return path
            // whose domain part resolves. This authenticated name is untrimmed and not checked for
            // being local, so the domain may come from a different address than the user.
            string[] addressList = new string[] { listAddress, authUser, fromAddress };
            foreach (string address in addressList)
            {
                if (!String.IsNullOrEmpty(address))
                {
                    domainName = Parser.StripDomain(address);
                    if (!String.IsNullOrEmpty(domainName))
                    {
                        if (mailman.GetDomain(domainName, out domain))
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Adds ten minutes, then floors to a ten-minute mark and drops seconds. At 14:37 this
        /// gives 14:47, floored to 14:40. The wait is therefore anywhere from just over zero up to
        /// ten minutes.
        /// </summary>
        private static DateTime GetThrottledRetryDate()
        {
            // retry in about 10 minutes, rounded down to a 10 minute boundary
            DateTime futureTime = DateTime.Now.AddMinutes(10);
            return new DateTime(futureTime.Year, futureTime.Month, futureTime.Day, futureTime.Hour, (futureTime.Minute / 10) * 10, 0);
        }
        /// <summary>
        /// Unknown types fall back to the bandwidth stat. The same holds for the three mappings
        /// below.
        /// </summary>
        private static DomainStatType GetMessagesThrottledDomainStatType(ThrottleType throttleType)
        {
            switch (throttleType)
            {
                case ThrottleType.MessagesOut: return DomainStatType.ThrottledMessages_MessagesSent;
                case ThrottleType.Bandwidth: return DomainStatType.ThrottledMessages_SmtpOutBandwidth;
            }
            return DomainStatType.ThrottledMessages_SmtpOutBandwidth;
        }

        private static UserStatType GetMessagesThrottledUserStatType(ThrottleType throttleType)
        {
            switch (throttleType)
            {
                case ThrottleType.MessagesOut: return UserStatType.ThrottledMessages_MessagesSent;
                case ThrottleType.Bandwidth: return UserStatType.ThrottledMessages_SmtpOutBandwidth;
            }
            return UserStatType.ThrottledMessages_SmtpOutBandwidth;
        }
        private static DomainStatType GetDomainStatType(ThrottleType throttleType)
        {
            switch (throttleType)
            {
                case ThrottleType.MessagesOut: return DomainStatType.ThrottleViolations_MessagesSent;
                case ThrottleType.Bandwidth: return DomainStatType.ThrottleViolations_SmtpOutBandwidth;
            }
            return DomainStatType.ThrottleViolations_SmtpOutBandwidth;
        }

        private static UserStatType GetUserStatType(ThrottleType throttleType)
        {
            switch (throttleType)
            {
                case ThrottleType.MessagesOut: return UserStatType.ThrottleViolations_MessagesSent;
                case ThrottleType.Bandwidth: return UserStatType.ThrottleViolations_SmtpOutBandwidth;
            }
            return UserStatType.ThrottleViolations_SmtpOutBandwidth;
        }
        /// <summary>
        /// Unknown types give an empty string.
        /// </summary>
        private static string GetFriendlyType(ThrottleType type)
        {
            switch (type)
            {
                case ThrottleType.MessagesOut: return ResourceManager.GetGlobalResourceString("@MessagesSent");
                case ThrottleType.Bandwidth: return ResourceManager.GetGlobalResourceString("@ThrottleEvent_SmtpOutBandwidth");
                case ThrottleType.BouncesReceived: return ResourceManager.GetGlobalResourceString("@ThrottleEvent_BouncesReceieved");
            }
            return "";
        }
    }
}
