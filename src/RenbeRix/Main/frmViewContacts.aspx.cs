/*
 * Lists the cached address book in a sortable grid, searches it by name or email, and deletes a
 * contact after confirmation. A deletecontactguid query value turns the first load into a
 * confirmation step: the contact is fetched for display in ucYesNoDialog, and btnYes_Click deletes
 * it and reloads the page without the query. Otherwise BuildOutputTable turns the ContactData
 * entries into a DataTable, and Bind sorts it by SortString, which is kept in ViewState. Sorting
 * re-runs btnSearch_Click, so the grid shows the current search filter in the new order.
 */
using System;
using System.Collections;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using EvbeDex.ZallaLio.Remoting;
using System.Text.RegularExpressions;

using RenbeRix.UserControls;
using RenbeRix.HelperClasses;
using ZallaLio.RemoteInterface.DataClasses;

namespace RenbeRix.Main
{
	/// <summary>
	/// Summary description for frmViewContacts.
	/// </summary>
	public class frmViewContacts : CustomPage
	{
		#region Controls
		protected CYBERAKT.WebControls.Navigation.ASPnetMenu WinXpMenu;
		protected System.Web.UI.WebControls.DropDownList lstSearchTypes;
		protected RenbeRix.UserControls.YesNoDialog ucYesNoDialog;
		protected System.Web.UI.WebControls.DataGrid dgOutput;	
		protected System.Web.UI.WebControls.LinkButton btnGo;
		protected System.Web.UI.WebControls.TextBox txtSearch;
		protected System.Web.UI.WebControls.Label lblAltMenu;

		#endregion

		private System.Data.DataRow myDataRow;

		override protected void OnInit(EventArgs e)
		{
			InitializeComponent();
			AttachEvents();
			base.OnInit(e);
		}
		
		private void InitializeComponent()
		{    
			this.btnGo.Click += new System.EventHandler(this.btnSearch_Click);
			this.dgOutput.SortCommand += new System.Web.UI.WebControls.DataGridSortCommandEventHandler(this.dgOutput_SortCommand);
			this.Load += new System.EventHandler(this.Page_Load);

		}

		/// <summary>
		/// Attaches events that can't be chosen in the designer
		/// </summary>
		private void AttachEvents()
		{
			this.ucYesNoDialog.OnYesClick += new EventHandler(this.btnYes_Click);
			// Wires the shared DataGridHelper item handler in code, because it cannot be chosen in
			// the designer.
			this.dgOutput.ItemCreated += new System.Web.UI.WebControls.DataGridItemEventHandler(DataGridHelper.ItemCreatedInner);
		}


		private void Page_Load(object sender, System.EventArgs e)
		{		
			//Build the Menu
			MENU_Functions.BuildDynamicMenu(WinXpMenu, this, ref this.lblAltMenu);
            
			if(!IsPostBack)
			{
				// Any non-null value, even an empty one, selects the delete confirmation instead
				// of the list.
				string guid = Request.QueryString["deletecontactguid"];

				if(guid != null)
				{                    
                    ContactData contactData = RemoteWrapper.GetContact( Global.CurrentUser, Global.CurrentUser.EmailAddress, guid );
					ucYesNoDialog.TitleBarText = "Delete Contact";
					TipText = "Deleting this contact is a permanent operation.  Be sure you understand the implications of performing this operation before you do so.";
					ucYesNoDialog.Items.Add( new ListItem( "Contact Name", contactData.FullName ) );
					ucYesNoDialog.Visible = true;
				}
				else
				{
					Title = "View Contacts";
					TipText = "From this page you can search for contacts, edit contacts or delete contacts.  When you mark a contact as a Favorite, it will then display in the Address Book menu.";
					// Loads the shared cache only when it is empty, so searches and sorts later
					// filter this same array.
					if(Global.AddressBook == null) Global.AddressBook = Global.GetUserAddressBook().GetContacts();

					DataTable dt = this.BuildOutputTable( Global.AddressBook );

					this.dgOutput.Visible = true;
					this.Bind(dt);
				}
			}
		}

		private string SortString
		{
			get
			{
				object o = ViewState["___sortstring"];
				if ( o != null )
				{
					return (string) o;
				}
				return "lastname";
			}
			set
			{
				// Setting the current column again toggles descending order: "lastname" becomes
				// "lastname desc", and setting LastName once more compares "lastname desc" with
				// "lastname", finds no match, and stores "lastname".
				if ( SortString.ToLower() == value.ToLower() )
				{
					ViewState["___sortstring"] = value.ToLower() + " desc";											
				}
				else
				{
					ViewState["___sortstring"] = value.ToLower();				
				}
			}
		}

		private void btnYes_Click(object sender, System.EventArgs e)
		{			
			// The guid is taken from the query string again, and the redirect below drops it so
			// the page returns to the list view.
			RemoteWrapper.DeleteContact( Global.CurrentUser, Global.CurrentUser.EmailAddress, Request.QueryString["deletecontactguid"] );	
			
			this.ucYesNoDialog.Visible = false;

			Response.Redirect("frmViewContacts.aspx");
		}

		private DataTable BuildOutputTable(ContactData[] AddressData)
		{
			DataTable dbItems = new DataTable("AddressBook");

			dbItems.Columns.Add("IsFavorite", typeof(bool));
			dbItems.Columns.Add("FirstName");
			dbItems.Columns.Add("LastName");
			dbItems.Columns.Add("Email");
			dbItems.Columns.Add("guid");

			foreach (ContactData ContactInfo in AddressData)
			{
				myDataRow = dbItems.NewRow();

				bool isFavorite = false;
				// A rating above zero maps to a true IsFavorite column value.
				if ( ContactInfo.favoriteRating > 0 )
				{
					isFavorite = true;
				}

				myDataRow["IsFavorite"] = isFavorite;
                myDataRow["FirstName"] = ContactInfo.FirstName;
				myDataRow["LastName"] = ContactInfo.LastName;
                myDataRow["Email"] = ContactInfo.email;
				myDataRow["guid"] = ContactInfo.guid;

				if(ContactInfo.guid.Trim().Length == 0) { ContactInfo.guid = ContactInfo.guid; }
				dbItems.Rows.Add(myDataRow);
			}

			return dbItems;
		}

		private void Bind(DataTable table)
		{
			// The count is taken before any placeholder row is added, so an empty result reports
			// "0 row(s)".
			int rowCount = table.Rows.Count;

			// If no data available, then insert single empty row so we still show the grid
			if( rowCount == 0 )
			{
				// DataTable column names are matched without regard to case, so "email" reaches
				// the Email column.
				DataRow emptyRow = table.NewRow();
				emptyRow["IsFavorite"] = false;
				emptyRow["email"] = "&nbsp;";
				table.Rows.Add( emptyRow );
			}

			this.dgOutput.Columns[0].FooterText = rowCount.ToString() + " row(s)";

			DataView dv = table.DefaultView;
			dv.Sort = this.SortString;

			this.dgOutput.DataSource = dv;
			this.dgOutput.DataBind();

			// Search for bad output, then manually insert name value
			if( rowCount == 0 )
			{
				// After binding, every cell of the placeholder row that lacks "&nbsp;" is
				// overwritten with it, leaving a visibly blank row.
				foreach( TableCell tc in dgOutput.Items[0].Cells )
				{
					if( tc.Text.IndexOf( "&nbsp;" ) == -1 )
						tc.Text = "&nbsp;";
				}
			}
		}	


		private void btnSearch_Click(object sender, System.EventArgs e)
		{
			ArrayList results = new ArrayList();
			// Regex metacharacters are escaped first and "*" is turned into ".*" last, so only the
			// star acts as a wildcard; an empty search yields an empty pattern that matches every
			// contact.
			string s = txtSearch.Text.Replace("\\","\\\\").Replace("$","\\$").Replace("(","\\(").Replace(")","\\)").Replace("+","\\+").Replace(".","\\.").Replace("[","\\[").Replace("]","\\]").Replace("?","\\?").Replace("^","\\^").Replace("{","\\{").Replace("}","\\}").Replace("|","\\|").Replace("*",".*");

			// A star anchors the pattern to the whole value: "jo*" becomes "^jo.*$", which matches
			// "John" but not "Major", while plain "jo" matches anywhere in the value, including in
			// "Major".
			if(txtSearch.Text.IndexOf("*") != -1)
				s = "^" + s + "$";

			Regex reg = new Regex(s, RegexOptions.IgnoreCase);

			// Only the two listed option texts fill the results; any other selection binds an
			// empty table.
			switch(lstSearchTypes.SelectedItem.Text.ToLower())
			{
				case "name":
					foreach(ContactData cur in Global.AddressBook) {
						Match match = reg.Match(cur.FullName);
						if(match.Success) results.Add(cur);
					}
					break;
				case "email address":
					foreach(ContactData cur in Global.AddressBook) {
						Match match = reg.Match(cur.email);
						if(match.Success) results.Add(cur);
					}
					break;
			}

			Bind(BuildOutputTable((ContactData[])results.ToArray(typeof(ContactData))));				
		}

		private void dgOutput_SortCommand(object source, DataGridSortCommandEventArgs e)
		{
			//sets the class property SortString
			this.SortString = e.SortExpression;
			// Re-running the search applies the current search text, and then the new sort, to the
			// grid.
			this.btnSearch_Click(this.btnGo, System.EventArgs.Empty);
		}
	}
}
