/*
 * A contact picker popup that lists the current user's address book in a sortable checkbox grid
 * and appends the checked addresses to a field on the opening page. Page_Load attaches client-side
 * handlers to the OK and Cancel buttons, relabels the grid and binds the data on the first
 * request. btnSubmit_Click is reached by the button or by a postback with doit=true. It writes a
 * script that targets the Form1 field named by the cname query value, with both inserted values
 * escaped by EncodeScriptString.
 */
namespace RenbeRix.Main {
	using System;
	using System.ComponentModel;
	using System.Data;
	using System.Text;
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.HtmlControls;
	using System.Web.UI.WebControls;

	using EvbeDex.Web;
	using EvbeDex.Web.Controls;

	using EvbeDex.ZallaLio;

	using EvbeDex.ZallaLio.Remoting;

    using RenbeRix.HelperClasses;
    using RenbeRix.UserControls;
    using global::ZallaLio.RemoteInterface.DataClasses;

	/// <summary>
	/// Summary description for frmPopupContactsListOld.
	/// </summary>
    public class frmPopupContactsListOld : CustomPage {

        protected System.Web.UI.WebControls.LinkButton btnSubmit;
        
        protected EvbeDex.Web.Controls.HoverGrid HoverGridResults;
        
        protected EvbeDex.Web.Controls.GlobalizedLabel GlobalizedLabel1;
        
        protected RenbeRix.UserControls.SkinTextImageButton OKImageButton;
        
        protected RenbeRix.UserControls.SkinTextImageButton CancelTextImageButton;
        
        protected System.Web.UI.HtmlControls.HtmlTable Table1;
        
        protected System.Web.UI.HtmlControls.HtmlTableRow Tr1;
        
        protected System.Web.UI.WebControls.Label lblStuff;

        public frmPopupContactsListOld() {
            AllowEveryone = true;
            this.SkinPart = "Plain";
        }

        #region Web Form Designer generated code
        override protected void OnInit(EventArgs e) {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            AttachEvents();
            base.OnInit(e);
        }

        /// <summary>
        /// AttachEvents
        /// </summary>
        private void AttachEvents() {
        }
        					
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{   
			this.btnSubmit.Click += new System.EventHandler(this.btnSubmit_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		private void Page_Load(object sender, System.EventArgs e)
		{
			// Both client handlers return false, so clicking OK or Cancel runs only script and
			// does not post the page back; OK hands off to the page's okclick function.
			OKImageButton.Attributes["onClick"]      = "okclick(); return false;";
			CancelTextImageButton.Attributes["onClick"]    = "javascript:window.parent.close(); return false;";
			
			// Runs on every request before the postback check, so button text and headers are also
			// set on postbacks.
			SetLinks();
			if (!IsPostBack)
			{
				GetAndBindData();
			}
			else
			{
				if (this.Request["doit"] == "true")
				{
					this.btnSubmit_Click(this, EventArgs.Empty);
				}
			}
		}
		
		public void SetLinks()
		{
			btnSubmit.Text			 = ResourceManager.GetGlobalResourceString(GLOBAL_OK);

			this.HoverGridResults.Columns[0].HeaderText = "<input type=\"checkbox\" id=\"allbox\" name=\"allbox\" onclick=\"SetChecked(this.checked, allbox)\">";
			this.HoverGridResults.Columns[1].HeaderText = GlobalString("@DisplayName");
			this.HoverGridResults.Columns[2].HeaderText = GlobalString(GLOBAL_EmailAddress);
		}
		
		private void GetAndBindData()
		{
			DataTable dt = GetInfo();

			int iCount = dt.Rows.Count;

			DataView dv = dt.DefaultView;
			dv.Sort = SortString;

			this.HoverGridResults.DataSource = dv;

			// The count is taken before sorting and is shown through the first placeholder of the
			// GLOBAL_RowCounter format.
			this.HoverGridResults.Columns[1].FooterText = string.Format(ResourceManager.GetGlobalResourceString(GLOBAL_RowCounter), iCount);
			this.HoverGridResults.DataBind();
		}

		/// <summary>
		/// Get the information from the DB then build and return a data
		/// table that can be placed in the hover grid.
		/// </summary>
		/// <returns>A datatable that contains some user information</returns>
		private DataTable GetInfo()
		{
            // The source is the current user's address book, giving one row per contact in the
            // book's order.
            ContactData[] contacts = Global.GetUserAddressBook().GetContacts();

			DataTable groupedResults = new DataTable("data");
			groupedResults.Columns.Add("fullName");
			groupedResults.Columns.Add("email");

			string findType = Request.QueryString["cname"];

			foreach (ContactData contact in contacts)
			{
                DataRow r = groupedResults.NewRow();
                r["fullName"] = contact.DisplayAs;
                r["email"] = contact.email;
                groupedResults.Rows.Add(r);
			}

			return groupedResults;
		}


		private void HoverGridResults_SortCommand(object source, System.Web.UI.WebControls.DataGridSortCommandEventArgs e)
		{
			this.SortString = e.SortExpression;
			GetAndBindData();
		}
    
        private void btnSubmit_Click(object sender, System.EventArgs e) {
            // cname names the opener's Form1 field that receives the addresses.
            string findType = Request.QueryString["cname"];

            // An empty field becomes the list followed by '; '; otherwise '; ', the list and '; '
            // are appended. With an empty field and the list a@x; b@x, the field ends up as a@x;
            // b@x; .
            string strScript = @"<script language=javascript>
if(top.opener.document.Form1['{0}'].value == '') {
top.opener.document.Form1['{0}'].value = '{1}; '; 
} else {
top.opener.document.Form1['{0}'].value += '; {1}; '; 
} window.parent.close();
</script>";

            StringBuilder to = new StringBuilder();

            bool blnAddressFound = false;
            foreach (DataGridItem dgi in HoverGridResults.Items) {
                if (((CheckBox)dgi.Cells[0].Controls[1]).Checked) {
                    blnAddressFound = true;
                    if (to.Length > 0)
                        to.Append("; ");
                    to.AppendFormat("{0}", dgi.Cells[2].Text);
                }
            }

            if (blnAddressFound) {
                // Both placeholders are replaced with escaped text; a null cname becomes an empty
                // field name.
                this.Response.Write(strScript.Replace("{0}", EncodeScriptString(findType)).Replace("{1}", EncodeScriptString(to.ToString())));
            } else {
                this.Response.Write(@"<script language=javascript>
window.parent.close();
</script>");
            }

        }

        private static string EncodeScriptString(string value)
        {
            if (value == null)
                return string.Empty;
            StringBuilder sb = new StringBuilder(value.Length);
            foreach (char c in value)
            {
                if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == '_')
                    sb.Append(c);
                else
                    sb.AppendFormat("\\u{0:x4}", (int)c);
            }
            return sb.ToString();
        }


		/// <summary>
		/// This determines the sorting for the data grid.
		/// </summary>
		private string SortString
		{
			get
			{
				object o = ViewState["___sortstring"];
				if (o != null)
					return (string)o;
				else
					return "fullname";
			}
			set
			{
				// Stores lowercase and toggles desc on a repeat of the current column, so fullname
				// becomes fullname desc and then fullname again.
				if (this.SortString.ToLower() == value.ToLower())
					ViewState["___sortstring"] = value.ToLower() + " desc";
				else
					ViewState["___sortstring"] = value.ToLower();
			}
		}
	}
}
