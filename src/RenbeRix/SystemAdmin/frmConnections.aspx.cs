/*
 * Shows, for each mail protocol, who is currently connected, with a count per connected name, in
 * three grids. LoadConnections fetches the SMTP, IMAP and POP connection lists through
 * RemoteWrapper for the current user. GetDataTable turns each list into a two-column table, and
 * BindGrid displays it. Data loads on the first request and again whenever the refresh button
 * posts back; other postbacks keep what the grids already hold.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.Security;
using EvbeDex.ZallaLio;
using EvbeDex.ZallaLio.Remoting;
using RenbeRix.HelperClasses;
using ZallaLio.RemoteInterface.DataClasses;

namespace RenbeRix.SystemAdmin
{
	public class frmConnections : CustomPage
	{
		protected System.Web.UI.WebControls.LinkButton btnRefresh;
		protected System.Web.UI.WebControls.DataGrid dgSmtp;
		protected System.Web.UI.WebControls.DataGrid dgPOP;
		protected System.Web.UI.WebControls.DataGrid dgIMAP;
		protected CYBERAKT.WebControls.Navigation.ASPnetMenu WinXpMenu;
	
		private void Page_Load(object sender, System.EventArgs e)
		{
			if (!IsPostBack)
			{
				this.Title = "Connections";
				this.TipText = "This page allows you to see who is currently connected to the smtp, imap and pop servers.<br><br>This page will refresh every minute.";

				// Only the first request loads here; on a refresh postback the click handler,
				// which runs after Page_Load, does the reload.
				this.LoadConnections();
			}
			
			// Build the Menu for the current user
			MENU_Functions.BuildAdminMenu(WinXpMenu, this);
		
		}

		protected override void OnInit(EventArgs e)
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
			this.btnRefresh.Click += new System.EventHandler(this.btnRefresh_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}

		private void LoadConnections()
		{
			this.LoadConnections(this.dgSmtp, ServerType.Smtp);
			this.LoadConnections(this.dgIMAP, ServerType.Imap);
			this.LoadConnections(this.dgPOP, ServerType.Pop);
		}
		private void LoadConnections(DataGrid grid, ServerType type)
		{
			ServerConnection[] connections = new ServerConnection[] { };
			try
			{
				// If the remote call throws, connections stays the empty array, so the grid shows
				// "0 row(s)" and the page still renders.
				connections = RemoteWrapper.GetConnections(Global.CurrentUser, type);
			}
			catch {}
			BindGrid(grid, GetDataTable(connections));
		}
		
		private DataTable GetDataTable(ServerConnection[] info)
		{
			DataTable dt = new DataTable("data");
			dt.Columns.Add("ip", typeof(string));
			dt.Columns.Add("count", typeof(int));

			DataRow dr;
			foreach(ServerConnection bi in info)
			{
				dr = dt.NewRow();
				dr["ip"] = bi.connectedName;
				dr["count"] = bi.count;
				dt.Rows.Add(dr);
			}
			return dt;
		}
		
		private void BindGrid(DataGrid dgOutput, DataTable data)
		{
			// The count is taken before the placeholder row is added, so an empty list shows "0
			// row(s)" in the footer rather than 1.
			int iRecords = data.Rows.Count;
			// An empty table would bind no items, and the line after DataBind needs Items[0], so
			// one blank row is added.
			if (iRecords == 0)
				data.Rows.Add(data.NewRow());

			// Bind the data to the datagrid
			dgOutput.Columns[0].FooterText = string.Format("{0} row(s)", iRecords);
			dgOutput.DataSource = data;
			dgOutput.DataBind();
			// The placeholder row's first cell is set to a non-breaking space so that it renders
			// as an empty cell.
			if (iRecords == 0)
				((TableRow)dgOutput.Items[0]).Cells[0].Text = "&nbsp;";
		}

		private void btnRefresh_Click(object sender, System.EventArgs e)
		{
			LoadConnections();
		}

	}
}
