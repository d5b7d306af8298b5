/*
 * Popup that saves a report, with the options picked in it, as a favorite. On first load it
 * fetches the report named by the reportID query value and fills and shows one dropdown per
 * visible report option. It then preselects values from ReportUpdater and keeps the report id in
 * lblID. OKButton_Click reads those controls into a FavoriteReport, sends it through RemoteServers
 * or RemoteMail depending on isUser and the current admin, and then reloads the left bar by
 * script. An empty name stops the save and refills the option dropdowns.
 */
using System;
using System.Web.UI.WebControls;
using RenbeRix.HelperClasses;
using EvbeDex.ReportEngine;
using EvbeDex.ZallaLio.Remoting;
using ZallaLio.RemoteInterface.DataClasses;

namespace RenbeRix.UserControls.Popups
{
    /// <summary>
    /// Popup for adding a report to the favorites
    /// </summary>
    public partial class frmAddFavoriteReport : CustomPage
    {
        /// <summary>
        /// The report is a user report
        /// </summary>
        public bool isUser
        {
            // True only when the level query value is exactly "user"; a missing or empty value,
            // any other value, or another casing gives false.
            get
            {
                if (string.IsNullOrEmpty(Request.QueryString["level"]))
                {
                    return false;
                }

                return Request.QueryString["level"] == "user" ? true : false;
            }
        }

        /// <summary>
        /// Run when the page is loaded
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Page_Load(object sender, EventArgs e)
        {
            AddNoCacheHeadItems();
            if (!IsPostBack)
            {
                Report Rpt;
                // reportID must be in the query string; the report's UsedDefinition supplies the
                // options shown below.
                Rpt = ReportingEngine.GetReport(Request.QueryString["reportID"].ToString(), null);

                // Hidden options get no dropdown; each visible one is filled and shown by
                // LoadOptionValues.
                for (int i = 0; i < Rpt.UsedDefinition.RptOptions.Count; i++)
                {
                    if (Rpt.UsedDefinition.RptOptions[i].Visible)
                    {
                        LoadOptionValues(Rpt, i);
                    }
                }

                // The item values are the keys saved as the favorite's defaultDateRange; the text
                // comes from localized strings.
                drpDateRange.Items.Add(new ListItem(GlobalStrings.Today, "Today"));
                drpDateRange.Items.Add(new ListItem(GlobalStrings.Yesterday, "Yesterday"));
                drpDateRange.Items.Add(new ListItem(GlobalStrings.Last7Days, "Last7Days"));
                drpDateRange.Items.Add(new ListItem(GlobalStrings.Last30Days, "Last30Days"));
                drpDateRange.Items.Add(new ListItem(GlobalStrings.WeekToDate, "WeekToDate"));
                drpDateRange.Items.Add(new ListItem(GlobalStrings.MonthToDate, "MonthToDate"));
                drpDateRange.Items.Add(new ListItem(GlobalStrings.QuarterToDate, "QuarterToDate"));
                drpDateRange.Items.Add(new ListItem(GlobalStrings.YearToDate, "YearToDate"));
                drpDateRange.Items.Add(new ListItem(GlobalStrings.LastWeek, "LastWeek"));
                drpDateRange.Items.Add(new ListItem(GlobalStrings.LastMonth, "LastMonth"));
                drpDateRange.Items.Add(new ListItem(GlobalStrings.LastQuarter, "LastQuarter"));
                drpDateRange.Items.Add(new ListItem(GlobalStrings.LastYear, "LastYear"));
                // Index 2 is Last7Days, the default range.
                drpDateRange.SelectedIndex = 2;

                lblReportItemCont.Text = Rpt.UsedDefinition.ReportTitle;
                txtName.Text = Rpt.UsedDefinition.ReportTitle;
                // A dropdown is visible only if LoadOptionValues found a matching option, so only
                // those dropdowns get the current ReportUpdater selection.
                if (drpRows.Visible)
                    drpRows.SelectedValue = ReportUpdater.MaxRows;
                if (drpSortBy.Visible)
                    drpSortBy.SelectedValue = ReportUpdater.Sort;
                if (drpSortOrder.Visible)
                    drpSortOrder.SelectedValue = ReportUpdater.SortOrder;
                if (drpChart.Visible)
                    drpChart.SelectedValue = ReportUpdater.ChartType;
                // Values may hold fewer than two entries, and the count checks keep the indexers
                // in range; with one entry, Value1 is set and Value2 is left alone.
                if (drpValue1.Visible && ReportUpdater.Values.Count > 0)
                    drpValue1.SelectedValue = ReportUpdater.Values[0];
                if (drpValue2.Visible && ReportUpdater.Values.Count > 1)
                    drpValue2.SelectedValue = ReportUpdater.Values[1];
                if (drpGroupBy.Visible)
                    drpGroupBy.SelectedValue = ReportUpdater.GroupBy;

                // lblID keeps the id HTML-encoded across postbacks; OKButton_Click decodes it back
                // before saving.
                if (Request.QueryString["reportID"] != null)
                    lblID.Text = Server.HtmlEncode(Request.QueryString["reportID"]);
            }
        }

        private void LoadOptionValues(Report Rpt, int i)
        {
            // Adds one item per value of option i to the dropdown matching the option's name and
            // makes that dropdown visible; option names outside the switch add nothing.
            for (int j = 0; j < Rpt.UsedDefinition.RptOptions[i].Values.Count; j++)
            {
                if (Rpt.UsedDefinition.RptOptions[i].Visible)
                {
                    switch (Rpt.UsedDefinition.RptOptions[i].Name)
                    {
                        case "MaxRows":
                            drpRows.Visible = true;
                            // Row counts are added as plain text, so item text and value are the
                            // same, and the value is later passed to int.Parse.
                            drpRows.Items.Add(Rpt.UsedDefinition.RptOptions[i].Values[j]);
                            break;
                        case "Sort":
                            drpSortBy.Visible = true;
                            // Sort, Value1 and Value2 items show the report's title for the value
                            // and keep the raw value.
                            drpSortBy.Items.Add(new ListItem(ReportingEngine.GetReportTitle(Rpt, Rpt.UsedDefinition.RptOptions[i].Values[j]), Rpt.UsedDefinition.RptOptions[i].Values[j]));
                            break;
                        case "SortOrder":
                            drpSortOrder.Visible = true;
                            // The label is a localized string looked up by "@" plus the value with
                            // spaces removed, e.g. "Top Ten" becomes "@TopTen".
                            drpSortOrder.Items.Add(new ListItem(GlobalString("@" + Rpt.UsedDefinition.RptOptions[i].Values[j].Replace(" ", "")), Rpt.UsedDefinition.RptOptions[i].Values[j]));
                            break;
                        case "Chart":
                            drpChart.Visible = true;
                            // Chart and GroupBy labels use the "~Reporting_" key prefix, e.g. "Bar
                            // Chart" becomes "~Reporting_BarChart".
                            drpChart.Items.Add(new ListItem(GlobalString("~Reporting_" + Rpt.UsedDefinition.RptOptions[i].Values[j].Replace(" ", "")), Rpt.UsedDefinition.RptOptions[i].Values[j]));
                            break;
                        case "Value1":
                            drpValue1.Visible = true;
                            drpValue1.Items.Add(new ListItem(ReportingEngine.GetReportTitle(Rpt, Rpt.UsedDefinition.RptOptions[i].Values[j]), Rpt.UsedDefinition.RptOptions[i].Values[j]));
                            break;
                        case "Value2":
                            drpValue2.Visible = true;
                            drpValue2.Items.Add(new ListItem(ReportingEngine.GetReportTitle(Rpt, Rpt.UsedDefinition.RptOptions[i].Values[j]), Rpt.UsedDefinition.RptOptions[i].Values[j]));
                            break;
                        case "GroupBy":
                            drpGroupBy.Visible = true;
                            drpGroupBy.Items.Add(new ListItem(GlobalString("~Reporting_" + Rpt.UsedDefinition.RptOptions[i].Values[j].Replace(" ", "")), Rpt.UsedDefinition.RptOptions[i].Values[j]));
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Click event for save button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void OKButton_Click(object sender, EventArgs e)
        {
            Report Rpt;

            // A blank or whitespace-only name stops the save; the report is loaded again and the
            // option dropdowns are refilled before returning.
            if (txtName.Text.Trim() == "")
            {
                ResultFailure = Strings.UserControls.Popups.frmAddFavoriteReport.ErrorFavoriteNoName;

                Rpt = ReportingEngine.GetReport(Request.QueryString["reportID"].ToString(), null);

                for (int i = 0; i < Rpt.UsedDefinition.RptOptions.Count; i++)
                {
                    if (Rpt.UsedDefinition.RptOptions[i].Visible)
                    {
                        LoadOptionValues(Rpt, i);
                    }
                }
                return;
            }

            var fr = new FavoriteReport();

            // The id is decoded from lblID rather than read from the query string, so it is the
            // one stored on first load.
            fr.idReport = Server.HtmlDecode(lblID.Text);
            fr.name = txtName.Text;
            fr.chartValue1 = drpValue1.SelectedValue;
            fr.chartValue2 = drpValue2.SelectedValue;

            // Any casing of "none" in the first value drops the chart selection and stores "None".
            if(fr.chartValue1.ToUpper() != "NONE")
                fr.chartType = drpChart.SelectedValue;
            else
                fr.chartType = "None";
            
            fr.sortBy = drpSortBy.SelectedValue;
            // The sort order is stored as 1 when DetermineDBSortOrder returns true for the
            // selected text, and as 0 otherwise.
            fr.sortOrder = ReportUpdater.DetermineDBSortOrder(drpSortOrder.SelectedValue) ? 1 : 0;
            fr.defaultDateRange = drpDateRange.SelectedValue;
            // A report with no MaxRows option leaves the rows dropdown empty and keeps the
            // favorite's default row count.
            if (drpRows.Items.Count > 0)
                fr.rowsToShow = int.Parse(drpRows.SelectedValue);
            // A report with no GroupBy option saves an empty group.
            fr.groupBy = drpGroupBy.Visible ? drpGroupBy.SelectedValue : "";
            // The system administrator's favorites are the server's; a user's are kept with the mailbox.
            if (!isUser && Global.CurrentAdmin != null)
                RemoteServers.AddFavoriteReport(Global.CurrentUser.sessionStr, fr);
            else
                RemoteMail.AddFavoriteReport(Global.CurrentUser.sessionStr, Global.CurrentUser.EmailAddress, fr);
            // Runs only after the favorite is stored, and tells the page to reload its left bar.
            InjectScript.Text = "<script>ReloadLeftBar();</script>";
        }        
    }
}

/// <summary>
/// Flwup Enums
/// </summary>
enum FollowUpStatus
{
    /// <summary>
    /// None
    /// </summary>
    flwupNone = 0,
    /// <summary>
    /// Complete
    /// </summary>
    flwupComplete,
    /// <summary>
    /// Marked
    /// </summary>
    flwupMarked,
    /// <summary>
    /// Max
    /// </summary>
    flwupMAX,
}
