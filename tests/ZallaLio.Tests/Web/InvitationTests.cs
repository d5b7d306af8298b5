using System;
using System.IO;
using System.Linq;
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
		private static readonly int port = SiteBrowser.HostSite();
		private readonly ServerStore store;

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
			SiteBrowser user = new SiteBrowser(port, User, "Secret-88y");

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

		// An all-day invitation over two days (its end the day after the last) shows its first and last day.
		[Fact]
		public void TwoDayAllDayInvitationShowsItsLastDay()
		{
			string uid = Guid.NewGuid().ToString("N");
			uint invitation = AddInboxMessage("text/calendar; method=REQUEST", "BEGIN:VCALENDAR\r\nVERSION:2.0\r\nMETHOD:REQUEST\r\nBEGIN:VEVENT\r\nUID:" + uid
				+ "\r\nDTSTAMP:20270301T080000Z\r\nDTSTART;VALUE=DATE:20270310\r\nDTEND;VALUE=DATE:20270312\r\nSUMMARY:Offsite\r\n"
				+ "ORGANIZER:MAILTO:alice@" + ServerStore.Domain + "\r\nATTENDEE;RSVP=TRUE;PARTSTAT=NEEDS-ACTION:MAILTO:" + User + "@" + ServerStore.Domain
				+ "\r\nSEQUENCE:0\r\nEND:VEVENT\r\nEND:VCALENDAR\r\n");
			SiteBrowser user = new SiteBrowser(port, User, "Secret-88y");
			user.Get("Main/frmMessage.aspx?folder=Inbox&messageid=" + invitation);
			Assert.Contains("EventInvitation1_EventWhenLabel_ReadOnlyLabel\">" + new DateTime(2027, 3, 10).ToLongDateString() + " - " + new DateTime(2027, 3, 11).ToLongDateString() + "<", user.Html);
		}
	}
}
