using System;
using System.Collections.Generic;
using System.Data;
using System.Net;
using System.Text;
using EvbeDex.Common;
using EvbeDex.ReportEngine;
using EvbeDex.ZallaLio.MailStore;

namespace EvbeDex.ZallaLio.Remoting.EmailReports
{
    using CustomReport = EvbeDex.ZallaLio.MailStore.Stats.CustomReport;
    using EmailReport = EvbeDex.ZallaLio.MailStore.Stats.EmailReport;
    using EmailReportFrequency = EvbeDex.ZallaLio.MailStore.Stats.EmailReportFrequency;
    using global::ZallaLio.RemoteInterface.DataClasses;

    /// <summary>
    /// Mails one scheduled email report: the tables of its custom report for the period that
    /// ends on the scheduled day, to the report's To and Cc addresses, and then schedules the
    /// next delivery.
    /// </summary>
    public static class EmailReportProcessor
    {
        public static Log log;

        public static void Process(ScheduledEmailReport scheduledReport, Log log)
        {
            Mailman mailman = Mailman.Get();
            EmailReport emailReport = mailman.EmailReports.GetReport(scheduledReport.idEmailReport);
            if (emailReport == null)
                throw new Exception(string.Format("The email report with id '{0}' does not exist.", scheduledReport.idEmailReport));
            CustomReport customReport = mailman.CustomReports.GetReport(emailReport.idReport);
            if (customReport == null)
                throw new Exception(string.Format("The custom report with id '{0}' does not exist.", emailReport.idReport));

            // A user's report hides the items its domain's viewing settings rule out.
            Domain domain = null;
            if (scheduledReport.userAddress.Length > 0)
                mailman.GetDomain(Parser.StripDomain(scheduledReport.userAddress), out domain);

            // The scheduled day is the last day reported on: that day, the week ending on it, or
            // its month.
            DateTime lastDay = scheduledReport.nextReportPeriod.Date;
            DateTime firstDay = lastDay;
            if (scheduledReport.frequency == EmailReportFrequency.Weekly)
                firstDay = lastDay.AddDays(-6);
            else if (scheduledReport.frequency == EmailReportFrequency.Monthly)
                firstDay = new DateTime(lastDay.Year, lastDay.Month, 1);

            Dictionary<string, object> specs = new Dictionary<string, object>();
            specs["GroupBy"] = scheduledReport.frequency == EmailReportFrequency.Daily ? "hourly" : "daily";
            specs["StartDate"] = firstDay;
            specs["EndDate"] = lastDay.AddDays(1).AddSeconds(-1);
            specs["UserAddress"] = scheduledReport.userAddress;

            bool html = emailReport.emailFormat.ToLowerInvariant() == "html";
            StringBuilder body = new StringBuilder();
            body.Append(html ? WebUtility.HtmlEncode(emailReport.message) : emailReport.message);
            foreach (Report report in ReportHelper.CreateCustomReportList(customReport, specs, domain))
                AppendReport(body, report, html);

            string recipients = emailReport.sendCc.Trim().Length > 0 ? emailReport.sendTo + ";" + emailReport.sendCc : emailReport.sendTo;
            string from = scheduledReport.userAddress.Length > 0 ? scheduledReport.userAddress : "postmaster@" + mailman.HostName;
            EventHelper.SendEmailBCC(html, from, recipients, emailReport.sendTo, emailReport.subject, body.ToString());
            if (log != null)
                log.Add(string.Format("Email report {0} sent to {1}.", scheduledReport.idEmailReport, recipients));

            MailServer.reportManager.UpdateNextDeliveryPeriod(scheduledReport.idEmailReport);
        }

        /// <summary>
        /// Appends the report's title and its table, one row per data row, with the column titles
        /// of the report definition.
        /// </summary>
        private static void AppendReport(StringBuilder body, Report report, bool html)
        {
            DataTable table = report.DT;
            if (!html)
            {
                body.Append("\r\n\r\n").Append(report.Title).Append("\r\n");
                foreach (DataColumn column in table.Columns)
                    body.Append(ReportingEngine.GetReportTitle(report, column.ColumnName)).Append('\t');
                foreach (DataRow row in table.Rows)
                    body.Append("\r\n").Append(string.Join("\t", row.ItemArray));
                return;
            }

            body.Append("<h3>").Append(WebUtility.HtmlEncode(report.Title)).Append("</h3><table border=\"1\"><tr>");
            foreach (DataColumn column in table.Columns)
                body.Append("<th>").Append(WebUtility.HtmlEncode(ReportingEngine.GetReportTitle(report, column.ColumnName))).Append("</th>");
            body.Append("</tr>");
            foreach (DataRow row in table.Rows)
            {
                body.Append("<tr>");
                foreach (object value in row.ItemArray)
                    body.Append("<td>").Append(WebUtility.HtmlEncode(Convert.ToString(value))).Append("</td>");
                body.Append("</tr>");
            }
            body.Append("</table>");
        }
    }
}
