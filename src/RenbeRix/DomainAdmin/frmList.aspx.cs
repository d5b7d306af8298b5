/*
 * Lets a user create a new mailing list on their own domain or edit an existing one. On the first
 * request, Page_Load chooses edit or add mode from the "listname" query value and keeps that
 * choice in view state. It then fills the moderator and posting-option drop-downs and, when
 * editing, copies the list's server settings into the controls. On save, the input is checked and
 * the control values are copied into a MailListBaseSettings object, fetched from the server when
 * editing and new when adding. A new list is created first and then given those settings; the list
 * is reloaded, and the page redirects to the mail list page only if ResultFailure stayed empty.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using EvbeDex.Web.Controls;
using EvbeDex.ZallaLio.Remoting;
using EvbeDex.LicensingEx;
using RenbeRix.HelperClasses;
using ZallaLio.RemoteInterface.DataClasses;
using ZallaLio.Config.Exceptions;

namespace RenbeRix.DomainAdmin
{
	public class frmList : CustomPage
	{
		/// <summary>
		/// Keys passed to PageString to get this page's localized texts; PAGE_ErrorAlreadyTaken
		/// resolves to the key "ErrorAddressUsed", not to its own name.
		/// </summary>
		private const string PAGE_TITLE_Edit = "TITLE_Edit";
		private const string PAGE_TITLE_Add = "TITLE_Add";
		private const string PAGE_FailedToLoad = "FailedToLoad";
		private const string PAGE_ReplyToList = "ReplyToList";
		private const string PAGE_EnableHeader = "EnableHeader";
		private const string PAGE_EnableLIST = "EnableLIST";
		private const string PAGE_EnableFooter = "EnableFooter";
		private const string PAGE_EnableSubscriptions = "EnableSubscriptions";
		private const string PAGE_EnablePostersList = "EnablePostersList";
		private const string PAGE_EnableDigest = "EnableDigest";
		private const string PAGE_AllowSubjectUnsub = "AllowSubjectUnsub";
		private const string PAGE_ChooseModerator = "ChooseModerator";
		private const string PAGE_PostOption_Anyone = "PostOption_Anyone";
		private const string PAGE_PostOption_Subscribers = "PostOption_Subscribers";
		private const string PAGE_PostOption_Moderator = "PostOption_Moderator";
		private const string PAGE_ErrorNoModerator = "ErrorNoModerator";
		private const string PAGE_ErrorFailedToApplySetting = "ErrorFailedToApplySetting";
		private const string PAGE_ErrorListLimitReached = "ErrorListLimitReached";
		private const string PAGE_ErrorAlreadyTaken = "ErrorAddressUsed";
		private const string PAGE_ErrorFailedToCreate = "ErrorFailedToCreate";
		/// <summary>
		/// Protected code-behind fields that ASP.NET binds to the controls with the same IDs in the
		/// page markup.
		/// </summary>
		protected System.Web.UI.WebControls.Label lblAltMenu;
		protected EvbeDex.Web.Controls.ValidatedTextBox txtListName;
		protected System.Web.UI.WebControls.DropDownList lstListAdmin;
		protected System.Web.UI.WebControls.DropDownList lstPostOption;
		protected System.Web.UI.WebControls.CheckBox chkReplyToList;
		protected System.Web.UI.WebControls.CheckBox chkEnableDigestMode;
		protected System.Web.UI.WebControls.CheckBox chkEnablePostersList;
		protected System.Web.UI.WebControls.CheckBox chkEnableSubjectPrefix;
		protected EvbeDex.Web.Controls.ValidatedTextBox txtSubjectPrefix;
		protected System.Web.UI.WebControls.CheckBox chkEnablePassword;
		protected EvbeDex.Web.Controls.ValidatedTextBox txtPassword;
		protected System.Web.UI.WebControls.CheckBox chkEnableHeader;
		protected System.Web.UI.WebControls.CheckBox chkEnableFooter;
		protected System.Web.UI.WebControls.CheckBox chkAllowUnsubscribeFromSubject;
		protected EvbeDex.Web.Controls.ValidatedTextBox txtMaxMessageSize;
		protected EvbeDex.Web.Controls.ValidatedTextBox txtMaxRecipientsPerMessage;
		protected EvbeDex.Web.Controls.ValidatedTextBox txtDescription;
		protected System.Web.UI.WebControls.Label lblListName;
		protected System.Web.UI.WebControls.CheckBox chkEnableListCommand;
		protected System.Web.UI.WebControls.CheckBox chkEnableSubscriptions;
		protected EvbeDex.Web.Controls.CustomPageTitle titleControl;
		protected RenbeRix.UserControls.SkinTextImageButton SaveTextImageButton;
		protected RenbeRix.UserControls.IconBarSeparator IconBarSeparator1;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel2;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel1;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel3;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel4;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel5;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel6;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel7;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel8;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel9;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel10;
		protected RenbeRix.UserControls.SkinTextImageButton CancelTextImageButton;
		protected System.Web.UI.HtmlControls.HtmlTable ListMessagesTable;
	
		#region Web Form Designer generated code
		/// <summary>
		/// InitializeComponent runs before base.OnInit so the Load and PreRender handlers are
		/// attached before those events fire.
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
			this.SaveTextImageButton.Click += new System.EventHandler(this.SaveTextImageButton_Click);
			this.Load += new System.EventHandler(this.Page_Load);
			this.PreRender += new System.EventHandler(this.frmList_PreRender);

		}
		#endregion

		public frmList() : base()
		{
			this.SkinPart = "Standard";
		}

		/// <summary>
		/// Sets all links on the page
		/// </summary>
		public void SetLinks()
		{
			// Runs at the start of every Page_Load, postbacks included, before the IsPostBack
			// branch.
			CancelTextImageButton.NavigateURL = ZallaLioPaths.MailListPageName;
			// The password and subject-prefix check boxes share the global "Enabled" caption; the
			// others use this page's own keys.
			chkEnablePassword.Text = GlobalString(GLOBAL_Enabled);
			chkEnableSubjectPrefix.Text = GlobalString(GLOBAL_Enabled);
			chkReplyToList.Text = PageString(PAGE_ReplyToList);
			chkEnableHeader.Text = PageString(PAGE_EnableHeader);
			chkEnableListCommand.Text = PageString(PAGE_EnableLIST);
			chkEnableFooter.Text = PageString(PAGE_EnableFooter);
			chkEnableSubscriptions.Text = PageString(PAGE_EnableSubscriptions);
			chkEnablePostersList.Text = PageString(PAGE_EnablePostersList);
			chkEnableDigestMode.Text = PageString(PAGE_EnableDigest);
			chkAllowUnsubscribeFromSubject.Text = PageString(PAGE_AllowSubjectUnsub);
		}
		
		private void Page_Load(object sender, System.EventArgs e)
		{
			SetLinks();

			if (!IsPostBack)
			{
				string listName = Request.QueryString["listname"];
				// Only a non-null value with at least one non-space character means edit mode; for
				// example "?listname=%20" trims to "" and opens the page in add mode.
				EditMode = listName != null && listName.Trim().Length > 0;
	
				// Set the title
				if (EditMode)
					Title = PageString(PAGE_TITLE_Edit);
				else
					Title = PageString(PAGE_TITLE_Add);
			
				// The drop-downs must be filled before LoadList, because LoadSettings selects
				// values in them.
				PopulateUsers();
				PopulatePostOptions();
		
				if (EditMode)
				{
					try
					{
						LoadList(listName);
					}
					catch (Exception ex)
					{
						// A load failure is reported and logged but not rethrown, so the page
						// still renders with the drop-down defaults.
						ResultFailure = string.Format(PageString(PAGE_FailedToLoad), listName);
						Utility.LogError(ex, ResultFailure);
					}
				}
				else
				{
					// The &nbsp; entities count toward the 30-character limit, so only a domain
					// longer than 17 characters is cut. A 20-character domain gives length 33,
					// which is cut to 29 characters plus "...", keeping the 13-character prefix
					// and the first 16 domain characters.
					lblListName.Text = "&nbsp;@&nbsp;" + Global.CurrentUser.domain;
					if (lblListName.Text.Length > 30)
						lblListName.Text = lblListName.Text.Substring(0, 29) + "...";
					txtListName.Visible = true;
				}

				// Don't allow a leading or trailing space for the friendly name
				txtListName.InvalidChars = new char[] {' '};
			}
		}

		private void LoadList(string listName)
		{
			listName = listName.Split('@')[0];

			string listAppend = listName + "@" + Global.CurrentUser.domain;
			MailListBaseSettings settings = RemoteWrapper.GetMailListMainSettings(Global.CurrentUser, listAppend);
			LoadSettings(settings, listName);
		}

		/// <summary>
		/// listName is the local part only; the domain always comes from the current user.
		/// </summary>
		private void LoadSettings(MailListBaseSettings settings, string listName)
		{
			// Set list specific settings
			txtListName.Text = listName;
			if (EditMode)
			{
				// In edit mode the full address is shown HTML-encoded and the text box is hidden,
				// so an existing list's name cannot be changed here.
				lblListName.Text = HttpUtility.HtmlEncode(listName + "@" + Global.CurrentUser.domain);
				txtListName.Visible = false;
			}
			else
			{
				lblListName.Text = "&nbsp;@&nbsp;" + Global.CurrentUser.domain;
				if (lblListName.Text.Length > 30)
					lblListName.Text = lblListName.Text.Substring(0, 29) + "...";
				txtListName.Visible = true;
			}
			txtDescription.Text = settings.description;
			try
			{
				// Setting SelectedValue to a value not in the list throws. It is swallowed so that
				// a moderator who is not among the domain's users leaves the "choose moderator"
				// placeholder selected, which the save handler then rejects.
				lstListAdmin.SelectedValue = settings.moderator;
			}
			catch {}
			
			// Set general settings
			chkAllowUnsubscribeFromSubject.Checked = settings.allowUnsubscribeViaSubject;
			// The page offers "enable" boxes for settings stored as "disable" flags, so the value
			// is negated here and negated back when saving.
			chkEnableListCommand.Checked = !settings.disableListCommand;
			chkEnableSubscriptions.Checked = !settings.disableSubscriptions;
			chkEnableDigestMode.Checked = settings.enableDigest;
			chkEnablePostersList.Checked = settings.enablePosterList;
			txtMaxMessageSize.Text = settings.maxMessageSize.ToString();
			txtPassword.Text = settings.password;
			// Selects by the enum's integer value as text, matching the item values from
			// PopulatePostOptions. A value not among the three options throws, and Page_Load's
			// catch reports the load failure.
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
		/// Populates the drop down list of users that can administrate this list
		/// </summary>
		private void PopulateUsers()
		{
			// Lists the users of the current user's domain; Array.Sort orders them by UserData's
			// own comparison.
			UserData[] users = RemoteWrapper.ListUsers(Global.CurrentUser, Global.CurrentUser.domain);
			
			// Sort the users
			Array.Sort(users);
			
			lstListAdmin.Items.Clear();
			// Placeholder at index 0 with an empty value; the save handler treats index 0 as "no
			// moderator chosen".
			lstListAdmin.Items.Add(new ListItem(PageString(PAGE_ChooseModerator), ""));
			
			foreach(UserData user in users)
			{
				// Each item shows the user name but carries the e-mail address as its value, so
				// the moderator is stored as an address.
				lstListAdmin.Items.Add(new ListItem(user.userName, user.EmailAddress));
			}
			
			lstListAdmin.SelectedIndex = 0;
		}
		
		/// <summary>
		/// Populates the posting options
		/// </summary>
		private void PopulatePostOptions()
		{
			lstPostOption.Items.Clear();
			lstPostOption.Items.Add(new ListItem(PageString(PAGE_PostOption_Anyone), ((int)MailListPostOptions.Anyone).ToString()));
			lstPostOption.Items.Add(new ListItem(PageString(PAGE_PostOption_Subscribers), ((int)MailListPostOptions.SubscribersOnly).ToString()));
			lstPostOption.Items.Add(new ListItem(PageString(PAGE_PostOption_Moderator), ((int)MailListPostOptions.ModeratorOnly).ToString()));
			// Index 2 is the ModeratorOnly option, the default for a new list.
			lstPostOption.SelectedIndex = 2;
		}
		
		/// <summary>
		/// Whether the page is in edit mode (as opposed to Add mode)
		/// </summary>
		protected bool EditMode
		{
			get
			{
				// Kept in view state because the query string is read only on the first request; a
				// missing entry reads as false, which means add mode.
				object o = ViewState["__EditMode"];
				return o != null && (bool)o;
			}
			set
			{
				ViewState["__EditMode"] = value;
			}
		}
	
		private void frmList_PreRender(object sender, System.EventArgs e)
		{
		}

		private void SaveTextImageButton_Click(object sender, System.EventArgs e)
		{
			if (!EditMode)
			{
				txtListName.CheckIsEmail = true;
				txtListName.Text = txtListName.Text.Split('@')[0] + "@" + Global.CurrentUser.domain;
			}

			if (!VerifyInput())
			{
				// The box is restored to the local part on both outcomes, so the user only ever
				// sees the name without the domain.
				txtListName.Text = txtListName.Text.Split('@')[0];
				return;
			}
			
			txtListName.Text = txtListName.Text.Split('@')[0];
			// Checked after VerifyInput, so a missing moderator is reported only once the other
			// input passes.
			if (lstListAdmin.SelectedIndex == 0) // 0 index is "choose mod"
			{
				ResultFailure = PageString(PAGE_ErrorNoModerator);
				return;
			}

			// Create the MailListBaseSettings object
			string listName = string.Format("{0}@{1}", txtListName.Text, Global.CurrentUser.domain);
			MailListBaseSettings settings;
			// When editing, the current server settings are the starting point, so any fields this
			// page does not set keep their stored values.
			if (EditMode)
				settings = RemoteWrapper.GetMailListMainSettings(Global.CurrentUser, listName);
			else
				settings = new MailListBaseSettings();

			// Set the settings 
			settings.description = txtDescription.Text;
			settings.moderator = lstListAdmin.SelectedValue;
			settings.allowUnsubscribeViaSubject = chkAllowUnsubscribeFromSubject.Checked;
			settings.disableListCommand = !chkEnableListCommand.Checked;
			settings.disableSubscriptions = !chkEnableSubscriptions.Checked;
			settings.enableDigest = chkEnableDigestMode.Checked;
			settings.enablePosterList = chkEnablePostersList.Checked;
			settings.maxMessageSize = int.Parse(txtMaxMessageSize.Text);
			settings.password = txtPassword.Text;
			// Turns the selected item's value back into the enum, the inverse of the conversion in
			// LoadSettings.
			settings.postingPermissions = (MailListPostOptions)int.Parse(lstPostOption.SelectedValue);
			settings.prependSubject = chkEnableSubjectPrefix.Checked;
			settings.recipientsPerMessage = int.Parse(txtMaxRecipientsPerMessage.Text);
			settings.replyToList = chkReplyToList.Checked;
			settings.requirePassword = chkEnablePassword.Checked;
			settings.subject = txtSubjectPrefix.Text;
			settings.useHeader = chkEnableHeader.Checked;
			settings.useTrailer = chkEnableFooter.Checked;
			
			// Everything seems okay - apply settings!
			ResultFailure = string.Empty;

			if (EditMode)
			{
				try
				{
					RemoteWrapper.SetMailListMainSettings(Global.CurrentUser, listName, settings);
				}
				catch (Exception ex)
				{
					ResultFailure = GlobalString(GLOBAL_FailedToSaveSettings);
					Utility.LogError(ex, "Failed to apply settings for mail list: " + listName);
				}
			}
			else
			{
				try
				{
					// The list is created with name, moderator and description, then given its
					// full settings in a separate call. If that second call fails, the list
					// already exists, and the early return skips the reload and the redirect.
					RemoteWrapper.AddMailList(Global.CurrentUser, Global.CurrentUser.domain, txtListName.Text.Split('@')[0], lstListAdmin.SelectedValue, txtDescription.Text);
					try
					{
						RemoteWrapper.SetMailListMainSettings(Global.CurrentUser, listName, settings);
					}
					catch (Exception ex)
					{
						ResultFailure = PageString(PAGE_ErrorFailedToApplySetting);
						Utility.LogError(ex, "Failed to apply settings for a new mail list: " + listName);
						return;
					}

				}
				catch (EvbeDex.ZallaLio.MailStore.NameInUseException)
				{
					ResultFailure = PageString(PAGE_ErrorAlreadyTaken);
					return;
				}
				catch (DomainLimitExceededException)
				{
					ResultFailure = PageString(PAGE_ErrorListLimitReached);
					return;
				}
				catch (Exception ex)
				{
					ResultFailure = PageString(PAGE_ErrorFailedToCreate);
					Utility.LogError(ex, "Failed to create mail list: " + listName);
					return;
				}
			}
			
			// Reload the list now that we've had success
			LoadList(listName);
			// Redirects only when no step above set a failure message.
			if (ResultFailure == string.Empty)
				Response.Redirect(ZallaLioPaths.MailListPageName);
		}

	}
}
