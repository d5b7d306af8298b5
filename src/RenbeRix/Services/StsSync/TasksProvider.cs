using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;

using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Logs;
using RenbeRix.HelperClasses.Users;

using ZallaLio.Config.Calendaring;
using EvbeDex.Standards.Calendaring;
using ZallaLio.Config.StsSync;
using StsLink = ZallaLio.Config.StsLink;
using ZallaLio.Config.Tasks;
using TaskData = EvbeDex.ZallaLio.MailStore.TaskData;
using TaskEventData = EvbeDex.ZallaLio.MailStore.TaskEventData;
using ZallaLio.RemoteInterface.Sharing;

using EvbeDex.Common.ExtensionMethods;
using EvbeDex.Common.Extensions;
using EvbeDex.Common.Text;

namespace RenbeRix.Services.StsSync {
	/// <summary>
	/// Sharepoint sync provider for task items
	/// </summary>
	public class TasksProvider : StsProviderBase, IStsProvider {

		/// <summary>
		/// Tasks as last fetched; replaced on every load and sent back in full by each add, update
		/// or delete.
		/// </summary>
		private TaskData taskData;
		/// <summary>
		/// Cleaned UID to task, rebuilt by LoadTasksData; AddItem does not add to it, but its map
		/// update clears isLoaded, so the next call rebuilds it.
		/// </summary>
		private Dictionary<string, TaskEventData> eventDict = new Dictionary<string, TaskEventData>();



		/// <summary>Creates a provider with the specified arguments</summary>
		public TasksProvider(StsProviderArguments args) : base(args) { }



		/// <summary>Returns the current user's access to this Sts provider</summary>
		public ShareAccess GetAccessLevel() {
			return GetShareAccessLevel(userData, owner.StripUserName(), lookupData.CalendarName, SharingItem.Tasks);
		}


		/// <summary>Returns a list of sharepoint fields for this provider</summary>
		public StsField[] GetFields() {
			return GetTaskFields();
		}


		/// <summary>Returns a list of items that have been deleted since last sync</summary>
		public StsLink[] GetDeletedItems() {
			if (isLoaded != true) LoadTasksData();
			// Only the keys matter: they form the set of cleaned task GUIDs that still exist,
			// which is handed to GetLinksNotInDictionary.
			Dictionary<string, int> events = new Dictionary<string, int>();
			foreach (TaskEventData td in this.taskData.Events) {
				events[CleanGuid(td.UID)] = 0;
			}
			return GetLinksNotInDictionary(events);
		}


		/// <summary>Returns a list of items that have changes since last sync</summary>
		public StsLink[] GetChangedItems(int maxItems) {
			if (isLoaded != true) LoadTasksData();
			List<StsLink> changes = new List<StsLink>();
			StsLink v;
			// A local copy of the map's next id; new links take consecutive values from it, e.g.
			// nextId 7 and two unlinked tasks give ids 7 and 8.
			int nextId = stsMap.nextId;
			Dictionary<string, StsLink> links = new Dictionary<string, StsLink>();
			// Links indexed by cleaned GUID; a later link with the same GUID replaces an earlier
			// one here.
			foreach (StsLink link in stsMap.links) {
				links[CleanGuid(link.guid)] = link;
			}
			foreach (TaskEventData taskData in this.taskData.Events) {
				string cguid = CleanGuid(taskData.UID);
				// A task with no link is new: it gets a fresh id, its own timestamp, version 1 and
				// a new version-history GUID.
				if (!links.TryGetValue(cguid, out v)) {
					StsLink link = new StsLink {
						guid = cguid,
						id = nextId++,
						lastModifiedUtc = taskData.LastModifiedUTC,
						versionHistoryGuid = CleanGuid(Guid.NewGuid().ToString()),
						version = 1
					};
					changes.Add(link);
					// Returns as soon as maxItems changes are collected; since the count is at
					// least 1 when checked, zero or a negative maxItems never matches and every
					// change is returned.
					if (changes.Count == maxItems) return changes.ToArray();
				} else {
					// Only a strictly newer task counts as changed; the link's timestamp is moved
					// forward and its version raised, e.g. 3 becomes 4.
					if (taskData.LastModifiedUTC > v.lastModifiedUtc) {
						v.lastModifiedUtc = taskData.LastModifiedUTC;
						v.version++;
						changes.Add(v);
						if (changes.Count == maxItems) return changes.ToArray();
					}
				}
			}
			return changes.ToArray();
		}


		/// <summary>
		/// Tries to fill the link item's attributes to the passed in node, using the specified link's id
		/// </summary>
		public bool TryFillItemAttributes(XmlElement node, int id, bool isUpdateReturn) {
			if (isLoaded != true) LoadTasksData();
			// The first link with the id is used; no match gives false.
			StsLink[] links = stsMap.links.Where(l => l.id == id).ToArray();
			if (links.Length == 0) return false;
			return TryFillItemAttributes(node, links[0], isUpdateReturn);
		}


		/// <summary>
		/// Tries to fill the link item's attributes to the passed in node, using the specified link
		/// </summary>
		public bool TryFillItemAttributes(XmlElement node, StsLink link, bool isUpdateReturn) {
			if (isLoaded != true) LoadTasksData();
			TaskEventData eventData;
			// False when the link's GUID matches no loaded task, e.g. a task removed since the
			// last load.
			if (!eventDict.TryGetValue(CleanGuid(link.guid), out eventData)) return false;
			SharePointLog.Instance.Log("--- Filling task item attributes", EvbeDex.Common.Logging.LogLevels.Information);
			AddEventAttributes(node, eventData, link, isUpdateReturn);
			return true;
		}


		/// <summary>Updates the StsMap file with the passed in changes</summary>
		public void UpdateMapFile(StsLink[] linksToDelete, StsLink[] linksToUpdate) {
			SharePointLog.Instance.Log(string.Format("Updating user StsMap (contact) - user: {0}, guid: {1}, updates: {2}, deletes: {3}", owner, listGuidClean, linksToUpdate.Length, linksToDelete.Length), EvbeDex.Common.Logging.LogLevels.Information);
			RemoteWrapper.UpdateStsMap(userData, owner, listGuidClean, linksToUpdate, linksToDelete);
			// Forces the next call to refetch tasks and the map so eventDict and stsMap reflect
			// this change.
			isLoaded = false;
		}


		/// <summary>
		/// Adds a task item with the specified version history string and field data
		/// </summary>
		public int AddItem(string versionHistory, XmlNodeList fields) {
			if (isLoaded != true) LoadTasksData();
			// One timestamp feeds both the task and its link, so they are equal and
			// GetChangedItems, which needs the task to be strictly newer, does not report the new
			// item.
			DateTime newModifiedUTC = DateTime.UtcNow;

			TaskEventData data = new TaskEventData();
			SetEventFields(data, fields, true);
			data.LastModifiedUTC = newModifiedUTC;
			taskData.Events.Add(data);
			string user = owner.StripUserName();
			// The full task set is sent, not only the new task.
			RemoteWrapper.UpdateTasks(userData, userData.Domain, user, "", taskData);

			int nextId = stsMap.nextId;
			StsLink newLink = new StsLink {
				guid = data.UID,
				id = nextId++,
				lastModifiedUtc = newModifiedUTC,
				versionHistory = versionHistory,
				versionHistoryGuid = CleanGuid(Guid.NewGuid().ToString()),
				version = GetVersionFromVersionHistory(versionHistory)
			};
			SharePointLog.Instance.Log("Adding task item - guid: " + data.UID + "; ownerUserName: " + user, EvbeDex.Common.Logging.LogLevels.Information);
			UpdateMapFile(new StsLink[] { }, new StsLink[] { newLink });
			// The link id, not the task UID, is what callers later pass to UpdateItem and
			// DeleteItem.
			return newLink.id;
		}


		/// <summary>
		/// Updates a task item with the specified id and version history string using the passed in field data
		/// </summary>
		public void UpdateItem(int id, string versionHistory, XmlNodeList fields) {
			if (isLoaded != true) LoadTasksData();
			TaskEventData data;
			// An unknown id, or a link whose task is not loaded, is ignored without error.
			if (!TryGetEvent(id, out data)) return;

			SetEventFields(data, fields, false);

			data.LastModifiedUTC = DateTime.UtcNow;
			string user = owner.StripUserName();
			RemoteWrapper.UpdateTasks(userData, userData.Domain, user, "", taskData);

			StsLink modified = new StsLink {
				guid = CleanGuid(data.UID),
				id = id,
				lastModifiedUtc = data.LastModifiedUTC,
				versionHistory = versionHistory,
				version = GetVersionFromVersionHistory(versionHistory)
			};
			SharePointLog.Instance.Log("Updating task item - guid: " + data.UID + "; ownerUserName: " + user, EvbeDex.Common.Logging.LogLevels.Information);
			UpdateMapFile(new StsLink[] { }, new StsLink[] { modified });
		}


		/// <summary>
		/// Deletes a task item with the specified id
		/// </summary>
		public void DeleteItem(int id) {
			if (isLoaded != true) LoadTasksData();
			// Only the first link with the id is removed from the map, while every task whose
			// cleaned UID equals its GUID is dropped from the list.
			StsLink[] links = stsMap.links.Where(c => c.id == id).ToArray();
			if (links.Length == 0) {
				return;
			}
			StsLink link = links[0];
			string cguid = CleanGuid(link.guid);
			List<TaskEventData> newEventData = taskData.Events.Where(e => { return CleanGuid(e.UID) != cguid; }).ToList();
			taskData.Events = newEventData;
			string user = owner.StripUserName();
			SharePointLog.Instance.Log("Deleting task item - guid: " + cguid, EvbeDex.Common.Logging.LogLevels.Information);
			RemoteWrapper.UpdateTasks(userData, userData.Domain, user, "", taskData);
			UpdateMapFile(new StsLink[] { link }, new StsLink[] { });
		}


		/// <summary>
		/// Resolves a link id to its task through stsMap then eventDict; false if either lookup
		/// fails.
		/// </summary>
		private bool TryGetEvent(int linkId, out TaskEventData eventData) {
			eventData = null;
			StsLink[] links = stsMap.links.Where(l => l.id == linkId).ToArray();
			if (links.Length == 0) return false;
			return eventDict.TryGetValue(CleanGuid(links[0].guid), out eventData);
		}


		private void AddEventAttributes(XmlElement node, TaskEventData eventData, StsLink link, bool isUpdateReturn) {
			VCalendar vCal = VCalendar.Parse(eventData.Data);
			if (vCal.TodoList.Count == 0) return;

			Todo todo = vCal.TodoList[0];
			AddCommonAttributes(node, link.id, todo.Summary, "", listType, link, isUpdateReturn);
			AddAttribute(node, "ows_Title", todo.Summary);
			AddAttribute(node, "ows_Body", todo.Description);
			AddAttribute(node, "ows_Priority", GetPriorityTextValue(todo.Priority));
			AddAttribute(node, "ows_Status", GetEventStatusText(todo.Status));
			AddAttribute(node, "ows_PercentComplete", GetCompletionPercentage(todo.PercentComplete));
			// Both dates are sent as midnight of the owner's local day, expressed in UTC, via
			// GetUtcDate.
			AddAttribute(node, "ows_StartDate", GetUtcDate(vCal, todo.DateStart).ToStsXmlDateTime());
			AddAttribute(node, "ows_DueDate", GetUtcDate(vCal, todo.Due).ToStsXmlDateTime());
			AddAttribute(node, "ows_AssignedTo", "");
		}


		/// <summary>
		/// Drops the time of day: the value from vCal.Adjust is cut to midnight and the owner's
		/// bias subtracted, e.g. 15:30 on day D with bias +2h gives 22:00 on the day before D.
		/// </summary>
		private DateTime GetUtcDate(VCalendar vCal, DateTimeZone dtz) {
			TimeSpan bias = UserInformation.GetUserTimeZoneBias(userData, dtz.Date, owner);
			DateTime dt = vCal.Adjust(dtz, bias);
			DateTime userLocalStart = new DateTime(dt.Year, dt.Month, dt.Day, 0, 0, 0);
			return userLocalStart.Subtract(bias);
		}


		/// <summary>
		/// Keeps hour and minute from the previously stored date but takes the day from the
		/// incoming UTC value as seen in the owner's time zone, e.g. a stored 09:15 and a new date
		/// give that date at 09:15 local, converted back to UTC.
		/// </summary>
		private DateTime GetUtcDateWithTimeComponent(VCalendar vCal, DateTimeZone oldDtz, DateTime newDateUtc) {
			TimeSpan bias = UserInformation.GetUserTimeZoneBias(userData, oldDtz.Date, owner);
			DateTime dt = vCal.Adjust(oldDtz, bias);
			int hour = dt.Hour;
			int minute = dt.Minute;

			// Convert to the user's local time
			EvbeDex.Common.TimeZone.TimeZoneInfo tz = EvbeDex.Common.TimeZone.TimeZoneImporter.GetValidTimeZone(OwnersTimeZoneIndex, true);
			DateTime userLocalTime = tz.ConvertFromUtc(newDateUtc, true);
			userLocalTime = new DateTime(userLocalTime.Year, userLocalTime.Month, userLocalTime.Day, hour, minute, 0);
			return tz.ConvertToUtc(userLocalTime, true);
		}


		private void SetEventFields(TaskEventData eventData, XmlNodeList xnlFields, bool isAdding) {
			Todo todo = new Todo();
			VCalendar vCal = new VCalendar();

			if (!isAdding) {
				vCal = VCalendar.Parse(eventData.Data);
				if (vCal.TodoList.Count == 0) return;
				todo = vCal.TodoList[0];
			} else {
				todo.UID = CleanGuid(Guid.NewGuid().ToString());
			}

			foreach (XmlElement xeField in xnlFields) {
				// XmlElement.GetAttribute returns an empty string for a missing attribute, so such
				// a field falls to the default case; names are matched trimmed and lower-cased.
				string fieldName = xeField.GetAttribute("Name") ?? "";
				string fieldValue = xeField.InnerText.Trim();

				switch (fieldName.Trim().ToLowerInvariant()) {
					case "title": todo.Summary = fieldValue; break;
					case "body": todo.Description = fieldValue; break;
					case "priority": todo.Priority = GetPriorityValue(fieldValue); break;
					case "status": todo.Status = GetEventStatus(fieldValue); break;
					case "percentcomplete": todo.PercentComplete = GetCompletionPercentage(fieldValue); break;
					case "startdate":
						DateTime parsedDateStart;
						// An unparseable date leaves the old value; a parsed one is turned to UTC
						// before its day is combined with the stored time of day.
						if (DateTime.TryParse(fieldValue, out parsedDateStart)) {
							parsedDateStart = GetUtcDateWithTimeComponent(vCal, todo.DateStart, parsedDateStart.ToUniversalTime());
							todo.DateStart = new DateTimeZone(parsedDateStart, "UTC");
						}
						break;
					case "duedate":
						DateTime parsedDateDue;
						if (DateTime.TryParse(fieldValue, out parsedDateDue)) {
							parsedDateDue = GetUtcDateWithTimeComponent(vCal, todo.Due, parsedDateDue.ToUniversalTime());
							todo.Due = new DateTimeZone(parsedDateDue, "UTC");
						}
						break;
					default:
						break;
				}
			}
			if (isAdding) {
				vCal.TodoList.Add(todo);
				eventData.UID = todo.UID;
			}
			eventData.Data = vCal.ToString();
		}


		/// <summary>
		/// Reads a fraction: "0.5" gives 50, "0.999" truncates to 99, values above 1 clamp to 100,
		/// and unparseable text gives 0.
		/// </summary>
		private static int GetCompletionPercentage(string percentageText) {
			float completion;
			if (!float.TryParse(percentageText, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out completion)) return 0;
			int val = (int)(completion * 100);
			return (val > 100) ? 100 : val;
		}


		/// <summary>
		/// Inverse of the parser: 50 becomes 0.5 written with fourteen decimal places.
		/// </summary>
		private static string GetCompletionPercentage(int percentage) {
			return ((float)percentage / (float)100).ToString("0.00000000000000");
		}


		/// <summary>
		/// Deferred is stored as Cancelled and waiting-on-someone-else as Tentative; unmatched text
		/// becomes NotStarted.
		/// </summary>
		private static EventStatus GetEventStatus(string statusText) {
			statusText = statusText.Trim().ToLowerInvariant();

			if (statusText.EqualsInvariant(GlobalStrings.InProgress)) return EventStatus.InProgress;
			if (statusText.EqualsInvariant(GlobalStrings.Completed)) return EventStatus.Completed;
			if (statusText.EqualsInvariant(GlobalStrings.NotStarted)) return EventStatus.NotStarted;
			if (statusText.EqualsInvariant(GlobalStrings.Deferred)) return EventStatus.Cancelled;
			if (statusText.EqualsInvariant(GlobalStrings.WaitingOnSomeoneElse)) return EventStatus.Tentative;
			return EventStatus.NotStarted;
		}


		private static string GetEventStatusText(EventStatus eventStatus) {
			switch (eventStatus) {
				case EventStatus.Tentative: return GlobalStrings.WaitingOnSomeoneElse.ToLowerInvariant();
				case EventStatus.InProgress: return GlobalStrings.InProgress.ToLowerInvariant();
				case EventStatus.Completed: return GlobalStrings.Completed.ToLowerInvariant();
				case EventStatus.NotStarted: return GlobalStrings.NotStarted.ToLowerInvariant();
				case EventStatus.Cancelled: return GlobalStrings.Deferred.ToLowerInvariant();
				default: return GlobalStrings.NotStarted;
			}
		}


		/// <summary>
		/// Uses only the second character, so "(1) High" gives 10, "(2) Normal" 5 and "(3) Low" 0;
		/// text shorter than two characters or another digit gives 2.
		/// </summary>
		private static int GetPriorityValue(string priorityText) {
			if (priorityText.Length < 2) return 2;
			switch (priorityText[1]) {
				case '1': return 10; // High
				case '2': return 5; // Normal 
				case '3': return 0; // Low
				default: return 2;
			}
		}


		/// <summary>
		/// Buckets 0 to 2 as Low, 3 to 7 as Normal, 8 to 10 as High, anything else Normal, so 10, 5
		/// and 0 from GetPriorityValue map back to High, Normal and Low.
		/// </summary>
		private static string GetPriorityTextValue(int priority) {
			switch (priority) {
				case 0: return "Low";
				case 1: return "Low";
				case 2: return "Low";
				case 3: return "Normal";
				case 4: return "Normal";
				case 5: return "Normal";
				case 6: return "Normal";
				case 7: return "Normal";
				case 8: return "High";
				case 9: return "High";
				case 10: return "High";
				default: return "Normal";
			}
		}


		/// <summary>
		/// Fetches tasks, reloads the map and rebuilds eventDict; tasks sharing a cleaned UID leave
		/// only the last one indexed.
		/// </summary>
		private void LoadTasksData() {
			string user = owner.StripUserName();
			taskData = RemoteWrapper.GetTasks(userData, userData.Domain, user, "");
			LoadStsMap();
			eventDict.Clear();
			foreach (TaskEventData data in this.taskData.Events) {
				eventDict[CleanGuid(data.UID)] = data;
			}
			isLoaded = true;
		}



		/// <summary>Whether the fields have been loaded</summary>
		private static bool fieldsLoaded = false;
		/// <summary>Synchronization lock object</summary>
		private static object fieldsLockObj = new object();

		/// <summary>
		/// The fields supported by this provider
		/// </summary>
		private static StsField[] fields = new StsField[] { };

		/// <summary>
		/// Returns the fields supported by this provider
		/// </summary>
		private static StsField[] GetTaskFields() {

			// Checked once without the lock and again inside it, so only the first caller builds
			// the list; fields is assigned before fieldsLoaded is set.
			if (fieldsLoaded) return fields;

			using (fieldsLockObj.FullLock()) {
				if (fieldsLoaded) return fields;

				// Priority choices pair display text whose second character GetPriorityValue reads
				// with codes 1 to 3.
				StsField priority = new StsField("{a8eb573e-9e11-481a-a8c9-1104a54b2fbd}", "Priority", "Priority", "Priority", StsFieldType.Choice, false);
				priority.choiceMap = new StsChoiceFieldMapping {
					defaultValue = "(2) Normal",
					mappingList = new List<KeyValuePair<string, string>> {
						new KeyValuePair<string, string>("(1) High", "1"),
						new KeyValuePair<string, string>("(2) Normal", "2"),
						new KeyValuePair<string, string>("(3) Low", "3")
					}
				};

				StsField status = new StsField("{c15b34c3-ce7d-490a-b133-3f4de8801b76}", "Status", "Status", "Status", StsFieldType.Choice, false);
				status.choiceMap = new StsChoiceFieldMapping {
					defaultValue = "Not Started",
					mappingList = new List<KeyValuePair<string, string>> {
						new KeyValuePair<string, string>("Not Started", "1"),
						new KeyValuePair<string, string>("In Progress", "2"),
						new KeyValuePair<string, string>("Completed", "3"),
						new KeyValuePair<string, string>("Deferred", "4"),
						new KeyValuePair<string, string>("Waiting on someone else", "5")
					}
				};

				List<StsField> fieldList = new List<StsField>();
				// The common fields come first, followed by the task fields in fixed order.
				fieldList.AddRange(commonFields);
				fieldList.Add(new StsField("{fa564e0f-0c70-4ab9-b863-0177e6ddd247}", "Title", "Title", "Title", StsFieldType.Text, false));
				fieldList.Add(priority);
				fieldList.Add(status);
				fieldList.Add(new StsField("{d2311440-1ed6-46ea-b46d-daa643dc3886}", "PercentComplete", "PercentComplete", "% Complete", StsFieldType.Number, false));
				fieldList.Add(new StsField("{53101f38-dd2e-458c-b245-0c236cc13d1a}", "AssignedTo", "AssignedTo", "Assigned To", StsFieldType.User, false));
				fieldList.Add(new StsField("{7662cd2c-f069-4dba-9e35-082cf976e170}", "Body", "Body", "Description", StsFieldType.Note, false));
				fieldList.Add(new StsField("{64cd368d-2f95-4bfc-a1f9-8d4324ecb007}", "StartDate", "StartDate", "Start Date", StsFieldType.DateTime, false));
				fieldList.Add(new StsField("{cd21b4c2-6841-4f9e-a23a-738a65f99889}", "DueDate", "DueDate", "Due Date", StsFieldType.DateTime, false));

				fields = fieldList.ToArray();
				fieldsLoaded = true;
			}
			return fields;
		}


	}
}
