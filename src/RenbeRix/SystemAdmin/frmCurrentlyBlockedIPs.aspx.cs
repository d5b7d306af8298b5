/*
 * Lists blocked IP addresses for SMTP, POP and IMAP, plus blocked sender addresses, and lets an
 * administrator unblock an entry through a query-string request back to this page. On the first
 * request Page_Load applies any removeSender or remove parameter before loading the four grids, so
 * a removed entry is already gone from the list. Each of the three IP grids is sortable. It keeps
 * its own sort expression in ViewState, and dgOutput_OnSort stores the new expression and reloads
 * the IP grids. Sorting the same column twice switches it to descending. The refresh button
 * reloads every grid.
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
using RenbeRix;
using RenbeRix.HelperClasses;
using ZallaLio.RemoteInterface.DataClasses;

namespace RenbeRix.SystemAdmin
{
	public class frmCurrentlyBlockedIPs : CustomPage
	{

		#region Controls
		
		protected CYBERAKT.WebControls.Navigation.ASPnetMenu WinXpMenu;
		protected System.Web.UI.WebControls.DataGrid dgSMTP;
		protected System.Web.UI.WebControls.DataGrid dgPOP;
		protected System.Web.UI.WebControls.DataGrid dgIMAP;
		protected System.Web.UI.WebControls.DataGrid dgSmtpSender;
		protected System.Web.UI.WebControls.LinkButton btnRefresh;

		#endregion
		
		#region ASPX Controls Setup
		


		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();

			// Runs after InitializeComponent and before base.OnInit, so these handlers are in
			// place before the grids create any items.
			AttachEvents();
			
			base.OnInit(e);
		}
		

		private void AttachEvents()
		{
			// Only the three IP grids get DataGridHelper.ItemCreatedInner; the blocked sender grid
			// dgSmtpSender does not.
			this.dgIMAP.ItemCreated += new DataGridItemEventHandler(DataGridHelper.ItemCreatedInner);
			this.dgPOP.ItemCreated += new DataGridItemEventHandler(DataGridHelper.ItemCreatedInner);
			this.dgSMTP.ItemCreated += new DataGridItemEventHandler(DataGridHelper.ItemCreatedInner);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.btnRefresh.Click += new System.EventHandler(this.btnRefresh_Click);
			this.dgSMTP.SortCommand += new DataGridSortCommandEventHandler(this.dgOutput_OnSort);
			this.dgPOP.SortCommand += new DataGridSortCommandEventHandler(this.dgOutput_OnSort);
			this.dgIMAP.SortCommand += new DataGridSortCommandEventHandler(this.dgOutput_OnSort);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		private void Page_Load(object sender, System.EventArgs e)
		{
			if (!IsPostBack)
			{
				//if they are removing something, try to remove it
				string s = Request.QueryString["removeSender"];
				// An absent or empty parameter skips the unblock. The value is passed to the
				// server exactly as it arrived.
				if (s != null && s.Length > 0)
				{
					try
					{
						RemoteWrapper.UnblockSender(Global.CurrentUser, s);
					}
					catch(Exception ex)
					{
						// The address is HTML-encoded for the page message, while the log gets it
						// unencoded.
						this.ErrorText = string.Format("Failed to unblock the from address '{0}'", HttpUtility.HtmlEncode(s));
						Utility.LogError(ex, string.Format("Failed to unblock from address: '{0}'", s));
					}
				}
				
				s = Request.QueryString["remove"];
				if (s != null && s.Length > 0)
				{
					try
					{
						// GetServerType runs inside this try, so an unrecognised servertype value
						// is reported through the same failed-unblock message and log entry.
						RemoteWrapper.UnblockIP(Global.CurrentUser, s, GetServerType(Request.QueryString["servertype"]));
					}
					catch(Exception ex)
					{
						this.ErrorText = string.Format("Failed to unblock the ip '{0}'", HttpUtility.HtmlEncode(s));
						Utility.LogError(ex, string.Format("Failed to unblock ip: '{0}'", s));
					}
				}

				this.Title = "Current Blocks";
				this.TipText = "Current blocks displays a list of the IP addresses and from addresses that have been dynamically blocked due to attack or thresholds provided by the system administrator.  You can click the [remove] link to remove the IP/Sender from being blocked.";


				//load the server grids
				this.LoadIPs();
				
				//load the sender grids
				this.LoadBlockedSenders();
			}
			// Build the Menu for the current user
			MENU_Functions.BuildAdminMenu(WinXpMenu, this); 

		}

		private ServerType GetServerType(string s)
		{
			// Matching is by substring after lower-casing, checked in the order smtp, pop, imap.
			// For example, "SMTP" and "smtpserver" both give ServerType.Smtp, while "web" throws.
			s = s.ToLower();
			ServerType type;
			if (s.IndexOf("smtp") > -1)
				type = ServerType.Smtp;
			else if (s.IndexOf("pop") > -1)
				type = ServerType.Pop;
			else if (s.IndexOf("imap") > -1)
				type = ServerType.Imap;
			else	
				throw new Exception("Invalid ServerType: " + s);
			return type;
		}
		
		private void LoadIPs()
		{
			LoadIPs(this.dgSMTP, ServerType.Smtp);
			LoadIPs(this.dgPOP, ServerType.Pop);
			LoadIPs(this.dgIMAP, ServerType.Imap);
		}
		
		private void LoadBlockedSenders()
		{
			SenderBlockInfo[] blockedSenders = RemoteWrapper.GetCurrentlyBlockedSenders(Global.CurrentUser);
			BindBlockedSenderGrid(this.dgSmtpSender, GetBlockedSenderDataTable(blockedSenders));
		}
		
		private void LoadIPs(DataGrid grid, ServerType serverType)
		{
			// There is no try here, so a failing remote call propagates out of the page handler.
			IpBlockInfo[] ips = RemoteWrapper.GetCurrentlyBlockedIPs(Global.CurrentUser, serverType);
			
			string s = string.Empty;
			
			// The grid reference picks the matching ViewState sort string. Any other grid leaves
			// the sort empty, and the DataView then keeps the order in which the rows were added.
			if (grid == this.dgIMAP)
				s = this.ImapSortString;
			else if (grid == this.dgPOP)
				s = this.PopSortString;
			else if (grid == this.dgSMTP)
				s = this.SmtpSortString;
			
			this.BindGrid(grid, GetDataTable(ips), s);
		}
		
		private void btnRefresh_Click(object sender, System.EventArgs e)
		{
			// Both lists are reloaded here because Page_Load loads nothing on a postback.
			this.LoadIPs();
			this.LoadBlockedSenders();
		}
		

		private DataTable GetDataTable(IpBlockInfo[] info)
		{
			DataTable dt = new DataTable("data");
			dt.Columns.Add("ip", typeof(string));
			dt.Columns.Add("count", typeof(int));

			DataRow dr;
			foreach(IpBlockInfo bi in info)
			{
				dr = dt.NewRow();
				dr["ip"] = bi.IP;
				dr["count"] = bi.Count;
				dt.Rows.Add(dr);
			}
			return dt;
		}
		
		private DataTable GetBlockedSenderDataTable(SenderBlockInfo[] blockedSenders)
		{
			DataTable dt = new DataTable("blockedSenderData");
			dt.Columns.Add("sender", typeof(string));

			DataRow dr;
			foreach(SenderBlockInfo senderInfo in blockedSenders)
			{
				dr = dt.NewRow();
				dr["Sender"] = senderInfo.sender;
				dt.Rows.Add(dr);
			}

			return dt;
		}
		
		private void BindGrid(DataGrid dgOutput, DataTable data, string sortString)
		{
			// Same placeholder approach as elsewhere: the real count is kept for the footer before
			// a blank row is added so that Items[0] exists.
			int iRecords = data.Rows.Count;
			if (iRecords == 0)
				data.Rows.Add(data.NewRow());

			DataView dv = data.DefaultView;
			// The sort names the ip or count column. For example, the default "count desc" lists
			// the largest count first.
			dv.Sort = sortString;

			// Bind the data to the datagrid
			dgOutput.Columns[0].FooterText = string.Format("{0} row(s)", iRecords);
			dgOutput.DataSource = dv;
			dgOutput.DataBind();
			// With only the placeholder row, columns 1 and 2 are hidden so the empty row shows
			// nothing but a blank cell. They are set visible again whenever there is data, so a
			// grid hidden by an earlier empty load shows them once more.
			if (iRecords == 0)
			{
				((TableRow)dgOutput.Items[0]).Cells[0].Text = "&nbsp;";
				dgOutput.Columns[1].Visible = false;
				dgOutput.Columns[2].Visible = false;
			}
			else
			{
				dgOutput.Columns[1].Visible = true;
				dgOutput.Columns[2].Visible = true;
			}
		}

		private void BindBlockedSenderGrid(DataGrid dgOutput, DataTable data)
		{
			// Works like BindGrid, but with no sorting, and only column 1 is toggled.
			int iRecords = data.Rows.Count;
			if (iRecords == 0)
				data.Rows.Add(data.NewRow());

			DataView dv = data.DefaultView;

			// Bind the data to the datagrid
			dgOutput.Columns[0].FooterText = string.Format("{0} row(s)", iRecords);
			dgOutput.DataSource = dv;
			dgOutput.DataBind();
			if (iRecords == 0)
			{
				((TableRow)dgOutput.Items[0]).Cells[0].Text = "&nbsp;";
				dgOutput.Columns[1].Visible = false; //hide the remove links
			}
			else
			{
				dgOutput.Columns[1].Visible = true;
			}
		}		
		/// <summary>
		/// Falls back to "count desc" until a sort has been stored for this grid.
		/// </summary>
		private string PopSortString
		{
			get
			{
				object o = ViewState["__popsortstring"];
				if (o != null)
					return (string)o;
				else
					return "count desc";
			}
			set
			{
				// The new expression is compared with the current one, ignoring case, and " desc"
				// is appended on a match. Example: with "ip" stored, clicking ip stores "ip desc".
				// Clicking ip again compares "ip desc" with "ip", finds no match, and stores "ip".
				// Starting from the default "count desc", clicking count stores "count".
				if (string.Compare(PopSortString, value, true) == 0)
					value += " desc";
				ViewState["__popsortstring"] = value;
			}
		}
		
		/// <summary>
		/// Same toggle as PopSortString, kept under its own ViewState key.
		/// </summary>
		private string SmtpSortString
		{
			get
			{
				object o = ViewState["__smtpsortstring"];
				if (o != null)
					return (string)o;
				else
					return "count desc";
			}
			set
			{
				if (string.Compare(SmtpSortString, value, true) == 0)
					value += " desc";
				ViewState["__smtpsortstring"] = value;
			}
		}
		
		/// <summary>
		/// Same toggle as PopSortString, kept under its own ViewState key.
		/// </summary>
		private string ImapSortString
		{
			get
			{
				object o = ViewState["__imapsortstring"];
				if (o != null)
					return (string)o;
				else
					return "count desc";
			}
			set
			{
				if (string.Compare(ImapSortString, value, true) == 0)
					value += " desc";
				ViewState["__imapsortstring"] = value;
			}
		}
		private void dgOutput_OnSort(object sender, DataGridSortCommandEventArgs e)
		{
			if (sender == this.dgIMAP)
				this.ImapSortString  = e.SortExpression;
			else if (sender == this.dgPOP)
				this.PopSortString  = e.SortExpression;
			else if (sender == this.dgSMTP)
				this.SmtpSortString  = e.SortExpression;
			// All three IP grids are rebound, not just the one sorted, because nothing else binds
			// them on this postback.
			LoadIPs();
		}
		
	}
}
