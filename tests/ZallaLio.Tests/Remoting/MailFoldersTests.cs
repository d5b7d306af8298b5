using System.Linq;
using EvbeDex.ZallaLio.Remoting;
using ZallaLio.Tests.Servers;
using Xunit;
using ZallaLio.RemoteInterface.DataClasses;

namespace ZallaLio.Tests.Remoting
{
    [Collection("Servers")]
    public class MailFoldersTests
    {
        private readonly ServerStore store;
        private readonly string session = global::EvbeDex.ZallaLio.Remoting.EmailReports.RemoteWrapper.passStr;
        private readonly string email = "ivy@" + ServerStore.Domain;

        public MailFoldersTests(ServerStore store)
        {
            this.store = store;
        }

        // Marks the test's messages deleted and expunges them, as the web's delete does.
        private void Remove(Mail mail, string folder, uint uid)
        {
            MessageFlagsUpdateData deleted = new MessageFlagsUpdateData();
            deleted.IsDeleted = MessageFlagUpdateType.True;
            mail.StoreMessageFlags(session, email, folder, uid, deleted);
            mail.ExpungeMessages(session, email, folder);
        }

        [Fact]
        public void InboxMessageIsListedAndReadBack()
        {
            Mail mail = new Mail();
            store.AddInboxMessage("ivy", "folders listing", "the body line");
            MessageInfo info = mail.GetMessageListing(session, email, "Inbox").MessageInfoList.Single(m => m.Subject == "folders listing");
            try
            {
                Assert.Equal("sender@remote.test", info.From);
                Assert.False(info.MessageFlags.IsSeen);
                Assert.Contains("\r\n\r\nthe body line\r\n", mail.GetFullMessageText(session, email, "Inbox", info.Uid));
            }
            finally
            {
                Remove(mail, "Inbox", info.Uid);
            }
            Assert.DoesNotContain(mail.GetMessageListing(session, email, "Inbox").MessageInfoList, m => m.Subject == "folders listing");
        }

        [Fact]
        public void CopiedMessageKeepsItsTextAndReadingMarksItSeen()
        {
            Mail mail = new Mail();
            store.AddInboxMessage("ivy", "folders copy", "copied body");
            uint uid = mail.GetMessageListing(session, email, "Inbox").MessageInfoList.Single(m => m.Subject == "folders copy").Uid;
            mail.AddFolder(session, email, "Kept");
            try
            {
                uint copyUid;
                mail.CopyMessage(session, email, "Inbox", email, "Kept", uid, out copyUid);

                global::ZallaLio.Config.Messages.MessageData data = mail.GetMessage(session, email, "Kept", copyUid, true);

                Assert.Equal("folders copy", data.subject);
                Assert.Contains("copied body", data.mainPart.text);
                Assert.True(mail.GetMessageInfo(session, email, "Kept", copyUid).MessageFlags.IsSeen);
                Assert.False(mail.GetMessageInfo(session, email, "Inbox", uid).MessageFlags.IsSeen);
            }
            finally
            {
                Remove(mail, "Inbox", uid);
                mail.DeleteFolder(session, email, "Kept");
            }
        }
    }
}
