/*
 * Runs a two-step licence activation wizard, with the visible settings container acting as the
 * step state. On the key step, the key is normalised and format-checked, then looked up remotely.
 * A non-owned key activates at once with built-in credentials, while an owned key moves on to the
 * login step, which activates with the entered email and password. Activate builds the request
 * and, on success, stores the returned keys, shows a note and refreshes licence-dependent state.
 * Any other outcome is turned into a message by ActivationResultFriendlyString and set as
 * ResultFailure.
 */
using System;
using System.Reflection;
using RenbeRix.HelperClasses;
using ActivationResult = RenbeRix.HelperClasses.ActivationResult;
using EvbeDex.LicensingEx;
using EvbeDex.LicensingEx.Storage.ActivationDetails;

namespace RenbeRix.UserControls.Popups
{
	/// <summary>
	/// Activation popup.
	/// </summary>
    public partial class frmActivate : CustomPage
	{
		/// <summary>
		/// On initialization.
		/// </summary>
		protected override void OnInit(System.EventArgs e)
		{
			btnNext.Click += new System.EventHandler(btnNext_Click);

			base.OnInit(e);
		}

		/// <summary>
		/// On page load.
		/// </summary>
		protected void Page_Load(object sender, System.EventArgs e)
		{
			Title = RenbeRix.HelperClasses.Strings.MENU.Activation;
		}

		/// <summary>
		/// On next button press.
		/// </summary>
		private void btnNext_Click(object sender, EventArgs e)
		{
			// The step is decided by which container is visible. Once ShowNote has hidden both,
			// neither branch matches and a click does nothing on the server.
			if (scLicenseKey.Visible)
				PerformPage1();
			else if (scLogin.Visible)
				PerformPage2();
		}

		/// <summary>
		/// Perform Page 2 postback (log in to website).
		/// </summary>
		private void PerformPage2()
		{
			if (!ValidateSettings()) return;
			Activate(txtEmailAddress.Text, txtPassword.Text);
		}

		/// <summary>
		/// Perform Page 1 postback (check key type, log in).
		/// </summary>
		private void PerformPage1()
		{
			if (!ValidateSettings()) return;

			// The key is trimmed and both letter cases of o are replaced with zero before the
			// format check, so " AB-O1o " becomes "AB-010". The result is written back to the
			// textbox because Activate later reads the key from there.
			txtLicenseKey.Text = txtLicenseKey.Text.Trim().Replace("o", "0").Replace("O", "0");

			// ValidityCheck returns true when its condition holds, that is, when the key format is
			// bad, and it has already set the error message by then.
			if (ValidityCheck(!License.VerifyLicenseKey(txtLicenseKey.Text), Strings.Errors.Activation.InvalidLicenseKey)) return;

			// If the first lookup returns null, the same lookup is made once more before giving
			// up.
			LicenseTypeInfoOutputs result = ActivationApiClient.GetLicenseInformation(txtLicenseKey.Text) ??
                                            ActivationApiClient.GetLicenseInformation(txtLicenseKey.Text);

			// A null result after both attempts is reported as a general activation problem rather
			// than as a bad key.
			if (result == null)
			{
                ResultFailure = Strings.Errors.Activation.ProblemActivating;
				return;
			}

			if (!result.Exists)
			{
                ResultFailure = Strings.Errors.Activation.InvalidLicenseKey;
				return;
			}

			// The key must belong to the same master product name that Activate sends. The
			// comparison ignores case.
			if (!result.MasterProductName.Equals("ZALLALIO", System.StringComparison.OrdinalIgnoreCase))
			{
                ResultFailure = Strings.Errors.Activation.KeyForWrongProduct;
				return;
			}

			// Any purchase type other than owned (compared case-insensitively) skips the login
			// step and activates at once with fixed built-in account credentials.
			if (!result.LicensePurchaseType.Equals("owned", System.StringComparison.OrdinalIgnoreCase))
			{
				Activate("xxxxxx@xxxxxx.com", "xxxxxx");
				return;
			}

			// Swapping visibility moves the wizard to the login step, so the next click runs
			// PerformPage2.
			scLicenseKey.Visible = false;
			scLogin.Visible = true;
		}

		/// <summary>
		/// Show a note instead of the login page.
		/// </summary>
		/// <param name="functionality"></param>
		private void ShowNote(string functionality)
		{
			// Hiding both step containers stops btnNext_Click from dispatching again. The Next
			// button becomes a finish button that reloads the parent page on the client.
			scLicenseKey.Visible = false;
			scLogin.Visible = false;
			lblNote.Visible = true;
			btnCancel.Visible = false;
			btnNext.ResourceIDGlobal = "@Finish";
			btnNext.ClientSideScriptOnClick = "parent.location.reload(true);";

			// Only a functionality key exactly equal to "ENT" gets the enterprise message. Any
			// other value, null included, gets the pro message.
			lblNote.Text = functionality == "ENT" ? RenbeRix.HelperClasses.Strings.UserControls.Popups.frmActivate.ActivatedSuccessfullyEnt : RenbeRix.HelperClasses.Strings.UserControls.Popups.frmActivate.ActivatedSuccessfullyPro;
		}

		/// <summary>
		/// Perform the actual activation.
		/// </summary>
		/// <param name="emailAddress">Account email address</param>
		/// <param name="password">Account password</param>
		private void Activate(string emailAddress, string password)
		{
			LicensingManager manager = new LicensingManager();
			// The licence key comes from the normalised textbox, the version from the executing
			// assembly, and the machine name from the combined failover machine names in the
			// global mail settings.
			ActivationInputs inputs = new ActivationInputs
			                          	{
			                          		AuthEmail = emailAddress,
			                          		AuthPassword = password,
			                          		LicenseKey = txtLicenseKey.Text,
			                          		MasterProductName = "ZALLALIO",
			                          		ProductVersion = Assembly.GetExecutingAssembly().GetName(false).Version,
			                          		MachineName = RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser).FailoverCombinedMachineNames
			                          	};
			ActivationResult result = manager.Activate(inputs);
			switch (result.ResultCode)
			{
				case ActivationResult.ResultCodes.OK:
				    // The licence key and the encrypted activation key with its signature are
				    // stored first. Only then are version info, the friendly name and services
				    // refreshed, so those steps can see the new licence.
				    LicensingHelper.CurrentLicenseKey = result.LicenseData.LicenseKey;
					LicensingHelper.SetCurrentActivationKey(result.LicenseData.EncryptedActivationKey, result.LicenseData.EncryptedActivationKeyMethod,
					                             result.LicenseData.ActivationSignature, result.LicenseData.ActivationSignatureMethod);
					ShowNote(result.LicenseData.FunctionalityKey);
					LicensingHelper.RefreshVersionInfo();
				    CustomMailPage.RefreshApplicationFriendlyName();
				    LicensingHelper.StartServices();
					break;

				default:
                    // Every code other than OK ends here, and the mapped message is shown to the
                    // user.
                    ResultFailure = ActivationResultFriendlyString(result.ResultCode, result.ResultMessage);
					break;
			}
		}

		/// <summary>
		/// Turn the result codes into a friendly error message.
		/// </summary>
		/// <param name="code">Result code</param>
		/// <param name="customMessage">The custom message from the activation results</param>
		/// <returns></returns>
		internal static string ActivationResultFriendlyString(ActivationResult.ResultCodes code, string customMessage)
		{
			// Other appends the server's custom message to the general text, for example "<problem
			// text> <server message>". Codes not listed fall through to the general problem
			// message at the end.
			switch (code)
			{
				case ActivationResult.ResultCodes.Other:
					return string.Format("{0} {1}", Strings.Errors.Activation.ProblemActivating, customMessage);

				case ActivationResult.ResultCodes.LicenseKeyWrongVersion:
				case ActivationResult.ResultCodes.WrongVersion:
					return Strings.Errors.Activation.KeyForWrongVersion;

				case ActivationResult.ResultCodes.EmailAddressInvalid:
				case ActivationResult.ResultCodes.PasswordInvalid:
					return Strings.Errors.Activation.InvalidCredentials;

				case ActivationResult.ResultCodes.NoLicenseKey:
				case ActivationResult.ResultCodes.LicenseKeyInvalid:
				case ActivationResult.ResultCodes.LicenseKeyDisabled:
					return Strings.Errors.Activation.InvalidLicenseKey;

				case ActivationResult.ResultCodes.LicenseKeyExpired:
					return Strings.Errors.Activation.LicenseExpired;

				case ActivationResult.ResultCodes.NoMoreActivations:
					return Strings.Errors.Activation.NoMoreActivations;

				case ActivationResult.ResultCodes.OverServerLimit:
					return Strings.Errors.Activation.OverServerLimit;

				case ActivationResult.ResultCodes.OverSiteLimit:
					return Strings.Errors.Activation.OverSiteLimit;

				case ActivationResult.ResultCodes.OverUserLimit:
					return Strings.Errors.Activation.OverUserLimit;

				case ActivationResult.ResultCodes.WrongProduct:
					return Strings.Errors.Activation.KeyForWrongProduct;
			}
			return Strings.Errors.Activation.ProblemActivating;
		}

		/// <summary>
		/// Perform a validity check.
		/// </summary>
		/// <param name="condition">Is it a bad value?</param>
		/// <param name="error">Custom error message.</param>
		private bool ValidityCheck(bool condition, string error)
		{
			// The message is set only for a bad value; the condition is returned unchanged so
			// callers can stop.
			if (condition) ResultFailure = error;
			return condition;
		}
	}
}
