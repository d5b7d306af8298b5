/*
 * Shows an information page for an add-on filter on first load only. It gathers the license key,
 * the licensed domain and user limits, the edition and the server host name. It builds try and buy
 * popup links carrying these as query parameters. It then fills two or three instruction labels
 * depending on whether the remote service reports the filter as installed.
 */
namespace RenbeRix.SystemAdmin
{
	using System;
	using EvbeDex.Common;
	using EvbeDex.LicensingEx;
	using EvbeDex.ZallaLio.Remoting;
	using System.Web;
	using RenbeRix.HelperClasses;
	using Licensing = RenbeRix.Licensing.Licensing;
	using FunctionalityKeyType = RenbeRix.Licensing.FunctionalityKeyType;
	using ZallaLio.Config;

	/// <summary>
	/// Declude enable page.
	/// </summary>
	public class frmDeclude : CustomPage
	{
		protected System.Web.UI.WebControls.Label SplashLabel;
		protected System.Web.UI.WebControls.Label InstructionLabel1;
		protected System.Web.UI.WebControls.Label InstructionLabel2;
		protected EvbeDex.Web.Controls.CustomPageTitle Custompagetitle2;
		protected System.Web.UI.WebControls.Label InstructionLabel3;
        protected EvbeDex.Web.Controls.CustomPageTitle titleControl;

		#region Web Form Designer generated code
        //--------------------------------------------------------------
        private void Page_Load(object sender, System.EventArgs e)
        {
            // On postbacks nothing is recomputed; the labels keep their text through view state.
            if (!IsPostBack)
            {
                // Refreshes the license information before the key and limits below are read from
                // Licensing.
                LicensingHelper.RefreshVersionInfo();

                string serialCode = Licensing.CurrentLicenseKey;

				// These limits form the SMV parameter as domains, "d", users, "u", then "e" for
				// enterprise or "p" otherwise. For example, 50 domains and 1000 users on
				// enterprise give "50d1000ue".
				int Domains = Licensing.ProductLicense.MaxSites;
				int Users = Licensing.ProductLicense.MaxUsers;
				GlobalMailSettingsData data = RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser);
				string Host = data.ServerSettings.hostName;

				bool IsDeclude = RemoteWrapper.IsDecludeInstalled(Global.CurrentUser);
				//-------------------------------------------------------------
				//-------------------------------------------------------------

				string SMV = string.Format("{0}d{1}u{2}", Domains, Users, ((Licensing.Functionality == FunctionalityKeyType.Enterprise) ? "e" : "p"));
				// The key and host are URL-encoded; SMV holds only digits and letters.
				string SMcomp = string.Format("?SMKEY={0}&SMV={1}&SMHOST={2}", HttpUtility.UrlEncode(serialCode), SMV, HttpUtility.UrlEncode(Host));
				// Each link is a javascript: call to openpopup, and the page strings receive it as
				// {0}.
				string TryNowURL = string.Format("javascript:openpopup('http://www.declude.com/zallalio/smtry.asp{0}')", SMcomp);
				string BuyNowURL = string.Format("javascript:openpopup('http://www.declude.com/zallalio/smbuy.asp{0}')", SMcomp);

				//-------------------------------------------------------------
				//-------------------------------------------------------------

				string s1 = this.PageString("Splash");
				string s2 = string.Format(this.PageString("TryNow"), TryNowURL);
				string s3 = string.Format(this.PageString("BuyNow"), BuyNowURL);
				// The link to the spam administration page is inserted into the
				// enable-instructions text as {0}.
				string antiSpamLink = string.Format("<a href=\"frmSpamAdministration.aspx\">{0}</a>", this.GlobalString("MENU_AntiSpam"));
				string s4 = string.Format(this.PageString("EnableInstructions"), antiSpamLink);
				//-------------------------------------------------------------
				//-------------------------------------------------------------

				SplashLabel.Text = s1;

				// When the filter is not installed, the labels read try, buy, enable. When it is
				// installed, the try text is dropped and buy and enable move up one label, leaving
				// InstructionLabel3 unchanged.
				if (!IsDeclude)
				{
					InstructionLabel1.Text = s2;
					InstructionLabel2.Text = s3;
					InstructionLabel3.Text = s4;
				}
				else
				{
					InstructionLabel1.Text = s3;
					InstructionLabel2.Text = s4;
				}
            }
        }
        //--------------------------------------------------------------
		public frmDeclude()
		{
			SkinPart = "SystemAdmin";
		}

        

        
        //--------------------------------------------------------------
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
        //--------------------------------------------------------------
		private void InitializeComponent()
		{
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
