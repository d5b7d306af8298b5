/*
 * Page that adds a custom report with a name and a default date range, passing the isUser flag
 * from the query string to ReportHelper. Page_Load runs the enterprise check and tab setup on
 * every request but fills the date-range list only once. The save handler validates, stores the
 * new report, then tells the parent frame to reload its section and open the edit page for that
 * report.
 */
using System;
using System.Web.UI;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Skinning;
using EvbeDex.Reports;

namespace RenbeRix.Reports
{
    public partial class frmAddCustomReport : RenbeRix.HelperClasses.CustomPage 
    {
        public bool isUser
        {
            get
            {
                // This is true only when level is exactly user; the comparison is case-sensitive,
                // so level=User counts as false.
                if (string.IsNullOrEmpty(Request.QueryString["level"])) { return false; }
                else if (Request.QueryString["level"] == "user") { return true; }
                return false;
            }
        }
        protected void Page_Load(object sender, System.EventArgs e)
        {
            Title = GlobalStrings.CustomReport;
            ReportHelper.RedirectIfNotEnterprise(isUser);
            PrometheusHelper.Setup(TabStrip, null, this);

            // Items are added only on the first request, so postbacks do not append a second set.
            if (!IsPostBack)
            {
                drpDateRange.Items.Add(new System.Web.UI.WebControls.ListItem(GlobalStrings.Today, "Today"));
                drpDateRange.Items.Add(new System.Web.UI.WebControls.ListItem(GlobalStrings.Yesterday, "Yesterday"));
                drpDateRange.Items.Add(new System.Web.UI.WebControls.ListItem(GlobalStrings.Last7Days, "Last7Days"));
                drpDateRange.Items.Add(new System.Web.UI.WebControls.ListItem(GlobalStrings.Last30Days, "Last30Days"));
                drpDateRange.Items.Add(new System.Web.UI.WebControls.ListItem(GlobalStrings.WeekToDate, "WeekToDate"));
                drpDateRange.Items.Add(new System.Web.UI.WebControls.ListItem(GlobalStrings.MonthToDate, "MonthToDate"));
                drpDateRange.Items.Add(new System.Web.UI.WebControls.ListItem(GlobalStrings.QuarterToDate, "QuarterToDate"));
                drpDateRange.Items.Add(new System.Web.UI.WebControls.ListItem(GlobalStrings.YearToDate, "YearToDate"));
                drpDateRange.Items.Add(new System.Web.UI.WebControls.ListItem(GlobalStrings.LastWeek, "LastWeek"));
                drpDateRange.Items.Add(new System.Web.UI.WebControls.ListItem(GlobalStrings.LastMonth, "LastMonth"));
                drpDateRange.Items.Add(new System.Web.UI.WebControls.ListItem(GlobalStrings.LastQuarter, "LastQuarter"));
                drpDateRange.Items.Add(new System.Web.UI.WebControls.ListItem(GlobalStrings.LastYear, "LastYear"));
                // Index 2 is the third item added, so Last7Days is preselected.
                drpDateRange.SelectedIndex = 2;
            }
        
        }
        
        protected void SaveCustomReport_Click(object sender, System.EventArgs e)            
        {
            if (ValidateSettings()) 
            {
                ZallaLio.RemoteInterface.DataClasses.CustomReport customReport = new ZallaLio.RemoteInterface.DataClasses.CustomReport();
                // A Guid's default string is 36 characters with four hyphens. Removing them leaves
                // 32 lowercase hex digits, which serve as the report id and go into the redirect
                // URL.
                customReport.id = System.Guid.NewGuid().ToString().Replace("-", "").ToLowerInvariant();
                customReport.name = txtName.Text;
                customReport.defaultDateRange = drpDateRange.SelectedValue;
                
                ReportHelper.AddCustomReport(customReport, isUser);   
                
                // The level=user& segment is added only for user-level reports. For example, a
                // user report with id abc opens
                // Reporting/frmEditCustomReport.aspx?level=user&customID=abc under the virtual app
                // path.
                ClientScript.RegisterClientScriptBlock(GetType(), "UpdateRedirect", "parent.UpdateSection('reload'); parent.UpdateFrame('" + EvbeDex.Web.WebPath.VirtualAppPath + "Reporting/frmEditCustomReport.aspx?" + (isUser ? "level=user&" : "") + "customID=" + customReport.id + "');", true);
            }
        }
    }
}
