using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using ZallaLio.Tests.Servers;
using Xunit;

namespace ZallaLio.Tests.Web
{
	// RSS feeds and stored files as the web host runs them, with feeds served by a listener on 127.0.0.1.
	[Collection("Servers")]
	public class RssFilesTests : IDisposable
	{
		private const string User = "rssfiles";
		private const string Password = "Secret-88y";
		private readonly ServerStore store;
		private static readonly int port = HostSite();

		// The service's remoting of the remote mail tests first, then the site.
		private static int HostSite()
		{
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(ZallaLio.Tests.Remoting.RemoteMailTests).TypeHandle);
			return SiteBrowser.HostSite();
		}

		public RssFilesTests(ServerStore store)
		{
			this.store = store;
			Assert.True(store.Mailman.AddUser(ServerStore.Domain, User, Password, User, global::EvbeDex.ZallaLio.MailStore.SecurityFlags.BasicUser, false, 0, ""));
		}

		// The free edition counts the store's users: the user goes again after each test.
		public void Dispose()
		{
			store.Mailman.DeleteUser(ServerStore.Domain, User);
			RenbeRix.HelperClasses.RemoteWrapper.UpdateMainRSSFeeds(new global::ZallaLio.RemoteInterface.DataClasses.RSSData());
		}

		private class Browser : SiteBrowser
		{
			public Browser(bool login = true, string user = User) : base(port, login ? user : null, Password)
			{
			}
		}

		// Serves one RSS document at http://127.0.0.1:<port>/feed.xml until disposed.
		private sealed class FeedServer : IDisposable
		{
			private readonly HttpListener listener = new HttpListener();
			public readonly string Url;

			public FeedServer(string xml)
			{
				int free = ServerStore.FreePort();
				Url = "http://127.0.0.1:" + free + "/feed.xml";
				listener.Prefixes.Add("http://127.0.0.1:" + free + "/");
				listener.Start();
				new Thread(() =>
				{
					while (listener.IsListening)
					{
						try
						{
							HttpListenerContext context = listener.GetContext();
							byte[] body = context.Request.Url.AbsolutePath == "/feed.xml" ? Encoding.UTF8.GetBytes(xml) : new byte[0];
							context.Response.StatusCode = body.Length == 0 ? 404 : 200;
							context.Response.OutputStream.Write(body, 0, body.Length);
							context.Response.Close();
						}
						catch (Exception) { }
					}
				}) { IsBackground = true }.Start();
			}

			public void Dispose()
			{
				listener.Stop();
			}
		}

		// A feed added through frmAddRss is fetched from its address; its list shows the item, and the
		// article page shows the item's text. An empty address is refused with the code's error.
		[Fact]
		public void AddFeedThenReadItsItem()
		{
			string token = Guid.NewGuid().ToString("N");
			using (FeedServer feed = new FeedServer("<rss version=\"2.0\"><channel><title>Local news</title><description>Feed</description>"
				+ "<item><title>Item " + token + "</title><description>Body " + token + "</description><pubDate>Mon, 14 Dec 2026 00:00:00 GMT</pubDate></item></channel></rss>"))
			{
				Browser user = new Browser();
				user.Get("Main/frmAddRss.aspx");
				user.Post("Main/frmAddRss.aspx", "ctl00$BPH$SaveNewFeed", "ctl00$MPH$NewFeedName_SettingText=News", "ctl00$MPH$NewFeedURL_SettingText=");
				Assert.Contains("Validation_NotBlank", user.Html);

				user.Get("Main/frmAddRss.aspx");
				user.Post("Main/frmAddRss.aspx", "ctl00$BPH$SaveNewFeed", "ctl00$MPH$NewFeedName_SettingText=News", "ctl00$MPH$NewFeedURL_SettingText=" + feed.Url);
				Assert.Contains("ClosePopup", user.Html);

				string uid = global::EvbeDex.Common.TextHelper.HashString(feed.Url).ToString();
				user.Get("Main/frmRSS.aspx?id=" + uid);
				Assert.Contains("Item " + token.Substring(0, 16), user.Html);
				string show = Regex.Match(user.Html, "frmRSS_Body.aspx\\?ID=" + uid + "&amp;show=(-?[0-9]+)").Groups[1].Value;

				user.Get("Main/frmRSS_Body.aspx?ID=" + uid + "&show=" + show);
				Assert.Contains("Body " + token, user.Html);
			}
		}

		// A file uploaded to storage and published on its page gets a download link from the link popup; another
		// client downloads the same bytes through Public/downloadfile.aspx.
		[Fact]
		public void UploadedFileDownloadsThroughItsLink()
		{
			Browser user = new Browser();
			user.Get("Main/frmStoredFiles.aspx?path=%5C");
			string token = Regex.Match(user.Html, "name=\"ctl00\\$MPH\\$uploadValidationToken\" value=\"([^\"]*)\"").Groups[1].Value;
			string content = "stored " + Guid.NewGuid().ToString("N");
			user.Send("UploadHandler.ashx?uploadValidationToken=" + token + "&pathField=%5C&userField=" + User + "&domainField=" + ServerStore.Domain + "&name=report.txt", "application/octet-stream", content);
			user.Get("Main/frmStoredFiles.aspx?path=%5C");
			Assert.Contains("report.txt", user.Html);

			// The file's row opens frmStoredFile, which publishes it.
			string filePage = HttpUtility.HtmlDecode(Regex.Match(user.Html, "data-url=\"/(Main/frmStoredFile.aspx[^\"]*)\"").Groups[1].Value);
			string id = filePage.Substring(filePage.IndexOf("ID=") + 3);
			user.Get(filePage);
			user.Post(filePage, "ctl00$BPH$btnSave", "ctl00$MPH$txtFileName_SettingText=report.txt", "ctl00$MPH$chkPublic_SettingCheck=on");
			Assert.Contains("downloadfile.aspx?f=", user.Html);

			user.Get("Main/frmPopupLinkFileFromStorage.aspx");
			user.Post("Main/frmPopupLinkFileFromStorage.aspx", "ctl00$BPH$OkButton", "ctl00$MPH$hiddenField2=" + id);
			string link = Regex.Match(user.Html, "radElement\\[0\\] = '([^']*)'").Groups[1].Value;
			Assert.Contains("downloadfile.aspx?f=", link);

			Browser other = new Browser(false);
			other.Get(link);
			other.Post(link, "DownloadButton");
			Assert.Equal(Encoding.UTF8.GetBytes(content), Encoding.GetEncoding("iso-8859-1").GetBytes(other.Html));
		}
	
		// The owner shares the calendar through the wizard (frmSelectResource, frmSharingPeople); the
		// permissions page lists the second user, who finds it among the items shared with him,
		// connects to it under a name of his own and finds it among his shares.
		[Fact]
		public void CalendarSharedWithAnotherUserIsSeenAndConnected()
		{
			const string Other = "rssfiles2";
			Assert.True(store.Mailman.AddUser(ServerStore.Domain, Other, Password, Other, global::EvbeDex.ZallaLio.MailStore.SecurityFlags.BasicUser, false, 0, ""));
			try
			{
				Browser owner = new Browser();
				owner.Get("Main/frmSelectResource.aspx");
				owner.Post("Main/frmSelectResource.aspx", "ctl00$BPH$btnNext", "ctl00$MPH$resource=radCals_SettingRadio");
				owner.Post("Main/frmSharingPeople.aspx?mode=add&wiz=true&type=Calendar&data=", "ctl00$BPH$btnSave",
					"ctl00$MPH$txtUser_SettingText=" + Other, "ctl00$MPH$ddAccess_SettingDropDown=Read");
				Assert.Contains(Other + "@" + ServerStore.Domain, owner.Html);

				Browser other = new Browser(true, Other);
				other.Get("Main/Sharing/frmMappedFolders.aspx");
				string connect = HttpUtility.HtmlDecode(Regex.Match(other.Html, "data-url=\"([^\"]*frmMappedFolder.aspx\\?type=Calendar&amp;owner=" + User + "[^\"]*)\"").Groups[1].Value);
				Assert.NotEmpty(connect);
				other.Get(connect.TrimStart('/'));
				other.Post(connect.TrimStart('/'), "ctl00$BPH$btnSave", "ctl00$MPH$txtFolderFriendlyName_SettingText=Team calendar");
				Assert.Contains("Team calendar", other.Html);
			}
			finally
			{
				store.Mailman.DeleteUser(ServerStore.Domain, Other);
			}
		}

		// An event of today and an open task saved through their pages show on the today page (its
		// calendar and task panels show while the domain shows calendar and tasks).
		[Fact]
		public void TodayPageShowsTheUsersEventsAndTasks()
		{
			global::EvbeDex.ZallaLio.MailStore.Domain domain;
			Assert.True(store.Mailman.GetDomain(ServerStore.Domain, out domain));
			bool showCalendar = domain.settings.showCalendar, showTasks = domain.settings.showTasks;
			domain.settings.showCalendar = domain.settings.showTasks = true;
			try
			{
				TodayPageShowsEventAndTask();
			}
			finally
			{
				domain.settings.showCalendar = showCalendar;
				domain.settings.showTasks = showTasks;
			}
		}

		private static void TodayPageShowsEventAndTask()
		{
			Browser user = new Browser();
			string token = Guid.NewGuid().ToString("N").Substring(0, 12);
			user.Get("Main/Calendar/frmEvent.aspx?popup=true");
			string start = Regex.Match(user.Html, "value=\"([^\"]*)\" name=\"ctl00\\$MPH\\$EventTimePicker_SettingStart\"").Groups[1].Value;
			string day = start.Substring(0, 10);
			user.Post("Main/Calendar/frmEvent.aspx?popup=true", "ctl00$BPH$btnSave", "ctl00$MPH$txtSubject_SettingText=Event " + token,
				"ctl00$MPH$EventTimePicker_SettingStart=" + day + "T00:10", "ctl00$MPH$EventTimePicker_SettingEnd=" + day + "T00:40");
			user.Get("Main/frmTask.aspx?popup=true");
			user.Post("Main/frmTask.aspx?popup=true", "ctl00$BPH$btnSaveText", "ctl00$MPH$SubjectBox_SettingText=Task " + token);

			user.Get("Main/frmToday.aspx");
			Assert.Contains("Event " + token, user.Html);
			Assert.Contains("Task " + token, user.Html);
		}
	
		// A domain admin's chat history search runs on the service and opens its results page, which
		// shows the search complete; the service holds no chat logs, so it finds none.
		[Fact]
		public void ChatHistorySearchShowsTheServicesResults()
		{
			const string Admin = "rssfiles3";
			Assert.True(store.Mailman.AddUser(ServerStore.Domain, Admin, Password, Admin, global::EvbeDex.ZallaLio.MailStore.SecurityFlags.BasicDomainAdmin, false, 0, ""));
			try
			{
				Browser admin = new Browser(true, Admin);
				admin.Get("Main/frmChatHistorySearch.aspx");
				admin.Post("Main/frmChatHistorySearch.aspx", "ctl00$BPH$btnSearch", "ctl00$MPH$txtFrom_SettingText=" + User);
				Assert.Contains("frmChatHistorySearchResults.aspx?searchGuid=", admin.Html);
				Assert.Matches("100[^0-9]{0,40}PerComplete", admin.Html);
			}
			finally
			{
				store.Mailman.DeleteUser(ServerStore.Domain, Admin);
			}
		}
	
		// A domain's instant messaging flag set through the service stays in domainConfig.xml across a
		// reload, and its admin then gets the chat section, whose search page opens. A domain of its own, so
		// that no settings the web host cached for the servers' domain stand in the way.
		[Fact]
		public void ChatShownForADomainWhoseIMMenuIsSaved()
		{
			const string Chat = "chat.test";
			string session = global::EvbeDex.ZallaLio.Remoting.EmailReports.RemoteWrapper.passStr;
			string path = Path.Combine(store.Root, "Domains", Chat);
			global::EvbeDex.ZallaLio.Remoting.Mail mail = new global::EvbeDex.ZallaLio.Remoting.Mail();
			// The free edition runs one domain: the test lifts the limit for its second one.
			int maxDomains = store.Mailman.settings.ServerSettings.maxDomains;
			store.Mailman.settings.ServerSettings.maxDomains = -1;
			mail.AddDomain(session, new global::ZallaLio.RemoteInterface.DataClasses.DomainData(Chat, path));
			store.Mailman.settings.ServerSettings.maxDomains = maxDomains;
			try
			{
				var settings = mail.GetDomainSettings(session, Chat);
				settings.showIMMenu = true;
				mail.SetDomainSettings(session, Chat, settings);
				store.Mailman.UnloadDomain(Chat);
				store.Mailman.LoadDomain(Chat);
				Assert.Contains("<showIMMenu>True</showIMMenu>", File.ReadAllText(Path.Combine(path, "domainConfig.xml")));
				Assert.True(mail.GetDomainSettings(session, Chat).showIMMenu);

				// The chat history pages let in only the domain's admins.
				Assert.True(store.Mailman.AddUser(Chat, User, Password, User, global::EvbeDex.ZallaLio.MailStore.SecurityFlags.BasicDomainAdmin, false, 0, ""));
				Browser user = new Browser(false);
				user.Get("login.aspx");
				user.Post("login.aspx", "ctl00$MPH$btnLogin", "ctl00$MPH$txtUserName=" + User + "@" + Chat, "ctl00$MPH$txtPassword=" + Password);
				user.Get("Default.aspx");
				Assert.Contains("Default.aspx?section=UserChat", user.Html);
				user.Get("Default.aspx?section=UserChat");
				Assert.Contains("Main/frmChatHistorySearch.aspx", user.Html);
				user.Get("Main/frmChatHistorySearch.aspx");
				Assert.Contains("btnSearch", user.Html);
			}
			finally
			{
				store.Mailman.DeleteDomain(Chat, true);
			}
		}
	
		// A visitor signs up to a double opt-in list on Public/list.aspx; the confirmation link
		// (Public/optin.aspx, as the opt-in message gives it) confirms the subscription.
		[Fact]
		public void SignUpToAListConfirmedThroughOptIn()
		{
			var list = new global::ZallaLio.Config.MailingLists.MailingList { ListAddress = "rssfiles-list", ModeratorAddress = User + "@" + ServerStore.Domain, DoubleOptIn = true };
			Assert.True(store.Mailman.AddList(ServerStore.Domain, list));
			try
			{
				Browser visitor = new Browser(false);
				string page = "Public/list.aspx?action=subscribe&email=visitor@remote.test&domain=" + ServerStore.Domain + "&list=rssfiles-list";
				visitor.Get(page);
				visitor.Post(page, "SubscribeButton");
				Assert.Contains("SubscriptionRequestReceived", visitor.Html);

				global::EvbeDex.ZallaLio.MailStore.MailingLists.MailingListManager manager;
				Assert.True(store.Mailman.GetMailingListManager(ServerStore.Domain, "rssfiles-list", out manager));
				Assert.DoesNotContain(manager.GetSubscribers(), s => s.EmailAddress == "visitor@remote.test");
				global::EvbeDex.ZallaLio.MailStore.Domain domain;
				Assert.True(store.Mailman.GetDomain(ServerStore.Domain, out domain));
				var subscriber = new global::EvbeDex.ZallaLio.MailStore.MailingLists.Data.SubscriberRepository(domain.Path)
					.GetSubscribersWithDetails().Single(s => s.EmailAddress == "visitor@remote.test");
				string message = new global::EvbeDex.ZallaLio.MailStore.MailingLists.DoubleOptInMessageFactory(domain.directory).GetDoubleOptInMessage(ServerStore.Domain, subscriber, manager.List).Value;
				string link = Regex.Match(message, "http://[^/\\s\"]*/([^\\s\"<]*optin\\.aspx\\?[^\\s\"<]*)").Groups[1].Value;
				visitor.Get(HttpUtility.HtmlDecode(link));
				Assert.Contains("visitor@remote.test", manager.GetSubscribers().Select(s => s.EmailAddress));
			}
			finally
			{
				global::EvbeDex.ZallaLio.MailStore.Domain owner;
				if (store.Mailman.GetDomain(ServerStore.Domain, out owner))
					owner.DeleteList("rssfiles-list");
				// The opt-in message waits in the spool (no delivery runs here): it goes, header and all.
				foreach (string header in Directory.GetFiles(store.Mailman.settings.PathSettings.spoolPath, "*.hdr", SearchOption.AllDirectories))
				{
					string message = Path.ChangeExtension(header, ".eml");
					if (File.Exists(message) && File.ReadAllText(message).Contains("visitor@remote.test"))
					{
						File.Delete(header);
						File.Delete(message);
					}
				}
			}
		}
	
		// Trusted senders typed one a line (as a browser posts them, CRLF) are saved by
		// frmTrustedSender and listed once each by frmTrustedSenders.
		[Fact]
		public void TrustedSendersAddedAreListedOnce()
		{
			Browser user = new Browser();
			for (int i = 0; i < 2; i++)
			{
				user.Get("Main/frmTrustedSender.aspx?popup=true");
				user.Post("Main/frmTrustedSender.aspx?popup=true", "ctl00$BPH$SaveButton", "ctl00$MPH$ValueSetting_SettingText=friend@remote.test\r\ntrusted.test");
			}
			user.Get("Main/frmTrustedSenders.aspx");
			Assert.Equal(1, Regex.Matches(user.Html, ">friend@remote.test<").Count);
			Assert.Equal(1, Regex.Matches(user.Html, ">trusted.test<").Count);
		}
	}
}
