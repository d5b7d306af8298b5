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
        public List<UserOption> RptOptions = new List<UserOption>();
        public Dictionary<string, string> CustomVariables = new Dictionary<string, string>();

        /// <summary>
        /// False when the report's generated HTML leaves out its date range (the pre-summary).
        /// </summary>
        public bool ShowDateRange = true;

        /// <summary>
        /// The title in the user's language.
        /// </summary>
        public string ReportTitle
        {
            get { return ReportingEngine.Translate(Title); }
        }

        /// <summary>
        /// A copy a report can change without changing the definition.
        /// </summary>
        public ReportDefinition Clone()
        {
            ReportDefinition copy = (ReportDefinition)MemberwiseClone();
            copy.TableConfig = TableConfig.ConvertAll(t => t.Clone());
            copy.ChartConfig = ChartConfig.ConvertAll(c => c.Clone());
            copy.RptOptions = RptOptions.ConvertAll(o => new UserOption { Name = o.Name, Visible = o.Visible, Values = new List<string>(o.Values) });
            copy.CustomVariables = new Dictionary<string, string>(CustomVariables);
            return copy;
        }
    }
}
