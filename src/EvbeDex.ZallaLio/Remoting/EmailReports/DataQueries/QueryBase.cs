using System;
using ZallaLio.RemoteInterface.DataClasses;

namespace EvbeDex.ZallaLio.Remoting.EmailReports.DataQueries
{
    /// <summary>
    /// Base of the trend queries: maps a report grouping to the step of the points the server
    /// returns for the report range.
    /// </summary>
    public class QueryBase
    {
        /// <summary>
        /// Hourly reports get quarter-hour points, daily quarter-day, weekly half-day, monthly
        /// daily and quarterly weekly ones; the hourday, dayweek and monthyear histograms take the
        /// step of their plain period. Unknown groupings get quarter-hour points; matching ignores
        /// case and a null grouping throws.
        /// </summary>
        protected static StatisticData2Step GetGrouping(string groupBy)
        {
            StatisticData2Step step = StatisticData2Step.QuarterHour;
            switch (groupBy.ToLowerInvariant())
            {
                case "hourly": step = StatisticData2Step.QuarterHour; break;
                case "hourday": step = StatisticData2Step.QuarterHour; break;
                case "daily": step = StatisticData2Step.QuarterDay; break;
                case "dayweek": step = StatisticData2Step.QuarterDay; break;
                case "weekly": step = StatisticData2Step.HalfDay; break;
                case "monthly": step = StatisticData2Step.Daily; break;
                case "monthyear": step = StatisticData2Step.Daily; break;
                case "quarterly": step = StatisticData2Step.Weekly; break;
            }
            return step;
        }
    }
}
