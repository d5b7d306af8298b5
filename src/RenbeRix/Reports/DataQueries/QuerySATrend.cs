/*
 * Builds time-series and histogram report tables for server-wide statistics by filling the
 * DataTable carried in ReportConsoleEventArgs. Most public methods only choose a list of
 * StatisticData2Type values and hand it to GetDataTableForSystem. That method fetches one series
 * per type through GetStatisticResultForSystem, using e.DTStart, e.DTStop and a step derived from
 * e.GroupBy. If ReportingHelper.IsHistogram does not take over the result, values go either into
 * fresh rows or, through AdjustRows, into rows whose first column already holds a period label.
 * The two percentage reports first compute derived lists, then write them into named columns or
 * sum them into hour, weekday or month buckets through CalcIfHistogramData.
 */
using ZallaLio.Common.Helpers;
using ServerStatisticsDataType = ZallaLio.RemoteInterface.DataClasses.StatisticData2Type;
using ZallaLio.RemoteInterface.DataClasses;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Web;

namespace RenbeRix.Reports.DataQueries
{
    public class QuerySATrend : QueryBase
    {
        public static DataTable GetServerStatus(ReportConsoleEventArgs e)
        {
            // The array order sets the column order. Series x lands in column x of an empty table,
            // or in column x + 1 of a table that already has labelled rows.
            var types = new[]
                            {
                                ServerStatisticsDataType.ConnectionsTotal,
                                ServerStatisticsDataType.ConnectionsIMAP,
                                ServerStatisticsDataType.ConnectionsIMAPSecure,
                                ServerStatisticsDataType.ConnectionsPOPSecure,
                                ServerStatisticsDataType.ConnectionsPOP,
                                ServerStatisticsDataType.ConnectionsSMTP,
                                ServerStatisticsDataType.ConnectionsHTTP
                            };
            return GetDataTableForSystem(e, types);
        }
        public static DataTable GetMessageTraffic(ReportConsoleEventArgs e)
        {
            // With four series, an empty table gets columns 0 to 3 and a table with labelled rows
            // gets columns 1 to 4.
            ServerStatisticsDataType[] types =
                    new[]
                        {
                            ServerStatisticsDataType.MessagesAccepted, ServerStatisticsDataType.MessagesSent,
                            ServerStatisticsDataType.MessagesDelivered, ServerStatisticsDataType.MessagesBlocked
                        };
            return GetDataTableForSystem(e, types);
        }
        public static DataTable GetThrottledMsgCon(ReportConsoleEventArgs e)
        {
            ServerStatisticsDataType[] types =
                 new[]
                        {
                            ServerStatisticsDataType.ThrottledMessagesSentSMTP,
                            ServerStatisticsDataType.ThrottledConnectionsViolatedSMTP,
                            ServerStatisticsDataType.ThrottledMessagesViolationSMTP
                        };
            return GetDataTableForSystem(e, types);
        }
        public static DataTable GetThrottleViolations(ReportConsoleEventArgs e)
        {
            ServerStatisticsDataType[] types =
                new[]
                        {
                            ServerStatisticsDataType.ThrottleViolationsDomain, ServerStatisticsDataType.ThrottleViolationsIP,
                            ServerStatisticsDataType.ThrottleViolationsUser
                        };
            return GetDataTableForSystem(e, types);
        }
        public static DataTable GetPriorityTraffic(ReportConsoleEventArgs e)
        {
            // There are ten series, so the target table must have ten columns when empty or eleven
            // when it already has rows. Any other column count leaves the table unchanged.
            ServerStatisticsDataType[] types =
                new[]
                    {
                        ServerStatisticsDataType.Priority0CONN, ServerStatisticsDataType.Priority1CONN,
                        ServerStatisticsDataType.Priority2CONN, ServerStatisticsDataType.Priority3CONN,
                        ServerStatisticsDataType.Priority4CONN, ServerStatisticsDataType.Priority5CONN,
                        ServerStatisticsDataType.Priority6CONN, ServerStatisticsDataType.Priority7CONN,
                        ServerStatisticsDataType.Priority8CONN, ServerStatisticsDataType.PriorityUserCONN
                    };
            return GetDataTableForSystem(e, types);
        }
        public static DataTable GetPriorityBandwidth(ReportConsoleEventArgs e)
        {
            ServerStatisticsDataType[] types =
                new[]
                    {
                        ServerStatisticsDataType.Priority0BCONN, ServerStatisticsDataType.Priority1BCONN,
                        ServerStatisticsDataType.Priority2BCONN, ServerStatisticsDataType.Priority3BCONN,
                        ServerStatisticsDataType.Priority4BCONN, ServerStatisticsDataType.Priority5BCONN,
                        ServerStatisticsDataType.Priority6BCONN, ServerStatisticsDataType.Priority7BCONN,
                        ServerStatisticsDataType.Priority8BCONN, ServerStatisticsDataType.PriorityUserBCONN
                    };
            return GetDataTableForSystem(e, types);
        }
        public static DataTable GetSMTPInUsage(ReportConsoleEventArgs e)
        {
            ServerStatisticsDataType[] types =
                new[]
                        {
                            ServerStatisticsDataType.IncomingConnections, ServerStatisticsDataType.IncomingSessions,
                            ServerStatisticsDataType.IncomingSessionsActiveMax, ServerStatisticsDataType.IncomingSessionsMax
                        };
            return GetDataTableForSystem(e, types);
        }
        public static DataTable GetSMTPInErrors(ReportConsoleEventArgs e)
        {
            // IncomingSessionsMax is also requested by GetSMTPInUsage. Each report makes its own
            // remote call, so the same series can feed several tables.
            var types =
                new[]
                    {
                        ServerStatisticsDataType.IncomingSessionsMax, ServerStatisticsDataType.ConnectionsRejectedPerSecondInbound,
                        ServerStatisticsDataType.NumberOfProcessingErrors
                    };
            return GetDataTableForSystem(e, types);
        }
        public static DataTable GetSMTPOutUsage(ReportConsoleEventArgs e)
        {
            ServerStatisticsDataType[] types =
                new[]
                    {
                        ServerStatisticsDataType.OutgoingSessions, ServerStatisticsDataType.OutgoingSessionsActiveMax,
                        ServerStatisticsDataType.OutgoingSessionsMax
                    };
            return GetDataTableForSystem(e, types);
        }
        public static DataTable GetPOPUsage(ReportConsoleEventArgs e)
        {
            ServerStatisticsDataType[] types =
                new[]
                    {
                        ServerStatisticsDataType.POPConnections, ServerStatisticsDataType.POPSessions,
                        ServerStatisticsDataType.POPSessionsActiveMax, ServerStatisticsDataType.POPSessionsMax
                    };
            return GetDataTableForSystem(e, types);
        }
        public static DataTable GetPOPErrors(ReportConsoleEventArgs e)
        {
            // POPSessionsMax also appears in GetPOPUsage. The position in this array, not the
            // type, decides which column the series fills.
            var types = new[] { ServerStatisticsDataType.POPSessionsMax, ServerStatisticsDataType.POPConnectionsRejected, ServerStatisticsDataType.POPProcessingErrors };
            return GetDataTableForSystem(e, types);
        }
        public static DataTable GetIMAPUsage(ReportConsoleEventArgs e)
        {
            ServerStatisticsDataType[] types =
                new[]
                    {
                        ServerStatisticsDataType.IMAPConnections, ServerStatisticsDataType.IMAPSessions,
                        ServerStatisticsDataType.IMAPSessionsActiveMax, ServerStatisticsDataType.IMAPSessionsMax
                    };
            return GetDataTableForSystem(e, types);
        }
        public static DataTable GetIMAPErrors(ReportConsoleEventArgs e)
        {
            var types = new[] { ServerStatisticsDataType.IMAPSessionsMax, ServerStatisticsDataType.IMAPConnectionsRejected, ServerStatisticsDataType.IMAPProcessingErrors };
            return GetDataTableForSystem(e, types);
        }
        public static DataTable GetSpamAssassin(ReportConsoleEventArgs e)
        {
            // The hit rate is written exactly as returned; no scaling happens here, unlike the
            // percentage reports further down.
            var types =
                      new[]
                        {
                            ServerStatisticsDataType.SpamAssassinTime, ServerStatisticsDataType.SpamAssassinHitRate,
                            ServerStatisticsDataType.SpamAssassinTotalTime
                        };
            return GetDataTableForSystem(e, types);
        }
        public static DataTable GetSMTPOutCon(ReportConsoleEventArgs e)
        {
            ServerStatisticsDataType[] types =
                      new[]
                        {
                            ServerStatisticsDataType.OutgoingSessionsActiveMax, ServerStatisticsDataType.OutgoingSessionsMax,
                            ServerStatisticsDataType.OutgoingSessionAttempts
                        };
            return GetDataTableForSystem(e, types);
        }
        public static DataTable GetClamAV(ReportConsoleEventArgs e)
        {
            ServerStatisticsDataType[] types =
                      new[]
                        {
                            ServerStatisticsDataType.ClamAVTime, ServerStatisticsDataType.ClamAVHitRate,
                            ServerStatisticsDataType.ClamAVTotalTime
                        };
            return GetDataTableForSystem(e, types);
        }
        public static DataTable GetIncSpamCounts(ReportConsoleEventArgs e)
        {
            ServerStatisticsDataType[] types =
                      new[]
                        {
                            ServerStatisticsDataType.SpamAssassinScoreLow,
                            ServerStatisticsDataType.SpamAssassinScoreMedium,
                            ServerStatisticsDataType.SpamAssassinScoreHigh,
                            ServerStatisticsDataType.MessagesDelivered
                        };
            return GetDataTableForSystem(e, types);
        }
        public static DataTable GetIncSpamPerc(ReportConsoleEventArgs e)
        {
            // Unlike most reports, this one computes values locally. Outside histogram groupings
            // the table must already hold its label rows and the four named percentage columns,
            // because the results are written by column name.
            var types =
                      new[]
                        {
                            ServerStatisticsDataType.MessagesAccepted, ServerStatisticsDataType.SpamAssassinScoreLow,
                            ServerStatisticsDataType.SpamAssassinScoreMedium, ServerStatisticsDataType.SpamAssassinScoreHigh
                        };
            // Fetches the raw series once. The same result object later supplies the period dates
            // used to match the derived values to rows.
            StatisticDataResult stats = GetStatisticResultForSystem(e, types);
            var lowSpamTot = new List<double>();
            var medSpamTot = new List<double>();
            var hiSpamTot = new List<double>();
            var totSpamTot = new List<double>();
            // Holds the accepted count for the current period index. It is reassigned on every
            // pass and falls back to 0 when no accepted value exists yet for that index.
            int msgAccTot = 0;
            var msgAcc = new List<int>();
            // Each inner pass handles one period of one series, so each list grows by one entry
            // per period of its own series.
            for (int i = 0; i < stats.Results.Length; i++)
            {
                for (int counter = 0; counter < stats.Results[i].Values.Length; counter++)
                {
                    // Each spam value is divided by the MessagesAccepted value of the same period,
                    // so that series must come back before the spam series.
                    if (stats.Results[i].DataType == ServerStatisticsDataType.MessagesAccepted)
                        msgAcc.Add(stats.Results[i].Values[counter]);
                    // The lookup is by period index, so all series must share the same number and
                    // order of periods for each ratio to pair the right values.
                    msgAccTot = counter < msgAcc.Count ? msgAcc[counter] : 0;
                    // Example: 200 accepted and 10 low-score messages in a period give 10 / 200 =
                    // 0.05. The values are fractions and are not multiplied by 100, and a period
                    // with 0 accepted gives 0 instead of a division by zero.
                    if (stats.Results[i].DataType == ServerStatisticsDataType.SpamAssassinScoreLow)
                        lowSpamTot.Add(msgAccTot != 0 ? (double)stats.Results[i].Values[counter] / msgAccTot : 0);
                    if (stats.Results[i].DataType == ServerStatisticsDataType.SpamAssassinScoreMedium)
                        medSpamTot.Add(msgAccTot != 0 ? (double)stats.Results[i].Values[counter] / msgAccTot : 0);
                    if (stats.Results[i].DataType == ServerStatisticsDataType.SpamAssassinScoreHigh)
                        hiSpamTot.Add(msgAccTot != 0 ? (double)stats.Results[i].Values[counter] / msgAccTot : 0);
                }
            }
            // The total is the sum of the three fractions for the same period, so 0.05 + 0.02 +
            // 0.01 gives 0.08. The loop runs over the low list's length and reads the medium and
            // high lists at the same index.
            for (int i = 0; i < lowSpamTot.Count; i++)
                totSpamTot.Add(lowSpamTot[i] + medSpamTot[i] + hiSpamTot[i]);

            // The keys are used as column names by AdjustRows and CalcIfHistogramData, so the
            // table must contain columns with exactly these names.
            var percentageResultsToUse = new Dictionary<string, List<double>>();
            percentageResultsToUse.Add("LowSpamPerc", lowSpamTot);
            percentageResultsToUse.Add("MedSpamPerc", medSpamTot);
            percentageResultsToUse.Add("HighSpamPerc", hiSpamTot);
            percentageResultsToUse.Add("TotalSpamPerc", totSpamTot);
            return GetDataTableForSystem(e, stats, percentageResultsToUse);
        }
        public static DataTable GetGreyListing(ReportConsoleEventArgs e)
        {
            ServerStatisticsDataType[] types =
                      new[]
                        {
                            ServerStatisticsDataType.GreylistingDelayed, ServerStatisticsDataType.GreylistingPassed,
                            ServerStatisticsDataType.GreylistingSaved
                        };
            return GetDataTableForSystem(e, types);
        }
        public static DataTable GetIDS(ReportConsoleEventArgs e)
        {
            ServerStatisticsDataType[] types =
                      new[]
                        {
                            ServerStatisticsDataType.IDSHits, ServerStatisticsDataType.IDSMessagesBlocked,
                            ServerStatisticsDataType.IDSRulesTriggered
                        };
            return GetDataTableForSystem(e, types);
        }

        /// <summary>
        /// Maps each drive letter A to Z to two statistics: the Primary type followed by the
        /// MessageDir type. A disk table therefore gets those two series in that order.
        /// </summary>
        private static Dictionary<char, ServerStatisticsDataType[]> DiskStatDefinitions = new Dictionary<char, ServerStatisticsDataType[]>
        {
            {'A', new[] { ServerStatisticsDataType.DiskUsageDriveAPrimary, ServerStatisticsDataType.DiskUsageDriveAMessageDir } },
            {'B', new[] { ServerStatisticsDataType.DiskUsageDriveBPrimary, ServerStatisticsDataType.DiskUsageDriveBMessageDir } },
            {'C', new[] { ServerStatisticsDataType.DiskUsageDriveCPrimary, ServerStatisticsDataType.DiskUsageDriveCMessageDir } },
            {'D', new[] { ServerStatisticsDataType.DiskUsageDriveDPrimary, ServerStatisticsDataType.DiskUsageDriveDMessageDir } },
            {'E', new[] { ServerStatisticsDataType.DiskUsageDriveEPrimary, ServerStatisticsDataType.DiskUsageDriveEMessageDir } },
            {'F', new[] { ServerStatisticsDataType.DiskUsageDriveFPrimary, ServerStatisticsDataType.DiskUsageDriveFMessageDir } },
            {'G', new[] { ServerStatisticsDataType.DiskUsageDriveGPrimary, ServerStatisticsDataType.DiskUsageDriveGMessageDir } },
            {'H', new[] { ServerStatisticsDataType.DiskUsageDriveHPrimary, ServerStatisticsDataType.DiskUsageDriveHMessageDir } },
            {'I', new[] { ServerStatisticsDataType.DiskUsageDriveIPrimary, ServerStatisticsDataType.DiskUsageDriveIMessageDir } },
            {'J', new[] { ServerStatisticsDataType.DiskUsageDriveJPrimary, ServerStatisticsDataType.DiskUsageDriveJMessageDir } },
            {'K', new[] { ServerStatisticsDataType.DiskUsageDriveKPrimary, ServerStatisticsDataType.DiskUsageDriveKMessageDir } },
            {'L', new[] { ServerStatisticsDataType.DiskUsageDriveLPrimary, ServerStatisticsDataType.DiskUsageDriveLMessageDir } },
            {'M', new[] { ServerStatisticsDataType.DiskUsageDriveMPrimary, ServerStatisticsDataType.DiskUsageDriveMMessageDir } },
            {'N', new[] { ServerStatisticsDataType.DiskUsageDriveNPrimary, ServerStatisticsDataType.DiskUsageDriveNMessageDir } },
            {'O', new[] { ServerStatisticsDataType.DiskUsageDriveOPrimary, ServerStatisticsDataType.DiskUsageDriveOMessageDir } },
            {'P', new[] { ServerStatisticsDataType.DiskUsageDrivePPrimary, ServerStatisticsDataType.DiskUsageDrivePMessageDir } },
            {'Q', new[] { ServerStatisticsDataType.DiskUsageDriveQPrimary, ServerStatisticsDataType.DiskUsageDriveQMessageDir } },
            {'R', new[] { ServerStatisticsDataType.DiskUsageDriveRPrimary, ServerStatisticsDataType.DiskUsageDriveRMessageDir } },
            {'S', new[] { ServerStatisticsDataType.DiskUsageDriveSPrimary, ServerStatisticsDataType.DiskUsageDriveSMessageDir } },
            {'T', new[] { ServerStatisticsDataType.DiskUsageDriveTPrimary, ServerStatisticsDataType.DiskUsageDriveTMessageDir } },
            {'U', new[] { ServerStatisticsDataType.DiskUsageDriveUPrimary, ServerStatisticsDataType.DiskUsageDriveUMessageDir } },
            {'V', new[] { ServerStatisticsDataType.DiskUsageDriveVPrimary, ServerStatisticsDataType.DiskUsageDriveVMessageDir } },
            {'W', new[] { ServerStatisticsDataType.DiskUsageDriveWPrimary, ServerStatisticsDataType.DiskUsageDriveWMessageDir } },
            {'X', new[] { ServerStatisticsDataType.DiskUsageDriveXPrimary, ServerStatisticsDataType.DiskUsageDriveXMessageDir } },
            {'Y', new[] { ServerStatisticsDataType.DiskUsageDriveYPrimary, ServerStatisticsDataType.DiskUsageDriveYMessageDir } },
            {'Z', new[] { ServerStatisticsDataType.DiskUsageDriveZPrimary, ServerStatisticsDataType.DiskUsageDriveZMessageDir } },
        };

        public static DataTable GetDiskStats(ReportConsoleEventArgs e, char driveLetter)
        {
            // The letter is upper-cased first, so 'c' and 'C' both find the C entry. A character
            // with no entry yields null as the type list.
            var defs = DiskStatDefinitions.GetValueOrDefault(char.ToUpperInvariant(driveLetter));

            // The two series of the chosen drive fill two adjacent columns, following the same
            // column rules as every other system report.
            return GetDataTableForSystem(e, defs);
        }

        public static DataTable GetCommtouchAntispamStats(ReportConsoleEventArgs e)
        {
            var types = new[]
                             {
                                 ServerStatisticsDataType.CommtouchAntispamScanAttempts,
                                 ServerStatisticsDataType.CommtouchAntispamScanFailure
                             };
            return GetDataTableForSystem(e, types);
        }

        public static DataTable GetCommtouchAntivirusStats(ReportConsoleEventArgs e)
        {
            var types = new[]
                             {
                                 ServerStatisticsDataType.CommtouchAntivirusScanAttempts,
                                 ServerStatisticsDataType.CommtouchAntivirusScanFailure
                             };
            return GetDataTableForSystem(e, types);
        }

        public static DataTable GetMessageSnifferAntispamStats(ReportConsoleEventArgs e)
        {
            var types = new[]
                             {
                                 ServerStatisticsDataType.MessageSnifferScanAttempts,
                                 ServerStatisticsDataType.MessageSnifferScanFailure
                             };
            return GetDataTableForSystem(e, types);
        }

        public static DataTable GetMessageData(ReportConsoleEventArgs e)
        {
            // Received is listed before accepted here, the reverse of the per-domain report of the
            // same name, so the column order of the two tables differs.
            var types = new[]
                            {
                                ServerStatisticsDataType.MessagesSmtpInReceived,
                                ServerStatisticsDataType.MessagesSmtpInAccepted
                            };

            return GetDataTableForSystem(e, types);
        }

        public static DataTable GetSMTPOutErrors(ReportConsoleEventArgs e)
        {
            var types = new[]
                            {
                                ServerStatisticsDataType.MessagesSmtpOutConnectionFailures,
                                ServerStatisticsDataType.MessagesSmtpOutReceiverFailures
                            };

            return GetDataTableForSystem(e, types);
        }

        public static DataTable GetOutSpamCounts(ReportConsoleEventArgs e)
        {
            // A single series, so an empty target table needs exactly one column, or two if it
            // already holds label rows.
            var types = new[] { ServerStatisticsDataType.AntiSpamCompleted_OutboundBlocked };
            return GetDataTableForSystem(e, types);
        }

        public static DataTable GetOutSpamPerc(ReportConsoleEventArgs e)
        {
            // Processed is listed first because each blocked value is divided by the processed
            // value already collected for the same index.
            var types = new[]
                            {
                                ServerStatisticsDataType.AntiSpamProcessed_Outbound,
                                ServerStatisticsDataType.AntiSpamCompleted_OutboundBlocked,
                            };

            // One remote call supplies both the raw counts written below and the dates used to
            // line up the percentage column with the rows.
            var statResult = GetStatisticResultForSystem(e, types);
            var calcListData = new List<double>();
            var totalListData = new List<double>();

            for (int x = 0; x < statResult.Results.Length; x++)
            {
                for (int i = 0; i < statResult.Results[x].Values.Length; i++)
                {
                    // Collects processed counts per period. They must be gathered before the
                    // blocked series is read, otherwise each division falls back to 0.
                    if (statResult.Results[x].DataType == ServerStatisticsDataType.AntiSpamProcessed_Outbound)
                    {
                        totalListData.Add(statResult.Results[x].Values[i]);
                    }

                    if (statResult.Results[x].DataType == ServerStatisticsDataType.AntiSpamCompleted_OutboundBlocked)
                    {
                        // Example: 5 blocked out of 50 processed gives 5 / 50.0 * 100 = 10. The
                        // divisor is a double, so the division is not truncated, and a missing or
                        // zero processed count gives 0.
                        calcListData.Add(totalListData.Count > i && totalListData[i] > 0
                                             ? (statResult.Results[x].Values[i] / (totalListData[i])) * 100
                                             : 0);
                    }
                }
            }

            // The key is used as a column name when writing, so the table needs a
            // BlockedMessagesPerc column.
            var calcResults =
                new Dictionary<string, List<double>>
                    {
                        { "BlockedMessagesPerc", calcListData },
                    };

            // Uses the already fetched result, so the counts and the percentage are written
            // without a second remote call.
            if (!ReportingHelper.IsHistogram(e.GroupBy, e.DataTbl, statResult.ResultDates, statResult.Results))
            {
                // Raw series x is written into column x + 1 of the labelled rows, so the table
                // holds the counts alongside the percentage column.
                for (var x = 0; x < statResult.Results.Length; x++)
                {
                    AdjustRows(e, statResult, x);
                }
            }
            // Writes the BlockedMessagesPerc column, or sums it into histogram buckets when
            // CalcIfHistogramData recognises the grouping.
            return GetDataTableForSystem(e, statResult, calcResults);
        }

        public static DataTable GetVirusesCount(ReportConsoleEventArgs e)
        {
            var types = new[]
                            {
                                ServerStatisticsDataType.VirusesRemoved
                            };

            return GetDataTableForSystem(e, types);
        }

        public static DataTable GetBlackWhiteList(ReportConsoleEventArgs e)
        {
            var types = new[]
                            {
                                ServerStatisticsDataType.MessagesWhitelisted,
                                ServerStatisticsDataType.MessagesBlacklisted,
                            };

            return GetDataTableForSystem(e, types);
        }

        /// <summary>
        /// Returns only the series array of the full result, dropping the period dates.
        /// </summary>
        private static StatisticData2[] GetStatisticsForSystem(ReportConsoleEventArgs e,
                                                                      ServerStatisticsDataType[] types)
        {
            return GetStatisticResultForSystem(e, types).Results;
        }

        /// <summary>
        /// Builds one request for all types over e.DTStart to e.DTStop, with a step derived from
        /// e.GroupBy. While impersonating, the request runs as Global.CurrentAdmin instead of
        /// Global.CurrentUser.
        /// </summary>
        private static StatisticDataResult GetStatisticResultForSystem(ReportConsoleEventArgs e,
                                                                              ServerStatisticsDataType[] types)
        {
            var req = new StatisticData2Request()
            {
                StartDate = e.DTStart,
                EndDate = e.DTStop,
                Step = GetGrouping(e.GroupBy),
                Types = types,
            };

            return HelperClasses.RemoteWrapper.GetStats2(Global.IsImpersonating ? Global.CurrentAdmin : Global.CurrentUser, req);
        }

        /// <summary>
        /// Fetches the series and writes them into e.DataTbl unless ReportingHelper.IsHistogram
        /// returns true, in which case the table is returned as that call left it.
        /// </summary>
        private static DataTable GetDataTableForSystem(ReportConsoleEventArgs e, ServerStatisticsDataType[] types)
        {
            var stats = GetStatisticResultForSystem(e, types);

            if (!ReportingHelper.IsHistogram(e.GroupBy, e.DataTbl, stats.ResultDates, stats.Results))
            {
                var cols = e.DataTbl.Columns.Count;
                var hadRows = e.DataTbl.Rows.Count > 0;
                // The expected series count depends on the table. An empty table needs one column
                // per series, while a table with rows keeps its first column for the period label,
                // so the count is the column count minus one.
                if (e.DataTbl.Rows.Count > 0)
                {
                    cols = e.DataTbl.Columns.Count - 1;
                }
                // The loop runs only when the series count matches exactly. For example, 3 series
                // against a 4-column table with rows fill columns 1 to 3, while 3 series against a
                // 5-column table write nothing.
                for (var x = 0; x < stats.Results.Length && stats.Results.Length == cols; x++)
                {
                    if (hadRows)
                    {
                        AdjustRows(e, stats, x);
                    }
                    else
                    {
                        // With an empty table, the first series adds one row per value, and each
                        // series sets its own column x in those rows.
                        for (var i = 0; i < stats.Results[x].Values.Length; i++)
                        {
                            // The RowState check below tells a new detached row from one already
                            // in the table, so each row is added only once even though later
                            // series reuse it.
                            var newRow = i < e.DataTbl.Rows.Count ? e.DataTbl.Rows[i] : e.DataTbl.NewRow();

                            // assign the next columns
                            newRow[x] = stats.Results[x].Values[i];

                            // add this new row back in
                            if (newRow.RowState == DataRowState.Detached)
                                e.DataTbl.Rows.Add(newRow);
                        }
                    }
                }
            }

            return e.DataTbl;
        }

        /// <summary>
        /// Writes series resultIndex into column resultIndex + 1 of rows whose column 0 holds a
        /// period label, checking each label against stats.ResultDates at the same index. Rows and
        /// values are paired by position. The loop stops at the shorter of the row count and the
        /// value count, and a row whose label names a different period gets "0".
        /// </summary>
        private static void AdjustRows(ReportConsoleEventArgs e, StatisticDataResult stats, int resultIndex)
        {
            int firstDataCol = 1;
            // x stays at resultIndex for the whole loop; only i moves through the rows.
            for (int x = resultIndex, i = 0; i < e.DataTbl.Rows.Count && i < stats.Results[x].Values.Length; i++)
            {
                // For the hourly, daily, weekly and monthly cases the label is parsed with
                // DateTime.Parse under the current culture, so it must be in a format that culture
                // reads.
                var val = e.DataTbl.Rows[i][0].ToString();

                DateTime date = new DateTime();
                switch (e.GroupBy.ToLowerInvariant())
                {
                    case "hourly":
                        date = DateTime.Parse(val);
                        // Only the hour is compared, so a label and a result date on different
                        // days at the same hour still match.
                        if (date.Hour == stats.ResultDates[i].Hour)
                        {
                            e.DataTbl.Rows[i][x + firstDataCol] = stats.Results[x].Values[i];
                        }
                        else
                        {
                            // MUST ASSIGN A VALUE HERE - SSRS Reports use column index not name to
                            // assign a column to a chart Y axis value
                            e.DataTbl.Rows[i][x + firstDataCol] = "0";
                        }
                        break;
                    case "daily":
                        date = DateTime.Parse(val);
                        // Both sides are compared as short date strings, which ignores the time of
                        // day.
                        if (date.Date.ToShortDateString() == stats.ResultDates[i].ToShortDateString())
                        {
                            e.DataTbl.Rows[i][x + firstDataCol] = stats.Results[x].Values[i];
                        }
                        else
                        {
                            // MUST ASSIGN A VALUE HERE - SSRS Reports use column index not name to
                            // assign a column to a chart Y axis value
                            e.DataTbl.Rows[i][x + firstDataCol] = "0";
                        }
                        break;
                    case "weekly":
                        // since this can be off by 1 due to the way we calculate
                        // we need to do some ugly math to figure out if the 
                        // values are slightly off
                        date = DateTime.Parse(val);
                        // Example: a result date on a Wednesday is moved back three days to the
                        // preceding Sunday, and a Sunday stays as it is. The row label must then
                        // equal that Sunday.
                        var dateTime = stats.ResultDates[i];
                        while (dateTime.DayOfWeek != DayOfWeek.Sunday)
                        {
                            dateTime = dateTime.AddDays(-1);
                        }
                        if (date.Date.ToShortDateString() == dateTime.ToShortDateString())
                        {
                            e.DataTbl.Rows[i][x + firstDataCol] = stats.Results[x].Values[i];
                        }
                        else
                        {
                            // MUST ASSIGN A VALUE HERE - SSRS Reports use column index not name to
                            // assign a column to a chart Y axis value
                            e.DataTbl.Rows[i][x + firstDataCol] = "0";
                        }
                        break;
                    case "quarterly":
                        {
                            // Both bounds start at DateTime's default value and stay there if the
                            // label names no quarter, so nearly every result date then falls
                            // outside the range and the cell gets "0".
                            DateTime startDate = new DateTime();
                            DateTime endDate = new DateTime();
                            // Takes everything from two characters after the first 'Q' to the end,
                            // so a label of "Q3 " followed by a year yields that year, which is
                            // trimmed before use. A label without 'Q' gives IndexOf -1, so the
                            // substring starts at index 1.
                            var yearString = val.Substring(val.IndexOf('Q') + 2, val.Length - (val.IndexOf('Q') + 2));
                            // check for Q1
                            if (val.ContainsInvariant("q1"))
                            {
                                // Quarter bounds are parsed as month/day/year under the invariant
                                // culture, so they do not depend on the server culture.
                                startDate = DateTime.Parse("1/1/" + yearString.Trim(), CultureInfo.InvariantCulture);
                                endDate = DateTime.Parse("3/31/" + yearString.Trim(), CultureInfo.InvariantCulture);
                            }
                            // check for Q2
                            else if (val.ContainsInvariant("q2"))
                            {
                                startDate = DateTime.Parse("4/1/" + yearString.Trim(), CultureInfo.InvariantCulture);
                                endDate = DateTime.Parse("6/30/" + yearString.Trim(), CultureInfo.InvariantCulture);
                            }
                            // check for Q3
                            else if (val.ContainsInvariant("q3"))
                            {
                                startDate = DateTime.Parse("7/1/" + yearString.Trim(), CultureInfo.InvariantCulture);
                                endDate = DateTime.Parse("9/30/" + yearString.Trim(), CultureInfo.InvariantCulture);
                            }
                            // check for Q4
                            else if (val.ContainsInvariant("q4"))
                            {
                                startDate = DateTime.Parse("10/1/" + yearString.Trim(), CultureInfo.InvariantCulture);
                                endDate = DateTime.Parse("12/31/" + yearString.Trim(), CultureInfo.InvariantCulture);
                            }
                            // The start bound is inclusive and the range runs to the end of the
                            // quarter's last day.
                            if (stats.ResultDates[i] >= startDate && stats.ResultDates[i] < endDate.AddDays(1))
                            {
                                e.DataTbl.Rows[i][x + firstDataCol] = stats.Results[x].Values[i];
                            }
                            else
                            {
                                // MUST ASSIGN A VALUE HERE - SSRS Reports use column index not name to
                                // assign a column to a chart Y axis value
                                e.DataTbl.Rows[i][x + firstDataCol] = "0";
                            }
                            break;
                        }
                    case "monthly":
                        date = DateTime.Parse(val);
                        // Month and year are both compared, so the same month in another year does
                        // not match.
                        if (date.Month == stats.ResultDates[i].Month && date.Year == stats.ResultDates[i].Year)
                        {
                            e.DataTbl.Rows[i][x + firstDataCol] = stats.Results[x].Values[i];
                        }
                        else
                        {
                            // MUST ASSIGN A VALUE HERE - SSRS Reports use column index not name to
                            // assign a column to a chart Y axis value
                            e.DataTbl.Rows[i][x + firstDataCol] = "0";
                        }
                        break;
                    // Any other grouping writes the value by position with no date check.
                    default:
                        // MUST ASSIGN A VALUE HERE - SSRS Reports use column index not name to
                        // assign a column to a chart Y axis value
                        e.DataTbl.Rows[i][x + firstDataCol] = stats.Results[x].Values[i];
                        break;
                }
            }
        }

        /// <summary>
        /// Writes each derived list into the column named by its key, unless CalcIfHistogramData
        /// handled the grouping as a histogram.
        /// </summary>
        private static DataTable GetDataTableForSystem(ReportConsoleEventArgs e, StatisticDataResult stats, Dictionary<string, List<double>> calcResults)
        {
            if (!CalcIfHistogramData(e, stats, calcResults))
            {
                foreach (var kvp in calcResults)
                {
                    var usedData = kvp.Value;
                    // Each AdjustRows call rewrites the whole named column with the same values,
                    // so the number of passes does not change the result. With zero rows or an
                    // empty list, the column is not written at all.
                    for (var i = 0; i < e.DataTbl.Rows.Count && i < usedData.Count; i++)
                    {
                        AdjustRows(e, stats, kvp.Value, kvp.Key);
                    }
                }
            }

            return e.DataTbl;
        }

        /// <summary>
        /// Uses the same period matching as the index-based overload, but writes usedData[i] into
        /// the named column. It indexes usedData and stats.ResultDates by row without a length
        /// check, so both must have at least as many entries as the table has rows.
        /// </summary>
        private static void AdjustRows(ReportConsoleEventArgs e, StatisticDataResult stats, List<double> usedData, string colName)
        {
            for (var i = 0; i < e.DataTbl.Rows.Count; i++)
            {
                // Column 0 must hold the period label as text that parses for the chosen grouping.
                var val = e.DataTbl.Rows[i][0].ToString();

                DateTime date = new DateTime();
                switch (e.GroupBy.ToLowerInvariant())
                {
                    case "hourly":
                        date = DateTime.Parse(val);
                        if (date.Hour == stats.ResultDates[i].Hour)
                        {
                            e.DataTbl.Rows[i][colName] = usedData[i];
                        }
                        else
                        {
                            // MUST ASSIGN A VALUE HERE - SSRS Reports use column index not name to
                            // assign a column to a chart Y axis value
                            e.DataTbl.Rows[i][colName] = "0";
                        }
                        break;
                    case "daily":
                        date = DateTime.Parse(val);
                        if (date.Date.ToShortDateString() == stats.ResultDates[i].ToShortDateString())
                        {
                            e.DataTbl.Rows[i][colName] = usedData[i];
                        }
                        else
                        {
                            // MUST ASSIGN A VALUE HERE - SSRS Reports use column index not name to
                            // assign a column to a chart Y axis value
                            e.DataTbl.Rows[i][colName] = "0";
                        }
                        break;
                    case "weekly":
                        // since this can be off by 1 due to the way we calculate
                        // we need to do some ugly math to figure out if the 
                        // values are slightly off
                        date = DateTime.Parse(val);
                        // The result date is rolled back to Sunday before comparing, as in the
                        // index-based overload, so a label on any other weekday never matches.
                        var dateTime = stats.ResultDates[i];
                        while (dateTime.DayOfWeek != DayOfWeek.Sunday)
                        {
                            dateTime = dateTime.AddDays(-1);
                        }
                        if (date.Date.ToShortDateString() == dateTime.ToShortDateString())
                        {
                            e.DataTbl.Rows[i][colName] = usedData[i];
                        }
                        else
                        {
                            // MUST ASSIGN A VALUE HERE - SSRS Reports use column index not name to
                            // assign a column to a chart Y axis value
                            e.DataTbl.Rows[i][colName] = "0";
                        }
                        break;
                    case "quarterly":
                        {
                            DateTime startDate = new DateTime();
                            DateTime endDate = new DateTime();
                            var yearString = val.Substring(val.IndexOf('Q') + 2, val.Length - (val.IndexOf('Q') + 2));
                            // check for Q1
                            if (val.ContainsInvariant("q1"))
                            {
                                startDate = DateTime.Parse("1/1/" + yearString.Trim(), CultureInfo.InvariantCulture);
                                endDate = DateTime.Parse("3/31/" + yearString.Trim(), CultureInfo.InvariantCulture);
                            }
                            // check for Q2
                            else if (val.ContainsInvariant("q2"))
                            {
                                startDate = DateTime.Parse("4/1/" + yearString.Trim(), CultureInfo.InvariantCulture);
                                endDate = DateTime.Parse("6/30/" + yearString.Trim(), CultureInfo.InvariantCulture);
                            }
                            // check for Q3
                            else if (val.ContainsInvariant("q3"))
                            {
                                startDate = DateTime.Parse("7/1/" + yearString.Trim(), CultureInfo.InvariantCulture);
                                endDate = DateTime.Parse("9/30/" + yearString.Trim(), CultureInfo.InvariantCulture);
                            }
                            // check for Q4
                            else if (val.ContainsInvariant("q4"))
                            {
                                startDate = DateTime.Parse("10/1/" + yearString.Trim(), CultureInfo.InvariantCulture);
                                endDate = DateTime.Parse("12/31/" + yearString.Trim(), CultureInfo.InvariantCulture);
                            }
                            // The bounds come from the same quarter rules as above, so a label
                            // that names no quarter also leads to "0".
                            if (stats.ResultDates[i] >= startDate && stats.ResultDates[i] < endDate.AddDays(1))
                            {
                                e.DataTbl.Rows[i][colName] = usedData[i];
                            }
                            else
                            {
                                // MUST ASSIGN A VALUE HERE - SSRS Reports use column index not name to
                                // assign a column to a chart Y axis value
                                e.DataTbl.Rows[i][colName] = "0";
                            }
                            break;
                        }
                    case "monthly":
                        date = DateTime.Parse(val);
                        if (date.Month == stats.ResultDates[i].Month && date.Year == stats.ResultDates[i].Year)
                        {
                            e.DataTbl.Rows[i][colName] = usedData[i];
                        }
                        else
                        {
                            // MUST ASSIGN A VALUE HERE - SSRS Reports use column index not name to
                            // assign a column to a chart Y axis value
                            e.DataTbl.Rows[i][colName] = "0";
                        }
                        break;
                    default:
                        // MUST ASSIGN A VALUE HERE - SSRS Reports use column index not name to
                        // assign a column to a chart Y axis value
                        e.DataTbl.Rows[i][colName] = usedData[i];
                        break;
                }
            }
        }

        /// <summary>
        /// Sums derived values into fixed buckets when e.GroupBy is hourday, dayweek or monthyear
        /// and the table has the matching 24, 7 or 12 rows, and returns true in that case. Any
        /// other grouping or row count returns false, so the caller writes per-period values
        /// instead.
        /// </summary>
        private static bool CalcIfHistogramData(ReportConsoleEventArgs e, StatisticDataResult result, Dictionary<string, List<double>> calcResults)
        {
            bool addedHisto = false;
            switch (e.GroupBy.ToLowerInvariant())
            {
                case "hourday":
                    // A mismatched row count returns false at once, before anything is summed.
                    if (e.DataTbl.Rows.Count != 24) return false;
                    {
                        addedHisto = true;
                        // Walks every period date and, for each derived list, adds that period's
                        // value to the bucket chosen by the date.
                        for (var i = 0; i < result.ResultDates.Length; i++)
                        {
                            foreach (var calcResult in calcResults)
                            {
                                var currList = calcResult.Value;
                                // A list shorter than ResultDates is skipped entirely, so a
                                // derived series is either summed for every period or not at all.
                                if (currList.Count >= result.ResultDates.Length)
                                {
                                    // add these results together
                                    var value = e.DataTbl.Rows[result.ResultDates[i].Hour][calcResult.Key];

                                    // A null or empty cell starts the sum at 0. DBNull.Value
                                    // prints as an empty string, so a fresh cell also counts as 0.
                                    double valueTotaled = value == null || value.ToString() == "" ? 0 : double.Parse(value.ToString());

                                    valueTotaled += currList[i];

                                    // The row index is the hour of the result date, 0 to 23. Two
                                    // results at 09:00 on different days with 0.1 and 0.2 add up
                                    // to 0.3 in row 9.
                                    e.DataTbl.Rows[result.ResultDates[i].Hour][calcResult.Key] = valueTotaled;
                                }
                            }
                        }
                    }
                    break;
                case "dayweek":
                    // Seven rows are required, one per weekday.
                    if (e.DataTbl.Rows.Count != 7) return false;
                    {
                        addedHisto = true;
                        for (var i = 0; i < result.ResultDates.Length; i++)
                        {
                            foreach (var calcResult in calcResults)
                            {
                                var currList = calcResult.Value;
                                if (currList.Count >= result.ResultDates.Length)
                                {
                                    // add these results together
                                    var value = e.DataTbl.Rows[(int)result.ResultDates[i].DayOfWeek][calcResult.Key];

                                    double valueTotaled = value == null || value.ToString() == "" ? 0 : double.Parse(value.ToString());

                                    valueTotaled += currList[i];

                                    // DayOfWeek maps Sunday to 0 through Saturday to 6, so row 0
                                    // is the Sunday bucket.
                                    e.DataTbl.Rows[(int)result.ResultDates[i].DayOfWeek][calcResult.Key] = valueTotaled;
                                }
                            }
                        }
                    }
                    break;
                case "monthyear":
                    // Twelve rows are required, one per month. A range spanning several years adds
                    // the same month of each year into one row.
                    if (e.DataTbl.Rows.Count != 12) return false;
                    {
                        addedHisto = true;
                        for (var i = 0; i < result.ResultDates.Length; i++)
                        {
                            foreach (var calcResult in calcResults)
                            {
                                var currList = calcResult.Value;
                                if (currList.Count >= result.ResultDates.Length)
                                {
                                    // add these results together
                                    var value = e.DataTbl.Rows[result.ResultDates[i].Month - 1][calcResult.Key];

                                    double valueTotaled = value == null || value.ToString() == "" ? 0 : double.Parse(value.ToString());

                                    valueTotaled += currList[i];

                                    // Months run 1 to 12, so subtracting 1 makes January row 0 and
                                    // December row 11.
                                    e.DataTbl.Rows[result.ResultDates[i].Month - 1][calcResult.Key] = valueTotaled;
                                }
                            }
                        }
                    }
                    break;
            }
            // True means a histogram grouping was recognised, even if no list was long enough to
            // add anything.
            return addedHisto;
        }
    }
}
