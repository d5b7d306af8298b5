/*
 * Produces a system admin report of disk space used per domain over the past year, shown as a
 * ranked grid with a total in the footer and a bar chart image. Clicking the report button runs
 * PopulateData, which fetches the statistics, builds a DataTable and stores it in session under
 * two keys. GenerateDataGrid then sorts both tables, renders the chart and binds the grid. The
 * sort column and direction come from a drop-down and a Descending check box that are set up on
 * the first load.
 */
using System;
using System.Data;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using EvbeDex.ZallaLio.Remoting;
using System.Drawing;
using System.Net.Sockets;
using System.Data.OleDb;
using EvbeDex.Common;
using EvbeDex.Web.Controls;
using ComponentArt.Web.UI;
using Nevron.NChartServer;
using Nevron.NChart;
using Nevron.Utility;
using RenbeRix.HelperClasses;

namespace RenbeRix.SystemAdmin.Reports
{
	public class frmDiskUsageReport : CustomPage
	{
		protected System.Web.UI.WebControls.LinkButton btnGetReport;
		protected System.Web.UI.WebControls.Image imgChart;
		protected HoverGrid HoverGridStats;
		protected System.Web.UI.HtmlControls.HtmlTable SettingsTable;
		protected System.Web.UI.HtmlControls.HtmlTable ResultsTable;
		protected CustomPageTitle titleControl;
		protected GlobalizedLabel Globalizedlabel4;
		protected GlobalizedLabel Globalizedlabel3;
		protected RenbeRix.UserControls.SkinTextImageButton GetReportButton;
		protected System.Web.UI.WebControls.DropDownList SortList;
		protected System.Web.UI.WebControls.CheckBox SortDescendingCheck;
		protected GlobalizedLabel Globalizedlabel6;

		/// <summary>
		/// Sum of every domain's size, accumulated in PopulateData. ASP.NET creates a new page
		/// object for each request, so this starts at zero each time and holds the total only in
		/// the request that ran PopulateData.
		/// </summary>
		private long TotalSpacedUsed = 0;
		/// <summary>
		/// Set by preGenerateChart and read back by SetCustomChartProperties when the chart helper
		/// calls it, so it must be assigned before the chart is generated.
		/// </summary>
		private string colNameFriendly = "";

		public frmDiskUsageReport()
		{
			SkinPart = "SystemAdmin";
		}

		private void Page_Load(object sender, System.EventArgs e)
		{
			// Headers are set on every request, postbacks included. The grid must define at least
			// three columns.
			HoverGridStats.Columns[0].HeaderText = GlobalString("@Rank");
			HoverGridStats.Columns[1].HeaderText = GlobalString("@DomainName");
			HoverGridStats.Columns[2].HeaderText = GlobalString("@SpaceUsed");
			
			if (!this.IsPostBack)
			{
				SortDescendingCheck.Text = GlobalString("@Descending");
				// The item values are DataTable sort expressions. The default "spaceused desc"
				// matches the checked Descending box, so the first report lists the largest users
				// first.
				SortList.Items.Add(new ListItem(GlobalString("@DomainName"), "domainname"));
				SortList.Items.Add(new ListItem(GlobalString("@SpaceUsed"), "spaceused desc"));
				SortList.SelectedIndex = 1;
				SortDescendingCheck.Checked = true;
			}
		}

		private void PopulateData()
		{
			// Build the table
			DataTable dt = new DataTable("data");
			dt.Columns.Add("rank");
			dt.Columns.Add("DomainName");
			dt.Columns.Add("viewURL");
			dt.Columns.Add( new DataColumn("SpaceUsed", typeof(long)) );
			dt.Columns.Add( new DataColumn("SpaceUsedFriendly", typeof(string)) );
			
			// The statistics window always covers the twelve months up to now.
			DateTime startDate = DateTime.Now.AddYears(-1);
			DateTime endDate = DateTime.Now;
			
			System.Collections.ArrayList domainStats = SystemCache.SystemStatSearchByDomain( Global.CurrentUser, startDate, endDate);
			
			ZallaLio.RemoteInterface.DataClasses.DomainStatistics dayStats;
			
			int rank = 0;
			System.Data.DataRow newDataRow;
			for(int i = 0; i < domainStats.Count; i++)
			{
				dayStats = (ZallaLio.RemoteInterface.DataClasses.DomainStatistics) domainStats[i];
				
				// Insert the values into the table
				newDataRow = dt.NewRow();
				// Ranks start at 1 and follow the order in which the statistics are returned, not
				// the chosen sort. After sorting by name, the rank column still shows each
				// domain's original position.
				newDataRow["rank"] = ++rank;
				newDataRow["DomainName"] = dayStats.Name;
				newDataRow["viewURL"] = "../frmDomains.aspx?ImpersonateDomain=" + System.Web.HttpUtility.UrlEncode(dayStats.Name);
					newDataRow["SpaceUsed"] = dayStats.StatData.Size;
					// SpaceUsed keeps the raw long for sorting and charting. SpaceUsedFriendly
					// holds the display text built with the localized kilobyte label.
					newDataRow["SpaceUsedFriendly"] = Utility.GetStatsString( dayStats.StatData.Size, GlobalString(GLOBAL_KB));
				dt.Rows.Add( newDataRow );
				
				// Add the running index
					TotalSpacedUsed += dayStats.StatData.Size;
			}
			
			// Cache the data
			ChartTable = dt;
			// Both session keys receive the same table instance here.
			DomainListTable = dt;
			
			// Return an empty row that way the columns will appear
			if( dt.Rows.Count == 0 )
			{
				// With no domains, the chart table gets one placeholder row (empty rank and name,
				// size 0) so the chart still has columns to read. The grid table stays empty.
				DataTable newDT = dt.Clone();
				DataRow newRow = newDT.NewRow();
				newRow["rank"] = "";
				newRow["DomainName"] = "";
				newRow["SpaceUsed"] = 0;
				newRow["SpaceUsedFriendly"] = "";
				newDT.Rows.Add( newRow );
				ChartTable = newDT;
			}
		}

		private void GenerateDataGrid()
		{
			GenerateDataGrid(false);
		}
		private void GenerateDataGrid(bool fromBtn)
		{
			string sortData = SortList.SelectedValue;
			// Reconciles the drop-down value with the check box. For example, "spaceused desc"
			// with the box cleared becomes "spaceused", and "domainname" with the box checked
			// becomes "domainname desc".
			if( SortDescendingCheck.Checked != sortData.ToLower().EndsWith(" desc") )
				sortData = SwitchSortOrder(sortData);
			
			// Validate the input
			if( VerifyDates() == false )
				return;
				
			// Sort the result table
			DomainListTable = Utility.SortDataTable(DomainListTable, sortData);
			ChartTable = Utility.SortDataTable(ChartTable, sortData);
			// When called from the button, the chart always plots space used regardless of the
			// grid sort. Other callers pass the sort expression through.
			if( fromBtn )
				preGenerateChart( ChartTable, "spaceused" );
			else
				preGenerateChart( ChartTable, sortData );
			
			// Bind the grid
			HoverGridStats.DataSource = DomainListTable;
			// The footer text is set before DataBind so that the bound grid shows it.
			BindFooter();
			HoverGridStats.DataBind();
			ResultsTable.Visible = true;
		}

		/// <summary>
		/// Sets the footer totals of the grid
		/// </summary> 
		private void BindFooter()
		{
			HoverGridStats.Columns[1].FooterText = GlobalString("@Total");
			HoverGridStats.Columns[2].FooterText = Utility.GetStatsString(TotalSpacedUsed, GlobalString(GLOBAL_KB));
		}

		/// <summary>
		/// The page number is kept in view state so it survives postbacks. It must be set before it
		/// is read, because the unboxing cast needs a stored int.
		/// </summary>
		private int CurrentPage
		{
			get
			{
				return (int)ViewState["__PageNum"];	
			}
			set
			{
				ViewState["__PageNum"] = value;	
			}
		}

		private string SortString
		{
			get
			{
				if(ViewState["__SortString"] == null) ViewState["__SortString"] = "DomainName";
				return ViewState["__SortString"].ToString();
			}
			// Choosing the column already stored (compared ignoring case) appends " desc". For
			// example, stored "DomainName" with new value "domainname" gives "domainname desc".
			// Any other value simply replaces the stored one. Every assignment rebuilds the grid.
			set
			{
				string cur = (string)ViewState["__SortString"];
				
				if(cur != null && value.ToLower() == cur.ToLower())
					ViewState["__SortString"] = value + " desc";
				else
					ViewState["__SortString"] = value;
				
				GenerateDataGrid();
			}
		}
		
		/// <summary>
		/// Kept in session so the fetched data survives postbacks without being fetched again. Both
		/// table properties return null until PopulateData has run in the session.
		/// </summary>
		private DataTable DomainListTable
		{
			get
			{
				return (DataTable)Session["__StatsData"];
			}
			set
			{
				Session["__StatsData"] = value;
			}
		} 
		
		private DataTable ChartTable
		{
			get
			{
				return (DataTable)Session["__ChartData"];
			}
			set
			{
				Session["__ChartData"] = value;
			}
		} 

		/// <summary>
		/// Toggles a trailing " desc" (five characters, matched in any case): "spaceused desc"
		/// becomes "spaceused", and "domainname" becomes "domainname desc".
		/// </summary>
		private string SwitchSortOrder(string s)
		{
			if(s.ToLower().EndsWith(" desc"))
				return s.Substring(0, s.Length - 5);
			else
				return s + " desc";
		}

		private void SwitchIfNeeded()
		{
		}

		#region --Controls--
		#endregion

		#region --Validation--
		private bool VerifyDates()
		{
			return true;
		}
		#endregion
		
		#region --Chart Customization--
		/// <SUMMARY>permite realizar customizaciones a mi chart</SUMMARY>
		protected void SetCustomChartProperties(Nevron.NChartServer.NChartServerControl chartcontrol, Nevron.NChart.NChart chart)
		{
			// Requires the helper's first series to be a bar series. Its values are formatted as
			// plain numbers, with no data labels.
			Nevron.NChart.NBarSeries bs = (Nevron.NChart.NBarSeries) chart.Series[0];
			bs.Values.ValueFormat.Format = Nevron.Utility.ValueFormat.Number;
			((Nevron.NChart.NSeries)bs).DataLabels.Mode = Nevron.NChart.DataLabelsMode.None;
			
			chart.Margins = new Rectangle(15,10,75,80);
			chartcontrol.Background.FillEffect.SetSolidColor( ColorTranslator.FromHtml(CustomPage.ChartBackgroundColor) );
			
			// A Y axis title already set by the helper is treated as a unit and placed in
			// parentheses after the column name; for example, a title T gives "Space Used (T)".
			// With no title, only the name is used.
			string unit = chart.Axis(Nevron.NChart.StandardAxis.PrimaryY).Title.Trim();
			if(unit.Length > 0)
			{
				chart.Axis(Nevron.NChart.StandardAxis.PrimaryY).Title = colNameFriendly.Trim() + " (" + unit + ")";
			}
			else
			{
				chart.Axis(Nevron.NChart.StandardAxis.PrimaryY).Title = colNameFriendly.Trim();
			}
		}

		private void preGenerateChart(DataTable data, string sortString)
		{
			// An exact-case "DomainName" is replaced with spaceused, so the chart plots sizes
			// rather than names.
			if( sortString == "DomainName" )
				sortString = "spaceused";
				
			try
			{
				colNameFriendly = sortString;
				EvbeDex.Web.ChartHelper.BarChartTemplate template = EvbeDex.Web.ChartHelper.BarChartTemplate.Vertical;
				// Descending expressions are cut back to the bare column name, because sortString
				// is then passed to the helper as the value column. The two message columns switch
				// to the horizontal template with data.
				switch( sortString.ToLower() )
				{
					case "bytesreceived":
						colNameFriendly = GlobalString("@BytesReceived");
						break;
					case "bytessent":
						colNameFriendly = GlobalString("@BytesSent");
						break;
					case "messagesreceived":
						colNameFriendly = "Messages Received";
						template = EvbeDex.Web.ChartHelper.BarChartTemplate.HorizontalWithData;
						break;
					case "messagessent":
						colNameFriendly = "Messages Sent";
						template = EvbeDex.Web.ChartHelper.BarChartTemplate.HorizontalWithData;
						break;
					case "spaceused":
						colNameFriendly = GlobalString("@SpaceUsed");
						break;
					case "bytesreceived desc":
						sortString = "BytesReceived";
						colNameFriendly = GlobalString("@BytesReceived");
						break;
					case "bytessent desc":
						sortString = "BytesSent";
						colNameFriendly = GlobalString("@BytesSent");
						break;
					case "messagesreceived desc":
						sortString = "MessagesReceived";
						colNameFriendly = "Messages Received";
						template = EvbeDex.Web.ChartHelper.BarChartTemplate.HorizontalWithData;
						break;
					case "messagessent desc":
						sortString = "MessagesSent";
						colNameFriendly = "Messages Sent";
						template = EvbeDex.Web.ChartHelper.BarChartTemplate.HorizontalWithData;
						break;
					case "spaceused desc":
						sortString = "SpaceUsed";
						colNameFriendly = GlobalString("@SpaceUsed");
						break;
				}
				// The trailing space is removed again by the Trim calls in
				// SetCustomChartProperties.
				colNameFriendly = colNameFriendly + " ";
				// The helper receives the rank column, the value column, the callback and the
				// "png" format, and returns the URL for the image. Any failure is swallowed and
				// leaves the image unchanged.
				imgChart.ImageUrl = EvbeDex.Web.ChartHelper.GenerateBarChart( template, GLOBALDATA_ReportChartSize, data, "rank", sortString, 10, new EvbeDex.Web.ChartHelper.SetCustomChartProperties(SetCustomChartProperties), "png");
				imgChart.Visible = true;
			}
			catch{}
		}
		#endregion
		
		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{ 
			this.GetReportButton.Click += new System.EventHandler(this.GetReportButton_Click);
			HoverGridStats.SortCommand += new System.Web.UI.WebControls.DataGridSortCommandEventHandler(this.HoverGridStats_SortCommand);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		private void HoverGridStats_SortCommand(object source, System.Web.UI.WebControls.DataGridSortCommandEventArgs e)
		{
		}


		private void GetReportButton_Click(object sender, System.EventArgs e)
		{
			// The order matters: PopulateData must fill the session tables and the total before
			// GenerateDataGrid sorts and binds them.
			SwitchIfNeeded();
			PopulateData();
			GenerateDataGrid(true);
		}
	}
}
