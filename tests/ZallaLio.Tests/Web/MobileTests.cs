using System;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;
using ZallaLio.Tests.Remoting;
using ZallaLio.Tests.Servers;

namespace ZallaLio.Tests.Web
{
    // The web host (build/WebHost, as the README starts it) serving the site folder, to the service
    // objects hosted in this process.
    public sealed class MobileHost : IDisposable
    {
        public readonly string Url;
        private readonly Process process;

        public MobileHost()
        {
            string root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../.."));
            string site = Path.Combine(root, "src", "RenbeRix");
            int port = ServerStore.FreePort();
            Url = "http://127.0.0.1:" + port + "/";
            process = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(site, "bin", "WebHost.exe") + "\" \"" + site + "\" " + port)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            });
            ManualResetEvent serving = new ManualResetEvent(false);
            process.OutputDataReceived += (sender, e) => { if (e.Data != null && e.Data.StartsWith("Serving")) serving.Set(); };
            process.BeginOutputReadLine();
            Assert.True(serving.WaitOne(60000));
        }

        public void Dispose()
        {
            process.Kill();
            process.WaitForExit();
        }
    }

    // The mobile pages as a phone's browser uses them: the login form, the pages' lists and views,
    // and the page methods their scripts call (Page.aspx/Method, JSON).
    [Collection("Servers")]
    public class MobileTests : IClassFixture<MobileHost>, IDisposable
    {
        private const string User = "mobile";
        private readonly ServerStore store;
        private readonly MobileHost host;
        private readonly CookieContainer cookies = new CookieContainer();
        private string page;

        public MobileTests(ServerStore store, MobileHost host)
        {
            this.store = store;
            this.host = host;
            // RemoteMailTests hosts the service's remoting objects once for the collection.
            RuntimeHelpers.RunClassConstructor(typeof(RemoteMailTests).TypeHandle);
            global::EvbeDex.ZallaLio.MailStore.User existing;
            if (!store.Mailman.GetUser(User + "@" + ServerStore.Domain, out existing))
                Assert.True(store.Mailman.AddUser(ServerStore.Domain, User, "mobile-pw", "Mobile Example", global::EvbeDex.ZallaLio.MailStore.SecurityFlags.BasicUser, false, 0, ""));
        }

        // The free edition counts the store's users: the user goes again after each test.
        public void Dispose()
        {
            store.Mailman.DeleteUser(ServerStore.Domain, User);
        }

        private string Request(string path, string body = null, string contentType = "application/x-www-form-urlencoded")
        {
            // The first request starts the site and compiles its pages.
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(host.Url + path);
            request.CookieContainer = cookies;
            request.Timeout = 120000;
            if (body != null)
            {
                request.Method = "POST";
                request.ContentType = contentType;
                byte[] data = Encoding.UTF8.GetBytes(body);
                using (Stream stream = request.GetRequestStream())
                    stream.Write(data, 0, data.Length);
            }
            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream()))
            {
                page = reader.ReadToEnd();
                return response.ResponseUri.PathAndQuery;
            }
        }

        private string Hidden(string id)
        {
            Match m = Regex.Match(page, "id=\"" + id + "\"[^>]*value=\"([^\"]*)\"");
            return m.Success ? HttpUtility.HtmlDecode(m.Groups[1].Value) : "";
        }

        private string LogIn(string password, string user = User)
        {
            Assert.Equal("/Mobile/Login.aspx", Request("m/"));
            NameValueCollection form = HttpUtility.ParseQueryString("");
            foreach (Match m in Regex.Matches(page, "<input type=\"hidden\" name=\"(__\\w+)\" id=\"\\w+\" value=\"([^\"]*)\""))
                form[m.Groups[1].Value] = HttpUtility.HtmlDecode(m.Groups[2].Value);
            form["ctl00$MPH$txtUserName"] = user + "@" + ServerStore.Domain;
            form["ctl00$MPH$txtPassword"] = password;
            form["ctl00$MPH$btnLogin"] = "Login";
            return Request("Mobile/Login.aspx", form.ToString());
        }

        private JObject Call(string pagePath, string method, object args)
        {
            Request(pagePath + "/" + method, JsonConvert.SerializeObject(args), "application/json; charset=utf-8");
            return (JObject)JObject.Parse(page)["d"];
        }

        // Opens the first page of the list that links to viewPage.
        private void OpenFirst(string listPath, string viewPage)
        {
            Request(listPath);
            Match link = Regex.Match(page, "href=\"/(Mobile/" + viewPage + "\\.aspx\\?[^\"]+)\"");
            Assert.True(link.Success, page);
            Request(HttpUtility.HtmlDecode(link.Groups[1].Value));
        }

        [Fact]
        public void LoginLeadsToTheStartPageAndAWrongPasswordShowsTheError()
        {
            // A page opened before login goes to the login page, whatever its query names.
            Assert.Equal("/Mobile/Login.aspx", Request("Mobile/Navigation.aspx?level=Root&from=Login.aspx"));

            Assert.Equal("/Mobile/Login.aspx", LogIn("wrong"));
            Assert.Contains("Login_ErrorUsernameNotFound", page);

            Assert.Equal("/Mobile/Navigation.aspx?level=Root", LogIn("mobile-pw"));
            Assert.Contains("/Mobile/Navigation.aspx?level=Folders", page);
            Assert.NotNull(cookies.GetCookies(new Uri(host.Url))["MOBILE.ASPXAUTH"]);
        }

        [Fact]
        public void MessageIsReadAndAReplyIsSentFromCompose()
        {
            store.AddInboxMessage(User, "Mobile hello", "Lunch at noon?\r\nTom & <b>Jerry</b> come too.");
            LogIn("mobile-pw");
            OpenFirst("Mobile/Navigation.aspx?level=Messages&folderId=Inbox&name=Inbox", "ViewMessage");
            Assert.Contains("Mobile hello", page);
            Assert.Contains("Lunch at noon?", page);
            Assert.Contains("Tom &amp; &lt;b&gt;Jerry&lt;/b&gt; come too.", page);

            Request("Mobile/Compose.aspx");
            JObject sent = Call("Mobile/Compose.aspx", "SendMessage", new
            {
                messageParams = Hidden("ctl00_MPH_QueryParameters"), queryParams = Hidden("ctl00_MPH_AccountVal"),
                rcpts = "mobile-reply@remote.test", cc = "", bcc = "", subject = "Re: Mobile hello", content = "{\"body\":\"Yes, noon.\"}",
            });
            Assert.True((bool)sent["Result"]);
            string eml = Directory.GetFiles(store.Mailman.settings.PathSettings.spoolPath, "*.eml", SearchOption.AllDirectories)
                .Single(f => File.ReadAllText(f).Contains("Subject: Re: Mobile hello"));
            string text = File.ReadAllText(eml);
            File.Delete(eml);
            File.Delete(Path.ChangeExtension(eml, ".hdr"));
            Assert.Matches("From: .*" + User + "@" + ServerStore.Domain, text);
            Assert.Contains("Yes, noon.", text);
        }

        // An attachment's link carries its name whole, whatever characters the name has.
        [Fact]
        public void AttachmentLinkCarriesTheWholeFileName()
        {
            global::EvbeDex.ZallaLio.MailStore.MailboxManager mm;
            Assert.True(store.Mailman.GetMailboxManager(User + "@" + ServerStore.Domain, out mm));
            string text = "From: sender@remote.test\r\nTo: " + User + "@" + ServerStore.Domain + "\r\nSubject: Minutes\r\nMIME-Version: 1.0\r\nContent-Type: multipart/mixed; boundary=\"b1\"\r\n\r\n" +
                "--b1\r\nContent-Type: text/plain\r\n\r\nSee the file.\r\n--b1\r\nContent-Type: text/plain; name=\"Q&A #2.txt\"\r\nContent-Disposition: attachment; filename=\"Q&A #2.txt\"\r\n\r\nAnswers\r\n--b1--\r\n";
            mm.AddMessage(ref text, "Inbox", false);

            LogIn("mobile-pw");
            OpenFirst("Mobile/Navigation.aspx?level=Messages&folderId=Inbox&name=Inbox", "ViewMessage");
            Match link = Regex.Match(page, "href=\"/(Mobile/MobileAttachment\\.aspx\\?[^\"]+)\"");
            Assert.True(link.Success, page);
            // The query as a browser sends it: up to the first "#", its "&" separating the values.
            NameValueCollection query = HttpUtility.ParseQueryString(new Uri(new Uri(host.Url), HttpUtility.HtmlDecode(link.Groups[1].Value)).Query);
            Assert.Equal("Q&A #2.txt", query["filename"]);
            Assert.Equal(User, query["user"]);
        }

        [Fact]
        public void ContactIsAddedAndViewed()
        {
            LogIn("mobile-pw");
            Request("Mobile/Contact.aspx");
            JObject saved = Call("Mobile/Contact.aspx", "SaveContact", new
            {
                contactParameters = Hidden("ctl00_MPH_ContactParameters"), displayName = "Carol Cook", title = "", firstName = "Carol", middleName = "", lastName = "Cook", suffix = "",
                emailAddress = "carol.cook@remote.test", im = "", homePage = "", dateOfBirth = "", homePhone = "555-0100", workPhone = "", mobilePhone = "", pager = "", homeFax = "", workFax = "",
                homeAddress = "", homeCity = "", homeState = "", homeZip = "", homeCountry = "", company = "Acme", jobTitle = "", department = "",
                workAddress = "", workCity = "", workState = "", workZip = "", workCountry = "", categories = "", additonalInfo = "",
            });
            Assert.True((bool)saved["Result"]);

            OpenFirst("Mobile/Navigation.aspx?level=MyContacts", "ViewContact");
            Assert.Contains("Carol Cook", page);
            Assert.Contains("carol.cook@remote.test", page);
            Assert.Contains("555-0100", page);
        }

        // Another user's address book: its contacts show when it is shared with the user, and are
        // written only with full access.
        [Fact]
        public void ContactsOfAnotherUsersAddressBookFollowItsShare()
        {
            string session = global::EvbeDex.ZallaLio.Remoting.EmailReports.RemoteWrapper.passStr;
            global::EvbeDex.ZallaLio.Remoting.Mail mail = new global::EvbeDex.ZallaLio.Remoting.Mail();
            global::ZallaLio.RemoteInterface.DataClasses.UserData ivy = new global::ZallaLio.RemoteInterface.DataClasses.UserData { userName = "ivy", domain = ServerStore.Domain, sessionStr = session };
            global::ZallaLio.RemoteInterface.DataClasses.UserData bob = new global::ZallaLio.RemoteInterface.DataClasses.UserData { userName = "bob", domain = ServerStore.Domain, sessionStr = session };
            mail.AddContactToAddressBook(session, ivy.EmailAddress, new global::ZallaLio.RemoteInterface.DataClasses.ContactData { Guid = "mobile-ivy-1", DisplayAs = "Dora Dale", email = "dora@remote.test" });
            mail.AddContactToAddressBook(session, "carol@" + ServerStore.Domain, new global::ZallaLio.RemoteInterface.DataClasses.ContactData { Guid = "mobile-carol-1", DisplayAs = "Cora Cole", email = "cora@remote.test" });
            try
            {
                mail.ShareItem(ivy, global::ZallaLio.RemoteInterface.Sharing.SharingItem.AddressBook, "", new[] { new global::ZallaLio.RemoteInterface.Sharing.ShareUser { User = "bob", Access = global::ZallaLio.RemoteInterface.Sharing.ShareAccess.Read } });
                Assert.True(mail.ConnectToShare(bob, mail.GetSharesAvailableToUser(bob).Single(c => c.OwnerUsername == "ivy" && c.ShareType == global::ZallaLio.RemoteInterface.Sharing.SharingItem.AddressBook)));
                LogIn("bob-pw", "bob");
                foreach (string path in new[] { "Mobile/Navigation.aspx?level=SharedContacts&ownerId=", "Mobile/Contact.aspx?guid=mobile-{0}-1&ownerId=" })
                {
                    Request(string.Format(path, "ivy") + "ivy");
                    Assert.Contains("Dora Dale", page);
                    Request(string.Format(path, "carol") + "carol");
                    Assert.DoesNotContain("Cora Cole", page);
                }

                foreach (string owner in new[] { "ivy", "carol" })
                {
                    JObject saved = Call("Mobile/Contact.aspx", "SaveContact", new
                    {
                        contactParameters = "{\"ResourceOwner\":\"" + owner + "@" + ServerStore.Domain + "\"}", displayName = "Carl Cook", title = "", firstName = "Carl", middleName = "", lastName = "Cook", suffix = "",
                        emailAddress = "carl.cook@remote.test", im = "", homePage = "", dateOfBirth = "", homePhone = "", workPhone = "", mobilePhone = "", pager = "", homeFax = "", workFax = "",
                        homeAddress = "", homeCity = "", homeState = "", homeZip = "", homeCountry = "", company = "", jobTitle = "", department = "",
                        workAddress = "", workCity = "", workState = "", workZip = "", workCountry = "", categories = "", additonalInfo = "",
                    });
                    Assert.False((bool)saved["Result"]);
                    JObject deleted = Call("Mobile/ViewContact.aspx", "DeleteContact", new { contactParameters = "{\"Guid\":\"mobile-" + owner + "-1\",\"ResourceOwner\":\"" + owner + "@" + ServerStore.Domain + "\"}" });
                    Assert.False((bool)deleted["Result"]);
                    global::ZallaLio.RemoteInterface.DataClasses.ContactData[] contacts;
                    global::ZallaLio.RemoteInterface.DataClasses.ContactGroupData[] groups;
                    global::ZallaLio.RemoteInterface.DataClasses.ContactGroupData favorites;
                    mail.GetAddressBook(session, owner + "@" + ServerStore.Domain, out contacts, out groups, out favorites);
                    Assert.DoesNotContain(contacts, c => c.DisplayAs == "Carl Cook");
                    Assert.Contains(contacts, c => c.Guid == "mobile-" + owner + "-1");
                }
            }
            finally
            {
                mail.RemoveShareuserFromShare(ivy, global::ZallaLio.RemoteInterface.Sharing.SharingItem.AddressBook, "", false, "bob");
                mail.DisconnectFromShare(bob, "ivy", global::ZallaLio.RemoteInterface.Sharing.SharingItem.AddressBook, "");
                mail.DeleteContactFromAddressBook(session, ivy.EmailAddress, "mobile-ivy-1");
                mail.DeleteContactFromAddressBook(session, "carol@" + ServerStore.Domain, "mobile-carol-1");
            }
        }

        [Fact]
        public void AppointmentIsAddedAndViewed()
        {
            LogIn("mobile-pw");
            Request("Mobile/Appointment.aspx");
            string day = DateTime.Now.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture);
            JObject saved = Call("Mobile/Appointment.aspx", "SaveEvent", new
            {
                eventParameters = Hidden("ctl00_MPH_EventParameters"), summary = "Dentist", attendees = "", location = "Main St", doNotification = false, notifyEmail = "",
                availability = "Opaque", reminder = 0, categories = "", isAllDay = false, startDate = day + " 12:00", endDate = day + " 13:00", description = "Checkup",
                recurrenceInfo = "once", endrecurrenceInfo = "", calId = "", isPrivate = "false",
            });
            Assert.True((bool)saved["Result"]);

            OpenFirst("Mobile/Navigation.aspx?level=MyEvents&calIndex=0", "ViewEvent");
            Assert.Contains("Dentist", page);
            Assert.Contains("Main St", page);
        }

        // A user east of UTC (Tonga, UTC+13) sees the month it is for them; from 11:00 UTC the first of
        // their month, at the hour it is for them, is still the month before in UTC.
        [Fact]
        public void AppointmentsShowTheMonthOfAUserEastOfUtc()
        {
            string session = global::EvbeDex.ZallaLio.Remoting.EmailReports.RemoteWrapper.passStr;
            global::EvbeDex.ZallaLio.Remoting.Mail mail = new global::EvbeDex.ZallaLio.Remoting.Mail();
            var settings = mail.GetUsersMailSettings(session, User + "@" + ServerStore.Domain);
            settings.timeZoneIndex = 300;
            mail.SetUsersMailSettings(session, User + "@" + ServerStore.Domain, settings);

            LogIn("mobile-pw");
            Request("Mobile/Navigation.aspx?level=MyEvents&calIndex=0");
            DateTime local = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.UtcNow, "Pacific/Tongatapu");
            Assert.Contains(">" + local.ToString("MMMM yyyy", System.Globalization.CultureInfo.InvariantCulture) + "</h3>", page);
        }

        // An invitation declined elsewhere (its event kept with "!" and the time) reads as declined, Accept still offered.
        [Fact]
        public void DeclinedInvitationIsShownAsDeclined()
        {
            string ics = "BEGIN:VCALENDAR\r\nMETHOD:REQUEST\r\nBEGIN:VEVENT\r\nUID:mobile-declined-1\r\nORGANIZER:MAILTO:org@remote.test\r\nATTENDEE;RSVP=TRUE:MAILTO:" + User + "@" + ServerStore.Domain +
                "\r\nDTSTART:20261221T090000Z\r\nDTEND:20261221T100000Z\r\nSUMMARY:Planning\r\nSEQUENCE:0\r\nEND:VEVENT\r\nEND:VCALENDAR\r\n";
            string session = global::EvbeDex.ZallaLio.Remoting.EmailReports.RemoteWrapper.passStr;
            global::EvbeDex.ZallaLio.Remoting.Mail mail = new global::EvbeDex.ZallaLio.Remoting.Mail();
            global::ZallaLio.Config.Calendaring.CalendarData calendar = mail.GetCalendarEvents(session, ServerStore.Domain, User, "");
            calendar.SetEvent(new global::ZallaLio.Config.Calendaring.CalendarEventData { UID = "mobile-declined-1", Data = ics, Accepted = "!" + DateTime.UtcNow });
            mail.UpdateCalendarEvents(session, ServerStore.Domain, User, "", calendar);
            global::EvbeDex.ZallaLio.MailStore.MailboxManager mm;
            Assert.True(store.Mailman.GetMailboxManager(User + "@" + ServerStore.Domain, out mm));
            string text = "From: org@remote.test\r\nTo: " + User + "@" + ServerStore.Domain + "\r\nSubject: Planning\r\nContent-Type: text/calendar; method=REQUEST\r\n\r\n" + ics;
            mm.AddMessage(ref text, "Inbox", false);

            LogIn("mobile-pw");
            OpenFirst("Mobile/Navigation.aspx?level=Messages&folderId=Inbox&name=Inbox", "ViewMessage");
            Assert.Contains("[@DeclinedOn]", page);
            Assert.Contains("CalEventAccept", page);
            Assert.DoesNotContain("CalEventDecline", page);
        }

        // An invitation the user organizes (its event kept with no answer) shows its details.
        [Fact]
        public void OwnInvitationShowsItsDetails()
        {
            string email = User + "@" + ServerStore.Domain;
            string ics = "BEGIN:VCALENDAR\r\nMETHOD:REQUEST\r\nBEGIN:VEVENT\r\nUID:mobile-own-1\r\nORGANIZER:MAILTO:" + email + "\r\nATTENDEE;RSVP=TRUE:MAILTO:ann@remote.test" +
                "\r\nDTSTART:20261221T090000Z\r\nDTEND:20261221T100000Z\r\nSUMMARY:Planning\r\nSEQUENCE:0\r\nEND:VEVENT\r\nEND:VCALENDAR\r\n";
            string session = global::EvbeDex.ZallaLio.Remoting.EmailReports.RemoteWrapper.passStr;
            global::EvbeDex.ZallaLio.Remoting.Mail mail = new global::EvbeDex.ZallaLio.Remoting.Mail();
            global::ZallaLio.Config.Calendaring.CalendarData calendar = mail.GetCalendarEvents(session, ServerStore.Domain, User, "");
            calendar.SetEvent(new global::ZallaLio.Config.Calendaring.CalendarEventData { UID = "mobile-own-1", Data = ics });
            mail.UpdateCalendarEvents(session, ServerStore.Domain, User, "", calendar);
            global::EvbeDex.ZallaLio.MailStore.MailboxManager mm;
            Assert.True(store.Mailman.GetMailboxManager(email, out mm));
            string text = "From: " + email + "\r\nTo: " + email + "\r\nSubject: Planning\r\nContent-Type: text/calendar; method=REQUEST\r\n\r\n" + ics;
            mm.AddMessage(ref text, "Inbox", false);

            LogIn("mobile-pw");
            OpenFirst("Mobile/Navigation.aspx?level=Messages&folderId=Inbox&name=Inbox", "ViewMessage");
            Assert.Contains("[@When]", page);
            Assert.Contains("ann@remote.test", page);
        }

        [Fact]
        public void AttendeeWithoutANameIsShownByAddressWhenTheAppointmentIsEdited()
        {
            LogIn("mobile-pw");
            Request("Mobile/Appointment.aspx");
            string day = DateTime.Now.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture);
            JObject saved = Call("Mobile/Appointment.aspx", "SaveEvent", new
            {
                eventParameters = Hidden("ctl00_MPH_EventParameters"), summary = "Planning", attendees = "ann@remote.test", location = "", doNotification = false, notifyEmail = "",
                availability = "Opaque", reminder = 0, categories = "", isAllDay = false, startDate = day + " 15:00", endDate = day + " 16:00", description = "",
                recurrenceInfo = "once", endrecurrenceInfo = "", calId = "", isPrivate = "false",
            });
            Assert.True((bool)saved["Result"]);

            // The listed event opened in its edit page, at the address Navigation gives it.
            Request("Mobile/Navigation.aspx?level=MyEvents&calIndex=0");
            Request("Mobile/Appointment.aspx?guid=" + Regex.Match(page, "ViewEvent\\.aspx\\?guid=(\\w+)").Groups[1].Value);
            Assert.Equal("ann@remote.test;", Hidden("eventAttendees").Trim());

            // The invitation to the attendee waits in the spool, as no relay runs here: it is taken out.
            store.RemoveSpooled("ann@remote.test");
        }

        [Fact]
        public void TaskIsAddedAndViewed()
        {
            LogIn("mobile-pw");
            Request("Mobile/Task.aspx");
            JObject saved = Call("Mobile/Task.aspx", "SaveTask", new
            {
                taskParameters = Hidden("ctl00_MPH_TaskParameter"), summary = "File taxes", status = "NotStarted", reminder = 0, categories = "",
                startDate = "12/14/2026 09:00", endDate = "12/20/2026 17:00", priority = 5, percentComplete = 0, description = "Before Friday",
            });
            Assert.True((bool)saved["Result"]);

            OpenFirst("Mobile/Navigation.aspx?level=MyTasks", "ViewTask");
            Assert.Contains("File taxes", page);
            Assert.Contains("Before Friday", page);
        }

        [Fact]
        public void NoteIsAddedAndViewed()
        {
            LogIn("mobile-pw");
            Request("Mobile/Note.aspx");
            JObject saved = Call("Mobile/Note.aspx", "SaveNote", new { noteParamters = Hidden("ctl00_MPH_NoteParameters"), color = "yellow", categories = "", note = "Buy milk" });
            Assert.True((bool)saved["Result"]);

            OpenFirst("Mobile/Navigation.aspx?level=MyNotes", "ViewNote");
            Assert.Contains("Buy milk", page);
        }
    }
}
