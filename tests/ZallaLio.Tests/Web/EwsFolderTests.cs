using System;
using System.Linq;
using EvbeDex.Standards.Calendaring;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.Remoting;
using ZallaLio.Config;
using ZallaLio.Config.Sharing;
using ZallaLio.RemoteInterface.DataClasses;
using ZallaLio.Tests.Servers;
using Xunit;

namespace ZallaLio.Tests.Web
{
	// What the EWS folder functions keep through the service: a calendar an EWS client creates is
	// found again by its view setting, and free/busy times are cut to the asked range. And what an
	// EWS client gets from GetFolder, sent to the handler as EwsItemTests sends it.
	[Collection("Servers")]
	public class EwsFolderTests
	{
		private readonly ServerStore store;
		private readonly string session = global::EvbeDex.ZallaLio.Remoting.EmailReports.RemoteWrapper.passStr;

		public EwsFolderTests(ServerStore store)
		{
			this.store = store;
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(ZallaLio.Tests.Remoting.RemoteMailTests).TypeHandle);
		}

		[Fact]
		public void GetFolderAnswersAFolderIdAskedForWithTheIdOnlyShape()
		{
			string inboxId = new Mail().GetFolderID(session, "carol@" + ServerStore.Domain, "Inbox");
			EwsItemTests.WithEws(store, () =>
			{
				string body = EwsItemTests.Ews("<m:GetFolder><m:FolderShape><t:BaseShape>IdOnly</t:BaseShape></m:FolderShape><m:FolderIds><t:FolderId Id='" + inboxId + "'/></m:FolderIds></m:GetFolder>");
				Assert.Equal(new[] { inboxId }, EwsItemTests.Matches(body, "<t:FolderId Id=\"([^\"]+)\""));
			});
		}

		[Fact]
		public void AFolderDeletedSinceTheSyncStateIsReportedByItsFolderId()
		{
			Mail mail = new Mail();
			string carol = "carol@" + ServerStore.Domain;
			mail.AddFolder(session, carol, "EwsGone");
			string goneId = mail.GetFolderID(session, carol, "EwsGone");
			EwsItemTests.WithEws(store, () =>
			{
				Func<string, string> sync = state => EwsItemTests.Ews("<m:SyncFolderHierarchy><m:FolderShape><t:BaseShape>IdOnly</t:BaseShape></m:FolderShape>" +
					(state == null ? "" : "<m:SyncState>" + state + "</m:SyncState>") + "</m:SyncFolderHierarchy>");
				string syncState = EwsItemTests.Matches(sync(EwsItemTests.Matches(sync(null), "<m:SyncState>([^<]+)<").Single()), "<m:SyncState>([^<]+)<").Single();
				mail.DeleteFolder(session, carol, "EwsGone");
				mail.RemoveFolderIDEntry(session, carol, "EwsGone");
				Assert.Contains(goneId, EwsItemTests.Matches(sync(syncState), "<t:Delete><t:FolderId Id=\"([^\"]+)\""));
			});
		}

		[Fact]
		public void ACalendarsViewSettingSavedWithTheUsersSettingsIsFoundAgainByItsUid()
		{
			Mail mail = new Mail();
			string email = "ewsf@" + ServerStore.Domain;
			Assert.True(store.Mailman.AddUser(ServerStore.Domain, "ewsf", "ewsf-pw", "Ews Folders", SecurityFlags.BasicUser, false, 0, ""));
			try
			{
				UserMailSettingsData settings = mail.GetUsersMailSettings(session, email);
				Assert.Empty(settings.CalendarSettings.ViewSettings);
				settings.CalendarSettings.ViewSettings.Add(new CalendarTaskViewSettings { Type = ShareType.PersonalCalendar, UID = "cal1", FriendlyName = "Team", ShowInCalendar = true });
				mail.SetUsersMailSettings(session, email, settings);

				CalendarTaskViewSettings view = mail.GetUsersMailSettings(session, email).CalendarSettings.ViewSettings
					.Single(p => p.Type == ShareType.PersonalCalendar && p.UID == "cal1");
				Assert.Equal("Team", view.FriendlyName);
				Assert.False(view.IsDefault);
			}
			finally
			{
				store.Mailman.DeleteUser(ServerStore.Domain, "ewsf");
			}
		}

		[Fact]
		public void AnOccurrenceIsCutToTheRangeAndNoneOutsideItIsKept()
		{
			VCalendar calendar = VCalendar.Parse(
				"BEGIN:VCALENDAR\r\nBEGIN:VEVENT\r\nUID:late\r\nDTSTART:20261214T230000\r\nDTEND:20261215T010000\r\nEND:VEVENT\r\nEND:VCALENDAR\r\n");
			Event late = calendar.GetMainEvent();
			DateTime occurrence = late.DatesInRange(new DateTime(2026, 12, 14), new DateTime(2026, 12, 15), calendar, TimeSpan.Zero).Single();

			Assert.Equal(new[] { new DateTime(2026, 12, 14, 23, 0, 0), new DateTime(2026, 12, 15) },
				late.Constrain(occurrence, new DateTime(2026, 12, 14), new DateTime(2026, 12, 15)));
			Assert.Null(late.Constrain(occurrence, new DateTime(2026, 12, 13), new DateTime(2026, 12, 14)));
		}
	}
}
