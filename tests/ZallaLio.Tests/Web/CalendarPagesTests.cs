using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using ZallaLio.RemoteInterface.DataClasses;
using ZallaLio.RemoteInterface.Sharing;
using ZallaLio.Tests.Servers;
using Xunit;
using StoredCalendar = EvbeDex.ZallaLio.MailStore.Calendaring.CalendarData;
using CalendarEventData = ZallaLio.Config.Calendaring.CalendarEventData;

namespace ZallaLio.Tests.Web
{
    /// <summary>
    /// The calendar's own pages as the web host runs them (the tabbed calendar's menus and its popups: calendar
    /// settings, a calendar's edit, the move, the ICS import, a reminder), a user's browser session posting them.
    /// </summary>
    [Collection("Servers")]
    public class CalendarPagesTests : IDisposable
    {
        // A new user each test: the site keeps a user's settings and calendars cached for minutes.
        private static string User;
        private const string Password = "Secret-88y";
        private static readonly int port = SiteBrowser.HostSite();
        private readonly ServerStore store;

        public CalendarPagesTests(ServerStore store)
        {
            this.store = store;
            User = "cal" + Guid.NewGuid().ToString("N").Substring(0, 6);
            Assert.True(store.Mailman.AddUser(ServerStore.Domain, User, Password, User, global::EvbeDex.ZallaLio.MailStore.SecurityFlags.BasicUser, false, 0, ""));
        }

        // The free edition counts the store's users: the user goes again after each test.
        public void Dispose()
        {
            store.Mailman.DeleteUser(ServerStore.Domain, User);
        }

        private StoredCalendar Calendar(string name)
        {
            global::EvbeDex.ZallaLio.MailStore.User user;
            Assert.True(store.Mailman.GetUser(ServerStore.Domain, User, out user));
            return user.GetCalendarEventList(name);
        }

        // The stored event of the user's calendar named, or null.
        private CalendarEventData Event(string calendar, string uid)
        {
            return Calendar(calendar).Events.Cast<CalendarEventData>().FirstOrDefault(e => e.UID == uid);
        }

        private class Browser : SiteBrowser
        {
            public Browser() : base(port, User, Password)
            {
            }

            // The rows of the calendar's list tab: event uid|owner|calendar.
            public string[] ListRows()
            {
                Get("Main/frmCalendar.aspx");
                Post("Main/frmCalendar.aspx", "ctl00$MPH$lnkTabSelector", "__EVENTARGUMENT=all");
                return Regex.Matches(Html, "data-id=\"([^\"]*\\|" + User + "\\|[^\"]*)\"").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
            }
        }

        private const string Calendar1 = "BEGIN:VCALENDAR\r\nVERSION:2.0\r\nBEGIN:VEVENT\r\nUID:{0}\r\nDTSTART:20261215T140000Z\r\nDTEND:20261215T150000Z\r\nSUMMARY:{1}\r\nEND:VEVENT\r\nEND:VCALENDAR\r\n";

        // A calendar added on the settings' Add popup is listed; an event imported from an .ics file on the Import ICS
        // popup is in the default calendar; checked on the list tab, it is moved by Move to the calendar that
        // frmMoveEvent hands back; the calendar is deleted from the settings' grid, the default calendar refused.
        // No item of the calendar page's menu bar posts back without a value (its click handler reads the value).
        [Fact]
        public void IcsImportedEventIsMovedToACalendarAddedOnTheSettings()
        {
            Browser user = new Browser();
            user.Get("Main/frmCalendar.aspx");
            string menu = user.Html.Substring(user.Html.IndexOf("id=\"ctl00_BPH_menuCalendar\""));
            menu = menu.Substring(0, menu.IndexOf("id=\"ctl00_BPH_menuContextAddHolder\""));
            Assert.DoesNotMatch("class=\"menuitem[^\"]*\"><a href=\"#\" onclick=\"__doPostBack", menu);

            user.Get("Main/frmCalendarEdit.aspx");
            user.Post("Main/frmCalendarEdit.aspx", "ctl00$BPH$btnSave", "ctl00$MPH$txtName_SettingText=Projects");
            user.Get("Main/frmCalendarSettings.aspx");
            string projects = Regex.Match(user.Html, "data-id=\"Calendar\\|" + User + "\\|(\\w+)\"").Groups[1].Value;
            Assert.NotEmpty(projects);

            string uid = Guid.NewGuid().ToString("N");
            user.Get("UserControls/Popups/frmImportICS.aspx");
            user.Upload("UserControls/Popups/frmImportICS.aspx", "ctl00$BPH$btnOK", "ctl00$MPH$Uploader$fileInput", "review.ics", "text/calendar",
                string.Format(Calendar1, uid, "Imported review"), "ctl00$MPH$CalendarListDropDown_SettingDropDown=" + User + "|");
            Assert.Contains("[@Uploaded]", user.Html);
            Assert.Contains("SUMMARY:Imported review", Event("", uid).Data);
            Assert.Contains(uid + "|" + User + "|", user.ListRows());

            user.Get("Main/frmMoveEvent.aspx?popup=true");
            user.Post("Main/frmMoveEvent.aspx?popup=true", "ctl00$BPH$btnOK", "ctl00$MPH$selectedCalendar=" + User + "|" + projects);
            string picked = Regex.Match(user.Html, "ReturnData\\('([^']*)'\\)").Groups[1].Value;
            Assert.Equal(User + "|" + projects, picked);
            user.ListRows();
            user.Post("Main/frmCalendar.aspx", "ctl00$BPH$btnMove", "ctl00$MPH$calAll$grdAllAppts$cb=" + uid + "|" + User + "|", "ctl00$BPH$hfSelectedCalendar=" + picked);
            Assert.Null(Event("", uid));
            Assert.NotNull(Event(projects, uid));
            Assert.Equal(new[] { uid + "|" + User + "|" + projects }, user.ListRows());

            user.Get("Main/frmCalendarSettings.aspx");
            user.Post("Main/frmCalendarSettings.aspx", "ctl00$BPH$btnDelete", "ctl00$MPH$HyperGrid1$cb=Calendar|" + User + "|" + projects);
            Assert.DoesNotContain(projects, user.Html);
            user.Post("Main/frmCalendarSettings.aspx", "ctl00$BPH$btnDelete", "ctl00$MPH$HyperGrid1$cb=Calendar|" + User + "|");
            Assert.Contains("[Main.frmCalendarSettings_DeleteErrorMessage]", user.Html);
        }

        // A reminder of an event of a calendar added on the settings, opened with that calendar as "cal", shows the event.
        [Fact]
        public void ReminderOfAnAddedCalendarShowsItsEvent()
        {
            Browser user = new Browser();
            user.Get("Main/frmCalendarEdit.aspx");
            user.Post("Main/frmCalendarEdit.aspx", "ctl00$BPH$btnSave", "ctl00$MPH$txtName_SettingText=Projects");
            user.Get("Main/frmCalendarSettings.aspx");
            string projects = Regex.Match(user.Html, "data-id=\"Calendar\\|" + User + "\\|(\\w+)\"").Groups[1].Value;
            Assert.NotEmpty(projects);

            string uid = Guid.NewGuid().ToString("N");
            StoredCalendar calendar = Calendar(projects);
            calendar.Events.Add(new CalendarEventData { UID = uid, Data = string.Format(Calendar1, uid, "Sprint review"), NextEvent = DateTime.UtcNow });
            calendar.Save();
            user.Get("Main/Calendar/frmReminder.aspx?view=E" + uid + "&cal=" + projects);
            Assert.Contains("Sprint review", user.Html);
        }

        // The month view's event menu (as its right click posts the items): Delete instance leaves out the
        // occurrence clicked, Delete takes the whole weekly event.
        [Fact]
        public void WeeklyEventLosesAnOccurrenceAndIsDeletedFromTheEventMenu()
        {
            Browser user = new Browser();
            string subject = "Standup " + Guid.NewGuid().ToString("N").Substring(0, 8), today = DateTime.Now.ToString("yyyy-MM-dd");
            user.Get("Main/Calendar/frmEvent.aspx?popup=true");
            user.Post("Main/Calendar/frmEvent.aspx?popup=true", "ctl00$BPH$btnSave", "ctl00$MPH$txtSubject_SettingText=" + subject,
                "ctl00$MPH$EventTimePicker_SettingStart=" + today + "T10:00", "ctl00$MPH$EventTimePicker_SettingEnd=" + today + "T11:00",
                "ctl00$MPH$ddRecurrence_SettingDropDown=weekly");
            string uid = Calendar("").Events.Cast<CalendarEventData>().Single().UID;

            user.Get("Main/frmCalendar.aspx");
            user.Post("Main/frmCalendar.aspx", "ctl00$MPH$lnkTabSelector", "__EVENTARGUMENT=monthly");
            string url = HttpUtility.HtmlDecode(Regex.Match(user.Html, "calurl='([^']*occurStart=[^']*)'").Groups[1].Value);
            Assert.Contains("edit=" + uid, url);
            user.Post("Main/frmCalendar.aspx", "ctl00$BPH$menuDeleteInstance", "__EVENTARGUMENT=" + url);
            Assert.Contains("EXDATE", Event("", uid).Data);

            user.Post("Main/frmCalendar.aspx", "ctl00$BPH$menuDelete", "ctl00$MPH$MenuID=" + uid + "|" + User + "|");
            Assert.Null(Event("", uid));
        }

        // Another user's calendars: the event menu's Delete instance changes the one shared with full access, not the
        // default one shared to read.
        [Fact]
        public void SharedCalendarIsChangedOnlyWithFullAccessToIt()
        {
            string owner = "own" + Guid.NewGuid().ToString("N").Substring(0, 6), uid = Guid.NewGuid().ToString("N");
            Assert.True(store.Mailman.AddUser(ServerStore.Domain, owner, Password, owner, global::EvbeDex.ZallaLio.MailStore.SecurityFlags.BasicUser, false, 0, ""));
            try
            {
                string session = global::EvbeDex.ZallaLio.Remoting.EmailReports.RemoteWrapper.passStr;
                global::EvbeDex.ZallaLio.Remoting.Mail mail = new global::EvbeDex.ZallaLio.Remoting.Mail();
                UserData ownerData = new UserData { userName = owner, domain = ServerStore.Domain, sessionStr = session }, userData = new UserData { userName = User, domain = ServerStore.Domain, sessionStr = session };
                global::EvbeDex.ZallaLio.MailStore.User stored;
                Assert.True(store.Mailman.GetUser(ServerStore.Domain, owner, out stored));
                foreach (string cal in new[] { "", "projects" })
                {
                    StoredCalendar calendar = stored.GetCalendarEventList(cal);
                    calendar.Events.Add(new CalendarEventData { UID = uid, Data = string.Format(Calendar1.Replace("END:VEVENT", "RRULE:FREQ=WEEKLY\r\nEND:VEVENT"), uid, "Standup"), NextEvent = DateTime.UtcNow });
                    calendar.Save();
                    mail.ShareItem(ownerData, SharingItem.Calendar, cal, new[] { new ShareUser { User = User, Access = cal == "" ? ShareAccess.Read : ShareAccess.Full } });
                    Assert.True(mail.ConnectToShare(userData, mail.GetAvailableShare(userData, owner, SharingItem.Calendar, cal)));
                }

                Browser user = new Browser();
                user.Get("Main/frmCalendar.aspx");
                foreach (string cal in new[] { "projects", "" })
                    user.Post("Main/frmCalendar.aspx", "ctl00$BPH$menuDeleteInstance", "__EVENTARGUMENT=edit=" + uid + "&user=" + owner + "&cal=" + cal + "&occurStart=" + new DateTime(2026, 12, 22, 14, 0, 0, DateTimeKind.Utc).ToBinary());
                Func<string, string> data = cal => stored.GetCalendarEventList(cal).Events.Cast<CalendarEventData>().Single(e => e.UID == uid).Data;
                Assert.Contains("EXDATE", data("projects"));
                Assert.DoesNotContain("EXDATE", data(""));
            }
            finally
            {
                store.Mailman.DeleteUser(ServerStore.Domain, owner);
            }
        }

        // The settings' options and business hours are saved, and the calendar page opens on the chosen view.
        [Fact]
        public void CalendarSettingsChooseTheViewTheCalendarOpensOn()
        {
            Browser user = new Browser();
            user.Get("Main/frmCalendarSettings.aspx");
            user.Post("Main/frmCalendarSettings.aspx", "ctl00$BPH$btnSave", "ctl00$MPH$ddDefaultView_SettingDropDown=monthly",
                "ctl00$MPH$timeMonday_SettingStart=07:30", "ctl00$MPH$timeMonday_SettingEnd=16:00");
            Assert.Contains("[@SettingsSaved]", user.Html);

            user.Get("Main/frmCalendarSettings.aspx");
            Assert.Contains("value=\"07:30\"", user.Html);
            user.Get("Main/frmCalendar.aspx");
            Assert.Contains("id=\"ctl00_MPH_tabMonthly\" class=\"tab selected\"", user.Html);
        }

        // A reminder of the default calendar shows on frmReminder; Snooze puts it off by the first span (15 minutes),
        // Dismiss takes it from the calendar's active reminders.
        [Fact]
        public void ReminderIsSnoozedAndDismissed()
        {
            string uid = Guid.NewGuid().ToString("N");
            DateTime due = new DateTime(2026, 12, 15, 13, 45, 0);
            StoredCalendar calendar = Calendar("");
            calendar.Events.Add(new CalendarEventData { UID = uid, Data = string.Format(Calendar1, uid, "Budget call"), NextEvent = DateTime.UtcNow });
            calendar.ActiveReminders[uid] = due;
            calendar.Save();

            Browser user = new Browser();
            string page = "Main/Calendar/frmReminder.aspx?view=E" + uid;
            user.Get(page);
            Assert.Contains("Budget call", user.Html);
            user.Post(page, "ctl00$BPH$SnoozeButton");
            Assert.Equal(due.AddMinutes(15), (DateTime)Calendar("").ActiveReminders[uid]);

            user.Get(page);
            user.Post(page, "ctl00$BPH$DismissImageButton");
            Assert.False(Calendar("").ActiveReminders.ContainsKey(uid));
        }
    }
}
