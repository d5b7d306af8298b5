/*
 * Lets a user create or edit a custom report's name and default date range, and lists the report's
 * items in a grid. The report ID is kept in ViewState through CustomID. Each request can reset it
 * from the customId query string. The level=user query string sets the isUser flag passed to the
 * ReportHelper lookups and saves. Save and Add both go through SaveCustomReport, which creates the
 * report under a new ID when none exists yet. Delete removes the checked items and rebuilds the
 * grid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using ZallaLio.RemoteInterface.DataClasses;
using EvbeDex.Common;
using EvbeDex.ReportEngine;
using EvbeDex.HyperControls;
using EvbeDex.Reports;
using EvbeDex.Web;
using EvbeDex.Web.HttpHandlers;
using EvbeDex.Web.WebControls;
using RenbeRix.HelperClasses;
using SmartAssembly.Attributes;
using RenbeRix.HelperClasses.Misc;
using MenuItem = EvbeDex.Web.WebControls.MenuItem;

namespace RenbeRix.Reports
{
  public class frmEditCustomReport : CustomPage
  {
    protected MenuBar menuCustomReport;
    protected MenuItem btnSave;
    protected MenuItem reportItemGroup;
    protected MenuItem btnAdd;
    protected MenuItem btnEdit;
    protected MenuItem btnDelete;
    protected MenuItem btnCancel;
    protected MenuContext contextReportItems;
    protected HyperTabStrip TabStrip;
    protected HyperTabItem tabEditCustomReport;
    protected HyperTabItem tabEditReportItems;
    protected UpdatePanel UpdatePanel1;
    protected HyperMultiPage MP1;
    protected HyperPageView PV1;
    protected SettingsContainer SettingsContainer1;
    protected TextSetting txtName;
    protected DropDownSetting drpDateRange;
    protected HyperPageView PV2;
    protected HyperGrid HyperGrid1;
    protected LinkButton RefreshGridLink;

		/// <summary>
		/// Kept in ViewState so the ID survives postbacks, including one assigned by
		/// SaveCustomReport for a new report; returns an empty string rather than null when unset.
		/// </summary>
		public string CustomID
		{
			get { return (string)(ViewState["currentCustomReportID"] ?? ""); }
			set { ViewState["currentCustomReportID"] = value; }
		}
        
		/// <summary>
		/// True only when the level query string equals "user" exactly; a missing value gives
		/// false.
		/// </summary>
		public bool isUser
		{
			get { return (Request.QueryString["level"] ?? "") == "user"; }
		}

    protected override void OnInit(EventArgs e)
    {
      base.OnInit(e);
      btnSave.Click += SaveIcon_Click;
      btnAdd.Click += AddIcon_Click;
			btnDelete.Click += DeleteIcon_Click;
    }

    protected void Page_Load(object sender, EventArgs e)
    {
      ReportHelper.RedirectIfNotEnterprise(isUser);
      TabStrip.Options.TabChanged = "TabChanged";
      Title = GlobalStrings.CustomReports;
			// The query string wins on every request, postbacks included, so it overrides an ID
			// held in ViewState.
			if(Request.QueryString["customId"] != null)
			{
				CustomID = Request.QueryString["customId"];
			}
			contextReportItems.CreateContext(HyperGrid1, btnEdit, btnDelete);
      // The date-range items are added only on the first request.
      if(!IsPostBack)
      {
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
        // Index 2 is Last7Days, the default for a new report; an existing report's saved range
        // replaces it just below.
        drpDateRange.SelectedIndex = 2;
				if(CustomID.HasValue())
				{
					CustomReport report = ReportHelper.GetCustomReport(CustomID, isUser);
					txtName.Text = report.Name;
          drpDateRange.SelectedValue = report.DefaultDateRange;
				}
      }

			// With a refresh query string, the parent frame is asked to reload its section once
			// the page starts.
			if (Request.QueryString["refresh"] != null)
			{
				ScriptManager.RegisterStartupScript(this, GetType(), "Refresh", "parent.UpdateSection('reload');", true);
			}
			// The grid is rebuilt on every request with an ID, postbacks included, not only the
			// first load.
			if (CustomID.HasValue())
			{
				GenerateGrid();
			}
    }

		/// <summary>
		/// Loads the report fresh, keeps only the items that pass CheckViewingSettings, binds them
		/// to the grid and sets the items tab count to the number shown.
		/// </summary>
		public void GenerateGrid()
    {
			// This is what makes the great grid's footer visible
			ShowGridFooter = true;

			var report = ReportHelper.GetCustomReport(CustomID, isUser);
	    var items = new List<ModifiedReportItem>();
			// Items that fail the check are neither shown nor counted; for example, 5 items with 2
			// hidden give a tab count of 3.
			foreach (CustomReportItem value in report.ReportItems)
			{
				if (ReportHelper.CheckViewingSettings(value.ReportID))
					items.Add(new ModifiedReportItem() {ID = value.ID, Name = value.Name, ReportItemName = ReportingEngine.GetReportTitle(value.ReportID)});
			}

			// The URL column's {0} is filled with each item's ID, and the link carries the report
			// ID as both customID and PageSrc.
			HyperGrid1.Columns = new List<HGDataColumn> {
        new HGUrlColumn(
          "ID", 
          WebPath.VirtualAppPath+"Reporting/frmEditCustomReportItem.aspx?" + (isUser ? "level=user&" : "") + "edit=true&customItemID={0}&customID=" + CustomID + "&PageSrc="+CustomID
        ),
				new HGCheckBoxColumn("ID"),
        new HGDataColumn("Name", Strings.Reports.frmEditCustomReport.ReportItemName){
          HtmlEncode = true
        },
        new HGDataColumn("ReportItemName", GlobalStrings.ReportItem)
        };

				// A double-click opens the same edit URL as the first column.
				HyperGrid1.DoubleClickUrlColumn = (HGUrlColumn)HyperGrid1.Columns[0];
				HyperGrid1.DoubleClickCallback = "DoubleClick";
        HyperGrid1.QuickBind(items);
			tabEditReportItems.Count = items.Count;
    }

	  /// <summary>
	  /// Flat row shape for the grid; its property names match the field names used by the columns
	  /// above.
	  /// </summary>
	  [DoNotObfuscateType]
	  private class ModifiedReportItem
	  {
			public string ID { get; set; }
			public string Name { get; set; }
			public string ReportItemName { get; set; }
	  }

		/// <summary>
		/// Skipped for a report that has no ID yet, since there are no items to show.
		/// </summary>
		protected void HyperGrid1_RegenerateGrid(object sender, EventArgs args)
		{
			if (CustomID.HasValue())
			{
				GenerateGrid();
			}
		}

		/// <summary>
		/// After a successful save, the parent frame goes back to the custom reports list, keeping
		/// level=user, and reloads the parent section if that function exists.
		/// </summary>
		protected void SaveIcon_Click(object sender, EventArgs e)
		{
			if(SaveCustomReport())
			{
				ScriptManager.RegisterClientScriptBlock(Page, GetType(), "SaveUpdateRedirect", string.Format("parent.UpdateFrame('{0}Reporting/frmCustomReports.aspx?{1}'); if(parent.UpdateSection) parent.UpdateSection('reload');", WebPath.VirtualAppPath, (isUser ? "level=user" : "")), true);
			}
		}

    /// <summary>
    /// Returns false without saving when validation fails. Otherwise it updates the existing report
    /// or adds a new one, and returns true.
    /// </summary>
    private bool SaveCustomReport()
    {
      if (!ValidateSettingsAndResize())
	      return false;
			// Regardless of whether this is an add or edit save the data
			if (CustomID.HasValue())
			{
				var report = ReportHelper.GetCustomReport(CustomID, isUser);
			  report.Name = txtName.Text;
			  report.DefaultDateRange = drpDateRange.SelectedValue;
				ReportHelper.UpdateCustomReport(report, isUser);
			}
			else
			{
				// The "n" format gives 32 hex digits with no hyphens.
				var newAddition = new CustomReport {Name = txtName.Text, ID = Guid.NewGuid().ToString("n")};
				// Storing the new ID means a later save on this page updates the report instead of
				// adding a second one.
				CustomID = newAddition.ID;
				newAddition.DefaultDateRange = drpDateRange.SelectedValue;
				ReportHelper.AddCustomReport(newAddition, isUser);
				CustomID = newAddition.ID;
			}
		  return true;
    }

		/// <summary>
		/// Saves first, so a new report has an ID before the item editor opens in a 400 by 390
		/// window for that report.
		/// </summary>
		protected void AddIcon_Click(object sender, EventArgs e)
    {
	    if (SaveCustomReport())
	    {
				ScriptManager.RegisterStartupScript(this, GetType(), "popup", string.Format("SpawnHyperWindow('{0}Reporting/frmEditCustomReportItem.aspx?{1}customID={2}&updateLeft=true&PageSrc={2}', 400, 390, refreshGrid);", WebPath.VirtualAppPath, (isUser ? "level=user&" : ""), CustomID), true);
	    }
    }

    /// <summary>
    /// Does nothing when the report has no items; otherwise it shows the items tab, saves, and
    /// redraws.
    /// </summary>
    protected void DeleteIcon_Click(object sender, EventArgs e)
		{
			var report = ReportHelper.GetCustomReport(CustomID, isUser);
			if (report.ReportItems.Length == 0)
				return;
			TabStrip.SelectedIndex = 1;
			// Keeps each item whose ID matches no checked row; for example, items A, B and C with
			// B checked save as A and C.
			report.ReportItems = report.ReportItems.Where(t => !HyperGrid1.CheckedRows.Any(p => p.EqualsInvariant(t.ID))).ToArray();
			ReportHelper.UpdateCustomReport(report, isUser);

			GenerateGrid();
		}
  }
}
