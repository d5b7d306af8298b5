/*
 * Admin page for the list of IP4R lookups used for spam checks, each with a name, a lookup domain
 * and a description. LoadStuff fills a list box from the server, showing "name (domain)" and using
 * the name as each entry's value; adding or removing a lookup reloads it. Add and Edit set an
 * add-mode flag kept in view state, and Edit also copies the selected lookup into the text boxes.
 * The add handler sends a new lookup built from those boxes, reloads the list and clears the form.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using EvbeDex.WebControls;
using EvbeDex.ZallaLio;
using EvbeDex.ZallaLio.Remoting;
using ZallaLio.RemoteInterface.DataClasses;

using RenbeRix.HelperClasses;
using ZallaLio.Config.Spam;
namespace RenbeRix.SystemAdmin
{
	public class frmSpamListAdministration : CustomPage
	{
		protected CYBERAKT.WebControls.Navigation.ASPnetMenu WinXpMenu;

		protected LinkButton btnAddIP4R,btnAdd;
		protected ValidatedTextBox txtName;
		protected ValidatedTextBox txtDomainLookup;
		protected ListBox lstInfo;
		protected LinkButton btnRemoveSelectedItem;
		protected LinkButton btnEdit;
		protected TextBox txtNewDescription;

		override protected void OnInit(EventArgs e)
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
			this.btnAddIP4R.Click += new System.EventHandler(this.btnAddIP4R_Click);
			this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
			this.btnEdit.Click += new System.EventHandler(this.btnEdit_Click);
			this.btnRemoveSelectedItem.Click += new System.EventHandler(this.btnRemoveSelectedItem_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}

		private void Page_Load(object sender, System.EventArgs e)
		{
			HelperClasses.MENU_Functions.BuildAdminMenu(WinXpMenu, this);

			if(!IsPostBack)
			{
				Title = "Spam List Administration";
				LoadStuff();
				// The first entry is selected so that Edit and Remove have a target without a
				// click.
				if(lstInfo.Items.Count > 0)
					lstInfo.SelectedIndex = 0;
			}
		}

		private void LoadStuff()
		{
			Ip4rLookup[] lookupData;
		
			lookupData = RemoteWrapper.GetSpamIp4rList(Global.CurrentUser);

			lstInfo.Items.Clear();
			foreach(Ip4rLookup lookup in lookupData)
			{
				// The name is the entry value, which Edit and Remove pass to the server to find
				// the lookup.
				lstInfo.Items.Add(new ListItem(string.Format("{0} ({1})", lookup.name, lookup.lookupDomain), lookup.name));
			}
		}

		private DataView GetView(Ip4rLookup[] lookupData, string sortString)
		{
			DataTable tbl=new DataTable("data");
			tbl.Columns.Add(new DataColumn("name", "".GetType()));
			tbl.Columns.Add(new DataColumn("domainLookup", "".GetType()));
			tbl.Columns.Add(new DataColumn("description", "".GetType()));

			foreach(Ip4rLookup lookup in lookupData)
			{
				DataRow row=tbl.NewRow();
				row["name"]=lookup.name.Replace("\r\n", "<br>");
				row["domainLookup"]=lookup.lookupDomain;
				row["description"] = lookup.description;
				tbl.Rows.Add(row);
			}
				
			DataView view=tbl.DefaultView;
			if(sortString != null && sortString.Length > 0)
				view.Sort = sortString;
			else
				view.Sort = "name";
			
			return view;
		}
		
		protected string GetHoverText(string visibleText, string hoverText)
		{
			return String.Format("<span title=\"{0}\">{1}</span>", hoverText, visibleText);
		}

		protected string GetHoverText(string text, int length)
		{
			if(text.Length > length)
			{
				string substring = text.Substring(0, length);
				return String.Format("<span title=\"{0}\">{1}...</span>", text, substring);
			}
			else
				return text;
		}

		protected string SortString
		{
			get 
			{ 
				string retVal=(string)ViewState["___SortString"]; 
				if(retVal == null || retVal == "")
					return "name";
				return retVal;
			}
			set 
			{ 
				string sortStr=(string)ViewState["___SortString"]; 
				if(sortStr == null || sortStr == "")
					ViewState["___SortString"] = value;
				else if(sortStr.ToLower() == value.ToLower() && (value.ToLower().EndsWith(" desc") == false))
					ViewState["___SortString"] = value + " desc";
				else
					ViewState["___SortString"] = value;
			}
		}

        private void btnAddIP4R_Click(object sender, System.EventArgs e)
        {
           // Nothing is sent when validation fails.
           if(VerifyInput() == false)
               return;

            // Every lookup created here gets the same fixed fourth and fifth constructor
            // arguments; only name, domain and description come from the form.
            Ip4rLookup newData = new Ip4rLookup(txtName.Text, txtDomainLookup.Text, txtNewDescription.Text, "127.0.0.2", false);
            RemoteWrapper.AddSpamIp4rLookup(Global.CurrentUser, newData);
            // Reloading shows the new entry; add mode then ends and the text boxes are cleared for
            // the next entry.
            LoadStuff();
			this.AddMode = false;
            txtDomainLookup.Text = "";
            txtName.Text = "";
			txtNewDescription.Text = "";
        }

        protected bool AddMode
        {
            get
            {
                try
                {
                    // An unset entry converts to false; the catch returns false for any stored
                    // value that cannot be converted.
                    return Convert.ToBoolean(ViewState["___AddMode"]);
                }
                catch
                {
                    return false;
                }
            }
            set
            {
                ViewState["___AddMode"] = value;
            }
        }

        private void btnAdd_Click(object sender, System.EventArgs e)
        {
			// Only sets the flag, which persists across postbacks through view state.
			this.AddMode = true;
		}

		private void dgList_SortCommand(object source, System.Web.UI.WebControls.DataGridSortCommandEventArgs e)
		{
			SortString = e.SortExpression;
			LoadStuff();
		}

		private void btnRemoveSelectedItem_Click(object sender, System.EventArgs e)
		{
			if(this.lstInfo.SelectedItem == null)
				return;
		
			// Removes by the entry value, the lookup name, then reloads so the deleted entry
			// disappears.
			RemoteWrapper.RemoveSpamIp4rLookup(Global.CurrentUser, this.lstInfo.SelectedItem.Value);
			LoadStuff();
		}

		private void btnEdit_Click(object sender, System.EventArgs e)
		{
			if(this.lstInfo.SelectedItem == null)
				return;

			this.AddMode = true;

			// The lookup is fetched from the server by name, rather than parsed from the list
			// text, so the description, which the list does not show, is available.
			Ip4rLookup lookup = RemoteWrapper.GetSpamIp4rLookup(Global.CurrentUser, this.lstInfo.SelectedValue);

			txtName.Text = lookup.name;
			txtDomainLookup.Text = lookup.lookupDomain;
			txtNewDescription.Text = lookup.description;
		}

	}
}
