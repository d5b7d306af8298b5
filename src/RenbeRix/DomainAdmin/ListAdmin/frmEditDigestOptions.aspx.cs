/*
 * Lets a domain administrator view and change the digest settings of one mail list, named by the
 * listname query value. The bare list name is kept in view state, and FullListName appends the
 * current user's domain to it for every RemoteWrapper call. LoadList copies the digest settings
 * into the controls and then runs the trigger-type handler directly. That call shows or hides the
 * trigger size and next-send-date fields to match the stored trigger type. Saving re-fetches the
 * settings, overwrites the editable fields, writes them back and redirects only if no error text
 * was set. Send Now triggers a digest and then refreshes only the next send date.
 */
namespace RenbeRix.DomainAdmin.ListAdmin {
	using System;
using RenbeRix.HelperClasses;
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	
	using EvbeDex.ZallaLio;
	using EvbeDex.ZallaLio.Remoting;
	using global::ZallaLio.RemoteInterface.DataClasses;

	public class frmEditDigestOptions : CustomPage {
		protected CYBERAKT.WebControls.Navigation.ASPnetMenu WinXpMenu;
		protected System.Web.UI.WebControls.Label lblAltMenu;
		protected System.Web.UI.WebControls.LinkButton btnSave;

		protected EvbeDex.WebControls.ValidatedTextBox txtListName;
		protected System.Web.UI.WebControls.Label lblListName;
		protected System.Web.UI.WebControls.DropDownList lstListAdmin;
		protected EvbeDex.WebControls.ValidatedTextBox txtDescription;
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
		protected EvbeDex.WebControls.ValidatedTextBox txtNextSendDate;
		protected System.Web.UI.WebControls.DropDownList lstTriggerTypes;
		protected EvbeDex.WebControls.ValidatedTextBox txtSubject;
		protected System.Web.UI.WebControls.CheckBox chkStripNonTextAtts;
		protected System.Web.UI.WebControls.CheckBox chkUseHeader;
		protected System.Web.UI.WebControls.CheckBox chkUseSeparator;
		protected System.Web.UI.WebControls.CheckBox chkUseTrailer;
		protected EvbeDex.WebControls.ValidatedTextBox txtTriggerSize;
		protected System.Web.UI.WebControls.LinkButton btnCancel;
		protected System.Web.UI.WebControls.Label lblLastSendDate;
		protected System.Web.UI.WebControls.Label lblTriggerUnits;
		protected System.Web.UI.WebControls.LinkButton btnSendNow;
		protected System.Web.UI.WebControls.Label lblDigestFolderSize;
		protected EvbeDex.WebControls.ValidatedTextBox txtMaxRecipientsPerMessage;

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
			this.btnSendNow.Click += new System.EventHandler(this.btnSendNow_Click);
			this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			this.lstTriggerTypes.SelectedIndexChanged += new System.EventHandler(this.lstTriggerTypes_SelectedIndexChanged);
			this.Load += new System.EventHandler(this.Page_Load);

		}

		/// <summary>
		/// Without a listname the method stops after showing the error. In that case trigger types
		/// are never filled and ListName stays empty.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e) {
			// Do dynamic menu
			RenbeRix.HelperClasses.MENU_Functions.BuildDynamicMenu(WinXpMenu, this, ref lblAltMenu);

			if(!IsPostBack) {
				Title = "Digest Settings";
				TipText = "If you have enabled Digest Mode for your Mail List, the users of the Mailing List will be allowed to subscribe with the digest mode option.  Changing these settings will allow you to control how digest mode will operate for these users.";

				string listName = Request.QueryString["listname"];
				if(listName == null || listName.Trim().Length == 0) {
					ErrorText = "Please specify a list name in the url";
					return;
				}
				// The label shows the name as given, including any domain part, HTML-encoded
				// because it is rendered as label text.
				lblListName.Text = HttpUtility.HtmlEncode(listName);

				// Trigger types must be in the list before LoadList selects one of them by value.
				PopulateTriggerTypes();
				ListName = listName;
				try {
					LoadList();
				}
				catch(Exception ex) {
					ErrorText = "Failed to load digest settings for " + ListName;
					Utility.LogError(ex, ErrorText);
				}

			}
		}

		/// <summary>
		/// Refreshes only the next send date. It is used after a manual send, so the other controls
		/// keep whatever the user has typed but not saved.
		/// </summary>
		private void LoadNextSendDate() {
			MailListDigestSettings settings = RemoteWrapper.GetMailListDigestSettings(Global.CurrentUser, FullListName);
			txtNextSendDate.Text = settings.nextSendDate.ToString().ToLower();
		}

		private void LoadList() {
			MailListDigestSettings settings = RemoteWrapper.GetMailListDigestSettings(Global.CurrentUser, FullListName);

			// {0:n0} prints the kilobyte count with no decimals and with the culture's group
			// separator. For example, a digestSize of 2097152 shows as "2,048 kb" under an English
			// culture.
			lblDigestFolderSize.Text = string.Format("{0:n0} kb", (settings.digestSize / 1024));

			// DateTime.MinValue is read as "never sent" and shown as n/a.
			if(settings.lastSendDate == DateTime.MinValue)
				lblLastSendDate.Text = "n/a";
			else
				lblLastSendDate.Text = settings.lastSendDate.ToString().ToLower();

			txtNextSendDate.Text = settings.nextSendDate.ToString().ToLower();
			txtTriggerSize.Text = settings.sendTriggerSize.ToString();
			lstTriggerTypes.SelectedValue = ((int)settings.sendTriggerType).ToString();
			chkStripNonTextAtts.Checked = settings.stripNonTextAttachments;
			txtSubject.Text = settings.subject;
			chkUseHeader.Checked = settings.useHeader;
			chkUseTrailer.Checked = settings.useTrailer;
			chkUseSeparator.Checked = settings.useSeparator;
			
			// Setting SelectedValue in code does not raise SelectedIndexChanged, so the handler is
			// called here to match field visibility to the loaded trigger type.
			this.lstTriggerTypes_SelectedIndexChanged(this, System.EventArgs.Empty);

		}

		/// <summary>
		/// Each item's value is the integer of its enum member. The change handler decides
		/// visibility from the item text, so renaming the "User Defined", "Size" or "Manual" items
		/// changes which fields appear.
		/// </summary>
		private void PopulateTriggerTypes() {
			lstTriggerTypes.Items.Clear();
			lstTriggerTypes.Items.Add(new ListItem("Biweekly", ((int)MailListDigestSendTriggerType.BiweekDay).ToString()));
			lstTriggerTypes.Items.Add(new ListItem("Daily", ((int)MailListDigestSendTriggerType.DayInMinutes).ToString()));
			lstTriggerTypes.Items.Add(new ListItem("Manual", ((int)MailListDigestSendTriggerType.Manual).ToString()));
			lstTriggerTypes.Items.Add(new ListItem("Monthly", ((int)MailListDigestSendTriggerType.MonthDay).ToString()));
			lstTriggerTypes.Items.Add(new ListItem("Size Exceeds (kb)", ((int)MailListDigestSendTriggerType.SizeInKB).ToString()));
			lstTriggerTypes.Items.Add(new ListItem("User Defined (days)", ((int)MailListDigestSendTriggerType.UserDefinedDay).ToString()));
			lstTriggerTypes.Items.Add(new ListItem("Weekly", ((int)MailListDigestSendTriggerType.WeekDay).ToString()));
			lstTriggerTypes.SelectedIndex = 0;
		}
		
		/// <summary>
		/// Built on every read from the view-state name and the current user's domain. An empty
		/// ListName gives just "@" followed by the domain.
		/// </summary>
		protected string FullListName {
			get {
				return ListName + "@" + Global.CurrentUser.domain;
			}
		}
		#region ViewState Properties
		/// <summary>
		/// The setter keeps only the part before the first '@'. The getter returns an empty string
		/// when no name has been stored.
		/// </summary>
		protected string ListName {
			get {
				object o = ViewState["__ListName"];
				if(o != null)
					return (string)o;
				return string.Empty;
			}
			set {
				ViewState["__ListName"] = value.Split('@')[0];
			}
		}
		#endregion


		/// <summary>
		/// An unparsable date blocks the save only while txtNextSendDate is visible, that is, only
		/// for trigger types that use it.
		/// </summary>
		private void btnSave_Click(object sender, System.EventArgs e) {
			DateTime nextSendDate = DateTime.MaxValue;
			try {
				nextSendDate = DateTime.Parse(txtNextSendDate.Text);
			}
			catch {
				if(txtNextSendDate.Visible) {
					ErrorText = "Invalid next send date.";
					return;
				}
			}

			
			try {
				// The current settings are fetched first, so fields not on this form are
				// preserved. Any failure in this block is caught, logged and shown, including a
				// non-numeric trigger size rejected by int.Parse.
				MailListDigestSettings settings = RemoteWrapper.GetMailListDigestSettings(Global.CurrentUser, FullListName);
				// Uses the date parsed above, so an unparsable hidden date is stored as MaxValue.
				settings.nextSendDate = nextSendDate;
				settings.sendTriggerSize = int.Parse(txtTriggerSize.Text);
				settings.sendTriggerType = (MailListDigestSendTriggerType)int.Parse(lstTriggerTypes.SelectedValue);
				settings.stripNonTextAttachments = chkStripNonTextAtts.Checked;
				settings.subject = txtSubject.Text;
				settings.useHeader = chkUseHeader.Checked;
				settings.useTrailer = chkUseTrailer.Checked;
				settings.useSeparator = chkUseSeparator.Checked;
				RemoteWrapper.SetMailListDigestSettings(Global.CurrentUser, FullListName, settings);
				
			}
			catch(Exception ex) {
				ErrorText = "Failed to apply your settings";
				Utility.LogError(ex, "Failed to apply digest settings for list '" + FullListName + "'");
			}

			// Reloads even after a failure, which resets the controls to the stored values. The
			// redirect happens only when ErrorText is blank.
			LoadList();

			if(ErrorText.Trim().Length == 0)
				Response.Redirect(Utility.WebSiteConstants.MailListPageName);		
		}

		private void btnCancel_Click(object sender, System.EventArgs e) {
			Response.Redirect(Utility.WebSiteConstants.MailListPageName);
		}

		/// <summary>
		/// Sets visibility from the selected item's text. "User Defined (days)" shows both fields
		/// with the unit "days", and "Size Exceeds (kb)" shows only the size with the unit "kb".
		/// "Manual" hides both fields. Biweekly, Daily, Monthly and Weekly show only the next send
		/// date. The units label is not touched when the size field is hidden.
		/// </summary>
		private void lstTriggerTypes_SelectedIndexChanged(object sender, System.EventArgs e) {
			// With no item selected, both inputs are hidden.
			if(lstTriggerTypes.SelectedItem == null) {
				txtTriggerSize.Visible = false;
				txtNextSendDate.Visible = false;
			}
			else if(lstTriggerTypes.SelectedItem.Text.ToLower().IndexOf("user defined") > -1) {
				txtNextSendDate.Visible = true;
				txtTriggerSize.Visible = true;
				lblTriggerUnits.Text = "days";
			}
			else if(lstTriggerTypes.SelectedItem.Text.ToLower().IndexOf("size") > -1) {
				txtTriggerSize.Visible = true;
				lblTriggerUnits.Text = "kb";
				txtNextSendDate.Visible = false;
			}
			else {
				txtTriggerSize.Visible = false;
				if(lstTriggerTypes.SelectedItem.Text.ToLower().IndexOf("manual") > -1)
					txtNextSendDate.Visible = false;
				else
					txtNextSendDate.Visible = true;
			}
		}

		/// <summary>
		/// A failed send is logged and shown, but the next send date is still reloaded afterwards.
		/// </summary>
		private void btnSendNow_Click(object sender, System.EventArgs e) {
			try {
				RemoteWrapper.SendDigestList(Global.CurrentUser, FullListName);
			}
			catch(Exception ex) {
				ErrorText = "Failed to send list";
				Utility.LogError(ex, "Failed to manually send list " + FullListName);
			}
			LoadNextSendDate();
		}

	}
}
