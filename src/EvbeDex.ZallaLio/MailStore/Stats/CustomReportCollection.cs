/*
 * Holds custom reports in memory under an id compared without regard to case. Every read and
 * change takes one lock, so callers on several threads see a consistent list.
 */
using System;
using System.Collections.Generic;
using EvbeDex.Common;

namespace EvbeDex.ZallaLio.MailStore.Stats
{
    public class CustomReportCollection
    {
        private List<CustomReport> customReportList = new List<CustomReport>();
        private object customReportsLockObj = new object();
        private object customReportsFileLockObj = new object();

        /// <summary>
        /// Returns a copy, so callers can iterate over it without holding the lock while reports
        /// are added or removed.
        /// </summary>
        public CustomReport[] CustomReports
        {
            get
            {
                CustomReport[] retval;
                lock (customReportsLockObj)
                {
                    retval = customReportList.ToArray();
                }
                return retval;
            }
        }
        public void AddReport(CustomReport customReport)
        {
            // Replaces a blank id with a new GUID written as 32 lower-case hex digits. It does not
            // check for an existing id, so a duplicate can be added.
            if (customReport.id.Trim().Length == 0)
            {
                customReport.id = System.Guid.NewGuid().ToString().Replace("-", "").ToLowerInvariant();
            }

            lock (customReportsLockObj)
            {
                customReportList.Add(customReport);
            }
        }
        /// <summary>
        /// Replaces only the first report whose id matches without regard to case; when nothing
        /// matches, nothing is added.
        /// </summary>
        public void UpdateCustomReport(CustomReport customReport)
        { 
            lock(customReportsLockObj)
            {
                string lowerId = customReport.id.ToLowerInvariant();
                for (int i = 0; i < customReportList.Count; i++)
                {
                    if (customReportList[i].id.ToLowerInvariant() == lowerId)
                    {
                        customReportList[i] = customReport;
                        break;
                    }
                }
            }
        }
        public CustomReport GetReport(string id)
        {
            string lowerId = id.ToLowerInvariant();
            lock (customReportsLockObj)
            {
                for (int i = 0; i < customReportList.Count; i++)
                {
                    if (customReportList[i].id.ToLowerInvariant() == lowerId)
                    {
                        return customReportList[i];
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Builds a new list without any matching report, so every duplicate is removed. Stored ids
        /// are trimmed before the comparison, while the argument is only lower-cased.
        /// </summary>
        public void RemoveReport(string id)
        {
            string lowerId = id.ToLowerInvariant();
            List<CustomReport> newList = new List<CustomReport>();
            lock (customReportsLockObj)
            {
                foreach (CustomReport rpt in customReportList)
                {
                    if (rpt.id.Trim().ToLowerInvariant() != lowerId)
                    {
                        newList.Add(rpt);
                    }
                }
                customReportList = newList;
            }
        }
    }
}
