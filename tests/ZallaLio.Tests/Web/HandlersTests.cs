using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Web;
using System.Xml;
using EvbeDex.Common;
using ZallaLio.Config.Calendaring;
using ZallaLio.RemoteInterface.DataClasses;
using ZallaLio.Tests.Servers;
using Xunit;
using RemoteWrapper = RenbeRix.HelperClasses.RemoteWrapper;

namespace ZallaLio.Tests.Web
{
	// The web interface's protocol handlers, each called as the web host calls it (a request with
	// its headers and body in this process), against the service hosted over remoting as
	// RemoteMailTests hosts it. Licence gates answer as a free edition does; where a job sits
	// behind one, the test itself sets the licence details the web reads.
	[Collection("Servers")]
	public class HandlersTests
	{
		private static readonly string Carol = "carol@" + ServerStore.Domain;
		private readonly ServerStore store;

		public HandlersTests(ServerStore store)
		{
			this.store = store;
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(ZallaLio.Tests.Remoting.RemoteMailTests).TypeHandle);
		}

		internal static string Basic(string user, string password)
		{
			return "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" + password));
		}

		internal static void SetLicence(RenbeRix.HelperClasses.LicensingDetails details)
		{
			typeof(RenbeRix.HelperClasses.LicensingHelper).GetField("_details", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, details);
		}

		private static RenbeRix.HelperClasses.LicensingDetails Enterprise()
		{
			return new RenbeRix.HelperClasses.LicensingDetails { HasEnterpriseFunctionality = true, IsExchangeWebServicesEnabled = true };
		}

		// An asynchronous handler's whole answer: status and body.
		internal static Request RunAsync(IHttpAsyncHandler handler, Request request)
		{
			HttpContext.Current = request.Context;
			try
			{
				ManualResetEvent done = new ManualResetEvent(false);
				IAsyncResult result = handler.BeginProcessRequest(request.Context, r => done.Set(), null);
				Assert.True(done.WaitOne(30000));
				handler.EndProcessRequest(result);
				request.Context.Response.Flush();
			}
			finally
			{
				HttpContext.Current = null;
			}
			return request;
		}

		private static string Ews(string operation)
		{
			return "<soap:Envelope xmlns:soap='http://schemas.xmlsoap.org/soap/envelope/' xmlns:t='http://schemas.microsoft.com/exchange/services/2006/types' xmlns:m='http://schemas.microsoft.com/exchange/services/2006/messages'>" +
				"<soap:Header><t:RequestServerVersion Version='Exchange2010_SP2'/></soap:Header><soap:Body>" + operation + "</soap:Body></soap:Envelope>";
		}

		private static readonly string GetInbox = Ews("<m:GetFolder><m:FolderShape><t:BaseShape>IdOnly</t:BaseShape></m:FolderShape><m:FolderIds><t:DistinguishedFolderId Id='inbox'/></m:FolderIds></m:GetFolder>");

		private static string FindItems(string folderId)
		{
			return Ews("<m:FindItem Traversal='Shallow'><m:ItemShape><t:BaseShape>Default</t:BaseShape></m:ItemShape><m:ParentFolderIds><t:FolderId Id='" + folderId + "'/></m:ParentFolderIds></m:FindItem>");
		}

		[Fact]
		public void EwsFindsTheInboxBehindTheLicenceAndRefusesAFreeEditionOrAWrongPassword()
		{
			store.AddInboxMessage("carol", "Over EWS", "Hello EWS");
			RenbeRix.EWS.ExchangeHandler handler = new RenbeRix.EWS.ExchangeHandler();

			Request free = RunAsync(handler, new Request("POST", "/EWS/Exchange.asmx", GetInbox, "text/xml", Basic(Carol, "carol-pw")));
			Assert.Equal(401, free.Status);

			global::EvbeDex.ZallaLio.MailStore.Domain domain;
			Assert.True(store.Mailman.GetDomain(ServerStore.Domain, out domain));
			domain.settings.enableEWS = true;
			SetLicence(Enterprise());
			try
			{
				Request inbox = RunAsync(handler, new Request("POST", "/EWS/Exchange.asmx", GetInbox, "text/xml", Basic(Carol, "carol-pw")));
				Assert.Equal(200, inbox.Status);
				string folderId = System.Text.RegularExpressions.Regex.Match(inbox.Body, "FolderId Id=\"([^\"]+)\"").Groups[1].Value;
				Request found = RunAsync(handler, new Request("POST", "/EWS/Exchange.asmx", FindItems(folderId), "text/xml", Basic(Carol, "carol-pw")));
				Assert.True(found.Body.Contains("<t:Subject>Over EWS</t:Subject>"), found.Body);

				Request wrong = RunAsync(handler, new Request("POST", "/EWS/Exchange.asmx", GetInbox, "text/xml", Basic(Carol, "wrong")));
				Assert.Equal(401, wrong.Status);
			}
			finally
			{
				SetLicence(null);
				domain.settings.enableEWS = false;
			}
		}

		[Fact]
		public void AutoDiscoverNamesTheDomainsImapSmtpAndPopSettings()
		{
			IHttpAsyncHandler handler = (IHttpAsyncHandler)Activator.CreateInstance(Type.GetType("EvbeDex.AutoDiscover.AutoDiscoverHandler, RenbeRix"));
			string body = "<Autodiscover xmlns='http://schemas.microsoft.com/exchange/autodiscover/outlook/requestschema/2006'><Request><EMailAddress>" + Carol +
				"</EMailAddress><AcceptableResponseSchema>http://schemas.microsoft.com/exchange/autodiscover/outlook/responseschema/2006a</AcceptableResponseSchema></Request></Autodiscover>";

			Request answer = RunAsync(handler, new Request("POST", "/autodiscover/autodiscover.xml", body, "text/xml", null));

			XmlDocument xml = new XmlDocument();
			xml.LoadXml(answer.Body.TrimStart('\uFEFF'));
			XmlNamespaceManager ns = new XmlNamespaceManager(xml.NameTable);
			ns.AddNamespace("a", "http://schemas.microsoft.com/exchange/autodiscover/outlook/responseschema/2006a");
			Assert.Equal(new[] { "IMAP", "SMTP", "POP" }, Types(xml.SelectNodes("//a:Protocol/a:Type", ns)));
			Assert.Equal(Carol, xml.SelectSingleNode("//a:Protocol[a:Type='IMAP']/a:LoginName", ns).InnerText);
			Assert.Null(xml.SelectSingleNode("//a:Protocol[a:Type='EXPR']", ns));
		}

		private static string[] Types(XmlNodeList nodes)
		{
			List<string> types = new List<string>();
			foreach (XmlNode node in nodes)
				types.Add(node.InnerText);
			return types.ToArray();
		}

		[Fact]
		public void SyncToolLogsInAndCountsTheUsersItems()
		{
			HttpContext.Current = new Request("POST", "/Services/Syncronize.asmx", "", "text/xml", null).Context;
			try
			{
				RenbeRix.Services.Syncronize service = new RenbeRix.Services.Syncronize();
				Assert.True(service.Login("ivy@" + ServerStore.Domain, "ivy-pw").Result);
				Assert.Equal(-1, service.Login("ivy@" + ServerStore.Domain, "wrong").ResultCode);

				UserData ivy = RemoteWrapper.Login("ivy@" + ServerStore.Domain, "ivy-pw", false);
				CalendarData calendar = RemoteWrapper.GetCalendarEvents(ivy, ServerStore.Domain, "ivy", "");
				int before = service.GetItemCount("ivy@" + ServerStore.Domain, "ivy-pw").CalendarCount;
				calendar.SetEvent(new CalendarEventData { UID = "count-1", Data = "BEGIN:VCALENDAR\r\nBEGIN:VEVENT\r\nUID:count-1\r\nDTSTART:20261220T100000Z\r\nDTEND:20261220T110000Z\r\nSUMMARY:Counted\r\nEND:VEVENT\r\nEND:VCALENDAR\r\n" });
				RemoteWrapper.UpdateCalendarEvents(ivy, ServerStore.Domain, "ivy", "", calendar);
				Assert.Equal(before + 1, service.GetItemCount("ivy@" + ServerStore.Domain, "ivy-pw").CalendarCount);
			}
			finally
			{
				HttpContext.Current = null;
			}
		}

		// The sync tool lists the user's events, one without a reminder among them.
		[Fact]
		public void SyncToolListsAnEventWithoutAReminder()
		{
			UserData ivy = RemoteWrapper.Login("ivy@" + ServerStore.Domain, "ivy-pw", false);
			CalendarData calendar = RemoteWrapper.GetCalendarEvents(ivy, ServerStore.Domain, "ivy", "");
			calendar.SetEvent(new CalendarEventData { UID = "plain-1", Data = "BEGIN:VCALENDAR\r\nBEGIN:VEVENT\r\nUID:plain-1\r\nDTSTART:20261221T100000Z\r\nDTEND:20261221T110000Z\r\nSUMMARY:Plain\r\nEND:VEVENT\r\nEND:VCALENDAR\r\n" });
			RemoteWrapper.UpdateCalendarEvents(ivy, ServerStore.Domain, "ivy", "", calendar);
			HttpContext.Current = new Request("POST", "/Services/Syncronize.asmx", "", "text/xml", null).Context;
			try
			{
				RenbeRix.Services.Syncronize.CalendarListRequest list = new RenbeRix.Services.Syncronize().RequestCalendarList("ivy@" + ServerStore.Domain, "ivy-pw");
				Assert.True(list.Result, list.Message);
				Assert.Contains(list.List, m => m.Guid == "plain-1");
			}
			finally
			{
				HttpContext.Current = null;
				calendar = RemoteWrapper.GetCalendarEvents(ivy, ServerStore.Domain, "ivy", "");
				calendar.RemoveEvents("plain-1");
				RemoteWrapper.UpdateCalendarEvents(ivy, ServerStore.Domain, "ivy", "", calendar);
			}
		}

		[Fact]
		public void SharePointListSyncGivesACalendarsEventOnceUntilItChanges()
		{
			UserData paul = RemoteWrapper.Login("paul@" + ServerStore.Domain, "paul-pw", false);
			string listGuid = Guid.NewGuid().ToString("B");
			CryptographyHelper crypt = new CryptographyHelper();
			crypt.SetKey(paul.EmailAddress + "ENCRYPTION_KEY_SUFFIX_PLACEHOLDER");
			RemoteWrapper.AddCalendarLookupData(paul, new CalendarLookupData { Guid = listGuid, CalendarType = "calendar", UserName = paul.EmailAddress, Password = crypt.EncodeToBase64("paul-pw"), ShareOwner = "paul" });
			CalendarData calendar = RemoteWrapper.GetCalendarEvents(paul, ServerStore.Domain, "paul", "");
			calendar.SetEvent(new CalendarEventData { UID = "sts-event-1", Data = "BEGIN:VCALENDAR\r\nBEGIN:VEVENT\r\nUID:sts-event-1\r\nDTSTART:20261220T100000Z\r\nDTEND:20261220T110000Z\r\nSUMMARY:Planning\r\nEND:VEVENT\r\nEND:VCALENDAR\r\n" });
			RemoteWrapper.UpdateCalendarEvents(paul, ServerStore.Domain, "paul", "", calendar);

			HttpContext.Current = new Request("POST", "/Services/svcCalendar.asmx", "", "text/xml", null).Context;
			try
			{
				RenbeRix.Services.svcSharePointSync service = new RenbeRix.Services.svcSharePointSync();
				XmlNode first = service.GetListItemChangesSinceToken(listGuid, "");
				XmlNamespaceManager ns = new XmlNamespaceManager(new NameTable());
				ns.AddNamespace("z", "#RowsetSchema");
				ns.AddNamespace("s", "http://schemas.microsoft.com/sharepoint/soap/");
				XmlElement row = (XmlElement)first.SelectSingleNode("//z:row[@ows_Title='Planning']", ns);
				Assert.Equal("2026-12-20 10:00:00", row.GetAttribute("ows_EventDate"));

				string token = ((XmlElement)first.SelectSingleNode("s:Changes", ns)).GetAttribute("LastChangeToken");
				XmlNode next = service.GetListItemChangesSinceToken(listGuid, token);
				Assert.Null(next.SelectSingleNode("//z:row", ns));
				Assert.Throws<Exception>(() => service.GetListItemChangesSinceToken(Guid.NewGuid().ToString("B"), ""));
			}
			finally
			{
				HttpContext.Current = null;
			}
		}

		[Fact]
		public void AnUploadWithItsTokenIsStoredAndOneWithoutIsRefused()
		{
			UserData bob = RemoteWrapper.Login("bob@" + ServerStore.Domain, "bob-pw", false);
			string token = Guid.NewGuid().ToString("N");
			RenbeRix.HelperClasses.FileStorage.FileStorageAuthorizer.AddAuthorization(token, bob, "");
			RenbeRix.HelperClasses.FileStorage.UploadHandler handler = new RenbeRix.HelperClasses.FileStorage.UploadHandler();

			Request refused = new Request("POST", "/UploadHandler.ashx?name=notes.txt&pathField=x&uploadValidationToken=other&userField=bob&domainField=" + ServerStore.Domain, "hello", "application/octet-stream", null);
			handler.ProcessRequest(refused.Context);
			Assert.Equal(500, refused.Status);

			Request stored = new Request("POST", "/UploadHandler.ashx?name=notes.txt&pathField=%5C&uploadValidationToken=" + token + "&userField=bob&domainField=" + ServerStore.Domain, "hello", "application/octet-stream", null);
			HttpContext.Current = stored.Context;
			handler.ProcessRequest(stored.Context);
			HttpContext.Current = null;
			Assert.Equal(200, stored.Status);
			Assert.Contains(Directory.GetFiles(store.Root, "notes.txt", SearchOption.AllDirectories), f => File.ReadAllText(f) == "hello");
		}

		private static string SyncMLAlert(string credentials)
		{
			return "<SyncML><SyncHdr><VerDTD>1.1</VerDTD><VerProto>SyncML/1.1</VerProto><SessionID>1</SessionID><MsgID>1</MsgID>" +
				"<Target><LocURI>http://127.0.0.1/Sync/Default.aspx</LocURI></Target><Source><LocURI>dev-handlers</LocURI></Source>" +
				"<Cred><Meta><Type xmlns='syncml:metinf'>syncml:auth-basic</Type><Format xmlns='syncml:metinf'>b64</Format></Meta><Data>" + Convert.ToBase64String(Encoding.UTF8.GetBytes(credentials)) + "</Data></Cred></SyncHdr>" +
				"<SyncBody><Final/></SyncBody></SyncML>";
		}

		// What Sync/Default.aspx does past its edition check: the engine logs the device in.
		[Fact]
		public void SyncMLAcceptsTheUsersCredentialsAndRefusesAWrongPassword()
		{
			global::EvbeDex.ZallaLio.MailStore.Domain domain;
			Assert.True(store.Mailman.GetDomain(ServerStore.Domain, out domain));
			domain.settings.syncML = true;
			bool serviceEnabled = store.Mailman.settings.ServiceSettings.syncMLServiceEnabled;
			store.Mailman.settings.ServiceSettings.syncMLServiceEnabled = true;
			SetLicence(Enterprise());
			try
			{
				RenbeRix.HelperClasses.Syncing.SyncEngine engine = new RenbeRix.HelperClasses.Syncing.SyncEngine(SyncMLAlert("alice@" + ServerStore.Domain + ":alice-pw"), new RenbeRix.HelperClasses.Syncing.SyncSession(), false);
				Assert.True(engine.ValidateUser());
				Assert.Contains("<Data>212</Data>", engine.GetSyncMLResponse().OuterXml);

				engine = new RenbeRix.HelperClasses.Syncing.SyncEngine(SyncMLAlert("alice@" + ServerStore.Domain + ":wrong"), new RenbeRix.HelperClasses.Syncing.SyncSession(), false);
				Assert.False(engine.ValidateUser());
				Assert.Contains("<Data>407</Data>", engine.GetSyncMLResponse().OuterXml);
			}
			finally
			{
				SetLicence(null);
				domain.settings.syncML = false;
				store.Mailman.settings.ServiceSettings.syncMLServiceEnabled = serviceEnabled;
			}
		}

		// A WebDAV request as the module hands it on once Global has let it through (Enterprise
		// edition) and the user has logged in: WebDAVRequestHandler.ProcessRequest.
		private static global::ZallaLio.WebDAV.Commands.CommandResult Dav(string verb, string url, string body, string user, string password)
		{
			Request request = new Request(verb, url, body, "text/xml", Basic(user, password)) { Depth = "1" };
			HttpApplication app = new HttpApplication();
			typeof(HttpApplication).GetField("context", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(app, request.Context);
			RenbeRix.HelperClasses.WebDAV.HelperClasses.RequestSettings settings = new RenbeRix.HelperClasses.WebDAV.HelperClasses.RequestSettings();
			settings.AuthenticationInfo = new RenbeRix.HelperClasses.WebDAV.HelperClasses.AuthenticationInfo(Basic(user, password));
			Type handler = typeof(global::ZallaLio.WebDAV.WebDAVModule).Assembly.GetType("ZallaLio.WebDAV.WebDAVRequestHandler");
			// HttpApplication hands out its Request once ASP.NET has started the application.
			Type factoryType = typeof(HttpApplication).Assembly.GetType("System.Web.HttpApplicationFactory");
			object factory = factoryType.GetField("theFactory", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
			FieldInfo startNeeded = factoryType.GetField("app_start_needed", BindingFlags.NonPublic | BindingFlags.Instance);
			object started = startNeeded.GetValue(factory);
			startNeeded.SetValue(factory, false);
			HttpContext.Current = request.Context;
			try
			{
				return (global::ZallaLio.WebDAV.Commands.CommandResult)handler.GetMethod("ProcessRequest", BindingFlags.NonPublic | BindingFlags.Instance)
					.Invoke(Activator.CreateInstance(handler, true), new object[] { app, settings });
			}
			finally
			{
				HttpContext.Current = null;
				startNeeded.SetValue(factory, started);
			}
		}

		[Fact]
		public void CalDavListsAndReportsAnEventAddedInTheWebInterface()
		{
			UserData alice = RemoteWrapper.Login("alice@" + ServerStore.Domain, "alice-pw", false);
			CalendarData calendar = RemoteWrapper.GetCalendarEvents(alice, ServerStore.Domain, "alice", "");
			calendar.SetEvent(new CalendarEventData { UID = "dav-event-1", Data = "BEGIN:VCALENDAR\r\nBEGIN:VEVENT\r\nUID:dav-event-1\r\nDTSTART:20261221T090000Z\r\nDTEND:20261221T100000Z\r\nSUMMARY:Dav review\r\nEND:VEVENT\r\nEND:VCALENDAR\r\n" });
			RemoteWrapper.UpdateCalendarEvents(alice, ServerStore.Domain, "alice", "", calendar, "WebInterface");

			var listing = Dav("PROPFIND", "/WebDAV/cal/", "<D:propfind xmlns:D='DAV:'><D:prop><D:getetag/></D:prop></D:propfind>", "alice@" + ServerStore.Domain, "alice-pw");
			Assert.True(listing.ResultXML != null && listing.ResultXML.Contains("dav-event-1"), listing.ResultCode + " " + listing.ResultXML + listing.ResultText + listing.ResultError);
			var report = Dav("REPORT", "/WebDAV/cal/", "<C:calendar-query xmlns:D='DAV:' xmlns:C='urn:ietf:params:xml:ns:caldav'><D:prop><D:getetag/><C:calendar-data/></D:prop>" +
				"<C:filter><C:comp-filter name='VCALENDAR'><C:comp-filter name='VEVENT'/></C:comp-filter></C:filter></C:calendar-query>", "alice@" + ServerStore.Domain, "alice-pw");
			Assert.Equal(207, report.ResultCode);
			Assert.Contains("SUMMARY:Dav review", report.ResultXML);
		}

		[Fact]
		public void CardDavListsAndReportsTheAddressBooksContact()
		{
			UserData bob = RemoteWrapper.Login("bob@" + ServerStore.Domain, "bob-pw", false);
			RemoteWrapper.AddContactToAddressBook(bob, bob.EmailAddress, new ContactData { Guid = "dav-contact-1", DisplayAs = "Dana Dav", email = "dana@dav.example" });

			var listing = Dav("PROPFIND", "/WebDAV/ab/", "<D:propfind xmlns:D='DAV:'><D:prop><D:getetag/></D:prop></D:propfind>", bob.EmailAddress, "bob-pw");
			Assert.True(listing.ResultXML != null && listing.ResultXML.Contains("dav-contact-1"), listing.ResultCode + " " + listing.ResultXML + listing.ResultText + listing.ResultError);
			var report = Dav("REPORT", "/WebDAV/ab/", "<B:addressbook-query xmlns:D='DAV:' xmlns:B='urn:ietf:params:xml:ns:carddav'><D:prop><D:getetag/><B:address-data/></D:prop></B:addressbook-query>", bob.EmailAddress, "bob-pw");
			Assert.Equal(207, report.ResultCode);
			Assert.Contains("dana@dav.example", report.ResultXML);
		}

		[Fact]
		public void CardDavQueryReadsTheValueAfterAParamFilterAndEachRightIsItsOwnPrivilege()
		{
			UserData bob = RemoteWrapper.Login("bob@" + ServerStore.Domain, "bob-pw", false);
			RemoteWrapper.AddContactToAddressBook(bob, bob.EmailAddress, new ContactData { Guid = "dav-contact-2", DisplayAs = "Paula Param", email = "paula@dav.example" });
			RemoteWrapper.AddContactToAddressBook(bob, bob.EmailAddress, new ContactData { Guid = "dav-contact-3", DisplayAs = "Otto Other", email = "otto@dav.example" });

			// A param-filter the card does not meet, then a text-match on the property's value (anyof).
			var report = Dav("REPORT", "/WebDAV/ab/", "<B:addressbook-query xmlns:D='DAV:' xmlns:B='urn:ietf:params:xml:ns:carddav'><D:prop><D:getetag/></D:prop>" +
				"<B:filter><B:prop-filter name='EMAIL'><B:param-filter name='X-NONE'/><B:text-match>paula</B:text-match></B:prop-filter></B:filter></B:addressbook-query>", bob.EmailAddress, "bob-pw");
			Assert.Equal(207, report.ResultCode);
			Assert.Contains("dav-contact-2", report.ResultXML);
			Assert.DoesNotContain("dav-contact-3", report.ResultXML);

			// RFC 3744 5.4: one privilege element a right, for the collection and for its cards.
			var listing = Dav("PROPFIND", "/WebDAV/ab/", "<D:propfind xmlns:D='DAV:'><D:prop><D:current-user-privilege-set/></D:prop></D:propfind>", bob.EmailAddress, "bob-pw");
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(listing.ResultXML);
			XmlNodeList privileges = doc.GetElementsByTagName("privilege", "DAV:");
			Assert.True(privileges.Count >= 8, listing.ResultXML);
			foreach (XmlElement privilege in privileges)
				Assert.Equal(1, privilege.ChildNodes.Count);
		}

		// One request as the web host hands it to ASP.NET, answered into memory.
		internal class Request : HttpWorkerRequest
		{
			private readonly string verb, path, query, contentType, authorization;
			private readonly byte[] body;
			private readonly MemoryStream output = new MemoryStream();
			public readonly HttpContext Context;
			public int Status = 200;
			public string Depth;
			// Further headers, as a device sends them (ActiveSync's protocol version and policy key).
			public readonly Dictionary<string, string> Headers = new Dictionary<string, string>();

			public Request(string verb, string url, string body, string contentType, string authorization)
				: this(verb, url, Encoding.UTF8.GetBytes(body), contentType, authorization)
			{
			}

			public Request(string verb, string url, byte[] body, string contentType, string authorization)
			{
				if (AppDomain.CurrentDomain.GetData(".appVPath") == null)
				{
					AppDomain.CurrentDomain.SetData(".appVPath", "/");
					AppDomain.CurrentDomain.SetData(".appPath", AppDomain.CurrentDomain.BaseDirectory);
				}
				this.verb = verb;
				int q = url.IndexOf('?');
				path = q < 0 ? url : url.Substring(0, q);
				query = q < 0 ? "" : url.Substring(q + 1);
				this.body = body;
				this.contentType = contentType;
				this.authorization = authorization;
				Context = new HttpContext(this);
				Context.ApplicationInstance = new HttpApplication();
			}

			public string Body
			{
				get { return Encoding.UTF8.GetString(output.ToArray()); }
			}

			public byte[] Output
			{
				get { return output.ToArray(); }
			}

			public override string GetUriPath() { return path; }
			public override string GetQueryString() { return query; }
			public override string GetRawUrl() { return query.Length > 0 ? path + "?" + query : path; }
			public override string GetHttpVerbName() { return verb; }
			public override string GetHttpVersion() { return "HTTP/1.0"; }
			public override string GetRemoteAddress() { return "127.0.0.1"; }
			public override int GetRemotePort() { return 50000; }
			public override string GetLocalAddress() { return "127.0.0.1"; }
			public override int GetLocalPort() { return 80; }
			public override string GetServerName() { return "127.0.0.1"; }
			public override string GetAppPath() { return "/"; }
			public override string GetFilePath() { return path; }
			public override string GetAppPathTranslated() { return AppDomain.CurrentDomain.BaseDirectory; }
			public override string GetFilePathTranslated() { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path.TrimStart('/')); }
			public override string MapPath(string virtualPath) { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, (virtualPath ?? "").TrimStart('/', '~')); }

			public override string GetKnownRequestHeader(int index)
			{
				switch (index)
				{
					case HeaderContentType: return contentType;
					case HeaderContentLength: return body.Length.ToString();
					case HeaderAuthorization: return authorization;
					case HeaderHost: return "127.0.0.1";
					default: return null;
				}
			}

			public override string GetUnknownRequestHeader(string name) { return name == "Depth" ? Depth : Headers.ContainsKey(name) ? Headers[name] : null; }
			public override string[][] GetUnknownRequestHeaders()
			{
				List<string[]> headers = new List<string[]>();
				foreach (KeyValuePair<string, string> header in Headers)
					headers.Add(new[] { header.Key, header.Value });
				if (Depth != null)
					headers.Add(new[] { "Depth", Depth });
				return headers.ToArray();
			}

			public override byte[] GetPreloadedEntityBody() { return body; }
			public override bool IsEntireEntityBodyIsPreloaded() { return true; }
			public override int GetTotalEntityBodyLength() { return body.Length; }
			public override int GetPreloadedEntityBodyLength() { return body.Length; }

			public override void SendStatus(int statusCode, string statusDescription) { Status = statusCode; }
			public override void SendKnownResponseHeader(int index, string value) { }
			public override void SendUnknownResponseHeader(string name, string value) { }
			public override void SendResponseFromMemory(byte[] data, int length) { output.Write(data, 0, length); }
			public override void SendResponseFromFile(string filename, long offset, long length) { }
			public override void SendResponseFromFile(IntPtr handle, long offset, long length) { }
			public override void FlushResponse(bool finalFlush) { }
			public override void EndOfRequest() { }
		}
	}
}
