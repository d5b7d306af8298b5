/*
 * Edits four server-wide spam options: the reverse DNS flag, the verify sender flag, the
 * intra-domain skip flag and a timeout. LoadSettings copies the global spam settings from the
 * server into the controls on the first request. On save the input is verified first. SaveSettings
 * then fetches the current settings, overwrites only the four edited fields and sends the whole
 * object back. Finally the form is reloaded from the server.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.Security;
using EvbeDex.ZallaLio;
using EvbeDex.ZallaLio.Remoting;
using RenbeRix;
using RenbeRix.HelperClasses;
using ZallaLio.RemoteInterface.DataClasses;

namespace RenbeRix.SystemAdmin
{
	public class frmGeneralSpamSettings : CustomPage
	{
		#region Controls
		
		protected CYBERAKT.WebControls.Navigation.ASPnetMenu WinXpMenu;
		protected System.Web.UI.WebControls.LinkButton btnSave;
		protected System.Web.UI.WebControls.CheckBox chkReverseDNS;
		protected System.Web.UI.WebControls.CheckBox chkVerifySender;
		protected System.Web.UI.WebControls.CheckBox chkSkipIntraDomainSpamCheck;
		protected EvbeDex.WebControls.ValidatedTextBox txtTimeout;

		#endregion

		protected override void OnInit(EventArgs e)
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
			this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}


		private void Page_Load(object sender, System.EventArgs e)
		{
			// Build the Menu for the current user
			MENU_Functions.BuildAdminMenu(WinXpMenu, this);
			
			if (!IsPostBack)
			{
				this.Title = "General Spam Settings";
				this.TipText = "The General Spam Settings page allows you to control what spam options are available to the end-user when logged into the Web Interface.  When these options are available to the end-user, they can provide a spam weight which can then be used to filter incoming messages.";

				// Load the Info
				this.LoadSettings();
			}
			

		}

		private void LoadSettings()
		{
			SpamSettingsData info = RemoteWrapper.GetGlobalSpamSettings(Global.CurrentUser);
			
			this.chkReverseDNS.Checked = info.spamCheckReverseDns.Enabled;
			this.chkVerifySender.Checked = info.SpamCheckSettings.verifySenderEnabled;
			this.txtTimeout.Text = info.timeOut.ToString();
			this.chkSkipIntraDomainSpamCheck.Checked = info.SpamCheckSettings.skipIntraDomainSpamFiltering;
		}
		
		private void SaveSettings()
		{
			// The settings are fetched again instead of being kept from the load. Any fields this
			// page does not show are therefore sent back with their current server values.
			SpamSettingsData info = RemoteWrapper.GetGlobalSpamSettings(Global.CurrentUser);
			
			info.spamCheckReverseDns.Enabled = this.chkReverseDNS.Checked;
			info.SpamCheckSettings.verifySenderEnabled = this.chkVerifySender.Checked;
			// Convert.ToInt32 throws on text that is not an integer. This line runs only after
			// VerifyInput has passed.
			info.timeOut = Convert.ToInt32(this.txtTimeout.Text);
			info.SpamCheckSettings.skipIntraDomainSpamFiltering = this.chkSkipIntraDomainSpamCheck.Checked;
			
			RemoteWrapper.SetGlobalSpamSettings(Global.CurrentUser, info);
		}

		private void btnSave_Click(object sender, System.EventArgs e)
		{
			// Only continue if the input verifies
			if (!VerifyInput())
				return;
		
			SaveSettings();
			
			ResultSuccess = "Your settings have been saved.";
			
			// Reloading makes the form show what the server now holds rather than only what was
			// typed.
			LoadSettings();
		}

	}
}
