/*
 * Fills a traffic dashboard with live thread counts and two generated reports. Each page load asks
 * RemoteWrapper for current statistics and writes the SMTP, POP, IMAP and delivery thread counts
 * into indicator text boxes. It then builds the report area from ChartCode followed by TableCode.
 * Each of these returns markup cached in Users.UserCache when it is present, or else runs a report
 * through ReportingEngine and caches the result.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using EvbeDex.ReportEngine;
using EvbeDex.Common.Utilities;
using EvbeDex.Web.HttpHandlers;
using EvbeDex.Web.WebControls;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Logs;
using Users = RenbeRix.HelperClasses.Users;
using EvbeDex.Web;
using EvbeDex.HyperControls;
using ZallaLio.RemoteInterface.DataClasses;

using System.Linq.Dynamic.Core;

namespace RenbeRix.SystemAdmin
{
    public class frmTrafficDashboard : CustomPage
    {
        /// <summary>
        /// Returns the generated report table as display markup for the literal on the page.
        /// </summary>
        public string TableCode
        {
            get
            {
                // A cache hit skips regenerating the report.
                var tableCode = Users.UserCache.GetCachedItem("DashboardTrafficTableCode") as string;
                if (tableCode != null)
                    return tableCode;

                // Start and end are both set to the current time, and the date range itself is
                // hidden from the output.
                var reportParms = new Dictionary<string, object> { { "StartDate", DateTime.Now }, { "EndDate", DateTime.Now } };
                var report = ReportingEngine.GetReport("8B17C984A1854521B4836F340CEFF54F", reportParms);
                report.Target = ReportTarget.WebDisplay;
                report.UsedDefinition.ShowDateRange = false;
                // The generated web markup is what gets cached and returned.
                tableCode = report.Generate(true);
                // Kept for only two seconds through CacheItem, far shorter than the chart's five
                // minutes, so the table is rebuilt much more often.
                Users.UserCache.CacheItem("DashboardTrafficTableCode", tableCode, TimeSpan.FromMilliseconds(2000));

                return tableCode;
            }
        }

        public string ChartCode
        {
            get
            {
                var chartCode = Users.UserCache.GetCachedItem("DashboardTrafficChartCode") as string;
                if (chartCode != null)
                    return chartCode;

                var reportParms = new Dictionary<string, object> { { "StartDate", DateTime.Now }, { "EndDate", DateTime.Now } };
                var report = ReportingEngine.GetReport("217F5E2EE7A94FEF85810664D02D1413", reportParms);
                report.Target = ReportTarget.WebDisplay;
                report.UsedDefinition.ShowDateRange = false;
                chartCode = report.Generate(true);
                // Cached through CacheItemAbsolute for five minutes, so the same chart markup is
                // reused for that period and rebuilt after it.
                Users.UserCache.CacheItemAbsolute("DashboardTrafficChartCode", chartCode, TimeSpan.FromMinutes(5));
                
                return chartCode;
            }
        }

        protected HyperTabStrip TabStrip;
        protected HyperTabItem Tab1;
        protected HyperTabItem Tab2;
        protected HyperMultiPage MP1;
        protected HyperPageView PageViewConnections;
        protected UpdatePanel UpdatePanel2;
        protected System.Web.UI.Timer refreshClient;
        protected SettingsContainer SettingsContainer1;
        protected SettingsHeader SMTPCon;
        protected TextSetting txtServerStatus;
        protected SettingsHeader popStatus;
        protected TextSetting txtPopCon;
        protected SettingsHeader IMAPStatus;
        protected TextSetting txtImapStatus;
        protected SettingsHeader deliverystatus;
        protected TextSetting txtDeliveryThreads;
        protected HyperPageView PageViewUsage;
        protected UpdatePanel UpdatePanel1;
        protected Literal litReport;

        protected void Page_Load(object sender, System.EventArgs e)
        {
            CommonCssHandler.RegisterCommonCssFile(this, "Reporting/");
            Title = GlobalStrings.Dashboards;
            SetupFlashGauges();
            // Chart markup comes first, then the table, both in the same literal.
            litReport.Text = ChartCode + TableCode;
        }

        private void SetupFlashGauges()
        {
            // A single statistics call supplies all four counts shown below.
            var currentStats = RemoteWrapper.GetCurrentStatistics(Global.CurrentUser);

            txtServerStatus.Text = currentStats.smtpThreads.ToString();
            txtServerStatus.CssClass = "indicator";

            txtPopCon.Text = currentStats.popThreads.ToString();
            txtPopCon.CssClass = "indicator";

            txtImapStatus.Text = currentStats.imapThreads.ToString();
            txtImapStatus.CssClass = "indicator";

            txtDeliveryThreads.Text = currentStats.deliveryThreads.ToString();
            txtDeliveryThreads.CssClass = "indicator";
        }
    }
}
