/*
 * Lists the aliases of the signed-in user's domain and lets the user mark one as the catch-all, or
 * edit, add and delete aliases. The list is rebuilt from the server after each change. Deletion
 * takes two steps. The delete click stores the chosen alias, and whether it is the catch-all, in
 * view state and opens a yes/no dialog. The dialog's yes event then clears the catch-all if needed
 * and deletes the alias.
 */
#region Using Directives

using System;
using System.Collections;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using EvbeDex.ZallaLio.Remoting;
using ZallaLio.RemoteInterface.DataClasses;
using RenbeRix.HelperClasses;

#endregion

namespace RenbeRix
{
	public class frmAliasAdministration : CustomPage
	{
        protected CYBERAKT.WebControls.Navigation.ASPnetMenu WinXpMenu;
        protected System.Web.UI.WebControls.LinkButton btnAddAlias;
        protected System.Web.UI.WebControls.ListBox lbAliases;
        protected System.Web.UI.WebControls.LinkButton btnDelete;
        protected System.Web.UI.WebControls.LinkButton btnSetAsCatchAll;
        protected System.Web.UI.WebControls.LinkButton btnEdit;
		protected System.Web.UI.WebControls.Label lblAltMenu;
        protected RenbeRix.UserControls.YesNoDialog ucYesNoDialog;

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			AttachEvents();
			InitializeComponent();
			base.OnInit(e);
		}


		private void InitializeComponent()
		{    
            this.btnSetAsCatchAll.Click += new System.EventHandler(this.btnSetAsCatchAll_Click);
            this.btnAddAlias.Click += new System.EventHandler(this.btnAddAlias_Click);
            this.btnEdit.Click += new System.EventHandler(this.btnEdit_Click);
            this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}

		private void AttachEvents()
		{
            // Wired on every request in OnInit so that the dialog's yes postback reaches
            // btnYes_Click.
            ucYesNoDialog.OnYesClick += new EventHandler(btnYes_Click);
		}
		#endregion
        private void Page_Load(object sender, System.EventArgs e)
		{
			HelperClasses.MENU_Functions.BuildDynamicMenu(this.WinXpMenu, this, ref lblAltMenu);

			if(!IsPostBack)
			{
				this.Title = "Alias Administration";
				this.PopulateAliases();
			}
		}
		private void PopulateAliases()
		{
			this.lbAliases.Items.Clear();
			string[] aliases = RemoteWrapper.ListAliases(Global.CurrentUser, Global.CurrentUser.domain);
			DomainSettingsData DomainStats = RemoteWrapper.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.domain);

			// Sorted by key: plain aliases sort by name, while the catch-all sorts by its display
			// text with domain and suffix. SortedList.Add throws ArgumentException on a duplicate
			// key.
			SortedList sList = new SortedList(aliases.Length);
			string catchAll = DomainStats.catchAll.ToLower();
			string displayText;
			foreach(string alias in aliases)
			{
				// An empty catch-all setting means none is set, and matching ignores case. The
				// suffix added here is what the set and delete handlers look for.
				if(catchAll.Length > 0 && alias.ToLower() == catchAll)
				{
                    displayText = alias + "@" + Global.CurrentUser.domain + " [Catch-All]";
					sList.Add(displayText, new ListItem(displayText, alias));
				}
				else
				{
					sList.Add(alias, new ListItem(alias + "@" + Global.CurrentUser.domain, alias));
				}
			}

			foreach(ListItem item in sList.Values)
			{
				this.lbAliases.Items.Add(item);
			}

			if(this.lbAliases.Items.Count > 0)
			{
				// The first entry is preselected so the buttons act on an alias without an extra
				// click.
				this.lbAliases.SelectedIndex = 0;
			}
		}

		
		private void btnSetAsCatchAll_Click(object sender, System.EventArgs e)
		{
			if(this.lbAliases.SelectedIndex != -1)
			{
				string alias = this.lbAliases.SelectedItem.Value;
				// Clicking on the current catch-all clears it by sending an empty alias; any other
				// selection becomes the catch-all.
				if(this.lbAliases.SelectedItem.Text.ToLower().EndsWith(" [catch-all]"))
				{
					alias = "";
				}
				RemoteWrapper.SetCatchAll(Global.CurrentUser, Global.CurrentUser.domain, alias);
				this.PopulateAliases();
			}
		}

		private void btnEdit_Click(object sender, System.EventArgs e)
		{
			if(this.lbAliases.SelectedIndex != -1)
			{
				Response.Redirect("frmAddEditAlias.aspx?mode=Edit&Alias=" + this.lbAliases.SelectedItem.Value);
			}
		}

		private void btnAddAlias_Click(object sender, System.EventArgs e)
		{
			Response.Redirect("frmAddEditAlias.aspx");
		}
		private string delUser
		{
			get{return (string)this.ViewState["__delUser"];}
			set{this.ViewState["__delUser"] = value;}
		}
		private bool delUserIsCatchAll
		{
			get
			{
				try
				{
					// Convert.ToBoolean returns false for a missing value, and anything that
					// cannot convert is also read as false.
					return Convert.ToBoolean(this.ViewState["__delUserIsCA"]);
				}
				catch{return false;}
			}
			set{this.ViewState["__delUserIsCA"] = value;}
		}
		private void btnDelete_Click(object sender, System.EventArgs e)
		{
			if(this.lbAliases.SelectedIndex != -1)
			{
				// The chosen alias and its catch-all flag are kept in view state because the
				// confirmation arrives on a later postback.
				this.delUser = this.lbAliases.SelectedItem.Value;
                this.delUserIsCatchAll = this.lbAliases.SelectedItem.Text.ToLower().EndsWith(" [catch-all]");

                AliasData al = RemoteWrapper.GetAlias(Global.CurrentUser, Global.CurrentUser.domain, this.lbAliases.SelectedItem.Value);
                ucYesNoDialog.Visible = true;
                ucYesNoDialog.TitleBarText = "Delete Alias";

                ucYesNoDialog.Items.Clear();
                ucYesNoDialog.Items.Add(new ListItem("Alias Name:", this.lbAliases.SelectedItem.Value));
                // The dialog shows the alias name and how many targets it forwards to.
                ucYesNoDialog.Items.Add(new ListItem("Emails:", al.aliasTargetList.Length.ToString()));
			}
		}

		private void btnYes_Click(object sender, System.EventArgs e)
		{
			if(this.delUser != null && this.delUser != "")
			{
				if(this.delUserIsCatchAll)
				{
					// The catch-all is cleared before the alias is deleted, so the domain setting
					// does not keep the deleted name.
					RemoteWrapper.SetCatchAll(Global.CurrentUser, Global.CurrentUser.domain, "");
				}
				RemoteWrapper.DeleteAlias(Global.CurrentUser, Global.CurrentUser.domain, this.delUser);
                ucYesNoDialog.Visible = false;
				this.PopulateAliases();

				// Resetting the stored alias makes a repeated yes do nothing.
				this.delUserIsCatchAll = false;
				this.delUser = "";
			}
		}

	}
}
