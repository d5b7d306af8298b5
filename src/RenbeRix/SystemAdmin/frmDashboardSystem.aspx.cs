/*
 * Builds the system dashboard. Page_Load registers the shared reporting CSS, fills the CPU, memory
 * and DNS cache figures, shows the service start time and uptime, then places the HTML of four
 * reports into a literal. The figures come from two remote calls: GetCurrentStatistics feeds the
 * gauges and GetStats supplies the last service start. The report HTML is built in OtherReportCode
 * and cached under one key for five seconds, so page loads within that window reuse the same
 * markup instead of generating all four reports again.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using ZallaLio.RemoteInterface.DataClasses;
using EvbeDex.Web.Controls;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Misc;
using EvbeDex.Web.HttpHandlers;
using EvbeDex.Web;
using EvbeDex.ReportEngine;


namespace RenbeRix.SystemAdmin
{
    /// <summary>
    /// Represents functionality for the system dashboard form
    /// </summary>
    public partial class frmDashboardSystem : CustomPage
    {
        /// <summary>
        /// Gets the 'Other' report code
        /// </summary>
        public string OtherReportCode
        {
            get
            {
                //Caching the entire contents becomes much easier because the 'Other' reports realistically don't need to update very frequently
                const string OTHER_REPORT_CACHE_KEY = "DashboardSystemOtherReportCode";
                // A missing or expired entry, or one that is not a string, comes back as null and
                // falls through to regeneration.
                var retVal = HelperClasses.Users.UserCache.GetCachedItem(OTHER_REPORT_CACHE_KEY) as string;
                if (retVal != null)
                    return retVal;

                // Start and end are both the current time, and ShowDateRange is switched off
                // below, so no date range is shown on the reports.
                var variables = new Dictionary<string, object>() { { "StartDate", DateTime.Now }, { "EndDate", DateTime.Now } };
                var activityReport = ReportingEngine.GetReport("AA478A1B0DED42EF81FD537D1993163F", variables);
                var domainCountReport = ReportingEngine.GetReport("B1D8D206169D4069A572F451B30B81FC", variables);
                var storageReport = ReportingEngine.GetReport("20C07A6BFF554F869AFC4E7D3158AB70", variables);
                var dbReport = ReportingEngine.GetReport("BF3BFA7232F04E30B2C1162117C50623", variables);
                activityReport.UsedDefinition.ShowDateRange = false;
                domainCountReport.UsedDefinition.ShowDateRange = false;
                storageReport.UsedDefinition.ShowDateRange = false;
                dbReport.UsedDefinition.ShowDateRange = false;
                activityReport.Target = ReportTarget.WebDisplay;
                domainCountReport.Target = ReportTarget.WebDisplay;
                storageReport.Target = ReportTarget.WebDisplay;
                dbReport.Target = ReportTarget.WebDisplay;
                // The four outputs are concatenated in a fixed order: activity, domain count,
                // storage, then database.
                retVal = activityReport.Generate(true) + domainCountReport.Generate(true) + storageReport.Generate(true) + dbReport.Generate(true);
                // The absolute expiry keeps the cached HTML from being reused more than five
                // seconds after it was generated.
                HelperClasses.Users.UserCache.CacheItemAbsolute(OTHER_REPORT_CACHE_KEY, retVal, TimeSpan.FromMilliseconds(5000));
                return retVal;
            }
        }

        /// <summary>
        /// Handler for the Page Load event
        /// </summary>
        /// <param name="sender">The object that fired this event</param>
        /// <param name="e">The arguments for this event</param>
        protected void Page_Load(object sender, EventArgs e)
        {
            CommonCssHandler.RegisterCommonCssFile(this, "Reporting/");
            Title = GlobalStrings.Dashboards;

            SetupFlashGauges();

            var stats = RemoteWrapper.GetStats(Global.CurrentUser);
            
            lblStartTime.Text = stats.LastServiceStart.ToString();
            // Local time is used on both sides of the subtraction, and the helper below keeps only
            // days, hours and minutes, so seconds are dropped.
            lblUpTime.Text = GetFriendlyTimeSpanString(DateTime.Now - stats.LastServiceStart);

            // The literal receives the report HTML exactly as generated.
            litReport.Text = OtherReportCode;
        }

        #region Gauges
        /// <summary>
        /// Build HTML string for the flash gauges
        /// </summary>
        private void SetupFlashGauges()
        {
            CurrentStatistics stats = RemoteWrapper.GetCurrentStatistics(Global.CurrentUser);
            int memoryUsed = 0;
            // The guard avoids dividing by zero. The result gets +1 and is then clamped to 0..100;
            // for example, Memory 2 and Total 8 give 25, so 26% is shown, while memory equal to
            // the total gives 101, which is clamped to 100.
            if (stats.TotalSystemMemory > 0)
                memoryUsed = Convert.ToInt32(stats.Memory * 100 / stats.TotalSystemMemory) + 1;
            if (memoryUsed < 0)
                memoryUsed = 0;
            if (memoryUsed > 100)
                memoryUsed = 100;

            // CPU is capped at 100 but has no lower bound.
            txtCPU.Text = (stats.Cpu > 100 ? 100 : stats.Cpu).ToString() + "%";
            txtCPU.CssClass = "indicator";

            txtMemory.Text = memoryUsed.ToString() + "%";
            txtMemory.CssClass = "indicator";

            lblHitsMisses.Text = string.Format("{0} / {1}", stats.DnsCacheHits, stats.DnsCacheMisses);
            // Negative totals are shown as zero.
            lblTotalCached.Text = Math.Max(0, stats.DnsCacheTotalItems).ToString();
        }
        #endregion
        #region HelperMethods
        /// <summary>
        /// Get a friendly date string
        /// </summary>
        /// <param name="ts">The time span to get the string representation of</param>
        /// <returns>The string representation of the time span</returns>
        private string GetFriendlyTimeSpanString(TimeSpan ts)
        {
            // Each part gets its count plus a singular and a plural format string.
            string days = ResourceStringHelper.FormatItemCounter(ts.Days, GlobalStrings.DayFormatString, GlobalStrings.DaysFormatString);
            string hours = ResourceStringHelper.FormatItemCounter(ts.Hours, GlobalStrings.HourFormatString, GlobalStrings.HoursFormatString);
            string minutes = ResourceStringHelper.FormatItemCounter(ts.Minutes, GlobalStrings.MinuteFormatString, GlobalStrings.MinutesFormatString);
            // For example, 26 hours 5 minutes gives Days 1, Hours 2, Minutes 5.
            return string.Format("{0}, {1}, {2}", days, hours, minutes);
        }
        #endregion
    }
}
