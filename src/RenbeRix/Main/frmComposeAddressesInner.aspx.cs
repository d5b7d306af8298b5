/*
 * Shows the signed-in user's address-book contacts in a sortable grid with a checkbox on each row.
 * When submitted, it writes a script that adds the checked email addresses to a field of the
 * opener window's form and then closes the window. Page_Load binds the grid only on the first
 * request. GetAndBindData copies the contacts into a table through GetInfo and orders them by
 * SortString, which is kept in ViewState so sort clicks can switch the direction. The target field
 * name comes from the "cname" query value.
 */
namespace RenbeRix.Main
{
	using System;
	using System.Data;
	using System.Text;
	using System.Text.RegularExpressions;

	/// <summary>
	/// Summary description for frmComposeAddressesInner.
	/// </summary>
	public class frmComposeAddressesInner : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.DataGrid dgContacts;

		protected System.Web.UI.WebControls.LinkButton btnSubmit;

		protected System.Web.UI.WebControls.Label lblStuff;

		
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
		/// Wires up all events;
		/// </summary>
		private void AttachEvents()
		{
			// Every grid item is passed to the shared DataGridHelper.ItemCreatedInner handler as
			// it is created.
			dgContacts.ItemCreated += new System.Web.UI.WebControls.DataGridItemEventHandler(DataGridHelper.ItemCreatedInner); 
		}
		
		/// <summary>
		/// Wires up the designer events.
		/// </summary>
		private void InitializeComponent()
		{
			this.dgContacts.SortCommand += new System.Web.UI.WebControls.DataGridSortCommandEventHandler(this.dgContacts_SortCommand);
			this.btnSubmit.Click += new System.EventHandler(this.btnSubmit_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		
		private void Page_Load(object sender, System.EventArgs e)
		{
			if(!IsPostBack)
			{
				GetAndBindData();
			}
			else
			{
				// A postback whose request carries "doit" equal to "true" runs the submit path
				// even when the button was not clicked.
				if(Request["doit"] == "true")
					btnSubmit_Click(this, System.EventArgs.Empty);
			}
		}
		
		private void GetAndBindData()
		{
			// get the contacts of the address book
			DataTable tbl = GetInfo();
			
			int count = tbl.Rows.Count;
			
			// With an empty address book, a blank row is added so the grid still renders. The
			// count stays 0, so the footer reads "0 row(s)".
			if(count == 0)
			{
				tbl.Rows.Add(tbl.NewRow());
			}
			
			DataView dv = tbl.DefaultView;
			
			dv.Sort = SortString;
			
			// databind the datagrid
			dgContacts.DataSource = dv;
			dgContacts.Columns[1].FooterText = String.Format("{0} row(s)", count);
			dgContacts.DataBind();
			
			// This is the placeholder row. Hiding the checkbox column makes it unselectable, and
			// the blank text keeps it from showing an empty value.
			if(count == 0)
			{
				dgContacts.Columns[0].Visible =false;
				dgContacts.Items[0].Cells[1].Text = "&nbsp;";
			}
		}
		
		/// <summary>
		/// gets the contacts of the address book that are bound to the datagrid
		/// </summary>
		/// <returns>a table with the first name, last name and email of each contact</returns>
		private DataTable GetInfo()
		{
			ZallaLio.RemoteInterface.DataClasses.ContactData[] contacts = Global.GetUserAddressBook().GetContacts();
			
			/* create a new table to place the data in */
			DataTable tbl = new DataTable("data");
			tbl.Columns.Add("firstname");
			tbl.Columns.Add("lastname");
			tbl.Columns.Add("email");
			
			// One row per contact. The columns are untyped, so the values are sorted as strings.
			foreach(ZallaLio.RemoteInterface.DataClasses.ContactData data in contacts)
			{
				DataRow r = tbl.NewRow();
				r["firstname"] = data.FirstName;
				r["lastname"] = data.LastName;
				r["email"] = data.email;
				tbl.Rows.Add(r);
			}
			
			return tbl;
		}
		
		private void dgContacts_SortCommand(object source, System.Web.UI.WebControls.DataGridSortCommandEventArgs e)
		{
			// The setter compares this expression with the current one to decide whether to
			// reverse the order.
			SortString = e.SortExpression;
			
			GetAndBindData();
		}
		
		private void btnSubmit_Click(object sender, System.EventArgs e)
		{
			// Appending "" turns a missing value into an empty string. Every character other than
			// letters, digits and underscore is removed, so "to;x" becomes "tox".
			string cname = Regex.Replace(Request.QueryString["cname"] + "", "[^A-Za-z0-9_]", "");
			// The {0} and {1} markers are replaced with string.Replace, not String.Format, because
			// the script's own braces would break format parsing. If the field is empty it becomes
			// "a; b; ", otherwise "; a; b; " is appended.
			string val = "<script language=javascript>\r\nif(top.opener.document.Form1.{0}.value == '') {\r\n" + 
					   "top.opener.document.Form1.{0}.value = '{1}; '; \r\n} else {\r\n" + 
					   "top.opener.document.Form1.{0}.value += '; {1}; '; \r\n} window.parent.close();\r\n</script>";
					   
			StringBuilder sb = new StringBuilder();
			
			bool foundOne = false;
			
			foreach(System.Web.UI.WebControls.DataGridItem i in dgContacts.Items)
			{
				// The checkbox is the second control in the first cell. Cells[3] holds the email,
				// which is HTML-decoded and then passed through SanitizeForScript.
				System.Web.UI.WebControls.CheckBox chk = (System.Web.UI.WebControls.CheckBox) i.Cells[0].Controls[1];
				if(chk.Checked)
				{
					foundOne = true;
					if(sb.Length > 0)
					{
						sb.Append("; ");
					}
					sb.AppendFormat("{0}", EvbeDex.Common.XSS.XSSHelper.SanitizeForScript(Server.HtmlDecode(i.Cells[3].Text)));
				}
			}
			
			if(foundOne)
			{
				Response.Write(val.Replace("{0}", cname).Replace("{1}", sb.ToString()));
			}
			else
			{
				// When nothing is checked, the window is only closed.
				Response.Write("<script language=javascript>\r\nwindow.parent.close();\r\n</script>");
			}
		}

		private string SortString
		{
			get
			{
				object o = ViewState["___sortstring"];
				if(o != null)
					return (string)o;
				
				// The default sort is by last name, ascending.
				return "lastname";
			}
			set
			{
				// Repeating the current column switches to descending, and anything else is stored
				// ascending. For example, "lastname" becomes "lastname desc", and a second click
				// compares "lastname desc" with "lastname", finds they differ and stores
				// "lastname" again.
				if(SortString.ToLower() == value.ToLower())
				{
					ViewState["___sortstring"] = value.ToLower() + " desc"; 
				}
				else
				{
					ViewState["___sortstring"] = value.ToLower();
				}
			}
		}
	}
}
