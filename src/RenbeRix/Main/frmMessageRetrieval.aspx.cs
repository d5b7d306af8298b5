/*
 * Edits one mail retrieval account, POP or IMAP, for the current user. On the first request,
 * ValidatePageView fills the dropdowns with only the types both the user and the domain allow.
 * Page_Load then loads the account named by editid, trying POP first and then IMAP, or sets a
 * default port for a new account, and calls the type-change handler to show the matching fields
 * and check domain limits. Save copies the form into a config object (the stored one when editing)
 * and calls RemoteWrapper to add or update it. Test sends an unsaved config built from the form to
 * a connection test.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using ZallaLio.Config.PopRetrieval;

using ZallaLio.Config;               // settings
using ZallaLio.Config.Exceptions;    // exceptions
using ZallaLio.Config.MailRetrieval; // retrieval account settings
using EvbeDex.Web;                 // add types to the webserver
using ZallaLio.RemoteInterface.DataClasses;// Domain settings data
using EvbeDex.HyperControls;       // add types to the webserver
using EvbeDex.Web.WebControls;     // webserver types

namespace RenbeRix.Main
{
	public partial class frmMessageRetrieval : HelperClasses.CustomPage
	{
		#region UI Utility Properties
		#region MessageRetrieval
		/// <summary>
		/// The id of the account to edit
		/// </summary>
		private string MessageRetrievalID
		{
			get
			{
				// An empty string means a new account. The HasValue and IsNullOrEmpty checks on
				// this value decide between add and update, and whether the limit check runs.
				return Request.QueryString["editid"] ?? String.Empty;
			}
		}
		#endregion

		#endregion

        #region UI INIT
        #region OnInit
        /// <summary>
        /// The handlers are attached here on every request, postbacks included, so the control
        /// events raised later in the page cycle reach them.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            // hooking onClick doesn't work so do it here until its done where it becomes the standard for this app
            btnSave.Click += new EventHandler(btnSave_Click);
			btnCancel.Click += new EventHandler(btnCancel_Click);
			btnTest.Click += new EventHandler(btnTest_Click);
            ddRetrievalType.SelectedIndexChanged += new EventHandler(ddRetrievalType_SelectedIndexChanged);
            ddFolderTransferType.SelectedIndexChanged += new EventHandler(ddFolderTransferType_SelectedIndexChanged);
			base.OnInit(e);
		}
        #endregion

        #region ValidatePageView
        /// <summary>
		/// Verify view permisassions
		/// </summary>
		private void ValidatePageView()
		{
			// A retrieval type is offered only when both the user flag and the domain flag for it
			// are set.
			DomainSettingsData domainSettings = HelperClasses.RemoteWrapper.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.Domain);
			bool enableImapRetrieval = Global.CurrentUser.EnableImapRetrieval;
			bool enablePopRetrieval = Global.CurrentUser.EnablePopRetrieval;
			// this should really never happen but just to be safe.
			if ((!enableImapRetrieval && !enablePopRetrieval) ||
				(!domainSettings.EnableImapRetrieval && !domainSettings.EnablePopRetrieval))
			{
				// Neither the user nor the domain enables any retrieval type, so there is nothing
				// to edit.
				Response.Redirect(WebPath.VirtualAppPath + "Default.aspx");
			}
			else
			{
				// Retrieval Type
				ddRetrievalType.Items.Clear();
				if (enablePopRetrieval && domainSettings.EnablePopRetrieval)
				{
					// The item values "POP" and "IMAP" are what the switch statements in this
					// class match on. The displayed text comes from localized strings.
					ddRetrievalType.Items.Add(new ListItem(HelperClasses.GlobalStrings.POP, "POP"));
				}
				if (enableImapRetrieval && domainSettings.EnableImapRetrieval)
				{
					ddRetrievalType.Items.Add(new ListItem(HelperClasses.GlobalStrings.IMAP, "IMAP"));
				}

				// FolderTransferType
				ddFolderTransferType.Items.Clear();
				// SaveImapAccount and the visibility checks compare these values against
				// "ROOTFOLDERS" and "SUBFOLDERS" with EqualsInvariant.
				ddFolderTransferType.Items.Add(new ListItem(HelperClasses.Strings.Main.frmMessageRetrieval.RootFolders, "RootFolders"));
				ddFolderTransferType.Items.Add(new ListItem(HelperClasses.Strings.Main.frmMessageRetrieval.SubFolders, "SubFolders"));

				// RetrievalMethod
				ddRetrievalMethod.Items.Clear();
				// The save and test code read this back by comparing against "manual".
				ddRetrievalMethod.Items.Add(new ListItem(HelperClasses.GlobalStrings.Manual, "Manual"));
				ddRetrievalMethod.Items.Add(new ListItem(HelperClasses.GlobalStrings.Automatic, "Automatic"));

				// Folders
				Folder[] folders = HelperClasses.RemoteWrapper.ListFolders(Global.CurrentUser, Global.CurrentUser.EmailAddress);
				ddFolders.Items.Clear();
				foreach (Folder folder in folders)
				{
					// Each item shows the folder's TranslatedName and stores its Name, which is
					// what the account's DownloadToFolder holds.
					ListItem item = new ListItem(folder.TranslatedName, folder.Name);
					ddFolders.Items.Add(item);
					// Inbox is preselected when it is listed. Page_Load may later replace this
					// selection with a saved account's folder.
					if (folder.Name.EqualsInvariant("Inbox"))
					{
						ddFolders.SelectedValue = "Inbox";
					}
				}
			}

			// This catches user and domain flags that are each set but never overlap. For example,
			// a user with only POP in a domain with only IMAP gets an empty list and is
			// redirected.
			if (ddRetrievalType.Items.Count == 0)
			{
				// If we somehow have no retrieval types by this point redirect them away.
				Response.Redirect(WebPath.VirtualAppPath + "Default.aspx");
			}
		}
        #endregion
        #endregion

        #region UI Main

        #region Page
        protected void Page_Load(object sender, EventArgs e)
		{
			Title = HelperClasses.GlobalStrings.MessageRetrieval;
			// The work below runs only on the first request. On postbacks the controls keep the
			// values the user entered.
			if (!IsPostBack)
			{
				// This must run before the account is loaded, because the SelectedValue
				// assignments below need the dropdown items to exist.
				ValidatePageView();
				bool useAccountValues = false;
				if (MessageRetrievalID.HasValue())
				{
					// The same id is tried as a POP account first and then as an IMAP account. The
					// first non-null result fills the form.
					var popAccount = HelperClasses.RemoteWrapper.GetUsersPopAccount(Global.CurrentUser, Global.CurrentUser.EmailAddress, MessageRetrievalID);
					if (popAccount != null)
					{
						ddRetrievalType.SelectedValue = "POP";
						txtServerAddress.Text = popAccount.ServerAddress;
						txtPort.Text = popAccount.ServerPort.ToString();
						txtUserName.Text = popAccount.Username;
						txtPassword.Text = popAccount.Password;
						ddRetrievalMethod.SelectedValue = popAccount.IsManualRetrieval ? "Manual" : "Automatic";
						ddFolders.SelectedValue = popAccount.DownloadToFolder;
						chkApopAuthentication.Checked = popAccount.UseApop;
						chkLeaveMessageOnServer.Checked = popAccount.LeaveMailOnServer;
						chkUseSSL.Checked = popAccount.UseSsl;
						chkEnableSpamFilter.Checked = popAccount.EnableSpamFilter;
						useAccountValues = true;
					}
					else
					{
						var imapAccount = HelperClasses.RemoteWrapper.GetUsersImapAccount(Global.CurrentUser, Global.CurrentUser.EmailAddress, MessageRetrievalID);
						if (imapAccount != null)
						{
							ddRetrievalType.SelectedValue = "IMAP";
							txtServerAddress.Text = imapAccount.ServerAddress;
							txtPort.Text = imapAccount.ServerPort.ToString();
							txtUserName.Text = imapAccount.Username;
							txtPassword.Text = imapAccount.Password;
							ddRetrievalMethod.SelectedValue = imapAccount.IsManualRetrieval ? "Manual" : "Automatic";
							ddFolderTransferType.SelectedValue = imapAccount.FolderTransferMethod;
							// The folder list is shown only for the subfolder transfer method. It
							// is set here because ShowImapForm recomputes it only on postbacks.
							ddFolders.Visible = imapAccount.FolderTransferMethod.EqualsInvariant("SUBFOLDERS");
							ddFolders.SelectedValue = imapAccount.DownloadToFolder;
							chkUseSSL.Checked = imapAccount.UseSsl;
							chkEnableSpamFilterInboxOnly.Checked = imapAccount.EnableSpamFilter;
							useAccountValues = true;
						}
					}
				}
				// This covers a new account, or an id that matched neither type. The port defaults
				// from the selected type, which is the first listed: 110 for POP, 143 for IMAP.
				if (!useAccountValues)
				{
					switch (ddRetrievalType.SelectedValue.ToUpperInvariant())
					{
						case "POP":
							txtPort.Text = "110";
							break;
						case "IMAP":
							txtPort.Text = "143";
							break;
					}
				}
				// A saved account keeps its retrieval type; only a new account can choose one.
				ddRetrievalType.ReadOnly = useAccountValues;
				// The handler is called directly with null arguments, which it does not use. This
				// applies the field visibility and the limit check for the initial type.
				ddRetrievalType_SelectedIndexChanged(null, null);
			}
		}
		#endregion

		#region PerformLimitCheck
		/// <summary>
		/// Compares the domain-wide count of accounts of the given type with the domain maximum,
		/// where 0 means no limit. With a maximum of 5 and a total of 5 the limit message is set;
		/// with a maximum of 0 and a total of 40 it is not. A value that matches no case leaves the
		/// maximum at 0, and errors from the remote calls leave no message.
		/// </summary>
		private void PerformLimitCheck(string value)
		{
			try
			{
				DomainSettingsData domainSettings = HelperClasses.RemoteWrapper.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.Domain);
				int maxPopRetrievalAccounts = domainSettings.MaxPopRetrievalAccounts;
				int maxImapRetrievalAccounts = domainSettings.MaxImapRetrievalAccounts;
				int maxServerAccounts = 0;
				int totalAccounts = 0;

				switch (value)
				{
					case "POP":
						totalAccounts = HelperClasses.RemoteWrapper.GetTotalDomainPopRetrievalAccounts(Global.CurrentUser, Global.CurrentUser.Domain);
						maxServerAccounts = maxPopRetrievalAccounts;                        
						break;
					case "IMAP":
						totalAccounts = HelperClasses.RemoteWrapper.GetTotalDomainImapRetrievalAccounts(Global.CurrentUser, Global.CurrentUser.Domain);
						maxServerAccounts = maxImapRetrievalAccounts;                        
						break;
				}

				if (maxServerAccounts != 0 && maxServerAccounts <= totalAccounts)
				{
					ResultFailure = String.Format(HelperClasses.Strings.Main.frmMessageRetrieval.LimitExceededFormat, value);
				}
			}
			catch { }
		}
		#endregion

		#region ddRetrievalType_SelectedIndexChanged
		/// <summary>
		/// Event: Update visibility of UI elements bassed on selected retrieval type
		/// </summary>
		protected void ddRetrievalType_SelectedIndexChanged(object sender, EventArgs e)
		{
			// The value is uppercased so the cases match however the item value is cased.
			string value = ddRetrievalType.SelectedValue.ToUpperInvariant();

			switch (value)
			{
				case "POP":
					ShowPOPForm();
					// The port is swapped only while it still holds the other type's default. A
					// custom port such as 995 is kept, while 143 becomes 110.
					if (txtPort.Text.Trim().Equals("143"))
					{
						txtPort.Text = "110";
					}
					break;
				case "IMAP":
					ShowImapForm();					
					if (txtPort.Text.Trim().Equals("110"))
					{
						txtPort.Text = "143";
					}
					break;
			}

			//make sure it's not an edit
			if (!MessageRetrievalID.HasValue())
			{
				PerformLimitCheck(value);
			}
		}
		#endregion
		#region ShowPOPForm
		/// <summary>
		/// Shows the pop retrieval fields
		/// </summary>
		private void ShowPOPForm()
		{
			// This shows the POP-only options, the all-folder spam filter and the target folder,
			// and hides the IMAP transfer choice.
			chkEnableSpamFilter.Visible = true;
			chkEnableSpamFilterInboxOnly.Visible = false;
			ddFolderTransferType.Visible = false;
			ddFolders.Visible = true;
            chkApopAuthentication.Visible = true;
			chkLeaveMessageOnServer.Visible = true;
		}
		#endregion
		#region ShowImapForm
		/// <summary>
		/// Shows the IMAP retrieval fields
		/// </summary>
		private void ShowImapForm()
		{
			chkEnableSpamFilter.Visible = false;
			chkEnableSpamFilterInboxOnly.Visible = true;
			ddFolderTransferType.Visible = true;
			// On the first load, Page_Load has already set ddFolders.Visible for a saved IMAP
			// account, so here it is recomputed from the dropdown only on postbacks.
			if (IsPostBack)
			{
				ddFolders.Visible = ddFolderTransferType.SelectedValue.EqualsInvariant("SUBFOLDERS");
			}
            chkApopAuthentication.Visible = false;
            chkLeaveMessageOnServer.Visible = false;
		}
		#endregion

		#region ddFolderTransferType_SelectedIndexChanged
		/// <summary>
		/// Sets the visibility of the folders combo box when the selection change event is beind fired
		/// </summary>
		protected void ddFolderTransferType_SelectedIndexChanged(object sender, EventArgs e)
		{
			ddFolders.Visible = ddFolderTransferType.SelectedValue.EqualsInvariant("SUBFOLDERS");
		}
		#endregion

		#region btnSave_Click
		/// <summary>
		/// Handles the save button press
		/// </summary>
		protected void btnSave_Click(object sender, EventArgs e)
		{
			// check validators
			if (!ValidateSettings())
			{ 
				return;
			}
			try
			{
				// The raw SelectedValue is used, so the cases must match the item values "POP" and
				// "IMAP" exactly.
				string value = ddRetrievalType.SelectedValue;

				switch (value)
				{
					case "POP":
						SavePOPAccount();
						break;
					case "IMAP":
						// An IMAP account whose username, once trimmed, equals the user's own
						// address is refused with a message, and nothing is saved.
						if (Global.CurrentUser.EmailAddress.EqualsInvariant(txtUserName.Text.Trim()))
						{
							ResultFailure = HelperClasses.GlobalStrings.MessageRetrievalUsername;
							return;
						}
						SaveImapAccount();
						break;
				}
			}
			catch (DomainLimitExceededException)
			{
				ResultFailure = String.Format(HelperClasses.Strings.Main.frmMessageRetrieval.LimitExceededFormat, ddRetrievalType.SelectedValue);
				return;
			}			
			// This point is reached only after a save that did not return early.
			Response.Redirect(WebPath.VirtualAppPath + "Main/frmMessageRetrievals.aspx");
		}
		/// <summary>
		/// Saves a pop account to the database
		/// </summary>
		private void SavePOPAccount()
		{
			PopAccountConfig popAccount = new PopAccountConfig();

			if (!String.IsNullOrEmpty(MessageRetrievalID))
			{
				// When editing, the stored account replaces the new instance, so its fields that
				// the form does not cover keep their saved values. The form fields below then
				// overwrite the rest.
				popAccount = HelperClasses.RemoteWrapper.GetUsersPopAccount(Global.CurrentUser, Global.CurrentUser.EmailAddress, MessageRetrievalID);
			}

			popAccount.ServerAddress = txtServerAddress.Text.Trim();
			// The port is taken from the text as entered, without trimming.
			popAccount.ServerPort = int.Parse(txtPort.Text);
			popAccount.Username = txtUserName.Text.Trim();
			popAccount.LeaveMailOnServer = chkLeaveMessageOnServer.Checked;
			popAccount.UseApop = chkApopAuthentication.Checked;
			popAccount.UseSsl = chkUseSSL.Checked;
			popAccount.DownloadToFolder = ddFolders.SelectedValue;
			popAccount.EnableSpamFilter = chkEnableSpamFilter.Checked;
			popAccount.IsManualRetrieval = ddRetrievalMethod.SelectedValue.EqualsInvariant("manual");
			popAccount.Password = txtPassword.Text.Trim();

			if (!String.IsNullOrEmpty(MessageRetrievalID))
			{
				// The non-empty editid chooses update; otherwise the account is added, which can
				// raise the domain-limit exception caught in btnSave_Click.
				HelperClasses.RemoteWrapper.UpdateUserPopAccount(Global.CurrentUser, Global.CurrentUser.EmailAddress, popAccount);
			}
			else
			{
				HelperClasses.RemoteWrapper.AddUserPopAccount(Global.CurrentUser, Global.CurrentUser.EmailAddress, popAccount);
			}
		}
		/// <summary>
		/// Saves an imap account to the database
		/// </summary>
		private void SaveImapAccount()
		{
			ImapAccountConfig imapAccount = new ImapAccountConfig();

			if (!String.IsNullOrEmpty(MessageRetrievalID))
			{
				// As with POP, editing starts from the stored IMAP account so that unlisted fields
				// survive the update.
				imapAccount = HelperClasses.RemoteWrapper.GetUsersImapAccount(Global.CurrentUser, Global.CurrentUser.EmailAddress, MessageRetrievalID);
			}

			imapAccount.ServerAddress = txtServerAddress.Text.Trim();
			imapAccount.ServerPort = int.Parse(txtPort.Text);
			imapAccount.Username = txtUserName.Text.Trim();
			imapAccount.UseSsl = chkUseSSL.Checked;
			imapAccount.IsManualRetrieval = ddRetrievalMethod.SelectedValue.EqualsInvariant("manual");
			imapAccount.Password = txtPassword.Text.Trim();
			//its supposed to be empty if you don't want to move them anywhere
			imapAccount.DownloadToFolder = ddFolderTransferType.SelectedValue.EqualsInvariant("ROOTFOLDERS") ? String.Empty : ddFolders.SelectedValue;
			imapAccount.FolderTransferMethod = ddFolderTransferType.SelectedValue;
			imapAccount.EnableSpamFilter = chkEnableSpamFilterInboxOnly.Checked;

			if (!String.IsNullOrEmpty(MessageRetrievalID))
			{
				HelperClasses.RemoteWrapper.UpdateUserImapAccount(Global.CurrentUser, Global.CurrentUser.EmailAddress, imapAccount);
			}
			else
			{
				HelperClasses.RemoteWrapper.AddUserImapAccount(Global.CurrentUser, Global.CurrentUser.EmailAddress, imapAccount);
			}
		}
		#endregion
		#region btnCancel_Click
		/// <summary>
		/// Handles the cancel button press
		/// </summary>
		protected void btnCancel_Click(object sender, EventArgs e)
		{
			//redirect back to the message retrievals
			Response.Redirect(WebPath.VirtualAppPath + "Main/frmMessageRetrievals.aspx");
		}
		#endregion
		#region btnTest_Click
		/// <summary>
		/// Handles the test button press
		/// </summary>
		protected void btnTest_Click(object sender, EventArgs e)
		{
			// check validators
			if (!ValidateSettings())
			{ 
				return;
			}
			// testSuccess stays false when the type matches neither case, which reports failure.
			bool testSuccess = false;
			switch (ddRetrievalType.SelectedValue)
			{
				case "POP":
					var user = Global.CurrentUser;
					var userEmail = Global.CurrentUser.EmailAddress;
					// A fresh config is built even when editing, so only the values on the form
					// reach the test.
					PopAccountConfig popAccount = new PopAccountConfig();
					//the account isn't saved yet, so we have to feed it everything
					popAccount.ServerAddress = txtServerAddress.Text.Trim();
					popAccount.ServerPort = int.Parse(txtPort.Text);
					popAccount.Username = txtUserName.Text.Trim();
					popAccount.LeaveMailOnServer = chkLeaveMessageOnServer.Checked;
					popAccount.UseApop = chkApopAuthentication.Checked;
					popAccount.UseSsl = chkUseSSL.Checked;
					popAccount.DownloadToFolder = ddFolders.SelectedValue;
					popAccount.EnableSpamFilter = chkEnableSpamFilter.Checked;
					popAccount.IsManualRetrieval = ddRetrievalMethod.SelectedValue.EqualsInvariant("manual");
					popAccount.Password = txtPassword.Text.Trim();
					testSuccess = HelperClasses.RemoteWrapper.TestPopConnection(user, userEmail, popAccount);
					break;
				case "IMAP":
					var user2 = Global.CurrentUser;
					var userEmail2 = Global.CurrentUser.EmailAddress;
					ImapAccountConfig imapAccount = new ImapAccountConfig();
					//the account isn't saved yet, so we have to feed it everything
					imapAccount.ServerAddress = txtServerAddress.Text.Trim();
					imapAccount.ServerPort = int.Parse(txtPort.Text);
					imapAccount.Username = txtUserName.Text.Trim();
					imapAccount.UseSsl = chkUseSSL.Checked;					
					// Unlike SaveImapAccount, the test passes the selected folder whatever the
					// transfer method is.
					imapAccount.DownloadToFolder = ddFolders.SelectedValue;
					imapAccount.FolderTransferMethod = ddFolderTransferType.SelectedValue;
					imapAccount.IsManualRetrieval = ddRetrievalMethod.SelectedValue.EqualsInvariant("manual");
					imapAccount.Password = txtPassword.Text.Trim();
					imapAccount.EnableSpamFilter = chkEnableSpamFilterInboxOnly.Checked;
					testSuccess = HelperClasses.RemoteWrapper.TestImapConnection(user2, userEmail2, imapAccount);
					break;
			}
			// The result of the remote connection test picks which message property is set; the
			// page stays open in both cases.
			if (testSuccess)
			{
				ResultSuccess = HelperClasses.GlobalStrings.RetrievalConnectionTestSuccess;
			}
			else
			{
				ResultFailure = HelperClasses.GlobalStrings.RetrievalConnectionTestFailure;
			}
		}
		#endregion
		#endregion
	}
}
