using System;
using System.Collections.Generic;
using EvbeDex.ReportEngine.Definition;

namespace EvbeDex.ReportEngine
{
    /// <summary>
    /// The report options last chosen (date range, rows, sort, chart, charted values, grouping),
    /// and their application to a report's own copy of its definition. The options are static,
    /// so every caller shares them.
    /// </summary>
    public static class ReportUpdater
    {
        public static DateTime StartDate = DateTime.MinValue;
        public static DateTime EndDate = DateTime.MinValue;
        public static string MaxRows = "";
        public static string Sort = "";
        public static string SortOrder = "";
        public static string ChartType = "";
        public static List<string> Values = new List<string>();
        public static string GroupBy = "";

        /// <summary>
        /// Sets the options, then applies them to the report.
        /// </summary>
        public static Report UpdateReportConfig(Report report, string maxRows, string sort, string sortOrder, string chartType, List<string> values, string groupBy)
        {
            MaxRows = maxRows ?? "";
            Sort = sort ?? "";
            SortOrder = sortOrder ?? "";
            ChartType = chartType ?? "";
            Values = values ?? new List<string>();
            GroupBy = groupBy ?? "";
            return UpdateReportConfig(report);
        }

        /// <summary>
        /// Applies the options to the report: an option left empty keeps the definition's own
        /// value. The charted values keep only the chart's columns named in Values, in their order.
        /// </summary>
        public static Report UpdateReportConfig(Report report)
        {
            if (report == null || report.UsedDefinition == null)
                return report;
            string order = SortOrder.Length > 0 ? DetermineDBSortOrder(DetermineDBSortOrder(SortOrder)) : "";
            foreach (ReportTableConfig table in report.UsedDefinition.TableConfig)
            {
                if (MaxRows.Length > 0)
                    table.DefaultRows = MaxRows;
                if (Sort.Length > 0)
                    table.Sort = Sort;
                if (order.Length > 0)
                    table.SortOrder = order;
            }
            foreach (ReportChartConfig chart in report.UsedDefinition.ChartConfig)
            {
                if (ChartType.Length > 0)
                    chart.ChartType = ChartType;
                if (Sort.Length > 0)
                    chart.Sort = Sort;
                if (order.Length > 0)
                    chart.SortOrder = order;
                SelectValues(chart);
            }
            if (GroupBy.Length > 0)
            {
                if (report.Vars == null)
                    report.Vars = new Dictionary<string, object>();
                report.Vars["GroupBy"] = GroupBy;
            }
            return report;
        }

        /// <summary>
        /// True for an ascending order ("ASC", "Ascending", "1", empty), false for a descending one.
        /// </summary>
        public static bool DetermineDBSortOrder(string sortOrder)
        {
            string order = (sortOrder ?? "").Trim();
            return !(order.StartsWith("DESC", StringComparison.OrdinalIgnoreCase) || order == "0");
        }

        /// <summary>
        /// The SQL word of an order: "ASC" or "DESC".
        /// </summary>
        public static string DetermineDBSortOrder(bool ascending)
        {
            return ascending ? "ASC" : "DESC";
        }

        /// <summary>
        /// The chart's name among its type flags: the first that is not a modifier (smooth,
        /// clustered, stacked), or "" when there is none.
        /// </summary>
        public static string DetermineChartName(IEnumerable<string> chartTypeFlags)
        {
            foreach (string flag in chartTypeFlags)
            {
                switch (flag.ToLowerInvariant())
                {
                    case "smooth":
                    case "clustered":
                    case "stacked":
                        continue;
                }
                return flag;
            }
            return "";
        }

        private static void SelectValues(ReportChartConfig chart)
        {
            var wanted = new List<string>();
            foreach (string value in Values)
            {
                if (!string.IsNullOrEmpty(value) && chart.YDataItem.Column.Contains(value) && !wanted.Contains(value))
                    wanted.Add(value);
            }
            if (wanted.Count == 0)
                return;
            DataItemList all = chart.YDataItem;
            var kept = new DataItemList();
            var colors = new List<string>();
            foreach (string column in wanted)
            {
                int i = all.Column.IndexOf(column);
                kept.Add(all.Column[i], all.Title[i], all.Align[i], all.FormatString[i], all.ColType[i]);
                if (i < chart.YValueColor.Count)
                    colors.Add(chart.YValueColor[i]);
            }
            chart.YDataItem = kept;
            chart.YValueColor = colors;
        }
    }
}
