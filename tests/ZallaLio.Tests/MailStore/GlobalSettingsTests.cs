using System;
using System.IO;
using EvbeDex.ZallaLio.MailStore;
using ZallaLio.Tests.Servers;
using Xunit;

namespace ZallaLio.Tests.MailStore
{
	// The service's settings file: GlobalSettings reads and writes mailConfig.xml in the mail root.
	// The root is a static of the store, so this runs in the servers' collection and puts it back.
	[Collection("Servers")]
	public class GlobalSettingsTests
	{
		private readonly ServerStore store;

		public GlobalSettingsTests(ServerStore store)
		{
			this.store = store;
		}

		[Fact]
		public void SettingsAreSavedAndLoadedBack()
		{
			string savedRoot = DataManager.mailRootPath;
			string root = Directory.CreateDirectory(Path.Combine(store.Root, "config-" + Guid.NewGuid().ToString("N"))).FullName;
			DataManager.mailRootPath = root;
			try
			{
				GlobalSettings settings = new GlobalSettings();
				settings.ServerSettings.hostName = "mail.roundtrip.test";
				settings.SMTPSettings.relayOption = global::ZallaLio.Config.SMTP.RelayOption.LocalUsers;
				settings.SMTPSettings.smtpMaxBadCommands = 7;
				settings.DeliverySettings.dnsLookupType = global::ZallaLio.Config.Delivery.DnsLookupOption.OnlyDart;
				settings.SysAdminSettings.sysAdminPassword = "s3cret-pw";
				settings.emailWhitelist.SetList(new[] { "friend@trusted.test" });
				settings.LDAP_IPAccessList.Add(new IPAccess("10.1.2.3", IPAccessType.BlackList));
				settings.Save();

				string file = Path.Combine(root, "mailConfig.xml");
				Assert.True(File.Exists(file));
				Assert.False(File.Exists(Path.Combine(root, "mailConfig_temp.xml")));
				Assert.DoesNotContain("s3cret-pw", File.ReadAllText(file));

				GlobalSettings loaded = new GlobalSettings();
				Assert.Equal("mail.roundtrip.test", loaded.ServerSettings.hostName);
				Assert.Equal(global::ZallaLio.Config.SMTP.RelayOption.LocalUsers, loaded.SMTPSettings.relayOption);
				Assert.Equal(7, loaded.SMTPSettings.smtpMaxBadCommands);
				Assert.Equal(global::ZallaLio.Config.Delivery.DnsLookupOption.OnlyDart, loaded.DeliverySettings.dnsLookupType);
				Assert.Equal("s3cret-pw", loaded.SysAdminSettings.sysAdminPassword);
				Assert.Equal(new[] { "friend@trusted.test" }, loaded.emailWhitelist.EmailAddresses);
				Assert.Equal("10.1.2.3", Assert.Single(loaded.LDAP_IPAccessList).ip);
			}
			finally
			{
				DataManager.mailRootPath = savedRoot;
			}
		}

		[Fact]
		public void DartLookupAndDefaultImapAccountsAreLoadedBack()
		{
			string savedRoot = DataManager.mailRootPath;
			DataManager.mailRootPath = Directory.CreateDirectory(Path.Combine(store.Root, "config-" + Guid.NewGuid().ToString("N"))).FullName;
			try
			{
				GlobalSettings settings = new GlobalSettings();
				settings.DeliverySettings.dnsLookupType = global::ZallaLio.Config.Delivery.DnsLookupOption.Dart;
				settings.domainDefaultSettings.MaxImapRetrievalAccounts = 9;
				settings.Save();

				GlobalSettings loaded = new GlobalSettings();
				Assert.Equal(global::ZallaLio.Config.Delivery.DnsLookupOption.Dart, loaded.DeliverySettings.dnsLookupType);
				Assert.Equal(9, loaded.domainDefaultSettings.MaxImapRetrievalAccounts);
			}
			finally
			{
				DataManager.mailRootPath = savedRoot;
			}
		}
	}
}
