/*
 * Builds the "today" page. On each load, postbacks included, it sets the title and shows the
 * current date in the user's local time. It then reads the domain settings of the signed-in user
 * and hides the calendar panel and the tasks panel when those settings switch them off. The load
 * handler is attached in OnInit, after base initialization.
 */
using System;
using ZallaLio.RemoteInterface.DataClasses;
using EvbeDex.Web;
using EvbeDex.Web.WebControls;
using RenbeRix;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Misc;
using RenbeRix.HelperClasses.Users;
using RenbeRix.UserControls;

namespace RenbeRix.Main
{
    public class frmToday : CustomPage
    {
        #region Controls

        protected System.Web.UI.UpdatePanel upToday;
        protected System.Web.UI.WebControls.Literal CurrentDateLiteral;
        protected RenbeRix.UserControls.TodayPageTemplates.CalendarToday calendarToday;
        protected RenbeRix.UserControls.TodayPageTemplates.RSSToday rssToday;
        protected RenbeRix.UserControls.TodayPageTemplates.MessagesToday messagesToday;
        protected RenbeRix.UserControls.TodayPageTemplates.TasksToday tasksToday;

        #endregion

        #region Events

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            Load += frmToday_Load;
        }

        private void frmToday_Load(object sender, EventArgs e)
        {
            Title = GlobalStrings.MyTodayPage;
            
            CurrentDateLiteral.Text = UserInformation.GetUsersLocalTime().ToLongDateString();

            // The settings are fetched on every request, so the panels follow the domain's current
            // flags without caching here.
            DomainSettingsData userDomainSettings = RemoteWrapper.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.Domain);

            // This code only hides panels. When a flag is on, the control keeps the visibility it
            // already has.
            if (!userDomainSettings.ShowCalendar)
            {
                calendarToday.Visible = false; 
            }

            if (!userDomainSettings.ShowTasks)
            {
                tasksToday.Visible = false;
            }
        }

        #endregion
    }
}
