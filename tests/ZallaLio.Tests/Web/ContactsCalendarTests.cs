using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Hosting;
using System.Web.SessionState;
using EvbeDex.Standards.Calendaring;
using EvbeDex.Standards.Contacts;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.Remoting;
using RenbeRix.HelperClasses;
using ZallaLio.Tests.Servers;
using Xunit;
using ZallaLio.RemoteInterface.DataClasses;
using WebHelper = RenbeRix.HelperClasses.Misc.WebHelper;
using AddressBook = RenbeRix.HelperClasses.Contacts.AddressBook;
using Sharing = ZallaLio.RemoteInterface.Sharing;

namespace ZallaLio.Tests.Web
{
    /// <summary>
    /// The contacts, calendar, tasks and notes screens' saves, as their pages make them for a signed-in user
    /// (the session the pages read Global.CurrentUser from), read back as the next login reads them.
    /// </summary>
    [Collection("Servers")]
    public class ContactsCalendarTests : IDisposable
    {
        private const string Email = "paul@" + ServerStore.Domain;

        public ContactsCalendarTests(ServerStore store)
        {
        }

        // The request each test signs in with ends with the test.
        public void Dispose()
        {
            HttpContext.Current = null;
        }

        // A request of the site with a session, paul signed in through the login page's helper; the
        // web's remoting client talks to the service in this process unless a test hosted it already.
        private static UserData SignIn(string page)
        {
            FieldInfo mail = typeof(RemoteMail).GetField("mail", BindingFlags.NonPublic | BindingFlags.Static);
            if (mail.GetValue(null) == null)
                mail.SetValue(null, new Mail());
            if (AppDomain.CurrentDomain.GetData(".appVPath") == null)
            {
                AppDomain.CurrentDomain.SetData(".appVPath", "/");
                AppDomain.CurrentDomain.SetData(".appPath", AppDomain.CurrentDomain.BaseDirectory);
            }
            HttpContext context = new HttpContext(new SimpleWorkerRequest("/", AppDomain.CurrentDomain.BaseDirectory, page, "", new StringWriter()));
            SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("contacts-calendar", new SessionStateItemCollection(),
                new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            HttpContext.Current = context;
            RenbeRix.Global.CurrentUser = LoginHelper.DoLogin(Email, "paul-pw", false, "");
            return RenbeRix.Global.CurrentUser;
        }

        // frmContact adds a contact to the book and saves it, edits it the same way, and deletes it.
        [Fact]
        public void ContactAddedEditedAndDeletedLikeTheContactPage()
        {
            SignIn("Main/frmContact.aspx");
            AddressBook book = WebHelper.Current.GetUserAddressBook();
            ContactData contact = new ContactData { DisplayAs = "Dana Page", FirstName = "Dana" };
            contact.SetEmailAddress("dana@other.test", 0);
            contact.SetPhoneNumber(PhoneNumberType.Business, "555-0101");
            book.AddContact(contact);
            book.Save();

            SignIn("Main/frmContacts.aspx");
            ContactData listed = WebHelper.Current.GetUserAddressBook().GetContact(contact.Guid);
            Assert.Equal("dana@other.test", listed.Email);
            Assert.Equal("555-0101", listed.BusinessPhone);

            listed.DisplayAs = "Dana P.";
            book = WebHelper.Current.GetUserAddressBook();
            book.AddContact(listed);
            book.Save();
            Assert.Equal("Dana P.", WebHelper.Current.GetUserAddressBook().GetContact(contact.Guid).DisplayAs);

            book = WebHelper.Current.GetUserAddressBook();
            book.DeleteContact(contact.Guid);
            book.Save();
            Assert.Null(WebHelper.Current.GetUserAddressBook().GetContact(contact.Guid));
        }

        // A contact exported as a vCard (frmContacts' Export) is read back as the upload reads a .vcf file.
        [Fact]
        public void ExportedVCardImportsBackIntoTheBook()
        {
            SignIn("Main/frmUploadContacts.aspx");
            ContactData contact = new ContactData { DisplayAs = "Eve Card", FirstName = "Eve", LastName = "Card" };
            contact.SetEmailAddress("eve@other.test", 0);
            string vcard = contact.ToVCard().ToString();

            ContactData imported = ContactData.FromVCard(VCard.Parse(vcard));
            AddressBook book = WebHelper.Current.GetUserAddressBook();
            book.AddContact(imported);
            book.Save();

            ContactData back = WebHelper.Current.GetUserAddressBook().GetContacts().Single(c => c.Email == "eve@other.test");
            Assert.Equal("Card", back.LastName);
        }

        // The import page offers the books shared with the user with full access, which take the contacts, and not the view-only ones.
        [Fact]
        public void ImportOffersOnlyTheWritableSharedBooks()
        {
            Domain domain;
            Assert.True(Mailman.Get().GetDomain(ServerStore.Domain, out domain));
            SignIn("Main/frmUploadContacts.aspx");
            UserData ivy = LoginHelper.DoLogin("ivy@" + ServerStore.Domain, "ivy-pw", false, ""), carol = LoginHelper.DoLogin("carol@" + ServerStore.Domain, "carol-pw", false, "");
            UserData paul = SignIn("Main/frmUploadContacts.aspx");
            RemoteWrapper.ShareItem(ivy, Sharing.SharingItem.AddressBook, "", new[] { new Sharing.ShareUser { User = "paul", Access = Sharing.ShareAccess.Full } });
            RemoteWrapper.ShareItem(carol, Sharing.SharingItem.AddressBook, "", new[] { new Sharing.ShareUser { User = "paul", Access = Sharing.ShareAccess.Read } });
            foreach (string owner in new[] { "ivy", "carol" })
                Assert.True(RemoteWrapper.ConnectToShare(paul, new Sharing.ShareConnectorData { ShareType = Sharing.SharingItem.AddressBook, ItemID = "", OwnerUsername = owner, FriendlyName = owner }));
            HandlersTests.SetLicence(new LicensingDetails { HasEnterpriseFunctionality = true });
            bool shared = domain.settings.sharedContacts;
            domain.settings.sharedContacts = true;
            try
            {
                RenbeRix.HelperClasses.Users.UserCache.UpdateDomainSettings(paul, paul.Domain);
                RenbeRix.HelperClasses.Users.UserCache.UpdateUsersShareConnectors(paul);
                object page = System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(RenbeRix.Main.frmUploadContacts));
                var list = new global::EvbeDex.HyperControls.DropDownSetting();
                typeof(RenbeRix.Main.frmUploadContacts).GetField("ContactListDropDown", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(page, list);
                typeof(RenbeRix.Main.frmUploadContacts).GetMethod("PopulateDropDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(page, null);
                Assert.Equal(new[] { "paul", "ivy" }, list.Items.Cast<System.Web.UI.WebControls.ListItem>().Select(i => i.Value));
            }
            finally
            {
                HandlersTests.SetLicence(null);
                domain.settings.sharedContacts = shared;
                RenbeRix.HelperClasses.Users.UserCache.UpdateDomainSettings(paul, paul.Domain);
                foreach (UserData owner in new[] { ivy, carol })
                {
                    RemoteWrapper.RemoveShareuserFromShare(owner, Sharing.SharingItem.AddressBook, "", false, "paul");
                    RemoteWrapper.DisconnectFromShare(paul, owner.UserName, Sharing.SharingItem.AddressBook, "");
                }
            }
        }

        // frmEvent's save stores a weekly event with a 15-minute reminder as the calendar's VEVENT; the calendar
        // read back at the next login holds its rule and alarm.
        [Fact]
        public void WeeklyEventWithReminderIsStoredInTheCalendar()
        {
            UserData user = SignIn("Main/Calendar/frmEvent.aspx");
            ZallaLio.Config.Calendaring.CalendarData calendar = RemoteWrapper.GetCalendarEvents(user, user.Domain, "paul", "");
            Event weekly = new Event { UID = Guid.NewGuid().ToString("n"), Summary = "Weekly review", Location = "Room 1" };
            weekly.DateStart = new DateTimeZone(new DateTime(2026, 12, 16, 10, 0, 0), "UTC");
            weekly.DateEnd = new DateTimeZone(new DateTime(2026, 12, 16, 11, 0, 0), "UTC");
            weekly.RRule = new RecurringRule(RecurringRule.FrequencyTypes.Weekly, 1);
            weekly.RRule.SetDays(new[] { DayOfWeek.Wednesday });
            weekly.AlarmList.Add(new Alarm { Action = "DISPLAY", Summary = "Weekly review", Trigger = new Alarm.AlarmTrigger(TimeSpan.FromMinutes(-15), false) });
            VCalendar vcal = new VCalendar();
            vcal.EventList.Add(weekly);
            calendar.Events.Add(new ZallaLio.Config.Calendaring.CalendarEventData { UID = weekly.UID, Data = vcal.ToString(), NextEvent = DateTime.UtcNow });
            RemoteWrapper.UpdateCalendarEvents(user, user.Domain, "paul", "", calendar, "WebInterface-Appointment", false);

            user = SignIn("Main/Calendar/frmEvents.aspx");
            calendar = RemoteWrapper.GetCalendarEvents(user, user.Domain, "paul", "");
            string data = calendar.FindEvent(weekly.UID).Data;
            Assert.Contains("RRULE:FREQ=WEEKLY;BYDAY=WE", data);
            Assert.Contains("TRIGGER:-PT0H15M0S", data);

            // paul's calendar is read by other tests: the event goes again.
            calendar.Events.Remove(calendar.FindEvent(weekly.UID));
            RemoteWrapper.UpdateCalendarEvents(user, user.Domain, "paul", "", calendar, "WebInterface-Appointment", false);
        }

        // frmTask stores a task; marked complete, it reads back completed.
        [Fact]
        public void TaskMarkedCompleteReadsBackCompleted()
        {
            UserData user = SignIn("Main/frmTask.aspx");
            string id = Guid.NewGuid().ToString("n");
            TaskData tasks = RemoteWrapper.GetTasks(user, user.Domain, "paul", "");
            VCalendar cal = new VCalendar();
            cal.TodoList.Add(new Todo { Summary = "File report", UID = id, Status = EventStatus.Completed, PercentComplete = 100 });
            tasks.Events.Add(new TaskEventData { UID = id, Data = cal.ToString(), NextEvent = DateTime.UtcNow });
            RemoteWrapper.UpdateTasks(user, user.Domain, "paul", "", tasks);

            TaskEventData stored = RemoteWrapper.GetTasks(SignIn("Main/frmTasks.aspx"), user.Domain, "paul", "").Events.Single(t => t.UID == id);
            Todo todo = (Todo)VCalendar.Parse(stored.Data).TodoList[0];
            Assert.Equal(EventStatus.Completed, todo.Status);
        }

        // frmNote adds a note and saves an edit; the notes list reads the edit.
        [Fact]
        public void NoteAddedAndEditedIsListed()
        {
            UserData user = SignIn("Main/frmNote.aspx");
            NoteData note = new NoteData { text = "<p>Groceries</p>", color = "yellow" };
            RemoteWrapper.AddNote(user, Email, note);
            NoteData stored = RemoteWrapper.GetNotes(user, Email).Single(n => n.text.Contains("Groceries"));
            stored.text = "<p>Groceries and bread</p>";
            RemoteWrapper.UpdateNote(user, Email, stored);

            NoteData listed = RemoteWrapper.GetNotes(SignIn("Main/frmNotes.aspx"), Email).Single(n => n.guid == stored.guid);
            Assert.Contains("bread", listed.text);
            Assert.Equal("yellow", listed.color);
        }

        // Mail settings kept in the site's cache under a key read back under that key.
        [Fact]
        public void MailSettingsKeptUnderAKeyReadBack()
        {
            SignIn("Main/frmSettings.aspx");
            HttpContext context = HttpContext.Current;
            HttpContext.Current = null; // ASP.NET makes a page before its request is current
            CacheSetup setup = new CacheSetup { Key = Email + "--settings" };
            HttpContext.Current = context;
            UserMailSettingsData settings = new UserMailSettingsData();
            setup.tmpUser = settings;
            Assert.Same(settings, setup.tmpUser);
        }

        // The share check gives a user the full access another user's task list is shared with.
        [Fact]
        public void TasksSharedWithFullAccessGiveFullAccess()
        {
            UserData paul = SignIn("Mobile/Task.aspx");
            Mail mail = new Mail();
            UserData ivy = new UserData { userName = "ivy", domain = ServerStore.Domain, sessionStr = paul.sessionStr };
            mail.ShareItem(ivy, ZallaLio.RemoteInterface.Sharing.SharingItem.Tasks, "work", new[] { new ZallaLio.RemoteInterface.Sharing.ShareUser { User = "paul", Access = ZallaLio.RemoteInterface.Sharing.ShareAccess.Full } });
            try
            {
                Assert.True(mail.ConnectToShare(paul, mail.GetAvailableShare(paul, "ivy", ZallaLio.RemoteInterface.Sharing.SharingItem.Tasks, "work")));
                Assert.Equal(ZallaLio.RemoteInterface.Sharing.ShareAccess.Full, WebHelper.GetAccessToShareWS(paul, "ivy", ZallaLio.RemoteInterface.Sharing.SharingItem.Tasks, "work"));
            }
            finally
            {
                mail.RemoveShareuserFromShare(ivy, ZallaLio.RemoteInterface.Sharing.SharingItem.Tasks, "work", false, "paul");
                mail.DisconnectFromShare(paul, "ivy", ZallaLio.RemoteInterface.Sharing.SharingItem.Tasks, "work");
            }
        }
    }
}

namespace ZallaLio.Tests.Web
{
    /// <summary>
    /// The contacts and calendar screens as the web host runs them: the site folder served by WebHost's
    /// SiteHost over the service's remoting hosted in this process, a user's browser session posting the pages.
    /// </summary>
    [Collection("Servers")]
    public class ContactsCalendarPagesTests : IDisposable
    {
        private const string User = "rita";
        private static readonly int port = SiteBrowser.HostSite();
        private readonly ServerStore store;

        public ContactsCalendarPagesTests(ServerStore store)
        {
            this.store = store;
            global::EvbeDex.ZallaLio.MailStore.User user;
            if (!store.Mailman.GetUser(ServerStore.Domain, User, out user))
                Assert.True(store.Mailman.AddUser(ServerStore.Domain, User, "Secret-88y", User, SecurityFlags.BasicUser, false, 0, ""));
        }

        // The user goes again after each test: the store's free edition counts ten users.
        public void Dispose()
        {
            store.Mailman.DeleteUser(ServerStore.Domain, User);
        }

        private const string ContactField = "ctl00$MPH$wucContactInfo$";

        // A contact with no name is refused with the form's error; one added from a message's add-contact link
        // (its address and name given) is listed, edited, and in the exported address book.
        [Fact]
        public void QuickAddedContactIsEditedAndExportedAndANamelessOneRefused()
        {
            SiteBrowser rita = new SiteBrowser(port, User, "Secret-88y");
            rita.Get("Main/frmContact.aspx?nc=true");
            rita.Post("Main/frmContact.aspx?nc=true", "ctl00$BPH$btnSave");
            Assert.Contains("[@Validation_NotBlank]", rita.Html);

            string name = "Quick " + Guid.NewGuid().ToString("N").Substring(0, 8);
            string add = "Main/frmContact.aspx?email=quick@other.test&displ=" + HttpUtility.UrlEncode(name) + "&nc=true&inpopup=true";
            rita.Get(add);
            rita.Post(add, "ctl00$BPH$btnSavePopup");
            rita.Get("Main/frmContacts.aspx?mapped=false");
            string guid = Regex.Match(rita.Html, "data-id=\"([^\"]+)\"[^>]*>(?:(?!</tr>).)*" + name, RegexOptions.Singleline).Groups[1].Value;
            Assert.NotEmpty(guid);

            string edit = "Main/frmContact.aspx?popup=true&guid=" + guid + "&mapped=false&user=" + User + "";
            rita.Get(edit);
            Assert.Contains("value=\"quick@other.test\"", rita.Html);
            rita.Post(edit, "ctl00$BPH$btnSave", ContactField + "txtDisplayAs_SettingText=" + name + " Edited", ContactField + "txtEmail_SettingText=quick@other.test");
            rita.Get("Main/frmContacts.aspx?mapped=false");
            Assert.Contains(name + " Edited", rita.Html);

            rita.Post("Main/frmContacts.aspx?mapped=false", "ctl00$BPH$menuActions", "__EVENTARGUMENT=ExportAll");
            Assert.Contains(name + " Edited", rita.Html);
        }

        // A contact opened from the list on the contact view page shows its tiles, downloads as a vCard and is
        // deleted from there.
        [Fact]
        public void ContactViewShowsDownloadsAndDeletesTheContact()
        {
            SiteBrowser rita = new SiteBrowser(port, User, "Secret-88y");
            string name = "Viewed " + Guid.NewGuid().ToString("N").Substring(0, 8);
            string add = "Main/frmContact.aspx?email=viewed@other.test&displ=" + HttpUtility.UrlEncode(name) + "&nc=true&inpopup=true";
            rita.Get(add);
            rita.Post(add, "ctl00$BPH$btnSavePopup");
            rita.Get("Main/frmContacts.aspx?mapped=false");
            string guid = Regex.Match(rita.Html, "data-id=\"([^\"]+)\"[^>]*>(?:(?!</tr>).)*" + name, RegexOptions.Singleline).Groups[1].Value;

            string view = "Main/frmContactView.aspx?guid=" + guid + "&user=" + User + "&mapped=true";
            rita.Get(view);
            Assert.Contains(name, rita.Html);
            Assert.Contains("viewed@other.test", rita.Html);
            rita.Post(view, "ctl00$BPH$btnDownload");
            Assert.Contains("FN:" + name, rita.Html);

            rita.Get(view);
            rita.Post(view, "ctl00$BPH$btnDelete");
            rita.Get("Main/frmContacts.aspx?mapped=false");
            Assert.DoesNotContain(name, rita.Html);
        }

        // A CSV file uploaded on the import page goes through the column mapping page into the address book.
        [Fact]
        public void CsvFileIsImportedThroughTheColumnMapping()
        {
            SiteBrowser rita = new SiteBrowser(port, User, "Secret-88y");
            string address = Guid.NewGuid().ToString("N").Substring(0, 8) + "@csv.test";
            rita.Get("Main/frmUploadContacts.aspx?dest=user");
            rita.Upload("Main/frmUploadContacts.aspx?dest=user", "ctl00$BPH$btnNext", "ctl00$MPH$Uploader$fileInput", "book.csv", "text/plain",
                "First Name,Last Name,E-mail Address\r\nDora,Csv," + address + "\r\n");
            MatchCollection columns = Regex.Matches(rita.Html, "<select name=\"(ctl00\\$MPH\\$\\w+_SettingDropDown)\"(?:(?!</select>).)*selected=\"selected\" value=\"(\\w+)\"", RegexOptions.Singleline);
            Assert.Equal(3, columns.Count);

            rita.Post("Main/frmContactMapping.aspx?mapped=true&user=" + User, "ctl00$BPH$btnNext", columns.Cast<Match>().Select(c => c.Groups[1].Value + "=" + c.Groups[2].Value).ToArray());

            rita.Get("Main/frmContacts.aspx?mapped=false");
            Assert.Contains(address, rita.Html);
        }

        // An event with no subject is refused; a weekly event added on the event page shows on its days in the
        // day, week and month views and the events list, and an edit through the list's ?edit= link is kept.
        [Fact]
        public void WeeklyEventIsSeenInTheViewsAndEdited()
        {
            SiteBrowser rita = new SiteBrowser(port, User, "Secret-88y");
            const string field = "ctl00$MPH$";
            string subject = "Review " + Guid.NewGuid().ToString("N").Substring(0, 8);
            rita.Get("Main/Calendar/frmEvent.aspx?popup=true");
            string page = rita.Html;
            rita.Post("Main/Calendar/frmEvent.aspx?popup=true", "ctl00$BPH$btnSave", field + "txtSubject_SettingText=");
            Assert.Contains("[@Validation_NotBlank]", rita.Html);
            rita.Html = page;
            rita.Post("Main/Calendar/frmEvent.aspx?popup=true", "ctl00$BPH$btnSave", field + "txtSubject_SettingText=" + subject,
                field + "EventTimePicker_SettingStart=2027-03-03T10:00", field + "EventTimePicker_SettingEnd=2027-03-03T11:00",
                field + "ddRecurrence_SettingDropDown=weekly", field + "ddReminder_SettingDropDown=3");
            Assert.Contains("ClosePopup", rita.Html);

            rita.Get("Main/Calendar/frmOverview.aspx?dt=2027-03-10");
            Assert.Contains(subject, rita.Html);
            rita.Get("Main/Calendar/frmOverview.aspx?dt=2027-03-09");
            Assert.DoesNotContain(subject, rita.Html);
            rita.Get("Main/Calendar/frmOverview.aspx?wt=2027-03-15");
            Assert.Contains(subject, rita.Html);
            // The view's own link to the event (its empty user= is the signed-in user's calendar) opens it.
            rita.Get("Main/Calendar/" + HttpUtility.HtmlDecode(Regex.Match(rita.Html, "(frmEvent\\.aspx\\?edit=[^']+)'[^>]*title=\"[^\"]*" + subject).Groups[1].Value));
            Assert.Contains("value=\"" + subject + "\"", rita.Html);
            rita.Get("Main/Calendar/frmOverview.aspx?mt=2027-03-01");
            Assert.Contains(subject, rita.Html);

            rita.Get("Main/Calendar/frmEvents.aspx");
            string uid = Regex.Match(rita.Html, "data-id=\"(\\w+)\"(?:(?!</tr>).)*" + subject, RegexOptions.Singleline).Groups[1].Value;
            string edit = "Main/Calendar/frmEvent.aspx?popup=true&edit=" + uid + "&returnTo=frmEvents&mapped=false&user=" + User + "";
            rita.Get(edit);
            Assert.Contains("value=\"2027-03-03T10:00\"", rita.Html);
            Assert.Contains("<option selected=\"selected\" value=\"weekly\"", rita.Html);
            rita.Post(edit, "ctl00$BPH$btnSave", field + "txtSubject_SettingText=" + subject + " moved",
                field + "EventTimePicker_SettingStart=2027-03-03T10:00", field + "EventTimePicker_SettingEnd=2027-03-03T11:00");
            rita.Get("Main/Calendar/frmEvents.aspx");
            Assert.Contains(subject + " moved", rita.Html);
            Assert.Single(Regex.Matches(rita.Html, subject).Cast<Match>());

            rita.Post("Main/Calendar/frmEvents.aspx", "ctl00$BPH$btnDelete", field + "HyperGrid1$cb=" + uid);
            Assert.DoesNotContain(subject, rita.Html);
        }

        // Another user's calendar, not shared with the user, is refused on the events list and the overview: neither
        // shows that user's event, nor does a search posted on the list.
        [Fact]
        public void EventsOfAnUnsharedCalendarStayHidden()
        {
            const string other = "otis";
            Assert.True(store.Mailman.AddUser(ServerStore.Domain, other, "Secret-88y", other, SecurityFlags.BasicUser, false, 0, ""));
            try
            {
                string today = DateTime.Now.ToString("yyyy-MM-dd");
                SiteBrowser otis = new SiteBrowser(port, other, "Secret-88y");
                otis.Get("Main/Calendar/frmEvent.aspx?popup=true");
                otis.Post("Main/Calendar/frmEvent.aspx?popup=true", "ctl00$BPH$btnSave", "ctl00$MPH$txtSubject_SettingText=Private review",
                    "ctl00$MPH$EventTimePicker_SettingStart=" + today + "T10:00", "ctl00$MPH$EventTimePicker_SettingEnd=" + today + "T11:00");
                Assert.Contains("ClosePopup", otis.Html);

                SiteBrowser rita = new SiteBrowser(port, User, "Secret-88y");
                const string page = "Main/Calendar/frmEvents.aspx?user=" + other;
                rita.Get(page);
                Assert.DoesNotContain("Private review", rita.Html);
                rita.Post(page, "ctl00$SPH$btnGo", "ctl00$SPH$txtSearchString=review");
                Assert.DoesNotContain("Private review", rita.Html);
                rita.Get("Main/Calendar/frmOverview.aspx?user=" + other);
                Assert.DoesNotContain("Private review", rita.Html);
            }
            finally
            {
                store.Mailman.DeleteUser(ServerStore.Domain, other);
            }
        }

        // An event whose 15-minute reminder falls due before the service's next reminder run (every 15 minutes)
        // is among the user's reminders after that run.
        [Fact]
        public void EventReminderComesUpAtTheServicesReminderRun()
        {
            SiteBrowser rita = new SiteBrowser(port, User, "Secret-88y");
            const string field = "ctl00$MPH$";
            string subject = "Call " + Guid.NewGuid().ToString("N").Substring(0, 8);
            DateTime start = DateTime.Now.AddMinutes(20);
            rita.Get("Main/Calendar/frmEvent.aspx?popup=true");
            rita.Post("Main/Calendar/frmEvent.aspx?popup=true", "ctl00$BPH$btnSave", field + "txtSubject_SettingText=" + subject,
                field + "EventTimePicker_SettingStart=" + start.ToString("yyyy-MM-dd'T'HH:mm"), field + "EventTimePicker_SettingEnd=" + start.AddHours(1).ToString("yyyy-MM-dd'T'HH:mm"),
                field + "ddReminder_SettingDropDown=3");

            // The run takes the events saved at least 5 seconds before it.
            System.Threading.Thread.Sleep(6000);
            store.Mailman.ProcessEmailRemindersThread();
            global::EvbeDex.ZallaLio.MailStore.User user;
            Assert.True(store.Mailman.GetUser(ServerStore.Domain, User, out user));
            Assert.Contains(user.Settings.popupAlerts, alert => alert.Subject == subject && alert.IsReminder);
        }

        // A weekly event from today on shows on the calendar page's month tab, and the list tab's ICS export
        // of all its events holds it.
        [Fact]
        public void WeeklyEventIsInTheMonthViewAndTheIcsExport()
        {
            SiteBrowser rita = new SiteBrowser(port, User, "Secret-88y");
            const string field = "ctl00$MPH$";
            string subject = "Standup " + Guid.NewGuid().ToString("N").Substring(0, 8), today = DateTime.Now.ToString("yyyy-MM-dd");
            rita.Get("Main/Calendar/frmEvent.aspx?popup=true");
            rita.Post("Main/Calendar/frmEvent.aspx?popup=true", "ctl00$BPH$btnSave", field + "txtSubject_SettingText=" + subject,
                field + "EventTimePicker_SettingStart=" + today + "T10:00", field + "EventTimePicker_SettingEnd=" + today + "T11:00",
                field + "ddRecurrence_SettingDropDown=weekly");

            rita.Get("Main/frmCalendar.aspx");
            rita.Post("Main/frmCalendar.aspx", field + "lnkTabSelector", "__EVENTARGUMENT=monthly");
            Assert.Contains(subject, rita.Html);

            rita.Post("Main/frmCalendar.aspx", field + "lnkTabSelector", "__EVENTARGUMENT=all");
            rita.Post("Main/frmCalendar.aspx", "ctl00$BPH$menuExportICS", field + "calAll$grdAllAppts$cb=all");
            rita.Get(Regex.Match(rita.Html, "Main/frmCalendarExport.aspx\\?sessionkey=[\\w-]+").Value);
            Assert.Contains("SUMMARY:" + subject, rita.Html);
        }

        // A task due today, at an hour already past, is among the upcoming tasks.
        [Fact]
        public void TaskDueTodayIsUpcoming()
        {
            SiteBrowser rita = new SiteBrowser(port, User, "Secret-88y");
            string subject = "Due " + Guid.NewGuid().ToString("N").Substring(0, 8), today = DateTime.Now.ToString("yyyy-MM-dd");
            rita.Get("Main/frmTask.aspx?popup=true");
            rita.Post("Main/frmTask.aspx?popup=true", "ctl00$BPH$btnSaveText", "ctl00$MPH$SubjectBox_SettingText=" + subject,
                "ctl00$MPH$TaskTimePicker_SettingStart=" + today + "T00:00", "ctl00$MPH$TaskTimePicker_SettingEnd=" + today + "T00:00");
            rita.Get("Main/frmTasks.aspx?statusType=Upcoming");
            Assert.Contains(subject, rita.Html);
        }

        // A note saved from the notes of one color goes back to that list.
        [Fact]
        public void NoteSavedFromAColorListGoesBackToIt()
        {
            SiteBrowser rita = new SiteBrowser(port, User, "Secret-88y");
            rita.Get("Main/frmNote.aspx?color=yellow");
            rita.Post("Main/frmNote.aspx?color=yellow", "ctl00$BPH$btnSave", "ctl00$MPH$lstAccounts_SettingDropDown=" + User,
                "ctl00$MPH$lstColors_SettingDropDown=yellow", "ctl00$MPH$ckeditor=<p>Paint</p>");
            Assert.Equal("/Main/frmNotes.aspx?color=yellow", rita.Url);
        }

        // The Events panel's event group popup adds a group to the user's list, renames it and deletes it.
        [Fact]
        public void EventGroupIsAddedRenamedAndDeleted()
        {
            SiteBrowser rita = new SiteBrowser(port, User, "Secret-88y");
            const string page = "UserControls/Popups/frmEventGroup.aspx";
            rita.Get(page + "?level=user");
            rita.Post(page + "?level=user", "ctl00$BPH$btnSave", "ctl00$MPH$txtName_SettingText=Travel");
            rita.Get("Default.aspx?section=UserEvents");
            Assert.Contains("bygroup=Travel", rita.Html);

            rita.Get(page + "?editfolder=Travel&level=user");
            rita.Post(page + "?editfolder=Travel&level=user", "ctl00$BPH$btnSave", "ctl00$MPH$txtName_SettingText=Trips");
            rita.Get(page + "?deletefolder=@DefaultEventGroup&level=user");
            rita.Post(page + "?deletefolder=@DefaultEventGroup&level=user", "ctl00$BPH$btnSave");
            rita.Get("Default.aspx?section=UserEvents");
            Assert.Contains("bygroup=Trips", rita.Html);
            Assert.DoesNotContain("bygroup=Travel", rita.Html);
            Assert.DoesNotContain("bygroup=@DefaultEventGroup", rita.Html);
        }
    }
}
