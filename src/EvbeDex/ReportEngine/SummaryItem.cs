using System;

namespace EvbeDex.ReportEngine
{
    /// <summary>
    /// One named value shown above a report, e.g. its date range.
    /// </summary>
    [Serializable]
    public class SummaryItem
    {
        public string Name = "";
        public string Value = "";

        public SummaryItem()
        {
        }

        public SummaryItem(string name, string value)
        {
            Name = name;
            Value = value;
        }
    }
}
