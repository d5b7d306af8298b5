using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.Remoting;
using ZallaLio.Config.FileStorage;
using ZallaLio.Config.Security;
using ZallaLio.Tests.Remoting;
using ZallaLio.Tests.Servers;
using Xunit;
using ZallaLio.RemoteInterface.DataClasses;

namespace ZallaLio.Tests.Web
{
	// The service members the newer web wrapper (RemoteWrapper) calls for the system admin login, new and moved
	// messages, stored files and password rules, in this process.
	[Collection("Servers")]
	public class AdminLoginMessagesFilesAndPasswordTests
	{
		private readonly ServerStore store;

		public AdminLoginMessagesFilesAndPasswordTests(ServerStore store)
		{
			this.store = store;
		}

		[Fact]
		public void SystemAdminSessionNamesThePrimaryAdminLogin()
		{
			Mail mail = new Mail();
			UserData admin = MailSessionTests.Login(mail, "admin", "admin");
			ZallaLio.Config.SystemAdminLogin login = mail.GetSystemAdminLoginByID(admin.sessionStr, admin.AdminId);
			Assert.Equal("admin", login.Username);
			Assert.True(login.IsPrimaryAdmin);
			Assert.Throws<InvalidOperationException>(() => mail.DeleteSystemAdminLogins(admin.sessionStr, new List<string> { admin.AdminId }));
		}

		[Fact]
		public void MessagesSinceAPollFindOnlyWhatCameAfterIt()
		{
			Mail mail = new Mail();
			string email = "bob@" + ServerStore.Domain;
			string session = MailSessionTests.Login(mail, email, "bob-pw").sessionStr;
			ZallaLio.Config.Messages.MessagesSince first = mail.GetMessagesSince(session, email, "Inbox", uint.MaxValue);
			Assert.Empty(first.Messages);

			store.AddInboxMessage("bob", "arrived after poll", "body");
			ZallaLio.Config.Messages.MessagesSince next = mail.GetMessagesSince(session, email, "Inbox", first.HighestUID);
			Assert.Equal("arrived after poll", next.Messages.Single().Subject);
			Assert.Equal(next.Messages.Single().UID, next.HighestUID);
		}

		[Fact]
		public void MovedMessagesLeaveTheSourceFolder()
		{
			Mail mail = new Mail();
			string email = "carol@" + ServerStore.Domain;
			string session = MailSessionTests.Login(mail, email, "carol-pw").sessionStr;
			mail.AddFolder(session, email, "MoveTarget");
			store.AddInboxMessage("carol", "moved away", "body");
			uint uid = mail.GetMessagesAfterUID(session, email, "Inbox", 0).Messages.Single(m => m.Subject == "moved away").UID;

			bool updateFolders = true;
			uint[] copies = mail.CopyMessageAndDeleteOriginal(session, email, email, "Inbox", email, "MoveTarget", new[] { uid }, true, ref updateFolders);

			Assert.Single(copies);
			Assert.DoesNotContain(mail.GetMessagesAfterUID(session, email, "Inbox", 0).Messages, m => m.UID == uid);
			Assert.Equal("moved away", mail.GetMessagesAfterUID(session, email, "MoveTarget", 0).Messages.Single().Subject);
		}

		[Fact]
		public void PublishedFileNeedsItsPasswordAndUnpublishedIsNotFound()
		{
			Mail mail = new Mail();
			string session = MailSessionTests.Login(mail, "paul@" + ServerStore.Domain, "paul-pw").sessionStr;
			mail.AddStorageFolder(session, ServerStore.Domain, "paul", "\\", "Docs");
			Assert.Throws<DirectoryAlreadyExistsException>(() => mail.AddStorageFolder(session, ServerStore.Domain, "paul", "\\", "Docs"));
			Domain domain;
			Assert.True(store.Mailman.GetDomain(ServerStore.Domain, out domain));
			File.WriteAllText(Path.Combine(domain.GetUserFileStorageDirectory("paul"), "Docs", "a.txt"), "hello");

			StoredFileData file = mail.GetFileStore(session, ServerStore.Domain, "paul").GetFolder("\\Docs\\").Files.Single();
			Assert.Equal(FileStatus.NotFound, mail.IsPublicFile("paul", ServerStore.Domain, file.ID).Status);

			file.Published = true;
			file.Password = "secret";
			mail.UpdateStoredFile(session, ServerStore.Domain, "paul", "\\Docs\\", file.ID, file);
			PublicFileStatus status = mail.IsPublicFile("paul", ServerStore.Domain, file.ID);
			Assert.Equal(FileStatus.PasswordRequired, status.Status);
			Assert.Null(mail.GetPubliclyStoredFileSender("paul", ServerStore.Domain, file.ID, "wrong"));
			using (var sender = mail.GetPubliclyStoredFileSender("paul", ServerStore.Domain, file.ID, "secret"))
				Assert.Equal(5, sender.TotalSize);
		}

		[Fact]
		public void PasswordRulesOfTheSettingsAreReported()
		{
			Mail mail = new Mail();
			string session = MailSessionTests.Login(mail, "admin", "admin").sessionStr;
			PasswordSettings rules = store.Mailman.settings.PasswordSettings;
			bool number = rules.passNumber;
			try
			{
				rules.passNumber = true;
				PasswordRequirementFlags flags = mail.CheckForPasswordRequirements(session, "alice", ServerStore.Domain, "alice", false);
				Assert.True(flags.HasFlag(PasswordRequirementFlags.CannotContainUsername));
				Assert.True(flags.HasFlag(PasswordRequirementFlags.ContainsNumberCharacter));
				Assert.Equal(PasswordRequirementFlags.None, mail.CheckForPasswordRequirements(session, "alice", ServerStore.Domain, "Kite42horse", false));
			}
			finally
			{
				rules.passNumber = number;
			}
		}
	}
}
