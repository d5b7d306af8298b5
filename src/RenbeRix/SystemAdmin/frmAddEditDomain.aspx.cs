/*
 * Runs a wizard that either creates a mail domain or edits an existing one, depending on whether
 * the query string carries a domain name. On the first request Page_Load fills the IP list, then
 * fills the form from either the stored settings or the global defaults. btnNext_Click checks each
 * step and btnBack_Click goes back one step; both move through CurrentPageMode, which shows one
 * panel and keeps the current step in ViewState. Nothing is written until btnOK_Click, which
 * copies the form into a settings object through FillSettings and sends it through RemoteWrapper,
 * along with any admin user or rename. EditMode and OriginalDomainPath also live in ViewState, so
 * postbacks still know the mode and the path to compare against.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using EvbeDex.ZallaLio.Remoting;
using EvbeDex.WebControls;
using ZallaLio.RemoteInterface.DataClasses;
using RenbeRix.HelperClasses;
using ZallaLio.Config;

// This page will allow a user to either edit the existing settings of a domain,
// or to add a new domain
namespace RenbeRix.SystemAdmin
{	
	/// <summary>
	/// Code-behind for the add/edit domain page; every remote call here passes Global.CurrentUser
	/// as its first argument.
	/// </summary>
	public class frmAddEditDomain : CustomPage
	{
		/// <summary>
		/// Wizard steps in the order they are shown: NameIP, then AdminChange when editing or
		/// AdminCreate when adding, then Numbers, then Checks, which is the only step that shows
		/// the save button.
		/// </summary>
		public enum PageModes
		{
			NameIP,
			AdminChange,
			AdminCreate,
			Numbers,
			Checks
		}


		#region Web Form Designer generated code
		/// <summary>
		/// Wires the button and Load handlers before the base Init runs; Page_Load and the button
		/// handlers are reached only through this wiring.
		/// </summary>
		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		#endregion

		/// <summary>
		/// The Click of btnSave is routed to btnOK_Click; btnOK itself gets no handler here.
		/// </summary>
		private void InitializeComponent()
		{
			this.btnBack.Click +=new EventHandler(btnBack_Click);
			this.btnNext.Click +=new EventHandler(btnNext_Click);
			this.btnSave.Click +=new EventHandler(btnOK_Click);
			this.btnCancel.Click +=new EventHandler(btnCancel_Click);
			
			this.Load +=new EventHandler(Page_Load);
		}

		/// <summary>
		/// Shows the correct data on the page
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
			// Any failure while building the menu or loading data is logged and replaced by a
			// general message, and the page stays in whatever state it had reached.
			try
			{
				HelperClasses.MENU_Functions.BuildAdminMenu(WinXpMenu, this);
                
				// Setup runs only on the first request; on postbacks the step comes back from
				// ViewState and the controls keep their posted values.
				if (!IsPostBack)
				{					
					// by default have the page check what mode to show first
					this.CurrentPageMode = PageModes.NameIP;
					
					// set the tip text
					this.TipText = "This wizard will walk you through the steps of adding a domain to ZallaLio. Please fill out all of the information requested completely and accurately. The information found in the ‘help’ can guide you when filling out the fields should you encounter problems. Please note that no changes will be saved until you have completed the wizard.";

					// set invalid chars on domain name textbox
					this.txtDomainName.RequiredChars = new char[]{'.'};

					// A non-empty domain query value selects edit mode; EditMode has to be set
					// before PopulateIPs, which reads it to decide whether to offer Unassigned.
					this.EditMode = (this.CurrentDomain != null && this.CurrentDomain.Length > 0);
					
					this.PopulateIPs();

					if (this.EditMode)
					{						
						// Only edit mode lists the existing users, because AdminChange is the only
						// step that lets an existing user be picked as primary admin.
						this.PopulateUsers();
						this.ShowDomainSettings(this.CurrentDomain);
					}
					else
					{
						this.ShowDefaults();
					}
				}
			}
			catch(Exception x)
			{
				Utility.LogError(x, "in pageload of frmManageDomains.aspx");
				this.ErrorText = "Unable to access this page.";				
			}
		}

		private void btnNext_Click(object sender, EventArgs e)
		{
			switch(this.CurrentPageMode)
			{
				// First step: the name and ports must pass their validators, and the chosen IP
				// must not be Unassigned, an item that PopulateIPs adds only in edit mode.
				case PageModes.NameIP:
					// do some input validation
					if(!this.VerifyInput( this.txtDomainName, this.txtPortIMAP, this.txtPortSMTP, this.txtPortPOP) )
						return;

					// check to make sure an IP address was assigned to the domain
					if(this.lstIPs.SelectedValue == "Unassigned")
					{
						this.ErrorText = "You must assign an ip address to the domain before continuing.";
						return;
					}

					// determine which step to lead to next
					if(this.EditMode)
					{						
						this.CurrentPageMode = PageModes.AdminChange;
					}
					else		// if creating a domain then looks different 
					{
						// For a new domain the path is proposed from the typed name, so going
						// back, changing the name and pressing Next again overwrites any path
						// typed earlier.
						this.txtDomainPath.Text = RemoteWrapper.GetDefaultDomainPath(Global.CurrentUser, this.txtDomainName.Text);
						this.CurrentPageMode = PageModes.AdminCreate;
					}

					break;

				// Editing: when a new admin is to be made instead of an existing user chosen, its
				// name and password must validate, and the name must not match any user already in
				// lstDomainAdmin.
				case PageModes.AdminChange:
					// validate input
					if(!rbUseExistingUser.Checked && !this.VerifyInput(this.txtAdminEditUserName, this.txtAdminEditPassword))
						return;

					// make sure the username doesn't already exist
					if(!rbUseExistingUser.Checked)
					{
						// Both sides are lowercased, so typing 'Admin' is refused when a user
						// 'admin' is already listed.
						string test = this.txtAdminEditUserName.Text.ToLower();
						foreach(ListItem l in this.lstDomainAdmin.Items)
						{
							if(l.Text.ToLower() == test)
							{
								this.ErrorText = "The username you have entered already exists.";
								return;
							}
						}
					}
							
					this.CurrentPageMode = PageModes.Numbers;

					break;
				
				case PageModes.AdminCreate:
					// validate input
					if(!this.VerifyInput(this.txtAdminNewUserName, this.txtAdminNewPassword))
						return;
							
					this.CurrentPageMode = PageModes.Numbers;
					break;
                
				// Only these six limit fields are validated here; txtMaxLists and the list command
				// address are not, so a non-numeric max-lists value shows up only when
				// FillSettings converts it at save time.
				case PageModes.Numbers:
					// validate input
					if(!this.VerifyInput(this.txtMaxDomainSize, this.txtMaxMailboxUsers, this.txtMaxAliases, this.txtMaxDomainAliases, this.txtMaxMessageSize, this.txtMaxRecipients))
						return;

					this.CurrentPageMode = PageModes.Checks;
					break;
			}
		}

		/// <summary>
		/// Each case undoes the matching Next; NameIP has no case because Back is hidden on that
		/// step.
		/// </summary>
		private void btnBack_Click(object sender, EventArgs e)
		{
			switch(this.CurrentPageMode)
			{
				case PageModes.AdminChange:
					this.CurrentPageMode = PageModes.NameIP;
					break;
				case PageModes.AdminCreate:
					this.CurrentPageMode = PageModes.NameIP;
					break;
				case PageModes.Numbers:
					// Numbers returns to whichever admin step fits the current mode.
					if(this.EditMode)
					{						
						this.CurrentPageMode = PageModes.AdminChange;
					}
					else		// if creating a domain then looks different 
					{
						this.CurrentPageMode = PageModes.AdminCreate;
					}
					break;
				case PageModes.Checks:
					this.CurrentPageMode = PageModes.Numbers;
					break;
			}
		}

		private void PopulateIPs()
		{
			this.lstIPs.Items.Clear();

			int ipCount = 0;
			System.Net.IPAddress[] ips = RemoteWrapper.GetIPs(Global.CurrentUser);
			
			// don't show this when adding a domain.
			if(this.EditMode)
			{
				// Unassigned is index 0 in edit mode only; ShowDomainSettings removes it again
				// once another entry is selected.
				this.lstIPs.Items.Add("Unassigned");
				ipCount++;
			}
			
			// loopback is obviously supported all of the time
			this.lstIPs.Items.Add("127.0.0.1");

			// if there is more than the 127.0.0.1 ip
			if(ips.Length > 0)
			{
				foreach(System.Net.IPAddress ip in ips)
				{
					this.lstIPs.Items.Add(ip.ToString());				
				}

				// ipCount grows by one only once, however many addresses came back, so the
				// selection lands on the first server address if there is one and on loopback
				// otherwise.
				ipCount++;
			}

			// try to set the intial selection
			this.lstIPs.SelectedIndex = ipCount;
		}

		/// <summary>
		/// Gets or sets the current page mode than changes what settings are visisble on the page
		/// </summary>
		public PageModes CurrentPageMode
		{
			get
			{
				// No stored step means the first request or lost ViewState, and the getter then
				// falls back to NameIP.
				object o = this.ViewState["___CurrentPageMode"];

				if(o != null)
				{
					return (PageModes)o;
				}

				return PageModes.NameIP;
			}

			// Every panel and Save are hidden, and Back and Next are shown, before the switch, so
			// each case only turns on what its own step needs.
			set
			{
				// hide the panels
				pnlAdminChange.Visible = false;
				pnlAdminCreate.Visible = false;
				pnlNameIP.Visible = false;				
				pnlNumbers.Visible = false;
				pnlChecks.Visible = false;
				btnSave.Visible = false;

				btnBack.Visible = true;
				btnNext.Visible = true;

				switch(value)
				{
					case PageModes.NameIP:
						this.Title = "General Domain Information";
						this.TipText = "This wizard will walk you through the steps of adding a domain to ZallaLio. Please fill out all of the information requested completely and accurately. The information found in the ‘help’ can guide you when filling out the fields should you encounter problems. Please note that no changes will be saved until you have completed the wizard.";
						// The first step has nothing to go back to, so Back is hidden there.
						this.btnBack.Visible = false;
						this.pnlNameIP.Visible = true;
						break;
					case PageModes.AdminChange:
						this.Title = "Domain Admin Information";
						this.TipText = "The Domain Admin is the primary person responsible for maintaining mail and mail accounts for the domain. This user will have permissions to add other users to this site, as well as make changes to the way the domain receives email, including spam checking and content filtering.  You may create additional users with an “admin” level, but this will be the “primary admin” for the domain.  All users that you create are also “mailboxes”, so they will receive email as user@domain.com.";
						this.pnlAdminChange.Visible = true;
						break;
					case PageModes.AdminCreate:
						this.Title = "Domain Admin Information";
						this.TipText = "The Domain Admin is the primary person responsible for maintaining mail and mail accounts for the domain. This user will have permissions to add other users to this site, as well as make changes to the way the domain receives email, including spam checking and content filtering.  You may create additional users with an “admin” level, but this will be the “primary admin” for the domain.  All users that you create are also “mailboxes”, so they will receive email as user@domain.com.";
						this.pnlAdminCreate.Visible = true;					
						break;
					case PageModes.Numbers:
						this.Title = "Domain Limits";
						this.TipText = "The domain limits are settings you wish the domain to abide by.  Defaults for these settings can be configured in the Domain Defaults page listed under the Config menu. Setting the defaults would allow you to quickly bypass this page and apply the same settings to each new account that is created.<br><br>* denotes a field that can be set to unlimited by using a value of 0.";
						this.pnlNumbers.Visible = true;
						break;
					case PageModes.Checks:
						this.Title = "Domain Admin Menu Options";
						this.TipText = "The domain admin menu options allow you to enable or disable certain features end-users who have admin access will see when they log into the Web Interface.";
						this.pnlChecks.Visible = true;

						// Checks is the last step: Next is replaced by Save, which triggers
						// btnOK_Click.
						this.btnNext.Visible = false;
						this.btnSave.Visible = true;
						break;
				}

				// Stored last, so the step survives postbacks and the getter returns it to the
				// next Next or Back click.
				this.ViewState["___CurrentPageMode"] = value;
			}
		}

		/// <summary>
		/// Gets the domain specified in the querystring
		/// </summary>
		private string CurrentDomain
		{
			get
			{
				// Null when the query has no domain key, which Page_Load treats as add mode.
				return Request.QueryString["domain"];
			}
		}

		/// <summary>
		/// Gets or sets whether the user is creating a new domain or editing an existing one
		/// </summary>
		private bool EditMode
		{
			get
			{
				try
				{
					// Convert.ToBoolean gives false for a missing entry, and the catch also
					// returns false for a value it can't convert, so add mode is the fallback.
					return Convert.ToBoolean(this.ViewState["EditMode"]);
				}
				catch
				{
					return false;
				}
			}

			set
			{
				this.ViewState["EditMode"] = value;
			}
		}

		/// <summary>
		/// Gets or sets the original domain path that was obtained when the domain was loaded
		/// </summary>
		private string OriginalDomainPath
		{
			get
			{
				// Empty until ShowDomainSettings records the loaded path; btnOK_Click compares the
				// path box against it to decide whether UpdateDomain is needed.
				object o = this.ViewState["__OriginalDomainPath"];

				if(o != null)
				{
					return (string)o;
				}

				return string.Empty;
			}

			set
			{
				this.ViewState["__OriginalDomainPath"] = value;
			}
		}

		/// <summary>
		/// Displays the settings for a specific domain
		/// </summary>
		/// <param name="domainName">The domain name to load</param>
		private void ShowDomainSettings(string domainName)
		{			
			// get the settings
			DomainSettingsData ds = RemoteWrapper.GetDomainSettings(Global.CurrentUser, domainName);
						
			// get the primary admin
			UserData pdaUser = RemoteWrapper.GetPrimaryDomainAdmin(Global.CurrentUser, this.CurrentDomain);
			
			// The domain record supplies the path, which is kept both in the text box and in
			// ViewState for the later comparison.
			DomainData domain = RemoteWrapper.GetDomain(Global.CurrentUser, this.CurrentDomain);
			this.OriginalDomainPath = domain.path;



			// PAGE USER INTERFACE
			this.txtDomainPath.Text = domain.path;

			// set the name
			this.txtDomainName.Text = this.CurrentDomain;
			
			// show selected ip
			Utility.SetComboBoxValue(this.lstIPs, ds.serverIP, false, true);			

			// if a different ip is found then it doesn't exist.  Remove this item.
			if(lstIPs.SelectedIndex != 0 && lstIPs.Items[0].Value == "Unassigned")
			{
				// Unassigned stays only while it is the selected item; once the stored IP selects
				// another entry, Unassigned is removed so it cannot be picked again.
				lstIPs.Items.RemoveAt(0);
			}

			// show selected primary admin
			Utility.SetComboBoxText(this.lstDomainAdmin, pdaUser.userName, false, true);			

			// show enabled setting
			this.chkEnabled.Checked = !ds.isEnabled;




			// SETTINGS INTERFACE
			
			// load settings page
			this.txtPortSMTP.Text = ds.smtpPort.ToString();
			this.txtPortSMTPAlt.Text = ds.altSmtpPort.ToString();
			this.txtPortPOP.Text = ds.popPort.ToString();
			this.txtPortIMAP.Text = ds.imapPort.ToString();

			// load limits
			this.txtMaxDomainSize.Text = Convert.ToString(ds.maxSize / 1024);
			this.txtMaxMailboxUsers.Text = ds.maxUsers.ToString();
			this.txtMaxAliases.Text = ds.maxAliases.ToString();
			this.txtMaxMessageSize.Text = ds.maxMessageSize.ToString();
			this.txtMaxRecipients.Text = ds.maxRecipients.ToString();
			
			this.chkAllowDomainAliases.Checked = ds.showDomainAliasMenu;
			this.txtMaxDomainAliases.Text = ds.maxDomainAliases.ToString();
			this.txtMaxLists.Text = ds.maxLists.ToString();
			this.txtMailListCommandAddress.Text = ds.listCommandAddress;

			// load checks
			this.chkSMTPAuthentication.Checked = ds.requireSmtpAuthentication;
			this.chkAllowDomainAliases.Checked = ds.showDomainAliasMenu;
			this.chkShowSpam.Checked = ds.showSpamMenu;
			this.chkShowContentFiltering.Checked = ds.showContentFilteringMenu;
			this.chkShowEnableStatistics.Checked = ds.showStatsMenu;
			this.chkShowListMenu.Checked = ds.showListMenu;
			this.chkShowIMMenu.Checked = ds.showIMMenu;
		}

		/// <summary>
		/// Shows the default server global settings if creating a new domain
		/// </summary>
		private void ShowDefaults()
		{
			// get the defaults
			DomainDefaultSettings gmsd = RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser).DomainDefaultSettings;
			
			// chkEnabled holds the inverse of isEnabled everywhere on this page
			// (ShowDomainSettings and FillSettings negate it too), so a new domain starts
			// unchecked and is saved as enabled.
			this.chkEnabled.Checked = false;
			this.chkSMTPAuthentication.Checked = gmsd.SmtpAuthenticationRequired;
			
			// load defaults
			this.txtPortSMTPAlt.Text = gmsd.AltSmtpPort.ToString();
			this.txtPortSMTP.Text = gmsd.SmtpPort.ToString();
			this.txtPortPOP.Text = gmsd.PopPort.ToString();
			this.txtPortIMAP.Text = gmsd.ImapPort.ToString();
			// Sizes are shown divided by 1024 with integer division, and FillSettings multiplies
			// by 1024 again; for example 51200 shows as 50 and saves as 51200, while 51300 also
			// shows as 50 and would save back as 51200.
			this.txtMaxDomainSize.Text = Convert.ToString(gmsd.MaxDomainSize / 1024);
			this.txtMaxMailboxUsers.Text = gmsd.MaxUsers.ToString();
			this.txtMaxAliases.Text = gmsd.MaxAliases.ToString();
			this.txtMaxMessageSize.Text = gmsd.MaxMessageSize.ToString();
			this.txtMaxRecipients.Text = gmsd.MaxRecipients.ToString();
			this.txtMaxDomainAliases.Text = gmsd.MaxDomainAliases.ToString();
			this.txtMaxLists.Text = gmsd.MaxLists.ToString();
			
			this.chkAllowDomainAliases.Checked = gmsd.ShowDomainAliasMenu;
			this.chkShowSpam.Checked = gmsd.ShowSpamMenu;
			this.chkShowContentFiltering.Checked = gmsd.ShowContentFilteringMenu;
			this.chkShowEnableStatistics.Checked = gmsd.ShowDomainReports;
			this.chkShowListMenu.Checked = gmsd.ShowListMenu;
			this.chkShowIMMenu.Checked = gmsd.ShowIMMenu;
		}

		/// <summary>
		/// Populates the input from the fields onto the settings object
		/// </summary>
		/// <param name="settings"></param>
		private void FillSettings(DomainSettingsData settings)
		{	
			// SETTINGS INTERFACE
			settings.isEnabled = !this.chkEnabled.Checked;
			// Next on the first step refuses Unassigned, and Save is reachable only through Next,
			// so this holds loopback or a listed server address.
			settings.serverIP = this.lstIPs.SelectedValue;
			// Convert.ToInt32 throws on text that is not an integer; both callers catch that and
			// report an error instead of saving.
			settings.imapPort = Convert.ToInt32(this.txtPortIMAP.Text);
			settings.popPort = Convert.ToInt32(this.txtPortPOP.Text);
			settings.smtpPort = Convert.ToInt32(this.txtPortSMTP.Text);
			settings.altSmtpPort = Convert.ToInt32(this.txtPortSMTPAlt.Text);
			settings.maxMessageSize = Convert.ToInt32(this.txtMaxMessageSize.Text);
			settings.maxRecipients = Convert.ToInt32(this.txtMaxRecipients.Text);
			settings.maxSize = Convert.ToInt32(this.txtMaxDomainSize.Text) * 1024;
			settings.maxUsers = Convert.ToInt32(this.txtMaxMailboxUsers.Text);
			settings.maxAliases = Convert.ToInt32(this.txtMaxAliases.Text);
			settings.maxDomainAliases = Convert.ToInt32(this.txtMaxDomainAliases.Text);
			settings.maxLists = Convert.ToInt32(this.txtMaxLists.Text);
			settings.listCommandAddress = this.txtMailListCommandAddress.Text;
			settings.requireSmtpAuthentication = this.chkSMTPAuthentication.Checked;
			settings.showDomainAliasMenu = this.chkAllowDomainAliases.Checked;
			settings.showSpamMenu = this.chkShowSpam.Checked;
			settings.showContentFilteringMenu = this.chkShowContentFiltering.Checked;
			settings.showStatsMenu = this.chkShowEnableStatistics.Checked;
			settings.showListMenu = this.chkShowListMenu.Checked;
			settings.showIMMenu = this.chkShowIMMenu.Checked;
		}

		/// <summary>
		/// Fills the primary users list
		/// </summary>
		private void PopulateUsers()
		{
			// Each item shows the user name and carries the email address as its value;
			// btnOK_Click splits that value at '@' to get the name back.
			UserData[] users =  RemoteWrapper.ListUsers(Global.CurrentUser, CurrentDomain);

			foreach(UserData domain in users)
			{
				this.lstDomainAdmin.Items.Add(new ListItem(domain.UserName, domain.EmailAddress));
			}
		}
        
		/// <summary>
		/// Saves the wizard. In edit mode it updates the existing domain's settings, sets the
		/// primary admin, and renames or moves the domain if needed. In add mode it creates the
		/// domain, its admin, and then its settings. It redirects to the domain list only when no
		/// error was recorded.
		/// </summary>
		private void btnOK_Click(object sender, System.EventArgs e)
		{    			
			if(EditMode)
			{
				DomainSettingsData ds;
				
				// get the current settings
				try
				{
					// Settings are read fresh and only the fields FillSettings sets are changed,
					// so every other field goes back to the server as it was read.
					ds = RemoteWrapper.GetDomainSettings(Global.CurrentUser, CurrentDomain);
				}
				catch
				{
					this.ErrorText = "Invalid Domain: " + HttpUtility.HtmlEncode(CurrentDomain);
					return;
				}

				// try to fill in the new settings
				try
				{
					this.FillSettings(ds);
				}
				catch
				{
					// A conversion failure stops the save before any remote write, so nothing is
					// changed.
					this.ErrorText = "Invalid input.  Your settings were not saved.";
					return;
				}			
				
				// set domain settings
				if(!rbCreatePrimaryUser.Checked)
				{                    					                    
					RemoteWrapper.SetPrimaryDomainAdmin(Global.CurrentUser, CurrentDomain, this.lstDomainAdmin.SelectedValue.Split('@')[0]);
				}
				// create the new user
				else
				{
					// specify what type of user this is
					UserData update = new UserData(SecurityFlagsData.BasicDomainAdmin, (txtAdminEditFirstName.Text + " " + txtAdminEditLastName.Text).Trim(), this.txtAdminEditUserName.Text, CurrentDomain, txtAdminEditPassword.Text, ZallaLio.Config.Security.UserServicePermissions.All);
					// If the new user can't be added or made primary, the method returns before
					// the domain settings or the name are saved.
					try
					{
						RemoteWrapper.AddUser(Global.CurrentUser, CurrentDomain, update);
						RemoteWrapper.SetPrimaryDomainAdmin(Global.CurrentUser, CurrentDomain, update.userName);
					}
					catch(Exception x)
					{
						Utility.LogError(x, "failed to create the primary domain admin");
						this.ErrorText = "Failed to create the admin user.  Your settings were not saved.";
						return;
					}
				}

				// SetDomainSettings runs first; any exception from it, or one escaping the rename
				// block, is logged and reported as an ip:port binding failure, and the rename is
				// skipped.
				try
				{
					// always set most of the domain settings
					RemoteWrapper.SetDomainSettings(Global.CurrentUser, CurrentDomain, ds);
					
					// if the name or path of the domain has changed then save that
					if(this.txtDomainName.Text.ToLower() != CurrentDomain.ToLower() || this.txtDomainPath.Text.ToLower() != this.OriginalDomainPath.ToLower())
					{
						// The comparisons ignore case, so changing only the letter case of the
						// name or path does not call UpdateDomain.
						try
						{
							// After a successful rename the redirect uses endResponse false, so
							// the request finishes normally, and it passes the new name as
							// reloaddomain.
							RemoteWrapper.UpdateDomain(Global.CurrentUser, this.CurrentDomain, new DomainData(this.txtDomainName.Text, this.txtDomainPath.Text));

							// move to the settings page
							Response.Redirect("frmManageDomains.aspx?hideresult=true&reloaddomain=" + this.txtDomainName.Text, false);
						}
						catch(Exception x)
						{
							// A message containing "already" is taken as a name clash and shown to
							// the user; any other error is logged and reported generally.
							if(x.Message.ToLower().IndexOf("already") > -1)
							{
								this.ErrorText = string.Format("Cannot rename the domain '{0}' to '{1}' as another domain already exists by that name.", HttpUtility.HtmlEncode(this.CurrentDomain), HttpUtility.HtmlEncode(this.txtDomainName.Text));
							}
							else
							{
								Utility.LogError(x, "Failed a call to RemoteWrapper.UpdateDomain");
								this.ErrorText = "Failed to update this domain's name and/or path.";
							}
						}
					}
				}
				catch(Exception x)
				{
					Utility.LogError(x, "failed to set domain settings");
					this.ErrorText = "The ip:port could not be bound to.  It is either already in use or it does not exist.";
				}
			}
			// then adding a new domain
			else
			{				
				// Steps run in order: create the domain, create the admin, make it primary, then
				// overwrite the settings the domain was given on creation. A failure in a later
				// step does not undo the earlier ones.
				try
				{
					// create the new domain
					DomainData domain = new DomainData(this.txtDomainName.Text);
					domain.path = this.txtDomainPath.Text;
					RemoteWrapper.AddDomain(Global.CurrentUser, domain);
						
					// create the domain admin
					try
					{
						UserData admin = new UserData(SecurityFlagsData.BasicDomainAdmin, (txtAdminNewFirstName.Text + " " + this.txtAdminNewLastName.Text).Trim(), this.txtAdminNewUserName.Text, this.txtDomainName.Text, this.txtAdminNewPassword.Text, ZallaLio.Config.Security.UserServicePermissions.All);
						RemoteWrapper.AddUser(Global.CurrentUser, this.txtDomainName.Text, admin);
			
						// set the domain admin
						try
						{
							// add this user to the domain admins list for the domain
							RemoteWrapper.SetPrimaryDomainAdmin(Global.CurrentUser, admin.domain, admin.userName);	
						}
						catch
						{
							// Setting ErrorText here does not stop the settings step, but it does
							// block the final redirect.
							this.ErrorText = "Failed to set the user as an admin.";	
						}
					}
					catch(Exception)
					{				
						// An admin failure does not skip the settings step, so the domain can
						// still get its settings without an admin.
						this.ErrorText = "Failed to create the admin user";
					}

					// add more settings
					try
					{
						// get the default settings that are auto created on addition
						DomainSettingsData ds = RemoteWrapper.GetDomainSettings(Global.CurrentUser, domain.name);
						// error records failures in the settings step; admin failures show only
						// through ErrorText, which is why the redirect checks both.
						bool error = false;

						// load the users preferences
						try
						{
							// apply the new settings
							this.FillSettings(ds);
			
							// save the settings
							try
							{
								RemoteWrapper.SetDomainSettings(Global.CurrentUser, domain.name, ds);
							}
							catch(Exception x)
							{
								this.ErrorText = "The ip:port could not be bound to.  It is either already in use or it does not exist.";
								Utility.LogError(x, "ip:port binding failed");
								error = true;
							}
						}
						catch(Exception x)
						{									
							Utility.LogError(x, "domain creation failed (" + this.txtDomainName.Text + ")");
							
							// Joins with an earlier message; for example "Failed to set the user
							// as an admin." becomes "Failed to set the user as an admin
							// and<br>failed to save the domain settings."
							if(this.ErrorText != string.Empty)
							{
								if(this.ErrorText.EndsWith("."))
									this.ErrorText = this.ErrorText.Substring(0, this.ErrorText.Length - 1);
								this.ErrorText += " and<br>failed to save the domain settings.";
							}
							else
								this.ErrorText = "Failed to save the domain settings.";
							
							error = true;
						}

						// if we did not have an error go to domain manage page
						if(!error && (this.ErrorText == null || this.ErrorText.Length == 0))
							Response.Redirect("frmManageDomains.aspx", false);						
					}
					catch
					{
						// Reached when reading the new domain's settings fails; failures in
						// FillSettings and SetDomainSettings are handled inside.
						this.ErrorText = "Failed to set some of the domain settings.";					
					}
				}
				catch(ZallaLio.Config.Exceptions.SystemLimitExceededException)
				{
					// Only building the DomainData and AddDomain can reach these handlers, because
					// every later step has its own catch-all.
					this.ErrorText = "You have reached the maximum number of domains that your license allows. Please contact EvbeDex to learn how to increase the number of domains you can run concurrently.";
				}
				catch(Exception x)
				{
					// A message containing "already exists" is shown as a duplicate name; anything
					// else is logged and reported with the HTML-encoded name.
					if(x.Message.ToLower().IndexOf("already exists") > -1)
					{
						this.ErrorText = "Please choose another domain name as a domain already exists with that name.";
					}
					else
					{
						Utility.LogError(x, "failed to add domain");
						this.ErrorText = "Failed to add domain '" + HttpUtility.HtmlEncode(this.txtDomainName.Text) + "'";
					}
				}
			}
			
		}

		/// <summary>
		/// Leaves without saving; this Redirect call ends the response, unlike the redirects in
		/// btnOK_Click.
		/// </summary>
		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			Response.Redirect("frmManageDomains.aspx");
		}

		/// <summary>
		/// Controls bound by name to the page markup; their values survive postbacks, which the
		/// wizard relies on because the form is filled only on the first request.
		/// </summary>
		protected EvbeDex.WebControls.ValidatedTextBox txtDomainName;
		protected EvbeDex.WebControls.ValidatedTextBox txtPortSMTP;
		protected EvbeDex.WebControls.ValidatedTextBox txtPortPOP;
		protected EvbeDex.WebControls.ValidatedTextBox txtPortIMAP;
		protected EvbeDex.WebControls.ValidatedTextBox txtMaxMailboxUsers;
		protected System.Web.UI.WebControls.CheckBox chkShowSpam;
		protected System.Web.UI.WebControls.CheckBox chkShowContentFiltering;
		protected System.Web.UI.WebControls.CheckBox chkShowEnableStatistics;
		protected EvbeDex.WebControls.ValidatedTextBox txtMaxAliases;	
		protected System.Web.UI.WebControls.RadioButton rbUseExistingUser;
		protected System.Web.UI.WebControls.RadioButton rbCreatePrimaryUser;
		protected System.Web.UI.WebControls.TextBox Textbox2;
		protected System.Web.UI.WebControls.TextBox txtAdminCreate;
		protected System.Web.UI.WebControls.TextBox txtAdminCreateFirstName;
		protected System.Web.UI.WebControls.TextBox txtAdminCreateLastName;
		protected EvbeDex.WebControls.ValidatedTextBox txtAdminNewUserName;
		protected System.Web.UI.WebControls.TextBox txtAdminNewFirstName;
		protected System.Web.UI.WebControls.TextBox txtAdminNewLastName;
		protected EvbeDex.WebControls.ValidatedTextBox txtAdminNewPassword;
		protected EvbeDex.WebControls.ValidatedTextBox txtAdminEditUserName;
		protected EvbeDex.WebControls.ValidatedTextBox txtAdminEditPassword;
		protected System.Web.UI.WebControls.TextBox txtAdminEditFirstName;
		protected System.Web.UI.WebControls.TextBox txtAdminEditLastName;
		protected System.Web.UI.WebControls.CheckBox chkAllowDomainAliases;
		protected EvbeDex.WebControls.ValidatedTextBox txtMaxDomainAliases;
		protected EvbeDex.WebControls.ValidatedTextBox txtMaxMessageSize;
		protected EvbeDex.WebControls.ValidatedTextBox txtMaxRecipients;
		protected System.Web.UI.WebControls.DropDownList lstIPs;
		protected System.Web.UI.WebControls.DropDownList lstDomainAdmin;
		protected System.Web.UI.WebControls.CheckBox chkSMTPAuthentication;
		protected System.Web.UI.WebControls.Panel pnlNameIP;
		protected System.Web.UI.WebControls.Panel pnlAdminChange;
		protected System.Web.UI.WebControls.Panel pnlAdminCreate;
		protected System.Web.UI.WebControls.Panel pnlNumbers;
		protected System.Web.UI.WebControls.Panel pnlChecks;
		protected System.Web.UI.WebControls.LinkButton btnSave;
		protected System.Web.UI.WebControls.LinkButton btnBack;
		protected System.Web.UI.WebControls.LinkButton btnNext;
		protected EvbeDex.WebControls.ValidatedTextBox txtDomainPath;
		protected System.Web.UI.WebControls.CheckBox chkShowListMenu;
		protected EvbeDex.WebControls.ValidatedTextBox txtMaxLists;
		protected EvbeDex.WebControls.ValidatedTextBox txtMailListCommandAddress;
		protected System.Web.UI.WebControls.LinkButton btnCancel;
		protected System.Web.UI.WebControls.LinkButton btnOK;
		protected EvbeDex.WebControls.ValidatedTextBox txtPortSMTPAlt;
		protected System.Web.UI.WebControls.CheckBox chkEnabled;
		protected EvbeDex.WebControls.ValidatedTextBox txtMaxDomainSize;
		protected EvbeDex.WebControls.ValidatedTextBox txtMaxIMUsers;
		protected System.Web.UI.WebControls.CheckBox chkShowIMMenu;
		protected CYBERAKT.WebControls.Navigation.ASPnetMenu WinXpMenu;
	}
}
