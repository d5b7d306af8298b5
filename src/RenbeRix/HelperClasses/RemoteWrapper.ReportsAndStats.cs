/*
 * Forwards report, statistics, disk-usage, user-group and external mail account operations from a
 * UserData caller to remote services. Every public method wraps one remote call in an anonymous
 * delegate that takes a session string and hands it to SessionCallWithConnection, for calls on
 * RemoteMail.mail, or to SessionCall, for calls on RemoteServers. The helper runs the delegate and
 * returns its result, if any. The delegates capture the method's arguments, so no state is kept
 * between calls. The statistics methods first build a copy of the request with its start and end
 * dates converted to UTC, then send that copy instead of the caller's request.
 */
using System;
using ZallaLio.RemoteInterface.DataClasses;
using EvbeDex.Common.TimeZone;
using EvbeDex.ZallaLio.Remoting;
using TimeZoneInfo = EvbeDex.Common.TimeZone.TimeZoneInfo;
using RenbeRix.HelperClasses.Users;
using ZallaLio.Config.MailRetrieval;
using ZallaLio.Config.PopRetrieval;
using ZallaLio.Config.SmtpAccount;
using ZallaLio.Config.SMTP;

namespace RenbeRix.HelperClasses
{
    public static partial class RemoteWrapper
    {
        /// <summary>
        /// Adds an email report without naming a mailbox; the overload that also takes an email
        /// passes that address on as well.
        /// </summary>
        public static void AddEmailReport(UserData usr, EmailReport report)
        {
            // The session string comes from SessionCallWithConnection, not from the caller, so
            // every method here gets its session the same way.
            SessionCallWithConnection(usr, delegate(string sessionStr)
            {
                RemoteMail.mail.AddEmailReport(sessionStr, report);
            });
        }

        /// <summary>
        /// Updates a report without naming a mailbox; pairs with the add and remove overloads that
        /// also lack an email argument.
        /// </summary>
        public static void UpdateEmailReport(UserData usr, EmailReport report)
        {
            SessionCallWithConnection(usr, delegate(string sessionStr)
            {
                RemoteMail.mail.UpdateEmailReport(sessionStr, report);
            });
        }

        /// <summary>
        /// Removes a report by guid alone, while the three-argument overload removes by email
        /// address and report id.
        /// </summary>
        public static void RemoveEmailReport(UserData usr, string guid)
        {
            SessionCallWithConnection(usr, delegate(string sessionStr)
            {
                RemoteMail.mail.RemoveEmailReport(sessionStr, guid);
            });
        }

        /// <summary>
        /// Returns the remote array unchanged; whether an unknown address gives an empty array or
        /// null depends on the remote side.
        /// </summary>
        public static EmailReport[] GetEmailReports(UserData usr, string email)
        {
            return SessionCallWithConnection(usr, delegate(string sessionStr)
            {
                return RemoteMail.mail.GetEmailReports(sessionStr, email);
            });
        }

        /// <summary>
        /// Looks up one report by mailbox address and report id. Whatever the remote side returns
        /// for a missing id is passed straight through.
        /// </summary>
        public static EmailReport GetEmailReport(UserData usr, string email, string idReport)
        {
            return SessionCallWithConnection(usr, delegate(string sessionStr)
            {
                return RemoteMail.mail.GetEmailReport(sessionStr, email, idReport);
            });
        }

        /// <summary>
        /// Address-scoped overload: the mailbox address travels with the report to the remote
        /// AddEmailReport.
        /// </summary>
        public static void AddEmailReport(UserData usr, string email, EmailReport emailReport)
        {
            SessionCallWithConnection(usr, delegate(string sessionStr)
            {
                RemoteMail.mail.AddEmailReport(sessionStr, email, emailReport);
            });
        }

        /// <summary>
        /// Address-scoped update. The report object is sent as given, with no local checks on its
        /// contents.
        /// </summary>
        public static void UpdateEmailReport(UserData usr, string email, EmailReport emailReport)
        {
            SessionCallWithConnection(usr, delegate(string sessionStr)
            {
                RemoteMail.mail.UpdateEmailReport(sessionStr, email, emailReport);
            });
        }

        /// <summary>
        /// Address-scoped removal, identified by mailbox address plus report id rather than by guid
        /// alone.
        /// </summary>
        public static void RemoveEmailReport(UserData usr, string email, string idReport)
        {
            SessionCallWithConnection(usr, delegate(string sessionStr)
            {
                RemoteMail.mail.RemoveEmailReport(sessionStr, email, idReport);
            });
        }

        /// <summary>
        /// Custom reports scoped to one mailbox go through RemoteMail.mail. The overloads without
        /// an email further down call RemoteServers through SessionCall instead.
        /// </summary>
        public static CustomReport[] GetCustomReports(UserData usr, string email)
        {
            return SessionCallWithConnection(usr, delegate(string sessionStr)
            {
                return RemoteMail.mail.GetCustomReports(sessionStr, email);
            });
        }

        /// <summary>
        /// Fetches a single mailbox-scoped custom report by id.
        /// </summary>
        public static CustomReport GetCustomReport(UserData usr, string email, string idReport)
        {
            return SessionCallWithConnection(usr, delegate(string sessionStr)
            {
                return RemoteMail.mail.GetCustomReport(sessionStr, email, idReport);
            });
        }

        /// <summary>
        /// Mailbox-scoped add; the customReport object is captured by the delegate and sent
        /// unchanged.
        /// </summary>
        public static void AddCustomReport(UserData usr, string email, CustomReport customReport)
        {
            SessionCallWithConnection(usr, delegate(string sessionStr)
            {
                RemoteMail.mail.AddCustomReport(sessionStr, email, customReport);
            });
        }

        /// <summary>
        /// Mailbox-scoped update, forwarded as is.
        /// </summary>
        public static void UpdateCustomReport(UserData usr, string email, CustomReport customReport)
        {
            SessionCallWithConnection(usr, delegate(string sessionStr)
            {
                RemoteMail.mail.UpdateCustomReport(sessionStr, email, customReport);
            });
        }

        /// <summary>
        /// Mailbox-scoped delete by address and report id.
        /// </summary>
        public static void RemoveCustomReport(UserData usr, string email, string idReport)
        {
            SessionCallWithConnection(usr, delegate(string sessionStr)
            {
                RemoteMail.mail.RemoveCustomReport(sessionStr, email, idReport);
            });
        }

        /// <summary>
        /// Uses SessionCall and RemoteServers rather than SessionCallWithConnection and
        /// RemoteMail.mail. The signature differs from the mailbox overload only by the missing
        /// email argument, so a call with one string argument resolves to the mailbox version.
        /// </summary>
        public static CustomReport[] GetCustomReports(UserData usr)
        {
            // The delegate's return value becomes the method's return value through SessionCall.
            return SessionCall(usr, delegate(string sessionStr)
            {
                return RemoteServers.GetCustomReports(sessionStr);
            });
        }

        /// <summary>
        /// Gets one custom report by id alone through RemoteServers.
        /// </summary>
        public static CustomReport GetCustomReport(UserData usr, string idReport)
        {
            return SessionCall(usr, delegate(string sessionStr)
            {
                return RemoteServers.GetCustomReport(sessionStr, idReport);
            });
        }

        /// <summary>
        /// Adds a custom report through RemoteServers, with no mailbox address involved.
        /// </summary>
        public static void AddCustomReport(UserData usr, CustomReport customReport)
        {
            SessionCall(usr, delegate(string sessionStr)
            {
                RemoteServers.AddCustomReport(sessionStr, customReport);
            });
        }

        /// <summary>
        /// Updates a custom report through RemoteServers.
        /// </summary>
        public static void UpdateCustomReport(UserData usr, CustomReport customReport)
        {
            SessionCall(usr, delegate(string sessionStr)
            {
                RemoteServers.UpdateCustomReport(sessionStr, customReport);
            });
        }

        /// <summary>
        /// Removes a custom report by id through RemoteServers.
        /// </summary>
        public static void RemoveCustomReport(UserData usr, string idReport)
        {
            SessionCall(usr, delegate(string sessionStr)
            {
                RemoteServers.RemoveCustomReport(sessionStr, idReport);
            });
        }

        /// <summary>
        /// Builds a new request instead of changing srcRequest, so the caller's object keeps its
        /// local dates. Only Step, Types, TimeZoneIndex, StartDate and EndDate are set on the copy.
        /// Any other property of srcRequest is not carried over.
        /// </summary>
        private static DomainStatRequest GetTimeZoneFriendlyStatRequest(UserData usr, DomainStatRequest srcRequest)
        {
            // A system admin gets index -1 without reading any mail settings. Any other user gets
            // the TimeZoneIndex stored in the mail settings for their own EmailAddress, whichever
            // address the stats are for.
            int timeZoneIdx = (usr.SecurityFlags.IsSystemAdmin) ? -1 : UserCache.GetUsersMailSettings(usr, usr.EmailAddress).TimeZoneIndex;
            // The zone used for the conversion is resolved from the same index that is written
            // into the request, so the dates and TimeZoneIndex always describe the same zone.
            TimeZoneInfo tz = TimeZoneImporter.GetValidTimeZone(timeZoneIdx, true);
            // StartDate and EndDate are both converted with the same zone and flag, so the length
            // of the range is decided only by that conversion.
            return new DomainStatRequest()
               {
                   Step = srcRequest.Step,
                   Types = srcRequest.Types,
                   TimeZoneIndex = timeZoneIdx,
                   StartDate = tz.ConvertToUtc(srcRequest.StartDate, true),
                   EndDate = tz.ConvertToUtc(srcRequest.EndDate, true)
               };
        }

        /// <summary>
        /// Same logic as the DomainStatRequest overload, applied to user requests; a change to one
        /// should be mirrored in the other to keep domain and user stats aligned.
        /// </summary>
        private static UserStatRequest GetTimeZoneFriendlyStatRequest(UserData usr, UserStatRequest srcRequest)
        {
            // For example, an admin caller yields TimeZoneIndex -1 here even if their own mail
            // settings hold a different index.
            int timeZoneIdx = (usr.SecurityFlags.IsSystemAdmin) ? -1 : UserCache.GetUsersMailSettings(usr, usr.EmailAddress).TimeZoneIndex;
            TimeZoneInfo tz = TimeZoneImporter.GetValidTimeZone(timeZoneIdx, true);
            return new UserStatRequest()
               {
                   Step = srcRequest.Step,
                   Types = srcRequest.Types,
                   TimeZoneIndex = timeZoneIdx,
                   StartDate = tz.ConvertToUtc(srcRequest.StartDate, true),
                   EndDate = tz.ConvertToUtc(srcRequest.EndDate, true)
               };
        }

        /// <summary>
        /// Unlike the other two overloads, this one never reads usr. It always converts with the
        /// current time zone and sets no TimeZoneIndex.
        /// </summary>
        private static StatisticData2Request GetTimeZoneFriendlyStatRequest(UserData usr, StatisticData2Request srcRequest)
        {
            // Resolved on each call, so the result follows whatever GetCurrentTimeZone returns at
            // that moment.
            TimeZoneInfo tz = TimeZoneImporter.GetCurrentTimeZone();
            // Only Step, Types and the two converted dates are copied; no time zone index is sent.
            return new StatisticData2Request
                       {
                           Step = srcRequest.Step,
                           Types = srcRequest.Types,
                           StartDate = tz.ConvertToUtc(srcRequest.StartDate, true),
                           EndDate = tz.ConvertToUtc(srcRequest.EndDate, true)
                       };
        }

        /// <summary>
        /// The conversion runs before the session helper is entered. The delegate captures
        /// tzStatRequest, never the caller's statRequest.
        /// </summary>
        public static DomainStatDataResult GetStatsForDomain(UserData usr, string domainName, DomainStatRequest statRequest)
        {
            // This copy has UTC dates and the user's time zone index; statRequest itself is left
            // untouched.
            DomainStatRequest tzStatRequest = GetTimeZoneFriendlyStatRequest(usr, statRequest);
            // domainName is passed through as given; only the request is rewritten.
            return SessionCallWithConnection(usr, delegate(string sessionStr)
            {
                return RemoteMail.mail.GetStatsForDomain(sessionStr, domainName, tzStatRequest);
            });
        }

        /// <summary>
        /// Per-user statistics. The time zone comes from the calling user's settings, not from
        /// those of emailAddress.
        /// </summary>
        public static UserStatDataResult GetStatsForUser(UserData usr, string emailAddress, UserStatRequest statRequest)
        {
            UserStatRequest tzStatRequest = GetTimeZoneFriendlyStatRequest(usr, statRequest);
            return SessionCallWithConnection(usr, delegate(string sessionStr)
            {
                return RemoteMail.mail.GetStatsForUser(sessionStr, emailAddress, tzStatRequest);
            });
        }

        /// <summary>
        /// No domain name is passed; the array from the remote call is returned as is, built from
        /// the converted request.
        /// </summary>
        public static DomainStatResult[] GetStatsByDomain(UserData usr, DomainStatRequest statRequest)
        {
            DomainStatRequest tzStatRequest = GetTimeZoneFriendlyStatRequest(usr, statRequest);
            return SessionCallWithConnection(usr, delegate(string sessionStr)
            {
                return RemoteMail.mail.GetStatsByDomain(sessionStr, tzStatRequest);
            });
        }

        /// <summary>
        /// Same conversion as GetStatsForDomain, but calls the remote GetTotalStatsForDomain and
        /// returns a single result instead of a data result.
        /// </summary>
        public static DomainStatResult GetTotalStatsForDomain(UserData usr, string domainName, DomainStatRequest statRequest)
        {
            DomainStatRequest tzStatRequest = GetTimeZoneFriendlyStatRequest(usr, statRequest);
            return SessionCallWithConnection(usr, delegate(string sessionStr)
            {
                return RemoteMail.mail.GetTotalStatsForDomain(sessionStr, domainName, tzStatRequest);
            });
        }

        /// <summary>
        /// Totals for one user, using the caller's time zone for the date range.
        /// </summary>
        public static UserStatResult GetTotalStatsForUser(UserData usr, string emailAddress, UserStatRequest statRequest)
        {
            UserStatRequest tzStatRequest = GetTimeZoneFriendlyStatRequest(usr, statRequest);
            return SessionCallWithConnection(usr, delegate(string sessionStr)
            {
                return RemoteMail.mail.GetTotalStatsForUser(sessionStr, emailAddress, tzStatRequest);
            });
        }

        /// <summary>
        /// Per-user breakdown within domainName, using the same converted user request as the other
        /// user stats calls.
        /// </summary>
        public static UserStatResult[] GetStatsByUser(UserData usr, string domainName, UserStatRequest statRequest)
        {
            UserStatRequest tzStatRequest = GetTimeZoneFriendlyStatRequest(usr, statRequest);
            return SessionCallWithConnection(usr, delegate(string sessionStr)
            {
                return RemoteMail.mail.GetStatsByUser(sessionStr, domainName, tzStatRequest);
            });
        }

        /// <summary>
        /// Disk-usage calls take no date range, so no time zone conversion is done before them.
        /// </summary>
        public static DiskSpaceUsage[] GetDiskSpaceByDomain(UserData usr)
        {
            return SessionCallWithConnection(usr, delegate(string sessionStr)
            {
                return RemoteMail.mail.DiskUsageByDomain(sessionStr);
            });
        }

        /// <summary>
        /// Usage per user within one domain, forwarded to DiskUsageByUser.
        /// </summary>
        public static DiskSpaceUsage[] GetDiskSpaceByUser(UserData usr, string domainName)
        {
            return SessionCallWithConnection(usr, delegate(string sessionStr)
            {
                return RemoteMail.mail.DiskUsageByUser(sessionStr, domainName);
            });
        }

        /// <summary>
        /// Single-domain usage; the wrapper name says GetDiskSpace while the remote method is
        /// DiskUsageForDomain.
        /// </summary>
        public static DiskSpaceUsage GetDiskSpaceForDomain(UserData usr, string domainName)
        {
            return SessionCallWithConnection(usr, delegate(string sessionStr)
            {
                return RemoteMail.mail.DiskUsageForDomain(sessionStr, domainName);
            });
        }

        /// <summary>
        /// Single-mailbox usage by address.
        /// </summary>
        public static DiskSpaceUsage GetDiskSpaceForUser(UserData usr, string email)
        {
            return SessionCallWithConnection(usr, delegate(string sessionStr)
            {
                return RemoteMail.mail.DiskUsageForUser(sessionStr, email);
            });
        }

        /// <summary>
        /// includeUserNames is passed through unchanged; the wrapper does nothing with it.
        /// </summary>
        public static UserGroup[] GetUserGroupsByUser(UserData usr, string domainName, string userName, bool includeUserNames)
        {
            return SessionCallWithConnection(usr, delegate(string sessionStr)
            {
                return RemoteMail.mail.GetUserGroupsByUser(sessionStr, domainName, userName, includeUserNames);
            });
        }

        /// <summary>
        /// Returns the remote collection for the domain as is.
        /// </summary>
        public static UserGroupCollection GetUserGroupCollection(UserData usr, string domainName)
        {
            return SessionCallWithConnection(usr, delegate(string sessionStr)
            {
                return RemoteMail.mail.GetUserGroupCollection(sessionStr, domainName);
            });
        }

        /// <summary>
        /// Looks up a group by domain and guid.
        /// </summary>
        public static UserGroup GetUserGroup(UserData usr, string domainName, string guid)
        {
            return SessionCallWithConnection(usr, delegate(string sessionStr)
            {
                return RemoteMail.mail.GetUserGroup(sessionStr, domainName, guid);
            });
        }

        /// <summary>
        /// Removes a group by domain and guid; the parameter is named domain here but holds the
        /// same value as domainName in the getters.
        /// </summary>
        public static void RemoveUserGroup(UserData usr, string domain, string guid)
        {
            SessionCallWithConnection(usr, delegate(string sessionStr)
            {
                RemoteMail.mail.RemoveUserGroup(sessionStr, domain, guid);
            });
        }

        /// <summary>
        /// Adds the given group to the domain; the object is sent without local checks.
        /// </summary>
        public static void AddUserGroup(UserData usr, string domain, UserGroup userGroup)
        {
            SessionCallWithConnection(usr, delegate(string sessionStr)
                                               {
                                                   RemoteMail.mail.AddUserGroup(sessionStr, domain, userGroup);
                                               });
        }

        /// <summary>
        /// Updates a group in the domain; the wrapper does not check that it already exists.
        /// </summary>
        public static void UpdateUserGroup(UserData usr, string domain, UserGroup userGroup)
        {
            SessionCallWithConnection(usr, delegate(string sessionStr)
            {
                RemoteMail.mail.UpdateUserGroup(sessionStr, domain, userGroup);
            });
        }

        #region Imap account methods

        /// <summary>
        /// Lists the IMAP accounts stored for the mailbox address.
        /// </summary>
        public static ImapAccountConfig[] GetUsersImapAccounts(UserData usr, string email)
        {
            return SessionCallWithConnection(usr, delegate(string sessionStr)
            {
                return RemoteMail.mail.GetUsersImapAccounts(sessionStr, email);
            });
        }
        /// <summary>
        /// Starts retrieval for a stored IMAP account, identified by its guid, not by a full
        /// config.
        /// </summary>
        public static void RetrieveImapMessages(UserData usr, string email, string imapAccountGuid)
        {
            SessionCallWithConnection(usr, delegate(string sessionStr)
            {
                RemoteMail.mail.RetrieveImapMessages(sessionStr, email, imapAccountGuid);
            });
        }

        /// <summary>
        /// The bool result of the remote connection test is returned as the wrapper's result.
        /// </summary>
        public static bool TestImapConnection(UserData usr, string email, ImapAccountConfig imapAccount)
        {
            return SessionCallWithConnection(usr, delegate(string sessionStr)
            {
                return RemoteMail.mail.TestImapConnection(sessionStr, email, imapAccount);
            });
        }

        /// <summary>
        /// Fetches one stored IMAP account by mailbox address and guid.
        /// </summary>
        public static ImapAccountConfig GetUsersImapAccount(UserData usr, string email, string guid)
        {
            return SessionCallWithConnection(usr, delegate(string sessionStr)
            {
                return RemoteMail.mail.GetUsersImapAccount(sessionStr, email, guid);
            });
        }

        /// <summary>
        /// Adds an IMAP account config under the mailbox address.
        /// </summary>
        public static void AddUserImapAccount(UserData usr, string email, ImapAccountConfig imapAccount)
        {
            SessionCallWithConnection(usr, delegate(string sessionStr)
            {
                RemoteMail.mail.AddUserImapAccount(sessionStr, email, imapAccount);
            });
        }

        /// <summary>
        /// Updates an IMAP account config; the config object carries the values to store.
        /// </summary>
        public static void UpdateUserImapAccount(UserData usr, string email, ImapAccountConfig imapAccount)
        {
            SessionCallWithConnection(usr, delegate(string sessionStr)
            {
                RemoteMail.mail.UpdateUserImapAccount(sessionStr, email, imapAccount);
            });
        }

        /// <summary>
        /// Removes a stored IMAP account by its guid.
        /// </summary>
        public static void RemoveUsersImapAccount(UserData usr, string email, string imapAccountGuid)
        {
            SessionCallWithConnection(usr, delegate(string sessionStr)
            {
                RemoteMail.mail.RemoveUsersImapAccount(sessionStr, email, imapAccountGuid);
            });
        }

        #endregion Imap account methods

        #region Pop account methods

        /// <summary>
        /// Takes a full IMAP config instead of a stored account's guid, so a retrieval can run from
        /// a config that need not be saved first.
        /// </summary>
        public static void DoOneTimeImapRetrieval(UserData usr, string email, ImapAccountConfig imapAccount)
        {
            SessionCallWithConnection(usr, delegate(string sessionStr)
            {
                RemoteMail.mail.DoOneTimeImapRetrieval(sessionStr, email, imapAccount);
            });
        }

        /// <summary>
        /// One-time retrieval from an Exchange account config, in the same form as the IMAP
        /// version.
        /// </summary>
        public static void DoOneTimeExchangeRetrieval(UserData usr, string email, ExchangeAccountConfig exchangeAccount)
        {
            SessionCallWithConnection(usr, delegate(string sessionStr)
            {
                RemoteMail.mail.DoOneTimeExchangeRetrieval(sessionStr, email, exchangeAccount);
            });
        }

        /// <summary>
        /// One-time retrieval from a Gmail account config.
        /// </summary>
        public static void DoOneTimeGmailRetrieval(UserData usr, string email, GmailAccountConfig gmailAccount)
        {
            SessionCallWithConnection(usr, delegate(string sessionStr)
            {
                RemoteMail.mail.DoOneTimeGmailRetrieval(sessionStr, email, gmailAccount);
            });
        }

        /// <summary>
        /// One-time retrieval from a POP account config.
        /// </summary>
        public static void DoOneTimePopRetrieval(UserData usr, string email, PopAccountConfig popAccount)
        {
            SessionCallWithConnection(usr, delegate(string sessionStr)
            {
                RemoteMail.mail.DoOneTimePopRetrieval(sessionStr, email, popAccount);
            });
        }

        /// <summary>
        /// Retrieval for a stored POP account, identified by guid as in RetrieveImapMessages.
        /// </summary>
        public static void RetrievePopMessages(UserData usr, string email, string popAccountGuid)
        {
            SessionCallWithConnection(usr, delegate(string sessionStr)
            {
                RemoteMail.mail.RetrievePopMessages(sessionStr, email, popAccountGuid);
            });
        }

        /// <summary>
        /// Returns the remote bool for an Exchange web service connection test of the given config.
        /// </summary>
        public static bool TestExchangeWebServiceConnection(UserData usr, string email, ExchangeAccountConfig exchangeAccount)
        {
            return SessionCallWithConnection(usr, delegate(string sessionStr)
            {
                return RemoteMail.mail.TestExchangeWebServiceConnection(sessionStr, email, exchangeAccount);
            });
        }

        /// <summary>
        /// Returns the remote bool for a Gmail connection test of the given config.
        /// </summary>
        public static bool TestGmailWebServiceConnection(UserData usr, string email, GmailAccountConfig gmailAccount)
        {
            return SessionCallWithConnection(usr, delegate(string sessionStr)
            {
                return RemoteMail.mail.TestGmailWebServiceConnection(sessionStr, email, gmailAccount);
            });
        }

        /// <summary>
        /// Returns the remote bool for a POP connection test of the given config.
        /// </summary>
        public static bool TestPopConnection(UserData usr, string email, PopAccountConfig popAccount)
        {
            return SessionCallWithConnection(usr, delegate(string sessionStr)
            {
                return RemoteMail.mail.TestPopConnection(sessionStr, email, popAccount);
            });
        }

        /// <summary>
        /// Lists the stored POP accounts for the mailbox address.
        /// </summary>
        public static PopAccountConfig[] GetUsersPopAccounts(UserData usr, string email)
        {
            return SessionCallWithConnection(usr, delegate(string sessionStr)
            {
                return RemoteMail.mail.GetUsersPopAccounts(sessionStr, email);
            });
        }

        /// <summary>
        /// Fetches one stored POP account by mailbox address and guid.
        /// </summary>
        public static PopAccountConfig GetUsersPopAccount(UserData usr, string email, string guid)
        {
            return SessionCallWithConnection(usr, delegate(string sessionStr)
            {
                return RemoteMail.mail.GetUsersPopAccount(sessionStr, email, guid);
            });
        }

        /// <summary>
        /// Adds a POP account config under the mailbox address.
        /// </summary>
        public static void AddUserPopAccount(UserData usr, string email, PopAccountConfig popAccount)
        {
            SessionCallWithConnection(usr, delegate(string sessionStr)
            {
                RemoteMail.mail.AddUserPopAccount(sessionStr, email, popAccount);
            });
        }

        /// <summary>
        /// Updates a POP account config, sent unchanged.
        /// </summary>
        public static void UpdateUserPopAccount(UserData usr, string email, PopAccountConfig popAccount)
        {
            SessionCallWithConnection(usr, delegate(string sessionStr)
            {
                RemoteMail.mail.UpdateUserPopAccount(sessionStr, email, popAccount);
            });
        }

        /// <summary>
        /// Removes a stored POP account by guid.
        /// </summary>
        public static void RemoveUsersPopAccount(UserData usr, string email, string popAccountGuid)
        {
            SessionCallWithConnection(usr, delegate(string sessionStr)
            {
                RemoteMail.mail.RemoveUsersPopAccount(sessionStr, email, popAccountGuid);
            });
        }

        #endregion Pop account methods

        #region Smtp account methods

        /// <summary>
        /// Lists the SMTP accounts stored for the mailbox address.
        /// </summary>
        public static SmtpAccountConfig[] GetUsersSmtpAccounts(UserData usr, string email)
        {
            return SessionCallWithConnection(usr, delegate(string sessionStr)
            {
                return RemoteMail.mail.GetUsersSmtpAccounts(sessionStr, email);
            });
        }

        /// <summary>
        /// Fetches one SMTP account by mailbox address and guid.
        /// </summary>
        public static SmtpAccountConfig GetUsersSmtpAccount(UserData usr, string email, string guid)
        {
            return SessionCallWithConnection(usr, delegate(string sessionStr)
            {
                return RemoteMail.mail.GetUsersSmtpAccount(sessionStr, email, guid);
            });
        }

        /// <summary>
        /// Adds an SMTP account config under the mailbox address.
        /// </summary>
        public static void AddUserSmtpAccount(UserData usr, string email, SmtpAccountConfig smtpAccount)
        {
            SessionCallWithConnection(usr, delegate(string sessionStr)
            {
                RemoteMail.mail.AddUserSmtpAccount(sessionStr, email, smtpAccount);
            });
        }

        /// <summary>
        /// Updates an SMTP account config, forwarded unchanged.
        /// </summary>
        public static void UpdateUserSmtpAccount(UserData usr, string email, SmtpAccountConfig smtpAccount)
        {
            SessionCallWithConnection(usr, delegate(string sessionStr)
            {
                RemoteMail.mail.UpdateUserSmtpAccount(sessionStr, email, smtpAccount);
            });
        }

        #endregion Smtp account methods
    }
}
