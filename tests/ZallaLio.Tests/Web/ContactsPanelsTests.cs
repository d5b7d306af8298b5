using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using ZallaLio.Tests.Servers;
using Xunit;

namespace ZallaLio.Tests.Web
{
    /// <summary>
    /// The contacts and tasks sections' panels (ContactsView, TasksView) on the main page as the web host runs
    /// them: the site served by WebHost's SiteHost, a user's browser session posting the main page's panel.
    /// </summary>
    [Collection("Servers")]
    public class ContactsPanelsTests : IDisposable
    {
        // A new user each test (the tests run one at a time): the site keeps a user's settings cached for minutes.
        private static string User;
        private const string Password = "Secret-88y";
        private static readonly int port = SiteBrowser.HostSite();
        private readonly ServerStore store;

        private readonly global::EvbeDex.ZallaLio.MailStore.Domain domain;

        // The domain shows the contacts and tasks sections while the test runs.
        public ContactsPanelsTests(ServerStore store)
        {
            this.store = store;
            Assert.True(store.Mailman.GetDomain(ServerStore.Domain, out domain));
            domain.settings.showContacts = domain.settings.showTasks = true;
            User = "panels" + Guid.NewGuid().ToString("N").Substring(0, 6);
            Assert.True(store.Mailman.AddUser(ServerStore.Domain, User, Password, User, global::EvbeDex.ZallaLio.MailStore.SecurityFlags.BasicUser, false, 0, ""));
        }

        // The free edition counts the store's users: the user goes again after each test.
        public void Dispose()
        {
            store.Mailman.DeleteUser(ServerStore.Domain, User);
            domain.settings.showContacts = domain.settings.showTasks = false;
        }

        private class Browser : SiteBrowser
        {
            public Browser() : base(port, User, Password)
            {
            }

            // The panel's naming prefix on the main page (the control the page loads has no ID of its own).
            public string Panel(string grid)
            {
                return Regex.Match(Html, "id=\"(\\w+)_" + grid + "\"").Groups[1].Value + "$";
            }

            // A contact added as a message's add-contact link adds it.
            public void AddContact(string name, string email)
            {
                string add = "Main/frmContact.aspx?email=" + email + "&displ=" + HttpUtility.UrlEncode(name) + "&nc=true&inpopup=true";
                Get(add);
                Post(add, "ctl00$BPH$btnSavePopup");
            }

            // The panel's rows (those showing the text given): row key, double-click url, preview url.
            public List<string[]> Rows(string text = "")
            {
                return Regex.Matches(Html, "<tr class=\"[^\"]*\" data-id=\"([^\"]*)\" data-url=\"([^\"]*)\" data-preview=\"([^\"]*)\"(?:(?!</tr>).)*" + text, RegexOptions.Singleline).Cast<Match>()
                    .Select(m => new[] { m.Groups[1].Value, HttpUtility.HtmlDecode(m.Groups[2].Value), HttpUtility.HtmlDecode(m.Groups[3].Value) }).ToList();
            }

            // Follows the export the panel's menu started (its DoExport script).
            public void FollowExport()
            {
                Get(Regex.Match(Html, "DoExport\\('([^']+)'\\)").Groups[1].Value);
            }
        }

        private const string Contacts = "Default.aspx?section=UserContacts";
        private const string Tasks = "Default.aspx?section=UserTasks";

        // The contacts section's panel lists the user's contacts, a row previewing the contact view; its search
        // narrows the list. Opened first, it leaves the calendar page showing the user's events.
        [Fact]
        public void ContactsPanelListsAndSearchesTheContacts()
        {
            Browser user = new Browser();
            user.Get(Contacts);
            user.AddContact("Alma Panel", "alma@other.test");
            user.AddContact("Bert Panel", "bert@other.test");
            user.Get(Contacts);
            List<string[]> rows = user.Rows();
            Assert.Equal(2, rows.Count);
            Assert.StartsWith(User + "|", rows[0][0]);
            user.Get(user.Rows("Alma Panel")[0][2]);
            Assert.Contains("alma@other.test", user.Html);

            user.Get(Contacts);
            string panel = user.Panel("grdContacts");
            user.Post(Contacts, panel + "searchBarContacts$btnGo", panel + "searchBarContacts$FilterBox=Bert");
            Assert.Single(user.Rows());
            Assert.Contains("Bert Panel", user.Html);

            string today = DateTime.Now.ToString("yyyy-MM-dd");
            user.Get("Main/Calendar/frmEvent.aspx?popup=true");
            user.Post("Main/Calendar/frmEvent.aspx?popup=true", "ctl00$BPH$btnSave", "ctl00$MPH$txtSubject_SettingText=Panel meeting",
                "ctl00$MPH$EventTimePicker_SettingStart=" + today + "T10:00", "ctl00$MPH$EventTimePicker_SettingEnd=" + today + "T11:00");
            user.Get("Main/frmCalendar.aspx");
            user.Post("Main/frmCalendar.aspx", "ctl00$MPH$lnkTabSelector", "__EVENTARGUMENT=monthly");
            Assert.Contains("Panel meeting", user.Html);
        }

        // The panel's export menu sends the checked contacts as a vCard, or as CSV, through frmContactExport.
        [Fact]
        public void ContactsPanelExportsTheCheckedContacts()
        {
            Browser user = new Browser();
            user.AddContact("Cora Panel", "cora@other.test");
            user.AddContact("Dirk Panel", "dirk@other.test");
            user.Get(Contacts);
            string panel = user.Panel("grdContacts");
            List<string[]> rows = user.Rows("Cora Panel").Concat(user.Rows("Dirk Panel")).ToList();
            user.Post(Contacts, panel + "menuExport", panel + "grdContacts$cb=" + rows[0][0]);
            user.FollowExport();
            Assert.Contains("FN:Cora Panel", user.Html);
            Assert.Contains(".vcf", user.Disposition);

            user.Get(Contacts);
            user.Post(Contacts, panel + "menuExportCSV", panel + "grdContacts$cb=" + rows[0][0], panel + "grdContacts$cb=" + rows[1][0]);
            user.FollowExport();
            Assert.Contains("cora@other.test", user.Html);
            Assert.Contains("dirk@other.test", user.Html);
        }

        // The panel's delete removes the checked contact from the book, as does the contact view the panel
        // previews, after which the section opens with the rest; the next login lists it. The calendar page
        // opened first does not hide the user's own contacts from the panel.
        [Fact]
        public void ContactsPanelDeletesTheCheckedContact()
        {
            Browser user = new Browser();
            user.Get("Main/frmCalendar.aspx");
            user.AddContact("Emil Panel", "emil@other.test");
            user.AddContact("Fay Panel", "fay@other.test");
            user.AddContact("Gil Panel", "gil@other.test");
            user.Get(Contacts);
            string panel = user.Panel("grdContacts");
            string view = user.Rows("Fay Panel")[0][2];
            user.Post(Contacts, panel + "btnDelete", panel + "grdContacts$cb=" + user.Rows("Emil Panel")[0][0]);
            Assert.DoesNotContain("Emil Panel", user.Html);

            user.Get(view);
            user.Post(view, "ctl00$BPH$btnDelete");
            user.Get(Contacts);
            Assert.Single(user.Rows("Gil Panel"));
            Assert.Single(user.Rows());

            user = new Browser();
            user.Get(Contacts);
            Assert.Single(user.Rows("Gil Panel"));
        }

        // The tasks section's panel lists the user's tasks, previewing the task view; its filters hide the
        // completed or the open ones; its delete removes the checked task.
        [Fact]
        public void TasksPanelFiltersCompletedTasksAndDeletes()
        {
            Browser user = new Browser();
            foreach (string[] task in new[] { new[] { "Buy paint", "NeedsAction" }, new[] { "File taxes", "Completed" } })
            {
                user.Get("Main/frmTask.aspx?popup=true");
                string status = HttpUtility.HtmlDecode(Regex.Match(user.Html, "<option value=\"([^\"]*" + task[1] + "[^\"]*)\"").Groups[1].Value);
                user.Post("Main/frmTask.aspx?popup=true", "ctl00$BPH$btnSaveText", "ctl00$MPH$SubjectBox_SettingText=" + task[0],
                    "ctl00$MPH$ComboStatus_SettingDropDown=" + status);
            }
            user.Get(Tasks);
            string panel = user.Panel("grdTasks");
            Assert.Equal(2, user.Rows().Count);
            user.Get(user.Rows("Buy paint")[0][2]);
            Assert.Contains("Buy paint", user.Html);

            user.Get(Tasks);
            user.Post(Tasks, panel + "menuTasksFilterCompleted");
            Assert.Contains("Buy paint", user.Html);
            Assert.DoesNotContain("File taxes", user.Html);
            user.Get(Tasks);
            user.Post(Tasks, panel + "menuTasksFilterIncomplete");
            Assert.DoesNotContain("Buy paint", user.Html);
            Assert.Contains("File taxes", user.Html);

            user.Get(Tasks);
            user.Post(Tasks, panel + "btnDelete", panel + "grdTasks$cb=" + user.Rows("Buy paint")[0][0]);
            Assert.DoesNotContain("Buy paint", user.Html);
            Assert.Contains("File taxes", user.Html);
        }
    }
}
