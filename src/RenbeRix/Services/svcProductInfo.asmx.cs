using System;
using System.Web;
using System.Web.Services;
using System.Web.Services.Protocols;
using EvbeDex.Common.Attributes;

namespace RenbeRix.Services
{
	[WebService(Namespace = "http://tempuri.org/", Description = "This web service handles all functions dealing with product information and license activation.  Typically, these functions would be used for automated deployment.")]
	[WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
	public class svcProductInfo : System.Web.Services.WebService
	{
		/// <summary>
		/// Creates a log entry string.
		/// </summary>
		/// <param name="method">The name of the sending method.</param>
		/// <param name="arguments">The list of arguments to the method.</param>
		/// <returns>A log formatted string.</returns>
		private string CreateLogString(System.Reflection.MethodBase method, System.Collections.Generic.List<string> arguments)
		{
			// When method is null, the argument string is still built but an empty string is
			// returned.
			string argString = ListToString(arguments.ToArray());
			if (method != null)
				return this.GetType().Name + " - " + method.Name + ": " + argString;

			return "";
		}

		/// <summary>
		/// Takes an array of strings and converts it to a string.
		/// </summary>
		/// <param name="items">An array of strings.</param>
		/// <returns>The array separated by commas and sorrounded by parenthesis.</returns>
		private string ListToString(string[] items)
		{
			// A null array gives an empty string, not "()". Every item, including the last, is
			// followed by ", ", so { "a", "b" } gives "(a, b, )".
			if (items != null)
			{
				System.Text.StringBuilder text = new System.Text.StringBuilder("(");
				foreach (string item in items)
				{
					text.Append(item + ", ");
				}
				text.Append(")");
				return text.ToString();
			}

			return "";
		}

		/// <summary>
		/// Returns the license key.
		/// </summary>
		/// <param name="AuthUserName">The administrator username.</param>
		/// <param name="AuthPassword">The administrator password.</param>
		/// <returns>The license key for this installation.</returns>
		[WebMethod(false, Description = "Returns the license key for the installation.")]
		public LicenseInfoResult GetLicenseInfo(string AuthUserName, string AuthPassword)
		{
			// Result starts as success and is cleared by whichever branch fails, so the caller
			// always gets a filled result and never an exception.
			LicenseInfoResult result = new LicenseInfoResult();
			result.Message = "";
			result.ResultCode = 0;
			result.Result = true;

			// Login returns null when logins are throttled and UserData.Empty when the credentials
			// are wrong. The null check must come first, because the other branches read from
			// login.
			ZallaLio.RemoteInterface.DataClasses.UserData login = HelperClasses.RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
			if (login == null)
			{
				// Code -20 is used both for throttling and for missing admin rights below, so
				// callers can only tell these apart by the message.
				result.ResultCode = -20;
				result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
				result.Result = false;
			}
			else if (login == ZallaLio.RemoteInterface.DataClasses.UserData.Empty)
			{
				result.ResultCode = -1;
				result.Message = "Invalid login information";
				result.Result = false;
			}
			else if (!login.SecurityFlags.IsSystemAdmin)
			{
				result.ResultCode = -20;
				result.Message = "Invalid Permissions.";
				result.Result = false;
			}
			else
			{
				try
				{
					result.LicenseKey = EvbeDex.ZallaLio.Remoting.RemoteServers.GetLicenseKey();
				}
				catch (Exception)
				{
					// Any failure while reading the key becomes code -2. The exception detail is
					// dropped, and LicenseKey stays null.
					result.ResultCode = -2;
					result.Message = "Failed to get license info";
					result.Result = false;
				}
			}

			return result;
		}

		/// <summary>
		/// Return the product name and version.
		/// </summary>
		/// <param name="AuthUserName">The administrator username.</param>
		/// <param name="AuthPassword">The administrator password.</param>
		/// <returns>The product name/version.</returns>
		[WebMethod(false, Description = "Returns the product name and version for the installation.")]
		public ProductInfoResult GetProductInfo(string AuthUserName, string AuthPassword)
		{
			ProductInfoResult result = new ProductInfoResult();
			result.Message = "";
			result.ResultCode = 0;
			result.Result = true;

			ZallaLio.RemoteInterface.DataClasses.UserData login = HelperClasses.RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
			if (login == null)
			{
				result.ResultCode = -20;
				result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
				result.Result = false;
			}
			else if (login == ZallaLio.RemoteInterface.DataClasses.UserData.Empty)
			{
				result.ResultCode = -1;
				result.Message = "Invalid login information";
				result.Result = false;
			}
			else if (!login.SecurityFlags.IsSystemAdmin)
			{
				result.ResultCode = -20;
				result.Message = "Invalid Permissions.";
				result.Result = false;
			}
			else
			{
				try
				{
					// The name is upper-cased invariantly, so the result does not change with the
					// server culture.
					result.ProductName = HelperClasses.GlobalStrings.ProductName_Short.ToUpperInvariant();
					// The version comes from the assembly running this service, so it reflects the
					// deployed web binaries.
					result.ProductVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
				}
				catch (Exception)
				{
					result.ResultCode = -2;
					result.Message = "Failed to get product info";
					result.Result = false;
				}
			}
			return result;
		}

		/// <summary>
		/// Sets the product license key.
		/// </summary>
		/// <param name="AuthUserName">The administrator username.</param>
		/// <param name="AuthPassword">The administrator password.</param>
		/// <param name="Key">The license key.</param>
		[WebMethod(false, Description = "Sets the product license key for the installation.  Note that you will need to call ActivateLicenseKey afterwards to enable the licence.")]
		[WebMethodInput("Key", "The license key to set.")]
		public GenericResult SetLicenseKey(string AuthUserName, string AuthPassword, string Key)
		{
			GenericResult result = new GenericResult();
			result.Message = "";
			result.ResultCode = 0;
			result.Result = true;

			ZallaLio.RemoteInterface.DataClasses.UserData login = HelperClasses.RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
			if (login == null)
			{
				result.ResultCode = -20;
				result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
				result.Result = false;
			}
			else if (login == ZallaLio.RemoteInterface.DataClasses.UserData.Empty)
			{
				result.ResultCode = -1;
				result.Message = "Invalid login information";
				result.Result = false;
			}
			else if (!login.SecurityFlags.IsSystemAdmin)
			{
				result.ResultCode = -20;
				result.Message = "Invalid Permissions.";
				result.Result = false;
			}
			else
			{
				try
				{
					// Key is passed through as given; null or empty input is handled only by
					// whatever SetLicenseKey does with it. Saving the key does not activate it.
					EvbeDex.ZallaLio.Remoting.RemoteServers.SetLicenseKey(Key);
				}
				catch (Exception)
				{
					// Code -3 on failure here, as opposed to -2 for the Get methods.
					result.ResultCode = -3;
					result.Message = "Failed to set license key";
					result.Result = false;
				}
			}
			return result;
		}

		/// <summary>
		/// Activates the product with the license key that was set previously.
		/// </summary>
		/// <param name="AuthUserName">The administrator username.</param>
		/// <param name="AuthPassword">The administrator password.</param>
		/// <param name="AccountEmailAddress">The account e-mail address.</param>
		/// <param name="AccountPassword">The account password.</param>
		[WebMethod(false, Description = "Activates the product with the license key set using SetLicenseKey previously.")]
		[WebMethodInput("AccountEmailAddress", "The email address associated with the license key.")]
		[WebMethodInput("AccountPassword", "The password that should be used to activate the license.")]
		public GenericResult ActivateLicenseKey(string AuthUserName, string AuthPassword, string AccountEmailAddress, string AccountPassword)
		{
			GenericResult result = new GenericResult();
			result.Message = "";
			result.ResultCode = 0;
			// Unlike the other methods, Result starts false here and is set true only in the OK
			// branch. Any activation code not listed in the switch therefore returns false with
			// ResultCode 0 and an empty message.
			result.Result = false;

			ZallaLio.RemoteInterface.DataClasses.UserData login = HelperClasses.RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
			if (login == null)
			{
				result.ResultCode = -20;
				result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
				result.Result = false;
			}
			else if (login == ZallaLio.RemoteInterface.DataClasses.UserData.Empty)
			{
				result.ResultCode = -1;
				result.Message = "Invalid login information";
				result.Result = false;
			}
			else if (!login.SecurityFlags.IsSystemAdmin)
			{
				result.ResultCode = -20;
				result.Message = "Invalid Permissions.";
				result.Result = false;
			}
			else
			{
				try
				{
					// Blank email or password is swapped for a fixed placeholder, so activation is
					// still attempted without account credentials. The key comes from
					// LicensingHelper.CurrentLicenseKey, not from a parameter, so SetLicenseKey
					// must have been called first.
					EvbeDex.LicensingEx.Storage.ActivationDetails.ActivationInputs inputData = new EvbeDex.LicensingEx.Storage.ActivationDetails.ActivationInputs
					{
						AuthEmail = AccountEmailAddress.HasValue() ? AccountEmailAddress : "xxxx@xxxx.com",
						AuthPassword = AccountPassword.HasValue() ? AccountPassword : "xxxx",
						LicenseKey = HelperClasses.LicensingHelper.CurrentLicenseKey,
						MasterProductName = "ZALLALIO",
						ProductVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version,
						MachineName = HelperClasses.RemoteWrapper.GetGlobalMailSettings(login).FailoverCombinedMachineNames
					};

					HelperClasses.LicensingManager licenseManager = new HelperClasses.LicensingManager();
					HelperClasses.ActivationResult arResult = licenseManager.Activate(inputData);

					// Activation failures use positive codes 10 to 24, which stay apart from the
					// login and exception codes (-1, -2, -3, -20). LicenseKeyWrongVersion (10) and
					// WrongVersion (22) return the same message and differ only by code.
					switch (arResult.ResultCode)
					{
						case HelperClasses.ActivationResult.ResultCodes.OK:
							// The order matters: the key returned by the activation service
							// replaces the stored key before the activation key and signature are
							// saved. Version info, the friendly name and services are refreshed
							// only after that, so they read the new license.
							HelperClasses.LicensingHelper.CurrentLicenseKey = arResult.LicenseData.LicenseKey;
							HelperClasses.LicensingHelper.SetCurrentActivationKey(arResult.LicenseData.EncryptedActivationKey, arResult.LicenseData.EncryptedActivationKeyMethod, arResult.LicenseData.ActivationSignature, arResult.LicenseData.ActivationSignatureMethod);
							HelperClasses.LicensingHelper.RefreshVersionInfo();
							HelperClasses.CustomMailPage.RefreshApplicationFriendlyName();
							HelperClasses.LicensingHelper.StartServices();
							result.Result = true;
							break;
						case HelperClasses.ActivationResult.ResultCodes.Other:
							result.ResultCode = 24;
							result.Message = string.Format("Other activation error: {0}", arResult.ResultMessage);
							break;
						case HelperClasses.ActivationResult.ResultCodes.LicenseKeyWrongVersion:
							result.ResultCode = 10;
							result.Message = "The license key provided is for a different version";
							break;
						case HelperClasses.ActivationResult.ResultCodes.CommunicationProblem:
							result.ResultCode = 11;
							result.Message = "Error communicating with activation services";
							break;
						case HelperClasses.ActivationResult.ResultCodes.EmailAddressInvalid:
							result.ResultCode = 12;
							result.Message = "Error email address used is invalid";
							break;
						case HelperClasses.ActivationResult.ResultCodes.LicenseKeyDisabled:
							result.ResultCode = 13;
							result.Message = "The license key provided has been disabled";
							break;
						case HelperClasses.ActivationResult.ResultCodes.LicenseKeyExpired:
							result.ResultCode = 14;
							result.Message = "The license key provided has expired";
							break;
						case HelperClasses.ActivationResult.ResultCodes.LicenseKeyInvalid:
							result.ResultCode = 15;
							result.Message = "the license key provided is invalid";
							break;
						case HelperClasses.ActivationResult.ResultCodes.NoMoreActivations:
							result.ResultCode = 16;
							result.Message = "The license key provided has no more activations";
							break;
						case HelperClasses.ActivationResult.ResultCodes.PasswordInvalid:
							result.ResultCode = 17;
							result.Message = "The password provided is invalid";
							break;
						case HelperClasses.ActivationResult.ResultCodes.OverServerLimit:
							result.ResultCode = 18;
							result.Message = "The server is over the limit";
							break;
						case HelperClasses.ActivationResult.ResultCodes.OverSiteLimit:
							result.ResultCode = 19;
							result.Message = "The server is over the site limit";
							break;
						case HelperClasses.ActivationResult.ResultCodes.OverUserLimit:
							result.ResultCode = 20;
							result.Message = "The server is over the user limit";
							break;
						case HelperClasses.ActivationResult.ResultCodes.WrongProduct:
							result.ResultCode = 21;
							result.Message = "The license key provided is for a different product";
							break;
						case HelperClasses.ActivationResult.ResultCodes.WrongVersion:
							result.ResultCode = 22;
							result.Message = "The license key provided is for a different version";
							break;
						case HelperClasses.ActivationResult.ResultCodes.NoLicenseKey:
							result.ResultCode = 23;
							result.Message = "No license key was provided";
							break;
					}
				}
				catch (Exception activEx)
				{
					// The exception message is passed on to the caller. ResultCode -3 is also used
					// by SetLicenseKey, so callers must know which method they called to read it.
					result.ResultCode = -3;
					result.Message = string.Format("Activation failed due to exception: {0}", activEx.Message);
					result.Result = false;
					return result;
				}
			}
			return result;
		}

		/// <summary>
		/// This is a simple structure used for return values.
		/// </summary>
		public struct GenericResult
		{
			/// <summary>
			/// Success value for this operation.
			/// </summary>
			public bool Result;

			/// <summary>
			/// The value that results from calling this method.
			/// </summary>
			public int ResultCode;

			/// <summary>
			/// Failure message for this operation.
			/// </summary>
			public string Message;
		}

		/// <summary>
		/// This is a structure that is used as the return value for GetLicenseInfo.
		/// </summary>
		public struct LicenseInfoResult
		{
			/// <summary>
			/// Success value of this operation.
			/// </summary>
			public bool Result;

			/// <summary>
			/// The value that results from calling this method.
			/// </summary>
			public int ResultCode;

			/// <summary>
			/// Failure message for this operation.
			/// </summary>
			public string Message;

			/// <summary>
			/// The license key.
			/// </summary>
			[WebServiceDescription("The license key for this installation.")]
			public string LicenseKey;
		}

		/// <summary>
		/// This is a structure that is used as the return value for GetProductInfo.
		/// </summary>
		public struct ProductInfoResult
		{
			/// <summary>
			/// Success value of this operation.
			/// </summary>
			public bool Result;

			/// <summary>
			/// The value that results from calling this method.
			/// </summary>
			public int ResultCode;

			/// <summary>
			/// Failure message for this operation.
			/// </summary>
			public string Message;

			/// <summary>
			/// The product name.
			/// </summary>
			[WebServiceDescription("The name of the product.")]
			public string ProductName;

			/// <summary>
			/// The product version number.
			/// </summary>
			[WebServiceDescription("The version number of the product.")]
			public string ProductVersion;
		}
	}
}
