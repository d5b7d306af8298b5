using System;
using System.Text.RegularExpressions;
using System.Web;
using EvbeDex.ZallaLio.MailStore;
using ZallaLio.Tests.Servers;
using Xunit;

namespace ZallaLio.Tests.Web
{
	// The site's text areas as the web host serves them: a task's description, in the page and in its
	// UpdatePanel redrawn by the status list's async postback, as a browser's MicrosoftAjax posts it.
	[Collection("Servers")]
	public class TextAreaPostBackTests : IDisposable
	{
		private const string User = "tess";
		private static readonly int port = SiteBrowser.HostSite();
		private readonly ServerStore store;

		public TextAreaPostBackTests(ServerStore store)
		{
			this.store = store;
			global::EvbeDex.ZallaLio.MailStore.User user;
			if (!store.Mailman.GetUser(ServerStore.Domain, User, out user))
				Assert.True(store.Mailman.AddUser(ServerStore.Domain, User, "Secret-88y", User, SecurityFlags.BasicUser, false, 0, ""));
		}

		// The user goes again after each test: the store's free edition counts ten users.
		public void Dispose()
		{
			store.Mailman.DeleteUser(ServerStore.Domain, User);
		}

		// The text area's value as a browser takes it: entities decoded, one line break right
		// after the start tag dropped.
		private static string BrowserValue(string html)
		{
			string text = HttpUtility.HtmlDecode(Regex.Match(html, "<textarea[^>]*>(.*?)</textarea>", RegexOptions.Singleline).Groups[1].Value);
			return text.StartsWith("\r\n") ? text.Substring(2) : text.StartsWith("\n") ? text.Substring(1) : text;
		}

		// A text area posts back exactly the text it was given, in a page's render and in an UpdatePanel's
		// partial one: no tabs of the writer's indentation come before it, so a task saved after its status
		// was changed keeps the description typed.
		[Fact]
		public void TextAreaPostsBackItsTextUnchanged()
		{
			SiteBrowser tess = new SiteBrowser(port, User, "Secret-88y");
			const string page = "Main/frmTask.aspx?popup=true";
			const string status = "ctl00$MPH$ComboStatus_SettingDropDown";
			foreach (string typed in new[] { "bob@example.test", "A list.\r\nSecond line", "\r\nafter a blank line" })
				foreach (bool partial in new[] { false, true })
				{
					tess.Get(page);
					tess.Post(page, status, partial
						? new[] { "ctl00$MPH$ckeditor=" + typed, "ctl00$ScriptManager1=ctl00$MPH$UP0|" + status, "__ASYNCPOST=true" }
						: new[] { "ctl00$MPH$ckeditor=" + typed });
					Assert.Equal(partial, tess.Html.Contains("|updatePanel|ctl00_MPH_UP0|"));
					Assert.Equal(typed, BrowserValue(tess.Html));
				}
		}
	}
}
