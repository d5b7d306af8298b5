using System;
using System.Linq;
using EvbeDex.ZallaLio;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.Remoting;
using ZallaLio.Config.MailingLists;
using ZallaLio.Tests.Servers;
using Xunit;
using ZallaLio.RemoteInterface.DataClasses;

namespace ZallaLio.Tests.Remoting
{
    // The web interface's side: src/EvbeDex.ZallaLio.Remoting's RemoteMail and RemoteServers over tcp://127.0.0.1:17001, to
    // the objects the service's RemoteManager hosts in this process.
    [Collection("Servers")]
    public class RemoteMailTests
    {
        private readonly ServerStore store;
        private static readonly bool hosted = Host();

        private static bool Host()
        {
            RemoteManager.Start();
            RemoteMail.Connect(null);
            RemoteServers.Connect(null);
            return true;
        }

        public RemoteMailTests(ServerStore store)
        {
            this.store = store;
            Assert.True(hosted);
        }

        private static UserData Login(string email, string password)
        {
            string sessionStr = RemoteMail.InitializeSession();
            string key = "";
            foreach (byte b in Convert.FromBase64String(sessionStr))
                key += (char)b;
            return RemoteMail.Login(sessionStr, MailSessionTests.Encrypt(key, email), MailSessionTests.Encrypt(key, password), true, false);
        }

        // The login page's path: LoginHelper.DoLogin over the newer RemoteWrapper, to the hosted service.
        [Fact]
        public void WebLoginGivesTheUserAndRefusesAWrongPassword()
        {
            string email = "carol@" + ServerStore.Domain;
            UserData user = RenbeRix.HelperClasses.LoginHelper.DoLogin(email, "carol-pw", false, "");

            Assert.Equal(email, user.EmailAddress);
            Assert.Null(RenbeRix.HelperClasses.LoginHelper.DoLogin(email, "not-the-password", false, ""));
        }

        // A SOAP admin service as the web host runs it: the system admin reads a user back; a wrong
        // admin password gets the service's failure result.
        [Fact]
        public void SoapGetUserAnswersTheAdminAndRefusesAWrongPassword()
        {
            System.Web.HttpContext.Current = new System.Web.HttpContext(new System.Web.Hosting.SimpleWorkerRequest(
                "/", AppDomain.CurrentDomain.BaseDirectory, "Services/svcUserAdmin.asmx", "", new System.IO.StringWriter()));
            var service = new RenbeRix.Services.svcUserAdmin();
            var result = service.GetUser("admin", "admin", "carol@" + ServerStore.Domain);

            Assert.True(result.Result);
            Assert.Equal("carol@" + ServerStore.Domain, result.UserInfo.UserName);
            var refused = service.GetUser("admin", "wrong", "carol@" + ServerStore.Domain);
            Assert.False(refused.Result);
            Assert.Equal(-1, refused.ResultCode);
            System.Web.HttpContext.Current = null;
        }

        // The domain admin service reads the auto-responder restriction back as it was set, and a
        // value that does not parse is reported.
        [Fact]
        public void SoapDomainSettingsReadBackAsSetAndReportABadValue()
        {
            System.Web.HttpContext.Current = new System.Web.HttpContext(new System.Web.Hosting.SimpleWorkerRequest(
                "/", AppDomain.CurrentDomain.BaseDirectory, "Services/svcDomainAdmin.asmx", "", new System.IO.StringWriter()));
            var service = new RenbeRix.Services.svcDomainAdmin();
            string[] key = { "autoresponderrestriction" };
            string[] before = service.GetAllDomainsWithProperties("admin", "admin", key).Data.Single(d => d.Name == ServerStore.Domain).Properties;
            try
            {
                var set = service.SetRequestedDomainSettings("admin", "admin", ServerStore.Domain, new[] { "autoresponderrestriction=true", "maxusers=ten" });
                Assert.False(set.Result);
                Assert.Equal(-4, set.ResultCode);
                Assert.Equal(new[] { "autoresponderrestriction=True" }, service.GetAllDomainsWithProperties("admin", "admin", key).Data.Single(d => d.Name == ServerStore.Domain).Properties);
            }
            finally
            {
                service.SetRequestedDomainSettings("admin", "admin", ServerStore.Domain, before);
                System.Web.HttpContext.Current = null;
            }
        }

        // The mailing-list service's call that adds subscribers adds them to those the list has.
        [Fact]
        public void SoapAddSubscribersKeepsTheListsSubscribers()
        {
            System.Web.HttpContext.Current = new System.Web.HttpContext(new System.Web.Hosting.SimpleWorkerRequest(
                "/", AppDomain.CurrentDomain.BaseDirectory, "Services/svcMailListAdmin.asmx", "", new System.IO.StringWriter()));
            Mail mail = new Mail();
            string session = MailSessionTests.Login(mail, "admin", "admin").sessionStr;
            MailingList list = mail.AddMailList(session, ServerStore.Domain, new MailingList { ListAddress = "mlsoap", ModeratorAddress = "carol", Description = "test list" });
            string address = "mlsoap@" + ServerStore.Domain;
            try
            {
                mail.AddMailListSubscribers(session, address, new[] { "old@remote.test" }, ListSubscriberType.Subscriber);

                Assert.True(new RenbeRix.Services.svcMailListAdmin().AddSubscriber2("admin", "admin", ServerStore.Domain, "mlsoap", new[] { "new@remote.test" }).Result);
                Assert.Equal(new[] { "new@remote.test", "old@remote.test" }, mail.GetMailListSubscribers(session, ServerStore.Domain, address).Select(s => s.EmailAddress).OrderBy(s => s).ToArray());
            }
            finally
            {
                mail.DeleteMailListSubscribers(session, ServerStore.Domain, mail.GetMailListSubscribers(session, ServerStore.Domain, "").Where(s => s.EmailAddress == "old@remote.test" || s.EmailAddress == "new@remote.test").Select(s => s.ID).ToList());
                mail.DeleteMailListById(session, ServerStore.Domain, list.ID);
                System.Web.HttpContext.Current = null;
            }
        }

        // The user service's update with a blank password keeps the password and the system-admin
        // right, and a retrieval switch set on its own is saved.
        [Fact]
        public void SoapUserUpdatesKeepWhatTheCallLeavesOutAndSaveASwitchSetAlone()
        {
            System.Web.HttpContext.Current = new System.Web.HttpContext(new System.Web.Hosting.SimpleWorkerRequest(
                "/", AppDomain.CurrentDomain.BaseDirectory, "Services/svcUserAdmin.asmx", "", new System.IO.StringWriter()));
            Mail mail = new Mail();
            string session = MailSessionTests.Login(mail, "admin", "admin").sessionStr;
            string email = "keeper@" + ServerStore.Domain;
            Assert.True(store.Mailman.AddUser(ServerStore.Domain, "keeper", "Keeper-Pass-8", "Keeper Example", new SecurityFlags(true, false), false, 0, ""));
            try
            {
                var service = new RenbeRix.Services.svcUserAdmin();
#pragma warning disable 618
                var updated = service.UpdateUser("admin", "admin", email, "", "Keeper", "Example", false);
                Assert.True(updated.Result, updated.Message);
#pragma warning restore 618
                UserData user = mail.GetUser(session, email);
                Assert.Equal("Keeper-Pass-8", user.password);
                Assert.True(user.securityFlags.IsSystemAdmin);

                // The call's result is not checked: its last step, the mail settings' web cache,
                // needs the site's own host, which this bare HttpContext is not.
                Assert.False(mail.GetUser(session, email).enablePopRetrieval);
                service.SetRequestedUserSettings("admin", "admin", email, new[] { "enablepopretrieval=true" });
                Assert.True(mail.GetUser(session, email).enablePopRetrieval);
            }
            finally
            {
                store.Mailman.DeleteUser(ServerStore.Domain, "keeper");
                System.Web.HttpContext.Current = null;
            }
        }

        [Fact]
        public void UserLogsInAndReadsFoldersAndMessages()
        {
            string email = "carol@" + ServerStore.Domain;
            store.AddInboxMessage("carol", "Over remoting", "Hello from the store");

            UserData user = Login(email, "carol-pw");
            Assert.Equal(email, user.EmailAddress);

            Folder[] folders = RemoteMail.ListFolders(user.sessionStr, email, true);
            Assert.Contains(folders, f => f.Name == "Inbox");
            MessageListing listing = RemoteMail.GetMessageList(user.sessionStr, email, "Inbox");
            Assert.Contains(listing.MessageInfoList, m => m.Subject == "Over remoting");

            Assert.True(Login(email, "wrong") == UserData.Empty);
            Assert.Equal(1, RemoteServers.GetLicenseInfo().MaxDomains);
        }
    }
}
