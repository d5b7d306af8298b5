/*
 * Maps a grouping keyword, matched case-insensitively, to a StatisticData2Step value, with pairs
 * of keywords sharing one step.
 */
using System;
using System.Web;
using ZallaLio.RemoteInterface.DataClasses;
using EvbeDex.ReportEngine;
using RenbeRix.HelperClasses;
using EvbeDex.Reports;

namespace RenbeRix.Reports.DataQueries
{
    public class QueryBase
    {
        public static StatisticData2Step GetGrouping(string groupBy)
        {
            // Any keyword not listed below keeps this QuarterHour default; a null groupBy throws
            // at ToLowerInvariant before any case is checked.
            StatisticData2Step sData = StatisticData2Step.QuarterHour;
            switch (groupBy.ToLowerInvariant())
            {
                case "hourly": sData = StatisticData2Step.QuarterHour; break;
                case "hourday": sData = StatisticData2Step.QuarterHour; break;
                case "daily": sData = StatisticData2Step.QuarterDay; break;
                case "dayweek": sData = StatisticData2Step.QuarterDay; break;
                case "weekly": sData = StatisticData2Step.HalfDay; break;
                case "monthly": sData = StatisticData2Step.Daily; break;
                case "monthyear": sData = StatisticData2Step.Daily; break;
                case "quarterly": sData = StatisticData2Step.Weekly; break;
            }
            return sData;
        }
    }
}
