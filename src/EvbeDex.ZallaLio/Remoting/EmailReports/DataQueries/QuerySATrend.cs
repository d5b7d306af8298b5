/*
 * Builds the tables behind trend reports. It asks the remote server for time series of chosen
 * statistic types and writes them into the caller's table, e.DataTbl. Each public method picks an
 * ordered list of types and passes it to GetDataTableForSystem. That method fetches the series
 * through GetStatisticResultForSystem, then either folds them into hour-of-day, day-of-week or
 * month-of-year buckets (CalcIfHistogramData) or writes them period by period (AdjustRows, or new
 * rows when the table is empty). The two percentage methods compute ratios per period themselves
 * and pass them, keyed by column name, to the dictionary overloads. Every path changes and returns
 * the same DataTable from the event args, so the caller must prepare its columns, and any label
 * rows, before the call.
 */
#region

using EvbeDex.Common.TimeZone;
using System;
using EvbeDex.ZallaLio.MailServer_2._0;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using ZallaLio.RemoteInterface.DataClasses;


#endregion

namespace EvbeDex.ZallaLio.Remoting.EmailReports.DataQueries
{
    /// <summary>
    /// Every member is static and works only on the event args passed in, so nothing is kept
    /// between calls and each call fetches its statistics again.
    /// </summary>
    public class QuerySATrend : QueryBase
    {
        #region PUB_METHODS

        /// <summary>
        /// The array order sets the column order. The series at index k lands in value column k,
        /// which sits after the label column when the table already has rows. For anything to be
        /// written, the table needs exactly seven value columns here.
        /// </summary>
        public static DataTable GetServerStatus(ReportConsoleEventArgs e)
        {
            var types = new[]
                            {
                                StatisticData2Type.ConnectionsTotal,
                                StatisticData2Type.ConnectionsIMAP,
                                StatisticData2Type.ConnectionsIMAPSecure,
                                StatisticData2Type.ConnectionsPOPSecure,
                                StatisticData2Type.ConnectionsPOP,
                                StatisticData2Type.ConnectionsSMTP,
                                StatisticData2Type.ConnectionsHTTP
                            };
            // All plain methods follow this path: fetch the series, try the histogram buckets, and
            // otherwise write period by period into e.DataTbl.
            return GetDataTableForSystem(e, types);
        }

        /// <summary>
        /// Four series, so four value columns are required besides the label column when rows
        /// exist.
        /// </summary>
        public static DataTable GetMessageTraffic(ReportConsoleEventArgs e)
        {
            StatisticData2Type[] types =
                    new[]
                        {
                            StatisticData2Type.MessagesAccepted, StatisticData2Type.MessagesSent,
                            StatisticData2Type.MessagesDelivered, StatisticData2Type.MessagesBlocked
                        };
            return GetDataTableForSystem(e, types);
        }

        public static DataTable GetMessageData(ReportConsoleEventArgs e)
        {
            // Only two series here, so the table must offer exactly two value columns for anything
            // to be filled.
            StatisticData2Type[] types = new[] { StatisticData2Type.MessageSizeIn, StatisticData2Type.MessageSizeOut };
            return GetDataTableForSystem(e, types);
        }

        /// <summary>
        /// The three throttling series fill three value columns in the order listed.
        /// </summary>
        public static DataTable GetThrottledMsgCon(ReportConsoleEventArgs e)
        {
            StatisticData2Type[] types =
                 new[]
                        {
                            StatisticData2Type.ThrottledMessagesSentSMTP,
                            StatisticData2Type.ThrottledConnectionsViolatedSMTP,
                            StatisticData2Type.ThrottledMessagesViolationSMTP
                        };
            return GetDataTableForSystem(e, types);
        }
        
        public static DataTable GetThrottleViolations(ReportConsoleEventArgs e)
        {
            StatisticData2Type[] types =
                new[]
                        {
                            StatisticData2Type.ThrottleViolationsDomain, StatisticData2Type.ThrottleViolationsIP,
                            StatisticData2Type.ThrottleViolationsUser
                        };
            return GetDataTableForSystem(e, types);
        }

        public static DataTable GetPriorityBandwidth(ReportConsoleEventArgs e)
        {
            // Ten series, one per priority level from 0 to 8 plus the user level, so the table
            // needs ten value columns in this order.
            StatisticData2Type[] types =
                new[]
                    {
                        StatisticData2Type.Priority0BCONN, StatisticData2Type.Priority1BCONN,
                        StatisticData2Type.Priority2BCONN, StatisticData2Type.Priority3BCONN,
                        StatisticData2Type.Priority4BCONN, StatisticData2Type.Priority5BCONN,
                        StatisticData2Type.Priority6BCONN, StatisticData2Type.Priority7BCONN,
                        StatisticData2Type.Priority8BCONN, StatisticData2Type.PriorityUserBCONN
                    };
            return GetDataTableForSystem(e, types);
        }

        public static DataTable GetPriorityTraffic(ReportConsoleEventArgs e)
        {
            StatisticData2Type[] types =
                new[]
                    {
                        StatisticData2Type.Priority0CONN, StatisticData2Type.Priority1CONN,
                        StatisticData2Type.Priority2CONN, StatisticData2Type.Priority3CONN,
                        StatisticData2Type.Priority4CONN, StatisticData2Type.Priority5CONN,
                        StatisticData2Type.Priority6CONN, StatisticData2Type.Priority7CONN,
                        StatisticData2Type.Priority8CONN, StatisticData2Type.PriorityUserCONN
                    };
            return GetDataTableForSystem(e, types);
        }
        
        public static DataTable GetSMTPInUsage(ReportConsoleEventArgs e)
        {
            StatisticData2Type[] types =
                new[]
                        {
                            StatisticData2Type.IncomingConnections, StatisticData2Type.IncomingSessions,
                            StatisticData2Type.IncomingSessionsActiveMax, StatisticData2Type.IncomingSessionsMax
                        };
            return GetDataTableForSystem(e, types);
        }

        public static DataTable GetSMTPInErrors(ReportConsoleEventArgs e)
        {
            // IncomingSessionsMax also appears in GetSMTPInUsage; it is fetched again here as part
            // of this request.
            var types =
                new[]
                    {
                        StatisticData2Type.IncomingSessionsMax, StatisticData2Type.ConnectionsRejectedPerSecondInbound,
                        StatisticData2Type.NumberOfProcessingErrors
                    };
            return GetDataTableForSystem(e, types);
        }

        public static DataTable GetSMTPOutUsage(ReportConsoleEventArgs e)
        {
            StatisticData2Type[] types =
                new[]
                    {
                        StatisticData2Type.OutgoingSessions, StatisticData2Type.OutgoingSessionsActiveMax,
                        StatisticData2Type.OutgoingSessionsMax
                    };
            return GetDataTableForSystem(e, types);
        }

        public static DataTable GetSMTPOutErrors(ReportConsoleEventArgs e)
        {
            // Two series, written in the order failures then delayed.
            var types = new[] { StatisticData2Type.OutgoingSessionFailures, StatisticData2Type.NumberOfEmailsDelayed };
            return GetDataTableForSystem(e, types);
        }

        public static DataTable GetPOPUsage(ReportConsoleEventArgs e)
        {
            StatisticData2Type[] types =
                new[]
                    {
                        StatisticData2Type.POPConnections, StatisticData2Type.POPSessions,
                        StatisticData2Type.POPSessionsActiveMax, StatisticData2Type.POPSessionsMax
                    };
            return GetDataTableForSystem(e, types);
        }

        public static DataTable GetPOPErrors(ReportConsoleEventArgs e)
        {
            // POPSessionsMax is shared with GetPOPUsage and is requested again here.
            var types = new[] { StatisticData2Type.POPSessionsMax, StatisticData2Type.POPConnectionsRejected, StatisticData2Type.POPProcessingErrors };
            return GetDataTableForSystem(e, types);
        }

        public static DataTable GetIMAPUsage(ReportConsoleEventArgs e)
        {
            StatisticData2Type[] types =
                new[]
                    {
                        StatisticData2Type.IMAPConnections, StatisticData2Type.IMAPSessions,
                        StatisticData2Type.IMAPSessionsActiveMax, StatisticData2Type.IMAPSessionsMax
                    };
            return GetDataTableForSystem(e, types);
        }

        public static DataTable GetIMAPErrors(ReportConsoleEventArgs e)
        {
            // IMAPSessionsMax is shared with GetIMAPUsage and is requested again here.
            var types = new[] { StatisticData2Type.IMAPSessionsMax, StatisticData2Type.IMAPConnectionsRejected, StatisticData2Type.IMAPProcessingErrors };
            return GetDataTableForSystem(e, types);
        }

        public static DataTable GetSpamAssassin(ReportConsoleEventArgs e)
        {
            var types =
                      new[]
                        {
                            StatisticData2Type.SpamAssassinTime, StatisticData2Type.SpamAssassinHitRate,
                            StatisticData2Type.SpamAssassinTotalTime
                        };
            return GetDataTableForSystem(e, types);
        }

        public static DataTable GetSMTPOutCon(ReportConsoleEventArgs e)
        {
            // OutgoingSessionsActiveMax and OutgoingSessionsMax are also part of GetSMTPOutUsage,
            // and here they are followed by the attempts count.
            StatisticData2Type[] types =
                      new[]
                        {
                            StatisticData2Type.OutgoingSessionsActiveMax, StatisticData2Type.OutgoingSessionsMax,
                            StatisticData2Type.OutgoingSessionAttempts
                        };
            return GetDataTableForSystem(e, types);
        }

        public static DataTable GetClamAV(ReportConsoleEventArgs e)
        {
            StatisticData2Type[] types =
                      new[]
                        {
                            StatisticData2Type.ClamAVTime, StatisticData2Type.ClamAVHitRate,
                            StatisticData2Type.ClamAVTotalTime
                        };
            return GetDataTableForSystem(e, types);
        }

        public static DataTable GetIncSpamCounts(ReportConsoleEventArgs e)
        {
            // MessagesDelivered is requested alongside the three score bands as a fourth column of
            // raw counts. GetIncSpamPerc, by contrast, divides the bands by MessagesAccepted.
            StatisticData2Type[] types =
                      new[]
                        {
                            StatisticData2Type.SpamAssassinScoreLow,
                            StatisticData2Type.SpamAssassinScoreMedium,
                            StatisticData2Type.SpamAssassinScoreHigh,
                            StatisticData2Type.MessagesDelivered
                        };
            return GetDataTableForSystem(e, types);
        }

        public static DataTable GetOutSpamCounts(ReportConsoleEventArgs e)
        {
            // A single series, so the table needs exactly one value column.
            StatisticData2Type[] types = new[] { StatisticData2Type.MessagesBlocked };
            return GetDataTableForSystem(e, types);
        }

        /// <summary>
        /// Returns each score band as a fraction of the messages accepted in the same period, not
        /// multiplied by 100. For example, 50 low-score messages out of 200 accepted give 0.25.
        /// </summary>
        public static DataTable GetIncSpamPerc(ReportConsoleEventArgs e)
        {
            var types =
                      new[]
                        {
                            StatisticData2Type.MessagesAccepted, StatisticData2Type.SpamAssassinScoreLow,
                            StatisticData2Type.SpamAssassinScoreMedium, StatisticData2Type.SpamAssassinScoreHigh
                        };
            // The raw series are fetched directly rather than through GetDataTableForSystem,
            // because the ratios must be computed before anything is written to the table.
            StatisticDataResult stats = GetStatisticResultForSystem(e, types);
            var lowSpamTot = new List<double>();
            var medSpamTot = new List<double>();
            var hiSpamTot = new List<double>();
            var totSpamTot = new List<double>();
            int msgAccTot = 0;
            var msgAcc = new List<int>();
            // Series are walked in the order the server returns them. Values inside a series line
            // up by position, so counter is the period index shared by all four types.
            for (int i = 0; i < stats.results.Length; i++)
            {
                for (int counter = 0; counter < stats.results[i].values.Length; counter++)
                {
                    // Each spam value is divided by the MessagesAccepted value of the same period,
                    // so that series must come back before the spam series.
                    if (stats.results[i].type == StatisticData2Type.MessagesAccepted)
                        msgAcc.Add(stats.results[i].values[counter]);
                    // A period with no accepted count, or a count of zero, gives a ratio of 0
                    // instead of a division by zero.
                    msgAccTot = counter < msgAcc.Count ? msgAcc[counter] : 0;
                    if (stats.results[i].type == StatisticData2Type.SpamAssassinScoreLow)
                        lowSpamTot.Add(msgAccTot != 0 ? (double)stats.results[i].values[counter] / msgAccTot : 0);
                    if (stats.results[i].type == StatisticData2Type.SpamAssassinScoreMedium)
                        medSpamTot.Add(msgAccTot != 0 ? (double)stats.results[i].values[counter] / msgAccTot : 0);
                    if (stats.results[i].type == StatisticData2Type.SpamAssassinScoreHigh)
                        hiSpamTot.Add(msgAccTot != 0 ? (double)stats.results[i].values[counter] / msgAccTot : 0);
                }
            }
            // Sums the three bands per period, which requires the medium and high lists to be at
            // least as long as the low list. For bands of 0.25, 0.10 and 0.05 the total is 0.40.
            for (int i = 0; i < lowSpamTot.Count; i++)
                totSpamTot.Add(lowSpamTot[i] + medSpamTot[i] + hiSpamTot[i]);

            // The keys are also column names: the dictionary overloads write each list into the
            // table column with exactly that name.
            var percentageResultsToUse = new Dictionary<string, List<double>>();
            percentageResultsToUse.Add("LowSpamPerc", lowSpamTot);
            percentageResultsToUse.Add("MedSpamPerc", medSpamTot);
            percentageResultsToUse.Add("HighSpamPerc", hiSpamTot);
            percentageResultsToUse.Add("TotalSpamPerc", totSpamTot);
            return GetDataTableForSystem(e, stats, percentageResultsToUse);
        }

        public static DataTable GetOutSpamPerc(ReportConsoleEventArgs e)
        {
            // Uses the same scheme as GetIncSpamPerc, with MessagesSent as the divisor. The
            // MessagesSent series must come back before MessagesBlocked, otherwise every ratio is
            // 0.
            var types = new[] { StatisticData2Type.MessagesSent, StatisticData2Type.MessagesBlocked };
            StatisticDataResult stats = GetStatisticResultForSystem(e, types);
            var blockedPerc = new List<double>();
            int msgAccTot = 0;
            var msgSent = new List<int>();
            for (int i = 0; i < stats.results.Length; i++)
            {
                for (int counter = 0; counter < stats.results[i].values.Length; counter++)
                {
                    if (stats.results[i].type == StatisticData2Type.MessagesSent)
                        msgSent.Add(stats.results[i].values[counter]);
                    // msgAccTot holds the MessagesSent value for this period, or 0 when there is
                    // none. For example, 10 blocked against 400 sent stores 0.025.
                    msgAccTot = counter < msgSent.Count ? msgSent[counter] : 0;
                    if (stats.results[i].type == StatisticData2Type.MessagesBlocked)
                        blockedPerc.Add(msgAccTot != 0 ? (double)stats.results[i].values[counter] / msgAccTot : 0);

                }
            }

            var percentageResultsToUse = new Dictionary<string, List<double>>();
            percentageResultsToUse.Add("BlockedMessagesPerc", blockedPerc);

            // The stats object is passed along so its resultDates can be checked against the row
            // labels when the ratios are written.
            return GetDataTableForSystem(e, stats, percentageResultsToUse);
        }

        public static DataTable GetGreyListing(ReportConsoleEventArgs e)
        {
            StatisticData2Type[] types =
                      new[]
                        {
                            StatisticData2Type.GreylistingDelayed, StatisticData2Type.GreylistingPassed,
                            StatisticData2Type.GreylistingSaved
                        };
            return GetDataTableForSystem(e, types);
        }

        public static DataTable GetVirusesCount(ReportConsoleEventArgs e)
        {
            StatisticData2Type[] types = new[] { StatisticData2Type.VirusCaughtClamAV};
            return GetDataTableForSystem(e, types);
        }

        public static DataTable GetIDS(ReportConsoleEventArgs e)
        {
            StatisticData2Type[] types =
                      new[]
                        {
                            StatisticData2Type.IDSHits, StatisticData2Type.IDSMessagesBlocked,
                            StatisticData2Type.IDSRulesTriggered
                        };
            return GetDataTableForSystem(e, types);
        }

        public static DataTable GetBlackWhiteList(ReportConsoleEventArgs e)
        {
            StatisticData2Type[] types =
                      new[]
                        {
                            StatisticData2Type.MessagesBlacklisted, StatisticData2Type.MessagesWhitelisted
                        };
            return GetDataTableForSystem(e, types);
        }
        #endregion

        #region PRIVATE_METHODS
        /// <summary>
        /// Returns only the per-type series and drops resultDates, so the values can no longer be
        /// matched to periods by date.
        /// </summary>
        static StatisticData2[] GetStatisticsForSystem(ReportConsoleEventArgs e, StatisticData2Type[] types)
        {
            StatisticDataResult statistics = GetStatisticResultForSystem(e, types);
            return statistics.results;
        }

        private static StatisticDataResult GetStatisticResultForSystem(ReportConsoleEventArgs e, StatisticData2Type[] types)
        {
            // DTStart and DTStop are taken to be in the time zone returned here and are converted
            // to UTC for the request.
            var tzNow = TimeZoneImporter.GetCurrentTimeZone();

            var statRequest = new StatisticData2Request();
            statRequest.startDate = tzNow.ConvertToUtc(e.DTStart);
            statRequest.endDate = tzNow.ConvertToUtc(e.DTStop);
            // GetGrouping, from the QueryBase base class, turns the GroupBy text into the request
            // step.
            statRequest.step = GetGrouping(e.GroupBy);
            statRequest.types = types;

            // The code below treats results as one series per type, each tagged with its type and
            // holding a values array. It treats resultDates as the date of each value index,
            // shared by every series.
            StatisticDataResult statsToAdjust = RemoteWrapper.remServers.GetStats2("", statRequest);
            return statsToAdjust;
        }

        /// <summary>
        /// Histogram groupings are tried first. Only if they do not apply are the series written
        /// period by period.
        /// </summary>
        private static DataTable GetDataTableForSystem(ReportConsoleEventArgs e, StatisticData2Type[] types)
        {
            StatisticDataResult statsToAdjust = GetStatisticResultForSystem(e, types);
            if (!CalcIfHistogramData(e, statsToAdjust))
            {
                // With existing rows, the first column holds the period label, so one fewer column
                // is left for values. An empty table has no label column in use, and values start
                // at column 0.
                int loopCount = e.DataTbl.Columns.Count;
                bool hadRows = e.DataTbl.Rows.Count > 0;
                if (e.DataTbl.Rows.Count > 0)
                    loopCount = e.DataTbl.Columns.Count - 1;

                // The number of series must equal that column count exactly, otherwise the loop
                // never runs and the table comes back unchanged. For example, a 4-column table
                // with rows accepts 3 series but not 4.
                for (int counter = 0; counter < statsToAdjust.results.Length &&
                                      statsToAdjust.results.Length == loopCount; counter++)
                {
                    if (hadRows)
                    {
                        AdjustRows(e, statsToAdjust, counter);
                    }
                    else
                    {
                        for (int result = 0; result < statsToAdjust.results[counter].values.Length; result++)
                        {
                            // The first series creates the rows, and later series find them by
                            // position and fill their own column. A new row stays detached until
                            // added, and the RowState check uses that to add it only once.
                            DataRow row = result < e.DataTbl.Rows.Count ? e.DataTbl.Rows[result] : e.DataTbl.NewRow();
                            row[counter] = statsToAdjust.results[counter].values[result];
                            if (row.RowState == DataRowState.Detached)
                                e.DataTbl.Rows.Add(row);
                        }
                    }
                }
            }
            return e.DataTbl;
        }

        /// <summary>
        /// Writes series resultIndex into value column resultIndex + 1 of the existing rows,
        /// pairing row j with value j by position. The row label only confirms that pairing: if it
        /// does not match the period of resultDates[j] under the current grouping, the cell gets
        /// "0" and no search is made for the right value.
        /// </summary>
        private static void AdjustRows(ReportConsoleEventArgs e, StatisticDataResult stats, int resultIndex)
        {
            int startOfResultValues = 1;
            // Stops at the shorter of the table and the series, so any extra rows keep whatever
            // they held.
            for (int i = resultIndex, j = 0; j < e.DataTbl.Rows.Count && j < stats.results[i].values.Length; j++)
            {
                // Column 0 holds the period label as text. For the date groupings below, it is
                // parsed with the current culture.
                var currentDate = e.DataTbl.Rows[j][0].ToString();
                var entryDate = new DateTime();
                switch (e.GroupBy.ToLowerInvariant())
                {
                    case "hourly":
                        entryDate = DateTime.Parse(currentDate);
                        // Only the hour is compared, so 13:00 on different days still counts as a
                        // match.
                        if (entryDate.Hour == stats.resultDates[j].Hour)
                            e.DataTbl.Rows[j][i + startOfResultValues] = stats.results[i].values[j];
                        else
                            e.DataTbl.Rows[j][i + startOfResultValues] = "0";
                        break;
                    case "daily":
                        entryDate = DateTime.Parse(currentDate);
                        // Comparing short date strings ignores the time part on both sides.
                        if (entryDate.Date.ToShortDateString() == stats.resultDates[j].ToShortDateString())
                            e.DataTbl.Rows[j][i + startOfResultValues] = stats.results[i].values[j];
                        else
                            e.DataTbl.Rows[j][i + startOfResultValues] = "0";
                        break;
                    case "weekly":
                        entryDate = DateTime.Parse(currentDate);
                        // Weekly rows are labelled by their Sunday. A result dated on a Wednesday
                        // is walked back three days and compared with that Sunday.
                        DateTime tempDay = stats.resultDates[j];
                        while (tempDay.DayOfWeek != DayOfWeek.Sunday)
                            tempDay = tempDay.AddDays(-1);
                        if (entryDate.Date.ToShortDateString() == tempDay.ToShortDateString())
                            e.DataTbl.Rows[j][i + startOfResultValues] = stats.results[i].values[j];
                        else
                            e.DataTbl.Rows[j][i + startOfResultValues] = "0";
                        break;
                    case "monthly":
                        entryDate = DateTime.Parse(currentDate);
                        // Month and year must both agree, so March of two different years does not
                        // match.
                        if (entryDate.Month == stats.resultDates[j].Month && entryDate.Year == stats.resultDates[j].Year)
                            e.DataTbl.Rows[j][i + startOfResultValues] = stats.results[i].values[j];
                        else
                            e.DataTbl.Rows[j][i + startOfResultValues] = "0";
                        break;
                    case "quarterly":
                        DateTime qStartDate = new DateTime();
                        DateTime qEndDate = new DateTime();
                        // Quarter labels are read as 'Q', its digit, and then the year. For
                        // example, "Q3 2021" yields " 2021", which is trimmed below.
                        var year = currentDate.Substring((currentDate.IndexOf('Q') + 2),
                                            (currentDate.Length - (currentDate.IndexOf('Q') + 2)));
                        if (currentDate.ToLowerInvariant().Contains("q1"))
                        {
                            // The bounds are built in month/day/year form with the invariant
                            // culture, so they do not depend on the machine's date format.
                            qStartDate = DateTime.Parse("1/1/" + year.Trim(), CultureInfo.InvariantCulture);
                            qEndDate = DateTime.Parse("3/31/" + year.Trim(), CultureInfo.InvariantCulture);
                        }
                        else if (currentDate.ToLowerInvariant().Contains("q2"))
                        {
                            qStartDate = DateTime.Parse("4/1/" + year.Trim(), CultureInfo.InvariantCulture);
                            qEndDate = DateTime.Parse("6/30/" + year.Trim(), CultureInfo.InvariantCulture);
                        }
                        else if (currentDate.ToLowerInvariant().Contains("q3"))
                        {
                            qStartDate = DateTime.Parse("7/1/" + year.Trim(), CultureInfo.InvariantCulture);
                            qEndDate = DateTime.Parse("9/30/" + year.Trim(), CultureInfo.InvariantCulture);
                        }
                        else if (currentDate.ToLowerInvariant().Contains("q4"))
                        {
                            qStartDate = DateTime.Parse("10/1/" + year.Trim(), CultureInfo.InvariantCulture);
                            qEndDate = DateTime.Parse("12/31/" + year.Trim(), CultureInfo.InvariantCulture);
                        }
                        // The end bound is extended by one day so any time on the quarter's last
                        // day counts. A label with no recognised quarter leaves both bounds at
                        // DateTime.MinValue, and the cell becomes "0".
                        if (stats.resultDates[j] >= qStartDate && stats.resultDates[j] < qEndDate.AddDays(1))
                            e.DataTbl.Rows[j][i + startOfResultValues] = stats.results[i].values[j];
                        else
                            e.DataTbl.Rows[j][i + startOfResultValues] = "0";
                        break;
                    default:
                        // Any other grouping copies the value by position with no date check.
                        e.DataTbl.Rows[j][i + startOfResultValues] = stats.results[i].values[j];
                        break;
                }
            }

        }

        /// <summary>
        /// Handles the three histogram groupings by adding every period's values into a fixed
        /// bucket row, and returns true when it did so. It returns false for any other grouping, or
        /// when the table lacks the expected bucket row count, so the caller falls back to writing
        /// period by period.
        /// </summary>
        private static bool CalcIfHistogramData(ReportConsoleEventArgs e, StatisticDataResult result)
        {
            int startOfResultValues = 1;
            var histConversionDone = false;
            switch (e.GroupBy.ToLowerInvariant())
            {
                case "hourday":
                    if (e.DataTbl.Rows.Count != 24) return false;
                    histConversionDone = true;
                    for (int i = 0; i < result.resultDates.Length; i++)
                    {
                        for (int j = 0; j < result.results.Length; j++)
                        {
                            // The row index is the hour of the period's date, so over two days the
                            // 13:00 values of both days add up in row 13. Series j goes to column
                            // j + 1, past the label.
                            object valueToStart = e.DataTbl.Rows[(result.resultDates[i].Hour)][j + startOfResultValues];
                            // An empty cell, including DBNull whose text is empty, starts the sum
                            // at 0. Any other content must parse as an integer.
                            int totalValue = (valueToStart == null || valueToStart.ToString() == "") ? 0 : int.Parse(valueToStart.ToString());
                            totalValue += result.results[j].values[i];
                            e.DataTbl.Rows[(result.resultDates[i].Hour)][j + startOfResultValues] = totalValue;
                        }
                    }
                    break;
                case "dayweek":
                    if (e.DataTbl.Rows.Count != 7) return false;
                    histConversionDone = true;
                    for (int i = 0; i < result.resultDates.Length; i++)
                    {
                        for (int j = 0; j < result.results.Length; j++)
                        {
                            // DayOfWeek numbers Sunday as 0, so row 0 is the Sunday bucket and row
                            // 6 the Saturday bucket.
                            object valueToStart = e.DataTbl.Rows[((int)result.resultDates[i].DayOfWeek)][j + startOfResultValues];
                            int totalValue = (valueToStart == null || valueToStart.ToString() == "") ? 0 : int.Parse(valueToStart.ToString());
                            totalValue += result.results[j].values[i];
                            e.DataTbl.Rows[((int)result.resultDates[i].DayOfWeek)][j + startOfResultValues] = totalValue;
                        }
                    }
                    break;
                case "monthyear":
                    if (e.DataTbl.Rows.Count != 12) return false;
                    histConversionDone = true;
                    for (int i = 0; i < result.resultDates.Length; i++)
                    {
                        for (int j = 0; j < result.results.Length; j++)
                        {
                            // Months run from 1 to 12, hence the minus one: March data goes to row
                            // 2.
                            object valueToStart = e.DataTbl.Rows[(result.resultDates[i].Month - 1)][j + startOfResultValues];
                            int totalValue = (valueToStart == null || valueToStart.ToString() == "") ? 0 : int.Parse(valueToStart.ToString());
                            totalValue += result.results[j].values[i];
                            e.DataTbl.Rows[(result.resultDates[i].Month - 1)][j + startOfResultValues] = totalValue;
                        }
                    }
                    break;
            }
            return histConversionDone;
        }

        /// <summary>
        /// Overload for precomputed series. It writes each dictionary list into the column named by
        /// its key, either as histogram sums or period by period.
        /// </summary>
        private static DataTable GetDataTableForSystem(ReportConsoleEventArgs e, StatisticDataResult stats, Dictionary<string, List<double>> calcResults)
        {
            if (!CalcIfHistogramData(e, stats, calcResults))
            {
                foreach (var usedData in calcResults)
                {
                    var doubleList = usedData.Value;
                    // AdjustRows walks every row on its own and writes the same values on each
                    // call. Because of the loop bound, an empty list or an empty table leaves the
                    // column untouched.
                    for (var j = 0; j < e.DataTbl.Rows.Count && j < doubleList.Count; j++)
                    {
                        AdjustRows(e, stats, usedData.Value, usedData.Key);
                    }
                }
            }
            return e.DataTbl;
        }

        /// <summary>
        /// Works like the index-based AdjustRows, but writes usedData[j] into the column named
        /// colName. It has no length bound of its own, so every row index must exist in both
        /// usedData and stats.resultDates.
        /// </summary>
        private static void AdjustRows(ReportConsoleEventArgs e, StatisticDataResult stats, List<double> usedData, string colName)
        {
            for (int j = 0; j < e.DataTbl.Rows.Count; j++)
            {
                var currentDate = e.DataTbl.Rows[j][0].ToString();
                var entryDate = new DateTime();
                switch (e.GroupBy.ToLowerInvariant())
                {
                    case "hourly":
                        entryDate = DateTime.Parse(currentDate);
                        // Only the hour is compared; the date part of the label is not checked.
                        if (entryDate.Hour == stats.resultDates[j].Hour)
                            e.DataTbl.Rows[j][colName] = usedData[j];
                        else
                            e.DataTbl.Rows[j][colName] = "0";
                        break;
                    case "daily":
                        entryDate = DateTime.Parse(currentDate);
                        // Compares short date strings, so only the calendar day matters.
                        if (entryDate.Date.ToShortDateString() == stats.resultDates[j].ToShortDateString())
                            e.DataTbl.Rows[j][colName] = usedData[j];
                        else
                            e.DataTbl.Rows[j][colName] = "0";
                        break;
                    case "weekly":
                        entryDate = DateTime.Parse(currentDate);
                        DateTime tempDay = stats.resultDates[j];
                        // Moves the result date back to its Sunday before comparing, matching
                        // weekly labels that name the week's Sunday.
                        while (tempDay.DayOfWeek != DayOfWeek.Sunday)
                            tempDay = tempDay.AddDays(-1);
                        if (entryDate.Date.ToShortDateString() == tempDay.ToShortDateString())
                            e.DataTbl.Rows[j][colName] = usedData[j];
                        else
                            e.DataTbl.Rows[j][colName] = "0";
                        break;
                    case "monthly":
                        entryDate = DateTime.Parse(currentDate);
                        if (entryDate.Month == stats.resultDates[j].Month && entryDate.Year == stats.resultDates[j].Year)
                            e.DataTbl.Rows[j][colName] = usedData[j];
                        else
                            e.DataTbl.Rows[j][colName] = "0";
                        break;
                    case "quarterly":
                        DateTime qStartDate = new DateTime();
                        DateTime qEndDate = new DateTime();
                        // Reads the year after 'Q' and its digit, as in the index-based
                        // AdjustRows; for example, "Q1 2020" yields "2020" after trimming.
                        var year = currentDate.Substring((currentDate.IndexOf('Q') + 2),
                                            (currentDate.Length - (currentDate.IndexOf('Q') + 2)));
                        if (currentDate.ToLowerInvariant().Contains("q1"))
                        {
                            qStartDate = DateTime.Parse("1/1/" + year.Trim(), CultureInfo.InvariantCulture);
                            qEndDate = DateTime.Parse("3/31/" + year.Trim(), CultureInfo.InvariantCulture);
                        }
                        else if (currentDate.ToLowerInvariant().Contains("q2"))
                        {
                            qStartDate = DateTime.Parse("4/1/" + year.Trim(), CultureInfo.InvariantCulture);
                            qEndDate = DateTime.Parse("6/30/" + year.Trim(), CultureInfo.InvariantCulture);
                        }
                        else if (currentDate.ToLowerInvariant().Contains("q3"))
                        {
                            qStartDate = DateTime.Parse("7/1/" + year.Trim(), CultureInfo.InvariantCulture);
                            qEndDate = DateTime.Parse("9/30/" + year.Trim(), CultureInfo.InvariantCulture);
                        }
                        else if (currentDate.ToLowerInvariant().Contains("q4"))
                        {
                            qStartDate = DateTime.Parse("10/1/" + year.Trim(), CultureInfo.InvariantCulture);
                            qEndDate = DateTime.Parse("12/31/" + year.Trim(), CultureInfo.InvariantCulture);
                        }
                        // The quarter is treated as half-open, ending at midnight after its last
                        // day. An unrecognised label writes "0".
                        if (stats.resultDates[j] >= qStartDate && stats.resultDates[j] < qEndDate.AddDays(1))
                            e.DataTbl.Rows[j][colName] = usedData[j];
                        else
                            e.DataTbl.Rows[j][colName] = "0";
                        break;
                    default:
                        // Any other grouping writes the ratio at position j with no date check.
                        e.DataTbl.Rows[j][colName] = usedData[j];
                        break;
                }
            }
        }
        /// <summary>
        /// Histogram variant for precomputed ratios. Sums are kept as doubles so fractions stay
        /// fractional; for example, Monday ratios of 0.1 and 0.3 sum to 0.4 in row 1.
        /// </summary>
        private static bool CalcIfHistogramData(ReportConsoleEventArgs e, StatisticDataResult result, Dictionary<string, List<double>> calcResults)
        {
            var histConversionDone = false;
            switch (e.GroupBy.ToLowerInvariant())
            {
                case "hourday":
                    if (e.DataTbl.Rows.Count != 24) return false;
                    histConversionDone = true;
                    for (int entryIndex = 0; entryIndex < result.resultDates.Length; entryIndex++)
                    {
                        foreach (var singleResult in calcResults)
                        {
                            var usedData = singleResult.Value;
                            // A list shorter than resultDates is never added to any bucket, so its
                            // column keeps its previous contents.
                            if (usedData.Count >= result.resultDates.Length)
                            {
                                object valueToStart = e.DataTbl.Rows[result.resultDates[entryIndex].Hour][singleResult.Key];
                                // Existing cell text is parsed as a double with the current
                                // culture, and an empty cell or DBNull counts as 0.
                                double totalValue = (valueToStart == null || valueToStart.ToString() == "") ? 0 : double.Parse(valueToStart.ToString());
                                totalValue += usedData[entryIndex];
                                e.DataTbl.Rows[result.resultDates[entryIndex].Hour][singleResult.Key] = totalValue;
                            }
                        }
                    }
                    break;
                case "dayweek":
                    if (e.DataTbl.Rows.Count != 7) return false;
                    histConversionDone = true;
                    for (int entryIndex = 0; entryIndex < result.resultDates.Length; entryIndex++)
                    {
                        foreach (var singleResult in calcResults)
                        {
                            var usedData = singleResult.Value;
                            if (usedData.Count >= result.resultDates.Length)
                            {
                                object valueToStart = e.DataTbl.Rows[(int)result.resultDates[entryIndex].DayOfWeek][singleResult.Key];
                                double totalValue = (valueToStart == null || valueToStart.ToString() == "") ? 0 : double.Parse(valueToStart.ToString());
                                totalValue += usedData[entryIndex];
                                // Rows are indexed by DayOfWeek, so row 0 collects Sunday ratios.
                                e.DataTbl.Rows[(int)result.resultDates[entryIndex].DayOfWeek][singleResult.Key] = totalValue;
                            }
                        }
                    }
                    break;
                case "monthyear":
                    if (e.DataTbl.Rows.Count != 12) return false;
                    histConversionDone = true;
                    for (int entryIndex = 0; entryIndex < result.resultDates.Length; entryIndex++)
                    {
                        foreach (var singleResult in calcResults)
                        {
                            var usedData = singleResult.Value;
                            if (usedData.Count >= result.resultDates.Length)
                            {
                                object valueToStart = e.DataTbl.Rows[result.resultDates[entryIndex].Month - 1][singleResult.Key];
                                double totalValue = (valueToStart == null || valueToStart.ToString() == "") ? 0 : double.Parse(valueToStart.ToString());
                                totalValue += usedData[entryIndex];
                                // Month minus one picks the row, so December ratios go to row 11.
                                e.DataTbl.Rows[result.resultDates[entryIndex].Month - 1][singleResult.Key] = totalValue;
                            }
                        }
                    }
                    break;
            }
            // True only when one of the three bucket groupings matched and the table had the right
            // row count.
            return histConversionDone;
        }
        #endregion
    }
}
