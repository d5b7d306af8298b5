using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Hosting;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Xml.Linq;
using EvbeDex.HyperControls;
using ZallaLio.Tests.Remoting;
using ZallaLio.Tests.Servers;
using Xunit;

namespace ZallaLio.Tests.Web
{
	// The web interface's shell: the masters' placeholders and the controls that span them.
	public class ShellTests
	{
		// A master puts a page's tabs (TPH) and its views (MPH) in different naming containers:
		// the strip still switches the views, and the second one starts hidden.
		private class TabsPage : Page
		{
			protected override void OnInit(EventArgs e)
			{
				ContentPlaceHolder tabs = new ContentPlaceHolder { ID = "TPH" }, main = new ContentPlaceHolder { ID = "MPH" };
				HyperTabStrip strip = new HyperTabStrip { ID = "tabs", MultiPageID = "pages" };
				strip.Controls.Add(new HyperTabItem { ID = "tab1" });
				strip.Controls.Add(new HyperTabItem { ID = "tab2" });
				HyperMultiPage pages = new HyperMultiPage { ID = "pages" };
				pages.Controls.Add(new HyperPageView { ID = "view1" });
				pages.Controls.Add(new HyperPageView { ID = "view2" });
				tabs.Controls.Add(strip);
				main.Controls.Add(pages);
				Controls.Add(tabs);
				Controls.Add(main);
				base.OnInit(e);
			}
		}

		[Fact]
		public void TabStripShowsTheViewsOfAnotherPlaceholder()
		{
			string html = HttpUtility.HtmlDecode(PageRunner.Run(new TabsPage()));
			Assert.Contains("['MPH_view1','MPH_view2'].forEach", html);
			Assert.Matches("id=\"MPH_view2\"[^>]*display:none", html);
		}
	}

	// The web interface's shell as a browser meets it: the site (src/RenbeRix) served by the
	// README's web host, talking to the service objects this process hosts (RemoteMailTests).
	[Collection("Servers")]
	public class MainPageTests
	{
		private static readonly string siteFolder = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "src", "RenbeRix"));
		private static readonly string site = Site(siteFolder);

		private static string Site(string folder)
		{
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(RemoteMailTests).TypeHandle);
			// The site watches its files from pool threads, which this process's servers share:
			// a test site needs no watching.
			Environment.SetEnvironmentVariable("MONO_MANAGED_WATCHER", "disabled");
			TcpListener free = new TcpListener(IPAddress.Loopback, 0);
			free.Start();
			int port = ((IPEndPoint)free.LocalEndpoint).Port;
			free.Stop();
			Type hostType = Assembly.LoadFrom(Path.Combine(folder, "bin", "WebHost.exe")).GetType("WebHost.SiteHost");
			object host = ApplicationHost.CreateApplicationHost(hostType, "/", folder);
			hostType.GetMethod("Start").Invoke(host, new object[] { port });
			return "http://127.0.0.1:" + port + "/";
		}

		private readonly ServerStore store;

		public MainPageTests(ServerStore store)
		{
			this.store = store;
		}

		private class Browser
		{
			private readonly CookieContainer cookies = new CookieContainer();
			public string Location;

			public int Get(string url, out string html, string form = null)
			{
				HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url.StartsWith("http") ? url : site + url.TrimStart('/'));
				request.CookieContainer = cookies;
				request.AllowAutoRedirect = false;
				if (form != null)
				{
					request.Method = "POST";
					request.ContentType = "application/x-www-form-urlencoded";
					using (StreamWriter body = new StreamWriter(request.GetRequestStream()))
						body.Write(form);
				}
				HttpWebResponse response;
				try { response = (HttpWebResponse)request.GetResponse(); }
				catch (WebException e) when (e.Response != null) { response = (HttpWebResponse)e.Response; }
				using (response)
				using (StreamReader reader = new StreamReader(response.GetResponseStream()))
				{
					html = reader.ReadToEnd();
					Location = response.Headers["Location"];
					return (int)response.StatusCode;
				}
			}

			public void Login(string name, string password)
			{
				string html;
				Get("login.aspx", out html);
				string viewState = Regex.Match(html, "id=\"__VIEWSTATE\" value=\"([^\"]*)\"").Groups[1].Value;
				Assert.Equal(302, Get("login.aspx", out html, "__VIEWSTATE=" + HttpUtility.UrlEncode(HttpUtility.HtmlDecode(viewState))
					+ "&ctl00%24MPH%24txtUserName=" + HttpUtility.UrlEncode(name) + "&ctl00%24MPH%24txtPassword=" + HttpUtility.UrlEncode(password)
					+ "&ctl00%24MPH%24btnLogin=Login"));
				Assert.EndsWith("/Default.aspx", Location);
			}
		}

		// Each top section of the main page opens with its panel and, in the content frame, its
		// page, which opens without an error page or a permission refusal. Sections whose panel or
		// page has no markup yet are their areas' to open.
		private static void OpensEverySection(Browser browser, string navigationFile, string firstSection)
		{
			string html;
			Assert.True(200 == browser.Get("Default.aspx", out html), browser.Location);
			MatchCollection shown = Regex.Matches(html, "href=\"/Default.aspx\\?section=(\\w+)\"");
			Assert.Equal(firstSection, shown[0].Groups[1].Value);
			XElement navigation = XDocument.Load(Path.Combine(siteFolder, "App_Data", "Navigation", navigationFile)).Root;
			foreach (Match name in shown)
			{
				XElement section = navigation.Elements("section").Single(e => (string)e.Element("name") == name.Groups[1].Value);
				string panel = ((string)section.Element("usercontrol") ?? "").TrimStart('~', '/');
				string page = ((string)section.Element("defaultpage")).Split('?')[0];
				if ((panel.Length > 0 && !File.Exists(Path.Combine(siteFolder, panel))) || !File.Exists(Path.Combine(siteFolder, page)))
					continue;
				Assert.Equal(200, browser.Get("Default.aspx?section=" + name.Groups[1].Value, out html));
				Assert.Contains("var currentSection = '" + name.Groups[1].Value + "'", html);
				string frame = HttpUtility.HtmlDecode(Regex.Match(html, "<iframe id=\"MainFrame\" name=\"MainFrame\" src=\"([^\"]+)\"").Groups[1].Value);
				Assert.True(200 == browser.Get(frame, out html), name.Groups[1].Value + ": " + frame);
			}
		}

		[Fact]
		public void UserAndSystemAdminOpenEachSectionOfTheMainPage()
		{
			// A user whose password the domain's password policy takes (else the site asks to change it).
			Assert.True(store.Mailman.AddUser(ServerStore.Domain, "shell", "Secret123!x", "Shell Example", global::EvbeDex.ZallaLio.MailStore.SecurityFlags.BasicUser, false, 0, ""));
			try
			{
				Browser user = new Browser();
				user.Login("shell@" + ServerStore.Domain, "Secret123!x");
				OpensEverySection(user, "Navigation.xml", "UserEmail");

				Browser admin = new Browser();
				admin.Login("admin", "admin");
				OpensEverySection(admin, "AdminNavigation.xml", "AdminDomainsView");

				// A user is refused the system admin's pages; logging out ends the session.
				string html;
				Assert.Equal(302, user.Get("SystemAdmin/frmDomains.aspx", out html));
				Assert.Contains("/frmError.aspx?permerror=true", user.Location);
				Assert.Equal(302, user.Get("Logout.aspx", out html));
				Assert.EndsWith("/login.aspx", user.Location);
				Assert.Equal(302, user.Get("Default.aspx", out html));
				Assert.Contains("/login.aspx?RedirectUrl=", user.Location);
			}
			finally
			{
				store.Mailman.DeleteUser(ServerStore.Domain, "shell");
			}
		}
	}
}
