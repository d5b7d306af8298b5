using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.Remoting;
using ZallaLio.Tests.Servers;
using Xunit;
using ZallaLio.RemoteInterface.DataClasses;
using ZallaLio.Config.Exceptions;

namespace ZallaLio.Tests.Remoting
{
    [Collection("Servers")]
    public class MailDomainsTests
    {
        private readonly string session = global::EvbeDex.ZallaLio.Remoting.EmailReports.RemoteWrapper.passStr;

        public MailDomainsTests(ServerStore store)
        {
        }

        [Fact]
        public void AliasIsFoundAndListedUntilDeleted()
        {
            Mail mail = new Mail();
            string[] targets = { "alice@" + ServerStore.Domain, "bob@" + ServerStore.Domain };
            try
            {
                mail.AddAlias(session, ServerStore.Domain, new AliasData("domains-sales", targets, true));

                AliasData back = mail.GetAlias(session, ServerStore.Domain, "domains-sales");
                Assert.Equal("domains-sales", back.name);
                Assert.Equal(targets, back.aliasTargetList);
                Assert.True(back.bypassGreylist);
                Assert.Contains("domains-sales", mail.GetAliasList(session, ServerStore.Domain).ToArray());
            }
            finally
            {
                mail.DeleteAlias(session, ServerStore.Domain, "domains-sales");
            }
            Assert.Same(AliasData.Empty, mail.GetAlias(session, ServerStore.Domain, "domains-sales"));
            Assert.DoesNotContain("domains-sales", mail.GetAliasList(session, ServerStore.Domain).ToArray());
        }

        [Fact]
        public void AliasCannotTakeAUsersName()
        {
            Assert.Throws<NameInUseException>(() =>
                new Mail().AddAlias(session, ServerStore.Domain, new AliasData("carol", new[] { "bob@" + ServerStore.Domain }, false)));
        }

        [Fact]
        public void CallsWithoutAValidSessionAreRefused()
        {
            Assert.Throws<SessionTimeOutException>(() => new Mail().GetAliasList("no-such-session", ServerStore.Domain));
        }
    }
}
