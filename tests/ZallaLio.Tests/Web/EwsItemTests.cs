using System;
using System.Collections.Generic;
using EvbeDex.ZallaLio.Remoting;
using ZallaLio.RemoteInterface.DataClasses;
using ZallaLio.Tests.Remoting;
using ZallaLio.Tests.Servers;
using Xunit;

namespace ZallaLio.Tests.Web
{
	// What the web's EWS pull sync gets from the service: the items deleted after a sync state,
	// by kind, until the user's EWS sync is deleted; and pull subscriptions to folders.
	[Collection("Servers")]
	public class EwsItemTests
	{
		private static readonly string Carol = "carol@" + ServerStore.Domain;

		public EwsItemTests(ServerStore store)
		{
		}

		[Fact]
		public void DeletionsAreReportedAfterTheSyncStateByKindUntilTheSyncIsDeleted()
		{
			Mail mail = new Mail();
			UserData admin = MailSessionTests.Login(mail, "admin", "admin");
			DateTime before = DateTime.UtcNow.AddSeconds(-1);
			mail.OnDeletedTaskEWS(admin.sessionStr, Carol, "task-1");
			mail.OnDeletedContactsEWS(admin.sessionStr, Carol, new List<string> { "c-1", "c-2" });

			Assert.Equal("task-1", Assert.Single(mail.GetEWSTaskDeletions(admin.sessionStr, Carol, before)).Guid);
			Assert.Equal(2, mail.GetEWSContactDeletions(admin.sessionStr, Carol, before).Count);
			Assert.Empty(mail.GetEWSNoteDeletions(admin.sessionStr, Carol, before));
			Assert.Empty(mail.GetEWSTaskDeletions(admin.sessionStr, Carol, DateTime.UtcNow.AddSeconds(1)));

			DateTime lastSync;
			Assert.True(mail.CheckExchangeWebServicesSync(admin.sessionStr, Carol, out lastSync));
			Assert.True(lastSync > before);

			mail.DeleteEWSSync(admin.sessionStr, Carol);
			Assert.False(mail.CheckExchangeWebServicesSync(admin.sessionStr, Carol, out lastSync));
			Assert.Empty(mail.GetEWSTaskDeletions(admin.sessionStr, Carol, before));
			Assert.Throws<ArgumentException>(() => mail.OnDeletedNoteEWS(admin.sessionStr, "nobody@" + ServerStore.Domain, "n-1"));
		}

		[Fact]
		public void APullSubscriptionGivesItsFoldersPathsUntilUnsubscribed()
		{
			Mail mail = new Mail();
			UserData admin = MailSessionTests.Login(mail, "admin", "admin");
			string inboxId = mail.GetFolderID(admin.sessionStr, Carol, "Inbox");

			string id = mail.SubscribeEWSEvents(admin.sessionStr, Carol, new[] { inboxId, "no-such-folder-id" }, 0, 30);
			Assert.Equal(new[] { "Inbox" }, mail.GetEWSSubscriptionFolders(admin.sessionStr, Carol, id));

			Assert.True(mail.UnsubscribeEWSEvents(admin.sessionStr, Carol, id));
			Assert.False(mail.UnsubscribeEWSEvents(admin.sessionStr, Carol, id));
			Assert.Empty(mail.GetEWSSubscriptionFolders(admin.sessionStr, Carol, id));
		}
	}
}
