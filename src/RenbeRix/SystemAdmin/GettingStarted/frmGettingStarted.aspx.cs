/*
 * Builds the getting-started checklist popup with five tasks, each linking to a help page.
 * Page_Load reads the stored status for the "GettingStarted" list from the global mail settings
 * and records the first display. It then copies each saved task state onto the list item at the
 * same position. When every task is done, it stores completion and closes the popup. The settings
 * object is read once, changed in place, and written back through SetGlobalMailSettings only on
 * the branches that change it.
 */
using System;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using ZallaLio.Config;
using ZallaLio.Config.GettingStarted;
using EvbeDex.Web.Controls;
using RenbeRix.HelperClasses;

namespace RenbeRix.SystemAdmin.GettingStarted
{
    /// <summary>
    /// The licensing getting started page
    /// </summary>
    public class frmGettingStarted : GettingStartedPage
    {
        protected Literal HeaderLiteral;
        protected Literal SubHeaderLiteral;
        protected GettingStartedList LicensingGettingStartedList;
        protected GlobalizedCheckbox chkDontShowAgain;
        protected ButtonBarIcon btnGo;
        protected GettingStartedStatus CurrentStatus;

        /// <summary>
        /// Constructor
        /// </summary>
        public frmGettingStarted()
        {
            // Field initializers run before the constructor body, so baseHelpUrl is already set
            // here even though it is declared below. The Index values 0 to 4 match list positions,
            // which Page_Load uses to look up QuestionStatus.
            ListItems.Add(new GettingStartedListItem
            {
                ID = "Task1",
                TaskResourceID = "~frmLicensing_Task1",
                Completed = false,
                Name = "Task1",
                Index = 0,
                LinkHref = baseHelpUrl + @"Default.aspx?page=AdminGettingStartedActivate",
            });

            ListItems.Add(new GettingStartedListItem
            {
                ID = "Task2",
                TaskResourceID = "~frmLicensing_Task2",
                Completed = false,
                Name = "Task2",
                Index = 1,
                LinkHref = baseHelpUrl + @"Default.aspx?page=AdminGettingStartedAddDomain",
            });

            ListItems.Add(new GettingStartedListItem
            {
                ID = "Task3",
                TaskResourceID = "~frmLicensing_Task3",
                Completed = false,
                Name = "Task3",
                Index = 2,
                LinkHref = baseHelpUrl + @"Default.aspx?page=AdminGettingStartedConfigureNetwork",
            });

            ListItems.Add(new GettingStartedListItem
            {
                ID = "Task4",
                TaskResourceID = "~frmLicensing_Task4",
                Completed = false,
                Name = "Task4",
                Index = 3,
                LinkHref = baseHelpUrl + @"Default.aspx?page=AdminGettingStartedAddUsers",
            });
            
            ListItems.Add(new GettingStartedListItem
            {
                ID = "Task5",
                TaskResourceID = "~frmLicensing_Task5",
                Completed = false,
                Name = "Task5",
                Index = 4,
                LinkHref = baseHelpUrl + @"Default.aspx?page=AdminGettingStartedLoginToWebmail",
            });
        }

        private string baseHelpUrl = Utility.GetBaseHelpURL();
        
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            ShowGridFooter = false;
        }

        /// <summary>
        /// page_load event handler
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Arguments</param>
        protected void Page_Load(object sender, EventArgs e)
        {
            HeaderLiteral.Text = RenbeRix.HelperClasses.Strings.SystemAdmin.GettingStarted.frmGettingStarted.GettingStartedWithZallaLio;
            SubHeaderLiteral.Text = RenbeRix.HelperClasses.Strings.SystemAdmin.GettingStarted.frmGettingStarted.IntroductoryText;

            // This settings object is the one modified below and passed back on every save, so all
            // changes in this method land in a single write.
            var data = RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser);

            // Get current status
            CurrentStatus = data.GettingStartedSettings.GettingStartedStatuses.FirstOrDefault(s => s.ListName.EqualsInvariant("GettingStarted"));

            // With no stored status, a new one is created already marked as shown and saved at
            // once. Later loads then take neither branch and skip the write.
            if (CurrentStatus == null)
            {
                CurrentStatus = new GettingStartedStatus("GettingStarted");
                CurrentStatus.WasShownAtLeastOnce = true;
                data.GettingStartedSettings.GettingStartedStatuses.Add(CurrentStatus);
                RemoteWrapper.SetGlobalMailSettings(Global.CurrentUser, data);
            }
            else if (!CurrentStatus.WasShownAtLeastOnce)
            {
                CurrentStatus.WasShownAtLeastOnce = true;
                RemoteWrapper.SetGlobalMailSettings(Global.CurrentUser, data);
            }

            // Initialize control
            bool allCompleted = true;

            // add the controls explicitly
            ListItems.Each(control => LicensingGettingStartedList.Controls.Add(control));

            // QuestionStatus is read by the same position as ListItems, so it must hold at least
            // as many entries as there are items. For example, entries true,true,true,true,false
            // leave allCompleted false and mark four items.
            for( int i = 0; i < ListItems.Count; ++i )
            {
                bool status = CurrentStatus.QuestionStatus[i];
                if (!status)
                    allCompleted = false;

                ListItems[ i ].Completed = status;
                ListItems[ i ].CheckBox.Checked = status;
                // Only completed items get MarkCompleted; unchecked items keep the defaults set in
                // the constructor.
                if ( status )
                    ListItems[ i ].MarkCompleted();
            }

            // Runs only when all five saved states are true. It stores Completed, saves, and
            // registers ClosePopup() to run when the page loads in the browser.
            if (allCompleted)
            {
                CurrentStatus.Completed = true;
                RemoteWrapper.SetGlobalMailSettings(Global.CurrentUser, data);

                ScriptManager.RegisterStartupScript(this, GetType(), "close", "ClosePopup();", true);
            }
        }
    }
}
