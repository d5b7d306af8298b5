/*
 * Edits the IMAP part of the global mail settings: the session idle timeout, the command idle
 * timeout, the maximum bad commands and the IMAP log level. On the first request Page_Load reads
 * these from the server into three text boxes and the log level list. Saving verifies the input,
 * fetches the settings again, changes only those four values and writes the whole object back.
 * Other mail settings therefore keep their server values. Of the page's controls, only
 * submitImgButton is wired to the save handler.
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
using ZallaLio.Config;

namespace RenbeRix.SystemAdmin
{
	public class frmIMAP4Settings : CustomPage
	{

	
		#region Controls
		
		protected CYBERAKT.WebControls.Navigation.ASPnetMenu WinXpMenu;
		protected System.Web.UI.WebControls.TextBox Textbox1;
		protected System.Web.UI.WebControls.LinkButton Submit;
		protected System.Web.UI.WebControls.Label maxThreadLabel;
		protected System.Web.UI.WebControls.Label sessionTimeoutLabel;
		protected System.Web.UI.WebControls.Label commandTimeoutLabel;
		protected System.Web.UI.WebControls.Label maxBadCommandsLabel;
		protected System.Web.UI.WebControls.LinkButton submitImgButton;
		protected EvbeDex.WebControls.ValidatedTextBox sessionTimeOutBox;
		protected EvbeDex.WebControls.ValidatedTextBox commandTimeOutBox;
		protected EvbeDex.WebControls.ValidatedTextBox maxBadCommandsBox;
		protected System.Web.UI.WebControls.DropDownList lstLogLevel;
		protected System.Web.UI.WebControls.Button Cancel;

		#endregion

		private void Page_Load(object sender, System.EventArgs e)
		{
			// Build the Menu for the current user
			MENU_Functions.BuildAdminMenu(WinXpMenu, this);
			if (!IsPostBack)
			{
				this.Title = "IMAP4 Settings";
				this.TipText = "From this page you are able to control the settings specific to the IMAP Protocol.  These options consist of security options as well as optimization options.";
				
				// The two timeouts pass through these locals only on their way into the text
				// boxes.
				int iSessionIdleTimeout, iCommandIdleTimeout;
				
				GlobalMailSettingsData gms = RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser);
				iSessionIdleTimeout = gms.IMAPSettings.imapSessionIdleTimeout;
				iCommandIdleTimeout = gms.IMAPSettings.imapCommandIdleTimeoutInMinutes;
		
				this.sessionTimeOutBox.Text = iSessionIdleTimeout.ToString();
				this.commandTimeOutBox.Text = iCommandIdleTimeout.ToString();
				
				this.maxBadCommandsBox.Text = gms.IMAPSettings.imapMaxBadCommands.ToString();
				// The log level is matched against the list items by its integer written as text,
				// the same form the save path parses back with Convert.ToInt32.
				Utility.SetComboBoxValue(this.lstLogLevel, gms.LogSettings.imapLogLevel.ToString(), false, true);
			} // End If !IsPostBack
		} // End Sub Page_Load
		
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
			this.submitImgButton.Click += new System.EventHandler(this.submitImgButton_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}

		private void submitImgButton_Click(object sender, System.EventArgs e)
		{
			// Only continue if the input verifies
			if (!VerifyInput())
				return;
			
			// Every failure in this block ends in the same generic message. That includes a
			// non-numeric box, no selected log level and a failed remote call.
			try
			{
				GlobalMailSettingsData gms = RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser);
				gms.IMAPSettings.imapSessionIdleTimeout = Convert.ToInt32(this.sessionTimeOutBox.Text);
				gms.IMAPSettings.imapCommandIdleTimeoutInMinutes = Convert.ToInt32(this.commandTimeOutBox.Text);
				gms.IMAPSettings.imapMaxBadCommands = Convert.ToInt32(this.maxBadCommandsBox.Text);
				gms.LogSettings.imapLogLevel = Convert.ToInt32(this.lstLogLevel.SelectedItem.Value);
				
				RemoteWrapper.SetGlobalMailSettings(Global.CurrentUser, gms);
				
				this.ResultSuccess = "Your settings have been saved.";
			}
			catch
			{
				this.ErrorText = "An error has occured.";
				// Returning here skips the clearing below, so the error message stays on the page.
				return;
			}
			
			// Reached only on success, this clears any earlier error text so that only the success
			// message shows.
			this.ErrorText = "";
		}

	
	}
}
