using System;
using EvbeDex.ZallaLio.MailStore.Stats;
using System.Xml;

namespace EvbeDex.ZallaLio.Remoting.EmailReports
{
    using EmailReportFrequency = EvbeDex.ZallaLio.MailStore.Stats.EmailReportFrequency;
    using global::ZallaLio.RemoteInterface.DataClasses;

    /// <summary>
    /// Represents an email report on one or more stat reports for a specific time period
    /// </summary>
    public class ScheduledEmailReport
    {
        /// <summary>
        /// The identifier of the email report
        /// </summary>
        public string idEmailReport = string.Empty;
        /// <summary>
        /// How often the report should be emailed
        /// </summary>
        public EvbeDex.ZallaLio.MailStore.Stats.EmailReportFrequency frequency = EmailReportFrequency.Weekly;
        /// <summary>
        /// The address of the user to email the report to
        /// </summary>
        public string userAddress = string.Empty;
        /// <summary>
        /// The next period to report on
        /// </summary>
        public DateTime nextReportPeriod = DateTime.MinValue;

        /// <summary>
        /// Clean constructor
        /// </summary>
        public ScheduledEmailReport()
        {
            ;
        }

        /// <summary>
        /// Simple constructor
        /// </summary>
        /// <param name="userAddress">The user to email the report to</param>
        /// <param name="idEmailReport">The identifier of the email report</param>
        /// <param name="frequency">How often the report should be sent</param>
        public ScheduledEmailReport(string userAddress, string idEmailReport, EmailReportFrequency frequency)
        {
            this.userAddress = userAddress;
            this.idEmailReport = idEmailReport;
            this.frequency = frequency;
        }

        /// <summary>
        /// Full constructor. Lets you set the start of the next report period
        /// </summary>
        /// <param name="userAddress">The user to email the report to</param>
        /// <param name="idEmailReport">The identifier of the email report</param>
        /// <param name="frequency">How often the report should be sent</param>
        /// <param name="nextReportPeriod">The next period to start reporting on</param>
        public ScheduledEmailReport(string userAddress, string idEmailReport, EmailReportFrequency frequency, DateTime nextReportPeriod)
        {
            this.userAddress = userAddress;
            this.idEmailReport = idEmailReport;
            this.frequency = frequency;
            this.nextReportPeriod = nextReportPeriod;
        }

        /// <summary>
        /// Simplified string that identifies this email report. Usually used for a collection hash key.
        /// </summary>
        /// <returns>Identifier string</returns>
        public string GetHashKey()
        {
            // Trimming and lower-casing make ids that differ only in case or surrounding spaces
            // share one key. A null idEmailReport throws here.
            return idEmailReport.Trim().ToLowerInvariant();
        }

        /// <summary>
        /// Simplified string that identifies an email report. Usually used for a collection hash key.
        /// </summary>
        /// <param name="idEmailReport">The identifier of the email report</param>
        /// <returns>Identifier string</returns>
        public static string GetHashKey(string idEmailReport)
        {
            // Must normalize exactly like the instance GetHashKey so that keys built from a bare
            // id find stored reports.
            return idEmailReport.Trim().ToLowerInvariant();
        }

        /// <summary>
        /// Saves the scheduled email report to the xml
        /// </summary>
        /// <param name="xmlWriter">The xml to save to</param>
        public void SaveToXml(XmlTextWriter xmlWriter)
        {
            xmlWriter.WriteStartElement("ScheduledEmailReport");
            // Stored in the same normalized form as GetHashKey and the loader, so a saved id
            // reloads to an identical key.
            xmlWriter.WriteElementString("idEmailReport", idEmailReport.Trim().ToLowerInvariant());
            xmlWriter.WriteElementString("userAddress", userAddress);
            // Written as the enum name. The loader parses it back case-insensitively, and an
            // unknown name throws there.
            xmlWriter.WriteElementString("frequency", frequency.ToString());
            // Stored as a UTC file-time count and read back with FromFileTime as local time. The
            // default DateTime.MinValue is before the file-time range, so the element is omitted
            // until a real period has been set, and the loader then keeps the default.
            if (nextReportPeriod != DateTime.MinValue)
                xmlWriter.WriteElementString("nextReportPeriod", nextReportPeriod.ToFileTime().ToString());

            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Loads a scheduled email report from a subsettings of an xmltextreader. Stops when it reaches the end or when the email report is constructed.
        /// </summary>
        /// <param name="xmlReader">The xmltextreader to load from</param>
        /// <returns>Xml constructed ScheduledEmailReport</returns>
        public static ScheduledEmailReport LoadFromXml(XmlTextReader xmlReader)
        {
            ScheduledEmailReport scheduledEmailReport = new ScheduledEmailReport();
            string sCurrentElement = "";
            while (xmlReader.Read())
            {
                // Stopping at the closing tag leaves the reader just past this report, so the
                // caller can keep reading siblings. If the input ends first, the partly filled
                // report is still returned.
                if (xmlReader.NodeType == XmlNodeType.EndElement && xmlReader.Name.ToLowerInvariant() == "scheduledemailreport")
                    break;
                // Text nodes are assigned by the most recent element name. Empty or unknown
                // elements leave their field at its default.
                if (xmlReader.NodeType == XmlNodeType.Element)
                    sCurrentElement = xmlReader.Name;
                else if (xmlReader.NodeType == XmlNodeType.Text)
                {
                    switch (sCurrentElement.ToLowerInvariant())
                    {
                        case "useraddress": scheduledEmailReport.userAddress = xmlReader.Value.Trim(); break;
                        case "frequency": scheduledEmailReport.frequency = (EmailReportFrequency)Enum.Parse(typeof(EmailReportFrequency), xmlReader.Value, true); break;
                        case "idemailreport": scheduledEmailReport.idEmailReport = xmlReader.Value.Trim().ToLowerInvariant(); break;
                        // Text that is not a whole number makes long.Parse throw.
                        case "nextreportperiod": scheduledEmailReport.nextReportPeriod = DateTime.FromFileTime(long.Parse(xmlReader.Value)); break;
                    } // switch
                } // if
            } // while
            return scheduledEmailReport;
        }
    } // class ScheduledEmailReport

} // namespace EvbeDex.ZallaLio.Remoting.EmailReports
