/*
 * Adds a mailbox user to a domain or edits an existing one: name, password, mail settings,
 * forwarding and domain-admin rights. The first request reads the mode and target address from the
 * query string and works out the domain and its primary admin. It then fills the form from
 * defaults, or from the stored user, settings, forwarding list and mailbox size. The domain, the
 * primary admin and the visibility of the password rows are carried across postbacks in view
 * state. The OK handler depends on them to validate input, add or update the user, write settings,
 * forwarding and security level for username@domain, and return to the user list.
 */
#region Using Directives

using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using EvbeDex.ZallaLio.Remoting;
using EvbeDex.ZallaLio.Utilities;
using ZallaLio.RemoteInterface.DataClasses;
using ZallaLio.Config.Exceptions;
using RenbeRix.HelperClasses;
using ZallaLio.Config;

#endregion

namespace RenbeRix.DomainAdmin
{
	public class frmAddEditUser : CustomPage
	{
		protected System.Web.UI.WebControls.LinkButton btnOK;
		protected CYBERAKT.WebControls.Navigation.ASPnetMenu WinXpMenu;
		protected System.Web.UI.WebControls.TextBox txtFirstName;
		protected System.Web.UI.WebControls.TextBox txtLastName;
		protected EvbeDex.WebControls.ValidatedTextBox txtUserName;
		protected System.Web.UI.WebControls.CheckBox chkEmbedReplies;
		protected System.Web.UI.WebControls.DropDownList lstHeaderDisplay;
		protected EvbeDex.WebControls.ValidatedTextBox txtMessagesPerPage;
		protected System.Web.UI.WebControls.TextBox txtReplyMessageIndicator;
		protected System.Web.UI.WebControls.CheckBox chkSaveCopyAsSent;
		protected System.Web.UI.WebControls.TextBox txtSignature;
		protected System.Web.UI.WebControls.DropDownList lstSortBy;
		protected System.Web.UI.WebControls.CheckBox chkDomainAdmin;
		protected System.Web.UI.WebControls.Label lblUserName;
		protected System.Web.UI.WebControls.Label lblAltMenu;
		protected System.Web.UI.WebControls.Label lblCurrentSize;
		protected EvbeDex.WebControls.ValidatedTextBox txtMaxMailboxSize;
		protected EvbeDex.WebControls.ValidatedTextBox txtForwardingAddress;
		protected System.Web.UI.WebControls.CheckBox chkDeleteMessageOnForward;
		protected System.Web.UI.WebControls.CheckBox chkSortMessagesDescending;
		protected System.Web.UI.WebControls.DropDownList lstSortFolderBy;
		protected System.Web.UI.WebControls.CheckBox chkSortFoldersDescending;
		protected System.Web.UI.WebControls.DropDownList lstMessagePageRefresh;
		protected System.Web.UI.WebControls.CheckBox chkLockPassword;
		protected System.Web.UI.WebControls.Label lblPass;
		protected System.Web.UI.WebControls.LinkButton btnShowPass;
		protected System.Web.UI.WebControls.LinkButton btnChangePass;
		protected System.Web.UI.WebControls.LinkButton btnCancelChangePass;
		protected System.Web.UI.WebControls.Panel pnlPasssword;
		protected System.Web.UI.WebControls.TextBox txtPass1;
		protected System.Web.UI.WebControls.TextBox txtPass2;
		protected HtmlTableRow pnlPassChange;
		protected System.Web.UI.WebControls.DropDownList lstDeletionOptions;
		protected System.Web.UI.HtmlControls.HtmlTableRow pnlPassword;
		protected System.Web.UI.HtmlControls.HtmlTableRow pnlPassChange2;
		protected System.Web.UI.WebControls.CheckBox chkEnableForeignLanguage;
		protected EvbeDex.WebControls.ValidatedTextBox txtReplyToAddress;
		protected System.Web.UI.WebControls.CheckBox chkEnabled;
		protected System.Web.UI.HtmlControls.HtmlTableRow trEnabled;
		protected System.Web.UI.WebControls.LinkButton btnCancel;

		private void Page_Load(object sender, System.EventArgs e)
		{
			// The menu is rebuilt on every request, postbacks included; everything below it runs
			// only on the first request.
			HelperClasses.MENU_Functions.BuildDynamicMenu(this.WinXpMenu, this, ref lblAltMenu);

			if(!IsPostBack)
			{
				this.TipText = "These settings will affect how ZallaLio behaves for the user below. Please see the [help] for more information.";

				// If an admin is logged in as a domain, fill appropriate information
				if(Global.CurrentAdmin != null && Request.QueryString["Domain"] != null)
				{
					this.chkDomainAdmin.Visible = true;
					// A system admin arrives with a Domain query value, so the domain comes from
					// the query string; otherwise it is the signed-in user's own domain. The
					// primary admin address is stored lower-cased so that later comparisons ignore
					// case.
					this.CurrentDomain = Request.QueryString["Domain"];
					this.DomainAdmin = RemoteWrapper.GetPrimaryDomainAdmin(Global.CurrentUser, this.CurrentDomain).EmailAddress.ToLower();
				}
				else //Otherwise, use user info to fill it.
				{
					// Only a domain admin, or the primary domain admin checked below, gets the
					// domain-admin checkbox shown here. btnOK_Click changes the security level
					// only when that checkbox is visible.
					if(Global.CurrentUser.securityFlags.IsDomainAdmin)
					{
						this.chkDomainAdmin.Visible = true;
					}
					this.CurrentDomain = Global.CurrentUser.domain;
					this.DomainAdmin = RemoteWrapper.GetPrimaryDomainAdmin(Global.CurrentUser, this.CurrentDomain).EmailAddress.ToLower();
					
					/* If user isn't a domain admin, check if they are the 
					* PRIMARY domain admin.
					*/
					if(this.DomainAdmin == Global.CurrentUser.EmailAddress.ToLower())
					{
						this.chkDomainAdmin.Visible = true;
					}
				}

				// Only the exact, case-sensitive value edit selects edit mode; a missing or
				// different value, such as Edit, falls back to add.
				string addMode = "add";
				if(Request.QueryString["mode"] == "edit") addMode = "edit";
				// Must run before the switch: it hides the password rows first, and the add branch
				// then makes the new-password rows visible again.
				this.RestorePasswordFields(addMode == "edit");
				
				switch(addMode.ToLower())
				{
					case "add":
						this.Title = "Add User";
						UserMailSettingsData newSettings = new UserMailSettingsData();
						
						// The checkbox is the inverse of isEnabled, so checked means the account
						// is disabled; btnOK_Click inverts it back when saving.
						this.chkEnabled.Checked = !newSettings.isEnabled;
						this.chkEmbedReplies.Checked		= newSettings.embedReplies;
						this.lstHeaderDisplay.SelectedIndex	= 0;
						this.txtMessagesPerPage.Text		= newSettings.messagesPerPage.ToString();
						this.txtReplyMessageIndicator.Text	= newSettings.replyMessageIndicator;
						this.chkSaveCopyAsSent.Checked		= newSettings.saveCopyAsSent;
						this.txtSignature.Text				= newSettings.signature;
						this.lstSortBy.SelectedIndex		= 4;
						this.lstSortFolderBy.SelectedIndex	= 0;
						this.chkSortMessagesDescending.Checked = false;
						this.chkSortFoldersDescending.Checked = false;
						this.lstMessagePageRefresh.SelectedIndex = 0;
						this.lblUserName.Visible = false;
						this.DeleteOption = newSettings.deleteOption;
						this.txtReplyToAddress.Text = newSettings.replyToAddress;

						this.TipText += "<br><br>* denotes a field that can be set to unlimited by using a value of 0.";
						// The global default is integer-divided by 1024 before display, while edit
						// mode shows maxSize as stored and saving parses the text straight into
						// maxSize. A default of 51200 therefore shows as 50, and 50 is what gets
						// saved.
						this.txtMaxMailboxSize.Text = Convert.ToString(RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser).DomainDefaultSettings.MaxMailboxSize / (1024));

						// A new user needs a password, so both new-password rows are shown and the
						// show/change row is hidden. pnlPassChange.Visible is what makes
						// btnOK_Click validate and use the typed password.
						this.pnlPassChange.Visible = true;
						this.pnlPassChange2.Visible = true;
						this.pnlPassword.Visible = false;

						break;
						
					case "edit":
						this.Title = "User Settings";
						
						// The edited user comes from the email query value; btnShowPass_Click and
						// btnOK_Click read the same value again on postback.
						UserData loginUser				= RemoteWrapper.GetUser(Global.CurrentUser, Request.QueryString["email"]);
						this.HideEnabledIfNeeded(loginUser.EmailAddress);

						// Neither the signed-in user nor the primary domain admin can change their
						// domain-admin flag here, so the checkbox is disabled for both.
						if(loginUser.EmailAddress.ToLower() == Global.CurrentUser.EmailAddress.ToLower())
							this.chkDomainAdmin.Enabled = false;
						if(loginUser.EmailAddress.ToLower() == this.DomainAdmin)
							this.chkDomainAdmin.Enabled = false;

						this.txtUserName.Text			= loginUser.UserName;
						this.lblUserName.Text			= loginUser.EmailAddress;
						this.txtFirstName.Text			= loginUser.firstName;
						this.txtLastName.Text			= loginUser.lastName;
						// With view state off, the label keeps the password only for this
						// response; on postback its text comes from the markup. That is why
						// btnOK_Click reloads the stored password when no change is requested, and
						// btnShowPass_Click fetches it again.
						this.lblPass.Text				= loginUser.password;
						this.lblPass.EnableViewState	= false;

						this.chkLockPassword.Checked = loginUser.passwordLocked;

						// The user name cannot change in edit mode, but the hidden text box still
						// holds it across postbacks so btnOK_Click can build the address from it.
						this.txtUserName.Visible = false;
						this.lblUserName.Visible = true;
						
						UserMailSettingsData logSets	= RemoteWrapper.GetUsersMailSettings(Global.CurrentUser, loginUser.EmailAddress);
						MailboxForwardList list			= RemoteWrapper.GetMailboxForwardList(Global.CurrentUser, loginUser.EmailAddress);
						MailboxInformation info			= RemoteWrapper.GetMailboxInformation(Global.CurrentUser, loginUser.UserName, loginUser.domain);
						
						this.chkDomainAdmin.Checked				= loginUser.securityFlags.IsDomainAdmin;
						this.chkEmbedReplies.Checked			= logSets.embedReplies;
						this.SetList(this.lstHeaderDisplay,			logSets.headerDisplay);
						this.txtMessagesPerPage.Text			= logSets.messagesPerPage.ToString();
						this.txtReplyMessageIndicator.Text		= logSets.replyMessageIndicator;
						this.chkSaveCopyAsSent.Checked			= logSets.saveCopyAsSent;
						this.txtSignature.Text					= logSets.signature;
						this.SetList(this.lstSortBy,				logSets.sortBy);
                        this.chkEnabled.Checked = !logSets.isEnabled;
                        this.SetList(this.lstSortFolderBy,			logSets.folderSortBy);
						this.chkSortMessagesDescending.Checked	= logSets.sortDescending;
						this.chkSortFoldersDescending.Checked	= logSets.folderSortDescending;
						// Stored in seconds, listed in minutes: 300 seconds selects the item with
						// value 5, and integer division turns 90 into 1. A result that matches no
						// item makes the SelectedValue setter throw.
						this.lstMessagePageRefresh.SelectedValue = Convert.ToString(logSets.messageRefreshRateInSeconds/60);
						this.DeleteOption						= logSets.deleteOption;

						this.txtReplyToAddress.Text				= logSets.replyToAddress;
						
						this.TipText += "<br><br>* denotes a field that can be set to unlimited by using a value of 0.";
						this.txtMaxMailboxSize.Text				= logSets.maxSize.ToString();
						this.lblCurrentSize.Text				= String.Format("(Currently using {0})", Utility.GetStatsString(info.SizeInBytes, GLOBAL_KB));
						
						this.lblUserName.Visible				= true;
						
						this.chkDeleteMessageOnForward.Checked	= list.DeleteOnForward;
						// Only the first forwarding address is shown, and saving writes a list of
						// at most one address.
						if(list.ForwardList.Length > 0)
						{
							this.txtForwardingAddress.Text		= list.ForwardList[0];
						}
						else
						{
							this.txtForwardingAddress.Text		= string.Empty;
						}
						
						break;
					default:
					 	return;
				}
			}					
		}

		/// <summary>
		/// Hides the enabled row when the edited address is the primary admin of the signed-in
		/// user's own domain, or is the signed-in user, so neither can be disabled from this form.
		/// Comparisons ignore case, and the admin check also ignores surrounding spaces.
		/// </summary>
		private void HideEnabledIfNeeded(string editingAddress)
		{
			string domainAdmin = RemoteWrapper.GetPrimaryDomainAdmin(Global.CurrentUser, Global.CurrentUser.domain).EmailAddress.ToLower().Trim();
			if(editingAddress.ToLower().Trim() == domainAdmin)
			{
				trEnabled.Visible = false;
			}
			else if(Global.CurrentUser.EmailAddress.ToLower() == editingAddress.ToLower())
			{
				trEnabled.Visible = false;
			}
			else
			{
				trEnabled.Visible = true;
			}
		}

		/// <summary>
		/// Maps the four positions of the deletion list to DeleteOptionType in both directions, so
		/// the list items must stay in this order. The getter throws for any other index, including
		/// -1 when nothing is selected; the setter throws for an unlisted value.
		/// </summary>
		private DeleteOptionType DeleteOption
		{
			get
			{
				switch(lstDeletionOptions.SelectedIndex)
				{
					case 0: return DeleteOptionType.MoveToDeletedFolder;
					case 1: return DeleteOptionType.AutoPurge;
					case 2: return DeleteOptionType.MarkDeleted;
					case 3: return DeleteOptionType.MarkDeletedAndHide;
					default:
						throw new Exception("invalid index");
				}
			}
			set
			{
				switch(value)
				{
					case DeleteOptionType.MoveToDeletedFolder:
					case DeleteOptionType.None: // a new user's settings keep the stored (default) option
						lstDeletionOptions.SelectedIndex = 0;
						break;
					case DeleteOptionType.AutoPurge:
						lstDeletionOptions.SelectedIndex = 1;
						break;
					case DeleteOptionType.MarkDeleted:
						lstDeletionOptions.SelectedIndex = 2;
						break;
					case DeleteOptionType.MarkDeletedAndHide:
						lstDeletionOptions.SelectedIndex = 3;
						break;
					default:
			            throw new Exception("Unrecognized DeleteOptionType: " + value.ToString());
				}
			}
		}

		private void btnShowPass_Click(object sender, System.EventArgs e)
		{
			// The label does not keep its text across postbacks, so the password is fetched again
			// for the email query value.
			this.lblPass.Text = RemoteWrapper.GetUser(Global.CurrentUser, Request.QueryString["email"]).password;
			this.lblPass.Visible = true;
			this.btnShowPass.Visible = false;
		}

		/// <summary>
		/// The rows' Visible state persists in view state, and that is how btnOK_Click later knows
		/// a new password was requested.
		/// </summary>
		private void btnChangePass_Click(object sender, System.EventArgs e)
		{
			this.pnlPassChange.Visible = true;
			this.pnlPassChange2.Visible = true;
			this.btnChangePass.Visible = false;
		}

		/// <summary>
		/// Hiding the rows again makes btnOK_Click keep the stored password instead of the typed
		/// one.
		/// </summary>
		private void btnCancelChangePass_Click(object sender, System.EventArgs e)
		{
			this.pnlPassChange.Visible = false;
			this.pnlPassChange2.Visible = false;
			this.btnChangePass.Visible = true;
		}

		/// <summary>
		/// Sets the starting visibility of the password rows. The show-password button is offered
		/// only to a system admin. Edit mode starts with the password hidden and a change button;
		/// add mode hides the password row and the change rows, which the add branch then re-shows.
		/// </summary>
		private void RestorePasswordFields(bool editMode)
		{
			if(Global.CurrentAdmin != null)
			{
				this.btnShowPass.Visible = true;
			}
			if(editMode)
			{
				this.lblPass.Visible = false;
				this.pnlPassChange.Visible = false;
				this.pnlPassChange2.Visible = false;
				this.btnChangePass.Visible = true;
				this.btnShowPass.Visible = Global.CurrentAdmin != null;
			}
			else
			{
				this.pnlPassword.Visible = false;
				this.pnlPassChange.Visible = false;
				this.pnlPassChange2.Visible = false;
			}
		}

		#region Web Form Designer generated code
		/// <summary>
		/// Handlers are attached here, before base.OnInit, so that Load and the button clicks are
		/// wired on every request, postbacks included.
		/// </summary>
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
			this.btnOK.Click += new EventHandler(btnOK_Click);
			this.btnCancel.Click += new EventHandler(btnCancel_Click);
			this.btnShowPass.Click += new System.EventHandler(this.btnShowPass_Click);
			this.btnChangePass.Click += new System.EventHandler(this.btnChangePass_Click);
			this.btnCancelChangePass.Click += new System.EventHandler(this.btnCancelChangePass_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
		
		/// <summary>
		/// Lower-cased primary admin address, kept in view state because it is set only on the
		/// first request.
		/// </summary>
		private string DomainAdmin
		{
			get{return (string)this.ViewState["___DomainAdmin"];}
			set{this.ViewState["___DomainAdmin"] = value;}
		}
		/// <summary>
		/// Sets the given list box to selected the appropriate values.
		/// </summary>
		/// <param name="list">The list to modify.</param>
		/// <param name="text">The values in the list box to select.</param>
		private void SetList(System.Web.UI.WebControls.DropDownList list, string text)
		{
			//This fixes an old problem with the name being caplitalized for sorting, fixed in 1.39
			text = text.ToLower();

			// Stored sort names may use date without the internal prefix, so every date is
			// rewritten to internaldate unless internal already appears. For example, Date becomes
			// internaldate, and InternalDate stays internaldate after lower-casing. text must not
			// be null, since ToLower is called on it.
			if(text.IndexOf("date") > -1 && text.IndexOf("internal") == -1)
			{
				text = text.Replace("date", "internaldate");
			}
			// Every item is reset, so at most the matching one ends up selected; if none match,
			// none are marked selected.
			foreach(ListItem item in list.Items)
			{
				if(item.Value.ToLower() == text)
				{
					item.Selected = true;
				}
				else
				{
					item.Selected = false;
				}
			}
		}
		/// <summary>
		/// Domain chosen on the first request. btnOK_Click appends it to the user name, and both
		/// exit handlers pass it back to the user list.
		/// </summary>
		private string CurrentDomain
		{
			get{return (string)this.ViewState["___CurrentDomain"];}
			set{this.ViewState["___CurrentDomain"] = value;}
		}

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			// Starts from the label text. In edit mode without a change it is replaced below with
			// the stored password; with the change rows shown it is replaced with the typed one.
			string password = this.lblPass.Text;
			
			// If the password box is open, check to make sure they're valid
			if(this.pnlPassChange.Visible)
			{
				// Checked only when the change rows are visible: both boxes must match and must
				// not be empty.
				if(this.txtPass1.Text != this.txtPass2.Text)
				{
					this.ErrorText = "The two passwords do not match";
					return;
				}
				else
				{
					if(this.txtPass1.Text.Length == 0)
					{
						this.ErrorText = "The password cannot be blank.";
						return;	
					}
					else
					{
						password = this.txtPass1.Text;
					}
				}
			}

			string forwardAddress = this.txtForwardingAddress.Text;

			// More than one @ means more than one address: a@b@c splits into three parts and is
			// rejected, while a single address or an empty box passes.
			if(forwardAddress.Split('@').Length > 2)
			{
				this.ErrorText = GlobalStrings.Error_ForwardNotAllowed;
				return;
			}
			
			// Save the user
			try
			{	
				// The forwarding box is checked as an email address only when it has text, so an
				// empty box passes VerifyInput and clears forwarding.
				this.txtForwardingAddress.CheckIsEmail = this.txtForwardingAddress.Text.Trim().Length > 0;
				if(!VerifyInput())
					return;

				// Anything from the first @ on is dropped, so bob@x becomes bob. The remaining
				// local part is then validated by joining it to a fixed domain.
				this.txtUserName.Text = this.txtUserName.Text.Split('@')[0];
				if(!EvbeDex.Common.Parser.VerifyEmail(this.txtUserName.Text + "@domain.com"))
				{
					this.ErrorText = "Invalid UserName";
					return;
				}

				// Address used for settings, forwarding and security level; its domain always
				// comes from CurrentDomain, never from what was typed.
				string address = this.txtUserName.Text + "@" + this.CurrentDomain;

				// A new or changed password meets the password requirements, as on the user's own settings
				string reason;
				// Runs only when a password was typed. A non-empty requirements text means the
				// password fails, and the reason output is shown instead.
				if(this.pnlPassChange.Visible && !string.IsNullOrEmpty(RenbeRix.HelperClasses.Security.PasswordStrength.GetRequirementsText(Global.CurrentUser, this.txtUserName.Text, this.CurrentDomain, password, out reason, false)))
				{
					this.ErrorText = reason;
					return;
				}

				//Save user data
				if(Request.QueryString["mode"] == "edit")
				{
					// The user is reloaded so that fields not on this form keep their stored
					// values when it is written back.
					UserData user = RemoteWrapper.GetUser(Global.CurrentUser, Request.QueryString["email"]);
					if(!this.pnlPassChange.Visible)
						password = user.password;
					user.fullName = (this.txtFirstName.Text + " " + this.txtLastName.Text).Trim();
					user.firstName = this.txtFirstName.Text;
					user.lastName = this.txtLastName.Text;
					user.password = password;
					user.passwordLocked = this.chkLockPassword.Checked;

					RemoteWrapper.UpdateUser(Global.CurrentUser, user.EmailAddress, user);
				}
				else
				{
					UserData userData		= new UserData();
					userData.UserName		= this.txtUserName.Text;
					userData.fullName		= (this.txtFirstName.Text + " " + this.txtLastName.Text).Trim();
					userData.firstName		= this.txtFirstName.Text;
					userData.lastName		= this.txtLastName.Text;
					userData.password		= password;
					userData.passwordLocked	= this.chkLockPassword.Checked;

					try
					{
						// Domain and licence limits get their own messages; any other failure,
						// such as a taken address, falls to the outer catch.
						RemoteWrapper.AddUser(Global.CurrentUser, this.CurrentDomain, userData);
					}
					catch(DomainLimitExceededException)
					{
						this.ErrorText = "You have reached the maximum number of users allocated to your domain. Please contact your system administrator.";
						return;
					}
					catch(SystemLimitExceededException)
					{
						this.ErrorText = "You have reached the maximum number of users that your license allows. Please contact your system administrator to have them upgrade this license.";
						return;
					}
				}
			
				//Save any users settings
				UserMailSettingsData settings = RemoteWrapper.GetUsersMailSettings(Global.CurrentUser, address);
				// Settings are read after the user has been added or updated, and only the fields
				// on this form are overwritten before they are written back.
				MailboxForwardList list;
				
				if(this.txtForwardingAddress.Text.Trim().Length > 0)
				{
					list = new MailboxForwardList(new String[] { this.txtForwardingAddress.Text });
				}
				else
				{
					list = new MailboxForwardList(new String[0]);
				}
				list.DeleteOnForward = this.chkDeleteMessageOnForward.Checked;
				
				
				settings.embedReplies				= this.chkEmbedReplies.Checked;
				settings.headerDisplay				= this.lstHeaderDisplay.SelectedItem.Value;
				// Convert.ToInt32 and int.Parse throw on non-numeric text; the outer catch then
				// shows Failed to save and logs the error.
				settings.messagesPerPage			= Convert.ToInt32(this.txtMessagesPerPage.Text);
				settings.replyMessageIndicator		= this.txtReplyMessageIndicator.Text;
				settings.saveCopyAsSent				= this.chkSaveCopyAsSent.Checked;
				settings.isEnabled					= !this.chkEnabled.Checked;
				settings.signature					= this.txtSignature.Text;
				settings.sortBy						= this.lstSortBy.SelectedValue;
				settings.folderSortBy				= this.lstSortFolderBy.SelectedValue;
				settings.sortDescending				= this.chkSortMessagesDescending.Checked;
				settings.folderSortDescending		= this.chkSortFoldersDescending.Checked;
				// The list value is in minutes, so 5 is saved as 300 seconds.
				settings.messageRefreshRateInSeconds = int.Parse(this.lstMessagePageRefresh.SelectedValue)*60;
				settings.maxSize					= int.Parse(this.txtMaxMailboxSize.Text);
				settings.deleteOption				= this.DeleteOption;;
				settings.replyToAddress				= this.txtReplyToAddress.Text;

				RemoteWrapper.SetMailboxForwardList(Global.CurrentUser, address, list);
				RemoteWrapper.SetUsersMailSettings(Global.CurrentUser, address, settings);

				// The security level is written only when the checkbox was shown on the first
				// request, since its visibility is kept in view state.
				if(this.chkDomainAdmin.Visible)
				{
					if(chkDomainAdmin.Checked)
					{
						RemoteWrapper.SetSecurityLevel(Global.CurrentUser, address, SecurityFlagsData.BasicDomainAdmin);
					}
					else
					{
						RemoteWrapper.SetSecurityLevel(Global.CurrentUser, address, SecurityFlagsData.BasicUser);
					}
				}
					
				// Passing false avoids the ThreadAbortException that ending the response would
				// raise inside this try, which the catch below would otherwise report as a failed
				// save.
				Response.Redirect("frmUserAdministration.aspx?domain=" + this.CurrentDomain, false);
			}
			catch(Exception ex)
			{
				// Server errors are matched by message text: one containing address is taken
				// becomes the duplicate-address message, and all others are logged.
				if(ex.Message.ToString().ToLower().IndexOf("address is taken") > -1)
				{
					this.ErrorText = "The address of the user you are trying to add is already taken.";
				}
				else
				{
					this.ErrorText = "Failed to save.";	
					Utility.LogError(ex, "Failed to add user");
				}
			}
		}
		
		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			Response.Redirect("frmUserAdministration.aspx?domain=" + this.CurrentDomain);
		}
	}
}
