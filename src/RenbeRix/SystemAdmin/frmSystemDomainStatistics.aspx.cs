/*
 * Shows outside mail traffic per domain over a chosen date range as a bar chart and a sortable
 * grid with a totals footer. Both the Get Report button and a column-header sort fetch per-domain
 * statistics through PopulateData. PopulateData fills a DataTable kept in session state and adds
 * to per-request totals. GenerateDataGrid then sorts that table, draws the chart and binds the
 * grid and its footer. Dates come from the two calendar controls and are checked by VerifyDates
 * before every fetch, and the chosen sort column is kept in view state between postbacks.
 */
using System;
using System.Collections;
using System.Data;
using System.Web.UI.WebControls;
using EvbeDex.ZallaLio.Remoting;
using ZallaLio.RemoteInterface.DataClasses;
using RenbeRix.HelperClasses;

namespace RenbeRix.SystemAdmin
{
	/// <summary>
	/// Shows mail usage by domain for a period of time as a chart and a sortable grid.
	/// </summary>
	public class frmSystemDomainStatistics : CustomPage
	{
		protected CYBERAKT.WebControls.Navigation.ASPnetMenu WinXpMenu;
		protected System.Web.UI.WebControls.ImageButton btnGetStats;
		protected System.Web.UI.WebControls.Label lblTotalsOutput;
		protected System.Web.UI.WebControls.Panel pnlFooter;
		protected System.Web.UI.WebControls.DataGrid dgResult;
		protected System.Web.UI.WebControls.DataGrid testGrid;
		protected System.Web.UI.WebControls.LinkButton Imagebutton1;
		protected System.Web.UI.WebControls.DataGrid dgOutput;
		protected RenbeRix.UserControls.CalendarDropDown calStartDate;
		protected System.Web.UI.WebControls.LinkButton btnGetReport;
		protected System.Web.UI.WebControls.Label lblChart;
		protected RenbeRix.UserControls.CalendarDropDown calEndDate;

		/// <summary>
		/// Running totals for the footer start at zero on every request, because each request gets
		/// a new page object, and only PopulateData adds to them, so BindFooter shows sums only
		/// when PopulateData ran in the same request.
		/// </summary>
		private long TotalBytesReceived = 0;
		private long TotalBytesSent = 0;
		private long TotalMessagesReceived = 0;
		private long TotalMessagesSent = 0;
		private long TotalSpacedUsed = 0;

		private void Page_Load(object sender, System.EventArgs e)
		{
			// The footer panel is hidden and the admin menu rebuilt on every request, postbacks
			// included.
			pnlFooter.Visible = false;
			RenbeRix.HelperClasses.MENU_Functions.BuildAdminMenu(WinXpMenu, this);
			if (!IsPostBack)
			{
				Title = "Domain Statistics";
				TipText = "The Domain Statistics page allows you to view mail usage by domain for a specified period of time both graphically and in numerical format. Each column heading is clickable, allowing you to sort based on that particular column. The graph will change to reflect the column you specify.  Statistics are only calculated for messages sent or received to accounts not on this machine to accurately reflect the bandwidth and usage with outside mail servers.";
				// The first view defaults to the last seven days, for example the 3rd to the 10th
				// when today is the 10th.
				calStartDate.DateValue = DateTime.Now.Date.AddDays(-7).ToShortDateString();
				calEndDate.DateValue = DateTime.Now.Date.ToShortDateString();
			}
		}

		private void PopulateData(DateTime startDate, DateTime endDate)
		{
			// Each DomainStatistics item becomes one row, with raw numbers for sorting and
			// charting beside formatted "Friendly" strings for display.
			ArrayList al = SystemCache.SystemStatSearchByDomain(Global.CurrentUser, startDate, endDate);
			DataTable dt = new DataTable("data");
			dt.Columns.Add("DomainName");
			dt.Columns.Add(new DataColumn("BytesReceived", typeof(long)));
			dt.Columns.Add(new DataColumn("BytesReceivedFriendly", typeof(string)));
			dt.Columns.Add(new DataColumn("BytesSent", typeof(long)));
			dt.Columns.Add(new DataColumn("BytesSentFriendly", typeof(string)));
			dt.Columns.Add(new DataColumn("MessagesReceived", typeof(long)));
			dt.Columns.Add(new DataColumn("MessagesSent", typeof(long)));
			dt.Columns.Add(new DataColumn("SpaceUsed", typeof(long)));
			dt.Columns.Add(new DataColumn("SpaceUsedFriendly", typeof(string)));
			DataRow dr;
			foreach (DomainStatistics result in al)
			{
				dr = dt.NewRow();
				dr["DomainName"]            = result.Name;
				dr["BytesReceived"]         = result.StatData.BytesReceived;
				dr["BytesReceivedFriendly"] = Utility.GetStatsString( result.StatData.BytesReceived, GLOBAL_KB );
				dr["BytesSent"]             = result.StatData.BytesSent;
				dr["BytesSentFriendly"]     = Utility.GetStatsString( result.StatData.BytesSent, GLOBAL_KB );
				dr["MessagesReceived"]      = result.StatData.MessagesReceived;
				dr["MessagesSent"]          = result.StatData.MessagesSent;
				dr["SpaceUsed"]             = result.StatData.Size;
				dr["SpaceUsedFriendly"]     = Utility.GetStatsString( result.StatData.Size, GLOBAL_KB );
				dt.Rows.Add(dr);

				TotalBytesReceived += result.StatData.BytesReceived;
				TotalBytesSent += result.StatData.BytesSent;
				TotalMessagesReceived += result.StatData.MessagesReceived;
				TotalMessagesSent += result.StatData.MessagesSent;
				TotalSpacedUsed += result.StatData.Size;
			}
			// Keeping the table in session lets GenerateDataGrid re-sort it without fetching
			// again.
			data = dt;
		}

		private void GenerateDataGrid()
		{
			GenerateDataGrid(false);
		}

		private void GenerateDataGrid(bool fromBtn)
		{
			// Numeric columns are sorted the opposite way to the stored string. A first click
			// stores "BytesSent", which becomes "bytessent desc" here, so the largest values come
			// first. A second click stores "BytesSent desc", which turns back into "bytessent".
			// Domain name sorts are used as stored.
			string sort = SortString.ToLower();
			if (!sort.StartsWith("domain"))
			{
				sort = SwitchSortOrder(sort);
			}

			if (!VerifyDates())
			{
				return;
			}

			// An empty result gets one blank row, so the table still has a row to sort, chart and
			// bind.
			if (data.Rows.Count == 0)
			{
				data.Rows.Add(data.NewRow());
			}

			data = Utility.SortDataTable(data, sort);

			// A report from the button always charts bytes received, while a sort charts the
			// column being sorted.
			if (fromBtn)
			{
				preGenerateChart(data, "bytesreceived");
			}
			else
			{
				preGenerateChart(data, sort);
			}

			dgOutput.DataSource = data;
			BindFooter();
			dgOutput.DataBind();
		}

		private void BindFooter()
		{
			// The footer column indexes follow the grid's column order, with column 1 labelling
			// the totals row.
			dgOutput.Columns[1].FooterText = "Total";
			dgOutput.Columns[2].FooterText = Utility.GetStatsString( TotalBytesReceived, GLOBAL_KB );
			dgOutput.Columns[3].FooterText = Utility.GetStatsString( TotalBytesSent, GLOBAL_KB );
			dgOutput.Columns[4].FooterText = TotalMessagesReceived.ToString();
			dgOutput.Columns[5].FooterText = TotalMessagesSent.ToString();
			dgOutput.Columns[6].FooterText = Utility.GetStatsString( TotalSpacedUsed, GLOBAL_KB );
		}

		#region Properties

		private int CurrentPage
		{
			get
			{
				return (int) ViewState["__PageNum"];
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
				// With nothing stored yet, the sort defaults to ascending by domain name.
				if (ViewState["__SortString"] == null)
				{
					ViewState["__SortString"] = "DomainName";
				}
				return ViewState["__SortString"].ToString();
			}
			set
			{
				// Choosing the column already stored, ignoring case, adds " desc", and anything
				// else is stored as given. Because "BytesSent desc" differs from "BytesSent",
				// clicks on one column alternate between "X" and "X desc".
				string current = (string) ViewState["__SortString"];
				if (current != null && value.ToLower() == current.ToLower())
				{
					ViewState["__SortString"] = value + " desc";
				}
				else
				{
					ViewState["__SortString"] = value;
				}
				// Setting the sort rebuilds the grid at once from the table held in session.
				GenerateDataGrid();
			}
		}

		private DataTable data
		{
			get
			{
				// Returns null until PopulateData has stored a table in this session.
				return (DataTable) Session["__StatsData"];
			}
			set
			{
				Session["__StatsData"] = value;
			}
		}

		#endregion

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			// Grid handlers are attached before base.OnInit raises the Init event.
			AttachEvents();
			base.OnInit(e);
		}

		private void AttachEvents()
		{
			dgOutput.ItemCreated += new DataGridItemEventHandler(DataGridHelper.ItemCreatedInner);
		}

		private void InitializeComponent()
		{
			this.btnGetReport.Click += new System.EventHandler(this.btnGetReport_Click);
			this.dgOutput.SortCommand += new DataGridSortCommandEventHandler(this.dgOutput_SortCommand);
			this.ID = "frmSystemDomainStatistics";
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		#region Code behind methods

		private void dgOutput_SortCommand(object source, DataGridSortCommandEventArgs e)
		{
			SortString = e.SortExpression;
			if (!VerifyDates())
			{
				return;
			}
			DateTime startDate = DateTime.Parse(calStartDate.DateValue);
			// Adding a day and subtracting one millisecond makes the end date inclusive, so an end
			// of the 10th becomes the 10th at 23:59:59.999.
			DateTime endDate = DateTime.Parse(calEndDate.DateValue).AddDays(1);
			PopulateData(startDate, endDate.AddMilliseconds(-1));
			GenerateDataGrid();
		}

		/// <summary>
		/// Toggles a trailing " desc" in any case: "bytessent desc" gives "bytessent", and
		/// "bytessent" gives "bytessent desc".
		/// </summary>
		private string SwitchSortOrder(string s)
		{
			if (s.ToLower().EndsWith(" desc"))
			{
				return s.Substring(0, s.Length - 5);
			}
			return s + " desc";
		}

		private void SwitchIfNeeded()
		{
			if (DateTime.Parse(calStartDate.DateValue) > DateTime.Parse(calEndDate.DateValue))
			{
				string temp = calEndDate.DateValue;
				calEndDate.DateValue = calStartDate.DateValue;
				calStartDate.DateValue = temp;
			}
		}

		private void btnGetReport_Click(object sender, System.EventArgs e)
		{
			if (!VerifyDates())
			{
				return;
			}
			SwitchIfNeeded();
			DateTime startDate = DateTime.Parse(calStartDate.DateValue);
			DateTime endDate = DateTime.Parse(calEndDate.DateValue).AddDays(1);
			PopulateData(startDate, endDate.AddMilliseconds(-1));
			GenerateDataGrid(true);
		}

		private bool VerifyDates()
		{
			DateTime startDate, endDate;
			try
			{
				startDate = DateTime.Parse(calStartDate.DateValue);
				endDate = DateTime.Parse(calEndDate.DateValue);
			}
			catch
			{
				ErrorText = "Please provide valid dates or use the calendar to select a date.";
				return false;
			}

			// Reversed dates are swapped both here and in the calendar controls, so later parses
			// of the controls see them in order.
			if (startDate > endDate)
			{
				calStartDate.DateValue = endDate.ToShortDateString();
				calEndDate.DateValue = startDate.ToShortDateString();
				DateTime temp = startDate;
				startDate = endDate;
				endDate = temp;
			}

			// The end date parses as midnight, so today's date passes this check while any later
			// date gets an error.
			if (endDate > DateTime.Now)
			{
				ErrorText = "Please select dates prior to today's date.";
				return false;
			}
			return true;
		}

		private void preGenerateChart(DataTable data, string sortString)
		{
			// A sort on the domain name, in either direction, charts bytes received instead, so
			// names are never charted.
			if (sortString.ToLower().StartsWith("domainname"))
			{
				sortString = "BytesReceived";
			}

			lblChart.Visible = true;
			string filename;
			try
			{
				// Any exception from the chart generator is treated like an empty file name, which
				// hides the chart label.
				filename = Charting.GenerateBarChart(data, "Domain Statistics", sortString, 635, 200);
			}
			catch
			{
				filename = "";
			}

			if (filename != "")
			{
				lblChart.Text = "<img align=absmiddle src=" + Utility.WebSiteConstants.MailProcessingWebPathNS + "/" + filename + ">";
				return;
			}
			lblChart.Visible = false;
		}

		#endregion
	}
}
