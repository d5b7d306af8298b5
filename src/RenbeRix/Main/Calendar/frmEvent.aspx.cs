using System;
using System.Globalization;
using System.Web.Script.Serialization;
using System.Web.UI;
using System.Web.UI.WebControls;
using EvbeDex.HyperControls;
using EvbeDex.Standards.Calendaring;
using ZallaLio.Config.Calendaring;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Misc;
using EventStrings = RenbeRix.HelperClasses.Strings.Main.Calendar.frmEvent;

namespace RenbeRix.Main.Calendar
{
    /// <summary>
    /// The event page that the calendar pages, panels and "New" menus open (Main/Calendar/frmEvent.aspx,
    /// ?dt= a day, ?user= a shared owner, ?cal= a calendar, ?edit= the event's UID that the lists and views
    /// open): subject, location, time, all day, recurrence and reminder, saved through the calendar save that
    /// Mobile/Appointment holds.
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

            if (!string.IsNullOrEmpty(Request.QueryString["edit"]))
                LoadEvent(Request.QueryString["edit"]);
        }

        // The event to edit, as the save finds it: the owner's calendar, the event's UID.
        private void LoadEvent(string uid)
        {
            CalendarEventData data = RemoteWrapper.GetCalendarEvents(Global.CurrentUser, Global.CurrentUser.Domain, HelperClasses.Sharing.WebHelper.Current.ResourceOwnerUsername,
                Request.QueryString["cal"] ?? string.Empty).FindEvent(uid);
            if (data == null)
                return;
            Event ev = (Event)VCalendar.Parse(data.Data).EventList[0];
            txtSubject.Text = ev.Summary;
            txtLocation.Text = ev.Location;
            txtDescription.Text = ev.Description;
            chkAllDay.Checked = ev.IsAllDay();
            VCalendar cal = new VCalendar();
            EventTimePicker.StartDateTime = ev.IsAllDay() ? ev.DateStart.Date : cal.Adjust(ev.DateStart, UserInformation.GetUserTimeZoneBias(ev.DateStart.Date));
            EventTimePicker.EndDateTime = ev.IsAllDay() ? ev.DateEnd.Date.AddDays(-1) : cal.Adjust(ev.DateEnd, UserInformation.GetUserTimeZoneBias(ev.DateEnd.Date));
            switch (ev.RRule.Frequency)
            {
                case RecurringRule.FrequencyTypes.Daily: ddRecurrence.SelectedValue = "daily"; break;
                case RecurringRule.FrequencyTypes.Weekly: ddRecurrence.SelectedValue = "weekly"; break;
                case RecurringRule.FrequencyTypes.Monthly: ddRecurrence.SelectedValue = "monthly"; break;
                case RecurringRule.FrequencyTypes.Yearly: ddRecurrence.SelectedValue = "yearly"; break;
            }
            if (ev.RRule.Count > 0)
                txtOccurrences.Text = ev.RRule.Count.ToString();
            // The reminder item whose span covers the alarm's, as the mobile event page picks it.
            foreach (Alarm alarm in ev.AlarmList)
                for (int index = 0; index < ReminderSpans.Length; index++)
                    if (ReminderSpans[index] >= alarm.Trigger.Relative.Negate())
                    {
                        ddReminder.SelectedValue = index.ToString();
                        break;
                    }
        }

        // The save's reminder spans, by the reminder list's index.
        private static readonly TimeSpan[] ReminderSpans = { TimeSpan.Zero, TimeSpan.FromMinutes(5), TimeSpan.FromMinutes(10), TimeSpan.FromMinutes(15),
            TimeSpan.FromMinutes(30), TimeSpan.FromHours(1), TimeSpan.FromHours(2), TimeSpan.FromHours(3), TimeSpan.FromHours(4), TimeSpan.FromHours(5),
            TimeSpan.FromHours(6), TimeSpan.FromHours(7), TimeSpan.FromHours(8), TimeSpan.FromHours(9), TimeSpan.FromHours(10), TimeSpan.FromHours(11),
            TimeSpan.FromHours(12), TimeSpan.FromHours(24), TimeSpan.FromDays(2), TimeSpan.FromDays(3), TimeSpan.FromDays(4), TimeSpan.FromDays(7), TimeSpan.FromDays(14) };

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
            else if (recurrence == "monthly")
                recurrence = "monthly,1,true," + start.Day;
            else if (recurrence == "yearly")
                recurrence = "yearly,true," + (start.Month - 1) + "," + start.Day;
            int count;
            string endRecurrence = int.TryParse(txtOccurrences.Text, out count) && count > 0 ? "endAfter," + count : "forever";

            string owner = HelperClasses.Sharing.WebHelper.Current.ResourceOwnerUsername + "@" + Global.CurrentUser.Domain;
            string info = new JavaScriptSerializer().Serialize(new Mobile.HelperClasses.MobilePage.EventInfo { Guid = Request.QueryString["edit"], ResourceOwner = owner, CalID = Request.QueryString["cal"] ?? string.Empty });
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
