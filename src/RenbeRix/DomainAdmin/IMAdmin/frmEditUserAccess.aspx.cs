/*
 * Shows every mail user of the current domain in a sortable grid, with a checkbox marking who
 * holds an instant-messaging account. Changes are applied to the IM server on save. Mail users, IM
 * users and a lookup of IM users by lower-case email are fetched lazily through private properties
 * and cached for the request. FillUserDataGrid joins the lists into a DataTable sorted by a
 * view-state column. btnSave_Click compares each row's checkbox with the lookup, adds or deletes
 * IM users, then drops the IM caches.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using CYBERAKT.WebControls.Navigation;

using RenbeRix.HelperClasses;

using EvbeDex.ZalsaNix.Remoting;
using RemoteIMInterface;
using EvbeDex.ZallaLio.Remoting;
using ZallaLio.RemoteInterface.DataClasses;

namespace RenbeRix.DomainAdmin.IMAdmin
{
	public class frmEditUserAccess : CustomPage
	{
		#region WebForm Control Definitions

		protected ASPnetMenu WinXpMenu;
		protected Label lblAltMenu;
		protected LinkButton btnSave;
		protected DataGrid userDataGrid;
	
		#endregion

		#region Web Page Attributes and Properties

		/// <summary>
		/// Each page instance starts with empty caches, so these lists are fetched at most once per
		/// request unless btnSave_Click resets the IM ones.
		/// </summary>
		DataTable usersDT = null;
		private UserData[] mailUsers = null;
		private User[] imUsers = null;
		private Hashtable imUserHT = null;

		private UserData[] MailUsers
		{
			get
			{
				if(this.mailUsers == null)
				{
					this.mailUsers = RemoteWrapper.ListUsers(Global.CurrentUser, Global.CurrentUser.domain);
				}

				return this.mailUsers;
			}
		}

		private User[] ImUsers
		{
			get
			{
				string domainName = Global.CurrentUser.domain;
				if(this.imUsers == null)
				{
					
					try
					{
						this.imUsers = IMRemoteWrapper.GetUsers(domainName);
					}
					catch(Exception ex)
					{
						// Errors other than a missing domain are rethrown unchanged.
						if(ex.Message.IndexOf("does not exist") == -1)
							throw;

						// A domain the IM server does not know yields an empty user list for this
						// request. The domain is then registered on the IM server using the mail
						// domain's server IP and port 6000.
						this.imUsers = new User[0];

						if(ex.Message.IndexOf("does not exist") != -1)
						{
							// Add the domain to the im server

							DomainSettingsData dsd = RemoteWrapper.GetDomainSettings(Global.CurrentUser, domainName);

							Domain dom = new Domain();
							dom.name = domainName;

							DomainSettings domSettings = new DomainSettings();
							domSettings.ip = dsd.serverIP;
							domSettings.port = 6000;

							IMRemoteWrapper.AddDomain(dom, domSettings);
							
							

						


						}

					}
				}


				return this.imUsers;
			}
		}

		private Hashtable ImUserHT
		{
			get
			{
				if(this.imUserHT == null)
				{
					this.imUserHT = new Hashtable();

					// Keys are trimmed and lower-cased so lookups ignore case and spaces. Two IM
					// users with the same key would make Hashtable.Add throw.
					foreach(User imUser in ImUsers)
						this.imUserHT.Add(imUser.EmailAddress.Trim().ToLower(), imUser);
				}
				return this.imUserHT;
			}
		}

		private string SortString
		{
			get
			{
				object str = ViewState["___sortstring"];
				if(str != null)
					return (string)str;
  
				return "lastname";
			}
			set
			{
				// Choosing the column that is already the ascending sort switches it to
				// descending. Any other choice gives ascending, so "lastname" becomes "lastname
				// desc", and a further click returns to "lastname".
				if(this.SortString.ToLower() == value.ToLower())
				{
					ViewState["___sortstring"] = value.ToLower() + " desc";
				}
				else
				{
					ViewState["___sortstring"] = value.ToLower();
				}
			}
		}
		#endregion

		#region PAGE LOADING
		private void Page_Load(object sender, EventArgs e)
		{
			MENU_Functions.BuildDynamicMenu(WinXpMenu, this, ref lblAltMenu);
			if(!IsPostBack)
			{
				FillUserDataGrid();
				Title = "Edit User IM Access";	
				TipText = "Control which users may use instant messaging";
			}
		}
		#endregion

		#region Web Form Designer generated code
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
			this.btnSave.Click += new EventHandler(this.btnSave_Click);
			this.userDataGrid.SortCommand += new DataGridSortCommandEventHandler(this.userDataGrid_SortCommand);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		#region METHODS
		private void FillUserDataGrid()
		{
			if(this.usersDT == null)
			{

				#region datatable setup
				this.usersDT = new DataTable("usersTable");

				this.usersDT.Columns.Add("IsEnabled", typeof(bool));
				this.usersDT.Columns.Add("FirstName");
				this.usersDT.Columns.Add("LastName");
				this.usersDT.Columns.Add("Email");
				#endregion

				foreach(UserData user in MailUsers)
				{
					DataRow row = this.usersDT.NewRow();

					// A mail user shows as enabled when an IM user exists with the same trimmed,
					// lower-case address.
					bool isImUser = ImUserHT.Contains(user.EmailAddress.Trim().ToLower());

					row["IsEnabled"] = isImUser;
					row["FirstName"] = user.firstName;
					row["LastName"] = user.lastName;
					row["Email"] = user.EmailAddress;
				
					this.usersDT.Rows.Add(row);

				
				}
			} // if(usersDT == null

			this.userDataGrid.Columns[0].FooterText = this.usersDT.Rows.Count + " row(s)";

			DataView sorted = this.usersDT.DefaultView;
            sorted.Sort = SortString;
			
			this.userDataGrid.DataSource = sorted;
			this.userDataGrid.DataBind();
		}

		#region Sorting

		private void userDataGrid_SortCommand(object source, DataGridSortCommandEventArgs e)
		{
			SortString = e.SortExpression;
			FillUserDataGrid();
		}
		
		#endregion

		#endregion

		#region BUTTON CLICKS
		private void btnSave_Click(object sender, EventArgs e)
		{
			foreach(DataGridItem row in this.userDataGrid.Items)
			{
				// Depends on the grid layout: the checkbox is the second control of the first
				// cell, and the email is the text of the fourth cell.
				CheckBox cb = (CheckBox)row.Cells[0].Controls[1];
				string emailAddress = row.Cells[3].Text.Trim().ToLower();

				
				if(cb.Checked)
				{
					// Only rows whose checkbox differs from the current IM state make a remote
					// call. Each failure overwrites ErrorText, so only the last failure is shown.
					if(!ImUserHT.Contains(emailAddress))
					{
						

						try
						{
							User user = new User();
				
							if(GetImUserCopy(emailAddress, ref user))
								IMRemoteWrapper.AddUser(user);
						}
						catch
						{
							ErrorText = string.Format("Failed to add IM access for '{0}'", emailAddress);
						}


					}
				}
				else
				{
					if(ImUserHT.Contains(emailAddress))
					{
						try
						{
							IMRemoteWrapper.DeleteUser(emailAddress);
						}
						catch
						{
							ErrorText = string.Format("Failed to remove IM access for '{0}'", emailAddress);
						}
					}
				}
				

			}

			// Clearing the caches makes later reads of ImUsers or ImUserHT fetch fresh data from
			// the IM server.
			imUserHT.Clear();
			imUserHT = null;
			
			this.imUsers = null;
			
			if(ErrorText.Length == 0)
				ResultSuccess = "User IM access has been saved.";

		}
		#endregion

		#region MISC
		/// <summary>
		/// Finds the mail user by trimmed, lower-case address and copies domain, name, user name,
		/// password and level into imUser. Returns false when none matches. The full name is
		/// trimmed, so "Ann" with no last name gives "Ann".
		/// </summary>
		private bool GetImUserCopy(string emailAddress, ref User imUser)
		{
			UserData mailUser = null;

			foreach(UserData mailUserLCV in MailUsers)
			{
				if(mailUserLCV.EmailAddress.Trim().ToLower() == emailAddress)
				{
					mailUser = mailUserLCV;
					break;
				}
			}

			if(mailUser == null)
				return false;


			imUser.domainName = mailUser.domain;

			imUser.fullName = string.Format("{0} {1}", mailUser.firstName, mailUser.lastName).Trim();
			imUser.username = mailUser.userName;
			imUser.password = mailUser.password;

			if(mailUser.securityFlags.IsDomainAdmin)
			{
				imUser.securityLevel = SecurityLevel.DomainAdministrator;

			}
			else
			{
				imUser.securityLevel = SecurityLevel.User;

			}


			return true;
		}

		#endregion


		}
}
