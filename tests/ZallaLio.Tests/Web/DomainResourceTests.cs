using System;
using System.IO;
using System.Linq;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.Remoting;
using ZallaLio.RemoteInterface.DataClasses;
using ZallaLio.RemoteInterface.Sharing;
using ZallaLio.Tests.Servers;
using Xunit;

namespace ZallaLio.Tests.Web
{
    // The domain's resources (rooms, equipment) as the domain resource pages and the calendar
    // reach them through the service's Mail object.
    [Collection("Servers")]
    public class DomainResourceTests
    {
        private readonly ServerStore store;
        private readonly UserData carol = new UserData { userName = "carol", domain = ServerStore.Domain, sessionStr = global::EvbeDex.ZallaLio.Remoting.EmailReports.RemoteWrapper.passStr };

        public DomainResourceTests(ServerStore store)
        {
            this.store = store;
        }

        [Fact]
        public void ARoomIsOfferedOnlyToThoseItIsSharedWith()
        {
            Mail mail = new Mail();
            string id;
            mail.CreateDomainResource(carol, SharingItem.Calendar, " Board room ", true, out id);
            try
            {
                Assert.Empty(mail.GetRoomsAvailableToUser(carol, ServerStore.Domain));
                mail.ShareDomainResource(carol, SharingItem.Calendar, id, new[] { new ShareUser { User = "carol", Access = ShareAccess.Read } });

                ShareConnectorData room = mail.GetRoomsAvailableToUser(carol, ServerStore.Domain).Single();
                Assert.Equal(id, room.ItemID);
                Assert.Equal("Board room", room.FriendlyName);
                Assert.Equal(ServerStore.Domain, room.OwnerUsername);
                Assert.True(room.IsDomainResource);
                Assert.Equal(ShareAccess.Read, mail.GetDomainResourceShareUser(carol, ServerStore.Domain, id, "carol", false).Access);

                mail.RemoveDomainResourceShareUser(carol, ServerStore.Domain, id, false, "carol");
                Assert.Empty(mail.GetDomainResourceShares(carol, ServerStore.Domain, id));
                Assert.Empty(mail.GetRoomsAvailableToUser(carol, ServerStore.Domain));
            }
            finally
            {
                mail.DeleteDomainResource(carol, ServerStore.Domain, id);
            }
        }

        [Fact]
        public void AResourceIsKeptInTheDomainFolderUntilDeleted()
        {
            Mail mail = new Mail();
            Domain domain;
            Assert.True(store.Mailman.GetDomain(ServerStore.Domain, out domain));
            string id;
            mail.CreateDomainResource(carol, SharingItem.Calendar, "Projector", false, out id);
            mail.RenameDomainResource(carol, id, "Projector 2");
            mail.ShareDomainResource(carol, SharingItem.Calendar, id, new[] { new ShareUser { User = "carol", Access = ShareAccess.Full } });

            DomainResource stored = DomainResourceCollection.Load(domain.Path).Get(id);
            Assert.Equal("Projector 2", stored.Name);
            Assert.Equal("calendar", stored.Type);
            Assert.False(stored.IsRoom);
            // Equipment is not a room, however it is shared.
            Assert.Empty(mail.GetRoomsAvailableToUser(carol, ServerStore.Domain));

            mail.DeleteDomainResource(carol, ServerStore.Domain, id);
            Assert.Null(mail.GetDomainResource(carol, ServerStore.Domain, id));
            Assert.Null(DomainResourceCollection.Load(domain.Path).Get(id));
            Assert.False(File.Exists(Path.Combine(domain.Path, "resource_" + id + "_calendarData.xml")));
            Assert.Throws<ArgumentException>(() => mail.GetDomainResourceShares(carol, ServerStore.Domain, id));
        }
    }
}
