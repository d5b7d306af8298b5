using System.IO;
using System.Linq;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.Remoting;
using ZallaLio.Tests.Servers;
using Xunit;
using ZallaLio.RemoteInterface.DataClasses;

namespace ZallaLio.Tests.Remoting
{
    [Collection("Servers")]
    public class MailSettingsTests
    {
        private readonly ServerStore store;
        private readonly string session = global::EvbeDex.ZallaLio.Remoting.EmailReports.RemoteWrapper.passStr;
        private readonly string email = "carol@" + ServerStore.Domain;

        public MailSettingsTests(ServerStore store)
        {
            this.store = store;
        }

        [Fact]
        public void ReportedSpamIsCopiedForTheBayesianStatistics()
        {
            Mail mail = new Mail();
            store.AddInboxMessage("carol", "settings spam report", "buy now");
            uint uid = mail.GetMessageListing(session, email, "Inbox").MessageInfoList.Single(m => m.Subject == "settings spam report").Uid;
            string path = DataManager.BayesianType1SpamPath;
            try
            {
                mail.ReportSpam(session, email, "Inbox", uid);
                string file = Assert.Single(Directory.GetFiles(path));
                Assert.Contains("Subject: settings spam report\r\n", File.ReadAllText(file));
            }
            finally
            {
                if (Directory.Exists(path))
                    Directory.Delete(path, true);
                MessageFlagsUpdateData deleted = new MessageFlagsUpdateData();
                deleted.IsDeleted = MessageFlagUpdateType.True;
                mail.StoreMessageFlags(session, email, "Inbox", uid, deleted);
                mail.ExpungeMessages(session, email, "Inbox");
            }
        }
    }
}
