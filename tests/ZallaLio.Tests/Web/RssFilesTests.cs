using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Web.Hosting;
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

		private static int HostSite()
		{
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(ZallaLio.Tests.Remoting.RemoteMailTests).TypeHandle);
			string site = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "003_RenbeRix", "src"));
			WebHost.SiteHost host = (WebHost.SiteHost)ApplicationHost.CreateApplicationHost(typeof(WebHost.SiteHost), "/", site);
			int free = ServerStore.FreePort();
			host.Start(free);
			return free;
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
		}

		private class Browser
		{
			private readonly CookieContainer cookies = new CookieContainer();
			public string Html;

			public Browser()
			{
				Send("login.aspx", null);
				Post("login.aspx", "ctl00$MPH$btnLogin", "ctl00$MPH$txtUserName=" + User + "@" + ServerStore.Domain, "ctl00$MPH$txtPassword=" + Password);
			}

			// Posts the page last read back to itself: its hidden fields, the event target and the fields given.
			public void Post(string page, string target, params string[] fields)
			{
				Dictionary<string, string> form = new Dictionary<string, string>();
				foreach (Match input in Regex.Matches(Html, "<input type=\"hidden\"[^>]*>"))
					form[Regex.Match(input.Value, "name=\"([^\"]*)\"").Groups[1].Value] = HttpUtility.HtmlDecode(Regex.Match(input.Value, "value=\"([^\"]*)\"").Groups[1].Value);
				form["__EVENTTARGET"] = target;
				foreach (string field in fields)
					form[field.Substring(0, field.IndexOf('='))] = field.Substring(field.IndexOf('=') + 1);
				Send(page, Encoding.UTF8.GetBytes(string.Join("&", form.Select(f => HttpUtility.UrlEncode(f.Key) + "=" + HttpUtility.UrlEncode(f.Value)))));
			}

			public byte[] Send(string page, byte[] body, string contentType = "application/x-www-form-urlencoded")
			{
				HttpWebRequest request = (HttpWebRequest)WebRequest.Create(page.StartsWith("http") ? page : "http://127.0.0.1:" + port + "/" + page);
				request.CookieContainer = cookies;
				if (body != null)
				{
					request.Method = "POST";
					request.ContentType = contentType;
					using (Stream stream = request.GetRequestStream())
						stream.Write(body, 0, body.Length);
				}
				using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
				using (MemoryStream data = new MemoryStream())
				{
					response.GetResponseStream().CopyTo(data);
					Html = Encoding.UTF8.GetString(data.ToArray());
					return data.ToArray();
				}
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
				user.Send("Main/frmAddRss.aspx", null);
				user.Post("Main/frmAddRss.aspx", "ctl00$BPH$SaveNewFeed", "ctl00$MPH$NewFeedName_SettingText=News", "ctl00$MPH$NewFeedURL_SettingText=");
				Assert.Contains("Validation_NotBlank", user.Html);

				user.Send("Main/frmAddRss.aspx", null);
				user.Post("Main/frmAddRss.aspx", "ctl00$BPH$SaveNewFeed", "ctl00$MPH$NewFeedName_SettingText=News", "ctl00$MPH$NewFeedURL_SettingText=" + feed.Url);
				Assert.Contains("ClosePopup", user.Html);

				string uid = global::EvbeDex.Common.TextHelper.HashString(feed.Url).ToString();
				user.Send("Main/frmRSS.aspx?id=" + uid, null);
				Assert.Contains("Item " + token.Substring(0, 16), user.Html);
				string show = Regex.Match(user.Html, "frmRSS_Body.aspx\\?ID=" + uid + "&amp;show=(-?[0-9]+)").Groups[1].Value;

				user.Send("Main/frmRSS_Body.aspx?ID=" + uid + "&show=" + show, null);
				Assert.Contains("Body " + token, user.Html);
			}
		}
	}
}
