using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Hosting;
using EvbeDex.ZallaLio;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.RelayServer;
using EvbeDex.ZallaLio.Remoting;
using ZallaLio.RemoteInterface.DataClasses;
using ZallaLio.Tests.Servers;
using Xunit;

namespace ZallaLio.Tests.Web
{
	// The domain administrator's screens as the web host serves them (the site in its own
	// application domain, the service objects of this process over remoting), driven over HTTP.
	[Collection("Servers")]
	public class DomainAdminTests : IDisposable
	{
		private const string Admin = "dadmin";
		private const string Password = "Chief#2026pw";
		// The IM server replacement listens on 17002 before the site starts: the site's own two-way
		// remoting takes the first free port from 17002.
		private static readonly Process im = StartImServer();
		private static readonly int port = StartSite();
		private readonly ServerStore store;
		private readonly Mail mail = new Mail();
		private readonly string pass = global::EvbeDex.ZallaLio.Remoting.EmailReports.RemoteWrapper.passStr;
		private readonly CookieContainer cookies = new CookieContainer();

		public DomainAdminTests(ServerStore store)
		{
			this.store = store;
			Assert.True(store.Mailman.AddUser(ServerStore.Domain, Admin, Password, "Domain Admin", SecurityFlags.BasicDomainAdmin, false, 0, ""));
			// The login is tried a second time with a new form when the site fails its first post (seen now and then
			// when this class runs after another hosted site); a constructor that throws still removes its admin.
			try
			{
				try { LogIn(); }
				catch (WebException) { LogIn(); }
			}
			catch
			{
				Dispose();
				throw;
			}
		}

		private void LogIn()
		{
			string login = Get("login.aspx");
			Post("login.aspx", login, "", new NameValueCollection { { "ctl00$MPH$txtUserName", Admin + "@" + ServerStore.Domain }, { "ctl00$MPH$txtPassword", Password }, { "ctl00$MPH$btnLogin", "Login" } });
		}

		// The free edition counts the store's users: the admin goes again after each test.
		public void Dispose()
		{
			store.Mailman.DeleteUser(ServerStore.Domain, Admin);
		}

		private static Process StartImServer()
		{
			string root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../.."));
			Process server = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(root, "stubs", "RemoteIMInterface", "Server", "bin", "Debug", "RemoteIMServer.exe") + "\"") { UseShellExecute = false, RedirectStandardOutput = true });
			// xunit runs the tests in an application domain of their own: it unloads before the process ends.
			AppDomain.CurrentDomain.DomainUnload += (sender, e) => server.Kill();
			Assert.StartsWith("Instant messaging server", server.StandardOutput.ReadLine());
			return server;
		}

		private static int StartSite()
		{
			RuntimeHelpers.RunClassConstructor(typeof(ZallaLio.Tests.Remoting.RemoteMailTests).TypeHandle);
			string site = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../src/RenbeRix"));
			Type hostType = Assembly.LoadFrom(Path.Combine(site, "bin", "WebHost.exe")).GetType("WebHost.SiteHost");
			object host = ApplicationHost.CreateApplicationHost(hostType, "/", site);
			int free = ServerStore.FreePort();
			hostType.GetMethod("Start").Invoke(host, new object[] { free });
			return free;
		}

		private string Send(string page, byte[] body)
		{
			HttpWebRequest request = (HttpWebRequest)WebRequest.Create("http://127.0.0.1:" + port + "/" + page);
			request.CookieContainer = cookies;
			if (body != null)
			{
				request.Method = "POST";
				request.ContentType = "application/x-www-form-urlencoded";
				using (Stream stream = request.GetRequestStream())
					stream.Write(body, 0, body.Length);
			}
			using (WebResponse response = request.GetResponse())
			using (StreamReader reader = new StreamReader(response.GetResponseStream()))
				return reader.ReadToEnd();
		}

		private string Get(string page)
		{
			return Send(page, null);
		}

		// Posts the page's form back as a browser does: its fields as shown, the changed ones, and
		// the control that raised the postback.
		private string Post(string page, string html, string target, NameValueCollection changes)
		{
			Dictionary<string, string> form = new Dictionary<string, string>();
			foreach (Match input in Regex.Matches(html, "<input type=\"(?:text|hidden|password)\"[^>]*>"))
			{
				Match name = Regex.Match(input.Value, "name=\"([^\"]+)\"");
				Match value = Regex.Match(input.Value, "value=\"([^\"]*)\"");
				if (name.Success)
					form[name.Groups[1].Value] = value.Success ? HttpUtility.HtmlDecode(value.Groups[1].Value) : "";
			}
			foreach (Match select in Regex.Matches(html, "<select name=\"([^\"]+)\"[^>]*>\\s*(?:<option[^>]*value=\"([^\"]*)\")?"))
				form[select.Groups[1].Value] = Regex.Match(select.Value + html.Substring(select.Index + select.Length), "selected=\"selected\" value=\"([^\"]*)\"").Groups[1].Value;
			foreach (string key in changes)
				form[key] = changes[key];
			form["__EVENTTARGET"] = target;
			StringBuilder body = new StringBuilder();
			foreach (KeyValuePair<string, string> field in form)
				body.Append(HttpUtility.UrlEncode(field.Key)).Append('=').Append(HttpUtility.UrlEncode(field.Value)).Append('&');
			return Send(page, Encoding.ASCII.GetBytes(body.ToString()));
		}

		private static string Notice(string html)
		{
			return Regex.Match(html, "notifier.spawn\\(\\{[^}]*text: \"([^\"]*)\"").Groups[1].Value;
		}

		[Fact]
		public void UserIsAddedWithItsQuotaEditedAndAnEmptyNameOrAWeakPasswordRefused()
		{
			const string page = "DomainAdmin/frmAddEditUser.aspx";
			string form = Get(page);
			Assert.Equal("Invalid UserName", Notice(Post(page, form, "ctl00$BPH$btnOK", new NameValueCollection { { "ctl00$MPH$txtPass1", "Kite#2026pw" }, { "ctl00$MPH$txtPass2", "Kite#2026pw" } })));
			Assert.Equal("The password cannot be blank.", Notice(Post(page, form, "ctl00$BPH$btnOK", new NameValueCollection { { "ctl00$MPH$txtUserName", "quota" } })));
			Assert.Equal("[@PasswordLength]", Notice(Post(page, form, "ctl00$BPH$btnOK", new NameValueCollection { { "ctl00$MPH$txtUserName", "quota" }, { "ctl00$MPH$txtPass1", "ab" }, { "ctl00$MPH$txtPass2", "ab" } })));
			Assert.False(store.Mailman.GetUser(ServerStore.Domain, "quota", out global::EvbeDex.ZallaLio.MailStore.User refused));
			try
			{
				Post(page, form, "ctl00$BPH$btnOK", new NameValueCollection { { "ctl00$MPH$txtUserName", "quota" }, { "ctl00$MPH$txtPass1", "Kite#2026pw" }, { "ctl00$MPH$txtPass2", "Kite#2026pw" } });
				const string edit = page + "?mode=edit&email=quota@" + ServerStore.Domain;
				Post(edit, Get(edit), "ctl00$BPH$btnOK", new NameValueCollection { { "ctl00$MPH$txtMaxMailboxSize", "75" } });
				Assert.Equal(75, mail.GetUsersMailSettings(pass, "quota@" + ServerStore.Domain).maxSize);
			}
			finally
			{
				store.Mailman.DeleteUser(ServerStore.Domain, "quota");
			}
		}

		[Fact]
		public void UserPageAddsAUserWithTheDomainsNewUserDefaults()
		{
			const string field = "ctl00$MPH$wucUserSettings$";
			Domain domain;
			Assert.True(store.Mailman.GetDomain(ServerStore.Domain, out domain));
			DefaultUserSettings defaults = domain.settings.NewUserDefaultSettings;
			try
			{
				const string defaultsPage = "DomainAdmin/frmNewUserDefaultSettings.aspx";
				Assert.Equal("[@SettingsSaved]", Notice(Post(defaultsPage, Get(defaultsPage), "ctl00$BPH$btnSave", new NameValueCollection { { field + "txtReplyIndicator_SettingText", "]]" } })));
				const string page = "DomainAdmin/frmUser.aspx";
				string form = Get(page);
				Assert.Equal("[@PasswordLength]", Notice(Post(page, form, "ctl00$BPH$btnSave", new NameValueCollection { { field + "txtUserName_SettingText", "newbie" }, { field + "txtPassword_SettingText", "ab" }, { field + "txtConfirmPassword_SettingText", "ab" } })));
				Post(page, form, "ctl00$BPH$btnSave", new NameValueCollection { { field + "txtUserName_SettingText", "newbie" }, { field + "txtPassword_SettingText", "Kite#2026pw" }, { field + "txtConfirmPassword_SettingText", "Kite#2026pw" } });
				Assert.Equal("]]", mail.GetUsersMailSettings(pass, "newbie@" + ServerStore.Domain).replyMessageIndicator);
			}
			finally
			{
				store.Mailman.DeleteUser(ServerStore.Domain, "newbie");
				domain.settings.NewUserDefaultSettings = defaults;
			}
		}

		// A user who signs in through the directory is edited on the user page too while the domain has no
		// directory integration.
		[Fact]
		public void UserPageSavesADirectoryUsersSettings()
		{
			const string field = "ctl00$MPH$wucUserSettings$";
			// Flags of its own: SecurityFlags.BasicUser is shared by the users added with it.
			Assert.True(store.Mailman.AddUser(ServerStore.Domain, "directory", "Kite#2026pw", "Directory User", new SecurityFlags(false, false), false, 0, ""));
			try
			{
				global::EvbeDex.ZallaLio.MailStore.User user;
				Assert.True(store.Mailman.GetUser(ServerStore.Domain, "directory", out user));
				user.Security.AuthType = global::ZallaLio.Config.AuthenticationType.MicrosoftActiveDirectory;
				user.Save();
				const string page = "DomainAdmin/frmUser.aspx?username=directory";
				Post(page, Get(page), "ctl00$BPH$btnSave", new NameValueCollection { { field + "txtReplyIndicator_SettingText", "]]" } });
				Assert.Equal("]]", mail.GetUsersMailSettings(pass, "directory@" + ServerStore.Domain).replyMessageIndicator);
			}
			finally
			{
				store.Mailman.DeleteUser(ServerStore.Domain, "directory");
			}
		}

		[Fact]
		public void AliasIsMadeToTwoUsers()
		{
			const string page = "DomainAdmin/frmAddEditAlias.aspx";
			try
			{
				Post(page, Get(page), "ctl00$MPH$btnOK", new NameValueCollection { { "ctl00$MPH$txtName", "team" }, { "ctl00$MPH$txtEmails", "alice@" + ServerStore.Domain + "\r\nbob@" + ServerStore.Domain } });
				Assert.Contains("alice@" + ServerStore.Domain + "\r\nbob@" + ServerStore.Domain, HttpUtility.HtmlDecode(Get(page + "?mode=Edit&Alias=team")));
			}
			finally
			{
				mail.DeleteAlias(pass, ServerStore.Domain, "team");
			}
		}

		[Fact]
		public void MailingListIsCreatedWithADigestAndTwoSubscribers()
		{
			const string page = "DomainAdmin/frmListSettings.aspx";
			Domain domain;
			Assert.True(store.Mailman.GetDomain(ServerStore.Domain, out domain));
			domain.settings.showListMenu = true; // the lists page logs out a domain that doesn't show lists
			try
			{
				Post(page, Get(page), "ctl00$BPH$btnSave", new NameValueCollection
				{
					{ "ctl00$MPH$txtListName_SettingText", "news" }, { "ctl00$MPH$lstListAdmin_SettingDropDown", Admin + "@" + ServerStore.Domain },
					{ "ctl00$MPH$chkEnableDigestMode_SettingCheck", "on" }, { "ctl00$MPH$txtDigestSubject_SettingText", "News digest" }
				});
				string id = Regex.Match(Get("DomainAdmin/frmLists.aspx"), "data-id=\"(\\d+)\"").Groups[1].Value;
				string subscriber = "DomainAdmin/frmListSubscriber.aspx?id=0&listtype=subscribers&listid=" + id;
				Assert.Contains("ClosePopup()", Post(subscriber, Get(subscriber), "ctl00$BPH$SaveIcon", new NameValueCollection { { "ctl00$MPH$EmailAddressSettingMulti_SettingText", "alice@" + ServerStore.Domain + "\r\nbob@" + ServerStore.Domain } }));

				Assert.Contains("value=\"News digest\"", Get(page + "?id=" + id));
				string subscribers = Get("DomainAdmin/frmListSubscribers.aspx?list=subscribers&listid=" + id);
				Assert.Contains("<td>alice@" + ServerStore.Domain + "</td>", subscribers);
				Assert.Contains("<td>bob@" + ServerStore.Domain + "</td>", subscribers);
			}
			finally
			{
				mail.DeleteMailListByName(pass, ServerStore.Domain, "news");
				domain.settings.showListMenu = false;
			}
		}

		[Fact]
		public void SubscriberSearchIsDroppedByTheClearButton()
		{
			mail.AddMailList(pass, ServerStore.Domain, new global::ZallaLio.Config.MailingLists.MailingList { ListAddress = "clearing", ModeratorAddress = Admin + "@" + ServerStore.Domain });
			try
			{
				mail.AddMailListSubscribers(pass, "clearing@" + ServerStore.Domain, new[] { "alice@example.net", "bob@example.org" }, global::ZallaLio.Config.MailingLists.ListSubscriberType.Subscriber);
				string page = "DomainAdmin/frmListSubscribers.aspx?list=subscribers&listid=" + mail.GetMailListByName(pass, ServerStore.Domain, "clearing").ID;
				string html = Post(page, Get(page), "ctl00$MPH$SearchBar$btnGo", new NameValueCollection { { "ctl00$MPH$SearchBar$FilterBox", "alice" } });
				Assert.Contains("<td>alice@example.net</td>", html);
				Assert.DoesNotContain("<td>bob@example.org</td>", html);
				Assert.Contains("<td>bob@example.org</td>", Post(page, html, "ctl00$MPH$SearchBar$btnClear", new NameValueCollection()));
			}
			finally
			{
				mail.DeleteMailListByName(pass, ServerStore.Domain, "clearing");
			}
		}

		[Fact]
		public void EmptyPosterListUploadShowsTheError()
		{
			const string page = "DomainAdmin/frmListedUpload.aspx?listid=1&listtype=whitelist";
			SiteBrowser admin = new SiteBrowser(port, Admin, Password);
			admin.Get(page);
			admin.Upload(page, "ctl00$BPH$UploadButton", "ctl00$MPH$FileUploader$fileInput", "posters.csv", "text/csv", "");
			Assert.Equal("[DomainAdmin.frmListedUpload_UnableToImportInvalidFile]", Notice(admin.Html));
		}

		[Fact]
		public void OlderListPagesSetADigestSettingAndASubscriber()
		{
			Domain domain;
			Assert.True(store.Mailman.GetDomain(ServerStore.Domain, out domain));
			domain.settings.showListMenu = true; // the save returns to the lists page
			mail.AddMailList(pass, ServerStore.Domain, new global::ZallaLio.Config.MailingLists.MailingList { ListAddress = "oldnews", ModeratorAddress = Admin + "@" + ServerStore.Domain });
			try
			{
				const string digest = "DomainAdmin/frmListDigestSettings.aspx?listname=oldnews";
				Post(digest, Get(digest), "ctl00$MPH$SaveTextImageButton", new NameValueCollection { { "ctl00$MPH$txtSubject", "Old digest" }, { "ctl00$MPH$txtSeparator", "----" } });
				const string subscribers = "DomainAdmin/ListAdmin/frmSubscriberManagement.aspx?listname=oldnews";
				Post(subscribers, Get(subscribers), "ctl00$MPH$btnAdd", new NameValueCollection { { "ctl00$MPH$txtAdd", "alice@" + ServerStore.Domain } });

				global::ZallaLio.Config.MailingLists.MailingList list = mail.GetMailListByName(pass, ServerStore.Domain, "oldnews");
				Assert.Equal("Old digest", list.DigestSubject);
				Assert.Equal("----", mail.GetMailListFile(pass, ServerStore.Domain, list.ID, global::ZallaLio.Config.MailingLists.SystemMessageType.DigestSeparator).Value);
				Assert.Equal(new[] { "alice@" + ServerStore.Domain }, mail.GetMailListSubscribers(pass, ServerStore.Domain, "oldnews").Select(s => s.EmailAddress));
			}
			finally
			{
				mail.DeleteMailListByName(pass, ServerStore.Domain, "oldnews");
				domain.settings.showListMenu = false;
			}
		}

		[Fact]
		public void DomainSettingsPageSetsTheMailingListAddressOfDoubleOptIn()
		{
			const string page = "DomainAdmin/frmDomainSettings.aspx";
			Domain domain;
			Assert.True(store.Mailman.GetDomain(ServerStore.Domain, out domain));
			try
			{
				Assert.Equal("[@SettingsSaved]", Notice(Post(page, Get(page), "ctl00$BPH$btnSave", new NameValueCollection { { "ctl00$MPH$txtMailingListHostHeader_SettingText", "lists.example.test" }, { "ctl00$MPH$txtMailingListHostHeader_SettingCheck", "on" }, { "ctl00$MPH$txtDisableDelivery_SettingText", "5" } })));
				Assert.True(domain.settings.MailingListBaseUrlEnabled);
				Assert.Equal("lists.example.test", domain.settings.MailingListBaseUrl);
			}
			finally
			{
				domain.settings.MailingListBaseUrlEnabled = false;
				domain.settings.MailingListBaseUrl = "";
			}
		}

		[Fact]
		public void ResourceIsAddedToTheDomainsList()
		{
			const string page = "DomainAdmin/frmDomainResource.aspx";
			Assert.Contains("ClosePopup()", Post(page, Get(page), "ctl00$BPH$SaveButton", new NameValueCollection { { "ctl00$MPH$txtName_SettingText", "Board room" }, { "ctl00$MPH$cbIsRoom_SettingCheck", "on" } }));
			string id = Regex.Match(Get("DomainAdmin/frmDomainResources.aspx"), "data-id=\"(\\w+)\"[^>]*>.*?<td>Board room</td>").Groups[1].Value;
			Assert.NotEmpty(id);
			mail.DeleteDomainResource(new UserData { userName = Admin, domain = ServerStore.Domain, sessionStr = pass }, ServerStore.Domain, id);
		}
		[Fact]
		public void ResourceRenameWithNoRowChosenShowsTheError()
		{
			const string page = "DomainAdmin/frmDomainResources.aspx";
			Assert.Equal("[@EditErrorText]", Notice(Post(page, Get(page), "ctl00$BPH$btnRename", new NameValueCollection())));
		}
		[Fact]
		public void ImGroupIsAddedWithAMemberOnTheImServerReplacement()
		{
			const string access = "DomainAdmin/IMAdmin/frmEditUserAccess.aspx";
			string page = Get(access); // the IM server gets the domain on the first visit
			page = Get(access);
			string alice = Regex.Match(page, "name=\"([^\"]+)\" />\\s*</td><td>[^<]*</td><td>[^<]*</td><td>alice@").Groups[1].Value;
			Assert.Equal("User IM access has been saved.", Notice(Post(access, page, "ctl00$MPH$btnSave", new NameValueCollection { { alice, "on" } })));

			const string group = "DomainAdmin/IMAdmin/frmAddEditGroup.aspx";
			Post(group, Get(group), "ctl00$MPH$btnOK", new NameValueCollection { { "ctl00$MPH$txtName", "chatters" }, { "ctl00$MPH$txtEmails", "alice@" + ServerStore.Domain } });
			Assert.Contains(">chatters@" + ServerStore.Domain + "<", Get("DomainAdmin/IMAdmin/frmGroupAdministration.aspx"));
			Assert.Contains(">\r\nalice@" + ServerStore.Domain + "<", Get(group + "?mode=Edit&Group=chatters@" + ServerStore.Domain));
		}

		[Fact]
		public void DomainContentFilterDeletesAMatchingMessage()
		{
			const string rule = "DomainAdmin/frmaddeditdomaincontentfilter.aspx";
			Domain domain;
			Assert.True(store.Mailman.GetDomain(ServerStore.Domain, out domain));
			try
			{
				Assert.Contains("frmaddeditdomaincontentfilter", Post("DomainAdmin/frmDomainContentFiltering.aspx", Get("DomainAdmin/frmDomainContentFiltering.aspx"), "ctl00$MPH$btnAddRule", new NameValueCollection()));
				string html = Post(rule, Get(rule), "crbMain$btnNext", new NameValueCollection { { "crbMain$lstRuleType", "Subject" } });
				html = Post(rule, html, "crbMain$btnNext", new NameValueCollection { { "crbMain$txtText", "drop-me" } });
				html = Post(rule, html, "crbMain$btnNext", new NameValueCollection { { "crbMain$lstCondition", "Contains" } });
				Assert.Contains("then delete message", Post(rule, html, "crbMain$btnAdd", new NameValueCollection { { "crbMain$lstActions", "Delete Message" } }));

				MailboxManager mm;
				Assert.True(store.Mailman.GetMailboxManager("alice@" + ServerStore.Domain, out mm));
				string tag = Guid.NewGuid().ToString("N");
				string spool = store.Mailman.settings.PathSettings.spoolPath;
				foreach (string subject in new[] { "drop-me " + tag, "keep " + tag })
					SpoolMessage.AddMessageToSpool(spool, "carol@" + ServerStore.Domain, new[] { "alice@" + ServerStore.Domain }, "Subject: " + subject + "\r\n\r\nhello\r\n");
				store.Mailman.settings.DeliverySettings.relayInterval = 100;
				DeliveryManager delivery = DeliveryManager.Get();
				delivery.Start();
				Func<string, bool> delivered = subject => mm.Inbox.MessageArr.Cast<MailMessage>().Any(m => m.Header["subject"].Contains(subject));
				for (int i = 0; i < 300 && !(delivered("keep " + tag) && Directory.GetFiles(spool, "*.eml", SearchOption.AllDirectories).Length == 0); i++)
					System.Threading.Thread.Sleep(100);
				delivery.Stop();
				Assert.True(delivered("keep " + tag));
				Assert.False(delivered("drop-me " + tag));
			}
			finally
			{
				domain.settings.contentFilterGroups = new global::ZallaLio.Config.ContentFilters.ContentFilterGroup[0];
			}
		}

		[Fact]
		public void SpamCheckWeightSetByTheDomainAdminIsTheDomainsSpamFilter()
		{
			const string page = "DomainAdmin/frmDomainSpamAdministration.aspx";
			Domain domain;
			Assert.True(store.Mailman.GetDomain(ServerStore.Domain, out domain));
			try
			{
				string adding = Post(page, Get(page), "ctl00$MPH$btnAdd", new NameValueCollection());
				string check = Regex.Match(adding, "<option selected=\"selected\" value=\"([^\"]+)\"").Groups[1].Value;
				Post(page, adding, "ctl00$MPH$btnOK", new NameValueCollection { { "ctl00$MPH$lstExclusive", check }, { "ctl00$MPH$txtWeight", "15" } });
				Assert.Equal(15, domain.settings.spamFilters.Single(f => f.check.name == check).Weight);
				Assert.Contains(check + " [Weight = 15]", Get(page));
			}
			finally
			{
				domain.settings.spamFilters = new SpamFilter[0];
			}
		}

		// The server's default skin picked by the domain admin is stored as its fixed value, the one the skin
		// lookup knows, not as the list's text.
		[Fact]
		public void ServerDefaultSkinIsStoredByItsValue()
		{
			const string page = "Main/frmSkinning.aspx?level=domain";
			Domain domain;
			Assert.True(store.Mailman.GetDomain(ServerStore.Domain, out domain));
			string skin = domain.settings.defaultSkin;
			try
			{
				Post(page, Get(page), "ctl00$BPH$btnSave", new NameValueCollection { { "ctl00$MPH$lstSkins_SettingDropDown", "Use Server Default" },
					{ "ctl00$MPH$titleBarColor_SettingText", "#336699" }, { "ctl00$MPH$buttonBarColor_SettingText", "#336699" }, { "ctl00$MPH$linkColor_SettingText", "#336699" } });
				Assert.Equal("Use Server Default", domain.settings.defaultSkin);
			}
			finally
			{
				domain.settings.defaultSkin = skin;
			}
		}
	}
}
