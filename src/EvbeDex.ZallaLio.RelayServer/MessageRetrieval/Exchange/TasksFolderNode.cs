/*
 * Imports the tasks of an Exchange tasks folder, after recursing into its child folders, into the
 * user's task list. Each task is stored as its own PUBLISH VCalendar. Every imported task gets a
 * fresh random UID rather than one taken from Exchange. DeleteAllExistingItems empties the same
 * list, and DownloadAllItems saves it once per folder after all of that folder's tasks are added.
 */
using System;
using System.Linq;
using EvbeDex.Common;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.RelayServer.ExchangeRetrieval;
using EWS;
using EvbeDex.Standards.Calendaring;
using ZallaLio.Config.MailRetrieval;

namespace EvbeDex.ZallaLio.RelayServer.MessageRetrieval.Exchange {
	public class TasksFolderNode : FolderTreeNode {
		public TasksFolderNode(FolderTree containingTree, ExchangeClient exchangeClient, ZallaLio.MailStore.User user, string userEmailAddress, ExchangeRetrievalSessionLogDelegate logDelegate)
			: base(containingTree, exchangeClient, user, userEmailAddress, logDelegate) { }

		public override void DownloadAllItems(string destinationPath) {
			// Unless the tree's import flags include Tasks, nothing is imported, not even from
			// child folders.
			if ((containingTree.WhatToImport & MailboxImportItem.Tasks) != MailboxImportItem.Tasks)
				return;
			Children.Each(ft => ft.DownloadAllItems(destinationPath));

			AddLog("Fetching tasks folder " + DisplayName);
			var itemList = exchangeClient.Connection.FindItems(new[] { FolderId }, null, null, string.Empty); // no equivalent to DetailLevel.FullProperties, so set the filter path to empty string to return everything

			AddLog(string.Format("Found {0} items", itemList.Count));
			if (itemList.Count > 0) {
				var taskData = user.GetTaskList(string.Empty);

				foreach (TaskType task in itemList) {
					var newTask = new Todo();
					newTask.Summary = task.Subject;
					// "N" format: 32 hex digits with no hyphens.
					newTask.UID = Guid.NewGuid().ToString("N");
					newTask.Class = ClassTypes.Public;
					newTask.Contact = userEmailAddress;
					// Created is converted to UTC, while the later dates are tagged UTC as
					// received. When a date is missing, the created and modified times fall back
					// to now, and start and due fall back to DateTime.MinValue tagged LOCAL.
					newTask.Created = task.DateTimeCreatedSpecified ? new DateTimeZone(task.DateTimeCreated.ToUniversalTime(), "UTC") : new DateTimeZone(DateTime.UtcNow, "UTC");
					newTask.Description = task.Subject;
					// The cast truncates, so 62.5 percent becomes 62.
					newTask.PercentComplete = task.PercentCompleteSpecified ? (int)task.PercentComplete : 0;
					newTask.Priority = task.ImportanceSpecified ? GetPriorityFromImportance(task.Importance) : 5; //5 is approx "normal" importance
					newTask.LastModified = task.LastModifiedTimeSpecified ? new DateTimeZone(task.LastModifiedTime, "UTC") : new DateTimeZone(DateTime.UtcNow, "UTC");
					newTask.Categories = task.Categories.Join(",");
					newTask.DateStart = task.StartDateSpecified ? new DateTimeZone(task.StartDate, "UTC") : new DateTimeZone(DateTime.MinValue, "LOCAL");
					newTask.Due = task.DueDateSpecified ? new DateTimeZone(task.DueDate, "UTC") : new DateTimeZone(DateTime.MinValue, "LOCAL");
					newTask.AlarmList.Add(new Alarm { Action = "DISPLAY", Description = newTask.Description, Summary = "{0}", Trigger = new Alarm.AlarmTrigger(task.ReminderDueBy) });
                    if (task.Categories != null)
                    {
                        SyncCategories(task.Categories);
                        newTask.Categories = task.Categories.Join(",");
                    }

					// A status outside these five throws, which ends this folder's import before
					// Save is called.
					switch (task.Status) {
						case TaskStatusType.NotStarted:
							newTask.Status = EventStatus.NotStarted;
							break;
						case TaskStatusType.InProgress:
							newTask.Status = EventStatus.InProgress;
							break;
						case TaskStatusType.Completed:
							newTask.Status = EventStatus.Completed;
							break;
						case TaskStatusType.WaitingOnOthers:
							newTask.Status = EventStatus.Waiting;
							break;
						case TaskStatusType.Deferred:
							newTask.Status = EventStatus.Deferred;
							break;
						default:
							throw new ArgumentOutOfRangeException();
					}

					var newVCal = new VCalendar();
					newVCal.TodoList.Add(newTask);
					newVCal.Method = MethodTypes.PUBLISH;
					// NextEvent is set to the current UTC time.
					taskData.Events.Add(new TaskEventData { Data = newVCal.ToString(), UID = newTask.UID, NextEvent = DateTime.UtcNow });
					RaiseItemDownloadedEvent("tasks");
				}

				// One save per folder, and only when the folder had items.
				taskData.Save();
			}
			AddLog("Done fetching tasks folder " + DisplayName);
		}

		/// <summary>
		/// Clears every stored task in the empty-named list, not only those that came from
		/// Exchange.
		/// </summary>
		public override void DeleteAllExistingItems() {
			AddLog("Deleting all existing ZallaLio task items");
			var taskData = user.GetTaskList(string.Empty);
			taskData.Events.Clear();
			taskData.Save();
		}

		/// <summary>
		/// Maps Low, Normal and High to 0, 5 and 10; any other value throws with the parameter
		/// name.
		/// </summary>
		static int GetPriorityFromImportance(ImportanceChoicesType importance) {
			switch (importance) {
				case ImportanceChoicesType.Low:
					return 0;
				case ImportanceChoicesType.Normal:
					return 5;
				case ImportanceChoicesType.High:
					return 10;
				default:
					throw new ArgumentOutOfRangeException("importance");
			}
		}
	}
}
