using System.IO;
using System.Linq;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.Remoting;
using ZallaLio.Config.MailingLists;
using ZallaLio.RemoteInterface.DataClasses;
using ZallaLio.Tests.Servers;
using Xunit;
using WebRemoteWrapper = RenbeRix.HelperClasses.RemoteWrapper;

namespace ZallaLio.Tests.Remoting
{
    // The web interface's calls of the list settings and publish-domain-defaults pages, over the
    // service's remoting hosted in this process by the remote mail tests.
    [Collection("Servers")]
    public class ListNamesAndPublishedDefaultsTests
    {
        private readonly string pass = global::EvbeDex.ZallaLio.Remoting.EmailReports.RemoteWrapper.passStr;
        private readonly UserData admin;
        private readonly Domain domain;

        public ListNamesAndPublishedDefaultsTests(ServerStore store)
        {
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(RemoteMailTests).TypeHandle);
            admin = new UserData { SessionStr = pass };
            Assert.True(store.Mailman.GetDomain(ServerStore.Domain, out domain));
        }

        [Fact]
        public void TakenOrReservedListNameReachesThePageAsItsExceptionAndAddsNoList()
        {
            Mail mail = new Mail();
            domain.settings.showListMenu = true; // the store checks list names of a domain that shows lists
            WebRemoteWrapper.AddMailList(admin, ServerStore.Domain, new MailingList { ListAddress = "lnnews", ModeratorAddress = "carol" });
            try
            {
                Assert.Throws<NameInUseException>(() => WebRemoteWrapper.AddMailList(admin, ServerStore.Domain, new MailingList { ListAddress = "lnnews", ModeratorAddress = "carol" }));
                Assert.Throws<NameReservedException>(() => WebRemoteWrapper.AddMailList(admin, ServerStore.Domain, new MailingList { ListAddress = "_other", ModeratorAddress = "carol" }));
                Assert.Single(mail.GetMailLists(pass, ServerStore.Domain, "", true), l => l.ListAddress == "lnnews");
            }
            finally
            {
                mail.DeleteMailListByName(pass, ServerStore.Domain, "lnnews");
                domain.settings.showListMenu = false;
            }
        }

        [Fact]
        public void PublishedFileStorageAndGoogleDriveReachTheDomainsConfig()
        {
            string config = Path.Combine(domain.Path, "domainConfig.xml");
            foreach (bool on in new[] { true, false })
            {
                ServerStore.WaitUntil(() =>
                {
                    bool saved = Saved(config, "<enableFileStorage>" + on + "<") && Saved(config, "<enableGoogleDriveIntegration>" + on + "<");
                    // A call made while an earlier update's worker is still alive is dropped without a word: it is made again.
                    if (!saved && !GlobalUpdater.GetGlobalUpdateStatus().isRunning)
                        WebRemoteWrapper.UpdateAllDomainSettings(admin, new[] { new GlobalUpdate(GlobalUpdateFieldType.EnableFileStorageMenu, on), new GlobalUpdate(GlobalUpdateFieldType.EnableGoogleDriveIntegration, on) });
                    return saved && !GlobalUpdater.GetGlobalUpdateStatus().isRunning;
                });
                Assert.True(domain.settings.enableFileStorage == on && domain.settings.enableGoogleDriveIntegration == on);
            }
        }

        private static bool Saved(string file, string text)
        {
            try { return File.ReadAllText(file).Contains(text); }
            catch (IOException) { return false; }
        }
    }
}
