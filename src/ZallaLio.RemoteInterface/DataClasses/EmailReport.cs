/*
 * Holds the settings for one scheduled e-mail report, carried as public fields with a few
 * properties over them.
 */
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

    	/// <summary>
    	/// Only five fields have properties; useCharts, defaultDateRange, sendTo, sendCc,
    	/// emailFormat and message are reached through their fields alone.
    	/// </summary>
    	public string ID { get { return id; } set { id = value; } }
    	/// <summary>
    	/// ReportID reads and writes idReport, so setting either one changes the same value.
    	/// </summary>
    	public string ReportID { get { return idReport; } set { idReport = value; } }
    	public string Subject { get { return subject; } set { subject = value; } }
    	public string Name { get { return name; } set { name = value; } }
    	public EmailReportFrequency Frequency { get { return frequency; } set { frequency = value; } }
    }
}
