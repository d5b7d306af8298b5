using System.IO;
using EvbeDex.Common;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.RelayServer;
using ZallaLio.Tests.Servers;
using Xunit;
using SpamAnalyzer = EvbeDex.ZallaLio.RelayServer.SpamAnalyzer;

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

		// A message passed on by a smart host carries the weight found there, with the salt and
		// key that RemoteDeliverySession computes from it.
		private int SmartHostWeight(string key)
		{
			string path = Path.Combine(store.Root, "smarthost.hdr");
			File.WriteAllText(path, "Written \r\nsender@remote.test\r\ncarol@" + ServerStore.Domain + "\r\nretry: 0\r\n");
			File.WriteAllText(Path.ChangeExtension(path, "eml"), "From: sender@remote.test\r\nTo: carol@" + ServerStore.Domain + "\r\nSubject: weighed\r\n" +
				"X-ZallaLio-SmartHostSpam: SPF: fail\r\nX-ZallaLio-SmartHostSpamWeight: 77\r\nX-ZallaLio-SmartHostSpamSalt: " + TextHelper.HashStringSafe("SPF: fail") +
				"\r\nX-ZallaLio-SmartHostSpamKey: " + key + "\r\n\r\nbody\r\n");
			bool whiteListed;
			string reason;
			return SpamAnalyzer.GetSpamWeight(new SpoolMessage(path), new LocalRecipient("carol@" + ServerStore.Domain), out whiteListed, out reason);
		}

		[Fact]
		public void SmartHostSpamWeightCountsOnlyWithItsKey()
		{
			Assert.Equal(77, SmartHostWeight(TextHelper.HashStringSafe(TextHelper.HashStringSafe("SPF: fail") + "77").ToString()));
			Assert.NotEqual(77, SmartHostWeight("12345"));
		}
	}
}
