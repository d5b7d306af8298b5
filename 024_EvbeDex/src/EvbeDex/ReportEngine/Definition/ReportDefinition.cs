using System;
using System.Collections.Generic;

namespace EvbeDex.ReportEngine.Definition
{
    /// <summary>
    /// A report as its definition file describes it. ReportFriendlyName names the query that
    /// fills it.
    /// </summary>
    [Serializable]
    public class ReportDefinition
    {
        public string ReportID = "";
        public string ReportFriendlyName = "";
        public string Title = "";
        public List<ReportTableConfig> TableConfig = new List<ReportTableConfig>();
        public List<ReportChartConfig> ChartConfig = new List<ReportChartConfig>();
        public List<RptOption> RptOptions = new List<RptOption>();
        public Dictionary<string, string> CustomVariables = new Dictionary<string, string>();

        /// <summary>
        /// A copy a report can change without changing the definition.
        /// </summary>
        public ReportDefinition Clone()
        {
            ReportDefinition copy = (ReportDefinition)MemberwiseClone();
            copy.TableConfig = TableConfig.ConvertAll(t => t.Clone());
            copy.ChartConfig = ChartConfig.ConvertAll(c => c.Clone());
            copy.RptOptions = RptOptions.ConvertAll(o => new RptOption { Name = o.Name, Visible = o.Visible });
            copy.CustomVariables = new Dictionary<string, string>(CustomVariables);
            return copy;
        }
    }
}
