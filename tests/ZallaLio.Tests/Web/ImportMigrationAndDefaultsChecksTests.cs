using System;
using System.IO;
using System.Linq;
using EvbeDex.ZallaLio.MailStore;
using TcpServerLib.Pooled;
using ZallaLio.Config.MailRetrieval;
using ZallaLio.Tests.Relay;
using ZallaLio.Tests.Servers;
using Xunit;

namespace ZallaLio.Tests.Web
{
	// The account import page's polling after Finish (Main/frmAccountImport), the user admin service's check of a
	// migration's destination (svcUserAdmin QueueMailBoxMigration) and the system defaults page's check of the
	// forwarding addresses (SystemAdmin/frmDefaultUserSettings), as the web host serves them.
	[Collection("Servers")]
	public class ImportMigrationAndDefaultsChecksTests
	{
		private readonly ServerStore store;
		private readonly global::EvbeDex.ZallaLio.Remoting.Mail mail = new global::EvbeDex.ZallaLio.Remoting.Mail();
		private readonly string pass = global::EvbeDex.ZallaLio.Remoting.EmailReports.RemoteWrapper.passStr;
		private static readonly int port = SiteBrowser.HostSite();

		public ImportMigrationAndDefaultsChecksTests(ServerStore store)
		{
			this.store = store;
			store.Mailman.settings.PathSettings.imapRetrievalDownloadPath = Path.Combine(store.Root, "Retrieval");
		}

		// Finish starts the import and polls its status at the page's 5 s, not at the timer's default minute.
		[Fact]
		public void AccountImportFinishPollsTheStatusEveryFiveSeconds()
		{
			const string page = "Main/frmAccountImport.aspx";
			int imapPort = ServerStore.FreePort();
			PooledIMAPServer server = store.StartImapServer(imapPort);
			Assert.True(store.Mailman.AddUser(ServerStore.Domain, "importer", "Kite#2026pw", "Importer", SecurityFlags.BasicUser, false, 0, ""));
			try
			{
				SiteBrowser user = new SiteBrowser(port, "importer", "Kite#2026pw");
				user.Get(page);
				user.Post(page, "ctl00$BPH$NextButton", "ctl00$MPH$AccountTypeDropdown_SettingDropDown=3");
				user.Post(page, "ctl00$BPH$NextButton", "ctl00$MPH$ImportEmailSetting_SettingCheck=on");
				user.Post(page, "ctl00$MPH$ImportType_SettingDropDown", "ctl00$MPH$ImportType_SettingDropDown=2");
				user.Post(page, "ctl00$BPH$TestSettingsButton", "ctl00$MPH$ImportType_SettingDropDown=2", "ctl00$MPH$ServerAddressSetting_SettingText=127.0.0.1",
					"ctl00$MPH$ServerPortSetting_SettingText=" + imapPort, "ctl00$MPH$UsernameSetting_SettingText=carol@" + ServerStore.Domain, "ctl00$MPH$PasswordSetting_SettingText=carol-pw");
				Assert.Contains("[@TestWasSuccessful]", user.Html);
				user.Post(page, "ctl00$BPH$NextButton");
				user.Post(page, "ctl00$BPH$FinishButton");

				Assert.Contains("{\"enabled\":true,\"interval\":5000,\"uniqueID\":\"ctl00$MPH$RefreshSummaryTimer\"}", user.Html);
				// The import's status appears once the retrieval session has started.
				ServerStore.WaitUntil(() => mail.GetMailboxImportStatus(pass, "importer@" + ServerStore.Domain)?.Status.Values.All(v => v.Done) == true);
			}
			finally
			{
				server.Stop();
				store.Mailman.DeleteUser(ServerStore.Domain, "importer");
			}
		}

		// The page reopened while an import runs shows its progress, and Cancel there stops that import.
		[Fact]
		public void AccountImportReopenedDuringTheImportCancelsIt()
		{
			// An IMAP server that lists one message and never sends it.
			using (ScriptedServer server = new ScriptedServer("* OK IMAP ready", line =>
				line.Contains("UID FETCH") ? "" : (line.Contains("FETCH 1:*") ? "* 1 FETCH (UID 1)\r\n" : "") + line.Split(' ')[0] + " OK done"))
			{
				string email = "importer@" + ServerStore.Domain;
				Assert.True(store.Mailman.AddUser(ServerStore.Domain, "importer", "Kite#2026pw", "Importer", SecurityFlags.BasicUser, false, 0, ""));
				try
				{
					mail.DoOneTimeImapRetrieval(pass, email, new ImapAccountConfig { ServerAddress = "127.0.0.1", ServerPort = server.Port, Username = "old", Password = "old-pw",
						Guid = Guid.NewGuid().ToString("N"), IsManualRetrieval = true, UseOnlyOnce = true, AccountTypeDescription = "Other" });
					ServerStore.WaitUntil(() => { lock (server.Received) return server.Received.Any(l => l.Contains("UID FETCH")); });

					SiteBrowser user = new SiteBrowser(port, "importer", "Kite#2026pw");
					user.Get("Main/frmAccountImport.aspx");
					user.Post("Main/frmAccountImport.aspx", "ctl00$BPH$CancelButton");
					Assert.Null(mail.GetMailboxImportStatus(pass, email));
				}
				finally
				{
					store.Mailman.MailboxImportManager.RemoveImport(email);
					store.Mailman.DeleteUser(ServerStore.Domain, "importer");
				}
			}
		}

		// The service answers an unknown address with UserData.Empty: the migration is refused, not queued.
		[Fact]
		public void MigrationToAnUnknownMailboxIsRefused()
		{
			SiteBrowser browser = new SiteBrowser(port);
			browser.Send("Services/svcUserAdmin.asmx", "text/xml; charset=utf-8", "<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>"
				+ "<QueueMailBoxMigration xmlns=\"http://tempuri.org/\"><AuthUserName>admin</AuthUserName><AuthPassword>admin</AuthPassword><parameters>"
				+ "<string>IMPORTTYPE=other</string><string>ACCOUNTTYPE=imap</string><string>DESTINATION=nobody@" + ServerStore.Domain + "</string>"
				+ "<string>USERNAME=old</string><string>PASSWORD=old-pw</string><string>SERVERADDRESS=127.0.0.1</string><string>PORT=143</string>"
				+ "</parameters></QueueMailBoxMigration></soap:Body></soap:Envelope>", "\"http://tempuri.org/QueueMailBoxMigration\"");

			Assert.Contains("<Result>false</Result><ResultCode>-20</ResultCode><Message>Destination mailbox not found.</Message>", browser.Html);
			Assert.DoesNotContain(mail.GetCurrentMigrations(pass), m => m.DestinationAddress == "nobody@" + ServerStore.Domain);
		}

		// A forwarding address that is no address is refused with the validation error and not saved.
		[Fact]
		public void SystemDefaultsRefuseAnInvalidForwardingAddress()
		{
			global::ZallaLio.Config.UserDefaultSettings systemDefaults = store.Mailman.settings.userDefaultSettings;
			string forwarding = systemDefaults.ForwardingAddress;
			try
			{
				SiteBrowser system = new SiteBrowser(port);
				system.Get("login.aspx");
				system.Post("login.aspx", "ctl00$MPH$btnLogin", "ctl00$MPH$txtUserName=admin", "ctl00$MPH$txtPassword=admin");
				system.Get("SystemAdmin/frmDefaultUserSettings.aspx");
				system.Post("SystemAdmin/frmDefaultUserSettings.aspx", "ctl00$BPH$btnSave", "ctl00$MPH$wucUserSettings$txtForwardingAddress_SettingText=not an address");

				Assert.Contains("[@ValidationError]", system.Html);
				Assert.DoesNotContain("[@SettingsSaved]", system.Html);
				Assert.Equal(forwarding, store.Mailman.settings.userDefaultSettings.ForwardingAddress);
			}
			finally
			{
				store.Mailman.settings.userDefaultSettings = systemDefaults;
				store.Mailman.settings.Save();
			}
		}
	}
}
