using System;
using System.IO;
using System.Linq;
using System.Threading;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.MailStore.Bayesian_Filtering;
using EvbeDex.ZallaLio.MailStore.MailingLists;
using EvbeDex.ZallaLio.MailStore.MailingLists.Data;
using EvbeDex.ZallaLio.MailStore.MessageArchive;
using ZallaLio.Config.MessageArchive;
using ZallaLio.Tests.Servers;
using Xunit;

namespace ZallaLio.Tests.MailStore
{
	// The store's own jobs through Mailman: domains and users on disk, logins, Inbox messages,
	// the mailing list database. Mailman is one per process, so these tests share the servers'
	// store (its mail root under the temp folder) and make their own domain in it, deleted after
	// each test so the store stays within the free edition's one domain.
	[Collection("Servers")]
	public class MailStoreTests : IDisposable
	{
		private const string DomainName = "store.test";
		private readonly ServerStore store;

		public MailStoreTests(ServerStore store)
		{
			this.store = store;
			Domain domain;
			if (!store.Mailman.GetDomain(DomainName, out domain))
			{
				Assert.True(store.Mailman.AddDomain(DomainName, Path.Combine(store.Root, "Domains", DomainName)));
				Assert.True(store.Mailman.AddUser(DomainName, "dave", "dave-pw", "Dave Example", SecurityFlags.BasicUser, false, 0, ""));
			}
		}

		public void Dispose()
		{
			store.Mailman.DeleteDomain(DomainName, true);
		}

		[Fact]
		public void DomainAndUserAreFoundAfterReloadFromDisk()
		{
			Assert.True(store.Mailman.AddUser(DomainName, "erin", "erin-pw", "Erin Example", SecurityFlags.BasicDomainAdmin, false, 25, "desk"));

			store.Mailman.UnloadDomain(DomainName);
			Domain gone;
			Assert.False(store.Mailman.GetDomain(DomainName, out gone));
			store.Mailman.LoadDomain(DomainName);

			User user;
			Assert.True(store.Mailman.GetUser("erin@" + DomainName, out user));
			Assert.Equal("erin", user.UserName);
			Assert.Equal("erin-pw", user.Password);
			Assert.Equal(25, user.maxMailboxSize);
			Assert.True(user.Security.isDomainAdmin);
			Assert.Equal("erin@" + DomainName, user.ContactInformation.EmailAddress);
			Assert.False(store.Mailman.GetUser("nobody@" + DomainName, out user));
		}

		[Fact]
		public void DeletingAUserTakesOnlyItsOwnAddressOutOfAnAlias()
		{
			Assert.True(store.Mailman.AddUser(DomainName, "al", "al-pw", "Al Example", SecurityFlags.BasicUser, false, 0, ""));
			Assert.True(store.Mailman.AddAlias(DomainName, "team", new[] { "dave@" + DomainName, "al@" + DomainName, "val@" + DomainName }, false));

			store.Mailman.DeleteUser(DomainName, "al");

			Alias alias;
			Assert.True(store.Mailman.GetAlias(DomainName, "team", out alias));
			Assert.Equal(new[] { "dave@" + DomainName, "val@" + DomainName }, alias.AliasTargetList);
		}

		[Fact]
		public void LoginChecksThePassword()
		{
			User user;
			Assert.True(store.Mailman.Login("dave@" + DomainName, "dave-pw", out user));
			Assert.Equal("dave", user.UserName);

			Assert.False(store.Mailman.Login("dave@" + DomainName, "wrong", out user));
			Assert.Null(user);
			Assert.False(store.Mailman.Login("dave@nowhere.test", "dave-pw", out user));
		}

		[Fact]
		public void InboxMessageIsReadBackWithItsFlags()
		{
			MailboxManager mm;
			Assert.True(store.Mailman.GetMailboxManager("dave@" + DomainName, out mm));
			string subject = "Hello " + Guid.NewGuid().ToString("N");
			string text = "From: sender@remote.test\r\nTo: dave@" + DomainName + "\r\nSubject: " + subject + "\r\n\r\nBody line\r\n";
			mm.AddMessage(ref text, "Inbox", false);

			MailMessage found = mm.Inbox.MessageArr.Find(m => m.Header["subject"] == subject);
			Assert.NotNull(found);
			Assert.True(found.Flags.isRecent);
			Assert.False(found.Flags.isSeen);
			Assert.True(found.Contains("BODY LINE"));
			Assert.False(found.Contains("not in the message"));
		}

		[Fact]
		public void MailboxOfMoreThan199MessagesAndAnEightBitPartAreReadBackWhole()
		{
			string dir = Path.Combine(store.Root, "big-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			Mailbox inbox;
			Assert.True(Mailbox.Create(dir, "Inbox", out inbox));
			for (int i = 0; i < 210; i++)
			{
				string text = "Subject: m" + i + "\r\n\r\nbody\r\n";
				inbox.AddMessage(ref text, new MessageFlags(), true);
			}
			inbox.SaveState(true);

			Assert.Equal(210, new Mailbox(dir, "Inbox").MessageArr.Count);
			Assert.Equal(210, Mailbox.Deserialize(Path.Combine(dir, "mailbox.cfg")).messages.Length);

			// A part is read in 200-byte blocks: an 8-bit byte where a block starts is read like any other.
			string eightBit = "Subject: eight bit\r\n\r\n" + new string('x', 178) + "\U0001F600\r\n";
			uint uid = inbox.AddMessage(ref eightBit, new MessageFlags(), true);
			int read = 0;
			inbox.MessageArr.Find(m => m.Uid == uid).FeedMessagePart(block => read += block.Length, 0, 205);
			Assert.Equal(205, read);
		}

		[Fact]
		public void AMailboxInTheOldLayoutKeepsItsFlagsAndDates()
		{
			string dir = Directory.CreateDirectory(Path.Combine(store.Root, "old-" + Guid.NewGuid().ToString("N"))).FullName;
			string text = "Subject: old\r\n\r\nbody\r\n";
			DateTime date = new DateTime(2010, 5, 6, 7, 8, 9);
			MessageFlags flags = new MessageFlags { isFlagged = true };
			using (FileStream cfg = File.Create(Path.Combine(dir, "mailbox.cfg")))
				foreach (object value in new object[] { 3u, 7u, false, (long)text.Length, 1, 7u, text.Length, date, flags })
					new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Serialize(cfg, value);
			File.WriteAllText(Path.Combine(dir, "message_3_7.eml"), text);

			MailMessage m = Assert.Single(new Mailbox(dir, "Inbox").MessageArr);
			Assert.Equal(7u, m.Uid);
			Assert.Equal(date, m.InternalDate);
			Assert.True(m.Flags.isFlagged);
			Assert.False(m.Flags.isSeen);
			Assert.Equal("old", Assert.Single(new Mailbox(dir, "Inbox").MessageArr).Header["subject"]);
		}

		[Fact]
		public void DigestGivesItsTextAndHtmlBodiesAsAlternatives()
		{
			// A list's digest sent inline: the reader shows one of the two bodies, not both.
			MailboxManager mm;
			Assert.True(store.Mailman.GetMailboxManager("dave@" + DomainName, out mm));
			string text = "From: sender@remote.test\r\nSubject: digest item\r\n\r\nBody line\r\n";
			mm.AddMessage(ref text, "Inbox", false);

			DigestBuilder builder = new DigestBuilder(false, false, false);
			builder.AddMessage(mm.Inbox.MessageArr.Find(m => m.Header["subject"] == "digest item"));
			string path = Path.Combine(store.Root, "digest-" + Guid.NewGuid().ToString("N") + ".eml");
			builder.Write(path, new global::EvbeDex.ZallaLio.Mime.RFC2822Header("From: <list@" + DomainName + ">\r\nSubject: digest\r\n\r\n"));

			global::EvbeDex.ZallaLio.Mime.MimePart body = new global::EvbeDex.ZallaLio.Mime.MimeReader(path).MainPart.Parts[0];
			Assert.Equal("alternative", body.Header.ContentSubtype.ToLowerInvariant());
			Assert.Equal(2, body.Parts.Count);
		}

		[Fact]
		public void BayesianScoreWeighsEveryStrongWord()
		{
			// A word of ham and a stronger word of spam: both count, so the message is not
			// scored as spam by its spam word alone.
			string dir = Directory.CreateDirectory(Path.Combine(store.Root, "bayes-" + Guid.NewGuid().ToString("N"))).FullName;
			File.WriteAllText(Path.Combine(dir, "bayes.dat"), "subject\t0.5\nmeeting\t0.05\nwinner\t0.99\n");
			File.WriteAllText(Path.Combine(dir, "message.eml"), "Subject: meeting winner\r\n\r\n");
			BayesianFilter filter = new BayesianFilter(Path.Combine(dir, "bayes.dat"));
			filter.Load();

			float score = new SpamChecker(Path.Combine(dir, "message.eml"), filter).GetSpamProbability();
			Assert.Equal(BayesianFilter.CalculateSpamProbability(new[] { 0.99f, 0.05f }), score);
		}

		[Fact]
		public void TrimToALimitOf2048MBOrMoreKeepsASmallMailbox()
		{
			string dir = Path.Combine(store.Root, "trim-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			Mailbox inbox;
			Assert.True(Mailbox.Create(dir, "Inbox", out inbox));
			for (int i = 0; i < 3; i++)
			{
				string text = "Subject: t" + i + "\r\n\r\nbody\r\n";
				inbox.AddMessage(ref text, new MessageFlags(), true);
			}

			inbox.Trim(2048);

			Assert.Equal(3, inbox.MessageArr.Count);
		}

		[Fact]
		public void RenamingAFolderLeavesItsNamesakeAndUnsubscribingIsKeptOnDisk()
		{
			string dir = Path.Combine(store.Root, "folders-" + Guid.NewGuid().ToString("N"));
			string rejection;
			MailboxManager mm = new MailboxManager("fay@" + DomainName, dir);
			Assert.True(mm.CreateMailbox("Work"));
			Assert.True(mm.CreateMailbox("Workshop"));
			string text = "Subject: tools\r\n\r\nbody\r\n";
			mm.AddMessage(ref text, "Workshop", false);

			Assert.True(mm.RenameMailbox("Work", "Job", out rejection));
			Assert.NotNull(mm.GetMailbox("Job"));
			Assert.NotNull(mm.GetMailbox("Workshop"));
			Assert.Equal(1, mm.GetMailbox("Workshop").MessageArr.Count);

			Assert.True(mm.Unsubscribe("Workshop", out rejection));
			Assert.DoesNotContain("Workshop", new MailboxManager("fay@" + DomainName, dir).SubscribedList.Cast<string>());
		}

		[Fact]
		public void ADamagedNotesFileIsNotOverwritten()
		{
			string dir = Path.Combine(store.Root, "notes-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			string notesFile = Path.Combine(dir, "notes.xml");
			string damaged = "<notes><note><uid>n1</uid><data>kept</data></note><note><uid>n2";
			File.WriteAllText(notesFile, damaged);
			User user = new User(dir, "nina", DomainName);

			Assert.ThrowsAny<Exception>(() => user.GetNotes("default"));
			Assert.ThrowsAny<Exception>(() => user.SaveNotes());

			Assert.Equal(damaged, File.ReadAllText(notesFile));
		}

		[Fact]
		public void ATaskWithAnUnreadableValueDoesNotEndTheLoad()
		{
			string dir = Path.Combine(store.Root, "tasks-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			File.WriteAllText(Path.Combine(dir, "default_taskData.xml"),
				"<tasks><event><uid>t1</uid><dataversion>x</dataversion></event><event><uid>t2</uid></event></tasks>");
			TaskData tasks = new TaskData();
			tasks.MailboxTaskPath = Path.Combine(dir, "default");

			tasks.Load();

			Assert.Equal(new[] { "t1", "t2" }, tasks.Events.Select(e => e.UID).ToArray());
		}

		[Fact]
		public void TheBounceAddressOfAListWithAHyphenIsRecognised()
		{
			var list = new global::ZallaLio.Config.MailingLists.MailingList { ListAddress = "team-news" };
			var subscriber = new global::ZallaLio.Config.MailingLists.ListSubscriber("x@remote.test") { BounceAddress = BounceAddressGenerator.Generate() };
			BounceAddressDetails details;

			Assert.True(BounceAddressGenerator.TryParse(BounceAddressGenerator.GetForSubscriber(subscriber, list, DomainName), out details));
			Assert.Equal("team-news", details.ListName);
			Assert.Equal(DomainName, details.DomainName);
			Assert.Equal(subscriber.BounceAddress, details.BounceAddressIdentifier.ToString("N"));
		}

		[Fact]
		public void MailingListDatabaseIsCreatedWithItsSchemaVersion()
		{
			Domain domain;
			Assert.True(store.Mailman.GetDomain(DomainName, out domain));
			string path = Path.Combine(store.Root, "lists-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(path);

			var upgrader = new MailingListDatabaseUpgrader(path, domain);
			Assert.False(upgrader.DoesDBExistAndHaveTables());
			long version = upgrader.CreateOrUpdateDatabaseIfNecessary();

			Assert.Equal(upgrader.GetCurrentVersion(), version);
			Assert.True(upgrader.DoesDBExistAndHaveTables());
			Assert.Equal(version, new DBMetadataRepository(path).GetDatabaseVersion());
			// Run again, the database is left as it is.
			Assert.Equal(version, upgrader.CreateOrUpdateDatabaseIfNecessary());
		}

		// The archiver holds today's index file open while it writes: the search that meets it
		// reports the failure instead of staying short of 100% with no results.
		[Fact]
		public void AnArchiveSearchThatCannotReadAnIndexFileReportsTheError()
		{
			string current = Directory.CreateDirectory(Path.Combine(store.Root, "archive-" + Guid.NewGuid().ToString("N"), "Current")).FullName;
			ArchiveIndexFileEntryConfig entry = new ArchiveIndexFileEntryConfig { archiveFileName = "a.zip", messageFileName = "1.eml", receivedDateUtc = DateTime.UtcNow, subject = "minutes" };
			MessageArchiveIndexFile.WriteEntry(current, entry);

			using (File.Open(MessageArchiveIndexFile.GetIndexFilePath(current, entry.receivedDateUtc), FileMode.Open, FileAccess.Write))
			{
				string guid = MessageArchiveSearchManager.BeginNewSearch(Path.GetDirectoryName(current), new MessageArchiveSearchArgs());
				Exception error = null;
				for (int tries = 0; tries < 50 && error == null; tries++, Thread.Sleep(100))
					error = Record.Exception(() => MessageArchiveSearchManager.GetSearchResults(guid, 0, 10));
				Assert.IsType<IOException>(error);
			}
		}

		[Fact]
		public void SizeAutoCleanOfMoreThan2048MBStartsOnlyAboveItsThreshold()
		{
			Domain domain;
			User user;
			Assert.True(store.Mailman.GetDomain(DomainName, out domain));
			Assert.True(store.Mailman.GetUser("dave@" + DomainName, out user));
			var settings = store.Mailman.settings.AutoCleanSettings;
			var old = settings.autoCleanGlobalSettings;
			settings.autoCleanGlobalSettings = new[] { new global::ZallaLio.Config.AutoClean.AutoCleanSetting("big", "Sent Items", true, 3000, 2500) };
			try
			{
				global::ZallaLio.Config.AutoClean.AutoCleanSetting found;
				Assert.False(MailboxCleaner.GetAutoCleanSetting(domain, user, "Sent Items", 2500L * 1024 * 1024, out found));
				Assert.True(MailboxCleaner.GetAutoCleanSetting(domain, user, "Sent Items", 3500L * 1024 * 1024, out found));
			}
			finally
			{
				settings.autoCleanGlobalSettings = old;
			}
		}
	}
}
