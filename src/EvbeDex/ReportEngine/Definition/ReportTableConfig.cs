using System;

namespace EvbeDex.ReportEngine.Definition
{
    /// <summary>
    /// A table of a report: its columns, the rows shown at first and its sort.
    /// </summary>
    [Serializable]
    public class ReportTableConfig
    {
        public string DefaultRows = "";
        public string Sort = "";
        public string SortOrder = "ASC";
        public DataItemList Data = new DataItemList();

        public ReportTableConfig Clone()
        {
            ReportTableConfig copy = (ReportTableConfig)MemberwiseClone();
            copy.Data = Data.Clone();
            return copy;
        }
    }
}
