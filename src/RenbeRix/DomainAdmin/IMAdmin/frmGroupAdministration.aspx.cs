/*
 * Lists the current domain's instant-messaging groups as name@domain entries and sends add and
 * edit requests to frmAddEditGroup.aspx. Deletion takes two postbacks. The Delete button stores
 * the selected address in view state and shows a yes/no dialog with the group's address count. The
 * dialog's Yes event then deletes the stored group and reloads the list.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using CYBERAKT.WebControls.Navigation;
using RenbeRix.HelperClasses;


using EvbeDex.ZalsaNix.Remoting;
using RemoteIMInterface;
using EvbeDex.ZallaLio.Utilities;

namespace RenbeRix.DomainAdmin.IMAdmin
{
	public class frmGroupAdministration : CustomPage
	{

		#region WebForm Control Definitions
		protected ASPnetMenu WinXpMenu;
		protected Label lblAltMenu;
		protected LinkButton btnAddAlias;
		protected LinkButton btnEdit;
		protected System.Web.UI.WebControls.ListBox groupListBox;
		protected LinkButton btnDelete;
		protected RenbeRix.UserControls.YesNoDialog ucYesNoDialog;
		#endregion

		#region Web Page Attributes and Properties

		/// <summary>
		/// Kept in view state because the delete click and its confirmation arrive on separate
		/// postbacks. An empty string means no delete is pending.
		/// </summary>
		private string DeleteGroupEmail
		{
			get { return (string)ViewState["__delGroupEmail"]; }
			set {ViewState["__delGroupEmail"]= value; }
		}
		/// <summary>
		/// Lives only for the current request and supplies the address count shown in the
		/// confirmation dialog.
		/// </summary>
		private RemoteIMInterface.Group delGroup = null;

		#endregion

		#region PAGE LOADING and INITIALIZATION
		private void Page_Load(object sender, EventArgs e)
		{
			MENU_Functions.BuildDynamicMenu(WinXpMenu, this, ref lblAltMenu);
			if(!IsPostBack)
			{
				Title = "Group Administration";	
				TipText = "Administrate groups of instant messages users";

				FillGroupListBox();
			}
			

		}


		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//

			ucYesNoDialog.OnYesClick+=new EventHandler(btnYes_Click);
			this.InitializeComponent();
			base.OnInit(e);

		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.btnAddAlias.Click += new EventHandler(this.btnAddAlias_Click);
			this.btnEdit.Click += new EventHandler(this.btnEdit_Click);
			this.btnDelete.Click += new EventHandler(this.btnDelete_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		private void FillGroupListBox()
		{
			Group[] groups = IMRemoteWrapper.GetGroups(Global.CurrentUser.domain);
			groupListBox.Items.Clear();

			foreach(Group group in groups)
			{	
				// The full name@domain address built here is what the edit and delete actions pass
				// on.
				string email = string.Format("{0}@{1}", group.name, Global.CurrentUser.domain);

				groupListBox.Items.Add(email);
			}

			
		}

		#region BUTTON CLICKS
		private void btnAddAlias_Click(object sender, EventArgs e)
		{
			Response.Redirect("frmAddEditGroup.aspx");
		}

		private void btnEdit_Click(object sender, EventArgs e)
		{
			// Does nothing when no group is selected.
			if(this.groupListBox.SelectedIndex != -1)
				Response.Redirect("frmAddEditGroup.aspx?mode=Edit&Group=" + groupListBox.SelectedItem.Value);
		}

		private void btnDelete_Click(object sender, EventArgs e)
		{
			if(groupListBox.SelectedIndex != -1)
			{
				string group = groupListBox.SelectedItem.Value;
				this.DeleteGroupEmail = group;
				try
				{
					// A group that cannot be read shows an error instead of the dialog.
					delGroup = IMRemoteWrapper.GetGroup(group);
				}
				catch
				{
					ErrorText = string.Format("Failed to delete the group '{0}'", group);
					return;
				}

				ucYesNoDialog.Visible =true;

				ucYesNoDialog.TitleBarText = "Delete Group";

				ucYesNoDialog.Items.Clear();
				ucYesNoDialog.Items.Add(new ListItem("Group Name:", group));
				ucYesNoDialog.Items.Add(new ListItem(string.Format("Emails: {0}", delGroup.addresses.Length)));

	
			}
		}

		#endregion
		
		
		private void btnYes_Click(object sender, EventArgs e)
		{
			// Ignores the click unless a delete is pending.
			if(DeleteGroupEmail!=null &&DeleteGroupEmail!="" )
			{	
				string group = DeleteGroupEmail; 
				try
				{
					IMRemoteWrapper.DeleteGroup(group);
				}
				catch
				{
					ErrorText = string.Format("Failed to delete the group '{0}'", group);
				}
				// The dialog closes and the list reloads even after a failed delete. The pending
				// name is cleared, so a repeated Yes does nothing.
				ucYesNoDialog.Visible=false;
				FillGroupListBox();
				delGroup = null;
				DeleteGroupEmail ="";

			}
		}
	}
}
