using System.Collections.Generic;
using global::EvbeDex.ZallaLio.MailStore;
using global::EvbeDex.ZallaLio.Remoting;
using Xunit;
using ZallaLio.Config.Messages;
using ZallaLio.RemoteInterface.DataClasses;
using ZallaLio.Tests.Servers;

namespace ZallaLio.Tests.Web
{
    [Collection("Servers")]
    public class UserDictionaryMailboxSizeAndImportanceTests
    {
        private readonly ServerStore store;
        private readonly string session = global::EvbeDex.ZallaLio.Remoting.EmailReports.RemoteWrapper.passStr;

        public UserDictionaryMailboxSizeAndImportanceTests(ServerStore store)
        {
            this.store = store;
        }

        [Fact]
        public void SpellCheckWordsAreKeptPerUserWithoutBlanksOrDuplicates()
        {
            // The spell checker page saves the user's added words and reloads them.
            string email = "carol@" + ServerStore.Domain;
            Mail mail = new Mail();
            try
            {
                Assert.Empty(mail.GetUserDictionary(session, email));
                mail.SetUserDictionary(session, email, new List<string> { "Zalla", " ", "Zalla", "Lio " });

                Assert.Equal(new[] { "Zalla", "Lio" }, mail.GetUserDictionary(session, email));
            }
            finally
            {
                mail.SetUserDictionary(session, email, new List<string>());
            }
        }

        [Fact]
        public void MailboxInformationTellsWhatTheSizeLimitLeaves()
        {
            // The upload handler refuses a file larger than what the mailbox may still take.
            string email = "carol@" + ServerStore.Domain;
            User user;
            Assert.True(store.Mailman.GetUser(email, out user));
            int oldLimit = user.maxMailboxSize;
            try
            {
                user.maxMailboxSize = 0;
                Assert.Equal(long.MaxValue, new Mail().GetMailboxInformation(session, email).SizeLeftInBytes);

                user.maxMailboxSize = 1;
                MailboxInformation info = new Mail().GetMailboxInformation(session, email);
                Assert.Equal(System.Math.Max(0, 1024 * 1024 - info.SizeInBytes), info.SizeLeftInBytes);
            }
            finally
            {
                user.maxMailboxSize = oldLimit;
            }
        }

        [Fact]
        public void ImportanceComesFromTheHeader()
        {
            // The message view marks a message whose Importance header is High.
            MessageData message = new MessageData { header = "From: a@b.test\r\nImportance: High\r\nSubject: x\r\n" };

            Assert.Equal("High", message.importance);
            Assert.Equal("", new MessageData { header = "Subject: x\r\n" }.importance);
        }
    }
}
