using System.Linq;
using EvbeDex.ZallaLio.Remoting;
using ZallaLio.Config.MailingLists;
using ZallaLio.Tests.Servers;
using Xunit;

namespace ZallaLio.Tests.Remoting
{
    [Collection("Servers")]
    public class MailListsTests
    {
        private readonly string session = global::EvbeDex.ZallaLio.Remoting.EmailReports.RemoteWrapper.passStr;

        public MailListsTests(ServerStore store)
        {
        }

        private static MailingList NewList(string name)
        {
            MailingList list = new MailingList();
            list.ListAddress = name;
            list.ModeratorAddress = "carol";
            list.Description = "test list";
            return list;
        }

        // Deletes the list and the subscriber records the test made.
        private void Remove(Mail mail, MailingList list, params string[] addresses)
        {
            mail.DeleteMailListSubscribers(session, ServerStore.Domain, mail.GetMailListSubscribers(session, ServerStore.Domain, "").Where(s => addresses.Contains(s.EmailAddress)).Select(s => s.ID).ToList());
            mail.DeleteMailListById(session, ServerStore.Domain, list.ID);
        }

        [Fact]
        public void ListGetsTwoSubscribersAndListsThemBack()
        {
            Mail mail = new Mail();
            MailingList list = mail.AddMailList(session, ServerStore.Domain, NewList("mlnews"));
            try
            {
                Assert.True(list.ID > 0);
                Assert.Equal("carol@" + ServerStore.Domain, list.ModeratorAddress);
                string address = "mlnews@" + ServerStore.Domain;
                mail.AddMailListSubscribers(session, address, new[] { "one@remote.test", "two@remote.test" }, ListSubscriberType.Subscriber);

                string[] subscribers = mail.GetMailListSubscribers(session, ServerStore.Domain, address).Select(s => s.EmailAddress).OrderBy(s => s).ToArray();

                Assert.Equal(new[] { "one@remote.test", "two@remote.test" }, subscribers);
                Assert.Empty(mail.GetMailListDigestSubscribers(session, ServerStore.Domain, address));
                Assert.Contains(mail.GetMailListNames(session, ServerStore.Domain), i => i.name == "mlnews");
            }
            finally
            {
                Remove(mail, list, "one@remote.test", "two@remote.test");
            }
            Assert.DoesNotContain(mail.GetMailListNames(session, ServerStore.Domain), i => i.name == "mlnews");
            Assert.DoesNotContain(mail.GetMailListSubscribers(session, ServerStore.Domain, ""), s => s.EmailAddress == "one@remote.test");
        }

        [Fact]
        public void SetSubscribersReplacesTheSetAndNonAdminsSeeOnlyListsTheyModerate()
        {
            Mail mail = new Mail();
            MailingList list = mail.AddMailList(session, ServerStore.Domain, NewList("mlset"));
            try
            {
                string address = "mlset@" + ServerStore.Domain;
                mail.AddMailListSubscribers(session, address, new[] { "old@remote.test" }, ListSubscriberType.Subscriber);
                mail.SetMailListSubscribers(session, address, new[] { "new@remote.test" }, ListSubscriberType.Subscriber);

                Assert.Equal(new[] { "new@remote.test" }, mail.GetMailListSubscribers(session, ServerStore.Domain, address).Select(s => s.EmailAddress).ToArray());
                Assert.Contains(mail.GetMailLists(session, ServerStore.Domain, "carol", false), l => l.ID == list.ID);
                Assert.DoesNotContain(mail.GetMailLists(session, ServerStore.Domain, "bob", false), l => l.ID == list.ID);
            }
            finally
            {
                Remove(mail, list, "old@remote.test", "new@remote.test");
            }
        }
    }
}
