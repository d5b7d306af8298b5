using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Hosting;
using EvbeDex.ZallaLio.MailStore;
using ZallaLio.Tests.Servers;
using Xunit;

namespace ZallaLio.Tests.Web
{
	// The charts and reports screens as the web host serves them (the site in its own application
	// domain, the service objects of this process over remoting), driven over HTTP. The class runs
	// after DomainAdminTests (classes run in name order): the IM server replacement those start
	// must have port 17002 before any site's two-way remoting takes the first free port from it.
	[Collection("Servers")]
	public class ReportsChartsTests : IDisposable
	{
		private const string Admin = "chartadmin";
		private const string Password = "Chart#2026pw";
		private static readonly int port = StartSite();
		private readonly ServerStore store;
		private readonly CookieContainer cookies = new CookieContainer();

		public ReportsChartsTests(ServerStore store)
		{
			this.store = store;
		}

		// The free edition counts the store's users: the admin goes again after each test.
		public void Dispose()
		{
			store.Mailman.DeleteUser(ServerStore.Domain, Admin);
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

		private void LogIn(string name, string password)
		{
			Post("login.aspx", Get("login.aspx"), "", new NameValueCollection { { "ctl00$MPH$txtUserName", name }, { "ctl00$MPH$txtPassword", password }, { "ctl00$MPH$btnLogin", "Login" } });
		}

		private byte[] Send(string page, byte[] body)
		{
			HttpWebRequest request = (HttpWebRequest)WebRequest.Create("http://127.0.0.1:" + port + "/" + page.TrimStart('/'));
			request.CookieContainer = cookies;
			if (body != null)
			{
				request.Method = "POST";
				request.ContentType = "application/x-www-form-urlencoded";
				using (Stream stream = request.GetRequestStream())
					stream.Write(body, 0, body.Length);
			}
			using (WebResponse response = request.GetResponse())
			using (MemoryStream content = new MemoryStream())
			{
				response.GetResponseStream().CopyTo(content);
				return content.ToArray();
			}
		}

		private string Get(string page)
		{
			return Encoding.UTF8.GetString(Send(page, null));
		}

		// Posts the page's form back as a browser does: its fields as shown, the changed ones, and
		// the control that raised the postback.
		private string Post(string page, string html, string target, NameValueCollection changes)
		{
			Dictionary<string, string> form = new Dictionary<string, string>();
			foreach (Match input in Regex.Matches(html, "<input (?:[^>]*?)type=\"(?:text|hidden|password)\"[^>]*>|<input type=\"(?:text|hidden|password)\"[^>]*>"))
			{
				Match name = Regex.Match(input.Value, "name=\"([^\"]+)\"");
				Match value = Regex.Match(input.Value, "value=\"([^\"]*)\"");
				if (name.Success)
					form[name.Groups[1].Value] = value.Success ? HttpUtility.HtmlDecode(value.Groups[1].Value) : "";
			}
			foreach (Match select in Regex.Matches(html, "<select name=\"([^\"]+)\"[^>]*>"))
				form[select.Groups[1].Value] = Regex.Match(html.Substring(select.Index), "selected=\"selected\" value=\"([^\"]*)\"").Groups[1].Value;
			foreach (string key in changes)
				form[key] = changes[key];
			form["__EVENTTARGET"] = target;
			StringBuilder body = new StringBuilder();
			foreach (KeyValuePair<string, string> field in form)
				body.Append(HttpUtility.UrlEncode(field.Key)).Append('=').Append(HttpUtility.UrlEncode(field.Value)).Append('&');
			return Encoding.UTF8.GetString(Send(page, Encoding.ASCII.GetBytes(body.ToString())));
		}

		// The chart image the page shows in the control of that id, as the browser fetches it.
		private byte[] Chart(string html, string id)
		{
			Match image = Regex.Match(html, "id=\"ctl00_MPH_" + id + "\"[^>]*?(?:src=\"|><img src=)(/MailProcessing/[^\" >]+)");
			Assert.True(image.Success, html);
			return Send(image.Groups[1].Value, null);
		}

		[Fact]
		public void DomainStatisticsAndBandwidthChartsComeBackAsImages()
		{
			Assert.True(store.Mailman.AddUser(ServerStore.Domain, Admin, Password, "Chart Admin", SecurityFlags.BasicDomainAdmin, false, 0, ""));
			LogIn(Admin + "@" + ServerStore.Domain, Password);

			const string statistics = "DomainAdmin/frmDomainStatistics.aspx";
			byte[] jpeg = Chart(Post(statistics, Get(statistics), "ctl00$MPH$btnGetReport", new NameValueCollection()), "lblUserChart");
			Assert.Equal(new byte[] { 0xFF, 0xD8 }, new[] { jpeg[0], jpeg[1] });

			const string bandwidth = "DomainAdmin/frmDomainBandwidth.aspx";
			jpeg = Chart(Post(bandwidth, Get(bandwidth), "ctl00$MPH$GetReportButton", new NameValueCollection()), "imgUserChart");
			Assert.Equal(new byte[] { 0xFF, 0xD8 }, new[] { jpeg[0], jpeg[1] });
		}

		[Fact]
		public void SpoolPreviewAndSystemDashboardRunTheirReports()
		{
			LogIn("admin", "admin");

			string spool = Get("SystemAdmin/frmSpoolPreview.aspx");
			Assert.Equal(7, Regex.Matches(spool, "<h2 class='reportTitle'>").Count);
			Assert.Contains("[@InboundRecipients]", HttpUtility.HtmlDecode(spool));

			// Activity, domain count, storage and database, the activity table with its columns.
			string dashboard = Get("SystemAdmin/frmDashboardSystem.aspx");
			Assert.Equal(4, Regex.Matches(dashboard, "<h2 class='reportTitle'>").Count);
			Assert.Contains("[@LocalDeliveries]", HttpUtility.HtmlDecode(dashboard));
		}

		// Blocking a sending IP from the spool dashboard blacklists it for SMTP, where its mail comes in.
		[Fact]
		public void SpoolPreviewBlocksTheIpForSmtp()
		{
			LogIn("admin", "admin");
			const string spool = "SystemAdmin/frmSpoolPreview.aspx";
			try
			{
				Post(spool, Get(spool), "IPBlock", new NameValueCollection { { "__EVENTARGUMENT", "192.0.2.7" } });
				Assert.Contains(store.Mailman.settings.smtpIPAccessList, a => a.ip == "192.0.2.7" && a.type == IPAccessType.BlackList);
			}
			finally
			{
				store.Mailman.settings.smtpIPAccessList.RemoveAll(a => a.ip == "192.0.2.7");
			}
		}

		// The add-to-favorites popup saves a report that has no rows option (its rows dropdown empty),
		// among the server's favorites under the name given.
		[Fact]
		public void AddFavoriteReportPopupSavesTheFavorite()
		{
			LogIn("admin", "admin");
			const string popup = "UserControls/Popups/frmAddFavoriteReport.aspx?reportID=BF3BFA7232F04E30B2C1162117C50623";
			Assert.Contains("ReloadLeftBar();", Post(popup, Get(popup), "ctl00$BPH$AddFavoriteButton", new NameValueCollection { { "ctl00$MPH$txtName_SettingText", "My database" } }));
			var favorite = Array.Find(store.Mailman.FavoriteReports.FavoriteReports, f => f.name == "My database");
			Assert.NotNull(favorite);
			store.Mailman.FavoriteReports.RemoveReport(favorite.id);
		}
	}
}
