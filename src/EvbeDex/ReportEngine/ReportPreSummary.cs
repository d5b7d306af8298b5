using System;
using System.Collections.Generic;

namespace EvbeDex.ReportEngine
{
    /// <summary>
    /// The block shown above a report's table when Visible: a title, a subtitle and named values.
    /// </summary>
    [Serializable]
    public class ReportPreSummary
    {
        public string Title = "";
        public string SubTitle = "";
        public List<SummaryItem> SummaryItems = new List<SummaryItem>();
        public bool Visible;
    }
}
