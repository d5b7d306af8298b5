using System;
using System.Collections.Generic;
using System.Linq;
using EvbeDex.ZallaLio.MailStore;
using RenbeRix.HelperClasses;
using ZallaLio.Config;
using ZallaLio.Config.Bindings;
using ZallaLio.RemoteInterface.DataClasses;
using ZallaLio.Tests.Servers;
using Xunit;

namespace ZallaLio.Tests.Remoting
{
	// What the binding pages and svcServerAdmin save, as they call it: the set RemoteWrapper's
	// GetBindingInfo reads, changed, back through SetBindingInfo to the store's places.
	[Collection("Servers")]
	public class PortBindingsTests : IDisposable
	{
		private readonly ServerStore store;
		private readonly Domain domain;
		private readonly UserData admin;
		private static readonly string[] fields = { "serverIP", "smtpPort", "altSmtpPort", "altSmtpPortEnabled", "popPort", "imapPort", "ldapPort" };
		private readonly object[] before;
		private readonly List<SSLSetting> sslBefore;
		private readonly object[] submissionBefore;

		public PortBindingsTests(ServerStore store)
		{
			this.store = store;
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(RemoteMailTests).TypeHandle);
			admin = RemoteWrapper.Login("admin", "admin", false);
			Assert.True(store.Mailman.GetDomain(ServerStore.Domain, out domain));
			before = fields.Select(f => typeof(DomainSettings).GetField(f).GetValue(domain.settings)).ToArray();
			sslBefore = new List<SSLSetting>(SslSettings);
			var smtp = store.Mailman.settings.SMTPSettings;
			submissionBefore = new object[] { smtp.SubEnabled, smtp.SubPort, smtp.SubPortIP };
			domain.settings.serverIP = "127.0.0.1";
			domain.settings.smtpPort = 25;
			domain.settings.altSmtpPortEnabled = false;
		}

		public void Dispose()
		{
			for (int i = 0; i < fields.Length; i++)
				typeof(DomainSettings).GetField(fields[i]).SetValue(domain.settings, before[i]);
			domain.SaveSettings();
			SslSettings.Clear();
			SslSettings.AddRange(sslBefore);
			var smtp = store.Mailman.settings.SMTPSettings;
			smtp.SubEnabled = (bool)submissionBefore[0];
			smtp.SubPort = (int)submissionBefore[1];
			smtp.SubPortIP = (string)submissionBefore[2];
			store.Mailman.settings.Save();
		}

		private List<SSLSetting> SslSettings
		{
			get { return store.Mailman.settings.ServerSettings.sslSettings.settings; }
		}

		// An SSL port added ticked nowhere (or only on an address that does not parse) listens where
		// the domain does, under the ID it was added with; renumbered it keeps that ID, and unticked
		// on its address it stops there.
		[Fact]
		public void SslPortKeepsItsIdWhenRenumberedAndStopsWhereUnticked()
		{
			IPBindingManager bindings = RemoteWrapper.GetBindingInfo(admin);
			string id = Guid.NewGuid().ToString("n");
			bindings.BindingPorts.Add(new IPBindingPort { UID = id, Type = IPBindingType.IMAP, Port = 2993, IsSSL = true, CertificatePath = "imap.pfx" });
			bindings.BindingInfo.Add(new IPBindingInfo { IPAddress = "*", Items = { id } });
			RemoteWrapper.SetBindingInfo(admin, bindings);

			Assert.Contains(SslSettings, s => s.guid == id && s.IP == "127.0.0.1" && s.IMAP == 2993 && s.SMTP == 0 && s.POP == 0 && s.Type == "SSL" && s.Certificate == "imap.pfx");
			Assert.DoesNotContain(SslSettings, s => s.IP == "*");

			bindings = RemoteWrapper.GetBindingInfo(admin);
			Assert.Contains(id, bindings.BindingInfo.Single(i => i.IPAddress == "127.0.0.1").Items);
			bindings.GetPort(id).Port = 2994;
			RemoteWrapper.SetBindingInfo(admin, bindings);
			Assert.Contains(SslSettings, s => s.guid == id && s.IP == "127.0.0.1" && s.IMAP == 2994);
			Assert.True(RemoteWrapper.GetBindingInfo(admin).GetPort(id).IsSSL);

			bindings = RemoteWrapper.GetBindingInfo(admin);
			bindings.BindingInfo.ForEach(i => i.Items.Remove(id));
			RemoteWrapper.SetBindingInfo(admin, bindings);
			Assert.DoesNotContain(SslSettings, s => s.guid == id);
		}

		// The domain's SMTP port switched to TLS gets a TLS setting on the domain's address and reads
		// back as TLS; a submission port made on the port page (no ID yet) listens on that address,
		// and a second plain SMTP port is the domain's alternate port.
		[Fact]
		public void TlsSubmissionAndSecondSmtpPortReachTheirPlaces()
		{
			IPBindingManager bindings = RemoteWrapper.GetBindingInfo(admin);
			IPBindingPort smtp = bindings.GetPort("smtp-25");
			smtp.IsTls = true;
			smtp.CertificatePath = "smtp.pfx";
			bindings.BindingPorts.Add(new IPBindingPort { Type = IPBindingType.SubmissionPort, Port = 2587 });
			bindings.BindingPorts.Add(new IPBindingPort { UID = Guid.NewGuid().ToString("n"), Type = IPBindingType.SMTP, Port = 2526 });
			RemoteWrapper.SetBindingInfo(admin, bindings);

			var settings = store.Mailman.settings.SMTPSettings;
			Assert.Equal(new object[] { true, 2587, "127.0.0.1" }, new object[] { settings.SubEnabled, settings.SubPort, settings.SubPortIP });
			Assert.Equal(new object[] { 25, true, 2526 }, new object[] { domain.settings.smtpPort, domain.settings.altSmtpPortEnabled, domain.settings.altSmtpPort });
			Assert.Contains(SslSettings, s => s.IP == "127.0.0.1" && s.SMTP == 25 && s.Type == "TLS" && s.Certificate == "smtp.pfx");

			bindings = RemoteWrapper.GetBindingInfo(admin);
			smtp = bindings.GetPort("smtp-25");
			Assert.Equal(new object[] { true, false }, new object[] { smtp.IsTls, smtp.IsSSL });
			Assert.Contains("submissionport-2587", bindings.BindingInfo.Single(i => i.IPAddress == "127.0.0.1").Items);
		}
	}
}
