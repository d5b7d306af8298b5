/*
 * Shows the product's license status and activates a license key using an e-mail address and
 * password. On first load every panel is hidden, then ShowIntroPage picks the free-version table
 * or, for a usable key, the paid-version table that CalcLicenseData fills. The Activate and
 * Reactivate buttons open the entry form. Go checks the inputs and sends an ActivationRequest
 * through LicensingManager; it then either stores the returned license data and starts the mail
 * services, or maps the result code to an error message. HideAll runs before each panel switch, so
 * only the panel chosen afterwards is visible.
 */
namespace RenbeRix.SystemAdmin
{
	using System;
	using ComponentArt.Web.UI;
	using EvbeDex.Web.Controls;
	using EvbeDex.ZallaLio.Remoting;
	using EvbeDex.Licensing;
	using RenbeRix.HelperClasses.Licensing;
	using EvbeDex.Common;
	using System.Reflection;
	using EvbeDex.Web;
	

	public class frmLicensing : CustomPage
	{
		const string PAGE_Activate = "Activate";
		const string PAGE_ActivateKey = "ActivateKey";
		const string PAGE_ActivateNow = "ActivateNow";
		const string PAGE_ActivationOption1 = "ActivationOption1";
		const string PAGE_ActivationOption2 = "ActivationOption2";
		const string PAGE_StatusActive = "StatusActive";
		const string PAGE_Details_TrialKey = "TrialKey";
		const string PAGE_Details_Expires = "Details_Expires";
		const string PAGE_Details_NeverExpires = "Details_NeverExpires";
		const string PAGE_ErrorLicenseExpired = "ErrorLicenseExpired";
		const string PAGE_Details = "Details";
		const string PAGE_NoKeyAssigned = "NoKeyAssigned";
		const string PAGE_ProductNotYetActivated = "ProductNotYetActivated";
		const string PAGE_StatusInactive = "StatusInactive";
		const string PAGE_LimitsToBeAssigned = "LimitsToBeAssigned";
		const string PAGE_ErrorInvalidLicenseKey = "ErrorInvalidLicenseKey";
		const string PAGE_ErrorNoEmailAddress = "ErrorNoEmailAddress";
		const string PAGE_ErrorNoPassword = "ErrorNoPassword";
		const string PAGE_ErrorKeyNotValid = "ErrorKeyNotValid";
		const string PAGE_ErrorKeyNotEnteredCorrectly = "ErrorKeyNotEnteredCorrectly";
		const string PAGE_ErrorEmailIncorrect = "ErrorEmailIncorrect";
		const string PAGE_ErrorPasswordIncorrect = "ErrorPasswordIncorrect";
		const string PAGE_ErrorOutOfActivations = "ErrorOutOfActivations";
		const string PAGE_ErrorLicenseDisabled = "ErrorLicenseDisabled";
		const string PAGE_ErrorTrialExpired = "ErrorTrialExpired";
		const string PAGE_FailedToStartServices = "FailedToStartServices";
		const string PAGE_ErrorBadFreeCode = "ErrorBadFreeCode";
		const string PAGE_ErrorProblemActivating = "ErrorProblemActivating";

		protected CustomPageTitle Custompagetitle2;
		protected UserControls.SkinTextImageButton ActivateImageButton;
		protected System.Web.UI.WebControls.Literal FreeVersionInfo;
		protected UserControls.SkinTextImageButton ReactivateImageButton;
		protected System.Web.UI.WebControls.Literal ActivateSuccessfullyMessage;
		protected GlobalizedLabel Globalizedlabel1;
		protected System.Web.UI.WebControls.Label lblLicenseKey;
		protected GlobalizedLabel Globalizedlabel2;
		protected System.Web.UI.WebControls.Label lblStatus;
		protected GlobalizedLabel Globalizedlabel3;
		protected System.Web.UI.WebControls.Label lblLimits;
		protected UserControls.SkinTextImageButton ActivateNowGoButton;
		protected UserControls.SkinTextImageButton ActivateNowCancelButton;
		protected GlobalizedLabel Globalizedlabel4;
		protected GlobalizedLabel Globalizedlabel5;
		protected System.Web.UI.WebControls.TextBox txtLKey;
		protected GlobalizedLabel Globalizedlabel6;
		protected System.Web.UI.WebControls.TextBox txtEAddress;
		protected GlobalizedLabel Globalizedlabel7;
		protected System.Web.UI.WebControls.TextBox txtPassword;
		protected System.Web.UI.HtmlControls.HtmlTable ShowLicenseFreeVersionTable;
		protected System.Web.UI.HtmlControls.HtmlTable ShowLicensePaidVersionTable;
		protected System.Web.UI.HtmlControls.HtmlTableRow ActivatedSuccessfully;
		protected System.Web.UI.HtmlControls.HtmlTable ActivateNowTable;

		public frmLicensing()
		{
			SkinPart = "SystemAdmin";
		}
		
		override protected void OnInit(EventArgs e)
		{
			InitializeComponent();
			base.OnInit(e);
		}
		
		private void InitializeComponent()
		{    
			this.ActivateImageButton.Click += new EventHandler(this.ActivateImageButton_Click);
			this.ReactivateImageButton.Click += new EventHandler(this.ReactivateImageButton_Click);
			this.ActivateNowGoButton.Click += new EventHandler(this.ActivateNowGoButton_Click);
			this.ActivateNowCancelButton.Click += new EventHandler(this.ActivateNowCancelButton_Click);
			this.Title = "[$TITLE]";
			this.Load += new EventHandler(this.Page_Load);
		}
		
		private void Page_Load(object sender, EventArgs e)
		{
            // Runs on every request, postbacks included, so the intro text is always set.
            FreeVersionInfo.Text = String.Format(PageString("FreeVersionIntro"), "http://www.vendor.example");
			
			// Panels are chosen here only on first load; on postbacks the button handlers decide
			// which panel shows.
			if (!IsPostBack)
			{
				HideAll();
				ShowIntroPage();
			}
		}
		private void ShowIntroPage()
		{
			// reload, because this page's ability to update license data popped up problems with the license caching we do.
			Licensing.ReloadProductLicense();
			string licenseKey = Licensing.CurrentLicenseKey;
			License license = Licensing.ProductLicense;

			if (licenseKey == null || licenseKey == "" || licenseKey == "XXXXXX-XXXXXX-XXXXXX-XXXXXX-XXXXXX-XXXXXX" || license == null || license.MasterVersion != Assembly.GetExecutingAssembly().GetName(false).Version.ToString(1))
			{
				ShowLicenseFreeVersionTable.Visible = true;
			}
			else
			{
				ShowLicensePaidVersionTable.Visible = true;      
				CalcLicenseData();
			}
		}
		/// <summary>
		/// Every panel switch starts here, and callers then make a single panel visible.
		/// </summary>
		private void HideAll()
		{
			ShowLicenseFreeVersionTable.Visible = false;
			ShowLicensePaidVersionTable.Visible = false;
			ActivateNowTable.Visible = false;
			ActivatedSuccessfully.Visible = false;
		}
        /// <summary>
        /// Starts the IMAP, POP and SMTP servers in that order. An exception stops the remaining
        /// starts, is logged, and shows a failure message instead of escaping the activation
        /// handler.
        /// </summary>
        private void StartServices()
        {
            try
            {
                RemoteServers.StartIMAPServer();
                RemoteServers.StartPOPServer();
                RemoteServers.StartSMTPServer();
            }
            catch (Exception ex)
            {
                ResultFailure = PageString(frmLicensing.PAGE_FailedToStartServices);
                Utility.LogError(ex, "Failed to start service from Activate Product page");
            }
        }
		private void ActivateImageButton_Click(object sender, System.EventArgs e)
		{
			HideAll();
			ActivateNowTable.Visible = true;
			// Clears messages left over from an earlier attempt.
			ResultSuccess = "";
			ResultFailure = "";
		}
		private void ReactivateImageButton_Click(object sender, System.EventArgs e)
		{
			HideAll();
			ActivateNowTable.Visible = true;
			// Prefills the form with the stored key unless it is missing or is the same fixed
			// pattern that ShowIntroPage treats as no key.
			if ((Licensing.CurrentLicenseKey != null) && (Licensing.CurrentLicenseKey != "") && (Licensing.CurrentLicenseKey != "XXXXXX-XXXXXX-XXXXXX-XXXXXX-XXXXXX-XXXXXX"))
			{
				txtLKey.Text = Licensing.CurrentLicenseKey;
			}
			ResultSuccess = "";
			ResultFailure = "";
		}
		
        private void ActivateNowGoButton_Click(object sender, System.EventArgs e)
        {
            // Normalizes the key before checking it: surrounding spaces are removed and every
            // letter o or O becomes the digit zero, so "AB1O-o2" becomes "AB10-02". The cleaned
            // value is written back into the box, so the user sees it after a failed check.
            txtLKey.Text = txtLKey.Text.Trim().Replace("o", "0").Replace("O", "0");
            
            // Checks run in the order key format, e-mail, password. The first failure sets its
            // message and returns, so nothing is sent to the licensing service.
            if (!License.VerifyLicenseKey(txtLKey.Text))
            {
                ResultFailure = PageString("ActivationErrorNoLicenseKey");
                return;
            }
            if (txtEAddress.Text.Trim().Length == 0)
            {
                ResultFailure = PageString("ActivationErrorNoEmail");
                return;
            }
            if (txtPassword.Text.Trim().Length == 0)
            {
                ResultFailure = PageString("ActivationErrorNoPW");
                return;
            }
            
            LicensingManager lm = new LicensingManager();
            ActivationRequest request = new ActivationRequest();
            request.Email = txtEAddress.Text.Trim();
            request.LicenseKey = txtLKey.Text;
            // The machine name is upper-cased and the version reduced to its major part, which is
            // the same form ShowIntroPage compares against the license's master version.
            request.MachineName = Environment.MachineName.ToUpper();
            request.MasterProductName = "ZallaLio";
            request.MasterProductVersion = Assembly.GetExecutingAssembly().GetName(false).Version.ToString(1);
            request.Password = txtPassword.Text;
            request.VerifyAndClean();
            // The result code returned here drives the switch below; a code with no matching case
            // leaves no message at all.
            ActivationResult result = lm.Activate(request);
            // Enterprise functionality is switched off before the result is examined, whatever the
            // outcome.
            CustomPage.HasEnterpriseFunctionality = false;
            switch (result.ResultCode)
            {
                case ActivationResult.ResultCodes.OK:
                    // On success the returned key, e-mail, product ID and activation string are
                    // stored before the intro view is rebuilt, so ShowIntroPage and
                    // CalcLicenseData work from the new key.
                    Licensing.CurrentLicenseKey = result.LicenseData.LicenseKey;
                    Licensing.ProductLicense.CustomerEmail = result.LicenseData.CustomerEmail;
                    Licensing.ProductLicense.LicenseKey = result.LicenseData.LicenseKey;
                    Licensing.ProductLicense.ProductID = result.LicenseData.ProductID;
                    Licensing.CurrentActivationKey = result.LicenseData.ActivationString;
                    HideAll();
                    ShowIntroPage();
                    ActivatedSuccessfully.Visible = true;
                    // A functionality key of exactly "PRO" gets the Pro message; every other value
                    // gets the Enterprise message.
                    if (result.LicenseData.FunctionalityKey == "PRO")
                        ActivateSuccessfullyMessage.Text = PageString("ActivatedSuccessfullyPro");
                    else
                        ActivateSuccessfullyMessage.Text = PageString("ActivatedSuccessfullyEnt");
                    // After the license state changes, the skin and the application's friendly
                    // name are reloaded and the mail services are started. IsActivated is set
                    // last, even when StartServices reported a failure.
                    Global.LoadSkin();
                    CustomPage.RefreshApplicationFriendlyName();
                    StartServices();
                    Global.IsActivated = true;
                    break;
                case ActivationResult.ResultCodes.CommunicationProblem:
                    ResultFailure = PageString("ActivationErrorCommunicationProblem");
                    break;
                case ActivationResult.ResultCodes.EmailAddressInvalid:
                    ResultFailure = PageString("ActivationErrorEmailAddressInvalid");
                    break;
                case ActivationResult.ResultCodes.LicenseKeyDisabled:
                    ResultFailure = PageString("ActivationErrorLicenseKeyDisabled");
                    break;
                case ActivationResult.ResultCodes.LicenseKeyExpired:
                    ResultFailure = PageString("ActivationErrorLicenseKeyExpired");
                    break;
                case ActivationResult.ResultCodes.LicenseKeyInvalid:
                    ResultFailure = PageString("ActivationErrorLicenseKeyInvalid");
                    break;
                case ActivationResult.ResultCodes.LicenseKeyWrongVersion:
                    ResultFailure = PageString("ActivationErrorLicenseKeyWrongVersion");
                    break;
                case ActivationResult.ResultCodes.NoLicenseKey:
                    ResultFailure = PageString("ActivationErrorNoLicenseKey");
                    break;
                case ActivationResult.ResultCodes.NoMoreActivations:
                    ResultFailure = PageString("ActivationErrorNoMoreActivations");
                    break;
                case ActivationResult.ResultCodes.Other:
                    // Only this case passes the service's own message text, which is formatted
                    // into the page string.
                    ResultFailure = String.Format(PageString("ActivationErrorOther"), result.ResultMessage);
                    break;
                case ActivationResult.ResultCodes.OverServerLimit:
                    ResultFailure = PageString("ActivationErrorOverServerLimit");
                    break;
                case ActivationResult.ResultCodes.OverSiteLimit:
                    ResultFailure = PageString("ActivationErrorOverSiteLimit");
                    break;
                case ActivationResult.ResultCodes.OverUserLimit:
                    ResultFailure = PageString("ActivationErrorOverUserLimit");
                    break;
                case ActivationResult.ResultCodes.PasswordInvalid:
                    ResultFailure = PageString("ActivationErrorPasswordInvalid");
                    break;
                case ActivationResult.ResultCodes.WrongProduct:
                    ResultFailure = PageString("ActivationErrorWrongProduct");
                    break;
                case ActivationResult.ResultCodes.WrongVersion:
                    ResultFailure = PageString("ActivationErrorWrongVersion");
                    break;
            }
        }

		private void DebugWrite(ActivationRequest request, ActivationResult result)
		{
			System.Text.StringBuilder output = new System.Text.StringBuilder();
			try
			{
				string lineBreak = "<br/>";
				if (request != null)
				{
					output.Append("Request:" + lineBreak);
					output.Append("1. " + request.CurrentServers + lineBreak);
					output.Append("2. " + request.CurrentSites + lineBreak);
					output.Append("3. " + request.CurrentUsers + lineBreak);
					output.Append("4. " + request.Email + lineBreak);
					output.Append("5. " + request.LicenseKey + lineBreak);
					output.Append("6. " + request.MachineName + lineBreak);
					output.Append("7. " + request.MasterProductName + lineBreak);
					output.Append("8. " + request.MasterProductVersion + lineBreak);
					output.Append("9. ********" + lineBreak);
					output.Append("10. " + request.SqlServer + lineBreak);
				}

				// line breaks
				output.Append(lineBreak + lineBreak);
				if (result != null)
				{
					output.Append("Response:" + lineBreak);
					output.Append(result.ResultCode + lineBreak);
					output.Append(result.ResultMessage + lineBreak);
					if (result.LicenseData != null)
					{
						output.Append("1. " + result.LicenseData.ActivationCode + lineBreak);
						output.Append("2. " + result.LicenseData.ActivationString + lineBreak);
						output.Append("3. " + result.LicenseData.CustomerEmail + lineBreak);
						output.Append("4. " + result.LicenseData.CustomerID + lineBreak);
						output.Append("5. " + result.LicenseData.Description + lineBreak);
						output.Append("6. " + result.LicenseData.ExpirationDate + lineBreak);
						output.Append("7. " + result.LicenseData.FunctionalityKey + lineBreak);
						output.Append("8. " + result.LicenseData.IsActivated + lineBreak);
						output.Append("9. " + result.LicenseData.IsExpired + lineBreak);
						output.Append("10. " + result.LicenseData.IsTrialKey + lineBreak);
						output.Append("11. " + result.LicenseData.LicenseKey + lineBreak);
						output.Append("12. " + result.LicenseData.LicenseType + lineBreak);
						output.Append("13. " + result.LicenseData.MachineName + lineBreak);
						output.Append("14. " + result.LicenseData.MasterProductName + lineBreak);
						output.Append("15. " + result.LicenseData.MasterVersion + lineBreak);
						output.Append("16. " + result.LicenseData.MaxServers + lineBreak);
						output.Append("17. " + result.LicenseData.MaxSites + lineBreak);
						output.Append("18. " + result.LicenseData.MaxUsers + lineBreak);
						output.Append("19. " + result.LicenseData.MaxUsersPerServer + lineBreak);
						output.Append("20. " + result.LicenseData.MaxUsersPerSite + lineBreak);
						output.Append("21. " + result.LicenseData.ProductID + lineBreak);
						output.Append("22. " + result.LicenseData.ProductKeyID + lineBreak);
						output.Append("23. " + result.LicenseData.ProductName + lineBreak);
						output.Append("24. " + result.LicenseData.ProductVersion + lineBreak);
						output.Append("25. " + result.LicenseData.ServerLicenses + lineBreak);
						output.Append("26. " + result.LicenseData.SiteLicenses + lineBreak);
						output.Append("27. " + result.LicenseData.UserLicenses + lineBreak);
						output.Append("28. " + result.LicenseData.UserName + lineBreak);
						output.Append("29. " + result.LicenseData.ValidationCode + lineBreak);
					}
				}
			}
			catch (Exception e)
			{
				// if there's an error bring it up
				output.Append(e);
			}

			Response.Write(output.ToString());
		}

		private void ActivateNowCancelButton_Click(object sender, System.EventArgs e)
		{
			// Clears a pending error and returns to whichever intro table the current license
			// selects.
			ResultFailure = "";
			HideAll();
			ShowIntroPage();
		}

		/// <summary>
		/// Fills the paid-version table. The key label is always set, but the status and limit
		/// details are built only for an activated license; otherwise lblLimits ends up empty and
		/// lblStatus is left untouched.
		/// </summary>
		private void CalcLicenseData()
		{
            // Cleared first, so the expired-trial message from this pass is the only failure left
            // showing.
            ResultFailure = "";
			System.Text.StringBuilder output = new System.Text.StringBuilder();
			lblLicenseKey.Text = Licensing.CurrentLicenseKey;
			if (Licensing.IsLicenseActivated)
			{
				string NotLim = "0";
				lblStatus.Text = PageString(PAGE_StatusActive);
				if (Licensing.ProductLicense.IsTrialKey)
				{
					output.AppendFormat("{0}<br>",PageString(PAGE_Details_TrialKey));
					// Expiration has three outcomes. DateTime.MaxValue shows Never. A date after
					// now shows the short date. A past date shows the date in red and sets the
					// trial-expired failure.
					if (Licensing.ProductLicense.ExpirationDate == DateTime.MaxValue){
						output.AppendFormat(PageString("Expires"),PageString("Never"));
					}else if (Licensing.ProductLicense.ExpirationDate > DateTime.Now){
						output.AppendFormat(PageString("Expires"),Licensing.ProductLicense.ExpirationDate.ToString("d"));
					}else{
						ResultFailure = PageString("TrialExpired");
						output.AppendFormat(PageString("Expires"),"<font color=red>" + Licensing.ProductLicense.ExpirationDate.ToString("d") + "</font>");
					}
				}
				output.AppendFormat(PageString("Product") + "<br>",Licensing.ProductLicense.ProductName);
				output.AppendFormat(PageString("Version") + "<br>",Licensing.ProductLicense.ProductVersion);
				// A count of -1 is shown as the Unlimited text; other counts use N0 grouping, so
				// 2500 becomes "2,500" under an English culture.
				if (Licensing.ProductLicense.SiteLicenses == -1)
				{
					output.AppendFormat(PageString("Sites") + "<br>",PageString("Unlimited"),NotLim);
				}
				else
				{
					output.AppendFormat(PageString("Sites") + "<br>",Licensing.ProductLicense.SiteLicenses.ToString("N0"),NotLim);
				}
				// Applies the same -1 rule to users as to sites above.
				if (Licensing.ProductLicense.UserLicenses == -1)
				{
					output.AppendFormat(PageString("Users") + "<br>",PageString("Unlimited"));
				}
				else
				{
					output.AppendFormat(PageString("Users") + "<br>",Licensing.ProductLicense.UserLicenses.ToString("N0"));
				}
			}
			lblLimits.Text = output.ToString();
		}
	}
}
