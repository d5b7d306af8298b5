/*
 * Lists the user's mailbox folders with unread, total and size columns, plus a line showing the
 * space used against the quota. It also offers folder deletion through a yes/no dialog and a
 * search across the checked folders. On the first request, Page_Load takes the sort order from the
 * user's mail settings, defaulting to "Name", binds the grid and opens the delete dialog when a
 * "deletefolder" query value is present. BindFolderList is the single place that rebuilds the
 * grid. Sorting, Refresh and a confirmed delete all call it, and they share the sort order through
 * SortExpression in ViewState. Name sorting is done by hand so that Inbox, Sent Items and Deleted
 * Items stay first.
 */
namespace RenbeRix.Main
{
	using System;
	using System.Collections;
	using System.Data;
	using System.Text;
	using RenbeRix.HelperClasses;
	using EvbeDex.ZallaLio.Remoting;
	using EvbeDex.WebControls;
	using Utility = RenbeRix.HelperClasses.Misc.Utility;
	using CYBERAKT.WebControls.Navigation;
	using global::ZallaLio.RemoteInterface.DataClasses;

	/// <summary>
	/// This page lists the folders within a users mailbox.
	/// </summary>
	public class frmViewAllFolders : CustomPage
	{
		protected System.Web.UI.WebControls.DataGrid dgFolders;
		protected ASPnetMenu WinXpMenu;
		protected System.Web.UI.WebControls.LinkButton btnDeleteSelectedFolders;
		protected System.Web.UI.WebControls.LinkButton btnRename;
		protected System.Web.UI.WebControls.LinkButton btnSearch;
		protected System.Web.UI.WebControls.DropDownList lstSearchType;
		protected System.Web.UI.WebControls.TextBox txtSearchString;
		protected System.Web.UI.WebControls.Label lblMessage;
		protected System.Web.UI.WebControls.Label lblAltMenu;
		protected System.Web.UI.WebControls.LinkButton btnRefresh;
		protected System.Web.UI.WebControls.Label lblSpaceUsed;
		protected System.Web.UI.WebControls.LinkButton btnAddFolder;
		protected RenbeRix.UserControls.YesNoDialog ucYesNoDialog;
		
		
		/// <summary>
		/// Wires up all events;
		/// </summary>
		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			AttachEvents();
			base.OnInit(e);
		}
		
		/// <summary>
		/// Wires up the designer events.
		/// </summary>
		private void InitializeComponent()
		{
			this.btnSearch.Click += new System.EventHandler(this.btnSearch_Click);
			this.btnRefresh.Click += new System.EventHandler(this.btnRefresh_Click);
			this.dgFolders.SortCommand += new System.Web.UI.WebControls.DataGridSortCommandEventHandler(this.dgFolders_SortCommand);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		
		/// <summary>
		/// Attaches all events.
		/// </summary>
		private void AttachEvents()
		{
			// Yes in the dialog deletes every folder listed in it.
			ucYesNoDialog.OnYesClick += new EventHandler(btnYes_Click);
			dgFolders.ItemCreated += new System.Web.UI.WebControls.DataGridItemEventHandler(DataGridHelper.ItemCreatedInner); 
		}

		private void Page_Load(object sender, System.EventArgs e)
		{
			RenbeRix.HelperClasses.MENU_Functions.BuildDynamicMenu(WinXpMenu, this, ref lblAltMenu);
			
			
			
			if(!IsPostBack)
			{
				UserMailSettingsData data = RemoteWrapper.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);
				
				// An empty folderSortBy setting falls back to sorting by name.
				if(data.folderSortBy != string.Empty)
					SortExpression = data.GetFolderSortString();
				else
					SortExpression = "Name";
				
				Title = "View All Folders";
				
				// A binding failure is logged and shown as an error, and the rest of the page
				// still loads.
				try
				{
					BindFolderList();
				}
				catch(Exception err)
				{
					Utility.LogError(err, "Error loading folders");
					ErrorText = "There was an error loading the folders.";
				}
				
				PopulateSearchTypes();

				string deletefolder = Request.QueryString["deletefolder"];
				// A non-empty "deletefolder" value opens the confirmation dialog for that folder.
				if(deletefolder != null && deletefolder.Length > 0)
					ShowDeleteFolder(deletefolder);
			}
		}
		
		/// <summary>
		/// Inserting at index 0 puts each call ahead of earlier ones, so the caller inserts in
		/// reverse to keep its order. A null folder is skipped and adds nothing to the total.
		/// </summary>
		private void InsertFolderAtTop(DataTable tbl, Folder f, ref double totalSizeInBytes)
		{
			if(f == null)
				return;
			
			DataRow r = tbl.NewRow();
			
			r["name"] = f.Name;
			r["encName"] = System.Web.HttpUtility.UrlEncode(f.Name);
			r["unread"] = f.UnRead;
			r["totalmessages"] = f.TotalMessages;
			r["size"] = f.Size;
			r["sizefriendlystring"] = f.SizeFriendlyString;

			tbl.Rows.InsertAt(r, 0);
			
			totalSizeInBytes += f.Size;
		}

		/// <summary>
		/// Appends one folder row and adds its size to the running byte total. A null folder is
		/// skipped.
		/// </summary>
		private void AddFolder(DataTable tbl, Folder f, ref double totalSizeInBytes)
		{
			if(f == null)
				return;
			
			DataRow r = tbl.NewRow();
		
			r["name"] = f.Name;
			r["encName"] = System.Web.HttpUtility.UrlEncode(f.Name);
			r["unread"] = f.UnRead;
			r["totalmessages"] = f.TotalMessages;
			r["size"] = f.Size;
			r["sizefriendlystring"] = f.SizeFriendlyString;
			tbl.Rows.Add(r);

			totalSizeInBytes += f.Size;
		}

		private void BindFolderList()
		{
			Folder[] folders = RemoteWrapper.ListFolders(Global.CurrentUser, Global.CurrentUser.EmailAddress);
			
			DataTable tbl = new DataTable("data");
			tbl.Columns.Add("name");
			tbl.Columns.Add("encName");
			// The count and size columns are typed so that DataView sorts them as numbers. As
			// strings, "10" would sort before "9".
			tbl.Columns.Add(new DataColumn("unread", Type.GetType("System.Int32")));
			tbl.Columns.Add(new DataColumn("totalmessages", Type.GetType("System.Int32")));
			tbl.Columns.Add(new DataColumn("size", Type.GetType("System.Int64")));
			tbl.Columns.Add("sizefriendlystring");
			
			double totalSizeInBytes = 0;

			// Matches both "Name" and "Name desc".
			bool sortByName = SortExpression.ToLower().StartsWith("name");
			
			if(sortByName)
			{
				//Sort by name.  We must do this in a procedural way to keep certain folders at the top
				
				System.Collections.SortedList sl = new System.Collections.SortedList(folders.Length+1);

				//load all into the list to sort them
				foreach(Folder f in folders)
				{
					// Keys are lower-cased, so the sorted order ignores case.
					sl.Add(f.Name.ToLower(), f);
				}

				//remove our top dogs
				System.Collections.ArrayList alTopDogs = new System.Collections.ArrayList(4);
				// Setting a key to null keeps the entry but empties its value. AddFolder then
				// skips it, so the special folders are not listed twice.
				if(sl["inbox"] != null)
				{
					alTopDogs.Add(sl["inbox"]);
					sl["inbox"] = null;
				}
				if(sl["sent items"] != null)
				{
					alTopDogs.Add(sl["sent items"]);
					sl["sent items"] = null;
				}
				if(sl["deleted items"] != null)
				{
					alTopDogs.Add(sl["deleted items"]);
					sl["deleted items"] = null;
				}
				
				//temporarily put all folders in another list to walk them in order
				System.Collections.ArrayList al = new System.Collections.ArrayList(folders.Length + 1);
				foreach(Folder f in sl.Values)
				{
					al.Add(f);
				}
				
				//add the folders to the table in the appropriate order
				if(SortExpression.ToLower().EndsWith(" desc"))
				{
					// A descending name sort walks the sorted list backwards.
					for(int i = al.Count - 1; i >= 0; i--)
						AddFolder(tbl, (Folder)al[i], ref totalSizeInBytes);
				}
				else
				{
					for(int i = 0; i < al.Count; i++)
						AddFolder(tbl, (Folder)al[i], ref totalSizeInBytes);
				}

				//finish by loading the dogs in! 
				for(int i = alTopDogs.Count-1; i >= 0; i--)
				{
					// The special folders are inserted in reverse. The final order is Inbox, Sent
					// Items, Deleted Items whichever direction the rest are sorted.
					InsertFolderAtTop(tbl, (Folder)alTopDogs[i], ref totalSizeInBytes);
				}
			}
			else
			{
				//Sort by a field that C# can sort by itself
				foreach(Folder f in folders)
				{
					AddFolder(tbl, f, ref totalSizeInBytes);
				}
			}
			
			DataView dv = tbl.DefaultView;
			// Other columns are sorted by the DataView, for example "size desc".
			if(!sortByName)
			{
				//if we're not sorting on the name, attempt to sort with the columns supplied
				dv.Sort = SortExpression;
			}

			// databind the datagrid
			dgFolders.DataSource = dv;
			// The footer counts every row, the special folders included.
			dgFolders.Columns[1].FooterText = tbl.Rows.Count + " row(s)";
			dgFolders.DataBind();
			
			// show how much of the allotted space is used
			double maxSizeInMB = RemoteWrapper.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress).maxSize;
			
			// With no quota (0 or less), the usage line is left unchanged. For example, 52,428,800
			// bytes against 100 MB shows "50.00 mb" and 50.00%.
			if(maxSizeInMB > 0)
			{
				double percent = totalSizeInBytes/(maxSizeInMB*1024*1024);
				lblSpaceUsed.Text = String.Format("You are currently using <b>{0:n2} mb</b> out of your allotted <b>{1:n0} mb</b>   ({2:f2}%)", totalSizeInBytes/1024/1024, maxSizeInMB, percent*100);
			}

			// Cells[7] holds the folder name, compared without regard to case.
			foreach(System.Web.UI.WebControls.DataGridItem i in dgFolders.Items)
			{
				// the inbox may not be deleted or edited, so hide its delete and edit buttons
				if(i.Cells[7].Text.ToLower() == "inbox")
				{
					i.Cells[5].Controls[0].Visible = false;
					i.Cells[6].Controls[0].Visible = false;
				}
			}
			// The grid already holds its items after DataBind, so the table and view are released.
			dv.Dispose();
			dv = null;
			tbl.Clear();
			tbl.Dispose();
			tbl = null;
		}

		/// <summary>
		/// Set on the first request and carried in ViewState across postbacks.
		/// </summary>
		private string SortExpression
		{
			get {return ViewState["___SortExpression"].ToString(); }
			set { ViewState["___SortExpression"] = value; }
		}

		/// <summary>
		/// Each folder is deleted separately, so one failure is logged and recorded while the rest
		/// still go ahead. The grid is rebound before any error is reported.
		/// </summary>
		private void btnYes_Click(object sender, System.EventArgs e)
		{
			ArrayList alFailures = new ArrayList(ucYesNoDialog.Items.Count);
			foreach(System.Web.UI.WebControls.ListItem li in ucYesNoDialog.Items)
			{
				// delete the folder.
				try
				{
					RemoteWrapper.DeleteFolder(Global.CurrentUser, Global.CurrentUser.EmailAddress, li.Value);
				}
				catch(Exception ex)
				{
					Utility.LogError(ex, "Failed to delete folder: " + li.Value);
					alFailures.Add(li.Value);
				}
			}

			BindFolderList();
			
			if(alFailures.Count > 0)
			{
				StringBuilder sbErrorText = new StringBuilder();
				sbErrorText.Append("Failed to delete the following folder:<br>");
				int i = 0;
				foreach(string s in alFailures)
				{
					if(i != 0)
						sbErrorText.Append(", <br>");
					// Folder names are HTML-encoded before they go into the error text.
					sbErrorText.Append(System.Web.HttpUtility.HtmlEncode(s));
				}
				ErrorText = sbErrorText.ToString();
				sbErrorText.Length = 0;
			}
			
			// hide the control
			ucYesNoDialog.Visible = false;
			alFailures.Clear();
			alFailures = null;
			
			// rebuild the menu
			WinXpMenu.TopGroup.Items.Clear();
			// The menu group is cleared first, so the rebuild starts from an empty group.
			RenbeRix.HelperClasses.MENU_Functions.BuildDynamicMenu(WinXpMenu, this, ref lblAltMenu);
		}

		private void ShowDeleteFolder(string foldername)
		{
			// The inbox cannot be deleted, whatever its case.
			if(foldername.ToLower() == "inbox")
			{
				// if the inbox is chosen, return without any action.
				ErrorText = "You cannot delete your Inbox.";
				return;
			}

			ucYesNoDialog.Items.Add(new System.Web.UI.WebControls.ListItem("Folder Name", ""));

			// set the properties
			try
			{
				// The list is cleared so the dialog names only this folder, and the folder name is
				// the item's value.
				ucYesNoDialog.Items.Clear();
				ucYesNoDialog.TitleBarText = "Delete Folder";
				ucYesNoDialog.Items.Add(new System.Web.UI.WebControls.ListItem("Folder Name", foldername));
				
				if(ucYesNoDialog.Items.Count == 0)
				{
					return;
				}
				
				// The title becomes plural only when more than one folder is listed.
				if(ucYesNoDialog.Items.Count > 1)
					ucYesNoDialog.TitleBarText += "s";

				ucYesNoDialog.Visible = true;
			}
			catch
			{
				ErrorText = "Failed to gather necessary information about the selected folder.";
			}
		}

		private void dgFolders_SortCommand(object source, System.Web.UI.WebControls.DataGridSortCommandEventArgs e)
		{
			// Clicking the current column again stores a descending sort, and any other click
			// stores that column ascending. For example, "Size" becomes "Size desc", and the next
			// click compares "Size desc" with "Size", finds they differ and stores "Size".
			if(SortExpression.ToLower() == e.SortExpression.ToLower())
			{
				SortExpression = e.SortExpression + " desc"; 
			}
			else
			{
				SortExpression = e.SortExpression;
			}
			
			try
			{
				BindFolderList();
			}
			catch(Exception err)
			{
				Utility.LogError(err, "Error loading folders");
				ErrorText = "There was an error loading the folders.";
			}
		}

		private void btnSearch_Click(object sender, System.EventArgs e)
		{
			// Search strings shorter than two characters are rejected before any folders are read.
			if(txtSearchString.Text.Length < 2)
			{
				ErrorText = "Search strings must be at least 2 characters long.";
				return;
			}

			StringBuilder strb = new StringBuilder();
			foreach(System.Web.UI.WebControls.DataGridItem i in dgFolders.Items)
			{
				System.Web.UI.WebControls.CheckBox chk = (System.Web.UI.WebControls.CheckBox) i.Cells[0].Controls[1];
				if(chk.Checked)
				{
					// The checked folder names are joined with a trailing "|", for example
					// "Inbox|Work|".
					strb.Append(i.Cells[7].Text + "|");
				}
			}
			
			// With nothing checked the builder stays empty, so the search is refused.
			if(strb.Length <= 1)
			{
				ErrorText = "Please select one or more folders before searching.";
			}
			else
			{
				// The folder list and search text are URL-encoded. The search type's list value is
				// passed as it stands.
				Response.Redirect("frmMessages.aspx?pagemode=search&folders=" + System.Web.HttpUtility.UrlEncode(strb.ToString()) + "&SearchType=" + lstSearchType.SelectedItem.Value + "&SearchString=" + System.Web.HttpUtility.UrlEncode(txtSearchString.Text));	
			}
			strb.Length = 0;
		}
		
		private void PopulateSearchTypes()
		{
			lstSearchType.Items.Clear();

			lstSearchType.Items.Add(new System.Web.UI.WebControls.ListItem("Subject", "1"));
			lstSearchType.Items.Add(new System.Web.UI.WebControls.ListItem("From Address", "0"));
			lstSearchType.Items.Add(new System.Web.UI.WebControls.ListItem("Message Body", "7"));
			// Subject is the default search type.
			lstSearchType.SelectedIndex = 0;
		}

		private void btnRefresh_Click(object sender, System.EventArgs e)
		{
			BindFolderList();
		}

		private void btnSelectAll_Click(object sender, System.EventArgs e)
		{
			SetAllSelected(true);
		}

		private void btnDeselectAll_Click(object sender, System.EventArgs e)
		{
			SetAllSelected(false);
		}
		
		/// <summary>
		/// Sets the checkbox in the first cell of every row to the given value.
		/// </summary>
		private void SetAllSelected(bool val)
		{
			foreach(System.Web.UI.WebControls.DataGridItem i in dgFolders.Items)
			{
				System.Web.UI.WebControls.CheckBox chk = (System.Web.UI.WebControls.CheckBox) i.Cells[0].Controls[1];
				chk.Checked = val;
			}
		}
	}
}
