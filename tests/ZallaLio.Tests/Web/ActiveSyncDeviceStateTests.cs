using System.Collections.Generic;
using EvbeDex.ActiveSync;
using EvbeDex.ActiveSync.Storage;
using EvbeDex.ZallaLio.Remoting;
using ZallaLio.Tests.Servers;
using Xunit;

namespace ZallaLio.Tests.Web
{
    [Collection("Servers")]
    public class ActiveSyncDeviceStateTests
    {
        private readonly string session = global::EvbeDex.ZallaLio.Remoting.EmailReports.RemoteWrapper.passStr;
        private readonly ServerStore store;

        public ActiveSyncDeviceStateTests(ServerStore store)
        {
            this.store = store;
        }

        [Fact]
        public void DeviceSyncStateIsKeptAndReadBackByTheWeb()
        {
            Mail mail = new Mail();
            ActiveSyncDevice device = mail.GetActiveSyncDevice(session, ServerStore.Domain, "paul", "tablet-9");
            device.Folders.Add(new ActiveSyncFolder { Path = "Inbox", ServerId = "1", SyncKey = "k1", Type = FolderType.UserMailInbox });
            device.MappedSyncItems["1"] = new List<SyncMetaItem> { new SyncMetaItem { itemGuid = "17", serverId = "17", collectionId = "1", lastUpdateUtc = 5 } };
            device.Options["1"] = new SyncOptions { FilterType = FilterType.ThreeDays, Conflict = true };
            device.Options["1"].BodyPreferences[BodyType.HTML] = new BodyPreference { Type = BodyType.HTML, TruncationSize = 5120 };
            device.LastSyncCollections = new List<SyncCollection> { new SyncCollection { CollectionId = "1", SyncKey = "k1" } };
            mail.SetActiveSyncDevice(session, ServerStore.Domain, "paul", "tablet-9", device);

            ActiveSyncDevice stored = mail.GetActiveSyncDevice(session, ServerStore.Domain, "paul", "tablet-9");
            Assert.Equal(5, stored.MappedSyncItems["1"][0].lastUpdateUtc);
            Assert.Equal(5120, stored.Options["1"].BodyPreferences[BodyType.HTML].TruncationSize);
            Assert.Equal("k1", stored.LastSyncCollections[0].SyncKey);

            // The web reads a mirrored device straight from the mailbox directory the service gave.
            ActiveSyncDevice mirror = new ActiveSyncDevice(stored.DevicePath, "tablet-9", false);
            Assert.Equal(FolderType.UserMailInbox, mirror.Folders[0].Type);
            Assert.Contains(ActiveSyncDevice.GetAllDevices(stored.DevicePath), d => d.DeviceId == "tablet-9");
            Assert.Empty(new ActiveSyncDevice(stored.DevicePath, "tablet-9", true).Folders);

            mail.DeleteActiveSyncDevice(session, ServerStore.Domain, "paul", "tablet-9");
        }

        [Fact]
        public void LongtermPingAnswersEveryChangeAndEndsWhenDeregistered()
        {
            Mail mail = new Mail();
            string email = "carol@" + ServerStore.Domain;
            mail.GetActiveSyncPingResponses(session);
            mail.RegisterActiveSyncPingRequest(session, new LongtermPingRequest { EmailAddress = email, ExpirationSeconds = 600, RequestGuid = "long-1", Folders = new[] { new ActiveSyncFolder { Path = "*" } } });

            store.AddInboxMessage("carol", "First", "body");
            Assert.IsType<LongtermPingResponse>(Assert.Single(mail.GetActiveSyncPingResponses(session), r => r.PingGuid == "long-1"));
            store.AddInboxMessage("carol", "Second", "body");
            Assert.Single(mail.GetActiveSyncPingResponses(session), r => r.PingGuid == "long-1");

            mail.DeRegisterActiveSyncPingRequest(session, "long-1");
            store.AddInboxMessage("carol", "Third", "body");
            Assert.DoesNotContain(mail.GetActiveSyncPingResponses(session), r => r.PingGuid == "long-1");
        }

        [Fact]
        public void CompressedRtfFromADeviceIsReadBack()
        {
            // The example of MS-OXRTFCP 3.1.1: "{\rtf1\ansi\ansicpg1252\pard hello world}\r\n".
            byte[] compressed =
            {
                0x2d, 0x00, 0x00, 0x00, 0x2b, 0x00, 0x00, 0x00, 0x4c, 0x5a, 0x46, 0x75, 0xf1, 0xc5, 0xc7, 0xa7,
                0x03, 0x00, 0x0a, 0x00, 0x72, 0x63, 0x70, 0x67, 0x31, 0x32, 0x35, 0x42, 0x32, 0x0a, 0xf3, 0x20,
                0x68, 0x65, 0x6c, 0x09, 0x00, 0x20, 0x62, 0x77, 0x05, 0xb0, 0x6c, 0x64, 0x7d, 0x0a, 0x80, 0x0f, 0xa0
            };
            string rtf = global::EvbeDex.ActiveSync.Converters.CompressedRTFConverter.DecompressRTFB64(System.Convert.ToBase64String(compressed));
            Assert.Equal("{\\rtf1\\ansi\\ansicpg1252\\pard hello world}\r\n", rtf);
        }

        [Fact]
        public void CalendarTimeZoneIsTheWindowsStructure()
        {
            global::EvbeDex.ActiveSync.TimeZone zone = new global::EvbeDex.ActiveSync.TimeZone { Bias = 300, StandardName = "EST", DaylightBias = -60 };
            zone.DaylightDate.month = 3;
            zone.DaylightDate.day = 2;
            byte[] bytes = System.Convert.FromBase64String(zone.ToB64String());
            Assert.Equal(172, bytes.Length);
            Assert.Equal(300, System.BitConverter.ToInt32(bytes, 0));
            Assert.Equal("EST", System.Text.Encoding.Unicode.GetString(bytes, 4, 64).TrimEnd('\0'));
            Assert.Equal(3, System.BitConverter.ToInt16(bytes, 4 + 64 + 16 + 4 + 64 + 2));
            Assert.Equal(-60, System.BitConverter.ToInt32(bytes, 168));
        }

        [Fact]
        public void WbXmlReadsAndWritesTheProtocolsTokens()
        {
            // A device's first FolderSync (MS-ASWBXML example): <FolderSync><SyncKey>0</SyncKey></FolderSync>.
            byte[] request = { 0x03, 0x01, 0x6A, 0x00, 0x00, 0x07, 0x56, 0x52, 0x03, 0x30, 0x00, 0x01, 0x01 };
            string xml = new WbXmlParser().Parse(request);
            Assert.Equal("<FolderSync xmlns=\"FolderHierarchy\"><SyncKey>0</SyncKey></FolderSync>", xml);
            Assert.Equal(request, new WbXmlWriter().Write(xml));

            // A reply across code pages, with an empty element and indentation as the commands write it.
            string reply = "<Sync xmlns=\"AirSync\">\r\n  <Collections>\r\n    <Collection>\r\n      <MoreAvailable />\r\n      <ApplicationData>\r\n        <Subject xmlns=\"Email\">Hi</Subject>\r\n        <Body xmlns=\"AirSyncBase\"><Type>1</Type></Body>\r\n      </ApplicationData>\r\n    </Collection>\r\n  </Collections>\r\n</Sync>";
            byte[] wbxml = new WbXmlWriter().Write(reply);
            Assert.Equal(new byte[] { 0x03, 0x01, 0x6A, 0x00, 0x45, 0x5C, 0x4F, 0x14, 0x5D, 0x00, 0x02, 0x54, 0x03, 0x48, 0x69, 0x00, 0x01,
                0x00, 0x11, 0x4A, 0x46, 0x03, 0x31, 0x00, 0x01, 0x01, 0x01, 0x01, 0x01, 0x01 }, wbxml);
            Assert.Contains("<Subject xmlns=\"Email\">Hi</Subject>", new WbXmlParser().Parse(wbxml));
        }
    }
}
