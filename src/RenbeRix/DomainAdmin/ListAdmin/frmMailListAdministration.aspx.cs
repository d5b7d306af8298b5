/*
 * Lists the current domain's mailing lists in a sortable grid. Each row's drop-down choice either
 * sends the user to another page or opens a delete confirmation. LoadInfo builds the grid from
 * GetData, which fetches a fresh table from the remote service on every call, and sorting rebinds
 * through the same path. Domain admins see every list in the domain, while other users see only
 * the lists they moderate; CanDeleteList applies the same filter before a confirmed delete goes
 * ahead. The chosen list name travels from the grid into the YesNoDialog's first item and is read
 * back in OnYesClick on the confirming postback.
 */
using System;
using System.Collections;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using RenbeRix.HelperClasses;
using WebSiteConstants = RenbeRix.HelperClasses.Utility.WebSiteConstants;
using EvbeDex.ZallaLio.Remoting;
using EvbeDex.ZallaLio.Utilities;
using EvbeDex.WebControls;
using ZallaLio.RemoteInterface.DataClasses;

namespace RenbeRix.DomainAdmin.ListAdmin
{
	#region frmMailListAdministration
	
	public class frmMailListAdministration : CustomPage
	{
		protected CYBERAKT.WebControls.Navigation.ASPnetMenu WinXpMenu; 
		protected Label lblAltMenu;
		protected DataGrid dgOutput;
		protected LinkButton btnAddList;
		protected Label lblCommandAddress;

		/// <summary>
		/// Confirmation dialog for deletes; its first item carries the list name from
		/// dgOutput_btnGo_Click to OnYesClick.
		/// </summary>
		protected UserControls.YesNoDialog ucYesNoDialog;

		#region Web Form Designer generated code

		protected override void OnInit(EventArgs e) {
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}

		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			btnAddList.Click += new System.EventHandler(btnAddList_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}

		#endregion

		private void AttachEvents()
		{
			// Wired on every load, not just the first, because handlers added in code are not kept
			// across postbacks and the dialog's events must fire on the confirming request.
			ucYesNoDialog.OnYesClick += new EventHandler(OnYesClick);
			ucYesNoDialog.OnNoClick += new EventHandler(OnNoClick);

            // Event handler for the custom item created in the dgOutput DataGrid
            dgOutput.ItemCreated += new DataGridItemEventHandler(DataGridHelper.ItemCreatedInner);
		}
        

        private void Page_Load(object sender, System.EventArgs e)
		{
			AttachEvents();
			RenbeRix.HelperClasses.MENU_Functions.BuildDynamicMenu(WinXpMenu, this, ref lblAltMenu);

			// Non-admins can still use this page for lists they moderate, but they get no button
			// to create new lists.
			if (!Global.CurrentUser.securityFlags.IsDomainAdmin)
			{
				btnAddList.Visible = false;
			}
			
			// On postbacks the grid is not rebound here; its rows are rebuilt from view state,
			// which lets dgOutput_btnGo_Click read dgOutput.Items without fetching again.
			if (!this.IsPostBack)
			{
				Title = "Mail List Administration";
				TipText = "From this page, you can add / delete / manage your Mailing Lists.  Mailing Lists allow communication among users through email.  Users can self subscribe if allowed or can be added manually by the administrator.";

				LoadInfo();
				ShowCommandAddress();
			}
		}
        
		private void ShowCommandAddress()
		{
			try
			{
				lblCommandAddress.Text = String.Format(
					"The list command address for this domain is <b>{0}@{1}</b>.", 
					RemoteWrapper.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.domain).listCommandAddress,
					Global.CurrentUser.domain);
			}
			catch (Exception err)
			{
				ErrorText = "Failed to load command address";
				Utility.LogError(err, "Failed to load command address in mail list admin for domain '" + Global.CurrentUser.domain + "'");
			}
		}

		/// <summary>
		/// Admins always pass. For anyone else, the local part (before '@', trimmed and
		/// lower-cased) must match a list in GetData's filtered result, which means a list they
		/// moderate. Each call fetches that set from the server again.
		/// </summary>
		private bool CanDeleteList(string listname)
		{
			if (Global.CurrentUser.securityFlags.IsDomainAdmin) return true;
			string name = listname.Split('@')[0].Trim().ToLower();
			foreach (DataRow row in GetData().Rows)
			{
				if (row["name"].ToString().Split('@')[0].Trim().ToLower() == name) return true;
			}
			return false;
		}

		private void DeleteList(string listname)
		{
			//make sure the name has a domain portion
			listname = listname.Split('@')[0] + "@" + Global.CurrentUser.domain;
			RemoteWrapper.DeleteMailList(Global.CurrentUser, listname);
		}

		private void LoadInfo()
		{
			DataTable data = GetData();
			int numRows = data.Rows.Count;
		
			//if no rows exist, add a blank one
			if (numRows == 0)
			{
				// numRows was counted before this placeholder was added, so an empty domain shows
				// "0 row(s)". The "&nbsp;" in column 0 still gives the grid one visible row.
				DataRow blankRow = data.NewRow();
				blankRow[0] = "&nbsp;";
				data.Rows.Add(blankRow);
			}
		
			DataView dv = data.DefaultView;
			// Binding a DataTable binds its DefaultView, so the sort set here is what the grid
			// shows.
			dv.Sort = SortString;
			dgOutput.Columns[0].FooterText = String.Format("{0} row(s)", numRows);
			dgOutput.DataSource = data;
			dgOutput.DataBind();
		
			//if no list exists, hide the columns
			if (numRows == 0)
			{
				// Starts at 1, so only the first column, which holds the placeholder, stays
				// visible.
				for (int col = 1; col < dgOutput.Columns.Count; col++)
				{
					dgOutput.Columns[col].Visible = false;
				}
			}
		}

		private DataTable GetData()
		{
			MailListListingItem[] mailLists = RemoteWrapper.GetMailListNames(Global.CurrentUser, Global.CurrentUser.domain);

			//filter by the users list if they are not a domain admin
			if (!Global.CurrentUser.securityFlags.IsDomainAdmin)
			{
				string username = Global.CurrentUser.userName.Trim().ToLower();
				ArrayList filteredResult = new ArrayList();

				foreach (MailListListingItem li in mailLists)
				{
					// A list is kept only when its moderator, after Parser.StripUserName and
					// lower-casing, equals the trimmed, lower-cased user name.
					if (Parser.StripUserName(li.moderator).ToLower() == username)
					{
						filteredResult.Add(li);
					}
				}
				mailLists = (MailListListingItem[])filteredResult.ToArray(typeof(MailListListingItem));
			}

			//build a data table for the datagrid
			DataTable list = new DataTable("data");
			list.Columns.Add("name", typeof(string));
			list.Columns.Add("moderator", typeof(string));
			list.Columns.Add("description", typeof(string));
            list.Columns.Add("nameEncoded", typeof(string));

			foreach (MailListListingItem li in mailLists)
			{
				DataRow mailList	= list.NewRow();
				mailList["name"]	= li.name;
				// Only the part of the moderator address before '@' is shown.
				mailList["moderator"] = li.moderator.Split('@')[0];
				mailList["description"] = li.description;
                // The name is URL-encoded, its apostrophes are replaced with &apos;, and the
                // result is HTML-encoded, so it can be placed in markup.
                mailList["nameEncoded"] = HttpUtility.HtmlEncode(HttpUtility.UrlEncode(li.name).Replace("'", "&apos;")); // additional replace of apostrophe to work around ie7 bug
				list.Rows.Add(mailList);
			}

			return list;
		}

		/// <summary>
		/// Defaults to "name". The setter toggles direction: when the current value is "name",
		/// setting "name" gives "name desc". Setting "name" again compares against "name desc",
		/// finds no match, and stores "name". Setting "moderator" stores "moderator".
		/// </summary>
		private string SortString
		{
			get
			{
				if (ViewState["__SortString"] == null) ViewState["__SortString"] = "name";
				return ViewState["__SortString"].ToString();
			}
			set
			{
				string compare = (string)ViewState["__SortString"];
				//if 2nd time in toggle it
				if (compare != null && value.ToLower() == compare.ToLower())
				{
					ViewState["__SortString"] = value + " desc";
				}
				else
				{
					ViewState["__SortString"] = value;
				}
			}
		}

        private void dgOutput_SortCommand(object source, DataGridSortCommandEventArgs e) {
            // The new expression is stored first, and then LoadInfo rebinds from a fresh fetch
            // using it.
            SortString = e.SortExpression;
            LoadInfo();
        }
        
		protected void dgOutput_btnGo_Click(object sender, CommandEventArgs e)
		{
			// The argument is lower-cased and then URL-decoded, and the decoded form is matched
			// case-insensitively against each row's first cell. The still-encoded form is the one
			// inserted into a redirect pattern.
			string strDecoded = e.CommandArgument.ToString().ToLower();
			string strDecoded2 = HttpUtility.UrlDecode(strDecoded);

			foreach (DataGridItem dgi in dgOutput.Items)
			{
				if (dgi.Cells[0].Text.ToLower() == strDecoded2)
				{
					// The drop-down in the fourth cell holds either "deletelist" or a format
					// string whose {0} takes the encoded list name. An empty choice sets an error
					// and stops the scan.
					string val = ((DropDownList)dgi.Cells[3].Controls[1]).SelectedValue;
					if (val.Length == 0)
					{
						ErrorText = "Please choose an option from the drop-down list before continuing.";
						break;
					}
					if (val.ToLower() == "deletelist")
					{
						// Nothing is deleted here; the dialog is only shown with the name stored,
						// and the delete runs in OnYesClick on the next postback.
						ucYesNoDialog.Visible = true;
						ucYesNoDialog.TitleBarText = "Delete List";
						ucYesNoDialog.Items.Add(new ListItem("List name", strDecoded2));
						TipText = "Deleting a list is a permanent operation.  Be sure you understand the implications of performing this operation before you do so.  If you choose to delete the list, all files associated with the list will be deleted.";
					}
					else
					{
						Response.Redirect(String.Format(val, strDecoded));
					}
				}
			}
		}

		protected void OnYesClick(object sender, EventArgs e)
		{
			string listname = ucYesNoDialog.Items[0].Value;
			// Permission is checked again at the moment of deletion, rather than relying on the
			// earlier row choice. A blank name is refused in the same way.
			if (listname == null || listname.Trim().Length == 0 || !CanDeleteList(listname))
			{
				ErrorText = "You do not have permission to delete this list.";
				return;
			}
			DeleteList(listname);
			// Redirecting reloads the page, so the grid is rebuilt without the removed list.
			Response.Redirect(WebSiteConstants.MailListPageName);
		}
		
		protected void OnNoClick(object sender, EventArgs e)
		{
			Response.Redirect(WebSiteConstants.MailListPageName);
		}

		private void btnAddList_Click(object sender, System.EventArgs e)
		{
			Response.Redirect("frmAddEditList.aspx");
		}
	}
	#endregion
}
