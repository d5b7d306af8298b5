using System;

namespace ZallaLio.RemoteInterface.DataClasses
{
    /// <summary>
    /// The frequency defaults to monthly and the format to html. idReport names the report that is
    /// sent.
    /// </summary>
    [Serializable()]
    public class EmailReport
    {
        public bool useCharts;
        public string id = "";
        public string name = "";
        public string idReport = "";
        public string defaultDateRange = "";
        public string sendTo = "";
        public string sendCc = "";
        public string emailFormat = "html";
        public EmailReportFrequency frequency = EmailReportFrequency.Monthly;
        public string subject = "";
        public string message = "";
    }
}
