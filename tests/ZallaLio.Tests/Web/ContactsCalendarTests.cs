using System;
using System.IO;
using System.Linq;
using System.Reflection;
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
    }
}
