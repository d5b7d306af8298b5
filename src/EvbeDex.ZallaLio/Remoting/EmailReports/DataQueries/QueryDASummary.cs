using System;
using System.Data;
using EvbeDex.Common;
using EvbeDex.ZallaLio;
using EvbeDex.ReportEngine;
using EvbeDex.Common.TimeZone;
using EvbeDex.ZallaLio.Alerts;
using ZallaLio.RemoteInterface.DataClasses;

namespace EvbeDex.ZallaLio.Remoting.EmailReports.DataQueries
{
	/// <summary>
	/// Fills report tables for one user: each Get method clears or appends rows on e.DataTbl and
	/// returns that same table.
	/// </summary>
	public class QueryDASummary
	{
        /// <summary>
        /// Gets the disk usage.
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        public static DataTable GetDiskUsage(ReportConsoleEventArgs e)
        {
            // Rows are cleared first, so calling this again for the same table replaces the
            // previous rows instead of adding to them.
            e.DataTbl.Rows.Clear();

            // The remote calls look users up by the local part only, so the domain is stripped
            // from the address.
            string userNoDom = Parser.StripDomain(e.UserAddress);
            DiskSpaceUsage[] dsu = RemoteWrapper.remMail.DiskUsageByUser(RemoteWrapper.passStr, userNoDom);
            foreach (DiskSpaceUsage u in dsu)
            {
                DataRow r = e.DataTbl.NewRow();
                r["User"] = u.name;
                // Converts bytes to megabytes. The 1024.0 forces floating-point division, so
                // 5242880 bytes gives 5.0 and 1572864 gives 1.5, not 1.
                double newvalue = u.diskSpace / (1024.0 * 1024);
                r["TotalDisk"] = newvalue;
                e.DataTbl.Rows.Add(r);
            }
            return e.DataTbl;
        }

        /// <summary>
        /// Gets the message datum.
        /// </summary>
        /// <param name="e">The <see cref="EvbeDex.ReportEngine.ReportConsoleEventArgs"/> instance containing the event data.</param>
        /// <returns></returns>
        public static DataTable GetMessageData(ReportConsoleEventArgs e)
        {
            // The order of types in each of these arrays is the order in which totals are written
            // into the report's stat columns.
            UserStatType[] types = new UserStatType[] { UserStatType.MessagesInSent, UserStatType.MessagesOutSent };
            return GetDataTableByUser(e, types);
        }

        /// <summary>
        /// Gets the message traffic.
        /// </summary>
        /// <param name="e">The <see cref="EvbeDex.ReportEngine.ReportConsoleEventArgs"/> instance containing the event data.</param>
        /// <returns></returns>
        public static DataTable GetMessageTraffic(ReportConsoleEventArgs e)
        {
            UserStatType[] types = new UserStatType[] { UserStatType.SuspectedSpamsVirusesInSent, UserStatType.QuarantinedIfSenderIsFriendSent,
                                                        UserStatType.InboundCanceled, UserStatType.SuspectedSpamsVirusesOutSent };
            return GetDataTableByUser(e, types);
        }

        /// <summary>
        /// Gets the throttled msg con.
        /// </summary>
        /// <param name="e">The <see cref="EvbeDex.ReportEngine.ReportConsoleEventArgs"/> instance containing the event data.</param>
        /// <returns></returns>
        public static DataTable GetThrottledMsgCon(ReportConsoleEventArgs e)
        {
            UserStatType[] types = new UserStatType[] { UserStatType.MessageTransferDelayed, UserStatType.MessageRecipientLimited, UserStatType.MessageTransferRejected };
            return GetDataTableByUser(e, types);
        }

        /// <summary>
        /// Gets the throttle violations.
        /// </summary>
        /// <param name="e">The <see cref="EvbeDex.ReportEngine.ReportConsoleEventArgs"/> instance containing the event data.</param>
        /// <returns></returns>
        public static DataTable GetThrottleViolations(ReportConsoleEventArgs e)
        {
            UserStatType[] types = new UserStatType[] { UserStatType.SmtpMessagesInSizeExceeded, UserStatType.SmtpMessagesOutRecipientMaximumProhibitedByUser, UserStatType.SmtpMessagesOutRecipientMaximumProhibitedByPolicy };
            return GetDataTableByUser(e, types);
        }


        /// <summary>
        /// Gets the SMTP in usage.
        /// </summary>
        /// <param name="e">The <see cref="EvbeDex.ReportEngine.ReportConsoleEventArgs"/> instance containing the event data.</param>
        /// <returns></returns>
        public static DataTable GetSMTPInUsage(ReportConsoleEventArgs e)
        {
            UserStatType[] types = new UserStatType[] { UserStatType.SmtpMessagesInCount, UserStatType.SmtpMessagesInSentToAllRecipients };
            return GetDataTableByUser(e, types);
        }

        /// <summary>
        /// Gets the SMTP in errors.
        /// </summary>
        /// <param name="e">The <see cref="EvbeDex.ReportEngine.ReportConsoleEventArgs"/> instance containing the event data.</param>
        /// <returns></returns>
        public static DataTable GetSMTPInErrors(ReportConsoleEventArgs e)
        {
            UserStatType[] types = new UserStatType[] { UserStatType.SmtpMessagesInSenderNotAcallowed, UserStatType.SmtpMessagesInRecipientNotVerified, UserStatType.SmtpMessagesInSizeExceeded };
            return GetDataTableByUser(e, types);
        }

        /// <summary>
        /// Gets the SMTP out usage.
        /// </summary>
        /// <param name="e">The <see cref="EvbeDex.ReportEngine.ReportConsoleEventArgs"/> instance containing the event data.</param>
        /// <returns></returns>
        public static DataTable GetSMTPOutUsage(ReportConsoleEventArgs e)
        {
            UserStatType[] types = new UserStatType[] { UserStatType.SmtpMessagesOutCount, UserStatType.SmtpMessagesOutRecipientCount };
            return GetDataTableByUser(e, types);
        }

        /// <summary>
        /// Gets the SMTP out errors.
        /// </summary>
        /// <param name="e">The <see cref="EvbeDex.ReportEngine.ReportConsoleEventArgs"/> instance containing the event data.</param>
        /// <returns></returns>
        public static DataTable GetSMTPOutErrors(ReportConsoleEventArgs e)
        {
            UserStatType[] types = new UserStatType[] {  UserStatType.SmtpMessagesOutRecipientMaximumProhibited, UserStatType.SmtpMessagesOutRecipientVendorReject };
            return GetDataTableByUser(e, types);
        }

        /// <summary>
        /// Gets the POP usage.
        /// </summary>
        /// <param name="e">The <see cref="EvbeDex.ReportEngine.ReportConsoleEventArgs"/> instance containing the event data.</param>
        /// <returns></returns>
        public static DataTable GetPOPUsage(ReportConsoleEventArgs e)
        {
            UserStatType[] types = new UserStatType[] { UserStatType.PopConnectionsCount, UserStatType.PopMessageDownloadCount };
            return GetDataTableByUser(e, types);
        }

        /// <summary>
        /// Gets the POP errors.
        /// </summary>
        /// <param name="e">The <see cref="EvbeDex.ReportEngine.ReportConsoleEventArgs"/> instance containing the event data.</param>
        /// <returns></returns>
        public static DataTable GetPOPErrors(ReportConsoleEventArgs e)
        {
            UserStatType[] types = new UserStatType[] { UserStatType.PopConnectionsInvalidLoginCount, UserStatType.PopConnectionsUserLocked, UserStatType.PopConnectionsInvalidIp };
            return GetDataTableByUser(e, types);
        }

        /// <summary>
        /// Gets the IMAP usage.
        /// </summary>
        /// <param name="e">The <see cref="EvbeDex.ReportEngine.ReportConsoleEventArgs"/> instance containing the event data.</param>
        /// <returns></returns>
        public static DataTable GetIMAPUsage(ReportConsoleEventArgs e)
        {
            UserStatType[] types = new UserStatType[] { UserStatType.ImapConnectionsCount, UserStatType.ImapConnectionTime };
            return GetDataTableByUser(e, types);
        }

        /// <summary>
        /// Gets the IMAP errors.
        /// </summary>
        /// <param name="e">The <see cref="EvbeDex.ReportEngine.ReportConsoleEventArgs"/> instance containing the event data.</param>
        /// <returns></returns>
        public static DataTable GetIMAPErrors(ReportConsoleEventArgs e)
        {
            UserStatType[] types = new UserStatType[] { UserStatType.ImapConnectionsInvalidLoginCount, UserStatType.ImapConnectionsUserLocked, UserStatType.ImapConnectionsInvalidIp };
            return GetDataTableByUser(e, types);
        }

        /// <summary>
        /// Gets the trusted senders.
        /// </summary>
        /// <param name="e">The <see cref="EvbeDex.ReportEngine.ReportConsoleEventArgs"/> instance containing the event data.</param>
        /// <returns></returns>
        public static DataTable GetTrustedSenders(ReportConsoleEventArgs e)
        {
            UserStatType[] types = new UserStatType[] { UserStatType.TrustedSendersCount };
            return GetDataTableByUser(e, types);
        }

        /// <summary>
        /// Gets the inc spam.
        /// </summary>
        /// <param name="e">The <see cref="EvbeDex.ReportEngine.ReportConsoleEventArgs"/> instance containing the event data.</param>
        /// <returns></returns>
        public static DataTable GetIncSpam(ReportConsoleEventArgs e)
        {
            UserStatType[] types = new UserStatType[] { UserStatType.TotalSpamAttacks, UserStatType.TotalVirusAttacks, UserStatType.CustomFilterMessagesBlocked, UserStatType.InboundCanceled };
            return GetDataTableByUser(e, types);
        }

        /// <summary>
        /// Gets the out spam.
        /// </summary>
        /// <param name="e">The <see cref="EvbeDex.ReportEngine.ReportConsoleEventArgs"/> instance containing the event data.</param>
        /// <returns></returns>
        public static DataTable GetOutSpam(ReportConsoleEventArgs e)
        {
            UserStatType[] types = new UserStatType[] { UserStatType.SuspectedSpamsVirusesOutSent  };
            return GetDataTableByUser(e, types);
        }

        /// <summary>
        /// Gets the grey list.
        /// </summary>
        /// <param name="e">The <see cref="EvbeDex.ReportEngine.ReportConsoleEventArgs"/> instance containing the event data.</param>
        /// <returns></returns>
        public static DataTable GetGreyList(ReportConsoleEventArgs e)
        {
            UserStatType[] types = new UserStatType[] { UserStatType.ProbationalMessagesSentSenderOriginal, UserStatType.ProbationalMessageSentSenderRetry, UserStatType.ProbationalMessagesRejected  };
            return GetDataTableByUser(e, types);
        }

        /// <summary>
        /// Gets the viruses count.
        /// </summary>
        /// <param name="e">The <see cref="EvbeDex.ReportEngine.ReportConsoleEventArgs"/> instance containing the event data.</param>
        /// <returns></returns>
        public static DataTable GetVirusesCount(ReportConsoleEventArgs e)
        {
            UserStatType[] types = new UserStatType[] { UserStatType.VirusesDiscovered };
            return GetDataTableByUser(e, types);
        }

        /// <summary>
        /// Returns one result per user from the mail server for the report's date range and the
        /// requested stat types.
        /// </summary>
        private static UserStatResult[] GetStatisticsByUser(ReportConsoleEventArgs e, UserStatType[] types)
        {
            // The report's start and stop are in the user's own time zone and are converted to UTC
            // for the request. The zone index is sent along as well.
            int utcIndex = DateRangeHelper.GetUsersTimeZoneIndex(e.UserAddress);
            EvbeDex.Common.TimeZone.TimeZoneInfo utc = TimeZoneImporter.GetValidTimeZone(utcIndex, true);

            UserStatRequest request = new UserStatRequest();
            request.startDate = utc.ConvertToUtc(e.DTStart);
            request.endDate = utc.ConvertToUtc(e.DTStop);
            request.types = types;
            request.timeZoneIndex = utcIndex;

            string userNoDom = Parser.StripDomain(e.UserAddress);
            return RemoteWrapper.remMail.GetStatsByUser(RemoteWrapper.passStr, userNoDom, request);
        }

        /// <summary>
        /// Builds one row per user result. The table is laid out as "User", an optional "AcctType",
        /// then one column per stat type.
        /// </summary>
        private static DataTable GetDataTableByUser(ReportConsoleEventArgs e, UserStatType[] types)
        {
            UserStatResult[] results = GetStatisticsByUser(e, types);
            // start is the index of the first stat column, and end is the number of stat columns.
            // For User, AcctType, A, B, C the count is 5, so start = 2 and end = 3.
            int columnCount = e.DataTbl.Columns.Count;
            for (int i = 0; i < results.Length; i++)
            {
                int end;
                int start;
                // The start and end values depend only on the table's columns, not on the user.
                if (e.DataTbl.Columns.Contains("AcctType"))
                {
                    start = 2;
                    end = columnCount - 2;
                }
                else
                {
                    start = 1;
                    end = columnCount - 1;
                }
                DataRow dr = e.DataTbl.NewRow();

                dr["User"] = results[i].userName;
                if (e.DataTbl.Columns.Contains("AcctType"))
                {
                    // The account type is compared case-insensitively to "unknown" and shown as
                    // "-". Any other type is looked up as a translation key "@" plus its name.
                    dr["AcctType"] = results[i].accountType.ToString().ToLowerInvariant() == "unknown" ? "-" :
                                                                    ReportEngine.ReportingEngine.Translate("@" + results[i].accountType.ToString());
                }

                if (results[i].results.Length > 0)
                {
                    // Totals are placed by position: total k goes to column start + k. They are
                    // copied only when the number of totals equals the number of stat columns.
                    // Otherwise those cells are left unset.
                    for (int j = start; j - start < results[i].results.Length && end == results[i].results.Length; j++)
                        dr[j] = results[i].results[j - start].total;
                }
                else
                {
                    // When the server returns no totals, the end stat cells from start are set to 0.
                    for (int j = start; j < start + end; j++)
                        dr[j] = 0;
                }
                e.DataTbl.Rows.Add(dr);
            }
            return e.DataTbl;
        }
    }
}
