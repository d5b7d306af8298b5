/*
 * Serves a user's calendar as a synced list. Events are fetched through RemoteWrapper, indexed by
 * cleaned UID in eventDict, and matched to StsLink entries in the map by GUID. Every public method
 * loads lazily when isLoaded is false, and UpdateMapFile clears that flag, so the next call after
 * any write refetches both the calendar and the map. Reads compare event modification times with
 * link times to report changes and deletions, and render events as ows_ XML attributes. Writes
 * turn incoming field elements into vCalendar text through SetEventFields, push the whole calendar
 * back, and then update the map.
 */
using ZallaLio.Config.Calendaring;
using EvbeDex.Standards.Calendaring;
using CalendarEvent = EvbeDex.Standards.Calendaring.Event;
using ZallaLio.Config.StsSync;
using StsLink = ZallaLio.Config.StsLink;
using ZallaLio.RemoteInterface.Sharing;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Logs;
using RenbeRix.HelperClasses.Users;
using EvbeDex.Common.ExtensionMethods;
using EvbeDex.Common.Logging;
using EvbeDex.Common.Text;
using EvbeDex.Common.TimeZone;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace RenbeRix.Services.StsSync
{
	public class CalendarProvider : StsProviderBase, IStsProvider
	{
		/// <summary>
		/// Calendar fetched by LoadCalendarData; writes edit this object and send all of it back
		/// through RemoteWrapper.UpdateCalendarEvents.
		/// </summary>
		private CalendarData calendarData;
		/// <summary>
		/// Events of calendarData keyed by CleanGuid(UID), rebuilt on every load; if two events
		/// clean to the same key, the later one wins.
		/// </summary>
		private Dictionary<string, CalendarEventData> eventDict = new Dictionary<string, CalendarEventData>();

		public CalendarProvider(StsProviderArguments args)
			: base(args)
		{
		}

		#region IStsProvider Properties and Methods

		public ShareAccess GetAccessLevel()
		{
			return GetShareAccessLevel(userData, owner.StripUserName(), lookupData.CalendarName, SharingItem.Calendar);
		}

		public StsField[] GetFields()
		{
			return GetCalendarFields();
		}

		public StsLink[] GetDeletedItems()
		{
			// The calendar, the map and eventDict are all filled here on first use.
			if (!isLoaded)
				LoadCalendarData();

			// This local dictionary shadows the eventDict field and only its keys matter: they
			// mark which cleaned UIDs still exist, so links with no matching event are reported as
			// deleted.
			Dictionary<string, int> eventDict = new Dictionary<string, int>();
			foreach (CalendarEventData eventData in calendarData.Events)
				eventDict[CleanGuid(eventData.UID)] = 0;

			return GetLinksNotInDictionary(eventDict);
		}

		public StsLink[] GetChangedItems(int maxItems)
		{
			if (!isLoaded)
				LoadCalendarData();

			List<StsLink> modifiedLinks = new List<StsLink>();
			StsLink matchingLink;
			// Ids for new links count up from stsMap.nextId in a local copy and the map is not
			// changed here, so repeated calls from the same state hand out the same ids.
			int nextId = stsMap.nextId;
			Dictionary<string, StsLink> linkDict = new Dictionary<string, StsLink>();

			// Link GUIDs are cleaned the same way as event UIDs so both sides compare in one form;
			// a duplicate GUID keeps the last link.
			foreach (StsLink link in stsMap.links)
				linkDict[CleanGuid(link.guid)] = link;

			foreach (CalendarEventData eventData in calendarData.Events)
			{
				string eventGuid = CleanGuid(eventData.UID);
				if (!linkDict.TryGetValue(eventGuid, out matchingLink))
				{
					// Events with no link are new to the client, but any that VerifyCanSync
					// rejects are skipped and get no id.
					if (!VerifyCanSync(eventData))
						continue;

					StsLink newLink = new StsLink()
					{
						guid = eventGuid,
						id = nextId++,
						lastModifiedUtc = eventData.LastModifiedUTC,
						versionHistoryGuid = CleanGuid(Guid.NewGuid().ToString()),
						version = 1,
					};

					modifiedLinks.Add(newLink);
					// The cap is checked only by equality after an add, so a maxItems of zero or
					// less never matches and every change is returned.
					if (modifiedLinks.Count == maxItems)
						break;
				}
				else if (eventData.LastModifiedUTC > matchingLink.lastModifiedUtc)
				{
					// An event counts as changed only when its LastModifiedUTC is strictly later
					// than the link's time; the link then takes the newer time and its version
					// goes up by one, e.g. 3 becomes 4.
					matchingLink.lastModifiedUtc = eventData.LastModifiedUTC;
					matchingLink.version++;
					modifiedLinks.Add(matchingLink);
					if (modifiedLinks.Count == maxItems)
						break;
				}
			}

			return modifiedLinks.ToArray();
		}

		/// <summary>
		/// Verifies that the event can be synced
		/// </summary>
		private bool VerifyCanSync(CalendarEventData eventData)
		{
			try
			{
				// A parse exception, an empty event list, or a first event whose RRule has any
				// SetPos entries makes the event unsyncable.
				VCalendar cal = VCalendar.Parse(eventData.Data);
				if (cal.EventList.Count == 0)
				{
					return false;
				}

				CalendarEvent evt = cal.EventList[0];
				if (evt.RRule.SetPos != null && evt.RRule.SetPos.Length > 0)
					return false;
			}
			catch
			{
				return false;
			}

			return true;
		}

		public bool TryFillItemAttributes(XmlElement node, int id, bool isUpdateReturn)
		{
			if (!isLoaded)
				LoadCalendarData();

			// Only the first link with this id is used; false means the id is not in the map.
			StsLink[] links = stsMap.links.Where(l => l.id == id).ToArray();
			if (links.Length == 0)
				return false;

			return TryFillItemAttributes(node, links[0], isUpdateReturn);
		}

		public bool TryFillItemAttributes(XmlElement node, StsLink link, bool isUpdateReturn)
		{
			if (!isLoaded)
				LoadCalendarData();

			CalendarEventData eventData;
			// A link whose event is no longer in the calendar yields false and leaves node
			// untouched.
			if (!eventDict.TryGetValue(CleanGuid(link.guid), out eventData))
			{
				return false;
			}

			// Returns true even when AddEventAttributes finds no event in the stored data and
			// writes nothing.
			AddEventAttributes(node, eventData, link, isUpdateReturn);
			return true;
		}

		public void UpdateMapFile(StsLink[] linksToDelete, StsLink[] linksToUpdate)
		{
			SharePointLog.Instance.Log(String.Format("[{0}] Updating user StsMap (appt) - owner: {1}, guid: {2}, updates: {3}, deletes: {4}", userData.EmailAddress, owner, listGuidClean, linksToUpdate.Length, linksToDelete.Length), LogLevels.Debug);
			RemoteWrapper.UpdateStsMap(userData, owner, listGuidClean, linksToUpdate, linksToDelete);
			isLoaded = false;
		}

		public int AddItem(string versionHistory, XmlNodeList fields)
		{
			if (!isLoaded)
				LoadCalendarData();

			DateTime nowUTC = DateTime.UtcNow;
			CalendarEventData eventData = new CalendarEventData();

			// With add set to true, SetEventFields builds a fresh PUBLISH calendar with a new
			// cleaned UID, which also becomes eventData.UID.
			SetEventFields(eventData, fields, true);
			eventData.LastModifiedUTC = nowUTC;

			calendarData.SetEvent(eventData);
			string tmpOwner = owner.StripUserName();
			// The whole calendar, including the new event, is written before the map is updated;
			// add, update and delete all pass the same source tag.
			RemoteWrapper.UpdateCalendarEvents(userData, userData.Domain, tmpOwner, lookupData.CalendarName, calendarData, "WebInterface-AddToOutlook", false);

			// The new link takes stsMap.nextId as its id, and its version comes from the client's
			// versionHistory rather than starting at 1.
			int newId = stsMap.nextId;
			StsLink newLink = new StsLink()
			{
				guid = eventData.UID,
				id = newId++,
				lastModifiedUtc = nowUTC,
				versionHistory = versionHistory,
				versionHistoryGuid = CleanGuid(Guid.NewGuid().ToString()),
				version = GetVersionFromVersionHistory(versionHistory),
			};
			SharePointLog.Instance.Log("[" + userData.EmailAddress + "] Adding appt item - guid: " + eventData.UID, LogLevels.Debug);
			UpdateMapFile(new StsLink[0], new StsLink[] { newLink });

			return newLink.id;
		}

		public void UpdateItem(int id, string versionHistory, XmlNodeList fields)
		{
			if (!isLoaded)
				LoadCalendarData();

			CalendarEventData eventData;
			// An id with no link, or with no matching event, is ignored silently and nothing is
			// written.
			if (!TryGetEvent(id, out eventData))
				return;

			// With add set to false, SetEventFields reparses the stored vCalendar, bumps its
			// Sequence and overwrites only the fields present in the request.
			SetEventFields(eventData, fields, false);
			eventData.LastModifiedUTC = DateTime.UtcNow;

			string tmpOwner = owner.StripUserName();
			RemoteWrapper.UpdateCalendarEvents(userData, userData.Domain, tmpOwner, lookupData.CalendarName, calendarData, "WebInterface-AddToOutlook", false);
			// Only this link is sent as an update; unlike AddItem, it sets no versionHistoryGuid.
			StsLink link = new StsLink()
			{
				guid = CleanGuid(eventData.UID),
				id = id,
				lastModifiedUtc = eventData.LastModifiedUTC,
				versionHistory = versionHistory,
				version = GetVersionFromVersionHistory(versionHistory),
			};

			SharePointLog.Instance.Log("[" + userData.EmailAddress + "] Updating appt item - guid: " + eventData.UID, LogLevels.Debug);
			UpdateMapFile(new StsLink[0], new StsLink[] { link });
		}

		public void DeleteItem(int id)
		{
			if (!isLoaded)
				LoadCalendarData();

			StsLink[] links = stsMap.links.Where(c => c.id == id).ToArray();
			if (links.Length == 0)
				return;

			StsLink link = links[0];
			string eventGuid = CleanGuid(link.guid);

			// If the event is already gone from the calendar, nothing is written and the link
			// stays in the map.
			if (calendarData.FindEvent(eventGuid) != null)
			{
				calendarData.RemoveEvents(eventGuid);
				string tmpOwner = owner.StripUserName();
				SharePointLog.Instance.Log("[" + userData.EmailAddress + "] Deleting appt item - guid: " + eventGuid, LogLevels.Debug);
				RemoteWrapper.UpdateCalendarEvents(userData, userData.Domain, tmpOwner, lookupData.CalendarName, calendarData, "WebInterface-AddToOutlook", false);
				// The link is deleted from the map only after the calendar without the event has
				// been sent.
				UpdateMapFile(new StsLink[] { link }, new StsLink[0]);
			}
		}
		#endregion

		/// <summary>
		/// Tries to get the event for the linkId.
		/// </summary>
		private bool TryGetEvent(int linkId, out CalendarEventData eventData)
		{
			eventData = null;
			StsLink[] links = stsMap.links.Where(l => l.id == linkId).ToArray();
			if (links.Length == 0)
			{
				return false;
			}

			// Looks up the first link with the id, then the event under that link's cleaned GUID;
			// a miss at either step gives false with eventData null.
			return eventDict.TryGetValue(CleanGuid(links[0].guid), out eventData);
		}

		/// <summary>
		/// Writes the attributes for an event.
		/// </summary>
		private void AddEventAttributes(XmlElement node, CalendarEventData eventData, StsLink link, bool isUpdateReturn)
		{
			VCalendar vCal = VCalendar.Parse(eventData.Data);
			// Stored data with no events leaves node without attributes.
			if (vCal.EventList.Count == 0)
			{
				return;
			}

			// first get the main event
			CalendarEvent vCalEvent = vCal.GetMainEvent();

			bool isAllDayEvent = vCalEvent.IsAllDay();
			// An event counts as recurring when its rule has any frequency other than None.
			bool isRecurring = vCalEvent.RRule.Frequency != RecurringRule.FrequencyTypes.None;

			// Duration is the full span in seconds, taken from the stored start and end before any
			// time zone adjustment, e.g. 09:00 to 10:30 gives 5400.
			TimeSpan diff = (vCalEvent.DateEnd.Date - vCalEvent.DateStart.Date);
			int duration = (int)diff.TotalSeconds;

			// Each end goes through vCal.Adjust with the owner's bias for its own day, so start
			// and end can get different biases across a daylight-saving change.
			DateTime local = vCal.Adjust(vCalEvent.DateStart, UserInformation.GetUserTimeZoneBias(userData, vCalEvent.DateStart.Date, owner));
			DateTime localRecurrenceOffset = vCal.Adjust(vCalEvent.DateEnd, UserInformation.GetUserTimeZoneBias(userData, vCalEvent.DateEnd.Date, owner));

			// This fixes events coming from Exchange that are rooms and don't have timezone information on the dates. These will be set to the users timezone in the library but if DateEnd is specified as floating and DateStart is specified as a real timezone it messes up the time calculation.
			if (vCalEvent.DateStart.TimeZone != vCalEvent.DateEnd.TimeZone)
			{
				//Fix events that had start with Timezone=  UTC and end with no timezone . Allows for STS to get the correct future timezone
				if (vCalEvent.DateStart.TimeZone.EqualsInvariant("UTC") && vCalEvent.DateEnd.TimeZone.EqualsInvariant("LOCAL"))
				{
					localRecurrenceOffset = local.Add(vCalEvent.Duration);
				}

				//Fix events that had end with Timezone= UTC and start with no timezone. Allows for STS to get the correct future timezone
				else if (vCalEvent.DateStart.TimeZone.EqualsInvariant("LOCAL") && vCalEvent.DateEnd.TimeZone.EqualsInvariant("UTC"))
				{
					local = localRecurrenceOffset.Subtract(vCalEvent.Duration);
				}
			}

			if (!isAllDayEvent)
			{
				// For timed events, the bias is looked up again at the adjusted time and removed;
				// all-day events keep the adjusted values as they are.
				local = local.Subtract(UserInformation.GetUserTimeZoneBias(userData, local, owner));
				localRecurrenceOffset = localRecurrenceOffset.Subtract(UserInformation.GetUserTimeZoneBias(userData, localRecurrenceOffset, owner));
			}

			// The date strings are fixed here, before the all-day recurrence trim below, so
			// ows_EndDate does not include that one-second change.
			string localStr = local.ToStsXmlDateTime();
			string localRecurranceOffsetStr = localRecurrenceOffset.ToStsXmlDateTime();

			if (isRecurring && isAllDayEvent)
			{
				// to take the one off and adjust the duration to reflect it
				localRecurrenceOffset = localRecurrenceOffset.AddSeconds(-1);
				// Only ows_Duration reflects this trim: a recurring all-day event from 00:00 to
				// the next 00:00 reports 86399 instead of 86400.
				duration--;
			}

			ShareAccess access = GetAccessLevel();
			// Availability-only access gets the busy text as title and description and an empty
			// location, while timing, recurrence and busy status are still sent.
			if (access == ShareAccess.Availability)
			{
				AddCommonAttributes(node, link.id, vCalEvent.Summary, "", listType, link, isUpdateReturn);
				AddAttribute(node, "ows_Title", GlobalStrings.BusyTime);
				AddAttribute(node, "ows_EventDate", localStr);
				AddAttribute(node, "ows_EndDate", localRecurranceOffsetStr);
				AddAttribute(node, "ows_Description", GlobalStrings.BusyTime);
				AddAttribute(node, "ows_Location", "");
				AddAttribute(node, "ows_fRecurrence", isRecurring ? "1" : "0");
				AddAttribute(node, "ows_EventType", isRecurring ? "1" : "0");
				AddAttribute(node, "ows_Duration", duration.ToString());
				AddAttribute(node, "ows_fAllDayEvent", isAllDayEvent ? "1" : "0");
				// BusyStatus is 0 for a transparent event and 2 for any other.
				AddAttribute(node, "ows_BusyStatus", vCalEvent.Transparent == Transparencies.Transparent ? "0" : "2");
			}
			else
			{
				AddCommonAttributes(node, link.id, vCalEvent.Summary, "", listType, link, isUpdateReturn);
				AddAttribute(node, "ows_Title", vCalEvent.Summary);
				AddAttribute(node, "ows_EventDate", localStr);
				AddAttribute(node, "ows_EndDate", localRecurranceOffsetStr);
				AddAttribute(node, "ows_Description", vCalEvent.Description);
				AddAttribute(node, "ows_Location", vCalEvent.Location);
				AddAttribute(node, "ows_fRecurrence", isRecurring ? "1" : "0");
				AddAttribute(node, "ows_EventType", isRecurring ? "1" : "0");
				AddAttribute(node, "ows_Duration", duration.ToString());
				AddAttribute(node, "ows_fAllDayEvent", isAllDayEvent ? "1" : "0");
				AddAttribute(node, "ows_BusyStatus", vCalEvent.Transparent == Transparencies.Transparent ? "0" : "2");
			}

			if (isRecurring)
			{
				// Time zone XML and recurrence XML are added only for recurring events.
				string tzXml = GetTimeZoneXml();

				AddAttribute(node, "ows_XMLTZone", tzXml);
				AddAttribute(node, "ows_RecurrenceData", GetRecurrenceDataXml(vCal, vCalEvent));
				// A new braced GUID is generated on each call, so this UID differs every time the
				// item is rendered.
				AddAttribute(node, "ows_UID", Guid.NewGuid().ToString("B"));
			}
		}

		/// <summary>
		/// Converts a date received from the remote to a UTC datetime that can be stored
		/// </summary>
		/// <param name="isAllDayEvent">True if the event is set to All Day</param>
		private DateTime GetUtcDate(VCalendar vCal, DateTimeZone dtz, bool isAllDayEvent)
		{
			// The bias is taken at the stored date; all-day values are returned as Adjust gives
			// them, while timed ones have the bias subtracted.
			TimeSpan bias = UserInformation.GetUserTimeZoneBias(userData, dtz.Date, owner);
			DateTime udt = vCal.Adjust(dtz, bias);

			if (isAllDayEvent)
			{
				return udt;
			}

			return udt.Subtract(bias);
		}

		/// <summary>
		/// Gets xml definition for a recurrence
		/// </summary>
		private string GetRecurrenceDataXml(VCalendar vCal, CalendarEvent vCalEvent)
		{
			StsRecurrenceData stsRD = new StsRecurrenceData(userData, vCal, vCalEvent);
			return stsRD.GetXml();
		}

		private void SetEventFields(CalendarEventData eventData, XmlNodeList xnlFields, bool add)
		{
			CalendarEvent vCalEvent = new CalendarEvent();
			VCalendar vCal = new VCalendar();

			// Updates reuse the stored vCalendar and its first event; if it holds none, the method
			// returns without touching eventData.Data.
			if (!add)
			{
				vCal = VCalendar.Parse(eventData.Data);
				if (vCal.EventList.Count == 0)
				{
					return;
				}

				vCalEvent = vCal.EventList[0];
				// Increment the Sequence number to force the server to update on Mac
				vCalEvent.Sequence += 1;
			}
			else
			{
				// New events get a PUBLISH calendar, a cleaned random UID, public class, opaque
				// transparency, priority 5, sequence 0, and stamp and modified times of now in
				// UTC.
				vCal.Method = MethodTypes.PUBLISH;
				vCalEvent.UID = CleanGuid(Guid.NewGuid().ToString());
				vCalEvent.Class = ClassTypes.Public;
				vCalEvent.TimeStamp = new DateTimeZone(DateTime.UtcNow, "UTC");
				vCalEvent.Transparent = Transparencies.Opaque;
				vCalEvent.LastModified = new DateTimeZone(DateTime.UtcNow, "UTC");
				vCalEvent.Priority = 5;
				vCalEvent.Sequence = 0;
			}

			bool isRecurring = false;
			string recurrenceData = "";
			bool isAllDayEvent = false;

			DateTime newDate;

			bool startEndSet = false;

			foreach (XmlElement xeField2 in xnlFields)
			{
				// Field names are matched case-insensitively after trimming, values are trimmed,
				// and unknown names are ignored.
				string strFieldName = xeField2.GetAttribute("Name") ?? "";
				string strFieldValue = xeField2.InnerText.Trim();

				string strFieldNameLower = strFieldName.Trim().ToLowerInvariant();
				switch (strFieldNameLower)
				{
					case "title":
						vCalEvent.Summary = strFieldValue;
						break;
					case "description":
						vCalEvent.Description = StsProviderBase.ConvertHtmlToPlainText(strFieldValue);
						break;
					case "location":
						vCalEvent.Location = strFieldValue;
						break;
					case "eventdate":
						// An unparseable date is skipped and does not set startEndSet; a parsed
						// value goes through ToUniversalTime, which treats a date with no kind as
						// server local time.
						if (!(DateTime.TryParse(strFieldValue, out newDate)))
						{
							break;
						}

						startEndSet = true;
						vCalEvent.DateStart = new DateTimeZone(newDate.ToUniversalTime(), "UTC");
						break;
					case "enddate":
						if (!(DateTime.TryParse(strFieldValue, out newDate)))
						{
							break;
						}

						startEndSet = true;
						vCalEvent.DateEnd = new DateTimeZone(newDate.ToUniversalTime(), "UTC");
						break;
					case "falldayevent":
						// Only the exact value 1 marks an event as all-day, whereas fRecurrence
						// accepts either 1 or -1.
						isAllDayEvent = strFieldValue == "1";
						break;
					case "frecurrence":
						isRecurring = strFieldValue == "1" || strFieldValue == "-1";
						break;
					case "recurrencedata":
						recurrenceData = strFieldValue;
						break;
					case "busystatus":
						BusyStatus busy;
						// If the value does not parse as a BusyStatus, busy stays at its default;
						// transparency depends only on whether the text is exactly 0.
						Enum.TryParse<BusyStatus>(strFieldValue, out busy);
						vCalEvent.Busy = busy;
						vCalEvent.Transparent = strFieldValue == "0" ? Transparencies.Transparent : Transparencies.Opaque;
						break;
				}
			}

			// Should this have a recurrence rule added
			if (startEndSet && isRecurring && recurrenceData.HasValue())
			{
				// check to see if it is for life, if so override the .net date time max value
				if (vCalEvent.DateEnd.Date > DateTime.Now.AddYears(100))
				{
					// An end more than 100 years ahead is replaced by CalculateNewEndDate, stored
					// as LOCAL for all-day events and as UTC otherwise.
					DateTime newEndDate = CalculateNewEndDate(vCalEvent.DateStart.Date, vCalEvent.DateEnd.Date);
					vCalEvent.DateEnd = new DateTimeZone(newEndDate, isAllDayEvent ? "LOCAL" : "UTC");
				}

				// The client's recurrence XML becomes the event's rule only when a start or end
				// date, the recurring flag and non-empty data all arrived in this request.
				StsRecurrenceData stsRD = new StsRecurrenceData(recurrenceData);
				stsRD.SetRule(vCalEvent);
			}

			// Any rule with a count above 1 or an Until date, including one kept from the stored
			// event, makes DateEnd the first occurrence's end: the start's date plus the end's
			// time of day.
			if ((vCalEvent.RRule.Count > 1 || vCalEvent.RRule.Until != DateTime.MinValue))
			{
				//Two Scenarios exist. 1: Event End Time greater than Event Start Time 2: Event End Time is less than Event Start time resulting is a recurring event that crosses over to the next day

				TimeSpan endTime = vCalEvent.DateEnd.Date.TimeOfDay;
				TimeSpan startTime = vCalEvent.DateStart.Date.TimeOfDay;
				// For example, a start at 22:00 and an end at 01:00 give an end at 01:00 on the
				// day after the start.
				if (endTime < startTime)
				{
					//Set the end time for the next day if less otherwise stay on the same day and add time
					vCalEvent.DateEnd = new DateTimeZone(vCalEvent.DateStart.Date.AddDays(1).Date.Add(endTime), "UTC");
				} else
				{
					vCalEvent.DateEnd = new DateTimeZone(vCalEvent.DateStart.Date.Date.Add(endTime), "UTC");
				}
			}

			if (startEndSet && isAllDayEvent)
			{
				TimeZoneImporter.GetValidTimeZone(OwnersTimeZoneIndex, true);

				DateTime oStart = vCalEvent.DateStart.Date;
				DateTime oEnd = vCalEvent.DateEnd.Date;

				// All-day dates are cut to midnight, the end is moved one day on, and both are
				// stored as LOCAL, e.g. a start and end both on the 5th become the 5th to the 6th.
				DateTime start = new DateTime(oStart.Year, oStart.Month, oStart.Day, 0, 0, 0);
				DateTime end = new DateTime(oEnd.Year, oEnd.Month, oEnd.Day, 0, 0, 0);
				DateTime fixedEnd = end.AddDays(1);

				vCalEvent.DateStart = new DateTimeZone(start, "LOCAL");
				vCalEvent.DateEnd = new DateTimeZone(fixedEnd, "LOCAL");
			}

			if (add)
			{
				// Only new events are appended; an update edits the event inside the parsed
				// calendar, which is serialized back below.
				vCal.EventList.Add(vCalEvent);
				eventData.UID = vCalEvent.UID;
			}

			eventData.Data = vCal.ToString();
		}

		private static DateTime CalculateNewEndDate(DateTime startDate, DateTime endDate)
		{
			// Keeps the end's month, day and time but takes the start's year, then adds a year if
			// that falls before the start, e.g. a start of 10 March 09:00 and an end of 1 February
			// 10:00 give 1 February of the following year.
			DateTime newDate = new DateTime(startDate.Year, endDate.Month, endDate.Day, endDate.Hour, endDate.Minute, endDate.Second, DateTimeKind.Utc);

			if (newDate < startDate)
			{
				newDate = newDate.AddYears(1);
			}

			return newDate;
		}

		#region Private Methods

		/// <summary> Loads calendar events from ZallaLio </summary>
		private void LoadCalendarData()
		{
			string tmpOwner = owner.StripUserName();
			// Fetches the owner's named calendar, then the map through LoadStsMap, before
			// rebuilding eventDict.
			calendarData = RemoteWrapper.GetCalendarEvents(userData, userData.Domain, tmpOwner, lookupData.CalendarName);
			LoadStsMap();

			eventDict.Clear();
			foreach (CalendarEventData eventData in calendarData.Events)
				eventDict[CleanGuid(eventData.UID)] = eventData;

			isLoaded = true;
		}
		#endregion

		#region Private Static Methods

		private static Object fieldsLockObj = new Object();
		private static bool fieldsLoaded = false;
		private static StsField[] fields = new StsField[] { };
		/// <summary> Gets the calendar fields. </summary>
		private static StsField[] GetCalendarFields()
		{
			// The field list is static and shared by every instance. The flag is checked again
			// after FullLock so that racing callers do not build the list twice, and it is set
			// only after fields holds the finished array.
			if (!fieldsLoaded)
			{
				using (fieldsLockObj.FullLock())
				{
					if (!fieldsLoaded)
					{
						List<StsField> tmp = new List<StsField>();
						// Common fields come first, followed by the calendar-specific ones in this
						// order.
						tmp.AddRange(commonFields);
						tmp.Add(new StsField("{fa564e0f-0c70-4ab9-b863-0177e6ddd247}", "Title", "Title", "Title", StsFieldType.Text, false));
						tmp.Add(new StsField("{288f5f32-8462-4175-8f09-dd7ba29359a9}", "Location", "Location", "Location", StsFieldType.Text, false));
						tmp.Add(new StsField("{64cd368d-2f95-4bfc-a1f9-8d4324ecb007}", "EventDate", "EventDate", "Start Time", StsFieldType.DateTime, false));
						tmp.Add(new StsField("{2684f9f2-54be-429f-ba06-76754fc056bf}", "EndDate", "EndDate", "End Time", StsFieldType.DateTime, false));
						tmp.Add(new StsField("{9da97a8a-1da5-4a77-98d3-4bc10456e700}", "Description", "Description", "Description", StsFieldType.Note, false));
						tmp.Add(new StsField("{7d95d1f4-f5fd-4a70-90cd-b35abc9b5bc8}", "fAllDayEvent", "fAllDayEvent", "All Day Event", StsFieldType.AllDayEvent, false));
						tmp.Add(new StsField("{f2e63656-135e-4f1c-8fc2-ccbe74071901}", "fRecurrence", "fRecurrence", "Recurrence", StsFieldType.Recurrence, false));
						tmp.Add(new StsField("{5d1d4e76-091a-4e03-ae83-6a59847731c0}", "EventType", "EventType", "Event Type", StsFieldType.Integer, false));
						tmp.Add(new StsField("{63055d04-01b5-48f3-9e1e-e564e7c6b23b}", "UID", "UID", "UID", StsFieldType.Guid, false));
						tmp.Add(new StsField("{dfcc8fff-7c4c-45d6-94ed-14ce0719efef}", "RecurrenceID", "RecurrenceID", "Recurrence ID", StsFieldType.DateTime, false));
						tmp.Add(new StsField("{b8bbe503-bb22-4237-8d9e-0587756a2176}", "EventCanceled", "EventCanceled", "Event Canceled", StsFieldType.Boolean, false));
						tmp.Add(new StsField("{4d54445d-1c84-4a6d-b8db-a51ded4e1acc}", "Duration", "Duration", "Duration", StsFieldType.Integer, false));
						tmp.Add(new StsField("{d12572d0-0a1e-4438-89b5-4d0430be7603}", "RecurrenceData", "RecurrenceData", "RecurrenceData", StsFieldType.Note, false));
						tmp.Add(new StsField("{6cc1c612-748a-48d8-88f2-944f477f301b}", "TimeZone", "TimeZone", "TimeZone", StsFieldType.Integer, false));
						tmp.Add(new StsField("{c4b72ed6-45aa-4422-bff1-2b6750d30819}", "XMLTZone", "XMLTZone", "XMLTZone", StsFieldType.Note, false));
						tmp.Add(new StsField("{11dd2527-2b72-4a33-a21a-7d7311cbdce3}", "BusyStatus", "BusyStatus", "BusyStatus", StsFieldType.Integer, false));
						fields = tmp.ToArray();
						fieldsLoaded = true;
					}
				}
			}
			return fields;
		}
		#endregion
	}
}
