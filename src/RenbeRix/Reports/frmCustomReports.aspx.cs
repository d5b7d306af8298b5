using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Web.UI;

using RenbeRix.HelperClasses;

using ZallaLio.RemoteInterface.DataClasses;

using EvbeDex.HyperControls;
using EvbeDex.Reports;
using EvbeDex.Web;
using EvbeDex.Web.Controls;
using EvbeDex.Web.WebControls;

namespace RenbeRix.Reports {

	/// <summary>
	/// Page showing a list of report
	/// </summary>
	public partial class frmCustomReports : CustomPage {

		/// <summary>
		/// Level that this page is with (user or reseller)
		/// </summary>
		string _level = String.Empty;

		/// <summary>
		/// Base page constructor
		/// </summary>
		public frmCustomReports() : base() { }



		#region Events



		/// <summary>
		/// OnInit
		/// </summary>
		/// <param name="e">EventArgs</param>
		protected override void OnInit(EventArgs e) {
			// The level from the query string goes into both the New link and each row's edit
			// link, and it decides whether user or reseller reports are loaded and deleted.
			_level = Request.QueryString["level"] ?? string.Empty;
			btnNew.NavigateUrl = WebPath.VirtualAppPath + "Reporting/frmEditCustomReport.aspx?level=" + _level;

			btnDelete.Click += DeleteButtonOnClick;
			HyperGrid1.SortChanged += HyperGrid1OnSortChanged;
			// Lets the grid's Delete key start the same delete script as the menu button.
			HyperGrid1.DeleteKeyCallback = btnDelete.GetDeleteScriptName();

			base.OnInit(e);
		}



		/// <summary>
		/// Page load event
		/// </summary>
		/// <param name="sender">Sender</param>
		/// <param name="e">Event args</param>
		protected void Page_Load(object sender, EventArgs e) {
			Title = GlobalStrings.CustomReports;
			contextCustomReports.CreateContext(HyperGrid1, btnEdit, btnDelete);
			// The grid is rebound on every load, postbacks included, so later handlers rebind
			// again after changing data or sort.
			BindGrid();
		}



		/// <summary>
		/// Called when the grid's sort has changed
		/// </summary>
		/// <param name="sender">Sender</param>
		/// <param name="args">Event args</param>
		void HyperGrid1OnSortChanged(object sender, HyperGrid.SortChangedEventArgs args) {
			BindGrid();
		}



		/// <summary>
		/// Called when the delete button of the grid is clicked
		/// </summary>
		/// <param name="sender">Sender</param>
		/// <param name="eventArgs">Event args</param>
		void DeleteButtonOnClick(object sender, EventArgs eventArgs) {
			foreach (string id in HyperGrid1.CheckedRows)
				ReportHelper.DeleteCustomReport(id, _level.EqualsInvariant("user"));
			BindGrid();
			// Asks the parent frame to reload its navigation tree, if the parent defines
			// UpdateSection.
			ScriptManager.RegisterStartupScript(this, GetType(), "refreshTree", "if(parent.UpdateSection) parent.UpdateSection('reload');", true);
			GridUpdatePanel.Update();
		}



		#endregion



		#region Data/BindGrid



		/// <summary>
		/// Gets a list of custom reports for the grid and binds it
		/// </summary>
		void BindGrid() {
			// Defaults the sort to display name so the dynamic OrderBy always gets an expression.
			if (HyperGrid1.SortString.IsNullOrEmpty())
				HyperGrid1.SortString = "DisplayName";

			var data = (_level.EqualsInvariant("user") ? RemoteWrapper.GetCustomReports(Global.CurrentUser, Global.CurrentUser.EmailAddress) : RemoteWrapper.GetCustomReports(Global.CurrentUser))
				.Select(c => new {
					ID = c.ID,
					DisplayName = c.Name,
					DateRange = GlobalString("@" + c.DefaultDateRange),
					ReportItems = c.ReportItems.Length
				})
				.AsQueryable().OrderBy(HyperGrid1.SortString).ToList();


			HyperGrid1.Columns = new List<HGDataColumn> {
				new HGUrlColumn("ID", string.Format("frmEditCustomReport.aspx?level={0}&customid={{0}}", _level)),
				new HGCheckBoxColumn("ID"),
				new HGDataColumn("DisplayName", GlobalStrings.DisplayName) { AutoSort = "DisplayName", HtmlEncode = true },
				new HGDataColumn("DateRange", GlobalStrings.DateRange) { AutoSort = "DateRange" },
				new HGNumberColumn("ReportItems", GlobalStrings.ReportItems) { AutoSort = "ReportItems" }
			};

			// Double-clicking a row opens the edit URL from the first column.
			HyperGrid1.DoubleClickUrlColumn = (HGUrlColumn)HyperGrid1.Columns[0];
			HyperGrid1.DataSource = data;
			HyperGrid1.DataBind();

			SetSecondaryTitleToItemCount(data.Count);
		}



		#endregion



	}
}
