using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using EvbeDex.ActiveSync;
using EvbeDex.ActiveSync.Storage;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.Remoting;
using ZallaLio.Tests.Servers;
using Xunit;
using ServerType = ZallaLio.RemoteInterface.DataClasses.ServerType;
using SyncMLDevice = ZallaLio.RemoteInterface.DataClasses.SyncMLDevice;
using ZallaLio.RemoteInterface.DataClasses;
using ZallaLio.RemoteInterface.FileStorage;
using ZallaLio.Config.Exceptions;

namespace ZallaLio.Tests.Remoting
{
    [Collection("Servers")]
    public class MailDevicesTests
    {
        private readonly string session = global::EvbeDex.ZallaLio.Remoting.EmailReports.RemoteWrapper.passStr;
        private readonly ServerStore store;

        public MailDevicesTests(ServerStore store)
        {
            this.store = store;
        }

        [Fact]
        public void ActiveSyncDeviceIsStoredBesideTheUserAndRemoved()
        {
            Mail mail = new Mail();
            ActiveSyncDevice device = mail.GetActiveSyncDevice(session, ServerStore.Domain, "carol", "phone/1");
            Assert.Equal("phone/1", device.DeviceId);
            device.Name = "SmartPhone";
            device.Folders.Add(new ActiveSyncFolder { Path = "Inbox", ServerId = "1", SyncKey = "7" });
            mail.SetActiveSyncDevice(session, ServerStore.Domain, "carol", "phone/1", device);

            ActiveSyncDevice stored = Assert.Single(mail.GetActiveSyncDevices(session, ServerStore.Domain, "carol"));
            Assert.Equal("SmartPhone", stored.Name);
            Assert.Equal("7", mail.GetActiveSyncDevice(session, ServerStore.Domain, "carol", "phone/1").Folders[0].SyncKey);

            mail.DeleteActiveSyncDevice(session, ServerStore.Domain, "carol", "phone/1");
            Assert.Empty(mail.GetActiveSyncDevices(session, ServerStore.Domain, "carol"));
            Assert.Throws<ArgumentException>(() => mail.GetActiveSyncDevice(session, ServerStore.Domain, "nobody", "phone/1"));
            Assert.Throws<SessionTimeOutException>(() => mail.GetActiveSyncDevices("not-a-session", ServerStore.Domain, "carol"));
        }

        [Fact]
        public void SyncMLDeviceKeepsItsAnchorsAndMappings()
        {
            Mail mail = new Mail();
            SyncMLDevice device = mail.GetSyncMLDevice(session, ServerStore.Domain, "carol", "sync-1");
            device.Name = "Organizer";
            device.CalSyncAnchor = "42";
            device.AddMapping("server-guid", "device-guid", global::EvbeDex.Common.GuidType.contacts);
            mail.SetSyncMLDevice(session, ServerStore.Domain, "carol", "sync-1", device);

            SyncMLDevice stored = Assert.Single(mail.GetSyncMLDevices(session, ServerStore.Domain, "carol"));
            Assert.Equal("sync-1", stored.DeviceID);
            Assert.Equal("Organizer", stored.Name);
            Assert.Equal("42", stored.CalSyncAnchor);
            Assert.Equal("device-guid", stored.GetDeviceGuid("server-guid"));

            mail.DeleteSyncMLDevice(session, ServerStore.Domain, "carol", "sync-1");
            Assert.Empty(mail.GetSyncMLDevices(session, ServerStore.Domain, "carol"));
        }

        [Fact]
        public void SyncLookupGuidFindsItsUser()
        {
            Mail mail = new Mail();
            User user;
            Assert.True(store.Mailman.GetUser("ivy@" + ServerStore.Domain, out user));

            Assert.Equal("ivy@" + ServerStore.Domain, mail.GetUserFromSyncLookupGuid(user.Guid.ToUpperInvariant()).EmailAddress);
            Assert.Null(mail.GetUserFromSyncLookupGuid(Guid.NewGuid().ToString()));
        }

        [Fact]
        public void PingIsAnsweredOnceWhenItsFolderReceivesMail()
        {
            Mail mail = new Mail();
            string email = "carol@" + ServerStore.Domain;
            mail.GetActiveSyncPingResponses(session);
            mail.RegisterActiveSyncPingRequest(session, new PingRequest { EmailAddress = email, ExpirationSeconds = 60, RequestGuid = "ping-1", Folders = new[] { new ActiveSyncFolder { Path = "\\Inbox" } } });
            Assert.DoesNotContain(mail.GetActiveSyncPingResponses(session), r => r.PingGuid == "ping-1");

            store.AddInboxMessage("carol", "Ping me", "body");
            PingResponse response = Assert.Single(mail.GetActiveSyncPingResponses(session), r => r.PingGuid == "ping-1");
            Assert.Equal(email, response.EmailAddress);

            store.AddInboxMessage("carol", "Again", "body");
            Assert.DoesNotContain(mail.GetActiveSyncPingResponses(session), r => r.PingGuid == "ping-1");
        }

        [Fact]
        public void ActiveSyncListsTheFolderWithinTheFilter()
        {
            Mail mail = new Mail();
            store.AddInboxMessage("carol", "Listed for sync", "body");
            uint lastFilteredUid;

            List<EmailMessageInfo> all = mail.GetEmailMessagesForActiveSync(session, "carol@" + ServerStore.Domain, new ActiveSyncFolder { Path = "Inbox" }, FilterType.All, out lastFilteredUid);
            EmailMessageInfo message = Assert.Single(all, m => m.subject == "Listed for sync");
            Assert.Equal(0u, lastFilteredUid);

            List<EmailMessageInfo> recent = mail.GetEmailMessagesForActiveSync(session, "carol@" + ServerStore.Domain, new ActiveSyncFolder { Path = "Inbox" }, FilterType.LastDay, out lastFilteredUid);
            Assert.Contains(recent, m => m.uid == message.uid);
            Assert.True(lastFilteredUid <= message.uid);
        }

        [Fact]
        public void TemporarilyBlockedIPIsListedAndUnblocked()
        {
            Mail mail = new Mail();
            AccessManager previous = store.Mailman.settings.AccessManagers_Pop;
            TemporaryIPBlocking rule = new TemporaryIPBlocking();
            rule.tempBlockConnectionThreshold = 2;
            rule.tempBlockPeriod = 10;
            rule.tempBlockWatchPeriod = 10;
            rule.description = "three in ten minutes";
            store.Mailman.settings.AccessManagers_Pop = new AccessManager(new[] { rule }, new List<IPAccess>());
            try
            {
                AccessManager manager = store.Mailman.settings.AccessManagers_Pop;
                for (int i = 0; i < 3; i++)
                    manager.IsBlackListed("127.0.0.77");

                IpBlockInfo block = Assert.Single(mail.GetCurrentlyBlockedIPs(session, ServerType.Pop));
                Assert.Equal("127.0.0.77", block.IP);
                Assert.Equal(IpBlockInfo.BlockTypes.DenialOfService, block.BlockType);
                Assert.Equal("three in ten minutes", block.RuleDescription);
                Assert.Empty(mail.GetCurrentlyBlockedIPs(session, ServerType.Imap));

                mail.UnblockIP(session, "127.0.0.77", ServerType.Pop);
                Assert.Empty(mail.GetCurrentlyBlockedIPs(session, ServerType.Pop));
                Assert.False(manager.IsBlackListedNoIncrement("127.0.0.77"));
            }
            finally
            {
                store.Mailman.settings.AccessManagers_Pop = previous;
            }
        }

        [Fact]
        public void LdapGroupsAreKeptWithTheirDomains()
        {
            Mail mail = new Mail();
            bool anonymous = mail.LDAP_IsAnonymousAccessEnabled();
            mail.LDAP_AddGroup(new LDAP_Group("group-1", "Partners", "pw", new[] { ServerStore.Domain }, "shared book"));
            try
            {
                Assert.True(mail.LDAP_DoesGroupExist("PARTNERS"));
                Assert.Equal("Partners", Assert.Single(mail.LDAP_GetGroups(ServerStore.Domain)).Name);
                Assert.Empty(mail.LDAP_GetOtherGroups(ServerStore.Domain));
                Assert.Equal("shared book", mail.LDAP_GetGroup("group-1").Comment);
                Assert.NotNull(store.Mailman.LDAP_Config.GetGroupByName("partners"));

                mail.LDAP_SetAnonymousAccess(!anonymous);
                Assert.Equal(!anonymous, mail.LDAP_IsAnonymousAccessEnabled());
            }
            finally
            {
                mail.LDAP_SetAnonymousAccess(anonymous);
                mail.LDAP_DeleteGroup("group-1");
            }
            Assert.False(mail.LDAP_DoesGroupExist("Partners"));
            Assert.Null(mail.LDAP_GetGroup("group-1"));
        }

        [Fact]
        public void FileReceiverWritesChunksIntoTheUsersFileStorage()
        {
            FileReceiver receiver = new FileReceiver();
            byte[] first = Encoding.ASCII.GetBytes("hello ");
            byte[] second = Encoding.ASCII.GetBytes("world");
            receiver.ReceiveContent(ServerStore.Domain, "carol", "/Docs/", "note.txt", false, false, new BytesSender(first), first.Length, null);
            BytesSender last = new BytesSender(second);
            receiver.ReceiveContent(ServerStore.Domain, "carol", "/Docs/", "note.txt", false, true, last, second.Length, null);

            Domain domain;
            Assert.True(store.Mailman.GetDomain(ServerStore.Domain, out domain));
            string path = Path.Combine(Path.Combine(domain.GetUserFileStorageDirectory("carol"), "Docs"), "note.txt");
            Assert.Equal("hello world", File.ReadAllText(path));
            Assert.True(last.Disposed);

            Assert.Throws<IOException>(() => receiver.ReceiveContent(ServerStore.Domain, "carol", "/Docs/", "note.txt", false, false, new BytesSender(first), first.Length, null));
            File.Delete(path);
        }

        [Fact]
        public void ExternalAccountsAnswerTheirFailures()
        {
            Mail mail = new Mail();
            string email = "carol@" + ServerStore.Domain;
            global::ZallaLio.Config.MailRetrieval.GmailAccountConfig gmail = new global::ZallaLio.Config.MailRetrieval.GmailAccountConfig();
            gmail.ServerAddress = "127.0.0.1";
            gmail.ServerPort = ServerStore.FreePort();
            gmail.Username = "someone";
            gmail.Password = "pw";

            Assert.False(mail.TestGmailWebServiceConnection(session, email, gmail));
            Assert.False(mail.TestExchangeWebServiceConnection(session, email, new global::ZallaLio.Config.MailRetrieval.ExchangeAccountConfig()));
        }

        private sealed class BytesSender : IStorageFileSender
        {
            private readonly MemoryStream stream;
            public bool Disposed;

            public BytesSender(byte[] bytes)
            {
                stream = new MemoryStream(bytes);
            }

            public byte[] GetNextPortion(long portionSize)
            {
                byte[] buffer = new byte[Math.Min(portionSize, stream.Length - stream.Position)];
                stream.Read(buffer, 0, buffer.Length);
                return buffer;
            }

            public void Dispose()
            {
                Disposed = true;
            }
        }
    }
}
