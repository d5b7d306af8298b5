using System;
using System.IO;
using System.Linq;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.Remoting;
using ZallaLio.Tests.Remoting;
using ZallaLio.Tests.Servers;
using Xunit;
using ZallaLio.RemoteInterface.DataClasses;
using CalendarData = ZallaLio.Config.Calendaring.CalendarData;

namespace ZallaLio.Tests.Web
{
	// The service members the newer web wrapper (RemoteWrapper) calls for domain aliases, contacts, calendars, the
	// quarantine, spam settings, search and folder IDs, in this process.
	[Collection("Servers")]
	public class AliasContactCalendarSpamAndFolderTests
	{
		private readonly ServerStore store;

		public AliasContactCalendarSpamAndFolderTests(ServerStore store)
		{
			this.store = store;
		}

		[Fact]
		public void EditDomainAliasRenamesAndKeepsTheOldNameWhenTheNewIsTaken()
		{
			Mail mail = new Mail();
			string session = MailSessionTests.Login(mail, "admin", "admin").sessionStr;
			mail.AddDomainAlias(session, "alias-old.test", ServerStore.Domain, false);
			try
			{
				mail.EditDomainAlias(session, "alias-old.test", "alias-new.test", ServerStore.Domain, false);
				string[] names = mail.GetDomainAliases(session, ServerStore.Domain).Select(a => a.Name).ToArray();
				Assert.Contains("alias-new.test", names);
				Assert.DoesNotContain("alias-old.test", names);

				Assert.ThrowsAny<Exception>(() => { mail.EditDomainAlias(session, "alias-new.test", ServerStore.Domain, ServerStore.Domain, false); });
				Assert.Contains("alias-new.test", mail.GetDomainAliases(session, ServerStore.Domain).Select(a => a.Name));
			}
			finally
			{
				mail.DeleteDomainAlias(session, "alias-old.test");
				mail.DeleteDomainAlias(session, "alias-new.test");
			}
		}

		[Fact]
		public void AddedContactIsReportedAsModifiedAndFoundById()
		{
			Mail mail = new Mail();
			string email = "paul@" + ServerStore.Domain;
			string session = MailSessionTests.Login(mail, email, "paul-pw").sessionStr;
			DateTime before = DateTime.UtcNow.AddSeconds(-1);
			ContactData contact = new ContactData();
			contact.guid = Guid.NewGuid().ToString();
			contact.email = "friend@remote.test";

			string id = mail.AddContactToAddressBook(session, email, contact);

			Assert.Equal(contact.guid, id);
			Assert.Contains(id, mail.GetAddressBookModifications(session, email, before));
			Assert.DoesNotContain(id, mail.GetAddressBookModifications(session, email, DateTime.UtcNow.AddMinutes(1)));
			Assert.Equal("friend@remote.test", mail.GetSpecificAddressBookContacts(session, email, new[] { id, "no-such-id" }.ToList()).Single(p => p.Key == id).Value.email);
		}

		[Fact]
		public void TheLastCalendarIsKeptAndAnotherIsRemoved()
		{
			Mail mail = new Mail();
			string session = MailSessionTests.Login(mail, "admin", "admin").sessionStr;
			Assert.False(mail.RemoveUsersCalendar(session, ServerStore.Domain, "carol", ""));

			DateTime before = DateTime.UtcNow.AddSeconds(-2);
			mail.UpdateCalendarEvents(session, ServerStore.Domain, "carol", "extracal", new CalendarData());
			Assert.True(mail.GetLastServiceSideCalendarUpdateUtc(session, ServerStore.Domain, "carol") >= before);

			Assert.True(mail.RemoveUsersCalendar(session, ServerStore.Domain, "carol", "extracal"));
			Assert.Empty(Directory.GetFiles(store.Root, "extracal_calendarData*", SearchOption.AllDirectories));
		}

		[Fact]
		public void QuarantinedCopyIsReadByItsSpoolFileName()
		{
			string before = store.Mailman.settings.VirusSettings.virusQuarentineDirectory;
			string quarantine = Directory.CreateDirectory(Path.Combine(store.Root, "Quarantine")).FullName;
			File.WriteAllText(Path.Combine(quarantine, "quarantined-msg.eml"), "From: bad@remote.test\r\nTo: ivy@" + ServerStore.Domain + "\r\nSubject: infected\r\n\r\nbody\r\n");
			try
			{
				store.Mailman.settings.VirusSettings.virusQuarentineDirectory = quarantine;
				// The service's spool object (src/EvbeDex.ZallaLio); RenbeRix's src/EvbeDex.ZallaLio.Remoting client bears the same name.
				ISpool spool = (ISpool)Activator.CreateInstance(typeof(Mail).Assembly.GetType("EvbeDex.ZallaLio.Remoting.RemoteSpool", true));
				string session = MailSessionTests.Login(new Mail(), "admin", "admin").sessionStr;
				Assert.Equal("infected", spool.GetQuarantinedMessage(session, "quarantined-msg", "").subject);
				Assert.ThrowsAny<Exception>(() => { spool.GetQuarantinedMessage(session, "no-such-msg", ""); });
				Assert.ThrowsAny<Exception>(() => { spool.ResendQuarantineMessage(session, "quarantined-msg", ""); });
			}
			finally
			{
				store.Mailman.settings.VirusSettings.virusQuarentineDirectory = before;
			}
		}

		[Fact]
		public void DownloadedSpamSettingsUploadBackAndOtherDataIsRefused()
		{
			Mail mail = new Mail();
			string session = MailSessionTests.Login(mail, "admin", "admin").sessionStr;
			int before = mail.GetGlobalSpamSettings(session).timeOut;
			byte[] data = mail.SpamSettingsDownload(session);
			try
			{
				SpamSettingsData changed = mail.GetGlobalSpamSettings(session);
				changed.timeOut = before + 7;
				mail.SetGlobalSpamSettings(session, changed);

				Assert.True(mail.SpamSettingsUpload(session, data));
				Assert.Equal(before, mail.GetGlobalSpamSettings(session).timeOut);
				Assert.False(mail.SpamSettingsUpload(session, System.Text.Encoding.UTF8.GetBytes("not settings")));
			}
			finally
			{
				SpamSettingsData restore = mail.GetGlobalSpamSettings(session);
				restore.timeOut = before;
				mail.SetGlobalSpamSettings(session, restore);
			}
		}

		[Fact]
		public void SearchQueryFindsTheMessageByItsText()
		{
			Mail mail = new Mail();
			string email = "bob@" + ServerStore.Domain;
			string session = MailSessionTests.Login(mail, email, "bob-pw").sessionStr;
			store.AddInboxMessage("bob", "search hit", "the word quokkaberry is in here");
			store.AddInboxMessage("bob", "search miss", "nothing to see");

			global::ZallaLio.Config.Searching.EmailSearchQuery query = new global::ZallaLio.Config.Searching.EmailSearchQuery(email);
			query.Query = "quokkaberry";
			int total;
			MessageInfo[] found = mail.SearchMailbox(session, email, "Inbox", query, -1, -1, out total);
			Assert.Single(found);
			Assert.Equal(1, total);

			query.MessagesSince = DateTime.Now.AddDays(2);
			Assert.Empty(mail.SearchMailbox(session, email, "Inbox", query, -1, -1, out total));
		}

		[Fact]
		public void FolderIdStaysWithItsFolderThroughARename()
		{
			Mail mail = new Mail();
			string email = "ivy@" + ServerStore.Domain;
			string session = MailSessionTests.Login(mail, email, "ivy-pw").sessionStr;
			string id = mail.GetFolderID(session, email, "RenamedFrom");
			string subId = mail.GetFolderID(session, email, "RenamedFrom\\Sub");
			Assert.Equal(id, mail.GetFolderID(session, email, "renamedfrom"));

			mail.UpdateFolderIDEntry(session, email, "RenamedFrom", "RenamedTo");
			Assert.Equal("RenamedTo", mail.GetFolderPathFromID(session, email, id));
			Assert.Equal("RenamedTo\\Sub", mail.GetFolderPathFromID(session, email, subId));

			mail.RemoveFolderIDEntry(session, email, "RenamedTo");
			Assert.Null(mail.GetFolderPathFromID(session, email, subId));
			Assert.DoesNotContain(id, mail.GetAllFolderIds(session, email));
		}
	}
}
