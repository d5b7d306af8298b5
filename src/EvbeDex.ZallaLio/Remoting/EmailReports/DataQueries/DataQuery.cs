using System;
using EvbeDex.ZallaLio.MailStore.Stats;
using ZallaLio.RemoteInterface.DataClasses;

namespace EvbeDex.ZallaLio.Remoting.EmailReports.DataQueries
{
    /// <summary>
    ///  Basic data query object to inherit from
    /// </summary>
    public class DataQuery
    {
        /// <summary>
        /// Returns the StatisticStep type for a given string
        /// </summary>
        /// <param name="groupBy">Grouping string</param>
        /// <returns>STatisticData2Step representing the grouping string</returns>
        protected static StatisticData2Step GetGrouping(string groupBy)
        {
            // Any unrecognised grouping falls back to Hourly.
            StatisticData2Step step = StatisticData2Step.Hourly;

            // Matching ignores case. A null groupBy throws.
            switch( groupBy.ToLowerInvariant() )
            {
                case "hourly": step = StatisticData2Step.Hourly; break;
                // Each hourday, dayweek and monthyear grouping uses the same step as its plain
                // period.
                case "hourday": step = StatisticData2Step.Hourly; break;

                case "daily": step = StatisticData2Step.Daily; break;
                case "dayweek": step = StatisticData2Step.Daily; break;

                case "weekly": step = StatisticData2Step.Weekly; break;

                case "monthly": step = StatisticData2Step.Monthly; break;
                case "monthyear": step = StatisticData2Step.Monthly; break;

                case "quarterly": step = StatisticData2Step.Quarterly; break;
            }

            return step;
        }
    }
}
