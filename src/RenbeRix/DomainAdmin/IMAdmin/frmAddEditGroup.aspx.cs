/*
 * Creates or edits an instant-messaging group whose name is a local part under the current user's
 * domain and whose members are email addresses typed one per line. On first load, the "mode" query
 * value chooses between an empty form and one filled from IMRemoteWrapper.GetGroup. Edit mode
 * makes the name read-only, and btnOK_Click later reads that flag to choose UpdateGroup over
 * AddGroup. Save and Cancel both return to frmGroupAdministration.aspx.
 */
using System;
using System.Collections;
using System.Text;
using System.Web.UI.WebControls;
using RenbeRix.HelperClasses;
using CYBERAKT.WebControls.Navigation;


using EvbeDex.ZalsaNix.Remoting;
using RemoteIMInterface;
using EvbeDex.ZallaLio.Utilities;


namespace RenbeRix.DomainAdmin.IMAdmin
{
	public class frmAddEditGroup : CustomPage
	{
		#region WebForm Control Definitions

		protected LinkButton btnOK;
		protected LinkButton btnCancel;
		protected LinkButton btnBack;
		protected TextBox txtEmails;
		protected ASPnetMenu WinXpMenu;
		protected Label lblAltMenu;
		protected EvbeDex.WebControls.ValidatedTextBox txtName;
		protected Panel pnlMain;
		#endregion

		#region Web Page Attributes and Properties

		#endregion

		#region PAGE LOADING
		private void Page_Load(object sender, EventArgs e)
		{
			// The menu is rebuilt on every request, postbacks included, while the form fields are
			// set up only on the first load.
			MENU_Functions.BuildDynamicMenu(WinXpMenu, this, ref lblAltMenu);
			if(!IsPostBack)
			{
				txtName.InvalidChars = new char[] {' '};
				string mode = "Add";
				string groupName = Request.QueryString["group"];

				if(Request.QueryString["mode"] != null)
					mode = Request.QueryString["mode"];
	
				Title = "Group Settings";	
				TipText = "From this page you can enter the group name (email address) that will receive the message and the list of instant message email addresses associated with the group.  Once a message is received to this group, it will be sent to the list provided.";

				// Any mode other than "edit", in any letter case, leaves the empty add form.
				if(mode.ToLower() == "edit")
				{
					
					txtName.Text = Request.QueryString["Group"];
					txtName.ReadOnly = true;
				
					StringBuilder groupEmailAddresses = new StringBuilder();
				
					
					Group groupInfo;

					try
					{
					
						// If the group cannot be loaded, the fields are disabled and OK is hidden,
						// so nothing can be saved under that name.
						groupInfo = IMRemoteWrapper.GetGroup(groupName);
					}
					catch
					{
						ErrorText = "Unknown Group: " + Server.HtmlEncode(groupName);
						txtName.Text = "";
						txtName.Enabled = false;
						txtEmails.Enabled = false;
						btnOK.Visible = false;
						return;

					}
								
				
					foreach(string emailAddr in groupInfo.addresses)
						groupEmailAddresses.Append(emailAddr + "\r\n");

					// Each address sits on its own line, and the trailing line break after the
					// last one is trimmed.
					txtEmails.Text = groupEmailAddresses.ToString().Trim();

				}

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
			this.btnOK.Click += new EventHandler(this.btnOK_Click);
			this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		#region BUTTON CLICKS
		private void btnCancel_Click(object sender, EventArgs e)
		{
			Response.Redirect("frmGroupAdministration.aspx");
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			try
			{
		
				txtName.Text = txtName.Text.Split('@')[0];
				string alias = txtName.Text + "@" + Global.CurrentUser.domain;

			
				if(!Parser.VerifyEmail(alias))
				{
					ErrorText = "Invalid Group Name";
					return;
				}


				try
				{
					ArrayList addresses = new ArrayList();
					ArrayList invalids = new ArrayList();

					// Splitting on '\n' leaves a '\r' that Trim removes. Blank lines are skipped,
					// and duplicate lines stay as separate entries.
					foreach(string emailAddr in txtEmails.Text.Split('\n'))
					{
						string addr = emailAddr.Trim();

						if(addr.Length > 0)
						{
							// The comparison ignores case, so the group's own alias in any casing
							// stops the save at once.
							if(string.Compare(addr, alias, true) == 0)
							{
								ErrorText = "Groups cannot include themselves.";
								return;
							}

							if(Parser.VerifyEmail(addr))
								addresses.Add(addr);
							else
								invalids.Add(addr);
						}
					}

			

					// Nothing is saved while any line is invalid. All invalid lines are listed
					// together, one per HTML line.
					if(invalids.Count == 0)
					{
						if(addresses.Count > 0)
						{
				
							Group groupInfo = new Group();
							
						
							groupInfo.addresses = (string[])addresses.ToArray(typeof(string));
							groupInfo.name = txtName.Text;
							groupInfo.domainName = Global.CurrentUser.domain;
							groupInfo.access = GroupAccess.Everyone;

							// The read-only name, restored on postback, marks edit mode: an
							// existing group is updated in place, otherwise a new one is added.
							if(txtName.ReadOnly)
								IMRemoteWrapper.UpdateGroup(groupInfo);
							else
								IMRemoteWrapper.AddGroup(groupInfo);

							Response.Redirect("frmGroupAdministration.aspx");
						}
						else
						{
							ErrorText = "You must have at least one address in the group to save.";
						}

					}
					else
					{
						StringBuilder sbError = new StringBuilder();
						sbError.Append("The following email address are invalid:<br>");

						foreach(string invalidEmail in invalids)
						sbError.Append(invalidEmail + "<br>");

						ErrorText = sbError.ToString();
					}
				}
				catch(Exception ex)
				{
					// A remote error mentioning "address is taken" is shown as a name clash. Any
					// other error is logged and reported as a plain failure.
					if(ex.Message.ToString().ToLower().IndexOf("address is taken") > -1)
					{
						ErrorText = "The address of the group you are trying to add is already taken.";
					}
					else
					{
					    Utility.LogError(ex, "Failed to save the group");

						ErrorText = "Failed to save.";

					}

				}
			}
			catch
			{
			

			}
		}

	
		#endregion 

	
	}
}
