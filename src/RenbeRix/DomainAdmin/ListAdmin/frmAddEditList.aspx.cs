/*
 * Runs the page that creates a new mail list, or edits an existing one, in the signed-in user's
 * domain. On first load, a non-blank listname query value switches the page into edit mode, which
 * is kept in view state. Both drop-downs are filled before the stored settings are copied into the
 * controls. Saving turns the form back into a MailListBaseSettings object: in edit mode it is
 * fetched from the server again, and in add mode it is built new. That object is sent through
 * RemoteWrapper. A new list is first created with AddMailList and then given its settings in a
 * second call. Failures are reported through ErrorText, and a save leaves for the mail list page
 * only when ErrorText is still empty.
 */
namespace RenbeRix.DomainAdmin.ListAdmin {
	using System;
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	
	using EvbeDex;
	using EvbeDex.ZallaLio;
	using EvbeDex.ZallaLio.Remoting;
	using RenbeRix.HelperClasses;
	using global::ZallaLio.RemoteInterface.DataClasses;
	using global::ZallaLio.Config.Exceptions;

	public class frmAddEditList : CustomPage {
		protected CYBERAKT.WebControls.Navigation.ASPnetMenu WinXpMenu;
		protected System.Web.UI.WebControls.Label lblAltMenu;
		protected EvbeDex.WebControls.ValidatedTextBox txtListName;
		protected System.Web.UI.WebControls.DropDownList lstListAdmin;
		protected System.Web.UI.WebControls.DropDownList lstPostOption;
		protected System.Web.UI.WebControls.CheckBox chkReplyToList;
		protected System.Web.UI.WebControls.CheckBox chkDisableListCommand;
		protected System.Web.UI.WebControls.CheckBox chkDisableSubscriptions;
		protected System.Web.UI.WebControls.CheckBox chkEnableDigestMode;
		protected System.Web.UI.WebControls.CheckBox chkEnablePostersList;
		protected System.Web.UI.WebControls.CheckBox chkEnableSubjectPrefix;
		protected EvbeDex.WebControls.ValidatedTextBox txtSubjectPrefix;
		protected System.Web.UI.WebControls.CheckBox chkEnablePassword;
		protected EvbeDex.WebControls.ValidatedTextBox txtPassword;
		protected System.Web.UI.WebControls.CheckBox chkEnableHeader;
		protected System.Web.UI.WebControls.CheckBox chkEnableFooter;
		protected System.Web.UI.WebControls.CheckBox chkAllowUnsubscribeFromSubject;
		protected EvbeDex.WebControls.ValidatedTextBox txtMaxMessageSize;
		protected EvbeDex.WebControls.ValidatedTextBox txtMaxRecipientsPerMessage;
		protected EvbeDex.WebControls.ValidatedTextBox txtDescription;
		#region Page Controls
		protected System.Web.UI.WebControls.Label lblListName;
		protected System.Web.UI.WebControls.LinkButton btnCancel;
		protected System.Web.UI.WebControls.LinkButton btnSave;
		#endregion

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e) {
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		#region Page Events
		/// <summary>
		/// Builds the menu on every request. Mode, titles and list contents are set only on the
		/// first request, so selections posted back by the user are not reset.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e) {
			// Do dynamic menu
			MENU_Functions.BuildDynamicMenu(WinXpMenu, this, ref lblAltMenu);
			
			if(!IsPostBack) {
				string listName = Request.QueryString["listname"];
				
				// Only a non-blank value means edit mode. For example, ?listname=news selects edit
				// mode, while a missing value or ?listname=%20 selects add mode.
				EditMode = listName != null && listName.Trim().Length > 0;

				Title = (EditMode ? "Edit Mail List" : "Add Mail List");
				TipText = "From this page you can control all the general settings for your Mailing Lists.  Many of these settings can help reduce abuse or control how your users will interact with your list.";

				// Both drop-downs must be filled before LoadList, because LoadSettings selects
				// values in them by value.
				PopulateUsers();
				PopulatePostOptions();

				if(EditMode) {
					// If loading fails, the error is logged and shown, but the page still renders
					// with the default control values.
					try {
						LoadList(listName);
					}
					catch(Exception ex) {
						ErrorText = "Failed to load list: " + listName;
						Utility.LogError(ex, ErrorText);
					}
				}

				txtListName.InvalidChars = new char[] { ' ' };
			}
		}
		#endregion

		#region Methods
		/// <summary>
		/// Accepts either a bare name or a full address. Everything from the first '@' on is
		/// dropped, and the current user's domain is always appended, so any domain given in the
		/// query string is ignored.
		/// </summary>
		private void LoadList(string listName) {
			listName = listName.Split('@')[0];
			string full = listName + "@" + Global.CurrentUser.domain;
			MailListBaseSettings settings = RemoteWrapper.GetMailListMainSettings(Global.CurrentUser, full);
			LoadSettings(settings, listName);
		}
		
		/// <summary>
		/// Copies each stored setting into its control. The read-only label is filled only in edit
		/// mode, and the name is HTML-encoded because it is shown as label text.
		/// </summary>
		private void LoadSettings(MailListBaseSettings settings, string listName) {
			txtListName.Text = listName;
			if(EditMode) {
				lblListName.Text = HttpUtility.HtmlEncode(listName);
			}
			txtDescription.Text = settings.description;
			// Setting SelectedValue throws when the stored moderator is not one of the users added
			// by PopulateUsers. The exception is swallowed, so the "Choose a moderator..."
			// placeholder stays selected.
			try {	lstListAdmin.SelectedValue = settings.moderator;	}
			catch {}
			chkAllowUnsubscribeFromSubject.Checked = settings.allowUnsubscribeViaSubject;
			chkDisableListCommand.Checked = settings.disableListCommand;
			chkDisableSubscriptions.Checked = settings.disableSubscriptions;
			chkEnableDigestMode.Checked = settings.enableDigest;
			chkEnablePostersList.Checked = settings.enablePosterList;
			txtMaxMessageSize.Text = settings.maxMessageSize.ToString();
			txtPassword.Text = settings.password;
			// The posting option is matched by its integer value in string form, which is the same
			// form PopulatePostOptions stores.
			lstPostOption.SelectedValue = ((int)settings.postingPermissions).ToString();
			chkEnableSubjectPrefix.Checked = settings.prependSubject;
			txtMaxRecipientsPerMessage.Text = settings.recipientsPerMessage.ToString();
			chkReplyToList.Checked = settings.replyToList;
			chkEnablePassword.Checked = settings.requirePassword;
			txtSubjectPrefix.Text = settings.subject;
			chkEnableHeader.Checked = settings.useHeader;
			chkEnableFooter.Checked = settings.useTrailer;
		}

		/// <summary>
		/// Index 0 is a placeholder with an empty value, and btnSave_Click treats index 0 as "no
		/// moderator chosen". Each user item carries the user's e-mail address as its value, and
		/// that address is what gets saved as the moderator.
		/// </summary>
		private void PopulateUsers() {
			UserData[] users = RemoteWrapper.ListUsers(Global.CurrentUser, Global.CurrentUser.domain);
			lstListAdmin.Items.Clear();
			lstListAdmin.Items.Add(new ListItem("Choose a moderator...", ""));

			foreach(UserData user in users) {
				lstListAdmin.Items.Add(new ListItem(user.userName, user.EmailAddress));
			}
			lstListAdmin.SelectedIndex = 0;
		}

		/// <summary>
		/// The item values are the enum's integer values as strings, so LoadSettings and
		/// btnSave_Click can convert in both directions. Index 1, Subscribers Only, is the preset
		/// choice for a new list.
		/// </summary>
		private void PopulatePostOptions() {
			lstPostOption.Items.Clear();
			lstPostOption.Items.Add(new ListItem("Anyone", ((int)MailListPostOptions.Anyone).ToString()));
			lstPostOption.Items.Add(new ListItem("Subscribers Only", ((int)MailListPostOptions.SubscribersOnly).ToString()));
			lstPostOption.Items.Add(new ListItem("Moderator Only", ((int)MailListPostOptions.ModeratorOnly).ToString()));
			lstPostOption.SelectedIndex = 1;
		}
		#endregion

		#region Viewstate properties
		/// <summary>
		/// Kept in view state so that the add-or-edit decision, made from the query string on first
		/// load, survives postbacks. A missing entry reads as false, which means add mode.
		/// </summary>
		protected bool EditMode {
			get {
				object o = ViewState["__EditMode"];
				return o != null && (bool)o;
			}
			set {
				ViewState["__EditMode"] = value;
			}
		}
		#endregion


		/// <summary>
		/// In add mode, the name is turned into a full address so the e-mail check switched on here
		/// applies during VerifyInput. Afterwards it is cut back to the bare name whether
		/// validation passes or not. For example, "news" is checked as "news@" plus the current
		/// domain and then shown again as "news".
		/// </summary>
		private void btnSave_Click(object sender, System.EventArgs e) {
			if(!EditMode) {
				// Force the email address for the list name
				txtListName.CheckIsEmail = true;
				txtListName.Text = txtListName.Text.Split('@')[0] + "@" + Global.CurrentUser.domain;
			}

			if(!VerifyInput()) {
				txtListName.Text = txtListName.Text.Split('@')[0];
				return;				// Invalid input
			}
			txtListName.Text = txtListName.Text.Split('@')[0];

			// The moderator check runs only after input validation has passed, and it stops the
			// save without contacting the server.
			if(lstListAdmin.SelectedIndex == 0) {
				ErrorText = "Please select a moderator before continuing."; 
				return;
			}

			string fullListName = string.Format("{0}@{1}", txtListName.Text, Global.CurrentUser.domain);
			MailListBaseSettings settings;
			// Editing starts from the server's current settings, so fields this form does not show
			// keep their stored values. A new list starts from a freshly constructed object.
			if(EditMode) {
				settings = RemoteWrapper.GetMailListMainSettings(Global.CurrentUser, fullListName);
			}
			else {
				settings = new MailListBaseSettings();
			}
			settings.description = txtDescription.Text;
			settings.moderator = lstListAdmin.SelectedValue;
			settings.allowUnsubscribeViaSubject = chkAllowUnsubscribeFromSubject.Checked;
			settings.disableListCommand = chkDisableListCommand.Checked;
			settings.disableSubscriptions = chkDisableSubscriptions.Checked;
			settings.enableDigest = chkEnableDigestMode.Checked;
			settings.enablePosterList = chkEnablePostersList.Checked;
			settings.maxMessageSize = int.Parse(txtMaxMessageSize.Text);
			settings.password = txtPassword.Text;
			settings.postingPermissions = (MailListPostOptions)(int.Parse(lstPostOption.SelectedValue));
			settings.prependSubject = chkEnableSubjectPrefix.Checked;
			settings.recipientsPerMessage = int.Parse(txtMaxRecipientsPerMessage.Text);
			settings.replyToList = chkReplyToList.Checked;
			settings.requirePassword = chkEnablePassword.Checked;
			settings.subject = txtSubjectPrefix.Text;
			settings.useHeader = chkEnableHeader.Checked;
			settings.useTrailer = chkEnableFooter.Checked;

			// ErrorText is cleared here because the redirect at the end of this method depends on
			// it being empty.
			ErrorText = string.Empty;
			if(EditMode) {
				// update the list
				try {
					RemoteWrapper.SetMailListMainSettings(Global.CurrentUser, fullListName, settings);
				}
				catch(Exception ex) {
					ErrorText = "Failed to apply settings.";
					Utility.LogError(ex, "Failed to apply settings for mail list: " + fullListName);
				}
			}
			else {
				// Add the list
				try {
					// The list is created from the bare name, moderator and description, and the
					// full settings are then applied in a separate call. If that second call
					// fails, the list has already been created; the page stays and shows the
					// error.
					RemoteWrapper.AddMailList(Global.CurrentUser, Global.CurrentUser.domain, txtListName.Text.Split('@')[0],
						lstListAdmin.SelectedValue, txtDescription.Text);
					try {
						RemoteWrapper.SetMailListMainSettings(Global.CurrentUser, fullListName, settings);
					}
					catch(Exception ex) {
						ErrorText = "Failed to apply setting to the new list.";
						Utility.LogError(ex, "Failed to apply settings for a new mail list: " + fullListName);
						return;
					}
				}
				catch(DomainLimitExceededException) {
					ErrorText = "The domain limits have been exceeded.";
					return;
				}
				catch(Exception ex) {
					ErrorText = "Failed to create list.";
					Utility.LogError(ex, "Failed to create mail list: " + fullListName);
					return;
				}
			}
			// Reloads from the server so the form shows what was actually stored. In edit mode, a
			// failed update has already set ErrorText, so the page stays instead of redirecting.
			LoadList(fullListName);

			// If there is no error text, go back to the main list page
			if(ErrorText == string.Empty)
				Response.Redirect(Utility.WebSiteConstants.MailListPageName);
		}

		private void btnCancel_Click(object sender, System.EventArgs e) {
			Response.Redirect(Utility.WebSiteConstants.MailListPageName);
		}
	}
}
