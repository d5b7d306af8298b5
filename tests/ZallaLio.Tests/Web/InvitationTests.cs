using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Hosting;
using EvbeDex.ZallaLio.MailStore;
using ZallaLio.Tests.Servers;
using Xunit;

namespace ZallaLio.Tests.Web
{
	/// <summary>
	/// The invitation panel of the read-message page as the web host runs it: an iCalendar invitation in the
	/// recipient's Inbox, opened and answered in the recipient's browser session.
	/// </summary>
	[Collection("Servers")]
	public class InvitationTests : IDisposable
	{
		// A new user each test: the site keeps a user's calendars cached for minutes.
		private static string User;
		private static readonly int port = HostSite();
		private readonly ServerStore store;

		private static int HostSite()
		{
			// The IM server replacement that the domain admin tests start takes 17002 before the site's
			// two-way remoting does.
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(DomainAdminTests).TypeHandle);
			string site = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "003_RenbeRix", "src"));
			WebHost.SiteHost host = (WebHost.SiteHost)ApplicationHost.CreateApplicationHost(typeof(WebHost.SiteHost), "/", site);
			int free = ServerStore.FreePort();
			host.Start(free);
			return free;
		}

		public InvitationTests(ServerStore store)
		{
			this.store = store;
			User = "inv" + Guid.NewGuid().ToString("N").Substring(0, 6);
			Assert.True(store.Mailman.AddUser(ServerStore.Domain, User, "Secret-88y", User, SecurityFlags.BasicUser, false, 0, ""));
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
				Get("login.aspx");
				Post("login.aspx", "ctl00$MPH$btnLogin", "ctl00$MPH$txtUserName=" + User + "@" + ServerStore.Domain, "ctl00$MPH$txtPassword=Secret-88y");
			}

			public void Get(string page)
			{
				Send(page, null);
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

			private void Send(string page, byte[] body)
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
				using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
				using (StreamReader reader = new StreamReader(response.GetResponseStream()))
					Html = reader.ReadToEnd();
			}
		}

		// The message put in the user's Inbox, and its uid there.
		private uint AddInboxMessage(string contentType, string body)
		{
			MailboxManager mm;
			Assert.True(store.Mailman.GetMailboxManager(User + "@" + ServerStore.Domain, out mm));
			string text = "From: alice@" + ServerStore.Domain + "\r\nTo: " + User + "@" + ServerStore.Domain + "\r\nSubject: Meeting\r\nMessage-ID: <"
				+ Guid.NewGuid().ToString("N") + "@" + ServerStore.Domain + ">\r\nMIME-Version: 1.0\r\nContent-Type: " + contentType + "\r\n\r\n" + body;
			mm.AddMessage(ref text, "Inbox", false);
			return mm.GetMailbox("Inbox").MessageArr.Cast<MailMessage>().Max(m => m.Uid);
		}

		// A plain message shows no invitation panel; an invitation shows its event, and Accept puts the event in
		// the user's calendar (listed on the events page) and sends the organizer an iCalendar reply.
		[Fact]
		public void AcceptedInvitationIsInTheCalendarAndRepliedTo()
		{
			string uid = Guid.NewGuid().ToString("N");
			string subject = "Review " + uid.Substring(0, 8);
			uint plain = AddInboxMessage("text/plain", "No meeting here.\r\n");
			uint invitation = AddInboxMessage("text/calendar; method=REQUEST", "BEGIN:VCALENDAR\r\nVERSION:2.0\r\nMETHOD:REQUEST\r\nBEGIN:VEVENT\r\nUID:" + uid
				+ "\r\nDTSTAMP:20270301T080000Z\r\nDTSTART:20270303T100000Z\r\nDTEND:20270303T110000Z\r\nSUMMARY:" + subject + "\r\nLOCATION:Room 4\r\n"
				+ "ORGANIZER:MAILTO:alice@" + ServerStore.Domain + "\r\nATTENDEE;RSVP=TRUE;PARTSTAT=NEEDS-ACTION:MAILTO:" + User + "@" + ServerStore.Domain
				+ "\r\nSEQUENCE:0\r\nEND:VEVENT\r\nEND:VCALENDAR\r\n");
			Browser user = new Browser();

			user.Get("Main/frmMessage.aspx?folder=Inbox&messageid=" + plain);
			Assert.Contains("No meeting here.", user.Html);
			Assert.DoesNotContain("EventInvitation1", user.Html);

			string page = "Main/frmMessage.aspx?folder=Inbox&messageid=" + invitation;
			user.Get(page);
			Assert.Contains("EventInvitation1_EventSubjectLabel_ReadOnlyLabel\">" + subject, user.Html);
			user.Post(page, "ctl00$MPH$EventInvitation1$AcceptImageButton");
			Assert.DoesNotContain("EventInvitation1_AcceptImageButton", user.Html);
			Assert.Contains("href=\"/Main/Calendar/frmEvent.aspx?popup=true&amp;details=true&amp;edit=" + uid, user.Html);

			user.Get("Main/Calendar/frmEvents.aspx");
			Assert.Contains("data-id=\"" + uid + "\"", user.Html);
			Assert.Contains(Directory.GetFiles(store.Root, "*", SearchOption.AllDirectories).Where(f => f.Contains("Spool") || f.Contains("alice")),
				f => File.ReadAllText(f).Contains("METHOD:REPLY") && File.ReadAllText(f).Contains(uid));
		}
	}
}
