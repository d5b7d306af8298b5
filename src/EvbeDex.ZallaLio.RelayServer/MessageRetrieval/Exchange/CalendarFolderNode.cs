using System;
using System.Linq;
using EvbeDex.Common;
using EvbeDex.Standards.Calendaring;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.RelayServer.ExchangeRetrieval;
using EWS;
using ZallaLio.Config.Calendaring;
using ZallaLio.Config.MailRetrieval;

namespace EvbeDex.ZallaLio.RelayServer.MessageRetrieval.Exchange
{
	/// <summary>
	/// A calendar folder: its appointments go into the user's default calendar.
	/// </summary>
	public class CalendarFolderNode : FolderTreeNode
	{
		public CalendarFolderNode(FolderTree containingTree, ExchangeClient exchangeClient, User user, string userEmailAddress, ExchangeRetrievalSessionLogDelegate logDelegate)
			: base(containingTree, exchangeClient, user, userEmailAddress, logDelegate)
		{
		}

		public override void DownloadAllItems(string destinationPath)
		{
			if ((containingTree.WhatToImport & MailboxImportItem.Calendar) != MailboxImportItem.Calendar)
				return;
			Children.Each(ft => ft.DownloadAllItems(destinationPath));

			AddLog("Fetching calendar folder " + DisplayName);
			var calendarData = user.GetCalendarEventList(string.Empty);
			foreach (CalendarItemType item in GetNewItems().OfType<CalendarItemType>())
			{
				Event newEvent = new Event();
				newEvent.UID = string.IsNullOrEmpty(item.UID) ? Guid.NewGuid().ToString("N") : item.UID;
				newEvent.Summary = item.Subject ?? "";
				newEvent.Description = item.Body != null ? item.Body.Value ?? "" : "";
				newEvent.Location = item.Location ?? "";
				newEvent.DateStart = new DateTimeZone(item.Start.ToUniversalTime(), "UTC");
				newEvent.SetDateEnd(new DateTimeZone(item.End.ToUniversalTime(), "UTC"), !item.IsAllDayEvent);
				newEvent.Created = new DateTimeZone(DateTime.UtcNow, "UTC");
				newEvent.LastModified = new DateTimeZone(DateTime.UtcNow, "UTC");
				if (item.Categories != null)
				{
					SyncCategories(item.Categories);
					newEvent.Categories = item.Categories.Join(",");
				}

				VCalendar newVCal = new VCalendar();
				newVCal.EventList.Add(newEvent);
				newVCal.Method = MethodTypes.PUBLISH;
				calendarData.Events.Add(new CalendarEventData { Data = newVCal.ToString(), UID = newEvent.UID });
				calendarData.Save();
				MarkImported(item);
				RaiseItemDownloadedEvent("calendar");
			}
			AddLog("Done fetching calendar folder " + DisplayName);
		}

		public override void DeleteAllExistingItems()
		{
			AddLog("Deleting all existing ZallaLio calendar items");
			var calendarData = user.GetCalendarEventList(string.Empty);
			calendarData.Events.Clear();
			calendarData.Save();
		}
	}
}
