/*
 * Builds the popup page that adds a report item to a custom report or edits one of its items, and
 * saves the result back through ReportHelper. Page_Load checks the query string, fills the report
 * dropdown through AddReportItems, and runs the selection handler once by hand. The handler
 * rebuilds the option dropdowns from the chosen report's definition. On first load of an edit it
 * then fills them from the saved item; on a postback it fills them from the report's table and
 * chart defaults. Visibility of each option dropdown is the state shared between these steps,
 * because SaveIcon_Click writes only the fields whose dropdowns are visible.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using ZallaLio.RemoteInterface.DataClasses;
using EvbeDex.Common;
using EvbeDex.ReportEngine;
using EvbeDex.Reports;
using EvbeDex.Web;
using EvbeDex.Web.Controls;
using RenbeRix.HelperClasses;
using EvbeDex.HyperControls;
using RenbeRix.HelperClasses.Users;
namespace RenbeRix.Reports
{
    /// <summary>
    ///	Edit Custom Report Item page class
    /// </summary>
    public class frmEditCustomReportItem : CustomPage
    {
        #region Controls
        protected ButtonBarIcon CancelIcon;
        protected ButtonBarIcon SaveIcon;
        protected UpdatePanel UP1;
        /// <summary>
        /// The option dropdowns below start hidden after each ClearAll, and
        /// drpReportItem_SelectedIndexChanged shows only those the selected report defines.
        /// </summary>
        protected DropDownSetting drpReportItem;
        protected TextSetting txtName;
        protected DropDownSetting drpDateRange;
        protected DropDownSetting drpRows;
        protected DropDownSetting drpSortBy;
        protected DropDownSetting drpSortOrder;
        protected DropDownSetting drpChart;
        protected DropDownSetting drpValue1;
        protected DropDownSetting drpValue2;
        protected DropDownSetting drpGroupBy;
        #endregion
        #region Properties
        /// <summary>
        /// True if the user is viewing as a user and user reports are allowed to be seen
        /// </summary>
        public bool isUser
        {
            // A missing "level" parameter counts as an empty string, so only an exact,
            // case-sensitive "user" returns true.
            get
            {
                return (Request.QueryString["level"] ?? "") == "user";
            }
        }
        #endregion
        #region Overrides
        /// <summary>
        /// Handle the OnInit event
        /// </summary>
        /// <param name="e">Event arguments</param>
        protected override void OnInit(EventArgs e)
        {
            // The handler is attached on every request, so a changed report selection on postback
            // still reaches it.
            drpReportItem.DropDownList.SelectedIndexChanged += drpReportItem_SelectedIndexChanged;

            base.OnInit(e);
        }
        #endregion
        #region Events
        /// <summary>
        /// Handle the Page Load event
        /// </summary>
        /// <param name="sender">Sending object</param>
        /// <param name="e">Event arguments</param>
        protected void Page_Load(object sender, EventArgs e)
        {
            Title = GlobalStrings.ReportItem;
            // The isUser flag is passed so the enterprise check can apply to the user-level view.
            ReportHelper.RedirectIfNotEnterprise(isUser);

            // && binds tighter than ||, so this redirects when both ids are given or neither is;
            // exactly one of customId and favoriteId must be present.
            if (Request.QueryString["customId"] != null && Request.QueryString["favoriteId"] != null ||
                Request.QueryString["customId"] == null && Request.QueryString["favoriteId"] == null)
            {
                Response.Redirect(WebPath.VirtualAppPath + "Main/" + UserInformation.UsersMailPage);
            }

            if (Request.QueryString["customId"] != null)
            {
                Title = GlobalStrings.CustomReports;
            }
            else if (Request.QueryString["favoriteId"] != null)
            {
                Title = Strings.MENU.Favorites;
            }

            if (!Page.IsPostBack)
            {
                // Both flags ask the parent frame to reload its section, so the tree there
                // reflects the change.
                if (Request.QueryString["updateLeft"] != null && Request.QueryString["updateLeft"] == "true")
                {
                    ScriptManager.RegisterClientScriptBlock(Page, GetType(), "UpdateTree", "parent.UpdateSection('reload');", true);
                }

                if (Request.QueryString["edit"] != null && Request.QueryString["edit"] == "true")
                {
                    ClientScript.RegisterClientScriptBlock(GetType(), "UpdateTree", "parent.UpdateSection('reload');", true);
                }

                // The report list is built only on first load and is then kept across postbacks in
                // view state.
                this.AddReportItems();
                // The first entry added is always a group header, so index 1 picks the first
                // report listed under it.
                drpReportItem.SelectedIndex = 1;
                // SelectedIndexChanged fires only on a postback change, so the handler is called
                // directly to build the option dropdowns for the first selection.
                this.drpReportItem_SelectedIndexChanged(null, null);
            }
        }



        /// <summary>
        /// Adds the data to our dropdown list of items
        /// </summary>
        private void AddReportItems()
        {
            // Date ranges apply only to favorites; index 2 selects the third entry added,
            // Last7Days.
            if (Request.QueryString["favoriteId"] != null)
            {
                drpDateRange.Visible = true;
                drpDateRange.Items.Add(GlobalStrings.Today, "Today");
                drpDateRange.Items.Add(GlobalStrings.Yesterday, "Yesterday");
                drpDateRange.Items.Add(GlobalStrings.Last7Days, "Last7Days");
                drpDateRange.Items.Add(GlobalStrings.Last30Days, "Last30Days");
                drpDateRange.Items.Add(GlobalStrings.WeekToDate, "WeekToDate");
                drpDateRange.Items.Add(GlobalStrings.MonthToDate, "MonthToDate");
                drpDateRange.Items.Add(GlobalStrings.QuarterToDate, "QuarterToDate");
                drpDateRange.Items.Add(GlobalStrings.YearToDate, "YearToDate");
                drpDateRange.Items.Add(GlobalStrings.LastWeek, "LastWeek");
                drpDateRange.Items.Add(GlobalStrings.LastMonth, "LastMonth");
                drpDateRange.Items.Add(GlobalStrings.LastQuarter, "LastQuarter");
                drpDateRange.Items.Add(GlobalStrings.LastYear, "LastYear");
                drpDateRange.SelectedIndex = 2;
            }

            // Domain settings are fetched only for the user level. When dsd stays null, the
            // branches below never read it, because !isUser is tested first.
            ZallaLio.RemoteInterface.DataClasses.DomainSettingsData dsd = null;

            if (isUser)
            {
                dsd = HelperClasses.RemoteWrapper.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.Domain);
            }

            // Level choice, first match wins: not user gives SystemAdmin; a domain admin whose
            // domain shows domain reports gives DomainAdmin; a domain that shows user reports
            // gives User; otherwise the level stays empty.
            String reportLevel = "";
            if (!isUser) reportLevel = "SystemAdmin";
            else if (Global.CurrentUser.SecurityFlags.IsDomainAdmin && dsd.ShowDomainReports) reportLevel = "DomainAdmin";
            else if (dsd.ShowUserReports) reportLevel = "User";

            List<ListItem> li = new List<ListItem>();

            // A user whose domain shows neither user nor domain reports gets only the user reports
            // marked alwaysShow.
            if (dsd != null && !dsd.ShowUserReports && !dsd.ShowDomainReports)
            {
                li.Add(DropDownListWithGroups.CreateItemGroup(ResourceManager.GetGlobalResourceString("~Reporting_User")));
                li.AddRange(ReportingEngine.GetReportListItems(true, "alwaysShow", "true", "User"));
            }
            else
            {
                // The group header's resource key is built from the level, e.g.
                // "~Reporting_DomainAdmin", and the reports listed are those whose reportLevel
                // matches.
                li.Add(DropDownListWithGroups.CreateItemGroup(ResourceManager.GetGlobalResourceString("~Reporting_" + reportLevel)));
                li.AddRange(ReportingEngine.GetReportListItems(true, "reportLevel", reportLevel, reportLevel));
                //Add user reports for domain admin
                if (reportLevel == "DomainAdmin" && dsd != null && dsd.ShowUserReports)
                {
                    li.Add(DropDownListWithGroups.CreateItemGroup(ResourceManager.GetGlobalResourceString("~Reporting_User")));
                    li.AddRange(ReportingEngine.GetReportListItems(true, "reportLevel", "User", "User"));
                }
                else if (isUser && !dsd.ShowUserReports)
                {
                    li.Add(DropDownListWithGroups.CreateItemGroup(ResourceManager.GetGlobalResourceString("~Reporting_User")));
                    li.AddRange(ReportingEngine.GetReportListItems(true, "alwaysShow", "true", "User"));
                }
            }

            // Filter if needed and add remaining items to list
            if (dsd != null && !dsd.EnableFileStorage)
                li.RemoveAll(p => p.Value == "3B423C56823C4A519A1426B8EF6C15D5");

            // The grouped list is copied item by item into the dropdown, headers included, in the
            // order built above.
            foreach (ListItem item in li)
            {
                drpReportItem.Items.Add(item);
            }
        }

        #region General Chart and Table Specific  Events

        /// <summary>
        /// Handels when the save button is clicked
        /// </summary>
        /// <param name="sender">The button</param>
        /// <param name="e">Event arguments</param>
        protected void SaveIcon_Click(object sender, EventArgs e)
        {
            // Nothing is saved and the popup stays open when ValidateSettings fails.
            if (!ValidateSettings())
                return;

            // Switch the drop downs values if value1 is unset
            if (drpChart.Visible && drpValue1.Visible)
            {
                // A chart needs a first value. Example: chart index 2, value1 index 0, value2
                // index 3 gives value1 index 3 and value2 index 0. With no second value either,
                // the chart is reset to index 0.
                if (drpChart.SelectedIndex > 0 && drpValue1.SelectedIndex == 0)
                {
                    if (drpValue2.Visible && drpValue2.SelectedIndex != 0)
                    {
                        drpValue1.SelectedIndex = drpValue2.SelectedIndex;
                        drpValue2.SelectedIndex = 0;
                    }
                    else
                    {
                        drpChart.SelectedIndex = 0;
                    }
                }
            }

            //Edit logic
            if (Request.QueryString["customID"] != null)
            {
                CustomReportItem cri = new CustomReportItem();

                // The query string key differs in case from Page_Load's "customId". ASP.NET query
                // string lookup ignores case, so both read the same parameter.
                CustomReport cr = ReportHelper.GetCustomReport((Request.QueryString["customID"]), isUser);

                if (Request.QueryString["edit"] != null)
                {
                    // For an edit the existing item is found by customItemID and changed in place
                    // inside cr.ReportItems; otherwise a fresh item is used.
                    cri = cr.ReportItems.FirstOrDefault(p => p.ID == Request.QueryString["customItemID"]) ?? new CustomReportItem();
                }

                // Resetting first means any option the newly chosen report does not show is saved
                // as blank or zero instead of keeping an older value.
                ClearValues(cri);

                // The report id is stored upper-cased; the handler upper-cases it again when
                // reselecting it on load.
                cri.ReportID = drpReportItem.SelectedValue.ToUpperInvariant();

                if (txtName.Visible)
                {
                    cri.Name = txtName.Text;
                }

                if (drpRows.Visible)
                {
                    cri.RowsToShow = int.Parse(drpRows.SelectedValue);
                }

                if (drpSortBy.Visible)
                {
                    cri.SortBy = drpSortBy.SelectedValue;
                }

                if (drpSortOrder.Visible)
                {
                    // The sort order text is turned into a bool and stored as 1 or 0. On load, 1
                    // is passed back as true to the bool overload.
                    cri.SortOrder = ReportUpdater.DetermineDBSortOrder(drpSortOrder.SelectedValue) ? 1 : 0;
                }

                if (drpChart.Visible)
                {
                    cri.ChartType = drpChart.SelectedValue;
                }

                if (drpValue1.Visible)
                {
                    cri.ChartValue1 = drpValue1.SelectedValue;
                }

                if (drpValue2.Visible)
                {
                    cri.ChartValue2 = drpValue2.SelectedValue;
                }

                if (drpGroupBy.Visible)
                {
                    cri.GroupBy = drpGroupBy.SelectedValue;
                }

                // The array is copied to a list so a new item can be appended; edited items are
                // already updated in place.
                List<CustomReportItem> criList = cr.ReportItems.ToList();

                if (Request.QueryString["edit"] == null)
                {
                    criList.Add(cri);
                }

                cr.ReportItems = criList.ToArray();
                // The whole report, with its updated item array, is written back at the same level
                // it was read from.
                ReportHelper.UpdateCustomReport(cr, isUser);
                
            }

            // The popup is closed whether or not a custom report was updated.
            ScriptManager.RegisterStartupScript(this, GetType(), "close", "ClosePopup();", true);
        }

        /// <summary>
        /// Handles when the cancel button is clicked
        /// </summary>
        /// <param name="sender">The button</param>
        /// <param name="e">Event arguments</param>
        protected void CancelIcon_Click(object sender, EventArgs e)
        {
            // Cancel only closes the popup; nothing is saved.
            ScriptManager.RegisterStartupScript(this, GetType(), "close", "ClosePopup();", true);
        }

        /// <summary>
        /// Handles when the report item is changed
        /// </summary>
        /// <param name="sender">The dropdown</param>
        /// <param name="e">Event arguments</param>
        protected void drpReportItem_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The name is updated before the options are rebuilt, so a name still equal to a
            // report title follows the new selection.
            ChangeNameText();

            // If it's for an edit, we need to select the report selected for the proper options to appear
            if (!Page.IsPostBack && Request.QueryString["customItemID"] != null && Request.QueryString["customID"] != null)
            {
                CustomReportItem cri = new CustomReportItem();

                foreach (CustomReportItem p in ReportHelper.GetCustomReport((Request.QueryString["customID"]), isUser).ReportItems)
                {
                    // Every item is checked and the last match wins. If none matches, the new
                    // item's ReportID is used.
                    if (p.ID == Request.QueryString["customItemID"])
                    {
                        cri = p;
                    }
                }

                drpReportItem.SelectedValue = cri.ReportID.ToUpperInvariant();
            }

            Report currentReport = ReportingEngine.GetReport(drpReportItem.SelectedValue);
            // The old report's options are removed and hidden before the new ones are added, so no
            // option leaks from one report to another.
            ClearAll();
            foreach (EvbeDex.ReportEngine.Definition.UserOption options in currentReport.UsedDefinition.RptOptions)
            {
                // Hidden options add no dropdown, so their fields are later saved as ClearValues
                // left them.
                if (!options.Visible) continue;

                // Each value of an option becomes one dropdown item, and the label lookup depends
                // on the option name. MaxRows shows the raw value, and Sort, Value1 and Value2 use
                // the report's column title. SortOrder, Chart and GroupBy use a resource key with
                // spaces removed, e.g. "Top Ten" gives "~Reporting_TopTen".
                foreach (string val in options.Values)
                {
                    switch (options.Name)
                    {
                        case "MaxRows":
                            drpRows.Visible = true;
                            drpRows.Items.Add(val);
                            break;
                        case "Sort":
                            drpSortBy.Visible = true;
                            drpSortBy.Items.Add(ReportingEngine.GetReportTitle(currentReport, val), val);
                            break;

                        case "SortOrder":
                            drpSortOrder.Visible = true;
                            drpSortOrder.Items.Add(GlobalString("@" + val.Replace(" ", "")), val);
                            break;

                        case "Chart":
                            drpChart.Visible = true;
                            drpChart.Items.Add(GlobalString("~Reporting_" + val.Replace(" ", "")), val);
                            break;

                        case "Value1":
                            drpValue1.Visible = true;
                            drpValue1.Items.Add(ReportingEngine.GetReportTitle(currentReport, val), val);
                            break;

                        case "Value2":
                            drpValue2.Visible = true;
                            drpValue2.Items.Add(ReportingEngine.GetReportTitle(currentReport, val), val);
                            break;

                        case "GroupBy":
                            drpGroupBy.Visible = true;
                            drpGroupBy.Items.Add(GlobalString("~Reporting_" + val.Replace(" ", "")), val);
                            break;
                    }
                }
            }

            // On first load the saved item's values are shown. On a postback, the user changed the
            // report, so its configured defaults are applied instead.
            if (!Page.IsPostBack)
            {
                #region edit
                if (Request.QueryString["customItemID"] != null)
                {
                    CustomReportItem cri = new CustomReportItem();

                    CustomReport cr = ReportHelper.GetCustomReport((Request.QueryString["customID"]), isUser);

                    if (Request.QueryString["edit"] != null)
                    {
                        cri = cr.ReportItems.FirstOrDefault(p => p.ID == Request.QueryString["customItemID"]) ?? new CustomReportItem();
                    }

                    drpReportItem.SelectedValue = cri.ReportID;

                    if (txtName.Visible)
                    {
                        txtName.Text = cri.Name;
                    }

                    if (drpRows.Visible)
                    {
                        // RowsToShow is matched as text against the MaxRows values added above.
                        drpRows.SelectedValue = cri.RowsToShow.ToString();
                    }

                    if (drpSortBy.Visible)
                    {
                        drpSortBy.SelectedValue = cri.SortBy;
                    }

                    if (drpSortOrder.Visible)
                    {
                        // The stored 1 or 0 is turned back into a bool; an "ASC" result selects
                        // "Ascending", anything else "Descending".
                        drpSortOrder.SelectedValue = ReportUpdater.DetermineDBSortOrder(cri.SortOrder == 1) == "ASC" ? "Ascending" : "Descending";
                    }

                    if (drpChart.Visible)
                    {
                        drpChart.SelectedValue = cri.ChartType;
                    }

                    if (drpValue1.Visible)
                    {
                        drpValue1.SelectedValue = cri.ChartValue1;
                    }

                    if (drpValue2.Visible)
                    {
                        drpValue2.SelectedValue = cri.ChartValue2;
                    }

                    if (drpGroupBy.Visible)
                    {
                        drpGroupBy.SelectedValue = cri.GroupBy;
                    }
                }
                #endregion
            }
            else
            {
                // Special set default values
                foreach (EvbeDex.ReportEngine.Definition.ReportTableConfig tableConfig in currentReport.UsedDefinition.TableConfig)
                {
                    if (drpRows.Visible)
                        drpRows.SelectedValue = tableConfig.DefaultRows;

                    if (drpSortBy.Visible)
                    {
                        // A sort of "DEFAULT", in any case, selects the first sort entry and
                        // leaves the sort order untouched.
                        if (tableConfig.Sort.ToUpper() == "DEFAULT")
                            drpSortBy.SelectedIndex = 0;
                        else
                        {
                            drpSortBy.SelectedValue = tableConfig.Sort;
                            drpSortOrder.SelectedValue = ReportUpdater.DetermineDBSortOrder(tableConfig.SortOrder) ? "Ascending" : "Descending";
                        }
                    }
                }
                foreach (EvbeDex.ReportEngine.Definition.ReportChartConfig chartConfig in currentReport.UsedDefinition.ChartConfig)
                {
                    if (drpSortBy.Visible)
                    {
                        if (chartConfig.Sort.ToUpper() == "DEFAULT")
                            drpSortBy.SelectedIndex = 0;
                        else
                        {
                            drpSortBy.SelectedValue = chartConfig.Sort;
                            drpSortOrder.SelectedValue = ReportUpdater.DetermineDBSortOrder(chartConfig.SortOrder) ? "Ascending" : "Descending";
                        }
                    }

                    // The chart dropdown is matched against the name derived from the chart's type
                    // flags.
                    if (drpChart.Visible)
                        drpChart.SelectedValue = ReportUpdater.DetermineChartName(chartConfig.ChartTypeFlags);

                    // The first Y column becomes value1 and a second one, if present, becomes
                    // value2; further columns are ignored.
                    string val1 = chartConfig.YDataItem.Column[0];
                    if (chartConfig.YDataItem.Column.Count >= 2)
                    {
                        string val2 = chartConfig.YDataItem.Column[1];
                        drpValue1.SelectedValue = val1;
                        drpValue2.SelectedValue = val2;
                    }
                    else if (chartConfig.YDataItem.Column.Count == 1)
                    {
                        drpValue1.SelectedValue = val1;
                    }
                }

                // Group by defaults to its third entry, but only when there are more than two
                // entries.
                if (drpGroupBy.Items.Count > 2)
                {
                    drpGroupBy.SelectedIndex = 2;
                }
            }
        }
        /// <summary>
        /// This will update the name text box with the current report info because it should always be the same as the default selection.
        /// </summary>
        private void ChangeNameText()
        {
            // Nothing changes when the list is empty or the selected entry's value is blank.
            if (drpReportItem.Items.Count <= 0 || drpReportItem.SelectedItem.Value.Trim() == "")
                return;

            ListItem li = drpReportItem.Items.FindByText(txtName.Text);

            // A non-empty name that matches no report title was typed by the user and is kept.
            // Example: "My summary" stays, while an empty name or one equal to a report title
            // becomes the selected report's title.
            if ((li == null || li.Text == "") && txtName.Text != "")
                return;

            //Change the default selection to be the name of the report
            txtName.Text = drpReportItem.SelectedItem.Text;
        }

        /// <summary>
        /// Clears all of the dropdowns and visibility gets set to false.  For use when changing reports items.  The visibility set to true will be done in the reportItemChanged.
        /// </summary>
        private void ClearAll()
        {
            // Emptying and hiding every option dropdown is what lets the handler show only the
            // options of the report just chosen.
            drpRows.Items.Clear();
            drpSortBy.Items.Clear();
            drpSortOrder.Items.Clear();
            drpChart.Items.Clear();
            drpValue1.Items.Clear();
            drpValue2.Items.Clear();
            drpGroupBy.Items.Clear();

            drpRows.Visible = false;
            drpSortBy.Visible = false;
            drpSortOrder.Visible = false;
            drpChart.Visible = false;
            drpValue1.Visible = false;
            drpValue2.Visible = false;
            drpGroupBy.Visible = false;
        }

        /// <summary>
        /// This will make sure all the values of the ones that are possible for modifications in the edit side are set to default.
        /// </summary>
        /// <param name="cri">The report item to reset</param>
        private void ClearValues(CustomReportItem cri)
        {
            // Only the option fields are reset; Name, ReportID and ID keep their values, and the
            // save path sets the first two itself.
            cri.ChartType = "";
            cri.ChartValue1 = "";
            cri.ChartValue2 = "";
            cri.GroupBy = "";
            cri.RowsToShow = 0;
            cri.SortBy = "";
            cri.SortOrder = 0;
        }
        #endregion

        #endregion
    }
}
