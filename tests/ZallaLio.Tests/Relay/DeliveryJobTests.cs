using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.MailStore.MailingLists;
using ZallaLio.Config.ContentFilters;
using ZallaLio.Config.MailingLists;
using ZallaLio.Config.PopRetrieval;
using ZallaLio.Config.Smarthost;
using EvbeDex.ZallaLio.Mime;
using EvbeDex.ZallaLio.RelayServer;
using EvbeDex.ZallaLio.RelayServer.MailingList;
using EvbeDex.ZallaLio.RelayServer.PopRetrieval;
using ZallaLio.Tests.EvbeDex;
using ZallaLio.Tests.Servers;
using Xunit;

namespace ZallaLio.Tests.Relay
{
	// The delivery thread's jobs beyond plain local filing, each through a spooled message, and
	// POP retrieval. Three users of their own, gone again after each test: the store's edition allows ten.
	[Collection("Servers")]
	public class DeliveryJobTests : IDisposable
	{
		private readonly ServerStore store;

		public DeliveryJobTests(ServerStore store)
		{
			this.store = store;
		}

		public void Dispose()
		{
			foreach (string name in new[] { "rl-owner", "rl-sender", "rl-target" })
				store.Mailman.DeleteUser(ServerStore.Domain, name);
		}

		private User NewUser(string name)
		{
			User user;
			if (!store.Mailman.GetUser(ServerStore.Domain, name, out user))
			{
				Assert.True(store.Mailman.AddUser(ServerStore.Domain, name, name + "-pw", name, SecurityFlags.BasicUser, false, 0, ""));
				Assert.True(store.Mailman.GetUser(ServerStore.Domain, name, out user));
			}
			return user;
		}

		private MailboxManager Mailbox(string name)
		{
			MailboxManager mm;
			Assert.True(store.Mailman.GetMailboxManager(name + "@" + ServerStore.Domain, out mm));
			return mm;
		}

		private static bool HasSubject(MailboxManager mm, string subject)
		{
			return mm.Inbox.MessageArr.Exists(m => m.Header["subject"].Contains(subject));
		}

		private void Deliver(string from, string to, string subject, Func<bool> done, string headers = "")
		{
			SpoolMessage.AddMessageToSpool(store.Mailman.settings.PathSettings.spoolPath, from, new[] { to },
				"From: " + from + "\r\nTo: " + to + "\r\nSubject: " + subject + "\r\n" + headers + "\r\nhello\r\n");
			// relayInterval is the wait before a new message's spam stage: 15 s by default.
			store.Mailman.settings.DeliverySettings.relayInterval = 100;
			DeliveryManager delivery = DeliveryManager.Get();
			delivery.Start();
			try
			{
				for (int i = 0; i < 300 && !done(); i++)
					Thread.Sleep(100);
				Assert.True(done());
			}
			finally
			{
				delivery.Stop();
			}
		}

		[Fact]
		public void ForwardAndAutoResponderBothRun()
		{
			User owner = NewUser("rl-owner");
			NewUser("rl-target");
			NewUser("rl-sender");
			owner.ForwardList = new[] { "rl-target@" + ServerStore.Domain };
			owner.Settings.useAutoResponse = true;
			owner.Settings.autoResponder.subject = "away";
			owner.Settings.autoResponder.body = "back monday";

			Deliver("rl-sender@" + ServerStore.Domain, "rl-owner@" + ServerStore.Domain, "for the owner",
				() => HasSubject(Mailbox("rl-owner"), "for the owner") && HasSubject(Mailbox("rl-target"), "for the owner") && HasSubject(Mailbox("rl-sender"), "away"));
		}

		[Fact]
		public void UsersFilterStillRunsWhenTheGlobalSubjectFilterMatches()
		{
			User owner = NewUser("rl-owner");
			NewUser("rl-target");
			ContentFilterGroup group = new ContentFilterGroup(1, "clearance to target");
			group.filters = new[] { new ContentFilter2(new[] { "clearance" }, ContentFilterFieldType2.WordsInSubject, ContentFilterType2.Contains) };
			group.actions = new[] { new ContentFilterAction2(ContentFilterActionType2.Forward, "rl-target@" + ServerStore.Domain) };
			owner.Settings.contentFilterGroups = new[] { group };
			store.Mailman.settings.SysAdminSettings.globalFilter_SubjectSearchText = "clearance";
			store.Mailman.settings.SysAdminSettings.globalFilter_EnableSubjectFilter = true;
			try
			{
				Deliver("shop@remote.test", "rl-owner@" + ServerStore.Domain, "clearance sale",
					() => HasSubject(Mailbox("rl-target"), "clearance sale"));
			}
			finally
			{
				store.Mailman.settings.SysAdminSettings.globalFilter_EnableSubjectFilter = false;
				store.Mailman.settings.SysAdminSettings.globalFilter_SubjectSearchText = string.Empty;
			}
		}

		// An SMTP server on 127.0.0.1:25, the port MX delivery uses, taking every recipient
		// but those named reject@.
		private static ScriptedServer MxServer()
		{
			bool inData = false;
			return new ScriptedServer(25, "220 mx ready", line =>
			{
				string upper = line.ToUpperInvariant();
				if (inData)
				{
					inData = line != ".";
					return inData ? "" : "250 queued";
				}
				if (upper == "DATA")
				{
					inData = true;
					return "354 go ahead";
				}
				if (upper.StartsWith("RCPT") && line.Contains("reject@"))
					return "550 no such user";
				return upper == "QUIT" ? "221 bye" : "250 ok";
			});
		}

		private FakeDnsServer Dns()
		{
			FakeDnsServer dns = new FakeDnsServer();
			dns.Mx["remote.test"] = new List<KeyValuePair<int, string>> { new KeyValuePair<int, string>(10, "mx.remote.test") };
			dns.A["mx.remote.test"] = "127.0.0.1";
			store.Mailman.settings.ResolvedDns1 = "127.0.0.1";
			store.Mailman.settings.ResolvedDns2 = "127.0.0.1";
			return dns;
		}

		[Fact]
		public void RemoteMessageGoesToTheMxOfTheDomain()
		{
			NewUser("rl-sender");
			using (Dns())
			using (ScriptedServer mx = MxServer())
				Deliver("rl-sender@" + ServerStore.Domain, "someone@remote.test", "to the mx",
					() => { lock (mx.Received) return mx.Received.Contains("Subject: to the mx") && mx.Received.Contains("QUIT"); });
		}

		[Fact]
		public void RemoteRejectionBouncesToTheSender()
		{
			NewUser("rl-sender");
			using (Dns())
			using (MxServer())
				Deliver("rl-sender@" + ServerStore.Domain, "reject@remote.test", "will bounce",
					() => HasSubject(Mailbox("rl-sender"), "Delivery Failure"));
		}

		[Fact]
		public void ForwardSentThroughADomainForwardGatewayGetsAnSrsSender()
		{
			User owner = NewUser("rl-owner");
			owner.ForwardList = new[] { "someone@remote.test" };
			store.Mailman.settings.smartHostManager.Add(new SmartHost { Type = SmartHostType.DomainForward, Address = "127.0.0.1", DomainsToForward = new[] { "remote.test" } });
			try
			{
				using (Dns())
				using (ScriptedServer mx = MxServer())
				{
					Deliver("far@elsewhere.test", "rl-owner@" + ServerStore.Domain, "forwarded on",
						() => { lock (mx.Received) return mx.Received.Contains("Subject: forwarded on") && mx.Received.Contains("QUIT"); });
					lock (mx.Received)
						Assert.Contains(mx.Received, line => line.StartsWith("MAIL FROM:<SRS0="));
				}
			}
			finally
			{
				store.Mailman.settings.smartHostManager.Clear();
			}
		}

		[Fact]
		public void ListPostReachesTheSubscribers()
		{
			NewUser("rl-sender");
			NewUser("rl-target");
			MailingList list = new MailingList { ListAddress = "rl-list", ModeratorAddress = "rl-sender@" + ServerStore.Domain, PostingPermissions = MailingListPostingPermissions.Anyone };
			Assert.True(store.Mailman.AddList(ServerStore.Domain, list));
			MailingListManager manager;
			Assert.True(store.Mailman.GetMailingListManager(ServerStore.Domain, "rl-list", out manager));
			manager.AddSubscribers(new[] { "rl-sender@" + ServerStore.Domain, "rl-target@" + ServerStore.Domain }, ListSubscriberType.Subscriber);

			Deliver("poster@remote.test", "rl-list@" + ServerStore.Domain, "list post",
				() => HasSubject(Mailbox("rl-sender"), "list post") && HasSubject(Mailbox("rl-target"), "list post"));
			// A ":]" with no "[:" before it holds no list password.
			Deliver("poster@remote.test", "rl-list@" + ServerStore.Domain, "smiling post :]",
				() => HasSubject(Mailbox("rl-sender"), "smiling post :]") && HasSubject(Mailbox("rl-target"), "smiling post :]"));
			// A post that is one attachment, neither text nor multipart, keeps its header in each copy.
			Deliver("poster@remote.test", "rl-list@" + ServerStore.Domain, "attached post",
				() => HasSubject(Mailbox("rl-sender"), "attached post") && HasSubject(Mailbox("rl-target"), "attached post"),
				"Content-Type: application/octet-stream\r\n");
		}

		// The moderator's command "unsubscribe address listname" takes out another member,
		// but only from a sender logged in as the moderator.
		[Fact]
		public void ModeratorUnsubscribesAMemberOnlyWhenLoggedIn()
		{
			NewUser("rl-sender");
			string moderator = "rl-sender@" + ServerStore.Domain;
			Assert.True(store.Mailman.AddList(ServerStore.Domain, new MailingList { ListAddress = "rl-news", ModeratorAddress = moderator, PostingPermissions = MailingListPostingPermissions.Anyone }));
			MailingListManager manager;
			Assert.True(store.Mailman.GetMailingListManager(ServerStore.Domain, "rl-news", out manager));
			manager.AddSubscribers(new[] { "rl-member@remote.test" }, ListSubscriberType.Subscriber);
			string path = Path.Combine(store.Root, "command.eml");
			File.WriteAllText(path, "From: " + moderator + "\r\nTo: lists@" + ServerStore.Domain + "\r\nSubject: command\r\n\r\nunsubscribe rl-member@remote.test rl-news\r\n");

			MailingListProcessor.ProcessCommand(new MimeReader(path), "lists@" + ServerStore.Domain, "");
			Assert.True(manager.IsSubscriber("rl-member@remote.test"));
			MailingListProcessor.ProcessCommand(new MimeReader(path), "lists@" + ServerStore.Domain, moderator);
			Assert.False(manager.IsSubscriber("rl-member@remote.test"));
			store.RemoveSpooled(moderator);
		}

		[Fact]
		public void PopRetrievalPullsAMessageIntoTheInbox()
		{
			User user = NewUser("rl-target");
			store.Mailman.settings.PathSettings.popRetrievalDownloadPath = System.IO.Path.Combine(store.Root, "PopDownload");
			using (ScriptedServer pop = new ScriptedServer("+OK ready", command =>
			{
				if (command == "UIDL")
					return "+OK\r\n1 uid-1\r\n.";
				if (command.StartsWith("RETR 1"))
					return "+OK\r\nFrom: far@remote.test\r\nSubject: fetched by pop\r\n\r\nbody\r\n.";
				return command == "QUIT" ? "+OK bye" : "+OK";
			}))
			{
				PopAccountConfig account = new PopAccountConfig { Guid = Guid.NewGuid().ToString(), ServerAddress = "127.0.0.1", ServerPort = pop.Port, Username = "far", Password = "secret", DownloadToFolder = "Inbox" };
				user.popAccountCollection.AddPopAccount(account);
				store.Mailman.popRetrievalUserCache.UpdateCache("rl-target@" + ServerStore.Domain, 1);
				PopRetrievalManager retrieval = new PopRetrievalManager();
				retrieval.StartAll();
				try
				{
					for (int i = 0; i < 100 && !HasSubject(Mailbox("rl-target"), "fetched by pop"); i++)
						Thread.Sleep(100);
					Assert.True(HasSubject(Mailbox("rl-target"), "fetched by pop"));
					Assert.Contains("DELE 1", pop.Received);
				}
				finally
				{
					retrieval.StopAll();
				}
			}
		}
	}
}
