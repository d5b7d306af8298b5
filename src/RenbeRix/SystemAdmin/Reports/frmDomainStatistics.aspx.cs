/*
 * Builds an admin report of per-domain mail traffic (bytes and messages sent and received) over a
 * chosen date range, shown as a sortable grid with a totals footer and a bar chart. On first load
 * the page fills the sort choices and sets the range to the last seven days. Clicking the report
 * button validates the dates, then PopulateData fetches per-domain statistics into a DataTable
 * kept in session while summing totals in fields. GenerateDataGrid sorts that table, draws the
 * chart through ChartHelper and binds the grid. PreRender hides the results table when the grid
 * has no items.
 */
using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using EvbeDex.Web;
using EvbeDex.Web.Controls;
using RenbeRix.UserControls;
using RenbeRix.HelperClasses;

namespace RenbeRix.SystemAdmin.Reports
{
	/// <summary>
	/// frmDomainStatistics page
	/// </summary>
	public class frmDomainStatistics : CustomPage
	{
		#region Close to the old way
		protected System.Web.UI.WebControls.ImageButton btnGetStats;
		protected System.Web.UI.WebControls.LinkButton Imagebutton1;
		protected HoverGrid HoverGridStats;
		protected System.Web.UI.HtmlControls.HtmlTableCell ResultsCell;
		protected System.Web.UI.WebControls.Image imgChart;
		protected System.Web.UI.HtmlControls.HtmlTable ResultsTable;
		protected CustomPageTitle titleControl;
		#endregion

		#region Form Controls
		protected RenbeRix.UserControls.SkinTextImageButton GetReportButton;
		protected GlobalizedLabel Globalizedlabel4;
		protected GlobalizedLabel Globalizedlabel3;
		protected DropDownList SortList;
		protected PopupCalendar calStartDate;
		protected PopupCalendar calStopDate;
		protected CheckBox SortDescendingCheck;
		#endregion

		/// <summary>
		/// Running totals are filled only by PopulateData and read by BindFooter, so the footer
		/// shows real sums only when both run in the same request; a new page instance starts them
		/// at zero.
		/// </summary>
		private long TotalBytesReceived = 0;
		private long TotalBytesSent = 0;
		private long TotalMessagesReceived = 0;
		private long TotalMessagesSent = 0;
		private long TotalSpacedUsed = 0;
		/// <summary>
		/// Set by preGenerateChart before the chart is generated, and read back by the
		/// SetCustomChartProperties callback to title the value axis.
		/// </summary>
		private string colNameFriendly = "";

		/// <summary>
		/// Initializes the page
		/// </summary>
		public frmDomainStatistics() 
		{
			SkinPart = "SystemAdmin";
		}
		
		/// <summary>
		/// Method that is called when the page is loaded
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Page_Load(object sender, System.EventArgs e)
		{
			// Headers are set on every request, postbacks included; spaces become line breaks so
			// that, for example, "Bytes Received" wraps onto two lines.
			HoverGridStats.Columns[0].HeaderText = GlobalString("@Rank");
			HoverGridStats.Columns[1].HeaderText = GlobalString("@Domain").Replace(" ","<br>");
			HoverGridStats.Columns[2].HeaderText = GlobalString("@BytesReceived").Replace(" ","<br>");
			HoverGridStats.Columns[3].HeaderText = GlobalString("@BytesSent").Replace(" ","<br>");
			HoverGridStats.Columns[4].HeaderText = GlobalString("@MessagesReceived").Replace(" ","<br>");
			HoverGridStats.Columns[5].HeaderText = GlobalString("@MessagesSent").Replace(" ","<br>");

			if(!IsPostBack)
			{
				SortDescendingCheck.Text = GlobalString("@Descending");
				// Item values are sort expressions handed straight to Utility.SortDataTable;
				// domain name sorts ascending, while every numeric choice already carries " desc"
				// so the largest values come first.
				SortList.Items.Add(new ListItem(GlobalString("@DomainName"), "domainname"));
				SortList.Items.Add(new ListItem(GlobalString("@BytesReceived"), "bytesreceived desc"));					
				SortList.Items.Add(new ListItem(GlobalString("@BytesSent"), "bytessent desc"));					
				SortList.Items.Add(new ListItem(GlobalString("@MessagesReceived"), "messagesreceived desc"));					
				SortList.Items.Add(new ListItem(GlobalString("@MessagesSent"), "messagessent desc"));					

				SortList.SelectedIndex = 0;
				SortDescendingCheck.Checked = false;
				// The default range runs from seven days before today up to today; for example, if
				// today is the 10th, the start is the 3rd.
				calStartDate.DateValue = DateTime.Now.Date.AddDays(-7).ToShortDateString();
				calStopDate.DateValue = DateTime.Now.Date.ToShortDateString();
			}
		}
		
		/// <summary>
		/// Populates the data
		/// </summary>
		/// <param name="startDate">start date</param>
		/// <param name="endDate">end date</param>
		private void PopulateData(DateTime startDate, DateTime endDate)
		{
			DataTable dataTable = new DataTable("data");
			dataTable.Columns.Add("DomainName");
			dataTable.Columns.Add("viewURL");
			dataTable.Columns.Add(new DataColumn("BytesReceived", typeof(long)));
			dataTable.Columns.Add(new DataColumn("BytesReceivedFriendly", typeof(string)));
			dataTable.Columns.Add(new DataColumn("BytesSent", typeof(long)));
			dataTable.Columns.Add(new DataColumn("BytesSentFriendly", typeof(string)));
			dataTable.Columns.Add(new DataColumn("MessagesReceived", typeof(long)));
			dataTable.Columns.Add(new DataColumn("MessagesSent", typeof(long)));
			dataTable.Columns.Add(new DataColumn("SpaceUsed", typeof(long)));
			dataTable.Columns.Add(new DataColumn("SpaceUsedFriendly", typeof(string)));

			// If the statistics lookup throws, users stays this empty list, so the table is stored
			// with no rows and the totals stay at zero.
			ArrayList users = new ArrayList();
			try
			{
				users = SystemCache.SystemStatSearchByDomain(Global.CurrentUser, startDate, endDate);
			}
			catch(Exception e)
			{
				String s = "";
				s = e.Message;
				s = s + "\r\n" + e.StackTrace;
			}

			foreach(ZallaLio.RemoteInterface.DataClasses.DomainStatistics d in users)
			{
				DataRow row = dataTable.NewRow();

				row["DomainName"] = d.Name;
				// The domain name is URL-encoded because it is passed as a query-string value to
				// the domains page.
				row["viewURL"] = "../frmDomains.aspx?ImpersonateDomain=" + HttpUtility.UrlEncode(d.Name);
				row["BytesReceived"] = d.StatData.BytesReceived;
				// Each measure is stored twice: the raw long for sorting and charting, and a
				// formatted string with the localized KB label for display.
				row["BytesReceivedFriendly"] = Utility.GetStatsString(d.StatData.BytesReceived, GlobalString(GLOBAL_KB));
				row["BytesSent"] = d.StatData.BytesSent;				
				row["BytesSentFriendly"] = Utility.GetStatsString(d.StatData.BytesSent, GlobalString(GLOBAL_KB));
				row["MessagesReceived"] = d.StatData.MessagesReceived;
				row["MessagesSent"] = d.StatData.MessagesSent;			
				row["SpaceUsed"] = d.StatData.Size;
				row["SpaceUsedFriendly"] = Utility.GetStatsString(d.StatData.Size, GlobalString(GLOBAL_KB));

				dataTable.Rows.Add(row);

				TotalBytesReceived += d.StatData.BytesReceived;
				TotalBytesSent += d.StatData.BytesSent;
				TotalMessagesReceived += d.StatData.MessagesReceived;
				TotalMessagesSent += d.StatData.MessagesSent;
				TotalSpacedUsed += d.StatData.Size;
			}

			// Stored in session through the data property, so later requests read the same table
			// without fetching it again.
			data = dataTable;
		}
		
		/// <summary>
		/// Generates the DataGrid
		/// </summary>
		private void GenerateDataGrid()
		{
			GenerateDataGrid(false);
		}
		
		/// <summary>
		/// Generates the datagrid
		/// </summary>
		/// <param name="fromBtn">boolean value</param>
		private void GenerateDataGrid(bool fromBtn)
		{
			string sortString;
			
			sortString = SortList.SelectedValue;
			// The checkbox only adds " desc" when it is missing, e.g. "domainname" becomes
			// "domainname desc"; the numeric choices already end in " desc", so unchecking the box
			// never makes them ascending.
			if(SortDescendingCheck.Checked && !sortString.ToLower().EndsWith(" desc"))
				sortString = SwitchSortOrder(sortString);

			// VerifyDates may swap the calendar values and sets ResultFailure before returning
			// false, leaving the grid unbound.
			if(!VerifyDates())
				return;

			// An empty result gets one blank row, so the grid binds at least one item and the
			// results table stays visible.
			if(data.Rows.Count == 0)
				data.Rows.Add(data.NewRow());

			// The sorted table replaces the one in session.
			data = Utility.SortDataTable(data, sortString);

			// From the report button the chart always plots bytes received; otherwise the current
			// sort expression chooses the plotted measure.
			if(fromBtn)
				preGenerateChart(data, "bytesreceived");
			else
				preGenerateChart(data, sortString);

			HoverGridStats.DataSource = data;

			// Footer text must be set before DataBind so that it is rendered with the newly bound
			// rows.
			BindFooter();

			HoverGridStats.DataBind();
		}
		
		/// <summary>
		/// Binds the footer
		/// </summary>
		private void BindFooter()
		{
			HoverGridStats.Columns[1].FooterText = GlobalString("@Total");
			HoverGridStats.Columns[2].FooterText = Utility.GetStatsString(TotalBytesReceived, GlobalString(GLOBAL_KB));
			HoverGridStats.Columns[3].FooterText = Utility.GetStatsString(TotalBytesSent, GlobalString(GLOBAL_KB));
			HoverGridStats.Columns[4].FooterText = TotalMessagesReceived.ToString();
			HoverGridStats.Columns[5].FooterText = TotalMessagesSent.ToString();
		}
		
		/// <summary>
		/// Gets and sets the current page for datagrid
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
		
		/// <summary>
		/// Gets and sets the stats data
		/// </summary>
		private DataTable data
		{
			get
			{
				// Returns null until PopulateData has stored a table in this session;
				// GenerateDataGrid reads Rows, so it depends on that happening first.
				return (DataTable)Session["__StatsData"];
			}
			set
			{
				Session["__StatsData"] = value;
			}
		}
		
		#region Web Form Designer generated code
		/// <summary>
		/// Method that is called when the page is initialized
		/// </summary>
		/// <param name="e"></param>
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			AttachEvents();
			base.OnInit(e);
		}
		
		/// <summary>
		/// Attaches external events
		/// </summary>
		private void AttachEvents()
		{
		}
		
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			GetReportButton.Click += new System.EventHandler(this.GetReportButton_Click);
			this.HoverGridStats.SortCommand += new System.Web.UI.WebControls.DataGridSortCommandEventHandler(this.HoverGridStats_SortCommand_1);
			this.ID = "frmDomainStatistics";
			this.Load += new System.EventHandler(this.Page_Load);
			this.PreRender += new System.EventHandler(this.frmDomainStatistics_PreRender);
		}
		#endregion
		
		/// <summary>
		/// Switches the sorting order
		/// </summary>
		/// <param name="s">string value</param>
		/// <returns>Sort order string rules</returns>
		private string SwitchSortOrder(string s)
		{
			// Toggles the five-character " desc" suffix: "bytessent desc" becomes "bytessent", and
			// "domainname" becomes "domainname desc".
			if(s.ToLower().EndsWith(" desc"))
				return s.Substring(0, s.Length - 5);
			else
				return s + " desc";
		}
		
		/// <summary>
		/// Switches the dates if needed
		/// </summary>
		private void SwitchIfNeeded()
		{
			// Parses the raw control text and throws on unparsable input, so it must run after
			// VerifyDates; because VerifyDates already reorders the dates, this usually finds them
			// in order.
			if(DateTime.Parse(calStartDate.DateValue) > DateTime.Parse(calStopDate.DateValue))
			{
				string temp = calStopDate.DateValue;
				calStopDate.DateValue = calStartDate.DateValue;
				calStartDate.DateValue = temp;
			}
		}
		
		/// <summary>
		/// Verifies the date range and updates controls if needed
		/// </summary>
		/// <returns>True if page is valid, otherwise false</returns>
		private bool VerifyDates()
		{
			DateTime start;
			DateTime end;

			try
			{
				// An empty or unparsable date in either calendar lands in the catch below and
				// reports a missing-dates error.
				start = DateTime.Parse(calStartDate.DateValue);
				end = DateTime.Parse(calStopDate.DateValue);
			}
			catch
			{
				ResultFailure = GlobalString("@ErrorNoDates");
				return false;
			}

			DateTime temp;
			if(start > end)
			{
				// Both the controls and the locals are swapped, so the future-date check below
				// tests the later of the two dates.
				calStartDate.DateValue = end.ToShortDateString();
				calStopDate.DateValue = start.ToShortDateString();
				temp = start;
				start = end;
				end = temp;
			}

			// Short dates parse to midnight, so a stop date of today passes this check against the
			// current time, while any later day fails.
			if(end > DateTime.Now)
			{
				ResultFailure = GlobalString("@ErrorDateInFuture");
				return false;
			}

			return true;
		}
		
		/// <summary>
		/// Sets custom chart properties
		/// </summary>
		/// <param name="chartcontrol">NChartControl to use</param>
		/// <param name="chart">NChart to use</param>
		protected void SetCustomChartProperties(Nevron.NChartServer.NChartServerControl chartcontrol, Nevron.NChart.NChart chart)
		{
			// The chart template is expected to place a bar series first; the cast throws
			// otherwise, and preGenerateChart's empty catch then leaves the chart hidden.
			Nevron.NChart.NBarSeries barSeries = (Nevron.NChart.NBarSeries)chart.Series[0];
			barSeries.Values.ValueFormat.Format = Nevron.Utility.ValueFormat.Float;
			barSeries.DataLabels.Mode = Nevron.NChart.DataLabelsMode.None;
			chart.Margins = new RectangleF(15, 10, 75, 80);
			chartcontrol.Background.FillEffect.SetSolidColor(ColorTranslator.FromHtml(ChartBackgroundColor));

			// The axis title becomes the measure label followed by any template title in
			// parentheses, e.g. "Messages Sent (units)"; with no template title, only the label is
			// used.
			string defTitle = chart.Axis(Nevron.NChart.StandardAxis.Primary).Title.Trim();
			if(defTitle.Length > 0)
				chart.Axis(Nevron.NChart.StandardAxis.Primary).Title = colNameFriendly.Trim() + " (" + defTitle + ")";
			else
				chart.Axis(Nevron.NChart.StandardAxis.Primary).Title = colNameFriendly.Trim();
		}
		
		/// <summary>
		/// Pregenerates the chart
		/// </summary>
		/// <param name="data">data to use</param>
		/// <param name="sortString">string containing sort data</param>
		private void preGenerateChart(DataTable data, string sortString)
		{
			// Only the exact string "DomainName" is replaced by BytesReceived here; this
			// comparison is case-sensitive, unlike the lowercase switch below.
			if(sortString == "DomainName")
				sortString = "BytesReceived";

			try
			{
				colNameFriendly = sortString;
				ChartHelper.BarChartTemplate t = ChartHelper.BarChartTemplate.TenYAxisWDomain;
				// Maps a sort expression to the column to plot, its localized label and a chart
				// template. Cases ending in " desc" strip the suffix so a plain column name
				// reaches the chart, message measures switch to a different template, and any
				// unmatched string is plotted and labeled as it stands.
				switch (sortString.ToLower())
				{
					case "bytesreceived":
						colNameFriendly = GlobalString("@BytesReceived");
						break;
					case "bytessent":
						colNameFriendly = GlobalString("@BytesSent");
						break;
					case "messagesreceived":
						colNameFriendly = GlobalString("@MessagesReceived");
						t = ChartHelper.BarChartTemplate.TenYAxisEstMBsReceived;
						break;
					case "messagessent":
						colNameFriendly = GlobalString("@MessagesSent");
						t = ChartHelper.BarChartTemplate.TenYAxisEstMBsReceived;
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
						colNameFriendly = GlobalString("@MessagesReceived");
						t = ChartHelper.BarChartTemplate.TenYAxisEstMBsReceived;
						break;
					case "messagessent desc":
						sortString = "MessagesSent";
						colNameFriendly = GlobalString("@MessagesSent");
						t = ChartHelper.BarChartTemplate.TenYAxisEstMBsReceived;
						break;
					case "spaceused desc":
						sortString = "SpaceUsed";
						colNameFriendly = GlobalString("@SpaceUsed");
						break;
				}
				// The trailing space is trimmed again in SetCustomChartProperties before the title
				// is built.
				colNameFriendly = colNameFriendly + " ";

				// The image is hidden before generation and shown only after it succeeds, so any
				// exception swallowed by the empty catch leaves no chart on the page.
				imgChart.Visible = false;
				// Asks for a JPEG bar chart of at most 10 rows of the already sorted table, with
				// this page's callback applied to adjust the chart before rendering.
				imgChart.ImageUrl = ChartHelper.GenerateBarChart(t, GLOBALDATA_ReportChartSize, data, "rank", sortString, 10, new ChartHelper.SetCustomChartProperties(this.SetCustomChartProperties), "jpg");
				imgChart.Visible = true;
			}
			catch{}
		}
		
		/// <summary>
		/// Method that is called when the results are sorted
		/// </summary>
		/// <param name="source"></param>
		/// <param name="e"></param>
		private void HoverGridStats_SortCommand_1(object source, System.Web.UI.WebControls.DataGridSortCommandEventArgs e)
		{
		
		}

		private void frmDomainStatistics_PreRender(object sender, System.EventArgs e)
		{
			  // The grid keeps its items across postbacks, so the table stays visible until a bind
			  // produces no items.
			  ResultsTable.Visible = HoverGridStats.Items.Count>0;
		}

		private void GetReportButton_Click(object sender, System.EventArgs e)
		{
			if(!VerifyDates())
				return;

			SwitchIfNeeded();
			
			DateTime start = DateTime.Parse(calStartDate.DateValue);
			DateTime end = DateTime.Parse(calStopDate.DateValue);
			// Makes the stop day inclusive: one day is added and one millisecond subtracted, so a
			// stop date of the 10th covers up to 23:59:59.999 on the 10th.
			end = end.AddDays(1);

			PopulateData(start, end.AddMilliseconds(-1));
			GenerateDataGrid(true);
		}
	}
}
