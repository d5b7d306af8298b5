/*
 * Shows a popup that asks for a password before sending a remote wipe to one ActiveSync device.
 * The device name comes from the "Device" query value. On OK, the password is checked with a fresh
 * login as the admin when an admin is impersonating, and otherwise as the signed-in user. Only
 * after a successful login is the wipe logged and requested.
 */
using System;
using System.Web.UI;
using ZallaLio.RemoteInterface.DataClasses;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Logs;

namespace RenbeRix.UserControls.Popups
{
	public class frmRemoteWipeConfirm : CustomPage
	{
		protected EvbeDex.Web.Controls.ButtonBarIcon CancelButton;
		protected EvbeDex.Web.Controls.ButtonBarIcon OkButton;
		protected EvbeDex.Web.Controls.WarningMessage InternalUseWarning;
		protected EvbeDex.HyperControls.SettingsContainer SettingsContainer1;
		protected EvbeDex.HyperControls.PasswordSetting ConfirmPassword;
		private string _deviceName = "";

		protected void Page_Load(object sender, EventArgs e)
		{
			OkButton.Click += OkButton_Click;
			_deviceName = Request.QueryString["Device"];
			if (string.IsNullOrEmpty(_deviceName))
			{
				// A missing device name sets a failure message, but the rest of the page still
				// loads.
				ResultFailure = GlobalStrings.InvalidAccess;
			}
			Title = GlobalStrings.RemoteWipe;
		}

		private void OkButton_Click(object sender, EventArgs e)
		{
			var result = (Global.IsImpersonating && Global.CurrentAdmin != null)
				? RemoteWrapper.Login(Global.CurrentAdmin.UserName, ConfirmPassword.Text, false)
				: RemoteWrapper.Login(Global.CurrentUser.EmailAddress, ConfirmPassword.Text, false);
			// Both a null result and UserData.Empty count as a failed password check.
			if (result != null && result != UserData.Empty)
			{
				AdministrativeLog.Instance.Log(string.Format("Remote wipe requested for '{0}' by '{1}'", Global.CurrentUser.EmailAddress, Global.CurrentAdmin), EvbeDex.Common.Logging.LogLevels.Verbose);
				RemoteWrapper.ActiveSyncRemoteWipeDevice(Global.CurrentUser, Global.CurrentUser.Domain, Global.CurrentUser.UserName, _deviceName);
				CloseWindow();
			}
			else
			{
				ResultFailure = GlobalStrings.Login_ErrorLoginFailure;
			}
		}

		private void CloseWindow()
		{
			ScriptManager.RegisterStartupScript(this, GetType(), "CloseWindow", "ClosePopup();", true);
		}
	}
}
