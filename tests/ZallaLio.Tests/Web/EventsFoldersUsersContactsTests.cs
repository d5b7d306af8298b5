using System;
using System.Linq;
using System.Text.RegularExpressions;
using EvbeDex.ZallaLio.MailStore;
using ZallaLio.Tests.Servers;
using Xunit;
using CalendarEventData = ZallaLio.Config.Calendaring.CalendarEventData;

namespace ZallaLio.Tests.Web
{
    /// <summary>
    /// The web screens, posted as a browser does: an event's recurrence and the ICS export, the
    /// webmail's move tree, folder delete and search, the domain admin's user and spam-weight pages, the contact form
    /// and the sync tool's contacts.
    /// </summary>
    [Collection("Servers")]
    public class EventsFoldersUsersContactsTests : IDisposable
    {
        private const string Password = "Secret-88y";
        private static readonly int port = SiteBrowser.HostSite();
        private readonly ServerStore store;
        // A new user each test (the site caches a user's calendars and settings), and a domain admin.
        private readonly string user = "use" + Guid.NewGuid().ToString("N").Substring(0, 6);
        private readonly string admin = "adm" + Guid.NewGuid().ToString("N").Substring(0, 6);

        public EventsFoldersUsersContactsTests(ServerStore store)
        {
            this.store = store;
            Assert.True(store.Mailman.AddUser(ServerStore.Domain, user, Password, user, SecurityFlags.BasicUser, false, 0, ""));
            Assert.True(store.Mailman.AddUser(ServerStore.Domain, admin, Password, admin, SecurityFlags.BasicDomainAdmin, false, 0, ""));
        }

        // The free edition counts the store's users: they go again after each test.
        public void Dispose()
        {
            foreach (string name in new[] { user, admin, user + "x" })
                store.Mailman.DeleteUser(ServerStore.Domain, name);
        }

        private User StoredUser(string name)
        {
            User stored;
            Assert.True(store.Mailman.GetUser(ServerStore.Domain, name, out stored));
            return stored;
        }

        private CalendarEventData[] Events()
        {
            return StoredUser(user).GetCalendarEventList("").Events.Cast<CalendarEventData>().ToArray();
        }

        private MailboxManager Mailbox()
        {
            MailboxManager mm;
            Assert.True(store.Mailman.GetMailboxManager(user + "@" + ServerStore.Domain, out mm));
            return mm;
        }

        private static void SaveEvent(SiteBrowser browser, string page, string subject, string recurrence, string occurrences)
        {
            string today = DateTime.Now.ToString("yyyy-MM-dd");
            browser.Get(page);
            browser.Post(page, "ctl00$BPH$btnSave", "ctl00$MPH$txtSubject_SettingText=" + subject, "ctl00$MPH$EventTimePicker_SettingStart=" + today + "T10:00",
                "ctl00$MPH$EventTimePicker_SettingEnd=" + today + "T11:00", "ctl00$MPH$ddRecurrence_SettingDropDown=" + recurrence,
                "ctl00$MPH$txtOccurrences_SettingText=" + occurrences);
        }

        // A weekly event of six occurrences keeps its count when edited; a monthly and a yearly event are saved with
        // their rule.
        [Fact]
        public void RecurringEventKeepsItsCountWhenEditedAndMonthlyAndYearlyAreSaved()
        {
            SiteBrowser browser = new SiteBrowser(port, user, Password);
            SaveEvent(browser, "Main/Calendar/frmEvent.aspx?popup=true", "Standup", "weekly", "6");
            string uid = Events().Single().UID;
            string edit = "Main/Calendar/frmEvent.aspx?edit=" + uid + "&popup=true";
            browser.Get(edit);
            Assert.Contains("value=\"6\" name=\"ctl00$MPH$txtOccurrences_SettingText\"", browser.Html);
            SaveEvent(browser, edit, "Standup moved", "weekly", "6");
            Assert.Contains("COUNT=6", Events().Single().Data);

            SaveEvent(browser, "Main/Calendar/frmEvent.aspx?popup=true", "Rent", "monthly", "");
            SaveEvent(browser, "Main/Calendar/frmEvent.aspx?popup=true", "Birthday", "yearly", "");
            Assert.Contains(Events(), e => e.Data.Contains("SUMMARY:Rent") && e.Data.Contains("RRULE:FREQ=MONTHLY;BYMONTHDAY=" + DateTime.Now.Day));
            Assert.Contains(Events(), e => e.Data.Contains("SUMMARY:Birthday") && e.Data.Contains("RRULE:FREQ=YEARLY;BYMONTHDAY=" + DateTime.Now.Day + ";BYMONTH=" + DateTime.Now.Month));
        }

        // The list tab's Export ICS gives the checked events in one calendar; with none checked it shows the code's
        // alert; an export key with nothing under it downloads an empty file.
        [Fact]
        public void IcsExportIsOneCalendarAndRefusesNothingChecked()
        {
            SiteBrowser browser = new SiteBrowser(port, user, Password);
            SaveEvent(browser, "Main/Calendar/frmEvent.aspx?popup=true", "First", "once", "");
            SaveEvent(browser, "Main/Calendar/frmEvent.aspx?popup=true", "Second", "once", "");
            browser.Get("Main/frmCalendar.aspx");
            browser.Post("Main/frmCalendar.aspx", "ctl00$MPH$lnkTabSelector", "__EVENTARGUMENT=all");

            browser.Post("Main/frmCalendar.aspx", "ctl00$BPH$menuExportICS", Events().Select(e => "ctl00$MPH$calAll$grdAllAppts$cb=" + e.UID + "|" + user + "|").ToArray());
            browser.Get(Regex.Match(browser.Html, "DoExport\\('([^']*)'").Groups[1].Value);
            Assert.Equal(1, Regex.Matches(browser.Html, "BEGIN:VCALENDAR").Count);
            Assert.Equal(2, Regex.Matches(browser.Html, "BEGIN:VEVENT").Count);
            Assert.EndsWith("END:VCALENDAR", browser.Html.TrimEnd());

            browser.Get("Main/frmCalendar.aspx");
            browser.Post("Main/frmCalendar.aspx", "ctl00$MPH$lnkTabSelector", "__EVENTARGUMENT=all");
            browser.Post("Main/frmCalendar.aspx", "ctl00$BPH$menuExportICS");
            Assert.Contains("ShowAlertWindow('<font color=red>[@NoItemSelected]</font>')", browser.Html);
            Assert.DoesNotContain("DoExport(", browser.Html);

            browser.Get("Main/frmCalendarExport.aspx?sessionkey=" + Guid.NewGuid().ToString("N"));
            Assert.Equal("attachment; filename=\"calendars.ics\"", browser.Disposition);
            Assert.Empty(browser.Html);
        }

        // The move-to-folder tree shows the folders' names; a folder deleted on the folders page (its row's Delete
        // link posts the page back; opening the page with a deletefolder address deletes nothing) goes with its
        // subfolders.
        [Fact]
        public void MoveTreeShowsFolderNamesAndAFolderIsDeletedWithItsSubfolders()
        {
            Mailbox().CreateMailbox("Projects");
            Mailbox().CreateMailbox("Projects/Old");
            SiteBrowser browser = new SiteBrowser(port, user, Password);
            browser.Get("Main/frmMoveMessage.aspx?popup=true");
            Assert.Matches("<span id='fl-?\\d+'>Projects</span>", browser.Html);
            Assert.DoesNotContain("&lt;span", browser.Html);

            browser.Get("Main/frmFolders.aspx?deletefolder=Projects");
            Assert.Contains("folder=Projects'", browser.Html);
            string argument = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("Projects"));
            Assert.Contains("javascript:__doPostBack('deletefolder', '" + argument + "')", browser.Html);
            browser.Post("Main/frmFolders.aspx", "deletefolder", "__EVENTARGUMENT=" + argument);
            Assert.DoesNotContain("folder=Projects'", browser.Html);
            Assert.DoesNotContain(Mailbox().MailboxNames, m => m.name.StartsWith("Projects", StringComparison.OrdinalIgnoreCase));
        }

        // The search bar finds a message by the words of the query, its punctuation left out.
        [Fact]
        public void SearchFindsTheWordsOfAQueryWithPunctuation()
        {
            store.AddInboxMessage(user, "Re: Figures", "The numbers.");
            store.AddInboxMessage(user, "Lunch", "At noon.");
            SiteBrowser browser = new SiteBrowser(port, user, Password);
            browser.Get("Main/frmMessages.aspx?folder=Inbox");

            browser.Post("Main/frmMessages.aspx?folder=Inbox", "ctl00$SPH$searchBar$btnGo", "ctl00$SPH$searchBar$FilterBox=re: Figures");

            Assert.Single(Regex.Matches(browser.Html, "data-id=\"").Cast<Match>());
            Assert.Contains(">Re: Figures<", browser.Html);
        }

        // A user added on the domain admin's user page keeps its first and last name, and an edit changes them.
        [Fact]
        public void UserAddedByTheDomainAdminKeepsFirstAndLastName()
        {
            const string page = "DomainAdmin/frmAddEditUser.aspx";
            SiteBrowser browser = new SiteBrowser(port, admin, Password);
            browser.Get(page);
            browser.Post(page, "ctl00$BPH$btnOK", "ctl00$MPH$txtUserName=" + user + "x", "ctl00$MPH$txtFirstName=Ann", "ctl00$MPH$txtLastName=Lee",
                "ctl00$MPH$txtPass1=Kite#2026pw", "ctl00$MPH$txtPass2=Kite#2026pw");
            Assert.Equal("Ann Lee", StoredUser(user + "x").contactInformation.Name.DisplayAs);

            string edit = page + "?mode=edit&email=" + user + "x@" + ServerStore.Domain;
            browser.Get(edit);
            Assert.Contains("value=\"Ann\"", browser.Html);
            Assert.Contains("value=\"Lee\"", browser.Html);
            browser.Post(edit, "ctl00$BPH$btnOK", "ctl00$MPH$txtFirstName=Ann", "ctl00$MPH$txtLastName=Leeson", "ctl00$MPH$txtMaxMailboxSize=0", "ctl00$MPH$txtMessagesPerPage=25");
            PersonName name = StoredUser(user + "x").contactInformation.Name;
            Assert.Equal(new[] { "Ann Leeson", "Ann", "Leeson" }, new[] { name.DisplayAs, name.FirstName, name.LastName });
        }

        // A spam weight that is not a number is refused with the code's error, nothing is stored.
        [Fact]
        public void SpamWeightNotANumberShowsTheCodesError()
        {
            const string page = "DomainAdmin/frmDomainSpamAdministration.aspx";
            SiteBrowser browser = new SiteBrowser(port, admin, Password);
            browser.Get(page);
            browser.Post(page, "ctl00$MPH$btnAdd");
            string check = Regex.Match(browser.Html, "<option selected=\"selected\" value=\"([^\"]+)\"").Groups[1].Value;

            browser.Post(page, "ctl00$MPH$btnOK", "ctl00$MPH$lstExclusive=" + check, "ctl00$MPH$txtWeight=abc");

            Assert.Contains("text: \"[HelperClasses.CustomPage_PleaseCorrectFollowing]Weight\"", browser.Html);
        }

        // The contact form refuses an address that is not one on Save, and keeps no contact.
        [Fact]
        public void ContactWithAnInvalidAddressIsRefused()
        {
            SiteBrowser browser = new SiteBrowser(port, user, Password);
            browser.Get("Main/frmContact.aspx?nc=true");

            browser.Post("Main/frmContact.aspx?nc=true", "ctl00$BPH$btnSave", "ctl00$MPH$wucContactInfo$txtDisplayAs_SettingText=Bad Address",
                "ctl00$MPH$wucContactInfo$txtEmail_SettingText=not an address");

            Assert.Contains("[@ErrorInvalidInput] not an address", browser.Html);
            Assert.Empty(StoredUser(user).AddressBook.GetContacts());
        }

        // Two contacts that the sync tool adds without an id are both kept, each under its own id.
        [Fact]
        public void SyncToolContactsWithoutIdAreBothKept()
        {
            SiteBrowser browser = new SiteBrowser(port);
            foreach (string name in new[] { "Sync One", "Sync Two" })
            {
                browser.Send("Services/Syncronize.asmx", "text/xml; charset=utf-8", "<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>"
                    + "<AddContact xmlns=\"http://tempuri.org/\"><AuthUserName>" + user + "@" + ServerStore.Domain + "</AuthUserName><AuthPassword>" + Password
                    + "</AuthPassword><item><key><string>displayName</string></key><val><string>" + Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(name))
                    + "</string></val></item></AddContact></soap:Body></soap:Envelope>", "\"http://tempuri.org/AddContact\"");
                Assert.Contains("<Message>Success</Message>", browser.Html);
            }

            Assert.Equal(new[] { "Sync One", "Sync Two" }, StoredUser(user).AddressBook.GetContacts().Select(c => c.Name.DisplayAs).OrderBy(n => n).ToArray());
        }
    }
}
