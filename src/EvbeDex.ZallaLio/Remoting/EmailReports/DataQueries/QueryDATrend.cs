using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using EvbeDex.Common;
using EvbeDex.Common.TimeZone;
using ZallaLio.RemoteInterface.DataClasses;

namespace EvbeDex.ZallaLio.Remoting.EmailReports.DataQueries
{
    /// <summary>
    /// Builds the domain admin trend tables: the stats of the domain of e.UserAddress over the
    /// report range, one series per column after the label column.
    /// </summary>
    public class QueryDATrend : QueryBase
    {
        public static DataTable GetMessageTraffic(ReportConsoleEventArgs e)
        {
            return GetDataTableForDomain(e, new[] { DomainStatType.MessagesIn, DomainStatType.MessagesOut });
        }

        public static DataTable GetMessageData(ReportConsoleEventArgs e)
        {
            return GetDataTableForDomain(e, new[] { DomainStatType.MessageDataReceived, DomainStatType.MessageDataSent });
        }

        public static DataTable GetThrottledMsgCon(ReportConsoleEventArgs e)
        {
            return GetDataTableForDomain(e, new[] { DomainStatType.ThrottledMessages_MessagesSent, DomainStatType.ThrottledMessages_SmtpOutBandwidth, DomainStatType.ThrottledConnections_BouncesReceived });
        }

        public static DataTable GetThrottleViolations(ReportConsoleEventArgs e)
        {
            return GetDataTableForDomain(e, new[] { DomainStatType.ThrottleViolations_MessagesSent, DomainStatType.ThrottleViolations_SmtpOutBandwidth, DomainStatType.ThrottleViolations_BouncesReceived });
        }

        public static DataTable GetSMTPInUsage(ReportConsoleEventArgs e)
        {
            return GetDataTableForDomain(e, new[] { DomainStatType.SmtpIn_NewConnections, DomainStatType.SmtpIn_Bandwidth });
        }

        public static DataTable GetSMTPOutUsage(ReportConsoleEventArgs e)
        {
            return GetDataTableForDomain(e, new[] { DomainStatType.SmtpOut_NewConnections, DomainStatType.SmtpOut_Bandwidth });
        }

        public static DataTable GetPOPUsage(ReportConsoleEventArgs e)
        {
            return GetDataTableForDomain(e, new[] { DomainStatType.Pop_NewConnections, DomainStatType.Pop_Bandwidth });
        }

        public static DataTable GetIMAPUsage(ReportConsoleEventArgs e)
        {
            return GetDataTableForDomain(e, new[] { DomainStatType.Imap_NewConnections, DomainStatType.Imap_Bandwidth });
        }

        public static DataTable GetSMTPOutCon(ReportConsoleEventArgs e)
        {
            return GetDataTableForDomain(e, new[] { DomainStatType.SmtpOut_NewConnections, DomainStatType.SmtpOut_FailedConnections });
        }

        public static DataTable GetIncSpamCounts(ReportConsoleEventArgs e)
        {
            return GetDataTableForDomain(e, new[] { DomainStatType.SpamIn_Low, DomainStatType.SpamIn_Medium, DomainStatType.SpamIn_High, DomainStatType.MessagesIn });
        }

        public static DataTable GetOutSpamCounts(ReportConsoleEventArgs e)
        {
            return GetDataTableForDomain(e, new[] { DomainStatType.SpamOut_Blocked });
        }

        /// <summary>
        /// Each spam level as a share of the messages in for the same period, and their sum, in
        /// the LowSpamPerc, MedSpamPerc, HighSpamPerc and TotalSpamPerc columns.
        /// </summary>
        public static DataTable GetIncSpamPerc(ReportConsoleEventArgs e)
        {
            DomainStatDataResult stats = GetStatisticResultForDomain(e, new[] { DomainStatType.MessagesIn, DomainStatType.SpamIn_Low, DomainStatType.SpamIn_Medium, DomainStatType.SpamIn_High });
            List<double> low = Share(stats, DomainStatType.SpamIn_Low, DomainStatType.MessagesIn);
            List<double> medium = Share(stats, DomainStatType.SpamIn_Medium, DomainStatType.MessagesIn);
            List<double> high = Share(stats, DomainStatType.SpamIn_High, DomainStatType.MessagesIn);

            Dictionary<string, List<double>> series = new Dictionary<string, List<double>>();
            series.Add("LowSpamPerc", low);
            series.Add("MedSpamPerc", medium);
            series.Add("HighSpamPerc", high);
            series.Add("TotalSpamPerc", low.Select((value, i) => value + medium[i] + high[i]).ToList());
            return Fill(e, stats.resultDates, series);
        }

        /// <summary>
        /// Blocked outgoing spam as a share of the messages out, in the BlockedMessagesPerc column.
        /// </summary>
        public static DataTable GetOutSpamPerc(ReportConsoleEventArgs e)
        {
            DomainStatDataResult stats = GetStatisticResultForDomain(e, new[] { DomainStatType.MessagesOut, DomainStatType.SpamOut_Blocked });
            Dictionary<string, List<double>> series = new Dictionary<string, List<double>>();
            series.Add("BlockedMessagesPerc", Share(stats, DomainStatType.SpamOut_Blocked, DomainStatType.MessagesOut));
            return Fill(e, stats.resultDates, series);
        }

        public static DataTable GetGreyListing(ReportConsoleEventArgs e)
        {
            return GetDataTableForDomain(e, new[] { DomainStatType.GreyListing_Blocked, DomainStatType.GreyListing_Passed, DomainStatType.GreyListing_Total });
        }

        public static DataTable GetVirusesCount(ReportConsoleEventArgs e)
        {
            return GetDataTableForDomain(e, new[] { DomainStatType.VirusCount });
        }

        /// <summary>
        /// The report range is in the admin's own time zone and is converted to UTC for the
        /// request.
        /// </summary>
        private static DomainStatDataResult GetStatisticResultForDomain(ReportConsoleEventArgs e, DomainStatType[] types)
        {
            int timeZoneIndex = DateRangeHelper.GetUsersTimeZoneIndex(e.UserAddress);
            EvbeDex.Common.TimeZone.TimeZoneInfo tz = TimeZoneImporter.GetValidTimeZone(timeZoneIndex, true);
            DomainStatRequest request = new DomainStatRequest();
            request.startDate = tz.ConvertToUtc(e.DTStart);
            request.endDate = tz.ConvertToUtc(e.DTStop);
            request.step = GetGrouping(e.GroupBy);
            request.types = types;
            request.timeZoneIndex = timeZoneIndex;

            return RemoteWrapper.remMail.GetStatsForDomain(RemoteWrapper.passStr, Parser.StripDomain(e.UserAddress), request);
        }

        /// <summary>
        /// Series i goes to column i + 1. With no period rows yet, one row is added per value, with
        /// series i in column i of it. Nothing is written unless there is one series per column.
        /// </summary>
        private static DataTable GetDataTableForDomain(ReportConsoleEventArgs e, DomainStatType[] types)
        {
            DomainStatDataResult stats = GetStatisticResultForDomain(e, types);
            if (e.DataTbl.Rows.Count == 0)
            {
                for (int i = 0; i < stats.results.Length && stats.results.Length == e.DataTbl.Columns.Count; i++)
                {
                    for (int j = 0; j < stats.results[i].values.Length; j++)
                    {
                        DataRow row = j < e.DataTbl.Rows.Count ? e.DataTbl.Rows[j] : e.DataTbl.NewRow();
                        row[i] = stats.results[i].values[j];
                        if (row.RowState == DataRowState.Detached)
                            e.DataTbl.Rows.Add(row);
                    }
                }
                return e.DataTbl;
            }

            if (stats.results.Length != e.DataTbl.Columns.Count - 1)
                return e.DataTbl;

            Dictionary<string, List<double>> series = new Dictionary<string, List<double>>();
            for (int i = 0; i < stats.results.Length; i++)
                series.Add(e.DataTbl.Columns[i + 1].ColumnName, stats.results[i].values.Select(value => (double)value).ToList());
            return Fill(e, stats.resultDates, series);
        }

        /// <summary>
        /// Per period, the part series over the whole series; 0 where the whole is 0.
        /// </summary>
        private static List<double> Share(DomainStatDataResult stats, DomainStatType part, DomainStatType whole)
        {
            DomainStatData partData = stats.results.FirstOrDefault(r => r.type == part);
            DomainStatData wholeData = stats.results.FirstOrDefault(r => r.type == whole);
            List<double> shares = new List<double>();
            if (partData == null || wholeData == null)
                return shares;
            for (int i = 0; i < partData.values.Length && i < wholeData.values.Length; i++)
                shares.Add(wholeData.values[i] != 0 ? (double)partData.values[i] / wholeData.values[i] : 0);
            return shares;
        }

        /// <summary>
        /// Writes each series into its column. For the hourday, dayweek and monthyear groupings
        /// (24, 7 or 12 rows) each value adds into the row of its hour, weekday (Sunday first) or
        /// month; otherwise row j takes value j when its label is in the same period as date j,
        /// else "0".
        /// </summary>
        private static DataTable Fill(ReportConsoleEventArgs e, DateTime[] dates, Dictionary<string, List<double>> series)
        {
            string groupBy = e.GroupBy.ToLowerInvariant();
            int buckets = groupBy == "hourday" ? 24 : groupBy == "dayweek" ? 7 : groupBy == "monthyear" ? 12 : 0;
            if (buckets > 0 && e.DataTbl.Rows.Count == buckets)
            {
                for (int i = 0; i < dates.Length; i++)
                {
                    int row = buckets == 24 ? dates[i].Hour : buckets == 7 ? (int)dates[i].DayOfWeek : dates[i].Month - 1;
                    foreach (KeyValuePair<string, List<double>> s in series)
                    {
                        if (s.Value.Count < dates.Length)
                            continue;
                        object cell = e.DataTbl.Rows[row][s.Key];
                        double total = cell == null || cell.ToString() == "" ? 0d : double.Parse(cell.ToString());
                        e.DataTbl.Rows[row][s.Key] = total + s.Value[i];
                    }
                }
                return e.DataTbl;
            }

            foreach (KeyValuePair<string, List<double>> s in series)
            {
                for (int row = 0; row < e.DataTbl.Rows.Count && row < s.Value.Count && row < dates.Length; row++)
                {
                    if (SamePeriod(groupBy, e.DataTbl.Rows[row][0].ToString(), dates[row]))
                        e.DataTbl.Rows[row][s.Key] = s.Value[row];
                    else
                        e.DataTbl.Rows[row][s.Key] = "0";
                }
            }
            return e.DataTbl;
        }

        /// <summary>
        /// Whether a row label (a date, or "Q3 2023" for quarterly) names the period of the date.
        /// Weeks start on Sunday; a quarter runs from its first day at midnight to the end of its
        /// last day.
        /// </summary>
        private static bool SamePeriod(string groupBy, string label, DateTime date)
        {
            switch (groupBy)
            {
                case "hourly":
                    return DateTime.Parse(label).Hour == date.Hour;
                case "daily":
                    return DateTime.Parse(label).Date == date.Date;
                case "weekly":
                    DateTime sunday = date.Date;
                    while (sunday.DayOfWeek != DayOfWeek.Sunday)
                        sunday = sunday.AddDays(-1);
                    return DateTime.Parse(label).Date == sunday;
                case "monthly":
                    DateTime month = DateTime.Parse(label);
                    return month.Month == date.Month && month.Year == date.Year;
                case "quarterly":
                    int quarter = int.Parse(label.Substring(label.IndexOf('Q') + 1, 1));
                    int year = int.Parse(label.Substring(label.IndexOf('Q') + 2).Trim());
                    DateTime start = new DateTime(year, quarter * 3 - 2, 1);
                    DateTime end = new DateTime(year, quarter * 3, DateTime.DaysInMonth(year, quarter * 3));
                    return date >= start && date < end.AddDays(1);
                default:
                    return true;
            }
        }
    }
}
