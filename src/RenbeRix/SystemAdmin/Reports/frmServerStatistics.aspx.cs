/*
 * Shows live statistics from the remote mail service in two grids, with an auto-refresh choice the
 * user can change. OnInit wires the handlers. Page_Load sets the grid headers and, on first load
 * only, fills the refresh dropdown and restores the saved choice from a cookie. It then calls
 * LoadInfo on every request, which fetches the stats once and binds both grids. The
 * selection-change handler stores a meta-refresh tag in ViewState, and PreRender writes that tag
 * into the page head, so the browser reloads the page itself at the chosen interval.
 */
namespace RenbeRix.SystemAdmin.Reports
{
	using System;
	using System.Data;
	using EvbeDex.Web.Controls;
	using RenbeRix.HelperClasses;
	using EvbeDex.ZallaLio.Remoting;
	using global::ZallaLio.RemoteInterface.DataClasses;
	
	//--------------------------------------------------------------
	//--------------------------------------------------------------
	//-- CLASS: frmServerStatistics
	//--------------------------------------------------------------
	/// <summary>
	/// This page displays real-time server statistics.
	/// </summary>
	public partial class frmServerStatistics : CustomPage
	{
        protected EvbeDex.Web.Controls.CustomPageTitle titleControl;
		protected System.Web.UI.WebControls.LinkButton btnGenericButton;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel1;
		protected System.Web.UI.WebControls.DropDownList AutoRefreshBox;
		protected System.Web.UI.HtmlControls.HtmlTable toptable;
		protected RenbeRix.UserControls.SkinTextImageButton RefreshTextImageButton;
		protected RenbeRix.UserControls.SkinTextImageButton GetReportButton;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel2;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel4;
		protected System.Web.UI.WebControls.Label lblStartTime;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel3;
		protected EvbeDex.Web.Controls.HoverGrid HoverGridMessages;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel5;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel6;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel1df;
		protected EvbeDex.Web.Controls.HoverGrid HoverGridThreads;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel7;
		protected System.Web.UI.WebControls.Literal ThreadsChart;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel8;
		protected System.Web.UI.HtmlControls.HtmlTable tblVirusStats;
        protected System.Web.UI.WebControls.Label lblUpTime;

        /// <summary>
        /// Holds the complete meta-refresh tag, or an empty string when auto-refresh is off or was
        /// never set. It lives in ViewState so PreRender still has it on postbacks where the
        /// selection-change handler does not run.
        /// </summary>
        public string VS_AutoRefresh
        {
            get
            {
                string result = "";
                object obj = this.ViewState["VS_AutoRefresh"];
                if (obj != null)
                {
                    result = (string)obj;
                }
                return result;
            }
            set
            {
                this.ViewState["VS_AutoRefresh"] = value;
            }
        }
        
		/// <summary>
		/// Tells the CustomPage base which skin section this page belongs to; the other admin pages
		/// here set the same value.
		/// </summary>
		public frmServerStatistics()
		{
			SkinPart = "SystemAdmin";
		}
        
		/// <summary>
		/// The column headers are set on every request, before the first-load block. Replace("
		/// ","&lt;br&gt;") turns each space into a line break so that multi-word headers stack; for
		/// example "Imap Threads" becomes "Imap&lt;br&gt;Threads". Header indexes 0 to 6 must match
		/// the column order declared on the grid.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
			// Set up the grid column headers
			((System.Web.UI.WebControls.DataGrid)(HoverGridMessages)).Columns[0].HeaderText = this.GlobalString("@Description");
			((System.Web.UI.WebControls.DataGrid)(HoverGridMessages)).Columns[1].HeaderText = this.PageString("MessagesSent");

			((System.Web.UI.WebControls.DataGrid)(HoverGridThreads)).Columns[0].HeaderText = this.GlobalString("@Description");
			((System.Web.UI.WebControls.DataGrid)(HoverGridThreads)).Columns[1].HeaderText = this.PageString("ImapThreads").Replace(" ","<br>");
			((System.Web.UI.WebControls.DataGrid)(HoverGridThreads)).Columns[2].HeaderText = this.PageString("PopThreads").Replace(" ","<br>");
			((System.Web.UI.WebControls.DataGrid)(HoverGridThreads)).Columns[3].HeaderText = this.PageString("SmtpThreads").Replace(" ","<br>");
			((System.Web.UI.WebControls.DataGrid)(HoverGridThreads)).Columns[4].HeaderText = this.PageString("RelayThreads").Replace(" ","<br>");
			((System.Web.UI.WebControls.DataGrid)(HoverGridThreads)).Columns[5].HeaderText = this.PageString("LdapThreads").Replace(" ","<br>");
			((System.Web.UI.WebControls.DataGrid)(HoverGridThreads)).Columns[6].HeaderText = this.PageString("MsgsInSpool").Replace(" ","<br>");


			// The dropdown items only need filling once, because a DropDownList keeps its items in
			// view state across postbacks.
			if(!IsPostBack)
			{
				// Hide the LDAP column if the Enterprise software is not in use
				if(!CustomPage.HasEnterpriseFunctionality)
				{
					((System.Web.UI.WebControls.DataGrid)(HoverGridThreads)).Columns[5].Visible = false;
				}

				// Setup the auto refresh interval box
				this.AutoRefreshBox.Items.Clear();
				// Each item's value is a whole number of minutes as text. The change handler
				// parses it and multiplies it by 60 to get seconds.
				this.AutoRefreshBox.Items.Add(new System.Web.UI.WebControls.ListItem(string.Format("{0} {1}", 1, this.GlobalString("@Minute")), "1"));
				this.AutoRefreshBox.Items.Add(new System.Web.UI.WebControls.ListItem(string.Format("{0} {1}", 2, this.GlobalString("@Minutes")), "2"));
				this.AutoRefreshBox.Items.Add(new System.Web.UI.WebControls.ListItem(string.Format("{0} {1}", 5, this.GlobalString("@Minutes")), "5"));
				this.AutoRefreshBox.Items.Add(new System.Web.UI.WebControls.ListItem(string.Format("{0} {1}", 10, this.GlobalString("@Minutes")), "10"));
				this.AutoRefreshBox.Items.Add(new System.Web.UI.WebControls.ListItem(string.Format("{0} {1}", 15, this.GlobalString("@Minutes")), "15"));
				this.AutoRefreshBox.Items.Add(new System.Web.UI.WebControls.ListItem(string.Format("{0} {1}", 30, this.GlobalString("@Minutes")), "30"));
				this.AutoRefreshBox.Items.Add(new System.Web.UI.WebControls.ListItem(string.Format("{0} {1}", 60, this.GlobalString("@Minutes")), "60"));
				// The value "0" is the off switch: the handler turns it into an empty refresh tag.
				this.AutoRefreshBox.Items.Add(new System.Web.UI.WebControls.ListItem(string.Format("{0}", this.PageString("NoAutoRefresh")), "0"));
				// The default is the first entry, 1 minute, and it stays selected if the cookie
				// cannot be applied.
				this.AutoRefreshBox.SelectedIndex = 0;
				try
				{
					// If the cookie is absent, the indexer returns null and reading .Value throws.
					// If the stored value is not one of the listed values, the SelectedValue
					// setter throws. The empty catch swallows both cases and keeps the 1 minute
					// default.
					this.AutoRefreshBox.SelectedValue = Request.Cookies["ServerStats_AutoRefresh"].Value;
				}
				catch {}

				// The handler is called directly with null event args so that VS_AutoRefresh and
				// the cookie are set for the first response. On later postbacks that change the
				// selection, the event fires on its own.
				this.AutoRefreshBox_SelectedIndexChanged(this, null);
			}
			
			// Runs on every request, first load or postback, so any postback re-fetches the
			// statistics. Load runs before control event handlers.
			LoadInfo();
		}

		

		#region Web Form Designer generated code
        //--------------------------------------------------------------
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
            // AttachEvents is empty; it runs after InitializeComponent and before the base OnInit.
            AttachEvents();
            base.OnInit(e);
        }
        //--------------------------------------------------------------
        private void AttachEvents()
        {
        }
        //--------------------------------------------------------------
        private void InitializeComponent()
		{
			this.AutoRefreshBox.SelectedIndexChanged += new System.EventHandler(this.AutoRefreshBox_SelectedIndexChanged);
			this.Title = "[$TITLE]";
			this.Load += new System.EventHandler(this.Page_Load);
			this.PreRender += new EventHandler(frmServerStatistics_PreRender);
		}
		#endregion
		//--------------------------------------------------------------







		/// <summary>
		/// Fills the page from the service's statistics: when it started and how long it has run,
		/// the threads grid and the messages grid.
		/// </summary>
		private void LoadInfo()
		{
			// A single remote call supplies everything except the spool counts. The start time
			// feeds both the start label and the uptime.
			ServerStatInfoGroup info = RemoteWrapper.GetStats(Global.CurrentUser);
			lblStartTime.Text = info.LastServiceStart.ToString();
			// Uptime is the local clock minus the last service start. For example, a start 1 day,
			// 5 hours and 30 minutes ago shows as 1, 5 and 30 through the page's uptime format.
			lblUpTime.Text = GetFriendlyTimeSpanString(DateTime.Now - info.LastServiceStart);
			// Each grid builder makes its own GetSpoolMessageCount remote call, so one page load
			// makes two of them in addition to GetStats.
			HoverGridThreads.DataSource = GenerateData(info);
			HoverGridThreads.DataBind();
			HoverGridMessages.DataSource = GenerateDataMsgs(info);
			HoverGridMessages.DataBind();
		}

		/// <summary>
		/// Builds four rows for the threads grid: current values first, then the 5 minute, hour and
		/// 24 hour averages. Every column is a string so that "N0" numbers and the N/A text can
		/// share a column. "N0" adds the culture's group separators and no decimals, so 12345
		/// becomes "12,345" in an English culture.
		/// </summary>
		private DataTable GenerateData(ServerStatInfoGroup info)
		{
			DataTable data = new DataTable("data");
			data.Columns.Add("Description", typeof(System.String));
			data.Columns.Add("DescriptionAlt", typeof(System.String));
			data.Columns.Add("ImapThreadCount", typeof(System.String));
			data.Columns.Add("PopThreadCount", typeof(System.String));
			data.Columns.Add("SmtpThreadCount", typeof(System.String));
			data.Columns.Add("RelayThreadCount", typeof(System.String));
			// Without enterprise functionality this column is never assigned and stays DBNull; the
			// matching grid column is hidden on first load.
			data.Columns.Add("LdapThreadCount", typeof(System.String));
			data.Columns.Add("SpoolMessageCount", typeof(System.String));
			data.Columns.Add("DeliveryCount", typeof(System.String));

			// The current row's spool figure comes from this separate call. The average rows take
			// SpoolMessageCount from their ServerStatInfo instead.
			int smsgCount = RemoteWrapper.GetSpoolMessageCount(Global.CurrentUser, true);
			DataRow nr;

			nr = data.NewRow();
			nr["Description"] = this.PageString("Current");
			nr["DescriptionAlt"] = this.GlobalString("@Total");
			nr["ImapThreadCount"] = info.CurrentStats.ImapThreadCount.ToString("N0");
			nr["PopThreadCount"] = info.CurrentStats.PopThreadCount.ToString("N0");
			nr["SmtpThreadCount"] = info.CurrentStats.SmtpThreadCount.ToString("N0");
			nr["RelayThreadCount"] = info.CurrentStats.RelayThreadCount.ToString("N0");
			if (CustomPage.HasEnterpriseFunctionality)
			{
				nr["LdapThreadCount"] = info.CurrentStats.LDAP_ThreadCount.ToString("N0");
			}
			nr["SpoolMessageCount"] = (smsgCount).ToString("N0");
			nr["DeliveryCount"] = (info.messagesDelivered).ToString("N0");
			data.Rows.Add(nr);

			// A null average reaches AddRow, which fills that row with N/A.
			this.AddRow(data, this.PageString("Last5MinAvg"), this.PageString("Last5Min"), info.StatAvgLast5Min);
			this.AddRow(data, this.PageString("LastHourAvg"), this.PageString("LastHour"), info.StatAvgLastHour);
			this.AddRow(data, this.PageString("Last24HoursAvg"), this.PageString("Last24Hours"), info.StatAvgLastDay);

			return data;
		}





		/// <summary>
		/// Builds the messages grid from the same schema. Its first row is labelled SinceStart and
		/// carries the current figures. Unlike GenerateData, a missing average is not shown as N/A;
		/// the row repeats the current figures instead.
		/// </summary>
		private DataTable GenerateDataMsgs(ServerStatInfoGroup info)
		{
			DataTable data = new DataTable("data");
			data.Columns.Add("Description", typeof(System.String));
			data.Columns.Add("DescriptionAlt", typeof(System.String));
			data.Columns.Add("ImapThreadCount", typeof(System.String));
			data.Columns.Add("PopThreadCount", typeof(System.String));
			data.Columns.Add("SmtpThreadCount", typeof(System.String));
			data.Columns.Add("RelayThreadCount", typeof(System.String));
			data.Columns.Add("LdapThreadCount", typeof(System.String));
			data.Columns.Add("SpoolMessageCount", typeof(System.String));
			data.Columns.Add("DeliveryCount", typeof(System.String));

			// This is a second remote fetch of the spool count for the same page load.
			int smsgCount = RemoteWrapper.GetSpoolMessageCount(Global.CurrentUser, true);
			DataRow nr;

			nr = data.NewRow();
			nr["Description"] = this.PageString("SinceStart");
			nr["DescriptionAlt"] = this.PageString("SinceStart");
			nr["ImapThreadCount"] = info.CurrentStats.ImapThreadCount.ToString("N0");
			nr["PopThreadCount"] = info.CurrentStats.PopThreadCount.ToString("N0");
			nr["SmtpThreadCount"] = info.CurrentStats.SmtpThreadCount.ToString("N0");
			nr["RelayThreadCount"] = info.CurrentStats.RelayThreadCount.ToString("N0");
			if (CustomPage.HasEnterpriseFunctionality)
			{
				nr["LdapThreadCount"] = info.CurrentStats.LDAP_ThreadCount.ToString("N0");
			}
			nr["SpoolMessageCount"] = (smsgCount).ToString("N0");
			nr["DeliveryCount"] = (info.messagesDelivered).ToString("N0");
			data.Rows.Add(nr);

			// This is ugly, but we need to fill out the table in a logical way.
			if(info.StatAvgLast5Min == null)
			{
				nr = data.NewRow();
				nr["Description"] = this.PageString("Last5MinAvg");
				nr["DescriptionAlt"] = this.PageString("Last5Min");
				nr["ImapThreadCount"] = info.CurrentStats.ImapThreadCount.ToString("N0");
				nr["PopThreadCount"] = info.CurrentStats.PopThreadCount.ToString("N0");
				nr["SmtpThreadCount"] = info.CurrentStats.SmtpThreadCount.ToString("N0");
				nr["RelayThreadCount"] = info.CurrentStats.RelayThreadCount.ToString("N0");
				if (CustomPage.HasEnterpriseFunctionality)
				{
					nr["LdapThreadCount"] = info.CurrentStats.LDAP_ThreadCount.ToString("N0");
				}
				nr["SpoolMessageCount"] = (smsgCount).ToString("N0");
				nr["DeliveryCount"] = (info.messagesDelivered).ToString("N0");
				data.Rows.Add(nr);

				nr = data.NewRow();
				nr["Description"] = this.PageString("LastHourAvg");
				nr["DescriptionAlt"] = this.PageString("LastHour");
				nr["ImapThreadCount"] = info.CurrentStats.ImapThreadCount.ToString("N0");
				nr["PopThreadCount"] = info.CurrentStats.PopThreadCount.ToString("N0");
				nr["SmtpThreadCount"] = info.CurrentStats.SmtpThreadCount.ToString("N0");
				nr["RelayThreadCount"] = info.CurrentStats.RelayThreadCount.ToString("N0");
				if (CustomPage.HasEnterpriseFunctionality)
				{
					nr["LdapThreadCount"] = info.CurrentStats.LDAP_ThreadCount.ToString("N0");
				}
				nr["SpoolMessageCount"] = (smsgCount).ToString("N0");
				nr["DeliveryCount"] = (info.messagesDelivered).ToString("N0");
				data.Rows.Add(nr);

				nr = data.NewRow();
				nr["Description"] = this.PageString("Last24HoursAvg");
				nr["DescriptionAlt"] = this.PageString("Last24Hours");
				nr["ImapThreadCount"] = info.CurrentStats.ImapThreadCount.ToString("N0");
				nr["PopThreadCount"] = info.CurrentStats.PopThreadCount.ToString("N0");
				nr["SmtpThreadCount"] = info.CurrentStats.SmtpThreadCount.ToString("N0");
				nr["RelayThreadCount"] = info.CurrentStats.RelayThreadCount.ToString("N0");
				if (CustomPage.HasEnterpriseFunctionality)
				{
					nr["LdapThreadCount"] = info.CurrentStats.LDAP_ThreadCount.ToString("N0");
				}
				nr["SpoolMessageCount"] = (smsgCount).ToString("N0");
				nr["DeliveryCount"] = (info.messagesDelivered).ToString("N0");
				data.Rows.Add(nr);
			}
			else if(info.StatAvgLastHour == null)
			{
				this.AddRow(data, this.PageString("Last5MinAvg"), this.PageString("Last5Min"), info.StatAvgLast5Min);

				nr = data.NewRow();
				nr["Description"] = this.PageString("LastHourAvg");
				nr["DescriptionAlt"] = this.PageString("LastHour");
				nr["ImapThreadCount"] = info.CurrentStats.ImapThreadCount.ToString("N0");
				nr["PopThreadCount"] = info.CurrentStats.PopThreadCount.ToString("N0");
				nr["SmtpThreadCount"] = info.CurrentStats.SmtpThreadCount.ToString("N0");
				nr["RelayThreadCount"] = info.CurrentStats.RelayThreadCount.ToString("N0");
				if (CustomPage.HasEnterpriseFunctionality)
				{
					nr["LdapThreadCount"] = info.CurrentStats.LDAP_ThreadCount.ToString("N0");
				}
				nr["SpoolMessageCount"] = (smsgCount).ToString("N0");
				nr["DeliveryCount"] = (info.messagesDelivered).ToString("N0");
				data.Rows.Add(nr);

				nr = data.NewRow();
				nr["Description"] = this.PageString("Last24HoursAvg");
				nr["DescriptionAlt"] = this.PageString("Last24Hours");
				nr["ImapThreadCount"] = info.CurrentStats.ImapThreadCount.ToString("N0");
				nr["PopThreadCount"] = info.CurrentStats.PopThreadCount.ToString("N0");
				nr["SmtpThreadCount"] = info.CurrentStats.SmtpThreadCount.ToString("N0");
				nr["RelayThreadCount"] = info.CurrentStats.RelayThreadCount.ToString("N0");
				if (CustomPage.HasEnterpriseFunctionality)
				{
					nr["LdapThreadCount"] = info.CurrentStats.LDAP_ThreadCount.ToString("N0");
				}
				nr["SpoolMessageCount"] = (smsgCount).ToString("N0");
				nr["DeliveryCount"] = (info.messagesDelivered).ToString("N0");
				data.Rows.Add(nr);
			}
			else if(info.StatAvgLastDay == null)
			{
				this.AddRow(data, this.PageString("Last5MinAvg"), this.PageString("Last5Min"), info.StatAvgLast5Min);
				this.AddRow(data, this.PageString("LastHourAvg"), this.PageString("LastHour"), info.StatAvgLastHour);

				nr = data.NewRow();
				nr["Description"] = this.PageString("Last24HoursAvg");
				nr["DescriptionAlt"] = this.PageString("Last24Hours");
				nr["ImapThreadCount"] = info.CurrentStats.ImapThreadCount.ToString("N0");
				nr["PopThreadCount"] = info.CurrentStats.PopThreadCount.ToString("N0");
				nr["SmtpThreadCount"] = info.CurrentStats.SmtpThreadCount.ToString("N0");
				nr["RelayThreadCount"] = info.CurrentStats.RelayThreadCount.ToString("N0");
				if (CustomPage.HasEnterpriseFunctionality)
				{
					nr["LdapThreadCount"] = info.CurrentStats.LDAP_ThreadCount.ToString("N0");
				}
				nr["SpoolMessageCount"] = (smsgCount).ToString("N0");
				nr["DeliveryCount"] = (info.messagesDelivered).ToString("N0");
				data.Rows.Add(nr);
			}
			else
			{
				this.AddRow(data, this.PageString("Last5MinAvg"), this.PageString("Last5Min"), info.StatAvgLast5Min);
				this.AddRow(data, this.PageString("LastHourAvg"), this.PageString("LastHour"), info.StatAvgLastHour);
				this.AddRow(data, this.PageString("Last24HoursAvg"), this.PageString("Last24Hours"), info.StatAvgLastDay);
			}

			return data;
		}







		/// <summary>
		/// Appends one row with the given labels. A null info puts the localized N/A in every count
		/// column; otherwise each count is "N0"-formatted from info. The LDAP cell is filled only
		/// with enterprise functionality and is otherwise left DBNull.
		/// </summary>
		private void AddRow(DataTable data, string Description, string DescriptionAlt, ServerStatInfo info)
		{
			DataRow nr;

			if (info == null)
			{
				nr = data.NewRow();
				nr["Description"] = Description;
				nr["DescriptionAlt"] = DescriptionAlt;
				nr["ImapThreadCount"] = this.GlobalString("@NA");
				nr["PopThreadCount"] = this.GlobalString("@NA");
				nr["SmtpThreadCount"] = this.GlobalString("@NA");
				nr["RelayThreadCount"] = this.GlobalString("@NA");
				if (CustomPage.HasEnterpriseFunctionality)
				{
					nr["LdapThreadCount"] = this.GlobalString("@NA");
				}
				nr["SpoolMessageCount"] = this.GlobalString("@NA");
				nr["DeliveryCount"] = this.GlobalString("@NA");
				data.Rows.Add(nr);
			}
			else
			{
				nr = data.NewRow();
				nr["Description"] = Description;
				nr["DescriptionAlt"] = DescriptionAlt;
				nr["ImapThreadCount"] = info.ImapThreadCount.ToString("N0");
				nr["PopThreadCount"] = info.PopThreadCount.ToString("N0");
				nr["SmtpThreadCount"] = info.SmtpThreadCount.ToString("N0");
				nr["RelayThreadCount"] = info.RelayThreadCount.ToString("N0");
				if (CustomPage.HasEnterpriseFunctionality)
				{
					nr["LdapThreadCount"] = info.LDAP_ThreadCount.ToString("N0");
				}
				nr["SpoolMessageCount"] = info.SpoolMessageCount.ToString("N0");
				nr["DeliveryCount"] = info.DeliveryCount.ToString("N0");
				data.Rows.Add(nr);
			}
		}
		/// <summary>
		/// Uses the TimeSpan components Days, Hours (0 to 23) and Minutes (0 to 59), and drops
		/// seconds. The resource format receives them as {0}, {1} and {2}. 1.05:30:59 gives 1, 5
		/// and 30. If the start time is later than now, all three components are negative.
		/// </summary>
		private string GetFriendlyTimeSpanString(TimeSpan ts)
		{
			int day = ts.Days;
			int hour = ts.Hours;
			int min = ts.Minutes;

			return string.Format(PageString("UptimeFormat"), day, hour, min);
		}
		/// <summary>
		/// PreRender runs after the postback event handlers, so a selection changed in this request
		/// is already reflected. An empty VS_AutoRefresh is passed through as-is.
		/// </summary>
		private void frmServerStatistics_PreRender(object sender, EventArgs e)
		{
			this.AddHeadItem(VS_AutoRefresh);
		}
		/// <summary>
		/// Parses the selected minutes value; the fixed list only holds numeric values. For
		/// example, 5 produces content="300", a reload every 300 seconds.
		/// </summary>
		private void AutoRefreshBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			int newvalue = int.Parse(AutoRefreshBox.SelectedValue);
			if(newvalue == 0)
			{
				VS_AutoRefresh = "";
			}
			else
			{
				VS_AutoRefresh = string.Format("<meta http-equiv=\"refresh\" content=\"{0}\">", newvalue * 60);
			}

			try
			{
				// No expiry is set, so the cookie lasts only for the browser session. Any failure
				// while adding it is ignored.
				Response.Cookies.Add(new System.Web.HttpCookie("ServerStats_AutoRefresh", newvalue.ToString()));
			}
			catch {}
		}
	}
}
