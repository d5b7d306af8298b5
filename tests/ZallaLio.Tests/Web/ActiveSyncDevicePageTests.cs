using EvbeDex.ActiveSync.Storage;
using global::EvbeDex.ZallaLio.Remoting;
using Xunit;
using ZallaLio.Common.RemoteInterface.DataClasses.ActiveSync;
using ZallaLio.Tests.Servers;

namespace ZallaLio.Tests.Web
{
    [Collection("Servers")]
    public class ActiveSyncDevicePageTests
    {
        private readonly string session = global::EvbeDex.ZallaLio.Remoting.EmailReports.RemoteWrapper.passStr;

        public ActiveSyncDevicePageTests(ServerStore store)
        {
        }

        [Fact]
        public void ActiveSyncDevicePageRenamesOnlyAStoredDevice()
        {
            // frmActiveSync shows a device of the user and saves the name the user gives it.
            Mail mail = new Mail();
            Assert.Null(mail.ActiveSyncGetDevice(session, ServerStore.Domain, "carol", "tablet-9"));

            ActiveSyncDevice device = mail.GetActiveSyncDevice(session, ServerStore.Domain, "carol", "tablet-9");
            device.Name = "Tablet";
            device.UserAgent = "Agent/1";
            mail.SetActiveSyncDevice(session, ServerStore.Domain, "carol", "tablet-9", device);

            EasDeviceInformation info = mail.ActiveSyncGetDevice(session, ServerStore.Domain, "carol", "tablet-9");
            Assert.Equal("Tablet", info.Name);
            Assert.Equal("", info.FriendlyName);
            info.FriendlyName = "Work tablet";
            mail.ActiveSyncSetDevice(session, ServerStore.Domain, "carol", "tablet-9", info);

            EasDeviceInformation renamed = mail.ActiveSyncGetDevice(session, ServerStore.Domain, "carol", "tablet-9");
            Assert.Equal("Work tablet", renamed.FriendlyName);
            Assert.Equal("Agent/1", renamed.UserAgent);

            // A device the user never synced is not created by a rename.
            mail.ActiveSyncSetDevice(session, ServerStore.Domain, "carol", "ghost", info);
            Assert.Null(mail.ActiveSyncGetDevice(session, ServerStore.Domain, "carol", "ghost"));
            mail.DeleteActiveSyncDevice(session, ServerStore.Domain, "carol", "tablet-9");
        }
    }
}
