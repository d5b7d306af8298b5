/*
 * Exposes ASP.NET web methods that let a system administrator read the license key, read the
 * product name and version, store a new license key, and activate the product against a remote
 * activation service. Every method first calls RemoteWrapper.Login with the caller's credentials.
 * It rejects the empty user with code -1 and non-administrators with code -20, and only then
 * touches RemoteServers or the Licensing state. Each method fills a small result struct that
 * starts as success (Result true, ResultCode 0, empty Message) and overwrites those fields when a
 * step fails. Exceptions from the remote calls are caught and turned into codes rather than passed
 * on to the caller.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.Services;
using RenbeRix.HelperClasses;

using EvbeDex.ZallaLio.Remoting;

namespace RenbeRix.WebServices
{
	// Inside the namespace, so that it takes precedence over the namespace RenbeRix.Licensing.
	using Licensing = RenbeRix.Licensing.Licensing;
	using global::ZallaLio.RemoteInterface.DataClasses;
	public class svcProductInfo : System.Web.Services.WebService
	{
		public svcProductInfo()
		{
			//CODEGEN: This call is required by the ASP.NET Web Services Designer
			InitializeComponent();
		}

		#region Component Designer generated code
		
		//Required by the Web Services Designer 
		private System.ComponentModel.IContainer components = null;
				
		private void InitializeComponent()
		{
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if(disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);		
		}
		
		#endregion

		/// <summary>
		/// Returned by GetLicenseInfo; LicenseKey stays null whenever Result is false, since only
		/// the success path assigns it.
		/// </summary>
		public struct LicenseInfoResult
		{
			public bool Result;
			public int ResultCode;
			public string Message;
			public string LicenseKey;
		}

		[WebMethod(Description="Returns the license key")]
		public LicenseInfoResult GetLicenseInfo(string AuthUserName, string AuthPassword)
		{
			LicenseInfoResult ret = new LicenseInfoResult();
			ret.Message = "";
			ret.ResultCode = 0;
			ret.Result = true;

			// A failed login shows up as a value equal to UserData.Empty rather than as an
			// exception, so the comparison below is this method's only credential check.
			UserData userData = RemoteWrapper.Login(AuthUserName, AuthPassword);

			if(userData == UserData.Empty)
			{
				ret.ResultCode = -1;
				ret.Message = "Invalid login information";
				ret.Result = false;
			}
			else if(userData.securityFlags.IsSystemAdmin == false)
			{
				ret.ResultCode = -20;
				ret.Message = "Invalid Permissions.";
				ret.Result = false;
			}
			else
			{
				// Any exception from the remote fetch, whatever its type, maps to code -2, and the
				// exception detail is discarded.
				try
				{
					LicenseData ld = RemoteServers.GetLicenseInfo();
					ret.LicenseKey = ld.licenseKey;
				}
				catch(Exception)
				{
					ret.ResultCode = -2;
					ret.Message = "Failed to get license info";
					ret.Result = false;
				}
			}

			return ret;
		}

		/// <summary>
		/// ProductName and ProductVersion are null unless the license fetch succeeds.
		/// </summary>
		public struct ProductInfoResult
		{
			public bool Result;
			public int ResultCode;
			public string Message;
			public string ProductName;
			public string ProductVersion;
		}

		[WebMethod(Description="Returns the product name and version")]
		public ProductInfoResult GetProductInfo(string AuthUserName, string AuthPassword)
		{
			ProductInfoResult ret = new ProductInfoResult();
			ret.Message = "";
			ret.ResultCode = 0;
			ret.Result = true;

			UserData userData = RemoteWrapper.Login(AuthUserName, AuthPassword);

			if(userData == UserData.Empty)
			{
				ret.ResultCode = -1;
				ret.Message = "Invalid login information";
				ret.Result = false;
			}
			else if(userData.securityFlags.IsSystemAdmin == false)
			{
				ret.ResultCode = -20;
				ret.Message = "Invalid Permissions.";
				ret.Result = false;
			}
			else
			{
				try
				{
					LicenseData ld = RemoteServers.GetLicenseInfo();
					ret.ProductName = ld.masterProductName;
					// The version comes from the same LicenseData object that GetLicenseInfo reads
					// and is converted with ToString.
					ret.ProductVersion = ld.masterProductVersion.ToString();
				}
				catch(Exception)
				{
					ret.ResultCode = -2;
					ret.Message = "Failed to get product info";
					ret.Result = false;
				}
			}

			return ret;
		}

		/// <summary>
		/// Used by SetLicenseKey and ActivateLicenseKey, which return no data beyond the status.
		/// </summary>
		public struct GenericResult
		{
			public bool Result;
			public int ResultCode;
			public string Message;
		}

		[WebMethod(Description="Sets the product license key")]
		public GenericResult SetLicenseKey(string AuthUserName, string AuthPassword, string Key)
		{
			GenericResult ret = new GenericResult();
			ret.Message = "";
			ret.ResultCode = 0;
			ret.Result = true;

			UserData userData = RemoteWrapper.Login(AuthUserName, AuthPassword);

			if(userData == UserData.Empty)
			{
				ret.ResultCode = -1;
				ret.Message = "Invalid login information";
				ret.Result = false;
			}
			else if(userData.securityFlags.IsSystemAdmin == false)
			{
				ret.ResultCode = -20;
				ret.Message = "Invalid Permissions.";
				ret.Result = false;
			}
			else
			{
				try
				{
					// The key is passed on as given; an empty or null Key is not checked in this
					// method.
					RemoteServers.SetLicenseKey(Key);
				}
				catch(Exception)
				{
					ret.ResultCode = -3;
					ret.Message = "Failed to set license key";
					ret.Result = false;
				}
			}

			return ret;
		}

		[WebMethod(Description="Activates the product with the previously set license key using the specified Northwind Labs account credentials")]
		public GenericResult ActivateLicenseKey(string AuthUserName, string AuthPassword, string AccountEmailAddress, string AccountPassword)
		{
			GenericResult ret = new GenericResult();
			ret.Message = "";
			ret.ResultCode = 0;
			ret.Result = true;

			UserData userData = RemoteWrapper.Login(AuthUserName, AuthPassword);

			if(userData == UserData.Empty)
			{
				ret.ResultCode = -1;
				ret.Message = "Invalid login information";
				ret.Result = false;
			}
			else if(userData.securityFlags.IsSystemAdmin == false)
			{
				ret.ResultCode = -20;
				ret.Message = "Invalid Permissions.";
				ret.Result = false;
			}
			else
			{
				// success separates an exception, which gives code -3 and no reply to interpret,
				// from a completed call whose reply string is mapped below.
				string activationString = "";
				bool success = false;
				try
				{
					// The license object's fields are set before Activate runs, because Activate
					// itself receives only the service address and the account password.
					Licensing.ProductLicense.CustomerEmail = AccountEmailAddress;
					Licensing.ProductLicense.LicenseKey = Licensing.CurrentLicenseKey;
					Licensing.ProductLicense.ProductID = 3;
			
					activationString = Licensing.ProductLicense.Activate("https://www.northwind.example/Billing/Services/Activation.asmx", AccountPassword);

					// The stored activation key is taken from the license object's
					// ActivationString property, not from the string that Activate returned.
					Licensing.CurrentActivationKey = Licensing.ProductLicense.ActivationString;

					success = true;
				}
				catch(Exception)
				{
					ret.ResultCode = -3;
					ret.Message = "Activation failed";
					ret.Result = false;
				}

				if(success)
				{
					// An empty reply leaves the defaults in place, so the caller gets Result true
					// and ResultCode 0.
					if(activationString.Length > 0)
					{
						// The reply is lower-cased so that matching ignores case; for example,
						// "Key Disabled" becomes code 16. The cases set only Message and
						// ResultCode, so Result stays true for codes 10 to 18, and callers must
						// check ResultCode.
						switch(activationString.ToLower())
						{
							case "email not sent":
								ret.Message = "A correct email address was not sent to the activation server.  Please verify that you have typed in an email address and that it is the same one used when you ordered the product.";
								ret.ResultCode = 10;
								break;
							case "customer not found":
								ret.Message = "A correct email address was not sent to the activation server.  Please verify that you have typed in an email address and that it is the same one used when you ordered the product.";
								ret.ResultCode = 11;
								break;
							case "bad boy":
								ret.Message = "The password you specified is invalid for this account.  Please verify that CAPS LOCK is not on.";
								ret.ResultCode = 12;
								break;
							case "no key matches":
								ret.Message = "The license key you have entered is invalid.  Please click [cancel] then click [change key] on the licensing screen.";
								ret.ResultCode = 13;
								break;
							case "no key":
								ret.Message = "You need to set a license key before activating this product.  Please click [cancel] then click [change key] on the licensing screen.";
								ret.ResultCode = 14;
								break;
							case "no activations remaining":
								ret.Message = "You have already activated this product on another machine.  Please send a request to support@northwind.example and we will update your account allowing for another activation.  If you need to activate this product now, please set your machine name to what it was before you changed it and try activating again.";
								ret.ResultCode = 15;
								break;
							case "key disabled":
								ret.Message = "This license has been disabled.  Please contact Northwind Labs at support@northwind.example.";
								ret.ResultCode = 16;
								break;
							case "trial expired":
								ret.Message = "This trial license has expired.  To obtain a trial extension, or to purchase the product, please contact Northwind Labs at sales@northwind.example";
								ret.ResultCode = 17;
								break;
							// Any non-empty reply that matches none of the cases above lands here
							// with code 18.
							default:
								ret.Message = "There was a problem with activation.  Please try again in a few minutes.";
								ret.ResultCode = 18;
								break;
						}
						// This sentence is appended after every case, the default included, so
						// each non-empty reply ends with the same support sentence.
						ret.Message += "  If you are having a problem activating this product, please contact Northwind Labs at support@northwind.example.";
					}

				}
			}

			return ret;
		}

	}
}
