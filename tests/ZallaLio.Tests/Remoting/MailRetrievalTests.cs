using System;
using System.IO;
using System.Linq;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.MailStore.MessageRetrieval;
using EvbeDex.ZallaLio.Remoting;
using ZallaLio.Tests.Servers;
using global::ZallaLio.Config.MailRetrieval;
using global::ZallaLio.Config.PopRetrieval;
using Xunit;

namespace ZallaLio.Tests.Remoting
{
    [Collection("Servers")]
    public class MailRetrievalTests
    {
        private readonly string session = global::EvbeDex.ZallaLio.Remoting.EmailReports.RemoteWrapper.passStr;
        private readonly ServerStore store;

        public MailRetrievalTests(ServerStore store)
        {
            this.store = store;
        }

        [Fact]
        public void AddedPopAccountIsStoredAndCountedForItsDomain()
        {
            Mail mail = new Mail();
            string email = "paul@" + ServerStore.Domain;
            PopAccountConfig account = new PopAccountConfig();
            account.ServerAddress = "127.0.0.1";
            account.ServerPort = 110;
            account.Username = "paul";
            account.Password = "secret";
            account.Guid = "";
            mail.AddUserPopAccount(session, email, account);
            try
            {
                PopAccountConfig[] accounts = mail.GetUsersPopAccounts(session, email);
                Assert.Single(accounts);
                Assert.NotEqual("", accounts[0].Guid);
                Assert.Equal("127.0.0.1", mail.GetUsersPopAccount(session, email, accounts[0].Guid).ServerAddress);
                Assert.Equal(1, mail.GetPopRetrievalCountForDomain(session, ServerStore.Domain));
            }
            finally
            {
                mail.RemoveUsersPopAccount(session, email, mail.GetUsersPopAccounts(session, email)[0].Guid);
            }
            Assert.Empty(mail.GetUsersPopAccounts(session, email));
            Assert.Equal(0, mail.GetPopRetrievalCountForDomain(session, ServerStore.Domain));
        }

        [Fact]
        public void TheItemsToImportOfAStoredAccountAreReadBack()
        {
            string folder = Directory.CreateDirectory(Path.Combine(store.Root, "import-items-" + Guid.NewGuid().ToString("N"))).FullName;
            User user = new User(folder, "importer", ServerStore.Domain);
            user.exchangeAccountCollection.AddExchangeAccount(new ExchangeAccountConfig { Username = "jo", Guid = Guid.NewGuid().ToString("N"), ItemsToImport = MailboxImportItem.Email | MailboxImportItem.Tasks });
            user.gmailAccountCollection.AddGmailAccount(new GmailAccountConfig { Username = "jo", Guid = Guid.NewGuid().ToString("N"), ItemsToImport = MailboxImportItem.Contacts });
            user.Save();

            User loaded = new User(folder, "importer", ServerStore.Domain);
            loaded.Load();
            Assert.Equal(MailboxImportItem.Email | MailboxImportItem.Tasks, loaded.exchangeAccountCollection.ExchangeAccounts.Single().ItemsToImport);
            Assert.Equal(MailboxImportItem.Contacts, loaded.gmailAccountCollection.GmailAccounts.Single().ItemsToImport);
        }

        [Fact]
        public void RemovingAUserWithANegativeCountTakesOnlyItsOwnCountOffTheDomain()
        {
            UserCache cache = new UserCache();
            cache.UpdateCache("paul@" + ServerStore.Domain, 2);
            cache.UpdateCache("paul@" + ServerStore.Domain, -1);
            Assert.Equal(0, cache.GetDomainRetrievalCount(ServerStore.Domain));
        }
    }
}
