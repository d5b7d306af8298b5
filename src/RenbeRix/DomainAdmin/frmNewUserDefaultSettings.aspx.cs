/*
 * Edits the default settings that a domain gives its new users, reusing the shared user-settings
 * control in its domain-defaults mode. Each load puts the control in that mode, and the first load
 * also decides whether the service-access and throttle tabs are shown. Saving validates the page,
 * reads the defaults back from the control and writes them to the signed-in user's own domain.
 * Success or failure is reported through ResultSuccess and ResultFailure.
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
using DATA = RenbeRix.HelperClasses.RemoteWrapper;

namespace RenbeRix.DomainAdmin
{
	public class frmNewUserDefaultSettings : CustomPage
	{
		protected MenuBar menuUserDefaultSettings;
		protected MenuItem btnSave;
		protected HyperTabStrip TabStrip;
		protected HyperTabItem tabUser, tabDisplay, tabCompose, tabForward, tabThrottle, tabPlusAddress, tabServiceAccess;

		protected System.Web.UI.UpdatePanel Update2;

		protected RenbeRix.UserControls.UserSettings wucUserSettings;

		protected override void OnInit(EventArgs e)
		{
			// Handlers are attached before base.OnInit, so they are in place when the base page
			// continues its own initialisation.
			btnSave.Click += btnSave_Click;
			Load += Page_Load;
			base.OnInit(e);
			// The control receives this page's tab strip here in OnInit, which runs before
			// Page_Load calls the control's display method.
			wucUserSettings.TabStrip = TabStrip;
		}// OnInit ()


		private void Page_Load(object sender, EventArgs e)
		{
			// When impersonating, the domain is appended in brackets, giving a title like "<menu
			// text> [domain]".
			Title = Global.IsImpersonating ? Strings.MENU.NewUserDefaultSettings + " [" + Global.CurrentUser.Domain + "]" : Strings.MENU.NewUserDefaultSettings;

			// This runs on every request, postbacks included, so the control is always in defaults
			// mode before the save handler reads from it.
			wucUserSettings.DisplayDomainDefaultsForm();

			if(!IsPostBack)
			{
				DomainSettingsData domainSettings = DATA.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.Domain);
				// The tab is shown when impersonating, or when the domain enables user service
				// control; this is checked only on the first request.
				tabServiceAccess.Visible = Global.IsImpersonating || domainSettings.EnableDomainUserServiceControl;

				tabThrottle.Visible = HasEnterpriseFunctionality;
			}
		}// Page_Load ()


		private void btnSave_Click(object sender, EventArgs e)
		{
			// If page validation fails, nothing is read or saved.
			if(!ValidateSettings())
				return;

			ZallaLio.RemoteInterface.DataClasses.UserSettings settings;
			try
			{
				wucUserSettings.GetDefaultSettings(out settings);
			}
			catch(RenbeRix.UserControls.UserSettings.InvalidInputException ex)
			{
				// Bad input in the control surfaces as InvalidInputException, whose message is
				// shown, and the domain is left unchanged.
				ResultFailure = ex.Message;
				return;
			}

			try
			{
				// The defaults always go to Global.CurrentUser.Domain; no domain is taken from the
				// request.
				DATA.UpdateDomain(Global.CurrentUser, Global.CurrentUser.Domain, settings);
				ResultSuccess = GlobalStrings.SettingsSaved;
			}
			catch(Exception ex)
			{
				// Any other failure is logged in full, while the user sees only the generic
				// failure text.
				Utility.LogError(ex, "Could not save new user default settings.");
				ResultFailure = GlobalStrings.FailedToSaveSettings;
			}
		}// btnSave_Click ()
	}// frmNewUserDefaultSettings ()
}// namespace RenbeRix.DomainAdmin
