using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using EvbeDex.ActiveSync;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.RelayServer;
using TcpServerLib.Pooled;
using Xunit;
using ZallaLio.Tests.EvbeDex;
using ZallaLio.Tests.Servers;

namespace ZallaLio.Tests.Web
{
	// A phone's ActiveSync session as the web host hands its requests to ActiveSyncHandler (WBXML written
	// by the project's own encoder), against the service hosted over remoting, its SMTP and IMAP listeners
	// and its delivery. The test itself sets the licence details the web reads and enables the mailbox.
	[Collection("Servers")]
	public class ActiveSyncTests : IDisposable
	{
		private static readonly string Carol = "carol@" + ServerStore.Domain;
		private readonly ServerStore store;
		private readonly PooledSMTPServer smtp;
		private readonly PooledIMAPServer imap;
		private readonly int smtpPort = ServerStore.FreePort(), imapPort = ServerStore.FreePort();
		private readonly FakeDnsServer dns = new FakeDnsServer();
		private readonly DeliveryManager delivery = DeliveryManager.Get();
		private readonly string device = "phone" + Guid.NewGuid().ToString("N").Substring(0, 8);

		public ActiveSyncTests(ServerStore store)
		{
			this.store = store;
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(ZallaLio.Tests.Remoting.RemoteMailTests).TypeHandle);
			global::EvbeDex.DNS.DnsManager.DnsServers = new[] { "127.0.0.1" };
			string logs = store.Mailman.settings.PathSettings.logPath;
			smtp = new PooledSMTPServer(new PooledTcpServerSettings { name = "smtp", processingThreads = 2, logFilePath = Path.Combine(logs, "smtpLog.log"), msgIDLog = Path.Combine(logs, "messageid.log") });
			smtp.AddEndPoint(new IPEndPoint(IPAddress.Loopback, smtpPort));
			smtp.Start();
			imap = store.StartImapServer(imapPort);
			store.Mailman.settings.DeliverySettings.relayInterval = 100;
			delivery.Start();
			ServerStore.WaitUntil(() => smtp.IsRunning && imap.IsRunning);

			HandlersTests.SetLicence(new RenbeRix.HelperClasses.LicensingDetails { IsActiveSyncEnabled = true });
			store.Mailman.settings.ActiveSyncUserManager.EnableUser(Carol);
		}

		public void Dispose()
		{
			RenbeRix.HelperClasses.RemoteWrapper.DeleteActiveSyncDevice(RenbeRix.HelperClasses.RemoteWrapper.Login(Carol, "carol-pw", false), ServerStore.Domain, "carol", device);
			store.Mailman.settings.ActiveSyncUserManager.DisableUser(Carol);
			HandlersTests.SetLicence(null);
			delivery.Stop();
			smtp.Stop();
			imap.Stop();
			dns.Dispose();
		}

		// One command as the phone posts it, and the handler's answer.
		private HandlersTests.Request Post(string command, string xml, string password = "carol-pw", string query = "")
		{
			HandlersTests.Request request = new HandlersTests.Request("POST", "/Microsoft-Server-ActiveSync?Cmd=" + command + "&User=carol&DeviceId=" + device + "&DeviceType=SmartPhone" + query,
				xml == null ? new byte[0] : new WbXmlWriter().Write(xml), "application/vnd.ms-sync.wbxml", HandlersTests.Basic(Carol, password));
			request.Headers["MS-ASProtocolVersion"] = "14.0";
			request.Headers["X-MS-PolicyKey"] = "0";
			return HandlersTests.RunAsync(new ActiveSyncHandler(), request);
		}

		private string Command(string command, string xml, string query = "")
		{
			HandlersTests.Request answer = Post(command, xml, query: query);
			Assert.True(answer.Status == 200, answer.Status + " " + answer.Body);
			return new WbXmlParser().Parse(answer.Output);
		}

		private static string Value(string xml, string element)
		{
			return Regex.Match(xml, "<" + element + "( [^>]*)?>([^<]*)</" + element + ">").Groups[2].Value;
		}

		private void Smtp(string from, string password, string to, string message)
		{
			using (LineClient c = new LineClient(smtpPort))
			{
				Assert.StartsWith("220", c.SmtpReply());
				Assert.StartsWith("250", c.Smtp("EHLO phone.test"));
				Assert.StartsWith("334", c.Smtp("AUTH LOGIN"));
				Assert.StartsWith("334", c.Smtp(Convert.ToBase64String(Encoding.ASCII.GetBytes(from))));
				Assert.StartsWith("235", c.Smtp(Convert.ToBase64String(Encoding.ASCII.GetBytes(password))));
				Assert.StartsWith("250", c.Smtp("MAIL FROM:<" + from + ">"));
				Assert.StartsWith("250", c.Smtp("RCPT TO:<" + to + ">"));
				Assert.StartsWith("354", c.Smtp("DATA"));
				Assert.StartsWith("250", c.Smtp(message + "\r\n."));
				c.Smtp("QUIT");
			}
		}

		private MailboxManager Mailbox(string address)
		{
			MailboxManager mm;
			Assert.True(store.Mailman.GetMailboxManager(address, out mm));
			return mm;
		}

		// Delivery picks a message up from the spool within seconds.
		private static void Delivered(MailboxManager mailbox, string subject)
		{
			for (int i = 0; i < 300 && !mailbox.Inbox.MessageArr.Exists(m => m.Header["subject"] == subject); i++)
				System.Threading.Thread.Sleep(100);
			Assert.True(mailbox.Inbox.MessageArr.Exists(m => m.Header["subject"] == subject), subject);
		}

		[Fact]
		public void PhoneProvisionsSyncsTheInboxMarksReadSendsAndFetchesAnAttachment()
		{
			string attachment = "PDF-1.4 phone attachment \u00e9";
			Smtp("alice@" + ServerStore.Domain, "alice-pw", Carol, "From: alice@" + ServerStore.Domain + "\r\nTo: " + Carol + "\r\nSubject: For the phone\r\nMIME-Version: 1.0\r\n" +
				"Content-Type: multipart/mixed; boundary=\"b1\"\r\n\r\n--b1\r\nContent-Type: text/plain; charset=utf-8\r\n\r\nRead me on the road\r\n--b1\r\n" +
				"Content-Type: application/octet-stream; name=\"report.pdf\"\r\nContent-Disposition: attachment; filename=\"report.pdf\"\r\nContent-Transfer-Encoding: base64\r\n\r\n" +
				Convert.ToBase64String(Encoding.UTF8.GetBytes(attachment)) + "\r\n--b1--");
			MailboxManager carol = Mailbox(Carol);
			Delivered(carol, "For the phone");

			string provision = Command("Provision", "<Provision xmlns=\"Provision\"><Policies><Policy><PolicyType>MS-EAS-Provisioning-WBXML</PolicyType></Policy></Policies></Provision>");
			// No remote wipe for the domain: no policy to apply (status 2), so the phone goes on with key 0.
			Assert.Equal("<Provision xmlns=\"Provision\"><Status>1</Status><Policies><Policy><Status>2</Status></Policy></Policies></Provision>", provision);

			string folders = Command("FolderSync", "<FolderSync xmlns=\"FolderHierarchy\"><SyncKey>0</SyncKey></FolderSync>");
			Assert.Contains("<DisplayName>Deleted Items</DisplayName>", folders);
			string inbox = Regex.Match(folders, "<ServerId>([^<]*)</ServerId><ParentId>[^<]*</ParentId><DisplayName>Inbox</DisplayName>").Groups[1].Value;
			Assert.NotEmpty(inbox);

			string first = Command("Sync", "<Sync xmlns=\"AirSync\"><Collections><Collection><SyncKey>0</SyncKey><CollectionId>" + inbox + "</CollectionId></Collection></Collections></Sync>");
			string items = Command("Sync", "<Sync xmlns=\"AirSync\"><Collections><Collection><SyncKey>" + Value(first, "SyncKey") + "</SyncKey><CollectionId>" + inbox +
				"</CollectionId><GetChanges/><Options><BodyPreference xmlns=\"AirSyncBase\"><Type>1</Type></BodyPreference></Options></Collection></Collections></Sync>");
			string item = Regex.Matches(items, "<Add>.*?</Add>", RegexOptions.Singleline).Cast<Match>().Single(m => m.Value.Contains(">For the phone</Subject>")).Value;
			Assert.Contains("Read me on the road", Value(item, "Data"));
			string serverId = Value(item, "ServerId");

			string changed = Command("Sync", "<Sync xmlns=\"AirSync\"><Collections><Collection><SyncKey>" + Value(items, "SyncKey") + "</SyncKey><CollectionId>" + inbox +
				"</CollectionId><Commands><Change><ServerId>" + serverId + "</ServerId><ApplicationData><Read xmlns=\"Email\">1</Read></ApplicationData></Change></Commands></Collection></Collections></Sync>");
			Assert.Contains("<Change><ServerId>" + serverId + "</ServerId><Status>1</Status></Change>", changed);
			using (LineClient c = new LineClient(imapPort))
			{
				c.ReadLine();
				c.Send("a1 LOGIN " + Carol + " carol-pw");
				c.ReadUntil(l => l.StartsWith("a1 "));
				c.Send("a2 SELECT INBOX");
				c.ReadUntil(l => l.StartsWith("a2 "));
				c.Send("a3 SEARCH SEEN SUBJECT \"For the phone\"");
				Assert.Contains(c.ReadUntil(l => l.StartsWith("a3 ")), l => Regex.IsMatch(l, @"^\* SEARCH \d"));
			}

			Assert.Equal(200, Post("SendMail", "<SendMail xmlns=\"ComposeMail\"><ClientId>" + device + "</ClientId><SaveInSentItems/><Mime>From: " + Carol + "\r\nTo: bob@" + ServerStore.Domain +
				"\r\nSubject: Sent from the phone\r\n\r\nOn my way\r\n</Mime></SendMail>").Status);
			MailboxManager bob = Mailbox("bob@" + ServerStore.Domain);
			Delivered(bob, "Sent from the phone");

			HandlersTests.Request file = Post("GetAttachment", null, query: "&AttachmentName=" + Uri.EscapeDataString(Value(item, "FileReference")));
			Assert.Equal(Encoding.UTF8.GetBytes(attachment), file.Output);
		}

		[Fact]
		public void AFreeEditionAMailboxNotEnabledAndAWrongPasswordAreRefused()
		{
			HandlersTests.SetLicence(null);
			Assert.Equal(403, Post("FolderSync", "<FolderSync xmlns=\"FolderHierarchy\"><SyncKey>0</SyncKey></FolderSync>").Status);

			HandlersTests.SetLicence(new RenbeRix.HelperClasses.LicensingDetails { IsActiveSyncEnabled = true });
			store.Mailman.settings.ActiveSyncUserManager.DisableUser(Carol);
			Assert.Equal(403, Post("FolderSync", "<FolderSync xmlns=\"FolderHierarchy\"><SyncKey>0</SyncKey></FolderSync>").Status);

			store.Mailman.settings.ActiveSyncUserManager.EnableUser(Carol);
			Assert.Equal(401, Post("FolderSync", "<FolderSync xmlns=\"FolderHierarchy\"><SyncKey>0</SyncKey></FolderSync>", "wrong").Status);
		}

		// A phone's message without From (as some send it) goes out as the user's, to the Bcc too, without the Bcc header.
		[Fact]
		public void SendMailFillsTheFromAndKeepsTheBccOutOfTheMessage()
		{
			Assert.Equal(200, Post("SendMail", "<SendMail xmlns=\"ComposeMail\"><ClientId>bcc-1</ClientId><Mime>To: bob@" + ServerStore.Domain + "\r\nBcc: alice@" + ServerStore.Domain +
				"\r\nSubject: Quietly copied\r\n\r\nSee you\r\n</Mime></SendMail>").Status);
			Delivered(Mailbox("alice@" + ServerStore.Domain), "Quietly copied");
			MailboxManager bob = Mailbox("bob@" + ServerStore.Domain);
			Delivered(bob, "Quietly copied");
			var message = bob.Inbox.MessageArr.Find(m => m.Header["subject"] == "Quietly copied");
			Assert.Contains(Carol, message.Header["from"]);
			Assert.True(string.IsNullOrEmpty(message.Header["bcc"]));
		}

		private string FolderId(string name)
		{
			string folders = Command("FolderSync", "<FolderSync xmlns=\"FolderHierarchy\"><SyncKey>0</SyncKey></FolderSync>");
			return Regex.Match(folders, "<ServerId>([^<]*)</ServerId><ParentId>[^<]*</ParentId><DisplayName>" + name + "</DisplayName>").Groups[1].Value;
		}

		// A later page of a mailbox search: the service returns that page, and the answer reports where it lies.
		[Fact]
		public void ASearchForALaterPageReturnsAndReportsThatPage()
		{
			string word = "page" + device;
			for (int i = 0; i < 3; i++)
				store.AddInboxMessage("carol", word + " " + i, "body " + word);
			string found = Command("Search", "<Search xmlns=\"Search\"><Store><Name>Mailbox</Name><Query><And><CollectionId xmlns=\"AirSync\">" + FolderId("Inbox") +
				"</CollectionId><FreeText>" + word + "</FreeText></And></Query><Options><Range>1-5</Range></Options></Store></Search>");
			Assert.Equal("3", Value(found, "Total"));
			Assert.Equal("1-2", Value(found, "Range"));
			Assert.Equal(2, Regex.Matches(found, "<Result>").Count);
		}

		// An event with no reminder reaches the phone with its fields.
		[Fact]
		public void AnEventWithoutAReminderIsSyncedWithItsFields()
		{
			var user = RenbeRix.HelperClasses.RemoteWrapper.Login(Carol, "carol-pw", false);
			var calendar = RenbeRix.HelperClasses.RemoteWrapper.GetCalendarEvents(user, ServerStore.Domain, "carol", "");
			string uid = "plain-" + device;
			calendar.SetEvent(new global::ZallaLio.Config.Calendaring.CalendarEventData { UID = uid, Data = "BEGIN:VCALENDAR\r\nBEGIN:VEVENT\r\nUID:" + uid +
				"\r\nDTSTART:20261220T100000Z\r\nDTEND:20261220T110000Z\r\nSUMMARY:No reminder\r\nEND:VEVENT\r\nEND:VCALENDAR\r\n" });
			RenbeRix.HelperClasses.RemoteWrapper.UpdateCalendarEvents(user, ServerStore.Domain, "carol", "", calendar);
			global::EvbeDex.ZallaLio.MailStore.Domain domain;
			Assert.True(store.Mailman.GetDomain(ServerStore.Domain, out domain));
			domain.settings.showCalendar = true;
			try
			{
				string id = FolderId("Calendar");
				string first = Command("Sync", "<Sync xmlns=\"AirSync\"><Collections><Collection><SyncKey>0</SyncKey><CollectionId>" + id + "</CollectionId></Collection></Collections></Sync>");
				string items = Command("Sync", "<Sync xmlns=\"AirSync\"><Collections><Collection><SyncKey>" + Value(first, "SyncKey") + "</SyncKey><CollectionId>" + id +
					"</CollectionId><GetChanges/></Collection></Collections></Sync>");
				Assert.Contains(">No reminder</Subject>", items);
			}
			finally
			{
				domain.settings.showCalendar = false;
				calendar = RenbeRix.HelperClasses.RemoteWrapper.GetCalendarEvents(user, ServerStore.Domain, "carol", "");
				calendar.RemoveEvents(uid);
				RenbeRix.HelperClasses.RemoteWrapper.UpdateCalendarEvents(user, ServerStore.Domain, "carol", "", calendar);
			}
		}

		// A contact added on the phone is written into the address book with its groups kept.
		[Fact]
		public void AContactAddedOnThePhoneKeepsTheAddressBooksGroups()
		{
			var user = RenbeRix.HelperClasses.RemoteWrapper.Login(Carol, "carol-pw", false);
			var ann = new global::ZallaLio.RemoteInterface.DataClasses.ContactData { FirstName = "Ann", DisplayAs = "Ann", email = "ann@remote.test" };
			var team = new global::ZallaLio.RemoteInterface.DataClasses.ContactGroupData { Name = "Team", ContactIDs = new[] { ann.guid } };
			RenbeRix.HelperClasses.RemoteWrapper.SetAddressBook(user, Carol, new[] { ann }, new[] { team }, new global::ZallaLio.RemoteInterface.DataClasses.ContactGroupData());
			global::EvbeDex.ZallaLio.MailStore.Domain domain;
			Assert.True(store.Mailman.GetDomain(ServerStore.Domain, out domain));
			domain.settings.showContacts = true;
			try
			{
				string contacts = FolderId("Contacts");
				string first = Command("Sync", "<Sync xmlns=\"AirSync\"><Collections><Collection><SyncKey>0</SyncKey><CollectionId>" + contacts + "</CollectionId></Collection></Collections></Sync>");
				Command("Sync", "<Sync xmlns=\"AirSync\"><Collections><Collection><SyncKey>" + Value(first, "SyncKey") + "</SyncKey><CollectionId>" + contacts +
					"</CollectionId><Commands><Add><ClientId>c1</ClientId><ApplicationData><FirstName xmlns=\"Contacts\">Dan</FirstName><Email1Address xmlns=\"Contacts\">dan@remote.test</Email1Address></ApplicationData></Add></Commands></Collection></Collections></Sync>");

				global::ZallaLio.RemoteInterface.DataClasses.ContactData[] book;
				global::ZallaLio.RemoteInterface.DataClasses.ContactGroupData[] groups;
				global::ZallaLio.RemoteInterface.DataClasses.ContactGroupData favorites;
				RenbeRix.HelperClasses.RemoteWrapper.GetAddressBook(user, Carol, out book, out groups, out favorites);
				Assert.Equal(2, book.Length);
				Assert.Equal(new[] { ann.guid }, Assert.Single(groups).ContactIDs);
			}
			finally
			{
				domain.settings.showContacts = false;
				RenbeRix.HelperClasses.RemoteWrapper.SetAddressBook(user, Carol, new global::ZallaLio.RemoteInterface.DataClasses.ContactData[0],
					new global::ZallaLio.RemoteInterface.DataClasses.ContactGroupData[0], new global::ZallaLio.RemoteInterface.DataClasses.ContactGroupData());
			}
		}
	}
}
