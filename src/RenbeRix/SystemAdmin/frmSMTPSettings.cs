/*
 * Admin page that shows and edits the SMTP-side settings: spool path, thread count, timeouts,
 * bad-command limit, EXPN and VRFY switches, log level, a command line run on spooled messages,
 * and automatic spam notification. All of them live in one global settings object reached through
 * RemoteWrapper, spread over its SMTP, path, virus and log sections. Page_Load fills the controls
 * only on the first request. submitImgButton_Click reads a fresh object, overwrites the fields
 * this page owns and saves the whole object, adding a note when the thread count changed.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using EvbeDex.ZallaLio;
using EvbeDex.WebControls;
using EvbeDex.ZallaLio.Remoting;
using RenbeRix.HelperClasses;
using ZallaLio.Config;

namespace RenbeRix.SystemAdmin
{
	public class frmSMTPSettings : CustomPage
	{
		protected CYBERAKT.WebControls.Navigation.ASPnetMenu WinXpMenu;

		protected System.Web.UI.WebControls.Label maxThreadLabel, sessionTimeoutLabel;
		protected System.Web.UI.WebControls.Label commandTimeoutLabel, maxBadCommandsLabel;

		protected LinkButton submitImgButton;
		protected Label spoolPathLabel;
		protected ValidatedTextBox txtMaximumThreads;
		protected ValidatedTextBox txtSessionTimeout;
		protected ValidatedTextBox txtCommandTimeout;
		protected ValidatedTextBox txtSpoolPath;
		protected CheckBox chkEnableVRFY;
		protected CheckBox chkEnableEXPN;
		
		protected DropDownList lstLogLevel;
		protected System.Web.UI.WebControls.CheckBox chkLaunchSpoolExecutable;
		protected EvbeDex.WebControls.ValidatedTextBox txtSpoolExecutableCmdLine;
		protected EvbeDex.WebControls.ValidatedTextBox txtAutoSpamNotificationCountThreshold;
		protected EvbeDex.WebControls.ValidatedTextBox txtAutoSpamNotificationMonitorTime;
		protected EvbeDex.WebControls.ValidatedTextBox txtAutoSpamNotificationAddress;
		protected System.Web.UI.WebControls.CheckBox chkEnableAutoSpamNotification;
		protected EvbeDex.WebControls.ValidatedTextBox txtMaximumBadCommands;
		private void Page_Load(object sender, System.EventArgs e)
		{
			// Built on every request so the menu is present on postbacks too, unlike the field
			// values below.
			HelperClasses.MENU_Functions.BuildAdminMenu(WinXpMenu, this);
			if(!IsPostBack)
			{
				Title = "SMTP Settings";
				TipText = "From this page you are able to control the settings specific to the SMTP Protocol. These options consist of security options as well as optimization options in addition to launching a program to processing incoming messages.";

				int SessionTimeout;
				int CommandTimeout;

				GlobalMailSettingsData settings=RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser);

				SessionTimeout = settings.SMTPSettings.smtpSessionTimeout;
				CommandTimeout = settings.SMTPSettings.smtpCommandIdleTimeout;
					
				txtSpoolPath.Text=settings.PathSettings.spoolPath;
				txtMaximumThreads.Text = settings.SMTPSettings.maxSmtpThreads.ToString();
				txtSessionTimeout.Text=SessionTimeout.ToString();
				txtCommandTimeout.Text=CommandTimeout.ToString();
				txtMaximumBadCommands.Text = settings.SMTPSettings.smtpMaxBadCommands.ToString();

				chkEnableEXPN.Checked = settings.SMTPSettings.smtpEnableExpn;
				chkEnableVRFY.Checked = settings.SMTPSettings.smtpEnableVrfy;

				// Hightlight the items that already exist in the database
				Utility.SetComboBoxValue(lstLogLevel, settings.LogSettings.smtpLogLevel.ToString(), false, true);
				// Execute on spool 
				chkLaunchSpoolExecutable.Checked = settings.VirusSettings.runExecutableOnSpoolMessages; 
				// The spool executable settings are held in the virus section rather than the SMTP
				// section, so that section must also be written back on submit.
				txtSpoolExecutableCmdLine.Text = settings.VirusSettings.spoolExecutableCmdLine;

				// Auto Spam Notification
				txtAutoSpamNotificationAddress.Text = settings.SMTPSettings.autoSpamNotificationAddress;
				// Numbers are shown with ToString and parsed back with Convert.ToInt32 on submit;
				// a non-numeric box makes that parse throw, and the whole save fails.
				txtAutoSpamNotificationCountThreshold.Text = settings.SMTPSettings.autoSpamNotificationCountThreshold.ToString();
				txtAutoSpamNotificationMonitorTime.Text = settings.SMTPSettings.autoSpamNotificationMonitorTimeInMinutes.ToString();
				chkEnableAutoSpamNotification.Checked = settings.SMTPSettings.autoSpamNotificationEnabled;
			}
		}

		override protected void OnInit(EventArgs e)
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

		private void Submit_Click(object sender, System.EventArgs e)
		{
			
		}

		private void submitImgButton_Click(object sender, System.EventArgs e)
		{
			if(!VerifyInput())
				return;

			try
			{
				// A fresh copy is read so that fields this page does not show, such as the POP3
				// settings, are written back unchanged.
				GlobalMailSettingsData settings=RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser);

				// check if they changed max threads
				// if so, alert them
				int newMaxThreads = int.Parse(txtMaximumThreads.Text);
				bool statusChanged = false;
				// Compared before the assignment below; for example, 20 stored and 25 entered sets
				// the flag that appends the restart note.
				if(newMaxThreads != settings.SMTPSettings.maxSmtpThreads)
					statusChanged = true;
					
				settings.SMTPSettings.maxSmtpThreads = newMaxThreads;
				settings.PathSettings.spoolPath = txtSpoolPath.Text;
				settings.SMTPSettings.smtpSessionTimeout = Convert.ToInt32(txtSessionTimeout.Text);
				settings.SMTPSettings.smtpCommandIdleTimeout = Convert.ToInt32(txtCommandTimeout.Text);
				settings.SMTPSettings.smtpMaxBadCommands = Convert.ToInt32(txtMaximumBadCommands.Text);
				settings.SMTPSettings.smtpEnableExpn = chkEnableEXPN.Checked;
				settings.SMTPSettings.smtpEnableVrfy = chkEnableVRFY.Checked;
				settings.VirusSettings.runExecutableOnSpoolMessages = chkLaunchSpoolExecutable.Checked;
				settings.VirusSettings.spoolExecutableCmdLine = txtSpoolExecutableCmdLine.Text;
				settings.SMTPSettings.autoSpamNotificationAddress = txtAutoSpamNotificationAddress.Text;
				settings.SMTPSettings.autoSpamNotificationCountThreshold = Convert.ToInt32(txtAutoSpamNotificationCountThreshold.Text);
				settings.SMTPSettings.autoSpamNotificationMonitorTimeInMinutes = Convert.ToInt32(txtAutoSpamNotificationMonitorTime.Text);
				settings.SMTPSettings.autoSpamNotificationEnabled = chkEnableAutoSpamNotification.Checked;
				// The selected list value is parsed as the integer log level; it throws if the
				// value is not numeric.
				settings.LogSettings.smtpLogLevel = Convert.ToInt32(lstLogLevel.SelectedItem.Value);

				RemoteWrapper.SetGlobalMailSettings(Global.CurrentUser, settings);
				this.ResultSuccess = "Your settings have been saved.";
				if(statusChanged)
					this.ResultSuccess += "<br>NOTE: The maximum threads will not take effect until you restart the ZallaLio service.";
			}
			catch(Exception)
			{
				// Any exception, including a failed number parse, shows a generic failure and
				// returns before the error text is cleared.
				this.ErrorText = "Action failed";
				return;
			}
			// Reached only after a successful save, so no error text is shown alongside the
			// success message.
			this.ErrorText = "";
		}
	}
}
