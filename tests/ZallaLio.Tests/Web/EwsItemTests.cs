using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.Remoting;
using ZallaLio.RemoteInterface.DataClasses;
using ZallaLio.Tests.Remoting;
using ZallaLio.Tests.Servers;
using Xunit;

namespace ZallaLio.Tests.Web
{
	// What the web's EWS pull sync gets from the service: the items deleted after a sync state,
	// by kind, until the user's EWS sync is deleted; and pull subscriptions to folders. And what
	// an EWS client gets from the item requests, sent to the handler as HandlersTests sends them.
	[Collection("Servers")]
	public class EwsItemTests
	{
		private static readonly string Carol = "carol@" + ServerStore.Domain;

		private readonly ServerStore store;

		public EwsItemTests(ServerStore store)
		{
			this.store = store;
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(RemoteMailTests).TypeHandle);
		}

		// Carol's messages with these subjects in a folder of her own; its folder ID.
		private string AddFolder(string folder, params string[] subjects)
		{
			MailboxManager mm;
			Assert.True(store.Mailman.GetMailboxManager(Carol, out mm));
			foreach (string subject in subjects)
			{
				string text = "From: a@remote.test\r\nSubject: " + subject + "\r\n\r\nbody\r\n";
				mm.AddMessage(ref text, folder, true);
			}
			Mail mail = new Mail();
			return mail.GetFolderID(MailSessionTests.Login(mail, "admin", "admin").sessionStr, Carol, folder);
		}

		// The body of the EWS answer to the operation, sent by Carol as an EWS client sends it.
		internal static string Ews(string operation)
		{
			string envelope = "<soap:Envelope xmlns:soap='http://schemas.xmlsoap.org/soap/envelope/' xmlns:t='http://schemas.microsoft.com/exchange/services/2006/types' xmlns:m='http://schemas.microsoft.com/exchange/services/2006/messages'>" +
				"<soap:Header><t:RequestServerVersion Version='Exchange2010_SP2'/></soap:Header><soap:Body>" + operation + "</soap:Body></soap:Envelope>";
			return HandlersTests.RunAsync(new RenbeRix.EWS.ExchangeHandler(), new HandlersTests.Request("POST", "/EWS/Exchange.asmx", envelope, "text/xml", HandlersTests.Basic(Carol, "carol-pw"))).Body;
		}

		internal static string[] Matches(string body, string pattern)
		{
			return Regex.Matches(body, pattern).Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
		}

		// EWS behind the licence and the domain's setting, as an administrator enables it.
		internal static void WithEws(ServerStore store, Action test)
		{
			global::EvbeDex.ZallaLio.MailStore.Domain domain;
			Assert.True(store.Mailman.GetDomain(ServerStore.Domain, out domain));
			domain.settings.enableEWS = true;
			HandlersTests.SetLicence(new RenbeRix.HelperClasses.LicensingDetails { HasEnterpriseFunctionality = true, IsExchangeWebServicesEnabled = true });
			try
			{
				test();
			}
			finally
			{
				HandlersTests.SetLicence(null);
				domain.settings.enableEWS = false;
			}
		}

		[Fact]
		public void PagedFindItemGoesOnFromEachPagesOffsetToTheOlderMessages()
		{
			string folderId = AddFolder("EwsPaging", "first", "second", "third");
			WithEws(store, () =>
			{
				List<string> subjects = new List<string>();
				string offset = "0";
				for (int page = 0; page < 2; page++)
				{
					string body = Ews("<m:FindItem Traversal='Shallow'><m:ItemShape><t:BaseShape>Default</t:BaseShape></m:ItemShape>" +
						"<m:IndexedPageItemView MaxEntriesReturned='2' Offset='" + offset + "' BasePoint='Beginning'></m:IndexedPageItemView>" +
						"<m:ParentFolderIds><t:FolderId Id='" + folderId + "'/></m:ParentFolderIds></m:FindItem>");
					subjects.AddRange(Matches(body, "<t:Subject>([^<]*)</t:Subject>"));
					offset = Matches(body, "IndexedPagingOffset=\"([0-9]+)\"").Single();
				}
				Assert.Equal(new[] { "first", "second", "third" }, subjects.OrderBy(s => s));
			});
		}

		[Fact]
		public void ATentativeAcceptStoresTheInvitationAsTentative()
		{
			MailboxManager mm;
			Assert.True(store.Mailman.GetMailboxManager(Carol, out mm));
			string text = "From: org@remote.test\r\nTo: " + Carol + "\r\nSubject: Planning\r\nMIME-Version: 1.0\r\nContent-Type: text/calendar; method=REQUEST; charset=utf-8\r\n\r\n" +
				"BEGIN:VCALENDAR\r\nMETHOD:REQUEST\r\nBEGIN:VEVENT\r\nUID:ews-tentative\r\nDTSTART:20270105T100000Z\r\nDTEND:20270105T110000Z\r\nSUMMARY:Planning\r\n" +
				"ORGANIZER:mailto:org@remote.test\r\nATTENDEE;PARTSTAT=NEEDS-ACTION:mailto:" + Carol + "\r\nEND:VEVENT\r\nEND:VCALENDAR\r\n";
			mm.AddMessage(ref text, "EwsInvite", true);
			uint uid = mm.GetMailbox("EwsInvite").MessageArr.Max(m => m.Uid);
			string itemId = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(AddFolder("EwsInvite") + "|" + uid));
			WithEws(store, () =>
				Ews("<m:CreateItem MessageDisposition='SaveOnly'><m:Items><t:TentativelyAcceptItem><t:ReferenceItemId Id='" + itemId + "'/></t:TentativelyAcceptItem></m:Items></m:CreateItem>"));

			Mail mail = new Mail();
			global::ZallaLio.Config.Calendaring.CalendarData calendar = mail.GetCalendarEvents(MailSessionTests.Login(mail, "admin", "admin").sessionStr, ServerStore.Domain, "carol", "");
			string stored = calendar.Events.Cast<global::ZallaLio.Config.Calendaring.CalendarEventData>().Single(e => e.UID == "ews-tentative").Data;
			Assert.Contains("PARTSTAT=TENTATIVE", stored);

			// The reply to the organizer waits in the spool, as no relay runs here: it is taken out.
			store.RemoveSpooled("org@remote.test");
		}

		// A saved message goes to the distinguished folder named, or to Drafts when none is named; a
		// task to the distinguished task list.
		[Fact]
		public void SaveOnlyCreatesGoToADistinguishedOrTheDefaultFolder()
		{
			MailboxManager mm;
			Assert.True(store.Mailman.GetMailboxManager(Carol, out mm));
			if (mm.GetMailbox("Drafts") == null)
				mm.CreateMailbox("Drafts");
			Func<string, string> message = subject => "<t:Message><t:MimeContent CharacterSet='UTF-8'>" +
				Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("From: " + Carol + "\r\nTo: a@remote.test\r\nSubject: " + subject + "\r\n\r\nbody\r\n")) + "</t:MimeContent></t:Message>";
			WithEws(store, () =>
			{
				Ews("<m:CreateItem MessageDisposition='SaveOnly'><m:SavedItemFolderId><t:DistinguishedFolderId Id='drafts'/></m:SavedItemFolderId><m:Items>" + message("Draft named") + "</m:Items></m:CreateItem>");
				Ews("<m:CreateItem MessageDisposition='SaveOnly'><m:Items>" + message("Draft unnamed") + "</m:Items></m:CreateItem>");
				Ews("<m:CreateItem><m:SavedItemFolderId><t:DistinguishedFolderId Id='tasks'/></m:SavedItemFolderId><m:Items><t:Task><t:Subject>Ews task</t:Subject></t:Task></m:Items></m:CreateItem>");
			});

			string[] subjects = mm.GetMailbox("Drafts").MessageArr.Cast<MailMessage>().Select(m => m.Header["Subject"]).ToArray();
			Assert.Contains("Draft named", subjects);
			Assert.Contains("Draft unnamed", subjects);
			Mail mail = new Mail();
			Assert.Contains(mail.GetTasks(MailSessionTests.Login(mail, "admin", "admin").sessionStr, ServerStore.Domain, "carol", "").Events, t => t.Data.Contains("Ews task"));
		}

		// An item whose folder is no longer known is not deleted, and the client is told so.
		[Fact]
		public void ADeleteThatFailsIsAnsweredWithAnError()
		{
			string itemId = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("no-such-folder-id|1"));
			WithEws(store, () =>
			{
				string body = Ews("<m:DeleteItem DeleteType='HardDelete'><m:ItemIds><t:ItemId Id='" + itemId + "'/></m:ItemIds></m:DeleteItem>");
				Assert.Equal(new[] { "Error" }, Matches(body, "<m:DeleteItemResponseMessage ResponseClass=\"([^\"]+)\""));
			});
		}

		// The EWS id of Carol's message with this subject in the folder.
		private string ItemId(string folderId, string folder, string subject)
		{
			MailboxManager mm;
			Assert.True(store.Mailman.GetMailboxManager(Carol, out mm));
			uint uid = mm.GetMailbox(folder).MessageArr.Cast<MailMessage>().Single(m => m.Header["Subject"] == subject).Uid;
			return Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(folderId + "|" + uid));
		}

		private string[] Subjects(string folder)
		{
			MailboxManager mm;
			Assert.True(store.Mailman.GetMailboxManager(Carol, out mm));
			if (mm.GetMailbox(folder) == null)
				mm.CreateMailbox(folder);
			return mm.GetMailbox(folder).MessageArr.Cast<MailMessage>().Select(m => m.Header["Subject"]).ToArray();
		}

		// A message moved to a distinguished folder lands there.
		[Fact]
		public void AMoveToADistinguishedFolderPutsTheMessageThere()
		{
			Assert.DoesNotContain("Moved to trash", Subjects("Deleted Items"));
			string itemId = ItemId(AddFolder("EwsMoveOut", "Moved to trash"), "EwsMoveOut", "Moved to trash");
			WithEws(store, () =>
			{
				string body = Ews("<m:MoveItem><m:ToFolderId><t:DistinguishedFolderId Id='deleteditems'/></m:ToFolderId><m:ItemIds><t:ItemId Id='" + itemId + "'/></m:ItemIds></m:MoveItem>");
				Assert.Equal(new[] { "Success" }, Matches(body, "<m:MoveItemResponseMessage ResponseClass=\"([^\"]+)\""));
			});
			Assert.Contains("Moved to trash", Subjects("Deleted Items"));
			Assert.Empty(Subjects("EwsMoveOut"));
		}

		// Each moved item is answered on its own: one that fails does not stop or hide the others.
		[Fact]
		public void AMoveOfSeveralItemsAnswersEachItem()
		{
			Subjects("EwsMoveTo");
			string toId = AddFolder("EwsMoveTo");
			string fromId = AddFolder("EwsMoveFrom", "first", "second");
			string unknown = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("no-such-folder-id|1"));
			string ids = string.Join("", new[] { ItemId(fromId, "EwsMoveFrom", "first"), unknown, ItemId(fromId, "EwsMoveFrom", "second") }.Select(id => "<t:ItemId Id='" + id + "'/>"));
			WithEws(store, () =>
			{
				string body = Ews("<m:MoveItem><m:ToFolderId><t:FolderId Id='" + toId + "'/></m:ToFolderId><m:ItemIds>" + ids + "</m:ItemIds></m:MoveItem>");
				Assert.Equal(new[] { "Success", "Error", "Success" }, Matches(body, "<m:MoveItemResponseMessage ResponseClass=\"([^\"]+)\""));
				string[] moved = Matches(body, "<t:ItemId Id=\"([^\"]+)\"");
				Assert.Equal(2, moved.Length);
				Assert.All(moved, id => Assert.StartsWith(toId + "|", System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(id))));
			});
			Assert.Equal(new[] { "first", "second" }, Subjects("EwsMoveTo").OrderBy(s => s));
		}

		// An occurrence deleted from a calendar shared with Carol is left out of its owner's series.
		[Fact]
		public void AnOccurrenceDeletedFromASharedCalendarIsExcludedFromTheOwnersSeries()
		{
			Mail mail = new Mail();
			string session = MailSessionTests.Login(mail, "admin", "admin").sessionStr;
			global::ZallaLio.Config.Calendaring.CalendarData calendar = mail.GetCalendarEvents(session, ServerStore.Domain, "bob", "");
			calendar.SetEvent(new global::ZallaLio.Config.Calendaring.CalendarEventData { UID = "ews-series", Data = "BEGIN:VCALENDAR\r\nBEGIN:VEVENT\r\nUID:ews-series\r\n" +
				"DTSTART:20270104T100000Z\r\nDTEND:20270104T110000Z\r\nRRULE:FREQ=DAILY;COUNT=5\r\nSUMMARY:Daily\r\nEND:VEVENT\r\nEND:VCALENDAR\r\n" });
			mail.UpdateCalendarEvents(session, ServerStore.Domain, "bob", "", calendar);
			string masterId = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(mail.GetFolderID(session, Carol, "publicfoldersroot*\\bob|calendar*") + "|ews-series"));
			WithEws(store, () =>
			{
				System.Web.HttpContext.Current = new HandlersTests.Request("POST", "/EWS/Exchange.asmx", "", "text/xml", HandlersTests.Basic(Carol, "carol-pw")).Context;
				try
				{
					new RenbeRix.EWS.EwsItemFunctions().DeleteItem(new global::EWS.DeleteItemType { ItemIds = new global::EWS.BaseItemIdType[] { new global::EWS.OccurrenceItemIdType { RecurringMasterId = masterId, InstanceIndex = 2 } } });
				}
				finally
				{
					System.Web.HttpContext.Current = null;
				}
			});
			string stored = mail.GetCalendarEvents(session, ServerStore.Domain, "bob", "").Events.Cast<global::ZallaLio.Config.Calendaring.CalendarEventData>().Single(e => e.UID == "ews-series").Data;
			Assert.Contains("EXDATE", stored);
		}

		// Writes a calendar item as the item requests' answers do.
		private class CalendarWriter : RenbeRix.EWS.EwsXmlTranslator
		{
			public CalendarWriter() : base(null, null) { }

			public string Write(global::EWS.CalendarItemType item, global::EWS.ItemResponseShapeType shape)
			{
				System.IO.StringWriter text = new System.IO.StringWriter();
				using (System.Xml.XmlWriter writer = System.Xml.XmlWriter.Create(text))
					WriteResponse(writer, item, shape);
				return text.ToString();
			}
		}

		// A calendar item asked for with its time zones, which it has none of, is written without them.
		[Fact]
		public void ACalendarItemWithoutTimeZonesIsWrittenWithoutThem()
		{
			string xml = new CalendarWriter().Write(new global::EWS.CalendarItemType { ItemId = new global::EWS.ItemIdType { Id = "cal-1" } }, new global::EWS.ItemResponseShapeType
			{
				BaseShape = global::EWS.DefaultShapeNamesType.IdOnly,
				AdditionalProperties = new global::EWS.BasePathToElementType[]
				{
					new global::EWS.PathToUnindexedFieldType { FieldURI = global::EWS.UnindexedFieldURIType.calendarStartTimeZone },
					new global::EWS.PathToUnindexedFieldType { FieldURI = global::EWS.UnindexedFieldURIType.calendarEndTimeZone }
				}
			});
			Assert.Contains("cal-1", xml);
			Assert.DoesNotContain("TimeZone", xml);
		}

		[Fact]
		public void SyncFolderItemsLeavesOutTheIgnoredItemsAndKeepsToMaxChangesReturned()
		{
			string folderId = AddFolder("EwsSyncIgnore", "one", "two", "three");
			WithEws(store, () =>
			{
				string sync = "<m:SyncFolderItems><m:ItemShape><t:BaseShape>IdOnly</t:BaseShape></m:ItemShape><m:SyncFolderId><t:FolderId Id='" + folderId + "'/></m:SyncFolderId>";
				string[] ids = Matches(Ews(sync + "<m:MaxChangesReturned>10</m:MaxChangesReturned></m:SyncFolderItems>"), "<t:ItemId Id=\"([^\"]+)\"");
				Assert.Equal(3, ids.Length);

				string body = Ews(sync + "<m:Ignore><t:ItemId Id='" + ids[0] + "'/></m:Ignore><m:MaxChangesReturned>1</m:MaxChangesReturned></m:SyncFolderItems>");
				Assert.Equal(new[] { ids[1] }, Matches(body, "<t:ItemId Id=\"([^\"]+)\""));
			});
		}

		[Fact]
		public void DeletionsAreReportedAfterTheSyncStateByKindUntilTheSyncIsDeleted()
		{
			Mail mail = new Mail();
			UserData admin = MailSessionTests.Login(mail, "admin", "admin");
			DateTime before = DateTime.UtcNow.AddSeconds(-1);
			mail.OnDeletedTaskEWS(admin.sessionStr, Carol, "task-1");
			mail.OnDeletedContactsEWS(admin.sessionStr, Carol, new List<string> { "c-1", "c-2" });

			Assert.Equal("task-1", Assert.Single(mail.GetEWSTaskDeletions(admin.sessionStr, Carol, before)).Guid);
			Assert.Equal(2, mail.GetEWSContactDeletions(admin.sessionStr, Carol, before).Count);
			Assert.Empty(mail.GetEWSNoteDeletions(admin.sessionStr, Carol, before));
			Assert.Empty(mail.GetEWSTaskDeletions(admin.sessionStr, Carol, DateTime.UtcNow.AddSeconds(1)));

			DateTime lastSync;
			Assert.True(mail.CheckExchangeWebServicesSync(admin.sessionStr, Carol, out lastSync));
			Assert.True(lastSync > before);

			mail.DeleteEWSSync(admin.sessionStr, Carol);
			Assert.False(mail.CheckExchangeWebServicesSync(admin.sessionStr, Carol, out lastSync));
			Assert.Empty(mail.GetEWSTaskDeletions(admin.sessionStr, Carol, before));
			Assert.Throws<ArgumentException>(() => mail.OnDeletedNoteEWS(admin.sessionStr, "nobody@" + ServerStore.Domain, "n-1"));
		}

		[Fact]
		public void APullSubscriptionGivesItsFoldersPathsUntilUnsubscribed()
		{
			Mail mail = new Mail();
			UserData admin = MailSessionTests.Login(mail, "admin", "admin");
			string inboxId = mail.GetFolderID(admin.sessionStr, Carol, "Inbox");

			string id = mail.SubscribeEWSEvents(admin.sessionStr, Carol, new[] { inboxId, "no-such-folder-id" }, 0, 30);
			Assert.Equal(new[] { "Inbox" }, mail.GetEWSSubscriptionFolders(admin.sessionStr, Carol, id));

			Assert.True(mail.UnsubscribeEWSEvents(admin.sessionStr, Carol, id));
			Assert.False(mail.UnsubscribeEWSEvents(admin.sessionStr, Carol, id));
			Assert.Empty(mail.GetEWSSubscriptionFolders(admin.sessionStr, Carol, id));
		}
	}
}
