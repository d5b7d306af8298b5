using EvbeDex.ZallaLio.MailStore;
using ZallaLio.Tests.Servers;
using Xunit;

namespace ZallaLio.Tests.Web
{
	// The auto-responder page (Main/frmMyAutoResponder) as the web host serves it: its check box and format list
	// post back when changed, so the tab and the editor they open are there before Save.
	[Collection("Servers")]
	public class AutoResponderPageTests
	{
		private readonly ServerStore store;
		private static readonly int port = SiteBrowser.HostSite();

		public AutoResponderPageTests(ServerStore store)
		{
			this.store = store;
		}

		// Ticking Enabled opens the Setup tab, choosing HTML shows the HTML editor, and the body typed there is saved.
		[Fact]
		public void AnHtmlReplyTypedAfterChoosingHtmlIsSaved()
		{
			const string page = "Main/frmMyAutoResponder.aspx";
			Assert.True(store.Mailman.AddUser(ServerStore.Domain, "away", "Lamp#2026pw", "Away", SecurityFlags.BasicUser, false, 0, ""));
			try
			{
				SiteBrowser user = new SiteBrowser(port, "away", "Lamp#2026pw");
				user.Get(page);
				Assert.Contains("class=\"tab disabled\"", user.Html);
				Assert.Contains("__doPostBack(\\&#39;ctl00$MPH$chkEnabled_SettingCheck", user.Html);
				user.Post(page, "ctl00$MPH$chkEnabled_SettingCheck", "ctl00$MPH$chkEnabled_SettingCheck=on", "ctl00$MPH$drpOptions_SettingDropDown=plain");
				Assert.DoesNotContain("class=\"tab disabled\"", user.Html);
				Assert.Contains("__doPostBack(\\&#39;ctl00$MPH$drpOptions_SettingDropDown", user.Html);
				user.Post(page, "ctl00$MPH$drpOptions_SettingDropDown", "ctl00$MPH$chkEnabled_SettingCheck=on", "ctl00$MPH$drpOptions_SettingDropDown=html");
				Assert.DoesNotContain("name=\"ctl00$MPH$txtBody\"", user.Html);
				user.Post(page, "ctl00$BPH$btnSave", "ctl00$MPH$chkEnabled_SettingCheck=on", "ctl00$MPH$drpOptions_SettingDropDown=html",
					"ctl00$MPH$txtSubject_SettingText=Away", "ctl00$MPH$ckeditor=<p>Back on Monday</p>");

				User away;
				Assert.True(store.Mailman.GetUser("away@" + ServerStore.Domain, out away));
				Assert.True(away.Settings.useAutoResponse);
				Assert.True(away.Settings.autoResponder.ishtml);
				Assert.Equal("<p>Back on Monday</p>", away.Settings.autoResponder.body);
			}
			finally
			{
				store.Mailman.DeleteUser(ServerStore.Domain, "away");
			}
		}
	}
}
