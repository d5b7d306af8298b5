using System;
using System.Linq;
using EvbeDex.Common;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.Remoting;
using ZallaLio.RemoteInterface.Sharing;
using global::ZallaLio.Config.SmtpAccount;
using ZallaLio.Tests.Relay;
using ZallaLio.Tests.Servers;
using Xunit;
using RSSData = ZallaLio.RemoteInterface.DataClasses.RSSData;
using RSSFeedData = ZallaLio.RemoteInterface.DataClasses.RSSFeedData;
using ZallaLio.RemoteInterface.DataClasses;

namespace ZallaLio.Tests.Remoting
{
    [Collection("Servers")]
    public class MailStoresTests
    {
        private readonly ServerStore store;
        private readonly string session = global::EvbeDex.ZallaLio.Remoting.EmailReports.RemoteWrapper.passStr;

        public MailStoresTests(ServerStore store)
        {
            this.store = store;
        }

        private UserData Data(string user)
        {
            return new UserData { userName = user, domain = ServerStore.Domain, sessionStr = session };
        }

        // A fresh User over the same directory: what a restarted service reads.
        private User Reloaded(string user)
        {
            User stored;
            Assert.True(store.Mailman.GetUser(user + "@" + ServerStore.Domain, out stored));
            User reloaded = new User(stored.MailboxPath, user, ServerStore.Domain);
            reloaded.Load();
            return reloaded;
        }

        [Fact]
        public void NotesAreAddedUpdatedAndRemovedInTheUsersNotesFile()
        {
            string email = "carol@" + ServerStore.Domain;
            Mail mail = new Mail();
            NoteData note = new NoteData { text = "first", color = "yellow", Categories = new[] { "Work" } };

            mail.AddNote(session, email, note);
            Assert.NotEqual("", note.guid);
            NoteData back = mail.GetNote(session, email, note.guid);
            back.text = "second";
            mail.UpdateNote(session, email, back);

            Assert.Equal("second", Reloaded("carol").GetNotes("default").GetNote(note.guid).text);
            Assert.Equal(new[] { "Work" }, mail.GetNotes(session, email).Single(n => n.guid == note.guid).Categories);

            mail.RemoveNote(session, email, note.guid);
            Assert.Throws<ArgumentException>(() => mail.GetNote(session, email, note.guid));
        }

        [Fact]
        public void ReportsAreKeptPerUser()
        {
            string email = "ivy@" + ServerStore.Domain;
            Mail mail = new Mail();
            CustomReport custom = new CustomReport { name = "Mine", reportItems = new[] { new CustomReportItem { idReport = "r1", rowsToShow = 5 } } };

            mail.AddCustomReport(session, email, custom);
            mail.AddFavoriteReport(session, email, new FavoriteReport { id = "fav1", name = "Fav", idReport = "r2" });
            try
            {
                CustomReport back = mail.GetCustomReport(session, email, custom.id);
                Assert.Equal(5, back.reportItems.Single().rowsToShow);
                Assert.Empty(mail.GetCustomReports(session, "bob@" + ServerStore.Domain));

                back.name = "Renamed";
                mail.UpdateCustomReport(session, email, back);
                Assert.Equal("Renamed", mail.GetCustomReports(session, email).Single().name);
                Assert.Equal("r2", mail.GetFavoriteReport(session, email, "FAV1").idReport);
            }
            finally
            {
                mail.RemoveCustomReport(session, email, custom.id);
                mail.RemoveFavoriteReport(session, email, "fav1");
            }
            Assert.Throws<Exception>(() => mail.GetCustomReport(session, email, custom.id));
            Assert.Empty(mail.GetFavoriteReports(session, email));
        }

        [Fact]
        public void AddressBookKeepsContactsGroupsAndFavoritesOnDisk()
        {
            string email = "paul@" + ServerStore.Domain;
            Mail mail = new Mail();
            ContactData ann = new ContactData { FirstName = "Ann", DisplayAs = "Ann", email = "ann@remote.test", categories = new[] { "Friends" } };
            ContactData bo = new ContactData { FirstName = "Bo", DisplayAs = "Bo", busCity = "Oslo" };
            ContactGroupData group = new ContactGroupData { Name = "Team", ContactIDs = new[] { ann.guid, bo.guid } };
            ContactGroupData favorites = new ContactGroupData { ContactIDs = new[] { bo.guid } };
            try
            {
                mail.SetAddressBook(session, email, new[] { ann, bo }, new[] { group }, favorites);
                mail.DeleteContactFromAddressBook(session, email, ann.guid);

                Assert.Equal("Oslo", Reloaded("paul").AddressBook.GetContact(bo.guid).CompanyCity);
                ContactData[] contacts;
                ContactGroupData[] groups;
                ContactGroupData favs;
                mail.GetAddressBook(session, email, out contacts, out groups, out favs);
                Assert.Equal(new[] { bo.guid }, groups.Single().ContactIDs);
                Assert.Equal(new[] { bo.guid }, favs.ContactIDs);

                mail.AddContactToAddressBook(session, email, ann);
                int count;
                mail.GetAddressBook(session, email, out contacts, out groups, out favs, 0, -1, "friends", out count);
                Assert.Equal(1, count);
                Assert.Equal("ann@remote.test", contacts.Single().email);
            }
            finally
            {
                mail.SetAddressBook(session, email, new ContactData[0], new ContactGroupData[0], new ContactGroupData());
            }
        }

        [Fact]
        public void RssFeedsOfTheUserAndTheServerAreSaved()
        {
            Mail mail = new Mail();
            RSSData data = mail.GetRSSFeeds(session, ServerStore.Domain, "bob");
            data.Feeds.Add(new RSSFeedData { UID = "1", Name = "News", Data = "http://news.test/rss", Folder = "Daily" });
            mail.UpdateRSSFeeds(session, ServerStore.Domain, "bob", data);
            RSSData main = mail.GetMainRSSFeeds();
            main.Feeds.Add(new RSSFeedData { UID = "1", Name = "News", Data = "http://news.test/rss", LastRefreshed = "1" });
            mail.UpdateMainRSSFeeds(main);
            try
            {
                RSSFeedData feed = (RSSFeedData)mail.GetRSSFeeds(session, ServerStore.Domain, "bob").Feeds[0];
                Assert.Equal("Daily", feed.Folder);
                Assert.Equal("1", ((RSSFeedData)mail.GetMainRSSFeeds().Feeds[0]).LastRefreshed);
            }
            finally
            {
                mail.UpdateRSSFeeds(session, ServerStore.Domain, "bob", new RSSData());
                mail.UpdateMainRSSFeeds(new RSSData());
            }
        }

        [Fact]
        public void SharedNotesCanBeConnectedToUntilTheShareIsRemoved()
        {
            Mail mail = new Mail();
            UserData alice = Data("alice"), bob = Data("bob");
            try
            {
                Assert.Null(mail.GetAvailableShare(bob, "alice", SharingItem.Notes, ""));
                mail.ShareItem(alice, SharingItem.Notes, "", new[] { new ShareUser { User = "bob", Access = ShareAccess.Read } });

                Assert.True(mail.IsItemShared(alice, SharingItem.Notes, ""));
                Assert.Equal(ShareAccess.Read, mail.GetShareUser(alice, SharingItem.Notes, "", "bob", false).Access);
                ShareConnectorData available = mail.GetSharesAvailableToUser(bob).Single(s => s.OwnerUsername == "alice");
                Assert.False(available.Mapped);
                available.FriendlyName = "Alice's notes";
                Assert.True(mail.ConnectToShare(bob, available));
                ShareConnectorData connected = mail.GetUsersShareConnectors(session, bob.EmailAddress).Single();
                Assert.Equal("Alice's notes", connected.FriendlyName);
                Assert.Equal(ShareAccess.Read, connected.Access);

                mail.RemoveShareuserFromShare(alice, SharingItem.Notes, "", false, "bob");
                Assert.Empty(mail.GetShareUsers(alice, SharingItem.Notes, ""));
                Assert.Equal(ShareAccess.None, mail.GetUsersShareConnectors(session, bob.EmailAddress).Single().Access);
                Assert.False(mail.ConnectToShare(bob, available));
            }
            finally
            {
                mail.RemoveShareuserFromShare(alice, SharingItem.Notes, "", false, "bob");
                mail.DisconnectFromShare(bob, "alice", SharingItem.Notes, "");
            }
            Assert.Empty(Reloaded("bob").ShareConnectors);
        }

        [Fact]
        public void CredentialsChangeOnlyWithTheCurrentLogin()
        {
            Mail mail = new Mail();
            global::ZallaLio.Config.SystemAdminSettings admin = store.Mailman.settings.SysAdminSettings;
            string oldName = admin.sysAdminUserName, oldPassword = admin.sysAdminPassword;
            // What the web does: the helper is seeded from the characters of the key.
            Credential cred = mail.GetCredentials();
            Random rnd = new Random(new string(Convert.FromBase64String(cred.encryptStr).Select(b => (char)b).ToArray()).GetHashCode());
            CryptographyHelper helper = new CryptographyHelper(CryptographyHelper.Method.ModifiedBlock);
            helper.SetKey(ref rnd);
            Func<string, byte[]> encode = s => helper.Encode(s.Select(c => (byte)c).ToArray());
            try
            {
                Assert.Equal(oldName, new string(helper.Decode(cred.name.Select(c => (byte)c).ToArray()).Select(b => (char)b).ToArray()));
                Assert.False(mail.ChangeCredentials(cred.encryptStr, encode(oldName), encode("wrong" + oldPassword), encode("root"), encode("pw")));
                Assert.Equal(oldName, admin.sysAdminUserName);

                Assert.True(mail.ChangeCredentials(cred.encryptStr, encode(oldName), encode(oldPassword), encode("root"), encode("pw")));
                Assert.Equal("root", admin.sysAdminUserName);
                Assert.Equal("pw", admin.sysAdminPassword);
            }
            finally
            {
                admin.sysAdminUserName = oldName;
                admin.sysAdminPassword = oldPassword;
                store.Mailman.settings.Save();
            }
        }

        [Fact]
        public void SmtpAccountTestWalksTheServersSession()
        {
            Mail mail = new Mail();
            using (ScriptedServer server = new ScriptedServer("220 smtp.test ready", line => line.StartsWith("QUIT") ? "221 bye" : "250 ok"))
            {
                SmtpAccountTestResult result = mail.TestSmtpAccount(session, new SmtpAccountConfig { address = "127.0.0.1", port = server.Port });
                Assert.Equal(SmtpTestResults.Success, result.result);
                Assert.True(result.success);
                Assert.True(server.Received.Any(l => l.StartsWith("EHLO") || l.StartsWith("HELO")));
            }

            SmtpAccountTestResult refused = mail.TestSmtpAccount(session, new SmtpAccountConfig { address = "127.0.0.1", port = ServerStore.FreePort() });
            Assert.False(refused.success);
            Assert.Equal(SmtpTestResults.FailedToConnect, refused.result);
        }
    }
}
