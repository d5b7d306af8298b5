using System.IO;
using System.Linq;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.Remoting;
using ZallaLio.Tests.Servers;
using Xunit;
using ZallaLio.RemoteInterface.DataClasses;

namespace ZallaLio.Tests.Remoting
{
    [Collection("Servers")]
    public class MailUserSettingsTests
    {
        private readonly ServerStore store;
        private readonly string session = global::EvbeDex.ZallaLio.Remoting.EmailReports.RemoteWrapper.passStr;

        public MailUserSettingsTests(ServerStore store)
        {
            this.store = store;
        }

        [Fact]
        public void ForwardListIsKeptWithItsOptions()
        {
            string email = "carol@" + ServerStore.Domain;
            Mail mail = new Mail();
            try
            {
                mail.SetForwardList(session, email, new MailboxForwardList(new[] { "far@remote.test" }, true, "high"));

                MailboxForwardList back = mail.GetForwardList(session, email);

                Assert.Equal(new[] { "far@remote.test" }, back.ForwardList);
                Assert.True(back.DeleteOnForward);
                Assert.Equal("high", back.spamForwardOption);
            }
            finally
            {
                mail.SetForwardList(session, email, new MailboxForwardList(new string[0], false, "none"));
            }
        }

        [Fact]
        public void CategoriesAndSignaturesAreReadBackFromTheUsersFile()
        {
            string email = "ivy@" + ServerStore.Domain;
            Mail mail = new Mail();
            var signature = new global::ZallaLio.Config.Signatures.SignatureConfig { name = "work", text = "Ivy" };
            try
            {
                mail.SetUsersCategories(session, email, new[] { "Work", "Home" });
                mail.AddUserSignature(session, email, signature);

                User stored;
                Assert.True(store.Mailman.GetUser(email, out stored));
                var reloaded = new User(stored.MailboxPath, "ivy", ServerStore.Domain);
                reloaded.Load();

                Assert.Equal(new[] { "Work", "Home" }, reloaded.contactCategories);
                Assert.Equal("Ivy", reloaded.signatureCollection.GetSignature(signature.guid).text);
            }
            finally
            {
                mail.SetUsersCategories(session, email, new string[0]);
                mail.RemoveUsersSignature(session, email, signature.guid);
            }
        }

        [Fact]
        public void CalendarSettingsAndColumnsAreReadBackFromTheUsersFile()
        {
            string email = "ivy@" + ServerStore.Domain;
            Mail mail = new Mail();
            UserMailSettingsData data = mail.GetUsersMailSettings(session, email);
            try
            {
                data.calendarSettings.DefaultView = "week";
                data.calendarSettings.ViewSettings.Add(new global::ZallaLio.Config.CalendarTaskViewSettings { Type = global::ZallaLio.Config.Sharing.ShareType.AddressBook, UID = "book", ShowInContacts = false });
                data.calendarSettings.ToDictionary()[System.DayOfWeek.Monday].Start = new System.TimeSpan(9, 30, 0);
                data.contactColumns.Add(new global::ZallaLio.Config.GridColumn.GridColumnConfig(4, "Email", true) { SortOrder = 1 });
                data.taskColumns.Add(new global::ZallaLio.Config.GridColumn.GridColumnConfig(2, "Due"));
                mail.SetUsersMailSettings(session, email, data);

                User stored;
                Assert.True(store.Mailman.GetUser(email, out stored));
                var reloaded = new User(stored.MailboxPath, "ivy", ServerStore.Domain);
                reloaded.Load();

                var calendar = reloaded.Settings.calendarSettings;
                Assert.Equal("week", calendar.DefaultView);
                Assert.False(calendar.ViewSettings.Single(v => v.UID == "book").ShowInContacts);
                Assert.Equal(new System.TimeSpan(9, 30, 0), calendar.ToDictionary()[System.DayOfWeek.Monday].Start);
                Assert.Equal(new System.TimeSpan(17, 0, 0), calendar.ToDictionary()[System.DayOfWeek.Monday].End);
                var column = reloaded.Settings.contactColumns.Single();
                Assert.Equal(new object[] { 4, "Email", true, 1 }, new object[] { column.ID, column.Name, column.Selected, column.SortOrder });
                Assert.False(reloaded.Settings.taskColumns.Single().Selected);
                Assert.Empty(reloaded.Settings.calendarColumns);
            }
            finally
            {
                data.calendarSettings = new global::ZallaLio.Config.Calendaring.CalendarSettings();
                data.contactColumns.Clear();
                data.taskColumns.Clear();
                mail.SetUsersMailSettings(session, email, data);
            }
        }

        [Fact]
        public void SendingToAllUsersKeepsEachBatchWithinItsLimit()
        {
            // Two domains of 300 users each: their 600 addresses go out in more than one batch.
            string subject = "all users " + System.Guid.NewGuid().ToString("N");
            string[] names = { "batch1.test", "batch2.test" };
            try
            {
                foreach (string name in names)
                {
                    Domain domain;
                    Assert.True(store.Mailman.AddDomain(name, Path.Combine(store.Root, "Domains", name)));
                    Assert.True(store.Mailman.GetDomain(name, out domain));
                    for (int i = 0; i < 300; i++)
                        domain.AccountList.AddUser("u" + i);
                }
                new EmailSender(false, "none", "admin@" + ServerStore.Domain, "", "all", subject, "body").SendToAllUsers();

                string[] batches = Directory.GetFiles(store.Mailman.settings.PathSettings.spoolPath, "*.hdr", SearchOption.AllDirectories)
                    .Where(f => File.ReadAllText(Path.ChangeExtension(f, ".eml")).Contains(subject)).ToArray();
                Assert.True(batches.Length > 1);
                Assert.All(batches, f => Assert.True(File.ReadAllLines(f)[2].Split(',').Length <= 501));
            }
            finally
            {
                foreach (string name in names)
                {
                    store.Mailman.DeleteDomain(name, true);
                    store.RemoveSpooled("@" + name);
                }
            }
        }

        [Fact]
        public void SendMessageLeavesHeaderAndMessageInTheSpool()
        {
            string spool = store.Mailman.settings.PathSettings.spoolPath;
            string to = "usersettings-spool@remote.test";
            string text = "From: alice@" + ServerStore.Domain + "\r\nTo: " + to + "\r\nSubject: hi\r\n\r\nbody\r\n";

            new Mail().SendMessage(session, "alice@" + ServerStore.Domain, new[] { to }, text);

            string hdr = Directory.GetFiles(spool, "*.hdr", SearchOption.AllDirectories)
                .FirstOrDefault(f => File.ReadAllText(f).Contains(to));
            try
            {
                Assert.NotNull(hdr);
                string[] lines = File.ReadAllLines(hdr);
                Assert.Equal("alice@" + ServerStore.Domain, lines[1]);
                Assert.Equal("auth: alice@" + ServerStore.Domain, lines[3]);
                Assert.Equal(text, File.ReadAllText(Path.ChangeExtension(hdr, ".eml")));
            }
            finally
            {
                if (hdr != null)
                {
                    File.Delete(hdr);
                    File.Delete(Path.ChangeExtension(hdr, ".eml"));
                }
            }
        }
    }
}
