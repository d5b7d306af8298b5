using System;

namespace ZallaLio.RemoteInterface.DataClasses
{
    /// <summary>
    /// An empty reportItems array means a report with no items; the array is never null by default.
    /// </summary>
    [Serializable()]
    public class CustomReport
    {
        public string id = "";
        public string name = "";
        public string defaultDateRange = "";
        public CustomReportItem[] reportItems = new CustomReportItem[0];
    }
}
