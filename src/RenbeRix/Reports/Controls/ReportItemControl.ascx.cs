/*
 * Renders one report item as a bar of option menus followed by the report's generated HTML. The
 * constructor fills each menu's Items from the definition's user options through GetOptions, so
 * each menu can build its entries when OnInit adds it to Controls. On the first, non-postback
 * load, OnLoad sets the date range from session or the report's time frame, and LoadChart
 * pre-checks entries. When ForceReload is set, GenerateReportData turns the checked entries into
 * report variables, generates the report and stores the date range in session; RenderChildren then
 * writes the menus and that HTML.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using EvbeDex.Common;
using EvbeDex.ReportEngine;
using EvbeDex.ReportEngine.Definition;
using EvbeDex.HyperControls;
using EvbeDex.Reports;
using EvbeDex.Web;
using EvbeDex.Web.Controls;
using EvbeDex.Web.WebControls;

namespace RenbeRix.Reports.Controls
{
    /// <summary>
    /// A class for creating an option for a menu toolbar.
    /// </summary>
    public class ReportItemOptionControlValue
    {
        /// <summary>
        /// The display text for the option item.
        /// </summary>
        public string Text;

        /// <summary>
        /// The associated value for the option item
        /// </summary>
        public string Value;
    }

    /// <summary>
    /// Manages the available variables used to apply specific behaviors.
    /// </summary>
    public class ReportItemOptionControlValueSets
    {
        /// <summary>
        /// The behaviors that are available.
        /// </summary>
        public List<ReportItemOptionControlValue> Items = new List<ReportItemOptionControlValue>();

        /// <summary>
        /// When true, the menu builders skip the separator they would otherwise insert before this
        /// set; the first set never gets one anyway.
        /// </summary>
        public bool NoSeparatorBefore { get; set; }

        /// <summary>
        /// The behavior to use on the report options
        /// </summary>
        public string Variable { get; set; }

        /// <summary>
        /// Indication of if the sub item is to be shown as a child menu or in-line menu
        /// </summary>
        public bool ShowAsSubMenu { get; set; }

        /// <summary>
        /// The text to be shown on the sub menu item
        /// </summary>
        public string MenuText { get; set; }

        /// <summary>
        /// Flag indicating if the system should allow multiple selections
        /// </summary>
        public bool AllowMultipleSelection { get; set; }
    }

    /// <summary>
    /// Controls the display and rendering of the report
    /// </summary>
    public class ReportItemControl : Panel, INamingContainer
    {
        /// <summary>
        /// Its start and end dates are passed to the report by GenerateReportData and stored in
        /// session after a successful generation.
        /// </summary>
        private readonly ReportItemDateControl ReportDateControl = new ReportItemDateControl() { ID = "ReportDateControl" };
        /// <summary>
        /// Each option menu is created in the constructor with the report and filled by its Setup
        /// method before OnInit adds it.
        /// </summary>
        private readonly ReportItemOptionControl ChartMenu;
        private readonly ReportItemOptionControl GroupMenu;
        private readonly ReportItemOptionControl SortMenu;
        private readonly ReportItemOptionControl TableMenu;
        private ButtonBarImageIcon GenerateReportButton = new ButtonBarImageIcon() { ID = "GenerateReport", CssClass = "RefreshButton icon icon-generate" };
        private MenuBar ReportMenu = new MenuBar() { ID = "menuReport" };

        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="rpt">The report that a user is working with.</param>
        public ReportItemControl(Report rpt)
        {
            TheReport = rpt;

            // ZIndex goes to each menu's inline selection control; group and chart use 3, sort and
            // table use 2.
            GroupMenu = new ReportItemOptionControl(TheReport) { ID = "GroupMenu", EnableViewState = true, ZIndex = 3 };
            SortMenu = new ReportItemOptionControl(TheReport) { ID = "SortMenu", EnableViewState = true, ZIndex = 2 };
            ChartMenu = new ReportItemOptionControl(TheReport) { ID = "ChartMenu", EnableViewState = true, ZIndex = 3 };
            TableMenu = new ReportItemOptionControl(TheReport) { ID = "TableMenu", EnableViewState = true, ZIndex = 2 };

            // The Setup calls must run before OnInit adds the menus, because each menu builds its
            // entries from Items when its own OnInit calls Create.
            SetupDateMenu();
            SetupGroupMenu();
            SetupSortMenu();
            SetupChartMenu();
            SetupTableMenu();

            // The row-count menu is shown only when there is no grouping menu, even if the
            // definition offers max-row values.
            TableMenu.Visible = TableMenu.Visible && !GroupMenu.Visible;
        }

        /// <summary>
        /// Gets or sets the parent report ID for this report.
        /// </summary>
        public string ParentReportID { get; set; }

        /// <summary>
        /// Gets or sets teh report for this control
        /// </summary>
        protected Report TheReport { get; set; }

        /// <summary>
        /// Gets or sets the flag of if the report data should be generated again
        /// </summary>
        public bool ForceReload { get; set; }

        /// <summary>
        /// Gets or sets the generated HTML report data.
        /// </summary>
        public string GeneratedReportData { get; set; }

        /// <summary>
        /// Gets or sets the name of the domain to process reporting for
        /// </summary>
        public string DomainName { get; set; }

        /// <summary>
        /// Gets or sets the email of the user to report on
        /// </summary>
        public string UserEmail { get; set; }

        /// <summary>
        /// Sets up relationship between controls
        /// </summary>
        /// <param name="e"></param>
        protected override void OnInit(EventArgs e)
        {
            // Adding the menus here runs their OnInit, where they build entries from the Items
            // filled in the constructor.
            Controls.Add(ReportDateControl);
            Controls.Add(GroupMenu);
            Controls.Add(SortMenu);
            Controls.Add(ChartMenu);
            Controls.Add(TableMenu);
            base.OnInit(e);
        }

        /// <summary>
        /// Pre-checks menu entries from the first element of each string array in TheReport.Vars,
        /// falling back to the first table or chart configuration. It must run after the menus have
        /// built their entries, because SelectValue only checks entries that already exist and does
        /// nothing for a value with no matching entry.
        /// </summary>
        private void LoadChart()
        {
            if (TheReport.UsedDefinition.TableConfig.Count > 0)
            {
                ReportTableConfig tableConfig = TheReport.UsedDefinition.TableConfig[0];

                // MaxRows falls back to the table's DefaultRows and then to "10"; the value is
                // only checked if the table menu has a matching "MaxRows=" entry.
                string[] reportMaxRows = ((Dictionary<string, object>)TheReport.Vars).GetValueOrDefault("MaxRows") as string[];
                if (reportMaxRows != null &&
                    reportMaxRows.Length >= 1)
                    TableMenu.SelectValue("MaxRows", reportMaxRows[0]);
                else if ((tableConfig.DefaultRows).HasValue())
                    TableMenu.SelectValue("MaxRows", tableConfig.DefaultRows);
                else
                    TableMenu.SelectValue("MaxRows", "10");

                string[] reportSortBy = ((Dictionary<string, object>)TheReport.Vars).GetValueOrDefault("SortBy") as string[];
                if (reportSortBy != null &&
                    reportSortBy.Length >= 1)
                    SortMenu.SelectValue("SortBy", reportSortBy[0]);
                else if (tableConfig.Sort.HasValue())
                    SortMenu.SelectValue("SortBy", tableConfig.Sort);

                // A stored SortOrder of "0" means Descending and any other value Ascending; a
                // configured SortOrder is Ascending when it contains "asc", so "desc" gives
                // Descending.
                string[] reportSortOrder = ((Dictionary<string, object>)TheReport.Vars).GetValueOrDefault("SortOrder") as string[];
                if (reportSortOrder != null &&
                    reportSortOrder.Length >= 1)
                    SortMenu.SelectValue("SortOrder", reportSortOrder[0] != "0" ? "Ascending" : "Descending");
                else if (tableConfig.SortOrder.HasValue())
                    SortMenu.SelectValue("SortOrder", tableConfig.SortOrder.ContainsInvariant("asc") ? "Ascending" : "Descending");

                // Without a stored GroupBy, the grouping is inferred from the table's data column:
                // the first name in this list that the column contains is checked, so a column
                // containing both Hourly and Daily selects Hourly.
                string[] reportGroupBy = ((Dictionary<string, object>)TheReport.Vars).GetValueOrDefault("GroupBy") as string[];
                if (reportGroupBy != null &&
                    reportGroupBy.Length >= 1)
                    GroupMenu.SelectValue("GroupBy", reportGroupBy[0]);
                else if (tableConfig.Data.Column.Contains("Hourly"))
                    GroupMenu.SelectValue("GroupBy", "Hourly");
                else if (tableConfig.Data.Column.Contains("HourDay"))
                    GroupMenu.SelectValue("GroupBy", "HourDay");
                else if (tableConfig.Data.Column.Contains("Daily"))
                    GroupMenu.SelectValue("GroupBy", "Daily");
                else if (tableConfig.Data.Column.Contains("DayWeek"))
                    GroupMenu.SelectValue("GroupBy", "DayWeek");
                else if (tableConfig.Data.Column.Contains("Weekly"))
                    GroupMenu.SelectValue("GroupBy", "Weekly");
                else if (tableConfig.Data.Column.Contains("Monthly"))
                    GroupMenu.SelectValue("GroupBy", "Monthly");
                else if (tableConfig.Data.Column.Contains("MonthYear"))
                    GroupMenu.SelectValue("GroupBy", "MonthYear");
                else if (tableConfig.Data.Column.Contains("Quarterly"))
                    GroupMenu.SelectValue("GroupBy", "Quarterly");
            }

            // Every stored ChartType and ChartValues entry is checked, not just the first, falling
            // back to the chart config's type flags and Y columns when the variable is absent; an
            // empty stored array checks nothing.
            if (TheReport.UsedDefinition.ChartConfig.Count > 0)
            {
                var chartConfig = TheReport.UsedDefinition.ChartConfig[0];
                var chartType = ((Dictionary<string, object>)TheReport.Vars).GetValueOrDefault("ChartType") as string[];
                foreach (string item in chartType != null ? chartType : chartConfig.ChartTypeFlags.ToArray())
                {
                    ChartMenu.SelectValue("ChartType", item);
                }

                var chartValues = ((Dictionary<string, object>)TheReport.Vars).GetValueOrDefault("ChartValues") as string[];
                foreach (string item in chartValues != null ? chartValues : chartConfig.YDataItem.Column.ToArray())
                {
                    ChartMenu.SelectValue("ChartValues", item);
                }
            }
        }

        /// <summary>
        /// Loads data for the control, sets up the menus for the user, and loads pertinent data
        /// </summary>
        /// <param name="e"></param>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Defaults are applied only on the first request, not on postbacks.
            if (!Page.IsPostBack)
            {
                // Reuses the range GenerateReportData last stored in session; a missing list or
                // one with fewer than two entries falls back to the named period configured as the
                // report's time frame.
                List<DateTime?> dateRange = Page.Session["ReportItemControl.DateRange"] as List<DateTime?>;
                if (dateRange == null || dateRange.Count < 2)
                {
                    HelperClasses.Misc.DateRangeHelper.DateRange range = HelperClasses.Misc.DateRangeHelper.FromNamedPeriod(ReportingEngine.GetReportTimeFrame(TheReport.UsedDefinition.ReportID));
                    ReportDateControl.StartDate = range.Start;
                    ReportDateControl.EndDate = range.End;
                }
                else
                {
                    ReportDateControl.StartDate = dateRange[0];
                    ReportDateControl.EndDate = dateRange[1];
                }

                LoadChart();
            }
        }

        /// <summary>
        /// Sets dates for the report
        /// </summary>
        /// <param name="dtStart"></param>
        /// <param name="dtEnd"></param>
        public void SetDates(DateTime dtStart, DateTime dtEnd)
        {
            // Widens the range to whole days: the start goes to midnight and the end to the last
            // second of its day, so an end of 15:30 becomes 23:59:59 on that day.
            ReportDateControl.StartDate = dtStart.Date;
            ReportDateControl.EndDate = dtEnd.Date.AddDays(1).AddSeconds(-1);
        }

        protected void SetupDateMenu()
        {
            ReportDateControl.Visible = true;
            // The date picker is hidden only when the definition has a Dates option marked
            // invisible; a definition without a Dates option keeps it visible.
            UserOption dateOption = TheReport.UsedDefinition.RptOptions.Where(o => o.Name.EqualsInvariant("Dates")).FirstOrDefault();
            if (dateOption != null && !dateOption.Visible)
            {
                ReportDateControl.Visible = false;
            }
        }

        /// <summary>
        /// Creates the table options
        /// </summary>
        protected void SetupTableMenu()
        {
            TableMenu.Items.Clear();
            TableMenu.Text = HelperClasses.GlobalStrings.Table;

            ReportItemOptionControlValueSets maxRowSet = new ReportItemOptionControlValueSets() { Variable = "MaxRows" };
            // Each maxrows value is parsed as an integer and shown with group separators, so
            // "1000" displays as "1,000" followed by the rows label in an en-US culture.
            maxRowSet.Items.AddRange(GetOptions("maxrows", v => string.Format("{0:N0} {1}", int.Parse(v), HelperClasses.GlobalStrings.Rows)));
            if (maxRowSet.Items.Count > 0)
                TableMenu.Items.Add(maxRowSet);

            TableMenu.Visible = TableMenu.Items.Count > 0;
        }

        /// <summary>
        /// Create the chart options
        /// </summary>
        protected void SetupChartMenu()
        {
            ChartMenu.Items.Clear();
            ChartMenu.Text = HelperClasses.GlobalStrings.Chart;

            // Chart type is a single-select set with five fixed entries, None included, whatever
            // the definition holds.
            ReportItemOptionControlValueSets chartGroupType = new ReportItemOptionControlValueSets() { Variable = "ChartType", ShowAsSubMenu = false, MenuText = HelperClasses.GlobalStrings.ChartType };
            chartGroupType.Items.Add(new ReportItemOptionControlValue() { Text = ResourceManager.GetGlobalResourceString("~Reporting_NoChart"), Value = "None" });
            chartGroupType.Items.Add(new ReportItemOptionControlValue() { Text = ResourceManager.GetGlobalResourceString("~Reporting_Area"), Value = "Area" });
            chartGroupType.Items.Add(new ReportItemOptionControlValue() { Text = ResourceManager.GetGlobalResourceString("~Reporting_Bar"), Value = "Bar" });
            chartGroupType.Items.Add(new ReportItemOptionControlValue() { Text = ResourceManager.GetGlobalResourceString("~Reporting_Line"), Value = "Line" });
            chartGroupType.Items.Add(new ReportItemOptionControlValue() { Text = ResourceManager.GetGlobalResourceString("~Reporting_Pie"), Value = "Pie" });
            ChartMenu.Items.Add(chartGroupType);

            // Values to chart come from the value1 option as a multi-select set, with any None
            // value dropped; the whole chart menu is shown only when at least one such value
            // remains.
            ReportItemOptionControlValueSets chartTypes = new ReportItemOptionControlValueSets() { Variable = "ChartValues", AllowMultipleSelection = true };
            chartTypes.Items.AddRange(GetOptions("value1", v => (ReportingEngine.GetReportTitle(TheReport, v))).Where(p => !p.Value.EqualsInvariant("None")));
            if (chartTypes.Items.Count > 0)
                ChartMenu.Items.Add(chartTypes);

            ChartMenu.Visible = chartTypes.Items.Count > 0;
        }

        /// <summary>
        /// Create the sorting options
        /// </summary>
        protected void SetupSortMenu()
        {
            SortMenu.Items.Clear();
            SortMenu.Text = HelperClasses.GlobalStrings.Sort;

            ReportItemOptionControlValueSets sortByChoices = new ReportItemOptionControlValueSets() { Variable = "SortBy" };
            sortByChoices.Items.AddRange(GetOptions("sort", v => ReportingEngine.GetReportTitle(TheReport, v)));
            if (sortByChoices.Items.Count > 0)
                SortMenu.Items.Add(sortByChoices);

            ReportItemOptionControlValueSets sortOrderChoices = new ReportItemOptionControlValueSets() { Variable = "SortOrder" };
            // Sort order labels are looked up with "@" plus the value with its spaces removed.
            sortOrderChoices.Items.AddRange(GetOptions("sortorder", v => ResourceManager.GetGlobalResourceString("@" + v.Replace(" ", ""))));
            if (sortOrderChoices.Items.Count > 0)
                SortMenu.Items.Add(sortOrderChoices);

            SortMenu.Visible = SortMenu.Items.Count > 0;
        }

        /// <summary>
        /// Creates the grouping options
        /// </summary>
        protected void SetupGroupMenu()
        {
            GroupMenu.Items.Clear();
            GroupMenu.Text = HelperClasses.GlobalStrings.Group;

            ReportItemOptionControlValueSets groupByChoices = new ReportItemOptionControlValueSets() { Variable = "GroupBy" };
            // Group labels use "~Reporting_" plus the value with spaces removed, so "Hour Day"
            // looks up "~Reporting_HourDay".
            groupByChoices.Items.AddRange(GetOptions("groupby", v => ResourceManager.GetGlobalResourceString("~Reporting_" + v.Replace(" ", ""))));
            if (groupByChoices.Items.Count > 0)
                GroupMenu.Items.Add(groupByChoices);

            GroupMenu.Visible = GroupMenu.Items.Count > 0;
        }

        /// <summary>
        /// Gets the options an tries to set the display value based on a unique function.
        /// </summary>
        /// <param name="grouping">The grouping to search for when retrieving the options.</param>
        /// <param name="translationFunc">The function used to set the display value.</param>
        /// <returns></returns>
        protected List<ReportItemOptionControlValue> GetOptions(string grouping, Func<string, string> translationFunc)
        {
            var foundOptions = new List<ReportItemOptionControlValue>();
            UserOption versionOption = TheReport.UsedDefinition.RptOptions.Where(o => o.Name.EqualsInvariant(grouping)).FirstOrDefault();
            if (versionOption != null && versionOption.Visible)
            {
                foundOptions.AddRange(versionOption.Values.Select(v => new ReportItemOptionControlValue() { Text = translationFunc(v), Value = v }));
            }

            return foundOptions;
        }

        /// <summary>
        /// Displays the child items including report data and menus.
        /// </summary>
        /// <param name="writer"></param>
        protected override void RenderChildren(System.Web.UI.HtmlTextWriter writer)
        {
            // The report is generated only when ForceReload is set; otherwise GeneratedReportData
            // is written as it stands, which may be empty. The report HTML follows the menu bar
            // and is written unencoded.
            if (ForceReload)
                GenerateReportData();
            RenderRows(writer);
            writer.WriteLine(GeneratedReportData);
        }

        /// <summary>
        /// Writes the menu bar directly instead of through base child rendering, so the date
        /// control gets its label and wrapper div.
        /// </summary>
        private void RenderRows(HtmlTextWriter writer)
        {
            writer.WriteLine("<div class='report-menu'>");

            if (ReportDateControl.Visible)
            {
                writer.WriteLine("<div class='datetime'>");
                writer.WriteLine("{0}", HelperClasses.GlobalStrings.DateRange);
                ReportDateControl.RenderControl(writer);
                writer.WriteLine("</div>");
            }

            ChartMenu.RenderControl(writer);
            SortMenu.RenderControl(writer);
            if (TableMenu.Visible)
                TableMenu.RenderControl(writer);

            if (GroupMenu.Visible)
                GroupMenu.RenderControl(writer);

            writer.WriteLine("</div>");
        }

        private void GenerateReportButton_Click(object sender, EventArgs e)
        {
            // Makes the next RenderChildren call regenerate the report.
            ForceReload = true;
        }

        //Generates the report, gets the last used report vars to apply, applies current menu options for displaying results
        //such as groupby and sort.
        private void GenerateReportData()
        {
            try
            {
                TheReport.Target = ReportTarget.WebDisplay;
                // Takes the saved per-item variables for the parent report, drops this item's old
                // entry and later appends the one built below, leaving one entry for this report
                // item ID.
                List<ReportHelper.SerializableReportVars> allVars = ReportHelper.GetLastUsedReportVars(ParentReportID);
                allVars.RemoveAll(p => p.ReportItemID.EqualsInvariant(TheReport.UsedDefinition.ReportID));

                ReportHelper.SerializableReportVars reportVars = new ReportHelper.SerializableReportVars() { ReportItemID = TheReport.UsedDefinition.ReportID };

                // Both dates are widened to whole days the same way as in SetDates before they are
                // passed to the report.
                if (ReportDateControl.StartDate.HasValue)
                    reportVars.Vars["StartDate"] = ReportDateControl.StartDate.Value.Date;

                if (ReportDateControl.EndDate.HasValue)
                    reportVars.Vars["EndDate"] = ReportDateControl.EndDate.Value.Date.AddDays(1).AddSeconds(-1);

                // The user email and domain name are passed only when non-blank.
                if (UserEmail.HasValueTrimmed())
                    reportVars.Vars["ImpUserEmail"] = UserEmail;

                if (DomainName.HasValueTrimmed())
                    reportVars.Vars["ImpDomainName"] = DomainName;

                // Each selection is passed as the array of checked values from GetValues, which
                // may be empty.
                reportVars.Vars["SortBy"] = SortMenu.GetValues("SortBy");
                reportVars.Vars["SortOrder"] = SortMenu.GetValues("SortOrder");
                reportVars.Vars["GroupBy"] = GroupMenu.GetValues("GroupBy");
                reportVars.Vars["ChartType"] = ChartMenu.GetValues("ChartType");
                reportVars.Vars["ChartValues"] = ChartMenu.GetValues("ChartValues");
                
                // When the row-count menu is hidden, for example because a group menu is shown,
                // the row limit is fixed at 10000.
                if (TableMenu.Visible)
                    reportVars.Vars["MaxRows"] = TableMenu.GetValues("MaxRows");
                else
                    reportVars.Vars["MaxRows"] = new string[] { "10000" };

                allVars.Add(reportVars);
                ReportHelper.ApplyLastUsedReportVars(ParentReportID, TheReport);

                // Generates the report without its pre-summary section; RenderChildren writes the
                // resulting HTML.
                TheReport.PreSummary.Visible = false;
                GeneratedReportData = TheReport.Generate(true);

                // Stored only after a successful generation, so the next first load of a
                // ReportItemControl in this session starts with this range.
                Page.Session["ReportItemControl.DateRange"] = new List<DateTime?>() { ReportDateControl.StartDate, ReportDateControl.EndDate };
            }
            catch (Exception ex)
            {
                // On any failure, the error text and the exception message replace the report
                // output.
                GeneratedReportData = HelperClasses.GlobalStrings.ErrorGeneratingReport + "<br/><br />" + ex.Message;
            }
        }
    }
}
