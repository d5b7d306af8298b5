using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Nevron.NChart;
using Nevron.NChartServer;
using EvbeDex.Web;
using RenbeRix.HelperClasses;

namespace RenbeRix.DomainAdmin
{
	/// <summary>
	/// Reports one domain's traffic by user, by alias and for other addresses over the chosen
	/// dates, plus a summary grid built from the three group totals.
	/// </summary>
	public class frmDomainBandwidth : CustomPage
    {
		#region Constants
		private const string PAGE_Totals                  = "Totals";
		private const string PAGE_UserName                = "UserName";
		private const string PAGE_ErrorNoDates            = "ErrorNoDates";
		private const string PAGE_ErrorBadDate            = "ErrorBadDate";
		private const string PAGE_UserTotal               = "UserTotal";
		private const string PAGE_AliasTotal              = "AliasTotal";
		private const string PAGE_MiscTotal               = "MiscTotal";
		private const string PAGE_Total                   = "Total";
        #endregion

		#region Controls
		protected EvbeDex.Web.Controls.CustomPageTitle Custompagetitle1;
		protected RenbeRix.UserControls.SkinTextImageButton GetReportButton;
		protected System.Web.UI.WebControls.DropDownList SortList;
		protected System.Web.UI.WebControls.CheckBox SortDescendingCheck;
		protected EvbeDex.Web.Controls.CustomPageTitle Custompagetitle2;
		protected EvbeDex.Web.Controls.HoverGrid HoverGridTotals;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel3;
		protected System.Web.UI.WebControls.Image imgUserChart;
		protected EvbeDex.Web.Controls.HoverGrid HoverGridUser;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel4;
		protected System.Web.UI.WebControls.Image imgAliasChart;
		protected EvbeDex.Web.Controls.HoverGrid HoverGridAlias;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel5;
		protected System.Web.UI.WebControls.Image imgOtherChart;
		protected EvbeDex.Web.Controls.HoverGrid HoverGridOther;
		protected System.Web.UI.HtmlControls.HtmlTable UserStatsTable;
		protected System.Web.UI.HtmlControls.HtmlTableCell UserChartCell;
		protected System.Web.UI.HtmlControls.HtmlTable AliasStatsTable;
		protected System.Web.UI.HtmlControls.HtmlTableCell AliasChartCell;
		protected System.Web.UI.HtmlControls.HtmlTable OtherStatsTable;
		protected System.Web.UI.HtmlControls.HtmlTable summarytable;
		protected RenbeRix.UserControls.PopupCalendar calStartDate;
		protected RenbeRix.UserControls.PopupCalendar calEndDate;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel1;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel2;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel6;
		protected System.Web.UI.HtmlControls.HtmlTableCell OtherChartCell;
		protected EvbeDex.Web.Controls.GlobalizedLabel GlobalizedLabel7;
		#endregion

        /// <summary>
		/// Constructor - sets skin info
		/// </summary>
		public frmDomainBandwidth() : base()
        {
            SkinPart = "Standard";
        }

		#region GetStatsLinks
		/// <summary>
		/// Sets the column headers of the stats grids
		/// </summary>
		public void SetLinks() 
		{
			// total stats
			HoverGridTotals.Columns[0].HeaderText = PageString(PAGE_Totals).Replace(" ", "<br>"); // total
			// The first two summary columns both use the Totals text.
			HoverGridTotals.Columns[1].HeaderText = PageString(PAGE_Totals).Replace(" ", "<br>"); // total
			HoverGridTotals.Columns[2].HeaderText = GlobalString("@BytesReceived").Replace(" ", "<br>");
			HoverGridTotals.Columns[3].HeaderText = GlobalString("@BytesSent").Replace(" ", "<br>");
			HoverGridTotals.Columns[4].HeaderText = GlobalString("@MessagesReceived").Replace(" ", "<br>");
			HoverGridTotals.Columns[5].HeaderText = GlobalString("@MessagesSent").Replace(" ", "<br>");

			// user stats
			HoverGridUser.Columns[0].HeaderText = GlobalString("@Rank").Replace(" ", "<br>"); // rank
			HoverGridUser.Columns[1].HeaderText = GlobalString("@Username").Replace(" ", "<br>"); // username
			HoverGridUser.Columns[2].HeaderText = GlobalString("@BytesReceived").Replace(" ", "<br>");
			HoverGridUser.Columns[3].HeaderText = GlobalString("@BytesSent").Replace(" ", "<br>");
			HoverGridUser.Columns[4].HeaderText = GlobalString("@MessagesReceived").Replace(" ", "<br>");
			HoverGridUser.Columns[5].HeaderText = GlobalString("@MessagesSent").Replace(" ", "<br>"); 

            // alias stats
            HoverGridAlias.Columns[0].HeaderText = GlobalString("@Rank").Replace(" ", "<br>");  // rank
            HoverGridAlias.Columns[1].HeaderText = GlobalString(GLOBAL_EmailAddress).Replace(" ", "<br>"); // email address
            HoverGridAlias.Columns[2].HeaderText = GlobalString("@BytesReceived").Replace(" ", "<br>");
            HoverGridAlias.Columns[3].HeaderText = GlobalString("@BytesSent").Replace(" ", "<br>");
            HoverGridAlias.Columns[4].HeaderText = GlobalString("@MessagesReceived").Replace(" ", "<br>");
            HoverGridAlias.Columns[5].HeaderText = GlobalString("@MessagesSent").Replace(" ", "<br>");

            // other stats
            HoverGridOther.Columns[0].HeaderText = GlobalString("@Rank").Replace(" ", "<br>"); // rank
            HoverGridOther.Columns[1].HeaderText = GlobalString(GLOBAL_EmailAddress).Replace(" ", "<br>"); // email address
            HoverGridOther.Columns[2].HeaderText = GlobalString("@BytesReceived").Replace(" ", "<br>");
            HoverGridOther.Columns[3].HeaderText = GlobalString("@BytesSent").Replace(" ", "<br>");
            HoverGridOther.Columns[4].HeaderText = GlobalString("@MessagesReceived").Replace(" ", "<br>");
			HoverGridOther.Columns[5].HeaderText = GlobalString("@MessagesSent").Replace(" ", "<br>");
		}
		#endregion
        /// <summary>
        /// Page Load
        /// </summary>
		void Page_Load(object sender, System.EventArgs e)
		{
			// Headers are set on every request. Spaces become line breaks so that each word of a
			// header sits on its own line.
			SetLinks();

			// The sort options and default dates are set only on the first request and are kept
			// across postbacks. Index 1 selects bytes received.
			if (!IsPostBack) 
			{
				SortList.Items.Add(new ListItem(GlobalString("@Username"), "title"));
				SortList.Items.Add(new ListItem(GlobalString("@BytesReceived"), "bytesreceived desc"));
				SortList.Items.Add(new ListItem(GlobalString("@BytesSent"), "bytessent desc"));
				SortList.Items.Add(new ListItem(GlobalString("@MessagesSent"), "messagessent desc"));
				SortList.Items.Add(new ListItem(GlobalString("@MessagesReceived"), "messagesreceived desc"));
				SortList.SelectedIndex = 1;

				// The default range is the last seven days up to today.
				calStartDate.DateValue = System.DateTime.Now.Date.AddDays(-7).ToShortDateString();
				calEndDate.DateValue = System.DateTime.Now.Date.ToShortDateString();
				
				// Hide all tables until they are given a value
				summarytable.Visible = false;
				AliasStatsTable.Visible = false;
				UserStatsTable.Visible = false;
				OtherStatsTable.Visible = false;
				HoverGridTotals.Visible = false;
			}
		}

		#region bindToDataGridFunctions---------------------------------------------------------------------

		/// <summary>
		/// Verifies dates and displays success or failure message
		/// </summary>
		/// <returns>Whether or not dates are good</returns>
		private bool VerifyDates()
		{
			DateTime startDate, endDate, temp;

			try 
			{
				startDate = DateTime.Parse(calStartDate.DateValue);
				endDate = DateTime.Parse(calEndDate.DateValue);
			}
			catch
			{
				ResultFailure = GlobalString("@ErrorNoDates");
				return false;
			}

			// The swapped dates are written back to the calendars because GenerateDataGrid reads
			// its range from the calendars, not from these locals.
			if (startDate > endDate)
			{	// Dates are out of order
				calStartDate.DateValue = endDate.ToShortDateString();
				calEndDate.DateValue = startDate.ToShortDateString();

				temp = startDate;
				startDate = endDate;
				endDate = temp;
			}

			// The end date is compared with the current time, so today's date at midnight passes
			// and any later day fails.
			if (endDate > System.DateTime.Now)
			{
				ResultFailure = GlobalString("@ErrorDateInFuture");
				return false;
			}

			return true;
		}

		/// <summary>
		/// Generates the data grid for the selected grid and returns the total footer data
		/// </summary>
		/// <param name="gridName">The name of the grid to generate</param>
		/// <returns>total footer data</returns>
		private ZallaLio.RemoteInterface.DataClasses.StatisticData GenerateDataGrid(string gridName)
		{
			ArrayList stats = null;

			switch (gridName.Trim().ToLower()) 
			{
				case "hovergriduser":
					// The end date is pushed to the last millisecond of its day so the whole end
					// day is included, e.g. an end of 3/5 becomes 3/5 23:59:59.999.
					stats = RemoteWrapper.DomainStatSearchByUser(Global.CurrentUser, Global.CurrentUser.domain, Convert.ToDateTime(calStartDate.DateValue), Convert.ToDateTime(calEndDate.DateValue).AddDays(1).AddMilliseconds(-1));
					break;

				case "hovergridalias":
					stats = RemoteWrapper.DomainStatSearchByAlias(Global.CurrentUser, Global.CurrentUser.domain, Convert.ToDateTime(calStartDate.DateValue), Convert.ToDateTime(calEndDate.DateValue).AddDays(1).AddMilliseconds(-1));
					break;

				case "hovergridother":
					stats = RemoteWrapper.DomainStatSearchByOther(Global.CurrentUser, Global.CurrentUser.domain, Convert.ToDateTime(calStartDate.DateValue), Convert.ToDateTime(calEndDate.DateValue).AddDays(1).AddMilliseconds(-1));
					break;
			}

			ZallaLio.RemoteInterface.DataClasses.StatisticData totalStats;
			DataTable dt = GetDataTable(stats, out totalStats);
			this.BindToDataTable(gridName, dt, totalStats, GetSortString(gridName));
            return totalStats;
		}

		/// <summary>
		/// Binds the specified data source to the datagrid with the given total data
		/// </summary>
		private void BindToDataTable(string gridName, DataTable data, ZallaLio.RemoteInterface.DataClasses.StatisticData total, string sortString)
		{
			// The charts and row ordering follow the drop-down choice; the Descending box turns the
			// rows of an ascending choice around. The per-grid sort string is passed in but is not
			// used here.
			string chartSort = this.SortList.SelectedValue;
			string rowSort = SortDescendingCheck.Checked && !chartSort.ToLower().EndsWith(" desc") ? SwitchSortOrder(chartSort) : chartSort;
			int rows = data.Rows.Count;

			// For empty datasets
			if (rows == 0) 
			{
				// An empty table gets one blank row so the grid still has a row to sort and bind.
				// The visibility and footer checks below use the count taken before this row was
				// added.
				data.Rows.Add(data.NewRow());
			}
			
			// grab the correct grid
			DataGrid grid = GetGridByName(gridName.ToLower());

			// sort the data table
			if (grid != HoverGridTotals)
				data = Utility.SortDataTable(data, rowSort);

			// The chart is drawn from the sorted table. Because of the blank row, preGenerateChart
			// always sees at least one row and shows its table. The visibility set just below then
			// overrides that, so it has to stay after this call.
			preGenerateChart(gridName, data, chartSort);
			
			// set the datasource and the footer data
			grid.DataSource = data;
			// This tests the count taken before the blank row was added, so a grid with no real
			// rows is hidden and has no footer.
			if (rows > 0)
			{
				this.SetFooter(grid, total);
				grid.Visible = true;
			}
			else
			{
				this.ClearFooter(grid);
                grid.Visible = false;
			}

			// Each grid's enclosing table follows the grid's visibility, so a group with no data
			// is hidden entirely.
			if (grid == HoverGridTotals)
				summarytable.Visible = grid.Visible;
			else if (grid == HoverGridAlias)
				AliasStatsTable.Visible = grid.Visible;
			else if (grid == HoverGridUser)
				UserStatsTable.Visible = grid.Visible;
			else if (grid == HoverGridOther)
				OtherStatsTable.Visible = grid.Visible;

			// Bind the grid
			grid.DataBind();
        }

		/// <summary>
		/// Switches the current sort order if it's the same as the given text
		/// </summary>
		/// <param name="s">Sort order field</param>
		/// <returns>new Sort order string</returns>
		private string SwitchSortOrder(string s)
		{
			// The length 5 is the length of " desc", so "bytessent desc" becomes "bytessent" and
			// the reverse adds it back.
			if (s.ToLower().EndsWith(" desc"))
				return s.Substring(0, s.Length - 5);

			return s + " desc";
		}
		#endregion

		#region chart customization

		#region Chart Customization Function
		protected void SetCustomChartProperties(NChartServerControl chartcontrol, NChart chart) 
        {
			NBarSeries bars = (NBarSeries) chart.Series[0];
			bars.Values.ValueFormat.Format = Nevron.Utility.ValueFormat.Custom;
			bars.DataLabels.Mode = Nevron.NChart.DataLabelsMode.None;

			// These are fixed chart margins used for every bar chart on this page.
			chart.Margins = new RectangleF(15, 10, 75, 80);
			chartcontrol.Background.FillEffect.SetSolidColor(System.Drawing.ColorTranslator.FromHtml(CustomPage.ChartBackgroundColor));
		}
		#endregion

		/// <summary>
		/// Handles all the chart generation code
		/// </summary>
		/// <param name="gridName">Grid that we are generating information for</param>
		/// <param name="data">Data to generate the chart for</param>
		/// <param name="sortString">How to sort the data in the chart</param>
		private void preGenerateChart(string gridName, DataTable data, string sortString)
		{
			// A chart needs a numeric value column, so the username sort charts bytes received
			// instead.
			if (sortString == "title")
				sortString = "BytesReceived";

            if (sortString == "DomainName")
                sortString = "BytesReceived";

			// Any failure while building a chart is ignored, so the grids still bind.
			try 
			{
				ChartHelper.BarChartTemplate theme = ChartHelper.BarChartTemplate.Side;
				// List values such as "bytes sent desc" are mapped to their column names for the
				// chart. Message counts use the flat template; byte values keep the side template.
				switch(sortString.ToLower())
				{
					case "messagesreceived":
					case "messagessent":
						theme = ChartHelper.BarChartTemplate.Flat;
						break;

					case "bytesreceived desc":
						sortString = "BytesReceived";
						break;

					case "bytessent desc":
						sortString = "BytesSent";
						break;

					case "messagesreceived desc":
						sortString = "MessagesReceived";
						theme = ChartHelper.BarChartTemplate.Flat;
						break;

					case "messagessent desc":
						sortString = "MessagesSent";
						theme = ChartHelper.BarChartTemplate.Flat;
						break;

					default:
						break;
				}

                switch (gridName.Trim().ToLower())
                {
                    case "hovergriduser":
                        UserStatsTable.Visible = data.Rows.Count > 0;
                        imgUserChart.Visible = data.Rows.Count > 0;

                        if (imgUserChart.Visible)
                            imgUserChart.ImageUrl = ChartHelper.GenerateBarChart(theme, GLOBALDATA_ReportChartSize, data, "rank", sortString, 10, new ChartHelper.SetCustomChartProperties(SetCustomChartProperties), "jpg");
                        break;

                    case "hovergridalias":
                        AliasStatsTable.Visible = data.Rows.Count > 0;
                        imgAliasChart.Visible = data.Rows.Count > 0;

                        if (imgAliasChart.Visible)
                            imgAliasChart.ImageUrl = ChartHelper.GenerateBarChart(theme, GLOBALDATA_ReportChartSize, data, "rank", sortString, 10, new ChartHelper.SetCustomChartProperties(SetCustomChartProperties), "jpg");
                        break;

                    case "hovergridother":
                        OtherStatsTable.Visible = data.Rows.Count > 0;
                        imgOtherChart.Visible = data.Rows.Count > 0;


                        if (imgOtherChart.Visible)
                            imgOtherChart.ImageUrl = ChartHelper.GenerateBarChart(theme, GLOBALDATA_ReportChartSize, data, "rank", sortString, 10, new ChartHelper.SetCustomChartProperties(SetCustomChartProperties), "jpg");
                        break;
                }
			}
			catch{}

		}
		#endregion

		#region datatable footer functions
		/// <summary>
		/// Clears any footer rows that exist in the data grid
		/// </summary>
		/// <param name="grid">datagrid to clear</param>
		private void ClearFooter(DataGrid grid)
		{
			// The first column is hidden when there is no data. Nothing shown here makes it
			// visible again.
			grid.Columns[0].Visible = false;
			grid.Columns[0].FooterText = "";
			grid.Columns[1].FooterText = "";
			grid.Columns[2].FooterText = "";
			grid.Columns[3].FooterText = "";
			grid.Columns[4].FooterText = "";
			grid.Columns[5].FooterText = "";
		}

		/// <summary>
		/// Sets the footer for the specified grid
		/// </summary>
		/// <param name="grid">grid to set the footer for</param>
		/// <param name="total">total statistic data</param>
		private void SetFooter(DataGrid grid, ZallaLio.RemoteInterface.DataClasses.StatisticData total)
		{
			int i = 0;
			// The first footer cell stays blank, the second holds the label, and the byte totals
			// use the same KB formatting as the rows.
			grid.Columns[i++].FooterText = "";
			grid.Columns[i++].FooterText = GlobalString("@Total");
			grid.Columns[i++].FooterText = Utility.GetStatsString(total.BytesReceived, GlobalString(GLOBAL_KB));
			grid.Columns[i++].FooterText = Utility.GetStatsString(total.BytesSent, GlobalString(GLOBAL_KB));
			grid.Columns[i++].FooterText = total.MessagesReceived.ToString();
			grid.Columns[i++].FooterText = total.MessagesSent.ToString();
		}
		#endregion

		#region view state sort functions
		/// <summary>
		/// Returns the current SortString for the specified grid
		/// </summary>
		/// <param name="gridName">the grid to get the current sort string for</param>
		/// <returns>the current sort string</returns>
		private string GetSortString(string gridName)
		{
			// Each grid keeps its own sort in view state under a lowercased key. With nothing
			// stored, the sort is "title".
			object o = this.ViewState["__SortString-" + gridName.ToLower()];
			if (o == null || o.ToString() == string.Empty)
				return "title";
			
			return (string)o;
		}

		/// <summary>
		/// Sets the sort string for the specified grid
		/// </summary>
		/// <param name="gridName">the grid to set the sort string for</param>
		/// <param name="val">value to set the string to</param>
		private void SetSortString(string gridName, string val)
		{
			// Sorting on the stored column again makes it descending. Example: with "title"
			// stored, a click on "title" stores "title desc"; a further click on "title" stores
			// "title" again.
			if (GetSortString(gridName).ToLower() == val.ToLower())
				this.ViewState["__SortString-" + gridName.ToLower()] = val + " desc";
			else
				this.ViewState["__SortString-" + gridName.ToLower()] = val;
		}
		#endregion

		// returns the datagrid for the corresponding name
		private DataGrid GetGridByName(string name)
		{
			switch (name.Trim().ToLower()) 
			{
				case "hovergriduser":
					return HoverGridUser;

				case "hovergridalias":
					return HoverGridAlias;

				case "hovergridother":
					return HoverGridOther;

				case "hovergridtotals":
					return HoverGridTotals;
			}

			// A name that matches no grid gives null.
			return null;
		}
		
		/// <summary>
		/// Runs all the gridViews on all the grids
		/// </summary>
		private void GenerateDataGrids()
        {
			if (!VerifyDates())
				return;

			ArrayList usrStats = new ArrayList();
			// Each call binds its own grid and returns that group's total. The summary rows are
			// built from these three totals, so the group grids are always generated first.
			usrStats.Add(new ZallaLio.RemoteInterface.DataClasses.UserStatistics(PageString(PAGE_UserTotal), GenerateDataGrid("hovergriduser")));
			usrStats.Add(new ZallaLio.RemoteInterface.DataClasses.UserStatistics(PageString(PAGE_AliasTotal), GenerateDataGrid("hovergridalias")));
			usrStats.Add(new ZallaLio.RemoteInterface.DataClasses.UserStatistics(PageString(PAGE_MiscTotal), GenerateDataGrid("hovergridother")));

			ZallaLio.RemoteInterface.DataClasses.StatisticData total;
			// The summary table always has three rows, one per group, even when every group is
			// empty.
			DataTable dt = GetDataTable(usrStats, out total);

			BindToDataTable("hovergridtotals", dt, total, "title");
			summarytable.Visible = true;
		}

		/// <summary>
		/// Gets an instance of a DataTable based off the given user statistics collection
		/// </summary>
		/// <param name="stats">user statistics to input</param>
		/// <returns>newly created data table instance</returns>
		private DataTable GetDataTable(ICollection stats, out ZallaLio.RemoteInterface.DataClasses.StatisticData totals)
		{
			DataTable dt = new DataTable("data");
			dt.Columns.Add("Title", typeof(string));
			dt.Columns.Add("BytesReceived", typeof(long));
			dt.Columns.Add("BytesReceivedFriendly", typeof(string));
			dt.Columns.Add("BytesSent", typeof(long));
			dt.Columns.Add("BytesSentFriendly", typeof(string));
			dt.Columns.Add("MessagesReceived", typeof(long));
			dt.Columns.Add("MessagesSent", typeof(long));

			ZallaLio.RemoteInterface.DataClasses.StatisticData total = new ZallaLio.RemoteInterface.DataClasses.StatisticData();
			DataRow dr;

			foreach (ZallaLio.RemoteInterface.DataClasses.UserStatistics data in stats)
			{
				dr = dt.NewRow();
				// Only the part before '@' is shown. Summary titles contain no '@' and stay whole.
				SetDataRow(dr, data.Email.Split('@')[0], data.StatData);
                dt.Rows.Add(dr);

				// add to totals
				total += data.StatData;
			}

			totals = total;
			return dt;
		}

		/// <summary>
		/// Sets the information in the given data row
		/// </summary>
		/// <param name="row">row to insert information into</param>
		/// <param name="title">title of the row</param>
		/// <param name="data">data for the row</param>
		private void SetDataRow(DataRow row, string title, ZallaLio.RemoteInterface.DataClasses.StatisticData data)
		{
			// This marker title is shown with the page's localized text for other addresses.
			if (title == "_other")
				title = PageString("OtherAddresses");

			row["Title"] = title;

			row["BytesReceived"] = data.BytesReceived;
			row["BytesReceivedFriendly"] = Utility.GetStatsString(data.BytesReceived, GlobalString(GLOBAL_KB));

			row["BytesSent"] = data.BytesSent;
			row["BytesSentFriendly"] = Utility.GetStatsString(data.BytesSent, GlobalString(GLOBAL_KB));

			row["MessagesReceived"] = data.MessagesReceived;

			row["MessagesSent"] = data.MessagesSent;
		}

		#region page code
		// updates the gridviews when a gridview sort command is called
		private void dgOutput_SortCommand(object sender, System.Web.UI.WebControls.DataGridSortCommandEventArgs e)
		{
			// The grid's ID is used as its name. Lookups lowercase it, so case does not matter.
			string gridName = ((DataGrid)sender).ID;

			SetSortString(gridName, e.SortExpression);
			GenerateDataGrid(gridName);
		}

		private void frmDomainStatistics_PreRender(object sender, System.EventArgs e)
		{
			// if the user wants to the theme cells have a different background color then make it so
			UserChartCell.BgColor = CustomPage.ChartBackgroundColor;
			AliasChartCell.BgColor = CustomPage.ChartBackgroundColor;
			OtherChartCell.BgColor = CustomPage.ChartBackgroundColor;
		}
		private void GetReportButton_Click(object sender, System.EventArgs e)
		{
			GenerateDataGrids();
		}

		#region Web Form Designer generated code
		/// <summary>
		/// InitializeComponent runs before base.OnInit so that the Load and Click handlers are
		/// wired up before those events fire.
		/// </summary>
		override protected void OnInit(EventArgs e)
		{
			InitializeComponent();

			base.OnInit(e);
		}

		private void InitializeComponent()
		{    
			this.GetReportButton.Click += new System.EventHandler(this.GetReportButton_Click);
			this.Title = "[$TITLE]";
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
		#endregion
	}
}
