using System;
using System.IO;
using System.Text.RegularExpressions;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.Mime;
using EvbeDex.ZallaLio.Remoting;
using ZallaLio.Config.MailingLists;
using ZallaLio.RemoteInterface.DataClasses;
using ZallaLio.Tests.Servers;
using Xunit;

namespace ZallaLio.Tests.MailStore
{
	// What a domain made as the SOAP service makes it writes to disk, the folders the store
	// writes mail into, and the Date header of the service's own messages. A domain of its own,
	// deleted after each test (the free edition keeps one domain besides the servers' one).
	[Collection("Servers")]
	public class DomainFilesAndDateHeaderTests : IDisposable
	{
		private const string DomainName = "ondisk.test";
		private readonly string session = global::EvbeDex.ZallaLio.Remoting.EmailReports.RemoteWrapper.passStr;
		private readonly ServerStore store;
		private readonly string domainPath;

		public DomainFilesAndDateHeaderTests(ServerStore store)
		{
			this.store = store;
			domainPath = Path.Combine(store.Root, "Domains", DomainName);
			// The free edition runs one domain: the test lifts the limit for its second one.
			int maxDomains = store.Mailman.settings.ServerSettings.maxDomains;
			store.Mailman.settings.ServerSettings.maxDomains = -1;
			new Mail().AddDomain(session, new DomainData(DomainName, domainPath));
			store.Mailman.settings.ServerSettings.maxDomains = maxDomains;
		}

		public void Dispose()
		{
			store.Mailman.DeleteDomain(DomainName, true);
		}

		[Fact]
		public void DomainSettingsWithoutAnLdapPortKeepTheGlobalPortOnDisk()
		{
			Mail mail = new Mail();
			mail.SetDomainSettings(session, DomainName, new DomainSettingsData());
			store.Mailman.UnloadDomain(DomainName);
			store.Mailman.LoadDomain(DomainName);
			Assert.Equal(store.Mailman.settings.LDAPSettings.LDAP_Port, mail.GetDomainSettings(session, DomainName).LDAP_Port);

			DomainSettingsData given = new DomainSettingsData();
			given.LDAP_Port = 1389;
			mail.SetDomainSettings(session, DomainName, given);
			store.Mailman.UnloadDomain(DomainName);
			store.Mailman.LoadDomain(DomainName);
			Assert.Equal(1389, mail.GetDomainSettings(session, DomainName).LDAP_Port);
		}

		[Fact]
		public void NewUserDefaultsAreReadBackAfterReload()
		{
			Mail mail = new Mail();
			mail.UpdateDomain(session, DomainName, new global::ZallaLio.RemoteInterface.DataClasses.UserSettings { previewOnRight = false, spamForwardOption = "medium" });
			store.Mailman.UnloadDomain(DomainName);
			store.Mailman.LoadDomain(DomainName);

			var loaded = mail.GetNewUserDefaultSettings(session, DomainName);
			Assert.False(loaded.previewOnRight);
			Assert.Equal("medium", loaded.spamForwardOption);
		}

		[Fact]
		public void MailAndListsAreStoredInRealFoldersAndFoundAgain()
		{
			Assert.True(store.Mailman.AddUser(DomainName, "frank", "frank-pw", "Frank Example", SecurityFlags.BasicUser, false, 0, ""));
			MailboxManager mm;
			Assert.True(store.Mailman.GetMailboxManager("frank@" + DomainName, out mm));
			string text = "From: sender@remote.test\r\nTo: frank@" + DomainName + "\r\nSubject: filed\r\n\r\nBody\r\n";
			mm.AddMessage(ref text, "Inbox", false);
			Assert.True(store.Mailman.AddList(DomainName, new MailingList { ListAddress = "news", ModeratorAddress = "frank" }));

			Assert.Empty(Array.FindAll(Directory.GetFileSystemEntries(domainPath, "*", SearchOption.AllDirectories), p => p.Contains("\\")));
			Assert.NotEmpty(Directory.GetFiles(Path.Combine(mm.Path, "Inbox"), "*.grp"));
			Assert.True(File.Exists(Path.Combine(domainPath, "Lists", "news", "Inbox", "mailbox.cfg")));
			Assert.Contains(new MailboxManager("frank@" + DomainName, mm.Path).GetMailbox("INBOX").MessageArr, m => m.Header["subject"] == "filed");
		}

		[Fact]
		public void DateHeaderEndsInASignedZone()
		{
			TimeSpan offset = TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now);
			Match zone = Regex.Match(RFC2822Formatter.FormatDate(DateTime.Now), @" ([+-])(\d\d)(\d\d)$");
			Assert.True(zone.Success);
			Assert.Equal(offset, TimeSpan.FromMinutes((zone.Groups[1].Value == "-" ? -1 : 1) * (int.Parse(zone.Groups[2].Value) * 60 + int.Parse(zone.Groups[3].Value))));
		}
	}
}
