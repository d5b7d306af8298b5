using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using RenbeRix.HelperClasses.Syncing;
using ZallaLio.RemoteInterface.DataClasses;
using ZallaLio.Tests.Servers;
using Xunit;
using RemoteWrapper = RenbeRix.HelperClasses.RemoteWrapper;

namespace ZallaLio.Tests.Web
{
	// A device's SyncML session as the web host hands its messages to Sync/Default.aspx, against the
	// service hosted over remoting. Behind its gates (edition, the global SyncML service, the domain's
	// setting), which the test itself opens and closes again.
	[Collection("Servers")]
	public class SyncMLSessionTests : IDisposable
	{
		private static readonly string Paul = "paul@" + ServerStore.Domain;
		private readonly ServerStore store;
		private readonly global::EvbeDex.ZallaLio.MailStore.Domain domain;
		private readonly bool serviceEnabled;
		private readonly string device = "syncml-dev-" + Guid.NewGuid().ToString("N").Substring(0, 8);

		public SyncMLSessionTests(ServerStore store)
		{
			this.store = store;
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(ZallaLio.Tests.Remoting.RemoteMailTests).TypeHandle);
			Assert.True(store.Mailman.GetDomain(ServerStore.Domain, out domain));
			domain.settings.syncML = true;
			serviceEnabled = store.Mailman.settings.ServiceSettings.syncMLServiceEnabled;
			store.Mailman.settings.ServiceSettings.syncMLServiceEnabled = true;
			HandlersTests.SetLicence(new RenbeRix.HelperClasses.LicensingDetails { HasEnterpriseFunctionality = true });
		}

		public void Dispose()
		{
			HandlersTests.SetLicence(null);
			domain.settings.syncML = false;
			store.Mailman.settings.ServiceSettings.syncMLServiceEnabled = serviceEnabled;
		}

		// One message of the device in WBXML (the project's own writer), posted to the address given, and the page's answer read back.
		private static string Post(string url, string message)
		{
			HandlersTests.Request request = new HandlersTests.Request("POST", url, new SyncMLWbXmlWriter(SyncMLWbXmlTokens.Get()).Translate(ref message), "application/vnd.syncml+wbxml", null);
			HttpContext.Current = request.Context;
			try
			{
				((IHttpHandler)new RenbeRix.Sync.Default()).ProcessRequest(request.Context);
				request.Context.Response.Flush();
			}
			finally
			{
				HttpContext.Current = null;
			}
			return request.Output.Length == 0 ? "" : new SyncMLWbXmlParser(SyncMLWbXmlTokens.Get()).Translate(request.Output);
		}

		// A message of Paul's device, or with user ("bob") of that user's own device.
		private string Message(int id, string body, string user = null)
		{
			return "<SyncML><SyncHdr><VerDTD>1.1</VerDTD><VerProto>SyncML/1.1</VerProto><SessionID>1</SessionID><MsgID>" + id + "</MsgID>" +
				"<Target><LocURI>http://127.0.0.1/Sync/Default.aspx</LocURI></Target><Source><LocURI>" + device + user + "</LocURI></Source>" +
				"<Cred><Meta><Type xmlns='syncml:metinf'>syncml:auth-basic</Type><Format xmlns='syncml:metinf'>b64</Format></Meta><Data>" +
				Convert.ToBase64String(Encoding.UTF8.GetBytes(user == null ? Paul + ":paul-pw" : user + "@" + ServerStore.Domain + ":" + user + "-pw")) + "</Data></Cred></SyncHdr><SyncBody>" + body + "<Final/></SyncBody></SyncML>";
		}

		[Fact]
		public void DevicesFirstContactSyncGetsTheUsersContactsAndStoresTheDevicesOwn()
		{
			UserData paul = RemoteWrapper.Login(Paul, "paul-pw", false);
			RemoteWrapper.AddContactToAddressBook(paul, Paul, new ContactData { Guid = "syncml-contact-1", DisplayAs = "Wendy Web", FirstName = "Wendy", LastName = "Web", email = "wendy@web.example" });

			string first = Post("/Sync/Default.aspx", Message(1, "<Alert><CmdID>1</CmdID><Data>200</Data><Item><Target><LocURI>contact</LocURI></Target><Source><LocURI>./contacts</LocURI></Source>" +
				"<Meta><Anchor xmlns='syncml:metinf'><Last>0</Last><Next>1001</Next></Anchor></Meta></Item></Alert>"));
			Assert.Contains("<Data>212</Data>", first);
			string next = HttpUtility.HtmlDecode(Regex.Match(first, "<RespURI>([^<]*)</RespURI>").Groups[1].Value);
			next = next.Substring(next.IndexOf("/Sync/", StringComparison.Ordinal));

			string second = Post(next, Message(2, "<Sync><CmdID>2</CmdID><Target><LocURI>contact</LocURI></Target><Source><LocURI>./contacts</LocURI></Source>" +
				"<Add><CmdID>3</CmdID><Meta><Type xmlns='syncml:metinf'>text/x-vcard</Type></Meta><Item><Source><LocURI>77</LocURI></Source>" +
				"<Data>BEGIN:VCARD\r\nVERSION:2.1\r\nN:Phone;Pete\r\nFN:Pete Phone\r\nEMAIL;INTERNET:pete@phone.example\r\nEND:VCARD\r\n</Data></Item></Add></Sync>"));
			// The server's Sync to the device: the user's contact as a vCard (base64).
			string sent = Regex.Match(second, "<Source><LocURI>syncml-contact-1</LocURI></Source><Data>([^<]*)</Data>").Groups[1].Value;
			Assert.Contains("EMAIL;INTERNET:wendy@web.example", Encoding.UTF8.GetString(Convert.FromBase64String(sent)));
			ContactData[] contacts;
			ContactGroupData[] groups;
			ContactGroupData favorites;
			RemoteWrapper.GetAddressBook(paul, Paul, out contacts, out groups, out favorites);
			Assert.Contains(contacts, c => c.email == "pete@phone.example");

			// The device sends its item again (a re-sync): it is stored anew once, with one status.
			string third = Post(next, Message(3, "<Sync><CmdID>4</CmdID><Target><LocURI>contact</LocURI></Target><Source><LocURI>./contacts</LocURI></Source>" +
				"<Add><CmdID>5</CmdID><Meta><Type xmlns='syncml:metinf'>text/x-vcard</Type></Meta><Item><Source><LocURI>77</LocURI></Source>" +
				"<Data>BEGIN:VCARD\r\nVERSION:2.1\r\nN:Phone;Pete\r\nFN:Pete Phone\r\nEMAIL;INTERNET:pete@phone.example\r\nEND:VCARD\r\n</Data></Item></Add></Sync>"));
			Assert.Single(Regex.Matches(third, "<Cmd>Add</Cmd><Data>201</Data>").Cast<Match>());
			RemoteWrapper.GetAddressBook(paul, Paul, out contacts, out groups, out favorites);
			Assert.Single(contacts, c => c.email == "pete@phone.example");
		}

		// The device's first message (a contact sync alert, or one for the store given) and the address its next messages go to.
		private string Open(string store = "contact", string user = null)
		{
			string first = Post("/Sync/Default.aspx", Message(1, "<Alert><CmdID>1</CmdID><Data>200</Data><Item><Target><LocURI>" + store + "</LocURI></Target><Source><LocURI>./" + store + "s</LocURI></Source>" +
				"<Meta><Anchor xmlns='syncml:metinf'><Last>0</Last><Next>1001</Next></Anchor></Meta></Item></Alert>", user));
			string next = HttpUtility.HtmlDecode(Regex.Match(first, "<RespURI>([^<]*)</RespURI>").Groups[1].Value);
			return next.Substring(next.IndexOf("/Sync/", StringComparison.Ordinal));
		}

		private static string ContactSync(string commands)
		{
			return "<Sync><CmdID>2</CmdID><Target><LocURI>contact</LocURI></Target><Source><LocURI>./contacts</LocURI></Source>" + commands + "</Sync>";
		}

		[Fact]
		public void ReplaceOfANewDeviceItemMatchingAServerContactIsMappedToItAndNotDeletedOnTheDevice()
		{
			UserData paul = RemoteWrapper.Login(Paul, "paul-pw", false);
			string guid = "syncml-match-" + Guid.NewGuid().ToString("N").Substring(0, 8);
			RemoteWrapper.AddContactToAddressBook(paul, Paul, new ContactData { Guid = guid, DisplayAs = "Mara Match", FirstName = "Mara", LastName = "Match", email = "mara@match.example" });
			try
			{
				string answer = Post(Open(), Message(2, ContactSync("<Replace><CmdID>3</CmdID><Meta><Type xmlns='syncml:metinf'>text/x-vcard</Type></Meta><Item><Source><LocURI>99</LocURI></Source>" +
					"<Data>BEGIN:VCARD\r\nVERSION:2.1\r\nN:Match;Mara\r\nFN:Mara Match\r\nEMAIL;INTERNET:mara@match.example\r\nEND:VCARD\r\n</Data></Item></Replace>")));
				Assert.Contains("<Cmd>Replace</Cmd><Data>201</Data><SourceRef>99</SourceRef>", answer);
				// The server's changes that follow must not tell the device to delete the item it just sent.
				Assert.DoesNotContain("<Delete>", answer);
			}
			finally
			{
				RemoteWrapper.DeleteContactFromAddressBook(paul, Paul, guid);
			}
		}

		[Fact]
		public void DeleteOfAContactChangedOnTheServerIsAnsweredWithTheServersWin()
		{
			UserData paul = RemoteWrapper.Login(Paul, "paul-pw", false);
			string guid = "syncml-kept-" + Guid.NewGuid().ToString("N").Substring(0, 8);
			RemoteWrapper.AddContactToAddressBook(paul, Paul, new ContactData { Guid = guid, DisplayAs = "Kim Kept", FirstName = "Kim", LastName = "Kept", email = "kim@kept.example" });
			try
			{
				// The device knows the contact as 88 and deletes it; it changed on the server since the last sync, and the server wins.
				string answer = Post(Open(), Message(2, "<Map><CmdID>5</CmdID><Target><LocURI>contact</LocURI></Target><Source><LocURI>./contacts</LocURI></Source>" +
					"<MapItem><Target><LocURI>" + guid + "</LocURI></Target><Source><LocURI>88</LocURI></Source></MapItem></Map>" +
					ContactSync("<Delete><CmdID>3</CmdID><Item><Source><LocURI>88</LocURI></Source></Item></Delete>")));
				Assert.Contains("<Cmd>Delete</Cmd><Data>419</Data><SourceRef>88</SourceRef>", answer);
				Assert.DoesNotContain("<Cmd>Delete</Cmd><Data>200</Data>", answer);
				ContactData[] contacts;
				ContactGroupData[] groups;
				ContactGroupData favorites;
				RemoteWrapper.GetAddressBook(paul, Paul, out contacts, out groups, out favorites);
				Assert.Contains(contacts, c => c.Guid == guid);
			}
			finally
			{
				RemoteWrapper.DeleteContactFromAddressBook(paul, Paul, guid);
			}
		}

		[Fact]
		public void ItemsThatFailAndThoseAfterThemAreEachAnswered500()
		{
			// The first item's data is not base64 although its format says so.
			string items = "<Meta><Type xmlns='syncml:metinf'>text/x-vcard</Type><Format xmlns='syncml:metinf'>b64</Format></Meta>" +
				"<Item><Source><LocURI>61</LocURI></Source><Data>not base64!</Data></Item>" +
				"<Item><Source><LocURI>62</LocURI></Source><Data>" + Convert.ToBase64String(Encoding.UTF8.GetBytes("BEGIN:VCARD\r\nVERSION:2.1\r\nN:Later;Lu\r\nEND:VCARD\r\n")) + "</Data></Item>";
			string answer = Post(Open(), Message(2, ContactSync("<Add><CmdID>3</CmdID>" + items + "</Add><Replace><CmdID>4</CmdID>" + items + "</Replace>")));
			foreach (string cmd in new[] { "Add", "Replace" })
			{
				Assert.Contains("<Cmd>" + cmd + "</Cmd><Data>500</Data><SourceRef>61</SourceRef>", answer);
				Assert.Contains("<Cmd>" + cmd + "</Cmd><Data>500</Data><SourceRef>62</SourceRef>", answer);
			}
		}

		[Fact]
		public void ChunkedItemsOfTwoUsersWithTheSameDeviceIdStayApart()
		{
			UserData paul = RemoteWrapper.Login(Paul, "paul-pw", false);
			UserData bob = RemoteWrapper.Login("bob@" + ServerStore.Domain, "bob-pw", false);
			string paulNext = Open(), bobNext = Open("contact", "bob");
			Func<string, string, string> chunk = (data, more) => ContactSync("<Replace><CmdID>3</CmdID><Meta><Type xmlns='syncml:metinf'>text/x-s4j-sifc</Type></Meta>" +
				"<Item><Source><LocURI>70</LocURI></Source><Data>" + HttpUtility.HtmlEncode(data) + "</Data>" + more + "</Item></Replace>");
			Post(paulNext, Message(2, chunk("<contact><FirstName>Pia</FirstName>", "<MoreData/>")));
			Post(bobNext, Message(2, chunk("<contact><FirstName>Bo</FirstName>", "<MoreData/>"), "bob"));
			string paulAnswer = Post(paulNext, Message(3, chunk("<LastName>Part</LastName><Email1Address>pia@part.example</Email1Address></contact>", "")));
			string bobAnswer = Post(bobNext, Message(3, chunk("<LastName>Bit</LastName><Email1Address>bo@bit.example</Email1Address></contact>", ""), "bob"));
			ContactData[] contacts;
			ContactGroupData[] groups;
			ContactGroupData favorites;
			RemoteWrapper.GetAddressBook(paul, Paul, out contacts, out groups, out favorites);
			ContactData pia = contacts.FirstOrDefault(c => c.email == "pia@part.example");
			RemoteWrapper.GetAddressBook(bob, bob.EmailAddress, out contacts, out groups, out favorites);
			ContactData bo = contacts.FirstOrDefault(c => c.email == "bo@bit.example");
			if (pia != null) RemoteWrapper.DeleteContactFromAddressBook(paul, Paul, pia.Guid);
			if (bo != null) RemoteWrapper.DeleteContactFromAddressBook(bob, bob.EmailAddress, bo.Guid);
			Assert.Contains("<Cmd>Replace</Cmd><Data>201</Data><SourceRef>70</SourceRef>", paulAnswer);
			Assert.Contains("<Cmd>Replace</Cmd><Data>201</Data><SourceRef>70</SourceRef>", bobAnswer);
			Assert.Equal("Pia", pia.FirstName);
			Assert.Equal("Bo", bo.FirstName);
		}

		[Fact]
		public void ADevicesVTodoIsStoredUnderTheServerIdItIsMappedTo()
		{
			UserData paul = RemoteWrapper.Login(Paul, "paul-pw", false);
			string summary = "Water plants " + device;
			string answer = Post(Open("task"), Message(2, "<Sync><CmdID>2</CmdID><Target><LocURI>task</LocURI></Target><Source><LocURI>./tasks</LocURI></Source>" +
				"<Add><CmdID>3</CmdID><Meta><Type xmlns='syncml:metinf'>text/x-vtodo</Type></Meta><Item><Source><LocURI>55</LocURI></Source>" +
				"<Data>BEGIN:VCALENDAR\r\nVERSION:1.0\r\nBEGIN:VTODO\r\nUID:phone-" + device + "\r\nSUMMARY:" + summary + "\r\nEND:VTODO\r\nEND:VCALENDAR\r\n</Data></Item></Add></Sync>"));
			global::EvbeDex.ZallaLio.MailStore.TaskData tasks = RemoteWrapper.GetTasks(paul, paul.Domain, paul.UserName, "");
			tasks.ParseAllEvents();
			global::EvbeDex.Standards.Calendaring.Todo stored = tasks.ParsedEvents.Cast<global::EvbeDex.Standards.Calendaring.VCalendar>().SelectMany(v => v.TodoList).Single(t => t.Summary == summary);
			SyncTask.DeleteTask(paul, stored.UID);
			Assert.Contains("<Cmd>Add</Cmd><Data>201</Data><SourceRef>55</SourceRef>", answer);
			// The stored task is the one the device's item is mapped to, so it is not sent back as a new item.
			Assert.DoesNotContain("<LocURI>" + stored.UID + "</LocURI>", answer);
		}

		[Fact]
		public void AllTaskItemsAreWellFormedSifWithTheTasksImportanceAndDueDate()
		{
			UserData paul = RemoteWrapper.Login(Paul, "paul-pw", false);
			string uid = "syncml-task-" + Guid.NewGuid().ToString("N").Substring(0, 8);
			SyncTask.AddTask(paul, new global::EvbeDex.Standards.Calendaring.Todo { UID = uid, Summary = "Milk & <eggs> " + uid, Priority = 5, Due = new global::EvbeDex.Standards.Calendaring.DateTimeZone(new DateTime(2024, 1, 10), "LOCAL") });
			try
			{
				string sif = Regex.Matches(SyncTask.RequestAllTaskItems(paul, "task"), "<Data>([^<]*)</Data>").Cast<Match>()
					.Select(m => Encoding.UTF8.GetString(Convert.FromBase64String(m.Groups[1].Value))).Single(t => t.Contains(uid));
				System.Xml.XmlDocument task = new System.Xml.XmlDocument();
				task.LoadXml(sif);
				Assert.Equal("Milk & <eggs> " + uid, task.SelectSingleNode("/task/Subject").InnerText);
				Assert.Equal("1", task.SelectSingleNode("/task/Importance").InnerText);
				Assert.StartsWith("20240110", task.SelectSingleNode("/task/DueDate").InnerText);
			}
			finally
			{
				SyncTask.DeleteTask(paul, uid);
			}
		}

		[Fact]
		public void AFreeEditionAnswersNothingAndADomainWithoutSyncMLRefusesTheLogin()
		{
			string alert = Message(1, "<Alert><CmdID>1</CmdID><Data>200</Data><Item><Target><LocURI>contact</LocURI></Target><Source><LocURI>./contacts</LocURI></Source></Item></Alert>");
			HandlersTests.SetLicence(null);
			Assert.Equal("", Post("/Sync/Default.aspx", alert));

			HandlersTests.SetLicence(new RenbeRix.HelperClasses.LicensingDetails { HasEnterpriseFunctionality = true });
			domain.settings.syncML = false;
			string refused = Post("/Sync/Default.aspx", alert);
			Assert.Contains("<Data>407</Data>", refused);
			Assert.DoesNotContain("<Sync>", refused);
		}
	}
}
