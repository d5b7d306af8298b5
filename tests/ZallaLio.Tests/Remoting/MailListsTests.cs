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
        public void ReplyToListIsKeptAndAListsSubscribersArePagedWithoutAType()
        {
            Mail mail = new Mail();
            MailingList settings = NewList("mlreply");
            settings.ReplyToList = true;
            MailingList list = mail.AddMailList(session, ServerStore.Domain, settings);
            try
            {
                Assert.True(mail.GetMailListById(session, ServerStore.Domain, list.ID).ReplyToList);

                mail.AddMailListSubscribers(session, "mlreply@" + ServerStore.Domain, new[] { "pager@remote.test" }, ListSubscriberType.Subscriber);
                long total;
                var page = mail.GetPagedMailListSubscribersForGrid(session, ServerStore.Domain, 0, 10, "s.EmailAddress", list.ID, "", out total);

                Assert.Equal(1, total);
                Assert.Equal("pager@remote.test", page.Single().EmailAddress);
            }
            finally
            {
                Remove(mail, list, "pager@remote.test");
            }
        }

        [Fact]
        public void SavingASubscriberWhoseAddressIsStoredMovesTheStoredOneAndKeepsItsBounceAddress()
        {
            Mail mail = new Mail();
            MailingList first = mail.AddMailList(session, ServerStore.Domain, NewList("mlfirst"));
            MailingList second = mail.AddMailList(session, ServerStore.Domain, NewList("mlsecond"));
            try
            {
                mail.AddMailListSubscribers(session, "mlfirst@" + ServerStore.Domain, new[] { "same@remote.test" }, ListSubscriberType.Subscriber);
                ListSubscriber stored = mail.GetMailListSubscribers(session, ServerStore.Domain, "").Single(s => s.EmailAddress == "same@remote.test");

                ListSubscriber again = new ListSubscriber("same@remote.test");
                again.SubscribedLists.Add(second);
                mail.SaveMailListSubscriberWithDetails(session, ServerStore.Domain, again, ListSubscriberType.Subscriber);

                Assert.Empty(mail.GetMailListSubscribers(session, ServerStore.Domain, "mlfirst@" + ServerStore.Domain));
                Assert.Equal(new[] { "same@remote.test" }, mail.GetMailListSubscribers(session, ServerStore.Domain, "mlsecond@" + ServerStore.Domain).Select(s => s.EmailAddress).ToArray());
                Assert.Equal(stored.BounceAddress, mail.GetMailListSubscribers(session, ServerStore.Domain, "").Single(s => s.EmailAddress == "same@remote.test").BounceAddress);
            }
            finally
            {
                Remove(mail, first, "same@remote.test");
                mail.DeleteMailListById(session, ServerStore.Domain, second.ID);
            }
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
