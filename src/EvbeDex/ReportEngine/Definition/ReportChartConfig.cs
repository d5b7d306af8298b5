using System;
using System.Collections.Generic;

namespace EvbeDex.ReportEngine.Definition
{
    /// <summary>
    /// A chart of a report: its type, the label column, the plotted columns and their colours.
    /// </summary>
    [Serializable]
    public class ReportChartConfig
    {
        public string ChartType = "";
        public string LabelCol = "";
        public string Sort = "";
        public string SortOrder = "ASC";
        public DataItemList YDataItem = new DataItemList();
        public List<string> YValueColor = new List<string>();

        /// <summary>
        /// The parts of ChartType: its modifiers (smooth, clustered, stacked) and the chart's name,
        /// e.g. "smooth,clustered,line" gives smooth, clustered, line.
        /// </summary>
        public List<string> ChartTypeFlags
        {
            get
            {
                List<string> flags = new List<string>();
                foreach (string flag in ChartType.Split(','))
                    if (flag.Trim().Length > 0)
                        flags.Add(flag.Trim());
                return flags;
            }
        }

        public ReportChartConfig Clone()
        {
            ReportChartConfig copy = (ReportChartConfig)MemberwiseClone();
            copy.YDataItem = YDataItem.Clone();
            copy.YValueColor = new List<string>(YValueColor);
            return copy;
        }
    }
}
