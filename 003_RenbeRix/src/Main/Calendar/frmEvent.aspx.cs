using System;
using System.Globalization;
using System.Web.Script.Serialization;
using System.Web.UI;
using System.Web.UI.WebControls;
using EvbeDex.HyperControls;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Misc;
using EventStrings = RenbeRix.HelperClasses.Strings.Main.Calendar.frmEvent;

namespace RenbeRix.Main.Calendar
{
    /// <summary>
    /// The new-event page that the calendar pages, panels and "New" menus open (Main/Calendar/frmEvent.aspx,
    /// ?dt= a day, ?user= a shared owner, ?cal= a calendar): subject, location, time, all day, recurrence and
    /// reminder, saved through the calendar save that Mobile/Appointment holds.
    /// </summary>
    public class frmEvent : CustomPage
    {
        protected EvbeDex.Web.WebControls.MenuBar menuEvent;
        protected EvbeDex.Web.WebControls.MenuItem btnSave;
        protected TextSetting txtSubject;
        protected TextSetting txtLocation;
        protected EvbeDex.Web.WebControls.DateTimeSetting EventTimePicker;
        protected CheckBoxSetting chkAllDay;
        protected DropDownSetting ddRecurrence;
        protected TextSetting txtOccurrences;
        protected DropDownSetting ddReminder;
        protected TextSetting txtDescription;

        protected override void OnInit(EventArgs e)
        {
            btnSave.Click += new EventHandler(btnSave_Click);
            Load += new EventHandler(Page_Load);
            base.OnInit(e);
        }

        private void Page_Load(object sender, EventArgs e)
        {
            Title = GlobalStrings.Event;
            if (IsPostBack)
                return;

            DateTime start = DateTime.UtcNow.Add(UserInformation.GetUserTimeZoneBias(DateTime.UtcNow));
            DateTime day;
            if (DateTime.TryParse(Request.QueryString["dt"], CultureInfo.InvariantCulture, DateTimeStyles.None, out day))
                start = day.Date.Add(start.TimeOfDay);
            start = start.Date.AddHours(start.Hour + 1);
            EventTimePicker.StartDateTime = start;
            EventTimePicker.EndDateTime = start.AddHours(1);

            ddRecurrence.Items.Add(new ListItem(EventStrings.OneTime, "once"));
            ddRecurrence.Items.Add(new ListItem(EventStrings.Days, "daily"));
            ddRecurrence.Items.Add(new ListItem(EventStrings.Weeks, "weekly"));
            ddRecurrence.Items.Add(new ListItem(EventStrings.Months, "monthly"));
            ddRecurrence.Items.Add(new ListItem(EventStrings.Yearly, "yearly"));

            // The reminder spans of the save, by index: none, 5, 10, 15, 30 minutes, 1 to 12 hours, 1 to 4 days, 1, 2 weeks.
            ddReminder.Items.Add(new ListItem(GlobalStrings.None, "0"));
            foreach (int minutes in new int[] { 5, 10, 15, 30 })
                ddReminder.Items.Add(new ListItem(string.Format(GlobalStrings.MinutesFormatString, minutes), ddReminder.Items.Count.ToString()));
            foreach (int hours in new int[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 24 })
                ddReminder.Items.Add(new ListItem(string.Format(GlobalStrings.HoursFormatString, hours), ddReminder.Items.Count.ToString()));
            foreach (int days in new int[] { 2, 3, 4 })
                ddReminder.Items.Add(new ListItem(string.Format(GlobalStrings.DaysFormatString, days), ddReminder.Items.Count.ToString()));
            foreach (int weeks in new int[] { 1, 2 })
                ddReminder.Items.Add(new ListItem(string.Format(GlobalStrings.WeeksFormatString, weeks), ddReminder.Items.Count.ToString()));
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            if (!ValidateSettings())
                return;

            DateTime start = EventTimePicker.StartDateTime ?? DateTime.Now;
            DateTime end = EventTimePicker.EndDateTime ?? start;
            string recurrence = ddRecurrence.SelectedValue;
            if (recurrence == "weekly")
                recurrence = "weekly,1,{\"" + start.DayOfWeek + "\"}";
            else if (recurrence == "daily")
                recurrence = "daily,true,1,false";
            int count;
            string endRecurrence = int.TryParse(txtOccurrences.Text, out count) && count > 0 ? "endAfter," + count : "forever";

            string owner = WebHelper.Current.ResourceOwnerUsername + "@" + Global.CurrentUser.Domain;
            string info = new JavaScriptSerializer().Serialize(new Mobile.HelperClasses.MobilePage.EventInfo { ResourceOwner = owner, CalID = Request.QueryString["cal"] ?? string.Empty });
            Mobile.HelperClasses.MobilePage.GenericResult result = Mobile.Appointment.SaveEvent(info, txtSubject.Text, string.Empty, txtLocation.Text, false, string.Empty, "Opaque",
                int.Parse(ddReminder.SelectedValue), string.Empty, chkAllDay.Checked, start.ToString("s"), end.ToString("s"), txtDescription.Text,
                recurrence, endRecurrence, Request.QueryString["cal"] ?? string.Empty, "false");
            if (!result.Result)
            {
                ResultFailure = result.Message;
                return;
            }

            ScriptManager.RegisterStartupScript(Page, GetType(), "CloseWindow", "if (window.opener && window.opener.UpdateGrid) window.opener.UpdateGrid(); ClosePopup();", true);
        }
    }
}
