/*
 * Adds a new mailbox user or edits an existing one; the mode depends only on whether the
 * "username" query parameter is present. Page_Load sets up the tabs, the rename and show-password
 * buttons, and puts the shared settings control into its new-user or edit-user form. Saving runs
 * in order: validation, loading the server copies when editing, letting the control fill them,
 * keeping them in ViewState, an Active Directory check for users who are not locally
 * authenticated, then SaveUserSettings and UpdateUserGroups. Finally the global address list entry
 * for the user is updated or added, and the browser is sent back to frmUsers.aspx.
 */
using System;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Logs;
using RenbeRix.HelperClasses.Misc;
using Utility = RenbeRix.HelperClasses.Misc.Utility;
using RenbeRix.UserControls;
using ZallaLio.RemoteInterface.DataClasses;
using EvbeDex.HyperControls;
using EvbeDex.Web.WebControls;
using ZallaLio.Config;
using ZallaLio.Config.Exceptions;
using EvbeDex.Common.Logging;
using DATA = RenbeRix.HelperClasses.RemoteWrapper;
using System.Linq;

namespace RenbeRix.DomainAdmin
{
	public class frmUser : CustomPage
	{
		protected MenuBar menuUser;
		protected MenuItem btnSave, btnRename, btnShowPassword, btnCancel;
		protected HyperTabStrip TabStrip;
		protected HyperTabItem tabUser, tabDisplay, tabCompose, tabForward, tabGroups, tabThrottle, tabPlusAddress, tabServiceAccess;

		protected System.Web.UI.WebControls.LinkButton lnkRefresh;

		protected RenbeRix.UserControls.UserSettings wucUserSettings;

		/// <summary>
		/// The key is "frmUser.UserData" in ViewState, so the value survives postbacks; the "as"
		/// cast yields null when nothing is stored.
		/// </summary>
		public UserData UserData { get { return ViewState[nameof(frmUser) + "."  + nameof(UserData)] as UserData; } set { ViewState[nameof(frmUser) + "." + nameof(UserData)] = value; } }
		private UserMailSettingsData UserSettings { get { return ViewState[nameof(frmUser) + ".UserMailSettingsData"] as UserMailSettingsData; } set { ViewState[nameof(frmUser) + ".UserMailSettingsData"] = value; } }
		private MailboxForwardList UserForwardList { get { return ViewState[nameof(frmUser) + ".MailboxForwardList"] as MailboxForwardList; } set { ViewState[nameof(frmUser) + ".MailboxForwardList"] = value; } }

		/// <summary>
		/// Backing fields that cache AddingNewUser for the current request.
		/// </summary>
		private bool _addingNewUser;
		private bool _addingNewUserDetermined;

		/// <summary>
		/// Computed once per request and cached; it is true only when "username" is missing
		/// entirely, so "?username=" with an empty value still counts as editing.
		/// </summary>
		private bool AddingNewUser
		{
			get
			{
				if(!_addingNewUserDetermined)
				{
					string username = Request.QueryString["username"];

					_addingNewUser = username == null;
					_addingNewUserDetermined = true;
				}

				return _addingNewUser;
			}
		}

		public string Username { get { return Request.QueryString["username"] ?? string.Empty; } }
		private string UserDomain { get { return Request.QueryString["domain"] ?? Global.CurrentUser.Domain; } }
		/// <summary>
		/// With username "sales", no "domain" parameter and a current domain "d", this gives
		/// "sales@d".
		/// </summary>
		public string EmailAddress { get { return Username + "@" + UserDomain; } }


		protected override void OnInit(EventArgs e)
		{
			btnSave.Click += btnSave_Click;
			lnkRefresh.Click += lnkRefresh_Click;
			btnShowPassword.Click += btnShowPassword_Click;
			Load += Page_Load;
			base.OnInit(e);

			wucUserSettings.TabStrip = TabStrip;
		}// OnInit ()


		private void lnkRefresh_Click(object sender, EventArgs e)
		{
		}// lnkRefresh_Click ()


		private void Page_Load(object sender, EventArgs e)
		{
			// Cancel always returns to the user list.
			btnCancel.NavigateUrl = "frmUsers.aspx";

			Title = Global.IsImpersonating ? GlobalStrings.Users + " [" + Global.CurrentUser.Domain + "]" : GlobalStrings.Users;

			tabThrottle.Visible = HasEnterpriseFunctionality;
			tabGroups.Visible = HasEnterpriseFunctionality;

			// Fetched on every request, so the service-access tab follows the domain setting on
			// each load and takes no account of impersonation.
			var domainSettings = DATA.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.Domain);
			tabServiceAccess.Visible = domainSettings.EnableDomainUserServiceControl;

			// Rename is hidden for a new user and when the page shows the signed-in user's own
			// address, compared with EqualsInvariant.
			if(!IsPostBack)
				btnRename.Visible = !AddingNewUser && !EmailAddress.EqualsInvariant(Global.CurrentUser.EmailAddress);

			if(AddingNewUser)
			{
				btnShowPassword.Visible = false;
				wucUserSettings.DisplayNewUserForm();
			}
			else
			{
				try
				{
					wucUserSettings.DisplayEditUserForm();

					// The address is rebuilt from the same query parameters that Username and
					// UserDomain read.
					string username = Request.QueryString["username"] ?? string.Empty;
					string domain = Request.QueryString["domain"] ?? Global.CurrentUser.Domain;
					UserData uData = DATA.GetUser(Global.CurrentUser, string.Format("{0}@{1}", username, domain));
					bool initAsVisible = Global.CurrentAdmin != null && uData.SecurityFlags.AuthType == AuthenticationType.ZallaLio;
					// The password button is only shown to system administrators, for locally authenticated users,
					// when viewing of passwords is allowed.
					if(initAsVisible && DATA.GetGlobalMailSettings(Global.CurrentUser).SysAdminSettings.allowViewingOfPasswords)
						initAsVisible = true;
					else
						initAsVisible = false;

					btnShowPassword.Visible = initAsVisible;
				}
				catch
				{
					// Any failure while loading the user or the global settings simply hides the
					// password button.
					btnShowPassword.Visible = false;
				}
			}
		}// Page_Load ()


		private void btnSave_Click(object sender, EventArgs e)
		{
			if(!ValidateSettings())
				return;

			UserData user = null;
			UserMailSettingsData settings = null;
			MailboxForwardList fwdList = null;

			// When editing, the current server copies are loaded so the control can change them
			// through ref; for a new user they start as null, and the later steps depend on the
			// control having filled them.
			if(!AddingNewUser)
			{
				user = DATA.GetUser(Global.CurrentUser, string.Format("{0}@{1}", Username, UserDomain));
				settings = DATA.GetUsersMailSettings(Global.CurrentUser, user.EmailAddress);
				fwdList = DATA.GetMailboxForwardList(Global.CurrentUser, user.EmailAddress);
			}

			try
			{
				// Any exception from the control is shown by its message, and nothing is saved.
				wucUserSettings.GetUserSettings(ref user, ref settings, ref fwdList, AddingNewUser);
			}
			catch(Exception ex)
			{
				ResultFailure = ex.Message;
				return;
			}

			// place the objects in the view state in case there are exceptions
			// and we do not want to recall the if blocks above
			UserData = user;
			UserSettings = settings;
			UserForwardList = fwdList;

			var domainSettings = DATA.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.Domain);

			// still need to verify stuff for windows users or users with smtp ad accounts; without AD
			// integration there is nothing to verify, our current users only use AD integration for auth
			if(UserData.SecurityFlags.AuthType != AuthenticationType.ZallaLio && domainSettings.ActiveDirectoryIntegration)
			{
				ContactData[] users = DATA.GetActiveDirectoryUsers(Global.CurrentUser, UserData.SecurityFlags.AuthenticatingWindowsDomain, true);
				// The AD name is used when it is non-empty; otherwise UserName is used, so
				// UserName "jdoe" with an empty AdUsername is looked up as "jdoe".
				string authUsername = user.AdUsername.HasValue() ? user.AdUsername : user.UserName;

				// No matching AD account means the save stops before anything is written.
				if(!users.Any(cd => cd.Username.EqualsInvariant(authUsername)))
				{
					ResultFailure = Strings.DomainAdmin.frmUser.NoWindowsDomainWarning;

					// Registers a startup script that calls ToggleAuthFields on the client, so the
					// authentication fields are refreshed in the response that carries the
					// warning.
					System.Web.UI.ScriptManager.RegisterStartupScript(Page, GetType(), "RefreshToggle", "ToggleAuthFields();", true);

					return;
				}
			}

			// On failure SaveUserSettings has already set ResultFailure.
			if(!SaveUserSettings(UserData, UserSettings, UserForwardList))
				return;

			var gal = DATA.GetGAL(Global.CurrentUser, Global.CurrentUser.Domain);
			bool newUser = true;

			// Every entry whose Email equals the address (plain ordinal ==) receives the new
			// contact details; a match means no new entry is added.
			foreach(GALUser user2 in gal.RawUserList.Cast<GALUser>().Where(gu => gu.Email == UserData.EmailAddress))
			{
				user2.FullName = UserSettings.UserContactInfo.FullName;
				user2.DisplayAs = UserSettings.UserContactInfo.DisplayAs;
				user2.HideFromLdap = UserSettings.UserContactInfo.HideFromLdap;
				user2.Guid = UserSettings.UserContactInfo.Guid;
				newUser = false;
			}

			if(newUser)
				gal.RawUserList.Add(new GALUser(UserSettings.UserContactInfo.DisplayAs, UserData.EmailAddress)
				{
					Guid = UserSettings.UserContactInfo.Guid,
					FullName = UserSettings.UserContactInfo.FullName,
					HideFromLdap = UserSettings.UserContactInfo.HideFromLdap
				});

			// The whole list is written back under the user's domain.
			DATA.SetGAL(Global.CurrentUser, UserData.Domain, gal);

			// The ViewState copies are cleared, then Redirect with true ends the response.
			ResetSessionData();
			Response.Redirect("frmUsers.aspx", true);
		}// btnSave_Click ()


		/// <summary>
		/// Returns true when the add or update succeeds; otherwise it sets ResultFailure and
		/// returns false, so the caller only has to stop.
		/// </summary>
		private bool SaveUserSettings(UserData user, UserMailSettingsData settings, MailboxForwardList fwdList)
		{
			if(AddingNewUser)
			{
				try
				{
					DATA.AddUser(Global.CurrentUser, Global.CurrentUser.Domain, user);
					// We have to do this update because the above call does not set these properties...
					DATA.UpdateUser(Global.CurrentUser, user.EmailAddress, user);

					// This is only required for new users because when the user is created the forward list is sent
					// and they already have an empty forward list, but will not send it again if it's empty
					DATA.SetMailboxForwardList(Global.CurrentUser, user.EmailAddress, fwdList);

					// The user's own address is added to the contact address list only if absent,
					// so it never appears twice.
					if(!settings.UserContactInfo.EmailAddressList.Contains(user.EmailAddress))
						settings.UserContactInfo.EmailAddressList.Add(user.EmailAddress);

					// IsNew is true only during this call and is cleared again, so the object kept
					// in ViewState is not left marked as new.
					settings.IsNew = true;
					DATA.SetUsersMailSettings(Global.CurrentUser, user.EmailAddress, settings);
					settings.IsNew = false;

					UpdateUserGroups(user, settings);

					AdministrativeLog.Instance.Log(string.Format("New user '{0}' added on domain '{1}' by '{2}'", user.EmailAddress, Global.CurrentUser.Domain, Global.CurrentUser.EmailAddress), LogLevels.Information);
				}
				catch (EvbeDex.ZallaLio.MailStore.NameInUseException ex)
				{
					Utility.LogError(ex, "Could not create user.");
					ResultFailure = Strings.DomainAdmin.frmUser.ErrorUserNotCreated + ": " + Strings.DomainAdmin.frmUser.UsernameExists;
					return false;
				}
				catch (EvbeDex.ZallaLio.MailStore.NameReservedException ex)
				{
					Utility.LogError(ex, "Could not create user.");
					ResultFailure = Strings.DomainAdmin.frmUser.ErrorUserNotCreated + ": " + GlobalStrings.UsernameReserved;
					return false;
				}
				catch(DomainLimitExceededException ex)
				{
					// The specific failures are caught before the general Exception so each gets
					// its own message; note that the system-limit case drops the "not created"
					// prefix.
					Utility.LogError(ex, "Could not create user.");
					ResultFailure = Strings.DomainAdmin.frmUser.ErrorUserNotCreated + ": " + Strings.DomainAdmin.frmUser.LimitExceeded;
					return false;
				}
				catch(SystemLimitExceededException ex)
				{
					Utility.LogError(ex, "User limit exceeded");
					ResultFailure = Strings.DomainAdmin.frmUser.UserLimitExceeded;
					return false;
				}
				catch(Exception ex)
				{
					Utility.LogError(ex, "Could not create user.");
					ResultFailure = Strings.DomainAdmin.frmUser.ErrorUserNotCreated;
					return false;
				}
			}
			else
			{
				try
				{
					// A non-null Password is logged as a password change.
					if(user.Password != null)
						AdministrativeLog.Instance.Log(string.Format("Password was changed for user'{0}' by '{1}'", user.EmailAddress, Global.CurrentUser.EmailAddress), LogLevels.Information);

					DATA.UpdateUser(Global.CurrentUser, user.EmailAddress, user);
					DATA.SetMailboxForwardList(Global.CurrentUser, user.EmailAddress, fwdList);
					// The modification timestamp is set only when editing, before the settings are
					// sent.
					settings.UserContactInfo.LastModifiedUtc = DateTime.UtcNow;
					DATA.SetUsersMailSettings(Global.CurrentUser, user.EmailAddress, settings);

					UpdateUserGroups(user, settings);

					AdministrativeLog.Instance.Log(string.Format("User '{0}' settings changed on domain '{1}' by '{2}'", user.EmailAddress, Global.CurrentUser.Domain, Global.CurrentUser.EmailAddress), LogLevels.Information);
				}
				catch(ForwardNotAllowedException ex)
				{
					// Not logged; each rejected address is appended on its own line with "<br>".
					ResultFailure = GlobalStrings.Error_ForwardNotAllowed;
					foreach (string addr in ex.FailedAddresses)
						ResultFailure += "<br>" + addr;
					return false;
				}
				catch(Exception ex)
				{
					Utility.LogError(ex, "Could not save changes made to user settings.");
					ResultFailure = Strings.DomainAdmin.frmUser.ErrorUserSettingsNotSaved;
					return false;
				}
			}

			return true;
		}// SaveUserSettings ()


		/// <summary>
		/// settings.UserGroups holds the selected groups. With no selection, the user is removed
		/// from every group returned for them. Otherwise the user is added to each selected group,
		/// and then removed from every custom group whose Uid is not selected. For example, with
		/// {A} selected and domain groups {A,B}, the user is added to A, A is skipped and the user
		/// is removed from B.
		/// </summary>
		private void UpdateUserGroups(UserData user, UserMailSettingsData settings)
		{
			// if there are no groups selected, remove this user from groups he belongs to and exit method
			if(settings.UserGroups.Length == 0)
			{
				foreach(var g in DATA.GetUserGroupsByUser(Global.CurrentUser, Global.CurrentUser.Domain, user.UserName, false))
				{
					g.RemoveUser(user.UserName);
					DATA.UpdateUserGroup(Global.CurrentUser, Global.CurrentUser.Domain, g);
				}

				return;
			}

			// if we still get here, then the user has one or more groups selected, we can add them all

			// add user to selected groups
			foreach(UserGroup group in settings.UserGroups)
			{
				group.AddUser(user.UserName);
				DATA.UpdateUserGroup(Global.CurrentUser, Global.CurrentUser.Domain, group);
			}

			// remove user from unselected groups
			var groupCollections = DATA.GetUserGroupCollection(Global.CurrentUser, Global.CurrentUser.Domain);
			foreach(UserGroup domainGroup in groupCollections.CustomUserGroups)
			{
				if(settings.UserGroups.Any(group => domainGroup.Uid.EqualsInvariant(group.Uid)))
					continue;

				domainGroup.RemoveUser(user.UserName);
				DATA.UpdateUserGroup(Global.CurrentUser, Global.CurrentUser.Domain, domainGroup);
			}
		}// UpdateUserGroups ()


		private void btnShowPassword_Click(object sender, EventArgs e)
		{
			// The admin check is repeated here because button visibility is decided only in
			// Page_Load; this handler itself reveals the password only for a current admin.
			if(Global.CurrentAdmin != null)
				wucUserSettings.ShowPassword();
		}// btnShowPassword_Click ()


		/// <summary>
		/// Clears all three ViewState entries so the stored objects are not carried forward.
		/// </summary>
		private void ResetSessionData()
		{
			UserData = null;
			UserSettings = null;
			UserForwardList = null;
		}// ResetSessionData ()
	}// frmUser ()
}// namespace RenbeRix.DomainAdmin
