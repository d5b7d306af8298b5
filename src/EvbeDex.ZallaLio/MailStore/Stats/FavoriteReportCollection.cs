using System;
using System.Collections.Generic;
using System.Linq;

namespace EvbeDex.ZallaLio.MailStore.Stats{
    public class FavoriteReportCollection {

        private List<FavoriteReport> favoriteReportList = new List<FavoriteReport>();
        /// <summary>
        /// Only the list lock is used in the shown code.
        /// </summary>
        private object favoriteReportsLockObj = new object();
        private object favoriteReportsFileLockObj = new object();

        /// <summary>
        /// Get the favorite reports in this collection
        /// </summary>
        public FavoriteReport[] FavoriteReports {
            get {
                lock (favoriteReportsLockObj) {
                    // Returns a copy so callers can enumerate without holding the lock.
                    return favoriteReportList.ToArray();
                }
            }

        }

        /// <summary>
        /// Add a favorite report to this collection.  If the id is empty, a new one is generated.
        /// </summary>
        public void AddReport(FavoriteReport favoriteReport) {
            // Trim means an id of only spaces also gets a new one, e.g. 32 lowercase hex digits
            // with dashes removed.
            if (favoriteReport.id.Trim().Length == 0)
                favoriteReport.id = Guid.NewGuid().ToString().Replace("-", "").ToLowerInvariant();

            if (favoriteReport.name.Trim().Length == 0)
                favoriteReport.name = "MyFavoriteReport";

            lock (favoriteReportsLockObj) {
                // No duplicate check, so adding a report whose id already exists leaves two
                // entries.
                favoriteReportList.Add(favoriteReport);
            }
        }

        /// <summary>
        /// Update an existing report in this collection
        /// </summary>
        public void UpdateFavoriteReport(FavoriteReport favoriteReport) {
            string idLowerInvariant = favoriteReport.id.ToLowerInvariant();
            lock (favoriteReportsLockObj) {
                for (int i = 0; i < favoriteReportList.Count; i++) {
                    // Ids match ignoring case; only the first match is replaced, and an unknown id
                    // changes nothing.
                    if (favoriteReportList[i].id.ToLowerInvariant() == idLowerInvariant) {
                        favoriteReportList[i] = favoriteReport;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Retrieve a report from this collection by report id
        /// </summary>
        public FavoriteReport GetReport(string id) {
            FavoriteReport report;
            string reportId = id.ToLowerInvariant();
            lock (favoriteReportsLockObj) {
                for (int i = 0; i < favoriteReportList.Count; i++) {
                    // Returns the stored instance itself, not a copy, so changes to it affect the
                    // collection.
                    if (favoriteReportList[i].id.ToLowerInvariant() == reportId) {
                        report = favoriteReportList[i];
                        return report;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Remove a report from this collection by report id.
        /// </summary>
        public void RemoveReport(string id) {
            string reportId = id.ToLowerInvariant();
            List<FavoriteReport> reportsToKeep = new List<FavoriteReport>();
            lock (favoriteReportsLockObj) {
                foreach (FavoriteReport favoriteReport in favoriteReportList) {
                    // Stored ids are trimmed here but the given id is not, so an id passed with
                    // surrounding spaces matches nothing.
                    if (favoriteReport.id.Trim().ToLowerInvariant() != reportId) //so long as this report isn't the one we're removing, keep it in the collection.
                        reportsToKeep.Add(favoriteReport);
                }
                // Swaps in a new list rather than removing in place, removing every report with
                // the matching id.
                favoriteReportList = reportsToKeep;
            }
        }
    }
}
