using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ZallaLio.RemoteInterface.DataClasses;

namespace ZallaLio.Common.Helpers
{
    /// <summary>
    /// Report console helpers shared by the system, domain and user trend queries.
    /// </summary>
    public static class ReportingHelper
    {
        public static bool IsHistogram(string groupBy, DataTable table, DateTime[] dates, StatisticData2[] results)
        {
            return IsHistogram(groupBy, table, dates, results.Select(r => r.values).ToList());
        }

        public static bool IsHistogram(string groupBy, DataTable table, DateTime[] dates, DomainStatData[] results)
        {
            return IsHistogram(groupBy, table, dates, results.Select(r => r.values).ToList());
        }

        public static bool IsHistogram(string groupBy, DataTable table, DateTime[] dates, UserStatData[] results)
        {
            return IsHistogram(groupBy, table, dates, results.Select(r => r.values).ToList());
        }

        /// <summary>
        /// For the histogram groupings (hourday, dayweek, monthyear) whose table already holds its
        /// fixed rows (24 hours, 7 weekdays from Sunday, 12 months), adds value i of series n onto
        /// the row of dates[i]'s hour, weekday or month, in column n + 1 (column 0 is the label),
        /// and answers true. Any other grouping or row count leaves the table alone: false.
        /// </summary>
        private static bool IsHistogram(string groupBy, DataTable table, DateTime[] dates, List<int[]> series)
        {
            Func<DateTime, int> row;
            int rows;
            switch ((groupBy ?? "").ToLowerInvariant())
            {
                case "hourday": rows = 24; row = d => d.Hour; break;
                case "dayweek": rows = 7; row = d => (int)d.DayOfWeek; break;
                case "monthyear": rows = 12; row = d => d.Month - 1; break;
                default: return false;
            }
            if (table.Rows.Count != rows)
                return false;

            for (int n = 0; n < series.Count && n + 1 < table.Columns.Count; n++)
            {
                for (int i = 0; i < dates.Length && i < series[n].Length; i++)
                {
                    DataRow target = table.Rows[row(dates[i])];
                    object cell = target[n + 1];
                    double sum = cell == null || cell == DBNull.Value || cell.ToString() == "" ? 0 : Convert.ToDouble(cell);
                    target[n + 1] = sum + series[n][i];
                }
            }
            return true;
        }
    }
}
