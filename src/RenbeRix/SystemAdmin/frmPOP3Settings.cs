/*
 * Admin page that shows and edits the POP3 settings kept in the remote global mail settings
 * object. On the first, non-postback request, Page_Load reads that object through RemoteWrapper
 * and copies the timeouts, bad-command limit, thread count and POP3 log level into the form. On
 * submit, submitImgButton_Click reads a fresh copy, overwrites only those fields from the form and
 * writes the whole object back, so sections this page does not show are saved as they were read. A
 * changed thread count adds a note to the success text.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using EvbeDex.WebControls;
using EvbeDex.ZallaLio.Remoting;
using RenbeRix.HelperClasses;
using ZallaLio.Config;

namespace RenbeRix.SystemAdmin
{
	public class frmPOP3Settings : CustomPage
	{
		protected CYBERAKT.WebControls.Navigation.ASPnetMenu WinXpMenu;

		protected System.Web.UI.WebControls.LinkButton submitImgButton;
		protected EvbeDex.WebControls.ValidatedTextBox maxThreadsBox;
		protected EvbeDex.WebControls.ValidatedTextBox sessionTimeOutBox;
		protected EvbeDex.WebControls.ValidatedTextBox commandTimeOutBox;
		protected EvbeDex.WebControls.ValidatedTextBox maxBadCommandsBox;
		protected System.Web.UI.WebControls.DropDownList lstLogLevel;
		protected System.Web.UI.HtmlControls.HtmlGenericControl feedbackLabel;
		private void Page_Load(object sender, System.EventArgs e)
		{
			// The menu is built on every request, postbacks included, while the fields are filled
			// only on the first request so posted edits are not overwritten.
			MENU_Functions.BuildAdminMenu(WinXpMenu, this);
			if(!IsPostBack)
			{
				this.Title = "POP3 Settings";
				this.TipText = "From this page you are able to control the settings specific to the POP3 Protocol.  These options consist of security options as well as optimization options.";

				int SessionTimeout;
				int CommandTimeout;

				GlobalMailSettingsData settings=RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser);
					
				SessionTimeout = settings.POPSettings.popSessionIdleTimeout;
				CommandTimeout = settings.POPSettings.popCommandIdleTimeoutInMinutes;

				sessionTimeOutBox.Text=SessionTimeout.ToString();
				commandTimeOutBox.Text=CommandTimeout.ToString();
				maxBadCommandsBox.Text = settings.POPSettings.popMaxBadCommands.ToString();
				maxThreadsBox.Text = settings.POPSettings.maxPopThreads.ToString();
				
				// Hightlight the items that already exist in the database
				Utility.SetComboBoxValue(lstLogLevel, settings.LogSettings.popLogLevel.ToString(), false, true);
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
			this.ID = "frmPOP3Settings";
			this.Load += new System.EventHandler(this.Page_Load);
		}

		private void Submit_Click(object sender, System.EventArgs e)
		{
			
		}

		private void submitImgButton_Click(object sender, System.EventArgs e)
		{
			// When VerifyInput returns false the handler stops before anything is read or saved.
			if(!VerifyInput())
				return;

			try
			{
				GlobalMailSettingsData settings=RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser);
					
				int newMaxThreads = int.Parse(maxThreadsBox.Text);
				
				bool statusChanged = false;
				// Compared before the stored value is overwritten, so the restart note appears
				// only on a real change; for example, 10 stored and 12 entered adds the note,
				// while 10 entered again does not.
				if(newMaxThreads != settings.POPSettings.maxPopThreads)
					statusChanged = true;
				
				settings.POPSettings.maxPopThreads = newMaxThreads;
				settings.POPSettings.popSessionIdleTimeout = Convert.ToInt32(sessionTimeOutBox.Text);
				settings.POPSettings.popCommandIdleTimeoutInMinutes = Convert.ToInt32(commandTimeOutBox.Text);
				settings.POPSettings.popMaxBadCommands = Convert.ToInt32(maxBadCommandsBox.Text);
				settings.LogSettings.popLogLevel = Convert.ToInt32(lstLogLevel.SelectedItem.Value);

				RemoteWrapper.SetGlobalMailSettings(Global.CurrentUser, settings);
				this.ResultSuccess = "Your settings have been saved.";
				if(statusChanged)
					this.ResultSuccess += "<br>NOTE: The maximum threads will not take effect until you restart the ZallaLio service.";
			}
			catch
			{
				// Any exception from parsing, the remote read or the save lands here; a box that
				// fails to parse throws before SetGlobalMailSettings, so nothing is stored.
				this.ErrorText = "Failed to save settings.";
			}
		}
	}
}
