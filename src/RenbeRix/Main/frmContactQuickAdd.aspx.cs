/*
 * Offers the signed-in user a checklist of e-mail addresses, taken from the session-backed Emails
 * property, that are neither their own nor already in their address book, and adds the checked
 * ones as contacts. On first load, Page_Load records where the user came from and builds the
 * filtered table with GenerateTable. It then binds that table to the grid, or hides the grid and
 * save button with an error when no address remains. On save, the handler reads each checked row's
 * address and typed full name, sends them all in one AddContacts call and redirects to the last
 * message view.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;

using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using EvbeDex.Web.Controls;
using EvbeDex.ZallaLio;
using EvbeDex.ZallaLio.Remoting;
using RenbeRix.HelperClasses;
using ZallaLio.RemoteInterface.DataClasses;

namespace RenbeRix.Main
{
	/// <summary>
	/// Form to quickly add an interesting address like an invite reply or 
	/// to-address from an e-mail to the address book
	/// </summary>
	public class frmContactQuickAdd : CustomPage
	{
		#region Page strings
		private const string PAGE_EnableAutoResponder="EnableAutoResponder";
		private const string PAGE_LimitAutoresponder="LimitAutoresponder";
		private const string PAGE_Email="Email";
		private const string PAGE_FullName="FullName";
		private const string PAGE_ErrorNoNewAddresses="ErrorNoNewAddresses";
		#endregion
	
		/// <summary>
		/// Cell indexes into HoverGridMain; SetLinks and the save handler both address grid cells
		/// through these, so they must follow the grid's column order.
		/// </summary>
		enum Columns
		{
			checkbox = 0,
			email = 1,
			fullname = 2
		}


		#region Controls
		protected System.Web.UI.WebControls.LinkButton btnSave;
		protected System.Web.UI.WebControls.Label lblAltMenu;
		protected System.Web.UI.WebControls.Label lblSpaceUsed;
		protected System.Web.UI.WebControls.DropDownList lstSearchType;
		protected System.Web.UI.WebControls.TextBox txtSearchString;
		protected System.Web.UI.WebControls.LinkButton btnSearch;
		protected System.Web.UI.WebControls.LinkButton btnRefresh;
		protected System.Web.UI.WebControls.LinkButton btnCancel;
		protected System.Web.UI.HtmlControls.HtmlTableRow trMain;
		protected System.Web.UI.WebControls.Label titleLabel;
		protected System.Web.UI.WebControls.CheckBox chkEnabled;
		protected System.Web.UI.WebControls.CheckBox chkLimit;
		protected System.Web.UI.WebControls.CheckBox CheckBox1;
		protected EvbeDex.Web.Controls.HoverGrid HoverGridMain;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel21;
		protected EvbeDex.Web.Controls.CustomPageTitle titleControl;
		protected RenbeRix.UserControls.SkinTextImageButton SaveTextImageButton;
		protected RenbeRix.UserControls.IconBarSeparator IconBarSeparator1;
		protected RenbeRix.UserControls.SkinTextImageButton CancelTextImageButton;
		protected System.Web.UI.HtmlControls.HtmlTable ListMessagesTable;
		#endregion
	
		#region Constructor
		/// <summary>
		/// Default constructor for the frmContactQuickAdd page
		/// </summary>
		public frmContactQuickAdd()
		{
			SkinPart="Standard";		// sets the directory of the skin
		}
		#endregion
	
		#region Events

		private void Page_Load(object sender, System.EventArgs e)
		{
			// Counts page loads in view state: the getter seeds 1 on the first read, so the first
			// load stores 2.
			BackCount++;
			SetLinks();

			if (!IsPostBack)
			{
				// An explicit fromurl query value takes precedence over the Referer header; the
				// header read is wrapped in a try because UrlReferrer is null when the browser
				// sent no header.
				if (Request["fromurl"] != null)
				{
					Referrer = HttpUtility.UrlDecode(Request["fromurl"].ToString());
				}
				else
				{
					try{Referrer = Request.UrlReferrer.ToString();} catch{}
				}
				DataTable tbl = GenerateTable(Emails);	
				// An empty table means the session list was empty or every address is already
				// known; only the error is shown and Bind is skipped.
				if (tbl.Rows.Count==0)
				{
					ResultFailure=PageString(PAGE_ErrorNoNewAddresses);
					trMain.Visible=false;
					btnSave.Visible=false;
					return;
				}
			
				Bind(tbl);
			}
		}


		/// <summary>
		/// helper function to set the cancel link, the checkbox text and the grid column headers.
		/// </summary>
		public void SetLinks()
		{
			//Setting URL nagivateURLs for the menu and button approach...
			CancelTextImageButton.NavigateURL=Global.LastMessageURL;
			
			chkEnabled.Text=PageString(PAGE_EnableAutoResponder);
			chkLimit.Text=PageString(PAGE_LimitAutoresponder);

			HoverGridMain.Columns[(int)Columns.email].HeaderText=PageString(PAGE_Email);
			HoverGridMain.Columns[(int)Columns.fullname].HeaderText=PageString(PAGE_FullName);
			
	
		}



		
		#endregion

		#region Web Form Designer generated code
		//Required to work with the visual designer, do not remove or change
		override protected void OnInit(EventArgs e)
		{
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			SaveTextImageButton.Click += new EventHandler(SaveTextImageButton_Click);
			this.Load += new System.EventHandler(this.Page_Load);
			this.PreRender += new System.EventHandler(this.frmContactQuickAdd_PreRender);

		}
		#endregion
	
		#region Methods

		private void Bind(DataTable tbl)
		{
			HoverGridMain.DataSource=tbl;
			HoverGridMain.DataBind();
		}

		private DataTable GenerateTable(string[] addresses)
		{
			DataTable tbl = new DataTable();
			tbl.Columns.Add("email");

			ContactData[] AddressBook = Global.AddressBook;
			// Capacity covers every input address and address-book entry, plus one for the user's
			// own address.
			Hashtable Emails = new Hashtable(addresses.Length + AddressBook.Length + 1);

			Emails[Global.CurrentUser.EmailAddress.ToLower().Trim()] = true;
			foreach (ContactData contact in AddressBook)
				Emails[contact.email.ToLower().Trim()] = true;
			foreach (string address in addresses)
			{
				// The Hashtable indexer returns null for an absent key, which marks an address not
				// seen yet.
				if (Emails[address.ToLower().Trim()] == null)
				{
					DataRow dr = tbl.NewRow();
					dr["email"] = address;
					tbl.Rows.Add(dr);
					// Recording the address here makes later duplicates of it fail the check
					// above.
					Emails[address.ToLower().Trim()] = true;
				}
			}
			return tbl;
		}
		#endregion



		private void btnCancel_Click(object sender, System.EventArgs e)
		{		
			GoToReferrer();
		}


		private int BackCount
		{
			get 
			{
				object o = ViewState["_backcount"];
				if (o==null)
				{
					ViewState["_backcount"]=1;
					o=1;
				}
				return (int)o;
			}
			set
			{
				ViewState["_backcount"]=value;
			}
		}


		private void GoToReferrer()
		{
			// Response.Redirect(url) ends the current response, so nothing after a call to this
			// method runs.
			Response.Redirect(Global.LastMessageURL);
		}


		private void frmContactQuickAdd_PreRender(object sender, System.EventArgs e)
		{
			
		}

		private void SaveTextImageButton_Click(object sender, System.EventArgs e)
		{
			ArrayList adds = new ArrayList(HoverGridMain.Items.Count);
			foreach (DataGridItem dgi in HoverGridMain.Items)
			{
				// Controls[1] expects the checkbox to be the second control in its template cell;
				// the full-name text box is read the same way.
				if (((CheckBox)dgi.Cells[(int)Columns.checkbox].Controls[1]).Checked)
				{
					string email = dgi.Cells[(int)Columns.email].Text;
					string fullname = ((TextBox)dgi.Cells[(int)Columns.fullname].Controls[1]).Text;
					ContactData contact = new ContactData();
					contact.email = email;
					contact.fullName = fullname;
					adds.Add(contact);
				}
			}

			// AddContacts is called only when at least one row was checked; the redirect happens
			// either way.
			if (adds.Count>0)
				RemoteWrapper.AddContacts(Global.CurrentUser,
											Global.CurrentUser.EmailAddress,
											(ContactData[])adds.ToArray(typeof(ContactData)));
			GoToReferrer();
		}


		/// <summary>
		/// Kept in view state so it survives postbacks; reads as an empty string until set.
		/// </summary>
		private string Referrer
		{
			get
			{
				object o = ViewState["_referrer"];
				if (o != null) return (string)o;
				return string.Empty;
			}
			set
			{
				ViewState["_referrer"] = value;
			}
		}

		#region Session-backed properties
		/// <summary>
		/// Addresses to add
		/// </summary>
		public static string[] Emails
		{
			get
			{
				// Session key shared by whatever fills the list and this page; when unset an empty
				// array is returned, which leads Page_Load to show its error.
				object o = HttpContext.Current.Session["___frmContactQuickAdd.Emails"];
				if (o != null) return (string[])o;
				return new string[0];
			}
			set
			{
				HttpContext.Current.Session["___frmContactQuickAdd.Emails"] = value;
			}
		}
		#endregion
	}
}
