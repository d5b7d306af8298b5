using System;
using System.Linq;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.Remoting;
using ZallaLio.Config.Bindings;
using ZallaLio.RemoteInterface.DataClasses;
using ZallaLio.Tests.Remoting;
using ZallaLio.Tests.Servers;
using Xunit;

namespace ZallaLio.Tests.Web
{
	// What the SOAP services reach through the Mail members: the ports the service
	// binds (svcServerAdmin's ports), and a folder's last change (svcRealTimeService).
	[Collection("Servers")]
	public class SoapServicesMailMembersTests
	{
		private readonly ServerStore store;

		public SoapServicesMailMembersTests(ServerStore store)
		{
			this.store = store;
		}

		[Fact]
		public void BindingInfoListsTheDomainAndSslPortsOnce()
		{
			Mail mail = new Mail();
			UserData admin = MailSessionTests.Login(mail, "admin", "admin");
			Domain domain;
			Assert.True(store.Mailman.GetDomain(ServerStore.Domain, out domain));
			var sslSettings = store.Mailman.settings.ServerSettings.sslSettings.settings;
			var ssl = new global::ZallaLio.Config.SSLSetting("g1", "127.0.0.1", 0, 995, 0, "", "pop.pfx");
			sslSettings.Add(ssl);
			try
			{
				IPBindingManager bindings = mail.GetBindingInfo(admin.sessionStr);

				IPBindingPort smtp = bindings.BindingPorts.Single(p => p.Type == IPBindingType.SMTP && p.Port == domain.settings.smtpPort);
				Assert.False(smtp.IsSSL);
				Assert.Same(smtp, bindings.GetPort(smtp.UID));
				Assert.Contains(bindings.BindingPorts, p => p.Type == IPBindingType.IMAP && p.Port == domain.settings.imapPort);
				IPBindingPort pops = bindings.BindingPorts.Single(p => p.Type == IPBindingType.POP && p.Port == 995);
				Assert.True(pops.IsSSL);
				Assert.Equal("pop.pfx", pops.CertificatePath);
				Assert.Equal(bindings.BindingPorts.Count, bindings.BindingPorts.Select(p => p.UID).Distinct().Count());
			}
			finally
			{
				sslSettings.Remove(ssl);
			}
		}

		[Fact]
		public void FolderChangeDateMovesWhenAMessageArrives()
		{
			Mail mail = new Mail();
			UserData admin = MailSessionTests.Login(mail, "admin", "admin");
			// A folder of its own, so the other tests' Inbox counts stay as they are.
			MailboxManager mm;
			Assert.True(store.Mailman.GetMailboxManager("carol@" + ServerStore.Domain, out mm));
			string text = "From: a@remote.test\r\nSubject: one\r\n\r\nbody\r\n";
			mm.AddMessage(ref text, "Realtime", true);
			long before = mail.GetLastFolderChangeDateUtc(admin.sessionStr, ServerStore.Domain, "carol", "Realtime");
			System.Threading.Thread.Sleep(20);
			text = "From: a@remote.test\r\nSubject: two\r\n\r\nbody\r\n";
			// The manager is fetched again, as delivery does: the cache may have dropped the first one.
			Assert.True(store.Mailman.GetMailboxManager("carol@" + ServerStore.Domain, out mm));
			mm.AddMessage(ref text, "Realtime", false);

			long after = mail.GetLastFolderChangeDateUtc(admin.sessionStr, ServerStore.Domain, "carol", "Realtime");
			Assert.True(after > before);
			Assert.Throws<ArgumentException>(() => mail.GetLastFolderChangeDateUtc(admin.sessionStr, ServerStore.Domain, "carol", "no such folder"));
		}

		// svcDomainAdmin.AddDomain adds its primary admin as a plain user, then names it the
		// domain's primary admin: that makes the user a domain admin.
		[Fact]
		public void PrimaryDomainAdminBecomesADomainAdmin()
		{
			Mail mail = new Mail();
			UserData admin = MailSessionTests.Login(mail, "admin", "admin");
			Domain domain;
			Assert.True(store.Mailman.GetDomain(ServerStore.Domain, out domain));
			string before = domain.settings.mainDomainAdmin;
			Assert.True(store.Mailman.AddUser(ServerStore.Domain, "primo", "Primo-Pass-8", "Primo", new SecurityFlags(false, false), false, 0, ""));
			try
			{
				mail.SetPrimaryDomainAdmin(admin.sessionStr, ServerStore.Domain, "primo");

				Assert.Equal("primo", domain.settings.mainDomainAdmin);
				Assert.True(mail.GetUser(admin.sessionStr, "primo@" + ServerStore.Domain).securityFlags.IsDomainAdmin);
				Assert.Throws<ArgumentException>(() => mail.SetPrimaryDomainAdmin(admin.sessionStr, ServerStore.Domain, "nobody"));
			}
			finally
			{
				domain.settings.mainDomainAdmin = before;
				domain.SaveSettings();
				store.Mailman.DeleteUser(ServerStore.Domain, "primo");
			}
		}
	}
}
