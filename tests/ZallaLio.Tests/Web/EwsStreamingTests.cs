using System;
using System.Collections.Generic;
using EvbeDex.ZallaLio.Remoting;
using EvbeDex.ZallaLio.MailStore;
using ZallaLio.Common.RemoteInterface.DataClasses.EWS;
using ZallaLio.RemoteInterface.DataClasses;
using ZallaLio.Tests.Remoting;
using ZallaLio.Tests.Servers;
using Xunit;

namespace ZallaLio.Tests.Web
{
	// What the web's EWS streaming thread gets from the service: answers per open connection,
	// starting at the subscription's first poll, and forgetting unregistered subscriptions.
	[Collection("Servers")]
	public class EwsStreamingTests
	{
		private readonly ServerStore store;

		public EwsStreamingTests(ServerStore store)
		{
			this.store = store;
		}


		private static EwsStreamingEventsRequest Request(string subscriptionId, string watermark)
		{
			EwsStreamingEventsRequest request = new EwsStreamingEventsRequest();
			request.emailAddress = "carol@" + ServerStore.Domain;
			request.subscriptionId = subscriptionId;
			request.watermark = watermark;
			return request;
		}

		// Into a folder of its own, so the other tests' Inbox counts stay as they are.
		private void AddMessage(string subject)
		{
			MailboxManager mm;
			Assert.True(store.Mailman.GetMailboxManager("carol@" + ServerStore.Domain, out mm));
			string text = "From: a@remote.test\r\nSubject: " + subject + "\r\n\r\nbody\r\n";
			mm.AddMessage(ref text, "EwsStream", true);
		}

		[Fact]
		public void ASubscriptionReportsNothingFromBeforeItsFirstPollUntilUnregistered()
		{
			Mail mail = new Mail();
			UserData admin = MailSessionTests.Login(mail, "admin", "admin");
			string id = Guid.NewGuid().ToString("N");
			AddMessage("before");

			List<EwsStreamingEventsResponse> first = mail.EwsGetStreamingEventsResponses(admin.sessionStr, new[] { Request(id, "") });
			Assert.Single(first);
			Assert.Equal(id, first[0].subscriptionId);
			Assert.Empty(first[0].events);
			long watermark = long.Parse(first[0].watermark);

			List<EwsStreamingEventsResponse> next = mail.EwsGetStreamingEventsResponses(admin.sessionStr, new[] { Request(id, first[0].watermark) });
			Assert.Empty(next[0].events);
			Assert.True(long.Parse(next[0].watermark) >= watermark);

			// Unregistered, the next poll starts the subscription over: the message that arrived
			// in between is from before it.
			mail.EwsUnregisterStreamingSubscription(admin.sessionStr, id);
			AddMessage("between");
			Assert.Empty(mail.EwsGetStreamingEventsResponses(admin.sessionStr, new[] { Request(id, "") })[0].events);
			mail.EwsUnregisterStreamingSubscription(admin.sessionStr, id);
		}

		[Fact]
		public void AMessageArrivingAfterAPollIsReportedOnceAsNewMail()
		{
			Mail mail = new Mail();
			UserData admin = MailSessionTests.Login(mail, "admin", "admin");
			string id = Guid.NewGuid().ToString("N");
			EwsStreamingEventsResponse first = mail.EwsGetStreamingEventsResponses(admin.sessionStr, new[] { Request(id, "") })[0];
			System.Threading.Thread.Sleep(20);
			AddMessage("arrived");

			EwsStreamingEventsResponse next = mail.EwsGetStreamingEventsResponses(admin.sessionStr, new[] { Request(id, first.watermark) })[0];
			EwsStreamingEvent newMail = Assert.Single(next.events);
			Assert.Equal(EWSModificationType.NewMail, newMail.modificationType);
			string folderId = mail.GetFolderID(admin.sessionStr, "carol@" + ServerStore.Domain, "EwsStream");
			Assert.Equal(folderId, newMail.parentFolderId);
			string[] parts = System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(newMail.itemId)).Split('|');
			Assert.Equal(folderId, parts[0]);
			MailboxManager mm;
			Assert.True(store.Mailman.GetMailboxManager("carol@" + ServerStore.Domain, out mm));
			Assert.Equal(uint.Parse(parts[1]), System.Linq.Enumerable.Max(mm.GetMailbox("EwsStream").MessageArr, m => m.Uid));

			Assert.Empty(mail.EwsGetStreamingEventsResponses(admin.sessionStr, new[] { Request(id, next.watermark) })[0].events);
			mail.EwsUnregisterStreamingSubscription(admin.sessionStr, id);
		}
	}
}
