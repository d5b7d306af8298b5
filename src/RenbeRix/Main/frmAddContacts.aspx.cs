/*
 * Lets the user choose which email addresses from a list held in session become new contacts. The
 * static Emails property is filled elsewhere; Page_Load filters it through GenerateTable against
 * the user's own address and the cached Global.AddressBook, then binds the remaining addresses to
 * dgMain. btnSave_Click reads the checkbox and name boxes of each grid row by the cell positions
 * in Columns and sends the checked rows to RemoteWrapper.AddContacts. Save and Cancel both
 * redirect to Global.LastMessageURL, while BackCount and Referrer persist in ViewState across
 * postbacks.
 */
using System;
using System.Collections;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using EvbeDex.ZallaLio.Remoting;
using RenbeRix.HelperClasses;
using ZallaLio.RemoteInterface.DataClasses;

namespace RenbeRix.Main
{
	/// <summary>
	/// Summary description for frmAddContacts.
	/// </summary>
	public class frmAddContacts : CustomPage
	{
		#region "controls"
        protected System.Web.UI.WebControls.LinkButton btnSave;				
        protected CYBERAKT.WebControls.Navigation.ASPnetMenu WinXpMenu;
        protected System.Web.UI.WebControls.Label lblAltMenu;
        protected System.Web.UI.WebControls.Label lblSpaceUsed;
        protected System.Web.UI.WebControls.DropDownList lstSearchType;
        protected System.Web.UI.WebControls.TextBox txtSearchString;
        protected System.Web.UI.WebControls.LinkButton btnSearch;
        protected System.Web.UI.WebControls.LinkButton btnRefresh;
        protected System.Web.UI.WebControls.LinkButton btnCancel;
        protected System.Web.UI.HtmlControls.HtmlTableRow trMain;
        protected System.Web.UI.WebControls.DataGrid dgMain;		
		#endregion

		#region "Event Handlers"
		private void Page_Load(object sender, System.EventArgs e)
		{
			// Runs on every load, postbacks included: the first load reads the default 1 and
			// stores 2, and each postback adds one more.
			BackCount++;  //increments the back count that is used to determine how many times the user has backed up.

			//Build the Menu
			MENU_Functions.BuildDynamicMenu(WinXpMenu, this, ref this.lblAltMenu);

			if (!this.IsPostBack)
			{
				// Set which aspx page the save button exits back to
				if ( Request["fromurl"] != null )
					Referrer = Server.UrlDecode( Request["fromurl"].ToString() );
				else
				{
					// A request without a Referer header makes UrlReferrer null, so ToString
					// throws; the empty catch then leaves Referrer unset, and the getter returns
					// an empty string.
					try
					{
						Referrer = Request.UrlReferrer.ToString();
					}
					catch{}
				}

				Title = "Add Contacts";
				TipText = "Use the check boxes below to select the individual(s) you would like to add to your Contacts. Enter first and last names if you like. Then click Save.  You can further edit the contacts under Address Book/View Contacts.";
				
				DataTable tbl = this.GenerateTable( frmAddContacts.Emails );
				// An empty session list, or one holding only known addresses, hides the grid and
				// the Save button and shows the message instead.
				if ( tbl.Rows.Count == 0 )
				{
					this.ErrorText = "No email addresses were found that were not already in your address book.";
					this.trMain.Visible = false;
					this.btnSave.Visible = false;
					return;
				}
				this.Bind( tbl );
			}
		}
		#endregion

		#region "Web Form Designer generated code"
		override protected void OnInit(EventArgs e)
		{
			InitializeComponent();
			base.OnInit(e);
		}

		private void InitializeComponent()
		{    
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            this.Load += new System.EventHandler(this.Page_Load);

		}

		#endregion

        #region "private methods"
        /// <summary>
        /// Binds the specified data table to the grid
        /// </summary>
        /// <param name="tbl"></param>
        private void Bind( DataTable tbl )
        {
            dgMain.DataSource = tbl;
            dgMain.DataBind();
        }

        private DataTable GenerateTable( string[] addresses )
        {
            DataTable tbl = new DataTable();
            tbl.Columns.Add("email");
            ContactData[] ab = Global.AddressBook;

            // Keys are lowercased and trimmed addresses; seeding them with the user's own address
            // and every contact's email excludes those from the table.
            Hashtable items = new Hashtable( addresses.Length + ab.Length + 1 );
            items[ Global.CurrentUser.EmailAddress.ToLower().Trim() ] = true;
            foreach ( ContactData c in ab )
                items[ c.email.ToLower().Trim() ] = true;
            DataRow row;
            foreach ( string s in addresses )
            {
                if (items[s.ToLower().Trim()] == null)
                {
                    row = tbl.NewRow();
                    row["email"] = s;
                    tbl.Rows.Add( row );
                    // Marking each added address makes later duplicates collapse into the first
                    // one: "Bob@x" then " bob@x" gives one row that keeps the first spelling,
                    // "Bob@x".
                    items[s.ToLower().Trim()] = true;
                }
            }
            return tbl;
        }

        /// <summary>
        /// The values double as grid cell indexes, 0 through 3, so they must match the column order
        /// in the page markup.
        /// </summary>
        private enum Columns
        {
            checkbox,
            email,
            firstname,
            lastname
        }
        #endregion

        private int BackCount
        {
            get
            {
                // A missing entry is stored as 1 and returned, so the first read never comes back
                // empty.
                object o = ViewState["_backcount"];
                if ( o == null )
                {
                    ViewState["_backcount"] = 1;
                    o = 1;
                }
                
                return (int) o;
            }
            set
            {
                ViewState["_backcount"] = value;
            }
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            ArrayList items = new ArrayList( dgMain.Items.Count );
            foreach ( DataGridItem dgi in dgMain.Items )
            {
                // Each template cell's input control is taken at position 1 within the cell's
                // controls; the email is read from the plain text of its bound cell.
                if ( ((CheckBox)((TableRow)dgi).Cells[ (int)Columns.checkbox ].Controls[1]).Checked )
                {
                    string email = ((TableRow)dgi).Cells[ (int)Columns.email ].Text;
                    string first = ((TextBox)((TableRow)dgi).Cells[ (int)Columns.firstname ].Controls[1]).Text;
                    string last = ((TextBox)((TableRow)dgi).Cells[ (int)Columns.lastname ].Controls[1]).Text;

                    ContactData c = new ContactData();
                    c.email = email;
                    c.FirstName = first;
                    c.LastName = last;
                    items.Add( c );
                }
            }
            // The remote call is skipped when no row is checked, but the redirect still happens.
            if ( items.Count > 0 )
                RemoteWrapper.AddContacts( Global.CurrentUser, Global.CurrentUser.EmailAddress, (ContactData[]) items.ToArray( typeof( ContactData ) ) );

            this.GoToReferrer();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.GoToReferrer();
        }

        private void GoToReferrer()
        {
            // Redirects to Global.LastMessageURL; the Referrer value stored in Page_Load is not
            // read here.
            Response.Redirect( Global.LastMessageURL );
        }

        private string Referrer
        {
            get
            {
                object o = ViewState["_referrer"];
                if ( o != null )
                    return (string) o;
                return string.Empty;
            }
            set
            {
                ViewState["_referrer"] = value;
            }
        }

        public static string[] Emails
        {
            get
            {
                // A missing session value yields an empty array, which GenerateTable turns into an
                // empty table.
                object o = HttpContext.Current.Session["___frmAddContacts.Emails"];
                if ( o != null )
                    return (string[]) o;
                return (new string[0]);
            }
            set
            {
                HttpContext.Current.Session["___frmAddContacts.Emails"] = value;
            }
        }
	}
}
