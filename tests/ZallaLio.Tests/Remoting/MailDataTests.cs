using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.Remoting;
using MessageFlags = EvbeDex.ZallaLio.MailStore.MessageFlags;
using Xunit;
using ZallaLio.RemoteInterface.DataClasses;

namespace ZallaLio.Tests.Remoting
{
    public class MailDataTests
    {
        private static T RoundTrip<T>(T value)
        {
            var stream = new MemoryStream();
            new BinaryFormatter().Serialize(stream, value);
            stream.Position = 0;
            return (T)new BinaryFormatter().Deserialize(stream);
        }

        [Fact]
        public void FolderInfoCrossesRemotingWithItsMessageFlags()
        {
            // IMail.GetFolderInfo hands the store's FolderInfo to the web interface, which counts
            // unread and deleted messages from the flags.
            var info = new FolderInfo
            {
                messages = new[]
                {
                    new MailMessageInfo { uid = 1, flags = new MessageFlags(true, false, false, false, true, false, false) },
                    new MailMessageInfo { uid = 2, flags = new MessageFlags(false, false, false, false, false, false, false) },
                }
            };

            FolderInfo copy = RoundTrip(info);

            Assert.Equal(2, copy.TotalMessages);
            Assert.Equal(1, copy.DeletedMessages);
            Assert.Equal(1, copy.UnreadCount);
        }

        [Fact]
        public void KillItemComesBackFromItsHash()
        {
            // The kill list page keeps only each item's hash between postbacks and rebuilds the
            // list from it; a search string may itself hold a colon.
            var item = new SmtpKillItem("spam:er", KillListCompareType.BeginsWith);

            SmtpKillItem back = SmtpKillItem.FromHash(RoundTrip(item).CreateHash());

            Assert.Equal("spam:er", back.searchString);
            Assert.Equal(KillListCompareType.BeginsWith, back.compareType);
        }

        [Fact]
        public void SpamCheckTextCarriesTheWeightThePageReadsBack()
        {
            string text = new SpamCheckData("SPF", 12).ToString();

            string weight = text.Substring(text.LastIndexOf('=') + 1);
            Assert.Equal("12", weight.Substring(0, weight.IndexOf(']')).Trim());
        }

        [Fact]
        public void ANullDataObjectOnTheLeftIsUnequalToAnother()
        {
            AliasData noAlias = null;
            Folder noFolder = null;
            MessageInfo noMessage = null;

            Assert.False(noAlias == new AliasData("sales", new string[0], false));
            Assert.False(noFolder == new Folder("Inbox", 1, 0, "Inbox"));
            Assert.True(noMessage != new MessageInfo(1, 1));
        }
    }
}
