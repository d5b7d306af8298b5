/*
 * Admin page that shows mail-server statistics, reloaded on every request, postbacks included.
 * LoadInfo fetches one statistics group through RemoteWrapper and shows the last service start and
 * the uptime in words. It then binds a grid built by GenerateData, which has one row for each time
 * window: current values and several averages. AddRow skips windows that come back null. Any
 * failure shows an error and is logged rather than breaking the page.
 */
using System;
using System.Web;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using EvbeDex.ZallaLio;
using EvbeDex.ZallaLio.Remoting;
using ZallaLio.RemoteInterface.DataClasses;
using RenbeRix.HelperClasses;

namespace RenbeRix.SystemAdmin
{
	public class frmServerStatistics : CustomPage
	{
		protected CYBERAKT.WebControls.Navigation.ASPnetMenu WinXpMenu;
		protected System.Web.UI.WebControls.LinkButton btnGenericButton;

		protected System.Web.UI.WebControls.Label lblStartTime;
		protected System.Web.UI.WebControls.DataGrid dgMessages;
		protected System.Web.UI.WebControls.Label lblUpTime;

		private void Page_Load(object sender, System.EventArgs e)
		{
			HelperClasses.MENU_Functions.BuildAdminMenu(WinXpMenu, this);
			this.Title = "Server Statistics";
			this.TipText = "The Server Statistics page allows you to view active statistics of your mail server.  This information can help in monitoring mail abuse or usage trends since the service was started.<br><br>This page will refresh every minute.";
			LoadInfo();
		}

		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			AttachEvents();
			base.OnInit(e);
		}
		
		private void AttachEvents()
		{
			// Attached in OnInit, so the handler is in place before LoadInfo binds the grid during
			// Load.
			this.dgMessages.ItemCreated += new DataGridItemEventHandler(DataGridHelper.ItemCreatedOuter);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.Load += new System.EventHandler(this.Page_Load);
		}

		private void LoadInfo()
		{
			try
			{
				ServerStatInfoGroup info = RemoteWrapper.GetStats(Global.CurrentUser);

				lblStartTime.Text = info.LastServiceStart.ToString();
				// Uptime is the local current time minus the start time, turned into words by
				// GetFriendlyTimeSpanString.
				lblUpTime.Text = GetFriendlyTimeSpanString(DateTime.Now - info.LastServiceStart);

				// Automatic columns are off, so only the columns declared on the grid itself are
				// shown.
				dgMessages.AutoGenerateColumns = false;
				dgMessages.DataSource = GenerateData(info);
				dgMessages.DataBind();
			}
			catch(Exception ex)
			{
				this.ErrorText = "Failed to load statistics";
				Utility.LogError(ex, "failed to load stats");
			}
		}

		private DataTable GenerateData(ServerStatInfoGroup info)
		{
			// These column names must match the keys AddRow writes into each row.
			DataTable data = new DataTable("data");
			data.Columns.Add("Description", typeof(string));
			data.Columns.Add("ImapThreadCount", typeof(int));
			data.Columns.Add("PopThreadCount", typeof(int));
			data.Columns.Add("SmtpThreadCount", typeof(int));
			data.Columns.Add("RelayThreadCount", typeof(int));
			data.Columns.Add("SpoolMessageCount", typeof(int));
		
			// Rows appear in this order, from current values to the average since start; a null
			// window leaves its row out.
			AddRow(data, "Current Stats", info.CurrentStats);
			AddRow(data, "Last 5 Minutes (average)", info.StatAvgLast5Min);
			AddRow(data, "Last Hour (average)", info.StatAvgLastHour);
			AddRow(data, "Last 24 Hours (average)", info.StatAvgLastDay);
			AddRow(data, "Since Service Start (average)", info.StatAvgSinceUp);

			return data;
		}

		private void AddRow(DataTable data, string Description, ServerStatInfo info)
		{
			// A missing window is skipped rather than shown as an empty row.
			if(info == null)
				return;

			DataRow row = data.NewRow();
			row["Description"] =  Description;
			row["ImapThreadCount"] = info.ImapThreadCount;
			row["PopThreadCount"] = info.PopThreadCount;
			row["SmtpThreadCount"] = info.SmtpThreadCount;
			row["RelayThreadCount"] = info.RelayThreadCount;
			row["SpoolMessageCount"] = info.SpoolMessageCount;
			data.Rows.Add(row);
		}

		private string GetFriendlyTimeSpanString(TimeSpan ts)
		{
			int day = ts.Days;
			// Each unit is pluralised except when it is exactly 1; for example, 1 day, 2 hours and
			// 1 minute gives "1 day, 2 hours, and 1 minute".
			string daySuffix = day == 1 ? "" : "s";

			int hour = ts.Hours;
			string hourSuffix = hour == 1 ? "" : "s";
			
			int min = ts.Minutes;
			string minSuffix = min == 1 ? "" : "s";

			// Seconds are dropped and Days holds every whole day; for example, 30 days and 5 hours
			// reads "30 days, 5 hours, and 0 minutes".
			return string.Format("{0} day{1}, {2} hour{3}, and {4} minute{5}", day, daySuffix, hour, hourSuffix, min, minSuffix);
		}
	}
}
