/*
 * Builds per-domain report tables by filling the DataTable carried in ReportConsoleEventArgs and
 * returning that same instance. Disk usage comes from its own remote call. Every other report
 * picks a set of DomainStatType values and hands them to GetDataTableByDomain. That method asks
 * GetStatisticsByDomain for totals between e.DTStart and e.DTStop and writes one row per domain.
 * The columns of e.DataTbl must already exist, with the statistic columns in the same order as the
 * requested types, because totals are written by position.
 */
using System.Web;
using System.Data;
using ZallaLio.RemoteInterface.DataClasses;

namespace RenbeRix.Reports.DataQueries
{
	public class QuerySASummary
	{
        public static DataTable GetDiskUsage(ReportConsoleEventArgs e)
        {
            // Rows are cleared first, so calling this twice on one table does not duplicate
            // domains. The statistic-based methods below append rows without clearing.
            e.DataTbl.Rows.Clear();

            var diskUsages = HelperClasses.RemoteWrapper.GetDiskSpaceByDomain(Global.CurrentUser);
            foreach (var diskUsage in diskUsages)
            {
                DataRow row = e.DataTbl.NewRow();
                row["Domain"] = diskUsage.Name;

                // Raw sizes are divided by 1048576 (2^20), so 5242880 becomes 5.0. The result is a
                // double, so fractional values are kept.
                double adjVal = diskUsage.DiskSpace / 1048576.0;
                row["TotalDisk"] = adjVal;

                double adjMax = diskUsage.MaxDiskSpace / 1048576.0;
                row["MaxDisk"] = adjMax;

                e.DataTbl.Rows.Add(row);
            }

            return e.DataTbl;
        }

        public static DataTable GetMessageData(ReportConsoleEventArgs e)
        {
            // The order of this array fixes where each total lands: the first type fills column 1
            // and the second fills column 2.
            DomainStatType[] types = { DomainStatType.MessagesSmtpInAccepted, DomainStatType.MessagesSmtpInReceived };

            return GetDataTableByDomain(e, types);
        }

        public static DataTable GetSMTPInUsage(ReportConsoleEventArgs e)
        {
            DomainStatType[] types = { DomainStatType.MessagesSmtpInSizeBytes, DomainStatType.MessagesSmtpInTransactions };

            return GetDataTableByDomain(e, types);
        }

        public static DataTable GetSMTPOutUsage(ReportConsoleEventArgs e)
        {
            DomainStatType[] types = { DomainStatType.MessagesSmtpOutQueuedMessages, DomainStatType.MessagesSmtpOutSizeBytes };

            return GetDataTableByDomain(e, types);
        }

        public static DataTable GetSMTPOutErrors(ReportConsoleEventArgs e)
        {
            DomainStatType[] types = { DomainStatType.MessagesSmtpOutConnectionFailures, DomainStatType.MessagesSmtpOutReceiverFailures };

            return GetDataTableByDomain(e, types);
        }

        public static DataTable GetPOPUsage(ReportConsoleEventArgs e)
        {
            DomainStatType[] types = { DomainStatType.MessagesPopSizeBytes, DomainStatType.MessagesPopTransactions };

            return GetDataTableByDomain(e, types);
        }

        public static DataTable GetIMAPUsage(ReportConsoleEventArgs e)
        {
            DomainStatType[] types = { DomainStatType.MessagesImapSizeBytes, DomainStatType.MessagesImapTransactions };

            return GetDataTableByDomain(e, types);
        }

        public static DataTable GetOutSpam(ReportConsoleEventArgs e)
        {
            // A single type means the target table needs exactly two columns, Domain plus one
            // total, for any total to be written.
            DomainStatType[] types = { DomainStatType.AntiSpamCompleted_OutboundBlocked };

            return GetDataTableByDomain(e, types);
        }

        public static DataTable GetVirusesCount(ReportConsoleEventArgs e)
        {
            var types = new[]
                            {
                                DomainStatType.VirusesRemoved
                            };

            return GetDataTableByDomain(e, types);
        }
        public static DataTable GetMessageTraffic(ReportConsoleEventArgs e)
        {
            // Four types give four statistic slots, so the table passed in must have five columns
            // in all for the totals to be filled.
            DomainStatType[] dTypes = { DomainStatType.MessagesReceived, DomainStatType.MessagesSent, DomainStatType.MessagesFiltered, DomainStatType.OutgoingBlocked };
            DataTable tempTable = GetDataTableByDomain(e, dTypes);
            return tempTable;
        }
        public static DataTable GetThrottledMsgCon(ReportConsoleEventArgs e)
        {
            DomainStatType[] dTypes = { DomainStatType.SpamThrottleAttempts, DomainStatType.SpamThrottleViolations, DomainStatType.SpamThrottleConnections };
            DataTable tempTable = GetDataTableByDomain(e, dTypes);
            return tempTable;
        }
        public static DataTable GetThrottleViolations(ReportConsoleEventArgs e)
        {
            DomainStatType[] dTypes = { DomainStatType.EmailThrottleMsgViolations, DomainStatType.EmailThrottleRcptViolations, DomainStatType.EmailThrottleBytesViolations };
            DataTable tempTable = GetDataTableByDomain(e, dTypes);
            return tempTable;
        }
        public static DataTable GetSMTPInErrors(ReportConsoleEventArgs e)
        {
            DomainStatType[] dTypes = { DomainStatType.SMTPInInvalidLogins, DomainStatType.SMTPInProtocolErrors, DomainStatType.SMTPInRejects };
            DataTable tempTable = GetDataTableByDomain(e, dTypes);
            return tempTable;
        }
        public static DataTable GetPOPErrors(ReportConsoleEventArgs e)
        {
            DomainStatType[] dTypes = { DomainStatType.POPInvalidLogins, DomainStatType.POPProtocolErrors, DomainStatType.POPSocketErrors };
            DataTable tempTable = GetDataTableByDomain(e, dTypes);
            return tempTable;
        }
        public static DataTable GetIMAPErrors(ReportConsoleEventArgs e)
        {
            DomainStatType[] dTypes = { DomainStatType.IMAPInvalidLogins, DomainStatType.IMAPProtocolErrors, DomainStatType.IMAPSocketErrors };
            DataTable tempTable = GetDataTableByDomain(e, dTypes);
            return tempTable;
        }
        public static DataTable GetIncSpam(ReportConsoleEventArgs e)
        {
            DomainStatType[] dTypes = { DomainStatType.IncomingMessages, DomainStatType.IncomingBlocked, DomainStatType.IncomingRejected, DomainStatType.MessagesFiltered };
            DataTable tempTable = GetDataTableByDomain(e, dTypes);
            return tempTable;
        }
        public static DataTable GetGreyListing(ReportConsoleEventArgs e)
        {
            DomainStatType[] dTypes = { DomainStatType.GreyListingBlocked, DomainStatType.GreyListingSuppressed, DomainStatType.GreyListingWhiteListed };
            DataTable tempTable = GetDataTableByDomain(e, dTypes);
            return tempTable;
        }


        /// <summary>
        /// Sends one request for all given types over the event's date range on behalf of
        /// Global.CurrentUser, and returns one result per domain.
        /// </summary>
        protected static DomainStatResult[] GetStatisticsByDomain(ReportConsoleEventArgs e, DomainStatType[] types)
        {
            DomainStatRequest req = new DomainStatRequest();

            req.StartDate = e.DTStart;
            req.EndDate = e.DTStop;
            req.Types = types;

            return HelperClasses.RemoteWrapper.GetStatsByDomain(Global.CurrentUser, req);
        }

        /// <summary>
        /// Appends one row per returned domain to e.DataTbl, keeping any rows already there, and
        /// returns that same table.
        /// </summary>
        protected static DataTable GetDataTableByDomain(ReportConsoleEventArgs e, DomainStatType[] types)
        {
			DomainStatResult[] stats = GetStatisticsByDomain(e, types);

			// The count includes the domain column, so cols - 1 is the number of statistic slots.
			var cols = e.DataTbl.Columns.Count;

            for (int x = 0; x < stats.Length; x++)
            {
                DataRow row = e.DataTbl.NewRow();
                row["Domain"] = stats[x].DomainName;
                if (stats[x].ResultItems.Length != 0)
                {
                    // Totals are written by position only when the domain returned exactly cols -
                    // 1 items. With 3 columns and 2 items, columns 1 and 2 get the totals; with 3
                    // items the loop does not run and those cells keep their defaults.
                    for (int y = 0; y < stats[x].ResultItems.Length && cols - 1 == stats[x].ResultItems.Length; y++)
                    {
                        row[y + 1] = stats[x].ResultItems[y].Total;
                    }
                }
                else
                {
                    // A domain with no result items gets 0 in every statistic column, so it still
                    // appears in the report with a full row.
                    for (int y = 0; y < cols - 1; y++)
                    {
                        row[y + 1] = 0;
                    }
                }

                e.DataTbl.Rows.Add(row);
            }

            return e.DataTbl;

        }
    }
}
