using System;
using System.Collections.Generic;
using System.Linq;
using EvbeDex.Common;
using EvbeDex.LicensingEx;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.Standards;

namespace EvbeDex.ZallaLio.MailStore.Stats
{
    /// <summary>
    /// Collection of email reports
    /// </summary>
    public class EmailReportCollection
    {
        List<EmailReport> emailReportList = new List<EmailReport>();
        object emailReportsLockObj = new object();
        object emailReportsFileLockObj = new object();

        /// <summary>
        /// Gets the email reports in this collection.
        /// </summary>
        public EmailReport[] EmailReports
        {
            get 
            {
                EmailReport[] returnArray;
                lock (emailReportsLockObj)
                {
                    returnArray = emailReportList.ToArray();
                }
                return returnArray; 
            }
        }

        /// <summary>
        /// Adds a report to this collection.
        /// Generates a guid for the report if one does not
        /// already exist.
        /// </summary>
        /// <param name="emailReport">The report that should be added.</param>
        public void AddReport(EmailReport emailReport)
        {
            // Reports without an id get a 32-character lowercase hex guid, so id lookups work on
            // them.
            if (emailReport.id.Trim().Length == 0)
                emailReport.id = Guid.NewGuid().ToString().Replace("-", "").ToLowerInvariant();

            if (emailReport.name.Trim().Length == 0)
                emailReport.name = "MyEmailReport";

            lock (emailReportsLockObj)
            {
                emailReportList.Add(emailReport);
            }
        }

        /// <summary>
        /// Updates an existing email report in this collection with the
        /// properties on the provided report.
        /// </summary>
        /// <param name="emailReport">The report that contains the new properties.</param>
        public void UpdateEmailReport(EmailReport emailReport)
        {
            lock (emailReportsLockObj)
            {
                string id = emailReport.id.ToLowerInvariant();
                for (int i = 0; i < emailReportList.Count; i++)
                {
                    // Ids are compared ignoring case; only the first match is replaced, and an
                    // unknown id changes nothing.
                    if (emailReportList[i].id.ToLowerInvariant() == id)
                    {
                        emailReportList[i] = emailReport;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Gets a report by id.
        /// </summary>
        /// <param name="id">The report id.</param>
        /// <returns>The report with the given id or null if it does not exist.</returns>
        public EmailReport GetReport(string id)
        {
            id = id.ToLowerInvariant();
            lock (emailReportsLockObj)
            {
                for (int i = 0; i < emailReportList.Count; i++)
                {
                    if (emailReportList[i].id.ToLowerInvariant() == id)
                    {
                        return emailReportList[i];
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Removes a report based on its id.
        /// </summary>
        /// <param name="id">The id of the report to delete.</param>
        public void RemoveReport(string id)
        {
            id = id.ToLowerInvariant();
            List<EmailReport> tempEmailReportList = new List<EmailReport>();
            lock (emailReportsLockObj)
            {
                foreach (EmailReport emailReport in emailReportList)
                {
                    // Unlike the other lookups, the stored id is trimmed here, so an id with extra
                    // spaces can still be removed.
                    if (emailReport.id.Trim().ToLowerInvariant() != id)
                        tempEmailReportList.Add(emailReport);
                }

                // A new list is put in its place rather than editing in place, so arrays handed
                // out earlier by EmailReports are not affected.
                emailReportList = tempEmailReportList;
            }
        }
    }
}
