using global::EvbeDex.ZallaLio.Remoting;
using ZallaLio.Tests.Servers;
using Xunit;
using AutoResponder = ZallaLio.Config.UserSettings.AutoResponder;
using SyncMLDevice = ZallaLio.RemoteInterface.DataClasses.SyncMLDevice;

namespace ZallaLio.Tests.Web
{
    [Collection("Servers")]
    public class SyncMLDeviceAndAutoResponderSettingsTests
    {
        private readonly string session = global::EvbeDex.ZallaLio.Remoting.EmailReports.RemoteWrapper.passStr;

        public SyncMLDeviceAndAutoResponderSettingsTests(ServerStore store)
        {
        }

        [Fact]
        public void SyncMLDeviceKeepsTheNameTheUserGaveIt()
        {
            // frmSyncML shows FriendlyName, else the device's own Name, and saves the edited one.
            Mail mail = new Mail();
            SyncMLDevice device = mail.GetSyncMLDevice(session, ServerStore.Domain, "carol", "sync-named");
            Assert.Equal("", device.FriendlyName);
            device.Name = "Organizer";
            device.FriendlyName = "Carol's phone";
            mail.SetSyncMLDevice(session, ServerStore.Domain, "carol", "sync-named", device);

            SyncMLDevice stored = mail.GetSyncMLDevice(session, ServerStore.Domain, "carol", "sync-named");
            Assert.Equal("Carol's phone", stored.FriendlyName);
            Assert.Equal("Organizer", stored.Name);
            mail.DeleteSyncMLDevice(session, ServerStore.Domain, "carol", "sync-named");
        }

        [Fact]
        public void AutoResponderCarriesTheDirectMailOnlySetting()
        {
            // frmMyAutoResponder sends the user's "respond to direct mail only" with the responder.
            Mail mail = new Mail();
            string email = "carol@" + ServerStore.Domain;
            AutoResponder responder = new AutoResponder(true, "Away", "Back soon", false) { autoRespondOnDirectMailOnly = true };
            mail.SetUsersAutoResponseSettings(session, email, responder);
            Assert.True(mail.GetUsersAutoResponseSettings(session, email).autoRespondOnDirectMailOnly);

            responder.autoRespondOnDirectMailOnly = false;
            mail.SetUsersAutoResponseSettings(session, email, responder);
            Assert.False(mail.GetUsersAutoResponseSettings(session, email).autoRespondOnDirectMailOnly);
        }
    }
}
