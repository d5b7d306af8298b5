/*
 * Maintenance page that starts, polls and cancels the remote "cleaner" process through a ticket
 * ID, and sends one-shot maintenance commands to the service. The ticket ID is a static field, so
 * one value is shared by every request and user in the application. The start buttons replace it,
 * and refresh and cancel read it. Page_Load renders the status before any click handler runs, so a
 * start in the same postback is not yet reflected in the status text.
 */
namespace RenbeRix.SystemAdmin
{
	using System;
	using System.Security.AccessControl;
	using System.ServiceProcess;
	using System.Text;
	
	using EvbeDex.ZallaLio.Remoting;
	
	using RenbeRix.HelperClasses;
	using global::ZallaLio.RemoteInterface.DataClasses;
	
	/// <summary>
	/// This page explains what the 'cleaner' program does.
	/// </summary>
	public class frmCleaner : CustomPage
	{
        /// <summary>
        /// Resource keys passed to PageString for button captions and status messages.
        /// </summary>
        private const string PAGE_CheckOnly = "CheckOnly";
        private const string PAGE_CheckAndClean = "CheckAndClean";
        private const string PAGE_CleanerNotStarted = "CleanerNotStarted";
        private const string PAGE_CleanerCompleted = "CleanerCompleted";
        private const string PAGE_ProgressMask = "ProgressMask";

		protected System.Web.UI.WebControls.LinkButton btnSave;
		protected System.Web.UI.WebControls.Label results;
		protected System.Web.UI.WebControls.LinkButton RefreshButton;
		/// <summary>
		/// Refresh and cancel query this initial ID until a start button stores the ID returned by
		/// StartTickettedProcess.
		/// </summary>
		private static string CurrentTicketID = "89CBD8DC3E384E10A416E9796563FA45";
		protected System.Web.UI.WebControls.LinkButton CheckNowButton;
		protected System.Web.UI.WebControls.Panel RefreshPanel;
		protected System.Web.UI.WebControls.Label ResultsLabel;
		protected System.Web.UI.WebControls.LinkButton CancelButton;
		protected EvbeDex.Web.Controls.GlobalizedLabel GlobalizedLabel1;
        protected EvbeDex.Web.Controls.CustomPageTitle titleControl;
		protected System.Web.UI.WebControls.LinkButton UpdateBayesianStatsButton;
		protected System.Web.UI.WebControls.LinkButton ForceGarbageCollectionButton;
		protected System.Web.UI.WebControls.CheckBox ConvertOnlyInbox;
		protected System.Web.UI.WebControls.LinkButton FreeMemoryButton;
		protected System.Web.UI.WebControls.LinkButton CleanCacheButton;
		protected System.Web.UI.WebControls.LinkButton ToggleSpoolExeVisibilityButton;
		protected System.Web.UI.WebControls.LinkButton CheckandCleanButton;
		protected System.Web.UI.WebControls.LinkButton TestButton;

		#region Web Form Designer generated code
        //--------------------------------------------------------------
		public frmCleaner()
		{
			SkinPart = "SystemAdmin";
		}
        //--------------------------------------------------------------
		private void Page_Load(object sender, System.EventArgs e)
		{
			SetupTranslatableElements();
			// Status is rebuilt on every load with null event args, first visit or postback.
			RefreshButton_Click(this, null);
		}
        //--------------------------------------------------------------
		private void SetupTranslatableElements()
		{
			RefreshButton.Text = GlobalString("@Refresh");
			CheckNowButton.Text = PageString(frmCleaner.PAGE_CheckOnly);
			CheckandCleanButton.Text = PageString(frmCleaner.PAGE_CheckAndClean);
			CancelButton.Text = GlobalString("@Cancel");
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
			this.RefreshButton.Click += new System.EventHandler(this.RefreshButton_Click);
			this.CheckNowButton.Click += new System.EventHandler(this.CheckNowButton_Click);
			this.CheckandCleanButton.Click += new System.EventHandler(this.CheckandCleanButton_Click);
			this.CancelButton.Click += new System.EventHandler(this.CancelButton_Click);
			this.UpdateBayesianStatsButton.Click += new System.EventHandler(this.UpdateBayesianStatsButton_Click);
			this.ForceGarbageCollectionButton.Click += new System.EventHandler(this.ForceGarbageCollectionButton_Click);
			this.FreeMemoryButton.Click += new System.EventHandler(FreeMemoryButton_Click);
			this.CleanCacheButton.Click += new System.EventHandler(CleanCacheButton_Click);
			this.ToggleSpoolExeVisibilityButton.Click += new EventHandler(ToggleSpoolExeVisibilityButton_Click);
			this.TestButton.Click += new EventHandler(TestButton_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		/// <summary>
		/// A ticket counts as finished when its overall percentage is 100 or it has no tasks. In
		/// that case the text reads "not started" when no results text exists and "completed"
		/// otherwise, and the refresh panel and cancel button are hidden. Any other state shows the
		/// progress text and keeps both visible.
		/// </summary>
		private void RefreshButton_Click(object sender, System.EventArgs e)
		{
			TicketResult ticket = RemoteServers.GetTicketResults(frmCleaner.CurrentTicketID, true);

			StringBuilder data = new StringBuilder();

			if(ticket.percentCompleteOverall == 100 || ticket.numTasks == 0)
			{
                if(ticket.results == null || ticket.results.Length == 0)
                {
                    data.AppendFormat("<b>{0}</b><br>", PageString(frmCleaner.PAGE_CleanerNotStarted));
                }
                else
                {
                    data.AppendFormat("<b>{0}</b><br>", PageString(frmCleaner.PAGE_CleanerCompleted));
                }
				RefreshPanel.Visible = false;
				CancelButton.Visible = false;
			}
			else
			{
				// The resource text becomes a format string with the overall percentage as {0} and
				// the current comment as {1}.
				data.AppendFormat("<b>" + PageString(frmCleaner.PAGE_ProgressMask) + "</b><br>",
					ticket.percentCompleteOverall, ticket.currentComment);
				RefreshPanel.Visible = true;
				CancelButton.Visible = true;
			}

			data.Append("<ol>");
			if(ticket.results != null)
			{
				// The results text is appended raw between the list tags.
				data.Append(ticket.results);
			}
			data.Append("</ol>");

			ResultsLabel.Visible = true;
			// Label renders its Text as markup, so the bold, list and font tags take effect.
			ResultsLabel.Text = "<font class=tiptext size=2>" + data.ToString() + "</font>";
		}


		/// <summary>
		/// Runs the cleaner with "inboxonly" when the checkbox is ticked and with an empty
		/// parameter otherwise. The returned ticket replaces the shared ID, and the start buttons
		/// are swapped for the cancel button and refresh panel.
		/// </summary>
		private void CheckNowButton_Click(object sender, System.EventArgs e)
		{
			string param = "";
			if(ConvertOnlyInbox.Checked)
			{
				param = "inboxonly";
			}


			frmCleaner.CurrentTicketID = RemoteServers.StartTickettedProcess("cleaner", param);
			RefreshPanel.Visible = true;
			CheckandCleanButton.Visible = false;
			CheckNowButton.Visible = false;
			CancelButton.Visible = true;
		}

		/// <summary>
		/// Aborts whichever ticket the shared ID currently holds, which may have been started from
		/// another session.
		/// </summary>
		private void CancelButton_Click(object sender, System.EventArgs e)
		{
			RemoteServers.AbortTickettedProcess(frmCleaner.CurrentTicketID);
		}

		/// <summary>
		/// Same as CheckNowButton_Click but passes "delete" and ignores the inbox-only checkbox.
		/// </summary>
		private void CheckandCleanButton_Click(object sender, System.EventArgs e)
		{
			frmCleaner.CurrentTicketID = RemoteServers.StartTickettedProcess("cleaner", "delete");
			RefreshPanel.Visible = true;
			CheckandCleanButton.Visible = false;
			CheckNowButton.Visible = false;
			CancelButton.Visible = true;			
		}

		/// <summary>
		/// This and the next three handlers each forward one command to the remote service for the
		/// current user and put nothing on the page.
		/// </summary>
		private void UpdateBayesianStatsButton_Click(object sender, System.EventArgs e)
		{
			RemoteWrapper.UpdateBayesianStatistics(Global.CurrentUser);
		}

		private void ForceGarbageCollectionButton_Click(object sender, System.EventArgs e)
		{
			RemoteWrapper.ForceGarbageCollection(Global.CurrentUser);
		}

		private void FreeMemoryButton_Click(object sender, System.EventArgs e)
		{
			RemoteWrapper.ForceFreeMemory(Global.CurrentUser);
		}

		private void CleanCacheButton_Click(object sender, System.EventArgs e)
		{
			RemoteWrapper.ForceCleanCache(Global.CurrentUser);
		}


		private void TestButton_Click(object sender, EventArgs e)
		{
			for(int i = 0; i < 50; i++)
			{
				MyThreadClass myT = new MyThreadClass(Global.CurrentUser);
				System.Threading.Thread th = new System.Threading.Thread(new  System.Threading.ThreadStart(myT.GetUserThreadFunc));
				th.Start();
			}

		}

		public class MyThreadClass
		{
			private ZallaLio.RemoteInterface.DataClasses.UserData globalUser = null;
			public MyThreadClass(ZallaLio.RemoteInterface.DataClasses.UserData globalUser)
			{
				this.globalUser = globalUser;
			}
			
			public void GetUserThreadFunc()
			{
				RemoteWrapper.GetUser(globalUser, "testuser@mail.example");
			}
		}


		/// <summary>
		/// Reads the full global settings, flips one virus setting and writes the whole object back
		/// in a second call.
		/// </summary>
		private void ToggleSpoolExeVisibilityButton_Click(object sender, EventArgs e)
		{
			global::ZallaLio.Config.GlobalMailSettingsData data = RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser);
			data.VirusSettings.spoolExecutableVisible = !data.VirusSettings.spoolExecutableVisible;
			RemoteWrapper.SetGlobalMailSettings(Global.CurrentUser, data);
		}
	}
}
