/*
 * Fills the caller's e.DataTbl with one row per user for dashboard summary reports. GetDiskUsage
 * clears the table, fetches disk usage for the impersonated domain, and joins each user to that
 * domain's last login time by the name before '@'. Each other public method only chooses an array
 * of UserStatType values and passes it to GetDataTableByUser. That method calls
 * GetStatisticsByUser, which fetches per-user totals for e.DTStart to e.DTStop and may write a
 * domain back into e.ImpDomainName, then appends rows, placing totals into columns by position. So
 * each array's order must match the value-column order of the table the caller supplies.
 */
using System;
using System.Linq;

namespace RenbeRix.Reports.DataQueries
{
    /// <summary>
    /// Class to query data for the Dashboard Summary
    /// </summary>
    public class QueryDASummary
    {
        /// <summary>
        /// Gets the users with current disk usage, last login time, and max disk usage.
        /// </summary>
        /// <returns>System.Data.DataTable.</returns>
        public static System.Data.DataTable GetDiskUsage(ReportConsoleEventArgs e)
        {
            // The caller's table is reused, so old rows are removed first; its User, LastLogin,
            // TotalDisk and MaxDisk columns must already exist.
            e.DataTbl.Rows.Clear();
            // Disk usage comes from the impersonated domain, and the login times below are
            // filtered to the same domain (the current user's own domain when none is given).
            var diskUsages = RenbeRix.HelperClasses.RemoteWrapper.GetDiskSpaceByUser(Global.CurrentUser, e.ImpDomainName);
            var loginDomain = string.IsNullOrWhiteSpace(e.ImpDomainName) ? Global.CurrentUser.Domain : e.ImpDomainName;
            System.Data.DataRow dr;
            // DateTime.MaxValue is passed as the cutoff. Only entries ending in '@' plus
            // loginDomain are kept, keyed by the part before '@': an entry for ann in domain d
            // gets key "ann". ToDictionary throws if two kept entries share that part.
            var lastLogins = RenbeRix.HelperClasses.RemoteWrapper.GetLastLoginTimes(Global.CurrentUser, System.DateTime.MaxValue)
                .Where(p => p.User.EndsWithInvariant("@" + loginDomain))
                .ToDictionary(k => k.User.Split('@')[0], v => v.Time);
            // Rows come only from the disk usage list, so a user with a login time but no disk
            // usage entry gets no row.
            foreach (var diskusage in diskUsages)
            {
                dr = e.DataTbl.NewRow();
                dr["User"] = diskusage.Name;

                // The disk usage name is looked up as-is against the dictionary keys; a user with
                // no matching login gets the NA text.
                if (lastLogins.ContainsKey(diskusage.Name))
                {
                    // Only the date is shown, in the UI culture's short date pattern; the time of
                    // day is dropped.
                    var dateFormat = System.Threading.Thread.CurrentThread.CurrentUICulture.DateTimeFormat.ShortDatePattern;
                    dr["LastLogin"] = lastLogins[diskusage.Name].ToString(dateFormat);
                }
                else
                {
                    dr["LastLogin"] = RenbeRix.HelperClasses.GlobalStrings.NA;
                }

                // DiskSpace is divided by 1024 * 1024, so 5242880 becomes 5.
                var val = (double)diskusage.DiskSpace / 1048576d;
                dr["TotalDisk"] = val;
                // MaxDiskSpace is divided only by 1024, so 5120 becomes 5; the two columns use
                // different divisors on their raw values.
                var mVal = ((double)diskusage.MaxDiskSpace) / 1024;
                dr["MaxDisk"] = mVal;
                e.DataTbl.Rows.Add(dr);
            }

            // The same table instance passed in through e is returned.
            return e.DataTbl;
        }

        /// <summary>
        /// Gets the message data.
        /// </summary>
        public static System.Data.DataTable GetMessageData(ReportConsoleEventArgs e)
        {
            // The order here sets the column each total lands in: the first type fills the first
            // value column after User (or after AcctType).
            var selections = new[] { ZallaLio.RemoteInterface.DataClasses.UserStatType.MessagesDelivered, ZallaLio.RemoteInterface.DataClasses.UserStatType.MessagesReceived, };
            return GetDataTableByUser(e, selections);
        }

        /// <summary>
        /// Gets the SMTP in usage.
        /// </summary>
        /// <returns>System.Data.DataTable.</returns>
        public static System.Data.DataTable GetSMTPInUsage(ReportConsoleEventArgs e)
        {
            var selections = new[] { ZallaLio.RemoteInterface.DataClasses.UserStatType.SMTPInBytes, ZallaLio.RemoteInterface.DataClasses.UserStatType.SMTPInSessions };
            return GetDataTableByUser(e, selections);
        }

        /// <summary>
        /// Gets the SMTP out usage.
        /// </summary>
        public static System.Data.DataTable GetSMTPOutUsage(ReportConsoleEventArgs e)
        {
            var selections = new[] { ZallaLio.RemoteInterface.DataClasses.UserStatType.SMTPOutBytes, ZallaLio.RemoteInterface.DataClasses.UserStatType.SMTPOutSessions };
            return GetDataTableByUser(e, selections);
        }

        /// <summary>
        /// Gets the SMTP out delivery errors.
        /// </summary>
        /// <returns>System.Data.DataTable.</returns>
        public static System.Data.DataTable GetSMTPOutErrors(ReportConsoleEventArgs e)
        {
            var selections = new[] { ZallaLio.RemoteInterface.DataClasses.UserStatType.SMTPOutDeliveryErrors, ZallaLio.RemoteInterface.DataClasses.UserStatType.SMTPOutDeliveryErrorRate };
            return GetDataTableByUser(e, selections);
        }

        /// <summary>
        /// Gets the POP usage.
        /// </summary>
        /// <returns>System.Data.DataTable.</returns>
        public static System.Data.DataTable GetPOPUsage(ReportConsoleEventArgs e)
        {
            var selections = new[] { ZallaLio.RemoteInterface.DataClasses.UserStatType.POPBytesSent, ZallaLio.RemoteInterface.DataClasses.UserStatType.POPSessions };
            return GetDataTableByUser(e, selections);
        }

        /// <summary>
        /// Gets the IMAP usage.
        /// </summary>
        public static System.Data.DataTable GetIMAPUsage(ReportConsoleEventArgs e)
        {
            var selections = new[] { ZallaLio.RemoteInterface.DataClasses.UserStatType.IMAPBytesSent, ZallaLio.RemoteInterface.DataClasses.UserStatType.IMAPSessions };
            return GetDataTableByUser(e, selections);
        }

        /// <summary>
        /// Gets the trusted senders.
        /// </summary>
        public static System.Data.DataTable GetTrustedSenders(ReportConsoleEventArgs e)
        {
            var selections = new[] { ZallaLio.RemoteInterface.DataClasses.UserStatType.SpamMessagesWhitelist };
            return GetDataTableByUser(e, selections);
        }

        /// <summary>
        /// Gets the out spam.
        /// </summary>
        public static System.Data.DataTable GetOutSpam(ReportConsoleEventArgs e)
        {
            var selections = new[] { ZallaLio.RemoteInterface.DataClasses.UserStatType.OutboundMessagesSpam };
            return GetDataTableByUser(e, selections);
        }

        /// <summary>
        /// Gets the viruses count.
        /// </summary>
        public static System.Data.DataTable GetVirusesCount(ReportConsoleEventArgs e)
        {
            var selections = new[] { ZallaLio.RemoteInterface.DataClasses.UserStatType.VirusesDiscovered };
            return GetDataTableByUser(e, selections);
        }

        /// <summary>
        /// Gets the message traffic.
        /// </summary>
        /// <param name="e">The <see cref="EvbeDex.ReportEngine.ReportConsoleEventArgs"/> instance containing the event data.</param>
        /// <returns></returns>
        public static System.Data.DataTable GetMessageTraffic(ReportConsoleEventArgs e)
        {
            // Four types are requested, so the supplied table needs exactly four value columns, or
            // totals are not written (see GetDataTableByUser).
            ZallaLio.RemoteInterface.DataClasses.UserStatType[] types = new ZallaLio.RemoteInterface.DataClasses.UserStatType[] { ZallaLio.RemoteInterface.DataClasses.UserStatType.SuspectedSpamsVirusesInSent, ZallaLio.RemoteInterface.DataClasses.UserStatType.QuarantinedIfSenderIsFriendSent,
                                                        ZallaLio.RemoteInterface.DataClasses.UserStatType.InboundCanceled, ZallaLio.RemoteInterface.DataClasses.UserStatType.SuspectedSpamsVirusesOutSent };
            return GetDataTableByUser(e, types);
        }
        /// <summary>
        /// Gets the throttled msg con.
        /// </summary>
        /// <param name="e">The <see cref="EvbeDex.ReportEngine.ReportConsoleEventArgs"/> instance containing the event data.</param>
        /// <returns></returns>
        public static System.Data.DataTable GetThrottledMsgCon(ReportConsoleEventArgs e)
        {
            ZallaLio.RemoteInterface.DataClasses.UserStatType[] types = new ZallaLio.RemoteInterface.DataClasses.UserStatType[] { ZallaLio.RemoteInterface.DataClasses.UserStatType.MessageTransferDelayed, ZallaLio.RemoteInterface.DataClasses.UserStatType.MessageRecipientLimited, ZallaLio.RemoteInterface.DataClasses.UserStatType.MessageTransferRejected };
            return GetDataTableByUser(e, types);
        }
        /// <summary>
        /// Gets the throttle violations.
        /// </summary>
        /// <param name="e">The <see cref="EvbeDex.ReportEngine.ReportConsoleEventArgs"/> instance containing the event data.</param>
        /// <returns></returns>
        public static System.Data.DataTable GetThrottleViolations(ReportConsoleEventArgs e)
        {
            ZallaLio.RemoteInterface.DataClasses.UserStatType[] types = new ZallaLio.RemoteInterface.DataClasses.UserStatType[] { ZallaLio.RemoteInterface.DataClasses.UserStatType.SmtpMessagesInSizeExceeded, ZallaLio.RemoteInterface.DataClasses.UserStatType.SmtpMessagesOutRecipientMaximumProhibitedByUser, ZallaLio.RemoteInterface.DataClasses.UserStatType.SmtpMessagesOutRecipientMaximumProhibitedByPolicy };
            return GetDataTableByUser(e, types);
        }
        /// <summary>
        /// Gets the SMTP in errors.
        /// </summary>
        /// <param name="e">The <see cref="EvbeDex.ReportEngine.ReportConsoleEventArgs"/> instance containing the event data.</param>
        /// <returns></returns>
        public static System.Data.DataTable GetSMTPInErrors(ReportConsoleEventArgs e)
        {
            // SmtpMessagesInSizeExceeded is also requested by GetThrottleViolations; each report
            // fetches its own totals with a separate remote call.
            ZallaLio.RemoteInterface.DataClasses.UserStatType[] types = new ZallaLio.RemoteInterface.DataClasses.UserStatType[] { ZallaLio.RemoteInterface.DataClasses.UserStatType.SmtpMessagesInSenderNotAcallowed, ZallaLio.RemoteInterface.DataClasses.UserStatType.SmtpMessagesInRecipientNotVerified, ZallaLio.RemoteInterface.DataClasses.UserStatType.SmtpMessagesInSizeExceeded };
            return GetDataTableByUser(e, types);
        }
        /// <summary>
        /// Gets the POP errors.
        /// </summary>
        /// <param name="e">The <see cref="EvbeDex.ReportEngine.ReportConsoleEventArgs"/> instance containing the event data.</param>
        /// <returns></returns>
        public static System.Data.DataTable GetPOPErrors(ReportConsoleEventArgs e)
        {
            ZallaLio.RemoteInterface.DataClasses.UserStatType[] types = new ZallaLio.RemoteInterface.DataClasses.UserStatType[] { ZallaLio.RemoteInterface.DataClasses.UserStatType.PopConnectionsInvalidLoginCount, ZallaLio.RemoteInterface.DataClasses.UserStatType.PopConnectionsUserLocked, ZallaLio.RemoteInterface.DataClasses.UserStatType.PopConnectionsInvalidIp };
            return GetDataTableByUser(e, types);
        }
        /// <summary>
        /// Gets the IMAP errors.
        /// </summary>
        /// <param name="e">The <see cref="EvbeDex.ReportEngine.ReportConsoleEventArgs"/> instance containing the event data.</param>
        /// <returns></returns>
        public static System.Data.DataTable GetIMAPErrors(ReportConsoleEventArgs e)
        {
            ZallaLio.RemoteInterface.DataClasses.UserStatType[] types = new ZallaLio.RemoteInterface.DataClasses.UserStatType[] { ZallaLio.RemoteInterface.DataClasses.UserStatType.ImapConnectionsInvalidLoginCount, ZallaLio.RemoteInterface.DataClasses.UserStatType.ImapConnectionsUserLocked, ZallaLio.RemoteInterface.DataClasses.UserStatType.ImapConnectionsInvalidIp };
            return GetDataTableByUser(e, types);
        }
        /// <summary>
        /// Gets the inc spam.
        /// </summary>
        /// <param name="e">The <see cref="EvbeDex.ReportEngine.ReportConsoleEventArgs"/> instance containing the event data.</param>
        /// <returns></returns>
        public static System.Data.DataTable GetIncSpam(ReportConsoleEventArgs e)
        {
            // InboundCanceled is also part of GetMessageTraffic; here it is the fourth value
            // column.
            ZallaLio.RemoteInterface.DataClasses.UserStatType[] types = new ZallaLio.RemoteInterface.DataClasses.UserStatType[] { ZallaLio.RemoteInterface.DataClasses.UserStatType.TotalSpamAttacks, ZallaLio.RemoteInterface.DataClasses.UserStatType.TotalVirusAttacks, ZallaLio.RemoteInterface.DataClasses.UserStatType.CustomFilterMessagesBlocked, ZallaLio.RemoteInterface.DataClasses.UserStatType.InboundCanceled };
            return GetDataTableByUser(e, types);
        }
        /// <summary>
        /// Gets the grey list.
        /// </summary>
        /// <param name="e">The <see cref="EvbeDex.ReportEngine.ReportConsoleEventArgs"/> instance containing the event data.</param>
        /// <returns></returns>
        public static System.Data.DataTable GetGreyList(ReportConsoleEventArgs e)
        {
            ZallaLio.RemoteInterface.DataClasses.UserStatType[] types = new ZallaLio.RemoteInterface.DataClasses.UserStatType[] { ZallaLio.RemoteInterface.DataClasses.UserStatType.ProbationalMessagesSentSenderOriginal, ZallaLio.RemoteInterface.DataClasses.UserStatType.ProbationalMessageSentSenderRetry, ZallaLio.RemoteInterface.DataClasses.UserStatType.ProbationalMessagesRejected  };
            return GetDataTableByUser(e, types);
        }

        /// <summary>
        /// Gets the statistics by user.
        /// </summary>
        private static ZallaLio.RemoteInterface.DataClasses.UserStatResult[] GetStatisticsByUser(ReportConsoleEventArgs e, ZallaLio.RemoteInterface.DataClasses.UserStatType[] types)
        {
            // The request carries the report's date range and the chosen types; the remote call
            // returns one result per user.
            var srs = new ZallaLio.RemoteInterface.DataClasses.UserStatRequest();
            srs.StartDate = e.DTStart;
            srs.EndDate = e.DTStop;
            srs.Types = types;
            // A blank domain is replaced by the current user's domain and written back into e, so
            // the caller and later queries on the same e see the filled value. A null
            // ImpDomainName throws at Trim.
            if(e.ImpDomainName.Trim() == "")
            {
                e.ImpDomainName = Global.CurrentUser.Domain;
            }
            return RenbeRix.HelperClasses.RemoteWrapper.GetStatsByUser(Global.CurrentUser, e.ImpDomainName, srs);
        }

        /// <summary>
        /// Gets the data by user.
        /// </summary>
        private static System.Data.DataTable GetDataTableByUser(ReportConsoleEventArgs e, ZallaLio.RemoteInterface.DataClasses.UserStatType[] types)
        {
            // Rows from earlier calls are not cleared here, so calling two queries on the same e
            // appends both sets of rows.
            var ret = GetStatisticsByUser(e, types);
            // userCt counts every column, including User and, when present, AcctType.
            var userCt = e.DataTbl.Columns.Count;

            for (int i = 0; i < ret.Length; i++)
            {
                var lesserbounds = 0;
                var fieldOffset = 0;
                // With an AcctType column, totals start at index 2 (User, AcctType); otherwise at
                // index 1. lesserbounds is the number of value columns, so a 5-column table with
                // AcctType gives offset 2 and 3 value columns. This assumes User is column 0 and
                // AcctType column 1.
                if(e.DataTbl.Columns.Contains("AcctType"))
                {
                    fieldOffset = 2;
                    lesserbounds = userCt - 2;
                }
                else
                {
                    fieldOffset = 1;
                    lesserbounds = userCt - 1;
                }
                var dr = e.DataTbl.NewRow();
                
                dr["User"] = ret[i].UserName;
                if(e.DataTbl.Columns.Contains("AcctType"))
                {
                    // The account type name "unknown" is shown as "-"; any other name is
                    // translated through the key "@" plus that name.
                    dr["AcctType"] = (ret[i].AccountType.ToString().EqualsInvariant("unknown") ? "-" : EvbeDex.ReportEngine.ReportingEngine.Translate("@" + ret[i].AccountType.ToString()));
                }

                if (ret[i].Results.Length > 0)
                {
                    // Totals are copied only when the result count equals the number of value
                    // columns. For example, 3 value columns and 2 results write nothing, and those
                    // cells keep their column defaults.
                    for (int j = fieldOffset; j - fieldOffset < ret[i].Results.Length && lesserbounds == ret[i].Results.Length; j++)
                    {
                        dr[j] = ret[i].Results[j - fieldOffset].Total;
                    }
                }
                else
                {
                    // A user with no results gets 0 in every value column.
                    for (int j = fieldOffset; j < fieldOffset + lesserbounds; j++)
                    {
                        dr[j] = 0;
                    }
                }
                // Each user is appended to the existing rows of e.DataTbl.
                e.DataTbl.Rows.Add(dr);
            }
            return e.DataTbl;

        }
    }
}
