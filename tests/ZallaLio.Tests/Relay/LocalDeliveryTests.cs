using System.IO;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.RelayServer;
using ZallaLio.Tests.Servers;
using Xunit;

namespace ZallaLio.Tests.Relay
{
	// A message put into the spool is picked up by the delivery thread and filed locally.
	[Collection("Servers")]
	public class LocalDeliveryTests
	{
		private readonly ServerStore store;

		public LocalDeliveryTests(ServerStore store)
		{
			this.store = store;
		}

		[Fact]
		public void SpooledMessageToALocalUserLandsInTheInbox()
		{
			string address = "carol@" + ServerStore.Domain;
			string subject = "spooled for carol";
			SpoolMessage.AddMessageToSpool(store.Mailman.settings.PathSettings.spoolPath, "sender@remote.test", new[] { address },
				"From: sender@remote.test\r\nTo: " + address + "\r\nSubject: " + subject + "\r\n\r\nhello carol\r\n");

			MailboxManager mm;
			Assert.True(store.Mailman.GetMailboxManager(address, out mm));
			// relayInterval is the wait before a new message's spam stage: 15 s by default.
			store.Mailman.settings.DeliverySettings.relayInterval = 100;
			DeliveryManager delivery = DeliveryManager.Get();
			delivery.Start();
			try
			{
				ServerStore.WaitUntil(() => mm.Inbox.MessageArr.Exists(m => m.Header["subject"] == subject));
			}
			finally
			{
				delivery.Stop();
			}
		}

		[Fact]
		public void SpamDetailsInASpoolHeaderSurviveItsReloadAndRewrite()
		{
			string path = Path.Combine(store.Root, "spamdetail.hdr");
			File.WriteAllText(path, "Written \r\nsender@remote.test\r\ncarol@" + ServerStore.Domain + ",dave@" + ServerStore.Domain + "\r\nretry: 0\r\nspamdetail: SPF: fail\r\n");
			SpoolHeader header = new SpoolHeader(path);
			// A delivered recipient leaves the header, which is written again.
			header.RemoveRecipient("carol@" + ServerStore.Domain, true, false);
			Assert.Equal(new[] { "SPF: fail" }, header.SpamDetails);
			Assert.Contains("spamdetail: SPF: fail\r\n", File.ReadAllText(path));
		}
	}
}
