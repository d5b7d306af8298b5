using EvbeDex.ZallaLio.MailStore;
using ZallaLio.Tests.Servers;
using Xunit;

namespace ZallaLio.Tests.Web
{
	// The system admin's defaults of new users (SystemAdmin/frmDefaultUserSettings) and the older subscriber
	// page's download of a list's addresses (Main/MailReadFiles/frmGetAttachment), as the web host serves them.
	[Collection("Servers")]
	public class UserDefaultsAndListExportTests
	{
		private const string Admin = "defaultsadmin";
		private const string Password = "Chief#2026pw";
		private readonly ServerStore store;
		private readonly global::EvbeDex.ZallaLio.Remoting.Mail mail = new global::EvbeDex.ZallaLio.Remoting.Mail();
		private readonly string pass = global::EvbeDex.ZallaLio.Remoting.EmailReports.RemoteWrapper.passStr;
		private static readonly int port = HostSite();

		// The service's remoting of the remote mail tests first, then the site.
		private static int HostSite()
		{
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(ZallaLio.Tests.Remoting.RemoteMailTests).TypeHandle);
			return SiteBrowser.HostSite();
		}

		public UserDefaultsAndListExportTests(ServerStore store)
		{
			this.store = store;
		}

		// Saved by the system admin, the defaults are what a user added afterwards on the domain admin's user
		// page starts with, while the domain keeps no defaults of its own.
		[Fact]
		public void SystemDefaultsReachAUserAddedAfterwards()
		{
			const string field = "ctl00$MPH$wucUserSettings$";
			Domain domain;
			Assert.True(store.Mailman.GetDomain(ServerStore.Domain, out domain));
			DefaultUserSettings domainDefaults = domain.settings.NewUserDefaultSettings;
			global::ZallaLio.Config.UserDefaultSettings systemDefaults = store.Mailman.settings.userDefaultSettings;
			domain.settings.NewUserDefaultSettings = null;
			Assert.True(store.Mailman.AddUser(ServerStore.Domain, Admin, Password, Admin, SecurityFlags.BasicDomainAdmin, false, 0, ""));
			try
			{
				SiteBrowser system = new SiteBrowser(port);
				system.Get("login.aspx");
				system.Post("login.aspx", "ctl00$MPH$btnLogin", "ctl00$MPH$txtUserName=admin", "ctl00$MPH$txtPassword=admin");
				system.Get("SystemAdmin/frmDefaultUserSettings.aspx");
				system.Post("SystemAdmin/frmDefaultUserSettings.aspx", "ctl00$BPH$btnSave", field + "txtReplyIndicator_SettingText=}}");
				Assert.Contains("[@SettingsSaved]", system.Html);

				SiteBrowser admin = new SiteBrowser(port, Admin, Password);
				admin.Get("DomainAdmin/frmUser.aspx");
				Assert.Contains("value=\"}}\" name=\"" + field + "txtReplyIndicator_SettingText\"", admin.Html);
				admin.Post("DomainAdmin/frmUser.aspx", "ctl00$BPH$btnSave", field + "txtReplyIndicator_SettingText=}}", field + "txtUserName_SettingText=newcomer",
					field + "txtPassword_SettingText=Kite#2026pw", field + "txtConfirmPassword_SettingText=Kite#2026pw");
				Assert.Equal("}}", mail.GetUsersMailSettings(pass, "newcomer@" + ServerStore.Domain).replyMessageIndicator);
			}
			finally
			{
				store.Mailman.DeleteUser(ServerStore.Domain, "newcomer");
				store.Mailman.DeleteUser(ServerStore.Domain, Admin);
				domain.settings.NewUserDefaultSettings = domainDefaults;
				store.Mailman.settings.userDefaultSettings = systemDefaults;
				store.Mailman.settings.Save();
			}
		}

		// The subscriber page links the download of the list's addresses, one a line.
		[Fact]
		public void SubscriberPageDownloadsTheListsSubscribers()
		{
			Assert.True(store.Mailman.AddUser(ServerStore.Domain, Admin, Password, Admin, SecurityFlags.BasicDomainAdmin, false, 0, ""));
			mail.AddMailList(pass, ServerStore.Domain, new global::ZallaLio.Config.MailingLists.MailingList { ListAddress = "export", ModeratorAddress = Admin + "@" + ServerStore.Domain });
			try
			{
				mail.AddMailListSubscribers(pass, "export@" + ServerStore.Domain, new[] { "alice@example.net", "bob@example.org" }, global::ZallaLio.Config.MailingLists.ListSubscriberType.Subscriber);
				SiteBrowser admin = new SiteBrowser(port, Admin, Password);
				admin.Get("DomainAdmin/ListAdmin/frmSubscriberManagement.aspx?listname=export");
				string link = System.Text.RegularExpressions.Regex.Match(admin.Html, "<a href=\"([^\"]*frmGetAttachment[^\"]*)\">").Groups[1].Value;
				admin.Get(System.Web.HttpUtility.HtmlDecode(link));
				Assert.Equal("attachment; filename=\"list.txt\"", admin.Disposition);
				Assert.Equal("alice@example.net\r\nbob@example.org\r\n", admin.Html.Replace(System.Environment.NewLine, "\r\n"));
			}
			finally
			{
				mail.DeleteMailListByName(pass, ServerStore.Domain, "export");
				store.Mailman.DeleteUser(ServerStore.Domain, Admin);
			}
		}
	}
}
